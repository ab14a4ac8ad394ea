/*
 * Shows a borderless, orange, wizard-style dialog with a title, body text, a bottom push button,
 * left and right arrow buttons, a cancel button, an optional progress bar and a "connect to last
 * device" check box. The constructor builds all child controls in code. Most setters that change
 * text or visibility call ResizeMe, which places the controls in pixels from the client size and
 * then invalidates the form so the Paint handler redraws the banded background and cut corners.
 * Clicks on child controls are passed on through the On* methods as the form's own events.
 * Owner_Move places the dialog relative to a locked control or its owner on load and whenever the
 * parent form moves.
 */
namespace MELTAZA.Galmevia.Forms
{
    using MELTAZA.Galmevia.OBUICustBtns;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The form keeps its child controls private and exposes them only through properties and
    /// events, so callers set texts, enabled states and tool tips and subscribe to the click events
    /// instead of touching the controls.
    /// </summary>
    public class ElbWizardDlg : Form
    {
        /// <summary>
        /// Raised by OnBottomBtnClicked when the bottom push button is clicked; each of the four
        /// click events passes this form as sender and a fresh EventArgs.
        /// </summary>
        public event ButtonClicked BottomBtnClicked;

        public event ButtonClicked LeftBtnClicked;

        public event ButtonClicked RightBtnClicked;

        public event ButtonClicked CancelBtnClicked;

        /// <summary>
        /// Raised with the check box's new Checked value each time the user clicks the last-device
        /// check box.
        /// </summary>
        public event StateChanged LastDeviceStateChanged;

