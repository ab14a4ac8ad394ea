/*
 * Queues command packets received from an OBComModul, filtered by channel, and offers a polled
 * timeout. Each of the three subscribed handlers passes a packet to OnRxOBCmd. OnRxOBCmd enqueues
 * the packet when receive-all is on or when its first byte is a registered channel. Callers start
 * a timeout and then poll CheckTimeOut, which throws OBInterfaceException once time is up while
 * the queue is still empty. Dispose stops the timer and unsubscribes the handlers.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace MELTAZA.Galmevia.MelriRex
{
	/// <summary>
	/// The text is kept only in the public msg field; the constructor passes nothing to the base
	/// Exception.
	/// </summary>
	public class OBInterfaceException : Exception
	{
		public readonly string msg;
		public OBInterfaceException(string pmsg)
		{
            msg = pmsg;
		}
	}

	/// <summary>
	/// Superclass for products.
	/// </summary>
	public abstract class OBProductInterface : IDisposable
	{
		public Queue RX_ChannelQueue;
		protected OBComModul com = null;

		private System.Windows.Forms.Timer timeout_timer;
		private ArrayList ChannelId = null;
		private bool timeout;
		private bool receiveall = false;

		public OBProceedingFunc Proceeding;

		public string actual_command = "";

		/// <summary>
		/// Construktor for creation of a instance using a MelriRex object.
		/// </summary>
		public OBProductInterface(OBComModul com)
		{
			this.com = com;
			this.ChannelId = new ArrayList();
			this.RX_ChannelQueue = new Queue();
			
			this.com.ProtocolReceived += new MELTAZA.Galmevia.MelriRex.ProtocolReceivedEventHandler(this.com_ProtocolReceived);
			this.com.ElbowDumpProtocolReceived += new MELTAZA.Galmevia.MelriRex.ProtocolReceivedEventHandler(com_ElbowDumpProtocolReceived);
			this.com.HandDumpParotocolReceived += new MELTAZA.Galmevia.MelriRex.ProtocolReceivedEventHandler(com_HandDumpParotocolReceived);
		}

		private void com_HandDumpParotocolReceived(object sender, ProtocolReceivedEventArgs e)
		{
			// Byte 0 is overwritten with 100 before filtering, so dump packets reach the queue
			// only if channel 100 is registered or receive-all is on.
			e.Data[0] = 100;
			this.OnRxOBCmd(e.Data);
		}

		private void com_ElbowDumpProtocolReceived(object sender, ProtocolReceivedEventArgs e)
		{
			e.Data[0] = 100;
			this.OnRxOBCmd(e.Data);
		}

		private void com_ProtocolReceived(object sender, MELTAZA.Galmevia.MelriRex.ProtocolReceivedEventArgs e)
		{
			this.OnRxOBCmd(e.Data);
		}

		public OBComModul Com
		{
			get
			{
				return this.com;
			}
		}

		/// <summary>
		/// Creates only the channel list: com and RX_ChannelQueue stay null, and no event is
		/// subscribed.
		/// </summary>
		public OBProductInterface()
		{
			this.ChannelId = new ArrayList();
		}

		#region IDisposable Member

		public void AddRXChannel(byte channel)
		{
			// 255 is the receive-all marker: it sets the flag instead of adding an entry, so
			// OnRxOBCmd accepts every packet.
			if (channel == 255) 
			{
				// Receive all
				this.receiveall = true;
				return;
			}

			this.ChannelId.Add(channel);
		}

		public void RemoveRXChannel(byte channel)
		{
			if (channel == 255)
			{
				// Receive all
				this.receiveall = false;
				this.ChannelId.Clear();
				return;
			}
			
			this.ChannelId.Remove(channel);
		}

		/// <summary>
		/// Starts a new timeout.
		/// </summary>
		public void start_timeout(int ms)
		{
			if (this.timeout_timer != null)
			{
				this.stop_timeout();
			}

			this.timeout = false;
			timeout_timer= new System.Windows.Forms.Timer();
			this.timeout_timer.Tick +=new EventHandler (this.on_timeout);
			// A Windows Forms Timer throws for an Interval below 1, so ms must be positive.
			this.timeout_timer.Interval =ms;
			this.timeout_timer.Start();
		}

		/// <summary>
		/// Stops a started timeout.
		/// </summary>
		public void stop_timeout()
		{
			if (this.timeout_timer != null)
			{
				this.timeout_timer.Stop();
				this.timeout_timer.Dispose();
			}
		}

		private void on_timeout(object sender, EventArgs e)
		{
			((System.Windows.Forms.Timer)sender).Stop();
			((System.Windows.Forms.Timer)sender).Dispose();
			this.timeout = true;
		}

		public void CheckTimeOut()
		{
			// The timer ticks through the message loop, so without DoEvents a caller polling in a
			// tight loop on the UI thread would never see the flag set.
			Application.DoEvents();
			if (this.timeout)
			{
				this.timeout = false;
				// An expired timeout with packets already queued is cleared without throwing.
				if (this.RX_ChannelQueue.Count == 0)
				{
					throw new OBInterfaceException("Timeout during Command "+this.actual_command);
				}
			}
		}

		internal void OnError(string error)
		{
		}

		internal void OnTxDone()
		{
		}

		internal void OnRxOBCmd(byte[] b)
		{
			// IndexOf compares boxed values, and a byte entry matches only a byte key; b[0] is a
			// byte, so channel 5 added via AddRXChannel matches a packet starting with 5.
			if (this.receiveall || this.ChannelId.IndexOf(b[0]) != -1)
			{
				this.RX_ChannelQueue.Enqueue(b);
			}
		}

		public void Dispose()
		{
			if (this.timeout_timer != null)
			{
				this.stop_timeout();
				this.timeout_timer.Dispose();				
			}
			if (this.com != null)
			{
				this.com.ProtocolReceived -= new MELTAZA.Galmevia.MelriRex.ProtocolReceivedEventHandler(this.com_ProtocolReceived);
				this.com.ElbowDumpProtocolReceived -= new MELTAZA.Galmevia.MelriRex.ProtocolReceivedEventHandler(com_ElbowDumpProtocolReceived);
				this.com.HandDumpParotocolReceived -= new MELTAZA.Galmevia.MelriRex.ProtocolReceivedEventHandler(com_HandDumpParotocolReceived);
			}
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
