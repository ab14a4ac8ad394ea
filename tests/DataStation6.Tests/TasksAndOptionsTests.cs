/*
 * Exercises tasks, the reminder scan and the settings that option pages store, using fresh
 * information managers and temporary Compact database files. SignIn builds a site with a user and
 * a job, then points the task-list builder, the loader and their authoriser at that manager.
 * AddTask creates tasks under the site. SaveSite and LoadSite carry a site through a
 * password-protected file into a second manager, so each check reads back what was persisted. The
 * tests assign static members of the task, reminder and crypto classes, which is why they share
 * one collection and why the crypto test restores the key and IV afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.OBCryptoLib;
using MELTAZA.ELNOREN.Reminder;
using MELTAZA.ELNOREN.Tools;
using Xunit;

namespace DataStation6.Tests
{
    // Tasks, reminders and the settings the options pages write. The InformationManager
    // instances and the reminder are process-wide, so these tests share one collection.
    [Collection("InformationManager")]
    public class TasksAndOptionsTests
    {
        /// <summary>
        /// Used both as the user item's ID and as the SID the authorisations are built for. Tasks
        /// made through that authoriser come back assigned to it (see the check at 445); the
        /// own-tasks test uses a different SID for a task that belongs to someone else.
        /// </summary>
        const string Sid = "S-1-5-21-3001";

        // A site with a signed-in user and a job, and the task list model pointed at it.
        static IOBAuth SignIn(IInformationManager im, out IInformationItem site, out IInformationItem job)
        {
            // The site has no parent and becomes SiteRootItem before any settings or tasks hang
            // below it.
            site = im.AddItem(null, "Site", "Site");
            im.SiteRootItem = site;
            var settings = im.AddItem(site, "SiteSettings", "SiteLocalisationSettings");
            var user = im.AddItem(im.AddItem(settings, "Users", "Users"), Sid, "User");
            user.SetValue("UserName", "anna");
            var patient = im.AddItem(im.AddItem(site, "C1", "Company"), "P1", "Patient");
            job = im.AddItem(im.AddItem(patient, "D1", "Device"), "J1", "Job");

            // The authoriser is built only after the user item exists. The builder and loader
            // members assigned next are static, so each test that calls SignIn re-points them at
            // its own manager and authoriser; without that step they would hold whatever the
            // previous test left there.
            IOBAuth auth = AuthTools.InitialiseAuthorisationsForSID(Sid, im);
            OBTasklistLoader.InitializeInformationManager(im);
            ObTaskListItemBuilder.InformationManager = im;
            ObTaskListItemBuilder.Authoriser = auth;
            OBTasklistLoader.Authoriser = auth;
            return auth;
        }

        // As the home editor does it: a new task for the item, owner set, saved under the site.
        static IObTasklistItem AddTask(IOBAuth auth, IInformationItem site, IInformationItem job, string text, DateTime due)
        {
            // Owner ID and Guid tie the task to the job, and the due date lives on its current
            // state. The task itself is saved under the site, not under the job.
            IObTasklistItem task = ObTaskListItemBuilder.NewObTasklistItem(auth);
            task.OwnerId = job.ID;
            task.OwnerGuid = job.Guid;
            task.Description = text;
            task.CurrentState.DueDate = due;
            ObTaskListItemBuilder.SaveObTasklistItem(task, site);
            return task;
        }

        // saves the site into the database file of the folder, as the host's save does
        static void SaveSite(string dir, IInformationManager im, IInformationItem site)
        {
            // "pw" must match the password the tests pass to NewDatabase. SaveData takes the site
            // plus the root item's Guid, and each step's boolean result is asserted.
            var dataLayer = new DataLayerCe(dir, "ds.sdf", "pw");
            Assert.True(dataLayer.Open());
            Assert.True(dataLayer.SaveData(site, im.RootItem.Guid));
            dataLayer.Close();
        }

        // opens the saved database in another session and loads the site into it
        static IInformationItem LoadSite(IInformationManager reopened, DataLayerCe loader, Guid siteGuid)
        {
            Assert.True(loader.Open());
            // A bare site item with the saved Guid, flagged as unpopulated so that LoadDataOfItem
            // fills its properties and sub-items from the file. The loader stays open, and the
            // caller closes it after reading.
            var siteAgain = reopened.CreateNewItem(siteGuid, "Site", "Site");
            siteAgain.PropertiesPopulated = false;
            siteAgain.SubItemsPopulated = false;
            reopened.AddItem(null, siteAgain);
            loader.LoadDataOfItem(siteAgain, 1);
            return siteAgain;
        }

        /// <summary>
        /// Runs one reminder pass over the site with the "AllTasks" filter and no cancellation,
        /// returning the items it would remind of.
        /// </summary>
        static IList<ReminderItem> Scan(IInformationItem site)
        {
            return ReminderTasks.DoWork(site, CancellationToken.None, "AllTasks");
        }

        [Fact]
        public void TaskForAJobIsSavedAndLoadedBackWithItsState()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6-" + Guid.NewGuid().ToString("N"))).FullName;
            Assert.True(new SqlCeCreate().NewDatabase(Path.Combine(dir, "ds.sdf"), "pw", true));
            var im = InformationManager.GetNewInstance();
            IInformationItem site, job;
            var auth = SignIn(im, out site, out job);
            // A fixed due time, so it can be compared exactly after the round trip.
            var due = new DateTime(2026, 3, 2, 9, 0, 0);
            var task = AddTask(auth, site, job, "Check the fitting", due);
            SaveSite(dir, im, site);

            // another session: the site and the job are loaded, then the task list is read
            var reopened = InformationManager.GetNewInstance();
            var loader = new DataLayerCe(dir, "ds.sdf", "pw");
            var siteAgain = LoadSite(reopened, loader, site.Guid);
            reopened.SiteRootItem = siteAgain;
            // The job must be loaded back too, or the task's owner would point at nothing.
            Assert.NotNull(reopened.GetItemByPath(@"Site:Site\Company:C1\Patient:P1\Device:D1\Job:J1", false));
            // The loader still points at the first session's manager from SignIn, so it is
            // re-pointed at the reopened one before reading.
            OBTasklistLoader.InitializeInformationManager(reopened);
            IObTaskList list = new OBTasklistLoader(reopened).LoadTasklistFromInformationItem(OBTasklistLoader.TaskListRootItem());
            loader.Close();

            var loaded = Assert.Single(list);
            Assert.Equal(task.Guid, loaded.Guid);
            Assert.Equal("Check the fitting", loaded.Description);
            Assert.Equal(job.Guid, loaded.OwnerGuid);
            Assert.Equal("J1", loaded.OwnerId);
            Assert.False(loaded.IsDeleted);
            Assert.Equal(due, loaded.CurrentState.DueDate);
            // AddTask never sets the assignee: the value comes from creating the task through the
            // signed-in authoriser.
            Assert.Equal(Sid, loaded.CurrentState.AssignedToUserSID);
            Assert.False(loaded.CurrentState.Done);
        }

        [Fact]
        public void ReminderFindsTheDueTaskAndNotTheLaterOne()
        {
            var im = InformationManager.GetNewInstance();
            IInformationItem site, job;
            var auth = SignIn(im, out site, out job);
            // One task is a day overdue and one is due in a week; only the overdue one should be
            // reported.
            AddTask(auth, site, job, "Call the patient", DateTime.Now.AddDays(-1));
            AddTask(auth, site, job, "Order the liner", DateTime.Now.AddDays(7));

            IList<ReminderItem> found = null;
            var signal = new ManualResetEventSlim();
            // The reminder is cleared before starting and again in the finally, so the test
            // neither reuses a reminder left by another test nor leaves its own behind.
            ReminderManager.Reminder = null;
            ReminderManager.Authoriser = auth;
            // The callback keeps the list and sets the signal. The wait below fails the test if no
            // result arrives within 20 seconds.
            ReminderManager.StartReminder(site, (s, e) => { found = e.List; signal.Set(); }, "OwnTasks");
            try
            {
                Assert.True(signal.Wait(TimeSpan.FromSeconds(20)));
            }
            finally
            {
                ReminderManager.StopReminder();
                ReminderManager.Reminder = null;
            }

            var item = Assert.Single(found);
            Assert.Equal("Call the patient", item.Subject);
            // DueDate is text, compared with yesterday's short date in the current culture.
            Assert.Equal(DateTime.Now.AddDays(-1).ToShortDateString(), item.DueDate);
        }

        [Fact]
        public void TaskMarkedDoneIsNoLongerReminded()
        {
            var im = InformationManager.GetNewInstance();
            IInformationItem site, job;
            var auth = SignIn(im, out site, out job);
            // Due two hours ago, so the first scan must report it.
            AddTask(auth, site, job, "Check the fitting", DateTime.Now.AddHours(-2));
            var reminded = Assert.Single(Scan(site));
            // Clears the dirty state left by adding the task, so the IsLocallyDirty check below
            // reflects only the done-state save.
            site.AcceptChanges();

            // as the reminder dialog's Done button: a new done state is added and saved
            IObTasklistItem task = ObTaskListItemBuilder.LoadTasklistItemFromInfoItem(reminded.InformationItem);
            // A new state derived from the current one. It is dated a second ahead of now, so it
            // is later than the state the task was created with.
            IObTasklistItemState state = ObTaskListItemBuilder.NewObTasklistItemState(task.CurrentState);
            state.Done = true;
            state.StateDate = DateTime.Now.AddSeconds(1);
            task.AddState(state);
            OBTasklistLoader.SaveTasklistItem(task, reminded.InformationItem);

            // the home editor saves the task when the dialog closes only if it is locally dirty
            Assert.True(reminded.InformationItem.IsLocallyDirty);
            // With the done state saved, the same scan now finds nothing.
            Assert.Empty(Scan(site));
        }

        [Fact]
        public void OwnTasksReminderLeavesOutTasksAssignedToOthers()
        {
            var im = InformationManager.GetNewInstance();
            IInformationItem site, job;
            var auth = SignIn(im, out site, out job);
            AddTask(auth, site, job, "Mine", DateTime.Now.AddDays(-1));
            // A task with no owner, assigned to another SID and saved under the same site.
            var other = ObTaskListItemBuilder.NewObTasklistItem(auth);
            other.Description = "Theirs";
            other.CurrentState.DueDate = DateTime.Now.AddDays(-1);
            other.CurrentState.AssignedToUserSID = "S-1-5-21-9999";
            ObTaskListItemBuilder.SaveObTasklistItem(other, site);

            // ReminderTasks keeps its own static authoriser, set here because the scan is called
            // directly. "OwnTasks" keeps only "Mine", while "AllTasks" counts both tasks.
            ReminderTasks.Authoriser = auth;
            Assert.Equal(new[] { "Mine" }, ReminderTasks.DoWork(site, CancellationToken.None, "OwnTasks").Select(x => x.Subject));
            Assert.Equal(2, ReminderTasks.DoWork(site, CancellationToken.None, "AllTasks").Count);
        }

        [Fact]
        public void AppConnectionPasswordIsStoredEncryptedAndReadBackInAnotherSession()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6-" + Guid.NewGuid().ToString("N"))).FullName;
            Assert.True(new SqlCeCreate().NewDatabase(Path.Combine(dir, "ds.sdf"), "pw", true));
            // The path includes the machine name, so the connection definition is stored per
            // machine beneath the site settings; GetItemByPath with true creates the missing
            // levels.
            string path = @"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:MachinePreferences\SiteLocalisationSettings:" + Environment.MachineName
                + @"\SiteLocalisationSettings:ApplicationDBConnectionDefinitions\ApplicationDBConnectionDefinition:Calendar";
            // Key and IV are static; they are saved here and restored in the finally so other
            // tests keep their values.
            string oldKey = OBDesCrypto.DesKey, oldIV = OBDesCrypto.DesIV;
            try
            {
                // as the application connections window and the connection page store it
                OBDesCrypto.DesKey = "DESKEY__";
                OBDesCrypto.DesIV = "DESIV___";
                var im = InformationManager.GetNewInstance();
                var site = im.AddItem(null, "Site", "Site");
                var definition = site.GetItemByPath(path, true);
                definition.SetValue("Server", @"srv\sqlexpress");
                // Only the Base64 text of the encrypted bytes is stored, under "PE".
                definition.SetValue("PE", Convert.ToBase64String(OBDesCrypto.EncryptString("s3cret!")));
                SaveSite(dir, im, site);

                var reopened = InformationManager.GetNewInstance();
                var loader = new DataLayerCe(dir, "ds.sdf", "pw");
                var siteAgain = LoadSite(reopened, loader, site.Guid);
                var stored = reopened.GetItemByPath(@"Site:Site\" + path, false);
                loader.Close();

                Assert.Equal(@"srv\sqlexpress", stored.GetValueAsString("Server", ""));
                string pe = stored.GetValueAsString("PE", "");
                // The stored value must not contain the plain password, yet it must decrypt back
                // to it with the same key and IV.
                Assert.DoesNotContain("s3cret!", pe);
                Assert.Equal("s3cret!", OBDesCrypto.DecryptString(Convert.FromBase64String(pe)));
            }
            finally
            {
                OBDesCrypto.DesKey = oldKey;
                OBDesCrypto.DesIV = oldIV;
            }
        }
        [Fact]
        public void ConfirmationTextOfTheOrderingPageIsTheReplyNoteInTheNextSession()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6-" + Guid.NewGuid().ToString("N"))).FullName;
            Assert.True(new SqlCeCreate().NewDatabase(Path.Combine(dir, "ds.sdf"), "pw", true));
            var im = InformationManager.GetNewInstance();
            var site = im.AddItem(null, "Site", "Site");
            im.SiteRootItem = site;

            // as OrderingOptionEditor.HandleSaveComplete writes the custom order defaults in production mode
            var defaults = site.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:OrderSettings\SiteLocalisationSettings:CustomOrderDefaults", true);
            // %reference% is a placeholder that the reply replaces with the order's Reference,
            // giving "Order R-17 is being made".
            defaults.SetValue("EmailConfirmManufacture", "Order %reference% is being made");
            defaults.SetValue("EmailConfirmManufacturingSend", false);
            SaveSite(dir, im, site);

            // the e-mail reply window of the next session takes the note from there
            var reopened = InformationManager.GetNewInstance();
            var loader = new DataLayerCe(dir, "ds.sdf", "pw");
            reopened.SiteRootItem = LoadSite(reopened, loader, site.Guid);
            var order = new Order { Reference = "R-17", ContactPersonEmail = "lab@example.org" };
            // The reply reads the note from the reopened manager's site settings, which come from
            // the file and not from the first session.
            EmailReplyObject reply = MELTAZA.ELNOREN.Editors.EmailReply.CreateReply(EmailReplyRequestType.Manufacturing, reopened, order);
            loader.Close();

            Assert.Equal("Order R-17 is being made", reply.Note);
            Assert.Equal("lab@example.org", reply.EmailAddress);
            // The boolean stays a bool after the round trip, not text.
            Assert.Equal(false, reopened.SiteRootItem.GetItemByPath(@"SiteLocalisationSettings:SiteSettings\SiteLocalisationSettings:OrderSettings\SiteLocalisationSettings:CustomOrderDefaults", false).GetValue("EmailConfirmManufacturingSend"));
        }

        // DBConnectionOptionEditor.AvailableSiteNames on the Compact path: the sites of the file the
        // page names, read into an information manager of its own
        static List<string> SiteNamesInFile(string file)
        {
            // Switching the active instance key makes GetInstance return a separate manager, so
            // the sites read here never mix with the current session. The finally resets the key
            // and removes that instance even when LoadSites throws, as it does at 624.
            var sites = new List<string>();
            InformationManager.SetActiveInstanceKey("CheckSites");
            try
            {
                var infoMgr = (InformationManager)InformationManager.GetInstance();
                // Both item types are registered before the holder item with its fixed Guid is
                // created and marked unpopulated for loading.
                infoMgr.InformationTypeProvider.AddInformationItemType(new Guid("301B7445-8CD8-4B3B-B935-1E19FD0FAC56"), "Sites");
                infoMgr.InformationTypeProvider.AddInformationItemType(new Guid("810B1F42-8CA7-447E-A099-D31A2331DBDF"), "Site");
                IInformationItem sitesHolderItem = infoMgr.CreateNewItem(new Guid("B1A70EF4-CA53-4EF5-8D62-C67F023D7500"), "Sites", "Sites");
                sitesHolderItem.PropertiesPopulated = false;
                sitesHolderItem.SubItemsPopulated = false;
                infoMgr.AddItem(null, sitesHolderItem);
                infoMgr.SiteRootItem = sitesHolderItem;
                // No password is passed, so a file made with another password fails to open.
                new DataLayerCe(Path.GetDirectoryName(file), Path.GetFileName(file)).LoadSites(sitesHolderItem);
                foreach (IInformationItem siteItem in sitesHolderItem)
                    sites.Add(siteItem.ID);
            }
            finally
            {
                InformationManager.SetActiveInstanceKey(string.Empty);
                InformationManager.RemoveInstanceWithKey("CheckSites");
            }
            return sites;
        }

        [Fact]
        public void ConnectionPageFindsNoSiteInAWrongDatabaseFile()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6-" + Guid.NewGuid().ToString("N"))).FullName;
            string file = Path.Combine(dir, "ds.sdf");
            // A database from CreateDB holds a single site, with ID "DefaultSite".
            Assert.True(new DataLayerCe(dir, "ds.sdf").CreateDB());
            Assert.Equal(new[] { "DefaultSite" }, SiteNamesInFile(file));

            // no such file: no site, and the page reports "Error connecting to database"
            Assert.Empty(SiteNamesInFile(Path.Combine(dir, "missing.sdf")));
            // a file with another password: the page catches this and reports "Cannot load sites"
            Assert.True(new SqlCeCreate().NewDatabase(Path.Combine(dir, "other.sdf"), "another password", true));
            // The password mismatch escapes as a SqlCeException, after the finally has already
            // removed the temporary instance.
            Assert.Throws<System.Data.SqlServerCe.SqlCeException>(() => SiteNamesInFile(Path.Combine(dir, "other.sdf")));
        }
    }
}
