/*
 * Wraps one IInformationItem record and reads each user field from it by key as a string. A null
 * Item makes every field read as empty. Two comparison methods check user input against stored
 * values. ComparePersonalPassword hashes the input before comparing it. CompareProgKey decrypts
 * the stored value before comparing it.
 */
using MELTAZA.ELNOREN.OBCryptoLib;
using MELTAZA.ELNOREN.Data;
using System;
using System.Text;
using System.Windows;

namespace MELTAZA.ELNOREN.GalleRo
{
    public class MdUserViewable
    {
        #region Fields
        /// <summary>
        /// Each getter passes an empty string as the default and returns empty when Item is null.
        /// </summary>
        public string AppName
        {
            get
            {
                string rv = string.Empty;
                if( null!= Item)
                {
                    rv = Item.GetValueAsString("AppName", string.Empty);
                }
                return rv;
            }
        }

        /// <summary>
        /// Set only by the constructor and may be null, which every member tolerates.
        /// </summary>
        public IInformationItem Item { get; }

        public string PersonalPasssword
        {
            get
            {
                string rv = string.Empty;
                if (null != Item)
                {
                    // The key string must match the key stored in the item exactly as written.
                    rv = Item.GetValueAsString("PersonalPasssword", string.Empty);
                }
                return rv;
            }
            set
            {
                // When Item is null, the assignment is silently dropped.
                Item?.SetValue("PersonalPasssword", value);
            }
        }

        public string ProgKey
        {
            get
            {
                string rv = string.Empty;
                if (null != Item)
                {
                    rv = Item.GetValueAsString("ProgKey", string.Empty);
                }
                return rv;
            }
        }

        public string TrainingPasssword
        {
            get
            {
                string rv = string.Empty;
                if (null != Item)
                {
                    rv = Item.GetValueAsString("TrainingPasssword", string.Empty);
                }
                return rv;
            }
        }

        public string UserName
        {
            get
            {
                string rv = string.Empty;
                if (null != Item)
                {
                    rv = Item.GetValueAsString("UserName", string.Empty);
                }
                return rv;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item"></param>
        public MdUserViewable(IInformationItem item)
        {
            Item = item;
        }

        /// <summary>
        /// Override ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Controls that show this object without a template display the user name.
            return UserName;
        }

        /// <summary>
        /// Compare a password 
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool ComparePersonalPassword(string password)
        {
            bool rv = false;
            // An empty stored value means no personal password is set, so every input, including
            // an empty one, fails.
            if(!string.IsNullOrEmpty(PersonalPasssword))
            {
                // The stored value is compared against the MD5 hash of the input as hex, so the
                // item must hold that hex form rather than the plain password.
                rv = OBHash.Compare2HashValues(PersonalPasssword, OBHash.CalcMD5HashAsHex(password));
            }
                return rv;
        }

        public bool CompareProgKey( string progKey)
        {
            bool rv = false;
            // The stored ProgKey is AES-decrypted as Unicode text on every call. The comparison is
            // ordinal and ignores case, so "ab12" matches "AB12".
            if(String.Compare(OBAesCrypto.DecryptString(ProgKey, Encoding.Unicode), progKey, StringComparison.OrdinalIgnoreCase) == 0)
            {
                rv = true;
            }
            return rv;
        }
        #endregion
    }
}
