// ReSharper disable once CheckNamespace
namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Pairs an appointment with either a resource or a contact it uses; each constructor sets one
    /// of the two and leaves the other null.
    /// </summary>
    internal class ResourceUsage
    {
        private readonly CalAppointment appointment;
        private readonly CalContact contact;
        private readonly CalResourceBase resource;

        public ResourceUsage(CalResourceBase resource, CalAppointment appointment)
        {
            contact = null;
            this.resource = resource;
            this.appointment = appointment;
        }

        public ResourceUsage(CalContact contact, CalAppointment appointment)
        {
            resource = null;
            this.contact = contact;
            this.appointment = appointment;
        }

        public string Header
        {
            get
            {
                // Prefers the appointment's contacts header and falls back to its header text when
                // that header is null or empty.
                if (!string.IsNullOrEmpty(appointment.HeaderContacts))
                {
                    return appointment.HeaderContacts;
                }

                return appointment.HeaderText;
            }
        }

        public string ResourceDescription
        {
            get
            {
                // Uses the resource name when built with a resource, otherwise the contact's
                // header.
                if (resource != null)
                {
                    return resource.Name;
                }

                return contact.Header;
            }
        }
    }
}
