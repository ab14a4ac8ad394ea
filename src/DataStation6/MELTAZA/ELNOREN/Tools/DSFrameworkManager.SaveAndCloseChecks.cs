using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.WPF;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Tools
{
	public partial class DSFrameworkManager : DependencyObject
	{
		#region Framework-specific

		#region Methods

		#region New Job Saving

		private IInformationItem SaveBranchItem(IInformationItem branchItem, string defaultCopyID, bool promptForID,
			bool allowSameIDAsExisting, bool preventCopyingOrders)
		{
			// The result starts as UserCancelled, so every path that does not reach SaveData
			// returns null.
			SaveResult saveResult = SaveResult.Cancel;
			OBLogger.WriteOBLog("Cloning item for Save As", "Original item: {" + branchItem.Guid + "} " + branchItem, 0);

			IInformationItem branchParent = branchItem.Parent;
			// The Clone flags are passed in position order. The clone may already have a parent,
			// and it is only attached below when it has none.
			IInformationItem clonedItem = branchItem.Clone(true, false, true) as IInformationItem;

			if (clonedItem != null)
			{
				// With the orders removed, the copy is saved as inactive.
				if (preventCopyingOrders)
				{
					// remove the Order and LegacyOrderDefinition (if present) from the cloned item so it is saved as inactive
					RemoveOrderDescendantsFromItem(clonedItem);
				}

				string validID = GetProposedID(defaultCopyID, promptForID, allowSameIDAsExisting, clonedItem, branchParent, branchItem);
				// An empty ID means the prompt was cancelled, or it had no parent or item to work
				// with. cancelSaving tells the caller to stop the rest of the save.
				if (!string.IsNullOrEmpty(validID))
				{
					clonedItem.ID = validID;

					if (clonedItem.Parent == null)
					{
						InformationManager.AddItem(branchParent, clonedItem);
					}

					OBLogger.WriteOBLog("Cloned item for Save As", "Cloned item: {" + clonedItem.Guid + "} " + clonedItem, 0);

					// The clone is opened before saving so the save works on an open job. The
					// created date, related content definition and lists are updated only after a
					// successful save.
					OpenJob(clonedItem);
					saveResult = SaveData(clonedItem);

					if (saveResult == SaveResult.Success)
					{
						this.SetCreatedDateForItem(clonedItem, true, DateTime.Now, true);
						UpdateRelatedContentDefinitionItem(clonedItem);
						RefreshHomeTabLists();
						if (PopulatePluginsViewableListMethod != null)
						{
							PopulatePluginsViewableListMethod();
						}
					}
				}
				else
				{
					this.cancelSaving = true;
				}
			}

			// Callers get null on cancel or failure. A clone that was added but failed to save
			// stays in the information manager.
			return saveResult == SaveResult.Success ? clonedItem : null;
		}

		private IInformationItem ItemToSave(IInformationItem clonedItem, IList<IInformationItem> substitutedItemsToSave)
		{
			var itemToSave = clonedItem;
			// The first substituted item replaces the clone only when a clone exists and the list
			// is non-empty. Any other substitutes are ignored.
			if (clonedItem != null && substitutedItemsToSave != null && substitutedItemsToSave.Count > 0)
			{
				itemToSave = substitutedItemsToSave[0];
			}
			return itemToSave;
		}

		private string GetProposedID(string defaultCopyId, bool promptForId, bool allowSameIdAsExisting,
			IInformationItem clonedItem, IInformationItem parentItem, IInformationItem branchItem)
		{
			string proposedID; 

			// A non-empty default ID wins. Otherwise a parent that is still unsaved (IsAdded)
			// keeps the clone's ID, since that parent is itself new. Any other parent gets the
			// translated "Copy of" prefix, for example "Copy of J100".
			if (!string.IsNullOrEmpty(defaultCopyId))
			{
				proposedID = defaultCopyId;
			}
			else
			{
				bool parentIsAdded = false;
				if (parentItem != null)
				{
					parentIsAdded = ((IDirtiable)parentItem).IsAdded;
				}

				if (parentIsAdded)
				{
					proposedID = clonedItem.ID;
				}
				else
				{
					proposedID = Translations[9006, "Copy of"].Text + " " + clonedItem.ID;
				}
			}

			// Prompting can still replace the proposal, even when a default ID was given.
			if (promptForId)
			{
                proposedID = PromptUserForID(clonedItem, parentItem, proposedID, branchItem.ItemType.Name, allowSameIdAsExisting);
			}

			return proposedID;
		}

		private void UpdateRelatedContentDefinitionItem(IInformationItem item)
		{
			if (item != null)
			{
				// Only the first ContentDefinition found is sent to the home plugin.
				IList<IInformationItem> contentDefinitionItems = item.FindMatchingItems(null, "ContentDefinition");
				if (contentDefinitionItems != null && contentDefinitionItems.Count > 0)
				{
					Guid contentDefitionItemGuid = contentDefinitionItems[0].Guid;
					IDSPluginAction todAction = HomeDocumentEditorPlugin.CreateAction("UpdateRelatedContentDefinitionItem");
					todAction.SetActionDataValue("ContentDefinitionItemGuid", contentDefitionItemGuid);
					HomeDocumentEditorPlugin.PerformAction(todAction);
				}
			}
		}

		private void RemoveOrderDescendantsFromItem(IInformationItem item)
		{
			// Orders are listed before removal, so the list is not changed while it is read. Items
			// with no parent are left in place.
			IList<IInformationItem> orders = item.FindMatchingItems(null, "Order", true, true);
			foreach (var order in orders)
			{
				IInformationItem parent = order.Parent;
				if (parent != null)
				{
					OBLogger.WriteOBLog("Remove Order From Item", 
						"Removing " + order.Path + " from its parent", 0);
					parent.RemoveItem(order);
				}
			}
			orders = item.FindMatchingItems(null, "LegacyOrderDefinition", true, true);
			foreach (var order in orders)
			{
				IInformationItem parent = order.Parent;
				if (parent != null)
				{
					OBLogger.WriteOBLog("Remove Legacy Order Definition From Item", 
						"Removing " + order.Path + " from its parent", 0);
					parent.RemoveItem(order);
				}
			}
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Prompts the user for ID.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="parentItem">The parent item.</param>
		/// <param name="proposedID">The proposed ID.</param>
		/// <param name="itemTypeName"></param>
		/// <param name="allowDuplicateID"></param>
		/// <returns></returns>
		private string PromptUserForID(IInformationItem item, IInformationItem parentItem, string proposedID, string itemTypeName, bool allowDuplicateID)
		{
			// An empty string, not null, tells SaveBranchItem to set cancelSaving.
			if ((parentItem == null) || (item == null))
			{
				return string.Empty;
			}

			string newID = null;
			bool ok = true;

			do
			{
				// The override cursor (for example a wait cursor) is cleared while the dialog is
				// open and restored afterwards.
				Cursor oldCursor = Mouse.OverrideCursor;
				Mouse.OverrideCursor = null;

				SelectIDWindow idWindow = new SelectIDWindow()
				{
					ID = proposedID,
					AllowDuplicateID = allowDuplicateID,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				};

				if (this.MainWindow != null)
				{
					idWindow.Owner = MainWindow;
				}

				bool doPlainJobEdits = false;
				string windowTitle = Translations[1008, "Save as"].Text;
				// In classic mode a device copy is presented as a job, using the job wording.
				if (itemTypeName == "Job")
				{
					windowTitle = Translations[1009, "Save Job As"].Text;
					doPlainJobEdits = true;
				}
				else if (itemTypeName == "Device")
				{
					if (this.IsClassicMode)
					{
						windowTitle = Translations[1009, "Save Job As"].Text;
						doPlainJobEdits = true;
					}
					else
					{
						windowTitle = Translations[1010, "Save Device As"].Text;
					}
				}
				else if (itemTypeName == "Patient")
				{
					windowTitle = Translations[1011, "Save Patient As"].Text;
				}
				if (doPlainJobEdits)
				{
					idWindow.SetLabelText(
						windowTitle,
						Translations[20050,"Job reference"].TextWithColon,
						Translations[20051,"Jobs"].TextWithColon,
						Translations[100, "_OK"].TextWithoutAccessors,
						Translations[101, "_Cancel"].TextWithoutAccessors,
						Translations[1009, "Save job as..."].Text);
				}
				else
				{
					idWindow.SetLabelText(
						windowTitle,
						Translations[20001, "ID"].TextWithColon,
						Translations[1012, "Existing IDs"].TextWithColon,
						Translations[100, "_OK"].TextWithoutAccessors,
						Translations[101, "_Cancel"].TextWithoutAccessors,
						Translations[1013, "Specify a new ID to save as"].Text);
				}
				idWindow.SetErrorMessageText(
					Translations[3000, "Validation Error"].Text,
					Translations[50001, "%ID% already exists"].TextWithFullStop + " " + Translations[50000, "Please enter a valid ID"].Text);

				IInformationItem containerItem;

				// In classic mode the existing-ID list holds every saved job under the owning
				// patient, whether the parent is that patient or a descendant of it. Otherwise it
				// holds the saved items of the same type directly under the parent. Items still
				// only added are excluded, and duplicates are removed.
				if (this.IsClassicMode)
				{
					if (parentItem.ItemTypeName == "Patient")
					{
						containerItem = parentItem;
					}
					else
					{
						containerItem = parentItem.FindAncestorOfType("Patient");
					}

					if (containerItem != null)
					{
						IList<IInformationItem> existingItems = containerItem.FindMatchingItems(null, "Job", true);

						idWindow.ExistingIDs = new ObservableCollection<string>(existingItems.Where(
							existingItem => existingItem.IsAdded == false).Select(existingItem => existingItem.ID)
							.Distinct());
					}
				}
				else
				{
					IList<IInformationItem> existingItems = parentItem.FindMatchingItems(null, itemTypeName, false);
					idWindow.ExistingIDs = new ObservableCollection<string>(existingItems.Where(
						existingItem => existingItem.IsAdded == false).Select(existingItem => existingItem.ID).Distinct());
				}

				idSelectionWindowResult = idWindow.ShowDialog();
				Mouse.OverrideCursor = oldCursor;
				// Cancel or an empty entry leaves newID as null.
				if ((idSelectionWindowResult == true) && (!string.IsNullOrEmpty(idWindow.ID)))
				{
					newID = idWindow.ID;
				}

				// The uniqueness check runs on every pass, including after Cancel, when newID is
				// still null. Holders of the matching "AllowDuplicate..." right or "DefaultDS6"
				// skip the check, so the first dialog result is returned as is.
				if ((itemTypeName == "Job") && !this.Authoriser.IsAuthorisedTo("AllowDuplicateJobID") 
					&& !this.Authoriser.IsAuthorisedTo("DefaultDS6"))
				{
					ok = CheckIDUniqueForSite("Job", item, newID);
				}
				else if ((itemTypeName == "Device") && !this.Authoriser.IsAuthorisedTo("AllowDuplicateDeviceID")
					&& !this.Authoriser.IsAuthorisedTo("DefaultDS6"))
				{
					ok = CheckIDUniqueForSite("Device", item, newID);
				}
				else if ((itemTypeName == "Patient") && !this.Authoriser.IsAuthorisedTo("AllowDuplicatePatientID")
					&& !this.Authoriser.IsAuthorisedTo("DefaultDS6"))
				{
					ok = CheckIDUniqueForSite("Patient", item, newID);
				}

				if (!ok)
				{
					System.Windows.MessageBox.Show((Translations[50001, "%ID% already exists"].TextWithFullStop + " " + Translations[50000, "Please enter a valid ID"].Text).Replace("%ID%", newID),
						Translations[3000, "Validation Error"].Text, MessageBoxButton.OK, MessageBoxImage.Hand);

					// Reset the proposed ID so it shows any change just made, and that is not forced unique
					proposedID = newID;
					newID = null;
				}
			}
			while (!ok);

			return newID;
		}

		/// <summary>
		/// Checks the ID unique for site.
		/// </summary>
		/// <param name="itemTypeName">The item type name.</param>
		/// <param name="item">The item.</param>
		/// <param name="specifiedID">The specified ID.</param>
		/// <returns></returns>
		private bool CheckIDUniqueForSite(string itemTypeName, IInformationItem item, string specifiedID)
		{
			bool result = true;

			Dictionary<Guid, IInformationItem> descendants =
					this.SearchMatchingItems(itemTypeName, specifiedID, 0);

			if (descendants != null)
			{
				foreach (IInformationItem descendantItem in descendants.Values)
				{
					// A clash counts only when the match sits under the site root, has exactly the
					// same ID and is a different item from the one being saved. So re-saving an
					// item under its own ID is not a clash.
					if (descendantItem.IsDescendantOf(this.InformationManager.SiteRootItem) &&
						(descendantItem.ID == specifiedID) && (descendantItem.Guid != item.Guid))
					{
						result = false;
						break;
					}
				}
			}
			return result;
		}

		private void UpdatePluginGroupRelatedChildItems(
			DSPluginManager whichPluginManager,
			IDSPlugin targetPlugin, 
			IInformationItem updatedRootItem,
			IInformationItem originalRootItem,
			string targetType)
		{
			// Update the related item of document editor plugins matching the targetPlugin group name
			// with the related item of the updated root information item
			if (updatedRootItem != null)
			{
				IList<IInformationItem> updatedItems = updatedRootItem.FindMatchingItems(
					null, targetType, true, false);
				foreach (IInformationItem updatedItem in updatedItems)
				{
					// An empty OriginalGuid skips the manager lookup. The search then falls back
					// to the original root.
					Guid originalGuid = updatedItem.OriginalGuid;
					IInformationItem originalItem = null; 
					if (originalGuid != Guid.Empty)
					{
						originalItem = this.InformationManager.GetItem(originalGuid);
					}
					if (originalItem == null && originalRootItem != null)
					{
						originalItem = originalRootItem.GetItem(originalGuid, true);
					}
					if (originalItem != null)
					{
						UpdatePluginGroupRelatedItems(whichPluginManager, targetPlugin, originalItem, updatedItem,	targetType);
					}
				}
			}
		}

		private void UpdatePluginGroupRelatedItems(DSPluginManager whichPluginManager, IDSPlugin targetPlugin, 
			IInformationItem originalItem, IInformationItem updatedItem, string relatedItemType)
		{
			// Update the related item of document editor plugins matching the targetPlugin group name
			// with the related item of the updated information item
			var targetGroup = whichPluginManager.GroupedPlugins.FirstOrDefault(x => x.Key == targetPlugin.GroupName);
			if (targetGroup != null)
			{
				foreach (IDSPlugin pluginInGroup in targetGroup)
				{
					IDSPluginActionResponse response = pluginInGroup.PerformAction("GetRelatedInformationItems");
					if (response.Result == ActionResult.Success)
					{
						Guid relatedItemGuid = (Guid)response.GetResponseDataValue(relatedItemType, Guid.Empty);
						// Only plugins whose related item is the original are moved to the updated
						// item. Other plugins in the group keep their reference.
						if (relatedItemGuid != Guid.Empty && relatedItemGuid == originalItem.Guid)
						{
							// Assume that we must update the related item - the original item is the one being used in plugins here
							var action = pluginInGroup.CreateAction("UpdateRelatedInformationItems");
							action.SetActionDataValue(relatedItemType, updatedItem.Guid);
							pluginInGroup.PerformAction(action);
							OBLogger.WriteOBLog("Set Plugin Related Item", "Plugin: "+pluginInGroup+" - Item: "+updatedItem, 0);
						}
					}
				}
			}
		}
		#endregion

		#region Methods for Save and Close Process - new style uses Plugin, old style uses Paint Editor

		public bool CheckSaveAndClosePlugin(IDSPlugin plugin, string scope)
		{
			return CheckSaveAndClosePlugin(this.MainDocumentEditorPluginManager, plugin, scope);
		}

		public bool CheckSaveAndClosePlugin(DSPluginManager whichPluginManager, IDSPlugin plugin, string scope)
		{
			bool result = false;
			bool continueWithClose = false;
			if (plugin != null)
			{
				SaveChangeOption saveOption = this.CheckSaveRequiredForPlugin(plugin);
				// Both save paths must save first. For SaveAndSign, the plugin closes only if
				// signing succeeds too.
				if (saveOption == SaveChangeOption.Save || saveOption == SaveChangeOption.SaveAndSign)
				{
					if (CheckSavePluginAllowed(plugin, scope, false))
					{
						OBLogger.WriteOBLog("Save Process", "Save is allowed for plugin " + plugin, -1);
						if (this.SavePluginData(whichPluginManager, plugin, scope, true))
						{
							if (saveOption == SaveChangeOption.SaveAndSign)
							{
								// Sign plugin
								if (this.SignPluginData(whichPluginManager, plugin, scope))
								{
									OBLogger.WriteOBLog("Save Process", "Save + Sign succeeded for plugin " + plugin, -1);
									continueWithClose = true;
								}
								else
								{
									OBLogger.WriteOBLog("Save Process", "Save succeeded, but signing FAILED for plugin " + plugin, -1);
								}
							}
							else
							{
								OBLogger.WriteOBLog("Save Process", "Save succeeded for plugin " + plugin, -1);
								continueWithClose = true;
							}
						}
						else
						{
							OBLogger.WriteOBLog("Save Process", "Save FAILED for plugin " + plugin, -1);
						}
					}
					else
					{
						OBLogger.WriteOBLog("Save Process", "Save NOT allowed for plugin " + plugin, -1);
					}
				}
				else if (saveOption == SaveChangeOption.NoSave)
				{
					// Reject any changes for this plugin...
					IList<IDSPlugin> pluginsToReject = new List<IDSPlugin>();
					pluginsToReject.Add(plugin);
					this.RejectChangesForPlugins(pluginsToReject);
					continueWithClose = true;
				}
				else if (saveOption == SaveChangeOption.NoAction)
				{
					continueWithClose = true;
				}
				else
				{
					continueWithClose = false;
				}

				if (continueWithClose)
				{
					result = this.CheckAndClosePlugin(whichPluginManager, plugin, scope);
				}
			}
			return result;
		}

		public bool CheckSaveAndClosePlugins(IList<IDSPlugin> plugins, string scope)
		{
			return CheckSaveAndClosePlugins(this.MainDocumentEditorPluginManager, plugins, scope);
		}

		public bool CheckSaveAndClosePlugins(DSPluginManager whichPluginManager, IList<IDSPlugin> plugins, string scope)
		{
			bool result = false;
			bool continueWithClose = false;
			if (plugins != null)
			{
				int batchCount = 0;
				IList<IDSPlugin> pluginsToSave = null, pluginsToSign = null;

				bool okToContinue, nosave;
				// Legacy data is synchronised and the active legacy editor is validated before any
				// save decision. If the user cancels there, nothing is saved or closed and the
				// method returns false.
				if (this.AdditionalLegacyHandlingBeforeClose(plugins, whichPluginManager, out okToContinue, out nosave))
				{
					// When the legacy editor reports invalid data and the user chose to close, the
					// save prompt is skipped and the batch is treated as a NoSave close.
					SaveChangeOption saveOption = (nosave ? SaveChangeOption.NoSave : this.CheckSaveRequiredForPlugins(plugins, out pluginsToSave, out pluginsToSign, scope));
					if (saveOption == SaveChangeOption.Save || saveOption == SaveChangeOption.SaveAndSign)
					{
						bool okToSave = CheckSavePluginsAllowed(pluginsToSave, scope);
						if (okToSave)
						{
							// Ensure the plugin being edited is checked for validity prior to save
							IDSPlugin activePlugin = whichPluginManager.GetActivePlugin();
							// The active plugin is added so its pending edits are validated and
							// saved with the batch. batchCount is only set on this path, so the
							// log lines may report 0 when the active plugin was already in the
							// list.
							if (pluginsToSave != null && !pluginsToSave.Contains(activePlugin))
							{
								pluginsToSave.Add(activePlugin);
								batchCount = pluginsToSave.Count;
							}

							if (whichPluginManager.CheckPluginValidityAcceptableToUser(pluginsToSave, false, false, false, null))
							{
								OBLogger.WriteOBLog("Save Process", "Save is allowed for " + batchCount + " plugins", -1);

								bool batchUserConfirmed = true;
								if (saveOption == SaveChangeOption.SaveAndSign)
								{
									// Check identity of user
									batchUserConfirmed = ConfirmCurrentUserIdentity("signbatch");
									if (batchUserConfirmed)
									{
										// While the flag is set, later signing steps can rely on
										// this single identity check instead of asking per plugin.
										// The finally block clears it even when saving or signing
										// throws.
										BatchUserConfirmationInProgress = true;
									}
								}
								if (batchUserConfirmed)
								{
									try
									{
										if (this.SavePluginsData(whichPluginManager, pluginsToSave, scope))
										{
											OBLogger.WriteOBLog("Save Process", "Save succeeded for " + batchCount + " plugins", -1);
											RefreshLists(scope);
											if (saveOption == SaveChangeOption.SaveAndSign)
											{
												// Signing only happens after a successful save and
												// only covers pluginsToSign, which can be a subset
												// of the saved plugins. A signing failure leaves the
												// data saved but keeps the plugins open.
												if (SignPluginsData(whichPluginManager, pluginsToSign, scope))
												{
													OBLogger.WriteOBLog("Save Process", "Save + Sign succeeded for multiple plugins", -1);
													continueWithClose = true;
												}
												else
												{
													ShowErrorSavingDataMessage();
													OBLogger.WriteOBLog("Save Process", "Save succeeded, but signing FAILED for multiple plugins", -1);
													continueWithClose = false;
												}
											}
											else
											{
												continueWithClose = true;
											}
										}
										else
										{
											OBLogger.WriteOBLog("Save Process", "Save FAILED for " + batchCount + " plugins", -1);
											continueWithClose = false;
										}
									}
									finally
									{
										BatchUserConfirmationInProgress = false;
									}
								}
								else
								{
									// Don't proceed to close
									OBLogger.WriteOBLog("Save Process", "Save FAILED for " + batchCount + " plugins due to user not being confirmed (e.g., by entering password)", -1);
									continueWithClose = false;
								}
							}
							else
							{
								OBLogger.WriteOBLog("Save Process", "Save ABORTED for " + batchCount + " plugins, due to user cancelling validation dialog", -1);
								continueWithClose = false;
							}
						}
						else
						{
							OBLogger.WriteOBLog("Save Process", "Save NOT allowed for " + batchCount + " plugins", -1);
							continueWithClose = false;
						}
					}
					else if (saveOption == SaveChangeOption.NoSave)
					{
						// This marks the close as discarding changes, so unattached devices are
						// removed after a successful close.
						nosave = true;
						UpdateStatusBar("");
						continueWithClose = true;
					}
					else if (saveOption == SaveChangeOption.NoAction)
					{
						continueWithClose = true;
					}
					else
					{
						continueWithClose = false;
					}
				}

				if (continueWithClose)
				{
					result = this.CheckAndClosePlugins(whichPluginManager, plugins, scope, nosave);
					// Devices are removed only when the close succeeded and the changes were
					// discarded.
					if (result && nosave)
					{
						RemoveUnattachedDevices(true);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// If the required scope is not the main app scope, perform the RefreshLists action on the home plugin
		/// </summary>
		/// <param name="scope">The required scope</param>
		private void RefreshLists(string scope)
		{
			// RefreshLists (used by search/radioButton plugins to reset item types upon save/etc.)
			if (!string.IsNullOrEmpty(scope) && !StringUtilities.StrEq(scope, "MainApp"))
			{
				IDSPluginAction refreshListsAction = new DSPluginAction("RefreshLists");
				this.HomeDocumentEditorPlugin.PerformAction(refreshListsAction);
			}
		}

		/// <summary>
		/// Remove all unattached devices from all jobs in the database
		/// </summary>
		/// <param name="refreshLists">if true, calls RefreshHomeTabLists()</param>
		private void RemoveUnattachedDevices(bool refreshLists)
		{
			this.HomeDocumentEditorPlugin.PerformAction("RemoveUnattachedDevices");
			if (refreshLists)
			{
				this.RefreshHomeTabLists();
			}
		}

		#region Support for DS

		/// <summary>
		/// Validates the active legacy plugin controls.
		/// </summary>
		/// <param name="legacyEditorSuppressingSave">out boolean indicating whether the legacy editor is suppressing save</param>
		/// <returns></returns>
		protected virtual bool ValidateActiveLegacyPluginControls(DSPluginManager whichPluginManager, out bool legacyEditorSuppressingSave)
		{
			bool result = true;
			legacyEditorSuppressingSave = false;

			if (whichPluginManager != null)
			{
				IDSPlugin activePlugin = whichPluginManager.GetActivePlugin();
				if (activePlugin != null)
				{
					IDSPluginActionResponse response = activePlugin.PerformAction("CheckIsLegacy");
					// Only an active legacy plugin with invalid data blocks the save. In that case
					// OK closes without saving, and Cancel (the default) stops the close.
					if (response.Result == ActionResult.Success && (bool)response.GetResponseDataValue("IsLegacy", false))
					{
						UserMessages valMessages = new UserMessages();
						if (whichPluginManager.ValidatePlugin(activePlugin, valMessages, false, false) == ValidityStatus.Invalid)
						{
							legacyEditorSuppressingSave = true;
							if (MessageBox.Show(valMessages.MergedMessages + Environment.NewLine + Environment.NewLine + Translations[5015,"Click OK to close the job without saving, or cancel to return to the job"].Text,
								Translations[99527, "Close"].Text, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) == MessageBoxResult.OK)
							{
								result = true; // Yes need to close
							}
							else
							{
								result = false; // Don't need to close - no changes
							}
						}
					}
				}
			}
			return result;
		}

		private bool AdditionalLegacyHandlingBeforeClose(IList<IDSPlugin> plugins, DSPluginManager whichPluginManager, out bool okToClose, out bool legacyEditorSuppressingSave)
		{
			// synchronise legacy job data in all plugins - this is required for DS integration
			this.SynchroniseLegacyJobData(plugins);

			// Look for any current legacy plugin controls that might not have been saved 
			// so that currently selected values are saved
			bool result = ValidateActiveLegacyPluginControls(whichPluginManager, out legacyEditorSuppressingSave);
			okToClose = result;

			return result;
		}

		private void SynchroniseLegacyJobData(IList<IDSPlugin> plugins)
		{
			foreach (IDSPlugin plugin in plugins)
			{
				if (plugin != null)
				{
					plugin.PerformAction("SynchroniseLegacyJobData");
				}
			}
		}

		#endregion

		/// <summary>
		/// Gets the owned information items for plugins, and reject all changes within them
		/// </summary>
		/// <param name="plugins">The plugins.</param>
		private void RejectChangesForPlugins(IList<IDSPlugin> plugins)
		{
			// Items are gathered into sets so each one is rejected once, even when it is shared by
			// several plugins.
			HashSet<IInformationItem> escalateItemsForReject = new HashSet<IInformationItem>(); 
			HashSet<IInformationItem> directItemsForReject = new HashSet<IInformationItem>();

			foreach (IDSPlugin dsPlugin in plugins)
			{
				IList<IInformationItem> ownedItems = this.GetOwnedInformationItemsForPlugin(dsPlugin);
				IList<IInformationItem> suppressingItems = this.GetOwnedInformationItemsSuppressingChildrenForPlugin(dsPlugin);
				AddItemsToSet(ownedItems, escalateItemsForReject);
				AddItemsToSet(suppressingItems, directItemsForReject);
			}
			// reject any local changes, e.g. for sign status, local related item references, and so on
			foreach (IInformationItem item in directItemsForReject)
			{
				item.RejectLocalChanges();
			}
			// reject changes and remove added items in descendants of the item that need escalated rejection
			foreach (IInformationItem item in escalateItemsForReject)
			{
				item.RejectChanges();
			}
		}

		/// <summary>
		/// Each check returns false for a null plugin, a failed action or a missing flag, and logs
		/// the outcome.
		/// </summary>
		private bool CheckSignPluginAllowed(IDSPlugin plugin, string saveScope)
		{
			bool result = false;
			if (plugin != null)
			{
				IDSPluginAction getStatusAction = plugin.CreateAction("GetStatus");
				// This action uses a value supplied, but assumes isOKToClose is false, so does not attempt the actual close
				getStatusAction.SetActionDataValue("CheckCanSign", true);
				// The SaveScope is used to alter what happens in a plugin when signing due to a close, so that it knows what prevents closing
				getStatusAction.SetActionDataValue("SaveScope", saveScope);
				IDSPluginActionResponse response = plugin.PerformAction(getStatusAction);
				if (response.Result == ActionResult.Success)
				{
					result = (bool)response.GetResponseDataValue("CanSign", false);
				}
			}
			if (result)
			{
				OBLogger.WriteOBLog("Save Process", "Signing is allowed for plugin " + plugin, -1);
			}
			else
			{
				OBLogger.WriteOBLog("Save Process", "Signing is NOT allowed for plugin " + plugin, -1);
			}
			return result;
		}

		private bool CheckSignPluginsAllowed(IList<IDSPlugin> plugins, out IList<IDSPlugin> signablePlugins, string saveScope)
		{
			bool result = false;
			signablePlugins = new List<IDSPlugin>();

			if (plugins != null)
			{
				foreach (IDSPlugin plugin in plugins)
				{
					if (CheckSignPluginAllowed(plugin, saveScope))
					{
						// The method is true when at least one plugin can sign, and only those
						// plugins are returned.
						result = true;
						signablePlugins.Add(plugin);
					}
				}
			}
			return result;
		}

		public bool CheckSavePluginAllowed(IDSPlugin plugin, string saveScope, bool saveAs)
		{
			bool result = false;
			if (plugin != null)
			{
				IDSPluginAction getStatusAction = plugin.CreateAction("GetStatus");
				// This action uses a value supplied, but assumes isOKToClose is false, so does not attempt the actual close
				getStatusAction.SetActionDataValue("CheckCanSave", true);
				// The SaveScope is used to alter what happens in a plugin when saving due to a close, so that it knows what prevents closing
				getStatusAction.SetActionDataValue("SaveScope", saveScope);
				// The SaveAs context is used to determine whether this is a save as part of any Save + Close operation, or a Save As operation
				// The context determines the checks performed - e.g., a Save + Close may involve pre-save validation of description items, which
				// is a 'save prevention' requirement, whereas a Save as operation must allow multiple items in a DS6/DP5 order to exist with the
				// same description - although most other pre-save validation, e.g. report style match, should still be enforced
				getStatusAction.SetActionDataValue("SaveAs", saveAs);
				IDSPluginActionResponse response = plugin.PerformAction(getStatusAction);
				if (response.Result == ActionResult.Success)
				{
					result = (bool)response.GetResponseDataValue("CanSave", false);
				}
			}
			if (result)
			{
				OBLogger.WriteOBLog("Save Process", "Save is allowed for plugin " + plugin, -1);
			}
			else
			{
				OBLogger.WriteOBLog("Save Process", "Save is NOT allowed for plugin " + plugin, -1);
			}
			return result;
		}

		private bool CheckSavePluginsAllowed(IList<IDSPlugin> plugins, string saveScope)
		{
			// One refusal stops the loop. A null or empty list returns false, so nothing is saved.
			bool result = false;
			if (plugins != null)
			{
				foreach (IDSPlugin plugin in plugins)
				{
					result = CheckSavePluginAllowed(plugin, saveScope, false);
					if (!result)
					{
						break;
					}
				}
			}
			return result;
		}

		private bool CheckClosePluginAllowed(IDSPlugin plugin, string closeScope)
		{
			bool result = false;
			if (plugin != null)
			{
				IDSPluginAction getStatusAction = plugin.CreateAction("GetStatus");
				// This action uses a value supplied, but assumes isOKToClose is false, so does not attempt the actual close
				getStatusAction.SetActionDataValue("CheckCanClose", true);
				// The closeOrSaveScope is used to alter what happens in a plugin when saving due to a close, so that it knows what prevents closing
				getStatusAction.SetActionDataValue("CloseScope", closeScope);
				IDSPluginActionResponse response = plugin.PerformAction(getStatusAction);
				if (response.Result == ActionResult.Success)
				{
					result = (bool)response.GetResponseDataValue("CanClose", false);
				}
			}
			if (result)
			{
				OBLogger.WriteOBLog("Close Process", "Close is allowed for plugin " + plugin + " - scope: " + closeScope, -1);
			}
			else
			{
				OBLogger.WriteOBLog("Close Process", "Close is NOT allowed for plugin " + plugin + " - scope: " + closeScope, -1);
			}
			return result;
		}
		#endregion

		#endregion

		#endregion
	}
}
