using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// DSPlugin for the CustomDeviceSelectorControl compatibility with the v7 CAF core.
    /// Sample UI for new device selection screen
    /// </summary>
    public class CustomDeviceSelectorTFDesignPlugin : CustomDeviceSelectorPlugin
    {
        /// <summary>
        /// Creates the new CustomDeviceSelectorTFDesignControl instance that is used in the plugin
        /// </summary>
        protected override void CreateNewCustomDeviceSelectorControlInstance()
        {
            // Derived initialise code casts the control to this type, so a different type here
            // would cause an invalid-cast error.
            CustomDeviceSelectorControl = new CustomDeviceSelectorTFDesignControl();
        }

        /// <summary>
        /// Gets or sets if the "Easy Select option is included in the control
        /// </summary>
        public bool IncludeEasySelectOption { get; set; }
        /// <summary>
        /// Gets or sets if the "TF Design option is included in the control
        /// </summary>
        public bool IncludeTFDesignOption { get; set; }

        /// <summary>
        /// The value is copied to the control during Initialise; changing it later has no effect
        /// until the next Initialise.
        /// </summary>
        public bool IsProductionMode { get; set; }

        /// <summary>
        /// Performs the device selector initialise action
        /// </summary>
        /// <param name="action">The action to perform</param>
        /// <param name="response">The response to be updated from the action</param>
        protected override void DoInitialise(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // The base creates and wires the control; the casts below depend on that instance
            // existing and being the TF design type.
            base.DoInitialise(action, response);
            ((CustomDeviceSelectorTFDesignControl)CustomDeviceSelectorControl).IncludeEasySelectOption = IncludeEasySelectOption;
            ((CustomDeviceSelectorTFDesignControl)CustomDeviceSelectorControl).IncludeTFDesignOption = IncludeTFDesignOption;
            ((CustomDeviceSelectorTFDesignControl)CustomDeviceSelectorControl).IsProductionMode = IsProductionMode;
            // Must run after the three flags above are copied so the defaults reflect production
            // mode and the enabled options.
            CustomDeviceSelectorControl.InitialiseDefaults();
        }
    }
}
