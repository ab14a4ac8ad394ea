/*
 * Holds one staff role's identifier, Guid and display name; ToString returns the display name so
 * lists and combo boxes show it.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    public class StaffRole
    {
        public string StaffRoleID { get; set; }
        public Guid StaffRoleGuid { get; set; }
        public string StaffRoleDisplayName { get; set; }
        public override string ToString()
        {
            return StaffRoleDisplayName;
        } // ToString()
    } // StaffRole
}
