/*
 * Defines the calendar's fixed identifiers: string constants for an item name, a type name and
 * five name prefixes. Static properties each build an InformationItemType, or in one case an
 * InformationItem, from a hard-coded Guid and a name. Every getter constructs a new object on each
 * read, so two reads are never the same reference. Code comparing them should rely on the Guid or
 * the name, not on identity.
 */
using System;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Calendar
{
    public static class CalTypes
    {
        public const string RECURRENCE_ITEM_NAME = "RecurrenceItem";
        public const string STAFF_MEMBER_ITEM_TYPE_NAME = "StaffMember";
        /// <summary>
        /// The PREFIX_ constants end in an underscore and differ in length (4 to 12 characters),
        /// which matters to code that strips a prefix by length, as CalTools.GuidString does.
        /// </summary>
        public const string PREFIX_CAR = "Car_";
        public const string PREFIX_CONTACT = "CNT_";
        public const string PREFIX_LOCATION = "LOC_";
        public const string PREFIX_ROOM = "ROOM_";
        public const string PREFIX_STAFF = "StaffMember_";

        public static InformationItemType AppRootItemType
        {
            get { return new InformationItemType(new Guid("2454FC99-3D83-48AC-8162-6D3D37AAE5F6"), "AppRootItemType"); }
        }

        public static InformationItemType AppointmentType
        {
            get { return new InformationItemType(new Guid("309E7D68-FF64-4179-99E0-82C823ADE250"), "AppointmentType"); }
        }

        public static InformationItemType CalResources
        {
            get { return new InformationItemType(new Guid("FC4D97F6-0BED-405A-A828-7F7D5608B7A5"), "CalResources"); }
        }

        public static InformationItemType CarType
        {
            get { return new InformationItemType(new Guid("C59F331F-FBE8-46D5-BFCC-1E01EFD84181"), "CarType"); }
        }

        public static InformationItemType CpoType
        {
            get { return new InformationItemType(new Guid("17424CCA-F0D3-44E6-902B-866392583076"), "CpoType"); }
        }

        /// <summary>
        /// Each read creates a new root item named ResourcesRootItem whose type comes from
        /// GlobalResourcesItemType below, so a fresh type instance is built as well.
        /// </summary>
        public static IInformationItem GlobalResourcesItem
        {
            get { return new InformationItem(new Guid("E137E94E-86B6-447B-A6FD-A712109541E3"), "ResourcesRootItem", GlobalResourcesItemType); }
        }

        public static InformationItemType GlobalResourcesItemType
        {
            get { return new InformationItemType(new Guid("11416B94-8BF8-4AC6-B5E1-5FB4A163E0B4"), "GlobalResourcesItemType"); }
        }

        public static InformationItemType LocationType
        {
            get { return new InformationItemType(new Guid("94DEECD6-2246-4D11-B5CA-6020913D050E"), "LocationType"); }
        }

        public static InformationItemType PlacesType
        {
            get { return new InformationItemType(new Guid("DADBAC79-AF57-4529-AA42-5F1D9B637619"), "PlacesType"); }
        }

        public static InformationItemType RecurrenceType
        {
            get { return new InformationItemType(new Guid("D03291EF-8E07-4448-B965-A1175DBD5FAD"), "RecurrenceType"); }
        }

        public static InformationItemType RoomType
        {
            get { return new InformationItemType(new Guid("D6A9D998-B00F-443F-AE29-DB23A86D45A9"), "RoomType"); }
        }

        public static InformationItemType TechnicianType
        {
            get { return new InformationItemType(new Guid("5DF91278-A14D-4D83-A7E8-481318C5D28B"), "TechnicianType"); }
        }
    }
}
