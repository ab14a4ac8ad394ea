/*
 * Drives a connection to a device over a serial port or through a Bluetooth adapter, as a
 * VirtualDevice whose channels carry either device data or adapter command traffic. When the
 * adapter path is used, each adapter reply enters through OnProtocolReceived and goes into
 * ProcessDongleFeedback. There a state machine, keyed on connectionState and dongleCmd.Status,
 * checks the reply, sends the next command with SendCmdToBTDongle and moves on with
 * SetConnectionState, which raises ConnectionStateChanged. Command timeouts come back through
 * dongleCmd_CmdTimeoutTick, which retries the command or changes the path. Port open or failure
 * events, DSR changes and port exceptions start or restart the sequence, and Disconnect unwinds it
 * one stage per call. Disconnect and ProcessDongleFeedback share this state under lock(this).
 */
#define UseDecodeBluetoothPacket_DriverLevel
#define _useAnyComFlag_

using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MELTAZA.PETS.VelnoRo;
using MELTAZA.PETS.VelnoRo.OBCommPort;
using MELTAZA.Galmevia.MelriRex.Common;
using System.Linq;

namespace MELTAZA.Galmevia.MelriRex
{
    /// <summary>
    /// OB Bluetooth driver encapsulate the communication by using either a  
    /// RS232-Bluetooth converter with a bluetooth modem or a direct bluetooth
    /// connection. As front-end ComDevice is used.
    /// </summary>
    public class OBBluetoothDriver : VirtualDevice
    {
        #region Constants
        /// <summary>
        /// Assigned as BufferSize to every channel in OnInitChannelBluetoothDriver.
        /// </summary>
        private const int BLUETOOTH_DRV_BUFF_SIZE = 5000;
        public const string OB_BLUETOOTH_DONGLE_NAME = "EvvoDor USB Bluetooth Adapter";

        #endregion

        #region data members
        private ComPortSettings portSettings;
        /// <summary>
        /// Exposed both as this public field and through the read-only PortLines property.
        /// </summary>
        public ComPortLines portLines = new ComPortLines();
        private DeviceConfig deviceSettings;
        private bool isConnected;
        /// <summary>
        /// Current step of the connection. ProcessDongleFeedback, the timeout handler and
        /// Disconnect all branch on it, so write it through SetConnectionState so that the event
        /// and alive-command flag follow.
        /// </summary>
        protected ConnectionState connectionState;
        /// <summary>
        /// Short port name such as "COM4", taken from the text inside the channel source's
        /// parentheses. Cleared by CloseConnection and when the device state becomes Null.
        /// </summary>
        private string connectedPort = "";
        /// <summary>
        /// Full source name of the channel, set together with connectedPort.
        /// </summary>
        private string connectedPortFriendlyName = "";
        /// <summary>
        /// When true, and an address is stored in portSettings, BT_ConfigureDongle tries the stored
        /// device before starting an inquiry.
        /// </summary>
        private bool tryLastDeviceFirst;
        /// <summary>
        /// Set once the stored device has been called or an inquiry has been started after it. A
        /// later failed call is then retried rather than turned into an inquiry. Cleared by
        /// CloseConnection.
        /// </summary>
        private bool lastDeviceTried;
        /// <summary>
        /// Lets BT_GetNames call a device at once when exactly one matching device is found,
        /// instead of offering a list through BT_SelectDevice.
        /// </summary>
        private bool connectIfOnlyOneDevice = true;

        /// <summary>
        /// Tracks the last adapter command, its status, its timeout, the collected feedback and the
        /// scratch counters used by the state machine. The constructor hooks its timeout event.
        /// </summary>
        private DongleCmd dongleCmd = new DongleCmd(DongleCommands.NoCmd, DongleCmdStatus.None);
        /// <summary>
        /// Filled and sorted in BT_GetNames when the user has to pick a device, and cleared by
        /// PrepareInquiry. CallBluetoothDevice accepts only entries from this list.
        /// </summary>
        private List<BluetoothDevice> availableBluetoothDevices = new List<BluetoothDevice>();

        /// <summary>
        /// Inverse of the DSR line: a DSR change to false means the link is up. Written only in
        /// HandleBluetoothStatusChange.
        /// </summary>
        private bool bluetoothUp;
#pragma warning disable 0414
        /// <summary>
        /// The single started channel found by GetBluetoothDongleChannel in Start. Adapter sends
        /// and DongleProtocolEnabled use its first protocol, so both need Start to have run.
        /// </summary>
        private Channel dongleChannel;
#pragma warning restore 0414
 
        /// <summary>
        /// Last DSR value reported by the port. Only a change of value reaches
        /// HandleBluetoothStatusChange.
        /// </summary>
        private bool dsrStatus;
        /// <summary>
        /// Chooses between the adapter path (command and data modes over the adapter) and a plain
        /// port connection. Many branches in Disconnect, Suspend and the port handlers test it.
        /// </summary>
        protected bool connectingViaDongle;

        /// <summary>
        /// Set by Disconnect while an inquiry, a call or a name query is still running. Those steps
        /// cannot be broken off at once, so the state machine checks this flag on the next reply
        /// and calls Disconnect again from a cancel state. Cleared by CloseConnection.
        /// </summary>
        private bool cancelRequest;

        /// <summary>
        /// Maximum number of failed calls before giving up; DEF_MAX_REPEAT_CNT_INFINIT (-1) keeps
        /// retrying with no limit. For example, with 2 the count reaches 3 on the third failure, 3
        /// &gt; 2, and the call is cancelled.
        /// </summary>
        private int callRepeatCntMax = -1;
        private const int DEF_MAX_REPEAT_CNT_INFINIT = -1;

        public const int STD_ALIVE_CMD_INTERVAL = 500;
        /// <summary>
        /// Restored into SearchInterval when the device reports Alive.
        /// </summary>
        private int aliveCmdIntervalBackup;

        /// <summary>
        /// Set by callers when the adapter was reset while a device was still connected.
        /// BT_ConnectingDongle then reconnects to the listed device and switches to data mode
        /// instead of closing that connection. Cleared after use and by CloseConnection.
        /// </summary>
        private bool resume = false;
        /// <summary>
        /// When set, a connection found in the adapter's LIST reply is closed and the driver
        /// disconnects rather than reconnecting. Cleared after use and by CloseConnection.
        /// </summary>
        private bool closeSusp = false;
        /// <summary>
        /// Suppresses inquiries: the stored address is called even when its name doesn't pass the
        /// filter or no name is returned.
        /// </summary>
        private bool noInquiry = false;
        /// <summary>
        /// Failed call attempts since the last CloseConnection, compared with callRepeatCntMax.
        /// </summary>
        private int callRepeatCnt;

        /// <summary>
        /// Decides in HandleBluetoothStatusChange whether a lost Bluetooth link is called again or
        /// the driver disconnects.
        /// </summary>
        private bool autoReconnect = true;

        /// <summary>
        /// Configured option. When it is on, the name of the stored device is read first and the
        /// call goes through BT_GetNames.
        /// </summary>
        private bool getNameBeforeConnectEnabled;
        /// <summary>
        /// Holds, for the current attempt only, whether the name-first path was taken. It allows
        /// BT_GetNames to call the single device found even when connectIfOnlyOneDevice is false.
        /// </summary>
        private bool getNameBeforeConnect;

        private Queue<string[]> feedbackDongle = new Queue<string[]>();

        private ArrayList buffer = new ArrayList();

        /// <summary>
        /// Guards Start for AnyBT connections without the adapter, so a second Start while the port
        /// is still opening does nothing. HandlePortStatusChange clears it when the port opens or
        /// fails, and while it is set Disconnect does not close the connection.
        /// </summary>
        private bool openingPortForAnyCom;
        /// <summary>
        /// Checked and cleared in HandlePortStatusChange when an AnyBT port opens. That path raises
        /// AutoDisconnectOnRequestStarted and closes the connection.
        /// </summary>
        private bool disconnectRequeseted;

        #endregion

        #region events
        /// <summary>
        /// Raised by SendProtocolReceivedEvent, which reports whether anyone was subscribed.
        /// </summary>
        public event ProtocolReceivedEventHandler ProtocolReceived;
        /// <summary>
        /// Raised with the raw bytes of each adapter reply, after ProcessDongleFeedback has handled
        /// them.
        /// </summary>
        public event ProtocolReceivedEventHandler DongleProtocolReceived;
        /// <summary>
        /// Raised with the short COM name when a port fails to open in automatic or adapter mode,
        /// before Disconnect runs.
        /// </summary>
        public event PortOpenFailedEventHandler PortOpenFailed;
        /// <summary>
        /// Raised from SetConnectionState on every state change, and from Suspend to repeat an
        /// already suspended or disconnected state.
        /// </summary>
        public event ConnectionStateChangedEventHandler ConnectionStateChanged;
        /// <summary>
        /// Raised from OnProtocolReceived with the port status from the adapter, and from
        /// HandlePortStatusChange with a default-constructed status.
        /// </summary>
        public event PortPinStatusChangedEventHandler PortPintStatusChanged;
        /// <summary>
        /// Raised just before CloseConnection when a requested disconnect is carried out after an
        /// AnyBT port has opened.
        /// </summary>
        public event EventHandler AutoDisconnectOnRequestStarted;
        #endregion

        #region constructor & destructor

        /// <summary>
        /// The subscription is needed so that commands with no answer reach the timeout handling of
        /// the state machine.
        /// </summary>
        public OBBluetoothDriver()
        {
            dongleCmd.CmdTimeoutTick += new EventHandler(dongleCmd_CmdTimeoutTick);
        }

        /// <summary>
        /// Unsubscribing with a new delegate works because delegates to the same method on the same
        /// target compare equal.
        /// </summary>
        public override void DisposeEx()
        {
            base.DisposeEx();
            dongleCmd.CmdTimeoutTick -= new EventHandler(dongleCmd_CmdTimeoutTick);
        }

