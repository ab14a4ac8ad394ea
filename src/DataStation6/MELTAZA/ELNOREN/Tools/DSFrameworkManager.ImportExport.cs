/*
 * Moves data into and out of the information store held by DSFrameworkManager. It imports files,
 * exports selected items, and moves items saved under a dummy patient to a real one. An import
 * picks a reader by file type, renumbers orders from a site counter and stamps import dates. It
 * then merges each item through DS6ExportBase.MergeItem, asking the user how to resolve job
 * overwrites, and saves sync data when anything merged. Application plugins from
 * ApplicationInformationPluginManager can cancel legacy imports and fill export metadata. The
 * current selections are read as Guids from the ApplicationState item, and every modal dialog
 * clears the overridden mouse cursor and restores it afterwards.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Data.Dialog;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Forms.WPF;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELTAZA.ELNOREN.Tools
{
    public partial class DSFrameworkManager : DependencyObject
    {
        #region public methods

        /// <summary>
        /// Shows QuickSaveWindow so the user can choose where items held by a dummy patient should
        /// go. Returns true only when the dialog itself returned true. On that path it re-runs the
        /// home plugin's CheckUnattachedDevices, refreshes the home lists and selects the dialog's
        /// chosen job.
        /// </summary>
        private bool PromptForTargetForSave(IList<IInformationItem> itemsBelongingToDummyPatient, out IList<IInformationItem> substitutedItemsToSave)
        {
            // The out parameter must be assigned on every path. It stays null on cancel, and also
            // when the dialog confirms but offers no substituted items.
            substitutedItemsToSave = null;

            // Reset the cursor before showing a modal dialog, in case it remains over-ridden;
            // if the cursor remains over-ridden clicking a button on the dialog has unexpected behaviour
            Cursor currentCursor = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = null;


            // True only for registered edition 22, as decided by CurrentEditionIsProduction.
            bool productionMode = CurrentEditionIsProduction();
            MELTAZA.ELNOREN.Forms.WPF.QuickSaveWindow qsw = new MELTAZA.ELNOREN.Forms.WPF.QuickSaveWindow();
            qsw.IsProductionMode = productionMode;

            qsw.Translations = Translations;

            qsw.ItemsToReparent = itemsBelongingToDummyPatient;
            qsw.InformationManager = InformationManager;
            qsw.Initialise();
            
            qsw.ActionOccurred += qsw_ActionOccurred;
            // SelectedCompany etc must be after ActionOccurred subscribed
            // as they trigger refresh
            IInformationItem selectedCompany = GetSelectedCompanyItem();
            // Current selections are preloaded only when no company is selected or the selected
            // company is not flagged IsDummyItem. With a null company, the patient, device and job
            // selections are still passed on. With a dummy company, the dialog opens with nothing
            // preselected.
            if (selectedCompany == null || selectedCompany.GetValueAsBool("IsDummyItem") == false)
            {
                qsw.SelectedCompany = selectedCompany;
                qsw.SelectedPatient = GetSelectedPatientItem();
                qsw.SelectedDevice = GetSelectedDeviceItem();
                qsw.SelectedJob = GetSelectedJobItem();
            }

            // ShowDialog blocks until the window closes. A null result is treated the same as
            // false.
            bool? result = qsw.ShowDialog();
            bool showWindow = result ?? false;

            if (showWindow)
            {
                if (qsw.SubstitutedItemsToSave != null)
                {
                    // ToList gives the caller its own list, separate from the window's collection.
                    substitutedItemsToSave = qsw.SubstitutedItemsToSave.ToList();
                }

                HomeDocumentEditorPlugin.PerformAction("CheckUnattachedDevices");
                RefreshHomeTabLists();

                // need to select the new Job in order to view it
                if (qsw.SelectedJob != null)
                {
                    // The job is selected by Guid through the home editor plugin's SelectItem
                    // action.
                    IDSPluginAction selectItemAction = HomeDocumentEditorPlugin.CreateAction("SelectItem");
                    selectItemAction.SetActionDataValue("ItemGuid", qsw.SelectedJob.Guid);
                    HomeDocumentEditorPlugin.PerformAction(selectItemAction);
                }
            }

            // The handler is removed on both the confirm and cancel paths, so the closed window no
            // longer raises events into this manager.
            qsw.ActionOccurred -= qsw_ActionOccurred;

            // If cursor was over-ridden, set the cursor back to what it was
            System.Windows.Input.Mouse.OverrideCursor = currentCursor;

            return showWindow;
        }

        /// <summary>
        /// Reads RegisteredEdition from the ApplicationState item, with 0 when the value is absent,
        /// and returns true only when it equals 22. The lookup result is used directly, so the
        /// ApplicationState item must exist before this is called.
        /// </summary>
        private bool CurrentEditionIsProduction()
        {
            IPropertiesCollection applicationState = InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState") as IPropertiesCollection;
            int productRegistrationCode = applicationState.GetValueAsInt("RegisteredEdition", 0);

            if (productRegistrationCode == 22)
                return true;

            return false;
        }

        /// <summary>
        /// Offers the currently selected patient as the target instead of opening the dialog. With
        /// no patient, or a dummy one, it shows an error, sets cancelSaving and returns false. If
        /// the user answers No, which is the default button, it returns false and moves nothing. If
        /// the user answers Yes, the items are moved and it returns true.
        /// </summary>
        private bool SubstituteDummyPatientWithCurrentlySelectedPatient(IList<IInformationItem> itemsBelongingToDummyPatient)
        {
            bool areChanges = true;
            IInformationItem targetPatient = GetSelectedPatientItem();
            if (targetPatient == null || targetPatient.GetValueAsBool("IsDummyItem"))
            {
                OBLogger.WriteOBLog("Dummy Patient Substitution", "Cannot save until a valid patient has been selected");
                MessageBox.Show(Translations[99103, "The data could not be saved"].Text + Environment.NewLine + Translations[10502, "Please create or select a patient to continue"].Text, Translations[5000, "Data not saved"].Text, MessageBoxButton.OK, MessageBoxImage.Hand);
                areChanges = false;
                cancelSaving = true;
            }
            else if (MessageBox.Show(Translations[10503, "Are you sure you wish to save this data under patient '%patient%'?"].Text.Replace("%patient%", targetPatient.SimpleDisplayString),
                Translations[5006, "Save"].TextWithoutAccessors, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // Logs both the Guid and the display name of the patient the user confirmed.
                OBLogger.WriteOBLog("Dummy Patient Substitution", "User confirmed saving data udner patient " + targetPatient.Guid + " (" + targetPatient.SimpleDisplayString + ")");
                foreach (IInformationItem item in itemsBelongingToDummyPatient)
                {
                    SubstituteDummyPatientForTargetPatient(itemsBelongingToDummyPatient, targetPatient);
                }
            }
            else
            {
                areChanges = false;
            }
            return areChanges;
        }

        /// <summary>
        /// For each item, climbs the parent links until it reaches the root, a Patient, or any item
        /// flagged IsDummyItem. It moves the highest ancestor below that point, but only when the
        /// stopping point is a dummy Patient. Trace: a Job under a Device under a dummy Patient
        /// makes Device the candidate, and the climb stops at the patient. The Device, with its
        /// Job, is then removed from the dummy and added under targetPatient. A climb that ends at
        /// the root or at a dummy non-Patient item moves nothing.
        /// </summary>
        private void SubstituteDummyPatientForTargetPatient(IList<IInformationItem> itemsBelongingToDummyPatient, IInformationItem targetPatient)
        {
            bool changesMade = false;


            if (targetPatient != null)
            {
                foreach (IInformationItem itemToMove in itemsBelongingToDummyPatient)
                {
                    IInformationItem candidateToMove = itemToMove;
                    IInformationItem parent = candidateToMove.Parent;

                    // Items without an IsDummyItem value read as false, so they count as ordinary
                    // ancestors and the climb continues past them.
                    while (parent != null && parent.ItemType.Name != "Patient" && parent.GetValueAsBool("IsDummyItem", false) == false)
                    {
                        candidateToMove = parent;
                        parent = candidateToMove.Parent;
                    }

                    if (parent != null && (parent.ItemType.Name == "Patient" && parent.GetValueAsBool("IsDummyItem", false) == true))
                    {
                        IInformationItem itemToBeMoved = candidateToMove;
                        IInformationItem fromDummyPatient = parent;

                        fromDummyPatient.RemoveItem(itemToBeMoved);
                        OBLogger.WriteOBLog("Substitute Dummy Patient", "Moving item " + itemToBeMoved.Guid + " from " + fromDummyPatient.Guid + " to " + targetPatient.Guid);
                        InformationManager.AddItem(targetPatient, itemToBeMoved);
                        changesMade = true;
                    }
                }

                // The home lists are refreshed and the target patient selected by Guid only when
                // at least one item actually moved.
                if (changesMade)
                {
                    RefreshHomeTabLists();

                    IDSPluginAction selectItemAction = HomeDocumentEditorPlugin.CreateAction("SelectItem");
                    selectItemAction.SetActionDataValue("ItemGuid", targetPatient.Guid);
                    HomeDocumentEditorPlugin.PerformAction(selectItemAction);
                }
            }
        }

        /// <summary>
        /// Reads SelectedPatientGuid from the ApplicationState item. It returns null when that item
        /// is missing or the Guid is empty, and otherwise whatever InformationManager.GetItem
        /// returns for the Guid. The company, device and job lookups below follow the same pattern
        /// with their own property names.
        /// </summary>
        private IInformationItem GetSelectedPatientItem()
        {
            IInformationItem applicationStateFolder = InformationManager.RootItem.GetItem("ApplicationState", "ApplicationState");
            IInformationItem selectedPatient = null;
            if (applicationStateFolder != null)
            {
                Guid selectedPatientGuid = applicationStateFolder.GetValueAsGuid("SelectedPatientGuid");
                if (selectedPatientGuid != Guid.Empty)
                {
                    selectedPatient = InformationManager.GetItem(selectedPatientGuid);
                }
            }

            return selectedPatient;
        }

        /// <summary>
        /// Same lookup as GetSelectedPatientItem, using SelectedCompanyGuid.
        /// </summary>
        private IInformationItem GetSelectedCompanyItem()
        {
            IInformationItem applicationStateFolder = InformationManager.RootItem.GetItem("ApplicationState", "ApplicationState");
            IInformationItem selectedCompany = null;
            if (applicationStateFolder != null)
            {
                Guid selectedCompanyGuid = applicationStateFolder.GetValueAsGuid("SelectedCompanyGuid");
                if (selectedCompanyGuid != Guid.Empty)
                {
                    selectedCompany = InformationManager.GetItem(selectedCompanyGuid);
                }
            }

            return selectedCompany;
        }

        /// <summary>
        /// Same lookup as GetSelectedPatientItem, using SelectedDeviceGuid.
        /// </summary>
        private IInformationItem GetSelectedDeviceItem()
        {
            IInformationItem applicationStateFolder = InformationManager.RootItem.GetItem("ApplicationState", "ApplicationState");
            IInformationItem selectedDevice = null;
            if (applicationStateFolder != null)
            {
                Guid selectedDeviceGuid = applicationStateFolder.GetValueAsGuid("SelectedDeviceGuid");
                if (selectedDeviceGuid != Guid.Empty)
                {
                    selectedDevice = InformationManager.GetItem(selectedDeviceGuid);
                }
            }

            return selectedDevice;
        }

        /// <summary>
        /// Same lookup as GetSelectedPatientItem, using SelectedJobGuid.
        /// </summary>
        private IInformationItem GetSelectedJobItem()
        {
            IInformationItem applicationStateFolder = InformationManager.RootItem.GetItem("ApplicationState", "ApplicationState");
            IInformationItem selectedJob = null;
            if (applicationStateFolder != null)
            {
                Guid selectedJobGuid = applicationStateFolder.GetValueAsGuid("SelectedJobGuid");
                if (selectedJobGuid != Guid.Empty)
                {
                    selectedJob = InformationManager.GetItem(selectedJobGuid);
                }
            }

            return selectedJob;
        }

        /// <summary>
        /// Selects items from given collection that belong to a dummy patient
        /// </summary>
        private IList<IInformationItem> GetItemsBelongingToDummyPatient(IEnumerable<IInformationItem> items)
        {
            IList<IInformationItem> dummyItems = new List<IInformationItem>();
            foreach (var item in items)
            {
                // Only the nearest Patient ancestor decides. Items with no Patient ancestor are
                // left out, and the result keeps the input order.
                var patient = item.FindAncestorOfType("Patient");
                bool isDummy = patient != null && patient.GetValueAsBool("IsDummyItem");
                if (isDummy)
                    dummyItems.Add(item);
            }
            return dummyItems;
        }

        /// <summary>
        /// Forwards with both flags true. Elsewhere in this file, the counter save passes false
        /// twice and the merge save passes true and then false.
        /// </summary>
        public SaveResult SaveData(IInformationItem itemToSave)
        {
            return SaveData(itemToSave, true, true);
        }

        public void SaveData(IList<IInformationItem> itemsToSave)
        {
            // The cast makes overload resolution pick the overload whose first parameter is
            // IEnumerable, rather than this IList one.
            SaveData((IEnumerable<IInformationItem>)itemsToSave, true, true, null, true);
        }

        public IUserMessages CheckDataValid(DSPluginManager whichPluginManager, IInformationItem itemToCheck, bool excludeLegacyEditors)
        {
            // Passes the request straight to the given manager. The caller must supply a non-null
            // manager; unlike the list overload, there is no fallback.
            return whichPluginManager.CheckDataValid(itemToCheck, excludeLegacyEditors);
        }

        public IUserMessages CheckDataValid(DSPluginManager whichPluginManager, IEnumerable<IInformationItem> itemsToCheck, bool excludeLegacyEditors)
        {
            // Without a plugin manager, returns new messages marked NotValidated, so the caller
            // can tell that no check happened.
            if (whichPluginManager != null)
            {
                return whichPluginManager.CheckDataValid(itemsToCheck, excludeLegacyEditors);
            }
            else
            {
                UserMessages msg = new UserMessages();
                msg.OverallStatus = ValidityStatus.NotValidated;
                return msg;
            }

        }

        public void CreatePluginManagers()
        {
            // Both managers are built from the current Language and MainMenu.
            // PostProcessImportedData and GetMetaDataExportItem iterate
            // ApplicationInformationPluginManager, so this must run before any import or export
            // that reaches them.
            MainDocumentEditorPluginManager = new DocumentEditorPluginManager(this.Language, MainMenu);
            ApplicationInformationPluginManager = new ApplicationInformationPluginManager(this.Language, MainMenu);
        }

        #endregion

        #region protected import/export methods

        /// <summary>
        /// Interactive import with a file picker limited to .obd, .bd6, .bd5 and .bd4. Returns null
        /// when the user cancels, and otherwise the Guid list from Import(fileName).
        /// </summary>
        protected IList<Guid> Import()
        {
            IList<Guid> importedItems = null;

            IPropertiesCollection applicationState = InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState") as IPropertiesCollection;
            int registeredEdition = applicationState.GetValueAsInt("RegisteredEdition", 0);

            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();

            string file = Translations[1000, "File"].TextWithoutAccessors;

            fileDialog.Filter = "Data Station " + file + "|*.obd;*.bd6;*.bd5;*.bd4";

            // The cursor is cleared around the file dialog and restored afterwards, the same way
            // as in PromptForTargetForSave.
            Cursor currentCursor = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = null;
            System.Windows.Forms.DialogResult dialogResult =
                fileDialog.ShowDialog(System.Windows.Window.GetWindow(this) as System.Windows.Forms.IWin32Window);
            System.Windows.Input.Mouse.OverrideCursor = currentCursor;

            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                importedItems = Import(fileDialog.FileName);
            }


            return importedItems;
        }

        /// <summary>
        /// Logs the file name, then routes by the type DetermineObFileType reports. Both DS6 XML
        /// types and OBD6 go to ImportDS6Data, and every other known type goes to ImportLegacyData.
        /// An unknown type returns null without touching the store.
        /// </summary>
        protected IList<Guid> Import(string fileName)
        {
            IPropertiesCollection applicationState = InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState") as IPropertiesCollection;
            int registeredEdition = applicationState.GetValueAsInt("RegisteredEdition", 0);


            IList<Guid> importedItems = null;

            OBLogger.WriteOBLog("Import File", ("Import file: " + fileName));

            DSFileType fileType = DS6DataImportTools.DetermineObFileType(fileName);

            if (fileType == DSFileType.DS6XFile || fileType == DSFileType.DS6XFilePlain)
            {
                importedItems = ImportDS6Data(fileName, fileType);
            }
            else if (fileType == DSFileType.OBD6File)
            {
                importedItems = ImportDS6Data(fileName, fileType);
            }
            else if (fileType != DSFileType.unknown)
            {
                importedItems = ImportLegacyData(fileName, fileType);
            }

            return importedItems;
        }

        /// <summary>
        /// Order matters here. Orders are renumbered and dates stamped on the deserialized list,
        /// and the metadata item is taken out before merging. ImportMetaDataItems then receives the
        /// metadata together with the Guids that actually merged.
        /// </summary>
        private IList<Guid> ImportDS6Data(string fileName, DSFileType fileType)
        {
            DS6DataExportDS exportData = new DS6DataExportDS();
            List<IInformationItem> importedItems = null;

            // Only the plain XML type is deserialized with the flag false. All other DS6 types
            // pass true.
            if (fileType == DSFileType.DS6XFilePlain)
                importedItems = exportData.Deserialize(fileName, false, fileType.ToString());
            else
                importedItems = exportData.Deserialize(fileName, true, fileType.ToString());


            // Map to new OrderID allocation for site
            UpdateOrderIDs(importedItems);
            // Runs on the same list after renumbering, so every Order, Job and other typed item
            // gets today's date before the merge.
            UpdateWithImportedDate(importedItems);

            IInformationItem metaDataImportItem = GetMetaDataImportItem(importedItems);
            if (metaDataImportItem != null) //remove MetaData item so it doesn't get imported
                importedItems.Remove(metaDataImportItem);

            IList<Guid> actuallyImportedItems = MergeItemsIntoInformationManager(importedItems);

            // The metadata is applied only after the merge, because it needs the list of Guids
            // that merged. That list holds the clone's Guid when the user chose to import a
            // clashing job again.
            if (metaDataImportItem != null)
                ImportMetaDataItems(metaDataImportItem, actuallyImportedItems);

            return actuallyImportedItems;
        }

        /// <summary>
        /// Sets ImportDate to DateTime.Now.Date, the date with no time part, on each item that has
        /// a type. For an Order or Job it also sets the date on the direct parent. The parent is
        /// read without a check, so such items must have one.
        /// </summary>
        private void UpdateWithImportedDate(List<IInformationItem> importedItems)
        {
            foreach (IInformationItem item in importedItems)
            {
                if (item != null && item.ItemType != null)
                {
                    item.SetValue("ImportDate", DateTime.Now.Date);

                    OBLogger.WriteOBLog("Setting ImportDate", "ImportDate on " + item.ItemType + " =" + DateTime.Now.Date);
                    if (item.ItemType.Name == "Order" || item.ItemType.Name == "Job")
                    {
                        item.Parent.SetValue("ImportDate", DateTime.Now.Date);
                        OBLogger.WriteOBLog("Setting ImportDate", "ImportDate on " + item.ItemType + " =" + DateTime.Now.Date);
                    }
                }
            }
        }

        /// <summary>
        /// Each Order takes the next OrderID from the site counter, formatted to seven digits with
        /// leading zeros. For example, counter 41 becomes "0000041", and 12345678 stays "12345678"
        /// because the format pads but never cuts. Other item types keep their IDs, and each Order
        /// uses up one counter value.
        /// </summary>
        private void UpdateOrderIDs(List<IInformationItem> importedItems)
        {
            foreach (IInformationItem item in importedItems)
            {
                if (item != null && item.ItemType != null && item.ItemType.Name == "Order")
                {
                    int newOrderId = this.GetNextSiteCounter("OrderID");
                    string newOrderIdString = newOrderId.ToString("0000000");
                    OBLogger.WriteOBLog("Updating Order ID", "OrderID / ProdID updated from '" + item.ID + "' to '" + newOrderIdString + "'");
                    item.ID = newOrderIdString;
                }
            }
        }

        /// <summary>
        /// Reads the counter, stores the value plus one and saves the Counters item straight away.
        /// For example, a stored 41 returns 41 and leaves 42, so the next call returns 42. It
        /// creates Counters under SiteRootItem when absent, and on an existing item it clears
        /// PropertiesPopulated before reading. If creation yields null, it returns 0 and saves
        /// nothing.
        /// </summary>
        public virtual int GetNextSiteCounter(string counterName)
        {
            int counter = 0;
            IInformationItem countersItem = InformationManager.SiteRootItem.GetItem("Counters", "Counters");
            if (countersItem == null)
            {
                countersItem = InformationManager.AddItem(InformationManager.SiteRootItem, "Counters", "Counters");
            }
            else
            {
                countersItem.PropertiesPopulated = false;
            }
            if (countersItem != null)
            {
                counter = countersItem.GetValueAsInt(counterName);
                countersItem.SetValue(counterName, counter + 1);

                this.SaveData(countersItem, false, false);
            }

            return counter;
        }


        /// <summary>
        /// Reserves one OrderID before loading and passes it to BD4DataImport.Load. The reserved
        /// value stays used even if the import is later cancelled. When plugins cancel the import
        /// or the loader throws NotSupportedException, the list becomes null.
        /// MergeItemsIntoInformationManager turns null into an empty list, so legacy failures
        /// return empty, not null.
        /// </summary>
        private IList<Guid> ImportLegacyData(string fileName, DSFileType fileType)
        {
            List<IInformationItem> importedItems = null;
            try
            {
                BD4DataImport import = new MELTAZA.ELNOREN.Data.BD4DataImport();
                int nextOrderId = this.GetNextSiteCounter("OrderID");

                importedItems = import.Load(fileName, fileType, nextOrderId) as List<IInformationItem>;

                bool cancelImport = !PostProcessImportedData(importedItems, fileType);

                if (cancelImport == true)
                {
                    importedItems = null;
                    OBLogger.WriteOBLog("Import Cancelled", "No items to merge.", 2);

                    MessageBox.Show("Could not import data from\n\n" + fileName + "\n\nbecause it was created with a version of the Data Station or application that is no longer supported.",
                        "Error Importing Data", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
            catch (NotSupportedException ex)
            {
                // The error is owned by the window that contains this manager when there is one,
                // and shown unowned otherwise.
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    MessageBox.Show(window, ex.Message);
                }
                else
                {
                    MessageBox.Show(ex.Message);
                }
                importedItems = null;
            }

            return MergeItemsIntoInformationManager(importedItems);
        }

        /// <summary>
        /// Sends the imported list and the file type name to each application plugin in
        /// OrderedPlugins order, through the ProcessImportedData action. The first CancelImporting
        /// response returns false and stops the loop. PreventAdditionalProcessing also stops the
        /// loop but keeps true. Missing response values count as false, and with no plugins the
        /// result is true.
        /// </summary>
        private bool PostProcessImportedData(IList<IInformationItem> importedItems, DSFileType fileType)
        {
            bool importItemsOk = true;
            foreach (IDSPlugin companyPlugin in ApplicationInformationPluginManager.OrderedPlugins)
            {
                IDSPluginAction action = companyPlugin.CreateAction("ProcessImportedData");
                action.SetActionDataValue("ImportedItems", importedItems);
                action.SetActionDataValue("ImportType", fileType.ToString());
                IDSPluginActionResponse response = companyPlugin.PerformAction(action);

                bool cancelImporting = (bool)response.GetResponseDataValue("CancelImporting", false);

                if (cancelImporting)
                {
                    importItemsOk = false;
                    break;
                }

                bool preventAdditionalProcessing = (bool)response.GetResponseDataValue("PreventAdditionalProcessing", false);

                if (preventAdditionalProcessing)
                {
                    break;
                }
            }
            return importItemsOk;
        }

        /// <summary>
        /// Same loop as PostProcessImportedData, but with the ProcessDataSilently action and
        /// SilentReporting set to true.
        /// </summary>
        private bool PostProcessDataSilently(IList<IInformationItem> importedItems, DSFileType fileType)
        {
            bool importItemsOk = true;
            foreach (IDSPlugin companyPlugin in ApplicationInformationPluginManager.OrderedPlugins)
            {
                IDSPluginAction action = companyPlugin.CreateAction("ProcessDataSilently");
                action.SetActionDataValue("ImportedItems", importedItems);
                action.SetActionDataValue("ImportType", fileType.ToString());
                action.SetActionDataValue("SilentReporting", true);
                IDSPluginActionResponse response = companyPlugin.PerformAction(action);

                bool cancelImporting = (bool)response.GetResponseDataValue("CancelImporting", false);

                if (cancelImporting)
                {
                    importItemsOk = false;
                    break;
                }

                bool preventAdditionalProcessing = (bool)response.GetResponseDataValue("PreventAdditionalProcessing", false);

                if (preventAdditionalProcessing)
                {
                    break;
                }
            }
            return importItemsOk;
        }



        /// <summary>
        /// Null input gives an empty list. One new sync Guid is stamped on the items and their
        /// synchronisable ancestors before any merge, so a whole batch shares it. Each item that
        /// MergeItem returns non-null is saved and its Guid recorded. A null result records
        /// nothing. SaveSyncData runs once, only when at least one item merged.
        /// </summary>
        private IList<Guid> MergeItemsIntoInformationManager(List<IInformationItem> importedItems)
        {
            IList<Guid> mergedItems = new List<Guid>();
            if (importedItems != null)
            {
                Guid syncGuid = Guid.NewGuid();

                SetSyncGuidForImportedItems(importedItems, syncGuid);
                SetSyncGuidForImportedItemsParents(importedItems, syncGuid);
                ImportedItemsLog(importedItems);

                for (int i = 0; i < importedItems.Count; i++)
                {
                    IInformationItem importedItem = importedItems[i];
                    ImportItemOption importOption = ImportItemOption.Cancel;
                    // A JobOverwriteException asks the user how to proceed. ImportAgain retries
                    // the merge with a clone of the clashing item. Overwrite prepares the stored
                    // item with OverwriteItemForImport and retries the same item. Cancel is turned
                    // into NoAction so the loop ends and the item is skipped.
                    do
                    {
                        try
                        {
                            IInformationItem updatedItem = DS6ExportBase.MergeItem(
                                InformationManager, importedItem, this.CompaniesRootItem, null);
                            if (updatedItem != null)
                            {
                                this.SaveData(updatedItem, true, false);
                                // Records the Guid of the item passed to the merge, which is the
                                // clone after ImportAgain.
                                mergedItems.Add(importedItem.Guid);
                            }
                            importOption = ImportItemOption.NoAction;
                        }
                        catch (JobOverwriteException ex)
                        {
                            Cursor currentCursor = System.Windows.Input.Mouse.OverrideCursor;
                            System.Windows.Input.Mouse.OverrideCursor = null;
                            ImportDataMessageWindow importDataMessageWindow = new ImportDataMessageWindow(ex.Item);
                            importDataMessageWindow.Owner = Window.GetWindow(this);
                            importDataMessageWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            importDataMessageWindow.ShowDialog();
                            importOption = importDataMessageWindow.ImportAction;
                            System.Windows.Input.Mouse.OverrideCursor = currentCursor;
                            if (importOption == ImportItemOption.ImportAgain)
                            {
                                importedItem = DS6ExportBase.CloneItemForImport(ex.Item);
                            }
                            else if (importOption == ImportItemOption.Overwrite)
                            {
                                DS6ExportBase.OverwriteItemForImport(ex.Item, ex.ItemFromInfoMng);
                            }
                            else if (importOption == ImportItemOption.Cancel)
                            {
                                importOption = ImportItemOption.NoAction;
                            }
                        }
                    } while (importOption != ImportItemOption.NoAction);
                }


                // Lets try to save the updated items now
                if (mergedItems.Count > 0)
                {
                    SaveSyncData(syncGuid, null);
                }
            }
            return mergedItems;
        }

        /// <summary>
        /// For each item whose type is flagged IsSynchronisable, writes the sync Guid to its child
        /// Metadata item when one exists. Items without that child are skipped without error. Each
        /// item is then passed to the single-item SetSyncGuidForImportedItems overload with the
        /// same Guid.
        /// </summary>
        private void SetSyncGuidForImportedItems(IEnumerable<IInformationItem> importedItems, Guid syncGuid)
        {
            foreach (IInformationItem item in importedItems)
            {
                bool isSynchronisable = item.ItemType.GetValueAsBool("IsSynchronisable");
                if (isSynchronisable)
                {
                    IInformationItem metaDataInformationItem = item.GetItem("Metadata", "Metadata");
                    if (metaDataInformationItem != null)
                    {
                        metaDataInformationItem.SetValue("SyncGuid", syncGuid);
                    }
                }

                SetSyncGuidForImportedItems(item, syncGuid);
            }
        }

        /// <summary>
        /// Sets the sync guid on the synchronisable ancestors of the imported items,
        /// so the parent-child relationship is taken into account and not only the item.
        /// </summary>
        private void SetSyncGuidForImportedItemsParents(IEnumerable<IInformationItem> importedItems, Guid syncGuid)
        {
            foreach (IInformationItem item in importedItems)
            {
                SetSyncGuidForImportedItemParent(item, syncGuid);
            }
        }

        /// <summary>
        /// Climbs recursively to the root, stamping the Metadata of every synchronisable ancestor.
        /// Items that share ancestors have the same Guid written to them again. A top-level item
        /// changes nothing.
        /// </summary>
        private void SetSyncGuidForImportedItemParent(IInformationItem importedItem, Guid syncGuid)
        {
            if (importedItem.Parent != null)
            {
                if (importedItem.Parent.ItemType.GetValueAsBool("IsSynchronisable"))
                {
                    IInformationItem metaDataInformationItem = importedItem.Parent.GetItem("Metadata", "Metadata");
                    if (metaDataInformationItem != null)
                    {
                        metaDataInformationItem.SetValue("SyncGuid", syncGuid);
                    }
                }

                SetSyncGuidForImportedItemParent(importedItem.Parent, syncGuid);
            }
        }

        /// <summary>
        /// Writes one "Import complete" log line per item, using its ToString text.
        /// </summary>
        private void ImportedItemsLog(List<IInformationItem> importedItems)
        {
            StringBuilder logMessage = new StringBuilder();
            foreach (IInformationItem item in importedItems)
            {
                OBLogger.WriteOBLog("Import File", "Import complete: " + item.ToString());
                logMessage.AppendLine(item.ToString());
            }
        }

        /// <summary>
        /// Passing a null file name makes ExportItems show a save dialog.
        /// </summary>
        private string ExportItems(IList<IInformationItem> exportItems)
        {
            return ExportItems(exportItems, null);
        }

        /// <summary>
        /// Serializes only the first item, as a component list in XML. When fileName is empty, it
        /// prompts with a default name built by AdjustPath from that item's ID. Returns the chosen
        /// or given name, and null when the user cancels. An empty list, or a null first item,
        /// returns fileName unchanged and writes nothing.
        /// </summary>
        private string ExportComponentItems(IList<IInformationItem> exportItems, string fileName)
        {
            if ((exportItems != null) && (exportItems.Count() > 0) && (exportItems[0] != null))
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();

                    string file = Translations[1000, "File"].TextWithoutAccessors;

                    fileDialog.Filter = "Data Station " + file + "|*.xml";

                    fileDialog.FileName = AdjustPath(exportItems[0].ID);
                    fileDialog.DefaultExt = "xml";

                    Cursor currentCursor = System.Windows.Input.Mouse.OverrideCursor;
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    System.Windows.Forms.DialogResult dialogResult =
                        fileDialog.ShowDialog(System.Windows.Window.GetWindow(this) as System.Windows.Forms.IWin32Window);
                    System.Windows.Input.Mouse.OverrideCursor = currentCursor;

                    if (dialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        fileName = fileDialog.FileName;
                    }
                }

                if (!string.IsNullOrEmpty(fileName))
                {
                    DS6DataExportDS exportData = new DS6DataExportDS();
                    exportData.SerializeComponentList(exportItems[0], fileName);
                }
            }

            return fileName;
        }

        /// <summary>
        /// Returns the written path, or null when the list is empty, its first item is null or the
        /// user cancels. Edition 22 is offered .bd6 and other editions .obd. Order data is included
        /// only under edition 22 with a .bd6 extension, checked case-insensitively, so "Export.BD6"
        /// qualifies. Under edition 22, a caller-supplied .obd name excludes order data. Both
        /// settings export valid children and apply the exclusion matrix.
        /// </summary>
        private string ExportItems(IList<IInformationItem> exportItems, string fileName)
        {
            if ((exportItems != null) && (exportItems.Count() > 0) && (exportItems[0] != null))
            {
                bool isDataStation6Registered = false;
                IPropertiesCollection applicationState = InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState") as IPropertiesCollection;
                int registeredEdition = applicationState.GetValueAsInt("RegisteredEdition", 0);

                if (registeredEdition == 22)
                    isDataStation6Registered = true;

                if (string.IsNullOrEmpty(fileName))
                {
                    System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();

                    string file = Translations[1000, "File"].TextWithoutAccessors;


                    if (isDataStation6Registered)
                        fileDialog.Filter = "Data Station 6 (.bd6)|*.bd6";
                    else
                        fileDialog.Filter = "Data Station " + file + "|*.obd";

                    fileDialog.FileName = AdjustPath(exportItems[0].ID);

                    Cursor currentCursor = System.Windows.Input.Mouse.OverrideCursor;
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    System.Windows.Forms.DialogResult dialogResult =
                        fileDialog.ShowDialog(System.Windows.Window.GetWindow(this) as System.Windows.Forms.IWin32Window);
                    System.Windows.Input.Mouse.OverrideCursor = currentCursor;

                    if (dialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        fileName = fileDialog.FileName;
                    }
                }

                if (!string.IsNullOrEmpty(fileName))
                {
                    bool exportIncompleteSpec = isDataStation6Registered && Path.GetExtension(fileName.ToLowerInvariant()) == ".bd6";

                    DS6DataExportDS exportData = new DS6DataExportDS();

                    if (exportIncompleteSpec)
                    {
                        exportData.IncludeOrderData = true;
                        exportData.ExportValidChildrenOfParentItems = true;
                        SetParentChildExportExclusionMatrix(exportData);
                    }
                    else
                    {
                        exportData.IncludeOrderData = false;
                        exportData.ExportValidChildrenOfParentItems = true;
                        SetParentChildExportExclusionMatrix(exportData);
                    }


                    // The metadata item is added to the caller's list, so that list holds one
                    // extra entry after the call. It is built with isOrder false.
                    IInformationItem metaDataItem = GetMetaDataExportItem(exportItems, false); //not order
                    exportItems.Add(metaDataItem);

                    exportData.Serialize(exportItems, fileName, true);
                    return fileName;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates an ExportMetaData item under a fixed Guid that every call reuses. Each
        /// application plugin, in order, then fills it from the export items. IsOrder is set after
        /// the loop, so the final value is always the isOrder argument, whatever a plugin wrote.
        /// </summary>
        private IInformationItem GetMetaDataExportItem(IList<IInformationItem> exportItems, bool isOrder)
        {
            IInformationItem metaDataItem = this.InformationManager.CreateNewItem(new Guid("63CE2570-F4D8-4079-AFA7-4142AE9324FC"),
                "ExportMetaData", "ExportMetaData");

            foreach (IDSPlugin companyPlugin in ApplicationInformationPluginManager.OrderedPlugins)
            {
                IDSPluginAction action = companyPlugin.CreateAction("UpdateMetaDataForExportItems");
                action.SetActionDataValue("ExportItems", exportItems);
                action.SetActionDataValue("MetaDataRootItem", metaDataItem);
                action.SetActionDataValue("IsOrder", isOrder);

                companyPlugin.PerformAction(action);
            }

            metaDataItem.SetValue("IsOrder", isOrder);

            return metaDataItem;
        }

        #endregion
    }
}
