/*
 * Drives a step-by-step wizard dialog over an editor, moving through connecting, EMG rendering,
 * signal and program selection, ELE options and grip-force steps. The State setter is the central
 * entry point. It records the last used step, switches the editor tab, and then either closes the
 * dialog through WizardDlgPUSH or creates and refreshes it through WizardDlgPOP. Finally it
 * enables or highlights the external ELE-options and grip-force controls. WizardDlgPOP resets
 * every text and button on each call and fills them again from the state, the running task and the
 * shared static connecting sub-state. The dialog's button events either move the state one step,
 * or start, cancel or disconnect the connection through the parent editor.
 */
using System;
using System.Windows.Forms;
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.Galmevia.OBArchiveData;
using MELTAZA.Galmevia.MelriRex;
using MELTAZA.Galmevia.RalleRex;
using MELTAZA.Galmevia.OBCtrlFrame;
using MELTAZA.Galmevia.OBUIAttention;
using MELTAZA.Galmevia.OBUIBatteryState;
using MELTAZA.Galmevia.OBUICustBtns;
using MELTAZA.Galmevia.OBUIMyoBoy4Yoda;
using MELTAZA.Galmevia.OBUISliders;
using MELTAZA.Galmevia.OBUIWizard;
using MELTAZA.Galmevia.OBUIWRCtrl;

namespace MELTAZA.ELNOREN.Editors
{
    /// <summary>
    /// Wraps one TelroDexDlg window for one parent editor. The dialog exists only while the state
    /// is not closed, and every visible change goes through the State setter or WizardDlgPOP.
    /// </summary>
    public class TelroDex
    {
        // >>> BEGIN OF CLASS PROPERTIES & METHODS <<<

        public const int TELRODEX_STD_WIDTH = 320, TELRODEX_STD_HEIGHT = 216, TELRODEX_SETUP_WIDTH = 230, TELRODEX_SETUP_HEIGHT = 300;

        // '******************
        // ' TelroDex Events
        // '******************

        public delegate void WizardDlgOpened(object sender);

        /// <summary>
        /// Raised only by WizardDlgPOP, when it has just created and shown a new dialog; later
        /// refreshes of an open dialog do not raise it.
        /// </summary>
        public event WizardDlgOpened OnWizardDlgOpened;

        public delegate void WizardDlgClosed(object sender);

        /// <summary>
        /// Raised by WizardDlgPUSH after the dialog is disposed, unless the caller passes
        /// bLeavingTab = true.
        /// </summary>
        public event WizardDlgClosed OnWizardDlgClosed;

        // >>> END OF CLASS PROPERTIES & METHODS <<<

        // >>> BEGIN OF MODULE: clsTelroDex <<<

        // '*******************
        // ' TelroDex Functions
        // '*******************

        public static double m_dWizardOpacity = 1.0d, m_dWizardOpacityMin = 0.6d;
        /// <summary>
        /// Transfer progress in percent, 0 to 100; -1 means there is no progress to show, and
        /// WizardDlgPOP then hides the progress bar.
        /// </summary>
        private int _nDownloadProgress = -1;
        /// <summary>
        /// Null whenever the wizard is closed: WizardDlgPOP creates it on first use, and
        /// WizardDlgPUSH closes, disposes and clears it.
        /// </summary>
        private TelroDexDlg m_oWizardDlg;
        /// <summary>
        /// Current wizard step, read by WizardDlgPOP and by every button handler; only the State
        /// setter and WizardDlgPUSH write it.
        /// </summary>
        private eWizardState m_eWizardState;
        private eWizardTaskOnProgress m_eWizardTask;
        /// <summary>
        /// Static, so the connecting sub-state is shared by every TelroDex instance in the process,
        /// not kept per editor.
        /// </summary>
        private static eStateConnecting _eStateConnecting = eStateConnecting.eSc_Undefined;
        /// <summary>
        /// Parent editor; most members dereference it without a null check, so the constructor
        /// argument is expected to be non-null.
        /// </summary>
        private IEditor4Wizard _IMyEditor;
        /// <summary>
        /// Backing field of Active; it changes only through the Active setter.
        /// </summary>
        private bool m_bWizardIsActive;
        /// <summary>
        /// When true, the State setter runs its full path even if the new state equals the current
        /// one; the setter clears it on entry.
        /// </summary>
        private bool m_bForcePaint;
        /// <summary>
        /// Read once in the constructor, so a later change of the editor's wizard log level does
        /// not affect this instance.
        /// </summary>
        public bool _bLog;
        /// <summary>
        /// Marks that the wizard was put into reconnecting by a lost device; it is cleared when the
        /// state moves into closed or when a connection attempt is cancelled.
        /// </summary>
        private bool _bStateBeforeWasDeviceLost;
        /// <summary>
        /// When true, WizardDlgPOP's default connecting branch treats the device as not connected,
        /// even if the editor reports a connection.
        /// </summary>
        private bool _bConnectionJustLost;
        /// <summary>
        /// External ELE-options control that CtrlExternalUICtrls enables and highlights; when it is
        /// null, its wrapper properties do nothing.
        /// </summary>
        private GPELEopt _oUICtrlELEoptions;
        /// <summary>
        /// External grip-force slider; its enabled flag is set here directly, but its attention
        /// flag is kept on the current tab's editor.
        /// </summary>
        private OBStdSlider _oUICtrlGripForce;

        /// <summary>
        /// Stores the parent and caches whether wizard logging is on; no dialog is created until a
        /// state other than closed is set.
        /// </summary>
        public TelroDex(IEditor4Wizard oIParent)
        {
            _IMyEditor = oIParent;
            _bLog = _IMyEditor.Editor.Log.LogLevelIsSwitchedOn(eLogLevel.LL_WIZARD);
        }

