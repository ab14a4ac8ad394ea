// The shell's part for the legacy WinForms editors of one package, as 060 does it
// (LegacyApplicationInformationPlugin.GetProposedEditorsForContentDefinition / GetLegacyEditorInstances /
// CreateLegacyEditorInstanceFromDefinition and LegacyApplicationInformationPluginBase.InitialiseLegacyEditors):
// the job's data blob (a job data set written as XML with its schema, as DS5 jobs store it) goes into a
// DataBlobProxy, the editors are registered as owners, their DLLs loaded by path and their classes created
// with the proxy together, in order (the first builds what the others share), filled from the blob, shown as
// tabs and the first activated (a refusal to load is shown in a message box, as 060 shows it, exit code 1);
// on close their values go back into the blob, which is written back to the file.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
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
            string blobFile = args.Length < 3 ? null : args[args.Length - 1];
            bool package = blobFile != null && Directory.Exists(args[0]);
            if (blobFile == null || package && args.Length != 3)
            {
                Console.Error.WriteLine("usage: LegacyEditorHost <legacy root> <application> <job data blob file> | <editor DLL> <editor class name>... <job data blob file>");
                return 2;
            }
            Application.EnableVisualStyles();
            DataBlobProxy blob = LoadBlob(blobFile);
            IList<IEditor> editors;
            try
            {
                editors = package ? CreatePackageEditors(args[0], args[1], blob) : CreateEditors(args.Skip(1).Take(args.Length - 2).Select(x => new[] { args[0], x }).ToList(), blob);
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
            if (editors.Count == 0)
            {
                Console.Error.WriteLine("no installed package of " + args[1] + " in " + args[0]);
                return 2;
            }
            Application.Run(HostForm(editors, blob, blobFile));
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
        /// The editors of an application's package as 060 finds them for its content definition (DS5_ and the
        /// name, the installed version): the packages (*.pkd, below Applications) and job types (*.apdef, below
        /// JobTypes) of the legacy root, the editors the content definition maps to, in that order, each from
        /// the legacy root's Editors \ directory \ version \ DLL. None when the application is not installed.
        /// </summary>
        public static IList<IEditor> CreatePackageEditors(string legacyRoot, string appName, DataBlobProxy blob)
        {
            LegacyPKDReader reader = new LegacyPKDReader { PKDRootPath = Path.Combine(legacyRoot, "Applications"), ApDefRootPath = Path.Combine(legacyRoot, "JobTypes") };
            LegacyJobTypeMappingManager mappings = new LegacyJobTypeMappingManager { InstalledLegacyApplications = reader.GetLegacyApplicationDefinitions() };
            LegacyJobTypeMappingManager.SetDefaultLegacyAppMappings(mappings);
            mappings.ContentDefinitionID = mappings.ContentDefinitionLegacyDeviceType = "DS5_" + appName;
            mappings.ContentDefinitionLegacyAppName = appName;
            mappings.ContentDefinitionLegacyAppVersion = mappings.InstalledLegacyApplications.Where(x => x.AppName == appName && x.IsInstalled).Select(x => x.AppVersion).FirstOrDefault();
            if (!mappings.UpdateLegacyEditorsFromContentDefinition())
                return new List<IEditor>();
            IList<LegacyEditorDefinition> definitions = reader.GetLegacyEditorDefinitions();
            return CreateEditors(mappings.LegacyEditorDefinitions.Select(x => definitions.First(d => d.EditorName == x.EditorName && d.EditorVersion == x.EditorVersion))
                .Select(d => new[] { Path.Combine(legacyRoot, "Editors", d.EditorDirectory, d.EditorVersion, d.EditorDLLName), d.EditorClassName }).ToList(), blob);
        }

        /// <summary>
        /// The editors (DLL and class each), registered as owners of the blob, created in order and then filled
        /// from it. An editor's version is the folder its DLL lies in (editor root \ directory \ version \ DLL)
        /// and its name the class's own name, as the package definitions name them.
        /// </summary>
        public static IList<IEditor> CreateEditors(IList<string[]> dllAndClass, DataBlobProxy blob)
        {
            foreach (string[] editor in dllAndClass)
                blob.AddOwner(editor[1].Substring(editor[1].LastIndexOf('.') + 1), Path.GetFileName(Path.GetDirectoryName(Path.GetFullPath(editor[0]))), Guid.Empty);
            List<IEditor> editors = dllAndClass.Select(x => (IEditor)Activator.CreateInstance(Assembly.LoadFrom(x[0]).GetType(x[1], true), blob)).ToList();
            blob.SetStateValue("CountryID", RegionInfo.CurrentRegion.TwoLetterISORegionName, Category.Root, "AppInfoPlugin");
            editors.ForEach(x => x.JobDataToControlValues());
            return editors;
        }

        /// <summary>One tab an editor; the first is active, a tab switch (also by an editor's request) moves the activation.</summary>
        public static Form HostForm(IList<IEditor> editors, DataBlobProxy blob, string blobFile)
        {
            Control first = (Control)editors[0];
            Form form = new Form { Text = editors[0].MyDisplayName, ClientSize = first.Width > 0 && first.Height > 0 ? first.Size + new System.Drawing.Size(8, 48) : new System.Drawing.Size(1016, 700) };
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            StatusStrip status = new StatusStrip();
            ToolStripStatusLabel statusText = new ToolStripStatusLabel();
            status.Items.Add(statusText);
            form.Controls.Add(tabs);
            form.Controls.Add(status);
            IEditor active = editors[0];
            foreach (IEditor editor in editors)
            {
                TabPage page = new TabPage(editor.MyDisplayName);
                ((Control)editor).Dock = DockStyle.Fill;
                page.Controls.Add((Control)editor);
                tabs.TabPages.Add(page);
                editor.UpdateStatusString += (s, e) => { statusText.Text = e.statusString; };
                editor.TabSwitchRequested += (s, e) =>
                {
                    statusText.Text = "tab switch requested: " + e.TargetTabName;
                    IEditor target = editors.FirstOrDefault(x => x.MyName == e.TargetTabName);
                    if (target != null)
                        tabs.SelectedIndex = editors.IndexOf(target);
                };
                editor.SaveMyData += (s, e) =>
                {
                    editors.ToList().ForEach(x => x.ControlValuesToJobData());
                    SaveBlob(blob, blobFile);
                    return SuccessFlags.Success;
                };
                editor.RequestCloseJob += (s, e) => form.Close();
                editor.RequestCloseJobImmediately += (s, e) => form.Close();
            }
            tabs.SelectedIndexChanged += (s, e) =>
            {
                IEditor next = editors[tabs.SelectedIndex];
                active.BecomeInactive(next.MyName);
                next.BecomeActive(active.MyName);
                active = next;
            };
            form.Shown += (s, e) => active.BecomeActive("");
            form.FormClosing += (s, e) =>
            {
                active.BecomeInactive("");
                editors.ToList().ForEach(x => x.ControlValuesToJobData());
                if (!editors.All(x => x.PrepareForClose()))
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
