using System;
using MELTAZA.Galmevia.MelriRex;
using MELTAZA.Galmevia.OBAppCtrl;
using MELTAZA.Galmevia.OBComParser;
using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.Galmevia.FAPIComLayer
{
    /// <summary>
    /// The FAPI commands of the hand prostheses as stacks: reading all settings into the editor's
    /// value exchange, writing the program the editor holds, TMEM sections, battery, hand side and
    /// calibration. On the wire (payload of the standard protocol, the answer starts with the same
    /// byte): 'g' cmd sel -> 'g' cmd sel lo hi; 's' cmd sel lo hi -> 's' cmd sel 0; 'm' cmd -> 'm'
    /// cmd block; 'M' cmd block -> 'M' cmd 0; 't' section (1..4) -> 't' section 64 bytes; 'T'
    /// section 64 bytes -> 'T' section 0; 'a' -> 'a' battery%; 'h' -> 'h' side mounted; 'c' -> 'c' factor(uV per
    /// count, 16 bit) offset(16 bit); 'f' -> 'f' 0 (factory defaults); a refused command is
    /// answered by its byte and 0xFF.
    /// </summary>
    public class FAPI : StdComLayer
    {
        public const int TMEM_SECTION_FIRST = 1;
        public const int TMEM_SECTION_COUNT = 4;
        public const int TMEM_SECTION_SIZE = 64;
        private const byte SEL_NONE = 0;

        private IFapiValueExchange _IExchange;
        private eDeviceInfo _eDeviceInfoHand = eDeviceInfo.HAND_RIGHT;
        private bool _bHandMounted;
        private double _dADC2VoltageFactor = 5.0 / 1023.0;
        private double _dADC2VoltageOffset = 0;
        private bool _bDownloadOfAllSettingsComplete;
        private readonly Func<byte, byte[], byte[]> _fnTMEMsectionEncode;

        public FAPI(ICustomComLayer ICustom, OBLog oLog, ICommonCustomComLayer ICommon, string strLastBTDeviceName, string strLastBTDeviceAddress, IFapiValueExchange IExchange)
            : base(ICustom, oLog, ICommon, strLastBTDeviceName, strLastBTDeviceAddress)
        {
            _IExchange = IExchange;
            // The TMEM sections are encoded by the editor (phsEdBASE.TMEMsectionEncode): bound by name.
            if (ICustom != null)
                _fnTMEMsectionEncode = Delegate.CreateDelegate(typeof(Func<byte, byte[], byte[]>), ICustom, "TMEMsectionEncode", false, false) as Func<byte, byte[], byte[]>;
        }

        /// <summary>The editor part that gives and takes the values.</summary>
        public IFapiValueExchange IExchange
        {
            get { return _IExchange; }
            set { _IExchange = value; }
        }

        #region static helpers
        public static byte[] CopyByteArray(byte[] bya)
        {
            return bya == null ? null : (byte[])bya.Clone();
        }

        /// <summary>A 16-bit value from its low and high byte.</summary>
        public static int MergeBytes(byte byLow, byte byHigh)
        {
            return byLow | (byHigh << 8);
        }
        #endregion

        #region device data read by the base data stack
        public eDeviceInfo DeviceInfoHAND
        {
            get { return _eDeviceInfoHand; }
        }

        /// <summary>The side of the mounted hand.</summary>
        public eDeviceInfo HandMounted
        {
            get { return _eDeviceInfoHand; }
        }

        public bool HandIsMounted()
        {
            return _bHandMounted;
        }

        public double ADC2Voltage_Factor
        {
            get { return _dADC2VoltageFactor; }
        }

        public double ADC2Voltage_Offset
        {
            get { return _dADC2VoltageOffset; }
        }

        /// <summary>The dump comes as one block (EMG1, EMG2, battery, speed, wrist rotation).</summary>
        public bool DPATenabled
        {
            get { return LastDumpBlock != null; }
        }

        public byte[] DPATbuffer
        {
            get { return LastDumpBlock; }
        }

        /// <summary>True once a ReadAll stack has read every setting.</summary>
        public bool DownloadOfAllSettingsComplete
        {
            get { return _bDownloadOfAllSettingsComplete; }
        }
        #endregion

        #region command making
        private static byte[] CmdGet(eFAPICommands eCmd, byte bySel)
        {
            return new byte[] { (byte)'g', (byte)eCmd, bySel };
        }

        private static byte[] CmdSet(eFAPICommands eCmd, byte bySel, ushort unValue)
        {
            return new byte[] { (byte)'s', (byte)eCmd, bySel, (byte)unValue, (byte)(unValue >> 8) };
        }

        private static byte[] CmdBlockSet(eFAPICommands eCmd, byte[] bya)
        {
            if (bya == null) return null;
            byte[] byaCmd = new byte[bya.Length + 2];
            byaCmd[0] = (byte)'M';
            byaCmd[1] = (byte)eCmd;
            Array.Copy(bya, 0, byaCmd, 2, bya.Length);
            return byaCmd;
        }

        private static ushort AnswerValue(byte[] byaAnswer)
        {
            return (ushort)MergeBytes(byaAnswer[3], byaAnswer[4]);
        }

        private static byte[] AnswerBlock(byte[] byaAnswer, int nStart)
        {
            byte[] bya = new byte[Math.Max(0, byaAnswer.Length - nStart)];
            Array.Copy(byaAnswer, nStart, bya, 0, bya.Length);
            return bya;
        }

        private static byte Sel(eKindOfThreshold eKot, eMotionDirection eMdir)
        {
            return (byte)(((int)eKot << 4) | (int)eMdir);
        }

        /// <summary>Reads one value; the answer goes to fnValue.</summary>
        public void StackAddValueGet(eFAPICommands eCmd, byte bySel, Action<int, ushort> fnValue)
        {
            StackAdd(eCmd.ToString(), (int)eCmd, () => CmdGet(eCmd, bySel), (nErr, bya) =>
            {
                if (bya.Length < 5) return false;
                fnValue(nErr, AnswerValue(bya));
                return true;
            });
        }

        /// <summary>Writes one value that fnValue gives when the command is sent; no value (false) stops the stack.</summary>
        public void StackAddValueSet(eFAPICommands eCmd, byte bySel, Func<ushort?> fnValue)
        {
            StackAdd(eCmd.ToString(), (int)eCmd, () =>
            {
                ushort? unValue = fnValue();
                return unValue.HasValue ? CmdSet(eCmd, bySel, unValue.Value) : null;
            }, null);
        }

        public void StackAddBlockGet(eFAPICommands eCmd, Action<int, byte[]> fnBlock)
        {
            StackAdd(eCmd.ToString(), (int)eCmd, () => new byte[] { (byte)'m', (byte)eCmd }, (nErr, bya) =>
            {
                fnBlock(nErr, AnswerBlock(bya, 2));
                return true;
            });
        }

        public void StackAddBlockSet(eFAPICommands eCmd, Func<byte[]> fnBlock)
        {
            StackAdd(eCmd.ToString(), (int)eCmd, () => CmdBlockSet(eCmd, fnBlock()), null);
        }

        private ushort? Enquiry(eFAPICommands eCmd)
        {
            ushort unValue = 0;
            return _IExchange != null && _IExchange.SettingsEnquiry_UInt16(eCmd, ref unValue) ? unValue : (ushort?)null;
        }

        private ushort? Enquiry(eFAPICommands eCmd, eChannel eChannel)
        {
            ushort unValue = 0;
            return _IExchange != null && _IExchange.SettingsEnquiry_UInt16_ch(eCmd, eChannel, ref unValue) ? unValue : (ushort?)null;
        }

        private ushort? Enquiry(eFAPICommands eCmd, eDeviceCode eDevc)
        {
            ushort unValue = 0;
            return _IExchange != null && _IExchange.SettingsEnquiry_UInt16_devc(eCmd, eDevc, ref unValue) ? unValue : (ushort?)null;
        }

        private byte[] EnquiryBlock(eFAPICommands eCmd)
        {
            byte[] bya = null;
            if (_IExchange == null) return null;
            bool bOk = _IExchange.SettingsEnquiry_ByteArray(eCmd, ref bya);
            // A filled buffer counts as a value even where the editor answers false (its own convention).
            return bOk || bya != null ? bya : null;
        }

        private void RunSingle(eKindOfCmdStack eKind)
        {
            StackRun(eKind, -1);
        }
        #endregion

        #region single writes
        public void BoostSet(eChannel eChannel, ushort unValue)
        {
            StackAddValueSet(eFAPICommands.devcChannelBoosting, (byte)eChannel, () => unValue);
            RunSingle(eKindOfCmdStack.eStackSingleCmd);
        }

        public void MaxGripForceSet(eDeviceCode eDevc, ushort unValue)
        {
            StackAddValueSet(eFAPICommands.devcMaxGripForce, (byte)eDevc, () => unValue);
            RunSingle(eKindOfCmdStack.eStackSingleCmd);
        }

        public void DeviceProgramNumberSet(eDeviceCode eDevc, ushort unProgramNo)
        {
            StackAddValueSet(eFAPICommands.devcDeviceProgramNo, (byte)eDevc, () => unProgramNo);
            RunSingle(eKindOfCmdStack.eStackSingleCmd);
        }

        public void EnabledPropertySet(eDeviceCode eDevc, bool bEnabled)
        {
            StackAddValueSet(eFAPICommands.DeviceSwitchModeGet, (byte)eDevc, () => (ushort)(bEnabled ? 1 : 0));
            RunSingle(eKindOfCmdStack.eStackSingleCmd);
        }

        public void MatrixOutputSet(byte[] byaMatrixOutput)
        {
            byte[] bya = CopyByteArray(byaMatrixOutput);
            StackAddBlockSet(eFAPICommands.oooMatrixOutput, () => bya);
            RunSingle(eKindOfCmdStack.WRITE_SWITCH_MATRIX);
        }

        /// <summary>Loads the device's factory settings; the editor reads them back afterwards.</summary>
        public void ResetToFactoryDefaults()
        {
            StackAdd("FactoryReset", (int)eFAPICommands.DefaultParameterLoad, () => new byte[] { (byte)'f' }, null);
            RunSingle(eKindOfCmdStack.FACTORY_RESET);
        }
        #endregion

        #region stacks
        /// <summary>The event levels of both channels, as the editor holds them.</summary>
        public void CmdSTack_EventLevelSet()
        {
            StackAddValueSet(eFAPICommands.devcEventLevel, (byte)eChannel.CH1, () => Enquiry(eFAPICommands.devcEventLevel, eChannel.CH1));
            StackAddValueSet(eFAPICommands.devcEventLevel, (byte)eChannel.CH2, () => Enquiry(eFAPICommands.devcEventLevel, eChannel.CH2));
            RunSingle(eKindOfCmdStack.eStackSingleCmd);
        }

        public void CmdSTack_WRCtrlOPEN()
        {
            StackAddWrc(eMotionDirection.OPEN);
            RunSingle(eKindOfCmdStack.eStackSingleCmd);
        }

        public void CmdSTack_WRCtrlCLOSE()
        {
            StackAddWrc(eMotionDirection.CLOSE);
            RunSingle(eKindOfCmdStack.eStackSingleCmd);
        }

        // The wrist rotation levels come from the editor's SettingsEnquiry_WRC (AdjustableControls), bound by name.
        private delegate bool WrcEnquiry(eFAPICommands eCmd, eDeviceCode eDevc, eKindOfThreshold eKot, eMotionDirection eMdir, ref ushort unValue);

        private void StackAddWrc(eMotionDirection eMdir)
        {
            eFAPICommands[] aeCmds = { eFAPICommands.devcStaticOperationONlevel, eFAPICommands.devcStaticOperationHIlevel, eFAPICommands.devcDynamicOperationONlevel, eFAPICommands.devcDynamicOperationHIlevel };
            foreach (eFAPICommands eCmd in aeCmds)
            {
                eKindOfThreshold eKot = (eCmd == eFAPICommands.devcStaticOperationONlevel || eCmd == eFAPICommands.devcDynamicOperationONlevel) ? eKindOfThreshold.On : eKindOfThreshold.Hi;
                StackAddValueSet(eCmd, Sel(eKot, eMdir), () =>
                {
                    WrcEnquiry fn = _IExchange == null ? null : Delegate.CreateDelegate(typeof(WrcEnquiry), _IExchange, "SettingsEnquiry_WRC", false, false) as WrcEnquiry;
                    ushort unValue = 0;
                    return fn != null && fn(eCmd, eDeviceCode.devcHand, eKot, eMdir, ref unValue) ? unValue : (ushort?)null;
                });
            }
        }

        /// <summary>The program number the editor holds.</summary>
        public void CmdStack_HandProgramSet()
        {
            StackAddValueSet(eFAPICommands.devcDeviceProgramNo, (byte)eDeviceCode.devcHand, () => Enquiry(eFAPICommands.devcDeviceProgramNo));
            RunSingle(eKindOfCmdStack.eStackProgramWrite);
        }

        /// <summary>Writes the program the editor holds: number, boost and event level of both channels, grip force, output matrix.</summary>
        public void CmdStack_WriteProgram()
        {
            StackAddValueSet(eFAPICommands.devcDeviceProgramNo, (byte)eDeviceCode.devcHand, () => Enquiry(eFAPICommands.devcDeviceProgramNo));
            foreach (eChannel eCh in new[] { eChannel.CH1, eChannel.CH2 })
            {
                eChannel eChannel = eCh;
                StackAddValueSet(eFAPICommands.devcChannelBoosting, (byte)eChannel, () => Enquiry(eFAPICommands.devcChannelBoosting, eChannel));
                StackAddValueSet(eFAPICommands.devcEventLevel, (byte)eChannel, () => Enquiry(eFAPICommands.devcEventLevel, eChannel));
            }
            StackAddValueSet(eFAPICommands.devcMaxGripForce, (byte)eDeviceCode.devcHand, () => Enquiry(eFAPICommands.devcMaxGripForce, eDeviceCode.devcHand));
            StackAddBlockSet(eFAPICommands.oooMatrixOutput, () => EnquiryBlock(eFAPICommands.oooMatrixOutput));
            StackRun(eKindOfCmdStack.eStackProgramWrite, -1);
        }

        /// <summary>Hand side, calibration and battery; when it succeeded OnNextStack tells eStackBaseDataRead (ReadAll follows).</summary>
        public void CmdStack_BaseDateRead(bool bProcessingLoadFactoryDefaults)
        {
            _bDownloadOfAllSettingsComplete = false;
            StackAdd("HandInfo", 0, () => new byte[] { (byte)'h' }, (nErr, bya) =>
            {
                if (bya.Length < 3) return false;
                _eDeviceInfoHand = (eDeviceInfo)bya[1];
                _bHandMounted = bya[2] != 0;
                return true;
            });
            StackAdd("Calibration", 0, () => new byte[] { (byte)'c' }, (nErr, bya) =>
            {
                if (bya.Length < 5) return false;
                _dADC2VoltageFactor = MergeBytes(bya[1], bya[2]) / 1000000.0;
                _dADC2VoltageOffset = MergeBytes(bya[3], bya[4]);
                return true;
            });
            StackAddBattery();
            StackRun(eKindOfCmdStack.eStackBaseDataRead, (int)eKindOfCmdStack.eStackBaseDataRead);
        }

        private void StackAddBattery()
        {
            StackAdd("Battery", 0, () => new byte[] { (byte)'a' }, (nErr, bya) =>
            {
                if (bya.Length < 2) return false;
                if (_IExchange != null) _IExchange.OnValRec_BatteryState(nErr, bya[1]);
                return true;
            });
        }

        /// <summary>
        /// Reads every setting into the value exchange; bDemandingAll also reads the switch matrices.
        /// When it succeeded OnNextStack tells eStackTMEMread (the TMEM step follows).
        /// </summary>
        public void CmdStack_ReadAll(bool bDemandingAll)
        {
            const eDeviceCode HAND = eDeviceCode.devcHand;
            StackAddValueGet(eFAPICommands.devcDeviceProgramNo, (byte)HAND, (e, v) => Exchange(x => x.OnValRec_DeviceProgramNo(e, HAND, v)));
            foreach (eChannel eCh in new[] { eChannel.CH1, eChannel.CH2 })
            {
                eChannel eChannel = eCh;
                StackAddValueGet(eFAPICommands.ThresholdADCGet, (byte)eChannel, (e, v) => Exchange(x => x.OnValRec_ThresholdONHI(e, eKindOfThreshold.On, eChannel, v)));
                StackAddValueGet(eFAPICommands.ThresholdHiADCGet, (byte)eChannel, (e, v) => Exchange(x => x.OnValRec_ThresholdONHI(e, eKindOfThreshold.Hi, eChannel, v)));
                StackAddValueGet(eFAPICommands.devcChannelBoosting, (byte)eChannel, (e, v) => Exchange(x => x.OnValRec_Boost(e, eChannel, v)));
                StackAddValueGet(eFAPICommands.devcEventLevel, (byte)eChannel, (e, v) => Exchange(x => x.OnValRec_EventLevel(e, eChannel, v)));
            }
            StackAddValueGet(eFAPICommands.devcMaxGripForce, (byte)HAND, (e, v) => Exchange(x => x.OnValRec_MaxGripForce(e, HAND, v)));
            StackAddValueGet(eFAPICommands.DirectGripSingleActivationGet, (byte)HAND, (e, v) => Exchange(x => x.OnValRec_MaxSpeed(e, HAND, v)));
            StackAddValueGet(eFAPICommands.ChannelSwitchGet, (byte)HAND, (e, v) => Exchange(x => x.OnValRec_ChannelSwitch(e, HAND, (eMotionDirection)v, v)));
            StackAddValueGet(eFAPICommands.DeviceSwitchModeGet, (byte)HAND, (e, v) => Exchange(x => x.OnValRec_DeviceEnabled(e, HAND, v != 0)));
            StackAddValueGet(eFAPICommands.OpenHiLevelGet, (byte)HAND, (e, v) => Exchange(x => x.OnValRec_OpenHiLevel(e, HAND, v)));
            StackAddValueGet(eFAPICommands.MyoTimerLongCoCoGet, (byte)HAND, (e, v) => Exchange(x => x.OnValRec_MyoTimerLongCoCo(e, HAND, v)));
            StackAddValueGet(eFAPICommands.AutoTimerGet, (byte)HAND, (e, v) => Exchange(x => x.OnValRec_AutoTimer(e, HAND, v)));
            foreach (eKindOfThreshold eK in new[] { eKindOfThreshold.On, eKindOfThreshold.Hi })
                foreach (eMotionDirection eM in new[] { eMotionDirection.OPEN, eMotionDirection.CLOSE })
                {
                    eKindOfThreshold eKot = eK;
                    eMotionDirection eMdir = eM;
                    // the levels the wrist rotation writes (static ON and HI of each direction)
                    eFAPICommands eCmd = eKot == eKindOfThreshold.On ? eFAPICommands.devcStaticOperationONlevel : eFAPICommands.devcStaticOperationHIlevel;
                    StackAddValueGet(eCmd, Sel(eKot, eMdir), (e, v) => Exchange(x => x.OnValRec_OperationLevel(e, HAND, eKot, eMdir, v)));
                }
            if (bDemandingAll)
            {
                StackAddBlockGet(eFAPICommands.TransitionMatrixGet, (e, b) => Exchange(x => x.OnValRec_MatrixStateTransition(e, b)));
                StackAddBlockGet(eFAPICommands.oooMatrixOutput, (e, b) => Exchange(x => x.OnValRec_MatrixOutput(e, b)));
            }
            StackAddBattery();
            StackRun(eKindOfCmdStack.eStackReadAll, (int)eKindOfCmdStack.eStackTMEMread);
        }

        protected override void StackFinished(eKindOfCmdStack eKind, bool bSucceeded)
        {
            if (eKind == eKindOfCmdStack.eStackReadAll) _bDownloadOfAllSettingsComplete = bSucceeded;
        }

        private void Exchange(Action<IFapiValueExchange> fn)
        {
            if (_IExchange != null) fn(_IExchange);
        }

        /// <summary>Reads all TMEM sections into the value exchange (OnValRec_TMEMread).</summary>
        public void CmdStack_TMEMread()
        {
            for (byte bySection = TMEM_SECTION_FIRST; bySection < TMEM_SECTION_FIRST + TMEM_SECTION_COUNT; bySection++)
            {
                byte bySect = bySection;
                StackAdd("TMEMread " + bySect, 0, () => new byte[] { (byte)'t', bySect }, (nErr, bya) =>
                {
                    if (bya.Length < 2 + TMEM_SECTION_SIZE) return false;
                    Exchange(x => x.OnValRec_TMEMread(nErr, bySect, AnswerBlock(bya, 2)));
                    return true;
                });
            }
            StackRun(eKindOfCmdStack.eStackTMEMread, -1);
        }

        /// <summary>
        /// Writes the given TMEM sections (1..4; null: all). The editor encodes each one:
        /// TMEMsectionEncode(section, header) gets the command header ('T' and the section number)
        /// and returns the header followed by the section's content, at most TMEM_SECTION_SIZE bytes.
        /// </summary>
        public void CmdStack_TMEMwrite(byte[] byaSections2Write, bool bProcessingLoadFactoryDefaults)
        {
            byte[] byaSections = byaSections2Write;
            if (byaSections == null)
            {
                byaSections = new byte[TMEM_SECTION_COUNT];
                for (byte i = 0; i < TMEM_SECTION_COUNT; i++) byaSections[i] = (byte)(TMEM_SECTION_FIRST + i);
            }
            foreach (byte bySection in byaSections)
            {
                byte bySect = bySection;
                StackAdd("TMEMwrite " + bySect, 0, () => TMEMwriteCmd(bySect), null);
            }
            StackRun(eKindOfCmdStack.eStackTMEMwrite, -1);
        }

        private byte[] TMEMwriteCmd(byte bySection)
        {
            byte[] byaHeader = { (byte)'T', bySection };
            byte[] byaSection = _fnTMEMsectionEncode == null ? null : _fnTMEMsectionEncode(bySection, byaHeader);
            if (byaSection == null || byaSection.Length < 2) return null;
            // the content is padded with 0 to the section's size
            byte[] byaCmd = new byte[2 + TMEM_SECTION_SIZE];
            Array.Copy(byaSection, byaCmd, Math.Min(byaCmd.Length, byaSection.Length));
            return byaCmd;
        }
        #endregion
    }
}
