/*
 * Drives a serial connection to a device, either directly or through a Bluetooth adapter dongle.
 * On the dongle path it runs a text-command state machine that configures the dongle, searches for
 * devices, reads their names, sets a PIN and calls the chosen device, then hands the port over to
 * the data protocols. Incoming data reaches OnProtocolReceived and is routed by event type: dongle
 * text goes to ProcessDongleFeedback, DSR changes go to HandleBluetoothStatusChange, and standard
 * frames go to the simple authentication exchange. connectionState decides what each reply or
 * timeout means, while the shared dongleCmd object keeps the last command, its status, counters
 * and collected addresses between calls. Every command sent through SendCmdToBTDongle arms a
 * timeout, and dongleCmd_CmdTimeoutTick then retries, switches state or cancels.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO.Ports;
using System.Text;
using MELTAZA.Galmevia.MelriRex.Common;
using MELTAZA.PETS.VelnoRo;
using Timer = System.Threading.Timer;


namespace MELTAZA.Galmevia.MelriRex
{
	//##################
	//## OBBluetoothDriver
	//##################

	public class OBBluetoothDriver : VirtualDevice
	{
		private Queue<string[]> feedbackDongle = new System.Collections.Generic.Queue<string[]>();
		private Channel dongleChannel;
		/// <summary>
		/// Last DSR level seen in a port status event; only a change of it is passed on to
		/// HandleBluetoothStatusChange.
		/// </summary>
		private bool dsrStatus;
		private ArrayList buffer = new ArrayList();

		/// <summary>
		/// Sentinel for callRepeatCntMax meaning call attempts are not limited;
		/// CheckCancelOnCmdRepetition and the BT_CallingDevice branch skip their limits while it is
		/// set.
		/// </summary>
		const int DEF_MAX_REPEAT_CNT_INFINIT = -1;
		public const string OB_BLUETOOTH_DONGLE_NAME = "Contoso USB Bluetooth Adapter";
		public const int STD_ALIVE_CMD_INTERVAL = 500;
		/// <summary>
		/// A selected device whose name contains this marker needs the simple authentication
		/// exchange once the link is up; SetPinCode checks for it.
		/// </summary>
		public const string SIMPLE_AUTH_STR = "[3]";
		public ComPortLines portLines = new ComPortLines();
		private string connectedPort = "";
		private string connectedPortFriendlyName = "";
		private bool connectIfOnlyOneDevice = true;
		/// <summary>
		/// Shared tracker for the dongle state machine: last command and its status, repeat and
		/// timeout counters, collected addresses and names, and the device chosen to call. Its
		/// timeout event drives dongleCmd_CmdTimeoutTick.
		/// </summary>
		private DongleCmd dongleCmd = new DongleCmd(DongleCommands.NoCmd, DongleCmdStatus.None);
		private List<BluetoothDevice> availableBluetoothDevices = new List<BluetoothDevice>();
		/// <summary>
		/// Upper bound for callRepeatCnt: with 3, the counter reaches 4 on the fourth failed call
		/// and the attempt is cancelled. DEF_MAX_REPEAT_CNT_INFINIT removes the bound.
		/// </summary>
		private int callRepeatCntMax = DEF_MAX_REPEAT_CNT_INFINIT;
		private int callRepeatCnt;
		private bool autoReconnect = true;
		/// <summary>
		/// Timer state for the simple authentication key; its tick resends the key at most twice
		/// before giving up.
		/// </summary>
		SimpleAuthCmd simpleAuthCmd = new SimpleAuthCmd();
		const int BLUETOOTH_DRV_BUFF_SIZE = 5000;

		public event ProtocolReceivedEventHandler ProtocolReceived;
		public event ProtocolReceivedEventHandler DongleProtocolReceived;
		public event PortOpenFailedEventHandler PortOpenFailed;
		public event ConnectionStateChangedEventHandler ConnectionStateChanged;
		public event PortPinStatusChangedEventHandler PortPintStatusChanged;
		public event EventHandler AutoDisconnectOnRequestStarted;

		/// <summary>
		/// Both timeout events are wired here because retries and state changes after silence
		/// happen only in their handlers.
		/// </summary>
		public OBBluetoothDriver()
		{
			dongleCmd.CmdTimeoutTick += new EventHandler(dongleCmd_CmdTimeoutTick);
			simpleAuthCmd.CmdTimeoutTick += new EventHandler(simpleAuth_CmdTimeoutTick);
		}

		public override void DisposeEx()
		{
			base.DisposeEx();
			dongleCmd.CmdTimeoutTick -= new EventHandler(dongleCmd_CmdTimeoutTick);
		}

		//++++++++++++++++++++++++++++++++
		//+++ Status Flags
		//++++++++++++++++++++++++++++++++

		public bool DongleProtocolEnabled
		{
			// Index 0 is the dongle protocol that OnInitChannelBluetoothDriver adds first; both
			// accessors need dongleChannel, which Start sets.
			get
			{
				return GetProtocolStatus(0);
			}
			set
			{
				SwitchProtocol(0, value);
			}
		}

		/// <summary>
		/// Index 1 is the BasicProtocol added second in OnInitChannelBluetoothDriver; it carries
		/// data-mode and simple authentication frames.
		/// </summary>
		public bool BasicProtoclEnabled
		{
			get
			{
				return GetProtocolStatus(1);
			}
			set
			{
				SwitchProtocol(1, value);
			}
		}

		/// <summary>
		/// HandleBluetoothStatusChange treats a high level here as the Bluetooth link being down.
		/// </summary>
		public bool DSRStausLine
		{
			get { return dsrStatus; }
		}

		//++++++++++++++++++++++++++++++++
		//+++ PortSettings
		//++++++++++++++++++++++++++++++++

		ComPortSettings portSettings;
		public ComPortSettings PortSettings
		{
			get
			{
				return portSettings;
			}
			set
			{
				portSettings = value;
			}
		}

		public ComPortLines PortLines
		{
			get { return portLines; }
		}

		DeviceConfig deviceSettings;
		public DeviceConfig DeviceSettings
		{
			get
			{
				return deviceSettings;
			}
			set
			{
				deviceSettings = value;
			}
		}

		//++++++++++++++++++++++++++++++++
		//+++ ConnectionData
		//++++++++++++++++++++++++++++++++
		bool isConnected = false;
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

		protected ConnectionState connectionState;
		public ConnectionState ConnectionState
		{
			get { return connectionState; }
			// The field is assigned here and again in SetConnectionState, which also updates the
			// alive-command flag, logs and raises ConnectionStateChanged.
			set
			{
				connectionState = value;
				SetConnectionState(connectionState);
			}
		}

		/// <summary>
		/// When set and an address is stored, BT_ConfigureDongle tries that address (directly or
		/// after a name lookup) before falling back to a full inquiry.
		/// </summary>
		bool tryLastDeviceFirst = false;
		public bool TryLastDeviceFirst
		{
			get
			{
				return tryLastDeviceFirst;
			}
			set
			{
				tryLastDeviceFirst = value;
			}
		}

		/// <summary>
		/// Set once a call on a target has been tried, so the next failed call is repeated instead
		/// of starting another inquiry; CloseConnection clears it.
		/// </summary>
		bool lastDeviceTried = false;

		/// <summary>
		/// Inverse of the DSR level, updated on every DSR change.
		/// </summary>
		bool bluetoothUp = false;

		/// <summary>
		/// When the name lookup ends with exactly one matching device, it is called without waiting
		/// for CallBluetoothDevice.
		/// </summary>
		public bool ConnectIfOnlyOneDevice
		{
			get
			{
				return connectIfOnlyOneDevice;
			}
			set
			{
				connectIfOnlyOneDevice = value;
			}
		}

		public List<BluetoothDevice> AvailableBluetoothDevices
		{
			get { return availableBluetoothDevices; }
		}

		/// <summary>
		/// Selects the dongle path: Start then requires exactly one started channel, and
		/// Disconnect, Suspend and DSR handling go through the dongle's command mode.
		/// </summary>
		protected bool connectingViaDongle = false;

		public bool ConnectingViaDongle
		{
			get { return connectingViaDongle; }
			set { connectingViaDongle = value; }
		}

		/// <summary>
		/// Copied into the base SearchInterval when the device reports Connected.
		/// </summary>
		int aliveCmdIntervalBackup = 0;
		public int AliveCmdIntervalBackup
		{
			get { return aliveCmdIntervalBackup; }
			set { aliveCmdIntervalBackup = value; }
		}

		/// <summary>
		/// Set by Disconnect while a call, name lookup or inquiry is in flight; the feedback and
		/// timeout handlers see it and finish the teardown. CloseConnection clears it.
		/// </summary>
		bool cancelRequest = false;
		public bool Resume
		{
			get { return resume; }
			set { resume = value; }
		}
		/// <summary>
		/// With resume set, a dongle that still lists connections switches straight to data mode on
		/// the last listed entry instead of closing it; it is cleared once used and in
		/// CloseConnection.
		/// </summary>
		bool resume = false;

		public bool CloseSusp
		{
			get { return closeSusp; }
			set { closeSusp = value; }
		}
		/// <summary>
		/// With closeSusp set, a listed dongle connection is closed and the attempt then ends in
		/// Disconnect instead of calling again; it is cleared once used and in CloseConnection.
		/// </summary>
		bool closeSusp = false;

		/// <summary>
		/// With noInquiry set, the stored address is used without a device search: failed name
		/// lookups and calls are repeated on the same address, and an empty name result still
		/// connects under a placeholder name.
		/// </summary>
		bool noInquiry = false;

		public bool NoInquiry
		{
			get { return noInquiry; }
			set { noInquiry = value; }
		}

		public bool AutoReconnect
		{
			get
			{
				return autoReconnect;
			}
			set
			{
				autoReconnect = value;
			}
		}

		public int CallRepeatCntMax
		{
			get
			{
				return callRepeatCntMax;
			}
			set
			{
				callRepeatCntMax = value;
			}
		}

		public int CallRepeatCnt
		{
			get { return callRepeatCnt; }
		}

		/// <summary>
		/// Serial speed for the dongle port; being static, it is shared by every driver instance.
		/// </summary>
		static int obBluetoothDongleSpeed = 115200;
		public static int OBBluetoothDongleSpeed
		{
			get { return obBluetoothDongleSpeed; }
			set { obBluetoothDongleSpeed = value; }
		}

		/// <summary>
		/// Keeps Start from opening a second port on a direct Bluetooth connection.
		/// HandlePortStatusChange clears it when the port opens or fails, and Disconnect skips
		/// CloseConnection while it is set.
		/// </summary>
		bool openingPortForAnyCom = false;
		public bool OpeningPortForAnyCom
		{
			get { return openingPortForAnyCom; }
		}

		/// <summary>
		/// Checked when the port opens on a direct Bluetooth connection: the connection is then
		/// closed at once and AutoDisconnectOnRequestStarted is raised.
		/// </summary>
		bool disconnectRequeseted = false;
		public bool DisconnectRequested
		{
			get { return disconnectRequeseted; }
			set { disconnectRequeseted = true; }
		}
		/// <summary>
		/// Public switch that makes BT_ConfigureDongle look up the stored address's name before
		/// calling it.
		/// </summary>
		bool getNameBeforeConnectEnabled = false;

		/// <summary>
		/// Per-attempt flag set when BT_GetNames was entered for the stored address alone, so the
		/// single device found is called even when ConnectIfOnlyOneDevice is off.
		/// </summary>
		bool getNameBeforeConnect = false;

		public bool RetrieveBluetoothNameBeforeConnect
		{
			get
			{
				return getNameBeforeConnectEnabled;
			}
			set
			{
				getNameBeforeConnectEnabled = value;
			}
		}
		/// <summary>
		/// When set, SetPinCode sends the configured PIN unchanged instead of the value
		/// Misc.CalcIndividualPinCode derives from the device name.
		/// </summary>
		bool forceOldPinCode;

		public bool ForceOldPinCode
		{
			set { this.forceOldPinCode = value; }
			get { return this.forceOldPinCode; }
		}

		/// <summary>
		/// Decided in SetPinCode from the device name; when set, the link passes through SimpleAuth
		/// before data mode.
		/// </summary>
		bool simpleAuthRequired = false;

		//++++++++++++++++++++++++++++++++
		//+++ SendCommands
		//++++++++++++++++++++++++++++++++

		public void SendCmdBTDongle(string cmd)
		{
			// Text goes out through protocol 0 of the dongle channel; nothing is sent before Start
			// has found that channel.
			if (dongleChannel != null)
			{
				Protocol protocol = dongleChannel.Protocols[0];
				if (protocol != null)
				{
					MELTAZA.PETS.VelnoRo.OBCommPort.CmdTag tag = new MELTAZA.PETS.VelnoRo.OBCommPort.CmdTag();
					protocol.Send(cmd, tag);
				}
			}
		}

		public void SendCmdBTDongleTransparent(string cmd)
		{
			if (dongleChannel != null)
			{
				Protocol protocol = dongleChannel.Protocols[0];
				if (protocol != null)
				{
					// Index 0 holds the OBBluetoothProtocol placed there by
					// OnInitChannelBluetoothDriver.
					OBBluetoothProtocol btProt = protocol as OBBluetoothProtocol;
					btProt.SendTransparent(cmd);
				}
			}
		}

		/// <summary>
		/// The level travels as a one-byte payload, 1 for high and 0 for low, with a DTR control
		/// tag; the dongle channel is preferred over the base Channel.
		/// </summary>
		public void SwitchDTR(bool high)
		{
			Byte[] data = new Byte[1];
			if (high)
				data[0] = 1;
			else
				data[0] = 0;
			if (Channel != null || dongleChannel != null)
			{
				Protocol protocol;
				if (dongleChannel != null)
				{
					protocol = dongleChannel.Protocols[0];
				}
				else
				{
					protocol = Channel.Protocols[0];
				}
				if (protocol != null)
				{
					MELTAZA.PETS.VelnoRo.OBCommPort.DTRCtrlCmdTag tag = new MELTAZA.PETS.VelnoRo.OBCommPort.DTRCtrlCmdTag();
					protocol.Send(data, tag);
				}
			}
		}

		/// <summary>
		/// Same one-byte encoding as SwitchDTR, but only through the base Channel.
		/// </summary>
		public void SwitchRTS(bool high)
		{
			Byte[] data = new Byte[1];
			if (high)
				data[0] = 1;
			else
				data[0] = 0;
			if (Channel != null)
			{
				Protocol protocol = Channel.Protocols[0];
				if (protocol != null)
				{
					MELTAZA.PETS.VelnoRo.OBCommPort.RTSCtrlCmdTag tag = new MELTAZA.PETS.VelnoRo.OBCommPort.RTSCtrlCmdTag();
					protocol.Send(data, tag);
				}
			}
		}

		//++++++++++++++++++++++++++++++++
		//+++ Func 
		//++++++++++++++++++++++++++++++++

		public override void Start()
		{
			// A second Start while a direct Bluetooth port is still opening returns without doing
			// anything.
			if (!connectingViaDongle)
			{
				if (portSettings.ConnectionType == Common.ConnectionType.Bluetooth)
				{
					if (openingPortForAnyCom)
						return;
					else
						openingPortForAnyCom = true;
				}
			}
			base.Start();
			// Must follow base.Start so that the started channels exist; on the dongle path it
			// throws unless exactly one channel is started.
			dongleChannel = GetBluetoothDongleChannel();
			if (connectingViaDongle)
			{
				StdLogFile.LogFile.Log("OB BT Adapter: " + dongleChannel.Source.Name);
			}
		}

		public void SendCmdToBTDongle(DongleCommand cmd)
		{
			// A command still pending (any status but None) blocks the send, which is why resends
			// elsewhere follow dongleCmd.Reset().
			if (dongleCmd.Status == DongleCmdStatus.None)
			{
				SendCmdBTDongle(cmd.Cmd);

				// CmdRepeatCnt counts back-to-back sends of the same text: List, List, List gives
				// 0, 1, 2. CheckCancelOnCmdRepetition cancels once it passes its limit.
				if (dongleCmd.LastCmd.Cmd == cmd.Cmd)
					dongleCmd.CmdRepeatCnt++;
				else
					dongleCmd.CmdRepeatCnt = 0;

				dongleCmd.LastCmd = cmd;
				dongleCmd.Status = DongleCmdStatus.CmdSent;
				// Every send arms the command timeout, whose tick lands in
				// dongleCmd_CmdTimeoutTick.
				dongleCmd.SetCmdTimeout(cmd.Timeout);
			}
		}

		public void SwitchToCmdMode()
		{
			// The command is a DTR pulse, low for 100 ms and then high, rather than text, and it
			// blocks the caller for that time. LastCmd and status are set first so the reply is
			// matched against SwitchToCmdMode's expected feedback in the CmdAccepted branches of
			// BT_SwitchingToCmdMode and BT_ForceCmdMode.
			dongleCmd.LastCmd = DongleCommands.SwitchToCmdMode;
			dongleCmd.Status = DongleCmdStatus.CmdAccepted;
			dongleCmd.SetCmdTimeout(DongleCommands.SwitchToCmdMode.Timeout);
			SwitchDTR(false);
			System.Threading.Thread.Sleep(100);
			SwitchDTR(true);
		}

		public void Disconnect()
		{
			// Uses the same lock as ProcessDongleFeedback, and Monitor locks are reentrant, so the
			// state machine can call this while holding the lock. Each call advances the teardown
			// one step; the state machine calls it again as the dongle confirms, until
			// CloseConnection runs.
			lock (this)
			{
				// Already disconnected: the state is announced again so listeners still receive an
				// event.
				if (connectionState == ConnectionState.Disconnected)
				{
					SetConnectionState(ConnectionState.Disconnected);
					return;
				}
				else
				{
					isConnected = false;

					// An active link is taken down through command mode. BT_SwitchingToCmdMode
					// then sends CloseConnection, and BT_ClosingBluetooth calls Disconnect once
					// more, which reaches CloseConnection.
					if (connectingViaDongle)
					{
						if (connectionState == ConnectionState.Connecting
							|| connectionState == ConnectionState.Connected
							|| connectionState == ConnectionState.DeviceLost
							|| connectionState == ConnectionState.SimpleAuth)
						{
							InitForCmdMode();
							SetConnectionState(ConnectionState.BT_SwitchingToCmdMode);
							SwitchToCmdMode();
							return;
						}
					}
					// An inquiry is cancelled first; BT_CancelInquiry then resets the dongle, and
					// BT_ResettingDongle sees cancelRequest and disconnects.
					if (connectingViaDongle && connectionState == ConnectionState.BT_Inquiry)
					{
						dongleCmd.Reset();
						SetConnectionState(ConnectionState.BT_CancelInquiry);
						SendCmdToBTDongle(DongleCommands.InquiryCancel);
						cancelRequest = true;
						return;
					}

					// These states are not interrupted mid-command; their feedback or timeout
					// handling picks up cancelRequest.
					if (connectionState == ConnectionState.BT_CallingDevice
						|| connectionState == ConnectionState.BT_GetNames)
					{
						cancelRequest = true;
						return;
					}
					// While a direct port open is pending, the channel is not stopped.
					if (!openingPortForAnyCom)
						CloseConnection();
				}
			}
		}

		public void Suspend()
		{
			// Only the dongle path suspends. A Connected link is closed locally and left in
			// Suspending; Disconnected or Suspended is announced again, and other states are
			// ignored.
			if (connectingViaDongle)
			{
				if (connectionState == ConnectionState.Connected)
				{
					isConnected = false;
					SetConnectionState(ConnectionState.Suspending);
					CloseConnection();
					return;
				}
				else if (connectionState == ConnectionState.Disconnected || connectionState == ConnectionState.Suspended)
				{
					if (ConnectionStateChanged != null)
						ConnectionStateChanged(this, new ConnectionStateChangedEventArgs(connectionState));
				}
			}
		}

		public bool CallBluetoothDevice(BluetoothDevice device)
		{
			// Accepted only in BT_SelectDevice, and only for a device whose name and address both
			// equal an entry of AvailableBluetoothDevices. The PIN is then set and the state
			// machine goes on to call it. Returns whether the device was accepted.
			bool validDevice = false;

			if (connectionState == ConnectionState.BT_SelectDevice)
			{
				foreach (BluetoothDevice dev in availableBluetoothDevices)
				{
					if (device.Name == dev.Name && device.Address == dev.Address)
						validDevice = true;
				}
				if (validDevice)
				{
					dongleCmd.SelectedDevice = device;
					SetPinCode(dongleCmd, ConnectionState.BT_SetPinCode);
				}
			}
			return validDevice;
		}

		public static string ExtractPortShortName(string longName)
		{
			// Cuts from "COM" up to the next ")": "USB Serial Port (COM5)" gives indices 17 and 21
			// and returns COM5. A name without "COM" makes IndexOf(")", -1) throw
			// ArgumentOutOfRangeException.
			int sIndex = longName.IndexOf("COM");
			int eIndex = longName.IndexOf(")", sIndex);
			return longName.Substring(sIndex, eIndex - sIndex);
		}

		//++++++++++++++++++++++++++++++++
		//+++ Internal Func 
		//++++++++++++++++++++++++++++++++

		private string GetConnectedPortNameShortName(Channel channel)
		{
			// Takes the text between the first '(' and the first ')' of the source name, so
			// "Bluetooth Link (COM7)" gives COM7; unlike ExtractPortShortName, the text need not
			// start with COM.
			string source = channel.Source.Name;
			int sIndex = source.IndexOf('(');
			int eIndex = source.IndexOf(')');
			return source.Substring(sIndex + 1, eIndex - sIndex - 1);
		}

		protected override bool OnProtocolReceived(MELTAZA.PETS.VelnoRo.ProtocolEvent ev)
		{
			bool evHandled = false;

			//manage dongle Events:
			if (ev is DongleStatusInfoProtocolEvent)
			{
				// Status info is always forwarded as a pin-status event.
				MELTAZA.PETS.VelnoRo.OBCommPort.OBCommPort.PortStatus1 portStatus1 = (MELTAZA.PETS.VelnoRo.OBCommPort.OBCommPort.PortStatus1)((DongleStatusInfoProtocolEvent)ev).StatusInfo;
				if (PortPintStatusChanged != null)
					PortPintStatusChanged(this, new PortPinStatusChangedEventArgs(portStatus1));

				// Only a change of DSR is acted on, so repeated reports at the same level do not
				// re-run the link handling.
				if (dsrStatus != portStatus1.DSR)
				{
					dsrStatus = portStatus1.DSR;
					HandleBluetoothStatusChange(dsrStatus);
				}
			}
			else if (ev is DongleProtocolEvent)
			{
				// Dongle text that arrives while the dongle protocol is disabled is left
				// unhandled.
				if (!DongleProtocolEnabled)
				{
					evHandled = false;
					StdLogFile.LogFile.Log("--");
					return evHandled;
				}
				byte[] data = GetBytesFromStream(ev.Data);
				ProcessDongleFeedback(data);
				if (DongleProtocolReceived != null)
					DongleProtocolReceived(this, new ProtocolReceivedEventArgs(data));
				// Dongle traffic counts as device activity for the relaxed timeout.
				this.ResetRelaxedDeviceTimeout();
				evHandled = true;
			}
			else if (ev is StandardProtocolEvent)
			{
				// Standard frames are used here only by the simple authentication exchange.
				byte[] data = GetBytesFromStream(ev.Data);
				HandleSimpleAuth(data);
				evHandled = true;
			}
			return evHandled;
		}

		private byte[] GetBytesFromStream(System.IO.MemoryStream data)
		{
			System.IO.BinaryReader bReader = new System.IO.BinaryReader(data);
			// Reads from the start whatever the stream position is, and logs the bytes as
			// ISO-8859-1 text (one character per byte). It then rewinds again so the second read
			// returns the same bytes.
			bReader.BaseStream.Position = 0;

			string fb = Encoding.GetEncoding("iso-8859-1").GetString(bReader.ReadBytes((int)data.Length));
			StdLogFile.LogFile.Log(fb, false);
			bReader.BaseStream.Position = 0;
			return bReader.ReadBytes((int)data.Length);
		}

		protected override void OnInitChannel(MELTAZA.PETS.VelnoRo.ChannelContainer sender , Channel channel)
		{
			OnInitChannelBluetoothDriver(channel);
		}

		protected void OnInitChannelBluetoothDriver(Channel channel)
		{
			// The order of the protocols sets the indices used everywhere else: 0 is the dongle
			// protocol and 1 is the BasicProtocol.
			OBBluetoothProtocol protBt = new OBBluetoothProtocol();
			channel.Protocols.Add(protBt);
			// The dongle protocol starts enabled only when the channel is created during
			// BT_ConnectingDongle, so the first List reply is parsed.
			if (connectionState != ConnectionState.BT_ConnectingDongle)
				protBt.Enabled = false;
			else
				protBt.Enabled = true;
			channel.OnStatusChange += new Del_OnChannelStatusChange(channel_OnStatusChange);
			channel.OnChannelException += new Del_OnChannelException(channel_OnChannelException);
			// Receive buffer size applied to every channel this driver initializes.
			channel.BufferSize = BLUETOOTH_DRV_BUFF_SIZE;

			BasicProtocol basicProtocol = new BasicProtocol();
			basicProtocol.Enabled = false;
			channel.Protocols.Add(basicProtocol);
		}

		private Channel GetBluetoothDongleChannel()
		{
			//get OBBTAdapterChannel
			Channel dongleChannel = null;
			// Returns the last started channel; on the dongle path, a started-channel count other
			// than one throws ApplicationException.
			int i = 0;
			foreach (Channel chan in ChannelContainer.Channels)
			{
				if (chan.Started)
				{
					dongleChannel = chan;
					i++;
				}
			}
			if (connectingViaDongle && i != 1)
			{
				dongleChannel = null;
				throw new ApplicationException("Illegal state! Exactly one channel must be started for a connectin via OB BT adapter");
			}

			return dongleChannel;
		}

		protected bool SendProtocolReceivedEvent(object sender, ProtocolReceivedEventArgs e)
		{
			// Returns true only when a ProtocolReceived handler is attached.
			bool evHandled = false;
			if (ProtocolReceived != null)
			{
				ProtocolReceived(sender, e);
				evHandled = true;
			}
			return evHandled;
		}

		bool CheckCancelOnCmdRepetition()
		{
			// Applies only while a command waits for its echo or reply. While calling a device,
			// the limit is more than 10 repeats and applies only when callRepeatCntMax is finite;
			// elsewhere the sixth repeat (seventh identical send) cancels. The counter restarts at
			// 0 after a cancel.
			bool cancel = false;
			if (dongleCmd.Status == DongleCmdStatus.CmdSent || dongleCmd.Status == DongleCmdStatus.CmdEchoReceived)
			{
				if (dongleCmd.CmdRepeatCnt > 0)
				{
					StdLogFile.LogFile.Log("Repeat: (" + dongleCmd.CmdRepeatCnt + ")");
				}
				switch (connectionState)
				{
					case ConnectionState.BT_CallingDevice:
						if (callRepeatCntMax != DEF_MAX_REPEAT_CNT_INFINIT && dongleCmd.CmdRepeatCnt > 10)
							cancel = true;
						break;
					default:
						if (dongleCmd.CmdRepeatCnt > 5)
							cancel = true;
						break;
				}
				if (cancel)
					dongleCmd.CmdRepeatCnt = 0;
			}
			return cancel;
		}

		private void ProcessDongleFeedback(byte[] data)
		{
			// Each reply line advances the dongle setup by at most one step, chosen by
			// connectionState and dongleCmd.Status. Branches that move on reset dongleCmd, set the
			// next state and send the next command. Branches that fail resend LastCmd, so repeats
			// are counted by CheckCancelOnCmdRepetition.
			lock (this)
			{
				if (data == null)
				{
					return;
				}

				// StoreTemp fills Feedback.Tmp, the token array that the branches below read.
				dongleCmd.Feedback.StoreTemp(data);

				// A cancel on repetition starts the teardown, but this reply is still processed
				// below.
				if (CheckCancelOnCmdRepetition())
				{
					Disconnect();
				}

				// A command just sent first needs its echo; commands not accepted on the echo
				// alone return here and wait for the next line.
				if (dongleCmd.Status == DongleCmdStatus.CmdSent)
				{
					switch (dongleCmd.Status)
					{
						case DongleCmdStatus.CmdSent:
							dongleCmd.CheckCmdEcho();
							break;
					}
					if (dongleCmd.LastCmd.AcceptedAfterEcho == false)
						return;
				}

				switch (connectionState)
				{
					case ConnectionState.BT_ReadDongleFeatures:
						{
							if (dongleCmd.Status == DongleCmdStatus.CmdEchoReceived)
							{
								// A reply that fails CheckFeedback repeats the read. When
								// CheckFeedbackSetControlConfig passes, the write is skipped;
								// either way SetPinCode follows with BT_ConfigureDongle as the
								// next state.
								if (!dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb, 3))
								{
									dongleCmd.Reset();
									SendCmdToBTDongle(dongleCmd.LastCmd);
									return;
								}
								if (dongleCmd.CheckFeedbackSetControlConfig(dongleCmd.LastCmd.ExpectedFb))
								{
									dongleCmd.Reset();
									SetConnectionState(ConnectionState.BT_ConnectingDongle);
									SetPinCode(dongleCmd, ConnectionState.BT_ConfigureDongle);		// in any case a new connection will be established
									return;
								}
								dongleCmd.Reset();
								SetConnectionState(ConnectionState.BT_WriteDongleFeatures);
								SendCmdToBTDongle(DongleCommands.WirteControlConfig);
								return;
							}
						}
						break;
					case ConnectionState.BT_WriteDongleFeatures:
						if (dongleCmd.Status == DongleCmdStatus.CmdEchoReceived)
						{

							// The written config was echoed, so configuration continues with the
							// PIN command.
							dongleCmd.Reset();
							SetPinCode(dongleCmd, ConnectionState.BT_ConfigureDongle);
							return;
						}
						break;
					case ConnectionState.BT_ConnectingDongle:
						{
							switch (dongleCmd.Status)
							{
								case DongleCmdStatus.CmdEchoReceived:
									{
										// The List reply decides the path. A reply passing
										// CheckFeedback leads to reading the control config with
										// the stored device preset; a LIST header with a count
										// above 0 makes the following lines be counted under
										// CmdAccepted.
										if (dongleCmd.CheckCmdAccepted())
										{
											if (dongleCmd.CheckFeedback())
											{
												dongleCmd.Reset();
												// closeSusp, or resume together with noInquiry, ends
												// the attempt here instead of configuring the
												// dongle.
												if (closeSusp)
												{
													Disconnect();
													return;
												}
												if (resume && noInquiry)
												{
													Disconnect();
													return;
												}
												// Without a stored name a placeholder name is used;
												// SetPinCode later derives the PIN from whichever
												// name is set.
												if (portSettings.BluetoothName != "")
												{
													dongleCmd.SelectedDevice = new BluetoothDevice(portSettings.BluetoothName, portSettings.BluetoothAddress);
												}
												else
												{
													dongleCmd.SelectedDevice = new BluetoothDevice("BT Name Unknown", portSettings.BluetoothAddress);
												}

												dongleCmd.Reset();
												SendCmdToBTDongle(DongleCommands.ReadControlConfig);
												SetConnectionState(ConnectionState.BT_ReadDongleFeatures);
												return;
											}
											else
											{
												if (dongleCmd.Feedback.Tmp[0] == "LIST")
												{
													int cnt = Convert.ToInt32(dongleCmd.Feedback.Tmp[1]);
													if (cnt > 0)
													{
														dongleCmd.TmpCnt1 = Convert.ToInt32(dongleCmd.Feedback.Tmp[1]);
														dongleCmd.TmpCnt2 = 0;
														dongleCmd.Status = DongleCmdStatus.CmdAccepted;
														return;
													}
												}
											}
										}
										else
										{
											// The List command was not accepted, so it is resent.
											dongleCmd.Reset();
											SendCmdToBTDongle(dongleCmd.LastCmd);
											return;
										}
									}
									break;
								case DongleCmdStatus.CmdAccepted:
									// TmpCnt2 counts the list lines; with "LIST 2", the second
									// following line triggers the decision.
									dongleCmd.TmpCnt2++;
									if (dongleCmd.TmpCnt2 == dongleCmd.TmpCnt1)
									{
										if (resume)
										{
											// Resuming takes the address from token 10 of the last
											// list line and switches straight to data mode without
											// calling again.
											dongleCmd.SelectedDevice = new BluetoothDevice(PortSettings.BluetoothName, dongleCmd.Feedback.Tmp[10]);
											SetConnectionState(ConnectionState.BT_SwitchingToDataMode);
											dongleCmd.Reset();
											SendCmdToBTDongle(DongleCommands.SwitchToDataMode);
											resume = false;
											return;
										}
										if (closeSusp)
										{
											dongleCmd.Reset();
											SetConnectionState(ConnectionState.BT_ClosingBluetooth);
											SendCmdToBTDongle(DongleCommands.CloseConnection);
											closeSusp = false;
											return;
										}
										else
										{
											// Otherwise the listed connection is closed, and
											// BT_ClosingOldConnection lists again until a List
											// reply passes CheckFeedback.
											SetConnectionState(ConnectionState.BT_ClosingOldConnection);
											dongleCmd.Reset();
											SendCmdToBTDongle(DongleCommands.CloseConnection);
											return;
										}
									}
									break;
							}
						}
						break;
					case ConnectionState.BT_ClosingOldConnection:
						switch (dongleCmd.Status)
						{
							case DongleCmdStatus.CmdEchoReceived:
								if (dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb, 2))
								{
									dongleCmd.Reset();
									SetConnectionState(ConnectionState.BT_ConnectingDongle);
									SendCmdToBTDongle(DongleCommands.List);
									return;
								}
								else
								{
									dongleCmd.Reset();
									SendCmdToBTDongle(dongleCmd.LastCmd);
									return;
								}
						}
						break;
					case ConnectionState.BT_ForceCmdMode:
						switch (dongleCmd.Status)
						{
							// Entered after a BT_ConnectingDongle timeout sent the DTR pulse; a
							// matching reply to the pulse restarts listing.
							case DongleCmdStatus.CmdAccepted:
								if (dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb))
								{
									dongleCmd.Reset();
									SetConnectionState(ConnectionState.BT_ConnectingDongle);
									SendCmdToBTDongle(DongleCommands.List);
									return;
								}
								break;
						}
						break;
					case ConnectionState.BT_ConfigureDongle:
						switch (dongleCmd.Status)
						{
							case DongleCmdStatus.CmdEchoReceived:
								// SetPinCode forced the status to CmdEchoReceived, so the echo
								// check happens here; on failure the command is resent with the
								// same forced status.
								if (dongleCmd.CheckCmdEcho())
								{
									dongleCmd.Reset();
									// With a stored address and TryLastDeviceFirst, the stored
									// device is tried when its name passes the filter or resume or
									// noInquiry is set. It is called directly if its name is known
									// and no lookup is requested; otherwise its name is looked up
									// first. All other cases run an inquiry.
									if (portSettings.BluetoothAddress != null
										&& portSettings.BluetoothAddress != ""
										&& tryLastDeviceFirst)
									{

										if (CompareBluetoothName(portSettings.BluetoothName) || resume || noInquiry)
										{
											if (!getNameBeforeConnectEnabled && !string.IsNullOrEmpty(portSettings.BluetoothName))
											{
												getNameBeforeConnect = false;
												dongleCmd.SelectedDevice = new BluetoothDevice(portSettings.BluetoothName, portSettings.BluetoothAddress);
												dongleCmd.Reset();
												SetPinCode(dongleCmd, ConnectionState.BT_SetPinCode);
												return;
											}
											else
											{
												getNameBeforeConnect = true;
												SetConnectionState(ConnectionState.BT_GetNames);
												dongleCmd.BluetoothAddrs.Clear();
												dongleCmd.BluetoothAddrs.Add(portSettings.BluetoothAddress);
												dongleCmd.BluetoothDevices.Clear();
												dongleCmd.AddressesProcessed = 1;
												DongleCommand getName = DongleCommands.GetName;
												getName.Cmd = getName.Cmd.Replace("BluetoothAddress", dongleCmd.BluetoothAddrs[0]);
												SendCmdToBTDongle(getName);
												return;
											}
										}
									}
									PrepareInquiry();
									SetConnectionState(ConnectionState.BT_Inquiry);
									getNameBeforeConnect = false;
									SendCmdToBTDongle(DongleCommands.InquiryAddress);
									return;
								}
								else
								{
									dongleCmd.Reset();
									SendCmdToBTDongle(dongleCmd.LastCmd);
									dongleCmd.Status = DongleCmdStatus.CmdEchoReceived;
									return;
								}
						}
						break;
					case ConnectionState.BT_Inquiry:
						{
							// Every reply line restarts the timeout, so a long inquiry times out
							// only after silence.
							dongleCmd.SetCmdTimeout(dongleCmd.LastCmd.Timeout);
							switch (dongleCmd.Status)
							{
								case DongleCmdStatus.CmdEchoReceived:
									if (dongleCmd.CheckCmdAccepted())
									{
										// The first lines count INQUIRY_PARTIAL results in
										// TmpCnt1.
										if (dongleCmd.Feedback.Tmp[0] == "INQUIRY_PARTIAL")
											dongleCmd.TmpCnt1++;
									}
									else
									{
										dongleCmd.Reset();
										SendCmdToBTDongle(dongleCmd.LastCmd);
										return;
									}
									break;
								case DongleCmdStatus.CmdAccepted:
									switch (dongleCmd.ProcessingState)
									{
										case 0:
											// The "INQUIRY n" summary moves ProcessingState to 1,
											// and n is compared with the partial count.
											if (dongleCmd.Feedback.Tmp[0] == "INQUIRY_PARTIAL")
											{
												dongleCmd.TmpCnt1++;
											}
											else if (dongleCmd.Feedback.Tmp[0] == "INQUIRY")
											{
												dongleCmd.ProcessingState = 1;
												if (dongleCmd.TmpCnt1 != Convert.ToInt32(dongleCmd.Feedback.Tmp[1]))
													StdLogFile.LogFile.Log("Inconsistent result of INQUIRY");
											}
											// Addresses are cleared on every first-phase line so
											// only second-phase results are kept.
											dongleCmd.BluetoothAddrs.Clear();
											dongleCmd.AddressesProcessed = 0;
											return;
										case 1:
											if (dongleCmd.Feedback.Tmp[0] == "INQUIRY")
											{
												// Second-phase lines have three tokens, and the
												// third is parsed as hex. Its low 13 bits are
												// compared with BluetoothAssignedNum, so 240404
												// gives 0x240404 & 0x1FFF = 0x404 (1028).
												if (dongleCmd.Feedback.Tmp.Length == 3)
												{
													dongleCmd.TmpCnt2++;
													int cod = Int32.Parse(dongleCmd.Feedback.Tmp[2], System.Globalization.NumberStyles.HexNumber);

													int JNum = cod & 0x1FFF;

													if (CompareBluetoothAssignedNum(JNum))
														dongleCmd.BluetoothAddrs.Add(dongleCmd.Feedback.Tmp[1]);
												}
											}
											// The phase ends once as many result lines as partial
											// lines have arrived. The first matching address then
											// goes to name lookup; with no match, the inquiry
											// restarts.
											if (dongleCmd.TmpCnt2 != dongleCmd.TmpCnt1)
												return;
											if (dongleCmd.BluetoothAddrs.Count > 0)
											{
												SetConnectionState(ConnectionState.BT_GetNames);
												dongleCmd.Reset();
												DongleCommand getName = DongleCommands.GetName;
												getName.Cmd = getName.Cmd.Replace("BluetoothAddress", dongleCmd.BluetoothAddrs[0]);
												dongleCmd.AddressesProcessed = 1;
												SendCmdToBTDongle(getName);
												return;
											}
											else
											{
												dongleCmd.Reset();
												PrepareInquiry();
												SetConnectionState(ConnectionState.BT_Inquiry);
												SendCmdToBTDongle(DongleCommands.InquiryAddress);
												return;
											}
									}
									break;
							}
						}
						break;
					case ConnectionState.BT_GetNames:
						{
							dongleCmd.SetCmdTimeout(dongleCmd.LastCmd.Timeout);
							if (dongleCmd.Status == DongleCmdStatus.CmdEchoReceived)
							{
								string expFb = dongleCmd.LastCmd.ExpectedFb;
								// AddressesProcessed is 1-based, so the reply is matched against
								// the address just queried.
								expFb = expFb.Replace("BluetoothAddress", dongleCmd.BluetoothAddrs[dongleCmd.AddressesProcessed - 1]);
								if (dongleCmd.CheckFeedback(expFb, 2))//NAME #
								{
									// Name tokens from index 2 are joined, with quotes trimmed at
									// each step and a space appended. A name sent as the two
									// quoted-word tokens "My and Device" ends up as My Device plus
									// a trailing space.
									string name = "";
									for (int i = 2; i < dongleCmd.Feedback.Tmp.Length; i++)
									{
										name += dongleCmd.Feedback.Tmp[i];
										name = name.Trim('\"');
										name += " ";
									}


									if (CompareBluetoothName(name))
										dongleCmd.BluetoothDevices.Add(new BluetoothDevice(name, dongleCmd.Feedback.Tmp[1]));
								}
								else if (dongleCmd.CheckFeedback("NAME ERROR", 2))
								{
									// With noInquiry, a NAME ERROR is retried on the same address
									// unless a cancel is pending; otherwise that address is
									// skipped.
									if (!cancelRequest && noInquiry)
									{
										dongleCmd.Reset();
										SendCmdToBTDongle(dongleCmd.LastCmd);
										return;
									}
								}

								if (cancelRequest)
								{
									SetConnectionState(ConnectionState.BT_CancelGetNames);
									Disconnect();
									return;
								}

								// After the last address: no device means a new inquiry, or with
								// noInquiry a call under a placeholder name. A single device is
								// called directly when ConnectIfOnlyOneDevice or the
								// stored-address lookup allows it. Otherwise the sorted list waits
								// in BT_SelectDevice for CallBluetoothDevice.
								if (dongleCmd.AddressesProcessed == dongleCmd.BluetoothAddrs.Count)
								{
									if (dongleCmd.BluetoothDevices.Count == 0 && !noInquiry)
									{
										dongleCmd.Reset();
										getNameBeforeConnect = false;
										PrepareInquiry();
										SetConnectionState(ConnectionState.BT_Inquiry);
										SendCmdToBTDongle(DongleCommands.InquiryAddress);
										return;
									}
									else if (dongleCmd.BluetoothDevices.Count == 0 && noInquiry)
									{
										dongleCmd.SelectedDevice = new BluetoothDevice("BT Name Invalid", portSettings.BluetoothAddress);
										dongleCmd.Reset();
										SetPinCode(dongleCmd, ConnectionState.BT_SetPinCode);
										return;
									}
									if (dongleCmd.BluetoothDevices.Count == 1)
									{
										if (connectIfOnlyOneDevice || getNameBeforeConnect)
										{
											dongleCmd.SelectedDevice = dongleCmd.BluetoothDevices[0];

											dongleCmd.Reset();
											SetPinCode(dongleCmd, ConnectionState.BT_SetPinCode);
											return;
										}
									}
									foreach (BluetoothDevice dev in dongleCmd.BluetoothDevices)
									{
										availableBluetoothDevices.Add(dev);
									}
									availableBluetoothDevices.Sort();
									dongleCmd.Reset();
									SetConnectionState(ConnectionState.BT_SelectDevice);
									return;
								}
								else
								{
									dongleCmd.Reset();
									dongleCmd.AddressesProcessed++;
									DongleCommand getName = DongleCommands.GetName;
									getName.Cmd = getName.Cmd.Replace("BluetoothAddress", dongleCmd.BluetoothAddrs[dongleCmd.AddressesProcessed - 1]);
									SendCmdToBTDongle(getName);
									return;
								}
							}
							else if (dongleCmd.Status == DongleCmdStatus.SyntaxError)
							{
								// A syntax error cancels the inquiry while the state stays
								// BT_GetNames.
								dongleCmd.Reset();
								SendCmdToBTDongle(DongleCommands.InquiryCancel);
								return;
							}
						}
						break;
					case ConnectionState.BT_CancelInquiry:
						// Once the cancel is echoed the dongle is reset; a syntax error repeats
						// the cancel.
						if (dongleCmd.Status == DongleCmdStatus.CmdEchoReceived)
						{
							dongleCmd.Reset();
							SetConnectionState(ConnectionState.BT_ResettingDongle);
							SendCmdToBTDongle(DongleCommands.Reset);
							return;
						}
						else if (dongleCmd.Status == DongleCmdStatus.SyntaxError)
						{
							dongleCmd.Reset();
							SendCmdToBTDongle(DongleCommands.InquiryCancel);
							return;
						}
						break;
					case ConnectionState.BT_ResettingDongle:
						switch (dongleCmd.Status)
						{
							case DongleCmdStatus.CmdEchoReceived:
								// After the reset, a pending cancel finishes the disconnect;
								// otherwise a fresh inquiry starts.
								if (dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb, 1))
								{
									dongleCmd.Reset();
									if (cancelRequest)
									{
										Disconnect();
										return;
									}
									else
									{
										PrepareInquiry();
										SetConnectionState(ConnectionState.BT_Inquiry);
										SendCmdToBTDongle(DongleCommands.InquiryAddress);
										return;
									}
								}
								break;
						}
						break;
					case ConnectionState.BT_SetPinCode:
						switch (dongleCmd.Status)
						{
							case DongleCmdStatus.CmdEchoReceived:
								// A good echo leads to calling the selected address; anything else
								// resends the PIN command with the status forced, as SetPinCode
								// does.
								if (dongleCmd.CheckCmdEcho())
								{
									dongleCmd.Reset();
									SetConnectionState(ConnectionState.BT_CallingDevice);
									DongleCommand callAddress = DongleCommands.CallAddress;
									callAddress.Cmd = callAddress.Cmd.Replace("BluetoothAddress", dongleCmd.SelectedDevice.Address);
									SendCmdToBTDongle(callAddress);
									return;
								}
								else
								{
									dongleCmd.Reset();
									SendCmdToBTDongle(dongleCmd.LastCmd);
									dongleCmd.Status = DongleCmdStatus.CmdEchoReceived;
									return;
								}
							default:
								dongleCmd.Reset();
								SendCmdToBTDongle(dongleCmd.LastCmd);
								dongleCmd.Status = DongleCmdStatus.CmdEchoReceived;
								return;
						}
					case ConnectionState.BT_CallingDevice:
						{
							switch (dongleCmd.Status)
							{
								case DongleCmdStatus.CmdEchoReceived:
									// An accepted echo moves on to reading the connection replies;
									// a pending cancel aborts, and any other result resends the
									// call.
									if (dongleCmd.CheckCmdAccepted())
										dongleCmd.Status = DongleCmdStatus.CmdAccepted;
									else if (cancelRequest)
									{
										SetConnectionState(ConnectionState.BT_CancelCallDevice);
										Disconnect();
										return;
									}
									else
									{
										dongleCmd.Reset();
										SendCmdToBTDongle(dongleCmd.LastCmd);
										return;
									}
									break;
								case DongleCmdStatus.CmdAccepted:
									string expFb;
									switch (dongleCmd.ProcessingState)
									{
										case 0:
											// Phase 0 waits for the connect reply for this
											// address. On success, phase 1 waits up to 1000 ms for
											// the link string, and the timeout handler treats that
											// timeout as success too.
											expFb = dongleCmd.LastCmd.ExpectedFb;
											expFb = expFb.Replace("BluetoothAddress", dongleCmd.SelectedDevice.Address);
											if (dongleCmd.CheckFeedback(expFb))
											{
												lastDeviceTried = true;
												dongleCmd.ProcessingState = 1;
												dongleCmd.SetCmdTimeout(1000);
												return;
											}
											else if (dongleCmd.CheckFeedback("NO CARRIER 0 ERROR c02 RFC_CONNECTION_KEY_MISSING"))
											{
												if (cancelRequest)
												{
													SetConnectionState(ConnectionState.BT_CancelCallDevice);
													Disconnect();
													return;
												}
												// A missing key makes the dongle pair first, and
												// BT_WaitSetBtPair repeats the call once SetBtPair
												// is echoed. The pair command is sent before the
												// retry limit is checked.
												dongleCmd.Reset();
												SetConnectionState(ConnectionState.BT_WaitSetBtPair);
												DongleCommand setBtPair = DongleCommands.SetBtPair;
												setBtPair.Cmd = setBtPair.Cmd.Replace("BluetoothAddress", dongleCmd.SelectedDevice.Address);
												SendCmdToBTDongle(setBtPair);
												if (callRepeatCntMax != DEF_MAX_REPEAT_CNT_INFINIT)
												{
													callRepeatCnt++;

													if (callRepeatCnt > callRepeatCntMax)
													{
														SetConnectionState(ConnectionState.BT_CancelCallDevice);
														Disconnect();
														return;
													}
												}
											}
											else if (cancelRequest)
											{
												SetConnectionState(ConnectionState.BT_CancelCallDevice);
												Disconnect();
												return;
											}
											else
											{
												// A failed call on a target already tried, or with
												// noInquiry set, is repeated and counted against
												// callRepeatCntMax; the first failure on the stored
												// device falls back to an inquiry instead.
												if (lastDeviceTried || noInquiry)
												{
													dongleCmd.Reset();
													SendCmdToBTDongle(dongleCmd.LastCmd);

													if (callRepeatCntMax != DEF_MAX_REPEAT_CNT_INFINIT)
													{
														callRepeatCnt++;

														if (callRepeatCnt > callRepeatCntMax)
														{
															SetConnectionState(ConnectionState.BT_CancelCallDevice);
															Disconnect();
															return;
														}
													}
												}
												else
												{
													lastDeviceTried = true;
													dongleCmd.Reset();
													PrepareInquiry();
													SetConnectionState(ConnectionState.BT_Inquiry);
													SendCmdToBTDongle(DongleCommands.InquiryAddress);
													return;
												}
											}
											break;
										case 1:
											// A cancel here passes through BT_BluetoothUp and
											// Connecting so that Disconnect takes the command-mode
											// teardown.
											if (cancelRequest)
											{
												SetConnectionState(ConnectionState.BT_BluetoothUp);
												SetConnectionState(ConnectionState.Connecting);
												Disconnect();
												return;
											}
											else
											{
												// The link is up when the full string arrives.
												// SimpleAuth is inserted when the device name
												// required it, and the connected address and name
												// are saved to PortSettings.
												expFb = "bionic_link";
												if (dongleCmd.CheckFeedbackFullString(expFb))
												{
													dongleCmd.Reset();

													SetConnectionState(ConnectionState.BT_BluetoothUp);

													if (simpleAuthRequired)
													{
														SetConnectionState(ConnectionState.SimpleAuth);
														InitForSimpleAuth();
														HandleSimpleAuth(null);
													}
													else
													{
														SetConnectionState(ConnectionState.Connecting);
														InitForDataMode();
													}
													portSettings.BluetoothAddress = dongleCmd.SelectedDevice.Address;
													portSettings.BluetoothName = dongleCmd.SelectedDevice.Name;
												}
											}
											break;
									}
									break;
							}
						}
						break;
					case ConnectionState.BT_WaitSetBtPair:
						{
							// After the pairing command is echoed, the call is repeated with the
							// same address.
							if (dongleCmd.Status == DongleCmdStatus.CmdEchoReceived)
							{
								dongleCmd.Reset();
								SetConnectionState(ConnectionState.BT_CallingDevice);
								DongleCommand callAddress = DongleCommands.CallAddress;
								callAddress.Cmd = callAddress.Cmd.Replace("BluetoothAddress", dongleCmd.SelectedDevice.Address);
								SendCmdToBTDongle(callAddress);
								return;
							}
						}
						break;
					case ConnectionState.BT_SwitchingToCmdMode:
						{
							switch (dongleCmd.Status)
							{
								// Reply to the DTR pulse sent by Disconnect; the dongle connection
								// is closed next.
								case DongleCmdStatus.CmdAccepted:
									if (dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb))
									{
										dongleCmd.Reset();
										SetConnectionState(ConnectionState.BT_ClosingBluetooth);
										SendCmdToBTDongle(DongleCommands.CloseConnection);
										return;
									}
									break;
							}
						}
						break;
					case ConnectionState.BT_ClosingBluetooth:
						switch (dongleCmd.Status)
						{
							case DongleCmdStatus.CmdEchoReceived:
								// A confirmed close calls Disconnect again, which in this state
								// reaches CloseConnection; otherwise the close command is resent.
								if (dongleCmd.CheckFeedback(dongleCmd.LastCmd.ExpectedFb, 2))
								{
									dongleCmd.Reset();
									Disconnect();
									return;
								}
								else
								{
									dongleCmd.Reset();
									SendCmdToBTDongle(dongleCmd.LastCmd);
									return;
								}
						}
						break;
					case ConnectionState.BT_HoldingConnection:
						switch (dongleCmd.Status)
						{
							case DongleCmdStatus.CmdAccepted:
								// Waits for the full expected reply of the last command before
								// switching to data mode.
								if (dongleCmd.CheckFeedbackFullString(dongleCmd.LastCmd.ExpectedFb))
								{
									dongleCmd.Reset();
									SetConnectionState(ConnectionState.BT_SwitchingToDataMode);
									SendCmdToBTDongle(DongleCommands.SwitchToDataMode);
									return;
								}
								break;
						}
						break;
					case ConnectionState.BT_SwitchingToDataMode:
						// The echo of the data-mode switch completes a resumed link without
						// calling the device again.
						if (dongleCmd.Status == DongleCmdStatus.CmdEchoReceived)
						{
							dongleCmd.Reset();
							SetConnectionState(ConnectionState.BT_BluetoothUp);
							SetConnectionState(ConnectionState.Connecting);
							InitForDataMode();
							return;
						}
						break;
					// States outside dongle setup ignore dongle text; BT_SelectDevice waits for
					// CallBluetoothDevice.
					case ConnectionState.BT_SelectDevice:
					case ConnectionState.BT_BluetoothUp:
					case ConnectionState.Connecting:
					case ConnectionState.Connected:
						break;

					// Dongle text in any other state aborts the connection.
					default:
						StdLogFile.LogFile.Log("Invalid state while setting up bluetooth connection");
						Disconnect();
						break;
				}
			}
		}

		private void PrepareInquiry()
		{
			// The previous device list is emptied before dongleCmd prepares its own inquiry state.
			availableBluetoothDevices.Clear();
			dongleCmd.PrepareInquiry();
		}

		bool CheckCancelOnTimeoutRepetition()
		{
			// TimeoutCnt is 0 on a state's first timeout, so the twelfth consecutive timeout in
			// the listed states cancels, and the seventh does elsewhere.
			bool cancel = false;
			switch (connectionState)
			{
				case ConnectionState.BT_ConnectingDongle:
				case ConnectionState.BT_ForceCmdMode:
					if (dongleCmd.TimeoutCnt > 10)
						cancel = true;
					break;
				case ConnectionState.BT_CallingDevice:
					if (dongleCmd.TimeoutCnt > 10)
						cancel = true;
					break;
				default:
					if (dongleCmd.TimeoutCnt > 5)
						cancel = true;
					break;
			}
			return cancel;
		}

		private void dongleCmd_CmdTimeoutTick(object sender, EventArgs e)
		{
			// Each command timeout either retries, moves to a recovery state, or cancels once
			// CheckCancelOnTimeoutRepetition says the same state has timed out too often.
			dongleCmd.ClearCmdTimeout();
			StdLogFile.LogFile.Log(connectionState.ToString()
				+ ": Timeout (" + "Cmd: " + dongleCmd.LastCmd.Cmd
				+ ", State: " + dongleCmd.Status + ", Proc: " + dongleCmd.ProcessingState + ")");
			// Counting is per state: a new state restarts at 0, and the same state increments.
			if (dongleCmd.TimeoutState != connectionState)
			{
				dongleCmd.TimeoutState = connectionState;
				dongleCmd.TimeoutCnt = 0;
			}
			else
			{
				dongleCmd.TimeoutCnt++;
				StdLogFile.LogFile.Log("Timeout: (" + dongleCmd.TimeoutCnt + ")");
			}
			if (CheckCancelOnTimeoutRepetition())
			{
				dongleCmd.Reset();
				dongleCmd.CmdRepeatCnt = 0;
				dongleCmd.TimeoutCnt = 0;
				// With TimeoutState set to Disconnected, the next timeout counts from 0 again.
				dongleCmd.TimeoutState = ConnectionState.Disconnected;
				Disconnect();
				// In these states Disconnect only sets cancelRequest, so a short 100 ms timeout
				// brings the handler back to their cancel branches.
				if (connectionState == ConnectionState.BT_CallingDevice
					|| connectionState == ConnectionState.BT_GetNames)
				{
					dongleCmd.SetCmdTimeout(100);
				}
				return;
			}
			else
			{
				switch (connectionState)
				{
					// BT_ConnectingDongle and BT_ForceCmdMode alternate on each timeout and carry
					// TimeoutState along, so they share one counter toward the limit of 10.
					case ConnectionState.BT_ConnectingDongle:
						SetConnectionState(ConnectionState.BT_ForceCmdMode);
						dongleCmd.TimeoutState = ConnectionState.BT_ForceCmdMode;
						SwitchToCmdMode();
						return;
					case ConnectionState.BT_ForceCmdMode:
						SetConnectionState(ConnectionState.BT_ConnectingDongle);
						dongleCmd.TimeoutState = ConnectionState.BT_ConnectingDongle;
						dongleCmd.Reset();
						SendCmdToBTDongle(DongleCommands.List);
						return;
					case ConnectionState.BT_CallingDevice:
						// Phase 1 timing out after its 1000 ms wait is taken as the link being up,
						// the same as receiving the link string.
						if (dongleCmd.ProcessingState == 1)
						{
							if (cancelRequest)
							{
								SetConnectionState(ConnectionState.BT_BluetoothUp);
								SetConnectionState(ConnectionState.Connecting);
								Disconnect();
								return;
							}
							dongleCmd.Reset();
							SetConnectionState(ConnectionState.BT_BluetoothUp);
							if (simpleAuthRequired)
							{
								SetConnectionState(ConnectionState.SimpleAuth);
								InitForSimpleAuth();
								HandleSimpleAuth(null);
							}
							else
							{
								SetConnectionState(ConnectionState.Connecting);
								InitForDataMode();
							}
						}
						else if (dongleCmd.Status == DongleCmdStatus.CmdSent && dongleCmd.ProcessingState == 0)
						{
							if (cancelRequest)
							{
								SetConnectionState(ConnectionState.BT_BluetoothUp);
								SetConnectionState(ConnectionState.Connecting);
								Disconnect();
								return;
							}

							// No echo for the call yet, so it is resent.
							dongleCmd.Reset();
							SendCmdToBTDongle(dongleCmd.LastCmd);
						}
						else
						{
							if (cancelRequest)
							{
								SetConnectionState(ConnectionState.BT_BluetoothUp);
								SetConnectionState(ConnectionState.Connecting);
								Disconnect();
								return;
							}
							// Still waiting for the connect reply: the timer is rearmed for 3000
							// ms.
							dongleCmd.SetCmdTimeout(3000);
						}
						return;
					case ConnectionState.BT_SwitchingToCmdMode:
						dongleCmd.Reset();
						SetConnectionState(ConnectionState.BT_ClosingBluetooth);
						SendCmdToBTDongle(DongleCommands.CloseConnection);
						return;
					case ConnectionState.BT_ClosingBluetooth:
						dongleCmd.Reset();
						Disconnect();
						return;
					case ConnectionState.BT_Inquiry:
						// A silent inquiry is cancelled and, through BT_CancelInquiry and
						// BT_ResettingDongle, started again.
						dongleCmd.Reset();
						SetConnectionState(ConnectionState.BT_CancelInquiry);
						SendCmdToBTDongle(DongleCommands.InquiryCancel);
						return;
					case ConnectionState.BT_GetNames:
						dongleCmd.Reset();
						if (cancelRequest)
						{
							SetConnectionState(ConnectionState.BT_CancelGetNames);
							Disconnect();
						}
						else
						{
							if (!noInquiry)
							{
								PrepareInquiry();
								SetConnectionState(ConnectionState.BT_Inquiry);
								// TimeoutState stays BT_GetNames, so the inquiry's first timeout
								// restarts the count.
								dongleCmd.TimeoutState = ConnectionState.BT_GetNames;
								SendCmdToBTDongle(DongleCommands.InquiryAddress);
							}
							else
							{
								dongleCmd.Reset();
								SendCmdToBTDongle(dongleCmd.LastCmd);
							}
						}
						break;

					case ConnectionState.BT_CancelCallDevice:
						dongleCmd.Reset();
						Disconnect();
						return;
					case ConnectionState.BT_ConfigureDongle:
					case ConnectionState.BT_SetPinCode:
						// The PIN and configure states resend with the status forced, as
						// SetPinCode does.
						dongleCmd.Reset();
						SendCmdToBTDongle(dongleCmd.LastCmd);
						dongleCmd.Status = DongleCmdStatus.CmdEchoReceived;
						return;
					default:
						dongleCmd.Reset();
						SendCmdToBTDongle(dongleCmd.LastCmd);
						return;
				}
			}
		}

		private void CloseConnection()
		{
			// The dongle path keeps its teardown state; only the direct path announces
			// Disconnecting. base.Stop is followed by a blocking 1000 ms wait, then the
			// per-connection counters and flags are cleared so the next attempt starts fresh.
			if (!connectingViaDongle)
				SetConnectionState(ConnectionState.Disconnecting);
			base.Stop();
			Misc.WaitBlocking(1000);
			connectedPort = "";
			connectedPortFriendlyName = "";
			dongleCmd.Reset();
			dongleCmd.SelectedDevice = null;
			dongleCmd.TimeoutCnt = 0;
			dongleCmd.TimeoutState = ConnectionState.Disconnected;
			dongleCmd.CmdRepeatCnt = 0;
			cancelRequest = false;
			lastDeviceTried = false;
			closeSusp = false;
			resume = false;
			callRepeatCnt = 0;
			simpleAuthRequired = false;
		}

		protected virtual void SetConnectionState(ConnectionState newState)
		{
			connectionState = newState;
			// Any state but Connected sets bForceAliveCmd while a Channel exists.
			if (Channel != null)
			{
				if (connectionState != ConnectionState.Connected)
					bForceAliveCmd = true;
				else
					bForceAliveCmd = false;
			}
			StdLogFile.LogFile.Log(connectionState.ToString());
			if (ConnectionStateChanged != null)
				ConnectionStateChanged(this, new ConnectionStateChangedEventArgs(connectionState));
			// The log file is closed on every entry into Disconnected.
			if (connectionState == ConnectionState.Disconnected)
				StdLogFile.LogFile.Close();
		}

		private bool IsDongleState()
		{
			bool state = false;
			// Compares the enum's underlying values, so it relies on the dongle setup states being
			// declared before BT_BluetoothUp in ConnectionState.
			if (connectionState == ConnectionState.Disconnected || connectionState < ConnectionState.BT_BluetoothUp)
			{
				state = true;
			}
			return state;
		}

		private void InitForDataMode()
		{
			// StandardDriverBasicProt is tested first, so a type matching both checks gets the
			// basic protocol.
			DongleProtocolEnabled = false;
			if (this is StandardDriverBasicProt)
			{
				BasicProtoclEnabled = true;
			}
			else if (this is StandardDriver)
			{
				BasicProtoclEnabled = false;
			}

			DisableDeviceSearch = false;
			DeviceSettings.ConnectionMonitoring = true;
		}

		private void InitForCmdMode()
		{
			// Device protocols and connection monitoring are switched off so that only dongle text
			// is parsed while in command mode.
			if (this is CLegDriver)
			{
				((CLegDriver)this).CLegProtocolEnabled = false;
				((CLegDriver)this).CLegDumpProtocolEnabled = false;
			}

			deviceSettings.ConnectionMonitoring = false;
			DongleProtocolEnabled = true;
			BasicProtoclEnabled = false;
		}

		private void InitForSimpleAuth()
		{
			// The key exchange runs over the basic protocol with connection monitoring off.
			deviceSettings.ConnectionMonitoring = false;
			DongleProtocolEnabled = false;
			BasicProtoclEnabled = true;
		}

		private bool CompareBluetoothName(string name)
		{
			// An empty or missing filter accepts every name; otherwise any configured string found
			// inside the name accepts it. For example, filter {"ABC"} accepts "xABCy ".
			bool res = false;
			if (deviceSettings.BluetoothIdString == null || deviceSettings.BluetoothIdString.GetLength(0) == 0)
			{
				res = true;
			}
			else
			{
				foreach (string str in deviceSettings.BluetoothIdString)
				{
					if (name.IndexOf(str) != -1)
					{
						res = true;
						break;
					}
				}
			}
			return res;
		}

		private bool CompareBluetoothAssignedNum(int num)
		{
			bool res = false;
			// Same rule as CompareBluetoothName, but with exact integer matches.
			if (deviceSettings.BluetoothAssignedNum == null || deviceSettings.BluetoothAssignedNum.GetLength(0) == 0)
			{
				res = true;
			}
			else
			{
				foreach (int i in deviceSettings.BluetoothAssignedNum)
				{
					if (i == num)
					{
						res = true;
						break;
					}
				}
			}
			return res;
		}

		private void SetPinCode(DongleCmd dongleCmd, ConnectionState nextState)
		{
			// Callers always pass the dongleCmd field. The PIN is derived from the selected
			// device's name unless forceOldPinCode is set, and the state is set before sending. An
			// empty configured PIN turns authentication off, and only a PIN send updates
			// simpleAuthRequired.
			string pinCode = portSettings.BluetoothAuthPin;
			if (!forceOldPinCode)
			{
				pinCode = Misc.CalcIndividualPinCode(dongleCmd.SelectedDevice.Name, portSettings.BluetoothAuthPin);
			}
			SetConnectionState(nextState);
			DongleCommand cmd;
			if (portSettings.BluetoothAuthPin == "")
			{
				cmd = DongleCommands.AuthentificationOff;
			}
			else
			{
				cmd = DongleCommands.AuthentificationPin;
				cmd.Cmd = cmd.Cmd.Replace("Pin", pinCode);
				if (dongleCmd.SelectedDevice.Name.Contains(SIMPLE_AUTH_STR))
					simpleAuthRequired = true;
				else
					simpleAuthRequired = false;
			}
			SendCmdToBTDongle(cmd);
			// The status is forced to CmdEchoReceived so the next reply skips the generic echo
			// step and the state's own echo check handles it.
			dongleCmd.Status = DongleCmdStatus.CmdEchoReceived;
		}

		private void SwitchProtocol(int protIndex, bool onoff)
		{
			// dongleCmd needs dongleChannel, which Start must have set. After the toggle, the base
			// Channel's receive and protocol state is reset.
			Protocol protDongle = dongleChannel.Protocols[protIndex] as OBBluetoothProtocol;
			if (protDongle == null)
				protDongle = dongleChannel.Protocols[protIndex] as BasicProtocol;
			if (protDongle != null)
				protDongle.Enabled = onoff;
			if (Channel != null)
			{
				base.Channel.ResetReceiveAndProtocol();
				StdLogFile.LogFile.Log("Reset Channel");
			}
		}

		private bool GetProtocolStatus(int protIndex)
		{
			// Only an OBBluetoothProtocol at the index reports its flag; anything else reads as
			// false.
			bool isOn = false;
			OBBluetoothProtocol protDongle = dongleChannel.Protocols[protIndex] as OBBluetoothProtocol;
			if (protDongle != null)
			{
				isOn = protDongle.Enabled;
			}
			return isOn;
		}

		protected void channel_OnChannelException(Channel Channel, Channel.ChannelException ex)
		{
		}

		private void HandlePortStatusChange(MELTAZA.PETS.VelnoRo.Channel channel, MELTAZA.PETS.VelnoRo.Channel.ChannelStatusChange status)
		{
			// A port that failed to open is no longer opening, whatever the connection method.
			if (status.SourceStatus == DataSourceStatus.InternalError)
				openingPortForAnyCom = false;
			// For automatic port selection or the dongle path, a failed open is reported with the
			// port's short name and ends the attempt.
			if (PortSettings.ConnectionMethod == Common.ConnectionMethod.Automatic || ConnectingViaDongle)
			{
				if (status.SourceStatus == DataSourceStatus.InternalError)
				{
					if (PortOpenFailed != null)
					{
						PortOpenFailed(channel, new PortOpenFailedEventArgs(ExtractPortShortName(status.Source.Name)));
					}
					StdLogFile.LogFile.Log("PortOpen failed");
					Disconnect();
				}
			}

			// On a direct connection, an opened port turns on device search and monitoring, and a
			// pending disconnect request closes it at once.
			if (status.SourceStatus == DataSourceStatus.Opened)
			{
				if (!ConnectingViaDongle)
				{
					DisableDeviceSearch = false;
					deviceSettings.ConnectionMonitoring = true;
					StdLogFile.LogFile.Log("Mon = " + deviceSettings.ConnectionMonitoring);
				}
				if (!connectingViaDongle && portSettings.ConnectionType == Common.ConnectionType.Bluetooth
					&& disconnectRequeseted)
				{
					disconnectRequeseted = false;
					if (AutoDisconnectOnRequestStarted != null)
						AutoDisconnectOnRequestStarted(this, new EventArgs());
					CloseConnection();
				}
				openingPortForAnyCom = false;
			}

			// Once the dongle port is open, its names are recorded and List starts the setup;
			// setting the same state again re-raises ConnectionStateChanged with the names filled
			// in.
			if (connectionState == ConnectionState.BT_ConnectingDongle)
			{
				if (status.SourceStatus == DataSourceStatus.Opened)
				{
					connectedPort = GetConnectedPortNameShortName(channel);
					portSettings.PortName = connectedPort;
					connectedPortFriendlyName = channel.Source.Name;
					SendCmdToBTDongle(DongleCommands.List);
					SetConnectionState(connectionState);
				}
			}
			else if (connectionState == ConnectionState.BT_ForceCmdMode)
			{
				// A forced command-mode attempt sends the DTR pulse instead of List.
				if (status.SourceStatus == DataSourceStatus.Opened)
				{
					connectedPort = GetConnectedPortNameShortName(channel);
					portSettings.PortName = connectedPort;
					connectedPortFriendlyName = channel.Source.Name;
					InitForCmdMode();
					SwitchToCmdMode();
					SetConnectionState(connectionState);
				}
			}
			else if (status.SourceStatus == DataSourceStatus.PinStatusChange && PortPintStatusChanged != null)
			{
				PortPintStatusChanged(this, new PortPinStatusChangedEventArgs(new MELTAZA.PETS.VelnoRo.OBCommPort.OBCommPort.PortStatus1()));
			}
		}

		protected override void OnDeviceConnectionStateInternal(Channel channel, DeviceConnectionState state)
		{
			// Reports from the device layer are ignored while the dongle is still being set up.
			if (IsDongleState())
			{
				return;
			}
			if (state == DeviceConnectionState.Connected)
			{
				isConnected = true;
				// The device timeout comes from the Lwl or Bluetooth timings, depending on the
				// connection type.
				if (portSettings.ConnectionType == Common.ConnectionType.UsbLwl)
				{
					base.DeviceTimeout = deviceSettings.Timings.Lwl.ConnectionTimeout;
				}
				else
				{
					base.DeviceTimeout = deviceSettings.Timings.Bluetooth.ConnectionTimeout;
				}
				connectedPort = GetConnectedPortNameShortName(channel);
				connectedPortFriendlyName = channel.Source.Name;
				portSettings.PortName = connectedPort;
				if (dongleCmd.SelectedDevice != null)
				{
					portSettings.BluetoothAddress = dongleCmd.SelectedDevice.Address;
					portSettings.BluetoothName = dongleCmd.SelectedDevice.Name;
				}
				base.SearchInterval = aliveCmdIntervalBackup;
				SetConnectionState(ConnectionState.Connected);
			}
			else if (state == DeviceConnectionState.TimedOut)
			{
				// A timeout while suspending or suspended is expected and is not reported as
				// DeviceLost.
				if (connectionState != ConnectionState.Suspended && connectionState != ConnectionState.Suspending)
					SetConnectionState(ConnectionState.DeviceLost);
			}
			else
			{
				isConnected = false;
				connectedPort = "";
				connectedPortFriendlyName = "";
				SetConnectionState(ConnectionState.Disconnected);
			}
		}

		private void HandleBluetoothStatusChange(bool dsrStatus)
		{
			// A high DSR means the link is down. On the dongle path, a drop in an active state
			// switches to command mode; with AutoReconnect, the stored address is called again
			// after a blocking 1000 ms pause, and otherwise the driver disconnects.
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
							if (autoReconnect)
							{
								SetConnectionState(ConnectionState.BT_BluetoothDown);
								SetConnectionState(ConnectionState.BT_CallingDevice);
								DongleCommand callAddress = DongleCommands.CallAddress;
								callAddress.Cmd = callAddress.Cmd.Replace("BluetoothAddress", portSettings.BluetoothAddress);
								dongleCmd.Reset();
								System.Threading.Thread.Sleep(1000);
								SendCmdToBTDongle(callAddress);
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

		private void HandleAbnormalPortClose()
		{
			if (ConnectingViaDongle)
			{
				InitForCmdMode();
				dongleCmd.Reset();
				dongleCmd.LastCmd = DongleCommands.Reset;
				dongleCmd.Status = DongleCmdStatus.CmdAccepted;
				dongleCmd.ClearCmdTimeout();
				SetConnectionState(ConnectionState.BT_HoldingConnection);
			}
		}

		protected void channel_OnStatusChange(MELTAZA.PETS.VelnoRo.Channel channel, MELTAZA.PETS.VelnoRo.Channel.ChannelStatusChange status)
		{
			HandlePortStatusChange(channel, status);
		}

		private void simpleAuth_CmdTimeoutTick(object sender, EventArgs e)
		{
			// The key is resent on the first two timeouts, and the third gives up. Connecting is
			// set first so that Disconnect takes the command-mode teardown.
			simpleAuthCmd.CmdTimeoutTimer.Enabled = false;
			if (connectionState == ConnectionState.SimpleAuth)
			{
				if (simpleAuthCmd.TimeOutCnt < 2)
				{
					simpleAuthCmd.TimeOutCnt++;
					SendSimpleAuthKey();
					return;
				}
				else
				{
					simpleAuthCmd.TimeOutCnt = 0;
					SetConnectionState(ConnectionState.Connecting);
					Disconnect();
				}
			}
		}

		private void HandleSimpleAuth(byte[] data)
		{
			// A null argument starts the exchange by sending the key.
			if (data == null)
			{//send start
				SendSimpleAuthKey();
			}
			else
			{
				// A reply of at least three bytes stops the timer: 1,1,0 rejects the key and
				// disconnects, and 1,1,2 accepts it and enters data mode. Other replies leave the
				// timer stopped and the state unchanged.
				if (data.Length >= 3)
				{
					simpleAuthCmd.CmdTimeoutTimer.Enabled = false;
					if (data[0] == 1 && data[1] == 1 && data[2] == 0)
					{
						SetConnectionState(ConnectionState.Connecting);
						Disconnect();
					}
					else if (data[0] == 1 && data[1] == 1 && data[2] == 2)
					{
						SetConnectionState(ConnectionState.Connecting);
						InitForDataMode();
					}
				}
			}
		}

		/// <summary>
		/// Hides the base method and sends through protocol 1 of the dongle channel.
		/// </summary>
		public new void SendBasicProtocolCmd(byte[] data)
		{
			if (dongleChannel != null)
			{
				Protocol protocol = dongleChannel.Protocols[1];
				if (protocol != null)
				{
					MELTAZA.PETS.VelnoRo.OBCommPort.CmdTag tag = new MELTAZA.PETS.VelnoRo.OBCommPort.CmdTag();
					protocol.Send(data, tag);
				}
			}
		}

		private void SendSimpleAuthKey()
		{
			// Seven-byte frame: 1, 1, 1, then the first four ASCII bytes of the PIN derived from
			// the device name; Array.Copy throws if that PIN is shorter than four bytes. Sending
			// arms the authentication timer.
			string str = Misc.CalcIndividualPinCode(dongleCmd.SelectedDevice.Name, portSettings.BluetoothAuthPin);
			byte[] buff = new byte[3 + 4];
			buff[0] = 1;//data
			buff[1] = 1;
			buff[2] = 1;//start
			Array.Copy(System.Text.Encoding.ASCII.GetBytes(str), 0, buff, 3, 4);
			SendBasicProtocolCmd(buff);
			simpleAuthCmd.CmdTimeoutTimer.Enabled = true;
		}

	}
}
