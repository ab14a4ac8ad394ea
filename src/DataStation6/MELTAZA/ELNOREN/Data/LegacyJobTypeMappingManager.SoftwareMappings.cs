/*
 * Registers the mapping entries that tie named legacy editor definitions to a content definition
 * for one application version. Each static helper creates one
 * ContentDefinitionToLegacyJobOwnersMapping and adds its editor definitions, each tagged with the
 * passed appVersion. It then sets the content definition ID, type, version and app name, and
 * appends the entry to the given manager's Mappings list. The helpers never look for an existing
 * entry, so calling one twice with the same version adds two entries. Only the GeniumCover and
 * CSoft helpers take an allowLoading argument; the others never assign AllowLoadingThisVersion.
 */
namespace MELTAZA.ELNOREN.Data
{
    public partial class LegacyJobTypeMappingManager
    {
        #region Add MAppings
        /// <summary>
        /// Builds a mapping with two editor definitions. allowLoading defaults to true and goes
        /// straight into AllowLoadingThisVersion, so AddGeniumCoverMappings(manager, "x", false)
        /// appends an entry for version "x" with that flag set to false.
        /// </summary>
        private static void AddGeniumCoverMappings(LegacyJobTypeMappingManager legacyJobMappingManager, string appVersion, bool allowLoading = true)
        {
            ContentDefinitionToLegacyJobOwnersMapping pa = new ContentDefinitionToLegacyJobOwnersMapping();

            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("GeniumCoverSpecEditor", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("GeniumCoverViewEditor", appVersion));
            // ContentDefinitionID and ContentDefinitionType receive the same string.
            // ContentDefinitionAppName is the same name without the "DS5_" prefix.
            pa.ContentDefinitionID = "DS5_GeniumCover";
            pa.ContentDefinitionType = "DS5_GeniumCover";
            // ContentDefinitionAppVersion takes the same appVersion that was passed to every
            // editor definition above. An entry's editors therefore always carry the entry's own
            // version.
            pa.ContentDefinitionAppVersion = appVersion;
            pa.ContentDefinitionAppName = "GeniumCover";
            pa.AllowLoadingThisVersion = allowLoading;
            // The entry is appended only after all of its fields are set. Anything that reads
            // Mappings therefore sees a complete entry.
            legacyJobMappingManager.Mappings.Add(pa);
        }

