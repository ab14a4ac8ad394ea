/*
 * Mirrors a group information item as a bindable object whose sub-items are Patient fillables
 * keyed by patient Guid. Its GroupedPatient children only point at patients through a PatientGuid
 * value, so UpdatePatientSubItemsFromGroupItem resolves each pointer through the
 * InformationManager instance and adds, removes or refreshes the matching SubItems entry. That
 * sync runs from FromInformationItem when a depth above 0 is given, and again whenever a
 * GroupedPatient child is added or deleted, after which a "SubItems" change is raised. Colour
 * settings are stored on the group item itself, while HideDeceasedPatients lives only on this
 * object.
 */
using System.Collections.Generic;
using System.Linq;
using MELTAZA.ELNOREN.Data.Models;
using MELTAZA.ELNOREN.Data.Common;
using System.Windows.Media;
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class Group : InformationItemFillable, IGroup
    {
        protected override string InformationItemTypeName
        {
            get
            {
                return "Group";
            }
        }

        /// <summary>
        /// A fresh copy of SubItems.Values on every read, so callers cannot change the group's
        /// contents through it.
        /// </summary>
        public IList<IInformationItemFillable> Patients { get { return new List<IInformationItemFillable>(this.SubItems.Values); } }

        /// <summary>
        /// Not stored in the information item; it only matters when CheckSubItemAcceptable is
        /// asked, and setting it does not re-filter anything by itself.
        /// </summary>
        public bool HideDeceasedPatients { get; set; }

        /// <summary>
        /// Reads the "Colour" text and parses it with ColorConverter; a missing value and text the
        /// converter rejects both give Black.
        /// </summary>
        public Color GroupColour
        {
            get
            {
                string colourText = (string)GetInformationItemValue("Colour", null);

                if (colourText != null)
                {
                    ColorConverter cc = new ColorConverter();
                    try
                    {
                        return (Color)cc.ConvertFrom(colourText);
                    }
                    catch(Exception)
                    {
                        return Colors.Black;
                    }
                }
                else
                {
                    return Colors.Black;
                }
            }
            // Stores the converter's string form, which the getter parses back into a Color.
            set
            {
                ColorConverter cc = new ColorConverter();
                string colourText = cc.ConvertToString(value);
                SetInformationItemValue("Colour", colourText);
            }
        }

        /// <summary>
        /// Yields false when the item has no "UseColour" value; the result is cast straight to
        /// bool.
        /// </summary>
        public bool UseColour
        {
            get
            {
                return (bool)GetInformationItemValue("UseColour", false);
            }
            set
            {
                SetInformationItemValue("UseColour", value);
            }
        }

        /// <summary>
        /// The base handler runs first; only a GroupedPatient child causes a re-sync, and the
        /// "SubItems" notification follows it so bindings see the updated entries.
        /// </summary>
        protected override void HandleInformationItemAdded(IInformationItem addedItem)
        {
            base.HandleInformationItemAdded(addedItem);

            if (addedItem.ItemType.Name == "GroupedPatient")
            {
                UpdatePatientSubItemsFromGroupItem(InformationItem);
                OnPropertyChanged("SubItems");
            }
        }

        /// <summary>
        /// Adds one rule to the base check: with HideDeceasedPatients on, an item whose Deceased
        /// value is true is rejected. A missing Deceased reads as false, and a base rejection is
        /// never overturned.
        /// </summary>
        protected override bool CheckSubItemAcceptable(IInformationItem informationSubItem)
        {
            var retValue = base.CheckSubItemAcceptable(informationSubItem);
            if (retValue && HideDeceasedPatients && informationSubItem != null && informationSubItem.GetValueAsBool("Deceased", false))
            {
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// Runs the same sync and notification as the add handler after a GroupedPatient child is
        /// deleted.
        /// </summary>
        protected override void HandleInformationItemDeleted(IInformationItem deletedItem)
        {
            base.HandleInformationItemDeleted(deletedItem);

            if (deletedItem.ItemType.Name == "GroupedPatient")
            {
                UpdatePatientSubItemsFromGroupItem(InformationItem);
                OnPropertyChanged("SubItems");
            }
        }

        /// <summary>
        /// Patients are loaded only for a depth above 0, and then always at depth 0 whatever value
        /// was passed.
        /// </summary>
        public override void FromInformationItem(IInformationItem sourceInformationItem, int populateSubItemsDepth = 0)
        {
            base.FromInformationItem(sourceInformationItem, populateSubItemsDepth);
            if (populateSubItemsDepth > 0)
            {
                UpdatePatientSubItemsFromGroupItem(sourceInformationItem);
            }
        }
        
        /// <summary>
        /// add patient information items into provided Subitems list of patients
        /// </summary>
        private void UpdatePatientSubItemsFromGroupItem(IInformationItem groupInformationItem)
        {
            // A null group item makes the sync a no-op.
            if (groupInformationItem != null)
            {
                // Work through all the matching informationItems within informationItemSubItems, populate new Fillables as needed and populate all
                foreach (var currentSubItem in groupInformationItem.Where(x => x.ItemType.Name == "GroupedPatient"))
                {
                    currentSubItem.EnsurePropertiesArePopulated();

                    // Get the poitiner to the patients item
                    var patientGuid = currentSubItem.GetValueAsGuid("PatientGuid", Guid.Empty);

                    // Children without a PatientGuid value fall back to Guid.Empty and are skipped
                    // entirely.
                    if (patientGuid != Guid.Empty)
                    {
                        var patientInformationItem = InformationManager.GetInstance().GetItem(patientGuid);
                        IInformationItemFillable currentInformationItemsFillableFromCorrespondingSubItem = null;
                        SubItems.TryGetValue(patientGuid, out currentInformationItemsFillableFromCorrespondingSubItem); // returns null if key not found
                        IInformationItemFillable patientFillable = null;

                        // Three outcomes: a live child whose patient resolves and has no entry yet
                        // gets a new Patient parented to this group; a deleted child or an
                        // unresolvable patient removes any entry; otherwise the existing entry is
                        // reused. Two children naming the same patient therefore share one entry,
                        // which is filled twice.
                        if (currentInformationItemsFillableFromCorrespondingSubItem == null && !currentSubItem.IsDeleted && patientInformationItem != null)
                        {
                            // Create a new fillable to be populated later from the sourceInformationItem
                            patientFillable = new Patient();
                            patientFillable.Parent = this;
                            SubItems.Add(patientGuid, patientFillable);
                        }
                        else if (currentSubItem.IsDeleted || patientInformationItem == null)
                        {
                            SubItems.Remove(patientGuid);
                        }
                        else
                        {
                            patientFillable = currentInformationItemsFillableFromCorrespondingSubItem;
                        }

                        // populate
                        if (patientFillable != null && patientInformationItem != null)
                        {
                            // Every kept patient is refilled at depth 0 on each sync, including
                            // entries that already existed.
                            patientFillable.FromInformationItem(patientInformationItem, 0);                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The default depth of 0 means the group's patients are not synced by this call.
        /// </summary>
        public static Group CreateFromInformationItem(IInformationItem sourceInformationItem)
        {
            var result = new Group();
            result.FromInformationItem(sourceInformationItem);
            return result;
        }
    }
}
