/*
 * Drives a device over the standard framed protocol. Each channel gets a StandardProtocol appended
 * at init, and its index is kept in activeProt. Commands are sent through that protocol as framed,
 * raw or synchronous sends; synchronous sends relax the device timeout around the wait. Received
 * frames whose first byte matches a device id head are treated as version strings and checked
 * against the configured ids. Other frames are forwarded only while connected. The maximum frame
 * size follows the connection state, 254 when connected and 32 otherwise, and heartbeat or alive
 * commands are sent periodically.
 */
using MELTAZA.Galmevia.MelriRex.Common;
using MELTAZA.PETS.VelnoRo;
using System.Collections;
using System.IO;
using System;
using System.Text;

namespace MELTAZA.Galmevia.MelriRex
{
	public class StandardDriver : OBBluetoothDriver
	{
    /// <summary>
    /// Attached to each channel in OnInitChannel, so it must be set before channels are
    /// initialised.
    /// </summary>
    public SpecialDumpProtocolEventHandler SpecialDumpEventDelegate = null;

		public event EventHandler DeviceFound;

		public event EventHandler DeviceTimeoutEvent;

    public event EventHandler ProtocolError;

    public event ProtocolReceivedEventHandler VersionStringDoesNotMatchEvent;

    /// <summary>
    /// Placeholder until a version frame passes the device id check.
    /// </summary>
    protected string versionStr = "000,0.0.0";

		protected string aliveCmd;
    /// <summary>
    /// The version checks in this class read DeviceSettings.DeviceId, not this field.
    /// </summary>
    protected string[] deviceId = { "v001-1" };
		protected bool acceptAll = false;
    protected const int STD_DRV_BUFF_SIZE = 5000;
    protected bool forwardVersionStr = false;
    protected bool dumpDirectRecieve = true;
		protected byte[] heartBeat = null;

		/// <summary>
		/// Index of the StandardProtocol in a channel's Protocols list. Every channel init
		/// overwrites it with that channel's last index.
		/// </summary>
		protected int activeProt = 0;

    /// <summary>
    /// The device timeout is set to twice the search interval.
    /// </summary>
    public StandardDriver()
		{
			this.SearchInterval = 350;
			this.DeviceTimeout = 700;
    }

    public string ProductVersion { get { return versionStr; } }

		public string AliveCmd
		{
      get
			{ return this.aliveCmd; }
      set
			{ this.aliveCmd = value; }
		}

    public string[] DeviceId
		{
      get
			{ return this.deviceId; }
      set
			{ this.deviceId = value; }
    }

    public bool AcceptAll
    {
      get
      { return this.acceptAll; }
      set
      { this.acceptAll = value; }
    }

    /// <summary>
    /// Write-only. It applies to the active channel if there is one, otherwise to every channel in
    /// the container.
    /// </summary>
    public bool LifeSignObservation
    {
      set
      {
        if (Channel != null)
        {
          Channel.Source.LifeSignObservation = value;
        }
        else
        {
          foreach (Channel ch in ChannelContainer.Channels)
            ch.Source.LifeSignObservation = value;
        }
      }
    }

    /// <summary>
    /// Returns null while dumps are delivered directly or when no channel is active; otherwise
    /// returns the channel's queue.
    /// </summary>
    public Queue DumpProtocols
    {
      get
      {
        if (dumpDirectRecieve == true)
          return null;
        if (Channel != null)
          return Channel.DumpProtocols;
        else
          return null;
      }
    }


    public bool ForwardVersionStr
    {
      get
      {
        return forwardVersionStr;
      }
      
      set
      {
        forwardVersionStr = value;
      }      
    }

    public bool DumpDirectReceive
    {
      get
      {
        return dumpDirectRecieve;
      }
      
      set
      {
        dumpDirectRecieve = value;
      }      
    }
    
    /// <summary>
    /// Only the active protocol of the current channel is resized; other channels keep their size.
    /// </summary>
    protected override void SetConnectionState(ConnectionState newState)
    {
      base.SetConnectionState(newState);
      
      if (Channel != null)
      {
        if (connectionState == ConnectionState.Connected)
        {
          if (Channel.Protocols[activeProt] is StandardProtocol)
            ((StandardProtocol)Channel.Protocols[activeProt]).MaxProtocolSize = 254;
        }
        else
        {
          if (Channel.Protocols[activeProt] is StandardProtocol)
            ((StandardProtocol)Channel.Protocols[activeProt]).MaxProtocolSize = 32;
        }
      }
    }