        #endregion

        #region properties
        /// <summary>
        /// Enables or disables the adapter protocol, the first protocol on the adapter channel.
        /// Setting it also resets the receive and protocol state of Channel, so each mode switch
        /// starts from that reset. Both accessors read dongleChannel, so they need Start to have
        /// run.
        /// </summary>
        public bool DongleProtocolEnabled
        {
            set 
            {
                OBBluetoothProtocol p = dongleChannel.Protocols[0] as OBBluetoothProtocol;
                if (p != null)
                {
                    p.Enabled = value;
                }
                if (Channel != null)
                {
                    Channel.ResetReceiveAndProtocol();
                    StdLogFile.LogFile.Log("Reset Channel");
                }
            }
            get
            {
                bool en = false;
                OBBluetoothProtocol p = dongleChannel.Protocols[0] as OBBluetoothProtocol;
                if (p != null)
                {
                    en = p.Enabled;
                }

                return en;
            }
        }

        /// <summary>
        /// Last DSR value received from the port status.
        /// </summary>
        public bool DSRStausLine
        {
            get { return dsrStatus; }
        }

        public ComPortSettings PortSettings
        {
            set { portSettings = value; }
            get { return portSettings; }
        }

        public ComPortLines PortLines
        {
            get { return portLines; }
        }

        public DeviceConfig DeviceSettings
        {
            set { deviceSettings = value; }
            get { return deviceSettings; }
        }

        public bool IsConnected
        {
            get { return isConnected; }
        }

        public string ConnectedPortShortName
        {
            get { return connectedPort; }
        }

        public string ConnectedPortFriendlyName
        {
            get { return connectedPortFriendlyName; }
        }

        /// <summary>
        /// Unlike a plain field write, the setter goes through SetConnectionState and so raises
        /// ConnectionStateChanged.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get { return connectionState; }
            set 
            {
                connectionState = value;
                SetConnectionState(connectionState);
            }
        }

        public bool TryLastDeviceFirst
        {
            get { return tryLastDeviceFirst; }
            set { tryLastDeviceFirst = value; }
        }

        public bool ConnectIfOnlyOneDevice
        {
            get { return connectIfOnlyOneDevice; }
            set { connectIfOnlyOneDevice = value; }
        }

        public List<BluetoothDevice> AvailableBluetoothDevices
        {
            get { return availableBluetoothDevices; }
        }

        public int AliveCmdIntervalBackup
        {
            get { return aliveCmdIntervalBackup; }
            set { aliveCmdIntervalBackup = value; }
        }

        public bool ConnectingViaDongle
        {
            get { return connectingViaDongle; }
            set { connectingViaDongle = value; }
        }

        public bool Resume
        {
            set { resume = value; }
            get { return resume; }
        }

        public bool CloseSusp
        {
            set { closeSusp = value; }
            get { return closeSusp; }
        }

        public bool NoInquiry
        {
            set { noInquiry = value; }
            get { return noInquiry; }
        }

        public bool AutoReconnect
        {
            set { autoReconnect = value; }
            get { return autoReconnect; }
        }

        public int CallRepeatCntMax
        {
            set { callRepeatCntMax = value; }
            get { return callRepeatCntMax; }
        }

        public int CallRepeatCnt
        {
            get { return callRepeatCnt; }
        }

        /// <summary>
        /// Static, so one value is shared by all driver instances. It defaults to 115200.
        /// </summary>
        public static int OBBluetoothDongleSpeed
        {
            get { return OBBluetoothDriver.obBluetoothDongleSpeed; }
            set { OBBluetoothDriver.obBluetoothDongleSpeed = value; }
        }

        public bool OpeningPortForAnyCom
        {
            get { return openingPortForAnyCom; }
        }

        /// <summary>
        /// Read and cleared by HandlePortStatusChange once an AnyBT port reopens.
        /// </summary>
        public bool DisconnectRequested
        {
            set { disconnectRequeseted = true; }
            get { return disconnectRequeseted; }
        }

