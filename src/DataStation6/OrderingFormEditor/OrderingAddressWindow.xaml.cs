/*
 * Shows a modal dialog where a user enters or edits an order address through the embedded
 * NewAddressCtrl control. The full constructor gives the control its data context, information
 * manager and existing address item, copies that item's fields into the control's text boxes, then
 * calls Initialise. On OK, the control's input is read back as an OrderAddress, the required
 * fields are checked, and only then is the information item refreshed and the dialog closed with a
 * true result. Cancel closes it with false.
 */
using OBC = MELTAZA.ELNOREN;
using OBCData = MELTAZA.ELNOREN.Data;
using System.Windows;


namespace OrderingFormEditor
{
    public partial class OrderingAddressWindow : Window
    {
        /// <summary>
        /// Registered as a dependency property so XAML bindings can read the address the dialog
        /// produced.
        /// </summary>
        public static readonly DependencyProperty FormAddressProperty = DependencyProperty.Register("FormAddress",
       typeof(OBCData.OrderAddress), typeof(OrderingAddressWindow));

        public OBCData.OrderAddress FormAddress
        {
            get { return (OBCData.OrderAddress)GetValue(FormAddressProperty); }
            set { SetValue(FormAddressProperty, value); }
        }

        public static readonly DependencyProperty TranslationsProperty = DependencyProperty.Register("Translations",
            typeof(OBCData.ITranslationsBindableWrapper), typeof(OrderingAddressWindow));

        public OBCData.ITranslationsBindableWrapper Translations
        {
            get { return (OBCData.ITranslationsBindableWrapper)GetValue(TranslationsProperty); }
            set { SetValue(TranslationsProperty, value); }
        }
        /// <summary>
        /// Passes straight through to the embedded control, so this window keeps no separate copy
        /// of the item.
        /// </summary>
        public OBCData.IInformationItem AddressInfoItem
        {
            get { return NewAddressCtrl.AddressInfoItem; }
            set { NewAddressCtrl.AddressInfoItem = value; }
        }
        /// <summary>
        /// This constructor leaves the control's manager and item unset, so OK shows the error
        /// message until an item is assigned through AddressInfoItem.
        /// </summary>
        public OrderingAddressWindow()
        {
            InitializeComponent();
        }

        public OrderingAddressWindow(OBCData.IInformationManager infoManager, OBCData.IInformationItem addressInfoItem, FrameworkElement dataContext)
        {
            // Set before InitializeComponent so bindings created while the XAML loads already see
            // this context.
            this.DataContext = dataContext;
            InitializeComponent();
            NewAddressCtrl.DataContext = dataContext;
            NewAddressCtrl.InformationManager = infoManager;
            NewAddressCtrl.AddressInfoItem = addressInfoItem;

            // The text boxes are filled before Initialise runs on the control.
            this.PopulateForm(addressInfoItem);
            NewAddressCtrl.Initialise();
        }

        private void PopulateForm(OBCData.IInformationItem addrInfo)
        {
            // With a null item the text boxes keep whatever the control starts with.
            if (addrInfo != null)
            {
                NewAddressCtrl.txtLine1.Text = addrInfo.GetValueAsString("AddressLine1", string.Empty);
                NewAddressCtrl.txtLine2.Text = addrInfo.GetValueAsString("AddressLine2", string.Empty);
                NewAddressCtrl.txtCity.Text = addrInfo.GetValueAsString("City", string.Empty);
                NewAddressCtrl.txtStateCounty.Text = addrInfo.GetValueAsString("StateCounty", string.Empty);
                NewAddressCtrl.txtCountry.Text = addrInfo.GetValueAsString("Country", string.Empty);
                NewAddressCtrl.txtPostcodeZip.Text = addrInfo.GetValueAsString("PostcodeZIP", string.Empty);                
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (NewAddressCtrl.AddressInfoItem == null)
            {
                MessageBox.Show("Please enter Valid address information");
                return;
            }
            this.FormAddress = new OBCData.OrderAddress();

            // bind orderaddress
            this.FormAddress = NewAddressCtrl.GetInfoAsOrderAddress();
            // The check runs before the record is written, so a failed check leaves the record
            // as it was while the dialog stays open. Line two and state/county may be empty.
            if(string.IsNullOrEmpty(this.FormAddress.AddressLine1) || 
                string.IsNullOrEmpty(this.FormAddress.City) || 
                string.IsNullOrEmpty(this.FormAddress.PostcodeZIP) ||
                string.IsNullOrEmpty(this.FormAddress.Country))
            {
                MessageBox.Show("Please enter Valid address information");
                return;
            }
            // bind address info
            this.AddressInfoItem = NewAddressCtrl.GetInfoAsInfoItem(this.AddressInfoItem);
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return this value.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
