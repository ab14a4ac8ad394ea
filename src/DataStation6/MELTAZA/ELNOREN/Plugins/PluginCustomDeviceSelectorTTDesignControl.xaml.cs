/*
 * Maps two checkboxes, socket design and component selection, onto the transtibial device key,
 * display names and parameter list held by the base selector. DefineSelectedDeviceType picks Easy
 * Select or TT Design through CheckIfEasySelectJob and then sets OK from ValidateSelection.
 * InitialiseDefaults ticks both boxes before deriving the device, and the Loaded handler can lock
 * in an Easy Select choice.
 */
using System.Collections.Generic;
using System.Windows;

namespace MELTAZA.ELNOREN.Plugins
{
    public partial class CustomDeviceSelectorTTDesignControl : CustomDeviceSelectorControl
    {
        public CustomDeviceSelectorTTDesignControl()
        {
            InitializeComponent();
        }

        #region Properties

        public bool IncludeEasySelectOption { get; set; }

        public bool IncludeTTDesignOption { get; set; }

        #endregion Properties

        #region Methods
        protected override void DefineSelectedDeviceType()
        {
            // Each call assigns all four properties afresh, so no parameters from an earlier call
            // survive.
            base.DefineSelectedDeviceType();

            if (CheckIfEasySelectJob())
            {
                SelectedDevice = "DS5_EasySelect";
                DeviceTypeDisplayName = "Transtibial";
                DeviceTypeShortDisplayName = "TT";
                // Easy Select always gets exactly ComponentSelection and TT.
                DeviceTypeParameters = new List<string> { "ComponentSelection", "TT" };
            }
            else
            {
                SelectedDevice = "DS5_TTDesign";
                DeviceTypeDisplayName = "TT";
                DeviceTypeShortDisplayName = "TT";
                // The list starts from the limb code and gains each ticked option: with both
                // ticked it is TT, SocketDesign, ComponentSelection.
                DeviceTypeParameters = new List<string> { "TT" };

                if (chkSocketDesign.IsChecked == true)
                {
                    DeviceTypeParameters.Add("SocketDesign");
                }

                if (chkComponentSelection.IsChecked == true)
                {
                    DeviceTypeParameters.Add("ComponentSelection");
                }
            }

            btnOK.IsEnabled = ValidateSelection();
        }

        /// <summary>
        /// Easy Select applies only when it is offered and component selection is ticked without
        /// socket design; a null checkbox counts as unticked.
        /// </summary>
        private bool CheckIfEasySelectJob()
        {
            bool easySelectJob = false;
            if (IncludeEasySelectOption)
            {
                if (chkComponentSelection.IsChecked == true && chkSocketDesign.IsChecked != true)
                {
                    easySelectJob = true;
                }
            }

            return easySelectJob;
        }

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
            // For an Easy Select job ONLY (i.e. no TT Design option), make a default Easy Select selection
            if (this.IncludeEasySelectOption && !this.IncludeTTDesignOption)
            {
                // The options are disabled so the forced ticks stay fixed, and the choice is then
                // reported without waiting for OK.
                this.pnlOptions.IsEnabled = false;
                this.chkComponentSelection.IsChecked = true;
                this.chkSocketDesign.IsChecked = false;
                this.ReportSelectionMade();
            }
        }

        /// <summary>
        /// Valid whenever at least one of the two boxes is ticked; only when neither is ticked does
        /// it return false.
        /// </summary>
        private bool ValidateSelection()
        {
            bool result = false;
            if (chkComponentSelection.IsChecked == true && chkSocketDesign.IsChecked == true)
            {
                result = true;
            }
            else if (chkComponentSelection.IsChecked == true && chkSocketDesign.IsChecked != true)
            {
                result = true;
            }
            else if (chkComponentSelection.IsChecked != true && chkSocketDesign.IsChecked == true)
            {
                result = true;
            }

            return result;
        }

        private void ValidateSelection_Click(object sender, RoutedEventArgs e)
        {
            btnOK.IsEnabled = ValidateSelection();
        }

        /// <summary>
        /// With socket design ticked the job can never be Easy Select, so the defaults give the TT
        /// Design device with both options and OK enabled.
        /// </summary>
        public override void InitialiseDefaults()
        {
            base.InitialiseDefaults();

            chkSocketDesign.IsChecked = true;
            chkComponentSelection.IsChecked = true;
            DefineSelectedDeviceType();
        }
        #endregion Methods
    }
}
