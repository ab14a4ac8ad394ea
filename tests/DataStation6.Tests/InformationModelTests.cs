/*
 * Tests the in-memory information model and the blob data the legacy editors use. BuildTree makes
 * a Sites, Company, Patient, Device, Job chain that tests look up by Guid and by path, save and
 * reload lazily through a SQL Server Compact data layer, accept or reject changes on, populate on
 * demand through events, and deep-copy. Other tests round-trip DataBlob and DataBlobProxy values
 * through the job's LegacyJobData item, work on parent and additional data sets, and check that
 * user settings win over machine settings. Tests that need a manager take a fresh one from
 * GetNewInstance.
 */
using System;
using System.Data;
using System.IO;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Tools;
using Xunit;

namespace DataStation6.Tests
{
    // The InformationManager instances are process-wide, so these tests run in one collection.
    [Collection("InformationManager")]
    public class InformationModelTests
    {
        /// <summary>
        /// Returns the Sites item and hands back the job through the out parameter; the job starts
        /// with LegacyDeliverables 3, which later tests change and check.
        /// </summary>
        static IInformationItem BuildTree(IInformationManager im, out IInformationItem job)
        {
            // A null parent makes Sites a top-level item of the manager.
            var sites = im.AddItem(null, "Sites", "Sites");
            var company = im.AddItem(sites, "C100", "Company");
            company.SetValue("Name", "Acme Orthotics");
            var patient = im.AddItem(company, "P7", "Patient");
            patient.SetValue("LastName", "Smith");
            patient.SetValue("DOB", new DateTime(1970, 5, 1));
            var device = im.AddItem(patient, "D1", "Device");
            job = im.AddItem(device, "J1", "Job");
            job.SetValue("LegacyDeliverables", 3);
            return sites;
        }

        [Fact]
        public void CompanyPatientDeviceJobTreeIsBuiltAndFoundAgain()
        {
            var im = InformationManager.GetNewInstance();
            IInformationItem job;
            var sites = BuildTree(im, out job);

            // Lookup by Guid returns the very instance that was added, not a copy.
            Assert.Same(job, im.GetItem(job.Guid));
            // A path is a series of Type:ID steps from the top-level item down, separated by
            // backslashes.
            var found = im.GetItemByPath(@"Sites:Sites\Company:C100\Patient:P7\Device:D1\Job:J1", false);
            Assert.Same(job, found);
            Assert.Equal(3, found.GetValueAsInt("LegacyDeliverables", 0));
            Assert.Equal("Smith", found.Parent.Parent.GetValueAsString("LastName"));
            Assert.Equal(new DateTime(1970, 5, 1), found.Parent.Parent.GetValueAsDateTime("DOB", DateTime.MinValue));
            // Items added and set in memory leave the Sites root dirty until it is saved.
            Assert.True(sites.IsDirty);

            // deleting hides the job from lookups unless deleted items are asked for
            job.IsDeleted = true;
            Assert.Null(im.GetItem(job.Guid));
            Assert.Same(job, im.GetItem(job.Guid, true));
        }

        [Fact]
        public void SavedTreeIsReadBackByANewManager()
        {
            // A unique temporary folder means the database file is new on each run.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6-" + Guid.NewGuid().ToString("N"))).FullName;
            // NewDatabase creates a password-protected ds.sdf, and the data layers must open it
            // with the same password.
            Assert.True(new SqlCeCreate().NewDatabase(Path.Combine(dir, "ds.sdf"), "pw", true));
            var dataLayer = new DataLayerCe(dir, "ds.sdf", "pw");
            Assert.True(dataLayer.Open());

            var im = InformationManager.GetNewInstance();
            IInformationItem job;
            var sites = BuildTree(im, out job);
            // Sites is saved under the manager's root item Guid, its parent in this tree.
            Assert.True(dataLayer.SaveData(sites, im.RootItem.Guid));
            // A successful save clears the dirty state of the saved tree.
            Assert.False(sites.IsDirty);
            dataLayer.Close();

            // a new manager starts from the Sites item alone and loads the rest on demand
            var reopened = InformationManager.GetNewInstance();
            var loader = new DataLayerCe(dir, "ds.sdf", "pw");
            Assert.True(loader.Open());
            // The new Sites item reuses the saved Guid, which lets the data layer find the rows
            // stored below it.
            var sitesAgain = reopened.CreateNewItem(sites.Guid, "Sites", "Sites");
            // Both flags false mark it as not loaded, so LoadDataOfItem fills it before the path
            // lookup below.
            sitesAgain.PropertiesPopulated = false;
            sitesAgain.SubItemsPopulated = false;
            reopened.AddItem(null, sitesAgain);
            loader.LoadDataOfItem(sitesAgain, 1);

            var jobAgain = reopened.GetItemByPath(@"Sites:Sites\Company:C100\Patient:P7\Device:D1\Job:J1", false);
            Assert.NotNull(jobAgain);
            // The job read back has the Guid it was saved with.
            Assert.Equal(job.Guid, jobAgain.Guid);
            Assert.Equal(3, jobAgain.GetValueAsInt("LegacyDeliverables", 0));
            var patientAgain = jobAgain.Parent.Parent;
            Assert.Equal("Smith", patientAgain.GetValueAsString("LastName"));
            Assert.Equal(new DateTime(1970, 5, 1), patientAgain.GetValueAsDateTime("DOB", DateTime.MinValue));
            Assert.Equal("Acme Orthotics", patientAgain.Parent.GetValueAsString("Name"));
            // Items filled from the database are not dirty.
            Assert.False(sitesAgain.IsDirty);
            loader.Close();
        }

