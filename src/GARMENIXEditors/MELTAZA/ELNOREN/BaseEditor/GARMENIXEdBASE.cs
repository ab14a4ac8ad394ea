using System;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using System.IO;
using MELTAZA.Galmevia.RalleRex;
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.Galmevia.OBUIWizard;

using MELTAZA.Galmevia.OBComParser;
using MELTAZA.Galmevia.MelriRex;
using MELTAZA.Galmevia.OBUIBatteryState;
using MELTAZA.Galmevia.OBUIWRCtrl;
using MELTAZA.Galmevia.OBUISliders;
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.ELNOREN.Data;
using MELTAZA.Galmevia;
using MELTAZA.ELNOREN.BaseEditor;
using MELTAZA.ELNOREN.Forms.Controls;

namespace MELTAZA.ELNOREN.BaseEditor
{
    /// <summary>
    /// Diese Klasssse LEITET UNMITTELBAR von Control ab und besitzt
    /// die ERWEITERUNGEN für Galmevia-API-Aufrufe.
    /// Sie ist von den GARMENIXEditors abgeleitet.
    /// </summary>
    public partial class GARMENIXEdBASE : BaseTab, ICustomComLayer, ICommonCustomComLayer, IFapiValueExchange
    {
        /// <summary>
        /// Keine spezielle EDITOR-Windowsgröße
        /// </summary>
        public const int NominalEditorWidth = 1016;
        /// <summary>
        /// Keine spezielle EDITOR-Windowsgröße
        /// </summary>
        public const int NominalEditorHeight = 655;

        public const int NominalApplicationWidth = 1024;
        /// <summary>
        /// Keine spezielle Application-Windowsgröße
        /// </summary>
        public const int NominalApplicationHeight = 768;


        public const double dVMAX = 1.8;
        /// <summary>
        /// This is 1.5 / 1.8, the same level as HIGH = 1536 out of 1843. dLOW is 1.0 / 1.8 and dON
        /// is 0.55 / 1.8.
        /// </summary>
        public const double dHIGH = 0.8333333333333333;       // 0.8333333 HIGH ist relativ die Hälfte des Gesamtbereiches
        public const double dLOW = 0.5555555555555556;        // 0.5555555 LOW  ist nahezu die direkt Hälfte des Gesamtbereiches
        public const double dON = 0.3055555555555556;         // 0.3055555 ON   ist noch ein ganzes Stückchen weiter unten.


        public const int nStates = 2;                // für matrizen, wer als erstes rot/blau werden soll ist in eine matrixansteuerung noch nicht definiert.
        public const int nEvents = 7;				// Anzahl der möglichen Fälle für Event
        public const int nSwitches = 13;				// Anzahl der möglichen StateMatrix

        public const int MAX_STANDARD_PROGS = 5;
        public const int MAX_FAVORITE_PROGS = 256;

        // Hilfsparameter zur Festlegung der zu verwendenden Zeiten und Schwellen auf AVR-Seite
        // Falls die im Framework festgelegte Auflösung von 1/1843 geändert werden soll,
        // muss auch der folgende Block geändert werden
        public const short c1_00 = (short)0x0400;   // = 1024
        public const short c0_50 = (short)0x0200;   // = 512
        public const short c0_25 = (short)0x0100;   // = 256
        public const short c0_125 = (short)0x0080;  // = 128
        public const short c0_0625 = (short)0x0040; // = 64
        public const short c0_03125 = (short)0x0020;   // = 32
        public const short c0_015625 = (short)0x0010;
        public const short c0_0078125 = (short)0x0008;
        public const short c0_00390625 = (short)0x0004;
        public const short c0_001953125 = (short)0x0002;
        public const short c0_0009765625 = (short)0x0001;

        public const short c2_00 = (short)0x0800;
        public const short c1_00F = (short)0x0400;
        public const short c1_25F = (short)0x500;  // = 1280
        public const short c0_80F = (short)0x333;  // = 819
        public const short c0_10F = (short)0x066;  // = 102
        public const short c0_4737F = (short)0x1E5; //  = 485
        /// <summary>
        /// 0x233 is 563, so 563 / 1024 ≈ 0.55. The other decimal constants here are likewise
        /// rounded down from value × 1024.
        /// </summary>
        public const short c0_55 = (short)0x233;  // = 563
        public const short c0_60 = (short)0x266;  // = 614
        public const short c0_35 = (short)0x166;  // = 358
        public const short c0_875 = (short)0x37F;  // = 895
        public const short c0_65 = (short)0x29A;  // = 666
        public const short c4_00 = (short)0x1000;  // = 4096
        public const short c5_00 = (short)0x1400;  // = 5120


        public const short VON = c0_55;		// = 563
        public const short VOFF = c0_35;	// = 358
        public const short VLOW = c1_00;	// = 1024
        /// <summary>
        /// 1024 + 512 = 1536, which stands for 1.5 in the 1/1024 scale.
        /// </summary>
        public const short VHIGH = (short)(c1_00 + c0_50);	// = 1536
        /// <summary>
        /// 1843 steps over 1.8 V is about 1024 steps per volt, which is why c1_00 = 1024 stands for
        /// 1.0.
        /// </summary>
        public const short VMAX = 1843;	// = 1843


        /// <summary>
        /// This is the fixed-point value that corresponds to FULLRANGE_Value volts. Changing one of
        /// the two means changing the other as well.
        /// </summary>
        public const short FULLRANGE_FractionalValue = VMAX;

        public const double FULLRANGE_Value = 1.8;   //wert in Volt. Muss zu FULLRANGE_FractionalValue passen. 

        /// <summary>
        /// 55.5555 is 100 / 1.8. It turns volts into percent of the 1.8 V range.
        /// </summary>
        public const double fuscale = 55.55555555555556; //Wert damit die darstellung korrekt ist



        public const short HIGH = (short)(c1_00 + c0_50);	// = 1536
        public const short LOW = c1_00;	// = 1024

        public const short ON = (short)(c0_55);		        // = 563

        public const short Kein = 0;	//Switchmatrix
        
        
        public const short MyoBoy_Fullrange = 255;

        public System.Diagnostics.TextWriterTraceListener tr1;
        public static TelroDexDlg m_oWizardDlg;
        private int m_nWizardFixedWidth;

        #region Felder #

        public static string encryptedUserName = "";

        #endregion

        public static System.ComponentModel.IContainer components2;
        private ContextMenuStrip mnuStripEditor;
        private OBMenuStripItem fileToolStripMenuItem;
        private OBMenuStripItem importExportToolStripMenuItem;
        private OBMenuStripItem importMyoSignalsToolStripMenuItem;
        private OBMenuStripItem exportMyoSignalsToolStripMenuItem;
        private string m_strTabName;
        private string m_strTabBtnCaption;
        /// <summary>
        /// Translationcode für den Default-Text
        /// </summary>
        private int m_nTabBtnTranslationCode;
        /// <summary>
        /// die eine und einzige EditorStatusTask, so dass nur ein Tab auf einmal arbeiten kann
        /// </summary>
        private static garmenixEditors _oGarmenixEditors;

        /// <summary>
        /// forcing pattern to factory reset base on smart menu entry-point for DEMO version
        /// </summary>
        public static bool ForceFactoyResetbyEmbeddedError = false; //only for factory guys - deactivated for DEMO version;

