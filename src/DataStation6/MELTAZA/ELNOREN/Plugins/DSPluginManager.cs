/*
 * Hosts a set of UI plugins for a WPF application. It keeps them in an observable list, orders
 * them by group and index, places their controls in a container panel, merges their menus and
 * command bindings into the main menu and window, and switches which plugin is active. Manager and
 * plugins talk only through string-typed actions: the manager sends actions such as Initialise,
 * GetControl, GetStatus, SetInactive and SetActive through PerformAction and reads named values
 * back from the responses. Actions a plugin raises arrive through its ActionOccurred event at
 * HandlePluginAction. There they are either answered directly, written into the action's own
 * response, or re-raised as manager events whose handlers report back through properties such as
 * Successful or ButtonPressed. Plugins must be added with AddPlugin before InitialisePlugins can
 * reach them, and the GroupedPlugins order drives initialisation and position-based activation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Forms.WPF;
using Panel = System.Windows.Controls.Panel;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Because it adds to WPF panels, windows and menus, its methods must run on the thread that
    /// owns those elements.
    /// </summary>
    public class DSPluginManager
    {
        /// <summary>
        /// Raised only after a successful activation, carrying the newly active plugin.
        /// </summary>
        public event EventHandler<PluginEventArgs> ActivePluginChanged;
        /// <summary>
        /// Raised for RequestLaunchPlugin; handlers set Success on the arguments, and that value
        /// becomes the action's result.
        /// </summary>
        public event EventHandler<PluginEventArgs> LaunchPlugin;
        public event EventHandler<DSPluginActionEventArgs> ShowDeviceSelector;
        public event EventHandler<DSPluginActionEventArgs> ShowNotesList;
        public event EventHandler<DSPluginActionEventArgs> RequestCreateNote;
        /// <summary>
        /// Catch-all channel: action types the manager does not answer itself, including unknown
        /// ones, are forwarded here so the host can answer them through the action's response.
        /// </summary>
        public event EventHandler<DSPluginActionEventArgs> ActionOccurred;
        public event EventHandler<DSPluginActionEventArgs> RequestShowAdminDetails;
        public event EventHandler<RequestBroadcastEventArgs> RequestBroadcast;
        /// <summary>
        /// Handlers show the messages and set ButtonPressed; RequestShowUserMessages and both
        /// validity checks read that value back to decide their outcome.
        /// </summary>
        public event EventHandler<RequestShowUserMessageEventArgs> RequestShowUserMessage;
        /// <summary>
        /// For the close and save events, the manager reads Successful on the arguments after
        /// raising them, so handlers must set it to report the outcome.
        /// </summary>
        public event EventHandler<RequestClosePluginsEventArgs> RequestClosePlugins;
        public event EventHandler<RequestSavePluginsEventArgs> RequestSavePlugins;
        public event EventHandler<RequestSaveItemsEventArgs> RequestSaveItems;
        public event EventHandler<RequestCloseApplicationEventArgs> RequestCloseApplication;

        /// <summary>
        /// Header given to the message lists built by CheckPluginValidityAcceptableToUser.
        /// </summary>
        public string TextValidationWindowTitle { get; set; }

        /// <summary>
        /// Captions for the validation dialog buttons; the button keys stay OK, Cancel and
        /// Continue, and only the shown text comes from these properties.
        /// </summary>
        public string TextOK { get; set; }

        public string TextCancel { get; set; }

        public string TextContinue { get; set; }

        /// <summary>
        /// Target for menu merging and the starting point from which MainWindow is found; it can be
        /// null, in which case command bindings, focus restoring and the MainWindow request are
        /// skipped or forwarded.
        /// </summary>
        public Menu MainMenu { get; set; }
        /// <summary>
        /// Only consulted by InitialisePlugins; InitialisePluginMenus merges menus whatever this is
        /// set to.
        /// </summary>
        public virtual bool AutomaticallyInitialisePluginMenus { get; set; }

        /// <summary>
        /// Created once in the constructor with its TargetMenu taken from MainMenu at that moment;
        /// assigning MainMenu afterwards does not retarget it.
        /// </summary>
        private MenuMerger menuMerger;

        private Panel pluginContainer;

        /// <summary>
        /// Defaults the language to English and leaves the main menu unset.
        /// </summary>
        public DSPluginManager() : this("English")
        {
        }

        public DSPluginManager(string language) : this(language, null)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="language"></param>
        /// <param name="mainMenu">Main menu - can be null</param>
        public DSPluginManager(string language, Menu mainMenu)
        {
            // English caption defaults, which callers can replace through the properties before
            // any dialog is shown.
            this.TextCancel = "Cancel";
            this.TextOK = "OK";
            this.TextValidationWindowTitle = "Errors / Warnings";
            this.Language = language;
            this.MainMenu = mainMenu;
            this.AutomaticallyInitialisePluginMenus = true;
            // Runs after MainMenu is assigned because the merger copies the menu reference now.
            this.InitialiseMenuMerger();
        }


        /// <summary>
        /// Keeps insertion order; the order used for UI, lookups and initialisation comes from
        /// OrderedPlugins, and the collection raises change notifications for bound views.
        /// </summary>
        private ObservableCollection<IDSPlugin> plugins = new ObservableCollection<IDSPlugin>();

        public ObservableCollection<IDSPlugin> Plugins
        {
            get { return plugins; }
        }

        /// <summary>
        /// Deferred query: it is re-sorted from the live collection on every access, so it reflects
        /// later adds and removes. The sort is stable, so plugins with equal PluginIndex keep their
        /// insertion order.
        /// </summary>
        public virtual IOrderedEnumerable<IDSPlugin> OrderedPlugins
        {
            get
            {
                return from x in this.Plugins orderby x.PluginIndex select x;
            }
        }

        /// <summary>
        /// Within a group, plugins keep PluginIndex order. Groups are ordered by the GroupIndex of
        /// their first member, the one with the lowest PluginIndex. Example: P1 (index 1, group B,
        /// group index 2), P2 (index 2, group A, group index 1) and P3 (index 3, group B) flatten
        /// to P2, P1, P3.
        /// </summary>
        public virtual IOrderedEnumerable<IGrouping<string, IDSPlugin>> GroupedPlugins
        {
            get
            {
                return from plugin in OrderedPlugins
                    group plugin by plugin.GroupName
                    into g orderby g.ElementAt(0).GroupIndex
                    select g;
            }
        }

        /// <summary>
        /// Checked before all others by GetActivePlugin and used as a fallback in the name lookups;
        /// it is consulted even when it has not been added to Plugins.
        /// </summary>
        public IDSPlugin HomePlugin { get; set; }

        /// <summary>
        /// Panel that receives each initialised plugin's control.
        /// </summary>
        public virtual Panel PluginContainer
        {
            get { return this.pluginContainer; }
            set
            {
                if (this.pluginContainer != value)
                {
                    this.pluginContainer = value;
                    // Scroller is detected only when none is set yet and the new panel sits
                    // directly inside a ScrollViewer. An existing Scroller is kept even if the
                    // container changes, and setting null leaves Scroller as it was.
                    if (value != null && this.Scroller == null)
                    {
                        DependencyObject parent = value.Parent;
                        if (parent != null && parent is ScrollViewer)
                        {
                            this.Scroller = parent as ScrollViewer;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When null, StoreCurrentPluginScrollValues and SetScrollBehaviour do nothing.
        /// </summary>
        public virtual ScrollViewer Scroller { get; set; }

        /// <summary>
        /// Handed to every plugin in the Initialise action; its SystemBusy flag is raised for the
        /// duration of an activation.
        /// </summary>
        public IInformationManager InformationManager { get; set; }

        /// <summary>
        /// Handed to every plugin in the Initialise action.
        /// </summary>
        public IOBAuth Authoriser { get; set; }

        /// <summary>
        /// There is no duplicate check: adding the same plugin twice lists it twice and subscribes
        /// twice, so each action it raises is dispatched twice. Adding does not initialise the
        /// plugin; InitialisePlugins must run afterwards to place its control and merge its menus.
        /// </summary>
        public virtual void AddPlugin(IDSPlugin plugin)
        {
            this.Plugins.Add(plugin);
            plugin.ActionOccurred += plugin_ActionOccurred;
        }
        
        /// <summary>
        /// The value returned by HandlePluginAction is dropped here; the plugin still sees the
        /// outcome because handlers write into the action's own Response object.
        /// </summary>
        void plugin_ActionOccurred(object sender, DSPluginActionEventArgs e)
        {
            this.HandlePluginAction(e.Action);
        }

        /// <summary>
        /// Requests can be raised by the Plugins
        /// </summary>
        /// <param name="action"></param>
        protected virtual IDSPluginActionResponse HandlePluginAction(IDSPluginAction action)
        {

            // Each handler is given action.Response and writes into it, so the object returned
            // below is the one the raising plugin already holds. Action types are matched by
            // exact, case-sensitive string.
            switch (action.ActionType)
            {
                case "RequestPlugins":
                    this.HandleRequestPlugins(action, action.Response);
                    break;
                case "RequestPlugin":
                    this.HandleRequestPlugin(action, action.Response);
                    break;
                case "RequestActivePlugin":
                    this.HandleRequestActivePlugin(action, action.Response);
                    break;
                case "RequestActivatePlugin":
                    this.HandleRequestActivatePlugin(action, action.Response);
                    break;
                case "RequestBroadcast":
                    this.HandleRequestBroadcast(action, action.Response);
                    break;
                case "RequestLaunchPlugin":
                    this.HandleLaunchPlugin(action, action.Response);
                    break;
                case "RequestShowDeviceSelector":
                    this.HandleShowDeviceSelector(action, action.Response);
                    break;
                case "RequestNotesView":
                    this.HandleRequestNotesView(action, action.Response);
                    break;
                case "RequestCreateNote":
                    this.HandleRequestCreateNote(action, action.Response);
                    break;
                case "RequestClose":
                    this.HandleRequestClose(action, action.Response);
                    break;
                case "RequestSave":
                    this.HandleRequestSave(action, action.Response);
                    break;
                case "RequestShowAdminDetails":
                    // Forwarded straight to RequestShowAdminDetails; the manager sets no result of
                    // its own.
                    this.OnRequestShowAdminDetails(new DSPluginActionEventArgs(action));
                    break;
                case "RequestUserMessagesList":
                    this.HandleRequestUserMessagesList(action, action.Response);
                    break;
                case "RequestShowUserMessages":
                    this.HandleRequestShowUserMessages(action, action.Response);
                    break;
                case "RequestPrintableControlInstance":
                    this.HandleRequestPrintableControlInstance(action, action.Response);
                    break;
                case "RequestMainWindow":
                    this.HandleRequestMainWindow(action, action.Response);
                    break;
                // These types, like the default below, go to the host unchanged through
                // ActionOccurred, and any result comes from the host's handlers.
                case "RequestSelectItemInNavigation":
                case "RequestRefreshItemInNavigation":
                case "ReportProgress":
                case "RequestAppRestart":
                case "RequestMedicalDeviceCheck":
                    this.OnActionOccurred(new DSPluginActionEventArgs(action));
                    break;
                case "RequestOrderInstance":
                    this.HandleRequestOrderInstance(action, action.Response);
                    break;
                case "CloseCEConnection":
                    this.HandleRequestCloseCEConnection(action, action.Response);
                    break;
                default:
                    // Treat it as a main app event
                    this.OnActionOccurred(new DSPluginActionEventArgs(action));
                    break;
            }


            // The response is returned as the handler left it; cases that only raise an event
            // leave its result for the event's handlers to set.
            return action.Response;
        }

        /// <summary>
        /// The manager answers only when MainMenu sits inside a window; otherwise the host gets the
        /// request through ActionOccurred and may answer it.
        /// </summary>
        private void HandleRequestMainWindow(IDSPluginAction action, IDSPluginActionResponse response)
        {
            if (this.MainWindow != null)
            {
                response.SetResponseDataValue("MainWindow", this.MainWindow);
                response.Result = ActionResult.Success;
            }
            else
            {
                // Pass it to the SDA
                this.OnActionOccurred(new DSPluginActionEventArgs(action));
            }
        }

        private void HandleRequestShowUserMessages(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Needs an IUserMessages under UserMessages; a missing value or one of another type
            // gives Unable.
            var messages = action.GetActionDataValue("UserMessages") as IUserMessages;
            if (messages != null)
            {
                RequestShowUserMessageEventArgs args = new RequestShowUserMessageEventArgs(messages);
                this.OnRequestShowUserMessage(args);
                // ButtonPressed is whatever the handler set, and the result is Success even if no
                // handler is attached.
                response.SetResponseDataValue("ButtonPressed", args.ButtonPressed);
                response.Result = ActionResult.Success;
                response.ResponseDetail = "User selected button: " + args.ButtonPressed;
            }
            else
            {
                response.Result = ActionResult.Unable;
                response.ResponseDetail = "User messages list not passed through.";
            }
        }

        /// <summary>
        /// Each request gets a new, empty UserMessages instance, which the plugin can fill and send
        /// back with RequestShowUserMessages.
        /// </summary>
        private void HandleRequestUserMessagesList(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IUserMessages list = new UserMessages();
            response.SetResponseDataValue("UserMessagesList", list);
            response.Result = ActionResult.Success;
        }
        /// <summary>
        /// The manager itself never reports success for this request; the result is always
        /// Unsuccessful.
        /// </summary>
        private void HandleRequestCloseCEConnection(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.Result = ActionResult.Unsuccessful;
        }
        /// <summary>
        /// A fresh Order instance per request; the manager keeps no reference to it.
        /// </summary>
        private void HandleRequestOrderInstance(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IOrder order = new Order();
            response.SetResponseDataValue("OrderInstance", order);
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// A fresh OBPrintableControl per request; the manager keeps no reference to it.
        /// </summary>
        private void HandleRequestPrintableControlInstance(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IOBPrintableControl instance = new OBPrintableControl();
            response.SetResponseDataValue("PrintableControl", instance);
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot lead to a null invocation; every On... method here follows this pattern.
        /// </summary>
        protected virtual void OnActionOccurred(DSPluginActionEventArgs eventArgs)
        {
            EventHandler<DSPluginActionEventArgs> handler = this.ActionOccurred;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        protected virtual void OnRequestShowAdminDetails(DSPluginActionEventArgs eventArgs)
        {
            EventHandler<DSPluginActionEventArgs> handler = this.RequestShowAdminDetails;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Raises RequestCreateNote; the response is left for handlers, which receive the action
        /// and can set its result.
        /// </summary>
        private void HandleRequestCreateNote(IDSPluginAction action, IDSPluginActionResponse response)
        {
            OnRequestCreateNote(new DSPluginActionEventArgs(action));
        }

        private void HandleRequestNotesView(IDSPluginAction action, IDSPluginActionResponse response)
        {
            OnShowNotesList(new DSPluginActionEventArgs(action));
        }

        /// <summary>
        /// Scope selects what is saved: Plugin, Group, MainApp or Items. An unknown scope, or an
        /// empty PluginID or GroupName, leaves the response untouched.
        /// </summary>
        private void HandleRequestSave(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string scope = action.GetActionDataValue("Scope", "Plugin") as string;
            // Direct casts: SaveAs must be a boxed bool when present, and a value of another type
            // throws InvalidCastException.
            bool saveAs = (bool)action.GetActionDataValue("SaveAs", false);
            string saveAsName = action.GetActionDataValue("SaveAsName") as string;
            // The stored value is unboxed as short and then converted to SaveMode, so a boxed int
            // under SaveMode would throw InvalidCastException rather than convert.
            SaveMode saveMode = (SaveMode)(short)action.GetActionDataValue("SaveMode", SaveMode.LegacyAutoDetect); 
            RequestSavePluginsEventArgs eventArgs;

            switch (scope)
            {
                case "Plugin":
                    string pluginID = action.GetActionDataValue("PluginID", "") as string;
                    if (!(string.IsNullOrEmpty(pluginID)))
                    {
                        // A single-item list is built from the ID lookup; if no plugin has that
                        // ID, the list holds one null entry.
                        IDSPlugin plugin = this.GetPlugin(pluginID);
                        List<IDSPlugin> pluginList = new List<IDSPlugin>();
                        pluginList.Add(plugin);
                        eventArgs = new RequestSavePluginsEventArgs(pluginList, scope);
                        eventArgs.SaveAs = saveAs;
                        eventArgs.SaveAsName = saveAsName;
                        eventArgs.SaveMode = saveMode;
                        // Handlers perform the save and set Successful, which alone decides the
                        // result.
                        this.OnRequestSavePlugins(eventArgs);
                        if (eventArgs.Successful)
                        {
                            response.Result = ActionResult.Success;
                        }
                        else
                        {
                            response.Result = ActionResult.Unsuccessful;
                        }
                    }
                    break;
                case "Group":
                    string groupName = action.GetActionDataValue("GroupName", "") as string;
                    if (!(string.IsNullOrEmpty(groupName)))
                    {
                        // Matches GroupName exactly across all plugins, in insertion order; a name
                        // with no plugins still raises the event, with an empty list.
                        eventArgs = new RequestSavePluginsEventArgs(this.plugins.Where(x => x.GroupName == groupName).ToList(), scope);
                        eventArgs.SaveAs = saveAs;
                        eventArgs.SaveAsName = saveAsName;
                        eventArgs.SaveMode = saveMode;
                        this.OnRequestSavePlugins(eventArgs);
                        if (eventArgs.Successful)
                        {
                            response.Result = ActionResult.Success;
                        }
                        else
                        {
                            response.Result = ActionResult.Unsuccessful;
                        }
                    }
                    break;
                case "MainApp":
                    // MainApp passes a null plugin list along with the scope name.
                    eventArgs = new RequestSavePluginsEventArgs(null, scope);
                    eventArgs.SaveAs = saveAs;
                    eventArgs.SaveAsName = saveAsName;
                    eventArgs.SaveMode = saveMode;
                    this.OnRequestSavePlugins(eventArgs);
                    if (eventArgs.Successful)
                    {
                        response.Result = ActionResult.Success;
                    }
                    else
                    {
                        response.Result = ActionResult.Unsuccessful;
                    }
                    break;
                case "Items":
                    // Items must be an IList of IInformationItem, and other collection types
                    // become null after the cast. SaveSubItems, SuppressValidityCheck and
                    // SuppressModificationDateChanges all default to true.
                    var itemsToSave = action.GetActionDataValue("Items", null) as IList<IInformationItem>;
                    bool saveSubItems = (bool)action.GetActionDataValue("SaveSubItems", true);
                    bool suppressValidityCheck = (bool)action.GetActionDataValue("SuppressValidityCheck", true);
                    bool suppressModificationDateChanges = (bool)action.GetActionDataValue("SuppressModificationDateChanges", true);
                    RequestSaveItemsEventArgs eventArgs2 = new RequestSaveItemsEventArgs(itemsToSave, saveSubItems, suppressValidityCheck);
                    eventArgs2.SuppressModificationDateChanges = suppressModificationDateChanges;
                    // With no items the event is not raised, and the result below then rests only
                    // on the Successful value the arguments were created with.
                    if (itemsToSave != null)
                    {
                        this.OnRequestSaveItems(eventArgs2);
                    }
                    if (eventArgs2.Successful)
                    {
                        response.Result = ActionResult.Success;
                    }
                    else
                    {
                        response.Result = ActionResult.Unsuccessful;
                    }
                    break;
            }
        }

        /// <summary>
        /// Follows the same scope rules as HandleRequestSave, with DiscardChanges defaulting to
        /// false; unknown scopes and empty IDs leave the response untouched.
        /// </summary>
        private void HandleRequestClose(IDSPluginAction action, IDSPluginActionResponse response)
        {
            string scope = action.GetActionDataValue("Scope", "Plugin") as string;
            bool discardChanges = (bool)action.GetActionDataValue("DiscardChanges", false);
            RequestClosePluginsEventArgs eventArgs;

            switch (scope)
            {
                case "Plugin":
                    string pluginID = action.GetActionDataValue("PluginID", "") as string;
                    if (!(string.IsNullOrEmpty(pluginID)))
                    {
                        IDSPlugin plugin = this.GetPlugin(pluginID);
                        List<IDSPlugin> pluginList = new List<IDSPlugin>();
                        pluginList.Add(plugin);
                        eventArgs = new RequestClosePluginsEventArgs(pluginList, scope, discardChanges);
                        this.OnRequestClosePlugins(eventArgs);
                        if (eventArgs.Successful)
                        {
                            response.Result = ActionResult.Success;
                        }
                        else
                        {
                            response.Result = ActionResult.Unsuccessful;
                        }
                    }
                    break;
                case "Group":
                    string groupName = action.GetActionDataValue("GroupName", "") as string;
                    if (!(string.IsNullOrEmpty(groupName)))
                    {
                        var groupPluginList = from p in plugins
                            where p.GroupName == groupName
                            select p;
                        eventArgs = new RequestClosePluginsEventArgs(groupPluginList.ToList(), scope, discardChanges);
                        this.OnRequestClosePlugins(eventArgs);
                        if (eventArgs.Successful)
                        {
                            response.Result = ActionResult.Success;
                        }
                        else
                        {
                            response.Result = ActionResult.Unsuccessful;
                        }
                    }
                    break;
                case "MainApp":
                    // MainApp raises RequestCloseApplication rather than RequestClosePlugins and
                    // carries no plugin list.
                    RequestCloseApplicationEventArgs eventArgs2 = new RequestCloseApplicationEventArgs(discardChanges);
                    this.OnRequestCloseApplication(eventArgs2);
                    if (eventArgs2.Successful)
                    {
                        response.Result = ActionResult.Success;
                    }
                    else
                    {
                        response.Result = ActionResult.Unsuccessful;
                    }
                    break;
            }
        }


        /// <summary>
        /// Writes to action.Response, the same object that is passed in as response.
        /// </summary>
        private void HandleLaunchPlugin(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IDSPlugin pluginToLaunch = action.GetActionDataValue("Plugin", null) as IDSPlugin;
            // The as casts yield null when a value is missing or of another type, so the host
            // receives "not specified" rather than an exception.
            bool? switchToPlugin = action.GetActionDataValue("SwitchToPlugin", null) as bool?;
            int? versionNumber = action.GetActionDataValue("VersionNumber", null) as int?;

            if (pluginToLaunch != null)
            {
                PluginEventArgs eventArgs = new PluginEventArgs(pluginToLaunch);
                eventArgs.SwitchToPlugin = switchToPlugin;
                eventArgs.VersionNumber = versionNumber;
                // Success on the arguments is set by handlers and is the only thing the result is
                // based on.
                this.OnLaunchPlugin(eventArgs);
                if (eventArgs.Success)
                {
                    action.Response.Result = ActionResult.Success;
                }
                else
                {
                    action.Response.Result = ActionResult.Unsuccessful;
                }
            }
            else
            {
                // Unable is used here for missing input, while Unsuccessful is kept for a launch
                // that handlers reported as failed.
                action.Response.Result = ActionResult.Unable;
                action.Response.ResponseDetail = "No Plugin instance supplied for launching.";
            }
        }

        private void HandleShowDeviceSelector(IDSPluginAction action, IDSPluginActionResponse response)
        {
            this.OnShowDeviceSelector(new DSPluginActionEventArgs(action));
        }

        protected virtual void OnRequestShowUserMessage(RequestShowUserMessageEventArgs eventArgs)
        {
            EventHandler<RequestShowUserMessageEventArgs> handler = this.RequestShowUserMessage;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        protected virtual void OnLaunchPlugin(PluginEventArgs eventArgs)
        {
            EventHandler<PluginEventArgs> handler = this.LaunchPlugin;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        protected virtual void OnRequestClosePlugins(RequestClosePluginsEventArgs eventArgs)
        {
            EventHandler<RequestClosePluginsEventArgs> handler = this.RequestClosePlugins;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
        protected virtual void OnRequestSavePlugins(RequestSavePluginsEventArgs eventArgs)
        {
            EventHandler<RequestSavePluginsEventArgs> handler = this.RequestSavePlugins;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
        protected virtual void OnRequestSaveItems(RequestSaveItemsEventArgs eventArgs)
        {
            EventHandler<RequestSaveItemsEventArgs> handler = this.RequestSaveItems;
            if (handler != null)
            {
                handler(this, eventArgs);
            }

        }

        protected virtual void OnRequestCloseApplication(RequestCloseApplicationEventArgs eventArgs)
        {
            EventHandler<RequestCloseApplicationEventArgs> handler = this.RequestCloseApplication;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
        protected virtual void OnRequestCreateNote(DSPluginActionEventArgs eventArgs)
        {
            EventHandler<DSPluginActionEventArgs> handler = this.RequestCreateNote;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        protected virtual void OnShowNotesList(DSPluginActionEventArgs eventArgs)
        {
            EventHandler<DSPluginActionEventArgs> handler = this.ShowNotesList;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        protected virtual void OnShowDeviceSelector(DSPluginActionEventArgs eventArgs)
        {
            EventHandler<DSPluginActionEventArgs> handler = this.ShowDeviceSelector;
            if (handler != null)
            {
                handler(this, eventArgs);
            }

        }

        /// <summary>
        /// Runs the same dispatch as an action raised by a plugin and returns the filled response,
        /// so host code can issue requests without going through a plugin's event.
        /// </summary>
        public IDSPluginActionResponse SimulatePluginRaisingAction(IDSPluginAction action)
        {
            return HandlePluginAction(action);
        }

        private void HandleRequestBroadcast(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Send and wrapped action to a list of target plugins.  
            // Collect all responses into a list and finish

            IDSPluginAction wrappedAction = action.GetActionDataValue("Action") as IDSPluginAction;
            if (wrappedAction != null)
            {
                string targetPluginsType = action.GetActionDataValue("TargetPluginsType", "Current") as string;
                // The target type is compared case-insensitively. Anything other than current goes
                // to RequestBroadcast, and the response is left for its handlers. A null value
                // falls through to the current-plugins branch.
                if (targetPluginsType != null && targetPluginsType.ToLowerInvariant() != "current")
                {
                    this.OnRequestBroadcast(targetPluginsType, action);
                    return;
                }
                else
                {
                    int i = 0;
                    // Each plugin in OrderedPlugins receives its own clone, including the plugin
                    // that raised the broadcast if it is registered. Example: three plugins give
                    // Response0 to Response2, RespondingPlugin0 to RespondingPlugin2 and
                    // ResponseCount 3.
                    foreach (IDSPlugin plugin in this.OrderedPlugins)
                    {
                        IDSPluginAction clonedWrappedAction = (IDSPluginAction)wrappedAction.Clone();
                        // Need to replace the response object however, otherwise they'll all use the same one (the clone keeps a pointer to the original, so we have to tell it to create a new one.)
                        wrappedAction.Response = new DSPluginActionResponse(wrappedAction);
                        // Plugins are called one after another on this thread; an exception thrown
                        // by one ends the loop, and ResponseCount is not written.
                        IDSPluginActionResponse pluginResponse = plugin.PerformAction(clonedWrappedAction);
                        // Grab each response and plugin and pass them on to the calling plugin.
                        response.SetResponseDataValue("Response" + i, pluginResponse);
                        response.SetResponseDataValue("RespondingPlugin" + i, plugin);
                        i++;
                    }
                    response.SetResponseDataValue("ResponseCount", i);
                    // Success means the broadcast was delivered, not that the plugins succeeded;
                    // callers read each ResponseN for that.
                    response.Result = ActionResult.Success;
                    response.ResponseDetail = i + " plugins responded.  Responses can be extracted from the ResponseData.";
                }
            }
            else
            {
                // This should have been an action object of some description.
                response.Result = ActionResult.Unsuccessful;
                response.ResponseDetail = "No wrapped action provided in the 'Action' property";
            }
        }

        /// <summary>
        /// With no subscriber the broadcast is dropped and the response keeps whatever result it
        /// already had.
        /// </summary>
        protected virtual void OnRequestBroadcast(string targetPluginsType, IDSPluginAction action)
        {
            EventHandler<RequestBroadcastEventArgs> handler = this.RequestBroadcast;
            if (handler != null)
            {
                RequestBroadcastEventArgs eventArgs = new RequestBroadcastEventArgs(targetPluginsType, action);
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// TargetID takes precedence over TargetName. TargetGroupID narrows either search to one
        /// group and may be null to search all plugins.
        /// </summary>
        private void HandleRequestPlugin(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IDSPlugin targetPlugin = null;
            string targetPluginID = action.GetActionDataValue("TargetID", "") as string;
            string targetGroupID = action.GetActionDataValue("TargetGroupID") as string;
            if (!(string.IsNullOrEmpty(targetPluginID)))
            {
                targetPlugin = GetPlugin(targetGroupID, targetPluginID);
            }
            else
            {
                string targetPluginName = action.GetActionDataValue("TargetName", "") as string;
                if (!(string.IsNullOrEmpty(targetPluginName)))
                {
                    targetPlugin = GetPluginByName(targetGroupID, targetPluginName);
                }
                else
                {
                    // With neither identifier given, only the detail is set here, and the result
                    // becomes Unsuccessful below.
                    response.ResponseDetail = "No Target Plugin Specified";
                }

            }

            if (targetPlugin != null)
            {
                response.SetResponseDataValue("Plugin", targetPlugin);
                response.Result = ActionResult.Success;
            }
            else
            {
                response.Result = ActionResult.Unsuccessful;
            }
        }

        /// <summary>
        /// The target is chosen in this order: a plugin instance under TargetPlugin, then TargetID,
        /// then TargetIndex, then TargetName. Only the first one present is used, and
        /// ValidatePreviouslyActivePlugin defaults to true.
        /// </summary>
        protected virtual void HandleRequestActivatePlugin(IDSPluginAction action, IDSPluginActionResponse response)
        {
            bool successful = false;
            IDSPlugin targetPlugin = action.GetActionDataValue("TargetPlugin") as IDSPlugin;
            bool validatePreviouslyActivePlugin = (bool)action.GetActionDataValue("ValidatePreviouslyActivePlugin", true);

            if (targetPlugin != null)
            {
                successful = this.ActivatePlugin(targetPlugin, validatePreviouslyActivePlugin);
            }
            else
            {
                string targetPluginID = action.GetActionDataValue("TargetID", "") as string;
                string targetGroupID = action.GetActionDataValue("TargetGroupID") as string;
                if (!(string.IsNullOrEmpty(targetPluginID)))
                {
                    successful = this.ActivatePlugin(targetGroupID, targetPluginID, validatePreviouslyActivePlugin);
                }
                else
                {
                    // Int32.MinValue serves as the not-given marker. Any other index, even a
                    // negative one, is passed on, and a negative index matches no position and
                    // fails. The value must be a boxed int.
                    int targetPosition = (int)action.GetActionDataValue("TargetIndex", Int32.MinValue);
                    if (targetPosition > Int32.MinValue)
                    {
                        successful = this.ActivatePlugin(targetPosition, validatePreviouslyActivePlugin);
                    }
                    else
                    {
                        string targetPluginName = action.GetActionDataValue("TargetName", "") as string;
                        if (!(string.IsNullOrEmpty(targetPluginName)))
                        {
                            successful = this.ActivatePluginByName(targetGroupID, targetPluginName, validatePreviouslyActivePlugin);
                        }
                        else
                        {
                            response.ResponseDetail = "No Target Plugin Specified";
                        }
                    }
                }
            }
            if (successful)
            {
                response.Result = ActionResult.Success;
            }
            else
            {
                response.Result = ActionResult.Unsuccessful;
            }
        }

        /// <summary>
        /// Returns a snapshot list in PluginIndex order; later adds or removes do not change it.
        /// </summary>
        private void HandleRequestPlugins(IDSPluginAction action, IDSPluginActionResponse response)
        {
            IList<IDSPlugin> pluginsList = new List<IDSPlugin>(this.OrderedPlugins);
            response.SetResponseDataValue("Plugins", pluginsList);
            response.Result = ActionResult.Success;
        }

        private void HandleRequestActivePlugin(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // A request for the active document editor is not answered here but passed to the host
            // through ActionOccurred.
            bool getActiveDocument = (bool)action.GetActionDataValue("GetActiveDocumentEditor", false);
            if (getActiveDocument)
            {
                this.OnActionOccurred(new DSPluginActionEventArgs(action));
            }
            else
            {
                // The result is Success even when no plugin is active, in which case Plugin is
                // null.
                IDSPlugin plugin = this.GetActivePlugin();
                response.SetResponseDataValue("Plugin", plugin);
                response.Result = ActionResult.Success;
            }
        }


        /// <summary>
        /// Iterates through the Plugins and asks if they can be initialised.  
        /// Each plugin gets their set of ui festures added via an UIInitialisedAction.
        /// Afterwards the second action is sent to all plugins - CompleteInitialisation
        /// This is all done in Batches by Group (so that in later versions, batch orders can be supported.
        /// Returns true if all plugins reported success.
        /// </summary>
        /// <returns></returns>
        public virtual bool InitialisePlugins()
        {
            // Stays true only if every plugin answers Success to both Initialise and
            // CompleteInitialisation. A failure does not stop the remaining plugins from being
            // processed.
            bool allSuccessful = true;

            // Group the plugins
            foreach (IGrouping<string, IDSPlugin> group in this.GroupedPlugins)
            {
                foreach (IDSPlugin plugin in group)
                {
                    // The manager's language is applied before Initialise unless the plugin
                    // reports one of its own.
                    if (!IsPluginExplicitLanguageSpecified(plugin))
                    {
                        plugin.Language = this.Language;
                    }

                    // Create initialisation action and perform it
                    IDSPluginAction action = GetPluginInitialisationAction(plugin);
                    // A plugin that answers with AlreadyInitialised gets no second control
                    // placement or menu merge, so repeated calls do not duplicate its UI. A plugin
                    // that fails is also skipped for UI work but still receives
                    // CompleteInitialisation in the second pass.
                    IDSPluginActionResponse response = plugin.PerformAction(action);

                    // check for success
                    if (response.Result != ActionResult.Success)
                    {
                        allSuccessful = false;
                    }
                    else if (!(bool)response.GetResponseDataValue("AlreadyInitialised", false))
                    {
                        // Found the displayed user control and add it to the parent.
                        this.AddPluginControlToContainer(plugin);

                        if (this.AutomaticallyInitialisePluginMenus)
                        {
                            // Get the plugin to provide its context menu.
                            this.MergeMenus(plugin);
                        }
                    }
                }
            }

            // Group the plugins
            foreach (IGrouping<string, IDSPlugin> group in this.GroupedPlugins)
            {
                // The second pass starts only after every plugin has been sent Initialise, so no
                // plugin completes while another is still uninitialised. It reaches all plugins,
                // including those that failed the first pass.
                foreach (IDSPlugin plugin in group)
                {
                    // Create initialisation action and perform it
                    IDSPluginAction action = CreatePluginAction("CompleteInitialisation");
                    IDSPluginActionResponse response = plugin.PerformAction(action);

                    // check for success
                    if (response.Result != ActionResult.Success)
                    {
                        allSuccessful = false;
                    }
                }
            }

            return allSuccessful;
        }

        /// <summary>
        /// Requests new menus and redffuses them
        /// </summary>
        /// <returns></returns>
        public virtual bool InitialisePluginMenus()
        {
            // Current result
            bool allSuccessful = true;

            // Group the plugins
            foreach (IGrouping<string, IDSPlugin> group in this.GroupedPlugins)
            {
                // Merges menus and command bindings for every plugin in grouped order. This
                // happens whatever AutomaticallyInitialisePluginMenus is set to, and the returned
                // value does not depend on the plugins' replies.
                foreach (IDSPlugin plugin in group)
                {
                    // Get the plugin to provide its context menu.
                    this.MergeMenus(plugin);
                }
            }

           return allSuccessful;
        }

        /// <summary>
        /// Any reply other than Success counts as no explicit language, so the manager's language
        /// is then applied to the plugin.
        /// </summary>
        private bool IsPluginExplicitLanguageSpecified(IDSPlugin plugin)
        {
            bool explicitLanguageSet = false;
            IDSPluginActionResponse response = plugin.PerformAction("IsExplicitLanguageSpecified");
            if (response.Result == ActionResult.Success)
            {
                // ExplicitLanguageSpecified must be a boxed bool when present.
                explicitLanguageSet = (bool)response.GetResponseDataValue("ExplicitLanguageSpecified", false);
            }
            return explicitLanguageSet;
        }

        /// <summary>
        /// Tells all plugins that a save has completed
        /// </summary>
        /// <returns></returns>
        public virtual bool InformPluginsSaveCompleted(bool saveAs = false)
        {
            // Current result
            bool allSuccessful = true;

            // Group the plugins
            foreach (IGrouping<string, IDSPlugin> group in this.GroupedPlugins)
            {
                // Every plugin in grouped order receives SaveComplete with the SaveAs flag;
                // replies are not read, so the returned value stays true.
                foreach (IDSPlugin plugin in group)
                {
                    // Create SaveComplete Action
                    IDSPluginAction action = CreatePluginAction("SaveComplete");
                    action.SetActionDataValue("SaveAs", saveAs);
                    plugin.PerformAction(action);
                }
            }

            return allSuccessful;
        }

        /// <summary>
        /// Tells the given plugins that a save has completed
        /// </summary>
        /// <returns></returns>
        public virtual bool InformPluginsSaveCompleted(IList<IDSPlugin> plugins, bool saveAs = false)
        {
            // Current result
            bool allSuccessful = true;

            // Only the listed plugins are told, in list order, and they need not be registered
            // with this manager.
            foreach (IDSPlugin plugin in plugins)
            {
                // Create SaveComplete Action
                IDSPluginAction action = CreatePluginAction("SaveComplete");
                action.SetActionDataValue("SaveAs", saveAs);
                plugin.PerformAction(action);
            }

            return allSuccessful;
        }

        /// <summary>
        /// Creates the initialisation action for sending to plugins.  Can be overridden by descendent classes if properties need adjusting for user or device.
        /// In descendent classes, call base method and add properties to the return value instead of returning it.
        /// </summary>
        /// <param name="plugin"></param>
        /// <returns></returns>
        protected virtual IDSPluginAction GetPluginInitialisationAction(IDSPlugin plugin)
        {
            // Each plugin receives a new action carrying the shared InformationManager, the
            // Authoriser and the task pane manager instance, with ForceInitialise set to false;
            // subclasses call this and add further values.
            DSPluginAction result = CreatePluginAction("Initialise");
            result.SetActionDataValue("InformationManager", this.InformationManager);
            result.SetActionDataValue("ForceInitialise", false);
            result.SetActionDataValue("TaskPaneManager", OBTaskPaneManager.GetInstance());
            result.SetActionDataValue("Authoriser", this.Authoriser);
            return result;
        }

        /// <summary>
        /// Does nothing when there is no container or when the plugin returns no control.
        /// </summary>
        protected virtual void AddPluginControlToContainer(IDSPlugin plugin)
        {
            if (this.PluginContainer != null)
            {
                Control control = this.GetControlForPlugin(plugin);
                // The Contains check keeps the same control from being added twice, which a WPF
                // panel would reject because the element already has a parent.
                if (control != null && !this.PluginContainer.Children.Contains(control))
                {
                    this.PluginContainer.Children.Add(control);
                    // Newly placed controls start collapsed; this method never makes a plugin
                    // visible.
                    control.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The plugin is asked for its control again, so removal works only if GetControl returns
        /// the same instance that was added.
        /// </summary>
        protected virtual void RemovePluginControlFromContainer(IDSPlugin plugin)
        {
            if (this.PluginContainer != null)
            {
                Control control = this.GetControlForPlugin(plugin);
                if (control != null && this.PluginContainer.Children.Contains(control))
                {
                    this.PluginContainer.Children.Remove(control);
                }
            }
        }

        /// <summary>
        /// Sends GetControl to each plugin in insertion order and compares by reference; returns
        /// null when no plugin owns the control.
        /// </summary>
        public IDSPlugin FindPluginForControl(System.Windows.Controls.Control control)
        {
            foreach (IDSPlugin plugin in this.Plugins)
            {
                if (this.GetControlForPlugin(plugin) == control)
                {
                    return plugin;
                }
            }
            return null;
        }


        /// <summary>
        /// Nothing is cached: each call sends a GetControl action, and a missing value or one that
        /// is not a Control yields null.
        /// </summary>
        public Control GetControlForPlugin(IDSPlugin plugin)
        {
            Control control = null;
            if (plugin != null)
            {
                IDSPluginAction action = CreatePluginAction("GetControl");
                IDSPluginActionResponse response = plugin.PerformAction(action);
                control = response.GetResponseDataValue("Control", null) as Control;
            }
            return control;
        }



        /// <summary>
        /// Position counts plugins in the flattened GroupedPlugins order, starting at 0. Example:
        /// with P2, P1, P3 as the flattened order, position 1 gives P1. A position equal to or
        /// above the count, or a negative one, finds no plugin and returns false.
        /// </summary>
        public bool ActivatePlugin(int position, bool validatePreviouslyActivePlugin)
        {
            IDSPlugin plugin = null;

            // Current number of plugins.
            if (this.Plugins.Count > position)
            {
                // Go through and activate the plugin with the matching position.
                IOrderedEnumerable<IGrouping<string, IDSPlugin>> groups = this.GroupedPlugins;
                int pos = 0;
                foreach (IGrouping<string, IDSPlugin> group in groups)
                {
                    foreach (IDSPlugin p in group)
                    {
                        if (pos == position)
                        {
                            plugin = p;
                            break;
                        }
                        pos++;
                    }
                    // Needed because the inner break only leaves the current group; this stops the
                    // outer loop once the plugin is found.
                    if (plugin != null) { break; }
                }
            }

            bool success = false;

            // Activate it.
            if (plugin != null)
            {
                success = this.ActivatePlugin(plugin, validatePreviouslyActivePlugin);
            }

            return success;
        }

        /// <summary>
        /// Counts in the same flattened order as ActivatePlugin(int), so its result can be passed
        /// back there; a plugin that is not found gives 0.
        /// </summary>
        public int GetPluginPosition(IDSPlugin targetPlugin)
        {
            IOrderedEnumerable<IGrouping<string, IDSPlugin>> groups = this.GroupedPlugins;
            int pos = 0;
            int result = 0 ;
            foreach (IGrouping<string, IDSPlugin> group in groups)
            {
                foreach (IDSPlugin p in group)
                {
                    if (p == targetPlugin)
                    {
                        result = pos;
                        break;
                    }
                    pos++;
                }
            }
            return result;        
        
        }

        /// <summary>
        /// Searches all groups by ID.
        /// </summary>
        public bool ActivatePlugin(string pluginID, bool validatePreviouslyActivePlugin)
        {
            return ActivatePlugin(null, pluginID, validatePreviouslyActivePlugin);
        }


        /// <summary>
        /// A non-null group ID restricts the search to that group, and null searches every plugin.
        /// An unknown ID returns false without changing anything.
        /// </summary>
        public bool ActivatePlugin(string pluginGroupID, string pluginID, bool validatePreviouslyActivePlugin)
        {
            IDSPlugin plugin;

            if (pluginGroupID != null)
            {
                plugin = GetPlugin(pluginGroupID, pluginID);
            }
            else
            {
                plugin = GetPlugin(pluginID);
            }
            
            bool success = false;

            if (plugin != null)
            {
                success = this.ActivatePlugin(plugin, validatePreviouslyActivePlugin);
            }
            return success;
        }

        public bool ActivatePluginByName(string pluginName, bool validatePreviouslyActivePlugin)
        {
            return ActivatePluginByName(null, pluginName, validatePreviouslyActivePlugin);
        }

        /// <summary>
        /// Works like the ID version but matches Name, with the home-plugin fallback described at
        /// GetPluginByName.
        /// </summary>
        public bool ActivatePluginByName(string pluginGroupID, string pluginName, bool validatePreviouslyActivePlugin)
        {
            IDSPlugin plugin;

            
            if (pluginGroupID != null)
            {
                plugin = GetPluginByName(pluginGroupID, pluginName);
            }
            else
            {
                plugin = GetPluginByName(pluginName);
            }


            bool success = false;

            if (plugin != null)
            {
                success = this.ActivatePlugin(plugin, validatePreviouslyActivePlugin);
            }
            return success;
        }


        /// <summary>
        /// Activates targetPlugin.  Tells the other plugin to deactivate itself first.
        /// validatePreviouslyActivePlugin defines whether the last plugin should be given the chance to validate itself before deactivating.
        /// </summary>
        /// <param name="targetPlugin"></param>
        /// <param name="validatePreviouslyActivePlugin"></param>
        public bool ActivatePlugin(IDSPlugin targetPlugin, bool validatePreviouslyActivePlugin)
        {
            // Strong validation warnings are not pre-accepted through this overload.
            return ActivatePlugin(targetPlugin, validatePreviouslyActivePlugin, false);
        }

        /// <summary>
        /// Public entry point for activation. It wraps the switch in the SystemBusy flag and
        /// catches any exception, which is logged and reported as false.
        /// </summary>
        public bool ActivatePlugin(IDSPlugin targetPlugin, bool validatePreviouslyActivePlugin, bool acceptStrongWarning)
        {
            bool result = false;

            // Suppress the CheckOutOfDate() method - if user answers Yes to continue, then it saves the queue.  
            // If plugin is active, then order will get checked in various places as it tries to activate various parts in QC results.
            // Order should not be refreshed at this stage otherwise reactivating fails or goes into a recursive loop as the refresh action triggers another plugin activation.
            bool systemBusyStatus = false;
            if (this.InformationManager != null)
            {
                // The previous flag is saved and put back in finally, so nested activations
                // restore the outer caller's value rather than clearing it.
                systemBusyStatus = this.InformationManager.SystemBusy;
                this.InformationManager.SystemBusy = true;
            }

            try
            {
                // The active plugin is found now by querying plugins, not taken from
                // MostRecentlyActivatedPlugin.
                IDSPlugin previouslyActivePlugin = this.GetActivePlugin();
                result = ActivatePlugin(targetPlugin, previouslyActivePlugin, validatePreviouslyActivePlugin, acceptStrongWarning);
            }
            catch (Exception ex)
            {
                MELTAZA.ELNOREN.Tools.OBLogger.WriteOBLog("Error activating plugin", "TargetPlugin: " + targetPlugin + " Error: " + ex.ToString(), OBLogger.Severity.Error);
            }
            finally
            {
                if (this.InformationManager != null)
                {
                    this.InformationManager.SystemBusy = systemBusyStatus;
                }
            }
            return result;
        }

        /// <summary>
        /// Steps run in order: validate and deactivate the current plugin, focus the main window,
        /// activate the target, then record it, set scrolling and raise ActivePluginChanged.
        /// Returns false when the target is already active, when validation is refused, or when
        /// either plugin answers anything other than Success.
        /// </summary>
        private bool ActivatePlugin(IDSPlugin targetPlugin, IDSPlugin previouslyActivePlugin, bool validatePreviouslyActivePlugin, bool acceptStrongWarning)
        {
            bool result = false;

            if (targetPlugin != previouslyActivePlugin)
            {
                bool deactivationForActivationSuccess = false;

                if (previouslyActivePlugin != null)
                {
                    bool checkValidityComplete = true;
                    if (validatePreviouslyActivePlugin)
                    {
                        // Strong warnings are shown as a Cancel/Continue dialog unless
                        // acceptStrongWarning is true, and Invalid data always blocks the switch.
                        checkValidityComplete = this.CheckPluginValidityAcceptableToUser(previouslyActivePlugin, false, acceptStrongWarning, false);
                    }

                    if (checkValidityComplete)
                    {
                        // Offsets are stored while the old plugin's content is still shown, before
                        // it is told to go inactive.
                        StoreCurrentPluginScrollValues(previouslyActivePlugin);

                        IDSPluginAction prevPluginDeactivationAction = CreatePluginAction("SetInactive");
                        // NextActive tells the outgoing plugin which one follows; if it refuses,
                        // the target is never asked to activate.
                        prevPluginDeactivationAction.SetActionDataValue("NextActive", targetPlugin);
                        IDSPluginActionResponse prevPluginActionResponse = previouslyActivePlugin.PerformAction(prevPluginDeactivationAction);
                        if (prevPluginActionResponse.Result == ActionResult.Success)
                        {
                            deactivationForActivationSuccess = true;
                        }
                    }
                }
                else
                {
                    // With no plugin active there is nothing to deactivate, so activation goes
                    // ahead.
                    deactivationForActivationSuccess = true;
                }


                if (deactivationForActivationSuccess)
                {
                    // Focus is moved only when it lies outside the main window; focus errors are
                    // logged as warnings and do not stop activation.
                    if (this.MainWindow != null && !this.MainWindow.IsKeyboardFocusWithin)
                    {
                        MELTAZA.ELNOREN.Tools.OBLogger.WriteOBLog("Setting MainWindow Focus", "Restoring focus to main window");
                        try
                        {
                            this.MainWindow.Focus();
                        }
                        catch (Exception ex)
                        {
                            MELTAZA.ELNOREN.Tools.OBLogger.WriteOBLog("Exception setting MainWindow focus", ex.Message, OBLogger.Severity.Warning);
                        }
                    }

                    IDSPluginAction newPluginActivationAction = CreatePluginAction("SetActive");
                    newPluginActivationAction.SetActionDataValue("PreviouslyActive", previouslyActivePlugin);
                    // By this point the old plugin has already been told SetInactive; if the
                    // target then fails, it stays inactive and false is returned.
                    IDSPluginActionResponse newPluginActionResponse = targetPlugin.PerformAction(newPluginActivationAction);
                    if (newPluginActionResponse.Result == ActionResult.Success)
                    {
                        // MostRecentlyActivatedPlugin is set only here, on success, and cleared by
                        // RemovePlugin.
                        this.MostRecentlyActivatedPlugin = targetPlugin;
                        result = true;
                        // Scroll settings are applied after SetActive, so the offsets the new
                        // plugin returns are used for its content.
                        SetScrollBehaviour(targetPlugin);
                        this.OnActivePluginChanged(new PluginEventArgs(targetPlugin));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the scroller's current offsets to the plugin under VerticalScrollPos and
        /// HorizontalScrollPos, built with the plugin's own CreateAction.
        /// </summary>
        protected virtual void StoreCurrentPluginScrollValues(IDSPlugin targetPlugin)
        {
            if (this.Scroller != null)
            {
                IDSPluginAction action = targetPlugin.CreateAction("StoreScrollValues");
                action.SetActionDataValue("VerticalScrollPos", this.Scroller.VerticalOffset);
                action.SetActionDataValue("HorizontalScrollPos", this.Scroller.HorizontalOffset);
                IDSPluginActionResponse response = targetPlugin.PerformAction(action);
                ActionResult result = response.Result;
            }
        }

        /// <summary>
        /// Without a Scroller nothing happens, and a reply other than Success leaves the scroller
        /// as it was.
        /// </summary>
        protected virtual void SetScrollBehaviour(IDSPlugin targetPlugin)
        {
            if (this.Scroller != null)
            {
                IDSPluginActionResponse response = targetPlugin.PerformAction("GetScrollRequirements");

                if (response.Result == ActionResult.Success)
                {
                    // Missing Vertical or Horizontal values default to Auto. Missing positions
                    // default to the current offsets, which leaves the scroll position where it
                    // is. Positions must be boxed doubles.
                    string vertical = response.GetResponseDataValue("Vertical", "Auto") as string;
                    string horizontal = response.GetResponseDataValue("Horizontal", "Auto") as string;

                    double veriticalPos = (double)response.GetResponseDataValue("VerticalScrollPos", this.Scroller.VerticalOffset);
                    double horizontalPos = (double)response.GetResponseDataValue("HorizontalScrollPos", this.Scroller.HorizontalOffset);

                    if (vertical != null)
                    {
                        // Matching ignores case, and an unrecognised string leaves that bar's
                        // visibility alone and does not scroll. Example: Vertical Hidden with
                        // VerticalScrollPos 120 hides the bar and scrolls to 120.
                        switch (vertical.ToLowerInvariant())
                        {
                            case "auto":
                                this.Scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                                this.Scroller.ScrollToVerticalOffset(veriticalPos);
                                break;
                            case "visible":
                                this.Scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                                this.Scroller.ScrollToVerticalOffset(veriticalPos);
                                break;
                            case "hidden":
                                this.Scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                                this.Scroller.ScrollToVerticalOffset(veriticalPos);
                                break;
                            // Disabled only sets visibility and skips scrolling along that axis.
                            case "disabled":
                                this.Scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                                break;
                        }
                    }

                    if (horizontal != null)
                    {
                        switch (horizontal.ToLowerInvariant())
                        {
                            case "auto":
                                this.Scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                                this.Scroller.ScrollToHorizontalOffset(horizontalPos);
                                break;
                            case "visible":
                                this.Scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                                this.Scroller.ScrollToHorizontalOffset(horizontalPos);
                                break;
                            case "hidden":
                                this.Scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                                this.Scroller.ScrollToHorizontalOffset(horizontalPos);
                                break;
                            case "disabled":
                                this.Scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Source is set to PluginManager only on actions built here; actions made with
        /// plugin.CreateAction or sent by name through PerformAction(string) do not pass through
        /// this method.
        /// </summary>
        protected virtual DSPluginAction CreatePluginAction(string actionType)
        {
            return new DSPluginAction(actionType) { Source = "PluginManager" };
        }

        public IDSPlugin MostRecentlyActivatedPlugin { get; set; }

        /// <summary>
        /// The home plugin wins if it reports active; otherwise the first plugin in PluginIndex
        /// order that reports active is returned. Each call sends GetStatus to plugins until one
        /// answers IsActive true, so it costs one action per plugin checked.
        /// </summary>
        public IDSPlugin GetActivePlugin()
        {
            IDSPlugin result = null;
            if (this.HomePlugin != null && CheckPluginIsActive(this.HomePlugin))
            {
                return this.HomePlugin;
            }

            foreach (IDSPlugin plugin in this.OrderedPlugins)
            {
                if (CheckPluginIsActive(plugin))
                {
                    result = plugin;
                    break;
                }
            }
            return result;
        }

        private bool CheckPluginIsActive(IDSPlugin plugin)
        {
            IDSPluginAction queryAction = CreatePluginAction("GetStatus");
            IDSPluginActionResponse queryResult = plugin.PerformAction(queryAction);
            // IsActive must be a boxed bool, and a plugin that omits it counts as inactive.
            return (bool)queryResult.GetResponseDataValue("IsActive", false);
        }

        /// <summary>
        /// Returns the first match in PluginIndex order, or null when no plugin has the ID.
        /// </summary>
        public IDSPlugin GetPlugin(string pluginID)
        {
            return this.OrderedPlugins.FirstOrDefault(x => x.ID == pluginID);
        }

        public IDSPlugin GetPlugin(string pluginGroupID, string pluginID)
        {
            IDSPlugin plugin = null;
            if (pluginGroupID != null)
            {
                // The group key is GroupName; an unknown group gives null without searching the
                // other groups.
                IGrouping<string, IDSPlugin> pluginGroup = this.GroupedPlugins.FirstOrDefault(x => x.Key == pluginGroupID);
                if (pluginGroup != null)
                {
                    plugin = pluginGroup.FirstOrDefault(x => x.ID == pluginID);
                }
            }
            else
            {
                plugin = this.OrderedPlugins.FirstOrDefault(x => x.ID == pluginID);
            }
            return plugin;
        }

        public IDSPlugin GetPluginByName(string pluginName)
        {
            // Names are matched first; if none matches, the home plugin is returned when its ID
            // equals the given name.
            IDSPlugin plugin = this.OrderedPlugins.FirstOrDefault(x => x.Name == pluginName);

            if (plugin == null && this.HomePlugin != null)
            {
                if (this.HomePlugin.ID == pluginName)
                {
                    plugin = this.HomePlugin;
                }
            }

            return plugin;
        }

        public IDSPlugin GetPluginByName(string pluginGroupID, string pluginName)
        {
            IDSPlugin plugin = null;
            if (pluginGroupID != null)
            {
                IGrouping<string, IDSPlugin> pluginGroup = this.GroupedPlugins.FirstOrDefault(x => x.Key == pluginGroupID);
                if (pluginGroup != null)
                {
                    plugin = pluginGroup.FirstOrDefault(x => x.Name == pluginName);
                }
            }
            else
            {
                plugin = this.OrderedPlugins.FirstOrDefault(x => x.Name == pluginName);
            }

            if (plugin == null && this.HomePlugin != null)
            {
                if (this.HomePlugin.ID == pluginName)
                {
                    plugin = this.HomePlugin;
                }
            }

            return plugin;
        }

        /// <summary>
        /// Checks the active plugin's data for validity.
        /// </summary>
        /// <param name="userMessages"></param>
        public MELTAZA.ELNOREN.Data.ValidityStatus ValidateActivePlugin(IUserMessages userMessages)
        {
            // NotValidated is returned when no plugin is active.
            MELTAZA.ELNOREN.Data.ValidityStatus result = MELTAZA.ELNOREN.Data.ValidityStatus.NotValidated;
            IDSPlugin activePlugin = this.GetActivePlugin();

            if (activePlugin != null)
            {
                result = ValidatePlugin(activePlugin, userMessages, false);
            }
            return result;
        }

        public virtual MELTAZA.ELNOREN.Data.ValidityStatus ValidatePlugin(IDSPlugin plugin, IUserMessages userMessages, bool validateForSaveAs)
        {
            return ValidatePlugin(plugin, userMessages, false, validateForSaveAs);
        }

        public virtual MELTAZA.ELNOREN.Data.ValidityStatus ValidatePlugin(IDSPlugin plugin, IUserMessages userMessages, bool excludeLegacyEditors, bool validateForSaveAs)
        {
            // The base implementation returns NotValidated for any plugin, and subclasses override
            // it to do real checks; with this base version, the single-plugin
            // CheckPluginValidityAcceptableToUser returns true.
            return MELTAZA.ELNOREN.Data.ValidityStatus.NotValidated;
        }

        /// <summary>
        /// Checks whether the plugin's data is acceptable (OK or weak warning only)
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="excludeLegacyEditors"></param>
        /// <param name="validateForSaveAs"></param>
        /// <returns></returns>
        public bool CheckPluginValidityAcceptableToUser(IDSPlugin plugin, bool excludeLegacyEditors, bool validateForSaveAs)
        {
            return CheckPluginValidityAcceptableToUser(plugin, excludeLegacyEditors, false, validateForSaveAs);
        }

        /// <summary>
        /// Collects the strong-warning messages of every listed plugin into one dialog with Cancel
        /// and Continue. Plugins with any other status, including Invalid, add nothing. Returns
        /// true when nothing is collected or when the user presses Continue, and true for a null
        /// list.
        /// </summary>
        public bool CheckPluginValidityAcceptableToUser(IList<IDSPlugin> plugins, bool excludeLegacyEditors, bool acceptStrongWarning, bool validateForSaveAs, IDSPlugin currentlyActivePlugin = null)
        {
            bool result = true;

            if (plugins != null)
            {
                IUserMessages messages = new UserMessages();
                messages.Header = this.TextValidationWindowTitle;
                messages.AddButton("Cancel", this.TextCancel);
                messages.AddButton("Continue", this.TextContinue);

                bool firstPlugin = true;
                foreach (IDSPlugin plugin in plugins)
                {
                    IUserMessages pluginMessages = new UserMessages();
                    if (this.ValidatePlugin(plugin, pluginMessages, excludeLegacyEditors, validateForSaveAs) == ValidityStatus.ValidityStrongWarning)
                    {
                        bool firstPluginMessage = true;
                        foreach (IUserMessage message in pluginMessages.SortedMessages)
                        {
                            // If there's more than one plugin, label each message's beginning
                            if (plugins.Count > 1)
                            {
                                // Label the first message only unless the plugin happens to be the active one, in which case leave it unlabelled.
                                if (plugin != currentlyActivePlugin || !firstPlugin)
                                {
                                    // Example: for plugins A and B, with A listed first and passed
                                    // as currentlyActivePlugin, each with two messages, A's
                                    // messages stay as they are. Only B's first message gets B's
                                    // group and display names and a line break in front. The
                                    // prefix is written into the message object itself.
                                    if (firstPluginMessage)
                                    {
                                        string newText = plugin.GroupDisplayName + " " + plugin.DisplayName + ": " + Environment.NewLine + message.MessageText;
                                        message.MessageText = newText;
                                    }
                                }
                            }
                            messages.AddMessage(message);
                            firstPluginMessage = false;
                        }
                    }
                    firstPlugin = false;
                }

                // Display the messages if there are any
                if (messages.Count > 0)
                {
                    result = false;
                    RequestShowUserMessageEventArgs eventArgs = new RequestShowUserMessageEventArgs(messages);
                    this.OnRequestShowUserMessage(eventArgs);
                    // Exact, case-sensitive comparison with the Continue key.
                    if (eventArgs.ButtonPressed == "Continue")
                    {
                        result = true;
                    }
                }



            }
            return result;
        }

        /// <summary>
        /// Valid, weak-warning and NotValidated results pass. A strong warning passes when
        /// acceptStrongWarning is true or there are no messages, and otherwise only if the user
        /// picks Continue. Invalid always fails, showing its messages with an OK button when there
        /// are any. A null plugin passes.
        /// </summary>
        public bool CheckPluginValidityAcceptableToUser(IDSPlugin plugin, bool excludeLegacyEditors, bool acceptStrongWarning, bool validateForSaveAs)
        {
            bool result = true;

            if (plugin != null)
            {
                IUserMessages messages = new UserMessages();
                MELTAZA.ELNOREN.Data.ValidityStatus validityStatus = ValidatePlugin(plugin, messages, excludeLegacyEditors, validateForSaveAs);
                if (validityStatus == MELTAZA.ELNOREN.Data.ValidityStatus.ValidityStrongWarning && !acceptStrongWarning)
                {
                    // Display the messages if there are any
                    if (messages.Count > 0)
                    {
                        messages.Header = this.TextValidationWindowTitle;
                        messages.AddButton("Cancel", this.TextCancel);
                        messages.AddButton("Continue", this.TextContinue);
                        RequestShowUserMessageEventArgs eventArgs = new RequestShowUserMessageEventArgs(messages);
                        this.OnRequestShowUserMessage(eventArgs);
                        if (!StringUtilities.StrEq(eventArgs.ButtonPressed, "Continue"))
                        {
                            result = false;
                        }
                    }
                }
                else if (validityStatus == MELTAZA.ELNOREN.Data.ValidityStatus.Invalid)
                {
                    if (messages.Count > 0)
                    {
                        messages.Header = this.TextValidationWindowTitle;
                        messages.AddButton("OK", this.TextOK);
                        RequestShowUserMessageEventArgs eventArgs = new RequestShowUserMessageEventArgs(messages);
                        this.OnRequestShowUserMessage(eventArgs);
                    }
                    result = false;
                }
            }
            return result;
        }


        /// <summary>
        /// Called only after the new plugin has answered SetActive with Success.
        /// </summary>
        protected virtual void OnActivePluginChanged(PluginEventArgs eventArgs)
        {
            EventHandler<PluginEventArgs> handler = this.ActivePluginChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        public void RemoveAllPlugins()
        {
            // OrderedPlugins sorts into its own buffer when enumeration starts, so removing from
            // Plugins inside the loop does not disturb the iteration.
            foreach (IDSPlugin plugin in this.OrderedPlugins)
            {
                RemovePlugin(plugin);
            }
        }

        /// <summary>
        /// Undoes AddPlugin and initialisation. It drops the plugin, clears
        /// MostRecentlyActivatedPlugin if it pointed here, removes its control and unmerges its
        /// menus and command bindings.
        /// </summary>
        public void RemovePlugin(IDSPlugin plugin)
        {
            if (plugin != null)
            {
                this.Plugins.Remove(plugin);
                if (this.MostRecentlyActivatedPlugin == plugin)
                {
                    this.MostRecentlyActivatedPlugin = null;
                }
                // Control and menu removal ask the plugin again, so they rely on it returning the
                // same instances it gave during initialisation.
                this.RemovePluginControlFromContainer(plugin);
                this.UnMergeMenus(plugin);
            }
        }

        public void ChangeLanguage(string language)
        {
            // The stored language is updated first, so plugins initialised later also get it; it
            // is then pushed to each current plugin that has no explicit language.
            this.Language = language;
            foreach (IGrouping<string, IDSPlugin> group in GroupedPlugins)
            {
                foreach (IDSPlugin plugin in group)
                {
                    if (!IsPluginExplicitLanguageSpecified(plugin))
                    {
                        plugin.Language = language;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a single item in a list and delegates to the list version.
        /// </summary>
        public IUserMessages CheckDataValid(IInformationItem itemToCheck, bool excludeLegacyEditors)
        {
            IList<IInformationItem> itemsToCheck = new List<IInformationItem>();
            itemsToCheck.Add(itemToCheck);
            return CheckDataValid(itemsToCheck, excludeLegacyEditors);
        }

        /// <summary>
        /// Every plugin is sent GetStatus with CheckDataValidity and the item GUIDs, and appends to
        /// the one shared message list. Their DataValidity answers are folded into OverallStatus
        /// with CombineStatuses, starting from Valid. A plugin that omits DataValidity counts as
        /// Valid.
        /// </summary>
        public IUserMessages CheckDataValid(IEnumerable<IInformationItem> itemsToCheck, bool excludeLegacyEditors)
        {
            IUserMessages result = new UserMessages();

            MELTAZA.ELNOREN.Data.ValidityStatus combinedStatus = ValidityStatus.Valid;
            foreach (IGrouping<string, IDSPlugin> group in GroupedPlugins)
            {
                foreach (IDSPlugin plugin in group)
                {
                    IDSPluginAction action = CreatePluginAction("GetStatus");
                    action.SetActionDataValue("CheckDataValidity", true);
                    action.SetActionDataValue("ExcludeLegacyEditors", excludeLegacyEditors);
                    // The GUID list is rebuilt for each plugin, so each receives its own list
                    // instance.
                    var itemGuids = GetGuidsForItems(itemsToCheck);
                    action.SetActionDataValue("ItemGuidsToValidate", itemGuids);
                    action.SetActionDataValue("UserMessages", result);
                    var pluginResult = plugin.PerformAction(action);
                    // DataValidity must be a boxed ValidityStatus when present.
                    var dataValidity = (MELTAZA.ELNOREN.Data.ValidityStatus)(pluginResult.GetResponseDataValue("DataValidity", ValidityStatus.Valid));
                    combinedStatus = StandardEnumerationHelpers.CombineStatuses(combinedStatus, dataValidity);

                }
            }

            result.OverallStatus = combinedStatus;

            return result;
        }

        /// <summary>
        /// Keeps input order and duplicates; a null item throws when its Guid is read.
        /// </summary>
        private List<Guid> GetGuidsForItems(IEnumerable<IInformationItem> itemsToCheck)
        {
            List<Guid> results = new List<Guid>();
            foreach (var item in itemsToCheck)
            {
                results.Add(item.Guid);
            }
            return results;
        }


        private void InitialiseMenuMerger()
        {
            this.menuMerger = new MenuMerger();
            // Set the target menu to the main menu.
            this.menuMerger.TargetMenu = this.MainMenu;
        }

        /// <summary>
        /// Asks the plugin again for its menus, with UnMerging set, and removes whatever it
        /// returns; a reply other than Success leaves everything merged.
        /// </summary>
        private void UnMergeMenus(IDSPlugin plugin)
        {
            if (plugin != null)
            {

                var action = plugin.CreateAction("GetMenusForMerging");
                action.SetActionDataValue("UnMerging", true);
                var result = plugin.PerformAction(action);

                if (result.Result == ActionResult.Success)
                {
                    var contextMenus = result.GetResponseDataValue("Menus", null) as IList<ContextMenu>;
                    var commandBindings = result.GetResponseDataValue("CommandBindings", null) as IList<System.Windows.Input.CommandBinding>;
                    UnMergeContextMenusFromMainMenu(contextMenus);
                    UnMergeCommandBindingsFromMainWindow(commandBindings);
                }
            }
        }

        /// <summary>
        /// Menus and command bindings are taken from the same reply, and a reply other than Success
        /// merges nothing.
        /// </summary>
        private void MergeMenus(IDSPlugin plugin)
        {
            if (plugin != null)
            {

                var result = plugin.PerformAction("GetMenusForMerging");
                if (result.Result == ActionResult.Success)
                {
                    var contextMenus = result.GetResponseDataValue("Menus", null) as IList<ContextMenu>;
                    MergeContextMenusIntoMainMenu(contextMenus);

                    var commandBindings = result.GetResponseDataValue("CommandBindings", null) as IList<System.Windows.Input.CommandBinding>;
                    MergeCommandBindingsIntoMainWindow(commandBindings);

                }
            }
        }

        /// <summary>
        /// Uses and OBMenuMerger instance to merge context menus into the main menu.  
        /// </summary>
        /// <param name="menusToMerge"></param>
        public void MergeContextMenusIntoMainMenu(IList<ContextMenu> menusToMerge)
        {
            // A null list is ignored; the shared merger merges each menu into the main menu in
            // list order.
            if (menusToMerge != null)
            {
                foreach (ContextMenu menu in menusToMerge)
                {
                    this.menuMerger.MergeSourceContextMenu(menu);
                }
            }
        }

        /// <summary>
        /// Uses and OBMenuMerger instance to unmerge context menus from the main menu.  
        /// </summary>
        /// <param name="menusToUnMerge"></param>
        public void UnMergeContextMenusFromMainMenu(IList<ContextMenu> menusToUnMerge)
        {
            if (menusToUnMerge != null)
            {
                foreach (ContextMenu menu in menusToUnMerge)
                {
                    this.menuMerger.UnMergeSourceContextMenu(menu);
                }
            }
        }


        public void MergeCommandBindingsIntoMainWindow(IList<System.Windows.Input.CommandBinding> commandBindingsToMerge)
        {
            //Command bindings are at the window level and there's no way of determining the merged/dropdown item's parent
            //So windows wide command bindings are implemented (Effectively we're dropping support for multiple plugin instances)
            if (commandBindingsToMerge != null && this.MainWindow != null)
            {
                // Runs only when a main window can be found from MainMenu; without one, no
                // bindings are added.
                foreach (System.Windows.Input.CommandBinding commandBinding in commandBindingsToMerge)
                {
                    this.MainWindow.CommandBindings.Add(commandBinding);
                }
            }
        }

        /// <summary>
        /// Resolved on every access by walking up from MainMenu with Window.GetWindow; null when
        /// there is no main menu or it is not yet inside a window.
        /// </summary>
        protected Window MainWindow
        {
            get
            {
                Window window = null;

                if (this.MainMenu != null)
                {
                    window = Window.GetWindow(this.MainMenu);
                }

                return window;
            }
        }


        public void UnMergeCommandBindingsFromMainWindow(IList<System.Windows.Input.CommandBinding> commandBindingsToUnMerge)
        {
            //Command bindings are at the window level and there's no way of determining the merged/dropdown item's parent
            //So windows wide command bindings are implemented (Effectively we're dropping support for multiple plugin instances)
            if (commandBindingsToUnMerge != null && this.MainWindow != null)
            {
                foreach (System.Windows.Input.CommandBinding commandBinding in commandBindingsToUnMerge)
                {
                    // Removal is by instance, so only the binding objects that were added are
                    // removed.
                    this.MainWindow.CommandBindings.Remove(commandBinding);
                }
            }
        }

        /// <summary>
        /// Language pushed to plugins that have no explicit language; it is set by the constructor
        /// and by ChangeLanguage.
        /// </summary>
        protected string Language { get; set; }

        /// <summary>
        /// Opens a non-modal debug window bound to this manager, owned by the given window and with
        /// that window as its RootVisual.
        /// </summary>
        public void ShowDebugWindow(Window owner)
        {
            PluginManagerDebugWindow debugWindow = new PluginManagerDebugWindow(this);
            debugWindow.Owner = owner;
            debugWindow.RootVisual = owner;
            debugWindow.Show();
        }

    }
}
