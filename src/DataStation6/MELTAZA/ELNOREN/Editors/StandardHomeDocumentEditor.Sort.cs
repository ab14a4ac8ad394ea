using System.ComponentModel;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The sort orders of the company/group, patient and device lists (chosen from the lists'
    /// sort menus and kept as user preferences under StdViewSortKeys).
    /// </summary>
    public partial class StandardHomeDocumentEditor
    {
        private static void SortList(ItemsControl list, string propertyPath, ListSortDirection direction)
        {
            list.Items.SortDescriptions.Clear();
            list.Items.SortDescriptions.Add(new SortDescription(propertyPath, direction));
        }

        protected void CompaniesSortNameAscending()
        {
            SortList(tvGroups, "Header", ListSortDirection.Ascending);
        }

        protected void CompaniesSortNameDescending()
        {
            SortList(tvGroups, "Header", ListSortDirection.Descending);
        }

        protected void PatientsSortNameAscending()
        {
            SortList(tvPatients, "Header", ListSortDirection.Ascending);
        }

        protected void PatientsSortNameDescending()
        {
            SortList(tvPatients, "Header", ListSortDirection.Descending);
        }

        protected void PatientsSortModifiedAscending()
        {
            SortList(tvPatients, "DateModified", ListSortDirection.Ascending);
        }

        protected void PatientsSortModifiedDescending()
        {
            SortList(tvPatients, "DateModified", ListSortDirection.Descending);
        }

        protected void PatientsSortCreatedAscending()
        {
            SortList(tvPatients, "DateCreated", ListSortDirection.Ascending);
        }

        protected void PatientsSortCreatedDescending()
        {
            SortList(tvPatients, "DateCreated", ListSortDirection.Descending);
        }

        protected void PatientsSortGroupAscending()
        {
            SortList(tvPatients, "Patient.GroupIDsAscending", ListSortDirection.Ascending);
        }

        protected void PatientsSortGroupDescending()
        {
            SortList(tvPatients, "Patient.GroupIDsDescending", ListSortDirection.Descending);
        }

        protected void DevicesSortNameAscending()
        {
            SortList(tvDevices, "Header", ListSortDirection.Ascending);
        }

        protected void DevicesSortNameDescending()
        {
            SortList(tvDevices, "Header", ListSortDirection.Descending);
        }

        protected void DevicesSortModifiedAscending()
        {
            SortList(tvDevices, "DateModified", ListSortDirection.Ascending);
        }

        protected void DevicesSortModifiedDescending()
        {
            SortList(tvDevices, "DateModified", ListSortDirection.Descending);
        }

        protected void DevicesSortCreatedAscending()
        {
            SortList(tvDevices, "DateCreated", ListSortDirection.Ascending);
        }

        protected void DevicesSortCreatedDescending()
        {
            SortList(tvDevices, "DateCreated", ListSortDirection.Descending);
        }
    }
}