        /// <summary>
        /// <para> Es muss eine globale Verbindung geben, daher die static-Ausführung und auch	</para>
        /// <para> weil man bestimmte Radiobuttons an allen Platzen wirkungsgleich betätigen will.	</para>
        /// </summary>
        public static bool bConnectIt = false;
        public static bool bConnectAfterFirmwareupdate = false;
        /// <summary>
        /// <para>Um zu wissen ob ein Tab bereits geöfnnet ist.</para>
        /// </summary>
        public static int m_nTabCurrentlyOpened = -1;
        public static GARMENIXEdBASE m_oTabCurrentlyOpened = null;
        /// <summary>
        /// hier ist die zentrale Verbindung zu Protokollen der Hand, dazu gehört auch die Init-Routine für die Systemprogramme
        /// </summary>
        public static GARMENIXCommunication _oAPScom;
        /// <summary>
        /// this Adjust-Class regulates the control and its status of the editor-window-controls with respect to greater or smaller panels.
        /// </summary>
        public AdjustableControls _oAdjCtrls;

        public static string[] sysVersions = new string[1];
        public static string firmwarePackageVersion = "";

        /// <summary>
        /// primarily for actions especially for code that should be used only for the first
        /// start of the GARMENIXEditors
        /// </summary>
        public static bool AppIsNewlyStarted = false;
        public static int dummy = 0;


        /// <summary>
        /// little funny hard-coding sign
        /// </summary>
        public static string tallezo = "TallezoVerstohlen";
        public static bool UseDebug = false;
        public static bool UseDefaultTranslationValues = false;
        public static bool EnableAllWithoutProsthesisConnected = false;
        /// <summary>
        /// For any one who wants to try GARMENIX1/2 without hand
        /// </summary>
        public static bool OhneHand = false;

        /// <summary>
        /// Because some project leaders decides following: "Life-Command should be removed"
        /// we need to switch off this communication ore not if they change the minds ;-)
        /// </summary>
        public static bool NoLifeCommand = false;

        /// <summary>
        /// Appends all logging states of message concerning communication activitie to the log files
        /// </summary>
        public static bool AppendToLog = true;

        /// <summary>
        /// used for timing by thread communication
        /// </summary>
        public static bool SleepInComm = false;

        /// <summary>
        /// used to suspend timer for TMEM monitoring
        /// </summary>
        public static bool suspendTimerTMEMUpdate = false;

        /// <summary>
        /// used for immediately switched parallel working program to verify adequacy between
        /// the current programs on memory like stamdard or favorits and
        /// the fully customized possibilities like following programs to handle by embedded
        /// 0x00 Not Alternate-Program, Standard-Programm can be selected
        /// 0x01 Not Alternate-Program, Favorit-Programm can either be selected at the framework or verified by the embedded program
        /// otherwise 0xFFhh until hh is each one of 256 Favorits Programs.
        /// </summary>
        public static int AlternateProgram = 0x00;

        /// <summary>
        ///represents the assembled state of the PRG-File
        /// </summary>
        public static bool MyoGraphRuns = false;

        /// <summary>
        /// Provides restart of MyoGraph because of customization --->automatically start if doing a check at nterval for a custom program isntead of an standard program
        /// <seealso cref="MELTAZA.ELNOREN.Graph.MyoGraph "/>
        /// </summary>
        public static bool RestartMyograph = false;

        #region Fields for Translation #

        /// <summary>
        /// These static strings only serve for the time until Translationtable
        /// has been read, i.e. a textoutput can be placed in the 
        /// ConstructorPart of the Editor but not the translation
        /// therefore this string is used prior to translation.
        /// Therefore it take the preinitialized value.
        /// The second application is TMEM info about connection state.
        /// </summary>
        public static string strDisconnect = "Disconnect"; //26001
        public static string strConnect = "Connect"; //26000
        public static string strDisconnected = "Disconnected"; //31036
        public static string strConnected = "Connected"; //31035
        public static string strConnecting = "Connecting..."; //31038
        public static string strDisconnecting = "Disconnecting..."; //31037
        public static string strCancel = "Cancel";
        public static string strOk = "Ok";
        public static string strFileExists = "already exists. Confirm overwrite ?";
        public static OBLog m_oLog = null;
        private static bool m_bDummy = false;
        #endregion

        /// <summary>
        /// Programm öffnen ?
        /// </summary>
        public static bool IsNeueAufgabe = false;
        /// <summary>
        /// needed by garmenixSelection to hold the local status of this function
        /// </summary>
        public static bool UseFavoriteProgs = false;
        /// <summary>
        /// needed by garmenixSelection to hold the local status of this function
        /// </summary>
        public static bool UseStandardProgs = false;
        /// <summary>
        /// Use cocontraction checkbox
        /// </summary>
        public static bool UseCocontraction = false;
        /// <summary>
        /// Use AktivModus checkbox
        /// </summary>
        public static bool UseActiveModus = false;
        /// <summary>
        /// Use Alle anzeigen checkbox
        /// </summary>
        public static bool UseAlleAnzeigen = false;

        public static PatientSignalPerformance Performance_CH1 = PatientSignalPerformance.unknown;
        public static PatientSignalPerformance Performance_CH2 = PatientSignalPerformance.unknown;
        public static byte AmputationSide = (byte)BaseEditor.GARMENIXEdBASE.Seite.Left;
        public static double dummyADC2Voltage_Factor = 1.0;
        public static double dummyADC2Voltage_Offset = 0.0;

        /// <summary>
        /// set when Fabrikresetb is requested: by SetDefaultProgramsToResetTask and EditorbasePrgTask
        /// </summary>
        public static bool bFactoryResetRequested = false;
        /// <summary>
        /// Is set to true when ACTIVPROG is set true and Steuerungsmethode is potentially changable to customized
        /// </summary>
        public static bool IsCustomizedSteuermethode = false;
        /// <summary>
        /// Is set to true when ACTIVPROG is set true and Steuerungsmethode is potentially changable to customized
        /// </summary>
        public static bool IsCustomizedUmschaltmethode = false;
        /// <summary>
        /// Is  true when ACTIVPROG is (re-)built from default program(s)
        /// </summary>
        public static bool IsFirstRunToCheckOnCustomization = true;


        public static string[] versions = new string[2];


        private static System.Timers.Timer watch4DumpIfRunningTimer;
        private static System.Timers.Timer MakePostMessage_WriteStackAll;
        private static System.Timers.Timer MakePostMessage_FactoryReset;
        private static long validblockscnt = 0;
        private static long oldvalidblockscnt = 0;
        /// <summary>
        /// Can only take one of <B>GARMENIXModeRunStatus</B>enum states at the same time.
        /// </summary>
        public static GARMENIXModeRunStatus GARMENIXRunMode = GARMENIXModeRunStatus.Connecting;
        /// <summary>
        /// We bring them to here to be easier to use especially in tasking part.
        /// </summary>
        public static string[] GARMENIXEditorNames = new string[15];
        /// <summary>
        /// ErrorDump ERROR-DUMP REQUEST. see <B>DebugDumpEnable(int i) </B>
        /// </summary>
        /// 
        public static byte ErrorDump = 0x00;

        /// <summary>
        /// ErrorDump ERROR String
        /// </summary>
        public byte[] ErrorDumpBitmask = new byte[65535];

