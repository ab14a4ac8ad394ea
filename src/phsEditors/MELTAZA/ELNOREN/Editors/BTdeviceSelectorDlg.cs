/*
 * Dialog that shows the devices added through BTDevice_Add, lets the user pick one and reports the
 * result through m_oBTSelectedDevice and m_bCancelled. On load it applies the optional initial
 * size and centre, fills the list box and stores each item's list index on its device. Each
 * selection change runs DlgStateMachine, which maps the selected index back to a device, stores it
 * and enables Select. Resizing lays the controls out by hand and records the outer size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MELTAZA.ELNOREN.Editors
{
    public class BTdeviceSelectorDlg : Form
    {
        /// <summary>
        /// Wanted centre of the dialog in screen coordinates, applied on load only when positive.
        /// </summary>
        public int nPosX, nPosY;
        /// <summary>
        /// Initial outer size, applied on load only when greater than 150 pixels.
        /// </summary>
        public int nInitialWidth, nInitialHeight;
        /// <summary>
        /// Outer size last recorded by ResizeMe.
        /// </summary>
        public int nWidth, nHeight;

        /// <summary>
        /// These captions are copied to the controls only by TranslateStrings, so changes made
        /// after construction need another call to it.
        /// </summary>
        public string m_strCaptListBoxLabel = "DynamicArms found:";
        public string m_strCaptTitleBar = "DynamicArm selection";
        public string m_strCaptBtnSelect = "Select";
        public string m_strCaptBtnCancel = "Cancel";

        /// <summary>
        /// Fill this before the dialog loads, because Load adds each device to the list box once.
        /// </summary>
        public List<BTDevice> m_lstBTDevices;
        /// <summary>
        /// Load resets this to false, and only Cancel sets it, so closing through Select leaves it
        /// false.
        /// </summary>
        public bool m_bCancelled;

        public BTDevice m_oBTSelectedDevice;

        public BTdeviceSelectorDlg()
        {
            InitializeComponent();
            m_lstBTDevices = new List<BTDevice>();
            this.SizeChanged += new EventHandler(BTSelectorDlg_SizeChanged);
            lstDevices.DoubleClick += new EventHandler(lstDevices_DoubleClick);
            this.TranslateStrings();
        }

        private void lstDevices_DoubleClick(object sender, EventArgs e)
        {
            // Closes only when the clicked index maps to a device.
            if (DlgStateMachine())
                btnSelect_Click(null, null);
        }

        public void TranslateStrings()
        {
            label1.Text = m_strCaptListBoxLabel;
            this.Text = m_strCaptTitleBar;
            btnSelect.Text = m_strCaptBtnSelect;
            btnCancel.Text = m_strCaptBtnCancel;
        }

        void BTSelectorDlg_SizeChanged(object sender, EventArgs e)
        {
            this.ResizeMe();
        }

        void ResizeMe()
        {
            Rectangle r = ClientRectangle;
            label1.Top = 8;
            label1.Left = 8;
            lstDevices.Left = 8;
            lstDevices.Top = label1.Bottom + 8;
            lstDevices.Height = r.Height - lstDevices.Top - 24;
            
            btnSelect.Width = btnCancel.Width = 80;
            btnSelect.Height = btnCancel.Height = 24;
            // Both buttons share one right margin: with a client width of 292 they sit at Left
            // 204, and the list gets width 292 - 80 - 24 = 188, ending at 196 and leaving an 8
            // pixel gap.
            btnSelect.Left = btnCancel.Left = r.Width - btnCancel.Width - 8;
            // Cancel lines up with the bottom of the list and Select with its top.
            btnCancel.Top = lstDevices.Bottom - btnCancel.Height;
            lstDevices.Width = r.Width - btnCancel.Width - 24;
            btnSelect.Top = lstDevices.Top;

            this.nWidth = this.Width;
            this.nHeight = this.Height;
        }

        public bool BTDevice_Add(string strName, string strAddress)
        {
            // An empty name returns false and adds nothing, and a null name throws. The address is
            // not checked.
            if (strName.Length > 0)
            {
                BTDevice oBTdev = new BTDevice();
                oBTdev.strName = strName;
                oBTdev.strAddress = strAddress;

                this.m_lstBTDevices.Add(oBTdev);
                return true;
            }
            return false;
        }
        #region componentDesigned

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox lstDevices;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lstDevices = new System.Windows.Forms.ListBox();
            this.btnSelect = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            //lstDevices
            //
            this.lstDevices.FormattingEnabled = true;
            this.lstDevices.Location = new System.Drawing.Point(12, 29);
            this.lstDevices.Name = "lstDevices";
            this.lstDevices.Size = new System.Drawing.Size(187, 225);
            this.lstDevices.TabIndex = 0;
            this.lstDevices.SelectedIndexChanged += new System.EventHandler(this.lstDevices_SelectedIndexChanged);
            //
            //btnSelect
            //
            this.btnSelect.Location = new System.Drawing.Point(206, 15);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(72, 21);
            this.btnSelect.TabIndex = 1;
            this.btnSelect.Text = "Select";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            //
            //btnCancel
            //
            this.btnCancel.Location = new System.Drawing.Point(208, 42);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 21);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            //label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "label1";
            //
            //BTSelectorDlg
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.lstDevices);
            this.MaximizeBox = false;
            this.Name = "DArmSelectorDlg";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.BTSelectorDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion


        private void btnSelect_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            m_bCancelled = true;
            Close();
        }

        private void BTSelectorDlg_Load(object sender, EventArgs e)
        {
            // Set size and positions
            if (nInitialWidth > 150)
                this.Width = nInitialWidth;
            if (nInitialHeight > 150)
                this.Height = nInitialHeight;
            // nPosX is a centre point: a value of 500 with a width of 300 gives Left 350. The
            // width must be set first.
            if (nPosX > 0)
                this.Left = nPosX - this.Width / 2;
            if (nPosY > 0)
                this.Top =  nPosY - this.Height / 2;

            // Lays out the controls even when neither initial size was applied.
            ResizeMe();
            m_bCancelled = false;
            foreach (BTDevice oBTDev in m_lstBTDevices)
                oBTDev.nIndUI = this.lstDevices.Items.Add(oBTDev.strName);
            // With nothing selected the index is -1, which no stored index matches, so Select
            // starts disabled.
            DlgStateMachine();
        }

        private void lstDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            DlgStateMachine();

        }

        private BTDevice BTDevGetByUIind(int nIndUI)
        {
            // Linear search that returns null when no device holds the index.
            foreach (BTDevice oBTDev in m_lstBTDevices)
            {
                if (oBTDev.nIndUI == nIndUI)
                    return oBTDev;
            }
            return null;
        }

        /// <summary>
        /// Returns whether the current selection maps to a device and sets Select's enabled state
        /// to match.
        /// </summary>
        private bool DlgStateMachine()
        {
            bool bSelect = false;
            BTDevice oBTDev = BTDevGetByUIind(lstDevices.SelectedIndex);
            if (oBTDev != null)
            {
                m_oBTSelectedDevice = oBTDev;
                bSelect = true;
            }
            this.btnSelect.Enabled = bSelect;
            return bSelect;
        }
    }
}
