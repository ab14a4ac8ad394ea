using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELTAZA.ELNOREN.Utilities;
using Xunit;

namespace DataStation6.Tests
{
    // The start-up pieces that touch no WPF type. DSFrameworkManager itself cannot be loaded under
    // Mono (its fields are WPF types), so its setting handlers and its database choice are not
    // reached here; the plugin catalogs are built through the DSTools calls it makes.
    public class StartTests
    {
        // DSFrameworkManager.CreateAppInfoAssemblyCatalogs: every folder below Applications is
        // scanned for the application-information plugin names; development folders drop obj and bin.
        [Fact]
        public void AppInfoCatalogsFindThePluginDllsBelowApplications()
        {
            string root = Path.Combine(Path.GetTempPath(), "StartTests" + System.Guid.NewGuid().ToString("N"));
            string plugin = typeof(StartTests).Assembly.Location;
            var filenames = new List<string> { "*?ApplicationInformationPlugin.dll", "*AIP.dll", "AIP*.dll", "ApplicationInformationPlugin?*.dll" };
            foreach (string folder in new[] { "Applications/General", "Dev/Applications/General/obj/Debug" })
            {
                Directory.CreateDirectory(Path.Combine(root, folder));
                File.Copy(plugin, Path.Combine(root, folder, "GeneralApplicationInformationPlugin.dll"));
                File.Copy(plugin, Path.Combine(root, folder, "OtherLibrary.dll"));
            }

            var catalogs = DSTools.CreateAssemblyCatalogs(DSTools.GetAllSubDirectories(Path.Combine(root, "Applications"), false), false, filenames);
            var devCatalogs = DSTools.CreateAssemblyCatalogs(DSTools.GetAllSubDirectories(Path.Combine(root, "Dev", "Applications"), false), true, filenames);

            Assert.Single(catalogs);
            Assert.Empty(devCatalogs);
            Directory.Delete(root, true);
        }
    }
}
