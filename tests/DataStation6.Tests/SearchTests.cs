using System;
using System.IO;
using System.Linq;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.DSSearch;
using MELTAZA.ELNOREN.Jalroren;
using Xunit;

namespace DataStation6.Tests
{
    /// <summary>
    /// The search providers (035) on a local database that the test fills through the data layer
    /// and loads in a new session, as the search window's plugin finds it.
    /// </summary>
    [Collection("InformationManager")]
    public class SearchTests
    {
        /// <summary>
        /// A site with company "Acme" (C-1) holding patient P-100 Anna Smith (address in Leeds,
        /// custom field Colour Blue, device D-1 of size Large with job J-77) and the deceased patient P-200 Bob
        /// Jones; a second company "Other" (C-2) in another site holds patient P-101.
        /// </summary>
        static DataLayerCe FillDatabase()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6-" + Guid.NewGuid().ToString("N"))).FullName;
            Assert.True(new DataLayerCe(dir, "ds.sdf").CreateDB());
            var writer = new DataLayerCe(dir, "ds.sdf");
            Assert.True(writer.Open());
            writer.DataBaseMaintenance();

            InformationManager m = InformationManager.GetNewInstance();
            IInformationItem site = m.AddItem(m.RootItem, "SearchSite", "Site");
            IInformationItem companies = m.AddItem(site, "Companies", "Companies");
            IInformationItem acme = m.AddItem(companies, "C-1", "Company");
            acme.SetValue("Name", "Acme Orthopaedics");
            IInformationItem anna = m.AddItem(acme, "P-100", "Patient");
            anna.SetValue("FirstName", "Anna");
            anna.SetValue("LastName", "Smith");
            anna.SetValue("CustomField_Colour", "Blue");
            m.AddItem(anna, "PatientAddress", "Address").SetValue("City", "Leeds");
            IInformationItem bob = m.AddItem(acme, "P-200", "Patient");
            bob.SetValue("LastName", "Jones");
            bob.SetValue("Deceased", true);
            IInformationItem device = m.AddItem(anna, "D-1", "Device");
            device.SetValue("CustomField_Size", "Large");
            m.AddItem(device, "J-77", "Job");
            Assert.True(writer.SaveData(site, m.RootItem.Guid));

            IInformationItem otherSite = m.AddItem(m.RootItem, "OtherSite", "Site");
            IInformationItem other = m.AddItem(m.AddItem(otherSite, "Companies", "Companies"), "C-2", "Company");
            m.AddItem(other, "P-101", "Patient").SetValue("LastName", "Smithers");
            Assert.True(writer.SaveData(otherSite, m.RootItem.Guid));
            writer.Close();

            // a new session: the program loads the database and the search control sets its options
            InformationManager manager = InformationManager.GetNewInstance();
            var dataLayer = new DataLayerCe(dir, "ds.sdf");
            dataLayer.LoadDataOfItem(manager.RootItem, 6);
            manager.SiteRootItem = manager.RootItem.GetItem(site.Guid, false);
            SearchProvider.SiteRootItem = manager.SiteRootItem;
            SearchProvider.RelatedCompanyItem = null;
            SearchProvider.IncludeDeceasedPatients = false;
            SearchProvider.IncludeClosedJobs = false;
            SearchProvider.FromDate = null;
            SearchProvider.ToDate = null;
            return dataLayer;
        }

        static SearchFieldItem Field(string tableName)
        {
            return new SearchFieldItem(tableName, -1, "System.String", tableName);
        }

        [Fact]
        public void PatientSearchFindsBySeveralCriteriaInTheSiteOnly()
        {
            DataLayerCe dataLayer = FillDatabase();

            Assert.Equal(new[] { "P-100" }, SearchPatient.SearchItem(dataLayer, SearchPatient.DefaultSearchField(), "p-1").Select(p => p.ID));
            SearchPatient anna = SearchPatient.SearchItem(dataLayer, Field("Patients"), "smith").Single();
            Assert.Equal("Anna", anna.FirstName);
            Assert.Equal("Acme Orthopaedics", anna.Company);
            Assert.Equal("P-100", SearchPatient.SearchItem(dataLayer, Field("PatientAddresses"), "leeds").Single().ID);
            Assert.Equal("P-100", SearchPatient.SearchItem(dataLayer, Field("CustomField_Colour"), "blu").Single().ID);

            // the deceased patient only when asked for
            Assert.Empty(SearchPatient.SearchItem(dataLayer, SearchPatient.DefaultSearchField(), "P-2"));
            SearchProvider.IncludeDeceasedPatients = true;
            Assert.Equal("P-200", SearchPatient.SearchItem(dataLayer, SearchPatient.DefaultSearchField(), "P-2").Single().ID);
        }

        // SearchJob holds a WPF ComboBoxItem list, so Mono cannot load it: the job search is not tested here.
        [Fact]
        public void CompanyAndDeviceSearchesFindTheirItems()
        {
            DataLayerCe dataLayer = FillDatabase();

            Assert.Equal("C-1", SearchCompany.SearchItem(Field("Company"), "acme").Single().InformationItem.ID);
            Assert.Equal("D-1", SearchDevice.SearchItem(dataLayer, Field("DeviceID"), "d-1").Single().InformationItem.ID);
            Assert.Empty(SearchDevice.SearchItem(dataLayer, Field("DeviceID"), "d-9"));
            Assert.Equal("D-1", SearchDevice.SearchItem(dataLayer, Field("CustomField_Size"), "large").Single().InformationItem.ID);
        }
    }
}