    public byte[] HeartbeatCmd
    {
			get
			{ return this.heartBeat; }
      set
			{ this.heartBeat = value; }
    }


    public override void Start()
		{
			base.Start();
    }

    /// <summary>
    /// The relaxed timeout set here is cleared later, when a non-version reply arrives while
    /// connected or on the next device timeout tick.
    /// </summary>
    public virtual void SendCmd(byte[] data, bool relaxedDeviceTo)
		{
			if (relaxedDeviceTo)
			{
				SetRelaxedDeviceTimeout();
			}
			sendCommand(data);
		}

    public virtual void SendCmdRaw(byte[] data, bool relaxedDeviceTo)
    {
      if (relaxedDeviceTo)
      {
        SetRelaxedDeviceTimeout();
      }
      sendCommandRaw(data);
    }

    /// <summary>
    /// Returns null when not connected, when there is no channel, or on timeout.
    /// </summary>
    public virtual byte[] SendCmdSync(byte[] data, uint timeout)
		{
      SetRelaxedDeviceTimeout();
      byte[] ret = sendCommandSync(data, timeout);
			ResetRelaxedDeviceTimeout();
			return ret;
    }

    public virtual byte[] SendCmdSyncRaw(byte[] data, uint timeout)
    {
      SetRelaxedDeviceTimeout();
      byte[] ret = sendCommandSyncRaw(data, timeout);
      ResetRelaxedDeviceTimeout();
      return ret;
    }
    
    
    
    /// <summary>
    /// Each channel's receive state is reset so that a half-received frame parsed under the old
    /// limit is discarded.
    /// </summary>
    public void SetMaxProtoSizeDeviceSearch()
    {
      foreach (Channel ch in ChannelContainer.Channels)
      {
        foreach (Protocol prot in ch.Protocols)
        {
          prot.MaxProtocolSize = prot.MaxProtSizeDeviceSearch;
        }
        ch.ResetReceiveAndProtocol();
      }
    }

    public void SetMaxProtocolSizeConnected()
    {
      foreach (Channel ch in ChannelContainer.Channels)
      {
        foreach (Protocol prot in ch.Protocols)
        {
          prot.MaxProtocolSize = prot.MaxProtSizeConnected;
        }
        ch.ResetReceiveAndProtocol();
      }
    }

    /// <summary>
    /// Applies only to a direct port connection that is currently connected, not to one made
    /// through a dongle.
    /// </summary>
    public void ChangeBaudrate(int newBaudeRate)
    {
      if ((connectingViaDongle == false) && (Channel != null) && (connectionState == ConnectionState.Connected))
      {
        ((MELTAZA.PETS.VelnoRo.OBCommPort.OBCommPort)Channel.Source).Settings.Baudrate = (int)newBaudeRate;
      }
    }

    public void ResetBuffer()
    {
      if (Channel != null)
      {
        Channel.ResetReceiveAndProtocol();
      }
    }


    /// <summary>
    /// Writes the bytes straight to the channel source with no length byte or checksum.
    /// </summary>
    public void SendDirect(byte[] data)
    {
      if (Channel != null)
      {
        ((OBBinStreamController)(Channel.Source)).OnSendBytes(data, (uint)data.Length, null);
      }
    }


