/*
 * Bulk counterpart of the single-item population args, used by RequestPopulationOfMultipleItems.
 * It is built either from items, which also yields their Guids, or from Guids alone.
 */
using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    public class RequestPopulationOfMultipleItemsEventArgs : EventArgs
    {
        /// <summary>
        /// With no depth given, PopulationDepth becomes -1.
        /// </summary>
        public RequestPopulationOfMultipleItemsEventArgs(IList<IInformationItem> targetItems) : this(targetItems, -1) { }

        public RequestPopulationOfMultipleItemsEventArgs(IList<IInformationItem> targetItems, int populationDepth)
        {
            /// Sets a very limited set of defaults
            PopulateProperties = true;
            PopulateSubitems = true;
            TargetItems = targetItems;
            PopulationDepth = populationDepth;
            PopulateSubItemProperties = true;

            // A null list leaves TargetItemGuids null rather than empty.
            if (targetItems != null)
            {
                TargetItemGuids = new List<Guid>();

                foreach (IInformationItem item in targetItems)
                {
                    // Null entries are skipped, so the Guid list can be shorter than TargetItems
                    // and indexes need not line up; for example, three items with one null give
                    // two Guids.
                    if (item != null)
                    {
                        TargetItemGuids.Add(item.Guid);
                    }
                }
            }
        }

        public RequestPopulationOfMultipleItemsEventArgs(IList<Guid> targetItemGuids) : this(targetItemGuids, -1) { }

        /// <summary>
        /// The Guid list is kept as passed, TargetItems stays null and all three populate flags
        /// stay false.
        /// </summary>
        public RequestPopulationOfMultipleItemsEventArgs(IList<Guid> targetItemGuids, int populationDepth)
        {
            TargetItemGuids = targetItemGuids;
            PopulationDepth = populationDepth;
        }

        public bool PopulateProperties { get; set; }

        public bool PopulateSubitems { get; set; }

        public IList<Guid> TargetItemGuids { get; private set; }

        public IList<IInformationItem> TargetItems { get; set; }

        public int PopulationDepth { get; private set; }

        public bool PopulateSubItemProperties { get; set; }
        public bool ErrorOccurred { get; set; }
    }
}
