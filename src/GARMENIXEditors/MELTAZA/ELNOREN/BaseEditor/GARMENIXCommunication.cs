using System;
using System.Windows.Forms;
using MELTAZA.Galmevia.FAPIComLayer;
using MELTAZA.Galmevia.MelriRex;
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.ELNOREN.BaseEditor
{
    /// <summary>
    /// The GARMENIX hand's protocol on the FAPI com layer: once connected it reads the base data
    /// (hand side, calibration, battery), then the registers before a dump (the default program) and,
    /// on the editor's DeviceInfoGet, the program of the hand into Buffer (program number, state
    /// transition matrix, output matrix, feedback sounds), its speed, boost, thresholds, timers and
    /// co-contraction levels into the editor, and the four TMEM blocks. Single values
    /// (timers, speed, boost, thresholds, state, trigger inputs, manual moves) go out as FAPI value
    /// sets; the matrices and TMEM blocks as FAPI blocks; the error records are read with 'e' index
    /// (answer 'e' index and a 33-byte record).
    /// </summary>
    public class GARMENIXCommunication : FAPI
    {
        public const int TMEM_BLOCK = 0x40;
        public const int ERROR_RECORD_SIZE = 33;

        /// <summary>The values of the hand's program as the hand holds them.</summary>
        public class ProgramBuffer
        {
            /// <summary>The state transition matrix, events by states, as target states.</summary>
            public byte[] byaSTM;
            /// <summary>The output matrix, two rows of GARMENIXEdBASE.nSwitches.</summary>
            public byte[] byaOM;
            /// <summary>The feedback sound of each state.</summary>
            public byte[] byaFeedbStates;
            /// <summary>The feedback duration of each event.</summary>
            public byte[] byaFeedbEvents;
            /// <summary>The hand's program number (the control method).</summary>
            public ushort unDeviceProgrNr;
        }

        private readonly GARMENIXEdBASE _oEditor;
        private ProgramBuffer _oBuffer = new ProgramBuffer();

        public GARMENIXCommunication(GARMENIXEdBASE oEditor, OBLog oLog, string strLastBTDeviceName, string strLastBTDeviceAddress)
            : base(oEditor, oLog, oEditor, strLastBTDeviceName, strLastBTDeviceAddress, oEditor)
        {
            _oEditor = oEditor;
            ComModul.ConnectionStateChanged += ComModul_ConnectionStateChanged;
            OnNextStack += GARMENIXCommunication_OnNextStack;
        }

        public ProgramBuffer Buffer
        {
            get { return _oBuffer; }
        }

        /// <summary>The port module, with the port and Bluetooth settings of the connection.</summary>
        public new OBComModul CommPort
        {
            get { return ComModul; }
        }

        public int MatrixDim_Events
        {
            get { return GARMENIXEdBASE.nEvents; }
        }

        public int MatrixDim_States
        {
            get { return GARMENIXEdBASE.nStates; }
        }

        public bool DevicePresenceHand
        {
            get { return HandIsMounted(); }
        }

        // The GARMENIX hand works alone: no elbow, flexor or rotators are attached to it.
        public bool DevicePresenceElbow
        {
            get { return false; }
        }

        public bool DevicePresenceFlexor
        {
            get { return false; }
        }

        public bool DevicePresenceHumeralRotator
        {
            get { return false; }
        }

        public bool DevicePresenceRotator
        {
            get { return false; }
        }

        #region reading
        private void ComModul_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            if (e.NewState == ConnectionState.Connected)
            {
                _oBuffer = new ProgramBuffer();
                CmdStack_BaseDateRead(false);
            }
        }

        /// <summary>
        /// The base data read leads to the registers before the dump (the default program), and
        /// those to the editor's DeviceInfoGet (its OnNextStack).
        /// </summary>
        private void GARMENIXCommunication_OnNextStack(object sender, int nPreviousCmdStack)
        {
            if (nPreviousCmdStack == (int)eKindOfCmdStack.eStackBaseDataRead)
            {
                StackAddValueGet(eFAPICommands.MatrixStateDemandedGet, (byte)eDeviceCode.devcHand, (nErr, unValue) => _oEditor.OnValRec_DefaultParamGet(nErr, (byte)unValue));
                RunWhenFree(eKindOfCmdStack.PREPARE_REGISTERS_BEFORE_DUMP, (int)eKindOfCmdStack.PREPARE_REGISTERS_BEFORE_DUMP);
            }
        }

        /// <summary>Reads the hand's program into Buffer and hands it to the editor, then its TMEM.</summary>
        public void DeviceInfoGet(eDeviceCode eDevc)
        {
            StackAddValueGet(eFAPICommands.devcDeviceProgramNo, (byte)eDevc, (nErr, unValue) => _oBuffer.unDeviceProgrNr = unValue);
            StackAddValueGet(eFAPICommands.DirectGripSingleActivationGet, (byte)eDevc, (nErr, unValue) => _oEditor.OnValRec_MaxSpeed(nErr, eDevc, unValue));
            StackAddValueGet(eFAPICommands.NeutralPosTimerGet, (byte)eDevc, (nErr, unValue) => _oEditor.OnValRec_NeutralPosTimer(nErr, eDevc, unValue));
            StackAddValueGet(eFAPICommands.LongOpenTimerGet, (byte)eDevc, (nErr, unValue) => _oEditor.OnValRec_LongOpenTimer(nErr, eDevc, unValue));
            StackAddValueGet(eFAPICommands.SwitchbackTimerGet, (byte)eDevc, (nErr, unValue) => _oEditor.OnValRec_SwitchbackTimer(nErr, eDevc, unValue));
            foreach (eChannel eCh in new[] { eChannel.CH1, eChannel.CH2 })
            {
                StackAddValueGet(eFAPICommands.devcChannelBoosting, (byte)eCh, (nErr, unValue) => _oEditor.OnValRec_Boost(nErr, eCh, unValue));
                StackAddValueGet(eFAPICommands.ThresholdADCGet, (byte)eCh, (nErr, unValue) => _oEditor.OnValRec_ThresholdONHI(nErr, eKindOfThreshold.On, eCh, unValue));
                StackAddValueGet(eFAPICommands.ThresholdHiADCGet, (byte)eCh, (nErr, unValue) => _oEditor.OnValRec_ThresholdONHI(nErr, eKindOfThreshold.Hi, eCh, unValue));
                StackAddValueGet(eFAPICommands.ThresholdCocoADCGet, (byte)eCh, (nErr, unValue) => _oEditor.OnValRec_CocoLevel(nErr, eCh, unValue));
            }
            StackAddBlockGet(eFAPICommands.TransitionMatrixGet, (nErr, bya) =>
            {
                _oBuffer.byaSTM = bya;
                _oEditor.OnValRec_MatrixStateTransition(nErr, bya);
            });
            StackAddBlockGet(eFAPICommands.oooMatrixOutput, (nErr, bya) =>
            {
                _oBuffer.byaOM = bya;
                _oEditor.OnValRec_MatrixOutput(nErr, bya);
            });
            StackAddBlockGet(eFAPICommands.Feedback2Automat, (nErr, bya) =>
            {
                _oBuffer.byaFeedbStates = new byte[MatrixDim_States];
                _oBuffer.byaFeedbEvents = new byte[MatrixDim_Events];
                Array.Copy(bya, _oBuffer.byaFeedbStates, Math.Min(bya.Length, MatrixDim_States));
                if (bya.Length > MatrixDim_States)
                    Array.Copy(bya, MatrixDim_States, _oBuffer.byaFeedbEvents, 0, Math.Min(bya.Length - MatrixDim_States, MatrixDim_Events));
            });
            GARMENIXEdBASE.loReadTMEMArrayIdx = 0;
            for (int i = 0; i < FAPI.TMEM_SECTION_COUNT; i++)
                StackAddTMEMread((byte)(i * TMEM_BLOCK));
            RunWhenFree(eKindOfCmdStack.DEVICEINFO_GET, (int)eKindOfCmdStack.DEVICEINFO_GET);
        }

        private void StackAddTMEMread(byte byOffset)
        {
            byte bySection = (byte)(byOffset / TMEM_BLOCK);
            StackAdd("TMEMread " + bySection, (int)eFAPICommands.TMEMWriteGet, () => new byte[] { (byte)'t', bySection }, (nErr, bya) =>
            {
                if (bya.Length < 2 + TMEM_BLOCK) return false;
                byte[] byaBlock = new byte[TMEM_BLOCK];
                Array.Copy(bya, 2, byaBlock, 0, TMEM_BLOCK);
                _oEditor.OnValRec_TMEMread(nErr, bySection, byaBlock);
                return true;
            });
        }

        /// <summary>Reads the TMEM block at the offset (0x00, 0x40, 0x80 or 0xC0).</summary>
        public void TMEM_read(byte byOffset, byte byLength)
        {
            StackAddTMEMread(byOffset);
            RunWhenFree(eKindOfCmdStack.eStackTMEMread, -1);
        }

        /// <summary>Reads one error record of the hand.</summary>
        public void ERROR_read(byte byIndex)
        {
            StackAdd("ERRORread " + byIndex, 0, () => new byte[] { (byte)'e', byIndex }, (nErr, bya) =>
            {
                if (bya.Length < 2 + ERROR_RECORD_SIZE) return false;
                byte[] byaRecord = new byte[ERROR_RECORD_SIZE];
                Array.Copy(bya, 2, byaRecord, 0, ERROR_RECORD_SIZE);
                _oEditor.OnValRec_ERRORread(nErr, byIndex, byaRecord);
                return true;
            });
            RunWhenFree(eKindOfCmdStack.eStackSingleCmd, -1);
        }
        #endregion

        #region writing
        /// <summary>Writes a TMEM block (up to 64 bytes, the rest of the block 0) at the offset.</summary>
        public void TMEM_write(byte byOffset, byte[] byaData)
        {
            StackAddTMEMwrite(byOffset, byaData, 0);
            RunWhenFree(eKindOfCmdStack.eStackTMEMwrite, -1);
        }

        /// <summary>Empties the TMEM: every block all 0xFF, as a new hand has it.</summary>
        public void TMEMformat()
        {
            for (int i = 0; i < FAPI.TMEM_SECTION_COUNT; i++)
                StackAddTMEMwrite((byte)(i * TMEM_BLOCK), null, 0xFF);
            RunWhenFree(eKindOfCmdStack.eStackTMEMwrite, -1);
        }

        /// <summary>
        /// Loads the hand's factory settings once the stack running (e.g. the TMEM write before it) has
        /// ended; the answer goes to the editor's OnWriteCommandFinished, which ends its wait.
        /// </summary>
        public new void ResetToFactoryDefaults()
        {
            StackAdd("FactoryReset", (int)eFAPICommands.DefaultParameterLoad, () => new byte[] { (byte)'f' }, (nErr, bya) =>
            {
                _oEditor.OnWriteCommandFinished(nErr, eFAPICommands.DefaultParameterLoad);
                return true;
            });
            RunWhenFree(eKindOfCmdStack.FACTORY_RESET, -1);
        }

        private void StackAddTMEMwrite(byte byOffset, byte[] byaData, byte byFill)
        {
            byte bySection = (byte)(byOffset / TMEM_BLOCK);
            byte[] byaCmd = new byte[2 + TMEM_BLOCK];
            byaCmd[0] = (byte)'T';
            byaCmd[1] = bySection;
            for (int i = 0; i < TMEM_BLOCK; i++)
                byaCmd[2 + i] = byaData != null && i < byaData.Length ? byaData[i] : byFill;
            StackAdd("TMEMwrite " + bySection, (int)eFAPICommands.TMEMWriteGet, () => byaCmd, (nErr, bya) =>
            {
                _oEditor.OnWriteCommandFinished(nErr, eFAPICommands.TMEMWriteGet);
                return true;
            });
        }

        public void MatrixStateTransitionSet(byte[] byaSTM)
        {
            byte[] bya = CopyByteArray(byaSTM);
            StackAddBlockSet(eFAPICommands.TransitionMatrixGet, () => bya);
            RunWhenFree(eKindOfCmdStack.WRITE_SWITCH_MATRIX, -1);
        }

        private void ValueSet(eFAPICommands eCmd, byte bySel, ushort unValue)
        {
            StackAddValueSet(eCmd, bySel, () => unValue);
            RunWhenFree(eKindOfCmdStack.eStackSingleCmd, -1);
        }

        public void MaxSpeedSet(eDeviceCode eDevc, ushort unValue)
        {
            ValueSet(eFAPICommands.DirectGripSingleActivationGet, (byte)eDevc, unValue);
        }

        public void SwitchbackTimerSet(eDeviceCode eDevc, ushort unValue)
        {
            ValueSet(eFAPICommands.SwitchbackTimerGet, (byte)eDevc, unValue);
        }

        public void LongOpenTimerSet(eDeviceCode eDevc, ushort unValue)
        {
            ValueSet(eFAPICommands.LongOpenTimerGet, (byte)eDevc, unValue);
        }

        public void NeutralPosTimerSet(eDeviceCode eDevc, ushort unValue)
        {
            ValueSet(eFAPICommands.NeutralPosTimerGet, (byte)eDevc, unValue);
        }

        public void MyoTimerLongCoCoSet(ushort unValue)
        {
            ValueSet(eFAPICommands.MyoTimerLongCoCoGet, (byte)eDeviceCode.devcHand, unValue);
        }

        /// <summary>The working range level of a kind and direction (selector: kind high nibble, direction low).</summary>
        public void OperationLevelSet(eDeviceCode eDevc, eKindOfThreshold eKot, eMotionDirection eMdir, ushort unValue)
        {
            ValueSet(eFAPICommands.OperationLevelGet, (byte)(((int)eKot << 4) | (int)eMdir), unValue);
        }

        /// <summary>Switches the switch matrix to a state.</summary>
        public void StateSet(byte byState)
        {
            ValueSet(eFAPICommands.MatrixStateDemandedGet, (byte)eDeviceCode.devcHand, byState);
        }

        /// <summary>Feeds an input event into the hand's switch automaton.</summary>
        public void TriggerInputEvent(byte byInput)
        {
            ValueSet(eFAPICommands.Feedback2Automat, byInput, 1);
        }

        /// <summary>Starts or stops moving the hand in a direction.</summary>
        public void HandMoveManual(eMotionDirection eMdir, eMotionState eState)
        {
            ValueSet(eFAPICommands.MotorStateGet, (byte)eMdir, (ushort)eState);
        }
        #endregion

        /// <summary>
        /// Starts the stack once the one running has ended (the editor asks for the next block from
        /// the answer of the last one); on the thread of a form the messages go on meanwhile. A single
        /// command is sent outside the stacks (StackProcessing stays false): it is waited for until acknowledged.
        /// </summary>
        private void RunWhenFree(eKindOfCmdStack eKind, int nNextStack)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(CMD_TIMEOUT_MS);
            while (!StackRun(eKind, nNextStack) && DateTime.Now < dtEnd)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
            dtEnd = DateTime.Now.AddMilliseconds(CMD_TIMEOUT_MS);
            while (eKind == eKindOfCmdStack.eStackSingleCmd && Busy && DateTime.Now < dtEnd)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}
