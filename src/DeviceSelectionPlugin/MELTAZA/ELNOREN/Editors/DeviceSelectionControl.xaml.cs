/*
 * Shows a WPF page of device selection buttons and document creation buttons, and turns a click
 * into a request to open a new job. Initialise broadcasts "GetSupportedDevices" to the app info
 * plugins and merges their answers into supportedDevices, adding extra names for some plugin
 * versions. It then sets the Supports... dependency properties from that list, adds a button for
 * each "DummyDevice-" entry and caches the buttons named in the XAML. Initialise must run before
 * the first SetActive, because that call saves each cached button's default visibility. Every
 * activation resets the view for classic, quick create or standard mode. A click either selects a
 * level and refreshes which document buttons are available, or goes through DirectlyOpen, which
 * shows a custom selection plugin in a modal window or raises "ReportSelectionMade" and asks for
 * this plugin to close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;
using WC = MELTAZA.ELNOREN.Forms.Controls.WPF;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Interaction logic for DeviceSelectionControl.xaml.
    /// </summary>
    public partial class DeviceSelectionControl : DocumentEditor
    {
        /// <summary>
        /// Visibility of each cached button as it was at first activation, keyed by the button
        /// instance. LogDefaultVisibilities fills it and ReturnToDefaultVisibilities reads it. It
        /// stays null until the first SetActive, and ReturnToDefaultVisibilities dereferences it
        /// without a null check.
        /// </summary>
        private Dictionary<Control, Visibility> defaultButtonVisibilities;

        /// <summary>
        /// Returns a collection of all the WPF Document Creation Buttons
        /// </summary>
        protected IList<WC.DocumentCreationButton> DocumentCreationButtons { get; set; }

        /// <summary>
        /// Returns a collection of all the WPF Device Selection Buttons
        /// </summary>
        protected IList<WC.DeviceSelectionButton> DeviceSelectionButtons { get; set; }

        /// <summary>
        /// Raised only through OnPropertyChanged. The dependency properties below notify bindings
        /// through WPF's own property system, and SetValue does not raise this event.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Determines whether the DeviceSelectionControl should be in quick create mode or device selection mode
        /// </summary>
        public bool QuickCreateMode
        {
            get
            {
                // The CLR wrapper only forwards to the dependency property store, so a value set
                // by a binding or style through QuickCreateModeProperty is what this returns. The
                // registration gives no metadata, so an unset value reads as false.
                return (bool)GetValue(QuickCreateModeProperty);
            }
            set
            {
                SetValue(QuickCreateModeProperty, value);
            }
        }

        public AvailabilityBindingWrapper<string> AvailableDevicesBindableWrapper
        {
            get
            {
                // Unless a wrapper has been set on this instance, this returns the default object
                // from the registration metadata. That object is created once in the static field
                // initialiser, so every DeviceSelectionControl that never sets the property reads
                // the same wrapper.
                return (AvailabilityBindingWrapper<string>)GetValue(AvailableDevicesBindableWrapperProperty);
            }
            set
            {
                SetValue(AvailableDevicesBindableWrapperProperty, value);
            }
        }

        /// <summary>
        /// This and the Supports... flags that follow are written by
        /// DetermineSupportedPropertyValues from supportedDevices. Each is true when
        /// supportedDevices shares at least one name with a fixed array there, and each defaults to
        /// false before that method runs.
        /// </summary>
        public bool SupportsProstheticLowerLimbAssistant
        {
            get
            {
                return (bool)GetValue(SupportsProstheticLowerLimbAssistantProperty);
            }
            set
            {
                SetValue(SupportsProstheticLowerLimbAssistantProperty, value);
            }
        }

        public bool SupportsProstheticUpperLimbAssistant
        {
            get
            {
                return (bool)GetValue(SupportsProstheticUpperLimbAssistantProperty);
            }
            set
            {
                SetValue(SupportsProstheticUpperLimbAssistantProperty, value);
            }
        }

        public bool SupportsProstheticLowerLimbAdjustment
        {
            get
            {
                return (bool)GetValue(SupportsProstheticLowerLimbAdjustmentProperty);
            }
            set
            {
                SetValue(SupportsProstheticLowerLimbAdjustmentProperty, value);
            }
        }

        public bool SupportsProstheticUpperLimbAdjustment
        {
            get
            {
                return (bool)GetValue(SupportsProstheticUpperLimbAdjustmentProperty);
            }
            set
            {
                SetValue(SupportsProstheticUpperLimbAdjustmentProperty, value);
            }
        }

        /// <summary>
        /// Not matched against a name list of its own. It is derived as
        /// SupportsProstheticLowerLimbAssistant OR SupportsProstheticLowerLimbAdjustment, after
        /// both of those have been set.
        /// </summary>
        public bool SupportsProstheticLowerLimb
        {
            get
            {
                return (bool)GetValue(SupportsProstheticLowerLimbProperty);
            }
            set
            {
                SetValue(SupportsProstheticLowerLimbProperty, value);
            }
        }

        /// <summary>
        /// Set true when any "other" name matches or any entry starts with "DummyDevice-".
        /// DetermineSupportedPropertyValues never sets it to false, so once true it keeps that
        /// value.
        /// </summary>
        public bool SupportsOtherDeviceTypes
        {
            get
            {
                return (bool)GetValue(SupportsOtherDeviceTypesProperty);
            }
            set
            {
                SetValue(SupportsOtherDeviceTypesProperty, value);
            }
        }

        /// <summary>
        /// True when supportedDevices holds "DS5_CustomLiner" or "DS5_GeniumCover". The second of
        /// these also sets SupportsProstheticLowerLimbAssistant, so one device name can raise both
        /// flags.
        /// </summary>
        public bool SupportsInternalDeviceTypes
        {
            get
            {
                return (bool)GetValue(SupportsInternalDeviceTypesProperty);
            }
            set
            {
                SetValue(SupportsInternalDeviceTypesProperty, value);
            }
        }

        /// <summary>
        /// Derived as SupportsProstheticUpperLimbAssistant OR
        /// SupportsProstheticUpperLimbAdjustment, in the same way as the lower limb flag.
        /// </summary>
        public bool SupportsProstheticUpperLimb
        {
            get
            {
                return (bool)GetValue(SupportsProstheticUpperLimbProperty);
            }
            set
            {
                SetValue(SupportsProstheticUpperLimbProperty, value);
            }
        }

        /// <summary>
        /// Matched against the lower limb orthotic names, which include "DS5_CSoft". That name also
        /// appears in the lower limb adjustment list, so supporting it sets both flags.
        /// </summary>
        public bool SupportsOrthoticLowerLimb
        {
            get
            {
                return (bool)GetValue(SupportsOrthoticLowerLimbProperty);
            }
            set
            {
                SetValue(SupportsOrthoticLowerLimbProperty, value);
            }
        }

        /// <summary>
        /// True only when the exact name "MobSol" is in supportedDevices.
        /// </summary>
        public bool SupportsMobilitySolution
        {
            get
            {
                return (bool)GetValue(SupportsMobilitySolutionProperty);
            }
            set
            {
                SetValue(SupportsMobilitySolutionProperty, value);
            }
        }

        /// <summary>
        /// DetermineSupportedPropertyValues does not assign this flag. It keeps whatever value has
        /// been set on the control, which is false by default.
        /// </summary>
        public bool SupportsODP
        {
            get
            {
                return (bool)GetValue(SupportsODPProperty);
            }
            set
            {
                SetValue(SupportsODPProperty, value);
            }
        }

        /// <summary>
        /// True when any of the six trunk orthotic names is supported. It also feeds
        /// SupportsOrthotic.
        /// </summary>
        public bool SupportsOrthoticTrunk
        {
            get
            {
                return (bool)GetValue(SupportsOrthoticTrunkProperty);
            }
            set
            {
                SetValue(SupportsOrthoticTrunkProperty, value);
            }
        }

        /// <summary>
        /// True only when "LLOrthFO" is supported. SupportsOrthotic does not include it.
        /// </summary>
        public bool SupportsFootcare
        {
            get
            {
                return (bool)GetValue(SupportsFootcareProperty);
            }
            set
            {
                SetValue(SupportsFootcareProperty, value);
            }
        }

        /// <summary>
        /// Derived as SupportsOrthoticLowerLimb OR SupportsOrthoticTrunk.
        /// </summary>
        public bool SupportsOrthotic
        {
            get
            {
                return (bool)GetValue(SupportsOrthoticProperty);
            }
            set
            {
                SetValue(SupportsOrthoticProperty, value);
            }
        }

        /// <summary>
        /// DeviceType of the level button currently selected in classic or quick create mode, or
        /// null when none is selected. RefreshEnabledDocumentTypes matches document buttons against
        /// it, and DocumentCreationButton_Click passes it to DirectlyOpen as the selected device.
        /// </summary>
        public string CurrentDeviceLevel
        {
            get
            {
                return (string)GetValue(CurrentDeviceLevelProperty);
            }
            set
            {
                SetValue(CurrentDeviceLevelProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the window used to display custom device selection plugins.
        /// </summary>
        protected Window CustomDeviceSelectionWindow { get; set; }

        /// <summary>
        /// Provides access to the currently selected device level button (if any).
        /// </summary>
        protected WC.DeviceSelectionButton CurrentDeviceLevelButton { get; set; }

        /// <summary>
        /// Device names reported by the app info plugins. InitialiseBindableWrappers hands this
        /// same instance to the wrapper, and PopulateSupportedDevicesList only clears it, so the
        /// wrapper keeps seeing current contents after a repopulation. Names from plugin responses
        /// are de-duplicated, but the compatibility names are added without a check, so duplicates
        /// can occur.
        /// </summary>
        IList<string> supportedDevices = new List<string>();
        /// <summary>
        /// One entry per plugin that answered "GetSupportedDevices" with itself attached. Version
        /// and type-name checks for compatibility devices and for suppression are matched against
        /// these entries.
        /// </summary>
        IList<AppInfoPluginDescription> applicationDescriptions = new List<AppInfoPluginDescription>();
        /// <summary>
        /// Plugins told to suppress new-job responses during the current DirectlyOpen. It is
        /// replaced with a new list before each open and set to null once they have been told to
        /// unsuppress.
        /// </summary>
        IList<AppInfoPluginDescription> suppressedAppInfoPluginsForNewJob = new List<AppInfoPluginDescription>();

        /// <summary>
        /// Registered with no metadata, so this bool and the other bare registrations below default
        /// to false, and the string one defaults to null.
        /// </summary>
        public static readonly DependencyProperty QuickCreateModeProperty = DependencyProperty.Register("QuickCreateMode", typeof(bool), typeof(DeviceSelectionControl));
        /// <summary>
        /// The default wrapper in this metadata is a single object shared by every instance that
        /// relies on the default, as noted on the property above.
        /// </summary>
        public static readonly DependencyProperty AvailableDevicesBindableWrapperProperty = DependencyProperty.Register("AvailableDevicesBindableWrapper", typeof(AvailabilityBindingWrapper<string>), typeof(DeviceSelectionControl), new FrameworkPropertyMetadata(new AvailabilityBindingWrapper<string>()));
        public static readonly DependencyProperty SupportsProstheticLowerLimbAssistantProperty = DependencyProperty.Register("SupportsProstheticLowerLimbAssistant", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsProstheticUpperLimbAssistantProperty = DependencyProperty.Register("SupportsProstheticUpperLimbAssistant", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsProstheticLowerLimbAdjustmentProperty = DependencyProperty.Register("SupportsProstheticLowerLimbAdjustment", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsProstheticUpperLimbAdjustmentProperty = DependencyProperty.Register("SupportsProstheticUpperLimbAdjustment", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsProstheticLowerLimbProperty = DependencyProperty.Register("SupportsProstheticLowerLimb", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsOtherDeviceTypesProperty = DependencyProperty.Register("SupportsOtherDeviceTypes", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsInternalDeviceTypesProperty = DependencyProperty.Register("SupportsInternalDeviceTypes", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsProstheticUpperLimbProperty = DependencyProperty.Register("SupportsProstheticUpperLimb", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsOrthoticLowerLimbProperty = DependencyProperty.Register("SupportsOrthoticLowerLimb", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsMobilitySolutionProperty = DependencyProperty.Register("SupportsMobilitySolution", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsODPProperty = DependencyProperty.Register("SupportsODP", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsOrthoticTrunkProperty = DependencyProperty.Register("SupportsOrthoticTrunk", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsFootcareProperty = DependencyProperty.Register("SupportsFootcare", typeof(bool), typeof(DeviceSelectionControl));
        public static readonly DependencyProperty SupportsOrthoticProperty = DependencyProperty.Register("SupportsOrthotic", typeof(bool), typeof(DeviceSelectionControl));
        /// <summary>
        /// Holds the selected level string. It is reset to null each time the view is initialised
        /// for the current mode.
        /// </summary>
        public static readonly DependencyProperty CurrentDeviceLevelProperty = DependencyProperty.Register("CurrentDeviceLevel", typeof(string), typeof(DeviceSelectionControl));

        public DeviceSelectionControl()
            :base()
        {
            // Loads the XAML and assigns the named elements (the btn..., img..., lbl..., grd...
            // fields, tcMain and pnlDummyDevices) that every later method uses. No plugin data is
            // read here; that waits for Initialise.
            InitializeComponent();
        }

        /// <summary>
        /// Override UseStandardTaskPaneContext. Specific subclasses should set this property
        /// in their constructors as needed.
        /// </summary>
        protected override bool UseStandardTaskPaneContext
        {
            get
            {
                // Returns false, so the base editor does not use its standard task pane context
                // for this control.
                return false;
            }
        }

        /// <summary>
        /// Override EditorName. Specific subclasses must override this. Should return the same name as the ClassName.
        /// </summary>
        public override string EditorName
        {
            get
            {
                // Constant name this editor reports to the host. It does not vary with language.
                return "DeviceSelectionPlugin";
            }
        }

        /// <summary>
        /// Override UseDefaultEditorSpecificBinding. Specific subclasses should set this property
        /// in their constructors as needed.
        /// </summary>
        protected override bool UseDefaultEditorSpecificBinding
        {
            get
            {
                // Returns false, which turns off the base editor's default editor-specific binding
                // for this control.
                return false;
            }
        }

        /// <summary>
        /// Indicates the display name of the editor.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return GetTranslation(1000, "New Device");
            }
        }

        protected override string TextDBPath
        {
            get
            {
                // Text database file "DeviceSelection.dat", resolved in the directory returned for
                // the executing assembly rather than in the working directory.
                return Path.Combine(RalleRexUtils.GetExecutingDirectoryForCurrentAssembly(), "DeviceSelection.dat");
            }
        }

        public override bool CheckCanClose(string closeScope)
        {
            // Only the "MainApp" scope allows closing. Every other scope, null included, returns
            // false, so the control stays open for any other close request.
            if (closeScope == "MainApp")
                return true;

            return false;
        }

        public override bool SetActive(IDSPlugin previousActivePlugin)
        {
            // The related company and patient are refreshed on every activation, before
            // base.SetActive runs.
            this.RelatedCompanyItem = GetSelectedCompanyItem();
            this.RelatedPatientItem = GetSelectedPatientItem();

            // Captured before the base call, so it reflects the state before this activation
            // whatever base.SetActive changes.
            bool firstActivation = !HasBeenActivatedThisSession;
            bool returnValue = base.SetActive(previousActivePlugin);

            // Defaults are logged only on the first activation. Later activations then restore the
            // layout seen at that time instead of the visibilities the previous mode left behind.
            if (firstActivation)
            {
                // keep track of all the buttons at their default visibilities
                LogDefaultVisibilities();
            }

            // initialise the current view
            InitialiseViewForCurrentMode();

            // The base result is returned unchanged. The view reset above runs whether it was true
            // or false.
            return returnValue;
        }

        public override bool Initialise()
        {
            // The order matters: the device list is filled first, the wrapper is pointed at it,
            // the flags are computed from it, dummy buttons are added for its entries, and the
            // button caches are built. Tab selection runs last so it sees tab visibilities after
            // all of this. The base result is returned, but these steps run regardless of it.
            bool returnValue = base.Initialise();

            PopulateSupportedDevicesList();
            InitialiseBindableWrappers();
            DetermineSupportedPropertyValues();
            ShowDummyDevices();
            InitialiseButtonCaches();

            EnsureFirstVisibleTabIsShown();

            return returnValue;
        }

        /// <summary>
        /// Method called during the Initialise method. Caches references to the buttons defined in the XAML
        /// in collections, to avoid having to search for them via the WPF visual tree each time
        /// RefreshEnabledDocumentTypes is called.
        /// </summary>
        private void InitialiseButtonCaches()
        {
            // create the document creation button collection
            DocumentCreationButtons = new List<WC.DocumentCreationButton>();
            // Only buttons declared in the XAML go into this cache. Buttons created by
            // ShowDummyDevices are added to pnlDummyDevices but not here, so availability refresh
            // and saving or restoring visibility never touch them.
            DocumentCreationButtons.Add(btnAxonSoft);
            DocumentCreationButtons.Add(btnAxonSoft2);
            DocumentCreationButtons.Add(btnEasySelectDS5);
            DocumentCreationButtons.Add(btnLLProsAHAB);
            DocumentCreationButtons.Add(btnLLProsCSoft);
            DocumentCreationButtons.Add(btnLLProsFootSoft);
            DocumentCreationButtons.Add(btnLLProsKSoft);
            DocumentCreationButtons.Add(btnLLProsXSoft);
            DocumentCreationButtons.Add(btnLLProsXSoft_DS5);
            DocumentCreationButtons.Add(btnMovoPaula);
            DocumentCreationButtons.Add(btnPaula);
            DocumentCreationButtons.Add(btnSampleAppLLPros);
            DocumentCreationButtons.Add(btnSampleAppULPros);
            DocumentCreationButtons.Add(btnTFDesign);
            DocumentCreationButtons.Add(btnTFDesignDS5);
            DocumentCreationButtons.Add(btnTTDesignDS5);
            DocumentCreationButtons.Add(btnTed);
            DocumentCreationButtons.Add(btnULProsElbowSoft);
            DocumentCreationButtons.Add(btnULProsMylinoSoft);
            DocumentCreationButtons.Add(btnOtherDS5SampleApp);
            DocumentCreationButtons.Add(btnGenium);

            // create the device selection button collection
            DeviceSelectionButtons = new List<WC.DeviceSelectionButton>();
            // Every level button whose click should select an indication needs an entry here.
            // RefreshEnabledDocumentTypes takes the short names in document button tooltips only
            // from buttons in this list.
            DeviceSelectionButtons.Add(btnLLOrth);
            DeviceSelectionButtons.Add(btnLLOrthAFO);
            DeviceSelectionButtons.Add(btnLLOrthKAFO);
            DeviceSelectionButtons.Add(btnLLOrthHKAFO);
            DeviceSelectionButtons.Add(btnLLOrthHO);
            DeviceSelectionButtons.Add(btnLLOrthKO);
            // btnLLOrthCSoft goes into the document creation list, so it is saved, restored,
            // filtered by CheckSupportedDeviceVisibilities and refreshed as a document creation
            // button.
            DocumentCreationButtons.Add(btnLLOrthCSoft);
            DeviceSelectionButtons.Add(btnLLProsAD);
            DeviceSelectionButtons.Add(btnLLProsHD);
            DeviceSelectionButtons.Add(btnLLProsHP);
            DeviceSelectionButtons.Add(btnLLProsKD);
            DeviceSelectionButtons.Add(btnLLProsPF);
            DeviceSelectionButtons.Add(btnLLProsTF);
            DeviceSelectionButtons.Add(btnLLProsTT);
            DeviceSelectionButtons.Add(btnTrunkCO);
            DeviceSelectionButtons.Add(btnTrunkCTLSO);
            DeviceSelectionButtons.Add(btnTrunkLO);
            DeviceSelectionButtons.Add(btnTrunkLSO);
            DeviceSelectionButtons.Add(btnTrunkSIO);
            DeviceSelectionButtons.Add(btnTrunkTLSO);
            DeviceSelectionButtons.Add(btnULProsED);
            DeviceSelectionButtons.Add(btnULProsIST);
            DeviceSelectionButtons.Add(btnULProsPH);
            DeviceSelectionButtons.Add(btnULProsSD);
            DeviceSelectionButtons.Add(btnULProsTH);
            DeviceSelectionButtons.Add(btnULProsTR);
            DeviceSelectionButtons.Add(btnULProsWD);
            DeviceSelectionButtons.Add(btnODPAVMA);
            DeviceSelectionButtons.Add(btnODPCS);
            DeviceSelectionButtons.Add(btnODPSE);
        }

        /// <summary>
        /// Stores a reference to the current visibilities of all the callers in the display.
        /// We have to do this because the visibilities may be modified in the XAML according
        /// to the selected display mode (Classic, Standard, or QuickCreate), and if we don't
        /// keep track of them somehow then changing the display appearance will trash the
        /// callers' visibilities.
        /// </summary>
        private void LogDefaultVisibilities()
        {
            // get all the callers that appear in the task pane
            IEnumerable<WC.DeviceSelectionButton> deviceSelectionButtons = FindDeviceSelectionButtons();
            // Both lists come from the caches built in Initialise. If Initialise has not run yet
            // they are null, and the loops below throw.
            IEnumerable<WC.DocumentCreationButton> documentCreationButtons = FindDocumentCreationButtons();

            // save the current visibility of each
            defaultButtonVisibilities = new Dictionary<Control, Visibility>();
            // The indexer overwrites on a repeated key, so a button cached twice keeps one entry.
            // The value saved is whatever visibility the button has at first activation, including
            // changes made by DetermineSupportedPropertyValues during Initialise.
            foreach (WC.DeviceSelectionButton currentButton in deviceSelectionButtons)
            {
                defaultButtonVisibilities[currentButton] = currentButton.Visibility;
            }
            foreach (WC.DocumentCreationButton currentButton in documentCreationButtons)
            {
                defaultButtonVisibilities[currentButton] = currentButton.Visibility;
            }
        }

        /// <summary>
        /// Method called to force an initialisation of the appearance of the current display mode.
        /// You can use this at your own discretion.
        /// </summary>
        public void InitialiseCurrentView()
        {
            // Public entry point to the same reset that SetActive performs, so callers can
            // re-apply the mode after changing QuickCreateMode or the classic setting.
            InitialiseViewForCurrentMode();
        }

        /// <summary>
        /// Resets the visibilities of the callers in the display based on the current
        /// property values determining which callers to display (Standard, Classic,
        /// or QuickCreate).
        /// </summary>
        private void InitialiseViewForCurrentMode()
        {
            // The selection is cleared first, so RefreshEnabledDocumentTypes at the end always
            // runs with no level selected. A document button with a non-empty supported type list
            // then becomes unavailable, because a null selection matches neither a listed type nor
            // "all".
            CurrentDeviceLevel = null;

            // reset the selected state of the currently selected device level, if any
            if (CurrentDeviceLevelButton != null)
            {
                CurrentDeviceLevelButton.IsSelected = false;
                CurrentDeviceLevelButton = null;
            }

            // Classic and quick create modes restore the saved defaults and make the logos and
            // labels follow their buttons. Standard mode collapses a fixed set of buttons, logos,
            // labels and grids instead. Those stay collapsed until a later reset in classic or
            // quick create mode restores them from the saved defaults.
            if ((IsClassicMode || QuickCreateMode))
            {
                ReturnToDefaultVisibilities();

                // show the grids with the content
                grdULProstheticAdjustmentContent.Visibility = Visibility.Visible;
                grdLLOrthoticsAdjustmentContent.Visibility = Visibility.Visible;
                grdLLProsAdjustmentContent.Visibility = Visibility.Visible;

                // determine which device logos to show
                imgAxonSoft.Visibility = btnAxonSoft.Visibility;
                imgAxonSoft2.Visibility = btnAxonSoft2.Visibility;
                imgXSoft.Visibility = btnLLProsXSoft.Visibility;
                imgXSoft_DS5.Visibility = btnLLProsXSoft_DS5.Visibility;
                imgCSoft.Visibility = btnLLProsCSoft.Visibility;
                imgCSoftPlus.Visibility = btnLLProsAHAB.Visibility;
                imgGSoft.Visibility = btnLLProsFootSoft.Visibility;
                imgKSoft.Visibility = btnLLProsKSoft.Visibility;
                imgULDynamicArm.Visibility = btnULProsElbowSoft.Visibility;
                imgULMyoSoft.Visibility = btnULProsMylinoSoft.Visibility;
                imgCBrace.Visibility = btnLLOrthCSoft.Visibility;

                // determine which device labels to show
                lblCSoft.Visibility = btnLLProsCSoft.Visibility;
                lblCSoftPlus.Visibility = btnLLProsAHAB.Visibility;
                lblXSoft.Visibility = btnLLProsXSoft.Visibility;
                lblXSoftDS5.Visibility = btnLLProsXSoft_DS5.Visibility;
                lblKSoft.Visibility = btnLLProsKSoft.Visibility;
                lblMSoft.Visibility = btnLLProsFootSoft.Visibility;
                lblCBrace.Visibility = btnLLOrthCSoft.Visibility;
                
                // set the visibility of the Axonsoft label
                lblAxonsoft.Visibility = Visibility.Collapsed;
                if ((btnAxonSoft.Visibility == Visibility.Visible) || (btnAxonSoft2.Visibility == Visibility.Visible))
                    lblAxonsoft.Visibility = Visibility.Visible;

                // set the visibility of the MyoSoft label
                lblMyoSoft.Visibility = Visibility.Collapsed;
                if ((btnULProsElbowSoft.Visibility == Visibility.Visible) || (btnULProsMylinoSoft.Visibility == Visibility.Visible))
                    lblMyoSoft.Visibility = Visibility.Visible;
            }
            else
            {
                // force hiding of DS5 App IF app not exist
                btnAxonSoft.Visibility = Visibility.Collapsed;

                // collapse any remaining DS5 logos
                imgAxonSoft.Visibility = Visibility.Collapsed;
                imgAxonSoft2.Visibility = Visibility.Collapsed;
                btnLLProsCSoft.Visibility = Visibility.Collapsed;
                lblCSoft.Visibility = Visibility.Collapsed;
                imgCSoft.Visibility = Visibility.Collapsed;
                btnLLProsXSoft.Visibility = Visibility.Collapsed;
                imgXSoft.Visibility = Visibility.Collapsed;
                btnLLProsXSoft_DS5.Visibility = Visibility.Collapsed;
                imgXSoft_DS5.Visibility = Visibility.Collapsed;
                lblXSoft.Visibility = Visibility.Collapsed;
                lblXSoftDS5.Visibility = Visibility.Collapsed;
                btnLLProsKSoft.Visibility = Visibility.Collapsed;
                imgKSoft.Visibility = Visibility.Collapsed;
                lblKSoft.Visibility = Visibility.Collapsed;
                btnLLOrthCSoft.Visibility = Visibility.Collapsed;
                imgCBrace.Visibility = Visibility.Collapsed;
                lblCBrace.Visibility = Visibility.Collapsed;
                btnLLProsFootSoft.Visibility = Visibility.Collapsed;
                imgGSoft.Visibility = Visibility.Collapsed;
                lblMSoft.Visibility = Visibility.Collapsed;
                btnTFDesignDS5.Visibility = Visibility.Collapsed;
                btnTTDesignDS5.Visibility = Visibility.Collapsed;
                btnTFDesign.Visibility = Visibility.Collapsed;
                btnPaula.Visibility = Visibility.Collapsed;
                btnTed.Visibility = Visibility.Collapsed;
                btnMovoPaula.Visibility = Visibility.Collapsed;
                btnLLProsAHAB.Visibility = Visibility.Collapsed;
                imgCSoftPlus.Visibility = Visibility.Collapsed;
                lblCSoftPlus.Visibility = Visibility.Collapsed;
                btnEasySelectDS5.Visibility = Visibility.Collapsed;
                btnSampleAppLLPros.Visibility = Visibility.Collapsed;
                btnSampleAppULPros.Visibility = Visibility.Collapsed;
                btnULProsElbowSoft.Visibility = Visibility.Collapsed;
                imgULDynamicArm.Visibility = Visibility.Collapsed;
                btnULProsMylinoSoft.Visibility = Visibility.Collapsed;
                imgULMyoSoft.Visibility = Visibility.Collapsed;
                btnOtherDS5SampleApp.Visibility = Visibility.Collapsed;
                btnGenium.Visibility = Visibility.Collapsed;

                // force hiding of grids with additional stuff until we hook them up
                grdLLProsAdjustmentContent.Visibility = Visibility.Collapsed;
                grdULProstheticAdjustmentContent.Visibility = Visibility.Collapsed;
            }

            // Runs in both modes, after the visibilities are settled, to recompute availability
            // and tooltips for the cleared selection.
            RefreshEnabledDocumentTypes();
        }

        /// <summary>
        /// Returns all device selection buttons and document creation buttons back to
        /// the visibility they had at the time the DeviceSelectionControl was first initialized.
        /// </summary>
        private void ReturnToDefaultVisibilities()
        {
            // get all the callers that appear in the task pane
            IEnumerable<WC.DeviceSelectionButton> deviceSelectionButtons = FindDeviceSelectionButtons();
            // Buttons missing from defaultButtonVisibilities keep their current visibility. Level
            // buttons get their saved value back unchanged. Document buttons are also checked
            // against the supported devices: one saved as Visible stays Visible only if its
            // DocumentType is in supportedDevices. For example, a button saved Visible with
            // DocumentType "TFDesign" becomes Collapsed when no plugin reported "TFDesign".
            IEnumerable<WC.DocumentCreationButton> documentCreationButtons = FindDocumentCreationButtons();

            // return each back to the default visibility it had when the user first opened the task pane
            Visibility lastKnownVisibility;
            foreach (WC.DeviceSelectionButton currentButton in deviceSelectionButtons)
            {
                if (defaultButtonVisibilities.TryGetValue(currentButton, out lastKnownVisibility))
                {
                    currentButton.Visibility = lastKnownVisibility;
                }
            }
            foreach (WC.DocumentCreationButton currentButton in documentCreationButtons)
            {
                if (defaultButtonVisibilities.TryGetValue(currentButton, out lastKnownVisibility))
                {
                    currentButton.Visibility = lastKnownVisibility;
                    if (currentButton.Visibility == Visibility.Visible)
                        currentButton.Visibility = CheckSupportedDeviceVisibilities(currentButton);
                }
            }
        }

        private Visibility CheckSupportedDeviceVisibilities(WC.DocumentCreationButton currentButton)
        {
            // Linear scan with ordinal, case-sensitive string equality. An empty supportedDevices
            // collapses every button passed in, and a null DocumentType matches only a null entry
            // in the list.
            foreach (string device in supportedDevices)
            {
                if (device == currentButton.DocumentType)
                    return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        private void EnsureFirstVisibleTabIsShown()
        {
            // The current tab is kept if it is a visible TabItem. Otherwise the first tab with
            // Visibility.Visible, in Items order, is selected. If no tab is visible the selection
            // is left as it was. The foreach casts each item to TabItem, so a non-TabItem entry in
            // tcMain.Items throws InvalidCastException.
            bool refreshSelection = false;

            TabItem selectedTab = tcMain.SelectedItem as TabItem;
            if (selectedTab == null)
                refreshSelection = true;
            else if (selectedTab.Visibility != Visibility.Visible)
                refreshSelection = true;

            if (refreshSelection)
            {
                foreach (TabItem currentTab in tcMain.Items)
                {
                    if (currentTab.Visibility == Visibility.Visible)
                    {
                        tcMain.SelectedItem = currentTab;
                        return;
                    }                    
                }
            }
        }

        private string Appearance()
        {
            string returnValue = "standard";

            // Reads the "ClassicMode" flag from the application state item, defaulting to false.
            // The result is only "classic" or "standard"; QuickCreateMode does not affect it.
            bool classicMode = BindableItem_ApplicationState.InformationItem.GetValueAsBool("ClassicMode", false);
            if (classicMode)
                returnValue = "classic";

            return returnValue;
        }

        private void InitialiseBindableWrappers()
        {
            // Passes the reference, not a copy, so later changes to supportedDevices are visible
            // through the wrapper.
            AvailableDevicesBindableWrapper.AvailableItems = supportedDevices;
        }

        private void DetermineSupportedPropertyValues()
        {
            // The guard skips building the comma-joined string unless the configured log level is
            // at or below Information.
            if (OBLogger.LogSeverityLevel <= OBLogger.LogSeverityLevels.Information)
                OBLogger.WriteOBLog("Supported Devices", string.Join(",", supportedDevices), OBLogger.LogSeverityLevels.Information);

            // The arrays overlap: "DS5_CSoft" is in both the lower limb adjustment and lower limb
            // orthotic lists, and "DS5_GeniumCover" is in both the lower limb assistant and
            // internal lists. One supported name can therefore set several flags.
            string[] supportedLLProsDeviceNames = new string[] { "LLProsHD", "LLProsTF", "LLProsKD", "LLProsTT", "LLProsAD", "LLProsPF", "DS5_TFDesign", "DS5_TTDesign", "DS5_EasySelect", "DS5_GeniumCover" };
            string[] supportedULProsDeviceNames = new string[] { "ULProsIST", "ULProsSD", "ULProsTH", "ULProsED", "ULProsTR", "ULProsWD", "ULProsPH", "DS5_Ted", "DS5_Paula", "DS5_MovoPaula" };
            string[] supportedLLProsAdDeviceNames = new string[] { "AhabSoft", "DS5_CSoft", "X-Soft", "DS5_X-Soft", "M-Soft", "K-Soft" };
            string[] supportedULProsAdDeviceNames = new string[] { "DS5_GARMENIX", "DS5_ElbowSoft", "DS5_MyolinoSoft", "AxonSoft2" };
            string[] supportedLLOrthDeviceNames = new string[] { "LLOrthAFO", "LLOrthKO", "LLOrthKAFO", "LLOrthHO", "LLOrthHKAFO", "DS5_CSoft" };
            string[] supportedLLOrthFootCareDeviceName = new string[] { "LLOrthFO" };
            string[] supportedTrunkOrthDeviceNames = new string[] { "TOrthCO", "TOrthCTLSO", "TOrthTLSO", "TOrthLSO", "TOrthLO", "TOrthSIO" };
            string[] supportedMobSolDeviceNames = new string[] { "MobSol" };
            string[] supportedOtherDeviceTypeNames = new string[] { "Other", "DS5_SampleApp", "Helmet", "CustomArm", "Trades", "OrthoticsOTS", "BandagesOTS", "ODPCS", "ODPSE", "ODPAVMA" };
            string[] supportedInternalDeviceTypeNames = new string[] { "DS5_CustomLiner", "DS5_GeniumCover" };

            // Intersect uses default string equality, which is ordinal and case-sensitive, and the
            // count is above zero as soon as one name is shared. For example, supportedDevices
            // {"LLProsTT"} sets this flag to true and, through the derived flag below,
            // SupportsProstheticLowerLimb.
            if ((supportedDevices.Intersect(supportedLLProsDeviceNames).Count() > 0))
            {
                SupportsProstheticLowerLimbAssistant = true;
            }
            else
            {
                SupportsProstheticLowerLimbAssistant = false;
            }

            if ((supportedDevices.Intersect(supportedLLProsAdDeviceNames).Count() > 0))
            {
                SupportsProstheticLowerLimbAdjustment = true;
            }
            else
            {
                SupportsProstheticLowerLimbAdjustment = false;
            }

            if ((supportedDevices.Intersect(supportedULProsDeviceNames).Count() > 0))
            {
                SupportsProstheticUpperLimbAssistant = true;
            }
            else
            {
                SupportsProstheticUpperLimbAssistant = false;
            }

            if ((supportedDevices.Intersect(supportedULProsAdDeviceNames).Count() > 0))
            {
                SupportsProstheticUpperLimbAdjustment = true;
            }
            else
            {
                SupportsProstheticUpperLimbAdjustment = false;
            }

            if ((supportedDevices.Intersect(supportedLLOrthDeviceNames).Count() > 0))
            {
                SupportsOrthoticLowerLimb = true;
            }
            else
            {
                SupportsOrthoticLowerLimb = false;
            }

            // There is no false branch here. When nothing matches, the flag keeps its current
            // value, and the dummy-device scan below may still set it.
            if ((supportedDevices.Intersect(supportedOtherDeviceTypeNames).Count() > 0))
            {
                SupportsOtherDeviceTypes = true;
            }

            if ((supportedDevices.Intersect(supportedInternalDeviceTypeNames).Count() > 0))
            {
                SupportsInternalDeviceTypes = true;
            }
            else
            {
                SupportsInternalDeviceTypes = false;
            }

            if ((supportedDevices.Intersect(supportedTrunkOrthDeviceNames).Count() > 0))
            {
                SupportsOrthoticTrunk = true;
            }
            else
            {
                SupportsOrthoticTrunk = false;
            }

            if ((supportedDevices.Intersect(supportedMobSolDeviceNames).Count() > 0))
            {
                SupportsMobilitySolution = true;
            }
            else
            {
                SupportsMobilitySolution = false;
            }

            if ((supportedDevices.Intersect(supportedLLOrthFootCareDeviceName).Count() > 0))
            {
                SupportsFootcare = true;
            }
            else
            {
                SupportsFootcare = false;
            }

            // preview room devices count as Other device types
            if (!SupportsOtherDeviceTypes)
            {
                // Scans only when no named match set the flag. Null entries are skipped, and the
                // first entry starting with "DummyDevice-" sets the flag and ends the loop.
                foreach (string currentDevice in supportedDevices)
                {
                    if (currentDevice != null)
                    {
                        if (currentDevice.StartsWith("DummyDevice-"))
                        {
                            SupportsOtherDeviceTypes = true;
                            break;
                        }
                    }
                }
            }
            // These must follow the component flags so they combine this run's values. For
            // example, if only "K-Soft" is supported, Adjustment is true and Assistant is false,
            // so SupportsProstheticLowerLimb is true while SupportsProstheticUpperLimb stays
            // false.
            SupportsProstheticLowerLimb = (SupportsProstheticLowerLimbAssistant || SupportsProstheticLowerLimbAdjustment);
            SupportsProstheticUpperLimb = (SupportsProstheticUpperLimbAssistant || SupportsProstheticUpperLimbAdjustment);
            SupportsOrthotic = (SupportsOrthoticLowerLimb || SupportsOrthoticTrunk);

            // With "DS5_GARMENIX", btnAxonSoft is shown, and btnAxonSoft2 too if "AxonSoft2" is
            // present. With only "AxonSoft2", btnAxonSoft2 is shown and btnAxonSoft collapsed.
            // With neither, both keep their XAML visibility. When Initialise runs before the first
            // activation, these changes become part of the logged defaults.
            if (supportedDevices.Contains("DS5_GARMENIX"))
            {
                btnAxonSoft.Visibility = Visibility.Visible;
                if (supportedDevices.Contains("AxonSoft2"))
                    btnAxonSoft2.Visibility = Visibility.Visible;
            }
            else if (supportedDevices.Contains("AxonSoft2"))
            {
                btnAxonSoft2.Visibility = Visibility.Visible;
                btnAxonSoft.Visibility = Visibility.Collapsed;
            }
        }

        private void PopulateSupportedDevicesList()
        {
            // Clearing keeps the same list instances, so the wrapper still refers to
            // supportedDevices after a repopulation.
            supportedDevices.Clear();
            applicationDescriptions.Clear();

            IDSPluginAction action = CreatePluginAction("GetSupportedDevices");
            // The broadcast gathers every plugin's answer into action.Response. It holds a
            // "ResponseCount" and, for each index i, the keys "Response" + i and
            // "RespondingPlugin" + i. For example, a count of 2 means Response0, Response1,
            // RespondingPlugin0 and RespondingPlugin1.
            OnRequestBroadcastToAppInfoPlugins(action);

            if (action.Response.Result == ActionResult.Success)
            {
                // The count is unboxed with a direct cast, so a value stored as any type other
                // than int throws InvalidCastException. A missing key gives 0 and skips the loop.
                int responseCount = (int)action.Response.GetResponseDataValue("ResponseCount", 0);
                for (int i = 0; i < responseCount; i++)
                {
                    // The as-cast yields null for a missing or wrongly typed entry, and
                    // AddSupportedDevicesFromWrappedResponse ignores null.
                    IDSPluginActionResponse currentResponse = action.Response.GetResponseDataValue("Response" + i) as IDSPluginActionResponse;
                    AddSupportedDevicesFromWrappedResponse(currentResponse);

                    IDSPlugin respondingPlugin = action.Response.GetResponseDataValue("RespondingPlugin" + i) as IDSPlugin;
                    // A description is added only when a responding plugin is present, so
                    // applicationDescriptions can hold fewer entries than there were responses.
                    if (respondingPlugin != null)
                    {
                        AppInfoPluginDescription description = new AppInfoPluginDescription();
                        description.AppInfoPlugin = respondingPlugin;
                        description.PluginName = respondingPlugin.Name;
                        description.PluginVersion = respondingPlugin.Version;
                        description.Type = respondingPlugin.GetType();
                        applicationDescriptions.Add(description);
                    }
                }
            }

            // Runs even when the broadcast did not succeed. In that case applicationDescriptions
            // is empty and nothing is added.
            AddSupportedDevicesForCompatibility();
        }

        private void AddSupportedDevicesForCompatibility()
        {
            // Matched on the plugin's full type name plus a version prefix of "8.20" or "8.22".
            // StartsWith is a prefix test, so "8.201" would also match. "TFDesign" is appended
            // without checking for duplicates.
            if (applicationDescriptions.FirstOrDefault(x => x.Type.FullName == "MELTAZA.ELNOREN.Plugins.TFDesignCompatibilityApplicationInformationPlugin" && (x.PluginVersion.StartsWith("8.20") || x.PluginVersion.StartsWith("8.22"))) != null)
            {
                OBLogger.WriteOBLog("AddSupportedDevicesForCompatibility", "Adding compatibility devices for TFDesign 8.20", OBLogger.LogSeverityLevels.Information);
                supportedDevices.Add("TFDesign");
            }

            if (applicationDescriptions.FirstOrDefault(x => x.Type.FullName == "MELTAZA.ELNOREN.Plugins.AIP4AxonSoft" && x.PluginVersion.StartsWith("1.0.")) != null)
            {
                OBLogger.WriteOBLog("AddSupportedDevicesForCompatibility", "Adding compatibility devices for AxonSoft 2.2", OBLogger.LogSeverityLevels.Information);

                // These six names are all in the upper limb assistant list, so a matching plugin
                // version makes SupportsProstheticUpperLimbAssistant true in
                // DetermineSupportedPropertyValues.
                supportedDevices.Add("ULProsIST");
                supportedDevices.Add("ULProsSD");
                supportedDevices.Add("ULProsTH");
                supportedDevices.Add("ULProsED");
                supportedDevices.Add("ULProsTR");
                supportedDevices.Add("ULProsWD");
            }

            if (applicationDescriptions.FirstOrDefault(x => x.Type.FullName == "MELTAZA.ELNOREN.Plugins.AIP4GSoft" && x.PluginVersion.StartsWith("1.0.")) != null)
            {
                OBLogger.WriteOBLog("AddSupportedDevicesForCompatibility", "Adding compatibility devices for M-Soft 1.0", OBLogger.LogSeverityLevels.Information);

                // These four names are all in the lower limb assistant list, so this match alone
                // makes SupportsProstheticLowerLimbAssistant, and therefore
                // SupportsProstheticLowerLimb, true.
                supportedDevices.Add("LLProsHD");
                supportedDevices.Add("LLProsTF");
                supportedDevices.Add("LLProsKD");
                supportedDevices.Add("LLProsTT");
            }
        }

        private void SuppressAppInfoResponsesToNewJob(string selectedDevice, string documentType, string selectedDeviceParameter)
        {
            // A new list is started for each open, and suppression applies in only one case:
            // selectedDevice "LLProsTF", documentType not "TFDesign", and a matching compatibility
            // plugin present. A standard-mode click on the TF level passes a null documentType,
            // which differs from "TFDesign", so that plugin is suppressed. selectedDeviceParameter
            // plays no part in the decision.
            suppressedAppInfoPluginsForNewJob = new List<AppInfoPluginDescription>();

            if ((selectedDevice == "LLProsTF") && (documentType != "TFDesign"))
            {
                AppInfoPluginDescription tfdDescription = applicationDescriptions.FirstOrDefault(x => x.Type.FullName == "MELTAZA.ELNOREN.Plugins.TFDesignCompatibilityApplicationInformationPlugin" && (x.PluginVersion.StartsWith("8.20") || x.PluginVersion.StartsWith("8.22")));
                if (tfdDescription != null)
                {
                    SuppressAppInfoResponsesToNewJob(tfdDescription);
                }
            }
        }

        private void SuppressAppInfoResponsesToNewJob(AppInfoPluginDescription plugin)
        {
            // Sends "SuppressNewJobResponses" straight to the plugin and records it, so
            // UnsuppressAppInfoResponsesToNewJob can undo it after the job request.
            OBLogger.WriteOBLog("Suppressing InformNewJobAdded", "For plugin: " + plugin.AppInfoPlugin, OBLogger.LogSeverityLevels.Information);
            plugin.AppInfoPlugin.PerformAction("SuppressNewJobResponses");
            suppressedAppInfoPluginsForNewJob.Add(plugin);
        }

        private void UnsuppressAppInfoResponsesToNewJob()
        {
            // The null check covers a call after the list was already cleared. Setting it to null
            // afterwards makes a second call do nothing.
            if (suppressedAppInfoPluginsForNewJob != null)
            {
                foreach (AppInfoPluginDescription suppressedPlugin in suppressedAppInfoPluginsForNewJob)
                {
                    OBLogger.WriteOBLog("Unsuppressing InformNewJobAdded", "For plugin: " + suppressedPlugin.AppInfoPlugin, OBLogger.LogSeverityLevels.Information);
                    suppressedPlugin.AppInfoPlugin.PerformAction("UnsuppressNewJobResponses");
                }
            }
            suppressedAppInfoPluginsForNewJob = null;
        }

        private void AddSupportedDevicesFromWrappedResponse(IDSPluginActionResponse currentResponse)
        {
            if (currentResponse != null)
            {
                // Only an IList<string> under "SupportedDevices" is used; any other type is
                // ignored. Names are appended in order of first appearance, and a name already in
                // supportedDevices is skipped.
                IList<string> wrappedSupportedDevices = (currentResponse.GetResponseDataValue("SupportedDevices") as IList<string>);
                if (wrappedSupportedDevices != null)
                {
                    foreach (string currentDevice in wrappedSupportedDevices)
                    {
                        if (!supportedDevices.Contains(currentDevice))
                        {
                            supportedDevices.Add(currentDevice);
                        }
                    }
                }
            }
        }        

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied implicitly only by reading the field twice. If it is null no
            // event is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private void DocumentCreationButton_Click(object sender, RoutedEventArgs e)
        {
            WC.DocumentCreationButton button = sender as WC.DocumentCreationButton;
            if (button != null)
            {
                // Unavailable buttons ignore clicks. Availability is set by
                // RefreshEnabledDocumentTypes, and dummy buttons are created already available.
                if (button.IsAvailable)
                {
                    string selectedDevice = button.DocumentType;
                    string selectedDeviceParameter = button.DeviceTypeParameter;
                    string displayName = button.Content as string;
                    string shortDisplayName = button.ShortDisplayName;
                    // get device or parameter from the button below
                    if (string.IsNullOrEmpty(button.DeviceTypeParameter) && CurrentDeviceLevelButton != null)
                    {
                        selectedDeviceParameter = CurrentDeviceLevelButton.DeviceTypeParameter;
                    }

                    // Dummy buttons force the level to "LLProsTF" so DirectlyOpen gets a non-empty
                    // device even when nothing is selected. For example, a "DummyDevice-Foo"
                    // button calls DirectlyOpen("LLProsTF", "Foo", "DummyDevice", ...).
                    // CurrentDeviceLevelButton is not changed.
                    if (button.DeviceTypeParameter == "DummyDevice")
                    {
                        CurrentDeviceLevel = ("LLProsTF");
                    }
                    // The button's DocumentType is passed as the document type. With no level
                    // selected and no dummy override, CurrentDeviceLevel is null and DirectlyOpen
                    // does nothing.
                    DirectlyOpen(CurrentDeviceLevel, selectedDevice, selectedDeviceParameter, displayName, shortDisplayName);
                }
            }
        }

        private void DeviceSelectionButton_Click(object sender, RoutedEventArgs e)
        {
            WC.DeviceSelectionButton button = sender as WC.DeviceSelectionButton;
            if (button != null)
            {
                string selectedDevice = button.DeviceType;
                string selectedDeviceParameter = button.DeviceTypeParameter;
                string displayName = button.Content as string;
                string shortDisplayName = button.ShortDisplayName;

                bool openContextMenu = false;

                // In classic and quick create modes a click only changes the selection: clicking
                // the selected button deselects it, clicking another moves the selection, and with
                // nothing selected it selects the clicked button. Availability is then refreshed.
                // In standard mode the job request starts at once.
                if ((IsClassicMode || QuickCreateMode))
                {
                    if (button == CurrentDeviceLevelButton)
                    {
                        button.IsSelected = false;
                        CurrentDeviceLevelButton = null;
                        CurrentDeviceLevel = null;
                    }
                    else if (CurrentDeviceLevelButton != null)
                    {
                        CurrentDeviceLevelButton.IsSelected = false;
                        CurrentDeviceLevelButton = button;
                        CurrentDeviceLevel = button.DeviceType;
                        CurrentDeviceLevelButton.IsSelected = true;
                    }
                    else
                    {
                        CurrentDeviceLevelButton = button;
                        CurrentDeviceLevel = button.DeviceType;
                        CurrentDeviceLevelButton.IsSelected = true;
                    }
                    RefreshEnabledDocumentTypes();
                }
                else
                {
                    openContextMenu = true;
                }

                if (openContextMenu)
                {
                    // Standard mode passes the button's DeviceType with a null document type. A
                    // custom selection plugin, if one is returned, decides the rest; otherwise a
                    // job for the device alone is requested.
                    DirectlyOpen(selectedDevice, null, selectedDeviceParameter, displayName, shortDisplayName);
                }
            }
        }

        /// <summary>
        /// Only shows the device creation buttons applicable to the current state.
        /// </summary>
        private void RefreshEnabledDocumentTypes()
        {
            // Read once, so every button in this pass is matched against the same selection.
            string selectedDevice = CurrentDeviceLevel;

            OBLogger.WriteOBLog("Refreshing Enabled Document Types", "Shwoing enabled document types for indication: " + CurrentDeviceLevel, OBLogger.LogSeverityLevels.Information);

            // keep track of everything we find
            IEnumerable<WC.DocumentCreationButton> documentCreationButtons = FindDocumentCreationButtons();
            IEnumerable<WC.DeviceSelectionButton> deviceSelectionButtons = FindDeviceSelectionButtons();

            // API-200 cache the short device descriptions
            Dictionary<string, string> nameDict = new Dictionary<string, string>();
            // Maps each level button's DeviceType to its ShortDisplayName for the tooltip text
            // below. A later button with the same DeviceType overwrites the earlier one.
            foreach (WC.DeviceSelectionButton currentDeviceSelectionButton in deviceSelectionButtons)
                nameDict[currentDeviceSelectionButton.DeviceType] = currentDeviceSelectionButton.ShortDisplayName;

            // determine the visibility change for each document type type
            foreach (WC.DocumentCreationButton currentDocumentCreationButton in documentCreationButtons)
            {
                ToolTip newToolTip = new ToolTip();
                newToolTip.Visibility = Visibility.Hidden;

                IList<string> buttonSupportedDeviceTypesList = currentDocumentCreationButton.SupportedDeviceTypesList;

                // if the button includes a supported device types list, use this to determine whether this button should be enabled/visible without
                // touching the visibility
                if (buttonSupportedDeviceTypesList != null && buttonSupportedDeviceTypesList.Count > 0)
                {
                    // A button is available when its list contains the selected type, or contains
                    // "all" while any type is selected. For example, with list {"LLProsTF",
                    // "LLProsTT"} a selection of "LLProsTT" makes it available, while a null
                    // selection makes it unavailable.
                    if (buttonSupportedDeviceTypesList.Contains(selectedDevice) || (buttonSupportedDeviceTypesList.Contains("all") && selectedDevice != null))
                    {
                        // the current device is one of the supported types for this document type button, enable the callout button
                        currentDocumentCreationButton.IsAvailable = true;
                        newToolTip.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // make the document type callout button unavailable
                        currentDocumentCreationButton.IsAvailable = false;

                        // Create a string with a list of supported device types
                        string deviceText = "";
                        // Only listed types that have a level button contribute a line; "all" and
                        // types without a button add nothing. For example, list {"LLProsTF",
                        // "all"}, with the TF button's short name "TF", gives deviceText = newline
                        // + " - TF".
                        foreach (string currentDevice in buttonSupportedDeviceTypesList)
                        {
                            // API-200 cache dict
                            string nameInnerHTMLTrimmedAndFormated;
                            nameDict.TryGetValue(currentDevice, out nameInnerHTMLTrimmedAndFormated);
                            if (nameInnerHTMLTrimmedAndFormated != null)
                            {
                                deviceText = deviceText + Environment.NewLine + " - " + nameInnerHTMLTrimmedAndFormated;
                            }
                        }

                        // When no listed type has a short name, the tooltip is removed instead of
                        // showing the prompt with an empty list.
                        if (!string.IsNullOrEmpty(deviceText))
                        {
                            newToolTip.Content = GetTranslation(31031, "You must select one of the following indications before you can add a job of this type:") + deviceText;
                            newToolTip.Visibility = Visibility.Visible;
                            currentDocumentCreationButton.ToolTip = newToolTip;
                        }
                        else
                        {
                            currentDocumentCreationButton.ToolTip = null;
                        }
                    }

                    // add the tool tip
                    if (currentDocumentCreationButton.IsAvailable)
                    {
                        newToolTip.Visibility = Visibility.Hidden;
                        currentDocumentCreationButton.ToolTip = newToolTip;
                    }

                }
            }
        }

        private IEnumerable<WC.DocumentCreationButton> FindDocumentCreationButtons()
        {
            // Returns the cached list rather than walking the visual tree. It is null until
            // InitialiseButtonCaches has run.
            return DocumentCreationButtons;
        }

        private IEnumerable<WC.DeviceSelectionButton> FindDeviceSelectionButtons()
        {
            return DeviceSelectionButtons;
        }

        /// <summary>
        /// Walks the visual tree depth first and lazily, yielding each match before its descendants
        /// and continuing into the children of matches. A null root yields nothing.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        private static IEnumerable<T> FindLogicalChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                // Takes the direct logical children, skips non-DependencyObject entries such as
                // plain strings, and below that level descends through the visual tree with
                // FindVisualChildren.
                IEnumerable children = LogicalTreeHelper.GetChildren(depObj);
                foreach (object child in children)
                {
                    if (child is DependencyObject)
                    {
                        if (child != null && child is T)
                        {
                            yield return (T)child;
                        }

                        foreach (T childOfChild in FindVisualChildren<T>((DependencyObject)child))
                        {
                            yield return childOfChild;
                        }
                    }
                }
            }
        }

        private void DirectlyOpen(string selectedDevice, string documentType, string selectedDeviceParameter, string deviceTypeDisplayName, string deviceTypeShortDisplayName)
        {
            // A null or empty device makes the whole request a no-op. This is how clicks with no
            // level selected are dropped.
            if (!string.IsNullOrEmpty(selectedDevice))
            {
                OBLogger.WriteOBLog("DeviceSelection", "Document Type: " + documentType, OBLogger.LogSeverityLevels.Information);
                // The host gets the first chance to supply a custom selection plugin for this
                // device, parameter and document type. When it does, that plugin's dialog replaces
                // the default request below.
                IDSPlugin customDeviceSelectionPlugin = GetCustomDeviceSelectionPlugin(selectedDevice, selectedDeviceParameter, documentType);
                if (customDeviceSelectionPlugin != null)
                {
                    // this device type supports a custom device selection component
                    // so allow it to override the default behaviour here
                    ShowCustomSelectionPlugin(customDeviceSelectionPlugin, selectedDevice);
                }
                else
                {
                    // default - just request the child plugin pass through action to open the new job
                    IDSPluginAction action = CreatePluginAction("ReportSelectionMade");
                    action.SetActionDataValue("SelectedDevice", selectedDevice);
                    action.SetActionDataValue("DocumentType", documentType);
                    action.SetActionDataValue("DeviceTypeDisplayName", deviceTypeDisplayName);
                    action.SetActionDataValue("DeviceTypeShortDisplayName", deviceTypeShortDisplayName);
                    // Suppression brackets the OnActionOccurred call below, so the suppressed
                    // plugin is told to resume only after the job request has been handled.
                    SuppressAppInfoResponsesToNewJob(selectedDevice, documentType, selectedDeviceParameter);
                    IList<string> deviceTypeParams = new List<string>();
                    // The parameter list is sent only when a parameter is present, and
                    // SetExplicitDeviceParams may extend it. For example, device "DS5_EasySelect"
                    // with parameter "X" sends ["X", "ComponentSelection"]. With no parameter, the
                    // action carries no "DeviceTypeParameters" value at all.
                    if (!string.IsNullOrEmpty(selectedDeviceParameter))
                    {
                        deviceTypeParams.Add(selectedDeviceParameter);
                        SetExplicitDeviceParams(selectedDevice, deviceTypeParams);
                        action.SetActionDataValue("DeviceTypeParameters", deviceTypeParams);
                    }

                    OnActionOccurred(new DSPluginActionEventArgs(action)); // inform UHD to open a job and selected device type

                    UnsuppressAppInfoResponsesToNewJob();

                    // Closes this plugin once the request has been raised and the plugins
                    // unsuppressed.
                    this.RequestCloseCurrentPlugin(true); // send close request for Device Selection Plugin
                }
            }
        }

        private void ShowContextMenu(WC.DeviceSelectionButton button)
        {
            // Opens the button's context menu only when one has been attached, such as by
            // AddContextMenuForDeviceCreation.
            if (button.ContextMenu != null)
            {
                button.ContextMenu.IsOpen = true;
            }
        }

        private void PopulateContextMenuForDeviceCreation(WC.DeviceSelectionButton button, string selectedDeviceType)
        {
            // request population
            IDSPluginAction action = CreatePluginAction("UpdateDeviceSelectionContextMenu");
            action.SetActionDataValue("DeviceType", button.DeviceType);
            action.SetActionDataValue("DeviceTypeParameter", button.DeviceTypeParameter);

            // ask client apps to populate the context menu with populateable items
            IInformationItem informationItem = InformationManager.CreateNewItem("DummyJob", "Job");
            if (informationItem != null)
            {
                action.SetActionDataValue("InformationItemGuid", informationItem.Guid);
                action.SetActionDataValue("InformationItem", informationItem);
            }

            action.SetActionDataValue("TargetMenuItemsCollection", button.ContextMenu.Items);

            // send the request for context menu update to registered plugins
            OnRequestBroadcastToAppInfoPlugins(action);

            ActionResult result = action.Response.Result;
            // no need to do anything further on response as the request will have populated the context menu
            // items directly
        }

        private void AddContextMenuForDeviceCreation(WC.DeviceSelectionButton button)
        {
            // add the context menu
            if (button.ContextMenu == null)
            {
                // Creates the menu on first use. Later calls reuse it and just empty its items.
                button.ContextMenu = new ContextMenu();
            }

            // clear the existing items so it is good and clean
            ItemCollection menuItems = button.ContextMenu.Items;
            menuItems.Clear();

            // add a menu item to hold the app-specific data
            MenuItem appSpecificMenuItem = new MenuItem();
            // The collapsed "AppPlaceholder" item is the only entry after clearing, and
            // PopulateContextMenuForDeviceCreation then passes this item collection to the
            // plugins.
            appSpecificMenuItem.Name = "AppPlaceholder";
            appSpecificMenuItem.Visibility = System.Windows.Visibility.Collapsed;
            menuItems.Add(appSpecificMenuItem);
        }

        private void SetExplicitDeviceParams(string deviceType, IList<string> deviceTypeParams)
        {
            // special-case DS5-easy-select to add the componentselection context menu
            if (deviceType == "DS5_EasySelect" && !deviceTypeParams.Contains("ComponentSelection"))
            {
                deviceTypeParams.Add("ComponentSelection");
            }
            else if ((deviceType == "DS5_Ted") && !deviceTypeParams.Contains("MyoTrainingOnly"))
            {
                deviceTypeParams.Add("MyoTrainingOnly");
            }
        }

        private void ShowCustomSelectionPlugin(IDSPlugin customDeviceSelectionPlugin, string selectedDevice)
        {
            if (customDeviceSelectionPlugin != null)
            {
                // The plugin gets this editor's language, is initialised, and is then asked for a
                // control. Any failure is logged and nothing is shown.
                customDeviceSelectionPlugin.Language = this.LanguageOB;

                if (InitialiseCustomDeviceSelectionPlugin(customDeviceSelectionPlugin))
                {
                    // get the plugin's control
                    IDSPluginActionResponse response = customDeviceSelectionPlugin.PerformAction("GetControl");
                    if (response.Result == ActionResult.Success)
                    {
                        OBLogger.WriteOBLog("Custom Device Selection Plugin", "Showing plugin: " + customDeviceSelectionPlugin.Name + ":" + customDeviceSelectionPlugin.ID, OBLogger.LogSeverityLevels.Information);

                        // get the control
                        Control controlToShow = response.GetResponseDataValue("Control", null) as Control;
                        if (controlToShow != null)
                        {
                            // listen for action notifications which indicate selection has been made, or the user has elected to cancel and go back
                            customDeviceSelectionPlugin.ActionOccurred += new EventHandler<DSPluginActionEventArgs>(customDeviceSelectionPlugin_ActionOccurred);

                            // show the choices in a modal dialog
                            this.CustomDeviceSelectionWindow = new Window();
                            this.CustomDeviceSelectionWindow.SizeToContent = SizeToContent.WidthAndHeight;
                            this.CustomDeviceSelectionWindow.Content = controlToShow;
                            this.CustomDeviceSelectionWindow.ShowDialog();

                            // read the options, package them up, and report them back to Device Selection Plugin and from
                            // there through to UHD
                            if (this.CustomDeviceSelectionWindow.DialogResult == true)
                            {
                                // selection made
                                ReportSelectionMadeFromCustomPlugin(customDeviceSelectionPlugin, selectedDevice);
                            }

                            // no longer need to listen for notifications of action occurred
                            customDeviceSelectionPlugin.ActionOccurred -= new EventHandler<DSPluginActionEventArgs>(customDeviceSelectionPlugin_ActionOccurred);

                            // if we got here because the selection was made, we can close this plugin down now, since the selection has been packaged and passed back
                            if (this.CustomDeviceSelectionWindow.DialogResult == true)
                            {
                                // close
                                this.RequestCloseCurrentPlugin(true);
                            }
                        }
                    }
                    else
                    {
                        OBLogger.WriteOBLog("Custom Device Selection Plugin", "Could not get control for: " + customDeviceSelectionPlugin.Name + ":" + customDeviceSelectionPlugin.ID, OBLogger.LogSeverityLevels.Error);
                    }
                }
                else
                {
                    OBLogger.WriteOBLog("Custom Device Selection Plugin", "Initialisation failed for plugin " + customDeviceSelectionPlugin.Name, OBLogger.LogSeverityLevels.Error);
                }
            }
        }

        private void ReportSelectionMadeFromCustomPlugin(IDSPlugin customDeviceSelectionPlugin, string selectedDevice)
        {
            if (customDeviceSelectionPlugin != null)
            {
                // The plugin is asked for its selection after the dialog closes. The
                // SelectedDevice sent on is the one this control passed in, not the plugin's own
                // value.
                IDSPluginActionResponse response = customDeviceSelectionPlugin.PerformAction("GetSelection");
                if (response.Result == ActionResult.Success)
                {
                    string deviceTypeDisplayName = response.GetResponseDataValue("DeviceTypeDisplayName", "") as string;
                    string documentType = response.GetResponseDataValue("DocumentType", "") as string;
                    // When no DocumentType is returned, the plugin's "SelectedDevice" value is
                    // used as the document type. A non-string value becomes null through the
                    // as-cast.
                    if (string.IsNullOrEmpty(documentType))
                    {
                        // try selecteddevice name
                        documentType = response.GetResponseDataValue("SelectedDevice", "") as string;
                    }
                    string deviceTypeShortDisplayName = response.GetResponseDataValue("DeviceTypeShortDisplayName", "") as string;
                    IList<string> deviceTypeParams = response.GetResponseDataValue("DeviceTypeParameters", null) as IList<string>;

                    IDSPluginAction action = CreatePluginAction("ReportSelectionMade");
                    action.SetActionDataValue("SelectedDevice", selectedDevice);
                    action.SetActionDataValue("DocumentType", documentType);
                    action.SetActionDataValue("DeviceTypeDisplayName", deviceTypeDisplayName);
                    action.SetActionDataValue("DeviceTypeShortDisplayName", deviceTypeShortDisplayName);
                    // DeviceTypeParameters is forwarded as returned and may be null. No
                    // suppression or SetExplicitDeviceParams step is applied on this path.
                    action.SetActionDataValue("DeviceTypeParameters", deviceTypeParams);


                    OnActionOccurred(new DSPluginActionEventArgs(action)); // inform UHD to open a job and selected device type


                }
            }
        }

        protected virtual void customDeviceSelectionPlugin_ActionOccurred(object sender, DSPluginActionEventArgs e)
        {
            // Actions arriving when no window exists are ignored. Setting DialogResult on a window
            // shown with ShowDialog closes it, and ShowDialog then returns to
            // ShowCustomSelectionPlugin.
            if (this.CustomDeviceSelectionWindow != null)
            {
                switch (e.Action.ActionType)
                {
                    case "SelectionMade":
                        {
                            this.CustomDeviceSelectionWindow.DialogResult = true;
                            this.CustomDeviceSelectionWindow.Close();
                            break;
                        }
                    case "SelectionCancelled":
                        {
                            this.CustomDeviceSelectionWindow.DialogResult = false;
                            this.CustomDeviceSelectionWindow.Close();
                            break;
                        }
                    default:
                        {
                            // ignore
                            break;
                        }
                }
            }
        }

        protected virtual bool InitialiseCustomDeviceSelectionPlugin(IDSPlugin customDeviceSelectionPlugin)
        {
            bool retVal = false;

            // Success only when the plugin's "Initialise" action reports Success. Any other result
            // returns false, and ShowCustomSelectionPlugin then logs the failure.
            if (customDeviceSelectionPlugin.PerformAction("Initialise").Result == ActionResult.Success)
            {
                retVal = true;
            }

            return retVal;
        }

        private IDSPlugin GetCustomDeviceSelectionPlugin(string selectedDevice, string deviceParameter, string documentType)
        {
            IDSPlugin returnVal = null;

            // The request is raised as an action event so the host can answer it in the event
            // args. args.Result and args.ActionResponse are read after OnActionOccurred returns.
            IDSPluginAction action = CreatePluginAction("RequestCustomDeviceSelectionPlugin");
            action.SetActionDataValue("DeviceType", selectedDevice);
            action.SetActionDataValue("DocumentType", documentType);
            action.SetActionDataValue("DeviceParameter", deviceParameter);

            DSPluginActionEventArgs args = new DSPluginActionEventArgs(action);
            OnActionOccurred(args);
            if (args.Result == ActionResult.Success)
            {
                // Null when the response holds no "Plugin" value or holds something that is not an
                // IDSPlugin, and DirectlyOpen then falls back to the default request.
                returnVal = args.ActionResponse.GetResponseDataValue("Plugin", null) as IDSPlugin;
            }

            return returnVal;
        }

        private void ShowDummyDevices()
        {
            // Adds one button to pnlDummyDevices for each entry starting with "DummyDevice-".
            // Running it again adds another set without removing the earlier buttons.
            foreach (string currentDevice in supportedDevices)
            {
                if (currentDevice != null)
                {
                    if (currentDevice.StartsWith("DummyDevice-"))
                    {
                        // Replace removes every occurrence, not only the prefix. For example,
                        // "DummyDevice-Foo" gives the text and document type "Foo".
                        string deviceText = currentDevice.Replace("DummyDevice-", "");
                        WC.DocumentCreationButton button = new WC.DocumentCreationButton();
                        {
                            button.Content = deviceText;
                            button.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            button.Margin = new Thickness(45, 30, 0, 0);
                            button.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            button.ShortDisplayName = deviceText;
                            // The semicolon-separated list names the level types under which the
                            // button counts as matching, but these buttons are not in the cache,
                            // so RefreshEnabledDocumentTypes never rechecks them.
                            button.SupportedDeviceTypes = @"LLProsTP;LLProsHD;LLProsTF;LLProsKD;LLProsTT;LLProsAD;LLProsPF;ULProsIST;ULProsSD;ULProsTH;ULProsED;ULProsTR;ULProsWD;ULPros;ULProsPH;LLOrthHO;LLOrthHKAFO;LLOrthKO;LLOrthKAFO;LLOrthAFO;LLOrthFO;TOrthCO;TOrthCTLSO;TOrthTLSO;TOrthLSO;TOrthLO;TOrthSIO;MobSol;Helmet;Trades;OrthoticsOTS;BandagesOTS;CustomArm;ODP;DS5_SampleApp;DS5_CustomLiner";
                            button.IsAvailable = true;
                            button.Visibility = Visibility.Visible;
                            button.IsEnabled = true;
                            button.DocumentType = deviceText;
                            // This parameter marks the button for DocumentCreationButton_Click,
                            // which then forces the level to "LLProsTF" and keeps "DummyDevice" as
                            // the parameter.
                            button.DeviceTypeParameter = "DummyDevice";
                            pnlDummyDevices.Children.Add(button);
                        }
                    }
                }
            }
        }

    }
}
