/*
 * Reads files in the layout Export writes, once the open dialog's FileOk reaches Archive, where an
 * ImportFrom handler can take over or DoImport runs. DoImport walks the length-tagged sections. An
 * 'I' section is deserialized by DoCheckVersion into tabData, with each entry offered to
 * CheckVersion, and an 'E' section is copied into the control's EMG buffer or handed to
 * ConvertData. Handlers steer the import through the NeedConvert and VersionChecked setters, which
 * DoImport clears before each info section. Entries are read back through the indexer, and
 * failures set errCode.
 */
using System;
using System.Collections;
using System.IO;

using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace MELTAZA.Galmevia.ARCHIVE.EXPIMP
{
    public delegate bool CheckVersion(ExportImport sender, object key, object val);
    public delegate bool ConvertData(byte[] data);

    public class Import  : ExportImport
    {
        public event Archive ImportFrom;
        public event CheckVersion CheckVersion;
        public event ConvertData ConvertData;

        public Import(MYOGRAPH.OBMyoGraph ctrl) : base(ArchiveType.Import, ctrl)
        {
        }

        public override object this[string key]
        {
            get 
            {
                // A missing key gives null rather than an exception.
                if (tabData != null && tabData.ContainsKey(key))
                    return tabData[key];

                return null;
            }
        }

        protected override bool Archive(ExportImport exportImport, string fname, int iFilter)
        {
            if (ImportFrom != null && ImportFrom(exportImport, 
                fname, 
                iFilter))
                return true;

            DoImport();
            return true;
        }

        /// <summary>
        /// Succeeds only when the payload deserializes to a Hashtable whose $vrs entry contains the
        /// archive prefix. A CheckVersion handler returning false stops the walk at once, leaving
        /// entries already copied in tabData. A non-Hashtable result returns false without setting
        /// errCode.
        /// </summary>
        protected bool DoCheckVersion(byte[] tmp)
        {
            bool ok = false;
            BinaryFormatter b;
            MemoryStream m;
            object data;
            try
            {
                b = new BinaryFormatter();
                b.Binder = new MyoDlg.InfoBinder();
                m = new MemoryStream(tmp);
                data = b.Deserialize(m);

                if (data is Hashtable)
                {
                    foreach (DictionaryEntry de in (Hashtable)data)
                    {
                        if ("$vrs" != de.Key.ToString())
                        {
                            if (CheckVersion != null && !CheckVersion(this, de.Key, de.Value))
                                return false;

                            tabData[de.Key] = de.Value;
                        }

                        else
                        {
                            string vrs = de.Value.ToString();
                            ok = vrs.Contains("MELTAZA.Galmevia.ARCHIVE-");
                        }
                    }

                    return ok;
                }
            }
            catch(Exception)
            {
                errCode = ErrorCode.Unknow;
            }
            return false;
        }
        private bool _NeedConvert;
        public bool NeedConvert
        {
            set
            {
                _NeedConvert = value;
            }
        }

        private bool _VersionChecked;
        public bool VersionChecked
        {
            set
            {
                _VersionChecked = value;
            }
        }

        private void DoImport()
        {
            try
            {
                int len = 0;
                BinaryReader f = new BinaryReader(
                    File.Open(file.FileName, FileMode.Open));

                byte i = 0;
                bool done = false;
                // i counts the length fields read, and the loop stops after four; a file written
                // by Export needs three (info, EMG, -1). A zero-length section only advances the
                // count.
                do
                {
                    len = f.ReadInt32();
                    i++;

                    if (len > 0)
                    {
                        // The length is stored twice, and both copies must match before the tag is
                        // trusted.
                        if (len != f.ReadInt32())
                        {
                            errCode = ErrorCode.WrongFileFormat;
                            done = true;
                            break;
                        }

                        char ch = f.ReadChar();
                        if (ch == 'E')
                        {
                            // Conversion ends the import after handing over the raw EMG bytes,
                            // without reading the end marker.
                            if (_NeedConvert && ConvertData != null)
                            {
                                byte[] emg = new byte[len];
                                f.Read(emg, 0, len);
                                ConvertData(emg);
                                done = true;
                                break;
                            }

                            // The payload is read straight into the control's buffer only when its
                            // length matches exactly, e.g. 4000 bytes into a 4000-byte buffer;
                            // otherwise FileFormatNotMatch is set.
                            if (emgCtrl != null && emgCtrl.EMGBuffer != null && len == emgCtrl.EMGBuffer.Length)
                            {
                                f.Read(emgCtrl.EMGBuffer, 0, len);
                                ((Control)emgCtrl).Refresh();
                                continue;
                            }

                            errCode = ErrorCode.FileFormatNotMatch;
                            done = true;
                            break;
                        }

                        if (ch != 'I')
                        {
                            errCode = ErrorCode.WrongFileFormat;
                            done = true;
                            break;
                        }

                        byte[] tmp = new byte[len];
                        f.Read(tmp, 0, len);

                        // Cleared before the check, so the info section counts only if something,
                        // such as a CheckVersion handler, sets VersionChecked during
                        // DoCheckVersion. That same call can also request conversion of the EMG
                        // section that follows.
                        _VersionChecked = false;
                        _NeedConvert = false;

                        if (DoCheckVersion(tmp) && _VersionChecked)
                            continue;

                        done = true;
                        break;
                    }

                    if (len == -1)
                    {
                        done = true;
                        break;
                    }

                } while (i <= 3);

                // Reached with done still false only when four length fields passed without a -1
                // or an error.
                if (!done)
                    errCode = ErrorCode.FileFormatNotMatch;

                f.Close();
            }
            catch(Exception)
            {
                errCode = ErrorCode.FileFormatNotMatch;
            }
        }
    }
}
