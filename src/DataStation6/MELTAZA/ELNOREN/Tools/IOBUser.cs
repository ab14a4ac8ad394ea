using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// A user known to DataStation (Windows account, display name, roles, mapped staff member).
    /// </summary>
    public interface IOBUser
    {
        string UserName { get; set; }
        string UserDisplayName { get; set; }
        Guid Guid { get; set; }
        string SID { get; set; }
        IList<string> Roles { get; set; }
        Guid MappedStaffMemberGuid { get; set; }
    }
}
