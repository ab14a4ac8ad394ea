using MELTAZA.Galmevia.MelriRex;
using MELTAZA.Galmevia.MelriRex.Common;
using MELTAZA.PETS.VelnoRo;

using System;
using System.IO;
using System.Timers;
using System.Windows.Forms;


namespace MELTAZA.Galmevia.MelriRex
{
	/// <summary>
	/// Class which implements the standard driver for device comunication.
	/// </summary>
	/// <remarks>
	/// This class had only one function which consist of send an receive.
	/// The synctonous call do the timeout handling.
	/// All other functions differ by the interface type, the position of started thread and
	/// the protocol.
	/// </remarks>
	public class StandardDriver : OBBluetoothDriver
	{

		#region public members

		public SpecialDumpProtocolEventHandler SpecialDumpEventDelegate;

		#region events

		public event EventHandler DeviceFound;
		public event EventHandler DeviceTimeoutEvent;  		
		public event EventHandler ProtocolError;
		public event ProtocolReceivedEventHandler VersionStringDoesNotMatchEvent;

		#endregion

		#endregion

		#region  private members

		protected  string              versionStr   = "000,0.0.0";
		protected  string              aliveCmd;
		protected  bool				   acceptAll    = false;

		protected  string[]            deviceId     = new string[]{"v001-1"};

		protected const int			STD_DRV_BUFF_SIZE = 5000;

		#endregion

		/// <summary>
		/// Creates a new instance.
		/// </summary>	
		public StandardDriver()
		{			
			// Values in milliseconds: a device must answer within two search intervals, 2 × 350 =
			// 700.
			SearchInterval = 350;
			DeviceTimeout  = 700;
		}

		#region public properties

		/// <summary>
		/// Returns the received version string. Only valid after a device has been found.
		/// </summary>
		public string ProductVersion
		{
			get { return versionStr; }
		}


		/// <summary>
		/// Gets or sets a command which will be send in the alive timer interval. This 
		/// command must be match the protocol.
		/// </summary>
		public string AliveCmd
		{
			get 
			{ 
				return aliveCmd;                
			}
			set 
			{ 
				aliveCmd = value;                                
			}
		}
	             
		/// <summary>
		/// Set or gets a array of device id strings. If a device will be found afer the device 
		/// search will be executed the device id of the device must match a string of the array.
		/// </summary>
		public string[] DeviceId
		{
			get 
			{ 
				return deviceId; 
			}

			set 
			{ 
				deviceId = value; 
			}
		}

        public bool AcceptAll
        {
            get
            {
                return acceptAll;
            }
            set
            {
                acceptAll = value;
            }
        }

		/// <summary>
		/// Eanble / diable life sign detection of the current channel.
		/// </summary>
		public bool LifeSignObservation
		{
			set
			{
                if (Channel != null)
				    Channel.Source.LifeSignObservation = value;
                else
                {
                    foreach (Channel c in ChannelContainer.Channels)
                        c.Source.LifeSignObservation = value;
                }
			}
		}

        /// <summary>
        /// Gets the dump protocol.
        /// </summary>
        public System.Collections.Queue DumpProtocols
        {
            get
            {
                if (dumpDirectRecieve == false && Channel != null)
                    return Channel.DumpProtocols;

                return null;
            }
        }

        protected bool forwardVersionStr = false;

        public bool ForwardVersionStr
        {
            get { return forwardVersionStr; }
            set { forwardVersionStr = value; }
        }

        protected bool dumpDirectRecieve = true;

        public bool DumpDirectReceive
        {
            get { return dumpDirectRecieve; }
            set { dumpDirectRecieve = value; }
        }

		protected override void SetConnectionState(ConnectionState newState)
		{
			base.SetConnectionState (newState);

			if (Channel != null)
			{
				// Until connected, frames are limited to 32 bytes, which limits what device search
				// has to parse; once connected 254 is allowed. Protocols[1] is assumed to be the
				// protocol added in OnInitChannel.
				if (connectionState != MELTAZA.Galmevia.MelriRex.ConnectionState.Connected)
				{
					if (this.Channel.Protocols[1] is StandardProtocol)
					{
						((StandardProtocol)(this.Channel.Protocols[1])).MaxProtocolSize = 32;
					}
				}
				else
				{
					if (this.Channel.Protocols[1] is StandardProtocol)
					{
						((StandardProtocol)(this.Channel.Protocols[1])).MaxProtocolSize = 254;
					}
				}
			}
		}
        /// <summary>
        /// Static, so setting it on one driver changes the heartbeat for every instance.
        /// </summary>
        static byte[] heartBeat;
        public byte[] HeartbeatCmd
        {
            get
            {
                return heartBeat;
            }
            set
            {
                heartBeat = value;
            }
        }
		#endregion

