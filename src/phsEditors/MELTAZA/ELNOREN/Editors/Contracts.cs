using System.Drawing;
using System.Windows.Forms;
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.RalleRex;


namespace MELTAZA.ELNOREN.Editors
{
    public interface IEditor4AdjCtrls
    {
        TelroDex
                                  Wizard { get; }
        MELTAZA.Galmevia.FAPIComLayer.FAPI
                              PHScom { get; }
        string MyName { get; }
        int TabCode { get; }
        phsEditors Editors { get; }
        phsEdBASE Editor { get; }
        System.Drawing.Rectangle EditorRectangle { get; }
        System.Drawing.Graphics EditorGraphics { get; }
        bool ValidWindow { get; }
        System.Drawing.Rectangle ClientRectangle { get; }
        bool CoCoEnable { get; }

        bool EMGCtrlDumpState { set; }
        bool Dumping { get; set; }
        string BtnDumpStartStopText { get; }
        bool DumpingToggle();
        byte ThresholdOnLoHiDefaultGet(MELTAZA.Galmevia.RalleRex.eKindOfThreshold eThreshold);
    }//endinterface


    // Contracts: Avoid circular Assembly Dependencies
    // Locating Shared Types makes Assembly chains unnecessary

    public interface IEditor4Wizard
    {
        /// <summary>
        /// The control returned here is what the wizard attaches to as its parent.
        /// </summary>
        Control GetParentControl();
        bool TabOpen(int nTabCode);
        int TabCode { get; }
        /// <summary>
        /// Records which tab and wizard state were used last.
        /// </summary>
        void WizardLastUsedSet(int nTabCode, eWizardState eState);
        /// <summary>
        /// Tells every editor, not only the current one, whether the wizard is active.
        /// </summary>
        void WizardActivatedSignal2AllEditors(bool bActive);
        string translate(int nCode);
        bool TwoChannelCtrlON();
        int TabCodeCurrentTab { get; }
        bool OBBA_inoperative { get; }
        bool OBBA_connected { get; }
        bool OBBA_bluetoothUP { get; }
        void OBBA_Connect();
        void OBBA_Disconnect();
        bool OBBA_DataDownloading { get; }
        void DoEvents();
        phsEditors Editors { get;}
        phsEdBASE Editor { get; }
        bool Dumping { get; set; }
        string BtnDumpStartStopText { get; }
        bool DumpingToggle();

        /// <summary>
        /// Both settings come from the MelriRex link, and this flag can be changed at run time.
        /// </summary>
        bool MelriRex_TryLastDeviceFirst { get; set; }
        string MelriRex_BTname { get; }

    }
    /// <summary>
    /// These states follow the order in which a link is set up: inquiry, then the dongle, then the
    /// call to the device.
    /// </summary>
    public enum eStateConnecting
    {
        eSc_Undefined = 0,

        eSc_Inquiry = 1,
        eSc_ConnDongle = 2,
        eSc_CallingDev = 3,
    }
    public enum eUIState
    {
        eUis_NODATA = 0,
        eUisDataOffline = 1,
        eUisDataOnline = 2,
    }
    /// <summary>
    /// Values 0 to 2 describe the link; values 3 and up are wizard steps shown once a link exists.
    /// </summary>
    public enum eWizardState
    {
        eWs_Closed = 0,
        eWs_Connecting = 1,
        eWs_Reconnecting = 2,

        eWsRenderEMG = 3,
        eWsSelSignals = 4,
        eWsSelDevices = 5,
        eWsSelStdProg = 6,
        eWsSetELEopt = 7,
        eWsSetGripforce = 8,
        eWsUploadProgram = 9,
        eWsTMEMwrite = 10,
        eWsTMEMread = 11,
        eWsReadALL = 12,
    }

