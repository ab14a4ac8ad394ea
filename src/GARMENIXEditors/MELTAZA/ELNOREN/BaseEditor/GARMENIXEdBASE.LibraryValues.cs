/*
 * Moves program records between the public fields of OBProgram objects and flat string key/value
 * stores: the library value sets reached through Programs and the load-request event, and the
 * job's data blob MyDataBlob. ProgSerializer turns every field into one named string: the two
 * matrices become digit strings read row by row, and the switch array becomes joined text.
 * ProgDeserializer and OBLibraryValuesLoadSelectedSet undo that. They match keys by field name and
 * convert each string by the runtime type name of the field's current value.
 * ControlValuesToJobData first refreshes ACTIVE_PROG from the connected device and then writes it
 * and several selector values to the blob, and JobDataToControlValues runs the same path
 * backwards. Library writes set Programs' set type and set name before any value, so the values
 * land in that set.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.OBComParser;
using MELTAZA.Galmevia.RalleRex;
using MELTAZA.Galmevia.OBUIBatteryState;
using MELTAZA.ELNOREN;
using MELTAZA.ELNOREN.BaseEditor;
using System.Windows.Forms;
using MELTAZA.Galmevia.MelriRex;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Reflection;
using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.BaseEditor
{
    public partial class GARMENIXEdBASE : BaseTab, ICustomComLayer, ICommonCustomComLayer, IFapiValueExchange
    {
        #region Library ValueSet Retrieval

        /// <summary>
        /// Load the selected set
        /// </summary>
        /// <returns></returns>
        public bool OBLibraryValuesLoadSelectedSet()
        {
            //Init Methode
            ILibraryValueSet lSet;
            // The request carries every set held in returnedLibraryValueSetsForType; an empty list
            // still raises the request, just with nothing to process.
            LibraryValueSetQueryEventArgs args;
            args = new LibraryValueSetQueryEventArgs();
            int j = returnedLibraryValueSetsForType.Count;

            for (int i = 0; i < j; i++)
            {
                lSet = returnedLibraryValueSetsForType[i];
                args.LibraryValueSetsToProcess.Add(lSet);
            }

            // After this call the method reads only ProcessedSuccessfully and
            // LibraryValueSetsReturned from args, so whatever answers the request must fill both.
            OnLibraryValueSetLoadRequired(args);

            // Both conditions are needed: a successful answer with no returned sets is treated
            // like a failure and logged as such.
            if (args.ProcessedSuccessfully == true && args.LibraryValueSetsReturned.Count > 0)
            {
                // Only the first returned set is counted; a set with fewer than 35 values is
                // rejected, and the sets after it are never checked against this bound.
                if (args.LibraryValueSetsReturned[0].AllLibraryValues.Count >= 35)
                    try
                    {
                        // Returned set j2 fills FAVORITE_PROGS[j2], so the number of returned sets
                        // must not exceed the length of FAVORITE_PROGS, or the index throws and
                        // the catch below returns false.
                        int returncount = args.LibraryValueSetsReturned.Count;
                        for (int j2 = 0; j2 < returncount; j2++)
                        {
                            // This runs before any field is read, so a field whose key is missing
                            // from the set keeps the value FAVORITE_PROGS[j2] holds after this
                            // call.
                            CopyActiveProgramToFavorite(j2);
                            // SetValue below writes into Var, and Var is stored back into the
                            // array after the field loop, which also keeps the result if OBProgram
                            // is a value type and Var is a boxed copy.
                            Object Var = FAVORITE_PROGS[j2];
                            // GetFields with no arguments returns the public fields, so the set of
                            // keys looked up follows exactly the fields that ProgSerializer wrote.
                            FieldInfo[] aryInfo = Var.GetType().GetFields();

                            for (int j1 = 0; j1 < aryInfo.Length; j1++)
                            {
                                // The key suffixes here must match those built in ProgSerializer
                                // character for character, or GetValue finds nothing and the field
                                // is left unchanged.
                                string fieldname = aryInfo[j1].Name;
                                if (fieldname == "TransitionMatrix")
                                    fieldname = fieldname + "[" + 2 + "x" + 7 + "]";
                                else if (fieldname == "sSwitches")
                                    fieldname = fieldname + "[" + 2 + "]";
                                else if (fieldname == "OutputMatrix")
                                    fieldname = fieldname + "[" + nSwitches + "x" + 2 + "]";

                                // A missing key yields null and the field is skipped; a value that
                                // is not a string fails this cast, and the catch below ends the
                                // whole load with false.
                                string fieldvalues = (string)args.LibraryValueSetsReturned[j2].GetValue(fieldname);

                                // Only keys with a value reach the conversion, so a partly filled
                                // set updates just the fields it contains.
                                if (fieldvalues != null)
                                {
                                    //Check if index appended
                                    int idx = fieldname.IndexOf("[");

                                    //Remove rankings in TransitionMatrix[]
                                    if (idx >= 0)
                                        fieldname = fieldname.Substring(0, idx);

                                    if (fieldname == "TransitionMatrix")
                                    {
                                        // The string must hold at least 14 characters, one per
                                        // cell of the 7 rows of 2; a shorter string throws inside
                                        // the loop and the load stops with false.
                                        int[,] IntArray = new int[7, 2];
                                        byte[] ByteArray = null;
                                        ByteArray = System.Text.Encoding.UTF8.GetBytes(fieldvalues);

                                        int i = 0, x = 0;
                                        for (; i < IntArray.GetLength(0); i++)
                                        {
                                            for (int j4 = 0; j4 < IntArray.GetLength(1); j4++)
                                            {
                                                // Each character minus 48 gives back the digit,
                                                // filled row by row: "0120..." gives [0,0]=0,
                                                // [0,1]=1, [1,0]=2, [1,1]=0.
                                                IntArray[i, j4] = ByteArray[x++] - 48;
                                            }
                                        }

                                        //Reassign value
                                        aryInfo[j1].SetValue(Var, IntArray);
                                    }

                                    else if (fieldname == "sSwitches")
                                    {
                                        // Only the first two characters are used, one per entry,
                                        // so each switch must have been stored as one character; a
                                        // value shorter than two characters throws.
                                        string[] aSw = new string[2];
                                        for (int j3 = 0; j3 < 2; j3++)
                                            aSw[j3] = fieldvalues.Substring(j3, 1);

                                        //Reassign value
                                        aryInfo[j1].SetValue(Var, aSw);
                                    }

                                    else if (fieldname == "OutputMatrix")
                                    {
                                        // The array is 2 rows of nSwitches, so the string needs
                                        // 2*nSwitches digits: with nSwitches 3, "010110" gives row
                                        // 0 {0,1,0} and row 1 {1,1,0}.
                                        byte[,] ByteArray = new byte[2, nSwitches];
                                        byte[] Bytes = null;
                                        Bytes = System.Text.Encoding.UTF8.GetBytes(fieldvalues);

                                        int i = 0, x = 0;
                                        for (; i < ByteArray.GetLength(0); i++)
                                        {
                                            for (int j4 = 0; j4 < ByteArray.GetLength(1); j4++)
                                            {
                                                ByteArray[i, j4] = (byte)(Bytes[x++] - 48);
                                            }
                                        }

                                        //Reassign value
                                        aryInfo[j1].SetValue(Var, ByteArray);
                                    }

                                    else
                                    {
                                        // The conversion is chosen from the runtime type of the
                                        // field's current value, so a field that holds null throws
                                        // here and ends the load with false.
                                        Type fType = aryInfo[j1].GetValue(FAVORITE_PROGS[j2]).GetType();
                                        if (fType.Name == "Int32")
                                        {
                                            Int32 tmpInt;

                                            // A failed TryParse sets tmpInt to 0, so text that is
                                            // not a number stores 0 instead of raising an error.
                                            Int32.TryParse(fieldvalues, out tmpInt);

                                            //Reassign value
                                            aryInfo[j1].SetValue(Var, tmpInt);
                                        }
                                        else if (fType.Name == "Int16")
                                        {
                                            Int16 tmpInt;

                                            // As for Int32: text that does not parse, or that is
                                            // outside the Int16 range, stores 0.
                                            Int16.TryParse(fieldvalues, out tmpInt);

                                            //Reassign value
                                            aryInfo[j1].SetValue(Var, tmpInt);
                                        }
                                        else if (fType.Name == "String")
                                        {//String text to String

                                            //Reassign value
                                            aryInfo[j1].SetValue(Var, fieldvalues);
                                        }
                                        else if (fType.Name == "Boolean")
                                        {//String text to Boolean
                                            //Reassign value
                                            aryInfo[j1].SetValue(Var, fieldvalues == "True" ? true : false);
                                        }
                                        else if (fType.Name == "DateTime")
                                        {//String text to DateTime
                                            //Reassign value
                                            aryInfo[j1].SetValue(Var, Convert.ToDateTime(fieldvalues));
                                        }
                                        else if (fType.Name == "AufZu")
                                        {
                                            //Reassign value
                                            aryInfo[j1].SetValue(Var, fieldvalues == "ZU" ? AufZu.ZU : AufZu.AUF);
                                        }
                                        else if (fType.Name == "Sounds")
                                        {
                                            // Only the four names written by ToString are matched;
                                            // any other text leaves the default Kein.
                                            Sounds tmpSound = Sounds.Kein;
                                            switch (fieldvalues)
                                            {
                                                case "Kein": tmpSound = Sounds.Kein; break;
                                                case "SOUND1": tmpSound = Sounds.SOUND1; break;
                                                case "SOUND2": tmpSound = Sounds.SOUND2; break;
                                                case "SOUND3": tmpSound = Sounds.SOUND3; break;
                                            }

                                            //Reassign value
                                            aryInfo[j1].SetValue(Var, tmpSound);
                                        }
                                        else if (fType.Name == "SteeringMethod")
                                        {
                                            // Text matching none of the cases leaves unknown.
                                            SteeringMethod tmpSM = SteeringMethod.unknown;
                                            switch (fieldvalues)
                                            {
                                                case "_2ELE": tmpSM = SteeringMethod._2ELE; break;
                                                case "_DOUBLE": tmpSM = SteeringMethod._DOUBLE; break;
                                                case "_MULTI": tmpSM = SteeringMethod._MULTI; break;
                                                case "_Vario": tmpSM = SteeringMethod._Vario; break;
                                                case "unknown": tmpSM = SteeringMethod.unknown; break;
                                            }

                                            //Reassign value
                                            aryInfo[j1].SetValue(Var, tmpSM);
                                        }
                                        else if (fType.Name == "SwitchMethod")
                                        {
                                            // The fallback here is Vierkanal, not unknown: only
                                            // the exact text "unknown" selects unknown.
                                            SwitchMethod tmpSW = SwitchMethod.Vierkanal;
                                            switch (fieldvalues)
                                            {
                                                case "Vierkanal": tmpSW = SwitchMethod.Vierkanal; break;
                                                case "Coco": tmpSW = SwitchMethod.Coco; break;
                                                case "ImpulsCH1": tmpSW = SwitchMethod.ImpulsCH1; break;
                                                case "ImpulsCH2": tmpSW = SwitchMethod.ImpulsCH2; break;
                                                case "LangAuf": tmpSW = SwitchMethod.LangAuf; break;
                                                case "unknown": tmpSW = SwitchMethod.unknown; break;
                                            }

                                            //Reassign value
                                            aryInfo[j1].SetValue(Var, tmpSW);
                                        }
                                        else if (fType.Name == "Side")
                                        {
                                            // Text matching none of the cases leaves UNKNOWN.
                                            Side tmpSide = Side.UNKNOWN;
                                            switch (fieldvalues)
                                            {
                                                case "Links": tmpSide = Side.Links; break;
                                                case "Rechts": tmpSide = Side.Rechts; break;
                                                case "UNKNOWN": tmpSide = Side.UNKNOWN; break;
                                            }

                                            //Reassign value
                                            aryInfo[j1].SetValue(Var, tmpSide);
                                        }
                                        else if (fType.Name == "Double")
                                        {
                                            double tmpDouble = ToDouble(fieldvalues, true);

                                            //Reassign value
                                            aryInfo[j1].SetValue(Var, tmpDouble);
                                        }
                                    }
                                }
                            }

                            // Storing the object back keeps the changes if FAVORITE_PROGS holds
                            // value-type copies.
                            FAVORITE_PROGS[j2] = (OBProgram)Var;
                        }
                        // True is returned only after every returned set has been applied without
                        // an exception.
                        return true;
                    }

                    catch (Exception E)
                    {
                        // Any exception stops the loop, but favorites with lower indices keep the
                        // values already assigned to them.
                        string message = "WARNING: Type conflict while assigning variables. Terminating retrievement of LibraryValueSets";
                        m_oLog.LogWithTime(message);
                        return false;
                    }

                else
                {
                    // This branch is taken when the first returned set has fewer than 35 values.
                    string message = "WARNING: LibraryValueSets - wrong number of values returned";
                    m_oLog.LogWithTime(message);
                    return false;
                }
            }

            else
            {
                // Taken when the request is not marked successful or returns no sets; no favorite
                // is touched.
                string message = "WARNING: processing of LibraryValueSets not successful";
                m_oLog.LogWithTime(message);
                return false;
            }
        }

        /// <summary>
        /// Load the selected set
        /// </summary>
        /// <returns></returns>
        public bool OBLibraryGlobalValuesLoadSelectedSet()
        {
            //Init Methode
            ILibraryValueSet lSet;
            // The request is built from the same source list as the favorite load; only the checks
            // on the answer differ.
            LibraryValueSetQueryEventArgs args;
            args = new LibraryValueSetQueryEventArgs();
            // An empty source list still raises the request below.
            int j = returnedLibraryValueSetsForType.Count;

            for (int i = 0; i < j; i++)
            {
                lSet = returnedLibraryValueSetsForType[i];
                args.LibraryValueSetsToProcess.Add(lSet);
            }

            // As above, the answer is read from args after this call returns.
            OnLibraryValueSetLoadRequired(args);

            // A successful answer with no sets is rejected here as well.
            if (args.ProcessedSuccessfully == true && args.LibraryValueSetsReturned.Count > 0)
            {
                // The global set must hold exactly one value, the one written by
                // SetGlobalValuesToLibrary under the key WizardDefaultState.
                if (args.LibraryValueSetsReturned[0].AllLibraryValues.Count == 1)
                    try
                    {
                        // Every returned set overwrites WizardInUse, so with several sets the last
                        // one decides.
                        int returncount = args.LibraryValueSetsReturned.Count;
                        for (int j2 = 0; j2 < returncount; j2++)
                        {
                            // The unboxing cast needs a bool; any other stored type throws and the
                            // catch returns false.
                            WizardInUse = (bool)args.LibraryValueSetsReturned[j2].AllLibraryValues[0].Value;
                        }
                        return true;
                    }

                    catch (Exception E)
                    {
                        // Reached when the stored value is not a bool, or when any later set has
                        // no first value.
                        string message = "WARNING: Type conflict while assigning variables. Terminating retrievement of LibraryValueSets";
                        m_oLog.LogWithTime(message);
                        return false;
                    }

                else
                {
                    // Taken when the first returned set has zero values or more than one.
                    string message = "WARNING: LibraryValueSets - wrong number of values returned";
                    m_oLog.LogWithTime(message);
                    return false;
                }
            }

            else
            {
                // No global value is changed when the request fails.
                string message = "WARNING: processing of LibraryValueSets not successfully";
                m_oLog.LogWithTime(message);
                return false;
            }
        }

        /// <summary>
        /// Write the selected profile to the Library
        /// </summary>
        public bool SetProgramToLibrary(int prgnum, bool overrideIsactive)
        {
            // prgnum is 1-based: program 3 is FAVORITE_PROGS[2], so 0 or a number past the array
            // length throws here.
            bool success = false;
            // datastationsuccess collects the result of ProgSerializer.
            bool datastationsuccess = true;

            // Inactive programs are written only when overrideIsactive is true; otherwise nothing
            // is sent and false is returned.
            if (FAVORITE_PROGS[prgnum - 1].IsActive || overrideIsactive)
            {
                // The set name carries the 1-based number, so prgnum 3 writes the set
                // FAVORITE_PROG_3.
                string pLName = "FAVORITE_PROG_" + prgnum.ToString();
                // Type and name are set before serializing because ProgSerializer sends its values
                // through Programs.SetValue, which writes to the set chosen here.
                Programs.LibraryValueSetType = "OBFavoriteProgramGARMENIXType";
                Programs.LibraryValueSetName = pLName;
                // Every public field of the program becomes one value in the set, with the same
                // keys that OBLibraryValuesLoadSelectedSet reads back.
                datastationsuccess &= ProgSerializer(FAVORITE_PROGS[prgnum - 1], DatastationStorageDestination.LibraryValueSets);
                // success is set whenever the write ran, whatever ProgSerializer reported.
                success = true;
            }

            // The result therefore means "written" versus "skipped because inactive".
            return success;
        }

        /// <summary>
        /// Write the selected profile to the Library
        /// </summary>
        public bool SetGlobalValuesToLibrary()
        {
            // The result is true whenever the method completes, since the outcome of
            // Programs.SetValue is not checked.
            bool success = false;

            string gVName = "GLOBAL_SETTINGS";
            // The type and name must be set before SetValue so that the single value lands in the
            // GLOBAL_SETTINGS set.
            Programs.LibraryValueSetType = "OBGlobalSettingsGARMENIXType";
            Programs.LibraryValueSetName = gVName;
            // This writes the one value that OBLibraryGlobalValuesLoadSelectedSet expects to find
            // at index 0.
            Programs.SetValue("WizardDefaultState", WizardInUse);
            success = true;

            return success;
        }


        /// <summary>
        /// Write the active profile to the hands datablob
        /// </summary>
        public bool SetActiveProgramToDataBlob()
        {
            //Init methode
            string actProg;
            // Every blob value written here carries the tag EdCommon, the same tag ProgSerializer
            // uses for the blob.
            string tmptag = "EdCommon";
            bool success = true;

            // The key ACTIVE_PROG works only as a marker; the program's fields are stored under
            // their own field names by ProgSerializer.
            actProg = "ACTIVE_PROG";

            // An existing marker is only logged and left as it is; a new one is created with the
            // current time as its value.
            if (MyDataBlob.JobValueExists(actProg))
            {
                String lmessage = "Overwriting existing program " + actProg + "* in DataBlob ";
                m_oLog.LogWithTime(lmessage);
            }
            else
            {
                String lmessage = actProg + " generated in DataBlob ";
                m_oLog.LogWithTime(lmessage);

                // A failure to create the marker makes the result false, but the writes below
                // still run.
                success = MyDataBlob.SetJobValue("ACTIVE_PROG", DateTime.Now.ToString(), Category.Serialized, tmptag);

            }
            //Save transitionmatrix by memberwieser bcs Clone doesnt work
            ACTIVE_PROG.TransitionMatrix = (int[,])dTransitionMatrix.Clone();

            // Writes every field of ACTIVE_PROG into the blob, each under its field name or its
            // key with the matrix suffix.
            success &= ProgSerializer(ACTIVE_PROG, DatastationStorageDestination.DataBlob);
            // The operator &= does not short-circuit, so every later write still runs after one
            // fails; the result is true only if all of them succeed.
            success &= MyDataBlob.SetJobValue("Selector_S_or_F_PROGS", UseStandardProgs, Category.Serialized, tmptag);
            success &= MyDataBlob.SetJobValue("Selector_Use_CoCo", UseCocontraction, Category.Serialized, tmptag);
            success &= MyDataBlob.SetJobValue("Selector_ActiveModus", UseActiveModus, Category.Serialized, tmptag);
            success &= MyDataBlob.SetJobValue("Selector_AlleAnzeigen", UseAlleAnzeigen, Category.Serialized, tmptag);
            // The performance values are stored as their integer values.
            success &= MyDataBlob.SetJobValue("Performance_CH1", (int)Performance_CH1, Category.Serialized, tmptag);
            success &= MyDataBlob.SetJobValue("Performance_CH2", (int)Performance_CH2, Category.Serialized, tmptag);
            // The side is stored as translated display text: Links gives the left text, and any
            // other side, UNKNOWN included, gives the right text.
            success &= MyDataBlob.SetJobValue("AmputationSide", ACTIVE_PROG.Seite == Side.Links? GetTranslation(ZalmeZa.StringID.MELTAZA_FAPI_UIMyoBoy4GARMENIX_Amputation_Side__Left, "Linke Seite") : GetTranslation(ZalmeZa.StringID.MELTAZA_FAPI_UIMyoBoy4GARMENIX_Amputation_Side__Right, "Rechte Seite"), Category.Serialized, tmptag);

            // The version text is one line per entry of sysVersions, then the firmware package
            // version, each ending in a newline.
            string myversion = "";
            // When sysVersions is null, no version text is written and any earlier
            // FirmWareVersions value in the blob stays.
            if (sysVersions != null)
            {
                foreach (string part in sysVersions)
                {
                    myversion += part + Environment.NewLine;
                }
                myversion += firmwarePackageVersion + Environment.NewLine;

                success &= MyDataBlob.SetJobValue("FirmWareVersions", myversion, Category.Serialized, tmptag);
            }

            // The Bluetooth name and address of the port settings: the job's own device until a
            // connection replaces it (GetActiveProgramFromDataBlob), so an unchanged one is written back.
            if (_oAPScom.CommPort.PortSettings.BluetoothName != null)
            {
                // A null name or address skips its write, so the blob keeps its earlier entry for
                // that key.
                success &= MyDataBlob.SetJobValue("BluetoothName", _oAPScom.CommPort.PortSettings.BluetoothName, Category.Serialized, tmptag);
            }
            if (_oAPScom.CommPort.PortSettings.BluetoothAddress != null)
            {
                success &= MyDataBlob.SetJobValue("BluetoothAddress", _oAPScom.CommPort.PortSettings.BluetoothAddress, Category.Serialized, tmptag);
            }


            // False if any write above reported failure.
            return success;
        }
        #endregion

        /// <summary>
        /// Turns any serializable object into SOAP XML text; the round trip is DeserialiseSoap.
        /// </summary>
        private string SerialiseObject(object obj)
        {

            MemoryStream memoryStream = new MemoryStream();
            SoapFormatter formatter = new SoapFormatter();
            // Simple writes assembly names without version details, so the text does not require
            // one exact assembly version to read it back.
            formatter.AssemblyFormat = FormatterAssemblyStyle.Simple;

            formatter.Serialize(memoryStream, obj);

            // The stream is rewound after writing, otherwise the reader would start at the end and
            // return an empty string.
            memoryStream.Position = 0;
            StreamReader sr = new StreamReader(memoryStream);

            return sr.ReadToEnd();
        }
        /// <summary>
        /// Reads back an object from SOAP text written by SerialiseObject.
        /// </summary>
        private object DeserialiseSoap(string soap)
        {

            MemoryStream memoryStream = new MemoryStream();
            StreamWriter sw = new StreamWriter(memoryStream);
            SoapFormatter formatter = new SoapFormatter();
            // AutoFlush pushes the written text into memoryStream at once; without it the stream
            // could still be empty when rewound.
            sw.AutoFlush = true;

            sw.Write(soap);

            // Deserialize reads from the current position, so the stream must be rewound first.
            memoryStream.Position = 0;
            //Problems with assemblies because editor is not signed
            ResolveEventHandler myEventHandler = new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            // The resolver is attached only around Deserialize, so that other assembly loads in
            // the domain do not go through CurrentDomain_AssemblyResolve.
            AppDomain.CurrentDomain.AssemblyResolve += myEventHandler;

            // Types the runtime cannot bind by name go to CurrentDomain_AssemblyResolve during
            // this call.
            object obj = formatter.Deserialize(memoryStream);

            // The handler is removed right after the call so that it does not stay attached to the
            // whole AppDomain.
            AppDomain.CurrentDomain.AssemblyResolve -= myEventHandler;

            return obj;
        }
        /// <summary>
        /// Flattens one program into name/value strings and writes them to the blob or to the
        /// library set already chosen in Programs.
        /// </summary>
        private bool ProgSerializer(OBProgram prog, DatastationStorageDestination Destination)
        {
            #region Serialise
            // cfgItems collects every item first, so the whole program is converted before
            // anything is written.
            OBProgramList cfgItems = new OBProgramList();

            // Field order from GetFields sets the order of the writes and, in ProgDeserializer,
            // the order of the reads.
            FieldInfo[] fInfo = prog.GetType().GetFields();
            for (int j = 0; j < fInfo.Length; j++)
            {
                // The key gets the fixed suffix [2x7], while the array is read with its own
                // dimensions, 7 rows of 2 on the load side.
                if (fInfo[j].Name == "TransitionMatrix")
                {
                    int[,] IntArray = (int[,])fInfo[j].GetValue(prog);
                    byte[] ByteArray = new byte[IntArray.Length];
                    int i = 0, x = 0;
                    for (; i < IntArray.GetLength(0); i++)
                    {
                        for (int j1 = 0; j1 < IntArray.GetLength(1); j1++)
                        {
                            // Each cell becomes the character with code value+48, so 0 to 9 give
                            // "0" to "9"; a larger value such as 10 gives ":" and does not read
                            // back as 10.
                            ByteArray[x++] = (byte)(IntArray[i, j1] + 48);
                        }
                    }
                    // For the digits 0 to 9 the bytes are ASCII, so the UTF-8 text has one
                    // character per cell.
                    string value = System.Text.Encoding.UTF8.GetString(ByteArray);
                    cfgItems.AddItem(new Item(fInfo[j].Name + "[" + 2 + "x" + 7 + "]", value));
                }

                else if (fInfo[j].Name == "sSwitches")
                {
                    // The entries are joined with no separator; the load side takes one character
                    // each from the first two, so only one-character entries survive a round trip.
                    string[] sSw = (string[])fInfo[j].GetValue(prog);
                    string value = "";
                    // A null array throws here, and nothing in this method catches it.
                    for (int i = 0; i < sSw.Length; i++)
                        value += sSw[i];

                    cfgItems.AddItem(new Item(fInfo[j].Name + "[" + 2 + "]", value));
                }

                else if (fInfo[j].Name == "OutputMatrix")
                {
                    // The array is encoded row by row: 2 rows, then nSwitches columns within each
                    // row.
                    byte[,] ByteArray = (byte[,])fInfo[j].GetValue(prog);
                    byte[] Bytes = new byte[ByteArray.Length];
                    int i = 0, x = 0;
                    for (; i < ByteArray.GetLength(0); i++)
                    {
                        for (int j1 = 0; j1 < ByteArray.GetLength(1); j1++)
                        {
                            // Same digit encoding as the transition matrix: each value plus 48.
                            Bytes[x++] = (byte)(ByteArray[i, j1] + 48);
                        }
                    }
                    string value = System.Text.Encoding.UTF8.GetString(Bytes);
                    // The suffix is built from the current nSwitches, so loading with a different
                    // nSwitches looks for a different key.
                    cfgItems.AddItem(new Item(fInfo[j].Name + "[" + nSwitches + "x" + 2 + "]", value));
                }

                else
                    cfgItems.AddItem(new Item(fInfo[j].Name, fInfo[j].GetValue(prog).ToString()));
            }
            #endregion

            // The blob path stores each item as its own job value; any other destination writes to
            // Programs.
            if (Destination == DatastationStorageDestination.DataBlob)
            {
                string tmptag = "EdCommon";
                bool success = true;
                // Every item is written, even after a failure; the result is the AND of all
                // writes.
                for (int j = 0; j < cfgItems.Items.Length; j++)
                {
                    success &= MyDataBlob.SetJobValue(cfgItems.Items[j].name, cfgItems.Items[j].value, Category.Serialized, tmptag);
                }
                return success;
            }

            else
            {
                //Store in datastation
                bool datasuccess = true;

                // Programs' set type and name must already be chosen by the caller, as
                // SetProgramToLibrary does.
                for (int j = 0; j < cfgItems.Items.Length; j++)
                {
                    // Same rule: all values are attempted, and one failure makes the result false.
                    datasuccess &= Programs.SetValue(cfgItems.Items[j].name, cfgItems.Items[j].value);
                }
                return datasuccess;
            }
        }
        /// <summary>
        /// Fills the fields of prog in place from blob values written by ProgSerializer and returns
        /// the same object.
        /// </summary>
        private OBProgram ProgDeserializer(OBProgram prog)
        {
            #region Deserialise
            // Var and prog refer to one object, so SetValue on Var changes prog.
            Object Var = prog;
            FieldInfo[] aryInfo = prog.GetType().GetFields();

            for (int j = 0; j < aryInfo.Length; j++)
            {
                // Keys are built with the same suffixes ProgSerializer writes.
                string fieldname = aryInfo[j].Name;
                if (fieldname == "TransitionMatrix")
                    fieldname = fieldname + "[" + 2 + "x" + 7 + "]";
                else if (fieldname == "sSwitches")
                    fieldname = fieldname + "[" + 2 + "]";
                else if (fieldname == "OutputMatrix")
                    fieldname = fieldname + "[" + nSwitches + "x" + 2 + "]";

                // GetJobVal gives null for a missing key instead of the default value.
                string fieldvalue = (string)GetJobVal(fieldname, null);

                // The first missing key ends the read: fields before it in GetFields order are
                // already updated, fields after it keep their old values.
                if (fieldvalue == null)
                    return prog;

                //Check if index appended
                int idx = fieldname.IndexOf("[");

                //Remove rankings in TransitionMatrix[]
                if (idx >= 0)
                    fieldname = fieldname.Substring(0, idx);

                // The string needs at least 14 digits for the 7 rows of 2; a shorter one throws,
                // and this method does not catch it.
                if (fieldname == "TransitionMatrix")
                {
                    int[,] IntArray = new int[7, 2];
                    byte[] ByteArray = null;
                    ByteArray = System.Text.Encoding.UTF8.GetBytes(fieldvalue);

                    int i = 0, x = 0;
                    for (; i < IntArray.GetLength(0); i++)
                    {
                        for (int j1 = 0; j1 < IntArray.GetLength(1); j1++)
                        {
                            // Characters are decoded row by row: "0120..." gives [0,0]=0, [0,1]=1,
                            // [1,0]=2.
                            IntArray[i, j1] = ByteArray[x++] - 48;
                        }
                    }

                    //Reassign value
                    aryInfo[j].SetValue(Var, IntArray);
                }

                else if (fieldname == "sSwitches")
                {
                    // The first two characters become the two entries; a value shorter than two
                    // characters throws.
                    string[] aSw = new string[2];
                    for (int j2 = 0; j2 < 2; j2++)
                        aSw[j2] = fieldvalue.Substring(j2, 1);

                    //Reassign value
                    aryInfo[j].SetValue(Var, aSw);
                }

                else if (fieldname == "OutputMatrix")
                {
                    // The string needs 2*nSwitches digits, row 0 first, using the current
                    // nSwitches.
                    byte[,] ByteArray = new byte[2, nSwitches];
                    byte[] Bytes = null;
                    Bytes = System.Text.Encoding.UTF8.GetBytes(fieldvalue);

                    int i = 0, x = 0;
                    for (; i < ByteArray.GetLength(0); i++)
                    {
                        for (int j1 = 0; j1 < ByteArray.GetLength(1); j1++)
                        {
                            ByteArray[i, j1] = (byte)(Bytes[x++] - 48);
                        }
                    }

                    //Reassign value
                    aryInfo[j].SetValue(Var, ByteArray);
                }

                else
                {
                    // A field whose current value is null throws here, because its type is taken
                    // from that value.
                    Type fType = aryInfo[j].GetValue(prog).GetType();
                    if (fType.Name == "Int32")
                    {
                        Int32 tmpInt;

                        // Text that does not parse stores 0.
                        Int32.TryParse(fieldvalue, out tmpInt);

                        //Reassign value
                        aryInfo[j].SetValue(Var, tmpInt);
                    }
                    else if (fType.Name == "Int16")
                    {
                        Int16 tmpInt;

                        // Text that does not parse, or is outside the Int16 range, stores 0.
                        Int16.TryParse(fieldvalue, out tmpInt);

                        //Reassign value
                        aryInfo[j].SetValue(Var, tmpInt);
                    }
                    else if (fType.Name == "String")
                    {//String text to String

                        //Reassign value
                        aryInfo[j].SetValue(Var, fieldvalue);
                    }
                    else if (fType.Name == "Boolean")
                    {//String text to Boolean
                        //Reassign value
                        aryInfo[j].SetValue(Var, fieldvalue == "True" ? true : false);
                    }
                    else if (fType.Name == "DateTime")
                    {//String text to DateTime
                        //Reassign value
                        aryInfo[j].SetValue(Var, Convert.ToDateTime(fieldvalue));
                    }
                    else if (fType.Name == "AufZu")
                    {
                        //Reassign value
                        aryInfo[j].SetValue(Var, fieldvalue == "ZU" ? AufZu.ZU : AufZu.AUF);
                    }
                    else if (fType.Name == "Sounds")
                    {
                        // Any text but the four names keeps the default Kein.
                        Sounds tmpSound = Sounds.Kein;
                        switch (fieldvalue)
                        {
                            case "Kein": tmpSound = Sounds.Kein; break;
                            case "SOUND1": tmpSound = Sounds.SOUND1; break;
                            case "SOUND2": tmpSound = Sounds.SOUND2; break;
                            case "SOUND3": tmpSound = Sounds.SOUND3; break;
                        }

                        //Reassign value
                        aryInfo[j].SetValue(Var, tmpSound);
                    }
                    else if (fType.Name == "SteeringMethod")
                    {
                        // Text matching none of the cases keeps unknown.
                        SteeringMethod tmpSM = SteeringMethod.unknown;
                        switch (fieldvalue)
                        {
                            case "_2ELE": tmpSM = SteeringMethod._2ELE; break;
                            case "_DOUBLE": tmpSM = SteeringMethod._DOUBLE; break;
                            case "_MULTI": tmpSM = SteeringMethod._MULTI; break;
                            case "_Vario": tmpSM = SteeringMethod._Vario; break;
                            case "unknown": tmpSM = SteeringMethod.unknown; break;
                        }

                        //Reassign value
                        aryInfo[j].SetValue(Var, tmpSM);
                    }
                    else if (fType.Name == "SwitchMethod")
                    {
                        // The fallback is Vierkanal; only the exact text "unknown" selects
                        // unknown.
                        SwitchMethod tmpSW = SwitchMethod.Vierkanal;
                        switch (fieldvalue)
                        {
                            case "Vierkanal": tmpSW = SwitchMethod.Vierkanal; break;
                            case "Coco": tmpSW = SwitchMethod.Coco; break;
                            case "ImpulsCH1": tmpSW = SwitchMethod.ImpulsCH1; break;
                            case "ImpulsCH2": tmpSW = SwitchMethod.ImpulsCH2; break;
                            case "LangAuf": tmpSW = SwitchMethod.LangAuf; break;
                            case "unknown": tmpSW = SwitchMethod.unknown; break;
                        }

                        //Reassign value
                        aryInfo[j].SetValue(Var, tmpSW);
                    }
                    else if (fType.Name == "Side")
                    {
                        // Text matching none of the cases keeps UNKNOWN.
                        Side tmpSide = Side.UNKNOWN;
                        switch (fieldvalue)
                        {
                            case "Links": tmpSide = Side.Links; break;
                            case "Rechts": tmpSide = Side.Rechts; break;
                            case "UNKNOWN": tmpSide = Side.UNKNOWN; break;
                        }

                        //Reassign value
                        aryInfo[j].SetValue(Var, tmpSide);
                    }
                    else if (fType.Name == "Double")
                    {
                        double tmpDouble = ToDouble(fieldvalue, true);

                        //Reassign value
                        aryInfo[j].SetValue(Var, tmpDouble);
                    }
                }
            }

            //Store stuff updated to the prog
            prog = (OBProgram)Var;
            // Returns the same object it was given, now with its fields filled.
            return prog;
            #endregion
        }

        /// <summary>
        /// This handler and the three below throw for any event routed to them, which stops the
        /// operation that raised the event.
        /// </summary>
        private static void s_UnreferencedObject(object sender, System.Xml.Serialization.UnreferencedObjectEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private static void s_UnknownNode(object sender, System.Xml.Serialization.XmlNodeEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private static void s_UnknownElement(object sender, System.Xml.Serialization.XmlElementEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private static void s_UnknownAttribute(object sender, System.Xml.Serialization.XmlAttributeEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// Logs each name the runtime cannot bind and returns the entry of typeAssemblies stored
        /// under that exact full name.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string s = "Unresolved assembly name: " + args.Name;
            Console.WriteLine(s);
            m_oLog.LogWithTime(s);
            return (Assembly)typeAssemblies[args.Name];
        }

        /// <summary>
        /// Implement custom attribute copy here. Means move all the attributes over.
        /// For ProgramSet, contains Programs[].
        /// </summary>
        /// <returns></returns>
        public override bool ControlValuesToJobData()
        {
            // The device values go into ACTIVE_PROG before it is stored; when the device is not
            // connected this call changes nothing, and the earlier values are stored.
            UpdateOBProgramFromCommunicationValues();

            //Store ActiveProgram in datablob
            SetActiveProgramToDataBlob();

            // The base class runs last, after the blob already holds the program.
            return base.ControlValuesToJobData();
        }

        /// <summary>
        /// The program is read from the blob before the communication values are rebuilt from it,
        /// and the base class runs last.
        /// </summary>
        public override bool JobDataToControlValues()
        {
            //Get ACTIVE_PROG from DataBlob and update OBProg on form
            GetActiveProgramFromDataBlob();

            //Update _oGARMENIXCom
            RefreshCommunicationValuesFromOBProgram();

            return base.JobDataToControlValues();
        }

        /// <summary>
        /// Returns null for a missing key, so defaultvalue only matters when the key exists.
        /// </summary>
        public object GetJobVal(string key, Object defaultvalue)
        {
            if (MyDataBlob.JobValueExists(key))
                return MyDataBlob.GetJobValue(key, defaultvalue);
            else
                return null;
        }


        /// <summary>
        /// Update member values with values from the hand
        /// </summary>
        public bool UpdateOBProgramFromCommunicationValues()
        {
            // Nothing is read unless the device is connected; otherwise the method returns false
            // and ACTIVE_PROG is unchanged.
            if (_oAPScom.ConnectionState == MELTAZA.Galmevia.MelriRex.ConnectionState.Connected)
            {

                //1.Buffer abholen und invalidate
                if (_oAPScom.Buffer.byaSTM == null)
                    return false;

                //2. Hand erkennung
                if (_oAPScom.DeviceInfoHAND == eDeviceInfo.Left_hand)
                {
                    // Any device info other than the left or right value sets UNKNOWN.
                    ACTIVE_PROG.Seite = Side.Links;
                }
                else if (_oAPScom.DeviceInfoHAND == eDeviceInfo.Right_hand)
                {
                    ACTIVE_PROG.Seite = Side.Rechts;
                }
                else
                {
                    ACTIVE_PROG.Seite = Side.UNKNOWN;
                }

                // The ADC factor and offset are copied before the size check, so they are updated
                // even when the matrix is rejected.
                ACTIVE_PROG.ADC2Voltage_Factor = _oAPScom.ADC2Voltage_Factor;
                ACTIVE_PROG.ADC2Voltage_Offset = _oAPScom.ADC2Voltage_Offset;

                int nEvents = _oAPScom.MatrixDim_Events;
                int nStates = _oAPScom.MatrixDim_States;

                // Only a 7-by-2 matrix matches the shape of TransitionMatrix; any other size is
                // logged and rejected.
                if (nEvents == 7 && nStates == 2)
                {
                    //1. Zuweisung der TransitionMatrix (abfüllen zeilenweise)
                    //Zustand ist j, wobei unmögliche 0,0 transitions aus der Matrix entfernt werden
                    int k = 0;
                    // byaSTM holds 14 entries, read row by row; an entry equal to the column j
                    // becomes 0, any other becomes entry+1: in column 0, byte 0 gives 0 and byte 1
                    // gives 2.
                    for (int i = 0; i < nEvents; i++)
                        for (int j = 0; j < nStates; j++)
                        {
                            // Both branches move k forward, so k ends at 14 after the 7 rows of 2.
                            if (_oAPScom.Buffer.byaSTM[k] == j)
                            {
                                ACTIVE_PROG.TransitionMatrix[i, j] = 0;
                                k++;
                            }
                            else
                                ACTIVE_PROG.TransitionMatrix[i, j] = _oAPScom.Buffer.byaSTM[k++] + 1;
                        }

                    //2. Steuerungsmethode aus HAND auslesen
                    ACTIVE_PROG.Steuerungsmethode = (SteeringMethod)_oAPScom.Buffer.unDeviceProgrNr;

                    //3. Sounds auslesen
                    ACTIVE_PROG.SoundOnSwitching_CH1 = (Sounds)_oAPScom.Buffer.byaFeedbStates[1];
                    // The channels are read crosswise: channel 2 takes index 0, while channel 1
                    // above takes index 1.
                    ACTIVE_PROG.SoundOnSwitching_CH2 = (Sounds)_oAPScom.Buffer.byaFeedbStates[0];

                    // True only after the matrix, steering method and both sounds are set.
                    return true;
                }
                else // falsche Matrixdimension
                {
                    // The log line carries both sizes, such as nEvents=8 nStates=2, and false is
                    // returned; side and ADC values stay updated.
                    string info = string.Format("Transition matrix size conflict nEvents={0} nStates={1}", nEvents, nStates);
                    m_oLog.LogWithTime(info);
                    return false;
                }//if (nEvents = 7 && nStates = 2)

            }

            else  //keine Verbindung zur HAND
            {
                // Without a connection nothing is read.
                return false;

            }
        }
    }
}
