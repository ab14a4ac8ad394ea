/*
 * Imports companies, patients, jobs and then user, technician, contact and library settings from
 * an external database into an existing information item tree, raising progress and save events as
 * it goes. Start builds a "server;database" string, lets ImportSourceDS5 decide how to initialise
 * the source, and hands it to ProcessImport. ProcessImport runs the stages in a fixed nested
 * order: patients run only after companies, and jobs only after patients. Each stage ends with a
 * "save" event followed by AcceptChanges on the affected item. Cancellation is polled through
 * CancellationPending between stages and before each company's jobs, and the only result returned
 * is the list of imported jobs.
 */
using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELTAZA.ELNOREN.Data
{
    public class ImportFromDmjobs
    {
        /// <summary>
        /// Raised either with a message and progress percentage (stage names, per-company job
        /// progress, "finished") or with an action and data ("save" with the item about to be
        /// accepted, "saveSettings" with null).
        /// </summary>
        public event EventHandler<ImportFromDmJobsEventArgs> ImportEvent;
        /// <summary>
        /// All three stages start enabled, so a default instance imports everything once
        /// CompaniesItem is set.
        /// </summary>
        public ImportFromDmjobs()
        {
            Companies = true;
            Patients = true;
            Jobs = true;
        }
        public ImportFromDmjobs(IInformationItem companiesItem) : this()
        {
            CompaniesItem = companiesItem;
        }

        /// <summary>
        /// These flags nest: Patients has effect only when Companies is also true in the same run,
        /// and Jobs only when both are true.
        /// </summary>
        public bool Companies { get; set; }
        public bool Patients { get; set; }
        public bool Jobs { get; set; }
        
        /// <summary>
        /// Root item that companies are imported under and later searched for "Company" items. When
        /// null, the company, patient and job stages are skipped, but the settings stage still
        /// runs.
        /// </summary>
        public IInformationItem CompaniesItem { get; set; }

        public bool AllowServer { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseServer { get; set; }

        /// <summary>
        /// Guid.Empty means no company is selected. Any other value is resolved through
        /// InformationManager and passed to the Companies and Patients calls.
        /// </summary>
        public Guid SelectedCompanyGuid { get; set; }

        /// <summary>
        /// Only read between steps, so setting it lets a stage already running finish before the
        /// import stops.
        /// </summary>
        public bool CancellationPending { get; set; }

        public static bool IsSqlServerCeFile(string database)
        {
            return ImportSourceDS5.IsSqlServerCeFile(database);
        }

        public static string CePasswordDialog()
        {
            return ImportSourceDS5.CePasswordDialog();
        }

        /// <summary>
        /// The password is used only when the combined string is recognised as a CE file; otherwise
        /// Init gets an empty string and false. Both branches build the same ImportSourceDS5; only
        /// the Init arguments differ. For example, server "srv" and database "db" give "srv;db".
        /// </summary>
        public List<IInformationItem> Start(string pwd)
        {
            //Check to see if the import is a SQLSERVERCE 3.5 file. If so, use any passed string as a password and 
            //process as SQLSERVERCE 3.5
            string s = DatabaseServer + ";" + DatabaseName;
            IImportSourceDS import;
            if (ImportSourceDS5.IsSqlServerCeFile(s))
            {
                import = new ImportSourceDS5(s, AllowServer);
                import.Init(pwd,true);
            }
            //...otherwise assume SQLSERVER and process accordingly
            else
            {
                import = new ImportSourceDS5(s, AllowServer);
                import.Init("", false);
            }
            return ProcessImport(import);
        }
        private List<IInformationItem> ProcessImport(IImportSourceDS import)
        {
            //Create the InformationItemTypes in case they don't already exist
            InitialiseInformationItemTypes();
            // Stays empty whenever the jobs stage is skipped, cancelled or throws.
            var importedJobs=new List<IInformationItem>();    //Jobs get imported after the companies have already been saved.
            if (import != null)
            {
                // If the connection does not open, nothing is imported, no "finished" event is
                // raised, CloseDbConnection is not called, and an empty list is returned.
                if (!CancellationPending && import.OpenDbConnection())
                {
                    if (CompaniesItem != null)
                    {
                        if (!CancellationPending)
                        {
                            if (Companies)
                            {
                                OnImportEvent("companies", 25);
                                // May be null when no company is selected or the lookup finds
                                // nothing.
                                var selectedCompany = SelectedCompanyInformationItem();
                                List<IInformationItem> companies = import.Companies(CompaniesItem,selectedCompany);
                                // The "save" event fires before AcceptChanges, so handlers see the
                                // item before its changes are committed.
                                OnImportEvent("save", CompaniesItem);
                                CompaniesItem.AcceptChanges();

                                if (!CancellationPending)
                                {
                                    if (Patients)
                                    {
                                        OnImportEvent("patients", 50);
                                        import.Patients(companies, selectedCompany);
                                        OnImportEvent("save", CompaniesItem);
                                        CompaniesItem.AcceptChanges();

                                        if (!CancellationPending)
                                        {
                                            if (Jobs)
                                            {
                                                OnImportEvent("jobs", 75);
                                                // Exceptions from the jobs stage are only written to
                                                // the console. Companies whose jobs were already
                                                // accepted keep them, but the returned list is then
                                                // empty.
                                                try
                                                {
                                                    importedJobs = ImportJobsForEachCompanyWithProgress(import);
                                                }
                                                catch (Exception e)
                                                {
                                                    Console.WriteLine(e.Message);
                                                }
                                            }
                                        }
                                    }
                                }
                            } //if import companies
                        }
                    }//if CompaniesItem is not null
                    // Runs even when the company stages were skipped, provided the connection
                    // opened and no cancellation is pending.
                    if (!CancellationPending)
                    {
                        import.UserDetails();
                        import.TechnicianDetails();
                        import.ContactAddresses();
                        OnImportEvent("saveSettings", null);
                          //An association with the library may be made - don't forget to save it.
                        var libObject = import.LibraryValueSets(); 
                        // The "save" event is raised even when libObject is null, but
                        // AcceptChanges is called only on a non-null result.
                        OnImportEvent("save", libObject);
                        if (libObject != null)
                        {
                            libObject.AcceptChanges();
                        }
                    }
                    // Raised after a cancellation too, as long as the connection was opened.
                    OnImportEvent("finished", 100);
                    import.CloseDbConnection();
                }
            } //if import is not null

            return importedJobs;
        }
        /// <summary>
        /// Returns null for Guid.Empty; otherwise returns whatever GetItem yields for the guid.
        /// </summary>
        private IInformationItem SelectedCompanyInformationItem()
        {
            IInformationItem ii = null;
            if (SelectedCompanyGuid != Guid.Empty)
            {
                ii = ((IInformationManager)InformationManager.GetInstance()).GetItem(SelectedCompanyGuid);
            }
            return ii;
        }

        /// <summary>
        /// Called at the start of every ProcessImport, before the connection is opened, so these
        /// three types are registered even when the import itself does nothing.
        /// </summary>
        private void InitialiseInformationItemTypes()
        {
            InformationManager im = InformationManager.GetInstance();
            im.InformationTypeProvider.AddInformationItemType(new Guid("04BAA305-BC71-44D1-A6D8-564BB6D02363"), "NoteContent");
            im.InformationTypeProvider.AddInformationItemType(new Guid("EE3D9813-FC22-4B36-8CBC-936940A33CB0"), "Note");
            im.InformationTypeProvider.AddInformationItemType(new Guid("03F58C72-A8FF-426C-BB7E-78EFD3676473"), "Attachment");
        }
        private List<IInformationItem> ImportJobsForEachCompanyWithProgress(IImportSourceDS import)
        {
            OBLogger.WriteOBLog("Importing Jobs","Beginning import of jobs",1);
            var importedJobs = new List<IInformationItem>();
            int currentCompany=0;
            if (CompaniesItem != null)
            {
                // Searches every "Company" item under CompaniesItem, not only those imported in
                // this run.
                IList<IInformationItem> companies = CompaniesItem.FindMatchingItems(null, "Company");
                int companiesCount = companies.Count(); 
                foreach (IInformationItem ii_c in companies)
                {
                    if (CancellationPending)
                    {
                        OBLogger.WriteOBLog("Importing Jobs Cancelled", "Cancelled import of jobs",1);
                        break;
                    }                
                    // Job progress spans 75 up to just under 100. With 4 companies, the third
                    // (currentCompany 2) gives 25*2/4 = 12.5, which reports 87 with "jobs (company
                    // 3/4)". With no companies the loop never runs, so the zero divisor is never
                    // used.
                    double nextSegment = 25*((double) currentCompany/ (double) companiesCount);
                    OnImportEvent($"jobs (company {currentCompany+1}/{companiesCount})",(int)(75+nextSegment));
                    List<IInformationItem> importedJobsThisCompany = import.JobsFromCompany(ii_c);
                    // Only companies that received jobs raise "save" and have their changes
                    // accepted.
                    if (importedJobsThisCompany.Count > 0)
                    {
                        importedJobs.AddRange(importedJobsThisCompany);
                        OnImportEvent("save", ii_c);
                        ii_c.AcceptChanges(); //Jobs have been imported into this company, need to save them here
                    }
                    currentCompany++;
                }
            }
            OBLogger.WriteOBLog("Importing Jobs", 
                $"Completed import of jobs - {importedJobs.Count} imported",1);
            return importedJobs;
        }

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        private void OnImportEvent(string msg, int progressPercentage)
        {
            if (ImportEvent != null)
            {
                ImportEvent(this, new ImportFromDmJobsEventArgs(msg, progressPercentage));
            }
        }
        /// <summary>
        /// A call such as ("saveSettings", null) binds to this overload, because null cannot
        /// convert to int.
        /// </summary>
        private void OnImportEvent(string action, object data)
        {
            if (ImportEvent != null)
            {
                ImportEvent(this, new ImportFromDmJobsEventArgs(action,data));
            }
        }
    }

    /// <summary>
    /// Carries either a progress percentage or a data object, never both. The unused one stays 0 or
    /// null.
    /// </summary>
    public class ImportFromDmJobsEventArgs : EventArgs
    {
        public ImportFromDmJobsEventArgs()
        {
        }
        public ImportFromDmJobsEventArgs(string currentAction)
        {
            this.CurrentAction = currentAction;
        }
        public ImportFromDmJobsEventArgs(string currentAction,object data)
        {
            this.CurrentAction = currentAction;
            this.Data = data;
        }
        public ImportFromDmJobsEventArgs(string currentAction, int progressPercentage)
        {
            this.CurrentAction = currentAction;
            this.ProgressPercentage = progressPercentage;
        }
        public string CurrentAction { get; private set; }
        public int ProgressPercentage { get; private set; }
        /// <summary>
        /// Unlike the other properties, Data has a public setter, so a handler can replace it.
        /// </summary>
        public object Data { get; set; }
    }
}
