/*
 * Lets the user choose transfemoral design services with checkboxes, and turns the ticks into the
 * device key, display names and parameter list that the base selector holds.
 * DefineSelectedDeviceType picks the Easy Select or TF Design device through CheckIfEasySelectJob,
 * then sets the OK button from ValidateSelection. InitialiseDefaults ticks two boxes before
 * deriving the device. The Loaded handler can lock in an Easy Select choice and report it at once.
 */
using System.Collections.Generic;
using System.Windows;

namespace MELTAZA.ELNOREN.Plugins
{
    public partial class CustomDeviceSelectorTFDesignControl : CustomDeviceSelectorControl
    {
        /// <summary>
        /// Backing field for IsProductionMode, whose setter also drives the visibility of the fax
        /// checkbox.
        /// </summary>
        private bool isProductionMode;

        public CustomDeviceSelectorTFDesignControl()
        {
            InitializeComponent();
        }

        #region Properties

        public bool IncludeEasySelectOption { get; set; }

        public bool IncludeTFDesignOption { get; set; }

        public bool IsProductionMode
        {
            get
            {
                return this.isProductionMode;
            }

            set
            {
                this.isProductionMode = value;

                // Only production mode shows the create-from-fax checkbox, and Collapsed takes it
                // out of the layout instead of leaving a gap.
                if (this.isProductionMode)
                {
                    this.chkCreateFromFax.Visibility = Visibility.Visible;
                }
                else
                {
                    this.chkCreateFromFax.Visibility = Visibility.Collapsed;
                }
            }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Rebuilds all four device properties after the base has run, and assigns a new list, so
        /// calling it again replaces the parameters instead of appending to them.
        /// </summary>
        protected override void DefineSelectedDeviceType()
        {
            base.DefineSelectedDeviceType();

            if (CheckIfEasySelectJob())
            {
                SelectedDevice = "DS5_EasySelect";
                DeviceTypeDisplayName = "Transfemoral";
                DeviceTypeShortDisplayName = "TF";
                // An Easy Select job always carries exactly these two parameters, and the fax tick
                // is not copied even when checked.
                DeviceTypeParameters = new List<string> { "ComponentSelection", "TF" };
            }
            else
            {
                SelectedDevice = "DS5_TFDesign";
                DeviceTypeDisplayName = "TF";
                DeviceTypeShortDisplayName = "TF";
                // The list starts with the limb code and gains one entry per ticked option, in a
                // fixed order: socket design plus cosmesis gives TF, SocketDesign, CustomCosmesis.
                DeviceTypeParameters = new List<string> { "TF" };

                if (chkSocketDesign.IsChecked == true)
                {
                   DeviceTypeParameters.Add("SocketDesign");
                }

                if (chkComponentSelection.IsChecked == true)
                {
                    DeviceTypeParameters.Add("ComponentSelection");
                }

                if (chkCustomCosmesis.IsChecked == true)
                {
                    DeviceTypeParameters.Add("CustomCosmesis");
                }

                if (chkCreateFromFax.IsChecked == true)
                {
                    DeviceTypeParameters.Add("CreateFromFax");
                }
            }

            btnOK.IsEnabled = ValidateSelection();
        }

        /// <summary>
        /// True only when Easy Select is offered and component selection is the only one of the
        /// three services ticked; the fax box is ignored, and a null checkbox counts as unticked.
        /// </summary>
        private bool CheckIfEasySelectJob()
        {
            bool easySelectJob = false;
            if (this.IncludeEasySelectOption)
            {
                if (chkComponentSelection.IsChecked == true && chkSocketDesign.IsChecked != true && chkCustomCosmesis.IsChecked != true)
                {
                    easySelectJob = true;
                }
            }

            return easySelectJob;
        }

        #endregion

        #region Events
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ReportSelectionMade();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ReportSelectionCancelled();
        }

        private void CustomDeviceSelectorControl_Loaded(object sender, RoutedEventArgs e)
        {
            // For an Easy Select job ONLY (i.e. no TF Design option), make a default Easy Select selection
            if (this.IncludeEasySelectOption && !this.IncludeTFDesignOption)
            {
                // The panel is disabled so the forced ticks cannot be changed, and the choice is
                // then reported without waiting for OK.
                this.pnlOptions.IsEnabled = false;
                this.chkComponentSelection.IsChecked = true;
                this.chkCustomCosmesis.IsChecked = false;
                this.chkSocketDesign.IsChecked = false;
                this.ReportSelectionMade();
            }
        }


        private void ValidateSelection_Click(object sender, RoutedEventArgs e)
        {
            btnOK.IsEnabled = ValidateSelection();
        }

        #endregion Events

        /// <summary>
        /// Accepts six of the eight combinations of socket design, component selection and
        /// cosmesis, rejecting none ticked and cosmesis alone, so in effect socket design or
        /// component selection must be ticked; fax plays no part.
        /// </summary>
        private bool ValidateSelection()
        {
            bool result = false;
            if (chkSocketDesign.IsChecked == true && chkComponentSelection.IsChecked == true && chkCustomCosmesis.IsChecked == true)
            {
                result = true;
            }
            else if (chkSocketDesign.IsChecked != true && chkComponentSelection.IsChecked == true && chkCustomCosmesis.IsChecked != true)
            {
                result = true;
            }
            else if (chkSocketDesign.IsChecked == true && chkComponentSelection.IsChecked == true && chkCustomCosmesis.IsChecked != true)
            {
                result = true;
            }
            else if (chkSocketDesign.IsChecked == true && chkComponentSelection.IsChecked != true && chkCustomCosmesis.IsChecked == true)
            {
                result = true;
            }
            else if (chkSocketDesign.IsChecked == true && chkComponentSelection.IsChecked != true && chkCustomCosmesis.IsChecked != true)
            {
                result = true;
            }
            else if (chkSocketDesign.IsChecked != true && chkComponentSelection.IsChecked == true && chkCustomCosmesis.IsChecked == true)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Because socket design is ticked, the defaults always give the TF Design device with TF,
        /// SocketDesign and ComponentSelection, plus any other box already ticked, and OK enabled.
        /// </summary>
        public override void InitialiseDefaults()
        {
            base.InitialiseDefaults();

            chkSocketDesign.IsChecked = true;
            chkComponentSelection.IsChecked = true;
            DefineSelectedDeviceType();
        }
    }
}