        /// <summary>
        /// ErrorDump ERROR-DUMP REQUEST. see <B>DebugDumpEnable(int i) </B>
        /// </summary>
        /// 
        public static string[] ErrorDumpText = new string[8];
        /// <summary>
        /// ErrorDump ERROR-DUMP REQUEST. see <B>DebugDumpEnable(int i) </B>
        /// </summary>
        /// 
        public static string StartDumpText = "end DEBUG Dump";
        /// <summary>
        /// ErrorDump ERROR-DUMP REQUEST. see <B>DebugDumpEnable(int i) </B>
        /// </summary>
        /// 
        public static string StopDumpText = "start DEBUG Dump ";
        /// <summary>
        /// used to get the info about the string
        /// </summary>
        public static string strBatteryStatus = "Battery State";
        /// <summary>
        /// used to get the info about the string
        /// </summary>
        public static string strtoolTipActiveModus = "Speed function";
        /// <summary>
        /// used to get the info about the string
        /// </summary>
        public static string strLoadingBaseData = "Loading Baseclass-Data";
        /// <summary>
        /// used to get the info about the string
        /// </summary>
        public static string strProgram = "Program: ";
        /// <summary>
        /// used to get the info about the string
        /// </summary>
        public static string strUmschaltMethode = "; Switch-Method: ";
        /// <summary>
        /// used to get the info about the string
        /// </summary>
        public static string strSelUmschaltMethode = " ";

        /// <summary>
        /// Used to translate
        /// </summary>
        public static string strVerbindungTab;  //26001" ==> 16001
        /// <summary>
        /// Used to translate
        /// </summary>
        public static string strMyoTestTab;  //31001"
        /// <summary>
        /// Used to translate
        /// </summary>
        public static string strSetupTab = "Setup-Tab";  //31005"
        /// <summary>
        /// Used to translate
        /// </summary>
        public static string strSelektionTab = "Selektion-Tab";  //31030"
        /// <summary>
        /// Used to translate
        /// </summary>
        public static string strCustomizingTab = "Customizing-Tab";  //31040"
        /// <summary>
        /// How the application call themself
        /// </summary>
        public static string strGARMENIXUserText = "GARMENIX-user";
        /// <summary>
        ///Title for saving and loading 
        /// </summary>
        public static string strSignalSaveOpenTitle;
        /// <summary>
        ///Subtitle for saving and loading 
        /// </summary>
        public static string strSignalSaveOpenSubTitle;

        /// <summary>
        /// Subtitle for definition od 'Customized'
        /// </summary>
        public static string strCustomized = "Custom";

        /// <summary>
        /// Title for Program
        /// </summary>
        public static string strProgramTitle = "Program";

        /// <summary>
        /// displays opacity values when debugging
        /// </summary>
        public static double lastOpacity = 0.0;

        /// <summary>
        /// describes wether a wizard with minimal ColorMatrix is currently in use or not
        /// here declared for general decision in GARMENIXEdSetup, GARMENIXEdMyoTest, GARMENIX1
        /// </summary>
        public static bool WizardInUse = false;

        // These are Flags to track state in Run-Method of GARMENIXEditors.
        public static bool EdGARMENIXMyoTestIsLoaded = false;
        public static bool EdGARMENIXCustomizingIsLoaded = false;
        public static bool EdGARMENIXSelectionIsLoaded = false;
        public static bool EdGARMENIXSetupIsLoaded = false;
        public static bool EdGARMENIXConnIsLoaded = false;


        #region Deklarationen #

        public static Color[] SignalsColorMap = new Color[8];

        #region TMEM Block #

        //0001-0064
        //0065-0100
        //0101-0128
        //0129-0256
        //0257-0384 CRC fuer TMEM
        //0385-0512
        //0513-0640 CRC fuer TMEM
        //640-1024  reserve

        public static stTMEM1 TMEM1;

        public static string StringBufTMEM = "";
        /// <summary>
        /// 64 data bytes for one TMEM block plus one spare byte, which is never filled when the
        /// blocks are written.
        /// </summary>
        public static byte[] ByteArrayTMEM = new byte[64 + 1];
        public static byte[] byReadTMEMArray = new byte[256];
        public static long loReadTMEMArrayIdx = 0;
        public static bool WriteTMEMPending = false;
        public static bool ReadTMEMPending = false;
        public static bool TMEM_IsAlreadyRead = false;
        public static int FactoryResetPending = 0;
        public static string BluetoothIDOfTMEM = "";
        public static string BluetoothNameOfTMEM = "";
        public static string DatetimeOfTMEM = "";
        public static string ProgKeyOfTMEM = "";
        public static string ProgramNameOfTMEM = "";
        public static string CompanyNameOfTMEM = "";
        public static string UserNameOfTMEM = "";
        public static string PatientNameOfTMEM = "";

        public static string BluetoothIDNow = "";
        public static string BluetoothNameNow = "";
        public static string DatetimeNow = "";
        public static string ProgKeyNow = "";
        public static string ProgramNameNow = "";
        public static string CompanyNameNow = "";
        public static string UserNameNow = "";
        public static string PatientNameNow = "";
        #endregion TMEM

        /// <summary>
        /// Hauptumsetzungsmatrix im Arbeitsbereich zwischen Eingang und Zustand zeigt die maximal erlaubten Übergänge der STATES.
        /// Die Umsetzung der einzelnen Zustände wird im Grundprogramm zur Laufzeitberechnung verwendet. 
        /// </summary>
        public static int[,] dGUIConversionMatrix = new int[nStates, nEvents];

        /// <summary>
        /// Hauptumsetzungsmatrix im Arbeitsbereich zwischen Eingang und Zustand zeigt die maximal erlaubten Übergänge der STATES.
        /// Die Umsetzung der einzelnen Zustände wird im Grundprogramm zur Laufzeitberechnung verwendet. 
        /// </summary>
        public static int[,] dTransitionMatrix = new int[nStates, nEvents];
        /// <summary>
        /// Hauptumsetzungsmatrix im Arbeitsbereich zwischen Eingang und Zustand zeigt die maximal erlaubten Übergänge der STATES.
        /// Die Umsetzung der einzelnen Zustände wird im Grundprogramm zur Laufzeitberechnung verwendet. 
        /// </summary>
        public static int[][,] PresetTransitionMatrix = new int[4][,];
        /// <summary>
        /// Die Ausgangsmatrix zeigt an, was mit dem SwitchMatrix in der jeweiligen Zuständen bezüglich Ansteuerung passiert.
        /// sie muss in Abhängigkeit von LOCKS harmonisiert werden.
        /// DAS HEISST: SOBALD ein SWITCH = closed oder open erreicht ist,
        /// oder nur teilweise hier eigetragen wird, muss die LOCKmatrix auch zwingend geöffnet sein 
        /// und wird auch geöffnet.
        /// </summary>
        public static byte[,] dOutputMatrix = new byte[2, nSwitches];


        //Tabelle: (Der Kanal ist belegt oder frei.) 			
        /// <summary>
        /// DetectMatrix
        /// Tabelle der zulässigen Zustände zeigt, wer von den beiden Kanälen nicht frei sein soll (sondern belegt). 
        /// Sie ist in der GARMENIXEdBase zu definieren, da sie von jedem verwendet wird.
        /// </summary>
        public int[,] a = new int[3, 7];

        /// <summary>
        /// DetectMatrix
        /// Tabelle der zulässigen Zustände für die Ausgänge des Systems
        /// in demem teilbelegte und volle korrekte Belegung eingetragen wird.
        /// Sie ist in der GARMENIXEdBase zu definieren, da sie von jedem verwendet wird.
        /// </summary>
        public int[,] b = new int[3, 7];

