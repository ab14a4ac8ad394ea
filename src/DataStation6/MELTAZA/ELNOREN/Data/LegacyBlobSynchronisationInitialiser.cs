/*
 * Registers synchronisation items on an IDataBlobSynchroniser for one content definition item.
 * Init reads the item's Type, Indication and DeviceTypeParameters strings. Only when Type is
 * "B1Default" does it dispatch on Indication to one of twelve per-indication methods, each pairing
 * field names under a fixed section id on the definition's parent. After that, weight and mobility
 * items are registered on the nearest "Patient" ancestor. The class holds no fields, so every call
 * works only through its arguments and the synchroniser.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;

using MELTAZA.ELNOREN.Data;
namespace MELTAZA.ELNOREN.Data
{
    public static class LegacyBlobSynchronisationInitialiser
    {
        #region Public Functions

        /// <summary>
        /// Registers nothing unless Type equals "B1Default" exactly, case-sensitively. The
        /// definition's Parent is used as the job item and must be non-null for any
        /// indication-specific item. The patient ancestor is looked up separately, so common values
        /// can still be registered when the parent is null or the indication is unknown.
        /// </summary>
        public static void Init(IDataBlobSynchroniser synchroniser, IInformationManager informationManager, IInformationItem contentDefinitionItem)
        {
            // A null or unmatched Type or Indication falls through both the if and the switch
            // without error, since a C# string switch on null matches no case here.
            string type = contentDefinitionItem.GetValueAsString("Type");
            string indication = contentDefinitionItem.GetValueAsString("Indication");
            string deviceTypeParametersString = contentDefinitionItem.GetValueAsString("DeviceTypeParameters");

            // Stays null when no parameters are given; InitTF treats null as if every option were
            // selected.
            string[] deviceTypeParameters = null;
            if (!string.IsNullOrEmpty(deviceTypeParametersString))
            {
                // Splitting on "//" with RemoveEmptyEntries drops blanks from leading, trailing or
                // doubled separators. "SocketDesign//ComponentSelection" gives two entries, and
                // "//SocketDesign//" gives one. Entries are not trimmed, so " SocketDesign" would
                // not match the later Contains checks. An input of just "//" yields an empty
                // array, not null.
                deviceTypeParameters = deviceTypeParametersString.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
            }

            if (type == "B1Default")
            {
                // The parent of the content definition is taken as the job item; each case below
                // skips its Init method when it is null.
                IInformationItem jobItem = contentDefinitionItem.Parent;

                // Indication must match a case label exactly, case included; an unlisted
                // indication registers no job-level items. Of the twelve targets, only InitTF
                // looks at deviceTypeParameters.
                switch(indication) 
                {
                    // LL Indications
                    case "LLProsHD" :
                        if (jobItem != null)
                        {
                            InitHD(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;
                    case "LLProsTF":
                        if (jobItem != null)
                        {
                            InitTF(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;
                    case "LLProsKD":
                        if (jobItem != null)
                        {
                            InitKD(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;
                    case "LLProsTT":
                        if (jobItem != null)
                        {
                            InitTT(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;
                    case "LLProsAD":
                        if (jobItem != null)
                        {
                            InitAD(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;
                    case "LLProsPF":
                        if (jobItem != null)
                        {
                            InitPF(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;

                    // UL Indications
                    case "ULProsSD":
                        if (jobItem != null)
                        {
                            InitSD(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;
                    case "ULProsTH":
                        if (jobItem != null)
                        {
                            InitTH(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;
                    case "ULProsED":

                        if (jobItem != null)
                        {
                            InitED(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;
                    case "ULProsTR":
                        if (jobItem != null)
                        {
                            InitTR(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;
                    case "ULProsWD":
                        if (jobItem != null)
                        {
                            InitWD(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;

                    case "ULProsPH":
                        if (jobItem != null)
                        {
                            InitPH(synchroniser, jobItem, deviceTypeParameters);
                        }
                        break;
                }

                // Runs for every B1Default definition after the job-level items, whether or not
                // the indication matched or the parent existed. A definition with no patient
                // ancestor gets no common values.
                IInformationItem patientItem = contentDefinitionItem.FindAncestorOfType("Patient");
                if (patientItem != null)
                {
                    InitCommonValues(synchroniser, patientItem);
                }
            }
        }

        #endregion

        /// <summary>
        /// Registers weight and mobility under the general-assessment section on the patient item.
        /// Weight goes through DataBlobSyncConverterWeight, which stores a double and reads back an
        /// int; mobility is registered without a converter object.
        /// </summary>
        private static void InitCommonValues(IDataBlobSynchroniser synchroniser, IInformationItem patientItem)
        {
            if (patientItem != null)
            {
                string sectionIdString = "Assessment:GeneralAssessment";

                synchroniser.AddSynchronisationItem(patientItem, sectionIdString, "PatientWeight", "PatientWeight", new DataBlobSyncConverterWeight());
                synchroniser.AddSynchronisationItem(patientItem, sectionIdString, "Mobility", "PatientMobility", null);
            }
        }

        /// <summary>
        /// Registers the side through DataBlobSyncConverterSide, so "L" or "R" become 1 or 2, plus
        /// five sound-limb and shoe measurements under the HD section.
        /// </summary>
        private static void InitHD(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, string[] deviceTypeParams)
        {
            if (jobItem != null)
            {
                // The escaped backslash in the literal is a single backslash character, splitting
                // the section id into an editor part and a measurements part; the same layout is
                // used by every section id in this class.
                string sectionId = "EditorData:LLProsHDDocumentEditorPlugin\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowKneeCircFloorProx1", "CalfCirc", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundFootLevelHeelToTiptoe", "FootSize", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundLegLevelFloorToTuber", "IschiiHeight", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowKneeLevelFloorToMTP", "MTPHeight", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ShoeLevelFloorToHeel", "HeelHeight", null);
            }
        }

        /// <summary>
        /// Takes IEnumerable&lt;string&gt; rather than string[]; the array from Init converts
        /// implicitly. Contains here is LINQ's Enumerable.Contains with the default, case-sensitive
        /// string comparison. Eleven items are always registered, and the residual-limb items then
        /// depend on the parameters.
        /// </summary>
        private static void InitTF(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, IEnumerable<string> deviceTypeParams)
        {
            if (jobItem != null)
            {
                string sectionId = "EditorData:LLProsTFDocumentEditorPlugin\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundLegLevelFloorToTuber", "IschiiHeight", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowKneeCircAtAnkle", "AnkleCirc", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowKneeCircFloorProx1", "CalfCirc", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundFootLevelHeelToTiptoe", "FootSize", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ShoeLevelFloorToHeel", "HeelHeight", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeLevelTuberToDistalEnd", "ISCtoDistalEnd", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundKneeCircAtMTP20", "KneeCirc", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowKneeLevelFloorToMTP", "MTPHeight", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundAboveKneeCircFloorProx1", "ThighCirc", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundAboveKneeLevelFloorProx1", "ThighHeight", null);

                // && binds tighter than ||, so this reads null || (SocketDesign &&
                // ComponentSelection). Null or {"SocketDesign","ComponentSelection"} take this
                // branch, and {"SocketDesign"} takes the next one. {"ComponentSelection"} takes
                // the last branch and adds only DistCirc. {"Other"} or an empty array adds none of
                // the conditional items.
                if (deviceTypeParams == null || deviceTypeParams.Contains("SocketDesign") && deviceTypeParams.Contains("ComponentSelection"))
                {
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeCircTuber30", "StumpCirc1", null);
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeCircTuberDist1", "StumpCirc2", null);
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeCircTuberDist2", "StumpCirc3", null);
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeCircDistalEnd50", "StumpCirc5", null);
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeLevelTuberDist1", "CircLevel2", null);
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeLevelTuberDist2", "CircLevel3", null);
                }
                else if (deviceTypeParams == null || deviceTypeParams.Contains("SocketDesign"))
                {
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeCircTuber30", "StumpCirc1", null);
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeCircTuberDist1", "StumpCirc2", null);
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeCircTuberDist2", "StumpCirc3", null);
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeCircDistalEnd50", "StumpCirc5", null);
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeLevelTuberDist1", "CircLevel2", null);
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeLevelTuberDist2", "CircLevel3", null);
                }
                else if (deviceTypeParams == null || deviceTypeParams.Contains("ComponentSelection"))
                {
                    // Here the distal-end circumference feeds "DistCirc" instead of "StumpCirc5",
                    // so with only ComponentSelection none of the StumpCirc or CircLevel items are
                    // registered.
                    synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsAboveKneeCircDistalEnd50", "DistCirc", null);
                }
           }  
        }

        /// <summary>
        /// Registers only the side, calf circumference, foot size and heel height.
        /// </summary>
        private static void InitKD(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, string[] deviceTypeParams)
        {
            if (jobItem != null)
            {
                string sectionId = "EditorData:LLProsKDDocumentEditorPlugin\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowKneeCircFloorProx1", "CalfCirc", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundFootLevelHeelToTiptoe", "FootSize", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ShoeLevelFloorToHeel", "HeelHeight", null);
            }  
        }

        /// <summary>
        /// Besides the side and limb measurements, also registers PatientWeight on the job item
        /// with the weight converter. Init separately registers PatientWeight on the patient item
        /// through InitCommonValues. Both use the same field names but a different item and
        /// section.
        /// </summary>
        private static void InitTT(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, string[] deviceTypeParams)
        {
            if (jobItem != null)
            {
                string sectionId = "EditorData:LLProsTTDocumentEditorPlugin\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsBelowKneeCircDistalEnd50", "DistCirc", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundFootLevelHeelToTiptoe", "FootSize", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowKneeLevelFloorToMTP", "MTPHeight", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsBelowkneelevelMTPToDistalend", "MTPtoDistalEnd", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ShoeLevelFloorToHeel", "HeelHeight", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "PatientWeight", "PatientWeight", new DataBlobSyncConverterWeight());
            }  
        }

        /// <summary>
        /// Registers the side, distal end to floor height, foot size and heel height.
        /// </summary>
        private static void InitAD(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, string[] deviceTypeParams)
        {
            if (jobItem != null)
            {
                string sectionId = "EditorData:LLProsADDocumentEditorPlugin\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "LLProsBelowKneeLevelFloorToDistalend", "DEtoFloor", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundFootLevelHeelToTiptoe", "FootSize", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ShoeLevelFloorToHeel", "HeelHeight", null);
            }
        }

        /// <summary>
        /// Registers only the side, foot size and heel height.
        /// </summary>
        private static void InitPF(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, string[] deviceTypeParams)
        {
            if (jobItem != null)
            {
                string sectionId = "EditorData:LLProsPFDocumentEditorPlugin\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundFootLevelHeelToTiptoe", "FootSize", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ShoeLevelFloorToHeel", "HeelHeight", null);
            }
        }

        /// <summary>
        /// Every upper-limb method starts with the side plus three sound-arm items: hand
        /// circumference, middle finger length and olecranon to thumb tip. SD and ED register only
        /// these four.
        /// </summary>
        private static void InitSD(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, string[] deviceTypeParams)
        {
            if (jobItem != null)
            {
                string sectionId = "EditorData:ULProsSDDocumentEditor\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandCircAtMetacarpus", "HandCircumference", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandLevelArtcarpometacarpeaToMiddlefingertip", "MiddleFingerLength", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowelbowOlecranonToThumbtip", "OlecranonToEndOfThumb", null);
            }  
        }
        
        /// <summary>
        /// Adds three above-elbow items to the shared upper-limb set: residual limb circumference,
        /// residual acromion to distal end, and sound acromion to olecranon.
        /// </summary>
        private static void InitTH(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, string[] deviceTypeParams)
        {
            if (jobItem != null)
            {
                string sectionId = "EditorData:ULProsTHDocumentEditor\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandCircAtMetacarpus", "HandCircumference", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandLevelArtcarpometacarpeaToMiddlefingertip", "MiddleFingerLength", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowelbowOlecranonToThumbtip", "OlecranonToEndOfThumb", null);
                
                // InitTR maps a different source name, ULProsBelowelbowCircAtOlecranonDist3, onto
                // this same ResidualLimbCircumference20mmFromDistalEnd name.
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ULProsAboveelbowCircDistalendProx1", "ResidualLimbCircumference20mmFromDistalEnd", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ULProsAboveelbowLevelDistalendToAcromion", "ResidualLimbAcromionToDistalEnd", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundAboveelbowLevelOlecranonToAcromion", "AcromionToOlecranon", null);
            }
        }

        /// <summary>
        /// Registers exactly the same four items as InitSD, only under the ED section id.
        /// </summary>
        private static void InitED(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, string[] deviceTypeParams)
        {
            if (jobItem != null)
            {
                string sectionId = "EditorData:ULProsEDDocumentEditor\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandCircAtMetacarpus", "HandCircumference", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandLevelArtcarpometacarpeaToMiddlefingertip", "MiddleFingerLength", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowelbowOlecranonToThumbtip", "OlecranonToEndOfThumb", null);
            } 
        }

        /// <summary>
        /// Shared upper-limb set plus residual limb circumference and residual olecranon to distal
        /// end length.
        /// </summary>
        private static void InitTR(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, string[] deviceTypeParams)
        {
            if (jobItem != null)
            {
                string sectionId = "EditorData:ULProsTRDocumentEditor\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandCircAtMetacarpus", "HandCircumference", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandLevelArtcarpometacarpeaToMiddlefingertip", "MiddleFingerLength", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowelbowOlecranonToThumbtip", "OlecranonToEndOfThumb", null);

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ULProsBelowelbowCircAtOlecranonDist3", "ResidualLimbCircumference20mmFromDistalEnd", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ULProsBelowelbowLevelOlecranonToDistalEnd", "ResidualLimbOlecranonToDistalEnd", null);
            }
        }

        /// <summary>
        /// Shared upper-limb set plus only the residual olecranon to distal end length.
        /// </summary>
        private static void InitWD(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, string[] deviceTypeParams)
        {
            if (jobItem != null)
            {
                string sectionId = "EditorData:ULProsWDDocumentEditor\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandCircAtMetacarpus", "HandCircumference", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandLevelArtcarpometacarpeaToMiddlefingertip", "MiddleFingerLength", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowelbowOlecranonToThumbtip", "OlecranonToEndOfThumb", null);

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ULProsBelowelbowLevelOlecranonToDistalEnd", "ResidualLimbOlecranonToDistalEnd", null);
            }
        }

        /// <summary>
        /// Registers the same five items as InitWD, under the PH section id.
        /// </summary>
        private static void InitPH(IDataBlobSynchroniser synchroniser, IInformationItem jobItem, string[] deviceTypeParams)
        {
            if (jobItem != null)
            {
                string sectionId = "EditorData:ULProsPHDocumentEditor\\Measurements:PatientMeasurements";

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "Side", "AmputationSide", new DataBlobSyncConverterSide());
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandCircAtMetacarpus", "HandCircumference", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundHandLevelArtcarpometacarpeaToMiddlefingertip", "MiddleFingerLength", null);
                synchroniser.AddSynchronisationItem(jobItem, sectionId, "SoundBelowelbowOlecranonToThumbtip", "OlecranonToEndOfThumb", null);

                synchroniser.AddSynchronisationItem(jobItem, sectionId, "ULProsBelowelbowLevelOlecranonToDistalEnd", "ResidualLimbOlecranonToDistalEnd", null);
            }
        }
    }
}
