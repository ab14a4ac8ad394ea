/*
 * Finds the compiled help file for an application and opens it, preferring a copy named with the
 * user's language code and falling back to the plain one. GetHelpFile does the lookup in the Help
 * folder under the program root. ShowHelpTopic calls it; when no file is found it logs and tells
 * the user, and otherwise it opens the file at a topic or at its start.
 */
using System;
using System.IO;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Utilities;

namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Context help: opens the topic in the compiled help file of the application, in the user's
    /// language where such a file exists (Help\&lt;AppName&gt;_&lt;ISO&gt;.chm below the program's
    /// root, else Help\&lt;AppName&gt;.chm).
    /// </summary>
    public class DSHelp
    {
        private readonly string languageISO;
        private readonly ITranslationsBindableWrapper translations;

        public DSHelp(string languageISO, ITranslationsBindableWrapper translations)
        {
            this.languageISO = languageISO;
            this.translations = translations;
        }

        public string GetHelpFile(string applicationName)
        {
            string name = string.IsNullOrEmpty(applicationName) ? "DataStation" : applicationName;
            string helpFolder = Path.Combine(DSTools.GetOBRootPath(false, false), "Help");
            string localised = Path.Combine(helpFolder, name + "_" + languageISO + ".chm");
            // The language check stops an empty code from matching a file such as Lab_.chm. For
            // example, name Lab with code de gives Help\Lab_de.chm if it exists, else
            // Help\Lab.chm, else null.
            if (!string.IsNullOrEmpty(languageISO) && File.Exists(localised))
                return localised;
            string general = Path.Combine(helpFolder, name + ".chm");
            return File.Exists(general) ? general : null;
        }

        public void ShowHelpTopic(string applicationName, string topic)
        {
            string helpFile = GetHelpFile(applicationName);
            if (helpFile == null)
            {
                OBLogger.WriteOBLog("Help", "No help file for " + applicationName + " (" + languageISO + ")", 1);
                System.Windows.MessageBox.Show("No help is available for this topic.");
                return;
            }
            // An empty topic opens the help file at its start page instead of at a named topic.
            if (string.IsNullOrEmpty(topic))
                System.Windows.Forms.Help.ShowHelp(null, helpFile);
            else
                System.Windows.Forms.Help.ShowHelp(null, helpFile, System.Windows.Forms.HelpNavigator.Topic, topic);
        }
    }
}
