/*
 * A borderless, partly see-through wizard form floats over an owner window and shows one step at a
 * time of a three-chapter guide, raising events for its arrow, cancel, bottom-button and checkbox
 * controls. Each step's content and control switches come from the WizardTexts table. Setting
 * currentSection reads the current chapter's row, decodes that step's flag string and pushes the
 * texts through property setters, each of which re-runs the manual layout in ResizeMe. The arrow
 * handlers move through sections and chapters via those same setters and close the form after the
 * last step. The form follows its owner or a locked control through the owner's Move event, and
 * OnPaint draws the navigation bars, the border and rounded corners that the TransparencyKey makes
 * see-through.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using MELTAZA.Galmevia.OBUICustBtns;
using MELTAZA.Galmevia.RalleRex;
using WheelCtrl;

namespace MELTAZA.Galmevia.OBUIWizard
{
    /// <summary>
    /// Signature shared by the four click events; the sender passed is the dialog itself, not the
    /// clicked control.
    /// </summary>
    public delegate void ButtonClicked(object o, EventArgs e);
    /// <summary>
    /// Carries the checkbox's Checked value as read right after the user clicked it.
    /// </summary>
    public delegate void StateChanged(bool bNewLastDeviceState);

    public class TelroDexDlg : System.Windows.Forms.Form
    {
        public event ButtonClicked BottomBtnClicked;
        public event ButtonClicked LeftBtnClicked;
        public event ButtonClicked RightBtnClicked;
        public event ButtonClicked CancelBtnClicked;
        public event StateChanged LastDeviceStateChanged;

        /// <summary>
        /// Height in pixels of the top and bottom navigation bars painted in OnPaint; ResizeMe also
        /// keeps the bottom button, progress bar and checkbox clear of the bottom bar by this
        /// amount.
        /// </summary>
        public const int DRHTABH = 31;

        /// <summary>
        /// Number of rows in WizardTexts; the right-arrow handler closes the form when it would
        /// step past the last of them.
        /// </summary>
        private const int m_nChapters = 3;
        private const int m_nSections = 3;
        /// <summary>
        /// The first five columns of each row are shared by the whole chapter (step count, button
        /// text, button tooltip, left and right arrow tooltips); after them come three columns per
        /// section, so a row is 3*3+5 = 14 columns wide.
        /// </summary>
        private const int m_nOffsetSections = 5;

        /// <summary>
        /// Size applied to both arrow buttons on every ResizeMe pass.
        /// </summary>
        int             m_nBtnWidth                 = 17;
        int             m_nBtnHeigth                = 19;

        WizardNavBtn    m_oArrBtnLeft               = null;
        WizardNavBtn    m_oArrBtnRight              = null;
        Button          m_oBottomBtn                = null;
        WizardCancelBtn m_oCancelBtn                = null;
        ProgressBar     m_oProgressbar              = null;
        ToolTip         m_oTT                       = null;
        Label           m_oLblTitle                 = null;
        Label           m_oLblBody                  = null;
        Label           m_oLblLastDevice            = null;
        Label           m_oLblDummy                 = null;
        Label           m_oLblBottom                = null;

        Font            m_oDrawFont                 = null;
        Font            m_oStdFont                  = null;

        CheckBox        m_oChkLastDevice            = null;
        /// <summary>
        /// Backing flag for ChkLastDeviceVisible; ResizeMe positions the checkbox and its label
        /// only while it is true.
        /// </summary>
        bool            m_bChkLastDeviceVisible     = false;

        private System.ComponentModel.IContainer components = null;

        public static TelroDexDlg m_oWizardDlg = null;

        public int m_nCurrentState;
        /// <summary>
        /// When true, ResizeMe skips the title, bottom label, cancel button, progress bar and
        /// arrows, and OnPaint leaves out both navigation bars.
        /// </summary>
        bool m_bAttentionDlgMode = false;

        /// <summary>
        /// The numeric value picks the column group within a chapter row: group n starts at column
        /// 5 + 3*n.
        /// </summary>
        public enum WizzardSection
        {
            Schritt1,
            Schritt2,
            Schritt3
        }
        /// <summary>
        /// The numeric value is the row index into WizardTexts, so the order here must match the
        /// row order there.
        /// </summary>
        public enum WizzardState
        {
            MyoTest,
            Auswahl,
            Setup
        }
        /// <summary>
        /// Character position inside a step's flag string; '1' at that position switches the option
        /// on. For "01011010": dimWizard off, cancel on, progress bar off, right and left arrows
        /// on, bottom button off, title-width adaptation on, attention mode off.
        /// </summary>
        enum flag
        {
            dimWizard,
            cancelbtn,
            progressbar,
            RightArrbtn,
            LeftArrbtn,
            bottombutton,
            adapttotitlewidth,
            attentionmode,
        }
        /// <summary>
        /// Column indices into a WizardTexts row; title, text and flags are shifted by
        /// section*nSections, so for the third step (index 2) flags is column 11, title 12 and text
        /// 13.
        /// </summary>
        enum section
        {
            schritte,
            button,
            buttontooltip,
            tooltipLeftArrBrtn,
            tooltipRigntArrBrtn,
            flags,
            title,
            text
        }

        public int nChapters { get { return m_nChapters; } }

        public int nSections { get { return m_nSections; } }

        public int nOffsetSections { get { return m_nOffsetSections; } }

        int m_nThisWizardPosLeft;
        int m_nThisWizardPosTop;

        /// <summary>
        /// When set and not disposed, Owner_Move places the dialog relative to this control's
        /// screen position instead of the owner form.
        /// </summary>
        Control controlToLockTo = null;
        /// <summary>
        /// Kept so OnClosed can detach the same delegate instance from the owner's Move event.
        /// </summary>
        EventHandler ownerMoveEventHandler = null;
        EventHandler ownerActivated;
        EventHandler ownerDeactivated;

        public WheelCtrl.ThumbWheelCtrl wheelCtrl;

        //diese Form wird für Eigenschaften verwendet,die früschr im OTD geholt worden sind
        public Form m_FrmCompatibility = null;

        /// <summary>
        /// Fallback owner: OnLoad and Owner_Move assign it to Owner when no owner was set.
        /// </summary>
        public Form oFrmCompatibility { get { return m_FrmCompatibility; } set { m_FrmCompatibility = value; } }

        WizzardState m_currentChapter = WizzardState.MyoTest;
        WizzardSection m_currentSection = WizzardSection.Schritt1;

        /// <summary>
        /// One row per chapter, laid out as described by the section enum: step count as text,
        /// bottom button text and tooltip, arrow tooltips, then a flags/title/text triple for each
        /// of the three sections. Chapters with fewer steps still fill all 14 columns.
        /// </summary>
        public string[,] WizardTexts = new string[m_nChapters, 3*m_nSections+m_nOffsetSections]
            {{"1","","TooltipButton","Zum vorherigen Schritt","Zum nächsten Schritt","01010010","Signalanalyse","Testen Sie die Stärke der Myosignale, indem Sie den Elektromyographen (EMG) starten. Um das EMG-Signal zu starten, drücken Sie bitte die Schaltfläche 'Signale starten'","01001010", "Header sec 1", "Chapter 0 section 1 text","01001010", "Header sec 2", "Chapter 0 section 2 text"},
             {"3","","TooltipButton","Zum vorherigen Schritt","Zum nächsten Schritt","01011010","Signalqualität","Wählen Sie bitte die Signalstärke für Signaleingang 1 und Signaleingang 2 in den entsprechenden Kombinationslistenfeldern. Bestimmen Sie die Kokontraktionsfähigkeit des Patienten und wählen Sie diese aus.","01011010","Steuerungsmethode","Unter 'Steuerungsmethode' werden jene Steuerungsmethoden angezeigt, welche zu den ausgewählten Signaleigenschaften des Patienten kompatibel sind. Die Priorisierung der Steuerungsmethoden gestaltet sich entsprechend den Medivo Empfehlungen von links nach rechts. Wenn Sie mit dem Mauszeiger über einer Grafik verweilen, wird eine ToolTip-Text Information zu dieser Steuerungsmethode angezeigt. Wählen Sie eine der zur Verfügung stehenden Steuerungsmethoden aus. Wenn Sie das Auswahlfeld „Alle anzeigen“ markieren, werden alle Programme ungeachtet der ausgewählten Signaleigenschaften angezeigt.","01011010","Umschaltmethode","Unter 'Umschaltmethode' werden jene Umschaltmethoden angezeigt, welche zu den ausgewählten Signaleigenschaften des Patienten kompatibel sind.  Die Priorisierung der Umschaltmethoden gestaltet sich entsprechend den Medivo Empfehlungen von links nach rechts. Wenn Sie mit dem Mauszeiger über einer Grafik verweilen, wird eine ToolTip-Text Information zu dieser Umschaltmethode angezeigt. Wählen Sie eine der zur Verfügung stehenden Umschaltmethoden aus. Wenn Sie das Auswahlfeld „Alle anzeigen“ markieren, werden alle Umschaltvarianten ungeachtet der ausgewählten Signaleigenschaften angezeigt."},
           {"3","","TooltipButton","Zum vorherigen Schritt","Zum nächsten Schritt","01011010","Elektroden-Optionen","Legen Sie bitte in dem farblich gekennzeichneten Bereich fest, welche Bewegungsrichtung der Signaleingang 1 (blau) auslösen soll. Im selben Bereich finden Sie die Information über die Prothesenseite (rechts oder links).","01011010", "Rückmeldung", "Wählen Sie eine akustische Rückmeldung für die Umschaltung in Lateralgriff und Spitzgriff aus. Mit der linken Maustaste schalten Sie durch die verfügbaren Optionen, mit der rechten Maustaste können Sie das akustische Signal direkt auswählen.", "01001010", "Geschwindigkeitsbegrenzung", "Sie können die Geschwindigkeit der Prothese begrenzen. Dies ist insbesondere bei Erstversorgungen nützlich, um den Patienten langsam an die Maximal-Geschwindigkeit der Prothese zu gewöhnen."}
            };
        bool Adapt2titlewidth = false;

        bool DimWizard = false;

        /// <summary>
        /// Static, so the opacity chosen by dragging the wheel is shared by every instance of the
        /// dialog.
        /// </summary>
        private static double CurrentDimmedOpacity = .4;

        public WizzardState currentChapter 
        {
            get { return m_currentChapter; } 
            set { m_currentChapter = value; } 
        }
        public WizzardSection currentSection
        {
            get { return m_currentSection; } 
            // Every assignment runs the full refresh below, even when the value is unchanged; the
            // arrow handlers rely on this to redraw after changing only the chapter.
            set 
            {
                // SuspendLayout defers the form's own layout logic; the explicit ResizeMe calls
                // made by the text and flag setters below still run each time.
                this.SuspendLayout();
                
                m_currentSection = value;
                // Raised before any text or flag is applied, so subscribers get the new chapter
                // and section indices while the controls still show the previous step.
                SelectionWizardEventArgs e = new SelectionWizardEventArgs((int)m_currentChapter, (int)m_currentSection, false, false);
                // OnNewSelectionWizardState is only raised when a subscriber is attached.
                if (OnNewSelectionWizardState != null)
                    OnNewSelectionWizardState(this, e);
                
                // Example: chapter Auswahl, section Schritt2 gives column 6 + 1*3 = 9 of row 1.
                TextTitle = WizardTexts[(int)m_currentChapter, (int)section.title + ((int)m_currentSection) * nSections];
                
                TopArrBtnLeftToolTipText = WizardTexts[(int)m_currentChapter, (int)section.tooltipLeftArrBrtn];
                TopArrBtnRightToolTipText = WizardTexts[(int)m_currentChapter, (int)section.tooltipRigntArrBrtn];
                // The arrow, cancel, progress, bottom-button and attention settings each read one
                // character of the same flag string at the position given by the flag enum.
                TopArrBtnLeftEnabled = WizardTexts[(int)m_currentChapter, (int)section.flags + ((int)m_currentSection) * nSections][(int)flag.LeftArrbtn] == '1';
                TopArrBtnRightEnabled = WizardTexts[(int)m_currentChapter, (int)section.flags + ((int)m_currentSection) * nSections][(int)flag.RightArrbtn] == '1';
                
                CancelBtnEnabled = WizardTexts[(int)m_currentChapter, (int)section.flags + ((int)m_currentSection) * nSections][(int)flag.cancelbtn] == '1';
                
                ProgressBarEnabled = WizardTexts[(int)m_currentChapter, (int)section.flags + ((int)m_currentSection) * nSections][(int)flag.progressbar] == '1';
                BottomBtnEnabled = WizardTexts[(int)m_currentChapter, (int)section.flags + ((int)m_currentSection) * nSections][(int)flag.bottombutton] == '1';
                // Attention mode is switched before the layout-triggering setters further down, so
                // their ResizeMe calls already skip the hidden controls.
                AttentionDlgMode = WizardTexts[(int)m_currentChapter, (int)section.flags + ((int)m_currentSection) * nSections][(int)flag.attentionmode] == '1';
                
                // The title was laid out at TextTitle above with the previous step's width rule;
                // this new value takes effect at the next ResizeMe, which the TextBody setter
                // below triggers.
                adapt2titlewidth = WizardTexts[(int)m_currentChapter, (int)section.flags + ((int)m_currentSection) * nSections][(int)flag.adapttotitlewidth] == '1';
                dimWizard = WizardTexts[(int)m_currentChapter, (int)section.flags + ((int)m_currentSection) * nSections][(int)flag.dimWizard] == '1';
                // Keeps the hidden wheel in step with the current opacity, e.g. an opacity of 0.6
                // sets the wheel to 60.
                wheelCtrl.Value = this.Opacity * 100;

                // BottomBtnEnabled is read back after being set from the flag string; an empty
                // text makes ResizeMe collapse and hide the button.
                if (BottomBtnEnabled) 
                    BottomBtn = WizardTexts[(int)currentChapter, (int)section.button];
                else 
                    BottomBtn = "";
                BottomBtnToolTipText = WizardTexts[(int)currentChapter, (int)section.buttontooltip];
                TextBody = WizardTexts[(int)m_currentChapter, (int)section.text + ((int)m_currentSection) * nSections];
                // Step counter from the 1-based section and the chapter's step count, e.g. section
                // Schritt2 in a chapter with count "3" shows "2 / 3".
                TextBottom = ((int)m_currentSection + 1).ToString() + " / " + WizardTexts[(int)m_currentChapter, (int)section.schritte];
                this.ResumeLayout();
            } 
        }

        /// <summary>
        /// The wheel's range is 20 to 100, so dragging sets opacity between 0.2 and 1.0 and stores
        /// it in the shared static value.
        /// </summary>
        private void wheelCtrl_WheelDrag(object sender, WheelEventHandlerArgs e)
        {
            this.Opacity = (wheelCtrl.Value / 100);
            currentDimmedOpacity = this.Opacity;
        }

        public int WizardPosLeft
        {
            get { return m_nThisWizardPosLeft; }
            set { m_nThisWizardPosLeft = value; }
        }

        public int WizardPosTop
        {
            get { return m_nThisWizardPosTop; }
            set { m_nThisWizardPosTop = value; }
        }

        public string[,] GetWizardTexts
        {
            get { return WizardTexts; }
            set { WizardTexts = value; }
        }

        /// <summary>
        /// Only a real change toggles the controls, so assigning the same value repeatedly does
        /// nothing.
        /// </summary>
        public bool AttentionDlgMode
        {
            get { return m_bAttentionDlgMode; }
            set
            {
                if (m_bAttentionDlgMode != value)
                {
                    m_bAttentionDlgMode = value;
                    // In attention mode only the body text and the buttons stay visible; the body
                    // text is centred instead of top-left.
                    if(value)
                    {
                        //nur Warn-Text und Buttons
                        if (m_oLblTitle != null) m_oLblTitle.Visible = false;
                        if (m_oLblBottom != null) m_oLblBottom.Visible = false;
                        if (m_oProgressbar != null) { m_oProgressbar.Enabled = false; m_oProgressbar.Visible = false; }
                        if (m_oCancelBtn != null) m_oCancelBtn.Visible = false;
                        if (m_oArrBtnLeft != null) m_oArrBtnLeft.Visible = false;
                        if (m_oArrBtnRight != null) m_oArrBtnRight.Visible = false;
                        //Text zentrieren
                        m_oLblBody.TextAlign=ContentAlignment.MiddleCenter;

                    }
                    else
                    {
                        //alles anzeigen, was nötig ist
                        if (m_oLblTitle != null) m_oLblTitle.Visible = true;
                        if (m_oLblBottom != null) m_oLblBottom.Visible = true;
                        if (m_oProgressbar != null) { m_oProgressbar.Enabled = true; m_oProgressbar.Visible = true; }
                        if (m_oCancelBtn != null) m_oCancelBtn.Visible = true;
                        if (m_oArrBtnLeft != null) m_oArrBtnLeft.Visible = true;
                        if (m_oArrBtnRight != null) m_oArrBtnRight.Visible = true;
                        //Text Top-Left
                        m_oLblBody.TextAlign=ContentAlignment.TopLeft;
                    }
                    // Repaint so OnPaint adds or drops the navigation bars to match the new mode.
                    this.Invalidate();
                }
            }
        }

        #region Window State Events
        public Control ControlToLockTo
        {
            get { return controlToLockTo; }
            set { controlToLockTo = value; }
        }


        /// <summary>
        /// Owner or the compatibility form has to be set before the form loads, because the owner's
        /// Move event is subscribed here and the dialog follows it from then on.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var ownerTmp = Owner;
            //if a Wizard owner is used (as weel as a controlToLockTo), we only consider the logical owner instead of the underlying console with other widgets (this allows the wizard to move across different widgets:
            if (Owner == null)
                Owner = m_FrmCompatibility;

            ownerMoveEventHandler = new EventHandler(Owner_Move);
            Owner.Move += ownerMoveEventHandler;
            // Calling the handler directly gives the dialog its starting position before the owner
            // ever moves.
            Owner_Move(null, null);
        }
        /// <summary>
        /// Detaching stops a closed dialog from still being repositioned by its owner's moves.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (Owner != null && ownerMoveEventHandler != null)
            {
                Owner.Move -= ownerMoveEventHandler;
            }
        }
        /// <summary>
        /// Places the dialog whenever the owner moves; the locked control takes precedence over the
        /// owner form.
        /// </summary>
        public void Owner_Move(object sender, EventArgs e)
        {
            if (Owner == null)
                Owner = m_FrmCompatibility;

            if (controlToLockTo != null && !controlToLockTo.IsDisposed)
            {
                // The control's client origin in screen coordinates plus the stored offsets; e.g.
                // origin (200,300) with WizardPosLeft 10 and WizardPosTop 20 puts the dialog at
                // Left 210, Top 320.
                var loc = controlToLockTo.PointToScreen(new Point(0,0));

                this.Top = loc.Y + m_nThisWizardPosTop;
                this.Left = loc.X + m_nThisWizardPosLeft;
            }
            else
            {
                // Without a usable locked control the dialog sits at a fixed offset from the
                // owner's top-left corner.
                this.Top = Owner.Top + 116;
                this.Left = Owner.Left + 5;
            }
        }
        #endregion



        /// <summary>
        /// Each raiser invokes its event only when at least one handler is attached.
        /// </summary>
        public void OnBottomBtnClicked(EventArgs e)
        {
            if (BottomBtnClicked != null)
                BottomBtnClicked(this, e);
        }
        public void OnLeftBtnClicked(EventArgs e)
        {
            if (LeftBtnClicked != null)
                LeftBtnClicked(this, e);
        }
        public void OnRightBtnClicked(EventArgs e)
        {
            if (RightBtnClicked != null)
                RightBtnClicked(this, e);
        }
        public void OnCancelBtnClicked(EventArgs e)
        {
            if (CancelBtnClicked != null)
                CancelBtnClicked(this, e);
        }
        public void OnLastDeviceStateChanged(bool bNewLastDeviceState)
        {
            if (LastDeviceStateChanged != null)
                LastDeviceStateChanged(bNewLastDeviceState);
        }
        /// <summary>
        /// Raised at the start of every currentSection assignment with the chapter and section as
        /// integers.
        /// </summary>
        public event SelectionWizardEventHandler OnNewSelectionWizardState;

        /// <summary>
        /// A wizard that falls back to the given form as its owner (the host's compatibility form).
        /// </summary>
        public TelroDexDlg(Form oFrmCompatibility)
            : this()
        {
            m_FrmCompatibility = oFrmCompatibility;
        }

        /// <summary>
        /// Builds every child control in code; the designer method only creates the hidden opacity
        /// wheel and the form's base properties.
        /// </summary>
        public TelroDexDlg()
        {
            this.AutoScaleMode = AutoScaleMode.None;
            // Must run before the last two lines, which use the wheel it creates.
            InitializeComponent();

            //Na sowas: Die neue P2013 bringt für jede Form, d.h. auch für den Wizard, 2 GroupBoxen eines viel schöneren,
            //als wir es je selber hingekriegt haben - dafür kann der Wizard sich nicht aus dem aktuellen Fenster heraus 
            //bewegen. Um diese Einschränkung aufzuheben musste ich im Konstruktor für den Wizard die Option setzen, dass 
            //er nicht TaskbarFenster ist.
            this.ShowInTaskbar = false;

            m_oTT = new ToolTip();
            // Delays are in milliseconds; ShowAlways lets tooltips appear even when the dialog is
            // not the active window.
            m_oTT.AutoPopDelay = 32766;
            m_oTT.InitialDelay = 800;
            m_oTT.ReshowDelay = 500;
            m_oTT.ShowAlways = true;
            
            // Used only by ResizeMe to measure text when sizing the body label and the bottom
            // button.
            m_oDrawFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular, GraphicsUnit.Pixel);
            
            // Click handlers for all controls funnel into the public On...Clicked raisers further
            // down.
            m_oCancelBtn = new WizardCancelBtn();
            m_oCancelBtn.m_nBtnWidth = 16;
            m_oCancelBtn.m_nBtnHeigth = 16;
            m_oCancelBtn.TabIndex = 1;
            m_oCancelBtn.Text = "";

            this.Controls.Add(m_oCancelBtn);
            m_oCancelBtn.Click += new System.EventHandler(m_oCancelBtn_Click);

            m_oArrBtnLeft = new WizardNavBtn(eWzrdNavBtnStyle.Left);
            m_oArrBtnLeft.m_nBtnWidth = 17;
            m_oArrBtnLeft.m_nBtnHeigth = 19;
            m_oArrBtnLeft.BtnStlye = eWzrdNavBtnStyle.Left;
            m_oArrBtnLeft.TabIndex = 3;
            m_oArrBtnLeft.Text = "";

            this.Controls.Add(m_oArrBtnLeft);
            m_oArrBtnLeft.Click += new System.EventHandler(m_oArrBtnLeft_Click);

            m_oArrBtnRight = new WizardNavBtn(eWzrdNavBtnStyle.Right);
            m_oArrBtnRight.m_nBtnWidth = 17;
            m_oArrBtnRight.m_nBtnHeigth = 19;
            m_oArrBtnRight.BtnStlye = eWzrdNavBtnStyle.Right;
            m_oArrBtnRight.TabIndex = 2;
            m_oArrBtnRight.Text = "";

            this.Controls.Add(m_oArrBtnRight);
            m_oArrBtnRight.Click += new System.EventHandler(m_oArrBtnRight_Click);

            // Hidden until ChkLastDeviceVisible is set, since m_bChkLastDeviceVisible starts
            // false.
            m_oChkLastDevice = new CheckBox();
            m_oChkLastDevice.TabIndex = 3;
            m_oChkLastDevice.Enabled = true;
            m_oChkLastDevice.CheckAlign = ContentAlignment.BottomRight;
            m_oChkLastDevice.BackColor = Color.FromArgb(255, 250, 110, 80);
            m_oChkLastDevice.Visible = this.m_bChkLastDeviceVisible;

            this.Controls.Add(m_oChkLastDevice);
            m_oChkLastDevice.Click += new System.EventHandler(m_oChkLastDevice_Click);

            m_oBottomBtn = new Button();
            m_oBottomBtn.AutoSize = true;
            m_oBottomBtn.Font = DRARIVEL.OBStdFont;
            m_oBottomBtn.TabIndex = 4;
            m_oBottomBtn.BackColor = SystemColors.Control;
            m_oBottomBtn.Text = "";

            this.Controls.Add(m_oBottomBtn);
            m_oBottomBtn.Click += new System.EventHandler(m_oBottomBtn_Click);

            m_oProgressbar = new ProgressBar();
            m_oProgressbar.Minimum = 0;
            m_oProgressbar.Maximum = 100;
            m_oProgressbar.Text = "WizardDlgProgressbar";

            this.Controls.Add(m_oProgressbar);

            // Kept disabled and hidden until a step's flag string turns it on via
            // ProgressBarEnabled.
            m_oProgressbar.Enabled = false;
            m_oProgressbar.Visible = false;

            m_oLblTitle = new Label();
            this.Controls.Add(m_oLblTitle);
            m_oLblTitle.Font = DRARIVEL.OBStdFont16b;
            m_oLblTitle.Text = "";
            m_oLblTitle.AutoSize = true;

            m_oLblBottom = new Label();
            this.Controls.Add(m_oLblBottom);
            m_oLblBottom.Font = DRARIVEL.OBStdFont14;
            m_oLblBottom.Text = "";
            m_oLblBottom.AutoSize = true;
            // Title and bottom labels share the navigation bar colour so they blend into the bars
            // OnPaint draws.
            m_oLblTitle.BackColor = Color.FromArgb(255, 255, 74, 35);
            m_oLblTitle.ForeColor = Color.White;
            m_oLblBottom.BackColor = Color.FromArgb(255, 255, 74, 35);
            m_oLblBottom.ForeColor = Color.White;

            m_oLblBody = new Label();
            this.Controls.Add(m_oLblBody);
            m_oLblBody.Font = DRARIVEL.OBStdFont12;
            m_oLblBody.Text = "";
            m_oLblBody.AutoSize = true;
            m_oLblBody.BackColor = Color.FromArgb(255, 250, 110, 80);
            m_oLblBody.ForeColor = Color.White;

            m_oLblLastDevice = new Label();
            this.Controls.Add(m_oLblLastDevice);
            m_oLblLastDevice.TabIndex = 0;
            m_oLblLastDevice.Font = DRARIVEL.OBStdFont12;
            m_oLblLastDevice.Text = "";
            m_oLblLastDevice.AutoSize = true;
            m_oLblLastDevice.BackColor = Color.FromArgb(255, 250, 110, 80);
            m_oLblLastDevice.ForeColor = Color.White;
            m_oLblLastDevice.Visible = false;

            // Never shown; it only supplies the default control font, stored in m_oStdFont.
            m_oLblDummy = new Label();
            this.Controls.Add(m_oLblDummy);
            m_oStdFont = m_oLblDummy.Font;
            m_oLblDummy.Visible = false;

            // Starts fully opaque: a wheel value of 100 gives Opacity 1.0.
            wheelCtrl.Value = 100;
            this.Opacity = wheelCtrl.Value / 100;
        }
        private void m_oChkLastDevice_Click(object sender, EventArgs e)
        {
            // Passes the state after the click, so a click on an unchecked box reports true.
            OnLastDeviceStateChanged(m_oChkLastDevice.Checked);
        }
        private void m_oCancelBtn_Click(object sender, EventArgs e)
        {
            OnCancelBtnClicked(new EventArgs());
        }
        private void m_oBottomBtn_Click(object sender, EventArgs e)
        {
            OnBottomBtnClicked(new EventArgs());
        }
        /// <summary>
        /// Advances one section, rolls over to the first section of the next chapter, or closes the
        /// form after the last step of the last chapter.
        /// </summary>
        private void m_oArrBtnRight_Click(object sender, EventArgs e)
        {
            try
            {
                int nSectsum;
                // If the step count does not parse, nSectsum stays 0 and the test below always
                // takes the chapter transition.
                Int32.TryParse(WizardTexts[(int)currentChapter, (int)section.schritte], out nSectsum);
                // Example: chapter with count "3" at section index 2 gives 3 > 2, so the chapter
                // changes; at index 1 it gives 2 > 2 false and the section advances.
                if ((int)currentSection + 1 > nSectsum - 1)  //transition from last step to next chapter
                {
                   if ((int)currentChapter + 1 > nChapters - 1)
                   {
                      // transition from last step of last chapter to programm initialization, and close Dialog
                      this.Close();
                   }
                   else
                   {
                      // Chapter is set first because only the section setter refreshes the
                      // display, and it must read the new chapter's row.
                      currentChapter = currentChapter + 1;
                      currentSection = WizzardSection.Schritt1;
                   }
                }
                else
                {
                   currentSection = currentSection + 1;
                }
                OnRightBtnClicked(new EventArgs());
            }
            catch { }
        }
        private void m_oArrBtnLeft_Click(object sender, EventArgs e)
        {
            try
            {
                int nSectsum;
                Int32.TryParse(WizardTexts[(int)currentChapter, (int)section.schritte], out nSectsum);
                // Steps back one section; from the first section it moves to the previous chapter
                // if there is one.
                if ((int)currentSection - 1 < 0) //transition from first step back to vorheriges chapter
                {
                   // At the first step of the first chapter nothing changes, but LeftBtnClicked is
                   // still raised below.
                   if((int)currentChapter - 1 >= 0)
                      {
                       currentChapter = currentChapter - 1;
                       // Going back to an earlier chapter lands on its first section.
                       currentSection = WizzardSection.Schritt1;
                      }
                }
                else
                {
                   currentSection = currentSection - 1;
                }
                OnLeftBtnClicked(new EventArgs());
            }
            catch { }
        }
        /// <summary>
        /// Every size change re-runs the manual layout; errors during layout are dropped so the
        /// base handler still runs.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            Graphics g = CreateGraphics();
            try
            {
                ResizeMe(g, ClientRectangle.Width, ClientRectangle.Height);
            }
            catch (Exception) { }
            g.Dispose();
            base.OnSizeChanged(e);
        }
        // In this function position and size calculations for the items are done.
        private void ResizeMe(Graphics g, int cx, int cy)
        {
            // The cancel button sits 10 px from the top and right edges; in attention mode it is
            // hidden and left unpositioned.
            if (m_oCancelBtn != null && !m_bAttentionDlgMode)
            {
                m_oCancelBtn.Top = 10;
                m_oCancelBtn.Width = 16;
                m_oCancelBtn.Left = cx - m_oCancelBtn.Width - 10;
                m_oCancelBtn.Height = 16;
            }

            if (m_oBottomBtn != null)
            {
                // The button keeps its AutoSize width; only height and position are set here.
                if (m_oBottomBtn.Text.Length > 0)
                {
                    SizeF size = g.MeasureString(m_oBottomBtn.Text, m_oDrawFont);
                    m_oBottomBtn.Visible = true;
                    m_oBottomBtn.Height = 22;
                    // Without the bottom bar in attention mode the button sits 4 px above the
                    // bottom edge; otherwise it also clears the 31 px bar, e.g. cy 222 gives Top
                    // 222-4-22-31 = 165.
                    if (m_bAttentionDlgMode)
                        m_oBottomBtn.Top = cy - 4 - m_oBottomBtn.Height;
                    else
                        m_oBottomBtn.Top = cy - 4 - m_oBottomBtn.Height - DRHTABH;
                    m_oBottomBtn.Left = cx - m_oBottomBtn.Width - 8;
                }
                else
                {
                    // A bottom button without text is collapsed to zero size and hidden. It is
                    // shown again once it has text.
                    m_oBottomBtn.Top = 0;
                    m_oBottomBtn.Left = 0;
                    m_oBottomBtn.Width = 0;
                    m_oBottomBtn.Height = 0;
                    m_oBottomBtn.Visible = false;
                }
            }

            // Uses the form's outer Height and Width, which equal the client size here because the
            // form has no border.
            if (m_oProgressbar != null && m_oProgressbar.Enabled && m_oProgressbar.Visible && !m_bAttentionDlgMode)
            {
                m_oProgressbar.Height = 22;
                m_oProgressbar.Top = Height - DRHTABH - 4 - m_oProgressbar.Height;
                m_oProgressbar.Left = 8;
                // With a bottom button the bar shrinks to leave room for it plus an 8 px gap.
                if (m_oBottomBtn.Text.Length > 0)
                    m_oProgressbar.Width = Width - 16 - m_oBottomBtn.Width - 8;
                else
                    m_oProgressbar.Width = Width - 16;
            }
            // The right arrow sits 10 px from the right edge and 8 px above the bottom; the left
            // arrow sits 4 px to its left at the same height.
            int nArrBtnSpce = 10;
            if (m_oArrBtnRight != null && !m_bAttentionDlgMode)
            {
                m_oArrBtnRight.Width = m_nBtnWidth;
                m_oArrBtnRight.Height = m_nBtnHeigth;
                m_oArrBtnRight.Left = cx - m_nBtnWidth - nArrBtnSpce;
                m_oArrBtnRight.Top = cy - 8 - m_oArrBtnRight.Height;
                if (m_oArrBtnLeft != null)
                {
                    m_oArrBtnLeft.Top = m_oArrBtnRight.Top;
                    m_oArrBtnLeft.Width = m_nBtnWidth;
                    m_oArrBtnLeft.Height = m_nBtnHeigth;
                    m_oArrBtnLeft.Left = m_oArrBtnRight.Left - 4 - m_nBtnWidth;
                }
            }
            // Sizes the form's height from the body text: the measured width divided by the
            // available width estimates the line count, e.g. text 900 px wide in a 408 px client
            // gives 900/388 = 2.3, truncated to 2, plus 1 is 3 lines.
            if (m_oLblBody != null)
            {
                SizeF size = g.MeasureString(m_oLblBody.Text, m_oDrawFont);
                m_oLblBody.Top = 39;
                m_oLblBody.Left = 18;
                Size newSize = new Size(cx - 20, cy - 62 - 8);
                double fCX = size.Width / newSize.Width;
                double fCY = newSize.Height / size.Height;
                m_oLblBody.MaximumSize = newSize;
                // With a 14 px line height that example gives 3*15+90 = 135. A changed Height
                // raises OnSizeChanged, which re-runs this layout; the formula depends only on
                // width and text, so the second pass yields the same height and stops.
                Height = ((int)fCX + 1) * ((int)size.Height + 1) + 90;
            }
            // The form is 244 px wide unless title adaptation is on and the title is wider than
            // 244-16-20 = 208 px; then the width is the title width plus 80, e.g. 250 px becomes
            // 330.
            if (m_oLblTitle != null && !m_bAttentionDlgMode)
            {
                SizeF size = g.MeasureString(m_oLblTitle.Text, m_oLblTitle.Font);
                if ((adapt2titlewidth == true) && (size.Width > 244 - m_oCancelBtn.Width - 20))//20 extra damit es nicht zu direkt am Schliessen Button anstösst
                    this.Width = (int)size.Width + 80;
                else
                    this.Width = 244;
                m_oLblTitle.Top = 8;
                m_oLblTitle.Left = 10;
            }
            // The step counter sits inside the bottom navigation bar.
            if (m_oLblBottom != null && !m_bAttentionDlgMode)
            {
                m_oLblBottom.Top = cy - 26;
                m_oLblBottom.Left = 10;
            }
            // The checkbox goes above the bottom button when it has text, otherwise above the
            // bottom bar, or above the bottom edge in attention mode.
            if (ChkLastDeviceVisible)
            {
                m_oChkLastDevice.Width = 16;
                m_oChkLastDevice.Left = cx - m_oChkLastDevice.Width - 8;
                int nTop = 0;
                if (m_oBottomBtn.Text.Length > 0)
                    nTop = m_oBottomBtn.Top - 8 - m_oChkLastDevice.Height;
                else if (!m_bAttentionDlgMode)
                    nTop = cy - 8 - DRHTABH - m_oChkLastDevice.Height;
                else
                    nTop = cy - 8 - m_oChkLastDevice.Height;
                m_oChkLastDevice.Top = nTop;
                m_oLblLastDevice.Left = 8;
                m_oLblLastDevice.Width = cy - 16;
                Size newSize = new Size(cx - 24, cy - 62 - 8);
                m_oLblLastDevice.MaximumSize = newSize;
                // Bottom-aligns the label with the checkbox so the text reads beside it.
                m_oLblLastDevice.Top = m_oChkLastDevice.Bottom - m_oLblLastDevice.Height;
            }
            Invalidate();
        }

        public void PaintAll()
        {
        }

        /// <summary>
        /// Paints the whole dialog chrome; the child controls draw themselves on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            //Hintergrund
            SolidBrush brushMyo = new SolidBrush(Color.FromArgb(255, 250, 110, 80));
            e.Graphics.FillRectangle(brushMyo, e.ClipRectangle);
            //Hintergrund der Navigationsleiste
            SolidBrush brushBackNavBar = new SolidBrush(Color.FromArgb(255, 255, 74, 35));
            Rectangle r = ClientRectangle;

            // The top bar starts at row 1, leaving row 0 for the white border drawn below.
            r.Y = 1; r.Height = DRHTABH;
            if(!m_bAttentionDlgMode)
                e.Graphics.FillRectangle(brushBackNavBar, r);
            // These positions are worked out from the client size rather than from the clip
            // rectangle, so a partial repaint draws them in place.
            r.Y = ClientRectangle.Height - 1 - r.Height;
            if (!m_bAttentionDlgMode)
                e.Graphics.FillRectangle(brushBackNavBar, r);

            //Rahmen um Fenster
            SolidBrush brush = new SolidBrush(Color.FromArgb(255, 255, 255, 255));
            r = ClientRectangle;
            r.Height = 1;
            e.Graphics.FillRectangle(brush, r);
            r.Y = ClientRectangle.Height - 1;
            e.Graphics.FillRectangle(brush, r);
            r = ClientRectangle;
            r.Width = 1;
            e.Graphics.FillRectangle(brush, r);
            r.X = ClientRectangle.Width - 1;
            e.Graphics.FillRectangle(brush, r);

            // Ecken
            SolidBrush WzrdDlgBackClrWhite = new SolidBrush(Color.FromArgb(255, 255, 255, 255));
            r = ClientRectangle;
            // White rows of lengths 6, 6, 4, 4, 2, 2 in each corner form the rounded white edge.
            LUERD(e.Graphics, ClientRectangle, WzrdDlgBackClrWhite, 0, 0, 6);
            LUERD(e.Graphics, ClientRectangle, WzrdDlgBackClrWhite, 0, 1, 6);
            LUERD(e.Graphics, ClientRectangle, WzrdDlgBackClrWhite, 0, 2, 4);
            LUERD(e.Graphics, ClientRectangle, WzrdDlgBackClrWhite, 0, 3, 4);
            LUERD(e.Graphics, ClientRectangle, WzrdDlgBackClrWhite, 0, 4, 2);
            LUERD(e.Graphics, ClientRectangle, WzrdDlgBackClrWhite, 0, 5, 2);

            // Ecken transparent
            SolidBrush brushMyo2 = new SolidBrush(Color.FromArgb(255, 0, 255, 0));
            // Pure green matches the form's Lime TransparencyKey, so these shorter rows become
            // see-through, leaving a one-pixel white rim along the rounded corner.
            LUERD(e.Graphics, ClientRectangle, brushMyo2, 0, 0, 5);
            LUERD(e.Graphics, ClientRectangle, brushMyo2, 0, 1, 3);
            LUERD(e.Graphics, ClientRectangle, brushMyo2, 0, 2, 3);
            LUERD(e.Graphics, ClientRectangle, brushMyo2, 0, 3, 1);
            LUERD(e.Graphics, ClientRectangle, brushMyo2, 0, 4, 1);

            base.OnPaint(e);
        }
        /// <summary>
        /// Draws a one-pixel-high strip of length len at offset (x, y) and mirrors it into all four
        /// corners; e.g. y 1, len 6 on a 408x222 client fills row 1 and row 220, from X 0 and from
        /// X 402.
        /// </summary>
        private void LUERD(Graphics g, Rectangle rBase, SolidBrush brush, int x, int y, int len)
        {
            Rectangle r;
            r = new Rectangle();
            r.X = x; r.Y = y; r.Width = len; r.Height = 1;
            g.FillRectangle(brush, r);
            r.Y = rBase.Height - 1 - y;
            g.FillRectangle(brush, r);
            r.Y = y;
            r.X = rBase.Width - len - x;
            g.FillRectangle(brush, r);
            r.Y = rBase.Height - 1 - y;
            g.FillRectangle(brush, r);
        }
        /// <summary>
        /// Re-layout happens only when the text changes and the checkbox is visible, since ResizeMe
        /// ignores the label otherwise.
        /// </summary>
        public string ChkLastDeviceText
        {
            get { return m_oLblLastDevice.Text; }
            set
            {
                if (value != m_oLblLastDevice.Text)
                {
                    m_oLblLastDevice.Text = value;
                    if (m_oChkLastDevice.Visible)
                    {
                        ResizeMe();
                    }
                }
            }
        }
        /// <summary>
        /// Runs the layout with a temporary graphics object for text measuring; any exception is
        /// dropped and the object is still disposed.
        /// </summary>
        void ResizeMe()
        {
            Graphics g = CreateGraphics();
            try
            {
                ResizeMe(g, ClientRectangle.Width, ClientRectangle.Height);
            }
            catch (Exception) { }
            g.Dispose();
        }
        public string ChkLastDeviceToolTip
        {
            set
            {
                if (m_oTT != null && m_oChkLastDevice != null)
                    m_oTT.SetToolTip(m_oChkLastDevice, value);
            }
        }
        public bool ChkLastDeviceChecked
        {
            get { return m_oChkLastDevice.Checked; }
            set { m_oChkLastDevice.Checked = value; }
        }
        /// <summary>
        /// Shows or hides the checkbox and its label together and re-runs the layout only on an
        /// actual change.
        /// </summary>
        public bool ChkLastDeviceVisible
        {
            get { return m_bChkLastDeviceVisible; }
            set
            {
                if (m_bChkLastDeviceVisible != value)
                {
                    m_bChkLastDeviceVisible = value;
                    m_oChkLastDevice.Visible = m_bChkLastDeviceVisible;
                    m_oLblLastDevice.Visible = value;
                    ResizeMe();
                }
            }
        }
        public bool ChkLastDeviceEnabled
        {
            get { return m_oChkLastDevice.Enabled; }
            set
            {
                if (value != m_oChkLastDevice.Enabled)
                {
                    m_oChkLastDevice.Enabled = value;
                }
            }
        }
        /// <summary>
        /// An empty string collapses and hides the button on the following layout pass; non-empty
        /// text shows it again.
        /// </summary>
        public string BottomBtn
        {
            get { return m_oBottomBtn.Text; }
            set
            {
                if (m_oBottomBtn.Text != value)
                {
                    m_oBottomBtn.Text = value;
                    m_oBottomBtn.Invalidate();
                    ResizeMe();
                }
            }
        }
        public string BottomBtnToolTipText
        {
            get { return m_oTT.GetToolTip(m_oBottomBtn); }
            set
            {
                if (m_oTT != null && m_oBottomBtn != null)
                    m_oTT.SetToolTip(m_oBottomBtn, value);
            }
        }

        public bool adapt2titlewidth
        {
            get { return Adapt2titlewidth; }
            set { Adapt2titlewidth = value; }
        }

        public bool dimWizard
        {
            get { return DimWizard; }
            set { DimWizard = value; }
        }

        /// <summary>
        /// Reads and writes the static field, so a value set through any instance applies to all of
        /// them.
        /// </summary>
        public double currentDimmedOpacity
        {
            get { return CurrentDimmedOpacity; }
            set { CurrentDimmedOpacity = value; }
        }

        /// <summary>
        /// Reports false when the button does not exist as well as when it is disabled.
        /// </summary>
        public bool BottomBtnEnabled
        {
            get { return ((m_oBottomBtn != null) && (m_oBottomBtn.Enabled)); }
            set
            {
                if (m_oBottomBtn != null)
                {
                    m_oBottomBtn.Enabled = value;
                    m_oBottomBtn.Invalidate();
                }
            }
        }
        /// <summary>
        /// Each assignment triggers a full layout, which can also change the form's width through
        /// the title rule.
        /// </summary>
        public string TextTitle
        {
            get { return m_oLblTitle.Text; }
            set
            {
                m_oLblTitle.Text = value;
                ResizeMe();
            }
        }
        public string TextBottom
        {
            get { return m_oLblBottom.Text; }
            set
            {
                if (m_oLblBottom != null)
                {
                    m_oLblBottom.Text = value;
                    ResizeMe();
                }
            }
        }
        public string TextBody
        {
            get { return m_oLblBody.Text; }
            set
            {
                m_oLblBody.Text = value;
                ResizeMe();
            }
        }
        public bool TopArrBtnLeftEnabled
        {
            get { return m_oArrBtnLeft.Enabled; }
            set
            {
                m_oArrBtnLeft.Enabled = value;
                m_oArrBtnLeft.Invalidate();
            }
        }
        public string TopArrBtnLeftToolTipText
        {
            get { return m_oTT.GetToolTip(m_oArrBtnLeft); }
            set
            {
                if (m_oTT != null)
                    m_oTT.SetToolTip(m_oArrBtnLeft, value);
            }
        }
        public bool CancelBtnEnabled
        {
            get { return m_oCancelBtn != null && m_oCancelBtn.Enabled; }
            set
            {
                if (m_oCancelBtn != null)
                {
                    m_oCancelBtn.Enabled = value;
                    m_oCancelBtn.Invalidate();
                }
            }
        }
        public string CancelBtnToolTipText
        {
            get { return m_oTT.GetToolTip(m_oCancelBtn); }
            set
            {
                if (m_oTT != null)
                    m_oTT.SetToolTip(m_oCancelBtn, value);
            }
        }
        public virtual void WizardMove(int nX, int nY)
        {
        }
        public bool TopArrBtnRightEnabled
        {
            get { return m_oArrBtnRight.Enabled; }

            set
            {
                m_oArrBtnRight.Enabled = value;
                m_oArrBtnRight.Invalidate();
            }
        }
        public string TopArrBtnRightToolTipText
        {
            get { return m_oTT.GetToolTip(m_oArrBtnRight); }
            set
            {
                if (m_oTT != null)
                    m_oTT.SetToolTip(m_oArrBtnRight, value);
            }
        }
        /// <summary>
        /// Visibility and enabled state move together, and the layout runs so the bar is positioned
        /// or left out.
        /// </summary>
        public bool ProgressBarEnabled
        {
            get { return m_oProgressbar.Enabled; }
            set
            {
                m_oProgressbar.Visible = value;
                m_oProgressbar.Enabled = value;
                m_oProgressbar.Invalidate();
                ResizeMe();
            }
        }
        /// <summary>
        /// Out-of-range values are clamped rather than rejected, e.g. 150 becomes 100 and -5
        /// becomes 0.
        /// </summary>
        public int ProgressBarValue
        {
            get { return m_oProgressbar.Value; }
            set
            {
                if (value > m_oProgressbar.Maximum)
                    m_oProgressbar.Value = m_oProgressbar.Maximum;
                else if (value < m_oProgressbar.Minimum)
                    m_oProgressbar.Value = m_oProgressbar.Minimum;
                else
                    m_oProgressbar.Value = value;
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// The tooltip component is disposed on both the disposing and finalizing paths, not only
        /// when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            if (m_oTT != null)
                m_oTT.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            wheelCtrl = new ThumbWheelCtrl();
            this.SuspendLayout();
            // 
            // wheelCtrl
            // 
            this.wheelCtrl.Location = new System.Drawing.Point(8, 40);
            this.wheelCtrl.Loop = false;
            this.wheelCtrl.Max = 100D;
            this.wheelCtrl.Min = 20D;
            this.wheelCtrl.Name = "wheelCtrl";
            this.wheelCtrl.Sensitivity = 1D;
            this.wheelCtrl.Size = new System.Drawing.Size(59, 8);
            this.wheelCtrl.TabIndex = 11;
            this.wheelCtrl.Value = 0.5D;
            this.wheelCtrl.WheelAxe = WheelCtrl.ThumbWheelCtrl.Orientation.Horizontal;
            this.wheelCtrl.WheelDrag += new WheelCtrl.ThumbWheelCtrl.WheelEventHandler(this.wheelCtrl_WheelDrag);
            this.wheelCtrl.Visible = false;
            // 
            // TelroDexDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(255, 74, 35);
            this.ClientSize = new System.Drawing.Size(408, 222);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "TelroDexDlg";
            this.TransparencyKey = System.Drawing.Color.Lime;
            this.Controls.Add(this.wheelCtrl);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
