using System;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data;
using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.ELNOREN.BaseEditor
{
    /// <summary>
    /// The program of the hand (OBProgram) with its value types, the list the program serialiser
    /// fills, and the base's own helpers the other slices call.
    /// </summary>
    public partial class GARMENIXEdBASE
    {
        /// <summary>Whether channel 1 opens or closes the hand.</summary>
        public enum AufZu { AUF, ZU }

        /// <summary>The hand's feedback sounds; the number is the hand's sound code.</summary>
        public enum Sounds { Kein, SOUND1, SOUND2, SOUND3 }

        /// <summary>The control method; the number is the hand's program number.</summary>
        public enum SteeringMethod { unknown, _2ELE, _MULTI, _Vario = 4, _DOUBLE }

        /// <summary>
        /// The switching method, numbered as the rows of SignalTypeFilterUmschalt (1 long-open ... 6
        /// custom); a program's best preset matrix index plus one is one of these.
        /// </summary>
        public enum SwitchMethod { LangAuf = 1, Vierkanal, Coco, ImpulsCH1, ImpulsCH2, unknown }

        /// <summary>The side of the hand as the hand reports it.</summary>
        public enum Side { UNKNOWN, Links, Rechts }

        /// <summary>The amputation side as the archive dialogs number it (left 1, right 2).</summary>
        public enum Seite { Left = 1, Right = 2 }

        /// <summary>
        /// One program of the hand. A value type: assigning copies the fields (the arrays stay shared).
        /// The serialiser walks the public fields by reflection, so every field is one stored value.
        /// </summary>
        public struct OBProgram
        {
            public bool IsActive;
            public string InternalProgramName;
            public string KeyName;
            public int InternalProgramPriority;
            public DateTime DateAndTime;
            public bool IsCoCoAble;
            public string Beschreibung;
            public AufZu CH1;
            public short Geschwindigkeitsbegrenzung;
            public Sounds SoundOnSwitching_CH1;
            public Sounds SoundOnSwitching_CH2;
            public SteeringMethod Steuerungsmethode;
            public short ObereArbeitsbereichSchwelle_AUF_CH1;
            public short ObereArbeitsbereichSchwelle_ZU_CH1;
            public short ObereArbeitsbereichSchwelle_AUF_CH2;
            public short ObereArbeitsbereichSchwelle_ZU_CH2;
            public short Boost_CH1;
            public short Boost_CH2;
            public SwitchMethod Umschaltmethode;
            public short Schwelle_2u4CH1;
            public short Schwelle_2u4CH2;
            public short CocoSchwelleCH1;
            public short CocoSchwelleCH2;
            public short MyoUmschaltzeit;
            public short LangesAufUmschaltzeit;
            public short NeutralPositionszeit;
            public short RueckSchaltzeit;
            public short puttime;
            public double ADC2Voltage_Factor;
            public double ADC2Voltage_Offset;
            public Side Seite;
            public string[] sSwitches;
            public int[,] TransitionMatrix;
            public byte[,] OutputMatrix;
            public string UserNotes;
            public string Version;

            public OBProgram()
            {
                IsActive = false;
                InternalProgramName = "";
                KeyName = "";
                InternalProgramPriority = 0;
                DateAndTime = DateTime.Now;
                IsCoCoAble = false;
                Beschreibung = "";
                CH1 = AufZu.ZU;
                Geschwindigkeitsbegrenzung = 100;
                SoundOnSwitching_CH1 = Sounds.Kein;
                SoundOnSwitching_CH2 = Sounds.Kein;
                Steuerungsmethode = SteeringMethod.unknown;
                ObereArbeitsbereichSchwelle_AUF_CH1 = ObereArbeitsbereichSchwelle_ZU_CH1 = 0;
                ObereArbeitsbereichSchwelle_AUF_CH2 = ObereArbeitsbereichSchwelle_ZU_CH2 = 0;
                Boost_CH1 = Boost_CH2 = c1_00;
                Umschaltmethode = SwitchMethod.unknown;
                Schwelle_2u4CH1 = Schwelle_2u4CH2 = 0;
                CocoSchwelleCH1 = CocoSchwelleCH2 = 0;
                MyoUmschaltzeit = LangesAufUmschaltzeit = NeutralPositionszeit = RueckSchaltzeit = 0;
                puttime = 0;
                ADC2Voltage_Factor = dummyADC2Voltage_Factor;
                ADC2Voltage_Offset = dummyADC2Voltage_Offset;
                Seite = Side.UNKNOWN;
                sSwitches = new string[] { "0", "0" };
                TransitionMatrix = new int[nEvents, nStates];
                OutputMatrix = new byte[nStates, nSwitches];
                UserNotes = "";
                Version = "";
            }

            public OBProgram(bool isActive, string internalProgramName, string keyName, uint internalProgramPriority,
                DateTime dateAndTime, bool isCoCoAble, string beschreibung, AufZu ch1, short geschwindigkeitsbegrenzung,
                Sounds soundOnSwitchingCH1, Sounds soundOnSwitchingCH2, SteeringMethod steuerungsmethode,
                short obereSchwelleAufCH1, short obereSchwelleZuCH1, short obereSchwelleAufCH2, short obereSchwelleZuCH2,
                short boostCH1, short boostCH2, SwitchMethod umschaltmethode, short schwelle2u4CH1, short schwelle2u4CH2,
                short cocoSchwelleCH1, short cocoSchwelleCH2, short myoUmschaltzeit, short langesAufUmschaltzeit,
                short neutralPositionszeit, short rueckSchaltzeit)
                : this()
            {
                IsActive = isActive;
                InternalProgramName = internalProgramName;
                KeyName = keyName;
                InternalProgramPriority = (int)internalProgramPriority;
                DateAndTime = dateAndTime;
                IsCoCoAble = isCoCoAble;
                Beschreibung = beschreibung;
                CH1 = ch1;
                Geschwindigkeitsbegrenzung = geschwindigkeitsbegrenzung;
                SoundOnSwitching_CH1 = soundOnSwitchingCH1;
                SoundOnSwitching_CH2 = soundOnSwitchingCH2;
                Steuerungsmethode = steuerungsmethode;
                ObereArbeitsbereichSchwelle_AUF_CH1 = obereSchwelleAufCH1;
                ObereArbeitsbereichSchwelle_ZU_CH1 = obereSchwelleZuCH1;
                ObereArbeitsbereichSchwelle_AUF_CH2 = obereSchwelleAufCH2;
                ObereArbeitsbereichSchwelle_ZU_CH2 = obereSchwelleZuCH2;
                Boost_CH1 = boostCH1;
                Boost_CH2 = boostCH2;
                Umschaltmethode = umschaltmethode;
                Schwelle_2u4CH1 = schwelle2u4CH1;
                Schwelle_2u4CH2 = schwelle2u4CH2;
                CocoSchwelleCH1 = cocoSchwelleCH1;
                CocoSchwelleCH2 = cocoSchwelleCH2;
                MyoUmschaltzeit = myoUmschaltzeit;
                LangesAufUmschaltzeit = langesAufUmschaltzeit;
                NeutralPositionszeit = neutralPositionszeit;
                RueckSchaltzeit = rueckSchaltzeit;
            }
        }

        /// <summary>One stored value of a serialised program.</summary>
        public class Item
        {
            public string name;
            public string value;

            public Item(string name, string value)
            {
                this.name = name;
                this.value = value;
            }
        }

        /// <summary>The values of a serialised program, in field order.</summary>
        public class OBProgramList
        {
            private readonly List<Item> items = new List<Item>();

            public void AddItem(Item item)
            {
                items.Add(item);
            }

            public Item[] Items
            {
                get { return items.ToArray(); }
            }
        }

        /// <summary>
        /// A tab of the GARMENIX editor. The first tab made builds what all tabs share: the log, the
        /// list of editors, the communication with the hand and its timers.
        /// </summary>
        public GARMENIXEdBASE(int nTabCode, string strTabName, int nTabBtnTranslationCode)
        {
            m_nTabCode = nTabCode;
            m_strTabName = strTabName;
            Name = strTabName;
            m_strTabBtnCaption = strTabName;
            m_nTabBtnTranslationCode = nTabBtnTranslationCode;
            if (m_oLog == null)
                OpenLog();
            if (_oGarmenixEditors == null)
                _oGarmenixEditors = new garmenixEditors();
            _oGarmenixEditors.Add(this);
            if (_oAPScom == null)
            {
                _oAPScom = new GARMENIXCommunication(this, m_oLog, "", "");
                _oAPScom.OnStackProceeding += _oAPScom_OnStackProceeding;
                _oAPScom.OnStackFinished += _oAPScom_OnStackFinished;
                _oAPScom.OnNextStack += _oAPScom_OnNextStack;
                _oTransformerCH1 = new Transformer();
                _oTransformerCH2 = new Transformer();
                MakePostMessage_WriteStackAll = new System.Timers.Timer(100) { AutoReset = false, SynchronizingObject = this };
                MakePostMessage_WriteStackAll.Elapsed += (s, e) => WriteActiveProgramToHand();
                MakePostMessage_FactoryReset = new System.Timers.Timer(100) { AutoReset = false, SynchronizingObject = this };
                MakePostMessage_FactoryReset.Elapsed += (s, e) =>
                {
                    bFactoryResetRequested = false;
                    _oAPScom.ResetToFactoryDefaults();
                };
                watch4DumpIfRunningTimer = new System.Timers.Timer(1000) { SynchronizingObject = this };
                watch4DumpIfRunningTimer.Elapsed += (s, e) =>
                {
                    // No new dump block for a second: the dump is started again.
                    if (validblockscnt == oldvalidblockscnt && !_oAPScom.StackProcessing)
                        _oAPScom.DumpStart((int)eDumpSource.DUMP_FROM_BOOSTER_PLUS_ABLEITUNG);
                    oldvalidblockscnt = validblockscnt;
                };
            }
            MyoViewTimer = new System.Windows.Forms.Timer();
            MyoViewTimer.Tick += (s, e) => OnDrawEMGData();
        }

        /// <summary>
        /// The last tab of the job to go takes the shared communication with it (the next job's
        /// first tab builds it again).
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _oGarmenixEditors != null)
            {
                _oGarmenixEditors.Remove(this);
                if (_oGarmenixEditors.Count == 0 && _oAPScom != null)
                {
                    _oAPScom.OnStackProceeding -= _oAPScom_OnStackProceeding;
                    _oAPScom.OnStackFinished -= _oAPScom_OnStackFinished;
                    _oAPScom.OnNextStack -= _oAPScom_OnNextStack;
                    _oAPScom.DisposeEx();
                    _oAPScom = null;
                    MakePostMessage_WriteStackAll.Dispose();
                    MakePostMessage_FactoryReset.Dispose();
                    watch4DumpIfRunningTimer.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Writes the active program to the hand: its transition and output matrices, speed and the
        /// boost of both channels.
        /// </summary>
        public void WriteActiveProgramToHand()
        {
            SendTransitionMatrixToEmbedded();
            SendOutputMatrixToEmbedded(ACTIVE_PROG.CH1 == AufZu.AUF ? UseWhichChannelAndWhichButtonText.CH1_Oeffnen : UseWhichChannelAndWhichButtonText.CH1_Schliessen);
            _oAPScom.MaxSpeedSet(eDeviceCode.OBU1, (ushort)(ACTIVE_PROG.Geschwindigkeitsbegrenzung * 10.24));
            _oAPScom.BoostSet(eChannel.CH1, (ushort)ACTIVE_PROG.Boost_CH1);
            _oAPScom.BoostSet(eChannel.CH2, (ushort)ACTIVE_PROG.Boost_CH2);
        }

        /// <summary>All GARMENIX editors of the job (the tabs), in the order they were made.</summary>
        public garmenixEditors Editors
        {
            get { return _oGarmenixEditors; }
        }

        /// <summary>The MyoBoy of the tab (its signal display), set by the tab that has one.</summary>
        public MELTAZA.Galmevia.UICtrls.MyoBoy.MyoBoy MyoBoy
        {
            get { return _oMyoBoy; }
            set { _oMyoBoy = value; }
        }

        /// <summary>The speed function check box, shared by all tabs.</summary>
        public System.Windows.Forms.CheckBox CheckBoxAktivModus
        {
            get { return _oCheckBoxAktivModus; }
            set { _oCheckBoxAktivModus = value; }
        }

        /// <summary>A fractional hand value as a number of steps of the 1/1024 scale.</summary>
        public static int ToInt(short fractional)
        {
            return fractional;
        }

        /// <summary>
        /// Reads the active program, the selections and the Bluetooth device (into the port settings)
        /// back from the job's data blob, as SetActiveProgramToDataBlob wrote them. A job without a
        /// stored program keeps the current one.
        /// </summary>
        public bool GetActiveProgramFromDataBlob()
        {
            _oAPScom.MelriRex_BTname = (string)MyDataBlob.GetJobValue("BluetoothName", _oAPScom.MelriRex_BTname);
            _oAPScom.MelriRex_BTaddress = (string)MyDataBlob.GetJobValue("BluetoothAddress", _oAPScom.MelriRex_BTaddress);
            if (!MyDataBlob.JobValueExists("ACTIVE_PROG"))
                return false;

            ACTIVE_PROG = ProgDeserializer(ACTIVE_PROG);
            dTransitionMatrix = (int[,])ACTIVE_PROG.TransitionMatrix.Clone();
            UseStandardProgs = (bool)MyDataBlob.GetJobValue("Selector_S_or_F_PROGS", UseStandardProgs);
            UseCocontraction = (bool)MyDataBlob.GetJobValue("Selector_Use_CoCo", UseCocontraction);
            UseActiveModus = (bool)MyDataBlob.GetJobValue("Selector_ActiveModus", UseActiveModus);
            UseAlleAnzeigen = (bool)MyDataBlob.GetJobValue("Selector_AlleAnzeigen", UseAlleAnzeigen);
            Performance_CH1 = (PatientSignalPerformance)Convert.ToInt32(MyDataBlob.GetJobValue("Performance_CH1", (int)Performance_CH1));
            Performance_CH2 = (PatientSignalPerformance)Convert.ToInt32(MyDataBlob.GetJobValue("Performance_CH2", (int)Performance_CH2));
            return true;
        }

        /// <summary>
        /// Puts the active program into the communication buffer (the reverse of
        /// UpdateOBProgramFromCommunicationValues): the transition matrix as target states (a 0 entry
        /// is the state itself, any other entry is the target plus one), the hand's program number
        /// and the two feedback sounds (byte 1 for CH1, byte 0 for CH2).
        /// </summary>
        public bool RefreshCommunicationValuesFromOBProgram()
        {
            if (_oAPScom == null || _oAPScom.Buffer.byaSTM == null)
                return false;

            int k = 0;
            for (int i = 0; i < nEvents; i++)
                for (int j = 0; j < nStates; j++)
                    _oAPScom.Buffer.byaSTM[k++] = (byte)(ACTIVE_PROG.TransitionMatrix[i, j] == 0 ? j : ACTIVE_PROG.TransitionMatrix[i, j] - 1);
            _oAPScom.Buffer.unDeviceProgrNr = (ushort)ACTIVE_PROG.Steuerungsmethode;
            _oAPScom.Buffer.byaFeedbStates[1] = (byte)ACTIVE_PROG.SoundOnSwitching_CH1;
            _oAPScom.Buffer.byaFeedbStates[0] = (byte)ACTIVE_PROG.SoundOnSwitching_CH2;
            return true;
        }
    }
}
