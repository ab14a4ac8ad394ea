using System;
using UnlockPIN;

namespace MELTAZA.ELNOREN.GalleRo
{
    public class OBDLibWrapper
    {
        /// <summary>
        /// Checks to see if the input password matches the stored password
        /// Return 255: Password does not match
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="progKey"></param>
        /// <param name="userName"></param>
        /// <param name="obTp"></param>
        /// <returns></returns>
        public byte CheckPassword(string appName, string progKey, string userName, string obTp)
        {
            // 255 means no match. It is also returned, without validation, when progKey, userName
            // or obTp is null or empty.
            byte rv = 255;
            if (!string.IsNullOrEmpty(progKey) && !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(obTp))
            {

                // Malformed non-empty input throws instead of returning 255: progKey must be 4
                // characters, userName at most 25, obTp 6 or 7.
                if (progKey.Length != 4)
                {
                    throw new System.ArgumentException("AppCode not valid");
                }
                if (userName.Length > 25)
                {
                    throw new System.ArgumentException("User name too long");
                }
                if (obTp.Length != 6 && obTp.Length != 7)
                {
                    throw new System.ArgumentException("Unlock PIN wrong length");
                }
                rv = UnlockPIN.UnlockPIN.CheckULP(progKey, userName, obTp);
            }
            return rv;
        }
    }
}
