/*
 * Copies records from a DS5 database, reached over SQL Server or SQL Server Compact, into the item
 * tree held by the InformationManager singleton. The caller sets DataBase as "server;database"
 * text, calls Init to build the data adapter Da, and opens it with OpenDbConnection before running
 * the import methods. Most imports read through Da, but library value sets, contact addresses and
 * technicians read through Obda. Companies returns the company items that Patients fills with
 * patients, and JobsFromCompany then walks those patients to build device, job and order items,
 * feeding job data through a DataBlobProxy. Companies, patients and jobs whose GUID already exists
 * in the target are skipped with a log entry instead of being overwritten.
 */
namespace MELTAZA.ELNOREN.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using MELTAZA.ELNOREN.Import;
    using MELTAZA.ELNOREN.OBCryptoLib;
    using MELTAZA.ELNOREN.Tools;

    /// <summary>
    /// Import database from a DS5 Mobile database.
    /// </summary>
    public class ImportSourceDS5 : DS5ImportBase, IImportSourceDS
    {
        /// <summary>
        /// Cut-off used by GetOrders: an order close or dispatch date on or before midnight of 1
        /// January 1850 is treated as unset and written as DateTime.MinValue.
        /// </summary>
        private readonly DateTime legacyMinDate = new DateTime(1850, 1, 1);
        /// <summary>
        /// Cache for GetMedicalDeviceLoginRootItem. It is filled on the first call that finds or
        /// creates the item, then reused. It stays null while the site settings item cannot be
        /// found, so the lookup is tried again on the next call.
        /// </summary>
        private IInformationItem medicalDeviceLoginRootItem;
        /// <summary>
        /// Built lazily by the MedicalDeviceLoginRootItemType property and then reused, so every
        /// caller gets the same type instance.
        /// </summary>
        private InformationItemType medicalDeviceLoginRootItemType;
        /// <summary>
        /// Built lazily by the MedicalDeviceLoginUserItemType property; UserDetails gives each
        /// imported user item this type.
        /// </summary>
        private InformationItemType medicalDeviceLoginUserItemType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportSourceDS5" /> class.
        /// </summary>
        public ImportSourceDS5()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportSourceDS5" /> class.
        /// </summary>
        /// <param name="dataBase">
        /// The connection string to the source DS5 database.
        /// </param>
        /// <param name="allowServer">
        /// If true then all server names are allowed.
        /// </param>
        public ImportSourceDS5(string dataBase, bool allowServer)
            : base()
        {
            // DataBase is split on ';' by ServerName and DatabaseName. The first part is the
            // server, or the folder for a Compact file, and the second part is the database or
            // file name. For example, "(LOCAL);Jobs" gives server "(LOCAL)" and database "Jobs".
            DataBase = dataBase;
            AllowServer = allowServer;
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not external servers can be imported from.
        /// </summary>
        public bool AllowServer { get; set; }

        /// <summary>
        /// Gets or sets the source database.
        /// </summary>
        string IImportSourceDS.DataBase
        {
            // Explicit interface implementation that forwards to the inherited DataBase property,
            // so a caller holding IImportSourceDS reads and writes the same value that ServerName
            // and DatabaseName split.
            get
            {
                return DataBase;
            }

            set
            {
                DataBase = value;
            }
        }

        /// <summary>
        /// Initialise the import source.
        /// </summary>
        public void Init(string pwd, bool isCe)
        {
            // Only builds the adapter and does not open it. DataBase must already be set, because
            // NewDataAdapter splits it. NewDataAdapter returns early once Da is set, so calling
            // Init again with another password or isCe value keeps the first adapter.
            NewDataAdapter(pwd, isCe);
        }

        /// <summary>
        /// Open the DS5 database connection.
        /// </summary>
        public bool OpenDbConnection()
        {
            bool dbOpen = false;
            // Da is null when Init has not run or when no adapter could be built, for example with
            // an empty DataBase or a null Compact password. In that case the method reports false
            // instead of throwing.
            if (Da != null)
            {
                if (Da.Open())
                {
                    dbOpen = true;
                }
            }

            return dbOpen;
        }

        /// <summary>
        /// Close the DS5 database connection.
        /// </summary>
        public bool CloseDbConnection()
        {
            bool dbClosed = false;
            if (Da != null)
            {
                // Reports true only when a connection was actually open and has now been closed. A
                // second call, or a call on a never-opened adapter, returns false.
                if (Da.IsConnectionOpen())
                {
                    dbClosed = true;
                    Da.Close();
                }
            }

            return dbClosed;
        }

        /// <summary>
        /// Imports the companies in to OnBoard.
        /// </summary>
        /// <param name="companies"> The  companies item container.</param>
        /// <param name="selectedCompanyItem"> The selected company item.</param>
        /// <returns>The imported or already existing company items.</returns>
        public List<IInformationItem> Companies(IInformationItem companies, IInformationItem selectedCompanyItem)
        {
            // Reads every DS5 company through Da and creates one company item for each company
            // whose GUID is not yet in the target. The returned list holds both the new items and
            // the existing items, so Patients can attach patients to either kind.
            OBLogger.WriteOBLog("Importing Companies", "Beginning import of companies", LogLevel.OB_LOG_INFO);
            int companyCount = 0;
            // Per-company progress lines are written only when the configured severity is at or
            // below debug. The check is done once, before the loop.
            bool debug = (OBLogger.LogSeverityLevel <= LogLevel.OB_LOG_DEBUG);
            List<IInformationItem> importedCompanies = new List<IInformationItem>();
            if (companies != null)
            {
                IInformationManager im = InformationManager.GetInstance();
                IInformationItemType companyItemType = ImportTools.CompanyItemType(im);
                List<DS5Company> legacyCompanies = DS5Company.AllCompanies(Da);

                if (legacyCompanies != null && companyItemType != null)
                {
                    // companyCount is the number of source companies read, and it is the figure
                    // shown in the completion message whether or not some were skipped.
                    companyCount = legacyCompanies.Count;
                    int count = 0;
                    foreach (DS5Company company in legacyCompanies)
                    {
                        count++;
                        if (debug)
                        {
                            OBLogger.WriteOBLog("Importing Company", count + "/" + companyCount 
                                + " " + company.CompanyGUID + " - " + company.CompanyID + " - " + company.CompanyName, LogLevel.OB_LOG_DEBUG);
                        }

                        // Builds the item ID. A non-empty customer number replaces the generated
                        // ID: CompanyID 12 with no customer number gives "Import Company-12",
                        // while customer number "C-400" gives "C-400".
                        string companyItemID = "Import Company-" + company.CompanyID;
                        if (!string.IsNullOrEmpty(company.CustomerNumber))
                        {
                            companyItemID = company.CustomerNumber;
                        }

                        // The lookup by source GUID decides between creating and reusing. A new
                        // item keeps the source GUID, so a later run finds it and takes the else
                        // branch.
                        IInformationItem item = im.GetItem(company.CompanyGUID, false, true);
                        if (item == null)
                        {
                            IInformationItem newCompany = new InformationItem(company.CompanyGUID, companyItemID, companyItemType);
                            importedCompanies.Add(newCompany);
                            // When a selected company is given, the new item is created and
                            // returned but is not added under the companies container and gets no
                            // values. Patients then places every new patient under the selected
                            // company instead.
                            if (selectedCompanyItem == null)
                            {
                                companies.AddItem(newCompany);

                                newCompany.SetValue("Remarks", company.Notes);
                                newCompany.SetValue("CustomerNumber", company.CustomerNumber);
                                newCompany.SetValue("CountryID", company.CountryID);
                                newCompany.SetValue("IsImported", true);

                                // Both dates are today's date with the time stripped; the source
                                // database supplies no creation date here.
                                IInformationItem metadata = im.AddItem(newCompany, "Metadata", "Metadata");
                                metadata.SetValue("DateCreated", DateTime.Now.Date);
                                metadata.SetValue("DateModified", DateTime.Now.Date);

                                if (!string.IsNullOrEmpty(company.Notes))
                                {
                                    newCompany.SetValue("HasRemarks", true);
                                }

                                // The business unit is appended after a space. For example, name
                                // "Acme" with unit "North" gives "Acme North", and an empty unit
                                // leaves "Acme".
                                if (!string.IsNullOrEmpty(company.BusinessUnitID))
                                {
                                    newCompany.SetValue("Name", company.CompanyName + " " + company.BusinessUnitID);
                                }
                                else
                                {
                                    newCompany.SetValue("Name", company.CompanyName);
                                }

                                // Adds the address child only after the company item is in the
                                // tree and named. CompanyAddress does nothing when the source
                                // company has no address.
                                CompanyAddress(im, newCompany, company);
                            }
                        }
                        else
                        {
                            // Existing items are returned too, so patients of companies imported
                            // by an earlier run still get processed by Patients.
                            importedCompanies.Add(item);
                            OBLogger.WriteOBLog("Company not imported", "Company already exists in target: "
                                + company.CompanyGUID + " - " + company.CompanyID + " - " + company.CompanyName, LogLevel.OB_LOG_INFO);
                        }
                    }
                }
            }

            OBLogger.WriteOBLog("Importing Companies", "Completed import of companies - " + companyCount + " imported", LogLevel.OB_LOG_INFO);
            return importedCompanies;
        }

        /// <summary>
        /// Gets a list of Information Items that represent the imported jobs.
        /// </summary>
        /// <param name="companyItem">The item that represents the selected company.</param>
        /// <returns>The jobs associated with this company.</returns>
        public List<IInformationItem> JobsFromCompany(IInformationItem companyItem)
        {
            // companyItem must not be null because it is dereferenced at once. Jobs are gathered
            // per patient item that FindMatchingItems returns for the type name "Patient" beneath
            // the company.
            IInformationManager im = InformationManager.GetInstance();
            // Unlike Companies and Patients, this method logs each job only at detail severity or
            // below.
            bool debug = (OBLogger.LogSeverityLevel <= LogLevel.OB_LOG_DETAIL);
            List<IInformationItem> importedJobs = new List<IInformationItem>();
            int jobCount = 0;

            foreach (IInformationItem patientItem in companyItem.FindMatchingItems(null, "Patient", false))
            {
                // Source jobs are looked up by the patient item's Guid. They match only when the
                // patient item kept the source patient GUID, which Patients does unless that GUID
                // was empty and a new one was generated.
                foreach (DS5Job job in DS5Job.AllJobsOfPatient(Da, patientItem.Guid))
                {
                    if (debug)
                    {
                        // jobCount is a zero-based position that runs across all patients of the
                        // company and also counts skipped jobs.
                        OBLogger.WriteOBLog("Importing Job", "Job: " + jobCount + " of company  " + companyItem.ID + "   - " + job.JobGUID + " - " + job.JobID, LogLevel.OB_LOG_DETAIL);
                    }

                    // Each new job gets its own new device item under the patient, and the job
                    // item goes under that device. A job that already exists is skipped before any
                    // device is created, so reruns add no empty devices.
                    if (im.GetItem(job.JobGUID, false, true) == null)
                    {
                        IInformationItem deviceItem = CreateNewDevice(im, patientItem, job);
                        IInformationItem jobItem = CreateNewJob(im, deviceItem, job);
                        importedJobs.Add(jobItem);
                    }
                    else
                    {
                        OBLogger.WriteOBLog("Job not imported", "Job already exists in target: "
                            + job.JobGUID + " - " + job.JobID + " - " + job.CustomersJobRef, LogLevel.OB_LOG_INFO);
                    }

                    jobCount++;
                }
            }

            return importedJobs;
        }

        /// <summary>
        /// Import the Library Value Sets.
        /// </summary>
        /// <returns> the library structure containing the value sets.</returns>
        public IInformationItem LibraryValueSets()
        {
            IInformationItem libraryRootItem = null;
            OBLogger.WriteOBLog("Importing Library Value Sets", "Beginning import of Library Value sets", LogLevel.OB_LOG_INFO);

            // Value sets are read through Obda, not Da.
            List<DS5LibraryValueSet> valueSets = DS5LibraryValueSet.GetLibraryValueSets(Obda);

            if (valueSets.Count > 0)
            {
                IInformationManager im = InformationManager.GetInstance();
                // The three type names are registered with fixed GUIDs before AddItem creates
                // items by those type names below.
                im.InformationTypeProvider.AddInformationItemType(new Guid("4B0DDA28-0CBF-42D7-81E1-3135E0E8CA15"), "LibraryValueSetTypes");
                im.InformationTypeProvider.AddInformationItemType(new Guid("775683C1-28EE-4032-B140-7BF7C12133BC"), "LibraryValueSetType");
                im.InformationTypeProvider.AddInformationItemType(new Guid("8959A98D-7855-4FE4-B47F-AC764555BB2C"), "LibraryValueSet");

                libraryRootItem = GetLibraryValueSetsRootItem(im);

                if (libraryRootItem != null)
                {
                    Dictionary<string, IInformationItem> previousItems = new Dictionary<string, IInformationItem>();

                    foreach (DS5LibraryValueSet lvs in valueSets)
                    {
                        IInformationItem libraryItem;
                        previousItems.TryGetValue(lvs.SetType + ":0:" + lvs.SetName, out libraryItem);

                        if (libraryItem == null)
                        {
                            // Builds a two-level tree by find-or-create: a type item named after
                            // SetType under the root, then a set item named after SetName under
                            // it. Source rows with the same type and name reach the same item, so
                            // their property values merge, and a later row overwrites any key it
                            // repeats.
                            IInformationItem libraryTypeItem = libraryRootItem.GetItem(lvs.SetType, "LibraryValueSetType", false);
                            if (libraryTypeItem == null)
                            {
                                libraryTypeItem = im.AddItem(libraryRootItem, lvs.SetType, "LibraryValueSetType");
                            }

                            if (libraryTypeItem != null)
                            {
                                libraryItem = libraryTypeItem.GetItem(lvs.SetName, "LibraryValueSet", false);
                                if (libraryItem == null)
                                {
                                    libraryItem = im.AddItem(libraryTypeItem, lvs.SetName, "LibraryValueSet");
                                }
                            }
                        }

                        if (libraryItem != null)
                        {
                            // Each source property becomes a value on the set item, with its key
                            // used as the value name.
                            foreach (KeyValuePair<string, Object> pv in lvs.PropertyValues)
                            {
                                libraryItem.SetValue(pv.Key, pv.Value);
                            }
                        }
                    }
                }
            }

            // The reported count is the number of source rows, which can exceed the number of
            // distinct set items when rows share a type and name.
            OBLogger.WriteOBLog("Importing Library Value Sets", "Completed import of Library Value sets - " + valueSets.Count + " sets imported", LogLevel.OB_LOG_INFO);
            return libraryRootItem;
        }

        /// <summary>
        /// Imports the contact addresses from the DS5 database into OnBoard
        /// </summary>
        public void ContactAddresses()
        {
            OBLogger.WriteOBLog("Importing Contact Address Details", "Beginning import of contact addresses", LogLevel.OB_LOG_INFO);

            // Read through Obda, like the other site-level imports.
            List<DS5Address> contactAddresses = DS5Address.ContactAddresses(Obda);

            if (contactAddresses.Count > 0)
            {
                IInformationManager im = InformationManager.GetInstance();
                im.InformationTypeProvider.AddInformationItemType(new Guid("DB31EE74-B9FA-46F4-ADF2-8E43973FEF28"), "SiteLocalisationSettings");
                im.InformationTypeProvider.AddInformationItemType(new Guid("90BDC49E-6F8D-46A1-A875-FFEAA52FBF01"), "Address");

                // Finds or creates SiteSettings, then OrderSettings, then CustomOrderAddresses
                // under the site root.
                IInformationItem contactAddressRootItem = GetOrderCustomAddressRootItem(im);

                foreach (DS5Address ca in contactAddresses)
                {
                    // Each address is converted by AddressItem and appended. No existing-item
                    // check is made here, so running the import twice adds the addresses twice.
                    IInformationItem ii = ca.AddressItem(im);
                    im.AddItem(contactAddressRootItem, ii);
                }
            }

            OBLogger.WriteOBLog("Importing Contact Address Details", "Completed import of contact addresses - " + contactAddresses.Count + " addresses imported", LogLevel.OB_LOG_INFO);
        }

        /// <summary>
        /// Import technician details from DS5, and add them to OnBoard under technicians.
        /// </summary>
        public void TechnicianDetails()
        {
            OBLogger.WriteOBLog("Importing Technician Details", "Beginning import of technician details", LogLevel.OB_LOG_INFO);

            // Technicians come from Obda here, while GetOrders reads them through Da for
            // contact-name matching.
            ObservableCollection<Technician> technicians = Technician.AllTechnicians(Obda);

            IInformationManager im = InformationManager.GetInstance();
            // Unlike ContactAddresses, the types are registered and the root chain is built even
            // when the source has no technicians.
            im.InformationTypeProvider.AddInformationItemType(new Guid("DB31EE74-B9FA-46F4-ADF2-8E43973FEF28"), "SiteLocalisationSettings");
            im.InformationTypeProvider.AddInformationItemType(new Guid("8B786B43-7B42-4E18-8E3D-B0B3716525E6"), "Contact");

            IInformationItem contactRootItem = GetOrderCustomContactRootItem(im);

            foreach (Technician technician in technicians)
            {
                IInformationItem iiTechnician = technician.TechnicianItem(im);
                // Appended without a duplicate check, the same as contact addresses.
                im.AddItem(contactRootItem, iiTechnician);
            }

            OBLogger.WriteOBLog("Importing Technician Details", "Completed import of technician details - " + technicians.Count + " technicians imported", LogLevel.OB_LOG_INFO);
        }

        /// <summary>
        /// Import user details from the DS5 database and save them to Onboard in an encrypted format so they can be selected
        /// in the Medical Device Authentication screen.
        /// </summary>
        public void UserDetails()
        {
            // Sets up the OBAesCrypto key from fixed arguments. This has to happen before any
            // EncryptString call in the loop below.
            OBAesCrypto.AesKeyGenerator("<aes-key>", "<aes-salt>");
            OBLogger.WriteOBLog("Importing Medical Device User Details", "Beginning import of user details", LogLevel.OB_LOG_INFO);

            // Users are read through Da, so the adapter must already be open.
            ObservableCollection<MedicalDeviceUser> medicalDeviceUsers = MedicalDeviceUser.AllMedicalDeviceUsers(Da);

            IInformationManager im = InformationManager.GetInstance();
            // Local copy of the cached root; the lookup finds or creates it under the site
            // settings and returns null if those settings are missing.
            IInformationItem medicalDeviceLoginRootItem = GetMedicalDeviceLoginRootItem(im);
            int imported = 0;

            foreach (MedicalDeviceUser mdu in medicalDeviceUsers)
            {
                try
                {
                    // Every user item gets the same ID, "MedicalDeviceLoginUser". Siblings are
                    // told apart by their values, not by their IDs.
                    IInformationItem item = new InformationItem("MedicalDeviceLoginUser", MedicalDeviceLoginUserItemType);
      
                    // AppName and ProgKey are stored AES-encrypted over their UTF-16 bytes, using
                    // the key set up at the top of the method.
                    item.SetValue("AppName", OBAesCrypto.EncryptString(mdu.AppName, System.Text.Encoding.Unicode));
                    item.SetValue("ProgKey", OBAesCrypto.EncryptString(mdu.ProgKey, System.Text.Encoding.Unicode));
                    // The user name is decrypted from its legacy form and stored as plain text,
                    // which is why the detail log line below can show it.
                    item.SetValue("UserName", LegacyCrypto.DecryptStr(mdu.UserName));
                    // The training password is decrypted from its legacy form and then
                    // re-encrypted with AES, so it can be recovered later. The value name is
                    // spelled "TrainingPasssword", and readers must use that same spelling.
                    item.SetValue("TrainingPasssword", OBAesCrypto.EncryptString(LegacyCrypto.DecryptStr(mdu.OBTP), System.Text.Encoding.Unicode));
                    // The personal password is decrypted and then stored only as a hex MD5 hash,
                    // so it can be compared against but not recovered. The value name is spelled
                    // "PersonalPasssword".
                    item.SetValue("PersonalPasssword", OBHash.CalcMD5HashAsHex(LegacyCrypto.DecryptStr(mdu.PUP)));

                    OBLogger.WriteOBLog("Importing Medical Device User Details", "User: " + item.GetValueAsString("UserName", ""), LogLevel.OB_LOG_DETAIL);
                    im.AddItem(medicalDeviceLoginRootItem, item);

                    imported++;
                }
                catch (Exception ex)
                {
                    // A failure on one user is logged and the loop moves on, so imported counts
                    // only the users that succeeded. The log line shows the raw, still-encrypted
                    // source user name.
                    OBLogger.WriteOBLog("Exception Importing MD User", mdu.UserName + " -- Exception: " + ex, LogLevel.OB_LOG_ERROR);
                }
            }

            OBLogger.WriteOBLog("Importing Medical Device User Details", "Completed import of user details - " + imported + "/" + medicalDeviceUsers.Count + " users imported.", LogLevel.OB_LOG_INFO);
        }

        /// <summary>
        /// Imports patients from the source DS5 files into OnBoard.
        /// </summary>
        /// <param name="companies">
        /// The companies to import patients from.
        /// </param>
        /// <param name="selectedCompanyItem">
        /// The selected company item.
        /// </param>
        /// <returns>
        /// The number imported
        /// </returns>
        public int Patients(List<IInformationItem> companies, IInformationItem selectedCompanyItem)
        {
            OBLogger.WriteOBLog("Importing Patients", "Beginning import of patients", LogLevel.OB_LOG_INFO);
            int totalPatients = 0;
            bool debug = (OBLogger.LogSeverityLevel <= LogLevel.OB_LOG_DEBUG);
            int patientCount = 0;

            if (companies != null)
            {
                // At debug level, a first pass queries each company's patients only to get the
                // total for the progress lines, which costs one extra read per company.
                if (debug)
                {
                    foreach (IInformationItem ii in companies)
                    {
                        ObservableCollection<DS5Patient> patients = DS5Patient.AllPatientsOfCompany(Da, ii.Guid);
                        patientCount += patients.Count;
                    }
                }

                IInformationManager im = InformationManager.GetInstance();
                IInformationItemType patientItemType = ImportTools.PatientItemType(im);

                foreach (IInformationItem companyItem in companies)
                {
                    foreach (DS5Patient patient in DS5Patient.AllPatientsOfCompany(Da, companyItem.Guid))
                    {
                        Guid patientGuid;
                        // A source patient with an empty GUID gets a new random GUID. Such a
                        // patient never matches on a rerun and is imported again each time.
                        if (patient.PatientGUID == Guid.Empty)
                        {
                            patientGuid = Guid.NewGuid();
                        }
                        else
                        {
                            patientGuid = patient.PatientGUID;
                        }

                        if (debug)
                        {
                            OBLogger.WriteOBLog("Importing Patient", totalPatients + "/" + patientCount + "  " + patientGuid + " - " + patient.PatientID, LogLevel.OB_LOG_DEBUG);
                        }

                        string patientItemID = "Import Patient-" + patient.PatientID;
                        // A new patient is created only when no item with this GUID exists yet; an
                        // existing one is logged and skipped.
                        if (im.GetItem(patientGuid, false, true) == null)
                        {
                            IInformationItem newPatient = new InformationItem(patientGuid, patientItemID, patientItemType);

                            // A selected company overrides placement: patients of every company in
                            // the list go under it.
                            if (selectedCompanyItem != null)
                            {
                                selectedCompanyItem.AddItem(newPatient);
                            }
                            else
                            {
                                companyItem.AddItem(newPatient);
                            }

                            IInformationItem metadata = im.AddItem(newPatient, "Metadata", "Metadata");
                            metadata.SetValue("DateCreated", DateTime.Now.Date);
                            metadata.SetValue("DateModified", DateTime.Now.Date);

                            newPatient.SetValue("LastName", patient.LastName);
                            newPatient.SetValue("FirstName", patient.FirstName);
                            // These values have no DS5 source and are set to empty strings.
                            newPatient.SetValue("Nationality", string.Empty);
                            newPatient.SetValue("Religion", string.Empty);
                            newPatient.SetValue("NearestRelative", string.Empty);
                            newPatient.SetValue("Language", string.Empty);
                            newPatient.SetValue("Remarks", patient.Notes);
                            if (!string.IsNullOrEmpty(patient.Notes))
                            {
                                newPatient.SetValue("HasRemarks", true);
                            }

                            newPatient.SetValue("Gender", patient.GenderString);
                            newPatient.SetValue("DOB", patient.DateOfBirthFiltered);
                            newPatient.SetValue("InsuranceNumber", patient.InsuranceNumber);

                            // The notes text is kept both as Remarks and inside a note item, which
                            // also carries any photos as attachments.
                            if (!string.IsNullOrEmpty(patient.Notes) || (patient.Photos != null && patient.Photos.Count > 0))
                            {
                                CreateNoteForItem(newPatient, patient.Notes, patient.Photos);
                            }

                            // Adds the address child only after the patient item is in the tree.
                            // PatientAddress does nothing when the source patient has no address.
                            PatientAddress(im, newPatient, patient);
                        }
                        else
                        {
                            OBLogger.WriteOBLog("Patient not imported", "Patient already exists in target: " + patientGuid + " - " + patient.PatientID + " - " + patient.LastName + ", " + patient.FirstName, LogLevel.OB_LOG_INFO);
                        }

                        // Counts every source patient processed, skipped ones included. This count
                        // is the method's return value.
                        totalPatients++;
                    }
                }
            }

            OBLogger.WriteOBLog("Importing patients", "Completed import of patients - " + totalPatients + " imported", LogLevel.OB_LOG_INFO);
            return totalPatients;
        }

        /// <summary>
        /// Gets the medical device login root item's type.
        /// </summary>
        public InformationItemType MedicalDeviceLoginRootItemType
        {
            get
            {
                // Created once with a fixed GUID and cached. It is not added to the type provider
                // here.
                if (medicalDeviceLoginRootItemType == null)
                {
                    Guid medicalDeviceLoginRootType = Guid.Parse("5C7181FA-3465-44A2-92F6-F0914EE22933");
                    medicalDeviceLoginRootItemType = new InformationItemType(medicalDeviceLoginRootType, "MedicalDeviceLoginRootItemType");
                }

                return medicalDeviceLoginRootItemType;
            }
        }

        /// <summary>
        /// Gets the new medical device login item type.
        /// </summary>
        public InformationItemType MedicalDeviceLoginUserItemType
        {
            get
            {
                // Same lazy pattern as the root type, with its own fixed GUID.
                if (medicalDeviceLoginUserItemType == null)
                {
                    Guid medicalDeviceLoginUserType = Guid.Parse("8DDA1D44-00B1-483E-B2FD-E50BC2F3228E");
                    medicalDeviceLoginUserItemType = new InformationItemType(medicalDeviceLoginUserType, "MedicalDeviceLoginUserItemType");
                }

                return medicalDeviceLoginUserItemType;
            }
        }

        /// <summary>
        /// Prompts the user for a password using a dialog box.
        /// </summary>
        /// <returns>
        /// The string typed by the user.
        /// </returns>
        public static string CePasswordDialog()
        {
            string sqlCePassword = string.Empty;

            CEPassword passwordDialog = new CEPassword();
            passwordDialog.PassWord = string.Empty;
            // ShowDialog returns a nullable bool. Only an explicit true takes the typed password;
            // cancel or null returns an empty string. NewDataAdapterSqlServerCompact rejects only
            // a null password, so an empty string still builds an adapter.
            bool? result = passwordDialog.ShowDialog();

            if (result.GetValueOrDefault() == true)
            {
                sqlCePassword = passwordDialog.PassWord;
            }

            return sqlCePassword;
        }

        /// <summary>
        /// Determine if this file is a SqlServerCE file.
        /// </summary>
        /// <param name="dataBase">
        /// The dataBase.
        /// </param>
        /// <returns>
        /// True if the file is SqlServerCE
        /// </returns>
        public static bool IsSqlServerCeFile(string dataBase)
        {
            bool ceFile = false;

            // Examines only the second ';' part. "C:\Data;jobs.sdf" gives true and "SRV;Jobs"
            // gives false. A string without a second part gives an empty name and so false.
            string databaseName = DatabaseName(dataBase);
            if (!string.IsNullOrEmpty(databaseName))
            {
                if (StrEq(Path.GetExtension(databaseName), ".sdf"))
                {
                    ceFile = true;
                }
            }

            return ceFile;
        }

        /// <summary>
        /// Gets the medical device login root item.
        /// </summary>
        /// <param name="informationManager">the information manager.</param>
        /// <returns>
        /// The information item.
        /// </returns>
        public IInformationItem GetMedicalDeviceLoginRootItem(IInformationManager informationManager)
        {
            // Returns the cached item once it is set, so the informationManager argument matters
            // only on the first successful call.
            if (medicalDeviceLoginRootItem == null)
            {
                if (informationManager != null)
                {
                    if (informationManager.SiteRootItem != null)
                    {
                        // Each path segment names a type and then an ID. This is the same pair
                        // used to create the login item below.
                        IInformationItem siteSettingsItem = informationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings", false);

                        // If SiteSettings is missing, it is not created here, unlike in the
                        // order-settings helpers. The method returns null and nothing is cached.
                        if (siteSettingsItem != null)
                        {
                            medicalDeviceLoginRootItem = siteSettingsItem.GetItemByPath("MedicalDeviceLoginRootItemType:MedicalDeviceLogin", false);
                            if (medicalDeviceLoginRootItem == null)
                            {
                                medicalDeviceLoginRootItem = new InformationItem("MedicalDeviceLogin", MedicalDeviceLoginRootItemType);
                                siteSettingsItem.AddItem(medicalDeviceLoginRootItem);
                            }
                        }
                    }
                }
            }

            return medicalDeviceLoginRootItem;
        }

        /// <summary>
        /// Convert from legacy names to new ones. For example, if the old one is TFSocket, the new one is TF.
        /// </summary>
        /// <param name="oldJobType">The legacy job type.</param>
        /// <returns>TypeType is converted to the OnBoard equivalent.</returns>
        protected static string ConvertJobType(string oldJobType)
        {
            string jobType = oldJobType;

            // The comparisons ignore case, so "tfsocket" gives "TF". Any other value, null
            // included, is returned unchanged.
            if (string.Compare("TFSocket", oldJobType, StringComparison.OrdinalIgnoreCase) == 0)
            {
                jobType = "TF";
            }
            else if (string.Compare("TTSocket", oldJobType, StringComparison.OrdinalIgnoreCase) == 0)
            {
                jobType = "TT";
            }
            else if (string.Compare("EasySelect", oldJobType, StringComparison.OrdinalIgnoreCase) == 0)
            {
                jobType = "ES";
            }

            return jobType;
        }

        /// <summary>
        /// Return a data adapter for the connection.
        /// </summary>
        /// <returns>
        /// A Data Adapter.
        /// </returns>
        protected DS5DataAdapter NewDataAdapter(string pwd, bool isCe)
        {
            // Da is built only once; later calls return the existing adapter whatever pwd and isCe
            // they pass.
            if (Da == null)
            {
                if (isCe)
                {
                    // For Compact, the server part is used as a folder. For example,
                    // "C:\Data;jobs.sdf" gives "C:\Data\jobs.sdf". A missing file throws
                    // FileNotFoundException instead of leaving Da null.
                    string serverPath = Path.Combine(ServerName(), DatabaseName(DataBase));
                    if (File.Exists(serverPath))
                    {
                        Da = NewDataAdapterSqlServerCompact(pwd);
                    }
                    else
                    {
                        throw new FileNotFoundException("Couldn't find SQL Server Compact file.", serverPath);
                    }
                }
                else
                {
                    // For SQL Server, the result can be null when DataBase is empty, and in that
                    // case Da stays null.
                    Da = NewDataAdapterSqlServer();
                }
            }

            return Da;
        }

        private static string DatabaseName(string dataBase)
        {
            // Empty entries are dropped before indexing, so ";;Srv;Db" still gives "Db". Parts
            // after the second are ignored, and fewer than two parts gives an empty string.
            char[] splitter = new char[] { ';' };
            string[] parts = dataBase.Split(splitter, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length > 1)
            {
                return parts[1];
            }

            return string.Empty;
        }

        private void CompanyAddress(IInformationManager im, IInformationItem companyItem, DS5Company company)
        {
            IInformationItemType iiAddressType = ImportTools.AddressItemType(im);
            DS5Address companyAddress = company.CompanyAddress;

            if (companyAddress != null && iiAddressType != null)
            {
                // The address child is named "CompanyAddress". Its country comes from the company
                // record, not the address, and the email is also copied onto the company item
                // itself.
                IInformationItem addressItem = im.AddItem(companyItem, "CompanyAddress", iiAddressType);
                addressItem.SetValue("ContactName", string.Empty);
                addressItem.SetValue("City", companyAddress.City);
                addressItem.SetValue("AddressLine1", companyAddress.AddressLine);
                addressItem.SetValue("AddressLine2", string.Empty);
                addressItem.SetValue("StateCounty", companyAddress.StateCounty);
                addressItem.SetValue("PostcodeZIP", companyAddress.PostCode);
                addressItem.SetValue("CountryID", company.CountryID);
                addressItem.SetValue("PhoneBusiness", companyAddress.Phone);
                addressItem.SetValue("PhoneFax", companyAddress.Fax);
                addressItem.SetValue("PhoneMobile", companyAddress.Mobile);
                addressItem.SetValue("Email", companyAddress.Email);

                companyItem.SetValue("Email", companyAddress.Email);
            }
        }

        private DataBlobProxy CreateDataBlobProxy(IInformationItem jobItem, IInformationManager informationManager)
        {
            // The information manager and the related job item are assigned before Initialise is
            // called on the proxy.
            DataBlobProxy dataBlobProxy = new DataBlobProxy();
            dataBlobProxy.InformationManager = informationManager;
            dataBlobProxy.RelatedInformationItem = jobItem;
            dataBlobProxy.Initialise();

            return dataBlobProxy;
        }

        private IInformationItem CreateNewDevice(IInformationManager im, IInformationItem patientItem, DS5Job job)
        {
            IInformationItemType iiDeviceType = ImportTools.DeviceItemType(im);

            // The device shares its ID with the job, the customer's job reference. The device type
            // is "DS5_" plus the raw job type, for example "DS5_TFSocket".
            string deviceItemID = job.CustomersJobRef;

            IInformationItem newDevice = new InformationItem(Guid.NewGuid(), deviceItemID, iiDeviceType);
            newDevice.SetValue("DeviceType", "DS5_" + job.JobType);

            patientItem.AddItem(newDevice);

            // Job notes and photos are attached to the device item, not to the job item.
            if (!string.IsNullOrEmpty(job.Notes) || (job.Photos != null && job.Photos.Count > 0))
            {
                CreateNoteForItem(newDevice, job.Notes, job.Photos);
            }

            return newDevice;
        }

        private IInformationItem CreateNewJob(IInformationManager im, IInformationItem deviceItem, DS5Job job)
        {
            // Order of steps: the job item is created with its reflected values, the proxy is
            // bound to it, and level-two Deliverables is seeded from LegacyDeliverables. Job
            // details, legacy orders with their data rows, new-style orders and owners follow. The
            // proxy is flushed with UpdateInformationManager only after all of these have written
            // to it.
            IInformationItem jobItem = GetJobIndexDetails(im, deviceItem, job);
            DataBlobProxy dataBlobProxy = CreateDataBlobProxy(jobItem, im);

            // LegacyDeliverables is set by GetJobIndexDetails, and it is 0 when the job's
            // Deliverables value was not an int.
            int deliverables = jobItem.GetValueAsInt("LegacyDeliverables", 0);
            dataBlobProxy.SetParentValue(ParentDataLevel.LevelTwo, "Deliverables", deliverables);

            GetJobDetails(job, dataBlobProxy);

            GetOrdersLegacy(job, jobItem, dataBlobProxy, im);
            GetOrders(job, jobItem, im);

            GetDataBlobOwner(job, dataBlobProxy);

            dataBlobProxy.UpdateInformationManager(true);

            // Device metadata takes the job's dates because the device was created for this job
            // alone.
            IInformationItem deviceMetadata = im.AddItem(deviceItem, "Metadata", "Metadata");
            deviceMetadata.SetValue("DateCreated", job.DateCreated);
            deviceMetadata.SetValue("DateModified", job.DateSaved);

            IInformationItem jobMetadata = im.AddItem(jobItem, "Metadata", "Metadata");
            jobMetadata.SetValue("DateCreated", job.DateCreated);
            jobMetadata.SetValue("DateModified", job.DateSaved);

            return jobItem;
        }

        private void CreateNoteForItem(IInformationItem item, string notes, ObservableCollection<Photo> photos)
        {
            // Does nothing for a null item, or when there is neither text nor at least one photo.
            // Callers make the same check before calling.
            if (item != null && (!string.IsNullOrEmpty(notes) || (photos != null && photos.Count > 0)))
            {
                IInformationManager im = InformationManager.GetInstance();

                // Builds a note named "ImportedDS5Note" with a Content child and a Metadata child.
                // Attachments go under Content.
                IInformationItem note = im.AddItem(item, "ImportedDS5Note", "Note");
                
                IInformationItem noteContent = im.AddItem(note, "Content", "NoteContent");
                
                if (!string.IsNullOrEmpty(notes))
                {
                    noteContent.SetValue("NoteText", notes);
                }

                im.AddItem(note, "Metadata", "Metadata");
                if (photos != null && photos.Count > 0)
                {
                    foreach (Photo photo in photos)
                    {
                        // Every photo becomes a new child with the same ID,
                        // "ImportedDS5Attachment".
                        IInformationItem attachmentItem = im.AddItem(noteContent, "ImportedDS5Attachment", "Attachment");

                        attachmentItem.SetValue("CompressedForStorage", false);
                        attachmentItem.SetValue("Content", photo.Image);
                        attachmentItem.SetValue("Label", TrimString(photo.Name));

                        // The file name and extension come from the photo name. If FileInfo
                        // throws, the file name stays null and the type stays ".jpg". A name with
                        // no extension also gets ".jpg". For example, "knee.png" gives "knee.png"
                        // and ".png", while "scan" gives "scan" and ".jpg".
                        string filename = null;
                        string extension = ".jpg";
                        try
                        {
                            FileInfo fi = new FileInfo(TrimString(photo.Name));
                            filename = fi.Name;
                            extension = fi.Extension;
                        }
                        catch (Exception ex)
                        {
                            OBLogger.WriteOBLog("Error extracting imported attachment filename", "Item: " + note + " Error: " + ex.Message, LogLevel.OB_LOG_ERROR);
                        }

                        attachmentItem.SetValue("Filename", filename);

                        if (string.IsNullOrEmpty(extension))
                        {
                            extension = ".jpg";
                        }

                        attachmentItem.SetValue("Filetype", extension);
                    }
                }

                // Signing happens last, once the text and all attachments are in the Content item.
                // The current authoriser's user signs it.
                ISignableSet ss = note.CreateAndAddSignableSet("NoteContent");
                ss.AddItem(noteContent);

                ss.Sign(im.Authoriser.User);
            }
        }

        private void GetDataBlobOwner(DS5Job job, DataBlobProxy dataBlobProxy)
        {
            // Adds one owner entry to the proxy for each version-detail row of the job's source
            // JobID.
            foreach (VersionDetails ownerDetail in VersionDetails.GetVersionDetails(Da, job.JobID))
            {
                dataBlobProxy.AddOwner(ownerDetail.OwnerName, ownerDetail.OwnerVersion, ownerDetail.OwnerGUID);
            }
        }

        private void GetJobDetails(DS5Job job, DataBlobProxy dataBlobProxy)
        {
            List<JobDetails> details = job.Details;
            if (details != null)
            {
                foreach (JobDetails detail in details)
                {
                    // A PackageID of zero or more ties the value to a package. The package is read
                    // through Da and matched in the proxy by group, name, version label and time.
                    // A negative ID writes the value with no package.
                    if (detail.PackageID >= 0)
                    {
                        Package package = Package.GetPackageInfo(Da, detail.PackageID);
                        IPackage dataBlobPackage = dataBlobProxy.GetPackage(package.PackageGroupName, package.PackageName, package.VersionLabel, package.Time);
                        // A "deliverables" detail is converted with ConvertToDeliverablesType and
                        // stored as its string form. All other values are stored as read. Every
                        // value uses the Data category and the "noeditor" editor.
                        if (StrEq(detail.PropertyName, "deliverables"))
                        {
                            dataBlobProxy.SetJobValue(detail.PropertyName, ImportTools.ConvertToDeliverablesType(detail.MyValue).ToString(), Category.Data, "noeditor", dataBlobPackage);
                        }
                        else
                        {
                            dataBlobProxy.SetJobValue(detail.PropertyName, detail.MyValue, Category.Data, "noeditor", dataBlobPackage);
                        }
                    }
                    else
                    {
                        if (StrEq(detail.PropertyName, "deliverables"))
                        {
                            dataBlobProxy.SetJobValue(detail.PropertyName, ImportTools.ConvertToDeliverablesType(detail.MyValue).ToString(), Category.Data, "noeditor");
                        }
                        else
                        {
                            dataBlobProxy.SetJobValue(detail.PropertyName, detail.MyValue, Category.Data, "noeditor");
                        }
                    }
                }
            }
        }

        private IInformationItem GetJobIndexDetails(IInformationManager im, IInformationItem deviceItem, DS5Job job)
        {
            IInformationItemType iiJobType = ImportTools.JobItemType(im);

            // The job item keeps the source job GUID, so JobsFromCompany skips it on a rerun. Its
            // ID is the customer's job reference.
            IInformationItem jobItem = new InformationItem(job.JobGUID, job.CustomersJobRef, iiJobType);
            deviceItem.AddItem(jobItem);

            // Copies every property that ListProperties returns for the job, by name, except
            // Details and Obda. DateSaved is renamed to InitialCreationDate and Notes to Remarks.
            foreach (PropertyInfo pi in ImportTools.ListProperties(job))
            {
                if (!ProperyIsExcluded(pi))
                {
                    if (StrEq("DateSaved", pi.Name))
                    {
                        jobItem.SetValue("InitialCreationDate", ImportTools.GetPropertyValue(job, pi.Name));
                    }
                    else if (StrEq("Notes", pi.Name))
                    {
                        jobItem.SetValue("Remarks", ImportTools.GetPropertyValue(job, pi.Name));
                    }
                    else if (StrEq("Deliverables", pi.Name))
                    {
                        object deliverables = ImportTools.GetPropertyValue(job, pi.Name);
                        // Only a boxed int passes this test; the enum cast and the int cast give
                        // back the same number. Anything else, null included, stores 0. Both
                        // values receive the same number, and CreateNewJob reads
                        // LegacyDeliverables.
                        if (deliverables is int)
                        {
                            jobItem.SetValue("LegacyDeliverables", (int)(DeliverablesType)deliverables);
                            jobItem.SetValue("Deliverables", (int)(DeliverablesType)deliverables);
                        }
                        else
                        {
                            jobItem.SetValue("LegacyDeliverables", 0);
                            jobItem.SetValue("Deliverables", 0);
                        }
                    }
                    else
                    {
                        jobItem.SetValue(pi.Name, ImportTools.GetPropertyValue(job, pi.Name));
                    }
                }
            }

            return jobItem;
        }

        private IInformationItem GetLibraryValueSetsRootItem(IInformationManager informationManager)
        {
            IInformationItem libraryRootItemType = null;
            // Returns null when there is no site root, and LibraryValueSets then skips every set.
            if (informationManager.SiteRootItem != null)
            {
                libraryRootItemType = informationManager.SiteRootItem.GetItem("LibraryValueSetTypes", "LibraryValueSetTypes", false);
                if (libraryRootItemType == null)
                {
                    libraryRootItemType = informationManager.AddItem(informationManager.SiteRootItem, "LibraryValueSetTypes", "LibraryValueSetTypes");
                }
            }

            return libraryRootItemType;
        }

        private IInformationItem GetOrderCustomAddressRootItem(IInformationManager informationManager)
        {
            IInformationItem addressRootItem = null;
            IInformationItem siteRootItem = informationManager.SiteRootItem;
            if (siteRootItem != null)
            {
                // Find-or-create chain: SiteSettings, then OrderSettings, then
                // CustomOrderAddresses, each of type SiteLocalisationSettings. It returns null
                // only when there is no site root.
                IInformationItem siteSettingRootItem = siteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings", false);
                if (siteSettingRootItem == null)
                {
                    siteSettingRootItem = informationManager.AddItem(siteRootItem, "SiteSettings", "SiteLocalisationSettings");
                }

                IInformationItem orderSettingRootItem = siteSettingRootItem.GetItem("OrderSettings", "SiteLocalisationSettings", false);
                if (orderSettingRootItem == null)
                {
                    orderSettingRootItem = informationManager.AddItem(siteSettingRootItem, "OrderSettings", "SiteLocalisationSettings");
                }

                addressRootItem = orderSettingRootItem.GetItem("CustomOrderAddresses", "SiteLocalisationSettings", false);
                if (addressRootItem == null)
                {
                    addressRootItem = informationManager.AddItem(orderSettingRootItem, "CustomOrderAddresses", "SiteLocalisationSettings");
                }
            }

            return addressRootItem;
        }

        private IInformationItem GetOrderCustomContactRootItem(IInformationManager informationManager)
        {
            IInformationItem contactRootItem = null;
            IInformationItem siteRootItem = informationManager.SiteRootItem;

            if (siteRootItem != null)
            {
                // Same chain as the address root, ending at CustomOrderContacts instead.
                IInformationItem siteSettingRootItem = siteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings", false);
                if (siteSettingRootItem == null)
                {
                    siteSettingRootItem = informationManager.AddItem(siteRootItem, "SiteSettings", "SiteLocalisationSettings");
                }

                IInformationItem orderSettingRootItem = siteSettingRootItem.GetItem("OrderSettings", "SiteLocalisationSettings", false);
                if (orderSettingRootItem == null)
                {
                    orderSettingRootItem = informationManager.AddItem(siteSettingRootItem, "OrderSettings", "SiteLocalisationSettings");
                }

                contactRootItem = orderSettingRootItem.GetItem("CustomOrderContacts", "SiteLocalisationSettings", false);

                if (contactRootItem == null)
                {
                    contactRootItem = informationManager.AddItem(orderSettingRootItem, "CustomOrderContacts", "SiteLocalisationSettings");
                }
            }

            return contactRootItem;
        }

        private void GetOrderData(int jobId, int orderId, DataBlobProxy dataBlobProxy)
        {
            // Like GetJobDetails, but values are written per order: rows with a package ID of zero
            // or more are tied to the matching proxy package, and the others are written without
            // one.
            foreach (OrderData orderData in OrderData.GetOrderData(Da, jobId, orderId))
            {
                if (orderData.PackageID >= 0)
                {
                    Package package = Package.GetPackageInfo(Da, orderData.PackageID);
                    IPackage dataBlobPackage = dataBlobProxy.GetPackage(package.PackageGroupName, package.PackageName, package.VersionLabel, package.Time);
                    dataBlobProxy.SetOrderValue(orderData.PropertyName, orderId, orderData.MyValue, dataBlobPackage);
                }
                else
                {
                    dataBlobProxy.SetOrderValue(orderData.PropertyName, orderId, orderData.MyValue);
                }
            }
        }

        private void GetOrders(DS5Job job, IInformationItem jobItem, IInformationManager informationManager)
        {
            // Technicians are read once per call, which means once per job, and are matched to
            // orders by ID below.
            ObservableCollection<Technician> technicians = Technician.AllTechnicians(Da);
            List<Orders> listOrders = Orders.GetOrders(Da, job.JobID);
            IInformationItemType orderType = OrderItemType(informationManager);

            foreach (Orders order in listOrders)
            {
                // The order item ID is OrderID in invariant culture, for example 42 gives "42".
                // GetOrdersLegacy has already added an item with the same ID but a different type
                // under this job.
                IInformationItem orderItem = new InformationItem(order.OrderID.ToString(CultureInfo.InvariantCulture), orderType);

                jobItem.AddItem(orderItem);

                orderItem.SetValue("DateSent", order.DateSent);
                orderItem.SetValue("ShippingDate", order.DateRequired);
                orderItem.SetValue("OrderCreationDate", order.OrderCreatedDate);
                orderItem.SetValue("OrderNote", order.OrderNote);
                // Stored as the inverse of the source flag: a part delivery gives false.
                orderItem.SetValue("CompleteDelivery", !order.PartDelivery);
                orderItem.SetValue("JobName", jobItem.ID);
                orderItem.SetValue("Reference", order.CustomerOrderRef);
                orderItem.SetValue("ManufactureDate", order.ToolPathDate);

                // For example, 1 January 1800, or exactly midnight of 1 January 1850, becomes
                // DateTime.MinValue, while 2 January 1850 is kept.
                if (order.DateClosed <= legacyMinDate)
                {
                    orderItem.SetValue("DateClosed", DateTime.MinValue);
                }
                else
                {
                    orderItem.SetValue("DateClosed", order.DateClosed);
                }

                if (order.DateToBeDispached <= legacyMinDate)
                {
                    orderItem.SetValue("PromisedDate", DateTime.MinValue);
                }
                else
                {
                    orderItem.SetValue("PromisedDate", order.DateToBeDispached);
                }

                // DeviceID is set only when the job's parent item has the type name "Device",
                // which holds for jobs built by CreateNewJob.
                if (jobItem.Parent != null)
                {
                    if (jobItem.Parent.ItemType.Name == "Device")
                    {
                        orderItem.SetValue("DeviceID", jobItem.Parent.ID);
                    }
                }

                // When no technician has the order's TechnicianID, the contact-name values are
                // left unset.
                Technician technician = technicians.FirstOrDefault(x => x.TechnicianID == order.TechnicianID);
                if (technician != null)
                {
                    orderItem.SetValue("ContactPersonFirstName", technician.FirstName);
                    orderItem.SetValue("ContactPersonLastName", technician.LastName);
                }

                // The address is looked up through Da for each order. When none is found, no
                // address values are written.
                DS5Address address = DS5Address.FindAddress(Da, order.AddressID);
                if (address != null)
                {
                    orderItem.SetValue("AddressLine1", address.AddressLine);
                    orderItem.SetValue("City", address.City);
                    orderItem.SetValue("PostcodeZIP", address.PostCode);
                    orderItem.SetValue("Country", address.Country);
                    orderItem.SetValue("EmailAddress", address.Email);
                    orderItem.SetValue("PhoneBusiness", address.Phone);
                    orderItem.SetValue("PhoneMobile", address.Mobile);
                    orderItem.SetValue("PhoneFax", address.Fax);
                }
            }
        }

        private void GetOrdersLegacy(DS5Job job, IInformationItem jobItem, DataBlobProxy dataBlobProxy, IInformationManager informationManager)
        {
            List<Orders> listOrders = Orders.GetOrders(Da, job.JobID);
            // Legacy orders use the "LegacyOrderDefinition" type, which is registered with a fixed
            // GUID if the provider lacks it.
            IInformationItemType orderType = LegacyOrderItemType(informationManager);

            foreach (Orders order in listOrders)
            {
                IInformationItem orderItem = new InformationItem(order.OrderID.ToString(CultureInfo.InvariantCulture), orderType);

                jobItem.AddItem(orderItem);

                orderItem.SetValue("OrderDateRequired", order.DateRequired);
                orderItem.SetValue("OrderDataSent", order.DateSent);
                orderItem.SetValue("OrderCustomerOrderRef", order.CustomerOrderRef);
                orderItem.SetValue("OrderCreatedDate", order.OrderCreatedDate);
                orderItem.SetValue("OrderPartDelivery", order.PartDelivery);
                orderItem.SetValue("OrderCustomerLanguage", order.CustomerLanguage);
                orderItem.SetValue("OrderOrderGuid", order.OrderGUID);
                orderItem.SetValue("OrderID", order.OrderID);

                // Pushes this order's data rows into the shared proxy, which CreateNewJob later
                // flushes.
                GetOrderData(job.JobID, order.OrderID, dataBlobProxy);
            }
        }

        private bool IsLocalServer(string serverName)
        {
            bool isLocalServer = false;
            // The caller passes the name in upper case. Matching is by substring, so a server name
            // that contains the machine name, such as "MYPC2" on machine "MYPC", also counts as
            // local.
            if (serverName.Contains("(LOCAL)"))
            {
                isLocalServer = true;
            }
            else
            {
                string machineName = Environment.MachineName.ToUpper();
                if (serverName.Contains(machineName))
                {
                    isLocalServer = true;
                }
            }

            // AllowServer accepts any server name regardless of the checks above.
            if (AllowServer)
            {
                isLocalServer = true;
            }

            return isLocalServer;
        }

        private IInformationItemType LegacyOrderItemType(IInformationManager informationManager)
        {
            IInformationItemType orderType = informationManager.InformationTypeProvider.GetInformationItemType("LegacyOrderDefinition");
            if (orderType == null)
            {
                orderType = new InformationItemType(Guid.Parse("BF5804EE-2798-49E8-9DA8-348B3111E189"), "LegacyOrderDefinition");
                informationManager.InformationTypeProvider.AddInformationItemType(orderType);
            }

            return orderType;
        }

        private DS5DataAdapter NewDataAdapterSqlServer()
        {
            DS5DataAdapter dataAdapter = null;

            // An empty DataBase returns null.
            if (!string.IsNullOrEmpty(DataBase))
            {
                dataAdapter = new DS5DataAdapter();
                string serverName = ServerName();
                string databaseName = DatabaseName(DataBase);

                // For a server that is not accepted, the adapter is still created and returned,
                // but it is never initialised.
                if (IsLocalServer(serverName.ToUpper()))
                {
                    dataAdapter.InitObDataAdapter(serverName, databaseName, "OBDSUser", "<db-password>"); // old users
                    // A test open with the fixed login decides the choice. If it fails, the
                    // connection is cleared and the adapter is set up again with empty user and
                    // password.
                    if (!OpenConnection(dataAdapter))
                    {
                        dataAdapter.Connection = null;
                        dataAdapter.InitObDataAdapter(serverName, databaseName, string.Empty, string.Empty); // new users
                    }
                }
            }

            return dataAdapter;
        }

        private DS5DataAdapter NewDataAdapterSqlServerCompact(string pwd)
        {
            DS5DataAdapter dataAdapter = null;

            // Only a null password blocks the adapter; an empty password from a cancelled dialog
            // still builds one.
            if (!string.IsNullOrEmpty(DataBase) && pwd != null)
            {
                dataAdapter = new DS5DataAdapter();
                dataAdapter.InitObDataAdapterCe(ServerName(), DatabaseName(DataBase), pwd);
            }

            return dataAdapter;
        }

        private bool OpenConnection(DS5DataAdapter dataAdapter)
        {
            bool openConnection = false;
            // Any exception is logged at trace level and reported as false, so
            // NewDataAdapterSqlServer falls back to its second set of credentials.
            try
            {
                openConnection = dataAdapter.Open();
            }
            catch (Exception e)
            {
                OBLogger.WriteOBLog("DS5 Import", e.Message, LogLevel.OB_LOG_TRACE);
            }

            return openConnection;
        }

        private IInformationItemType OrderItemType(IInformationManager informationManager)
        {
            // Gets the "Order" type, or registers it with a fixed GUID when the provider has none.
            IInformationItemType orderType = informationManager.InformationTypeProvider.GetInformationItemType("Order");
            if (orderType == null)
            {
                orderType = new InformationItemType(Guid.Parse("5BC77AA0-8EA5-4C0C-9DB2-99293EF851D1"), "Order");
                informationManager.InformationTypeProvider.AddInformationItemType(orderType);
            }

            return orderType;
        }

        private void PatientAddress(IInformationManager im, IInformationItem patientItem, DS5Patient patient)
        {
            IInformationItemType iiAddressType = ImportTools.AddressItemType(im);
            DS5Address patientAddress = patient.PatientAddress;

            if (patientAddress != null && iiAddressType != null)
            {
                // Unlike CompanyAddress, this takes the country from the address, stores the phone
                // as PhonePrivate, and puts the email only on the patient item.
                IInformationItem addressItem = im.AddItem(patientItem, "PatientAddress", iiAddressType);

                addressItem.SetValue("ContactName", string.Empty);
                addressItem.SetValue("City", patientAddress.City);
                addressItem.SetValue("AddressLine1", patientAddress.AddressLine);
                addressItem.SetValue("AddressLine2", string.Empty);
                addressItem.SetValue("StateCounty", patientAddress.StateCounty);
                addressItem.SetValue("PostcodeZIP", patientAddress.PostCode);
                addressItem.SetValue("Country", patientAddress.Country);
                addressItem.SetValue("PhonePrivate", patientAddress.Phone);
                addressItem.SetValue("PhoneFax", patientAddress.Fax);
                addressItem.SetValue("PhoneMobile", patientAddress.Mobile);
                patientItem.SetValue("Email", patientAddress.Email);
            }
        }

        private bool ProperyIsExcluded(PropertyInfo pi)
        {
            // Details is excluded because GetJobDetails writes it separately through the proxy.
            if (StrEq(pi.Name, "Details"))
            {
                return true;
            }

            // Obda is excluded so that it is never written as a job value.
            if (StrEq(pi.Name, "Obda"))
            {
                return true;
            }

            return false;
        }

        private string ServerName()
        {
            // Returns the first non-empty ';' part, for example "SRV\SQL" from "SRV\SQL;Jobs". A
            // null DataBase throws, and so does a string with no non-empty part.
            char[] splitter = new char[] { ';' };
            string[] parts = DataBase.Split(splitter, StringSplitOptions.RemoveEmptyEntries);

            return parts[0];
        }
    }
}
