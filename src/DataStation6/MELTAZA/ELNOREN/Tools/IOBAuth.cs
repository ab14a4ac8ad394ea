/*
 * A read-only view of one user's permissions: the allowed and denied sets, checks by name with or
 * without an argument, and the user they belong to.
 */
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// The permissions established for one user.
    /// </summary>
    public interface IOBAuth
    {
        bool IsInitialised { get; }
        IEnumerable<string> AllowedPermissions { get; }
        IEnumerable<string> DeniedPermissions { get; }
        bool this[string permission] { get; }
        bool IsAuthorisedTo(string permission);
        bool IsAuthorisedTo(string permission, object parameter);
        IOBUser User { get; }
    }
}