        /// <summary>
        /// Builds the CSoft entry with seven editor definitions. Like the GeniumCover helper, it
        /// forwards allowLoading, which defaults to true, to AllowLoadingThisVersion.
        /// </summary>
        private static void AddCSoftMappings(LegacyJobTypeMappingManager legacyJobMappingManager, string appVersion, bool allowLoading = true)
        {
            ContentDefinitionToLegacyJobOwnersMapping pa = new ContentDefinitionToLegacyJobOwnersMapping();

            // This helper is the only one in this file that passes a third argument to
            // LegacyEditorDefinition. That argument is the editor string without the "CSoft"
            // prefix, for example "CSoftConnectionEditor" paired with "ConnectionEditor".
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("CSoftConnectionEditor", appVersion, "ConnectionEditor"));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("CSoftCalibrationEditor", appVersion, "CalibrationEditor"));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("CSoftConfigurationEditor", appVersion, "ConfigurationEditor"));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("CSoftStandModeEditor", appVersion, "StandModeEditor"));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("CSoftSecondModeEditor", appVersion, "SecondModeEditor"));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("CSoftOverviewEditor", appVersion, "OverviewEditor"));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("CSoftExpertEditor", appVersion, "ExpertEditor"));

            pa.ContentDefinitionID = "DS5_CSoft";
            pa.ContentDefinitionType = "DS5_CSoft";
            pa.ContentDefinitionAppVersion = appVersion;
            pa.ContentDefinitionAppName = "CSoft";
            pa.AllowLoadingThisVersion = allowLoading;
            legacyJobMappingManager.Mappings.Add(pa);
        }

        /// <summary>
        /// This helper has no allowLoading parameter, so AllowLoadingThisVersion keeps whatever
        /// value a new mapping starts with. The X-Soft, ElbowSoft and AxonSoft helpers behave the
        /// same way.
        /// </summary>
        private static void AddMyolinoSoftMappings(LegacyJobTypeMappingManager legacyJobMappingManager, string appVersion)
        {
            ContentDefinitionToLegacyJobOwnersMapping pa = new ContentDefinitionToLegacyJobOwnersMapping();

            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("PHSEdMyoTest", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("PHSEdSelection", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("PHSEdSetup", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("PHSEdCustomizing", appVersion));

            pa.ContentDefinitionID = "DS5_MyolinoSoft";
            pa.ContentDefinitionType = "DS5_MyolinoSoft";
            pa.ContentDefinitionAppVersion = appVersion;
            pa.ContentDefinitionAppName = "MyolinoSoft";
            legacyJobMappingManager.Mappings.Add(pa);
        }

        /// <summary>
        /// Adds seven XSoft editor definitions, each with the same appVersion. The editor strings
        /// are kept exactly as written, including "XSoftSpezificationEditor".
        /// </summary>
        private static void AddXSoftMappings(LegacyJobTypeMappingManager legacyJobMappingManager, string appVersion)
        {
            ContentDefinitionToLegacyJobOwnersMapping pa = new ContentDefinitionToLegacyJobOwnersMapping();

            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("XSoftConnectionEditor", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("XSoftSpezificationEditor", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("XSoftAlignmentEditor", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("XSoftBasicModeEditor", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("XSoftAdditionalModesEditor", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("XSoftPreferencesEditor", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("XSoftDataOverviewEditor", appVersion));

            // The ID, type and app name contain a hyphen ("X-Soft"), while the editor strings use
            // "XSoft" without one. Code that looks up this entry by ID must use "DS5_X-Soft".
            pa.ContentDefinitionID = "DS5_X-Soft";
            pa.ContentDefinitionType = "DS5_X-Soft";
            pa.ContentDefinitionAppVersion = appVersion;
            pa.ContentDefinitionAppName = "X-Soft";
            legacyJobMappingManager.Mappings.Add(pa);
        }

        private static void AddElbowSoftMappings(LegacyJobTypeMappingManager legacyJobMappingManager, string appVersion)
        {
            ContentDefinitionToLegacyJobOwnersMapping pa = new ContentDefinitionToLegacyJobOwnersMapping();

            // These five editor strings contain spaces, unlike the other apps' editor names. They
            // are passed through unchanged with appVersion.
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("ElbowSoft MyoTest Editor", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("ElbowSoft Calibration Editor", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("ElbowSoft Selection Editor", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("ElbowSoft Setup Editor", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("ElbowSoft Customizing Editor", appVersion));

            pa.ContentDefinitionID = "DS5_ElbowSoft";
            pa.ContentDefinitionType = "DS5_ElbowSoft";
            pa.ContentDefinitionAppVersion = appVersion;
            pa.ContentDefinitionAppName = "ElbowSoft";
            legacyJobMappingManager.Mappings.Add(pa);
        }

        /// <summary>
        /// This mapping is keyed as "DS5_GARMENIX" with app name "GARMENIX", while the method is named after
        /// AxonSoft. The editor names use the "GARMENIX_" prefix.
        /// </summary>
        private static void AddAxonSoftMappings(LegacyJobTypeMappingManager legacyJobMappingManager, string appVersion)
        {
            ContentDefinitionToLegacyJobOwnersMapping pa = new ContentDefinitionToLegacyJobOwnersMapping();

            // Five editor definitions share the "GARMENIX_" prefix. They are added before the
            // content definition fields are set, the same order every helper here follows.
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("GARMENIX_Conn", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("GARMENIX_MyoTest", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("GARMENIX_Selection", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("GARMENIX_Setup", appVersion));
            pa.AddLegacyEditorDefinition(new LegacyEditorDefinition("GARMENIX_Customizing", appVersion));

            pa.ContentDefinitionID = "DS5_GARMENIX";
            pa.ContentDefinitionType = "DS5_GARMENIX";
            pa.ContentDefinitionAppVersion = appVersion;
            pa.ContentDefinitionAppName = "GARMENIX";
            legacyJobMappingManager.Mappings.Add(pa);
        }
        #endregion
    }

}
