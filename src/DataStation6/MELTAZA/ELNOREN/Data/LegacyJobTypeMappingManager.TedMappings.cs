/*
 * Builds the Ted entries of the legacy job mapping table, moves a content definition's legacy app
 * version up to the nearest higher installed one, and reads legacy application and editor
 * definitions from .pkd and .apdef XML files. LegacyPKDReader scans the PKD root for Application
 * rows and marks each one installed or not, where a row is not installed only when it needs an
 * .apdef and none with the same version exists. It also yields EditorDefinition rows.
 * UpdateContentDefinitionToInstalledVersion searches the manager's InstalledLegacyApplications
 * list, first by exact name and version, then for the lowest higher installed version.
 * LegacySmartGroupContentChecker walks a patient's devices, jobs and content definitions to decide
 * smart group membership by legacy device type and an optional indication.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    public partial class LegacyJobTypeMappingManager
    {
        /// <summary>
        /// Appends Ted content definition mappings to the given manager's Mappings list for six
        /// device parameter groups, each entry carrying the same ID, type, app name and the given
        /// version. Each group gets one entry with six legacy editors. When appVersion is exactly
        /// "1.0", that entry is marked not loadable and a second, also not loadable entry with the
        /// older five-editor layout follows it. So version "1.0" adds twelve entries and any other
        /// version adds six. The comparison is ordinal string equality, so "1.00" counts as a
        /// different version.
        /// </summary>
        private static void AddTEDMappings(LegacyJobTypeMappingManager legacyJobMappingManager, string appVersion)
        {
            // mappingEntry is reused as a variable across all groups, and each group starts with a
            // new instance. Because of that, entries already added to Mappings are never touched
            // by later assignments. Setting fields without creating the new object first would
            // overwrite the previous group's entry, which is already in the list.
            ContentDefinitionToLegacyJobOwnersMapping mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();

            // Every editor in this entry takes the same appVersion as the content definition
            // itself.
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                    // 1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));                                                                   // 2.1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));                                                              // 2.2
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTR Component Selection", appVersion));                                                 // 2.3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                              // 3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRMyoTraining", appVersion));                                                                     // 4
            // ContentDefinitionID and ContentDefinitionType are both "DS5_Ted" in every entry
            // added here, so the entries differ only by editors, device parameters and
            // AllowLoadingThisVersion.
            mappingEntry.ContentDefinitionID = "DS5_Ted";
            mappingEntry.ContentDefinitionType = "DS5_Ted";
            mappingEntry.ContentDefinitionAppVersion = appVersion;
            // Each entry gets two device parameters: the group's own code first, then
            // "MyoTrainingOnly". Only the first one differs between the groups.
            mappingEntry.ContentDefinitionDeviceParameters.Add("TR");
            mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            mappingEntry.ContentDefinitionAppName = "Ted";
            if (appVersion == "1.0") mappingEntry.AllowLoadingThisVersion = false;                                                                                                              // severe old TED 1.0 installations had the line named TRComponent Selection instead of Medusa MyoTR Component Selection
            // The entry is added even when it is marked not loadable, so for version 1.0 it is
            // still present in Mappings and flagged only through AllowLoadingThisVersion.
            legacyJobMappingManager.Mappings.Add(mappingEntry);

            if (appVersion == "1.0")                                                                                                                                                            // TED 1.0: old entry. Should cause the job to be not loaded
            {
                mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                // 1
                // This editor gets an empty version string instead of appVersion, unlike every
                // other editor in the entry. The same holds in each of the six legacy blocks.
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));                                                   // 1.1 (irrelevant)
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTR Component Selection", appVersion));                                              // 2
                // In this older layout "MyoTrainingOnly" appears as an editor name. The current
                // layout puts a group-specific training editor in that role instead.
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));                                                               // 3
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                          // 4
                mappingEntry.ContentDefinitionID = "DS5_Ted";
                mappingEntry.ContentDefinitionType = "DS5_Ted";
                mappingEntry.ContentDefinitionAppVersion = appVersion;
                mappingEntry.ContentDefinitionDeviceParameters.Add("TR");
                mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                mappingEntry.ContentDefinitionAppName = "Ted";
                // Set without a condition here, since this block only runs for 1.0.
                mappingEntry.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(mappingEntry);
            }

            // Each following group repeats the first group's pattern: a current entry, then, for
            // 1.0 only, a legacy entry. Only the editor names and the first device parameter
            // change.
            mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                    // 1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDMyoSpecification", appVersion));                                                               // 2.1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDComponentSelection", appVersion));                                                             // 2.2
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDMyoComponents", appVersion));                                                                  // 2.3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                             // 3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDMyoTraining", appVersion));                                                                    // 4
            mappingEntry.ContentDefinitionID = "DS5_Ted";
            mappingEntry.ContentDefinitionType = "DS5_Ted";
            mappingEntry.ContentDefinitionAppVersion = appVersion;
            mappingEntry.ContentDefinitionDeviceParameters.Add("SD");
            mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            mappingEntry.ContentDefinitionAppName = "Ted";
            if (appVersion == "1.0") mappingEntry.AllowLoadingThisVersion = false;                                                                                                              // severe old TED 1.0 installations had the line named SDComponent Selection instead of Medusa MyoSD Component Selection
            legacyJobMappingManager.Mappings.Add(mappingEntry);

            if (appVersion == "1.0")                                                                                                                                                            // TED 1.0: old entry. Should cause the job to be not loaded
            {
                mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                // 1
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));                                                   // 1.1 (irrelevant)
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoSD Component Selection", appVersion));                                              // 2
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));                                                               // 3
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                          // 4
                mappingEntry.ContentDefinitionID = "DS5_Ted";
                mappingEntry.ContentDefinitionType = "DS5_Ted";
                mappingEntry.ContentDefinitionAppVersion = appVersion;
                mappingEntry.ContentDefinitionDeviceParameters.Add("SD");
                mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                mappingEntry.ContentDefinitionAppName = "Ted";
                mappingEntry.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(mappingEntry);
            }

            mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                    // 1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("THMyoSpecification", appVersion));                                                               // 2.1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("THComponentSelection", appVersion));                                                             // 2.2
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("THMyoComponents", appVersion));                                                                  // 2.3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                             // 3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("THMyoTraining", appVersion));                                                                    // 4
            mappingEntry.ContentDefinitionID = "DS5_Ted";
            mappingEntry.ContentDefinitionType = "DS5_Ted";
            mappingEntry.ContentDefinitionAppVersion = appVersion;
            mappingEntry.ContentDefinitionDeviceParameters.Add("TH");
            mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            mappingEntry.ContentDefinitionAppName = "Ted";
            if (appVersion == "1.0") mappingEntry.AllowLoadingThisVersion = false;                                                                                                              // severe old TED 1.0 installations had the line named THComponent Selection instead of Medusa MyoTH Component Selection
            legacyJobMappingManager.Mappings.Add(mappingEntry);

            if (appVersion == "1.0")                                                                                                                                                            // TED 1.0: old entry. Should cause the job to be not loaded
            {
                mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                // 1
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));                                                   // 1.1 (irrelevant)
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTH Component Selection", appVersion));                                              // 2
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));                                                               // 3
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                          // 4
                mappingEntry.ContentDefinitionID = "DS5_Ted";
                mappingEntry.ContentDefinitionType = "DS5_Ted";
                mappingEntry.ContentDefinitionAppVersion = appVersion;
                mappingEntry.ContentDefinitionDeviceParameters.Add("TH");
                mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                mappingEntry.ContentDefinitionAppName = "Ted";
                mappingEntry.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(mappingEntry);
            }

            mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                    // 1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDMyoSpecification", appVersion));                                                               // 2.1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDComponentSelection", appVersion));                                                             // 2.2
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDMyoComponents", appVersion));                                                                  // 2.3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                             // 3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDMyoTraining", appVersion));                                                                    // 4
            mappingEntry.ContentDefinitionID = "DS5_Ted";
            mappingEntry.ContentDefinitionType = "DS5_Ted";
            mappingEntry.ContentDefinitionAppVersion = appVersion;
            mappingEntry.ContentDefinitionDeviceParameters.Add("ED");
            mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            mappingEntry.ContentDefinitionAppName = "Ted";
            if (appVersion == "1.0") mappingEntry.AllowLoadingThisVersion = false;                                                                                                              // severe old TED 1.0 installations had the line named EDComponent Selection instead of Medusa MyoED Component Selection
            legacyJobMappingManager.Mappings.Add(mappingEntry);

            if (appVersion == "1.0")                                                                                                                                                            // TED 1.0: old entry. Should cause the job to be not loaded
            {
                mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                // 1
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));                                                   // 1.1 (irrelevant)
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoED Component Selection", appVersion));                                              // 2
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));                                                               // 3
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                          // 4
                mappingEntry.ContentDefinitionID = "DS5_Ted";
                mappingEntry.ContentDefinitionType = "DS5_Ted";
                mappingEntry.ContentDefinitionAppVersion = appVersion;
                mappingEntry.ContentDefinitionDeviceParameters.Add("ED");
                mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                mappingEntry.ContentDefinitionAppName = "Ted";
                mappingEntry.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(mappingEntry);
            }

            mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                    // 1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDMyoSpecification", appVersion));                                                               // 2.1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDComponentSelection", appVersion));                                                             // 2.2
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDMyoComponents", appVersion));                                                                  // 2.3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                             // 3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDMyoTraining", appVersion));                                                                    // 4
            mappingEntry.ContentDefinitionID = "DS5_Ted";
            mappingEntry.ContentDefinitionType = "DS5_Ted";
            mappingEntry.ContentDefinitionAppVersion = appVersion;
            mappingEntry.ContentDefinitionDeviceParameters.Add("WD");
            mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            mappingEntry.ContentDefinitionAppName = "Ted";
            if (appVersion == "1.0") mappingEntry.AllowLoadingThisVersion = false;                                                                                                              // severe old TED 1.0 installations had the line named WDComponent Selection instead of Medusa MyoWD Component Selection
            legacyJobMappingManager.Mappings.Add(mappingEntry);

            if (appVersion == "1.0")                                                                                                                                                            // TED 1.0: old entry. Should cause the job to be not loaded
            {
                mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                // 1
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));                                                   // 1.1 (irrelevant)
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoWD Component Selection", appVersion));                                              // 2
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));                                                               // 3
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                          // 4
                mappingEntry.ContentDefinitionID = "DS5_Ted";
                mappingEntry.ContentDefinitionType = "DS5_Ted";
                mappingEntry.ContentDefinitionAppVersion = appVersion;
                mappingEntry.ContentDefinitionDeviceParameters.Add("WD");
                mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                mappingEntry.ContentDefinitionAppName = "Ted";
                mappingEntry.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(mappingEntry);
            }

            // The device parameter for this group is "PH", set both in this entry and in its 1.0
            // counterpart below.
            mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                    // 1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCMyoSpecification", appVersion));                                                               // 2.1
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCComponentSelection", appVersion));                                                             // 2.2
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCMyoComponents", appVersion));                                                                  // 2.3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                             // 3
            mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCMyoTraining", appVersion));                                                                    // 4
            mappingEntry.ContentDefinitionID = "DS5_Ted";
            mappingEntry.ContentDefinitionType = "DS5_Ted";
            mappingEntry.ContentDefinitionAppVersion = appVersion;
            mappingEntry.ContentDefinitionDeviceParameters.Add("PH");
            mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            mappingEntry.ContentDefinitionAppName = "Ted";
            if (appVersion == "1.0") mappingEntry.AllowLoadingThisVersion = false;                                                                                                              // severe old TED 1.0 installations had the line named TCComponent Selection instead of Medusa MyoTC Component Selection
            legacyJobMappingManager.Mappings.Add(mappingEntry);

            if (appVersion == "1.0")                                                                                                                                                            // TED 1.0: old entry. Should cause the job to be not loaded
            {
                mappingEntry = new ContentDefinitionToLegacyJobOwnersMapping();
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));                                                                // 1
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));                                                   // 1.1 (irrelevant)
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTC Component Selection", appVersion));                                              // 2
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));                                                               // 3
                mappingEntry.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));                                                          // 4
                mappingEntry.ContentDefinitionID = "DS5_Ted";
                mappingEntry.ContentDefinitionType = "DS5_Ted";
                mappingEntry.ContentDefinitionAppVersion = appVersion;
                mappingEntry.ContentDefinitionDeviceParameters.Add("PH");
                mappingEntry.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                mappingEntry.ContentDefinitionAppName = "Ted";
                mappingEntry.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(mappingEntry);
            }
        }

        /// <summary>
        /// Moves ContentDefinitionLegacyAppVersion forward when the recorded app version is not
        /// installed, and returns true only when that property was changed. If either the legacy
        /// app name or the version is null or empty, nothing happens and false is returned.
        /// Example: recorded "Ted" "1.0", with installed Ted versions "1.5" and "2.0" and no 1.0
        /// entry. The lookup fails, a not-installed definition is built, and the version becomes
        /// "1.5". If "1.0" is listed and installed, the version stays as it is.
        /// </summary>
        public bool UpdateContentDefinitionToInstalledVersion()
        {
            bool changed = false;

            if (!string.IsNullOrEmpty(this.ContentDefinitionLegacyAppName) && !string.IsNullOrEmpty(this.ContentDefinitionLegacyAppVersion))
            {
                OBLogger.WriteOBLog("LegacyJobTypeMappingManager", "Looking for: " + this.ContentDefinitionLegacyAppName + " - " + this.ContentDefinitionLegacyAppVersion, OBLogger.LogSeverity.Info);
                // Exact, case-sensitive match on both name and version. If the list holds
                // duplicates, FirstOrDefault takes the first hit.
                var found = this.InstalledLegacyApplications.FirstOrDefault(x => x.AppName == this.ContentDefinitionLegacyAppName && x.AppVersion == this.ContentDefinitionLegacyAppVersion);

                if (found != null)
                {
                    OBLogger.WriteOBLog("LegacyJobTypeMappingManager", "Found: " + found.AppName + " - " + found.AppVersion, OBLogger.LogSeverity.Info);
                }
                else
                {
                    // When no entry matches, a definition flagged as not installed is built
                    // locally so that the same next-higher search below runs for it. It is not
                    // added to InstalledLegacyApplications.
                    found = new LegacyApplicationDefinition(this.ContentDefinitionLegacyAppName, this.ContentDefinitionLegacyAppVersion);
                    found.IsInstalled = false;
                    OBLogger.WriteOBLog("LegacyJobTypeMappingManager", "Found no matching installed version - creating dummy: " + found.AppName + " - " + found.AppVersion, OBLogger.LogSeverity.Info);
                }

                // A listed entry whose IsInstalled is false is handled the same way as a missing
                // one.
                if (found != null && !found.IsInstalled)
                {
                    var nextHigherVersion = this.FindNextHigherInstalledVersion(found);

                    // If no higher installed version exists, the recorded version is kept even
                    // though it is not installed, and false is returned.
                    if (nextHigherVersion != null)
                    {
                        // Only the version is replaced. The app name stays, since the candidates
                        // were filtered by the same AppName.
                        this.ContentDefinitionLegacyAppVersion = nextHigherVersion.AppVersion;
                        changed = true;
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Returns the installed definition with the same AppName whose version, read as a number,
        /// is the smallest one strictly greater than the given version. Returns null when there is
        /// none or the argument is null. Versions are parsed as doubles with the invariant culture,
        /// so "2.0" and "2" compare equal, and "1.10" reads as 1.1 and ranks below "1.9". Example:
        /// current "1.0" with installed "0.9", "1.5" and "2.0" returns the "1.5" definition.
        /// </summary>
        private LegacyApplicationDefinition FindNextHigherInstalledVersion(LegacyApplicationDefinition legacyApplicationDefinition)
        {
            LegacyApplicationDefinition nextHigherVersion = null;

            if (legacyApplicationDefinition != null)
            {
                OBLogger.WriteOBLog("LegacyJobTypeMappingManager", "Trying to find next higher installed version -- current version: " + legacyApplicationDefinition.AppName + " - " + legacyApplicationDefinition.AppVersion, OBLogger.LogSeverity.Info);

                double currentVersionValue = 0;
                // The parse result is ignored. An unparsable current version leaves
                // currentVersionValue at 0, so any installed version above zero qualifies.
                double.TryParse(legacyApplicationDefinition.AppVersion, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out currentVersionValue);

                // Starts at double.MaxValue so that any finite higher candidate replaces it. The
                // variable only ever holds the running minimum.
                double nextHigherVersionValue = double.MaxValue;

                // Only definitions with IsInstalled true are candidates. This excludes listed but
                // not installed versions, including the not-installed definition the caller may
                // have built.
                foreach (var potentialNextHigherVersionLegacyApplicationDefinition in this.InstalledLegacyApplications.Where(x => x.AppName == legacyApplicationDefinition.AppName && x.IsInstalled))
                {
                    double currentNextHigherVersionValue = 0;

                    // Candidates whose version does not parse, for example a three-part "2.0.1",
                    // are skipped rather than compared as zero.
                    if (double.TryParse(potentialNextHigherVersionLegacyApplicationDefinition.AppVersion, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out currentNextHigherVersionValue))
                    {
                        // Both comparisons are strict. An installed version equal to the current
                        // one is never chosen, and among equal higher values the first one in list
                        // order wins.
                        if (currentNextHigherVersionValue < nextHigherVersionValue && currentNextHigherVersionValue > currentVersionValue)
                        {
                            nextHigherVersionValue = currentNextHigherVersionValue;
                            nextHigherVersion = potentialNextHigherVersionLegacyApplicationDefinition;
                        }
                    }
                }
            }

            return nextHigherVersion;
        }
    }

    /// <summary>
    /// Reads legacy application and editor definitions from XML .pkd files under PKDRootPath. It
    /// also reads .apdef files under ApDefRootPath to check whether an application that needs one
    /// is really installed. Set both paths before calling either public method. PKDRootPath must
    /// name an existing directory, because Directory.GetFiles throws otherwise. A missing or empty
    /// ApDefRootPath just yields no .apdef entries.
    /// </summary>
    public class LegacyPKDReader
    {
        public string PKDRootPath
        {
            get;
            set;
        }

        public string ApDefRootPath
        {
            get;
            set;
        }

        /// <summary>
        /// Filled by GetLegacyApplicationDefinitions before any .pkd file is read, and read by
        /// CheckApDefExists. It stays null until that call has run.
        /// </summary>
        private IList<LegacyApDef> ApDefs
        {
            get;
            set;
        }

        /// <summary>
        /// Reloads ApDefs, then collects the Application rows of every .pkd file found recursively
        /// under PKDRootPath, in the order Directory.GetFiles returns them. Loading ApDefs first is
        /// required, because each row that needs an .apdef is checked against that list while its
        /// .pkd is parsed. Rows from different files are not merged, so the same app and version
        /// can appear more than once.
        /// </summary>
        public IList<LegacyApplicationDefinition> GetLegacyApplicationDefinitions()
        {
            this.ApDefs = this.GetLegacyApDefs();

            List<LegacyApplicationDefinition> legacyApplicationDefinitions = new List<LegacyApplicationDefinition>();
            // AllDirectories makes the search include every subfolder. The call throws when
            // PKDRootPath is null, empty or missing, and the whole method fails then.
            var pkdPaths = Directory.GetFiles(this.PKDRootPath, "*.pkd", System.IO.SearchOption.AllDirectories);

            foreach (var pkdPath in pkdPaths)
            {
                var legacyApplicationDefinitionsInPKD = this.GetLegacyApplicationDefinitionsFromPKD(pkdPath);
                legacyApplicationDefinitions.AddRange(legacyApplicationDefinitionsInPKD);
            }

            return legacyApplicationDefinitions;
        }

        /// <summary>
        /// Collects the ApplicationDefinition rows of every .apdef file below ApDefRootPath.
        /// Returns an empty list when the path is null, empty or not an existing directory, in
        /// which case every application that requires an .apdef ends up not installed.
        /// </summary>
        private IList<LegacyApDef> GetLegacyApDefs()
        {
            List<LegacyApDef> legacyApDefs = new List<LegacyApDef>();

            if (!string.IsNullOrEmpty(this.ApDefRootPath) && Directory.Exists(this.ApDefRootPath))
            {
                var apDefPaths = Directory.GetFiles(this.ApDefRootPath, "*.apdef", System.IO.SearchOption.AllDirectories);

                foreach (var apDefPath in apDefPaths)
                {
                    var legacyApDefinitionsInApDef = this.GetLegacyApplicationDefinitionsFromApDefFile(apDefPath);
                    legacyApDefs.AddRange(legacyApDefinitionsInApDef);
                }
            }

            return legacyApDefs;
        }

        /// <summary>
        /// Collects EditorDefinition rows from all .pkd files below PKDRootPath. Unlike
        /// GetLegacyApplicationDefinitions it does not load ApDefs, and it reads each file again on
        /// its own.
        /// </summary>
        public IList<LegacyEditorDefinition> GetLegacyEditorDefinitions()
        {
            List<LegacyEditorDefinition> legacyEditorDefinitions = new List<LegacyEditorDefinition>();
            var pkdPaths = Directory.GetFiles(this.PKDRootPath, "*.pkd", System.IO.SearchOption.AllDirectories);

            foreach (var pkdPath in pkdPaths)
            {
                var legacyEditorDefinitionsInPKD = this.GetLegacyEditorDefinitionsFromPKD(pkdPath);
                legacyEditorDefinitions.AddRange(legacyEditorDefinitionsInPKD);
            }

            return legacyEditorDefinitions;
        }

        /// <summary>
        /// Parses one .pkd file with DataSet.ReadXml, which infers tables from the XML elements,
        /// and turns each Application row into a LegacyApplicationDefinition. A file without an
        /// Application table contributes nothing. Every row is returned, and IsInstalled is what
        /// separates installed rows from those whose required .apdef is missing.
        /// </summary>
        private IList<LegacyApplicationDefinition> GetLegacyApplicationDefinitionsFromPKD(string pkdPath)
        {
            IList<LegacyApplicationDefinition> legacyApplicationDefinitions = new List<LegacyApplicationDefinition>();

            System.Data.DataSet dataSet = new System.Data.DataSet();
            // ReadXml throws on malformed XML or an unreadable file. Nothing here catches it, so
            // one bad .pkd ends the whole GetLegacyApplicationDefinitions or
            // GetLegacyEditorDefinitions call.
            dataSet.ReadXml(pkdPath);

            if (dataSet.Tables.Contains("Application"))
            {
                var table = dataSet.Tables["Application"];

                foreach (DataRow applicationDefinitionDataRow in table.Rows)
                {
                    LegacyApplicationDefinition legacyApplicationDefinition = new LegacyApplicationDefinition();
                    // The id and version columns are read without checking that they exist. If no
                    // row in the file carries one of them, the inferred table lacks that column
                    // and the indexer throws. A row missing only its own value yields null through
                    // the as cast.
                    legacyApplicationDefinition.AppName = applicationDefinitionDataRow["id"] as string;
                    legacyApplicationDefinition.AppVersion = applicationDefinitionDataRow["version"] as string;
                    // The display name defaults to the app name. The special cases below override
                    // it for two apps.
                    legacyApplicationDefinition.AppDisplayName = legacyApplicationDefinition.AppName;

                    // The plugin path and class name come from the two fixed lookup tables below,
                    // keyed by AppName. Apps not listed there get null for both.
                    legacyApplicationDefinition.AboutPluginPath = this.GetFixedAboutPluginPathForLegacyApp(legacyApplicationDefinition);
                    legacyApplicationDefinition.AboutClassName = this.GetFixedAboutPluginClassNameForLegacyApp(legacyApplicationDefinition);

                    if (table.Columns.Contains("importableJobTypes"))
                    {
                        // The column is checked first because an inferred schema only has it when
                        // some row in the file carries it. A row without a value stores null.
                        legacyApplicationDefinition.ImportableJobTypesStr = applicationDefinitionDataRow["importableJobTypes"] as string;
                    }

                    // allowsOrdering is converted only when both the column and this row's value
                    // are present, so rows without it keep the default AllowsOrdering. Inferred
                    // columns hold strings. Convert.ToBoolean accepts "true" or "false" in any
                    // letter case but throws on other text such as "1".
                    if (table.Columns.Contains("allowsOrdering") && !applicationDefinitionDataRow.IsNull("allowsOrdering"))
                    {
                        legacyApplicationDefinition.AllowsOrdering = Convert.ToBoolean(applicationDefinitionDataRow["allowsOrdering"]);
                    }

                    // special cases
                    if (legacyApplicationDefinition.AppName == "CSoft")
                    {
                        // Adding "C-Soft" to ImportableJobTypes lets CheckApDefExists match an
                        // .apdef whose Name is "C-Soft" against the CSoft app.
                        legacyApplicationDefinition.ImportableJobTypes.Add("C-Soft");
                        legacyApplicationDefinition.AppDisplayName = "C-Soft";
                        legacyApplicationDefinition.RequiresApDef = true;
                    }
                    else if (legacyApplicationDefinition.AppName == "GARMENIX")
                    {
                        legacyApplicationDefinition.AppDisplayName = "AxonSoft";
                    }

                    // Assumed installed from here on. Only the .apdef check below can set this
                    // back to false.
                    legacyApplicationDefinition.IsInstalled = true;

                    string pkdDirectory = Path.GetDirectoryName(pkdPath);

                    if (pkdDirectory != null)
                    {
                        // Any .pkd whose folder name ends with LegacyDefinitions needs a matching
                        // .apdef, whatever app it describes.
                        if (pkdDirectory.EndsWith("LegacyDefinitions"))                  // Fix problem with ISP Deployment Wizard CollectBuildResultsWPF.exe
                        {
                            legacyApplicationDefinition.RequiresApDef = true;
                        }
                    }

                    // Both branches add the definition, so the .apdef check only changes
                    // IsInstalled and never drops a row.
                    if (legacyApplicationDefinition.RequiresApDef)
                    {
                        if (!this.CheckApDefExists(legacyApplicationDefinition))
                        {
                            legacyApplicationDefinition.IsInstalled = false;
                        }

                        legacyApplicationDefinitions.Add(legacyApplicationDefinition);
                    }
                    else
                    {
                        legacyApplicationDefinitions.Add(legacyApplicationDefinition);
                    }

                    // Logging is skipped entirely when the configured severity level is Warning or
                    // above. Below that level, only installed apps are logged.
                    if (OBLogger.LogSeverityLevel < OBLogger.LogSeverity.Warning)
                    {
                        if (legacyApplicationDefinition.IsInstalled)
                        {
                            OBLogger.WriteOBLog("Detected Installed Legacy App", legacyApplicationDefinition.AppName + " " + legacyApplicationDefinition.AppVersion, OBLogger.LogSeverity.Info);
                        }
                    }
                }
            }

            return legacyApplicationDefinitions;
        }

        /// <summary>
        /// Returns a path relative to the working directory, below
        /// DataStation/Plugins/AboutFormplugin, or null. For Paula, MovoPaula and Ted version 1.0
        /// the path is null, while the class name below is still set. Callers must treat a null
        /// path as "no details plugin".
        /// </summary>
        private string GetFixedAboutPluginPathForLegacyApp(LegacyApplicationDefinition legacyApplicationDefinition)
        {
            // new location of detail abouts
            var pluginPath = Path.Combine("DataStation", "Plugins", "AboutFormplugin");
            // Stays null for names not in the switch. Matching is exact and case-sensitive, so
            // "Ted" matches but "TED" does not. The result is a relative path joined with the
            // platform's directory separator.
            string fixedPluginPath = null;

            switch (legacyApplicationDefinition.AppName)
            {
                case "GARMENIX":
                    fixedPluginPath = Path.Combine(pluginPath, "GARMENIXDetails.dll");
                    break;

                case "EasySelect":
                    fixedPluginPath = Path.Combine(pluginPath, "EasySelectDetails.dll");
                    break;

                case "ElbowSoft":
                    fixedPluginPath = Path.Combine(pluginPath, "ElbSftDetails.dll");
                    break;

                case "Paula":
                    // Only the exact string "1.0" is excluded here, so a version written "1.00"
                    // still gets the plugin path.
                    if (legacyApplicationDefinition.AppVersion != "1.0")
                    {
                        fixedPluginPath = Path.Combine(pluginPath, "PaulaDetails.dll");
                    }
                    break;

                case "MovoPaula":
                    if (legacyApplicationDefinition.AppVersion != "1.0")
                    {
                        fixedPluginPath = Path.Combine(pluginPath, "MovoDetails.dll");
                    }
                    break;

                case "Ted":
                    if (legacyApplicationDefinition.AppVersion != "1.0")
                    {
                        fixedPluginPath = Path.Combine(pluginPath, "TedDetails.dll");
                    }
                    break;

                case "MyolinoSoft":
                    fixedPluginPath = Path.Combine(pluginPath, "phsDetails.dll");
                    break;

                case "SampleApp":
                    fixedPluginPath = Path.Combine(pluginPath, "SampleDataStationAppDetails.dll");
                    break;

                case "TFDesign":
                    fixedPluginPath = Path.Combine(pluginPath, "TFDesignDetails.dll");
                    break;

                case "TTDesign":
                    fixedPluginPath = Path.Combine(pluginPath, "TTDesignDetails.dll");
                    break;

                case "X-Soft":
                    fixedPluginPath = Path.Combine(pluginPath, "XSoftDetails.dll");
                    break;
            }

            return fixedPluginPath;
        }

        /// <summary>
        /// Returns class names for the same app names as the path table above. Unlike the path, the
        /// class name ignores AppVersion, so a 1.0 install of the three version-gated apps gets a
        /// class name together with a null path. Adding an app means adding a case to both
        /// switches.
        /// </summary>
        private string GetFixedAboutPluginClassNameForLegacyApp(LegacyApplicationDefinition legacyApplicationDefinition)
        {
            string fixedPluginClassPath = null;

            switch (legacyApplicationDefinition.AppName)
            {
                case "GARMENIX":
                    fixedPluginClassPath = "MELTAZA.Galmevia.Details.GARMENIXDetails";
                    break;

                case "EasySelect":
                    fixedPluginClassPath = "EasySelectDetails.EasySelectDetails";
                    break;

                case "ElbowSoft":
                    fixedPluginClassPath = "MELTAZA.Galmevia.ElbSftDetails.ElbSftDetails";
                    break;

                case "Paula":
                    fixedPluginClassPath = "MELTAZA.ELNOREN.Tools.PaulaDetails";
                    break;

                case "MovoPaula":
                    fixedPluginClassPath = "MELTAZA.ELNOREN.Tools.MovoDetails";
                    break;

                case "Ted":
                    fixedPluginClassPath = "MELTAZA.ELNOREN.Tools.TedDetails";
                    break;

                case "MyolinoSoft":
                    fixedPluginClassPath = "MELTAZA.Galmevia.Details.phsDetails";
                    break;

                case "SampleApp":
                    fixedPluginClassPath = "SampleDataStationAppDetails.SampleDataStationAppDetails";
                    break;

                case "TFDesign":
                    fixedPluginClassPath = "TFDesignDetails.TFDesignDetails";
                    break;

                case "TTDesign":
                    fixedPluginClassPath = "TTDesignDetails.TTDesignDetails";
                    break;

                case "X-Soft":
                    fixedPluginClassPath = "MELTAZA.ELNOREN.Tools.XSoftDetails";
                    break;
            }

            return fixedPluginClassPath;
        }

        /// <summary>
        /// Reads one .apdef file. Each ApplicationDefinition row becomes a LegacyApDef carrying the
        /// file name without its extension (for example "CSoft" for CSoft.apdef) plus the row's
        /// Name and Version. These column names are capitalized, unlike the lowercase ones in .pkd
        /// files, and they are read without an existence check.
        /// </summary>
        private IList<LegacyApDef> GetLegacyApplicationDefinitionsFromApDefFile(string apDefPath)
        {
            IList<LegacyApDef> legacyApplicationDefinitions = new List<LegacyApDef>();

            System.Data.DataSet dataSet = new System.Data.DataSet();
            dataSet.ReadXml(apDefPath);

            if (dataSet.Tables.Contains("ApplicationDefinition"))
            {
                var table = dataSet.Tables["ApplicationDefinition"];

                foreach (DataRow applicationDefinitionDataRow in table.Rows)
                {
                    LegacyApDef legacyApplicationDefinition = new LegacyApDef();
                    legacyApplicationDefinition.ApDefFileName = Path.GetFileNameWithoutExtension(apDefPath);
                    legacyApplicationDefinition.AppName = applicationDefinitionDataRow["Name"] as string;
                    legacyApplicationDefinition.AppVersion = applicationDefinitionDataRow["Version"] as string;

                    legacyApplicationDefinitions.Add(legacyApplicationDefinition);
                }
            }

            return legacyApplicationDefinitions;
        }

        /// <summary>
        /// Returns true when some loaded .apdef is linked to the app and has exactly the same
        /// version string. An .apdef is linked if its file name equals AppName, its Name equals
        /// AppName, or its Name is among the app's ImportableJobTypes. Example: app CSoft version
        /// "3.1", with "C-Soft" importable, matches an .apdef with Name "C-Soft" and Version "3.1",
        /// but not one with Version "3.10". ApDefs must already be loaded.
        /// </summary>
        private bool CheckApDefExists(LegacyApplicationDefinition legacyApplicationDefinition)
        {
            bool apdefExists = false;

            foreach (var apDef in this.ApDefs)
            {
                if (apDef.ApDefFileName == legacyApplicationDefinition.AppName || apDef.AppName == legacyApplicationDefinition.AppName || legacyApplicationDefinition.ImportableJobTypes.Contains(apDef.AppName))
                {
                    // Versions are compared as ordinal strings here, not as numbers as in
                    // FindNextHigherInstalledVersion.
                    if (apDef.AppVersion == legacyApplicationDefinition.AppVersion)
                    {
                        apdefExists = true;
                        break;
                    }
                }
            }

            return apdefExists;
        }

        /// <summary>
        /// Turns each EditorDefinition row of one .pkd file into a LegacyEditorDefinition. The five
        /// mandatory columns are read unchecked, and equivalentEditorNames only when the inferred
        /// schema has it. Returns an empty list when the file has no EditorDefinition table.
        /// </summary>
        private IList<LegacyEditorDefinition> GetLegacyEditorDefinitionsFromPKD(string pkdPath)
        {
            IList<LegacyEditorDefinition> editors = new List<LegacyEditorDefinition>();

            System.Data.DataSet dataSet = new System.Data.DataSet();
            dataSet.ReadXml(pkdPath);

            if (dataSet.Tables.Contains("EditorDefinition"))
            {
                var table = dataSet.Tables["EditorDefinition"];

                foreach (DataRow editorDefinitionDataRow in table.Rows)
                {
                    LegacyEditorDefinition legacyEditorDefinition = new LegacyEditorDefinition();
                    legacyEditorDefinition.EditorDirectory = editorDefinitionDataRow["editorDirectory"] as string;
                    legacyEditorDefinition.EditorName = editorDefinitionDataRow["id"] as string;
                    legacyEditorDefinition.EditorVersion = editorDefinitionDataRow["version"] as string;
                    legacyEditorDefinition.EditorDLLName = editorDefinitionDataRow["editorDLL"] as string;
                    legacyEditorDefinition.EditorClassName = editorDefinitionDataRow["editorClassName"] as string;

                    if (table.Columns.Contains("equivalentEditorNames"))
                    {
                        legacyEditorDefinition.EquivalentEditorNamesStr = editorDefinitionDataRow["equivalentEditorNames"] as string;
                    }

                    editors.Add(legacyEditorDefinition);
                }
            }

            return editors;
        }
    }

    /// <summary>
    /// Plain holder of an app name, an information item and an untyped extra object, with no
    /// behavior of its own.
    /// </summary>
    public class MenuItemAssociatedInfo
    {
        public string AppName
        {
            get;
            set;
        }

        public IInformationItem AssociatedItem
        {
            get;
            set;
        }

        public object AdditonalData
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Decides smart group membership for a patient item. The patient belongs when any content
    /// definition, under any of its jobs, under any of its devices, has a LegacyDeviceType in
    /// LegacyDeviceTypes. When Indication is set, that content definition must also list Indication
    /// among its "//"-separated DeviceTypeParameters.
    /// </summary>
    public class LegacySmartGroupContentChecker : ISmartGroupContentChecker
    {
        /// <summary>
        /// Takes a single device type with no indication, so the type alone decides membership.
        /// </summary>
        public LegacySmartGroupContentChecker(string legacyDeviceType)
        {
            this.LegacyDeviceTypes = new List<string>();
            this.LegacyDeviceTypes.Add(legacyDeviceType);
        }

        public LegacySmartGroupContentChecker(string legacyDeviceType, string indication)
        {
            this.LegacyDeviceTypes = new List<string>();
            this.LegacyDeviceTypes.Add(legacyDeviceType);
            this.Indication = indication;
        }

        /// <summary>
        /// Copies the given device types into a new list, so later changes to the caller's
        /// collection do not affect the checker. A null sequence throws ArgumentNullException from
        /// the List constructor.
        /// </summary>
        public LegacySmartGroupContentChecker(IEnumerable<string> legacyDeviceTypes, string indication)
        {
            this.LegacyDeviceTypes = new List<string>(legacyDeviceTypes);
            this.Indication = indication;
        }

        public IList<string> LegacyDeviceTypes
        {
            get;
            set;
        }

        public string Indication
        {
            get;
            set;
        }

        /// <summary>
        /// Returns false for null or for any item whose type name is not exactly "Patient". Items
        /// found as Device, Job and ContentDefinition are used through as casts without a null
        /// check, so they are expected to implement IInformationItemContainer or
        /// IPropertiesCollection. Stops at the first qualifying content definition. Example: device
        /// types {"X"}, Indication "MyoTrainingOnly", and a content definition with type "X" and
        /// parameters "TR//MyoTrainingOnly" make the patient belong.
        /// </summary>
        public bool CheckItemBelongsToSmartGroup(IInformationItem item)
        {
            bool belongsToSmartGroup = false;

            if (item != null && item.ItemType.Name == "Patient")
            {
                var patient = item as IInformationItemContainer;

                foreach (var deviceItem in patient.FindMatchingItems(null, "Device", false))
                {
                    var device = deviceItem as IInformationItemContainer;

                    foreach (var jobItem in device.FindMatchingItems(null, "Job", false))
                    {
                        var job = jobItem as IInformationItemContainer;

                        foreach (var contentDefinitionItem in job.FindMatchingItems(null, "ContentDefinition", false))
                        {
                            var contentDefinition = contentDefinitionItem as IPropertiesCollection;

                            // Device type membership uses exact, case-sensitive string equality.
                            if (this.LegacyDeviceTypes.Contains(contentDefinition.GetValueAsString("LegacyDeviceType", "")))
                            {
                                // An empty indication counts as no indication, the same as null.
                                if (!string.IsNullOrEmpty(this.Indication))
                                {
                                    string deviceTypeParametersStr = contentDefinition.GetValueAsString("DeviceTypeParameters");

                                    if (!string.IsNullOrEmpty(deviceTypeParametersStr))
                                    {
                                        // Splitting on "//" and dropping empty pieces means
                                        // "TR////MyoTrainingOnly" or "//TR" still yield only the
                                        // named entries. Each piece must equal Indication exactly,
                                        // so a partial match such as "Myo" does not count.
                                        string[] deviceTypeParameters = deviceTypeParametersStr.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);

                                        if (deviceTypeParameters.Contains(this.Indication))
                                        {
                                            belongsToSmartGroup = true;

                                            // Returning here skips the remaining devices and jobs.
                                            // A mismatching indication instead lets the loops go
                                            // on to the next content definition.
                                            return belongsToSmartGroup;
                                        }
                                    }
                                }
                                else
                                {
                                    belongsToSmartGroup = true;

                                    return belongsToSmartGroup;
                                }
                            }
                        }
                    }
                }
            }

            return belongsToSmartGroup;
        }
    }
}