        /// <summary>
        /// DetectMatrix
        /// Tabelle der EVENTS, wie stark der Eingang Signale sind (ER) 
        /// </summary>

        public int[,] z = new int[4, 7];

        /// <summary>
        /// DetectMatrix
        /// Tabelle der STRATEGIES, welche SwitchMatrix bestimmt die Eigenschaft des Events
        /// hier durch Bit-Code mit verschiedenen Werten.
        /// </summary>
        public int[,] I = new int[10, 10];


        /// <summary>
        /// We bring this array to here for the fact that 10 Elements
        /// </summary>
        public static string[] dsSwitches = new string[15];

        #endregion
        #region Adapter auf Hardware #

        private static Transformer _oTransformerCH1;
        private static Transformer _oTransformerCH2;

        #endregion

        public static ProgramsGroup ProgFoundInProsthesis;
        public static ProgramsGroup FavoritFoundInProsthesis;

        /// <summary>
        /// Single instance
        /// </summary>
        public static ILibraryValueSet Programs;

        /// <summary>
        /// Returns a list of the value sets found for a type.
        /// </summary>
        public IList<ILibraryValueSet> returnedLibraryValueSetsForType;
        /// <summary>
        /// The selected value set note
        /// </summary>
        private ILibraryValueSet selectedLibraryValueSet;
        /// <summary>
        /// Lookup table for type -> assembly
        /// </summary> 
        Hashtable typeAssemblies;



        /// <summary>
        /// This size has to stay in step with MAX_STANDARD_PROGS, which is the count passed to the
        /// standard comparison.
        /// </summary>
        public static OBProgram[] STANDARD_PROGS = new OBProgram[MAX_STANDARD_PROGS];

        /// <summary>
        /// Holds up to 256 favourites. FuzzyCompareProgram2ActiveProgram is called with
        /// MAX_FAVORITE_PROGS, so the whole table is searched.
        /// </summary>
        public static OBProgram[] FAVORITE_PROGS = new OBProgram[MAX_FAVORITE_PROGS];
        public static OBProgram ACTIVE_PROG = new OBProgram();
        public static OBProgram TEMP_PROG = new OBProgram();

        public static string[,] SignalTypeFilterPrograms = new string[6, 3]
	{		
		{"Standard"					  		,"1x, W/ OH", "IO"		},	//1
		{"long-open"					   	,"2x, M/OD+OH", "IOIO"	},	//2
		{"4-Channel "					   	,"2x, W/ OD", "III"		},	//3
		{"Cocontraction "				  	,"2x, W/ OD", "IIIO"	},	//4
		{"Impuls blue"					  	,"3x, M/OD+OH", "IOOO"	},	//5
        {"Impuls red"						,"3x, M/OD+OH", "IOOO"	}	//6


	};
        public static string[,] SignalTypeFilterUmschalt = new string[7, 3]
	{		
		{"n/a"								, "", "OO" },	//0	
		{"Long-open"					   	,"1x, M/OD+OH", "IOIO" },	//1
		{"4-Channel"					   	,"2x, W/ OD", "III" },	//2
		{"Cocontraction"				  	,"2x, W/ OD", "IIIO" },	//3
		{"Impuls blue"					  	,"3x, M/OD+OH", "IOOO" }, 	//4
		{"Impuls red"				      	,"3x, M/OD+OH", "IOOO" }, 	//5
		{"Custom"							,"", "" }	//6
	};
        /// <summary>
        /// which devices to be connected
        /// </summary>
        public static string[] connectionTooltipTexts = { "", "", "", "", "", ""
                                                        , "", "", "", "", "" };
        #region Fields Steuerungen

        public static int nTransition;
        private static byte nState = (byte)0x00;	//Lateral aus. HMI 2.Feld Wert nur zum Test. 
        private static byte nStateDemanded = (byte)0x00;
        private static int nSignal1;
        private static int nSignal2;

        public static byte nBattState = (byte)BaseEditor.GARMENIXEdBASE.Seite.Right;

        private static byte _ele1 = 0;
        private static byte _ele2 = 0;

        private static byte HandFarbeDirectionNibble = (byte)0x04;					//Cocontraktion initial auf zu
        /// <summary>
        /// ToInt(c0_03125) gives 32 steps, which is 1/32 of full scale on the 1024 scale.
        /// </summary>
        private static int _nHABALK = ToInt(c0_03125);				//0.03125	//Habalk normalerweise bei wenigstens 20.0 mSec / dAufnahmeZ.3mc = 16,5959, also 5.3818	

        // Variable für eine fehlertolerante Programmzustandsmaschine
        /// <summary>
        /// hold the last HEX from the communication
        /// </summary>
        private static byte LastErrorDump = (byte)0x00;
        /// <summary>
        /// So once a time happened an active ERRDUMP stays active until following point in:
        ///   -read THE state of colored hand                 or    
        ///   -set THE state of colored hand              from false ==> true although there haven't been an second ErrorDump command
        /// </summary>
        private static bool ErrorIsActive = false;
        private static byte OldHandFarbeDirectionNibble = (byte)0x04;	//	Zustand EINMAL Cocontraaktion initial
        private static byte _nNewState = (byte)0x00;				//WirkStatus wird neu gesetzt immer erstmal nach außen lateral sonst Neutral

        #endregion

        #region ErrorArray

        public static byte[] byReadErrorArray = new byte[10];
        public static long loReadErrorArrayIdx = 0;
        public static bool ReadErrorPending = false;

        #endregion

        private System.Windows.Forms.Timer MyoViewTimer;
        private static System.Windows.Forms.DomainUpDown _oNeutalPosTimer;
        private static SwitchMatrix.SwitchMatrixCtrl _oSwitchMatrix;
        private static byte nStateSet = 0xff;
        private static bool nStateSetIsReceived = true;
        private System.Windows.Forms.ImageList _oEMGIcon;
        private System.Windows.Forms.Button _obuMatrixState;
        private MELTAZA.Galmevia.OBUISliders.OBBoostCtrl _oBoostSliders;
        private MELTAZA.Galmevia.OBUISliders.OBStdSlider _oSpeedSlider;
        private bool steuerCustomValuesChangedthisLocal = false;




        /// <summary>
        /// Status window in mid where current programm, last communication activities, etc. becomes written in
        /// </summary>
        private System.Windows.Forms.Label _olblStackInfo;
        private MELTAZA.Galmevia.MelriRex.StdConAnimation _ostdConAnimation1;
        private System.Windows.Forms.ProgressBar _oConnectionProgressBar;
        private System.Windows.Forms.Button _oButtonForceFactoyReset;

        /// <summary>
        /// entry point for debuggging functionality instead of file dialogs on this tab
        /// </summary>
        protected System.Windows.Forms.Button _oBtnDumpStart;

        private System.Windows.Forms.Button _oBtnSchliessenLateral;
        private System.Windows.Forms.Button _oBtnSchliessenSpitz;
        private System.Windows.Forms.Button _oBtnOeffnenSpitz;
        private System.Windows.Forms.Button _oBtnOeffnenLateral;


