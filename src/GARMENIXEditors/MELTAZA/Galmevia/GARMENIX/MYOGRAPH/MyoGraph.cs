/*
 * Specialises the myograph control for GARMENIX EMG signals. OnSetting configures the base graph
 * (colours, thresholds, block size 4, channel mask) and hands it a static EMG buffer that all
 * instances share; Import fills that buffer from archived data and RefreshEMG repaints it. Running
 * state, view position and zoom are kept in static fields by BecomeInactive and restored by
 * BecomeActive, so a reactivated graph resumes as it was left. While data is scanned, a marker in
 * the last byte of a block selects one of seven 60-pixel tiles of a static icon strip, which is
 * drawn once and then cleared back to 255.
 */
using System;
using System.Drawing;
using System.IO;

using MELTAZA.Galmevia.MYOGRAPH;
using MELTAZA.Galmevia.DK;
using MELTAZA.Galmevia.UICtrls.DeviceCtrl;

using MELTAZA.ELNOREN.BaseEditor;

namespace MELTAZA.Galmevia.GARMENIX.MYOGRAPH
{
    public class MyoGraph : OBMyoGraph
    {
        #region contructor
        public MyoGraph() :
            base()
        {
            MyoGraph._Start = false;
            // -1 means nothing is saved, so BecomeActive leaves the base zoom and view alone;
            // because the fields are static, a new instance also discards state saved by an
            // earlier one.
            MyoGraph._View = MyoGraph._Zoom = -1;

            // The icon is loaded only for the first instance, or again after ClearImage, and is
            // then shared.
            if (_img == null)
            {
                _img = LoadIcon(this.GetType().Module.FullyQualifiedName);
            }
        }