    /// <summary>
    /// Holds the one link task the wizard is running, or nothing when it is idle.
    /// </summary>
    public enum eWizardTaskOnProgress
    {
        eWtop_doingNothing = 0,
        eWtopConnectionCancelling = 1,
        eWtopDisconnecting = 2,
        eWtopConnecting = 3,
    }//EoE


    public interface IProgramPlayer
    {
        eWizardState WizardState { get; }

        eSignalStrength SignalStrengthCh1 { get; }
        eSignalStrength SignalStrengthCh2 { get; }
        bool SignalStrengthCh1SelectionEnabled { get; set; }
        bool SignalStrengthCh2SelectionEnabled { get; set;}

        bool ShowAllSelectionEnabled { get; set; }
        bool ShowAll { get; }
        bool PSCselectionEnabled { get; set; }
        
        bool      DeviceSynchronized { get;}

        /// <summary>
        /// Each byte in the array is treated as one standard program entry for the selection
        /// control.
        /// </summary>
        void   PopulateProgramSelectionCtrl(byte[] byaStdPrograms);

        bool   LogPF { get; } 
        void   LogAny(string strMsg);
        /// <summary>
        /// With bNewLine the message ends its line; the single-argument overload omits this choice.
        /// </summary>
        void   LogAny(string strMsg, bool bNewLine);
    }

    public interface ITranslation
    {
        string translate(int nCode);
    }

    /// <summary>
    /// The tabs the program manager addresses by role: EdCmb is the one with the program selection
    /// (combo boxes, show-all box, program list), the selection tab.
    /// </summary>
    public enum eTabDesignations
    {
        EdCmb = Agreements.PHS_SELECTION_CODE,
    }

    /// <summary>
    /// The tags the editor gives the FAPI command stacks it starts (StackTag), to tell on finishing
    /// which of its own tasks a stack belonged to.
    /// </summary>
    public enum eStackTag
    {
        eStackTag_None = 0,
        eStackTag_Dumping = 1,
        eStackTag_DumpStop = 2,
        eStackTag_ProgramLoadSetup = 3,
    }

    /// <summary>
    /// Marks an editor that stands for a device (phsEdBASE, the hand); nothing is asked of it.
    /// </summary>
    public interface IDevice
    {
    }

}//EoN

namespace MELTAZA.Galmevia.phsCommon
{
    public interface IProgrMngr
    {
        // resulting from sqlServer DataBase 'change-of/addition-to' ProgramSets ...
        // ...ProgMngr interprets them as "Events", so data can/should to be persisted.
        //
        void OnLibraryValueSetQueryOfTypeEx(MELTAZA.ELNOREN.Data.LibraryValueSetQueryEventArgs eventArgs);
        /// <summary>
        /// The save, load and delete requests use the same event args as the type query.
        /// </summary>
        void OnLibraryValueSetSaveRequiredEx(MELTAZA.ELNOREN.Data.LibraryValueSetQueryEventArgs eventArgs);
        void OnLibraryValueSetLoadRequiredEx(MELTAZA.ELNOREN.Data.LibraryValueSetQueryEventArgs eventArgs);
        void OnLibraryValueSetDeletionRequiredEx(MELTAZA.ELNOREN.Data.LibraryValueSetQueryEventArgs eventArgs);

        MELTAZA.ELNOREN.Data.IDataAccessible MyDataBlobEx { get; }
        string translate(int nCode);
        MELTAZA.ELNOREN.Editors.phsEdBASE Editor { get;  }
        MELTAZA.Galmevia.OBAppCtrl.OBLog Log { get; }
        /// <summary>
        /// Caption lines 1 and 1b are set apart from line 2.
        /// </summary>
        void CaptionSet(string strCaptionLine1, string strCaptionLine1b, string strCaptionLine2);

    }
    public interface IProgram
    {
        bool LE { get;  }
        bool LEequal { get;  }
        void Log(string strMsg);
        void Log(string strMsg, bool bNewLine);
        bool LogLevelProgrMngr { get;}
        
    }


}//eon
