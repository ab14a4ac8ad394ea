/*
 * Handles requests that plugins raise as named actions and answers them by filling in each
 * action's response with a result code and data values. Plugin-manager and window events funnel
 * into HandleActionOccurred, which picks a handler by the action's type string. The handlers reach
 * shared framework state such as the main window, the data layer, the translations, the plugin
 * managers and the information tree. Order resends run on a worker task and report progress and
 * completion through FrameWorkManagerAction. Feedback is sent either directly from action data or
 * through a modal feedback window prefilled from the home company record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleRex;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Plugins;
using OrderingServiceClient;

namespace MELTAZA.ELNOREN.Tools
{
    public partial class DSFrameworkManager : DependencyObject
    {	
	    /// <summary>
	    /// Sends an "ImportMetaData" action to every plugin in OrderedPlugins, in that order, so
	    /// each plugin can pick up the imported metadata. A null root item skips all plugins. Each
	    /// plugin gets a fresh action carrying the same GUID list and root item, so one plugin's
	    /// handling cannot change the action another plugin receives.
	    /// </summary>
	    private void ImportMetaDataItems(IInformationItem metaDataItem, IList<Guid> itemGuids)
        {
            if (metaDataItem != null)
            {
                foreach (IDSPlugin plugin in ApplicationInformationPluginManager.OrderedPlugins)
                {
                    // Tell the plugin to do whatever it needs to do with the Plugin data.
                    IDSPluginAction action = plugin.CreateAction("ImportMetaData");
                    action.SetActionDataValue("ImportedItemGUIDs", itemGuids);
                    action.SetActionDataValue("MetaDataRootItem", metaDataItem);
                    plugin.PerformAction(action);
                }
            }
        }

        /// <summary>
        /// Finds the metadata root among freshly imported items by matching a fixed GUID. It
        /// returns null when the list is null, empty or has no item with that GUID. When several
        /// items match, FirstOrDefault returns the first. The result is meant to be passed to
        /// ImportMetaDataItems, which ignores null.
        /// </summary>
        private IInformationItem GetMetaDataImportItem(List<IInformationItem> importedItems)
        {
            IInformationItem foundMetaDataImportRootItem = null;
            if (importedItems != null)
            {
                foundMetaDataImportRootItem =
                        importedItems.FirstOrDefault(
                            x => x.Guid == new Guid("63CE2570-F4D8-4079-AFA7-4142AE9324FC"));
            }
            return foundMetaDataImportRootItem;
        }
	
        /// <summary>
        /// Sets the filters to avoid exporting duplicates of Site Settings, Companies and Company.
        /// </summary>
        /// <param name="export">The export.</param>
        private void SetParentChildExportExclusionMatrix(DS6DataExportDS export)
        {
            // The five pairs link each level to the next along the chain Companies, Company,
            // Patient, Device, Job, Order. The export therefore gets one rule for every parent
            // level in that chain.
            export.AddParentChildExclusion("Companies", "Company");
            export.AddParentChildExclusion("Company", "Patient");
            export.AddParentChildExclusion("Patient", "Device");
            export.AddParentChildExclusion("Device", "Job");
            export.AddParentChildExclusion("Job", "Order");
        }	
	
        /// <summary>
        /// The character class covers backslash, forward slash, colon, asterisk, question mark,
        /// double quote, less-than, greater-than and pipe, and each one is deleted rather than
        /// replaced. For example "Site: A/B?" becomes "Site AB". Spaces and letters are kept, and a
        /// null input makes Regex.Replace throw ArgumentNullException.
        /// </summary>
        private static string AdjustPath(string Input)
        {
            // Removes characters (such as ":") that cannot be used in a file or folder name.
            return System.Text.RegularExpressions.Regex.Replace(Input, "[\\\\/:*?\"<>|]", string.Empty);
        }     
	
        /// <summary>
        /// Picks one of three LaunchDocumentEditorPlugin overloads, depending on which optional
        /// values the event carries, and writes the outcome back to e.Success for the raiser to
        /// read.
        /// </summary>
        private void applicationInformationPluginManager_LaunchPlugin(object sender, PluginEventArgs e)
        {
            // Check if version number present
            if (e.VersionNumber.HasValue)
            {
                // A version number wins over everything else, and a missing switch flag then
                // defaults to true. For example VersionNumber 3 with SwitchToPlugin null calls
                // LaunchDocumentEditorPlugin(plugin, true, 3).
                e.Success = LaunchDocumentEditorPlugin(e.Plugin, e.SwitchToPlugin ?? true, e.VersionNumber);
            }
            else if (e.SwitchToPlugin != null)
            {
                e.Success = LaunchDocumentEditorPlugin(e.Plugin, e.SwitchToPlugin.Value);
            }
            else
            {
                // Reached only when neither a version nor a switch flag is given, so the
                // overload's own defaults apply.
                e.Success = LaunchDocumentEditorPlugin(e.Plugin);
            }
        }	

        /// <summary>
        /// Central dispatcher for plugin actions, keyed on the exact, case-sensitive ActionType
        /// string. An unlisted type matches no case and falls through with the response left
        /// untouched. Most handlers write their result into action.Response, which the requesting
        /// plugin reads once this call returns.
        /// </summary>
        public void HandleActionOccurred(IDSPluginAction action)
        {
            switch (action.ActionType)
            {
                case "ReportProgress":
                    DoHandleReportProgress(action);
                    break;

                case "RequestConfirmCurrentUserIdentity":
                    DoHandleRequestConfirmCurrentUserIdentity(action);
                    break;
                
                case "ReportSelectionMade":
                    // Report its selection plugin option as the 'current selection'
                    DoHandleSelectionMade(action, action.Response);
                    break;

                case "RequestCustomDeviceSelectionPlugin":
                    DoHandleRequestCustomDeviceSelectionPlugin(action, action.Response);
                    break;

                case "ContextHelpRequest":
                    DoContextHelpRequest(action);
                    break;	  
                
                case "EmailOrderReply":
                    DoEmailOrderReply(action);
                    break;

                case "SendOrder":
                    DoSendOrder(action);
                    break;

                case "ResendOrder":
                    DoResendOrder(action);
                    break;

                case "ShowOrderSummary":
                    DoHandleShowOrderSummary(action);
                    break;

                case "ShowOptionsDialog":
                    DoHandleShowOptionsDialog(action, action.Response);
                    break;

                case "RequestImportFile":
                    DoHandleRequestImportFile(action, action.Response);
                    break;

                case "RequestExport":
                    DoHandleRequestExport(action, action.Response);
                    break;

                case "RequestExportComponentList":
                    DoHandleRequestExportComponentList(action, action.Response);
                    break;

                case "RequestPrint":
                    DoHandleRequestPrint(action, action.Response);
                    break;

                case "GetActualMenuItem":
                    DoHandleGetActualMenuItem(action, action.Response);
                    break;

                case "RequestActivePlugin":
                    HandleRequestActivePlugin(action, action.Response);
                    break;

                case "RequestActivatePlugin":
                    HandleRequestActivatePlugin(action, action.Response);
                    break;

                case "RequestCloseAllPlugins":
                    HandleRequestCloseAllPlugins(action, action.Response);
                    break;

                case "RequestDocumentEditorPlugins":
                    HandleRequestDocumentEditorPlugins(action, action.Response);
                    break;

                case "RequestSearchMatchingItems":
                    DoHandleRequestSearchMatchingItems(action);
                    break;

                case "RequestMedicalDeviceCheck":
                    DoHandleRequestMedicalDeviceCheck(action, action.Response);
                    break;

                case "RequestMedicalDeviceUserDelete":
                    DoHandleRequestMedicalDeviceUserDelete(action, action.Response);
                    break;

                case "RequestShowPrintSectionSelector":
                    DoHandleRequestShowPrintSectionSelector(action, action.Response);
                    break;

                case "RequestDefaultDBConnectionSettings":
                    DoHandleRequestDefaultDBConnectionSettings(action, action.Response);
                    break;
                
                case "RequestFallbackLanguage":
                    DoHandleRequestFallbackLanguage(action, action.Response);
                    break;

                case "GetMainWindow":
                    DoHandleGetMainWindow(action, action.Response);
                    break;

                case "RequestDataLayer":
                    DoHandleRequestDataLayer(action, action.Response);
                    break;

                case "RequestCommonTranslation":
                    DoHandleRequestCommonTranslation(action, action.Response);
                    break;

                case "RequestDisableMainWindow":
                    DoHandleRequestDisableMainWindow(action, action.Response);
                    break;
                
                case "RequestEnableMainWindow":
                    DoHandleRequestEnableMainWindow(action, action.Response);
                    break;

                case "GetDBConnectionInfo":
                    DoHandleGetDBConnectionInfo(action, action.Response);
                    break;

                case "RequestMainWindow":
                    DoHandleRequestMainWindow(action, action.Response);
                    break;

                case "RequestDoServiceAction":
                    DoHandleRequestDoServiceAction(action, action.Response);
                    break;

                case "ShowFeedbackDialog":
                    DoHandleShowFeedbackDialog(action, action.Response);
                    break;

                case "SendFeedback":
                    DoHandleSendFeedback(action, action.Response);
                    break;

                // The three setting request types share one handler, which must tell them apart by
                // ActionType itself.
                case "RequestSetting":
                case "RequestSetSetting":
                case "RequestSaveSettings":
                    DoHandleSettingRequest(action, action.Response);
                    break;

                case "RequestChangeLanguage":
                    // the general options page has stored the language; the switch reaches the translations and the plugins
                    Language = (string)action.GetActionDataValue("Language", Language);
                    action.Response.Result = ActionResult.Success;
                    break;

                case "RequestSelectItemInNavigation":
                case "RequestRefreshItemInNavigation":
                    DoHandleRequestItemInNavigation(action);
                    break;

                case "RequestSetReminder":
                    DoHandleRequestSetReminder(action);
                    break;

                case "RequestAppRestart":
                    // the shell restarts the program (DataStationNavigation)
                    FrameWorkManagerAction?.Invoke(this, new DSPluginActionEventArgs(action));
                    break;

                case "RequestViewCalendar":
                    // The calendar window is owned by the main window and shares this manager and
                    // its translations.
                    MELTAZA.ELNOREN.Forms.WPF.CalendarWindow calendarWindow = new MELTAZA.ELNOREN.Forms.WPF.CalendarWindow { FrameworkManager = this, Owner = MainWindow, Translations = Translations };
                    calendarWindow.Initialise();
                    // Show opens the window without blocking, so this case returns at once and
                    // leaves the response unset.
                    calendarWindow.Show();
                    break;
            }
        }

        /// <summary>
        /// Resends an order file to the ordering service.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="orderFileName">Name of the order file.</param>
        private async System.Threading.Tasks.Task<bool> DoResendOrderAsync(IOrderingServiceHandler service, string orderFileName)
        {
            // Runs the blocking resend on a thread-pool thread so the calling thread stays free
            // while the upload runs. The lambda writes the captured flag, which is read only after
            // the await completes. An exception thrown by ResendOrderToService comes out of the
            // await to the caller.
            bool success = false;
            await System.Threading.Tasks.Task.Run(() =>
            {
                // resend the order file to the server, with the progress events
                success = service.ResendOrderToService(orderFileName);
            });
            return success;
        }

        /// <summary>
        /// Does the check service completed.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <returns></returns>
        private bool CheckService(IOrderingServiceHandler service)
        {
            // Returns true only for a non-null service whose CheckService reply equals "success",
            // ignoring case. For example "SUCCESS" gives true, while "failed" or a null reply
            // gives false, because string.Compare puts null before any string.
            bool result = false;
            if (service != null)
            {
                if (string.Compare(service.CheckService(), "success", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    result = true;
                }
            }
            return result;
        }


        /// <summary>
        /// Called when a plugin action requests a resend of an order.
        /// </summary>
        /// <param name="action">The action.</param>
        private async void DoResendOrder(IDSPluginAction action)
        {
            // Builds a new client for each resend and subscribes Service_UploadProgress, so upload
            // progress is relayed to listeners as separate actions.
            IOrderingServiceHandler os = new OrderingServiceHandler(OrderingServiceConfig.OrderingServiceAddress());
            os.UploadProgress += Service_UploadProgress;
            // A new response is set before any await, so a caller that reads it early sees Success
            // false. Because the method is async void, control goes back to HandleActionOccurred
            // at the first await, and the final outcome reaches listeners through
            // FrameWorkManagerAction.
            action.Response = new DSPluginActionResponse();
            action.Response.SetResponseDataValue("Success", false);

            // check that we can connect to the order ordering service
            if (CheckService(os))
            {
                bool success;
                try
                {
                    // The order file name is read with "as string", so a missing or non-string
                    // value is passed on as null.
                    success = await DoResendOrderAsync(os, action.GetActionDataValue("OrderFileName") as string);
                }
                catch (Exception ex)
                {
                    // Any exception from the resend is logged and counted as a failed send, so it
                    // never escapes this async void method.
                    OBLogger.WriteOBLog("Resend Order", "Resend failed: " + ex.Message);
                    success = false;
                }
             
                action.Response.SetResponseDataValue("Success", success);
                // Set whatever the outcome, because getting this far means the connection check
                // passed.
                action.Response.SetResponseDataValue("OrderingService", "connected");

                if (success)
                {
                    // remove from order send failed
                    Guid orderGuid = (Guid)action.GetActionDataValue("OrderGuid", Guid.Empty);
                    IInformationItem settings = InformationManager.SiteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings");
                    IInformationItem sendFailedSettings = settings.GetItem("OrderSendFailed", "SiteLocalisationSettings", success);
                    // A null result means no failed-send record exists for this order. Deletion is
                    // then skipped, but the settings are still saved.
                    IInformationItem deleteItem = FindOrderSendFailedSubItem(sendFailedSettings, orderGuid);
                    if (deleteItem != null)
                    {
                        // remove item from the collection
                        sendFailedSettings.DeleteItem(deleteItem.Guid, true);
                    }
                    // save the settings collection
                    SaveData(sendFailedSettings, true);   
                }

                DSPluginActionEventArgs e = new DSPluginActionEventArgs(action);
                // Raised on the connected path only, after the response is complete, so listeners
                // see the final Success value.
                FrameWorkManagerAction?.Invoke(this, e);
            }
            else
            {
                // Shown when the connection check fails. No resend is tried, no event is raised,
                // and Success stays false.
                string message = GetTranslation(99406, "Maybe the server is down, or there is a problem with your internet connection. Please try again.");
                string caption = GetTranslation(99405, "Order send failed");

                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                action.Response.SetResponseDataValue("OrderingService", "no connection");
            }
        }

        /// <summary>
        /// Turns each upload progress notification into a new "ResendOrderProgress" action carrying
        /// the byte counters and raises it to FrameWorkManagerAction subscribers. The counters are
        /// copied as they arrive, so a listener can work out progress, for example TotalBytesRead
        /// 512 of Length 2048 is a quarter done.
        /// </summary>
        private void Service_UploadProgress(object sender, FeedbackStreamProgressEventArgs e)
        {
            IDSPluginAction progressAction = new DSPluginAction("ResendOrderProgress");
            progressAction.SetActionDataValue("BytesRead", e.BytesRead);
            progressAction.SetActionDataValue("Length", e.Length);
            progressAction.SetActionDataValue("TotalBytesRead", e.TotalBytesRead);
            DSPluginActionEventArgs evnt = new DSPluginActionEventArgs(progressAction);
            FrameWorkManagerAction?.Invoke(this, evnt);
        }

        /// <summary>
        /// Submits feedback built directly from the action's data, with no dialog. Text fields
        /// missing from the data become empty strings, and a value of the wrong type becomes null
        /// through "as string".
        /// </summary>
        private void DoHandleSendFeedback(IDSPluginAction action, IDSPluginActionResponse response)
        {
            FeedbackDetails.IFeedbackData fd = new FeedbackDetails.FeedbackData();

            fd.UserName = action.GetActionDataValue("name", string.Empty) as string;
            fd.Email = action.GetActionDataValue("email", string.Empty) as string;
            fd.Location = action.GetActionDataValue("countryid", string.Empty) as string;
            fd.UserPhone = action.GetActionDataValue("phone", string.Empty) as string;
            fd.Description = action.GetActionDataValue("problem", string.Empty) as string;
            fd.ClientId = action.GetActionDataValue("clientID", string.Empty) as string;
            byte[] attachment = action.GetActionDataValue("attachment", null) as byte[];
            string filename = action.GetActionDataValue("filename", null) as string;
            long filesize = 0L;
            object sizeObj = action.GetActionDataValue("filesize", null);
            // Only a boxed long is accepted. An int or any other type leaves the size at 0.
            if (sizeObj is long)
            {
                filesize = (long)sizeObj;
            }
            // One attachment is always added, typed as a byte array and labelled "zip", even when
            // no attachment bytes or file name were supplied.
            FeedbackDetails.Attachment a = new FeedbackDetails.Attachment(attachment, typeof(byte[]).FullName, filename, "zip");
            a.FileSize = filesize;

            fd.Attachments.Add(a);

            MELTAZA.ELNOREN.FeedBackClient.FeedbackSubmit fs = new MELTAZA.ELNOREN.FeedBackClient.FeedbackSubmit();

            string feedbackItemId = null;
            
            // The client id should only be set on feedback submitting client.            
            if (!string.IsNullOrEmpty(fd.ClientId))
            {
                feedbackItemId = fs.Submit(fd.ClientId, fd);
            }
            else
            {
                // No client id supplied, so use the configured data station id.
                string dataStationId = System.Configuration.ConfigurationManager.AppSettings["DataStationId"];
                // AppSettings returns null when the "DataStationId" key is absent, and that null
                // is then passed to Submit.
                feedbackItemId = fs.Submit(dataStationId, fd);
            }

            // Success flags are added only when Submit returns a non-empty id. The response Result
            // is never set here, so callers must check for "FeedBackSent".
            if (!string.IsNullOrEmpty(feedbackItemId))
            {
                response.ResponseData.Add("FeedBackSent", true);
                response.ResponseData.Add("FeedBackItemId", feedbackItemId);
            }
        }
        /// <summary>
        /// Prefills contact details from the home company record, then shows the feedback window as
        /// a modal dialog over the main window. Translation requests from the window are answered
        /// by FeedbackServiceWindow_Translation.
        /// </summary>
        private void DoHandleShowFeedbackDialog(IDSPluginAction action, IDSPluginActionResponse response)
        {
            FeedbackDetails.IFeedbackData fd = new FeedbackDetails.FeedbackData();

            // Populate from Database:
            fd.UserName = HomeCompanyDetails("ContactName");
            fd.Location = HomeCompanyDetails("CountryID");
            fd.Email = HomeCompanyDetails("Email");
            fd.UserPhone = HomeCompanyDetails("Phone1");
            
            string dataStationId = System.Configuration.ConfigurationManager.AppSettings["DataStationId"];

            var f = new MELTAZA.ELNOREN.FeedBackClient.FeedbackServiceWindow();

            f.FeedbackClientId = dataStationId;
            f.FeedbackData = fd;
            f.Owner = MainWindow;
            f.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Subscribed before InitializeAdditional so that text the window sets up during
            // initialisation can already be translated.
            f.Translation += FeedbackServiceWindow_Translation;
            f.InitializeAdditional();
            
            var result =  f.ShowDialog();
            // ShowDialog returns a nullable bool, and a null result counts as not sent. Flags are
            // added only when the window closes with true.
            if(result.GetValueOrDefault() == true)
            { 
                response.ResponseData.Add("FeedBackSent", true);
                response.ResponseData.Add("FeedBackItemId", f.FeedbackItemId);
            }
        }

        /// <summary>
        /// Fills in e.Text only when a translation exists. Otherwise the window keeps the text it
        /// already has.
        /// </summary>
        private void FeedbackServiceWindow_Translation(object sender, MELTAZA.ELNOREN.Tools.TranslationEventArgs e)
        {
            bool isTranslated;
            string translation = Translations.GetTranslation(e.TextID, out isTranslated);

            if (isTranslated)
            {
                e.Text = translation;
            }
        }

        /// <summary>
        /// Returns the translated text for the id, or the given default text when no translation
        /// exists.
        /// </summary>
        private string GetTranslation(int translationId, string defaultText)
        {
            bool isTranslated;
            string translation = Translations.GetTranslation(translationId, out isTranslated);
            if (isTranslated)
            {
                return translation;
            }
            else
            {
                return defaultText;
            }
        }

        /// <summary>
        /// Reads a property from the home company record whose GUID is kept in the
        /// "HomeCompanyGUID" user setting. If the company has no value for the property, the first
        /// "Address" item found under it is tried instead. For example, with an empty "Phone1" on
        /// the company, the phone number comes from its first address. The result is null when the
        /// company cannot be found.
        /// </summary>
        private string HomeCompanyDetails(string propertyName)
        {
            string details = null;
            Guid homeCompGuid = (Guid)LoadUserSetting("HomeCompanyGUID", Guid.Empty);
            IInformationItem homeCompObj = InformationManager.GetItem(homeCompGuid);

            if (homeCompObj != null)
            {
                details = homeCompObj.GetValueAsString(propertyName);
                if (string.IsNullOrEmpty(details))
                {
                    var items = homeCompObj.FindMatchingItems(null, "Address");
                    if(items != null && items.Count > 0)
                    {
                        details = items[0].GetValueAsString(propertyName);
                    }
                }
            }			

            return details;
        }
       
        private void DoHandleRequestDoServiceAction(IDSPluginAction action, IDSPluginActionResponse response)
        {
            bool useService = false;

            // UseOBDBService is read through the application dispatcher, at Input priority, so the
            // read happens on the UI thread. Invoke blocks until the value is copied into the
            // local.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
            {
                useService = UseOBDBService;
            }));
            
            // Service actions are allowed only when the service flag is on and the data layer
            // implements IOBDBClient. Otherwise the result is Fail with a detail message.
            if(useService && DataLayer is IOBDBClient)
            { 
                var serviceActionName = action.GetActionDataValue("ServiceActionName") as string;
                var param = action.GetActionDataValue("ServiceActionParameter") as string;

                if (!string.IsNullOrEmpty(serviceActionName))
                {
                    OBLogger.WriteOBLog("Perform Service Action", "Do: " + serviceActionName + " - Parameter: " + param);
                    // The parameter may be null because it is read with "as string". Whatever Do
                    // returns is passed back unchanged under "ServiceResponse".
                    object responseValue = (DataLayer as IOBDBClient).Do(serviceActionName, param);
                    response.SetResponseDataValue("ServiceResponse", responseValue);
                    response.Result = ActionResult.Success;

                    response.ResponseDetail = "Service 'Do' Action carried out.  Check ResponseData[ServiceResponse] for return value";
                }
                else
                {
                    // A missing or empty action name returns InvalidOperation, which tells it
                    // apart from the Fail returned when no service connection is available.
                    response.Result = ActionResult.InvalidOperation;
                    response.ResponseDetail = "No ServiceActionName provided";
                }
            }
            else
            {
                response.Result = ActionResult.Fail;
                response.ResponseDetail = "Not connected via Site Service";
            }
        }
        
        /// <summary>
        /// Does the handle request main window.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void DoHandleRequestMainWindow(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Unlike DoHandleGetMainWindow, this handler sets Fail when no main window exists, so
            // callers get a definite result.
            if (MainWindow != null)
            {
                response.SetResponseDataValue("MainWindow", MainWindow);
                response.Result = ActionResult.Success;
            }
            else
            {
                response.Result = ActionResult.Fail;
            }
        }

        /// <summary>
        /// Does the handle get actual menu item.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void DoHandleGetActualMenuItem(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // A missing or non-string "GlobalMenuName" returns InvalidOperation. A name that is
            // given but not found returns Fail.
            var requestedGlobalMenuName = action.GetActionDataValue("GlobalMenuName") as string;
            if (requestedGlobalMenuName != null)
            {
                MergeTargetMenuItem item = null;
                // Checks the top-level items in order, each one before its own subtree, and stops
                // at the first match. Children that are not MergeTargetMenuItem are skipped along
                // with everything below them.
                foreach (var child in MainMenu.Items)
                {
                    var c = child as MergeTargetMenuItem;
                    if (c != null)
                    {
                        if (c.GlobalMenuName == requestedGlobalMenuName)
                        {
                            item = c;
                        }
                        else
                        {
                            // recursive search
                            item = FindGlobalMenuItem(c, requestedGlobalMenuName);
                        }
                    }
                    // The result is reset for every top-level item, so only a match found under
                    // the current item stops the loop.
                    if (item != null)
                    {
                        break;
                    }
                }

                if (item != null)
                {
                    response.SetResponseDataValue("MenuItem", item);
                    response.Result = ActionResult.Success;
                }
                else
                {
                    response.Result = ActionResult.Fail;
                }
            }
            else
            {
                response.Result = ActionResult.InvalidOperation;
            }
        }

        /// <summary>
        /// Searches the specified UI element for a child with a specific name.
        /// </summary>
        /// <param name="rootMenuItem">The UI element to search.</param>
        /// <param name="requiredGlobalMenuName"> The name of the requested child element.</param>
        /// <returns>A reference to the control if found; null otherwise.</returns>
        private MergeTargetMenuItem FindGlobalMenuItem(MergeTargetMenuItem rootMenuItem, string requiredGlobalMenuName)
        {
            // Depth-first search that checks each child before descending into it, and returns the
            // first match in menu order. A null root or a tree without the name returns null.
            MergeTargetMenuItem requiredMenuItem = null;

            if (rootMenuItem != null)
            {
                foreach (var child in rootMenuItem.Items)
                {
                    var c = child as MergeTargetMenuItem;
                    if (c != null)
                    {
                        if (c.GlobalMenuName == requiredGlobalMenuName)
                        {
                            requiredMenuItem = c;
                            break;
                        }
                        else
                        {
                            // recursive search
                            requiredMenuItem = FindGlobalMenuItem(c, requiredGlobalMenuName);
                            if (requiredMenuItem != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return requiredMenuItem;
        }
		    
        /// <summary>
        /// Handles the request for common translations.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void DoHandleRequestCommonTranslation(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Only the seven English strings listed below are translated. Any other requested text
            // is left out of the response instead of being echoed back.
            var requestedText = action.GetActionDataValue("RequestedText") as IEnumerable<string>;
            if (requestedText != null)
            {
                foreach (var text in requestedText)
                {
                    string translatedText = null;
                    switch (text)
                    {
                        case "Print":
                            translatedText = Translations[1005, "Print"].Text;
                            break;
                        case "Close":
                            translatedText = Translations[99527, "Close"].Text;
                            break;
                        case "Page Setup":
                            translatedText = Translations[99528, "Page Setup"].Text;
                            break;
                        case "Patient Details":
                            translatedText = Translations[23037, "Patient Details"].Text;
                            break;
                        case "Notes":
                            translatedText = Translations[10200, "Notes"].Text;
                            break;
                        case "View Notes":
                            translatedText = Translations[10201, "View Notes"].Text;
                            break;
                        case "Create Note":
                            translatedText = Translations[10202, "Create Note"].Text;
                            break;
                    }

                    if (translatedText != null)
                    {
                        // Each translation is stored under its English source text as the key, for
                        // example "Close" maps to the translated word for Close.
                        response.SetResponseDataValue(text, translatedText);
                    }
                }
            }
            // The result is Success even when nothing was requested or nothing matched, so callers
            // must check for each key.
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Handle the request disable main window
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void DoHandleRequestDisableMainWindow(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // A missing "ShowWaitCursor" value defaults to true. A stored value that is not a bool
            // makes the cast throw.
            var showCursor = (bool)action.GetActionDataValue("ShowWaitCursor", true);
            DisableMainWindow(showCursor);
            response.Result = ActionResult.Success;
        }
        /// <summary>
        /// Handle the request enable main window
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void DoHandleRequestEnableMainWindow(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // A missing "ShowNormalCursor" value defaults to true, matching the disable handler's
            // default.
            var showCursor = (bool)action.GetActionDataValue("ShowNormalCursor", true);
            EnableMainWindow(showCursor);
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Handles the request for the document editor plugins.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void HandleRequestDocumentEditorPlugins(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Hands back the manager's OrderedPlugins collection itself as the response value.
            response.SetResponseDataValue("Plugins", MainDocumentEditorPluginManager.OrderedPlugins);
            response.Result = ActionResult.Success;
        }
        
        /// <summary>
        /// Handle the get db connection settings request
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void DoHandleGetDBConnectionInfo(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // The connection info comes straight from the current data layer, and the result is
            // always Success.
            response.SetResponseDataValue("ServiceDBConnectionInfo", DataLayer.GetDBConnectionInfo());
            response.Result = ActionResult.Success;

        }
        /// <summary>
        /// Handles the request for the data layer
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void DoHandleRequestDataLayer(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.SetResponseDataValue("DataLayer", DataLayer);
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Handles the request main window
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void DoHandleGetMainWindow(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // When no main window exists, the response Result is left unchanged and no value is
            // set.
            if (MainWindow != null)
            {
                response.SetResponseDataValue("MainWindow", MainWindow);
                response.Result = ActionResult.Success;
            }
        }

        /// <summary>
        /// Handles the request to print
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void DoHandleRequestPrint(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // A missing app name becomes an empty string and missing flags become null, and both
            // are passed on as they are. The result is Success whatever the print call does.
            string appName = action.GetActionDataValue("AppName", "") as string;
            IList<string> flags = action.GetActionDataValue("Flags", null) as IList<string>;
            
            PrintFromRequest(appName, flags);

            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Checks the save and close plugins.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void HandleRequestCloseAllPlugins(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // A missing flag defaults to false, which closes every editor plugin other than Home
            // and Device Selection. The scope passed on is always "Group".
            bool closeOnlyPluginsDisallowingMDI = (bool)action.GetActionDataValue("CloseOnlyPluginsDisallowingMDI", false);

            // Check and close all except Device Selection and Home
            if (CheckSaveAndCloseDocumentEditorPlugins(closeOnlyPluginsDisallowingMDI, "Group"))
            {
                response.Result = ActionResult.Success;
            }
            else
            {
                response.Result = ActionResult.Fail;
            }
        }

        /// <summary>
        /// Checks the save and close document editor plugins. Excludes DSHome and DSDeviceSelection from being checked.
        /// </summary>
        /// <param name="scope">Scope: Group or All</param>
        /// <returns>True if the plugins were checked and closed</returns>
        public bool CheckSaveAndCloseDocumentEditorPlugins(bool closeOnlyPluginsDisallowingMDI, string scope)
        {
            // Create a list of plugins to be checked
            IList<IDSPlugin> pluginListToCheck = new List<IDSPlugin>();
            // Need to list all of the plugins that are loaded in this plugin manager
            foreach (var dsPlugin in MainDocumentEditorPluginManager.Plugins)
            {
                // Don't include Home Tab or Device Selection
                if (dsPlugin != HomeDocumentEditorPlugin && dsPlugin != DeviceSelectionPlugin)
                {
                    // this plugin to the list, and then close it
                    if (!closeOnlyPluginsDisallowingMDI || !CheckPluginAllowsMDI(dsPlugin))
                    {
                        // The filter works like this: with the flag false, every plugin reaching
                        // this test is added. With it true, only plugins whose CheckAllowMDI
                        // answer is false are added, so MDI-capable editors stay open.
                        pluginListToCheck.Add(dsPlugin);
                    }
                }
            }
            // Check and close all except Device Selection and Home
            return CheckSaveAndClosePlugins(pluginListToCheck, scope);
        }

        /// <summary>
        /// Asks the plugin whether it allows MDI. The answer defaults to true for a null plugin,
        /// for a response that is not Success, and for a response without "AllowMDI". A plugin that
        /// does not handle "CheckAllowMDI" is therefore treated as allowing MDI.
        /// </summary>
        private bool CheckPluginAllowsMDI(IDSPlugin dsPlugin)
        {
            // check if plugin allows MDI
            bool allowMDI = true;
            if (dsPlugin != null)
            {
                var response = dsPlugin.PerformAction("CheckAllowMDI");

                if (response.Result == ActionResult.Success)
                {
                    // check allow mdi, default to true
                    allowMDI = (bool)response.GetResponseDataValue("AllowMDI", true);
                }
            }
            return allowMDI;
        }

        /// <summary>
        /// Handles the plugin action occurred.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DSPluginActionEventArgs"/> instance containing the event data.</param>
        private void qsw_ActionOccurred(object sender, DSPluginActionEventArgs e)
        {
            // Passes the window's action to the same dispatcher the plugin managers use, so it
            // gets the same handling.
            HandleActionOccurred(e.Action);
        }

        /// <summary>
        /// Handles the plugin manager occurred.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DSPluginActionEventArgs"/> instance containing the event data.</param>
        private void pluginManager_ActionOccurred(object sender, DSPluginActionEventArgs e)
        {
            // Plugin manager actions are dispatched here, and the handler fills in the action's
            // response before the raising plugin reads it.
            HandleActionOccurred(e.Action);
        }

        /// <summary>
        /// Does the handle show options dialog.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="response">The response.</param>
        private void DoHandleShowOptionsDialog(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // A missing or non-string "OptionsID" is passed on as null.
            ShowOptionsDialogEventArgs args = new ShowOptionsDialogEventArgs(action.GetActionDataValue("OptionsID", null) as string);
            OnRequestShowOptionsDialog(args);
            // The result mirrors the Success flag on the event args after
            // OnRequestShowOptionsDialog returns.
            if (args.Success)
            {
                response.Result = ActionResult.Success;
            }
            else
            {
                response.Result = ActionResult.Fail;
            }
        }
    }
}
