using System;
using System.Windows;
using System.Windows.Controls;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Interaction logic for NewAddress.xaml
    /// </summary>
    public partial class NewAddress : DocumentEditor
    {
        /// <summary>
        /// Registered with no default metadata, so the value is null until a record is bound.
        /// </summary>
        public static readonly DependencyProperty BindableItem_AddressProperty =
          DependencyProperty.Register("BindableItem_Address", typeof(IInformationItemBindableWrapper), typeof(NewAddress));

        public IInformationItemBindableWrapper BindableItem_Address
        {
            get
            {
                return (IInformationItemBindableWrapper)this.GetValue(BindableItem_AddressProperty);
            }
            set
            {
                this.SetValue(BindableItem_AddressProperty, value);
            }
        }

        /// <summary>
        /// Not Databound (Only use bindable version of IInformationitem to databind)
        /// </summary>
        public IInformationItem AddressInfoItem { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public NewAddress()
        {
            this.InitializeComponent();
        }

        public NewAddress(IInformationItem address)
        {
            // The record is stored before InitializeComponent so it is already in place when
            // binding setup later reads it.
            this.AddressInfoItem = address;
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds a new OrderAddress from the current text; empty boxes give empty strings, not
        /// null, so nothing is validated here.
        /// </summary>
        public OrderAddress GetInfoAsOrderAddress()
        {
            OrderAddress custom = new OrderAddress();
            custom.AddressLine1 = txtLine1.Text;
            custom.AddressLine2 = txtLine2.Text;
            custom.City = txtCity.Text;
            custom.StateCounty = txtStateCounty.Text;
            custom.Country = txtCountry.Text;
            custom.PostcodeZIP = txtPostcodeZip.Text;
            return custom;
        }
        /// <summary>
        /// Fill Filled IInformationItem with data in this dialog
        /// </summary>
        public IInformationItem GetInfoAsInfoItem(IInformationItem customAddrToFill)
        {
            customAddrToFill.SetValue("AddressLine1", txtLine1.Text);
            customAddrToFill.SetValue("AddressLine2", txtLine2.Text);
            customAddrToFill.SetValue("City", txtCity.Text);
            customAddrToFill.SetValue("StateCounty", txtStateCounty.Text);
            customAddrToFill.SetValue("Country", txtCountry.Text);
            customAddrToFill.SetValue("PostcodeZIP", txtPostcodeZip.Text);
            return customAddrToFill;
        }

        /// <summary>
        /// Called by DocumentEditor when it wants the document to initialise any IInformationType object it's interested in
        /// being notified of (i.e. those it dynamically registers - OnNewInformationTypeAvailable is then called when one of those types becomes
        /// available).
        /// </summary>
        protected override bool InitialiseInformationItemTypes()
        {
            // The base setup runs first and its result is passed back unchanged; registering the
            // address type here does not alter whether initialisation reports success.
            bool avail = base.InitialiseInformationItemTypes();

            // Add IInformationTypes that we want to dynamically load when we start
            this.InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("90BDC49E-6F8D-46A1-A875-FFEAA52FBF01"), "Address");
            return avail;
        }

        /// <summary>
        /// Adds nothing beyond the base behaviour.
        /// </summary>
        protected override bool InitialiseAdditional()
        {
            return base.InitialiseAdditional();
        }

        /// <summary>
        /// Sets up any default Information items
        /// </summary>
        protected override bool InitialiseInformationItemBindings()
        {
            // When no record was supplied (parameterless constructor), the bindable wrapper stays
            // unset and the fields start empty.
            bool retval = base.InitialiseInformationItemBindings();
            if (AddressInfoItem != null)
            {
                this.BindableItem_Address = this.AddressInfoItem.GetBindableInformationItemWrapper();
            }
            return retval;
        }
    }
}
