/*
 * Exercises the calendar's model against an InformationManager built in memory. One test sends a
 * meeting request and reads it back through a second wrapper instance. Others have a CalManager
 * reload appointments, rooms and patients written under a site, and carry a recurrence exception
 * through its stored text form. Each InformationManager test starts its own instance, and the
 * Collection attribute keeps xUnit from running these tests in parallel with the other tests of
 * that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELTAZA.ELNOREN.Calendar;
using MELTAZA.ELNOREN.Data;
using MindFusion.Scheduling;
using Xunit;

namespace DataStation6.Tests
{
    // The calendar's model classes without WPF: CalAppointment and the Cal* resources carry WPF
    // image properties and cannot load under Mono, so appointments are built as CalAppointmentBase.
    [Collection("InformationManager")]
    public class CalendarTests
    {
        /// <summary>
        /// Builds a fresh manager whose site root has the SiteSettings child. The manager is handed
        /// back through im so tests can add their own items, and the site is what each CalManager
        /// is given.
        /// </summary>
        static IInformationItem NewSite(out InformationManager im)
        {
            im = InformationManager.GetNewInstance();
            var site = im.AddItem(null, "Site1", "Site");
            im.SiteRootItem = site;
            im.AddItem(site, "SiteSettings", "SiteLocalisationSettings");
            return site;
        }

        /// <summary>
        /// Gives a series every week on the given days that stops after the given number of
        /// occurrences; Weekly(DaysOfWeek.Thursday, 5) starting Thursday 1 Jan 2026 gives 1, 8, 15,
        /// 22 and 29 Jan.
        /// </summary>
        static Recurrence Weekly(DaysOfWeek days, int occurrences)
        {
            return new Recurrence { Pattern = RecurrencePattern.Weekly, Interval = 1, DaysOfWeek = days, RecurrenceEnd = RecurrenceEnd.NumOccurrences, Occurrences = occurrences };
        }

        [Fact]
        public void InvitationReachesOutlookAndIsReadBackWithItsAnswers()
        {
            // the meeting request as WinAppointment builds it, through the program's Outlook wrapper
            string id = Guid.NewGuid().ToString("N");
            var start = new DateTime(2026, 3, 4, 10, 0, 0);
            var invite = new MELTAZA.ELNOREN.ObOutlook.WelrozoInvite { InviteAppID = id, InviteSubject = "Fitting", InviteBody = "Patient: P7", InviteLocation = "Fitting room", InviteStart = start, InviteEnd = start.AddHours(1) };
            invite.InviteRecipients.Add(new MELTAZA.ELNOREN.ObOutlook.WelrozoRecipient { Name = "Ann Smith", EmailAddress = "ann@example.com" });
            var outlook = new MELTAZA.ELNOREN.ObOutlook.WelrozoOutlook();
            outlook.Initialize();
            outlook.CreateMeetingRequest(invite);
            // Before SendMeetingRequest the meeting cannot be found by its id, so a request that
            // has only been created is not yet visible as a meeting.
            Assert.Null(outlook.LookForMeetingChanges(id));
            outlook.SendMeetingRequest();

            // a window opened later reads the meeting and the answers back from Outlook
            var later = new MELTAZA.ELNOREN.ObOutlook.WelrozoOutlook();
            // A second wrapper, never initialised, finds the sent meeting by the id alone.
            var meeting = later.LookForMeetingChanges(id);
            Assert.Equal(new object[] { "Fitting", "Fitting room", start, start.AddHours(1) }, new object[] { meeting.InviteSubject, meeting.InviteLocation, meeting.InviteStart, meeting.InviteEnd });
            var status = new MELTAZA.ELNOREN.ObOutlook.WelrozoInviteStatus { WelrozoAppID = id };
            later.CheckInviteStatus(status);
            var answer = status.InviteRecipients.Single();
            // The only recipient's response reads "None", since nobody has answered the request.
            Assert.Equal(new[] { "Ann Smith", "ann@example.com", "None" }, new[] { answer.Name, answer.EmailAddress, answer.UserResponse });
        }

        [Fact]
        public void CalManagerLoadsSavedAppointmentsAndRooms()
        {
            InformationManager im;
            var site = NewSite(out im);
            var calendar = new CalManager(im, site);
            // A new site has no rooms, so the room found after reloading can only be the one added
            // below.
            Assert.Empty(calendar.Rooms);

            // a room as the room dialog saves it, under the calendar's resource item
            var roomType = im.InformationTypeProvider.AddInformationItemType(CalTypes.RoomType.Guid, CalTypes.RoomType.Name);
            // The room item is created with the type that was registered with the provider just
            // above, under that type's name.
            var room = new InformationItem(roomType.Name, roomType);
            room.SetValue("RoomName", "Fitting room");
            var resources = site.GetItem("SiteSettings", "SiteLocalisationSettings", false).GetItem("CalResources", CalTypes.CalResources.Name, false);
            im.AddItem(resources, room);

            // an appointment with a reminder and a recurrence, written as the calendar writes it
            var start = new DateTime(2026, 3, 2, 9, 0, 0);
            var app = new CalAppointmentBase { Id = "APP1", HeaderText = "Fitting", StartTime = start, EndTime = start.AddHours(1) };
            // The item is taken before the recurrence is set; UpdateInformationItem then brings
            // the appointment's values into it, and the reload checks them as HeaderText and
            // StartTime.
            var item = app.CalInformationItem;
            app.Recurrence = Weekly(DaysOfWeek.Monday, 3);
            app.UpdateInformationItem();
            CalReminder.UpdateReminderInformationItem(item, new Reminder { Message = "Fitting", TimeInterval = TimeSpan.FromMinutes(30), Type = ReminderType.Leading });
            CalRecurrence.UpdateRecurrenceInformationItem(item, app.Recurrence, "RecurrenceItem");
            // A room is linked by a value named ROOM_ plus the room's Guid in N form, holding that
            // same Guid text, and the reload reads it back under that name.
            item.SetValue("ROOM_" + room.Guid.ToString("N"), room.Guid.ToString("N"));
            im.AddItem(CalManager.GetAppointmentRootItem(site), item);

            // A second CalManager over the same manager sees only what was stored, not the objects
            // built above.
            var reloaded = new CalManager(im, site);
            Assert.Equal("Fitting room", reloaded.Rooms.Single().GetValueAsString("RoomName"));
            var saved = reloaded.Appointments.Single();
            Assert.Equal("Fitting", saved.GetValueAsString("HeaderText"));
            Assert.Equal(start, saved.GetValue("StartTime"));
            Assert.Equal(room.Guid.ToString("N"), saved.GetValueAsString("ROOM_" + room.Guid.ToString("N")));

            var reminder = new Reminder();
            CalReminder.LoadReminderInformation(saved, reminder);
            Assert.Equal(ReminderType.Leading, reminder.Type);
            Assert.Equal(TimeSpan.FromMinutes(30), reminder.TimeInterval);

            // a deleted appointment is no longer listed
            saved.IsDeleted = true;
            // Setting IsDeleted on the loaded item is enough: a CalManager built afterwards leaves
            // it out of Appointments.
            Assert.Empty(new CalManager(im, site).Appointments);
        }

        [Fact]
        public void PatientRemovedFromTheViewIsNoLongerListed()
        {
            InformationManager im;
            var site = NewSite(out im);
            var company = im.AddItem(site, "C-1", "Company");
            var kept = im.AddItem(company, "P-1", "Patient");
            // removing a patient only marks its item deleted
            im.AddItem(company, "P-2", "Patient").IsDeleted = true;
            // Only P-1 is listed: P-2 is still present but marked deleted, and the company between
            // the site and its patients does not hide them.
            Assert.Equal(new[] { kept.Guid }, new CalManager(im, site).Patients.Select(p => p.Guid).ToArray());
        }

        [Fact]
        public void MovedOccurrenceOfAWeeklySeriesSurvivesTheStore()
        {
            var start = new DateTime(2026, 1, 1, 9, 30, 0); // a Thursday
            var master = new CalAppointmentBase { HeaderText = "Fitting", StartTime = start, EndTime = start.AddMinutes(30) };
            var item = master.CalInformationItem;
            master.Recurrence = Weekly(DaysOfWeek.Thursday, 5);
            var schedule = new Schedule();
            schedule.Items.Add(master);
            // the occurrence of 29 Jan is moved to 30 Jan 14:00 and renamed, and kept as a changed occurrence (WinAppointment)
            var moved = schedule.GetAllItems(new DateTime(2026, 1, 29), new DateTime(2026, 1, 30)).Single();
            // The query from 29 to 30 Jan matched only the 9:30 occurrence on 29 Jan, the last of
            // the five. Its start and end are moved together so it keeps its 30 minutes.
            moved.StartTime = new DateTime(2026, 1, 30, 14, 0, 0);
            moved.EndTime = moved.StartTime.AddMinutes(30);
            moved.HeaderText = "Fitting, moved";
            // MarkException records the changed occurrence in the recurrence, so the text stored
            // next carries the new time and header.
            master.Recurrence.MarkException(moved, false);
            CalRecurrence.UpdateRecurrenceInformationItem(item, master.Recurrence, "RecurrenceItem");

            // A fresh appointment with the master's original values gets the series only from the
            // stored text.
            var loaded = new CalAppointmentBase { HeaderText = "Fitting", StartTime = start, EndTime = start.AddMinutes(30) };
            CalRecurrence.AppointmentRecurrence(loaded, item.GetValueAsString("RecurrenceItem"));
            var reloadedSchedule = new Schedule();
            reloadedSchedule.Items.Add(loaded);
            // From 29 to 31 Jan exactly one item shows: the moved one at 14:00 on 30 Jan, with no
            // copy left at 9:30 on 29 Jan.
            var shown = reloadedSchedule.GetAllItems(new DateTime(2026, 1, 29), new DateTime(2026, 1, 31)).Single();
            Assert.Equal(new DateTime(2026, 1, 30, 14, 0, 0), shown.StartTime);
            Assert.Equal("Fitting, moved", shown.HeaderText);
            Assert.Equal(RecurrenceState.Exception, shown.RecurrenceState);
        }
    }
}
