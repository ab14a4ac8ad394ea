/*
 * Registers the MovoPaula entries with a LegacyJobTypeMappingManager. Each entry ties the
 * DS5_MovoPaula content definition, for one app version and one set of device parameters, to an
 * ordered list of legacy editor definitions. A single static method builds the entries one after
 * another: it fills a fresh ContentDefinitionToLegacyJobOwnersMapping with editor definitions,
 * identity fields and device parameters, then appends it to the manager's Mappings collection, the
 * only state it touches. The appVersion argument is stamped on every editor definition and every
 * entry, and it also decides how many entries are made, because four extra TR entries are added
 * only when it equals "1.0". The method does no check for existing entries, so calling it twice
 * with the same version appends the same entries twice.
 */
using System;

namespace MELTAZA.ELNOREN.Data
{
    public partial class LegacyJobTypeMappingManager
    {

        /// <summary>
        /// Appends the MovoPaula entries to legacyJobMappingManager.Mappings in a fixed order and
        /// returns nothing, so callers read the result from the manager afterwards. With appVersion
        /// "1.0" it adds 22 entries: 18 unconditional plus 4 inside the version checks. With any
        /// other string, such as "2.0" or "1.00", it adds 18. Because the method is static, the
        /// manager is passed in as an argument rather than taken from this, and its Mappings
        /// collection must already exist for the Add calls to work.
        /// </summary>
        private static void AddMovoPaulaMappings(LegacyJobTypeMappingManager legacyJobMappingManager, string appVersion)
        {
            // Medusa TR BP Exo Spec app (Console, Android)
            ContentDefinitionToLegacyJobOwnersMapping cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // Every editor definition in an entry is built with the same appVersion as the entry
            // itself, so one entry never mixes versions. A console-style TR entry like this one
            // lists four editors and no socket editors.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTRExo Component Selection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPExoOrder", appVersion));
            // ContentDefinitionID and ContentDefinitionType get the same literal in every entry
            // this method builds. Entries therefore differ only in their editor lists, device
            // parameters and, across calls, their version, and code that tells them apart has only
            // those fields to go on.
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            // The version is stored on the entry as well as on each of its editor definitions, and
            // both come from the same argument, so they always agree within one call.
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            // ContentDefinitionDeviceParameters is filled with Add right after construction and is
            // never assigned here, so this relies on the constructor creating the collection.
            // Console-style TR entries carry three parameters (ComponentSelection, TR and the
            // variant, here BPExo) and no SocketDesign.
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("BPExo");
            // AppName is the same literal on every entry this method builds, whatever the family
            // or variant.
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            // The entry is appended only once it is fully filled in. Right after this, the local
            // variable is pointed at a new object, so any further change to this entry must be
            // made before this call.
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);

            // This is ordinary case-sensitive string equality, so only the exact text "1.0" enters
            // the block, while "1", "1.00" and a null appVersion compare unequal. When the block
            // is taken, the form entry lands between the console entry above and the Win entry
            // below. Each taken block shifts the position of every later entry in Mappings by one.
            if (appVersion == "1.0")
            {
                // Medusa TR BP Exo Form app (Windows)
                cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
                // The form entry lists seven editors: the console set plus TRFoto, TR View Editor
                // and TRSocketOnlyOrder. It does not list TRSocketDesign, which is the only thing
                // separating it from the Win entry that follows.
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTRExo Component Selection", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPExoOrder", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketOnlyOrder", appVersion));
                cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
                cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
                cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
                // These device parameters (SocketDesign, ComponentSelection, TR, BPExo) are
                // identical to the Win entry's. Under "1.0", two entries therefore share one
                // parameter set and differ only by the TRSocketDesign editor, so anything that
                // selects an entry by parameters alone will find both.
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("BPExo");
                cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
                // Appended inside the version block, so under "1.0" this is the second entry
                // added; under any other version it is never created.
                legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);
            }

