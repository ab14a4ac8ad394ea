/*
 * Tests smart-group membership, staff role sorting and note creation and signing, each on a fresh
 * in-memory InformationManager. Each test builds a company, patient, device and job tree through
 * AddPatientWithJob, then runs a checker or helper against it. The class is in the
 * "InformationManager" test collection, so xUnit runs it one test at a time with the other classes
 * in that collection. Auth gives an authoriser that grants only the named permissions; it decides
 * whether a closed job still takes a note.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;
using Xunit;

namespace DataStation6.Tests
{
    // The rules under the home screen and the notes (no WPF type at run time).
    [Collection("InformationManager")]
    public class HomeScreenTests
    {
        /// <summary>
        /// Adds Patient "id" under the company, Device "D-id" with the given DeviceType, and Job
        /// "J-id" under that. It returns the patient and hands back the job through out, because
        /// the checkers take patients while notes hang on jobs.
        /// </summary>
        static IInformationItem AddPatientWithJob(IInformationManager im, IInformationItem company, string id, string deviceType, out IInformationItem job)
        {
            var patient = im.AddItem(company, id, "Patient");
            patient.SetValue("LastName", "Patient " + id);
            var device = im.AddItem(patient, "D-" + id, "Device");
            device.SetValue("DeviceType", deviceType);
            job = im.AddItem(device, "J-" + id, "Job");
            return patient;
        }

        /// <summary>
        /// The user "tech" holds exactly the permissions passed in and no others.
        /// </summary>
        static OBAuth Auth(params string[] permissions)
        {
            return new OBAuth(new OBAuthInitialiser { User = new OBUser { UserName = "tech" }, AllowedPermissions = new HashSet<string>(permissions) });
        }

        [Fact]
        public void SmartGroupsTakeThePatientsTheirCheckersAccept()
        {
            var im = InformationManager.GetNewInstance();
            var company = im.AddItem(null, "C1", "Company");
            IInformationItem job1, job2, job3;
            var orthosis = AddPatientWithJob(im, company, "P1", "Orthosis", out job1);
            var indicated = AddPatientWithJob(im, company, "P2", "Prosthesis", out job2);
            // This content definition gives patient P2 the indication entries TF and TT, separated
            // by "//".
            im.AddItem(job2, "CD", "ContentDefinition").SetValue("DeviceTypeParameters", "TF//TT//");
            var sent = AddPatientWithJob(im, company, "P3", "Prosthesis", out job3);
            im.AddItem(job3, "O1", "Order").SetValue("DateSent", new DateTime(2020, 3, 1));
            // This order under job2 has no DateSent, so P2 must stay out of the sent jobs.
            im.AddItem(job2, "O2", "Order");

            var byType = new IndicationSmartGroupContentChecker(null, new[] { "Orthosis" });
            Assert.True(byType.CheckItemBelongsToSmartGroup(orthosis));
            Assert.False(byType.CheckItemBelongsToSmartGroup(indicated));
            // Passing the job instead of its patient gives false, even though the job's device is
            // an Orthosis.
            Assert.False(byType.CheckItemBelongsToSmartGroup(job1));

            // an indication matches a whole entry of the content definition's parameters
            var byIndication = new IndicationSmartGroupContentChecker(new[] { "TT" }, null);
            Assert.True(byIndication.CheckItemBelongsToSmartGroup(indicated));
            // "T" is only a prefix of the entries TF and TT, so it does not match either of them.
            Assert.False(new IndicationSmartGroupContentChecker(new[] { "T" }, null).CheckItemBelongsToSmartGroup(indicated));
            Assert.False(byIndication.CheckItemBelongsToSmartGroup(orthosis));

            // only an order with a send date puts the patient among the sent jobs
            var sentJobs = new SentJobsSmartGroupContentChecker();
            Assert.True(sentJobs.CheckItemBelongsToSmartGroup(sent));
            Assert.False(sentJobs.CheckItemBelongsToSmartGroup(indicated));
        }

        [Fact]
        public void StaffRolesSortByTheirNameInTheLanguageOrElseByTheirID()
        {
            var im = InformationManager.GetNewInstance();
            im.SiteRootItem = im.AddItem(null, "Site1", "Site");
            // SiteRootItem is set on the line above so that this call can return the item holding
            // the role categories.
            var staffTypes = StaffRoleHelper.GetStaffTypesItem(im);
            im.AddItem(staffTypes, "PT", "Category").SetValue("DisplayName_English", "Prosthetist");
            im.AddItem(staffTypes, "OT", "Category");
            im.AddItem(staffTypes, "AD", "Category").SetValue("DisplayName_English", "Administrator");

            // In English, AD shows as Administrator, OT has no English name and keeps its ID, and
            // PT shows as Prosthetist. In Deutsch no role has a name, so all three sort by ID.
            Assert.Equal(new[] { "Administrator", "OT", "Prosthetist" }, StaffRoleHelper.GetAvailableStaffRoles(im, "English").Select(x => x.StaffRoleDisplayName));
            Assert.Equal(new[] { "AD", "OT", "PT" }, StaffRoleHelper.GetAvailableStaffRoles(im, "Deutsch").Select(x => x.StaffRoleDisplayName));
        }

        [Fact]
        public void NoteIsAddedUnderAJobUnlessTheJobIsClosed()
        {
            var im = InformationManager.GetNewInstance();
            IInformationItem job;
            AddPatientWithJob(im, im.AddItem(null, "C1", "Company"), "P1", "Orthosis", out job);

            // The note is found by the job's Guid and is created with a Metadata child and an
            // InitialCreationDate.
            var note = DSInformationManagerHelper.AddNote(job.Guid, im);
            Assert.Same(job, note.Parent);
            Assert.Equal("Note", note.ItemType.Name);
            Assert.NotNull(note.GetItem("Metadata", "Metadata", false));
            Assert.NotEqual(DateTime.MinValue, note.GetValueAsDateTime("InitialCreationDate", DateTime.MinValue));

            // a closed job takes no new note from a user without the right to change closed jobs
            im.AddItem(job, "Status", "Status").SetValue("IsClosed", true);
            im.Authoriser = Auth("CreateNote");
            // With only CreateNote, the refusal reports a closed job, and the job still has just
            // the first note.
            var refused = Assert.Throws<CannotModifyNoteException>(() => DSInformationManagerHelper.AddNote(job.Guid, im));
            Assert.True(refused.JobIsClosed);
            Assert.Single(job.FindMatchingItems(null, "Note", false));

            im.Authoriser = Auth("AllowModifyClosedJobs_All");
            Assert.NotNull(DSInformationManagerHelper.AddNote(job.Guid, im));
            // A Guid.Empty job gives null instead of a note.
            Assert.Null(DSInformationManagerHelper.AddNote(Guid.Empty, im));
        }

        [Fact]
        public void NoteContentStaysUnsignedUntilSigned()
        {
            var im = InformationManager.GetNewInstance();
            IInformationItem job;
            AddPatientWithJob(im, im.AddItem(null, "C1", "Company"), "P1", "Orthosis", out job);
            var note = DSInformationManagerHelper.AddNote(job.Guid, im);
            im.AddItem(note, "Content", "NoteContent").SetValue("NoteText", "Fitted, no pressure marks.");

            // Reuses the active NoteContent set if there is one, otherwise creates a signable set
            // with that name.
            var set = note.GetActiveSetWithName("NoteContent") ?? note.CreateAndAddSignableSet("NoteContent");
            Assert.False(set.IsSigned);
            Assert.Contains(note.SignableSets, x => !x.IsSigned && !x.IsDeleted);

            // Signing the set with a user and a time leaves no unsigned, undeleted set on the
            // note.
            note.SignSet(set, new OBUser { UserName = "tech" }, DateTime.Now);
            Assert.True(set.IsSigned);
            Assert.DoesNotContain(note.SignableSets, x => !x.IsSigned && !x.IsDeleted);
        }
    }
}
