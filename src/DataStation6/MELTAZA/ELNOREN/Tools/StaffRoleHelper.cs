/*
 * Reads the staff role categories kept in the site localisation settings and turns them into
 * StaffRole objects. GetStaffTypesItem resolves the fixed path under the site root item.
 * GetAvailableStaffRoles lists that item's Category children and sorts them by display name.
 * GetStaffRoleItem builds a single role from an item looked up by Guid. Both take the display name
 * from the property "DisplayName_" plus the language code and fall back to the item's ID when it
 * is absent.
 */
using System.Collections.Generic;
using System.Linq;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Tools
{
    public class StaffRoleHelper
    {
        public static IInformationItem GetStaffTypesItem(IInformationManager informationManager)
        {
            return informationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings\\SiteLocalisationSettings:Categories\\Categories:Staff types", true);
        } // GetStaffTypesItem()

        public static IList<StaffRole> GetAvailableStaffRoles(IInformationManager informationManager, string language)
        {
            IList<StaffRole> returnList = new List<StaffRole>();
            // The staff types item is cast and used directly, with no null check on the path
            // lookup.
            foreach (var roleEntry in ((IInformationItemContainer)GetStaffTypesItem(informationManager)).FindMatchingItems(null, "Category", false))
            {
                StaffRole newRole = new StaffRole();
                newRole.StaffRoleGuid = roleEntry.Guid;
                newRole.StaffRoleID = roleEntry.ID;
                // For language "en" the key is "DisplayName_en"; if that property is missing, the
                // role shows its ID instead.
                if (((IPropertiesCollection)roleEntry).ValueExists("DisplayName_" + language))
                {
                    newRole.StaffRoleDisplayName = ((IPropertiesCollection)roleEntry).GetValueAsString("DisplayName_" + language);
                }
                else
                {
                    newRole.StaffRoleDisplayName = roleEntry.ID;
                } // if (category.ValueExists())

                returnList.Add(newRole);
            } // foreach (availableRole)

            // OrderBy is a stable sort, so roles with equal display names keep the order in which
            // they were found.
            return new List<StaffRole>(returnList.OrderBy(x => x.StaffRoleDisplayName));
        } // GetAvailableStaffRoles()

        public static StaffRole GetStaffRoleItem(IInformationManager informationManager, System.Guid roleGuid, string language)
        {
            StaffRole returnRole = null;
            // Any item with this Guid is converted; nothing checks that it lies under the staff
            // types item.
            var roleEntry = informationManager.GetItem(roleGuid);
            if (roleEntry != null)
            {
                returnRole = new StaffRole();
                returnRole.StaffRoleGuid = roleEntry.Guid;
                returnRole.StaffRoleID = roleEntry.ID;
                if (((IPropertiesCollection)roleEntry).ValueExists("DisplayName_" + language))
                {
                    returnRole.StaffRoleDisplayName = ((IPropertiesCollection)roleEntry).GetValueAsString("DisplayName_" + language);
                }
                else
                {
                    returnRole.StaffRoleDisplayName = roleEntry.ID;
                } // if (category.ValueExists())
            } // if (roleEntry != null)

            // Returns null when the Guid matches no item.
            return returnRole;
        } // GetStaffRoleItem()

    } // StaffRoleHelper
}
