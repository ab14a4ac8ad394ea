/*
 * Puts a Patient in the smart group when any Order under any Job of any of its Devices has a
 * DateSent later than minDateTime. Each order's properties are populated before DateSent is read,
 * and the DateTime.MinValue fallback never passes the test.
 */
using MELTAZA.ELNOREN.Data;
using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    public class SentJobsSmartGroupContentChecker
        : ISmartGroupContentChecker
    {
        /// <summary>
        /// Cutoff of 1 Jan 1753 at noon; only a DateSent strictly after it counts as sent.
        /// </summary>
        private DateTime minDateTime = new DateTime( 1753, 1, 1, 12, 0, 0 );
        public bool CheckItemBelongsToSmartGroup( IInformationItem item )
        {
            bool bRVal = false;

            if ( item != null
                && item.ItemType.Name == "Patient" )
            {
                var vDeviceItems = item.FindMatchingItems( null, "Device" );
                foreach( var vDeviceItem in vDeviceItems )
                {
                    var vJobItems = vDeviceItem.FindMatchingItems( null, "Job" );
                    foreach(var vJobItem in vJobItems )
                    {
                        IList<IInformationItem> lOrderItems = vJobItem.FindMatchingItems( null, "Order", false );
                        if ( lOrderItems != null && lOrderItems.Count > 0 )
                        {
                            foreach ( var vOrderItem in lOrderItems )
                            {
                                vOrderItem.EnsurePropertiesArePopulated();
                                DateTime dDateSent = vOrderItem.GetValueAsDateTime( "DateSent", DateTime.MinValue );
                                if ( dDateSent > minDateTime )
                                {
                                    bRVal = true;
                                    // Leaves only the order loop; the job and device loops keep
                                    // running, but bRVal stays true.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return bRVal;
        }
    }
}