        public ElbWizardDlg()
        {
            // InitializeComponent runs first, so the form's size, transparency key and Paint and
            // Resize handlers exist before any child control is created; ResizeMe null-checks the
            // controls so it copes with being called before all of them exist.
            this._oParentForm = null;
            this.InitializeComponent();
            base.ShowInTaskbar = false;
            // Tool tips appear after 800 ms, reappear after 500 ms and stay up for 32766 ms;
            // ShowAlways lets them show even while the form is not active.
            this.m_oTT = new System.Windows.Forms.ToolTip();
            this.m_oTT.AutoPopDelay = 0x7ffe;
            this.m_oTT.InitialDelay = 800;
            this.m_oTT.ReshowDelay = 500;
            this.m_oTT.ShowAlways = true;
            this.m_oDrawFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
            // Sizes set here are only initial, because ResizeMe sets each button's final bounds.
            // The tab order is last-device label 0, cancel 1, check box 2, bottom button 3, left
            // arrow 4, right arrow 5.
            this.m_oCancelBtn = new WizardCancelBtn();
            this.m_oCancelBtn.m_nBtnWidth = 0x10;
            this.m_oCancelBtn.m_nBtnHeigth = 0x10;
            this.m_oCancelBtn.TabIndex = 1;
            this.m_oCancelBtn.Text = "";
            base.Controls.Add(this.m_oCancelBtn);
            this.m_oCancelBtn.Click += new EventHandler(this.m_oCancelBtn_Click);
            this.m_oArrBtnLeft = new WizardNavBtn(eWzrdNavBtnStyle.Left);
            this.m_oArrBtnLeft.m_nBtnWidth = 0x11;
            this.m_oArrBtnLeft.m_nBtnHeigth = 0x13;
            this.m_oArrBtnLeft.BtnStlye = eWzrdNavBtnStyle.Left;
            this.m_oArrBtnLeft.TabIndex = 4;
            this.m_oArrBtnLeft.Text = "";
            base.Controls.Add(this.m_oArrBtnLeft);
            this.m_oArrBtnLeft.Click += new EventHandler(this.m_oArrBtnLeft_Click);
            this.m_oArrBtnRight = new WizardNavBtn(eWzrdNavBtnStyle.Right);
            this.m_oArrBtnRight.m_nBtnWidth = 0x11;
            this.m_oArrBtnRight.m_nBtnHeigth = 0x13;
            this.m_oArrBtnRight.BtnStlye = eWzrdNavBtnStyle.Right;
            this.m_oArrBtnRight.TabIndex = 5;
            this.m_oArrBtnRight.Text = "";
            base.Controls.Add(this.m_oArrBtnRight);
            this.m_oArrBtnRight.Click += new EventHandler(this.m_oArrBtnRight_Click);
            this.m_oBottomBtn = new System.Windows.Forms.Button();
            this.m_oBottomBtn.TabIndex = 3;
            this.m_oBottomBtn.BackColor = SystemColors.Control;
            this.m_oBottomBtn.Text = "";
            base.Controls.Add(this.m_oBottomBtn);
            this.m_oBottomBtn.Click += new EventHandler(this.m_oBottomBtn_Click);
            // The progress bar starts hidden and disabled. ResizeMe places it only while Enabled
            // and Visible are both true, and ProgressBarEnabled sets the two together.
            this.m_oProgressbar = new System.Windows.Forms.ProgressBar();
            this.m_oProgressbar.Minimum = 0;
            this.m_oProgressbar.Maximum = 100;
            this.m_oProgressbar.Text = "WizardDlgProgressbar";
            base.Controls.Add(this.m_oProgressbar);
            this.m_oProgressbar.Enabled = false;
            this.m_oProgressbar.Visible = false;
            this.m_oLblTitle = new System.Windows.Forms.Label();
            base.Controls.Add(this.m_oLblTitle);
            this.m_oLblTitle.Text = "";
            this.m_oLblTitle.AutoSize = true;
            this.m_oLblBottom = new System.Windows.Forms.Label();
            base.Controls.Add(this.m_oLblBottom);
            this.m_oLblBottom.Text = "";
            this.m_oLblBottom.AutoSize = true;
            // The title and bottom labels sit on the dark bands painted at top and bottom, so
            // their background is ClrOrangeDark; the body label matches the ClrOrange fill.
            this.m_oLblTitle.Font = DRARIVEL.OBStdFontBold;
            this.m_oLblTitle.BackColor = DRARIVEL.ClrOrangeDark;
            this.m_oLblTitle.ForeColor = System.Drawing.Color.White;
            this.m_oLblBottom.Font = DRARIVEL.OBStdFont;
            this.m_oLblBottom.BackColor = DRARIVEL.ClrOrangeDark;
            this.m_oLblBottom.ForeColor = System.Drawing.Color.White;
            this.m_oLblBody = new System.Windows.Forms.Label();
            base.Controls.Add(this.m_oLblBody);
            this.m_oLblBody.Text = "";
            this.m_oLblBody.Font = DRARIVEL.OBStdFont;
            this.m_oLblBody.AutoSize = true;
            this.m_oLblBody.BackColor = DRARIVEL.ClrOrange;
            this.m_oLblBody.ForeColor = System.Drawing.Color.White;
            // A hidden label is added only so the default label font can be read into m_oStdFont.
            this.m_oLblDummy = new System.Windows.Forms.Label();
            base.Controls.Add(this.m_oLblDummy);
            this.m_oStdFont = this.m_oLblDummy.Font;
            this.m_oLblDummy.Visible = false;
            // m_bChkLastDeviceVisible is still false here, so the check box and its label stay
            // hidden until ChkLastDeviceVisible is set true.
            this.m_oChkLastDevice = new System.Windows.Forms.CheckBox();
            this.m_oChkLastDevice.TabIndex = 2;
            this.m_oChkLastDevice.Enabled = true;
            this.m_oChkLastDevice.CheckAlign = System.Drawing.ContentAlignment.BottomRight;
            this.m_oChkLastDevice.BackColor = System.Drawing.Color.FromArgb(255, 250, 110, 80);
            this.m_oChkLastDevice.Visible = this.m_bChkLastDeviceVisible;
            base.Controls.Add(this.m_oChkLastDevice);
            this.m_oChkLastDevice.Click += new EventHandler(this.m_oChkLastDevice_Click);
            this.m_oLblLastDevice = new System.Windows.Forms.Label();
            base.Controls.Add(this.m_oLblLastDevice);
            this.m_oLblLastDevice.TabIndex = 0;
            this.m_oLblLastDevice.Font = DRARIVEL.OBStdFont;
            this.m_oLblLastDevice.Text = "Connect to last device:";
            this.m_oLblLastDevice.AutoSize = true;
            this.m_oLblLastDevice.BackColor = System.Drawing.Color.FromArgb(255, 250, 110, 80);
            this.m_oLblLastDevice.ForeColor = System.Drawing.Color.White;
            this.m_oLblLastDevice.Visible = false;
        }

        /// <summary>
        /// Reports the new checked state first. Then, if ChkLastDeviceToolTip has stored a
        /// non-empty text, it assigns that same text to the bottom button's tool tip; an empty
        /// stored text leaves that tool tip unchanged.
        /// </summary>
        private void m_oChkLastDevice_Click(object sender, EventArgs e)
        {
            this.OnLastDeviceStateChanged(this.m_oChkLastDevice.Checked);
            if (((this.m_oTT != null) && (this.m_oBottomBtn != null)) && (this.m_strTTWAchkLastDevice.Length > 0))
            {
                this.m_oTT.SetToolTip(this.m_oBottomBtn, this.m_strTTWAchkLastDevice);
            }
        }

        /// <summary>
        /// Each click handler only forwards to the matching public raiser, so code that calls an
        /// On* method directly acts like a user click.
        /// </summary>
        private void m_oCancelBtn_Click(object sender, EventArgs e)
        {
            this.OnCancelBtnClicked(new EventArgs());
        }

        private void m_oBottomBtn_Click(object sender, EventArgs e)
        {
            this.OnBottomBtnClicked(new EventArgs());
        }

        private void m_oArrBtnRight_Click(object sender, EventArgs e)
        {
            this.OnRightBtnClicked(new EventArgs());
        }

        private void m_oArrBtnLeft_Click(object sender, EventArgs e)
        {
            this.OnLeftBtnClicked(new EventArgs());
        }

