/*
 * Shows the order files left in the failed-order folder and lets the user resend or discard each
 * one. ReadPendingOrdersFiles scans the folder for *.order files on a background task and reads
 * each file's OrderGuid and Reference from its XML. It lists only orders whose matching sub-item
 * under the site's OrderSendFailed settings item has SentToOrderingService set to false, and the
 * result replaces OrderItems. A send raises SendOrder, and the handler reports the outcome through
 * the event args; a successful send deletes the file and the settings sub-item. The list is
 * rebuilt when the window initializes, when Success is called and after a cancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using RalleRex;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    /// <summary>
    /// Interaction logic for OrderSendingWindow.xaml
    /// </summary>
    public partial class OrderSendingWindow : Window
    {
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(OrderSendingWindow));
        public static readonly DependencyProperty OrderItemsProperty =
            DependencyProperty.Register("OrderItems", typeof(List<FailedOrder>), typeof(OrderSendingWindow));
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof(double), typeof(OrderSendingWindow), new PropertyMetadata((double)0));
        public static readonly DependencyProperty TranslationsProperty =
            DependencyProperty.Register("Translations", typeof(ITranslationsBindableWrapper), typeof(OrderSendingWindow));

        /// <summary>
        /// Subscribers perform the actual send and report the outcome through
        /// IOrderSendingEventArgs.Success, which OnSendOrder reads once the handlers return.
        /// </summary>
        public event EventHandler<IOrderSendingEventArgs> SendOrder;

        public OrderSendingWindow()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public List<FailedOrder> OrderItems
        {
            get { return (List<FailedOrder>)GetValue(OrderItemsProperty); }
            set { SetValue(OrderItemsProperty, value); }
        }


        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public ITranslationsBindableWrapper Translations
        {
            get { return (ITranslationsBindableWrapper)GetValue(TranslationsProperty); }
            set { SetValue(TranslationsProperty, value); }
        }

        /// <summary>
        /// Display progress.
        /// </summary>
        public void ShowProgress(double bytesRead,double length,double totalBytesRead)
        {
            // Converts the byte counts to a percentage; for example, a totalBytesRead of 512 and a
            // length of 2048 give 512 * (100.0 / 2048) = 25.
            double pc = totalBytesRead * (100.0 / length);
            // BeginInvoke queues the update on the UI thread without blocking the caller, so this
            // method can be called from the thread doing the upload.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Progress = pc;
            }));
        }

        public void Success(bool success)
        {
            // The argument is not used; the list is always rebuilt from the folder and settings.
            ReadPendingOrdersFiles();
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void ButtonSendAll_OnClick(object sender, RoutedEventArgs e)
        {
            // Sends the listed orders in display order and stops at the first failure, so later
            // orders are not attempted.
            if (ListBoxOrders.Items.Count > 0)
            {
                foreach (object content in ListBoxOrders.Items)
                {
                    bool success = SendSingleOrder(content as FailedOrder);
                    if (!success)
                    {
                        return;
                    }
                }
            }
        }

        private void DeleteFile(string fileName)
        {
            // A missing or empty name is ignored, and a failed delete is only logged, so callers
            // continue either way.
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception ex)
                {
                    OBLogger.WriteOBLog("Delete order file", ex.Message);
                }
            }
        }

        /// <summary>
        /// Find the item for a particular order
        /// Returns null if not found.
        /// </summary>
        private IInformationItem FindOrderSendFailedSubItem(IInformationItem orderSendFailedRootItem, Guid orderGuid)
        {
            IInformationItem orderSendFailedItem = null;
            // Scans every sub-item and does not stop early, so if two entries share a GUID the
            // last one wins; null means no match.
            foreach (var keyValuePair in orderSendFailedRootItem.SubItems)
            {
                IInformationItem infoItem = keyValuePair.Value as IInformationItem;
                if (infoItem.GetValueAsGuid("OrderGuid", Guid.Empty) == orderGuid)
                {
                    orderSendFailedItem = infoItem;
                }
            }
            return orderSendFailedItem;
        }

        public void Layout(string layout)
        {
            // Any value other than "normal", including "shutdown", leaves the buttons as the XAML
            // defines them.
            switch (layout)
            {
                case "normal":
                    ButtonClose.Visibility = Visibility.Collapsed;
                    TextBlockCancel.Text = Translations[99398, "close"].Text;
                    break;
                case "shutdown":
                    break;
            }
        }

        private bool OnSendOrder(Guid orderGuid, string fileName)
        {
            IOrderSendingEventArgs args = new OrderSendingEventArgs(orderGuid, fileName);
            // The handlers run synchronously, so args.Success already holds their result when it
            // is read below.
            SendOrder?.Invoke(this, args);
            
            bool success = args.Success;
            if (args.Success)
            {
                // Removing both the file and the settings entry keeps the order from reappearing
                // on the next rescan.
                DeleteFile(fileName);
                RemoveOrderSendingFailedItem(orderGuid);
            }
            return success;
        }

        private void OrderSendingWindow_OnInitialized(object sender, EventArgs e)
        {
            ReadPendingOrdersFiles();
        }

        private string FileCreationDate(string file)
        {
            string creationDate = string.Empty;
            if (File.Exists(file))
            {
                FileInfo fileInfo = new FileInfo(file);
                // The creation time is formatted as a short date in the current culture; a missing
                // file yields an empty string.
                creationDate = fileInfo.CreationTime.ToShortDateString();
            }

            return creationDate;
        }

        private XmlDocument ReadOrderFile(string file)
        {
            XmlDocument doc = null;
            try
            {
                // The document is created before Load, so a load failure returns an empty
                // XmlDocument rather than null. Its DocumentElement is then null, and the Retrieve
                // methods fall back to Guid.Empty and an empty string.
                doc = new XmlDocument();
                doc.Load(file);
            }
            catch (Exception ex)
            {
                OBLogger.WriteOBLog("Reading from order file", ex.Message);
            }
            return doc;
        }

        private async void ReadPendingOrdersFiles()
        {
            List<FailedOrder> itemList = new List<FailedOrder>();

            // The settings items are looked up before the background task starts, and the task
            // then reads the OrderSendFailed root it captured.
            IInformationItem localisationSettings = InformationManager.GetInstance().SiteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings", false);
            IInformationItem orderSendFailedRootItem = localisationSettings.GetItem("OrderSendFailed", "SiteLocalisationSettings", false);
            await Task.Run(() =>
            {
                // A missing folder leaves the list empty, which still clears OrderItems.
                if (Directory.Exists(RalleRexUtils.FailedOrderFolder))
                {
                    foreach (string file in Directory.GetFiles(RalleRexUtils.FailedOrderFolder, "*.order", SearchOption.TopDirectoryOnly))
                    {
                        XmlDocument doc = ReadOrderFile(file);
                        Guid orderGuid = RetrieveOrderGuidFromFile(doc);
                        if (orderGuid != Guid.Empty)
                        {
                            IInformationItem orderSendFailedItem = FindOrderSendFailedSubItem(orderSendFailedRootItem, orderGuid);

                            // Only an explicit false lists the order. When no sub-item exists,
                            // null compared with false is false; a missing value defaults to true;
                            // both cases skip the file.
                            if (orderSendFailedItem?.GetValueAsBool("SentToOrderingService", true) == false)
                            {                                
                                FailedOrder item = new FailedOrder()
                                {
                                    FileName = file,
                                    Reference = RetrieveReferenceFromFile(doc),
                                    OrderGuid = orderGuid,
                                    Date = FileCreationDate(file)
                                };

                                itemList.Add(item);
                            }
                        }
                    }
                }
            });
            // After the await, execution resumes on the UI thread, which the dependency property
            // setter requires.
            OrderItems = itemList;
        }

        /// <summary>
        /// Read GUID from XML file and return as Guid object
        /// </summary>
        private Guid RetrieveOrderGuidFromFile(XmlDocument doc)
        {
            try
            {
                // The absolute path matches only when the root element is OrderContent; otherwise
                // the node is null and Guid.Empty is returned.
                XmlNode node = doc.DocumentElement?.SelectSingleNode("/OrderContent/OrderGuid");
                if (node != null && Guid.TryParse(node.InnerXml, out Guid result))
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                OBLogger.WriteOBLog("Reading from order file", ex.Message);
            }

            return Guid.Empty;
        }

        private string RetrieveReferenceFromFile(XmlDocument doc)
        {
            try
            {
                XmlNode node = doc.DocumentElement?.SelectSingleNode("/OrderContent/Reference");
                if (node != null)
                {
                    // InnerXml returns the raw markup, so escaped characters such as &amp; stay
                    // escaped in the displayed reference.
                    return node.InnerXml;
                }
            }
            catch (Exception ex)
            {
                OBLogger.WriteOBLog("Reading from order file", ex.Message);
            }

            return string.Empty;
        }

        private void SendOrder_OnClick(object sender, RoutedEventArgs e)
        {
            // Each row's button carries its FailedOrder as its DataContext.
            Button btton = sender as Button;
            SendSingleOrder(btton?.DataContext as FailedOrder);
        }

        private bool SendSingleOrder(FailedOrder item)
        {
            bool success = false;
            // The bar is reset before every attempt, even when no item is passed.
            UploadProgressBar.Value = 0;
            if (item != null)
            {
                success = OnSendOrder(item.OrderGuid, item.FileName);
            }

            return success;
        }

        private void CancelOrder(FailedOrder item)
        {
            if (item != null)
            {
                // Text number 20020 is used when a translation exists; otherwise the English
                // fallback is used. Its %item% placeholder is then replaced with the order
                // reference.
                string translated = GetTranslation(20020, "Are you sure you wish to delete %item%?");
                if (MessageBox.Show(this, translated.Replace("%item%", item.Reference), string.Empty, 
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The settings entry and file are removed before the rescan so that the
                    // cancelled order drops out of the rebuilt list.
                    RemoveOrderSendingFailedItem(item.OrderGuid);
                    DeleteFile(item.FileName);
                    ReadPendingOrdersFiles();
                }
            }
        }

        private string GetTranslation(int id, string txt)
        {
            bool sorsFile;
            // sorsFile reports whether a translation was found; without one, the caller's text is
            // returned.
            string translated = Translations.GetTranslation(id, out sorsFile);
            if (sorsFile)
            {
                return translated;
            }
            else
            {
                return txt;
            }
        }

        private void RemoveOrderSendingFailedItem(Guid orderGuid)
        {
            IInformationItem localisationSettings = InformationManager.GetInstance().SiteRootItem.GetItem("SiteSettings", "SiteLocalisationSettings", false);
            IInformationItem infoItemOrdersendFailed = localisationSettings.GetItem("OrderSendFailed", "SiteLocalisationSettings", false);

            // If no sub-item matches the GUID, nothing is changed.
            IInformationItem orderSendFailedItem = FindOrderSendFailedSubItem(infoItemOrdersendFailed, orderGuid);
            if (orderSendFailedItem != null)
            {
                // The flag is set on the sub-item before it is deleted from the OrderSendFailed
                // root.
                orderSendFailedItem.SetValue("SentToOrderingService", false);
                infoItemOrdersendFailed.DeleteItem(orderSendFailedItem.Guid, false);
            }
        }
        private void ButtonCancelOrder_OnClick(object sender, RoutedEventArgs e)
        {
            Button btton = sender as Button;
            CancelOrder(btton?.DataContext as FailedOrder);
        }
    }
}
