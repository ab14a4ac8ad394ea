/*
 * Writes timestamped text lines to a log file, but only when a registry switch under the current
 * user turns logging on. The public constructor picks a folder through GetLogFilePath, creates a
 * new file named by the time of day and a source tag, and wraps it in a StreamWriter. Every Log
 * overload ends in Log(text, crlf, live), and Close releases the writer. A null writer means "not
 * logging": it comes from a disabled switch or a failed open, and it turns each later Log call
 * into a no-op.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MELTAZA.Galmevia.MelriRex.Common
{
    public class LogFile : IDisposable
    {
        private const string FILE_NAME = "MelriRexLog_";

        /// <summary>
        /// Null whenever logging is off or the file could not be opened; Log and Close test it
        /// before use.
        /// </summary>
        protected TextWriter writer;
        protected FileStream stream;
        protected string filename;
        private string regLocation = @"Software\EvvoDorAT\MelriRex";

        private const string VISTA_FILE_LOCATION = @"C:\ProgramData\MelriRex";
        private const string VISTA_DEFAULT_DRIVE = @"C:\";

        public LogFile(string source)
        {
            lock (this)
            {
                try
                {
                    // Reads the registry each time a logger is built, so a change to the switch
                    // takes effect for loggers created afterwards.
                    if (this.IsLoggingActivated)
                    {
                        DateTime now = DateTime.Now;
                        // Example: at 14:05:09 with source "Bt" the name ends in
                        // "\MelriRexLog_14_05_09_Bt.log"; two loggers with the same source created
                        // in the same second get the same name.
                        this.filename = this.GetLogFilePath() + "\\MelriRexLog_" + string.Format("{0:d2}_{1:d2}_{2:d2}", now.Hour, now.Minute, now.Second) + "_" + source + ".log";
                        // FileMode.Create truncates an existing file of that name instead of
                        // failing.
                        this.stream = new FileStream(this.filename, FileMode.Create);
                        this.writer = new StreamWriter(this.stream);
                    }
                    else
                    {
                        this.stream = null;
                        this.writer = null;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    this.stream = null;
                    this.writer = null;
                }
                catch (IOException)
                {
                    this.stream = null;
                    this.writer = null;
                }
            }
        }

        /// <summary>
        /// Lets subclasses such as StdLogFile open their own file without creating a per-source
        /// file here.
        /// </summary>
        protected LogFile() { }

        protected bool IsLoggingActivated
        {
            get
            {
                bool isActivated = false;
                byte[] compareKey = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                RegistryKey regBase = Registry.CurrentUser;
                // CreateSubKey opens the key and creates it first if it is missing, so GetValue
                // always has a key to read.
                RegistryKey regKey = regBase.CreateSubKey(this.regLocation);

                byte[] regData = (byte[])regKey.GetValue("LogControl");

                // Logging counts as active only when the LogControl value is a byte array with the
                // same length as compareKey and equal to it byte for byte; a missing value gives
                // null and leaves logging off.
                if ((regData != null) && (regData.Length == compareKey.Length))
                {
                    bool isMatch = true;
                    for (int i = 0; i < regData.Length; i++)
                    {
                        if (regData[i] != compareKey[i])
                        {
                            isMatch = false;
                            break;
                        }
                    }
                    if (isMatch == true)
                    {
                        isActivated = true;
                    }
                }

                return isActivated;
            }
        }

        public void Log(string text, bool crlf, bool live)
        {
            lock (this)
            {
                if (writer != null)
                {
                    DateTime now = DateTime.Now;
                    // "T" is the long time pattern of the current culture, followed by three-digit
                    // milliseconds, e.g. "14:05:09,042:  hello".
                    string prefix = string.Format("{0:T},{1}:  {2}", now, now.Millisecond.ToString("d3"), text);
                    if (crlf)
                    {
                        writer.WriteLine(prefix);
                    }
                    else
                    {
                        // Without a line break, the next entry starts on the same line right after
                        // this one.
                        writer.Write(prefix);
                    }
                }
            }
        }

        public void Log(string text)
        {
            Log(text, true, true);
        }

        public void Log(string text, bool crlf)
        {
            Log(text, crlf, true);
        }

        public void Log(string text, byte[] data)
        {
            string dataString = text + ": ";

            for (int i = 0; i < data.Length; i++)
            {
                // Each byte is right-aligned in three characters and followed by a space, e.g.
                // label and {5, 255} give "label:   5 255 ".
                dataString += string.Format("{0,3} ", data[i]);
            }
            Log(dataString, true, true);
        }

        public void Log(string text, double[,] data)
        {
            // Only the first column of each row is logged, and each value is converted to a byte
            // before being formatted like a byte array.
            byte[] da = new byte[data.GetLength(0)];
            for (int i = 0; i < data.GetLength(0); i++)
            {
                da[i] = (byte)data[i, 0];
            }
            Log(text, da);
        }

        public void Close()
        {
            lock (this)
            {
                if (writer != null)
                {
                    // Closing the StreamWriter also closes the FileStream under it.
                    writer.Close();
                    // Clearing the writer makes later Log calls no-ops and a second Close
                    // harmless.
                    writer = null;
                }
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Gibt zurück, ob es sich um Vista bzw. neuere Versionen handelt
        /// </summary>
        protected bool IsOsVistaOrLater()
        {
            bool vista = false;

            // Major version 6 and above counts as Vista or later.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                vista = true;
            }

            return vista;
        }

        /// <summary>
        /// Gibt den in Abhängigkeit des OS Standard-Log file Speicherpfad zurück bzw legt diesen an.
        /// 
        /// Bsp: XP - Application.StartupPath
        /// Vista/7 - C:\\ProgramData\\MelriRex
        /// </summary>
        protected string GetLogFilePath()
        {
            string path = "";

            if (IsOsVistaOrLater())
            {
                // Vista/7/8 kein Schreiberechten auf Startup-Folder -> sondern auf Datenordner für die App
                DirectoryInfo checkFolder = new DirectoryInfo(VISTA_DEFAULT_DRIVE);

                // prüfen ob C existiert (bei manchen VM-Installation nicht der Fall)
                if (checkFolder.Exists)
                {
                    // Used only after the check above finds drive C:, so the folder can be created
                    // on that drive.
                    checkFolder = new DirectoryInfo(VISTA_FILE_LOCATION);

                    // prüfen ob es den MelriRex-Ordner gibt, falls nicht anlegen
                    if (!checkFolder.Exists)
                    {
                        checkFolder.Create();
                    }

                    // Vista spezifisches Logfile Verzeichnis
                    path = VISTA_FILE_LOCATION;
                }
                else
                {
                    // Without a C: drive the log falls back to the application's startup folder.
                    path = Application.StartupPath;
                }
            }
            else
            {
                // XP Standard-Variante beibehalten
                path = Application.StartupPath;
            }

            return path;
        }
    }
}
