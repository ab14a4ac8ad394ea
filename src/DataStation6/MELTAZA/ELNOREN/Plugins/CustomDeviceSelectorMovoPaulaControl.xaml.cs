/*
 * Lets the user pick socket design and component options for one amputation level, and turns those
 * choices into the device type that the base CustomDeviceSelectorControl reports. When the control
 * loads, the AmputationLevel string decides which Show* flags are raised and whether socket design
 * starts checked. DefineSelectedDeviceType turns the check boxes and radio buttons into an ordered
 * DeviceTypeParameters list. ValidateSelection decides whether btnOK is enabled, and the OK and
 * Cancel handlers hand off to the base class's report methods.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Interaction logic for CustomDeviceSelectorMovoPaulaControl.xaml
    /// </summary>
    public partial class CustomDeviceSelectorMovoPaulaControl : CustomDeviceSelectorControl
    {
        /// <summary>
        /// These properties are registered with no metadata, so each one defaults to false. A flag
        /// becomes true only if the Loaded handler sets it for the current AmputationLevel.
        /// </summary>
        public static readonly DependencyProperty ShowBPExoProperty = DependencyProperty.Register("ShowBPExo", typeof(bool), typeof(CustomDeviceSelectorMovoPaulaControl));
        public static readonly DependencyProperty ShowBPEndoProperty = DependencyProperty.Register("ShowBPEndo", typeof(bool), typeof(CustomDeviceSelectorMovoPaulaControl));
        public static readonly DependencyProperty ShowCosmeticExoProperty = DependencyProperty.Register("ShowCosmeticExo", typeof(bool), typeof(CustomDeviceSelectorMovoPaulaControl));
        public static readonly DependencyProperty ShowCosmeticEndoProperty = DependencyProperty.Register("ShowCosmeticEndo", typeof(bool), typeof(CustomDeviceSelectorMovoPaulaControl));
        public static readonly DependencyProperty ShowSocketOptionProperty = DependencyProperty.Register("ShowSocketOption", typeof(bool), typeof(CustomDeviceSelectorMovoPaulaControl));

        /// <summary>
        /// This is a plain property with no change notification, so it must be set before the
        /// control loads and before DefineSelectedDeviceType runs. A level that matches none of the
        /// switch cases leaves every Show flag false.
        /// </summary>
        public string AmputationLevel { get; set; }
     
        public bool ShowBPExo
        {
            get
            {
                return (bool)GetValue(ShowBPExoProperty);
            }
            set
            {
                SetValue(ShowBPExoProperty, value);
            }
        }
        public bool ShowBPEndo
        {
            get
            {
                return (bool)GetValue(ShowBPEndoProperty);
            }
            set
            {
                SetValue(ShowBPEndoProperty, value);
            }
        }
        public bool ShowCosmeticExo
        {
            get
            {
                return (bool)GetValue(ShowCosmeticExoProperty);
            }
            set
            {
                SetValue(ShowCosmeticExoProperty, value);
            }
        }
        public bool ShowCosmeticEndo
        {
            get
            {
                return (bool)GetValue(ShowCosmeticEndoProperty);
            }
            set
            {
                SetValue(ShowCosmeticEndoProperty, value);
            }
        }
        public bool ShowSocketOption
        {
            get
            {
                return (bool)GetValue(ShowSocketOptionProperty);
            }
            set
            {
                SetValue(ShowSocketOptionProperty, value);
            }
        }

        public CustomDeviceSelectorMovoPaulaControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base defaults are applied first, then a radio option is selected if none is.
        /// </summary>
        public override void InitialiseDefaults()
        {
            base.InitialiseDefaults();

            SetDefaultComponentSelectionOption();
        }

        /// <summary>
        /// The list order is fixed: level, then SocketDesign, then ComponentSelection, then each
        /// checked radio. For example, "TR" with socket design checked and rbBPEndo chosen gives
        /// ["TR", "SocketDesign", "ComponentSelection", "BPEndo"].
        /// </summary>
        protected override void DefineSelectedDeviceType()
        {
            base.DefineSelectedDeviceType();

            SelectedDevice = "DS5_MovoPaula";
            DeviceTypeDisplayName = AmputationLevel;
            DeviceTypeShortDisplayName = AmputationLevel;

            DeviceTypeParameters = new List<string>();
            DeviceTypeParameters.Add(AmputationLevel);
            // IsChecked is bool?, so comparing with true treats a null (indeterminate) state as
            // unchecked.
            if (chkSocketDesign.IsChecked == true)
            {
                DeviceTypeParameters.Add("SocketDesign");
            }

            // Radio choices are read only while component selection is checked; otherwise they are
            // ignored.
            if (chkComponentSelection.IsChecked == true)
            {
                DeviceTypeParameters.Add("ComponentSelection");

                if (rbBPExo.IsChecked == true)
                {
                    DeviceTypeParameters.Add("BPExo");
                }
                if (rbBPEndo.IsChecked == true)
                {
                    DeviceTypeParameters.Add("BPEndo");
                }
                if (rbCosmeticExo.IsChecked == true)
                {
                    DeviceTypeParameters.Add("CosmeticExo");
                }
                if (rbCosmeticEndo.IsChecked == true)
                {
                    DeviceTypeParameters.Add("CosmeticEndo");
                }
            }

            // The OK button state is refreshed each time the device type is rebuilt.
            btnOK.IsEnabled = ValidateSelection();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ReportSelectionMade();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ReportSelectionCancelled();
        }


  
        private void chkComponentSelection_Checked(object sender, RoutedEventArgs e)
        {
            SetDefaultComponentSelectionOption();
        }

        /// <summary>
        /// The IsInitialized guard stops this from touching the radio buttons before initialization
        /// has finished.
        /// </summary>
        private void SetDefaultComponentSelectionOption()
        {
            if (this.IsInitialized)
            {
                // The test compares with false, so a radio whose IsChecked is null does not count
                // as empty and blocks the default. Unlike the component-selection Checked path,
                // this check does not look at chkComponentSelection, so a call from
                // InitialiseDefaults can select rbBPExo while component selection is off.
                if (rbBPExo.IsChecked == false && rbBPEndo.IsChecked == false && rbCosmeticExo.IsChecked == false && rbCosmeticEndo.IsChecked == false)
                {
                    rbBPExo.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Clearing every radio means the next time component selection is checked,
        /// SetDefaultComponentSelectionOption finds none selected and picks rbBPExo again.
        /// </summary>
        private void chkComponentSelection_Unchecked(object sender, RoutedEventArgs e)
        {
            rbBPExo.IsChecked = false;
            rbBPEndo.IsChecked = false;
            rbCosmeticExo.IsChecked = false;
            rbCosmeticEndo.IsChecked = false;
        }

        /// <summary>
        /// Only "TR" shows the socket option and BPEndo. "ED" and "WD" get just BPExo and
        /// CosmeticExo.
        /// </summary>
        private void CustomDeviceSelectorControl_Loaded(object sender, RoutedEventArgs e)
        {
            switch (AmputationLevel)
            {
                case "SD":
                case "TH":
                    ShowBPExo = true;
                    ShowCosmeticExo = true;
                    ShowCosmeticEndo = true;
                    break;

                // This amputation level doesn't support a cosmetic endo option
                case "ED":
                    ShowBPExo = true;
                    ShowCosmeticExo = true;
                    break;

                case "TR":
                    ShowSocketOption = true;
                    ShowBPExo = true;
                    ShowBPEndo = true;
                    ShowCosmeticExo = true;
                    ShowCosmeticEndo = true;
                    // Pre-checking socket design for "TR" makes ValidateSelection pass straight
                    // away.
                    chkSocketDesign.IsChecked = true;
                    break;

                // This amputation level doesn't support a cosmetic endo option
                case "WD":
                    ShowBPExo = true;
                    ShowCosmeticExo = true;
                    break;
            }
        }

        private void ValidateSelection_Click(object sender, RoutedEventArgs e)
        {
            btnOK.IsEnabled = ValidateSelection();
        }

        /// <summary>
        /// The result is true when socket design or component selection is checked. A null
        /// IsChecked counts as unchecked.
        /// </summary>
        private bool ValidateSelection()
        {
            bool isValid = false;

            // Only say that the current selection is valid if there is useful information
            // provided i.e. socket design specified or something selected under the component selection
            if ( chkSocketDesign.IsChecked == true ||
                chkComponentSelection.IsChecked == true)
            {
                isValid = true;
            }

            return isValid;
        }
    }
}
