/*
 * Launches document editor plugins into a plugin manager, merges a context menu and its key
 * bindings into the main window, and runs the save path for plugin data. A plugin save runs in
 * this order: PreparePluginForSave, DisableMainWindow, a Save As check, optional job ID prompts,
 * then SaveInformationItems, and finally EnableMainWindow in a finally block. SaveInformationItems
 * validates the items, substitutes dummy patients and calls SaveData in a fixed order.
 * DisableMainWindow and EnableMainWindow share a depth counter, so nested disables need matching
 * enables. The cancelSaving field is set both by the ID prompt and by the dummy patient step. Home
 * company selection may delete an empty company created this session, then save that deletion when
 * a different company is chosen, or roll it back when the dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.WPF;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using MELTAZA.ELNOREN.Jalroren;
using MELTAZA.ELNOREN.Plugins;
using System.Windows.Input;


namespace MELTAZA.ELNOREN.Tools
{
	public partial class DSFrameworkManager : DependencyObject
	{
		/// <summary>
		/// Returns true only when a data layer exists and Close was called on it; false means there
		/// was nothing to close.
		/// </summary>
		public bool CloseDbConnection()
		{
			bool result = false;
			if (DataLayer != null)
			{
				DataLayer.Close();
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Keeps a rolling, timestamped history. The removal runs before the add, and only once the
		/// list holds more than 10, so the list grows to 11 entries and then stays there: at 11,
		/// one is dropped and one is added. The joined text gets a leading "..." line only on calls
		/// that dropped an entry.
		/// </summary>
		private void UpdateStatusBarHistory(string message)
		{
			bool trim = false;
			//Keep no more than about 10 lines - ADD NEW MESSAGE AT END
			if (statusBarMessageHistoryItems.Count > 10)
			{
				statusBarMessageHistoryItems.RemoveAt(0);
				trim = true;
			}
			statusBarMessageHistoryItems.Add(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + ": " + message);
			if (trim)
			{
				StatusBarMessageHistory = "..." + Environment.NewLine + string.Join(Environment.NewLine, statusBarMessageHistoryItems);
			}
			else
			{
				StatusBarMessageHistory = string.Join(Environment.NewLine, statusBarMessageHistoryItems);
			}

		}

		public bool LaunchDocumentEditorPlugin(IDSPlugin plugin)
		{
			return LaunchDocumentEditorPlugin(plugin, true);
		}

		private void SelectHomeCompany(bool useMatchingImportedHomeCompanyIfCurrentHomeCompanyEmpty = false)
		{
			// The Companies root is fetched before any removal so the same item can be saved or
			// rolled back below.
			IInformationItem homeCompanyRootItem = InformationManager.SiteRootItem.GetItem("Companies", "Companies");
			bool currentHomeCompanyRemovedByChange = false;
			// Only on request is an empty home company replaced by a matching imported one; the
			// flag records whether the current home company was deleted, which decides between the
			// save and the rollback later.
			if (useMatchingImportedHomeCompanyIfCurrentHomeCompanyEmpty)
			{
				currentHomeCompanyRemovedByChange = RemoveEmptyHomeCompany(homeCompanyRootItem);
			}
			// The removal step does not change this setting, so this is still the GUID of the
			// company it may have deleted; the dialog is given it as the current choice.
			Guid homeCompanyGuid = (Guid)LoadUserSetting("HomeCompanyGUID", Guid.Empty);
			IInformationItem selectedHomeCompany = InformationManager.GetItem(homeCompanyGuid);

			OBHomeCompanySelection homeCompanySelectionDialog = new OBHomeCompanySelection(InformationManager, homeCompanyGuid, Translations);
			bool? result = homeCompanySelectionDialog.ShowDialog();

			// ShowDialog returns null or false on cancel; only an explicit true counts as
			// accepted.
			if (result == true)
			{
				IInformationItem newHomeCompany = homeCompanySelectionDialog.HomeCompanyItem;
				if (newHomeCompany != null)
				{
					if (newHomeCompany.Guid != Guid.Empty)
					{
						// Choosing the company already set does nothing further; the setting, the
						// home editor refresh and the save happen only for a different, non-empty
						// GUID.
						if (homeCompanyGuid != newHomeCompany.Guid)
						{
							SetUserSetting("HomeCompanyGUID", newHomeCompany.Guid);
							// The home editor is refreshed first and then asked to select the new
							// company, with its GUID passed in the action data.
							HomeDocumentEditorPlugin.PerformAction("RefreshHomeCompanySelection");

							IDSPluginAction selectItemAction = HomeDocumentEditorPlugin.CreateAction("SelectItem");
							selectItemAction.SetActionDataValue("ItemGuid", newHomeCompany.Guid);
							HomeDocumentEditorPlugin.PerformAction(selectItemAction);


							// These saves persist the deletion made earlier: the Companies root
							// and the previously selected company are each saved with the same
							// flags.
							if (currentHomeCompanyRemovedByChange)
							{
								SaveData(homeCompanyRootItem, false, false, null);
								SaveData(selectedHomeCompany, false, false, null);
							}
						}
					}
				}
			}
			else if (currentHomeCompanyRemovedByChange)
			{
				// On cancel, local changes on both items are rejected, so the deletion made by
				// RemoveEmptyHomeCompany is not kept.
				homeCompanyRootItem.RejectLocalChanges();
				selectedHomeCompany.RejectLocalChanges();
			}

		}

		/// <summary>
		/// Deletes the current home company only when all of these hold: the HomeCompanyGUID
		/// setting is set and resolves to an item, that item has no Patient items, the companies
		/// root holds a Company with the same ID, a different GUID, the same Name and at least one
		/// patient, and the current company is flagged IsAddedThisSession in its State item.
		/// Returns true only when the delete happened.
		/// </summary>
		private bool RemoveEmptyHomeCompany(IInformationItem companiesRootItem)
		{
			// Get rid of empty home companies for jobs, specifically for the situation where jobs are imported overwriting items with same Guids

			bool currentHomeCompanyRemovedByChange = false;
			Guid homeCompanyGuid = (Guid)LoadUserSetting("HomeCompanyGUID", Guid.Empty);
			if (InformationManager != null)
			{
				if (InformationManager.SiteRootItem != null)
				{
					if (homeCompanyGuid != Guid.Empty)
					{
						IInformationItem homeCompanyItem = InformationManager.GetItem(homeCompanyGuid);
						if (homeCompanyItem != null)
						{
							// A null list is treated the same as an empty one; a home company that
							// already has patients is never removed.
							IList<IInformationItem> patients = homeCompanyItem.FindMatchingItems(null, "Patient", false);
							if (patients == null || patients.Count == 0)
							{
								string homeCompanyName = homeCompanyItem.GetValueAsString("Name");
								if (companiesRootItem != null)
								{
									// Candidates are found by the home company's ID, then filtered
									// on GUID and Name below.
									IList<IInformationItem> homeCompanyCandidates = companiesRootItem.FindMatchingItems(homeCompanyItem.ID, "Company", false);
									if (homeCompanyCandidates != null)
									{
										foreach (IInformationItem homeCompanyCandidateItem in homeCompanyCandidates)
										{
											if ((homeCompanyCandidateItem.Guid != homeCompanyGuid) && (homeCompanyCandidateItem.GetValueAsString("Name") == homeCompanyName))
											{
												IList<IInformationItem> patientCandidates = homeCompanyCandidateItem.FindMatchingItems(null, "Patient", false);
												if (patientCandidates != null)
												{
													// Only the first candidate with patients is acted
													// on; the break below ends the search whether or not
													// the delete happens.
													if (patientCandidates.Count > 0)
													{
														OBLogger.WriteOBLog("Imported Candidate Home Company", "Default selection for home company set to imported company: " + homeCompanyCandidateItem + " -- rather than existing home company: " + homeCompanyItem, 1);
														IInformationItem applicationInfoStateItem = homeCompanyItem.GetItem("State", "ApplicationState");
														// A missing State item counts as not added this
														// session, so the home company is kept.
														if ((applicationInfoStateItem == null) || !applicationInfoStateItem.GetValueAsBool("IsAddedThisSession"))
														{
															// Home company was not added this session, so it is kept
														}
														else
														{
															//Home company has been created for purposed of importing enterprise data into, 
															//  so can safely be deleted because there is an identical match
															companiesRootItem.DeleteItem(homeCompanyItem.Guid, true);
															OBLogger.WriteOBLog("Deleted Home Company", "Company was created this session as home company, so can be deleted because identical match found during import - deleted: "
															+ homeCompanyItem, 1);
															currentHomeCompanyRemovedByChange = true;
														}

														break;
													}
												}
											}
										}
									}
								}
							}
						}
					}

				}
			}
			return currentHomeCompanyRemovedByChange;
		}

		/// <summary>
		/// Both of these overloads target the main document editor plugin manager; the two-argument
		/// form passes no version.
		/// </summary>
		public bool LaunchDocumentEditorPlugin(IDSPlugin plugin, bool showPlugin)
		{
			return LaunchDocumentEditorPlugin(MainDocumentEditorPluginManager, plugin, showPlugin,
						null);
		}

		public bool LaunchDocumentEditorPlugin(IDSPlugin plugin, bool showPlugin, int? versionNumber)
		{
			return LaunchDocumentEditorPlugin(MainDocumentEditorPluginManager, plugin, showPlugin,
						versionNumber);
		}

		// Frequently need to disable the Main Window (especially when showing modal dialogs)
		public void DisableMainWindow(bool showWaitCursor)
		{
			// Each call adds one to disableMainWindowDepth, so nested callers each need a matching
			// EnableMainWindow. With no MainWindow the call does nothing, not even a change to the
			// counter.
			if (MainWindow != null)
			{
				disableMainWindowDepth++;
				// Logging is limited to the lowest severity level because this runs on every
				// disable.
				if (OBLogger.LogSeverityLevel <= 0) // Could be called Heaps
				{
					OBLogger.WriteOBLog("DisableMainWindow", "Disabling main window.  disableMainWindowDepth increased to " + disableMainWindowDepth
						+ ". Show Wait Cursor: " + showWaitCursor.ToString(), 0);
				}
				if (showWaitCursor)
				{
					Mouse.OverrideCursor = Cursors.Wait;
				}
				// SystemBusy is set alongside disabling the window so the information manager
				// reflects the same busy state.
				InformationManager.SystemBusy = true;
				MainWindow.IsEnabled = false;
			}
		}

		public void EnableMainWindow(bool showNormalCursor)
		{
			if (MainWindow != null)
			{
				// Only the call that brings the depth to zero or below re-enables the window. For
				// example, two disables then one enable leave the depth at 1 and the request is
				// ignored; the second enable reaches 0 and enables. An extra enable at depth 0
				// goes to -1, still enables, and the reset below puts the counter back to 0.
				disableMainWindowDepth--;
				if (disableMainWindowDepth <= 0)
				{
					if (OBLogger.LogSeverityLevel <= 0) // Could be called Heaps
					{
						OBLogger.WriteOBLog("EnableMainWindow", "Enabling main window.  Show Normal Cursor: " + showNormalCursor.ToString(), 0);
					}

					MessageHelper.ClearMouseClickQueue();
					InformationManager.SystemBusy = false;
					MainWindow.IsEnabled = true;
					// The cursor is reset only when asked; a caller passing false leaves in place
					// any override set by DisableMainWindow.
					if (showNormalCursor)
					{
						Mouse.OverrideCursor = null;
					}
					// Clamps the counter so an unmatched extra enable does not leave it negative
					// for the next disable.
					disableMainWindowDepth = 0;
				}
				else
				{
					if (OBLogger.LogSeverityLevel <= 0) // Could be called Heaps
					{
						OBLogger.WriteOBLog("EnableMainWindow", "Request to enable main window ignored, disableMainWindowDepth decreased to " + disableMainWindowDepth
							+ ".  Show Normal Cursor: " + showNormalCursor.ToString(), 0);
					}
				}
				
			}
		}

		/// <summary>
		/// Returns true for any non-null plugin, whether it was newly added or already present;
		/// false only for null.
		/// </summary>
		public bool LaunchDocumentEditorPlugin(DSPluginManager whichPluginManager, IDSPlugin plugin, bool showPlugin, int? versionNumber)
		{
			bool result = false;
			if (plugin != null)
			{
				// A plugin with no ID gets one generated from the post-incremented pluginCount:
				// with pluginCount at 3 the ID is "LaunchedPlugin3" and the counter becomes 4.
				if (string.IsNullOrEmpty(plugin.ID))
				{
					plugin.ID = "LaunchedPlugin" + pluginCount++;
				}
				// Presence is judged by ID alone: an existing entry is only activated by ID, and
				// the passed object is not added.
				if (whichPluginManager.GetPlugin(plugin.ID) != null)
				{
					OBLogger.WriteOBLog("Existing Document Editor Plugin", plugin.Name + ":" + plugin.ID + " already exists in MainDocumentEditorPluginManager", 0);
					if (showPlugin)
					{
						whichPluginManager.ActivatePlugin(plugin.ID, true);
					}

				}
				else
				{
					OBLogger.WriteOBLog("Adding Document Editor Plugin", plugin.Name + ":" + plugin.ID + " being added to MainDocumentEditorPluginManager", 0);
					whichPluginManager.AddPlugin(plugin);
					// InitialisePlugins runs on the manager after each add, then the optional
					// callback rebuilds the viewable list.
					whichPluginManager.InitialisePlugins();
					if (PopulatePluginsViewableListMethod != null)
					{
						PopulatePluginsViewableListMethod();
					}
					if (showPlugin)
					{
						whichPluginManager.ActivatePlugin(plugin, true);
					}
				}

				// The version request runs in both branches, on the passed plugin object.
				if (versionNumber != null)
				{
					ShowContentVersion(plugin, versionNumber.Value, true);
				}

				result = true;
			}

			return result;
		}

		/// <summary>
		/// When resetSets is true, ResetSetSessionsForMonitoredItems is performed first and its
		/// response is not checked. Returns true only when ShowContentVersion reports Success.
		/// </summary>
		private bool ShowContentVersion(IDSPlugin plugin, int versionNumber, bool resetSets)
		{
			bool result = false;
			if (plugin != null)
			{
				if (resetSets)
				{
					plugin.PerformAction("ResetSetSessionsForMonitoredItems");
				}
				IDSPluginAction showVersionAction = plugin.CreateAction("ShowContentVersion");
				showVersionAction.SetActionDataValue("VersionNumber", versionNumber);
				IDSPluginActionResponse response = plugin.PerformAction(showVersionAction);
				if (response.Result == ActionResult.Success)
				{
					result = true;
				}
			}
			return result;
		}

		public void InitialiseMainMenu(ContextMenu mainContextMenu)
		{
			InitialiseMainMenu(MainDocumentEditorPluginManager, mainContextMenu);
		}

		/// <summary>
		/// Both the menu items and the keyboard shortcuts come from the one ContextMenu; a null
		/// menu merges nothing.
		/// </summary>
		public void InitialiseMainMenu(DSPluginManager whichPluginManager, ContextMenu mainContextMenu)
		{

			if (mainContextMenu != null)
			{
				//Menu items
				List<ContextMenu> newMenuItemList = new List<ContextMenu>();
				newMenuItemList.Add(mainContextMenu);
				whichPluginManager.MergeContextMenusIntoMainMenu(newMenuItemList);

				//Keyboard shortcuts
				List<CommandBinding> commands = new List<CommandBinding>();
				// The bindings are copied out of the menu's CommandBindings collection because the
				// merge call takes a list.
				foreach (CommandBinding commandBinding in mainContextMenu.CommandBindings)
				{
					commands.Add(commandBinding);
				}
				whichPluginManager.MergeCommandBindingsIntoMainWindow(commands);
			}
		}

		public SaveResult SaveAllData()
		{
			// Hands the root item straight to SaveData; none of the plugin preparation, ID prompts
			// or validity checks in this file run on this path.
			IInformationItem rootItem = InformationManager.RootItem;
			return (SaveData(rootItem));
		}

		/// <summary>
		/// Save any modified information items associated with current plugin (if one is active)
		/// </summary>
		public void SaveCurrentPluginData()
		{
			SaveCurrentPluginData(MainDocumentEditorPluginManager);
		}

		/// <summary>
		/// Save any modified information items associated with current plugin (if one is active)
		/// </summary>
		public void SaveCurrentPluginData(DSPluginManager whichPluginManager)
		{
			// Saved with scope "Plugin", with legacy editors included in validity checks and with
			// the manufactured-job Save As check enabled.
			IDSPlugin plugin = whichPluginManager.GetActivePlugin();
			SavePluginData(whichPluginManager, plugin, "Plugin", false, SaveMode.SaveAsRequiredForManufacturedJobs);
		}


		bool SignPluginData(DSPluginManager whichPluginManager, IDSPlugin plugin, string scope)
		{
			// Returns true only when the plugin's Sign action reports Success.
			if (plugin.PerformAction("Sign").Result == ActionResult.Success)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Asks each of the given plugins to sign its data
		/// </summary>
		/// <param name="plugins">Plugins to sign data for</param>
		/// <returns>False as soon as one plugin fails to sign</returns>
		bool SignPluginsData(DSPluginManager whichPluginManager, IList<IDSPlugin> plugins, string scope)
		{
			// An empty list returns true; otherwise plugins are signed in order, and none after
			// the first failure is asked.
			bool result = true;
			foreach (IDSPlugin plugin in plugins)
			{
				if (plugin.PerformAction("Sign").Result != ActionResult.Success)
				{
					result = false;
					break;
				}
			}
			return result;

		}


		/// <summary>
		/// Saves any modified information items associated with the given plugin
		/// </summary>
		/// <param name="plugin">Plugin to save items for</param>
		/// <param name="saveScope">Whether just plugin being saved, or plugins grouped to plugin requesting save</param>
		bool SavePluginData(DSPluginManager whichPluginManager, IDSPlugin plugin, string saveScope, bool excludeLegacyEditors, SaveMode saveMode = SaveMode.SaveAsRequiredForManufacturedJobs)
		{
			
			// Returns true only when SaveInformationItems succeeds; a required Save As, a declined
			// ID prompt, failed validation or a cancel all return false.
			bool result = false; 
			 
			// The plugin is prepared with saveAs false before the item lists are gathered.
			PreparePluginForSave(plugin, saveScope, false);

			// Disable the Main Window (especially for showing saving progress or modal dialogs)
			DisableMainWindow(true);

			// The finally block pairs with the DisableMainWindow call above, so the depth counter
			// drops and the window is re-enabled even if a step throws.
			try
			{
				bool requiresSaveAs = false;
				// There are two lists: the plugin's owned items and the owned items it reports for
				// saving while suppressing children. Both are checked for Save As, and both feed
				// the ID prompt and the save.
				IList<IInformationItem> itemsToSave = GetOwnedInformationItemsForPlugin(plugin);
				IList<IInformationItem> itemsToSaveSuppressingChildren = GetOwnedInformationItemsSuppressingChildrenForPlugin(plugin);
				string pluginParentAppName = string.Empty;
				if (plugin != null)
				{
					pluginParentAppName = GetPluginParentAppName(plugin);
				}

				// Either list needing Save As is enough to stop the save; the second check is
				// skipped if the first is true.
				if (CheckSaveAsRequired(itemsToSave, saveMode, pluginParentAppName) ||
					 CheckSaveAsRequired(itemsToSaveSuppressingChildren, saveMode, pluginParentAppName))
				{
					requiresSaveAs = true;
				}


				// On this branch nothing is written and result stays false; the warning is shown
				// only when there is a plugin to name.
				if (requiresSaveAs)
				{
					// Jobs sent for manufacture can't be normal saved
					// For these, 'Save as' forces generation of new IDs so new Jobs are created
					if (plugin != null)
					{
						OBLogger.WriteOBLog("Save Process", plugin.ToString() + " requires a Save As rather than a save.  Aborting Save process", 0);
						MessageBox.Show(Translations[5013, "This job has already been sent for manufacture.  Changes must be saved under a new name."].Text + Environment.NewLine
						  + Environment.NewLine + plugin.GroupDisplayName + ":" + plugin.DisplayName,
							Translations[5000, "Data not saved"].Text, MessageBoxButton.OK, MessageBoxImage.Warning);
					}
				}
				else
				{
					if (plugin != null)
					{
						OBLogger.WriteOBLog("Save Process", "Saving Plugin Data: " + plugin.Name + ":" + plugin.ID, 0);
					}

					bool idsConfirmed = true;
					// Jobs with a dummy patient skip the ID prompt, leaving idsConfirmed true.
					if (JobWithDummyPatientFromPlugin(plugin)==false)
					{
						List<IInformationItem> devices = new List<IInformationItem>();
						devices.AddRange(itemsToSave);
						devices.AddRange(itemsToSaveSuppressingChildren);
						idsConfirmed = PromptForIDsWhereNecessary(devices);
					}
					// Setting cancelSaving records a declined prompt where the rest of the class
					// can see it.
					cancelSaving = !idsConfirmed;

					if (idsConfirmed)
					{
						// Saved dates are set on the children-suppressed items here;
						// SaveInformationItems sets them again before writing.
						SetSavedDateProperty(itemsToSaveSuppressingChildren);

						SaveResult saveResult = SaveInformationItems(whichPluginManager, itemsToSave, itemsToSaveSuppressingChildren, false, excludeLegacyEditors);

						// Only Success notifies the manager and raises the saved event; Failure
						// shows the error dialog, and Cancel returns false without a message.
						if (saveResult == SaveResult.Success)
						{
							result = true;
							IList<IDSPlugin> justThisPlugin = new List<IDSPlugin>();
							justThisPlugin.Add(plugin);

							whichPluginManager.InformPluginsSaveCompleted(justThisPlugin, false);
							OnPluginSaved(new PluginRelatedEventArgs(plugin));
						}
						else if (saveResult == SaveResult.Failure)
						{
							ShowErrorSavingDataMessage();
						}
					}

					if (plugin != null)
					{
						OBLogger.WriteOBLog("Save Process", "Completed Saving Plugin Data: " + plugin.Name + ":" + plugin.ID + " -- Success: " + result.ToString(), 0);
					}
				}
			}
			finally
			{
				// Re-enable the Main Window
				EnableMainWindow(true);
			}

			return result;

		}

		/// <summary>
		/// In classic mode, asks the user for a job ID for each newly added device that does not belong to a dummy patient
		/// </summary>
		/// <param name="allItemsToSave">Items about to be saved</param>
		/// <returns>False if the user did not supply an ID</returns>
		private bool PromptForIDsWhereNecessary(IEnumerable<IInformationItem> allItemsToSave)
		{
			// Outside classic mode nothing is asked and the result is true.
			bool userCancelled = false;
			if (IsClassicMode)
			{
				// Collecting devices in a HashSet means each device is asked about once, even when
				// several saved items sit under it.
				HashSet<IInformationItem> deviceItems = new HashSet<IInformationItem>();
				foreach (IInformationItem item in allItemsToSave)
				{
					IInformationItem deviceItem;
					if (item.ItemType.Name == "Device")
					{
						deviceItem = item;
					}
					else
					{
						// Non-device items map to their nearest Device ancestor; items with none
						// are skipped.
						deviceItem = item.FindAncestorOfType("Device");
					}
					if (deviceItem != null)
					{
						deviceItems.Add(deviceItem);
					}
				}

				foreach (IInformationItem deviceItem in deviceItems)
				{
					// Only devices not yet saved are asked about, and devices under a patient
					// flagged IsDummyItem are skipped; a missing patient counts as not dummy.
					if (deviceItem.IsAdded)
					{
						bool belongsToDummyPatient = false;
						IInformationItem patientItem = deviceItem.FindAncestorOfType("Patient");
						if (patientItem != null)
						{
							belongsToDummyPatient = patientItem.GetValueAsBool("IsDummyItem", false);
						}
						if (!belongsToDummyPatient)
						{
							string currentID = CurrentJobID(deviceItem);
							string newID = PromptUserForID(deviceItem, deviceItem.Parent, currentID, "Job", false);
							// A null or empty answer stops the loop and returns false; later
							// devices are not asked.
							if (!string.IsNullOrEmpty(newID))
							{
								IList<IInformationItem> jobItems = deviceItem.FindMatchingItems(null, "Job");
								if (jobItems != null && jobItems.Count > 0)
								{
									// The new ID goes on the first Job found under the device;
									// with no Job item the answer is accepted but stored nowhere.
									jobItems[0].ID = newID;
								}
							}
							else
							{
								userCancelled = true;
								break;
							}
						}
					}
				}
			}
			return !userCancelled;
		}

		string CurrentJobID(IInformationItem deviceItem)
		{
			// Falls back to the device's own ID when it has no Job item; otherwise the first Job's
			// ID is used.
			string result = deviceItem.ID;
			IList<IInformationItem> jobItems = deviceItem.FindMatchingItems(null, "Job");
			if (jobItems != null && jobItems.Count > 0)
			{
				result = jobItems[0].ID;
			}
			return result;
		}
		/// <summary>
		/// Show a message that the data could not be saved
		/// </summary>
		private void ShowErrorSavingDataMessage()
		{
			// Each text comes from Translations by key together with default wording; the Hand
			// image gives the error icon.
			MessageBox.Show(Translations[99103, "The data could not be saved"].TextWithFullStop + Environment.NewLine +
				Translations[99104, "Please check connections to the database and / or network and try again"].TextWithFullStop,
						  Translations[99000, "Error connecting to database"].Text, MessageBoxButton.OK, MessageBoxImage.Hand);
		}

		/// <summary>
		/// Attempts to prepare legacy plugin for possible save or save as - and determines whether save / save as can go ahead
		/// </summary>
		private bool PrepareLegacyPluginForSaveAttempt(IDSPlugin plugin, string saveScope, bool saveAs)
		{
			// Returns true for a null plugin or a Success response, and false for any other
			// result. This has the same shape as PreparePluginForSave but uses the
			// PrepareLegacyForSaveAttempt action.
			bool result = true;
			if (plugin != null)
			{
				IDSPluginAction prepareForSaveAction = plugin.CreateAction("PrepareLegacyForSaveAttempt");
				prepareForSaveAction.SetActionDataValue("SaveScope", saveScope);
				prepareForSaveAction.SetActionDataValue("SaveAs", saveAs);
				IDSPluginActionResponse response = plugin.PerformAction(prepareForSaveAction);
				if (response.Result != ActionResult.Success)
				{
					result = false;
				}
			}
			return result;

		}

		private bool PreparePluginForSave(IDSPlugin plugin, string saveScope, bool saveAs)
		{
			// A null plugin counts as prepared; otherwise only a Success response from
			// PrepareForSave returns true.
			bool result = true;
			if (plugin != null)
			{
				IDSPluginAction prepareForSaveAction = plugin.CreateAction("PrepareForSave");
				prepareForSaveAction.SetActionDataValue("SaveScope", saveScope);
				prepareForSaveAction.SetActionDataValue("SaveAs", saveAs);
				IDSPluginActionResponse response = plugin.PerformAction(prepareForSaveAction);
				if (response.Result != ActionResult.Success)
				{
					result = false;
				}
			}
			return result;

		}

		bool PreparePluginForClose(IDSPlugin plugin, string closeScope)
		{
			bool result = true;
			if (plugin != null)
			{
				IDSPluginAction prepareForSaveAction = plugin.CreateAction("PrepareForClose");
				prepareForSaveAction.SetActionDataValue("CloseScope", closeScope);
				IDSPluginActionResponse response = plugin.PerformAction(prepareForSaveAction);
				if (response.Result != ActionResult.Success)
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike PreparePluginForClose, NoActionTaken is accepted here as well as Success.
		/// </summary>
		bool PreparePluginForGroupClose(IDSPlugin plugin, string closeScope)
		{
			bool result = true;
			if (plugin != null)
			{
				IDSPluginAction prepareForSaveAction = plugin.CreateAction("PrepareForGroupClose");
				prepareForSaveAction.SetActionDataValue("CloseScope", closeScope);
				IDSPluginActionResponse response = plugin.PerformAction(prepareForSaveAction);
				if (response.Result != ActionResult.Success && response.Result != ActionResult.NoActionTaken)
				{
					result = false;
				}
			}
			return result;
		}

		string GetPluginParentAppName(IDSPlugin plugin)
		{
			// Returns an empty string when there is no plugin, the action does not succeed, or
			// ParentAppName is null; the value feeds the Save As check.
			string result = string.Empty;
			if (plugin != null)
			{
				IDSPluginAction prepareForSaveAction = plugin.CreateAction("GetParentAppName");
				IDSPluginActionResponse response = plugin.PerformAction(prepareForSaveAction);
				if (response.Result == ActionResult.Success)
				{
					if (response.ResponseData["ParentAppName"] != null)
					{
						result = response.ResponseData["ParentAppName"].ToString();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The shorter overloads fill the trailing flags with false and all end at the six-argument
		/// version.
		/// </summary>
		SaveResult SaveInformationItems(DSPluginManager whichPluginManager, IList<IInformationItem> itemsToSave, IList<IInformationItem> itemsToSaveSuppressingChildren)
		{
			return (SaveInformationItems(whichPluginManager, itemsToSave, itemsToSaveSuppressingChildren, false));
		}

		SaveResult SaveInformationItems(DSPluginManager whichPluginManager, IList<IInformationItem> itemsToSave, IList<IInformationItem> itemsToSaveSuppressingChildren, bool suppressValidityCheck)
		{
			return (SaveInformationItems(whichPluginManager, itemsToSave, itemsToSaveSuppressingChildren, suppressValidityCheck, false));
		}

		SaveResult SaveInformationItems(DSPluginManager whichPluginManager, IList<IInformationItem> itemsToSave, IList<IInformationItem> itemsToSaveSuppressingChildren, bool suppressValidityCheck, bool excludeLegacyEditorsFromValidityChecks)
		{
			return (SaveInformationItems(whichPluginManager, itemsToSave, itemsToSaveSuppressingChildren, suppressValidityCheck, excludeLegacyEditorsFromValidityChecks, false));
		}

		SaveResult SaveInformationItems(DSPluginManager whichPluginManager, IList<IInformationItem> itemsToSave, IList<IInformationItem> itemsToSaveSuppressingChildren, bool suppressValidityCheck, bool excludeLegacyEditorsFromValidityChecks, bool suppressModificationDateChanges)
		{
			
			// Starts as Failure, which is also the result when validation finds the data Invalid.
			SaveResult result = SaveResult.Failure;
			IUserMessages userMessages = null;
			List<IInformationItem> informationItemsToSave = new List<IInformationItem>();
			if (itemsToSave != null)
			{
				informationItemsToSave.AddRange(itemsToSave);
			}
			if (itemsToSaveSuppressingChildren != null)
			{
				informationItemsToSave.AddRange(itemsToSaveSuppressingChildren);
			}
			if (suppressValidityCheck==false)
			{
				userMessages = CheckDataValid(whichPluginManager, informationItemsToSave, excludeLegacyEditorsFromValidityChecks);
				// The detailed validity log is written only below severity 0.
				if (OBLogger.LogSeverityLevel < 0)
				{
					OBLogger.WriteOBLog("Check Data Valid", "Overall status returned: " + userMessages.OverallStatus, -1);
					string userMessagesStr = string.Join(Environment.NewLine + "\t", userMessages.Messages);
					OBLogger.WriteOBLog("Check Data Valid", "User messages returned: " + userMessagesStr, -1);
				}
			}
			else
			{
				OBLogger.WriteOBLog("Check Data Valid", "Suppressed", -1);
			}
			// Short-circuit: userMessages is read only when the check ran. Any status other than
			// Invalid proceeds.
			if (suppressValidityCheck || userMessages.OverallStatus != ValidityStatus.Invalid)
			{
				// One start time is taken here, and each SaveData call below receives that same
				// value.
				DateTime startTime = DateTime.Now;
				IList<IInformationItem> itemsToAddToDefaultPatientAfterSave;
				// A failed dummy patient substitution turns the whole save into Cancel and sets
				// cancelSaving; nothing is written.
				bool substituteSucceeded = SubstituteDummyPatient(informationItemsToSave, out itemsToAddToDefaultPatientAfterSave);
				cancelSaving = !substituteSucceeded;
				if (substituteSucceeded)
				{	
					SetSavedDateProperty(itemsToSaveSuppressingChildren);
					// Order matters: the children-suppressed items are written first with false as
					// the second argument, and only on Success are the other items written with
					// true. The third argument is false when modification date changes are
					// suppressed.
					result = SaveData(itemsToSaveSuppressingChildren, false, !suppressModificationDateChanges, startTime);
					if (result == SaveResult.Success)
					{
						SetSavedDateProperty(itemsToSave);
						result = SaveData(itemsToSave, true, !suppressModificationDateChanges, startTime);
					}
					
					// Items returned by the substitution step are written last, and only when both
					// earlier writes succeeded.
					if (result == SaveResult.Success && itemsToAddToDefaultPatientAfterSave != null && itemsToAddToDefaultPatientAfterSave.Count > 0)
					{
						SetSavedDateProperty(itemsToAddToDefaultPatientAfterSave);
						result = SaveData(itemsToAddToDefaultPatientAfterSave, true, !suppressModificationDateChanges, startTime);
					}
				}
				else
				{
					result = SaveResult.Cancel;
				}
		}
			else
			{
				// inform user of problem
				userMessages.Header = Translations[3000, "Validation Error"].Text;
				// The validation messages are shown under a translated header, and the result
				// stays Failure.
				ShowUserMessages(userMessages);
			}
			
			return result;
		}

		private bool SavePluginsData(IList<IDSPlugin> plugins, string saveScope, bool saveAs)
		{
			// Maps the boolean to a mode: true gives SaveAsRequiredForManufacturedJobs and false
			// gives Normal. The main plugin manager is always used.
			return SavePluginsData(MainDocumentEditorPluginManager, plugins, saveScope, saveAs ? SaveMode.SaveAsRequiredForManufacturedJobs : SaveMode.Normal);
		}

		/// <summary>
		/// Saves any modified information items associated with the given plugins, with Save As (single save for group of plugins) where required for manufactured jobs
		/// </summary>
		/// <param name="plugins">Plugins to save items for</param>
		/// <param name="saveScope">Whether just plugin being saved, or plugins grouped to plugin requesting save</param>
		/// <param name="saveMode">How Save As is applied to the items being saved</param>
		/// <returns></returns>
		bool SavePluginsData(DSPluginManager whichPluginManager, IList<IDSPlugin> plugins, string saveScope, SaveMode saveMode = SaveMode.SaveAsRequiredForManufacturedJobs)
		{

			// Forwards with false for the extra flag that comes before saveScope.
			return SavePluginsData(whichPluginManager, plugins, false, saveScope, saveMode);
			 
		}

	}
}
