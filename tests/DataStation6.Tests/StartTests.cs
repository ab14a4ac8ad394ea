using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELTAZA.ELNOREN.Utilities;
using Microsoft.CSharp;
using Xunit;

namespace DataStation6.Tests
{
    // The start-up pieces that touch no WPF type. DSFrameworkManager itself cannot be loaded under
    // Mono (its fields are WPF types), so its setting handlers and its database choice are not
    // reached here; the plugin catalogs are built through the DSTools calls it makes.
    public class StartTests
    {
        // DSFrameworkManager.CreateAppInfoAssemblyCatalogs: the development folders (AppInfoPluginsDevPaths)
        // drop obj and bin, so a plugin built there counts once.
        [Fact]
        public void AppInfoDevCatalogsSkipTheBuildFolders()
        {
            string root = Path.Combine(Path.GetTempPath(), "StartTests" + System.Guid.NewGuid().ToString("N"));
            string plugin = typeof(StartTests).Assembly.Location;
            var filenames = new List<string> { "*?ApplicationInformationPlugin.dll", "*AIP.dll", "AIP*.dll", "ApplicationInformationPlugin?*.dll" };
            foreach (string folder in new[] { "Applications/General", "Applications/General/obj/Debug" })
            {
                Directory.CreateDirectory(Path.Combine(root, folder));
                File.Copy(plugin, Path.Combine(root, folder, "GeneralApplicationInformationPlugin.dll"));
            }

            Assert.Single(DSTools.CreateAssemblyCatalogs(DSTools.GetAllSubDirectories(Path.Combine(root, "Applications"), false), true, filenames));
            Directory.Delete(root, true);
        }
        // DataStationNavigation's AppInfoPluginsPath (Applications below GetOBRootPath) and the
        // catalogs CreateAppInfoAssemblyCatalogs builds there, seen from the program's own output
        // folder; their exports hold WPF types, so MEF cannot list them under Mono
        const string Probe = @"
            class Probe {
                static void Main(string[] args) {
                    string applications = System.IO.Path.Combine(MELTAZA.ELNOREN.Utilities.DSTools.GetOBRootPath(false, false), ""Applications"");
                    var filenames = new System.Collections.Generic.List<string> { ""*?ApplicationInformationPlugin.dll"", ""*AIP.dll"", ""AIP*.dll"", ""ApplicationInformationPlugin?*.dll"" };
                    var found = new System.Collections.Generic.List<string>();
                    foreach (var catalog in MELTAZA.ELNOREN.Utilities.DSTools.CreateAssemblyCatalogs(MELTAZA.ELNOREN.Utilities.DSTools.GetAllSubDirectories(applications, false), false, filenames))
                        found.Add(System.IO.Path.GetFileName(catalog.Assembly.Location));
                    System.AppDomain.CurrentDomain.SetData(""found"", found.ToArray());
                }
            }";

        [Fact]
        public void ProgramFindsTheBuiltAppInfoPluginsInItsApplicationsFolder()
        {
            string program = typeof(DSTools).Assembly.Location;
            string repository = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(program), "..", "..", "..", ".."));
            string programFolder = Path.Combine(repository, "projects", "DataStation6", "bin", "Debug");
            string probe = Path.Combine(Path.GetTempPath(), "probe" + Guid.NewGuid().ToString("N") + ".exe");
            var options = new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.ComponentModel.Composition.dll", Path.Combine(programFolder, "DataStation6.exe") }, probe) { GenerateExecutable = true };
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(options, Probe).Errors.HasErrors);

            AppDomain domain = AppDomain.CreateDomain("start", null, new AppDomainSetup { ApplicationBase = programFolder + Path.DirectorySeparatorChar });
            string[] found;
            try
            {
                domain.ExecuteAssembly(probe);
                found = (string[])domain.GetData("found");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
            Assert.Equal(new[] { "GeneralApplicationInformationPlugin.dll", "LegacyApplicationInformationPlugin.dll" }, found.OrderBy(x => x));
        }
    }
}
