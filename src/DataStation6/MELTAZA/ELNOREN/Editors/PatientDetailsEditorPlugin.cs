/*
 * Plugs a patient details editor into the document editor plugin base, turning off
 * missing-XML-comment warning 1591 here.
 */
#pragma warning disable 1591

namespace MELTAZA.ELNOREN.Editors {
    
    
    /// <summary>
    /// PatientDetailsEditorPlugin
    /// </summary>
    public class PatientDetailsEditorPlugin : DocumentEditorPlugin {
        
        
        protected override void CreateDocumentEditorInstance() {
            base.DocumentEditor = new MELTAZA.ELNOREN.Editors.PatientDetailsEditor();
        }
        
        public override double PluginIndex {
            get {
                return 10;
            }
        }
        
        /// <summary>
        /// Both indexes match the device details plugin's values, 10 and 50, so only the editor
        /// built differs.
        /// </summary>
        public override double GroupIndex {
            get {
                return 50;
            }
        }
    }
}

#pragma warning restore 1591