        private static MELTAZA.Galmevia.OBUIWRCtrl.WRCtrl _owrCtrl1;
        private static MELTAZA.Galmevia.OBUIWRCtrl.WRCtrl _owrCtrl2;
        private static MELTAZA.Galmevia.OBUIWRCtrl.WRCtrl _owrCtrl3;
        private static MELTAZA.Galmevia.OBUIWRCtrl.WRCtrl _owrCtrl4;

        private static System.Windows.Forms.Button _oBu2ELE;
        private static System.Windows.Forms.Button _oBuMultiGrip;
        private static System.Windows.Forms.Button _oBuVario;
        private static System.Windows.Forms.Button _oBuDouble;
        
        public System.Windows.Forms.Button _oBut_Assistent;
        private static System.Windows.Forms.CheckBox _oCheckBoxAktivModus;
        private System.Windows.Forms.Button _oBRueckmeldungSpitz;
        private System.Windows.Forms.Button _oBRueckmeldungLateral;
        /// <summary>
        /// spped button and all MyoBoy software _oMyoBoy.chart_MyoGraph
        /// </summary>
        private MELTAZA.Galmevia.UICtrls.MyoBoy.MyoBoy _oMyoBoy;


        public Form GetParentControl()
        {
            // This returns null when no owner form is stored under that key.
            return GetStateValue("CompatibilityOwnerForm") as System.Windows.Forms.Form;
        }

        /// <summary>
        /// Returns a list of properties for which there may be recent values representing the user's desired value.
        /// </summary>
        /// <returns>The list of recent properties associated with the class, or null if there are none.</returns>
        public override System.Collections.ArrayList RecentPropertiesRequired()

        {
            // Without a data blob there are no recent properties at all, and the base list is not
            // consulted either.
            if (MyDataBlob != null)
            {
                ArrayList prime = base.RecentPropertiesRequired();
                if (prime == null)
                {
                    prime = new System.Collections.ArrayList();
                }
                MELTAZA.ELNOREN.Data.PropertyDescriptor pd = new MELTAZA.ELNOREN.Data.PropertyDescriptor();

                pd.PropertyName = "BluetoothName";
                MELTAZA.ELNOREN.Data.PropertyDescriptor pd2 = new MELTAZA.ELNOREN.Data.PropertyDescriptor();
                pd2.PropertyName = "BluetoothAddress";


                prime.Add(pd);
                prime.Add(pd2);

                return prime;
            }

            return null;
        }


        public String GetTrans(long id, string sdeflt)
        {
            return GetTranslation(id, sdeflt);
        }


        /// <summary>
        /// A field-by-field copy. The strings and the sSwitches array are cloned and the matrices
        /// are copied element by element, so later edits to TEMP_PROG do not reach ACTIVE_PROG
        /// through shared arrays. This throws if any of the cloned strings is null.
        /// </summary>
        public void CopyACTIVE_PROGtoTEMP_PROG()
        {
            TEMP_PROG.ADC2Voltage_Factor = ACTIVE_PROG.ADC2Voltage_Factor;
            TEMP_PROG.ADC2Voltage_Offset = ACTIVE_PROG.ADC2Voltage_Offset;
            TEMP_PROG.Beschreibung = (string)ACTIVE_PROG.Beschreibung.Clone();

            TEMP_PROG.Boost_CH1 = ACTIVE_PROG.Boost_CH1;
            TEMP_PROG.Boost_CH2 = ACTIVE_PROG.Boost_CH2;

            TEMP_PROG.CH1 = ACTIVE_PROG.CH1;
            TEMP_PROG.CocoSchwelleCH1 = ACTIVE_PROG.CocoSchwelleCH1;
            TEMP_PROG.CocoSchwelleCH2 = ACTIVE_PROG.CocoSchwelleCH2;
            TEMP_PROG.DateAndTime = ACTIVE_PROG.DateAndTime;
            TEMP_PROG.Geschwindigkeitsbegrenzung = ACTIVE_PROG.Geschwindigkeitsbegrenzung;

            TEMP_PROG.InternalProgramName = (string)ACTIVE_PROG.InternalProgramName.Clone();
            TEMP_PROG.InternalProgramPriority = ACTIVE_PROG.InternalProgramPriority;
            TEMP_PROG.IsActive = ACTIVE_PROG.IsActive;
            TEMP_PROG.IsCoCoAble = ACTIVE_PROG.IsCoCoAble;
            TEMP_PROG.KeyName = (string)ACTIVE_PROG.KeyName.Clone();
            TEMP_PROG.LangesAufUmschaltzeit = ACTIVE_PROG.LangesAufUmschaltzeit;
            TEMP_PROG.MyoUmschaltzeit = ACTIVE_PROG.MyoUmschaltzeit;
            TEMP_PROG.NeutralPositionszeit = ACTIVE_PROG.NeutralPositionszeit;
            TEMP_PROG.ObereArbeitsbereichSchwelle_AUF_CH1 = ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH1;
            TEMP_PROG.ObereArbeitsbereichSchwelle_AUF_CH2 = ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH2;
            TEMP_PROG.ObereArbeitsbereichSchwelle_ZU_CH1 = ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH1;
            TEMP_PROG.ObereArbeitsbereichSchwelle_ZU_CH2 = ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH2;
            // OutputMatrix is indexed as 2 by nSwitches, the same shape as dOutputMatrix.
            for (int a = 0; a < 2; a++)
                for (int b = 0; b < nSwitches; b++)
                    TEMP_PROG.OutputMatrix[a, b] = ACTIVE_PROG.OutputMatrix[a, b];

            TEMP_PROG.puttime = ACTIVE_PROG.puttime;
            TEMP_PROG.RueckSchaltzeit = ACTIVE_PROG.RueckSchaltzeit;
            TEMP_PROG.Schwelle_2u4CH1 = ACTIVE_PROG.Schwelle_2u4CH1;
            TEMP_PROG.Schwelle_2u4CH2 = ACTIVE_PROG.Schwelle_2u4CH2;
            TEMP_PROG.Seite = ACTIVE_PROG.Seite;
            TEMP_PROG.SoundOnSwitching_CH1 = ACTIVE_PROG.SoundOnSwitching_CH1;
            TEMP_PROG.SoundOnSwitching_CH2 = ACTIVE_PROG.SoundOnSwitching_CH2;
            TEMP_PROG.sSwitches = (string[])ACTIVE_PROG.sSwitches.Clone();
            TEMP_PROG.Steuerungsmethode = ACTIVE_PROG.Steuerungsmethode;
            // TransitionMatrix is walked as nEvents by nStates, the reverse of the order in
            // dTransitionMatrix. This loop has to keep the shape OBProgram uses.
            for (int a = 0; a < nEvents; a++)
                for (int b = 0; b < nStates; b++)
                    TEMP_PROG.TransitionMatrix[a, b] = ACTIVE_PROG.TransitionMatrix[a, b];

            TEMP_PROG.Umschaltmethode = ACTIVE_PROG.Umschaltmethode;
            TEMP_PROG.UserNotes = (string)ACTIVE_PROG.UserNotes.Clone();
            TEMP_PROG.Version = (string)ACTIVE_PROG.Version.Clone();
        }



