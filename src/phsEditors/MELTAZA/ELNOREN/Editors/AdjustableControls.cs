/*
 * Binds one editor tab's adjustment controls (boost and grip-force sliders, working range
 * controls, hand program buttons, EMG graph, status controls and signal buttons) to the device
 * link held in FAPI, in both directions. A user change arrives through a handler hooked in a
 * property setter. It is converted from percent or RSV into the 1for1024 or ADC scale, stored in a
 * static field and then sent to the device or queued as a command stack. The same static fields
 * answer the SettingsEnquiry methods when FAPI asks for values to transmit. Values received from
 * the device come in through the OnValRec methods, are converted back and pushed into the matching
 * control of every editor in _IMyEditor.Editors, so all tabs stay in step because every instance
 * shares those statics. Property setters move event handlers from an old control to a new one,
 * Dispose releases controls by assigning null through them, and Resize and TranslationRefresh lay
 * out and label the controls according to the tab code.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.RalleRex;
using MELTAZA.Galmevia.OBComParser;
using MELTAZA.Galmevia.UICtrls;
using MELTAZA.Galmevia.UICtrls.MyoBoy;
using MELTAZA.Galmevia.MYOGRAPH;
using MELTAZA.Galmevia.OBUISliders;
using MELTAZA.Galmevia.OBUICustBtns;
using MELTAZA.Galmevia.OBUIWRCtrl;
using MELTAZA.Galmevia.OBUIBatteryState;
using MELTAZA.Galmevia.OBUICtrls.ConnectionProgress;
using MELTAZA.Galmevia.OBUICtrls.OBUImhwCtrl;
using MELTAZA.Galmevia.ARCHIVE;
using MELTAZA.Galmevia.ARCHIVE.SAVE;
using MELTAZA.Galmevia.ARCHIVE.OPEN;
using MELTAZA.Galmevia.ARCHIVE.PRINT;
using MELTAZA.Galmevia.phsCommon;
using MELTAZA.ELNOREN.Data;
using OBAppCtrl = MELTAZA.Galmevia.OBAppCtrl;
using OBUISliders = MELTAZA.Galmevia.OBUISliders;
using OBUICustBtns = MELTAZA.Galmevia.OBUICustBtns;

namespace MELTAZA.ELNOREN.Editors
{
	using RalleRex = MELTAZA.Galmevia.RalleRex;
	/// <summary>
	/// [CZ] ovladac V2 obsahuje custom ctrl PHS_ELE_OPT a OBStdSlider
	/// </summary>
	public class AdjustableControls : IFapiValueExchange
	{
		/// <summary>
		/// Colour for caption text, separator lines and the grip-force value painted on frames 3
		/// and 4. It is an instance field, not a constant, so each instance could be given its own
		/// colour.
		/// </summary>
		public Color CLR_CTRLTEXT = Color.FromArgb(57, 40, 144);

		/// <summary>
		/// Resize uses CTRLAREA_TOP as the EMG graph's top edge and subtracts it from the MyoBoy
		/// height. CTRLAREA_BOTTOM is subtracted when computing the graph height and the Y position
		/// of the lower frames.
		/// </summary>
		public const int CTRLAREA_TOP = 64; // [CZ] vyska eMGu, atd.
		public const int CTRLAREA_BOTTOM = 48; // [CZ] vyska okna AdCtrl 

		/// <summary>
		/// CTRL_ELEOPT_TEST_WIDTH is the payload width of frame 2 when no ELEOptCtrl is assigned.
		/// CTRL_HANDPROGSEL_WIDTH is the fixed width of frame 4, and Resize also reuses it as a
		/// vertical offset for the working range controls.
		/// </summary>
		public const int CTRL_ELEOPT_TEST_WIDTH = 112;
		public const int CTRL_HANDPROGSEL_WIDTH = 72;
		/// <summary>
		/// Height of the caption strip above the grip-force slider. It is also the slider's top
		/// offset inside frame 3 and the height of each hand program button.
		/// </summary>
		private const int CTRL_CAPTION_HEIGHT = 20;

		#region private members

		private eUIState _eUIState;
		private MyoBoy _oMyoBoyCtrl;
		private MyoGraph _oEMG;

		/// <summary>
		/// Tab code chosen by the caller; Resize, the paint handlers and several broadcasts branch
		/// on it. Tabs 3 and 4 get taller lower panels, tab 4 alone shows MyoBoy threshold trackers
		/// and the working range caption, and tab 2 has no bottom button row.
		/// </summary>
		int _nTabCode;

		private Button _oBtnWizardContinue;
		/// <summary>
		/// Lower frames, laid out left to right by Resize: 1 holds the boost control, 2 the ELEopt
		/// control, 3 the grip force slider and working range controls, and 4 (pinned to the right
		/// edge) the hand program buttons.
		/// </summary>
		private OBCtrlFrame _oCfra1, _oCfra2, _oCfra3, _oCfra4;


		private GPoptBtnMngr _oBtnMngrHandProgs;
		private GPELEopt _oELEopt;
		private WRCtrl _oWRCtrlOpenLEFT;
		private WRCtrl _oWRCtrlCloseRIGHT;

		private OBStdSlider _obGripForce;
		private OBBoostCtrl _obBoostCtrl1;
		private Button _btnHandClose;
		private Button _btnHandOpen;
		CheckBox _oChkActiveMode;
		private BatteryStateCtrl _oBatteryStateCtrl;
		private Button _btnDumpStartStop;
		private Button _btnSignalSave;
		private Button _btnSignalOpen;
		private Button _btnProgramSave;
		private LoadFactoryDefsBtn _oBtnLoadFactDefs;

		private RalleRex.eAppState _eAppState;

		/// <summary>
		/// Read once in the constructor, so switching these log levels later has no effect on an
		/// existing instance.
		/// </summary>
		private bool _bLogWRC;
		private bool _bLogWRCdetails;

		/// <summary>
		/// Filled key by key from the extra data of a loaded EMG signal by AdditionalEMGdata_Load,
		/// which also marks it valid.
		/// </summary>
		public SignalLoadedData4Printing _oSignalLoaded;

		/// <summary>
		/// Drives the blinking of the grip force caption while Attention4GripForce is true; the
		/// interval is set when attention is switched on.
		/// </summary>
		Timer _oAtTimer;

		/// <summary>
		/// Gives access to the owning editor and to Editors, the collection of all editor tabs.
		/// Editors.Reset() is called before each loop over it.
		/// </summary>
		IEditor4AdjCtrls _IMyEditor;
		TranslationBuffer _oTrans;
		OBAppCtrl.IOBLog _ILog;
		FAPI _oPHScom;

		Label _lblCaptionLine1;
		Label _lblCaptionLine1b;
		Label _lblCaptionLine2;

		/// <summary>
		/// Last hand program number accepted by the HandProgramNumber setter (1 to 4), reused by
		/// the parameterless UICtrlsAdapt2HandProgramSelected.
		/// </summary>
		int _nHandProgramNo;

		private ComboBox _oComboSignalStrengthSelCh1;
		private ComboBox _oComboSignalStrengthSelCh2;

		/// <summary>
		/// While attention is on, GripForceValueDrawEx paints the caption red and bold whenever the
		/// toggling state is false; each timer tick flips the toggling state.
		/// </summary>
		private bool _bAttention4GripForce;
		private bool _bAttentionTogglingState;

		/// <summary>
		/// Placeholder captions until TranslationRefresh replaces them (only when CtrlFrame3
		/// exists); both are painted by GripForceValueDrawEx rather than held by a control.
		/// </summary>
		private string _strCaptionGripForce = "[maxGripForce]";
		private string _strCaptionWRC = "[workingRangeCtrls]";

		/// <summary>
		/// Shared by every instance and created once by the first constructor. _oTransformer
		/// converts between ADC, RSV and voltage in AssignThresholdONHI, OnValRec_EventLevel and
		/// EventLevelGetFromUI. Its Factor and Offset come from the device in
		/// StackReadBASEDATAfinished.
		/// </summary>
		private static Transformer _oTransformer = null;
		public static Transformer _oTransformerCH1 = null;
		public static Transformer _oTransformerCH2 = null;
		public static Transformer _oTransformerWRCopen = null;
		public static Transformer _oTransformerWRCclose = null;
		public static Transformer _oTransformerWRCany = null;

		/// <summary>
		/// One-shot flag passed to MyoBoy.DrawEle by SignalFromDumpData and cleared right after it
		/// is used once.
		/// </summary>
		public static bool _bForceSignalDisplay = false;
		/// <summary>
		/// Each working range threshold is kept in two scales: 1for1024 (0 to 1024) for the device
		/// via WRCvalueLoad and SettingsEnquiry_WRC, and RSV (0 to 255) for display via
		/// WRCtrlValuesDisplay. WRCvalueSave writes each pair together.
		/// </summary>
		public static ushort _unWRCvalueOnOpen1for1024 = 0;
		public static ushort _unWRCvalueOnClose1for1024 = 0;
		public static ushort _unWRCvalueHiOpen1for1024 = 0;
		public static ushort _unWRCvalueHiClose1for1024 = 0;
		public static ushort _unWRCvalueOnCloseRSV = 0;
		public static ushort _unWRCvalueOnOpenRSV = 0;
		public static ushort _unWRCvalueHiCloseRSV = 0;
		public static ushort _unWRCvalueHiOpenRSV = 0;
		/// <summary>
		/// Two bytes that always hold opposite motion directions; byte 0 decides the result of
		/// MatrixOutputGet. It is allocated lazily by MatrixOutputEnsure and replaced when a matrix
		/// output is received.
		/// </summary>
		public static byte[] _byaMatrixOutput = null;
		/// <summary>
		/// Last WRC info byte and value seen in dump data, kept by WRCsignalsDisplay.
		/// </summary>
		private static byte _byWRCinfo = 0;
		private static byte _byWRCanyValue = 0;

		/// <summary>
		/// Static mirrors of device settings shared by all tabs: boost per channel and maximum grip
		/// force in 1for1024, event levels in ADC units, and the device program number. The
		/// SettingsEnquiry methods read them back.
		/// </summary>
		public static ushort _unBoostCh1_1for1024 = 0;
		public static ushort _unBoostCh2_1for1024 = 0;
		/// <summary>
		/// Mirrors the active-mode checkbox and the device's enabled flag; starts as true.
		/// </summary>
		public static bool _bActiveMode = true;
		public static ushort _unMaxGripForce1for1024 = 0;
		public static ushort _unEventLevelCh1ADC = 0;
		public static ushort _unEventLevelCh2ADC = 0;
		public static ushort _unDeviceProgramNo = 0;

		private ConnProgCtrl _oConnProgCtrl;
		private Control _oProgramSelectionCtrl;

		#endregion

		/// <summary>
		/// [CZ] konstruktor
		/// </summary>
		public AdjustableControls(int nTabCode,
									IEditor4AdjCtrls IEditor4AdjCtrls, FAPI oPHScom, TranslationBuffer oTrans, OBAppCtrl.IOBLog ILog)
		{
			// _oSignalLoaded is an instance field with no initializer, so this check always
			// creates a fresh object for a new instance.
			if (_oSignalLoaded == null)
			{
				_oSignalLoaded = new SignalLoadedData4Printing();
			}

			_nTabCode = nTabCode;

			_IMyEditor = IEditor4AdjCtrls;
			_oPHScom = oPHScom;
			_oTrans = oTrans;
			// The internal handler is subscribed so that language changes are applied only once
			// the editor reports its initial translation as done.
			_oTrans.RefreshTranslation += new TranslationBuffer.RefreshTranslationHandle(TranslationRefreshInternal);
			_ILog = ILog;

			// The timer is only created here. Its interval and start are left to
			// Attention4GripForce.
			_oAtTimer = new Timer();
			_oAtTimer.Tick += new EventHandler(_oAtTimer_Tick);

			_bLogWRC = _ILog.LogLevelIsSwitchedOn(OBAppCtrl.eLogLevel.DebugWRC);
			_bLogWRCdetails = _ILog.LogLevelIsSwitchedOn(OBAppCtrl.eLogLevel.DebugWRCdetails);

			// Each shared transformer is created by the first instance only. Later instances reuse
			// it, so conversion state set through one tab is seen by all.
			if (_oTransformer == null)
			{
				_oTransformer = new Transformer();
			}
			if (_oTransformerCH1 == null)
			{
				_oTransformerCH1 = new Transformer();
			}
			if (_oTransformerCH2 == null)
			{
				_oTransformerCH2 = new Transformer();
			}
			if (_oTransformerWRCopen == null)
			{
				_oTransformerWRCopen = new Transformer();
			}
			if (_oTransformerWRCclose == null)
			{
				_oTransformerWRCclose = new Transformer();
			}
			if (_oTransformerWRCany == null)
			{
				_oTransformerWRCany = new Transformer();
			}
		}//construktor

		/// <summary>
		/// cleanup
		/// </summary>
		public void Dispose()
		{
			// Assigning null through the properties runs their setters, which unhook this object's
			// handlers from the old controls. GripForce also calls DisposeEx on the old slider,
			// and MHWctrl calls DisposeEx when set to null.
			BtnWizardContinue = null;
			ConnProgCtrl = null;
			CtrlFrame1 = null;
			BoostCtrl1 = null;
			CtrlFrame2 = null;
			if (ELEOptCtrl != null)
			{
				// Attention is cleared on the ELEopt control before the reference is dropped.
				ELEOptCtrl.Attention = false;
				ELEOptCtrl = null;
			}
			CtrlFrame3 = null;
			GripForce = null;
			CtrlFrame4 = null;
			OptBtnMngrHandProgs = null;
			ActiveMode = null;
			BatteryStateCtrl = null;
			WRCtrlOpenLEFT = null;
			WRCtrlCloseRIGHT = null;
			CaptionLine1 = null;
			CaptionLine1b = null;
			CaptionLine2 = null;
			MyoBoyCtrl = null;
			// Both working range controls are already null at this point, so WRCsInitialize
			// returns at its first check.
			WRCsInitialize();
			BtnHandClose = null;
			BtnHandOpen = null;
			BtnDumpStartStop = null;
			BtnSignalSave = null;
			BtnSignalOpen = null;
			BtnProgramSave = null;
			BtnLoadFactDefs = null;
			ComboSignalStrengthSelCh1 = null;
			ComboSignalStrengthSelCh2 = null;
			ChkShowAll = null;
			ProgramSelectionCtrl = null;
			EMGCtrl = null;
			MHWctrl = null;
			if (_oTrans != null)
			{
				_oTrans.RefreshTranslation -= new TranslationBuffer.RefreshTranslationHandle(TranslationRefresh);
				_oTrans = null;
			}
			if (_oAtTimer != null)
			{
				_oAtTimer.Tick -= new EventHandler(_oAtTimer_Tick);
			}
		}

		#region logging services

		/// <summary>
		/// True only when a log exists and the DebugSettings level is switched on; the overload
		/// below writes only in that case.
		/// </summary>
		public bool LogSettings()
		{
			return (_ILog != null && _ILog.LogLevelIsSwitchedOn(OBAppCtrl.eLogLevel.DebugSettings));
		}
		public void LogSettings(string strMsg)
		{
			if (LogSettings()) _ILog.Log(strMsg);
		}

		/// <summary>
		/// Lets callers skip building device-settings log text when that log level is off.
		/// </summary>
		public bool LogCmdEnabled
		{
			get
			{
				if (_ILog == null || !_ILog.LogLevelDeviceSettings) return false;
				else return true;
			}
		}
		/// <summary>
		/// Writes to the device-settings log without checking the level; callers use LogCmdEnabled
		/// first when the text is costly.
		/// </summary>
		public void LogCmd(string strMsg)
		{
			if (_ILog != null) _ILog.LogDeviceSettings(strMsg);
		}
		/// <summary>
		/// [CZ] log with new line given by parameter
		/// </summary>
		/// <param name="strMsg"></param>
		/// <param name="bNewLine"></param>
		public void LogCmd(string strMsg, bool bNewLine)
		{
			if (_ILog != null) _ILog.LogDeviceSettings(strMsg, bNewLine);
		}

		/// <summary>
		/// True when a log exists and at least one level is on; Log below applies the same test.
		/// </summary>
		public bool LogAnyLevel
		{
			get
			{
				if (_ILog == null || !_ILog.AnyLogLevelSwitchedON) return false;
				else return true;
			}
		}
		public void Log(string strMsg)
		{
			if (_ILog != null && _ILog.AnyLogLevelSwitchedON) _ILog.Log(strMsg);
		}
		#endregion

		#region general methods (languages, layout, class properties)

		/// <summary>
		/// [CZ] maybe called start up activities
		/// </summary>
		public void OnHandleCreated() { }

		/// <summary>
		/// Language-change handler. It ignores refreshes until the editor exists and has done its
		/// initial translation, then runs TranslationRefresh.
		/// </summary>
		public void TranslationRefreshInternal()
		{
			if (_IMyEditor != null && _IMyEditor.Editor != null && _IMyEditor.Editor.TranslationInitiallyDONE) TranslationRefresh();
		}
		/// <summary>
		/// Reapplies every translated text, then recomputes the widths that depend on text, then
		/// lays everything out again. Widths must follow texts, and Resize must come last so
		/// positions use the new widths.
		/// </summary>
		public void TranslationRefresh()
		{
			if (BoostCtrl1 != null && _oTrans != null)
			{
				BoostCtrl1.Text = _oTrans.translate(129);
				// The boost control's width is reset to its RecommendedWidth after the text
				// changes.
				BoostCtrl1.Width = BoostCtrl1.RecommendedWidth;
			}
			if (ELEOptCtrl != null && _oTrans != null)
			{
				ELEOptCtrl.TextDLBtnSide_Left = _oTrans.translate(121);
				ELEOptCtrl.TextDLBtnSide_Right = _oTrans.translate(120);
				ELEOptCtrl.TextDLBtnForHand_Open = _oTrans.translate(122);
				ELEOptCtrl.TextDLBtnForHand_Close = _oTrans.translate(123);
				ELEOptCtrl.Text = _oTrans.translate(131);// "1-to-1"
				// The width is adapted to the new button texts before ResizeMe lays out the
				// control's parts.
				ELEOptCtrl.Width = ELEOptCtrl.AdaptButtonWidth();
				ELEOptCtrl.ResizeMe();
				ELEOptCtrl.ToolTipTextForSideSelection = _oTrans.translate(132);
				ELEOptCtrl.ToolTipTextForHand = _oTrans.translate(133);
				ELEOptCtrl.HandInfo = _oTrans.translate(153);
				ELEOptCtrl.Invalidate();
			}

			// The four hand program buttons are addressed by fixed index 0 to 3, so captions are
			// set only when the manager holds at least four entries.
			if (OptBtnMngrHandProgs != null && OptBtnMngrHandProgs.Count >= 4 && _IMyEditor != null)
			{
				((GPBtn)OptBtnMngrHandProgs.m_aData[0]).Text = _oTrans.translate(124);
				((GPBtn)OptBtnMngrHandProgs.m_aData[1]).Text = _oTrans.translate(126);
				((GPBtn)OptBtnMngrHandProgs.m_aData[2]).Text = _oTrans.translate(183);
				((GPBtn)OptBtnMngrHandProgs.m_aData[3]).Text = _oTrans.translate(127);
				((GPBtn)OptBtnMngrHandProgs.m_aData[0]).ToolTipText = _oTrans.translate(182);
				((GPBtn)OptBtnMngrHandProgs.m_aData[1]).ToolTipText = _oTrans.translate(143);
				((GPBtn)OptBtnMngrHandProgs.m_aData[2]).ToolTipText = _oTrans.translate(142);
				((GPBtn)OptBtnMngrHandProgs.m_aData[3]).ToolTipText = _oTrans.translate(144);
			}
			if (BtnLoadFactDefs != null)
			{
				BtnLoadFactDefs.ToolTipText = _oTrans.translate(363);
			}

			// The two captions go into fields rather than controls because GripForceValueDrawEx
			// paints them. Invalidating the frame raises PostPaint, which repaints them on tabs 3
			// and 4.
			if (CtrlFrame3 != null)
			{
				_strCaptionGripForce = _oTrans.translate(116);

				_strCaptionWRC = _oTrans.translate(181);

				CtrlFrame3.Invalidate();
			}
			if (CtrlFrame4 != null)
			{
				CtrlFrame4.Text = _oTrans.translate(130);
				CtrlFrame4.Invalidate();
			}

			if (_IMyEditor != null)
			{
				// Lays out with EditorRectangle here. The method ends with a second Resize using
				// ClientRectangle after the button widths below have been changed.
				Resize(_IMyEditor.EditorRectangle);
			}


			if (ActiveMode != null)
			{
				ActiveMode.Text = _oTrans.translate(136);
				if (_IMyEditor != null && _IMyEditor.Editor.ToolTip != null)
					_IMyEditor.Editor.ToolTip.SetToolTip(ActiveMode, _oTrans.translate(137));

			}
			if (BatteryStateCtrl != null && _IMyEditor != null && _IMyEditor.Editor.ToolTip != null)
			{
				SetToolTip4BatteryState(BatteryStateCtrl.Value);

			}

			if (_oTrans != null)
			{
				if (BtnHandOpen != null) BtnHandOpen.Text = _oTrans.translate(147);
				if (BtnHandClose != null) BtnHandClose.Text = _oTrans.translate(146);
				if (BtnSignalSave != null) BtnSignalSave.Text = _oTrans.translate(150);
				if (BtnSignalOpen != null) BtnSignalOpen.Text = _oTrans.translate(151);
				if (BtnProgramSave != null) BtnProgramSave.Text = _oTrans.translate(152);

				// Slots 0 and 1 hold the dump button's width for its start and stop texts, slots 2
				// and 3 the save and open buttons. The largest value, but never less than 24, is
				// applied to all three so they match and the dump button fits either text.
				// Example: 60, 72, 0 and 50 give 72 for each.
				int[] anWidth = new int[4];
				String strStart = _oTrans.translate(148);
				String strStop = _oTrans.translate(149);

				if (_btnDumpStartStop != null)
				{
					// BtnWidthByTextGet never returns less than the width passed in, so these
					// buttons can grow here but never shrink.
					anWidth[0] = BtnWidthByTextGet(strStart, _btnDumpStartStop.Width);
					anWidth[1] = BtnWidthByTextGet(strStop, _btnDumpStartStop.Width);
				}
				if (_btnSignalSave != null)
				{
					_btnSignalSave.Text = _oTrans.translate(150);//"Save";
					anWidth[2] = BtnWidthByTextGet(_btnSignalSave.Text, _btnSignalSave.Width);
				}
				if (_oTrans != null && _btnSignalOpen != null)
				{
					_btnSignalOpen.Text = _oTrans.translate(151);//"Load";
					anWidth[3] = BtnWidthByTextGet(_btnSignalOpen.Text, _btnSignalOpen.Width); ;
				}

				int nWidthMax = 24;
				for (int i = 0; i < anWidth.Length; i++)
				{
					if (nWidthMax < anWidth[i]) nWidthMax = anWidth[i];
				}

				if (_btnDumpStartStop != null) _btnDumpStartStop.Width = nWidthMax;
				if (_btnSignalSave != null) _btnSignalSave.Width = nWidthMax;
				if (_btnSignalOpen != null) _btnSignalOpen.Width = nWidthMax;


				// The program save button is sized on its own and not matched to the other three.
				if (_btnProgramSave != null)
				{
					_btnProgramSave.Text = _oTrans.translate(152);
					_btnProgramSave.Width = BtnWidthByTextGet(_btnProgramSave.Text, _btnProgramSave.Width);
				}

				// Refreshes the connection tooltip and the MHW control, whose texts also depend on
				// the translation.
				ConnProgrCtrlAssignText();// -- forces the resize
				MHWstateSet();
			}

			Resize(_IMyEditor.ClientRectangle);
		}//TranslationRefresh

		/// <summary>
		/// [CZ] translates without invalidating
		/// </summary>
		public void ConnProgrCtrlAssignText()
		{
			// Picks the tooltip text from the editor's synchronization state and replaces the
			// placeholders with the device's Bluetooth name. Inactive uses one template when the
			// editor holds a stored Bluetooth ID and another when it does not. Connected adds user
			// and company lines from phsEdBASE._oTMEM when they are non-empty. Any other state
			// leaves the tooltip unchanged.
			if (ConnProgCtrl != null && _oTrans != null)
			{
				switch (_IMyEditor.Editor.SynchronizationState)
				{
					case eConnectionState.Inactive:
						string strID = _IMyEditor.Editor.BluetoothID;
						if (strID.Length > 0) ConnProgCtrl.ToolTipText = _oTrans.translate(205).Replace("%LASTBTID%", _oPHScom.BluetoothName);
						else ConnProgCtrl.ToolTipText = _oTrans.translate(209);
						break;
					case eConnectionState.Active:
						ConnProgCtrl.ToolTipText = _oTrans.translate(207);
						break;
					case eConnectionState.Connected:
						string strTT = _oTrans.translate(206).Replace("%BTID%", _oPHScom.BluetoothName);
						if (phsEdBASE._oTMEM.UserName.Length > 0) strTT += "\n" + _oTrans.translate(365) + ": " + phsEdBASE._oTMEM.UserName;
						if (phsEdBASE._oTMEM.CompanyName.Length > 0) strTT += "\n" + _oTrans.translate(366) + ": " + phsEdBASE._oTMEM.CompanyName;
						ConnProgCtrl.ToolTipText = strTT;
						break;
					case eConnectionState.Synced:
						string strS = _oTrans.translate(208).Replace("%BTID%", _oPHScom.BluetoothName);
						ConnProgCtrl.ToolTipText = strS;
						break;
				}
			}
		}//ConnProgrCtrlTranslate

		/// <summary>
		/// [CZ] synchronizes with the other instances
		/// </summary>
		public void ConnProgrCtrlAssignState()
		{
			// Texts are assigned before the state so the control shows the tooltip that matches
			// the new state.
			if (ConnProgCtrl == null) return;
			ConnProgrCtrlAssignText();// -- forces the resize
			ConnProgCtrl.ConnectionState = _IMyEditor.Editor.SynchronizationState;
		}//ConnProgrCtrlAssignState

		/// <summary>
		/// [CZ] text dependent on running state
		/// </summary>
		public void BtnDumpStartStopAssignText()
		{
			// The text is taken from the editor, which decides between the start and stop wording;
			// nothing happens without a translation buffer.
			if (_oTrans != null)
			{
				if (_btnDumpStartStop != null && _IMyEditor != null)
				{
					_btnDumpStartStop.Text = _IMyEditor.BtnDumpStartStopText;
				}
			}
		}//BtnDumpStartStopAssignText
		/// <summary>
		/// Measures the text (passing 32 to GetTextSize) and adds 16 pixels of padding. It returns
		/// the larger of that and nLenDefault, so a missing editor or Graphics yields the default.
		/// The Graphics obtained from EditorGraphics is disposed here, so each call fetches its
		/// own.
		/// </summary>
		private int BtnWidthByTextGet(String strBtnText, int nLenDefault)
		{
			int nLen = 0;
			if (_IMyEditor != null)
			{
				OBUICustBtns.StringMeasurement obSM = new MELTAZA.Galmevia.OBUICustBtns.StringMeasurement(strBtnText);
				Graphics oG = _IMyEditor.EditorGraphics;
				if (oG != null)
				{
					nLen = (int)obSM.GetTextSize(oG, 32).Width + 16;
					oG.Dispose();
				}
			}
			if (nLen <= nLenDefault) return nLenDefault;
			else return nLen;
		}//BtnWidthByTextGet

		/// <summary>
		/// [CZ] fills tool tip with the state
		/// </summary>
		/// <param name="byPercentage"></param>
		public void SetToolTip4BatteryState(byte byPercentage)
		{
			// Fills the translated template by replacing %BATTSTATE% with the given number and
			// attaches it to the battery control through the editor's ToolTip.
			if (BatteryStateCtrl != null && _IMyEditor != null && _IMyEditor.Editor.ToolTip != null)
			{
				string strttTemplate = _oTrans.translate(145);
				string strToolTip = strttTemplate.Replace("%BATTSTATE%", byPercentage.ToString());
				_IMyEditor.Editor.ToolTip.SetToolTip(BatteryStateCtrl, strToolTip);
			}
		}//SetToolTipBatteryPercentage4Editor

		#endregion

		#region properties with notation as in device documentation

		/// <summary>
		/// [CZ] allows to block a part of the singnal graph by overlaying pop-window, maybe arbitrary region...
		/// </summary>
		public eUIState UIState
		{
			get { return _eUIState; }
			set
			{
				if (_eUIState != value)
				{
					if (_ILog.LogLevelIsSwitchedOn(OBAppCtrl.eLogLevel.DebugUItracking))
						_ILog.Log("AdjustableCtrls: set UIState to " + value.ToString());
				}
			}//set:UIState
		}

		/// <summary>
		/// [CZ] set the editors appstate for this control 
		/// </summary>
		public RalleRex.eAppState AppState
		{
			// Every set attempt is logged at the UI-tracking level, but AppStateForceAssignment
			// runs only when the value really changes.
			get { return _eAppState; }
			set
			{
				if (_ILog.LogLevelIsSwitchedOn(OBAppCtrl.eLogLevel.DebugUItracking))
					_ILog.Log("set APPSTATE to of editor #" + _nTabCode.ToString() + " to: " + value.ToString());

				if (_eAppState != value)
				{
					_eAppState = value;
					AppStateForceAssignment(_eAppState);
				}
			}//set:APPSTATE
		}

		/// <summary>
		/// happens internally
		/// </summary>
		/// <param name="eState"></param>
		public void AppStateForceAssignment(RalleRex.eAppState eState)
		{
			// Maps _eAppState onto the state enums of the button and slider libraries. Disabled
			// maps to Disabled, Enabled maps to Enabled and enables the plain controls, and any
			// other value leaves the library states at NoInit with the plain controls disabled.
			bool bEnControl = false;
			OBUICustBtns.eAppState eCustBtnState = OBUICustBtns.eAppState.NoInit;
			OBUISliders.eAppState eSladerState = OBUISliders.eAppState.NoInit;
			if (_eAppState == RalleRex.eAppState.Disabled)
			{
				eCustBtnState = OBUICustBtns.eAppState.Disabled;
				eSladerState = OBUISliders.eAppState.Disabled;
			}
			else if (_eAppState == RalleRex.eAppState.Enabled)
			{
				bEnControl = true;
				eCustBtnState = OBUICustBtns.eAppState.Enabled;
				eSladerState = OBUISliders.eAppState.Enabled;
			}

			if (_oELEopt != null)
			{
				_oELEopt.AppState = eCustBtnState;
			}
			if (_oBtnMngrHandProgs != null)
			{
				_oBtnMngrHandProgs.AppState = eCustBtnState;
			}
			if (GripForce != null) { GripForce.AppState = eSladerState; }
			if (BoostCtrl1 != null) BoostCtrl1.AppState = eSladerState;
			if (MyoBoyCtrl != null) MyoBoyCtrl.AppState = eSladerState;
			if (WRCtrlOpenLEFT != null) WRCtrlOpenLEFT.AppState = eSladerState;
			if (WRCtrlCloseRIGHT != null) WRCtrlCloseRIGHT.AppState = eSladerState;
			if (BtnHandOpen != null) BtnHandOpen.Enabled = bEnControl;
			if (BtnHandClose != null) BtnHandClose.Enabled = bEnControl;
			if (ActiveMode != null) ActiveMode.Enabled = bEnControl;
			if (BatteryStateCtrl != null) BatteryStateCtrl.Enabled = bEnControl;
			if (BtnLoadFactDefs != null) BtnLoadFactDefs.Enabled = bEnControl;
			// The dump button also needs a mounted hand on the device, not just an enabled
			// application state.
			if (BtnDumpStartStop != null) BtnDumpStartStop.Enabled = bEnControl && _IMyEditor.Editor.PHScom.HandIsMounted();

			if (_IMyEditor != null)
				_IMyEditor.Editor.Invalidate();

			if (_oProgramSelectionCtrl != null) _oProgramSelectionCtrl.Enabled = bEnControl;
			// The signal strength combos and the show-all checkbox are only switched off here;
			// when bEnControl is true their Enabled state is left as it was.
			if (!bEnControl)
			{
				if (_oComboSignalStrengthSelCh1 != null) _oComboSignalStrengthSelCh1.Enabled = false;
				if (_oComboSignalStrengthSelCh2 != null) _oComboSignalStrengthSelCh2.Enabled = false;
				if (_oChkShowAll != null) _oChkShowAll.Enabled = false;
			}
		}

		/// <summary>
		/// [CZ] application activities
		/// </summary>
		public Button BtnWizardContinue
		{
			get { return _oBtnWizardContinue; }
			set { _oBtnWizardContinue = value; }
		}

		/// <summary>
		/// [CZ] left frame -- boost slider
		/// </summary>
		public OBCtrlFrame CtrlFrame1
		{
			get { return _oCfra1; }
			set { _oCfra1 = value; }
		}

		/// <summary>
		/// [CZ] grip frame
		/// </summary>
		public OBCtrlFrame CtrlFrame2
		{
			get { return _oCfra2; }
			set { _oCfra2 = value; }
		}

		/// <summary>
		/// [CZ] middle frame -- grip force slider
		/// </summary>
		public OBCtrlFrame CtrlFrame3
		{
			// Moves the PostPaint handler from the old frame to the new one, so only the frame
			// currently held repaints the grip force caption.
			get { return _oCfra3; }
			set
			{
				if (_oCfra3 != value)
				{
					if (_oCfra3 != null) _oCfra3.PostPaint -= _oCfra3_PostPaint;
					_oCfra3 = value;
					if (_oCfra3 != null) _oCfra3.PostPaint += _oCfra3_PostPaint;
				}
			}
		}
		/// <summary>
		/// Runs after frame 3 paints, on tabs 3 and 4 only. It redraws the caption through
		/// GripForceValueDrawEx, which draws on its own Graphics, then draws a 1-pixel line on g at
		/// MarginTop + slider height + 20 below the frame top; with the 44-pixel slider set by
		/// Resize that is MarginTop + 64.
		/// </summary>
		void _oCfra3_PostPaint(Graphics g, Rectangle r)
		{
			if (_nTabCode == 4 || _nTabCode == 3)
			{
				if (g != null && CtrlFrame3 != null && GripForce != null)
				{
					// draw the grip force value - starts -
					GripForceValueDrawEx();

					Brush b = new SolidBrush(CLR_CTRLTEXT);
					g.FillRectangle(b, new Rectangle(r.X + CtrlFrame3.MarginLeft, r.Y + CtrlFrame3.MarginTop + GripForce.Height + CTRL_CAPTION_HEIGHT, r.Width - CtrlFrame3.MarginLeft - CtrlFrame3.MarginRight, 1));

					// draw the grip force value - end -
				}
			}
		}//b
		/// <summary>
		/// [CZ] Hand Operation selection frame
		/// </summary>
		public OBCtrlFrame CtrlFrame4
		{
			// Same handler move as CtrlFrame3, for frame 4's PostPaint.
			get { return _oCfra4; }
			set 
			{
				if (_oCfra4 != value)
				{
					if (_oCfra4 != null) _oCfra4.PostPaint -= _oCfra4_PostPaint;
					_oCfra4 = value;
					if (_oCfra4 != null) _oCfra4.PostPaint += _oCfra4_PostPaint;
				}
			}
		}

		/// <summary>
		/// Tab 4 only: draws frame 4's own Text centred in a 17-pixel strip inside the margins,
		/// then a 1-pixel line directly under the strip.
		/// </summary>
		void _oCfra4_PostPaint(Graphics g, Rectangle r)
		{
			if (_nTabCode == 4 && g != null && CtrlFrame3 != null && GripForce != null)
			{
				int nHeight = 17;

				Rectangle rValue = new Rectangle(r.X + CtrlFrame4.MarginLeft, r.Y + CtrlFrame4.MarginTop, r.Width - CtrlFrame4.MarginLeft - CtrlFrame4.MarginRight, nHeight);

				StringFormat strformat = new StringFormat();
				strformat.Alignment = StringAlignment.Center;
				g.DrawString(CtrlFrame4.Text, DRARIVEL.OBStdFont12, new SolidBrush(CLR_CTRLTEXT), rValue, strformat);
				
				Brush b = new SolidBrush(CLR_CTRLTEXT);
				g.FillRectangle(b, new Rectangle(rValue.X, rValue.Y + nHeight, rValue.Width, 1));
			}
		}//b


		/// <summary>
		/// [CZ] boost adjustment
		/// </summary>
		public OBBoostCtrl BoostCtrl1
		{
			// On replacement the tooltip and value handlers are moved to the new control, so a
			// control no longer held stops driving the device.
			get { return _obBoostCtrl1; }
			set
			{
				if (_obBoostCtrl1 != value)
				{
					if (_obBoostCtrl1 != null)
					{
						BoostCtrl1.ToolTipLoading -= _obBoostCtrl1_ToolTipLoading;
						BoostCtrl1.ValueChanged -= _obBoostCtrl1_ValueChanged;
					}
					_obBoostCtrl1 = value;
					if (_obBoostCtrl1 != null)
					{
						_obBoostCtrl1.ToolTipLoading += _obBoostCtrl1_ToolTipLoading;
						_obBoostCtrl1.ValueChanged += _obBoostCtrl1_ValueChanged;
					}
				}
			}//set:BoostSlider
		}
		/// <summary>
		/// Converts the slider's percent to 1for1024, keeps it in the static field for that channel
		/// (read back by SettingsEnquiry_UInt16_ch) and sends it at once. Any side other than CH1
		/// is treated as CH2. Example: 50 percent becomes 512.
		/// </summary>
		void _obBoostCtrl1_ValueChanged(OBBoostCtrl.eSliderSide eSide, int nValue)
		{
			//determines %age->1for1024
			if (eSide == OBBoostCtrl.eSliderSide.CH1)
			{
				_unBoostCh1_1for1024 = (ushort)ConvertPercentageTo1For1024(nValue);
				_oPHScom.BoostSet(eChannel.CH1, _unBoostCh1_1for1024);
			}
			else
			{
				_unBoostCh2_1for1024 = (ushort)ConvertPercentageTo1For1024(nValue);
				_oPHScom.BoostSet(eChannel.CH2, _unBoostCh2_1for1024);
			}
		}//_boostCtrl_ValueChanged
		/// <summary>
		/// converts to percentage represented by integer 0 to 1024
		/// </summary>
		/// <param name="nPercentage100">Value in range from 0 to 100</param>
		/// <returns>value in range from 0 to 1024</returns>
		public int ConvertPercentageTo1For1024(int nPercentage100)
		{
			// Truncates toward zero and does not clamp. Example: 33 gives 0.33 * 1024 = 337.92,
			// returned as 337; 100 gives 1024, and 150 would give 1536.
			float fltTmp = (float)nPercentage100 / 100.0f;
			return (int)(fltTmp * 1024.0f);
		}//ConvertPercentageTo1For1024
		/// <summary>
		/// Rounds half away from zero, so values from ConvertPercentageTo1For1024 map back to their
		/// percent. Example: 337 gives 32.91, returned as 33; 512 gives exactly 50.
		/// </summary>
		public uint ConvertPercentageFrom1For1024(uint unValue1For1024)
		{
			float fltT = (float)unValue1For1024 / 1024 * 100.0f;
			return (uint)Math.Round(fltT, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Shows the percent as a fraction formatted with the current culture. Example: 50 becomes
		/// 0.5.
		/// </summary>
		void _obBoostCtrl1_ToolTipLoading(OBBoostCtrl.eSliderSide eSide, int nValue, ref string strToolTipText)
		{
			//supposes nValue is %age 0 to 100
			float flt = ((float)nValue / 100.0f);
			strToolTipText = flt.ToString();
		}//obBoostCtrl1_ToolTipLoading

		/// <summary>
		/// Scales 0 to 1024 onto 0 to 255 and rounds half away from zero. Example: 512 gives 127.5,
		/// returned as 128; 1024 gives 255.
		/// </summary>
		public uint ConvertRSVfrom1For1024(uint unValue1For1024)
		{
			float fltT = (float)unValue1For1024 / 1024.0f * 255.0f;
			return (uint)Math.Round(fltT, MidpointRounding.AwayFromZero);
		}//ConvertRSVfrom1For1024

		/// <summary>
		/// Scales 0 to 255 onto 0 to 1024 and truncates. Example: 128 gives 514.0078, returned as
		/// 514; 255 gives 1024.
		/// </summary>
		public int ConvertRSVto1For1024(int nValueRSV)
		{
			float fltTmp = (float)nValueRSV / 255.0f;
			return (int)(fltTmp * 1024);
		}//ConvertRSVto1For1024

		/// <summary>
		/// Scales 0 to 100 onto 0 to 255 and rounds half away from zero. Example: 50 gives 127.5,
		/// returned as 128.
		/// </summary>
		public uint ConvertRSVfromPercentage(uint unValuePercentage)
		{
			float fltT = (float)unValuePercentage / 100.0f * 255.0f;
			return (uint)Math.Round(fltT, MidpointRounding.AwayFromZero);
		}//ConvertRSVfromPercentage

		/// <summary>
		/// Scales 0 to 255 onto 0 to 100 and truncates. Example: 128 gives 50.196, returned as 50;
		/// 200 gives 78.
		/// </summary>
		public int ConvertRSVtoPercentage(int nValueRSV)
		{
			float fltTmp = (float)nValueRSV / 255.0f;
			return (int)(fltTmp * 100f);
		}//ConvertRSVtoPercentage

		/// <summary>
		/// Besides moving the three handlers, the setter calls DisposeEx on the slider being
		/// replaced, so assigning a new slider or null also disposes the old one.
		/// </summary>
		public OBStdSlider GripForce
		{
			get { return _obGripForce; }
			set
			{
				if (_obGripForce != value)
				{
					if (_obGripForce != null)
					{
						_obGripForce.ToolTipLoading -= _obGripForce_ToolTipLoading;
						_obGripForce.ValueChanging -= _obGripForce_ValueChanging;
						_obGripForce.ValueChanged -= _obGripForce_ValueChanged;
						_obGripForce.DisposeEx();
					}
					_obGripForce = value;
					if (_obGripForce != null)
					{
						_obGripForce.ToolTipLoading += _obGripForce_ToolTipLoading;
						_obGripForce.ValueChanging += _obGripForce_ValueChanging;
						_obGripForce.ValueChanged += _obGripForce_ValueChanged;
					}
				}
			}//set:GripForceSlider
		}

		/// <summary>
		/// Moves the Click and MouseEnter handlers to the newly assigned checkbox.
		/// </summary>
		public CheckBox ActiveMode
		{
			get { return _oChkActiveMode; }
			set
			{
				if (_oChkActiveMode != value)
				{
					if (_oChkActiveMode != null)
					{
						_oChkActiveMode.MouseEnter -= _oChkActiveMode_MouseEnter;
						_oChkActiveMode.Click -= _oChkActiveMode_Click;
					}
					_oChkActiveMode = value;
					if (_oChkActiveMode != null)
					{
						_oChkActiveMode.MouseEnter += _oChkActiveMode_MouseEnter;
						_oChkActiveMode.Click += _oChkActiveMode_Click;
					}
				}
			}
		}//set:ActiveMode

		/// <summary>
		/// Assigning a label also sets its font; CaptionLine1 and CaptionLine1b share one font and
		/// CaptionLine2 gets another.
		/// </summary>
		public Label CaptionLine1
		{
			get { return _lblCaptionLine1; }
			set
			{
				if (_lblCaptionLine1 != value)
				{
					_lblCaptionLine1 = value;
					if (_lblCaptionLine1 != null) _lblCaptionLine1.Font = DRARIVEL.OBFont4Caption2;
				}
			}
		}

		public Label CaptionLine1b
		{
			get { return _lblCaptionLine1b; }
			set
			{
				if (_lblCaptionLine1b != value)
				{
					_lblCaptionLine1b = value;
					if (_lblCaptionLine1b != null) _lblCaptionLine1b.Font = DRARIVEL.OBFont4Caption2;
				}
			}
		}

		public Label CaptionLine2
		{
			get { return _lblCaptionLine2; }
			set
			{
				if (_lblCaptionLine2 != value)
				{
					_lblCaptionLine2 = value;
					if (_lblCaptionLine2 != null) _lblCaptionLine2.Font = DRARIVEL.OBFont4Caption1;
				}
			}
		}


		/// <summary>
		/// Stores the checked state in the shared static, copies it to the active-mode checkbox of
		/// every other tab, then sends the enabled flag for the hand device. Setting Checked in
		/// code does not raise Click, so the other tabs do not send it again.
		/// </summary>
		void _oChkActiveMode_Click(object sender, EventArgs e)
		{
			//implicit setings
			_bActiveMode = _oChkActiveMode.Checked;
			_IMyEditor.Editors.Reset();
			foreach (phsEdBASE oEdt in _IMyEditor.Editors)
			{
				if (oEdt != _IMyEditor.Editor && oEdt.AdjustableControls.ActiveMode != null)
					oEdt.AdjustableControls.ActiveMode.Checked = _bActiveMode;
			}
			_oPHScom.EnabledPropertySet(eDeviceCode.devcHand, _bActiveMode);
		}//_oChkActiveMode_Click

		/// <summary>
		/// Shows the checkbox's registered tooltip text explicitly on the editor as soon as the
		/// mouse enters.
		/// </summary>
		void _oChkActiveMode_MouseEnter(object sender, EventArgs e)
		{
			//tool tip for click area - start
			if (_IMyEditor != null && _IMyEditor.Editor.ToolTip != null)
			{
				string str = _IMyEditor.Editor.ToolTip.GetToolTip(ActiveMode);
				_IMyEditor.Editor.ToolTip.Show(str, _IMyEditor.Editor);
			}
			//tool tip for click area  - end
		}//_oChkActiveMode_MouseEnter

		public BatteryStateCtrl BatteryStateCtrl
		{
			get { return _oBatteryStateCtrl; }
			set { _oBatteryStateCtrl = value; }
		}//BatteryStateCtrl

		/// <summary>
		/// Returns 0 when no battery control exists. The setter updates the control and its tooltip
		/// only when the value actually changes.
		/// </summary>
		public byte BatteryStateCtrlValue
		{
			get
			{
				if (_oBatteryStateCtrl != null)
				{
					return _oBatteryStateCtrl.Value;
				}
				else return 0;
			}
			set
			{
				if (_oBatteryStateCtrl != null && _oBatteryStateCtrl.Value != value)
				{
					_oBatteryStateCtrl.Value = value;
					SetToolTip4BatteryState(value);
				}
			}
		}//BatteryStateCtrlValue

		/// <summary>
		/// Sets the standard font and moves the Click handler to the new button.
		/// </summary>
		public Button BtnDumpStartStop
		{
			get { return _btnDumpStartStop; }
			set
			{
				if (_btnDumpStartStop != value)
				{
					if (_btnDumpStartStop != null) _btnDumpStartStop.Click -= _btnDumpStartStop_Click;
					_btnDumpStartStop = value;
					if (_btnDumpStartStop != null)
					{
						_btnDumpStartStop.Font = DRARIVEL.OBStdFont12;
						_btnDumpStartStop.Click += _btnDumpStartStop_Click;
					}
				}
			}
		}//set:BtnDumpStartStop

		/// <summary>
		/// Delegates to the editor, which toggles dumping and changes the button text itself.
		/// </summary>
		void _btnDumpStartStop_Click(object sender, EventArgs e)
		{
			//button text changed inside the called method
			_IMyEditor.DumpingToggle();
		}//_btnDumpStartStop_Click

		/// <summary>
		/// property
		/// </summary>
		public Button BtnSignalSave
		{
			// Same font and handler move as BtnDumpStartStop, for the save-signal dialog.
			get { return _btnSignalSave; }
			set
			{
				if (_btnSignalSave != value)
				{
					if (_btnSignalSave != null) _btnSignalSave.Click -= _btnSignalSave_Click;
					_btnSignalSave = value;
					if (_btnSignalSave != null)
					{
						_btnSignalSave.Font = DRARIVEL.OBStdFont12;
						_btnSignalSave.Click += _btnSignalSave_Click;
					}
				}
			}
		}//set:BtnSignalSave

		/// <summary>
		/// loading an EMG signal
		/// </summary>
		public Button BtnSignalOpen
		{
			// Same font and handler move, for the open-signal dialog.
			get { return _btnSignalOpen; }
			set
			{
				if (_btnSignalOpen != value)
				{
					if (_btnSignalOpen != null) _btnSignalOpen.Click -= _btnSignalOpen_Click;
					_btnSignalOpen = value;
					if (_btnSignalOpen != null)
					{
						_btnSignalOpen.Font = DRARIVEL.OBStdFont12;
						_btnSignalOpen.Click += _btnSignalOpen_Click;
					}
				}
			}
		}//set:BtnSignalOpen

		public LoadFactoryDefsBtn BtnLoadFactDefs
		{
			get { return _oBtnLoadFactDefs; }
			set
			{
				if (_oBtnLoadFactDefs != value)
				{
					if (_oBtnLoadFactDefs != null) _oBtnLoadFactDefs.Click -= _oBtnLoadFactDefs_Click;
					_oBtnLoadFactDefs = value;
					if (_oBtnLoadFactDefs != null)
					{
						_oBtnLoadFactDefs.Click += _oBtnLoadFactDefs_Click;
					}
				}
			}
		}
		/// <summary>
		/// Acts only when the user answers Yes. The editor is set to Inactive, told that settings
		/// are being loaded and its wizard is switched to connecting before the device is asked to
		/// reset to factory defaults.
		/// </summary>
		void _oBtnLoadFactDefs_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(_oTrans.translate(179), _oTrans.translate(178), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				_IMyEditor.Editor.SynchronizationState = RalleRex.eConnectionState.Inactive;//connect to a new device
				_IMyEditor.Editor.LoadingOfSettingsInvoked = true;
				_IMyEditor.Editor.Wizard.State = eWizardState.eWs_Connecting;
				_oPHScom.ResetToFactoryDefaults();
			}
		}//_oBtnLoadFactDefs_Click

		/// <summary>
		/// Works only when an EMG graph exists. It stops a running dump, hooks the dialog's
		/// translation, storage and item callbacks, and titles the dialog with the standard program
		/// name when the program number is above 0 or the internal name otherwise. It presets the
		/// hand side when the editor knows it, then opens the dialog on the graph.
		/// </summary>
		void _btnSignalSave_Click(object sender, EventArgs e)
		{
			if (EMGCtrl != null)
			{
				if (_IMyEditor.Editor.Dumping) _IMyEditor.Editor.DumpingToggle();
				MELTAZA.Galmevia.ARCHIVE.SAVE.EMGDialog sd = new MELTAZA.Galmevia.ARCHIVE.SAVE.EMGDialog();
				sd.Translate += new Translate(SaveOrLoad_Translate);
				sd.Saving += new MELTAZA.Galmevia.ARCHIVE.SAVE.Saving(AdditionalEMGdata_Save);
				sd.SaveData += new SaveData(save_SaveData);
				sd.QueryItems += new QueryItems(OnQueryItems);
				sd.Rename += new Rename(OnItemRename);
				sd.Delete += new Delete(OnItemDelete);
				sd.TitleBar = true;

				OBProgram oPrg = _IMyEditor.Editor.ProgrMngr.CurrentlySelectedProgramGet();
				if (oPrg != null)
				{
					if (oPrg._nStandardProgramNo > 0)
						sd.AddTitleItem(_IMyEditor.Editor.ProgrMngr.StandardProgramNameGet(oPrg._nStandardProgramNo), "");
					else sd.AddTitleItem(oPrg.InternalProgramName, "");
				}
				eSide eS = eSide.Left;
				if (_IMyEditor.Editor.HandSideGet(ref eS))
				{
					sd.SetHandSide(eS == eSide.Left ? MELTAZA.Galmevia.ARCHIVE.HandSide.Left : MELTAZA.Galmevia.ARCHIVE.HandSide.Right);
				}
				sd.StartPosition = FormStartPosition.CenterParent;
				sd.Open(EMGCtrl);
			}
		}//_btnSignalSave_Click

		/// <summary>
		/// The dialog's ToString supplies the name under which the editor stores the graph's EMG
		/// buffer together with the dialog's bytes.
		/// </summary>
		private void save_SaveData(MELTAZA.Galmevia.ARCHIVE.SAVE.EMGDialog sender, byte[] emg)
		{
			string strProgramName = sender.ToString();
			_IMyEditor.Editor.save_SaveData(strProgramName, EMGCtrl.EMGBuffer, emg);
		}//save_SaveData

		/// <summary>
		/// Adds extra keys only when the dialog has a file name. 2chThresholds holds the CH1 event
		/// level only. ProgrName is written only for a non-standard program (number 0 or below),
		/// while ProgramNameDisplAtDlg is always written and later titles the open dialog. With no
		/// program selected, an OBProgram built with 0 is used.
		/// </summary>
		private void AdditionalEMGdata_Save(MELTAZA.Galmevia.ARCHIVE.SAVE.EMGDialog sender)
		{
			if (sender.FileName != null)
			{
				sender["vrs"] = 1d;
				sender["type"] = "MYOLINOSOFT-SIG";
				sender["2chThresholds"] = (int)_unEventLevelCh1ADC;

				sender["HandProgramNo"] = (int)_unDeviceProgramNo;

				OBProgram oPrg = _IMyEditor.Editor.ProgrMngr.CurrentlySelectedProgramGet();
				if (oPrg == null) oPrg = new OBProgram(0);
				sender["StdProgrNo"] = oPrg._nStandardProgramNo;
				string str = "";
				if (oPrg._nStandardProgramNo <= 0)	sender["ProgrName"] = str = oPrg.InternalProgramName;
				else str = _IMyEditor.Editor.ProgrMngr.StandardProgramNameGet(oPrg._nStandardProgramNo);
				sender["ProgramNameDisplAtDlg"] = str;
			}
		}

		/// <summary>
		/// Maps dialog text keys to translation indexes. FileNameTooLongInfo returns at once with
		/// %LENGTH% replaced by the dialog's maximum name length. An unmapped key comes back as "?"
		/// followed by the key, which shows where a mapping is missing.
		/// </summary>
		private string SaveOrLoad_Translate(object sender, object key)
		{
			int nCap = -1;
			string str = (string)key;
			switch (str)
			{
				case "Save":
					nCap = 301;//		"Speichern",	//save signal dlg head
					break;
				case "Cancel":
					nCap = 303;//		"Abbrechen",	//general cancel and go back to the main screen
					break;
				case "EleSettings":
					nCap = 349;
					break;
				case "btnDelete":
					nCap = 302;//		"Löschen",
					break;
				case "Rename":
					nCap = 314;//		"Umbenennen",	// only on load dialog and save dialog
					break;
				case "ArchiveName":
					nCap = 315;//		"Dateiname:"
					break;
				case "ArchiveType":
					nCap = 316;//		"Art:"
					break;
				case "ArchiveCreatedTime":
					nCap = 317;//		"Datum:",	// last update time
					break;
				case "SignalPreview":
					nCap = 319;//		"Hier erscheint die Dateivorschau...",
					break;
				case "btnSave":
					nCap = 318;//		"Speichern"
					break;
				case "optLeft":
					nCap = 320;// "Linke Hand"
					break;
				case "optRight":
					nCap = 321;// "Rechte Hand"
					break;
				case "SideGrp":
					nCap = 350; // "Master / Slave"
					break;
				case "Open":
					nCap = 147;// "Open"
					break;
				case "btnOpen":
					nCap = 151;// "Load",		//load dialog
					break;
				case "btnRename":
					nCap = 324;// "Rename",
					break;
				case "labFileName":
					nCap = 315;// "File name:",
					break;
				case "DeleteSignal":
					nCap = 336;// "Delete this signal from database?",
					break;
				case "DeleteConfirmation":
					nCap = 337;// "Deletion Confirmation",
					break;
				case "FileNameExist":
				case "FileNameTooLong":
					nCap = 345;// "Invalid File Name !"
					break;
				case "FileNameTooLongInfo":
					return _IMyEditor.Editor.translate(347).Replace("%LENGTH%", MELTAZA.Galmevia.ARCHIVE.FileDialog.MaxNameLenght.ToString());
				case "FileNameExistInfo":
					nCap = 346;
					break;
			}
			if (nCap > 0) return _IMyEditor.Editor.translate(nCap);
			return "?" + key.ToString();
		}

		/// <summary>
		/// Stops a running dump first. Two FindValue handlers are hooked: AdditionalEMGdata_Load
		/// fills _oSignalLoaded and open_FindValue adds the title item. Unlike the save button, it
		/// does not check that an EMG graph exists.
		/// </summary>
		private void _btnSignalOpen_Click(object sender, EventArgs e)
		{

			if (_IMyEditor.Editor.Dumping) _IMyEditor.Editor.DumpingToggle();
			MELTAZA.Galmevia.ARCHIVE.OPEN.EMGDialog od = new MELTAZA.Galmevia.ARCHIVE.OPEN.EMGDialog();
			od.Translate += new Translate(SaveOrLoad_Translate);
			od.QueryItems += new QueryItems(OnQueryItems);
			od.Rename += new Rename(OnItemRename);
			od.Delete += new Delete(OnItemDelete);
			od.TitleBar = true;// hdr shows current procedure and progress
			od.FindValue += new FindValue(AdditionalEMGdata_Load);
			eSide eS = eSide.Left;
			if (_IMyEditor.Editor.HandSideGet(ref eS))
			{
				od.SetHandSide(eS == eSide.Left ? MELTAZA.Galmevia.ARCHIVE.HandSide.Left : MELTAZA.Galmevia.ARCHIVE.HandSide.Right);
			}
			od.FindValue += new FindValue(open_FindValue);
			od.StartPosition = FormStartPosition.CenterParent;
			od.Open(EMGCtrl);
		}//_btnSignalOpen_Click

		/// <summary>
		/// Only the ProgramNameDisplAtDlg key is used, to add the stored program name as a title
		/// item of the open dialog.
		/// </summary>
		private void open_FindValue(object sender, object key, object val)
		{
			if (key.ToString() == "ProgramNameDisplAtDlg")
				((MELTAZA.Galmevia.ARCHIVE.OPEN.EMGDialog)sender).AddTitleItem(val.ToString(), "");

		}//open_FindValue

		/// <summary>
		/// Called once per stored key. Known keys are cast into _oSignalLoaded and others are
		/// ignored. A failed cast is caught and logged, and IsValid is set to true after every
		/// call, including failed or unknown keys.
		/// </summary>
		private void AdditionalEMGdata_Load(object sender, object key, object val)
		{
			bool bSignalDBlog = _ILog.LogLevelIsSwitchedOn(OBAppCtrl.eLogLevel.DebugSignalDB);
			try { 
			switch (key.ToString()) {
			  case "2chThresholds": if (bSignalDBlog) Log("PRINT: the EMG signal as just loaded provides 2CH threshold value:");
				  _oSignalLoaded._n2CHthreshADCbyEMGsaved = (int)val; if (bSignalDBlog) Log(_oSignalLoaded._n2CHthreshADCbyEMGsaved.ToString()); break;
			  case "HandProgramNo": _oSignalLoaded._nHandProgramNo = (int)val; break;
			  case "StdProgrNo": _oSignalLoaded._nStdProgrNo= (int)val; break;
				case "ProgrName": _oSignalLoaded._strProgramName = (string)val; break;
			}
			}
			catch (Exception ex)
			{
				if (LogAnyLevel) Log("ERROR when trying to extract additional data from EMG from DB: '" + ex.ToString() + "'.");
			}

				_oSignalLoaded.IsValid = true;
		}//AdditionalEMGdata_Load

		/// <summary>
		/// Delegates deletion of the named archive item to the editor.
		/// </summary>
		private void OnItemDelete(object sender, string name)
		{
			_IMyEditor.Editor.DeleteDataItem(sender, name);
		}//OnItemDelete

		/// <summary>
		/// Returns the editor's result so the dialog knows whether the rename worked.
		/// </summary>
		private bool OnItemRename(object sender, string oldname, string newname)
		{
			return _IMyEditor.Editor.RenameDataItem(sender, oldname, newname);
		}//OnItemRename

		/// <summary>
		/// With a file name, loads that package's header and EMG bytes into the dialog. With null,
		/// lists every package whose header is a byte array that deserializes into a Hashtable with
		/// a "type" key. The signal type tag is shown as a translated label, any other type as
		/// stored, and the $TIME entry is used as the list date.
		/// </summary>
		private void OnQueryItems(MELTAZA.Galmevia.ARCHIVE.FileDialog sender, string FileName)
		{
			if (FileName != null)
			{
				var package = _IMyEditor.Editor.GetPackage(FileName);
				if (package != null)
				{
					var hdr = _IMyEditor.Editor.GetUserData(package);
					if (hdr != null) sender.SetHeader(hdr);
					var emg = _IMyEditor.Editor.GetEMGData(package);
					if (emg != null) sender.SetEMGBuffer((byte[])emg);
				}
			}
			else
			{
				var packages = _IMyEditor.Editor.QueryPackages();

				if (packages != null)
				{
					object hdr;
					string sType = "";
					foreach (IPackage p in packages)
					{
						hdr = _IMyEditor.Editor.GetUserData(p);

						if (hdr != null && hdr is byte[])
						{
							BinaryFormatter f = new BinaryFormatter();
							MemoryStream ms = new MemoryStream((byte[])hdr);
							f.Binder = new BMoBinder();	//map BMO to SIGNALS
							object obj = f.Deserialize(ms);
							if (obj is Hashtable)
							{
								Hashtable hs = (Hashtable)obj;
								DateTime time = (DateTime)hs["$TIME"];
								if (hs.ContainsKey("type"))
								{
									object type = hs["type"];
									if ("MYOLINOSOFT-SIG" == (string)type) sType = _IMyEditor.Editor.translate(362);
									else sType = (string)type;
									sender.SetListIem(p.PackageName, sType, time);
								}
							}
						}
					}
				}
			}
		}//OnQueryItems

		/// <summary>
		/// Sets the standard font and moves the Click handler to the new button.
		/// </summary>
		public Button BtnProgramSave
		{
			get { return _btnProgramSave; }
			set
			{
				if (_btnProgramSave != value)
				{
					if (_btnProgramSave != null) _btnProgramSave.Click -= _btnProgramSave_Click;
					_btnProgramSave = value;
					if (_btnProgramSave != null)
					{
						_btnProgramSave.Font = DRARIVEL.OBStdFont12;
						_btnProgramSave.Click += _btnProgramSave_Click;
					}
				}
			}
		}//set:BtnProgramSave

		/// <summary>
		/// Delegates to the editor's AddToFavorits.
		/// </summary>
		void _btnProgramSave_Click(object sender, EventArgs e)
		{
			_IMyEditor.Editor.AddToFavorits();
		}//_btnProgramSave_Click

		void _obGripForce_ValueChanging(object sender, int value)
		{
		}//_obGripForce_ValueChanging

		/// <summary>
		/// Redraws the caption value, copies the slider value to every other tab's grip force
		/// slider, then stores the percent as 1for1024 and sends it to the hand. Example: 75
		/// becomes 768.
		/// </summary>
		void _obGripForce_ValueChanged(object sender, int value)
		{
			GripForceValueDrawEx();
			_IMyEditor.Editors.Reset();
			foreach (phsEdBASE oEdt in _IMyEditor.Editors)
			{
				if (oEdt.AdjustableControls != this && oEdt.AdjustableControls.GripForce != null)
				{
					oEdt.AdjustableControls.GripForce.Value = GripForce.Value;
				}
			}

			_unMaxGripForce1for1024 = (ushort)ConvertPercentageTo1For1024(value);
			_oPHScom.MaxGripForceSet(eDeviceCode.devcHand, _unMaxGripForce1for1024);
		}//_obGripForce_ValueChanged

		/// <summary>
		/// hand program radio button selection management
		/// </summary>
		public GPoptBtnMngr OptBtnMngrHandProgs
		{
			// Moves the SelectedButtonChanged handler so that only the held manager reports
			// program selection.
			get { return this._oBtnMngrHandProgs; }
			set
			{
				if (this._oBtnMngrHandProgs != value)
				{
					if (this._oBtnMngrHandProgs != null) this._oBtnMngrHandProgs.SelectedButtonChanged -= this._oBtnMngrHandProgs_SelectedButtonChanged;
					this._oBtnMngrHandProgs = value;
					if (this._oBtnMngrHandProgs != null) this._oBtnMngrHandProgs.SelectedButtonChanged += this._oBtnMngrHandProgs_SelectedButtonChanged;
				}
			}
		}
		/// <summary>
		/// returns the external number of the selected hand program
		/// </summary>
		public byte HandProgramNumber
		{
			// Returns the id of the selected button as a byte, or 0 when there is no manager or no
			// selection.
			get
			{
				if (_oBtnMngrHandProgs != null)
				{
					int nIntBtnId = 0;
					if (_oBtnMngrHandProgs.CurrentlySelectedOptionButton_Get(ref nIntBtnId))
					{
						return (byte)nIntBtnId;
					}
					else return 0;
				}
				else return 0;
			}
			// Only 1 to 4 is accepted: the button is selected, the UI adapted and the number
			// remembered. Any other value is only logged, so the current selection stays.
			set
			{
				if (_oBtnMngrHandProgs != null)
				{
					if (value > 0 && value <= 4)
					{
						_oBtnMngrHandProgs.CurrentlySelectedOptionButton_Set((int)value);
						UICtrlsAdapt2HandProgramSelected((int)value);
						_nHandProgramNo = value;
					}
					else
					{
						if (LogAnyLevel) Log("ERROR: PHS Device returned invalid hand program number '" + value.ToString() + "'. this value should be at a range from 1-to-4.");
					}
				}
			}
		}//set:HandProgramNumber
		/// <summary>
		/// Reapplies the visibility rules for the last accepted program number.
		/// </summary>
		public void UICtrlsAdapt2HandProgramSelected()
		{
			UICtrlsAdapt2HandProgramSelected(_nHandProgramNo);
		}//UICtrlsAdapt2HandProgramSelected
		/// <summary>
		/// Acts on the editors with tab codes 4 and 3, whichever tab calls it. Threshold trackers
		/// on tab 4's MyoBoy show for program 2 or when ShowAll is on. The working range controls
		/// are always made visible, and hand info is enabled unless the program is 1 or ShowAll is
		/// on. Example: program 3 without ShowAll hides the trackers and enables hand info.
		/// </summary>
		public void UICtrlsAdapt2HandProgramSelected(int nHandProgramNo)
		{
			bool bShowAll = _IMyEditor.Editor.UICtrlsShowAll;

			bool bDLRshow = (nHandProgramNo == 2)?true:bShowAll;
			bool bDLP1 = (nHandProgramNo == 1)?true:bShowAll;
			bool bCustTab = true;

			phsEdBASE[] crtl = new phsEdBASE[2];
			crtl[0] = _IMyEditor.Editor.EditorByTabCodeGet(4);//customizing
			crtl[1] = _IMyEditor.Editor.EditorByTabCodeGet(3);//test
			foreach (phsEdBASE oEdt in crtl)
				if (oEdt != null)
				{
					// show the corresponding myoboy arrow pair only
					if(oEdt.AdjustableControls.MyoBoyCtrl != null && oEdt.TabCode == 4)
						oEdt.AdjustableControls.MyoBoyCtrl.Trackers4ThresholdsShow = bDLRshow;

					// show or hide the working range controls
					if (oEdt.AdjustableControls.WRCtrlCloseRIGHT != null && oEdt.AdjustableControls.WRCtrlOpenLEFT != null)
						oEdt.AdjustableControls.WRCtrlOpenLEFT.Visible = oEdt.AdjustableControls.WRCtrlCloseRIGHT.Visible = bCustTab;

					if (oEdt.AdjustableControls.ELEOptCtrl != null)
					{
						oEdt.AdjustableControls.ELEOptCtrl.HandInfoEnabled = !bDLP1;
					}
				}
		}//UICtrlsAdapt2HandProgramSelected
		/// <summary>
		/// called to update the selctor (radio btns) assigned to this functionality
		/// </summary>
		/// <param name="nExternalBtnID"></param>
		/// <returns></returns>
		bool _oBtnMngrHandProgs_SelectedButtonChanged(int nExternalBtnID)
		{
			// Keeps the new program number in the shared static and adapts the UI. For any program
			// other than 1 while the matrix output is not CpMAX, the matrix is forced to CpMAX
			// through OnValRec_MatrixOutput (which also updates every ELEopt control) and the
			// program set is queued on the command stack. Otherwise the number is sent directly.
			// The handler always returns true.
			_unDeviceProgramNo = (ushort)nExternalBtnID;
			UICtrlsAdapt2HandProgramSelected(nExternalBtnID);

			if (nExternalBtnID != 1 && MatrixOutputGet() != RalleRex.eMotionDirection.motdirCpMAX)
			{
				byte[] bya = new byte[2];
				MatrixOutputSet(RalleRex.eMotionDirection.motdirCpMAX, ref bya);
				OnValRec_MatrixOutput(0, bya);// this event is supposed to be triggered by device, nevertheless - device presently doesn't support it, thus we trigger it manually
				_IMyEditor.PHScom.CmdStack_HandProgramSet();
			}
			else _oPHScom.DeviceProgramNumberSet(eDeviceCode.devcHand, (ushort)nExternalBtnID);
			return true;
		}//_oBtnMngrHandProgs_SelectedButtonChanged

		/// <summary>
		/// get / set the class instance
		/// </summary>
		public GPELEopt ELEOptCtrl
		{
			// Moves the MotionChanged4Hand handler so that only the held ELEopt control drives the
			// matrix output.
			get { return _oELEopt; }
			set
			{
				if (_oELEopt != value)
				{
					if (_oELEopt != null) _oELEopt.MotionChanged4Hand -= _oELEopt_MotionChanged4Hand;
					_oELEopt = value;
					if (_oELEopt != null) _oELEopt.MotionChanged4Hand += _oELEopt_MotionChanged4Hand;
				}
			}
		}//ELEOptCtrl
		/// <summary>
		/// bOpen selects CpMIN, otherwise CpMAX. Other tabs' ELEopt controls take the new direction
		/// (this tab's control already shows it), every tab's working range controls are
		/// reinitialized, the shared matrix is updated, the editor is notified and the matrix is
		/// sent. Nothing happens without a device link; the return is true either way.
		/// </summary>
		bool _oELEopt_MotionChanged4Hand(bool bOpen)
		{
			if (_oPHScom != null)
			{
				_IMyEditor.Editors.Reset();
				eMotionDirection eMdir = (bOpen ? eMotionDirection.motdirCpMIN : eMotionDirection.motdirCpMAX);
				foreach (phsEdBASE oEdt in _IMyEditor.Editors)
				{
					if (oEdt != null && oEdt.AdjustableControls.ELEOptCtrl != null)
					{
						if (oEdt.m_nTabCode != this._nTabCode)
							oEdt.AdjustableControls.ELEoptMotion_CH1isFor = eMdir;
						oEdt.AdjustableControls.WRCsInitialize(eMdir);
					}
				}
				MatrixOutputSet(eMdir);

				_IMyEditor.Editor.ProgramRelevantSettingChanged(2); // debug code 2: matrix output

				_oPHScom.MatrixOutputSet(_byaMatrixOutput);
			}
			return true;
		}//oELEopt_MotionChanged4Hand
		/// <summary>
		/// Allocates the shared array if needed before writing into it.
		/// </summary>
		public static void MatrixOutputSet(eMotionDirection eMdir)
		{
			MatrixOutputEnsure();
			MatrixOutputSet(eMdir, ref _byaMatrixOutput);
		}//MatrixOutputSet
		/// <summary>
		/// Writes the requested direction into byte 0 and the opposite one into byte 1. Example:
		/// CpMIN gives {CpMIN, CpMAX}.
		/// </summary>
		public static void MatrixOutputSet(eMotionDirection eMdir, ref byte[] byaMatrix)
		{
			if (eMdir == eMotionDirection.motdirCpMIN)
			{
				byaMatrix[0] = (byte)eMotionDirection.motdirCpMIN;
				byaMatrix[1] = (byte)eMotionDirection.motdirCpMAX;
			}
			else
			{
				byaMatrix[0] = (byte)eMotionDirection.motdirCpMAX;
				byaMatrix[1] = (byte)eMotionDirection.motdirCpMIN;
			}
		}//MatrixOutputSet
		/// <summary>
		/// Any byte-0 value other than CpMIN counts as CpMAX, so an unexpected byte reads as
		/// closing.
		/// </summary>
		public static eMotionDirection MatrixOutputGet()
		{
			MatrixOutputEnsure();
			if (_byaMatrixOutput[0] != (byte)eMotionDirection.motdirCpMIN)
				return eMotionDirection.motdirCpMAX;
			else return eMotionDirection.motdirCpMIN;
		}//MatrixOutputGet
		/// <summary>
		/// Replaces a null array or one shorter than two bytes with a new two-byte array.
		/// </summary>
		private static void MatrixOutputEnsure()
		{
			if (_byaMatrixOutput == null || _byaMatrixOutput.Length < 2)
				_byaMatrixOutput = new byte[2];
		}

		/// <summary>
		/// [CZ] access to modus settings
		/// </summary>
		public eDeviceInfo HandSide
		{
			// A true side-selection button state means right. The button is written only when the
			// requested side differs from the current one.
			set
			{
				if (_oELEopt != null)
				{
					eDeviceInfo eDi = this.HandSide;
					if (eDi != value)
						_oELEopt.ButtonState_SideSel = (value == eDeviceInfo.HandSide_Right ? true : false);
				}
			}
			// Left is returned whenever no ELEopt control exists or its button is off.
			get
			{
				if (_oELEopt != null)
				{
					if (_oELEopt.ButtonState_SideSel) return eDeviceInfo.HandSide_Right;
				}
				return eDeviceInfo.HandSide_Left;
			}
		}

		/// <summary>
		/// A true motion button state means CpMIN. Without a control the getter returns Undefined,
		/// whereas ELEoptMotion_CH1isFor returns CpMAX in that case.
		/// </summary>
		public eMotionDirection HandMotionDir
		{
			set
			{
				if (_oELEopt != null)
				{
					_oELEopt.ButtonState_HandMotionSel = (value == eMotionDirection.motdirCpMIN ? true : false);
				}
			}
			get
			{
				if (_oELEopt != null)
				{
					if (!_oELEopt.ButtonState_HandMotionSel) return eMotionDirection.motdirCpMAX;
					return eMotionDirection.motdirCpMIN;
				}
				else return RalleRex.eMotionDirection.Undefined;
			}
		}

		/// <summary>
		/// left side = ON or hi = things to OPEN the hand
		/// </summary>
		public WRCtrl WRCtrlOpenLEFT
		{
			// On assignment, hooks the ON, HI and tooltip handlers and seeds the ON, LO and HI
			// thresholds from the editor's defaults; the defaults are applied only when a new
			// control is attached.
			get { return _oWRCtrlOpenLEFT; }
			set
			{
				if (_oWRCtrlOpenLEFT != value)
				{
					if (_oWRCtrlOpenLEFT != null)
					{
						_oWRCtrlOpenLEFT.OperationONchanged -= _oWRCtrlOPENleft_OperationONchanged;
						_oWRCtrlOpenLEFT.OperationHIchanged -= _oWRCtrlOPENleft_OperationHIchanged;
						_oWRCtrlOpenLEFT.ToolTipLoadingByTracker -= _oWRCtrlOpenLEFT_ToolTipLoadingByTracker;
					}
					_oWRCtrlOpenLEFT = value;
					if (_oWRCtrlOpenLEFT != null)
					{
						_oWRCtrlOpenLEFT.OperationONchanged += _oWRCtrlOPENleft_OperationONchanged;
						_oWRCtrlOpenLEFT.OperationHIchanged += _oWRCtrlOPENleft_OperationHIchanged;
						_oWRCtrlOpenLEFT.ToolTipLoadingByTracker += _oWRCtrlOpenLEFT_ToolTipLoadingByTracker;
						_oWRCtrlOpenLEFT.ThresholdON = (int)_IMyEditor.ThresholdOnLoHiDefaultGet(RalleRex.eKindOfThreshold.On);
						_oWRCtrlOpenLEFT.ThresholdLO = (int)_IMyEditor.ThresholdOnLoHiDefaultGet(RalleRex.eKindOfThreshold.Lo);
						_oWRCtrlOpenLEFT.ThresholdHI = (int)_IMyEditor.ThresholdOnLoHiDefaultGet(RalleRex.eKindOfThreshold.Hi);
					}//assign only
				}
			}
		}//Set:WRCtrlOPENleft
		void _oWRCtrlOpenLEFT_ToolTipLoadingByTracker(int nZbTrackerInd, int nValue, ref string strToolTip)
		{
			WRCtoolTipShow(nZbTrackerInd, nValue, ref strToolTip);
		}
		/// <summary>
		/// The left control belongs to opening, so its changes are saved under CpMIN.
		/// </summary>
		void _oWRCtrlOPENleft_OperationONchanged(int nNewValue)
		{
			WRThresholdsChanged(RalleRex.eMotionDirection.motdirCpMIN, RalleRex.eKindOfThreshold.On, nNewValue);
		}//_oWRCtrlOPENleft_OperationONchanged
		void _oWRCtrlOPENleft_OperationHIchanged(int nNewValue)
		{
			WRThresholdsChanged(RalleRex.eMotionDirection.motdirCpMIN, RalleRex.eKindOfThreshold.Hi, nNewValue);
		}//_oWRCtrlOPENleft_OperationHIchanged
		/// <summary>
		/// Saves the control's RSV value in both scales, then queues the open or close working
		/// range command for the direction. Example: RSV 128 is stored with 514 in 1for1024.
		/// </summary>
		void WRThresholdsChanged(RalleRex.eMotionDirection eMdir, RalleRex.eKindOfThreshold eThreshold, int nValueRSV)
		{
			WRCvalueSave(eDeviceCode.devcHand, eThreshold, eMdir, (ushort)nValueRSV, (ushort)ConvertRSVto1For1024(nValueRSV));
			switch (eMdir)
			{
				case eMotionDirection.motdirCpMIN:
					_oPHScom.CmdSTack_WRCtrlOPEN();
					break;
				case eMotionDirection.motdirCpMAX:
					_oPHScom.CmdSTack_WRCtrlCLOSE();
					break;
			}
		}//WRThresholdsChanged
		/// <summary>
		/// right side = OFF or lo = things to CLOSE the hand
		/// </summary>
		public WRCtrl WRCtrlCloseRIGHT
		{
			// Same wiring and seeding as WRCtrlOpenLEFT, for the closing side.
			get { return _oWRCtrlCloseRIGHT; }
			set
			{
				if (_oWRCtrlCloseRIGHT != value)
				{
					if (_oWRCtrlCloseRIGHT != null)
					{
						_oWRCtrlCloseRIGHT.OperationONchanged -= _oWRCtrlCLOSEright_OperationONchanged;
						_oWRCtrlCloseRIGHT.OperationHIchanged -= _oWRCtrlCLOSEright_OperationHIchanged;
						_oWRCtrlCloseRIGHT.ToolTipLoadingByTracker -= _oWRCtrlCloseRIGHT_ToolTipLoadingByTracker;
					}
					_oWRCtrlCloseRIGHT = value;
					if (_oWRCtrlCloseRIGHT != null)
					{
						_oWRCtrlCloseRIGHT.OperationONchanged += _oWRCtrlCLOSEright_OperationONchanged;
						_oWRCtrlCloseRIGHT.OperationHIchanged += _oWRCtrlCLOSEright_OperationHIchanged;
						_oWRCtrlCloseRIGHT.ToolTipLoadingByTracker += _oWRCtrlCloseRIGHT_ToolTipLoadingByTracker;
						_oWRCtrlCloseRIGHT.ThresholdON = (int)_IMyEditor.ThresholdOnLoHiDefaultGet(RalleRex.eKindOfThreshold.On);
						_oWRCtrlCloseRIGHT.ThresholdLO = (int)_IMyEditor.ThresholdOnLoHiDefaultGet(RalleRex.eKindOfThreshold.Lo);
						_oWRCtrlCloseRIGHT.ThresholdHI = (int)_IMyEditor.ThresholdOnLoHiDefaultGet(RalleRex.eKindOfThreshold.Hi);
					}//assign only
				}
			}
		}//Set:WRCtrlCLOSEright
		void _oWRCtrlCloseRIGHT_ToolTipLoadingByTracker(int nZbTrackerInd, int nValue, ref string strToolTip)
		{
			WRCtoolTipShow(nZbTrackerInd, nValue, ref strToolTip);
		}
		/// <summary>
		/// Shows the raw value, converted to a truncated percent when the right control's Maximum
		/// is 255; the left control's tooltip checks that same right control. Example: 200 shows
		/// 78.
		/// </summary>
		void WRCtoolTipShow(int nZbTrackerInd, int nValue, ref string strToolTip)
		{
			int nPerc = nValue;

			if (_oWRCtrlCloseRIGHT.Maximum == 255)
			{
				nPerc = ConvertRSVtoPercentage(nValue);
			}
			strToolTip = nPerc.ToString();
		}//WRCtoolTipShow
		/// <summary>
		/// The right control belongs to closing, so its changes are saved under CpMAX.
		/// </summary>
		void _oWRCtrlCLOSEright_OperationHIchanged(int nNewValue)
		{
			WRThresholdsChanged(RalleRex.eMotionDirection.motdirCpMAX, RalleRex.eKindOfThreshold.Hi, nNewValue);
		}//_oWRCtrlCLOSEright_OperationHIchanged
		void _oWRCtrlCLOSEright_OperationONchanged(int nNewValue)
		{
			WRThresholdsChanged(RalleRex.eMotionDirection.motdirCpMAX, RalleRex.eKindOfThreshold.On, nNewValue);
		}

		/// <summary>
		/// Only the hand device stores anything. On and Hi, each for CpMIN (open) or any other
		/// direction (close), select one of four RSV and 1for1024 pairs. Other threshold kinds
		/// store nothing but are still logged when WRC logging is on.
		/// </summary>
		public void WRCvalueSave(eDeviceCode eDevc, RalleRex.eKindOfThreshold eKot, eMotionDirection eMdir, ushort unValueRSV, ushort unValue1for1024)
		{
			if (eDevc == eDeviceCode.devcHand)
			{
				if (eKot == RalleRex.eKindOfThreshold.On)
				{
					if (eMdir == eMotionDirection.motdirCpMIN)
					{
						_unWRCvalueOnOpen1for1024 = unValue1for1024;
						_unWRCvalueOnOpenRSV = unValueRSV;
					}
					else
					{
						_unWRCvalueOnClose1for1024 = unValue1for1024;
						_unWRCvalueOnCloseRSV = unValueRSV;
					}
				}
				else
					if (eKot == RalleRex.eKindOfThreshold.Hi)
					{
						if (eMdir == eMotionDirection.motdirCpMIN)
						{
							_unWRCvalueHiOpen1for1024 = unValue1for1024;
							_unWRCvalueHiOpenRSV = unValueRSV;
						}
						else
						{
							_unWRCvalueHiClose1for1024 = unValue1for1024;
							_unWRCvalueHiCloseRSV = unValueRSV;
						}
					}
			}
			if (_bLogWRC) _ILog.Log("WRC: saving value internally(" + DebugKindOfWRC(eDevc, eKot, eMdir) + ")=1for1024." + unValue1for1024.ToString() + "=rsv." + unValueRSV.ToString());
		}//WRCvalueSave

		/// <summary>
		/// The output is zeroed first, so a non-hand device or a kind other than On or Hi yields 0.
		/// The logged RSV is recomputed from 1for1024 and can differ by rounding from the RSV that
		/// was saved.
		/// </summary>
		public void WRCvalueLoad(eDeviceCode eDevc, RalleRex.eKindOfThreshold eKot, eMotionDirection eMdir, ref ushort unValue1for1024)
		{
			unValue1for1024 = 0;
			if (eDevc == eDeviceCode.devcHand)
			{
				if (eKot == RalleRex.eKindOfThreshold.On)
				{
					if (eMdir == eMotionDirection.motdirCpMIN)
						unValue1for1024 = _unWRCvalueOnOpen1for1024;
					else unValue1for1024 = _unWRCvalueOnClose1for1024;
				}
				else
					if (eKot == RalleRex.eKindOfThreshold.Hi)
					{
						if (eMdir == eMotionDirection.motdirCpMIN)
							unValue1for1024 = _unWRCvalueHiOpen1for1024;
						else unValue1for1024 = _unWRCvalueHiClose1for1024;
					}
			}
			if (_bLogWRC) _ILog.Log("WRC: loading value internally(" + DebugKindOfWRC(eDevc, eKot, eMdir) + ")=1for1024." + unValue1for1024.ToString() + "=rsv." + ConvertRSVfrom1For1024(unValue1for1024).ToString());
		}//WRCvalueLoad

		/// <summary>
		/// Plain holder; AppStateForceAssignment and Resize use these buttons, and no click handler
		/// is attached here.
		/// </summary>
		public Button BtnHandClose
		{
			get { return this._btnHandClose; }
			set
			{
				this._btnHandClose = value;
			}
		}//Set:BtnHandClose

		public Button BtnHandOpen
		{
			get { return this._btnHandOpen; }
			set
			{
				this._btnHandOpen = value;
			}
		}//Set:BtnHandOpen

		/// <summary>
		/// Plain holders for the connection progress control and the program selection control.
		/// </summary>
		public ConnProgCtrl ConnProgCtrl
		{
			get { return this._oConnProgCtrl; }
			set { this._oConnProgCtrl = value; }
		}//ConnProgCtrl

		public Control ProgramSelectionCtrl
		{
			get { return this._oProgramSelectionCtrl; }
			set { this._oProgramSelectionCtrl = value; }
		}//ProgramSelectionCtrl

		/// <summary>
		/// The setter calls DisposeEx on the old control only when it is set to null; replacing it
		/// with another control does not dispose the old one.
		/// </summary>
		private MHWctrl _ctrlMHW;
		public MHWctrl MHWctrl
		{
			get { return _ctrlMHW; }
			set
			{
				if (value == null && _ctrlMHW != null) _ctrlMHW.DisposeEx();
				_ctrlMHW = value;
			}
		}

		/// <summary>
		/// Plain holders for the signal strength combos; this class only disables them in
		/// AppStateForceAssignment.
		/// </summary>
		public ComboBox ComboSignalStrengthSelCh1
		{
			get { return _oComboSignalStrengthSelCh1; }
			set { _oComboSignalStrengthSelCh1 = value; }
		}

		public ComboBox ComboSignalStrengthSelCh2
		{
			get { return _oComboSignalStrengthSelCh2; }
			set { _oComboSignalStrengthSelCh2 = value; }
		}

		CheckBox _oChkShowAll;
		/// <summary>
		/// Sets the standard font and moves the Click and MouseEnter handlers to the new checkbox.
		/// </summary>
		public CheckBox ChkShowAll
		{
			get { return this._oChkShowAll; }
			set
			{
				if (_oChkShowAll != value)
				{
					if (_oChkShowAll != null)
					{
						_oChkShowAll.MouseEnter -= _oChkShowAll_MouseEnter;
						_oChkShowAll.Click -= _oChkShowAll_Click;
					}
					_oChkShowAll = value;
					if (_oChkShowAll != null)
					{
						_oChkShowAll.Font = DRARIVEL.OBStdFont12;
						_oChkShowAll.MouseEnter += _oChkShowAll_MouseEnter;
						_oChkShowAll.Click += _oChkShowAll_Click;
					}
				}
			}
		}//set:ChkShowAll

		/// <summary>
		/// Each click saves the last settings to the database through the editor.
		/// </summary>
		void _oChkShowAll_Click(object sender, EventArgs e)
		{
			_IMyEditor.Editor.LastSettingsSAVEtoDB();
		}//_oChkShowAll_Click

		void _oChkShowAll_MouseEnter(object sender, EventArgs e)
		{
		}//_oChkShowAll_MouseEnter

		/// <summary>
		/// Shows the slider's integer value; the sender must be an OBStdSlider or the cast throws.
		/// </summary>
		void _obGripForce_ToolTipLoading(object sender, ref string strToolTip)
		{
			OBUISliders.OBStdSlider oStdSld = (OBStdSlider)sender;
			strToolTip = oStdSld.Value.ToString();
		}

		/// <summary>
		/// A newly attached MyoBoy takes the editor's CoCo setting and moves tracker pairs
		/// together. It hides its threshold trackers except on tab 4 and gets the default ON, LO
		/// and HI thresholds before any change is reported.
		/// </summary>
		public MyoBoy MyoBoyCtrl
		{
			get { return this._oMyoBoyCtrl; }
			set
			{
				if (_oMyoBoyCtrl != value)
				{
					if (_oMyoBoyCtrl != null) _oMyoBoyCtrl.MyoBoyThresholdsChanged -= _oMyoBoyCtrl_MyoBoyThresholdsChanged;
					_oMyoBoyCtrl = value;
					if (_oMyoBoyCtrl != null)
					{
						_oMyoBoyCtrl.CoCoEnable = _IMyEditor.CoCoEnable;
						_oMyoBoyCtrl.TrackerPairsMoveSynchron = true;
						if (_nTabCode != 4) _oMyoBoyCtrl.Trackers4ThresholdsShow = false;
						_oMyoBoyCtrl.MyoBoyThresholdsChanged += _oMyoBoyCtrl_MyoBoyThresholdsChanged;
						_oMyoBoyCtrl.ThresholdON = (int)_IMyEditor.ThresholdOnLoHiDefaultGet(RalleRex.eKindOfThreshold.On);
						_oMyoBoyCtrl.ThresholdLO = (int)_IMyEditor.ThresholdOnLoHiDefaultGet(RalleRex.eKindOfThreshold.Lo);
						_oMyoBoyCtrl.ThresholdHI = (int)_IMyEditor.ThresholdOnLoHiDefaultGet(RalleRex.eKindOfThreshold.Hi);
					}
				}
			}
		}//set:ElementMyoBoy
		/// <summary>
		/// Reads the ON trackers back as ADC event levels for both channels into the shared
		/// statics, then queues the event level command, which reads them via
		/// SettingsEnquiry_UInt16_ch.
		/// </summary>
		void _oMyoBoyCtrl_MyoBoyThresholdsChanged()
		{
			_unEventLevelCh1ADC = EventLevelGetFromUI(eChannel.CH1, MyoBoy.eKindOfThreshold.On);
			_unEventLevelCh2ADC = EventLevelGetFromUI(eChannel.CH2, MyoBoy.eKindOfThreshold.On);
			_oPHScom.CmdSTack_EventLevelSet();
		}

		/// <summary>
		/// A newly assigned graph is switched to the Plus1 tool style.
		/// </summary>
		public MyoGraph EMGCtrl
		{
			get { return this._oEMG; }
			set
			{
				this._oEMG = value;
				if (this._oEMG != null)
					this._oEMG.ToolStyle = MELTAZA.Galmevia.MYOGRAPH.ToolStyle.Plus1;
			}
		}//set:elementEMG

		/// <summary>
		/// needs custom painting
		/// </summary>
		/// <param name="g"></param>
		/// <param name="r"></param>
		public void Paint(Graphics g, Rectangle r)
		{
		}//Paint
		/// <summary>
		/// Positions every held control inside r, top to bottom and left to right. The lower frames
		/// get height nDeltaBottom, which is 96 on tab 3, 160 on tab 4 and 0 elsewhere. Example,
		/// tab 4 with r.Height 600: MyoBoy height 600 - 64 - 160 = 376, graph height 600 - 64 - 48
		/// - 160 - 9 - 13 = 306, lower frames at Y = 600 - 48 - 160 + 1 = 393.
		/// </summary>
		public void Resize(Rectangle r)
		{
			//adaption for additional panels
			int nDeltaBottom = 0;
			if (_nTabCode == 3)
				nDeltaBottom = 96;
			else if (_nTabCode == 4)
				nDeltaBottom = 2 * 80;

			// - solve orientation around wizard dlg to easy update left padding -  start
			WizardBtnPositionDetermine();
			// - solve orientation around wizard dlg to easy update left padding -  end


			//graph
			if (_oMyoBoyCtrl != null)
			{
				_oMyoBoyCtrl.Width = 97;
				_oMyoBoyCtrl.Top = 0;
				_oMyoBoyCtrl.Left = r.Right - _oMyoBoyCtrl.Width;
				_oMyoBoyCtrl.Height = r.Height - CTRLAREA_TOP - nDeltaBottom; //stretch downwards
				_oMyoBoyCtrl.Counter = 120;
			}

			int nAdaptBottom = (_nTabCode == 4) ? 9 : 16;

			if (_oEMG != null)
			{
				int nAdaptRight = 0;
				switch (_nTabCode)
				{
					case 3: nAdaptRight = 8; break;
					case 1: nAdaptRight = 8; break;
				}

				_oEMG.Left = 0;
				_oEMG.Top = CTRLAREA_TOP;
				_oEMG.Width = r.Width - (_oMyoBoyCtrl != null ? _oMyoBoyCtrl.Width : 0);
				// nAdaptRight (8 on tabs 1 and 3) is added to the height. Example, tab 3 with
				// r.Height 600: 600 - 64 - 48 - 96 - 16 - 13 + 8 = 371.
				_oEMG.Height = r.Height - CTRLAREA_TOP - CTRLAREA_BOTTOM - nDeltaBottom - nAdaptBottom - 13 + nAdaptRight;//adapt bottom (slider ctrl height)
			}
			//lower part - start

			int nBoost_X = 0; // boosting frame
			// nBoost_X advances left to right: after frame 1 it is frame 1's right edge, after
			// frame 2 frame 2's right edge, and frame 3 starts there.
			int nBoost_Y = r.Height - CTRLAREA_BOTTOM - nDeltaBottom + 1;
			if (CtrlFrame1 != null && BoostCtrl1 != null)
			{ //adapting boost position
				CtrlFrame1.Left = 0;
				CtrlFrame1.Top = nBoost_Y;
				CtrlFrame1.Width = BoostCtrl1.Width + CtrlFrame1.MarginLeft + CtrlFrame1.MarginRight;
				nBoost_X = CtrlFrame1.Right;
				CtrlFrame1.Height = nDeltaBottom;
				BoostCtrl1.Left = CtrlFrame1.PayloadBayLeft;
				BoostCtrl1.Top = CtrlFrame1.PayloadBayTop;
				BoostCtrl1.Width = BoostCtrl1.Width;
				BoostCtrl1.Height = CtrlFrame1.PayloadBayHeight;
				BoostCtrl1.Invalidate();
			}
			//center frame  ... free place between boost (frame) and grip (frame) start
			if (CtrlFrame2 != null)
			{
				CtrlFrame2.Left = nBoost_X;
				CtrlFrame2.Top = nBoost_Y;
				CtrlFrame2.Height = nDeltaBottom;
				if (ELEOptCtrl != null)
				{
					ELEOptCtrl.Left = CtrlFrame2.PayloadBayLeft;
					ELEOptCtrl.Top = CtrlFrame2.PayloadBayTop;
					ELEOptCtrl.Height = CtrlFrame2.PayloadBayHeight;

					CtrlFrame2.Width = ELEOptCtrl.Width + CtrlFrame2.MarginLeft + CtrlFrame2.MarginRight;//dimensions
				}
				else
				{
					// Without an ELEopt control, frame 2 keeps a fixed payload width so frame 3
					// still starts at the same place.
					CtrlFrame2.Width = CTRL_ELEOPT_TEST_WIDTH + CtrlFrame2.MarginLeft + CtrlFrame2.MarginRight;
				}
				nBoost_X = CtrlFrame2.Right;
			}
			// center frame ... free place between boost (frame) and grip (frame) end

			//grip left and top parts of grip force and working ctrl groups start
			int nRight = r.Width;
			// Frame 4 is pinned to the right edge, and its left edge becomes nRight, the right
			// limit of frame 3.
			if (CtrlFrame4 != null)
			{
				CtrlFrame4.Width = CTRL_HANDPROGSEL_WIDTH;
				nRight = CtrlFrame4.Left = r.Width - CtrlFrame4.Width;
				CtrlFrame4.Top = nBoost_Y;
				CtrlFrame4.Height = nDeltaBottom;

				int nBtnY, nSpace;
				if (_oBtnMngrHandProgs != null)
				{
					nBtnY = CtrlFrame4.PayloadBayTop;
					int nBtnX = CtrlFrame4.PayloadBayLeft;
					int nBtnHeight = CTRL_CAPTION_HEIGHT;
					int nBtnVstupOffset = 17;// height of caption;

					// Splits the free payload height, after the 17-pixel caption and the buttons,
					// into Count + 1 equal gaps. Example: payload 140 and four 20-pixel buttons
					// give (140 - 17 - 80) / 5 = 8, so the first button sits 25 pixels below the
					// payload top and each next one 28 lower, each centred horizontally.
					nSpace = (CtrlFrame4.PayloadBayHeight - nBtnVstupOffset - _oBtnMngrHandProgs.Count * nBtnHeight) / (_oBtnMngrHandProgs.Count + 1);

					nBtnY += nBtnVstupOffset + nSpace;

					foreach (GPBtn oBtn in _oBtnMngrHandProgs)
					{
						if (oBtn != null)
						{
							oBtn.Height = nBtnHeight;
							oBtn.Top = nBtnY; nBtnY += oBtn.Height + nSpace;
							oBtn.Left = nBtnX + (CtrlFrame4.PayloadBayWidth - oBtn.Width) / 2;
						}
					}
				}
			}
			//grip left and top parts of grip force and working ctrl groups end

			//grip force and working ctrl components start
			if (CtrlFrame3 != null)
			{
				CtrlFrame3.Left = nBoost_X;
				// Frame 3 fills all space between frame 2 and frame 4, or up to r.Width when frame
				// 4 is absent.
				CtrlFrame3.Width = nRight - CtrlFrame3.Left;
				CtrlFrame3.Top = nBoost_Y;
				CtrlFrame3.Height = nDeltaBottom;

				if (GripForce != null)
				{
					GripForce.Left = CtrlFrame3.PayloadBayLeft + 4;
					GripForce.Width = CtrlFrame3.PayloadBayWidth - 8;//adapt horizontally to whole area
					GripForce.Top = CtrlFrame3.PayloadBayTop + CTRL_CAPTION_HEIGHT;
					GripForce.Height = 44;//resize vertically down
				}

				if (BtnHandOpen != null && BtnHandClose != null && _oWRCtrlOpenLEFT != null && _oWRCtrlCloseRIGHT != null)
				{
					int nBtnSpace = 8;
					Graphics gr = _IMyEditor.EditorGraphics;
					if (gr != null)
					{
						// Both hand buttons get the width of the wider text, so they stay equal.
						BtnHandOpen.Width = BtnHandClose.Width = BtnOpenClose_GetBtnWidthByText(gr);
						gr.Dispose();
					}

					BtnHandOpen.Left = 8;
					BtnHandClose.Left = CtrlFrame3.PayloadBayWidth - BtnHandClose.Width - 8;

					BtnHandOpen.Height = 24;//determines the working ctrl height
					BtnHandClose.Top = BtnHandOpen.Top = 104;

					_oWRCtrlCloseRIGHT.Height = _oWRCtrlOpenLEFT.Height = 60;

					_oWRCtrlOpenLEFT.Left = CtrlFrame3.Left + BtnHandOpen.Right + nBtnSpace;
					_oWRCtrlCloseRIGHT.Top = _oWRCtrlOpenLEFT.Top = CtrlFrame3.PayloadBayTop + CTRL_CAPTION_HEIGHT + CTRL_HANDPROGSEL_WIDTH;
					// Two working range controls and three 8-pixel gaps fill the space between the
					// buttons. Example: payload width 400 and 60-pixel buttons put close at 332,
					// so each control is (332 - 68 - 24) / 2 = 120 wide.
					int nWidth = (BtnHandClose.Left - BtnHandOpen.Right - 3 * nBtnSpace) / 2;
					_oWRCtrlCloseRIGHT.Width = _oWRCtrlOpenLEFT.Width = nWidth;
					_oWRCtrlCloseRIGHT.Left = _oWRCtrlOpenLEFT.Right + nBtnSpace;
				}
			}
			//grip force and working ctrl components end

			//left bottom part of the program
			if (ActiveMode != null)
			{
				ActiveMode.Left = r.Left + 16;
				ActiveMode.Top = r.Height - ActiveMode.Height - 16;

			}
			//battery ctrl and connect status ctrl
			{
				// Places from right to left: 16 pixels left of MyoBoy (or of r.Width), first the
				// connection control, then the battery control 8 pixels further left.
				int nBtEditorRight = r.Width - 16;
				if (MyoBoyCtrl != null)
				{
					nBtEditorRight = MyoBoyCtrl.Left - 16;
				}

				if (ConnProgCtrl != null)
				{
					ConnProgCtrl.Left = nBtEditorRight - ConnProgCtrl.Width;
					ConnProgCtrl.Top = (r.Top + 16) + 2;
					nBtEditorRight = ConnProgCtrl.Left - 8;
				}
				if (BatteryStateCtrl != null)
				{
					BatteryStateCtrl.Height = 14;
					BatteryStateCtrl.Width = 27;
					BatteryStateCtrl.Left = nBtEditorRight - BatteryStateCtrl.Width;
					BatteryStateCtrl.Top = r.Top + 16;
				}
			}

			CaptionPositionDetermine();

			//right bottom part of the program start
			//bottom button set
			if (_nTabCode != 2)
			{

				// Only the first three buttons count toward the width to centre; the program save
				// button is right-aligned separately.
				Button[] obtn = new Button[4];
				obtn[0] = BtnDumpStartStop;
				obtn[1] = BtnSignalSave;
				obtn[2] = BtnSignalOpen;
				obtn[3] = BtnProgramSave;

				//determine total width of btns
				int nBtnBetweenSpace = 12;
				int nBtnTop = r.Height - 24 - nBtnBetweenSpace;
				int nBtnWidthTotal = 0;
				bool bBtnExists = false;
				for (int i = 0; i < obtn.Length; i++)
				{
					if (obtn[i] != null)
					{
						bBtnExists = true;
						obtn[i].Height = 24;
						obtn[i].Top = nBtnTop;
						if (i < 3) nBtnWidthTotal += obtn[i].Width;
					}
				}

				if (bBtnExists)
				{
					int nSpace = 16;//minimal space between control objects

					if (_nTabCode == 1 || _nTabCode == 3 || _nTabCode == 4)
					{
						if (_oBtnLoadFactDefs != null)
						{
							// The 32-pixel factory defaults button is pinned 16 pixels from the
							// right edge, and the program save button goes left of it.
							_oBtnLoadFactDefs.Width = _oBtnLoadFactDefs.Height = 32; _oBtnLoadFactDefs.Top = (r.Height - _oBtnLoadFactDefs.Height - nBtnBetweenSpace) + 4; _oBtnLoadFactDefs.Left = (r.Width - _oBtnLoadFactDefs.Width - nSpace);
						}
						nRight = ((_oBtnLoadFactDefs != null) ? _oBtnLoadFactDefs.Left : r.Width) - ((_btnProgramSave != null) ? (_btnProgramSave.Width + nSpace) : 0);
						int nLeft = (_oChkActiveMode != null) ? _oChkActiveMode.Right : r.Left;
						// Centres the three buttons between the active-mode checkbox and nRight.
						// Example: nRight 700, nLeft 150 and total width 300 give (700 - 150 - 300
						// - 32) / 2 = 109, so the first button starts at 259.
						int nFrDefSpace = (nRight - nLeft - nBtnWidthTotal - 2 * nSpace) / 2;
						nLeft += nFrDefSpace;

						if (obtn[0] != null) { obtn[0].Left = nLeft; nLeft = obtn[0].Right + nSpace; }
						if (obtn[1] != null) { obtn[1].Left = nLeft; nLeft = obtn[1].Right + nSpace; }
						if (obtn[2] != null) { obtn[2].Left = nLeft; nLeft = obtn[1].Right + nSpace; }
						if (_btnProgramSave != null) _btnProgramSave.Left = ((_oBtnLoadFactDefs != null) ? _oBtnLoadFactDefs.Left : r.Width) - nSpace - _btnProgramSave.Width;
					}
				}
			}
			//right bottom part of the program end

			//footer
			if (_ctrlMHW != null)
			{
				// On tab 2 the control's left edge goes to the middle of r. Otherwise it is
				// centred between the active-mode checkbox and the dump button, or put 16 pixels
				// right of the checkbox when there is no dump button.
				int nLeft = 16;
				int nTop = r.Height - _ctrlMHW.Height + 4;
				if (_nTabCode == 2)
				{
					nLeft = r.Width / 2;
				}
				else if (_oChkActiveMode != null)
				{
					if (BtnDumpStartStop != null)
					{
						int nSpaceBetween = BtnDumpStartStop.Left - _oChkActiveMode.Right;
						nLeft = _oChkActiveMode.Right + nSpaceBetween / 2 - _ctrlMHW.Width / 2;
					}
					else nLeft = _oChkActiveMode.Right + 16;
				}
				_ctrlMHW.Left = nLeft; _ctrlMHW.Top = nTop;
			}
		}//Resize
		/// <summary>
		/// Puts the continue button 8 pixels above the wizard dialog, with the dialog's left
		/// position and width; without a wizard it is left alone.
		/// </summary>
		public void WizardBtnPositionDetermine()
		{
			if (_oBtnWizardContinue != null)
			{
				TelroDex ow = (_IMyEditor != null ? _IMyEditor.Wizard : null); //e.g. graphing tabs will not react
				if (ow != null)
				{
					_oBtnWizardContinue.Left = ow.WizardGetLeftPos();
					_oBtnWizardContinue.Width = ow.WizardGetDlgWidth();
					_oBtnWizardContinue.Height = 24;
					_oBtnWizardContinue.Top = ow.WizardGetTopPos() - _oBtnWizardContinue.Height - 8;
				}
			}
		}//WizardBtnPositionDetermine
		/// <summary>
		/// Needs all three labels. Captions start 16 pixels in, or 16 pixels right of the wizard
		/// dialog when a wizard exists, though on tab 4 only while the wizard is open. Line1b
		/// follows line1 on the same row, and its maximum width stops 8 pixels before the battery
		/// control.
		/// </summary>
		public void CaptionPositionDetermine()
		{
			if ((_lblCaptionLine1 != null) && (_lblCaptionLine1b != null) && (_lblCaptionLine2 != null))
			{
				int nLeft = 16;
				TelroDex ow = (_IMyEditor != null ? _IMyEditor.Wizard : null); //e.g. graphing tabs will not react
				if (ow != null && (_nTabCode != 4 || ow.WizardOpened)) nLeft = ow.WizardGetLeftPos() + ow.WizardGetDlgWidth() + nLeft;
				_lblCaptionLine2.Left = _lblCaptionLine1.Left = nLeft;
				_lblCaptionLine1.Top = 12;
				_lblCaptionLine2.Top = _lblCaptionLine1.Bottom + 4;
				_lblCaptionLine1b.Top = _lblCaptionLine1.Top;
				_lblCaptionLine1b.Left = _lblCaptionLine1.Right + 4;
				if (BatteryStateCtrl != null)
					_lblCaptionLine1b.MaximumSize = new Size(BatteryStateCtrl.Left - _lblCaptionLine1b.Left - 8, _lblCaptionLine1b.Height);
			}
		}//CaptionPositionDetermine
		/// <summary>
		/// Returns the wider of the two measured texts plus 16 pixels of padding, or 24 when a
		/// control or the Graphics is missing; unlike BtnWidthByTextGet it has no lower bound from
		/// the current width.
		/// </summary>
		private int BtnOpenClose_GetBtnWidthByText(Graphics gr)
		{
			if (gr != null && BtnHandClose != null && BtnHandOpen != null)
			{
				OBUICustBtns.StringMeasurement stCl = new MELTAZA.Galmevia.OBUICustBtns.StringMeasurement(BtnHandClose.Text);
				OBUICustBtns.StringMeasurement stOp = new MELTAZA.Galmevia.OBUICustBtns.StringMeasurement(BtnHandOpen.Text);
				int nCl, nOp;
				SizeF sz = stCl.GetTextSize(gr, 32);
				nCl = (int)sz.Width + 16;
				nOp = (int)stOp.GetTextSize(gr, 32).Width + 16;
				if (nCl <= nOp) return nOp; else return nCl;
			}
			else return 24;
		}//BtnOpenClose_GetBtnWidthByText

		public void CmdFeedbackReceived(FeedbExpected oFeedback)
		{
		}//CmdFeedbackReceived

		/// <summary>
		/// On success, resets the ADC of all shared transformers and copies the device's
		/// ADC-to-voltage factor and offset into the first three. These are the only places in this
		/// class where Factor and Offset are set, so later conversions use these values.
		/// </summary>
		public void StackReadBASEDATAfinished(bool bSucceeded)
		{
			if (bSucceeded)
			{
				_oTransformer.ADC = _oTransformerCH1.ADC = _oTransformerCH2.ADC = 0;
				_oTransformerWRCopen.ADC = _oTransformerWRCclose.ADC = _oTransformerWRCany.ADC = 0;
				_oTransformer.Factor = _oTransformerCH1.Factor = _oTransformerCH2.Factor = _oPHScom.ADC2Voltage_Factor;
				_oTransformer.Offset = _oTransformerCH1.Offset = _oTransformerCH2.Offset = _oPHScom.ADC2Voltage_Offset;
			}
		}//StackReadBASEDATAfinished

		/// <summary>
		/// On success, pushes the mounted hand side to every tab, logs a side code other than left
		/// or right, shows the stored working range values on all tabs and updates the MHW control
		/// on all tabs.
		/// </summary>
		public void StackReadALLfinished(bool bSucceeded)
		{
			if (bSucceeded)
			{
				eDeviceInfo eDeInf = _oPHScom.HandMounted;
				OnValRec_HandSidePseudo(eDeInf);
				if (eDeInf != eDeviceInfo.HandSide_Right && eDeInf != eDeviceInfo.HandSide_Left)
				{
					if (LogAnyLevel) Log("ERROR: device sent unknown code for side '" + _oPHScom.DeviceInfoHAND.ToString() + "'.");
				}

				WRCtrlValuesDisplayAtAllEditors();
				MHWstateSet4AllTabs(eDeInf);
			}
		}//StackReadALLfinished
		/// <summary>
		/// These three overloads differ only in where the side comes from (the device or the
		/// caller) and whether all tabs or only this one are updated.
		/// </summary>
		public void MHWstateSet4AllTabs()
		{
			eDeviceInfo eDeInf = _oPHScom.HandMounted;
			MHWstateSet4AllTabs(eDeInf);
		}
		public void MHWstateSet4AllTabs(eDeviceInfo eDeInf)
		{
			MHWstateSet(eDeInf, true);
		}
		public void MHWstateSet()
		{
			eDeviceInfo eDeInf = _oPHScom.HandMounted;
			MHWstateSet(eDeInf, false);
		}
		/// <summary>
		/// The control is hidden only when a known hand side is mounted while the editor is
		/// Connected. Connected also enables it with one text, and any other state disables it with
		/// another. The tooltip is filled only while the control is visible, translated through tab
		/// 1's editor when present.
		/// </summary>
		public void MHWstateSet(eDeviceInfo eDeInf, bool bSetForAllTabs)
		{
			RalleRex.eConnectionState ecs = _IMyEditor.Editor.SynchronizationState;
			bool bEn = true;
			if (eDeInf == eDeviceInfo.HandSide_Right || eDeInf == eDeviceInfo.HandSide_Left)
			{
				if (ecs == RalleRex.eConnectionState.Connected) bEn = false;
			}
			RalleRex.eAppState eBS = RalleRex.eAppState.Disabled;
			int nTextIndex = 368;
			if (_IMyEditor.Editor.SynchronizationState == RalleRex.eConnectionState.Connected)
			{
				nTextIndex = 367;
				eBS = RalleRex.eAppState.Enabled;
			}
			String strTT = "";
			if (bEn)
			{
				strTT = _IMyEditor.Editor.translate(nTextIndex);
				phsEdBASE oEdt = _IMyEditor.Editor.EditorByTabCodeGet(1);//customizing
				if (oEdt != null)
				{
					strTT = oEdt.translate(nTextIndex);
				}
			}
			if (bSetForAllTabs)
			{
				_IMyEditor.Editors.Reset();
				foreach (phsEdBASE oEdt in _IMyEditor.Editors)
				{
					if (oEdt.AdjustableControls.MHWctrl != null)
					{
						oEdt.AdjustableControls.MHWctrl.Visible = bEn;
						oEdt.AdjustableControls.MHWctrl.AppState = eBS;
						oEdt.AdjustableControls.MHWctrl.ToolTipText = strTT;
					}
				}
			}
			else
			{
				if (MHWctrl != null)
				{
					MHWctrl.Visible = bEn;
					MHWctrl.AppState = eBS;
					MHWctrl.ToolTipText = strTT;
				}
			}
		}//MHWstateSet
		/// <summary>
		/// Refreshes the working range display on every tab from the shared stored values.
		/// </summary>
		public void WRCtrlValuesDisplayAtAllEditors()
		{
			_IMyEditor.Editors.Reset();
			foreach (phsEdBASE oEdt in _IMyEditor.Editors)
			{
				oEdt.AdjustableControls.WRCtrlValuesDisplay();
			}
		}
		/// <summary>
		/// Writes the side into every tab; the HandSide setter changes a button only when the side
		/// differs.
		/// </summary>
		public void OnValRec_HandSidePseudo(eDeviceInfo eDeInf)
		{
			if (_IMyEditor != null && _IMyEditor.Editors != null)
			{
				_IMyEditor.Editors.Reset();
				foreach (phsEdBASE oEde in _IMyEditor.Editors)
				{
					oEde.AdjustableControls.HandSide = eDeInf;
				}
			}
		}
		/// <summary>
		/// Pushes the stored RSV ON and HI values of each direction into the range of its control.
		/// </summary>
		public void WRCtrlValuesDisplay()
		{
			if (WRCtrlOpenLEFT != null)
			{
				WRCtrlOpenLEFT.WRThresholds_RangeSet((int)_unWRCvalueOnOpenRSV, (int)_unWRCvalueHiOpenRSV);
			}
			if (WRCtrlCloseRIGHT != null)
			{
				WRCtrlCloseRIGHT.WRThresholds_RangeSet((int)_unWRCvalueOnCloseRSV, (int)_unWRCvalueHiCloseRSV);
			}
		}//WRCtrlValuesDisplay
		/// <summary>
		/// Converts the received ADC value to RSV before the transformer is set to 1 volt, since
		/// setting Voltage overwrites its state. ON is set directly; any other kind sets LO to the
		/// 1-volt RSV and HI to the converted value in the editor. Then, on every tab, CH1 values
		/// go to the left control and MyoBoy and CH2 values to the right control, with only the ON
		/// and HI kinds applied there and one log entry per call.
		/// </summary>
		private void AssignThresholdONHI(eChannel eChannel, RalleRex.eKindOfThreshold eThreshold, int nADCvalue)
		{
			_oTransformer.ADC = nADCvalue;
			int nObtainedRSV = _oTransformer.RSV;

			_oTransformer.Voltage = 1d;
			int nVal1V = _oTransformer.RSV;
			if (eThreshold == RalleRex.eKindOfThreshold.On)
			{
				_IMyEditor.Editor.OnLoHi_AnyThresholdSet(eChannel, RalleRex.eKindOfThreshold.On, nObtainedRSV);
			}
			else
			{
				_IMyEditor.Editor.OnLoHi_AnyThresholdSet(eChannel, RalleRex.eKindOfThreshold.Lo, nVal1V);
				_IMyEditor.Editor.OnLoHi_AnyThresholdSet(eChannel, RalleRex.eKindOfThreshold.Hi, nObtainedRSV);
			}
			bool bLogToExpHold = false;
			_IMyEditor.Editors.Reset();
			WRCtrl oWRCLEFT, oWRCRIGHT;
			MyoBoy oMyoBoyCtrl;
			foreach (phsEdBASE oEdt in _IMyEditor.Editors)
			{
				oWRCLEFT = oEdt.AdjustableControls.WRCtrlOpenLEFT;
				oWRCRIGHT = oEdt.AdjustableControls.WRCtrlCloseRIGHT;
				oMyoBoyCtrl = oEdt.AdjustableControls.MyoBoyCtrl;

				if (eThreshold == RalleRex.eKindOfThreshold.On)
				{
					if (!bLogToExpHold && LogCmdEnabled)
					{
						LogCmd("    assigning RSV (representable signal value, 0-to-255) for ON=" + nObtainedRSV.ToString());
						bLogToExpHold = true;
					}
					if (eChannel == eChannel.CH1)
					{
						if (oWRCLEFT != null) oWRCLEFT.ThresholdON = nObtainedRSV;
						if (oMyoBoyCtrl != null)
						{
							oMyoBoyCtrl.ThresholdON = nObtainedRSV;
						}
					}
					else if (eChannel == eChannel.CH2)
					{
						if (oWRCRIGHT != null) oWRCRIGHT.ThresholdON = nObtainedRSV;
					}
				}
				else if (eThreshold == RalleRex.eKindOfThreshold.Hi)
				{
					if (!bLogToExpHold && LogCmdEnabled)
					{
						LogCmd("    assigning RSV (representable signal value, 0-to-255) for HI=" + nObtainedRSV.ToString() + " and (hard coded) for LO=" + nVal1V.ToString());
						bLogToExpHold = true;
					}
					if (eChannel == eChannel.CH1)
					{
						if (oWRCLEFT != null)
						{
							oWRCLEFT.ThresholdHI = nObtainedRSV;
							oWRCLEFT.ThresholdLO = nVal1V;
						}//WRC

						if (oMyoBoyCtrl != null)
						{
							oMyoBoyCtrl.ThresholdHI = nObtainedRSV;
							oMyoBoyCtrl.ThresholdLO = nVal1V;
						}
					}
					else if (eChannel == eChannel.CH2)
					{
						if (oWRCRIGHT != null)
						{
							oWRCRIGHT.ThresholdHI = nObtainedRSV;
							oWRCRIGHT.ThresholdLO = nVal1V;
						}//WRC
					}
				}
			}
		}

		/// <summary>
		/// Known codes 0 to 2 get fixed texts; any other code is returned inside a message with its
		/// number.
		/// </summary>
		public string ErrorMsg(uint nErrorCode)
		{
			switch (nErrorCode)
			{
				case 0: return "succeeded";
				case 1: return "use error";
				case 2: return "device error";
				default: return "unkonw error code " + nErrorCode.ToString();
			}
		}//ErrorMsg

		/// <summary>
		/// Ignored, without storing the flag, when the grip force slider or frame 3 is missing.
		/// Switching on resets the toggle, draws the first red phase at once and starts a 500 ms
		/// timer. Switching off stops the timer and redraws the caption in the normal colour.
		/// </summary>
		public bool Attention4GripForce
		{
			get { return _bAttention4GripForce; }
			set
			{
				if (GripForce != null && CtrlFrame3 != null)
				{
					if (_bAttention4GripForce != value)
					{
						_bAttention4GripForce = value;
						_bAttentionTogglingState = false;
						if (value)
						{
							_oAtTimer_Tick(null, null);
							_oAtTimer.Interval = 500;
							_oAtTimer.Start();
						}
						else
						{
							_oAtTimer.Stop();
							GripForceValueDrawEx();
						}
					}
				}
			}
		}//Attention4GripForce

		/// <summary>
		/// Each tick draws and then flips the toggle, so the caption alternates between red and
		/// normal every 500 ms. A tick that finds attention off stops the timer.
		/// </summary>
		void _oAtTimer_Tick(object sender, EventArgs e)
		{
			if (_bAttention4GripForce)
			{
				GripForceValueDrawEx();
				_bAttentionTogglingState = !_bAttentionTogglingState;
			}
			else
			{
				_oAtTimer.Stop();
			}
		}//_oAtTimer_Tick

		/// <summary>
		/// Draws on a Graphics of frame 3 created here, not inside a paint event: the caption on
		/// the left and the slider value with " %" on the right. Only the caption changes colour
		/// during attention; on tab 4 the working range caption is also drawn at a fixed Y of 70.
		/// </summary>
		public void GripForceValueDrawEx()
		{
			if (GripForce != null && CtrlFrame3 != null)
			{
				// draw the grip force value - starts -
				Rectangle rValue = new Rectangle(CtrlFrame3.MarginLeft + 8, CtrlFrame3.MarginTop, CtrlFrame3.ClientRectangle.Width - CtrlFrame3.MarginLeft - CtrlFrame3.MarginRight - 16, CTRL_CAPTION_HEIGHT);

				Graphics g = CtrlFrame3.CreateGraphics();
				if (g != null)
				{
					g.FillRectangle(new SolidBrush(FAPICommon.CLR_CTRLBKGR), rValue);
					StringFormat sf = new StringFormat();
					sf.LineAlignment = StringAlignment.Center;

					Font fnt = DRARIVEL.OBStdFont12;
					Color clrD = CLR_CTRLTEXT;
					if (_bAttention4GripForce && !_bAttentionTogglingState)
					{
						clrD = Color.FromArgb(0xFF, 0x4A, 0x23);//red-ish color 
						fnt = DRARIVEL.OBStdFont12b;
					}

					g.FillRectangle(new SolidBrush(FAPICommon.CLR_CTRLBKGR), rValue);
					sf.Alignment = StringAlignment.Near;
					g.DrawString(_strCaptionGripForce, fnt, new SolidBrush(clrD), rValue, sf);

					sf.Alignment = StringAlignment.Far;
					string strValue = GripForce.Value.ToString() + " %";
					g.DrawString(strValue, fnt, new SolidBrush(CLR_CTRLTEXT), rValue, sf);

					if (_nTabCode == 4)
					{
						Rectangle rValue2 = new Rectangle(rValue.X, 70, rValue.Width, rValue.Height);
						sf.Alignment = StringAlignment.Near;
						g.DrawString(_strCaptionWRC, fnt, new SolidBrush(CLR_CTRLTEXT), rValue2, sf);
					}
				}
				g.Dispose();

				// draw the grip force value - end -
			}
		}//GripForceValueDrawEx

		/// <summary>
		/// Keeps printable ASCII 32 to 126 plus CR and LF and turns every other byte into a dot.
		/// Example: {72, 0, 10} gives "H." followed by a line feed.
		/// </summary>
		public string ByArr2String(byte[] bya)
		{
			String strBuf = "";
			for (int i = 0; i < bya.Length; i++)
			{
				if ((bya[i] >= 32 && bya[i] <= 126) || ((bya[i] == 13 || bya[i] == 10)))
				{
					strBuf += (char)bya[i];
				}
				else
				{
					strBuf += ".";
				}
			}
			return strBuf;

		}//ByArr2String
		/// <summary>
		/// Updates the working range bars only when asked, then draws both channel signals on
		/// MyoBoy and consumes the one-shot force-display flag.
		/// </summary>
		public void SignalFromDumpData(byte bySignalCH1RSV, byte bySignalCH2RSV, short nSpeed, bool bDisplayMyoBoySpeed,
			bool bDisplayMyoBoyVU, bool bDisplayWRC, byte byWRCinfo, byte byWRCanyValue)
		{
			//WRC controls
			if (bDisplayWRC)
			{
				WRCsignalsDisplay(byWRCinfo, byWRCanyValue);
			}
			//MyoBoy control
			if (_oMyoBoyCtrl != null)
			{
				_oMyoBoyCtrl.DrawEle(bDisplayMyoBoyVU, bySignalCH1RSV, bySignalCH2RSV, bDisplayMyoBoySpeed, nSpeed, _bForceSignalDisplay);
				if (_bForceSignalDisplay) _bForceSignalDisplay = false;
			}
		}//SignalFromDumpData

		public void BatteryFromDumpData(int nBattState)
		{
		}//BatteryFromDumpData

		/// <summary>
		/// Clamps the level to 100, so 130 shows as 100, and updates the battery control and
		/// tooltip on every tab; the error code is not checked.
		/// </summary>
		public void OnValRec_BatteryState(Int32 nErrorCode, Byte byBattState)
		{
			foreach (phsEdBASE oEdt in _IMyEditor.Editors)
			{
				if (oEdt != null && oEdt.AdjustableControls.BatteryStateCtrl != null)
				{
					byte by = (byBattState <= 100) ? byBattState : (byte)100;
					oEdt.AdjustableControls.BatteryStateCtrl.Value = by;
					oEdt.AdjustableControls.SetToolTip4BatteryState(by);
				}
			}
		}//OnValRec_BatteryState
		/// <summary>
		/// Decodes the section into the shared phsEdBASE._oTMEM, whose user and company names
		/// appear in the connection tooltip.
		/// </summary>
		public void OnValRec_TMEMread(Int32 nErrorCode, Byte bySectionNo, Byte[] byaTMEMsectionContent)
		{
			phsEdBASE._oTMEM.SectionDecode(bySectionNo, byaTMEMsectionContent);
		}//OnValRec_TMEMread

		public void OnValRec_MatrixStateTransition(Int32 nErrorCode, Byte[] byaSTM)
		{
		}//OnValRec_MatrixStateTransition
		/// <summary>
		/// The received bytes are stored whatever the error code. Only on success is the direction
		/// read back and applied to every tab's ELEopt control, including this one.
		/// </summary>
		public void OnValRec_MatrixOutput(Int32 nErrorCode, Byte[] byaOM)
		{
			_byaMatrixOutput = MELTAZA.Galmevia.FAPIComLayer.FAPI.CopyByteArray(byaOM);
			if (nErrorCode == 0)
			{
				RalleRex.eMotionDirection eMdir = MatrixOutputGet();				//update ui for hand side close / open
				_IMyEditor.Editors.Reset();
				foreach (phsEdBASE oEdt in _IMyEditor.Editors)
				{
					if (oEdt.AdjustableControls.ELEOptCtrl != null)
					{
						oEdt.AdjustableControls.ELEoptMotion_CH1isFor = eMdir;
					}
				}
			}
		}//OnValRec_MatrixOutput
		/// <summary>
		/// Getter: CpMIN while the motion button is on, otherwise CpMAX, including when no control
		/// exists. Setter: acts only with a control and a changed value, updating the button before
		/// reinitializing the working range controls.
		/// </summary>
		public eMotionDirection ELEoptMotion_CH1isFor
		{
			get
			{
				if (_oELEopt != null && _oELEopt.ButtonState_HandMotionSel) return eMotionDirection.motdirCpMIN;//open
				else return eMotionDirection.motdirCpMAX;
			}
			set
			{
				if (_oELEopt != null)
				{
					eMotionDirection eMdir = ELEoptMotion_CH1isFor;
					if (value != eMdir)
					{
						_oELEopt.ButtonState_HandMotionSel = (value == eMotionDirection.motdirCpMIN ? true : false);
						WRCsInitialize(value);
					}
				}
			}
		}

		/// <summary>
		/// Reinitializes using the direction the ELEopt control currently shows.
		/// </summary>
		public void WRCsInitialize()
		{
			WRCsInitialize(ELEoptMotion_CH1isFor);
		}

		/// <summary>
		/// switches the device directions and for corresponding working range controls
		/// </summary>
		/// <param name="eMdir"></param>
		public void WRCsInitialize(eMotionDirection eMdir)
		{
			if (WRCtrlCloseRIGHT == null || WRCtrlOpenLEFT == null)
				return;
		}

		/// <summary>
		/// The high nibble of byWRCinfo chooses the bar colour (0 gives blue, any other red), and
		/// the low nibble chooses the control (0 the open control, any other the close control),
		/// whose partner is reset to 0. Example: 0x10 shows a red bar on the open control.
		/// </summary>
		private void WRCsignalsDisplay(byte byWRCinfo, byte byWRCanyValue)
		{
			if (WRCtrlOpenLEFT != null && WRCtrlCloseRIGHT != null)
			{
				byte byHighNibble = (byte)(byWRCinfo >> 4);
				byte byLowNibble = (byte)(byWRCinfo & 0x0F);

				if (_byWRCinfo != byWRCinfo)
				{
					_byWRCinfo = byWRCinfo;
				}
				if (_byWRCanyValue != byWRCanyValue)
				{
					_byWRCanyValue = byWRCanyValue;
				}

				System.Drawing.Color crtlClr = (byHighNibble == 0) ? Color.FromArgb(0x00, 0x00, 0xFF) : Color.FromArgb(0xFF, 0x00, 0x00);
				if (byLowNibble == 0)
				{
					if (_oWRCtrlOpenLEFT.ClrVUinnerFgrd != crtlClr) _oWRCtrlOpenLEFT.ClrVUinnerFgrd = crtlClr;

					_oWRCtrlOpenLEFT.Value = (int)byWRCanyValue;
					if (_oWRCtrlCloseRIGHT.Value != 0) _oWRCtrlCloseRIGHT.Value = 0;
				}
				else
				{
					if (_oWRCtrlCloseRIGHT.ClrVUinnerFgrd != crtlClr) _oWRCtrlCloseRIGHT.ClrVUinnerFgrd = crtlClr;

					_oWRCtrlCloseRIGHT.Value = (int)byWRCanyValue;
					if (_oWRCtrlOpenLEFT.Value != 0) _oWRCtrlOpenLEFT.Value = 0;
				}
			}
		}//WRCsignalsDisplay

		/// <summary>
		/// Thresholds are applied only when the device reports success.
		/// </summary>
		public void OnValRec_ThresholdONHI(int nErrorCode, RalleRex.eKindOfThreshold eKot, eChannel eChannel, ushort unValue)
		{
			if (nErrorCode == 0)
			{
				AssignThresholdONHI(eChannel, eKot, unValue);
			}
		}//OnValRec_ThresholdONHI
		/// <summary>
		/// Stores the raw value without checking the error code, then shows it as percent on every
		/// tab's boost control. Example: 512 shows 50.
		/// </summary>
		public void OnValRec_Boost(int nErrorCode, eChannel eChannel, ushort unBoost1for1024)
		{
			switch (eChannel)
			{
				case eChannel.CH1: _unBoostCh1_1for1024 = unBoost1for1024; break;
				case eChannel.CH2: _unBoostCh2_1for1024 = unBoost1for1024; break;
			}
		
			uint unValuePercentage = ConvertPercentageFrom1For1024(unBoost1for1024);
			
			_IMyEditor.Editors.Reset();
			foreach (phsEdBASE oEdt in _IMyEditor.Editors)
			{
				if (oEdt.AdjustableControls.BoostCtrl1 != null)
				{
					oEdt.AdjustableControls.BoostCtrl1.ValueSet((eChannel == eChannel.CH1 ? OBBoostCtrl.eSliderSide.CH1 : OBBoostCtrl.eSliderSide.CH2),
					(int)unValuePercentage);
				}
			}
		}//OnValRec_Boost
		public void OnValRec_MaxSpeed(int nErrorCode, eDeviceCode eDevc, ushort unValue)
		{
		}//OnValRec_MaxSpeed

		/// <summary>
		/// Stores the raw value, then sets every tab's slider to the percent. Example: 768 shows
		/// 75.
		/// </summary>
		public void OnValRec_MaxGripForce(int nErrorCode, eDeviceCode eDevc, ushort unValue1for1024)
		{
			_unMaxGripForce1for1024 = unValue1for1024;
			uint unValuePercentage = ConvertPercentageFrom1For1024(unValue1for1024);
			_IMyEditor.Editors.Reset();
			foreach (phsEdBASE oEdt in _IMyEditor.Editors)
			{
				if (oEdt.AdjustableControls.GripForce != null)
				{
					oEdt.AdjustableControls.GripForce.Value = (int)unValuePercentage;
				}
			}
		}//OnValRec_MaxGripForce

		/// <summary>
		/// called at: 1.overall reception, 2.switching left / right hands
		/// </summary>
		public void OnValRec_ChannelSwitch(int nErrorCode, eDeviceCode eDevc, eMotionDirection eMdir, ushort unValueADC)
		{
			// Only hand data is applied; every tab's motion button takes the received direction.
			if (eDevc == eDeviceCode.devcHand)
			{
				_IMyEditor.Editors.Reset();
				foreach (phsEdBASE oEdt in _IMyEditor.Editors)
				{
				oEdt.AdjustableControls.HandMotionDir = eMdir;
				}
			}
		}//OnValRec_ChannelSwitch

		/// <summary>
		/// called at reception
		/// called from the dialog box, e.g. context (feedback) after click on the 'button associated'
		/// called at the Start of the dataflow
		/// </summary>
		public void OnValRec_DeviceEnabled(int nErrorCode, eDeviceCode eDevc, bool bEnabled)
		{
			// On success, the shared active flag and every tab's checkbox take the device's state.
			if (nErrorCode == 0)
			{
				_bActiveMode = bEnabled;
				_IMyEditor.Editors.Reset();
				foreach (phsEdBASE oEdt in _IMyEditor.Editors)
				{
					if (oEdt.AdjustableControls.ActiveMode != null)
						oEdt.AdjustableControls.ActiveMode.Checked = bEnabled;
				}
			}
		}//OnValRec_DeviceEnabled

		/// <summary>
		/// Formats as device/direction/kind for the WRC log lines.
		/// </summary>
		public string DebugKindOfWRC(eDeviceCode eDevc, RalleRex.eKindOfThreshold eKot, eMotionDirection eMdir)
		{
			return eDevc.ToString() + "/" + eMdir.ToString() + "/" + eKot.ToString();
		}
		/// <summary>
		/// Applies only successful hand data. Kinds other than Hi are forced to 0 when the editor
		/// has ON operation disabled, and the value is saved in both scales. Example: 512 is stored
		/// with RSV 128.
		/// </summary>
		public void OnValRec_OperationLevel(int nErrorCode, eDeviceCode eDevc, RalleRex.eKindOfThreshold eKot, eMotionDirection eMdir, ushort unValue1for1024)
		{
			if (nErrorCode == 0 && eDevc == eDeviceCode.devcHand)
			{
				if (eKot != RalleRex.eKindOfThreshold.Hi)
				{
					if (!_IMyEditor.Editor.OperationONenable)
					{
						if(_bLogWRCdetails && unValue1for1024 > 0)
							_ILog.Log("WRC: to keep WRC values consistent WRC " + DebugKindOfWRC(eDevc, eKot, eMdir) + " has been set to zero!");
						unValue1for1024 = 0;
					}
				}
				WRCvalueSave(eDevc, eKot, eMdir, (ushort)ConvertRSVfrom1For1024(unValue1for1024), unValue1for1024);
			}
		}//OnValRec_OperationLevel
		public void OnValRec_OpenHiLevel(int nErrorCode, eDeviceCode eDevc, ushort unValue)
		{
		}//OnValRec_OpenHiLevel

		public void OnValRec_MyoTimerLongCoCo(int nErrorCode, eDeviceCode eDevc, ushort unValue)
		{
		}//OnValRec_MyoTimerLongCoCo

		public void OnValRec_AutoTimer(int nErrorCode, eDeviceCode eDevc, ushort unValue)
		{
		}//OnValRec_AutoTimer

		/// <summary>
		/// Stores the raw ADC value for the channel without checking the error code. It converts it
		/// to RSV with the shared transformer and moves that channel's ON tracker on tab 4's
		/// MyoBoy.
		/// </summary>
		public void OnValRec_EventLevel(int nErrorCode, eChannel eChannel, ushort unValue)
		{
			switch (eChannel) { case eChannel.CH1: _unEventLevelCh1ADC = unValue; break; case eChannel.CH2: _unEventLevelCh2ADC = unValue; break; }

			_oTransformer.ADC = (int)unValue;
			int nTmp = _oTransformer.RSV;
			int nChNo = RalleRex.FAPICommon.ChannelGetNumber(eChannel);
			_IMyEditor.Editors.Reset();
			foreach (phsEdBASE oEdt in _IMyEditor.Editors)
			{
				if (oEdt.TabCode == 4 && oEdt.AdjustableControls.MyoBoyCtrl != null)
				{
					oEdt.AdjustableControls.MyoBoyCtrl.TrackerValueByChannelAndThresholdSet(nChNo, MyoBoy.eKindOfThreshold.On, nTmp);
				}
			}
		}//OnValRec_EventLevel

		/// <summary>
		/// On success with hand data, stores the number and sets it on every tab. The cast to byte
		/// wraps values above 255 (257 becomes 1), and the HandProgramNumber setter logs and
		/// ignores anything outside 1 to 4.
		/// </summary>
		public void OnValRec_DeviceProgramNo(int nErrorCode, eDeviceCode eDevc, ushort unValue)
		{
			if (nErrorCode == 0 && eDevc == eDeviceCode.devcHand)
			{
				_unDeviceProgramNo = unValue;

				_IMyEditor.Editors.Reset();
				foreach (phsEdBASE oEdt in _IMyEditor.Editors)
				{
					oEdt.AdjustableControls.HandProgramNumber = (byte)unValue;
				}
			}
		}//OnValRec_DeviceProgramNo

		/// <summary>
		/// Fills bya from the shared matrix only for the matrix output command; for any other
		/// command bya is left untouched.
		/// </summary>
		public bool SettingsEnquiry_ByteArray(eFAPICommands eCmd, ref byte[] bya)
		{
			switch (eCmd)
			{
				case eFAPICommands.oooMatrixOutput: bya = MELTAZA.Galmevia.FAPIComLayer.FAPI.CopyByteArray(_byaMatrixOutput); break;
			}
			return false;
		}//SettingsEnquiry_ByteArray

		/// <summary>
		/// via class instance FAPI
		/// </summary>
		public bool SettingsEnquiry_UInt16(eFAPICommands eCmd, ref ushort unValue)
		{
			// Answers only the device program number; for any other command unValue is left
			// unchanged and false is returned.
			bool b = true;
			switch (eCmd)
			{
				case eFAPICommands.devcDeviceProgramNo: unValue = _unDeviceProgramNo; break;
				default: b = false; break;
			}
			return b;
		}//SettingsEnquiry_UInt16

		/// <summary>
		/// overloaded - channels enqueries
		/// </summary>
		public bool SettingsEnquiry_UInt16_ch(eFAPICommands eCmd, eChannel eChannel, ref ushort unValue)
		{
			// Boost and event level come from the shared statics, and the two minimum operation
			// level commands get fixed per-channel constants. A channel other than CH1 or CH2
			// leaves unValue unchanged but still returns true.
			switch (eCmd)
			{
				case eFAPICommands.devcChannelBoosting:
					if (eChannel == eChannel.CH1) unValue = _unBoostCh1_1for1024;
					else if (eChannel == eChannel.CH2) unValue = _unBoostCh2_1for1024;
					break;

				case eFAPICommands.devcChannelHandOpenMinimumOperationLevel:
					if (eChannel == eChannel.CH1) unValue = 320;
					else if (eChannel == eChannel.CH2) unValue = 577;
					break;

				case eFAPICommands.devcChannelHandClosedMinimumOperationLevel:
					if (eChannel == eChannel.CH1) unValue = 770;
					else if (eChannel == eChannel.CH2) unValue = 940;
					break;

				case eFAPICommands.devcEventLevel:
					if (eChannel == eChannel.CH1) unValue = _unEventLevelCh1ADC;//really from ui because not stored in flash
					else if (eChannel == eChannel.CH2) unValue = _unEventLevelCh2ADC;
					break;

				default:
					_ILog.Log("WARNING: SettingsEnquiry_UInt16(Channel) passed invalid command code.  this will stop any running command stack!");
					return false;
			}
			return true;
		}//SettingsEnquiry_UInt16_ch

		/// <summary>
		/// Answers only the maximum grip force, from the value last set through the slider or
		/// received.
		/// </summary>
		public bool SettingsEnquiry_UInt16_devc(eFAPICommands eCmd, eDeviceCode eDevc, ref ushort unValue)
		{
			bool b = true;
			switch (eCmd)
			{
				case eFAPICommands.devcMaxGripForce: unValue = _unMaxGripForce1for1024; break; //takes the value from ui and stores in device flash   
				default: b = false; break;
			}
			return b;
		}//SettingsEnquiry_UInt16_devc

		/// <summary>
		/// No combined channel-and-device setting is answered.
		/// </summary>
		public bool SettingsEnquiry_UInt16_ch_devc(eFAPICommands eCmd, eDeviceCode eDevc, eChannel eCh, ref ushort unValue)
		{
			return false;
		}//SettingsEnquiry_UInt16_ch_devc

		/// <summary>
		/// The static and dynamic variants of the ON and HI commands read the same stored value
		/// through WRCvalueLoad.
		/// </summary>
		public bool SettingsEnquiry_WRC(eFAPICommands eCmd, eDeviceCode eDevc, RalleRex.eKindOfThreshold eKot, eMotionDirection eMdir, ref ushort unValue1for1024)
		{
			bool b = true;
			switch (eCmd)
			{
				case eFAPICommands.devcStaticOperationONlevel:
				case eFAPICommands.devcDynamicOperationONlevel:
				case eFAPICommands.devcStaticOperationHIlevel:
				case eFAPICommands.devcDynamicOperationHIlevel: WRCvalueLoad(eDevc, eKot, eMdir, ref unValue1for1024); break;
				default: b = false; break;
			}
			return b;
		}//SettingsEnquiry_WRC

		#region custom controls
		/// <summary>
		/// Returns the first editor with tab code 4, or null when no tab has that code.
		/// </summary>
		public phsEdBASE CustomizingTab()
		{
			_IMyEditor.Editors.Reset();
			foreach (phsEdBASE oEdt in _IMyEditor.Editors)
			{
				if (oEdt != null && oEdt.m_nTabCode == 4)
				{
					return oEdt;
				}
			}
			return null;
		}//CustomizingTab
		/// <summary>
		/// Returns 0 unless some tab 4 has a MyoBoy control. The tracker is chosen from
		/// _oMyoBoyCtrl: tracker 2 when the editor lacks extended capabilities or for CH2, tracker
		/// 1 only for CH1 with extended capabilities. Its RSV is then converted to ADC through the
		/// shared transformer.
		/// </summary>
		private ushort EventLevelGetFromUI(eChannel eCh, MyoBoy.eKindOfThreshold eKot)
		{
			//take the right tracker based on device version
			_IMyEditor.Editors.Reset();
			MyoBoy oMyoBoyCtrl = null;
			foreach (phsEdBASE oEdt in _IMyEditor.Editors)
			{
				if (oEdt.AdjustableControls.MyoBoyCtrl != null && oEdt.m_nTabCode == 4)
				{
					oMyoBoyCtrl = oEdt.AdjustableControls.MyoBoyCtrl;
					break;
				}
			}

			int nM1 = 0;
			if (oMyoBoyCtrl != null)
			{
				int nValue4UI = 0; //ADC coeficient
				if (!_IMyEditor.Editor.ExtendedCapabilities || eCh == eChannel.CH2) nValue4UI = _oMyoBoyCtrl.TrackerValueByChannelAndThresholdGet(2, MyoBoy.eKindOfThreshold.On);
				else nValue4UI = _oMyoBoyCtrl.TrackerValueByChannelAndThresholdGet(1, MyoBoy.eKindOfThreshold.On);

				_oTransformer.RSV = nValue4UI;
				nM1 = _oTransformer.ADC;

				if (LogSettings()) LogSettings("Set MyoByoDualChannel for" + eCh.ToString() + "=" + nValue4UI.ToString() + "rsv=" + nM1.ToString() + "adc");
			}
			return (ushort)nM1;
		}//EventLevelGetFromUI
		#endregion
		#region PrintPreview

		/// <summary>
		/// Returns false without an EMG graph, otherwise the result of the print dialog.
		/// </summary>
		internal bool PrintPreview()
		{
			if (EMGCtrl != null) return PrintPreview(EMGCtrl);
			return false;
		}

		/// <summary>
		/// Hooks translation and printing, presets the hand side when the editor knows it, and
		/// opens the dialog centred on its parent with the graph.
		/// </summary>
		private bool PrintPreview(MyoGraph EMGCtrl)
		{
			MELTAZA.Galmevia.ARCHIVE.PRINT.EMGDialog dlg = new MELTAZA.Galmevia.ARCHIVE.PRINT.EMGDialog();
			dlg.Translate += new Translate(dlg_Translate);
			dlg.Printing += new MELTAZA.Galmevia.ARCHIVE.PRINT.Printing(dlg_Printing);
			eSide eS = eSide.Left;
			if (_IMyEditor.Editor.HandSideGet(ref eS))
			{
				dlg.SetHandSide(eS == eSide.Left ? MELTAZA.Galmevia.ARCHIVE.HandSide.Left : MELTAZA.Galmevia.ARCHIVE.HandSide.Right);
			}
			dlg.StartPosition = FormStartPosition.CenterParent;
			return dlg.Open(EMGCtrl);
		}

		/// <summary>
		/// Passes the dialog and its data to the editor, which does the printing.
		/// </summary>
		void dlg_Printing(MELTAZA.Galmevia.ARCHIVE.PRINT.EMGDialog sender, byte[] data)
		{
			//this is called by user requesting data to be printed
			_IMyEditor.Editor.Printing(sender, data);
		}

		/// <summary>
		/// Same key-to-index mapping scheme as SaveOrLoad_Translate, with "?" plus the key for an
		/// unmapped key.
		/// </summary>
		string dlg_Translate(object sender, object key)
		{
			int nCap = -1;
			string str = (string)key;
			switch (str)
			{
				case "TimeView": nCap = 348; break;// "Clip length:"
				case "SignalPreview": nCap = 319; break;
				case "MyoNote": nCap = 354; break;
				case "Color": nCap = 329; break;//Color
				case "Black": nCap = 352; break;//Black
				case "PrintPreview": nCap = 353; break;//"Print Preview"
				case "EleSettings": nCap = 349; break;
				case "Cancel": nCap = 303; break;	//"Abbrechen"
				case "Print": nCap = 331; break; // "Drucken",
				case "SideGrp": nCap = 350; break;// "Master / Slave"
				case "optLeft": nCap = 320; break;// "Linke Hand"
				case "optRight": nCap = 321; break;// "Rechte Hand"
				case "PrinterType": nCap = 351; break;// "Printer Type"
			}
			if (nCap > 0) return _IMyEditor.Editor.translate(nCap);
			return "?" + key.ToString();
		}
		#endregion
		#endregion
	}//AdjustableControls
}
