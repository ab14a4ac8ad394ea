using System.Windows.Forms;
using MELTAZA.Galmevia.MYOGRAPH;

namespace MELTAZA.Galmevia.ARCHIVE.PRINT
{
    /// <summary>
    /// Print preview of the recording in a graph: OK hands the bytes in view to the Printing handler.
    /// </summary>
    public class EMGDialog : MyoDlg
    {
        public event Printing Printing;

        public bool Open(OBMyoGraph ctrl)
        {
            DialogResult result = DialogResult.Cancel;
            if (ctrl != null)
            {
                this.ctrl = ctrl;
                result = ShowDialog();
            }
            return (result == DialogResult.OK);
        }

        protected override void EMGSetting(OBMyoGraph emgCtrl)
        {
            if (ctrl != null)
            {
                emgCtrl.Value = ctrl;
                emgCtrl.SetEMGBuffer(ctrl.EMGBuffer, false);
            }
        }

        protected override DialogResult OnOk()
        {
            if (Printing != null)
                Printing(this, emgViewer.EMGBuffer);
            return DialogResult.No;
        }
    }
}