        /// <summary>
        /// Measures the title in its own font, scales the width by a factor that shrinks as the
        /// title grows, then adds a 20-pixel margin. A 12-character title measuring 80 pixels uses
        /// factor 1.0 and gives 100; a 25-character title measuring 150 pixels uses 0.6 and gives
        /// 110; titles of 1 to 3 characters use 2.0. An empty title returns 0.
        /// </summary>
        public int Form_GetMinimumWith()
        {
            int length = this.m_oLblTitle.Text.Length;
            if (length > 0)
            {
                SizeF ef = base.CreateGraphics().MeasureString(this.m_oLblTitle.Text, this.m_oLblTitle.Font);
                double num2 = 2.0;
                if (length > 20)
                {
                    num2 = 0.6;
                }
                else if (length > 15)
                {
                    num2 = 0.8;
                }
                else if (length > 10)
                {
                    num2 = 1.0;
                }
                else if (length > 3)
                {
                    num2 = 1.2;
                }
                return (((int) (ef.Width * num2)) + 20);
            }
            return 0;
        }

        /// <summary>
        /// Every resize lays the controls out again against the new client area.
        /// </summary>
        private void ElbWizardDlg_Resize(object sender, EventArgs e)
        {
            this.ResizeMe(this.ClientRectangle.Width, this.ClientRectangle.Height);
        }

        private void ResizeMe(int cx, int cy)
        {
            this.ResizeMe(cx, cy, false);
        }

        /// <summary>
        /// Lets outside code force a layout against the current client size.
        /// </summary>
        public void ResizeMeDebugMode()
        {
            this.ResizeMe(this.ClientRectangle.Width, this.ClientRectangle.Height, true);
        }

