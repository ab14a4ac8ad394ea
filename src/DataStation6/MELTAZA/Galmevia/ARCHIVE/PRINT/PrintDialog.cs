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

        /// <summary>0 prints in colour, 1 in black and white.</summary>
        public int PrintColor { get; set; }

        /// <summary>Bytes of one sample block of the recording.</summary>
        public int BlockSize
        {
            get { return emgViewer.BlockSize; }
        }

        /// <summary>
        /// The byte range of the recording in the preview: from the first block in view to the end
        /// of the time in view (ViewTime ms, BlockTime ms a block), or to the end when the whole
        /// recording is in view.
        /// </summary>
        public void GetPreviewIndex(byte[] data, ref int from, ref int to)
        {
            int blockSize = System.Math.Max(1, emgViewer.BlockSize);
            from = System.Math.Min(data.Length, emgViewer.ViewPos * blockSize);
            to = data.Length;
            if (emgViewer.ViewTime > 0 && emgViewer.BlockTime > 0)
                to = System.Math.Min(data.Length, from + emgViewer.ViewTime / emgViewer.BlockTime * blockSize);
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
