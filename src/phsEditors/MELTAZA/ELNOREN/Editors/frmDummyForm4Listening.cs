/*
 * Watches the form's window messages for message 536, logs its WParam when logging is enabled, and
 * raises ShutdownMessage when WParam equals 4.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MELTAZA.Galmevia.OBAppCtrl;

namespace MELTAZA.ELNOREN.Editors
{
	public class frmDummyForm4Listening : Form
	{
		public event EventHandler ShutdownMessage;

		private OBLog _oLog;
		/// <summary>
		/// Set only in the constructor: true when a log is given and its LogWebApp level is on;
		/// with a null log it stays false.
		/// </summary>
		private bool _bLog;

		private IContainer components = null;

		public frmDummyForm4Listening(OBLog oLog)
		{
			this._oLog = oLog;
			if ((this._oLog != null) && (this._oLog.LogLevelIsSwitchedOn(eLogLevel.LogWebApp)))
			{
				this._bLog = true;
			}

			this.InitializeComponent();
		}

		private void OnShutdownMessage()
		{
			if (this.ShutdownMessage == null)
			{
				return;
			}
			this.ShutdownMessage(this, EventArgs.Empty);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 536)
			{
				if (this._bLog && (this._oLog != null))
				{
					int i = (int)m.WParam;
					this._oLog.Log("  Received event of WM_POWERBROADCAST: " + i.ToString());
				}

				int iWmShutdown = (int)m.WParam;
				if (iWmShutdown == 4)
				{
					this.OnShutdownMessage();
				}
			}

			// Runs for every message, 536 included, so default handling still happens after any
			// ShutdownMessage subscribers return.
			base.WndProc(ref m);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "frmDummyForm4Listening";
		}
	}
}
