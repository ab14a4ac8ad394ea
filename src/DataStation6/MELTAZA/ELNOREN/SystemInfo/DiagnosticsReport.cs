/*
 * Builds a plain-text diagnostics report and puts it on the clipboard. The report has three parts:
 * process and machine environment values, a listing of every file under an install root with its
 * version and creation time, and the full text of the .config files found under the machine-wide
 * and per-user application data folders. Each part is built on first access by a lazily cached
 * StringBuilder property. CopyInfoToClipboard joins the three parts in a fixed order. File
 * versions come from ReflectionTools first and fall back to the native Win32 version resource. The
 * OS name comes from a series of VerifyVersionInfo checks.
 */
using MELTAZA.ELNOREN.ObmeDexLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Windows;

namespace MELTAZA.ELNOREN.SystemInfo
{
    public class DiagnosticsReport
    {
        /// <summary>
        /// Cache for LoadConfiguration's output; it stays null until Configuration is first read,
        /// and is never rebuilt after that.
        /// </summary>
        private StringBuilder configuration;
        private StringBuilder environmentInfo;
        private string obRootFolder;
        /// <summary>
        /// Cache for the install-folder listing built by FrameworkInfo, filled on first read of
        /// EvvoDorFrameworkInfo.
        /// </summary>
        private StringBuilder evvoDorFrameworkInfo;

        /// <summary>
        /// Copies a file's whole version resource into a caller-allocated buffer whose size comes
        /// from GetFileVersionInfoSize.
        /// </summary>
        [DllImport("version.dll")]
        private static extern bool GetFileVersionInfo(string filename, uint handle, uint len,
            IntPtr buffer);

        [DllImport("version.dll")]
        private static extern uint GetFileVersionInfoSize(string filename, out uint handle);

        /// <summary>
        /// With the sub-block "\" this points into the buffer at the fixed-size version block that
        /// CppFileVersionInfo reads.
        /// </summary>
        [DllImport("version.dll")]
        private static extern bool VerQueryValue(IntPtr buffer, string subblock, out IntPtr blockbuffer, out int len);

        /// <summary>
        /// Each call adds one field's comparison to the condition mask and returns the updated
        /// mask, so calls are chained.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern ulong VerSetConditionMask(ulong dwlConditionMask, uint dwTypeBitMask,
           byte dwConditionMask);

        [DllImport("kernel32.dll")]
        private static extern bool VerifyVersionInfo([In] ref OsVersionInfoEx lpVersionInfo,
            uint dwTypeMask, ulong dwlConditionMask);

        public DiagnosticsReport()
        {
            this.OBRootFolder = DiagnosticsReport.EvvoDorRootFolder();
        }

        public DiagnosticsReport(string obRootFolder)
        {
            this.OBRootFolder = obRootFolder;
        }

        public StringBuilder Configuration
        {
            get
            {
                if (this.configuration == null)
                {
                    this.configuration = this.LoadConfiguration();
                }
                return this.configuration;
            }
        }

        public StringBuilder EnvironmentInfo
        {
            get
            {
                if (this.environmentInfo == null)
                {
                    this.environmentInfo = this.SystemEnvironment();
                }
                return this.environmentInfo;
            }
        }

        public string OBRootFolder
        {
            get
            {
                // A null or empty value falls back to the default root, so assigning "" gives the
                // same result as never setting the folder.
                if (string.IsNullOrEmpty(this.obRootFolder))
                {
                    this.obRootFolder = DiagnosticsReport.EvvoDorRootFolder();
                }
                return this.obRootFolder;
            }
            set
            {
                this.obRootFolder = value;
            }
        }

