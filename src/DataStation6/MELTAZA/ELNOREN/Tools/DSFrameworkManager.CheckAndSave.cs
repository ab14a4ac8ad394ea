/*
 * Saves the editor's plugins in two ways: a normal save that writes the items the plugins own, and
 * a save-as that clones the plugin's branch item (its job, device or patient) and points the
 * plugin at the clone. CheckAndSaveAllPlugins and CheckAndSaveCurrentPlugin choose the path, then
 * each plugin goes through permission, closed-job and validity checks before SavePluginData or
 * SaveDataAs runs. A save of all plugins builds a pluginSaveList of PluginSave entries grouped by
 * branch item, so that saving one plugin marks the others that share its branch as saved too. The
 * fields cancelSaving, pluginSaveList and idSelectionWindowResult carry state between the save
 * loops and the per-plugin calls they make. SavePluginsData holds the shared write path: it
 * collects items into sets, blocks jobs that already have a sent order, validates, resolves IDs
 * and dummy patients, then writes.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using Microsoft.Win32;

namespace MELTAZA.ELNOREN.Tools
{
    public partial class DSFrameworkManager : DependencyObject
    {
        /// <summary>
        /// Saves a group of plugins as one unit and returns true only when every SaveData call
        /// succeeds. It collects the items the plugins own into sets and stops before any write if
        /// a plugin needs a save-as. It then validates, prompts for IDs and substitutes a dummy
        /// patient, and writes the suppressed-children items, then the full-context items, then any
        /// restored dummy-patient items. On success it tells the plugin manager the save is
        /// complete and raises PluginSaved for each plugin.
        /// </summary>
        private bool SavePluginsData(DSPluginManager whichPluginManager, IList<IDSPlugin> plugins, bool excludeLegacyEditorsFromValidityChecks, string saveScope, SaveMode saveMode = SaveMode.Normal)
        {
            bool saveSucceeded = false;

            foreach (IDSPlugin plugin in plugins)
            {
                // PreparePluginForSave is called with false here, and its return value is ignored,
                // so a plugin that fails to prepare is still saved.
                PreparePluginForSave(plugin, saveScope, false);
            }

            // The window is disabled before the try block, so the finally block re-enables it on
            // every exit, including the early return when a save-as is required.
            DisableMainWindow(true);
            try
            {
                // Items from GetOwnedInformationItemsForPlugin go here and are saved with their
                // full context.
                HashSet<IInformationItem> fullContextItems = new HashSet<IInformationItem>();
                // Items from the suppressing-children lookup go here and are saved on their own;
                // they alone get the SavedDate stamp.
                HashSet<IInformationItem> onlySavedItems = new HashSet<IInformationItem>();
                // The union of both sets is used for validation, ID prompts and dummy-patient
                // substitution; because it is a HashSet, an item owned by two plugins is handled
                // once.
                HashSet<IInformationItem> allItems = new HashSet<IInformationItem>();

                IList<IDSPlugin> pluginsRequiringSaveAs = new List<IDSPlugin>();
                // Builds the text for the error message: each plugin needing a save-as adds a
                // newline and then "Group:Display".
                var failedPluginNamesList = string.Empty;
                // Despite its name, this gets "Name:ID / " for every plugin and is used only in
                // log lines.
                var failedPluginDisplayList = string.Empty;

                // Taken once, so that all three SaveData calls below write the same timestamp.
                DateTime saveDateTime = DateTime.Now;

                foreach (IDSPlugin plugin in plugins)
                {
                    IList<IInformationItem> itemsOwned = GetOwnedInformationItemsForPlugin(plugin);
                    IList<IInformationItem> itemsSuppressingChildrenOwned = GetOwnedInformationItemsSuppressingChildrenForPlugin(plugin);
                    var pluginParentAppName = GetPluginParentAppName(plugin);
                    // Both item sets are checked, and the loop keeps going after a match so that
                    // the message lists every plugin that must be saved under a new name.
                    if (CheckSaveAsRequired(itemsOwned, saveMode, pluginParentAppName) ||
                        CheckSaveAsRequired(itemsSuppressingChildrenOwned, saveMode, pluginParentAppName))
                    {
                        OBLogger.WriteOBLog("Save Process", plugin + " requires a Save As rather than a save.  Aborting Save process", 0);
                        pluginsRequiringSaveAs.Add(plugin);
                        failedPluginNamesList = failedPluginNamesList + Environment.NewLine + plugin.GroupDisplayName + ":" + plugin.DisplayName;
                    }

                    AddItemsToSet(itemsOwned, allItems);
                    AddItemsToSet(itemsSuppressingChildrenOwned, allItems);
                    AddItemsToSet(itemsOwned, fullContextItems);
                    AddItemsToSet(itemsSuppressingChildrenOwned, onlySavedItems);

                    failedPluginDisplayList = failedPluginDisplayList + plugin.Name + ":" + plugin.ID + " / ";                
                }

                // If even one plugin needs a save-as, the whole group is abandoned and nothing is
                // written, not even the plugins that passed the check.
                if (pluginsRequiringSaveAs.Count > 0)
                {
                    OBLogger.WriteOBLog("Save Process", pluginsRequiringSaveAs.Count + " plugins require a Save As rather than a save.  Aborting Save process", 0);

                    MessageBox.Show(Translations[5013, "This job has already been sent for manufacture.  Changes must be saved under a new name."].Text + Environment.NewLine + Environment.NewLine + failedPluginNamesList, Translations[5000, "Data not saved"].Text, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return saveSucceeded;
                }



                OBLogger.WriteOBLog("Save Process", "Saving Plugins Data: " + failedPluginDisplayList, 0);
                {
                    // Validation covers the union of items, so a problem in any single plugin
                    // blocks the whole group.
                    IUserMessages userMessages = CheckDataValid(whichPluginManager, allItems, excludeLegacyEditorsFromValidityChecks);

                    // The extra detail is logged only when the severity level is below zero, which
                    // matches the -1 level these two log calls use.
                    if (OBLogger.LogSeverityLevel < 0)
                    {
                        OBLogger.WriteOBLog("Check Data Valid", "Overall status returned: " + userMessages.OverallStatus, -1);

                        string messages = String.Join(Environment.NewLine + "\t", userMessages.Messages);
                        OBLogger.WriteOBLog("Check Data Valid", "User messages returned: " + messages, -1);
                    }

                    // Any status other than Invalid lets the save go on; Invalid shows the
                    // messages and leaves saveSucceeded false.
                    if (userMessages.OverallStatus != ValidityStatus.Invalid)
                    {
                        // If ID prompting returns false, the save is dropped without a message.
                        if (PromptForIDsWhereNecessary(allItems))
                        {
                            IList<IInformationItem> dummyPatientItemsToSave;
                            // The out list holds the dummy-patient items to be written after the
                            // main save; it may come back null or empty.
                            if (SubstituteDummyPatient(allItems, out dummyPatientItemsToSave))
                            {
                                // Stamped before the first SaveData call, so the written data
                                // includes the date.
                                SetSavedDateProperty(onlySavedItems);

                                // The suppressed-children set is written first. If it reports
                                // PatientIDNotAvailable, the full-context save is skipped and gets
                                // the same result, so nothing more is written.
                                SaveResult onlySavedItemsResult = SaveData(onlySavedItems, false, true, saveDateTime);
                                SaveResult fullContextItemsResult = onlySavedItemsResult != SaveResult.PatientIDNotAvailable ? SaveData(fullContextItems, true, true, saveDateTime) : SaveResult.PatientIDNotAvailable;

                                // Failure is checked first: if one save fails and the other
                                // reports PatientIDNotAvailable, the error message is still shown.
                                if ((onlySavedItemsResult == SaveResult.Failure) || (fullContextItemsResult == SaveResult.Failure))
                                {
                                    ShowErrorSavingDataMessage();
                                    saveSucceeded = false;
                                }
                                else if ((onlySavedItemsResult == SaveResult.PatientIDNotAvailable) || (fullContextItemsResult == SaveResult.PatientIDNotAvailable))
                                {
                                    // Patient is new and user cancelled prompting for an ID in the search
                                    saveSucceeded = false;
                                }
                                else
                                {
                                    // Starts as Success, so when there are no dummy-patient items
                                    // the result depends only on the two saves above.
                                    SaveResult restoringDummyPatientItemsResult = SaveResult.Success;

                                    if ((dummyPatientItemsToSave != null) && (dummyPatientItemsToSave.Count > 0))
                                    {
                                        restoringDummyPatientItemsResult = SaveData(dummyPatientItemsToSave, true, true, saveDateTime);
                                    }

                                    if (restoringDummyPatientItemsResult == SaveResult.Success)
                                    {
                                        saveSucceeded = true;
                                    }
                                    else
                                    {
                                        saveSucceeded = false;
                                    }
                                }
                            }
                            else
                            {
                                saveSucceeded = false;
                            }
                        }
                        else
                        {
                            saveSucceeded = false;
                        }
                    }
                    else
                    {
                        // need to show the validity messages
                        userMessages.Header = Translations[3000, "Validation Error"].Text;
                        ShowUserMessages(userMessages);
                    }

                    // Plugins are told the save is complete, with the flag false, only after every
                    // write succeeded; an invalid or cancelled save raises no events.
                    if (saveSucceeded)
                    {
                        whichPluginManager.InformPluginsSaveCompleted(plugins, false);

                        foreach (IDSPlugin plugin in plugins)
                        {
                            OnPluginSaved(new PluginRelatedEventArgs(plugin));
                        }
                    }

                    OBLogger.WriteOBLog("Save Process", "Completed Saving Plugins Data: " + failedPluginDisplayList + " -- Success: " + saveSucceeded.ToString(), 0);
                }
            }
            finally
            {
                EnableMainWindow(true);
            }

            return saveSucceeded;
        }

        /// <summary>
        /// Stamps SavedDate on ContentDefinition items only, matching the type name without regard
        /// to case; other items are left alone and a null sequence does nothing. Each item gets its
        /// own DateTime.Now, not the shared saveDateTime of the caller.
        /// </summary>
        private static void SetSavedDateProperty(IEnumerable<IInformationItem> itemsToSave)
        {
            if (itemsToSave != null)
            {
                foreach (IInformationItem ci in itemsToSave)
                {
                    if (string.Compare(ci.ItemTypeName, "ContentDefinition", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        ci.SetValue("SavedDate", DateTime.Now);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when a Job linked to the items has an Order that counts as sent and belongs
        /// either to this plugin's parent app or to no app.
        /// </summary>
        private bool CheckSaveAsRequired(IList<IInformationItem> itemsToCheck, SaveMode saveMode, string pluginParentAppName)
        {
            bool saveAsRequired = false;

            // OR-ing with SaveAllServersOff leaves the value unchanged only when saveMode has no
            // flag bits outside SaveAllServersOff; for example, saveMode equal to
            // SaveAllServersOff skips the check and returns false.
            if ((saveMode | SaveMode.SaveAllServersOff) == SaveMode.SaveAllServersOff)
            {
                return false;
            }

            foreach (IInformationItem currItem in itemsToCheck)
            {
                var appRequestingSave = pluginParentAppName;

                IInformationItem jobItem = null;

                // The break ends the whole item loop, so no item listed after a ContentDefinition
                // is checked in this call.
                if (currItem.ItemType.Name == "ContentDefinition")
                {
                    //The check for whether any plugins require a save as should always use the "full encapsulation" of an information item so check should not be performed for a ContentDefinition and is handled seperately.
                    break;
                }
                else if (currItem.ItemType.Name == "Job")
                {
                    jobItem = currItem;
                }
                else
                {
                    // Any item that is neither a ContentDefinition nor a Job is checked through
                    // its nearest Job ancestor; if it has none, nothing is checked for it.
                    jobItem = currItem.FindAncestorOfType("Job");
                }


                if (jobItem != null)
                {
                    // Every Order under the job is examined; finding one sent order is enough.
                    foreach (IInformationItem orderItem in jobItem.FindMatchingItems(null, "Order", false, false))
                    {
                        string appPossessingOrder = orderItem.GetValueAsString("OrderedByApp", string.Empty);
                        // An order with no recorded app is first passed through
                        // CheckAndAssignExistingOrders on the job, and then its value is read
                        // again.
                        if (String.IsNullOrEmpty(appPossessingOrder))
                        {
                            CheckAndAssignExistingOrders(jobItem);
                            appPossessingOrder = orderItem.GetValueAsString("OrderedByApp", string.Empty);
                        }
                        OBLogger.WriteOBLog("CheckSaveAsRequired", "AppRequest = " + appRequestingSave + " AppPossessOrder = " + appPossessingOrder, 0);
                        // Orders held by a different app are skipped, so another application's
                        // sent order never forces a save-as here.
                        if (string.IsNullOrEmpty(appPossessingOrder) || appPossessingOrder == appRequestingSave)
                        {
                            DateTime orderCreationDate = orderItem.GetValueAsDateTime("OrderCreationDate", DateTime.MinValue);
                            DateTime dateSentDateTime = orderItem.GetValueAsDateTime("DateSent", DateTime.MinValue);
                            // DateSent must be later than the SQL Server minimum date and must not
                            // equal DateTime.MinValue, the default used when the value is missing.
                            // The break leaves only the order loop; the item loop goes on, but the
                            // result stays true.
                            if (dateSentDateTime > dateSentDateTime.MinValueSqlServer() && dateSentDateTime != DateTime.MinValue)
                            {
                                saveAsRequired = true;
                                break;
                            }
                        }
                    }
                }


            }

            return saveAsRequired;
        }

        /// <summary>
        /// Copies the items into the set; items already present are kept once.
        /// </summary>
        private void AddItemsToSet(IEnumerable<IInformationItem> sourceList, HashSet<IInformationItem> targetSet)
        {
            foreach (IInformationItem item in sourceList)
            {
                targetSet.Add(item);
            }
        }


        /// <summary>
        /// When saveAs is true and no plugin holds a dummy-patient job, the home plugin is saved
        /// silently with saveAs set and the other plugins are then saved through the save-as
        /// prompt. Otherwise, including a save-as request when a dummy patient is present, all
        /// plugins are saved silently.
        /// </summary>
        public void CheckAndSaveAllPlugins(bool saveAs)
        {
            IDSPlugin homePlugin = MainDocumentEditorPluginManager.HomePlugin;

            bool isDummyPatient = JobWithDummyPatient(homePlugin);
            
            if (saveAs && !isDummyPatient)
            {
                CheckAndSavePluginSilent(MainDocumentEditorPluginManager, homePlugin, "Plugin", true, SaveMode.Normal);
                CheckAndSaveAllPluginsWithSaveAsPrompt(homePlugin);
            }
            else
            {
                CheckAndSaveAllPluginsSilent(homePlugin);
            }
        }

        /// <summary>
        /// Scans the ordered plugins other than the home plugin and stops at the first one whose
        /// owned items belong to a dummy patient; it returns false when there is none.
        /// </summary>
        private bool JobWithDummyPatient(IDSPlugin homePlugin)
        {
            bool isDummyPatientSave = false;
            foreach (IDSPlugin plugin in MainDocumentEditorPluginManager.OrderedPlugins)
            {
                if (!plugin.Equals(homePlugin))
                {
                    isDummyPatientSave = JobWithDummyPatientFromPlugin(plugin);
                    if(isDummyPatientSave)
                    {
                        break;
                    }
                }
            }
            return isDummyPatientSave;
        }

        /// <summary>
        /// True when GetItemsBelongingToDummyPatient returns a non-null, non-empty list for this
        /// plugin's owned items.
        /// </summary>
        private bool JobWithDummyPatientFromPlugin(IDSPlugin plugin)
        { 
            bool dummyPatient = false;
            
            IList<IInformationItem> itemsOwned = GetOwnedInformationItemsForPlugin(plugin);
            IList<IInformationItem> keepBehavior = GetItemsBelongingToDummyPatient(itemsOwned);

            if (keepBehavior != null && keepBehavior.Count > 0)
            {
                dummyPatient = true;
            }

            return dummyPatient;
        }

        /// <summary>
        /// Saves the active plugin first and then each other non-home plugin, without the
        /// closed-job check or the save-as path. It returns only the result of the last plugin it
        /// attempted, not a combined result.
        /// </summary>
        private bool CheckAndSaveAllPluginsSilent(IDSPlugin homePlugin)
        {
            cancelSaving = false;
            bool result = false;
            IDSPlugin activePlugin = MainDocumentEditorPluginManager.GetActivePlugin();
            // The list is kept in a field so that UpdateRelatedPlugins can mark, during the loop,
            // the entries that share the branch just saved.
            pluginSaveList = SelectPluginsForSave(homePlugin, activePlugin);


            foreach (PluginSave plugin in pluginSaveList)
            {
                // Reset for each plugin, so only a cancel during the current plugin's validity
                // check stops the loop.
                cancelSaving = false;

                // Entries already marked Saved by an earlier plugin sharing the same branch are
                // skipped.
                if (!plugin.Saved)
                {
                    List<PluginSave> relatedPluginSaves = null;
                    if (plugin.BranchItem != null)
                    {
                        // Gathers the other entries with the same branch item Guid, so that their
                        // plugins are validated together with this one in
                        // CheckAndSavePluginSilent.
                        relatedPluginSaves = pluginSaveList.FindAll(x => x.BranchItem != null && x.BranchItem.Guid == plugin.BranchItem.Guid && !x.Plugin.Equals(plugin.Plugin));

                    }

                    result = CheckAndSavePluginSilent(MainDocumentEditorPluginManager, plugin.Plugin, "Plugin", false, SaveMode.Normal, relatedPluginSaves);
                    if (result)
                    {
                        UpdateRelatedPlugins(plugin, "Plugin");
                    }
                    // cancelSaving is set by CheckAndSavePluginSilent when the user declines the
                    // validity dialog, and that ends the whole loop.
                    if (cancelSaving)
                    {
                        break;
                    }
                }
            }
            // Cleared so that UpdateRelatedPlugins and UpdateSaveAsPluginList do nothing outside a
            // loop of this kind.
            pluginSaveList = null;
            return result;
        }

        /// <summary>
        /// Saves each plugin through CheckAndSavePlugin with saveAs set, so every branch is cloned.
        /// Plugins that share a branch are repointed to the same clone and not cloned again.
        /// </summary>
        private void CheckAndSaveAllPluginsWithSaveAsPrompt(IDSPlugin homePlugin)
        {
            cancelSaving = false;
            // Reset to null so that a result left over from an earlier run does not stop this
            // loop.
            idSelectionWindowResult = null;

            IDSPlugin activePlugin = MainDocumentEditorPluginManager.GetActivePlugin();
            pluginSaveList = SelectPluginsForSave(homePlugin, activePlugin);

            foreach (PluginSave plugin in pluginSaveList)
            {
                cancelSaving = false;

                // The nullable result stops the loop only when it holds a value other than true;
                // null or true lets the loop continue.
                if ((idSelectionWindowResult.HasValue) && (idSelectionWindowResult != true))
                {
                    break;
                }

                if (!plugin.Saved)
                {
                    // On success, SaveDataAs has already set ClonedItem and RelatedItemType on
                    // every entry sharing this branch, and UpdateRelatedPlugins then uses those
                    // values.
                    bool result = CheckAndSavePlugin(MainDocumentEditorPluginManager, plugin.Plugin, "Plugin", true, SaveMode.Normal);
                    if (result)
                    {
                        UpdateRelatedPlugins(plugin, "Plugin");
                    }
                    if (cancelSaving)
                    {
                        break;
                    }
                }
            }
            pluginSaveList = null;
        }

        /// <summary>
        /// Marks every other entry that shares this plugin's branch Guid as saved, then prepares
        /// its plugin, moves its items onto ClonedItem and reports its save as complete. In the
        /// silent path RelatedItemType is still empty from SelectPluginsForSave, so
        /// UpdatePluginItems does nothing and the plugins are only prepared and told the save
        /// finished.
        /// </summary>
        private void UpdateRelatedPlugins(PluginSave savePlugin, string saveScope)
        {
            if (pluginSaveList != null && savePlugin.BranchItem != null)
            {
                var relatedPluginSaves = pluginSaveList.FindAll(x => x.BranchItem != null && x.BranchItem.Guid == savePlugin.BranchItem.Guid && !x.Plugin.Equals(savePlugin.Plugin));
                foreach (PluginSave relatedPlugin in relatedPluginSaves)
                {
                    relatedPlugin.Saved = true;

                    PreparePluginForSave(relatedPlugin.Plugin, saveScope, true);
                    UpdatePluginItems(MainDocumentEditorPluginManager, relatedPlugin.Plugin, relatedPlugin.RelatedItemType, relatedPlugin.ClonedItem, relatedPlugin.BranchItem);
                    PluginSaveCompleted(MainDocumentEditorPluginManager, relatedPlugin.Plugin);
                }

            }

        }

        /// <summary>
        /// Records the clone on every list entry with this branch Guid, including the saving
        /// plugin's own entry, and marks each one Saved so the save-as loop does not clone it
        /// again.
        /// </summary>
        private void UpdateSaveAsPluginList(string relatedItemType, IInformationItem branchItem, IInformationItem clonedItem)
        {
            if (pluginSaveList != null && pluginSaveList.Count > 0)
            {
                var relatedPluginSaves = pluginSaveList.FindAll(x => x.BranchItem != null && x.BranchItem.Guid == branchItem.Guid);
                foreach (PluginSave relatedPlugin in relatedPluginSaves)
                {
                    relatedPlugin.Saved = true;
                    relatedPlugin.RelatedItemType = relatedItemType;
                    relatedPlugin.ClonedItem = clonedItem;
                }
            }
        }

        /// <summary>
        /// Lists the active plugin first, then every ordered plugin except the home and active
        /// ones; the home plugin appears only when it is the active plugin. The item type from
        /// FindBranchItem is discarded, and every entry starts with an empty RelatedItemType and a
        /// null ClonedItem.
        /// </summary>
        private List<PluginSave> SelectPluginsForSave(IDSPlugin homePlugin, IDSPlugin activePlugin)
        {
            List<PluginSave> plugins = new List<PluginSave>();

            string relatedItemType;
            IInformationItem branchItem = FindBranchItem(activePlugin, out relatedItemType);
            PluginSave plugin = new PluginSave()
            {
                Plugin = activePlugin,
                BranchItem = branchItem,
                ClonedItem = null,
                RelatedItemType = string.Empty,
                Saved = false
            };
            plugins.Add(plugin);


            foreach (IDSPlugin p in MainDocumentEditorPluginManager.OrderedPlugins)
            {
                if (!p.Equals(homePlugin) && !p.Equals(activePlugin))
                {
                    branchItem = FindBranchItem(p, out relatedItemType);

                    plugin = new PluginSave()
                    {
                        Plugin = p,
                        BranchItem = branchItem,
                        ClonedItem = null,
                        RelatedItemType = string.Empty,
                        Saved = false
                    };

                    plugins.Add(plugin);
                }
            }

            return plugins;
        }

        /// <summary>
        /// A save-as with a dummy-patient job goes through the silent path: no closed-job check,
        /// and SavePluginData runs instead of a clone. Any other request goes to the overload that
        /// uses the main plugin manager.
        /// </summary>
        public bool CheckAndSaveCurrentPlugin(bool saveAs)
        {
            if (JobWithDummyPatient(this.HomeDocumentEditorPlugin) && saveAs)
            {
                IDSPlugin activePlugin = MainDocumentEditorPluginManager.GetActivePlugin();
                return this.CheckAndSavePluginSilent(MainDocumentEditorPluginManager, activePlugin, "Plugin", true, SaveMode.Normal);
            }
            else
            {
                return this.CheckAndSaveCurrentPlugin(MainDocumentEditorPluginManager, saveAs);
            }
            
        }

        /// <summary>
        /// Returns false for the first plugin that is not allowed to save and has a job; jobItem
        /// then holds that job. If every plugin passes, jobItem keeps the value from the last
        /// plugin checked, and an empty list gives true with a null job.
        /// </summary>
        private bool ClosedJobSaveAllowed(IEnumerable<IDSPlugin>plugins, out IInformationItem jobItem)
        {
            bool result = true;
            jobItem = null;
            foreach (var plugin in plugins)
            {
                if ((!ClosedJobSaveAllowed(plugin, out jobItem)) && (jobItem != null))
                {
                    result = false;
                    break;
                }
            }
            return result;

        }

        /// <summary>
        /// Returns true if the user may modify all closed jobs. Otherwise it returns true when the
        /// plugin has a job that is open, or when the plugin is JobDetailEditor, or when the
        /// current user is linked to the job's patient and may modify their own closed jobs. With
        /// no Authoriser, or no job found, it returns false with a null jobItem, and callers only
        /// block when a job is present.
        /// </summary>
        private bool ClosedJobSaveAllowed(IDSPlugin plugin, out IInformationItem jobItem)
        {

            bool result = false;
            jobItem = null;

            if (Authoriser == null)
            {
                return result;
            }

            bool allowJobModification = Authoriser.IsAuthorisedTo("AllowModifyClosedJobs_All");
            bool allowJobTakeOwnershipModification = Authoriser.IsAuthorisedTo("AllowModifyClosedJobs_Own");

            IList<IInformationItem> itemsOwned = GetOwnedInformationItemsForPlugin(plugin);
            // Owned items are searched first; the suppressing-children items are tried only if
            // that finds no job.
            jobItem = GetJobItem(itemsOwned);

            // If we haven't found a job in the saved items, then look at the items without children,
            // i.e. try to discover whether we are editing a job or not.
            if (itemsOwned.Count == 0 || jobItem == null)
            {
                itemsOwned = GetOwnedInformationItemsSuppressingChildrenForPlugin(plugin);
                jobItem = GetJobItem(itemsOwned);
            }


            if (!allowJobModification)
            {
                if (jobItem != null)
                {
                    result = true;
                    if ((plugin.Name != "JobDetailEditor") && JobIsClosed(jobItem))
                    {
                        result = false;
                        if (JobOwnerGuid(jobItem) != Guid.Empty)
                        {
                            if (allowJobTakeOwnershipModification)
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns the first item that is a Job, or else the first Job ancestor of an item, in list
        /// order; it returns null for an empty list or when no item is linked to a job.
        /// </summary>
        private IInformationItem GetJobItem(IEnumerable<IInformationItem> itemsList)
        {
            IInformationItem jobItem = null;


            foreach (IInformationItem item in itemsList)
            {
                if (item.ItemType.Name == "Job")
                {
                    jobItem = item;
                }
                else
                {
                    jobItem = item.FindAncestorOfType("Job");
                }
                if (jobItem != null)
                {
                    break;
                }
            }

            return jobItem;
        }

        /// <summary>
        /// Adds the job's display string under the translated text and uses the owner window as the
        /// message box parent when one is given.
        /// </summary>
        private void SaveClosedJobMessage(IInformationItem jobItem, Window owner)
        {
            string message = Translations[5016, "This job is closed. Changes must be saved under a new name."].TextWithFullStop;

            if (jobItem != null)
            {
                message += System.Environment.NewLine + System.Environment.NewLine + jobItem.SimpleDisplayString;
            }
            if (owner != null)
            {
                MessageBox.Show(owner, message, Translations[5000, "Data not saved"].Text, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBox.Show(message, Translations[5000, "Data not saved"].Text, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Same message as SaveClosedJobMessage, but with OK and Cancel, and it returns the button
        /// the user chose.
        /// </summary>
        private MessageBoxResult SaveClosedJobMessageWithOkCancel(IInformationItem jobItem, Window owner)
        {
            MessageBoxResult result = MessageBoxResult.Cancel;
            string message = Translations[5016, "This job is closed. Changes must be saved under a new name."].TextWithFullStop;

            if (jobItem != null)
            {
                message += System.Environment.NewLine + System.Environment.NewLine + jobItem.SimpleDisplayString;
            }
            if (owner != null)
            {
                result = MessageBox.Show(owner, message, Translations[5000, "Data not saved"].Text, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
            }
            else
            {
                result = MessageBox.Show(message, Translations[5000, "Data not saved"].Text, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
            }

            return result;
        }

        /// <summary>
        /// Returns the current user's Guid when it appears among the Guids of users linked to the
        /// job's Patient ancestor, and Guid.Empty otherwise; the closed-job check uses this to
        /// decide whether the user owns the job.
        /// </summary>
        private Guid JobOwnerGuid(IInformationItem jobItem)
        {
            Guid ownerGuid = Guid.Empty;

            if (jobItem != null)
            {
                IOBUser currentUser = Authoriser.User;
                IInformationItem currentPatient = jobItem.FindAncestorOfType("Patient");

                foreach (Guid ag in currentPatient.AssociatedUserGuids)
                {
                    if (currentUser.Guid == ag)
                    {
                        ownerGuid = ag;
                        break;
                    }
                }
            }

            return ownerGuid;
        }

        /// <summary>
        /// A job without a Status item, or without a set IsClosed value, counts as open.
        /// </summary>
        static private bool JobIsClosed(IInformationItem jobItem)
        {
            bool result = false;

            IInformationItem statusItem = jobItem.GetItem("Status", "Status", true);
            if (statusItem != null)
            {
                result = statusItem.GetValueAsBool("IsClosed", false);
            }
            return result;
        }

        /// <summary>
        /// Clears IsClosed on the job's Status item; it does nothing when the job or its status is
        /// missing.
        /// </summary>
        static private void OpenJob(IInformationItem jobItem)
        {
            if (jobItem != null)
            {
                IInformationItem statusItem = jobItem.GetItem("Status", "Status", false);
                if (statusItem != null)
                {
                    statusItem.SetValue("IsClosed", false);
                }
            }
        }

        public bool CheckAndSaveCurrentPlugin(DSPluginManager whichPluginManager, bool saveAs)
        {
            IDSPlugin currentPlugin = whichPluginManager.GetActivePlugin();
            return CheckAndSavePlugin(whichPluginManager, currentPlugin, "Plugin", saveAs, SaveMode.Normal);
        }

        public bool CheckAndSavePlugin(IDSPlugin plugin, string saveScope, bool saveAs)
        {
            return CheckAndSavePlugin(MainDocumentEditorPluginManager, plugin, saveScope, saveAs);
        }

        /// <summary>
        /// Saves one plugin without the closed-job check and always through SavePluginData; saveAs
        /// only goes to the permission and validity checks. When related entries are given, their
        /// plugins and this one are validated as one deduplicated set, with this plugin passed as
        /// the main one.
        /// </summary>
        private bool CheckAndSavePluginSilent(DSPluginManager whichPluginManager, IDSPlugin plugin, string saveScope, bool saveAs, SaveMode saveMode = SaveMode.Normal, List<PluginSave> relatedPluginSaves = null)
        {


            bool saveSucceeded = false;
            if (CheckSavePluginAllowed(plugin, saveScope, saveAs))
            {
                PrepareLegacyPluginForSaveAttempt(plugin, saveScope, true);

                bool allowSaveUsingLegacyData;
                if (relatedPluginSaves != null)
                {
                    HashSet<IDSPlugin> pluginSet = new HashSet<IDSPlugin>();
                    pluginSet.Add(plugin);
                    foreach (PluginSave relatedPlugin in relatedPluginSaves)
                    {
                        pluginSet.Add(relatedPlugin.Plugin);
                    }

                    allowSaveUsingLegacyData = whichPluginManager.CheckPluginValidityAcceptableToUser(pluginSet.ToList(), false, false, saveAs, plugin);
                }
                else
                {
                    allowSaveUsingLegacyData = whichPluginManager.CheckPluginValidityAcceptableToUser(plugin, false, saveAs);
                }
                // A declined validity dialog sets cancelSaving, which the save-all loops read to
                // stop.
                cancelSaving = !allowSaveUsingLegacyData;

                if (allowSaveUsingLegacyData)
                {
                    saveSucceeded = SavePluginData(whichPluginManager, plugin, saveScope, true, saveMode);
                    if (saveSucceeded)
                    {
                        OBLogger.WriteOBLog("Save Process", "Save succeeded for plugin " + plugin, -1);
                    }
                    else
                    {
                        OBLogger.WriteOBLog("Save Process", "Save FAILED for plugin " + plugin, -1);
                    }
                }
            }

            return saveSucceeded;

        }

        /// <summary>
        /// A normal save of a job that is closed and not editable shows a message and returns
        /// false. A save-as skips that check, because it writes to a clone. After the permission
        /// check passes, the plugin is validated and then cloned or saved in place.
        /// </summary>
        public bool CheckAndSavePlugin(DSPluginManager whichPluginManager, IDSPlugin plugin, string saveScope, bool saveAs, SaveMode saveMode = SaveMode.Normal)
        {
            bool saveSucceeded = false;
            IInformationItem jobItem;
            // ClosedJobSaveAllowed returns false with a null job when no job is found, so the
            // jobItem test lets saves of plugins without a job go ahead.
            if (!saveAs && !ClosedJobSaveAllowed(plugin, out jobItem) && (jobItem != null))
            {
                SaveClosedJobMessage(jobItem, Window.GetWindow((DependencyObject)this));
                return false;
            }

            if (CheckSavePluginAllowed(plugin, saveScope, saveAs))
            {
                PrepareLegacyPluginForSaveAttempt(plugin, saveScope, true);

                // Checks validity on the plugin passed in.
                bool allowSaveUsingLegacyData = whichPluginManager.CheckPluginValidityAcceptableToUser(plugin, false, saveAs);
                cancelSaving = !allowSaveUsingLegacyData;

                if (allowSaveUsingLegacyData)
                {
                    {
                        if (saveAs)
                        {
                            // The save-as is cloned only when PreparePluginForSave returns true;
                            // otherwise saveSucceeded stays false.
                            if (PreparePluginForSave(plugin, saveScope, true))
                            {
                                saveSucceeded = SaveDataAs(whichPluginManager, plugin, saveScope);
                            }
                        }
                        else
                        {
                            saveSucceeded = SavePluginData(whichPluginManager, plugin, saveScope, true, saveMode);
                            if (saveSucceeded)
                            {
                                OBLogger.WriteOBLog("Save Process", "Save succeeded for plugin " + plugin, -1);
                            }
                            else
                            {
                                OBLogger.WriteOBLog("Save Process", "Save FAILED for plugin " + plugin, -1);
                            }
                        }
                    }
                }
                else   // not allow saving using data in plugin
                {
                    OBLogger.WriteOBLog("Save Process", "Save ABANDONED for plugin " + plugin + ", due to user cancelling validation dialog.", -1);
                }
                // Runs whenever the permission check passed, whether the save succeeded, failed or
                // was declined, matching PrepareLegacyPluginForSaveAttempt above.
                InformLegacyPluginSaveAttemptComplete(plugin);  
            }
            return saveSucceeded;

        }

        /// <summary>
        /// Sends the plugin a LegacySaveAttemptComplete action and returns true even when the
        /// plugin is null.
        /// </summary>
        public virtual bool InformLegacyPluginSaveAttemptComplete(IDSPlugin plugin)
        {
            if (plugin != null)
            {
                var response = plugin.CreateAction("LegacySaveAttemptComplete");
                plugin.PerformAction(response);
            }
            return true;
        }

        /// <summary>
        /// Succeeds only when the plugin has a branch item and SaveBranchItem returns a clone of
        /// it. The plugin's items are then pointed at the clone, list entries on the same branch
        /// record the clone, the original gets RejectChanges, and the plugin is told the save is
        /// complete.
        /// </summary>
        private bool SaveDataAs(DSPluginManager whichPluginManager, IDSPlugin plugin, string saveScope)
        {
            bool result = false;
            if (plugin != null)
            {
                string relatedItemType;
                IInformationItem clonedItem = null;
                IInformationItem currentItem = FindBranchItem(plugin, out relatedItemType);
                if (currentItem != null)
                {
                  clonedItem = SaveBranchItem(currentItem, null, true, false, true);
                  

                }

                if (clonedItem != null)
                {
                    result = true;

                    UpdatePluginItems(whichPluginManager, plugin, relatedItemType, clonedItem, currentItem);
                    UpdateSaveAsPluginList(relatedItemType, currentItem, clonedItem);
                    currentItem.RejectChanges();
                    PluginSaveCompleted(whichPluginManager, plugin);
                }
            }
            return result;
        }

        private void PluginSaveCompleted(DSPluginManager whichPluginManager, IDSPlugin plugin)
        {
            IList<IDSPlugin> plugins = new List<IDSPlugin>();
            plugins.Add(plugin);
            whichPluginManager.InformPluginsSaveCompleted(plugins, true);
        }

        /// <summary>
        /// Does nothing when relatedItemType is empty. Otherwise it swaps the plugin's related item
        /// and then its Company, Patient, Device and Job child items from branchItem to clonedItem.
        /// </summary>
        private void UpdatePluginItems(DSPluginManager whichPluginManager, IDSPlugin plugin, string relatedItemType, IInformationItem clonedItem, IInformationItem branchItem)
        {
            //Only the item that's set for this plugin should be specifically set, the children all share the same object
            if (!string.IsNullOrEmpty(relatedItemType))
            {
                UpdatePluginGroupRelatedItems(whichPluginManager, plugin, branchItem, clonedItem, relatedItemType);
                UpdatePluginGroupRelatedChildItems(whichPluginManager, plugin, clonedItem, branchItem, "Company");
                UpdatePluginGroupRelatedChildItems(whichPluginManager, plugin, clonedItem, branchItem, "Patient");
                UpdatePluginGroupRelatedChildItems(whichPluginManager, plugin, clonedItem, branchItem, "Device");
                UpdatePluginGroupRelatedChildItems(whichPluginManager, plugin, clonedItem, branchItem, "Job");
            }
        }

        /// <summary>
        /// Asks the plugin for its related items and picks the branch in the order Job, then
        /// Device, then Patient, taking the first Guid that is not empty. When the action fails or
        /// no Guid is set, it returns null with an empty relatedItemType.
        /// </summary>
        private IInformationItem FindBranchItem(IDSPlugin plugin, out string relatedItemType)
        {
            IInformationItem currentItem = null;
            relatedItemType = string.Empty;
            IDSPluginActionResponse getRelatedItemsResponse = plugin.PerformAction("GetRelatedInformationItems");
            if (getRelatedItemsResponse.Result == ActionResult.Succeeded)
            {
                Guid relatedJobGuid = (Guid)getRelatedItemsResponse.GetResponseDataValue("Job", Guid.Empty);
                // Both Job branches set the same values, so a job Guid is chosen whatever
                // IsClassicMode is.
                if (relatedJobGuid != Guid.Empty && !IsClassicMode)
                {
                    relatedItemType = "Job";
                    currentItem = InformationManager.GetItem(relatedJobGuid);

                }
                else if (relatedJobGuid != System.Guid.Empty)
                {
                    {
                        relatedItemType = "Job";
                        currentItem = InformationManager.GetItem(relatedJobGuid);
                    }

                }
                else
                {
                    Guid relatedDeviceGuid = (Guid)getRelatedItemsResponse.GetResponseDataValue("Device", Guid.Empty);
                    if (relatedDeviceGuid != Guid.Empty)
                    {
                        relatedItemType = "Device";
                        currentItem = InformationManager.GetItem(relatedDeviceGuid);
                    }
                    else
                    {
                        Guid relatedPatientGuid = (Guid)getRelatedItemsResponse.GetResponseDataValue("Patient", Guid.Empty);
                        if (relatedPatientGuid != Guid.Empty)
                        {
                            relatedItemType = "Patient";
                            currentItem = InformationManager.GetItem(relatedPatientGuid);
                        }
                    }
                }


            }

            return currentItem;
        }
    }
}
