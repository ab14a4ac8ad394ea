/*
 * Draws the thresholds saved with a recording on top of the graph the base class paints. Each
 * setter stores one array and repaints. OnPaint draws one dashed horizontal line per value for the
 * first two channels only, blue for the first and red for the second, and skips unset arrays.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using MELTAZA.Galmevia.MYOGRAPH;

namespace MELTAZA.Galmevia.ARCHIVE
{
    /// <summary>
    /// The graph of the archive dialogs: shows a stored recording with the thresholds saved along
    /// with it (one value per channel, on the 0..255 byte scale).
    /// </summary>
    public class EmgViewer : OBMyoGraph
    {
        private double[] fcp, coco, onLowHi, wa;

        public EmgViewer()
        {
            SetBounds(216, 18, 200, 100);
            BackColor = Color.White;
        }

        public void Create()
        {
            CreateControl();
            SetViewPos(0);
        }

        public void SetFCPThreshold(double[] th) { fcp = th; Invalidate(); }
        public void SetCoCoThreshold(double[] th) { coco = th; Invalidate(); }
        public void SetOnLowHi(double[] th) { onLowHi = th; Invalidate(); }
        public void SetWA(double[] th) { wa = th; Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Color[] colors = { Color.RoyalBlue, Color.Firebrick };
            foreach (double[] th in new[] { fcp, coco, onLowHi, wa })
                if (th != null)
                    for (int ch = 0; ch < th.Length && ch < 2; ch++)
                        using (Pen pen = new Pen(colors[ch]) { DashStyle = DashStyle.Dash })
                        {
                            // Maps 0..255 from the bottom row to the top. With Height 100, 255
                            // gives y 0, 0 gives y 99, and 128 gives 99 - (int)49.69 = 50. A value
                            // above 255 lands above the control.
                            int y = Height - 1 - (int)(th[ch] * (Height - 1) / 255);
                            e.Graphics.DrawLine(pen, 0, y, Width, y);
                        }
        }
    }
}
