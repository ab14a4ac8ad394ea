using MELTAZA.ELNOREN.Data;
using System;
using System.Windows.Controls;

namespace MELTAZA.ELNOREN.Plugins
{
    /// <summary>
    /// DSPlugin for the CustomDeviceSelectorControl compatibility with the v7 CAF core
    /// </summary>
    public abstract class CustomDeviceSelectorPlugin : DSPlugin
    {
        /// <summary>
        /// Creates a new control instance from the derived class type. This type of control is then used in the plugin
        /// </summary>
        protected abstract void CreateNewCustomDeviceSelectorControlInstance();

        /// <summary>
        /// Gets or sets the custom device selector control
        /// </summary>
        protected CustomDeviceSelectorControl CustomDeviceSelectorControl { get; set; }

        /// <summary>
        /// executes the plugin action with the specified arguments
        /// </summary>
        /// <param name="action">The action and data for the plugin to execute</param>
        /// <returns>The response from the action</returns>
        protected override IDSPluginActionResponse Do(IDSPluginAction action)
        {
            // The base gets the first chance to handle the action; a non-default Result means it
            // was already handled and is passed through as is.
            IDSPluginActionResponse response = base.Do(action);

            if (response.Result == default(ActionResult))
            {
                // Action types not listed here leave the response exactly as the base returned it.
                switch (action.ActionType)
                {
                    case "GetControl":
                        // This needs Initialise to have run first; otherwise the host gets a null
                        // control.
                        DoGetControl(action, response);
                        break;

                    case "Initialise":
                        DoInitialise(action, response);
                        break;

                    // The translations are only stored here; a control that already exists does
                    // not get them, so this must come before Initialise to reach it.
                    case "InitialiseTranslations":
                        DoInitialiseTranslations(action, response);
                        break;

                    case "GetSelection":
                        DoGetSelection(action, response);
                        break;
                }
            }

            return response;
        }

        /// <summary>
        /// Performs the device selector initialise translations action
        /// </summary>
        /// <param name="action">The action to perform</param>
        /// <param name="response">The response to be updated from the action</param>
        private void DoInitialiseTranslations(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // If the action carries no Translations entry, the current value is the fallback, so
            // earlier translations are kept.
            Translations = action.GetActionDataValue("Translations", Translations) as ITranslationsBindableWrapper;
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Performs the device selector get selection action
        /// </summary>
        /// <param name="action">The action to perform</param>
        /// <param name="response">The response to be updated from the action</param>
        private void DoGetSelection(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // This reads the control directly and would throw if Initialise has not created it
            // yet.
            response.SetResponseDataValue("SelectedDevice", CustomDeviceSelectorControl.SelectedDevice);
            // The same device value is also returned under DocumentType for hosts that read that
            // key.
            response.SetResponseDataValue("DocumentType", CustomDeviceSelectorControl.SelectedDevice);
            response.SetResponseDataValue("DeviceTypeDisplayName", CustomDeviceSelectorControl.DeviceTypeDisplayName);
            response.SetResponseDataValue("DeviceTypeShortDisplayName", CustomDeviceSelectorControl.DeviceTypeShortDisplayName);
            response.SetResponseDataValue("DeviceTypeParameters", CustomDeviceSelectorControl.DeviceTypeParameters);
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Performs the device selector initialise action
        /// </summary>
        /// <param name="action">The action to perform</param>
        /// <param name="response">The response to be updated from the action</param>
        protected virtual void DoInitialise(IDSPluginAction action, IDSPluginActionResponse response)
        {
            // The derived class must assign CustomDeviceSelectorControl here; the following lines
            // assume it is not null.
            CreateNewCustomDeviceSelectorControlInstance();

            // The handler goes onto the new instance only; an earlier instance keeps its own
            // subscription.
            CustomDeviceSelectorControl.ActionOccurred += CustomDeviceSelectorControl_ActionOccurred;
            CustomDeviceSelectorControl.Translations = Translations;

            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Raises the action Occurred event on instance
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The EventArgs containing the action data</param>
        private void CustomDeviceSelectorControl_ActionOccurred(object sender, DSPluginActionEventArgs e)
        {
            // The control's action is sent on to the plugin's own listeners with the plugin as the
            // sender, so the host never deals with the control directly.
            OnActionOccurred(new DSPluginActionEventArgs(e.Action));
        }

        /// <summary>
        /// Performs the device selector get control action
        /// </summary>
        /// <param name="action">The action to perform</param>
        /// <param name="response">The response to be updated from the action</param>
        private void DoGetControl(IDSPluginAction action, IDSPluginActionResponse response)
        {
            response.SetResponseDataValue("Control", GetControl());
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Gets the control that is rendered on the view
        /// </summary>
        /// <returns>The device selector control</returns>
        protected virtual Control GetControl()
        {
            // Null until Initialise has run.
            return CustomDeviceSelectorControl;
        }
    }
}
