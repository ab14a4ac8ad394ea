/*
 * Holds each registration field as a string in one dictionary keyed by the property name, so every
 * property is a one-line pair of Get and Set calls that pass their own name through
 * CallerMemberName. A field never set reads as empty, and a set that leaves the stored text
 * unchanged raises no PropertyChanged, so bound controls hear only of real edits.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MELTAZA.Registration
{
    /// <summary>
    /// The user details and codes of one registration, as the registration control binds them.
    /// Unset values read as empty strings.
    /// </summary>
    public class RegistrationDetails : INotifyPropertyChanged
    {
        /// <summary>
        /// Only fields that were set have an entry; a missing key is what Get turns into an empty
        /// string.
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public string CustomerNumber { get { return Get(); } set { Set(value); } }
        public string CompanyName { get { return Get(); } set { Set(value); } }
        public string ContactPerson { get { return Get(); } set { Set(value); } }
        public string StreetName { get { return Get(); } set { Set(value); } }
        public string PostCode { get { return Get(); } set { Set(value); } }
        public string City { get { return Get(); } set { Set(value); } }
        public string Country { get { return Get(); } set { Set(value); } }
        public string County { get { return Get(); } set { Set(value); } }
        public string Phone { get { return Get(); } set { Set(value); } }
        public string Fax { get { return Get(); } set { Set(value); } }
        public string Email { get { return Get(); } set { Set(value); } }
        public string ProductCode { get { return Get(); } set { Set(value); } }
        public string LicenceKey { get { return Get(); } set { Set(value); } }

        private string Get([CallerMemberName] string name = null)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : string.Empty;
        }

        private void Set(string value, [CallerMemberName] string name = null)
        {
            // Null is compared and stored as empty, so assigning null to an unset field, or empty
            // to a null one, is no change and raises nothing.
            if (Get(name) == (value ?? string.Empty))
            {
                return;
            }
            values[name] = value ?? string.Empty;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