        [Fact]
        public void AcceptedValuesSurviveRejectAndNewValuesDoNot()
        {
            var im = InformationManager.GetNewInstance();
            IInformationItem job;
            BuildTree(im, out job);
            // AcceptChanges makes the current values the state that RejectChanges later returns
            // to.
            job.AcceptChanges();
            Assert.False(job.IsDirty);

            job.SetValue("LegacyDeliverables", 4);
            job.SetValue("OrderNote", "rush");
            // Changing the job's own values marks it locally dirty.
            Assert.True(job.IsLocallyDirty);
            // Rejecting goes back to the accepted state: LegacyDeliverables returns from 4 to 3,
            // and OrderNote, which did not exist then, is removed.
            job.RejectChanges();

            Assert.Equal(3, job.GetValueAsInt("LegacyDeliverables", 0));
            Assert.False(job.ValueExists("OrderNote"));
            Assert.False(job.IsDirty);
        }

        [Fact]
        public void PopulationOfAnUnloadedItemIsAskedOfTheDataLayer()
        {
            var im = InformationManager.GetNewInstance();
            // The Sites item is added unpopulated with no data layer behind the manager, so only
            // the handler can fill it.
            var sites = im.CreateNewItem(Guid.NewGuid(), "Sites", "Sites");
            sites.PropertiesPopulated = false;
            sites.SubItemsPopulated = false;
            im.AddItem(null, sites);
            Guid requested = Guid.Empty;
            // The handler fills the requested item and sets both flags to mark it loaded.
            im.RequestPopulation += (s, e) =>
            {
                requested = e.TargetItemGuid;
                e.TargetItem.SetValue("DefaultSite", "Main");
                e.TargetItem.PropertiesPopulated = true;
                e.TargetItem.SubItemsPopulated = true;
            };

            // Reading a value of an unpopulated item raises RequestPopulation first, so the
            // handler's "Main" is what is read.
            Assert.Equal("Main", sites.GetValueAsString("DefaultSite", ""));
            Assert.Equal(sites.Guid, requested);
        }

        [Fact]
        public void PopulationThatFailsIsAskedForAgain()
        {
            var im = InformationManager.GetNewInstance();
            var sites = im.CreateNewItem(Guid.NewGuid(), "Sites", "Sites");
            sites.PropertiesPopulated = false;
            sites.SubItemsPopulated = false;
            im.AddItem(null, sites);
            int requests = 0;
            im.RequestPopulation += (s, e) =>
            {
                // The first request fails the way an unreachable database would, and later ones
                // succeed.
                if (++requests == 1)
                    throw new IOException("database not reachable");
                e.TargetItem.SetValue("DefaultSite", "Main");
                e.TargetItem.PropertiesPopulated = true;
                e.TargetItem.SubItemsPopulated = true;
            };

            // The handler's exception reaches the caller, and the item stays unpopulated.
            Assert.Throws<IOException>(() => sites.EnsurePropertiesArePopulated());
            // Because the item is still unpopulated, the next read asks again: one failed plus one
            // successful request makes 2.
            Assert.Equal("Main", sites.GetValueAsString("DefaultSite", ""));
            Assert.Equal(2, requests);
        }

