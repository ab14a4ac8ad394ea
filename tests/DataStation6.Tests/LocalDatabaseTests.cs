/*
 * Exercises DataLayerCe on SQL Server Compact database files, in a fresh temp folder or at the
 * program's default location. It covers creating a database, the start-up sequence that loads the
 * default site, saving and reloading InformationManager items through separate data layer
 * instances, the access log, the stored configuration and external change notification.
 * NewDatabase gives an opened, maintained database. Start repeats the start-up sequence and
 * returns the loaded site, or null. Tests with two managers switch
 * InformationManager.SetActiveInstanceKey between "writer" and "reader" and reset it to "" in
 * finally. The "InformationManager" collection keeps xUnit from running these tests in parallel
 * with the others in that collection.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using Xunit;

namespace DataStation6.Tests
{
    /// <summary>
    /// The local database: the data layer (DataLayerCe) on SQL Server Compact, which runs here on the
    /// SQLite stand-in in stubs/System.Data.SqlServerCe.
    /// </summary>
    [Collection("InformationManager")]
    public class LocalDatabaseTests
    {
        /// <summary>A new database file as the program makes it on first start: CreateDB, then a fresh data layer on the file.</summary>
        static DataLayerCe NewDatabase(out string dir)
        {
            // The "N" format gives a 32-digit GUID without dashes, so each call gets its own empty
            // folder.
            dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6-" + Guid.NewGuid().ToString("N"))).FullName;
            // CreateDB runs on a throwaway instance. A second instance then opens the new file, as
            // the program does after creating it.
            Assert.True(new DataLayerCe(dir, "ds.sdf").CreateDB());
            var dataLayer = new DataLayerCe(dir, "ds.sdf");
            Assert.True(dataLayer.Open());
            dataLayer.DataBaseMaintenance();
            return dataLayer;
        }

        /// <summary>
        /// A start as DSFrameworkManager.InitialiseDataLayer makes it on the Compact path: the data layer
        /// is made and tested; on success the configuration is read and the site named "DefaultSite"
        /// loaded below the Sites root (InitialiseSite). Null when the connection fails.
        /// </summary>
        static IInformationItem Start(string dbServer, string dbName, out InformationManager manager)
        {
            // Stays null on failure, so callers can tell a failed start from a loaded one.
            manager = null;
            var dataLayer = new DataLayerCe(dbServer, dbName);
            // Maintenance runs before the connection test and again after the configuration is
            // read. The open and close in between only test whether the file can be opened.
            dataLayer.DataBaseMaintenance();
            bool connectionOK = dataLayer.Open();
            dataLayer.Close();
            if (!connectionOK)
                return null;
            dataLayer.InitialiseConfig();
            dataLayer.DataBaseMaintenance();
            manager = InformationManager.GetNewInstance();
            // The Sites root has a fixed GUID. Both populated flags are cleared so that
            // LoadDataOfItem fills its properties and children, one level deep.
            IInformationItem sites = manager.CreateNewItem(new Guid("B1A70EF4-CA53-4EF5-8D62-C67F023D7500"), "Sites", "Sites");
            sites.PropertiesPopulated = false;
            sites.SubItemsPopulated = false;
            manager.AddItem(null, sites);
            dataLayer.LoadDataOfItem(sites, 1);
            IInformationItem site = sites.GetItem("DefaultSite", "Site", false);
            // Loads the site's own level, which the Companies check in the first test relies on.
            dataLayer.LoadDataOfItem(site, 1);
            return site;
        }

        [Fact]
        public void FirstStartCreatesTheDefaultDatabaseFileThatOpensOnlyWithItsPassword()
        {
            // DetermineConnectionValues without a SqlServerCeFile setting: DSFrameworkManager.DefaultCEFilename
            // (CommonApplicationData\Sample Vendor\Database\ds.sdf; on Mono CommonApplicationData is /usr/share)
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sample Vendor", "Database", "ds.sdf");
            string dbServer = Path.GetDirectoryName(file), dbName = Path.GetFileName(file);
            // Removes any file from an earlier run, so this really is a first start.
            File.Delete(file);
            try
            {
                // first start: the test of the connection fails and leaves no file, so AutoCreateDefaultDB
                // creates it, and the second DataLayerLoader opens it
                InformationManager manager;
                // Opening a missing file fails, and the failed test must not leave an empty file
                // behind.
                Assert.Null(Start(dbServer, dbName, out manager));
                Assert.False(File.Exists(file));
                Directory.CreateDirectory(dbServer);
                Assert.True(new DataLayerCe(dbServer, dbName).CreateDB());
                IInformationItem site = Start(dbServer, dbName, out manager);
                // A newly created database already holds a DefaultSite with a Companies item below
                // it.
                Assert.NotNull(site.GetItem("Companies", "Companies", false));
                var dataLayer = new DataLayerCe(dbServer, dbName);
                Assert.True(dataLayer.DataAdapter.FindTable("InformationItem"));
                // The DataTypes table maps each .NET type name to the table holding its values.
                // System.Guid maps to dt_guid.
                Assert.Equal("dt_guid", dataLayer.DataAdapter.QueryDT("select * from DataTypes", true).Select("DataTypeName = 'System.Guid'")[0]["TableName"]);
                dataLayer.Close();

                // the first start saves the appointment root below the site (AddAppointmentRootToCurrentSite)
                IInformationItem appointmentRoot = manager.CreateNewItem(Guid.NewGuid(), "AppointmentRootItem", "AppRootItemType");
                manager.AddItem(site, appointmentRoot);
                // SaveData takes the item and the GUID of its parent's root. The appointment root
                // is saved below the site that is already stored.
                Assert.True(new DataLayerCe(dbServer, dbName).SaveData(appointmentRoot, manager.RootItem.Guid));

                // the next start opens the same file at once and finds it there
                IInformationItem siteAgain = Start(dbServer, dbName, out manager);
                // A fresh start finds the saved item by GUID below the reloaded site.
                Assert.NotNull(siteAgain.GetItem(appointmentRoot.Guid, false));
                // CreateDB returns false for a file that already exists.
                Assert.False(new DataLayerCe(dbServer, dbName).CreateDB());
                // The same file with a different password does not open.
                Assert.False(new DataLayerCe(dbServer, dbName, "another password").Open());
            }
            finally
            {
                // The file sits at a fixed, shared location, so it is deleted even when an
                // assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void FileThatIsNotADatabaseGivesTheConnectionError()
        {
            // SQL Server Compact refuses to open it: TestDataLayerConnection fails and no site is loaded
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6-" + Guid.NewGuid().ToString("N"))).FullName;
            // The file has the expected name but holds plain text, so the open inside Start fails.
            File.WriteAllText(Path.Combine(dir, "ds.sdf"), "Company;Patient;Device" + Environment.NewLine);
            InformationManager manager;
            Assert.Null(Start(dir, "ds.sdf", out manager));
        }

        [Fact]
        public void SavedItemsLoadBackInAnotherSession()
        {
            string dir;
            DataLayerCe writer = NewDatabase(out dir);
            InformationManager manager = InformationManager.GetNewInstance();
            IInformationItem company = manager.CreateNewItem(Guid.NewGuid(), "C-1", "Company");
            manager.AddItem(manager.RootItem, company);
            // Property values of several types (string, DateTime, int, bool, and a byte array on
            // the patient) check that each one survives the round trip with its type.
            company.SetValue("Name", "Acme Orthopaedics");
            company.SetValue("Founded", new DateTime(2001, 2, 3, 4, 5, 6));
            company.SetValue("Employees", 12);
            company.SetValue("Active", true);
            IInformationItem patient = manager.CreateNewItem(Guid.NewGuid(), "P-1", "Patient");
            manager.AddItem(company, patient);
            patient.SetValue("LastName", "Smith");
            patient.SetValue("Photo", new byte[] { 1, 2, 3 });
            patient.SetValue("Born", new DateTime(1700, 1, 1)); // before 1753: SQL Server Compact takes no such date, it is not written
            // Saving the company also saves the patient below it, since the reload finds both.
            Assert.True(writer.SaveData(company, manager.RootItem.Guid));

            // a second change of the same item updates its rows
            company.SetValue("Employees", 13);
            // The second save must update the stored row, so the reload sees 13 and not two
            // values.
            Assert.True(writer.SaveData(company, manager.RootItem.Guid));
            writer.Close();

            InformationManager readerManager = InformationManager.GetNewInstance();
            var reader = new DataLayerCe(dir, "ds.sdf");
            // A depth of 2 loads the root's children and their children, which reaches the patient
            // below the company.
            reader.LoadDataOfItem(readerManager.RootItem, 2);
            IInformationItem loaded = readerManager.RootItem.GetItem(company.Guid, false);
            Assert.Equal("C-1", loaded.ID);
            Assert.Equal("Company", loaded.ItemType.Name);
            Assert.Equal("Acme Orthopaedics", loaded.GetValue("Name"));
            Assert.Equal(new DateTime(2001, 2, 3, 4, 5, 6), loaded.GetValue("Founded"));
            Assert.Equal(13, loaded.GetValue("Employees"));
            Assert.Equal(true, loaded.GetValue("Active"));
            IInformationItem loadedPatient = loaded.GetItem(patient.Guid, false);
            Assert.Equal("Smith", loadedPatient.GetValue("LastName"));
            Assert.Equal(new byte[] { 1, 2, 3 }, loadedPatient.GetValue("Photo"));
            // The property that was not written comes back as null.
            Assert.Null(loadedPatient.GetValue("Born"));

            // a single item by its GUID, with its properties, in a session of its own
            InformationManager singleManager = InformationManager.GetNewInstance();
            var singleReader = new DataLayerCe(dir, "ds.sdf");
            // Depth 0 loads nothing below the root. InformationItemByGuid with true then fetches
            // the one item with its properties.
            singleReader.LoadDataOfItem(singleManager.RootItem, 0);
            IInformationItem single = singleReader.InformationItemByGuid(patient.Guid, true, 0);
            Assert.Equal("P-1", single.ID);
            Assert.Equal("Smith", single.GetValue("LastName"));
        }

        [Fact]
        public void ItemByGuidAsTheFirstCallFindsTheItemOrNothing()
        {
            string dir;
            DataLayerCe writer = NewDatabase(out dir);
            InformationManager manager = InformationManager.GetNewInstance();
            IInformationItem company = manager.CreateNewItem(Guid.NewGuid(), "C-1", "Company");
            manager.AddItem(manager.RootItem, company);
            company.SetValue("Name", "Acme");
            Assert.True(writer.SaveData(company, manager.RootItem.Guid));
            writer.Close();

            // A new manager instance is made and nothing is loaded into it, so the lookup by GUID
            // is the reader's first data access after Open.
            InformationManager.GetNewInstance();
            var reader = new DataLayerCe(dir, "ds.sdf");
            Assert.True(reader.Open());
            Assert.Equal("Acme", reader.InformationItemByGuid(company.Guid, true, 0).GetValue("Name"));
            // An unknown GUID gives null rather than an empty item.
            Assert.Null(reader.InformationItemByGuid(Guid.NewGuid(), true, 0));
        }

        [Fact]
        public void BatchSaveWritesNewItems()
        {
            string dir;
            DataLayerCe writer = NewDatabase(out dir);
            // With BatchSave on, one SaveData of the group must still store all three new notes
            // below it.
            writer.BatchSave = true;
            InformationManager manager = InformationManager.GetNewInstance();
            IInformationItem group = manager.CreateNewItem(Guid.NewGuid(), "G-1", "Group");
            manager.AddItem(manager.RootItem, group);
            for (int i = 0; i < 3; i++)
            {
                IInformationItem note = manager.CreateNewItem(Guid.NewGuid(), "N-" + i, "Note");
                manager.AddItem(group, note);
                note.SetValue("Text", "note " + i);
            }
            Assert.True(writer.SaveData(group, manager.RootItem.Guid));
            writer.Close();

            InformationManager readerManager = InformationManager.GetNewInstance();
            new DataLayerCe(dir, "ds.sdf").LoadDataOfItem(readerManager.RootItem, 2);
            IInformationItem loaded = readerManager.RootItem.GetItem(group.Guid, false);
            Assert.Equal(3, loaded.SubItems.Count);
        }

        [Fact]
        public void AuditLogIsWrittenReadCountedAndCleared()
        {
            string dir;
            DataLayerCe dataLayer = NewDatabase(out dir);
            InformationManager manager = InformationManager.GetNewInstance();
            IInformationItem patient = manager.CreateNewItem(Guid.NewGuid(), "P-1", "Patient");

            dataLayer.LogAccesses = false;
            // With logging off, Log still returns true but writes no row.
            Assert.True(dataLayer.Log("R", patient, "not logged"));
            Assert.Equal(0, dataLayer.GetLogRowCount());

            dataLayer.LogAccesses = true;
            Assert.True(dataLayer.Log("R", patient, "opened"));
            Assert.True(dataLayer.Log("W", patient, "saved"));
            Assert.Equal(2, dataLayer.GetLogRowCount());
            // GetLogData(1) returns only the newest row, the "W" entry. GetLogData(0) returns all
            // of them.
            DataTable newest = dataLayer.GetLogData(1);
            Assert.Single(newest.Rows);
            Assert.Equal("W", newest.Rows[0]["AccessType"]);
            Assert.Equal(patient.Guid, newest.Rows[0]["ItemGUID"]);
            Assert.Equal(2, dataLayer.GetLogData(0).Rows.Count);

            // clearing removes the older entries and logs itself, even with logging off
            dataLayer.LogAccesses = false;
            // The cut-off lies one minute in the future, so both entries are older and are
            // removed, and the count 2 is returned. The single row left is the CLEARLOG entry. The
            // LogAccesses setting stays off.
            Assert.Equal(2, dataLayer.ClearLogData(DateTime.Now.AddMinutes(1)));
            Assert.False(dataLayer.LogAccesses);
            Assert.Equal(1, dataLayer.GetLogRowCount());
            Assert.Equal("CLEARLOG", dataLayer.GetLogData(0).Rows[0]["AccessType"]);
        }

        [Fact]
        public void ConfigurationIsSavedAndReadBack()
        {
            string dir;
            DataLayerCe dataLayer = NewDatabase(out dir);
            dataLayer.InitialiseConfig();
            // A new database's configuration starts with logging off.
            Assert.False(dataLayer.LogAccesses);
            dataLayer.LogAccesses = true;
            Assert.True(dataLayer.SaveConfig());
            dataLayer.Close();

            var another = new DataLayerCe(dir, "ds.sdf");
            another.InitialiseConfig();
            // A separate instance on the same file reads the saved setting back.
            Assert.True(another.LogAccesses);
        }

        [Fact]
        public void ChangeNotificationSeesAChangeAnotherSessionSaved()
        {
            string dir;
            DataLayerCe writer = NewDatabase(out dir);
            try
            {
                InformationManager.SetActiveInstanceKey("writer");
                InformationManager writerManager = InformationManager.GetNewInstance();
                IInformationItem company = writerManager.CreateNewItem(Guid.NewGuid(), "C-1", "Company");
                writerManager.AddItem(writerManager.RootItem, company);
                company.SetValue("Name", "Acme");
                writer.SaveData(company, writerManager.RootItem.Guid);

                // the reading session watches the database, as the program's data layer does
                InformationManager.SetActiveInstanceKey("reader");
                InformationManager readerManager = InformationManager.GetNewInstance();
                // An hour-long interval keeps the timer from firing during the test, so only
                // CheckNow triggers checks.
                var reader = new DataLayerCe(dir, "ds.sdf") { NotificationInterval = 3600000 };
                reader.LoadDataOfItem(readerManager.RootItem, 2);
                // Loading through the data layer attaches a ChangeNotification to the reader's
                // manager. The cast gives access to CheckNow and StopTimer.
                var notifier = (ChangeNotification)readerManager.ChangeNotifier;
                var changed = new List<Guid>();
                readerManager.InformationItemChangedExternally += (sender, e) => changed.AddRange(e.ChangedItems.Select(i => i.Guid));

                notifier.CheckNow();
                // The first check sees only what was already loaded, so nothing is reported.
                Assert.Empty(changed);

                company.SetValue("Name", "Acme Orthopaedics");
                writer.SaveData(company, writerManager.RootItem.Guid);
                notifier.CheckNow();
                notifier.StopTimer();
                Assert.Equal(new[] { company.Guid }, changed);
                // The externally changed item is marked unpopulated, so its properties are loaded
                // again on next use.
                Assert.False(readerManager.GetItem(company.Guid).PropertiesPopulated);
            }
            finally
            {
                // Restores the default instance key for the other tests in the collection.
                InformationManager.SetActiveInstanceKey("");
            }
        }

        [Fact]
        public void ChangeNotificationReportsOnlyTheNewChangeOfASecondCheck()
        {
            string dir;
            DataLayerCe writer = NewDatabase(out dir);
            try
            {
                InformationManager.SetActiveInstanceKey("writer");
                InformationManager writerManager = InformationManager.GetNewInstance();
                IInformationItem first = writerManager.CreateNewItem(Guid.NewGuid(), "C-1", "Company");
                IInformationItem second = writerManager.CreateNewItem(Guid.NewGuid(), "C-2", "Company");
                writerManager.AddItem(writerManager.RootItem, first);
                writerManager.AddItem(writerManager.RootItem, second);
                writer.SaveData(first, writerManager.RootItem.Guid);
                writer.SaveData(second, writerManager.RootItem.Guid);

                InformationManager.SetActiveInstanceKey("reader");
                InformationManager readerManager = InformationManager.GetNewInstance();
                var reader = new DataLayerCe(dir, "ds.sdf") { NotificationInterval = 3600000 };
                reader.LoadDataOfItem(readerManager.RootItem, 2);
                var notifier = (ChangeNotification)readerManager.ChangeNotifier;
                var changed = new List<Guid>();
                readerManager.InformationItemChangedExternally += (sender, e) => changed.AddRange(e.ChangedItems.Select(i => i.Guid));

                first.SetValue("Name", "Acme");
                writer.SaveData(first, writerManager.RootItem.Guid);
                notifier.CheckNow();
                // Forgets the first report, so the next assertion sees only what the second check
                // adds.
                changed.Clear();
                // the next check reports the second company only, not the first one again
                second.SetValue("Name", "Bolt");
                writer.SaveData(second, writerManager.RootItem.Guid);
                notifier.CheckNow();
                notifier.StopTimer();
                // The second check reports only the company saved after the first check. The first
                // company is not reported again.
                Assert.Equal(new[] { second.Guid }, changed);
            }
            finally
            {
                InformationManager.SetActiveInstanceKey("");
            }
        }
    }
}