        /// <summary>
        /// Places controls in fixed pixels measured from the client width cx and height cy. With
        /// the default 408 x 222 client area, the cancel button lands at left 382, top 10, the
        /// right arrow at left 381, top 195, and the left arrow 4 pixels further left at 360.
        /// Elements hidden in attention mode are not placed then. The final Invalidate makes Paint
        /// redraw the bands and corners.
        /// </summary>
        private void ResizeMe(int cx, int cy, bool bDebug)
        {
            if ((this.m_oCancelBtn != null) && !this.m_bAttentionDlgMode)
            {
                this.m_oCancelBtn.Top = 10;
                this.m_oCancelBtn.Width = 0x10;
                this.m_oCancelBtn.Left = (cx - this.m_oCancelBtn.Width) - 10;
                this.m_oCancelBtn.Height = 0x10;
            }
            if (this.m_oBottomBtn != null)
            {
                // A bottom button with empty text is collapsed to zero size at the origin, which
                // also serves as its hidden state; the progress bar and check box layout below
                // test the same empty-text condition.
                if (this.m_oBottomBtn.Text.Length > 0)
                {
                    SizeF ef = base.CreateGraphics().MeasureString(this.m_oBottomBtn.Text, DRARIVEL.OBStdFont);
                    this.m_oBottomBtn.Font = DRARIVEL.OBStdFont;
                    // The width is the measured text width times 2.0 for texts under 4 characters
                    // and 1.4 otherwise, so short labels still get a usable button; a measured
                    // width of 50 gives 100 or 70 pixels.
                    double num = (this.m_oBottomBtn.Text.Length < 4) ? 2.0 : 1.4;
                    this.m_oBottomBtn.Width = (int)(ef.Width * num);
                    this.m_oBottomBtn.Height = 0x16;
                    if (this.m_bAttentionDlgMode)
                    {
                        // In attention mode the button is centred 4 pixels above the bottom edge.
                        // Otherwise it sits 8 pixels from the right edge, above the 31-pixel
                        // bottom band, at top 222 - 4 - 22 - 31 = 165 for the default height.
                        this.m_oBottomBtn.Top = (cy - 4) - this.m_oBottomBtn.Height;
                        this.m_oBottomBtn.Left = (cx - this.m_oBottomBtn.Width) / 2;
                    }
                    else
                    {
                        this.m_oBottomBtn.Top = ((cy - 4) - this.m_oBottomBtn.Height) - 0x1f;
                        this.m_oBottomBtn.Left = (cx - this.m_oBottomBtn.Width) - 8;
                    }
                }
                else
                {
                    this.m_oBottomBtn.Top = 0;
                    this.m_oBottomBtn.Left = 0;
                    this.m_oBottomBtn.Width = 0;
                    this.m_oBottomBtn.Height = 0;
                }
            }
            // The progress bar uses the form's own Width and Height rather than cx and cy. It sits
            // at the same height as the bottom button with 8-pixel margins and, when the button
            // has text, leaves room for it on the right.
            if ((this.m_oProgressbar != null) && (this.m_oProgressbar.Enabled && (this.m_oProgressbar.Visible && !this.m_bAttentionDlgMode)))
            {
                this.m_oProgressbar.Height = 0x16;
                this.m_oProgressbar.Top = ((this.Height - 0x1f) - 4) - this.m_oProgressbar.Height;
                this.m_oProgressbar.Left = 8;
                if (this.m_oBottomBtn.Text.Length > 0)
                {
                    this.m_oProgressbar.Width = ((this.Width - 0x10) - this.m_oBottomBtn.Width) - 8;
                }
                else
                {
                    this.m_oProgressbar.Width = this.Width - 0x10;
                }
            }
            int num2 = 10;
            if ((this.m_oArrBtnRight != null) && !this.m_bAttentionDlgMode)
            {
                // Both arrow buttons take their size from m_nBtnWidth and m_nBtnHeigth, so
                // changing those fields resizes the two arrows together.
                this.m_oArrBtnRight.Width = this.m_nBtnWidth;
                this.m_oArrBtnRight.Height = this.m_nBtnHeigth;
                this.m_oArrBtnRight.Left = (cx - this.m_nBtnWidth) - num2;
                this.m_oArrBtnRight.Top = (cy - 8) - this.m_oArrBtnRight.Height;
                if (this.m_oArrBtnLeft != null)
                {
                    this.m_oArrBtnLeft.Top = this.m_oArrBtnRight.Top;
                    this.m_oArrBtnLeft.Width = this.m_nBtnWidth;
                    this.m_oArrBtnLeft.Height = this.m_nBtnHeigth;
                    this.m_oArrBtnLeft.Left = (this.m_oArrBtnRight.Left - 4) - this.m_nBtnWidth;
                }
            }
            if (this.m_oLblBody != null)
            {
                this.m_oLblBody.Top = 0x27;
                this.m_oLblBody.Left = 10;
                // The body label auto-sizes but is capped at the client width minus 20 and the
                // height minus 70, so long text wraps inside the area between the bands; that is
                // 388 x 152 for the default client area.
                Size mf = new Size((cx - 20), (cy - 0x3e) - 8);
                this.m_oLblBody.MaximumSize = mf;
            }
            if ((this.m_oLblTitle != null) && !this.m_bAttentionDlgMode)
            {
                this.m_oLblTitle.Top = 8;
                this.m_oLblTitle.Left = 10;
            }
            if ((this.m_oLblBottom != null) && !this.m_bAttentionDlgMode)
            {
                this.m_oLblBottom.Top = cy - 26;
                this.m_oLblBottom.Left = 10;
            }
            // The check box goes 8 pixels above the bottom button when the button has text,
            // otherwise 8 pixels above the bottom band, or 8 pixels above the bottom edge in
            // attention mode, where no band is drawn.
            if (this.ChkLastDeviceVisible)
            {
                this.m_oChkLastDevice.Width = 16;
                this.m_oChkLastDevice.Left = (cx - this.m_oChkLastDevice.Width) - 8;
                int num3 = 0;
                if (this.m_oBottomBtn.Text.Length > 0)
                {
                    num3 = (this.m_oBottomBtn.Top - 8) - this.m_oChkLastDevice.Height;
                }
                else if (!this.m_bAttentionDlgMode)
                {
                    num3 = ((cy - 8) - 0x1f) - this.m_oChkLastDevice.Height;
                }
                else
                {
                    num3 = (cy - 8) - this.m_oChkLastDevice.Height;
                }
                this.m_oChkLastDevice.Top = num3;
                // The label is limited to the width left of the check box and is bottom-aligned
                // with it, so a wrapped caption grows upward.
                this.m_oLblLastDevice.Left = 8;
                Size size2 = new Size((this.m_oChkLastDevice.Left - this.m_oLblLastDevice.Left) - 8, (cy - 0x3e) - 8);
                this.m_oLblLastDevice.MaximumSize = size2;
                this.m_oLblLastDevice.Top = this.m_oChkLastDevice.Bottom - this.m_oLblLastDevice.Height;
            }
            base.Invalidate(null);
        }

