/*
 * Presents a device information item as a bindable object: DeviceType is read from and written to
 * the item, while its Job children are mirrored into SubItems and summarised into order
 * properties. Loading goes through FromInformationItem, which syncs Jobs only when a depth above 0
 * is passed. Later Job additions reported to HandleInformationItemAdded re-sync them at depth 0.
 * Each order property reads a fresh Jobs snapshot, so its answer depends on which Job fillables
 * SubItems holds at that moment. The side flags live on a nested DeviceInfo/GeneralInfo item
 * rather than on the device item itself.
 */
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data.Models;
using MELTAZA.ELNOREN.Data.Common;

namespace MELTAZA.ELNOREN.Data
{
    public class Device : InformationItemFillable, IDevice
    {
        /// <summary>
        /// Builds a new list from SubItems.Values on every read, so adding to or removing from the
        /// returned list leaves SubItems unchanged, and each order property below pays for one
        /// copy.
        /// </summary>
        public IList<IInformationItemFillable> Jobs
        {
            get
            {
                return new List<IInformationItemFillable>(this.SubItems.Values);
            }
        }

        /// <summary>
        /// InformationItemTypeName is "Device" here, so an item with ID 17 prints as "Device: 17".
        /// </summary>
        public override string ToString()
        {
            return InformationItemTypeName + ": " + ID;
        }

        /// <summary>
        /// Extends the base list of bound names with "DeviceType", the same key the DeviceType
        /// property reads and writes; the list returned by the base is modified in place and handed
        /// back.
        /// </summary>
        protected override IList<string> GetBoundPropertyNames()
        {
            var boundPropNames = base.GetBoundPropertyNames();
            boundPropNames.Add("DeviceType");
            return boundPropNames;
        }

        /// <summary>
        /// The base handler runs first; only a newly added "Job" child triggers a re-sync of the
        /// Job sub-items from this device's own item at depth 0, so other child types leave Jobs as
        /// they are.
        /// </summary>
        protected override void HandleInformationItemAdded(IInformationItem addedItem)
        {
            base.HandleInformationItemAdded(addedItem);

            if (addedItem.ItemType.Name == "Job")
            {
                UpdateSubItemsFromInformationItem(InformationItem, "Job", typeof(Job), 0);
            }
        }

        /// <summary>
        /// Relies on the default depth of 0, so the Device override does not sync Job sub-items
        /// during this call.
        /// </summary>
        public static Device CreateFromInformationItem(IInformationItem sourceInformationItem)
        {
            var result = new Device();
            result.FromInformationItem(sourceInformationItem);
            return result;
        }

