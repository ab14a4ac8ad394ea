/*
 * Shows one patient in the tree. The header, dates and IDs read through to the wrapped IPatient,
 * and each of the patient's devices gets one DeviceViewableItem sub-item keyed by the device's
 * Guid. EnsureSubItemsPopulated reloads the patient from its information item before building
 * sub-items. PopulateSubItemsFromSource reuses existing sub-items, adds missing ones, then removes
 * deleted ones. Name changes on the patient are relayed as property changes, Header included, so
 * bindings refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Wraps one patient in the tree; its sub-items are the patient's devices.
    /// </summary>
    public class PatientViewableItem : ViewableItem
    {
        /// <summary>
        /// Patient stays null until a subclass sets it; LastName, FirstName, the dates, Header,
        /// ItemID and ItemGUID dereference Patient and need it set.
        /// </summary>
        public PatientViewableItem()
        {
        }

        public PatientViewableItem(IPatient patient)
        {
            Patient = patient;
            // The patient must not be null, since the subscription dereferences it; this
            // subscription is what carries name changes to Header.
            Patient.PropertyChanged += Patient_PropertyChanged;
        }

        public IPatient Patient { get; protected set; }

        public string LastName
        {
            get { return Patient.LastName; }
        }

        public string FirstName
        {
            get { return Patient.FirstName; }
        }

        public DateTime DateCreated
        {
            get { return Patient.DateCreated; }
        }

        public DateTime DateModified
        {
            get { return Patient.DateModified; }
        }

        // required for binding
        public override string Header
        {
            // A LastName L and FirstName F give "L, F"; with an empty first name only L is shown.
            get { return string.IsNullOrEmpty(FirstName) ? LastName : LastName + ", " + FirstName; }
        }

        public override string Description
        {
            get { return ""; }
        }

        public override string ItemID
        {
            get { return Patient.ID; }
        }

        public override Guid ItemGUID
        {
            get { return Patient.Guid; }
        }

        public override IList<Image> Icons
        {
            // A new empty list on every read, so the row shows no icons and adding to the returned
            // list has no effect.
            get { return new List<Image>(); }
        }

        public override IInformationItem InformationItem
        {
            get { return Patient == null ? null : Patient.InformationItem; }
        }

        public override ImageSource TypeIcon
        {
            get { return Patient == null ? null : Patient.TypeIcon; }
        }

        public override void EnsureSubItemsPopulated()
        {
            base.EnsureSubItemsPopulated();
            if (Patient != null)
            {
                // The patient is re-read from its information item first, so Devices is current
                // before sub-items are built.
                Patient.FromInformationItem(Patient.InformationItem, 1);
                PopulateSubItemsFromSource();
            }
        }

        public override void PopulateSubItemsFromSource()
        {
            if (Patient != null)
            {
                foreach (IDevice device in Patient.Devices)
                {
                    IViewableItem subItem = null;
                    // Existing sub-items are found by device Guid and reused, so repeated calls
                    // don't duplicate devices; each one, new or old, then populates its own
                    // sub-items.
                    SubItemsKeyed.TryGetValue(device.Guid, out subItem);
                    if (subItem == null)
                    {
                        subItem = new DeviceViewableItem(device);
                        AddSubItem(subItem);
                    }
                    subItem.PopulateSubItemsFromSource();
                }

                // Runs only after every current device has been matched or added.
                RemoveDeletedViewableSubItems();
            }
        }

        /// <summary>
        /// Also matches the patient's simple filter string (e.g. date of birth or insurance
        /// number, as its item type defines it).
        /// </summary>
        public override bool IncludeInSimpleFilter(string simpleFilterString, bool includeIfSubItemsMatchFilter)
        {
            bool matches = base.IncludeInSimpleFilter(simpleFilterString, includeIfSubItemsMatchFilter);
            // The item's own SimpleFilterString is tried case-insensitively only when the base
            // test fails and the item exists and isn't deleted.
            if (!matches && InformationItem != null && !InformationItem.IsDeleted)
            {
                matches = StringUtilities.Contains(InformationItem.SimpleFilterString, simpleFilterString, StringComparison.InvariantCultureIgnoreCase);
            }
            return matches;
        }

        public override bool ItemCreatedAfterDate(DateTime date)
        {
            // A date at or before this cutoff means no date filter, so every patient passes.
            // Otherwise a patient with sub-items defers to the base class, and one without
            // compares its own creation date, which must be strictly later than the filter date.
            if (date <= new DateTime(1800, 1, 1))
                return true;
            return SubItems.Count > 0 ? base.ItemCreatedAfterDate(date) : DateCreated > date;
        }

        private void Patient_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only name changes are relayed, and Header is raised as well because it is built from
            // them; other patient properties don't notify through this wrapper.
            if (e.PropertyName == "LastName" || e.PropertyName == "FirstName")
            {
                OnPropertyChanged(e.PropertyName);
                OnPropertyChanged("Header");
            }
        }
    }
}