        /// <summary>
        /// Fills the clip area with ClrOrange, draws 31-pixel dark bands along the top and bottom
        /// outside attention mode, outlines the client area with 1-pixel white lines, then shapes
        /// the corners. Because TransparencyKey is Lime, the lime strips drawn last become
        /// transparent, and the white strips partly covered by them remain as a stepped rounded
        /// outline. The white strips must be drawn before the lime ones.
        /// </summary>
        private void ElbWizardDlg_Paint(object sender, PaintEventArgs e)
        {
            base.CreateGraphics().Dispose();
            SolidBrush brush = new SolidBrush(DRARIVEL.ClrOrange);
            e.Graphics.FillRectangle(brush, e.ClipRectangle);
            SolidBrush brush2 = new SolidBrush(DRARIVEL.ClrOrangeDark);
            Rectangle clipRectangle = base.ClientRectangle;
            clipRectangle.Y = 1;
            clipRectangle.Height = 0x1f;
            if (!this.m_bAttentionDlgMode)
            {
                e.Graphics.FillRectangle(brush2, clipRectangle);
            }
            Rectangle rectangle = base.ClientRectangle;
            // clipRectangle keeps its 31-pixel height from the top band, so this moves it to end
            // one pixel above the bottom edge.
            clipRectangle.Y = (rectangle.Height - 1) - clipRectangle.Height;
            if (!this.m_bAttentionDlgMode)
            {
                e.Graphics.FillRectangle(brush2, clipRectangle);
            }
            SolidBrush brush3 = new SolidBrush(Color.White);
            clipRectangle = base.ClientRectangle;
            clipRectangle.Height = 1;
            e.Graphics.FillRectangle(brush3, clipRectangle);
            Rectangle rectangle2 = base.ClientRectangle;
            clipRectangle.Y = rectangle2.Height - 1;
            e.Graphics.FillRectangle(brush3, clipRectangle);
            clipRectangle = base.ClientRectangle;
            clipRectangle.Width = 1;
            e.Graphics.FillRectangle(brush3, clipRectangle);
            clipRectangle.X = base.ClientRectangle.Width - 1;
            e.Graphics.FillRectangle(brush3, clipRectangle);
            SolidBrush brush4 = new SolidBrush(Color.White);
            clipRectangle = base.ClientRectangle;
            // Corner rows 0 to 5 get white strips of 6, 6, 4, 4, 2 and 2 pixels, and rows 0 to 4
            // get lime strips of 5, 3, 3, 1 and 1. In row 1, for example, pixels 3 to 5 stay white
            // and pixels 0 to 2 become transparent.
            this.LUERD(e.Graphics, base.ClientRectangle, brush4, 0, 0, 6);
            this.LUERD(e.Graphics, base.ClientRectangle, brush4, 0, 1, 6);
            this.LUERD(e.Graphics, base.ClientRectangle, brush4, 0, 2, 4);
            this.LUERD(e.Graphics, base.ClientRectangle, brush4, 0, 3, 4);
            this.LUERD(e.Graphics, base.ClientRectangle, brush4, 0, 4, 2);
            this.LUERD(e.Graphics, base.ClientRectangle, brush4, 0, 5, 2);
            SolidBrush brush5 = new SolidBrush(Color.Lime);
            this.LUERD(e.Graphics, base.ClientRectangle, brush5, 0, 0, 5);
            this.LUERD(e.Graphics, base.ClientRectangle, brush5, 0, 1, 3);
            this.LUERD(e.Graphics, base.ClientRectangle, brush5, 0, 2, 3);
            this.LUERD(e.Graphics, base.ClientRectangle, brush5, 0, 3, 1);
            this.LUERD(e.Graphics, base.ClientRectangle, brush5, 0, 4, 1);
        }

        /// <summary>
        /// Fills one strip, 1 pixel high and len pixels long, at row y starting x pixels from the
        /// edge, and mirrors it into all four corners of rBase: top-left, bottom-left at row Height
        /// - 1 - y, top-right starting at Width - len - x, and bottom-right. Only rBase's width and
        /// height are read.
        /// </summary>
        private void LUERD(Graphics g, Rectangle rBase, SolidBrush brush, int x, int y, int len)
        {
            Rectangle rect = new Rectangle();
            rect.X = x;
            rect.Y = y;
            rect.Width = len;
            rect.Height = 1;
            g.FillRectangle(brush, rect);
            rect.Y = (rBase.Height - 1) - y;
            g.FillRectangle(brush, rect);
            rect.Y = y;
            rect.X = (rBase.Width - len) - x;
            g.FillRectangle(brush, rect);
            rect.Y = (rBase.Height - 1) - y;
            g.FillRectangle(brush, rect);
        }

        /// <summary>
        /// Setting the same text again does nothing; a change triggers a relayout, and an empty
        /// string collapses the button.
        /// </summary>
        public string BottomBtn
        {
            get
            {
                return this.m_oBottomBtn.Text;
            }
            set
            {
                if (this.m_oBottomBtn.Text != value)
                {
                    this.m_oBottomBtn.Text = value;
                    this.m_oBottomBtn.Invalidate(null);
                    this.ResizeMe(this.ClientRectangle.Width, this.ClientRectangle.Height);
                }
            }
        }

        /// <summary>
        /// Write-only; the text is applied to the tool tip at once and is not stored.
        /// </summary>
        public string BottomBtnToolTipText
        {
            set
            {
                if (this.m_oTT != null && this.m_oBottomBtn != null)
                    this.m_oTT.SetToolTip(this.m_oBottomBtn, value);
            }
        }

        public bool BottomBtnEnabled
        {
            get
            {
                return ((this.m_oBottomBtn != null) && this.m_oBottomBtn.Enabled);
            }
            set
            {
                if (this.m_oBottomBtn != null)
                {
                    this.m_oBottomBtn.Enabled = value;
                    this.m_oBottomBtn.Invalidate(null);
                }
            }
        }

        /// <summary>
        /// The title, bottom and body text setters relay out after each assignment because these
        /// labels auto-size; the title and body setters run even when the text is unchanged.
        /// </summary>
        public string TextTitle
        {
            get
            {
                return this.m_oLblTitle.Text;
            }
            set
            {
                this.m_oLblTitle.Text = value;
                this.ResizeMe(this.ClientRectangle.Width, this.ClientRectangle.Height);
            }
        }

