/*
 * Carries the user and permission sets for the OBAuth constructor, which copies the sets, so later
 * edits here do not reach it.
 */
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Tools
{
    public class OBAuthInitialiser
    {
        public HashSet<string> AllowedPermissions
        {
            get;
            set;
        }

        public HashSet<string> DeniedPermissions
        {
            get;
            set;
        }

        public IOBUser User
        {
            get;
            set;
        }
    }
}
