/*
 * Gathers a snapshot of the machine for a support report: OS and .NET versions, languages, region,
 * screens, system drive, memory, processor, and an identifier kept in a local config file. Nothing
 * is filled until Initialize runs. Initialize calls each collector in turn, drawing on the
 * environment, CultureInfo, the registry, WMI, the file system and DeviceSpecificInfo. The public
 * setters and the parameterless constructor let XmlSerializer write and read the object inside a
 * SupportReport. GetObGuid may write to a config file when it finds no usable identifier, so
 * Initialize can change files on disk.
 */
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;

namespace BrivoRix
{
    [Serializable]
    public class OsInfo
    {
        /// <summary>
        /// Registry path under HKLM whose v-prefixed subkeys describe the installed .NET Framework
        /// versions.
        /// </summary>
        private const string NET_FRAMEWORK = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";

        public OsInfo()
        {
        }

        public string ClientAppVersion { get; set; }

        public string Device { get; set; }

        public string HdSize { get; set; }

        public bool Is64BitOs { get; set; }

        public string NetFramework { get; set; }

        public string ObGuid { get; set; }

        public string OsVersion { get; set; }

        public string Ram { get; set; }

        public string Screen { get; set; }

        public int ScreenCount { get; set; }

        public string SystemLanguage { get; set; }

        public string Temp { get; set; }

        public string UserLanguage { get; set; }

        public string Region { get; set; }

        public string Scaling { get; set; }

        public string ScreenDimension { get; set; }

        /// <summary>
        /// Fills every property except ClientAppVersion and Temp, which the caller sets; failures
        /// in collectors that have no catch, such as WMI, registry or file errors, propagate out of
        /// this call.
        /// </summary>
        public void Initialize()
        {
            Is64BitOs = Environment.Is64BitOperatingSystem;
            OsVersion = Environment.OSVersion.ToString();
            NetFramework = GetVersionFromRegistry();
            // InstalledUICulture is the language of the installed OS and CurrentUICulture the
            // user's; both are given as three-letter ISO codes such as "eng" or "deu".
            SystemLanguage = CultureInfo.InstalledUICulture.ThreeLetterISOLanguageName;
            UserLanguage = CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;
            Screen = GetScreen();
            ScreenCount = MonitorCount();
            HdSize = GetHdSize();
            Ram = GetRam();
            Device = GetDevice();
            ObGuid = GetObGuid();
            Region = RegionInfo.CurrentRegion.EnglishName;
            Scaling = DeviceSpecificInfo.GetScaleFactorPrimaryDisplay();
            ScreenDimension = DeviceSpecificInfo.GetScreenSize();
        }
        /// <summary>
        /// Returns the key's Version value when it has one, with the name matched
        /// case-insensitively; otherwise it recurses into every subkey and appends each non-empty
        /// result directly, with no separator. For example, a key whose subkeys Client and Full
        /// both hold 4.8 gives "4.84.8". A null key gives an empty string.
        /// </summary>
        private static string FindVersion(RegistryKey versionKey)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (versionKey != null)
            {
                var valueName = versionKey.GetValueNames().FirstOrDefault(x => string.Compare("Version", (string)x, StringComparison.OrdinalIgnoreCase) == 0);
                if (valueName != null)
                {
                    stringBuilder.Append(versionKey.GetValue(valueName, "") as string);
                }
                else
                {
                    var subKeyNames = versionKey.GetSubKeyNames();
                    foreach (var subKeyName in subKeyNames)
                    {
                        var version = FindVersion(versionKey.OpenSubKey(subKeyName));
                        if (!string.IsNullOrEmpty(version))
                        {
                            stringBuilder.Append(version);
                        }
                    }
                }
            }
            return stringBuilder.ToString();
        }