        public bool RetrieveBluetoothNameBeforeConnect
        {
            set { getNameBeforeConnectEnabled = value; }
            get { return getNameBeforeConnectEnabled; }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Sends a command string through the first protocol of the adapter channel. It does
        /// nothing before Start has found that channel. Use SendCmdToBTDongle for commands the
        /// state machine must track.
        /// </summary>
        public void SendCmdBTDongle(string cmd)
        {
            if (dongleChannel != null)
            {
                MELTAZA.PETS.VelnoRo.Protocol p = dongleChannel.Protocols[0];
                if (p != null)
                {
                    // the CmdTag will allow to remove our "inject" from the received ones
                    p.Send(cmd, new MELTAZA.PETS.VelnoRo.OBCommPort.CmdTag());
                }
            }
        }

        /// <summary>
        /// Sends through SendTransparent of the adapter protocol; the cast requires that protocol
        /// to be an OBBluetoothProtocol.
        /// </summary>
        public void SendCmdBTDongleTransparent(string cmd)
        {
            if (dongleChannel != null)
            {

                MELTAZA.PETS.VelnoRo.Protocol p = dongleChannel.Protocols[0];
                if (p != null)
                {
                    ((OBBluetoothProtocol)p).SendTransparent(cmd);
                }
            }
        }

        /// <summary>
        /// Sets the DTR line by sending a one-byte payload (0x01 high, 0x00 low) tagged with
        /// DTRCtrlCmdTag, so the port layer treats it as a line control and not as data. The
        /// adapter channel is used when present; otherwise Channel is used.
        /// </summary>
        public void SwitchDTR(bool high)
        {
            byte[] tmp = new byte[1];

            if (high)
            {
                tmp[0] = 0x01;
            }
            else
            {
                tmp[0] = 0x00;
            }

            if ((Channel != null) || (dongleChannel != null))
            {
                Protocol p;
                if (dongleChannel != null)
                {
                    p = dongleChannel.Protocols[0];
                }
                else
                {
                    p = Channel.Protocols[0];
                }
                if (p != null)
                {
                    // the DTRCtrlCmdTag will allow to remove our "inject" from the received ones
                    p.Send(tmp, new MELTAZA.PETS.VelnoRo.OBCommPort.DTRCtrlCmdTag());
                }
            }
        }

        /// <summary>
        /// Same one-byte scheme as SwitchDTR, tagged with RTSCtrlCmdTag, but only ever sent on
        /// Channel.
        /// </summary>
        public void SwitchRTS(bool high)
        {
            byte[] tmp = new byte[1];

            if (high)
            {
                tmp[0] = 0x01;
            }
            else
            {
                tmp[0] = 0x00;
            }

            if (Channel != null)
            {

                Protocol p = Channel.Protocols[0];
                if (p != null)
                {
                    // the RTSCtrlCmdTag will allow to remove our "inject" from the received ones
                    p.Send(tmp, new MELTAZA.PETS.VelnoRo.OBCommPort.RTSCtrlCmdTag());
                }
            }
        }

        /// <summary>
        /// For AnyBT without the adapter, openingPortForAnyCom makes a repeated Start return early
        /// until the port has opened or failed. After the base start, the adapter channel is looked
        /// up. This throws when the adapter path is used and the number of started channels isn't
        /// exactly one.
        /// </summary>
        public override void Start()
        {
            if (!connectingViaDongle && (portSettings.ConnectionType == Common.ConnectionType.AnyBT))
            {
                if (openingPortForAnyCom)
                {
                    return;
                }
                openingPortForAnyCom = true;
            }
            base.Start();
            dongleChannel = GetBluetoothDongleChannel();
            if (connectingViaDongle)
            {
                StdLogFile.LogFile.Log("OB BT Adapter: " + dongleChannel.Source.Name);
            }
        }

        /// <summary>
        /// Sends only when no command is pending (status None). Any other status drops the command
        /// without notice, which is why every step calls dongleCmd.Reset() before sending. The
        /// command becomes LastCmd, status CmdSent, and its own timeout starts.
        /// </summary>
        public void SendCmdToBTDongle(DongleCommand cmd)
        {
            if (dongleCmd.Status == DongleCmdStatus.None)
            {
                SendCmdBTDongle(cmd.Cmd);
                dongleCmd.LastCmd = cmd;
                dongleCmd.Status = DongleCmdStatus.CmdSent;
                dongleCmd.SetCmdTimeout(cmd.Timeout);
            }
        }

        /// <summary>
        /// The mode switch is a 100 ms low pulse on DTR, not a text command, so no echo can arrive.
        /// The status is set straight to CmdAccepted, which makes BT_SwitchingToCmdMode and
        /// BT_ForceCmdMode look for the expected feedback only. LastCmd and the timeout must be set
        /// before the pulse so that an early reply is matched.
        /// </summary>
        public void SwitchToCmdMode()
        {
            dongleCmd.LastCmd = DongleCommands.SwitchToCmdMode;
            dongleCmd.Status = DongleCmdStatus.CmdAccepted;
            dongleCmd.SetCmdTimeout(DongleCommands.SwitchToCmdMode.Timeout);
            SwitchDTR(false);
            Thread.Sleep(100);
            SwitchDTR(true);
        }

        /// <summary>
        /// Each call advances the shutdown by one stage, and the state machine calls it again when
        /// a stage finishes. Example over the adapter from Connected: command mode and DTR pulse,
        /// then BT_SwitchingToCmdMode sends CloseConnection, then BT_ClosingBluetooth calls
        /// Disconnect. That call matches none of the earlier branches and reaches CloseConnection.
        /// </summary>
        public void Disconnect()
        {
            lock (this)
            {
                // Assuming DTR is already switched to high

                //Changing states from Connected directly to Disconnected
                //is not possible (e.g. by setting ConnectionType=Disabled.
                //This would set isConnected to false and clear the
                //portSettings.PortName (e.g. COM4) that we need .
                if (connectionState == ConnectionState.Disconnected)
                {
                    // Already disconnected: the state is only announced again.
                    SetConnectionState(ConnectionState.Disconnected);
                    return;
                }

                // Cleared before any branch, so IsConnected reads false while the remaining stages
                // run.
                isConnected = false;

                // switch OB BT adapter back to cmd mode if we came from DataMode
                if (connectingViaDongle)
                {
                    if (
                            connectionState == ConnectionState.Connecting
                            || connectionState == ConnectionState.Connected
                            || connectionState == ConnectionState.DeviceLost
                        )
                    {
                        // The protocol must be switched back to the adapter before the DTR pulse,
                        // or the adapter's answer would not be parsed as feedback.
                        InitForCmdMode();
                        SetConnectionState(ConnectionState.BT_SwitchingToCmdMode);
                        SwitchToCmdMode();
                        return;
                    }
                }

                // if connecting to bluetooth failed, we must cancel first
                if (
                    connectingViaDongle
                    && connectionState == ConnectionState.BT_Inquiry
                    )
                {
                    // Reset is needed because SendCmdToBTDongle refuses to send while the inquiry
                    // command is still pending. The cancel's echo leads on to BT_ResettingDongle,
                    // which sees cancelRequest and calls Disconnect again.
                    dongleCmd.Reset();
                    SetConnectionState(ConnectionState.BT_CancelInquiry);
                    SendCmdToBTDongle(DongleCommands.InquiryCancel);
                    cancelRequest = true;
                    return;
                }

                // if the dongle is in the process of asking multiple devices for their names, the process must be canceled first
                if (   
                       (connectionState == ConnectionState.BT_CallingDevice)
                    || (connectionState == ConnectionState.BT_GetNames)
                    )
                {
                    // These steps are not broken off here. Their handlers check cancelRequest on
                    // the next reply or timeout and call Disconnect from a cancel state.
                    cancelRequest = true;
                    return;
                }

                // While an AnyBT port is still opening, closing is skipped.
                if (!openingPortForAnyCom)
                {
                    CloseConnection();
                }
            }
        }

        /// <summary>
        /// Only the adapter path suspends. From Connected the port is closed through the Suspending
        /// state. From Suspended or Disconnected the current state is raised again, so a caller
        /// waiting for the event gets one. Any other state is left as it is.
        /// </summary>
        public void Suspend()
        {
            
            if (connectingViaDongle)
            {
                if (connectionState == ConnectionState.Connected)
                {
                    isConnected = false;
                    SetConnectionState(ConnectionState.Suspending);
                    CloseConnection();
                }
                else if (
                    connectionState == ConnectionState.Suspended
                    || connectionState == ConnectionState.Disconnected
                    )
                {
                    if (ConnectionStateChanged != null)
                    {
                        ConnectionStateChanged(this, new ConnectionStateChangedEventArgs(connectionState));
                    }
                }
            }
        }

        /// <summary>
        /// Works only while the driver waits in BT_SelectDevice, and only for a device whose name
        /// and address both match an entry of AvailableBluetoothDevices. The device's address
        /// replaces the "BluetoothAddress" placeholder of the call command, and BT_CallingDevice
        /// then handles the replies. Returns whether the device was found.
        /// </summary>
        public bool CallBluetoothDevice(BluetoothDevice device)
        {
            bool found = false;

            if (connectionState == ConnectionState.BT_SelectDevice)
            {
                foreach (BluetoothDevice d in availableBluetoothDevices)
                {
                    if ((device.Name == d.Name) && (device.Address == d.Address))
                    {
                        found = true;
                    }
                }

                if (found)
                {
                    SetConnectionState(ConnectionState.BT_CallingDevice);

                    DongleCommand cmd = DongleCommands.CallAddress;
                    cmd.Cmd = cmd.Cmd.Replace("BluetoothAddress", device.Address);
                    dongleCmd.SelectedDevice = device;
                    SendCmdToBTDongle(cmd);
                }
            }

            return found;
        }

        /// <summary>
        /// Takes the text from "COM" up to the next ")". For example "Serial Port (COM12)" gives
        /// "COM12". The name must contain "COM" with a ")" after it.
        /// </summary>
        public static String ExtractPortShortName(String longName)
        {
            int startIdx = longName.IndexOf("COM");
            int endIdx = longName.IndexOf(")", startIdx);
            string com = longName.Substring(startIdx, endIdx - startIdx);

            return com;
        }
        #endregion

        #region private & protected methods
        /// <summary>
        /// Returns the text between the first "(" and the first ")" of the source name. For example
        /// "Bluetooth link (COM7)" gives "COM7". The source name must contain both characters, in
        /// that order.
        /// </summary>
        private string GetConnectedPortNameShortName(Channel channel)
        {
            string s = channel.Source.Name;
            int startIdx = s.IndexOf('(');
            int endIdx = s.IndexOf(')');

            return (s.Substring(startIdx + 1, endIdx - startIdx - 1));

        }

        /// <summary>
        /// Two kinds of events are handled. A port status event raises PortPintStatusChanged and
        /// passes a DSR change on. An adapter data event is handed to the state machine only while
        /// the adapter protocol is enabled, and returns true. Every other event, and adapter data
        /// that arrives while the protocol is disabled, returns false.
        /// </summary>
        protected override bool OnProtocolReceived(ProtocolEvent ev)
        {
            bool result = false;

            if (ev is DongleStatusInfoProtocolEvent)
            {
                MELTAZA.PETS.VelnoRo.OBCommPort.OBCommPort.PortStatus1 ps1 = (MELTAZA.PETS.VelnoRo.OBCommPort.OBCommPort.PortStatus1)(ev as DongleStatusInfoProtocolEvent).StatusInfo;

                if (PortPintStatusChanged != null)
                {
                    PortPintStatusChanged(this, new PortPinStatusChangedEventArgs(ps1));
                }

                // Only a change of DSR triggers Bluetooth handling, so repeated status reports
                // with the same value do nothing.
                if (dsrStatus != ps1.DSR)
                {
                    dsrStatus = ps1.DSR;
                    HandleBluetoothStatusChange(dsrStatus);
                }
            }
            else if (ev is DongleProtocolEvent)
            {
                if (!this.DongleProtocolEnabled)
                {
                    result = false;
                    StdLogFile.LogFile.Log("--");
                    return result;
                }
                
                MemoryStream ms = ev.Data;

                BinaryReader br = new BinaryReader(ms);
                
                // The stream is rewound because it may be positioned at its end. It is rewound
                // again before the second read, since the first read for the log advanced it.
                br.BaseStream.Position = 0;

                string st = System.Text.Encoding.ASCII.GetString(br.ReadBytes((int)ms.Length));

                StdLogFile.LogFile.Log(st, false);

                byte[] b = new byte[ms.Length];
                br.BaseStream.Position = 0;
                b = br.ReadBytes((int)ms.Length);
                // The state machine sees the reply before DongleProtocolReceived subscribers do.
                ProcessDongleFeedback(b);

                if (DongleProtocolReceived != null)
                {
                    DongleProtocolReceived(this, new ProtocolReceivedEventArgs(b));
                }

                this.ResetRelaxedDeviceTimeout();


                result = true;
            }

            return result;
        }

        protected override void OnInitChannel(ChannelContainer sender, Channel channel)
        {
            OnInitChannelBluetoothDriver(channel);
        }

        /// <summary>
        /// Adds the adapter protocol to every channel. It is enabled only when the channel starts
        /// during BT_ConnectingDongle; otherwise the channel begins in data mode. Status and
        /// exception events of the channel are routed to this driver.
        /// </summary>
        protected void OnInitChannelBluetoothDriver(Channel channel)
        {

            OBBluetoothProtocol obBluetoothProtocol = new OBBluetoothProtocol();
            channel.Protocols.Add(obBluetoothProtocol);
            if (connectionState != ConnectionState.BT_ConnectingDongle)
            {
                obBluetoothProtocol.Enabled = false;
            }
            else
            {
                obBluetoothProtocol.Enabled = true;
            }

            channel.OnStatusChange += new Del_OnChannelStatusChange(channel_OnStatusChange);
            channel.OnChannelException += new Del_OnChannelException(channel_OnChannelException);
            channel.BufferSize = BLUETOOTH_DRV_BUFF_SIZE;
        }

        /// <summary>
        /// Returns the last started channel in the container, or null if none is started. On the
        /// adapter path exactly one started channel is required, otherwise an exception is thrown.
        /// </summary>
        private Channel GetBluetoothDongleChannel()
        {
            // if we are connecting via BT dongle than there should be only the BT dongle channel
            Channel result = null;
            int cntr = 0;

            foreach (Channel ch in ChannelContainer.Channels)
            {
                if (ch.Started == true)
                {
                    result = ch;
                    cntr++;
                }
            }

            if (connectingViaDongle && (cntr != 1))
            {
                result = null;
                throw new ApplicationException("Illegal state! Exactly one channel must be started for a connectin via OB BT adapter");
            }
            return result;
        }

        protected bool SendProtocolReceivedEvent(object sender, ProtocolReceivedEventArgs e)
        {
            bool result = false;

            if (ProtocolReceived != null)
            {
                ProtocolReceived(sender, e);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Entry point of the adapter state machine, run under lock(this) like Disconnect. Each
        /// reply is stored in dongleCmd.Feedback. While a command is in CmdSent, the reply is first
        /// checked as its echo, and processing stops unless the command counts as accepted after
        /// the echo. The switch then handles the reply for the current state and usually ends by
        /// sending the next command.
        /// </summary>
        private void ProcessDongleFeedback(byte[] data)
        {
            lock (this)
            {
                if (data == null) return;
                dongleCmd.Feedback.StoreTemp(data);
                
                if (dongleCmd.Status == DongleCmdStatus.CmdSent)
                {
                    if (dongleCmd.Status == DongleCmdStatus.CmdSent)
                    {
                        dongleCmd.CheckCmdEcho();
                    }

                    if (!dongleCmd.LastCmd.AcceptedAfterEcho) return;
                }
 
                switch (connectionState)
                {
                    #region CASE ConnectionState.BT_ReadDongleFeatures
                    case ConnectionState.BT_ReadDongleFeatures:

                        // Reading the control configuration: a bad reply resends the read. A
                        // matching configuration goes on to the PIN step. Any other configuration
                        // is written first, and the PIN step follows in BT_WriteDongleFeatures.
                        if (dongleCmd.Status != DongleCmdStatus.CmdEchoReceived) break;

                        //first check if configuration was set correctly
                        if (!dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb, 3))
                        {
                            dongleCmd.Reset();
                            SendCmdToBTDongle(dongleCmd.LastCmd);
                        }
                        else if (dongleCmd.CheckFeedbackSetControlConfig(dongleCmd.LastCmd.ExpectedFb))
                        {
                            dongleCmd.Reset();
                            SetConnectionState(ConnectionState.BT_ConnectingDongle);
                            // BT_ConnectingDongle is announced on the way, and SetPinCode then
                            // moves straight on to BT_ConfigureDongle.
                            SetPinCode(dongleCmd, ConnectionState.BT_ConfigureDongle);
                        }
                        else
                        {
                            dongleCmd.Reset();
                            SetConnectionState(ConnectionState.BT_WriteDongleFeatures);
                            SendCmdToBTDongle(DongleCommands.WirteControlConfig);
                        }

                        break;
                    #endregion
                    #region CASE ConnectionState.BT_WriteDongleFeatures
                    case ConnectionState.BT_WriteDongleFeatures:

                        // Once the write is echoed, configuration goes on with the PIN step as in
                        // the matching-configuration case.
                        if (dongleCmd.Status != DongleCmdStatus.CmdEchoReceived) break;

                        dongleCmd.Reset();
                        SetPinCode(dongleCmd, ConnectionState.BT_ConfigureDongle);

                        break;
                    #endregion
                    #region CASE ConnectionState.BT_ConnectingDongle
                    // Reached after the port opens and a List command is sent. A plain matching
                    // reply means no connection is open: the driver either disconnects (closeSusp)
                    // or reads the configuration. "LIST n" with n > 0 starts counting the n
                    // entries that follow, with status CmdAccepted.
                    case ConnectionState.BT_ConnectingDongle:

                        switch (dongleCmd.Status)
                        {
                            // wait for the command echo to arrive
                            case DongleCmdStatus.CmdEchoReceived:


                                if (dongleCmd.CheckCmdAccepted())
                                {
                                    // check if last command is transmitted before further processing
                                    if (dongleCmd.CheckFeedback())
                                    {
                                        dongleCmd.Reset();

                                        if (closeSusp)
                                        {
                                            Disconnect();
                                        }
                                        else
                                        {
                                            // already connected with correct device?
                                            if (portSettings.BluetoothName != "")
                                            {
                                                // The device stored in portSettings is taken as the
                                                // target; when no name is stored, a placeholder name
                                                // is used with the stored address.
                                                dongleCmd.SelectedDevice = new BluetoothDevice(portSettings.BluetoothName, portSettings.BluetoothAddress);
                                            }
                                            else
                                            {
                                                dongleCmd.SelectedDevice = new BluetoothDevice("BT Name Unknown", portSettings.BluetoothAddress);
                                            }

                                            dongleCmd.Reset();
                                            SendCmdToBTDongle(DongleCommands.ReadControlConfig);
                                            SetConnectionState(ConnectionState.BT_ReadDongleFeatures);
                                        }
                                    }
                                    // check if a list with connected devices is sent
                                    else if ((dongleCmd.Feedback.Tmp[0] == "LIST") && (Convert.ToInt32(dongleCmd.Feedback.Tmp[1]) > 0))
                                    {
                                        // For example, "LIST 2" sets TmpCnt1 = 2 and TmpCnt2 = 0.
                                        // The next two replies each increment TmpCnt2 in the
                                        // CmdAccepted branch, and the second one triggers the
                                        // decision.
                                        dongleCmd.TmpCnt1 = Convert.ToInt32(dongleCmd.Feedback.Tmp[1]);
                                        dongleCmd.TmpCnt2 = 0;
                                        // no processing when receiving next LIST entry
                                        dongleCmd.Status = DongleCmdStatus.CmdAccepted;
                                    }
                                    // no processing with all other feedback contents
                                }
                                else // Command wasn't accepted
                                {
                                    // A command that wasn't accepted is resent unchanged.
                                    dongleCmd.Reset();
                                    SendCmdToBTDongle(dongleCmd.LastCmd);
                                }

                                break;

                            // if command is accepted wait until last list entry has arrived
                            case DongleCmdStatus.CmdAccepted:

                                // Counts list entries. Nothing happens until the count reaches the
                                // announced total.
                                dongleCmd.TmpCnt2++;

                                if (dongleCmd.TmpCnt2 == dongleCmd.TmpCnt1)
                                {


                                    if (resume) //OB BT adapter reset occurred when already connected to device
                                    {

                                        // Resume keeps the listed connection: index 10 of the last
                                        // LIST entry is used as the device address, and the
                                        // adapter switches to data mode.
                                        dongleCmd.SelectedDevice = new BluetoothDevice(PortSettings.BluetoothName, dongleCmd.Feedback.Tmp[10]);

                                        SetConnectionState(ConnectionState.BT_SwitchingToDataMode);
                                        dongleCmd.Reset();
                                        SendCmdToBTDongle(DongleCommands.SwitchToDataMode);
                                        resume = false;
                                    }
                                    else if (closeSusp) //connecting to a different device
                                    {
                                        dongleCmd.Reset();
                                        SetConnectionState(ConnectionState.BT_ClosingBluetooth);
                                        SendCmdToBTDongle(DongleCommands.CloseConnection);
                                        closeSusp = false;
                                    }
                                    else //connecting to a different device
                                    {
                                        // Otherwise the listed connection is closed.
                                        // BT_ClosingOldConnection then lists again, and this
                                        // repeats until no connection is left.
                                        SetConnectionState(ConnectionState.BT_ClosingOldConnection);
                                        dongleCmd.Reset();
                                        SendCmdToBTDongle(DongleCommands.CloseConnection);
                                    }
                                }

                                break;
                        }

                        break;
                    #endregion
                    #region CASE ConnectionState.BT_ClosingOldConnection
                    // After a successful close the adapter is listed again, returning to
                    // BT_ConnectingDongle; a bad reply resends the close.
                    case ConnectionState.BT_ClosingOldConnection:

                        if (dongleCmd.Status != DongleCmdStatus.CmdEchoReceived)
                        {
                            break;
                        }

                        if (dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb, 2))
                        {
                            dongleCmd.Reset();
                            SetConnectionState(ConnectionState.BT_ConnectingDongle);
                            SendCmdToBTDongle(DongleCommands.List);
                        }
                        else
                        {
                            dongleCmd.Reset();
                            SendCmdToBTDongle(dongleCmd.LastCmd);
                        }

                        break;
                    #endregion
                    #region CASE ConnectionState.BT_ForceCmdMode
                    // Entered after a timeout in BT_ConnectingDongle or after the port opens in
                    // that state. SwitchToCmdMode has already set status CmdAccepted, so only the
                    // expected feedback is checked before listing again.
                    case ConnectionState.BT_ForceCmdMode:
                        if (dongleCmd.Status != DongleCmdStatus.CmdAccepted)
                        {
                            break;
                        }
                        if (dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb))
                        {
                            dongleCmd.Reset();
                            SetConnectionState(ConnectionState.BT_ConnectingDongle);
                            SendCmdToBTDongle(DongleCommands.List);
                        }
                        break;
                    #endregion
                    #region CASE ConnectionState.BT_ConfigureDongle
                    case ConnectionState.BT_ConfigureDongle:

                        // SetPinCode set the status to CmdEchoReceived itself, so the echo of the
                        // PIN command is checked here and not at the top of the method.
                        if (dongleCmd.Status != DongleCmdStatus.CmdEchoReceived)
                        {
                            return;
                        }

                        // check command echo and syntax
                        if (dongleCmd.CheckCmdEcho())
                        {
                            // if bluetooth address is>0 try to call last device first, otherwise start to search for devices
                            dongleCmd.Reset();
                            // The stored device is tried first only when an address is stored,
                            // tryLastDeviceFirst is set, and either its name passes the name
                            // filter or resume or noInquiry is set. In every other case the code
                            // falls through to an inquiry.
                            if ((portSettings.BluetoothAddress != null && portSettings.BluetoothAddress != "") 
                                && (tryLastDeviceFirst))
                            {
                                if (CompareBluetoothName(portSettings.BluetoothName) || resume || noInquiry)
                                {
                                    if (getNameBeforeConnectEnabled == false)
                                    {
                                        getNameBeforeConnect = false;
                                        
                                        dongleCmd.SelectedDevice = new BluetoothDevice(portSettings.BluetoothName, portSettings.BluetoothAddress);
                                         SetConnectionState(ConnectionState.BT_CallingDevice);

                                        DongleCommand cmd = DongleCommands.CallAddress;
                                        cmd.Cmd = cmd.Cmd.Replace("BluetoothAddress", portSettings.BluetoothAddress);
                                        SendCmdToBTDongle(cmd);
                                    }
                                    else
                                    {
                                        // Name-first path: BT_GetNames runs with a list holding
                                        // just the stored address, with AddressesProcessed already
                                        // 1. Its usual result handling then decides whether to
                                        // call the device.
                                        getNameBeforeConnect = true;

                                        SetConnectionState(ConnectionState.BT_GetNames);

                                        dongleCmd.BluetoothAddrs.Clear();

                                        // get name from dongle
                                        dongleCmd.BluetoothAddrs.Add(portSettings.BluetoothAddress);
                                        dongleCmd.BluetoothDevices.Clear();
                                        dongleCmd.AddressesProcessed = 1;

                                        DongleCommand cmd2 = DongleCommands.GetName;
                                        cmd2.Cmd = cmd2.Cmd.Replace("BluetoothAddress", dongleCmd.BluetoothAddrs[0]);
                                        SendCmdToBTDongle(cmd2);
                                    }

                                    break;
                                }
                            }
                            PrepareInquiry();
                            SetConnectionState(ConnectionState.BT_Inquiry);
                            SendCmdToBTDongle(DongleCommands.InquiryAddress);
                        }
                        else
                        {
                            dongleCmd.Reset();
                            SendCmdToBTDongle(dongleCmd.LastCmd);
                        }

                        break;
                    #endregion
                    #region CASE ConnectionState.BT_Inquiry
                    // Inquiry results come in two phases. First, INQUIRY_PARTIAL lines are counted
                    // in TmpCnt1 until an "INQUIRY n" summary arrives (n is compared with the
                    // count only for logging). Then one "INQUIRY address class" line per device
                    // follows. Each timeout is restarted on every reply because the inquiry's own
                    // timeout is special.
                    case ConnectionState.BT_Inquiry:

                        // reset timeout to default value of the dongle (Inquiry has special timeout)
                        dongleCmd.SetCmdTimeout(dongleCmd.LastCmd.Timeout);

                        switch (dongleCmd.Status)
                        {
                            case DongleCmdStatus.CmdEchoReceived:

                                // initial result feedback step, stay in process until complete result is received
                                if (dongleCmd.CheckCmdAccepted())
                                {
                                    if (dongleCmd.Feedback.Tmp[0] == "INQUIRY_PARTIAL")
                                    {
                                        dongleCmd.TmpCnt1++;
                                    }
                                }
                                else // Command wasn't accepted
                                {
                                    dongleCmd.Reset();
                                    SendCmdToBTDongle(dongleCmd.LastCmd);
                                }

                                break;

                            case DongleCmdStatus.CmdAccepted:

                                switch (dongleCmd.ProcessingState)
                                {
                                    case 0: // wait until last message of the dongle is received

                                        if (dongleCmd.Feedback.Tmp[0] == "INQUIRY_PARTIAL")
                                        {
                                            dongleCmd.TmpCnt1++;
                                        }
                                        else if (dongleCmd.Feedback.Tmp[0] == "INQUIRY")
                                        {
                                            dongleCmd.ProcessingState = 1;
                                            if (dongleCmd.TmpCnt1 != Convert.ToInt32(dongleCmd.Feedback.Tmp[1]))
                                            {
                                                StdLogFile.LogFile.Log("Inconsistent result of INQUIRY");
                                            }
                                        }

                                        // This runs for every reply in phase 0, so the address
                                        // list is empty when phase 1 begins.
                                        dongleCmd.BluetoothAddrs.Clear();
                                        dongleCmd.AddressesProcessed = 0;

                                        break;
                                    case 1:

                                        if (dongleCmd.Feedback.Tmp[0] == "INQUIRY")
                                        {
                                            // Only three-field entries are counted and parsed. The
                                            // third field is parsed as hex and masked to its low
                                            // 13 bits before filtering. For example "5A020C" gives
                                            // 0x5A020C & 0x1FFF = 0x020C.
                                            if (dongleCmd.Feedback.Tmp.Length == 3)
                                            {
                                                dongleCmd.TmpCnt2++;
                                                int cod = int.Parse(dongleCmd.Feedback.Tmp[2], NumberStyles.HexNumber);
                                                if (CompareBluetoothAssignedNum((cod & 0x1FFF)))
                                                {
                                                    dongleCmd.BluetoothAddrs.Add(dongleCmd.Feedback.Tmp[1]);
                                                }
                                            }
                                        }

                                        // For example, after three partial lines TmpCnt1 is 3, and
                                        // the result is evaluated only once the third entry has
                                        // set TmpCnt2 to 3.
                                        if (dongleCmd.TmpCnt2 != dongleCmd.TmpCnt1)
                                        {
                                            break;
                                        }

                                        // collect the names if addresses were found
                                        if (dongleCmd.BluetoothAddrs.Count > 0)
                                        {
                                            // Names are then queried one address at a time,
                                            // starting with the first; AddressesProcessed counts
                                            // queries sent, 1-based.
                                            SetConnectionState(ConnectionState.BT_GetNames);
                                            dongleCmd.Reset();

                                            // now get the names
                                            DongleCommand cmd = DongleCommands.GetName;
                                            cmd.Cmd = cmd.Cmd.Replace("BluetoothAddress", dongleCmd.BluetoothAddrs[0]);
                                            dongleCmd.AddressesProcessed = 1;
                                            SendCmdToBTDongle(cmd);
                                        }
                                        else
                                        {
                                            dongleCmd.Reset();
                                            // no devices were found so search again
                                            SetConnectionState(ConnectionState.BT_Inquiry);
                                            SendCmdToBTDongle(DongleCommands.InquiryAddress);
                                        }

                                        break;
                                }
                                break;
                        }

                        break;
                    #endregion
                    #region CASE ConnectionState.BT_GetNames
                    // One GetName command per collected address. Each reply adds a device when its
                    // name passes the filter. The next address is then queried, unless a cancel is
                    // pending. After the last one, the result decides between another inquiry, a
                    // direct call, or a selection list.
                    case ConnectionState.BT_GetNames:

                        // reset timeout to default value of the dongle (GetName has special timeout)
                        dongleCmd.SetCmdTimeout(dongleCmd.LastCmd.Timeout);

                        switch (dongleCmd.Status)
                        {
                            case DongleCmdStatus.CmdEchoReceived:

                                string fb = dongleCmd.LastCmd.ExpectedFb;
                                // The expected feedback contains the address being queried, taken
                                // from the list with index AddressesProcessed - 1.
                                fb = fb.Replace("BluetoothAddress", dongleCmd.BluetoothAddrs[dongleCmd.AddressesProcessed - 1]);

                                // check received name
                                if (dongleCmd.CheckFeedback(fb, 2))
                                {
                                    string name = "";
                                    // The name is rebuilt from field 2 onward. Quotes are trimmed
                                    // from both ends and a space is appended after each field. For
                                    // example the fields "My and Box" give "My Box " with a
                                    // trailing space.
                                    for (int i = 2; i < dongleCmd.Feedback.Tmp.Length; i++)
                                    {
                                        name += dongleCmd.Feedback.Tmp[i];
                                        name = name.Trim('\"');
                                        name += " ";                       
                                    }

                                    if (CompareBluetoothName(name))
                                    {
                                        dongleCmd.BluetoothDevices.Add(new BluetoothDevice(name, dongleCmd.Feedback.Tmp[1]));
                                    }
                                }

                                // check if canceled
                                if (cancelRequest)
                                {
                                    SetConnectionState(ConnectionState.BT_CancelGetNames);
                                    Disconnect();
                                }
                                // get next name
                                else if (dongleCmd.AddressesProcessed != dongleCmd.BluetoothAddrs.Count)
                                {
                                    dongleCmd.Reset();
                                    DongleCommand cmd = DongleCommands.GetName;
                                    dongleCmd.AddressesProcessed++;
                                    cmd.Cmd = cmd.Cmd.Replace("BluetoothAddress", dongleCmd.BluetoothAddrs[dongleCmd.AddressesProcessed - 1]);

                                    SendCmdToBTDongle(cmd);
                                }
                                else
                                {

                                    // Cases by device count. None, with inquiry allowed, searches
                                    // again. None with noInquiry calls the stored address under a
                                    // placeholder name. Exactly one is called when
                                    // connectIfOnlyOneDevice or the name-first path allows it.
                                    // Anything else goes to the user.
                                    if ((dongleCmd.BluetoothDevices.Count == 0) && !noInquiry)
                                    {
                                        dongleCmd.Reset();
                                        // no devices were found so open inquiry
                                        SetConnectionState(ConnectionState.BT_Inquiry);
                                        SendCmdToBTDongle(DongleCommands.InquiryAddress);
                                    }
                                        // no devices were found but inquiry shouldn't be performed
                                    else if ((dongleCmd.BluetoothDevices.Count == 0) && noInquiry)
                                    {
                                        dongleCmd.SelectedDevice = new BluetoothDevice("BT Name Invalid", portSettings.BluetoothAddress);
                                        dongleCmd.Reset();

                                        // connect to last device
                                        SetConnectionState(ConnectionState.BT_CallingDevice);

                                        DongleCommand cmd = DongleCommands.CallAddress;
                                        cmd.Cmd = cmd.Cmd.Replace("BluetoothAddress", portSettings.BluetoothAddress);
                                        SendCmdToBTDongle(cmd);
                                    }
                                        // call only existing device if the button is pressed a second time
                                    else if ((dongleCmd.BluetoothDevices.Count == 1) && (connectIfOnlyOneDevice || getNameBeforeConnect))
                                    {
                                        SetConnectionState(ConnectionState.BT_CallingDevice);
                                        dongleCmd.SelectedDevice = dongleCmd.BluetoothDevices[0];
                                        dongleCmd.Reset();

                                        // connect to last device
                                        DongleCommand cmd = DongleCommands.CallAddress;
                                        cmd.Cmd = cmd.Cmd.Replace("BluetoothAddress", dongleCmd.SelectedDevice.Address);
                                        SendCmdToBTDongle(cmd);
                                    }

                                    // send sorted list of devices to CLDeviceController and wait for selection there
                                    else
                                    {
                                        // The collected devices are added to the existing list,
                                        // sorted, and the driver waits in BT_SelectDevice until
                                        // CallBluetoothDevice is called.
                                        foreach (BluetoothDevice d in dongleCmd.BluetoothDevices)
                                        {
                                            availableBluetoothDevices.Add(d);
                                        }
                                        availableBluetoothDevices.Sort();

                                        // don't reset dongle, we'll finish this connection 
                                        // with the BluetoothDevice object the user selected
                                        dongleCmd.Reset();
                                        SetConnectionState(ConnectionState.BT_SelectDevice);
                                    }
                                }

                                break;
                            case DongleCmdStatus.SyntaxError:
                                // A syntax error in the name query cancels the inquiry; the
                                // cancel's echo then leads to a reset in BT_CancelInquiry.
                                dongleCmd.Reset();
                                SendCmdToBTDongle(DongleCommands.InquiryCancel);
                                break;
                        }
                        break;
                    #endregion
                    #region CASE ConnectionState.BT_CancelInquiry,
                    // Once the cancel is echoed the adapter is reset; a syntax error resends the
                    // cancel.
                    case ConnectionState.BT_CancelInquiry:

                        switch (dongleCmd.Status)
                        {
                            case DongleCmdStatus.CmdEchoReceived:

                                dongleCmd.Reset();
                                SetConnectionState(ConnectionState.BT_ResettingDongle);
                                SendCmdToBTDongle(DongleCommands.Reset);

                                break;
                            case DongleCmdStatus.SyntaxError:
                                dongleCmd.Reset();
                                SendCmdToBTDongle(DongleCommands.InquiryCancel);
                                break;
                        }
                        break;
                    #endregion
                    #region CASE ConnectionState.BT_ResettingDongle,
                    // After a reset the driver either finishes a pending cancel through Disconnect
                    // or starts a new inquiry. This closes the loop for an inquiry that timed out
                    // (timeout, cancel, reset, inquiry).
                    case ConnectionState.BT_ResettingDongle:

                        if (dongleCmd.Status != DongleCmdStatus.CmdEchoReceived)
                        {
                            break;
                        }

                        if (dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb, 1))
                        {
                            dongleCmd.Reset();
                            if (cancelRequest)
                            {
                                Disconnect();
                            }
                            else
                            {
                                PrepareInquiry();
                                SetConnectionState(ConnectionState.BT_Inquiry);
                                SendCmdToBTDongle(DongleCommands.InquiryAddress);
                            }
                        }
                        break;
                    #endregion
                    #region CASE ConnectionState.BT_CallingDevice
                    // A call has two phases in dongleCmd.ProcessingState. Phase 0 waits for the
                    // call result. Phase 1 waits up to 1000 ms for device traffic before data mode
                    // is entered, and the timeout handler enters data mode as well if none
                    // arrives. The echo step only moves the status to CmdAccepted, or resends and
                    // cancels as needed.
                    case ConnectionState.BT_CallingDevice:

                        switch (dongleCmd.Status)
                        {
                            case DongleCmdStatus.CmdEchoReceived:
                                if (dongleCmd.CheckCmdAccepted())
                                {
                                    dongleCmd.Status = DongleCmdStatus.CmdAccepted;
                                }
                                else // Command wasn't accepted
                                {
                                    if (cancelRequest)
                                    {
                                        SetConnectionState(ConnectionState.BT_CancelCallDevice);
                                        Disconnect();
                                    }
                                    else
                                    {
                                        dongleCmd.Reset();
                                        SendCmdToBTDongle(dongleCmd.LastCmd);
                                    }
                                }
                                break;
                            case DongleCmdStatus.CmdAccepted:

                                string feedback;

                                switch (dongleCmd.ProcessingState)
                                {
                                    case 0:

                                        feedback = dongleCmd.LastCmd.ExpectedFb;
                                        feedback = feedback.Replace("BluetoothAddress", dongleCmd.SelectedDevice.Address);

                                        // first check with the connected device address
                                        if (dongleCmd.CheckFeedback(feedback))
                                        {
                                            // go on with CLNC check
                                            lastDeviceTried = true;
                                            dongleCmd.ProcessingState = 1;

                                            // now check if dongle really connected to device and received CLNC packet
                                            dongleCmd.SetCmdTimeout(1000);
                                        }

                                        // internal pairing is deleted, we'll try  1 automatically inititated attempt to repair

                                        else if (dongleCmd.CheckFeedback("NO CARRIER 0 ERROR c02 RFC_CONNECTION_KEY_MISSING"))
                                        {
                                            // A missing pairing key triggers SetBtPair for the
                                            // address, then a new call from BT_WaitSetBtPair. This
                                            // counts as a failed attempt toward callRepeatCntMax.
                                            if (cancelRequest)
                                            {
                                                SetConnectionState(ConnectionState.BT_CancelCallDevice);
                        
                                                Disconnect();
                                            }
                                            else 
                                            {
                                                dongleCmd.Reset();
                                                SetConnectionState(ConnectionState.BT_WaitSetBtPair);

                                                DongleCommand cmd = DongleCommands.SetBtPair;
                                                cmd.Cmd = cmd.Cmd.Replace("BluetoothAddress", dongleCmd.SelectedDevice.Address);
                                                SendCmdToBTDongle(cmd);

                                                // The count is checked after the pairing command has
                                                // been sent. When it passes the limit, Disconnect
                                                // sees BT_CancelCallDevice and closes the
                                                // connection.
                                                if (callRepeatCntMax != DEF_MAX_REPEAT_CNT_INFINIT)
                                                {
                                                    callRepeatCnt++;

                                                    // give up after max number of retries (if not set to loop mode (DEF_MAX_REPEAT_CNT_INFINIT)
                                                    if (callRepeatCnt > callRepeatCntMax)
                                                    {
                                                        SetConnectionState(ConnectionState.BT_CancelCallDevice);
                                                        Disconnect();
                                                    }
                                                }
         
                                            }

                                        }
                                        else
                                        {
                                            // try again or start scanning
                                            if (cancelRequest)
                                            {
                                                SetConnectionState(ConnectionState.BT_CancelCallDevice);
                                                Disconnect();
                                            }
                                            // first, call last pairing
                                            else if (lastDeviceTried || noInquiry)
                                            {
                                                dongleCmd.Reset();
                                                SendCmdToBTDongle(dongleCmd.LastCmd);

                                                if (callRepeatCntMax != DEF_MAX_REPEAT_CNT_INFINIT)
                                                {
                                                    callRepeatCnt++;

                                                    // give up after max number of retries (if not set to loop mode (DEF_MAX_REPEAT_CNT_INFINIT)
                                                    if (callRepeatCnt > callRepeatCntMax)
                                                    {
                                                        SetConnectionState(ConnectionState.BT_CancelCallDevice);
                                                        Disconnect();
                                                    }
                                                }
                                            }
                                            // if that failed, do an inquiry
                                            else
                                            {
                                                lastDeviceTried = true;
                                                dongleCmd.Reset();
                                                PrepareInquiry();
                                                SetConnectionState(ConnectionState.BT_Inquiry);
                                                SendCmdToBTDongle(DongleCommands.InquiryAddress);
                                            }
                                        }

                                        break;
                                    case 1:

                                        // During a cancel the states pass through BT_BluetoothUp
                                        // to Connecting, so Disconnect takes its command-mode
                                        // branch and shuts down the open Bluetooth link properly.
                                        if (cancelRequest)
                                        {
                                            SetConnectionState(ConnectionState.BT_BluetoothUp);
                                            SetConnectionState(ConnectionState.Connecting);
                                            Disconnect();
                                        }

                                        // now I have a device address which was recently paired with my computer (the device could be in a different state)

                                        else {


                                        feedback = "bionic_link"; //Generic words that allow catching succesful connection

                                        // Any reply containing this text counts as the device
                                        // talking. The driver switches to data mode and stores the
                                        // called device in portSettings for the next connection.
                                        if (dongleCmd.CheckFeedbackFullString(feedback))
                                        {
                                            dongleCmd.Reset();
                                            SetConnectionState(ConnectionState.BT_BluetoothUp);
                                            SetConnectionState(ConnectionState.Connecting);
                                            portSettings.BluetoothAddress = dongleCmd.SelectedDevice.Address;
                                            portSettings.BluetoothName = dongleCmd.SelectedDevice.Name;
                                            InitForDataMode();
                                        }
                                    }
                                        break;
                                } // Switch
                                break;// Case

                        }// End of switch (dongleCmd.Status)

                        break;

                    #endregion
                    #region CASE ConnectionState.BT_WaitSetBtPair
                    case ConnectionState.BT_WaitSetBtPair:
                        {
                            // After the pairing command is echoed the same address is called
                            // again, back in BT_CallingDevice.
                            if (dongleCmd.Status != DongleCmdStatus.CmdEchoReceived) break;
                            dongleCmd.Reset();
                            SetConnectionState(ConnectionState.BT_CallingDevice);

                            DongleCommand cmd = DongleCommands.CallAddress;
                            cmd.Cmd = cmd.Cmd.Replace("BluetoothAddress", dongleCmd.SelectedDevice.Address);
                            SendCmdToBTDongle(cmd);//Send again the pairing commands 

                            break;
                        }
                    #endregion
                    #region CASE ConnectionState.BT_SwitchingToCmdMode,BT_ClosingBluetooth,
                    // Waits for the reply to the DTR pulse and then closes the Bluetooth link. A
                    // timeout here also closes the link.
                    case ConnectionState.BT_SwitchingToCmdMode:
                        if (dongleCmd.Status != DongleCmdStatus.CmdAccepted) break;
                        if (dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb))
                        {
                            dongleCmd.Reset();
                            SetConnectionState(ConnectionState.BT_ClosingBluetooth);
                            SendCmdToBTDongle(DongleCommands.CloseConnection);
                        }
                        break;
                    // A confirmed close calls Disconnect, which now reaches CloseConnection; a bad
                    // reply resends the close.
                    case ConnectionState.BT_ClosingBluetooth:
                        if (dongleCmd.Status != DongleCmdStatus.CmdEchoReceived)
                        {
                            break;
                        }
                        if (dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb, 2))
                        {
                            dongleCmd.Reset();
                            Disconnect();
                        }
                        else
                        {
                            dongleCmd.Reset();
                            SendCmdToBTDongle(dongleCmd.LastCmd);
                        }
                        break;
                    #endregion
                    #region CASE ConnectionState.HoldingConnection,
                    // Entered only from HandleAbnormalPortClose, which sets LastCmd to Reset with
                    // status CmdAccepted. The full expected reset text must appear before the
                    // adapter is switched back to data mode.
                    case ConnectionState.BT_HoldingConnection:
                        if (dongleCmd.Status != DongleCmdStatus.CmdAccepted)
                        {
                            break;
                        }
                        if (dongleCmd.CheckFeedbackFullString(dongleCmd.LastCmd.ExpectedFb))
                        {
                            dongleCmd.Reset();
                            SetConnectionState(ConnectionState.BT_SwitchingToDataMode);
                            SendCmdToBTDongle(DongleCommands.SwitchToDataMode);
                        }
                        break;
                    #endregion
                    #region CASE ConnectionState.BT_SwitchingToDataMode,
                    // Once the data-mode command is echoed, the protocol is switched to the device
                    // data, and the device's Alive report then completes the connection.
                    case ConnectionState.BT_SwitchingToDataMode:
                        if (dongleCmd.Status != DongleCmdStatus.CmdEchoReceived)
                        {
                            break;
                        }
                        dongleCmd.Reset();
                        SetConnectionState(ConnectionState.BT_BluetoothUp);
                        SetConnectionState(ConnectionState.Connecting);
                        InitForDataMode();
                        break;
                    #endregion
                    #region CASE ConnectionState.BT_SelectDevice, BT_BluetoothUp, Connecting, Connected
                    // These states expect no adapter replies, so any reply that arrives is
                    // ignored.
                    case ConnectionState.BT_SelectDevice:
                    case ConnectionState.BT_BluetoothUp:
                    case ConnectionState.Connecting:
                    case ConnectionState.Connected:
                        break;
                    #endregion
                    #region CASE
                    default:

