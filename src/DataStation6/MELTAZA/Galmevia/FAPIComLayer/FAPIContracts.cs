using MELTAZA.Galmevia.OBComParser;
using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.Galmevia.FAPIComLayer
{
    /// <summary>
    /// The values the FAPI commands read and write. A command's byte on the wire is its number
    /// here; the selector byte after it names the channel, device or level.
    /// </summary>
    public enum eFAPICommands : byte
    {
        // program values of the hand
        devcDeviceProgramNo = 0x10,
        DeviceProgramNoGet = devcDeviceProgramNo,
        eFAPI_CMD_HAND_PROGRAM_NO = devcDeviceProgramNo,
        devcChannelBoosting = 0x11,
        BoostADCGet = devcChannelBoosting,
        devcEventLevel = 0x12,
        devcMaxGripForce = 0x13,
        MaximalGripForceGet = devcMaxGripForce,
        devcChannelHandOpenMinimumOperationLevel = 0x14,
        devcChannelHandClosedMinimumOperationLevel = 0x15,
        devcStaticOperationONlevel = 0x16,
        devcStaticOperationHIlevel = 0x17,
        devcDynamicOperationONlevel = 0x18,
        devcDynamicOperationHIlevel = 0x19,
        eFAPI_CMD_WRC_THRESHOLD = devcStaticOperationONlevel,
        eFAPI_CMD_WRIST_ROTATION = 0x1A,
        ThresholdADCGet = 0x20,
        eFAPI_CMD_TRIG_THD = ThresholdADCGet,
        ThresholdHiADCGet = 0x21,
        eFAPI_CMD_2CHTHRESHOLD = ThresholdHiADCGet,
        ThresholdCocoADCGet = 0x22,
        Schwelle2u4ADCGet = 0x23,
        MotorCurrrADCGet = 0x24,
        Feedback2Automat = 0x25,
        DirectGripSingleActivationGet = 0x26,
        FunctionalGripBasisGet = 0x27,
        DeviceSwitchModeGet = 0x28,
        MotorStateGet = 0x29,
        CloseHiLevelGet = 0x2A,
        OpenHiLevelGet = 0x2B,
        CloseHiLevelCH2Get = 0x2C,
        OpenHiLevelCH2Get = 0x2D,
        ChannelSwitchGet = 0x2E,
        NeutralPosTimerGet = 0x2F,
        LongOpenTimerGet = 0x30,
        SwitchbackTimerGet = 0x31,
        AutomatOperationOffGet = 0x32,
        LevelOperationGet = 0x33,
        OperationLevelGet = 0x34,
        OperationLevelPWM = 0x35,
        ButtonGet = 0x36,
        RemoteControlModeGet = 0x37,
        MyoTimerLongCoCoGet = 0x38,
        AutoTimerGet = 0x39,
        TimeDurationCurrentEnventGet = 0x3A,
        TimeDurationCurrentStateGet = 0x3B,
        MatrixStateDemandedGet = 0x3C,
        eFAPI_CMD_KNEE_MODE = 0x3D,
        eFAPI_CC_CURRENT_PRESET = 0x3E,
        eFAPI_CC_MONITOR = 0x3F,
        eFAPI_CC_TARGET = 0x40,
        // blocks
        TransitionMatrixGet = 0x50,
        oooMatrixOutput = 0x51,
        OutputMatrixGet = oooMatrixOutput,
        TMEMWriteGet = 0x52,
        DefaultParameterLoad = 0x53
    }

    /// <summary>The device-side services the FAPI com layer asks of its editor.</summary>
    public interface ICustomComLayer
    {
        /// <summary>A block of signal values came while the dump runs.</summary>
        void ValidDumpDataBlockReceived(DumpValues oDumpValues);

        /// <summary>A text line of the Bluetooth adapter.</summary>
        void DongleProtocolReceived(string strProtocol);
    }

    /// <summary>
    /// The editor side of the value exchange: the com layer asks it for the values to write
    /// (SettingsEnquiry_*, false = no value, which stops the stack) and hands it each value read
    /// (OnValRec_*, with the command's error code, 0 = none).
    /// </summary>
    public interface IFapiValueExchange
    {
        bool SettingsEnquiry_ByteArray(eFAPICommands eCmd, ref byte[] bya);
        bool SettingsEnquiry_UInt16(eFAPICommands eCmd, ref ushort unValue);
        bool SettingsEnquiry_UInt16_ch(eFAPICommands eCmd, eChannel eChannel, ref ushort unValue);
        bool SettingsEnquiry_UInt16_devc(eFAPICommands eCmd, eDeviceCode eDevc, ref ushort unValue);

        void CmdFeedbackReceived(FeedbExpected oFeedback);
        void OnValRec_BatteryState(int nErrorCode, byte byBattState);
        void OnValRec_TMEMread(int nErrorCode, byte bySectionNo, byte[] byaTMEMsectionContent);
        void OnValRec_MatrixStateTransition(int nErrorCode, byte[] byaSTM);
        void OnValRec_MatrixOutput(int nErrorCode, byte[] byaOM);
        void OnValRec_ThresholdONHI(int nErrorCode, eKindOfThreshold eKot, eChannel eChannel, ushort unValue);
        void OnValRec_Boost(int nErrorCode, eChannel eChannel, ushort unBoost);
        void OnValRec_MaxSpeed(int nErrorCode, eDeviceCode eDevc, ushort unValue);
        void OnValRec_MaxGripForce(int nErrorCode, eDeviceCode eDevc, ushort unValue);
        void OnValRec_ChannelSwitch(int nErrorCode, eDeviceCode eDevc, eMotionDirection eMdir, ushort unValueADC);
        void OnValRec_DeviceEnabled(int nErrorCode, eDeviceCode eDevc, bool bEnabled);
        void OnValRec_OperationLevel(int nErrorCode, eDeviceCode eDevc, eKindOfThreshold eKot, eMotionDirection eMdir, ushort unValue);
        void OnValRec_OpenHiLevel(int nErrorCode, eDeviceCode eDevc, ushort unValue);
        void OnValRec_MyoTimerLongCoCo(int nErrorCode, eDeviceCode eDevc, ushort unValue);
        void OnValRec_AutoTimer(int nErrorCode, eDeviceCode eDevc, ushort unValue);
        void OnValRec_EventLevel(int nErrorCode, eChannel eChannel, ushort unValue);
        void OnValRec_DeviceProgramNo(int nErrorCode, eDeviceCode eDevc, ushort unValue);
    }
}
