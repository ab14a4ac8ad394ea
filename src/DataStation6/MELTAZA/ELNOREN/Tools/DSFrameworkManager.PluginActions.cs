using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Forms.WPF;
using MELTAZA.ELNOREN.OBCryptoLib;
using MELTAZA.ELNOREN.GalleRo;
using MELTAZA.ELNOREN.Plugins;
using OrderingFormEditor;
using OrderingServiceClient;

namespace MELTAZA.ELNOREN.Tools
{
    public partial class DSFrameworkManager : DependencyObject
    {
        #region Create plugin managers

        /// <summary>
        /// MEF fills this with every exported IDSPlugin. The plugins are created lazily, only when
        /// Value is read.
        /// </summary>
        [ImportMany(typeof(IDSPlugin))]
        private IEnumerable<Lazy<IDSPlugin, IDSPluginMetadata>> PotentialApplicationInformationPlugins { get; set; }

        private IEnumerable<IDSPlugin> ApplicationInformationPlugins { get; set; }

        #endregion

        #region Plugin Handling

        /// <summary>
        /// Framework methods for handling a 'request import file' action.
        /// </summary>
        /// <param name="action">The action to be handled.</param>
        /// <param name="response">The response from the action.</param>
        private void DoHandleRequestImportFile(IDSPluginAction action, IDSPluginActionResponse response)
        {            
            string Filename = action.GetActionDataValue("Filename", "") as string;

            IList<Guid> itemsImported = null;
            // An empty filename means the import has to choose its own file.
            if (string.IsNullOrEmpty(Filename))
            {
                itemsImported = Import();    //deal with selection itselves
            }
            else
            {
                itemsImported = Import(Filename);    //deal with import themselves as xml file location has already been chosen
            }

            // A null or empty result is reported as Failed, so an import that finds nothing is not
            // a success.
            if (itemsImported != null && itemsImported.Count > 0) //if something found
            {
                response.SetResponseDataValue("ImportedItemGUIDs", itemsImported);
                response.Result = ActionResult.Success;
            }
            else
            {
                response.Result = ActionResult.Failed;
            }
        }
        
        /// <summary>
        /// Framework methods for handling a 'request export component list' action.
        /// </summary>
        /// <param name="action">The action to be handled.</param>
        /// <param name="response">The response from the action.</param>
        private void DoHandleRequestExportComponentList(IDSPluginAction action, IDSPluginActionResponse response)
        {            
            string filename = action.GetActionDataValue("Filename", "") as string;
            IList<IInformationItem> items = action.GetActionDataValue("Items", null) as IList<IInformationItem>;

            filename = ExportComponentItems(items, filename);

            // ExportComponentItems signals failure or cancellation by returning an empty filename.
            if (!string.IsNullOrEmpty(filename)) //if something found
            {
                response.SetResponseDataValue("Filename", filename);
                response.Result = ActionResult.Success;
            }
            else
            {
                response.Result = ActionResult.Failed;
            }
        }

        /// <summary>
        /// Framework methods for handling a 'request export' action.
        /// </summary>
        /// <param name="action">The action to be handled.</param>
        /// <param name="response">The response from the action.</param>
        private void DoHandleRequestExport(IDSPluginAction action, IDSPluginActionResponse response)
        {            
            string Filename = action.GetActionDataValue("Filename", "") as string;
            IList<IInformationItem> items = action.GetActionDataValue("Items", null) as IList<IInformationItem>;

            // With no filename the export has to choose the location itself.
            if (string.IsNullOrEmpty(Filename))
            {
                Filename = ExportItems(items);
            }
            else
            {
                Filename = ExportItems(items, Filename);
            }

            if (!string.IsNullOrEmpty(Filename)) //if something found
            {
                response.SetResponseDataValue("Filename", Filename);
                response.Result = ActionResult.Success;
            }
            else
            {
                response.Result = ActionResult.Failed;
            }
        }

        /// <summary>
        /// Framework methods for handling a 'request medical device user delete' action.
        /// </summary>
        /// <param name="action">The action to be handled.</param>
        /// <param name="response">The response from the action.</param>
        private void DoHandleRequestMedicalDeviceUserDelete(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // The result stays Failed unless the item is actually flagged deleted below.
            response.Result = ActionResult.Failed;

            //close the splash so the message can be viewed
            SimpleSplashManager.CloseSplashScreen();

            string protectedPluginId = action.GetActionDataValue("ProtectedPluginID") as string;
            string applicationName = action.GetActionDataValue("ApplicationName") as string;
            string encryptedTP = action.GetActionDataValue("TrainingPassword") as string;
            string logonName = action.GetActionDataValue("LoggedOnUser") as string;
            // The training password arrives encrypted and must be decrypted with the same text
            // encoding, Unicode, that was used to encrypt it.
            string tp = OBAesCrypto.DecryptString(encryptedTP, Encoding.Unicode);
            var logonHelper = new MedicalDeviceLoginManager(this.InformationManager, protectedPluginId);
            var mdUserViewable = logonHelper.CheckWithTrainingPassword(applicationName, protectedPluginId, logonName, tp);

            if (mdUserViewable != null)
            {
                //delete 
                IInformationItem parent = mdUserViewable.Item.Parent;
                // DeleteItem only flags the item. It stays in the parent's collection until the
                // save below succeeds, so a failed save leaves it in place.
                parent.DeleteItem(mdUserViewable.Item.Guid, true);
                var dirtiable = (IDirtiable)mdUserViewable.Item;
                if (dirtiable.IsDeleted)
                {
                    // Success is reported once the item is flagged deleted, whatever the outcome
                    // of the save that follows.
                    response.Result = ActionResult.Success;

                    //save (if successful remove it from the parent)
                    SaveResult saveResult = SaveData(mdUserViewable.Item);
                    if (saveResult == SaveResult.Success)
                        parent.RemoveItem(mdUserViewable.Item);
                }
            }
        }

