/*
 * Holds one user's identity details and role names, and can build one from the Windows identity
 * the code runs under. Its ToString supplies the user text in OBAuth's failure log when the user
 * is an OBUser.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace MELTAZA.ELNOREN.Tools
{
    public class OBUser : IOBUser
    {
        /// <summary>
        /// Starts empty so Roles is not null by default; the setter stores the given list itself,
        /// not a copy.
        /// </summary>
        private IList<string> roles = (IList<string>)new List<string>();

        public OBUser()
        {
            this.UserDisplayName = string.Empty;
        }

        public OBUser(string sid)
          : this()
        {
            this.SID = sid;
        }

        public string UserName { get; set; }

        public string UserDisplayName { get; set; }

        public Guid Guid { get; set; }

        public string SID { get; set; }

        public IList<string> Roles
        {
            get
            {
                return this.roles;
            }
            set
            {
                this.roles = value;
            }
        }

        public Guid MappedStaffMemberGuid { get; set; }

        /// <summary>
        /// Uses the Windows account name for both name fields; roles and both Guids stay at their
        /// defaults.
        /// </summary>
        public static IOBUser CreateFromCurrentUser()
        {
            OBUser obUser = (OBUser)null;
            WindowsIdentity current = WindowsIdentity.GetCurrent();
            if (current != null)
            {
                SecurityIdentifier user = current.User;
                obUser = new OBUser();
                obUser.SID = user.ToString();
                obUser.UserName = current.Name;
                obUser.UserDisplayName = current.Name;
            }
            return (IOBUser)obUser;
        }

        public override string ToString()
        {
            string str = this.UserName + " [" + this.SID + "]";
            // Roles are added only when present: UserName bob, SID S-1 and roles Admin, Editor
            // give "bob [S-1] [Admin / Editor]".
            if (this.roles != null && this.roles.Count > 0)
                str = str + " [" + string.Join(" / ", (IEnumerable<string>)this.Roles) + "]";
            return str;
        }
    }
}
