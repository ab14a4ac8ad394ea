namespace MELTAZA.Galmevia.RalleRex
{
    /// <summary>The device (actuator) a FAPI command addresses; the names are the aliases the editors use.</summary>
    public enum eDeviceCode : byte
    {
        devcHand = 0x01,
        eDEVC_Hand = devcHand,
        HAND = devcHand,
        Hand = devcHand,
        OBU1 = devcHand,
        eDEVC_Wrist = 0x02,
        eDEVC_Elbow = 0x03,
        eDEVC_HandWristMobile = 0x04,
        EDevCSMOO2 = 0x05
    }

    /// <summary>The EMG input channel.</summary>
    public enum eChannel : byte
    {
        CH1 = 0x01,
        Ch1 = CH1,
        CHANNEL_1 = CH1,
        One = CH1,
        CH2 = 0x02,
        Ch2 = CH2,
        CHANNEL_2 = CH2,
        Two = CH2
    }

    public enum eMotionDirection : byte
    {
        None = 0x00,
        Undefined = None,
        OPEN = 0x01,
        eMdir_Opening = OPEN,
        CH1_OPEN = OPEN,
        Lo = OPEN,
        motdirCpMIN = OPEN,
        CLOSE = 0x02,
        eMdir_Closing = CLOSE,
        CH1_CLOSE = CLOSE,
        Hi = CLOSE,
        motdirCpMAX = CLOSE,
        OPEN_APEX = 0x03,
        CH2_OPEN = OPEN_APEX,
        CLOSE_APEX = 0x04,
        CH2_CLOSE = CLOSE_APEX,
        eXClw_ePronation = 0x05
    }

    public enum eKindOfThreshold : byte
    {
        On = 0x01,
        eThreshold_ON = On,
        Lo = 0x02,
        eThreshold_LO = Lo,
        Hi = 0x03,
        High = Hi,
        eThreshold_HI = Hi,
        HiLevelThreshold = Hi,
        OPERATIONRANGE_THRESHOLD = 0x04,
        EventThreshold = 0x05,
        CoCoThreshold = 0x06
    }

    public enum eSignalStrength
    {
        eNone,
        eWeak,
        eMedium,
        eStrong
    }

    public enum eDeviceInfo : byte
    {
        HAND_LEFT = 0x00,
        HandSide_Left = HAND_LEFT,
        Left_hand = HAND_LEFT,
        HAND_RIGHT = 0x01,
        HandSide_Right = HAND_RIGHT,
        Right_hand = HAND_RIGHT,
        Right = HAND_RIGHT,
        IS_MYOBOY_4 = 0x10,
        IS_MYOBOY_SIXTEEN = 0x11
    }

    public enum eProgramMatchResult
    {
        ePmr_Error = -1,
        Different = 0,
        Equal = 1,
        EqualByName = 2,
        ePmr_MatchingFavorit = 3
    }

    public enum eAppState
    {
        eAppState_None = 0,
        NoInit = eAppState_None,
        Disabled = 1,
        Enabled = 2,
        eAppState_ConnSync = 3,
        eAppState_SettingsLoaded = 4
    }

    /// <summary>
    /// The editors' view of the device link (the driver's own states are MelriRex.ConnectionState):
    /// inactive, connecting (the editors' "connected" while the link is built), disconnecting, the
    /// link up and active while the settings are read, and synchronized (online: settings and TMEM read).
    /// </summary>
    public enum eConnectionState
    {
        eConnState_Disconnected = 0,
        Inactive = eConnState_Disconnected,
        eConnState_Connecting = 1,
        Connected = eConnState_Connecting,
        eConnState_Disconnecting = 2,
        eConnState_LinkUp = 3,
        Active = eConnState_LinkUp,
        eConnState_Synchronized = 4,
        Synced = eConnState_Synchronized,
        Online = eConnState_Synchronized,
        cscSynchronized = eConnState_Synchronized
    }

    public enum eSide
    {
        HAND_LEFT = 0,
        Left = HAND_LEFT,
        HAND_RIGHT = 1
    }
}