    /// <summary>
    /// Frames are sorted by their first byte. Suppose the configured ids are {"v001-1"} and
    /// AcceptAll is false. A payload "v001-1,2.0" starts with 'v', passes CheckVersionHeader and
    /// the prefix test, and becomes versionStr. A payload starting with 'x' is treated as a command
    /// reply and is forwarded only while Connected.
    /// </summary>
    protected override bool OnProtocolReceived(ProtocolEvent ev)
    {
      bool ursp = false;


      
      //--- only allowed protocol -> versionstringprotocol ---
      if (connectionState == ConnectionState.SimpleAuth && ev is StandardProtocolEvent)
      {
        return base.OnProtocolReceived(ev);
      }

      if (ev is StandardProtocolEvent)
      {
        MemoryStream ms = ev.Data;
        BinaryReader message = new BinaryReader(ms);
        message.BaseStream.Position = 0;
        // ISO-8859-1 maps each byte to exactly one char, so the prefix test in CompareDeviceId
        // compares bytes one for one.
        string vstr = Encoding.GetEncoding("iso-8859-1").GetString(message.ReadBytes((int)ms.Length));

        byte[] recData = new byte[ms.Length];
        message.BaseStream.Position = 0;
        recData = message.ReadBytes((int)ms.Length);
        // An empty frame is ignored and reported as unhandled.
        if (recData.Length == 0)
            return ursp;

        if (CheckVersionHeader(recData[0]))
        {
          if (CompareDeviceId(vstr))
          {
                        
            versionStr = vstr;
            ursp = true;

            // When connecting through a dongle, an accepted version string is what completes the
            // connection.
            if (connectionState == ConnectionState.Connecting && connectingViaDongle == true )
            {
              MELTAZA.PETS.VelnoRo.Channel.ChannelStatusChange e = new MELTAZA.PETS.VelnoRo.Channel.ChannelStatusChange();
              e.SourceStatus = DataSourceStatus.Running;
              fireConnectionState(Channel, DeviceConnectionState.Connected);
            }
          }
          else
          {
            SendVersionStringDoesNotMatch(this, new ProtocolReceivedEventArgs(recData));
          }

          // Forwarded whether or not the id matched, as long as the header byte qualified.
          if (forwardVersionStr)
          {
            SendProtocolReceivedEvent(this, new ProtocolReceivedEventArgs(recData));
          }
        }
        else
        {
          // Non-version frames are dropped before connection. A reply while connected also ends
          // any relaxed device timeout.
          if (Connected)
          {
            SendProtocolReceivedEvent(this, new ProtocolReceivedEventArgs(recData));
            ResetRelaxedDeviceTimeout();
            ursp = true;
          }
        }
      }
      else if (ev is CsErrorProtocolEvent)
      {
        if (ProtocolError != null)
          ProtocolError(this, new EventArgs());
      }
      else
        ursp = base.OnProtocolReceived(ev);

      return ursp;
    }


		protected override void OnSendAliveCommand(Channel channel)
		{
      if (ConnectingViaDongle && DSRStausLine)
      { // do not send heartbeat for 3rd party devices
        return;
      }
			// The heartbeat replaces the alive command only when it is set, not empty, and the
			// link is connected.
			Protocol prot = channel.Protocols[activeProt];
			if (prot != null)
			{
        if (heartBeat != null && heartBeat.Length != 0 && connectionState == ConnectionState.Connected)
        {
          prot.Send(heartBeat, null);
        }
        else
        {
          prot.Send(aliveCmd, null);
        }
        if (this.ConnectionState != ConnectionState.Connected)
          {
                    StdLogFile.LogFile.Log("a (" + channel.Source.Name);
                }
            }
		}

		/// <summary>
		/// The protocol index depends on the base init running first, because it is taken as the
		/// last position after the add.
		/// </summary>
		protected override void OnInitChannel(ChannelContainer sender, Channel channel)
		{
			base.OnInitChannel(sender, channel);
      StandardProtocol prot = new StandardProtocol();
      prot.DumpDirectReceive = dumpDirectRecieve;
			channel.Protocols.Add(prot);
      channel.BufferSize = STD_DRV_BUFF_SIZE;
			activeProt = channel.Protocols.Count - 1;
      if (SpecialDumpEventDelegate != null)
        channel.SpecialDumpProtocolEvent += SpecialDumpEventDelegate;
    }



    /// <summary>
    /// Commands are silently dropped when not connected or when there is no channel.
    /// </summary>
    private void sendCommand(byte[] parameters)
    {
			if (Connected == false) 
        return;
      
			if (Channel == null) 
        return;

			MemoryStream ms = GetSendStream(parameters);
      Channel.Protocols[activeProt].Send(ms, null);
    }
    


     private void sendCommandRaw(byte[] parameters)
    {
			if (Connected == false) 
        return;
      
			if (Channel == null) 
        return;

			MemoryStream ms = GetSendStream(parameters);
      Channel.Protocols[activeProt].SendRaw(ms, null);
    }
    