        [Fact]
        public void DeepCopyLeavesTheSetsAndUsersOfTheSourceAsTheyWere()
        {
            var im = InformationManager.GetNewInstance();
            IInformationItem job;
            BuildTree(im, out job);
            // The set's Guid is kept to check that copying leaves it unchanged.
            ISignableSet set = job.CreateAndAddSignableSet("Order");
            Guid setGuid = set.Guid;
            job.AddAssociatedUser(Guid.NewGuid());
            // Accepting after adding the set and the user lets IsDirty show whether the copy
            // touches the source.
            job.AcceptChanges();
            Assert.False(job.IsDirty);

            // Clone(true) makes a deep copy and returns object, hence the cast.
            var copy = (IInformationItem)job.Clone(true);

            // The copy has one set of its own, a different instance from the source's.
            Assert.NotSame(set, Assert.Single(copy.SignableSets));
            Assert.Same(set, Assert.Single(job.SignableSets));
            Assert.Equal(setGuid, set.Guid);
            Assert.False(job.IsDirty);
        }

        [Fact]
        public void DataBlobProxyJobValueIsWrittenToTheJobItem()
        {
            var im = InformationManager.GetNewInstance();
            IInformationItem job;
            BuildTree(im, out job);
            // The proxy binds a blob to one job item of one manager, and Initialise must succeed
            // before values are set.
            var proxy = new DataBlobProxy { InformationManager = im, RelatedInformationItem = job };
            Assert.True(proxy.Initialise());

            // The value lives only in the proxy until UpdateInformationManager writes it to the
            // job.
            Assert.True(proxy.SetJobValue("ArmLength", 42.5, Category.Device, "Test"));
            Assert.Equal(42.5, proxy.GetJobValue("ArmLength"));
            Assert.True(proxy.UpdateInformationManager());

            // the blob keeps its values in the job's LegacyJobData item, a plain value as it is
            var blobData = job.GetItemByPath("LegacyBlobData:LegacyJobData", false);
            Assert.True(blobData.ValueExists("ArmLength"));

            // A second proxy on the same job starts empty and reads the stored values through
            // UpdateFromInformationManager.
            var reader = new DataBlobProxy { InformationManager = im, RelatedInformationItem = job };
            Assert.True(reader.Initialise());
            Assert.True(reader.UpdateFromInformationManager());
            // The double 42.5 comes back unchanged.
            Assert.Equal(42.5, reader.GetJobValue("ArmLength"));
        }

        [Fact]
        public void JobDataSetWithAllValuesSerialisedTwiceKeepsTheValues()
        {
            var blob = new DataBlob();
            // An int array is a complex value, unlike the string "L".
            blob.SetJobValue("Sizes", new[] { 3, 4 }, Category.Device, "Test");
            blob.SetJobValue("Side", "L", Category.Device, "Test");

            // The returned data sets are ignored; the test checks that serialising everything
            // twice still leaves the blob's own values readable.
            blob.GetJobDataSet(SerialiseMode.smSerialiseAllElements);
            blob.GetJobDataSet(SerialiseMode.smSerialiseAllElements);

            Assert.Equal(new[] { 3, 4 }, blob.GetJobValue("Sizes"));
            Assert.Equal("L", blob.GetJobValue("Side"));
        }

        [Fact]
        public void JobDataSetFromOutsideReadsOnlyTheTypesTheBlobWrites()
        {
            var blob = new DataBlob();
            // These are four kinds of value: a byte array and an int array that the blob writes
            // serialised, a null, and a Uri that no blob writer stores.
            blob.SetJobValue("UserData", new byte[] { 1, 2, 3 }, Category.Device, "Test");
            blob.SetJobValue("Sizes", new[] { 3, 4 }, Category.Device, "Test");
            blob.SetJobValue("Note", null, Category.Device, "Test");
            blob.SetJobValue("Home", new Uri("http://example.org/"), Category.Device, "Test");
            // The data set holds every value, the Uri included.
            DataSet data = blob.GetJobDataSet();

            var reader = new DataBlob();
            // A copy is passed so that the reader shares no tables with the writer's data set.
            reader.SetJobDataSet(data.Copy());
            Assert.Equal(new byte[] { 1, 2, 3 }, reader.GetJobValue("UserData"));
            Assert.Equal(new[] { 3, 4 }, reader.GetJobValue("Sizes"));
            // A null value comes back as DBNull.Value, not null.
            Assert.Same(DBNull.Value, reader.GetJobValue("Note"));
            // a serialised value of a type that no blob writer stores is not created
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => reader.GetJobValue("Home"));
        }

