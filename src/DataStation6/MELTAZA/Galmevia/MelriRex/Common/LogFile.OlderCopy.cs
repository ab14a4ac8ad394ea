/*
 * Defines baud rate, connection type and connection method enumerations, and a logger that writes
 * timestamped lines to a text file only when the current user's registry value LogControl matches
 * a fixed byte sequence. The base LogFile creates a new file per instance, named with its creation
 * time and a source tag. StdLogFile keeps one shared instance that appends to a single file,
 * flushes it on a five-second Windows Forms timer and trims the file when closed. Both pick the
 * folder through GetLogFilePath. When logging is off or the file cannot be opened, the writer
 * stays null and Log writes nothing.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MELTAZA.Galmevia.MelriRex.Common
{
    /// <summary>
    /// Each member's value equals its bit rate, so a cast gives the number directly, e.g.
    /// (int)BaudRates.Baud_57600 is 57600.
    /// </summary>
    public enum BaudRates
    {
        Baud_9600 = 9600,
        Baud_19200 = 19200,
        Baud_38400 = 38400,
        Baud_57600 = 57600,
        Baud_115200 = 115200
    }

    /// <summary>Connection types for ElreLix.</summary>
    public enum ConnectionType
    {
        /// <summary>Connection over USB virtual com port or RS232</summary>
        UsbLwl,

        /// <summary>Connecten over Bluetooth</summary>
        Bluetooth,
    }

    /// <summary>Method for finding of communication channel</summary>
    public enum ConnectionMethod
    {
        /// <summary>Connection over basic settings</summary>
        Manual,

        /// <summary>Automatic connection, hthe settings are irrelevant</summary>
        Automatic,

        /// <summary>Device based: Could be evolution and the tablet</summary>
        Fixed,
    }

    /// <summary>Provides logging functionality.
    /// The default logfile name is MelriRexLog_hh_mm_ss_source.log. The file 
    /// is saved to C:\ProgramData\MelriRex on Vista or later, otherwise to the location
    /// of the application.
    /// Logging is only active if the registry value LogControl holds the control bytes.</summary>
    public class LogFile : IDisposable
    {
        const String FILE_NAME = "MelriRexLog_";
        const String VISTA_FILE_LOCATION = @"C:\ProgramData\MelriRex";
        const String VISTA_DEFAULT_DRIVE = @"C:\";

        /// <summary>
        /// Writer and stream stay null when logging is off or opening failed; Log, Close and Flush
        /// test writer for null, so a disabled logger ignores calls.
        /// </summary>
        protected TextWriter writer;
        protected FileStream stream;
        /// <summary>
        /// Full path of the log file, set only when logging is activated; StdLogFile.Delete and
        /// LimitFileSize return early while it is null.
        /// </summary>
        protected String filename;
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that IsLoggingActivated opens.
        /// </summary>
        String regLocation = @"Software\EvvoDorAT\MelriRex";


        /// <summary>Creates default logfile.</summary>
        public LogFile(String source)
        {
            lock (this)
            {
                try
                {
                    if (IsLoggingActivated)
                    {
                        DateTime today = DateTime.Now;
                        // The file name holds the creation time and source, e.g. 9:05:03 with
                        // source "Com" gives MelriRexLog_09_05_03_Com.log. FileMode.Create
                        // overwrites a file of the same name.
                        filename = GetLogFilePath() + "\\" + FILE_NAME + String.Format("{0:d2}_{1:d2}_{2:d2}", today.Hour, today.Minute, today.Second) + "_" + source + ".log";
                        stream = new FileStream(filename, FileMode.Create);
                        writer = new StreamWriter(stream);
                    }
                    else
                    {
                        stream = null;
                        writer = null;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // A missing permission or a failing open or folder creation leaves the logger
                    // disabled instead of letting the exception leave the constructor.
                    stream = null;
                    writer = null;
                }
                catch (IOException)
                {
                    stream = null;
                    writer = null;
                }
            }
        }

        /// <summary>Constructor without initialising the member variables</summary>
        protected LogFile()
        {
        }

        /// <summary>Checks the registry value LogControl for activation of logging functionality</summary>
        protected Boolean IsLoggingActivated
        {
            get
            {
                Boolean isActivated = false;
                // MAGIX detction in Registry
                Byte[] controlByte = { 0x00, 0xAA, 0x55, 0x44, 0x11, 0xEE, 0x5A, 0xA5 };

                // CreateSubKey opens the key or creates it empty, so on a first run there is no
                // LogControl value and logging stays off.
                RegistryKey reg = (Microsoft.Win32.Registry.CurrentUser).CreateSubKey(regLocation);

                // A missing value gives null, which the is-test below rejects; a value stored with
                // another registry type would make this cast throw.
                byte[] cval = (byte[])reg.GetValue("LogControl");

                if (cval is byte[])
                {
                    // Logging turns on only for an exact match: equal length and every byte equal
                    // in order; the first differing byte ends the loop.
                    if (cval.Length == controlByte.Length)
                    {
                        Boolean cont = true;
                        for (int idx = 0; idx != cval.Length; idx++)
                        {
                            if (cval[idx] != controlByte[idx])
                            {
                                cont = false;
                                break;
                            }
                        }

                        if(cont)
                        {
                            isActivated = true;
                        }
                    }
                }
                return isActivated;
            }
        }

        /// <summary>Logs given text into the Logfile without flushing the buffer.</summary>
        public void Log(String text, bool crlf, bool live)
        {
            // Text goes into the StreamWriter buffer and reaches disk only on Flush, Close or when
            // the buffer fills.
            lock (this)
            {
                if (writer != null)
                {
                    String logString;
                    DateTime now = DateTime.Now;

                    // {0:T} is the culture's long time pattern followed by three-digit
                    // milliseconds, e.g. "14:07:09,042:  text" at 42 ms past that second where the
                    // pattern is HH:mm:ss.
                    logString = String.Format("{0:T},{1}:  {2}", now, now.Millisecond.ToString("d3"), text);

                    // Without crlf no line break follows, so the next entry continues the same
                    // line with its own timestamp.
                    if (crlf)
                    {
                        writer.WriteLine(logString);
                    }
                    else
                    {
                        writer.Write(logString);
                    }
                }
            }
        }
        public void Log(String text)
        {
            Log(text, true, true);
        }
        public void Log(String text, bool crlf)
        {
            Log(text, crlf, true);
        }
        /// <summary>
        /// Each byte is right-aligned in three characters plus a space, e.g. text "Rx" with bytes
        /// {1, 200} logs "Rx:   1 200 ".
        /// </summary>
        public void Log(String text, Byte[] data)
        {
            String logString = text + ": ";
            for (int i = 0; i < data.Length; i++)
            {
                logString += String.Format("{0,3} ", data[i]);
            }
            Log(logString);
        }
        /// <summary>Logs the first column of a matrix</summary>
        public void Log(String text, Double[,] data)
        {
            Byte[] d = new Byte[data.GetLength(0)];
            for (int i = 0; i < data.GetLength(0); i++)
            {
                // Only column 0 is read, and the cast to Byte drops the fraction, e.g. 3.9 logs as
                // 3.
                d[i] = (Byte)data[i, 0];
            }
            Log(text, d);
        }

        protected bool IsOsVistaOrLater()
        {
            bool isVista = false;
            // Windows Vista and later report a major version of 6 or more.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                isVista = true;
            }
            return isVista;
        }

        /// <summary>
        /// Uses the fixed ProgramData folder when the OS is Vista or later and the C: root exists,
        /// creating the folder if needed; otherwise the executable's folder. A failing Create
        /// throws out of here into the constructors' catch blocks.
        /// </summary>
        protected String GetLogFilePath()
        {
            String logPath;
            if (IsOsVistaOrLater())
            {
                // check existence of c:\
                DirectoryInfo dirInfo;
                dirInfo = new DirectoryInfo(VISTA_DEFAULT_DRIVE);
                if (dirInfo.Exists)
                {
                    dirInfo = new DirectoryInfo(VISTA_FILE_LOCATION);
                    if (!dirInfo.Exists)
                    {
                        dirInfo.Create();
                    }
                    logPath = VISTA_FILE_LOCATION;
                }
                else
                {
                    logPath = Application.StartupPath;
                }
            }
            else
            {
                logPath = Application.StartupPath;
            }
            String userLogPath = Application.UserAppDataPath;
            return logPath;
        }

        public void Close()
        {
            lock (this)
            {
                if (writer != null)
                {
                    // Closing the writer writes out buffered text and closes the stream it wraps;
                    // nulling it makes later Log calls and a second Close do nothing.
                    writer.Close();
                    writer = null;
                }
            }
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>Provides a std logfile that is created in the log file directory</summary>
    public class StdLogFile : LogFile
    {
        const String STD_FILE_NAME = "MelriRexLog.log";
        /// <summary>
        /// Compared by LimitFileSize with the file length in bytes; 5242880 bytes is 5 MiB.
        /// </summary>
        const int STD_LOG_FILE_SIZE_KB = 5242880;

        /// <summary>
        /// This is the Windows Forms timer, so Tick runs only while the owning thread pumps
        /// messages.
        /// </summary>
        Timer flushTimer;

        /// <summary>Creates a standard logfile.</summary>
        private StdLogFile(String fname)
        {
            try
            {
                if (IsLoggingActivated)
                {
                    filename = GetLogFilePath() + "\\" + STD_FILE_NAME;
                    // FileMode.Append keeps text from earlier sessions and creates the file when
                    // it is missing.
                    stream = new FileStream(filename, FileMode.Append);
                    writer = new StreamWriter(stream);

                    flushTimer = new Timer();
                    // Flushing every 5000 ms limits how much buffered text is lost if the process
                    // ends without Close.
                    flushTimer.Interval = 5000;
                    flushTimer.Tick += new EventHandler(flushTimer_Tick);
                    flushTimer.Enabled = true;
                }
                else
                {
                    stream = null;
                    writer = null;
                }
            }
            catch (UnauthorizedAccessException)
            {
                stream = null;
                writer = null;
            }
            catch (IOException)
            {
                stream = null;
                writer = null;
            }
        }

        void flushTimer_Tick(object sender, EventArgs e)
        {
            // Flushes the shared instance; once Close has set stdLogFile to null, ticks do
            // nothing.
            if (stdLogFile != null)
            {
                stdLogFile.Flush();
            }
        }

        /// <summary>Get StdLogFile</summary>
        public static StdLogFile LogFile
        {
            get
            {
                return GetStdLogFile();
            }
        }

        /// <summary>
        /// Shared instance, created on first request and cleared by Close so the next request opens
        /// the file again.
        /// </summary>
        static StdLogFile stdLogFile;

        public static StdLogFile GetStdLogFile()
        {
            // The same object is returned until Close, so one built while logging was off stays
            // disabled until then.
            if (stdLogFile != null)
            {
                return stdLogFile;
            }
            else
            {
                stdLogFile = new StdLogFile(STD_FILE_NAME);
                return stdLogFile;
            }
        }

        /// <summary>Closes the logfile</summary>
        public new void Close()
        {
            lock (this)
            {
                // Order matters: base.Close writes out and releases the file before LimitFileSize
                // reopens it for trimming.
                base.Close();
                LimitFileSize(filename);
                stdLogFile = null;
            }
        }

        /// <summary>Deletes the logfile</summary>
        public void Delete()
        {
            lock (this)
            {
                // A logger that never activated has no file name, so nothing is closed or deleted.
                if (filename == null)
                {
                    return;
                }
                // Closing first releases the handle the writer's stream holds on the file.
                Close();
                FileInfo fi = new FileInfo(filename);
                if(fi != null)
                {
                    fi.Delete();
                }
            }
        }

        /// <summary>Closes the logfile</summary>
        new public void Dispose()
        {
            // These members hide rather than override, so a call through a LogFile or IDisposable
            // reference, such as a using block, runs only the base Close, without trimming or
            // clearing the shared instance.
            Close();
        }

        /// <summary>Make sure, that the std log file is not larger than 
        /// specified inn STD_LOG_FILE_SIZE_KB</summary>
        protected void LimitFileSize(String fname)
        {
            if (fname == null)
            {
                return;
            }

            FileInfo fileInfo = new FileInfo(filename);
            // Only a file longer than the limit is rewritten to its last 5242880 bytes, e.g. a
            // 5300000-byte ASCII file loses its first 57120 bytes.
            if (fileInfo.Length > STD_LOG_FILE_SIZE_KB)
            {

                FileStream fileStream = new FileStream(filename, FileMode.Open);

                TextReader textReader = new StreamReader(fileStream);
                String content = textReader.ReadToEnd();

                // Encoding.ASCII turns each non-ASCII character into '?', so for plain ASCII log
                // text the byte count matches the file length.
                Byte[] bytes = Encoding.ASCII.GetBytes(content);
                fileStream.Close();

                // The reading stream is closed first; FileMode.Create then truncates the file
                // before the tail is written back.
                FileStream fs = new FileStream(filename, FileMode.Create);
                int keep = Math.Min(bytes.Length, STD_LOG_FILE_SIZE_KB);
                fs.Write(bytes, bytes.Length - keep, keep);
                fs.Close();
            }
        }

        /// <summary>Flush the stream</summary>
        protected void Flush()
        {
            // Locks the same instance as Log, so a timer flush never interleaves with a write.
            lock (this)
            {
                if (writer != null)
                {
                    writer.Flush();
                }
            }
        }
    }
}
