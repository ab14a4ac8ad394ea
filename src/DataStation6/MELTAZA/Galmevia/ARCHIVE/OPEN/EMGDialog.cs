/*
 * Dialog for opening a stored recording into a given EMG control, with a preview viewer. Open
 * stores the target control and shows the dialog. On a confirmed choice, OnOk copies the previewed
 * buffer and its view time and position into that control.
 */
using System;
using System.Collections;
using System.Windows.Forms;
namespace MELTAZA.Galmevia.ARCHIVE.OPEN
{
    public class EMGDialog : FileDialog
    {
        private enum KEY
        {
            FCPTH,
            COCOTH,
            TICKS,
            AmputationSide,
            EMGViewPos,
            EMGViewTime,
            ONLOWHITH,
            CH1SETTING,
            CH2SETTING,
            WATH
        }

        /// <summary>
        /// Static, so the icon setting is shared by every instance and read through NeedDrawIcon.
        /// </summary>
        public static bool _NeedDrawIcon;
        public EMGDialog()
            : this(false)
        {
        }
        public EMGDialog(bool TitleBar)
        {
            // The side buttons are disabled here, so no side can be picked when opening.
            optLeft.Enabled = false;
            optRight.Enabled = false;
            this.TitleBar = TitleBar;
        }
        public bool Open(MYOGRAPH.OBMyoGraph ctrl)
        {
            // A null control skips the dialog and returns false.
            DialogResult result = DialogResult.Cancel;
            if (ctrl != null)
            {
                this.ctrl = ctrl;
                result = ShowDialog();
            }
            System.GC.Collect();
            return (result == DialogResult.OK);
        }
        protected override void DoDelete(string name)
        {
            base.DoDelete(name);
            // Clears the preview after a delete and re-evaluates whether OK may stay enabled.
            emgViewer.SetEMGBuffer(null);
            OK.Enabled = OKChecked;
        }
        protected override void EMGSetting(MYOGRAPH.OBMyoGraph emgCtrl)
        {
            if (ctrl != null)
            {
                emgCtrl.Value = ctrl;
                emgCtrl.SetEMGBuffer(null, false);
                emgCtrl.Start = false;
                ((Control)emgCtrl).Refresh();
            }
        }
        protected override bool NeedDrawIcon
        {
            get
            {
                return _NeedDrawIcon;
            }
        }
        /// <summary>
        /// The result is No in every case; the copy runs only when the base result isn't Cancel and
        /// both the buffer and the control exist.
        /// </summary>
        protected override DialogResult OnOk()
        {
            if (DialogResult.Cancel != base.OnOk())
            {
                byte[] buffer = emgViewer.EMGBuffer;
                if (buffer != null && ctrl != null)
                {
                    ctrl.CopyBuffer(buffer);
                    ctrl.SetViewTimeEx(emgViewer.ViewTime, emgViewer.ViewPos);
                }
            }
            return DialogResult.No;
        }
        protected override void RefreshEMG(byte[] emg)
        {
            if (emg != null)
            {
                emgViewer.SetEMGBuffer(emg, false);
            }
        }
        protected void OpenOption(Hashtable val)
        {

        }
    }
}
