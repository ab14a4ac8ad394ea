/*
 * Builds a throwaway legacy install tree of package and definition XML files and reads it with
 * LegacyPKDReader. The reader's application list is then handed to a mapping manager that carries
 * the default mappings. The tests map content definitions to editor sets and back, move a content
 * definition to an installed version, and read about-plugin and ordering details. The last test
 * binds an InformationManager tree to a data blob proxy and copies values in both directions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELTAZA.ELNOREN.Data;
using Xunit;

namespace DataStation6.Tests
{
    /// <summary>
    /// xUnit runs classes that share this collection name one after another rather than in
    /// parallel.
    /// </summary>
    [Collection("InformationManager")]
    public class LegacyBridgeTests
    {
        // A legacy root as the installer leaves it: packages (*.pkd) under Applications, the
        // application definitions (*.apdef) under JobTypes.
        static LegacyPKDReader WriteLegacyRoot(params string[][] apps)
        {
            // The "N" format gives 32 hex digits with no hyphens, so every call gets its own root.
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ds6legacy-" + Guid.NewGuid().ToString("N"))).FullName;
            // Packages go one level below Applications, and the reader is later pointed at
            // Applications itself, so it has to find packages in subfolders.
            string pkdDir = Directory.CreateDirectory(Path.Combine(root, "Applications", "LegacyDefinitions")).FullName;
            string apDefDir = Directory.CreateDirectory(Path.Combine(root, "JobTypes")).FullName;
            // Each array holds a name, a version and an optional third element; files are named
            // name plus version, for example "EasySelect" and "2.18" give EasySelect2.18.pkd.
            foreach (var app in apps)
            {
                // app: name, version, "installed" when its apdef is there
                File.WriteAllText(Path.Combine(pkdDir, app[0] + app[1] + ".pkd"),
                    "<Package><Application id=\"" + app[0] + "\" version=\"" + app[1] + "\" />" +
                    "<EditorDefinition id=\"TFSpecification\" version=\"1.6\" editorDirectory=\"TFSpec\" editorDLL=\"TFSpec.dll\" editorClassName=\"TFSpec.Editor\" /></Package>");
                // Any third element writes the apdef. The tests expect an app without one to be
                // listed with IsInstalled false, as checked for 2.17 in the version test.
                if (app.Length > 2)
                    File.WriteAllText(Path.Combine(apDefDir, app[0] + app[1] + ".apdef"),
                        "<ApDefs><ApplicationDefinition Name=\"" + app[0] + "\" Version=\"" + app[1] + "\" /></ApDefs>");
            }
            // PKDRootPath is the Applications folder, not LegacyDefinitions. A test writes extra
            // packages into the LegacyDefinitions subfolder beneath it.
            return new LegacyPKDReader { PKDRootPath = Path.Combine(root, "Applications"), ApDefRootPath = apDefDir };
        }

        /// <summary>
        /// Gives each test its own manager. The installed list is assigned first, then the default
        /// mappings are applied to that same manager.
        /// </summary>
        static LegacyJobTypeMappingManager ManagerFor(LegacyPKDReader reader)
        {
            var manager = new LegacyJobTypeMappingManager();
            manager.InstalledLegacyApplications = reader.GetLegacyApplicationDefinitions();
            LegacyJobTypeMappingManager.SetDefaultLegacyAppMappings(manager);
            return manager;
        }

        [Fact]
        public void ContentDefinitionMapsToTheEditorSetOfAnInstalledApp()
        {
            var reader = WriteLegacyRoot(new[] { "EasySelect", "2.18", "installed" });
            var manager = ManagerFor(reader);
            // The editor definition inside the package is read back with its DLL name, and there
            // is exactly one across the whole root.
            Assert.Equal("TFSpec.dll", reader.GetLegacyEditorDefinitions().Single().EditorDLLName);

            manager.ContentDefinitionID = "DS5_EasySelect";
            manager.ContentDefinitionLegacyDeviceType = "DS5_EasySelect";
            manager.ContentDefinitionLegacyAppName = "EasySelect";
            manager.ContentDefinitionLegacyAppVersion = "2.18";
            manager.ContentDefinitionDeviceParams = new List<string> { "componentselection", "TF" };
            // The expected result for this app, version and parameter pair is job type "TF" with
            // three editors in this exact order.
            Assert.True(manager.UpdateLegacyEditorsFromContentDefinition());
            Assert.Equal("TF", manager.LegacyJobType);
            Assert.Equal(new[] { "TFSpecification", "TF Component Selection", "TFOrder" }, manager.LegacyEditorDefinitions.Select(x => x.EditorName));

            // and back: a DS5 job's editors (named by their equivalent names) give the content definition
            manager.ClearCurrentQuery();
            // The editors are given under their equivalent names (with spaces, such as "TF
            // Order"), not the names the forward mapping produced. Mapping back is still expected
            // to recover the app and the "TF" parameter.
            manager.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Specification", "1.6"));
            manager.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.8"));
            manager.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Order", "1.8"));
            Assert.True(manager.UpdateContentDefinitionFromLegacyEditors());
            Assert.Equal("EasySelect", manager.ContentDefinitionLegacyAppName);
            Assert.Contains("TF", manager.ContentDefinitionDeviceParams);

            // the same set for a version that is not installed finds nothing
            manager.ClearCurrentQuery();
            // The chained assignment sets both the ID and the device type to the same string.
            manager.ContentDefinitionID = manager.ContentDefinitionLegacyDeviceType = "DS5_EasySelect";
            manager.ContentDefinitionLegacyAppName = "EasySelect";
            manager.ContentDefinitionLegacyAppVersion = "2.17";
            manager.ContentDefinitionDeviceParams = new List<string> { "TF", "ComponentSelection" };
            // Only 2.18 is installed, so the same parameters for 2.17 are expected to find no
            // editor set.
            Assert.False(manager.UpdateLegacyEditorsFromContentDefinition());
        }

        [Fact]
        public void ContentDefinitionMovesToTheNextHigherInstalledVersion()
        {
            // 2.17 is packaged but its apdef is missing, so it counts as not installed
            var reader = WriteLegacyRoot(new[] { "EasySelect", "2.17" }, new[] { "EasySelect", "2.22", "installed" },
                new[] { "EasySelect", "2.18", "installed" }, new[] { "EasySelect", "2.16", "installed" }, new[] { "TFDesign", "2.17", "installed" });
            // The installed versions are 2.16, 2.18 and 2.22; 2.17 exists only for another app
            // name.
            var manager = ManagerFor(reader);
            Assert.False(manager.InstalledLegacyApplications.Single(x => x.AppName == "EasySelect" && x.AppVersion == "2.17").IsInstalled);

            manager.ContentDefinitionLegacyAppName = "EasySelect";
            manager.ContentDefinitionLegacyAppVersion = "2.17";
            // From 2.17 the expected move is to 2.18, the nearest higher installed version. It is
            // neither the highest (2.22), nor the lower 2.16, nor the other app's 2.17.
            Assert.True(manager.UpdateContentDefinitionToInstalledVersion());
            Assert.Equal("2.18", manager.ContentDefinitionLegacyAppVersion);

            // an installed version stays, and nothing above the highest one is found
            Assert.False(manager.UpdateContentDefinitionToInstalledVersion());
            manager.ContentDefinitionLegacyAppVersion = "2.30";
            // 2.30 is above the highest installed 2.22, so false is returned and the version is
            // left as it was.
            Assert.False(manager.UpdateContentDefinitionToInstalledVersion());
            Assert.Equal("2.30", manager.ContentDefinitionLegacyAppVersion);
        }

        [Fact]
        public void InstalledAppsGetTheirAboutDetailsDll()
        {
            // Two installed versions of the same app; only the newer one is expected to carry
            // about-plugin details.
            var apps = WriteLegacyRoot(new[] { "MovoPaula", "1.2", "installed" }, new[] { "MovoPaula", "1.0", "installed" }).GetLegacyApplicationDefinitions();

            var movo = apps.Single(x => x.AppVersion == "1.2");
            // The plugin path is expected as a relative path, built with the platform separator.
            Assert.Equal(Path.Combine("DataStation", "Plugins", "AboutFormplugin", "MovoDetails.dll"), movo.AboutPluginPath);
            Assert.Equal("MELTAZA.ELNOREN.Tools.MovoDetails", movo.AboutClassName);
            // version 1.0 has no details DLL
            Assert.Null(apps.Single(x => x.AppVersion == "1.0").AboutPluginPath);
        }

        [Fact]
        public void PackageWhereOnlySomeAppsAllowOrderingIsRead()
        {
            // No apps are passed, so the folders are created empty and the package below is the
            // only one read.
            var reader = WriteLegacyRoot();
            File.WriteAllText(Path.Combine(reader.PKDRootPath, "LegacyDefinitions", "Paula3.1.pkd"),
                "<Package><Application id=\"Paula\" version=\"3.1\" allowsOrdering=\"true\" /><Application id=\"Ted\" version=\"3.1\" /></Package>");

            var apps = reader.GetLegacyApplicationDefinitions();

            // The attribute is set on the first application only; the second has none and is
            // expected to read as false.
            Assert.True(apps.Single(x => x.AppName == "Paula").AllowsOrdering);
            Assert.False(apps.Single(x => x.AppName == "Ted").AllowsOrdering);
        }

        [Fact]
        public void BlobSynchronisationCopiesJobAndPatientValuesBothWays()
        {
            // Builds the tree Sites > Company C1 > Patient P1 > Device D1 > Job J1. Measurements
            // sit under the job's editor data, the assessment under the patient, and the content
            // definition under the job.
            var im = InformationManager.GetNewInstance();
            var sites = im.AddItem(null, "Sites", "Sites");
            var patient = im.AddItem(im.AddItem(sites, "C1", "Company"), "P1", "Patient");
            var job = im.AddItem(im.AddItem(patient, "D1", "Device"), "J1", "Job");
            var measurements = im.AddItem(im.AddItem(job, "LLProsHDDocumentEditorPlugin", "EditorData"), "PatientMeasurements", "Measurements");
            var assessment = im.AddItem(patient, "GeneralAssessment", "Assessment");
            var contentDefinition = im.AddItem(job, "CD1", "ContentDefinition");
            // The "B1Default" type is what makes Init bind anything; the end of the test shows
            // that another type binds nothing.
            contentDefinition.SetValue("Type", "B1Default");
            contentDefinition.SetValue("Indication", "LLProsHD");
            // The stored side "l" is expected to reach the blob as 1, and a blob value of 2 to
            // come back as "R".
            measurements.SetValue("Side", "l");
            measurements.SetValue("SoundBelowKneeCircFloorProx1", 31.5);
            // The weight is stored as an integer; the blob is expected to hold 80.0, and 72.6
            // written back is expected to come back as 73.
            assessment.SetValue("PatientWeight", 80);

            // The proxy is tied to the job item; Initialise has to succeed before values are read
            // or written.
            var proxy = new DataBlobProxy { InformationManager = im, RelatedInformationItem = job };
            Assert.True(proxy.Initialise());
            var synchroniser = new DataBlobSynchroniser { DataBlob = proxy };
            // Fills the synchroniser's items from the content definition's type; the proxy must
            // already be set on the synchroniser.
            LegacyBlobSynchronisationInitialiser.Init(synchroniser, im, contentDefinition);

            // Copies from the tree into the blob, under the blob's own names: CalfCirc comes from
            // SoundBelowKneeCircFloorProx1.
            Assert.True(synchroniser.SynchroniseToBlob());
            Assert.Equal(1, proxy.GetJobValue("AmputationSide"));
            Assert.Equal(31.5, proxy.GetJobValue("CalfCirc"));
            Assert.Equal(80.0, proxy.GetJobValue("PatientWeight"));

            proxy.SetJobValue("AmputationSide", 2, Category.Data, "Editor");
            proxy.SetJobValue("CalfCirc", 33.0, Category.Data, "Editor");
            proxy.SetJobValue("PatientWeight", 72.6, Category.Data, "Editor");
            // The reverse direction writes the editor's blob values back to the same tree items
            // they were read from.
            Assert.True(synchroniser.SynchroniseToInformationManager());
            Assert.Equal("R", measurements.GetValueAsString("Side"));
            Assert.Equal(33.0, measurements.GetValue("SoundBelowKneeCircFloorProx1"));
            Assert.Equal(73, assessment.GetValue("PatientWeight"));

            // other content definition types bind nothing
            var other = new DataBlobSynchroniser { DataBlob = proxy };
            contentDefinition.SetValue("Type", "DS5_EasySelect");
            LegacyBlobSynchronisationInitialiser.Init(other, im, contentDefinition);
            // Init is run on a fresh synchroniser so that the items bound earlier do not mask the
            // result.
            Assert.Empty(other.SynchronisationItems);
        }
    }
}