        /// <summary>
        /// Looks for Images\icon.bmp beside the module file, e.g. C:\app\x.dll gives
        /// C:\app\Images\icon.bmp; a path with no backslash past its first character, or any load
        /// failure, yields null.
        /// </summary>
        static Image LoadIcon(string path)
        {
            try
            {
                int i = path.LastIndexOf(@"\");
                if (i > 0)
                {
                    return Image.FromFile(path.Substring(0, i + 1) + "Images\\icon.bmp");
                }
            }
            catch (Exception)
            { }
            return null;
        }
        #endregion

        #region export

        /// <summary>
        /// Writes the two channel bytes at i and i + 1 as one CSV line, e.g. 12 and 0 give "12,0".
        /// </summary>
        public override void WriteEle(StreamWriter str, byte[] tmp, int i)
        {
            str.WriteLine(tmp[i].ToString() + "," + tmp[i + 1].ToString());
        }
        public override void WriteTextHeader(StreamWriter str)
        {
            str.WriteLine("GARMENIX EMG signals");
            str.WriteLine("Period: 10ms");
        }
        /// <summary>
        /// True when either channel byte at i is nonzero, e.g. 0,0 gives false and 0,5 gives true.
        /// </summary>
        public override bool BeginWriteEle(byte[] tmp, int i)
        {
            return tmp[i] > 0 || tmp[i + 1] > 0;
        }

        public int Top
        {
            get { return base.Top; }
            set { base.Top = value; }
        }

        public override int CustomExport(string fileName)
        {
            return base.CustomExport(fileName);
        }
        public override int CustomImport(string fileName)
        {
            return base.CustomImport(fileName);
        }

        #endregion

        #region public methods
        static int _View;
        static int _Zoom;

        private void SetStart()
        {
            base.Start = _Start;
        }

        /// <summary>
        /// The view position is saved only while the graph is stopped; when running, -1 is stored
        /// so BecomeActive does not restore it. Only base.Start is cleared, and the shared _Start
        /// keeps the running state for SetStart to restore.
        /// </summary>
        public override void BecomeInactive()
        {
            if (!base.Start)
                _View = this.ViewPos;
            else
                _View = -1;

            _Zoom = this.Zoom;
            base.Start = false;
            base.BecomeInactive();
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs the same restore path as a later reactivation, so saved zoom, view and running
            // state apply on first display.
            BecomeActive();
        }
        /// <summary>
        /// Running state is restored before the view, because a saved view position is applied only
        /// when the graph is not running.
        /// </summary>
        public override void BecomeActive()
        {
            base.BecomeActive();
            SetStart();
            if (_Zoom >= 0)
            {
                base.Zoom = _Zoom;
            }
            if (!base.Start && MyoGraph._View >= 0)
            {
                base.SetViewPos(MyoGraph._View);
            }
        }

        /// <summary>
        /// Updates both the base control and the shared flag that IsStart reports and BecomeActive
        /// restores.
        /// </summary>
        public void SetStart(bool value)
        {
            base.Start = _Start = value;
        }
        #endregion

        #region import
        /// <summary>
        /// Allocated once in OnSetting with the first EMGBufferSize and reused by every instance,
        /// so data imported through one graph is seen by all.
        /// </summary>
        static byte[] emg = null;
        /// <summary>
        /// A buffer of the same length is copied whole, but only when it carries the GARMENIX version.
        /// Data marked PAULA is walked backwards in blocks of size bs and its bytes 1 and 2 are
        /// placed at offsets 2 and 3 of each 8-byte block, from the end of the buffer. Other
        /// versions are ignored and cause no redraw. The shared buffer must already exist from
        /// OnSetting.
        /// </summary>
        public override void Import(object vrs, byte[] tmp, int n, ushort channel, byte bs, byte bt, System.Type eleType)
        {
            // When the length matches but the version lacks "GARMENIX", nothing is copied, yet the
            // method still reaches RefreshEMG.
            if (n == emg.Length)
            {
                if (vrs.ToString().Contains("GARMENIX")) Buffer.BlockCopy(tmp, 0, emg, 0, n);
            }
            else if (vrs.ToString().Contains("PAULA"))
            {
                byte blockSize = 8;
                int e = emg.Length;
                // Example with n = 12, bs = 3 and a 32-byte buffer: i runs 9, 6, 3 (the block at 0
                // is never read) and e runs 24, 16, 8, so tmp[10], tmp[11] go to emg[26], emg[27],
                // and so on; extra input stops once e would drop below zero.
                for (int i = n - bs; i > 0; i -= bs)
                {
                    e -= blockSize;
                    if (e < 0) break;
                    emg[e + 2] = tmp[i + 1];
                    emg[e + 3] = tmp[i + 2];
                }
            }
            else return;
            RefreshEMG();
        }
        #endregion

        #region properties
        static Image _img = null;
        /// <summary>
        /// Contains "GARMENIX", so data written with this version takes the whole-buffer copy path
        /// in Import.
        /// </summary>
        protected override object DataVersion
        {
            get
            {
                return "GARMENIX 1.0";
            }
        }
        /// <summary>
        /// Write-only; a value is taken only while no image is loaded, so it never replaces an
        /// existing one.
        /// </summary>
        public static Image Icons
        {
            set
            {
                if (MyoGraph._img == null) MyoGraph._img = value;
            }
        }
        #endregion

        #region zeichenroutinen
        public void RefreshEMG()
        {
            base.RePaint(2);
        }
        public void ClearImage()
        {
            MyoGraph._img = null;
        }
        protected override void OnSetting()
        {
            base.OnSetting();
            GridColor = DK.CI.DarkOrange;
            BlockTime = 10;
            EleChannelMask = (ushort)0xC000;
            EleScale = 1.0;
            BlockSize = 4;
            ToolHeight = 34;
            base.SetCoCoThreshold(new double[] { 85, 85 });
            base.SetFCPThreshold(new double[] { 255, 255 });
            base.SetOnLowHi(new double[] { 30.5, 55.56, 83.33 });
            WorkingArea.Value = new double[] { 30.5, 83.33 };
            base.WAColor = Color.LightGray;
            base.SetCoCoThreshold(new double[] { 44.4, 44.4 });
            this.Raster = false;
            ControlType = ControlType.any;
            ToolStyle = MELTAZA.Galmevia.MYOGRAPH.ToolStyle.RECT;
            base.SetSignalVersion(1, 0, 0);
            base.DrawStyle = MELTAZA.Galmevia.MYOGRAPH.DrawStyle.GARMENIX;
            this.ForeColor = DK.CI.ColorDarkOrange;
            WAColor = Color.FromArgb(220, 220, 220);

            base.SetEleColor(0, GARMENIXEdBASE.SignalsColorMap[0]);
            base.SetEleColor(1, GARMENIXEdBASE.SignalsColorMap[1]);
            base.SetEleColor(2, GARMENIXEdBASE.SignalsColorMap[2]);
            base.SetEleColor(3, GARMENIXEdBASE.SignalsColorMap[3]);
            base.SetEleColor(4, GARMENIXEdBASE.SignalsColorMap[4]);
            base.SetEleColor(5, GARMENIXEdBASE.SignalsColorMap[5]);
            base.SetEleColor(6, GARMENIXEdBASE.SignalsColorMap[6]);

            // Created only on the first call, so later calls keep the existing data and length.
            if (emg == null)
                emg = new byte[EMGBufferSize];

            base.SetEMGBuffer(emg);
        }

        /// <summary>
        /// 255 means no icon is pending; a pending index is 0 to 6.
        /// </summary>
        static byte idxIcon = 255;
        /// <summary>
        /// Draws tile idxIcon from the strip, e.g. index 2 starts at x offset 120 and is 60 by 43
        /// pixels; with x &gt;= 0 it is placed at graph position x, otherwise the overload without
        /// a position is used. The pending index is cleared even when no image is loaded, but not
        /// when drawing throws.
        /// </summary>
        public void DrawIcon(int x)
        {
            if (idxIcon < 255 && idxIcon >= 0 && idxIcon < 7)
            {
                try
                {
                    if (MyoGraph._img != null)
                    {
                        int drawingAreaX = 0;
                        int drawingAreaY = 0;
                        drawingAreaX = (int)(idxIcon * 60);
                        if (x >= 0)
                        {
                            base.DrawIcon(_img, x, drawingAreaX, drawingAreaY, 60, 43);
                        }
                        else
                        {
                            base.DrawIcon(MyoGraph._img, drawingAreaX, drawingAreaY, 60, 43);
                        }
                    }
                    idxIcon = 255;
                }
                catch { }
            }
        }

        /// <summary>
        /// Draws the whole image at 0,0 rather than one tile, and clears the pending index like
        /// DrawIcon.
        /// </summary>
        public void DrawIconEx()
        {
            if (idxIcon < 255 && idxIcon >= 0 && idxIcon < 7)
            {
                try
                {
                    Image e = _img;
                    if (e != null)
                    {
                        base.DrawIcon(e, 0, 0, e.Width, e.Height);
                    }
                    idxIcon = 255;
                }
                catch { }
            }
        }

        public static byte IconIndex
        {
            get { return idxIcon; }
            // An index is accepted only while an image exists, the value is below 7 and no other
            // index is pending, so the first marker found in a scan wins until it is drawn.
            set
            {
                if (MyoGraph._img != null && value >= 0 && value < 7 && idxIcon == 255)
                {
                    idxIcon = value;
                }
            }
        }

        /// <summary>
        /// Steps through len bytes one block at a time; a last block byte of 1 to 7 sets IconIndex
        /// to that value minus 1, e.g. a block ending in 3 gives 2. With BlockSize 4 the byte at
        /// offset 3 read here is that same last byte.
        /// </summary>
        public void ScanData(byte[] emgData, int iSartIndex, int len)
        {
            if (iSartIndex >= 0 && len > 0)
            {
                for (int i = 0; i < len; i += (int)base.BlockSize)
                {
                    if (emgData[iSartIndex + i + (int)base.BlockSize - 1] > 0 && emgData[iSartIndex + i + (int)base.BlockSize - 1] < 8)
                    {
                        IconIndex = (byte)(emgData[iSartIndex + i + 3] - 1);
                    }
                }
            }
        }

        /// <summary>
        /// After drawing at x the index is cleared again, so a failed draw cannot carry a pending
        /// icon into the next scan.
        /// </summary>
        protected override void OnScanData(OBMyoGraph sender, int x, byte[] emgData, int iStartIndex, int len)
        {
            ScanData(emgData, iStartIndex, len);
            if (idxIcon < 255)
            {
                DrawIcon(x);
                idxIcon = 255;
            }
        }

        /// <summary>
        /// Shared running flag, set through SetStart(bool) and read back by BecomeActive and
        /// IsStart.
        /// </summary>
        static bool _Start;

        public static Boolean IsStart
        {
            get
            {
                return _Start;
            }
        }


        #endregion
    }
}
