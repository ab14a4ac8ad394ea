/*
 * A fixed-size modal base dialog for picking a hand side and two channel electrode values, with OK
 * and Cancel handling that subclasses adjust through virtual hooks. Captions pass through the
 * Translate event, or keep their key text when nobody handles it. The two radio buttons are the
 * only store of the hand side, and OK is enabled from OKChecked whenever the side, a channel box
 * or the window handle changes. Channel text is parsed into a static two-slot array shared by
 * every instance, and the update flag stops re-parsing while EleSetttingChanged writes that array
 * back into the boxes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MELTAZA.Galmevia.DK;

namespace MELTAZA.Galmevia.ARCHIVE
{
	public class EMGDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// InitText reads the controls, so it must follow InitializeComponent. Because it is
		/// virtual and called here, a subclass override runs before the subclass constructor body.
		/// </summary>
		public EMGDlg()
		{
            AutoScaleMode=AutoScaleMode.None;
			Font = DK.CI.stdFont;
			InitializeComponent();
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			update = true;
			ShowInTaskbar = false;
			Resize += new EventHandler(EMGDlg_Resize);
			this.HandleCreated +=new EventHandler(OnHandleCreated);
			InitText();
		}

		protected System.Windows.Forms.GroupBox SideGrp;
		protected System.Windows.Forms.GroupBox EleSettings;
		protected System.Windows.Forms.RadioButton optLeft;
		protected System.Windows.Forms.RadioButton optRight;
		protected System.Windows.Forms.TextBox txtEle1;
		protected System.Windows.Forms.TextBox txtEle2;
		private System.Windows.Forms.Label CH1;
		private System.Windows.Forms.Label CH2;

		// UI String constants
		protected const string CH1SETTING = "$CH1SETTING";
		protected const string CH2SETTING = "$CH2SETTING";
		protected const string AmputationSide = "$AmputationSide";
		protected const string EMGViewPos = "$EMGViewPos";
        protected const string EMGViewTime = "$EMGViewTime";
		protected const string FCPTH="$FCP-TH";
		protected const string COCOTH="$COCO-TH";
		protected const string WATH="$WA-TH";
		protected const string TICKS="$TICKS";
		protected const string TIME="$TIME";
		protected const string TITLE="$TITLE";
		protected const string ONLOWHITH="$ONLOWHI-TH";
		//Win32
		protected const int WS_THICKFRAME					=0x00040000;

		public virtual void InitText()
		{
			SideGrp.Text = TranslateItem(SideGrp,SideGrp.Text);
			// EleSettings and Cancel are translated by control Name rather than current Text.
			EleSettings.Text = TranslateItem(EleSettings,EleSettings.Name);
			optLeft.Text = TranslateItem(optLeft,optLeft.Text);
			optRight.Text = TranslateItem(optRight,optRight.Text);
			Cancel.Text = TranslateItem(Cancel,Cancel.Name);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaintBackground (e);
		}

		public event Translate Translate;
		/// <summary>
		/// Returns val unchanged when the runtime types already match. Otherwise it parses val's
		/// string into obj's type, for example "12" with a double 0.0 gives 12.0. A failed parse or
		/// an unlisted type also returns val unchanged.
		/// </summary>
		protected object ConvertTo(object val, object obj)
		{
			if (val.GetType()==obj.GetType())
				return val;
			try
			{
				if (obj is double)
					return double.Parse(val.ToString());
				if (obj is int)
					return int.Parse(val.ToString());
				if (obj is byte)
					return byte.Parse(val.ToString());
				if (obj is short)
					return short.Parse(val.ToString());
				if (obj is uint)
					return uint.Parse(val.ToString());
				if (obj is ushort)
					return ushort.Parse(val.ToString());
				if (obj is float)
					return float.Parse(val.ToString());
				if (obj is char)
					return char.Parse(val.ToString());
			}
			catch (Exception td){}
			return val;
		}
		
		protected virtual void RefreshEMG(byte[] emg)
		{
		}

		#region EMG Signal extraction stuff
		/// <summary>
		/// True once either radio button is checked.
		/// </summary>
		protected bool IsSide
		{
			get { return HandSide!=HandSide.None;}
		}
		#endregion
		#region About Hand Side 
		/// <summary>
		/// With several subscribers, the string comes from the last handler invoked.
		/// </summary>
		protected virtual string TranslateItem(object sender,object key)
		{
			if (Translate != null) {
				return Translate(sender,key);
			}
			return key.ToString();
		}
		#endregion
		#region Designer do not modify
		private System.ComponentModel.Container components;
		protected System.Windows.Forms.Button OK;
		protected System.Windows.Forms.Button Cancel;
		
		private void InitializeComponent()
		{
			this.SideGrp = new System.Windows.Forms.GroupBox();
			this.optLeft = new System.Windows.Forms.RadioButton();
			this.optRight = new System.Windows.Forms.RadioButton();
			this.EleSettings = new System.Windows.Forms.GroupBox();
			this.txtEle2 = new System.Windows.Forms.TextBox();
			this.txtEle1 = new System.Windows.Forms.TextBox();
			this.CH2 = new System.Windows.Forms.Label();
			this.CH1 = new System.Windows.Forms.Label();
			this.OK = new MELTAZA.Galmevia.DK.OKButton();
			this.Cancel = new MELTAZA.Galmevia.DK.CancelButton();
			this.SideGrp.SuspendLayout();
			this.EleSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// SideGrp
			// 
			this.SideGrp.Controls.Add(this.optLeft);
			this.SideGrp.Controls.Add(this.optRight);
			this.SideGrp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.SideGrp.Location = new System.Drawing.Point(0, 32);
			this.SideGrp.Name = "SideGrp";
			this.SideGrp.Size = new System.Drawing.Size(208, 40);
			this.SideGrp.TabIndex = 8;
			this.SideGrp.TabStop = false;
			this.SideGrp.Text = "Side";
			// 
			// optLeft
			// 
			this.optLeft.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optLeft.Location = new System.Drawing.Point(16, 16);
			this.optLeft.Name = "optLeft";
			this.optLeft.Size = new System.Drawing.Size(80, 16);
			this.optLeft.TabIndex = 0;
			this.optLeft.Text = "Left";
			this.optLeft.CheckedChanged += new System.EventHandler(this.OnSideChange);
			// 
			// optRight
			// 
			this.optRight.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optRight.Location = new System.Drawing.Point(112, 16);
			this.optRight.Name = "optRight";
			this.optRight.Size = new System.Drawing.Size(80, 16);
			this.optRight.TabIndex = 8;
			this.optRight.Text = "Right";
			this.optRight.CheckedChanged += new System.EventHandler(this.OnSideChange);
			// 
			// EleSettings
			// 
			this.EleSettings.Controls.Add(this.txtEle2);
			this.EleSettings.Controls.Add(this.txtEle1);
			this.EleSettings.Controls.Add(this.CH2);
			this.EleSettings.Controls.Add(this.CH1);
			this.EleSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.EleSettings.Location = new System.Drawing.Point(0, 96);
			this.EleSettings.Name = "EleSettings";
			this.EleSettings.Size = new System.Drawing.Size(208, 40);
			this.EleSettings.TabIndex = 2;
			this.EleSettings.TabStop = false;
			this.EleSettings.Text = "EleSettings";
			// 
			// txtEle2
			// 
			this.txtEle2.Location = new System.Drawing.Point(160, 16);
			this.txtEle2.Name = "txtEle2";
			this.txtEle2.Size = new System.Drawing.Size(32, 20);
			this.txtEle2.TabIndex = 10;
			this.txtEle2.TextChanged += new System.EventHandler(this.CH2Changed);
			// 
			// txtEle1
			// 
			this.txtEle1.Location = new System.Drawing.Point(56, 16);
			this.txtEle1.Name = "txtEle1";
			this.txtEle1.Size = new System.Drawing.Size(32, 20);
			this.txtEle1.TabIndex = 9;
			this.txtEle1.TextChanged += new System.EventHandler(this.CH1Changed);
			// 
			// CH2
			// 
			this.CH2.Location = new System.Drawing.Point(104, 16);
			this.CH2.Name = "CH2";
			this.CH2.Size = new System.Drawing.Size(56, 16);
			this.CH2.TabIndex = 12;
			this.CH2.Text = "CH2:";
			this.CH2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// CH1
			// 
			this.CH1.Location = new System.Drawing.Point(8, 16);
			this.CH1.Name = "CH1";
			this.CH1.Size = new System.Drawing.Size(48, 16);
			this.CH1.TabIndex = 11;
			this.CH1.Text = "CH1:";
			this.CH1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// OK
			// 
			this.OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OK.Location = new System.Drawing.Point(8, 0);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(96, 24);
			this.OK.TabIndex = 6;
			this.OK.Text = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// Cancel
			// 
			this.Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Cancel.Location = new System.Drawing.Point(112, 0);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(96, 24);
			this.Cancel.TabIndex = 7;
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// EMGDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(424, 273);
			this.Controls.Add(this.SideGrp);
			this.Controls.Add(this.EleSettings);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
			this.Name = "EMGDlg";
			this.SideGrp.ResumeLayout(false);
			this.EleSettings.ResumeLayout(false);
			this.EleSettings.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region Resize
		/// <summary>
		/// Pins both buttons 16 pixels above the bottom edge: with a client height of 273 and a
		/// button height of 24, Top is 233.
		/// </summary>
		protected virtual void ResizeMe(int cx, int cy)
		{
			OK.Top = cy - OK.Height-16;
			Cancel.Top = OK.Top;
		}
		private void EMGDlg_Resize(object Sender, EventArgs E)
		{
			ResizeMe(this.ClientRectangle.Width,this.ClientRectangle.Height);
		}
		#endregion
		#endregion
		#region Misc
		public const byte RightHand = 2;
		public const byte LeftHand = 1;
		/// <summary>
		/// Left wins if both flags are true.
		/// </summary>
		public HandSide GetSideOption(bool left, bool right)
		{
			if (left)
				return HandSide.Left;
			if (right)
				return HandSide.Right;
			return HandSide.None;
		}

		/// <summary>
		/// A bool maps true to Right and false to Left. Any other value must parse as a byte: 1
		/// gives Left, 2 gives Right, and other bytes give None. Once a side is known the group is
		/// disabled, so it can't be changed. Parse errors and null are swallowed, leaving the
		/// radios and the group as they were.
		/// </summary>
		public void SetHandSide(object value)
		{
			try
			{
				HandSide hand=HandSide.None;
				if(value is HandSide)
					hand = (HandSide)value;
				else if (value is bool)
					hand = (bool) value ? HandSide.Right : HandSide.Left;
				else
				{
					byte s = byte.Parse(value.ToString());
					if (s==LeftHand)
						hand = HandSide.Left;
					else if (s==RightHand)
						hand = HandSide.Right;
				}
				HandSide = hand;
				SideGrp.Enabled = (hand==HandSide.None);
			} 
			catch (Exception td) 
			{
				// do nothing
			}
		}

		protected HandSide HandSide 
		{
			get 
			{ 
				return GetSideOption(optLeft.Checked,optRight.Checked);
			}
			set	
			{
				// Both radios are written, so at most one stays checked. Each change raises
				// OnSideChange.
				HandSide hand = value;
				switch (hand) 
				{
					case HandSide.Left :
						optLeft.Checked = true;
						optRight.Checked = false;
						break;
					case HandSide.Right :
						optLeft.Checked = false;
						optRight.Checked = true;
						break;
					case HandSide.None :
						optLeft.Checked = false;
						optRight.Checked = false;
						break;
					default:
						break;
					}
			}
		}

		/// <summary>
		/// Yields 0 on any parse failure, for example "300" overflows a byte.
		/// </summary>
		protected byte object2byte(object val)
		{
			try
			{
				return byte.Parse(val.ToString());
			}
			catch (Exception td)
			{

			}
			return 0;
		}

		public object Side
		{
			get
			{
				return HandSide;
			}
		}

		protected virtual bool OKChecked
		{
			get 
			{
				// IsSide already means HandSide is not None, so by default OK needs a selected
				// side.
				if (!IsSide && HandSide == HandSide.None )
					return false;
				return true;
			}
		}
		private void OnSideChange(object sender, EventArgs e)
		{
			OK.Enabled = OKChecked;
		}

		/// <summary>
		/// Static, so all dialogs share it. Values stay within 0–255 because they are parsed as
		/// bytes.
		/// </summary>
		protected static double[] m_EleSetting = new double[2];
		private void CH1Changed(object sender, EventArgs e)
		{
			if (!update) return;
			try
			{
				if (txtEle1.Text!="")
					m_EleSetting[0] = byte.Parse(txtEle1.Text,System.Globalization.NumberStyles.AllowDecimalPoint);
				else m_EleSetting[0] = 0;
				OK.Enabled = OKChecked;
			} 
			catch (Exception td)
			{
				txtEle1.Text = "";
			}
		}
		private void CH2Changed(object sender, EventArgs e)
		{
			if (!update) return;
			try
			{
				if (txtEle2.Text!="")
					m_EleSetting[1] = byte.Parse(txtEle2.Text,System.Globalization.NumberStyles.AllowDecimalPoint);
				else m_EleSetting[1] = 0;
				OK.Enabled = OKChecked;
			} 
			catch (Exception td)
			{
				txtEle2.Text = "";
			}
		}
		/// <summary>
		/// Hands out the shared array itself, so edits by the caller reach every dialog.
		/// </summary>
		public double[] GetEleSetting()
		{
			return m_EleSetting;
		}

		protected void EleSetttingChanged()
		{
			// Suppresses the TextChanged parsers while the boxes are rewritten. A stored 0 shows
			// as an empty box.
			update = false;
			if (m_EleSetting[0] != 0)
				txtEle1.Text = m_EleSetting[0].ToString();
			else txtEle1.Text = "";
			if (m_EleSetting[1] != 0)
				txtEle2.Text = m_EleSetting[1].ToString();
			else txtEle2.Text = "";
			update = true;
		}
		#endregion
		#region Handle OK
		protected virtual DialogResult OnOk()
		{
			// The default result is not Cancel, so OK proceeds.
			return DialogResult.No;
		}

		private void OK_Click(object sender, EventArgs e)
		{
			// OnOk returning Cancel leaves the dialog untouched. Otherwise DialogResult is set
			// before the side check, and Close is reached only when a side is selected.
			if (DialogResult.Cancel != OnOk())
			{
				DialogResult = DialogResult.OK;
				if (!IsSide && HandSide == HandSide.None)
					return;
				Close();
			}
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
		private void OnHandleCreated(object sender, System.EventArgs e)
		{
			// Sets OK's initial enabled state once the controls have a handle.
			this.OK.Enabled = OKChecked;
		}
		#endregion
		protected virtual byte[] SelectedEMG
		{
			// Null by default. Subclasses supply the selection.
			get { return null;}
		}
		private bool update;
	}
}
