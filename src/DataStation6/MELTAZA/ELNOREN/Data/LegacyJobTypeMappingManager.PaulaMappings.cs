/*
 * Registers, for the app "Paula", a fixed table of mappings. Each mapping ties the content
 * definition "DS5_Paula" to one set of legacy editor definitions and to a set of device-parameter
 * keywords. AddPaulaMappings builds each mapping in turn, fills every field, and appends it to the
 * Mappings list of the manager passed in, so that list grows in source order and nothing is
 * returned. The appVersion string controls three things: the version stamped on the editors and
 * the mapping, which mappings get B1Default when it is "1.2", and which extra older-shape mappings
 * are added when it is "1.0". Any other string gets only the unconditional mappings, and this code
 * sets no flag on them.
 */
namespace MELTAZA.ELNOREN.Data
{
    public partial class LegacyJobTypeMappingManager
    {
        /// <summary>
        /// Appends every Paula mapping for one appVersion to legacyJobMappingManager.Mappings. Each
        /// check uses == against "1.0" or "1.2", which in C# is an exact, ordinal, case-sensitive
        /// string match. So "1.20", "1.2 " or "1.0.0" match neither and get the plain unconditional
        /// set with no flags. A null appVersion also matches neither and is passed on as it is to
        /// every LegacyEditorDefinition and ContentDefinitionAppVersion. Nothing here checks
        /// Mappings for existing entries, so calling twice with the same version appends a second
        /// full copy of every mapping.
        /// </summary>
        private static void AddPaulaMappings(LegacyJobTypeMappingManager legacyJobMappingManager, string appVersion)
        {
            // Builds the current-format socket-only mapping. Its editors are TRSpecification,
            // TRSocketDesign, TRFoto, TR View Editor and TRSocketOnlyOrder, and its device
            // parameters are "SocketDesign" and "TR". It is added for every appVersion. With "1.2"
            // it ends with B1Default true and five editors stamped "1.2". With "1.0" it gets
            // AllowLoadingThisVersion false and is followed in Mappings by its spaced-name older
            // sibling. With "1.1" it gets neither flag and has no sibling.
            ContentDefinitionToLegacyJobOwnersMapping TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            // B1Default is raised only on an exact "1.2" match, and this method never clears it,
            // so other versions keep whatever value a new mapping starts with. The guard comes
            // before any editor is added, and most unconditional blocks below open the same way.
            // The training-only mappings and a handful of others have no such guard, so they never
            // receive the flag from this method.
            if (appVersion == "1.2")
            {
                TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.B1Default = true;
            }
            // Each editor definition is built from a literal name plus appVersion, so the same
            // name registered by calls for two versions gives two definitions that differ in
            // version. Current-format names are written without internal spaces, except "TR View
            // Editor". That name keeps its spaces and is spelled the same way in the older 1.0
            // shapes, so it is the one editor name shared by both formats.
            TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketOnlyOrder", appVersion));
            // ContentDefinitionID and ContentDefinitionType are both the literal "DS5_Paula" here
            // and in every other mapping this method builds. They therefore never tell one Paula
            // entry from another. The editor set, the device parameters, the app version and the
            // two flags are what set the entries apart.
            TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.ContentDefinitionID = "DS5_Paula";
            TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.ContentDefinitionType = "DS5_Paula";
            // ContentDefinitionAppVersion copies appVersion instead of a constant. Entries built
            // by a "1.0" call and by a "1.2" call with identical editor lists therefore still
            // differ on this field. It also means this field always equals the version stamped on
            // the editors of the same mapping, apart from the configuration editor that some
            // blocks build with an empty version.
            TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.ContentDefinitionAppVersion = appVersion;
            // Device parameters are keyword strings appended, in order, to a collection the new
            // mapping already exposes. This method only ever adds to that collection and never
            // removes anything. "SocketDesign" with "TR" and no third keyword marks the plain
            // socket combination, and the older 1.0 sibling below carries exactly the same pair.
            TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
            TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.ContentDefinitionDeviceParameters.Add("TR");
            TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.ContentDefinitionAppName = "Paula";
            // With "1.0" the current-format mapping is still registered, but
            // AllowLoadingThisVersion is set to false after every other field. For any other
            // version the flag stays at its initial value. Nearly every unconditional block
            // repeats this step. As a result, a 1.0 call puts both the current and the older shape
            // of a combination into Mappings, and loading is switched off on both.
            if (appVersion == "1.0")
            {
                TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder.AllowLoadingThisVersion = false;
            }
            // The mapping is appended only after every field is set, so each entry is complete
            // when it reaches Mappings. Appends follow source order. This entry therefore always
            // comes before its older-format sibling, and the whole Paula set comes after whatever
            // the manager's list already held when the method was called.
            legacyJobMappingManager.Mappings.Add(TRSocket_TRFoto_TRSpec_TRViewEditor_TRSocketOnlyOrder);

            // Older-format counterpart of the socket-only mapping, created only for "1.0". Its
            // editor names contain spaces ("TR Specification", "TR Foto Editor"), and its final
            // step is "MyoTR Order Form" instead of "TRSocketOnlyOrder". It has no socket design
            // editor. Its device parameters are still the same "SocketDesign" and "TR" pair as the
            // current mapping above, so only the editor set tells the two apart.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                // Even in the older-shape blocks the editors receive appVersion. Inside this
                // branch appVersion can only be "1.0", so every definition created here is stamped
                // "1.0". The only exception is the configuration editor in some later blocks,
                // which is built with an empty string instead.
                oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Specification", appVersion));
                oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Foto Editor", appVersion));
                oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTR Order Form", appVersion));
                oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm.ContentDefinitionID = "DS5_Paula";
                oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm.ContentDefinitionType = "DS5_Paula";
                oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm.ContentDefinitionAppVersion = appVersion;
                oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm.ContentDefinitionDeviceParameters.Add("SocketDesign");
                oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm.ContentDefinitionDeviceParameters.Add("TR");
                oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm.ContentDefinitionAppName = "Paula";
                // Inside a branch that runs only for "1.0", this assignment is effectively
                // unconditional, so the older shape is always registered as not loadable. Every
                // 1.0-only block below does the same, except the Myo socket block that follows the
                // second older shape. That block never assigns the flag.
                oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm.AllowLoadingThisVersion = false;
                // Appended straight after the current socket-only mapping. For a 1.0 call, the
                // current and older socket-only entries therefore sit next to each other in
                // Mappings, with loading switched off on both.
                legacyJobMappingManager.Mappings.Add(oldVersionTR_TRFoto_TRViewEditr_TRSpec_MyoTROrderForm);
            }

            // Current Myo component-selection mapping, added for every version. Go by the calls,
            // not the variable name. The editors are MyoTest Editor, TRSpecification,
            // TRComponentSelection, Medusa MyoTR Component Selection, MyoSimulation Editor and
            // TRMyoOrder. There are no photo, view or socket editors. Its device parameters are
            // "ComponentSelection", "TR" and "Myo".
            ContentDefinitionToLegacyJobOwnersMapping TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo = new ContentDefinitionToLegacyJobOwnersMapping();
            // Same 1.2 rule as the socket-only mapping. After a 1.2 call, both of these current TR
            // mappings carry B1Default, so several entries are flagged as default at once.
            // Anything that reads the flag has to tell them apart by their editor sets and device
            // parameters, because ID, type and app name are shared.
            if (appVersion == "1.2")
            {
                TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.B1Default = true;
            }
            // MyoTest Editor comes first here, as it does in every Myo and training mapping of the
            // method. The AddLegacyEditorDefinition calls run in the order written, so the editors
            // are added in that order.
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTR Component Selection", appVersion));
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRMyoOrder", appVersion));
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.ContentDefinitionID = "DS5_Paula";
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.ContentDefinitionType = "DS5_Paula";
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.ContentDefinitionAppVersion = appVersion;
            // Three keywords this time. "ComponentSelection" takes the place of "SocketDesign",
            // and "Myo" is added as the product keyword. These two changes are the whole
            // device-parameter difference between this mapping and the socket-only one.
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.ContentDefinitionDeviceParameters.Add("TR");
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.ContentDefinitionDeviceParameters.Add("Myo");
            TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.ContentDefinitionAppName = "Paula";
            // For "1.0", loading is switched off as with the socket-only mapping. With "1.2" this
            // branch is skipped, so that call leaves the mapping with B1Default true and
            // AllowLoadingThisVersion at its initial value.
            if (appVersion == "1.0")
            {
                TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo.AllowLoadingThisVersion = false;
            }
            // Second unconditional append. For a 1.0 call, the older Myo component-selection shape
            // is appended straight after it, keeping the pair together.
            legacyJobMappingManager.Mappings.Add(TRFoto_TRSpec_TRViewEditor_Medusa_MyoConfig_Medusa_TR_MyoCompSel_Myo);

