/*
 * Writes the collected key/value table and the control's EMG buffer to a file chosen in a save
 * dialog. Callers fill the table through the indexer. The base class's FileOk handling then calls
 * Archive, which lets an ExportTo handler take over or else runs DoExport. DoExport stamps version
 * and time entries, serializes the table with BinaryFormatter and writes it, together with the EMG
 * bytes, in the sectioned layout that Import reads back. ExportToText writes a readable text form
 * to the same file name, and failures are recorded in errCode rather than thrown.
 */
using System;
using System.Collections;
using System.IO;

using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace MELTAZA.Galmevia.ARCHIVE.EXPIMP
{
    /// <summary>
    /// Summary description for Export.
    /// </summary>
    public class Export  : ExportImport
    {
        /// <summary>
        /// When a handler returns true the built-in binary export is skipped; with no handler, or a
        /// false result, DoExport runs.
        /// </summary>
        public event Archive ExportTo;

        public Export(MYOGRAPH.OBMyoGraph ctrl) : base(ArchiveType.Export, ctrl)
        {
        }

        /// <summary>
        /// Keys starting with '$' are reserved for the entries DoExport adds, and each key can be
        /// set only once; an empty key fails on key[0].
        /// </summary>
        public override object this[string key]
        {
            set
            {
                if (key[0] == '$') throw new Exception(key + " is a System key");

                if (tabData.ContainsKey(key)) 
                    throw new Exception(key + " already exists!");

                tabData[key] = value;
            }
        }

        private void DoExport()
        {
            tabData["$vrs"] = "MELTAZA.Galmevia.ARCHIVE-1.0";
            tabData["$time"] = DateTime.Now;

            BinaryFormatter b = new BinaryFormatter();
            MemoryStream m = new MemoryStream();
            b.Serialize(m, tabData);
            
            DoExport(m.ToArray());
        }

        protected override bool Archive(ExportImport exportImport, string fname, int iFilter)
        {
            if (ExportTo != null && ExportTo(this, 
                fname, 
                iFilter))
                return true;

            DoExport();
            return true;
        }

        protected override void OnOk()
        {
            DoExport();
            base.OnOk();
        }

        public void ExportToText(bool AllData)
        {
            try
            {
                StreamWriter f = new StreamWriter(file.FileName);

                if (emgCtrl != null)
                {
                    if (emgCtrl.EMGBuffer != null)
                    {
                        f.WriteLine("Recorded with MELTAZA.Galmevia.ARCHIVE am " + DateTime.Now.ToString("g"));
                        foreach (DictionaryEntry de in tabData)
                        {
                            f.WriteLine(de.Key.ToString() + "=" + de.Value.ToString());
                        }

                        int n, i, j;

                        if (emgCtrl.BlockSize > 0)
                        {
                            n = emgCtrl.EMGBuffer.Length / emgCtrl.BlockSize;
                            if (AllData)
                                f.WriteLine(n + " lines and " + emgCtrl.BlockSize + " bytes, " + emgCtrl.BlockTime + "[ms] per line");

                            // Turns the whole-block count into a byte count, so trailing bytes
                            // that don't fill a block are dropped: a 10-byte buffer with BlockSize
                            // 4 gives 2 lines covering 8 bytes.
                            n *= emgCtrl.BlockSize;
                            for (i = 0; i < n; )
                            {
                                // Without AllData, leading all-zero blocks are skipped. The first
                                // block with a nonzero byte switches AllData on and writes the
                                // header with the remaining line count, e.g. a hit at i = 4 with n
                                // = 8 and BlockSize 4 gives (8 - 4) / 4 = 1 line.
                                if (!AllData)
                                {
                                    for (j = 0; j < emgCtrl.BlockSize; j++)
                                    {
                                        if (emgCtrl.EMGBuffer[i + j] != 0)
                                        {
                                            AllData = true;
                                            f.WriteLine(((n - i) / emgCtrl.BlockSize) + " lines and " + emgCtrl.BlockSize + " bytes, " + emgCtrl.BlockTime + "[ms] per line");
                                            break;
                                        }
                                    }
                                }

                                if (AllData)
                                {
                                    // Writes BlockSize - 1 comma-terminated values; the loop
                                    // leaves j at BlockSize - 1, so the next line ends the row
                                    // with the last value.
                                    for (j = 0; j < emgCtrl.BlockSize - 1; j++)
                                        f.Write(emgCtrl.EMGBuffer[i + j] + ",");

                                    f.WriteLine(emgCtrl.EMGBuffer[i + j]);
                                }
                                i += emgCtrl.BlockSize;
                            }
                        }
                    }
                }
                f.Close();
            }

            catch (Exception)
            {
                errCode = ErrorCode.FileFormatNotMatch;
            }
        }

        /// <summary>
        /// Each section is an int length, the same length again, a one-character tag ('I' for the
        /// serialized table, 'E' for the EMG buffer) and then the payload. An empty section is a
        /// lone 0, and the file ends with -1. A 100-byte table and no buffer gives 100, 100, 'I',
        /// data, 0, -1.
        /// </summary>
        private void DoExport(byte[] data)
        {
            try
            {
                int len = 0;
                BinaryWriter f = new BinaryWriter(
                    System.IO.File.Open(file.FileName, FileMode.Create));

                len = 0;
                if (data != null)
                    len = data.Length;

                f.Write(len);
                if (len > 0)
                {
                    f.Write(len);

                    f.Write('I');
                    f.Write(data);
                }

                len = 0;
                if (emgCtrl != null)
                {
                    if (emgCtrl.EMGBuffer != null)
                        len = emgCtrl.EMGBuffer.Length;
                }

                f.Write(len);
                if (len > 0)
                {
                    f.Write(len);

                    f.Write('E');
                    f.Write(emgCtrl.EMGBuffer);
                }

                len = -1;
                f.Write(len);

                f.Close();
            }
            catch(Exception)
            {
                errCode = ErrorCode.FileFormatNotMatch;
            }
        }
    }
}
