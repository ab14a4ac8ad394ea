using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Forms;
using MELTAZA.ELNOREN.Plugins;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// The plugin around one LegacyEditorWrapper: the legacy application plugin creates it with the
    /// legacy editor, its data blob and synchroniser, and the shell then drives it like any document
    /// editor plugin. "SetLegacyProperties" sets the wrapper's compatibility switches and
    /// "SuppressStatusBar" hides the status bar for apps that show their own.
    /// </summary>
    public class LegacyEditorWrapperPlugin : DocumentEditorPlugin
    {
        public LegacyEditorWrapperPlugin(IEditor legacyEditor, IDataBlobProxy legacyDataBlob, bool defaultLegacyHandling)
        {
            LegacyEditor = legacyEditor;
            LegacyDataBlob = legacyDataBlob;
            DefaultLegacyHandling = defaultLegacyHandling;
        }

        public IEditor LegacyEditor { get; private set; }

        public IDataBlobProxy LegacyDataBlob { get; private set; }

        public IDataBlobSynchroniser LegacyDataBlobSynchroniser
        {
            get { return LegacyEditorWrapper.LegacyDataBlobSynchroniser; }
            set { LegacyEditorWrapper.LegacyDataBlobSynchroniser = value; }
        }

        public bool DefaultLegacyHandling { get; private set; }

        public bool RequiresRealDataBlob
        {
            get { return LegacyEditorWrapper.RequiresRealDataBlob; }
            set { LegacyEditorWrapper.RequiresRealDataBlob = value; }
        }

        public string LegacyEditorName
        {
            get { return LegacyEditor != null ? LegacyEditor.MyName : null; }
        }

        public LegacyEditorWrapper LegacyEditorWrapper
        {
            get
            {
                EnsureDocumentEditorInstanceCreated();
                return (LegacyEditorWrapper)DocumentEditor;
            }
        }

        protected override void CreateDocumentEditorInstance()
        {
            DocumentEditor = new LegacyEditorWrapper
            {
                LegacyEditor = LegacyEditor,
                LegacyDataBlob = LegacyDataBlob,
                DefaultLegacyHandling = DefaultLegacyHandling
            };
        }

        protected override IDSPluginActionResponse Do(IDSPluginAction action)
        {
            IDSPluginActionResponse response = base.Do(action);

            if (response.Result == ActionResult.DidNotPerform)
            {
                switch (action.ActionType)
                {
                    case "SetLegacyProperties":
                        DoSetLegacyProperties(action, response);
                        break;
                    case "SuppressStatusBar":
                        SuppressStatusBar = true;
                        response.Result = ActionResult.Success;
                        break;
                    case "GetLegacyDataBlob":
                        response.SetResponseDataValue("DataBlob", LegacyDataBlob);
                        response.Result = ActionResult.Success;
                        break;
                }
            }

            return response;
        }

        /// <summary>
        /// Only the switches named in the action change; the others keep their values.
        /// </summary>
        private void DoSetLegacyProperties(IDSPluginAction action, IDSPluginActionResponse response)
        {
            var wrapper = LegacyEditorWrapper;
            wrapper.EnsureDS5EventOrder = (bool)action.GetActionDataValue("EnsureDS5EventOrder", wrapper.EnsureDS5EventOrder);
            wrapper.SuppressControlValuesValidBeforeSynchroniseLegacyJobData = (bool)action.GetActionDataValue("SuppressControlValuesValidBeforeSynchroniseLegacyJobData", wrapper.SuppressControlValuesValidBeforeSynchroniseLegacyJobData);
            wrapper.SuppressControlValuesValidOnPrepareForClose = (bool)action.GetActionDataValue("SuppressControlValuesValidOnPrepareForClose", wrapper.SuppressControlValuesValidOnPrepareForClose);
            response.Result = ActionResult.Success;
        }
    }
}
