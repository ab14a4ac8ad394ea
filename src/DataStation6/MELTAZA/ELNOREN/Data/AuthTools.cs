/*
 * Builds an authorisation object for a user from the site's stored user and role items. Every
 * public entry point ends in InitialiseAuthorisationsForOBUser. It writes the Guid and role names
 * onto the passed user, then gathers the allowed and denied permission names from each of the
 * user's roles and hands them to OBAuth through an OBAuthInitialiser. Role Guids are found by
 * walking from the site root to the user's entry and reading its Roles child. That walk is
 * repeated for the role names, the allowed permissions and the denied permissions.
 */
using System;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Authorisation methods specifically for use with the objects in the information manager.
    /// </summary>
    public class AuthTools
    {
        /// <summary>
        /// Creates an authorisation object for the current user
        /// </summary>
        /// <param name="informationManager">the current information manager</param>
        /// <returns>an authorisation object</returns>
        public static IOBAuth InitialiseAuthorisationsForCurrentUser(IInformationManager informationManager)
        {
            // A user built from the current identity is kept only when no stored details exist for
            // its SID; otherwise the stored user replaces it, so its fields feed the lookups
            // below.
            IOBUser currentUser = OBUser.CreateFromCurrentUser();
            var siteUser = informationManager.GetStoredUserDetails(currentUser.SID);
            if (siteUser != null)
            {
                currentUser = siteUser;
            }
            return InitialiseAuthorisationsForOBUser(currentUser, informationManager);
        }

        /// <summary>
        /// Creates an authorisation object based on an IOBUser
        /// </summary>
        /// <param name="sid">the users SID or login name.</param>
        /// <returns>an authorisation object</returns>
        public static IOBAuth InitialiseAuthorisationsForSID(string sid, IInformationManager informationManager)
        {
            // Only the SID is set here; Guid, Roles and, when null, UserName are filled in on this
            // new user by the call below.
            return InitialiseAuthorisationsForOBUser(new OBUser() { SID = sid }, informationManager);
        }

        /// <summary>
        /// Creates an authorisation object based on an IOBUser
        /// </summary>
        /// <param name="obUser">the user to obtain authorisations for.</param>
        /// <param name="informationManager">the current informaiton manager</param>
        /// <returns>an authorisation object</returns>
        public static IOBAuth InitialiseAuthorisationsForOBUser(IOBUser obUser, IInformationManager informationManager)
        {
            // Stays null, and so is returned as null, when either the information manager or the
            // user is null.
            IOBAuth iobAuth = null;
            if ((informationManager != null) && (obUser != null))
            {
                OBAuthInitialiser obAuthInitialiser = new OBAuthInitialiser() { User = obUser };
                // Writes onto the caller's user object; this is Guid.Empty when there is no site
                // root, no users item or no entry for the SID.
                obUser.Guid = GetUserGuid(informationManager, obUser);
                // Runs before the permission lookups, and its role walk also fills UserName from
                // the stored entry when it is still null.
                obUser.Roles = GetUserRoleNames(informationManager, obUser);
                // Each permission lookup reads the role Guids again from the stored user entry
                // instead of reusing the roles found above.
                obAuthInitialiser.AllowedPermissions = GetAllowedPermissionsForUser(obUser, informationManager);
                obAuthInitialiser.DeniedPermissions = GetDeniedPermissionsForUser(obUser, informationManager);
                iobAuth = new OBAuth(obAuthInitialiser);
            }
            return iobAuth;
        }

        private static Guid GetUserGuid(IInformationManager informationManager, IOBUser obUser)
        {
            Guid guid = Guid.Empty;
            if (informationManager.SiteRootItem != null)
            {
                // This is the same path that GetUserRoleGuids uses, so the two must change
                // together or the Guid and the roles would come from different places.
                IInformationItem users = informationManager.SiteRootItem.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\Users:Users", false);
                if (users != null)
                {
                    IInformationItem user = users.GetItem(obUser.SID, "User", false);
                    if (user != null)
                    {
                        guid = user.Guid;
                    }
                }
            }
            return guid;
        }

        /// <summary>
        /// Role names are the ID of each role item; a Guid with no matching item is skipped, and
        /// the order follows the hash set's enumeration.
        /// </summary>
        private static IList<string> GetUserRoleNames(IInformationManager informationManager, IOBUser obUser)
        {
            HashSet<Guid> roleGuids = GetUserRoleGuids(informationManager, obUser);
            IList<string> roleNames = new List<string>();
            foreach (Guid guid in roleGuids)
            {
                IInformationItem role = informationManager.GetItem(guid);
                if (role != null)
                {
                    roleNames.Add(role.ID);
                }
            }
            return roleNames;
        }

        private static HashSet<Guid> GetUserRoleGuids(IInformationManager informationManager, IOBUser obUser)
        {
            // A hash set, so a role listed twice under the user's Roles item is counted once.
            HashSet<Guid> roleGuids = new HashSet<Guid>();

            if (informationManager.SiteRootItem != null)
            {
                IInformationItem users = informationManager.SiteRootItem.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\Users:Users", false);
                if (users != null)
                {
                    IInformationItem user = users.GetItem(obUser.SID, "User", false);
                    if (user != null)
                    {
                        //Assign the user name if it has not been set when finding the user
                        if (obUser.UserName == null)
                        {
                            obUser.UserName = user.GetValueAsString("UserName", "");
                        }

                        IInformationItem roles = user.GetItem("Roles", "Roles", false);
                        if (roles != null)
                        {
                            // Properties are loaded first so that Properties holds the stored role
                            // entries before they are enumerated.
                            roles.EnsurePropertiesArePopulated();
                            foreach (IItemProperty property in roles.Properties.Values)
                            {
                                // Only Guid values count and property names are ignored. For
                                // example, A=g1, B=g1 and C=Guid.Empty yield the set {g1}.
                                if (property.Value is Guid)
                                {
                                    Guid roleGuid = (Guid)property.Value;
                                    if (roleGuid != Guid.Empty)
                                    {
                                        roleGuids.Add(roleGuid);
                                    }
                                }

                            }
                        }
                    }
                }
            }
            return roleGuids;
        }

        /// <summary>
        /// A name is denied when any role's DeniedPermissions child has a property of that name
        /// whose value is boolean true; false or non-boolean values are ignored.
        /// </summary>
        private static HashSet<string> GetDeniedPermissionsForUser(IOBUser obUser, IInformationManager informationManager)
        {
            HashSet<string> deniedPermissions = new HashSet<string>();

            HashSet<Guid> roleGuids = GetUserRoleGuids(informationManager, obUser);

            foreach (Guid roleGuid in roleGuids)
            {
                IInformationItem role = informationManager.GetItem(roleGuid);
                if (role != null)
                {
                    IInformationItem deniedPermissionsRoot = role.GetItem("DeniedPermissions", "Permissions", false);
                    if (deniedPermissionsRoot != null)
                    {
                        deniedPermissionsRoot.EnsurePropertiesArePopulated();

                        foreach (IItemProperty property in deniedPermissionsRoot.Properties.Values)
                        {
                            if ((property.Value is bool) && ((bool)property.Value))
                            {
                                deniedPermissions.Add(property.Name);
                            }
                        }
                    }
                }
            }
            return deniedPermissions;
        }


        /// <summary>
        /// Same as the denied set but read from each role's Permissions child; a name can appear in
        /// both sets, since neither method looks at the other.
        /// </summary>
        private static HashSet<string> GetAllowedPermissionsForUser(IOBUser obUser, IInformationManager informationManager)
        {
            HashSet<string> allowedPermissions = new HashSet<string>();

            HashSet<Guid> roleGuids = GetUserRoleGuids(informationManager, obUser);

            foreach (Guid roleGuid in roleGuids)
            {
                IInformationItem role = informationManager.GetItem(roleGuid);
                if (role != null)
                {
                    IInformationItem allowedPermissionsRoot = role.GetItem("Permissions", "Permissions", false);
                    if (allowedPermissionsRoot != null)
                    {
                        allowedPermissionsRoot.EnsurePropertiesArePopulated();

                        foreach (IItemProperty property in allowedPermissionsRoot.Properties.Values)
                        {
                            if ((property.Value is bool) && ((bool)property.Value))
                            {
                                allowedPermissions.Add(property.Name);
                            }
                        }
                    }
                }
            }
            return allowedPermissions;
        }
    }
}
