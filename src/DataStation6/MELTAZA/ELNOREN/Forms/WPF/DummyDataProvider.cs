/*
 * Builds an in-memory sample tree through the manager returned by InformationManager.GetInstance.
 * The tree holds an application state item, two companies, five patients split three and two
 * between them, four devices, five jobs and three addresses. The two company items are then turned
 * into Company objects. WrapCompaniesInViewableItems turns such a list into display items: each
 * company is wrapped, its sub-items are populated, and the results are grouped together.
 * SetupSampleInformationItemTypes registers the six type names that the sample items use: Company,
 * Patient, Device, Job, Address and ApplicationState.
 */
using System;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    public class DummyDataProvider
    {
        /// <summary>
        /// Each call adds a new set of items to the shared manager and returns a new list holding
        /// only the two top-level companies.
        /// </summary>
        public List<ICompany> CreateSampleData1()
        {
            List<ICompany> companies = new List<ICompany>();
            IInformationManager informationManager = InformationManager.GetInstance();

            // The state item is added first, at the top level, alongside the companies.
            SetupStateData(informationManager);
            

            // The first argument is the parent item. Null places the companies at the top level,
            // and each later call nests its item under the given parent.
            IInformationItem part1 = informationManager.AddItem(null,"CompanyA", "Company");
            part1.SetValue("Name", "Acme Co.");

            IInformationItem part2 = informationManager.AddItem(null, "CompanyB", "Company");
            part2.SetValue("Name", "Big Business");


            // Patient1 to Patient3 belong to CompanyA, and Patient4 and Patient5 to CompanyB,
            // which leaves CompanyB's patients without devices.
            IInformationItem part3 = informationManager.AddItem(part1, "Patient1", "Patient");
            part3.SetValue("LastName", "Smith");
            part3.SetValue("FirstName", "John");
            
            IInformationItem part4 = informationManager.AddItem(part1, "Patient2", "Patient");
            part4.SetValue("LastName", "Jones");
            part4.SetValue("FirstName", "Alan");

            IInformationItem part5 = informationManager.AddItem(part1, "Patient3", "Patient");
            part5.SetValue("LastName", "Springer");
            part5.SetValue("FirstName", "Geri");

            IInformationItem part6 = informationManager.AddItem(part2, "Patient4", "Patient");
            part6.SetValue("LastName", "Lane");
            part6.SetValue("FirstName", "Lois");

            IInformationItem part7 = informationManager.AddItem(part2, "Patient5", "Patient");
            part7.SetValue("LastName", "Kent");
            part7.SetValue("FirstName", "Clark");


            // Patient2 gets two devices. The variable device3 holds the item named "Device4" under
            // Patient3, and the "Device3" item is not kept, so it gets no jobs.
            IInformationItem device1 = informationManager.AddItem(part3, "Device1", "Device");
            IInformationItem device2 = informationManager.AddItem(part4, "Device2", "Device");
            informationManager.AddItem(part4, "Device3", "Device");
            IInformationItem device3 = informationManager.AddItem(part5, "Device4", "Device");


            // Jobs are spread two under Device1, two under Device2 and one under Device4.
            informationManager.AddItem(device1, "Job1", "Job");
            informationManager.AddItem(device1, "Job2", "Job");
            informationManager.AddItem(device2, "Job3", "Job");
            informationManager.AddItem(device2, "Job4", "Job");
            informationManager.AddItem(device3, "Job5", "Job");

            // Both company addresses use the name "CompanyAddress" but have different parents.
            // Only Patient1 gets an address.
            IInformationItem part1Address = informationManager.AddItem(part1, "CompanyAddress", "Address");
            part1Address.SetValue("ContactName", "Tom Toe");
            part1Address.SetValue("AddressLine1", "34 The Everglades");
            part1Address.SetValue("City", "Swindon");
            part1Address.SetValue("StateCounty", "Wiltshire");
            part1Address.SetValue("PostcodeZIP", "SN25 1AA");
            part1Address.SetValue("Country", "UK");

            IInformationItem part2Address = informationManager.AddItem(part2, "CompanyAddress", "Address");
            part2Address.SetValue("ContactName", "Eric Pickles");
            part2Address.SetValue("AddressLine1", "Haberdashery Home");
            part2Address.SetValue("AddressLine2", "Grand Drive");
            part2Address.SetValue("City", "Leicester");
            part2Address.SetValue("StateCounty", "Leicestershire");
            part2Address.SetValue("PostcodeZIP", "LE12 4BO");
            part2Address.SetValue("Country", "UK");

            IInformationItem part3Address = informationManager.AddItem(part3, "PatientAddress", "Address");
            part3Address.SetValue("AddressLine1", "32 The Larches");
            part3Address.SetValue("AddressLine2", "Trickleton");
            part3Address.SetValue("City", "Made-up-on-the-water");
            part3Address.SetValue("StateCounty", "Some County");
            part3Address.SetValue("PostcodeZIP", "F1C T10N");
            part3Address.SetValue("Country", "UK");
            

            // Patients, devices, jobs and addresses are not returned directly. They stay reachable
            // only through the item trees under part1 and part2.
            Company comp1 = Company.CreateFromInformationItem(part1);

            Company comp2 = Company.CreateFromInformationItem(part2);

            companies.Add(comp1);
            companies.Add(comp2);

            return companies;
        }


        /// <summary>
        /// Add the application state
        /// </summary>
        /// <param name="informationManager">The information manager.</param>
        private void SetupStateData(IInformationManager informationManager)
        {
            // A null parent makes this a top-level item, using the "ApplicationState" type from
            // SetupSampleInformationItemTypes.
            informationManager.AddItem(null, "ApplicationState", "ApplicationState");
        }
        /// <summary>
        /// Wrap some company information items in viewable items.
        /// </summary>
        /// <param name="companiesToWrap">The companies to wrap.</param>
        /// <returns>A list of viewable companies</returns>
        public GroupCollectionViewableItem WrapCompaniesInViewableItems(IList<ICompany> companiesToWrap)
        {
            // The list is declared as IViewableItem so that it can be handed straight to
            // GroupCollectionViewableItem.
            List<IViewableItem> wrappedCompanies = new List<IViewableItem>();

            foreach (ICompany company in companiesToWrap)
            {
                CompanyViewableItem anotherCompanyVI = new CompanyViewableItem(company);
                // The sub-items are filled in before the company is added, so the returned
                // collection holds complete subtrees. An empty input list gives an empty
                // collection.
                anotherCompanyVI.PopulateSubItemsFromSource();
                wrappedCompanies.Add(anotherCompanyVI);
            }

            return new GroupCollectionViewableItem(wrappedCompanies);
        }

        /// <summary>
        /// Sets the up sample information item types.
        /// </summary>
        /// <param name="informationManager">The information manager.</param>
        private void SetupSampleInformationItemTypes(IInformationManager informationManager)
        {
            // There are three levels of item companies, patients and devices plus
            // an application state item. We need to have, at the very least the
            // same hierarchy of Information Item types.

            InformationItemType companyType = new MELTAZA.ELNOREN.Data.InformationItemType(Guid.NewGuid(), "Company");
            // Every type gets a new random Guid, so the type ids differ on each call and only the
            // names link the types to the items.
            informationManager.InformationTypeProvider.AddInformationItemType(companyType);

            InformationItemType patientType = new MELTAZA.ELNOREN.Data.InformationItemType(Guid.NewGuid(), "Patient");
            informationManager.InformationTypeProvider.AddInformationItemType(patientType);

            InformationItemType deviceType = new MELTAZA.ELNOREN.Data.InformationItemType(Guid.NewGuid(), "Device");
            informationManager.InformationTypeProvider.AddInformationItemType(deviceType);

            InformationItemType jobType = new MELTAZA.ELNOREN.Data.InformationItemType(Guid.NewGuid(), "Job");
            informationManager.InformationTypeProvider.AddInformationItemType(jobType);

            InformationItemType addressType = new MELTAZA.ELNOREN.Data.InformationItemType(Guid.NewGuid(), "Address");
            informationManager.InformationTypeProvider.AddInformationItemType(addressType);

            InformationItemType stateType = new MELTAZA.ELNOREN.Data.InformationItemType(Guid.NewGuid(), "ApplicationState");
            informationManager.InformationTypeProvider.AddInformationItemType(stateType);
        }
    }
}