        /// <summary>
        /// Turning the wizard on or off always passes through the closed state, and the new value
        /// is broadcast to every editor.
        /// </summary>
        public bool Active
        {
            get
            {
                return m_bWizardIsActive;
            }

            set
            {
                // Assigning the current value again does nothing at all: there is no state reset,
                // no broadcast and no save.
                if (m_bWizardIsActive != value)
                {
                    m_bWizardIsActive = value;
                    // Setting closed first closes any open dialog and broadcasts false; the
                    // broadcast that follows then sends the real value. If the state was already
                    // closed and no repaint is forced, the State setter skips both the close and
                    // the false broadcast.
                    State = eWizardState.eWs_Closed;
                    if (_IMyEditor != null)
                    {
                        _IMyEditor.WizardActivatedSignal2AllEditors(value);
                        // The activation flag is stored as a machine setting only while the editor
                        // is synchronized, so changes made while unsynchronized are not kept.
                        if (_IMyEditor.Editor.Synchronized)
                        {
                            _IMyEditor.Editor.MachineSettingSet("YodaLastWizardActivated", m_bWizardIsActive);
                            if (_bLog)
                                Log("WIZARD: --> SAVED LAST WIZARD ACTIVATION STATE = " + (m_bWizardIsActive ? "ACTIVE" : "NOT Active"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a real change is logged; setting the same value again is silent.
        /// </summary>
        public bool StateBeforeWasDeviceLost
        {
            get
            {
                return _bStateBeforeWasDeviceLost;
            }
            set
            {
                if (_bStateBeforeWasDeviceLost != value)
                {
                    _bStateBeforeWasDeviceLost = value;
                    if (_bLog) Log("Wizard: Set LastStateBeforeWasDeviceLost tag to value '" + value.ToString() + "'.");
                }
            }
        }

        /// <summary>
        /// The State assignment redraws the dialog before the task becomes eWtopConnecting, so the
        /// connecting text for the new task only appears at the next WizardDlgPOP.
        /// </summary>
        public void StateChangedToDeviceLost()
        {
            if (_bLog) Log("Wizard: Connection state changed to: 'DeviceLost'");
            State = eWizardState.eWs_Reconnecting;
            WizardTaskOnProgress = eWizardTaskOnProgress.eWtopConnecting;
            StateBeforeWasDeviceLost = true;
        }

        /// <summary>
        /// Writes only when wizard logging was on at construction time; LogAny below writes in
        /// every case.
        /// </summary>
        public void Log(string strMsg)
        {
            if (_bLog) _IMyEditor.Editor.Log.Log(strMsg);
        }

        /// <summary>
        /// Used for messages that must appear whatever the log level is, such as the invalid-state
        /// error in WizardDlgPOP.
        /// </summary>
        public void LogAny(string strMsg)
        {
            _IMyEditor.Editor.Log.Log(strMsg);
        }

        /// <summary>
        /// Reads 1.0 while no dialog exists, and setting a value while closed is ignored rather
        /// than stored for later.
        /// </summary>
        public double Opacity
        {
            get
            {
                return m_oWizardDlg != null ? m_oWizardDlg.Opacity : 1.0d;
            }
            set
            {
                if (m_oWizardDlg != null)
                    m_oWizardDlg.Opacity = value;
            }
        }

        /// <summary>
        /// Forwards to the dialog's owner-move handler with null sender and arguments; it needs an
        /// open dialog, because m_oWizardDlg is not checked.
        /// </summary>
        public void Move()
        {
            m_oWizardDlg.Owner_Move(null, null);
        }

        // translate nCode by editors base class
        private string GetTranslation(int nCode)
        {
            // Without an editor, the code is wrapped as a visible marker, for example 310 becomes
            // "[?310?]".
            if (_IMyEditor != null)
                return _IMyEditor.translate(nCode);
            else
                return "[?" + nCode.ToString() + "?]";
        }

        /// <summary>
        /// The setter invalidates the dialog so the new text is painted, and does nothing while the
        /// dialog is closed.
        /// </summary>
        public string TextBody
        {
            get
            {
                return m_oWizardDlg.TextBody;
            }

            set
            {
                if (m_oWizardDlg != null)
                {
                    m_oWizardDlg.TextBody = value;
                    m_oWizardDlg.Invalidate();
                }
            }
        }

        /// <summary>
        /// Passes straight through to the dialog; unlike TextBody, it does not check for a closed
        /// dialog.
        /// </summary>
        public bool BottomButtonEnabled
        {
            get
            {
                return m_oWizardDlg.BottomBtnEnabled;
            }

            set
            {
                m_oWizardDlg.BottomBtnEnabled = value;
            }
        }

        /// <summary>
        /// Accepts progress only while a connection or a data transfer is running; any other value
        /// or state hides the bar.
        /// </summary>
        public int DownloadProgress
        {
            get
            {
                return _nDownloadProgress;
            }

            set
            {
                if (_bLog) Log("  Wizard: progress step " + value.ToString() + "/100");
                // Example: 45 in eWsTMEMread is accepted, while 101, -5 or any value in
                // eWsRenderEMG resets the field to -1 and disables the bar.
                if (value >= 0 && value <= 100 && (m_eWizardState == eWizardState.eWs_Connecting || m_eWizardState == eWizardState.eWs_Reconnecting ||
                    m_eWizardState == eWizardState.eWsUploadProgram || m_eWizardState == eWizardState.eWsTMEMwrite ||
                    m_eWizardState == eWizardState.eWsTMEMread || m_eWizardState == eWizardState.eWsReadALL))
                {
                    // A repeated value does nothing, so frequent equal reports cause no repaint
                    // and no pop.
                    if (value != _nDownloadProgress)
                    {
                        // If the bar is already showing, only its value moves; otherwise
                        // WizardDlgPOP rebuilds the dialog, and the transfer and connecting cases
                        // turn the bar on from this value.
                        _nDownloadProgress = value;
                        // are we running or finished the upload?
                        if (m_oWizardDlg != null && m_oWizardDlg.ProgressBarEnabled)
                            m_oWizardDlg.ProgressBarValue = _nDownloadProgress;
                        else
                            WizardDlgPOP();
                    }
                }
                else
                {
                    _nDownloadProgress = -1;
                    if (m_oWizardDlg != null)
                        m_oWizardDlg.ProgressBarEnabled = false;
                }
            }
        }

        // Current state of connecting to OBBA (if m_eWizardState = eWizardState.eWs_Connecting)
        public eStateConnecting StateConnecting
        {
            get
            {
                return eStateConnecting.eSc_Undefined;
            }

            set
            {
                // The value goes into the static field shared by all instances, and the dialog is
                // redrawn only while this wizard is connecting or reconnecting.
                if (value != _eStateConnecting)
                {
                    _eStateConnecting = value;
                    if (m_eWizardState == eWizardState.eWs_Connecting || m_eWizardState == eWizardState.eWs_Reconnecting)
                    {
                        if (_bLog) Log("Wizard: show the new connection state '" + value.ToString() + "'.");
                        WizardDlgPOP();
                    }
                }
            }
        }

        // wizard state
        public eWizardState State
        {
            get
            {
                return m_eWizardState;
            }

            set
            {
                // Runs when the step changes or when WizardDlgPaint forced a repaint; otherwise
                // the assignment is ignored entirely.
                if (value != m_eWizardState || m_bForcePaint)
                {
                    // Cleared first, so a forced repaint applies to this one assignment only.
                    m_bForcePaint = false;
                    // Reset tag for StateBeforeWasDeviceLost
                    if (value == eWizardState.eWs_Closed && m_eWizardState != eWizardState.eWs_Closed)
                    {
                        if (_bLog) Log("Wizard: Last state has been '" + (_bStateBeforeWasDeviceLost ? "DeviceLost" : "NON device lost") + "'.");
                        _bStateBeforeWasDeviceLost = false;
                    }
                    // reset connecting state
                    if (value != eWizardState.eWs_Connecting && value != eWizardState.eWs_Reconnecting && value != eWizardState.eWs_Closed)
                        StateConnecting = eStateConnecting.eSc_Undefined;
                    // Stored before the tab sync and WizardDlgPOP, because both read the field and
                    // not the value.
                    m_eWizardState = value;

                    bool bSaveState = true; // in any case
                    // Steps map to tabs only when synchronized, for example eWsSetGripforce to tab
                    // 3; if tab 2 is open, tab 3 is opened. Connecting, transfer and closed states
                    // map to 0, so neither a last-used step nor a tab change happens.
                    if (_IMyEditor.Editor.SynchronizationState == eConnectionState.cscSynchronized)
                    {
                        int nCurrentTab = _IMyEditor.TabCodeCurrentTab, nTabNew = 0;
                        switch (m_eWizardState)
                        {
                            case eWizardState.eWsRenderEMG:
                                nTabNew = 1;
                                break;
                            case eWizardState.eWsSelSignals:
                            case eWizardState.eWsSelStdProg:
                                nTabNew = 2;
                                break;
                            case eWizardState.eWsSetELEopt:
                            case eWizardState.eWsSetGripforce:
                                nTabNew = 3;
                                break;
                            default:
                                bSaveState = false;
                                break;
                        }
                        if (nTabNew != 0 && _IMyEditor != null)
                        {
                            // set last used state 
                            if (bSaveState)
                                _IMyEditor.WizardLastUsedSet(nTabNew, m_eWizardState);
                            // if states differ and we are synchronized set last used tab and last used wizard state
                            if (nTabNew != nCurrentTab)
                                _IMyEditor.TabOpen(nTabNew);
                        }
                    }

                    // Closed tears down the dialog and tells all editors the wizard is off; every
                    // other step opens or refreshes the dialog.
                    if (value == eWizardState.eWs_Closed)
                    {
                        WizardDlgPUSH();
                        _IMyEditor.WizardActivatedSignal2AllEditors(false);
                    }
                    else
                        WizardDlgPOP();
                    // Called on every pass of the setter, including closed; it returns early when
                    // unsynchronized.
                    CtrlExternalUICtrls(m_eWizardState);
                }
            }
        }

        // control external UI ctrls by wizard settings
        private void CtrlExternalUICtrls(eWizardState eWizardState)
        {
            // When not synchronized, the external controls keep whatever enabled and attention
            // flags they had.
            if (!_IMyEditor.Editor.Synchronized) return; // no settings at all no editing of ctrls

            // Both controls are reset to enabled and not highlighted, and then only the current
            // settings step changes them: in ELE options, that control is highlighted and grip
            // force is disabled, and grip force is the mirror case.
            UICtrlELEoptionsEnabled = UICtrlGripForceEnabled = true;
            UICtrlGripForceAttention = UICtrlELEoptionsAttention = false;
            switch (m_eWizardState)
            {
                case eWizardState.eWsSetELEopt:
                    UICtrlELEoptionsAttention = true;
                    UICtrlGripForceEnabled = false;
                    break;

                case eWizardState.eWsSetGripforce:
                    UICtrlGripForceAttention = true;
                    UICtrlELEoptionsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Only the EMG rendering step carries the dump start/stop text on the bottom button; in
        /// other steps this call does nothing.
        /// </summary>
        public void BtnDumpStartStopAssignText()
        {
            if (State != eWizardState.eWsRenderEMG) return;
            m_oWizardDlg.BottomBtn = _IMyEditor.BtnDumpStartStopText;
        }

        /// <summary>
        /// Forces the State setter to run in full even for the same step, so texts, tab sync and
        /// external controls are all refreshed.
        /// </summary>
        public void WizardDlgPaint(eWizardState eState)
        {
            m_bForcePaint = true;
            State = eState;
        }

        /// <summary>
        /// Repaints the current step through the forced State path; if the step is closed, this
        /// means WizardDlgPUSH again plus a false broadcast.
        /// </summary>
        public void WizardDlgPaint()
        {
            m_bForcePaint = true;
            State = m_eWizardState;
        }

        /// <summary>
        /// Plain storage: changing the task does not redraw the dialog until the next WizardDlgPOP
        /// or forced paint.
        /// </summary>
        public eWizardTaskOnProgress WizardTaskOnProgress
        {
            get
            {
                return m_eWizardTask;
            }

            set
            {
                m_eWizardTask = value;
            }
        }

        /// <summary>
        /// Plain flag, set and cleared by callers; WizardDlgPOP reads it in the default
        /// connecting-task branch.
        /// </summary>
        public bool ConnectionJustLost
        {
            get
            {
                return _bConnectionJustLost;
            }

            set
            {
                _bConnectionJustLost = value;
            }
        }

        /// <summary>
        /// The reset task sends the connecting step into its default branch, so the forced repaint
        /// shows the not-connected text and connect button.
        /// </summary>
        public void OBBA_GotDisconnected()
        {
            m_eWizardTask = eWizardTaskOnProgress.eWtop_doingNothing;
            // repaint with new state
            WizardDlgPaint();
        }

        /// <summary>
        /// Null without an editor, and WizardDlgPOP then opens nothing.
        /// </summary>
        private Control ParentControl
        {
            get
            {
                return _IMyEditor != null ? _IMyEditor.GetParentControl() : null;
            }
        }

        /// <summary>
        /// Normal close, which raises OnWizardDlgClosed.
        /// </summary>
        public void WizardDlgPUSH()
        {
            WizardDlgPUSH(false);
        }

        /// <summary>
        /// The dialog is disabled before it closes. The state is set to closed directly, without
        /// the State setter, so no tab sync, no broadcast and no external-control update happen
        /// here. If no dialog exists, the state is left unchanged.
        /// </summary>
        public void WizardDlgPUSH(bool bLeavingTab)
        {
            if (m_oWizardDlg != null)
            {
                WizardArrBtnsDisable();
                m_oWizardDlg.Close();
                m_oWizardDlg.Dispose();
                m_oWizardDlg = null;
                if (!bLeavingTab && OnWizardDlgClosed != null)
                    OnWizardDlgClosed(this);
                m_eWizardState = eWizardState.eWs_Closed;
            }
        }

        /// <summary>
        /// Same test as WizardOpened: true exactly while a dialog instance exists.
        /// </summary>
        public bool WizardDlgIsOpened
        {
            get { return (m_oWizardDlg != null); }
        }

        /// <summary>
        /// Tab 2 uses the setup size, 230 by 300; every other tab uses the standard size, 320 by
        /// 216.
        /// </summary>
        public int WizardGetDlgWidth()
        {
            return _IMyEditor.Editor.TabCodeCurrentTab == 2 ? TELRODEX_SETUP_WIDTH : TELRODEX_STD_WIDTH;
        }

        public int WizardGetDlgHeigth()
        {
            return _IMyEditor.Editor.TabCodeCurrentTab == 2 ? TELRODEX_SETUP_HEIGHT : TELRODEX_STD_HEIGHT;
        }

        /// <summary>
        /// Fixed offsets, 20 left and 50 top, passed to the dialog's position properties on every
        /// pop.
        /// </summary>
        public int WizardGetLeftPos()
        {
            return 20;
        }

        public int WizardGetTopPos()
        {
            return 50;
        }

        /// <summary>
        /// Opens the dialog on first use or refreshes it; it never opens anything while the state
        /// is closed.
        /// </summary>
        public void WizardDlgPOP()
        {
            if (m_eWizardState == eWizardState.eWs_Closed)
                return;

            Control parentCtrl = ParentControl;
            if (parentCtrl == null)
                return;

            if (_bLog)
            {
                Log("WIZARD POPs at state=" + m_eWizardState.ToString() + " at tab " + _IMyEditor.Editor.TabCodeCurrentTab.ToString() + " with task=" + m_eWizardTask.ToString() + " with stateConnecting=" + _eStateConnecting.ToString() + " StateBeforeWasDeviceLost='" + (_bStateBeforeWasDeviceLost ? "DeviceLost" : "NON device lost") + "'.");
                if (m_eWizardState == eWizardState.eWs_Connecting) Log("");
            }

            // Creating the dialog, wiring its handlers, showing it and raising OnWizardDlgOpened
            // all happen only when there was no dialog; later calls only rewrite its content.
            bool bFirst = (m_oWizardDlg == null);
            if (bFirst)
            {
                // The parent control is cast to Form, so an editor whose parent is not a form
                // cannot host the wizard.
                m_oWizardDlg = new TelroDexDlg((Form)parentCtrl);

                m_oWizardDlg.LeftBtnClicked += m_oWizardDlg_LeftBtnClicked;
                m_oWizardDlg.RightBtnClicked += m_oWizardDlg_RightBtnClicked;
                m_oWizardDlg.BottomBtnClicked += m_oWizardDlg_BottomBtnClicked;
                m_oWizardDlg.CancelBtnClicked += m_oWizardDlg_CancelBtnClicked;
                m_oWizardDlg.LastDeviceStateChanged += m_oWizardDlg_LastDeviceStateChanged;

                if (m_oWizardDlg == null) return;
            }

            //set wizard trasnperency factor
            Opacity = _IMyEditor.Editor.AdjustableControls.EMGCtrl != null ? m_dWizardOpacity : 1.0d;

            // reset title and body
            m_oWizardDlg.TextTitle = "";
            // Every field is reset so each step starts from the same baseline: cancel and both
            // arrows enabled, bottom button disabled and empty, last-device checkbox hidden.
            m_oWizardDlg.TextBottom = "";
            m_oWizardDlg.TextBody = "";
            m_oWizardDlg.BottomBtnEnabled = false;
            m_oWizardDlg.BottomBtn = "";
            m_oWizardDlg.CancelBtnEnabled = true;
            m_oWizardDlg.TopArrBtnLeftEnabled = m_oWizardDlg.TopArrBtnRightEnabled = true;
            m_oWizardDlg.ChkLastDeviceVisible = false;
            // The progress bar is kept only for eWs_Connecting, and that case sets it again from
            // _nDownloadProgress anyway.
            if (m_eWizardState != eWizardState.eWs_Connecting) m_oWizardDlg.ProgressBarEnabled = false;

            switch (m_eWizardState)
            {
                // upload prog to device is running
                case eWizardState.eWsUploadProgram:
                // During transfers, cancelling and moving between steps are locked, and the
                // progress bar follows _nDownloadProgress.
                case eWizardState.eWsTMEMwrite:
                case eWizardState.eWsTMEMread:
                case eWizardState.eWsReadALL:
                    {
                        m_oWizardDlg.CancelBtnEnabled = false;
                        m_oWizardDlg.TopArrBtnLeftEnabled = m_oWizardDlg.TopArrBtnRightEnabled = false;
                        if (_nDownloadProgress >= 0 && _nDownloadProgress <= 100)
                        {
                            m_oWizardDlg.ProgressBarEnabled = true;
                            m_oWizardDlg.ProgressBarValue = _nDownloadProgress;
                        }
                        else
                            m_oWizardDlg.ProgressBarEnabled = false;
                        // Each transfer kind has its own title and body codes; writing and reading
                        // share title code 214.
                        if (m_eWizardState == eWizardState.eWsReadALL)
                        {
                            m_oWizardDlg.TextTitle = GetTranslation(310);
                            m_oWizardDlg.TextBody = GetTranslation(311);
                        }
                        else if (m_eWizardState == eWizardState.eWsTMEMwrite)
                        {
                            m_oWizardDlg.TextTitle = GetTranslation(214);
                            m_oWizardDlg.TextBody = GetTranslation(217);
                        }
                        else if (m_eWizardState == eWizardState.eWsTMEMread)
                        {
                            m_oWizardDlg.TextTitle = GetTranslation(214);
                            m_oWizardDlg.TextBody = GetTranslation(224);
                        }
                        else if (m_eWizardState == eWizardState.eWsUploadProgram)
                        {
                            m_oWizardDlg.TextTitle = GetTranslation(215);
                            // TELRODEX_STD_HEIGHT is 216, so this asks for translation code 216.
                            m_oWizardDlg.TextBody = GetTranslation(TELRODEX_STD_HEIGHT);
                        }
                        break;
                    }

                // These states lock cancelling and both arrows, and then the running task decides
                // which texts and buttons appear.
                case eWizardState.eWs_Connecting:
                case eWizardState.eWs_Reconnecting:
                    {
                        bool bReconnecting = (m_eWizardState == eWizardState.eWs_Reconnecting);
                        // Reconnecting uses title 211 and connecting uses 109; the cancelling and
                        // disconnecting tasks overwrite the title again.
                        m_oWizardDlg.TextTitle = GetTranslation(bReconnecting ? 211 : 109);
                        m_oWizardDlg.CancelBtnEnabled = false;
                        m_oWizardDlg.TopArrBtnLeftEnabled = m_oWizardDlg.TopArrBtnRightEnabled = false;

                        if (_nDownloadProgress >= 0 && _nDownloadProgress <= 100)
                        {
                            m_oWizardDlg.ProgressBarEnabled = true;
                            m_oWizardDlg.ProgressBarValue = _nDownloadProgress;
                        }
                        else
                            m_oWizardDlg.ProgressBarEnabled = false;

                        // if we are in task of connecting
                        switch (m_eWizardTask)
                        {
                            // While cancelling, everything stays disabled, including the bottom
                            // button from the reset, and BottomBtnClicked also ignores clicks in
                            // this task.
                            case eWizardTaskOnProgress.eWtopConnectionCancelling:
                                {
                                    m_oWizardDlg.TextTitle = GetTranslation(213);
                                    m_oWizardDlg.TextBody = GetTranslation(212);
                                    m_oWizardDlg.CancelBtnEnabled = m_oWizardDlg.TopArrBtnLeftEnabled = m_oWizardDlg.TopArrBtnRightEnabled = false;
                                    break;
                                }

                            // The disconnect label is shown, but the bottom button stays disabled
                            // from the reset.
                            case eWizardTaskOnProgress.eWtopDisconnecting:
                                {
                                    m_oWizardDlg.TextTitle = GetTranslation(102);
                                    m_oWizardDlg.BottomBtn = GetTranslation(104);
                                    m_oWizardDlg.TextBody = GetTranslation(106);
                                    m_oWizardDlg.CancelBtnEnabled = m_oWizardDlg.TopArrBtnLeftEnabled = m_oWizardDlg.TopArrBtnRightEnabled = false;
                                    break;
                                }

                            // The body follows the shared connecting sub-state: the port name goes
                            // into text 107, then 108 is added for inquiry or 105 with the
                            // Bluetooth name when calling the device. Undefined leaves the body
                            // empty unless reconnecting. Button 103 stays enabled, and its click
                            // falls to the cancel branch of BottomBtnClicked.
                            case eWizardTaskOnProgress.eWtopConnecting:
                                {
                                    switch (_eStateConnecting)
                                    {
                                        case eStateConnecting.eSc_Inquiry:
                                            m_oWizardDlg.TextBody = _IMyEditor.Editor.translate(107).Replace("%PORTNO%", _IMyEditor.Editor.PHScom.PortName) + " " + _IMyEditor.Editor.translate(108);
                                            break;

                                        case eStateConnecting.eSc_ConnDongle:
                                            m_oWizardDlg.TextBody = _IMyEditor.Editor.translate(107).Replace("%PORTNO%", _IMyEditor.Editor.PHScom.PortName);
                                            break;

                                        case eStateConnecting.eSc_CallingDev:
                                            m_oWizardDlg.TextBody = _IMyEditor.Editor.translate(107).Replace("%PORTNO%", _IMyEditor.Editor.PHScom.PortName) + " " + _IMyEditor.Editor.translate(105).Replace("%DEVICENAME%", _IMyEditor.Editor.PHScom.BluetoothName);
                                            break;

                                        default:
                                            {
                                                if (m_eWizardState == eWizardState.eWs_Reconnecting)
                                                {
                                                    m_oWizardDlg.TextBody = _IMyEditor.Editor.translate(210);
                                                }
                                                break;
                                            }
                                    }

                                    m_oWizardDlg.BottomBtn = GetTranslation(103);
                                    m_oWizardDlg.BottomBtnEnabled = true;
                                    break;
                                }

                            // Covers the remaining tasks, such as doing nothing after a
                            // disconnect, and splits on whether a usable connection exists.
                            default:
                                {
                                    // A just-lost connection counts as not connected here, even if
                                    // the editor still reports a connection.
                                    if (_IMyEditor.OBBA_connected && !ConnectionJustLost)
                                    {
                                        // if there is no sync then...
                                        if (_IMyEditor.Editor.OBBA_connected && !_IMyEditor.Editor.Synchronized)
                                        {
                                            // When connected but not synchronized, text 180 is
                                            // added after a blank line below text 101.
                                            m_oWizardDlg.TextBody = GetTranslation(101) + '\r' + '\n' + '\r' + '\n' + GetTranslation(180);
                                        }
                                        else
                                        {
                                            m_oWizardDlg.TextBody = GetTranslation(101);
                                        }
                                        // The disconnect button is offered only when connected,
                                        // synchronized and no settings load is running; otherwise
                                        // it is empty and stays disabled.
                                        if (_IMyEditor.OBBA_connected && _IMyEditor.Editor.Synchronized && !_IMyEditor.Editor.LoadingOfSettingsInvoked)
                                        {
                                            m_oWizardDlg.BottomBtn = GetTranslation(104);
                                            m_oWizardDlg.BottomBtnEnabled = true;
                                        }
                                        else
                                        {
                                            m_oWizardDlg.BottomBtn = "";
                                        }
                                        // Only the right arrow comes back, so from a connected
                                        // state the user can move forward to EMG rendering but not
                                        // back. Cancel is blocked while data is downloading.
                                        m_oWizardDlg.TopArrBtnRightEnabled = true;
                                        m_oWizardDlg.CancelBtnEnabled = !_IMyEditor.OBBA_DataDownloading;
                                    }
                                    else
                                    {
                                        // When reconnecting without a connection, the body and the
                                        // connect button are set and the activation is broadcast
                                        // to all editors again.
                                        if (bReconnecting)
                                        {
                                            m_oWizardDlg.TextBody = GetTranslation(210);
                                            m_oWizardDlg.BottomBtn = GetTranslation(103);
                                            _IMyEditor.WizardActivatedSignal2AllEditors(true);
                                        }
                                        else
                                        {
                                            // On a first connect, the last-device checkbox appears
                                            // only when a stored Bluetooth name is non-blank after
                                            // trimming; its tooltip puts that name into %BTNAME%.
                                            m_oWizardDlg.TextBody = GetTranslation(100);
                                            m_oWizardDlg.BottomBtn = GetTranslation(110);
                                            string strBTname = _IMyEditor.MelriRex_BTname.Trim();
                                            if (strBTname.Length > 0)
                                            {
                                                m_oWizardDlg.ChkLastDeviceVisible = true;
                                                m_oWizardDlg.ChkLastDeviceChecked = _IMyEditor.MelriRex_TryLastDeviceFirst;
                                                m_oWizardDlg.ChkLastDeviceText = GetTranslation(375) + ":";
                                                m_oWizardDlg.ChkLastDeviceToolTip = GetTranslation(376).Replace("%BTNAME%", strBTname);
                                            }
                                        }
                                        // In both not-connected cases the bottom button is active,
                                        // so it can start a connection.
                                        m_oWizardDlg.BottomBtnEnabled = true;
                                    }
                                    break;
                                }
                        }

                        break;
                    }

                // With a hand mounted, the bottom button becomes the dump start/stop toggle;
                // without one, only the mount hint 370/369 is shown and the button stays disabled.
                case eWizardState.eWsRenderEMG:
                    {
                        if (_IMyEditor.Editor.PHScom.HandIsMounted())
                        {
                            m_oWizardDlg.TextTitle = GetTranslation(111);
                            m_oWizardDlg.TextBody = GetTranslation(166);
                            m_oWizardDlg.BottomBtnEnabled = true;
                            BtnDumpStartStopAssignText();
                        }
                        else
                        {
                            m_oWizardDlg.TextTitle = GetTranslation(370);
                            m_oWizardDlg.TextBody = GetTranslation(369);
                        }
                        break;
                    }

                case eWizardState.eWsSelSignals:
                    {
                        m_oWizardDlg.TextTitle = GetTranslation(112);
                        m_oWizardDlg.TextBody = GetTranslation(164);
                        break;
                    }

                // The body refers to the show-all checkbox by putting translation 162 into
                // %SHOWALLCHKTEXT%.
                case eWizardState.eWsSelStdProg:
                    {
                        m_oWizardDlg.TextTitle = GetTranslation(113);
                        m_oWizardDlg.TextBody = GetTranslation(165).Replace("%SHOWALLCHKTEXT%", GetTranslation(162));
                        break;
                    }

                case eWizardState.eWsSetELEopt:
                    {
                        m_oWizardDlg.TextTitle = GetTranslation(115);
                        m_oWizardDlg.TextBody = GetTranslation(167);
                        break;
                    }

                case eWizardState.eWsSetGripforce:
                    {
                        m_oWizardDlg.TextTitle = GetTranslation(116);
                        m_oWizardDlg.TextBody = GetTranslation(168);
                        break;
                    }

                default:
                    {
                        // Any state without a case here is logged whatever the log level is, and
                        // then the dialog is closed.
                        LogAny("ERROR: invalid wizard state " + m_eWizardState.ToString());
                        WizardDlgPUSH();
                        // Returns before sizing and showing, so a dialog that was just created is
                        // never shown.
                        return;
                    }
            }

            // Size and position are applied on every pop, so switching to or from tab 2 resizes
            // the dialog at the next refresh.
            m_oWizardDlg.Width = WizardGetDlgWidth();
            m_oWizardDlg.Height = WizardGetDlgHeigth();

            m_oWizardDlg.WizardPosLeft = WizardGetLeftPos();
            m_oWizardDlg.WizardPosTop = WizardGetTopPos();

            // show with the editor's top level control as owner
            if (bFirst)
                m_oWizardDlg.Show(((Control)_IMyEditor.Editor).TopLevelControl);

            _IMyEditor.DoEvents();
            // Raised after the first Show, so listeners see a visible dialog.
            if (bFirst && OnWizardDlgOpened != null)
                OnWizardDlgOpened(this);
        }

        private void m_oWizardDlg_LastDeviceStateChanged(bool bState)
        {
            // Stored on the editor, so WizardDlgPOP checks the box with this value the next time
            // it opens the first-connect step.
            _IMyEditor.MelriRex_TryLastDeviceFirst = bState;
        }

        /// <summary>
        /// Moves one step back: grip force, ELE options, standard program, signals, EMG rendering,
        /// connecting. Other states ignore the click.
        /// </summary>
        private void m_oWizardDlg_LeftBtnClicked(object sender, EventArgs e)
        {
            switch (m_eWizardState)
            {
                case eWizardState.eWsSetGripforce:
                    State = eWizardState.eWsSetELEopt;
                    break;

                case eWizardState.eWsSetELEopt:
                    State = eWizardState.eWsSelStdProg;
                    break;

                case eWizardState.eWsSelStdProg:
                    State = eWizardState.eWsSelSignals;
                    break;

                case eWizardState.eWsSelSignals:
                    State = eWizardState.eWsRenderEMG;
                    break;

                case eWizardState.eWsRenderEMG:
                    State = eWizardState.eWs_Connecting;
                    break;
            }
        }

        /// <summary>
        /// Moves one step forward: connecting, EMG rendering, signals, standard program, ELE
        /// options, grip force. The last step turns the wizard off, while reconnecting and transfer
        /// states ignore the click.
        /// </summary>
        private void m_oWizardDlg_RightBtnClicked(object sender, EventArgs e)
        {
            switch (m_eWizardState)
            {
                case eWizardState.eWs_Connecting:
                    State = eWizardState.eWsRenderEMG;
                    break;

                case eWizardState.eWsRenderEMG:
                    State = eWizardState.eWsSelSignals;
                    break;

                case eWizardState.eWsSelSignals:
                    State = eWizardState.eWsSelStdProg;
                    break;

                case eWizardState.eWsSelStdProg:
                    State = eWizardState.eWsSetELEopt;
                    break;

                case eWizardState.eWsSetELEopt:
                    State = eWizardState.eWsSetGripforce;
                    break;

                case eWizardState.eWsSetGripforce:
                    Active = false;
                    break;
            }
        }

        /// <summary>
        /// In the connecting states the bottom button connects, disconnects or cancels depending on
        /// the editor's connection flags; in EMG rendering it toggles dumping.
        /// </summary>
        private void m_oWizardDlg_BottomBtnClicked(object sender, EventArgs e)
        {
            switch (m_eWizardState)
            {
                case eWizardState.eWs_Connecting:
                case eWizardState.eWs_Reconnecting:
                    {
                        // Clicks during a cancellation are ignored, so the disconnect is not sent
                        // twice.
                        if (m_eWizardTask == eWizardTaskOnProgress.eWtopConnectionCancelling) return;

                        // if there is no connection then connect
                        if (_IMyEditor.OBBA_inoperative)
                        {
                            // The task is set and the dialog redrawn before the connect call, so
                            // the connecting text is visible while the call runs.
                            m_eWizardTask = eWizardTaskOnProgress.eWtopConnecting;
                            WizardDlgPOP();
                            _IMyEditor.OBBA_Connect();
                        }
                        else if (_IMyEditor.OBBA_connected) // disconnect and cancel device
                        {
                            // The disconnecting text is shown before the call; its bottom button
                            // stays disabled, so further clicks are blocked.
                            m_eWizardTask = eWizardTaskOnProgress.eWtopDisconnecting;
                            WizardDlgPOP();
                            _IMyEditor.OBBA_Disconnect();
                        }
                        else // cancel connecting while connecting active
                        {
                            // The shared sub-state and the device-lost tag are cleared directly,
                            // skipping their setters, so no extra repaint or log occurs before the
                            // single pop below.
                            m_eWizardTask = eWizardTaskOnProgress.eWtopConnectionCancelling;
                            _eStateConnecting = eStateConnecting.eSc_Undefined;
                            _bStateBeforeWasDeviceLost = false;
                            WizardDlgPOP();
                            _IMyEditor.OBBA_Disconnect();
                        }

                        break;
                    }

                case eWizardState.eWsRenderEMG:
                    {
                        // Only the dumping state changes here; the button label follows through
                        // BtnDumpStartStopAssignText.
                        _IMyEditor.DumpingToggle();
                        break;
                    }
            }
        }

        private void m_oWizardDlg_CancelBtnClicked(object sender, EventArgs e)
        {
            // Cancel turns the whole wizard off; Active sets the state to closed, which disposes
            // the dialog and broadcasts the change.
            Active = false;
        }

        /// <summary>
        /// Same result as WizardDlgIsOpened.
        /// </summary>
        public bool WizardOpened
        {
            get
            {
                if (m_oWizardDlg == null)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// The whole dialog is disabled as well as its arrows and cancel, so no click arrives while
        /// it is closing.
        /// </summary>
        private void WizardArrBtnsDisable()
        {
            if (m_oWizardDlg != null)
            {
                m_oWizardDlg.CancelBtnEnabled = false;
                m_oWizardDlg.Enabled = false;
                m_oWizardDlg.TopArrBtnLeftEnabled = false;
                m_oWizardDlg.TopArrBtnRightEnabled = false;
            }
        }

        // Wizard UI Controller
        public GPELEopt UICtrlELEoptions
        {
            get
            {
                return _oUICtrlELEoptions;
            }

            set
            {
                _oUICtrlELEoptions = value;
            }
        }

        /// <summary>
        /// Reads false and ignores writes while no ELE-options control is assigned.
        /// </summary>
        private bool UICtrlELEoptionsEnabled
        {
            get
            {
                return _oUICtrlELEoptions != null ? _oUICtrlELEoptions.Enabled : false;
            }

            set
            {
                if (_oUICtrlELEoptions != null)
                    _oUICtrlELEoptions.Enabled = value;
            }
        }

        /// <summary>
        /// Same null rule as above, applied to the control's attention highlight.
        /// </summary>
        private bool UICtrlELEoptionsAttention
        {
            get
            {
                return _oUICtrlELEoptions != null ? _oUICtrlELEoptions.Attention : false;
            }

            set
            {
                if (_oUICtrlELEoptions != null)
                    _oUICtrlELEoptions.Attention = value;
            }
        }

        // Wizard UI Controller
        public OBStdSlider UICtrlGripForce
        {
            // Plain storage; assigning null makes both grip-force wrapper properties do nothing.
            get
            {
                return _oUICtrlGripForce;
            }

            set
            {
                _oUICtrlGripForce = value;
            }
        }

        /// <summary>
        /// Enables or disables the slider itself, and reads false while no slider is assigned.
        /// </summary>
        private bool UICtrlGripForceEnabled
        {
            get
            {
                return _oUICtrlGripForce != null ? _oUICtrlGripForce.Enabled : false;
            }

            set
            {
                if (_oUICtrlGripForce != null)
                    _oUICtrlGripForce.Enabled = value;
            }
        }

        private bool UICtrlGripForceAttention
        {
            get
            {
                // The attention flag is not kept on the slider: it is read from the editor's
                // adjustable controls, and only once a slider is assigned.
                return _oUICtrlGripForce != null ? _IMyEditor.Editor.AdjustableControls.Attention4GripForce : false;
            }

            set
            {
                if (_oUICtrlGripForce != null)
                {
                    // The flag is written only to the current tab's editor, and only when that
                    // tab's code is 3; on other tabs the write is dropped.
                    phsEdBASE obEditor = _IMyEditor.Editor.TabObjectCurrenTab;
                    if (obEditor != null && obEditor.m_nTabCode == 3) obEditor.AdjustableControls.Attention4GripForce = value;
                }
            }
        }

        // >>> END OF MODULE: clsTelroDex <<<
    }

    /// <summary>
    /// Holds a device name and address, both empty by default, and an index that starts at -1.
    /// </summary>
    public class BTDevice
    {
        public string strName = "";
        public string strAddress = "";
        public int nIndUI = -1;

        public BTDevice()
        {
            strName = "";
            strAddress = "";
        }
    }
}
