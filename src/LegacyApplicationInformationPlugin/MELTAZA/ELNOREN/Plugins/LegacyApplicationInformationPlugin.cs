using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Forms.Controls.WPF;
using MELTAZA.ELNOREN.Forms.WPF;
using MELTAZA.ELNOREN.Printing;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Plugins {
    /// <summary>
    /// MEF exports the class under the IDSPlugin contract, and the importing side can read the
    /// metadata pairs without creating an instance. The PluginIndex metadata value is the same
    /// 1000.00 that the PluginIndex property returns, so changing one without the other makes the
    /// two disagree.
    /// </summary>
    [Export(typeof(IDSPlugin))]
    [ExportMetadata("PluginCategory", "ApplicationInformation")]
    [ExportMetadata("PluginIndex", 1000.00)]
    public class LegacyApplicationInformationPlugin : LegacyApplicationInformationPluginBase {

        /// <summary>
        /// Outcome of LaunchLegacyEditorsDetailedResponse. DoOpenDefaultDocument handles
        /// PasswordReq, Cancelled and Failed explicitly. Any other value, including PasswordFail
        /// and NoApplication, reaches its branch that reports success and sets StopSearch. Failed
        /// is the starting value, so a launch that returns without setting anything else counts as
        /// failed.
        /// </summary>
        protected enum LaunchedStatus { Failed, Success, PasswordReq, PasswordFail, NoApplication, Cancelled }
        /// <summary>
        /// Editor entries read from the PKD files. CreateLegacyEditorInstanceFromDefinition
        /// searches this list by exact editor name and version to find the directory, DLL and class
        /// to load. It reads the list without a null check, so editors can only be created after
        /// UpdateLegacyApplicationInformation has assigned it.
        /// </summary>
        protected IList<LegacyEditorDefinition> LegacyEditorDefinitions { get; set; }
        /// <summary>
        /// Application entries read from the PKD files, installed or not; queries that only care
        /// about installed applications filter on IsInstalled. Each entry's SupportedDevices list
        /// is filled by SetAssociatedDeviceIndications right after reading, and that list decides
        /// which devices an application can be added to. The property stays null until a PKD root
        /// folder is found.
        /// </summary>
        protected IList<LegacyApplicationDefinition> LegacyApplicationDefinitions { get; set; }
        /// <summary>
        /// Holds the modal window opened by ShowCustomSelectionPlugin. This lets
        /// customDeviceSelectionPlugin_ActionOccurred, which only receives the plugin's event, set
        /// the window's DialogResult and close it. Each call replaces the reference, so only one
        /// selection window is tracked at a time.
        /// </summary>
        protected Window CustomDeviceSelectionWindow { get; set; }
        /// <summary>
        /// Created on first use by EnsureJobTypeMappingsInitialised and then reused. It keeps query
        /// state between calls: callers clear it with ClearCurrentQuery, set inputs, run an Update
        /// method and read the results back from its properties. Values such as
        /// ContentDefinitionLegacyAppName therefore reflect whichever query ran last.
        /// </summary>
        protected LegacyJobTypeMappingManager LegacyJobTypeMappingManager { get; set; }

        /// <summary>
        /// Result of the first GetAboutPlugins call; later calls return this same list until one
        /// passes forceReload. It is stored even when no application definitions were available at
        /// that time.
        /// </summary>
        private IList<IDSPlugin> cachedAboutPlugins = null;

        protected override bool HandleDefaultLegacyPlugins { get { return true; } }

        public override double PluginIndex {
            get { return 1000.00; }
        }
        protected override string TextDBPath {
            get { return @"DS6.dat"; }
        }

        public override string DisplayName {
            get { return "Legacy Data Station Application Manager"; }
        }
        public override string Name {
            get { return "LegacyApplicationInformationPlugin"; }
        }
        /// <summary>
        /// "LegacyApp" is the fallback when a content definition has no LegacyDeviceType. It is
        /// written as AppName by the three methods here that add content definitions, and it forms
        /// the prefix of the database connection setting IDs. ShowContent compares against the same
        /// text as a literal, so changing this value alone would stop that match.
        /// </summary>
        public override string ApplicationName {
            get { return "LegacyApp"; }
        }

        /// <summary>
        /// Lets the base class build the wrappers, then configures each one and stores a shared
        /// compatibility form in the proxy state. The returned list is the base result itself, with
        /// no wrappers added or removed. LaunchLegacyEditorsDetailedResponse calls this before
        /// SetLegacyEditorProperties and InitialiseLegacyEditors, so these settings are in place
        /// before the editors are initialised.
        /// </summary>
        protected override IList<LegacyEditorWrapperPlugin> WrapLegacyEditors(IDataBlobProxy dataBlobProxy, IList<IEditor> legacyEditors, bool defaultLegacyHandling = false) {
            var result = base.WrapLegacyEditors(dataBlobProxy, legacyEditors, defaultLegacyHandling);

            // Ensure the 'BD4X-like' original event order is retained
            // (handling of B1 combines Patient and Job properties)
            foreach (var editorWrapper in result) {
                var action = editorWrapper.CreateAction("SetLegacyProperties");
                action.SetActionDataValue("EnsureDS5EventOrder", true);
                editorWrapper.PerformAction(action);
            }

            // The form returned here is stored under the key "CompatibilityOwnerForm" in the Root
            // category and tagged "AppInfoPlugin", after every wrapper has received its
            // event-order setting.
            System.Windows.Forms.Form compatibilityShadowForm = EnsureCompatibilityShadowFormInitialised();

            // Ensure the 'shadow form' exists, and use this in the process
            // this allows dialogs and so on to work
            dataBlobProxy.SetStateValue("CompatibilityOwnerForm", compatibilityShadowForm, Category.Root, "AppInfoPlugin");

            return result;
        }

        protected override bool CheckLegacyEditorRequiresRealDataBlob(IEditor legacyEditor) {
            return base.CheckLegacyEditorRequiresRealDataBlob(legacyEditor);
        }

        /// <summary>
        /// Quick create is offered when at least one PKD application definition is marked
        /// installed; with no definitions read yet the answer is false.
        /// </summary>
        protected override bool CheckQuickCreateSupport() {
            if (LegacyApplicationDefinitions == null) return false;

            var supportedLegacyApp = LegacyApplicationDefinitions.FirstOrDefault(x => x.IsInstalled);
            return (supportedLegacyApp != null);
        }
        /// <summary>
        /// Starts from the base answer and only ever turns false into true. The three view editors
        /// named below get real historical data blobs even when the base class would not give them;
        /// every other editor, and a null editor, keeps the base answer. Example: the base returns
        /// false for "TTViewEditor", so the result becomes true and a log entry records the
        /// override.
        /// </summary>
        protected override bool CheckLegacyEditorRequiresRealHistoricalDataBlob(IEditor legacyEditor) {
            bool result = base.CheckLegacyEditorRequiresRealHistoricalDataBlob(legacyEditor);

            // a bit of a special case to make Hip Sockets work with Limb Statistics data
            if (!result && legacyEditor != null) {
                if (legacyEditor.MyName == "TFSocketViewEditor" || legacyEditor.MyName == "TTViewEditor" || legacyEditor.MyName == "TRViewEditor") {
                    result = true;
                    OBLogger.WriteOBLog("Compatibility - Real Historical DataBlob", "Telling proxy to return real historical datablobs to " + legacyEditor.MyName + " to work around Limb Statistics issue (#3480)", 0);
                }
            }

            return result;
        }

        /// <summary>
        /// After the base properties are set, the device type stored on the content definition (or
        /// ApplicationName when none is stored) loses its "DS5_" and is compared with a fixed list.
        /// For listed applications every wrapper receives a SuppressStatusBar action. Example:
        /// "DS5_Paula" becomes "Paula", which is listed, so each wrapper's status bar is
        /// suppressed. "DS5_EasySelect" becomes "EasySelect", which is not listed, so nothing is
        /// sent.
        /// </summary>
        protected override void SetLegacyEditorProperties(IInformationItem contentDefinitionItem, IList<LegacyEditorWrapperPlugin> legacyEditorWrappers, bool defaultLegacyHandling) {
            base.SetLegacyEditorProperties(contentDefinitionItem, legacyEditorWrappers, defaultLegacyHandling);

            string legacyAppName = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyDeviceType, ApplicationName);
            // String.Replace removes every occurrence of "DS5_", not only a leading one; the same
            // stripping is used wherever this class turns a device type into an application name.
            legacyAppName = legacyAppName.Replace("DS5_", "");

            foreach (IDSPlugin editorWrapper in legacyEditorWrappers) {
                switch (legacyAppName) {
                    case "X-Soft":
                    case "CSoft":
                    case "C-Soft":
                    case "ElbowSoft":
                    case "Paula":
                    case "Ted":
                    case "MovoPaula":
                    case "GARMENIX":
                    case "MyolinoSoft":
                        editorWrapper.PerformAction("SuppressStatusBar");
                        break;
                }
            }

        }

        /// <summary>
        /// Custom actions are dispatched only when the base class left the response as
        /// NotPerformed, so an action type the base already handles never reaches these handlers.
        /// Unknown action types fall through, and the base response is returned as it is.
        /// </summary>
        override protected IDSPluginActionResponse Do(IDSPluginAction action) {
            IDSPluginActionResponse response = base.Do(action);

            // Handle custom actions
            if (response.Result == ActionResult.NotPerformed) {
                switch (action.ActionType) {
                    case LegacyAppStrings.ProcessImportedDataActionType:
                        DoProcessImportedData(action, response);
                        break;
                    case LegacyAppStrings.ProcessDataSilentlyActionType:
                        DoProcessDataSilently(action, response);
                        break;
                    case LegacyAppStrings.GetWarningMessagesActionType:
                        DoGetWarningMessages(action, response);
                        break;
                    case LegacyAppStrings.PerformWarningActionActionType:
                        DoPerformWarningAction(action, response);
                        break;
                    case LegacyAppStrings.CheckAndPromptForNewDeviceTypeActionType:
                        DoCheckAndPromptForNewDeviceType(action, response);
                        break;
                }
            }

            return response;
        }

        /// <summary>
        /// Reports the application name currently held by the mapping manager. Because the manager
        /// keeps the state of its last query, the value is the one left by the most recent call
        /// that set it, such as GetProposedEditorsForContentDefinition. Straight after creation it
        /// is whatever the manager starts with.
        /// </summary>
        private void DoGetOriginalApplicationName(IDSPluginAction action, IDSPluginActionResponse response) {
            EnsureJobTypeMappingsInitialised();
            if (LegacyJobTypeMappingManager != null) {
                string appName = LegacyJobTypeMappingManager.ContentDefinitionLegacyAppName;
                response.Result = ActionResult.Success;
                response.SetResponseDataValue(PluginDataStrings.AppName, appName);
                OBLogger.WriteOBLog("DoGetOriginalApplicationName", "AppName = " + appName, 0);
            }
            else {
                response.Result = ActionResult.Failed;
                OBLogger.WriteOBLog("DoGetOriginalApplicationName", "LegacyJobTypeMappingMAnager = null", 0);
            }
        }

        /// <summary>
        /// Looks up the job named in the action and calls PromptForNewDeviceType with skipping
        /// disabled. A missing GUID or an unknown job leaves the response exactly as the base
        /// produced it. A true prompt result gives Success plus an "Updated" flag and a detail
        /// text; false or null gives Failed with a cancellation text. The detail is logged in every
        /// case, including when it was never set here.
        /// </summary>
        private void DoCheckAndPromptForNewDeviceType(IDSPluginAction action, IDSPluginActionResponse response) {
            Guid jobGuid = (Guid)action.GetActionDataValue(PluginDataStrings.JobGUIDKey, Guid.Empty);
            if (jobGuid != Guid.Empty) {
                IInformationItem jobInfo = InformationManager.GetItem(jobGuid);
                if (jobInfo != null) {
                    bool updated = false;
                    bool? result = PromptForNewDeviceType(jobInfo, out updated, false);
                    // A null prompt result, which stands for a skip, is folded into false here and
                    // so reported as a cancelled prompt.
                    if ((bool)(result ?? false)) {
                        response.Result = ActionResult.Success;
                        if (updated) {
                            response.ResponseDetail = "User has accepted a device level";
                        }
                        else {
                            response.ResponseDetail = "No update was required";
                        }
                        response.SetResponseDataValue("Updated", updated);
                    }
                    else {
                        response.Result = ActionResult.Failed;
                        response.ResponseDetail = "User cancelled the prompt";
                    }
                }
            }
            OBLogger.WriteOBLog("CheckAndPromptForNewDeviceType", response.ResponseDetail, 0);
        }

        /// <summary>
        /// Only the tag "UnsupportedApps" is acted on; that is the message ID DoGetWarningMessages
        /// gives its single clickable message. Any other tag leaves the response untouched, so the
        /// base result stands.
        /// </summary>
        private void DoPerformWarningAction(IDSPluginAction action, IDSPluginActionResponse response) {
            string actionTag = action.GetActionDataValue(PluginDataStrings.MessageIDKey, "") as string;
            if (actionTag == "UnsupportedApps") {
                OpenEvvoDorWebSite();
                response.Result = ActionResult.Success;
            }
        }

        /// <summary>
        /// Opens a download page through the shell's handler for web addresses. The second address
        /// is chosen only when Language equals the lowercase string "deutsch" exactly; any other
        /// value, including other capitalisations, keeps the first address.
        /// </summary>
        private void OpenEvvoDorWebSite() {
            System.Uri uri = new System.Uri("http://www.vendor.example/en/download/obds");
            if (this.Language == "deutsch") {
                uri = new System.Uri("http://www.vendor.example/de/download/obds");
            }
            try {
                // An exception from starting the handler is shown to the user in a message box and
                // not rethrown, so DoPerformWarningAction still reports success afterwards.
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
            catch (System.Exception ex) {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Builds at most one warning message listing the applications that UnsupportedAppDetection
        /// reports. Example with names A and B: the translated header with ":" and a newline, then
        /// a tab and A, a newline, a tab and B, then a newline and the translated footer. The
        /// message is written under index 0 with count 1, ID "UnsupportedApps" and a clickable
        /// flag, which routes clicks to DoPerformWarningAction. The result is Success either way;
        /// with nothing found, not even the count key is written.
        /// </summary>
        private void DoGetWarningMessages(IDSPluginAction action, IDSPluginActionResponse response) {
            var unsupportedAppsList = UnsupportedAppDetection.DetectUnsupportedApps();
            if (unsupportedAppsList != null && unsupportedAppsList.Count > 0) {
                var msgText = GetTranslation(800100, "The following applications are not supported by Data Station 6") + ":" + Environment.NewLine;
                // Joining with newline plus tab indents every name after the first; the tab
                // prepended on the next step indents the first one as well.
                var appList = string.Join(Environment.NewLine + "\t", unsupportedAppsList);
                appList = "\t" + appList;
                msgText += appList;
                msgText = msgText + Environment.NewLine + GetTranslation(800101, "Please go to www.vendor.example/support to check for updated versions of these applications");
                response.SetResponseDataValue(PluginDataStrings.MsgCountKey, 1);
                response.SetResponseDataValue(PluginDataStrings.MsgKeyPrefix + 0, msgText);
                response.SetResponseDataValue(PluginDataStrings.MsgIDKeyPrefix + 0, "UnsupportedApps");
                response.SetResponseDataValue(PluginDataStrings.MsgHasActionIfClickedKeyPrefix + 0, true);
            }
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Base initialisation runs first, then the PKD files are read, so
        /// LegacyApplicationDefinitions is available to everything called after initialisation. The
        /// extra file-system logging is switched on only when the log severity level is below 1,
        /// the same threshold this class uses to decide whether to write its detailed log lines.
        /// </summary>
        override protected void InitialiseAdditional() {
            base.InitialiseAdditional();

            UpdateLegacyApplicationInformation();

            if (OBLogger.LogSeverityLevel < 1) {
                OBFileUtilities.SDTSLoggingActive = true;
            }
        }

        /// <summary>
        /// Registers three information item types under fixed GUIDs after the base types, whatever
        /// the base result was; the base result is returned unchanged. "B1Data" is the type
        /// GetLegacyAppNameFromB1Info and GetLegacyAppDeviceParamsFromB1Info ask for when they read
        /// the B1Specification item, so those lookups depend on this registration.
        /// </summary>
        override protected bool InitialiseInformationItemTypes() {
            bool result = base.InitialiseInformationItemTypes();

            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("5C858865-13E1-43E4-A5FF-4E6EEBB8500D"), "B1Data");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("A8027EF0-764F-42BF-BB8A-6DD1BA736477"), "EditorData");
            InformationManager.InformationTypeProvider.AddInformationItemType(new Guid("877CAF97-34C4-4225-9F17-E4284CF3A85E"), "Measurements");

            return result;
        }

        /// <summary>
        /// Keeps whatever the base wrote and adds PrefersClassicKey = true unconditionally, so this
        /// plugin always reports a preference for classic mode.
        /// </summary>
        override protected void DoGetDSModePreference(IDSPluginAction action, IDSPluginActionResponse response) {
            base.DoGetDSModePreference(action, response);
            response.SetResponseDataValue(PluginDataStrings.PrefersClassicKey, true); ;
        }

        /// <summary>
        /// Describes one smart group per device or parameter combination that the installed
        /// applications support. Each group writes four keys (GUID, name, display name, content
        /// checker) suffixed with the running index smartGroupCount, which then increases by one,
        /// and "Count" holds the total at the end. Example: with DS5_CSoft and DS5_Paula supported,
        /// CSoft takes index 0, the six groups of the Paula block take 1 to 6, and Count is 7. The
        /// fixed order of the checks decides which index each group gets.
        /// </summary>
        override protected void DoGetSupportedSmartGroups(IDSPluginAction action, IDSPluginActionResponse response) {
            base.DoGetSupportedSmartGroups(action, response);

            // Try to determine the ammount of Smartgroups to create
            int smartGroupCount = 0;
            // The list holds both "DS5_"-prefixed application entries and plain device indications
            // such as "ULProsTH"; the checks below only look for the prefixed entries.
            IList<string> supportedDevicesList = GetSupportedDevices();

            // Determine what groups should be present and set them up
            if (supportedDevicesList.Contains("DS5_CSoft")) {
                // Display names use translation 24002 with the %JobType% placeholder replaced by a
                // fixed label, which for this group is "C-Soft" although the device entry is
                // "DS5_CSoft".
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("B0781C0E-3FEB-4CC4-B1C7-2494C8456309"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "CSoft");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "C-Soft"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_CSoft"));
                smartGroupCount++;
            }

            // The device entry is "DS5_GARMENIX", but the group is named and displayed as
            // "AxonSoft", the same name GetDeviceTypeDisplayName and GetDeviceTypeShortDisplayName
            // use for this type.
            if (supportedDevicesList.Contains("DS5_GARMENIX")) {
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("6BD9BEE3-1CF3-4F76-AAB7-53E9E1DB1ABA"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "AxonSoft");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "AxonSoft"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_GARMENIX"));
                smartGroupCount++;
            }

            if (supportedDevicesList.Contains("DS5_X-Soft")) {
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("77178A67-9AA6-497D-889A-8E32F5E59E85"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "X-Soft");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "X-Soft"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_X-Soft"));
                smartGroupCount++;
            }

            if (supportedDevicesList.Contains("DS5_MyolinoSoft")) {
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("65474EBE-B83A-4D46-B59E-324981FD048E"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "MyolinoSoft");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "MyolinoSoft"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_MyolinoSoft"));
                smartGroupCount++;
            }

            if (supportedDevicesList.Contains("DS5_ElbowSoft")) {
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("914AF4D3-048A-4931-A9D0-C99BD1446E6F"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "ElbowSoft");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "ElbowSoft"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_ElbowSoft"));
                smartGroupCount++;
            }

            // This GUID is the same value used below for the "TF" group of DS5_EasySelect, and the
            // TTDesign GUID next is the same as the EasySelect "TT" group's, while their names and
            // checkers differ.
            if (supportedDevicesList.Contains("DS5_TFDesign")) {
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("157D449E-82F1-4F74-A685-BF166A57FD49"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "TFDesign");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "TF"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_TFDesign"));
                smartGroupCount++;
            }

            if (supportedDevicesList.Contains("DS5_TTDesign")) {
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("58FF4A73-BF91-43BF-B3BA-E03F80B537BB"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "TTDesign");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "TT"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_TTDesign"));
                smartGroupCount++;
            }

            // One installed EasySelect application yields six groups, one per parameter. Each
            // checker is built with the device type and one parameter, and the parameter set
            // matches the values GetIconIDForLegacyDeviceType tests for this device type.
            if (supportedDevicesList.Contains("DS5_EasySelect")) {
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("F12D2913-9CAA-4DA1-AB0D-36A408B69C11"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "HD");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "HD"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_EasySelect", "HD"));
                smartGroupCount++;
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("157D449E-82F1-4F74-A685-BF166A57FD49"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "TF");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "TF"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_EasySelect", "TF"));
                smartGroupCount++;
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("85E76688-6672-42E9-B543-531F2C67E133"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "KD");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "KD"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_EasySelect", "KD"));
                smartGroupCount++;
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("58FF4A73-BF91-43BF-B3BA-E03F80B537BB"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "TT");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "TT"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_EasySelect", "TT"));
                smartGroupCount++;
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("7A645AA5-E202-41EA-8466-D97659B39995"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "AD");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "AD"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_EasySelect", "AD"));
                smartGroupCount++;
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("9DFF02BF-67D6-44D0-9E99-ED8123C14AB9"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "PF");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "PF"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker("DS5_EasySelect", "PF"));
                smartGroupCount++;
            }

            // Any of the three applications triggers this block once, even when two or all three
            // are installed, so the six groups are never duplicated. Their checkers receive all
            // three device types, so jobs from any of these applications share the same groups.
            if (supportedDevicesList.Contains("DS5_Paula") ||
                supportedDevicesList.Contains("DS5_MovoPaula") ||
                supportedDevicesList.Contains("DS5_Ted")) {

                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("6682F3CC-6AC7-43EE-96BB-18E363D0789A"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "SD");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "SD"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker(new string[] { "DS5_Paula", "DS5_MovoPaula", "DS5_Ted" }, "SD"));
                smartGroupCount++;
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("90B809DB-E8E8-4AD0-ABCB-C798F93F4371"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "TH");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "TH"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker(new string[] { "DS5_Paula", "DS5_MovoPaula", "DS5_Ted" }, "TH"));
                smartGroupCount++;
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("42BC099B-47B9-4CFA-8CE8-124C26E698C3"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "ED");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "ED"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker(new string[] { "DS5_Paula", "DS5_MovoPaula", "DS5_Ted" }, "ED"));
                smartGroupCount++;
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("B5C8CF0F-66B7-4831-8589-3B4D72D4D9C3"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "TR");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "TR"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker(new string[] { "DS5_Paula", "DS5_MovoPaula", "DS5_Ted" }, "TR"));
                smartGroupCount++;
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("02366716-6514-4952-8561-F8467F7FFD44"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "WD");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "WD"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker(new string[] { "DS5_Paula", "DS5_MovoPaula", "DS5_Ted" }, "WD"));
                smartGroupCount++;
                response.SetResponseDataValue(PluginDataStrings.SmartGroupGUIDKeyPrefix + smartGroupCount, new Guid("762DD58F-107D-4458-8E1A-4CBA265EFB05"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupNameKeyPrefix + smartGroupCount, "PH");
                response.SetResponseDataValue(PluginDataStrings.SmartGroupDisplayNameKeyPrefix + smartGroupCount, GetTranslation(24002, "My %JobType% patients").Replace("%JobType%", "PH"));
                response.SetResponseDataValue(PluginDataStrings.SmartGroupContentCheckerKeyPrefix + smartGroupCount, new LegacySmartGroupContentChecker(new string[] { "DS5_Paula", "DS5_MovoPaula", "DS5_Ted" }, "PH"));
                smartGroupCount++;
            }

            // Set the total ammount of Smart Groups to set up
            response.SetResponseDataValue("Count", (int)smartGroupCount);
        }

        /// <summary>
        /// Dispatches on the import type. "BD4XFile" and "BD5File" use the defaults: stop at the
        /// first failure, no immediate save, no progress. "DS5DB" continues past failures, saves
        /// each content definition as soon as it is made, and reports progress. Any other type, or
        /// a missing item list, does nothing and reports Success. The outcome is the value
        /// ProcessImportedDS5Job returns, which in the continuing mode is the result of the last
        /// job only.
        /// </summary>
        private void DoProcessImportedData(IDSPluginAction action, IDSPluginActionResponse response) {
            string importType = (action.GetActionDataValue(PluginDataStrings.ImportTypeKey, "") as string);
            IList<IInformationItem> importedItems = (action.GetActionDataValue(PluginDataStrings.ImportedItemsKey, null) as IList<IInformationItem>);
            bool actionResult = true;
            if (importedItems != null) {
                if (importType == "BD4XFile") {
                    actionResult = ProcessImportedDS5Job(importedItems, response, importType);
                }
                else if (importType == "BD5File") {
                    actionResult = ProcessImportedDS5Job(importedItems, response, importType);
                }
                else if (importType == "DS5DB") {
                    actionResult = ProcessImportedDS5Job(importedItems, response, importType, false, true);
                }
            }
            if (actionResult) {
                response.Result = ActionResult.Success;
            }
            else {
                response.Result = ActionResult.Failed;
            }
        }

        /// <summary>
        /// Treats every import type the same way: continue after failures, save immediately, and
        /// report no progress. With no item list the action still reports Success.
        /// </summary>
        private void DoProcessDataSilently(IDSPluginAction action, IDSPluginActionResponse response) {
            string importType = (action.GetActionDataValue(PluginDataStrings.ImportTypeKey, "") as string);
            IList<IInformationItem> importedItems = (action.GetActionDataValue(PluginDataStrings.ImportedItemsKey, null) as IList<IInformationItem>);
            bool actionResult = true;
            if (importedItems != null) {
                actionResult = ProcessImportedDS5Job(importedItems, response, importType, false, true, true);
            }
            if (actionResult) {
                response.Result = ActionResult.Success;
            }
            else {
                response.Result = ActionResult.Failed;
            }
        }

        /// <summary>
        /// Processes each imported item whose type name is "Job" and returns the result of the last
        /// one processed. In cancel mode the first failure sets "CancelImporting" in the response
        /// and stops the loop. Example: three jobs where the second fails in cancel mode, so the
        /// first is processed, "CancelImporting" is set, the third is never touched and false is
        /// returned. With no jobs the result stays true.
        /// </summary>
        private bool ProcessImportedDS5Job(IList<IInformationItem> importedItems, IDSPluginActionResponse response, string importType, bool cancelOnFailure = true, bool saveContentDefinitionsImmediately = false, bool silentReporting = false) {
            bool result = true;

            // Where is lazy, so the filter runs once for Count and again for the loop; the items
            // themselves are not copied.
            var jobItems = importedItems.Where(x => x.ItemType.Name == "Job");

            int count = jobItems.Count();
            OBLogger.WriteOBLog("Process Imported Data", "Imported from " + importType + " -- " + count + " Job items being processed by LegacyAppInfoPlugin", 0);

            int i = 0;

            foreach (IInformationItem jobInfoItem in jobItems) {
                // Progress is shown only when saving immediately and not silent. Example: with
                // count 5 and i = 1, the text is the translated message, then " (2/5): " and the
                // job ID, and i and count go along as position and total.
                if (saveContentDefinitionsImmediately && !silentReporting) ReportProgress(GetTranslation(10414, "The import is still running") + " (" + (i + 1) + "/" + count + "): " + jobInfoItem.ID, i, count);

                // The single-job overload is called with ignoreFailedProcessing true. A job
                // without a matching content definition but with a Metadata item therefore counts
                // as success and is only flagged for later processing. False comes back only when
                // the owner list, or both the match and the Metadata item, are missing.
                result = ProcessImportedDS5Job(jobInfoItem, saveContentDefinitionsImmediately, true);
                if (!result) {
                    if (cancelOnFailure) {
                        OBLogger.WriteOBLog("Process Imported Data", "Import failed for some items, cancelling the import", 2);
                        response.SetResponseDataValue("CancelImporting", true);
                        break;
                    }
                    else {
                        OBLogger.WriteOBLog("Process Imported Data", "Import failed for some items, but continuing with the import", 2);
                    }
                }

                i++;
            }

            // A call with null text and zero counts follows the loop, under the same condition as
            // the progress reports, to end the progress reporting started above.
            if (saveContentDefinitionsImmediately && !silentReporting) ReportProgress(null, 0, 0);

            return result;
        }

        /// <summary>
        /// Derives and attaches a content definition for one imported job from the editors recorded
        /// as data owners. The owner list is taken from the job's "LegacyBlobOwners" item or, when
        /// that is absent, from the only "LegacyContent" sub item. Without an owner list the method
        /// returns false and touches nothing. On success the Metadata flag
        /// RequiresImportPostProcessing is cleared. On failure it is set, so
        /// DelayedProcessImportedJobIfNecessary can retry when the job is opened.
        /// </summary>
        private bool ProcessImportedDS5Job(IInformationItem jobInfoItem, bool saveContentDefinitionsImmediately, bool ignoreFailedProcessing = false) {
            bool result = false;

            // Now find the right contentdefinition
            OBLogger.WriteOBLog("Process Imported Data", "Processing: " + jobInfoItem, 0);

            IList<LegacyEditorDefinition> matchingApplications = new List<LegacyEditorDefinition>();

            IInformationItem legacyBlobOwnersItem = jobInfoItem.GetItem("LegacyBlobOwners", "LegacyBlobOwners");
            if (legacyBlobOwnersItem == null) {
                List<IInformationItem> formerContentTypes = new List<IInformationItem>();
                // Sub items are compared by the string form of their ItemType; with zero or
                // several "LegacyContent" items no owner list is chosen and the method returns
                // false.
                foreach (IInformationItem subItem in jobInfoItem.SubItems.Values) {
                    if (subItem.ItemType.ToString() == "LegacyContent") {
                        formerContentTypes.Add(subItem);
                    }
                }

                if (formerContentTypes.Count == 1) {
                    legacyBlobOwnersItem = formerContentTypes[0].GetItem("LegacyBlobOwners", "LegacyBlobOwners");
                }
            }

            IInformationItem metadataItem = jobInfoItem.GetItem("Metadata", "Metadata");

            if (legacyBlobOwnersItem != null) {
                string editorName = null;
                string editorVersion = null;

                // The owner item's properties are populated before its "LegacyBlobOwner" children
                // are searched and read.
                legacyBlobOwnersItem.EnsurePropertiesArePopulated();

                IList<IInformationItem> items = legacyBlobOwnersItem.FindMatchingItems(null, "LegacyBlobOwner");

                foreach (IInformationItem item in items) {
                    // the 'TFCreateFromFax' editor has no effect on which job is launched,
                    // but would prevent resolving which content definition to use, so it is ignored

                    editorName = item.GetValueAsString("EditorName", "");
                    editorVersion = item.GetValueAsString("EditorVersion", "");
                    // Missing EditorName or EditorVersion values become empty strings, so an owner
                    // entry without them still produces a definition that takes part in the
                    // mapping query.
                    LegacyEditorDefinition legacyEditorDefinition = new LegacyEditorDefinition(editorName, editorVersion);

                    if (legacyEditorDefinition.EditorName == "TFCreateFromFax") {
                        OBLogger.WriteOBLog("Process Imported Data", "Ignoring Legacy Job Owner: " + legacyEditorDefinition + " (has no effect on which job we launch, and ignoring this prevents us having to create lots more configurations)", 0);
                        continue;
                    }

                    OBLogger.WriteOBLog("Process Imported Data", "Legacy Job Owner: " + legacyEditorDefinition, 0);
                    matchingApplications.Add(legacyEditorDefinition);
                }

                // ignoreFailedProcessing is passed on so that an unmatched job during an import
                // does not produce the "Cannot find job type" progress message.
                IInformationItem contentDefinition = CreateContentDefinitionFromLegacyJobOwners(jobInfoItem, matchingApplications, ignoreFailedProcessing);
                if (contentDefinition != null) {
                    OBLogger.WriteOBLog("Process Imported Data", "Added content definition: " + contentDefinition, 0);

                    result = true;

                    if (metadataItem != null) {
                        // Clearing the flag means a later DoOpenDefaultDocument does not run the
                        // delayed processing again for this job.
                        metadataItem.SetValue("RequiresImportPostProcessing", false);
                        result = true;
                    }

                    if (saveContentDefinitionsImmediately) {
                        // The content definition is saved before the Metadata item, both with the
                        // same flags, and only when the caller asked for immediate saving.
                        this.RequestSaveInformationItem(contentDefinition, false, true);

                        if (metadataItem != null) {
                            this.RequestSaveInformationItem(metadataItem, false, true);
                        }
                    }

                    // keep track of which app an order was created by
                    foreach (var orderInfo in jobInfoItem.FindMatchingItems(null, PropertyStrings.OrderDataType, false, false)) {
                        // Orders that already carry an OrderedByApp value are left alone; empty
                        // ones get the application name the mapping manager holds after the
                        // successful query just made.
                        if (string.IsNullOrEmpty(orderInfo.GetValueAsString(PropertyStrings.OrderedByApp, string.Empty))) {
                            string appName = LegacyJobTypeMappingManager.ContentDefinitionLegacyAppName;
                            orderInfo.SetValue(PropertyStrings.OrderedByApp, appName);
                        }
                    }
                }
                // no matching content definition - flag the job for later post-processing
                else if (metadataItem != null) {
                    // The job stays without a content definition and is marked for delayed
                    // processing. It counts as success only when the caller asked to ignore failed
                    // processing, and the Metadata item is saved only when immediate saving was
                    // requested.
                    metadataItem.SetValue("RequiresImportPostProcessing", true);

                    if (ignoreFailedProcessing) result = true;

                    if (saveContentDefinitionsImmediately) {
                        this.RequestSaveInformationItem(metadataItem, false, true);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Turns the editors recorded for a job into a content definition by running the shared
        /// mapping manager up to three times. The passes run in the order the log texts describe:
        /// installed application of the matching version, installed application of another version,
        /// then a non-installed application. A null or empty owner list returns null without
        /// touching the manager. On a match, an existing content definition with the resolved ID
        /// under the job is reused rather than overwritten; otherwise a new one is created and
        /// filled in.
        /// </summary>
        private IInformationItem CreateContentDefinitionFromLegacyJobOwners(IInformationItem jobInfoItem, IList<LegacyEditorDefinition> legacyJobOwners, bool ignoreFailedProcessing = false) {
            IInformationItem contentDefinition = null;

            if (legacyJobOwners != null && legacyJobOwners.Count > 0) {
                string contentDefinitionID = "";
                string deviceType = "";
                string appVersion = "";
                IList<string> deviceParams = new List<string>();

                EnsureJobTypeMappingsInitialised();
                // The previous query is cleared and a copy of the owner list is handed over.
                // Results from an earlier call cannot mix into this one, and later changes to the
                // caller's list do not reach the manager.
                LegacyJobTypeMappingManager.ClearCurrentQuery();
                LegacyJobTypeMappingManager.LegacyEditorDefinitions = new List<LegacyEditorDefinition>(legacyJobOwners);

                bool updateSucceeded = LegacyJobTypeMappingManager.UpdateContentDefinitionFromLegacyEditors(true, false);
                if (updateSucceeded) {
                    if (OBLogger.LogSeverityLevel < 1) {
                        OBLogger.WriteOBLog("Creating Content Definition", "For installed application: " + LegacyJobTypeMappingManager.ContentDefinitionID + " - " + LegacyJobTypeMappingManager.ContentDefinitionLegacyDeviceType + " - " + LegacyJobTypeMappingManager.ContentDefinitionLegacyAppVersion, 0);
                    }
                }
                if (!updateSucceeded) {
                    // Each later pass runs only after every earlier pass failed, so the first
                    // successful pass decides which content definition values are read below.
                    updateSucceeded = LegacyJobTypeMappingManager.UpdateContentDefinitionFromLegacyEditors(true, true);
                    if (updateSucceeded) {
                        if (OBLogger.LogSeverityLevel < 1) {
                            OBLogger.WriteOBLog("Creating Content Definition", "Falling back to application of different version: " + LegacyJobTypeMappingManager.ContentDefinitionID + " - " + LegacyJobTypeMappingManager.ContentDefinitionLegacyDeviceType + " - " + LegacyJobTypeMappingManager.ContentDefinitionLegacyAppVersion, 0);
                        }
                    }
                }
                if (!updateSucceeded) {
                    updateSucceeded = LegacyJobTypeMappingManager.UpdateContentDefinitionFromLegacyEditors(false, false);
                    if (updateSucceeded) {
                        if (OBLogger.LogSeverityLevel < 1) {
                            OBLogger.WriteOBLog("Creating Content Definition", "Falling back to non-installed application: " + LegacyJobTypeMappingManager.ContentDefinitionID + " - " + LegacyJobTypeMappingManager.ContentDefinitionLegacyDeviceType + " - " + LegacyJobTypeMappingManager.ContentDefinitionLegacyAppVersion, 0);
                        }
                    }
                }

                if (updateSucceeded) {
                    contentDefinitionID = LegacyJobTypeMappingManager.ContentDefinitionID;
                    deviceType = LegacyJobTypeMappingManager.ContentDefinitionLegacyDeviceType;
                    appVersion = LegacyJobTypeMappingManager.ContentDefinitionLegacyAppVersion;
                    // The results are read from the manager straight away because its properties
                    // change with the next query; the parameter list is copied for the same
                    // reason.
                    deviceParams = new List<string>(LegacyJobTypeMappingManager.ContentDefinitionDeviceParams);

                    // validating whether GUID already in place -- don't overwrite
                    IInformationItem existingContentDefinition = null;

                    if (jobInfoItem != null) {
                        // Looked up by the resolved content definition ID and type, so importing
                        // the same job twice reuses the item instead of adding a second one. With
                        // a null job the lookup is skipped and a new item is created.
                        existingContentDefinition = jobInfoItem.GetItem(contentDefinitionID, "ContentDefinition");
                    }

                    if (existingContentDefinition == null) {
                        contentDefinition = CreateContentDefinitionItem(jobInfoItem, contentDefinitionID, deviceType, null, false);
                        // TargetsDS6 is set false. LaunchLegacyEditorsDetailedResponse refuses
                        // content whose TargetsDS6 is true when default legacy handling is
                        // requested, so this keeps imported content launchable that way.
                        contentDefinition.SetValue(PropertyStrings.TargetsDS6, false);
                        contentDefinition.SetValue(PropertyStrings.LegacyDeviceType, deviceType);
                        contentDefinition.SetValue(PropertyStrings.LegacyAppVersion, appVersion);
                        SetDeviceTypeParams(contentDefinition, deviceParams);
                        // IsCustom becomes true only for the four device types CheckDeviceIsCustom
                        // lists, and only when the resolved parameters include "SocketDesign".
                        contentDefinition.SetValue(PropertyStrings.IsCustom, CheckDeviceIsCustom(deviceType, deviceParams));
                        OBLogger.WriteOBLog("Created Content Definition", "Content definition created for legacy editors: " + contentDefinition, 0);
                    }
                    else {
                        contentDefinition = existingContentDefinition;
                        OBLogger.WriteOBLog("Content Definition Already Exists", "Already existing content definition -- not overwritten: " + existingContentDefinition, 0);
                    }
                }
                else {
                    // Builds a readable list for the log. Example: owners EdA 1.0 and EdB 2.1 give
                    // "EdA 1.0, EdB 2.1, " with the trailing separator kept.
                    string badEditors = "";
                    foreach (var item in legacyJobOwners) {
                        badEditors += item.EditorName + " " + item.EditorVersion + ", ";
                    }

                    OBLogger.WriteOBLog("Error Creating Content Definition", "Could not find matching content definition for specified legacy editors: " + badEditors, 2);

                    // The user-facing progress message appears only when failures are not being
                    // ignored; the import loops pass ignore and so only log.
                    if (!ignoreFailedProcessing) {
                        ReportProgress(GetTranslation(99702, "Cannot find job type") + " (" + badEditors + ")");
                    }
                }
            }

            return contentDefinition;
        }

        /// <summary>
        /// After the base handling, a default content definition is added for the new job from the
        /// document type and device parameters carried by the action. Nothing is added when the job
        /// cannot be found or when the document type is exactly "TFDesign";
        /// AddDefaultDocumentsForLegacyJob then applies its own checks on top.
        /// </summary>
        override protected void DoInformJobAdded(IDSPluginAction action, IDSPluginActionResponse response) {
            base.DoInformJobAdded(action, response);

            IInformationItem jobInfoItem = InformationManager.GetItem((Guid)action.GetActionDataValue(PluginDataStrings.JobGUIDKey, Guid.Empty));
            IList<string> deviceTypeParams = (action.GetActionDataValue(PluginDataStrings.DeviceTypeParametersKey, null) as IList<string>);
            string documentType = (action.GetActionDataValue(PluginDataStrings.DocumentTypeKey, null) as string);

            if (jobInfoItem != null && documentType != "TFDesign") {
                AddDefaultDocumentsForLegacyJob(jobInfoItem, deviceTypeParams, documentType);
            }
        }

        /// <summary>
        /// Every wrapper receives the application name taken from the content definition's device
        /// type with "DS5_" removed, falling back to ApplicationName when no device type is stored.
        /// Example: "DS5_MyolinoSoft" gives "MyolinoSoft".
        /// </summary>
        override protected void SetLegacyAppName(IInformationItem contentDefinitionItem, IList<LegacyEditorWrapperPlugin> legacyEditorWrappers) {
            string legacyAppName = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyDeviceType, ApplicationName);
            legacyAppName = legacyAppName.Replace("DS5_", "");
            foreach (LegacyEditorWrapperPlugin editorWrapper in legacyEditorWrappers) {
                SetApplicationNameInPlugin(legacyAppName, editorWrapper);
            }
        }

        /// <summary>
        /// Adds a content definition for a legacy job under four conditions: definitions are
        /// loaded, the document type is non-empty, the job has a device ancestor, and some
        /// application definition, installed or not, is named as the document type minus "DS5_".
        /// The new item's ID, Type and LegacyDeviceType are all the document type. It is not saved
        /// here, and null is returned when any condition fails.
        /// </summary>
        private IInformationItem AddDefaultDocumentsForLegacyJob(IInformationItem jobItem, IList<string> deviceTypeParameters, string documentType) {
            IInformationItem documentInfoItem = null;

            if (LegacyApplicationDefinitions != null && !String.IsNullOrEmpty(documentType) && jobItem != null) {
                IInformationItem deviceInfoItem = jobItem.FindAncestorOfType(PropertyStrings.DeviceDataType);
                if (deviceInfoItem != null) {
                    string appName = documentType.Replace("DS5_", "");

                    LegacyApplicationDefinition legacyApplicationDefinition = LegacyApplicationDefinitions.FirstOrDefault(x => x.AppName == appName);
                    if (legacyApplicationDefinition != null) {
                        documentInfoItem = InformationManager.AddItem(jobItem, documentType, PropertyStrings.ContentDefinitionDataType);
                        documentInfoItem.SetValue(PropertyStrings.Type, documentType);
                        documentInfoItem.SetValue(PropertyStrings.AppName, ApplicationName);
                        documentInfoItem.SetValue(PropertyStrings.LegacyDeviceType, documentType);

                        // Only EasySelect and the Paula family get a parameter-specific icon ID.
                        // For others the value is null, no IconID is stored, and
                        // GetIconForContentDefinition falls back to the device type.
                        string iconID = GetIconIDForLegacyDeviceType(documentType, deviceTypeParameters);
                        if (!String.IsNullOrEmpty(iconID)) {
                            documentInfoItem.SetValue(PropertyStrings.IconID, iconID);
                        }

                        documentInfoItem.SetValue(PropertyStrings.IsCustom, CheckDeviceIsCustom(documentType, deviceTypeParameters));

                        SetDeviceTypeParams(documentInfoItem, deviceTypeParameters);

                        if (legacyApplicationDefinition != null) {
                            documentInfoItem.SetValue(PropertyStrings.LegacyAppVersion, legacyApplicationDefinition.AppVersion);
                        }
                        if (OBLogger.LogSeverityLevel < 1) {
                            OBLogger.WriteOBLog("ContentDefinition for Legacy Job Created", documentInfoItem.ToString(), 0);
                        }

                        RefreshAndExpandSelectedViewableItem();
                    }
                }
            }

            return documentInfoItem;
        }

        /// <summary>
        /// Picks an icon ID from the first matching parameter in a fixed order, so the order of the
        /// checks settles ties. Example: DS5_EasySelect with "TF" and "SocketDesign" gives
        /// "DS5_TF", and a list holding both "HD" and "TF" gives "DS5_HD". Other device types, or
        /// no matching parameter, give null. "TC" is only recognised for the Paula family.
        /// </summary>
        private string GetIconIDForLegacyDeviceType(string deviceType, IList<string> deviceTypeParameters) {
            string result = null;

            // Icons based on parameters
            if (deviceType == "DS5_EasySelect") {
                if (deviceTypeParameters.Contains("HD")) {
                    result = "DS5_HD";
                }
                else if (deviceTypeParameters.Contains("TF")) {
                    result = "DS5_TF";
                }
                else if (deviceTypeParameters.Contains("KD")) {
                    result = "DS5_KD";
                }
                else if (deviceTypeParameters.Contains("TT")) {
                    result = "DS5_TT";
                }
                else if (deviceTypeParameters.Contains("AD")) {
                    result = "DS5_AD";
                }
                else if (deviceTypeParameters.Contains("PF")) {
                    result = "DS5_PF";
                }
            }
            else if (deviceType == "DS5_Paula" ||
                deviceType == "DS5_MovoPaula" ||
                deviceType == "DS5_Ted") {
                if (deviceTypeParameters.Contains("SD")) {
                    result = "DS5_SD";
                }
                else if (deviceTypeParameters.Contains("TH")) {
                    result = "DS5_TH";
                }
                else if (deviceTypeParameters.Contains("ED")) {
                    result = "DS5_ED";
                }
                else if (deviceTypeParameters.Contains("TR")) {
                    result = "DS5_TR";
                }
                else if (deviceTypeParameters.Contains("WD")) {
                    result = "DS5_WD";
                }
                else if (deviceTypeParameters.Contains("PH")) {
                    result = "DS5_PH";
                }
                else if (deviceTypeParameters.Contains("TC")) {
                    result = "DS5_TC";
                }
            }

            return result;
        }

        /// <summary>
        /// A device counts as custom only when its type is one of the four listed and its
        /// parameters contain "SocketDesign". Example: DS5_TTDesign with "TT", "SocketDesign" and
        /// "ComponentSelection" gives true. DS5_EasySelect with "SocketDesign" gives false because
        /// the type is not listed. DeviceCanBeCustom lists the same four types without looking at
        /// parameters.
        /// </summary>
        private bool CheckDeviceIsCustom(string deviceType, IList<string> deviceTypeParameters) {
            bool result = false;

            if (deviceType == "DS5_TFDesign" ||
                deviceType == "DS5_TTDesign" ||
                deviceType == "DS5_Paula" ||
                deviceType == "DS5_MovoPaula") {
                if (deviceTypeParameters.Contains("SocketDesign")) {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds a content definition for a job created from B1 data. The application is derived
        /// from the B1 specification on the job's device and must be installed; otherwise nothing
        /// is added and null is returned. Unlike the other add methods, this one stores the
        /// indication, marks the item CreatedByB1, and saves it immediately.
        /// </summary>
        private IInformationItem AddDefaultDocumentsForLegacyB1Job(string contentType, string contentTypeIndicator, IInformationItem jobItem,  IList<string> deviceTypeParameters) {
            IInformationItem documentInfoItem = null;

            if (LegacyApplicationDefinitions != null && jobItem != null &&
                jobItem.FindAncestorOfType(PropertyStrings.DeviceDataType) != null) {
                string appName = GetLegacyAppNameFromB1Info(jobItem);
                OBLogger.WriteOBLog("AddDefaultDocumentsForLegacyB1Job", "LegacyAppInfoPlugin - App Name from B1 Info: " + appName, 0);
                if (appName != null) {
                    LegacyApplicationDefinition legacyApplicationDefinition = LegacyApplicationDefinitions.FirstOrDefault(x => (x.AppName == appName && x.IsInstalled));
                    if (legacyApplicationDefinition != null) {
                        documentInfoItem = InformationManager.AddItem(jobItem, contentType, PropertyStrings.ContentDefinitionDataType);
                        documentInfoItem.SetValue(PropertyStrings.Type, contentType);
                        documentInfoItem.SetValue(PropertyStrings.AppName, ApplicationName);
                        documentInfoItem.SetValue(PropertyStrings.Indication, contentTypeIndicator);

                        // The stored device type is rebuilt by putting "DS5_" in front of the
                        // derived name, the form GetSupportedDevices and the icon and print
                        // lookups compare against. Example: derived "TTDesign" becomes
                        // "DS5_TTDesign".
                        string legacyApplicationShortName = "DS5_" + appName;
                        documentInfoItem.SetValue(PropertyStrings.LegacyDeviceType, legacyApplicationShortName);

                        documentInfoItem.SetValue(PropertyStrings.CreatedByB1, true);
                        SetDeviceTypeParams(documentInfoItem, deviceTypeParameters);

                        documentInfoItem.SetValue(PropertyStrings.LegacyAppVersion, legacyApplicationDefinition.AppVersion);
                        if (OBLogger.LogSeverityLevel < 1) {
                            OBLogger.WriteOBLog("ContentDefinition for Legacy B1 Job Created", documentInfoItem.ToString(), 0);
                        }
                        RequestSaveInformationItem(documentInfoItem, false, true);
                        RefreshAndExpandSelectedViewableItem();
                    }
                }
                else {
                    OBLogger.WriteOBLog("AddDefaultDocumentsForLegacyB1Job", "LegacyAppInfoPlugin - No AppName found here -- skipping this plugin", 0);
                }
            }
            return documentInfoItem;
        }

        /// <summary>
        /// Returns the cached about plugins unless forceReload is set. Otherwise it starts from the
        /// base list, loaded without forcing, and adds one entry per installed application. The
        /// entry is a wrapper around the application's own about class when both its DLL path and
        /// class name are set. Otherwise it is a basic about plugin filled with version, display
        /// name, detail text and CE mark flag. A wrapper that cannot be created is logged and
        /// skipped, and the combined list is cached.
        /// </summary>
        protected override IList<IDSPlugin> GetAboutPlugins(bool forceReload = false) {
            if (!forceReload && cachedAboutPlugins != null) {
                return cachedAboutPlugins;
            }

            IList<IDSPlugin> aboutPlugins = base.GetAboutPlugins(false);
            if (LegacyApplicationDefinitions != null) {
                string legacyRootPath = GetLegacyOBRootPath();
                foreach (var appDef in LegacyApplicationDefinitions.Where(legacyApplicationDefinition => legacyApplicationDefinition.IsInstalled)) {
                    string aboutPluginPath = appDef.AboutPluginPath;
                    string aboutPluginClassName = appDef.AboutClassName;
                    if (!String.IsNullOrEmpty(aboutPluginPath) && !String.IsNullOrEmpty(aboutPluginClassName)) {
                        // Path.Combine returns the second part unchanged when it is an absolute
                        // path, so a rooted AboutPluginPath ignores the legacy root folder.
                        string fullAboutPluginPath = System.IO.Path.Combine(legacyRootPath, aboutPluginPath);

                        if (OBLogger.LogSeverityLevel < 1) {
                            OBLogger.WriteOBLog("GetAboutPlugins", "Creating About Wrapper for: " + fullAboutPluginPath + ":" + aboutPluginClassName, 0);
                        }

                        LegacyAboutWrapperPlugin pluginWrapper = CreateLegacyAboutWrapperPluginFromDLL(aboutPluginClassName, fullAboutPluginPath);
                        if (pluginWrapper != null) {
                            if (OBLogger.LogSeverityLevel < 1) {
                                OBLogger.WriteOBLog("GetAboutPlugins", "Successfully created About Wrapper for: " + fullAboutPluginPath + ":" + aboutPluginClassName, 0);
                            }
                            // Version and display name come from the PKD application definition
                            // and are pushed into the wrapper through a SetVersionToDisplay action
                            // before it is added to the list.
                            IDSPluginAction action = pluginWrapper.CreateAction("SetVersionToDisplay");
                            action.SetActionDataValue("AppVersion", appDef.AppVersion);
                            action.SetActionDataValue("AppName", appDef.AppDisplayName);
                            pluginWrapper.PerformAction(action);
                            // The ID uses the same "DS5_" + AppName form as the legacy device
                            // types stored on content definitions.
                            pluginWrapper.ID = "DS5_" + appDef.AppName;
                            pluginWrapper.Language = Language; // set language for the about dialog
                            aboutPlugins.Add(pluginWrapper);
                        }
                        else {
                            if (OBLogger.LogSeverityLevel < 1) {
                                OBLogger.WriteOBLog("GetAboutPlugins", "Failed to create About Wrapper for: " + fullAboutPluginPath + ":" + aboutPluginClassName, 0);
                            }
                        }
                    }
                    else {
                        // Create a legacy about plugin that just shows basic info
                        LegacyAboutPlugin legacyAboutPlugin = new LegacyAboutPlugin();
                        IDSPluginAction action = legacyAboutPlugin.CreateAction("SetVersionToDisplay");
                        action.SetActionDataValue("AppVersion", appDef.AppVersion);
                        action.SetActionDataValue("AppName", appDef.AppDisplayName);
                        action.SetActionDataValue("AppDetail", GetAppDetailForAboutDialog(appDef));
                        action.SetActionDataValue("ShowCEMark", GetAppCEMarkVisibilityForAboutDialog(appDef));
                        legacyAboutPlugin.PerformAction(action);
                        legacyAboutPlugin.ID = "DS5_" + appDef.AppName;
                        legacyAboutPlugin.Language = Language; // set language for the about dialog
                        aboutPlugins.Add(legacyAboutPlugin);
                    }
                }
            }
            cachedAboutPlugins = aboutPlugins;
            return aboutPlugins;
        }

        /// <summary>
        /// The CE mark is shown only for the four application names listed; every other name,
        /// including the spelling "C-Soft", gives false.
        /// </summary>
        private bool GetAppCEMarkVisibilityForAboutDialog(LegacyApplicationDefinition installedAppDefinition) {
            bool showCEMark = false;

            switch (installedAppDefinition.AppName) {
                case "CSoft":
                case "ElbowSoft":
                case "Paula":
                case "Ted":
                    showCEMark = true;
                    break;
            }

            return showCEMark;
        }

        /// <summary>
        /// Returns a fixed multi-line detail block followed by one identification line for the four
        /// listed applications, and an empty string for any other name. For "CSoft" the
        /// identification line is added only when the version is exactly "2.6" or "2.8"; any other
        /// version gets the block alone. Both "TED" and "Ted" select the same text.
        /// </summary>
        private string GetAppDetailForAboutDialog(LegacyApplicationDefinition installedAppDefinition) {
            string appDetail = "";

            switch (installedAppDefinition.AppName) {
                case "CSoft":
                    appDetail = "EvvoDor HealthCare Products GmbH" + Environment.NewLine +
                        "Sample Street 1" + Environment.NewLine +
                        "Exampletown" + Environment.NewLine +
                        "0000" + Environment.NewLine +
                        "Austria" + Environment.NewLine +
                        "Made in Austria" + Environment.NewLine;
                    if (installedAppDefinition.AppVersion == "2.6") appDetail += "4X180=V2.6";
                    else if (installedAppDefinition.AppVersion == "2.8") appDetail += "4X180=V2.8";
                    break;
                case "ElbowSoft":
                    appDetail = "EvvoDor HealthCare Products GmbH" + Environment.NewLine +
                        "Sample Street 1" + Environment.NewLine +
                        "Exampletown" + Environment.NewLine +
                        "0000" + Environment.NewLine +
                        "Austria" + Environment.NewLine +
                        "Made in Austria" + Environment.NewLine;
                    appDetail += "646C42=V1.4";
                    break;
                case "Paula":
                    appDetail = "EvvoDor HealthCare Products GmbH" + Environment.NewLine +
                        "Sample Street 1" + Environment.NewLine +
                        "Exampletown" + Environment.NewLine +
                        "0000" + Environment.NewLine +
                        "Austria" + Environment.NewLine +
                        "Made in Austria" + Environment.NewLine;
                    appDetail += "646C52=V1.0";
                    break;
                case "TED":
                case "Ted":
                    appDetail = "EvvoDor HealthCare Products GmbH" + Environment.NewLine +
                        "Sample Street 1" + Environment.NewLine +
                        "Exampletown" + Environment.NewLine +
                        "0000" + Environment.NewLine +
                        "Austria" + Environment.NewLine +
                        "Made in Austria" + Environment.NewLine;
                    appDetail += "646C51=V1.0";
                    break;
            }

            return appDetail;
        }

        /// <summary>
        /// Reads the B1 specification from the job's device ancestor and maps it to an application
        /// name through the string overload. B1JobType defaults to "1" when missing, and the other
        /// fields default to null. A null job, no device ancestor, or no "B1Specification" item of
        /// type "B1Data" gives null.
        /// </summary>
        private string GetLegacyAppNameFromB1Info(IInformationItem jobItem) {
            string result = null;
            if (jobItem != null) {
                IInformationItem deviceInfoItem = jobItem.FindAncestorOfType(PropertyStrings.DeviceDataType);
                if (deviceInfoItem != null) {
                    var b1InfoItem = deviceInfoItem.GetItem("B1Specification", "B1Data");
                    if (b1InfoItem != null) {
                        string b1JobType = b1InfoItem.GetValueAsString("B1JobType", "1");
                        string b1AmpLevel = b1InfoItem.GetValueAsString("B1AmputationLevel", null);
                        string b1SystemType = b1InfoItem.GetValueAsString("B1SystemType", null);
                        string b1SocketSupply = b1InfoItem.GetValueAsString("B1SocketSupply", null);
                        string b1CosmesisSupply = b1InfoItem.GetValueAsString("B1CosmesisSupply", null);
                        result = GetLegacyAppNameFromB1Info(b1JobType, b1AmpLevel, b1SystemType, b1SocketSupply, b1CosmesisSupply);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same lookup as GetLegacyAppNameFromB1Info, mapped to device parameters instead. It
        /// returns null, not an empty list, when the B1 data cannot be reached, and AddContent
        /// passes that null on as the parameter list.
        /// </summary>
        private IList<string> GetLegacyAppDeviceParamsFromB1Info(IInformationItem jobItem) {
            IList<string> result = null;
            if (jobItem != null) {
                IInformationItem deviceInfoItem = jobItem.FindAncestorOfType(PropertyStrings.DeviceDataType);
                if (deviceInfoItem != null) {
                    var b1InfoItem = deviceInfoItem.GetItem("B1Specification", "B1Data");
                    if (b1InfoItem != null) {
                        string b1JobType = b1InfoItem.GetValueAsString("B1JobType", "1");
                        string b1AmpLevel = b1InfoItem.GetValueAsString("B1AmputationLevel", null);
                        string b1SystemType = b1InfoItem.GetValueAsString("B1SystemType", null);
                        string b1SocketSupply = b1InfoItem.GetValueAsString("B1SocketSupply", null);
                        string b1CosmesisSupply = b1InfoItem.GetValueAsString("B1CosmesisSupply", null);
                        result = GetLegacyAppDeviceParamsFromB1Info(b1JobType, b1AmpLevel, b1SystemType, b1SocketSupply, b1CosmesisSupply);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps B1 values to an application name, and only job type "1" gives one. Example: level
        /// "TT" gives "TTDesign" with socket supply "SF" and "EasySelect" with "IH". Levels HD, KD,
        /// AD and PF give "EasySelect" whatever the socket supply, and the five upper levels give
        /// "Paula". Level "TF" with "IH", an unknown level or an unknown socket supply gives null,
        /// and AddDefaultDocumentsForLegacyB1Job then adds nothing.
        /// </summary>
        private string GetLegacyAppNameFromB1Info(string b1JobType, string b1AmpLevel, string b1SystemType, string b1SocketSupply, string b1CosmesisSupply) {
            string result = null;
            if (b1JobType == "1") {
                if (b1AmpLevel == "TF") {
                    if (b1SocketSupply == "IH") {
                        result = null;  // just Easyselect
                    }
                    else if (b1SocketSupply == "SF") {
                        result = "TFDesign";
                    }
                }
                else if (b1AmpLevel == "TT") {
                    if (b1SocketSupply == "IH") {
                        result = "EasySelect";  // legacy handling need this
                    }
                    else if (b1SocketSupply == "SF") {
                        result = "TTDesign";
                    }
                }
                else if (b1AmpLevel == "HD" ||
                         b1AmpLevel == "KD" ||
                         b1AmpLevel == "AD" ||
                         b1AmpLevel == "PF") {
                    result = "EasySelect";
                }
                else if (b1AmpLevel == "WD" ||
                         b1AmpLevel == "TR" ||
                         b1AmpLevel == "ED" ||
                         b1AmpLevel == "TH" ||
                         b1AmpLevel == "SD") {
                    result = "Paula";
                }
            }
            return result;
        }

        /// <summary>
        /// Builds device parameters from the same B1 values; for job type "1" the level is always
        /// the first entry, even when null. Example: "TF" with socket "SF" and cosmesis "SF" gives
        /// "TF", "SocketDesign", "ComponentSelection", "CustomCosmesis". "TR" with socket "IH" and
        /// system type S gives "TR", "ComponentSelection", S. Any other job type gives an empty
        /// list. The "SocketDesign" entry is what CheckDeviceIsCustom later tests.
        /// </summary>
        private IList<string> GetLegacyAppDeviceParamsFromB1Info(string b1JobType, string b1AmpLevel, string b1SystemType, string b1SocketSupply, string b1CosmesisSupply) {
            var result = new List<string>();
            if (b1JobType == "1") {
                result.Add(b1AmpLevel);
                if (b1AmpLevel == "TF") {
                    if (b1SocketSupply == "IH") {
                        result.Add("ComponentSelection");
                    }
                    else if (b1SocketSupply == "SF") {
                        result.Add("SocketDesign");
                        result.Add("ComponentSelection");
                        if (b1CosmesisSupply == "SF") {
                            result.Add("CustomCosmesis");
                        }
                    }
                }
                else if (b1AmpLevel == "TT") {
                    if (b1SocketSupply == "IH") {
                        result.Add("ComponentSelection");
                    }
                    else if (b1SocketSupply == "SF") {
                        result.Add("SocketDesign");
                        result.Add("ComponentSelection");
                    }
                }
                else if (b1AmpLevel == "HD" ||
                         b1AmpLevel == "KD" ||
                         b1AmpLevel == "AD" ||
                         b1AmpLevel == "PF") {
                    result.Add("ComponentSelection");
                }
                else if (b1AmpLevel == "TR") {
                    if (b1SocketSupply == "IH") {
                        result.Add("ComponentSelection");
                    }
                    else if (b1SocketSupply == "SF") {
                        result.Add("SocketDesign");
                        result.Add("ComponentSelection");
                    }
                    result.Add(b1SystemType);
                }
                else if (b1AmpLevel == "WD" ||
                         b1AmpLevel == "ED" ||
                         b1AmpLevel == "TH" ||
                         b1AmpLevel == "SD") {
                    result.Add("ComponentSelection");
                    result.Add(b1SystemType);
                }
            }
            return result;
        }

        /// <summary>
        /// The job icon is the first non-null icon among the job's content definitions, in the
        /// order FindMatchingItems returns them; with none the result is null.
        /// </summary>
        protected override ImageSource GetIconForJob(string deviceType, IInformationItem jobItem) {
            ImageSource bitmap = null;

            foreach (var contentDefinitionItem in jobItem.FindMatchingItems(null, PropertyStrings.ContentDefinitionDataType)) {
                bitmap = GetIconForContentDefinition(contentDefinitionItem);
                if (bitmap != null) break;
            }
            return bitmap;
        }

        /// <summary>
        /// Finds the application definition whose "DS5_" + AppName equals the content definition's
        /// ID and returns its display name. Installed state is not checked, and the result is null
        /// when definitions are not loaded or nothing matches.
        /// </summary>
        protected override string GetDocumentShortDisplayNameForContentDefinition(IInformationItem contentDefinitionItem) {
            string result = null;
            if (contentDefinitionItem != null && LegacyApplicationDefinitions != null) {
                LegacyApplicationDefinition applicationDefinition = LegacyApplicationDefinitions.FirstOrDefault(x => "DS5_" + x.AppName == contentDefinitionItem.ID);
                if (applicationDefinition != null) {
                    result = applicationDefinition.AppDisplayName;
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves and caches one icon per icon name. The name is the stored device type, or, for
        /// EasySelect and the Paula family, the stored IconID when present. Application icons are
        /// used only while the device type is among the supported devices; parameter icons are used
        /// regardless. Names matching neither list are written to the console and cached as null.
        /// An empty device type returns null without caching anything.
        /// </summary>
        override protected ImageSource GetIconForContentDefinition(IInformationItem contentDefinitionItem) {
            ImageSource icon = null;
            string iconName = null;
            string defaultIconName = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyDeviceType, null);

            if (!String.IsNullOrEmpty(defaultIconName)) {
                iconName = defaultIconName;
                if (defaultIconName == "DS5_EasySelect" || 
                    defaultIconName == "DS5_Paula" || 
                    defaultIconName == "DS5_MovoPaula" || 
                    defaultIconName == "DS5_Ted") {
                    iconName = contentDefinitionItem.GetValueAsString(PropertyStrings.IconID, defaultIconName);
                }

                // TryGetValue also succeeds for cached null entries, so a name once found to have
                // no image is not searched again by this instance.
                if (!this.cachedJobTypeIcons.TryGetValue(iconName, out icon)) {
                    IList<string> actualSupportedDevices = GetSupportedDevices();
                    string imageResource = null;

                    // The supported check uses the device type, not the icon name. Example:
                    // EasySelect with IconID "DS5_KD" passes through "DS5_EasySelect", finds no
                    // case in this first list, and gets its image from the parameter list below.
                    if (actualSupportedDevices.Contains(defaultIconName)) {
                        switch (iconName) {
                            case "DS5_SampleApp":
                            case "DS5_GARMENIX":
                            case "DS5_TFDesign":
                            case "DS5_TTDesign":
                            case "DS5_Paula":
                            case "DS5_MovoPaula":
                            case "DS5_Ted":
                            case "DS5_MyolinoSoft":
                            case "DS5_X-Soft":
                            case "DS5_ElbowSoft":
                            case "DS5_CSoft":
                                // Pack URI relative to the referenced assembly:
                                // "/AssemblyName;component/path" addresses a resource compiled
                                // into that assembly, here Images/<icon name>.png.
                                imageResource = "/LegacyApplicationInformationPlugin;component/Images/" + iconName + ".png";
                                break;
                        }
                    }

                    if (imageResource == null) {
                        switch (iconName) {
                            case "DS5_SampleJobType":
                            case "DS5_HD":
                            case "DS5_TF":
                            case "DS5_KD":
                            case "DS5_TT":
                            case "DS5_AD":
                            case "DS5_PF":
                            case "DS5_SD":
                            case "DS5_TH":
                            case "DS5_ED":
                            case "DS5_TR":
                            case "DS5_WD":
                            case "DS5_PH":
                            case "DS5_TC":
                            case "DS5_C-Soft":
                                imageResource = "/LegacyApplicationInformationPlugin;component/Images/" + iconName + ".png";
                                break;
                            default:
                                Console.WriteLine(iconName);
                                break;
                        }
                    }

                    if (icon == null) {
                        if (imageResource != null) {
                            // BitmapImage requires UriSource to be set between BeginInit and
                            // EndInit; the finished bitmap is stored in the cache before it is
                            // returned.
                            BitmapImage bitmap = new BitmapImage();
                            bitmap.BeginInit();
                            bitmap.UriSource = new Uri(imageResource, UriKind.Relative);
                            bitmap.EndInit();
                            this.cachedJobTypeIcons[iconName] = bitmap;
                            icon = bitmap;
                        }
                        else {
                            this.cachedJobTypeIcons[iconName] = null;
                        }
                    }
                }
            }

            return icon;
        }

        /// <summary>
        /// Example: "DS5_TFDesign" gives "TFDesign" followed by the fixed suffix, while "LLProsTF"
        /// has no prefix, produces no result here and is answered by the base class.
        /// </summary>
        override protected string GetDeviceTypeDisplayName(string deviceType) {
            string result = null;
            // GARMENIX is shown as AxonSoft. Other "DS5_" types drop the prefix and add a suffix, and
            // non-legacy types go to the base class.
            if (deviceType == "DS5_GARMENIX") {
                result = "AxonSoft for Data Station 5";
            }
            else if (deviceType.StartsWith("DS5_")) {
                result = deviceType.Replace("DS5_", "");
                result += " for Data Station 5";
            }
            if (string.IsNullOrEmpty(result)) {
                result = base.GetDeviceTypeDisplayName(deviceType);
            }
            return result;
        }

        /// <summary>
        /// Returns a short name. Two device types get fixed names, any other "DS5_" type loses the
        /// prefix and gets a short suffix, and anything that yields no name goes to the base class.
        /// Example: "DS5_Paula" gives "Paula" plus the suffix. A null device type returns null
        /// without asking the base.
        /// </summary>
        override protected string GetDeviceTypeShortDisplayName(string deviceType) {
            string result = null;
            if (deviceType != null) {
                switch (deviceType) {
                    case "DS5_GARMENIX":
                        result = "AxonSoft (DS5)";
                        break;
                    case "DS5_CSoft":
                        result = "C-Soft (DS5)";
                        break;
                    default:
                        if (deviceType.StartsWith("DS5_")) {
                            result = deviceType.Replace("DS5_", "");
                            result += " (DS5)";
                        }
                        break;
                }
                if (string.IsNullOrEmpty(result)) {
                    result = base.GetDeviceTypeShortDisplayName(deviceType);
                }
            }
            return result;
        }


        /// <summary>
        /// Builds the set of device entries the installed applications cover: for each one its
        /// "DS5_" + AppName entry and every indication in its SupportedDevices. The HashSet drops
        /// duplicates. Example: Paula and ElbowSoft installed give "DS5_Paula", the six ULPros
        /// entries and "DS5_ElbowSoft", with "ULProsTH" and "ULProsED" once. A new list is returned
        /// each call, ordered as the HashSet enumerates, and it is empty when no definitions are
        /// loaded.
        /// </summary>
        protected override IList<string> GetSupportedDevices() {
            var supportedDevices = new HashSet<string>();
            if (LegacyApplicationDefinitions != null) {
                foreach (LegacyApplicationDefinition installedAppDefinition in LegacyApplicationDefinitions) {
                    if (installedAppDefinition.IsInstalled) {
                        string appType = "DS5_" + installedAppDefinition.AppName;

                        supportedDevices.Add(appType);

                        foreach (var supportedDevice in installedAppDefinition.SupportedDevices) {
                            supportedDevices.Add(supportedDevice);
                        }
                    }
                }
            }
            return new List<string>(supportedDevices);
        }

        /// <summary>
        /// True only for an application with exactly this AppName that is also installed;
        /// GetCustomDeviceSelectorPlugin uses it to decide which options the selectors offer.
        /// </summary>
        private bool LegacyAppsInstalledInclude(string appName) {
            bool result = false;

            if (LegacyApplicationDefinitions != null) {
                var legacyAppDef = LegacyApplicationDefinitions.FirstOrDefault(x => x.AppName == appName && x.IsInstalled);
                if (legacyAppDef != null) {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Lists the AppName of each installed application without the "DS5_" prefix; the list is
        /// empty when no definitions are loaded.
        /// </summary>
        override protected IList<string> GetInstalledApplicationNames() {
            IList<string> installedApplicationNames = new List<string>();

            if (LegacyApplicationDefinitions != null) {
                foreach (LegacyApplicationDefinition installedAppDefinition in LegacyApplicationDefinitions.Where(x => x.IsInstalled)) {
                    installedApplicationNames.Add(installedAppDefinition.AppName);
                }
            }

            return installedApplicationNames;
        }

        /// <summary>
        /// Reads application and editor definitions from the PKD folder under the legacy root and
        /// also gives the reader the "JobTypes" folder. When the PKD folder does not exist, only an
        /// error is logged and both lists keep their earlier values, which are null on first start.
        /// Supported devices are attached to each application right after reading. The mapping
        /// manager copies the application list only when it is first created, so it does not see
        /// definitions read after that.
        /// </summary>
        virtual protected void UpdateLegacyApplicationInformation() {
            LegacyPKDReader pkdReader = new LegacyPKDReader();
            pkdReader.ApDefRootPath = GetLegacyApDefRootPath();
            pkdReader.PKDRootPath = GetLegacyPKDRootPath();
            if (Directory.Exists(pkdReader.PKDRootPath)) {
                OBLogger.WriteOBLog("Legacy Handling", "Reading Legacy PKD files.  Root path: " + pkdReader.PKDRootPath + " (Old ApDef Root Path: " + pkdReader.ApDefRootPath + ")", 0);
                this.LegacyApplicationDefinitions = pkdReader.GetLegacyApplicationDefinitions();
                this.LegacyEditorDefinitions = pkdReader.GetLegacyEditorDefinitions();
                if (this.LegacyApplicationDefinitions != null) {
                    OBLogger.WriteOBLog("Legacy Handling", this.LegacyApplicationDefinitions.Count + " applications referenced in PKD files, " + LegacyEditorDefinitions.Count + " editors referenced.", 0);
                    SetAssociatedDeviceIndications(LegacyApplicationDefinitions);
                }
            }
            else {
                OBLogger.WriteOBLog("Legacy Handling Error", "PKD files root path does not exist: " + pkdReader.PKDRootPath, 0);
            }
        }

        /// <summary>
        /// Replaces each definition's SupportedDevices with the fixed table below, so whatever the
        /// PKD reader put there is overwritten.
        /// </summary>
        private void SetAssociatedDeviceIndications(IList<LegacyApplicationDefinition> legacyApplicationDefinitions) {
            foreach (LegacyApplicationDefinition legacyApplicationDefinition in legacyApplicationDefinitions) {
                legacyApplicationDefinition.SupportedDevices = GetSupportedDevicesForApplication(legacyApplicationDefinition);
            }
        }

        /// <summary>
        /// Fixed table from application name to the device types it can be added to. A name not in
        /// the table gets an empty list. Such an application contributes only its "DS5_" entry to
        /// GetSupportedDevices and is never offered by LegacyApplicationCanBeAddedToJob. Spelling
        /// variants such as "CSoft" and "C-Soft" share a case.
        /// </summary>
        private IList<string> GetSupportedDevicesForApplication(LegacyApplicationDefinition legacyApplicationDefinition) {
            IList<string> deviceIndications = new List<string>();

            switch (legacyApplicationDefinition.AppName) {
                case "TFDesign":
                    deviceIndications.Add("LLProsTF");
                    break;
                case "TTDesign":
                    deviceIndications.Add("LLProsTT");
                    break;
                case "Paula":
                case "Ted":
                case "MovoPaula":
                    deviceIndications.Add("ULProsSD");
                    deviceIndications.Add("ULProsTH");
                    deviceIndications.Add("ULProsED");
                    deviceIndications.Add("ULProsTR");
                    deviceIndications.Add("ULProsWD");
                    deviceIndications.Add("ULProsPH");
                    break;
                case "GARMENIX":
                    deviceIndications.Add("ULProsIST");
                    deviceIndications.Add("ULProsSD");
                    deviceIndications.Add("ULProsTH");
                    deviceIndications.Add("ULProsED");
                    deviceIndications.Add("ULProsTR");
                    deviceIndications.Add("ULProsWD");
                    break;
                case "ElbowSoft":
                    deviceIndications.Add("ULProsTH");
                    deviceIndications.Add("ULProsED");
                    break;
                case "MyolinoSoft":
                    deviceIndications.Add("ULProsIST");
                    deviceIndications.Add("ULProsSD");
                    deviceIndications.Add("ULProsTH");
                    deviceIndications.Add("ULProsED");
                    deviceIndications.Add("ULProsTR");
                    deviceIndications.Add("ULProsWD");
                    deviceIndications.Add("ULProsPH");
                    break;
                case "C-Soft":
                case "CSoft":
                    deviceIndications.Add("LLProsTP");
                    deviceIndications.Add("LLProsHD");
                    deviceIndications.Add("LLProsTF");
                    deviceIndications.Add("LLProsKD");
                    deviceIndications.Add("LLOrthHKAFO");
                    deviceIndications.Add("LLOrthKAFO");
                    break;
                case "XSoft":
                case "X-Soft":
                case "GeniumCover":
                    deviceIndications.Add("LLProsTP");
                    deviceIndications.Add("LLProsHD");
                    deviceIndications.Add("LLProsTF");
                    deviceIndications.Add("LLProsKD");
                    break;
                case "EasySelect":
                    deviceIndications.Add("LLProsHD");
                    deviceIndications.Add("LLProsTF");
                    deviceIndications.Add("LLProsKD");
                    deviceIndications.Add("LLProsTT");
                    deviceIndications.Add("LLProsAD");
                    deviceIndications.Add("LLProsPF");
                    break;
            }

            return deviceIndications;
        }

        /// <summary>
        /// The PKD files live in the "Applications" subfolder of the legacy root.
        /// </summary>
        virtual protected string GetLegacyPKDRootPath() {
            return Path.Combine(GetLegacyOBRootPath(), @"Applications");
        }

        /// <summary>
        /// The "JobTypes" subfolder is passed to the PKD reader as its ApDef root.
        /// </summary>
        virtual protected string GetLegacyApDefRootPath() {
            return Path.Combine(GetLegacyOBRootPath(), @"JobTypes");
        }

        /// <summary>
        /// Editor DLLs are looked up below the "Editors" subfolder, then by editor directory and
        /// version.
        /// </summary>
        virtual protected string GetLegacyEditorRootPath() {
            return Path.Combine(GetLegacyOBRootPath(), @"Editors");
        }

        /// <summary>
        /// Resolves the legacy root folder. A machine setting named "LegacyOBRootPath" wins when
        /// present. Otherwise the default is the "LegacyApps" folder under OBRootPath if it exists,
        /// else a fixed sibling folder of OBRootPath, with a " Beta" variant when OBRootPath's
        /// folder name ends in " Beta". When OBRootPath is empty or has no parent, OBRootPath
        /// itself is the default. The settings are read again on every call.
        /// </summary>
        override protected string GetLegacyOBRootPath() {
            var appSettings = new ApplicationSettings(Assembly.GetExecutingAssembly().GetName());
            string customSubfolder = Path.Combine(OBRootPath, "LegacyApps");
            string defaultValue = OBRootPath;
            if (Directory.Exists(customSubfolder)) {
                defaultValue = customSubfolder;
            }
            else if (!String.IsNullOrEmpty(OBRootPath)) {
                DirectoryInfo currentDir = new DirectoryInfo(OBRootPath);
                if (currentDir.Parent != null) {
                    // For example, a root at "...\Foo Beta" gives "...\EvvoDor Beta", and
                    // "...\Foo" gives "...\EvvoDor".
                    if (currentDir.Name.EndsWith(" Beta")) {
                        defaultValue = Path.Combine(currentDir.Parent.FullName, "EvvoDor Beta");
                    }
                    else {
                        defaultValue = Path.Combine(currentDir.Parent.FullName, "EvvoDor");
                    }
                }
            }
            return appSettings.GetMachineSetting("LegacyOBRootPath", defaultValue);
        }



        /// <summary>
        /// Prepares the data blob proxy and creates the editors for a content definition. The
        /// proposed editors are registered as proxy owners before any editor is created. The mapped
        /// job type is written to the proxy's Job level when one was found, and the compatibility
        /// DLL is processed before creation. Each editor gets the device type without "DS5_" as its
        /// application name. When no editors are proposed, an empty list comes back and the caller
        /// skips the launch.
        /// </summary>
        override protected IList<IEditor> GetLegacyEditorInstances(IInformationItem contentDefinitionItem, IDataAccessible dataBlobProxy) {
            string legacyJobType = "";
            string rootJobType = null;

            var editorDefs = GetProposedEditorsForContentDefinition(contentDefinitionItem, out rootJobType, false);
            SetDataBlobOwners(editorDefs, dataBlobProxy);

            if (rootJobType != null) {
                dataBlobProxy.SetParentValue(ParentDataLevel.Job, PropertyStrings.JobType, rootJobType);
            }

            string legacyDeviceType = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyDeviceType, contentDefinitionItem.ID);
            if (legacyDeviceType != null) {
                legacyJobType = legacyDeviceType.Replace("DS5_", "");
            }

            ProcessCompatibilityDLL(contentDefinitionItem, dataBlobProxy as IDataBlobProxy);

            return GetLegacyEditorInstances(editorDefs, dataBlobProxy, legacyJobType);
        }

        /// <summary>
        /// Creates one editor per proposed definition, in order, reporting progress 1..N and a
        /// splash text for each. Each value from CreateLegacyEditorInstanceFromDefinition is added
        /// as returned, so the list keeps one entry per definition.
        /// </summary>
        protected IList<IEditor> GetLegacyEditorInstances(IList<LegacyEditorDefinition> proposedEditors, IDataAccessible dataBlobProxy, string appName) {
            IList<IEditor> legacyEditorList = new List<IEditor>();

            int count = 1;

            if (proposedEditors != null) {
                int progressMax = proposedEditors.Count;
                foreach (var editorDef in proposedEditors) {
                    ReportProgress("", count++, progressMax);

                    this.ShowSplashScreen(null, null, "Creating: " + editorDef.EditorName);

                    legacyEditorList.Add(CreateLegacyEditorInstanceFromDefinition(editorDef.EditorName, editorDef.EditorVersion, dataBlobProxy, appName));
                }
            }

            return legacyEditorList;
        }

        /// <summary>
        /// Each proposed editor is added as an owner of the proxy with its name and version and an
        /// empty GUID; a null list adds nothing.
        /// </summary>
        virtual protected void SetDataBlobOwners(IList<LegacyEditorDefinition> proposedEditors, IDataAccessible dataBlobProxy) {
            if (proposedEditors != null) {
                foreach (var editorDef in proposedEditors) {
                    dataBlobProxy.AddOwner(editorDef.EditorName, editorDef.EditorVersion, Guid.Empty);
                }
            }
        }

        /// <summary>
        /// Looks up the PKD editor entry by exact name and version and loads its class from the DLL
        /// only when directory, DLL name, version and class name are all non-empty. Example:
        /// directory "XSoftEditors", version "1.2" and DLL "Ed.dll" give &lt;legacy
        /// root&gt;\Editors\XSoftEditors\1.2\Ed.dll. A missing entry or empty value returns null.
        /// </summary>
        protected IEditor CreateLegacyEditorInstanceFromDefinition(string editorID, string editorVersion, IDataAccessible dataBlobProxy, string appName) {
            IEditor dataEditor = null;
            LegacyEditorDefinition LegacyEditorDefinition = LegacyEditorDefinitions.FirstOrDefault(x => x.EditorName == editorID && x.EditorVersion == editorVersion);

            if (LegacyEditorDefinition != null &&
                !String.IsNullOrEmpty(LegacyEditorDefinition.EditorDirectory) &&
                !String.IsNullOrEmpty(LegacyEditorDefinition.EditorDLLName) &&
                !String.IsNullOrEmpty(LegacyEditorDefinition.EditorVersion) &&
                !String.IsNullOrEmpty(LegacyEditorDefinition.EditorClassName)) {
                string DLLpath = Path.Combine(GetLegacyEditorRootPath(), LegacyEditorDefinition.EditorDirectory, LegacyEditorDefinition.EditorVersion, LegacyEditorDefinition.EditorDLLName);
                dataEditor = CreateLegacyEditorInstanceFromDLL(DLLpath, LegacyEditorDefinition.EditorClassName, dataBlobProxy, appName, null);
            }

            return dataEditor;
        }

        /// <summary>
        /// When the state item's HideJobsLevel flag is set and the device has exactly one job, that
        /// job's tasks are built here and their result replaces the device result. With zero or
        /// several jobs the base result stands.
        /// </summary>
        override protected ActionResult UpdateHomeItemTasksForDevice(IInformationItem deviceInformationItem, IOBTaskPaneContext context, IOBTaskPaneItem taskPaneTargetGroupItem, IViewableItem targetViewableItem) {
            // order work from Devices level - create job, then add DS5 App
            ActionResult result = base.UpdateHomeItemTasksForDevice(deviceInformationItem, context, taskPaneTargetGroupItem, targetViewableItem);

            // The flag defaults to false, so without the state value the device level behaves
            // exactly as the base class makes it.
            bool useAppForDevice = GetStateInformationItem().GetValueAsBool(PluginDataStrings.HideJobsLevel, false);
            if (useAppForDevice) {
                // Look for matching jobs to work with that have already been enabled for ordering
                IList<IInformationItem> matchingJobs = deviceInformationItem.FindMatchingItems(null, PropertyStrings.JobDataType);
                if (matchingJobs.Count == 1) {
                    result = UpdateHomeItemTasksForJob(matchingJobs[0], context, taskPaneTargetGroupItem, targetViewableItem);
                }
            }

            return result;
        }

        /// <summary>
        /// Adds "Add &lt;application&gt;" entries to a job's context menu after the base items, but
        /// only when definitions are loaded and the target item has a context menu. The device type
        /// comes from the job's device ancestor. It is empty when there is none, and then no
        /// application matches.
        /// </summary>
        override protected ActionResult UpdateHomeItemContextMenuForJob(IInformationItem jobInformationItem, IViewableItem targetViewableItem, System.Windows.Controls.ItemCollection menuItems) {
            // order work from the device showing the context menu - this item is the specified job
            ActionResult result = base.UpdateHomeItemContextMenuForJob(jobInformationItem, targetViewableItem, menuItems);
            if (jobInformationItem != null && LegacyApplicationDefinitions != null && targetViewableItem != null && targetViewableItem.ContextMenu != null) {
                jobInformationItem.EnsurePropertiesArePopulated();

                IInformationItem deviceInformationItem = jobInformationItem.FindAncestorOfType(PropertyStrings.DeviceDataType);
                string deviceType = "";
                if (deviceInformationItem != null) {
                    deviceType = deviceInformationItem.GetValueAsString(PropertyStrings.DeviceTypeProperty, "");
                }

                AddLegacyAppContextMenuItems(jobInformationItem, menuItems, deviceType);
            }

            return result;
        }

        /// <summary>
        /// Same entries for the device selection menu, using the device type supplied by the caller
        /// and without a trailing separator.
        /// </summary>
        override protected ActionResult UpdateDeviceSelectionContextMenuForJob(IInformationItem jobInformationItem, IViewableItem targetViewableItem, ItemCollection menuItems, string deviceType) {
            // add menu to change to another device at the document level after a document has been created
            ActionResult result = base.UpdateDeviceSelectionContextMenuForJob(jobInformationItem, targetViewableItem, menuItems, deviceType);
            if (jobInformationItem != null && LegacyApplicationDefinitions != null) {
                jobInformationItem.EnsurePropertiesArePopulated();

                AddLegacyAppContextMenuItems(jobInformationItem, menuItems, deviceType, false);
            }

            return result;
        }

        /// <summary>
        /// Adds nothing in classic mode. Otherwise, each installed application gets a menu item
        /// when the job has no "DS5_" + AppName content definition yet and the application's
        /// supported devices include deviceType. The item's Tag carries the application name and
        /// job for mnuAddDS5App_Click. A separator follows only when at least one item was added
        /// and the caller asked for it.
        /// </summary>
        private void AddLegacyAppContextMenuItems(IInformationItem jobInformationItem, ItemCollection menuItems, string deviceType, bool addSeparatorAtEnd = true) {
            bool added = false;

            if (!IsClassicMode) {
                foreach (LegacyApplicationDefinition installedAppDefinition in LegacyApplicationDefinitions) {
                    if (installedAppDefinition.IsInstalled && jobInformationItem.FindMatchingItems("DS5_" + installedAppDefinition.AppName, "ContentDefinition").Count <= 0) {
                        if (LegacyApplicationCanBeAddedToJob(jobInformationItem, deviceType, installedAppDefinition)) {
                            var newMenuItem = AddContextMenuItem(jobInformationItem, menuItems, "Add " + installedAppDefinition.AppDisplayName, mnuAddDS5App_Click);
                            if (newMenuItem != null) {
                                var menuItemInfo = new MenuItemAssociatedInfo();
                                menuItemInfo.AppName = installedAppDefinition.AppName;
                                menuItemInfo.AssociatedItem = jobInformationItem;
                                newMenuItem.Tag = menuItemInfo;
                                added = true;
                            }
                        }
                    }
                }

                if (added && addSeparatorAtEnd) {
                    AddContextMenuSeparatorAtPlaceholder(menuItems);
                }
            }
        }

        /// <summary>
        /// For each installed application whose content definitions already exist under the job,
        /// view tasks keyed "View" + AppName open them. Otherwise stale view tasks are removed and,
        /// when the device type allows it, an add task keyed "Add" + AppName is added.
        /// addDS5_AppTask_Clicked relies on that "Add" prefix to recover the application name.
        /// </summary>
        override protected ActionResult UpdateHomeItemTasksForJob(IInformationItem informationItem, IOBTaskPaneContext context, IOBTaskPaneItem taskPaneTargetGroupItem, IViewableItem targetViewableItem) {
            // order work from the level specified on this plugin, and level specified (job or appropriate device level if ensure single-level jobs enabled)
            ActionResult result = base.UpdateHomeItemTasksForJob(informationItem, context, taskPaneTargetGroupItem, targetViewableItem);

            if (informationItem != null && LegacyApplicationDefinitions != null) {
                informationItem.EnsurePropertiesArePopulated();

                IInformationItem deviceInformationItem = informationItem.FindAncestorOfType(PropertyStrings.DeviceDataType);
                string deviceType = "";
                if (deviceInformationItem != null) {
                    deviceType = deviceInformationItem.GetValueAsString(PropertyStrings.DeviceTypeProperty, "");
                }

                foreach (LegacyApplicationDefinition installedAppDefinition in LegacyApplicationDefinitions) {
                    if (installedAppDefinition.IsInstalled) {
                        IList<IInformationItem> existingContentDefinitions = informationItem.FindMatchingItems("DS5_" + installedAppDefinition.AppName, "ContentDefinition");
                        if (existingContentDefinitions.Count > 0) {
                            // Add open tasks to open existing items
                            AddTasksToViewableItem(existingContentDefinitions, targetViewableItem, "View" + installedAppDefinition.AppName, installedAppDefinition.AppDisplayName, viewDS5_AppTask_Clicked);
                        }
                        else {
                            // Check if we should add the document type to this job
                            RemoveTasksFromViewableItem(targetViewableItem, "View" + installedAppDefinition.AppName);
                            if (LegacyApplicationCanBeAddedToJob(informationItem, deviceType, installedAppDefinition)) {
                                AddTaskToTaskPaneGroup(informationItem, taskPaneTargetGroupItem, "Add" + installedAppDefinition.AppName, "Add " + installedAppDefinition.AppDisplayName, targetViewableItem, addDS5_AppTask_Clicked);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the application named in the menu item's Tag to the job, then selects the job in
        /// navigation and refreshes the view; items without a MenuItemAssociatedInfo tag do
        /// nothing.
        /// </summary>
        private void mnuAddDS5App_Click(object sender, EventArgs e) {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null) {
                MenuItemAssociatedInfo menuItemInfo = menuItem.Tag as MenuItemAssociatedInfo;

                if (menuItemInfo != null) {
                    IInformationItem jobItem = menuItemInfo.AssociatedItem;
                    string appName = menuItemInfo.AppName;
                    AddDS5AppToJob(jobItem, appName);
                    RequestSelectItemInNavigation(jobItem.Guid);
                    this.RefreshAndExpandSelectedViewableItem();
                }
            }
        }

        /// <summary>
        /// An application can be added when its SupportedDevices list contains the device type
        /// exactly. Example: Paula's list includes "ULProsTH", so a ULProsTH device qualifies,
        /// while "LLProsTF" and the empty string do not.
        /// </summary>
        private bool LegacyApplicationCanBeAddedToJob(IInformationItem jobItem, string deviceType, LegacyApplicationDefinition legacyApplicationDefinition) {
            bool isCorrectDeviceType = legacyApplicationDefinition.SupportedDevices.Contains(deviceType);

            if (isCorrectDeviceType) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The application name is the task key without its first three characters, which assumes
        /// the "Add" + AppName form used in UpdateHomeItemTasksForJob. Example: key "AddPaula"
        /// gives "Paula".
        /// </summary>
        private void addDS5_AppTask_Clicked(object sender, EventArgs e) {
            IOBTaskPaneItem taskPaneItem = sender as IOBTaskPaneItem;
            if (taskPaneItem != null) {
                TaskAssociatedInfo associatedInformation = taskPaneItem.AssociatedData as TaskAssociatedInfo;
                if (associatedInformation != null) {
                    IInformationItem jobItem = associatedInformation.InformationItem;
                    string appName = taskPaneItem.Key.Remove(0, 3);
                    AddDS5AppToJob(jobItem, appName);
                    RequestSelectItemInNavigation(jobItem.Guid);
                    this.RefreshAndExpandSelectedViewableItem();
                }
            }
        }

        /// <summary>
        /// Adds an installed application to a job, asking first through a custom device selector
        /// when one exists for that application. The device type is reduced to its level code
        /// before it is passed as the selector parameter; for example "ULProsTH" becomes "TH". If
        /// the selection window is cancelled, nothing is added. If GetSelection does not succeed,
        /// or there is no selector, the content definition is added with an empty parameter list.
        /// </summary>
        private void AddDS5AppToJob(IInformationItem jobItem, string appName) {
            IInformationItem deviceInformationItem = jobItem.FindAncestorOfType(PropertyStrings.DeviceDataType);
            string deviceType = "";
            if (deviceInformationItem != null) {
                deviceType = deviceInformationItem.GetValueAsString(PropertyStrings.DeviceTypeProperty, "");
                deviceType = GetAmpLevelFromDeviceType(deviceType);
            }

            var legacyApplicationDefinition = LegacyApplicationDefinitions.FirstOrDefault(x => x.AppName == appName && x.IsInstalled);

            if (legacyApplicationDefinition != null) {
                bool updateChoicesMade = true;

                IDSPlugin customDeviceSelectionPlugin = GetCustomDeviceSelectorPlugin("DS5_" + legacyApplicationDefinition.AppName, deviceType, "DS5_" + legacyApplicationDefinition.AppName);
                IList<string> deviceTypeParameters = new List<string>();

                if (customDeviceSelectionPlugin != null) {
                    updateChoicesMade = ShowCustomSelectionPlugin(customDeviceSelectionPlugin);
                    if (updateChoicesMade) {
                        IDSPluginActionResponse response = customDeviceSelectionPlugin.PerformAction("GetSelection");
                        if (response.Result == ActionResult.Success) {
                            // A successful GetSelection supplies the parameter list; the as-cast
                            // yields null when the stored value is not a string list.
                            deviceTypeParameters = response.GetResponseDataValue(PluginDataStrings.DeviceTypeParametersKey, null) as IList<string>;
                        }
                    }
                }

                if (updateChoicesMade) {
                    AddDocumentsForLegacyJob(legacyApplicationDefinition, jobItem, deviceTypeParameters);
                }
            }
        }

        /// <summary>
        /// Shows the selector's control in a modal window sized to its content and returns whether
        /// to go on. Only a window that was actually shown and then closed without DialogResult
        /// true gives false. A null plugin, failed initialisation, an unsuccessful GetControl
        /// action or a missing control all give true, so the caller proceeds without a selection.
        /// </summary>
        private bool ShowCustomSelectionPlugin(IDSPlugin customDeviceSelectionPlugin) {
            bool updateChoicesMade = true;
            if (customDeviceSelectionPlugin != null) {
                customDeviceSelectionPlugin.Language = Language;
                if (InitialiseCustomDeviceSelectionPlugin(customDeviceSelectionPlugin)) {
                    IDSPluginActionResponse response = customDeviceSelectionPlugin.PerformAction(PluginDataStrings.GetControlActionType);
                    if (response.Result == ActionResult.Success) {
                        OBLogger.WriteOBLog("Custom Device Selection Plugin", "Showing plugin: " + customDeviceSelectionPlugin.Name + ":" + customDeviceSelectionPlugin.ID, 0);
                        Control pluginControl = response.GetResponseDataValue("Control", null) as Control;
                        if (pluginControl != null) {
                            // The handler is attached before ShowDialog because the selection
                            // events arrive while the dialog is open, and it is the handler that
                            // ends the dialog.
                            customDeviceSelectionPlugin.ActionOccurred += customDeviceSelectionPlugin_ActionOccurred;

                            CustomDeviceSelectionWindow = new Window();
                            CustomDeviceSelectionWindow.SizeToContent = SizeToContent.WidthAndHeight;
                            CustomDeviceSelectionWindow.Content = pluginControl;
                            CustomDeviceSelectionWindow.ShowDialog();

                            // Detached once the dialog has returned, so later events from this
                            // plugin no longer reach the closed window.
                            customDeviceSelectionPlugin.ActionOccurred -= customDeviceSelectionPlugin_ActionOccurred;
                            // such as user hits 'Cancel' in this window
                            if (!(CustomDeviceSelectionWindow.DialogResult ?? false)) {
                                // A null DialogResult, as when the window is closed without either
                                // selection event, counts as cancelled too.
                                updateChoicesMade = false;
                            }
                        }
                    }
                    else {
                        OBLogger.WriteOBLog("Custom Device Selection Plugin", "Could not get control for: " + customDeviceSelectionPlugin.Name + ":" + customDeviceSelectionPlugin.ID, 2);
                    }
                }
                else {
                    OBLogger.WriteOBLog("Custom Device Selection Plugin", "Initialisation failed for plugin " + customDeviceSelectionPlugin.Name, 2);
                }
            }
            return updateChoicesMade;
        }

        /// <summary>
        /// Ends the selection window when the selector raises "SelectionMade" (DialogResult true)
        /// or "SelectionCancelled" (false). Other action types, or no tracked window, are ignored.
        /// The value set here is what ShowCustomSelectionPlugin reads after ShowDialog returns.
        /// </summary>
        protected virtual void customDeviceSelectionPlugin_ActionOccurred(object sender, DSPluginActionEventArgs e) {
            if (CustomDeviceSelectionWindow != null) {
                switch (e.Action.ActionType) {
                    case "SelectionMade":
                        CustomDeviceSelectionWindow.DialogResult = true;
                        CustomDeviceSelectionWindow.Close();
                        break;
                    case "SelectionCancelled":
                        CustomDeviceSelectionWindow.DialogResult = false;
                        CustomDeviceSelectionWindow.Close();
                        break;
                }
            }
        }

        /// <summary>
        /// Sends the Initialise action and reports true only when it returns Success.
        /// </summary>
        protected virtual bool InitialiseCustomDeviceSelectionPlugin(IDSPlugin customDeviceSelectionPlugin) {
            bool result = false;
            IDSPluginActionResponse initialiseActionResponse = customDeviceSelectionPlugin.PerformAction(PluginDataStrings.InitialiseActionType);
            if (initialiseActionResponse.Result == ActionResult.Success) {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Adds a "DS5_" + AppName content definition to a job that has a device ancestor. Unlike
        /// AddDefaultDocumentsForLegacyJob, it stores the device's own type as Type, and the icon
        /// ID and IsCustom flag come from the parameters the selector returned. The item is not
        /// saved here; the view is refreshed so that it appears.
        /// </summary>
        private IInformationItem AddDocumentsForLegacyJob(LegacyApplicationDefinition legacyApplicationDefinition, IInformationItem jobItem, IList<string> deviceTypeParameters) {
            IInformationItem documentInfoItem = null;

            if (LegacyApplicationDefinitions != null && jobItem != null) {
                IInformationItem deviceInfoItem = jobItem.FindAncestorOfType(PropertyStrings.DeviceDataType);

                if (deviceInfoItem != null) {
                    string deviceType = deviceInfoItem.GetValueAsString(PropertyStrings.DeviceTypeProperty, "");
                    if (legacyApplicationDefinition != null) {

                        documentInfoItem = InformationManager.AddItem(jobItem, "DS5_" + legacyApplicationDefinition.AppName, PropertyStrings.ContentDefinitionDataType);
                        documentInfoItem.SetValue(PropertyStrings.Type, deviceType);
                        documentInfoItem.SetValue(PropertyStrings.AppName, ApplicationName);
                        documentInfoItem.SetValue(PropertyStrings.LegacyDeviceType, "DS5_" + legacyApplicationDefinition.AppName);

                        string iconID = GetIconIDForLegacyDeviceType("DS5_" + legacyApplicationDefinition.AppName, deviceTypeParameters);
                        if (!String.IsNullOrEmpty(iconID)) {
                            documentInfoItem.SetValue(PropertyStrings.IconID, iconID);
                        }
                        documentInfoItem.SetValue(PropertyStrings.IsCustom, CheckDeviceIsCustom("DS5_" + legacyApplicationDefinition.AppName, deviceTypeParameters));

                        SetDeviceTypeParams(documentInfoItem, deviceTypeParameters);

                        documentInfoItem.SetValue(PropertyStrings.LegacyAppVersion, legacyApplicationDefinition.AppVersion);
                        if (OBLogger.LogSeverityLevel < 1) {
                            OBLogger.WriteOBLog("ContentDefinition for Legacy Job Created", documentInfoItem.ToString(), 0);
                        }
                        RefreshAndExpandSelectedViewableItem();
                    }
                }
            }
            return documentInfoItem;
        }

        /// <summary>
        /// Opens the content definition stored in the task's AssociatedData with default legacy
        /// handling, using its parent as the job; tasks without such data do nothing.
        /// </summary>
        private void viewDS5_AppTask_Clicked(object sender, EventArgs e) {
            IViewableItemTask InfoItem = sender as IViewableItemTask;
            if (InfoItem != null) {
                IInformationItem contentDefinitionItem = InfoItem.AssociatedData as IInformationItem;
                IInformationItem jobInformationItem = null;
                if (contentDefinitionItem != null) {
                    jobInformationItem = contentDefinitionItem.Parent;
                    LaunchLegacyEditors(contentDefinitionItem, jobInformationItem, true);
                }
            }
        }

        /// <summary>
        /// Runs during launch, before the editors are created. For TTDesign and the two Paula
        /// variants it opens the matching photo editor's config, located two folder levels above
        /// the shared legacy settings paths under the editor name and a version folder. It writes
        /// ".\" as LastViewedJpgDirectory when that user setting is empty. Example: a settings path
        /// X:\A\B\C\file gives X:\A\B\TTFotoEditor\1.8. Other device types change nothing.
        /// </summary>
        protected override void PrepareCompatibilityConfigSettings(IInformationItem contentDefinitionItem) {
            string legacyDeviceType = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyDeviceType, "");
            string legacyAppVersion = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyAppVersion, "");

            switch (legacyDeviceType) {
                case "DS5_TTDesign":
                    {
                        string ttAppVersion;
                        // TTDesign application versions "5.14" and "5.0" use photo editor config
                        // version "1.6"; every other version, including an empty one, uses "1.8".
                        if (legacyAppVersion == "5.14" || legacyAppVersion == "5.0") {
                            ttAppVersion = "1.6";
                        }
                        else {
                            ttAppVersion = "1.8";
                        }

                        string ttFotoConfigLocationAllUsers = System.IO.Path.Combine(
                            System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(this.CommonLegacyAppSettings.PathAllUsers)), "TTFotoEditor", ttAppVersion);

                        string ttFotoConfigLocationCurrentUser = System.IO.Path.Combine(
                            System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(this.CommonLegacyAppSettings.PathCurrentUser)), "TTFotoEditor", ttAppVersion);

                        var ttFotoEditorConfig = new ApplicationSettings(ttFotoConfigLocationAllUsers, ttFotoConfigLocationCurrentUser, "TTFotoEditor.config");
                        ttFotoEditorConfig.ReadSettings();

                        if (String.IsNullOrEmpty(ttFotoEditorConfig.GetUserSetting("LastViewedJpgDirectory", null))) {
                            ttFotoEditorConfig.SetUserSetting("LastViewedJpgDirectory", @".\");
                            ttFotoEditorConfig.WriteSettings();
                        }

                        break;
                    }
                case "DS5_Paula":
                case "DS5_MovoPaula":
                    {
                        // For the Paula variants the application version itself names the config
                        // folder, and Path.Combine skips an empty version, which puts the file
                        // directly under the TRFotoEditor folder.
                        string trAppVersion = legacyAppVersion;

                        string trFotoConfigLocationAllUsers = System.IO.Path.Combine(
                            System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(this.CommonLegacyAppSettings.PathAllUsers)), "TRFotoEditor", trAppVersion);

                        string trFotoConfigLocationCurrentUser = System.IO.Path.Combine(
                            System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(this.CommonLegacyAppSettings.PathCurrentUser)), "TRFotoEditor", trAppVersion);

                        var trFotoEditorConfig = new ApplicationSettings(trFotoConfigLocationAllUsers, trFotoConfigLocationCurrentUser, "TRFotoEditor.config");
                        trFotoEditorConfig.ReadSettings();

                        if (String.IsNullOrEmpty(trFotoEditorConfig.GetUserSetting("LastViewedJpgDirectory", null))) {
                            trFotoEditorConfig.SetUserSetting("LastViewedJpgDirectory", @".\");
                            trFotoEditorConfig.WriteSettings();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Only in a 64-bit process, replaces a runtime DLL in the ULSpecificationEditors 1.2
        /// folder with the copy next to this assembly. The copy is done by the LegacyAssist.exe
        /// helper, started elevated with "-c source target backup". It acts only when the target
        /// exists with an exact length and both the source copy and the helper are present; each
        /// missing piece is logged instead. The call blocks until the helper ends, and a non-zero
        /// exit code is logged.
        /// </summary>
        private void FixPaulaOBR6RuntDLLProblem() {
            if (System.Environment.Is64BitProcess) {
                string legacySdDLL = System.IO.Path.Combine(OBRootPath, @"Editors\ULSpecificationEditors\1.2\OBR6RUNT.dll");
                // The backup name gets a suffix from DateTime.Now.ToBinary(), a 64-bit value that
                // changes with the current time, so earlier backups keep their own names.
                string backupSdDLL = System.IO.Path.Combine(OBRootPath, @"Editors\ULSpecificationEditors\1.2\OBR6RUNT.bak_" + DateTime.Now.ToBinary());

                if (System.IO.File.Exists(legacySdDLL)) {
                    System.IO.FileInfo origDllFileInfo = new System.IO.FileInfo(legacySdDLL);

                    // Only a file of exactly this length is replaced; any other size is left as it
                    // is and nothing is logged.
                    if (origDllFileInfo.Length == 745472) {
                        string oldRuntDLL = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        oldRuntDLL = System.IO.Path.Combine(oldRuntDLL, "OBR6RUNT.dll");
                        if (System.IO.File.Exists(oldRuntDLL)) {
                            string legacyAssistLocation = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                            legacyAssistLocation = System.IO.Path.Combine(legacyAssistLocation, "LegacyAssist.exe");

                            if (System.IO.File.Exists(legacyAssistLocation)) {
                                OBLogger.WriteOBLog("Fixing OBR6RUNT Problem", "Using legacy assist utility " + legacyAssistLocation, 1);

                                try {
                                    ProcessStartInfo psi = new ProcessStartInfo(legacyAssistLocation);
                                    // Shell execution is needed for the "runas" verb to take
                                    // effect; it requests elevation, and if the user declines,
                                    // Process.Start throws and the catch below logs the message.
                                    psi.UseShellExecute = true;
                                    psi.Arguments = "-c \"" + oldRuntDLL + "\" \"" + legacySdDLL + "\" \"" + backupSdDLL + "\"";
                                    psi.Verb = "runas";

                                    OBLogger.WriteOBLog("Fixing OBR6RUNT Problem", "Special case for Paula 64-bit - backing up " + legacySdDLL + " to " + backupSdDLL + " then copying from " + oldRuntDLL + " to " + legacySdDLL, 1);

                                    Process legacyAssistProcess = Process.Start(psi);
                                    // WaitForExit blocks the calling thread until the helper
                                    // finishes, so the copy is over before execution continues.
                                    legacyAssistProcess.WaitForExit();

                                    if (legacyAssistProcess.ExitCode != 0) {
                                        OBLogger.WriteOBLog("LegacyAssist.exe failed", "Returned: " + legacyAssistProcess.ExitCode, 2);
                                    }
                                }
                                catch (Exception ex) {
                                    OBLogger.WriteOBLog("Error fixing OBR6RUNT problem", ex.Message, 2);
                                }
                            }
                            else {
                                OBLogger.WriteOBLog("Error fixing OBR6RUNT problem", "Cannot find legacy assist utility " + legacyAssistLocation, 1);
                            }
                        }
                        else {
                            OBLogger.WriteOBLog("Error fixing OBR6RUNT problem", "Cannot find " + oldRuntDLL, 2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same helper-based copy for the ElbSftEditors\&lt;version&gt; folder, but it runs only
        /// when the runtime DLL is absent there; the source is again the copy next to this
        /// assembly, and missing pieces are logged.
        /// </summary>
        private void FixElbowSoftOBR6RuntDLLProblem(string legacyAppVersion) {
            string elbowOBR6RuntDLL = System.IO.Path.Combine(OBRootPath, @"Editors\ElbSftEditors", legacyAppVersion, "OBR6RUNT.dll");
            string elbowBackupOBR6runtDLL = System.IO.Path.Combine(OBRootPath, @"Editors\ElbSftEditors", legacyAppVersion, "OBR6RUNT.bak_" + DateTime.Now.ToBinary());
            if (!System.IO.File.Exists(elbowOBR6RuntDLL)) {
                string oldRuntDLL = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                if (System.Environment.Is64BitProcess) {
                    oldRuntDLL = System.IO.Path.Combine(oldRuntDLL, "OBR6RUNT.dll");
                }
                else {
                    oldRuntDLL = System.IO.Path.Combine(oldRuntDLL, "OBR6RUNT.dll");
                }

                if (System.IO.File.Exists(oldRuntDLL)) {
                    string legacyAssistLocation = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    legacyAssistLocation = System.IO.Path.Combine(legacyAssistLocation, "LegacyAssist.exe");

                    if (System.IO.File.Exists(legacyAssistLocation)) {
                        OBLogger.WriteOBLog("Fixing OBR6RUNT Problem", "Using legacy assist utility " + legacyAssistLocation, 1);

                        try {
                            ProcessStartInfo psi = new ProcessStartInfo(legacyAssistLocation);
                            psi.UseShellExecute = true;
                            psi.Arguments = "-c \"" + oldRuntDLL + "\" \"" + elbowOBR6RuntDLL + "\" \"" + elbowBackupOBR6runtDLL + "\"";
                            psi.Verb = "runas";

                            OBLogger.WriteOBLog("Fixing OBR6RUNT Problem", "Special case for ElbowSoft - backing up " + elbowOBR6RuntDLL + " to " + elbowBackupOBR6runtDLL + " then copying from " + oldRuntDLL + " to " + elbowOBR6RuntDLL, 1);

                            Process legacyAssistProcess = Process.Start(psi);
                            legacyAssistProcess.WaitForExit();

                            if (legacyAssistProcess.ExitCode != 0) {
                                OBLogger.WriteOBLog("LegacyAssist.exe failed", "Returned: " + legacyAssistProcess.ExitCode, 2);
                            }
                        }
                        catch (Exception ex) {
                            OBLogger.WriteOBLog("Error fixing OBR6RUNT problem", ex.Message, 2);
                        }
                    }
                    else {
                        OBLogger.WriteOBLog("Error fixing OBR6RUNT problem", "Cannot find legacy assist utility " + legacyAssistLocation, 1);
                    }
                }
                else {
                    OBLogger.WriteOBLog("Error fixing OBR6RUNT problem", "Cannot find " + oldRuntDLL, 2);
                }
            }
        }

        /// <summary>
        /// Fixed list of seven language names, built as a new list on every call.
        /// </summary>
        override protected IList<string> GetAppSupportedLanguages() {
            IList<string> appSupportedLanguages = new List<string>();
            appSupportedLanguages.Add("English");
            appSupportedLanguages.Add("Deutsch");
            appSupportedLanguages.Add("Français");
            appSupportedLanguages.Add("Español");
            appSupportedLanguages.Add("Italiano");
            appSupportedLanguages.Add("Svenska");
            appSupportedLanguages.Add("Nederlands");
            return appSupportedLanguages;
        }

        /// <summary>
        /// Appends one connection setting per installed application after the base values, numbered
        /// from 0. Example: installed CSoft and Paula give ID0 "LegacyApp:DS5_CSoft" and ID1
        /// "LegacyApp:DS5_Paula", each with its display name, and a count of 2. With no definitions
        /// the count is 0.
        /// </summary>
        override protected void DoGetDBConnectionSettingIDs(IDSPluginAction action, IDSPluginActionResponse response) {
            base.DoGetDBConnectionSettingIDs(action, response);
            int i = 0;
            if (LegacyApplicationDefinitions != null) {
                foreach (LegacyApplicationDefinition installedAppDefinition in LegacyApplicationDefinitions.Where(x => x.IsInstalled)) {
                    response.SetResponseDataValue("DBConnectionSettingID" + i, this.ApplicationName + ":" + "DS5_" + installedAppDefinition.AppName);
                    response.SetResponseDataValue("DBConnectionSettingDisplayName" + i, installedAppDefinition.AppDisplayName);
                    i++;
                }
            }
            response.SetResponseDataValue("DBConnectionSettingsCount", i);
        }

        /// <summary>
        /// Builds order-address entries for each orderable supported device from
        /// OrderAddresses.config beside this assembly, read as an XML DataSet. If that file cannot
        /// be read, the error is logged and the method returns without setting the result or any
        /// entries. Devices that can be custom get two entries, custom first, then standard.
        /// Example: supported "DS5_TFDesign" and "LLProsTF" give indices 0 and 1 for TFDesign, 2
        /// for LLProsTF, and a group count of 3.
        /// </summary>
        override protected void DoGetSupportedOrderTypes(IDSPluginAction action, IDSPluginActionResponse response) {
            var supportedDevicesList = GetSupportedDevices();
            // The country comes from the action when given, otherwise from the home company
            // setting.
            string countryID = action.GetActionDataValue(PluginDataStrings.CountryIDKey, GetHomeCompanyCountryID()) as string;

            string orderAddressesPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"OrderAddresses.config");
            OBLogger.WriteOBLog("Legacy Order Addresses", "Reading from " + orderAddressesPath, 0);
            DataSet emailMap = new DataSet();
            try {
                emailMap.ReadXml(orderAddressesPath);
            }
            catch (Exception ex) {
                OBLogger.WriteOBLog("Legacy Order Addresses", "Error reading: " + orderAddressesPath + " -- " + ex.Message, 2);
                return;
            }

            int i = 0;
            foreach (var supportedDevice in supportedDevicesList) {
                // Plain device indications such as "LLProsTF" match no application name, so
                // DeviceIsOrderable treats them as orderable.
                if (DeviceIsOrderable(supportedDevice)) {
                    if (DeviceCanBeCustom(supportedDevice)) {
                        AddResponseValuesForDeviceOrderAddressDetails(response, i++, supportedDevice, emailMap, true, countryID);
                    }
                    AddResponseValuesForDeviceOrderAddressDetails(response, i++, supportedDevice, emailMap, false, countryID);
                }
            }

            response.SetResponseDataValue(PluginDataStrings.GroupCountKey, i);
            response.Result = ActionResult.Success;
        }

        /// <summary>
        /// Custom ordering is offered for these four device types; CheckDeviceIsCustom uses the
        /// same list but also requires the "SocketDesign" parameter.
        /// </summary>
        private bool DeviceCanBeCustom(string supportedDevice) {
            bool result = false;
            if (supportedDevice == "DS5_TFDesign" ||
                supportedDevice == "DS5_TTDesign" ||
                supportedDevice == "DS5_Paula" ||
                supportedDevice == "DS5_MovoPaula") {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// A device is orderable unless an application definition with the same name, prefix
        /// removed, sets AllowsOrdering to false. Installed state is not checked, and without
        /// definitions every device is orderable.
        /// </summary>
        private bool DeviceIsOrderable(string supportedDevice) {
            bool result = true;
            string supportedDeviceAppName = supportedDevice.Replace("DS5_", "");
            if (LegacyApplicationDefinitions != null) {
                var legacyApplicationDefinition = LegacyApplicationDefinitions.FirstOrDefault(x => x.AppName == supportedDeviceAppName);
                if (legacyApplicationDefinition != null) {
                    result = legacyApplicationDefinition.AllowsOrdering;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the loading splash from the content definition. The application name comes from
        /// LegacyDeviceType, else Type, with "DS5_" removed, and becomes "&lt;display name&gt;
        /// &lt;version&gt;" when a definition matches. The icon is always passed as null, and an
        /// unmatched name passes a null display name, leaving both to the fallback method.
        /// </summary>
        override protected void SetSplashScreenForLoadingApplication(IDSPlugin relatedAboutPlugin, IInformationItem contentDefinitionItem, IInformationItem jobItem) {
            string displayName = null;
            ImageSource icon = null;

            string appName = contentDefinitionItem.GetValueAsString(PropertyStrings.Type, ""); ;
            appName = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyDeviceType, appName);
            appName = appName.Replace("DS5_", "");

            if (LegacyApplicationDefinitions != null) {
                LegacyApplicationDefinition legacyApplicationDefinition = LegacyApplicationDefinitions.FirstOrDefault(x => x.AppName == appName);
                if (legacyApplicationDefinition != null) {
                    displayName = legacyApplicationDefinition.AppDisplayName + " " + legacyApplicationDefinition.AppVersion;
                }
            }
            SetSplashScreenForLoadingApplicationWithFallbackValues(relatedAboutPlugin, displayName, icon);
        }

        /// <summary>
        /// Adds "HasCustomPlugin" and the selector itself to the response when the document type
        /// has a custom device selector; otherwise only the base values are present.
        /// </summary>
        override protected void DoGetCustomDeviceSelectorPlugin(IDSPluginAction action, IDSPluginActionResponse response) {
            base.DoGetCustomDeviceSelectorPlugin(action, response);

            string deviceType = action.GetActionDataValue(PluginDataStrings.DeviceKey, null) as string;
            string documentType = action.GetActionDataValue(PluginDataStrings.DocumentTypeKey, null) as string;
            string deviceTypeParameter = action.GetActionDataValue(PluginDataStrings.DeviceParameterKey, null) as string;
            IDSPlugin customDeviceSelectionPlugin = this.GetCustomDeviceSelectorPlugin(deviceType, deviceTypeParameter, documentType);

            if (customDeviceSelectionPlugin != null) {
                response.SetResponseDataValue("HasCustomPlugin", true);
                response.SetResponseDataValue("Plugin", customDeviceSelectionPlugin);
            }
        }

        /// <summary>
        /// Chooses a selector by document type alone. The TFDesign and TTDesign selectors offer
        /// options according to which applications are installed, and TFDesign also gets the
        /// production mode flag. The two Paula selectors get a level code, taken from the parameter
        /// or, when that is empty, derived from the device type. Each selector created receives the
        /// base translations through an "InitialiseTranslations" action, and other document types
        /// give null.
        /// </summary>
        private IDSPlugin GetCustomDeviceSelectorPlugin(string deviceType, string deviceTypeParameter, string documentType) {
            IDSPlugin plugin = null;
            switch (documentType) {
                case "DS5_TFDesign":
                    plugin = new CustomDeviceSelectorTFDesignPlugin();
                    (plugin as CustomDeviceSelectorTFDesignPlugin).IncludeEasySelectOption = LegacyAppsInstalledInclude("EasySelect");
                    (plugin as CustomDeviceSelectorTFDesignPlugin).IncludeTFDesignOption = LegacyAppsInstalledInclude("TFDesign");
                    (plugin as CustomDeviceSelectorTFDesignPlugin).IsProductionMode = IsProductionMode();
                    break;

                case "DS5_TTDesign":
                    plugin = new CustomDeviceSelectorTTDesignPlugin();
                    (plugin as CustomDeviceSelectorTTDesignPlugin).IncludeEasySelectOption = LegacyAppsInstalledInclude("EasySelect");
                    (plugin as CustomDeviceSelectorTTDesignPlugin).IncludeTTDesignOption = LegacyAppsInstalledInclude("TTDesign");
                    break;

                case "DS5_MovoPaula":
                    // Example: called with device "ULProsTH" and no parameter, the level code
                    // becomes "TH"; AddDS5AppToJob already passes the code, so no derivation
                    // happens on that path.
                    if (String.IsNullOrEmpty(deviceTypeParameter)) {
                        deviceTypeParameter = GetAmpLevelFromDeviceType(deviceType);
                    }
                    plugin = new CustomDeviceSelectorMovoPaulaPlugin();
                    (plugin as CustomDeviceSelectorMovoPaulaPlugin).AmputationLevel = deviceTypeParameter;
                    break;

                case "DS5_Paula":
                    if (String.IsNullOrEmpty(deviceTypeParameter)) {
                        deviceTypeParameter = GetAmpLevelFromDeviceType(deviceType);
                    }
                    plugin = new CustomDeviceSelectorPaulaPlugin();
                    (plugin as CustomDeviceSelectorPaulaPlugin).AmputationLevel = deviceTypeParameter;
                    break;
            }

            if (plugin != null) {
                IDSPluginAction initialiseTranslationAction = plugin.CreateAction("InitialiseTranslations");
                initialiseTranslationAction.SetActionDataValue("Translations", base.Translations);
                plugin.PerformAction(initialiseTranslationAction);
            }

            return plugin;
        }


        /// <summary>
        /// Maps a device type to a short level code and returns unknown values unchanged. Example:
        /// "ULProsIST" and "ULProsSD" both give "SD", "LLProsTF" gives "TF", and an unlisted "Foo"
        /// stays "Foo".
        /// </summary>
        private string GetAmpLevelFromDeviceType(string deviceType) {
            string result = deviceType;
            switch (deviceType) {
                case "ULProsIST":
                case "ULProsSD":
                    result = "SD";
                    break;
                case "ULProsTH":
                    result = "TH";
                    break;
                case "ULProsED":
                    result = "ED";
                    break;
                case "ULProsTR":
                    result = "TR";
                    break;
                case "ULProsWD":
                    result = "WD";
                    break;
                case "ULProsPH":
                    result = "PH";
                    break;

                case "LLProsTP":
                case "LLProsHD":
                    result = "HP";
                    break;
                case "LLProsTF":
                    result = "TF";
                    break;
                case "LLProsKD":
                    result = "KD";
                    break;
                case "LLProsTT":
                    result = "TT";
                    break;
                case "LLProsAD":
                    result = "AD";
                    break;
                case "LLProsPF":
                    result = "PF";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Runs the mapping manager for an existing content definition and returns the editor
        /// definitions to load, with the legacy job type as an out value. The query uses the stored
        /// device type (or the item ID) as both content definition ID and device type, the name
        /// without "DS5_", the stored version and, unless suppressed, the device parameters. Null
        /// is returned when the mapping forbids this version or nothing matches. A failed query
        /// with parameters is retried once with parameters suppressed.
        /// </summary>
        protected IList<LegacyEditorDefinition> GetProposedEditorsForContentDefinition(IInformationItem contentDefinitionItem, out string legacyJobType, bool suppressDeviceTypeParams = false) {
            legacyJobType = null;

            EnsureJobTypeMappingsInitialised();
            LegacyJobTypeMappingManager.ClearCurrentQuery();

            string contentDefinitionID = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyDeviceType, contentDefinitionItem.ID);

            string legacyAppVersion = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyAppVersion, "");
            IList<string> deviceParams = this.GetDeviceTypeParams(contentDefinitionItem);

            string contentDefinitionLegacyAppName = contentDefinitionID.Replace("DS5_", "");

            // Set only when the ID is "B1Default"; for other IDs this method leaves the flag as
            // ClearCurrentQuery left it.
            if (contentDefinitionID == "B1Default") {
                LegacyJobTypeMappingManager.ContentDefinitionB1Default = true;
            }

            LegacyJobTypeMappingManager.ContentDefinitionID = contentDefinitionID;
            LegacyJobTypeMappingManager.ContentDefinitionLegacyDeviceType = contentDefinitionID;
            LegacyJobTypeMappingManager.ContentDefinitionLegacyAppName = contentDefinitionLegacyAppName;
            LegacyJobTypeMappingManager.ContentDefinitionLegacyAppVersion = legacyAppVersion;

            // When parameters are suppressed they are not set, so the query runs with whatever
            // ClearCurrentQuery left in place.
            if (!suppressDeviceTypeParams) {
                LegacyJobTypeMappingManager.ContentDefinitionDeviceParams = deviceParams;
            }

            // If the manager moved the query to the installed version, the new version is written
            // back to the content definition item, logged and shown as progress. Example: stored
            // "5.0" and installed "5.14" give the progress text "5.0 -> 5.14". The item is changed
            // in memory here, not saved.
            if (LegacyJobTypeMappingManager.UpdateContentDefinitionToInstalledVersion()) {
                OBLogger.WriteOBLog("App Version Updated", "Application version for " + contentDefinitionID + " updated from " + legacyAppVersion + " to " + LegacyJobTypeMappingManager.ContentDefinitionLegacyAppVersion, 0);
                this.ReportProgress(legacyAppVersion + " -> " + LegacyJobTypeMappingManager.ContentDefinitionLegacyAppVersion);
                contentDefinitionItem.SetValue(PropertyStrings.LegacyAppVersion, LegacyJobTypeMappingManager.ContentDefinitionLegacyAppVersion);
            }

            bool result = LegacyJobTypeMappingManager.UpdateLegacyEditorsFromContentDefinition();
            if (!LegacyJobTypeMappingManager.AllowLoadingThisVersion) {
                if (suppressDeviceTypeParams) {
                    OBLogger.WriteOBLog("Invalid Legacy Application Installed", "Content definition found, but flagged as 'AllowLoadingThisVersion' = false for Content Definition: " + contentDefinitionItem + " (NOTE: DeviceTypeParameters suppressed in query)", 1);
                }
                else {
                    OBLogger.WriteOBLog("Invalid Legacy Application Installed", "Content definition found, but flagged as 'AllowLoadingThisVersion' = false for Content Definition: " + contentDefinitionItem, 1);
                }
                return null;
            }
            else if (result) {
                // The editor list is copied out because the manager's list belongs to its current
                // query and changes with the next one.
                var proposedLegacyEditors = new List<LegacyEditorDefinition>(LegacyJobTypeMappingManager.LegacyEditorDefinitions);
                legacyJobType = LegacyJobTypeMappingManager.LegacyJobType;

                if (suppressDeviceTypeParams) {
                    OBLogger.WriteOBLog("Legacy Editor Loading", "Found matching collection of " + proposedLegacyEditors.Count + " legacy editor definitions for content definition: " + contentDefinitionItem + " (NOTE: DeviceTypeParameters suppressed in query)", 0);
                }
                else {
                    OBLogger.WriteOBLog("Legacy Editor Loading", "Found matching collection of " + proposedLegacyEditors.Count + " legacy editor definitions for content definition: " + contentDefinitionItem, 0);
                }
                return proposedLegacyEditors;
            }
            else {
                if (suppressDeviceTypeParams) {
                    OBLogger.WriteOBLog("Legacy Editor Loading Error", "Cannot find matching legacy editor definitions for content definition: " + contentDefinitionItem + " (NOTE: DeviceTypeParameters suppressed in query)", 2);
                }
                else {
                    OBLogger.WriteOBLog("Legacy Editor Loading Error", "Cannot find matching legacy editor definitions for content definition: " + contentDefinitionItem, 2);
                }

                // The retry runs only when parameters were present, and the retried call has
                // suppression set, so it never retries again; without parameters a second query
                // would be identical, and null is returned.
                if (!suppressDeviceTypeParams && deviceParams.Count > 0) {
                    // try again suppressing device type parameters from the query
                    OBLogger.WriteOBLog("Legacy Editor Loading Error", "Will try again suppressing device type parameters in query", 2);
                    return GetProposedEditorsForContentDefinition(contentDefinitionItem, out legacyJobType, true);
                }
                else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Creates the mapping manager once, loads its default application mappings, and gives it a
        /// copy of the application definitions known at that moment. Later calls return at once, so
        /// the manager never sees definitions read after its creation. When the definitions are
        /// null at creation, InstalledLegacyApplications is left as the manager sets it.
        /// </summary>
        private void EnsureJobTypeMappingsInitialised() {
            if (LegacyJobTypeMappingManager == null) {
                this.LegacyJobTypeMappingManager = new LegacyJobTypeMappingManager();
                LegacyJobTypeMappingManager.SetDefaultLegacyAppMappings(LegacyJobTypeMappingManager);

                if (LegacyApplicationDefinitions != null) {
                    LegacyJobTypeMappingManager.InstalledLegacyApplications = new List<LegacyApplicationDefinition>(LegacyApplicationDefinitions);
                }
            }
        }

        /// <summary>
        /// Opens the default document for the job named in the action, or for the only job under a
        /// named device. The main window stays disabled for the whole attempt and is re-enabled in
        /// the finally block, even when an exception escapes. Pending import processing runs first,
        /// and a job with no content definition is processed again with saving. Then the editors
        /// are launched and the response reports the outcome. With no job found, the response is
        /// left as it came in.
        /// </summary>
        override protected void DoOpenDefaultDocument(IDSPluginAction action, IDSPluginActionResponse response) {
            OBLogger.WriteOBLog("Default Document", "legacy App info opening...", 0);

            this.RequestDisableMainWindow(true);
            try {
                Guid jobGuid = (Guid)action.GetActionDataValue(PluginDataStrings.JobGUIDKey, Guid.Empty);
                IInformationItem jobInfo = null;
                if (jobGuid != Guid.Empty) {
                    jobInfo = InformationManager.GetItem(jobGuid);
                }

                if (jobInfo == null) {
                    Guid deviceGuid = (Guid)action.GetActionDataValue(PluginDataStrings.DeviceGUIDKey, Guid.Empty);
                    if (deviceGuid != Guid.Empty) {
                        IInformationItem deviceInfo = InformationManager.GetItem(deviceGuid);
                        if (deviceInfo != null) {
                            var jobInfoItems = deviceInfo.FindMatchingItems(null, PropertyStrings.JobDataType);
                            // A device with zero or several jobs yields no job, and the response
                            // then stays untouched.
                            if (jobInfoItems.Count == 1) {
                                jobInfo = jobInfoItems[0];
                            }
                        }
                    }
                }

                if (jobInfo != null) {
                    if (DelayedProcessImportedJobIfNecessary(jobInfo)) {
                        OBLogger.WriteOBLog("Default Document", "prompting for device...", 0);

                        IInformationItem contentDefinitionItem = GetDefaultContentDefinitionItemForJob(jobInfo);
                        if (contentDefinitionItem == null) {
                            OBLogger.WriteOBLog("Default Document", "Falling back to trying to 'post-process' the job, in case it has been imported from DS5", 0);
                            // Processes the job with immediate saving and without ignoring
                            // failures. A match is saved and looked up again; no match shows the
                            // "Cannot find job type" progress and sets a user failure message.
                            if (ProcessImportedDS5Job(jobInfo, true, false)) {
                                contentDefinitionItem = GetDefaultContentDefinitionItemForJob(jobInfo);
                            }
                            else {
                                response.SetResponseDataValue("UserFailureMessage", GetTranslation(8008, "Cannot open the specified job.  You may not have the correct EvvoDor application installed on your system to edit these types of job."));
                            }
                        }

                        if (contentDefinitionItem != null) {
                            var launchStatus = LaunchLegacyEditorsDetailedResponse(contentDefinitionItem, jobInfo, true);
                            // PasswordReq reports Failed but still sets StopSearch, while
                            // Cancelled reports Success with StopSearch; Failed only sets a user
                            // failure message and leaves the result as it was.
                            if (launchStatus == LaunchedStatus.PasswordReq) {
                                response.SetResponseDataValue("StopSearch", true);
                                response.Result = ActionResult.Failed;
                                response.ResponseDetail = Name + " prompted user to enter password, but user cancelled: " + contentDefinitionItem.Guid;
                                OBLogger.WriteOBLog("Default Document Opening Cancelled", Name + " prompted user to enter password, but user cancelled: " + contentDefinitionItem.Guid, 0);
                            }
                            else if (launchStatus == LaunchedStatus.Cancelled) {
                                response.SetResponseDataValue("StopSearch", true);
                                response.Result = ActionResult.Success;
                                response.ResponseDetail = Name + " prompted user to choose new device type, but user cancelled: " + contentDefinitionItem.Guid;
                                OBLogger.WriteOBLog("Default Document Opening Cancelled", Name + " prompted user to choose new device type, but user cancelled: " + contentDefinitionItem.Guid, 0);
                            }
                            else if (launchStatus != LaunchedStatus.Failed) {
                                response.SetResponseDataValue("StopSearch", true);
                                response.Result = ActionResult.Success;
                                response.ResponseDetail = Name + " Launched plugin for content: " + contentDefinitionItem.Guid;
                                OBLogger.WriteOBLog("Default Document Opened", Name + " Launched plugin for content: " + contentDefinitionItem.Guid, 0);
                            }
                            else if (launchStatus == LaunchedStatus.Failed) {
                                response.SetResponseDataValue("UserFailureMessage", GetTranslation(8008, "Cannot open the specified job.  You may not have the correct EvvoDor application installed on your system to edit these types of job."));
                            }
                        }
                    }
                    else {
                        response.SetResponseDataValue("UserFailureMessage", GetTranslation(8008, "Cannot open the specified job.  You may not have the correct EvvoDor application installed on your system to edit these types of job."));
                    }
                }
            }
            finally {
                this.RequestEnableMainWindow(true);
            }
        }

        /// <summary>
        /// Returns true when the job needs no delayed processing, otherwise the result of
        /// processing it now with immediate saving. Failures are not ignored here, so a job that
        /// still has no match returns false, and its Metadata flag is set and saved again.
        /// </summary>
        private bool DelayedProcessImportedJobIfNecessary(IInformationItem jobItem) {
            bool result = true;
            if (jobItem != null) {
                IInformationItem metadataItem = jobItem.GetItem("Metadata", "Metadata");
                if (metadataItem != null && metadataItem.GetValueAsBool("RequiresImportPostProcessing", false)) {
                    OBLogger.WriteOBLog("Default Document", "Delayed post-processing happening now because metadata indicates 'RequiresImportPostProcesssing=True'", 0);
                    result = ProcessImportedDS5Job(jobItem, true);
                }
            }
            return result;
        }

        /// <summary>
        /// Asks the user to move a job to a device type its legacy application supports. It returns
        /// true to go on, false when the user cancels, and null when the user skips. Nothing is
        /// asked when the application supports no device types or already supports the job's
        /// device. With exactly one candidate the device level is set without a dialog, and
        /// updateOccurred stays false even when that succeeds. The mouse cursor override is cleared
        /// for the dialog and restored afterwards.
        /// </summary>
        protected override bool? PromptForNewDeviceType(IInformationItem jobItem, out bool updateOccurred, bool allowSkip = true) {
            OBLogger.WriteOBLog("LAIP", "PromptWindow", 0);
            updateOccurred = false;
            bool? success = true;
            Cursor savedCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;
            string legacyJobDeviceType = GetLegacyJobDeviceType(jobItem);
            IList<string> supportedDevices = GetSupportedDevicesForLegacyJob(jobItem);

            // Example: a Paula job whose device type is "LLProsTF" gets six ULPros candidates,
            // none equal to "LLProsTF", so the dialog opens with their names.
            if (!(supportedDevices.Count() == 0) && !supportedDevices.Contains(jobItem.Parent.GetValueAsString(PropertyStrings.DeviceTypeProperty))) {
                if (supportedDevices.Count > 1) {
                    var supportedDevicesNames = GetSupportedDevicesNames(jobItem);
                    LegacyDevicePromptWindow legacyDevicePromptWindow = new LegacyDevicePromptWindow(legacyJobDeviceType, supportedDevicesNames, this.Translations);
                    legacyDevicePromptWindow.AllowSkip = allowSkip;
                    legacyDevicePromptWindow.ShowDialog();
                    if (legacyDevicePromptWindow.DialogResult ?? false) {
                        // Choosing the level the job already has counts as success without any
                        // change.
                        if (legacyJobDeviceType != legacyDevicePromptWindow.SelectedDeviceLevel) {
                            success = SetNewDeviceLevel(jobItem, legacyDevicePromptWindow.SelectedDeviceLevel);
                            if (success ?? false) {
                                updateOccurred = true;
                            }
                        }
                    }
                    else if (legacyDevicePromptWindow.Skipped) {
                        // skip
                        success = null;
                    }
                    else {
                        success = false;
                    }
                }
                else {
                    success = SetNewDeviceLevel(jobItem, supportedDevices[0]);
                }
            }
            Mouse.OverrideCursor = savedCursor;
            return success;
        }

        /// <summary>
        /// Collects the device types the job's legacy application supports. Any application
        /// definition whose AppName occurs anywhere in the job's device type string contributes,
        /// installed or not, so "DS5_MovoPaula" matches both "MovoPaula" and "Paula". Entries
        /// containing "DS5_" are skipped, and duplicates are kept once in first-seen order. When
        /// nothing is found, the base lookup for non-legacy applications is used; with no
        /// definitions loaded the list stays empty.
        /// </summary>
        protected override IList<string> GetSupportedDevicesForLegacyJob(IInformationItem jobItem) {
            IList<string> supportedDevices = new List<string>();
            if (jobItem != null) {
                string applicationName = GetLegacyJobDeviceType(jobItem);
                if (!String.IsNullOrEmpty(applicationName)) {
                    applicationName = applicationName.Replace("C-Soft", "CSoft"); // in some DS5 builds, this device shortname was mistakenly entered.  Try to correct.

                    if (LegacyApplicationDefinitions != null) {
                        foreach (var ProcessDefinitionNode in LegacyApplicationDefinitions) {
                            if (applicationName.Contains(ProcessDefinitionNode.AppName)) {
                                foreach (var supportedDevice in ProcessDefinitionNode.SupportedDevices) {
                                    if (!supportedDevice.Contains("DS5_") && !supportedDevices.Contains(supportedDevice)) {
                                        supportedDevices.Add(supportedDevice);
                                    }
                                }
                            }
                        }

                        if (supportedDevices.Count == 0) {
                            supportedDevices = base.GetSupportedDevicesForNonDS5Application(applicationName);
                        }
                    }
                }
            }
            return supportedDevices;
        }

        /// <summary>
        /// Launches the editors for a content definition in a fixed order. After the device prompt,
        /// where a skip counts as going on, it refuses content flagged TargetsDS6 under default
        /// legacy handling. It then disables the main window, activates already loaded content,
        /// checks the application is supported, closes other plugins, and builds and fills the data
        /// blob proxy. Finally it prepares config files, creates, wraps, configures and initialises
        /// the editors, and launches them only if initialisation succeeded.
        /// </summary>
        private LaunchedStatus LaunchLegacyEditorsDetailedResponse(IInformationItem contentDefinitionItem, IInformationItem jobItem, bool defaultLegacyHandling = false) {
            var result = LaunchedStatus.Failed;
            bool updateOccurred;
            var proceed = PromptForNewDeviceType(jobItem, out updateOccurred);
            if (proceed ?? true) {
                // This return happens before the main window is disabled, so there is nothing to
                // re-enable.
                if (defaultLegacyHandling && contentDefinitionItem.GetValueAsBool(PropertyStrings.TargetsDS6, false)) {
                    return LaunchedStatus.Failed;
                }

                this.RequestDisableMainWindow(true);
                try {
                    OBLogger.WriteOBLog("Legacy Editor Launch", "Plugin: " + this + " searching for: " + contentDefinitionItem, 0);
                    ResetSplashScreen();

                    // Content that is already open is brought forward instead of starting a second
                    // set of editors.
                    if (ActivateContentIfLoaded(contentDefinitionItem)) {
                        // Short circuit - just show the launched app
                        result = LaunchedStatus.Success;
                        OBLogger.WriteOBLog("Launch Legacy Editors", "Editors already launched for content.  Activated first editor instead", 0);
                        return result;
                    }

                    // ApplicationSupportedForContent has already shown its own error message by
                    // this point, so this branch only logs.
                    if (!ApplicationSupportedForContent(contentDefinitionItem)) {
                        result = LaunchedStatus.NoApplication;
                        OBLogger.WriteOBLog("Abandoning Legacy Editor Launch", "No application is installed that can open this content: " + contentDefinitionItem, 1);
                        return result;
                    }

                    // Other plugins must close first; if any refuse, the launch stops with Failed.
                    if (!CloseAllOtherPlugins(false)) {
                        result = LaunchedStatus.Failed;
                        OBLogger.WriteOBLog("Abandoning Legacy Editor Launch", "Other plugins are still open", 0);
                        return result;
                    }

                    OBLogger.WriteOBLog("Legacy Editor Launch", "Get related about plugins for: " + contentDefinitionItem, 0);

                    IDSPlugin actionTakenByPlugin = GetRelatedAboutPlugin(contentDefinitionItem, jobItem);
                    SetSplashScreenForLoadingApplication(actionTakenByPlugin, contentDefinitionItem, jobItem);

                    IDataBlobProxy dataBlobProxy = CreateDataBlobProxy(jobItem, contentDefinitionItem);

                    // The proxy is filled from the information manager before the country is set
                    // and before the editors are created from it.
                    dataBlobProxy.UpdateFromInformationManager();
                    if (dataBlobProxy.NewJob) {
                        OBLogger.WriteOBLog("Data Blob Proxy", "'NewJob' flag set.", 0);
                    }
 
                    SetHomeCompanyCountryInBlob(dataBlobProxy);

                    PrepareCompatibilityConfigSettings(contentDefinitionItem);

                    IList<IEditor> legacyEditors = null;
                    try {
                        OBLogger.WriteOBLog("Legacy Editor Launch", "Get Legacy Editors for: " + contentDefinitionItem, 0);
                        legacyEditors = GetLegacyEditorInstances(contentDefinitionItem, dataBlobProxy);
                    }
                    catch (OBMedicalDevicePasswordRequiredException) {
                        // Password exceptions do not end the method. They set the status and leave
                        // legacyEditors null, so the launch steps below are skipped and
                        // PasswordReq or PasswordFail is returned.
                        OBLogger.WriteOBLog("Error loading legacy application", "Medical device pasword required", 1);
                        result = LaunchedStatus.PasswordReq;
                    }
                    catch (OBMedicalDevicePasswordInvalidException) {
                        OBLogger.WriteOBLog("Error loading legacy application", "Medical device pasword invalid", 1);
                        result = LaunchedStatus.PasswordFail;
                    }

                    if (legacyEditors != null && legacyEditors.Count > 0) {
                        IList<LegacyEditorWrapperPlugin> legacyEditorWrappers = WrapLegacyEditors(dataBlobProxy, legacyEditors, defaultLegacyHandling);

                        SetLegacyEditorProperties(contentDefinitionItem, legacyEditorWrappers, defaultLegacyHandling);

                        string legacyCountryID = GetCountryIDForJob(jobItem);
                        // The editors receive the job's country. The launch below proceeds only
                        // when InitialiseLegacyEditors returns true, while the synchroniser is set
                        // up either way; otherwise the status stays Failed.
                        bool allInitialised = InitialiseLegacyEditors(contentDefinitionItem, dataBlobProxy, legacyEditorWrappers, legacyCountryID);

                        InitialiseLegacyDataBlobSynchroniser(contentDefinitionItem, dataBlobProxy, legacyEditorWrappers);

                        if (allInitialised) {
                            // After launching, the application name, historical properties,
                            // completion step and related items are applied. The first plugin is
                            // activated, and the first wrapper is recorded as the plugin loaded
                            // for this content.
                            LaunchLegacyEditors(jobItem, legacyEditorWrappers);
                            result = LaunchedStatus.Success;
                            SetLegacyAppName(contentDefinitionItem, legacyEditorWrappers);

                            PopulateHistoricalProperties(jobItem, contentDefinitionItem, legacyEditorWrappers, dataBlobProxy);

                            CompleteLegacyEditorInitialisation(legacyEditors);

                            foreach (IDSPlugin editorWrapper in legacyEditorWrappers) {
                                PreparePluginRelatedItems(editorWrapper, contentDefinitionItem);
                            }

                            ActivateFirstPlugin(legacyEditorWrappers);

                            SetLoadedPluginAssociatedWithContent(contentDefinitionItem, legacyEditorWrappers[0]);
                        }
                    }
                }
                catch (OBEditorLoadException editorLoadException) {
                    // An editor load exception without a user message ends the launch silently
                    // with Failed; with one, it is logged and shown in a message box.
                    if (!string.IsNullOrEmpty(editorLoadException.UserMessage)) {
                        OBFileUtilities.WriteOBLog("EditorLoadException occurred", "Error loading editor: " + editorLoadException.EditorName + " - Message: " + editorLoadException.UserMessage);
                        System.Windows.Forms.MessageBox.Show(editorLoadException.UserMessage, System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
                catch (System.Reflection.TargetInvocationException ex) {
                    // Reflection-based loading wraps exceptions in TargetInvocationException. An
                    // inner editor load exception is handled like a direct one; anything else is
                    // rethrown after the finally block has re-enabled the main window.
                    System.Exception innerException = ex.InnerException;
                    if (innerException is OBEditorLoadException) {
                        OBEditorLoadException editorLoadException = (OBEditorLoadException)innerException;
                        if (!string.IsNullOrEmpty(editorLoadException.UserMessage)) {
                            OBFileUtilities.WriteOBLog("EditorLoadException occurred", "Error loading editor: " + editorLoadException.EditorName + " - Message: " + editorLoadException.UserMessage);
                            System.Windows.Forms.MessageBox.Show(editorLoadException.UserMessage, System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                    else {
                        throw;
                    }
                }
                finally {
                    this.RequestEnableMainWindow(true);
                }
                // The splash screen is closed after the window is re-enabled, on paths that get
                // this far.
                this.CloseSplashScreen();
            }
            else {
                // A false prompt result becomes Cancelled without disabling the main window or
                // touching the editors.
                result = LaunchedStatus.Cancelled;
            }

            return result;
        }

        /// <summary>
        /// Launches each wrapper in list order, showing its name on the splash screen first.
        /// </summary>
        protected override void LaunchLegacyEditors(IInformationItem jobItem, IList<LegacyEditorWrapperPlugin> legacyEditorWrappers) {
            foreach (LegacyEditorWrapperPlugin legacyEditorWrapper in legacyEditorWrappers) {
                ShowSplashScreen(null, null, "Launching: " + legacyEditorWrapper.LegacyEditorName);
                LaunchDocumentEditorPlugin(legacyEditorWrapper, jobItem, false);
            }
        }

        /// <summary>
        /// Only the "B1Default" content type is handled, with device parameters derived from the B1
        /// data of the target item; any other type returns null.
        /// </summary>
        override protected IInformationItem AddContent(IInformationItem targetItem, string contentType, string contentTypeIndication) {
            IInformationItem contentItem = null;
            if (contentType == "B1Default") {
                contentItem = AddDefaultDocumentsForLegacyB1Job(contentType, contentTypeIndication, targetItem, GetDefaultB1DeviceTypeParameters(targetItem));
            }
            return contentItem;
        }

        private IList<string> GetDefaultB1DeviceTypeParameters(IInformationItem targetItem) {
            return GetLegacyAppDeviceParamsFromB1Info(targetItem);
        }

        /// <summary>
        /// Handles only "B1Default" content definitions whose AppName is the literal "LegacyApp".
        /// It launches them for the nearest job ancestor and reports true whatever the launch
        /// outcome; anything else returns false.
        /// </summary>
        override protected bool ShowContent(IInformationItem contentDefinitionItem, bool switchToContent, int? versionNumber) {
            bool result = false;

            // Allow LaunchLegacyEditors to to do this both when the user explicitly chooses to open these jobs, or when DS6 dafaults legacy jobs to open
            if (contentDefinitionItem.ID == "B1Default" && contentDefinitionItem.GetValueAsString(PropertyStrings.AppName, "") == "LegacyApp") {
                IInformationItem informationItem = contentDefinitionItem.FindAncestorOfType(PropertyStrings.JobDataType);
                if (informationItem != null) {
                    // call launch legacy editors, pass the plugin's name to allow it to respond with data blob proxy etc
                    LaunchLegacyEditors(contentDefinitionItem, informationItem, true);
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Printing is accepted only for requests flagged "LegacyDS5" whose application, with
        /// "DS5_" in front, is among the supported devices.
        /// </summary>
        override protected bool CheckCanPrintFromRequest(IOBPrintReport printReport, string appName, IList<string> flags) {
            if (flags != null && flags.Contains("LegacyDS5")) {
                if (GetSupportedDevices().Contains("DS5_" + appName)) {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same gate as CheckCanPrintFromRequest. The wrapper behind the target plugin supplies
        /// both the content definition GUID and the data blob that is printed.
        /// </summary>
        override protected void PreparePrintReportFromRequest(IOBPrintReport printReport, string appName, IList<string> flags) {
            if (flags != null && flags.Contains("LegacyDS5")) {
                if (GetSupportedDevices().Contains("DS5_" + appName)) {
                    PrintoutType printoutType = this.GetPrintoutType();

                    var legacyEditorWrapper = GetLegacyEditorWrapperFromPlugin(printReport.TargetPlugin);
                    var contentDefinitionItem = this.InformationManager.GetItem(legacyEditorWrapper.RelatedContentDefinitionItemGuid);
                    PrintLegacyDataBlob(contentDefinitionItem, legacyEditorWrapper.LegacyDataBlob, printoutType, printReport);
                }
            }
        }

        /// <summary>
        /// A wrapper is printable when its application, prefixed with "DS5_", is a supported
        /// device; a null wrapper is not.
        /// </summary>
        override protected bool LegacyEditorSupportedForPrinting(LegacyEditorWrapper targetLegacyEditorWrapper) {
            return targetLegacyEditorWrapper != null && GetSupportedDevices().Contains("DS5_" + targetLegacyEditorWrapper.AppName);
        }

        /// <summary>
        /// Returns the relative path of the print DLL for a content definition, built as
        /// application folder, "Printing", then file name. EasySelect and Paula choose by the first
        /// matching parameter in a fixed order. Example: DS5_EasySelect with "AD" gives
        /// EasySelect\Printing\PrintSymes.dll. Device types not listed, such as DS5_MovoPaula, give
        /// null.
        /// </summary>
        override protected string GetPrintDllNameForContent(IInformationItem contentDefinitionItem) {
            string result = null;
            string deviceType = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyDeviceType, "");
            var deviceParams = GetDeviceTypeParams(contentDefinitionItem);

            switch (deviceType) {
                case "DS5_SampleApp":
                    result = System.IO.Path.Combine("SampleApp", "Printing", "PrintSample.dll");
                    break;
                case "DS5_EasySelect":
                    if (deviceParams.Contains("HD")) {
                        result = System.IO.Path.Combine("EasySelect", "Printing", "PrintHD.dll");
                    }
                    else if (deviceParams.Contains("TF")) {
                        result = System.IO.Path.Combine("EasySelect", "Printing", "PrintTF.dll");
                    }
                    else if (deviceParams.Contains("KD")) {
                        result = System.IO.Path.Combine("EasySelect", "Printing", "PrintKD.dll");
                    }
                    else if (deviceParams.Contains("TT")) {
                        result = System.IO.Path.Combine("EasySelect", "Printing", "PrintTT.dll");
                    }
                    else if (deviceParams.Contains("AD")) {
                        result = System.IO.Path.Combine("EasySelect", "Printing", "PrintSymes.dll");
                    }
                    else if (deviceParams.Contains("PF")) {
                        result = System.IO.Path.Combine("EasySelect", "Printing", "PrintChopart.dll");
                    }
                    break;
                case "DS5_TFDesign":
                    result = System.IO.Path.Combine("TFDesign", "Printing", "PrintTF.dll");
                    break;
                case "DS5_TTDesign":
                    result = System.IO.Path.Combine("TTDesign", "Printing", "PrintTT.dll");
                    break;
                case "DS5_CSoft":
                    result = System.IO.Path.Combine("CSoft", "Printing", "PrintCSoft.dll");
                    break;
                case "DS5_GARMENIX":
                    result = System.IO.Path.Combine("GARMENIX", "Printing", "PrintGARMENIX.dll");
                    break;
                case "DS5_MyolinoSoft":
                    result = System.IO.Path.Combine("MyolinoSoft", "Printing", "phsPrint.dll");
                    break;
                case "DS5_X-Soft":
                    result = System.IO.Path.Combine("X-Soft", "Printing", "PrintX.dll");
                    break;
                case "DS5_ElbowSoft":
                    result = System.IO.Path.Combine("ElbowSoft", "Printing", "OBElbSftPrint.dll");
                    break;
                case "DS5_Paula":
                    if (deviceParams.Contains("SD")) {
                        result = System.IO.Path.Combine("Paula", "Printing", "PrintSD.dll");
                    }
                    else if (deviceParams.Contains("TH")) {
                        result = System.IO.Path.Combine("Paula", "Printing", "PrintTH.dll");
                    }
                    else if (deviceParams.Contains("ED")) {
                        result = System.IO.Path.Combine("Paula", "Printing", "PrintED.dll");
                    }
                    else if (deviceParams.Contains("TR")) {
                        result = System.IO.Path.Combine("Paula", "Printing", "PrintTR.dll");
                    }
                    else if (deviceParams.Contains("WD")) {
                        result = System.IO.Path.Combine("Paula", "Printing", "PrintWD.dll");
                    }
                    else if (deviceParams.Contains("TC")) {
                        result = System.IO.Path.Combine("Paula", "Printing", "PrintTC.dll");
                    }
                    else if (deviceParams.Contains("PH")) {
                        result = System.IO.Path.Combine("Paula", "Printing", "PrintTC.dll");
                    }
                    break;
            }
            return result;
        }


        /// <summary>
        /// True only when the stored legacy device type is among the supported devices, so an empty
        /// type is unsupported. Every false answer also shows a modal error box, logs and reports
        /// progress, so a caller that only wants to test support gets this user interface too.
        /// </summary>
        override protected bool ApplicationSupportedForContent(IInformationItem contentDefinitionItem) {
            bool result = false;
            string legacyDeviceType = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyDeviceType, "");
            if (!String.IsNullOrEmpty(legacyDeviceType)) {
                IList<string> supportedDevices = GetSupportedDevices();
                if (supportedDevices != null) {
                    result = supportedDevices.Contains(legacyDeviceType);
                }
            }

            if (!result) {
                System.Windows.Forms.MessageBox.Show(GetTranslation(8008, "Cannot open the specified job.  You may not have the correct EvvoDor application installed on your system to edit these types of job."),
                    GetTranslation(99623, "Error"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                OBLogger.WriteOBLog("Error Creating Content Definition", "Could not find application supporting content definition: " + contentDefinitionItem, 2);
                ReportProgress(GetTranslation(99702, "Cannot find job type"));
            }

            return result;
        }

        /// <summary>
        /// Returns the relative path of a compatibility DLL for the four listed device types and
        /// null for all others.
        /// </summary>
        protected override string GetCompatibilityDllNameForContent(IInformationItem contentDefinitionItem) {
            string result = null;
            string deviceType = contentDefinitionItem.GetValueAsString(PropertyStrings.LegacyDeviceType, "");
            var deviceParams = GetDeviceTypeParams(contentDefinitionItem);

            switch (deviceType) {
                case "DS5_SampleApp":
                    result = System.IO.Path.Combine("Applications", "SampleApp", "Compatibility", "SampleAppCompatibility.dll");
                    break;
                case "DS5_EasySelect":
                    result = System.IO.Path.Combine("Applications", "EasySelect", "Compatibility", "ESCompatibility.dll");
                    break;
                case "DS5_TFDesign":
                    result = System.IO.Path.Combine("Applications", "TFDesign", "Compatibility", "TFCompatibility.dll");
                    break;
                case "DS5_TTDesign":
                    result = System.IO.Path.Combine("Applications", "TTDesign", "Compatibility", "TTCompatibility.dll");
                    break;
            }
            return result;
        }

        /// <summary>
        /// The base resolution runs first, and only a request whose simple name is exactly
        /// "PROSTHESISSETUPSUPPORT" can have that result replaced. AssemblyName parsing separates
        /// version and culture from the name, so every requested version of that assembly is
        /// handled alike.
        /// </summary>
        override protected System.Reflection.Assembly AssemblyResolve(string targetAssemblyName, System.Reflection.Assembly requestingAssembly) {
            var result = base.AssemblyResolve(targetAssemblyName, requestingAssembly);

            var asm = new System.Reflection.AssemblyName(targetAssemblyName);
            string asmName = asm.Name;
            switch (asmName) {
                case "PROSTHESISSETUPSUPPORT":
                    result = GetProsthesisSetupSupportAssembly(requestingAssembly, result);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Handles only requests coming from PrintX.dll. It climbs three folders above the DLL's
        /// folder and loads the support DLL from Editors\XSoftEditors\1.2 there, falling back to
        /// 1.0. Example: PrintX.dll in R\Applications\X-Soft\Printing gives R, then
        /// R\Editors\XSoftEditors\1.2\PROSTHESISSETUPSUPPORT.dll. If neither file exists, or the
        /// folder tree is too shallow, the base result is returned unchanged.
        /// </summary>
        private System.Reflection.Assembly GetProsthesisSetupSupportAssembly(System.Reflection.Assembly requestingAssembly, System.Reflection.Assembly resolvedAssembly) {
            string legacyAssemblyPath = requestingAssembly.Location;
            System.IO.FileInfo assemblyFileInfo = new System.IO.FileInfo(legacyAssemblyPath);
            System.IO.DirectoryInfo printingDir = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(legacyAssemblyPath));

            if (assemblyFileInfo.Name == "PrintX.dll") {
                System.IO.DirectoryInfo currentAppDir = null;
                if (printingDir != null) {
                    if ((printingDir.Parent != null) && (printingDir.Parent.Parent != null)) {
                        currentAppDir = printingDir.Parent.Parent.Parent;
                    }
                }

                if (currentAppDir != null) {
                    string dllPath = System.IO.Path.Combine(new string[] { currentAppDir.FullName, "Editors", "XSoftEditors", "1.2", "PROSTHESISSETUPSUPPORT.dll" });
                    if (!System.IO.File.Exists(dllPath)) {
                        OBLogger.WriteOBLog("Assembly Resolve", "Explicit handling for PROSTHESISSETUPSUPPORT -- could not find a valid version at: " + dllPath, 0);
                        dllPath = System.IO.Path.Combine(new string[] { currentAppDir.FullName, "Editors", "XSoftEditors", "1.0", "PROSTHESISSETUPSUPPORT.dll" });
                    }

                    if (System.IO.File.Exists(dllPath)) {
                        OBLogger.WriteOBLog("Assembly Resolve", "Explicit handling for PROSTHESISSETUPSUPPORT -- loading from: " + dllPath, 0);
                        // Assembly.LoadFrom loads the file from the given path in the load-from
                        // context.
                        resolvedAssembly = System.Reflection.Assembly.LoadFrom(dllPath);
                    }
                    else {
                        OBLogger.WriteOBLog("Assembly Resolve", "Explicit handling for PROSTHESISSETUPSUPPORT -- could not find a valid version at: " + dllPath, 0);
                    }
                }
            }
            return resolvedAssembly;
        }

        /// <summary>
        /// Icon cache keyed by icon name and shared by all GetIconForContentDefinition calls on
        /// this instance; a null value records that no image exists for that name.
        /// </summary>
        private Dictionary<string, ImageSource> cachedJobTypeIcons = new Dictionary<string, ImageSource>();
    }
}
