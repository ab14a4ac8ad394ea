using System;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Forms.WPF
{
    public partial class DeviceSelectionWindow
    {
        ///<summary>
        /// The device selection.
        ///</summary>
        public DeviceTypeSelection Selection { set; get; }

        ///<summary>
        /// Application Info Manager -> Helps set up the command sets and the item support.
        ///</summary>
        public ApplicationInformationPluginManager ApplicationInfoPluginManager { get; set; }

        ///<summary>
        /// Set interface language.
        ///</summary>
        public string Language { set; get; }

        ///<summary>
        /// Set interface Appearance.
        ///</summary>
        public string Appearance { set; get; }

        ///<summary>
        /// Allows item profile to open devices directly. 
        ///</summary>
        public bool QuickCreateMode { set; get; }

        ///<summary>
        /// Constructor.
        ///</summary>
        public DeviceSelectionWindow()
        {
            InitializeComponent();
            // Selection is never null after construction, because HandleSelectionMade writes into
            // it without checking.
            Selection = new DeviceTypeSelection();
        }

        ///<summary>
        /// This initialialises the window and also passes the DocDevPlugin.
        ///</summary>
        ///<param name="deviceSelectionPlugin"></param>
        public void Initialise(IDSPlugin deviceSelectionPlugin)
        {
            // deviceSelectionPlugin must not be null, since nothing below checks it. Language and
            // QuickCreateMode must be set before this call, because they are read during
            // initialisation. ApplicationInfoPluginManager is needed later for broadcast and
            // custom-selector requests.
            DeviceSelectionPlugin = deviceSelectionPlugin;
            InitialiseDeviceSelectorPlugin();
            InitialiseDeviceSelectorPluginControl();
        }

        ///<summary>
        /// This is were the DocDev Plugin is set.
        ///</summary>
        private IDSPlugin DeviceSelectionPlugin { get; set; }

        /// <summary>
        /// Sets the plugin control on the DeviceSelectionWindow. Any plugin control should appear in 
        /// this window.
        /// </summary>
        private void InitialiseDeviceSelectorPluginControl()
        {
            //Creates the action.
            var initialiseDeviceSelectorPluginAction = DeviceSelectionPlugin.CreateAction("GetControl");

            //Set the response as a control.
            System.Windows.Controls.Control control = DeviceSelectionPlugin.PerformAction(initialiseDeviceSelectorPluginAction)
                              .GetResponseDataValue("Control", null) as System.Windows.Controls.Control;

            //Add the control to the DeviceSelectionWindows grid.
            this.grdMain.Children.Add(control);
            // SetActive is sent only after the control has been placed in the grid.
            DeviceSelectionPlugin.PerformAction("SetActive");
        }

        /// <summary>
        /// This initialises the plugin, calling the plugins initialize function.
        /// </summary>
        private void InitialiseDeviceSelectorPlugin()
        {
            // The handler is attached before Initialise runs, so actions raised during
            // initialisation are handled.
            DeviceSelectionPlugin.ActionOccurred += new EventHandler<DSPluginActionEventArgs>(deviceSelectorPlugin_ActionOccurred);
            DeviceSelectionPlugin.Language = this.Language;
            IDSPluginAction deviceSelectorPluginAction = DeviceSelectionPlugin.CreateAction("Initialise");
            deviceSelectorPluginAction.SetActionDataValue("InformationManager", InformationManager.GetInstance());
            deviceSelectorPluginAction.SetActionDataValue("TaskPaneManager", OBTaskPaneManager.GetInstance());
            deviceSelectorPluginAction.SetActionDataValue("QuickCreateMode", QuickCreateMode);
            DeviceSelectionPlugin.PerformAction(deviceSelectorPluginAction);

        }

        private void deviceSelectorPlugin_ActionOccurred(object sender, DSPluginActionEventArgs e)
        {
            HandlePluginAction(e.Action);
        }

        ///<summary>
        /// This catches the action and returns the the HandleAction functions with the action and the action's response.
        ///</summary>
        ///<param name="action"></param>
        private void HandlePluginAction(IDSPluginAction action)
        {

            switch (action.ActionType)
            {
                case "RequestClose":
                    Hide();
                    action.Response.Result = ActionResult.Success;
                    break;
                case "RequestBroadcast":
                    // The broadcast is forwarded to the manager as if one of its own plugins had
                    // raised it.
                    ApplicationInfoPluginManager.SimulatePluginRaisingAction(action);
                    break;
                case "ReportSelectionMade":
                    HandleSelectionMade(action, action.Response);
                    break;
                case "RequestCustomDeviceSelectionPlugin":
                    HandleRequestCustomDeviceSelectionPlugin(action, action.Response);
                    break;
            }
        }

        /// <summary>
        /// Return custom device selection plugin, if any.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="response"></param>
        private void HandleRequestCustomDeviceSelectionPlugin(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // The first plugin that answers Success with HasCustomPlugin true and a non-null
            // Plugin wins, and the search stops there. If none does, the result is still Success
            // but no "Plugin" value is set. Missing input values are passed on as empty strings,
            // and the DeviceType value is sent under the key "Device".
            foreach (IDSPlugin plugin in ApplicationInfoPluginManager.Plugins)
            {
                IDSPluginAction request = plugin.CreateAction("GetCustomDeviceSelectorPlugin");
                request.SetActionDataValue("Device", action.GetActionDataValue("DeviceType", "") as string);
                request.SetActionDataValue("DocumentType", action.GetActionDataValue("DocumentType", "") as string);
                request.SetActionDataValue("DeviceParameter", action.GetActionDataValue("DeviceParameter", "") as string);
                IDSPluginActionResponse requestResponse = plugin.PerformAction(request);

                // HasCustomPlugin must be stored as a bool, otherwise the cast throws.
                if (requestResponse.Result == ActionResult.Success && (bool)requestResponse.GetResponseDataValue("HasCustomPlugin", false))
                {
                    var foundPlugin = requestResponse.GetResponseDataValue("Plugin", null) as IDSPlugin;

                    if (foundPlugin != null)
                    {
                        response.SetResponseDataValue("Plugin", foundPlugin);
                        break;
                    }
                }
            }
            response.Result = ActionResult.Success;
        }

        ///<summary>
        /// This controls what happens when the close event is raised.
        ///</summary>
        ///<param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (DeviceSelectionPlugin != null)
            {
                // The plugin is asked for its control again and that control is removed from the
                // grid. A WPF element can have only one logical parent, so this frees the same
                // instance to be hosted elsewhere. It only works if the plugin returns the same
                // control each time.
                var deviceSelectorPluginAction = DeviceSelectionPlugin.CreateAction("GetControl");
                System.Windows.Controls.Control control = DeviceSelectionPlugin.PerformAction(deviceSelectorPluginAction)
                                  .GetResponseDataValue("Control", null) as System.Windows.Controls.Control;
                if (control != null)
                {
                    this.grdMain.Children.Remove(control);
                }
                // The plugin outlives the window: its later actions go to the next window only.
                DeviceSelectionPlugin.ActionOccurred -= deviceSelectorPlugin_ActionOccurred;
            }
        }

        ///<summary>
        /// This is used when the make a selection action occurs.
        ///</summary>
        ///<param name="action"></param>
        ///<param name="response"></param>
        private void HandleSelectionMade(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // Every field is overwritten. Values missing from the action become null, and
            // ActionType is always AddNew.
            Selection.DeviceType = action.GetActionDataValue("SelectedDevice") as string;
            Selection.DeviceTypeDisplayName = action.GetActionDataValue("DeviceTypeDisplayName") as string;
            Selection.DocumentType = action.GetActionDataValue("DocumentType") as string;
            Selection.DeviceTypeShortDisplayName = action.GetActionDataValue("DeviceTypeShortDisplayName") as string;
            Selection.DeviceTypeParameters = action.GetActionDataValue("DeviceTypeParameters", null) as IList<string>;
            Selection.ActionType = DeviceSelectionActionType.AddNew;
            action.Response.Result = ActionResult.Success;
        }
    }
}
