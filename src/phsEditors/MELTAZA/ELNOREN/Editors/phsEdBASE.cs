/*
 * Runs the shared base of the four tab editors that adjust a hand device over a Bluetooth link.
 * The base connects to the device and reads and writes its settings through command stacks, shows
 * live EMG dump data, manages saved programs, and archives, exports or imports recorded signals.
 * Nearly all state is static and shared by every tab. The editor built with tab code 1 creates the
 * shared objects (editor list, log, communication layer, translation buffer, TMEM, wizard, program
 * manager), so it must be constructed before any other tab and disposing it tears them down.
 * Callbacks from the communication layer (ConnectionStateChanged, OnNextStack, OnStackFinished)
 * drive SynchronizationState, whose setter fans each change out to all editors. After a connection
 * the base-data stack runs, OnNextStack then starts the read of all settings, and the end of that
 * stack marks the link synchronized.
 */
namespace MELTAZA.ELNOREN.Editors
{
    using MELTAZA.ELNOREN.Data;
    using MELTAZA.ELNOREN.Forms.Controls;
    using MELTAZA.ELNOREN.Tools;
    using MELTAZA.Galmevia.FAPIComLayer;
    using MELTAZA.Galmevia.OBAppCtrl;
    using MELTAZA.Galmevia.MelriRex;
    using MELTAZA.Galmevia.OBComParser;
    using MELTAZA.Galmevia.RalleRex;
    using MELTAZA.Galmevia.phsCommon;
    using MELTAZA.Galmevia.Registration;
    using MELTAZA.Galmevia.TMEM;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [LoadableEditor(true)]
    public class phsEdBASE : Editor2, IEditor4Wizard, ICustomComLayer, IEditor4AdjCtrls, ITranslation, ICommonCustomComLayer, IProgrMngr, IDevice
    {
        /// <summary>
        /// Keys for the data blob. The group and version name the archive packages used by
        /// save_SaveData, GetPackage, RenameDataItem and QueryPackages. The two IDs key the user
        /// data and the EMG buffer stored inside one package. The version string is also handed to
        /// the licence check in RegistrationCheck.
        /// </summary>
        private const string YODA_ARCHIVE_GROUP = "YODA_ARCHIVE_GROUP";
        private const string YODA_ARCHIVE_VERSION = "1.0";
        private const string YODA_USERDATA_ID = "UserData";
        private const string YODA_EDITOR_ID = "Yoda Editor";
        private const string YODA_EMGBUFFER_ID = "EMG-Buffer";
        /// <summary>
        /// The wizard state this tab goes back to when it is shown again (OnTabWindowShow) or when
        /// a program write ends (WizardRecoverLastState). WizardLastUsedSet writes it for any tab
        /// by code.
        /// </summary>
        public eWizardState m_eWizardLastState;
        private string m_strTabName = "";
        public AdjustableControls _oAdjCtrls;
        protected phsEdBASE __curTab;
        private int m_nTabBtnTranslationCode = -1;
        /// <summary>
        /// Assigned in OnControlAdded when a MyoGraph child is added. It stays null on tabs without
        /// one, which is why BecomeActive and BecomeInactive test it before use.
        /// </summary>
        protected MyoGraph _oEMGctrl;
        public int m_nTabCode;
        /// <summary>
        /// True from OnHandleCreated until OnHandleDestroyed. EditorGraphics returns null outside
        /// that span, so callers must handle a missing Graphics.
        /// </summary>
        private bool _bValidWindow;
        private ToolTip _oTT;
        /// <summary>
        /// Set by BecomeActive. BecomeInactive resets only the code to 0, while the object is
        /// cleared only in OnHandleDestroyed. Dump routing through the object can therefore still
        /// reach the last active tab after the code has been invalidated.
        /// </summary>
        public static int m_nTabCurrentlyOpened = 0;
        public static phsEdBASE m_oTabCurrentlyOpened = null;
        /// <summary>
        /// The dump button captions. Tab 1 fills them from translations 148 and 149 in TranslateUI.
        /// Before that first translation they are null, and BtnDumpStartStopText returns null.
        /// </summary>
        private static string _strDumpStart;
        private static string _strDumpStop;
        private ContextMenuStrip mnuStripEditor;
        private OBMenuStripItem filesToolStripMenuItem;
        private OBMenuStripItem importExportToolStripMenuItem;
        private OBMenuStripItem mnuImport;
        private OBMenuStripItem mnuExport;
        /// <summary>
        /// Kept in a field so DisposeEx can unsubscribe the same delegate instance that OnLoad
        /// attached to frmDummy.ShutdownMessage.
        /// </summary>
        private EventHandler dummyShutdownEventHandler;
        /// <summary>
        /// BecomeActive sets it and PrepareForClose clears it. BecomeInactive only deactivates the
        /// EMG graph while it is true.
        /// </summary>
        private bool _active;
        /// <summary>
        /// True only while ProgramRelevantSettingChanged runs as the follow-up of a datalog,
        /// calibration or charge stack in OnNextStack. DumpingOrTaggedToDumpAgain reads it to
        /// report a dump that the communication layer will restart.
        /// </summary>
        private bool _bDumpingRestartTagPass2NextStack;
        private System.ComponentModel.IContainer components;

        public static TelroDex _oWizard = null;
        private static phsEditors m_oEditors = null;
        private static OBLog m_oLog = null;
        private static bool m_bDummy = false;
        /// <summary>
        /// Changed only through the SynchronizationState setter, which reacts to changes alone, so
        /// the fan-out to the editors runs once per real transition.
        /// </summary>
        private static eConnectionState _eConnState = eConnectionState.eConnState_Disconnected;
        public static TranslationBuffer _oTrans = null;
        /// <summary>
        /// Marks a pending settings load. ConnectionStateChanged clears it on every state except
        /// Connected. On reaching Synchronized it is consumed and the wizard is closed instead of
        /// moving on to the EMG page.
        /// </summary>
        private static bool _bLoadingOfSettingsInvoked = false;
        public static string _strUserName = "";
        private static int _nSecurityLevel = 0;
        public static string _strCompanyName = "";
        public static string _strAttention = "";
        /// <summary>
        /// Geometry of the Bluetooth device selection dialog, read from and written back to the
        /// machine settings around OBBAselectBtDevice. Only the width and height are taken back
        /// from the dialog.
        /// </summary>
        private static int m_nDynArmSelectionDlgPosX = 0;
        private static int m_nDynArmSelectionDlgPosY = 0;
        private static int m_nDynArmSelectionDlgWidth = 0;
        private static int m_nDynArmSelectionDlgHeight = 0;
        /// <summary>
        /// Returned by the ExtendedCapabilities, CoCoEnable and OperationONenable getters. Tab 1
        /// pushes it to the tab 4 controls in OnHandleCreated.
        /// </summary>
        private static bool _bExtendedCapabilities = false;
        /// <summary>
        /// One slot per tab code 1 to 4. TabAssign fills them and EditorByTabCodeGet reads them.
        /// DisposeEx of tab 1 clears all four.
        /// </summary>
        private static phsEdBASE _oEditor_MyoTest = null;
        private static phsEdBASE _oEditor_Selection = null;
        private static phsEdBASE _oEditor_Setup = null;
        private static phsEdBASE _oEditor_Customizing = null;
        public static FAPI _oPHScom = null;
        private static ProgrMngr _oProgrMngr = null;
        public static phsTMEM _oTMEM = null;
        private static bool _bPSCtrlPopulateOnTranslation = true;
        private static bool _bLogAllCommunication = false;
        private static bool _bLogEditors = false;
        private static bool _bLogCmdStack = false;
        private static bool _bLogTMEM = false;
        private static bool _bLogShutdown = false;
        /// <summary>
        /// Starts true. Constructing tab 1 clears it, and PrepareForClose of tab 1 sets it again.
        /// While it is true, ConnectionStateChanged drops every event and OnVisibleChanged does not
        /// switch the wizard back to connecting.
        /// </summary>
        private static bool _bShutdownOnProgress = true;
        /// <summary>
        /// Incremented each time an editor with tab code 1 is constructed.
        /// </summary>
        public static int _gInstanceCnt = 0;
        /// <summary>
        /// The result of the last attempt to load the last settings from the data blob. HandSideGet
        /// relies on it when no device is synchronized.
        /// </summary>
        private static bool _bOfflineDataLoaded = false;
        /// <summary>
        /// The window message id registered in OnLoad and given to the communication layer together
        /// with the window handle.
        /// </summary>
        protected static uint _nMessage = 0;
        private static frmDummyForm4Listening frmDummy = null;
        /// <summary>
        /// Set once tab 1 has its handle. From then on, TranslateUI also re-resolves program names,
        /// by reselecting from device data or by reloading the offline settings.
        /// </summary>
        private static bool _bTranslationInitiallyDONE = false;
        private static bool _bUICtrlsShowAll = false;
        /// <summary>
        /// Switches for the parts of dump data forwarded to the UI: graph data in SetDumpData and
        /// ValidDumpDataDraw, MyoBoy speed and level, wrist rotation and battery. All start true.
        /// </summary>
        private static bool _DDU_EMGctrl = true;
        private static bool _DDU_MyoBoyVU = true;
        private static bool _DDU_MyoBoySpeed = true;
        private static bool _DDU_WRC = true;
        private static bool _DDU_BattState = true;
        /// <summary>
        /// True only while the retry dialog of CmdStackFailedAsk4RetryAbort is open.
        /// ConnectionStateChanged returns immediately while it is set.
        /// </summary>
        private static bool _bModalDlgCmdRepeatCurrOpened = false;
        /// <summary>
        /// The latest values unpacked from a dump block by ValidDumpDataBlockReceived.
        /// ValidDumpDataDraw later passes them to the active tab's controls.
        /// </summary>
        private static short _nSpeed = 0;
        private static int _nBattState = 0;
        private static byte _byWRCOpen = 0;
        private static byte _byWRCClose = 0;
        private static byte _byWRCanyValue = 0;
        private static byte _byWRCinfo = 0;
        private static byte _bySignalEMG1 = 0;
        private static byte _bySignalEMG2 = 0;
        /// <summary>
        /// Shared channel thresholds. EMGCtrlSet hands them to the graph in ON, LO, HI order,
        /// ThresholdOnLoHiDefaultGet reads them, and OnLoHi_AnyThresholdSet overwrites them for
        /// channel 1.
        /// </summary>
        public static byte _byHIrsv = 212;
        public static byte _byLOrsv = 141;
        public static byte _byONrsv = 78;

