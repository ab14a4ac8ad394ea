using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using MELTAZA.ELNOREN.Tools;

namespace UpdateCheckerManager
{
    /// <summary>
    /// Starts and stops the update checker program EvvoDorUpdateChecker.exe, which the build puts
    /// beside DataStation6.exe. A running update checker is reused, not started twice.
    /// </summary>
    public class Starter
    {
        public const string ProcessName = "EvvoDorUpdateChecker";

        private Process process;

        public static string ProgramPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProcessName + ".exe"); }
        }

        /// <summary>
        /// Starts the update checker in the background; it decides itself whether a check is due.
        /// </summary>
        public void StartProcess()
        {
            Task.Run(() =>
            {
                try
                {
                    StartProcessSync(string.Empty);
                }
                catch (Exception ex)
                {
                    OBLogger.WriteOBLog("Update Checker", "Start failed: " + ex.Message, 1);
                }
            });
        }

        /// <summary>
        /// Starts the update checker with the given arguments ("userstart": the user asked, so it
        /// checks now) and returns once it runs.
        /// </summary>
        public void StartProcessSync(string arguments)
        {
            process = Process.GetProcessesByName(ProcessName).FirstOrDefault();
            if (process == null)
            {
                process = Process.Start(new ProcessStartInfo(ProgramPath, arguments) { UseShellExecute = false });
            }
        }

        public void BringToFront()
        {
            if (process != null && !process.HasExited && process.MainWindowHandle != IntPtr.Zero)
            {
                SetForegroundWindow(process.MainWindowHandle);
            }
        }

        /// <summary>
        /// Asks every process of that name to close its main window, and ends those without one.
        /// </summary>
        public static void CloseProcess(string processName)
        {
            foreach (var p in Process.GetProcessesByName(processName))
            {
                if (!p.CloseMainWindow())
                {
                    p.Kill();
                }
            }
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
