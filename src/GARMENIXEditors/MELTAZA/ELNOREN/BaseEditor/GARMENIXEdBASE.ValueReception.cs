/*
 * Answers the communication layer's settings queries and takes in the values it reads back from
 * the prosthesis, for the partial class GARMENIXEdBASE. The SettingsEnquiry methods fill a ref
 * value from ACTIVE_PROG, from the receive buffers in _oAPScom.Buffer or from fixed numbers, and
 * return whether the command was handled. The OnValRec callbacks write received values into
 * ACTIVE_PROG, the matrix copies and flags, and push them to the open editors' controls.
 * ReadErrorArray and the factory reset handler send a request and then spin on
 * Application.DoEvents until a callback clears a pending flag or a counter runs out.
 * OnValRec_DefaultParamGet sets AlternateProgram, and that value later decides whether
 * OnValRec_MatrixState updates the switch matrix display.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Threading;
using System.Globalization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;
using MELTAZA.Galmevia;
using MELTAZA.Galmevia.RalleRex;
using System.Diagnostics;	// Trace
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.OBComParser;
using MELTAZA.Galmevia.OBUISliders;
using MELTAZA.ELNOREN.Forms;
using MELTAZA.ELNOREN.Tools;
using System.Data.SqlClient;
using MELTAZA.ELNOREN.BaseEditor;
using MELTAZA.Galmevia.UICtrls.MyoBoy;
using OBUIClasses;
namespace MELTAZA.ELNOREN.BaseEditor
{
	public partial class GARMENIXEdBASE : BaseTab, ICustomComLayer, ICommonCustomComLayer, IFapiValueExchange
    {
        #region >>>>>>> Interface Methods <<<<<<<

        #region >>>>> ICustomComLayer <<<<<<<
        public bool SettingsEnquiry_ByteArray(eFAPICommands eCmd, ref byte[] bya)
        {
            // With no transition buffer there is nothing to copy, so every command reports
            // failure, including TransitionMatrixGet.
            if (null == _oAPScom.Buffer.byaSTM){ return false; }

            // Only TransitionMatrixGet fills bya. Every other command returns false and leaves bya
            // as the caller passed it.
            switch (eCmd)
            {
                case eFAPICommands.TransitionMatrixGet:
                    FeedbExpected.CopyByteBuffer(_oAPScom.Buffer.byaSTM, ref bya);
                    break;
                case eFAPICommands.OutputMatrixGet:
                default:
                    return false;
            }

            return true;
        }

        public bool SettingsEnquiry_UInt16(eFAPICommands eCmd, ref ushort unValue)
        {
            switch (eCmd)
            {
                case eFAPICommands.RemoteControlModeGet:
                    // The steering method maps to a code: _MULTI 1, _2ELE 2, _DOUBLE 3, _Vario 4.
                    // Any other method leaves unValue as it came in, and the method still returns
                    // true.
                    switch (ACTIVE_PROG.Steuerungsmethode)
                    {
                        case SteeringMethod._2ELE:  unValue = 2; break;
                        case SteeringMethod._MULTI: unValue = 1; break;
                        case SteeringMethod._DOUBLE: unValue = 3; break;
                        case SteeringMethod._Vario: unValue = 4; break;
                        default: break;
                    }
                    break;

                case eFAPICommands.MyoTimerLongCoCoGet:
                    unValue = (ushort)ACTIVE_PROG.MyoUmschaltzeit;
                    break;

                case eFAPICommands.AutoTimerGet:
                    unValue = 0;
                    break;

                case eFAPICommands.TimeDurationCurrentEnventGet:
                    // Here unValue is an input as well as the result. It comes in as an event
                    // index and is replaced by that event's byte from byaFeedbEvents; for example
                    // 3 returns byaFeedbEvents[3]. An index at or past MatrixDim_Events is
                    // returned unchanged, and the call still returns true.
                    if (0 > unValue || _oAPScom.MatrixDim_Events <= unValue)
                        break;
                    unValue = _oAPScom.Buffer.byaFeedbEvents[unValue];
                    break;

                case eFAPICommands.TimeDurationCurrentStateGet:
                    // Works the same way as the event lookup above, but uses the state buffer
                    // byaFeedbStates and is bounded by MatrixDim_States.
                    if (0 > unValue || _oAPScom.MatrixDim_States <= unValue)
                        break;
                    unValue = _oAPScom.Buffer.byaFeedbStates[unValue];
                    break;

                case eFAPICommands.MatrixStateDemandedGet:
                    unValue = nStateDemanded;
                    break;

                case eFAPICommands.MotorStateGet:
                case eFAPICommands.BoostADCGet:
                case eFAPICommands.ThresholdADCGet:
                default:
                    return false;
            }
            return true;
        }

        public bool SettingsEnquiry_UInt16_ch(eFAPICommands eCmd, eChannel eChannel, ref ushort unValue)
        {
            switch (eCmd)
            {
                case eFAPICommands.BoostADCGet:
                    // On each channel-dependent command, a channel other than CH1 or CH2 leaves
                    // unValue unchanged and still returns true.
                    if (eChannel == eChannel.CH1)
                        unValue = (ushort)ACTIVE_PROG.Boost_CH1;
                    else if (eChannel == eChannel.CH2)
                        unValue = (ushort)ACTIVE_PROG.Boost_CH2;
                    // The cast to ushort keeps the bit pattern of ACTIVE_PROG.Boost_CH1, so a
                    // negative stored value comes back as a large number.
                    break;

                case eFAPICommands.MotorCurrrADCGet:
                    if (eChannel == eChannel.CH1)
                        unValue = 563;
                    else if (eChannel == eChannel.CH2)
                        unValue = 563;
                    break;

                case eFAPICommands.ThresholdADCGet:
		    if (eChannel == eChannel.CH1)
                        unValue = 1536;
                    else if (eChannel == eChannel.CH2)
                        unValue = 1536;
                    break;

                case eFAPICommands.Schwelle2u4ADCGet:
                    if (eChannel == eChannel.CH1)
                        unValue = (ushort)ACTIVE_PROG.Schwelle_2u4CH1;
                    else if (eChannel == eChannel.CH2)
                        unValue = (ushort)ACTIVE_PROG.Schwelle_2u4CH2;
                    break;

                case eFAPICommands.ThresholdCocoADCGet:
                    if (eChannel == eChannel.CH1)
                        unValue = (ushort)ACTIVE_PROG.CocoSchwelleCH1;
                    else if (eChannel == eChannel.CH2)
                        unValue = (ushort)ACTIVE_PROG.CocoSchwelleCH2;
                    break;

                case eFAPICommands.ThresholdHiADCGet:
                case eFAPICommands.Feedback2Automat:
                default:
                    return false;
            }
            return true;
        }

        public bool SettingsEnquiry_UInt16_devc(eFAPICommands eCmd, eDeviceCode eDevc, ref ushort unValue)
        {
            switch (eCmd)
            {
                case eFAPICommands.DirectGripSingleActivationGet:
                    switch (eDevc)
                    {
                        case eDeviceCode.eDEVC_HandWristMobile: unValue = 55; break;
                        case eDeviceCode.eDEVC_Elbow: unValue = 33; break;
                        // This scales by 10.24, the reverse of OnValRec_MaxSpeed. A stored 30
                        // gives 307.2, and the cast truncates it to 307.
                        case eDeviceCode.eDEVC_Wrist: unValue = (ushort)(ACTIVE_PROG.Geschwindigkeitsbegrenzung * 10.24); break;    
                        case eDeviceCode.eDEVC_Hand:  unValue = 111; break;
                        // A device code not listed here reports 0 and does not fail the command.
                        default: unValue = 0; break;
                    } 
                    break;

                case eFAPICommands.FunctionalGripBasisGet:
                    unValue = 111;
                    break;

                case eFAPICommands.DeviceSwitchModeGet:
                    // UseActiveModus is kept by OnValRec_DeviceEnabled, so this reports back the
                    // last enabled state received, as 1 or 0.
                    unValue = (ushort)(UseActiveModus ? 1 : 0);
                    break;

                case eFAPICommands.MotorStateGet:
                    unValue = 0;
                    break;

                case eFAPICommands.MaximalGripForceGet:
                    // Same scaling as the wrist case above, so MaximalGripForceGet and the wrist
                    // activation report the same value.
                    unValue = (ushort)(ACTIVE_PROG.Geschwindigkeitsbegrenzung * 10.24);
                    break;

                case eFAPICommands.DeviceProgramNoGet:
                    unValue = 0;
                    break;

                case eFAPICommands.CloseHiLevelGet:
                    // These four thresholds are the ones OnValRec_OperationLevel stores when
                    // high-level working ranges are received.
                    unValue = (ushort)ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH1;
                    break;

                case eFAPICommands.OpenHiLevelGet:
                    unValue = (ushort)ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH1;
                    break;

                case eFAPICommands.CloseHiLevelCH2Get:
                    unValue = (ushort)ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH2;
                    break;

                case eFAPICommands.OpenHiLevelCH2Get:
                    unValue = (ushort)ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH2;
                    break;

                case eFAPICommands.ChannelSwitchGet:
                    unValue = 555;
                    break;

                case eFAPICommands.NeutralPosTimerGet:
                    unValue = (ushort)ACTIVE_PROG.NeutralPositionszeit;
                    break;

                case eFAPICommands.LongOpenTimerGet:
                    unValue = (ushort)ACTIVE_PROG.LangesAufUmschaltzeit;
                    break;

                case eFAPICommands.SwitchbackTimerGet:
                    unValue = (ushort)ACTIVE_PROG.RueckSchaltzeit;
                    break;

                case eFAPICommands.AutomatOperationOffGet:
                case eFAPICommands.LevelOperationGet:
                case eFAPICommands.OperationLevelGet:
                case eFAPICommands.OperationLevelPWM:
                case eFAPICommands.ButtonGet:
                default:
                    return false;
            }
            return true;
        }
        #endregion
        #endregion


        #region >>>>> OBComParser.ICommonCustomComLayer <<<<<<<
        /// <summary>
        /// In the base class this does nothing, so a Tframe string is dropped unless a derived
        /// editor overrides this method.
        /// </summary>
        public virtual void OnValRec_TframeDataBlockReceived(String Tframe)
        {
            return; // Should be overridden in derived classes!
        }

        public void OnValRec_BatteryState(int nErrorCode, byte byBattState)
        {
            // Be robust against values >100% that might be caused by higher accumulator voltages
            byte rmc_byBattState = (byBattState <= 100) ? byBattState : (byte)100;
            // The clamped value is kept in nBattState and then sent to every non-null editor in
            // Editors, not only to this one. Each editor gets the control value and, where it has
            // a battery control, a tooltip such as the status text followed by "85%".
            nBattState = rmc_byBattState;
            foreach (GARMENIXEdBASE BaseEdi in Editors)
            {
                if (BaseEdi != null)
                {
                    BaseEdi.BatteryStateCtrlValue = rmc_byBattState;
                    if (null != BaseEdi._oBatteryStateCtrl)
                        BaseEdi._oBatteryStateCtrl.Set_ToolTip = strBatteryStatus + " " + rmc_byBattState.ToString() + "%";
                }
            }
        }

        public void OnValRec_MatrixState(int nErrorCode, byte byMatrixState)
        {
            if (null == _oSwitchMatrix) 
				return;
            
            // The received state reaches the GUI matrix and nStateSet only when AlternateProgram
            // is 0; that field is set by OnValRec_DefaultParamGet. nStateSetIsReceived is true
            // only while SetMatrixStateToGUIMatrix runs and is false again after it.
            if (0 == AlternateProgram)
            {
			    nStateSetIsReceived = true;
                _oSwitchMatrix.SetMatrixStateToGUIMatrix(byMatrixState, nStateSetIsReceived);
                nStateSet = byMatrixState;
                nStateSetIsReceived = false;
            }

            // The matrix state button has images only for states 0 and 1. For any other state the
            // buttons keep their last image, although the GUI matrix above may already have
            // changed.
            if (byMatrixState != 0 && byMatrixState != 1)
                return;

            foreach (GARMENIXEdBASE BaseEdi in Editors)
            {
                // Passive State
                if (BaseEdi != null && BaseEdi.BuMatrixState != null)
                    BaseEdi.BuMatrixState.ImageIndex = byMatrixState;
            }
        }

        public void OnValRec_TMEMread(int nErrorCode, byte byInternalCode, byte[] byTMEMcontent)
        {
            // Error code 3 (NACK) still stores the chunk and clears ReadTMEMPending. Any other
            // nonzero code stores nothing and leaves ReadTMEMPending set, but still falls to the
            // else below and sets TMEM_IsAlreadyRead.
            if (0 == nErrorCode || 3 == nErrorCode)
            {
                ReadTMEMPending = false;
                // Chunks go to offsets 0, 64, 128 and 192. When the index reaches 256 it wraps to
                // 0, so the fifth chunk overwrites the first.
                if (loReadTMEMArrayIdx <= 192)
                    byTMEMcontent.CopyTo(byReadTMEMArray, loReadTMEMArrayIdx);
                else
                {
                    loReadTMEMArrayIdx = 0;
                    byTMEMcontent.CopyTo(byReadTMEMArray, loReadTMEMArrayIdx);
                }
                loReadTMEMArrayIdx += 64;
            }

            if (3 == nErrorCode)
            {
                // NACK received
                TMEM_IsAlreadyRead = false;
                // After a NACK the TMEM is formatted and marked as not read.
                _oAPScom.TMEMformat();
            }
            else TMEM_IsAlreadyRead = true;
        }

        /// <summary>
        /// Reads the device error log one record at a time and returns true when a record ending in
        /// 0 is found or all 255 requests are done. It returns false on timeout or when no record
        /// was stored.
        /// </summary>
        public bool ReadErrorArray()
        {                    
            // One counter covers the whole read, not each request, so 16777216 DoEvents passes is
            // the total budget for all records together.
            long nMsgTimeOut = 16777216;
            loReadErrorArrayIdx = 0;
            //Avoid possibility of endless loop
            for (byte idx = 0; idx < 255; idx++)
            {
                //Loop until array with the first 0 is filled
                _oAPScom.ERROR_read(idx);
                // OnValRec_ERRORread clears this flag, but only on error code 0. A reply with any
                // other code leaves the loop spinning until the counter runs out.
                ReadErrorPending = true;
                while (ReadErrorPending)
                {
                    // DoEvents keeps the message loop running so that the reply callback can run
                    // on this thread while it waits.
                    Application.DoEvents();
                    if (0 > --nMsgTimeOut)
                    {
                        m_oLog.LogWithTime("ReadErrorArray() timed out!", eLogLevel.eLL_ALL);
                        return false;
                    }
                }
                if (0 < loReadErrorArrayIdx)
                {
                    // The index points just past the last 33-byte record, so this checks the final
                    // byte of the record just stored. A 0 there ends the log.
                    if (0 == byReadErrorArray[loReadErrorArrayIdx - 1])
                        break;
                }
                else
                {
                    m_oLog.LogWithTime("ReadErrorArray() failed!", eLogLevel.eLL_ALL);
                    return false;
                }
            }
            return true;
        }

        public void OnValRec_ERRORread(int nErrorCode, byte byInternalCode, byte[] byERRORcontent)
        {
            if (0 == nErrorCode)
            {
                ReadErrorPending = false;
                // Records are 33 bytes long. A record is stored only while a whole one still fits
                // after the index; otherwise the index wraps to 0 and the record overwrites the
                // start of the array.
                if (loReadErrorArrayIdx <= byReadErrorArray.Length - 33)
                    byERRORcontent.CopyTo(byReadErrorArray, loReadErrorArrayIdx);
                else
                {
                    loReadErrorArrayIdx = 0;
                    byERRORcontent.CopyTo(byReadErrorArray, loReadErrorArrayIdx);
                }
                loReadErrorArrayIdx += 33;
            }
           
        }
                
        public void OnValRec_DefaultParamGet(int nErrorCode, byte byProgramNo)
        {
            // AlternateProgram is the flag OnValRec_MatrixState checks; a nonzero program number
            // stops the GUI matrix from following received states.
            AlternateProgram = byProgramNo;
            m_oLog.LogWithTime("GetDefaultProgram=" + byProgramNo.ToString(), eLogLevel.eLL_ALL);
        }

		public void OnValRec_MatrixStateTransition(int nErrorCode, byte[] byaSTM)
        {
			// The values are read from _oAPScom.Buffer.byaSTM, not from the byaSTM parameter. At
			// least 7 event rows and 2 state columns are needed, or nothing is changed.
			int i_nDimRows = _oAPScom.MatrixDim_Events;
			int i_nDimCols = _oAPScom.MatrixDim_States;
			int i = 0;
            
			if ((7 <= i_nDimRows) && (2 <= i_nDimCols))
			{
				for (int r = 0; r < i_nDimRows; r++)
				{
					for (int c = 0; c < i_nDimCols; c++)
					{
						// With exactly two state columns, i goes up by two per row. The first
						// seven rows then take 14 bytes, two per row, and the check at the end of
						// the row loop stops it after row 6.
						if ((i < 2 * (r + 1)) && (r < 7) && (c < 2)) 
						{
							// Each byte names a target state. If the byte equals its own column
							// index, the entry becomes 0; otherwise it becomes byte + 1. For row
							// bytes [0, 4], column 0 gives 0 and column 1 gives 5.
							if (_oAPScom.Buffer.byaSTM[i] == c)
							{
								ACTIVE_PROG.TransitionMatrix[r, c] = 0;
								i++;
							}
							else
								ACTIVE_PROG.TransitionMatrix[r, c] = (int)(_oAPScom.Buffer.byaSTM[i++]) + 1;
						}
						else
							i++;
					}
					if (14 <= i)
					{
						break;
					}
				}
				// Clone gives dTransitionMatrix its own copy of the int array, so later edits to
				// one matrix do not change the other.
				dTransitionMatrix = (int[,])ACTIVE_PROG.TransitionMatrix.Clone();
			}
		}

		public void OnValRec_MatrixOutput(int nErrorCode, byte[] byaOM)
        {
            int byaOM_index = 0;
            // The buffer holds two rows of nSwitches bytes, one after the other: row 0 is bytes 0
            // to nSwitches-1 and row 1 is the next nSwitches bytes.
            for (int r = 0; r < 2; r++)
            {   
                for (int e = 0; e < nSwitches; e++)
                {
                    dOutputMatrix[r,e] = _oAPScom.Buffer.byaOM[byaOM_index++];  
                }
            
            }
            // CH1 is ZU when bytes 0 and nSwitches hold 1 and 2, in either order.
            if ((_oAPScom.Buffer.byaOM[0] == 1 && _oAPScom.Buffer.byaOM[nSwitches] == 2) || (_oAPScom.Buffer.byaOM[nSwitches] == 1 && _oAPScom.Buffer.byaOM[0] == 2))
            {
                ACTIVE_PROG.CH1 = AufZu.ZU;
            }
            else if ((_oAPScom.Buffer.byaOM[1] == 1 && _oAPScom.Buffer.byaOM[14] == 2) || (_oAPScom.Buffer.byaOM[14] == 1 && _oAPScom.Buffer.byaOM[1] == 2))
            {
                ACTIVE_PROG.CH1 = AufZu.AUF;
                dOutputMatrix[0,1] = _oAPScom.Buffer.byaOM[0];
                dOutputMatrix[0,0] = _oAPScom.Buffer.byaOM[1];
                dOutputMatrix[1,1] = _oAPScom.Buffer.byaOM[nSwitches];
                dOutputMatrix[1,0] = _oAPScom.Buffer.byaOM[14];
            }
            else
            {
                // On a format error dOutputMatrix keeps the raw bytes copied above, but
                // ACTIVE_PROG.OutputMatrix stays as it was.
                MessageBox.Show("Output matrix format error!","Communication error",MessageBoxButtons.OK,MessageBoxIcon.Hand);
                return;
            }

            
            ACTIVE_PROG.OutputMatrix =(byte[,])dOutputMatrix.Clone();
            
		}
        
        public void OnValRec_ThresholdONHI(int nErrorCode, eKindOfThreshold eKot, eChannel eChannel, ushort unValue)
        {
        }

        public void OnValRec_Boost(int nErrorCode, eChannel eChannel, ushort unBoostADC)
        {
            GARMENIXEdBASE _oGarmenixEditor_check = this;
            // A boost value that arrives with an error code is ignored. Channels other than CH1
            // and CH2 are ignored as well.
            if (0 != nErrorCode)
                return;
            if(eChannel == eChannel.CH1)
            {
                ACTIVE_PROG.Boost_CH1 = (short)unBoostADC;
                if (_oGarmenixEditor_check != null && IsCustomizing == true)
                {
                    // The slider is set only while customizing. It gets the converted fraction
                    // times 100, truncated to an int.
                    BoostSliders.ValueSet(OBBoostCtrl.eSliderSide.CH1,(int)((double)(ConvertFractionalValueToDouble(ACTIVE_PROG.Boost_CH1))*100));
                }
            }
            else
            {
                if (eChannel == eChannel.CH2)
                {
                    ACTIVE_PROG.Boost_CH2 = (short)unBoostADC;
                    if (_oGarmenixEditor_check != null && IsCustomizing == true)
                    {
                        BoostSliders.ValueSet(OBBoostCtrl.eSliderSide.CH2,(int)((double)(ConvertFractionalValueToDouble(ACTIVE_PROG.Boost_CH2))*100));
                    }
                }
            }
         }                
        
        //Method is called when the max speed has been read
        public void OnValRec_MaxSpeed(int nErrorCode, eDeviceCode eDevc, ushort unValueADC)
        {
            // Numbers < 307 are treated as 0 on the prosthesis!
            if (unValueADC < 0x133)
                unValueADC = 0x133;
            // Update so it is visible in the MyoBoy Application OB
            Editors.Reset();
            // With the floor at 307, the sliders show at least 30: 307/10.24 + 0.5 is 30.48, which
            // truncates to 30. Editors without a SpeedSlider are skipped.
            foreach (GARMENIXEdBASE Editor in Editors)
            {
                if (Editor.SpeedSlider != null)
            	    Editor.SpeedSlider.Value = (int)((double)unValueADC/10.24 +0.5);
            }
            // The stored value is rounded the same way as the slider value, so reading it back
            // through the wrist or grip force query gives 307 again.
            ACTIVE_PROG.Geschwindigkeitsbegrenzung = (short)(((uint)unValueADC/10.24) + 0.5); // Real endvalue 
        }

        public void OnValRec_NeutralPosTimer(int nErrorCode, eDeviceCode eDevc, ushort unValue)
        {	
			string newTimeString;
			// Casting to short turns values from 0x8000 up into negatives; for example 0xFFFF
			// becomes -1.
			int unValue_to_int = (short)unValue;

			Editors.Reset();
			foreach (GARMENIXEdBASE Editor in Editors) 
			{ 
				if (Editor.Name == "EdGARMENIXCustomizing")
				{	
					if (Editor.SwitchMatrix != null)  
					{
						if ( unValue_to_int < 0 )	//negative if read as a signed value, means OFF
							newTimeString = "Off";
						else
							newTimeString = ConvertFractionalValueToDouble((short) unValue).ToString("F2", System.Globalization.CultureInfo.CurrentCulture);

						// SuspendLayout and ResumeLayout group the text change into one layout
						// pass.
						Editor.SwitchMatrix.SuspendLayout();
						Editor.SwitchMatrix.NeutralUmschaltZeit.Text = newTimeString;
						Editor.SwitchMatrix.NeutralUmschaltZeit.Items.IndexOf(newTimeString);
						Editor.SwitchMatrix.ResumeLayout();
                       	// ACTIVE_PROG is only updated when an editor named "EdGARMENIXCustomizing" with
                       	// a SwitchMatrix is open. Otherwise the received value is dropped.
                       	ACTIVE_PROG.NeutralPositionszeit = (short)unValue;
					}
				}					
			}						
        }

		/// <summary>
		/// Uses the same pattern as the neutral position timer, but writes into AufUmschaltZeit.
		/// The value is stored in ACTIVE_PROG only while a customizing editor with a SwitchMatrix
		/// is open.
		/// </summary>
		public void OnValRec_LongOpenTimer(int nErrorCode, eDeviceCode eDevc, ushort unValue)
		{
			Editors.Reset();
			foreach (GARMENIXEdBASE Editor in Editors) 
			{ 
				if (Editor.Name == "EdGARMENIXCustomizing")
				{	
					if (Editor.SwitchMatrix != null)  
					{
						string newTimeString;
						if (unValue < 0)
						{
							newTimeString = "Off";
						}
						else
						{	
							// The raw value goes through ConvertFractionalValueToDouble and is
							// shown with two decimals in the current culture's number format.
							double dTmp = ConvertFractionalValueToDouble((short)unValue);
							newTimeString = dTmp.ToString("F2", CultureInfo.CurrentCulture);                        
							Editor.SwitchMatrix.SuspendLayout();
							Editor.SwitchMatrix.AufUmschaltZeit.Text = newTimeString;
							Editor.SwitchMatrix.ResumeLayout();
						}
                       
						ACTIVE_PROG.LangesAufUmschaltzeit = (short)unValue;
					}
				}					
			}						
		}

		/// <summary>
		/// Same pattern as above, for RueckUmschaltZeit and ACTIVE_PROG.RueckSchaltzeit.
		/// </summary>
		public void OnValRec_SwitchbackTimer(int nErrorCode, eDeviceCode eDevc, ushort unValue)
		{
			Editors.Reset();
			foreach (GARMENIXEdBASE Editor in Editors) 
			{ 
				if (Editor.Name == "EdGARMENIXCustomizing")
				{	
					if (Editor.SwitchMatrix != null)  
					{
						string newTimeString;
						if (unValue < 0)
						{
							newTimeString = "Off";
						}
						else
						{	
							double dTmp = ConvertFractionalValueToDouble((short)unValue);
							newTimeString = dTmp.ToString("F2", CultureInfo.CurrentCulture);                        
							Editor.SwitchMatrix.SuspendLayout();
							Editor.SwitchMatrix.RueckUmschaltZeit.Text = newTimeString;
							Editor.SwitchMatrix.ResumeLayout();
						}
                       
						ACTIVE_PROG.RueckSchaltzeit = (short)unValue;
					}
				}					
			}						
		}

		public void OnValRec_MaxGripForce(int nErrorCode, eDeviceCode eDevc, ushort unValueADC) //Die Methode wird aufgerufen sobald die Greifkraft gelesen wurde
        {
        }

        public void OnValRec_ChannelSwitch(int nErrorCode, eDeviceCode eDevc, eMotionDirection eMdir, ushort unValueADC) //Die Methode wird aufgerufen sobald die Kanäle gelesen wurde
        {
        }

        public void OnValRec_DeviceEnabled(int nErrorCode, eDeviceCode eDevc, bool bEnabled)
        {
            if (true == bEnabled)
            {
                // UseActiveModus is later reported by DeviceSwitchModeGet, and the checkbox shows
                // the same state.
                CheckBoxAktivModus.CheckState = CheckState.Checked;
                UseActiveModus = true;
            }
            else
            {
                CheckBoxAktivModus.CheckState = CheckState.Unchecked;
                UseActiveModus = false;
            }
        }

        
        public void OnValRec_OperationOnLevel(int nErrorCode, eDeviceCode eDevc, eKindOfThreshold eKot, eMotionDirection eMdir, ushort unValueADC) 
        {
        }


        public void OnValRec_OperationLevel(int nErrorCode, eDeviceCode eDevc, eKindOfThreshold eKot, eMotionDirection eMdir, ushort unValueADC) //Die Methode wird aufgerufen sobald der Arbeitsbereich gelesen wurde
        {
            // Only high-level thresholds are stored. Other kinds of threshold and other directions
            // are not kept.
            if (eKot == eKindOfThreshold.HiLevelThreshold)
            {
                switch (eMdir)
                {
                    case eMotionDirection.CH1_CLOSE:
                        ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH1 = (short)unValueADC;
                        // X2 gives at least two hex digits; for example 0x3FF is logged as
                        // "0x3FF".
                        m_oLog.Log("HiCloseLateral working range received: 0x" + unValueADC.ToString("X2"));
                        break;

                    case eMotionDirection.CH1_OPEN:
                        ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH1 = (short)unValueADC;
                        m_oLog.Log("HiOpenLateral working range received: 0x" + unValueADC.ToString("X2"));
                        break;

                    case eMotionDirection.CH2_CLOSE:
                        ACTIVE_PROG.ObereArbeitsbereichSchwelle_ZU_CH2 = (short)unValueADC;
                        m_oLog.Log("HiCloseSpitz working range received: 0x" + unValueADC.ToString("X2"));
                        break;

                    case eMotionDirection.CH2_OPEN:
                        ACTIVE_PROG.ObereArbeitsbereichSchwelle_AUF_CH2 = (short)unValueADC;
                        m_oLog.Log("HiOpenSpitz working range received: 0x" + unValueADC.ToString("X2"));
                        break;
                }
            }
        }

        public void OnValRec_OpenHiLevel(int nErrorCode, eDeviceCode eDevc, ushort unValue) //Die Methode wird aufgerufen sobald der Hi Level Arbeitsbereich gelesen wurde
        {
          
             m_oLog.Log("OpenHiLevel received: " + unValue.ToString("X2"));                    
        }

        /// <summary>
        /// Same pattern as the other timers, for MyoUmschaltZeit and ACTIVE_PROG.MyoUmschaltzeit,
        /// which RemoteControl queries return through MyoTimerLongCoCoGet.
        /// </summary>
        public void OnValRec_MyoTimerLongCoCo(int nErrorCode, eDeviceCode eDevc, ushort unValue)
        {
            Editors.Reset();
            foreach (GARMENIXEdBASE Editor in Editors) 
            {  
                if (Editor.Name == "EdGARMENIXCustomizing")
                {  
                    if (Editor.SwitchMatrix != null)  
                    {
                        string newTimeString;
                        if (unValue < 0)
                        {
                            newTimeString = "Off";
                        }
                        else
                        {   
                            double dTmp = ConvertFractionalValueToDouble((short)unValue);
                            newTimeString = dTmp.ToString("F2", CultureInfo.CurrentCulture);                        
                            Editor.SwitchMatrix.SuspendLayout();
                            Editor.SwitchMatrix.MyoUmschaltZeit.Text = newTimeString;
                            Editor.SwitchMatrix.ResumeLayout();
                        }
                        ACTIVE_PROG.MyoUmschaltzeit = (short)unValue;
                    }
                }                    
            }                        
        }
        
        public void OnValRec_AutoTimer(int nErrorCode, eDeviceCode eDevc, ushort unValue)
        {
        }

        public void OnValRec_DeviceProgramNo(int nErrorCode, eDeviceCode eDevc, ushort unValue)
        {
        }


        public void OnValRec_EventLevel(int nErrorCode, eChannel eChannel, ushort unValue)
        {
            // Any channel other than CH1 is stored as CH2.
            if (eChannel == eChannel.CH1)
            {
                ACTIVE_PROG.Schwelle_2u4CH1 = (short)unValue;
            }
            else
            {
                ACTIVE_PROG.Schwelle_2u4CH2 = (short)unValue;
            }
            // The ADC value first goes onto the ADC2Voltage scale. The next step maps 1.8 on that
            // scale to 255, so 0.9 becomes 127.5, which the int cast truncates to 127.
            double d = ((double)unValue - ACTIVE_PROG.ADC2Voltage_Offset) * ACTIVE_PROG.ADC2Voltage_Factor;
            d *= (255d/1.8);
				// Set other Editors  
            Editors.Reset();
            foreach (GARMENIXEdBASE Editor in _oGarmenixEditors)
            {
                // Only the other editors' MyoBoy trackers get the new event threshold; this
                // editor's tracker is skipped.
                if(Editor != null && Editor != this && Editor._oMyoBoy != null)
                {
                    Editor._oMyoBoy.TrackerValueByChannelAndThresholdSet((int)eChannel,MyoBoy.eKindOfThreshold.EventThreshold,(int)d);
                }
            }
        }
        
        /// <summary>
        /// Same conversion and spreading as OnValRec_EventLevel, but for the CoCo thresholds and
        /// the CoCoThreshold tracker.
        /// </summary>
        public void OnValRec_CocoLevel(int nErrorCode, eChannel eChannel, ushort unValue)
        {
            if (eChannel == eChannel.CH1)
            {
                ACTIVE_PROG.CocoSchwelleCH1 = (short)unValue;
            }
            else
            {
                ACTIVE_PROG.CocoSchwelleCH2 = (short)unValue;
            }
            double d = ((double)unValue - ACTIVE_PROG.ADC2Voltage_Offset) * ACTIVE_PROG.ADC2Voltage_Factor;
            d *= (255d/1.8);

				// Set other Editors  
            Editors.Reset();
            foreach (GARMENIXEdBASE Editor in _oGarmenixEditors)
            {
                if(Editor != null && Editor != this && Editor._oMyoBoy != null)
                {
                    Editor._oMyoBoy.TrackerValueByChannelAndThresholdSet((int)eChannel,MyoBoy.eKindOfThreshold.CoCoThreshold,(int)d);
                }
            }
        }
          
        public void OnWriteCommandFinished(int nErrorCode, eFAPICommands eCmd)
        {
            if (0 == nErrorCode)
            {
                // Clearing WriteTMEMPending tells code that waits on a TMEM write that it has
                // finished. A failed write leaves the flag set.
                if (eFAPICommands.TMEMWriteGet == eCmd)
                    WriteTMEMPending = false;
                // Setting the value to 1 ends the wait loop in btnSetFactoryDefaults_Click. A
                // failed reset command leaves that loop waiting until it times out.
                if (eFAPICommands.DefaultParameterLoad == eCmd)
                    FactoryResetPending = 1;
            }
            // The log line is written for failed and successful writes alike.
            m_oLog.LogWithTime("Write Command finished: Cmd=" + eCmd.ToString() + " Error code=" + nErrorCode.ToString(), eLogLevel.eLL_DEBUG);
        }

        public void StartMyoViewTimer()
        {
            // Sets a 10 ms tick interval before the timer starts.
            MyoViewTimer.Interval = 10;
            MyoViewTimer.Start();
        }

        public void btnSetFactoryDefaults_Click(object sender, EventArgs e)
        {
            FrmSafetyCritical frm = new FrmSafetyCritical(SafetyCriticalDialogType.SingleOK);
            // GetTranslation gets a text number and the English fallback for each dialog string.
            frm.MessageText = GetTranslation(2074,"You are attempting to make <Factory Reset>, which puts the prosthesis into factory delivery state." +                                                   Environment.NewLine + "All custom data in the prostesis will be lost! (Press <Cancel> to abort!");
            frm.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            frm.OKButtonText = GetTranslation(5004, "Factoy Reset");
            frm.CancelButtonText = GetTranslation(5005,"Cancel");
            frm.CustomHeaderText = GetTranslation(2075, "CAUTION: Factory Reset");
            frm.AutoSize = true;
            frm.SetBounds(100,100,500,250);
            frm.AutoSize = true;
            bool bModal = frm.Modal;
            frm.ShowInfoButton = false;
            DialogResult dr = frm.ShowDialog();
            if (dr == DialogResult.OK)
            {
                Crypto c = new Crypto();
                // Before the reset, a TMEM record is written that names the user, the company, the
                // program key, the time and "Factory Reset" as the program name.
                UserNameOfTMEM = c.DecryptPwd(encryptedUserName);
                ProgKeyOfTMEM = ACTIVE_PROG.KeyName;
                ProgramNameOfTMEM = "Factory Reset";
                DatetimeOfTMEM = DateTime.Now.ToString();
                CompanyNameOfTMEM = CompanyNameNow;    
                WriteUnicodeStringToTMEM(UserNameOfTMEM,CompanyNameOfTMEM,ProgKeyOfTMEM,DatetimeOfTMEM,ProgramNameOfTMEM);
                // The UI thread sleeps for 2 s between writing the record and sending the reset,
                // and handles no messages during that time.
                Thread.Sleep(2000);
                _oAPScom.ResetToFactoryDefaults();
                // from this moment no communication with prothesis may be performed, 
                // because you have to wait for the connection to become reestablished
                FactoryResetPending = 2;
                int nWaitTimeOut = 100;     // passes of at least 50 ms: 5 s for the answer
                // OnWriteCommandFinished sets the flag to 1 when DefaultParameterLoad succeeds.
                // Each pass lets callbacks run and then sleeps 50 ms.
                while (FactoryResetPending > 1)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                    if (0 > --nWaitTimeOut)
                    {
                        m_oLog.LogWithTime("Factory reset timed out!", eLogLevel.eLL_ALL);
                        // On timeout the customizing flags are left set and no tab switch is
                        // requested.
                        return;
                    }
                }
                //reset values so that the software will read the matrix from the prosthesis, once it is connected
               IsCustomizedSteuermethode = false;
               IsCustomizedUmschaltmethode = false;
               // Clearing both flags and switching to the connection tab makes the matrix be read
               // again from the prosthesis after it reconnects.
               OnTabSwitchRequest(new MELTAZA.ELNOREN.Editors.TabSwitchRequestedEventArgs("EdGARMENIXConn"));
            }
        }
                  
        #endregion
        #region Mensch_Maschine_Verschrauben

        /// <summary>
        /// Assigning a control stores it and attaches the neutral position change handler to its
        /// SelectedItemChanged event. Assigning null only stores null.
        /// </summary>
        public DomainUpDown NeutalPosTimer
        {
            set
            {
                _oNeutalPosTimer = value;
                if (_oNeutalPosTimer != null)
                    _oNeutalPosTimer.SelectedItemChanged += new EventHandler(NeutralUmschaltZeit_SelectedItemChanged);
            }
            get { return _oNeutalPosTimer; }
        }
         #endregion                                                           
    }
}