        private static string GetVersionFromRegistry()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Opens the 32-bit registry view whatever the bitness of the process, so the same hive
            // branch is read either way.
            using (var ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(NET_FRAMEWORK))
            {
                if (ndpKey != null)
                {
                    var subKeyNames = ndpKey.GetSubKeyNames();
                    foreach (var subKeyName in subKeyNames)
                    {
                        // Only subkeys starting with a lower-case "v" are read, and their results
                        // are joined with " | ", e.g. "2.0.1 | 4.8.1".
                        if (subKeyName.StartsWith("v"))
                        {
                            var version = FindVersion(ndpKey.OpenSubKey(subKeyName));
                            if (!string.IsNullOrEmpty(version))
                            {
                                if (stringBuilder.Length > 0)
                                {
                                    stringBuilder.Append(" | " + version);
                                }
                                else
                                {
                                    stringBuilder.Append(version);
                                }
                            }
                        }
                    }
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Concatenates the Name of every Win32_Processor instance with no separator; WMI reports
        /// one instance per physical processor.
        /// </summary>
        private string GetDevice()
        {
            StringBuilder stringBuilder = new StringBuilder();
            ManagementClass mgmtClassCpu = new ManagementClass("Win32_Processor");
            foreach (ManagementBaseObject mgntBaseObj in mgmtClassCpu.GetInstances())
            {
                ManagementObject mgntObj = mgntBaseObj as ManagementObject;
                if (mgntObj != null)
                {
                    stringBuilder.Append($"{mgntObj["Name"]}");
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reports only the fixed drive holding the system directory, as "root,total bytes,free
        /// bytes", e.g. "C:\,512110190592,120034123776"; the free figure is what the current user
        /// may use.
        /// </summary>
        private string GetHdSize()
        {
            StringBuilder stringBuilder = new StringBuilder();
            var sysRoot = Path.GetPathRoot(Environment.SystemDirectory);
            var drives = DriveInfo.GetDrives();
            foreach (var d in drives)
            {
                if (d.DriveType == DriveType.Fixed && string.Compare(d.Name, sysRoot, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    var s = $"{d.Name},{d.TotalSize},{d.AvailableFreeSpace}";
                    stringBuilder.Append(s);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Looks for DSFrameworkManager.config under the roaming AppData folder, tries the paths in
        /// descending string order, and takes the first file whose text contains "ObGuid". The
        /// ObGuid column of that file's first row is parsed. When parsing fails or no file has the
        /// column, a new GUID is written into files[0], the highest-sorted path, which need not be
        /// the file that was read. With no folder or no config files, the result is Guid.Empty in
        /// "D" format.
        /// </summary>
        private string GetObGuid()
        {
            var obGuidKey = Guid.Empty;
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"EvvoDor\DataStation");
            if (Directory.Exists(path))
            {
                var fileList = Directory.GetFiles(path, "DSFrameworkManager.config", SearchOption.AllDirectories);
                if (fileList.Length > 0)
                {
                    var configFile = string.Empty;
                    var files = fileList.OrderByDescending(x => x).ToArray();
                    foreach (var file in files)
                    {
                        var content = File.ReadAllText(file);
                        if (content.Contains("ObGuid"))
                        {
                            configFile = file;
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(configFile))
                    {
                        var d = ReadXmlFile(configFile);
                        // ReadXml maps the root's child elements to tables, so the identifier is
                        // expected as a column of the first row of the first table.
                        if (d != null && d.Tables.Count > 0 && d.Tables[0].Rows.Count > 0)
                        {
                            var value = d.Tables[0].Rows[0]["ObGuid"] as string;
                            if (!string.IsNullOrEmpty(value))
                            {
                                // TryParse sets the output to Guid.Empty on failure, which sends
                                // control to the write-back below.
                                Guid.TryParse(value, out obGuidKey);
                            }
                        }
                    }

                    if (obGuidKey == Guid.Empty)
                    {
                        obGuidKey = WriteXml(files[0]);
                    }
                }
            }
            return obGuidKey.ToString("D");
        }

        /// <summary>
        /// Reads the file as a DataSet, adds an ObGuid column to the first table, stores a new GUID
        /// in its first row, and rewrites the file without schema. Any failure is swallowed and
        /// yields Guid.Empty, including a column that already exists or a file with no table or
        /// row.
        /// </summary>
        private Guid WriteXml(string fileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                {
                    var obGuid = Guid.NewGuid();
                    var doc = new DataSet();
                    doc.ReadXml(fileName);

                    doc.Tables[0].Columns.Add("ObGuid");
                    doc.Tables[0].Rows[0]["ObGuid"] = obGuid.ToString("D");

                    doc.WriteXml(fileName, XmlWriteMode.IgnoreSchema);
                    return obGuid;
                }
            }
            catch (Exception ex)
            {
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Returns null when the name is empty, the file is missing or ReadXml throws; callers test
        /// for null before touching Tables.
        /// </summary>
        private DataSet ReadXmlFile(string fileName)
        {
            var ds = new DataSet();
            try
            {
                if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                {
                    ds.ReadXml(fileName);
                    return ds;
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        private string GetRam()
        {
            // TotalPhysicalMemory is in bytes, so the string is a plain byte count.
            var oInfo = new ComputerInfo();
            return $"{oInfo.TotalPhysicalMemory}";
        }

        /// <summary>
        /// Counts the Win32_DesktopMonitor instances WMI returns.
        /// </summary>
        private int MonitorCount()
        {
            var query = new ManagementObjectSearcher(@"root\cimv2", "SELECT * FROM Win32_DesktopMonitor");
            return query.Get().Count;
        }

        /// <summary>
        /// Lists every video controller as "Name: WidthxHeight", joined with " | "; null resolution
        /// properties print as nothing, giving "Name: x". A WMI failure keeps whatever was
        /// collected before it.
        /// </summary>
        private string GetScreen()
        {
            var result = new StringBuilder();
            try
            {
                var searcher = new ManagementObjectSearcher(new SelectQuery("Win32_VideoController"));
                foreach (ManagementBaseObject videoObject in searcher.Get())
                {
                    var mo = videoObject as ManagementObject;
                    if (mo != null)
                    {
                        if (result.Length == 0)
                        {
                            var js = $"{mo["Name"]}: {mo["CurrentHorizontalResolution"]}x{mo["CurrentVerticalResolution"]}";
                            result.Append(js);
                        }
                        else
                        {
                            var js = $" | {mo["Name"]}: {mo["CurrentHorizontalResolution"]}x{mo["CurrentVerticalResolution"]}";
                            result.Append(js);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return result.ToString();
        }
    }
}
