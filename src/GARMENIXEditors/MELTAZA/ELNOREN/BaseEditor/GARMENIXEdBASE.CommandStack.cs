/*
 * Handles the communication layer's callbacks for this editor base class and turns streamed device
 * data into what the editor shows. When a command stack step completes, the next-stack handler
 * requests hand device info and then reconciles the program read from the prosthesis with the one
 * in the in-memory database. A dialog lets the user keep either program or disconnect. Dump blocks
 * fill shared fields (signals, battery, matrix state, error bits) that the draw handler later
 * pushes to the gauges, the switch matrix and the error pop-up. The same dump handler also packs
 * samples into the shared EMG write buffer.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.Galmevia.OBComParser;
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.RalleRex;
using MELTAZA.Galmevia.GARMENIX;
using MELTAZA.Galmevia.GARMENIX.MYOGRAPH;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ZalmeZa;

namespace MELTAZA.ELNOREN.BaseEditor
{
	public partial class GARMENIXEdBASE : BaseTab, ICustomComLayer, ICommonCustomComLayer, IFapiValueExchange
	{
		#region common implementation for upper layer communication ==========================================================
		#region private _oAPScom_OnStackProceeding
		private void _oAPScom_OnStackProceeding(object sender, OnStackProceedingEventArgs oEventArgs)
		{
		}
		#endregion
		#region private _oAPScom_OnNextStack
		


		/// <summary>
		/// Runs after each command stack step, with nPreviousCmdStack naming the step that just
		/// ended. The steps chain: finishing the register preparation requests hand device info,
		/// and finishing device info runs the program reconciliation below.
		/// </summary>
		private void _oAPScom_OnNextStack(object sender, int nPreviousCmdStack)
		{
			// OnErrorReceived sets this flag. It is not cleared here, so while it stays set each
			// finished stack step starts the factory-reset message again.
			if(bFactoryResetRequested)
				MakePostMessage_FactoryReset.Start();

			if (nPreviousCmdStack == (int)eKindOfCmdStack.PREPARE_REGISTERS_BEFORE_DUMP)    
				_oAPScom.DeviceInfoGet (eDeviceCode.HAND) ;

			if (nPreviousCmdStack == (int)eKindOfCmdStack.DEVICEINFO_GET) 
			{
				// The direct cast throws if the current tab is some other BaseTab type. A null tab
				// simply skips the control re-enable.
				GARMENIXEdBASE pGARMENIXEd = (GARMENIXEdBASE) CurTab ;
				if (pGARMENIXEd != null)
				{ 
					if (pGARMENIXEd.IsCustomizing || pGARMENIXEd.IsSetup || pGARMENIXEd.IsMyoTest) 
					{
						if (pGARMENIXEd.Visible)
						{
							pGARMENIXEd.EnableControlsByConnectionstateChanged (true);
						}
					}
				}  

				// For these two device-info values, AlternateProgram is 0 only when the hand is
				// the sole device present. Any other device combination, like any other device
				// type, gets 1. The value 255 is left as it is in both branches.
				if (_oAPScom.DeviceInfoHAND == eDeviceInfo.IS_MYOBOY_4 || _oAPScom.DeviceInfoHAND == eDeviceInfo.IS_MYOBOY_SIXTEEN ) 
				{
					if (_oAPScom.DevicePresenceHand && !_oAPScom.DevicePresenceElbow && !_oAPScom.DevicePresenceFlexor && !_oAPScom.DevicePresenceHumeralRotator && !_oAPScom.DevicePresenceRotator)
					{
						  AlternateProgram = 0; 
						  m_oLog.LogWithTime("Using Michelangelo only", eLogLevel.FULL); 
					}
					else        
					{
						if(AlternateProgram == 255)
						{
							// User has cancelled selection
							m_oLog.LogWithTime("Quitting connection because GetDefaultProgram=" + AlternateProgram.ToString(), eLogLevel.FULL);
						}
						else
						{ 
								AlternateProgram = 1; 
								m_oLog.LogWithTime("GetDefaultProgram=" + AlternateProgram.ToString(), eLogLevel.FULL); 
						}
					}
				}
				else
				{
					if(AlternateProgram == 255)
					{
						// User has cancelled selection
						m_oLog.LogWithTime("Quitting connection because GetDefaultProgram=" + AlternateProgram.ToString(), eLogLevel.FULL);
					}
				    else
				    {
						AlternateProgram = 1; 
						m_oLog.LogWithTime("GetDefaultProgram=" + AlternateProgram.ToString(), eLogLevel.FULL); 
				    }
				}

				// Wait for a second to wait EMG Boy to stabilize

				Thread.Sleep(1000);

				// Must run before SetActiveProgramToDataBlob so that ACTIVE_PROG holds the values
				// just read from the device rather than older ones.
				UpdateOBProgramFromCommunicationValues(); // Important to get current profile values in the first place

				SetActiveProgramToDataBlob();

				// Format template for the mismatch dialog. Arguments {0} to {3} are filled in
				// order from nDistance, nCompHead, nCompBody and nCountFav, {4} and {5} from the
				// current program name and its timestamp, and {6} from the program name stored in
				// TMEM.
				string strInfo = "{4} program is found in database ({5})" + Environment.NewLine +
					" than in the prosthesis ({6})!" + Environment.NewLine +
					Environment.NewLine +
					"# of mismatches at Main-Setup = {0}" + Environment.NewLine +
					"# of mismatches at Switchmatrix = {1}" + Environment.NewLine +
					"# of mismatches at Timers = {2}" + Environment.NewLine +
					"# of mismatches at Minor-Setup = {3}" + Environment.NewLine +
					Environment.NewLine +
					"Would you like to keep and use the program of the prosthesis ?" + Environment.NewLine +
					Environment.NewLine +
					"<Yes> uses the prosthesis program and replaces the database," + Environment.NewLine +
					"<No> uses the database program and replaces the prosthesis";
				string strTemp;
				// The same Crypto instance is reused later to decrypt the user name stored for
				// TMEM.
				Crypto pCrypto = new Crypto();
		    
				try
				{
					// Read all data and save it to the in-memory DataBlob for later use
					strTemp = "";
					// Each lookup is guarded by an existence check, so a missing key leaves the
					// previous *Now value in place. Only an exception from the data blob reaches
					// the catch, which logs whatever was collected so far.
					if (MyDataBlob.StateValueExists("uName"))
					{
						strTemp = (string)MyDataBlob.GetStateValue("uName", "");
					}

					// The state value "uName" is stored encrypted. If it is absent, an empty
					// string is decrypted.
					UserNameNow = pCrypto.DecryptPwd(strTemp);
					DatetimeNow = DateTime.Now.ToString();
					ProgKeyNow = ACTIVE_PROG.KeyName;
					ProgramNameNow = ACTIVE_PROG.InternalProgramName;
					if (MyDataBlob.ParentValueExists(ParentDataLevel.Job, "CustomersJobRef"))
					{
						// i.e. Customers Ref#
						strTemp = (string)MyDataBlob.GetParentValue(ParentDataLevel.Job, "CustomersJobRef"); 
					}            
					if (MyDataBlob.ParentValueExists(ParentDataLevel.Account, "CompanyName"))
					{
						CompanyNameNow = (string)MyDataBlob.GetParentValue(ParentDataLevel.Account, "CompanyName");
					}
					if (MyDataBlob.ParentValueExists(ParentDataLevel.Patient, "LastName")) 
					{
						PatientNameNow = (string)MyDataBlob.GetParentValue(ParentDataLevel.Patient, "LastName");
					}
					if (MyDataBlob.RecentJobBlob.JobValueExists("BluetoothName"))
					{
						BluetoothNameNow = (string)MyDataBlob.RecentJobBlob.GetJobValue("BluetoothName", "");
					}
					if (MyDataBlob.RecentJobBlob.JobValueExists("BluetoothAddress"))
					{
						strTemp = (string)MyDataBlob.RecentJobBlob.GetJobValue("BluetoothAddress", "");
					}
				}
				catch
				{
					m_oLog.LogWithTime("MyDataBlob did not return all data properly:" +
						Environment.NewLine + "Company Name=" + CompanyNameNow +  
						Environment.NewLine + "Patient Name=" + PatientNameNow +
						Environment.NewLine + "BluetoothNameOfTMEM=" + BluetoothNameNow +
						Environment.NewLine + "BluetoothIDOfTMEM=" + BluetoothIDNow + 
						Environment.NewLine + "User Name=" + UserNameNow, eLogLevel.ERROR);
				}

				// TMEM is treated as empty when every one of the first MAX_FAVORITE_PROGS bytes is
				// 0xFF. For example, with three favourites and bytes FF FF 07, it is not empty.
				if (TMEM_IsAlreadyRead)
		        {
					bool bTmemIsEmpty = true;
					for(int i=0;i<MAX_FAVORITE_PROGS;i++)
					{
						if(byReadTMEMArray[0+i]!=(byte)0XFF)
						{
							bTmemIsEmpty = false;

							break;
						}
					}


					// Bug 1878: Especially when connection to a new prosthesis is done, the TMEM always contains previous user name.
		            if(bTmemIsEmpty)
		            {
						// An empty TMEM is initialised with the current user, company, program and
						// time, and the handler returns without comparing programs. The read flag
						// is cleared, so a later pass does not treat this content as read.
						TMEM_IsAlreadyRead = false;

		                DatetimeOfTMEM = DateTime.Now.ToString();

						try
						{
							// Read all data and save it to the in-memory DataBlob for later use
							if (MyDataBlob.StateValueExists("uName"))
							{
							    encryptedUserName = (string)MyDataBlob.GetStateValue("uName", "");
							}
						}
						catch
						{
							m_oLog.LogWithTime("uName not available", eLogLevel.ERROR);
						}

						try
						{
							if (MyDataBlob.ParentValueExists(ParentDataLevel.Account, "CompanyName"))
							{
								CompanyNameOfTMEM = (string)MyDataBlob.GetParentValue(ParentDataLevel.Account, "CompanyName");
							}
							if (MyDataBlob.ParentValueExists(ParentDataLevel.Patient, "LastName")) 
							{
								PatientNameOfTMEM = (string)MyDataBlob.GetParentValue(ParentDataLevel.Patient, "LastName");
							}
							if (MyDataBlob.RecentJobBlob.JobValueExists("BluetoothName"))
							{
								BluetoothNameOfTMEM = (string)MyDataBlob.RecentJobBlob.GetJobValue("BluetoothName", "");
							}
							if (MyDataBlob.RecentJobBlob.JobValueExists("BluetoothAddress"))
							{
								BluetoothIDOfTMEM = (string)MyDataBlob.RecentJobBlob.GetJobValue("BluetoothAddress", "");
							}
						}
						catch
						{
							m_oLog.LogWithTime("GetParentValue or RecentJobBlob not available", eLogLevel.ERROR);
						}

						UserNameOfTMEM = pCrypto.DecryptPwd(encryptedUserName);
						ProgKeyOfTMEM = ACTIVE_PROG.KeyName;
						ProgramNameOfTMEM = ACTIVE_PROG.InternalProgramName;
						// CompanyNameOfTMEM is overwritten here with the value gathered earlier,
						// so the lookup a few lines above only matters when the company lookup
						// succeeds in both places.
						CompanyNameOfTMEM = CompanyNameNow;       

						WriteUnicodeStringToTMEM(UserNameOfTMEM, CompanyNameOfTMEM, ProgKeyOfTMEM, DatetimeOfTMEM, ProgramNameOfTMEM);
		                m_oLog.LogWithTime("TMEM initialized", eLogLevel.ERROR);

		                return;
		            }

					// Splits the unicode text read from TMEM back into the five fields that
					// WriteUnicodeStringToTMEM stores, in the same order.
					ConvertTMEMUnicodeString(out UserNameOfTMEM, out CompanyNameOfTMEM, out ProgKeyOfTMEM, out DatetimeOfTMEM, out ProgramNameOfTMEM);
					m_oLog.LogWithTime("TMEM data:" +
						Environment.NewLine + "Company Name=" + CompanyNameOfTMEM +
						Environment.NewLine + "BluetoothNameOfTMEM=" + BluetoothNameNow +
						Environment.NewLine + "BluetoothIDOfTMEM=" + BluetoothIDNow + 
						Environment.NewLine + "User Name=" + UserNameOfTMEM, eLogLevel.ERROR);
		            
					// Check the difference between the program in the myoboy and the stored program locally
					byte nCompHead=0;
					byte nCompBody=0;
					byte nDistance=0;
					byte nCountFav=0;
					// The four counters are filled by reference and used only in the dialog text.
					// nRes alone decides the branch below.
					int nRes = CompareActiveProgramToTempProgram(ref nCompHead, ref nCompBody, ref nDistance, ref nCountFav);

					// A result of 15 or a new task skips the dialog and goes straight to the
					// myo-test tab, without copying either program.
					if (nRes==15 || IsNeueAufgabe)
					{	// Wenn die Programme unterschiedlich sind und keine Datenbank geladen wurde
						// Wenn es ein neuer Datensatz vom Datentool kommt
						try
						{
							OnTabSwitchRequest(new TabSwitchRequestedEventArgs("EdGARMENIXMyoTest"));
						}
						catch
						{
							m_oLog.LogWithTime("Datastation exception at switching to EdGARMENIXMyoTest ", eLogLevel.ERROR);
						}
					}
					else
					{
						// An empty TMEM timestamp skips the dialog and only logs.
						// Convert.ToDateTime parses it with the current culture, the same culture
						// in which DateTime.Now.ToString() wrote it.
						if(DatetimeOfTMEM.Length>0)
						{
							DateTime datum = System.Convert.ToDateTime(DatetimeOfTMEM);
							if(!IsNeueAufgabe)
							{ // Im normalem Betrieb, ohne neue Aufgabe

								// Text code 1038 is looked up with the built-in English template
								// as the second argument. The looked-up text must keep the same
								// {0} to {6} placeholders, or string.Format will throw.
								strInfo = GetTranslation(1038, strInfo);
								strInfo = string.Format(strInfo, nDistance, nCompHead, nCompBody, nCountFav,
									ProgramNameNow, ACTIVE_PROG.DateAndTime.ToString(),
									ProgramNameOfTMEM, datum.ToString());
								
								string strCaption = GetTranslation(5017, "HINWEIS");

								// DefaultDesktopOnly shows the box on the default desktop, not
								// parented to this window. Yes, No and Cancel each lead to a
								// different connection outcome below.
								DialogResult result = MessageBox.Show(strInfo, strCaption, 
									MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1
									,MessageBoxOptions.DefaultDesktopOnly);

								if (result == DialogResult.Yes)
								{     
									// Yes keeps the prosthesis program. It takes the TMEM
									// timestamp and is copied into TEMP_PROG, so TEMP_PROG now
									// matches the device.
									ACTIVE_PROG.DateAndTime = datum;
									CopyACTIVE_PROGtoTEMP_PROG();
									try
									{
										ConnectionProgressBar.Visible  = false;
										TabSwitchRequestedEventArgs oTabSwitchRequestedEventArgs = new TabSwitchRequestedEventArgs("EdGARMENIXMyoTest");
										OnTabSwitchRequest(oTabSwitchRequestedEventArgs);
									}
									catch
									{
										m_oLog.LogWithTime("Datastation exception at switching to EdGARMENIXMyoTest ", eLogLevel.ERROR);
									}

								} 
								else if(result == DialogResult.No)
								{
									// No restores the database copy into ACTIVE_PROG and pushes it
									// into the communication values before the switch-matrix
									// buffer is rebuilt.
									CopyTEMP_PROGtoACTIVE_PROG();
									RefreshCommunicationValuesFromOBProgram();
									int nColumns = 7;
									int nRows    = 2;

									if( _oAPScom.Buffer.byaSTM == null )
									  return;

									int count = 0;
									// Flattens the 7x2 transition matrix row by row into byaSTM. A
									// zero entry becomes its column index j, and any other entry
									// is decreased by one. For example, a row of [0, 3] is written
									// as bytes 0 and 2.
									for (int i = 0; i < nColumns; i++)
									{
										for (int j = 0; j < nRows; j++)
										{										
											if(ACTIVE_PROG.TransitionMatrix[i, j] == 0)
												_oAPScom.Buffer.byaSTM[count++] = (byte)j;
											else
											  _oAPScom.Buffer.byaSTM[count++] = (byte)(ACTIVE_PROG.TransitionMatrix[i, j] - 1);
										}									
									}

									// A copy is kept so that later edits to
									// ACTIVE_PROG.TransitionMatrix do not change
									// dTransitionMatrix.
									dTransitionMatrix = (int[,])ACTIVE_PROG.TransitionMatrix.Clone();

									// The full write to the device is started only right after a
									// first connect or a reconnect. In other run modes, only the
									// local program and buffer are changed.
									if (GARMENIXRunMode == GARMENIXModeRunStatus.IsFirstlyConnected || GARMENIXRunMode == GARMENIXModeRunStatus.IsReconnected)
									{
										MakePostMessage_WriteStackAll.Start();
										ConnectionProgressBar.Visible  = true;
									}
									m_oLog.LogWithTime("Using data from job", eLogLevel.FULL);
								}
								else
								{
									// Cancel disconnects and returns to the connection tab. The
									// second argument false is passed to the tab-switch request.
									_oAPScom.Disconnect();
									try
									{
										OnTabSwitchRequest(new TabSwitchRequestedEventArgs("EdGARMENIXConn", false));
									}
									catch
									{
										m_oLog.LogWithTime("Datastation exception at switching to EdGARMENIXConn ", eLogLevel.ERROR);
									}
									m_oLog.LogWithTime("User have chosen to disconnect ", eLogLevel.FULL);
								}
							}
							else
							{ // Bei neuer Aufgabe

								strInfo = string.Format(strInfo, nDistance, nCompHead, nCompBody, nCountFav,
									"older", TEMP_PROG.DateAndTime, ACTIVE_PROG.DateAndTime);
							}
						}
						else
						{
							m_oLog.LogWithTime("DatetimeOfTMEM.Length == 0:", eLogLevel.ERROR);
						}
		            }
				}
				else	
				{
					m_oLog.LogWithTime("TMEM was not read", eLogLevel.ERROR);
				}
			}
		}
		#endregion   
		#region private _oAPScom_OnStackFinished
		/// <summary>
		/// Called when a whole command stack ends. On a successful factory reset it returns true
		/// without running StateMachineEx. Every other path returns false after calling
		/// StateMachineEx.
		/// </summary>
		private bool _oAPScom_OnStackFinished(object sender, OnStackFinishedEventArgs oEventArgs)
		{
			ConnectionProgressBar.Visible  = false;

			eKindOfCmdStack nKindOfCmdStack = (eKindOfCmdStack)oEventArgs.m_nKindOfCmdStack;

			// Any command in the stack that did not succeed counts as failure. The command buffer
			// is cleared and the link dropped, and StateMachineEx still runs afterwards.
			if( oEventArgs.m_nCmdsSucceeded != oEventArgs.m_nCmdCount )
			{
				// Stack failed - e.g. due to password protection - reset internal command buffer
				_oAPScom.StackInitialize();
				_oAPScom.Disconnect();
			}
			else
			{
				if( nKindOfCmdStack == eKindOfCmdStack.FACTORY_RESET ) 
				{
					// Both channel transformers are zeroed and the active program is marked active
					// again after the reset.
					_oTransformerCH1.ADC = _oTransformerCH2.ADC = 0;
					ACTIVE_PROG.IsActive = true; // RR-Activation
					
					return true;
				}

				if( nKindOfCmdStack == eKindOfCmdStack.WRITE_SWITCH_MATRIX )
				{
					SteuerCustomValuesChangedthisLocal = true; 
					// Only when the current tab's code is 1 does a completed switch-matrix write
					// move on to the myo-test tab.
					if( CurTab.TabCode== 1)
					{
						try
						{
						  TabSwitchRequestedEventArgs oTabSwitchRequestedEventArgs = new TabSwitchRequestedEventArgs("EdGARMENIXMyoTest");
						  OnTabSwitchRequest(oTabSwitchRequestedEventArgs);
						}
						catch
						{
							m_oLog.LogWithTime("Datastation exception at switching to EdGARMENIXMyoTest ", eLogLevel.ERROR);
						}
					}
				} 
			}

			ConnectionProgressBar.Visible  = false;
			
			StateMachineEx();
			
			return false;
		}
		#endregion

		#region inherited from ICommonCustomComLayer::SaveLastBluetoothDevice   
	    /// <summary>
	    /// Only logs the device name and address. The values are not stored by this method.
	    /// </summary>
	    public void LastBluetoothDeviceSave(string strLastBTDeviceName, string strLastBTDeviceAddress)
		{
			m_oLog.LogWithTime("Saving last used bluetooth device: Name=" + strLastBTDeviceName +
					   " BT-Address=" + strLastBTDeviceAddress, eLogLevel.SERVICE);
		}
		#endregion  

		#region inherited from ICommonCustomComLayer::CmdFeedbackReceived
	    public void CmdFeedbackReceived(FeedbExpected oFeedback)
		{
			m_oLog.Log("CmdFeedbackReceived: size=" + oFeedback.FeedbSize.ToString());
		}
		#endregion   
		#endregion
	
		protected override void OnControlAdded(ControlEventArgs e)
	    {
            base.OnControlAdded (e);
	    }

		/// <summary>
		/// Called to refresh the display from the fields last filled by ValidDumpDataBlockReceived.
		/// The gauge and matrix updates run only while this tab is visible, but the error check
		/// below runs regardless.
		/// </summary>
		protected override void OnDrawInfo()
		{
			#region EMG-Data Transformation
				GARMENIXEdBASE pTargetTab = this;
				if(pTargetTab != null && pTargetTab.Visible)
				{
					if (pTargetTab.IsCustomizing || pTargetTab.IsSetup || pTargetTab.IsMyoTest) 
					{
						// Passes the latest scaled channel values and the shared velocity value to
						// the MyoBoy display and the channel transformers.
						pTargetTab.SignalFromDumpData(nSignal1, nSignal2, BaseTab.DumpedVelocityNaddelValue);

						if (pTargetTab.BuMatrixState != null)
						{
                            pTargetTab.BuMatrixState.ImageIndex = nState;
						}
					}

					pTargetTab.BatteryStateCtrlValue = nBattState;
					if (pTargetTab._oBatteryStateCtrl != null)
					{
						pTargetTab._oBatteryStateCtrl.Set_ToolTip = strBatteryStatus + " " + nBattState.ToString() + "%";
					}

					SetGUIEventToGUIMatrix(MyoGraph.IconIndex);

					SetMatrixStateToGUIMatrix();

					// Updates the working-range gauge chosen by the direction nibble, using the
					// latest bar value from the dump.
					ArbeitsbereichCtrl(HandFarbeDirectionNibble, _nHABALK);
				}
			#endregion
			#region Error Dump
			if(!ErrorIsActive)
			{    
				// Check for active errors
				// XOR für alle errors
				byte errdump = (byte)((LastErrorDump^ErrorDump)&ErrorDump);
				
				string strText = ""; 
				
				// Error occured -> Dump toggeted Error Nibble
				if (errdump != 0)
				{
					// The current bits become the baseline and ErrorDump is cleared, so the same
					// error is not reported again until a dump sets it anew.
					LastErrorDump = GARMENIXEdBASE.ErrorDump;
					GARMENIXEdBASE.ErrorDump = 0 ;
					ErrorIsActive = true;
					
					// Each set bit adds one line of text from ErrorDumpText, taken at the same
					// index as its mask in ErrorDumpBitmask. Several lines can appear together.
					if((errdump & ErrorDumpBitmask[(int)eErrorBitNo.ERRORBIT_ACCUVOLTAGE])>0) //AccuVoltageLower10DauerNot
						strText = strText + ErrorDumpText[(int)eErrorBitNo.ERRORBIT_ACCUVOLTAGE] + Environment.NewLine;

					if((errdump & ErrorDumpBitmask[(int)eErrorBitNo.ERRORBIT_ACCUMINIMUMTIME])>0) // AccuVoltageLower10DauerNot
						strText = strText + ErrorDumpText[(int)eErrorBitNo.ERRORBIT_ACCUMINIMUMTIME] + Environment.NewLine;

					if((errdump & ErrorDumpBitmask[(int)eErrorBitNo.ERRORBIT_WRONGROM])>0) // WrongROM
						strText = strText + ErrorDumpText[(int)eErrorBitNo.ERRORBIT_WRONGROM] + Environment.NewLine;

					if((errdump & ErrorDumpBitmask[(int)eErrorBitNo.ERRORBIT_SWITCHMATRIX])>0)// Switchmatrix
						strText = strText + ErrorDumpText[(int)eErrorBitNo.ERRORBIT_SWITCHMATRIX] + Environment.NewLine;

					if((errdump & ErrorDumpBitmask[(int)eErrorBitNo.ERRORBIT_MUSWARNING])>0)
						strText = strText + ErrorDumpText[(int)eErrorBitNo.ERRORBIT_MUSWARNING] + Environment.NewLine;

					if((errdump & ErrorDumpBitmask[(int)eErrorBitNo.ERRORBIT_HARDWAREFAIT])>0)
						strText = strText + ErrorDumpText[(int)eErrorBitNo.ERRORBIT_HARDWAREFAIT] + Environment.NewLine;

					if((errdump & ErrorDumpBitmask[(int)eErrorBitNo.ERRORBIT_PROGRAMMING])>0)
						strText = strText + ErrorDumpText[(int)eErrorBitNo.ERRORBIT_PROGRAMMING] + Environment.NewLine;

					if((errdump & ErrorDumpBitmask[(int)eErrorBitNo.ERRORBIT_UNKNOWNERROR])>0)
						strText = strText + ErrorDumpText[(int)eErrorBitNo.ERRORBIT_UNKNOWNERROR] + Environment.NewLine;

					m_oLog.Log("Error dump: " + strText);


					// ErrorIsActive is set back to false before the modal dialog opens, so the
					// guard covers only the text building.
					ErrorIsActive = false;
					ShowErrorDump(strText);
				}
			}
			#endregion
		}
		/// <summary>
		/// Only shows the dump while the control is visible. The graphics object is created just
		/// for the overload call, and any exception from it is swallowed.
		/// </summary>
		private void ShowErrorDump(string errortext)
		{
			if(Visible)
			{
				try
				{
					Graphics g =this.CreateGraphics();
					this.ShowErrorDump(g, errortext);
					g.Dispose();
				}
				catch(Exception exc)
				{
				}
			}
		}
		/// <summary>
		/// The Graphics argument is not used. The method shows the status text modally, then stops
		/// the dump and copies the text to the clipboard. It always returns 1.
		/// </summary>
		public int ShowErrorDump(Graphics g, string errortext)
		{
			string strError = "DEVICE STATUS CODE: " + Environment.NewLine;
			strError += this.GetErrorArray();

			string finishup_hint = GetTranslation(5020, "Please switch off prosthesis and try again!");

			string strComp = errortext + Environment.NewLine + finishup_hint + Environment.NewLine + strError;

			MessageBox.Show(strComp, GetTranslation(5017, "Status Informationen!"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

			// Stopping the dump after the message box means no more dump blocks are requested once
			// an error has been shown.
			_oAPScom.DumpStop ((int)eDumpCalledFrom.FROM_ERROR_RECEIVED);

			try
			{
				// The true argument keeps the copied text on the clipboard after the application
				// exits. Clipboard access can fail, for example on a non-STA thread, so failure is
				// only logged.
				Clipboard.SetDataObject(strComp, true);
			}
			catch
			{
				m_oLog.LogWithTime("Clipboard copy failed " + strComp, eLogLevel.ERROR);
			}

			return 1;
		}
		/// <summary>
		/// Reads the device error array and formats it as hex text in records of 33 bytes. The
		/// first byte of a record is the payload length plus one, and the second byte is printed as
		/// a code. The next length bytes are joined with dots.
		/// </summary>
		public string GetErrorArray()
		{ 
			byte aordnung = 0;
			byte arry;
			bool anotendeser24byte= true;
			long idx = 0;
			string wort = "";

			ReadErrorArray();

			while(anotendeser24byte)
			{
				// A first byte of 0 wraps to 255 here and fails the < 32 test, so that record
				// prints nothing. For example, bytes 03 0A 12 34 print "0A 12.34".
				aordnung = (byte)(byReadErrorArray[idx] -1);

				if (aordnung < 32)
				{
					arry = byReadErrorArray[(idx +1)];	
					wort+= arry.ToString("X2") + " ";

					for (int i = 0; i < aordnung; i++)
					{
						string h =string.Format("{0:X2}",byReadErrorArray[(idx + 2 + i)]);

						wort += h;

						if (i + 1 < aordnung) 
						{
							wort += ".";
						}
					}

					wort += Environment.NewLine;
				}

				// The loop ends when the first byte of the next record is 0. The array must
				// therefore hold at least one zero-length record after the last valid one.
				if(byReadErrorArray[(idx +33)]== 0)
				{
					anotendeser24byte = false;
				}
				idx+=33;
			}
			return wort;
		}
		/// <summary>
		/// The low two bits of the nibble pick which of the four gauges shows nValue as a
		/// percentage of NominalApplicationWidth. The high nibble (bits 4 to 7) indexes
		/// SignalsColorMap. For example, nValue 50 with a width of 200 gives 25.
		/// </summary>
		private void ArbeitsbereichCtrl(byte HandFarbeDirectionNibble,int nValue)
        {
			if (IsCustomizing)
			{
				// The mapping is not in order: 0 goes to control 1, 1 to control 3, 2 to control 4
				// and 3 to control 2.
				switch ((HandFarbeDirectionNibble) & 3)
				{
					case 0:
						_owrCtrl1.Value = 100*nValue/NominalApplicationWidth;
						_owrCtrl1.ClrVUinnerFgrd = SignalsColorMap[(HandFarbeDirectionNibble & 240) >> 4];

						break;
					case 1:
						_owrCtrl3.Value = 100*nValue/NominalApplicationWidth;
						_owrCtrl3.ClrVUinnerFgrd = SignalsColorMap[(HandFarbeDirectionNibble & 240) >> 4];

						break;
					case 2:
						_owrCtrl4.Value = 100*nValue/NominalApplicationWidth;
						_owrCtrl4.ClrVUinnerFgrd = SignalsColorMap[(HandFarbeDirectionNibble & 240) >> 4];

						break;
					case 3:
						_owrCtrl2.Value = 100*nValue/NominalApplicationWidth;
						_owrCtrl2.ClrVUinnerFgrd = SignalsColorMap[(HandFarbeDirectionNibble & 240) >> 4];

						break;
				}

				// On a change of direction, the gauge selected by the previous nibble is set to 0,
				// but coloured from the new nibble. The new nibble is then remembered.
				if (OldHandFarbeDirectionNibble != HandFarbeDirectionNibble)
				{
				    nValue = 0;

					switch ((OldHandFarbeDirectionNibble) & 3) 
				    {
				        case 0:
				            _owrCtrl1.Value = 100*nValue/NominalApplicationWidth;
				            _owrCtrl1.ClrVUinnerFgrd = SignalsColorMap[(HandFarbeDirectionNibble & 240) >> 4];
				            break;
				        case 1:
				            _owrCtrl3.Value = 100*nValue/NominalApplicationWidth;
				            _owrCtrl3.ClrVUinnerFgrd = SignalsColorMap[(HandFarbeDirectionNibble & 240) >> 4];
				            break;
				        case 2:
				            _owrCtrl4.Value = 100*nValue/NominalApplicationWidth;
				            _owrCtrl4.ClrVUinnerFgrd = SignalsColorMap[(HandFarbeDirectionNibble & 240) >> 4];
				            break;
				        case 3:
				            _owrCtrl2.Value = 100*nValue/NominalApplicationWidth;
				            _owrCtrl2.ClrVUinnerFgrd = SignalsColorMap[(HandFarbeDirectionNibble & 240) >> 4];
				            break;
				    }
				
				    OldHandFarbeDirectionNibble = HandFarbeDirectionNibble;
				}
				
			}
        }
		/// <summary>
		/// Redraws the switch matrix only while customizing, and only when the dumped state differs
		/// from the last one drawn. The flag is true just for the duration of the call.
		/// </summary>
		private void SetMatrixStateToGUIMatrix()
		{
		    if (IsCustomizing && nState!=_nNewState) 
		    {        
				nStateSetIsReceived = true;
                
		        GARMENIXEdBASE pGARMENIXEd= (GARMENIXEdBASE)CurTab;

				_oSwitchMatrix.SetMatrixStateToGUIMatrix(nState, nStateSetIsReceived);

				nStateSetIsReceived = false;

				Editors.Reset();
		        // The current tab's matrix button is updated only when that tab is a different
		        // GARMENIXEdBASE from this one. This tab's own button was already set in
		        // OnDrawInfo.
		        if (pGARMENIXEd != null && pGARMENIXEd != this && pGARMENIXEd.BuMatrixState != null)			
		        {
		            pGARMENIXEd.BuMatrixState.ImageIndex = (int) nState ;
		        }
		        // Recording the drawn state stops repeat redraws until ValidDumpDataBlockReceived
		        // resets _nNewState to 255.
		        _nNewState = nState; 
		    }
		}
		private void SetGUIEventToGUIMatrix(byte nValue)
		{
		    // Value 255 is skipped, so passing nValue+1 never wraps past 255.
		    if (IsCustomizing && nValue >= 0 && nValue < 255)
		    {
		        _oSwitchMatrix.SetGUIEventToGUIMatrix( (byte)(nValue+1) );
		    }
		}
		public void OnErrorReceived(bool value)
		{ 
			// Only sets the flag. The reset message itself is started in the next-stack handler.
			bFactoryResetRequested = true; // Für: MakePostMessage_FactoryReset.Start();
			m_oLog.LogWithTime("Parameter error from prosthesis -> Factory Reset", eLogLevel.FULL);
		}

		/// <summary>
		/// Parses one dump block into the shared signal, state and error fields and appends one EMG
		/// sample to the shared write buffer.
		/// </summary>
		public void ValidDumpDataBlockReceived(DumpValues oDumpValues)
		{
			// While SizeCounter is positive, blocks are discarded. It counts down, except at 255,
			// which stays put and so discards blocks until the value is changed elsewhere.
			if(MyEditor.SizeCounter>0)
			{
				if(MyEditor.SizeCounter<255)MyEditor.SizeCounter--; 

				return;
			}

			validblockscnt++;
			oDumpValues.Reset();

			int nValue;

			foreach (DumpValue oValue in oDumpValues)
			{
				// A value that is not activated is treated as 0 rather than skipped.
				nValue = (oValue.m_bActivated) ?  oValue.m_nValue : 0 ;

				if (oValue.m_strIdent == "CH1")
				{
                    // Raw ADC minus offset, times the voltage factor and fuscale, truncated to
                    // int. Results above 100 are capped at 100; no lower bound is applied.
                    nSignal1 = (int)((nValue - 
						_oAPScom.ADC2Voltage_Offset) * 
						_oAPScom.ADC2Voltage_Factor * 
						 fuscale);

					if(nSignal1 > 100L)
						nSignal1 = 100;
				}              
				else if (oValue.m_strIdent == "CH2")
				{
					nSignal2 = (int)((nValue - 
						_oAPScom.ADC2Voltage_Offset) * 
						_oAPScom.ADC2Voltage_Factor * 
                        fuscale);

					if(nSignal2 > 100L)
						nSignal2 = 100;
				}
				else if (oValue.m_strIdent == "BATT")
				{
                    // Battery percentage is capped at 100.
                    nBattState = (byte)nValue;  

					if ((byte)nValue <= 100)
					  nBattState = (byte)nValue;
					else
					  nBattState = 100;
				}
				else if (oValue.m_strIdent == "GUIEVENT")
				{   
					nTransition = nValue;
					if (nValue==0) continue;
				}
				else if (oValue.m_strIdent == "MATRIXSTATE")
				{
					if(nState!=nValue)
					{
						nState =(byte) nValue;
						// Setting 255 makes nState differ from _nNewState, which forces
						// SetMatrixStateToGUIMatrix to redraw the matrix on the next draw.
						_nNewState = 255; // 255 heisst hier, da wird nichts gesetzt.
					}
				}
				else if (oValue.m_strIdent == "HANADDEL")
				{
					// The value is read as a signed 16-bit fraction and scaled to hundredths. It
					// is clamped to ±100 only when it is shown.
					BaseTab.DumpedVelocityNaddelValue = (int)(ConvertFractionalValueToDouble((short) nValue) * 100);    
				}
				else if (oValue.m_strIdent == "ERROR")
				{
					ErrorDump = (byte) nValue;
				}
				else if (oValue.m_strIdent == "HABALK")
				{
					_nHABALK = nValue;  
				}
				else if (oValue.m_strIdent == "HADIR")
				{
					HandFarbeDirectionNibble = (byte) nValue; 
				}

			}

		   // Each sample takes 4 bytes: CH1, CH2, CH2 divided by 2/3 (that is, times 1.5), then
		   // the transition. For example, CH2 = 60 gives a third byte of 90. Once a sample no
		   // longer fits, both indices are reset and no sample is written for this block.
		   if (BaseTab._iWriteIndex + 4 < BaseTab._WriteBuffer.Length)
		   {
               int nSig1 = nSignal1 - 50;
               double dele1 = _ele1;

				BaseTab._WriteBuffer[BaseTab._iWriteIndex] = (byte)(nSignal1 );
				_ele1 = BaseTab._WriteBuffer[BaseTab._iWriteIndex];

                int nSig2 = nSignal2 - 50;
                double dele2 = _ele2;
				BaseTab._WriteBuffer[BaseTab._iWriteIndex + 1] = (byte)( nSignal2 );
				_ele2 = BaseTab._WriteBuffer[BaseTab._iWriteIndex + 1];

				BaseTab._WriteBuffer[BaseTab._iWriteIndex + 3] = (byte)(nTransition);
				BaseTab._WriteBuffer[BaseTab._iWriteIndex + 2] = 
					(byte)(BaseTab._WriteBuffer[BaseTab._iWriteIndex + 1]/(2.0/3.0));
				BaseTab._iWriteIndex += 4;
		   }
		   else
		   {
				BaseTab._iWriteIndex = 0;
				BaseTab._iReadIndex = 0;
		   }

		   // The buffer is handed to SetEMGData only while the read index is 0. The read index
		   // then holds the byte count that was written, and the write index restarts at 0.
		   if (BaseTab._iReadIndex == 0)
		   {
				BaseTab._iReadIndex = BaseTab._iWriteIndex;
                SetEMGData(BaseTab._WriteBuffer, BaseTab._iReadIndex);
				BaseTab._iWriteIndex = 0;
		   }
		}

		/// <summary>
		/// Maps 0 to 100 percent signals to 2 to 255 for the MyoBoy display. For example, 50 gives
		/// 129.5, which becomes 129, and 100 gives 257, which is capped at 255. The velocity value
		/// is clamped to the range -100 to 100.
		/// </summary>
		public void SignalFromDumpData(int nSignalCH1, int nSignalCH2, int nSigNaddel)
		{
			if(_oMyoBoy != null && _oTransformerCH1 != null && _oTransformerCH2 != null && MyoBoy != null && this.Visible) 
			{
				_oTransformerCH1.ADC = nSignalCH1;
                _oTransformerCH2.ADC = nSignalCH2;

				double d = (nSignalCH1 * 255.0/100.0) + 2.0;
				_oMyoBoy.SignalCH1 = (d <= 255.0) ? (int) d : 255;

				d = (nSignalCH2 * 255.0/100.0) +2.0;
				_oMyoBoy.SignalCH2 = (d <= 255.0) ? (int) d : 255;

				if (nSigNaddel < -100) 
				{
					nSigNaddel = -100;
				} 
				else if (nSigNaddel > 100) 
				{
					nSigNaddel = 100;
				}

				_oMyoBoy.SignalNaddel = nSigNaddel;
			}
		}

		public void DongleProtocolReceived(string strProtocol)
		{
		}
		/// <summary>
		/// The argument is ignored. The method shows the force-factory-reset button, hides progress
		/// and marks that an embedded error asked for the reset.
		/// </summary>
		public void makevisible_ButtonForceFactoyReset(string strProtocol)
		{
			_oButtonForceFactoyReset.Visible  = true;
			_olblStackInfo.Text = "";
			_oConnectionProgressBar.Visible  = false;
			ForceFactoyResetbyEmbeddedError = true;
		}
		/// <summary>
		/// Returns a placeholder instead of text. For example, 5017 gives "[5017]=?".
		/// </summary>
		public string translate(int nCode)
		{
			return "[" + nCode.ToString() + "]=?";
		}

		/// <summary>
		/// Called at the end of OnStackFinished. The base version does nothing, and derived editors
		/// override it to continue their own sequence.
		/// </summary>
		public virtual void StateMachineEx()
		{ 
		}

		/// <summary>
		/// Creates a new log, mirrors it to the output window and writes a header banner. This must
		/// run before anything that uses m_oLog, because every handler in this class logs through
		/// it.
		/// </summary>
		public void OpenLog()
		{
			dummy = 2;
						
			m_oLog = new OBLog();

			m_oLog.LogCreate();

			m_oLog.LogAlsoToOutputWindow = true;

			// Log some info about "this" application 
			m_oLog.Log(" -------------------------------------------------------------------------------- "); 
			m_oLog.Log(" The content of this logfile has been generated during running of "); 
			m_oLog.Log(""); 
			m_oLog.Log("                   APPLICATION: GARMENIXEditors ");
			m_oLog.Log(""); 
			m_oLog.Log(" -------------------------------------------------------------------------------- "); 
		}
	}
}
