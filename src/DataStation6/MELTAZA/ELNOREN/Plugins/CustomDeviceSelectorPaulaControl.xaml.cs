/*
 * Provides the same amputation-level selector as the Movo variant, with an extra Myo radio option
 * and a "Myo training only" check box. The AmputationLevel string, read in the Loaded handler,
 * raises the Show* flags and may pre-check socket design. The socket-design and rbMyo checked and
 * unchecked handlers keep chkMyoTrainingOnly usable only while rbMyo is selected and socket design
 * is off. DefineSelectedDeviceType turns the current state into an ordered DeviceTypeParameters
 * list, in which "MyoTrainingOnly" replaces all component selection entries. ValidateSelection
 * then decides whether btnOK is enabled.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// Interaction logic for CustomDeviceSelectorPaulaControl.xaml
    /// </summary>
    public partial class CustomDeviceSelectorPaulaControl : CustomDeviceSelectorControl
    {
        /// <summary>
        /// These properties are registered with no metadata, so each flag starts false. Only the
        /// Loaded handler raises them, based on AmputationLevel.
        /// </summary>
        public static readonly DependencyProperty ShowBPExoProperty = DependencyProperty.Register("ShowBPExo", typeof(bool), typeof(CustomDeviceSelectorPaulaControl));
        public static readonly DependencyProperty ShowBPEndoProperty = DependencyProperty.Register("ShowBPEndo", typeof(bool), typeof(CustomDeviceSelectorPaulaControl));
        public static readonly DependencyProperty ShowCosmeticExoProperty = DependencyProperty.Register("ShowCosmeticExo", typeof(bool), typeof(CustomDeviceSelectorPaulaControl));
        public static readonly DependencyProperty ShowCosmeticEndoProperty = DependencyProperty.Register("ShowCosmeticEndo", typeof(bool), typeof(CustomDeviceSelectorPaulaControl));
        public static readonly DependencyProperty ShowSocketOptionProperty = DependencyProperty.Register("ShowSocketOption", typeof(bool), typeof(CustomDeviceSelectorPaulaControl));
        public static readonly DependencyProperty ShowMyoProperty = DependencyProperty.Register("ShowMyo", typeof(bool), typeof(CustomDeviceSelectorPaulaControl));

        /// <summary>
        /// This is a plain property with no change notification. It must be set before the control
        /// loads, because the Loaded handler and DefineSelectedDeviceType read it. An unmatched or
        /// null level leaves every Show flag false and adds that value as the first parameter.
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
        public bool ShowMyo
        {
            get
            {
                return (bool)GetValue(ShowMyoProperty);
            }
            set
            {
                SetValue(ShowMyoProperty, value);
            }
        }

        public CustomDeviceSelectorPaulaControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the base defaults, then selects rbMyo if component selection is on and no radio is
        /// chosen.
        /// </summary>
        public override void InitialiseDefaults()
        {
            base.InitialiseDefaults();

            SetDefaultComponentSelectionOption();
        }

        /// <summary>
        /// Builds the parameter list in the fixed order level, then SocketDesign, then either
        /// MyoTrainingOnly or the component entries. For example, "WD" with socket design off and
        /// Myo training only checked gives ["WD", "MyoTrainingOnly"].
        /// </summary>
        protected override void DefineSelectedDeviceType()
        {
            base.DefineSelectedDeviceType();

            SelectedDevice = "DS5_Paula";
            DeviceTypeDisplayName = AmputationLevel;
            DeviceTypeShortDisplayName = AmputationLevel;

            DeviceTypeParameters = new List<string>();
            DeviceTypeParameters.Add(AmputationLevel);
            // IsChecked is bool?, and comparing with true treats null as unchecked.
            if (chkSocketDesign.IsChecked == true)
            {
                DeviceTypeParameters.Add("SocketDesign");
            }

            // When Myo training only is checked, the component check box and radios are skipped
            // even if they are set.
            if (chkMyoTrainingOnly.IsChecked == true)
            {
                DeviceTypeParameters.Add("MyoTrainingOnly");
            }
            else
            {
                if (chkComponentSelection.IsChecked == true)
                {
                    DeviceTypeParameters.Add("ComponentSelection");

                    if (rbMyo.IsChecked == true)
                    {
                        DeviceTypeParameters.Add("Myo");
                    }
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
            }

            // OK enablement is recomputed every time the parameters are rebuilt.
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
        /// Nothing happens until the control is initialized and component selection is checked.
        /// Only then is rbMyo used as the default radio.
        /// </summary>
        private void SetDefaultComponentSelectionOption()
        {
            if (this.IsInitialized)
            {
                if (chkComponentSelection.IsChecked == true)
                {
                    // Because the test compares with false, a radio whose IsChecked is null
                    // prevents the default from being applied.
                    if (rbMyo.IsChecked == false && rbBPEndo.IsChecked == false && rbBPExo.IsChecked == false && rbCosmeticEndo.IsChecked == false && rbCosmeticExo.IsChecked == false)
                    {
                        rbMyo.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Every radio is cleared, including rbMyo. Unchecking rbMyo fires rbMyo_Unchecked, which
        /// disables and clears Myo training only.
        /// </summary>
        private void chkComponentSelection_Unchecked(object sender, RoutedEventArgs e)
        {
            rbBPExo.IsChecked = false;
            rbBPEndo.IsChecked = false;
            rbCosmeticExo.IsChecked = false;
            rbCosmeticEndo.IsChecked = false;
            rbMyo.IsChecked = false;

            SetDefaultComponentSelectionOption();
        }

        /// <summary>
        /// Every listed level shows Myo and BPExo. Only "TR" shows the socket option and BPEndo.
        /// "ED", "WD" and "PH" omit the cosmetic endo option.
        /// </summary>
        private void CustomDeviceSelectorControl_Loaded(object sender, RoutedEventArgs e)
        {
            switch (AmputationLevel)
            {
                case "SD":
                case "TH":
                    ShowMyo = true;
                    ShowBPExo = true;
                    ShowCosmeticExo = true;
                    ShowCosmeticEndo = true;
                    break;

                // This amputation level doesn't support a cosmetic endo option
                case "ED":
                    ShowMyo = true;
                    ShowBPExo = true;
                    ShowCosmeticExo = true;
                    break;

                case "TR":
                    ShowMyo = true;
                    ShowSocketOption = true;
                    ShowBPExo = true;
                    ShowBPEndo = true;
                    ShowCosmeticExo = true;
                    ShowCosmeticEndo = true;
                    // Pre-checking socket design fires chkSocketDesign_Checked, which keeps Myo
                    // training only disabled for "TR" until socket design is unchecked.
                    chkSocketDesign.IsChecked = true;
                    break;

                // These amputation levels don't support a cosmetic endo option
                case "WD":
                case "PH":
                    ShowMyo = true;
                    ShowBPExo = true;
                    ShowCosmeticExo = true;
                    break;
            }
        }

        /// <summary>
        /// Myo training only is enabled only when socket design is explicitly false and rbMyo is
        /// true. In every other case, a null state included, it is disabled and unchecked, so
        /// DefineSelectedDeviceType cannot emit MyoTrainingOnly alongside SocketDesign.
        /// </summary>
        private void SetMyoTrainingOnlyAvailability()
        {
            if (chkSocketDesign.IsChecked == false && rbMyo.IsChecked == true)
            {
                chkMyoTrainingOnly.IsEnabled = true;
            }
            else
            {
                chkMyoTrainingOnly.IsEnabled = false;
                chkMyoTrainingOnly.IsChecked = false;
            }
        }

        /// <summary>
        /// Socket design changes can switch Myo training only on or off.
        /// </summary>
        private void chkSocketDesign_Checked(object sender, RoutedEventArgs e)
        {
            SetMyoTrainingOnlyAvailability();
        }

        private void chkSocketDesign_Unchecked(object sender, RoutedEventArgs e)
        {
            SetMyoTrainingOnlyAvailability();
        }

        /// <summary>
        /// Selecting or clearing rbMyo also re-evaluates whether Myo training only is allowed.
        /// </summary>
        private void rbMyo_Checked(object sender, RoutedEventArgs e)
        {
            SetMyoTrainingOnlyAvailability();
        }

        private void rbMyo_Unchecked(object sender, RoutedEventArgs e)
        {
            SetMyoTrainingOnlyAvailability();
        }

        private void ValidateSelection_Click(object sender, RoutedEventArgs e)
        {
            btnOK.IsEnabled = ValidateSelection();
        }

        /// <summary>
        /// Returns true only when socket design or component selection is checked. The Myo training
        /// only box is not part of this test.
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