        public string TextBottom
        {
            set
            {
                if (this.m_oLblBottom != null)
                {
                    this.m_oLblBottom.Text = value;
                    this.ResizeMe(this.ClientRectangle.Width, this.ClientRectangle.Height);
                }
            }
        }

        public string TextBody
        {
            get
            {
                return this.m_oLblBody.Text;
            }
            set
            {
                this.m_oLblBody.Text = value;
                this.ResizeMe(this.ClientRectangle.Width, this.ClientRectangle.Height);
            }
        }

        public bool TopArrBtnLeftEnabled
        {
            get
            {
                return this.m_oArrBtnLeft.Enabled;
            }
            set
            {
                this.m_oArrBtnLeft.Enabled = value;
                this.m_oArrBtnLeft.Invalidate(null);
            }
        }

        public string TopArrBtnLeftToolTipText
        {
            set
            {
                if (this.m_oTT != null)
                {
                    this.m_oTT.SetToolTip(this.m_oArrBtnLeft, value);
                }
            }
        }

        public bool CancelBtnEnabled
        {
            get
            {
                return ((this.m_oCancelBtn != null) && this.m_oCancelBtn.Enabled);
            }
            set
            {
                if (this.m_oCancelBtn != null)
                {
                    this.m_oCancelBtn.Enabled = value;
                    this.m_oCancelBtn.Invalidate(null);
                }
            }
        }

        public string CancelBtnToolTipText
        {
            set
            {
                if (this.m_oTT != null)
                {
                    this.m_oTT.SetToolTip(this.m_oCancelBtn, value);
                }
            }
        }

        /// <summary>
        /// The base version does nothing; because it is virtual, derived forms can supply their own
        /// move handling.
        /// </summary>
        public virtual void WizardMove(int nX, int nY)
        {
        }

        public bool TopArrBtnRightEnabled
        {
            get
            {
                return this.m_oArrBtnRight.Enabled;
            }
            set
            {
                this.m_oArrBtnRight.Enabled = value;
                this.m_oArrBtnRight.Invalidate(null);
            }
        }

        public string TopArrBtnRightToolTipText
        {
            set
            {
                if (this.m_oTT != null)
                {
                    this.m_oTT.SetToolTip(this.m_oArrBtnRight, value);
                }
            }
        }

        /// <summary>
        /// Visible and Enabled are set together because ResizeMe lays the bar out only when both
        /// are true.
        /// </summary>
        public bool ProgressBarEnabled
        {
            get
            {
                return this.m_oProgressbar.Enabled;
            }
            set
            {
                this.m_oProgressbar.Visible = value;
                this.m_oProgressbar.Enabled = value;
                this.m_oProgressbar.Invalidate(null);
                this.ResizeMe(this.ClientRectangle.Width, this.ClientRectangle.Height);
            }
        }

        /// <summary>
        /// Clamps the value into Minimum to Maximum, which the constructor sets to 0 to 100,
        /// instead of passing it on unchecked: 150 becomes 100 and -5 becomes 0.
        /// </summary>
        public int ProgressBarValue
        {
            get
            {
                return this.m_oProgressbar.Value;
            }
            set
            {
                if (value > this.m_oProgressbar.Maximum)
                {
                    this.m_oProgressbar.Value = this.m_oProgressbar.Maximum;
                }
                else if (value < this.m_oProgressbar.Minimum)
                {
                    this.m_oProgressbar.Value = this.m_oProgressbar.Minimum;
                }
                else
                {
                    this.m_oProgressbar.Value = value;
                }
            }
        }

        /// <summary>
        /// The text is stored as well as applied, so a later click on the check box can copy it to
        /// the bottom button's tool tip.
        /// </summary>
        public string ChkLastDeviceToolTip
        {
            set
            {
                this.m_strTTWAchkLastDevice = value;
                if (this.m_oTT != null && this.m_oChkLastDevice != null)
                    this.m_oTT.SetToolTip(this.m_oChkLastDevice, value);
            }
        }

        public bool ChkLastDeviceChecked
        {
            get
            {
                return this.m_oChkLastDevice.Checked;
            }
            set
            {
                this.m_oChkLastDevice.Checked = value;
            }
        }

        /// <summary>
        /// Only a real change acts: it shows or hides the check box and its label together and
        /// relays out; ResizeMe places them only while this is true.
        /// </summary>
        public bool ChkLastDeviceVisible
        {
            get
            {
                return this.m_bChkLastDeviceVisible;
            }
            set
            {
                if (this.m_bChkLastDeviceVisible != value)
                {
                    this.m_bChkLastDeviceVisible = value;
                    this.m_oChkLastDevice.Visible = this.m_bChkLastDeviceVisible;
                    this.m_oLblLastDevice.Visible = value;
                    this.ResizeMe(this.ClientRectangle.Width, this.ClientRectangle.Height);
                }
            }
        }

        public bool ChkLastDeviceEnabled
        {
            get
            {
                return this.m_oChkLastDevice.Enabled;
            }
            set
            {
                if (value != this.m_oChkLastDevice.Enabled)
                {
                    this.m_oChkLastDevice.Enabled = value;
                }
            }
        }