		#region public functions

        
		public override void Start()
		{	
			base.Start();
		}

		/// <summary>
		/// Send a command over channel.
		/// </summary>
		/// <param name="data">Data to send.</param>
		/// <param name="relaxedDeviceTo">TurnĀ on Device Timeout relaxtion or not.</param>
		public virtual void SendCmd(byte[] data, bool relaxedDeviceTo)
		{
			if (relaxedDeviceTo)
				SetRelaxedDeviceTimeout();

			sendCommand(data);
		}

		/// <summary>
		/// Send a command over channel.
		/// </summary>
		/// <param name="data">Data to send.</param>
		/// <param name="relaxedDeviceTo">TurnĀ on Device Timeout relaxtion or not.</param>
		public virtual void SendCmdRaw(byte[] data, bool relaxedDeviceTo)
		{
			if (relaxedDeviceTo)
				SetRelaxedDeviceTimeout();

			sendCommandRaw(data);
		}

		/// <summary>
		/// Send a command over channel synchronously.
		/// </summary>
		/// <param name="data">Data to send.</param>
		/// <param name="timeout">Timeout in milliseconds.</param>
		/// <returns>Response byte data.</returns>
		public virtual byte[] SendCmdSync(byte[] data, uint timeout)
		{
			byte[] responseData;

			// Relaxed timeout is set around the blocking call so the device timeout does not fire
			// while waiting; it is reset even when the send returns null, but not if it throws.
			SetRelaxedDeviceTimeout();		// set device timeout, e.g. for ModemControl

			responseData = sendCommandSync(data, timeout);

			ResetRelaxedDeviceTimeout();

			return responseData;
		}
		/// <summary>
		/// Send a command over channel synchronously.
		/// </summary>
		/// <param name="data">Data to send.</param>
		/// <param name="timeout">Timeout in milliseconds.</param>
		/// <returns>Response byte data.</returns>
		public virtual byte[] SendCmdSyncRaw(byte[] data, uint timeout)
		{
			byte[] responseData;

			SetRelaxedDeviceTimeout();		// set device timeout, e.g. for ModemControl

			responseData = sendCommandSyncRaw(data, timeout);

			ResetRelaxedDeviceTimeout();

			return responseData;
		}

		/// <summary>
		/// Change the maximum protocol size for the fast detect functionality.
		/// </summary>
		public void SetMaxProtoSizeDeviceSearch()
		{
			// Every channel is reset after the size change so partly received frames under the old
			// limit are discarded.
			foreach (Channel c in ChannelContainer.Channels)
			{
				foreach (Protocol p in c.Protocols)
					p.MaxProtocolSize = p.MaxProtSizeDeviceSearch;

				c.ResetReceiveAndProtocol();
			}
		}

		/// <summary>
		/// Change the maximum protocol size for normal operation.
		/// </summary>
		public void SetMaxProtocolSizeConnected()
		{
			foreach (Channel c in ChannelContainer.Channels)
			{
				foreach (Protocol p in c.Protocols)
					p.MaxProtocolSize = p.MaxProtSizeConnected;

				c.ResetReceiveAndProtocol();
			}
		}

		/// <summary>
		/// Change the baudrate of the COM port
		/// </summary>
		public void ChangeBaudrate(int newBaudeRate)
		{
			// Only a direct COM port connection is changed; the cast fails if the source is
			// another kind.
			if (!connectingViaDongle && Channel != null && connectionState == ConnectionState.Connected)
				((OBCommPort.OBCommPort)Channel.Source).Settings.Baudrate = newBaudeRate;
		}

		public void ResetBuffer()
		{
			if (Channel != null)
				Channel.ResetReceiveAndProtocol();
		}

		/// <summary>
		/// Send a command byte per byte
		/// </summary>
		/// <param name="data"></param>
		public void SendDirect(byte[] data)
		{
			if (Channel != null)
				((OBBinStreamController)Channel.Source).OnSendBytes(data, (uint) data.Length, null);
		}

