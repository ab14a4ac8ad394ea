// The shell's part for one legacy WinForms editor, as 060 does it
// (LegacyApplicationInformationPlugin.GetLegacyEditorInstances / CreateLegacyEditorInstanceFromDLL and
// LegacyApplicationInformationPluginBase.InitialiseLegacyEditors): the job's data blob (a job data set
// written as XML with its schema, as DS5 jobs store it) goes into a DataBlobProxy, the editor is
// registered as owner, its DLL is loaded by path, its class created with the proxy, filled from the blob,
// shown and activated (a refusal to load is shown in a message box, as 060 shows it, exit code 1); on close
// its values go back into the blob, which is written back to the file.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MELTAZA.ELNOREN;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Forms;
using MELTAZA.ELNOREN.Tools;

namespace LegacyEditorHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: LegacyEditorHost <editor DLL> <editor class name> <job data blob file>");
                return 2;
            }
            Application.EnableVisualStyles();
            DataBlobProxy blob = LoadBlob(args[2]);
            IEditor editor;
            try
            {
                editor = CreateEditor(args[0], args[1], blob);
            }
            catch (Exception ex) when (ex is OBEditorLoadException || ex is TargetInvocationException && ex.InnerException is OBEditorLoadException)
            {
                // the editor refused to load (e.g. its licence): shown as 060 shows it, the job is not opened
                OBEditorLoadException editorLoadException = ex as OBEditorLoadException ?? (OBEditorLoadException)ex.InnerException;
                if (!string.IsNullOrEmpty(editorLoadException.UserMessage))
                {
                    OBFileUtilities.WriteOBLog("EditorLoadException occurred", "Error loading editor: " + editorLoadException.EditorName + " - Message: " + editorLoadException.UserMessage);
                    MessageBox.Show(editorLoadException.UserMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                return 1;
            }
            Form form = HostForm(editor, blob, args[2]);
            Application.Run(form);
            return 0;
        }

        /// <summary>
        /// The proxy over the job's blob file; a file that does not exist yet gives an empty job.
        /// </summary>
        public static DataBlobProxy LoadBlob(string blobFile)
        {
            DataBlobProxy blob = new DataBlobProxy();
            if (File.Exists(blobFile))
            {
                DataSet ds = new DataSet { Locale = CultureInfo.InvariantCulture };
                ds.ReadXml(blobFile, XmlReadMode.ReadSchema);
                blob.SetJobDataSet(ds);
            }
            return blob;
        }

        public static void SaveBlob(DataBlobProxy blob, string blobFile)
        {
            blob.GetJobDataSet().WriteXml(blobFile, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// The editor's version is the folder its DLL lies in (editor root \ directory \ version \ DLL)
        /// and its name the class's own name, as the package definitions name them.
        /// </summary>
        public static IEditor CreateEditor(string dllPath, string className, DataBlobProxy blob)
        {
            string version = Path.GetFileName(Path.GetDirectoryName(Path.GetFullPath(dllPath)));
            blob.AddOwner(className.Substring(className.LastIndexOf('.') + 1), version, Guid.Empty);
            Type editorType = Assembly.LoadFrom(dllPath).GetType(className, true);
            IEditor editor = (IEditor)Activator.CreateInstance(editorType, blob);
            blob.SetStateValue("CountryID", RegionInfo.CurrentRegion.TwoLetterISORegionName, Category.Root, "AppInfoPlugin");
            editor.JobDataToControlValues();
            return editor;
        }

        public static Form HostForm(IEditor editor, DataBlobProxy blob, string blobFile)
        {
            Control view = (Control)editor;
            Form form = new Form { Text = editor.MyDisplayName, ClientSize = view.Width > 0 && view.Height > 0 ? view.Size : new System.Drawing.Size(1016, 655) };
            StatusStrip status = new StatusStrip();
            ToolStripStatusLabel statusText = new ToolStripStatusLabel();
            status.Items.Add(statusText);
            view.Dock = DockStyle.Fill;
            form.Controls.Add(view);
            form.Controls.Add(status);
            editor.UpdateStatusString += (s, e) => { statusText.Text = e.statusString; };
            editor.TabSwitchRequested += (s, e) => { statusText.Text = "tab switch requested: " + e.TargetTabName; };
            editor.SaveMyData += (s, e) =>
            {
                editor.ControlValuesToJobData();
                SaveBlob(blob, blobFile);
                return SuccessFlags.Success;
            };
            editor.RequestCloseJob += (s, e) => form.Close();
            editor.RequestCloseJobImmediately += (s, e) => form.Close();
            form.Shown += (s, e) => editor.BecomeActive("");
            form.FormClosing += (s, e) =>
            {
                editor.BecomeInactive("");
                editor.ControlValuesToJobData();
                if (!editor.PrepareForClose())
                {
                    e.Cancel = true;
                    return;
                }
                SaveBlob(blob, blobFile);
            };
            return form;
        }
    }
}