            // Older-format Myo component-selection shape, 1.0 only. Compared with the current
            // mapping, it swaps TRComponentSelection for the Medusa Myo Prosthesis Configuration
            // editor, spells "TR Specification" with a space and ends with "MyoTR Order Form"
            // instead of TRMyoOrder. It keeps the same three device parameters as the current Myo
            // mapping above.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Specification", appVersion));
                // This definition is built with an empty string as its version instead of
                // appVersion, so it comes out the same whichever version the method receives.
                // Every use of "Medusa Myo Prosthesis Configuration" in this method is built this
                // way, while the other editors in the same block still get appVersion.
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTR Component Selection", appVersion));
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTR Order Form", appVersion));
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.ContentDefinitionID = "DS5_Paula";
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.ContentDefinitionType = "DS5_Paula";
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.ContentDefinitionAppVersion = appVersion;
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.ContentDefinitionDeviceParameters.Add("TR");
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.ContentDefinitionDeviceParameters.Add("Myo");
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.ContentDefinitionAppName = "Paula";
                // Switched off like every other older shape built inside a 1.0 branch. The entry
                // is still appended, so it stays in Mappings with loading off.
                oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm.AllowLoadingThisVersion = false;
                // Appended right after the current Myo component-selection entry, so the two Myo
                // component shapes are adjacent in the 1.0 list.
                legacyJobMappingManager.Mappings.Add(oldVersionTRFoto_TRViewEditor_TRSpec_Medusa_MyoConfig_Medusa_TRCompSel_MyoOrderForm);
            }