        /// <summary>
        /// The mirror image of CopyACTIVE_PROGtoTEMP_PROG. Both have to list the same fields, or
        /// restoring a program loses the ones that are missing.
        /// </summary>
        public void CopyTEMP_PROGtoACTIVE_PROG()
        {
            ACTIVE_PROG.ADC2Voltage_Factor = TEMP_PROG.ADC2Voltage_Factor;
            ACTIVE_PROG.ADC2Voltage_Offset = TEMP_PROG.ADC2Voltage_Offset;
            ACTIVE_PROG.Beschreibung = (string)TEMP_PROG.Beschreibung.Clone();

            ACTIVE_PROG.Boost_CH1 = TEMP_PROG.Boost_CH1;
            ACTIVE_PROG.Boost_CH2 = TEMP_PROG.Boost_CH2;

            ACTIVE_PROG.CH1 = TEMP_PROG.CH1;
            ACTIVE_PROG.CocoSchwelleCH1 = TEMP_PROG.CocoSchwelleCH1;
            ACTIVE_PROG.CocoSchwelleCH2 = TEMP_PROG.CocoSchwelleCH2;
            ACTIVE_PROG.DateAndTime = TEMP_PROG.DateAndTime;
            ACTIVE_PROG.Geschwindigkeitsbegrenzung = TEMP_PROG.Geschwindigkeitsbegrenzung;

            ACTIVE_PROG.InternalProgramName = (string)TEMP_PROG.InternalProgramName.Clone();
            ACTIVE_PROG.InternalProgramPriority = TEMP_PROG.InternalProgramPriority;
            ACTIVE_PROG.IsActive = TEMP_PROG.IsActive;
            ACTIVE_PROG.IsCoCoAble = TEMP_PROG.IsCoCoAble;
            ACTIVE_PROG.KeyName = (string)TEMP_PROG.KeyName.Clone();
            ACTIVE_PROG.LangesAufUmschaltzeit = TEMP_PROG.LangesAufUmschaltzeit;
            ACTIVE_PROG.MyoUmschaltzeit = TEMP_PROG.MyoUmschaltzeit;
            ACTIVE_PROG.NeutralPositionszeit = TEMP_PROG.NeutralPositionszeit;
            ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH1 = TEMP_PROG.ObereArbeitsbereichSchwelle_AUF_CH1;
            ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH2 = TEMP_PROG.ObereArbeitsbereichSchwelle_AUF_CH2;
            ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH1 = TEMP_PROG.ObereArbeitsbereichSchwelle_ZU_CH1;
            ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH2 = TEMP_PROG.ObereArbeitsbereichSchwelle_ZU_CH2;
            for (int a = 0; a < 2; a++)
                for (int b = 0; b < nSwitches; b++)
                    ACTIVE_PROG.OutputMatrix[a, b] = TEMP_PROG.OutputMatrix[a, b];

            ACTIVE_PROG.puttime = TEMP_PROG.puttime;
            ACTIVE_PROG.RueckSchaltzeit = TEMP_PROG.RueckSchaltzeit;
            ACTIVE_PROG.Schwelle_2u4CH1 = TEMP_PROG.Schwelle_2u4CH1;
            ACTIVE_PROG.Schwelle_2u4CH2 = TEMP_PROG.Schwelle_2u4CH2;
            ACTIVE_PROG.Seite = TEMP_PROG.Seite;
            ACTIVE_PROG.SoundOnSwitching_CH1 = TEMP_PROG.SoundOnSwitching_CH1;
            ACTIVE_PROG.SoundOnSwitching_CH2 = TEMP_PROG.SoundOnSwitching_CH2;
            ACTIVE_PROG.sSwitches = (string[])TEMP_PROG.sSwitches.Clone();
            ACTIVE_PROG.Steuerungsmethode = TEMP_PROG.Steuerungsmethode;
            for (int a = 0; a < nEvents; a++)
                for (int b = 0; b < nStates; b++)
                    ACTIVE_PROG.TransitionMatrix[a, b] = TEMP_PROG.TransitionMatrix[a, b];

            ACTIVE_PROG.Umschaltmethode = TEMP_PROG.Umschaltmethode;
            ACTIVE_PROG.UserNotes = (string)TEMP_PROG.UserNotes.Clone();
            ACTIVE_PROG.Version = (string)TEMP_PROG.Version.Clone();
        }

        /// <summary>
        /// Apart from returning the title, this updates the static strSignalSaveOpenTitle,
        /// strSignalSaveOpenSubTitle, strSelUmschaltMethode, IsCustomizedSteuermethode and both
        /// match results.
        /// </summary>
        public string SetProgramTitle()
        {
            string ProgramTitle = " ";

            string number = " ";


            // An inactive program gives a blank title. Any nonzero AlternateProgram gives
            // "Advanced" without the fuzzy comparison running, so ProgFoundInProsthesis and
            // FavoritFoundInProsthesis are not refreshed on that path.
            if (!GARMENIXEdBASE.ACTIVE_PROG.IsActive)
            {
                return " ";
            }
            else if (GARMENIXEdBASE.AlternateProgram != 0x00)
            {
                ProgramTitle = "Advanced";
                return ProgramTitle;
            }


            // Both tables are compared on every call, so the favourite result is up to date even
            // when the standard branch is the one taken.
            FuzzyCompareProgram2ActiveProgram(MAX_STANDARD_PROGS, false, out ProgFoundInProsthesis, GARMENIXEdBASE.STANDARD_PROGS);
            FuzzyCompareProgram2ActiveProgram(MAX_FAVORITE_PROGS, true, out FavoritFoundInProsthesis, GARMENIXEdBASE.FAVORITE_PROGS);


            // A standard match is used only when standard programs are enabled. Its YELLOW result
            // is enough here, while a favourite needs both YELLOW and BLUE to match.
            if ((UseStandardProgs) && (ProgFoundInProsthesis.YELLOW))
            {
                ProgramTitle = GARMENIXEdBASE.STANDARD_PROGS[ProgFoundInProsthesis.overall_bestmatch].InternalProgramName;
                GARMENIXEdBASE.strSignalSaveOpenTitle = ProgramTitle;
                GARMENIXEdBASE.IsCustomizedSteuermethode = false;
                // The program number is shown counting from 1, so overall_bestmatch 0 is displayed
                // as " 1 ".
                number = " " + (ProgFoundInProsthesis.overall_bestmatch + 1) + " ";
                if (ProgFoundInProsthesis.blue_bestmatch >= 0)
                {
                    // The switch method is named only when every entry matched, which is twice
                    // SwitchMatrix._nEvents. A partial match is shown as "Customized".
                    if (ProgFoundInProsthesis.blue_max == SwitchMatrix._nEvents * 2)
                    {
                        // The best-match index counts from 0 while SwitchMethod values count from
                        // 1, hence the + 1. A value matching no case leaves the subtitle as it was
                        // before.
                        switch (ProgFoundInProsthesis.blue_bestmatch + 1)
                        {
                            case (int)GARMENIXEdBASE.SwitchMethod.Vierkanal:
                                GARMENIXEdBASE.strSignalSaveOpenSubTitle = GetTranslation(3022, "4 Channel");
                                break;
                            case (int)GARMENIXEdBASE.SwitchMethod.Coco:
                                GARMENIXEdBASE.strSignalSaveOpenSubTitle = GetTranslation(3023, "Cocontraction") + "+" + GetTranslation(3028, "Timer");
                                break;
                            case (int)GARMENIXEdBASE.SwitchMethod.ImpulsCH1:
                                GARMENIXEdBASE.strSignalSaveOpenSubTitle = GetTranslation(3025, "Impuls blue")+ "+" + GetTranslation(3028, "Timer");
                                break;
                            case (int)GARMENIXEdBASE.SwitchMethod.ImpulsCH2:
                                GARMENIXEdBASE.strSignalSaveOpenSubTitle = GetTranslation(3026, "Impuls red") + "+" + GetTranslation(3028, "Timer");
                                break;
                            case (int)GARMENIXEdBASE.SwitchMethod.LangAuf:
                                GARMENIXEdBASE.strSignalSaveOpenSubTitle = GetTranslation(3024, "Long-open") + "+" + GetTranslation(3028, "Timer");
                                break;
                            case (int)GARMENIXEdBASE.SwitchMethod.unknown:
                                GARMENIXEdBASE.strSignalSaveOpenSubTitle = GetTranslation(3044, "Customized");
                                break;
                        }
                    }
                        else
                        {                           
                            GARMENIXEdBASE.strSignalSaveOpenSubTitle = GetTranslation(3044, "Customized"); 
                        }
                   
                }
                GARMENIXEdBASE.strSelUmschaltMethode = GARMENIXEdBASE.strSignalSaveOpenSubTitle;
            }
            else if ((FavoritFoundInProsthesis.YELLOW) && (FavoritFoundInProsthesis.BLUE))
            {
                ProgramTitle = GARMENIXEdBASE.FAVORITE_PROGS[FavoritFoundInProsthesis.overall_bestmatch].InternalProgramName;
                GARMENIXEdBASE.strSignalSaveOpenTitle = ProgramTitle;
                GARMENIXEdBASE.strSelUmschaltMethode = "";
            }
            else
            {
                ProgramTitle = GetTranslation(3044, "Customized");
                GARMENIXEdBASE.strSelUmschaltMethode = "";
            }

            // The switch-method line is added only for a standard program. The favourite and
            // customized branches clear strSelUmschaltMethode so that they show just the number
            // and name.
            if ((UseStandardProgs) && (GARMENIXEdBASE.strSelUmschaltMethode != ""))
                ProgramTitle = GARMENIXEdBASE.strProgram + number + ProgramTitle + System.Environment.NewLine + strUmschaltMethode + " " + strSelUmschaltMethode;
            else
                ProgramTitle = GARMENIXEdBASE.strProgram + number + ProgramTitle;

            return ProgramTitle;
        }


