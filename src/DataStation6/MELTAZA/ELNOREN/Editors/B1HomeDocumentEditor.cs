using System;
using System.Windows;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Interaction logic for B1HomeDocumentEditor.xaml
    /// </summary>

    /* This is the primary/home B1 editor and it must be called B1HomeDocumentEditor 
     * because on start-up it is created by name. */
   
    public partial class B1HomeDocumentEditor : DocumentEditor
    {
        public B1HomeDocumentEditor()
        {
            InitializeComponent();
        }

        public override string EditorName {get {return "B1Home";}}

        // B1 is odd because it's home shows a whole series of dbs, not just its own.
        protected override string TextDBPath { get { return "DS6.dat"; } }

        public override string DisplayName { get { return Translations[10000, "Home"].ToString(); } }

        /// <summary>
        /// Defaults to true, so any type other than Company, Device or Job, and a null item, are
        /// allowed to show admin details.
        /// </summary>
        private bool CheckCanShowAdminDetailsForItem(IInformationItem item)
        {
            bool controlPermission = true;
            
            // Administration details for Company, Device and Job
            if (item != null)
            {
                // Type names are compared exactly and case-sensitively; a renamed type falls
                // through to the default of true.
                if (item.ItemType.Name == "Company")
                {
                    // Read-all permission grants access alone; the read-own permission only counts
                    // when the item is associated with the user.
                    controlPermission = UserIsAuthorisedTo("ReadAll-Company-Information") || 
                                        (UserIsAuthorisedToWhenAssociated("ReadOwn-Company-Information",item));
                }
                else if (item.ItemType.Name == "Device")
                {
                    // Device access is judged by the Patient the device sits under, not by the
                    // device itself, so "own" means linked to that patient.
                    IInformationItem patient = item.FindAncestorOfType("Patient");
                    controlPermission = UserIsAuthorisedTo("ReadAll-Patient-DeviceInformation") || 
                                        (UserIsAuthorisedToWhenAssociated("ReadOwn-Patient-DeviceInformation",patient));
                }
                else if (item.ItemType.Name == "Job")
                {
                    // Job access is judged by the Patient ancestor in the same way as Device.
                    IInformationItem patient = item.FindAncestorOfType("Patient");
                    controlPermission = UserIsAuthorisedTo("ReadAll-Patient-JobInformation") ||
                                        (UserIsAuthorisedToWhenAssociated("ReadOwn-Patient-JobInformation", patient));
                }
            }
            return (controlPermission);
        }

        /// <summary>
        /// This allows external interaction with this editor through the Administration Editor
        /// if the user double clicks something on a report.
        /// </summary>
        /// <param name="itemGuid">The Guid of the item to select</param>
        /// <returns>True if the item exists (and is under the home heading) and we have permissions for it</returns>
        public bool SelectItem(Guid itemGuid)
        {
            bool handled = false;
            // An empty Guid is never looked up and always reports false.
            if (itemGuid != Guid.Empty)
            {
                IInformationItem item = InformationManager.GetItem(itemGuid);
                // Only allow selection of valid items which we should have permission for.
                if (item != null && CheckCanShowAdminDetailsForItem(item))
                {
                    // Only reached once the item exists and passes the permission check.
                    RequestShowItemAdminDetails(itemGuid);
                    handled = true;
                }
            }
            return (handled);
        }
    }
}
