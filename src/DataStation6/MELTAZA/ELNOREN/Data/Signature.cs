using System;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Who signed a signable set and when.
    /// </summary>
    public class Signature : ISignature
    {
        public Signature()
        {
        }

        public Signature(IOBUser user, DateTime timestamp)
        {
            User = user;
            Timestamp = timestamp;
        }

        public IOBUser User { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