        #region GARMENIXEdBase static Commom Methods #

        // Die folgenden Routinen sollten in einem allgemeinen - global zur Verfuegung gestellten
        // Namespace - der eine Toolbox zur Verfuegung stellt, untergebracht werden.

        public static void ScanString(string s, out int a, out int b, out int c, out int d, out double e)
        {
            string str = s;
            string[] strresult;
            char[] charSeparators = new char[] { ' ' };
            strresult = str.Split(charSeparators);
            int.TryParse(strresult[0], out a);
            int.TryParse(strresult[1], out b);
            int.TryParse(strresult[2], out c);
            int.TryParse(strresult[3], out d);
            e = ToDouble(strresult[4], true);
        }


        /// <summary>
        /// Splits at '\0' and needs at least one separator, otherwise reading the second field
        /// throws.
        /// </summary>
        public static void ScanStringS(string s, out string a, out string b)
        {
            string str = s;
            string[] strresult;
            char[] charSeparators = new char[] { '\0' };
            strresult = str.Split(charSeparators);
            a = strresult[0];
            b = strresult[1];
        }

        /// <summary>
        /// Returns false when the stored checksum does not match the fields. The out fields are
        /// filled in either case, so the caller has to check the result before using them.
        /// </summary>
        public static bool ScanTMEMString(string s, out string UserName, out string CompanyName, out string ProgKey, out string Datetime, out string ProgramName)
        {
            byte chksum = 0x00;
            UserName = "";
            CompanyName = "";
            ProgKey = "";
            Datetime = "";
            ProgramName = "";
            string str = s;
            string[] strresult;
            int result;
            byte chkresult;
            int iret;

            char[] charSeparators = new char[] { '\0' };
            strresult = str.Split(charSeparators);
            result = strresult.Length;
            if (result > 0)
                byte.TryParse(strresult[0], out chksum);
            if (result > 1)
                Datetime = strresult[1];
            if (result > 2)
                ProgKey = strresult[2];
            if (result > 3)
                ProgramName = strresult[3];
            if (result > 4)
                CompanyName = strresult[4];
            if (result > 5)
                UserName = strresult[5];

            chkresult = 0;
            iret = 0;
            if (result > 6)
                result = 6;
            // Only fields 1 to 5 are summed. The '\0' separators add zero, so leaving them out
            // still matches the sum built in BuildTMEMString. Any text after the sixth separator,
            // such as trailing bytes from a read buffer, is ignored.
            for (int i = 1; i < result; i++)
            {
                string achar;
                achar = strresult[i];
                for (int j = 0; j < achar.Length; j++)
                {
                    char c;
                    c = achar[j];
                    // The sum passes through int and is truncated to a byte at every step. This
                    // reproduces the wrapping byte addition used in BuildTMEMString, so a sum of
                    // 300 becomes 44.
                    iret = chkresult + (int)c;
                    chkresult = (byte)iret;
                }
            }
            // If the text has fewer separators, the missing fields stay empty and only the fields
            // that are present are summed.
            if (chksum != chkresult)
                return false;

            return true;
        }


        /// <summary>
        /// The fields are joined in the order date/time, program key, program name, company, user,
        /// each ending in '\0', with the checksum placed in front.
        /// </summary>
        public static string BuildTMEMString(string UserName, string CompanyName, string ProgKey, string Datetime, string ProgramName)
        {
            byte chksum = 0x00;
            // The date/time and the other fields must not contain '\0', or the fields after it
            // shift on reading and the checksum no longer matches.
            string str = Datetime + '\0';
            str += ProgKey + '\0';
            str += ProgramName + '\0';
            str += CompanyName + '\0';
            str += UserName + '\0';

            chksum = 0;
            for (int j = 0; j < str.Length; j++)
            {
                // The checksum is the low byte of the sum of every char code after the checksum
                // field, separators included; the byte addition wraps modulo 256 silently.
                // Example: "A\0" gives 65 + 0 = 65, so the string becomes "65\0A\0".
                chksum += (byte)str.ToCharArray()[j];
            }
            // The checksum goes first, as a decimal string followed by '\0', because
            // ScanTMEMString reads field 0 as the checksum and the remaining fields in this order:
            // date/time, program key, program name, company, user.
            str = chksum.ToString() + '\0' + str;


            return str;
        }