        /// <summary>
        /// Returns a note only when there is exactly one Job: with none, or with two or more, the
        /// result is null, and it is also null when that single sub-item is not an IJob.
        /// </summary>
        public string OrderNote
        {
            get
            {
                string result = null;

                var jobsToLookIn = this.Jobs;
                if (jobsToLookIn != null && jobsToLookIn.Count == 1)
                {
                    var job = jobsToLookIn[0] as IJob;
                    if (job != null)
                    {
                        result = job.OrderNote;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// True as soon as any Job reports its order closed, stopping at the first; with no Jobs it
        /// stays false. The direct cast means a sub-item that is not an IJob throws
        /// InvalidCastException instead of being skipped.
        /// </summary>
        public bool OrderClosed
        {
            get
            {
                bool result = false;
                var jobsToLookIn = this.Jobs;
                if (jobsToLookIn != null)
                {
                    foreach (var jobObj in jobsToLookIn)
                    {
                        result = ((IJob)jobObj).OrderClosed;
                        if (result == true)
                        {
                            break;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Same any-Job rule as OrderClosed: for Jobs reporting false, true, false the loop stops
        /// at the second and returns true.
        /// </summary>
        public bool OrderManufactured
        {
            get
            {
                bool result = false;

                var jobsToLookIn = this.Jobs;
                if (jobsToLookIn != null)
                {
                    foreach (var jobObj in jobsToLookIn)
                    {
                        result = ((IJob)jobObj).OrderManufactured;
                        if (result == true)
                        {
                            break;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Same any-Job rule as OrderClosed, applied to each Job's HasSentOrder flag.
        /// </summary>
        public bool HasSentOrder
        {
            get
            {
                bool result = false;
                var jobsToLookIn = this.Jobs;
                if (jobsToLookIn != null)
                {
                    foreach (var jobObj in jobsToLookIn)
                    {
                        result = ((IJob)jobObj).HasSentOrder;
                        if (result == true)
                        {
                            break;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Takes the first non-null reference in the order SubItems.Values yields the Jobs; an
        /// empty string counts as found and ends the search, and null comes back only when every
        /// Job's reference is null or there are no Jobs.
        /// </summary>
        public string OrderReference
        {
            get
            {
                string result = null;

                var jobsToLookIn = this.Jobs;
                if (jobsToLookIn != null)
                {
                    foreach (var jobObj in jobsToLookIn)
                    {
                        result = ((IJob)jobObj).OrderReference;
                        if (result != null)
                        {
                            break;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Same first-non-null search as OrderReference, over each Job's ProductionID.
        /// </summary>
        public string ProductionID
        {
            get
            {
                string result = null;
                var jobsToLookIn = this.Jobs;
                if (jobsToLookIn != null)
                {
                    foreach (var jobObj in jobsToLookIn)
                    {
                        result = ((IJob)jobObj).ProductionID;
                        if (result != null)
                        {
                            break;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Follows OrderNote, so it is false whenever the device has zero or several Jobs, even if
        /// those Jobs carry notes.
        /// </summary>
        public bool HasOrderNote
        {
            get
            {
                return (this.OrderNote != null);
            }
        }

        /// <summary>
        /// The base load runs first; Job sub-items are synced only when the depth is above 0, and
        /// that same depth is passed on to the sync.
        /// </summary>
        public override void FromInformationItem(IInformationItem sourceInformationItem, int populateSubItemsDepth = 0)
        {
            base.FromInformationItem(sourceInformationItem, populateSubItemsDepth);
            if (populateSubItemsDepth > 0)
            {
                UpdateSubItemsFromInformationItem(sourceInformationItem, "Job", typeof(Job), populateSubItemsDepth);
            }
        }

        /// <summary>
        /// Used by ToString as the printed prefix.
        /// </summary>
        protected override string InformationItemTypeName
        {
            get
            {
                return "Device";
            }
        }

        protected override string InformationItemTypeNameForMainSubItems
        {
            get
            {
                return "Job";
            }
        }

        /// <summary>
        /// Stored under the "DeviceType" key that GetBoundPropertyNames also lists; the getter
        /// passes "" as the second argument and casts the result to string.
        /// </summary>
        public string DeviceType
        {
            get
            {
                return (string)GetInformationItemValue("DeviceType", "");
            }
            set
            {
                SetInformationItemValue("DeviceType", value);
            }
        }

        /// <summary>
        /// Reads SideLeft from the GeneralInfo item under DeviceInfo; when the device has no item
        /// or that nested item is missing, the getter returns false.
        /// </summary>
        public bool DeviceSideLeft
        {
            get
            {
                bool result = false;
                if (InformationItem != null)
                {
                    var generalInfo = InformationItem.GetItem("DeviceInfo",
                                                              "GeneralInfo");

                    if (generalInfo != null)
                    {
                        result = generalInfo.GetValueAsBool("SideLeft",
                                                            false);
                    }
                }
                return result;
            }
            set
            {
                // In those same missing cases the setter drops the value, so writing true and
                // reading back can still give false.
                if (InformationItem != null)
                {
                    var generalInfo = InformationItem.GetItem("DeviceInfo",
                                                              "GeneralInfo");
                    // ok, GeneralInfo "should" always be there, setters should not create
                    if (generalInfo != null)
                    {
                        generalInfo.SetValue("SideLeft",
                                             value);
                    }
                }
            }
        }

        /// <summary>
        /// Kept independently of DeviceSideLeft in the same GeneralInfo item, so both flags can be
        /// true, or both false, at once; missing items give false on read and ignore writes.
        /// </summary>
        public bool DeviceSideRight
        {
            get
            {
                bool result = false;
                if (InformationItem != null)
                {
                    var generalInfo = InformationItem.GetItem("DeviceInfo",
                                                              "GeneralInfo");
                    if (generalInfo != null)
                    {
                        result = generalInfo.GetValueAsBool("SideRight",
                                                            false);
                    }
                }
                return result;
            }
            set
            {
                if (InformationItem != null)
                {
                    var generalInfo = InformationItem.GetItem("DeviceInfo",
                                                              "GeneralInfo");
                    // ok, GeneralInfo "should" always be there, setters should not create
                    if (generalInfo != null)
                    {
                        generalInfo.SetValue("SideRight",
                                             value);
                    }
                }
            }
        }
    }
}
