/*
 * Sends a saved order to its production centre by fax printing, by MAPI email, through a save-file
 * dialog, or by uploading it to an ordering service on a background worker, and it also sends
 * reply emails about orders. A caller sets up an instance with InitialiseOrderSending, which
 * stores the information manager and the order, and then calls SendOrder or PrintCopy. SendOrder
 * stamps the send or forward date on the stored order item and picks a route. It reports the
 * outcome through UploadProgressCompleted, either directly or, for a service upload, when the
 * background worker finishes. The email and service routes both serialize the order item into a
 * .bd6 export file named from the order reference. Printing is handed to RequestPrint subscribers
 * through temporary properties on the application state item, and failed uploads are recorded
 * under the site settings by order Guid.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Forms;
using MELTAZA.ELNOREN.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows;
using Application = System.Windows.Application;

namespace OrderingFormEditor
{
    /// <summary>
    /// Sending and printing read InformationManager and InternalOrder, and InitialiseOrderSending
    /// sets both. Set them before calling any instance method, because a null InformationManager
    /// makes those methods throw NullReferenceException.
    /// </summary>
    public class OrderSending
    {

        /// <summary>
        /// Raised by PrintOrder while the order details sit on the ApplicationState item. Handlers
        /// must print synchronously, because those properties are deleted as soon as the handlers
        /// return.
        /// </summary>
        public event EventHandler<EventArgs> RequestPrint;
        /// <summary>
        /// Forwards the worker's upload percentage, which Worker_DoWork computes from bytes read
        /// over stream length. The sender is the BackgroundWorker, not this object.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> UploadProgress;
        /// <summary>
        /// SendOrder raises this directly with Result true or false for the fax, email and
        /// missing-order cases. For a service upload, Worker_RunWorkerCompleted raises it when the
        /// upload ends, and Result holds the boolean from Worker_DoWork.
        /// </summary>
        public event EventHandler<RunWorkerCompletedEventArgs> UploadProgressCompleted;

        /// <summary>
        /// Holds the latest upload worker. StartBackGroundWorker replaces it only when it is not
        /// busy, so at most one upload runs per instance.
        /// </summary>
        private BackgroundWorker bgWorker;

        // this is only used if sending a second (3rd lab) order that is linked to a parent order
        public string OriginalForwardingContactEmail { get; set; }
        public IInformationItem OrderFromDialog { get; set; }
        /// <summary>
        /// Set by InitialiseOrderSending; it is needed to find the stored order, the settings items
        /// and the application state item.
        /// </summary>
        public IInformationManager InformationManager { get; set; }
        /// <summary>
        /// The order being sent. Its Guid finds the stored order item, and its fields supply the
        /// recipients, subject, print details and upload metadata.
        /// </summary>
        IOrder InternalOrder { get; set; }
        /// <summary>
        /// Set to the folder the user picked in the non-MAPI save dialog.
        /// </summary>
        public string LastSavedLocation { get; set; }
        public ITranslationsBindableWrapper Translations { get; set; }
        /// <summary>
        /// Chooses, inside Email, between sending a temporary file through MAPI and saving the file
        /// through a dialog. It does not affect EmailReplySend, which always uses MAPI.
        /// </summary>
        public bool UseMAPI { get; set; }
        /// <summary>
        /// The ordering service is used only when this is true and a service address is configured.
        /// </summary>
        public bool UseOrderingService { get; set; }

        //========================================================================================
        public OrderSending(ITranslationsBindableWrapper translations)
        {
            Translations = translations;
            // By default orders are emailed through MAPI, and the ordering service stays off until
            // a caller sets UseOrderingService.
            UseMAPI = true;
            UseOrderingService = false;
        }

        //========================================================================================
        public static bool CheckIfSendingEmailReply(EmailReplyRequestType replyType, IInformationManager IM)
        {
            // Reads the per-type send flag from the custom order defaults item obtained through
            // EmailReply.GetOrderCustomDefaultRootItem. An absent flag reads as true, and a reply
            // type with no case here, such as Forward, also yields true.
            bool sendEmailReply = true;
            IInformationItemBindableWrapper orderCustomDefaultRootItem = MELTAZA.ELNOREN.Editors.EmailReply.GetOrderCustomDefaultRootItem(IM).GetBindableInformationItemWrapper();

            switch (replyType)
            {
                case EmailReplyRequestType.Imported:

                    sendEmailReply = orderCustomDefaultRootItem.InformationItem.GetValueAsBool("EmailConfirmImportSend", true);

                    break;

                case EmailReplyRequestType.Manufacturing:

                    sendEmailReply = orderCustomDefaultRootItem.InformationItem.GetValueAsBool("EmailConfirmManufacturingSend", true);

                    break;

                case EmailReplyRequestType.Closing:

                    sendEmailReply = orderCustomDefaultRootItem.InformationItem.GetValueAsBool("EmailConfirmClosingSend", true);

                    break;
            }

            return sendEmailReply;
        }

        //========================================================================================
        public static bool EmailReply(EmailReplyObject replyobj, ITranslationsBindableWrapper translations)
        {
            // A temporary instance is made only to reach the translations used for subjects.
            // EmailReplySend needs no information manager or order.
            OrderSending orderSending = new OrderSending(translations);
            return orderSending.EmailReplySend(replyobj);
        }

        //========================================================================================
        public static IOrder GetOrderFromOrderInfoItem(IInformationItem orderInfoItem, string orderName)
        {
            // Returns null for a null info item; otherwise returns a new Order filled from the
            // item's values.
            IOrder newOrder = null;

            if (orderInfoItem != null)
            {
                newOrder = new Order();
                newOrder.GetOrderValuesFromInfoItem(orderInfoItem);
            }

            return newOrder;
        }

        //========================================================================================
        public void EmailReply(EmailReplyRequestType emailType, IOrder currentOrder)
        {
            // Shows the reply window modally, so this call blocks until the user closes it. The
            // window receives this instance's InformationManager, which must already be set.
            EmailReplyWindow emailReply = new EmailReplyWindow();
            {
                emailReply.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                emailReply.Translations = Translations;
            }

            emailReply.InitialiseWindow(emailType, InformationManager, currentOrder);
            emailReply.ShowDialog();
        }

        //========================================================================================
        public IInformationItem GetOrderSettingsInformationItem()
        {
            // Walks from the site root to SiteSettings and then OrderSettings, creating each
            // missing level. The result is null only when there is no site root item.
            IInformationItem orderSettings = null;

            IInformationItem siteRoot = InformationManager.SiteRootItem;
            if (siteRoot != null)
            {
                IInformationItem siteSettings = siteRoot.GetItem("SiteSettings", "SiteLocalisationSettings", false);
                if (siteSettings == null)
                {
                    siteSettings = InformationManager.AddItem(siteRoot, "SiteSettings", "SiteLocalisationSettings");
                }

                orderSettings = siteSettings.GetItem("OrderSettings", "SiteLocalisationSettings", false);
                if (orderSettings == null)
                {
                    orderSettings = InformationManager.AddItem(siteSettings, "OrderSettings", "SiteLocalisationSettings");
                }
            }

            return orderSettings;
        }

        //========================================================================================
        public bool InitialiseOrderSending(IOrder order, IInformationManager informationManager)
        {
            // Only stores the two references and always returns true. Nothing is checked here, so
            // a null order shows up later, when SendOrder or PrintCopy reads its Guid.
            InformationManager = informationManager;
            InternalOrder = order;

            return true;
        }

        //========================================================================================
        public bool PrintCopy()
        {
            // Prints only if the order has been saved, meaning its Guid is found in the
            // information manager. An unsaved order returns false without raising RequestPrint.
            bool result = false;
            if (InformationManager.GetItem(InternalOrder.Guid) != null) // first saved it
            {
                result = PrintOrder(true);
            }

            return result;
        }

        //========================================================================================
        public void SendOrder(bool forwarding = false)
        {
            // Routes are chosen in this order: fax printing when SentByFax is set; otherwise
            // email, where a configured and reachable ordering service is tried first. Every other
            // case falls back to Email. The date is stamped on the item before serializing, so the
            // export file carries it.
            bool result = false;

            // find the order we are going to "send"
            IInformationItem orderToSend = InformationManager.GetItem(InternalOrder.Guid);
            
            // A Guid not found in the information manager means the order was never saved. The
            // caller is told it failed, and no date is written.
            if (orderToSend != null)
            {
                if (forwarding)
                {
                    // A forward writes DateForwarded, so the original DateSent is left as it was.
                    InternalOrder.DateForwarded = DateTime.Now;
                    orderToSend.SetValue("DateForwarded", DateTime.Now);
                }
                else
                {
                    InternalOrder.DateSent = DateTime.Now;
                    orderToSend.SetValue("DateSent", DateTime.Now);
                }

                // if this is a fax, print the order on the fax printer
                if (InternalOrder.SentByFax)
                {
                    // Faxing raises RequestPrint with FaxOrder set, and it succeeds whenever the
                    // ApplicationState item exists.
                    result = FaxOrder(orderToSend);
                }
                else // must be email
                {
                    if (string.IsNullOrEmpty(InternalOrder.EmailAddress))
                    {
                        // Without a recipient address no route is tried, so result stays false and
                        // the stored date is cleared below.
                        MessageBox.Show(GetTranslation(8010, "Production Centre Email address is missing"));
                    }
                    else
                    {
                        // This connectivity check runs even when the ordering service is not used,
                        // so a network message can appear before a plain MAPI email. It returns
                        // null both when the service is reachable and when the failure reason is
                        // not recognised.
                        string serviceError = ServiceAvailable();
                        if (UseOrderingServiceToSend() && string.IsNullOrEmpty(serviceError))
                        {
                            // True here means the upload was handed to the background worker, not
                            // that it arrived. The date stays set, the completion event comes
                            // later from Worker_RunWorkerCompleted, and a later failure is
                            // recorded by SetSentFlag instead. If this returns false, the code
                            // falls through to Email.
                            result = SendViaService(orderToSend);
                            if (result)
                            {
                                return;
                            }
                        }
                        else if (!string.IsNullOrEmpty(serviceError))
                        {
                            // A connectivity problem is shown as information, and the order is
                            // still sent by Email below.
                            string caption = GetTranslation(99405, "Order send failed");
                            MessageBox.Show(serviceError, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        result = Email(orderToSend);
                    }
                }

                if (result)
                {
                    if (UploadProgressCompleted != null)
                    {
                        // Result true, no error and not cancelled. This is the same argument shape
                        // that Worker_RunWorkerCompleted forwards for service uploads.
                        UploadProgressCompleted(this, new RunWorkerCompletedEventArgs(true, null, false));
                    }
                }
                else
                {
                    // The stored date set above is reset on failure; the InternalOrder date
                    // keeps the time set above.
                    orderToSend.SetValue(forwarding ? "DateForwarded" : "DateSent", DateTime.MinValue); // reset it as we didn't send it yet
                    if (UploadProgressCompleted != null)
                    {
                        UploadProgressCompleted(this, new RunWorkerCompletedEventArgs(false, null, false));
                    }
                }
            }
            else
            {
                if (UploadProgressCompleted != null)
                {
                    // A missing order item reports failure with the same arguments as a failed
                    // send.
                    UploadProgressCompleted(this, new RunWorkerCompletedEventArgs(false, null, false));
                }
            }
        }

        //========================================================================================
        protected virtual void OnRequestPrint()
        {
            // With no subscribers nothing is printed, yet PrintOrder still reports success.
            if (RequestPrint != null)
            {
                RequestPrint(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Keeps access-key characters in the returned text.
        /// </summary>
        protected string GetTranslation(int textId, string defaultText) { return GetTranslation(textId, defaultText, false); }
        protected string GetTranslation(int textId, string defaultText, bool stripAccessCharacters)
        {
            // Looks up the text by id, passing defaultText to the wrapper as the fallback. With
            // stripAccessCharacters, every & and _ is removed, so "_Send" becomes "Send". Without
            // a translations wrapper it returns "!" + id + ":" + default, for example "!8005:",
            // which is never empty even when the default is.
            string result;
            if (Translations != null)
            {
                result = Translations[textId, defaultText].Text;
                if (stripAccessCharacters && result != null)
                {
                    result = result.Replace("&", "");
                    result = result.Replace("_", "");
                }
            }
            else
            {
                result = "!" + textId.ToString() + ":" + defaultText;
            }
            return (result);
        }

        //========================================================================================
        private static long FileSize(string fileName)
        {
            // Returns the length in bytes, or 0 for an empty name or a file that does not exist. A
            // 0 therefore cannot tell a missing file from an empty one.
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                FileInfo fileinfo = new FileInfo(fileName);
                return fileinfo.Length;
            }
            return 0;
        }

        //========================================================================================
        private static string MakeValidFileName(string name)
        {
            // Builds a regex character class from every character the platform forbids in file
            // names, escaped for the pattern. Each run of such characters becomes one underscore,
            // so "A/B" and "A//B" both give "A_B". A trailing "+" is replaced together with any
            // forbidden characters just before it.
            string invalidChars = Regex.Escape(new String(Path.GetInvalidFileNameChars()));
            string invalidRegStr = string.Format(@"([{0}]*\+$)|([{0}]+)", invalidChars);
            return Regex.Replace(name, invalidRegStr, "_");
        }

        //========================================================================================
        private string CreateOrderFileName(string reference)
        {
            // Splits the reference on "_" and "-" and keeps it unchanged when any numeric piece
            // parses exactly as yyyyMMdd or ddMMyyyy. Otherwise today's date in yyyyMMdd is
            // appended after an underscore. For "ABC_123", the only numeric piece has three digits
            // and matches neither format, so the name becomes "ABC_123_", today's date, then
            // ".bd6". An empty reference gives "_", the date, then ".bd6".
            char[] delimiterChars = { '_', '-' };
            string[] words = reference.Split(delimiterChars);

            bool foundDateString = false;
            foreach (string word in words)
            {
                double number;
                // Only pieces that parse as numbers are tried as dates. ParseExact with a null
                // provider uses the current culture and throws on a mismatch, and the empty catch
                // below treats that as "not a date".
                if (double.TryParse(word, out number))
                {
                    string[] allowedFormats = { "yyyyMMdd", "ddMMyyyy" };
                    foreach (string allowedFormat in allowedFormats)
                    {
                        try
                        {
                            DateTime dateTime = DateTime.ParseExact(word, allowedFormat, null);
                            // A parse that yields DateTime.MinValue is not counted as a date.
                            if (dateTime != DateTime.MinValue)
                            {
                                foundDateString = true;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // Checked after each format attempt, so the first format that succeeds
                        // ends the search with the reference unchanged.
                        if (foundDateString)
                        {
                            return reference + ".bd6";
                        }
                    }
                }
            }

            return reference + "_" + DateTime.Now.ToString("yyyyMMdd") + ".bd6";
        }

        //========================================================================================
        private bool Email(IInformationItem orderToSend)
        {
            // create the export file name
            string exportFilename = CreateOrderFileName(orderToSend.GetValueAsString("Reference", ""));
            // Uses the same name and folder as OrderFullPathFileName: the cleaned reference-based
            // name in the last save folder, or in the Personal (documents) folder when no folder
            // is stored.
            exportFilename = MakeValidFileName(exportFilename);

            string folderName = GetLastSaveLocation();
            if (string.IsNullOrEmpty(folderName))
            {
                folderName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            string fullPathFileName = Path.Combine(folderName, exportFilename);

            // serialize the order into the export file
            DS6DataExportDS export = new DS6DataExportDS();

            {
                // These flags and the exclusion pairs below match SendViaService, so the MAPI,
                // dialog and service routes produce the same export content.
                export.IncludeOrderData = true;
                export.ExportValidChildrenOfParentItems = true;
            }

            SetParentChildExportExclusionMatrix(export);

            bool result = false;
            if (UseMAPI)
            {
                // In the MAPI route the file is written to the default folder without asking,
                // attached to the mail, and deleted after EmailOrder returns, whatever its result.
                export.Serialize(orderToSend, fullPathFileName, true);

                // email the order file via the Microsoft email client
                result = EmailOrder(InternalOrder, folderName, exportFilename);
                RemoveTempFile(fullPathFileName);
            }
            else
            {
                // Without MAPI, the user picks where to save the file. Cancelling the dialog
                // returns null or false, which makes this method return false and SendOrder clear
                // the stored date.
                Microsoft.Win32.SaveFileDialog optionsDialog = new Microsoft.Win32.SaveFileDialog();
                {
                    optionsDialog.Filter = "Data Station 6 (.bd6)|*.bd6";
                    optionsDialog.FileName = exportFilename;
                    optionsDialog.InitialDirectory = folderName;
                }

                bool? dialogResult = optionsDialog.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    fullPathFileName = optionsDialog.FileName;
                    export.Serialize(orderToSend, fullPathFileName, true);
                    // work around as we cannot launch Desktop from dia DLL as it will clash out the System.drawing and System.windows.forms!!!
                    EmailShowNonMapiSummary(fullPathFileName);
                    // The chosen folder is kept only in this instance property.
                    LastSavedLocation = Path.GetDirectoryName(optionsDialog.FileName);
                    result = true;
                }
            }

            return result;
        }

        //========================================================================================
        private bool EmailOrder(IOrder orderItem, string filePath, string fileName)
        {
            bool success = false;

            // The order's EmailAddress is required, and the method returns false without it. The
            // CC address is added only when present, and the .bd6 file is attached only when a
            // file name is given. The subject is "Order Ref " plus the order reference, and the
            // body is the order note.
            MAPI mapiClient = new MAPI();
            try
            {
                // With an empty contact first name nothing is sent and the method reports
                // failure. A null first name throws and is logged as an error.
                if (orderItem.ContactPersonFirstName.Length > 0)
                {
                    // To Email Address
                    if (!string.IsNullOrEmpty(orderItem.EmailAddress))
                    {
                        mapiClient.AddRecipientTo(orderItem.EmailAddress);
                    }
                    else
                    {
                        return false;
                    }

                    // Cc Email Address
                    if (!string.IsNullOrEmpty(orderItem.CCEmailAddress))
                    {
                        mapiClient.AddRecipientCC(orderItem.CCEmailAddress);
                    }

                    // BD6 file
                    if (!String.IsNullOrEmpty(fileName))
                    {
                        mapiClient.AddAttachment(Path.Combine(filePath, fileName));
                    }

                    mapiClient.SendMailPopup("Order Ref " + orderItem.Reference, orderItem.OrderNote);
                    // Success means SendMailPopup returned without throwing. Any exception is
                    // logged as an error and the method returns false.
                    success = true;
                }
            }
            catch (Exception exception)
            {
                OBLogger.WriteOBLog("Error Launching MAPI Client", ("Exception: " + exception), MessageLevel.ERROR);
            }
            mapiClient = null;

            return success;
        }

        //========================================================================================
        private bool EmailReplySend(EmailReplyObject replyObj)
        {
            // Sends a reply through MAPI without attachments. A missing To address returns false,
            // and any exception is swallowed and reported as false.
            bool status = false;
            MAPI mapiClient = new MAPI();
            try
            {
                // To Email Address
                if (!String.IsNullOrEmpty(replyObj.EmailAddress))
                {
                    mapiClient.AddRecipientTo(replyObj.EmailAddress);
                }
                else
                {
                    return false;
                }

                string subjectForEmail = string.Empty;

                // Imported, Manufacturing and Closing subjects come from translations 8001, 8003
                // and 8005 with an empty default. Forward builds "Order Ref " plus the order ID
                // directly.
                switch (replyObj.Type)
                {
                    case EmailReplyRequestType.Imported:
                        subjectForEmail = GetTranslation(8001, "");
                        break;
                    case EmailReplyRequestType.Manufacturing:
                        subjectForEmail = GetTranslation(8003, "");
                        break;
                    case EmailReplyRequestType.Closing:
                        subjectForEmail = GetTranslation(8005, "");
                        break;
                    case EmailReplyRequestType.Forward:
                        subjectForEmail = "Order Ref " + replyObj.OrderID;
                        break;
                }

                // if the order subject is empty default to "Order Ref: <order reference>"
                if (string.IsNullOrEmpty(subjectForEmail))
                {
                    // Also covers a translation that resolves to empty. With no translations
                    // wrapper, the lookup returns text such as "!8001:", which is not empty, so
                    // this default is not used in that case.
                    subjectForEmail = string.Concat("Order Ref ", replyObj.OrderID);
                }

                // parse for "%reference%"
                subjectForEmail = subjectForEmail.Replace("%reference%", replyObj.OrderID);

                mapiClient.SendMailPopup(subjectForEmail, replyObj.Note);
                status = true;
            }
            catch
            {
                status = false;
            }
            if (mapiClient != null)
            {
                mapiClient = null;
            }
            return status;
        }

        //========================================================================================
        private void EmailShowNonMapiSummary(string exportFilename)
        {
            // The summary window is modal, so Email continues only after the user closes it.
            NonMAPISummaryWindow nonMapiSummary = new NonMAPISummaryWindow() { Order = InternalOrder, Filename = exportFilename, Translations = Translations };
            nonMapiSummary.ShowDialog();
        }

        //========================================================================================
        private bool FaxOrder(IInformationItem orderToSend)
        {
            // Faxing prints an original rather than a copy, with the FaxOrder flag set for the
            // RequestPrint handlers.
            return PrintOrder(false, isFax:true);
        }

        //========================================================================================
        private string GetLastSaveLocation()
        {
            // Reads LastSavePath from the order settings item, creating the settings items if they
            // are missing. The result stays empty when there is no site root.
            string lastDirectoryUsed = string.Empty;
            IInformationItem settings = null;

            settings = GetOrderSettingsInformationItem();

            if (settings != null)
            {
                lastDirectoryUsed = settings.GetValueAsString("LastSavePath");
            }

            return lastDirectoryUsed;
        }

        //========================================================================================
        private IInformationItem GetOrderCustomDefaultRootItem()
        {
            // On first use, creates CustomOrderDefaults under OrderSettings with these defaults:
            // empty contact, note and confirmation texts, a null address, CompleteDelivery and
            // copy printing off, and all three confirmation-send flags on. Returns null only when
            // the order settings item cannot be obtained.
            IInformationItem customOderDefaultItem = null;
            IInformationItem orderSettings = GetOrderSettingsInformationItem();

            if (orderSettings != null)
            {
                customOderDefaultItem = orderSettings.GetItem("CustomOrderDefaults", "SiteLocalisationSettings", false);
                if (customOderDefaultItem == null)
                {
                    customOderDefaultItem = InformationManager.AddItem(orderSettings, "CustomOrderDefaults", "SiteLocalisationSettings");
                    customOderDefaultItem.SetValue("DefaultContact", "");
                    customOderDefaultItem.SetValue("DefaultAddress", null);
                    customOderDefaultItem.SetValue("CompleteDelivery", false);
                    customOderDefaultItem.SetValue("OrderNote", "");
                    customOderDefaultItem.SetValue("PrintOrderCopy", false);
                    customOderDefaultItem.SetValue("EmailConfirmImport", "");
                    customOderDefaultItem.SetValue("EmailConfirmManufacture", "");
                    customOderDefaultItem.SetValue("EmailConfirmClosing", "");
                    customOderDefaultItem.SetValue("EmailConfirmImportSend", true);
                    customOderDefaultItem.SetValue("EmailConfirmManufacturingSend", true);
                    customOderDefaultItem.SetValue("EmailConfirmClosingSend", true);
                }
            }

            return customOderDefaultItem;
        }

        //========================================================================================
        private string OrderFullPathFileName(IInformationItem orderToSend)
        {
            // create the export file name
            string exportFilename = CreateOrderFileName(orderToSend.GetValueAsString("Reference", ""));
            // Builds the same path as Email: the reference-based name with a date suffix and .bd6,
            // forbidden characters replaced, placed in the last save folder or the Personal
            // folder.
            exportFilename = MakeValidFileName(exportFilename);

            string folderName = GetLastSaveLocation();
            if (string.IsNullOrEmpty(folderName))
            {
                folderName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            return Path.Combine(folderName, exportFilename);
        }

        //========================================================================================
        private bool PrintOrder(bool isCopyOfOrder, bool isFax = false)
        {
            bool result = false;
            // Passes the order to RequestPrint handlers through temporary properties on the
            // ApplicationState item. PrintingOrder and PrintingCopyOfOrder are always opposites,
            // and FaxOrder marks the fax route. Without that item, no event is raised and the
            // method returns false.
            IInformationItem appState = InformationManager.GetItemByPath("ApplicationState:ApplicationState", false);
            if (appState != null)
            {
                appState.SetValue("FaxOrder", isFax);
                appState.SetValue("PrintingOrder", !isCopyOfOrder);
                appState.SetValue("PrintingCopyOfOrder", isCopyOfOrder);
                // The contact name is the first and last names joined by a space. ShippingAddress
                // must not be null here, because ToString is called on it.
                appState.SetValue("Order_ContactName", InternalOrder.ContactPersonFirstName + " " + InternalOrder.ContactPersonLastName);
                appState.SetValue("Order_ShippingAddress", InternalOrder.ShippingAddress.ToString());
                appState.SetValue("Order_Reference", InternalOrder.Reference);
                appState.SetValue("Order_ShippingDate", InternalOrder.ShippingDate);
                appState.SetValue("Order_CreationDate", InternalOrder.OrderCreationDate);
                appState.SetValue("Order_Note", InternalOrder.OrderNote);

                try
                {
                    // The finally block removes every property even if a handler throws. The
                    // exception then propagates, and the method does not return true.
                    OnRequestPrint();
                    // True means the event was raised without throwing, not that anything was
                    // printed.
                    result = true;
                }
                finally
                {
                    appState.DeleteProperty("FaxOrder");
                    appState.DeleteProperty("PrintingOrder");
                    appState.DeleteProperty("PrintingCopyOfOrder");
                    appState.DeleteProperty("Order_ContactName");
                    appState.DeleteProperty("Order_ShippingAddress");
                    appState.DeleteProperty("Order_Reference");
                    appState.DeleteProperty("Order_ShippingDate");
                    appState.DeleteProperty("Order_CreationDate");
                    appState.DeleteProperty("Order_Note");
                }
            }

            return result;
        }

        //========================================================================================
        private bool SendOrderToService(string fullPathFileName)
        {
            // An empty configured service address returns false without starting anything.
            // Otherwise the method returns true as soon as the worker path is entered, before the
            // upload runs.
            bool queued = false;
            string serviceAddress = OrderingServiceClient.OrderingServiceConfig.OrderingServiceAddress();
            if (!String.IsNullOrEmpty(serviceAddress))
            {
                queued = true;
                StartBackGroundWorker(fullPathFileName, serviceAddress);
            }
            return queued;
        }

        //========================================================================================
        private bool UseOrderingServiceToSend()
        {
            // Needs both the UseOrderingService switch and a non-empty configured service address.
            bool useService = false;
            if (UseOrderingService && !string.IsNullOrEmpty(OrderingServiceClient.OrderingServiceConfig.OrderingServiceAddress()))
            {
                useService = true;
            }
            return useService;
        }

        //========================================================================================
        private string ServiceAvailable()
        {
            string result = null;
            // Clears the shared ServiceCheck.ServiceStatusMessage first, so text left by an
            // earlier check cannot choose the message. Only "no internet" and "no network" produce
            // a message; any other failure returns null.
            ServiceCheck.ServiceStatusMessage = string.Empty;
            if (!ServiceCheck.ServiceAvailable())
            {
                switch (ServiceCheck.ServiceStatusMessage)
                {
                    case "no internet":
                        result = GetTranslation(99408, "No internet connection available. Please check your internet connection and your proxy settings.");
                        break;
                    case "no network":
                        result = GetTranslation(99409, "No network connection available.");
                        break;
                }
            }
            return result;
        }

        //========================================================================================
        private bool SendViaService(IInformationItem orderToSend)
        {
            // Rechecks the service setting, writes the export file to the same default path the
            // MAPI route uses, and then queues it. False means nothing was queued.
            if (UseOrderingServiceToSend())
            {
                // create the export file name
                string fullPathFileName = OrderFullPathFileName(orderToSend);

                // serialize the order into the export file
                DS6DataExportDS export = new DS6DataExportDS();
                {
                    export.IncludeOrderData = true;
                    export.ExportValidChildrenOfParentItems = true;
                }
                SetParentChildExportExclusionMatrix(export);

                // The file written here is read into memory and deleted by NewOrderContent before
                // the worker starts.
                export.Serialize(orderToSend, fullPathFileName, true);

                // Send the order file via the ordering service
                return SendOrderToService(fullPathFileName);
            }

            return false;
        }

        //========================================================================================
        private void RemoveTempFile(string fullPathFileName)
        {
            // remove temp file if everything was ok
            try
            {
                // A failed delete is logged as a warning and not rethrown, so it never changes the
                // send result.
                if (!string.IsNullOrEmpty(fullPathFileName) && File.Exists(fullPathFileName))
                {
                    File.Delete(fullPathFileName);
                }
            }
            catch (Exception exception)
            {
                OBLogger.WriteOBLog("Error deleting file", ("Error deleting " + Path.GetDirectoryName(fullPathFileName) + " after emailing - " + exception.Message), MessageLevel.WARNING);
            }
        }

        //========================================================================================
        private void SetParentChildExportExclusionMatrix(DS6DataExportDS export)
        {
            // Registers five parent-child pairs on the exporter, along the chain Companies,
            // Company, Patient, Device, Job, Order. Both export routes call this before Serialize.
            export.AddParentChildExclusion("Companies", "Company");
            export.AddParentChildExclusion("Company", "Patient");
            export.AddParentChildExclusion("Patient", "Device");
            export.AddParentChildExclusion("Device", "Job");
            export.AddParentChildExclusion("Job", "Order");
        }

        //========================================================================================
        private void StartBackGroundWorker(string fullPathFileName, string serviceAddress)
        {
            // A request made while the previous upload is still running is ignored. A new worker
            // is built each time with progress reporting on. Its ProgressChanged and
            // RunWorkerCompleted events run on the starting thread when that thread has a
            // synchronization context, such as the WPF UI thread.
            if (bgWorker != null && bgWorker.IsBusy)
            {
                return;
            }
            bgWorker = new BackgroundWorker();
            bgWorker.WorkerReportsProgress = true;
            bgWorker.DoWork += new DoWorkEventHandler(Worker_DoWork);
            bgWorker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
            // The file is read into memory and deleted here, on the calling thread, before the
            // worker starts.
            var orderContent = NewOrderContent(InternalOrder, fullPathFileName);
            // The list order (content, path, address) must match the indexes Worker_DoWork reads.
            var argument = new List<object> { orderContent, fullPathFileName, serviceAddress };
            bgWorker.RunWorkerAsync(argument);
        }

        //========================================================================================
        private OrderingServiceClient.OrderContent NewOrderContent(IOrder orderItem, string fullPathFileName)
        {
            // Copies the upload metadata from the order and takes the file bytes, which are null
            // if the file is missing or unreadable. ClientApp is a fixed identifier.
            var orderContent = new OrderingServiceClient.OrderContent
            {
                FileName = Path.GetFileName(fullPathFileName),
                Bd6Data = ReadFile(fullPathFileName),
                ClientApp = "00000000-0000-0000-0000-000000000000",
                CcEmailAddress = orderItem.CCEmailAddress,
                EmailAddress = orderItem.EmailAddress,
                ContactPersonEmail = orderItem.ContactPersonEmail,
                Reference = orderItem.Reference,
                OrderNote = orderItem.OrderNote,
                OrderGuid = orderItem.Guid,
                ShippingAddress = orderItem.ShippingAddress,
                ShippingDate = orderItem.ShippingDate
            };
            // The temporary file is deleted once its bytes are held in memory.
            RemoveTempFile(fullPathFileName);
            return orderContent;
        }

        //========================================================================================
        private byte[] ReadFile(string fileName)
        {
            // Returns null for an empty name, a missing file or a read error. A read error is only
            // written to the console.
            byte[] fileBytes = null;
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                try
                {
                    fileBytes = File.ReadAllBytes(fileName);
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
            return fileBytes;
        }

        //========================================================================================
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread and uploads only after CheckService succeeds. Either
            // way, HandleSendResult records the outcome and e.Result carries the boolean to
            // Worker_RunWorkerCompleted. An exception thrown here reaches the completion handler
            // as e.Error.
            var arg = e.Argument as List<object>;
            if (arg == null) return;
            var orderContent = arg[0] as OrderingServiceClient.OrderContent;
            var fullPathFileName = arg[1] as string;
            var serviceAddress = arg[2] as string;
            var service = new OrderingServiceClient.OrderingServiceHandler(serviceAddress);
            service.UploadProgress += delegate(Object s, RalleRex.FeedbackStreamProgressEventArgs a)
            {
                if (a == null) return;
                var bgSender = sender as BackgroundWorker;
                // Progress is bytes read over stream length, scaled to a percentage. For example,
                // 500 of 2000 bytes gives (100 / 2000) * 500 = 25, reported as the integer 25.
                double progressPercentage = (100d/a.Length)*a.TotalBytesRead;
                if (bgSender == null) return;
                bgSender.ReportProgress((int)progressPercentage);
            };
            if (CheckService(service))
            {
                var result = service.SendOrderToServiceViaStream(orderContent, fullPathFileName);
                HandleSendResult(service, orderContent, result);
                e.Result = result;
            }
            else
            {
                HandleSendResult(service, orderContent, false);
                e.Result = false;
            }
        }

        //========================================================================================
        private bool CheckService(OrderingServiceClient.IOrderingServiceHandler service)
        {
            bool result = false;
            // Passes only when the handler's health check returns "success" in any letter case; a
            // null handler fails.
            if (service != null && String.Compare(service.CheckService(), "success", StringComparison.OrdinalIgnoreCase) == 0)
            {
                result = true;
            }
            return result;
        }

        //========================================================================================
        private void HandleSendResult(OrderingServiceClient.IOrderingServiceHandler service, OrderingServiceClient.OrderContent order, bool result)
        {
            // On failure the service handler stores the order content as a file, and on success it
            // removes that stored file. Then the failed-order record for InternalOrder's Guid is
            // updated, still on the worker thread.
            if (!result)
            {
                service.StoreOrderAsFile(order);
            }
            else
            {
                service.RemoveOrderFile(order);
            }

            SetSentFlag(result, InternalOrder.Guid);
        }

        //========================================================================================
        private void SetSentFlag(bool success, Guid orderGuid)
        {
            // The OrderSendFailed item under SiteSettings holds failed-order records, matched by
            // their OrderGuid value.
            IInformationItem orderSendFailedRootItem = InformationManager.SiteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings", false).GetItem("OrderSendFailed", "SiteLocalisationSettings", false);
            IInformationItem failedOrderItem = FindOrderSendFailedSubItem(orderSendFailedRootItem, orderGuid);
            if (!success)
            {
                // A repeated failure reuses the existing record; otherwise a new item with a fresh
                // Guid is created.
                if (failedOrderItem == null)
                {
                    failedOrderItem = InformationManager.CreateNewItem(Guid.NewGuid(), "Order", "SiteLocalisationSettings");
                }
                failedOrderItem.SetValue("SentToOrderingService", false);
                failedOrderItem.SetValue("OrderGuid", orderGuid);
                InformationManager.AddItem(orderSendFailedRootItem, failedOrderItem);
            }
            else if (failedOrderItem != null)
            {
                // A later successful upload deletes the record, and a success with no record does
                // nothing.
                orderSendFailedRootItem.DeleteItem(failedOrderItem.Guid, false);
            }
        }

        //========================================================================================
        private IInformationItem FindOrderSendFailedSubItem(IInformationItem orderSendFailedRootItem, Guid orderGuid)
        {
            // Scans every sub item, and items without OrderGuid read as Guid.Empty. If several
            // records share the Guid, the last one in enumeration order is returned; null means
            // none matched.
            IInformationItem failedOrder = null;
            foreach (var item in orderSendFailedRootItem.SubItems)
            {
                IInformationItem itemUnderQuestion = item.Value;
                Guid foundOrderGuid = itemUnderQuestion.GetValueAsGuid("OrderGuid", Guid.Empty);
                if (foundOrderGuid == orderGuid)
                {
                    failedOrder = itemUnderQuestion;
                }
            }
            return failedOrder;
        }

        //========================================================================================
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Forwards progress unchanged, with the BackgroundWorker still as sender.
            if (UploadProgress != null) UploadProgress(sender, e);
        }

        //========================================================================================
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Re-raises the worker's completion with this object as sender. e.Result holds the
            // upload's boolean, and reading it throws when e.Error is set.
            if (UploadProgressCompleted != null) UploadProgressCompleted(this, e);
        }
    }
}
