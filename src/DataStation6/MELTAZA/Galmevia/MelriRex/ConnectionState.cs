/*
 * Names each step of a link's life, from dongle setup and device search through connected,
 * suspended and lost. It then adds second names for some states and further states numbered after
 * them.
 */
namespace MELTAZA.Galmevia.MelriRex
{
    public enum ConnectionState
    {
        Disconnected,
        Disconnecting,
        BT_ConnectingDongle,
        BT_ClosingOldConnection,
        BT_ForceCmdMode,
        BT_ConfigureDongle,
        BT_Inquiry,
        BT_CancelInquiry,
        BT_GetNames,
        BT_CancelGetNames,
        BT_ResettingDongle,
        BT_SelectDevice,
        BT_CallingDevice,
        BT_CancelCallDevice,
        BT_BluetoothUp,
        BT_BluetoothDown,
        BT_SwitchingToCmdMode,
        BT_ClosingBluetooth,
        BT_HoldingConnection,
        BT_SwitchingToDataMode,
        Connecting,
        Connected,
        DeviceLost,  // für Suspend aus USB
        Reconnecting,  // für Reconnect nach USB-Suspend
        Suspending,
        Suspended,
        /// <summary>
        /// These come after Suspended and so take values 26 to 29, away from the other BT_ members;
        /// code that relies on numeric values depends on this order.
        /// </summary>
        BT_ReadDongleFeatures,
        BT_WriteDongleFeatures,
        BT_WaitSetBtPair,
        BT_SetPinCode,
        SimpleAuth,
        // The names the FAPI com layer's editors use for the states above, and its own ones.
        eConnStateLibDisconnected = Disconnected,
        eConnStateDeviceLost = DeviceLost,
        eConnStateConnected = Connected,
        Running = Connected,
        eConnStateCallingDevice = BT_CallingDevice,
        eConnStateBluetoothUP = BT_BluetoothUp,
        /// <summary>
        /// Starting at SimpleAuth + 1 gives 31, and 32 to 35 for the members below; without it they
        /// would follow eConnStateBluetoothUP (14) and reuse 15 onward.
        /// </summary>
        eConnStateDongleNotFound = SimpleAuth + 1,
        eConnStateConnectionLost,
        eConnStateDeviceDetected,
        eConnStateDeviceConnected,
        Single_Device_Steuern,
    }
}
