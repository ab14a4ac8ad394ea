/*
 * Holds one user's allowed and denied permission names and answers checks against them. The
 * constructor copies both sets from an OBAuthInitialiser, and nothing here changes them
 * afterwards. The indexer and the one-argument IsAuthorisedTo both lead to the two-argument
 * overload. There a permission passes only if it is allowed and not denied, so a denial always
 * wins, and each failed check is written to OBLogger.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Tools
{
    public class OBAuth : IOBAuth
    {
        private HashSet<string> allowedPermissions;
        private HashSet<string> deniedPermissions;

        /// <summary>
        /// A null initialiser, or a null set inside one, gives empty sets, so every check fails;
        /// the copies use default string equality whatever comparer the source sets had.
        /// </summary>
        public OBAuth(OBAuthInitialiser initialiser)
        {
            if (initialiser != null)
            {
                this.User = initialiser.User;
                if (initialiser.AllowedPermissions != null)
                {
                    this.allowedPermissions = new HashSet<string>(initialiser.AllowedPermissions);
                }
                else
                {
                    this.allowedPermissions = new HashSet<string>();
                }

                if (initialiser.DeniedPermissions != null)
                {
                    this.deniedPermissions = new HashSet<string>(initialiser.DeniedPermissions);
                }
                else
                {
                    this.deniedPermissions = new HashSet<string>();
                }
            }
            else
            {
                this.allowedPermissions = new HashSet<string>();
                this.deniedPermissions = new HashSet<string>();
            }
        }

        /// <summary>
        /// Reports only whether a user was supplied; permissions may be loaded while this is false.
        /// </summary>
        public bool IsInitialised
        {
            get
            {
                return this.User != null;
            }
        }

        public IEnumerable<string> AllowedPermissions
        {
            get
            {
                // Returns a list snapshot, so callers cannot alter the internal set.
                return this.allowedPermissions.ToList<string>();
            }
        }

        public IEnumerable<string> DeniedPermissions
        {
            get
            {
                return this.deniedPermissions.ToList<string>();
            }
        }

        public bool this[string permission]
        {
            get
            {
                return this.IsAuthorisedTo(permission);
            }
        }

        public bool IsAuthorisedTo(string permission)
        {
            return this.IsAuthorisedTo(permission, null);
        }

        /// <summary>
        /// The parameter only appears in the failure log. With allowed {Read, Edit} and denied
        /// {Edit}, Read passes, while Edit and Delete fail and are logged.
        /// </summary>
        public bool IsAuthorisedTo(string permission, object parameter)
        {
            bool flag = false;
            if (this.allowedPermissions != null && this.allowedPermissions.Contains(permission) && (this.deniedPermissions == null || !this.deniedPermissions.Contains(permission)))
            {
                flag = true;
            }
            if (!flag)
                OBLogger.WriteOBLog("Auth Failed", "User: " + this.User + " - Permission: " + permission + " - Parameter: " + parameter, 0);
            return flag;
        }

        /// <summary>
        /// The user instance for whom these authorisations have been established.
        /// </summary>
        public IOBUser User { get; private set; }

        public override string ToString()
        {
            string str = "";
            if (this.User != null)
                str = "Authorisations for " + User.UserName;

            return str + " - Allowed: " + string.Join(" | ", (IEnumerable<string>)this.allowedPermissions) + " - Denied: " + string.Join(" | ", (IEnumerable<string>)this.deniedPermissions);
        }
    }
}