        [Fact]
        public void DataBlobProxyReadsOnlyTheSerialisedTypesTheBlobWrites()
        {
            var im = InformationManager.GetNewInstance();
            IInformationItem job;
            BuildTree(im, out job);
            var proxy = new DataBlobProxy { InformationManager = im, RelatedInformationItem = job };
            Assert.True(proxy.Initialise());
            // A byte array goes through the job item and back to a second proxy intact.
            Assert.True(proxy.SetJobValue("UserData", new byte[] { 1, 2, 3 }, Category.Device, "Test"));
            Assert.True(proxy.UpdateInformationManager());

            var reader = new DataBlobProxy { InformationManager = im, RelatedInformationItem = job };
            Assert.True(reader.Initialise());
            Assert.True(reader.UpdateFromInformationManager());
            Assert.Equal(new byte[] { 1, 2, 3 }, reader.GetJobValue("UserData"));

            // a serialised value of a type that no blob writer stores is not created
            Assert.True(proxy.SetJobValue("Home", new Uri("http://example.org/"), Category.Device, "Test"));
            // The Uri is written to the job item like any other value, and the failure comes only
            // on reading.
            Assert.True(proxy.UpdateInformationManager());
            var second = new DataBlobProxy { InformationManager = im, RelatedInformationItem = job };
            Assert.True(second.Initialise());
            // Reading the job item into a new proxy throws when it meets the serialised Uri.
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => second.UpdateFromInformationManager());
        }

        [Fact]
        public void ParentDataFromTheEmbeddedResourceLinksJobToPatientAndCompany()
        {
            var blob = new DataBlob();
            // ParentData fills the blob with its parent data, so the columns below can be set.
            BlobParentDataMaker.ParentData(blob);

            Assert.True(blob.SetParentValue(ParentDataLevel.pdlCompany, "CompanyName", "Acme Orthotics"));
            // The value is set through Patient and read through pdlPatient, and the company value
            // is set through pdlCompany and read through Account, so each pair reaches the same
            // data.
            Assert.True(blob.SetParentValue(ParentDataLevel.Patient, "LastName", "Smith"));
            Assert.Equal("Smith", blob.GetParentValue(ParentDataLevel.pdlPatient, "LastName"));
            // This overload takes a default, here "", for a missing value.
            Assert.Equal("Acme Orthotics", blob.GetParentValue(ParentDataLevel.Account, "CompanyName", ""));
            // a column the parent data does not hold is refused
            Assert.False(blob.SetParentValue(ParentDataLevel.Job, "NoSuchColumn", 1));
        }

        [Fact]
        public void OrderAddressValueOfAnOrderWithoutAddressGoesIntoANewAddressRow()
        {
            var blob = new DataBlob();
            // CreateParentDataSet gives the empty tables, and AddressDetails has no City column
            // until one is added here.
            DataSet parent = blob.CreateParentDataSet();
            parent.Tables["AddressDetails"].Columns.Add("City", typeof(string));
            // Address 3 is used by company 1 and patient 1, while order 5 of job 1 has no address
            // yet.
            parent.Tables["AddressDetails"].Rows.Add(3, "York");
            parent.Tables["Companies"].Rows.Add(1, 3);
            parent.Tables["Patients"].Rows.Add(1, 1, 3);
            parent.Tables["JobIndex"].Rows.Add(1, 1);
            parent.Tables["Orders"].Rows.Add(1, 5);
            blob.SetParentDataView(parent);

            // Setting City for order 5, which has no address, adds a new address row and points
            // the order at it instead of failing.
            Assert.True(blob.SetParentAddressValue("City", ParentDataLevel.Order, 5, "Leeds"));
            Assert.Equal("Leeds", blob.GetParentAddressValue("City", ParentDataLevel.Order, 5, null));
            // the new address takes the ID below the lowest one there, and the company keeps its own
            Assert.Equal(2, parent.Tables["Orders"].Rows[0]["AddressID"]);
            // The company's address 3 keeps its original City.
            Assert.Equal("York", blob.GetParentAddressValue("City", ParentDataLevel.Company, null));
        }

        [Fact]
        public void OrdersOfTheBlobAreThoseOfItsJob()
        {
            DataSet parent = new DataBlob().CreateParentDataSet();
            parent.Tables["AddressDetails"].Columns.Add("City", typeof(string));
            // Patient 1 has jobs 1, 2 and 3; job 1 has order 5, job 2 has order 6, and job 3 has
            // none.
            parent.Tables["Companies"].Rows.Add(1);
            parent.Tables["Patients"].Rows.Add(1, 1);
            parent.Tables["JobIndex"].Rows.Add(1, 1);
            parent.Tables["JobIndex"].Rows.Add(1, 2);
            parent.Tables["JobIndex"].Rows.Add(1, 3);
            parent.Tables["Orders"].Rows.Add(1, 5);
            parent.Tables["Orders"].Rows.Add(2, 6);

            var blob = new DataBlob();
            // The second argument picks job 1, so only that job's orders belong to the blob.
            blob.SetParentDataView(parent, 1);
            // Order 6 of job 2 is left out, which leaves one section with OrderID 5.
            Assert.Equal(5, ((IDataBlobOrderSection)Assert.Single(blob.GetAllOrderSections())).OrderID);

            // a job without orders has no order address to read or set
            var noOrders = new DataBlob();
            noOrders.SetParentDataView(parent, 3);
            // With no order row, the read returns the given default, "none".
            Assert.Equal("none", noOrders.GetParentAddressValue("City", ParentDataLevel.Order, "none"));
            // Unlike an order without an address, a job without any order gets no new row, and the
            // set is refused.
            Assert.False(noOrders.SetParentAddressValue("City", ParentDataLevel.Order, "Leeds"));
        }

        [Fact]
        public void ParentValuesOfAJobWithoutPatientOrDatesAreEmpty()
        {
            var blob = new DataBlob();
            DataSet parent = blob.CreateParentDataSet();
            parent.Tables["JobIndex"].Columns.Add("DateCreated", typeof(DateTime));
            parent.Tables["JobIndex"].Columns.Add("CustomersJobRef", typeof(string));
            // The job row has no patient, so no company is reached from it, and DateCreated and
            // CustomersJobRef stay empty.
            parent.Tables["JobIndex"].Rows.Add(null, 1);
            blob.SetParentDataView(parent);

            // With no company reachable, the read gives null and the set below is refused.
            Assert.Null(blob.GetParentValue(ParentDataLevel.Company, "CompanyID"));
            Assert.False(blob.SetParentValue(ParentDataLevel.Company, "CompanyID", 1));
            // With no dates or reference to show, the summary is the empty string.
            Assert.Equal("", blob.SummaryString);
        }

        [Fact]
        public void AdditionalValueWithoutRowIdIsThatOfTheFirstRow()
        {
            var data = new DataSet();
            DataTable fittings = data.Tables.Add("Fittings");
            fittings.Columns.Add("FittingID", typeof(int));
            fittings.Columns.Add("Size", typeof(string));
            fittings.PrimaryKey = new[] { fittings.Columns["FittingID"] };
            fittings.Rows.Add(1, "S");
            var blob = new DataBlob();
            blob.SetAdditionalDataSet(data);

            // The row ID is null, so the first row of Fittings is the one that is set and read.
            object noRowID = null;
            Assert.True(blob.SetAdditionalValue(noRowID, "Fittings", "Size", "L"));
            Assert.Equal("L", blob.GetAdditionalValue(noRowID, "Fittings", "Size", "M"));
            // The set changed the existing row rather than adding one.
            Assert.Single(fittings.Rows);
            // an empty cell gives the default value
            Assert.True(blob.SetAdditionalValue("Fittings", "Size", DBNull.Value));
            // A DBNull cell reads as the default given, "M".
            Assert.Equal("M", blob.GetAdditionalValue("Fittings", "Size", "M"));
        }

        [Fact]
        public void UserSettingsWinOverMachineSettingsAfterRereading()
        {
            // Machine and user settings go to separate folders below one temporary folder, which
            // is removed at the end.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string machine = Path.Combine(dir, "machine"), user = Path.Combine(dir, "user");

            var first = new ApplicationSettings(machine, user, "DSFrameworkManager.config");
            first.SetMachineSetting("Language", "en");
            first.SetMachineSetting("SqlServerCeSite", "MachineSite");
            first.SetUserSetting("SqlServerCeSite", "UserSite");
            // WriteSettings stores both levels, and a second object then rereads them from disk.
            first.WriteSettings();

            var second = new ApplicationSettings(machine, user, "DSFrameworkManager.config");
            // The user level is asked first with the machine value as its default, so "UserSite"
            // wins over "MachineSite".
            string site = second.GetUserSetting("SqlServerCeSite", second.GetMachineSetting("SqlServerCeSite", "Default"));
            // Language exists only as a machine setting, so "en" is used rather than the default
            // "de".
            string language = second.GetUserSetting("Language", second.GetMachineSetting("Language", "de"));
            Assert.Equal("UserSite", site);
            Assert.Equal("en", language);
            // Without a default, a user setting that was never set reads as null.
            Assert.Null(second.GetUserSetting("Language"));
            // The user configuration file exists on disk after the write.
            Assert.True(File.Exists(second.CurrentUserConfigFilePath));
            Directory.Delete(dir, true);
        }
    }
}
