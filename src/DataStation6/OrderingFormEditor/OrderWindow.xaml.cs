/*
 * Edits one order in a WPF window: Initialise copies the order into the fields and creates the
 * OrderSending that does the sending, ReadFields copies the fields back, and sending first saves
 * the order as an information item under its job through the RequestSaveItems handler. The send
 * button stays disabled while OrderSending works and is enabled again when it reports completion,
 * which also closes the dialog on a true result. FrameworkManager, UseMAPI, UseOrderingService and
 * SummaryMode must be set before Initialise, which reads them once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;

namespace OrderingFormEditor
{
    /// <summary>
    /// The order of a job: the user checks the production centre, contact, delivery address, date
    /// and note, then sends it. Sending saves the order item under its job (RequestSaveItems) and
    /// hands it to OrderSending; the dialog closes with true once the order went out.
    /// </summary>
    public partial class OrderWindow : Window
    {
        private readonly IOrder order;
        private OrderSending orderSending;

        public event EventHandler<RequestSaveItemsEventArgs> RequestSaveItems;

        public DSFrameworkManager FrameworkManager { get; set; }
        public bool UseMAPI { get; set; }
        public bool UseOrderingService { get; set; }
        /// <summary>Shows an order already sent: nothing can be sent from the window.</summary>
        public bool SummaryMode { get; set; }

        public OrderWindow(IOrder order)
        {
            this.order = order;
            InitializeComponent();
        }

        private IInformationManager InformationManager
        {
            // Without a FrameworkManager the process-wide information manager instance is used
            // instead.
            get { return FrameworkManager != null ? FrameworkManager.InformationManager : MELTAZA.ELNOREN.Data.InformationManager.GetInstance(); }
        }

        public void Initialise()
        {
            txtReference.Text = order.Reference;
            txtEmailAddress.Text = order.EmailAddress;
            txtCCEmailAddress.Text = order.CCEmailAddress;
            txtContactFirstName.Text = order.ContactPersonFirstName;
            txtContactLastName.Text = order.ContactPersonLastName;
            txtContactEmail.Text = order.ContactPersonEmail;
            txtOrderNote.Text = order.OrderNote;
            // DateTime.MinValue shows as an empty picker, and ReadFields maps an empty picker back
            // to MinValue.
            dpShippingDate.SelectedDate = order.ShippingDate == DateTime.MinValue ? (DateTime?)null : order.ShippingDate;
            lstParts.ItemsSource = order.GetPartsList();
            ShowAddress();
            btnSend.Visibility = SummaryMode ? Visibility.Collapsed : Visibility.Visible;
            btnAddress.IsEnabled = !SummaryMode;

            // btnSend_Click uses orderSending, which exists only once Initialise has run.
            orderSending = new OrderSending(FrameworkManager != null ? FrameworkManager.Translations : null)
            {
                UseMAPI = UseMAPI,
                UseOrderingService = UseOrderingService
            };
            orderSending.UploadProgressCompleted += OrderSending_UploadProgressCompleted;
            orderSending.InitialiseOrderSending(order, InformationManager);
        }

        /// <summary>The order with the values the user entered.</summary>
        public IOrder GetOrder()
        {
            // In summary mode the fields are not read back, so the order comes back as it was
            // passed in.
            if (!SummaryMode)
            {
                ReadFields();
            }
            return order;
        }

        private void ReadFields()
        {
            order.Reference = txtReference.Text;
            order.EmailAddress = txtEmailAddress.Text;
            order.CCEmailAddress = txtCCEmailAddress.Text;
            order.ContactPersonFirstName = txtContactFirstName.Text;
            order.ContactPersonLastName = txtContactLastName.Text;
            order.ContactPersonEmail = txtContactEmail.Text;
            order.OrderNote = txtOrderNote.Text;
            order.ShippingDate = dpShippingDate.SelectedDate ?? DateTime.MinValue;
        }

        private void ShowAddress()
        {
            txtShippingAddress.Text = order.ShippingAddress != null ? order.ShippingAddress.ToString() : string.Empty;
        }

        /// <summary>
        /// Writes the order into its item, adding the item under the order's job when it is new,
        /// and asks for it to be saved.
        /// </summary>
        private bool SaveOrder()
        {
            IInformationItem orderItem = InformationManager.GetItem(order.Guid);
            if (orderItem == null)
            {
                // A new order item is created only when its job item exists; otherwise nothing is
                // saved and false is returned.
                IInformationItem jobItem = InformationManager.GetItem(order.JobGUID);
                if (jobItem == null)
                {
                    return false;
                }
                orderItem = InformationManager.CreateNewItem(order.Guid, order.Reference, "Order");
                InformationManager.AddItem(jobItem, orderItem);
            }
            // Runs for new and existing items alike, so the item always carries the current order
            // values before saving.
            order.SetOrderValuesIntoInfoItem(orderItem, InformationManager);

            RequestSaveItemsEventArgs args = new RequestSaveItemsEventArgs(new List<IInformationItem> { orderItem }, true, false);
            if (RequestSaveItems != null)
            {
                RequestSaveItems(this, args);
            }
            // The handler reports through Successful; that flag alone decides whether sending goes
            // on.
            return args.Successful;
        }

        private void btnAddress_Click(object sender, RoutedEventArgs e)
        {
            // A temporary address item carries the current values into the address window; a
            // missing address starts from an empty OrderAddress.
            OrderAddress current = order.ShippingAddress ?? new OrderAddress();
            IInformationItem addressItem = InformationManager.CreateNewItem("OrderShippingAddress", "Address");
            addressItem.SetValue("AddressLine1", current.AddressLine1);
            addressItem.SetValue("AddressLine2", current.AddressLine2);
            addressItem.SetValue("City", current.City);
            addressItem.SetValue("StateCounty", current.StateCounty);
            addressItem.SetValue("Country", current.Country);
            addressItem.SetValue("PostcodeZIP", current.PostcodeZIP);

            OrderingAddressWindow addressWindow = new OrderingAddressWindow(InformationManager, addressItem, this) { Owner = this };
            if (addressWindow.ShowDialog() == true)
            {
                // The contact name is copied from the previous address, so the address returned by
                // the window does not replace it; a cancelled window leaves the order untouched.
                addressWindow.FormAddress.ContactName = current.ContactName;
                order.ShippingAddress = addressWindow.FormAddress;
                ShowAddress();
            }
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // Fields are read before saving so the stored item holds what the user entered; if
            // saving fails, the error is logged and the send button stays enabled.
            ReadFields();
            if (!SaveOrder())
            {
                OBLogger.WriteOBLog("Send order", "The order " + order.Reference + " could not be saved", OBLoggerSeverity.Error);
                return;
            }
            // Disabled until OrderSending_UploadProgressCompleted enables it again, so a second
            // click cannot start a second send meanwhile.
            btnSend.IsEnabled = false;
            orderSending.SendOrder();
        }

        private void OrderSending_UploadProgressCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // BeginInvoke runs the update on the window's dispatcher thread, whichever thread
            // raises the completion event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                btnSend.IsEnabled = true;
                // Only an error-free result that is the boolean true closes the dialog; IsVisible
                // keeps it from setting DialogResult on a window that is already closed.
                if (e.Error == null && e.Result is bool && (bool)e.Result && IsVisible)
                {
                    DialogResult = true;
                }
            }));
        }
    }
}
