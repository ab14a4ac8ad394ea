using System;
using System.Security.Principal;
using System.Security.Cryptography;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Public interface for signatures. 
    /// </summary>
    public interface ISignature
    {
        /// <summary>
        /// The user that has made the signature on the signature.
        /// </summary>
        IOBUser User { get; set; }

        /// <summary>
        /// Date and time of which the information object was signed. See overloaded constructor to set 
        /// the user and timestamp.
        /// </summary>
        DateTime Timestamp { get; set; }
    }
}