        /// <summary>
        /// The getter reads the check box's own Text, while the setter writes the separate label
        /// beside it and relays out only when the check box is visible.
        /// </summary>
        public string ChkLastDeviceText
        {
            get
            {
                return this.m_oChkLastDevice.Text;
            }
            set
            {
                if (value != this.m_oLblLastDevice.Text)
                {
                    this.m_oLblLastDevice.Text = value;
                    if (this.m_oChkLastDevice.Visible)
                    {
                        this.ResizeMe(this.ClientRectangle.Width, this.ClientRectangle.Height);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the designer container when disposing; the base Form.Dispose then releases the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Scaling is turned off so the pixel constants in ResizeMe and the Paint handler apply
        /// unchanged. The borderless style and Lime transparency key let the painted corners appear
        /// cut away.
        /// </summary>
        private void InitializeComponent()
        {
            base.SuspendLayout();
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(0xff, 0x4a, 0x23);
            base.ClientSize = new Size(408, 222);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Name = "ElbWizardDlg";
            base.TransparencyKey = Color.Lime;
            base.Paint += new PaintEventHandler(this.ElbWizardDlg_Paint);
            base.Resize += new EventHandler(this.ElbWizardDlg_Resize);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Height in pixels of the dark bands drawn at top and bottom; ResizeMe and the Paint
        /// handler use the same 0x1f literal.
        /// </summary>
        public const int DRHTABH = 0x1f;
        /// <summary>
        /// Width and height applied to both arrow buttons at each layout.
        /// </summary>
        private int m_nBtnWidth = 0x11;
        private int m_nBtnHeigth = 0x13;
        public static Font OBStdFont11ex = new Font("Arial", 11f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
        private IParent _IParent;
        private WizardNavBtn m_oArrBtnLeft;
        private WizardNavBtn m_oArrBtnRight;
        private System.Windows.Forms.Button m_oBottomBtn;
        private WizardCancelBtn m_oCancelBtn;
        private ProgressBar m_oProgressbar;
        private ToolTip m_oTT;
        public static ElbWizardDlg m_oWizardDlg;
        private Label m_oLblTitle;
        private Label m_oLblBody;
        private Label m_oLblDummy;
        private Label m_oLblBottom;
        private Font m_oDrawFont;
        private Font m_oStdFont;
        public int m_nCurrentState;
        /// <summary>
        /// When true, the dialog shows only its body text and bottom button; ResizeMe and the Paint
        /// handler both check this flag.
        /// </summary>
        private bool m_bAttentionDlgMode;
        /// <summary>
        /// Offsets that Owner_Move adds to the screen origin of ControlToLockTo when no _IParent is
        /// set.
        /// </summary>
        private int m_nThisWizardPosLeft;
        private int m_nThisWizardPosTop;
        /// <summary>
        /// Tool tip text kept by ChkLastDeviceToolTip for reuse when the check box is clicked. It
        /// starts empty, so nothing is copied until it is set.
        /// </summary>
        private string m_strTTWAchkLastDevice = "";
        private Control controlToLockTo;
        private EventHandler ownerMoveEventHandler;
        private EventHandler ownerActivated;
        private EventHandler ownerDeactivated;
        private Label m_oLblLastDevice;
        private CheckBox m_oChkLastDevice;
        /// <summary>
        /// Backing flag for ChkLastDeviceVisible; ResizeMe reads it through the property to decide
        /// whether to place the check box.
        /// </summary>
        private bool m_bChkLastDeviceVisible;
        private Form _oParentForm = null;
        private IContainer components;

        /// <summary>
        /// The setter stores the form and attaches the current ownerMoveEventHandler to its Move
        /// event.
        /// </summary>
        public Form CompatipilityForm
        {
            set
            {
                _oParentForm = value;
                _oParentForm.Move += this.ownerMoveEventHandler;
            }
            get
            {
                return _oParentForm;
            }
        }

        public int WizardPosLeft
        {
            get
            {
                return this.m_nThisWizardPosLeft;
            }
            set
            {
                this.m_nThisWizardPosLeft = value;
            }
        }

        public int WizardPosTop
        {
            get
            {
                return this.m_nThisWizardPosTop;
            }
            set
            {
                this.m_nThisWizardPosTop = value;
            }
        }

        /// <summary>
        /// Switching on hides the title, bottom label, progress bar, cancel button and arrow
        /// buttons and centres the body text. Switching off shows them all again and enables the
        /// progress bar whatever ProgressBarEnabled was before. Only a real change acts, and it
        /// repaints without calling ResizeMe, so control positions update at the next layout.
        /// </summary>
        public bool AttentionDlgMode
        {
            get
            {
                return this.m_bAttentionDlgMode;
            }
            set
            {
                if (this.m_bAttentionDlgMode != value)
                {
                    this.m_bAttentionDlgMode = value;
                    if (value)
                    {
                        if (this.m_oLblTitle != null)
                        {
                            this.m_oLblTitle.Visible = false;
                        }
                        if (this.m_oLblBottom != null)
                        {
                            this.m_oLblBottom.Visible = false;
                        }
                        if (this.m_oProgressbar != null)
                        {
                            this.m_oProgressbar.Enabled = false;
                            this.m_oProgressbar.Visible = false;
                        }
                        if (this.m_oCancelBtn != null)
                        {
                            this.m_oCancelBtn.Visible = false;
                        }
                        if (this.m_oArrBtnLeft != null)
                        {
                            this.m_oArrBtnLeft.Visible = false;
                        }
                        if (this.m_oArrBtnRight != null)
                        {
                            this.m_oArrBtnRight.Visible = false;
                        }
                        this.m_oLblBody.TextAlign = ContentAlignment.MiddleCenter;
                    }
                    else
                    {
                        if (this.m_oLblTitle != null)
                        {
                            this.m_oLblTitle.Visible = true;
                        }
                        if (this.m_oLblBottom != null)
                        {
                            this.m_oLblBottom.Visible = true;
                        }
                        if (this.m_oProgressbar != null)
                        {
                            this.m_oProgressbar.Enabled = true;
                            this.m_oProgressbar.Visible = true;
                        }
                        if (this.m_oCancelBtn != null)
                        {
                            this.m_oCancelBtn.Visible = true;
                        }
                        if (this.m_oArrBtnLeft != null)
                        {
                            this.m_oArrBtnLeft.Visible = true;
                        }
                        if (this.m_oArrBtnRight != null)
                        {
                            this.m_oArrBtnRight.Visible = true;
                        }
                        this.m_oLblBody.TextAlign = ContentAlignment.TopLeft;
                    }
                    this.Invalidate(null);
                }
            }
        }

        /// <summary>
        /// When set and not disposed, this control's screen position anchors the dialog in
        /// Owner_Move.
        /// </summary>
        public Control ControlToLockTo
        {
            get
            {
                return this.controlToLockTo;
            }
            set
            {
                this.controlToLockTo = value;
            }
        }

        /// <summary>
        /// Hooks the parent form's Move event so the dialog follows it, then calls Owner_Move once
        /// to place the dialog before it is first shown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_oParentForm != null)
            {
                this.ownerMoveEventHandler = new EventHandler(this.Owner_Move);
                _oParentForm.Move += this.ownerMoveEventHandler;
            }
            this.Owner_Move(null, null);
        }

        /// <summary>
        /// Detaches the move handler so a closed dialog no longer repositions with its parent.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (_oParentForm != null)
            {
                _oParentForm.Move -= this.ownerMoveEventHandler;
            }
        }

        /// <summary>
        /// Places the dialog by one of three rules. With a usable ControlToLockTo and an _IParent,
        /// the dialog is top-aligned with the control and placed _IParent's width plus 16 pixels
        /// right of its origin. With the control but no _IParent, it goes to the control's origin
        /// plus WizardPosLeft and WizardPosTop, so a control at (200, 100) with offsets 30 and 40
        /// puts it at (230, 140). Otherwise it goes 50 pixels right and down from Owner. Sender and
        /// args are ignored.
        /// </summary>
        public void Owner_Move(object sender, EventArgs e)
        {
            if (this.controlToLockTo != null && !this.controlToLockTo.IsDisposed)
            {
                Point g = controlToLockTo.PointToScreen(new Point(0, 0));
                if (_IParent != null)
                {
                    this.Top = g.Y;
                    this.Left = g.X + _IParent.Width + 16;
                }
                else
                {
                    this.Top = g.Y + this.m_nThisWizardPosTop;
                    this.Left = g.X + this.m_nThisWizardPosLeft;                    
                }
            }
            else if (this.Owner != null)
            {
                this.Top = this.Owner.Top + 50;
                this.Left = this.Owner.Left + 50;
            }
            this.Invalidate();
        }

        /// <summary>
        /// Left empty so the default background erase is skipped; the Paint handler fills the whole
        /// clip area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Each raiser does nothing when no handler is attached.
        /// </summary>
        public void OnBottomBtnClicked(EventArgs e)
        {
            if (this.BottomBtnClicked != null)
            {
                this.BottomBtnClicked(this, e);
            }
        }

        public void OnLeftBtnClicked(EventArgs e)
        {
            if (this.LeftBtnClicked != null)
            {
                this.LeftBtnClicked(this, e);
            }
        }

        public void OnRightBtnClicked(EventArgs e)
        {
            if (this.RightBtnClicked != null)
            {
                this.RightBtnClicked(this, e);
            }
        }

        public void OnCancelBtnClicked(EventArgs e)
        {
            if (this.CancelBtnClicked != null)
            {
                this.CancelBtnClicked(this, e);
            }
        }

        /// <summary>
        /// Passes only the new checked state, without a sender.
        /// </summary>
        public void OnLastDeviceStateChanged(bool bNewLastDeviceState)
        {
            if (this.LastDeviceStateChanged != null)
            {
                this.LastDeviceStateChanged(bNewLastDeviceState);
            }
        }
    }
}
