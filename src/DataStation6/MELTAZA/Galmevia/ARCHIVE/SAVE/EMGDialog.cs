/*
 * Save dialog that collects recording settings into a Hashtable and hands them out as serialized
 * bytes. The constructor restores the hand side and electrode settings kept in statics from the
 * last confirmed save, and Open writes them back only on OK. OnOk checks the file name, refills
 * the table with the current settings and raises Saving, so handlers can add entries through the
 * indexer, SetValue or SaveTitle. DoSaveData then serializes the table with BinaryFormatter and
 * passes the bytes to SaveData.
 */
using System;
using System.Collections;
using System.IO;

using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace MELTAZA.Galmevia.ARCHIVE.SAVE
{
    /// <summary>
    /// Summary description for EMGDialog.
    /// </summary>
    /// 
    public delegate void Saving(EMGDialog sender);
    public delegate void SaveData(EMGDialog sender, byte[] emg);

    public class EMGDialog : FileDialog
    {
        public event Saving Saving;
        public event SaveData SaveData;

        public EMGDialog()
            : this(false)
        {
        }
        
        private Hashtable archiveData = new Hashtable(4);
        /// <summary>
        /// Static, so the electrode settings carry over between dialogs; they start at 0.0 until a
        /// save is confirmed.
        /// </summary>
        static double _e1, _e2;

        public EMGDialog(bool titleBar)
        {
            // The stored side is applied only after one has been chosen; until then HandSide is
            // left alone.
            if (MyoDlg._side != ARCHIVE.HandSide.None)
                HandSide = MyoDlg._side;

            EMGDlg.m_EleSetting[0] = _e1;
            EMGDlg.m_EleSetting[1] = _e2;
            EleSetttingChanged();

            SideGrp.Enabled = true;
            TitleBar = titleBar;
        }

        protected override bool NeedDrawIcon
        {
            get
            {
                return true;
            }
        }

        protected override void EMGSetting(MYOGRAPH.OBMyoGraph emgCtrl)
        {
            // Errors while loading the preview are caught and ignored.
            try
            {
                if (ctrl != null)
                {
                    emgCtrl.Start = false;
                    emgCtrl.SetEMGBuffer(ctrl.EMGBuffer, false);
                    emgCtrl.Value = ctrl;
                }
            }
            catch (Exception)
            {
            }
        }

        public override string ToString()
        {
            return this.FileName;
        }

        public bool Open(MYOGRAPH.OBMyoGraph ctrl)
        {
            DialogResult result = DialogResult.Cancel;
            if (ctrl != null)
            {
                this.ctrl = ctrl;
                result = ShowDialog();
            }

            if (DialogResult.OK == result)
            {
                _e1 = EMGDlg.m_EleSetting[0];
                _e2 = EMGDlg.m_EleSetting[1];
                MyoDlg._side = HandSide;
            }

            System.GC.Collect();

            return (result == DialogResult.OK);
        }
        
        protected override bool IsForSave
        {
            get
            {
                return true;
            }
        }

        public object this[string key]
        {
            set
            {
                if (archiveData != null)
                {
                    // Same rules as Export's indexer: '$' keys are reserved and a key can be set
                    // only once. OnOk's own entries are written directly and bypass these checks.
                    if (key[0] == '$') throw new Exception(key + " is a System key");

                    if (archiveData.ContainsKey(key)) 
                        throw new Exception(key + " already exists!");

                    archiveData[key] = value;
                }
            }
        }

        protected override DialogResult OnOk()
        {
            // A too-long name cancels without a message box here; an existing name shows a warning
            // before cancelling.
            if (NameTooLong(FileName))
                return System.Windows.Forms.DialogResult.Cancel;

            if (NameExist(FileName))
            {
                MessageBox.Show(TranslateItem(
                    lstFile, "FileNameExistInfo"),
                    TranslateItem(lstFile, "FileNameExist"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return System.Windows.Forms.DialogResult.Cancel;
            }            
            
            // With no Saving handler nothing is serialized, yet the result is still Yes.
            if (Saving != null)
            {
                base.OnOk();
                // Entries set before OnOk are lost here, so extra data must be added from a Saving
                // handler, which runs after the settings are filled in.
                archiveData.Clear();

                archiveData[CH1SETTING] = EMGDlg.m_EleSetting[0];
                archiveData[CH2SETTING] = EMGDlg.m_EleSetting[1];
                archiveData[AmputationSide] = HandSide;
                archiveData[EMGViewPos] = emgViewer.ViewPos;
                archiveData[EMGViewTime] = emgViewer.ViewTime;
                archiveData[TICKS] = emgViewer.Ticks;
                archiveData[TIME] = DateTime.Now;
                Saving(this);
                DoSaveData();
            }
            return DialogResult.Yes;
        }

        private void DoSaveData() 
        {
            BinaryFormatter b = new BinaryFormatter();
            MemoryStream m = new MemoryStream();
            b.Serialize(m, archiveData);
            
            // The table is serialized even when no SaveData handler is attached.
            if (SaveData != null)
                SaveData(this, m.ToArray());
        }

        protected override void OnClosed(System.EventArgs e)
        {
            if (ctrl != null)
                ctrl.SetViewPos(ctrl.ViewPos);
        }

        public void SetTitle(byte[] data)
        {
            emgInfo.DeSerialize(data);
        }

        public void SaveTitle()
        {
            // Adds the TITLE entry only when the title bar is on; if called outside a Saving
            // handler, the entry is cleared by the next OnOk.
            if (_TitleBar)
                archiveData[TITLE] = emgInfo.Serialize();
        }

        public void SetValue(string key, string p)
        {
            // Unlike the indexer, this overwrites any key, including '$' keys and existing ones.
            archiveData[key] = p;
        }
    }
}
