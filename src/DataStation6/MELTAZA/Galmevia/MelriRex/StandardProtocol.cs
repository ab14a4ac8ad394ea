/*
 * Frames payloads on the wire as a length byte, the payload and a checksum, and parses incoming
 * bytes one at a time with a three-step state machine. The length byte counts the payload plus the
 * checksum width. The checksum covers the length byte and the payload. A complete valid frame
 * becomes a dump event (first byte 100, direct dump off, more than one byte), a reply captured by
 * a pending synchronous send, or a normal protocol event. A bad checksum raises an error event.
 * SendSync blocks on syncEvent, which the receive path sets from another thread.
 */
using System.Collections;
using System.Threading;
using System;
using System.IO;
using MELTAZA.PETS.VelnoRo;


namespace MELTAZA.Galmevia.MelriRex
{
	public class StandardProtocol : Protocol
	{
		public const string VIENNAPROTOCOLNAME = "OBGalmeviaStandardProtocol";   
		public const int MAX_PROT_SIZE_DEVICE_SEARCH = 32;
    public const int MAX_PROT_SIZE_CONNECTED = 254;

    /// <summary>
    /// Receive state: 0 expects the length, 1 the payload, 2 the checksum.
    /// </summary>
    protected int iStep = 0;
    private IntegerProtocolItem len;
    private DataValidatorProtocolItem validator;
    private BufferProtocolItem buffer;

    private IntegerProtocolItem lenOut;
    private BufferProtocolItem bufferOut;
    private DataValidatorProtocolItem validatorOut;

    private ArrayList dataList = new ArrayList();
    private int protocolCount = 0;
    private int iCmd = 0;

    // sync send attributes
    private char syncCmd = '\0';
    private bool syncRaw = false;
    private bool syncCmdRequested = false;
    private byte[] syncCmdReply = null;
    /// <summary>
    /// Set by the receive path when a frame answers the pending synchronous request.
    /// </summary>
    public AutoResetEvent syncEvent = new AutoResetEvent(false);

    private bool dumpDirectReceive = true;


    public StandardProtocol()
		{
			Name = VIENNAPROTOCOLNAME;

			maxProtSizeDeviceSearch = MAX_PROT_SIZE_DEVICE_SEARCH;
      maxProtSizeConnected = MAX_PROT_SIZE_CONNECTED;
      
      len = new IntegerProtocolItem();
      lenOut = new IntegerProtocolItem();
      // The length field is one byte wide for both directions.
      LenWidth = 1;
      
      buffer = new BufferProtocolItem();
      bufferOut = new BufferProtocolItem();
      // Frames start limited to the device-search size until the driver raises it after
      // connecting.
      MaxProtocolSize = maxProtSizeDeviceSearch;

      validator = new CheckSum8ValidatorProtocolItem();
      validatorOut = new CheckSum8ValidatorProtocolItem();
			resetList();
		}

    public DataValidatorProtocolItem ValidatorIn { get { return validator; } }
    public BufferProtocolItem BufferIn { get { return buffer; } }
    public IntegerProtocolItem LenIn { get { return len; } }

    public DataValidatorProtocolItem ValidatorOut { get { return validatorOut; } }
    public BufferProtocolItem BufferOut { get { return bufferOut; } }
    public IntegerProtocolItem LenOut { get { return lenOut; } }

    public int LenWidth
    {
      get
      {
        if (len != null) return len.BufferSize;
        else return 0;
      }
      set 
      {
        if (len != null) len.BufferSize = value;
        if (lenOut != null) lenOut.BufferSize = value;
      }
    }

    public bool DumpDirectReceive
    {
      get
      {
        return dumpDirectReceive;
      }
      
      set
      {
        dumpDirectReceive = value;
      }      
    }
    
    public override void ResetReceiving()
    {
      base.ResetReceiving();
      // Clearing the step makes the next byte be read as a length byte again.
      iStep = 0;
    }


