namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// DSPlugin for the Paula device selector: the amputation level picks the options the control shows.
    /// </summary>
    public class CustomDeviceSelectorPaulaPlugin : CustomDeviceSelectorPlugin
    {
        /// <summary>
        /// Gets or sets the amputation level (SD, TH, ED, TR, WD, PH, ...) the control starts from
        /// </summary>
        public string AmputationLevel { get; set; }

        protected override void CreateNewCustomDeviceSelectorControlInstance()
        {
            CustomDeviceSelectorControl = new CustomDeviceSelectorPaulaControl();
        }

        /// <summary>
        /// The level is copied before InitialiseDefaults, as the control's defaults read it.
        /// </summary>
        protected override void DoInitialise(IDSPluginAction action, IDSPluginActionResponse response)
        {
            base.DoInitialise(action, response);
            ((CustomDeviceSelectorPaulaControl)CustomDeviceSelectorControl).AmputationLevel = AmputationLevel;
            CustomDeviceSelectorControl.InitialiseDefaults();
        }
    }
}
