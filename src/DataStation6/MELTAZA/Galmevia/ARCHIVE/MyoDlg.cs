using System;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections;

using MELTAZA.Galmevia.MYOGRAPH;

namespace MELTAZA.Galmevia.ARCHIVE
{
    /// <summary> EMG base dialog </summary>
    public class MyoDlg : EMGDlg
    {
        /// <summary> create container </summary>
        private System.ComponentModel.Container components;

        /// <summary> EMG's viewer with good look </summary>
        protected EmgViewer emgViewer;

        /// <summary> the viewer is included in emgViewer </summary>
        protected OBMyoGraph ctrl;

        /// <summary> amputation side </summary>
        protected static HandSide _side;

        /// <summary> find other data event </summary>
        public event FindValue FindValue;

        /// <summary> handler for ScanEMGData </summary>
        public ScanData ScanEMGData;

        /// <summary> init EMG dlg </summary>
        public MyoDlg()
        {
            InitializeComponent();

            emgViewer.ScanEMGData += new ScanData(OnScanEMGData);
            emgViewer.Top = 18;
        }

        /// <summary> default is false; </summary>
        protected virtual bool NeedDrawIcon { get { return false; } }

        /// <summary> for ScanEMGData event of control you must to   </summary>
        /// <param name="sender"> Myomgraph object </param>
        /// <param name="x"> ScreenX </param>
        /// <param name="emg">input buffer(two channel EMG)</param>
        /// <param name="iStartIndex">two channel buffer = iStartIndex+2 bytes long </param>
        /// <param name="len">the length of iStartIndex per a emg graph(eg 1800) </param>
        void OnScanEMGData(OBMyoGraph sender, int x, byte[] emg, int iStartIndex, int len)
        {
            if (NeedDrawIcon && ScanEMGData != null)
                ScanEMGData(sender, x, emg, iStartIndex, len);
        }

        /// <summary> [current Screen textout position of the control] before a end the time of a block </summary>
        public int ViewPos { get { return emgViewer.ViewPos; } }

        /// <summary> an interval time per a block(the time],sec </summary>
        public double TimePerBlock
        {
            get { return ctrl == null ? 4 : ctrl.BlockTime; }
        }

        /// <summary> translate the each control </summary>
        protected virtual void TranslateDialog()
        {
            SideGrp.Text = TranslateItem(SideGrp, SideGrp.Name);
            optLeft.Text = TranslateItem(optLeft, optLeft.Name);
            optRight.Text = TranslateItem(optRight, optRight.Name);
            EleSettings.Text = TranslateItem(EleSettings, EleSettings.Name);
        }

        /// <summary> set a little </summary>
        protected override void OnLoad(EventArgs e)
        {
            emgViewer.Create();
            EMGSetting(emgViewer); //calibrate EMG control
            base.OnLoad(e);
        }

        /// <summary> when Emg list view change focus,the function will be called </summary>
        public void SelectItem(object data, byte[] emg)
        {
            object targetData = null;
            try
            {
                RefreshEMG(emg);

                if (data is byte[])
                {
                    BinaryFormatter dataFromter = new BinaryFormatter();
                    dataFromter.Binder = new InfoBinder();
                    MemoryStream ms = new MemoryStream((byte[])data);
                    targetData = dataFromter.Deserialize(ms);
                    if (targetData is Hashtable)
                        OpenInfo((Hashtable)targetData);
                }
            }
            catch (Exception extend)
            {
                MessageBox.Show(extend.ToString());
            }
        }

        /// <summary> limits the types read from stored info and imported archives to simple data and program types </summary>
        public sealed class InfoBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                Type element = type;
                while (element != null && element.HasElementType)
                    element = element.GetElementType();
                if (element != null && (element.IsPrimitive || element == typeof(string) || element == typeof(decimal)
                    || element == typeof(DateTime) || element == typeof(Hashtable) || element == typeof(object)
                    || (element.Namespace != null && element.Namespace.StartsWith("MELTAZA."))))
                    return type;
                throw new SerializationException(typeName);
            }
        }

        /// <summary> unpackage hash table </summary>
        protected void OpenInfo(Hashtable hashtable)
        {
            int viewTime = -1; //one block last time
            int viewPos = -1; //view start at
            string key;
            foreach (DictionaryEntry t in hashtable)
            {
                key = t.Key as String;
                switch (key)
                {
                    case FCPTH:
                        if (t.Value is double[])
                            emgViewer.SetFCPThreshold(t.Value as double[]);
                        break;
                    case COCOTH:
                        if (t.Value is double[])
                            emgViewer.SetCoCoThreshold(t.Value as double[]);
                        break;
                    case TICKS:
                        emgViewer.Ticks = (double)t.Value;
                        break;
                    case AmputationSide:
                        SetHandSide(t.Value);
                        break;
                    case EMGViewPos:
                        viewPos = (int)t.Value;
                        break;
                    case EMGViewTime:
                        viewTime = (int)t.Value;
                        break;
                    case ONLOWHITH:
                        if (t.Value is double[])
                            emgViewer.SetOnLowHi(t.Value as double[]);
                        break;
                    case CH1SETTING:
                        EMGDlg.m_EleSetting[0] = (double)ConvertTo(t.Value, EMGDlg.m_EleSetting[0]);
                        break;
                    case CH2SETTING:
                        EMGDlg.m_EleSetting[1] = (double)t.Value;
                        break;
                    case WATH:
                        if (t.Value is double[])
                            emgViewer.SetWA(t.Value as double[]);
                        break;
                    case TITLE:
                        SetTitle((byte[])t.Value);
                        break;
                    default:
                        if (t.Key.ToString().IndexOf('$', 0) == 0)
                            continue;
                        if (FindValue != null)
                            FindValue(this, t.Key, t.Value);
                        break;
                }
            }
            if (viewPos >= 0 && viewTime >= 0)
                emgViewer.SetViewTimeEx(viewTime, viewPos);
            EleSetttingChanged();
        }

        /// <summary> overried this function and delegate a string to EMG view </summary>
        protected virtual void SetTitle(byte[] p)
        {
        }

        /// <summary> overried this function </summary>
        protected virtual void EMGSetting(OBMyoGraph emgCtrl)
        {
        }

        /// <summary> could be override </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary> 设计器支持所需的方法 - 不要使用代码编辑器修改此方法的内容。</summary>
        private void InitializeComponent()
        {
            this.emgViewer = new MELTAZA.Galmevia.ARCHIVE.EmgViewer();
            this.SideGrp.SuspendLayout();
            this.EleSettings.SuspendLayout();
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(424, 273);
            this.Controls.Add(this.emgViewer);
            this.Name = "MyoDlg";
            this.Controls.SetChildIndex(this.OK, 0);
            this.Controls.SetChildIndex(this.Cancel, 0);
            this.Controls.SetChildIndex(this.EleSettings, 0);
            this.Controls.SetChildIndex(this.SideGrp, 0);
            this.Controls.SetChildIndex(this.emgViewer, 0);
            this.SideGrp.ResumeLayout(false);
            this.EleSettings.ResumeLayout(false);
            this.EleSettings.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
