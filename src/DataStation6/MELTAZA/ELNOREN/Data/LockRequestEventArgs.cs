using System;

namespace MELTAZA.ELNOREN.Data
{
	/// <summary>
	/// Event arguments for requesting locks.
	/// </summary>
	public class LockRequestEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets the name of the lock.
		/// </summary>
		/// <value>
		/// The name of the lock.
		/// </value>
		public string LockName { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is setting a lock.
		/// </summary>
		/// <value>
		///   <c>true</c> if locking is being lock, <c>false</c> if unlocking.
		/// </value>
		public bool SetLock { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance has lock already.
		/// </summary>
		/// <value>
		///   <c>true</c> if instance has lock already; otherwise, <c>false</c>.
		/// </value>
		public bool LockAlreadyExistsForOtherClient { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to force clear.
		/// </summary>
		/// <value>
		///   <c>true</c> to force clear; otherwise, <c>false</c>.
		/// </value>
		public bool ForceClear { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="LockRequestEventArgs"/> class.
		/// </summary>
		/// <param name="lockName">Name of the lock.</param>
		/// <param name="setLock">if set to <c>true</c> [set lock].</param>
		public LockRequestEventArgs(string lockName, bool setLock)
		{
			// The name is stored as given, without any check, so a null or empty name reaches
			// whoever handles the request.
			LockName = lockName;
			// LockAlreadyExistsForOtherClient and ForceClear stay false until set after
			// construction. The single-argument constructor passes false here, so a request built
			// from just a name asks to clear the lock.
			SetLock = setLock;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LockRequestEventArgs" /> class.
		/// </summary>
		/// <param name="lockName">Name of the lock.</param>
		public LockRequestEventArgs(string lockName)
			: this(lockName, false)
		{
		}
	}
}
