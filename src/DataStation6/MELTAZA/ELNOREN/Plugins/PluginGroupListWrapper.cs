using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Media;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Plugins
{
	/// <summary>
	/// This is a wrapper for the a group of plugins to support display in the user interface.  It acts as a
	/// conduit between xuml interface and the properties and methods of underlying IDSPlugins.
	/// </summary>
	public class PluginGroupListWrapper : INotifyPropertyChanged
	{
		/// <summary>
		/// Each wrapper in this collection holds a handler on its plugin, so call
		/// RemoveEventHandlers before dropping the group.
		/// </summary>
		private ObservableCollection<PluginListWrapper> pluginWrappers = new ObservableCollection<PluginListWrapper>();
		private bool groupExpanded = true;
		private bool showGroupDisplayName = false;
		private bool canCloseGroup = false;

		public event PropertyChangedEventHandler PropertyChanged;

		public ObservableCollection<PluginListWrapper> PluginWrappers
		{
			get { return pluginWrappers; }
			set { pluginWrappers = value; }
		}

		/// <summary>
		/// Builds a new list on each read, in wrapper order. Changing the returned list does not
		/// change PluginWrappers.
		/// </summary>
		public IEnumerable<IDSPlugin> Plugins
		{
			get
			{
				IList<IDSPlugin> plugins = new List<IDSPlugin>();
				foreach (PluginListWrapper wrapper in pluginWrappers)
				{
					plugins.Add(wrapper.Plugin);
				}
				return plugins;
			}
		}

		/// <summary>
		/// Taken from the first wrapper only. An empty group gives an empty string rather than
		/// null.
		/// </summary>
		public string GroupDisplayName
		{
			get
			{
				string groupDisplayName = "";
				if (pluginWrappers.Count > 0)
				{
					groupDisplayName = pluginWrappers[0].GroupDisplayName;
				}
				return groupDisplayName;
			}
		}

		public bool CanCloseGroup
		{
			get { return canCloseGroup; }
			set
			{
				if (canCloseGroup != value)
				{
					canCloseGroup = value;
					OnPropertyChanged("CanCloseGroup");
				}
			}
		}

		public bool ShowGroupDisplayName
		{
			get { return showGroupDisplayName; }
			set
			{
				if (showGroupDisplayName != value)
				{
					showGroupDisplayName = value;
					OnPropertyChanged("ShowGroupDisplayName");
				}
			}
		}

		public bool GroupExpanded
		{
			get { return groupExpanded; }
			set
			{
				if (groupExpanded != value)
				{
					groupExpanded = value;
					OnPropertyChanged("GroupExpanded");

					// Set all the plugin wrappers to be visible or not based on the group
					foreach (PluginListWrapper wrapper in PluginWrappers)
					{
						// Wrappers added after this flag is set keep their own
						// IsPartOfExpandedGroup value, which starts as true, until the flag
						// changes again.
						wrapper.IsPartOfExpandedGroup = groupExpanded;
					}
				}
			}
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// This method removes event handlers.
		/// </summary>
		public void RemoveEventHandlers()
		{
			// Each plugin holds a reference to its wrapper through ActionOccurred. Call this
			// before discarding the group, or the wrappers stay alive and keep raising
			// notifications.
			foreach (PluginListWrapper wrapper in PluginWrappers)
			{
				wrapper.RemoveEventHandlers();
			}
		}	
	}
	
	/// <summary>
	/// This is a wrapper for the IDSPlugin class to make it easier to support display in the navigation
	/// user interface.  It acts as a conduit between navigation xml interface and the properties and methods
	/// of the IDSPluginObject.
	/// </summary>
	public class PluginListWrapper : INotifyPropertyChanged
	{
		/// <summary>
		/// This IDSPlugin associated with this instance.
		/// </summary>
		private IDSPlugin plugin = null;
		/// <summary>The plugin manager that controls all the plugins</summary>
		private DSPluginManager pluginManager;
		/// <summary>Indicates whether this is the first wrapper object in its plugin group.</summary>
		private bool isFirstInGroup;
		/// <summary>Indicates whether this is the last wrapper object in its plugin group.</summary>
		private bool isLastInGroup;

		/// <summary>Cache for whether the dirty indicator should be shown in the ui or not</summary>
		private bool? cachedShowDirtyIndicator = null;

		// Caches for information items owned by the plugin
		private IList<IInformationItem> cachedOwnedItems = null;
		/// <summary>
		/// Both caches are null until first read and after ClearOwnedItemsLists. A null cache makes
		/// the next read ask the plugin again. While a cache is filled, each listed item holds a
		/// handler back to this wrapper.
		/// </summary>
		private IList<IInformationItem> cachedOwnedItemsSuppressingChildren = null;

		/// <summary>Cache of whether or not to use explicit dirty checking</summary>
		private bool cachedUseExplicitDirtyCheck = false;

		/// <summary>This collection contains the current constructive user messages for case elements.</summary>
		IUserMessages userMessages;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// This property gives a reference to the wrapper that preceded this one in the UI.  It can be useful
		/// for determining the tasks that preceded it.  A next field is not available as setting that one would
		/// require changing the properties of the one that preceded it.  It is set by the plugin manager as the
		/// wrappers are created.
		/// </summary>
		public PluginListWrapper PrecedingPluginWrapper { get; set; }

		/// <summary>
		/// Starts true, so a wrapper is shown until its group is collapsed.
		/// </summary>
		private bool isPartOfExpandedGroup = true;

		/// <summary>
		/// The plugin must not be null, because the subscription below uses it.
		/// PrecedingPluginWrapper and the first and last flags are set after construction, so the
		/// arrows are only correct after Refresh.
		/// </summary>
		public PluginListWrapper(IDSPlugin plugin, DSPluginManager pluginManager)
		{
			this.Plugin = plugin;
			this.pluginManager = pluginManager;
			
			// Listen on the event coming back from the plugin.  Note that this event really only occurs on the setting of IsActive.
			plugin.ActionOccurred += new EventHandler<DSPluginActionEventArgs>(plugin_ActionOccurred);
		}

		/// <summary>
		/// This method handles status change messages from the plugin.  
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void plugin_ActionOccurred(object sender, DSPluginActionEventArgs e)
		{
			// Status changes all arrive under one action type, and StatusType picks which bound
			// properties to re-read. Any other action or status type is ignored.
			if (e.Action.ActionType == "ReportStatusChanged")
			{
				string statusType = (string)e.Action.GetActionDataValue("StatusType", "");
				if (statusType == "IsActive")
				{
					OnPropertyChanged("IsActive");
					OnPropertyChanged("EditorValidity");
					OnPropertyChanged("CanClose");
					OnPropertyChanged("ShowValidation");
					OnPropertyChanged("Icon");
					OnPropertyChanged("EditorAvailable");
					OnPropertyChanged("EditorEnabled");

					// Depending on whether the plugin applies dirty as an ovveride, changing the active plugin
					// may change the dirty state.
					if (cachedUseExplicitDirtyCheck)
					{
						// cachedUseExplicitDirtyCheck is only updated when UseExplicitDirtyCheck
						// is read, which IsDirty does. This test therefore reflects the last read,
						// not the plugin's current answer.
						OnPropertyChanged("IsDirty");
					}
				}
				else if (statusType == "EditorValidity")
				{
					OnPropertyChanged("EditorValidity");
				}
				else if (statusType == "EditorAvailability")
				{
					OnPropertyChanged("EditorAvailable");
					OnPropertyChanged("EditorEnabled");
				}
				else if (statusType == "Navigation")
				{
					OnPropertyChanged("CanClose");
					OnPropertyChanged("ShowValidation");
					OnPropertyChanged("Icon");
					// The arrow and padding properties have no change notification of their own.
					// Only the notifications raised in RefreshArrows update the display.
					RefreshArrows();
				}
				else if (statusType == "Dirtiness")
				{
					OnPropertyChanged("UseExplicitDirtyCheck");
					OnPropertyChanged("IsDirty");
				}
				else if (statusType == "OwnedInformationItems")
				{
					// This is an unlikely case used for some special task cases where a task changes its item list on the rebuild of a task layout.
					ClearOwnedItemsLists();

					// Notify so that any listeners for item changes can work.
					OnPropertyChanged("OwnedInformationItems");
					// Listeners re-read these properties, which rebuilds both caches from the
					// plugin because they were just cleared.
					OnPropertyChanged("OwnedInformationItemsSuppressingChildren");
					OnPropertyChanged("IsDirty");	// Recheck this as we swapped out the item list
				}
			}
		}

		/// <summary>
		/// This method removes event handlers and clears item caches.
		/// </summary>
		public void RemoveEventHandlers()
		{
			// Remove Item Event handling
			ClearOwnedItemsLists();
			
			// Plugin events
			if (plugin != null)
			{
				// A new delegate for the same method on this instance compares equal, so this
				// removes the handler added in the constructor. Running it twice does no harm.
				plugin.ActionOccurred -= new EventHandler<DSPluginActionEventArgs>(plugin_ActionOccurred);
			}
		}

		/// <summary>
		/// This method clears out the cache of owned items.
		/// </summary>
		private void ClearOwnedItemsLists()
		{
			// Handling notifications for owned items
			if (cachedOwnedItems != null)
			{
				// Handlers must come off before the lists are dropped. Otherwise the items keep
				// this wrapper alive and keep raising IsDirty on it.
				foreach (IInformationItem item in cachedOwnedItems)
				{
					item.PropertyChanged -= CachedOwnedItem_PropertyChanged;	
				}
			}
			// Suppress children     
			if (cachedOwnedItemsSuppressingChildren != null)
			{
				foreach (IInformationItem item in cachedOwnedItemsSuppressingChildren)
				{
					item.PropertyChanged -= CachedOwnedItemSuppressingChildren_PropertyChanged;
				}
			}

			// Null marks the caches as stale, so the next read of either property rebuilds it.
			cachedOwnedItems = null;
			cachedOwnedItemsSuppressingChildren = null;
		}

		/// <summary>
		/// This method ensures that arrows are up to date while dragging tasks around.
		/// </summary>
		private void RefreshArrows()
		{
			if (plugin != null)
			{
				// PrecedingPluginWrapper and the first and last flags must be set before this
				// runs. The preceding wrapper must also be refreshed first, because LeftArrow
				// reads its RightArrow.
				IDSPluginAction action = CreatePluginAction("GetPluginNavigationLayoutOptions");
				IDSPluginActionResponse response = plugin.PerformAction(action);
				// If the call fails, nothing changes and no notification is raised, so the
				// previous arrows and padding stay.
				if (response.Result == ActionResult.Success)
				{
					this.PadBefore = (bool)response.GetResponseDataValue("PadBefore", false);
					this.PadAfter = (bool)response.GetResponseDataValue("PadAfter", false);

					// The left arrow is supposed to show if the preceding object shows a right arrow,
					// which indicates agreement among the tasks about the pad before and after preference.
					// Additionally, the left arrow is never shown if the task is first in the group, or the
					// preceding task is not in the group.
					if (isFirstInGroup == true)
					{
						this.LeftArrow = false;
					}
					else if (PrecedingPluginWrapper == null ||
								PrecedingPluginWrapper.RightArrow == false)
					{
						this.LeftArrow = false;
					}
					else
					{
						// The plugin's wish is used only here. If the plugin asks for a left arrow
						// but the preceding wrapper's RightArrow is false, LeftArrow stays false.
						this.LeftArrow = (bool)response.GetResponseDataValue("LeftArrow", false);
					}

					// Right arrow is never show if the task is last in the group.
					if (isLastInGroup == true)
					{
						this.RightArrow = false;
					}
					else
					{
						// These values might have changed
						this.RightArrow = (bool)response.GetResponseDataValue("RightArrow", false);
					}

					// The combined properties are computed, so they need their own notifications
					// to update bindings.
					OnPropertyChanged("LeftArrow");
					OnPropertyChanged("RightArrow");
					OnPropertyChanged("LeftAndRightArrow");
					OnPropertyChanged("PadBefore");
					OnPropertyChanged("PadAfter");
					OnPropertyChanged("PadBeforeAndAfter");
				}
			}
		}

		/// <summary>This property holds the indicator of whether there is spacing (validation and enter arrow space) before this object.</summary>
		public bool PadBefore { private set; get; }

		/// <summary>This property holds the indicator of whether there is spacing (validation and enter arrow space) after this object.</summary>
		public bool PadAfter { private set; get; }

		/// <summary>
		/// If PadBefore is true and PadAfter is false, this gives false.
		/// </summary>
		public bool PadBeforeAndAfter
		{
			get
			{
				return PadBefore && PadAfter;
			}
		}

		/// <summary>This property holds the indicator of whether there is an enter arrow on the left of this object.</summary>
		public bool LeftArrow { private set; get; }

		/// <summary>This property holds the indicator of whether there is an enter arrow on the right of this object.</summary>
		public bool RightArrow { private set; get; }

		public bool LeftAndRightArrow
		{
			get
			{
				return LeftArrow && RightArrow;
			}
		}

		/// <summary>
		/// This property indicates whether this plugin has been initialised or not.
		/// </summary>
		public bool IsInitialised
		{
			get
			{
				// False when there is no plugin or when GetStatus fails.
				bool isInitialised = false;
				
				if (plugin != null)
				{
					IDSPluginAction action = CreatePluginAction("GetStatus");
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						isInitialised = (bool)response.GetResponseDataValue("IsInitialised");
					}
				}

				return isInitialised;
			}
		}
		/// <summary>
		/// This property indicates whether this plugin is in the activated state or not.  This is the state where
		/// the plugin is the entire tool the user is currently using.
		/// </summary>
		public bool IsActive
		{
			get
			{
				bool isActive = false;
				
				if (plugin != null)
				{
					IDSPluginAction action = CreatePluginAction("GetStatus");
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						isActive = (bool)response.GetResponseDataValue("IsActive");
					}
				}

				return isActive;
			}
			set
			{
				// Only activation is forwarded. Setting false is ignored, and so is any request
				// while the system is busy or there is no information manager. The displayed state
				// follows the plugin's IsActive status change, not this setter.
				if (pluginManager.InformationManager != null && pluginManager.InformationManager.SystemBusy == false)
				{
					if (value == true)
					{
						pluginManager.ActivatePlugin(plugin, true, false);
					}
				}
			}
		}

		/// <summary>
		/// This property gets the closing status of the plugin view.
		/// </summary>
		public bool CanClose
		{
			get
			{
				// False when there is no plugin or the call fails, so the close option is not
				// offered in those cases.
				bool canClose = false;

				if (plugin != null)
				{
					IDSPluginAction action = CreatePluginAction("GetPluginNavigationLayoutOptions");
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						canClose = (bool)response.GetResponseDataValue("CanClose", false);
					}
				}

				return canClose;
			}
		}

		/// <summary>
		/// This property gets the icon for the plugin.
		/// </summary>
		public ImageSource Icon
		{
			get
			{
				ImageSource iconSource = null;

				if (plugin != null)
				{
					IDSPluginAction action = CreatePluginAction("GetPluginNavigationLayoutOptions");
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						iconSource = response.GetResponseDataValue("Icon", null) as ImageSource;
					}
				}

				return iconSource;
			}
		}

		/// <summary>
		/// This property gives whether the plugin wants to show item validation in the ui.  It could be that
		/// some user action triggered data to change that had item validation impact on ones that were then
		/// inactive.  This property just indicates what is actually shown.
		/// </summary>
		public bool ShowValidation
		{
			get
			{
				// Defaults to true, so validation stays shown when there is no plugin, the call
				// fails or no value is returned.
				bool isActive = true;

				if (plugin != null)
				{
					IDSPluginAction action = CreatePluginAction("GetPluginNavigationLayoutOptions");
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						isActive = (bool)response.GetResponseDataValue("ShowValidationIcon", true);
					}
				}

				return isActive;
			}
		}

		/// <summary>
		/// This property indicates whether this plugin wrapper is the first in its group.  This is important for determining
		/// whether the left arrow should be displayed or not.
		/// </summary>
		public bool IsFirstInGroup
		{
			get { return isFirstInGroup; }
			set
			{
				if (isFirstInGroup != value)
				{
					isFirstInGroup = value;
					OnPropertyChanged("IsFirstInGroup");
				}
			}
		}

		/// <summary>
		/// This property indicates whether this plugin wrapper is the last in its group.  This is important for determining
		/// whether the right arrow should be displayed or not.
		/// </summary>
		public bool IsLastInGroup
		{
			get { return isLastInGroup; }
			set
			{
				if (isLastInGroup != value)
				{
					isLastInGroup = value;
					OnPropertyChanged("IsLastInGroup");
				}
			}
		}

		/// <summary>
		/// This method indicates whether this plugin has an editor that has signaled a validity status for 
		/// the current case and if it does, what that validity status is.  Note that if this says there is no
		/// validity to report, there could still be validity at the case level.
		/// </summary>
		public ValidityStatus EditorValidity
		{
			get
			{
				ValidityStatus editorValidity = ValidityStatus.NotValidated;

				// With validation hidden the plugin is not asked, and the result is NotValidated.
				if (plugin != null && ShowValidation == true)
				{
					IDSPluginAction action = CreatePluginAction("GetStatus");
					action.SetActionDataValue("CheckEditorValidity", true);
					// A fresh collection is made on every call and later stored in UserMessages.
					// As a result, every read of EditorValidity also raises a UserMessages change.
					IUserMessages userMessages = new UserMessages();
					action.SetActionDataValue("UserMessages", userMessages);
					action.SetActionDataValue("QuickCheck", true);	// Indicate to do the most minimal check for validation.
					action.Source = "PluginWrapper for " + plugin.ID;
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						editorValidity = (ValidityStatus)response.GetResponseDataValue("EditorValidity");
					}

					// Update the user messages for caselevel nav right now.  This is part of the process of 
					// indicating on an editor that there is invalidity, displaying throughout the case hierarchy, but then
					// showing a message on the case item when the user clicks at the case level.  Can't update
					// the field that handles this because we could in an infinite loop chasing updates having to do with constructive navigation.
					this.UserMessages = userMessages;
				}
				
				return editorValidity;
			}
		}

		/// <summary>
		/// This method indicates whether this plugin has an editor that is available for display.  The plugin in some cases
		/// effectively has an editor but it is not displayed as in some cases per investigator, etc.  There could still be standard UI elements
		/// for the object, such as with investigator, here to manage the CI's.
		/// </summary>
		public bool EditorAvailable
		{
			get
			{
				// False only when there is no plugin or the call fails. A successful call that
				// omits the value gives true.
				bool exists = false;
				
				if (plugin != null)
				{
					IDSPluginAction action = CreatePluginAction("GetStatus");
					action.SetActionDataValue("CheckEditorAvailability", true);
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						exists = (bool)response.GetResponseDataValue("EditorAvailable", true);
					}
				}

				return exists;
			}
		}

		/// <summary>
		/// This method indicates whether this plugin has an editor that can be interacted with at the moment.  This could be
		/// false if the editor is still there just for status display purposes but not interactive.
		/// </summary>
		public bool EditorEnabled
		{
			get
			{
				// Same defaults as EditorAvailable: false when there is no plugin or the call
				// fails, true when the value is omitted.
				bool enabled = false;
				
				if (plugin != null)
				{
					IDSPluginAction action = CreatePluginAction("GetStatus");
					action.SetActionDataValue("CheckEditorAvailability", true);
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						enabled = (bool)response.GetResponseDataValue("EditorEnabled", true);
					}
				}

				return enabled;
			}
		}

		/// <summary>This property holds the current constructive user messages for case level navigation.</summary>
		public IUserMessages UserMessages
		{
			get
			{
				return userMessages;
			}
			set
			{
				if (userMessages != value)
				{
					userMessages = value;
					OnPropertyChanged("UserMessages");
				}
			}
		}

		/// <summary>
		/// This method indicates whether this plugin has an editor that has signaled a validity status for 
		/// the case beyond the mere current case it is working with.  For instance it could have a validity
		/// status indicating that the extent of declared nodes was incomplete.
		/// </summary>
		public ValidityStatus JobValidity
		{
			get
			{
				// NotValidated when there is no plugin or the call fails.
				ValidityStatus jobValidity = ValidityStatus.NotValidated;

				if (plugin != null)
				{
					IDSPluginAction action = CreatePluginAction("GetStatus");
					action.SetActionDataValue("CheckJobValidity", true);
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						jobValidity = (ValidityStatus)response.GetResponseDataValue("JobValidity");
					}
				}
				
				return jobValidity;
			}
		}

		/// <summary>Property giving the information items owned by the plugin/task for the case.</summary>
		public IList<IInformationItem> OwnedInformationItems
		{
			get
			{
				// Know we have cached wrappers.... just return them
				if (cachedOwnedItems != null)
				{
					return cachedOwnedItems;
				}

				// Remove handlers from any old wrapper
				if (cachedOwnedItems != null)
				{
					foreach (IInformationItem item in cachedOwnedItems)
					{
						item.PropertyChanged -= CachedOwnedItem_PropertyChanged;
					}
				}

				// Stays null when the count is zero or the call fails. Then nothing is cached and
				// every read asks the plugin again.
				IList<IInformationItem> items = null;
				if (plugin != null)
				{
					// Call the plugin to get the list of guids
					IDSPluginAction action = CreatePluginAction("GetOwnedInformationItemGuids");
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						// Guids come under indexed keys. For example, a count of 3 reads
						// OwnedInformationItemGuid0, OwnedInformationItemGuid1 and
						// OwnedInformationItemGuid2.
						int guidCount = (int)response.GetResponseDataValue("OwnedInformationItemCount", 0);
						if (guidCount > 0)
						{
							items = new List<IInformationItem>();
							for (int i = 0; i < guidCount; i++)
							{
								Guid itemGuid = (Guid)response.GetResponseDataValue("OwnedInformationItemGuid" + i);
								IInformationItem item = InformationManager.GetInstance().GetItem(itemGuid);
								// Guids the information manager does not resolve are skipped, so
								// the list can be shorter than the count.
								if (item != null)
								{
									items.Add(item);
								}
							}
						}
					}
				}

				// Save into the wrapper field
				cachedOwnedItems = items;

				// Install listeners for this new list
				if (cachedOwnedItems != null)
				{
					// Reading this property is what starts tracking item IsDirty changes. Until it
					// is read, item changes raise nothing here.
					foreach (IInformationItem item in cachedOwnedItems)
					{
						item.PropertyChanged += CachedOwnedItem_PropertyChanged;
					}
				}

				return items;
			}
		}

		/// <summary>Property giving the information items owned by the plugin/task for the case, only if they are not suppressing their children.</summary>
		public IList<IInformationItem> OwnedInformationItemsSuppressingChildren
		{
			get
			{
				// Know we have cached wrappers.... just return them
				if (cachedOwnedItemsSuppressingChildren != null)
				{
					return cachedOwnedItemsSuppressingChildren;
				}

				// Remove handlers from any old wrapper
				if (cachedOwnedItems != null)
				{
					foreach (IInformationItem item in cachedOwnedItems)
					{
						item.PropertyChanged -= CachedOwnedItemSuppressingChildren_PropertyChanged;
					}
				}

				IList<IInformationItem> items = null;
				if (plugin != null)
				{
					// Call the plugin to get the list of guids
					IDSPluginAction action = CreatePluginAction("GetOwnedInformationItemGuids");
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						// Same call as OwnedInformationItems but read under different keys. The
						// two lists are cached and listened to separately.
						int guidCount = (int)response.GetResponseDataValue("OwnedInformationItemSuppressingChildrenCount", 0);
						if (guidCount > 0)
						{
							items = new List<IInformationItem>();
							for (int i = 0; i < guidCount; i++)
							{
								Guid itemGuid = (Guid)response.GetResponseDataValue("OwnedInformationItemSuppressingChildrenGuid" + i);
								IInformationItem item = InformationManager.GetInstance().GetItem(itemGuid);
								if (item != null)
								{
									items.Add(item);
								}
							}
						}
					}
				}

				// Save into the wrapper field
				cachedOwnedItemsSuppressingChildren = items;

				// Install listeners for this new list
				if (cachedOwnedItemsSuppressingChildren != null)
				{
					foreach (IInformationItem item in cachedOwnedItemsSuppressingChildren)
					{
						item.PropertyChanged += CachedOwnedItemSuppressingChildren_PropertyChanged;
					}
				}

				return items;
			}
		}

		/// <summary>
		/// This method handles property changed notifications from owned cached items.  
		/// </summary>
		/// <param name="sender">The item sending the notification.</param>
		/// <param name="e">The property changed args.</param>
		private void CachedOwnedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only an item's IsDirty is passed on, and always as this wrapper's IsDirty. Other
			// item changes are ignored.
			if (e.PropertyName == "IsDirty")
			{
				OnPropertyChanged("IsDirty");
			}
		}

		/// <summary>
		/// This method handles property changed notifications from owned cached items where only local changes must be observed.  
		/// This really is intended to avoid any recursion issues that would come about for change notification on children.
		/// </summary>
		/// <param name="sender">The item sending the notification.</param>
		/// <param name="e">The property changed args.</param>
		private void CachedOwnedItemSuppressingChildren_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Listens to IsLocallyDirty rather than IsDirty, so changes in an item's children do
			// not reach here.
			if (e.PropertyName == "IsLocallyDirty")
			{
				OnPropertyChanged("IsDirty");
			}
		}
	
		/// <summary>
		/// This method indicates whether the task that this wrapper wraps uses explicit dirtiness detection.  If this is
		/// false, it means that the owned items are checked instead to detect the dirty state of the plugin.
		///
		/// This flag is useful during save processing to decide which items truly need to be considered for save... workflow sequence items
		/// for instance may have dirty contents (suppressed children issues) without the workflow sequence item itself indicating `IsDirty`.
		/// </summary>
		public bool UseExplicitDirtyCheck
		{
			get
			{
				bool useONLY = false;

				if (plugin != null)
				{
					IDSPluginAction action = CreatePluginAction("GetStatus");
					IDSPluginActionResponse response = plugin.PerformAction(action);
					if (response.Result == ActionResult.Success)
					{
						useONLY = (bool)response.GetResponseDataValue("UseExplicitDirtyCheck");
					}
				}
				
				// This is the only place the cache tested in plugin_ActionOccurred is updated.
				cachedUseExplicitDirtyCheck = useONLY;
				return useONLY;
			}
		}

		/// <summary>
		/// This property indicates whether the UI should show a dirty indicator for the task in the nav bar.
		/// </summary>
		public bool ShowDirtyIndicator
		{
			get
			{
				// Defaults to true when there is no plugin or the call fails.
				bool showIndicator = true;

				// Make use of a cache since this was being called so many times during the same UI state anyways to check item validity.
				if (cachedShowDirtyIndicator != null)
				{
					showIndicator = cachedShowDirtyIndicator.Value;
				}
				else
				{
					if (plugin != null)
					{
						IDSPluginAction action = CreatePluginAction("GetStatus");
						action.SetActionDataValue("CheckWhetherDirtyIndicatorShown", true);
						IDSPluginActionResponse response = plugin.PerformAction(action);
						if (response.Result == ActionResult.Success)
						{
							showIndicator = (bool)response.GetResponseDataValue("ShowDirtyIndicator", true);
						}
					}
					// The first answer is kept for this wrapper's lifetime, and nothing in this
					// class resets it.
					cachedShowDirtyIndicator = showIndicator;
				}
				return showIndicator;
			}
		}

		/// <summary>
		/// This property indicates whether this plugin has unsaved data.
		/// The INTENT of this method is to ask the plugin manager... any work deeper than this is WRONG.  The plugins must take care of the overall dirtiness status.
		///
		/// This use of the PluginWrapper is a convenience cache only.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				bool isDirty = false;

				// Each read asks the plugin which mode to use, and also refreshes
				// cachedUseExplicitDirtyCheck.
				if (UseExplicitDirtyCheck)
				{
					isDirty = IsDirtyExplicit();
				}
				else
				{
					isDirty = IsDirtyAuto();
				}
				return isDirty;
			}
		}

		/// <summary>
		/// This method runs the explicit dirty check back into the plugin for clarity of the IsDirty method.
		/// </summary>
		/// <returns>Whether the plugin reports itself dirty via the explicit dirty check.</returns>
		private bool IsDirtyExplicit()
		{
			bool isDirty = false;

			if (plugin != null)
			{
				IDSPluginAction action = CreatePluginAction("GetStatus");
				action.SetActionDataValue("CheckDirtyExplicit", true);	// Indicate we want dirty check back.
				IDSPluginActionResponse response = plugin.PerformAction(action);
				if (response.Result == ActionResult.Success)
				{
					isDirty = (bool)response.GetResponseDataValue("IsDirtyExplicit");
				}
			}
			return isDirty;
		}

		/// <summary>
		/// This method runs the check for the task's set of owned info items to see if any unsaved state exists that should mark it dirty.
		/// </summary>
		/// <returns>Whether the plugin is dirty according to an automatic check by the plugin manager.</returns>
		private bool IsDirtyAuto()
		{
			bool isDirty = false;

			// Get the items owned ignoring any children
			IList<IInformationItem> ownedItems = OwnedInformationItemsSuppressingChildren;
			// First pass checks only local changes of the owned items. Reading the property also
			// fills that cache and attaches its listeners.
			if (ownedItems != null && ownedItems.Count > 0)
			{
				foreach (IInformationItem item in ownedItems)
				{
					// Use the natural local dirty flag to determine whether this item definitely has local unsaved data.
					if (item.IsLocallyDirty)
					{
						isDirty = true;

						// Break early
						break;
					}
				}
			}

			// The second pass runs only if no item was locally dirty, and it checks unsigned data
			// across the full owned list. For example, no item locally dirty but one item with
			// dirty unsigned data gives true.
			if (!isDirty)
			{
				// Get the list of owned items, now allowing any suppression of children to suppress the dirtiness detection.
				IList<IInformationItem> ownedItemsAndChildren = OwnedInformationItems;
				if (ownedItemsAndChildren != null && ownedItemsAndChildren.Count > 0)
				{
					// Found at least one... now iterate through them to check the dirtiness checker
					foreach (IInformationItem item in ownedItemsAndChildren)
					{
						if (item.HasDirtyUnsignedData)
						{
							isDirty = true;

							// Break early
							break;
						}
					}
				}
			}

			return isDirty;
		}

		/// <summary>
		/// This method creates an action given an action type.  The purpose is to standardize the source string.
		/// </summary>
		/// <param name="actionType">The type of the action.</param>
		/// <returns>A plugin action setup with the correct source.</returns>
		protected virtual DSPluginAction CreatePluginAction(string actionType)
		{
			// Uses plugin.ID, so callers must check plugin for null first, as every caller in this
			// class does.
			return new DSPluginAction(actionType)
			{
				Source = "PluginWrapper for " + plugin.ID
			};
		}

		/// <summary>
		/// This property gets/sets the plugin being wrapped by this object.
		/// </summary>
		public IDSPlugin Plugin
		{
			get { return plugin; }
			set
			{
				plugin = value;
				OnPropertyChanged("Plugin");
			}
		}

		/// <summary>
		/// This property gets the group name that this plugin is part of.  This is an alias for the plugin
		/// exposure of the plugin group grouping.
		/// </summary>
		public string PluginGroupName
		{
			get
			{
				if (plugin != null)
				{
					return plugin.GroupName;
				}
				return null;
			}
		}

		/// <summary>
		/// This property gets the type of the wrapped plugin.  This is useful for identifying special cases.
		/// </summary>
		public Type PluginType
		{
			get
			{
				if (plugin != null)
				{
					return plugin.GetType();
				}
				return null;
			}
		}

		/// <summary>
		/// This property gets the display name for the group.  It is defined by the first plugin in the group.
		/// </summary>
		public string GroupDisplayName
		{
			get
			{
				// An empty string when there is no plugin, the same value an empty group gives.
				string groupDisplayName = "";
				if (plugin != null)
				{
					groupDisplayName = plugin.GroupDisplayName;
				}
				return groupDisplayName;
			}
		}

		/// <summary>
		/// This property tells whether the object is part of the currently expanded group.  Currently where
		/// only a single group can be expanded this boils down to what content is shown at the higher ui level.
		/// </summary>
		public bool IsPartOfExpandedGroup
		{
			get { return isPartOfExpandedGroup; }
			set
			{
				if (IsPartOfExpandedGroup != value)
				{
					isPartOfExpandedGroup = value;
					OnPropertyChanged("IsPartOfExpandedGroup");
				}
			}
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// This method refreshes availability.  It is the bailout case to refresh availability for the slider case.
		/// </summary>
		public void RefreshAvailability()
		{
			OnPropertyChanged("EditorAvailable");
			OnPropertyChanged("EditorEnabled");
		}

		/// <summary>
		/// This method refreshes internal state that possibly changed on a rebuild of the case state... such
		/// as constructive navigation.
		/// </summary>
		public void Refresh()
		{
			// Only arrows and padding are recomputed here. Other properties are updated through
			// plugin status events.
			RefreshArrows();
		}
	}
}