        /// <summary>
        /// Framework methods for handling a 'request Medical Device check' action.
        /// </summary>
        /// <param name="action">The action to be handled.</param>
        /// <param name="response">The response from the action.</param>
        private void DoHandleRequestMedicalDeviceCheck(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Starting from Failed means any path that returns early reports failure unless it
            // sets Success itself.
            response.Result = ActionResult.Failed;

            //get current cursor
            var currentCursor = Mouse.OverrideCursor;

            //close the splash so the message can be viewed
            SimpleSplashManager.CloseSplashScreen();

            string defaultUsername = action.GetActionDataValue("DefaultUser", null) as string;
            string applicationName = action.GetActionDataValue("ApplicationName", null) as string;

            //if the application was the one logged on, simply give back as response - no need to show splash in this case
            if (applicationName == currentMDApplication)
            {
                response.SetResponseDataValue("TrainingPassword", currentMDTP);
                response.SetResponseDataValue("LoggedOnUser", CurrentMDUser);
                response.Result = ActionResult.Success;
                return;
            }

            //if applicationName and Default user has been passed, convert it via loadUserSetting method and pass into the dialog to pre-populate
            if (string.IsNullOrEmpty(defaultUsername))
            {
                if (!string.IsNullOrEmpty(applicationName))
                {
                    // When no default user was passed, the last user remembered for this
                    // application is written back into the action so the dialog can pre-fill it.
                    defaultUsername = this.LoadUserSetting("MDUser_" + applicationName, null) as string;
                }

                if (!string.IsNullOrEmpty(defaultUsername))
                {
                    action.SetActionDataValue("DefaultUser", defaultUsername);
                }
            }

            //restore the mouse pointer
            Mouse.OverrideCursor = null;

            // The dialog is given the action and response and writes the logon name and training
            // password into the response itself. They are read back below.
            var mdLogonDialog = new MdLogonDialog(InformationManager, action, response)
            {
                ApplicationName = applicationName,
                Translations = Translations,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            var result = mdLogonDialog.ShowDialog();  //get the user to interact with the dialog

            //restore the pointer back
            Mouse.OverrideCursor = currentCursor;

            if (result == true)
            {
                var checkSettings = MedicalDeviceLoginRootItem();
                if (checkSettings != null)
                {
                    var itemsToSave = new List<IInformationItem>();
                    itemsToSave.Add(checkSettings);
                    // The logon root item is saved before the user setting and the cached logon
                    // values are updated.
                    SaveInformationItems(null, itemsToSave, null, true); //send sites to all 

                    string logonName = response.GetResponseDataValue("LoggedOnUser", null) as string;

                    // Both a logon name and an application name are needed to remember the user.
                    // Otherwise the dialog still counts as a success but nothing is cached.
                    if (!string.IsNullOrEmpty(logonName) && !string.IsNullOrEmpty(applicationName))
                    {
                        SetUserSetting("MDUser_" + applicationName, logonName);

                        //the login has worked - store the current application in question, the tp and mduser (the framework can pass these out again if needed)
                        currentMDApplication = applicationName;
                        CurrentMDUser = logonName;
                        MDUserLoggedOn = true;
                        currentMDTP = response.GetResponseDataValue("TrainingPassword") as string;
                    }
                }

                response.Result = ActionResult.Success;
            }
            else
            {
                response.Result = ActionResult.Failed;
            }
        }

        /// <summary>
        /// Framework methods for handling a 'request selection made ' action.
        /// </summary>
        /// <param name="action">The action to be handled.</param>
        /// <param name="response">The response from the action.</param>
        private void DoHandleSelectionMade(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // The selection is forwarded to the home document editor as an "AddDevice" action. Its
            // result, detail and device GUID are copied back into the original action's response.
            IDSPluginAction addDeviceAction = HomeDocumentEditorPlugin.CreateAction("AddDevice");
            addDeviceAction.SetActionDataValue("SelectedDevice", action.GetActionDataValue("SelectedDevice"));
            addDeviceAction.SetActionDataValue("DocumentType", action.GetActionDataValue("DocumentType"));
            addDeviceAction.SetActionDataValue("DeviceTypeDisplayName", action.GetActionDataValue("DeviceTypeDisplayName"));
            addDeviceAction.SetActionDataValue("DeviceTypeShortDisplayName", action.GetActionDataValue("DeviceTypeShortDisplayName"));
            addDeviceAction.SetActionDataValue("DeviceTypeParameters", action.GetActionDataValue("DeviceTypeParameters"));

            HomeDocumentEditorPlugin.PerformAction(addDeviceAction);
            action.Response.Result = addDeviceAction.Response.Result;
            action.Response.ResponseDetail = addDeviceAction.Response.ResponseDetail;
            // Guid.Empty is returned when the editor supplies no device GUID.
            action.Response.SetResponseDataValue("DeviceGUID", addDeviceAction.Response.GetResponseDataValue("DeviceGUID", Guid.Empty));
        }

        /// <summary>
        /// Get a single official MedicalDeviceLogin root item, there should only be a single one
        /// </summary>
        /// <returns>Returns the official IInformationItem which holds the record in the directory</returns>
        private IInformationItem MedicalDeviceLoginRootItem()
        {
            IInformationItem localSiteSettingsCollection = null;
            // The method returns null if the manager, the site root or the settings path is
            // missing.
            if (InformationManager != null  && InformationManager.SiteRootItem != null)
            {
                var localisationSiteSettings = InformationManager.SiteRootItem.GetItemByPath("SiteLocalisationSettings:SiteSettings");
                if (localisationSiteSettings != null)
                {
                    localSiteSettingsCollection = localisationSiteSettings.GetItemByPath("MedicalDeviceLoginRootItemType:MedicalDeviceLogin");
                }
            }

            return localSiteSettingsCollection;
        }

        /// <summary>
        /// Framework methods for handling a 'request confirm custom plugin exists ' action.
        /// </summary>
        /// <param name="action">The action to be handled.</param>
        /// <param name="response">The response from the action.</param>
        private void DoHandleRequestCustomDeviceSelectionPlugin(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Plugins are asked in order and the first one that returns a non-null custom plugin
            // wins. The response is Success even when no plugin supplies one, in which case no
            // "Plugin" value is set.
            foreach (var plugin in ApplicationInformationPluginManager.Plugins)
            {
                var newAction = plugin.CreateAction("GetCustomDeviceSelectorPlugin");
                newAction.SetActionDataValue("Device", action.GetActionDataValue("DeviceType", "") as string);
                newAction.SetActionDataValue("DeviceParameter", action.GetActionDataValue("DeviceParameter", "") as string);
                var customPluginActionResponse = plugin.PerformAction(newAction);
                if (customPluginActionResponse.Result == ActionResult.Success)
                    if ((bool)customPluginActionResponse.GetResponseDataValue("HasCustomPlugin", false))
                    {
                        IDSPlugin foundPlugin = customPluginActionResponse.GetResponseDataValue("Plugin", null) as IDSPlugin;
                        if (foundPlugin != null)
                        {
                            response.SetResponseDataValue("Plugin", foundPlugin);
                            break;
                        }
                    }
            }
            response.Result = ActionResult.Success;

        }

        /// <summary>
        /// Handle request to confirm the current (Medical Device) user
        /// </summary>
        /// <param name="action">An IDSPluginAction containing the data to process</param>
        private void DoHandleRequestConfirmCurrentUserIdentity(IDSPluginAction action)
        {
            var purpose = action.GetActionDataValue("Purpose", null) as string;

            // The response is always Success. Whether the user was confirmed is carried in
            // "Confirmed".
            bool isConfirmedUser = ConfirmCurrentUserIdentity(purpose);

            action.Response.SetResponseDataValue("Confirmed", isConfirmedUser);
            action.Response.Result = ActionResult.Success;
        }

        public bool ConfirmCurrentUserIdentity(string purpose)
        {
            bool isConfirmedUser = false;

            // During a batch resend, confirmation is granted without a prompt because the logon
            // dialog is shown later, after the PDF has been generated.
            if (BatchUserConfirmationInProgress)
            {
                // when a user is about to initiate a batch resend the resends are initiated but the login dialog is shown after the current time
                // to allow the PDF to be generated. The BatchUserConfirmationInProgress flag is set to true in this case
                isConfirmedUser = true;
            }
            else
            {
                // The per-user "SigningAlwaysPrompt" setting is only consulted for users
                // authorised to override signing behaviour. For everyone else the site-wide value
                // decides.
                bool signingCurrentlyPrompting = Authoriser.IsAuthorisedTo("CanOverrideSigningBehaviour");
                bool defaultToPrompt = LoadSiteWideSetting("SigningAlwaysPrompt", false);
                if (signingCurrentlyPrompting)
                {
                    defaultToPrompt = (bool)LoadUserSetting("SigningAlwaysPrompt", defaultToPrompt);
                }

                // deal with usersetting overriding site setting
                if (defaultToPrompt)
                {
                    // signing always prompt
                    LoginEventArgsSimple isLoginSuccessful = LoginUser(false);        //don't choose to bypass sigining prompt
                    if (isLoginSuccessful == LoginEventArgsSimple.Ok)
                        isConfirmedUser = true;
                }
                else
                {
                    // i.e. login to the sytem where required and dont prompt for new login
                    isConfirmedUser = true;
                }
            }
            return isConfirmedUser;
        }

        /// <summary>
        /// The document editor plugin manager has requested that a message be shown to the user.  
        /// The main window either shows a MessageBox or a custom windows type depending on settings.
        /// </summary>
        /// <param name="sender">Object wanting window to show message.</param>
        /// <param name="e">Contains a list of messages to show the user.</param>
        public void documentEditorPluginManager_RequestShowUserMessage(object sender, RequestShowUserMessageEventArgs e)
        {
            e.ButtonPressed = ShowUserMessages(e.UserMessages);
        }

        /// <summary>
        /// The document editor pligin manager has requested that the specified plugins be closed.
        /// Prior to this event being raised, it will have tested
        /// to determine if any of the plugins have been modified and need saving.
        /// </summary>
        /// <param name="sender">Object wanting plugins closing</param>
        /// <param name="e">Contains the plugins to close and the closing scope.</param>
        public void documentEditorPluginManager_RequestClosePlugins(object sender, RequestClosePluginsEventArgs e)
        {
            DSPluginManager pluginManager = sender as DSPluginManager;

            //No need to process the event if the Successful flag has already been set - the manager will throw an exception

            //see whether any changes should be discarded, in which case the plugins can just be closed
            if (e.DiscardChanges)
            {
                // When changes are discarded the plugins are closed without offering to save.
                e.Successful = CheckAndClosePlugins(pluginManager, e.PluginsToClose, e.Scope, true);
            }
            else
            {
                //see whether any plugins need saving before closing
                e.Successful = CheckSaveAndClosePlugins(pluginManager, e.PluginsToClose, e.Scope);
            }
        }

        /// <summary>
        /// The document editor pligin manager has requested that the specified plugins be saved.
        /// If the "SaveAs" flag is set, then the request will be to save the SECOND plugin in the list,
        /// empty any existing data in it and save into this.
        /// </summary>
        /// <param name="sender">Object wanting plugins saving</param>
        /// <param name="e">Contains the plugins to save.</param>
        public void documentEditorPluginManager_RequestSavePlugins(object sender, RequestSavePluginsEventArgs e)
        {
            // The level check avoids building the message string when debug logging is off.
            if (OBLogger.LogSeverityLevel <= OBLoggerSeverity.Debug)
            {
                OBLogger.WriteOBLog("Plugin Save Requested", "Scope: " + e.Scope + " Plugins to save: " + e.PluginsToSave);
            }

            DSPluginManager pluginManager = sender as DSPluginManager;

            IList<IDSPlugin> pluginsToSave;
            // The "MainApp" scope ignores the requested list and saves every plugin the manager
            // holds. The list is copied so later changes to the manager's collection do not affect
            // this save.
            if (e.Scope == "MainApp")
            {
                pluginsToSave = new List<IDSPlugin>(pluginManager.Plugins);
            }
            else
            {
            pluginsToSave = e.PluginsToSave;
            }

            //No need to process the event if the Successful flag has already been set - the manager will throw an exception

            //See if it is a Save As or Copy - always need to deal with this one plugin on its own
            if (e.SaveAs || e.SaveMode == SaveMode.CopyToNew)
            {
                // Save As and Copy-to-New act only on the first plugin in the list, so the list
                // must not be empty here.
                e.Successful = CheckAndSavePlugin(pluginManager, pluginsToSave[0], e.Scope, true, e.SaveMode);
            }
            else
            {
                //see whether the save should proceed (first check to see that the 'LoggedInRecordsViewable' test might deny saving the record
                if (CheckSavePluginsAllowed(pluginsToSave, e.Scope))
                {
                    e.Successful = SavePluginsData(pluginManager, pluginsToSave, e.Scope, e.SaveMode);
                }
            }
        }

        /// <summary>
        /// Method handling request to save InformationItems from within the plugin
        /// </summary>
        /// <param name="sender">Object from which the request to save arose</param>
        /// <param name="e">Event arguments - Holds the plugins to save</param>
        public void pluginManager_RequestSaveItems(object sender, RequestSaveItemsEventArgs e)
        {
            DSPluginManager pluginManager = sender as DSPluginManager;

            // The SuppressSaving flag is set during migration processes to prevent any saving back to the database.  This instance
            // holding the flag deals with this, but other instances will need to read it from the AppFramework instance.
            if (SuppressSaving)
            {
                e.Successful = true;
                return;
            }

            // the request to save item arises from an action which may be responsible for asking user for save as location
            SaveResult result;
            // SaveSubItems decides which argument slot the items go in, and so whether their
            // children are saved with them.
            if (e.SaveSubItems)
            {
                result = SaveInformationItems(pluginManager, e.ItemsToSave, null, e.SuppressvalidityCheck, false,
                                              e.SuppressModificationDateChanges);
            }
            else
            {
                result = SaveInformationItems(pluginManager, null, e.ItemsToSave, e.SuppressvalidityCheck, false,
                                              e.SuppressModificationDateChanges);
            }

            if (result == SaveResult.Success)
            {
                e.Successful = true;
            }
            else
            {
                e.Successful = false;

                // FailureAndMessageAlreadyShown means the user has already been told about the failure, so the
                // caller should not show a second message.
                if (result == SaveResult.FailureAndMessageAlreadyShown)
                {
                    e.ErrorMessageAlreadyShown = true;
                }
            }
        }

        /// <summary>
        /// The main document editor plugin manager wants to ask the application owner 
        /// to close the application.
        /// </summary>
        /// <param name="sender">Object wanting application to exit.</param>
        /// <param name="e">Event containing information about any change in status.</param>
        public void documentEditorPluginManager_RequestCloseApplication(object sender, RequestCloseApplicationEventArgs e)
        {
            // Trigger the RequestCloseApplication event so anybody listening can act on it
            OnRequestCloseApplication(e);
        }

        /// <summary>
        /// Opens a window to show the specified user messages.
        /// </summary>
        /// <param name="userMessages">The collection of messages.</param>
        /// <returns>A string indicating the user's choice of button.</returns>
        public string ShowUserMessages(IUserMessages userMessages)
        {
            StandardMessageBox messageWindow = new StandardMessageBox(userMessages);
            // With no main window the message box has no owner.
            if (MainWindow != null) messageWindow.Owner = MainWindow;

            // The override cursor is cleared so the user sees a normal pointer in the dialog, then
            // restored afterwards.
            var cursor = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = null;
            messageWindow.ShowDialog();
            System.Windows.Input.Mouse.OverrideCursor = cursor;

            return messageWindow.ButtonClicked;
        }

        #endregion

        /// <summary>
        /// Perform the framework method for the 'reportProgress' action.
        /// </summary>
        /// <param name="action">The action to be handled.</param>
        private void DoHandleReportProgress(IDSPluginAction action)
        {
            this.StatusBarProgressCurrent = Convert.ToDouble(action.GetActionDataValue("CurrentProgress", 0.0));
            this.StatusBarProgressMax = Convert.ToDouble(action.GetActionDataValue("MaximumProgress", 0.0));
            // The bar shows only while there is a positive maximum and work remains. For example,
            // 3 of 10 shows it, 10 of 10 hides it, and any value with a maximum of 0 hides it.
            this.ShowProgress = (this.StatusBarProgressMax > 0.0 && this.StatusBarProgressCurrent < this.StatusBarProgressMax);
            this.UpdateStatusBar(action.GetActionDataValue("StatusBarText", "") as string);
            this.RefreshStatusBarVisibility();
        }

        /// <summary>
        /// Perform the context help action.
        /// </summary>
        /// <param name="action">The action to be handled.</param>
        private void DoContextHelpRequest(IDSPluginAction action)
        {
            //create a new instance of DSHelp and show the topic
            DSHelp help = new DSHelp(this.Translations.GetCurrentLanguageISO(), this.Translations);
            string applicationName = action.GetActionDataValue("AppName") as string;
            help.ShowHelpTopic(applicationName, action.GetActionDataValue("Topic") as string);
        }

        /// <summary>
        /// Perform the email order reply action.
        /// </summary>
        /// <param name="action">The action to be handled.</param>
        private void DoEmailOrderReply(IDSPluginAction action)
        {
            IOrder order = (IOrder)action.GetActionDataValue("Order");
            // order.JobGUID is read only when an order was passed.
            IInformationItem jobItem = order != null ? this.InformationManager.GetItem(order.JobGUID) : null;
            // Translations must exist before OrderSending is constructed with them.
            if (this.Translations == null)
            {
                InitialiseTranslationHandling();
            }
            OrderSending orderSender = new OrderSending(this.Translations);

            // The registration state can stop the reply before the order window opens. In that
            // case nothing is edited or saved.
            if (!OrderSending.CheckIfSendingEmailReply((EmailReplyRequestType)action.GetActionDataValue("Type"), this.InformationManager))
            {
                return; //status of registration on application state item prevent this action completion
            }

            if (order != null)
            {
            //If no refererence has been passed, then add a default reference here
            if (string.IsNullOrEmpty(order.Reference))
            {
                order.Reference = GetNextOrderRefForJob(jobItem, order);
            }

            //Specify a promised date if there isn't one
            if (order.PromisedDate == DateTime.MinValue)
            {
                order.PromisedDate = order.ShippingDate;
            }

            //Deal with the order prior to emailing it by displaying the Order window.
            OrderWindow orderWindow = new OrderWindow(order);
            orderWindow.RequestSaveItems += orderWindow_RequestSaveItems;
            orderWindow.FrameworkManager = this;
            orderWindow.UseMAPI = (bool)LoadMachineUserSetting("UseMAPI", false);
            orderWindow.UseOrderingService = this.UserOrderingService();
            orderWindow.Initialise();

            order = orderWindow.GetOrder();
            orderWindow.Close();
            orderWindow.RequestSaveItems -= orderWindow_RequestSaveItems;
            // Pending orders are reloaded because sending from the window creates a new pending
            // order.
            InitialisePendingOrders(); //if the user chose to send the order this will now exist
            }

            // This call is made even when order is null.
            orderSender.InitialiseOrderSending(order, InformationManager);

            if (order != null)
            {
                //If no refererence has been passed, then add a default reference here
                if (string.IsNullOrEmpty(order.Reference))
                {
                    order.Reference = GetNextOrderRefForJob(jobItem, order);
                }

                bool registerInfoFound = false;
                IPropertiesCollection props = (IPropertiesCollection)this.InformationManager.RootItem.GetItemByPath("ApplicationState:ApplicationState");
                // The email reply is sent only when the application state reports this registered
                // edition. Otherwise the order is still written back and saved.
                if (props.GetValueAsInt("RegisteredEdition", 0) == 22)
                {
                    registerInfoFound = true;
                }
                if (registerInfoFound)
                {
                    orderSender.EmailReply((EmailReplyRequestType)action.GetActionDataValue("Type"), order);
                }

                // Update the infoItem as the ordering system modifies the underlying order stored in infomanager
                IInformationItem orderItem = this.InformationManager.GetItem(order.Guid);
                order.SetOrderValuesIntoInfoItem(orderItem, InformationManager);

                if (orderItem != null)
                {
                    order.SetOrderValuesIntoInfoItem(orderItem, InformationManager);

                    if (orderItem.IsDirty)
                    {
                        SaveData(orderItem);
                    }
                }
            }
        }

        /// <summary>
        /// Gets with the current setting in "UseOrderingService" for The Ordering Service ( I.E The Ordering GUI ) 4.0 - 4.4
        /// </summary>
        /// <returns> Boolean UseOrderingService - for When OrderingService Client is Installed showes if it is being used </returns>
        private bool UserOrderingService()
        {
            bool useOrderingService = false;

            // The setting is only read when the ordering service config file exists. Otherwise the
            // service is treated as unused.
            if (OrderingServiceConfig.OrderingServiceConfigFileExist())
            {
                useOrderingService = (bool)LoadMachineUserSetting("UseOrderingService", false);
            }

            return useOrderingService;
        }

        /// <summary>
        /// Perform the send order action.
        /// </summary>
        /// <param name="action">The action to be handled.</param>
        private void DoSendOrder(IDSPluginAction action)
        {
            IOrder order = action.GetActionDataValue("Order") as IOrder;
            IInformationItem jobItem = action.GetActionDataValue("JobInfoItem") as IInformationItem;
            IInformationItem companyItem = action.GetActionDataValue("CompanyInfoItem") as IInformationItem;
            // Company details are checked before the order, so an incomplete company blocks
            // sending even for a valid order.
            bool companyComplete = CompanyDetailsComplete(companyItem);

            if (order != null && companyComplete)
            {
                //If no refererence has been passed, then add a default reference here
                if (string.IsNullOrEmpty(order.Reference))
                {
                    order.Reference = GetNextOrderRefForJob(jobItem, order);
                }

                //Pop up the order window for editing (OrderWindow.ShowOrderDialog() did not expose the initialise() for UseMAPI etc)
                OrderWindow orderWindow = new OrderWindow(order);
                orderWindow.RequestSaveItems += orderWindow_RequestSaveItems;
                orderWindow.FrameworkManager = this;
                orderWindow.UseMAPI = (bool)LoadMachineUserSetting("UseMAPI", false);
                orderWindow.UseOrderingService = this.UserOrderingService();
                orderWindow.Initialise();
                if (this.MainWindow != null)
                {
                    orderWindow.Owner = this.MainWindow;
                    orderWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                // Restore the mouse cursor
                var currentCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = null;
                //Get back whether the user wanted to send or not in the end
                bool? resultBool = orderWindow.ShowDialog();
                orderWindow.Close();
                orderWindow.RequestSaveItems -= orderWindow_RequestSaveItems;
                InitialisePendingOrders(); //if the user chose to send the order this will now exist
                // Set the mouse pointer back
                Mouse.OverrideCursor = currentCursor;

                // Only an explicit true from the dialog counts as sent. Both false and a null
                // result report Failed.
                if (resultBool.HasValue && resultBool.Value)
                {
                    action.Response.Result = ActionResult.Success;
                }
                else
                {
                    action.Response.Result = ActionResult.Failed;                   
                }
            }
            else
            {
                // The company message is shown only when details are incomplete. The second log
                // line is written on every failure path.
                if (!companyComplete)
                {
                    OBLogger.WriteOBLog("DoSendOrder Failed", "Company Details are not complete", OBLoggerSeverity.Error);
                    MessageBox.Show(this.Translations[99388, "Order send failed: Company details are not complete"].Text, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                OBLogger.WriteOBLog("DoSendOrder Failed", "No order instance retrieved from action", OBLoggerSeverity.Error);
                action.Response.Result = ActionResult.Failed;
            }
        }

        private void DoHandleShowOrderSummary(IDSPluginAction action)
        {
            IOrder order = action.GetActionDataValue("Order") as IOrder;
            if (order != null)
            {
                OrderWindow orderWindow = new OrderWindow(order);
                // Summary mode shows the same order window, but its dialog result is ignored and
                // no response is set.
                orderWindow.SummaryMode = true;
                orderWindow.UseMAPI = (bool)LoadMachineUserSetting("UseMAPI", false);
                orderWindow.UseOrderingService = this.UserOrderingService();
                orderWindow.RequestSaveItems += orderWindow_RequestSaveItems;
                orderWindow.FrameworkManager = this;
                orderWindow.Initialise();

                //Pop up the order window for editing (OrderWindow.ShowOrderDialog() did not expose the initialise() for UseMAPI etc)              
                // Restore the mouse cursor
                var currentCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = null;
                orderWindow.ShowDialog();
                orderWindow.Close();
                orderWindow.RequestSaveItems -= orderWindow_RequestSaveItems;
                InitialisePendingOrders(); //if the user chose to send the order this will now exist
                // Set the mouse pointer back
                Mouse.OverrideCursor = currentCursor;

            }
            else
            {
                OBLogger.WriteOBLog("DoHandleShowOrderSummary Failed", "No order instance retrieved from action", OBLoggerSeverity.Error);
            }
        }

        /// <summary>
        /// handle a save items request from the order window
        /// </summary>
        /// <param name="sender">Object from which the request to save arose</param>
        /// <param name="e">Event arguments - Holds the plugins to save</param>
        private void orderWindow_RequestSaveItems(object sender, RequestSaveItemsEventArgs e)
        {
            // the request to save item arises from an action which may be responsible for asking user for save as location
            SaveResult result;
            // This mirrors pluginManager_RequestSaveItems but passes no plugin manager and does
            // not honour SuppressSaving.
            if (e.SaveSubItems)
            {
                result = SaveInformationItems(null, e.ItemsToSave, null, e.SuppressvalidityCheck, false,e.SuppressModificationDateChanges);
            }
            else
            {
                result = SaveInformationItems(null, null, e.ItemsToSave, e.SuppressvalidityCheck, false, e.SuppressModificationDateChanges);
            }

            if (result == SaveResult.Success)
            {
                e.Successful = true;
            }
            else
            {
                e.Successful = false;

                if (result == SaveResult.FailureAndMessageAlreadyShown)
                {
                    e.ErrorMessageAlreadyShown = true;
                }
            }
        }

        /// <summary>
        /// Gets the job order reference if a blank order reference has been passed in
        /// </summary>
        private string GetNextOrderRefForJob(IInformationItem jobItem, IOrder order)
        {
            string newOrderRef = null;
            // When jobItem is null no reference is built and null is returned, so callers keep an
            // empty Reference.
            if (jobItem != null)
            {
                bool found = false;
                int increaseIfFound = 1;
                string companyID = order.CompanyID;
                do
                {
                    // Candidate references take the form company ID, underscore, job ID, "-X",
                    // then a counter. For example, with company "C1" and job "J7" the first try is
                    // "C1_J7-X1". If an order with that reference already exists under the job,
                    // the next try is "C1_J7-X2", and so on until a free one is found.
                    string orderref = companyID + "_" + jobItem.ID + "-X" + increaseIfFound;
                    int sameOrderRef = jobItem.FindMatchingItems(orderref, "Order", false).Count;
                    if (sameOrderRef > 0)
                    {
                        found = true;
                        increaseIfFound++;
                    }
                    else
                    {
                        found = false;
                        newOrderRef = orderref;
                    }
                } while (found);
            }

            if(newOrderRef != null)
                OBLogger.WriteOBLog("Default Order Reference", "Default order reference ('" + newOrderRef + "') created for job: " + jobItem);

            return newOrderRef;
        }

        /// <summary>
        /// Checks whether the company details are complete (address,email and country)
        /// </summary>
        private bool CompanyDetailsComplete(IInformationItem companyItem)
        {
            bool ret = false;
            
            //populate the Order Email with the common non-sensitive company information      
             Company comp = new Company();
             comp.FromInformationItem(companyItem, 0);

             if (comp.CompanyAddress != null)
             {
                 // Details count as complete only with at least one address line or city, plus an
                 // email, plus a country name or country ID.
                 if ((!string.IsNullOrEmpty(comp.CompanyAddress.AddressLine1) || !string.IsNullOrEmpty(comp.CompanyAddress.AddressLine2) || !string.IsNullOrEmpty(comp.CompanyAddress.City)) && 
                     !string.IsNullOrEmpty(comp.Email))
                 {
                     if (!string.IsNullOrEmpty(comp.CompanyAddress.Country) || !string.IsNullOrEmpty(comp.CompanyAddress.CountryID))
                     {
                         ret = true;
                     }
                 }
                 else
                 {
                     // Every address field is logged so it is clear which one is missing.
                     OBLogger.WriteOBLog("DoSendOrder Failed", "Company Details:" + comp.CompanyAddress.AddressLine1 + "," + comp.CompanyAddress.City + "," + comp.Email + "," + comp.CompanyAddress.Country + "," + comp.CompanyAddress.CountryID, OBLoggerSeverity.Error);
                 }
             }
             else
             {
                 OBLogger.WriteOBLog("DoSendOrder Failed", "Company Address is Null", OBLoggerSeverity.Error);
             }
             
            return ret;
        }

        /// <summary>
        /// The main window has a request to create a note.
        /// </summary>
        /// <param name="sender">Object wanting to create a note.</param>
        /// <param name="e">Event arguments containing the action</param>
        public void documentEditorPluginManager_RequestCreateNote(object sender, DSPluginActionEventArgs e)
        {
            //Get the item guid to add the data to
            Guid itemGuid = (Guid)e.Action.GetActionDataValue("TargetItemGuid", Guid.Empty);
            // Any failure leaves newNote null, which is reported below as Failed.
            IInformationItem newNote = null;
            try
            {
                newNote = DSInformationManagerHelper.AddNote(itemGuid, InformationManager);
            }
            catch (CannotModifyNoteException ex)
            {
                // For a closed job the user is told why. Other CannotModifyNoteException cases
                // produce no message but still end in Failed.
                if (ex.JobIsClosed)
                {
                    MessageBox.Show(Translations[10204, "Cannot modify or create notes for closed jobs."].Text,
                        Translations[10203, "Cannot Modify or Create Note"].Text, MessageBoxButton.OK, MessageBoxImage.Error);
                    //This is not an error, but it should influence the result of the plugin action, so the plugin itself knows what has happened
                }
            }
            if (newNote != null)
            {
                e.ActionResponse.ResponseDetail = "Note created for item " + itemGuid;
                e.ActionResponse.Result = ActionResult.Success;
                e.ActionResponse.SetResponseDataValue("CreatedNoteItemGuid", newNote.Guid);
            }
            else
            {
                e.ActionResponse.ResponseDetail = "No note created";
                e.ActionResponse.Result = ActionResult.Failed;
            }
        }

        protected virtual void OnRequestCloseApplication(RequestCloseApplicationEventArgs eventArgs)
        {
            //make another independent copy of event
            EventHandler<RequestCloseApplicationEventArgs> onRequestCloseApplication = RequestCloseApplication;

            if (onRequestCloseApplication != null)
            {
                onRequestCloseApplication(this, eventArgs);
            }
        }

        protected virtual void OnPluginClosed(PluginRelatedEventArgs eventArgs)
        {
            //make another independent copy of event
            EventHandler<PluginRelatedEventArgs> onPluginClosed = PluginClosed;

            if (onPluginClosed != null)
            {
                onPluginClosed(this, eventArgs);
            }
        }

        protected virtual void OnPluginSaved(PluginRelatedEventArgs eventArgs)
        {
            //make another independent copy of event
            EventHandler<PluginRelatedEventArgs> onPluginSaved = PluginSaved;

            if (onPluginSaved != null)
            {
                onPluginSaved(this, eventArgs);
            }
        }

        /// <summary>
        /// Find all the Application Information plugins and add them all into the pluginmanager (ApplicationInformationPluginManager)
        /// </summary>
        private void AddApplicationInformationPlugins()
        {
            // Create a manager for Application Information Plugins and add in all of the ones that are being used.
            foreach (IDSPlugin plugin in this.ApplicationInformationPlugins)
            {
                // A plugin counts as enabled unless its "CheckDisabled" action succeeds and
                // reports IsDisabled.
                bool isDisabled = false;
                IDSPluginActionResponse response = plugin.PerformAction("CheckDisabled");
                if (response.Result == ActionResult.Success)
                {
                    isDisabled = (bool)response.GetResponseDataValue("IsDisabled", false);                    
                }

                //Check if our Welrozo UI is compiled into this build
                if (plugin.GetType().FullName == "MELTAZA.ELNOREN.Plugins.JalrorenApplicationInformationPlugin")
                {
                    //If we're initialising x2 we don't want to email support continuously
                    //so abort the presence of Welrozo UI
                    if (System.Environment.CommandLine.Contains(" -trainingMode", StringComparison.InvariantCultureIgnoreCase))
                    {
                        //always suppress in this case
                        OBLogger.WriteOBLog("Welrozo Plugin Disabled", "Explicitly disabling Welrozo plugin because -trainingMode flag set");
                        isDisabled = true;
                    }
                }

                if (isDisabled)
                {
                    OBLogger.WriteOBLog("NOT Adding AppInfo Plugin", plugin.GetType().ToString() + " reports that it is disabled -- will not be added to AppInfoPluginManager.  Located: " + plugin.GetType().Assembly.Location, OBLoggerSeverity.Info);
                    continue;
                }

                OBLogger.WriteOBLog("Adding AppInfo Plugin", plugin.GetType().ToString() + " added to AppInfoPluginManager.  Loaded from: " + plugin.GetType().Assembly.Location);
                string findingDescription = GetAppDescription(plugin);
                // OBRootPath is set before the plugin is added so it is available during
                // InitialisePlugins.
                plugin.OBRootPath = this.OBRootPath;
                this.ApplicationDescriptions.Add(findingDescription);
                ApplicationInformationPluginManager.AddPlugin(plugin);
            }

            // Initialisation runs once, after all enabled plugins have been added.
            ApplicationInformationPluginManager.InitialisePlugins();
        }

        /// <summary>
        /// Gets the OB root path. This is needed for some Application information plug ins that need to access other settings that are located in their install folder.
        /// for example the logon plugin needs to access other plugins to check for MedicalDevice user settings.
        /// </summary>
        public string OBRootPath { get; set; }

        /// <summary>
        /// Create an application description for the given plugin.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <returns>A string containing the display name of the plugin and the plugin version number, which can be used as a description of the plugin.</returns>
        private string GetAppDescription(IDSPlugin plugin)
        {
            // For example, a plugin named "Logon" at version 1.2 gives "Logon (1.2)".
            return plugin.DisplayName + " (" + plugin.Version + ")";
        }
    }
}
