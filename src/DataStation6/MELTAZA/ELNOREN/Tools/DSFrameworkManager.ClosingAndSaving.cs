/*
 * Decides whether open plugins hold unsaved changes, asks the user what to do, closes plugins and
 * saves information items together with their audit metadata for DSFrameworkManager. A plugin is
 * judged dirty either by asking it directly or by reading the dirty flags of the information items
 * whose guids it reports as owned. The dirty plugins are grouped by name and shown in a modal save
 * dialog, and the user's choice is returned. Closing runs in phases (permission, preparation,
 * optional rejection of changes, removal) and then activates the plugin nearest the closed
 * position. Saving writes through DataLayer, then stamps modification dates up the parent chain
 * under one sync guid. When service sync is enabled, it also records a sync change item that lists
 * the deleted items.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.WPF;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Jalroren;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.Data.SqlServerCe;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Printing;
using System.Drawing.Printing;

namespace MELTAZA.ELNOREN.Tools
{
    public partial class DSFrameworkManager : DependencyObject
    {
        #region CheckSaveRequiredMethodsPluginWise

        #region GeneralCheckSaveRequired

        /// <summary>
        /// Does the past check to ensure the user is OK to abandon changes to the dirty plugins, or to save the changes and continue.
        /// </summary>
        /// <param name="plugins">The plugins to check.</param>
        /// <returns>True if the plugins can be closed</returns>
        /// <param name="scope"></param>
        /// <param name="dirtyPlugins"></param>
        /// <param name="signablePlugins"></param>
        private SaveChangeOption CheckSaveRequiredForPlugins(IList<IDSPlugin> plugins, out IList<IDSPlugin> dirtyPlugins, out IList<IDSPlugin> signablePlugins, string scope)
        {
            SaveChangeOption resultSaveChange = SaveChangeOption.NoAction;

            dirtyPlugins = new List<IDSPlugin>();
            IList<ChangedDataItem> dirtyPluginDescriptions;
            // signablePlugins stays null unless the dirty plugins pass the closed-job check,
            // because only CheckSignPluginsAllowed fills it; callers must allow for null.
            signablePlugins = null;

            foreach (IDSPlugin checkPlugin in plugins)
            {
                IList<IInformationItem> ownedInfoItems = GetOwnedInformationItemsForPlugin(checkPlugin);
                IList<IInformationItem> ownedInfoItemsSuppressingChildren = GetOwnedInformationItemsSuppressingChildrenForPlugin(checkPlugin);
                bool pluginIsDirty;

                // A plugin that declares UseExplicitDirtyCheck answers for itself, and its owned
                // items are not examined even though they were fetched above.
                if (PluginRequiresExplicitDirtyCheck(checkPlugin))
                {
                    pluginIsDirty = CheckPluginDirtyExplicit(checkPlugin);
                    if (pluginIsDirty)
                    {
                        OBLogger.WriteOBLog("Save Process", "Data EXPLICITLY dirty for plugin " + checkPlugin + ".");
                    }
                }
                else
                {
                    // Check dirty status of the items the plugin had control over
                    pluginIsDirty = CheckItemsDirty(ownedInfoItems, true);
                    // Owned items are tested first with their sub-items counted
                    // (HasDirtyUnsignedData). Only if none is dirty are the children-suppressing
                    // items tested, and for those only their own local flag counts.
                    if (!pluginIsDirty)
                        pluginIsDirty = CheckItemsDirty(ownedInfoItemsSuppressingChildren, false);
                    if (pluginIsDirty)
                    {
                        OBLogger.WriteOBLog("Save Process", "Data IMPLICITLY dirty for plugin " + checkPlugin + ".");
                    }
                }

                // If it is dirty, add it to the list of dirty plugins.
                if (pluginIsDirty)
                {
                    dirtyPlugins.Add(checkPlugin);
                }
            }

            // With no dirty plugin the dialog is never shown and NoAction is returned, so an empty
            // plugins list also gives NoAction.
            if (dirtyPlugins.Count > 0)
            {
                IInformationItem unsavedClosedJob;
                // Signing is offered only when saving is allowed; the dialog lists the dirty
                // plugins grouped by GroupDisplayName.
                if (ClosedJobSaveAllowed(dirtyPlugins, out unsavedClosedJob))
                {
                    bool allowSigning = CheckSignPluginsAllowed(dirtyPlugins, out signablePlugins, scope);
                    dirtyPluginDescriptions = GetPluginDisplayNamesAsChangedItems(dirtyPlugins);
                    resultSaveChange = ShowChangedDataMessageBox(dirtyPluginDescriptions, allowSigning);
                    OBLogger.WriteOBLog("Save Process", "Data dirty for " + dirtyPlugins.Count + "/" + plugins.Count + " plugins.  User responded to save question: " + resultSaveChange.ToString());
                }
                else
                {
                    // When saving is refused and a closed job is reported, the user can only
                    // cancel (Cancel) or go on without saving (any other answer gives NoSave). If
                    // no job is reported, the result stays NoAction even though plugins are dirty.
                    if (unsavedClosedJob != null)
                    {
                        MessageBoxResult messageDialogOutcome = SaveClosedJobMessageWithOkCancel(unsavedClosedJob, Window.GetWindow(this));
                        if (messageDialogOutcome == MessageBoxResult.Cancel)
                        {
                            resultSaveChange = SaveChangeOption.Cancel;
                        }
                        else
                        {
                            resultSaveChange = SaveChangeOption.NoSave;
                        }
                        OBLogger.WriteOBLog("Save Process", "Saving of closed job not allowed for any of " + plugins.Count + " plugins");
                    }
                }
            }
            else
            {
                resultSaveChange = SaveChangeOption.NoAction;
                OBLogger.WriteOBLog("Save Process", "Data not dirty for any of " + plugins.Count + " plugins");
            }

            return resultSaveChange;
        }
        #endregion
            #region SpecificMethodsPerformed

        /// <summary>
        /// Sends a GetStatus action carrying CheckDirtyExplicit=true and reads IsDirtyExplicit,
        /// with false as the fallback; a null plugin also gives false.
        /// </summary>
        private bool CheckPluginDirtyExplicit(IDSPlugin dsPlugin)
        {
            bool result = false;

            if (dsPlugin != null)
            {
                IDSPluginAction isDirtyCheckAction = dsPlugin.CreateAction("GetStatus");
                isDirtyCheckAction.SetActionDataValue("CheckDirtyExplicit", true);
                result = (bool)dsPlugin.PerformAction(isDirtyCheckAction).GetResponseDataValue("IsDirtyExplicit", false);
            }

            return result;
        }

        /// <summary>
        /// Reads UseExplicitDirtyCheck from a plain GetStatus response. False, which is also the
        /// answer for a null plugin, means dirtiness is judged from the plugin's owned information
        /// items instead.
        /// </summary>
        private bool PluginRequiresExplicitDirtyCheck(IDSPlugin dsPlugin)
        {
            bool result = false;

            if (dsPlugin != null)
            {
                result = (bool)(dsPlugin.PerformAction("GetStatus").GetResponseDataValue("UseExplicitDirtyCheck", false));
            }

            return result;
        }

        private SaveChangeOption ShowChangedDataMessageBox(IList<ChangedDataItem> changedItems, bool allowSigning)
        {
            SaveChangeOption resultSaveChange;

            // Ask user what they would like to do
            SaveDataMessageWindow saveDataMessages = new SaveDataMessageWindow();
            // The list is copied into an ObservableCollection for the dialog to bind to, so later
            // changes to changedItems do not reach it.
            saveDataMessages.Changes = new ObservableCollection<ChangedDataItem>(changedItems);
            //Check if Signing option is to be enabled
            saveDataMessages.AllowSigning = allowSigning;
            // Owning the dialog to the main window keeps it above that window; without a main
            // window it opens unowned.
            if (MainWindow != null)
            {
                saveDataMessages.Owner = MainWindow;
            }
            // Each label is looked up by an id paired with its default text, in the order SetText
            // expects: title, heading, question, then a caption and tooltip for each of the four
            // choices.
            saveDataMessages.SetText(Translations[5000, "Data not saved"].Text, Translations[5003, "Some data has been changed"].Text, Translations[5004, "What would you like to do with these changes?"].Text, Translations[5005, "Save and Sign"].Text, Translations[5009, "Sign all documents that can be signed"].Text, Translations[5006, "Save"].Text, Translations[5010, "Save all documents without signing any of them"].Text, Translations[5007, "Don't Save"].Text, Translations[5011, "Discard the changes to all documents without saving them"].Text, Translations[5008, "Cancel"].Text, Translations[5012, "Return to the documents without saving or discarding changes"].Text);

            // Clear the override cursor whilst the dialog is shown, then restore it
            Cursor lastCursor = Mouse.OverrideCursor;
            // ShowDialog blocks until the user picks an option, and the override cursor is cleared
            // for that time so the pointer over the dialog is not the application-wide one.
            // Restoring it afterwards puts any pending busy cursor back.
            Mouse.OverrideCursor = null;
            saveDataMessages.ShowDialog();
            Mouse.OverrideCursor = lastCursor;

            // The option is whatever the dialog recorded when it closed; closing it without
            // pressing a button leaves the dialog's own default value.
            resultSaveChange = saveDataMessages.SaveChangeOption;
            return resultSaveChange;
        }

        /// <summary>
        /// Builds a plain-text list: a blank line and "Group:" per group, then one tab-indented
        /// name per plugin. For example, A and B in G1 and C in G2 give two blocks, G1 with A and B
        /// and G2 with C, in order of first appearance.
        /// </summary>
        private string GetPluginDisplayNamesForMessageBox(IList<IDSPlugin> plugins)
        {
            string dirtyPluginDescriptions = "";

            // Group all the dirty plugins together based off their group name
            foreach (IGrouping<string, IDSPlugin> pluginGroup in plugins.GroupBy(x => x.GroupDisplayName))
            {
                dirtyPluginDescriptions += Environment.NewLine + Environment.NewLine + pluginGroup.First().GroupDisplayName + ":";
                foreach (IDSPlugin plugin in pluginGroup)
                {
                    dirtyPluginDescriptions += Environment.NewLine + "\t" + plugin.DisplayName;
                }
            }
            return dirtyPluginDescriptions;
        }

        /// <summary>
        /// Produces one header item per GroupDisplayName with its plugins as sub-changes, the tree
        /// shown by ShowChangedDataMessageBox; group order follows the first plugin seen in each
        /// group.
        /// </summary>
        private IList<ChangedDataItem> GetPluginDisplayNamesAsChangedItems(IList<IDSPlugin> plugins)
        {
            IList<ChangedDataItem> changedItems = new List<ChangedDataItem>();

            // Group all the dirty plugins together based off their group name
            foreach (IGrouping<string, IDSPlugin> pluginGroup in plugins.GroupBy(x => x.GroupDisplayName))
            {
                string pluginGroupName = pluginGroup.First().GroupDisplayName;
                ChangedDataItem dataItem = new ChangedDataItem { Description = pluginGroupName, IsHeader = true };
                // Only a non-empty group name makes the header visible; an unnamed group keeps the
                // item's default CanShow, while its plugins are still listed beneath it.
                if (!string.IsNullOrEmpty(pluginGroupName))
                {
                    dataItem.CanShow = true;
                }
                changedItems.Add(dataItem);
                foreach (IDSPlugin plugin in pluginGroup)
                {
                    bool displayItem = true;
                    // A plugin may hide itself from the dialog through IncludeInSaveDialog. If
                    // GetDisplayOptions does not report PerformedOK, the plugin is shown.
                    IDSPluginActionResponse hintAction = plugin.PerformAction("GetDisplayOptions");
                    if (hintAction.Result == ActionResult.PerformedOK)
                    {
                        displayItem = (bool)hintAction.GetResponseDataValue("IncludeInSaveDialog", true);
                    }
                    dataItem.SubChanges.Add(new ChangedDataItem { Description = plugin.DisplayName, CanShow = displayItem });
                }
            }

            return changedItems;
        }

        /// <summary>
        /// Single-plugin form of the check. It judges dirtiness only from the owned items (no
        /// explicit GetStatus check and no closed-job check), and signing is judged with the
        /// "Plugin" scope.
        /// </summary>
        private SaveChangeOption CheckSaveRequiredForPlugin(IDSPlugin plugin)
        {
            SaveChangeOption resultSaveChange = SaveChangeOption.NoAction;
            IList<ChangedDataItem> dirtyPluginDescriptions;

            IList<IInformationItem> ownedInfoItems = GetOwnedInformationItemsForPlugin(plugin);
            IList<IInformationItem> ownedInfoItemsSuppressingChildren = GetOwnedInformationItemsSuppressingChildrenForPlugin(plugin);

            // Check dirty status of the items the plugin had control over
            bool pluginIsDirty = CheckItemsDirty(ownedInfoItems, true);
            if (!pluginIsDirty)
                pluginIsDirty = CheckItemsDirty(ownedInfoItemsSuppressingChildren, false);


            if (pluginIsDirty)
            {
                IList<IDSPlugin> dirtyPlugins = new List<IDSPlugin>();
                dirtyPlugins.Add(plugin);
                dirtyPluginDescriptions = GetPluginDisplayNamesAsChangedItems(dirtyPlugins);

                bool allowSigning = CheckSignPluginAllowed(plugin, "Plugin");
                resultSaveChange = ShowChangedDataMessageBox(dirtyPluginDescriptions, allowSigning);
                OBLogger.WriteOBLog("Save Process", "Data dirty for plugin " + plugin + ".  User responded to save question: " + resultSaveChange.ToString());

            }
            else
            {
                resultSaveChange = SaveChangeOption.NoAction;
                OBLogger.WriteOBLog("Save Process", "Data not dirty for plugin " + plugin);
            }

            return resultSaveChange;
        }

        /// <summary>
        /// Returns true at the first dirty item, so an empty list gives false. With includeSubItems
        /// the item's HasDirtyUnsignedData is read, otherwise only IsLocallyDirty.
        /// </summary>
        private bool CheckItemsDirty(IList<IInformationItem> items, bool includeSubItems)
        {
            // And check the dirty data
            bool dirty = false;
            foreach (IInformationItem informationItem in items)
            {
                if (includeSubItems)
                {
                    if (informationItem.HasDirtyUnsignedData)
                    {
                        dirty = true;
                        break;
                    }
                }
                else
                {
                    if (informationItem.IsLocallyDirty)
                    {
                        dirty = true;
                        break;
                    }
                }
            }
            return dirty;
        }

        #endregion


        /// <summary>
        /// Convenience overload that closes within the main document editor's plugin manager and
        /// keeps pending changes.
        /// </summary>
        public bool CheckAndClosePlugins(IList<IDSPlugin> pluginsToClose, string closeScope)
        {
            return CheckAndClosePlugins(MainDocumentEditorPluginManager, pluginsToClose, closeScope, false);
        }

        /// <summary>
        /// Closing is all-or-nothing across the list: every plugin must pass each phase before any
        /// is removed, and a refusal in any phase sends InformCloseCancelled to all of them,
        /// including those that had already agreed.
        /// </summary>
        public bool CheckAndClosePlugins(DSPluginManager whichPluginManager, IList<IDSPlugin> pluginsToClose,
            string closeScope, bool rejectChanges )
        {
            bool success = false;

            if (pluginsToClose != null)
            {
                // Check whether we are allowed to close the plugins
                bool closeAllowed = true;
                foreach (IDSPlugin plugin in pluginsToClose)
                {
                    // The loop stops at the first refusal, so plugins after it are never asked in
                    // this phase.
                    closeAllowed = CheckClosePluginAllowed(plugin, closeScope);
                    if (closeAllowed)
                    {
                        // Group and MainApp closes add a group-close preparation step that can
                        // also refuse, before the ordinary per-plugin preparation below.
                        if (closeScope == "Group" || closeScope == "MainApp")
                        {
                            closeAllowed = PreparePluginForGroupClose(plugin, closeScope);
                        }

                    }
                    if (closeAllowed == false)
                    {
                        break;
                    }
                }

                // Tell the plugins to do necessary preparations to close
                if (closeAllowed)
                {
                    foreach (IDSPlugin plugin in pluginsToClose)
                    {
                        closeAllowed = PreparePluginForClose(plugin, closeScope);
                        if (closeAllowed == false)
                        {
                            break;
                        }
                    }
                }

                // Go ahead and reject changes
                if (closeAllowed)
                {
                    // Changes are rejected only after every plugin agreed to close, so a cancelled
                    // close leaves the edits in place.
                    if (rejectChanges)
                    {
                        RejectChangesForPlugins(pluginsToClose);
                    }

                    success = ClosePlugins(whichPluginManager, pluginsToClose, closeScope);
                    if (success)
                    {
                        // The viewable-plugins list is refreshed only after a successful close,
                        // and only if a method has been assigned.
                        if (PopulatePluginsViewableListMethod != null)
                        {
                            PopulatePluginsViewableListMethod();
                        }
                        OBLogger.WriteOBLog("Close Process", "Closed " + pluginsToClose.Count + " plugins successfully");
                    }
                    else
                    {
                        OBLogger.WriteOBLog("Close Process", "Failed to close " + pluginsToClose.Count);
                    }
                }

                // Inform that close has cancelled
                else
                {
                    foreach (IDSPlugin plugin in pluginsToClose)
                    {
                        plugin.PerformAction("InformCloseCancelled");
                    }
                }
            }

            return success;
        }

        public bool CheckAndClosePlugin(IDSPlugin pluginToClose, string closeScope)
        {
            return CheckAndClosePlugin(MainDocumentEditorPluginManager, pluginToClose, closeScope);
        }

        /// <summary>
        /// Same phases as the list form but for one plugin: no group-close preparation and no
        /// change rejection, and removal goes through ClosePlugin.
        /// </summary>
        public bool CheckAndClosePlugin(DSPluginManager whichPluginManager, IDSPlugin pluginToClose, string closeScope)
        {
            bool success = false;

            if (pluginToClose != null)
            {
                // Check whether we are allowed to close
                bool closeAllowed = CheckClosePluginAllowed(pluginToClose, closeScope);

                // Tell the plugin to do necessary preparations to close
                if (closeAllowed)
                {
                    closeAllowed = PreparePluginForClose(pluginToClose, closeScope);
                }

                // Go ahead and close
                if (closeAllowed)
                {
                    // ClosePlugin raises PluginClosed but does not send InformClosed, unlike
                    // ClosePlugins.
                    success = ClosePlugin(whichPluginManager, pluginToClose);
                    if (success)
                    {
                        OBLogger.WriteOBLog("Close Process", "Closed plugin " + pluginToClose + " successfully");
                    }
                    else
                    {
                        OBLogger.WriteOBLog("Close Process", "Failed to close " + pluginToClose);
                    }
                }

                // Inform that close has cancelled
                else
                {
                    pluginToClose.PerformAction("InformCloseCancelled");
                }
            }

            return success;
        }

        /// <summary>
        /// Removes one plugin without any permission checks. If it was active, it is first told
        /// SetInactive with NextActive null, and afterwards the plugin now at its old index is
        /// activated.
        /// </summary>
        public bool ClosePlugin(DSPluginManager whichPluginManager, IDSPlugin pluginToClose)
        {
            bool activePluginDetermined = false;
            bool success = false;

            if (pluginToClose != null)
            {
                if (whichPluginManager.GetActivePlugin() == pluginToClose)
                {
                    activePluginDetermined = true;
                }

                // The position is read before RemovePlugin, while the plugin is still held by the
                // manager.
                int originalClosingPosition = whichPluginManager.GetPluginPosition(pluginToClose);

                if (activePluginDetermined)
                {
                    IDSPluginAction setInactiveAction = pluginToClose.CreateAction("SetInactive");
                    setInactiveAction.SetActionDataValue("NextActive", null);
                    pluginToClose.PerformAction(setInactiveAction);
                }

                whichPluginManager.RemovePlugin(pluginToClose);
                // success is set once removal has run, so this method returns false only for a
                // null plugin.
                OnPluginClosed(new PluginRelatedEventArgs(pluginToClose));
                success = true;

                if (activePluginDetermined)
                {
                    SelectClosestPluginToPosition(whichPluginManager, originalClosingPosition);
                }
            }

            return success;
        }

        /// <summary>
        /// Removes every listed plugin without permission checks. If the active plugin is among
        /// them, focus moves afterwards to the plugin nearest the active plugin's old position.
        /// </summary>
        public bool ClosePlugins(DSPluginManager whichPluginManager, IList<IDSPlugin> pluginsToClose, string scope)
        {
            bool activePluginDetermined = false;
            bool success = false;

            if (pluginsToClose != null)
            {
                IDSPlugin currentPlugin = whichPluginManager.GetActivePlugin();

                if (pluginsToClose.Contains(currentPlugin))
                {
                    activePluginDetermined = true;
                }

                // The active plugin's index is captured before any removal; it is used only when
                // that plugin is in the list.
                int originalClosingPosition = whichPluginManager.GetPluginPosition(currentPlugin);

                foreach (IDSPlugin pluginToClose in pluginsToClose)
                {
                    if (pluginToClose == currentPlugin)
                    {
                        IDSPluginAction setInactiveAction = currentPlugin.CreateAction("SetInactive");
                        setInactiveAction.SetActionDataValue("NextActive", null);
                        currentPlugin.PerformAction(setInactiveAction);
                    }
                    whichPluginManager.RemovePlugin(pluginToClose);
                    // Each removed plugin is sent InformClosed after it has left the manager.
                    pluginToClose.PerformAction("InformClosed");
                    // Don't raise events in a Main App close
                    if (scope != "MainApp")
                    {
                        // During a MainApp close the PluginClosed event is not raised, so its
                        // listeners see no per-plugin close.
                        OnPluginClosed(new PluginRelatedEventArgs(pluginToClose));
                    }
                }

                success = true;

                if (activePluginDetermined)
                {
                    SelectClosestPluginToPosition(whichPluginManager, originalClosingPosition);
                }
            }

            return success;
        }

        /// <summary>
        /// Picks the index to activate after removal. An index still within range is kept; if it
        /// equals the new count it steps back one; if it lies further out, the last index is used.
        /// For example, with 5 plugins, closing index 4 leaves count 4, and 4 is not above 4 but is
        /// above 3, so index 3 is used. With count 2 and index 4, the last index 1 is used. Nothing
        /// is activated when no plugin remains.
        /// </summary>
        private void SelectClosestPluginToPosition(DSPluginManager whichPluginManager, int pluginPosition)
        {
            int newFocusPluginPosition = pluginPosition;
            if (whichPluginManager.Plugins.Count > 0)
            {
                if (whichPluginManager.Plugins.Count <= newFocusPluginPosition)
                {
                    if (whichPluginManager.Plugins.Count > (newFocusPluginPosition - 1))
                    {
                        newFocusPluginPosition--;
                    }
                    else
                    {
                        newFocusPluginPosition = whichPluginManager.Plugins.Count - 1;
                    }
                }

                // Skip device selection plugin
                if ( newFocusPluginPosition > 0 && 
                   whichPluginManager.GetPluginPosition(DeviceSelectionPlugin) == newFocusPluginPosition)
                {
                    // Landing on the device selection plugin moves one step left; index 0 is kept
                    // even if it is that plugin, because no lower index exists.
                    newFocusPluginPosition--;
                }

                // The second argument is passed as false for every activation made here.
                whichPluginManager.ActivatePlugin(newFocusPluginPosition, false);
            }
        }

        /// <summary>
        /// Asks the plugin for GetOwnedInformationItemGuids and resolves each reported guid through
        /// InformationManager; a null plugin or a failed action gives an empty list.
        /// </summary>
        IList<IInformationItem> GetOwnedInformationItemsForPlugin(IDSPlugin currentlyActivePlugin)
        {
            IList<IInformationItem> ownedInformationItems = new List<IInformationItem>();
            if (currentlyActivePlugin != null)
            {
                IDSPluginActionResponse ownedItemsResponse = currentlyActivePlugin.PerformAction("GetOwnedInformationItemGuids");
                if (ownedItemsResponse.Result == ActionResult.PerformedOK)
                {
                    // The response carries a count plus indexed keys, so a count of 2 means
                    // OwnedInformationItemGuid0 and OwnedInformationItemGuid1 are read.
                    int itemCount = (int)ownedItemsResponse.GetResponseDataValue("OwnedInformationItemCount", 0);
                    for (int itemIndex = 0; itemIndex < itemCount; itemIndex++)
                    {
                        Guid itemGuid = (Guid)ownedItemsResponse.GetResponseDataValue("OwnedInformationItemGuid" + itemIndex, Guid.Empty);
                        IInformationItem ownedItem = InformationManager.GetItem(itemGuid);
                        // Guids that InformationManager cannot resolve, including the Guid.Empty
                        // fallback for a missing key, are skipped, so the list can be shorter than
                        // the reported count.
                        if (ownedItem != null)
                        {
                            ownedInformationItems.Add(ownedItem);
                        }
                    }
                }
            }
            return ownedInformationItems;
        }


        /// <summary>
        /// Gets the owned information items which must not have their child items saved when the plugin is closed
        /// </summary>
        /// <param name="currentlyActivePlugin"></param>
        /// <returns></returns>
        IList<IInformationItem> GetOwnedInformationItemsSuppressingChildrenForPlugin(IDSPlugin currentlyActivePlugin)
        {
            IList<IInformationItem> ownedInformationItems = new List<IInformationItem>();
            if (currentlyActivePlugin != null)
            {
                // The same GetOwnedInformationItemGuids action is performed again here, and this
                // time the OwnedInformationItemSuppressingChildren keys are read instead of the
                // plain owned ones.
                IDSPluginActionResponse ownedItemsResponse = currentlyActivePlugin.PerformAction("GetOwnedInformationItemGuids");
                if (ownedItemsResponse.Result == ActionResult.PerformedOK)
                {
                    int itemCount = (int)ownedItemsResponse.GetResponseDataValue("OwnedInformationItemSuppressingChildrenCount", 0);
                    for (int itemIndex = 0; itemIndex < itemCount; itemIndex++)
                    {
                        Guid itemGuid = (Guid)ownedItemsResponse.GetResponseDataValue("OwnedInformationItemSuppressingChildrenGuid" + itemIndex, Guid.Empty);
                        IInformationItem ownedItem = InformationManager.GetItem(itemGuid);
                        if (ownedItem != null)
                        {
                            ownedInformationItems.Add(ownedItem);
                        }
                    }
                }
            }
            return ownedInformationItems;
        }



        #endregion



        #region Save methods

        /// <summary>
        /// Saves one item through DataLayer, with sub-items unless saveSubItems is false. When
        /// autoSetModificationDate is true, it then stamps modification dates up the parent chain
        /// and records a sync change item; Success is returned once DataLayer reports success,
        /// whatever the metadata steps do.
        /// </summary>
        public SaveResult SaveData(IInformationItem itemToSave, bool saveSubItems, bool autoSetModificationDate = true, DateTime? modificationDate = null)
        {
            SaveResult saveResult = SaveResult.Failure;

            // DEBUG Output
            if (OBLogger.LogSeverityLevel <= 0)
            {
                if (!saveSubItems)
                    OBLogger.WriteOBLog("Datalayer Save", "Saving data for individual item: (" + itemToSave.Guid + ") " + itemToSave, 0);
                else
                    OBLogger.WriteOBLog("Datalayer Save", "Saving data below item: (" + itemToSave.Guid + ") " + itemToSave, 0);
            }

            // Prepare for audit trail
            IList<IInformationItem> deletedItemsForSync = null;
            // Deleted items are gathered before DataLayer.SaveData runs, so the list reflects the
            // deletion flags as they stood when the save was requested. Without
            // autoSetModificationDate the list stays null.
            if (autoSetModificationDate)
            {
                deletedItemsForSync = new List<IInformationItem>();
                GetDeletedItemsForSyncChange(itemToSave, deletedItemsForSync, true);
            }

            // Save
            bool success = DataLayer.SaveData(itemToSave, InformationManager.RootItem.Guid, !saveSubItems);

            if (success)
            {
                saveResult = SaveResult.Success;
            }
            
            // A missing modificationDate becomes the current local time and is used for every item
            // stamped in this call.
            if (modificationDate == null)
            {
                modificationDate = DateTime.Now;
            }

            if (success)
            {
                OBLogger.WriteOBLog("Datalayer Save", "Save completed", 0);
            }
            else
            {
                OBLogger.WriteOBLog("Datalayer Save", "Save failed for " + itemToSave.Guid, 1);
            }
            
            // Now set the modification date and save the sync data if applicable
            if (success && autoSetModificationDate)
            {
                // One fresh sync guid ties together all metadata written for this save, so the
                // sync change item below can refer to them as one change.
                Guid syncGuid = Guid.NewGuid();
                bool haveSetModified = SetModifiedDateForItem(itemToSave, true, modificationDate.Value, syncGuid);
                if (haveSetModified)
                {
                    // A sync record is written only if at least one metadata save succeeded, so a
                    // save that changed no dates leaves no sync entry.
                    SaveSyncData(syncGuid, deletedItemsForSync);
                }
            }
            return saveResult;
        }

        /// <summary>
        /// Does nothing unless SyncViaServiceEnabled is set, or if the sync root cannot be obtained
        /// because SiteRootItem is not assigned yet.
        /// </summary>
        private void SaveSyncData(Guid syncGuid, IList<IInformationItem> associatedDeletedItems = null)
        {
            if (SyncViaServiceEnabled)
            {
                EnsureSyncRootItemExists();

                if (SyncRootItem != null)
                {
                    // The change item uses the same guid that was written into the changed
                    // metadata as SyncGuid, and that guid also serves as its name.
                    IInformationItem newSyncItem = InformationManager.CreateNewItem(syncGuid, syncGuid.ToString(), "SyncChangeItem");

                    // The owner SID is recorded only when an authorised user is known; otherwise
                    // the change has no ChangeOwner value.
                    if ((Authoriser != null) && (Authoriser.User != null))
                        newSyncItem.SetValue("ChangeOwner", Authoriser.User.SID);

                    newSyncItem.SetValue("ChangeDate", DateTime.Now);

                    // UseOBDBService takes precedence over ConnectToSQLCE; if neither is set, no
                    // ChangeLocation is written.
                    if (UseOBDBService)
                        newSyncItem.SetValue("ChangeLocation", "S");
                    else if (ConnectToSQLCE)
                        newSyncItem.SetValue("ChangeLocation", "C");

                    InformationManager.AddItem(SyncRootItem, newSyncItem);
                    AddDeletedItemGuidsToSyncChange(newSyncItem, associatedDeletedItems);
                    // Saved with autoSetModificationDate false, which skips date stamping and
                    // SaveSyncData, so saving a sync record never creates another sync record.
                    SaveData(newSyncItem, true, false);
                }
            }
        }

        /// <summary>
        /// Adds a single DeletedItems detail child whose values are keyed by position, so three
        /// deleted items give keys "0", "1" and "2" holding their guids; nothing is added for a
        /// null or empty list.
        /// </summary>
        private void AddDeletedItemGuidsToSyncChange(IInformationItem syncChangeItem, IList<IInformationItem> associatedDeletedItems)
        {
            if (associatedDeletedItems != null &&
                associatedDeletedItems.Count > 0)
            {
                IInformationItem deletedItemsDetailItem = InformationManager.AddItem(syncChangeItem,
                    "DeletedItems", "SyncChangeDetail");

                int deletedIndex = 0;

                foreach (IInformationItem deletedItem in associatedDeletedItems)
                {
                    deletedItemsDetailItem.SetValue(deletedIndex.ToString(), deletedItem.Guid);
                    deletedIndex++;
                }
            }
        }

        private void GetDeletedItemsForSyncChange(IInformationItem item, IList<IInformationItem> deletedItems, bool checkParents = false)
        {
            if (checkParents)
            {
                // Only the top-level call walks the ancestors, nearest first, because the
                // recursive calls below use the default checkParents false and so each ancestor is
                // added once.
                IInformationItem checkingItem = item.Parent;
                while (checkingItem != null)
                {
                    if (checkingItem.IsDeleted)
                    {
                        deletedItems.Add(checkingItem);
                    }

                    checkingItem = checkingItem.Parent;
                }
            }
            // The item itself follows its ancestors in the list, then its descendants depth-first
            // through the recursion.
            if (item.IsDeleted)
            {
                deletedItems.Add(item);
            }
            foreach (IInformationItem childItem in item)
            {
                GetDeletedItemsForSyncChange(childItem, deletedItems);
            }
        }

        /// <summary>
        /// Ensures the Sync Root Item exists and is assigned to the SyncRootItem property.
        /// Does nothing in case the SiteRootItem is not yet assigned.
        /// </summary>
        private void EnsureSyncRootItemExists()
        {
            // The sync root is fetched or created once and then cached in SyncRootItem, so later
            // calls skip the lookup.
            if (SyncRootItem == null && InformationManager.SiteRootItem != null)
            {
                SyncRootItem = InformationManager.SiteRootItem.GetItem("SyncData", "SyncData", false);

                if (SyncRootItem == null)
                {
                    // Create it
                    SyncRootItem = InformationManager.AddItem(InformationManager.SiteRootItem, "SyncData", "SyncData");
                    // A new root gets its own random LocalGuid, separate from the item's Guid;
                    // both are logged.
                    Guid localGuid = Guid.NewGuid();
                    SyncRootItem.SetValue("LocalGuid", localGuid);
                    // The new root is then saved without date stamping, so that save does not
                    // start another sync record.
                    OBLogger.WriteOBLog("Creating sync root item.", "Its GUiD is: " + SyncRootItem.Guid + " -- its 'localGuid' is " + localGuid, 0);

                    // Save it
                    SaveData(SyncRootItem, false, false);
                }
            }
        }


        /// <summary>
        /// Cached sync root, filled by EnsureSyncRootItemExists and read by SaveSyncData.
        /// </summary>
        protected IInformationItem SyncRootItem { get; set; }

        /// <summary>
        /// Writes DateModified into the item's Metadata child and then does the same for every
        /// ancestor, returning true if any metadata save succeeded. An item with IsAdded set, or a
        /// null parent, ends the walk, because the upward call sits inside that check.
        /// </summary>
        private bool SetModifiedDateForItem(IInformationItem itemToCheck, bool setModificationDateForParentItems, DateTime timeToSet, Guid syncGuid)
        {
            bool returnValue = false;
            if (itemToCheck != null && !itemToCheck.IsAdded)
            {
                // Ensure the modification date is set properly

                IInformationItem itemToCheckMetaData = itemToCheck.GetItem("Metadata", "Metadata", false);
                if (itemToCheckMetaData != null)
                {
                    DateTime modificationDatePrevious = itemToCheckMetaData.GetValueAsDateTime("DateModified");

                    // Metadata already holding this exact time is not rewritten. When many items
                    // are saved with one shared modificationDate, a common parent is therefore
                    // written for the first item and skipped for the rest.
                    if (modificationDatePrevious != timeToSet)
                    {
                        // If we were given a sync GUID to assocaite this set modification to, set it
                        if (syncGuid != Guid.Empty)
                        {
                            // Guid.Empty means no sync change is tied to this write, so SyncGuid
                            // is left as it was.
                            itemToCheckMetaData.SetValue("SyncGuid", syncGuid);
                        }

                        itemToCheckMetaData.SetValue("DateModified", timeToSet);
                        // Only the metadata child is saved, not the item it describes.
                        bool saveSuccess = DataLayer.SaveData(itemToCheckMetaData, InformationManager.RootItem.Guid, false);

                        if (!saveSuccess)
                        {
                            OBLogger.WriteOBLog("Error saving metadata", "Could not save modification date " + timeToSet + " for: " + itemToCheck.Path, 1);
                        }
                        else if (OBLogger.LogSeverityLevel < 0)
                        {
                            OBLogger.WriteOBLog("Saved metadata", "Saved modification date " + timeToSet + " for: " + itemToCheck.Path, 1);
                        }

                        returnValue = saveSuccess;
                    }


                }

                if (setModificationDateForParentItems)
                {
                    // The parent's result is ORed in, so a failure or skip at one level does not
                    // hide a successful save higher up.
                    returnValue |= SetModifiedDateForItem(itemToCheck.Parent, true, timeToSet, syncGuid);
                }
            }
            return returnValue;
        }
        
        /// <summary>
        /// Sets the Created Date for an item. Note: All items should already have a created property.
        /// </summary>
        /// <param name="itemToCheck"></param>
        /// <param name="setModificationDateForParentItems"></param>
        /// <param name="timeToSet"></param>
        /// <param name="overWriteDate"></param>
        private void SetCreatedDateForItem(IInformationItem itemToCheck, bool setModificationDateForParentItems, DateTime timeToSet, bool overWriteDate)
        {
            // Items with IsAdded set are skipped entirely. Otherwise the creation date is set, and
            // the parents' modification dates are stamped under a new sync guid, with a sync
            // record written if any of those saves succeeded.
            if (itemToCheck != null && !itemToCheck.IsAdded)
            {
                // Ensure the creation date is set properly
                SetCreatedDateForItem(itemToCheck, timeToSet, overWriteDate);

                if (setModificationDateForParentItems)
                {
                    Guid syncGuid = Guid.NewGuid();
                    bool haveSetModified = SetModifiedDateForItem(itemToCheck.Parent, true, timeToSet, syncGuid);
                    if (haveSetModified)
                    {
                        SaveSyncData(syncGuid);
                    }
                }
            }
        }

        /// <summary>
        /// DateCreated is written only when it is unset (DateTime.MinValue) or overWriteDate is
        /// true, and the metadata child is saved on its own; an item without Metadata is left
        /// unchanged.
        /// </summary>
        private void SetCreatedDateForItem(IInformationItem item, DateTime timeToSet, bool overWriteDate)
        {
            if (item != null)
            {
                IInformationItem itemMetaData = item.GetItem("Metadata", "Metadata", false);
                if (itemMetaData != null)
                {
                    DateTime metaCreated = itemMetaData.GetValueAsDateTime("DateCreated");
                    if (metaCreated == DateTime.MinValue || overWriteDate)
                    {
                        itemMetaData.SetValue("DateCreated", timeToSet);
                        bool saveSuccess = DataLayer.SaveData(itemMetaData, InformationManager.RootItem.Guid, false);
                        if (!saveSuccess)
                        {
                            OBLogger.WriteOBLog("Error saving metadata", "Could not save creation date " + timeToSet + " for: " + item.Path, 1);
                        }
                        else if (OBLogger.LogSeverityLevel < 0)
                        {
                            OBLogger.WriteOBLog("Saved metadata", "Saved creation date " + timeToSet + " for: " + item.Path, -1);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Saves each item in turn and stops at the first one that does not succeed; an empty or
        /// null sequence returns Success.
        /// </summary>
        public SaveResult SaveData(IEnumerable<IInformationItem> itemsToSave, bool saveSubItems, bool autoSetModificationDate = true, 
                                   DateTime? modificationDate = null, bool autoSubstituteDummyPatients = false)
        {
            SaveResult result = SaveResult.Success;
            if (itemsToSave != null)
            {
                bool continueSave = true;
                IList<IInformationItem> substitutedItemsToSave = null;
                // The sequence is materialised once, because it is read by the dummy-patient check
                // and again by the save loop.
                IEnumerable<IInformationItem> itemsToSaveArray = itemsToSave as IInformationItem[] ?? itemsToSave.ToArray();

                // Dummy-patient substitution may ask the user to pick a real patient; if they
                // decline, nothing is saved and UserRejectedSubstitution is returned.
                if (autoSubstituteDummyPatients)
                {
                    continueSave = SubstituteDummyPatient(itemsToSaveArray, out substitutedItemsToSave);
                }
                
                if (continueSave)
                {
                    // The time is fixed before the loop so all items and their parents share one
                    // modification timestamp.
                    if (modificationDate == null)
                    {
                        modificationDate = DateTime.Now;
                    }

                    foreach (IInformationItem infoItem in itemsToSaveArray)
                    {
                        result = SaveData(infoItem, saveSubItems, autoSetModificationDate, modificationDate);
                       
                        // Assign a created date only if the save has proceeded ok
                        if ( SaveResult.Success == result )
                        {
                            // The creation date is the current time rather than modificationDate
                            // and is written only where none exists yet, since overWriteDate is
                            // false.
                            SetCreatedDateForItem(infoItem, DateTime.Now, false);
                        }

                        if (result != SaveResult.Success)
                        {
                            break;
                        }
                    }

                    // If substitutions for dummy patients have been performed, save the substituted items.
                    // Calling recursively with autoSubstituteDummyPatients as false suppresses the substitution
                    if (autoSubstituteDummyPatients && substitutedItemsToSave != null && substitutedItemsToSave.Count > 0)
                    {
                        // Substituted items are saved with their sub-items, passing false for
                        // autoSubstituteDummyPatients so the call does not try to substitute
                        // again.
                        result = SaveData(substitutedItemsToSave, true, autoSetModificationDate, modificationDate, false);
                    }
                }
                else
                {
                    result = SaveResult.UserRejectedSubstitution;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true with substitutedItemsToSave null when no item belongs to a dummy patient;
        /// otherwise the outcome of the user prompt decides both the return value and the
        /// substituted list.
        /// </summary>
        private bool SubstituteDummyPatient(IEnumerable<IInformationItem> itemsToSave, out IList<IInformationItem> substitutedItemsToSave)
        {
            substitutedItemsToSave = null;
            bool continueSaving = true;
            IList<IInformationItem> myItemsBelongingToDummyPatient = GetItemsBelongingToDummyPatient(itemsToSave);
            if(myItemsBelongingToDummyPatient != null && myItemsBelongingToDummyPatient.Count > 0)
            {
                OBLogger.WriteOBLog("Dummy Patient Substitution", myItemsBelongingToDummyPatient.Count + " items need assigning to a real patient" , 0);
                continueSaving = PromptForTargetForSave(myItemsBelongingToDummyPatient, out substitutedItemsToSave);
            }
            return continueSaving;
        }


        #endregion

    }
}