        public override StreamControl OnByteReceived(IVirtualDataSource sender, byte data)
    {
      if (Enabled == false)
        return StreamControl.UnknownFrame;

        bool validate = true;
      StreamControl ursp = StreamControl.UnknownFrame;
      switch (iStep)
      {
        case 0 : // len
          // Accepts lengths from 2 to MaxProtocolSize. A value of 2 means one payload byte plus
          // the checksum. Any other byte is skipped without going into the checksum, which lets
          // the parser resync on the next byte.
          if ((data > 1) && (data <= MaxProtocolSize))
          {
            if (len.Receive(data) == ProtocolControl.Done)
            {
              // With a one-byte checksum, a length of 4 means 3 payload bytes follow.
              buffer.BufferSize = len.Value - 1;
              ++iStep;
              ursp = StreamControl.FrameStart;
            }
				  }
				  else
					{
            return StreamControl.UnknownFrame;
					}
					break;
        case 1 : // buffer
          if (buffer.Receive(data) == ProtocolControl.Done)
          {
            ++iStep;
          }
          break;
      case 2 : // validator
          // The checksum byte itself is not fed into the running check.
          validate = false;
          if (validator.Receive(data) == ProtocolControl.Done)
          {
            ++iStep;
          }
          break;
				default :
					break;
			}
      if ( validate )
        validator.Listen(data);

      // ItemsIn holds three items, so the frame is complete after the checksum step; only the
      // count is used here.
      if (iStep == ItemsIn.Count)
			{
        iStep = 0;
        if (validator.IsValid() == false)
        {
          CsErrorProtocolEvent ev = new CsErrorProtocolEvent(Parent, this, null);
          Parent.ProtocolReceived(ev);
          ursp = StreamControl.FrameError;
          
        }
        else
        {
          StandardProtocolEvent ev;
          if ((buffer.Bytes[0] == 100) && dumpDirectReceive == false && buffer.Length > 1)
            ev = new StdDumpProtocolEvent(Parent, this, buffer, iCmd);
          else

          ev = new StandardProtocolEvent(Parent, this, buffer, iCmd);
          ++protocolCount;
          bool protocol = true;

        //--- check for sync send ---            

          if (syncCmdRequested == true)
          {
            // A reply matches when its first byte equals the request's first byte, or when any
            // frame arrives in raw mode; a matched reply is not also raised as an event.
            byte[] recBuffer = GetDataFromStream(ev.Data);
            char foreignSync = Convert.ToChar(recBuffer[0]);
            if ((syncRaw == true) || (foreignSync == syncCmd))
            {
              syncCmdReply = recBuffer;
              syncCmdRequested = false;
              syncRaw = false;
              syncEvent.Set();
              protocol = false;
            }
          }
          if (protocol == true)
          {
            if (ev is StdDumpProtocolEvent)
              Parent.DumpProtocolReceived(ev);
            else
              Parent.ProtocolReceived(ev);
          }
          ursp = StreamControl.FrameEnd;
        }
			}

			return ursp;
		}

    private void internalSend(MemoryStream data)
    {
      MemoryStream ms = new MemoryStream();
      BinaryWriter bw = new BinaryWriter(ms);
      long pos = ms.Position;
      // Example: a 3-byte payload gives a length of 4 and a 5-byte frame.
      int len = (int)data.Length;
      len += validator.Width;
      lenOut.Value = len;
      ms.Write(lenOut.Bytes, 0, lenOut.BufferSize);
      ms.Write(data.GetBuffer(), 0, (int)data.Length);
      bw.Flush();
      byte[] ba = ms.GetBuffer();
      // pos is 0 for the new stream, so the checksum runs over the length byte and the payload.
      for (int i = (int)pos; i < ms.Length; ++i)
      {
        validatorOut.Listen(ba[i]);
      }
      validatorOut.Post();
      ms.Write(validatorOut.Bytes, 0, validatorOut.Width);

      //Das Paket "komplett senden"
      base.Send(ms, null);

      //Den Stream schließen, da dieser nicht von Protocol verwaltet wird!
      ms.Close();
    }

    public override void Send(MemoryStream data, object info)
    {
      internalSend(data);
    }

    public override void SendRaw(MemoryStream data, object info)
    {
      // Sends the stream as is, without a length byte or checksum.
      base.Send(data, null);
    }


		/// <summary>
		/// The sync state is set before the request is sent, so even a very fast reply is awaited;
		/// returns null on timeout.
		/// </summary>
		public byte[] SendSync(MemoryStream data, uint timeout)
		{
			// The request's first byte becomes the key for matching the reply. The timeout is in
			// milliseconds.
			byte[] buffer = GetDataFromStream(data);
			syncCmd = Convert.ToChar(buffer[0]);
			syncCmdRequested = true;
			syncCmdReply = null;
			internalSend(data);
			if (syncEvent.WaitOne((int)timeout, true) == false)
			{
				syncCmdRequested = false;
				return null;
			}
			return syncCmdReply;
		}


		/// <summary>
		/// Writes the bytes directly to the source without framing. Raw mode then takes the next
		/// complete frame as the reply, whatever its first byte.
		/// </summary>
		public byte[] SendSyncRaw(MemoryStream data, uint timeout)
		{
			byte [] buffer = GetDataFromStream(data);
			syncRaw = true;
      ((OBBinStreamController)Parent.Source).OnSendBytes(buffer, (uint)data.Length, null);
			syncCmd = Convert.ToChar(buffer[0]);
			syncCmdRequested = true;
			syncCmdReply = null;
			if (syncEvent.WaitOne((int)timeout, true) == false)
			{
				syncCmdRequested = false;
				syncRaw = false;
				return null;
			}
			return syncCmdReply;
		}		



    protected override void OnSend(MemoryStream data, object info)
		{
			base.OnSend(data, info);
		}

		/// <summary>
		/// The insertion order here is the reverse of the wire order, but the receive code relies
		/// only on the number of items.
		/// </summary>
		private void resetList()
		{
			this.ItemsIn.Clear();
      ItemsIn.Add(validator);
      ItemsIn.Add(buffer);
      ItemsIn.Add(len);

			this.ItemsOut.Clear();
      ItemsOut.Add(validatorOut);
      ItemsOut.Add(bufferOut);
      ItemsOut.Add(lenOut);
		}

		private byte[] GetDataFromStream(MemoryStream ms)
		{
      // Reads from position 0 regardless of where the stream was left.
      BinaryReader binReader = new BinaryReader(ms);
      byte[] data = new byte[ms.Length];
      binReader.BaseStream.Position = 0;
      return binReader.ReadBytes((int)ms.Length);
    }
	}
}
