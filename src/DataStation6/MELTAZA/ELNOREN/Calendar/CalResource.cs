/*
 * Picks the calendar wrapper class for an information item by comparing its item type name with
 * StringUtilities.StrEq. Three names are fixed strings and three come from the CalTypes
 * definitions.
 */
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Calendar
{
    #region cal resource
    //
    public static class CalResource
    {
        /// <summary>
        /// Names are checked in the order shown and the first match wins; a null item or an
        /// unrecognized type name returns null, so callers must handle a missing wrapper.
        /// </summary>
        public static IViewableItem ViewableItem(IInformationItem informationItem)
        {
            IViewableItem result = null;
            if (informationItem != null)
            {
                if (StringUtilities.StrEq(informationItem.ItemType.Name, "Patient"))
                {
                    result = new CalContactViewableItem(informationItem);
                }
                else if (StringUtilities.StrEq(informationItem.ItemType.Name, "Company"))
                {
                    result = new CalCompanyViewableItem(informationItem);
                }
                else if (StringUtilities.StrEq(informationItem.ItemType.Name, CalTypes.LocationType.Name))
                {
                    result = new CalLocationViewableItem(informationItem);
                }
                else if (StringUtilities.StrEq(informationItem.ItemType.Name, CalTypes.CarType.Name))
                {
                    result = new CalCarViewableItem(informationItem);
                }
                else if (StringUtilities.StrEq(informationItem.ItemType.Name, CalTypes.RoomType.Name))
                {
                    result = new CalRoomViewableItem(informationItem);
                }
                else if (StringUtilities.StrEq(informationItem.ItemType.Name, "StaffMember"))
                {
                    result = new CalStaffMemberViewableItem(informationItem);
                }
            }
            return result;
        }
    }
    #endregion
}
