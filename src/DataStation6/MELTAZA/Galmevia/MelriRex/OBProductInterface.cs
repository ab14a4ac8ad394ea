/*
 * Collects frames received by a communication module into a queue when their first byte is a
 * registered channel id, and offers a blocking send that waits for the next queued frame. The
 * three receive events from the module all end in OnRxOBCmd; hand and elbow dump frames are first
 * relabelled as channel 100. SendCmdSync pumps the Windows Forms message loop while waiting,
 * because the timeout timer only ticks when messages are processed. At least one channel, or 255
 * for all, must be registered before a synchronous send, or the reply is dropped and the call ends
 * in a timeout exception.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;

namespace MELTAZA.Galmevia.MelriRex
{
	/// <summary>
	/// Counts every error notification and re-raises it as Error carrying the running total; the
	/// count grows even when nobody is subscribed.
	/// </summary>
	public class ProtocolErrorStat
	{
		public event ProtocolErrorEventHandler Error;

    private int totalCnt = 0;
    public int TotalCnt { get { return totalCnt; } set { totalCnt = value; } }

    public void OnError(object sender, EventArgs ev)
		{
      totalCnt++;
			if (Error != null)
			{
        Error(this, new ProtocolErrorEventArgs(totalCnt));
      }
		}

	}

	public class ProtocolErrorEventArgs : EventArgs
	{
    private int totalCnt = 0;

    public ProtocolErrorEventArgs(int totalCnt)
    {
      this.totalCnt = totalCnt;
    }

    public int TotalCnt { get { return totalCnt; } }
  }

  public class DeviceListOptions
  {
    public bool SerialNumOnly = false;
    public int TrimLeft = 0;
    public int TrimRight = 0;
  }

  public class DeviceIncompatibleEventArgs : EventArgs
  {
    private string deviceName;

    internal DeviceIncompatibleEventArgs(string deviceName)
    {
      this.deviceName = deviceName;

    }
    public string DeviceName { get { return deviceName; } }
  }

  /// <summary>
  /// The text is kept only in the public msg field and is not passed to the Exception base
  /// constructor, so Message does not contain it.
  /// </summary>
  public class OBInterfaceException : Exception
  {
    public readonly string msg;

    public OBInterfaceException(string pmsg)
    {
      msg = pmsg;
    }
  }


  public abstract class OBProductInterface : IDisposable
  {
    protected OBComModul com;
    private System.Windows.Forms.Timer timeout_timer;
    public string actual_command = "";

    public Queue RX_ChannelQueue;
    public OBProceedingFunc Proceeding;

    /// <summary>
    /// Byte channel ids compared against the first byte of each received frame.
    /// </summary>
    protected ArrayList ChannelId;

    /// <summary>
    /// Set by the timer tick and read and cleared by CheckTimeOut.
    /// </summary>
    private bool timeout = false;
    protected bool receiveall = false;


    /// <summary>
    /// The module keeps references to these handlers until Dispose unsubscribes them.
    /// </summary>
    public OBProductInterface(OBComModul com)
    {
      this.com = com;
      ChannelId = new ArrayList();
      RX_ChannelQueue = new Queue();
      com.ProtocolReceived += new ProtocolReceivedEventHandler(com_ProtocolReceived);
      com.ElbowDumpProtocolReceived += new ProtocolReceivedEventHandler(com_ElbowDumpProtocolReceived);
      com.HandDumpParotocolReceived += new ProtocolReceivedEventHandler(com_HandDumpParotocolReceived);
    }

    /// <summary>
    /// Overwrites the first byte of the event's own array with 100, so registering channel 100
    /// receives both hand and elbow dumps.
    /// </summary>
    void com_HandDumpParotocolReceived(object sender, ProtocolReceivedEventArgs e)
    {
      e.Data[0] = 100;
      OnRxOBCmd(e.Data);
    }

    void com_ElbowDumpProtocolReceived(object sender, ProtocolReceivedEventArgs e)
    {
      e.Data[0] = 100;
      OnRxOBCmd(e.Data);
    }

    void com_ProtocolReceived(object sender, ProtocolReceivedEventArgs e)
    {
      OnRxOBCmd(e.Data);
    }

    public OBComModul Com { get { return com; } }

    /// <summary>
    /// com and RX_ChannelQueue stay null with this constructor, so the receive and send paths need
    /// the other constructor.
    /// </summary>
    public OBProductInterface()
    {
      ChannelId = new ArrayList();
    }

    /// <summary>
    /// 255 is a wildcard that accepts every channel; other ids may be added twice.
    /// </summary>
    public void AddRXChannel(byte channel)
    {
      if (channel == 255)
      {
        receiveall = true;
        return;
      }
      ChannelId.Add(channel);
    }

    /// <summary>
    /// 255 drops the wildcard and every id. ArrayList.Remove deletes only the first match, so an id
    /// added twice must be removed twice.
    /// </summary>
    public void RemoveRXChannel(byte channel)
    {
      if (channel == 255)
      {
        receiveall = false;
        ChannelId.Clear();
        return;
      }
      ChannelId.Remove(channel);
    }


    /// <summary>
    /// A running timer is stopped first, so only the latest timeout is active.
    /// </summary>
    public void start_timeout(int ms)
    {
      if (timeout_timer != null)
      {
        stop_timeout();
      }
      timeout = false;
      timeout_timer = new System.Windows.Forms.Timer();
      timeout_timer.Tick += new EventHandler(on_timeout);
      timeout_timer.Interval = ms;
      timeout_timer.Start();
    }

    public void stop_timeout()
    {
      if (timeout_timer != null)
      {
        timeout_timer.Stop();
        timeout_timer.Dispose();
      }
    }

    private void on_timeout(object sender, EventArgs e)
    {
      ((System.Windows.Forms.Timer)sender).Stop();
      ((System.Windows.Forms.Timer)sender).Dispose();
      timeout = true;
    }

    /// <summary>
    /// The timeout throws only if nothing is queued, so a reply arriving in the same pass still
    /// wins.
    /// </summary>
    public virtual void CheckTimeOut()
    {
      Application.DoEvents();
      Thread.Sleep(1);
      if (timeout)
      {
        timeout = false;
        if (RX_ChannelQueue.Count == 0)
        {
          throw new OBInterfaceException("Timeout during Command " + actual_command);
        }
      }
    }

    /// <summary>
    /// timeout is the timer interval in milliseconds. A frame that is already queued is returned at
    /// once, even if it came before this command.
    /// </summary>
    public byte[] SendCmdSync(byte[] data, int timeout)
    {
      com.SendCmd(data);
      start_timeout(timeout);
      while (RX_ChannelQueue.Count == 0)
      {
        CheckTimeOut();
      }
      stop_timeout();
      return (byte[])RX_ChannelQueue.Dequeue();
    }

    internal void OnError(string error)
    {}

    internal void OnTxDone()
    {}

    public virtual void OnRxOBCmd(byte[] b)
    {
      if (receiveall || ChannelId.IndexOf(b[0]) != -1)
      {
        RX_ChannelQueue.Enqueue(b);
      }
    }


    public void Dispose()
    {
      if (timeout_timer != null)
      {
        stop_timeout();
        timeout_timer.Dispose();
      }
      // A new delegate for the same method and instance compares equal, so these lines remove the
      // handlers added in the constructor.
      com.ProtocolReceived -= new ProtocolReceivedEventHandler(com_ProtocolReceived);
      com.ElbowDumpProtocolReceived -= new ProtocolReceivedEventHandler(com_ElbowDumpProtocolReceived);
      com.HandDumpParotocolReceived -= new ProtocolReceivedEventHandler(com_HandDumpParotocolReceived);      
      GC.SuppressFinalize(this);
    }
  }
}
