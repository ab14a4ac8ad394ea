/*
 * Event data for a single-item RequestPopulation, built from either an item or a bare Guid.
 * Handlers read the target and flags, and ErrorOccurred is left settable.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class RequestPopulationEventArgs : EventArgs
    {
        /// <summary>
        /// With no depth given, PopulationDepth becomes -1.
        /// </summary>
        public RequestPopulationEventArgs(IInformationItem targetItem) : this(targetItem, -1) { }

        public RequestPopulationEventArgs(IInformationItem targetItem, int populationDepth)
        {
            /// Sets a very limited set of defaults
            PopulateProperties = true;
            PopulateSubitems = true;
            TargetItem = targetItem;
            PopulationDepth = populationDepth;
            PopulateSubItemProperties = true;

            // A null item leaves TargetItemGuid as Guid.Empty.
            if (targetItem != null)
            {
                TargetItemGuid = targetItem.Guid;
            }
        }

        public RequestPopulationEventArgs(Guid targetItemGuid) : this(targetItemGuid, -1) { }

        /// <summary>
        /// Unlike the item constructor, this one sets no defaults: PopulateProperties,
        /// PopulateSubitems and PopulateSubItemProperties stay false, and TargetItem stays null.
        /// </summary>
        public RequestPopulationEventArgs(Guid targetItemGuid, int populationDepth)
        {
            TargetItemGuid = targetItemGuid;
            PopulationDepth = populationDepth;
        }

        public bool PopulateProperties { get; set; }

        public bool PopulateSubitems { get; set; }

        public Guid TargetItemGuid { get; private set; }

        public IInformationItem TargetItem { get; set; }

        public int PopulationDepth { get; private set; }

        public bool PopulateSubItemProperties { get; set; }
        public bool ErrorOccurred { get; set; }
    }
}