            // A 1.0-only mapping that uses the current joined names (TRSpecification, TRFoto)
            // together with MyoTest Editor, TR View Editor and MyoSimulation Editor, and ends with
            // TRSocketOnlyOrder. Its device parameters are "SocketDesign", "TR" and "Myo". It
            // differs from the unconditional Myo socket mapping right after it only in lacking
            // TRSocketDesign.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm = new ContentDefinitionToLegacyJobOwnersMapping();
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketOnlyOrder", appVersion));
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.ContentDefinitionID = "DS5_Paula";
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.ContentDefinitionType = "DS5_Paula";
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.ContentDefinitionAppVersion = appVersion;
                // Three keywords: the socket pair plus "Myo". This mapping and the next one share
                // these device parameters exactly, so their editor lists are the only difference
                // between them.
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.ContentDefinitionDeviceParameters.Add("SocketDesign");
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.ContentDefinitionDeviceParameters.Add("TR");
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.ContentDefinitionDeviceParameters.Add("Myo");
                oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm.ContentDefinitionAppName = "Paula";
                // No AllowLoadingThisVersion assignment comes before this append. Unlike every
                // other 1.0-only entry, this mapping therefore keeps the flag's initial value when
                // it enters Mappings.
                legacyJobMappingManager.Mappings.Add(oldVersionTR_TRFoto_TRViewEditor_MyoSim_SocketOnlyForm);
            }

            // Unconditional Myo socket mapping with seven editors, including TRSocketDesign. It
            // has neither a "1.2" nor a "1.0" guard, so every appVersion leaves B1Default and
            // AllowLoadingThisVersion at their initial values. After a 1.0 call, this mapping and
            // the 1.0-only block above are the only two Myo socket entries this method leaves with
            // loading in its initial state.
            ContentDefinitionToLegacyJobOwnersMapping MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.B1Default = true;
            }
            // The editor order here is MyoTest, TRSpecification, TRSocketDesign, TRFoto, TR View
            // Editor, MyoSimulation, TRSocketOnlyOrder. The 1.0-only block above lists the same
            // editors in the same relative order, without TRSocketDesign.
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketOnlyOrder", appVersion));
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.ContentDefinitionID = "DS5_Paula";
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.ContentDefinitionType = "DS5_Paula";
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.ContentDefinitionAppVersion = appVersion;
            // The same "SocketDesign", "TR", "Myo" triple as the 1.0-only block. Under 1.0 these
            // two entries cannot be told apart by device parameters; only the presence of
            // TRSocketDesign separates them.
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.ContentDefinitionDeviceParameters.Add("TR");
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.ContentDefinitionDeviceParameters.Add("Myo");
            MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder.ContentDefinitionAppName = "Paula";
            // Appended for every version with no flags set, so this entry looks the same in the
            // 1.0, 1.2 and any other list, apart from its version stamps.
            legacyJobMappingManager.Mappings.Add(MyoTest_TRSpec_TRSocketDesign_TRFoto_TRViewEditor_MyoSim_TRSocketOnlyOrder);

            // A 1.0-only mapping in current joined names that joins the Myo component path to the
            // socket path. It lists TRComponentSelection and Medusa MyoTR Component Selection,
            // ends with TRMyoOrder, and carries four device parameters: "SocketDesign",
            // "ComponentSelection", "TR" and "Myo". It has no TRSocketDesign editor; the
            // unconditional combined mapping further down adds that one.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTR Component Selection", appVersion));
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRMyoOrder", appVersion));
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.ContentDefinitionID = "DS5_Paula";
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.ContentDefinitionType = "DS5_Paula";
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.ContentDefinitionAppVersion = appVersion;
                // This is the first mapping with four keywords. Both "SocketDesign" and
                // "ComponentSelection" are present, and that is how the combined
                // socket-plus-components entries in the TR group are marked from here on.
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.ContentDefinitionDeviceParameters.Add("TR");
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.ContentDefinitionDeviceParameters.Add("Myo");
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.ContentDefinitionAppName = "Paula";
                // Set to false here even though the editor names are the current joined ones. In
                // this method, the format of the names does not decide loadability; the 1.0 branch
                // does.
                MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(MyoTest_TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoOrder);
            }

            // Older-format counterpart of the combined Myo mapping, 1.0 only. It uses spaced names
            // ("TR Specification", "TR Foto Editor"), the configuration editor instead of
            // TRComponentSelection, and "MyoTR Order Form" as the last step. Its four device
            // parameters are the same as those of the block just above.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Specification", appVersion));
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Foto Editor", appVersion));
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                // The configuration editor again gets the empty string as its version. The seven
                // other definitions in this block carry appVersion, which here is "1.0".
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTR Component Selection", appVersion));
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTR Order Form", appVersion));
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.ContentDefinitionID = "DS5_Paula";
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.ContentDefinitionType = "DS5_Paula";
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.ContentDefinitionAppVersion = appVersion;
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.ContentDefinitionDeviceParameters.Add("SocketDesign");
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.ContentDefinitionDeviceParameters.Add("TR");
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.ContentDefinitionDeviceParameters.Add("Myo");
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.ContentDefinitionAppName = "Paula";
                oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm.AllowLoadingThisVersion = false;
                // Appended after the 1.0-only combined entry, so both 1.0 combined shapes come
                // before the current combined mapping built next.
                legacyJobMappingManager.Mappings.Add(oldVersionMyoTest_TRSpec_TRFoto_TRViewEditor_Medusa_MyoConfig_Medusa_TRMyoCompSel_MyoSim_MyoTROrderForm);
            }

            // Current combined Myo mapping, registered for every version. It has nine editors:
            // test, specification, socket design, photo, view, two component-selection editors,
            // simulation and TRMyoOrder. The variable name leaves out MyoTest, but the first call
            // adds MyoTest Editor. Its device parameters are the same four as the 1.0 combined
            // blocks.
            ContentDefinitionToLegacyJobOwnersMapping TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            // Default under 1.2, like the plain socket and plain Myo component mappings. A 1.2
            // call therefore flags three overlapping TR mappings as default so far, and B1Default
            // on its own does not pick out one of them.
            if (appVersion == "1.2")
            {
                TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.B1Default = true;
            }
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTR Component Selection", appVersion));
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRMyoOrder", appVersion));
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.ContentDefinitionID = "DS5_Paula";
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.ContentDefinitionType = "DS5_Paula";
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.ContentDefinitionAppVersion = appVersion;
            // The four-keyword set repeats the 1.0 combined blocks exactly. The editor set, with
            // TRSocketDesign and TRFoto, is what separates this entry from its 1.0-only relatives.
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.ContentDefinitionDeviceParameters.Add("TR");
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.ContentDefinitionDeviceParameters.Add("Myo");
            TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.ContentDefinitionAppName = "Paula";
            // For 1.0, loading is switched off here too. After a 1.0 call, the only TR Myo entries
            // this method leaves with loading untouched are the two Myo socket mappings built
            // earlier.
            if (appVersion == "1.0")
            {
                TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TRFoto_TRSpec_TRViewEditor_TRSocketDesign_TRComponentSelection_Medusa_TR_MyoCompSel_MyoSimulation_TRMyoOrder);

            // Training-only mapping with six editors ending in TRMyoTraining. It has just two
            // device parameters, "TR" and "MyoTrainingOnly", with no "ComponentSelection" keyword
            // even though component-selection editors are listed. There is no "1.2" guard, so this
            // method never raises B1Default on it; under 1.0 loading is switched off as usual.
            ContentDefinitionToLegacyJobOwnersMapping MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining = new ContentDefinitionToLegacyJobOwnersMapping();
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTR Component Selection", appVersion));
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRMyoTraining", appVersion));
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.ContentDefinitionID = "DS5_Paula";
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.ContentDefinitionType = "DS5_Paula";
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.ContentDefinitionAppVersion = appVersion;
            // Only two keywords. "MyoTrainingOnly" takes the place of both "ComponentSelection"
            // and "Myo" from the order mappings, which keeps training entries distinct from order
            // entries by device parameters alone.
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.ContentDefinitionDeviceParameters.Add("TR");
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining.AllowLoadingThisVersion = false;
            }
            // Appended for every version. Each group below repeats this pattern of a training
            // mapping with no default flag.
            legacyJobMappingManager.Mappings.Add(MyoTest_TRSpec_TRComponentSel_Medusa_MyoTRCompSel_MyoSim_TRMyoTraining);

            // Older training shape, 1.0 only. Despite the variable name, it registers no
            // specification editor. Its editors are MyoTest Editor, the configuration editor
            // (empty version), Medusa MyoTR Component Selection, an editor literally named
            // "MyoTrainingOnly", and MyoSimulation Editor. Its device parameters match those of
            // the current training mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTR Component Selection", appVersion));
                // Here "MyoTrainingOnly" is used as an editor name. The same string is used as a
                // device parameter a few lines below, but the two uses go into separate
                // collections and do not affect each other.
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.ContentDefinitionID = "DS5_Paula";
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.ContentDefinitionType = "DS5_Paula";
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.ContentDefinitionAppVersion = appVersion;
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.ContentDefinitionDeviceParameters.Add("TR");
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.ContentDefinitionAppName = "Paula";
                // Loading off. The entry is appended right after the current training entry.
                oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(oldVersionMyoTest_TRSpec_Config_MyoTROrderForm_TRMyoCompSel_MyoTROrderForm);
            }

            // Current BPExo mapping for the TR group, all versions. Its editors are
            // TRSpecification, TRComponentSelection, Medusa BPTRExo Component Selection and
            // TRBPExoOrder, and its keywords are "ComponentSelection", "TR" and "BPExo". It has no
            // socket, photo or view editors, and therefore no "SocketDesign" keyword.
            ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo = new ContentDefinitionToLegacyJobOwnersMapping();
            // Default under 1.2. Every plain TR product mapping follows this rule except the
            // CosmeticExo one further down.
            if (appVersion == "1.2")
            {
                TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.B1Default = true;
            }
            TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTRExo Component Selection", appVersion));
            TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPExoOrder", appVersion));
            TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.ContentDefinitionID = "DS5_Paula";
            TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.ContentDefinitionType = "DS5_Paula";
            TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.ContentDefinitionAppVersion = appVersion;
            TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.ContentDefinitionDeviceParameters.Add("TR");
            // "BPExo" is the third keyword instead of "Myo". With the first two keywords the same,
            // the product keyword is what separates this family from the Myo component mapping.
            TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.ContentDefinitionDeviceParameters.Add("BPExo");
            TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TRSpec_TRComponentSelection_Medusa_BPTRCompSel_TRBPExo);

            // Older BPExo shape, 1.0 only, with three editors: the spaced "TR Specification", the
            // BPTRExo selection editor and "BPTRExo Order Form". Its device parameters match those
            // of the current BPExo mapping above.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Specification", appVersion));
                TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTRExo Component Selection", appVersion));
                TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("BPTRExo Order Form", appVersion));
                TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm.ContentDefinitionID = "DS5_Paula";
                TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm.ContentDefinitionType = "DS5_Paula";
                TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm.ContentDefinitionAppVersion = appVersion;
                TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm.ContentDefinitionDeviceParameters.Add("TR");
                TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm.ContentDefinitionDeviceParameters.Add("BPExo");
                TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm.ContentDefinitionAppName = "Paula";
                // Loading off. The three-editor older shape is appended directly after its current
                // counterpart.
                TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(TRSpec_Medusa_BPTRCompSel_BPTRExoOrderForm);
            }

            // 1.0-only BPExo mapping in current joined names. It includes photo and view editors
            // but no TRSocketDesign, and it still carries the "SocketDesign" keyword, giving four
            // parameters. The unconditional mapping after it has the same editor list plus
            // TRSocketDesign.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTRExo Component Selection", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPExoOrder", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionID = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionType = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionAppVersion = appVersion;
                // The socket keyword is added even though this block has no TRSocketDesign editor.
                // In this method, keywords and editors are set independently of each other, so
                // neither can be inferred from the other.
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionDeviceParameters.Add("TR");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionDeviceParameters.Add("BPExo");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionAppName = "Paula";
                // Loading off, as in every 1.0-only block except the Myo socket one.
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder);
            }

            // Current combined BPExo mapping, all versions. It has the six editors of the 1.0
            // block above plus TRSocketDesign in second place, and four keywords including
            // "SocketDesign" and "BPExo". It is the default under 1.2 and not loadable under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.B1Default = true;
            }
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTRExo Component Selection", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPExoOrder", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionID = "DS5_Paula";
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionType = "DS5_Paula";
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionAppVersion = appVersion;
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionDeviceParameters.Add("TR");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionDeviceParameters.Add("BPExo");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder.AllowLoadingThisVersion = false;
            }
            // Appended before the variant that adds a socket-only order step, so the single-order
            // shape comes first in Mappings.
            legacyJobMappingManager.Mappings.Add(TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExoOrder);

            // Combined BPExo mapping that ends with TRSocketOnlyOrder after TRBPExoOrder, giving
            // eight editors. It has no "1.2" guard, so unlike the mapping just above it never gets
            // B1Default here, while "1.0" still switches loading off. Its four device parameters
            // are the same as those above, so in content the only difference is the extra order
            // editor.
            ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTRExo Component Selection", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPExoOrder", appVersion));
            // The second order editor is added last, so both order steps belong to this one
            // mapping.
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketOnlyOrder", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.ContentDefinitionID = "DS5_Paula";
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.ContentDefinitionType = "DS5_Paula";
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.ContentDefinitionAppVersion = appVersion;
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.ContentDefinitionDeviceParameters.Add("TR");
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.ContentDefinitionDeviceParameters.Add("BPExo");
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_TRBPExo_TRSocketOnlyOrder);

            // Older-format combined BPExo, 1.0 only. It has five editors: spaced specification and
            // photo names, TR View Editor, the BPTRExo selection editor and "BPTRExo Order Form".
            // It carries four device parameters, including "SocketDesign".
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Specification", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Foto Editor", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTRExo Component Selection", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("BPTRExo Order Form", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.ContentDefinitionID = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.ContentDefinitionType = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.ContentDefinitionAppVersion = appVersion;
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.ContentDefinitionDeviceParameters.Add("TR");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.ContentDefinitionDeviceParameters.Add("BPExo");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.ContentDefinitionAppName = "Paula";
                // Loading off. This is the last of the BPExo shapes for the TR group.
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRCompSel_BPTRExoOrder);
            }

            // Current BPEndo mapping for the TR group. It has four editors ending with
            // TRBPEndoOrder, and its keywords are "ComponentSelection", "TR" and "BPEndo". It
            // follows the BPExo pattern with Endo names, including the 1.2 default and the 1.0
            // loading switch.
            ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.B1Default = true;
            }
            TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTREndo Component Selection", appVersion));
            TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPEndoOrder", appVersion));
            TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionID = "DS5_Paula";
            TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionType = "DS5_Paula";
            TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionAppVersion = appVersion;
            TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("TR");
            // "BPEndo" is the product keyword and stands in the same place "BPExo" had in the
            // previous family.
            TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("BPEndo");
            TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TRSpec_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder);

            // Older BPEndo shape, 1.0 only. Despite the variable name, it adds just three editors:
            // "TR Specification", the BPTREndo selection editor and "BPTREndo Order Form". It has
            // the three plain keywords and no "SocketDesign".
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Specification", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTREndo Component Selection", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("BPTREndo Order Form", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionID = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionType = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionAppVersion = appVersion;
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("TR");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("BPEndo");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionAppName = "Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder);
            }

            // 1.0-only BPEndo mapping with current joined names, photo and view editors, and four
            // keywords. It has no TRSocketDesign; the unconditional mapping right after it adds
            // that editor.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTREndo Component Selection", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPEndoOrder", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionID = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionType = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionAppVersion = appVersion;
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("TR");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("BPEndo");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.ContentDefinitionAppName = "Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTREndoCompSel_TRBPEndoOrder);
            }

            // Current combined BPEndo mapping with TRSocketDesign, seven editors and four
            // keywords. Like its BPExo counterpart, it is the default under 1.2 and not loadable
            // under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.B1Default = true;
            }
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTREndo Component Selection", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRBPEndoOrder", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionID = "DS5_Paula";
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionType = "DS5_Paula";
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionAppVersion = appVersion;
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("TR");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionDeviceParameters.Add("BPEndo");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder);

            // Repeats the 1.2 assignment for the combined BPEndo mapping after that mapping has
            // been appended. The guard in its own block has already set the same value, and no
            // other field is changed here.
            if (appVersion == "1.2")
            {
                TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_BPTRECompSel_TRBPEndoOrder.B1Default = true;
            }

            // Current CosmeticExo mapping for the TR group, all versions. Its editors are
            // TRSpecification, TRComponentSelection, Medusa CosmeticTRExo Component Selection and
            // TRCosmeticExoOrder, and its keywords are "ComponentSelection", "TR" and
            // "CosmeticExo". Unlike the BPExo and BPEndo equivalents, its block has no 1.2 guard,
            // so a 1.2 call leaves B1Default at its initial value.
            ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTRExo Component Selection", appVersion));
            TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticExoOrder", appVersion));
            TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionID = "DS5_Paula";
            TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionType = "DS5_Paula";
            TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionAppVersion = appVersion;
            TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("TR");
            // "CosmeticExo" is the product keyword. It is used in the same place by the SD, TH,
            // ED, WD and PH groups further down.
            TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TRSpec_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder);

            // Older CosmeticExo shape, 1.0 only. It has the spaced specification name, the
            // CosmeticTRExo selection editor and "CosmeticTRExo Order Form", with the same three
            // keywords as the current mapping above.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Specification", appVersion));
                TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTRExo Component Selection", appVersion));
                TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("CosmeticTRExo Order Form", appVersion));
                TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm.ContentDefinitionID = "DS5_Paula";
                TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm.ContentDefinitionType = "DS5_Paula";
                TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm.ContentDefinitionAppVersion = appVersion;
                TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm.ContentDefinitionDeviceParameters.Add("TR");
                TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm.ContentDefinitionDeviceParameters.Add("CosmeticExo");
                TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm.ContentDefinitionAppName = "Paula";
                TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(TRSpec_Medusa_CosmeticTR_CompSel_CosmeicExoOrderForm);
            }

            // 1.0-only CosmeticExo mapping in joined names, with photo and view editors and four
            // keywords. Compared with the unconditional mapping that follows, it lacks only
            // TRSocketDesign.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTRExo Component Selection", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticExoOrder", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionID = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionType = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionAppVersion = appVersion;
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("TR");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionAppName = "Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder);
            }

            // Current combined CosmeticExo mapping with TRSocketDesign, seven editors and four
            // keywords. Unlike the plain CosmeticExo mapping, this one does get the 1.2 default
            // and the 1.0 loading switch.
            ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.B1Default = true;
            }
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTRExo Component Selection", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticExoOrder", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionID = "DS5_Paula";
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionType = "DS5_Paula";
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionAppVersion = appVersion;
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("TR");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExoOrder);

            // Combined CosmeticExo mapping that adds TRSocketOnlyOrder as an eighth editor, in the
            // same shape as the BPExo mapping with two order steps. It has the same four keywords
            // as the block above. It has no 1.2 guard, so it never receives B1Default, while 1.0
            // still switches loading off.
            ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTRExo Component Selection", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticExoOrder", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketOnlyOrder", appVersion));
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.ContentDefinitionID = "DS5_Paula";
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.ContentDefinitionType = "DS5_Paula";
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.ContentDefinitionAppVersion = appVersion;
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.ContentDefinitionDeviceParameters.Add("TR");
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TRSpec_TRSocket_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTR_CompSel_TRCosmeticExo_TRSocketOrder);

            // Older combined CosmeticExo, 1.0 only, with five spaced-name editors ending in
            // "CosmeticTRExo Order Form". The variable name mentions a component selection editor,
            // but the only selection editor added is the CosmeticTRExo one. Its device parameters
            // include "SocketDesign".
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Specification", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Foto Editor", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTRExo Component Selection", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("CosmeticTRExo Order Form", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.ContentDefinitionID = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.ContentDefinitionType = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.ContentDefinitionAppVersion = appVersion;
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.ContentDefinitionDeviceParameters.Add("SocketDesign");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.ContentDefinitionDeviceParameters.Add("TR");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.ContentDefinitionDeviceParameters.Add("CosmeticExo");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.ContentDefinitionAppName = "Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_Cosmetic_Comp_Sel_CosOrderForm);
            }

            // Current CosmeticEndo mapping for the TR group, with four editors ending in
            // TRCosmeticEndoOrder and keywords "ComponentSelection", "TR" and "CosmeticEndo".
            // Unlike the plain CosmeticExo mapping, it has a 1.2 guard, so it becomes a default
            // under 1.2.
            ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.B1Default = true;
            }
            TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTREndo Component Selection", appVersion));
            TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticEndoOrder", appVersion));
            TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.ContentDefinitionID = "DS5_Paula";
            TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.ContentDefinitionType = "DS5_Paula";
            TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.ContentDefinitionAppVersion = appVersion;
            TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.ContentDefinitionDeviceParameters.Add("TR");
            TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
            TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TRSpec_TRComponentSel_Medusa_CosmeticTREndo_CompSel_TRCosmeticEndoOrder);

            // Older CosmeticEndo shape, 1.0 only, with three editors ending in "CosmeticTREndo
            // Order Form". Its keywords match those of the current CosmeticEndo mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR Specification", appVersion));
                TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTREndo Component Selection", appVersion));
                TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("CosmeticTREndo Order Form", appVersion));
                TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionID = "DS5_Paula";
                TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionType = "DS5_Paula";
                TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionAppVersion = appVersion;
                TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionDeviceParameters.Add("TR");
                TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
                TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionAppName = "Paula";
                TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(TRSpec_Medusa_CosmeticTREndo_CompSel_CEOrderForm);
            }

            // 1.0-only CosmeticEndo mapping in joined names, with photo and view editors and four
            // keywords. The variable name ends in CEOrderForm, but its last editor is
            // TRCosmeticEndoOrder, the same current-name order step used by the mapping after it.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTREndo Component Selection", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticEndoOrder", appVersion));
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionID = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionType = "DS5_Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionAppVersion = appVersion;
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionDeviceParameters.Add("SocketDesign");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionDeviceParameters.Add("TR");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.ContentDefinitionAppName = "Paula";
                TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(TRSpec_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CEOrderForm);
            }

            // Current combined CosmeticEndo mapping with TRSocketDesign. The variable name ends in
            // CServiceOrder, but the editor actually added last is TRCosmeticEndoOrder, and the
            // calls define the entry. It is the default under 1.2 and not loadable under 1.0. This
            // is the last TR-group mapping; the SD group starts next.
            ContentDefinitionToLegacyJobOwnersMapping TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.B1Default = true;
            }
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSpecification", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRSocketDesign", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRFoto", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TR View Editor", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRComponentSelection", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTREndo Component Selection", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TRCosmeticEndoOrder", appVersion));
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.ContentDefinitionID = "DS5_Paula";
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.ContentDefinitionType = "DS5_Paula";
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.ContentDefinitionAppVersion = appVersion;
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.ContentDefinitionDeviceParameters.Add("SocketDesign");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.ContentDefinitionDeviceParameters.Add("TR");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
            TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TRSpec_TRSocketDesign_TRFoto_TRViewEditor_TRComponentSel_Medusa_CosmeticTREndo_CompSel_CServiceOrder);

            // First SD mapping, added for every version. Its editors are MyoTest Editor,
            // SDMyoSpecification, SDComponentSelection, SDMyoComponents, MyoSimulation Editor and
            // SDMyoOrder, and its keywords are "ComponentSelection", "SD" and "Myo". The SD group
            // has no socket, photo or view editors, and its components editor is SD-prefixed
            // instead of Medusa-prefixed.
            ContentDefinitionToLegacyJobOwnersMapping MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.B1Default = true;
            }
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDMyoSpecification", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDComponentSelection", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDMyoComponents", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDMyoOrder", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.ContentDefinitionID = "DS5_Paula";
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.ContentDefinitionType = "DS5_Paula";
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.ContentDefinitionAppVersion = appVersion;
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            // The second keyword changes from "TR" to "SD". Throughout the method, this keyword
            // names the group and the third keyword names the product family.
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.ContentDefinitionDeviceParameters.Add("SD");
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.ContentDefinitionDeviceParameters.Add("Myo");
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoOrder);

            // Older SD Myo shape, 1.0 only. Its editors are "SD Myo Specification" with spaces,
            // the configuration editor with an empty version, "Medusa MyoSD Component Selection",
            // MyoSimulation Editor and "MyoSD Order Form". Its keywords are the same three as the
            // current SD Myo mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SD Myo Specification", appVersion));
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoSD Component Selection", appVersion));
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSD Order Form", appVersion));
                
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.ContentDefinitionID = "DS5_Paula";
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.ContentDefinitionType = "DS5_Paula";
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.ContentDefinitionAppVersion = appVersion;
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.ContentDefinitionDeviceParameters.Add("SD");
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.ContentDefinitionDeviceParameters.Add("Myo");
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.ContentDefinitionAppName = "Paula";
                // Loading off. The SD older shape is appended right after its current counterpart,
                // as in the TR group.
                MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(MyoTest_SDMyo_Medusa_MyoProthConfiguration_MedusaSDCompSel_MyoSim_MyoSDOrder);
            }

            // SD training mapping: the current SD Myo editors with SDMyoTraining as the last step,
            // and only "SD" and "MyoTrainingOnly" as keywords. Like every training mapping it has
            // no 1.2 guard, so it never gets B1Default, while 1.0 switches loading off.
            ContentDefinitionToLegacyJobOwnersMapping MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining = new ContentDefinitionToLegacyJobOwnersMapping();
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDMyoSpecification", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDComponentSelection", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDMyoComponents", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDMyoTraining", appVersion));
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.ContentDefinitionID = "DS5_Paula";
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.ContentDefinitionType = "DS5_Paula";
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.ContentDefinitionAppVersion = appVersion;
            // As in the TR training mapping, the group keyword is paired only with
            // "MyoTrainingOnly". There is no "ComponentSelection" keyword, even though
            // SDComponentSelection is in the editor list.
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.ContentDefinitionDeviceParameters.Add("SD");
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(MyoTest_SDSpec_SDCompSel_Medusa_SDCompSel_MyoSim_SDMyoTraining);

            // Older SD training shape, 1.0 only, with no specification editor. Its editors are
            // MyoTest, the configuration editor (empty version), the MyoSD selection editor, an
            // editor named "MyoTrainingOnly" and MyoSimulation. Its keywords match those of the
            // current SD training mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining = new ContentDefinitionToLegacyJobOwnersMapping();
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoSD Component Selection", appVersion));
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionID = "DS5_Paula";
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionType = "DS5_Paula";
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionAppVersion = appVersion;
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionDeviceParameters.Add("SD");
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionAppName = "Paula";
                MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(MyoTest_SDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaSDMyoCompSel_MyoSim_MyoTraining);
            }

            // SD BPExo mapping, all versions. Its editors are SDBPExoSpecification,
            // SDComponentSelection, SDBPExoComponents and SDBPExoOrder, and its keywords are
            // "ComponentSelection", "SD" and "BPExo". It is the default under 1.2 and has loading
            // off under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.B1Default = true;
            }
            SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDBPExoSpecification", appVersion));
            SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDComponentSelection", appVersion));
            SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDBPExoComponents", appVersion));
            SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDBPExoOrder", appVersion));
            SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.ContentDefinitionID = "DS5_Paula";
            SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.ContentDefinitionType = "DS5_Paula";
            SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.ContentDefinitionAppVersion = appVersion;
            SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("SD");
            SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("BPExo");
            SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(SDBPExoSpec_SDCompSel_SDBPExoComp_BPExoOrder);

            // Older SD BPExo shape, 1.0 only: "SD BP Exo Specification", "Medusa BPSDExo Component
            // Selection" and "BPSDExo Order Form". In the older names the group code comes after
            // the product code (BPSDExo), while the current names start with the group code
            // (SDBPExo).
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping SDBPSpec_BPExoCompSel_BPExoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                SDBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("SD BP Exo Specification", appVersion));
                SDBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPSDExo Component Selection", appVersion));
                SDBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("BPSDExo Order Form", appVersion));
                SDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionID = "DS5_Paula";
                SDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionType = "DS5_Paula";
                SDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionAppVersion = appVersion;
                SDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                SDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("SD");
                SDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("BPExo");
                SDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionAppName = "Paula";
                SDBPSpec_BPExoCompSel_BPExoOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(SDBPSpec_BPExoCompSel_BPExoOrderForm);
            }

            // SD CosmeticExo mapping, all versions, with four SD-prefixed editors ending in
            // SDCosmeticExoOrder. Unlike the plain TR CosmeticExo mapping, this one has a 1.2
            // guard, so it becomes a default under 1.2. Loading is off under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.B1Default = true;
            }
            SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticExoSpecification", appVersion));
            SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDComponentSelection", appVersion));
            SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticExoComponents", appVersion));
            SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticExoOrder", appVersion));
            SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.ContentDefinitionID = "DS5_Paula";
            SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.ContentDefinitionType = "DS5_Paula";
            SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.ContentDefinitionAppVersion = appVersion;
            SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("SD");
            // The product keyword "CosmeticExo" is the same string the TR group used. Only the
            // group keyword "SD" separates these entries from the TR CosmeticExo ones by device
            // parameters.
            SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrder);

            // Older SD CosmeticExo, 1.0 only, with three spaced-name editors: "SD Cosmetic Exo
            // Specification", "Medusa CosmeticSDExo Component Selection" and "CosmeticSDExo Order
            // Form". Its keywords match those of the current SD CosmeticExo mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("SD Cosmetic Exo Specification", appVersion));
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticSDExo Component Selection", appVersion));
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("CosmeticSDExo Order Form", appVersion));
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm.ContentDefinitionID = "DS5_Paula";
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm.ContentDefinitionType = "DS5_Paula";
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm.ContentDefinitionAppVersion = appVersion;
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm.ContentDefinitionDeviceParameters.Add("SD");
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm.ContentDefinitionDeviceParameters.Add("CosmeticExo");
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm.ContentDefinitionAppName = "Paula";
                SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(SDCosmeticExoSpec_SDCompSel_SDCosmeticExoComponents_SDCosmeticExoOrderForm);
            }

            // SD CosmeticEndo mapping, all versions, with SDCosmeticEndoSpecification,
            // SDComponentSelection, SDCosmeticEndoComponents and SDCosmeticEndoOrder. Its keywords
            // are "ComponentSelection", "SD" and "CosmeticEndo". It is the default under 1.2 and
            // has loading off under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.B1Default = true;
            }
            SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticEndoSpecification", appVersion));
            SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDComponentSelection", appVersion));
            SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticEndoComponents", appVersion));
            SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("SDCosmeticEndoOrder", appVersion));
            SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.ContentDefinitionID = "DS5_Paula";
            SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.ContentDefinitionType = "DS5_Paula";
            SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.ContentDefinitionAppVersion = appVersion;
            SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.ContentDefinitionDeviceParameters.Add("SD");
            SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
            SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrder);

            // Older SD CosmeticEndo, 1.0 only, with three spaced-name editors ending in
            // "CosmeticSDEndo Order Form". This is the last SD entry; the TH group follows.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("SD Cosmetic Endo Specification", appVersion));
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticSDEndo Component Selection", appVersion));
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("CosmeticSDEndo Order Form", appVersion));
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm.ContentDefinitionID = "DS5_Paula";
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm.ContentDefinitionType = "DS5_Paula";
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm.ContentDefinitionAppVersion = appVersion;
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm.ContentDefinitionDeviceParameters.Add("SD");
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm.ContentDefinitionAppName = "Paula";
                SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(SDCosmeticEndoSpec_SDCompSel_SDCosmeticEndoComponents_SDCosmeticEndoOrderForm);
            }

            // First TH mapping. The variable name starts with THMyoSpec, but MyoTest Editor is
            // added first, followed by THMyoSpecification, THComponentSelection, THMyoComponents,
            // MyoSimulation Editor and THMyoOrder. Its keywords are "ComponentSelection", "TH" and
            // "Myo". It is the default under 1.2 and not loadable under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.B1Default = true;
            }
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THMyoSpecification", appVersion));
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THComponentSelection", appVersion));
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THMyoComponents", appVersion));
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THMyoOrder", appVersion));
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionID = "DS5_Paula";
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionType = "DS5_Paula";
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionAppVersion = appVersion;
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            // "TH" is this group's keyword, set in the same middle position as "TR" and "SD"
            // before it.
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionDeviceParameters.Add("TH");
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionDeviceParameters.Add("Myo");
            THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoOrder);

            // Older TH Myo shape, 1.0 only. Its editors are "TH Myo Specification", the
            // configuration editor with an empty version, "Medusa MyoTH Component Selection",
            // MyoSimulation Editor and "MyoTH Order Form". It shares the three keywords of the
            // current TH Myo mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TH Myo Specification", appVersion));
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTH Component Selection", appVersion));
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTH Order Form", appVersion));
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.ContentDefinitionID = "DS5_Paula";
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.ContentDefinitionType = "DS5_Paula";
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.ContentDefinitionAppVersion = appVersion;
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.ContentDefinitionDeviceParameters.Add("TH");
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.ContentDefinitionDeviceParameters.Add("Myo");
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.ContentDefinitionAppName = "Paula";
                MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(MyoTest_THMyo_Medusa_MyoProthConfiguration_MedusaTHCompSel_MyoSim_MyoTHOrder);
            }

            // TH training mapping: six editors ending in THMyoTraining, with keywords "TH" and
            // "MyoTrainingOnly". It has no 1.2 guard, so no default flag; under 1.0 loading is
            // switched off.
            ContentDefinitionToLegacyJobOwnersMapping MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining = new ContentDefinitionToLegacyJobOwnersMapping();
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("THMyoSpecification", appVersion));
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("THComponentSelection", appVersion));
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("THMyoComponents", appVersion));
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("THMyoTraining", appVersion));
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionID = "DS5_Paula";
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionType = "DS5_Paula";
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionAppVersion = appVersion;
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionDeviceParameters.Add("TH");
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(MyoTest_THMyoSpec_THCompSel_THMyoComponents_MyoSim_THMyoTraining);

            // Older TH training shape, 1.0 only. It has no specification editor, uses the
            // configuration editor with an empty version, and includes the "MyoTrainingOnly"
            // editor name. Its keywords match those of the current TH training mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining = new ContentDefinitionToLegacyJobOwnersMapping();
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTH Component Selection", appVersion));
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.ContentDefinitionID = "DS5_Paula";
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.ContentDefinitionType = "DS5_Paula";
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.ContentDefinitionAppVersion = appVersion;
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.ContentDefinitionDeviceParameters.Add("TH");
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.ContentDefinitionAppName = "Paula";
                MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(MyoTest_THMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTHMyoCompSel_MyoSim_MyoTraining);
            }

            // TH BPExo mapping, all versions. It has four TH-prefixed editors ending in
            // THBPExoOrder, and the keywords "ComponentSelection", "TH" and "BPExo". It is the
            // default under 1.2 and not loadable under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.B1Default = true;
            }
            THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THBPExoSpecification", appVersion));
            THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THComponentSelection", appVersion));
            THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THBPExoComponents", appVersion));
            THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THBPExoOrder", appVersion));
            THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.ContentDefinitionID = "DS5_Paula";
            THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.ContentDefinitionType = "DS5_Paula";
            THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.ContentDefinitionAppVersion = appVersion;
            THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.ContentDefinitionDeviceParameters.Add("TH");
            THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.ContentDefinitionDeviceParameters.Add("BPExo");
            THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(THBPExoSpec_THCompSel_THBPExoComp_THBPExoOrder);

            // Older TH BPExo, 1.0 only: "TH BP Exo Specification", "Medusa BPTHExo Component
            // Selection" and "BPTHExo Order Form". As in the other groups, the older names put the
            // product code before the group code.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping THBPSpec_BPExoCompSel_BPExoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                THBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TH BP Exo Specification", appVersion));
                THBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTHExo Component Selection", appVersion));
                THBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("BPTHExo Order Form", appVersion));
                THBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionID = "DS5_Paula";
                THBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionType = "DS5_Paula";
                THBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionAppVersion = appVersion;
                THBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                THBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("TH");
                THBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("BPExo");
                THBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionAppName = "Paula";
                THBPSpec_BPExoCompSel_BPExoOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(THBPSpec_BPExoCompSel_BPExoOrderForm);
            }

            // TH CosmeticExo mapping, all versions, with THCosmeticExoSpecification,
            // THComponentSelection, THCosmeticExoComponents and THCosmeticExoOrder. It is the
            // default under 1.2 and has loading off under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.B1Default = true;
            }
            THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticExoSpecification", appVersion));
            THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THComponentSelection", appVersion));
            THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticExoComponents", appVersion));
            THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticExoOrder", appVersion));
            THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.ContentDefinitionID = "DS5_Paula";
            THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.ContentDefinitionType = "DS5_Paula";
            THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.ContentDefinitionAppVersion = appVersion;
            THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("TH");
            THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrder);

            // Older TH CosmeticExo, 1.0 only, with three spaced-name editors ending in
            // "CosmeticTHExo Order Form". Its keywords are the same three as the current TH
            // CosmeticExo mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TH Cosmetic Exo Specification", appVersion));
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTHExo Component Selection", appVersion));
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("CosmeticTHExo Order Form", appVersion));
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm.ContentDefinitionID = "DS5_Paula";
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm.ContentDefinitionType = "DS5_Paula";
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm.ContentDefinitionAppVersion = appVersion;
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm.ContentDefinitionDeviceParameters.Add("TH");
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm.ContentDefinitionDeviceParameters.Add("CosmeticExo");
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm.ContentDefinitionAppName = "Paula";
                THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(THCosmeticExoSpec_THCompSel_THCosmeticExoComp_THCosmeticExoOrderForm);
            }

            // TH CosmeticEndo mapping, all versions, with four TH-prefixed editors ending in
            // THCosmeticEndoOrder and keywords "ComponentSelection", "TH" and "CosmeticEndo". It
            // is the default under 1.2 and has loading off under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.B1Default = true;
            }
            THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticEndoSpecification", appVersion));
            THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THComponentSelection", appVersion));
            THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticEndoComponents", appVersion));
            THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("THCosmeticEndoOrder", appVersion));
            THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.ContentDefinitionID = "DS5_Paula";
            THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.ContentDefinitionType = "DS5_Paula";
            THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.ContentDefinitionAppVersion = appVersion;
            THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.ContentDefinitionDeviceParameters.Add("TH");
            THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
            THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrder);

            // Older TH CosmeticEndo, 1.0 only, with three spaced-name editors ending in
            // "CosmeticTHEndo Order Form". This is the last TH entry; the ED group follows.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TH Cosmetic Endo Specification", appVersion));
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTHEndo Component Selection", appVersion));
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("CosmeticTHEndo Order Form", appVersion));
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm.ContentDefinitionID = "DS5_Paula";
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm.ContentDefinitionType = "DS5_Paula";
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm.ContentDefinitionAppVersion = appVersion;
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm.ContentDefinitionDeviceParameters.Add("TH");
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm.ContentDefinitionDeviceParameters.Add("CosmeticEndo");
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm.ContentDefinitionAppName = "Paula";
                THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(THCosmeticEndoSpec_THCompSel_THCosmeticEndoComp_THCosmeticEndoOrderForm);
            }

            // First ED mapping. The variable name starts with EDMyoSpec, but the first editor
            // added is MyoTest Editor, followed by EDMyoSpecification, EDComponentSelection,
            // EDMyoComponents, MyoSimulation Editor and EDMyoOrder. Its keywords are
            // "ComponentSelection", "ED" and "Myo". It is the default under 1.2 and not loadable
            // under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.B1Default = true;
            }
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDMyoSpecification", appVersion));
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDComponentSelection", appVersion));
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDMyoComponents", appVersion));
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDMyoOrder", appVersion));
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.ContentDefinitionID = "DS5_Paula";
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.ContentDefinitionType = "DS5_Paula";
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.ContentDefinitionAppVersion = appVersion;
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            // "ED" is this group's keyword. Entries of this group share their first and third
            // keywords with the TH, SD and TR Myo entries and differ only here.
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.ContentDefinitionDeviceParameters.Add("ED");
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.ContentDefinitionDeviceParameters.Add("Myo");
            EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoOrder);

            // Older ED Myo shape, 1.0 only. Its editors are "ED Myo Specification", the
            // configuration editor with an empty version, "Medusa MyoED Component Selection",
            // MyoSimulation Editor and "MyoED Order Form". Its keywords match those of the current
            // ED Myo mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("ED Myo Specification", appVersion));
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoED Component Selection", appVersion));
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoED Order Form", appVersion));
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.ContentDefinitionID = "DS5_Paula";
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.ContentDefinitionType = "DS5_Paula";
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.ContentDefinitionAppVersion = appVersion;
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.ContentDefinitionDeviceParameters.Add("ED");
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.ContentDefinitionDeviceParameters.Add("Myo");
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.ContentDefinitionAppName = "Paula";
                MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(MyoTest_EDMyo_Medusa_MyoProthConfiguration_MedusaEDCompSel_MyoSim_MyoEDOrder);
            }

            // ED training mapping with six editors ending in EDMyoTraining, and keywords "ED" and
            // "MyoTrainingOnly". It has no 1.2 guard, so no default flag from this method; under
            // 1.0 loading is switched off.
            ContentDefinitionToLegacyJobOwnersMapping MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining = new ContentDefinitionToLegacyJobOwnersMapping();
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDMyoSpecification", appVersion));
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDComponentSelection", appVersion));
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDMyoComponents", appVersion));
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDMyoTraining", appVersion));
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.ContentDefinitionID = "DS5_Paula";
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.ContentDefinitionType = "DS5_Paula";
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.ContentDefinitionAppVersion = appVersion;
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.ContentDefinitionDeviceParameters.Add("ED");
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(MyoTest_EDMyoSpec_EDCompSel_EDMyoComponents_MyoSim_EDMyoTraining);

            // Older ED training shape, 1.0 only. It has no specification editor, a configuration
            // editor with an empty version, and the "MyoTrainingOnly" editor name. Its two
            // keywords are the same as those of the current ED training mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining = new ContentDefinitionToLegacyJobOwnersMapping();
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoED Component Selection", appVersion));
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionID = "DS5_Paula";
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionType = "DS5_Paula";
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionAppVersion = appVersion;
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionDeviceParameters.Add("ED");
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionAppName = "Paula";
                MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(MyoTest_EDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaEDMyoCompSel_MyoSim_MyoTraining);
            }

            // ED BPExo mapping, all versions, with EDBPExoSpecification, EDComponentSelection,
            // EDBPExoComponents and EDBPExoOrder, and keywords "ComponentSelection", "ED" and
            // "BPExo". It is the default under 1.2 and has loading off under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.B1Default = true;
            }
            EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDBPExoSpecification", appVersion));
            EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDComponentSelection", appVersion));
            EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDBPExoComponents", appVersion));
            EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDBPExoOrder", appVersion));
            EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.ContentDefinitionID = "DS5_Paula";
            EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.ContentDefinitionType = "DS5_Paula";
            EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.ContentDefinitionAppVersion = appVersion;
            EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("ED");
            EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("BPExo");
            EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(EDBPExoSpec_EDCompSel_EDBPExoComp_BPExoOrder);

            // Older ED BPExo, 1.0 only: "ED BP Exo Specification", "Medusa BPEDExo Component
            // Selection" and "BPEDExo Order Form", with the same three keywords as the current ED
            // BPExo mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping EDBPSpec_BPExoCompSel_BPExoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                EDBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("ED BP Exo Specification", appVersion));
                EDBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPEDExo Component Selection", appVersion));
                EDBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("BPEDExo Order Form", appVersion));
                EDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionID = "DS5_Paula";
                EDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionType = "DS5_Paula";
                EDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionAppVersion = appVersion;
                EDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                EDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("ED");
                EDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("BPExo");
                EDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionAppName = "Paula";
                EDBPSpec_BPExoCompSel_BPExoOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(EDBPSpec_BPExoCompSel_BPExoOrderForm);
            }

            // ED CosmeticExo mapping, all versions. The variable name ends in CosmeticOrder, but
            // the last editor added is EDCosmeticExoOrder, after EDCosmeticExoSpecification,
            // EDComponentSelection and EDCosmeticExoComponents. It is the default under 1.2 and
            // has loading off under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.B1Default = true;
            }
            EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDCosmeticExoSpecification", appVersion));
            EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDComponentSelection", appVersion));
            EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDCosmeticExoComponents", appVersion));
            EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("EDCosmeticExoOrder", appVersion));
            EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.ContentDefinitionID = "DS5_Paula";
            EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.ContentDefinitionType = "DS5_Paula";
            EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.ContentDefinitionAppVersion = appVersion;
            EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.ContentDefinitionDeviceParameters.Add("ED");
            EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(EDCosmeticExoSpec_EDCompSel_EDCosmeticComp_CosmeticOrder);

            // Older ED CosmeticExo, 1.0 only, with three spaced-name editors ending in
            // "CosmeticEDExo Order Form". This is the last ED entry; the WD group follows.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("ED Cosmetic Exo Specification", appVersion));
                EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticEDExo Component Selection", appVersion));
                EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("CosmeticEDExo Order Form", appVersion));
                EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder.ContentDefinitionID = "DS5_Paula";
                EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder.ContentDefinitionType = "DS5_Paula";
                EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder.ContentDefinitionAppVersion = appVersion;
                EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder.ContentDefinitionDeviceParameters.Add("ED");
                EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
                EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder.ContentDefinitionAppName = "Paula";
                EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(EDCosmeticSpec_EDCompSel_EDCosComp_CosmeticEDExoOrder);
            }

            // First WD mapping. MyoTest Editor is added first, then WDMyoSpecification,
            // WDComponentSelection, WDMyoComponents, MyoSimulation Editor and WDMyoOrder. Its
            // keywords are "ComponentSelection", "WD" and "Myo". It is the default under 1.2 and
            // not loadable under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.B1Default = true;
            }
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDMyoSpecification", appVersion));
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDComponentSelection", appVersion));
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDMyoComponents", appVersion));
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDMyoOrder", appVersion));
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.ContentDefinitionID = "DS5_Paula";
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.ContentDefinitionType = "DS5_Paula";
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.ContentDefinitionAppVersion = appVersion;
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            // "WD" is this group's keyword. It is the only thing that separates these entries'
            // device parameters from the Myo entries of the other groups.
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.ContentDefinitionDeviceParameters.Add("WD");
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.ContentDefinitionDeviceParameters.Add("Myo");
            WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoOrder);

            // Older WD Myo shape, 1.0 only. Its editors are "WD Myo Specification", the
            // configuration editor with an empty version, "Medusa MyoWD Component Selection",
            // MyoSimulation Editor and "MyoWD Order Form". Its keywords match those of the current
            // WD Myo mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WD Myo Specification", appVersion));
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoWD Component Selection", appVersion));
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoWD Order Form", appVersion));
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.ContentDefinitionID = "DS5_Paula";
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.ContentDefinitionType = "DS5_Paula";
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.ContentDefinitionAppVersion = appVersion;
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.ContentDefinitionDeviceParameters.Add("WD");
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.ContentDefinitionDeviceParameters.Add("Myo");
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.ContentDefinitionAppName = "Paula";
                MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(MyoTest_WDMyo_Medusa_MyoProthConfiguration_MedusaWDCompSel_MyoSim_MyoWDOrder);
            }

            // WD training mapping with six editors ending in WDMyoTraining, and keywords "WD" and
            // "MyoTrainingOnly". It has no 1.2 guard, so it never receives the default flag; under
            // 1.0 loading is switched off.
            ContentDefinitionToLegacyJobOwnersMapping MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining = new ContentDefinitionToLegacyJobOwnersMapping();
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDMyoSpecification", appVersion));
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDComponentSelection", appVersion));
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDMyoComponents", appVersion));
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDMyoTraining", appVersion));
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.ContentDefinitionID = "DS5_Paula";
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.ContentDefinitionType = "DS5_Paula";
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.ContentDefinitionAppVersion = appVersion;
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.ContentDefinitionDeviceParameters.Add("WD");
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(MyoTest_WDMyoSpec_WDCompSel_WDMyoComponents_MyoSim_WDMyoTraining);

            // Older WD training shape, 1.0 only. It has no specification editor, a configuration
            // editor with an empty version, and the "MyoTrainingOnly" editor name. Its keywords
            // match those of the current WD training mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining = new ContentDefinitionToLegacyJobOwnersMapping();
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoWD Component Selection", appVersion));
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionID = "DS5_Paula";
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionType = "DS5_Paula";
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionAppVersion = appVersion;
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionDeviceParameters.Add("WD");
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.ContentDefinitionAppName = "Paula";
                MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(MyoTest_WDMyoTrainingOnly_Medusa_MyoConfiguration_MedusaWDMyoCompSel_MyoSim_MyoTraining);
            }

            // WD BPExo mapping, all versions, with four WD-prefixed editors ending in WDBPExoOrder
            // and keywords "ComponentSelection", "WD" and "BPExo". It is the default under 1.2 and
            // has loading off under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.B1Default = true;
            }
            WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDBPExoSpecification", appVersion));
            WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDComponentSelection", appVersion));
            WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDBPExoComponents", appVersion));
            WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDBPExoOrder", appVersion));
            WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.ContentDefinitionID = "DS5_Paula";
            WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.ContentDefinitionType = "DS5_Paula";
            WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.ContentDefinitionAppVersion = appVersion;
            WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("WD");
            WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("BPExo");
            WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(WDBPExoSpec_WDCompSel_WDBPExoComp_BPExoOrder);

            // Older WD BPExo, 1.0 only: "WD BP Exo Specification", "Medusa BPWDExo Component
            // Selection" and "BPWDExo Order Form", with the same three keywords as the current WD
            // BPExo mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping WDBPSpec_BPExoCompSel_BPExoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                WDBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("WD BP Exo Specification", appVersion));
                WDBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPWDExo Component Selection", appVersion));
                WDBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("BPWDExo Order Form", appVersion));
                WDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionID = "DS5_Paula";
                WDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionType = "DS5_Paula";
                WDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionAppVersion = appVersion;
                WDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                WDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("WD");
                WDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("BPExo");
                WDBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionAppName = "Paula";
                WDBPSpec_BPExoCompSel_BPExoOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(WDBPSpec_BPExoCompSel_BPExoOrderForm);
            }

            // WD CosmeticExo mapping, all versions. The variable name ends in CosmeticOrder, but
            // the last editor added is WDCosmeticExoOrder. It is the default under 1.2 and has
            // loading off under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.B1Default = true;
            }
            WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDCosmeticExoSpecification", appVersion));
            WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDComponentSelection", appVersion));
            WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDCosmeticExoComponents", appVersion));
            WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WDCosmeticExoOrder", appVersion));
            WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.ContentDefinitionID = "DS5_Paula";
            WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.ContentDefinitionType = "DS5_Paula";
            WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.ContentDefinitionAppVersion = appVersion;
            WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.ContentDefinitionDeviceParameters.Add("WD");
            WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(WDCosmeticExoSpec_WDCompSel_WDCosmeticComp_CosmeticOrder);

            // Older WD CosmeticExo, 1.0 only, with three spaced-name editors ending in
            // "CosmeticWDExo Order Form". It is the last WD entry before the PH group.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("WD Cosmetic Exo Specification", appVersion));
                WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticWDExo Component Selection", appVersion));
                WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("CosmeticWDExo Order Form", appVersion));
                WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder.ContentDefinitionID = "DS5_Paula";
                WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder.ContentDefinitionType = "DS5_Paula";
                WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder.ContentDefinitionAppVersion = appVersion;
                WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder.ContentDefinitionDeviceParameters.Add("WD");
                WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
                WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder.ContentDefinitionAppName = "Paula";
                WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(WDCosmeticSpec_WDCompSel_WDCosComp_CosmeticWDExoOrder);
            }
            //PH
            ContentDefinitionToLegacyJobOwnersMapping TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            // First mapping of the PH group. Its editors are TC-prefixed, while its device keyword
            // is "PH". The variable name mixes in TH, but the calls add TCMyoComponents and
            // TCMyoOrder. Under 1.2 this current Myo mapping gets the default flag like the Myo
            // mappings of the other groups.
            if (appVersion == "1.2")
            {
                TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.B1Default = true;
            }
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCMyoSpecification", appVersion));
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCComponentSelection", appVersion));
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCMyoComponents", appVersion));
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCMyoOrder", appVersion));
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionID = "DS5_Paula";
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionType = "DS5_Paula";
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionAppVersion = appVersion;
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            // The group keyword here is "PH", not "TC". Any match on device parameters has to use
            // "PH" to reach these entries, even though every editor name in them starts with TC.
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionDeviceParameters.Add("PH");
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionDeviceParameters.Add("Myo");
            TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoOrder);

            // Older TC Myo shape, 1.0 only. Its editors are "TC Myo Specification", the
            // configuration editor with an empty version, "Medusa MyoTC Component Selection",
            // MyoSimulation Editor and "MyoTC Order Form". Its keywords are "ComponentSelection",
            // "PH" and "Myo".
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TC Myo Specification", appVersion));
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTC Component Selection", appVersion));
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTC Order Form", appVersion));
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.ContentDefinitionID = "DS5_Paula";
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.ContentDefinitionType = "DS5_Paula";
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.ContentDefinitionAppVersion = appVersion;
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.ContentDefinitionDeviceParameters.Add("PH");
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.ContentDefinitionDeviceParameters.Add("Myo");
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.ContentDefinitionAppName = "Paula";
                MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(MyoTest_TCMyo_Medusa_MyoProthConfiguration_MedusaTCCompSel_MyoSim_MyoTCOrder);
            }

            // PH training mapping. The variable name ends in THMyoTraining, but the last editor
            // added is TCMyoTraining, after TCMyoSpecification, TCComponentSelection and
            // TCMyoComponents. Its keywords are "PH" and "MyoTrainingOnly". It has no 1.2 guard;
            // under 1.0 loading is switched off.
            ContentDefinitionToLegacyJobOwnersMapping MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining = new ContentDefinitionToLegacyJobOwnersMapping();
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCMyoSpecification", appVersion));
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCComponentSelection", appVersion));
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCMyoComponents", appVersion));
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCMyoTraining", appVersion));
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionID = "DS5_Paula";
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionType = "DS5_Paula";
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionAppVersion = appVersion;
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionDeviceParameters.Add("PH");
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
            MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(MyoTest_TCMyoSpec_TCCompSel_THMyoComponents_MyoSim_THMyoTraining);

            // Older PH training shape, 1.0 only. It has no specification editor, a configuration
            // editor with an empty version, and the "MyoTrainingOnly" editor name. Its keywords
            // are the same "PH" and "MyoTrainingOnly" pair as the current training mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining = new ContentDefinitionToLegacyJobOwnersMapping();
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTest Editor", appVersion));
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa Myo Prosthesis Configuration", ""));
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa MyoTC Component Selection", appVersion));
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoTrainingOnly", appVersion));
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.AddLegacyEditorDefinition(new LegacyEditorDefinition("MyoSimulation Editor", appVersion));
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.ContentDefinitionID = "DS5_Paula";
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.ContentDefinitionType = "DS5_Paula";
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.ContentDefinitionAppVersion = appVersion;
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.ContentDefinitionDeviceParameters.Add("PH");
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.ContentDefinitionDeviceParameters.Add("MyoTrainingOnly");
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.ContentDefinitionAppName = "Paula";
                MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(MyoTest_TCMyoTrainingOnly_Medusa_MyoConfiguration_MedusaTCMyoCompSel_MyoSim_MyoTraining);
            }

            // PH BPExo mapping, all versions, with TCBPExoSpecification, TCComponentSelection,
            // TCBPExoComponents and TCBPExoOrder, and keywords "ComponentSelection", "PH" and
            // "BPExo". It is the default under 1.2 and has loading off under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.B1Default = true;
            }
            TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCBPExoSpecification", appVersion));
            TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCComponentSelection", appVersion));
            TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCBPExoComponents", appVersion));
            TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCBPExoOrder", appVersion));
            TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.ContentDefinitionID = "DS5_Paula";
            TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.ContentDefinitionType = "DS5_Paula";
            TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.ContentDefinitionAppVersion = appVersion;
            TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("PH");
            TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.ContentDefinitionDeviceParameters.Add("BPExo");
            TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TCBPExoSpec_TCCompSel_TCBPExoComp_BPExoOrder);

            // Older PH BPExo, 1.0 only: "TC BP Exo Specification", "Medusa BPTCExo Component
            // Selection" and "BPTCExo Order Form", with the same "PH"-based keywords as the
            // current mapping.
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TCBPSpec_BPExoCompSel_BPExoOrderForm = new ContentDefinitionToLegacyJobOwnersMapping();
                TCBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("TC BP Exo Specification", appVersion));
                TCBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa BPTCExo Component Selection", appVersion));
                TCBPSpec_BPExoCompSel_BPExoOrderForm.AddLegacyEditorDefinition(new LegacyEditorDefinition("BPTCExo Order Form", appVersion));
                TCBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionID = "DS5_Paula";
                TCBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionType = "DS5_Paula";
                TCBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionAppVersion = appVersion;
                TCBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TCBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("PH");
                TCBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionDeviceParameters.Add("BPExo");
                TCBPSpec_BPExoCompSel_BPExoOrderForm.ContentDefinitionAppName = "Paula";
                TCBPSpec_BPExoCompSel_BPExoOrderForm.AllowLoadingThisVersion = false;
                legacyJobMappingManager.Mappings.Add(TCBPSpec_BPExoCompSel_BPExoOrderForm);
            }

            // PH CosmeticExo mapping, all versions, with four TC-prefixed editors ending in
            // TCCosmeticExoOrder and keywords "ComponentSelection", "PH" and "CosmeticExo". It is
            // the default under 1.2 and has loading off under 1.0.
            ContentDefinitionToLegacyJobOwnersMapping TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
            if (appVersion == "1.2")
            {
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.B1Default = true;
            }
            TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCCosmeticExoSpecification", appVersion));
            TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCComponentSelection", appVersion));
            TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCCosmeticExoComponents", appVersion));
            TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TCCosmeticExoOrder", appVersion));
            TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.ContentDefinitionID = "DS5_Paula";
            TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.ContentDefinitionType = "DS5_Paula";
            TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.ContentDefinitionAppVersion = appVersion;
            TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
            TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("PH");
            TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
            TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.ContentDefinitionAppName = "Paula";
            if (appVersion == "1.0")
            {
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder.AllowLoadingThisVersion = false;
            }
            legacyJobMappingManager.Mappings.Add(TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_TCCosmeticExoOrder);

            // Last block, 1.0 only. The variable name ends in CosmeticTHExoOrder, but the editors
            // are "TC Cosmetic Exo Specification", "Medusa CosmeticTCExo Component Selection" and
            // "CosmeticTCExo Order Form". Its keywords are "ComponentSelection", "PH" and
            // "CosmeticExo".
            if (appVersion == "1.0")
            {
                ContentDefinitionToLegacyJobOwnersMapping TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder = new ContentDefinitionToLegacyJobOwnersMapping();
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("TC Cosmetic Exo Specification", appVersion));
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("Medusa CosmeticTCExo Component Selection", appVersion));
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder.AddLegacyEditorDefinition(new LegacyEditorDefinition("CosmeticTCExo Order Form", appVersion));
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder.ContentDefinitionID = "DS5_Paula";
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder.ContentDefinitionType = "DS5_Paula";
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder.ContentDefinitionAppVersion = appVersion;
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder.ContentDefinitionDeviceParameters.Add("ComponentSelection");
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder.ContentDefinitionDeviceParameters.Add("PH");
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder.ContentDefinitionDeviceParameters.Add("CosmeticExo");
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder.ContentDefinitionAppName = "Paula";
                TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder.AllowLoadingThisVersion = false;
                // Final append. By this point a 1.0 call has added both current and older shapes,
                // and every one of them is marked not loadable except the two Myo socket entries.
                // A 1.2 call has added only the current shapes, with B1Default raised on all but
                // the six training entries and four others.
                legacyJobMappingManager.Mappings.Add(TCCosmeticExoSpec_TCCompSel_TCCosmeticExoComp_CosmeticTHExoOrder);
            }
        }
    }
}
