/*
 * Lists, for one appointment, where its resources and contacts are also used by other
 * appointments. Initialize builds a flat collection of ResourceUsage rows, each pairing a match
 * with the appointment that holds it. It wraps that collection in a ListCollectionView grouped by
 * ResourceUsageGroupDescription and binds the view to LbResources. Call Initialize before showing
 * the window; a second call appends to Title again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using MindFusion.Scheduling;

namespace MELTAZA.ELNOREN.Calendar
{
    /// <summary>
    /// Interaction logic for WinResourceUsage.xaml
    /// </summary>
    public partial class WinResourceUsage : Window
    {
        public WinResourceUsage()
        {
            InitializeComponent();
        }

        public void Initialize(CalAppointment appointmentItem, List<CalResourceBase> usedResources
            , List<CalAppointment> appointmentsWithResources)
        {
            // Header.
            if(string.IsNullOrEmpty(appointmentItem.HeaderContacts))
            {
                // HeaderText is used only when HeaderContacts is null or empty, and it is appended
                // after a space to the existing title.
                Title += " " + appointmentItem.HeaderText;
            }
            else
            {
                Title += " " + appointmentItem.HeaderContacts;
            }

            // Source to viewer.
            ObservableCollection<ResourceUsage> resourceUsage = new ObservableCollection<ResourceUsage>();

            // Rows are ordered by appointment, then resources, then contacts. For example, two
            // appointments that each hold both of two used resources give four resource rows.
            // Contacts come from appointmentItem itself, not from a parameter.
            foreach (CalAppointment currentAppointment in appointmentsWithResources)
            {
                // Resource.
                foreach (CalResourceBase usedResource in usedResources)
                {
                    // A null result skips the resource. A match stores the appointment's own
                    // resource object, not usedResource.
                    CalResourceBase foundResource = currentAppointment.FindResource(usedResource);

                    if (foundResource != null)
                    {
                        resourceUsage.Add(new ResourceUsage(foundResource, currentAppointment));
                    }
                }

                // Contact.
                foreach (CalContact usedContact in appointmentItem.Contacts)
                {
                    CalContact foundContact = currentAppointment.FindContact(usedContact);

                    if (foundContact != null)
                    {
                        resourceUsage.Add(new ResourceUsage(foundContact, currentAppointment));
                    }
                }
            }

            ListCollectionView viewResourceUsage = new ListCollectionView(resourceUsage);

            if (viewResourceUsage.GroupDescriptions != null)
            {
                viewResourceUsage.GroupDescriptions.Add(new ResourceUsageGroupDescription());
            }

            // Binding the view rather than the raw collection is what makes the grouping appear.
            LbResources.ItemsSource = viewResourceUsage;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
