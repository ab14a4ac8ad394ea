using System;

namespace MELTAZA.Galmevia.MelriRex
{
	/// <summary>
	/// Protocol error counter with error event.
	/// </summary>
	public class ProtocolErrorStat
	{
		/// <summary>
		/// Only grows through OnError; the setter lets callers reset or seed it.
		/// </summary>
		private   int  totalCnt;

		public event ProtocolErrorEventHandler Error;

		/// <summary>
		/// Get total protocol error counter.
		/// </summary>
		public int TotalCnt
		{
			get { return totalCnt; }
			set { totalCnt = value; }
		}

		/// <summary>
		/// OnError Event Handler
		/// </summary>
		public void OnError(object sender , System.EventArgs ev)
		{
			// The count is raised before the event fires, so handlers see a total that includes
			// this error; the sender passed to handlers is this counter, not the original source.
			totalCnt++;
			if (Error != null)
				Error(this, new ProtocolErrorEventArgs(totalCnt));
		}
	}

	/// <summary>
	/// Protocol error event argument class.
	/// </summary>
	public class ProtocolErrorEventArgs : System.EventArgs
	{
		private int totalCnt;

		/// <summary>
		/// Constructor with total error counter.
		/// </summary>
		public ProtocolErrorEventArgs(int totalCnt)
		{
			this.totalCnt = totalCnt;
		}

		/// <summary>
		/// Return total protocol error counter.
		/// </summary>
		public int TotalCnt
		{
			get { return totalCnt; }
		}
	}
}
