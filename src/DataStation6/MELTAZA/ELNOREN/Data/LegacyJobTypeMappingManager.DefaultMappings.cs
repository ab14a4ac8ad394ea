/*
 * Builds the built-in table that ties a content definition to a legacy job type and to a list of
 * legacy editor definitions, each a name and version string; the content definition is an ID,
 * type, app name, app version and device parameters. SetDefaultLegacyAppMappings fills one new
 * ContentDefinitionToLegacyJobOwnersMapping per combination, sets its fields and adds it to the
 * given manager's Mappings. The Sample, EasySelect, TFDesign, TTDesign and CustomLiner entries are
 * written out inline for several app versions. The other applications are handed to Add...Mappings
 * helpers, called after the inline entries with one call per version string.
 */
using System.Xml.Serialization;
using System.Windows.Forms;

namespace MELTAZA.ELNOREN.Data
{
    public partial class LegacyJobTypeMappingManager
    {
        /// <summary>
        /// Adds to legacyJobMappingManager.Mappings and never clears it, so a second call on the
        /// same manager adds a second copy of each entry. A null manager throws
        /// NullReferenceException when Mappings is first read, after the first mapping object has
        /// already been built. One local variable is reused throughout, but it gets a new object
        /// before each entry is filled.
        /// </summary>
        public static void SetDefaultLegacyAppMappings(LegacyJobTypeMappingManager legacyJobMappingManager)
        {
            // Each block has the same shape: create the mapping, add its editor definitions, set
            // the content definition fields and device parameters, set LegacyJobType where there
            // is one, then add it. The object reaches Mappings only at the end of its block, so it
            // is added with all its fields already set.
            ContentDefinitionToLegacyJobOwnersMapping mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // Sample uses the two-argument LegacyEditorDefinition form, name and version. The
            // editor versions are literals of their own and need not equal
            // ContentDefinitionAppVersion: here they are 1.0 and 0.1 against app version 1.0.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SampleSpecification", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("SampleDetails", "0.1"));
            // ContentDefinitionID and ContentDefinitionType hold the same string in each entry
            // here. The Sample entry adds no device parameters, unlike all the EasySelect, design
            // and CustomLiner entries.
            mapping.ContentDefinitionID = "DS5_SampleApp";;
            mapping.ContentDefinitionType = "DS5_SampleApp";
            mapping.ContentDefinitionAppVersion = "1.0";
            mapping.ContentDefinitionAppName = "SampleApp";
            mapping.LegacyJobType = "Sample";
            // Once added, the object belongs to Mappings. The local is pointed at a new instance
            // before the next entry is filled, because editing this one would change the Sample
            // entry already in the collection.
            legacyJobMappingManager.Mappings.Add(mapping);

            // New Components Selection Application.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // EasySelect 2.18 has six entries, one per legacy job type: HD, TF, KD, TT, AD and PF.
            // All six share ID, type, app name and version. They differ in the job-type device
            // parameter, LegacyJobType and the prefixed editor names. Specification is at 1.6 and
            // the other two editors at 1.8.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("HDSpecification", "1.6", "HD Specification"));
            // HD, KD, AD and PF pass a compact editor name plus a third string. TF and TT pass the
            // spaced name as a two-argument definition instead.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("HDComponents", "1.8", "HD Component Selection"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("HDOrder", "1.8", "HD Order"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            mapping.ContentDefinitionAppVersion = "2.18";
            // In the EasySelect entries the job type is added first and ComponentSelection second.
            // The job-type string here matches the LegacyJobType assigned a few lines below.
            mapping.ContentDefinitionDeviceParameters.Add("HD");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            mapping.LegacyJobType = "HD";
            legacyJobMappingManager.Mappings.Add(mapping);
            // This new object is created at the end of the HD block. HD has already been added by
            // then, so the TF settings that follow go onto a fresh mapping and leave HD as it was.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();

            // TF entry for EasySelect 2.18. Its editor versions match HD: specification 1.6,
            // component selection and order 1.8.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.6", "TF Specification"));
            // Names are passed as literal strings, so the space in 'TF Component Selection' is
            // part of the value. The same name appears unchanged in the TFDesign entries below.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.8", "TF Order"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            mapping.ContentDefinitionAppVersion = "2.18";
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            // LegacyJobType repeats the job-type device parameter, TF, as in each EasySelect
            // entry.
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // KD for EasySelect 2.18. It has the same layout as HD, with KD-prefixed editor names
            // and KD as device parameter and job type.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("KDSpecification", "1.6", "KD Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("KDComponents", "1.8", "KD Component Selection"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("KDOrder", "1.8", "KD Order"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            mapping.ContentDefinitionAppVersion = "2.18";
            mapping.ContentDefinitionDeviceParameters.Add("KD");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            mapping.LegacyJobType = "KD";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TT for EasySelect 2.18. It follows the TF pattern, with the component editor given
            // as the spaced two-argument name 'TT Component Selection'.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.6", "TT Specification"));
            // This spaced two-argument name is also used by the TTDesign component selection
            // entries, at matching versions.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT Component Selection", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.8", "TT ORder"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            mapping.ContentDefinitionAppVersion = "2.18";
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // AD for EasySelect 2.18, laid out like HD and KD with AD-prefixed compact editor
            // names.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("ADSpecification", "1.6", "AD Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("ADComponents", "1.8", "AD Component Selection"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("ADOrder", "1.8", "AD Order"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            mapping.ContentDefinitionAppVersion = "2.18";
            mapping.ContentDefinitionDeviceParameters.Add("AD");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            mapping.LegacyJobType = "AD";
            legacyJobMappingManager.Mappings.Add(mapping);

            // PF closes the 2.18 group. Six mappings now share ID DS5_EasySelect and version 2.18,
            // told apart by device parameter, LegacyJobType and editor names.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("PFSpecification", "1.6", "PF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("PFComponents", "1.8", "PF Component Selection"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("PFOrder", "1.8", "PF Order"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            mapping.ContentDefinitionAppVersion = "2.18";
            mapping.ContentDefinitionDeviceParameters.Add("PF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            mapping.LegacyJobType = "PF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // EasySelect 2.12 repeats the six job types with older editors: specification 1.3,
            // components and order 1.4. Take the two HD entries for 2.18 and 2.12. They share ID,
            // type, app name, device parameters and LegacyJobType, and differ only in
            // ContentDefinitionAppVersion and editor versions.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("HDSpecification", "1.3", "HD Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("HDComponents", "1.4", "HD Component Selection"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("HDOrder", "1.4", "HD Order"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            // Worked example: at 2.12, HD maps to HDSpecification 1.3, HDComponents 1.4 and
            // HDOrder 1.4, where 2.18 used 1.6, 1.8 and 1.8.
            mapping.ContentDefinitionAppVersion = "2.12";
            mapping.ContentDefinitionDeviceParameters.Add("HD");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            mapping.LegacyJobType = "HD";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TF for EasySelect 2.12, with the same editors as the 2.18 TF entry at the lower
            // versions.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.3", "TF Specification"));
            // This is the same spaced two-argument component name as in the 2.18 TF entry, now at
            // version 1.4.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.4"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.4", "TF Order"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            mapping.ContentDefinitionAppVersion = "2.12";
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // KD for EasySelect 2.12, with specification 1.3 and the other editors 1.4.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("KDSpecification", "1.3", "KD Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("KDComponents", "1.4", "KD Component Selection"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("KDOrder", "1.4", "KD Order"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            mapping.ContentDefinitionAppVersion = "2.12";
            mapping.ContentDefinitionDeviceParameters.Add("KD");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            mapping.LegacyJobType = "KD";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TT for EasySelect 2.12. Like its 2.18 counterpart, it uses the spaced component
            // name.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.3", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT Component Selection", "1.4"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.4", "TT ORder"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            mapping.ContentDefinitionAppVersion = "2.12";
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // AD for EasySelect 2.12.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("ADSpecification", "1.3", "AD Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("ADComponents", "1.4", "AD Component Selection"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("ADOrder", "1.4", "AD Order"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            mapping.ContentDefinitionAppVersion = "2.12";
            mapping.ContentDefinitionDeviceParameters.Add("AD");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            mapping.LegacyJobType = "AD";
            legacyJobMappingManager.Mappings.Add(mapping);

            // PF for EasySelect 2.12, the last EasySelect entry.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("PFSpecification", "1.3", "PF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("PFComponents", "1.4", "PF Component Selection"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("PFOrder", "1.4", "PF Order"));
            mapping.ContentDefinitionID = "DS5_EasySelect";
            mapping.ContentDefinitionType = "DS5_EasySelect";
            mapping.ContentDefinitionAppVersion = "2.12";
            mapping.ContentDefinitionDeviceParameters.Add("PF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "EasySelect";
            mapping.LegacyJobType = "PF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TFDesign 8.18 has four mappings, one per device parameter set. Each pairs
            // SocketDesign with 'TF Socket View', ComponentSelection with 'TF Component Selection'
            // and CustomCosmesis with 'TF Custom Cosmesis', added on top of TFSpecification and
            // TFOrder. The same pairing holds in each TFDesign block below, for 8.14, 8.12 and
            // 8.0.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // This editor list and LegacyJobType are identical to those of the EasySelect 2.18 TF
            // entry. The two entries differ in ID, type, app name, app version and B1Default.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.6", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.8", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.18";
            // B1Default is set true only on the TFDesign 8.18 entries and on the TTDesign 5.22,
            // 5.20 and 5.18 entries. Every other mapping here leaves it at the value a new mapping
            // starts with.
            mapping.B1Default = true;
            // Here ComponentSelection is added before TF, the reverse of the EasySelect order. In
            // entries that have SocketDesign, it comes first, followed by TF.
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // SocketDesign variant for 8.18. The component editor is replaced by 'TF Socket View'
            // at 1.6, matching the SocketDesign parameter.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.6", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.6")); ;
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.8", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.18";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // Combined 8.18 variant. It lists both the socket view and component selection editors
            // and carries both the SocketDesign and ComponentSelection parameters.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.6", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.6"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.8", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.18";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // Adds CustomCosmesis on top of the combined 8.18 variant, making this the largest
            // TFDesign entry, with five editors and four parameters.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.6", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.6"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.8", "TF Order"));
            // 'TF Custom Cosmesis' comes after TFOrder in the editor list. It stays at 1.0 in each
            // TFDesign version, while the other editors move with the app version.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Custom Cosmesis", "1.0"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.18";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("CustomCosmesis");
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TFDesign 8.14 group: specification and socket view at 1.4, component selection and
            // order at 1.5. B1Default is not set in this group or in the older ones.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.4", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.5"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.5", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.14";
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // SocketDesign variant for 8.14, with 'TF Socket View' in the two-argument form at
            // 1.4.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.4", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.4")); ;
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.5", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.14";
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF"); ;
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // Combined 8.14 variant with both socket view and component selection.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.4", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.4"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.5"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.5", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.14";
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // CustomCosmesis variant for 8.14. The custom cosmesis editor stays at 1.0.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.4", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.4"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.5"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.5", "TF Order"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Custom Cosmesis", "1.0"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.14";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("CustomCosmesis");
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TFDesign 8.12 group: specification and socket view at 1.3, component selection and
            // order at 1.4.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.3", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.4"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.4", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.12";
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.3", "TF Specification"));
            // From 8.12 down, 'TF Socket View' takes a third argument, 'TFSocketView'. The 8.18
            // and 8.14 socket view definitions omit it.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.3", "TFSocketView")); ;
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.4", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.12";
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF"); ;
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // Combined 8.12 variant, again using the three-argument socket view definition.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.3", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.3", "TFSocketView"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.4"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.4", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.12";
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // CustomCosmesis variant for 8.12.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.3", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.3", "TFSocketView"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.4"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.4", "TF Order"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Custom Cosmesis", "1.0"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.12";            
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("CustomCosmesis");
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TFDesign 8.0 group: every editor in its four entries, custom cosmesis included, is
            // at 1.0.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.0", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.0", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.0";
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // SocketDesign variant for 8.0, with the three-argument socket view definition.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.0", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.0", "TFSocketView"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.0", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.0";
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // Combined 8.0 variant.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.0", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.0", "TFSocketView"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.0", "TF Order"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.0";
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // CustomCosmesis variant for 8.0, the last TFDesign entry.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFSpecification", "1.0", "TF Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Socket View", "1.0", "TFSocketView"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Component Selection", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TFOrder", "1.0", "TF Order"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TF Custom Cosmesis", "1.0"));
            mapping.ContentDefinitionID = "DS5_TFDesign";
            mapping.ContentDefinitionType = "DS5_TFDesign";
            mapping.ContentDefinitionAppVersion = "8.0";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("CustomCosmesis");
            mapping.ContentDefinitionAppName = "TFDesign";
            mapping.LegacyJobType = "TF";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TTDesign 5.22 has three mappings, for ComponentSelection, SocketDesign, and both
            // together, each with B1Default set. TTDesign has no custom cosmesis variant.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.6", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT Component Selection", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.8", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.22";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // SocketDesign variant for 5.22. TFDesign has one socket editor, but this entry brings
            // three: 'TTFoto', 'TTSocketDesign' and 'TT View Editor', with TTSpecification and
            // TTOrder around them.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.6", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTFoto", "1.8", "TT Foto Editor"));
            // 'TTSocketDesign' is at 1.0 in each TT entry that lists it, whatever the app version.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSocketDesign", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT View Editor", "1.8")); ;
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.8", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.22";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // Combined 5.22 variant, listing six editors, with the component editor placed just
            // before TTOrder.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.6", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTFoto", "1.8", "TT Foto Editor"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSocketDesign", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT View Editor", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT Component Selection", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.8", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.22";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TTDesign 5.20 repeats the 5.22 entries with the same editors at the same versions.
            // Only ContentDefinitionAppVersion differs.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.6", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT Component Selection", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.8", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            // Worked example: the 5.20 mapping with parameters ComponentSelection and TT lists
            // TTSpecification 1.6, TT Component Selection 1.8 and TTOrder 1.8. That is identical
            // to the 5.22 mapping.
            mapping.ContentDefinitionAppVersion = "5.20";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // SocketDesign variant for 5.20.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.6", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTFoto", "1.8", "TT Foto Editor"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSocketDesign", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT View Editor", "1.8")); ;
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.8", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.20";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // Combined variant for 5.20.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.6", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTFoto", "1.8", "TT Foto Editor"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSocketDesign", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT View Editor", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT Component Selection", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.8", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.20";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TTDesign 5.18 is again identical to 5.22 apart from the app version string, and
            // B1Default is still set.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.6", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT Component Selection", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.8", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.18";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // SocketDesign variant for 5.18.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.6", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTFoto", "1.8", "TT Foto Editor"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSocketDesign", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT View Editor", "1.8")); ;
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.8", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.18";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // Combined variant for 5.18.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.6", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTFoto", "1.8", "TT Foto Editor"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSocketDesign", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT View Editor", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT Component Selection", "1.8"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.8", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.18";
            mapping.B1Default = true;
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TTDesign 5.14 group has five mappings, with specification at 1.4 and the rest at
            // 1.5. The SocketDesign parameter set appears twice, once without and once with
            // TTSocketDesign. The same holds for SocketDesign together with ComponentSelection.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.4", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT Component Selection", "1.5"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.5", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.14";
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // First 5.14 SocketDesign entry. It has no TTSocketDesign editor and sets
            // CanFindEditorsFromContentDefinitions to false.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.4", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTFoto", "1.5", "TT Foto Editor"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT View Editor", "1.5"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.5", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.14";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionAppName = "TTDesign";
            // CanFindEditorsFromContentDefinitions is set false only on the two 5.14 entries that
            // lack TTSocketDesign and on the 5.0 entry. All other mappings leave it unset.
            mapping.CanFindEditorsFromContentDefinitions = false;
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // Combined 5.14 entry without TTSocketDesign. Like the entry above, it sets the flag
            // to false.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.4", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTFoto", "1.5", "TT Foto Editor"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT View Editor", "1.5"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT Component Selection", "1.5"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.5", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.14";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            // The parameters here go SocketDesign, ComponentSelection, TT. Its combined
            // counterpart below adds the same three strings as SocketDesign, TT,
            // ComponentSelection.
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.CanFindEditorsFromContentDefinitions = false;
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // Second 5.14 SocketDesign entry. It has the same ID, version and parameters as the
            // first, but lists TTSocketDesign 1.0 and leaves the flag unset. The two entries
            // differ only in that editor and that flag.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.4", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTFoto", "1.5", "TT Foto Editor"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSocketDesign", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT View Editor", "1.5")); ;
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.5", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.14";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // Second combined 5.14 entry, the counterpart of the one that sets the flag false.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.4", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTFoto", "1.5", "TT Foto Editor"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSocketDesign", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT View Editor", "1.5"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT Component Selection", "1.5"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.5", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.14";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // TTDesign 5.0 is a single SocketDesign mapping with editors at 1.0. It has no
            // TTSocketDesign editor and sets the flag false. No ComponentSelection mapping exists
            // for 5.0.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTSpecification", "1.0", "TT Specification"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTFoto", "1.0", "TT Foto Editor"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TT View Editor", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("TTOrder", "1.0", "TT Order"));
            mapping.ContentDefinitionID = "DS5_TTDesign";
            mapping.ContentDefinitionType = "DS5_TTDesign";
            mapping.ContentDefinitionAppVersion = "5.0";
            mapping.ContentDefinitionDeviceParameters.Add("SocketDesign");
            mapping.ContentDefinitionDeviceParameters.Add("TT");
            mapping.ContentDefinitionAppName = "TTDesign";
            mapping.CanFindEditorsFromContentDefinitions = false;
            mapping.LegacyJobType = "TT";
            legacyJobMappingManager.Mappings.Add(mapping);

            // CustomLiner
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            // CustomLiner has five mappings at app version 1.0. Each has two two-argument editors,
            // a Spec and an Order, and a single device parameter naming the variant.
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("CustomLinerTFSpec", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("CustomLinerTFOrder", "1.0"));
            mapping.ContentDefinitionID = "DS5_CustomLiner";
            mapping.ContentDefinitionType = "DS5_CustomLiner";
            mapping.ContentDefinitionAppVersion = "1.0";
            // Only one device parameter is added here, with no ComponentSelection or SocketDesign.
            mapping.ContentDefinitionDeviceParameters.Add("TF");
            mapping.ContentDefinitionAppName = "CustomLiner";
            // LegacyJobType is never assigned in the CustomLiner blocks. These entries keep
            // whatever value a new mapping starts with.
            legacyJobMappingManager.Mappings.Add(mapping);

            // KD variant of CustomLiner, with its own spec and order editors.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("CustomLinerKDSpec", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("CustomLinerKDOrder", "1.0"));
            mapping.ContentDefinitionID = "DS5_CustomLiner";
            mapping.ContentDefinitionType = "DS5_CustomLiner";
            mapping.ContentDefinitionAppVersion = "1.0";
            mapping.ContentDefinitionDeviceParameters.Add("KD");
            mapping.ContentDefinitionAppName = "CustomLiner";
            legacyJobMappingManager.Mappings.Add(mapping);

            // For TT, CustomLiner has two mappings, TTByCast and TTByMeasurement, each with its
            // own spec editor.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("CustomLinerTTByCastSpec", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("CustomLinerTTOrder", "1.0"));
            mapping.ContentDefinitionID = "DS5_CustomLiner";
            mapping.ContentDefinitionType = "DS5_CustomLiner";
            mapping.ContentDefinitionAppVersion = "1.0";
            mapping.ContentDefinitionDeviceParameters.Add("TTByCast");
            mapping.ContentDefinitionAppName = "CustomLiner";
            legacyJobMappingManager.Mappings.Add(mapping);

            // This entry shares the name 'CustomLinerTTOrder' 1.0 with the TTByCast entry, but
            // each mapping gets its own new LegacyEditorDefinition object.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("CustomLinerTTByMeasurementSpec", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("CustomLinerTTOrder", "1.0"));
            mapping.ContentDefinitionID = "DS5_CustomLiner";
            mapping.ContentDefinitionType = "DS5_CustomLiner";
            mapping.ContentDefinitionAppVersion = "1.0";
            mapping.ContentDefinitionDeviceParameters.Add("TTByMeasurement");
            mapping.ContentDefinitionAppName = "CustomLiner";
            legacyJobMappingManager.Mappings.Add(mapping);

            // AD variant of CustomLiner, the last inline mapping before the helpers.
            mapping = new ContentDefinitionToLegacyJobOwnersMapping();
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("CustomLinerADSpec", "1.0"));
            mapping.AddLegacyEditorDefinition(new LegacyEditorDefinition("CustomLinerADOrder", "1.0"));
            mapping.ContentDefinitionID = "DS5_CustomLiner";
            mapping.ContentDefinitionType = "DS5_CustomLiner";
            mapping.ContentDefinitionAppVersion = "1.0";
            mapping.ContentDefinitionDeviceParameters.Add("AD");
            mapping.ContentDefinitionAppName = "CustomLiner";
            legacyJobMappingManager.Mappings.Add(mapping);

            // The remaining applications are handled by helpers. Each is called with the same
            // manager, once per version string, after all the inline blocks have been added.
            AddPaulaMappings(legacyJobMappingManager, "1.0");
            AddPaulaMappings(legacyJobMappingManager, "1.2");
            // MovoPaula, like Paula, is called for versions 1.0 and 1.2.
            AddMovoPaulaMappings(legacyJobMappingManager, "1.0");
            AddMovoPaulaMappings(legacyJobMappingManager, "1.2");
            // TED is called for versions 1.0 and 1.2.
            AddTEDMappings(legacyJobMappingManager, "1.0");
            AddTEDMappings(legacyJobMappingManager, "1.2");
            // AddCSoftMappings takes a third bool argument: false for 2.0, 2.2 and 2.4, true for
            // 2.6 and 2.8.
            AddCSoftMappings(legacyJobMappingManager, "2.0", false);
            AddCSoftMappings(legacyJobMappingManager, "2.2", false);
            AddCSoftMappings(legacyJobMappingManager, "2.4", false);
            AddCSoftMappings(legacyJobMappingManager, "2.6", true);
            AddCSoftMappings(legacyJobMappingManager, "2.8", true);
            // AxonSoft is called for a single version, 1.0.
            AddAxonSoftMappings(legacyJobMappingManager, "1.0");
            // XSoft is called for versions 1.0 and 1.2.
            AddXSoftMappings(legacyJobMappingManager, "1.0");
            AddXSoftMappings(legacyJobMappingManager, "1.2");
            // ElbowSoft is called for 1.4 and 1.6, with no 1.0 call.
            AddElbowSoftMappings(legacyJobMappingManager, "1.4");
            AddElbowSoftMappings(legacyJobMappingManager, "1.6");
            // MyolinoSoft is called for a single version, 1.0.
            AddMyolinoSoftMappings(legacyJobMappingManager, "1.0");
            // GeniumCover is called last, with version 0.2 and true as its third argument.
            AddGeniumCoverMappings(legacyJobMappingManager, "0.2", true);
        }
    }
}
