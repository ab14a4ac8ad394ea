/*
 * Tests that jobs get into and out of Data Station 6 through files and older databases. An
 * exported .bd6 job is read, merged into a fresh local database, then reloaded by a second manager
 * to show that its company, patient, device and job were stored. Other tests cover telling file
 * kinds apart by content or extension, normalising gender codes, and importing encrypted .bd4
 * files and Data Station 5 dmjobs.sdf databases into company, patient, device and job trees. Each
 * test works in its own temporary folder, and the class runs in the "InformationManager"
 * collection so it never overlaps the model tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Jalroren;
using Xunit;

namespace DataStation6.Tests
{
    /// <summary>
    /// Import and export: .bd6 files (027), file types and .bd4 files (047), DS5 databases (042, 055, 062).
    /// </summary>
    [Collection("InformationManager")]
    public class ImportExportTests
    {
        static string NewFolder()
        {
            // Each call makes a new folder named by a hyphen-free Guid, so no two tests share
            // files.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6-import-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>An empty local database as the program makes it, with its default site as the manager's site.</summary>
        static DataLayerCe EmptyDatabase(string dir, InformationManager manager, out IInformationItem companies)
        {
            // One data layer creates ds.sdf and a second one opens it; the caller gets the open
            // one and must Close it when done.
            new DataLayerCe(dir, "ds.sdf").CreateDB();
            var dataLayer = new DataLayerCe(dir, "ds.sdf");
            Assert.True(dataLayer.Open());
            dataLayer.DataBaseMaintenance();
            // The Sites item is rebuilt by hand with the same fixed Guid on every call, so a
            // second call on a filled folder loads what an earlier data layer saved below it.
            IInformationItem sites = manager.CreateNewItem(new Guid("B1A70EF4-CA53-4EF5-8D62-C67F023D7500"), "Sites", "Sites");
            // Both flags start false so the item counts as not loaded, and LoadDataOfItem fills it
            // from the database.
            sites.PropertiesPopulated = false;
            sites.SubItemsPopulated = false;
            manager.AddItem(null, sites);
            dataLayer.LoadDataOfItem(sites, 1);
            // The site called DefaultSite becomes the manager's site root, and its Companies child
            // is where imports are merged and saved.
            manager.SiteRootItem = sites.GetItem("DefaultSite", "Site", false);
            companies = manager.SiteRootItem.GetItem("Companies", "Companies", false);
            return dataLayer;
        }

        [Fact]
        public void ExportedJobImportsIntoAnEmptyDatabaseWithItsPatientAndCompany()
        {
            string dir = NewFolder();
            InformationManager source = InformationManager.GetNewInstance();
            // The source tree has no Sites level: companies hang straight off the root, then
            // company, patient, device, job.
            IInformationItem sourceCompanies = source.CreateNewItem(Guid.NewGuid(), "Companies", "Companies");
            source.AddItem(source.RootItem, sourceCompanies);
            IInformationItem company = source.AddItem(sourceCompanies, "C-1", "Company");
            company.SetValue("Name", "Acme Orthopaedics");
            IInformationItem patient = source.AddItem(company, "P-1", "Patient");
            patient.SetValue("LastName", "Smith");
            patient.SetValue("DOB", new DateTime(1970, 5, 6));
            IInformationItem device = source.AddItem(patient, "D-1", "Device");
            device.SetValue("DeviceType", "TF");
            IInformationItem job = source.AddItem(device, "J-1", "Job");
            job.SetValue("JobType", "TF");
            job.SetValue("Quantity", 2);

            string file = Path.Combine(dir, "J-1.bd6");
            // Only the job is exported, yet the read-back below finds its device, patient and
            // company too, so the file carries the job's ancestors with it.
            new DS6DataExportDS { IncludeOrderData = true, ExportValidChildrenOfParentItems = true }.Serialize(new List<IInformationItem> { job }, file, true);
            DSFileType fileType = DS6DataImportTools.DetermineObFileType(file);
            Assert.Equal(DSFileType.DS6XFile, fileType);

            // import as DSFrameworkManager.ImportDS6Data does: read the file, merge each item below the companies, save
            InformationManager target = InformationManager.GetNewInstance();
            IInformationItem companies;
            DataLayerCe dataLayer = EmptyDatabase(Directory.CreateDirectory(Path.Combine(dir, "target")).FullName, target, out companies);
            // The file kind is passed to Deserialize as its enum name, here "DS6XFile".
            List<IInformationItem> imported = new DS6DataExportDS().Deserialize(file, true, fileType.ToString());
            // The file yields one top-level item even though four levels were exported.
            Assert.Single(imported);
            foreach (IInformationItem item in imported)
            {
                // MergeItem places the imported chain below the target's Companies item, and
                // SaveData stores it with companies.Guid as the parent it is saved under.
                IInformationItem merged = DS6ExportBase.MergeItem(target, item, companies, null);
                Assert.True(dataLayer.SaveData(merged, companies.Guid));
            }
            // Closing before reading back makes the asserts test what is in ds.sdf, not what the
            // first manager still holds.
            dataLayer.Close();

            InformationManager reader = InformationManager.GetNewInstance();
            IInformationItem loadedCompanies;
            // Reusing the helper on the filled folder gives a fresh manager whose Companies item
            // is loaded from the saved database.
            EmptyDatabase(Path.Combine(dir, "target"), reader, out loadedCompanies);
            // Each level is looked up by the Guid it had in the source, so the import keeps Guids
            // rather than making new ones.
            IInformationItem loadedCompany = loadedCompanies.GetItem(company.Guid, false);
            Assert.Equal("Acme Orthopaedics", loadedCompany.GetValue("Name"));
            IInformationItem loadedPatient = loadedCompany.GetItem(patient.Guid, false);
            Assert.Equal("P-1", loadedPatient.ID);
            Assert.Equal("Smith", loadedPatient.GetValue("LastName"));
            Assert.Null(loadedPatient.GetValue("DOB")); // of a patient only the names travel
            IInformationItem loadedDevice = loadedPatient.GetItem(device.Guid, false);
            Assert.Equal("TF", loadedDevice.GetValue("DeviceType"));
            IInformationItem loadedJob = loadedDevice.GetItem(job.Guid, false);
            Assert.Equal("J-1", loadedJob.ID);
            Assert.Equal("Job", loadedJob.ItemType.Name);
            Assert.Equal("TF", loadedJob.GetValue("JobType"));
            // Quantity comes back as the integer 2, not as text.
            Assert.Equal(2, loadedJob.GetValue("Quantity"));
        }

        [Fact]
        public void ComponentListExportThatCannotWriteItsFileFails()
        {
            InformationManager manager = InformationManager.GetNewInstance();
            IInformationItem job = manager.AddItem(manager.RootItem, "J-1", "Job");
            // The component sits in a "Components" list of type ComponentSelectionList below the
            // job.
            IInformationItem component = manager.AddItem(manager.AddItem(job, "Components", "ComponentSelectionList"), "C-1", "Component");
            component.SetValue("Quantity", 2);
            component.SetValue("ArticleName", "Liner");

            // as DSFrameworkManager.ExportComponentItems does, to a file whose folder is missing
            string file = Path.Combine(NewFolder(), "missing", "J-1.xml");
            // The "missing" folder is never created, so writing fails; ThrowsAny also accepts
            // derived types such as DirectoryNotFoundException.
            Assert.ThrowsAny<IOException>(() => new DS6DataExportDS().SerializeComponentList(job, file));
        }

        [Fact]
        public void FileTypeComesFromTheFileHeader()
        {
            string dir = NewFolder();
            var ds = new DataSet("Job");
            // A one-table, one-column data set is enough, because only the header written with it
            // decides the kind.
            ds.Tables.Add("JobIndex").Columns.Add("JobID", typeof(int));
            string bd4x = Path.Combine(dir, "a.bd4");
            // The third argument is the header name written into the file; "BD4XFile" is read back
            // as BD4XFile.
            DS6DataExportSecurity.EncryptDataSet(bd4x, ds, "BD4XFile");
            Assert.Equal(DSFileType.BD4XFile, DS6DataImportTools.DetermineObFileType(bd4x));
            string bd5 = Path.Combine(dir, "a.bd5");
            DS6DataExportSecurity.EncryptDataSet(bd5, ds, "BD5XFile");
            // A "BD5XFile" header maps to BD5File, without the X.
            Assert.Equal(DSFileType.BD5File, DS6DataImportTools.DetermineObFileType(bd5));

            string ds4 = Path.Combine(dir, "old.bd4");
            // These raw bytes were not written by EncryptDataSet, and they are classified as
            // BD4File.
            File.WriteAllBytes(ds4, new byte[] { 7, 0, 0, 0, 8, 0, 1, 2, 3 });
            Assert.Equal(DSFileType.BD4File, DS6DataImportTools.DetermineObFileType(ds4));

            string plain = Path.Combine(dir, "plain.bd6");
            // Unencrypted XML with an inline schema is DS6XFilePlain, while other text under the
            // same extension is unknown.
            ds.WriteXml(plain, XmlWriteMode.WriteSchema);
            Assert.Equal(DSFileType.DS6XFilePlain, DS6DataImportTools.DetermineObFileType(plain));
            File.WriteAllText(Path.Combine(dir, "other.bd6"), "something else");
            Assert.Equal(DSFileType.unknown, DS6DataImportTools.DetermineObFileType(Path.Combine(dir, "other.bd6")));
            // No .csv file is written: a .csv path is classified by its extension alone, whereas a
            // missing .bd6 file gives unknown.
            Assert.Equal(DSFileType.CSVFile, DS6DataImportTools.DetermineObFileType(Path.Combine(dir, "none.csv")));
            Assert.Equal(DSFileType.unknown, DS6DataImportTools.DetermineObFileType(Path.Combine(dir, "none.bd6")));
        }

        [Fact]
        public void GenderCodesMeanTheSameWhateverTheColumnType()
        {
            // 1 is female and 2 male, as PatientGender numbers them
            foreach (object female in new object[] { 1, (short)1, (byte)1, "1", "Female", PatientGender.female })
                Assert.Equal(PatientGender.female, DS6DataImportTools.ConvertToGender(female));
            // Integers of any width, their digit strings, the names written as "Female" and
            // "male", and the enum value itself all map the same way.
            foreach (object male in new object[] { 2, (short)2, (byte)2, "2", "male", PatientGender.male })
                Assert.Equal(PatientGender.male, DS6DataImportTools.ConvertToGender(male));
            // A code past 2, here 3, gives notKnown instead of throwing.
            Assert.Equal(PatientGender.notKnown, DS6DataImportTools.ConvertToGender((byte)3));
        }

        [Fact]
        public void Bd4FileImportsItsJobWithPatientAndCompany()
        {
            // The .bd4 data set is one Data table of ObjectName, FieldName, Value rows, each
            // setting one field of one object; Extra stays null throughout.
            Guid companyGuid = Guid.NewGuid(), patientGuid = Guid.NewGuid(), jobGuid = Guid.NewGuid();
            var ds = new DataSet("BD4");
            DataTable table = ds.Tables.Add("Data");
            foreach (string column in new[] { "ObjectName", "FieldName", "Value", "Extra" })
                table.Columns.Add(column, typeof(string));
            // The Guids written here must come back as the Guids of the imported items.
            table.Rows.Add("CompanyDetails", "CompanyGUID", companyGuid.ToString(), null);
            table.Rows.Add("CompanyDetails", "CompanyName", "Northwind Clinic", null);
            table.Rows.Add("CompanyDetails", "CustomerNumber", "K-77", null);
            table.Rows.Add("PatientDetails", "PatientGUID", patientGuid.ToString(), null);
            table.Rows.Add("PatientDetails", "LastName", "Jones", null);
            // Gender is stored as the text "2", which ConvertToGender maps to male.
            table.Rows.Add("PatientDetails", "Gender", "2", null);
            table.Rows.Add("JobDetails", "JobGUID", jobGuid.ToString(), null);
            table.Rows.Add("JobDetails", "CustomersJobRef", "JOB-4", null);
            table.Rows.Add("JobDetails", "JobType", "TFSocket", null);
            // the job's data blob, its complex values serialised as the legacy editors saved them
            var blob = new DataBlob();
            blob.SetJobValue("Sizes", new[] { 3, 4 }, Category.Device, "Test");
            var jobData = new StringWriter();
            DataSet jobDataSet = blob.GetJobDataSet();
            // The job data set, schema included, is written as XML into one string field of the
            // DataBlob object.
            jobDataSet.WriteXml(jobData, XmlWriteMode.WriteSchema);
            table.Rows.Add("DataBlob", "JobData", jobData.ToString(), null);
            string file = Path.Combine(NewFolder(), "JOB-4.bd4");
            // This uses the same header as the .bd4 case of the header test, so the file is
            // classified as BD4XFile.
            DS6DataExportSecurity.EncryptDataSet(file, ds, "BD4XFile");

            // Load is given no manager, so a fresh instance is made first and the import does not
            // build on items left by earlier tests.
            InformationManager.GetNewInstance();
            DSFileType fileType = DS6DataImportTools.DetermineObFileType(file);
            // One job comes back, and its device, patient and company are reached through Parent.
            IInformationItem job = Assert.Single(new BD4DataImport().Load(file, fileType, 17));
            Assert.Equal(jobGuid, job.Guid);
            // The job's ID is taken from CustomersJobRef.
            Assert.Equal("JOB-4", job.ID);
            // The JobType "TFSocket" yields a device whose DeviceType is "TF".
            Assert.Equal("TF", job.Parent.GetValue("DeviceType"));
            IInformationItem patient = job.Parent.Parent;
            Assert.Equal(patientGuid, patient.Guid);
            Assert.Equal("Jones", patient.GetValue("LastName"));
            Assert.Equal(companyGuid, patient.Parent.Guid);
            // CompanyName in the file becomes the company's Name value.
            Assert.Equal("Northwind Clinic", patient.Parent.GetValue("Name"));
            // the blob goes into the job's LegacyJobData item serialised once, as it was
            Assert.Equal(jobDataSet.Tables["BlobDataTable"].Rows[0]["Value"], job.GetItemByPath("LegacyBlobData:LegacyJobData", false).GetValue("SERIALISED_BY_PROXY_Sizes"));
        }

        [Fact]
        public void FileOfDataStation4IsRefused()
        {
            string file = Path.Combine(NewFolder(), "old.bd4");
            // These bytes are classified as BD4File, as in the header test.
            File.WriteAllBytes(file, new byte[] { 7, 0, 0, 0, 8, 0, 1, 2, 3 });
            DSFileType fileType = DS6DataImportTools.DetermineObFileType(file);
            InformationManager.GetNewInstance();
            // Classification succeeds, but loading a BD4File is refused with this exact message.
            var ex = Assert.Throws<NotSupportedException>(() => new BD4DataImport().Load(file, fileType, 1));
            Assert.Equal("Importing files created by Data Station 4 is currently not supported.", ex.Message);

            // a .bd6 file is left to the DS6 import, and a file with another header is not decrypted
            Assert.Empty(new BD4DataImport().Load(file, DSFileType.DS6XFile, 1));
            // DecryptDataSet returns null when the file's header is not the one asked for.
            Assert.Null(DS6DataExportSecurity.DecryptDataSet(file, "DS6XFile"));
        }

        /// <summary>A Data Station 5 database (dmjobs.sdf) in the layout 042/055 read: one company with its address, one patient, one job.</summary>
        static string Ds5Database(string dir, Guid companyGuid, Guid patientGuid, Guid jobGuid)
        {
            string file = Path.Combine(dir, "dmjobs.sdf");
            // The path is quoted so that folders with spaces still give a valid SQL Server Compact
            // connection string.
            string connection = "Data Source = '" + file + "';";
            // CreateDatabase makes the empty .sdf file, and the tables are added through a
            // separate connection.
            new SqlCeEngine(connection).CreateDatabase();
            using (var con = new SqlCeConnection(connection))
            {
                con.Open();
                // The whole layout is created, but only four tables get rows, linked by ID:
                // company 1 uses address 5, patient 3 belongs to company 1, and job 4 to patient
                // 3. JobGUID is text here, not uniqueidentifier.
                foreach (string sql in new[]
                {
                    "CREATE TABLE CompanyDetails (CompanyID int, CompanyGUID uniqueidentifier, CompanyName nvarchar(100), CountryID nvarchar(10), CustomerNumber nvarchar(50), BusinessUnitID nvarchar(50), Notes ntext, AddressID int)",
                    "CREATE TABLE AddressDetails (AddressID int, AddressType int, Address nvarchar(200), City nvarchar(50), StateCounty nvarchar(50), PostCode nvarchar(20), Country nvarchar(50), Phone nvarchar(30), Fax nvarchar(30), Mobile nvarchar(30), Email nvarchar(100))",
                    "CREATE TABLE PatientDetails (PatientID int, CompanyID int, PatientGUID uniqueidentifier, LastName nvarchar(50), FirstName nvarchar(50), Notes ntext, Gender int, DateOfBirth datetime, InsuranceNumber nvarchar(50), AddressID int)",
                    "CREATE TABLE Images (OwnerID int, Owner nvarchar(20), Name nvarchar(100), Image image)",
                    "CREATE TABLE JobIndex (JobID int, PatientID int, JobGUID nvarchar(40), CustomersJobRef nvarchar(50), JobType nvarchar(20), Notes ntext, DateCreated datetime, DateSaved datetime)",
                    "CREATE TABLE DataTypes (TableName nvarchar(50))",
                    "CREATE TABLE PropertyName (PropertyID int, PropertyName nvarchar(50))",
                    "CREATE TABLE Orders (OrderID int, JobID int)",
                    "CREATE TABLE VersionDetails (JobID int, OwnerName nvarchar(50), OwnerVersion nvarchar(20), OwnerGUID uniqueidentifier)",
                    "CREATE TABLE UserDetails (UserName nvarchar(50), OBTP nvarchar(50), PUP nvarchar(50), EditorID nvarchar(50))",
                    "CREATE TABLE TechnicianDetails (TechnicianID int, CompanyID int, TechnicianGUID uniqueidentifier, FirstName nvarchar(50), LastName nvarchar(50), AddressID int)",
                    "CREATE TABLE LibraryValueSets (ValueSetID int, ValueSetName nvarchar(50), ValueSetType nvarchar(50))",
                    "CREATE TABLE LibraryValues (ValueSetID int, ValueId int, ValueKey nvarchar(50), DataTable nvarchar(50))",
                    "INSERT INTO CompanyDetails VALUES (1, '" + companyGuid + "', 'Northwind Clinic', 'GB', 'K-77', NULL, NULL, 5)",
                    "INSERT INTO AddressDetails VALUES (5, 0, '1 High Street', 'Leeds', NULL, 'LS1 1AA', 'UK', '0113', NULL, NULL, 'info@example.org')",
                    "INSERT INTO PatientDetails VALUES (3, 1, '" + patientGuid + "', 'Jones', 'Ann', NULL, 1, '1960-02-03 00:00:00', 'INS-9', 0)",
                    "INSERT INTO JobIndex VALUES (4, 3, '" + jobGuid + "', 'JOB-4', 'TFSocket', NULL, '2010-01-02 00:00:00', '2010-01-05 00:00:00')",
                })
                {
                    // SQL Server Compact runs one statement per command, so each CREATE and INSERT
                    // is executed on its own.
                    new SqlCeCommand(sql, con).ExecuteNonQuery();
                }
            }
            return file;
        }

        [Fact]
        public void Ds5DatabaseImportsItsCompanyPatientAndJob()
        {
            string dir = NewFolder();
            Guid companyGuid = Guid.NewGuid(), patientGuid = Guid.NewGuid(), jobGuid = Guid.NewGuid();
            string file = Ds5Database(dir, companyGuid, patientGuid, jobGuid);
            Guid clientGuid = Guid.NewGuid();
            // Before the import the database carries no mark of this client, so its DatabaseGuid
            // differs from clientGuid.
            Assert.NotEqual(clientGuid, new DS6DbImportCheck(file, clientGuid).DatabaseGuid);

            InformationManager target = InformationManager.GetNewInstance();
            IInformationItem companies;
            DataLayerCe dataLayer = EmptyDatabase(Directory.CreateDirectory(Path.Combine(dir, "target")).FullName, target, out companies);
            // DataBaseFile splits the .sdf path into the server and database names that the
            // importer connects with.
            var db = new DataBaseFile(file);
            // The importer is given the target's Companies item, where imported companies are
            // placed.
            var importer = new ImportFromDmjobs(companies) { DatabaseServer = db.ServerName, DatabaseName = db.DatabaseName };
            var saved = new List<object>();
            // Only events whose CurrentAction is "save" are collected, along with the data each
            // one reports.
            importer.ImportEvent += (sender, e) => { if (e.CurrentAction == "save") saved.Add(e.Data); };
            // Start returns the imported jobs, and their ancestors are found through the Companies
            // item.
            List<IInformationItem> jobs = importer.Start("");

            // The Companies item itself is among the data reported for saving.
            Assert.Contains(companies, saved);
            IInformationItem company = companies.GetItem(companyGuid, false);
            // The company's ID comes from CustomerNumber, "K-77", not from CompanyID.
            Assert.Equal("K-77", company.ID);
            Assert.Equal("Northwind Clinic", company.GetValue("Name"));
            // The address row with AddressID 5 becomes a child named CompanyAddress of type
            // Address.
            Assert.Equal("Leeds", company.GetItem("CompanyAddress", "Address", false).GetValue("City"));
            IInformationItem patient = company.GetItem(patientGuid, false);
            // The patient gets an ID made from its PatientID: 3 gives "Import Patient-3".
            Assert.Equal("Import Patient-3", patient.ID);
            Assert.Equal("Jones", patient.GetValue("LastName"));
            // DateOfBirth in the table becomes the DOB value.
            Assert.Equal(new DateTime(1960, 2, 3), patient.GetValue("DOB"));
            IInformationItem job = Assert.Single(jobs);
            // The Guid stored as text in JobGUID still becomes the job's Guid.
            Assert.Equal(jobGuid, job.Guid);
            Assert.Equal("JOB-4", job.ID);
            // Two Parent steps lead from the job to the patient, with the device level between
            // them.
            Assert.Equal(patientGuid, job.Parent.Parent.Guid);
            // The imported company tree can then be saved into the target database below
            // Companies.
            Assert.True(dataLayer.SaveData(company, companies.Guid));

            // the database is marked as imported by this client, and not offered to it again
            new DS6DbImportCheck(file, clientGuid).InsertGuid(clientGuid);
            Assert.Equal(clientGuid, new DS6DbImportCheck(file, clientGuid).DatabaseGuid);
        }
    }
}
