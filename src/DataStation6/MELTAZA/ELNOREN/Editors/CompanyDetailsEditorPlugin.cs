
/*
 * Supplies a company-details editor as a document editor plugin, with a fixed "Admin" group name
 * and constant plugin and group index values.
 */
namespace MELTAZA.ELNOREN.Editors
{
    /// <inheritdoc />
    public class CompanyDetailsEditorPlugin : DocumentEditorPlugin
    {
        /// <inheritdoc />
        protected override void CreateDocumentEditorInstance()
        {
            // Each call replaces DocumentEditor with a fresh CompanyDetailsEditor instance.
            DocumentEditor = new CompanyDetailsEditor();
        }

        /// <inheritdoc />
        public override string GroupName
        {
            get
            {
                return "Admin";
            }
        }

        /// <inheritdoc />
        public override double PluginIndex
        {
            get
            {
                // Plugin and group indexes are constants, so they are the same on every read.
                return 10;
            }
        }

        /// <inheritdoc />
        public override double GroupIndex
        {
            get
            {
                return 50;
            }
        }
    }
}
