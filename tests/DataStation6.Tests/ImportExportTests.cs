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
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6-import-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>An empty local database as the program makes it, with its default site as the manager's site.</summary>
        static DataLayerCe EmptyDatabase(string dir, InformationManager manager, out IInformationItem companies)
        {
            new DataLayerCe(dir, "ds.sdf").CreateDB();
            var dataLayer = new DataLayerCe(dir, "ds.sdf");
            Assert.True(dataLayer.Open());
            dataLayer.DataBaseMaintenance();
            IInformationItem sites = manager.CreateNewItem(new Guid("B1A70EF4-CA53-4EF5-8D62-C67F023D7500"), "Sites", "Sites");
            sites.PropertiesPopulated = false;
            sites.SubItemsPopulated = false;
            manager.AddItem(null, sites);
            dataLayer.LoadDataOfItem(sites, 1);
            manager.SiteRootItem = sites.GetItem("DefaultSite", "Site", false);
            companies = manager.SiteRootItem.GetItem("Companies", "Companies", false);
            return dataLayer;
        }

        [Fact]
        public void ExportedJobImportsIntoAnEmptyDatabaseWithItsPatientAndCompany()
        {
            string dir = NewFolder();
            InformationManager source = InformationManager.GetNewInstance();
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
            new DS6DataExportDS { IncludeOrderData = true, ExportValidChildrenOfParentItems = true }.Serialize(new List<IInformationItem> { job }, file, true);
            DSFileType fileType = DS6DataImportTools.DetermineObFileType(file);
            Assert.Equal(DSFileType.DS6XFile, fileType);

            // import as DSFrameworkManager.ImportDS6Data does: read the file, merge each item below the companies, save
            InformationManager target = InformationManager.GetNewInstance();
            IInformationItem companies;
            DataLayerCe dataLayer = EmptyDatabase(Directory.CreateDirectory(Path.Combine(dir, "target")).FullName, target, out companies);
            List<IInformationItem> imported = new DS6DataExportDS().Deserialize(file, true, fileType.ToString());
            Assert.Single(imported);
            foreach (IInformationItem item in imported)
            {
                IInformationItem merged = DS6ExportBase.MergeItem(target, item, companies, null);
                Assert.True(dataLayer.SaveData(merged, companies.Guid));
            }
            dataLayer.Close();

            InformationManager reader = InformationManager.GetNewInstance();
            IInformationItem loadedCompanies;
            EmptyDatabase(Path.Combine(dir, "target"), reader, out loadedCompanies);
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
            Assert.Equal(2, loadedJob.GetValue("Quantity"));
        }

        [Fact]
        public void FileTypeComesFromTheFileHeader()
        {
            string dir = NewFolder();
            var ds = new DataSet("Job");
            ds.Tables.Add("JobIndex").Columns.Add("JobID", typeof(int));
            string bd4x = Path.Combine(dir, "a.bd4");
            DS6DataExportSecurity.EncryptDataSet(bd4x, ds, "BD4XFile");
            Assert.Equal(DSFileType.BD4XFile, DS6DataImportTools.DetermineObFileType(bd4x));
            string bd5 = Path.Combine(dir, "a.bd5");
            DS6DataExportSecurity.EncryptDataSet(bd5, ds, "BD5XFile");
            Assert.Equal(DSFileType.BD5File, DS6DataImportTools.DetermineObFileType(bd5));

            string ds4 = Path.Combine(dir, "old.bd4");
            File.WriteAllBytes(ds4, new byte[] { 7, 0, 0, 0, 8, 0, 1, 2, 3 });
            Assert.Equal(DSFileType.BD4File, DS6DataImportTools.DetermineObFileType(ds4));

            string plain = Path.Combine(dir, "plain.bd6");
            ds.WriteXml(plain, XmlWriteMode.WriteSchema);
            Assert.Equal(DSFileType.DS6XFilePlain, DS6DataImportTools.DetermineObFileType(plain));
            File.WriteAllText(Path.Combine(dir, "other.bd6"), "something else");
            Assert.Equal(DSFileType.unknown, DS6DataImportTools.DetermineObFileType(Path.Combine(dir, "other.bd6")));
            Assert.Equal(DSFileType.CSVFile, DS6DataImportTools.DetermineObFileType(Path.Combine(dir, "none.csv")));
            Assert.Equal(DSFileType.unknown, DS6DataImportTools.DetermineObFileType(Path.Combine(dir, "none.bd6")));
        }

        [Fact]
        public void FileOfDataStation4IsRefused()
        {
            string file = Path.Combine(NewFolder(), "old.bd4");
            File.WriteAllBytes(file, new byte[] { 7, 0, 0, 0, 8, 0, 1, 2, 3 });
            DSFileType fileType = DS6DataImportTools.DetermineObFileType(file);
            InformationManager.GetNewInstance();
            var ex = Assert.Throws<NotSupportedException>(() => new BD4DataImport().Load(file, fileType, 1));
            Assert.Equal("Importing files created by Data Station 4 is currently not supported.", ex.Message);

            // a .bd6 file is left to the DS6 import, and a file with another header is not decrypted
            Assert.Empty(new BD4DataImport().Load(file, DSFileType.DS6XFile, 1));
            Assert.Null(DS6DataExportSecurity.DecryptDataSet(file, "DS6XFile"));
        }
    }
}