        /// <summary>
        /// Blocks the UI thread until every block except the last has been acknowledged. Returns
        /// false on timeout, and blocks already written by then stay in the hand's memory.
        /// </summary>
        public bool WriteUnicodeStringToTMEM(string UserName, string CompanyName, string ProgKey, string Datetime, string ProgramName)
        {
            int ReadDataLength = 0;
            int byteidx;
            byte[] byWriteArray = null;
            byte[] byLastArray = null;
            // This is a budget of polling iterations rather than a time. It is shared by every
            // block of one call, and the real duration depends on how fast DoEvents returns.
            long loWriteTMEMArrayIdx = 1024 * 1024;

            StringBufTMEM = BuildTMEMString(UserName, CompanyName, ProgKey, Datetime, ProgramName);
            // The length is counted in UTF-8 bytes, not chars. A name with non-ASCII letters takes
            // more than one byte per char, so it can reach the 64-byte block limit sooner than its
            // char count suggests.
            ReadDataLength = System.Text.Encoding.UTF8.GetBytes(StringBufTMEM).Length;
            byteidx = 0;
            // The encoded string is written in at most four 64-byte blocks at offsets 0x00, 0x40,
            // 0x80 and 0xC0. Up to 256 bytes are stored, and anything beyond that is not written.
            for (int i = 0; i < 4; i++)
            {
                // Once 64 bytes or fewer remain, this is the last block. It is written with its
                // exact length and the loop ends without waiting for WriteTMEMPending to clear.
                if (ReadDataLength <= 64)
                {
                    // If the whole string fits in the first block, the bytes are encoded here
                    // directly. Otherwise the remaining tail is copied out of the array encoded
                    // earlier, starting at byteidx.
                    if (byWriteArray == null)
                        byLastArray = System.Text.Encoding.UTF8.GetBytes(StringBufTMEM);
                    else
                    {
                        byLastArray = new byte[ReadDataLength];
                        for (int j = 0; j < ReadDataLength; j++)
                        {
                            byLastArray[j] = byWriteArray[j + byteidx];
                        }
                    }

                    WriteTMEMPending = true;
                    _oAPScom.TMEM_write((byte)(i * 0x40), byLastArray);
                    break;
                }
                if (byWriteArray == null)
                    byWriteArray = System.Text.Encoding.UTF8.GetBytes(StringBufTMEM);

                // Each full block is copied into the shared ByteArrayTMEM buffer. The buffer is 65
                // bytes long, but only 64 of them are filled here.
                for (int j = 0; j < 64; j++)
                {
                    ByteArrayTMEM[j] = byWriteArray[j + byteidx];
                }
                WriteTMEMPending = true;
                _oAPScom.TMEM_write((byte)(i * 0x40), ByteArrayTMEM);

                byteidx += 64;
                ReadDataLength -= 64;
                // After each full block, the loop waits until the response handling clears
                // WriteTMEMPending, pumping the message queue so that response can arrive. The
                // counter gives about 1,048,576 DoEvents passes before the method returns false.
                while (WriteTMEMPending)
                {
                    Application.DoEvents();
                    loWriteTMEMArrayIdx--;
                    if (loWriteTMEMArrayIdx < 0)
                    {
                        return false;       // Timeout
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Returns false on timeout or on a checksum mismatch. On timeout the out fields are left
        /// empty.
        /// </summary>
        public bool ReadUnicodeStringFromTMEM(out string UserName, out string CompanyName, out string ProgKey, out string Datetime, out string ProgramName)
        {
            long loReadTMEMArrayIdx = 1024 * 1024;

            UserName = "";
            CompanyName = "";
            ProgKey = "";
            Datetime = "";
            ProgramName = "";
            StringBufTMEM = "";
            // The static read index is reset so the response handling can fill byReadTMEMArray
            // from the start. The local loReadTMEMArrayIdx declared above is only the timeout
            // counter and is unrelated to this one.
            GARMENIXEdBASE.loReadTMEMArrayIdx = 0;
            // Four blocks of 0x40 bytes are read at offsets 0x00 to 0xC0, which matches the layout
            // written by WriteUnicodeStringToTMEM, for 256 bytes in total.
            for (int i = 0; i < 4; i++)
            {
                // The flag is set before the request is sent, so the reply clears it.
                ReadTMEMPending = true;
                _oAPScom.TMEM_read((byte)(i * 0x40), 0x40);
                while (ReadTMEMPending)
                {
                    Application.DoEvents();
                    loReadTMEMArrayIdx--;
                    if (loReadTMEMArrayIdx < 0)
                    {
                        return false;       // Timeout
                    }
                }
            }
            // The whole 256-byte buffer is decoded, including any bytes past the stored string.
            // ScanTMEMString ignores them only when they come after the sixth '\0'.
            StringBufTMEM += System.Text.Encoding.UTF8.GetString(byReadTMEMArray);

            return ScanTMEMString(StringBufTMEM, out UserName, out CompanyName, out ProgKey, out Datetime, out ProgramName);
        }



        /// <summary>
        /// This is the decode and checksum half of ReadUnicodeStringFromTMEM, for when
        /// byReadTMEMArray has already been filled without sending read requests.
        /// </summary>
        public bool ConvertTMEMUnicodeString(out string UserName, out string CompanyName, out string ProgKey, out string Datetime, out string ProgramName)
        {
            // The buffer is appended to StringBufTMEM, not assigned. The caller has to clear
            // StringBufTMEM first, or the text left from earlier reads comes before the checksum
            // field and the check fails.
            StringBufTMEM += System.Text.Encoding.UTF8.GetString(byReadTMEMArray);

            return ScanTMEMString(StringBufTMEM, out UserName, out CompanyName, out ProgKey, out Datetime, out ProgramName);
        }


        // A = B x Z mit B als links angeordneter Matrix
        // mit  B als Matrix des Zustandes,
        //      Z als Matrix der Bewertung
        //      A als Matrix des erwarteten Neuzustandes.
        public bool MatrixLeftMultiply(ref double[,] a, ref double[,] b, ref double[,] z)
        {
            int zeilen;
            int elementZeilen;
            int elementSpalten;

            // Dimension 0 of a is the summation length and dimension 1 is the number of result
            // columns. b is rows by summation length, and z has to be preallocated with the size
            // of b's rows by a's columns.
            elementSpalten = a.GetLength(0);
            zeilen = a.GetLength(1);
            elementZeilen = b.GetLength(0);
            // If the shapes do not match, the method returns false and leaves z untouched.
            if (elementSpalten != b.GetLength(1))
                return false;
            if ((elementZeilen != z.GetLength(0)) || (zeilen != z.GetLength(1)))
                return false;
            for (int i = 0; i < zeilen; i++)
            {
                for (int j = 0; j < elementZeilen; j++)
                {
                    for (int k = 0; k < elementSpalten; k++)
                    {
                        // The first term overwrites z instead of adding to it, so z does not need
                        // to be cleared first. If the summation length is 0, z keeps its old
                        // contents.
                        if (k == 0)
                        {
                            z[j, i] = a[k, i] * b[j, k];
                        }
                        else
                        {
                            z[j, i] = z[j, i] + a[k, i] * b[j, k];
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// This is the same layout and the same checks as the double version. Integer products can
        /// overflow without any warning, because the code runs unchecked.
        /// </summary>
        public static bool MatrixLeftMultiply(ref int[,] a, ref int[,] b, ref int[,] z)
        {
            int zeilen;
            int elementZeilen;
            int elementSpalten;

            elementSpalten = a.GetLength(0);
            zeilen = a.GetLength(1);
            elementZeilen = b.GetLength(0);
            if (elementSpalten != b.GetLength(1))
                return false;
            if ((elementZeilen != z.GetLength(0)) || (zeilen != z.GetLength(1)))
                return false;

            for (int i = 0; i < zeilen; i++)
            {
                for (int j = 0; j < elementZeilen; j++)
                {
                    for (int k = 0; k < elementSpalten; k++)
                    {
                        if (k == 0)
                        {
                            z[j, i] = a[k, i] * b[j, k];
                        }
                        else
                        {
                            z[j, i] = (z[j, i] + a[k, i] * b[j, k]);
                        }
                    }
                }
            }

            return true;
        }
        #endregion



    }//class View

}