            // Medusa TR BP Exo Spec app (Win, ACD, New UI)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // This Win entry is created for every version. With eight editors it is the largest TR
            // BP Exo set: the form set plus TRSocketDesign in second position.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTRExo Component Selection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPExoOrder", appVersion));
            // TRSocketOnlyOrder appears only in the Exo variants of the TR family (BP Exo and
            // Cosmetic Exo, in both form and Win entries). None of the Endo entries below lists
            // it.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketOnlyOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            // SocketDesign is listed first, as in every entry that has it. Only the TR form and
            // Win entries carry it; the console-style TR entries and all SD, TH, ED and WD entries
            // do not.
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("BPExo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            // This is the third entry added under "1.0" and the second otherwise. The BP Exo group
            // ends here, and the BP Endo group repeats the same pattern: console entry, optional
            // form entry, Win entry.
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);
            // Medusa TR BP Endo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // The Endo console entry mirrors the Exo one, with Exo replaced by Endo in the
            // component selection editor, the order editor and the variant parameter. The shared
            // TRSpecification and TRComponentSelection editors stay the same.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            // Component selection editor names in the TR family contain spaces, unlike the compact
            // names of the SD, TH, ED and WD families, so keep the text exactly as written when
            // editing.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTREndo Component Selection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPEndoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("BPEndo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            // This is entry four when the version block was taken and entry three when it was
            // skipped.
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);

            // Same exact-text check as the BP Exo block. All four version blocks in this method
            // test the same literal against the same unchanged argument, so in one call they are
            // either all taken or all skipped.
            if (appVersion == "1.0")
            {
                // Medusa TR BP Endo Form app (Windows)
                cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
                // The BP Endo form entry has six editors: TRSpecification, TRFoto, TR View Editor,
                // TRComponentSelection, the Endo component selection and TRBPEndoOrder. It has no
                // socket-only order editor.
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTREndo Component Selection", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPEndoOrder", appVersion));
                cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
                cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
                cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
                // Parameters SocketDesign, ComponentSelection, TR and BPEndo, the same set as the
                // BP Endo Win entry below, so again two entries share one set under "1.0".
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("BPEndo");
                cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
                // Appended only under "1.0", directly after the BP Endo console entry.
                legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);
            }

            // Medusa TR BP Endo Spec app (Win, ACD, New UI)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // The BP Endo Win entry is created for every version. It is the form entry's editor
            // list with TRSocketDesign inserted after TRSpecification, seven editors in all.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTREndo Component Selection", appVersion));
            // As in every Endo entry, the list ends with the variant's order editor; no
            // TRSocketOnlyOrder follows.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPEndoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("BPEndo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            // After this line Mappings has grown by 6 entries under "1.0" and by 4 otherwise,
            // covering the BP Exo and BP Endo groups.
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);

            // Medusa TR Cosmetic Exo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // The Cosmetic Exo group follows the BP Exo pattern, with BP replaced by Cosmetic in
            // the component selection editor, the order editor and the variant parameter. Its
            // console entry again has four editors.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTRExo Component Selection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticExoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
            // CosmeticExo is a single parameter string, not two separate strings Cosmetic and Exo;
            // the same holds for BPExo, BPEndo and CosmeticEndo.
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);

            // Third of the four version blocks. When taken, the Cosmetic Exo form entry is built
            // before the Win entry, in the same order as the BP groups.
            if (appVersion == "1.0")
            {
                // Medusa TR Cosmetic Exo Form app (Windows)
                cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
                // Like the BP Exo form entry, this one has seven editors, ends with
                // TRSocketOnlyOrder and leaves out TRSocketDesign.
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTRExo Component Selection", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticExoOrder", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketOnlyOrder", appVersion));
                cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
                cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
                cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
                // These device parameters match the Cosmetic Exo Win entry below exactly.
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticExo");
                cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
                legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);
            }

            // Medusa TR Cosmetic Exo Spec app (Win, ACD, New UI)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // Eight editors, the same shape as the BP Exo Win entry: the form set plus
            // TRSocketDesign in second position.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTRExo Component Selection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticExoOrder", appVersion));
            // TRSocketOnlyOrder again closes an Exo entry's editor list.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketOnlyOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            // After this line Mappings has grown by 9 entries under "1.0" and by 6 otherwise.
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);

            // Medusa TR Cosmetic Endo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // The Cosmetic Endo console entry mirrors the BP Endo console entry, with BP replaced
            // by Cosmetic in the editor names and the variant parameter.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTREndo Component Selection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticEndoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);

            // Last of the four version blocks. After it, the count of added entries no longer
            // depends on appVersion; the version only reaches later entries through the strings
            // stored in them.
            if (appVersion == "1.0")
            {
                // Medusa TR Cosmetic Endo Form app (Windows)
                cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
                // Six editors and no TRSocketOnlyOrder, the same shape as the BP Endo form entry.
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTREndo Component Selection", appVersion));
                cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticEndoOrder", appVersion));
                cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
                cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
                cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
                // Same parameter set as the Cosmetic Endo Win entry below.
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
                cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
                cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
                legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);
            }

            // Medusa TR Cosmetic Endo Spec app (Win, ACD, New UI)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // Seven editors: the Cosmetic Endo form set plus TRSocketDesign after TRSpecification.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTREndo Component Selection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticEndoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TR");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            // This closes the TR family, at 12 entries under "1.0" and 8 otherwise. Every entry
            // from here on is added whatever the version, so each call appends the same 10 entries
            // for the SD, TH, ED and WD families.
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);


            // Medusa SD BP Exo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // The SD, TH, ED and WD families get only console-style entries, all built from one
            // pattern. The editors are <prefix><variant>Specification, <prefix>ComponentSelection,
            // <prefix><variant>Components and <prefix><variant>Order, and the parameters are
            // ComponentSelection, <prefix> and <variant>. Here the prefix is SD and the variant
            // BPExo.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDBPExoSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDComponentSelection", appVersion));
            // The TR family reuses one TRSpecification editor across all its variants, whereas
            // these families give each variant its own specification editor and its own components
            // editor.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDBPExoComponents", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDBPExoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            // The family prefix is a parameter of its own, in the same middle position that TR
            // takes in the TR console entries.
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("SD");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("BPExo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            // The SD family has no BPEndo entry; its variants are BPExo, CosmeticExo and
            // CosmeticEndo.
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);



            // Medusa SD Cosmetic Exo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // SD Cosmetic Exo uses the same pattern with variant CosmeticExo. SDComponentSelection
            // is the one editor shared by all three SD entries.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticExoSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticExoComponents", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticExoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            // Only the variant parameter changes from the SD BP Exo entry; ComponentSelection and
            // SD stay in place.
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("SD");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);



            // Medusa SD Cosmetic Endo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // SD Cosmetic Endo completes the SD family at three entries.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticEndoSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticEndoComponents", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticEndoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("SD");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            // The TH family that follows has the same three variants as SD, added in the same
            // order.
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);


            // Medusa TH BP Exo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // TH BP Exo is built by the SD pattern with prefix TH.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THBPExoSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THBPExoComponents", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THBPExoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            // TH takes the family position in the parameter list.
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TH");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("BPExo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);



            // Medusa TH Cosmetic Exo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // TH Cosmetic Exo. THComponentSelection is shared by all three TH entries.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticExoSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticExoComponents", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticExoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TH");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);



            // Medusa TH Cosmetic Endo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // TH Cosmetic Endo closes the TH family; like SD, TH has no BPEndo entry.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticEndoSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticEndoComponents", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticEndoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("TH");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);

            // Medusa ED BP Exo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // The ED family has two entries, BPExo and CosmeticExo, and no Endo variant of either
            // kind.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDBPExoSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDBPExoComponents", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDBPExoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            // ED takes the family position in the parameter list.
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ED");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("BPExo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);



            // Medusa ED Cosmetic Exo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // ED Cosmetic Exo is the last ED entry.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDCosmeticExoSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDCosmeticExoComponents", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDCosmeticExoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ED");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);


            // Medusa WD BP Exo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // The WD family has the same two variants as ED, BPExo and CosmeticExo, added in the
            // same order.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDBPExoSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDBPExoComponents", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDBPExoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("WD");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("BPExo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);



            // Medusa WD Cosmetic Exo Spec app (Console, Android)
            cdToLegacyJobOwnersMapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // WD Cosmetic Exo is the last entry built.
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDCosmeticExoSpecification", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDComponentSelection", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDCosmeticExoComponents", appVersion));
            cdToLegacyJobOwnersMapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDCosmeticExoOrder", appVersion));
            cdToLegacyJobOwnersMapping.ContentDefinitionID = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionType = "DS5_MovoPaula";
            cdToLegacyJobOwnersMapping.ContentDefinitionAppVersion = appVersion;
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("WD");
            cdToLegacyJobOwnersMapping.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            cdToLegacyJobOwnersMapping.ContentDefinitionAppName = "MovoPaula";
            // Final append. Mappings has now grown by 22 entries under "1.0" and by 18 otherwise.
            // Nothing is removed or replaced, so entries added by earlier calls are left in place
            // alongside these.
            legacyJobMappingManager.Mappings.Add(cdToLegacyJobOwnersMapping);
        }

    }
}
