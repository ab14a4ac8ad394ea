/*
 * Event data for RequestLogAccess. The constructor sets the access type, item and reason, while
 * Success starts false and a handler may set it.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class RequestLogAccessEventArgs : EventArgs
    {
        public String AccessType { get; set;}
        public IInformationItem AccessedItem { get; set; }
        public String Reason { get; set; }
        public bool Success { get; set; }

        public RequestLogAccessEventArgs(String accessType, IInformationItem item, String reason)
        {
            AccessType = accessType;
            AccessedItem = item;
            Reason = reason;
        }
    }

}
