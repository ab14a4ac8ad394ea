/*
 * Builds calendar resources and reminders from information items. Each Create method returns null
 * for a null item. Otherwise it constructs the target and copies the item's properties onto it by
 * name through FillFromInformationItem. For the resource types it then keeps a reference to the
 * source item in InformationItem, so the copied values come only from the item's property list.
 */
using System;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Extensions;
using MindFusion.Scheduling;

namespace MELTAZA.ELNOREN.Calendar {
    public static class CalMfData {
        public static CalCar CreateCarFromInformationItem(IInformationItem informationItem) {
            CalCar result = null;
            if (informationItem != null) {
                result = new CalCar();
                FillFromInformationItem(result, informationItem);
                result.InformationItem = informationItem;
            }
            return result;
        }

        public static CalContact CreateContactFromInformationItem(IInformationItem informationItem) {
            CalContact result = null;
            if (informationItem != null) {
                // Only contacts take the item's ItemType at construction, before any property is
                // copied.
                result = new CalContact(informationItem.ItemType);
                FillFromInformationItem(result, informationItem);
                result.InformationItem = informationItem;
            }
            return result;
        }

        public static CalLocation CreateLocationFromInformationItem(IInformationItem informationItem) {
            CalLocation result = null;
            if (informationItem != null) {
                result = new CalLocation();
                FillFromInformationItem(result, informationItem);
                result.InformationItem = informationItem;
            }
            return result;
        }

        public static CalPlace CreatePlaceFromInformationItem(IInformationItem informationItem) {
            CalPlace result = null;
            if (informationItem != null) {
                result = new CalPlace();
                FillFromInformationItem(result, informationItem);
                result.InformationItem = informationItem;
            }
            return result;
        }

        /// <summary>
        /// Unlike the resource builders, the reminder receives the item's property values but keeps
        /// no link back to the item.
        /// </summary>
        public static MindFusion.Scheduling.Reminder CreateReminderFromInformationItem(IInformationItem informationItem) {
            // New Reminder object
            MindFusion.Scheduling.Reminder result = null;
            if (informationItem != null) { // Check that informationItem is not NULL
                result = new MindFusion.Scheduling.Reminder(); // Initialize Reminder 
                FillFromInformationItem(result, informationItem); // Fill Reminder from InformationItem
            }
            return result; // Return Reminder object
        }

        public static CalRoom CreateRoomFromInformationItem(IInformationItem informationItem) {
            CalRoom result = null;
            if (informationItem != null) {
                result = new CalRoom();
                FillFromInformationItem(result, informationItem);
                result.InformationItem = informationItem;
            }
            return result;
        }

        private static void FillFromInformationItem(object resource, IInformationItem informationItem) {
            try {
                // Each entry's Value carries both the target property name and the value to
                // assign; for example, an entry named CarName with value "Van 2" is handed to
                // CalTools.SetPropertyValue with those two.
                foreach (var prop in informationItem.Properties) {
                    CalTools.SetPropertyValue(resource, prop.Value.Name, prop.Value.Value);
                }
            } catch (Exception e) {
                Console.WriteLine(e.Message);
            }
        }
    }
}
