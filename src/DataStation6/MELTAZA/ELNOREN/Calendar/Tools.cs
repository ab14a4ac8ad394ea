/*
 * Small calendar helpers: one turns a count and a reminder unit into a TimeSpan, the other tells
 * whether two viewable items refer to the same item by comparing their guids.
 */
using System;

// ReSharper disable once CheckNamespace
namespace MELTAZA.ELNOREN.Calendar
{
    internal class Tools
    {
        public static TimeSpan NewTimeSpan(int time, ReminderUnit reminderUnit)
        {
            TimeSpan reminder;

            switch (reminderUnit)
            {
                case ReminderUnit.Minute:
                    reminder = TimeSpan.FromMinutes(time);
                    break;

                case ReminderUnit.Hour:
                    reminder = TimeSpan.FromHours(time);
                    break;

                // Any unit other than Minute or Hour, Day included, is read as days; for example,
                // 2 with Day gives two days.
                default:
                    reminder = TimeSpan.FromDays(time);
                    break;
            }

            return reminder;
        }

        public static bool CompareItemGuids(CalViewableItem item, CalViewableItem viewableItem)
        {
            bool result = false;

            // Returns false when either item is null, so two nulls do not count as a match.
            if (viewableItem != null && item != null)
            {
                if (item.ItemGUID == viewableItem.ItemGUID)
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