        public StringBuilder EvvoDorFrameworkInfo
        {
            get
            {
                if (this.evvoDorFrameworkInfo == null)
                {
                    this.evvoDorFrameworkInfo = this.FrameworkInfo();
                }
                return this.evvoDorFrameworkInfo;
            }
        }
        /// <summary>
        /// Picks the Program Files folder that matches the process bitness: a 32-bit process on a
        /// 64-bit OS uses the x86 folder, and every other case uses ProgramFiles. The result is
        /// always that folder joined with the fixed "EvvoDor" name, whether or not it exists.
        /// </summary>
        public static string EvvoDorRootFolder()
        {
            string folder;
            if (Environment.Is64BitOperatingSystem)
            {
                if (Environment.Is64BitProcess)
                {
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                }
                else
                {
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                }
            }
            else
            {
                folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
            return Path.Combine(folder, @"EvvoDor");
        }

        /// <summary>
        /// Reading the three properties here builds any part not yet cached, and the order is
        /// environment, then file listing, then configuration. The WPF Clipboard needs to be called
        /// from an STA thread.
        /// </summary>
        public void CopyInfoToClipboard()
        {
            string data = string.Empty;
            data += this.EnvironmentInfo.ToString();
            data += this.EvvoDorFrameworkInfo.ToString();
            data += this.Configuration.ToString();
            Clipboard.SetData(DataFormats.Text, data);
        }

        /// <summary>
        /// Runs a code-access-security read demand on the file. It returns false and writes the
        /// message to the console only for SecurityException; any other exception reaches the
        /// caller.
        /// </summary>
        private static bool FileReadPermission(string fileName)
        {
            bool result = false;
            FileIOPermission permissions = new FileIOPermission(FileIOPermissionAccess.Read, fileName);
            try
            {
                permissions.Demand();
                result = true;
            }
            catch (SecurityException ex)
            {
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// The checks run from oldest to newest with no early exit, so the last true check sets the
        /// name. On a 6.1 system, the checks for 5.0 through 6.1 pass and later ones fail, which
        /// gives "Windows 7". Below 5.0 the result is empty.
        /// </summary>
        private static string WindowsVersionInfo()
        {
            string name = string.Empty;
            if (IsWindowsVersionOrGreater(5, 0, 0))
            {
                name = "Windows 2000";
            }
            if (IsWindowsVersionOrGreater(5, 1, 0))
            {
                name = "Windows XP";
            }
            if (IsWindowsVersionOrGreater(5, 2, 0))
            {
                name = "Windows XP 64-Bit Edition";
            }
            if (IsWindowsVersionOrGreater(6, 0, 0))
            {
                name = "Windows Vista";
            }
            if (IsWindowsVersionOrGreater(6, 1, 0))
            {
                name = "Windows 7";
            }
            if (IsWindowsVersionOrGreater(6, 2, 0))
            {
                name = "Windows 8";
            }
            if (IsWindowsVersionOrGreater(6, 3, 0))
            {
                name = "Windows 8.1";
            }
            if (IsWindowsVersionOrGreater(10, 0, 0))
            {
                name = "Windows 10";
            }
            return name;
        }

        private static bool IsWindowsVersionOrGreater(uint majorVersion,
            uint minorVersion, ushort servicePackMajor)
        {
            bool result = false;

            OsVersionInfoEx osVersionInfo = new OsVersionInfoEx();
            // The native function reads the struct size from this field, so it must be set before
            // the call.
            osVersionInfo.OSVersionInfoSize = (uint)Marshal.SizeOf(osVersionInfo);
            osVersionInfo.MajorVersion = majorVersion;
            osVersionInfo.MinorVersion = minorVersion;
            osVersionInfo.ServicePackMajor = servicePackMajor;
            // The three chained calls add conditions for the same three bits that are passed as
            // the type mask below, so VerifyVersionInfo compares exactly major, minor and
            // service-pack-major against the values set above.
            ulong mask = DiagnosticsReport.VerSetConditionMask(DiagnosticsReport.VerSetConditionMask(DiagnosticsReport.VerSetConditionMask(0, 2, 3), 1, 3), 32, 3);
            result = DiagnosticsReport.VerifyVersionInfo(ref osVersionInfo, 2 | 1 | 32, mask);

            return result;
        }

        /// <summary>
        /// Returns "" when the file has no version resource, when either native call fails, or when
        /// any exception is thrown; the catch discards the exception.
        /// </summary>
        private string CppFileVersionInfo(string fileName)
        {
            string value = string.Empty;
            try
            {
                uint dummy;
                uint vSize = DiagnosticsReport.GetFileVersionInfoSize(fileName, out dummy);
                if (vSize > 0)
                {
                    // Temporary staging buffer - no need to zero-init.
                    IntPtr info = Marshal.AllocHGlobal((int)vSize);
                    try
                    {
                        IntPtr verInfo;
                        int verInfoLen;
                        if (DiagnosticsReport.GetFileVersionInfo(fileName, dummy, vSize, info) &&
                            DiagnosticsReport.VerQueryValue(info, @"\", out verInfo, out verInfoLen))
                        {
                            int signature = Marshal.ReadInt32(verInfo, 8);
                            uint dwFileVersionLo = (uint)Marshal.ReadInt32(verInfo, 12);
                            uint dwFileVersionHi = (uint)((signature & 0xffff0000) >> 16);
                            uint dwFileVersionLomaj = (uint)((signature & 0x0000ffff));
                            uint dwFileVersionLomin = (dwFileVersionLo & 0xffff0000) >> 16;
                            uint dwFileVersionHibld = (dwFileVersionLo & 0x0000ffff);
                            value = dwFileVersionHi + "." + dwFileVersionLomaj + "." + dwFileVersionLomin + "." + dwFileVersionHibld;
                        }
                    }
                    finally
                    {
                        // Freed in finally so the unmanaged buffer is released even when a query
                        // or read throws.
                        Marshal.FreeHGlobal(info);
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
            return value;
        }
        private string FileCreatedInfo(string fileName)
        {
            string value = string.Empty;
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                FileInfo fileInfo = new FileInfo(fileName);
                // The invariant culture keeps the date format the same whatever the machine's
                // locale.
                value = fileInfo.CreationTime.ToString(CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>
        /// Only .DLL, .EXE and .OCX files get a version, matched case-insensitively, and all others
        /// give "". The managed assembly version is tried first, and the native resource is used
        /// only when that comes back null or empty.
        /// </summary>
        private string FileVersionInfo(string fileName)
        {
            string value = string.Empty;
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                string extension = Path.GetExtension(fileName).ToUpper();
                if (string.Compare(extension, ".DLL", StringComparison.OrdinalIgnoreCase) == 0 ||
                   string.Compare(extension, ".EXE", StringComparison.OrdinalIgnoreCase) == 0 ||
                   string.Compare(extension, ".OCX", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    value = ReflectionTools.AssemblyVersion(fileName);
                    if (string.IsNullOrEmpty(value))
                    {
                        value = this.CppFileVersionInfo(fileName);
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Searches recursively. It returns null, not an empty list, when the path is empty or the
        /// folder does not exist, so every caller must check for null.
        /// </summary>
        private List<string> Files(string rootFolder, string searchPattern)
        {
            List<string> files = null;
            if (!string.IsNullOrEmpty(rootFolder) && Directory.Exists(rootFolder))
            {
                files = new List<string>(Directory.GetFiles(rootFolder, searchPattern, SearchOption.AllDirectories));
            }
            return files;
        }

        /// <summary>
        /// Writes one line per readable file as "path|version|created". Empty fields keep their
        /// separators, so a .txt file gives "path||date".
        /// </summary>
        private StringBuilder FrameworkInfo()
        {
            StringBuilder information = new StringBuilder();
            List<string> files = this.Files(this.OBRootFolder, @"*.*");
            if (files != null)
            {
                foreach (string fileName in files)
                {
                    if (FileReadPermission(fileName))
                    {
                        string now = fileName;
                        string version = this.FileVersionInfo(fileName);
                        now += "|" + version;
                        string created = this.FileCreatedInfo(fileName);
                        now += "|" + created;
                        information.AppendLine(now);
                    }
                }
            }
            return information;
        }

        /// <summary>
        /// Gathers *.config files from the machine-wide folder first, then from the per-user
        /// roaming folder. Each non-empty file adds a blank line, its path and then its full text.
        /// Empty files, and files that fail to read, are left out with no trace.
        /// </summary>
        private StringBuilder LoadConfiguration()
        {
            StringBuilder information = new StringBuilder();
            string localAppDataFolder = Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.CommonApplicationData), "EvvoDor");
            string roamingAppDataFolder = Path.Combine(Environment.GetFolderPath(
               Environment.SpecialFolder.ApplicationData), "EvvoDor");
            List<string> configFiles = new List<string>();
            List<string> localConfigFiles = this.Files(localAppDataFolder, @"*.config");
            List<string> roamingConfigFiles = this.Files(roamingAppDataFolder, @"*.config");
            if (localConfigFiles != null && localConfigFiles.Count > 0)
            {
                configFiles.AddRange(localConfigFiles);
            }
            if (roamingConfigFiles != null && roamingConfigFiles.Count > 0)
            {
                configFiles.AddRange(roamingConfigFiles);
            }
            foreach (string fileName in configFiles)
            {
                try
                {
                    string configContent = File.ReadAllText(fileName);
                    if (!string.IsNullOrEmpty(configContent))
                    {
                        information.AppendLine();
                        information.AppendLine(fileName);
                        information.AppendLine(configContent);
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
            return information;
        }
        /// <summary>
        /// Writes one "Label: value" line per entry. OS Name comes from the VerifyVersionInfo
        /// checks, while OS Version is the runtime's own version string.
        /// </summary>
        private StringBuilder SystemEnvironment()
        {
            StringBuilder information = new StringBuilder();
            information.AppendLine("CommandLine: " + Environment.CommandLine);
            information.AppendLine("CurrentDirectory: " + Environment.CurrentDirectory);
            information.AppendLine("Is64BitOperatingSystem: " + Environment.Is64BitOperatingSystem.ToString());
            information.AppendLine("Is64BitProcess: " + Environment.Is64BitProcess.ToString());
            information.AppendLine("MachineName: " + Environment.MachineName);
            information.AppendLine("ProcessorCount: " + Environment.ProcessorCount);
            information.AppendLine("SystemDirectory: " + Environment.SystemDirectory);
            information.AppendLine("SystemPageSize: " + Environment.SystemPageSize);
            information.AppendLine("UserDomainName: " + Environment.UserDomainName);
            information.AppendLine("UserInteractive: " + Environment.UserInteractive.ToString());
            information.AppendLine("UserName: " + Environment.UserName);
            information.AppendLine("Version: " + Environment.Version);
            information.AppendLine("WorkingSet: " + Environment.WorkingSet);
            information.AppendLine("CommandLine: " + Environment.SystemDirectory);
            information.AppendLine("OS Name: " + DiagnosticsReport.WindowsVersionInfo());
            information.AppendLine("OS Version: " + Environment.OSVersion.VersionString);

            return information;
        }

#pragma warning disable CS0169, CS0649
        /// <summary>
        /// Managed copy of the native OSVERSIONINFOEX passed by ref to VerifyVersionInfo, so the
        /// field order and sizes must match the native layout. The readonly fields are never
        /// assigned in managed code and only fill out the layout, which is why the unused and
        /// unassigned warnings are turned off around it.
        /// </summary>
        private struct OsVersionInfoEx
        {
            public uint OSVersionInfoSize;

            public uint MajorVersion;

            public uint MinorVersion;

            public readonly uint BuildNumber;

            public readonly uint PlatformId;

            /// <summary>
            /// Fixed 128-character inline buffer, so the marshalled struct size matches what
            /// OSVersionInfoSize reports.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public readonly string CSDVersion;

            public ushort ServicePackMajor;

            public readonly ushort ServicePackMinor;

            public readonly ushort SuiteMask;

            public readonly byte ProductType;

            public readonly byte Reserved;
        }
    }
#pragma warning restore CS0169, CS0649
}
