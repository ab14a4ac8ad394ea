/*
 * Connects the editor's controls to the device command layer and to the active program. Each
 * property setter stores a control and, when it is non-null, attaches the handlers for it. Each
 * handler converts the control's value, writes it into ACTIVE_PROG and sends the matching command
 * through _oAPScom. Several handlers then set SteuerCustomValuesChangedthisLocal; its setter
 * rebuilds the program title and, when connected, may stamp user, company, program and time into
 * TMEM. The file also builds the five standard programs and rescales their thresholds with the ADC
 * factor and offset taken from ACTIVE_PROG.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Soap;

namespace MELTAZA.ELNOREN.BaseEditor
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using MELTAZA.Galmevia;
	using MELTAZA.Galmevia.OBUIWizard;
	using MELTAZA.Galmevia.OBMotionView;
	using MELTAZA.Galmevia.OBArchiveData;
	using MELTAZA.Galmevia.OBUISliders;
	using MELTAZA.Galmevia.OBUIWRCtrl;
	using MELTAZA.Galmevia.OBUIMyoBoy4GARMENIX;
	using MELTAZA.Galmevia.OBComParser;
	using MELTAZA.Galmevia.MelriRex;
	using MELTAZA.Galmevia.FAPIComLayer;
	using MELTAZA.Galmevia.RalleRex;
	using MELTAZA.Galmevia.IEditor;
	using SwitchMatrix;

	/// <summary>
	/// UC04-1 Programm editieren (TAB-PAGE MAIN),
	/// UC05 Programm testen, Datenaufzeichnung.
	/// </summary>
	public partial class GARMENIXEdBASE : BaseTab, ICustomComLayer, ICommonCustomComLayer, IFapiValueExchange
	{
		#region Switch Matrix stuff

		/// <summary>
		/// Holds the switch matrix control whose buttons and time selectors drive device triggers
		/// and switching timers.
		/// </summary>
		public SwitchMatrixCtrl SwitchMatrix
		{
			get 
			{
				return _oSwitchMatrix;
			}

			set	
			{
				// The field is replaced before the null check, so assigning null clears the
				// reference without attaching anything.
				_oSwitchMatrix = value;

				if(_oSwitchMatrix != null)
				{
					// Handlers are attached on every non-null assignment and are not detached
					// here, so assigning the same control again attaches each handler a second
					// time.
					_oSwitchMatrix.buttonA_ColEvent += new SwitchMatrixCtrl.buttonA_ColDelegate(this._oSwitchMatrix_buttonA_ColEvent);
					_oSwitchMatrix.buttonB_ColEvent += new SwitchMatrixCtrl.buttonB_ColDelegate(this._oSwitchMatrix_buttonB_ColEvent);
					_oSwitchMatrix.tableBtn4CHEvent += new SwitchMatrixCtrl.tblBtn4CHDelegate(this._oSwitchMatrix_tableBtn4CHEvent);
					_oSwitchMatrix.tableBtnCocoEvent += new SwitchMatrixCtrl.tblBtnCocoDelegate(this._oSwitchMatrix_tableBtnCocoEvent);
					_oSwitchMatrix.tableBtnLongCocoEvent += new SwitchMatrixCtrl.tblBtnLongCocoDelegate(this._oSwitchMatrix_tableBtnLongCocoEvent);
					_oSwitchMatrix.tableBtnLongOpenEvent += new SwitchMatrixCtrl.tblBtnLongOpenDelegate(this._oSwitchMatrix_tableBtnLongOpenEvent);
					_oSwitchMatrix.tableBtnPulseBlueEvent += new SwitchMatrixCtrl.tblBtnPulseBlueDelegate(this._oSwitchMatrix_tableBtnPulseBlueEvent);
					_oSwitchMatrix.tableBtnPulseRedEvent += new SwitchMatrixCtrl.tblBtnPulseRedDelegate(this._oSwitchMatrix_tableBtnPulseRedEvent);
					_oSwitchMatrix.tableBtnTimeOutEvent += new SwitchMatrixCtrl.tblBtnTimeOutDelegate(this._oSwitchMatrix_tableBtnTimeOutEvent);
					_oSwitchMatrix.MyoUmschaltZeit.SelectedItemChanged += new System.EventHandler(this.MyoUmschaltZeit_SelectedItemChanged);
					_oSwitchMatrix.MyoUmschaltZeit.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MyoUmschaltZeit_MouseClick);
					_oSwitchMatrix.MyoUmschaltZeit.Enter += new System.EventHandler(this.MyoUmschaltZeit_Enter);

					// Only the three timer selectors below report selection changes; their mouse
					// and focus events are not wired.
					_oSwitchMatrix.NeutralUmschaltZeit.SelectedItemChanged += new System.EventHandler(this.NeutralUmschaltZeit_SelectedItemChanged);
					_oSwitchMatrix.AufUmschaltZeit.SelectedItemChanged += new System.EventHandler(this.AufUmschaltZeit_SelectedItemChanged);
					_oSwitchMatrix.RueckUmschaltZeit.SelectedItemChanged += new System.EventHandler(this.RueckUmschaltZeit_SelectedItemChanged);
				}

			}       
		}

		private void MyoUmschaltZeit_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		private void MyoUmschaltZeit_Enter(object sender, System.EventArgs e)
		{
		}

        protected override void PrefillHistoricalValues()
        {
            base.PrefillHistoricalValues();
        }

		/// <summary>
		/// Turns the selected switchback time into a device value, stores it as RueckSchaltzeit and
		/// sends it to OBU1; a null selection changes nothing.
		/// </summary>
		private void RueckUmschaltZeit_SelectedItemChanged(object sender, System.EventArgs e)
		{
			short tmp;
			double dTemp;
			string strTemp;
			if(_oSwitchMatrix.RueckUmschaltZeit.SelectedItem != null)
			{
				strTemp	=	_oSwitchMatrix.RueckUmschaltZeit.SelectedItem.ToString();
			}
			else return;
			// "Off" maps to -1, which ACTIVE_PROG keeps as a short; in an unchecked context the
			// ushort cast below turns it into 65535 for the device.
			if(strTemp=="Off")
			{
				tmp = -1;
			}
			else
			{
				dTemp			= GARMENIXEdBASE.ToDouble(strTemp,true);
				tmp				= (short)(ConvertDoubleValueToFractional(dTemp));
			}
			// The program field is written before the command is sent, so it holds the new value
			// even if the send itself fails.
			ACTIVE_PROG.RueckSchaltzeit		=	tmp;
			_oAPScom.SwitchbackTimerSet(eDeviceCode.OBU1,(ushort)tmp);
			// suspendTimerTMEMUpdate lets code that fills the selectors programmatically skip the
			// change flag and the TMEM stamp that its setter may trigger.
			if(!suspendTimerTMEMUpdate)
				this.SteuerCustomValuesChangedthisLocal	=	true;
		}
	
		/// <summary>
		/// Same flow as the switchback handler, but it writes LangesAufUmschaltzeit and sends
		/// LongOpenTimerSet; "Off" again becomes -1.
		/// </summary>
		private void AufUmschaltZeit_SelectedItemChanged(object sender, System.EventArgs e)
		{
			short tmp;
			double dTemp;
			string strTemp;
			if(_oSwitchMatrix.AufUmschaltZeit.SelectedItem != null)
			{
				strTemp	=	_oSwitchMatrix.AufUmschaltZeit.SelectedItem.ToString();
			}
			else return;
			if(strTemp=="Off")
			{
				tmp = -1;
			}
			else
			{
				dTemp			= GARMENIXEdBASE.ToDouble(strTemp,true);
				tmp				= (short)(ConvertDoubleValueToFractional(dTemp));
			}

			ACTIVE_PROG.LangesAufUmschaltzeit	=	tmp;

			_oAPScom.LongOpenTimerSet(eDeviceCode.OBU1,(ushort)tmp);
			if(!suspendTimerTMEMUpdate)
				this.SteuerCustomValuesChangedthisLocal	=	true;
		}

		/// <summary>
		/// The source of the neutral position time depends on the current tab's mode. In
		/// customizing mode it comes from the switch matrix selector. In setup mode it comes from
		/// _oNeutalPosTimer. In any other case the handler returns without changing anything.
		/// </summary>
		private void NeutralUmschaltZeit_SelectedItemChanged(object sender, System.EventArgs e)
		{
			short tmp;
			double dTemp;
			string strTemp;
			// The direct cast needs CurTab to be a GARMENIXEdBASE; any other type throws
			// InvalidCastException.
			GARMENIXEdBASE curtab = (GARMENIXEdBASE)this.CurTab;

			if(_oSwitchMatrix.NeutralUmschaltZeit.SelectedItem != null && curtab.IsCustomizing)
			{
				strTemp	=	_oSwitchMatrix.NeutralUmschaltZeit.SelectedItem.ToString();
			}
			else if(_oNeutalPosTimer.SelectedItem != null && curtab.IsSetup)
			{
				strTemp	=	_oNeutalPosTimer.SelectedItem.ToString();
			}
			else return;

			if(strTemp=="Off")
			{
				tmp = -1;
			}
			else
			{
				dTemp			= GARMENIXEdBASE.ToDouble(strTemp,true);
				tmp				= (short)(ConvertDoubleValueToFractional(dTemp));
			}

			ACTIVE_PROG.NeutralPositionszeit	=	tmp;

			_oAPScom.NeutralPosTimerSet(eDeviceCode.OBU1,(ushort)tmp);
			if(!suspendTimerTMEMUpdate)
				this.SteuerCustomValuesChangedthisLocal	=	true;
		}
	
		private void MyoUmschaltZeit_SelectedItemChanged(object sender, System.EventArgs e)
		{
			string strTemp;
			if(_oSwitchMatrix.MyoUmschaltZeit.SelectedItem != null)
			{
				strTemp	=	_oSwitchMatrix.MyoUmschaltZeit.SelectedItem.ToString();
			}
			else return;
			short tmp;
			double dTemp			= GARMENIXEdBASE.ToDouble(strTemp,true);
			tmp						= (short)(ConvertDoubleValueToFractional(dTemp));
			ACTIVE_PROG.MyoUmschaltzeit	=	tmp;
			_oAPScom.MyoTimerLongCoCoSet((ushort)tmp);
			if(!suspendTimerTMEMUpdate)
				this.SteuerCustomValuesChangedthisLocal	=	true;

		}

		/*-------------------
		// ToDouble
		//
		// Diese Funktion konvertiert einen als string formatierten
		// Wert in einen Double-Wert. Ein Komma als Dezimaltrennzeichen
		// wird dabei durch einen Punkt ersetzt.
		//
		// Bei einem Fehler wird die Exception weitergereicht, oder,
		// wenn UseExceptions false ist, 0.0 zurueckgegeben.
		------------------------------------*/
		public static Double ToDouble(string In,bool UseExceptions)
		{
			// Replacing the comma first lets German-style "1,5" parse as 1.5 under the invariant
			// culture. Text with both separators, such as "1.000,5", becomes "1.000.5" and does
			// not parse.
			In		= In.Replace(",",".");
			// A null In throws at Replace above, outside this try, whatever UseExceptions is.
			try
			{
				// NumberStyles.Number allows leading and trailing white space, a sign, a decimal
				// point and thousands separators, but not exponents.
				return (Double.Parse(In,System.Globalization.NumberStyles.Number,System.Globalization.CultureInfo.InvariantCulture));
			}
			catch(Exception exc)
			{
				if(UseExceptions)
					throw (exc);
				else
				{
					return 0.0;
				}

			}
		}

		/// <summary>
		/// Each of the seven table button handlers sends one trigger input code, cast to byte, and
		/// ignores its event arguments.
		/// </summary>
		private void _oSwitchMatrix_tableBtnTimeOutEvent(object sender, SwitchMatrixCtrl.tableBtnTimeOutEventArgs e)
		{
			_oAPScom.TriggerInputEvent((byte) eTriggerInput.TimeOut);
		}

		private void _oSwitchMatrix_tableBtnPulseRedEvent(object sender, SwitchMatrixCtrl.tableBtnPulseRedEventArgs e)
		{
			_oAPScom.TriggerInputEvent((byte) eTriggerInput.PulseRed);
		}

		private void _oSwitchMatrix_tableBtnPulseBlueEvent(object sender, SwitchMatrixCtrl.tableBtnPulseBlueEventArgs e)
		{
			_oAPScom.TriggerInputEvent((byte) eTriggerInput.PulseBlue);
		}

		private void _oSwitchMatrix_tableBtnLongCocoEvent(object sender, SwitchMatrixCtrl.tableBtnLongCocoEventArgs e)
		{
			_oAPScom.TriggerInputEvent((byte) eTriggerInput.LongCoCo);
		}

		private void _oSwitchMatrix_tableBtnLongOpenEvent(object sender, SwitchMatrixCtrl.tableBtnLongOpenEventArgs e)
		{
			_oAPScom.TriggerInputEvent((byte) eTriggerInput.LongOpen);
		}

		private void _oSwitchMatrix_tableBtnCocoEvent(object sender, SwitchMatrixCtrl.tableBtnCocoEventArgs e)
		{
			_oAPScom.TriggerInputEvent((byte) eTriggerInput.CoCo);
		}

		private void _oSwitchMatrix_tableBtn4CHEvent(object sender, SwitchMatrixCtrl.tableBtn4CHEventArgs e)
		{
			_oAPScom.TriggerInputEvent((byte) eTriggerInput.FourChannelStart);
		}

		/// <summary>
		/// Button B asks the device to go to Activated. The request is sent only when the cached
		/// nStateSet differs and no state report has been received; the cache is updated right
		/// away, so repeated presses send nothing more.
		/// </summary>
		private void _oSwitchMatrix_buttonB_ColEvent(object sender, SwitchMatrixCtrl.buttonB_ColEventArgs e)
		{
			if(nStateSet!=(byte)eState.Activated && !nStateSetIsReceived)
			{
				_oAPScom.StateSet((byte)eState.Activated);
				nStateSet = (byte)eState.Activated;
			}
		}

		/// <summary>
		/// Mirror of button B for Deactivated. The handlers share nStateSet, so alternating A and B
		/// presses each send exactly one command while nStateSetIsReceived stays false.
		/// </summary>
		private void _oSwitchMatrix_buttonA_ColEvent(object sender, SwitchMatrixCtrl.buttonA_ColEventArgs e)
		{
			if(nStateSet!=(byte)eState.Deactivated && !nStateSetIsReceived)
			{
				_oAPScom.StateSet((byte)eState.Deactivated);	
				nStateSet = (byte)eState.Deactivated;
			}
		}
		#endregion
		#region EMG Icon

		public ImageList EMGIcon
		{
			get	{
				return this._oEMGIcon;
			}
			set	{
				this._oEMGIcon = value;
			}	
		}
		#endregion
		#region Button MatrixState

		/// <summary>
		/// Stores the matrix state button; its Click handler is attached when the button is
		/// assigned.
		/// </summary>
		public Button BuMatrixState
		{
			get {
				return _obuMatrixState;
			}
			
			set {
				this._obuMatrixState = value;
				if(this._obuMatrixState != null)
				{
					this._obuMatrixState.Click += new System.EventHandler(this._obuMatrixState_Click);
				}
			}
		}

		private void _obuMatrixState_Click(object sender, EventArgs e)
		{

		}

		#endregion
		#region BoostSlider (Booster Sliders)


		/// <summary>
		/// Stores the booster control and attaches its ValueChanged handler, which receives the
		/// slider side and an integer value.
		/// </summary>
		public OBBoostCtrl BoostSliders
		{
			get {
				return this._oBoostSliders;
			}

			set {
				this._oBoostSliders = value;
				if(this._oBoostSliders != null)
				{
					this._oBoostSliders.ValueChanged += new OBBoostCtrl.ValueChangedHandle(this._oBoostSliders_ValueChanged);
				}

			}
		}

		/// <summary>
		/// The slider value is treated as hundredths, so 50 becomes 0.5 before
		/// ConvertDoubleValueToFractional. The left side drives channel One and Boost_CH1; the
		/// right side drives channel Two and Boost_CH2.
		/// </summary>
		private void _oBoostSliders_ValueChanged(MELTAZA.Galmevia.OBUISliders.OBBoostCtrl.eSliderSide eSide, int nValue)
		{
			if(this._oBoostSliders != null)
			{

				nValue = ConvertDoubleValueToFractional(((double)nValue)/100.0);
				if(eSide == OBBoostCtrl.eSliderSide.Left)
				{
					// The same converted value is sent as ushort and stored as short, so device
					// and program stay in step for values that fit both types.
					_oAPScom.BoostSet(eChannel.One,(ushort)nValue);
					ACTIVE_PROG.Boost_CH1		=	(short)nValue;
				}
				else
				{
					_oAPScom.BoostSet(eChannel.Two,(ushort)nValue);
					ACTIVE_PROG.Boost_CH2		=	(short)nValue;
				}
			}
		}
		#endregion
		#region SpeedSlider

		/// <summary>
		/// Stores the speed slider; its handler enforces a minimum, copies the value to the other
		/// editors and sends the maximum speed.
		/// </summary>
		public OBStdSlider SpeedSlider
		{
			get 
			{
				return this._oSpeedSlider;
			}

			set {
				this._oSpeedSlider = value;
				if(this._oSpeedSlider != null)
				{
					this._oSpeedSlider.ValueChanged += new ValueChangedHandler(this._oSpeedSlider_ValueChanged);
				}

			}
		}

		private void _oSpeedSlider_ValueChanged(object sender, int value)
		{
			// Values below 30 are raised to 30 both in the handler and on the slider itself, so
			// the device never gets a limit below 30.
			if(value<30) 
			{
				value			= 30;
				this._oSpeedSlider.SuspendLayout();
				this._oSpeedSlider.Value			=	 30;
				this._oSpeedSlider.Invalidate();
				this._oSpeedSlider.ResumeLayout();

			}

			if(this._oSpeedSlider != null)
			{
                // Copies the value to the speed slider of every other editor in _oGarmenixEditors,
                // skipping null entries, this editor and editors without a slider, so all editors
                // show the same limit.
                Editors.Reset();
                foreach (GARMENIXEdBASE ed in _oGarmenixEditors)
                {
                    if ((ed != null) && (ed != this) && (ed.SpeedSlider != null))
                        ed.SpeedSlider.Value = value;
                }
                
                // The program stores the slider value itself, while the device gets a scaled value
                // computed in the block below.
                ACTIVE_PROG.Geschwindigkeitsbegrenzung = (short)value;
				{
					// The slider value is multiplied by 10.24 and truncated, so 100 gives 1024 and
					// the minimum 30 gives 307.2, sent as 307.
					ushort maxSpeed	= (ushort)(this._oSpeedSlider.Value * 10.24);
					_oAPScom.MaxSpeedSet(eDeviceCode.OBU1,maxSpeed);
					// This flag is set even when suspendTimerTMEMUpdate is true, unlike the timer
					// handlers.
					this.SteuerCustomValuesChangedthisLocal	=	true;
				}
			}
		}
		#endregion
		#region SetUpStdProg

		/// <summary>
		/// Builds the five standard programs, publishes them as STANDARD_PROGS and rescales the
		/// coco and 2/4 thresholds of each one at run time. The rescaling uses the ADC factor and
		/// offset of ACTIVE_PROG, so ACTIVE_PROG must be set before this is called.
		/// </summary>
		public void SetUpStdProgramsAndCorrectEmbeddedUnsinn()
		{
			int			i;
			// Each entry gets its own steering method, name and constant parameter set; all five
			// use the current time as their date.
			OBProgram[] STD_PROGS	=	new OBProgram[5];
			STD_PROGS[0]			=	new OBProgram(true,
				"MultiGrip",// : Params
				"Prog1",// : Params
				(uint)2,// : Params
				DateTime.Now,// : Params
				true,// : Params
				"MultiGrip Steuerung...",// : Params
				AufZu.ZU,// : Params
				(short)100,// : Params
				Sounds.SOUND2,// : Params
				Sounds.SOUND1,// : Params
				SteeringMethod._MULTI,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params                
				SwitchMethod.unknown,// : Params
				(short)1280,// : Params
				(short)1280,// : Params
				(short)666,// : Params
				(short)666,// : Params
				(short)512,// : Params
				(short)2048,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				(short)0);	
			
			STD_PROGS[1]	= 
				new OBProgram(true,
				"DMC LowInput",// : Params
				"Prog2",// : Params
				(uint)1,// : Params
				DateTime.Now,// : Params
				true,// : Params
				"DMC LowInput Steuerung...",// : Params
				AufZu.ZU,// : Params
				(short)100,// : Params
				Sounds.SOUND2,// : Params
				Sounds.SOUND1,// : Params
				SteeringMethod._2ELE,// : Params                
				(short)485,// : Params
				(short)485,// : Params
				(short)485,// : Params
				(short)485,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				SwitchMethod.unknown,// : Params
				(short)895,// : Params
				(short)895,// : Params
				(short)666,// : Params
				(short)666,// : Params
				(short)512,// : Params
				(short)2048,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				(short)1843);	
			
			STD_PROGS[2]	=	
				new OBProgram(true,
				"Digital",// : Params
				"Prog3",// : Params
				(uint)3,// : Params
				DateTime.Now,// : Params
				true,// : Params
				"Digital Steuerung...",// : Params
				AufZu.ZU,// : Params
				(short)100,// : Params
				Sounds.SOUND2,// : Params
				Sounds.SOUND1,// : Params
				SteeringMethod._2ELE,// : Params             
				(short)0,// : Params
				(short)0,// : Params
				(short)0,// : Params
				(short)0,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				SwitchMethod.unknown,// : Params
				(short)563,// : Params
				(short)563,// : Params
				(short)563,// : Params
				(short)563,// : Params
				(short)512,// : Params
				(short)2048,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				(short)1843);	
			
			STD_PROGS[3]	=	
				new OBProgram(true,
				"VarioControl",// : Params
				"Prog4",// : Params
				(uint)4,// : Params
				DateTime.Now,// : Params
				false,// : Params
				"VarioControl Steuerung...",// : Params
				AufZu.ZU,// : Params
				(short)100,// : Params
				Sounds.SOUND2,// : Params
				Sounds.SOUND1,// : Params
				SteeringMethod._Vario,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params                
				SwitchMethod.unknown,// : Params
				(short)1280,// : Params
				(short)1280,// : Params
				(short)666,// : Params
				(short)666,// : Params
				(short)512,// : Params
				(short)2048,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				(short)4096);	
			
			STD_PROGS[4]	=	
				new OBProgram(true,
				"DoubleChannel",// : Params
				"Prog5",// : Params
				(uint)5,// : Params
				DateTime.Now,// : Params
				false,// : Params
				"DoubleChannel Steuerung...",// : Params
				AufZu.ZU,// : Params
				(short)100,// : Params
				Sounds.SOUND2,// : Params
				Sounds.SOUND1,// : Params
				SteeringMethod._DOUBLE,// : Params             
				(short)0,// : Params
				(short)0,// : Params
				(short)0,// : Params
				(short)0,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				SwitchMethod.unknown,// : Params
				(short)895,// : Params
				(short)895,// : Params
				(short)666,// : Params
				(short)666,// : Params
				(short)512,// : Params
				(short)2048,// : Params
				GARMENIXEdBASE.NominalApplicationWidth,// : Params
				(short)4096);	

			// STANDARD_PROGS refers to the same array, so the loop below changes the programs that
			// were just published.
			STANDARD_PROGS					=	STD_PROGS;

			// The bound of 5 matches the array size above; adding a standard program means
			// changing both.
			for(i=0;i<5;i++)	// Wegen Embedded Software muessen die Stdprogs auf der PC-Seite korrigiert werden
			{					// Da zur Compile-PRAEZision  der Schwelle 'ADC2<Voltage_Factor>' und 'ADC2<Voltage_Offset>'
				// verwendet wird, muessen die Werte zur Laufzeit berechnet und Korrigiert werden
				STANDARD_PROGS[i].CocoSchwelleCH1	=	(short)(((double)this.ConvertFractionalValueToDouble(STANDARD_PROGS[i].CocoSchwelleCH1)/ACTIVE_PROG.ADC2Voltage_Factor)+ACTIVE_PROG.ADC2Voltage_Offset);
				// Each threshold is converted to a double, divided by ADC2Voltage_Factor, shifted
				// by ADC2Voltage_Offset and truncated to short; a zero factor would make the
				// division infinite or NaN before the cast.
				STANDARD_PROGS[i].CocoSchwelleCH2	=	(short)(((double)this.ConvertFractionalValueToDouble(STANDARD_PROGS[i].CocoSchwelleCH2)/ACTIVE_PROG.ADC2Voltage_Factor)+ACTIVE_PROG.ADC2Voltage_Offset);
				STANDARD_PROGS[i].Schwelle_2u4CH1	=	(short)(((double)this.ConvertFractionalValueToDouble(STANDARD_PROGS[i].Schwelle_2u4CH1)/ACTIVE_PROG.ADC2Voltage_Factor)+ACTIVE_PROG.ADC2Voltage_Offset);
				STANDARD_PROGS[i].Schwelle_2u4CH2	=	(short)(((double)this.ConvertFractionalValueToDouble(STANDARD_PROGS[i].Schwelle_2u4CH2)/ACTIVE_PROG.ADC2Voltage_Factor)+ACTIVE_PROG.ADC2Voltage_Offset);
			}

		}

		#endregion
		#region SteuerCustomValuesChangedthisLocal

		/// <summary>
		/// Marks that customizable control values have changed. Setting it to true refreshes
		/// strProgramTitle and may write a stamp into TMEM; setting it to false only clears the
		/// field.
		/// </summary>
		private bool SteuerCustomValuesChangedthisLocal
		{
			get 
			{
				return this.steuerCustomValuesChangedthisLocal;
			}

			set 
			{
				this.steuerCustomValuesChangedthisLocal = value;
				if (value == true)
				{

					strProgramTitle	=	this.SetProgramTitle();
					string tmpDate			=  DateTime.Today.Date.ToShortDateString();
					// A stamp is written when DatetimeOfTMEM does not contain today's short date
					// or the stored user differs from the current one. Because the stamp below
					// stores DateTime.Now.ToString(), which normally starts with the short date,
					// later changes by the same user on the same day skip the write.
					if (DatetimeOfTMEM.IndexOf(tmpDate) < 0 || UserNameOfTMEM != UserNameNow)
					{
						// Without a connection nothing is stamped and the TMEM fields stay as they
						// were, so the next change while connected tries again.
						if(((StdComLayer)_oAPScom).ConnectionState == MELTAZA.Galmevia.MelriRex.ConnectionState.Connected)
						{
							// The fields are updated before the write, so they already show the
							// new stamp even if WriteUnicodeStringToTMEM fails.
							ProgKeyOfTMEM					=	ACTIVE_PROG.KeyName;
							ProgramNameOfTMEM				=	strProgramTitle;
							DatetimeOfTMEM					=	System.DateTime.Now.ToString();
							UserNameOfTMEM					=	UserNameNow;
							CompanyNameOfTMEM				=	CompanyNameNow;
                            WriteUnicodeStringToTMEM(UserNameOfTMEM, CompanyNameOfTMEM, ProgKeyOfTMEM, DatetimeOfTMEM, ProgramNameOfTMEM);
                            // The calling thread, which here is the UI thread of the control
                            // event, is blocked for 200 ms after each write.
                            System.Threading.Thread.Sleep(200);
						}
					}
				}

			}

		}
		#endregion
		#region connection stuff

		public Label lblStackInfo
		{
			get {
				return _olblStackInfo;
			}

			set {
				this._olblStackInfo = value;
			}
		}

		public StdConAnimation stdConAnimation1
		{
			get {
				return this._ostdConAnimation1;
			}

			set {
				this._ostdConAnimation1 = value;
			}
		}

		public ProgressBar ConnectionProgressBar
		{
			get {
				return this._oConnectionProgressBar;
			}

			set {
				this._oConnectionProgressBar = value;
			}
		}

		public Button ButtonForceFactoyReset
		{
			get {
				return this._oButtonForceFactoyReset;
			}

			set {
				this._oButtonForceFactoyReset = value;
			}
		}

		private void _oBtnDumpStart_Click(object sender, EventArgs e)
		{

		}

		private void _oBtnDumpStop_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Starting or stopping a dump first sets the button text, then sends the command unless
		/// the guard returns. The guard returns only when _oAPScom is null, or when the link is not
		/// connected while the command stack is still processing.
		/// </summary>
		protected override bool DumpStartStop
		{
			set
			{
				if(value)
				{
					if(this._oBtnDumpStart != null)
						this._oBtnDumpStart.Text	=	StopDumpText;

					// Because the text is changed before this guard, the button can show the stop
					// text while the start command was skipped.
					if(_oAPScom == null || (!((StdComLayer)_oAPScom).ConnState_Connected && ((AsyncCmdStack)_oAPScom).StackProcessing))
						return;
					
					((StdComLayer)_oAPScom).DumpStart((int)eDumpSource.DUMP_FROM_BOOSTER_PLUS_ABLEITUNG);
					// While a dump runs, a timer with a 1000 ms interval checks it; stopping the
					// dump also stops that timer.
					watch4DumpIfRunningTimer.Interval	= 1000.0;
					watch4DumpIfRunningTimer.Start();
				}
				else
				{
					if(this._oBtnDumpStart != null)
						this._oBtnDumpStart.Text	=	StartDumpText;


					if(_oAPScom == null || (!((StdComLayer)_oAPScom).ConnState_Connected && ((AsyncCmdStack)_oAPScom).StackProcessing))
						return;
					
					((StdComLayer)_oAPScom).DumpStop(3);
					watch4DumpIfRunningTimer.Stop();
				}
			}
		}

		/// <summary>
		/// The four motion buttons work on press and hold: MouseDown sends a start command for one
		/// direction and MouseUp sends the matching stop. The attached handlers do not use Click.
		/// </summary>
		public Button BtnSchliessenLateral
		{
			get {
				return this._oBtnSchliessenLateral;
			}

			set {
				this._oBtnSchliessenLateral	=	value;
				if(this._oBtnSchliessenLateral != null)
				{
					this._oBtnSchliessenLateral. MouseDown+= new System.Windows.Forms.MouseEventHandler(this._oBtnSchliessenLateral_MouseDown);
					this._oBtnSchliessenLateral. MouseUp += new System.Windows.Forms.MouseEventHandler(this._oBtnSchliessenLateral_MouseUp);

				}
			}
		}

		private void _oBtnSchliessenLateral_MouseUp(object sender, MouseEventArgs e)
		{
			// Every motion handler uses the same guard as the dump property, so a start can be
			// skipped while its stop is sent, or the other way round, if the connection state
			// changes between press and release.
			if(_oAPScom == null || (!((StdComLayer)_oAPScom).ConnState_Connected && ((AsyncCmdStack)_oAPScom).StackProcessing))
				return;
			
			// The stop for the lateral close movement; the start in MouseDown below uses the same
			// direction.
			_oAPScom.HandMoveManual(eMotionDirection.CLOSE,eMotionState.mStop);
		}

		private void _oBtnSchliessenLateral_MouseDown(object sender, MouseEventArgs e)
		{

			if(_oAPScom == null || (!((StdComLayer)_oAPScom).ConnState_Connected && ((AsyncCmdStack)_oAPScom).StackProcessing))
				return;
			
			_oAPScom.HandMoveManual(eMotionDirection.CLOSE,eMotionState.mStart);
		}

		private void _oBtnSchliessenLateral_Click(object sender, System.EventArgs e)
		{

		}

		public Button BtnSchliessenSpitz
		{
			get {
				return this._oBtnSchliessenSpitz;
			}

			set {
				this._oBtnSchliessenSpitz	=	value;
				if(this._oBtnSchliessenSpitz != null)
				{
					this._oBtnSchliessenSpitz. MouseDown+= new System.Windows.Forms.MouseEventHandler(this._oBtnSchliessenSpitz_MouseDown);
					this._oBtnSchliessenSpitz. MouseUp += new System.Windows.Forms.MouseEventHandler(this._oBtnSchliessenSpitz_MouseUp);

				}
			}
		}

		private void _oBtnSchliessenSpitz_MouseUp(object sender, MouseEventArgs e)
		{
			if(_oAPScom == null || (!((StdComLayer)_oAPScom).ConnState_Connected && ((AsyncCmdStack)_oAPScom).StackProcessing))
				return;
			
			// CLOSE_APEX is used for this button, while the lateral button uses CLOSE.
			_oAPScom.HandMoveManual(eMotionDirection.CLOSE_APEX,eMotionState.mStop);
		}

		private void _oBtnSchliessenSpitz_MouseDown(object sender, MouseEventArgs e)
		{
			if(_oAPScom == null || (!((StdComLayer)_oAPScom).ConnState_Connected && ((AsyncCmdStack)_oAPScom).StackProcessing))
				return;
			
			_oAPScom.HandMoveManual(eMotionDirection.CLOSE_APEX,eMotionState.mStart);
		}

		private void _oBtnSchliessenSpitz_Click(object sender, System.EventArgs e)
		{

		}

		public Button BtnOeffnenSpitz
		{
			get {
				return this._oBtnOeffnenSpitz;
			}

			set {
				this._oBtnOeffnenSpitz	=	value;
				if(this._oBtnOeffnenSpitz != null)
				{
					this._oBtnOeffnenSpitz. MouseDown+= new System.Windows.Forms.MouseEventHandler(this._oBtnOeffnenSpitz_MouseDown);
					this._oBtnOeffnenSpitz. MouseUp += new System.Windows.Forms.MouseEventHandler(this._oBtnOeffnenSpitz_MouseUp);

				}
			}

		}

		private void _oBtnOeffnenSpitz_MouseUp(object sender, MouseEventArgs e)
		{
			if(_oAPScom == null || (!((StdComLayer)_oAPScom).ConnState_Connected && ((AsyncCmdStack)_oAPScom).StackProcessing))
				return;
			
			// OPEN_APEX stop, paired with the start in MouseDown below.
			_oAPScom.HandMoveManual(eMotionDirection.OPEN_APEX,eMotionState.mStop);
		}

		private void _oBtnOeffnenSpitz_MouseDown(object sender, MouseEventArgs e)
		{
			if(_oAPScom == null || (!((StdComLayer)_oAPScom).ConnState_Connected && ((AsyncCmdStack)_oAPScom).StackProcessing))
				return;
			
			_oAPScom.HandMoveManual(eMotionDirection.OPEN_APEX,eMotionState.mStart);
		}

		private void _oBtnOeffnenSpitz_Click(object sender, System.EventArgs e)
		{

		}

		public Button BtnOeffnenLateral
		{
			get {
				return this._oBtnOeffnenLateral;
			}

			set {
				this._oBtnOeffnenLateral	=	value;
				if(this._oBtnOeffnenLateral != null)
				{
					this._oBtnOeffnenLateral. MouseDown+= new System.Windows.Forms.MouseEventHandler(this._oBtnOeffnenLateral_MouseDown);
					this._oBtnOeffnenLateral. MouseUp += new System.Windows.Forms.MouseEventHandler(this._oBtnOeffnenLateral_MouseUp);

				}
			}

		}

		private void _oBtnOeffnenLateral_MouseUp(object sender, MouseEventArgs e)
		{
			if(_oAPScom == null || (!((StdComLayer)_oAPScom).ConnState_Connected && ((AsyncCmdStack)_oAPScom).StackProcessing))
				return;
			
			// OPEN stop, paired with the start sent on MouseDown.
			_oAPScom.HandMoveManual(eMotionDirection.OPEN,eMotionState.mStop);
		}

		private void _oBtnOeffnenLateral_MouseDown(object sender, MouseEventArgs e)
		{
			if(_oAPScom == null || (!((StdComLayer)_oAPScom).ConnState_Connected && ((AsyncCmdStack)_oAPScom).StackProcessing))
				return;
			
			_oAPScom.HandMoveManual(eMotionDirection.OPEN,eMotionState.mStart);
		}

		private void _oBtnOeffnenLateral_Click(object sender, System.EventArgs e)
		{

		}

		#endregion
		#region WR stuff

		/// <summary>
		/// The four WR controls each set one upper operation range threshold: wrCtrl1 for closing
		/// and wrCtrl2 for opening on channel 1, wrCtrl3 for closing and wrCtrl4 for opening on
		/// channel 2. Channel 2 is sent to the device with the apex directions.
		/// </summary>
		public WRCtrl wrCtrl1
		{
			get {
				return _owrCtrl1;
			}

			set {
				_owrCtrl1	=	value;
				if(_owrCtrl1 != null)
				{
					_owrCtrl1.OperationHIchanged  += new WRCtrl.OperationHIchangedHandle(this._owrCtrl1_OperationHIchanged);
				}
			}

		}

		private void _owrCtrl1_OperationHIchanged(int nNewValue)
		{
			// The control reports hundredths, so 75 becomes 0.75 before conversion; the stored
			// short is then sent as ushort with OPERATIONRANGE_THRESHOLD for the CLOSE direction.
			ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH1	= (short)(this.ConvertDoubleValueToFractional(((double)nNewValue/100.0)));
			_oAPScom.OperationLevelSet(eDeviceCode.OBU1,eKindOfThreshold.OPERATIONRANGE_THRESHOLD,eMotionDirection.CLOSE,(ushort)ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH1);
		}

		public WRCtrl wrCtrl2
		{
			get {
				return _owrCtrl2;
			}

			set {
				_owrCtrl2	=	value;
				if(_owrCtrl2 != null)
				{
					_owrCtrl2.OperationHIchanged   +=new WRCtrl.OperationHIchangedHandle(this._owrCtrl2_OperationHIchanged);
				}
			}

		}

		private void _owrCtrl2_OperationHIchanged(int nNewValue)
		{
			// Same conversion as wrCtrl1, written to the channel 1 opening threshold and sent with
			// the OPEN direction.
			ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH1	= (short)(this.ConvertDoubleValueToFractional(((double)nNewValue/100.0)));
			_oAPScom.OperationLevelSet(eDeviceCode.OBU1,eKindOfThreshold.OPERATIONRANGE_THRESHOLD,eMotionDirection.OPEN,(ushort)ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH1);

		}

		public WRCtrl wrCtrl3
		{
			get {
				return _owrCtrl3;
			}

			set {
				_owrCtrl3	=	value;
				if(_owrCtrl3 != null)
				{
					_owrCtrl3.OperationHIchanged   += new WRCtrl.OperationHIchangedHandle(this._owrCtrl3_OperationHIchanged);
				}
			}

		}

		private void _owrCtrl3_OperationHIchanged(int nNewValue)
		{
			// The channel 2 closing threshold is sent with CLOSE_APEX, so each device direction
			// matches one program field.
			ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH2	= (short)(this.ConvertDoubleValueToFractional(((double)nNewValue/100.0)));
			_oAPScom.OperationLevelSet(eDeviceCode.OBU1,eKindOfThreshold.OPERATIONRANGE_THRESHOLD,eMotionDirection.CLOSE_APEX,(ushort)ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH2);

		}

		public WRCtrl wrCtrl4
		{
			get {
				return _owrCtrl4;
			}

			set {
				_owrCtrl4	=	value;
				if(_owrCtrl4 != null)
				{ 
					_owrCtrl4.OperationHIchanged  += new WRCtrl.OperationHIchangedHandle(this._owrCtrl4_OperationHIchanged);
				}
			}
		}

		private void _owrCtrl4_OperationHIchanged(int nNewValue)
		{
			// The channel 2 opening threshold is sent with OPEN_APEX; unlike the timer handlers,
			// none of the WR handlers sets the change flag.
			ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH2	= (short)(this.ConvertDoubleValueToFractional(((double)nNewValue/100.0)));
			_oAPScom.OperationLevelSet(eDeviceCode.OBU1,eKindOfThreshold.OPERATIONRANGE_THRESHOLD,eMotionDirection.OPEN_APEX,(ushort)ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH2);

		}

		#endregion
	}

}
