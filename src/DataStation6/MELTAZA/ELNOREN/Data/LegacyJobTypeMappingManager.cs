/*
 * Translates between a set of legacy editor definitions and a content definition (ID, device type,
 * app name, version and device parameters) by scanning one shared list of mapping entries. A
 * caller fills one side of the current query, either through AddLegacyEditorDefinition or the
 * ContentDefinition properties, then calls the matching Update method. That method copies the
 * other side from the first suitable mapping and reports whether one was found. Install checks
 * read InstalledLegacyApplications, and ClearCurrentQuery resets the query state between lookups
 * while keeping Mappings.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    public partial class LegacyJobTypeMappingManager
    {
        /// <summary>
        /// When this is null, both install checks return false, so every install-gated match fails.
        /// </summary>
        public IList<LegacyApplicationDefinition> InstalledLegacyApplications { get; set; }
        public IList<LegacyEditorDefinition> LegacyEditorDefinitions { get; set; }
        public IList<ContentDefinitionToLegacyJobOwnersMapping> Mappings { get; set; }

        /// <summary>
        /// These fields form the content-definition side of the query and must be set before
        /// calling UpdateLegacyEditorsFromContentDefinition.
        /// </summary>
        public string ContentDefinitionID { get; set; }
        public string ContentDefinitionLegacyDeviceType { get; set; }
        public string ContentDefinitionLegacyAppVersion { get; set; }
        public string ContentDefinitionLegacyAppName { get; set; }
        public IList<string> ContentDefinitionDeviceParams { get; set; }
        public bool ContentDefinitionB1Default { get; set; }
        
        /// <summary>
        /// Returns true only when an entry matches both name and version with ordinal string
        /// equality and is also marked installed.
        /// </summary>
        private bool CheckLegacyEditorInstalled(string appName, string version)
        {
            bool retVal = false;
            if (InstalledLegacyApplications != null && InstalledLegacyApplications.FirstOrDefault(x => x.AppName == appName && x.AppVersion == version && x.IsInstalled) != null)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Version-agnostic variant, used when a mapping may be accepted with a different installed
        /// version of its application.
        /// </summary>
        private bool CheckLegacyEditorInstalled(string appName)
        {
            bool retVal = false;
            if (InstalledLegacyApplications != null && InstalledLegacyApplications.FirstOrDefault(x => x.AppName == appName && x.IsInstalled) != null)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Mappings is created only here, so ClearCurrentQuery keeps it across queries.
        /// </summary>
        public LegacyJobTypeMappingManager()
        {
            Mappings = new List<ContentDefinitionToLegacyJobOwnersMapping>();
            ClearCurrentQuery();
        }

        /// <summary>
        /// Lists are reset to empty rather than null, so the later Count and Add calls work, and
        /// AllowLoadingThisVersion goes back to its default of true.
        /// </summary>
        public void ClearCurrentQuery()
        {
            LegacyEditorDefinitions = new List<LegacyEditorDefinition>();
            ContentDefinitionID = null;
            ContentDefinitionLegacyDeviceType = null;
            ContentDefinitionLegacyAppVersion = null;
            ContentDefinitionLegacyAppName = null;
            ContentDefinitionDeviceParams = new List<string>();
            ContentDefinitionB1Default = false;
            AllowLoadingThisVersion = true;
            LegacyJobType = null;
        }

        /// <summary>
        /// Relies on LegacyEditorDefinitions being non-null, which the constructor and
        /// ClearCurrentQuery guarantee unless the setter assigns null.
        /// </summary>
        public void AddLegacyEditorDefinition(LegacyEditorDefinition legacyEditorDefinition)
        {
            LegacyEditorDefinitions.Add(legacyEditorDefinition);
        }

        /// <summary>
        /// The first mapping in list order that passes wins. On success this does not change
        /// LegacyJobType, AllowLoadingThisVersion or ContentDefinitionB1Default.
        /// </summary>
        public bool UpdateContentDefinitionFromLegacyEditors(bool installedOnly = true, bool acceptDifferentVersion = false)
        {
            bool found = false;

            foreach (ContentDefinitionToLegacyJobOwnersMapping mapping in Mappings)
            {
                if (mapping.MatchesLegacyEditors(LegacyEditorDefinitions))
                {
                    // Example: a mapping for app X version 2 while only X version 1 is installed
                    // passes only when installedOnly is false or acceptDifferentVersion is true.
                    if (!installedOnly || CheckLegacyEditorInstalled(mapping.ContentDefinitionAppName, mapping.ContentDefinitionAppVersion) || 
                        (acceptDifferentVersion && CheckLegacyEditorInstalled(mapping.ContentDefinitionAppName)))
                    {
                        ContentDefinitionID = mapping.ContentDefinitionID;
                        ContentDefinitionLegacyDeviceType = mapping.ContentDefinitionType;
                        ContentDefinitionLegacyAppVersion = mapping.ContentDefinitionAppVersion;
                        ContentDefinitionLegacyAppName = mapping.ContentDefinitionAppName;
                        // The property now refers to the mapping's own list, so later edits to it
                        // also change that mapping.
                        ContentDefinitionDeviceParams = mapping.ContentDefinitionDeviceParameters;
                        found = true;
                        break;
                    }
                }
            }

            return found;
        }

        public bool UpdateLegacyEditorsFromContentDefinition()
        {
            bool found = false;

            foreach (ContentDefinitionToLegacyJobOwnersMapping mapping in Mappings)
            {
                // Mappings without this flag are never used for the reverse lookup.
                if (mapping.CanFindEditorsFromContentDefinitions)
                {
                    // Either the ID, type and app name all match, or both sides carry the
                    // B1Default flag. The version must match exactly in both cases.
                    if ((ContentDefinitionID == mapping.ContentDefinitionID &&
                        ContentDefinitionLegacyDeviceType == mapping.ContentDefinitionType &&
                        ContentDefinitionLegacyAppName == mapping.ContentDefinitionAppName) ||
                        (ContentDefinitionB1Default && mapping.B1Default))
                    {
                        // check the version
                        if (ContentDefinitionLegacyAppVersion == mapping.ContentDefinitionAppVersion)
                        {
                            bool deviceParamMatch = true;
                            // Unequal counts fail at once, before any element comparison.
                            if (ContentDefinitionDeviceParams.Count != mapping.ContentDefinitionDeviceParameters.Count)
                            {
                                deviceParamMatch = false;
                            }
                            if (deviceParamMatch)
                            {
                                // Each mapping parameter must appear in the query, ignoring case
                                // and order. For example, ["A","b"] matches ["B","a"], while
                                // ["a","a"] fails against ["a","b"].
                                foreach (string sourceParam in mapping.ContentDefinitionDeviceParameters)
                                {
                                    string comparisonStr = sourceParam.ToLowerInvariant();
                                    if (ContentDefinitionDeviceParams.FirstOrDefault(x => x.ToLowerInvariant() == comparisonStr) == null)
                                    {
                                        deviceParamMatch = false;
                                        break;
                                    }
                                }
                            }

                            if (deviceParamMatch)
                            {
                                // The reverse check is still only membership, so ["a","a","b"] and
                                // ["a","b","b"] are treated as a match.
                                foreach (string sourceParam in ContentDefinitionDeviceParams)
                                {
                                    string comparisonStr = sourceParam.ToLowerInvariant();
                                    if (mapping.ContentDefinitionDeviceParameters.FirstOrDefault(x => x.ToLowerInvariant() == comparisonStr) == null)
                                    {
                                        deviceParamMatch = false;
                                        break;
                                    }
                                }
                            }
                            // The install check needs the exact mapped version, with no
                            // different-version fallback here.
                            if (deviceParamMatch && CheckLegacyEditorInstalled(mapping.ContentDefinitionAppName, mapping.ContentDefinitionAppVersion))
                            {
                                // We found a match! Go ahead and fix up the data
                                LegacyEditorDefinitions = new List<LegacyEditorDefinition>(mapping.LegacyEditorDefinitions);
                                LegacyJobType = mapping.LegacyJobType;
                                AllowLoadingThisVersion = mapping.AllowLoadingThisVersion;
                                found = true;
                                break;
                            }
                        }
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// This is set only by a successful UpdateLegacyEditorsFromContentDefinition and is null
        /// after a clear.
        /// </summary>
        public string LegacyJobType { get; set; }

        public bool AllowLoadingThisVersion { get; set; }

    }
}
