using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.Galmevia.OBUICustBtns
{
    /// <summary>
    /// Application state a custom button shows: NoInit and Disabled take no input.
    /// </summary>
    public enum eAppState
    {
        NoInit,
        Disabled,
        Enabled
    }

    /// <summary>
    /// Measures a button caption in the standard font.
    /// </summary>
    public class StringMeasurement
    {
        private readonly string m_strText;

        public StringMeasurement(string strText)
        {
            m_strText = strText ?? "";
        }

        /// <summary>Size of the text on one line no higher than nLayoutHeight pixels.</summary>
        public SizeF GetTextSize(Graphics g, int nLayoutHeight)
        {
            return g.MeasureString(m_strText, DRARIVEL.OBStdFont12, new SizeF(float.MaxValue, nLayoutHeight));
        }
    }

    /// <summary>
    /// Option button of a GPoptBtnMngr group, known to it by its external id.
    /// </summary>
    public class GPBtn : Button
    {
        private ToolTip m_oToolTip = new ToolTip();
        private string m_strToolTip;
        private bool m_bSelected;

        public GPBtn(int nExternalID)
        {
            ExternalID = nExternalID;
            Size = new Size(56, 22);
        }

        internal int ExternalID { get; private set; }

        public string ToolTipText
        {
            get { return m_strToolTip; }
            set { m_strToolTip = value; m_oToolTip.SetToolTip(this, value); }
        }

        internal bool Selected
        {
            get { return m_bSelected; }
            set
            {
                m_bSelected = value;
                if (value) BackColor = Color.DarkOrange;
                else ResetBackColor();
            }
        }
    }

    /// <summary>
    /// Group of option buttons of which at most one is selected. A click on another button asks
    /// SelectedButtonChanged with its external id; the selection moves when no handler is set or
    /// the handler agrees. CurrentlySelectedOptionButton_Set selects without asking.
    /// </summary>
    public class GPoptBtnMngr : IEnumerable
    {
        public delegate bool SelectedButtonChangedHandle(int nExternalBtnID);

        public event SelectedButtonChangedHandle SelectedButtonChanged;

        public ArrayList m_aData = new ArrayList();
        private eAppState m_eAppState = eAppState.Enabled;

        public int Count
        {
            get { return m_aData.Count; }
        }

        public void Add(GPBtn oBtn)
        {
            m_aData.Add(oBtn);
            oBtn.Enabled = m_eAppState == eAppState.Enabled;
            oBtn.Click += OnBtnClick;
        }

        public eAppState AppState
        {
            get { return m_eAppState; }
            set
            {
                m_eAppState = value;
                foreach (GPBtn oBtn in m_aData) oBtn.Enabled = value == eAppState.Enabled;
            }
        }

        public bool CurrentlySelectedOptionButton_Get(ref int nExternalBtnID)
        {
            foreach (GPBtn oBtn in m_aData)
                if (oBtn.Selected)
                {
                    nExternalBtnID = oBtn.ExternalID;
                    return true;
                }
            return false;
        }

        public void CurrentlySelectedOptionButton_Set(int nExternalBtnID)
        {
            foreach (GPBtn oBtn in m_aData) oBtn.Selected = oBtn.ExternalID == nExternalBtnID;
        }

        private void OnBtnClick(object sender, EventArgs e)
        {
            GPBtn oBtn = (GPBtn)sender;
            if (oBtn.Selected) return;
            if (SelectedButtonChanged == null || SelectedButtonChanged(oBtn.ExternalID))
                CurrentlySelectedOptionButton_Set(oBtn.ExternalID);
        }

        public IEnumerator GetEnumerator()
        {
            return m_aData.GetEnumerator();
        }
    }

    /// <summary>
    /// Square button that loads the factory defaults; the picture is a circular arrow.
    /// </summary>
    public class LoadFactoryDefsBtn : Button
    {
        private ToolTip m_oToolTip = new ToolTip();
        private string m_strToolTip;

        public LoadFactoryDefsBtn()
        {
            Size = new Size(32, 32);
        }

        public string ToolTipText
        {
            get { return m_strToolTip; }
            set { m_strToolTip = value; m_oToolTip.SetToolTip(this, value); }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            Graphics g = pevent.Graphics;
            int d = Math.Min(Width, Height) / 2;
            Rectangle r = new Rectangle((Width - d) / 2, (Height - d) / 2, d, d);
            using (Pen pen = new Pen(Enabled ? ForeColor : SystemColors.GrayText, 2))
            {
                g.DrawArc(pen, r, 300, 300);
                g.DrawLine(pen, r.Right, r.Top + d / 4, r.Right, r.Top - 1);
                g.DrawLine(pen, r.Right, r.Top + d / 4, r.Right - d / 4, r.Top + d / 4);
            }
        }
    }
}
