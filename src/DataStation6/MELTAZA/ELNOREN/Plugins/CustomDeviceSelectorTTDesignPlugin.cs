using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// DSPlugin for the CustomDeviceSelectorControl compatibility with the v7 CAF core.
    /// Sample UI for new device selection screen
    /// </summary>
    public class CustomDeviceSelectorTTDesignPlugin : CustomDeviceSelectorPlugin
    {
        /// <summary>
        /// Gets or sets if the "Easy Select option is included in the control
        /// </summary>
        public bool IncludeEasySelectOption { get; set; }
        /// <summary>
        /// Gets or sets if the "TT Design option is included in the control
        /// </summary>
        public bool IncludeTTDesignOption { get; set; }

        /// <summary>
        /// Creates the new CustomDeviceSelectorTTDesignControl instance that is used in the plugin
        /// </summary>
        protected override void CreateNewCustomDeviceSelectorControlInstance()
        {
            // Each Initialise action replaces the control with a fresh instance, so any control
            // returned earlier by GetControl no longer receives later settings.
            CustomDeviceSelectorControl = new CustomDeviceSelectorTTDesignControl();
        }

        /// <summary>
        /// The base creates the control and wires its events; the include flags must be copied
        /// after that and before InitialiseDefaults so the defaults see them.
        /// </summary>
        protected override void DoInitialise(IDSPluginAction action, IDSPluginActionResponse response)
        {
            base.DoInitialise(action, response);
            ((CustomDeviceSelectorTTDesignControl)CustomDeviceSelectorControl).IncludeEasySelectOption = IncludeEasySelectOption;
            ((CustomDeviceSelectorTTDesignControl)CustomDeviceSelectorControl).IncludeTTDesignOption = IncludeTTDesignOption;
            // Called only here, after the flags are set, so the control builds its options from
            // the final flag values.
            CustomDeviceSelectorControl.InitialiseDefaults();
        }
    }
}