		private byte[] sendCommandSync(byte[] parameters, uint timeout)
		{
			if (Connected == false) 
        return null;
      
			if (Channel == null) 
        return null;

			MemoryStream ms = GetSendStream(parameters);
			// Assumes the active protocol is a StandardProtocol.
			return (Channel.Protocols[activeProt] as StandardProtocol).SendSync(ms, timeout);
		}


		private byte[] sendCommandSyncRaw(byte[] parameters, uint timeout)
		{
			if (Connected == false) 
        return null;
      
			if (Channel == null) 
        return null;

			MemoryStream ms = GetSendStream(parameters);
			return (Channel.Protocols[activeProt] as StandardProtocol).SendSyncRaw(ms, timeout);
		}




		/// <summary>
		/// The stream is left positioned at its end; the protocol reads it by Length or rewinds it.
		/// </summary>
		protected MemoryStream GetSendStream(byte[] data)
		{
			MemoryStream ms = new MemoryStream();
      BinaryWriter bw = new BinaryWriter(ms);
			for (int i = 0; i < data.Length; ++i)
			{
        bw.Write(data[i]);
			}
			return ms;
		}


    /// <summary>
    /// Returns true only if a handler was attached and invoked.
    /// </summary>
    protected bool SendDeviceFoundEvent(object sender, EventArgs e)
    {
      bool ursp = false;
      if (DeviceFound != null)
      {
        DeviceFound(sender, e);
        ursp = true;
      }
      return ursp;
    }



    /// <summary>
    /// Prefix match: the id "v001-1" accepts "v001-12,3.4" but rejects the shorter "v001".
    /// AcceptAll skips the test.
    /// </summary>
    protected bool CompareDeviceId(string deviceId)
    {
      bool ursp = false;

      if (acceptAll)
      {
        ursp = true;
      }
      else
      {
        foreach (String devId in this.DeviceSettings.DeviceId)
        {
          if ((deviceId.Length >= devId.Length) && (deviceId.Substring(0, devId.Length) == devId))
          {
            ursp = true;
            break;
          }
        }
      }
      return ursp;
    }


    /// <summary>
    /// With AcceptAll, the digits 0 to 9 and 'v' or 'V' count as a version header. Otherwise the
    /// first character of any configured id does.
    /// </summary>
    protected bool CheckVersionHeader(byte b)
    {
      bool ret = false;

      if (AcceptAll)
      {
        if ( (b >= 0x30 && b <= 0x39) || (b == 0x76 || b == 0x56) ) //Accepting heading of 0 - 9 or v or V
          ret = true;
        else
          ret = false;
      }
      else
      {
        foreach (String id in this.DeviceSettings.DeviceId)
        {
          if (Convert.ToByte(id[0]) == b)
          {
            ret = true;
            break;
          }
        }
      }
      return ret;
    }


    protected override void timerDeviceTimeout_Tick(object sender, EventArgs e)
    {
		    // The first tick after a relaxed timeout only leaves relaxed mode, which gives the
		    // device one extra interval before the normal timeout handling runs.
		    if (relaxedDeviceTimoutActive)
      {
        relaxedDeviceTimoutActive = false;
        ResetRelaxedDeviceTimeout();
        return;
      }
      base.timerDeviceTimeout_Tick(sender, e);
      // The timeout event is not raised during passive setup or while device search is disabled.
      if (PassiveConnectionSetup)
        return;
      if (DisableDeviceSearch)
        return;
      if (DeviceTimeoutEvent != null)
      {
        DeviceTimeoutEvent(sender, new EventArgs());
      }
    }


    /// <summary>
    /// Lets a subclass run the base channel init without adding a StandardProtocol.
    /// </summary>
    protected void InitBaseProtocols(ChannelContainer sender, Channel channel)
    {
      base.OnInitChannel(sender, channel);
    }


    protected void SendVersionStringDoesNotMatch(object sender, ProtocolReceivedEventArgs e)
    {
      if (VersionStringDoesNotMatchEvent != null)
      {
        VersionStringDoesNotMatchEvent(this, e);
      }
    }
  }
}