        /// <summary>
        /// Builds one tab editor, with nTabCode choosing its slot. Tab 1 must come first, because
        /// every editor immediately dereferences m_oEditors and _oPHScom, which only tab 1 creates.
        /// Without it, EditorByTabCodeAdd or the IExchange assignment would throw.
        /// </summary>
        public phsEdBASE(int nTabCode, string strTabName, int nTabBtnTranslationCode, bool bEMG)
        {
            // This switches off the WinForms cross-thread check for every control in the process.
            // Handlers of communication-layer events, which can arrive from the device thread,
            // then touch controls without an InvalidOperationException.
            Control.CheckForIllegalCrossThreadCalls = false;
            if (nTabCode == 1)
            {
                // Clearing the flag re-enables ConnectionStateChanged and the wizard reset in
                // OnVisibleChanged, which a previous close of tab 1 may have switched off.
                _bShutdownOnProgress = false;
                _gInstanceCnt++;
                // InitializeComponent, called later in this constructor, sets the scaling mode to
                // Font, and that is the value that remains.
                base.AutoScaleMode = AutoScaleMode.None;
                m_oEditors = new phsEditors();
            }
            m_nTabCode = nTabCode;
            this.m_strTabName = strTabName;
            this.m_nTabBtnTranslationCode = nTabBtnTranslationCode;
            // Puts this editor into its static slot. A second editor with the same code replaces
            // the slot, although EditorByTabCodeAdd refuses to add it to the list.
            this.TabAssign(this.m_nTabCode);
            // The first editor creates the shared log. Each later editor only makes it reload its
            // level settings.
            if (m_oLog == null)
            {
                m_oLog = new OBLog();
            }
            else
            {
                m_oLog.LogData_Load();
            }
            if (this.m_nTabCode == 1)
            {
                // With any level on, tab 1 writes a header and caches five per-area switches in
                // statics, so frequent paths skip the log query. With logging off, the switches
                // keep their current values, false unless an earlier tab 1 set them.
                if (m_oLog.AnyLogLevelSwitchedON)
                {
                    m_oLog.LogCreate();
                    m_oLog.Log(" ================================================================================ ");
                    m_oLog.Log(" The content of this logfile has been generated during running the");
                    m_oLog.Log("");
                    m_oLog.Log("           the PHS adjustment software (working title YODA)");
                    m_oLog.Log("           the application has been started on: ", false);
                    m_oLog.LogWithTime("");
                    m_oLog.Log(" ================================================================================ ");
                    m_oLog.Log("");
                    _bLogAllCommunication = m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogCmds) || m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogDumping);
                    _bLogEditors = m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogEditorsBasicAndMisc);
                    _bLogCmdStack = m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogCmdStack);
                    _bLogTMEM = m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogTMEM);
                    _bLogShutdown = m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogShutdown);
                }
                // Both strings come back empty when no device is stored. They are handed to FAPI
                // so the last device can be tried before a full search.
                string strLastBTDeviceName = "";
                string strLastBTDeviceAddress = "";
                LastBluetoothDeviceRead(ref strLastBTDeviceName, ref strLastBTDeviceAddress);
                _oPHScom = new FAPI(this, m_oLog, this, strLastBTDeviceName, strLastBTDeviceAddress, null);
                // DisposeEx removes exactly these four handlers before disposing the communication
                // layer.
                _oPHScom.OnStackProceeding += _oPHScom_OnStackProceeding;
                _oPHScom.OnStackFinished += _oPHScom_OnStackFinished;
                _oPHScom.OnNextStack += _oPHScom_OnNextStack;
                _oPHScom.OnDumpRestart += _oPHScom_OnDumpRestart;
                _oTrans = new TranslationBuffer(this);
                _oTMEM = new phsTMEM(this, m_oLog);
                _oTMEM.Initialize();
            }
            if (m_oLog.AnyLogLevelSwitchedON)
            {
                m_oLog.Log("");
                if (_bLogEditors)
                {
                    m_oLog.Log("Editor: CONSTRUCTOR invoked for tab " + m_nTabCode.ToString() + "='" + this.m_strTabName + "'.");
                }
                m_oLog.Log("");
            }
            EditorByTabCodeAdd(m_nTabCode, this);
            // Every editor constructed overwrites FAPI's IExchange. The controls of the editor
            // built last are the ones FAPI exchanges values with.
            _oAdjCtrls = new AdjustableControls(m_nTabCode, this, _oPHScom, _oTrans, m_oLog); // Must placed AFTER instanciation of _oPHScom
            _oPHScom.IExchange = (IFapiValueExchange)_oAdjCtrls;
            if (this.m_nTabCode == 1)
            {
                // The wizard exists once, owned by tab 1. Its opened and closed events are relayed
                // to every editor by the two handlers below.
                _oWizard = new TelroDex(this);
                _oWizard.OnWizardDlgOpened += new TelroDex.WizardDlgOpened(_oWizard_OnWizardDlgOpened);
                _oWizard.OnWizardDlgClosed += new TelroDex.WizardDlgClosed(_oWizard_OnWizardDlgClosed);
                _oWizard.Active = true;
            }
            _oTT = new ToolTip();
            // 0x1388 is 5000, so a tip stays visible for five seconds after it appears.
            this._oTT.AutoPopDelay = 0x1388;
            this._oTT.InitialDelay = 800;
            this._oTT.ReshowDelay = 500;
            this._oTT.ShowAlways = true;
            InitializeComponent();
            // These handlers are attached after InitializeComponent, so the menu and components
            // exist when HandleCreated or Load fire.
            base.HandleCreated += new EventHandler(phsEdBASE_HandleCreated);
            base.HandleDestroyed += new EventHandler(phsEdBASE_HandleDestroyed);
            base.Load += new EventHandler(phsEdBASE_Load);
            base.Move += new EventHandler(phsEdBASE_Move);
            if (this.m_nTabCode == 1)
            {
                // The program manager is created last, after this tab's AdjustableControls and the
                // wizard exist.
                _oProgrMngr = new ProgrMngr(this, m_nTabCode);
            }
            // After the tab 2 editor is built, this flag stays false for the rest of the process,
            // since nothing here sets it back.
            if ((_bPSCtrlPopulateOnTranslation == true) && (this.m_nTabCode == 2))
            {
                _bPSCtrlPopulateOnTranslation = false;
            }
        }

        /// <summary>
        /// Undoes what the constructor set up. Every tab disposes its tooltip, but only tab 1 owns
        /// the shared objects. Once the four handlers are removed, no more stack or dump events
        /// call into this editor. Clearing every static lets a later tab 1 start from scratch.
        /// </summary>
        public void DisposeEx()
        {
            _oTT.Dispose();
            if (m_nTabCode == 1)
            {
                // frmDummy is created in OnLoad; a tab 1 refused before it was loaded (its licence) has none.
                if (frmDummy != null) frmDummy.ShutdownMessage -= dummyShutdownEventHandler;
                frmDummy = null;
                _oAdjCtrls = null;
                _oPHScom.OnStackProceeding -= _oPHScom_OnStackProceeding;
                _oPHScom.OnStackFinished -= _oPHScom_OnStackFinished;
                _oPHScom.OnNextStack -= _oPHScom_OnNextStack;
                _oPHScom.OnDumpRestart -= _oPHScom_OnDumpRestart;
                _oPHScom.DisposeEx();
                _oPHScom = null;
                _oTMEM = null;
                _oTrans = null;
                _oWizard.OnWizardDlgOpened -= new TelroDex.WizardDlgOpened(_oWizard_OnWizardDlgOpened);
                _oWizard.OnWizardDlgClosed -= new TelroDex.WizardDlgClosed(_oWizard_OnWizardDlgClosed);
                _oWizard = null;
                m_oEditors = null;
                _oEditor_MyoTest = null;
                _oEditor_Selection = null;
                _oEditor_Setup = null;
                _oEditor_Customizing = null;
                _oProgrMngr = null;
                this.ContextMenuMaintenance = null;
            }
        }

        /// <summary>
        /// Tab 4 repositions its caption before the other editors get their OnWizardDialogOpened
        /// hook. The closed handler below follows the same order.
        /// </summary>
        private void _oWizard_OnWizardDlgOpened(object sender)
        {
            phsEdBASE oEditor4 = EditorByTabCodeGet(4);
            if (oEditor4 != null)
            {
                oEditor4.AdjustableControls.CaptionPositionDetermine();
            }
            foreach (phsEdBASE oEditor in this.Editors)
            {
                oEditor.OnWizardDialogOpened();
            }
        }

        private void _oWizard_OnWizardDlgClosed(object sender)
        {
            phsEdBASE oEditor4 = EditorByTabCodeGet(4);
            if (oEditor4 != null)
            {
                oEditor4.AdjustableControls.CaptionPositionDetermine();
            }
            foreach (phsEdBASE oEditor in this.Editors)
            {
                oEditor.OnWizardDialogClosed();
            }
        }

        /// <summary>
        /// Empty hooks in the base class, called on every editor when the wizard dialog opens or
        /// closes.
        /// </summary>
        public virtual void OnWizardDialogOpened()
        {
        }

        public virtual void OnWizardDialogClosed()
        {
        }

        private void phsEdBASE_Move(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Tab 1 creates a hidden form that receives the system shutdown notice. Show followed by
        /// Hide forces its window to exist while it stays invisible.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.m_nTabCode == 1)
            {
                frmDummy = new frmDummyForm4Listening(m_oLog);
                frmDummy.Show();
                frmDummy.Hide();
                dummyShutdownEventHandler = new EventHandler(frmDummy_ShutdownMessage);
                frmDummy.ShutdownMessage += dummyShutdownEventHandler;
                if (_bLogShutdown) m_oLog.Log("ShutdownHandling: Created frmDummy form on Tab " + m_strTabName + " to receive it's ShutdownMessage on system shutdown.");
            }
            // WndHandle is zero in this class, so only a derived editor that overrides it gets the
            // message registered. The handle given to FAPI is this control's own Handle, not
            // WndHandle.
            if (WndHandle != IntPtr.Zero)
            {
                // RegisterWindowMessage returns the same id for the same string, so sender and
                // receiver agree on the message number without sharing a constant.
                _nMessage = MELTAZA.Galmevia.DK.CWnd.RegisterWindowMessage("MYOGRAPHMSG");
                _oPHScom.SetWindowMessage(base.Handle, _nMessage);
            }
            LegacyAppWorkAround4WizardReopen();
        }

        /// <summary>
        /// Runs only for tab 1. It pops and pushes the wizard dialog again on each load, and logs
        /// that it did.
        /// </summary>
        private void LegacyAppWorkAround4WizardReopen()
        {
            if (this.m_nTabCode == 1)
            {
                LegacyAppWorkAround4WizardReopenEx();
            }
        }

        private void LegacyAppWorkAround4WizardReopenEx()
        {
            _oWizard.WizardDlgPOP();
            _oWizard.WizardDlgPUSH();
            m_oLog.Log("REOPENED wizard (legacy app work around)");
        }


        /// <summary>
        /// Zero by default. Derived editors return their window handle here to opt into the window
        /// message set up in OnLoad.
        /// </summary>
        protected virtual IntPtr WndHandle
        {
            get
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// On system shutdown the dump is stopped and the device disconnected. The call blocks
        /// until the library reports the link closed.
        /// </summary>
        private void frmDummy_ShutdownMessage(object sender, EventArgs e)
        {
            if (_bLogShutdown) m_oLog.LogWithTime("ShutdownHandling: System is suspending operation...");
            DisconnectAndWait();
        }

        /// <summary>
        /// Public pass-throughs that make the base editor's library value-set handlers reachable
        /// through this editor.
        /// </summary>
        public void OnLibraryValueSetQueryOfTypeEx(LibraryValueSetQueryEventArgs eventArgs)
        {
            OnLibraryValueSetQueryOfType(eventArgs);
        }

        public void OnLibraryValueSetSaveRequiredEx(LibraryValueSetQueryEventArgs eventArgs)
        {
            OnLibraryValueSetSaveRequired(eventArgs);
        }

        public void OnLibraryValueSetLoadRequiredEx(LibraryValueSetQueryEventArgs eventArgs)
        {
            OnLibraryValueSetLoadRequired(eventArgs);
        }

        public void OnLibraryValueSetDeletionRequiredEx(LibraryValueSetQueryEventArgs eventArgs)
        {
            OnLibraryValueSetDeletionRequired(eventArgs);
        }

        public IDataAccessible MyDataBlobEx
        {
            get
            { return base.MyDataBlob; }
        }

        /// <summary>
        /// Prefers live data. When synchronized, the device reports the side, and anything other
        /// than HAND_RIGHT counts as left. Offline, it uses the side held by tab 3's controls, but
        /// only if saved settings were loaded and tab 3 has its option control. It returns false
        /// and leaves eHandSide unchanged when no source applies, including when tab 3 reports
        /// neither side.
        /// </summary>
        public bool HandSideGet(ref eSide eHandSide)
        {
            if (SynchronizationState == eConnectionState.eConnState_Synchronized)
            {
                eHandSide = _oPHScom.DeviceInfoHAND == eDeviceInfo.HAND_RIGHT ? eSide.HAND_RIGHT : eSide.HAND_LEFT;
                return true;
            }
            else
            {
                if (_bOfflineDataLoaded)
                {
                    phsEdBASE oPhsEd = EditorByTabCodeGet(3);
                    if (oPhsEd != null)
                    {
                        if (oPhsEd.AdjustableControls != null)
                        {
                            if (oPhsEd.AdjustableControls.ELEOptCtrl != null)
                            {
                                if (oPhsEd.AdjustableControls.HandSide == eDeviceInfo.HAND_RIGHT)
                                {
                                    eHandSide = eSide.HAND_RIGHT;
                                    return true;
                                }
                                else if (oPhsEd.AdjustableControls.HandSide == eDeviceInfo.HAND_LEFT)
                                {
                                    eHandSide = eSide.HAND_LEFT;
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Builds a program from the current UI values and asks the program manager for a matching
        /// one. A name is returned only for a favourite match. It is the standard program name when
        /// the UI program has a standard number above 0, otherwise the matched program's internal
        /// name. In every other case the result is an empty string.
        /// </summary>
        public string ProgramNameGetCurrent()
        {
            string strProgramName = "";
            eProgramMatchResult eMatch = eProgramMatchResult.ePmr_Error;
            OBProgram oAppSideProg = new OBProgram(0);
            _oProgrMngr.TransferUIvalues2Program(ref oAppSideProg, true);
            bool bProgMismatch = false;
            OBProgram oProg = _oProgrMngr.FindProgramMatching(oAppSideProg, ref eMatch, ref bProgMismatch, "Matching program name");
            if (oAppSideProg != null && oProg != null && eMatch == eProgramMatchResult.ePmr_MatchingFavorit)
            {
                if (oAppSideProg._nStandardProgramNo > 0)
                {
                    strProgramName = _oProgrMngr.StandardProgramNameGet(oAppSideProg._nStandardProgramNo);
                }
                else
                {
                    strProgramName = oProg.InternalProgramName;
                }
            }
            return strProgramName;
        }

        /// <summary>
        /// On a match, the standard program's name and number are stored in the TMEM sections but
        /// not sent. A later CmdStackWriteTMEMinvoke writes them. The cast keeps the low byte, so
        /// number 3 stays 3 while 300 would become 44.
        /// </summary>
        public bool StdProgramByMatchingSettingsFind()
        {
            bool bLog = (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogProgrMngrBasics) || m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogProgrMngrExtended));
            string strProgramName = "";
            int nStdProgramNo = 0;
            if (StdProgramByMatchingSettingsGet(ref strProgramName, ref nStdProgramNo, bLog) == true)
            {
                TMEMsect2progrName = strProgramName;
                TMEMsect1stdProgrNo = (byte)nStdProgramNo;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans the standard programs in order, and the first one equal to the current UI values
        /// wins. The success line is logged whatever bLog says. With no match it returns false and
        /// leaves both ref values untouched.
        /// </summary>
        public bool StdProgramByMatchingSettingsGet(ref string strProgramName, ref int nStdProgramNo, bool bLog)
        {
            if (bLog == true) m_oLog.Log("ProgrMngr: Trying to find std.program matching to the current settings saved ad UI.");
            OBProgram oAppSideProg = new OBProgram(0);
            _oProgrMngr.TransferUIvalues2Program(ref oAppSideProg, true);
            _oProgrMngr.StdPrograms.Reset();
            foreach (OBProgram oProg in _oProgrMngr.StdPrograms)
            {
                bool bDifferenceDetected = false;
                if (oAppSideProg.Equal(oProg, true, ref bDifferenceDetected, _oProgrMngr) == true)
                {
                    m_oLog.Log("  OK! EQUALs std.program no# " + oProg._nStandardProgramNo.ToString());
                    strProgramName = _oProgrMngr.StandardProgramNameGet(oProg._nStandardProgramNo);
                    nStdProgramNo = oProg._nStandardProgramNo;
                    return true;
                }
                else
                {
                    if (bLog == true) m_oLog.Log("  unequal to std.program no# " + oProg._nStandardProgramNo.ToString());
                }
            }
            return false;
        }

        /// <summary>
        /// Success switches every editor to the settings-loaded state and enables each tab's
        /// save-to-favourites button. Failure disables those buttons.
        /// </summary>
        public void LastSettingsLOADfromDB()
        {
            _bOfflineDataLoaded = _oProgrMngr.LastSettingsLoadFromDataBlob();
            if (_bOfflineDataLoaded == true)
            {
                AppStateSet4AllEditors(eAppState.eAppState_SettingsLoaded);
                AddToFavoritsBtnEnable(true);
            }
            else
            {
                AddToFavoritsBtnEnable(false);
            }
        }

        private void AddToFavoritsBtnEnable(bool bEnable)
        {
            foreach (phsEdBASE ctrl in this.Editors)
            {
                if ((ctrl != null) && (ctrl.AdjustableControls.BtnProgramSave != null))
                {
                    ctrl.AdjustableControls.BtnProgramSave.Enabled = bEnable;
                }
            }
        }

        /// <summary>
        /// Tab 1 clears the captions, then loads the favourites, then the last settings. Every tab
        /// then runs its threshold hook before the base completes.
        /// </summary>
        public override bool CompleteJobInitialisation()
        {
            if (this.m_nTabCode == 1)
            {
                CaptionSet("", "", "");
                _oProgrMngr.FavoritsQueryFromDB();
                LastSettingsLOADfromDB();
            }
            OnLoHi_IsSet();
            return base.CompleteJobInitialisation();
        }

        public void LastSettingsSAVEtoDB()
        {
            _oProgrMngr.LastSettingsSaveToDataBlob();
        }

        /// <summary>
        /// Reacts to a user change of a program setting. It resets the extra EMG data, saves the
        /// last settings, reselects the program from device data, and starts a TMEM write only if
        /// the TMEM's user or company name differs from the logon data.
        /// </summary>
        public void ProgramRelevantSettingChanged(int nDebugCode)
        {
            this.AdjustableControls._oSignalLoaded.InitializeAdditionalEMGdata();
            LastSettingsSAVEtoDB();
            this.ProgrMngr.SelectProgramByDeviceInformation();
            if (this.TMEMuserDataDiffer() == true)
            {
                m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogTMEM);
                _oTMEM.CompanyName = phsEdBASE._strCompanyName;
                _oTMEM.UserName = phsEdBASE._strUserName;
                _oTMEM.BluetoothID = _oPHScom.BluetoothName;
                ConnProgrCtrlsAssignState();
                CmdStackWriteTMEMinvoke(null, true);
            }
        }

        /// <summary>
        /// Codes outside 1 to 4 leave every slot untouched, so EditorByTabCodeGet returns null for
        /// such an editor.
        /// </summary>
        private void TabAssign(int nTabCode)
        {
            switch (nTabCode)
            {
                case 1:
                    phsEdBASE._oEditor_MyoTest = this;
                    return;

                case 2:
                    phsEdBASE._oEditor_Selection = this;
                    return;

                case 3:
                    phsEdBASE._oEditor_Setup = this;
                    return;

                case 4:
                    phsEdBASE._oEditor_Customizing = this;
                    return;
            }
        }

        /// <summary>
        /// Configures a freshly added graph. The two electrode colours are blue and red, and the
        /// thresholds go in ON, LO, HI order. Start is false, so the graph stays idle until a dump
        /// starts.
        /// </summary>
        private void EMGCtrlSet()
        {
            _oEMGctrl.ThreasholdScale = true;
            _oEMGctrl.DrawStyle = MELTAZA.Galmevia.MYOGRAPH.DrawStyle.DRAW_BANDEN;
            _oEMGctrl.WAColor = Color.FromArgb(0xc0, 0xc0, 0xc0);
            _oEMGctrl.SetEleColor(0, Color.FromArgb(0, 0, 0xff));
            _oEMGctrl.SetEleColor(1, Color.FromArgb(0xff, 0, 0));
            _oEMGctrl.SetOnLowHi(new double[] { (double)_byONrsv, (double)_byLOrsv, (double)_byHIrsv });
            _oEMGctrl.Start = false;
        }

        /// <summary>
        /// Write-only property. It starts or stops the graph on every tab that has one, not just
        /// this tab.
        /// </summary>
        public bool EMGCtrlDumpState
        {
            set
            {
                foreach (phsEdBASE oEditor in Editors)
                {
                    if (oEditor.AdjustableControls.EMGCtrl != null)
                    {
                        oEditor.AdjustableControls.EMGCtrl.Start = value;
                        if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogDebuggMsgWithoutSemanticsCmdsAndStacks)) m_oLog.Log((value == true ? "Started" : "Stopped") + " MyoGraph Ctrl of tab " + oEditor.m_nTabCode.ToString());
                    }
                }
            }
        }

        public bool LoadingOfSettingsInvoked
        {
            get { return _bLoadingOfSettingsInvoked; }
            set { _bLoadingOfSettingsInvoked = value; }
        }

        public ProgrMngr ProgrMngr
        {
            get
            {
                return phsEdBASE._oProgrMngr;
            }
        }

        public virtual void ProgramSelectionControl_UnselectAnySelectedItem()
        {
        }

        /// <summary>
        /// The setter acts only on a real change. Synchronized and Disconnected have their own
        /// branches. Other values, such as connecting or disconnecting, skip the switch and run
        /// only the common part at the end.
        /// </summary>
        public eConnectionState SynchronizationState
        {
            get
            {
                return phsEdBASE._eConnState;
            }
            set
            {
                if (value != _eConnState)
                {
                    eConnectionState eConnStateOld = _eConnState;
                    _eConnState = value;
                    switch (_eConnState)
                    {
                        case eConnectionState.eConnState_Synchronized:
                            {
                                // Reaching synchronization makes the next connect try this device
                                // first.
                                _oPHScom.MelriRex_TryLastDeviceFirst = true;
                                phsEdBASE phsEd2 = EditorByTabCodeGet(2);
                                if (phsEd2 != null)
                                {
                                    phsEd2.ProgramSelectionControl_UnselectAnySelectedItem();
                                }
                                ProgrMngr.SelectProgramByDeviceInformation();
                                LastSettingsSAVEtoDB();
                                AddToFavoritsBtnEnable(true);
                                // Reads the saved wizard activation state, which defaults to true
                                // when no value exists.
                                bool bLastWizardActivationState = MachineSettingGet("YodaLastWizardActivated", true);
                                if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eWizardStates))
                                {
                                    m_oLog.Log("WIZARD: LOADED --> LAST WIZARD ACTIVATION STATE = " + (bLastWizardActivationState == true ? "ACTIVE" : "NOT Active"));
                                }
                                if (_oPHScom.HandIsMounted() == false)
                                {
                                    bLastWizardActivationState = true; // Wizard MUST be reactivated if there's no hand mounted.
                                }
                                _oWizard.Active = bLastWizardActivationState;
                                _oWizard.WizardTaskOnProgress = eWizardTaskOnProgress.eWtop_doingNothing;
                                // When a settings load led to this synchronization, the flag is
                                // consumed and the wizard closed. Otherwise an active wizard goes
                                // to the EMG page.
                                if (_bLoadingOfSettingsInvoked)
                                {
                                    _bLoadingOfSettingsInvoked = false;
                                    this.Wizard.State = eWizardState.eWs_Closed;
                                }
                                else
                                {
                                    if (_oWizard.Active)
                                    {
                                        _oWizard.State = eWizardState.eWsRenderEMG;
                                    }
                                    else
                                    {
                                        this.Wizard.State = eWizardState.eWs_Closed;
                                    }
                                }
                                // The steps after the wizard decision: all editors go to the
                                // connected-and-synced state, the device's Bluetooth name is
                                // stored as a job value, and the EMG extras are reset.
                                AppStateSet4AllEditors(eAppState.eAppState_ConnSync);
                                BluetoothID = _oPHScom.BluetoothName;
                                Refresh();
                                _oAdjCtrls._oSignalLoaded.InitializeAdditionalEMGdata();
                                break;
                            }

                        case eConnectionState.eConnState_Disconnected:
                            {
                                // The wizard handles the disconnect, switches to its connecting
                                // page, and every editor loses its application state.
                                _oWizard.OBBA_GotDisconnected();
                                this.Wizard.State = eWizardState.eWs_Connecting;
                                AppStateSet4AllEditors(eAppState.eAppState_None);
                                break;
                            }
                    }
                    // Common to every transition: the hardware state on all tabs and the
                    // connection and program controls on each editor are updated. Then each
                    // editor's SynchronizationStateChanged hook gets the old and the new value.
                    _oAdjCtrls.MHWstateSet4AllTabs();
                    ConnProgrCtrlsAssignState();
                    Editors.Reset();
                    foreach (phsEdBASE oEditor in Editors)
                    {
                        if (oEditor != null)
                        {
                            oEditor.AdjustableControls.ConnProgrCtrlAssignState();
                        }
                        oEditor.SynchronizationStateChanged(eConnStateOld, _eConnState);
                    }
                    Refresh();
                }
            }
        }

        public void ConnProgrCtrlsAssignState()
        {
            Editors.Reset();
            foreach (phsEdBASE oEditor in Editors)
            {
                if (oEditor != null)
                {
                    oEditor.AdjustableControls.ConnProgrCtrlAssignState();
                }
            }
        }

        /// <summary>
        /// Empty hook in the base class, called for each editor after every real change of the
        /// shared connection state.
        /// </summary>
        public virtual void SynchronizationStateChanged(eConnectionState eStateOld, eConnectionState eStateNew)
        {
        }

        public bool Synchronized
        {
            get
            {
                return (_eConnState == eConnectionState.eConnState_Synchronized);
            }
        }

        /// <summary>
        /// Reassigns the current application state by force, so controls created after the state
        /// was set pick it up when the tab loads.
        /// </summary>
        private void phsEdBASE_Load(object sender, EventArgs e)
        {
            if (_bLogEditors) m_oLog.Log("Editor: event Load fired for tab " + m_nTabCode.ToString() + "='" + this.m_strTabName + "'.");
            _oAdjCtrls.AppStateForceAssignment(_oAdjCtrls.AppState);
        }

        /// <summary>
        /// Only writes a closing banner to the log. It releases nothing.
        /// </summary>
        public void DestructEditorEnviroment()
        {
            m_oLog.Log("");
            m_oLog.Log(" -------------------------------------------------------------------------------- ");
            m_oLog.Log("           DESTRUCTION of the PHS adjustment software (working title YODA)");
            m_oLog.Log(" -------------------------------------------------------------------------------- ");
            m_oLog.Log("");
        }

       
        /// <summary>
        /// Tab 1 reads the logon data once its handle exists. GetLogonData can ask the host to
        /// close the job when the check fails.
        /// </summary>
        private void phsEdBASE_HandleCreated(object sender, EventArgs e)
        {
            if (_bLogEditors) m_oLog.Log("Editor: event HandleCreated fired for tab " + m_nTabCode.ToString() + "='" + this.m_strTabName + "'.");
            _oAdjCtrls.BtnDumpStartStopAssignText();
            if (this.m_nTabCode == 1)
            {
                GetLogonData();
            }
        }


        private void phsEdBASE_HandleDestroyed(object sender, EventArgs e)
        {
            if (_bLogEditors) m_oLog.Log("Editor: event HandleDestroyed fired for tab " + m_nTabCode.ToString() + "='" + this.m_strTabName + "'.");
        }

 
        /// <summary>
        /// Tells the base editor which text database file to load. The property below says the file
        /// is XML.
        /// </summary>
        protected override string TextDBFilename
        {
            get
            {
                return "PediatricHandSystemText.dat";
            }
        }


        protected override bool TextDBXML
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Re-translates every entry in the shared translation buffer. It does nothing before tab 1
        /// has created the buffer or after DisposeEx has cleared it.
        /// </summary>
        public void TranslateEntireUI()
        {
            if (_oTrans != null)
            {
                _oTrans.TranslateBuffer();
            }
        }

        /// <summary>
        /// Any language outside the seven listed switches the translator to English before the base
        /// translates. For example, "pt" becomes "en". Then tab 1 refreshes the buffer, the dump
        /// captions and every dump button.
        /// </summary>
        protected override void TranslateUI()
        {
            if (Translator != null)
            {
                switch (Translator.CurrentLanguageISO)
                {
                    case "en": // English
                    case "de": // German
                    case "fr": // French
                    case "es": // Spanish
                    case "it": // Italian
                    case "sv": // Swedish
                    case "nl": // Dutch
                        break;

                    default:
                        Translator.CurrentLanguageISO = "en";
                        break;
                }
            }

            base.TranslateUI();

            if ((_oTrans != null) && (this.m_nTabCode == 1))
            {
                _oTrans.TranslateBuffer();
                _strDumpStart = _oTrans.translate(148);
                _strDumpStop = _oTrans.translate(149);
                this.BtnDumpStartStopAssignText2AllTabs();
            }
            
            // Program names come from translated text, so after the first translation they are
            // re-resolved: from the device when synchronized, otherwise by reloading the offline
            // settings, which also updates _bOfflineDataLoaded.
            if (_bTranslationInitiallyDONE == true)
            {
                if (this.SynchronizationState == eConnectionState.eConnState_Synchronized)
                {
                    this.ProgrMngr.SelectProgramByDeviceInformation(); // Apply translations
                }
                else
                {
                    _bOfflineDataLoaded = this.ProgrMngr.LastSettingsLoadFromDataBlob();
                }
            }
            
            // The continue button takes text 334 while the wizard is active and 333 otherwise.
            if (this.AdjustableControls.BtnWizardContinue != null)
            {
                this.AdjustableControls.BtnWizardContinue.Text = (_oWizard.Active ? translate(334) : translate(333)); 
            }
        }

        public virtual void ProgramSelectionControl_UpdateContent()
        {
        }

        public virtual void ProgramSelectionControl_UpdateSelectedItem()
        {
        }

        public OBLog Log
        {
            get
            {
                return phsEdBASE.m_oLog;
            }
        }

        public ToolTip ToolTip
        {
            get
            {
                return _oTT;
            }
        }

        public TelroDex Wizard
        {
            get
            {
                return phsEdBASE._oWizard;
            }
        }

        public FAPI PHScom
        {
            get
            {
                return phsEdBASE._oPHScom;
            }
        }

        public phsEdBASE Editor
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Checks the temporary overrides first, then the translator. With neither available it
        /// returns a marker, so code 148 shows as "[!148!]".
        /// </summary>
        public string translate(int nCode)
        {
            string strTranslated  = "";
            
            if (TemporaryTranslation.translate(nCode, ref strTranslated) == true)
            {
                return strTranslated;
            }
            else if (base.Translator != null)
            {
                return GetTranslation((long)nCode);
            }
            
            return "[!" + nCode.ToString() + "!]";
        }

        /// <summary>
        /// Tabs 1 to 4 use texts 341 to 344. Any other code shows as "tab " plus the number.
        /// </summary>
        public override string MyDisplayName
        {
            get
            {
                switch (this.m_nTabCode)
                {
                    case 1:
                        return translate(341);
 
                    case 2:
                        return translate(342);
                                            
                    case 3:
                        return translate(343);

                    case 4:
                        return translate(344);
                }
                return "tab " + m_nTabCode.ToString();
            }
        }

        public override string MyName
        {
            get
            {
                return this.m_strTabName;
            }
        }

        public phsEditors Editors
        {
            get
            {
                return phsEdBASE.m_oEditors;
            }
        }

        public Rectangle EditorRectangle
        {
            get
            {
                return base.ClientRectangle;
            }
        }

        /// <summary>
        /// Returns a new Graphics from CreateGraphics, which the caller must dispose. It returns
        /// null while no window handle exists.
        /// </summary>
        public Graphics EditorGraphics
        {
            get
            {
                if (this.ValidWindow)
                {
                    return base.CreateGraphics();
                }
                return null;
            }
        }

        public bool ValidWindow
        {
            get
            {
                return this._bValidWindow;
            }
        }


        /// <summary>
        /// The valid flag is set before the base call, so handlers run by the base already see a
        /// usable window. Tab 1 then refreshes tab 2's program list and texts, pushes the
        /// capability flag to tab 4, marks the first translation done and refreshes every editor's
        /// translations. Each tab finally lays out and updates its hardware state.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            if (_bLogEditors) m_oLog.Log("Editor: OnHandleCreated invoked for tab " + m_nTabCode.ToString() + "='" + this.m_strTabName + "'.");
            _bValidWindow = true;
            base.OnHandleCreated(e);
            if (this.m_nTabCode == 1)
            {
                phsEdBASE phsEd2 = EditorByTabCodeGet(2);
                if (phsEd2 != null)
                {
                    phsEd2.ProgramSelectionControl_UpdateContent();
                    phsEd2.TranslateUI();
                }
                CoCoEnable = _bExtendedCapabilities;
                OperationONenable = _bExtendedCapabilities;
                _bTranslationInitiallyDONE = true;
                Editors.Reset();
                foreach (phsEdBASE oEditor in Editors)
                {
                    if ((oEditor != null) && (oEditor.AdjustableControls != null))
                    {
                        oEditor.AdjustableControls.TranslationRefresh();
                    }
                }
            }
            _oAdjCtrls.Resize(this.EditorRectangle);
            _oAdjCtrls.MHWstateSet4AllTabs();
        }

        /// <summary>
        /// Public access to the shared first-translation flag. Setting it to the value it already
        /// has does nothing.
        /// </summary>
        public bool TranslationInitiallyDONE
        {
            get
            {
                return _bTranslationInitiallyDONE;
            }
            set
            {
                if (_bTranslationInitiallyDONE != value)
                {
                    _bTranslationInitiallyDONE = value;
                }
            }
        }

        /// <summary>
        /// Closes the wizard and clears both current-tab statics. Any exception in this block is
        /// swallowed. If one is thrown, the base call at the end of the block does not run.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogEditorsBasicAndMisc)) m_oLog.Log("Editor: OnHandleDestroyed invoked for tab " + m_nTabCode.ToString() + "='" + this.m_strTabName + "'.");
            try
            {
                this._bValidWindow = false;
                _oWizard.State = eWizardState.eWs_Closed;
                phsEdBASE.m_nTabCurrentlyOpened = 0;
                phsEdBASE.m_oTabCurrentlyOpened = null;
                if (OBBA_inoperative == false)
                {
                    if ((_bLogAllCommunication == true) || (_bLogEditors == true))
                    {
                        m_oLog.Log("Closing operating OBBA tasks before application shutdown");
                    }
                }
                base.OnHandleDestroyed(e);
            }
            catch (Exception)
            {
            }
        }

        public int TabCodeCurrentTab
        {
            get
            {
                return phsEdBASE.m_nTabCurrentlyOpened;
            }
        }

        public phsEdBASE TabObjectCurrenTab
        {
            get
            {
                return phsEdBASE.m_oTabCurrentlyOpened;
            }
        }


        /// <summary>
        /// Records this tab as current before the base call, so code run by the base and the show
        /// hook already sees it. The graph resumes, and it restarts drawing when a dump is running.
        /// </summary>
        public override void BecomeActive()
        {
            phsEdBASE.m_nTabCurrentlyOpened = m_nTabCode; 
            phsEdBASE.m_oTabCurrentlyOpened = this; 
            _active = true;
            if (_bLogEditors) m_oLog.Log("Editor: BecomeActive invoked for tab " + m_nTabCode.ToString() + "='" + this.m_strTabName + "'.");
            base.BecomeActive();
            OnTabWindowShow();
            if (_oWizard != null)
            {
                _oWizard.WizardDlgPaint();
            }
            if (_oEMGctrl != null)
            {
                _oEMGctrl.BecomeActive();
                if (Dumping)
                {
                    _oEMGctrl.Start = true;
                }
            }
            if (this.AdjustableControls.MyoBoyCtrl != null)
            {
                this.AdjustableControls.MyoBoyCtrl.Visible = true;
            }
        }

        /// <summary>
        /// Hiding any tab except tab 3 while the wizard dialog is open pushes the dialog away.
        /// Showing a tab while unsynchronized, with the dialog closed and no shutdown in progress,
        /// puts the wizard back on its connecting page.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (_bLogEditors) m_oLog.Log("Editor: OnVisibleChanged(visible=" + Visible.ToString() + ") invoked for tab " + m_nTabCode.ToString() + "='" + this.m_strTabName + "' syncState=" + SynchronizationState + ".");
            if (Visible == false)
            {
                if ((_oWizard != null) && (_oWizard.WizardDlgIsOpened == true) && (m_nTabCode != 3))
                {
                    _oWizard.WizardDlgPUSH(true);
                }
            }
            else
            {
                if (    ( Synchronized == false ) 
                     && ( _oWizard        != null ) 
                     && ( _oWizard.WizardDlgIsOpened == false )
                     && ( _bShutdownOnProgress == false ) )
                {
                    _oWizard.State = eWizardState.eWs_Connecting;
                    _oWizard.WizardDlgPaint();
                }
            }
        }

        /// <summary>
        /// Only the code is invalidated here. m_oTabCurrentlyOpened still refers to this tab until
        /// another tab becomes active, and dump drawing keeps using that reference.
        /// </summary>
        public override void BecomeInactive()
        {
            base.BecomeInactive();
            if (_bLogEditors) m_oLog.Log("Editor: BecomeInactive invoked for tab " + m_nTabCode.ToString() + "='" + this.m_strTabName + "'.");
            if ((_active == true) && (_oEMGctrl != null))
            {
                _oEMGctrl.BecomeInactive();
            }
            OnTabWindowHide();
            phsEdBASE.m_nTabCurrentlyOpened = 0; // Invalidate
            if (_oWizard != null)
            {
                _oWizard.WizardDlgPUSH(true);
            }
            if (this.AdjustableControls.MyoBoyCtrl != null)
            {
                this.AdjustableControls.MyoBoyCtrl.Visible = false;
            }
        }

        /// <summary>
        /// Tab 1 clears the attention markers on tab 3 and disconnects, blocking until done. Then
        /// it closes the wizard and sets the shutdown flag, so late events from the communication
        /// thread are ignored.
        /// </summary>
        public override bool PrepareForClose()
        {
            _active = false;
            if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogEditorsBasicAndMisc)) m_oLog.Log("Editor: PrepareForClose invoked for tab " + m_nTabCode.ToString() +  "='" + this.m_strTabName + "'.");
            if (m_nTabCode == 1)
            {
                phsEdBASE phsEd3 = EditorByTabCodeGet(3);
                if (phsEd3 != null)
                {
                    if (phsEd3.AdjustableControls.ELEOptCtrl != null)
                    {
                        phsEd3.AdjustableControls.ELEOptCtrl.Attention = false;
                    }
                    if (phsEd3.AdjustableControls.GripForce != null)
                    {
                        phsEd3.AdjustableControls.Attention4GripForce = false;
                    }
                }
                if (m_oLog.AnyLogLevelSwitchedON)
                {
                    m_oLog.Log("USER closed either the job (application) or the entire datastation. Closing the OBBA connection before...");
                }
                DisconnectAndWait();
                if (_oWizard != null)
                {
                    _oWizard.State = eWizardState.eWs_Closed;
                }
                _bShutdownOnProgress = true;
            }
            return base.PrepareForClose();
        }


        private void DisconnectAndWait()
        {
            DisconnectAndWait(false, "");
        }

        /// <summary>
        /// Does nothing when already disconnected. Otherwise it stops dumping, requests the
        /// disconnect, then loops on the UI thread, sleeping 500 ms and pumping messages so FAPI
        /// callbacks and painting continue. A lost device gets another Disconnect on each round. It
        /// returns only when the library reports eConnStateLibDisconnected, however long that
        /// takes.
        /// </summary>
        private void DisconnectAndWait(bool bDebug, string strDebugCode)
        {
            if (OBBA_inoperative == false) // Disconnect if connected or searching
            {
                if (bDebug == true)
                {
                    if (m_oLog.AnyLogLevelSwitchedON)
                    {
                        m_oLog.LogWithTime(strDebugCode + "Stop dumping caus' the device is currently dumping...");
                    }
                }
                Dumping = false; // To be consistent with any other cmd stack which also stops dumping automatically
                if (bDebug == true)
                {
                    if (m_oLog.AnyLogLevelSwitchedON)
                    {
                        m_oLog.LogWithTime(strDebugCode + "Disconnecting from the device caus' the device is currentyl dumping...");
                    }
                }
                OBBA_Disconnect();
                _oWizard.WizardTaskOnProgress = eWizardTaskOnProgress.eWtopDisconnecting;
                _oWizard.WizardDlgPaint(eWizardState.eWs_Connecting);
                while (_oPHScom.ConnectionState != ConnectionState.eConnStateLibDisconnected)
                {
                    System.Threading.Thread.Sleep(500);
                    Application.DoEvents();
                    if (_oPHScom.ConnectionState == ConnectionState.eConnStateDeviceLost) _oPHScom.Disconnect();
                }
            }
        }

        /// <summary>
        /// Paint and resize go straight to this tab's AdjustableControls, using the client
        /// rectangle.
        /// </summary>
        public void PaintBase(Graphics g)
        {
            this.AdjustableControls.Paint(g, base.ClientRectangle);
        }

        public void ResizeBase()
        {
            this.AdjustableControls.Resize(base.ClientRectangle);  
        }


        /// <summary>
        /// Chooses the wizard page when the tab appears. While not all settings are downloaded, or
        /// a load is pending, it shows Reconnecting after a lost device and Connecting otherwise.
        /// Once settings are complete, tab 4 closes the wizard. Other tabs restore their last state
        /// only when the wizard is active and no program upload or TMEM write owns the page.
        /// </summary>
        public virtual void OnTabWindowShow()
        {
            if (_bLogEditors)
            {
                Point ptAbsPos4Tab = this.PointToScreen(new Point(0, 0));
                m_oLog.Log("Editor: OnTabWindowShow shows Tab " + m_nTabCode.ToString() + "='" + this.m_strTabName + "' at absolute position: X=" + ptAbsPos4Tab.X.ToString() + " Y=" + ptAbsPos4Tab.Y.ToString() + ".");
            }
            if ((DownloadOfAllSettingsComplete == false) || (LoadingOfSettingsInvoked == true))
            {
                if (_oWizard.StateBeforeWasDeviceLost == true)
                {
                    this.Wizard.State = eWizardState.eWs_Reconnecting;
                }
                else
                {
                    this.Wizard.State = eWizardState.eWs_Connecting;
                }
            }
            else
            {
                if (m_nTabCode == 4)
                {
                    this.Wizard.State = eWizardState.eWs_Closed;
                }
                else
                {
                    if ((_oWizard.State != eWizardState.eWsUploadProgram) && (_oWizard.State != eWizardState.eWsTMEMwrite))
                    {
                        if (_oWizard.Active)
                        {
                            _oWizard.State = this.m_eWizardLastState;
                        }
                    }
                }
            }
            this.AdjustableControls.WizardBtnPositionDetermine();
            this.AdjustableControls.CaptionPositionDetermine();
            // Continue is enabled only when synchronized and the wizard is inactive, so it is
            // disabled in every unsynchronized state.
            if (_oAdjCtrls.BtnWizardContinue != null)
            {
                _oAdjCtrls.BtnWizardContinue.Enabled = ( Synchronized == true ? !_oWizard.Active : false );
            }
        }

        public virtual void OnTabWindowHide()
        {
            if (_bLogEditors) m_oLog.Log("Editor: OnTabWindowHide hides Tab " + m_nTabCode.ToString() + "='" + this.m_strTabName + "'.");
        }

        /// <summary>
        /// Setting null disposes the current controls before dropping the reference. A non-null
        /// value replaces them without disposing the old set.
        /// </summary>
        public AdjustableControls AdjustableControls
        {
            get
            {
                return _oAdjCtrls;
            }
            set
            {
                if (value == null)
                {
                    if (_oAdjCtrls != null)
                    {
                        _oAdjCtrls.Dispose();
                    }
                }
                _oAdjCtrls = value;
            }
        }

        public bool ExtendedCapabilities
        {
            get
            {
                return phsEdBASE._bExtendedCapabilities;
            }
        }

        /// <summary>
        /// Only a real change re-adapts the controls to the selected hand program and repaints.
        /// </summary>
        public bool UICtrlsShowAll
        {
            get
            {
                return _bUICtrlsShowAll;
            }
            set
            {
                if (_bUICtrlsShowAll != value)
                {
                    _bUICtrlsShowAll = value;
                    this.AdjustableControls.UICtrlsAdapt2HandProgramSelected();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The getter returns the shared capability flag. The setter only forwards to tab 4's
        /// MyoBoy control, so reading after a set does not reflect the value written.
        /// </summary>
        public bool CoCoEnable
        {
            get
            {
                return phsEdBASE._bExtendedCapabilities;
            }
            set
            {
                phsEdBASE phsEdMyoBoyCtrls = EditorByTabCodeGet(4);
                if ((phsEdMyoBoyCtrls != null) && (phsEdMyoBoyCtrls.AdjustableControls.MyoBoyCtrl != null))
                {
                    phsEdMyoBoyCtrls.AdjustableControls.MyoBoyCtrl.CoCoEnable = value;
                }
            }
        }

        /// <summary>
        /// Like CoCoEnable, the setter only reaches tab 4. It updates both wrist rotation controls
        /// when present, then refreshes their value display.
        /// </summary>
        public bool OperationONenable
        {
            get
            {
                return phsEdBASE._bExtendedCapabilities;
            }
            set
            {
                phsEdBASE phsEdMyoBoyCtrls = EditorByTabCodeGet(4);
                if (phsEdMyoBoyCtrls != null)
                {
                    if (phsEdMyoBoyCtrls.AdjustableControls.WRCtrlOpenLEFT != null)
                    {
                        phsEdMyoBoyCtrls.AdjustableControls.WRCtrlOpenLEFT.OperationONenabled = value;
                    }
                    if (phsEdMyoBoyCtrls.AdjustableControls.WRCtrlCloseRIGHT != null)
                    {
                        phsEdMyoBoyCtrls.AdjustableControls.WRCtrlCloseRIGHT.OperationONenabled = value;
                    }
                    phsEdMyoBoyCtrls.AdjustableControls.WRCtrlValuesDisplay();
                }
            }
        }

        /// <summary>
        /// Skips empty list entries and sets the same application state on every remaining editor.
        /// </summary>
        public void AppStateSet4AllEditors(eAppState eState)
        {
            Editors.Reset();
            foreach (phsEdBASE oEditor in Editors)
            {
                if (oEditor != null)
                {
                    oEditor.AdjustableControls.AppState = eState;
                }
            }
        }

        public ContextMenuStrip ContextMenuMaintenance
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public void DumpStarted()
        {
            BtnDumpStartStopAssignText2AllTabs();  
        }

        public void DumpStopped()
        {
            BtnDumpStartStopAssignText2AllTabs();  
        } 


        /// <summary>
        /// True while dumping. It is also true inside the follow-up of a datalog, calibration or
        /// charge stack when FAPI is set to restart the dump after a successful stack.
        /// </summary>
        public bool DumpingOrTaggedToDumpAgain()
        {
            bool bDumping = Dumping;
            if (bDumping == false)
            {
                if (_bDumpingRestartTagPass2NextStack == true)
                {
                    if (_oPHScom.DumpRestartOnStackSucceeded == true)
                    {
                        bDumping = true;
                    }
                }
            }
            return bDumping;
        }

        /// <summary>
        /// Starting is silently ignored unless connected with no stack running. The order is wizard
        /// opacity, EMG extras reset, a dump start tagged as a dumping stack, graphs started on all
        /// tabs, and forced signal display. False always goes through DumpingStopEx, which applies
        /// the same guard.
        /// </summary>
        public bool Dumping
        {
            get
            {
                return phsEdBASE._oPHScom.Dumping;
            }
            set
            {
                if (value == true)
                {
                    if ((_oPHScom == null) || (_oPHScom.ConnState_Connected == false) || (_oPHScom.StackProcessing))
                    {
                        return;
                    }
                    if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogDebuggMsgWithoutSemanticsCmdsAndStacks)) m_oLog.Log("going to " + (Dumping == true ? "stop" : "start") + " dump.");
                    TelroDex.m_dWizardOpacity = 1.0D;
                    _oAdjCtrls._oSignalLoaded.InitializeAdditionalEMGdata();
                    _oPHScom.DumpStart((int)eStackTag.eStackTag_Dumping); 
                    this.EMGCtrlDumpState = true;
                    AdjustableControls._bForceSignalDisplay = true;
                }
                else
                {
                    DumpingStopEx();
                }  
            }
        }

        protected void DumpingStopEx()
        {
            DumpingStopEx(-1);
        }

        /// <summary>
        /// A negative timeout uses FAPI's default DumpStop. GetPrintableReportDetails passes 2000
        /// to bound the wait. Afterwards this tab's last MyoBoy channel and speed values are drawn
        /// on the other tabs' MyoBoy controls, and every counter, this tab's included, returns to
        /// 0.
        /// </summary>
        protected void DumpingStopEx(int nTimeOutMS)
        {
            if ((_oPHScom == null) || (_oPHScom.ConnState_Connected == false) || (_oPHScom.StackProcessing))
            {
                return;
            }
            if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogDebuggMsgWithoutSemanticsCmdsAndStacks)) m_oLog.Log("going to " + (Dumping == true ? "stop" : "start") + " dump.");
            TelroDex.m_dWizardOpacity = 1.0D;
            if (nTimeOutMS >= 0)
            {
                _oPHScom.DumpStop((int)eStackTag.eStackTag_DumpStop, nTimeOutMS);
            }
            else
            {
                _oPHScom.DumpStop((int)eStackTag.eStackTag_DumpStop);
            }
            this.EMGCtrlDumpState = false;
            if (this.AdjustableControls.MyoBoyCtrl != null)
            {
                int nCH1 = this.AdjustableControls.MyoBoyCtrl.SignalCH1;
                int nCH2 = this.AdjustableControls.MyoBoyCtrl.SignalCH2;
                int nSpeed = this.AdjustableControls.MyoBoyCtrl.Speed;

                Editors.Reset(); 
                foreach (phsEdBASE oEditor in Editors)
                {
                    if ((oEditor != null) && (oEditor.AdjustableControls.MyoBoyCtrl != null))
                    {
                        if (oEditor.TabCode != this.TabCode)
                        {
                            oEditor.AdjustableControls.MyoBoyCtrl.DrawEle(true, nCH1, nCH2, true, (short)nSpeed, true);
                        }
                        oEditor.AdjustableControls.MyoBoyCtrl.Counter = 0;
                    }
                }
            }
        }


        /// <summary>
        /// Start and stop both return false. A start only takes effect once the communication
        /// library begins the dump.
        /// </summary>
        public bool DumpingToggle()
        {
            if (Dumping == true)
            {
                Dumping = false;
                return false; // Dump has stopped
            }
            else
            {
                Dumping = true;
                return false; // False - AT THE MOMENT - because the dump actually will be started by the communication library (may be delayed).
            }
        }


        /// <summary>
        /// Gives every tab's dump button, and the wizard's, the caption that matches the current
        /// dump state.
        /// </summary>
        public void BtnDumpStartStopAssignText2AllTabs()
        {
            string strPrimZiel = BtnDumpStartStopText;
            Editors.Reset();
            foreach (phsEdBASE oEditor in Editors)
            {
                if (oEditor.AdjustableControls.BtnDumpStartStop != null)
                {
                    oEditor.AdjustableControls.BtnDumpStartStop.Text = strPrimZiel;
                }
            }
            _oWizard.BtnDumpStartStopAssignText();
        }

        public string BtnDumpStartStopText
        {
            get
            {
                if (Dumping == false)
                {
                    return _strDumpStart;
                }
                else
                {
                    return _strDumpStop;
                }
            }
        }


        /// <summary>
        /// Returns the owner form stored under a state key. The as-cast yields null when the value
        /// is missing or is not a Form.
        /// </summary>
        public Control GetParentControl()
        {
            return base.GetStateValue("CompatibilityOwnerForm") as Form;
        }

        /// <summary>
        /// Returns false without requesting anything when the tab is already current. An unknown
        /// code requests a switch to an empty tab name.
        /// </summary>
        public bool TabOpen(int nTabCode)
        {
            if (nTabCode == phsEdBASE.m_nTabCurrentlyOpened)
            {
                return false;
            }
            base.OnTabSwitchRequest(new TabSwitchRequestedEventArgs(TabNameGetByTabCode(nTabCode)));
            return true;
        }

        public bool TwoChannelCtrlON()
        {
            return true;
        }


        /// <summary>
        /// Changes only the target tab's remembered state and leaves the current wizard state
        /// alone. Unknown codes are ignored.
        /// </summary>
        public void WizardLastUsedSet(int nTabCode, eWizardState eState)
        {
            phsEdBASE oEditor = EditorByTabCodeGet(nTabCode);
            if (oEditor != null)
            {
                oEditor.m_eWizardLastState = eState;
                if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eWizardStates)) m_oLog.Log("WiazardLastUsedSet(tab " + nTabCode.ToString() + " (" + oEditor.MyName +") changed state to: " + eState.ToString());
            }
        }

        /// <summary>
        /// Enables the continue button only when synchronized and the wizard is not active.
        /// </summary>
        public virtual void WizardActivated(bool bActive)
        {
            if (_oAdjCtrls.BtnWizardContinue != null)
            {
                _oAdjCtrls.BtnWizardContinue.Enabled = (Synchronized == true ? !bActive : false);
            }
        }

        public void WizardActivatedSignal2AllEditors(bool bActive)
        {
            m_oEditors.Reset();
            foreach (phsEdBASE oEditor in m_oEditors)
            {
                if (oEditor != null)
                {
                    oEditor.WizardActivated(bActive);
                }
            }
        }

        public int TabCode
        {
            get
            {
                return m_nTabCode;
            }
        }

        public bool OBBA_inoperative
        {
            get
            {
                return _oPHScom.ConnState_Disconnected;
            }
        }

        public bool OBBA_connected // Statement: IsConnected means always: library found the device and has established a bluetooth connection
        {
            get
            {
                return _oPHScom.ConnState_Connected;
            }
        }

        public bool OBBA_bluetoothUP
        {
            get
            {
                return _oPHScom.ConnState_BluetoothUP;
            }
        }

        /// <summary>
        /// On failure the error text goes into the wizard body and the bottom button is disabled.
        /// DoEvents paints the text, then the UI thread sleeps three seconds before the wizard
        /// repaints. On success the state becomes Connecting, which runs only the common part of
        /// the setter.
        /// </summary>
        public void OBBA_Connect()
        {
            OBComModul.ErrorCode eRes = _oPHScom.Connect();
            if (eRes != OBComModul.ErrorCode.NO_ERROR)
            {
                string strMessage = ""; 
                if (eRes == OBComModul.ErrorCode.ERR_FOUND_THE_DEVICE)
                {
                    strMessage = translate(364);
                }
                else
                {
                    strMessage = "Error: " + eRes.ToString();
                }
                this.Wizard.TextBody = strMessage;
                this.Wizard.BottomButtonEnabled = false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(3000);
                this.Wizard.WizardTaskOnProgress = eWizardTaskOnProgress.eWtop_doingNothing;
                this.Wizard.WizardDlgPaint();
            }
            else
            {
                SynchronizationState = eConnectionState.eConnState_Connecting;
            }
        }

        /// <summary>
        /// Marks the link as disconnecting first, so every editor updates. Then it drops queued
        /// stack commands, cancels the running command, hides the progress bar (-1) and
        /// disconnects. The Disconnected state itself arrives later through ConnectionStateChanged.
        /// </summary>
        public void OBBA_Disconnect()
        {
            SynchronizationState = eConnectionState.eConnState_Disconnecting;
            _oPHScom.StackInitialize(); 
            _oPHScom.CancelCmd();
            this.Wizard.DownloadProgress = -1;
            _oPHScom.Disconnect();
            this.Wizard.State = eWizardState.eWs_Connecting;
        }

        public void DoEvents()
        {
        }

        public bool OBBA_DataDownloading
        {
            get
            {
                return _oPHScom.StackProcessing;
            }
        }
        
        public bool MelriRex_TryLastDeviceFirst
        {
            get
            {
                return _oPHScom.MelriRex_TryLastDeviceFirst;
            }

            set
            {
                _oPHScom.MelriRex_TryLastDeviceFirst = value;
            }
        }

        public string MelriRex_BTname
        {
            get
            {
                return _oPHScom.MelriRex_BTname;
            }
        }

        public phsEdBASE EditorByTabCodeGet(int nTabCode)
        {
            int nNotUsed = -1;
            return EditorByTabCodeGet(nTabCode, ref nNotUsed);
        }

        /// <summary>
        /// Also returns the zero-based position of the tab. For example, code 3 gives index 2 and
        /// the setup editor, and an unknown code gives -1 and null.
        /// </summary>
        public phsEdBASE EditorByTabCodeGet(int nTabCode, ref int nZbContInd)
        {
            nZbContInd = -1;
            phsEdBASE oVal = null;
            switch (nTabCode)
            {
                case 1:
                    nZbContInd = 0;
                    oVal = _oEditor_MyoTest;
                    break;

                case 2:
                    nZbContInd = 1;
                    oVal = _oEditor_Selection;
                    break;

                case 3:
                    nZbContInd = 2;
                    oVal = _oEditor_Setup;
                    break;

                case 4:
                    nZbContInd = 3;
                    oVal = _oEditor_Customizing;
                    break;
            }
            return oVal;
        }

        /// <summary>
        /// Returns -1 without adding when an editor with the same code is already listed. Otherwise
        /// it returns whatever m_aData.Add returns.
        /// </summary>
        public int EditorByTabCodeAdd(int nTabCode, phsEdBASE oEditorNew)
        {
            int nRes = -1;
            m_oEditors.Reset();
            foreach (phsEdBASE oEditor in m_oEditors)
            {
                if (oEditor != null)
                {
                    if (oEditor.m_nTabCode == nTabCode)
                    {
                        return nRes;
                    }
                }
            }
            return m_oEditors.m_aData.Add(oEditorNew);
        }

        /// <summary>
        /// The names used for tab switch requests in TabOpen. Unknown codes give an empty string.
        /// </summary>
        public string TabNameGetByTabCode(int nTabCode)
        {
            switch (nTabCode)
            {
                case 1:
                    return "MoyTestTab";

                case 2:
                    return "SelectionTab";

                case 3:
                    return "SetupTab";

                case 4:
                    return "CustomizingTab";
            }
            return "";
        }

        /// <summary>
        /// Logging pass-throughs for the communication layer and TMEM. LogTMEMEnabled uses the
        /// switch cached by the tab 1 constructor, while the others ask the log on each call.
        /// </summary>
        public bool LogCmdEnabled
        {
            get
            {
                return m_oLog.LogCmdEnabled;
            }
        }

        public void LogCmd(string strMsg)
        {
            m_oLog.LogCmd(strMsg);
        }

        public void LogCmd(string strMsg, bool bNewLine)
        {
            m_oLog.LogCmd(strMsg, bNewLine);
        }

        public bool LogDumpEnabled
        {
            get
            {
                return m_oLog.LogDumpEnabled;
            }
        }

        public void LogDump(string strMsg)
        {
            m_oLog.LogDump(strMsg);
        }

        public void LogDump(string strMsg, bool bNewLine)
        {
            m_oLog.LogDump(strMsg, bNewLine);
        }

        public bool LogTMEMEnabled
        {
            get
            {
                return _bLogTMEM;
            }
        }

        public void LogTMEM(string strMsg)
        {
            m_oLog.Log(strMsg);
        }



        /// <summary>
        /// Writes only when some log level is on.
        /// </summary>
        public void LogAny(string strMsg, bool bNewLine)
        {
            if (m_oLog.AnyLogLevelSwitchedON)
            {
                m_oLog.Log(strMsg, bNewLine);
            }
        }

        public bool LogAnyLevelIsSwitchedOn
        {
            get
            {
                return m_oLog.AnyLogLevelSwitchedON;
            }
        }

        /// <summary>
        /// Pass-throughs to the shared TMEM object for string lengths, time stamp, encoding and the
        /// program name and number fields.
        /// </summary>
        public byte TMEMstrLenSect3userName
        {
            get
            {
                return _oTMEM.StrLenSect3userName;
            }
        }

        public byte TMEMstrLenSect2progrName
        {
            get
            {
                return _oTMEM.StrLenSect3progrName;
            }
        }

        public byte TMEMstrLenSect4attCode
        {
            get
            {
                return _oTMEM.StrLenSect4attCode;
            }
        }

        public byte TMEMstrLenSect4compName
        {
            get
            {
                return _oTMEM.StrLenSect4compName;
            }
        }

        public void TMEMdateTimeSet2Now()
        {
            _oTMEM.DateTimeSet2Now();
        }

        public byte[] TMEMsectionEncode(byte bySectionNo, byte[] byaHeader)
        {
            return _oTMEM.SectionEncode(bySectionNo, byaHeader);
        }

        public string TMEMsect2progrName
        {
            get
            {
                return _oTMEM.ProgramName;
            }
            set
            {
                _oTMEM.ProgramName = value;
            }
        }

        public byte TMEMsect1stdProgrNo
        {
            get
            {
                return _oTMEM.StandardProgramNo;
            }
            set
            {
                _oTMEM.StandardProgramNo = value;
            }
        }

        /// <summary>
        /// FAPI asks for the value of a command from the program selected on the PC side. Only knee
        /// mode is answered, by filling the bytes from the program's motion direction. False means
        /// no value was supplied: no program is selected or the command is not handled.
        /// </summary>
        public bool ProgramEnquiry_ByteArray(eFAPICommands eCmd, ref byte[] bya, bool bDisplay)
        {
            switch (eCmd)
            {
                case eFAPICommands.eFAPI_CMD_KNEE_MODE:
                    OBProgram oAppSideProg = ProgrMngr.CurrentlySelectedProgramGet(); // which program is currently selected by user at PC-side?
                    if (oAppSideProg != null)
                    {
                        AdjustableControls.MatrixOutputSet(oAppSideProg._eMdir, ref bya);
                        if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogProgrMngrBasics))
                        {
                            m_oLog.Log("ProgrMngr: " + (bDisplay == true ? "displaying" : "saving") + " program value " + eCmd.ToString() + "=" + oAppSideProg._eMdir.ToString() + " to device.");
                        }
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Answers the hand program number. The cast to UInt16 keeps the low 16 bits.
        /// </summary>
        public bool ProgramEnquiry_UInt16(eFAPICommands eCmd, ref UInt16 unValue, bool bDisplay)
        {
            switch (eCmd)
            {
                case eFAPICommands.eFAPI_CMD_HAND_PROGRAM_NO:
                    OBProgram oAppSideProg = ProgrMngr.CurrentlySelectedProgramGet();
                    if (oAppSideProg != null)
                    {
                        unValue = (UInt16)oAppSideProg._nHandProgramNo;
                        if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogProgrMngrBasics))
                        {
                            m_oLog.Log("ProgrMngr: " + (bDisplay == true ? "displaying" : "saving") + " program value " + eCmd.ToString() + "=" + unValue.ToString() + " to device.");
                        }
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// The trigger threshold comes per channel from the boost values. The two-channel threshold
        /// is the same value for channel 1 and channel 2. Any other channel, or no selected
        /// program, returns false.
        /// </summary>
        public bool ProgramEnquiry_UInt16_ch(eFAPICommands eCmd, eChannel eChannel, ref UInt16 unValue, bool bDisplay)
        {
            switch (eCmd)
            {
                case eFAPICommands.eFAPI_CMD_TRIG_THD:
                    OBProgram oAppSideProg = ProgrMngr.CurrentlySelectedProgramGet();
                    if (oAppSideProg != null)
                    {
                        if (eChannel == eChannel.CHANNEL_1)
                        {
                            unValue = (UInt16)oAppSideProg._nBoostCh1;
                        }
                        else if (eChannel == eChannel.CHANNEL_2)
                        {
                            unValue = (UInt16)oAppSideProg._nBoostCh2;
                        }
                        else
                        {
                            return false;
                        }
                        if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogProgrMngrBasics))
                        {
                            m_oLog.Log("ProgrMngr: " + (bDisplay == true ? "displaying" : "saving") + " program value " + eCmd.ToString() + "=" + unValue.ToString() + " to device.");
                        }
                        return true;
                    }
                    break;
                case eFAPICommands.eFAPI_CMD_2CHTHRESHOLD:
                    OBProgram oAppSideProg2 = ProgrMngr.CurrentlySelectedProgramGet();
                    if (oAppSideProg2 != null)
                    {
                        if ((eChannel == eChannel.CHANNEL_1) || (eChannel == eChannel.CHANNEL_2))
                        {
                            unValue = (UInt16)oAppSideProg2._n2CHthreshold;
                            if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogProgrMngrBasics))
                            {
                                m_oLog.Log("ProgrMngr: " + (bDisplay == true ? "displaying" : "saving") + " program value " + eCmd.ToString() + "=" + unValue.ToString() + " to device.");
                            }
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Answers the grip force monitor value only for device code EDevCSMOO2, taken from the
        /// program's maximum grip force.
        /// </summary>
        public bool ProgramEnquiry_UInt16_devc(eFAPICommands eCmd, eDeviceCode eDevc, ref UInt16 unValue, bool bDisplay)
        {
            switch (eCmd)
            {
                case eFAPICommands.eFAPI_CC_MONITOR:
                    if (eDevc == eDeviceCode.EDevCSMOO2)
                    {
                        OBProgram oAppSideProg = ProgrMngr.CurrentlySelectedProgramGet();
                        if (oAppSideProg != null)
                        {
                            unValue = (UInt16)oAppSideProg._nMaxGripForce;
                            if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogProgrMngrBasics))
                            {
                                m_oLog.Log("ProgrMngr: " + (bDisplay == true ? "displaying" : "saving") + " program value " + eCmd.ToString() + "=" + unValue.ToString() + " to device.");
                            }
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Answers only a HI threshold on device EDevCSMOO2, picking the opening or the closing
        /// value from the direction. Every other threshold kind or device returns false. The log
        /// shows the raw value and its percentage.
        /// </summary>
        public bool ProgramEnquiry_WRC(eFAPICommands eCmd, eDeviceCode eDevc, eKindOfThreshold eKot, eMotionDirection eMdir, ref UInt16 unValue1for1024, bool bDisplay)
        {
            switch (eCmd)
            {
                case eFAPICommands.eFAPI_CMD_WRIST_ROTATION:
                case eFAPICommands.eFAPI_CMD_WRC_THRESHOLD:
                case eFAPICommands.eFAPI_CC_CURRENT_PRESET:
                case eFAPICommands.eFAPI_CC_TARGET:
                    OBProgram oAppSideProg = _oProgrMngr.CurrentlySelectedProgramGet();
                    if (oAppSideProg != null)
                    {
                        if ((eKot == eKindOfThreshold.eThreshold_HI) && (eDevc == eDeviceCode.EDevCSMOO2))
                        {
                            if (eMdir == eMotionDirection.eMdir_Opening)
                            {
                                unValue1for1024 = (UInt16)oAppSideProg._nWrcHi4Opening;
                            }
                            else if (eMdir == eMotionDirection.eMdir_Closing)
                            {
                                unValue1for1024 = (UInt16)oAppSideProg._nWrcHi4Closing;
                            }
                        }
                        else
                        {
                            return false;
                        }

                        if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogProgrMngrBasics) || m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogOutsideLibDataConversion))
                        {
                            m_oLog.Log("WRC/ProgrMngr: " + (bDisplay == true ? "displaying" : "saving") + " program value " + eCmd.ToString() + "=1for1024." + unValue1for1024.ToString() + "=" + AdjustableControls.ConvertPercentageFrom1For1024(unValue1for1024).ToString() + "%% to device.");
                        }
                        return true;
                    }
                    break;
            }
            return false;
        }




        /// <summary>
        /// The communication layer's connection callback. It returns early while the retry dialog
        /// is open or a shutdown is in progress. It then maps library states to wizard and
        /// synchronization states.
        /// </summary>
        public void ConnectionStateChanged(ConnectionState eNewState)
        {
            if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogDumping)) 
            {
                m_oLog.Log("ConnectionStateChanged to: '" + eNewState.ToString() + "'");
                m_oLog.Log(" internal ConnectionState='" + _oPHScom.ConnectionState.ToString() + "'");
            }
            if (    true == _bModalDlgCmdRepeatCurrOpened   )
            {
                //  AVOID an access violation that occurs if the "retry cmd dialog" is opened and in a
                //  the background a retry cmd is started.
                string strMessage = "WORKAROUND: Not responding to ConnectionStateChanged event " +
                    "during the 'Retry to send command'-dialog is opened.";
                if (m_oLog.AnyLogLevelSwitchedON) m_oLog.Log(strMessage);
                return;
            }
            if ( ( true == phsEdBASE._bShutdownOnProgress ) )
            {
                //  AVOID an access violation that occurs if the background thread
                //  communicating with the device tries to update the editor's state
                //  AFTER the user closed the app for datastation (during shutdown)
                //  process. CONCLUSION: Suppressing the events is a good work-
                //  around here!
                string strMessage = "WORKAROUND: Suppressing the ConnectionStateChanged event " +
                    "during application shutdown to prevent accessing invalid windows.";
                if (m_oLog.AnyLogLevelSwitchedON) m_oLog.Log(strMessage);
                return;
            }

            // Any state other than Connected cancels a pending settings load.
            if (eNewState != ConnectionState.eConnStateConnected)
            {
                _bLoadingOfSettingsInvoked = false;
            }
            // Stores whether this event was Connected, so the read of all settings starts only on
            // the first of several Connected events in a row. For example, Connected then
            // Connected starts one read, and any other event in between allows the next one.
            bool bDummy = false;
            switch (eNewState)
            {
                case ConnectionState.eConnStateLibDisconnected:
                    SynchronizationState = eConnectionState.eConnState_Disconnected;
                    break;

                // No suitable adapter was found, so the stored last device is cleared and the next
                // start searches from scratch.
                case ConnectionState.eConnStateDongleNotFound:
                    LastBluetoothDeviceSave("", "");
                    if ( m_oLog.AnyLogLevelSwitchedON )
                    {
                        m_oLog.Log("");
                        m_oLog.Log("No appropriate bluetooth device found. Therefore the application");
                        m_oLog.Log("  cleaned up name and address of the last bluetooth device at the database.");
                        m_oLog.Log("");
                    }
                    _oWizard.StateConnecting = eStateConnecting.eSc_Inquiry;
                    break;

                // A lost link falls back to Connecting, while the editors keep showing the loaded
                // settings and the wizard switches to its device-lost page.
                case ConnectionState.eConnStateConnectionLost:
                    _oWizard.ConnectionJustLost = true;
                    SynchronizationState = eConnectionState.eConnState_Connecting;
                    AppStateSet4AllEditors(eAppState.eAppState_SettingsLoaded);
                    _oWizard.StateChangedToDeviceLost();
                    break;

                case ConnectionState.eConnStateDeviceConnected:
                    _oWizard.StateConnecting = eStateConnecting.eSc_ConnDongle;
                    break;

                case ConnectionState.eConnStateDeviceDetected:
                    _oWizard.ConnectionJustLost = false;
                    break;

                case ConnectionState.eConnStateCallingDevice:
                    _oWizard.StateConnecting = eStateConnecting.eSc_CallingDev;
                    break;

                case ConnectionState.eConnStateConnected:
                    if (_bLogAllCommunication) m_oLog.Log("------------------> Connected <---------------------");
                    if (m_bDummy == false)
                    {
                        if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogCmdStack))
                        {
                            m_oLog.Log("Stopping dump and downloading all data...");
                        }
                        CmdStackBaseDataAndAllSettingsRead(false);
                    }
                    bDummy = true;
                    break;

                // Once Bluetooth is up, the modal device selection dialog is shown from within
                // this callback.
                case ConnectionState.eConnStateBluetoothUP:
                    OBBAselectBtDevice();
                    break;
            }
            m_bDummy = bDummy;
        } 


        



        private void WizardDownloadProgressInitialize()
        {
            this.Wizard.DownloadProgress = 0;
        }

        /// <summary>
        /// Adds a dot only for messages strictly longer than the prefix that start with it. The
        /// prefix alone adds nothing.
        /// </summary>
        public void DongleProtocolReceived(string strProtocol)
        {
            if (strProtocol.Length > "INQUIRY_PARTIAL".Length)
            {
                if (strProtocol.Substring(0, "INQUIRY_PARTIAL".Length) == "INQUIRY_PARTIAL")
                {
                    Wizard.TextBody = Wizard.TextBody + " .";
                }
            }
        }


        /// <summary>
        /// The progress bar follows only the TMEM read and write, program write and read-all
        /// stacks, as a percentage done.
        /// </summary>
        private void _oPHScom_OnStackProceeding(object sender, OnStackProceedingEventArgs oEventArgs)
        {
            eKindOfCmdStack eStackNo = (eKindOfCmdStack)oEventArgs._nKindOfCmdStack;
            if ((eStackNo == eKindOfCmdStack.eStackTMEMread) || (eStackNo == eKindOfCmdStack.eStackTMEMwrite) || (eStackNo == eKindOfCmdStack.eStackProgramWrite) || (eStackNo == eKindOfCmdStack.eStackReadAll))
            {
                Wizard.DownloadProgress = oEventArgs._nCostsDonePerc;
            }
        }

        /// <summary>
        /// Restarts dumping only while synchronized. Otherwise the request is dropped.
        /// </summary>
        private void _oPHScom_OnDumpRestart(object sender)
        {
            if (this.SynchronizationState == eConnectionState.eConnState_Synchronized)
            {
                Dumping = true; 
            }
        } 

        /// <summary>
        /// Any failed command in the stack disconnects and returns false. Handled kinds that return
        /// directly give true. Read-all and program write fall through to the dump restart check
        /// and then return false.
        /// </summary>
        private bool _oPHScom_OnStackFinished(object sender, OnStackFinishedEventArgs oEventArgs)
        {
            Wizard.DownloadProgress = -1;
            eKindOfCmdStack eStackNo = (eKindOfCmdStack)oEventArgs.m_nKindOfCmdStack;
            if (oEventArgs.m_nCmdsSucceeded != oEventArgs.m_nCmdCount)
            {
                if (_bLogAllCommunication) m_oLog.Log("going to disconnect...");
                OBBA_Disconnect(); // because: There was a problem with one of stacked cmds.
                return false;
            }

            switch (eStackNo)
            {
                // Base data is done. OnNextStack starts the read of all settings next.
                case eKindOfCmdStack.eStackBaseDataRead:
                    _oAdjCtrls.StackReadBASEDATAfinished(true);
                    return true;

                case eKindOfCmdStack.eStackTMEMread:
                    return true;

                // After a TMEM write, the last settings are saved and the program is reselected
                // from the device, so the names shown match the device.
                case eKindOfCmdStack.eStackTMEMwrite:
                    LastSettingsSAVEtoDB();
                    this.ProgrMngr.SelectProgramByDeviceInformation();
                    return true;

                // Reaching Synchronized runs the setter's full synchronized branch: program
                // selection, saving, wizard decision and fan-out.
                case eKindOfCmdStack.eStackReadAll:
                    _oAdjCtrls.StackReadALLfinished(true);
                    SynchronizationState = eConnectionState.eConnState_Synchronized;
                    // TabCodeCurrentTab is 0 while no tab is active, and EditorByTabCodeGet
                    // returns null for 0; then there is no shown tab to refresh.
                    phsEdBASE curEd = EditorByTabCodeGet(TabCodeCurrentTab);
                    if (curEd != null)
                    {
                        curEd.Refresh();
                    }
                    break;

                // A finished program write stops tab 2's loading mode and returns all editors to
                // the connected state. The wizard goes back to its last page or closes.
                case eKindOfCmdStack.eStackProgramWrite:
                    phsEdBASE phsEd2 = EditorByTabCodeGet(2);
                    if (phsEd2 != null)
                    {
                        phsEd2.ProgramLoading = false;
                    }
                    AppStateSet4AllEditors(eAppState.eAppState_ConnSync);
                    if (_oWizard.Active)
                    {
                        WizardRecoverLastState();
                    }
                    else
                    {
                        this.Wizard.State = eWizardState.eWs_Closed;
                    }
                    if (_oPHScom.StackTag == (int)eStackTag.eStackTag_ProgramLoadSetup)
                    {
                        // the cmdstack WriteProgram has been started by the 3rd editor (setup):
                        // after the device has saved the new program all its data is taken over again.
                        _oAdjCtrls.StackReadALLfinished(true);
                        SynchronizationState = eConnectionState.eConnState_Synchronized;
                    } 
                    else
                    {
                        // For writes started elsewhere, tab 2's state machine continues its own
                        // sequence.
                        if (phsEd2 != null) 
                        {
                            phsEd2.StateMachineRun();
                        }
                    }
                    phsEdBASE curEd3 = EditorByTabCodeGet(TabCodeCurrentTab);
                    if (curEd3 != null)
                    {
                        curEd3.Refresh();
                    }
                    break;

                case eKindOfCmdStack.eStackDatalog:
                case eKindOfCmdStack.eStackCalibrationZero:
                case eKindOfCmdStack.eStackCalibrationADC:
                case eKindOfCmdStack.eStackChargeDevice: 
                    m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLog_N_A);
                    return true;
            }
            // Only stacks that reach this point can restart the dump here: read-all, program write
            // and kinds not listed above. The restart needs both FAPI's flag and a synchronized
            // link.
            if( ( true == _oPHScom.DumpRestartOnStackSucceeded ) 
                 && ( eConnectionState.eConnState_Synchronized == SynchronizationState) ) 
            {
                if ( m_oLog.LogLevelIsSwitchedOn( eLogLevel.eLogCmdStack ) )
                {
                    m_oLog.Log( "STACK: Dump will be restarted (caus' the stack " + _oPHScom.StackKind.ToString()  + " has successfully finished).");
                }
                Dumping = true;
            }
            return false;
        }


        /// <summary>
        /// Empty hooks in the base class. Tab 2 overrides them to run its sequence and report
        /// program loading.
        /// </summary>
        public virtual void StateMachineRun()
        {
        }

        public virtual bool ProgramLoading
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Stored as a job value in the data blob. The getter returns an empty string when the
        /// value is missing, the blob is absent or anything throws. The setter swallows failures.
        /// </summary>
        public string BluetoothID
        {
            get
            {
                try
                {
                    if ((Editor.MyDataBlob != null) && (Editor.MyDataBlobEx.JobValueExists("BluetoothID") == true)) 
                    {
                        return (string)Editor.MyDataBlobEx.GetJobValue("BluetoothID", "");
                    }
                }
                catch (Exception)
                {
                }
                return "";
            }
            set
            {
                try
                {
                    Editor.MyDataBlobEx.SetJobValue("BluetoothID", value, MELTAZA.ELNOREN.Data.Category.JobDataStateChanged, "phsEdBASE");
                    if (m_oLog.AnyLogLevelSwitchedON)
                    {
                        m_oLog.Log("Set BluetoothID at database to '" + value + "'.");
                    }
                }
                catch (Exception) 
                {
                }
            }
        }

        /// <summary>
        /// Restores the remembered wizard state of the current tab. Nothing happens while no tab is
        /// current (code 0).
        /// </summary>
        public void WizardRecoverLastState()
        {
            phsEdBASE oEditor = EditorByTabCodeGet(TabCodeCurrentTab);
            if (oEditor != null)
            {
                oEditor.Wizard.State = oEditor.m_eWizardLastState;
            }
        }


        /// <summary>
        /// Fills the TMEM's user, company, program name, standard number (low byte) and Bluetooth
        /// name first, then starts the program write. Its end is handled in OnStackFinished under
        /// eStackProgramWrite.
        /// </summary>
        public void CmdStackWriteProgramInvoke(string strProgramName, int nStdProgramNo)
        {
            _oTMEM.UserName = phsEdBASE._strUserName;
            _oTMEM.CompanyName = phsEdBASE._strCompanyName;
            _oTMEM.ProgramName = strProgramName;
            _oTMEM.StandardProgramNo = (byte)nStdProgramNo;
            _oTMEM.BluetoothID = _oPHScom.BluetoothName;
            AppStateSet4AllEditors(eAppState.eAppState_SettingsLoaded);
            Wizard.State = eWizardState.eWsUploadProgram;
            _oWizard.DownloadProgress = 0;
            PHScom.CmdStack_WriteProgram();
        }

        /// <summary>
        /// Starts the read chain with the base-data stack. ReloadAfterResetToFactoryDefaults passes
        /// true and the normal connect passes false.
        /// </summary>
        public void CmdStackBaseDataAndAllSettingsRead(bool bProcessingLoadFactoryDefaults)
        {
            WizardDownloadProgressInitialize();
            this.Wizard.State = eWizardState.eWsReadALL;
            _oPHScom.CmdStack_BaseDateRead(bProcessingLoadFactoryDefaults); // this cmdstack no longer runs dump, this cmdstack starts the complete cmd stack if finished.
        }

        /// <summary>
        /// Each stack starter resets progress to 0 and sets the matching wizard page before FAPI
        /// starts the stack.
        /// </summary>
        public void CmdStackReadTMEMinvoke()
        {
            WizardDownloadProgressInitialize();
            this.Wizard.State = eWizardState.eWsTMEMread;
            _oPHScom.CmdStack_TMEMread();
        }

        /// <summary>
        /// Callers pass null or an explicit list of section numbers, such as {1, 2} after a setup
        /// program load.
        /// </summary>
        public void CmdStackWriteTMEMinvoke(Byte[] byaSections2Write, bool bProcessingLoadFactoryDefaults)
        {
            WizardDownloadProgressInitialize();
            this.Wizard.State = eWizardState.eWsTMEMwrite;
            _oPHScom.CmdStack_TMEMwrite(byaSections2Write, bProcessingLoadFactoryDefaults);
        }

        public void ReloadAfterResetToFactoryDefaults()
        {
            CmdStackBaseDataAndAllSettingsRead(true);
        }

        /// <summary>
        /// False when no communication object exists, instead of throwing.
        /// </summary>
        public bool StackProceessing
        {
            get {
                return ( _oPHScom != null ? _oPHScom.StackProcessing : false ); }
        }

        /// <summary>
        /// Chains the next stack from the kind that just ended. The demand flag is true when the
        /// current stack tag marks a program load from setup.
        /// </summary>
        private void _oPHScom_OnNextStack(object sender, int nPreviousCmdStack)
        {
            bool bDemandingAll = (_oPHScom.StackTag == (int)eStackTag.eStackTag_ProgramLoadSetup);
            eKindOfCmdStack eStack = (eKindOfCmdStack)nPreviousCmdStack;
            switch (eStack)
            {
                // Base data always leads to the read of all settings, with the demand flag
                // forwarded.
                case eKindOfCmdStack.eStackBaseDataRead:
                    _oPHScom.CmdStack_ReadAll(bDemandingAll);
                    break;

                // After a TMEM write, the user, company and Bluetooth fields are refreshed and the
                // TMEM is written again.
                case eKindOfCmdStack.eStackTMEMwrite:
                    _oTMEM.CompanyName = phsEdBASE._strCompanyName;
                    _oTMEM.UserName = phsEdBASE._strUserName;
                    _oTMEM.BluetoothID = _oPHScom.BluetoothName;
                    ConnProgrCtrlsAssignState();
                    CmdStackWriteTMEMinvoke(null, false);
                    break;

                // With the demand flag set, the settings are matched to a standard program. All
                // sections are written when the user data differ, otherwise only sections 1 and 2.
                // Without the flag, the TMEM is read.
                case eKindOfCmdStack.eStackTMEMread:
                    if (bDemandingAll == true)
                    {
                        if (this.StdProgramByMatchingSettingsFind() == true) 
                        {
                            if (m_oLog.AnyLogLevelSwitchedON)
                            {
                                LogAny("ProgrMngr: after loaded factory defaults the std.program " + TMEMsect1stdProgrNo.ToString() + " has been set to the current one", true);
                                LogAny("           caus' its settings match to that std.program. the program name '" + this.TMEMsect2progrName + "will be written to the TMEM.", true);
                            }
                        }
                        else
                        {
                            LogAny("ProgrMngr - WARNING: factory defaults do not match any std.program! but the firmware's Reset command", true);
                            LogAny("                     should load settings matching a std.program.", true);

                        }
                        if (this.TMEMuserDataDiffer() == true)
                        {
                            _oTMEM.CompanyName = phsEdBASE._strCompanyName;
                            _oTMEM.UserName = phsEdBASE._strUserName;
                            _oTMEM.BluetoothID = _oPHScom.BluetoothName;
                            ConnProgrCtrlsAssignState();
                            CmdStackWriteTMEMinvoke(null, true);
                        }
                        else
                        {
                            Byte[] bySections2Write = { 1, 2 };
                            CmdStackWriteTMEMinvoke(bySections2Write, true);
                        }                        
                    }
                    else
                    {
                        CmdStackReadTMEMinvoke();
                    }
                    break;

                case eKindOfCmdStack.eStackDatalog:
                case eKindOfCmdStack.eStackCalibrationZero:
                case eKindOfCmdStack.eStackCalibrationADC:
                case eKindOfCmdStack.eStackChargeDevice:
                    // The flag is set only around this call, so DumpingOrTaggedToDumpAgain sees a
                    // dump that FAPI will restart while the settings are handled.
                    _bDumpingRestartTagPass2NextStack = true;
                    ProgramRelevantSettingChanged(0);
                    _bDumpingRestartTagPass2NextStack = false;
                    break;
            }
        }

        /// <summary>
        /// Fills the command number, description and retry count into texts 118 and 119. For
        /// example, command 5 after 2 retries replaces %CMDNO% with 5 and %RETRIES% with 2. The
        /// flag around the modal box stops connection events from being processed while it is open.
        /// </summary>
        public bool CmdStackFailedAsk4RetryAbort(int nCmdNo, int nCmdIdentificationCode, string strCmdName, int nRetriesAlreadyDone)
        {
            string strCaption = translate(118).Replace("%CMDNO%", nCmdNo.ToString());
            string strCommandDescr = translate(119).Replace("%CMDDESCRIPTION%", strCmdName);
            string strMsg = strCommandDescr.Replace("%RETRIES%", nRetriesAlreadyDone.ToString());           
            _bModalDlgCmdRepeatCurrOpened = true;
            if (MessageBox.Show(strMsg, strCaption, MessageBoxButtons.RetryCancel) == DialogResult.Retry)
            {
                _bModalDlgCmdRepeatCurrOpened = false;
                return true;
            }
            _bModalDlgCmdRepeatCurrOpened = false;
            return false;
        }

        /// <summary>
        /// Asks only when the feedback carries a non-empty command. A missing command, or Cancel,
        /// disconnects and returns false.
        /// </summary>
        public bool CmdFailedAsk4RetryAbort(FeedbExpected oFeedb)
        {
            if (oFeedb != null)
            {
                if (oFeedb.m_byaCommand != null)
                {
                    if (oFeedb.m_byaCommand.Length > 0)
                    {
                        string strMessage = (translate(154)).Replace("%CMDNAME%", oFeedb.m_strCommandName);
                        if (MessageBox.Show(strMessage, translate(155), MessageBoxButtons.RetryCancel) == DialogResult.Retry)
                        {
                            return true; // repeat
                        }
                    }
                }
            }
            OBBA_Disconnect();  // because: There was a problem with one of stacked cmds.
            return false;
        }

        public bool DownloadOfAllSettingsComplete
        {
            get 
            { 
                return _oPHScom.DownloadOfAllSettingsComplete; 
            }
        }

        /// <summary>
        /// Writes the settings file at once, unlike the MachineSettingSet wrappers below.
        /// </summary>
        public void LastBluetoothDeviceSave(String strLastBTDeviceName, String strLastBTDeviceAddress)
        {
            base.AppSettings.SetMachineSetting("LastBluetoothDevice_Name", strLastBTDeviceName);
            base.AppSettings.SetMachineSetting("LastBluetoothDevice_Address", strLastBTDeviceAddress);
            base.AppSettings.WriteSettings();
            if (m_oLog.AnyLogLevelSwitchedON)
            {
                String strMessage = "OBBA saved LAST DEVICE for next connection to XML configuration file: DeviceName=" + strLastBTDeviceName + " DeviceAddress=" + strLastBTDeviceAddress;
                m_oLog.Log(strMessage);
            }
        }

        /// <summary>
        /// Unpacks one dump block into the shared signal statics. The packed format needs at least
        /// 11 bytes. Byte 0 is skipped; then come byte pairs for EMG1, EMG2, speed and wrist
        /// rotation, one byte for battery and one for rotation info. Each ADC pair is converted to
        /// RSV and capped at 255, so 300 becomes 255 and 120 stays 120.
        /// </summary>
        public void ValidDumpDataBlockReceived(DumpValues oDumpValues)
        {
            if (_oPHScom.DPATenabled == true)
            {
                // eNewFormat -> EMG-Channel 1 + EMG-Channel 2, Battery-State, Speed, WRC and WRC-Info 
                byte[] byaVDDBdata = _oPHScom.DPATbuffer;
                if ((byaVDDBdata != null) && (byaVDDBdata.Length >= 11))
                {
                    AdjustableControls._oTransformerCH1.ADC = FAPI.MergeBytes(byaVDDBdata[1], byaVDDBdata[2]);
                    int nDummy = AdjustableControls._oTransformerCH1.RSV;
                    _bySignalEMG1 = (byte)(nDummy > 255 ? 255 : nDummy);
                    AdjustableControls._oTransformerCH2.ADC = FAPI.MergeBytes(byaVDDBdata[3], byaVDDBdata[4]);
                    nDummy = AdjustableControls._oTransformerCH2.RSV;
                    _bySignalEMG2 = (byte)(nDummy > 255 ? 255 : nDummy);
                    _nBattState = (Int32)(byaVDDBdata[5]);

                    int nSpeed = FAPI.MergeBytes(byaVDDBdata[6], byaVDDBdata[7]);
                    _nSpeed = (Int16)nSpeed;

                    AdjustableControls._oTransformerWRCany.ADC = FAPI.MergeBytes(byaVDDBdata[8], byaVDDBdata[9]);
                    nDummy = AdjustableControls._oTransformerWRCany.RSV;
                    _byWRCanyValue = (byte)(nDummy > 255 ? 255 : nDummy);
                    _byWRCinfo = byaVDDBdata[10];

                    DumpDataGathering(_bySignalEMG1, _bySignalEMG2);
                    return;
                }
            }
            // OLD SOFTWARE: A list of values Battery-State, Speed, WRC and WRC-Info...
            oDumpValues.Reset();
            foreach (DumpValue oDumpVal in oDumpValues)
            {
                int nValue = (oDumpVal.m_bActivated == true ? oDumpVal.m_nValue : 0);
                if (oDumpVal.m_strIdent == "EMG1")
                {
                    AdjustableControls._oTransformerCH1.ADC = nValue;
                    int nDummy = AdjustableControls._oTransformerCH1.RSV;
                    _bySignalEMG1 = (byte)(nDummy > 255 ? 255 : nDummy);
                }
                else if (oDumpVal.m_strIdent == "EMG2")
                {
                    AdjustableControls._oTransformerCH2.ADC = nValue;
                    int nDummy = AdjustableControls._oTransformerCH2.RSV;
                    _bySignalEMG2 = (byte)(nDummy > 255 ? 255 : nDummy);
                }
                else if (oDumpVal.m_strIdent == "BATT")
                {
                    _nBattState = nValue;
                }
                else if (oDumpVal.m_strIdent == "SPEED")
                {
                    _nSpeed = (Int16)nValue;
                }
                else if (oDumpVal.m_strIdent == "WRC")
                {
                    // WRC - Value
                    int nDummy = (int)this.AdjustableControls.ConvertRSVfrom1For1024((UInt32)nValue);
                    _byWRCanyValue = (byte)(nDummy > 255 ? 255 : nDummy);
                }
                else if (oDumpVal.m_strIdent == "WRCINFO")
                {
                    // WRC-Info (from drive, Opening = 1, Closing = 2, Standstill = 4 )
                    _byWRCinfo = (byte)nValue;
                }
            }
            DumpDataGathering(_bySignalEMG1, _bySignalEMG2);
        }



        /// <summary>
        /// Empty hook in the base class that receives both EMG bytes after each decoded block.
        /// </summary>
        public virtual void DumpDataGathering(byte bySignalEMG1, byte bySignalEMG2)
        {
        }


        public virtual void SetDumpDataEx(byte[] dumpData, int iDumpData)
        {
            MyoGraph mg = AdjustableControls.EMGCtrl;
        }

        /// <summary>
        /// Sends the graph data to TabObjectCurrenTab, which stays set after BecomeInactive, so the
        /// last active tab keeps receiving it.
        /// </summary>
        public virtual void SetDumpData(byte[] dumpData, int iDumpData)
        {
            if (_DDU_EMGctrl == true)
            {
                TabObjectCurrenTab.SetDump(dumpData, iDumpData); // the data goes to the currently active editor
            }
        }


        private void SetDump(byte[] dumpData, int iDumpData)
        {
            if (this.AdjustableControls.EMGCtrl != null)
            {
                this.AdjustableControls.EMGCtrl.SetData(dumpData, iDumpData);
            }
        }


        /// <summary>
        /// Without a graph, this overload reports true, while the direct overload below reports
        /// false.
        /// </summary>
        protected virtual bool DrawMyoData(int n)
        {
            if (this.AdjustableControls.EMGCtrl != null)
            {
                return this.AdjustableControls.EMGCtrl.Draw(n);
            }
            return true;
        }

        protected virtual bool DrawMyoData(byte[] emg, int n)
        {
            if (this.AdjustableControls.EMGCtrl != null)
            {
                this.AdjustableControls.EMGCtrl.DrawDirect(emg, n);
                return true;
            }
            return false;
        }
  
        public void ValidDumpDataDraw()
        {
        }
        

        /// <summary>
        /// Needs more than one sample. It draws the current tab's graph, then feeds the stored EMG,
        /// speed and rotation values and the battery to that tab's controls, each part gated by its
        /// switch.
        /// </summary>
        protected void ValidDumpDataDraw(int nData)
        {
            Transformer dummmy = new Transformer();
            if ((TabObjectCurrenTab != null) && (nData > 1))
            {
                if (_DDU_EMGctrl == true)
                {
                    TabObjectCurrenTab.DrawMyoData(nData);
                }
                if (m_oTabCurrentlyOpened != null)
                {
                    m_oTabCurrentlyOpened.AdjustableControls.SignalFromDumpData(_bySignalEMG1, _bySignalEMG2, _nSpeed, _DDU_MyoBoySpeed, _DDU_MyoBoyVU, _DDU_WRC, _byWRCinfo, _byWRCanyValue);
                    if (_DDU_BattState == true)
                    {
                        m_oTabCurrentlyOpened.AdjustableControls.BatteryFromDumpData(_nBattState);
                    }
                }
            }
        }

        /// <summary>
        /// Always reports all three values as enabled.
        /// </summary>
        public void DumpValueConfigurationGet(ref bool bEMG1, ref bool bEMG2, ref bool bBattState)
        {
            bEMG1 = bEMG2 = bBattState = true;
        }


        /// <summary>
        /// Feedback to a program-relevant command outside a stack is treated as a user change.
        /// Inside a stack it is ignored, since the stack's end is handled in OnStackFinished.
        /// </summary>
        public void CmdFeedbackReceived(FeedbExpected oFeedback)
        {
            switch ((eFAPICommands)oFeedback.m_nCommandIdentification)
            {
                case eFAPICommands.eFAPI_CMD_KNEE_MODE:
                case eFAPICommands.eFAPI_CMD_TRIG_THD:
                case eFAPICommands.eFAPI_CMD_HAND_PROGRAM_NO:
                case eFAPICommands.eFAPI_CC_MONITOR:
                case eFAPICommands.eFAPI_CMD_WRC_THRESHOLD:
                case eFAPICommands.eFAPI_CMD_2CHTHRESHOLD:
                case eFAPICommands.eFAPI_CC_TARGET:
                    if (_oPHScom.StackProcessing == false )
                    {
                        m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLog_N_A);
                        ProgramRelevantSettingChanged(1);
                    }
                    break;
            }
        }



        public void TMEMread()
        {
        }

        public void TMEMwrite()
        {
        }



        public virtual void EMGdataEx(byte bySignalEMG1, byte bySignalEMG2, int nBattState) 
        {
            int nTabcode = TabCodeCurrentTab;
            phsEdBASE phsEd = EditorByTabCodeGet(nTabcode);
            if (phsEd != null)
            {
                phsEd.EMGdata(bySignalEMG1, bySignalEMG2, nBattState);
            }
        }


        public virtual void EMGdata(byte bySignalEMG1, byte bySignalEMG2, int nBattState)
        {
        }

        /// <summary>
        /// Returns the current shared values, which OnLoHi_AnyThresholdSet can change. An unknown
        /// kind gives 0.
        /// </summary>
        public byte ThresholdOnLoHiDefaultGet(eKindOfThreshold eThreshold)
        {
            switch (eThreshold)
            {
                case eKindOfThreshold.eThreshold_ON:
                    return _byONrsv;

                case eKindOfThreshold.eThreshold_LO:
                    return _byLOrsv;

                case eKindOfThreshold.eThreshold_HI:
                    return _byHIrsv;
            }
            return 0;
        }

        /// <summary>
        /// Only channel 1 is stored. Values from 0 to 254 are kept, and anything else becomes 255,
        /// so 300 and -5 both give 255. Only a new HI value calls every editor's OnLoHi_IsSet.
        /// </summary>
        public void OnLoHi_AnyThresholdSet(eChannel eCh, eKindOfThreshold eThreshold, int nOnHiThreshold)
        {
            if (eCh == eChannel.CHANNEL_1)
            {
                byte byThreshold = (byte)((nOnHiThreshold >= 0) && (nOnHiThreshold < 255) ? nOnHiThreshold : 255);
                switch (eThreshold)
                {
                    case eKindOfThreshold.eThreshold_HI:
                        _byHIrsv = byThreshold; 
                        Editors.Reset();
                        foreach (phsEdBASE oEditor in Editors)
                        {
                            oEditor.OnLoHi_IsSet();
                        } 
                        break;

                    case eKindOfThreshold.eThreshold_LO:
                        _byLOrsv = byThreshold;
                        break;

                    case eKindOfThreshold.eThreshold_ON:
                        _byONrsv = byThreshold;
                        break;
                }
            }
        }
        
        /// <summary>
        /// The setters change the settings in memory only. LastBluetoothDeviceSave and
        /// DynArmSelectionDlgPos_Save call WriteSettings to store them.
        /// </summary>
        public string MachineSettingGet(string strKey, string strDefault)
        {
            return AppSettings.GetMachineSetting(strKey, strDefault);
        }

        public void MachineSettingSet(string strKey, string strValue)
        {
            AppSettings.SetMachineSetting(strKey, strValue);
        }

        public bool MachineSettingGet(string strKey, bool bDefault)
        {
            return AppSettings.getMachineSettingBoolean(strKey, bDefault);
        }

        public void MachineSettingSet(string strKey, bool bValue)
        {
            AppSettings.SetMachineSetting(strKey, bValue);
        }

        public virtual void OnLoHi_IsSet()
        {
        }



        /// <summary>
        /// Fills both refs in every case, with empty strings when nothing is stored. True only when
        /// name and address are both non-empty.
        /// </summary>
        public bool LastBluetoothDeviceRead(ref string strLastBTDeviceName, ref string strLastBTDeviceAddress)
        {
            strLastBTDeviceName = AppSettings.GetMachineSetting("LastBluetoothDevice_Name", "");
            strLastBTDeviceAddress = AppSettings.GetMachineSetting("LastBluetoothDevice_Address", "");
            if ((strLastBTDeviceName.Length > 0) && (strLastBTDeviceAddress.Length > 0))
            {
                if (m_oLog.AnyLogLevelSwitchedON)
                {
                    m_oLog.Log("");
                    m_oLog.Log("Application read data of the last used bluetooth device from DB and tries to reconnect to it: ");
                    m_oLog.Log("  device name='" + strLastBTDeviceName + "'");
                    m_oLog.Log("  device address = '" + strLastBTDeviceAddress + "'");
                    m_oLog.Log("");
                }
                return true;
            }
            if (m_oLog.AnyLogLevelSwitchedON)
            {
                m_oLog.Log("");
                m_oLog.Log("Remarks: There is no data of the last used bluetooth device saved at the DB.");
                m_oLog.Log("  the entire bluetooth enviroment will be analysed.");
                m_oLog.Log("");
            }
            return false;
        }

        /// <summary>
        /// Centres a 300 by 100 dialog on this tab. For a tab at screen X 100 with width 800, the
        /// left edge is 100 + 400 - 150 = 350.
        /// </summary>
        public void ShowAttention(string strBody, string strBtnText)
        {
            MELTAZA.Galmevia.OBUIAttention.ElbAttentionDlg oDlg2 = new MELTAZA.Galmevia.OBUIAttention.ElbAttentionDlg();
            oDlg2.BottomButtonCaption = strBtnText;
            oDlg2.LabelText = strBody;
            oDlg2.Width = 300;
            oDlg2.Height = 100;
            Point apt = this.PointToScreen(new Point(0, 0));
            oDlg2.DlgPosLeft = apt.X + this.Width / 2 - oDlg2.Width / 2;
            oDlg2.DlgPosTop = apt.Y + this.Height / 2 - oDlg2.Height / 2;
            oDlg2.ShowDialog(this);
        }




        /// <summary>
        /// Editors missing any of the three caption labels are skipped entirely.
        /// </summary>
        public void CaptionSet(string strCaptionLine1, string strCaptionLine1b, string strCaptionLine2)
        {
            Editors.Reset();
            foreach (phsEdBASE oEditor in Editors)
            {
                AdjustableControls oCtrls = oEditor.AdjustableControls;
                if ((oCtrls != null) && (oCtrls.CaptionLine1 != null) && (oCtrls.CaptionLine1b != null) && (oCtrls.CaptionLine2 != null))
                {
                    oCtrls.CaptionLine1.Text = strCaptionLine1;
                    oCtrls.CaptionLine1b.Text = strCaptionLine1b;
                    oCtrls.CaptionLine2.Text = strCaptionLine2;
                    oCtrls.CaptionPositionDetermine();
                }
            }
        }


        // Translate Dlg_AddToFavorits
        private string oDlg_Translate(int nCode)
        {
            return translate(nCode);
        }

        /// <summary>
        /// Lists the favourites and the standard program names in the dialog. An empty resulting
        /// name means nothing was chosen. Otherwise the current UI values become a new program with
        /// standard number 0, which overwrites a favourite of the same name or is added as a new
        /// one.
        /// </summary>
        public void AddToFavorits()
        {
            bool bLogToFavorits = m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogProgrMngrBasics);

            DlgAddToFavorits oDlg = new DlgAddToFavorits();
            oDlg.Translate += new DlgAddToFavorits.TranslateHandler(oDlg_Translate);
            oDlg.m_strTitle = translate(305); // "Add the current settings to the favorits"; 
            oDlg.m_strBtnTextSave = translate(301);  // "Add this program to the favorits";  
            oDlg.m_strBtnTextDelete = translate(302); // "Delete" ;
            oDlg.m_strBtnTextCancel = translate(303); // "Do not change favorits and close this window"; 
            oDlg.m_strLabelProgramName = translate(304);// "Program name:"; 
            oDlg.m_strGroupBoxListAndDelete = translate(306); // "Delete a program from the list of favorits:" 
            oDlg.m_strLvwColProgNames = translate(307); // "Program name"; 
            oDlg.m_strLvwColProgDate = translate(308);// "Date of entry"; 
            oDlg.m_strReallyOverwriteProgram = translate(309);

            Programs alFavs = ProgrMngr.Favorits;
            alFavs.Reset(); // without the reset the currently selected item pointer is wrong
            foreach (OBProgram oProg in alFavs)
            {
                oDlg.ListViewCtrl_PopulateWithItem(oProg.InternalProgramName, "");
            }

            alFavs = ProgrMngr.StdPrograms;
            foreach (OBProgram oProg in alFavs)
            {
                oDlg.m_alStdProgs.Add(_oProgrMngr.StandardProgramNameGet(oProg._nStandardProgramNo));
            }

            oDlg.StartPosition = FormStartPosition.CenterParent;
            oDlg.ShowDialog();

            if (oDlg.m_strResultingProgramName.Length > 0)
            {
                OBProgram oProgNew = new OBProgram(0);
                ProgrMngr.TransferUIvalues2Program(ref oProgNew);
                oProgNew.InternalProgramName = oDlg.m_strResultingProgramName;
                oProgNew._nStandardProgramNo = 0;
                OBProgram oProgExisting = ProgrMngr.FavoritGetByName(oDlg.m_strResultingProgramName);
                if (oProgExisting != null)
                {
                    // Overwriting saves the favourites to the database directly. Adding a
                    // favourite only updates tab 2's list here.
                    ProgrMngr.FavoritOverwriteEx(oProgExisting._ulUID, oProgNew);
                    ProgrMngr.FavoritsSaveToDB(); 
                    if (bLogToFavorits) m_oLog.Log("ProgrMngr: Overwritten existing favorit '" + oProgNew.InternalProgramName + "'.");
                }
                else
                {
                    ProgrMngr.FavoritAdd(oProgNew);
                    phsEdBASE phsEd2 = EditorByTabCodeGet(2);
                    if (phsEd2 != null)
                    {
                        phsEd2.ProgramSelectionControl_UpdateContent();
                    }
                    if (bLogToFavorits) m_oLog.Log("ProgrMngr: added new favorit '" + oProgNew.InternalProgramName + "'."); 
                }
                // When synchronized, a changed name or user data leads to a TMEM write with the
                // new program name. Offline, the last settings are reloaded instead.
                if ((SynchronizationState == eConnectionState.eConnState_Synchronized))
                {
                    if (TMEMuserDataDiffer() || (oProgNew.InternalProgramName != _oTMEM.ProgramName))
                    {
                        _oTMEM.CompanyName = phsEdBASE._strCompanyName;
                        _oTMEM.UserName = phsEdBASE._strUserName;
                        _oTMEM.BluetoothID = _oPHScom.BluetoothName;
                        _oTMEM.ProgramName = (oProgNew._nStandardProgramNo > 0 ? "" : oProgNew.InternalProgramName);
                        _oTMEM.StandardProgramNo = (byte)oProgNew._nStandardProgramNo;
                        ProgrMngr.SelectProgramByDeviceInformation();
                        ConnProgrCtrlsAssignState();
                        CmdStackWriteTMEMinvoke(null, false);
                    }
                }
                else
                {
                    _bOfflineDataLoaded = ProgrMngr.LastSettingsLoadFromDataBlob();
                } // oProgNew
            } // c.ResultingProgramName.Length
        } // AddToFavorits


        /// <summary>
        /// Compares only user and company names. The program fields and the Bluetooth ID are not
        /// part of the check.
        /// </summary>
        public bool TMEMuserDataDiffer()
        {
            if ((_oTMEM.UserName != phsEdBASE._strUserName) || (_oTMEM.CompanyName != phsEdBASE._strCompanyName))
            {
                return true;
            }
            return false;
        }
          

        /// <summary>
        /// Tab 1 runs the licence check before the base initialises. A failed check throws
        /// OBEditorLoadException and ends the load.
        /// </summary>
        public override bool Initialise()
        {
            if (m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogEditorsBasicAndMisc))
            {
                m_oLog.Log("BASE.Initialise(tab=" + m_nTabCode.ToString() + ").");
            }
            if (m_nTabCode == 1)
            {
                RegistrationCheck();
            }
            return base.Initialise();
        }


        /// <summary>
        /// Clears the company and attention text, then loads the licence library. If it cannot
        /// load, a message is shown and the method returns without throwing, so loading continues.
        /// A negative error code selects an expiry or a generic message. Success copies company and
        /// attention into the shared statics.
        /// </summary>
        public virtual void RegistrationCheck()
        {
            phsEdBASE._strCompanyName = "";
            phsEdBASE._strAttention = "";
            WOBR6RUNT oR6 = new WOBR6RUNT();
            if ((oR6 == null) || (oR6.DLLloaded == false))
            {
                MessageBox.Show("Fatal, internal error", @"Couldn't load dll OBR6RUNT.dll at 1rst Editor.", MessageBoxButtons.OK);
                return;
            }
            oR6.PCversion = "";
            oR6.Version = YODA_ARCHIVE_VERSION;
            oR6.ProductID = 54;                
            oR6.ApplicationCode = "MyolinoSoft";
            oR6.ApplicationName = "MyolinoSoft";
            int nError = 0;
            string strError = "";
            string strMessage = "";
            eLicenseCheckResult r = oR6.CheckLicense(ref nError);
            if (nError < 0)
            {
                strError = oR6.ErrorString(nError);
                if (r == eLicenseCheckResult.eLcrExpired)
                {
                    strMessage = "License for MoylinoSoft has expired";
                }
                else
                {
                    strMessage = "The license check of MyolinoSoft failed. Please contact the EvvoDor Support to solve this problem. ErrorCode= 0x" + nError.ToString("X") + ".";
                }
            }
            else
            {
                phsEdBASE._strCompanyName = oR6.udCompanyName;
                phsEdBASE._strAttention = oR6.udAttention;
                m_oLog.Log("");
                m_oLog.Log("License check");
                m_oLog.Log("-------------");
                m_oLog.Log("LicenseCheck SUCCEEDED.");
                m_oLog.Log("company='" + _strCompanyName + "'");
                m_oLog.Log("attention='" + _strAttention + "'");
                m_oLog.Log("");
            }
            // Any result other than OK, even when nError is not negative, throws an
            // OBEditorLoadException, which the host shows as a load error.
            if (r != eLicenseCheckResult.eLcrOK)
            {
                string strMsg = strMessage + " Internal error: '" + strError + "'";
                if (m_oLog.AnyLogLevelSwitchedON)
                {
                    m_oLog.Log(strMsg);
                }
                throw new MELTAZA.ELNOREN.OBEditorLoadException(strMessage, ""); // Throw to OBEditor Exception - ends up with clean dialog
            }
        }

  
        /// <summary>
        /// Reads the encrypted user name and password from the data blob, decrypts both, and checks
        /// them with the password library. An empty name gives -1. Levels 0 to 15 are accepted and
        /// logged. Anything else resets the level to 0, shows an error and asks the host to close
        /// the job at once.
        /// </summary>
        public virtual void GetLogonData()
        {
            phsEdBASE._strUserName = "";
            phsEdBASE._nSecurityLevel = 0;

            IDataAccessible oDABlob = MyDataBlob;
            if (oDABlob != null)
            {
                Crypto oCrypto = new Crypto();

                string strCipheredLoginName = (string)oDABlob.GetStateValue("uName", "");
                phsEdBASE._strUserName = oCrypto.DecryptPwd(strCipheredLoginName);
                string strCipheredPassword = (string)oDABlob.GetStateValue("uPass", "");
                string strUserPass = oCrypto.DecryptPwd(strCipheredPassword);

                object obj1 = oDABlob.GetStateValue("uLevel", "");
                if (obj1.ToString().Length > 0)
                {
                    Int32 nUserLevel = (Int32)oDABlob.GetStateValue("uLevel", "");
                }

                if (phsEdBASE._strUserName.Length > 0)
                {
                    string strObdLibPath = System.IO.Path.Combine(Application.StartupPath, "obdlib.dll");
                    MELTAZA.ELNOREN.GalleRo.OBDLibWrapper objOBDLwrapper = new MELTAZA.ELNOREN.GalleRo.OBDLibWrapper();
                    phsEdBASE._nSecurityLevel = objOBDLwrapper.CheckPassword(string.Empty, "YODA", phsEdBASE._strUserName, strUserPass);
                }
                else
                {
                    phsEdBASE._nSecurityLevel = -1;
                }

                if ((phsEdBASE._nSecurityLevel >= 0) && (phsEdBASE._nSecurityLevel <= 15))
                {
                    if (m_oLog.AnyLogLevelSwitchedON)
                    {
                        m_oLog.Log("");
                        m_oLog.Log("USER LOGON");
                        m_oLog.Log("----------");
                        m_oLog.Log("Password Security Level (range 0-to-15): " + phsEdBASE._nSecurityLevel.ToString());
                        m_oLog.Log("user name='" + phsEdBASE._strUserName + "' (this is the name the user logged on)");
                        m_oLog.Log("");
                    }
                }
                else
                {
                    m_oLog.Log("ERROR: decrypted login and passwd as passed by the data station to the first editor "
                        + " didn't pass the CheckPassword routine of OBDLIB.dll. "
                        + "This is an INTERNAL error (to solve that problem you must debug the application).");
                    phsEdBASE._nSecurityLevel = 0;

                    string strMessage = "Invaid DataStation startup for MyolinoSoft. "
                        + "Missing result of user name and password check. "
                        + "Please contact EvvoDor software support for solving this problem.";
                    MessageBox.Show(strMessage, "Internal Error", MessageBoxButtons.OK);
                    base.OnRequestCloseJobImmediately(null); // =>shut down the editor
                }

            }

        }


        /// <summary>
        /// Only the current tab offers a report.
        /// </summary>
        protected virtual bool NeedPrint
        {
            get
            {
                return (this.m_nTabCode == this.TabCodeCurrentTab);
            }
        }

        /// <summary>
        /// Tab 1 first stops a running dump, waiting at most 2000 ms. The current tab returns one
        /// signal report, except tab 2, which returns an empty array. Other tabs return null.
        /// </summary>
        public override PrintableReportDetails[] GetPrintableReportDetails()
        {
            if (m_nTabCode == 1)
            {
                if (this.Dumping == true)
                {
                    this.DumpingStopEx(2000); // maximum 2 seconds
                }
            }

            if (NeedPrint == true)
            {
                if (m_nTabCode == 2)
                {
                    return new PrintableReportDetails[0];
                }
                PrintableReportDetails[] list = new PrintableReportDetails[1];
                PrintableReportDetails info = new PrintableReportDetails(this, "MyoSignalReport", this.translate(355));
                list[0] = info;
                return list;
            }

            return null;
        }

        /// <summary>
        /// Handles only the signal report. The result is true when the base preparation and the
        /// print preview both succeed.
        /// </summary>
        public override bool PreparePrintableReport(PrintableReportDetails reportDetails)
        {
            if (reportDetails != null && reportDetails.ReportID == "MyoSignalReport")
                if (base.PreparePrintableReport(reportDetails)) if (!this.PrintPreview()) return false; else return true;

            return false;
        }

        protected bool PrintPreview()
        {
            return this.AdjustableControls.PrintPreview();
        }

        /// <summary>
        /// Copies everything the report needs into the data blob. Sides other than left or right
        /// print an empty text. The EMG buffer is stored as a clone, so later changes to the
        /// caller's array do not alter it. The preview range comes from the dialog's start and end
        /// index.
        /// </summary>
        public void Printing(MELTAZA.Galmevia.ARCHIVE.PRINT.EMGDialog dlg, byte[] data)
        {
            if (dlg != null && data != null && MyDataBlob != null)
            {
                string side = "";

                switch (dlg.Side)
                {
                    case MELTAZA.Galmevia.ARCHIVE.HandSide.HAND_LEFT:
                        side = translate(320); // "LEFT";
                        break;
                    case MELTAZA.Galmevia.ARCHIVE.HandSide.HAND_RIGHT:
                        side = translate(321); // "RIGHT";
                        break;
                }

                MyDataBlob.SetPrintValue("Side", side);

                if (data != null)
                {
                    double[] ele = dlg.GetEleSetting();
                    int s = 0, e = 0;
                    MyDataBlob.SetPrintValue("MyoThresholdCH1", 0);

                    MyDataBlob.SetPrintValue("TimePerBlock", dlg.TimePerBlock);
                    MyDataBlob.SetPrintValue("ch1Setting", ele[0]);
                    MyDataBlob.SetPrintValue("ch2Setting", ele[1]);
                    dlg.GetPreviewIndex(data, ref s, ref e);
                    MyDataBlob.SetPrintValue("fromidx", s);
                    MyDataBlob.SetPrintValue("toidx", e);
                    MyDataBlob.SetPrintValue(YODA_EMGBUFFER_ID, data.Clone());
                    MyDataBlob.SetPrintValue("bwmode", dlg.PrintColor == 1);
                    MyDataBlob.SetPrintValue("myoNote", dlg.ToString());
                    MyDataBlob.SetPrintValue("blockSize", dlg.BlockSize);
                    MyDataBlob.SetPrintValue("IncludeJobReport-Yoda", true);
                    string str0 = "";
                    int nADCatSpecifiedMinimum = 0;
                    int nProgramNo = 0;
                    str0 = ProgramNameGetCurrent();
                    nADCatSpecifiedMinimum = (Int32)AdjustableControls._unEventLevelCh1ADC; 
                    nProgramNo = (Int32)AdjustableControls._unDeviceProgramNo;
                    OBProgram p = _oProgrMngr.CurrentlySelectedProgramGet();
                    if (p != null)
                    {
                        Int16 nStdProgNo = (Int16)p._nStandardProgramNo; // 0 = non-std-program-no
                    }
                    MyDataBlob.SetPrintValue("2chThresholdADC", nADCatSpecifiedMinimum);
                    MyDataBlob.SetPrintValue("HIthresholdRSV", (Int32)_byHIrsv);
                    MyDataBlob.SetPrintValue("CurrentProgramSelected", str0);
                    MyDataBlob.SetPrintValue("HandProgramNo", nProgramNo);
                    MyDataBlob.SetPrintValue("LogObject", m_oLog);
                } // GuardClause (Data-Print)
            } // NotNull ^(dlg, data, MyDataBlob) 
        } // Printing


        /// <summary>
        /// Archive helpers over the data blob. Each returns null when there is no blob.
        /// </summary>
        public object GetEMGData(IPackage p)
        {
            if (MyDataBlob != null)
            {
                return MyDataBlob.GetJobValue(YODA_EMGBUFFER_ID, null, p);
            }
            else return null;
        }

        public IPackage GetPackage(string fileName)
        {
            if (MyDataBlob != null)
            {
                return MyDataBlob.GetPackage(YODA_ARCHIVE_GROUP, fileName, YODA_ARCHIVE_VERSION);
            }
            else return null;
        }

        public object GetUserData(IPackage pakage)
        {
            if (MyDataBlob != null)
            {
                return MyDataBlob.GetJobValue(YODA_USERDATA_ID, null, pakage);
            }
            else return null;

        }

        /// <summary>
        /// Always the current time in the short "g" format, whatever the package.
        /// </summary>
        public string ArchiveTime(IPackage pakage)
        {
            return DateTime.Now.ToString("g");
        }

        public string ArchiveType(IPackage pakage)
        {
            return "?Type";
        }

        public System.Collections.ArrayList QueryPackages()
        {
            if (MyDataBlob != null)
            {
                return MyDataBlob.QueryPackages(YODA_ARCHIVE_GROUP);
            }
            return null;
        }

        #region ExportImport

        /// <summary>
        /// Marks untranslated keys with a leading question mark, so key "X" shows as "?X".
        /// </summary>
        private string Translate(object sender, object key)
        {
            return "?" + key.ToString();
        }

      



        // Inform PHS Import and Export objects that application value is "MyolinoSoft"

        private bool ExportTo(MELTAZA.Galmevia.ARCHIVE.EXPIMP.ExportImport sender, string fileName, int iFilter)
        {
            // Writes the application and data version header values that CheckVersion tests on
            // import.
            sender["Application"] = "MyolinoSoft";
            sender["DataVersion"] = "PHS-1.0";

            // Filter indexes start at 1 in the order added, so 2 is the text filter. Only that
            // filter runs the text export and returns true.
            if (sender is MELTAZA.Galmevia.ARCHIVE.EXPIMP.Export && iFilter == 2)
            {
                ((MELTAZA.Galmevia.ARCHIVE.EXPIMP.Export)sender).ExportToText(true);
                return true;
            }

            return false;
        }

      

        // handle click event from menu item
        // add new export or import event handler

        private void ExportToFile(object sender, EventArgs e)
        {
            // Export works on tab 1 only. A running dump is stopped before the dialog opens on the
            // tab 1 graph's data.
            if (this.AdjustableControls != null)
            {
                if (m_nTabCode == 1)
                {
                    if (this.Dumping == true)
                    {
                        this.Dumping = false;
                    }
                    MELTAZA.Galmevia.ARCHIVE.EXPIMP.Export oExpFilters = new MELTAZA.Galmevia.ARCHIVE.EXPIMP.Export(this.AdjustableControls.EMGCtrl);
                    oExpFilters.Translate += new MELTAZA.Galmevia.ARCHIVE.Translate(Translate);
                    oExpFilters.ExportTo += new MELTAZA.Galmevia.ARCHIVE.EXPIMP.Archive(ExportTo);
                    oExpFilters.AddFilter("MyolinoSoft files", "*.phs");
                    oExpFilters.AddFilter("Text files", "*.txt");
                    oExpFilters.InitialDirectory = @"c:\";
                    oExpFilters.DefaultExt = "phs";
                    oExpFilters.Open();

                }
            }
        }

        /// <summary>
        /// Rejects a file whose application value differs from the fixed string. A different data
        /// version sets NeedConvert. Every other key is accepted.
        /// </summary>
        private bool CheckVersion(MELTAZA.Galmevia.ARCHIVE.EXPIMP.ExportImport sender, object key, object val)
        {
            if (key.ToString() == "Application")
            {
                // only the Application value is defined in older versions
                if (val.ToString() == "MyolinoSoft")
                {
                    ((MELTAZA.Galmevia.ARCHIVE.EXPIMP.Import)sender).VersionChecked = true;
                }
                else
                {
                    return false;
                }
            }

            // after the Application Value is checked
            // the value of the DataVersion will be checked
            // if it's not the required version the file can be converted
            // inform the Import object with the property NeedConvert
            if (key.ToString() == "DataVersion" && val.ToString() != "PHS-1.0")
            {
                ((MELTAZA.Galmevia.ARCHIVE.EXPIMP.Import)sender).NeedConvert = true;
            }
            return true;
        }

        /*
         * In this event you can import or convert values of the file
         */
        private bool ImportFrom(MELTAZA.Galmevia.ARCHIVE.EXPIMP.ExportImport sender, string fileName, int iFilter)
        {
            // Filter 1 is the first filter added (*.phs). Any other index is converted by the
            // method below, and true is returned whatever the conversion gives.
            if (iFilter != 1)  // Import value only if the filter is not the Paula filter
            {
                this.ConvertFromPaula(sender, fileName);
                return true;  // returning true for processing of the PHS-Import object
            }

            return false;
        }

        /// <summary>
        /// Opens the file, requires three fixed letters at its start, skips header blocks, then
        /// reads up to 60000 bytes and hands them to the graph's converter. Any exception gives
        /// false, and the reader is closed in the finally block on every path.
        /// </summary>
        private bool ConvertFromPaula(MELTAZA.Galmevia.ARCHIVE.EXPIMP.ExportImport sender, string fileName)
        {
            System.IO.BinaryReader read = null;

            try
            {
                if (this.AdjustableControls != null)
                {
                    read = new System.IO.BinaryReader(System.IO.File.Open(fileName, System.IO.FileMode.Open));

                    byte[] data = null;
                    char[] text = new char[16];

                    read.Read(text, 0, 8);
                    if (text[0] != 'M')
                    {
                        Translate(this, "NoPaulaFile");
                        return false;
                    }
                    if (text[1] != 'O')
                    {
                        Translate(this, "NoPaulaFile");
                        return false;
                    }
                    if (text[2] != 'T')
                    {
                        Translate(this, "NoPaulaFile");
                        return false;
                    }

                    read.Read(text, 0, 3);

                    data = new byte[888];
                    read.Read(data, 0, 136);

                    read.Read(data, 0, data.Length);
                    data = new byte[60000];
                    read.Read(data, 0, data.Length);

                    return this.AdjustableControls.EMGCtrl.ConverFrom(data, (int)data.Length, 0x04, (ushort)0x6000, 2.55); 
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (read != null) read.Close();
            }

            return false;
        }

        /* 
         * Add event handler for import and export and open the file dialog    
         */
        private void ImportFromFile(object sender, EventArgs e)
        {
            // Import runs only from tab 1. After stopping a running dump, it works on the graph of
            // the tab currently shown, and nothing happens when no tab is current.
            if (this.AdjustableControls != null && m_nTabCode == 1)
            {
                if (this.Dumping == true)
                {
                    this.Dumping = false;
                }
                if (m_oTabCurrentlyOpened != null)
                {
                    m_oTabCurrentlyOpened.ImportFromFile();
                }
            }

        }

        private void ImportFromFile()
        {
            // The import object routes text lookups, file reading and the version check back to
            // the handlers in this class.
            MELTAZA.Galmevia.ARCHIVE.EXPIMP.Import oImpFilters = new MELTAZA.Galmevia.ARCHIVE.EXPIMP.Import(this.AdjustableControls.EMGCtrl);

            oImpFilters.Translate += new MELTAZA.Galmevia.ARCHIVE.Translate(Translate); 
            oImpFilters.ImportFrom += new MELTAZA.Galmevia.ARCHIVE.EXPIMP.Archive(ImportFrom);
            oImpFilters.CheckVersion += new MELTAZA.Galmevia.ARCHIVE.EXPIMP.CheckVersion(CheckVersion);
            oImpFilters.AddFilter("MyolinoSoft files", "*.phs");
            oImpFilters.AddFilter("Paula files", "*.myo");
            oImpFilters.InitialDirectory = @"c:\";
            oImpFilters.DefaultExt = "phs";
            oImpFilters.Open();

        }
        #endregion


        /// <summary>
        /// Finds an existing package by exact name among the group's packages. Null when none
        /// matches or there is no blob.
        /// </summary>
        private IPackage GetPackage(string packageGroupName, string packageName)
        {
            System.Collections.ArrayList packages;

            if (this.MyDataBlob != null)
            {
                packages = this.MyDataBlob.QueryPackages(packageGroupName);

                foreach (IPackage pak in packages)
                {
                    if (pak.PackageName == packageName)
                    {
                        return pak;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The EMG array is stored as a clone, and any exception is swallowed, so the caller gets
        /// no sign of failure.
        /// </summary>
        public void save_SaveData(string fileName, byte[] emg, byte[] userData)
        {
            try
            {
                if (this.MyDataBlob != null)
                {
                    IPackage p = this.MyDataBlob.GetPackage(YODA_ARCHIVE_GROUP, fileName, YODA_ARCHIVE_VERSION);
                    this.MyDataBlob.SetJobValue(YODA_USERDATA_ID, (object)userData, MELTAZA.ELNOREN.Data.Category.JobDataStateChanged, YODA_EDITOR_ID, p);
                    this.MyDataBlob.SetJobValue(YODA_EMGBUFFER_ID, (object)emg.Clone(), MELTAZA.ELNOREN.Data.Category.JobDataStateChanged, YODA_EDITOR_ID, p);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Clears every job value of the named package. A missing package is ignored.
        /// </summary>
        internal void DeleteDataItem(object sender, string name)
        {
            IPackage p = this.GetPackage(YODA_ARCHIVE_GROUP, name);

            if (p != null)
            {
                this.MyDataBlob.ClearJobValuesForPackage(p);
            }

        }

        /// <summary>
        /// Moves data only when both the EMG buffer and the user data exist. It writes them to the
        /// new package before clearing the old one, and returns false otherwise with the old
        /// package untouched.
        /// </summary>
        internal bool RenameDataItem(object sender, string oldname, string newname)
        {
            IPackage oldp = this.GetPackage(YODA_ARCHIVE_GROUP, oldname);

            if (oldp != null)
            {
                object emg = this.GetJobValue(YODA_EMGBUFFER_ID, null, oldp);
                object userdata = this.GetJobValue(YODA_USERDATA_ID, null, oldp);
                if (emg != null && userdata != null)
                {
                    IPackage newp = this.GetPackage(YODA_ARCHIVE_GROUP, newname, YODA_ARCHIVE_VERSION);
                    if (newp != null)
                    {
                        this.MyDataBlob.SetJobValue(YODA_USERDATA_ID, userdata, MELTAZA.ELNOREN.Data.Category.JobDataStateChanged, YODA_EDITOR_ID, newp);
                        this.MyDataBlob.SetJobValue(YODA_EMGBUFFER_ID, emg, MELTAZA.ELNOREN.Data.Category.JobDataStateChanged, YODA_EDITOR_ID, newp);
                        this.MyDataBlob.ClearJobValuesForPackage(oldp);
                        return true;
                    }
                }
            }
            return false;
        }

        private IPackage GetPackage(string groupName, string package, string ver)
        {
            if (this.MyDataBlob != null)
            {
                return this.MyDataBlob.GetPackage(groupName, package, ver);
            }
            return null;
        }

        private object GetJobValue(string key, object defVal, IPackage p)
        {
            if (this.MyDataBlob != null)
            {
                return this.MyDataBlob.GetJobValue(key, defVal, p);
            }
            return null;
        }

        /// <summary>
        /// Lists the devices the library found, lets the user pick one and calls only the device
        /// whose name and address both match. The dialog size comes from the machine settings and
        /// is 0 when never saved. A cancelled or empty selection disconnects. Width and height are
        /// saved only after a selection, with the stored position written back unchanged.
        /// </summary>
        public void OBBAselectBtDevice()
        {
            bool bLog = m_oLog.LogLevelIsSwitchedOn(eLogLevel.eLogDumping);
            // 1. Query devices
            List<BluetoothDevice> alBluetoothDevices = new List<BluetoothDevice>(); 
            alBluetoothDevices = _oPHScom.AvaliableBTdevices;
            BTdeviceSelectorDlg oDlg = new BTdeviceSelectorDlg();
            oDlg.m_strCaptTitleBar = translate(338); 
            oDlg.m_strCaptListBoxLabel = translate(339) + ":";  // without the colon the user wouldn't be able to distinguish
            oDlg.m_strCaptBtnSelect = translate(340);              // between this listbox and its description text
            oDlg.m_strCaptBtnCancel = translate(103); // '&Cancel'
            oDlg.TranslateStrings();
            
            foreach (BluetoothDevice oBtObject in alBluetoothDevices)
            {
                if (bLog) 
                {
                    m_oLog.Log("OBBA - found bluetooth device: " + oBtObject.Name + " / " + oBtObject.Address);
                }
                oDlg.BTDevice_Add(oBtObject.Name, oBtObject.Address);
            }

            DynArmSelectionDlgPos_Read();
            oDlg.nInitialWidth = m_nDynArmSelectionDlgWidth;
            oDlg.nInitialHeight = m_nDynArmSelectionDlgHeight;
            try
            {
                // If PointToScreen throws, the dialog keeps its default position.
                Point ptAbsPos4Tab = this.PointToScreen(new Point(0, 0));
                oDlg.nPosX = ptAbsPos4Tab.X + this.Width / 2;
                oDlg.nPosY = ptAbsPos4Tab.Y + this.Height / 2;
            }
            catch (Exception)
            {
            }
            oDlg.ShowDialog();
            // 3. Connect
            BTDevice oSelection = oDlg.m_oBTSelectedDevice;
            if ((oDlg.m_bCancelled == false) && (oSelection != null))
            {
                if (bLog) m_oLog.Log("OBBA - finally selected: " + oSelection.strName + " (adr=" + oSelection.strAddress + ")");
                foreach (BluetoothDevice oBtObject in alBluetoothDevices)
                {
                    if (oBtObject.Name == oSelection.strName)
                    {
                        if (oBtObject.Address == oSelection.strAddress)
                        {
                            _oPHScom.MelriRex_BTname = oSelection.strName;
                            _oPHScom.MelriRex_BTaddress = oSelection.strAddress;
                            _oPHScom.MelriRex_CallBluetoothDevice(oBtObject);
                        }
                    }
                }
                m_nDynArmSelectionDlgWidth = oDlg.nWidth;
                m_nDynArmSelectionDlgHeight = oDlg.nHeight;
                DynArmSelectionDlgPos_Save();
            }
            else // Cancel.
            {
                this.OBBA_Disconnect();
            }
            Focus();
        }
   
 
        /// <summary>
        /// Any MyoGraph added to this tab becomes its graph and is created and configured before
        /// the base handles the addition. A second graph replaces the first.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
	        if ( e.Control is MyoGraph )
	        {
                _oEMGctrl = e.Control as MyoGraph;
                _oEMGctrl.Create();
                EMGCtrlSet();
	        }
            base.OnControlAdded(e);
        }


        /// <summary>
        /// Reads the position and size of the bluetooth device selection dialog from the machine settings
        /// </summary>
        /// <returns></returns>
        private bool DynArmSelectionDlgPos_Read()
        {
            m_nDynArmSelectionDlgPosX = base.AppSettings.getMachineSettingInt("PHSdevSelectionDlgPosX", 0);
            m_nDynArmSelectionDlgPosY = base.AppSettings.getMachineSettingInt("PHSdevSelectionDlgPosY", 0);
            m_nDynArmSelectionDlgWidth = base.AppSettings.getMachineSettingInt("PHSdevSelectionDlgWidth", 0);
            m_nDynArmSelectionDlgHeight= base.AppSettings.getMachineSettingInt("PHSdevSelectionDlgHeight", 0);
            return true;
        }

        /// <summary>
        /// Saves the position and size of the bluetooth device selection dialog to the machine settings
        /// </summary>
        /// <returns></returns>
        private bool DynArmSelectionDlgPos_Save()
        {
            base.AppSettings.SetMachineSetting("PHSdevSelectionDlgPosX", m_nDynArmSelectionDlgPosX);
            base.AppSettings.SetMachineSetting("PHSdevSelectionDlgPosY", m_nDynArmSelectionDlgPosY);
            base.AppSettings.SetMachineSetting("PHSdevSelectionDlgWidth", m_nDynArmSelectionDlgWidth);
            base.AppSettings.SetMachineSetting("PHSdevSelectionDlgHeight", m_nDynArmSelectionDlgHeight);
            base.AppSettings.WriteSettings();
	        return true;
        }

        protected override void Dispose(bool disposing) 
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // DisposeEx runs on the first Dispose call only, not from the finalizer path with
            // disposing false: by then a newer tab 1 may own the shared statics.
            if (disposing && !IsDisposed) this.DisposeEx();
            base.Dispose(disposing);
        }


        /// <summary>
        /// Builds the editor menu, File then Import/export, whose two items call the import and
        /// export handlers. It then sets the final scaling mode to Font.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mnuStripEditor = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.filesToolStripMenuItem = new MELTAZA.ELNOREN.Forms.Controls.OBMenuStripItem();
            this.importExportToolStripMenuItem = new MELTAZA.ELNOREN.Forms.Controls.OBMenuStripItem();
            this.mnuImport = new MELTAZA.ELNOREN.Forms.Controls.OBMenuStripItem();
            this.mnuExport = new MELTAZA.ELNOREN.Forms.Controls.OBMenuStripItem();
            this.mnuStripEditor.SuspendLayout();

            this.mnuStripEditor.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.filesToolStripMenuItem});

            this.mnuStripEditor.Name = "mnuStripEditor";
            this.mnuStripEditor.Size = new System.Drawing.Size(102, 26);

            this.filesToolStripMenuItem.DirectlyAccessible = true;
            this.filesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importExportToolStripMenuItem});
            this.filesToolStripMenuItem.GlobalMenuName = "File";
            this.filesToolStripMenuItem.IsPermanent = false;
            this.filesToolStripMenuItem.Name = "filesToolStripMenuItem";
            this.filesToolStripMenuItem.OwnerName = "";
            this.filesToolStripMenuItem.Size = new System.Drawing.Size(101, 22);
            this.filesToolStripMenuItem.Text = "File";

            this.importExportToolStripMenuItem.DirectlyAccessible = true;
            this.importExportToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuImport,
            this.mnuExport});
            this.importExportToolStripMenuItem.GlobalMenuName = "FileImportExport";
            this.importExportToolStripMenuItem.IsPermanent = false;
            this.importExportToolStripMenuItem.Name = "importExportToolStripMenuItem";
            this.importExportToolStripMenuItem.OwnerName = "";
            this.importExportToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.importExportToolStripMenuItem.Text = "Import/ export...";

            this.mnuImport.DirectlyAccessible = true;
            this.mnuImport.GlobalMenuName = "Import MyoSignals";
            this.mnuImport.IsPermanent = false;
            this.mnuImport.Name = "mnuImport";
            this.mnuImport.OwnerName = "";
            this.mnuImport.Size = new System.Drawing.Size(173, 22);
            this.mnuImport.Text = "Import MyoSignals";
            this.mnuImport.Click += new System.EventHandler(this.ImportFromFile);

            this.mnuExport.DirectlyAccessible = true;
            this.mnuExport.GlobalMenuName = "Export MyoSignals";
            this.mnuExport.IsPermanent = false;
            this.mnuExport.Name = "mnuExport";
            this.mnuExport.OwnerName = "";
            this.mnuExport.Size = new System.Drawing.Size(173, 22);
            this.mnuExport.Text = "Export MyoSignals";
            this.mnuExport.Click += new System.EventHandler(this.ExportToFile);

            base.EditorMenu = this.mnuStripEditor;
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        /// <summary>
        /// Gives the adjustable-controls interface this editor's client area.
        /// </summary>
        Rectangle IEditor4AdjCtrls.ClientRectangle
        {
            get
            {
                return base.ClientRectangle;
            }
        }

    }
}
