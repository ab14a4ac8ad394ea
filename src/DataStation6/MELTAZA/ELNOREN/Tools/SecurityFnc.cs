/*
 * Decides from a path's access control list whether the current Windows user has read and write
 * rights, either under its own SID or under one of its group SIDs. Each public method gets the
 * current identity and hands HasReadWriteAccess a predicate that picks which rule identities
 * count. HasReadWriteAccess reads the path as a folder when one exists there, otherwise as a file.
 * It then merges the matching allow rules and the matching deny rules separately.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// ACL checks used by OBFileUtilities.UserHasWriteAccess: does the current user, or one of its
    /// groups, hold read and write rights on a file or folder with no deny rule against them.
    /// </summary>
    public static class SecurityFnc
    {
        private const FileSystemRights ReadWrite = FileSystemRights.Read | FileSystemRights.Write;

        public static bool CurrentUserHasReadWriteAccess(string path)
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            return HasReadWriteAccess(path, sid => sid == identity.User);
        }

        public static bool GroupHasReadWriteAccess(string path)
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            return HasReadWriteAccess(path, sid => identity.Groups != null && identity.Groups.Contains(sid));
        }

        private static bool HasReadWriteAccess(string path, Predicate<IdentityReference> applies)
        {
            FileSystemSecurity security = Directory.Exists(path)
                ? (FileSystemSecurity)Directory.GetAccessControl(path)
                : File.GetAccessControl(path);
            FileSystemRights allowed = 0, denied = 0;
            // Explicit and inherited rules are both read, with identities given as SIDs so they
            // compare with identity.User and the group SIDs.
            foreach (FileSystemAccessRule rule in security.GetAccessRules(true, true, typeof(SecurityIdentifier)))
            {
                if (applies(rule.IdentityReference))
                {
                    if (rule.AccessControlType == AccessControlType.Deny)
                        denied |= rule.FileSystemRights;
                    else
                        allowed |= rule.FileSystemRights;
                }
            }
            // Every Read and every Write bit must be allowed, and no such bit denied. Allow Read
            // plus Allow Write passes; adding one Deny WriteData rule for the same SID fails it.
            return (allowed & ReadWrite) == ReadWrite && (denied & ReadWrite) == 0;
        }
    }
}
