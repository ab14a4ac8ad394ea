/*
 * Finds appointments that clash with a given appointment because they share one of its contacts or
 * resources. CheckBookings is the entry point: it resets the static UsedResources list, then
 * CheckPatientBooking runs CheckContactAvailability for each contact and CheckResourceBooking runs
 * CheckResourceAvailability for each car, room or staff member. The appointment being checked is
 * skipped by its Id, and matches are found through item guids rather than object identity.
 * AppendToList merges the partial results without duplicates, and UsedResources collects each
 * resource found in a clashing appointment as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MindFusion.Scheduling;

// ReSharper disable once CheckNamespace
namespace MELTAZA.ELNOREN.Calendar
{
    internal class Bookings
    {
        // Keeps track of the used resources.
        public static List<CalResourceBase> UsedResources;

        //---------------------------------------------------------------------------
        //
        // Check a contact for booking conflicts.
        //
        //---------------------------------------------------------------------------
        public static List<CalAppointment> CheckContactAvailability(
            CalAppointment appointment, CalViewableItem item, 
            IEnumerable<MindFusion.Scheduling.Item> allScheduleItems
            )
        {
            var result = new List<CalAppointment>();

            // Returns an empty list when there is no item to match or nothing to search.
            if (item == null || allScheduleItems == null)
                return result;

            // Each schedule item is cast to CalAppointment, so a schedule item of another type
            // throws here.
            foreach (CalAppointment appt in allScheduleItems)
            {
                // Skips the appointment being checked, matched by Id, since the schedule list may
                // contain it too.
                if (!MELTAZA.ELNOREN.Tools.StringUtilities.StrEq(appt.Id, appointment.Id))
                {
                    foreach (CalContact patient in appt.Contacts)
                    {
                        var vi = patient.Viewableitem as CalViewableItem;
                        // An appointment is added once per matching contact, so it can appear more
                        // than once here; callers remove duplicates with AppendToList.
                        if (Tools.CompareItemGuids(item, vi))
                            result.Add(appt);
                    }
                }
            }

            return result;
        }

        //
        // Resources
        //  The appointment contains copies of the original viewable items, 
        //  therefore we cannot just compare objects, we haveto use the item guid.
        //
        public static List<CalAppointment> CheckResourceAvailability(
            CalAppointment appointment, CalViewableItem resourceItem, 
            IEnumerable<MindFusion.Scheduling.Item> allScheduleItems
            )
        {
            var result = new List<CalAppointment>();
            if (allScheduleItems == null)
                return result;

            foreach (CalAppointment appt in allScheduleItems)
            {
                if (!MELTAZA.ELNOREN.Tools.StringUtilities.StrEq(appt.Id, appointment.Id))
                {
                    // FindResource looks for the resource by the guid of the item's
                    // InformationItem and returns null when the other appointment does not book
                    // it.
                    CalResourceBase resource = appt.FindResource(resourceItem.InformationItem.Guid);
                    if (resource != null)
                    {
                        // Each distinct resource is recorded once across all calls within one
                        // CheckBookings run.
                        if (!UsedResources.Contains(resource))
                            UsedResources.Add(resource);
                        result.Add(appt);
                    }
                }
            }

            return result;
        }

        //---------------------------------------------------------------------------
        //
        // Check appointment for booking conflicts.
        //
        //---------------------------------------------------------------------------
        public static List<CalAppointment> CheckBookings(
            CalAppointment appointment, 
            IEnumerable<MindFusion.Scheduling.Item> allScheduleItems)
        {
            // Reset before the null check, so UsedResources reflects only this call even when the
            // method returns early.
            UsedResources = new List<CalResourceBase>();
            var result = new List<CalAppointment>();

            // If there is no appointment or no list of all appointmenst, exit.
            if (appointment == null || allScheduleItems == null)
                return result;

            // Contact clashes are added first, then resource clashes; an appointment that clashes
            // on both appears once, at its first position.
            List<CalAppointment> patientList = CheckPatientBooking(appointment, allScheduleItems);
            AppendToList(result, patientList);

            IEnumerable<CalAppointment> resourceList = CheckResourceBooking(appointment, allScheduleItems);
            AppendToList(result, resourceList);

            return result;
        }

        private static List<CalAppointment> CheckPatientBooking(
            CalAppointment appointment, 
            IEnumerable<MindFusion.Scheduling.Item> allScheduleItems
            )
        {
            var result = new List<CalAppointment>();

            // Only CalContact entries are checked; contacts of other types are ignored.
            foreach (Contact c in appointment.Contacts)
            {
                var contact = c as CalContact;
                if (contact != null)
                {
                    List<CalAppointment> patientList = CheckContactAvailability(
                        appointment, contact.Viewableitem as CalViewableItem, allScheduleItems);

                    AppendToList(result, patientList);
                }
            }

            return result;
        }

        private static IEnumerable<CalAppointment> CheckResourceBooking(
            CalAppointment appointment, 
            IEnumerable<MindFusion.Scheduling.Item> allScheduleItems
            )
        {
            var result = new List<CalAppointment>();

            // Each resource is tested against the three types, and a resource of none of them is
            // skipped; for example, a booked room and a booked staff member lead to two
            // CheckResourceAvailability calls whose results are merged.
            foreach (Resource r in appointment.Resources)
            {
                var car = r as CalCar;
                var room = r as CalRoom;
                var staffMember = r as CalStaffMember;

                if (car != null)
                {
                    List<CalAppointment> resourceList = CheckResourceAvailability(
                        appointment, car.Viewableitem as CalViewableItem, allScheduleItems);

                    AppendToList(result, resourceList);
                }

                if (room != null)
                {
                    List<CalAppointment> resourceList = CheckResourceAvailability(
                        appointment, room.Viewableitem as CalViewableItem, allScheduleItems);

                    AppendToList(result, resourceList);
                }

                if (staffMember != null)
                {
                    List<CalAppointment> resourceList = CheckResourceAvailability(
                        appointment, staffMember.Viewableitem as CalViewableItem, allScheduleItems);

                    AppendToList(result, resourceList);
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the items of list2 that list1 lacks, keeping list1's order; Contains uses the
        /// appointments' equality, and a null list makes the call do nothing.
        /// </summary>
        private static void AppendToList(ICollection<CalAppointment> list1, IEnumerable<CalAppointment> list2)
        {
            if (list2 == null || list1 == null)
                return;

            foreach (CalAppointment appt in list2)
            {
                if (!list1.Contains(appt))
                    list1.Add(appt);
            }
        }
    }
}
