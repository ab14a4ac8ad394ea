/*
 * Shows a small borderless, always-on-top notification window that fades in without taking focus
 * and closes when the mouse enters it. Opacity starts at zero and timerFade, enabled at start,
 * drives Fade on each tick, with fadeIn choosing the direction. When auto-close is on,
 * timerAutoClose later flips fadeIn so the same timer fades the window out and then closes it.
 * Setting Message resizes the window around the text label. A separate table holds message strings
 * keyed by caller objects.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MELTAZA.ELNOREN.Tools
{
	internal class OBMsgForm : System.Windows.Forms.Form
	{
		#region Member Variables

		private System.Windows.Forms.Label lblShowText;
		private System.Windows.Forms.Timer timerFade;
		private System.ComponentModel.IContainer components = null;
        private IntPtr HWND_TOPMOST = (IntPtr)(-1);
        private const int SWP_NOSIZE = 0x1;
        private const int SWP_NOACTIVATE = 0x0010;
        private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Timer timerAutoClose;
		private System.Windows.Forms.Label labelTitel;
		private System.Collections.Hashtable objectList;
		private bool fadeIn = true;
		private Hashtable toolTipControls = new Hashtable();
		private bool autoClose = false;
		private int autoCloseTime = 100;

		#endregion

        [DllImport("user32.dll")]
        public static extern int SetWindowPos(IntPtr hwnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int wFlags);


		#region Constructor

		public OBMsgForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			objectList = new System.Collections.Hashtable();
            // Reading Handle here creates the native window early so it can be made topmost at
            // once; SWP_NOSIZE makes the zero width and height ignored, and SWP_NOACTIVATE keeps
            // focus where it was.
            SetWindowPos(this.Handle, HWND_TOPMOST, Location.X, Location.Y, 0, 0, SWP_NOSIZE | SWP_NOACTIVATE);
		}

		#endregion

		#region Overridden

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OBMsgForm));
            this.lblShowText = new System.Windows.Forms.Label();
            this.timerFade = new System.Windows.Forms.Timer(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.timerAutoClose = new System.Windows.Forms.Timer(this.components);
            this.labelTitel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // lblShowText
            // 
            this.lblShowText.AutoSize = true;
            this.lblShowText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.lblShowText.Location = new System.Drawing.Point(8, 27);
            this.lblShowText.Name = "lblShowText";
            this.lblShowText.Size = new System.Drawing.Size(65, 13);
            this.lblShowText.TabIndex = 1;
            this.lblShowText.Text = "lblShowText";
            this.lblShowText.MouseEnter += new System.EventHandler(this.lblShowText_MouseEnter);
            // 
            // timerFade
            // 
            this.timerFade.Enabled = true;
            this.timerFade.Interval = 10;
            this.timerFade.Tick += new System.EventHandler(this.timerFade_Tick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "warning.gif");
            this.imageList1.Images.SetKeyName(1, "error_icon.gif");
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new System.Drawing.Point(138, 46);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(64, 39);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox.TabIndex = 4;
            this.pictureBox.TabStop = false;
            this.pictureBox.Visible = false;
            // 
            // timerAutoClose
            // 
            this.timerAutoClose.Tick += new System.EventHandler(this.timerAutoClose_Tick);
            // 
            // labelTitel
            // 
            this.labelTitel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelTitel.BackColor = System.Drawing.Color.Silver;
            this.labelTitel.Location = new System.Drawing.Point(2, 2);
            this.labelTitel.Name = "labelTitel";
            this.labelTitel.Size = new System.Drawing.Size(277, 15);
            this.labelTitel.TabIndex = 5;
            this.labelTitel.Text = "Warning";
            // 
            // OBMsgForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.ClientSize = new System.Drawing.Size(281, 120);
            this.Controls.Add(this.labelTitel);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.lblShowText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "OBMsgForm";
            this.Opacity = 0D;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.MouseEnter += new System.EventHandler(this.OBMsgForm_MouseEnter);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Returning true lets Show display the window without stealing focus from the active
		/// window.
		/// </summary>
		protected override bool ShowWithoutActivation 
		{ 
			get 
			{ 
				return true; 
			} 
		}

		#endregion

		#region Action handler

		private void lblShowText_MouseEnter(object sender, System.EventArgs e)
		{
			CloseThis();
		}

		/// <summary>
		/// Hovering over the form or its label closes it at once, skipping any fade-out.
		/// </summary>
		private void OBMsgForm_MouseEnter(object sender, System.EventArgs e)
		{
			CloseThis();
		}

		/// <summary>
		/// This only reverses the fade direction and restarts timerFade; FadeOut does the actual
		/// closing.
		/// </summary>
		private void timerAutoClose_Tick(object sender, System.EventArgs e)
		{
			fadeIn = false;
			timerFade.Enabled = true;
		}

		private void timerFade_Tick(object sender, System.EventArgs e)
		{
			Fade();
		}

		private void panel1_Click(object sender, System.EventArgs e)
		{
			CloseThis();
		}
		#endregion

		#region Properties

		/// <summary>
		/// StartAutoClose reads autoCloseTime immediately, so AutoCloseTime must be set before this
		/// or the default of 100 ms is used.
		/// </summary>
		public bool AutoClose
		{
			set
			{
				autoClose = value;
				StartAutoClose();
			}
		}

		public int AutoCloseTime
		{
			set
			{
				autoCloseTime = value;
			}
		}

		public MessageBoxIcon WhichIcon
		{
			set
			{
				if (value == MessageBoxIcon.Warning || value == MessageBoxIcon.Exclamation)
				{
					this.pictureBox.Image = this.imageList1.Images[0];
					this.pictureBox.Visible = true;
				}
				else if (value == MessageBoxIcon.Error || value == MessageBoxIcon.Hand || value == MessageBoxIcon.Stop)
				{
					this.pictureBox.Image = this.imageList1.Images[1];
					this.pictureBox.Visible = true;
				}
				else
				{
					this.pictureBox.Visible = false;
				}
			}
		}

		/// <summary>
		/// This moves the label but does not resize the window, so set it before Message for the
		/// size to match.
		/// </summary>
		public bool TitleBarVisible
		{
			get { return this.labelTitel.Visible; }
			set
			{
				if (value)
				{
					this.labelTitel.Visible = true;
					this.lblShowText.Location = new Point(8, 27);
				}
				else
				{
					this.labelTitel.Visible = false;
					this.lblShowText.Location = new Point(8, 8);
				}
			}
		}

		public string Message
		{
			get { return this.lblShowText.Text; }
			set { this.SetText(value); }
		}

		public string GetMsgText(object parent)
		{
			string returnValue = string.Empty;
			if (this.objectList != null)
			{
				if (this.objectList.Contains(parent))
				{
					returnValue = this.objectList[parent].ToString();
				}
			}
			return returnValue;
		}

		/// <summary>
		/// A null or empty value removes the entry for parent, so GetMsgText then returns an empty
		/// string.
		/// </summary>
		public void SetMsgText(object parent, string value)
		{
			if (this.objectList != null)
			{
				if (value == null) value = string.Empty;
				if (value.Length == 0)
				{
					if (this.objectList.Contains(parent))
					{
						this.objectList.Remove(parent);
					}
				}
				else
				{
					if (this.objectList.Contains(parent))
					{
						this.objectList[parent] = value;
					}
					else
					{
						this.objectList.Add(parent, value);
					}
				}
			}
		}
		#endregion

		#region Utils

		private void CloseThis()
		{
			timerAutoClose.Enabled = false;
			timerFade.Enabled = false;
			this.Close();
		}
		private void Fade()
		{
			if (fadeIn)
			{
				FadeIn();
			}
			else
			{
				FadeOut();
			}
		}

		/// <summary>
		/// Opacity rises by 0.03 per 10 ms tick until it passes 0.9, which takes about 31 ticks,
		/// and the timer then stops.
		/// </summary>
		private void FadeIn()
		{
			if (this.Opacity <= 0.9)
			{
				this.Opacity += 0.03;
			}
			else
			{
				timerFade.Enabled = false;
			}
		}

		/// <summary>
		/// Opacity drops by 0.02 per tick. Once it is 0.02 or lower the timer stops and the form
		/// closes.
		/// </summary>
		private void FadeOut()
		{
			if (this.Opacity > 0.02)
			{
				this.Opacity -= 0.02;
			}
			else
			{
				timerFade.Enabled = false;
				CloseThis();
			}
		}

		/// <summary>
		/// The timer is disabled first so a repeated call restarts the countdown. A time of zero or
		/// less leaves auto-close off.
		/// </summary>
		private void StartAutoClose()
		{
			timerAutoClose.Enabled = false;
			if (autoClose)
			{
				if (autoCloseTime > 0)
				{
					timerAutoClose.Interval = autoCloseTime;
					timerAutoClose.Enabled = true;
				}
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Adding this class style gives the borderless window a drop shadow.
				cp.ClassStyle |= 0x00020000; //CS_DROPSHADOW
				return cp;
			}
		}

		private void SetText(string txt)
		{
			this.lblShowText.Text = txt;
			// The label's left margin is applied on both sides, and 10 pixels are added below it.
			// With the label at (8,27) and a size of 65×13, the window becomes 81×50.
			this.Size = new System.Drawing.Size(this.lblShowText.Width + 2 * this.lblShowText.Left, this.lblShowText.Height + this.lblShowText.Top + 10);
		}
		#endregion

	}
}