		#endregion

		#region protected functions

		/// <summary>
		/// Implements the OnProtocolReceived method.
		/// </summary>
		/// <param name="ev"></param>
		/// <returns></returns>
		protected override bool OnProtocolReceived (ProtocolEvent ev)
		{					
			bool result = false;

			if (ev is StandardProtocolEvent)
			{
				MemoryStream stream = ev.Data;
				BinaryReader reader = new BinaryReader(stream);
				reader.BaseStream.Position = 0;
				// The same bytes are read twice: once as an ASCII string for id matching and once
				// as raw data for events.
				string deviceIdStr = System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int) stream.Length));

				byte[] dat = new byte[stream.Length];

				reader.BaseStream.Position = 0;

				dat = reader.ReadBytes((int) stream.Length);

				if (dat.Length == 0)
				{
					return result;
				}

				// A first byte that matches a device id prefix marks a version reply; any other
				// frame counts only while connected.
				if (CheckVersionHeader(dat[0]))
				{                 
                    if(CompareDeviceId(deviceIdStr))
					{
                        versionStr = deviceIdStr;
						result = true;
						// When connecting through a dongle, a matching version reply is what marks
						// the device as found.
						if (connectionState == ConnectionState.Connecting && connectingViaDongle)
						{
							new Channel.ChannelStatusChange().SourceStatus = DataSourceStatus.Connected;
							fireConnectionState(Channel, DeviceConnectionState.DeviceFound);
						}
					}
					else
					{
                        SendVersionStringDoesNotMatch(this, new ProtocolReceivedEventArgs(dat));
					}
                    // Version replies, matched or not, are passed on as normal protocols only when
                    // forwarding is enabled.
                    if (forwardVersionStr)
                        SendProtocolReceivedEvent(this, new ProtocolReceivedEventArgs(dat));
				}
				else
				{
				    if (Connected)
				    {
                        SendProtocolReceivedEvent(this, new ProtocolReceivedEventArgs(dat));
				        // Any data frame ends a relaxed device timeout, as the device has
				        // answered.
				        ResetRelaxedDeviceTimeout();
                        result = true;
                    }
				}
			}
			else if(ev is CsErrorProtocolEvent)
			{
				if (ProtocolError != null)
					ProtocolError(this, new EventArgs());
			}
			else
			{
				result = base.OnProtocolReceived(ev);
			}

			return result;
		}
		/// <summary>
		/// Implements the OnSendAliveCommand.
		/// </summary>
		/// <param name="channel"></param>
		protected override void OnSendAliveCommand (Channel channel)
		{			
			Protocol protocol = channel.Protocols[1];

			if (protocol != null)
			{
                // The heartbeat replaces the alive command only while connected; during search the
                // alive command is always sent.
                if (heartBeat != null && heartBeat.Length > 0 && connectionState == ConnectionState.Connected)
                {
                    protocol.Send(heartBeat, null);
                }
                else
                {
                    protocol.Send(aliveCmd, null);
                }
                if (ConnectionState != ConnectionState.Connected)
                    ((LogFile)StdLogFile.LogFile).Log("a (" + channel.Source.Name);	
			}
		}

		/// <summary>
		/// Implement the OnInitChannel method.
		/// </summary>		
		/// <param name="sender"></param>
		/// <param name="channel"></param>
		protected override void OnInitChannel (ChannelContainer sender, Channel channel)
		{
			
			base.OnInitChannel (sender, channel);
			
            StandardProtocol protocol = new StandardProtocol();
            // Must be set before the protocol is added; changing DumpDirectReceive later does not
            // reach existing protocols.
            protocol.DumpDirectReceive = dumpDirectRecieve;
            
			channel.Protocols.Add(protocol);
			channel.BufferSize = STD_DRV_BUFF_SIZE;

			// If an event delegtate for special dump protocols exists append it
			if (SpecialDumpEventDelegate != null)
				channel.SpecialDumpProtocolEvent += SpecialDumpEventDelegate;
		}

		#endregion

		#region private functions

		/// <summary>
		/// Send a protocol. This method start always a new thread (no timeout handling).
		/// If the channel is not connected the command was not send.
		/// </summary>
		/// <param name="parameters"></param>
		private void sendCommand(byte[] parameters)
		{
			if (!Connected || Channel == null)
				return;

			MemoryStream      source;
			source = GetSendStream(parameters);

			Channel.Protocols[1].Send(source, null);	
		}

		/// <summary>
		/// Send a protocol. This method start always a new thread (no timeout handling).
		/// If the channel is not connected the command was not send.
		/// </summary>
		/// <param name="parameters"></param>
		private void sendCommandRaw(byte[] parameters)
		{
			if (!Connected || Channel == null)
				return;

			MemoryStream      source;
			source = GetSendStream(parameters);

			Channel.Protocols[1].SendRaw(source, null);	
		}

		/// <summary>
		/// Send a protocol synchronously (no thread will be started).
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		private byte[] sendCommandSync(byte[] parameters, uint timeout)
		{
			byte[] result;

			if (!Connected || Channel == null)
				return null;

			MemoryStream      source;
			source = GetSendStream(parameters);

			result = (Channel.Protocols[1] as StandardProtocol).SendSync(source, timeout);

			return result;			
		}

		/// <summary>
		/// Send a protocol synchronously (no thread will be started).
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		private byte[] sendCommandSyncRaw(byte[] parameters, uint timeout)
		{
			byte[] result;

			if (!Connected || Channel == null)
				return null;

			MemoryStream      source;
			source = GetSendStream(parameters);

			result = (Channel.Protocols[1] as StandardProtocol).SendSyncRaw(source, timeout);

			return result;			
		}

		protected MemoryStream GetSendStream(byte [] data)
		{
			MemoryStream      source = new MemoryStream();
		    BinaryWriter      writer;
			writer = new BinaryWriter(source);
        
			for (int i = 0; i < data.Length; ++i)
				writer.Write((byte) data[i]);

			return source;

		}

		#endregion

		#region methods

		protected bool SendDeviceFoundEvent(object sender, EventArgs e)
		{
			bool result = false;

            if (DeviceFound != null)
            {
                DeviceFound(sender, e);
                result = true;
            }

			return result;
		}

		protected bool CompareDeviceId(string deviceId)
		{
			bool result = false;

			if (acceptAll)
			{
				result = true;
			}
			else
			{
				// Matches by prefix against DeviceSettings.DeviceId, not the deviceId field set
				// through the DeviceId property; "v001-1x" matches "v001-1".
				foreach (string dId in DeviceSettings.DeviceId)
				{
					if (deviceId.Length >= dId.Length && deviceId.Substring(0,dId.Length) == dId)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

        protected bool CheckVersionHeader(byte b)
        {
            bool result = false;

            if (AcceptAll)
            {
                // In accept-all mode any reply starting with a digit or v/V is taken as a version
                // header.
                if (b >= '0' && b <= '9' || b == 'v' || b == 'V')
                    result = true;
                else
                    result = false;
            }
            else
            {
                foreach (string dId in DeviceSettings.DeviceId)
                {
                    // Only the first character of each id is compared here; the full prefix check
                    // happens in CompareDeviceId. An empty id string would throw.
                    if (Convert.ToByte(dId[0]) == b)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }


        protected override void timerDeviceTimeout_Tick (object sender, EventArgs e)
		{
			// The first tick after a relaxed timeout only ends relaxation and gives the device one
			// more interval before a timeout is reported.
			if (relaxedDeviceTimoutActive)
			{
				relaxedDeviceTimoutActive = false;
				ResetRelaxedDeviceTimeout();
			}
			else
			{
				base.timerDeviceTimeout_Tick(sender, e);


				// If PassiveConnectionSetup is set no device timeout event will be fired
				if (PassiveConnectionSetup)
					return;

				if (DisableDeviceSearch)
					return;


				if (DeviceTimeoutEvent != null)
					DeviceTimeoutEvent(sender, new EventArgs());
			}
		}

		/// <summary>
		/// Execute standards channel init. Used by inherit classes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="channel"></param>
		protected void InitBaseProtocols(ChannelContainer sender, Channel channel)
		{
			// Skips the StandardProtocol setup of this class's OnInitChannel, so derived drivers
			// can add their own protocols.
			base.OnInitChannel(sender, channel);
		}

		#endregion

		protected void SendVersionStringDoesNotMatch(object sender, ProtocolReceivedEventArgs e)
		{
			if (VersionStringDoesNotMatchEvent != null)
				VersionStringDoesNotMatchEvent(this, e);
		}
	}
}
