using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Data.Models;
using MELTAZA.ELNOREN.Plugins;
using System;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The requests of the document editor that the legacy editor wrapper (063) makes: orders,
    /// progress, plugin groups, printing, help and plugin validity.
    /// </summary>
    public partial class DocumentEditor
    {
        /// <summary>
        /// True from the host's PrepareForClose until the close is cancelled.
        /// </summary>
        protected bool IsClosing { get; set; }

        /// <summary>
        /// When set, the validation icon is hidden while the editor is active.
        /// </summary>
        public bool HideValidationIconByDefaultWhenActive { get; set; }

        /// <summary>
        /// Sets the order group ID of a new order from the editor's related content; editors with
        /// their own group rules override it.
        /// </summary>
        protected virtual void UpdateOrderGroupIDFromRelatedContent(IOrder order)
        {
        }

        /// <summary>
        /// A new order object from the host.
        /// </summary>
        protected IOrder RequestOrderInstance()
        {
            IDSPluginActionResponse response = this.RaiseRequest(this.CreatePluginAction("RequestOrderInstance"));
            return response == null ? null : response.GetResponseDataValue("OrderInstance", null) as IOrder;
        }

        /// <summary>
        /// Asks the host to send the order of the related job and company; true when it was sent.
        /// </summary>
        protected bool SendOrder(IOrder order)
        {
            this.UpdateOrderGroupIDFromRelatedContent(order);
            IDSPluginAction action = this.CreatePluginAction("SendOrder");
            action.SetActionDataValue("Order", order);
            action.SetActionDataValue("JobInfoItem", this.RelatedJobItem);
            action.SetActionDataValue("CompanyInfoItem", this.RelatedCompanyItem);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        /// <summary>
        /// Asks the host to show the summary of the order.
        /// </summary>
        protected void ShowOrderSummary(IOrder order)
        {
            IDSPluginAction action = this.CreatePluginAction("ShowOrderSummary");
            action.SetActionDataValue("Order", order);
            this.RaiseRequest(action);
        }

        /// <summary>
        /// Shows the text (and the progress) in the host's status bar.
        /// </summary>
        protected void ReportProgress(string statusText)
        {
            this.ReportProgress(statusText, 0, 0);
        }

        protected void ReportProgress(string statusText, int current, int total)
        {
            IDSPluginAction action = this.CreatePluginAction("ReportProgress");
            action.SetActionDataValue("StatusBarText", statusText);
            action.SetActionDataValue("CurrentProgress", (double)current);
            action.SetActionDataValue("MaximumProgress", (double)total);
            this.OnActionOccurred(new DSPluginActionEventArgs(action));
        }

        /// <summary>
        /// Asks the host to save every plugin of this editor's group.
        /// </summary>
        protected bool RequestSavePluginGroup(SaveMode saveMode)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestSave");
            action.SetActionDataValue("Scope", "Group");
            action.SetActionDataValue("GroupName", this.GroupName);
            action.SetActionDataValue("SaveMode", (short)saveMode);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        /// <summary>
        /// Asks the host to close every plugin of this editor's group.
        /// </summary>
        protected bool RequestClosePluginGroup(bool discardChanges)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestClose");
            action.SetActionDataValue("Scope", "Group");
            action.SetActionDataValue("GroupName", this.GroupName);
            action.SetActionDataValue("DiscardChanges", discardChanges);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success;
        }

        /// <summary>
        /// The plugin of the given name in the given group; null when none.
        /// </summary>
        public IDSPlugin RequestPluginByName(string groupName, string pluginName)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestPlugin");
            action.SetActionDataValue("TargetGroupID", groupName);
            action.SetActionDataValue("TargetName", pluginName);
            IDSPluginActionResponse response = this.RaiseRequest(action);
            return response != null && response.Result == ActionResult.Success ? response.GetResponseDataValue("Plugin") as IDSPlugin : null;
        }

        /// <summary>
        /// Asks the host to activate the plugin of the given name in the given group.
        /// </summary>
        protected bool RequestActivatePluginByName(string groupName, string pluginName)
        {
            IDSPlugin plugin = this.RequestPluginByName(groupName, pluginName);
            return plugin != null && this.RequestActivatePlugin(plugin);
        }

        /// <summary>
        /// All plugins of the host's plugin manager.
        /// </summary>
        protected IList<IDSPlugin> RequestPluginList()
        {
            return this.RequestPlugins();
        }

        /// <summary>
        /// The validity the plugin's editor reports, with its messages added to userMessages.
        /// </summary>
        protected ValidityStatus RequestPluginValidityStatus(IDSPlugin plugin, IUserMessages userMessages)
        {
            IDSPluginAction action = plugin.CreateAction("GetStatus");
            action.SetActionDataValue("CheckEditorValidity", true);
            if (userMessages != null)
            {
                action.SetActionDataValue("UserMessages", userMessages);
            }
            IDSPluginActionResponse response = plugin.PerformAction(action);
            return response != null && response.Result == ActionResult.Success
                ? (ValidityStatus)response.GetResponseDataValue("EditorValidity", ValidityStatus.Valid)
                : ValidityStatus.NotValidated;
        }

        /// <summary>
        /// Asks the host to print the given print sections (flags) of this editor's application.
        /// </summary>
        protected void RequestPrint(IList<string> flags)
        {
            IDSPluginAction action = this.CreatePluginAction("RequestPrint");
            action.SetActionDataValue("AppName", this.AppName);
            action.SetActionDataValue("Flags", flags);
            this.RaiseRequest(action);
        }

        /// <summary>
        /// Asks the host to show the help topic of the application (or help file).
        /// </summary>
        protected void ContextHelpRequest(string appName, string topic)
        {
            IDSPluginAction action = this.CreatePluginAction("ContextHelpRequest");
            action.SetActionDataValue("AppName", appName);
            action.SetActionDataValue("Topic", topic);
            this.RaiseRequest(action);
        }
    }
}