                        // Every other state, the cancel states included, ends the attempt through
                        // Disconnect, which decides by state what is left to close.
                        StdLogFile.LogFile.Log("Invalid state while setting up bluetooth connection");
                        Disconnect();
                        break;
                    #endregion
                }
            }
        }
        private void PrepareInquiry()
        {
            availableBluetoothDevices.Clear();
            dongleCmd.PrepareInquiry();
        }
        /// <summary>
        /// The timeout is cleared first so it cannot fire again while being handled.
        /// BT_ConnectingDongle forces command mode, and BT_ForceCmdMode lists again. A call in
        /// phase 1 goes to data mode; in phase 0 with the command still in CmdSent it is resent.
        /// Inquiry is cancelled, a name query restarts the inquiry, and closing or cancel states
        /// finish through Disconnect. Any other state resends the last command.
        /// </summary>
        private void dongleCmd_CmdTimeoutTick(object sender, EventArgs e)
        {


            dongleCmd.ClearCmdTimeout();
            StdLogFile.LogFile.Log(connectionState.ToString() + ": Timeout (Cmd: " +
                dongleCmd.LastCmd.Cmd + ", State: " + dongleCmd.Status + ", Proc: " + dongleCmd.ProcessingState.ToString() + ")");
            switch (connectionState)
            {
                // processing of dongle features failed, restart
                case ConnectionState.BT_ConnectingDongle:

                    SetConnectionState(ConnectionState.BT_ForceCmdMode);
                    SwitchToCmdMode();
                    break;

                // sending OK to OB BT adapter failed, try again
                case ConnectionState.BT_ForceCmdMode:

                    SetConnectionState(ConnectionState.BT_ConnectingDongle);
                    dongleCmd.Reset();
                    SendCmdToBTDongle(DongleCommands.List);
                    break;

                // device didn't respond, so try again
                case ConnectionState.BT_CallingDevice:

                    if (dongleCmd.ProcessingState == 1)
                    {
                        if (cancelRequest)
                        {
                            SetConnectionState(ConnectionState.BT_BluetoothUp);
                            SetConnectionState(ConnectionState.Connecting);
                            Disconnect();
                        }
                        else
                        {
                            dongleCmd.Reset();
                            SetConnectionState(ConnectionState.BT_BluetoothUp);
                            SetConnectionState(ConnectionState.Connecting);
                            InitForDataMode();
                        }
                    }
                    else if ((dongleCmd.Status == DongleCmdStatus.CmdSent) && (dongleCmd.ProcessingState == 0))
                    {
                        dongleCmd.Reset();
                        SendCmdToBTDongle(dongleCmd.LastCmd);
                    }

                    break;

                case ConnectionState.BT_SwitchingToCmdMode:
                    dongleCmd.Reset();
                    SetConnectionState(ConnectionState.BT_ClosingBluetooth);
                    SendCmdToBTDongle(DongleCommands.CloseConnection);
                    break;

                case ConnectionState.BT_ClosingBluetooth:
                    dongleCmd.Reset();
                    Disconnect();
                    break;

                // processing inquiry takes longer, open a connection to stop this circle
                case ConnectionState.BT_Inquiry:
                    dongleCmd.Reset();
                    SetConnectionState(ConnectionState.BT_CancelInquiry);
                    SendCmdToBTDongle(DongleCommands.InquiryCancel);
                    break;

                case ConnectionState.BT_GetNames:
                    dongleCmd.Reset();
                    SetConnectionState(ConnectionState.BT_Inquiry);
                    SendCmdToBTDongle(DongleCommands.InquiryAddress);
                    break;

                case ConnectionState.BT_CancelCallDevice:
                    dongleCmd.Reset();
                    Disconnect();
                    break;

                default:
                    dongleCmd.Reset();
                    SendCmdToBTDongle(dongleCmd.LastCmd);
                    break;
            }
        }

        /// <summary>
        /// Stops the channels and blocks for 1000 ms. Port names, the pending command, the selected
        /// device and every per-attempt flag and counter are then reset, so the next attempt starts
        /// clean. The Disconnected state itself is not set here.
        /// </summary>
        private void CloseConnection()
        {
            if (!connectingViaDongle)
            {
                SetConnectionState(ConnectionState.Disconnecting);
            }
            Stop();

            Common.Misc.WaitBlocking(1000);

            connectedPort = "";
            connectedPortFriendlyName = "";

            // reset all transmission variables
            dongleCmd.Reset();
            dongleCmd.SelectedDevice = null;

            // reset driver variables
            cancelRequest = false;
            lastDeviceTried = false;
            closeSusp = false;
            resume = false;
            callRepeatCnt = 0;

        }


        /// <summary>
        /// Every state change goes through here. With a channel present, alive commands are forced
        /// in every state except Connected. The state is logged and ConnectionStateChanged is
        /// raised. The log file is closed on Disconnected.
        /// </summary>
        protected virtual void SetConnectionState(ConnectionState newState)
        {
            connectionState = newState;

            // if the connection is no longer to an AliveCmd generator the alive command
            // generation must be switched on explicitely!!
            if (Channel != null)
            {
                if (connectionState != ConnectionState.Connected)
                {
                    bForceAliveCmd = true;
                }
                else
                {
                    bForceAliveCmd = false;
                }
            }

            StdLogFile.LogFile.Log(connectionState.ToString());
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(this, new ConnectionStateChangedEventArgs(connectionState));
            }

            if (connectionState == ConnectionState.Disconnected)
            {
                StdLogFile.LogFile.Close();
            }

        }

        /// <summary>
        /// True for Disconnected and for every state whose enum value is below BT_CancelBtName.
        /// This depends on the adapter states being declared before that member, so the enum order
        /// must be kept when states are added.
        /// </summary>
        private bool IsDongleState()
        {
            bool result = false;

            if (
                (connectionState == ConnectionState.Disconnected)
                || (connectionState < ConnectionState.BT_CancelBtName)
                )
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// The adapter protocol is disabled so channel data goes to the device protocol, and device
        /// search and connection monitoring are turned back on.
        /// </summary>
        private void InitForDataMode()
        {
            DongleProtocolEnabled = false;
            DisableDeviceSearch = false;
            DeviceSettings.ConnectionMonitoring = true;
        }

        /// <summary>
        /// Reverses InitForDataMode. Device protocols are switched off for the CLegDriver subclass
        /// and monitoring is disabled, so the adapter's replies reach the state machine and don't
        /// count as a lost device.
        /// </summary>
        private void InitForCmdMode()
        {
            // disable alive command for cecom driver (can't be switched in front end)
            if (this is CLegDriver)
            {
                (this as CLegDriver).CLegProtocolEnabled = false;
                (this as CLegDriver).CLegDumpProtocolEnabled = false;
            }

            // disable device/connection monitoring
            deviceSettings.ConnectionMonitoring = false;

            // enable OB BT adapter bluetooth protocol
            DongleProtocolEnabled = true;
        }

        // no BT device name keyword is specified OR corresponds to one of the specified ones
        private bool CompareBluetoothName(string name)
        {
            bool result = false;

            // With no keywords configured, every name is accepted. Otherwise a name is accepted
            // when any keyword occurs in it as a substring. For example keyword "Box" accepts "My
            // Box 12 ".
            if ((deviceSettings.BluetoothIdString == null) || (deviceSettings.BluetoothIdString.GetLength(0)==0) )
            {
                result = true;
            }
            else
            {
                foreach (String s in deviceSettings.BluetoothIdString)
                {
                    if ((name.IndexOf(s)) != -1)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        // no BT device address is specified OR corresponds to one of the specified ones
        private bool CompareBluetoothAssignedNum(int num)
        {
            bool result = false;

            // With no values configured, every class is accepted. Otherwise the masked value must
            // equal one of them exactly. For example a list holding 0x020C accepts an entry whose
            // class field is "5A020C".
            if ((deviceSettings.BluetoothAssignedNum == null) || (deviceSettings.BluetoothAssignedNum.GetLength(0) == 0))
            {
                result = true;
            }
            else
            {
                foreach (int i in deviceSettings.BluetoothAssignedNum)
                {
                    if (i == num)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Moves to nextState, then turns authentication off for an empty PIN or sends the PIN in
        /// place of the "Pin" placeholder. The status is then forced to CmdEchoReceived, so the
        /// next reply skips the generic echo check and BT_ConfigureDongle checks it itself. Callers
        /// pass the dongleCmd field.
        /// </summary>
        private void SetPinCode(DongleCmd dongleCmd, ConnectionState nextState)
        {
            String auth = portSettings.BluetoothAuthPin;

            SetConnectionState(nextState);

            DongleCommand cmd;

            if (portSettings.BluetoothAuthPin == "")
            {
                cmd = DongleCommands.AuthentificationOff;

            }
            else
            {
                cmd = DongleCommands.AuthentificationPin;
                cmd.Cmd = cmd.Cmd.Replace("Pin", auth);
            }

            SendCmdToBTDongle(cmd);
            dongleCmd.Status = DongleCmdStatus.CmdEchoReceived;
        }

        protected void channel_OnChannelException(Channel Channel, Channel.ChannelException ex)
        {
            // indicates a bluetooth bug, which could finally freeze the system. 
            // Therefore the port is closed in COMPathport.Close already, but the 
            // channel must know.
            if (ex.SourceException.Message == "Port closed due to exception")
            {
                HandleAbnormalPortClose();
            }
        }


        /// <summary>
        /// A failed open in automatic or adapter mode clears the AnyCom guard, raises
        /// PortOpenFailed and disconnects. An open port turns monitoring back on when the adapter
        /// isn't used, carries out a pending AnyBT disconnect request, and clears the guard. Next
        /// comes the adapter step: in BT_ConnectingDongle the port name is recorded and List is
        /// sent, and in BT_ForceCmdMode the adapter is put into command mode.
        /// </summary>
        private void HandlePortStatusChange(Channel channel, Channel.ChannelStatusChange status)
        {
            // exit connection phase if something went wrong
            if ((PortSettings.ConnectionMethod == ConnectionMethod.Automatic) || connectingViaDongle)
            {
                if (status.SourceStatus == DataSourceStatus.Failed)
                {

                    openingPortForAnyCom = false;

                    if (PortOpenFailed != null)
                    {
                        // The short COM name is cut out of the source name, which therefore must
                        // contain "COM" with a ")" after it.
                        PortOpenFailed(channel, new PortOpenFailedEventArgs(ExtractPortShortName(
                            status.Source.Name)));
                    }
                    StdLogFile.LogFile.Log("PortOpen failed");
                    Disconnect();
                }
            }

            // if port is open again, don't automatically search for devices
            if (status.SourceStatus == DataSourceStatus.Open)
            {
                if (!ConnectingViaDongle)
                {
                    DisableDeviceSearch = false;
                    // while suspending disable monitoring until auto connect  succeeded
                    deviceSettings.ConnectionMonitoring = true;

                    StdLogFile.LogFile.Log("Mon = " + deviceSettings.ConnectionMonitoring);
                }
                if (!connectingViaDongle
                    && (portSettings.ConnectionType == Common.ConnectionType.AnyBT)
                    && (disconnectRequeseted == true)
                    )
                {
                    disconnectRequeseted = false;
                    // inform CLDevController that port disconnect occurred.
                    // CLDevController will call back Disconnect.
                    if (AutoDisconnectOnRequestStarted != null)
                    {
                        AutoDisconnectOnRequestStarted(this, new EventArgs());
                    }
                    CloseConnection();

                }
                openingPortForAnyCom = false;
            }


            if (connectionState == ConnectionState.BT_ConnectingDongle)
            {
                if (status.SourceStatus == DataSourceStatus.Open)
                {
                    connectedPort = GetConnectedPortNameShortName(channel);
                    portSettings.PortName = connectedPort;
                    connectedPortFriendlyName = channel.Source.Name;

                    SendCmdToBTDongle(DongleCommands.List);
                    // Raises ConnectionStateChanged again for the unchanged state, now that the
                    // port name fields are filled in.
                    SetConnectionState(connectionState);
                }
            }

            else if (connectionState == ConnectionState.BT_ForceCmdMode)
            {
                if (status.SourceStatus == DataSourceStatus.Open)
                {

                    connectedPort = GetConnectedPortNameShortName(channel);
                    portSettings.PortName = connectedPort;
                    connectedPortFriendlyName = channel.Source.Name;

                    InitForCmdMode();
                    SwitchToCmdMode();
                    SetConnectionState(connectionState);
                }
            }

            else if (status.SourceStatus == DataSourceStatus.PinStatus)
            {
                if (PortPintStatusChanged != null)
                {
                    // Pin status changes from the channel are reported with a default-constructed
                    // status, not with values read from the port.
                    PortPintStatusChanged(this, new PortPinStatusChangedEventArgs(new MELTAZA.PETS.VelnoRo.OBCommPort.OBCommPort.PortStatus1()));
                }
            }
        }

        /// <summary>
        /// Translates the base class's device state into connectionState. Alive sets the timeout
        /// for the connection type, records the port and the selected device in portSettings,
        /// restores the search interval and sets Connected. Lost sets DeviceLost unless the driver
        /// is suspending. Null clears the port names and sets Disconnected.
        /// </summary>
        protected override void OnDeviceConnectionStateInternal(Channel channel, DeviceConnectionState state)
        {

            #region PATCH: sometimes DeviceLost appears while still using the OB BT Adapter

            // Device reports are ignored while the driver is in an adapter state, so command
            // traffic is not taken as a lost or alive device.
            if (IsDongleState())
            {
                return;
            }

            #endregion

            if (state == DeviceConnectionState.Alive)
            {
                isConnected = true;

                if (portSettings.ConnectionType == Common.ConnectionType.Serial)
                {
                    
                    DeviceTimeout = deviceSettings.Timings.Lwl.ConnectionTimeout;
                }
                else
                {
                    DeviceTimeout = deviceSettings.Timings.Bluetooth.ConnectionTimeout;
                }

                connectedPort = GetConnectedPortNameShortName(channel);
                connectedPortFriendlyName = channel.Source.Name;

                // Save name and address of the connected device in portSettings. This could be used instead of CLUtil::GetBluetoothDevice
                portSettings.PortName = connectedPort;
                if (dongleCmd.SelectedDevice != null)
                {
                    portSettings.BluetoothAddress = dongleCmd.SelectedDevice.Address;
                    portSettings.BluetoothName = dongleCmd.SelectedDevice.Name;
                }

                // restore initial alive command interval
                SearchInterval = aliveCmdIntervalBackup;

                SetConnectionState(ConnectionState.Connected);
            }
            else if (state == DeviceConnectionState.Lost)
            {
                if (
                    (connectionState != ConnectionState.Suspended)
                    && (connectionState != ConnectionState.Suspending)
                    )
                {
                    SetConnectionState(ConnectionState.DeviceLost);
                }
            }
            else // DeviceConnectionState.Null
            {

                isConnected = false;

                connectedPort = "";
                connectedPortFriendlyName = "";

                // Since CloseConnection is still blocking, no additional
                // threads could interfere here, so this check for "old connection"
                // isn't needed anymore.

                SetConnectionState(ConnectionState.Disconnected);

            }
        }

        /// <summary>
        /// DSR high means the Bluetooth link is down. Only on the adapter path, and only in
        /// Connecting, Connected or DeviceLost, a lost link switches back to command mode. With
        /// autoReconnect the stored address is called again; without it, the driver cancels and
        /// Disconnect closes the connection from BT_CancelCallDevice.
        /// </summary>
        private void HandleBluetoothStatusChange(bool dsrStatus)
        {
            bluetoothUp = !dsrStatus;

            if (connectingViaDongle)
            {
                StdLogFile.LogFile.Log("DSR = " + dsrStatus);

                switch (connectionState)
                {
                    case ConnectionState.Connecting:
                    case ConnectionState.Connected:
                    case ConnectionState.DeviceLost:

                        if (!bluetoothUp)
                        {
                            InitForCmdMode();
                            // if this module is still in token the validation of connection
                            // will be finished
                            if (autoReconnect)
                            {
                                SetConnectionState(ConnectionState.BT_BluetoothDown);
                                SetConnectionState(ConnectionState.BT_CallingDevice);

                                DongleCommand cmd = DongleCommands.CallAddress;
                                cmd.Cmd = cmd.Cmd.Replace("BluetoothAddress", portSettings.BluetoothAddress);
                                dongleCmd.Reset();
                                SendCmdToBTDongle(cmd);
                            }
                            else
                            {
                                SetConnectionState(ConnectionState.BT_CancelCallDevice);
                                Disconnect();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// On the adapter path, command mode is restored and a reset command is pretended to be
        /// pending and accepted, with no timeout. BT_HoldingConnection then waits for the adapter's
        /// reset text before returning to data mode.
        /// </summary>
        private void HandleAbnormalPortClose() 
        {
            if (ConnectingViaDongle == true)
            {
                InitForCmdMode();
                dongleCmd.Reset();
                dongleCmd.LastCmd = DongleCommands.Reset;
                dongleCmd.Status = DongleCmdStatus.CmdAccepted;
                dongleCmd.ClearCmdTimeout();
                SetConnectionState(ConnectionState.BT_HoldingConnection);
            }
        }

        #endregion



        protected void channel_OnStatusChange(Channel channel, Channel.ChannelStatusChange status)
        {
            HandlePortStatusChange(channel, status);
        }

        /// <summary>
        /// Default adapter speed shared by every instance through OBBluetoothDongleSpeed.
        /// </summary>
        private static int obBluetoothDongleSpeed = 115200;
    }
}
