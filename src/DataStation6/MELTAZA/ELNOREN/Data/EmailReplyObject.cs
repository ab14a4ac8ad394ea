/*
 * Plain data holder with no validation, so strings start null, NotSendYet false, SendDate
 * DateTime.MinValue and Type its enum's zero value.
 */
using MELTAZA.ELNOREN.Data.Common;
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class EmailReplyObject : IEmailReplyObject
    {
        public string JobName { get; set; }
        public string OrderID { get; set; }
        public string ContactName { get; set; }
        public bool NotSendYet { get; set; }
        public DateTime SendDate { get; set; }
        public string Note { get; set; }
        public EmailReplyRequestType Type { get; set; }
        public string EmailAddress { get; set; }
    }
}
