/*
 * Resolves a DLL name and version to a file path, using an in-memory DataSet index of the DLLs
 * found under one or two root folders. Setting RootPath or AlternativeRootPath scans the folders
 * into the DllList table. DoIndex reads each file's version resource into VersionList and can save
 * the index, encrypted or plain, for LoadIndex to read back. GetFileName checks, in order, the
 * priority list, DLLs already handed out, then either a per-call temporary index (before indexing
 * ends) or exclusions, the session cache and the full index. Every lookup runs under one lock.
 */
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.OBCryptoLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
namespace MELTAZA.ELNOREN.Tools
{
    /// <summary>
    /// Works on the tables DllList, VersionList, LoadedDllsList and TmpVersionList, which come from
    /// the schema in the embedded DllIndex.xml resource.
    /// </summary>
    public class DllIndex : IDisposable
    {
        private const string myFile = "IndexLog.txt";
        /// <summary>
        /// Within one name, this order puts the highest version first, so row 0 is the latest and
        /// the last row is the oldest.
        /// </summary>
        private const string versionSearchSort = "OriginalFilename DESC, Major DESC, Minor DESC, Build DESC, Private DESC";
        private string indexFileName;
        private string rootPath;
        private string alternativeRootPath;
        private bool disposed;
        private bool doEncrypt;
        /// <summary>
        /// Stays false until DoIndex ends, even if DoIndex fails. While false, GetFileName scans
        /// DllList per call and ignores exclusions and the session cache.
        /// </summary>
        private bool indexingFinished;
        private bool useExclusions;
        private bool useLatestDllVersion;
        private bool useSessionCache;
        private bool writeIndexToFile;
        /// <summary>
        /// Built lazily by DllListView and sorted by FileName, so FindRows can search DllList by
        /// bare file name.
        /// </summary>
        private DataView dvDllList;
        private DataSet dsIndex;
        /// <summary>
        /// Loaded only by LoadIndex when UseExclusions is on and exclusions.xml exists next to the
        /// entry assembly. Until then it is null and exclusions are skipped.
        /// </summary>
        private DataSet exclusionsList;
        /// <summary>
        /// Serializes whole GetFileName calls, so the lookup chain and the loaded and session lists
        /// change for one request at a time.
        /// </summary>
        private object thisLock = new object();
        /// <summary>
        /// Maps a requested name to the path returned for it earlier, and is filled only when
        /// UseSessionCache is on.
        /// </summary>
        private Dictionary<string, string> sessionDLLs = new Dictionary<string, string>();

        public DllIndex()
        {
            // Encryption is on by default, so a saved index is encrypted unless DoEncrypt is
            // cleared. LoadIndex must use the same setting the file was saved with.
            this.doEncrypt = true;
            // If the embedded resource is missing, the DataSet is left without tables.
            this.dsIndex = DllIndex.InitDllListDataSet();
        }

        public event EventHandler<DllIndexFinishedEventArgs> DllIndexFinished;

        /// <summary>
        /// Must be set before RootPath or AlternativeRootPath, because their setters scan at once.
        /// It filters only the first level of subfolders under a root, by exact name. Deeper
        /// folders are always scanned.
        /// </summary>
        public IList<string> ExplicitDirectoriesToIncludeFromRoot { get; set; }

        public string IndexFileName
        {
            get
            {
                return this.indexFileName;
            }
            set
            {
                this.indexFileName = value;
            }
        }

        public string RootPath
        {
            get
            {
                return this.rootPath;
            }
            set
            {
                // Each non-null assignment scans and appends to DllList. Setting the same root
                // twice, or roots that overlap, gives duplicate rows.
                this.rootPath = value;
                if (this.rootPath != null)
                {
                    DataTable dallList = this.dsIndex.Tables["DllList"];
                    DllIndex.GetAllAssemblies(new DirectoryInfo(this.rootPath), dallList, this.ExplicitDirectoriesToIncludeFromRoot);
                }
            }
        }

        public string AlternativeRootPath
        {
            get
            {
                return this.alternativeRootPath;
            }
            set
            {
                // Appends to the same DllList as RootPath, so files under both roots compete in
                // later version searches.
                this.alternativeRootPath = value;
                if (this.alternativeRootPath != null)
                {
                    DataTable dallList = this.dsIndex.Tables["DllList"];
                    DllIndex.GetAllAssemblies(new DirectoryInfo(this.alternativeRootPath), dallList, this.ExplicitDirectoriesToIncludeFromRoot);
                }
            }
        }

        public bool DoEncrypt
        {
            get
            {
                return this.doEncrypt;
            }
            set
            {
                this.doEncrypt = value;
            }
        }

        public bool UseExclusions
        {
            get
            {
                return this.useExclusions;
            }
            set
            {
                this.useExclusions = value;
            }
        }

        public bool UseLatestDllVersion
        {
            get
            {
                return this.useLatestDllVersion;
            }
            set
            {
                this.useLatestDllVersion = value;
            }
        }

        public bool UseSessionCache
        {
            get
            {
                return this.useSessionCache;
            }
            set
            {
                this.useSessionCache = value;
            }
        }

        public bool WriteIndexToFile
        {
            get
            {
                return this.writeIndexToFile;
            }
            set
            {
                this.writeIndexToFile = value;
            }
        }

        /// <summary>
        /// Only empties the name-to-path map. Rows in LoadedDllsList stay and are still found first
        /// by GetFileName.
        /// </summary>
        public void ClearSessionCache()
        {
            this.sessionDLLs.Clear();
        }

        /// <summary>
        /// Stores the bare file name, which FindInDllList searches on, and the full path, which
        /// StoreAssemblyInfo reads the version from.
        /// </summary>
        private static void DllsAdd(DataTable dlls, FileInfo file)
        {
            DataRow newRow = dlls.NewRow();
            newRow["FileName"] = file.Name;
            newRow["FullPath"] = file.FullName;
            dlls.Rows.Add(newRow);
        }

        private static string FileVersion(FileVersionInfo fvi)
        {
            string str = string.Empty;
            if (((fvi != null) && (fvi.FileVersion != null)))
            {
                str = Regex.Replace(fvi.FileVersion, @",\s*", ".");
            }
            return str;
        }

        private string FindBestMatch(string originalName, DataView dv, string version, string preferredLocation, out bool foundInPreferredLocation)
        {
            foundInPreferredLocation = false;
            bool flag = false;
            int matchIndex = 0;
            object[] tgtSearchArr = SplitVersion(string.Empty, version);
            if (tgtSearchArr != null && tgtSearchArr.Length == 5)
            {
                int major = DllIndex.ConvertToInt(tgtSearchArr[1]);
                int minor = DllIndex.ConvertToInt(tgtSearchArr[2]);
                int build = DllIndex.ConvertToInt(tgtSearchArr[3]);
                int privateNum = DllIndex.ConvertToInt(tgtSearchArr[4]);
                bool flag2 = true;
                int lastMajor = 0;
                int lastMinor = 0;
                int lastBuild = 0;
                int lastPrivate = 0;
                // Walks from the end of the descending sort, so versions are tried from oldest to
                // newest and the first one that qualifies is the smallest.
                for (int i = (dv.Count - 1); i >= 0; i--)
                {
                    DataRowView view = dv[i];
                    int curMajor = DllIndex.ConvertToInt(view["Major"]);
                    int curMinor = DllIndex.ConvertToInt(view["Minor"]);
                    int curBuild = DllIndex.ConvertToInt(view["Build"]);
                    int curPrivate = DllIndex.ConvertToInt(view["Private"]);
                    // flag2 forces the first row to be examined. After that, a row whose version
                    // equals the previous examined one is skipped.
                    if ((flag2 || lastMajor != curMajor) || ((lastMinor != curMinor) || (lastBuild != curBuild)) || (lastPrivate != curPrivate))
                    {
                        flag2 = false;
                        // Each test checks for equality down to one part, then a strictly greater
                        // next part, so any version at or above the target is caught at the first
                        // part where it differs.
                        if (((((major == curMajor) && (minor == curMinor)) && (build == curBuild)) && (privateNum == curPrivate)))
                        {
                            matchIndex = i;
                            flag = true;
                            break;
                        }
                        if (major == curMajor && minor == curMinor && build == curBuild && privateNum < curPrivate)
                        {
                            matchIndex = i;
                            flag = true;
                            break;
                        }
                        if (major == curMajor && minor == curMinor && build < curBuild)
                        {
                            matchIndex = i;
                            flag = true;
                            break;
                        }
                        if (major == curMajor && minor < curMinor)
                        {
                            matchIndex = i;
                            flag = true;
                            break;
                        }
                        if (major < curMajor)
                        {
                            matchIndex = i;
                            flag = true;
                            break;
                        }

                        lastMajor = curMajor;
                        lastMinor = curMinor;
                        lastBuild = curBuild;
                        lastPrivate = curPrivate;
                        // When nothing qualifies, this tracks the last distinct row examined,
                        // which holds the highest version. The method then falls back to that
                        // newest file.
                        matchIndex = i;
                    }
                }
            }
            string fileName = dv[matchIndex]["FileName"].ToString();
            string versionFound = dv[matchIndex]["FileVersion"].ToString();
            if (flag)
            {
                // FindExact can return empty if the version string does not split back into the
                // same numbers. FindExactOrBest then falls back to the view's first row.
                fileName = this.FindExact(originalName, versionFound, dv, preferredLocation, out foundInPreferredLocation);
            }
            LogFindBestMatch(flag, dv, originalName, version, versionFound, fileName, matchIndex);
            return fileName;
        }

        private static void LogFindBestMatch(bool bestMatchFound, DataView dv, string originalName, string version, string versionFound, string fileName, int rowIndex)
        {
            // Logging here happens only at severity level 0 or below.
            if (OBLogger.LogSeverityLevel > 0) return;
            if (bestMatchFound)
            {
                OBLogger.WriteOBLog("DLLIndex", "Looking for: " + originalName + " " + version + " - Best Found: " + versionFound + " " + fileName);
            }
            else
            {
                // With no match, the view's first row holds the highest version, and that is what
                // the fallback used.
                versionFound = dv[0]["FileVersion"].ToString();
                OBLogger.WriteOBLog("DLLIndex", "Looking for: " + originalName + " " + version + " - No ideal match found, falling back to: " + versionFound + " " + fileName);
            }
        }

        private static int ConvertToInt(object val)
        {
            return ConvertToInt(0, val);
        }

        /// <summary>
        /// Returns an int for strings, doubles, shorts, bytes, ints and in-range longs. Any other
        /// type, null, DBNull or an out-of-range long yields rv. For example "7" gives 7, "" gives
        /// 0, and "2.5" under a culture with "." as decimal separator goes through double parsing
        /// and rounds to even, giving 2.
        /// </summary>
        private static int ConvertToInt(int rv, object val)
        {
            if (((val != DBNull.Value) && (val != null)))
            {
                string str = val as string;
                if ((str != null))
                {
                    // A failed TryParse sets rv to 0, so a string that fails both parses yields 0
                    // whatever rv was passed.
                    if ((int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out rv)))
                    {
                        return rv;
                    }
                    double num;
                    // This fallback parses with the current culture, unlike the invariant int
                    // parse above, so "2.5" reads differently on machines whose decimal separator
                    // is a comma.
                    if ((double.TryParse(str, NumberStyles.Float, CultureInfo.CurrentCulture, out num)))
                    {
                        rv = DoubleToInt32(num);
                        return rv;
                    }
                }
                if ((val is double))
                {
                    rv = DoubleToInt32((double)val);
                    return rv;
                }
                if (((val is short) || (val is byte)))
                {
                    rv = Convert.ToInt32(val);
                    return rv;
                }
                if ((val is int))
                {
                    rv = Convert.ToInt32(val);
                    return rv;
                }
                if ((((val is long) && (((long)val) <= 2147483647L)) && (((long)val) >= -2147483648L)))
                {
                    rv = Convert.ToInt32(val);
                    return rv;
                }
            }
            return rv;
        }

        /// <summary>
        /// Rounds half to even, so 3.5 gives 4 and 2.5 gives 2. Values outside the int range, and
        /// NaN, give 0.
        /// </summary>
        private static int DoubleToInt32(double val)
        {
            int num = 0;
            if ((val <= 2147483647.0) && val >= -2147483648.0)
            {
                num = Convert.ToInt32(Math.Round(val, MidpointRounding.ToEven));
            }
            return num;
        }

        /// <summary>
        /// Looks up rows whose name and four version parts equal the request, using the view's sort
        /// key (name plus Major, Minor, Build, Private). Among equal versions it takes the one in
        /// preferredLocation if present, otherwise the first. A hit is recorded in LoadedDllsList
        /// only if the file exists, but the path is returned either way. It returns empty when
        /// nothing matches.
        /// </summary>
        private string FindExact(string originalName, string version, DataView dv, string preferredLocation, out bool foundInPreferredLocation)
        {
            foundInPreferredLocation = false;
            string empty = string.Empty;
            object[] tgtSearchArr = SplitVersion(originalName, version);
            if (tgtSearchArr != null && tgtSearchArr.Length == 5)
            {
                // The key array must match the view's sort columns in order. That holds only for
                // views built by TempView.
                DataRowView[] dvrDlls = dv.FindRows(tgtSearchArr);
                if ((dvrDlls != null) && (dvrDlls.Length != 0))
                {
                    DataRowView row = null;
                    // If no preferred location is specified then just use the first one, which will have the latest version by default.
                    if (string.IsNullOrEmpty(preferredLocation))
                    {
                        row = dvrDlls[0];
                    }
                    else
                    {
                        // The comparison is case-insensitive but otherwise literal, so
                        // "C:\App\Plugins\x.dll" matches "c:\app\plugins" but not
                        // "c:\app\plugins\" with a trailing separator.
                        row = dvrDlls[0];
                        foreach (DataRowView dllrow in dvrDlls)
                        {
                            // If the directory of the file is our preferred location then use it.
                            if (Path.GetDirectoryName(dllrow["FileName"].ToString()).ToLowerInvariant() == preferredLocation.ToLowerInvariant())
                            {
                                foundInPreferredLocation = true;
                                row = dllrow;
                                break;
                            }
                        }
                    }
                    if ((row != null) && ((empty = row.Row["FileName"].ToString()) != null))
                    {
                        if ((File.Exists(empty)))
                        {
                            this.AddToLoadedDllsList(row);
                        }
                        empty = row["FileName"].ToString();
                    }
                }
            }
            return empty;
        }

        /// <summary>
        /// Returns an empty string only when there is neither an exact match nor any row in the
        /// view. Otherwise an inexact request still gets some file.
        /// </summary>
        private string FindExactOrBest(string originalName, string version, DataView dv, string preferredLocation, out bool foundInPreferredLocation)
        {
            string str = this.FindExact(originalName, version, dv, preferredLocation, out foundInPreferredLocation);
            if (str.Length == 0)
            {
                if ((dv != null) && (dv.Count > 0))
                {
                    str = FindBestMatch(originalName, dv, version, preferredLocation, out foundInPreferredLocation);
                    if (string.IsNullOrEmpty(str))
                    {
                        // The best-match path failed, so this takes the newest row's file.
                        str = dv[0]["FileName"].ToString();
                    }
                }
            }
            else if (OBLogger.LogSeverityLevel <= 0)
            {
                OBLogger.WriteOBLog("DLLIndex", "Exact DLL: " + originalName + " " + version + " " + str);
            }
            return str;
        }

        /// <summary>
        /// Returns the newest indexed file for the name, unless a row in preferredLocation exists,
        /// in which case the newest such row wins. Unlike FindExact, it records the row in
        /// LoadedDllsList without checking that the file exists. It returns empty for an empty
        /// view.
        /// </summary>
        private string FindLatest(string originalName, DataView dv, string preferredLocation, out bool foundInPreferredLocation)
        {
            DataRowView row = null;
            string filename = string.Empty;
            foundInPreferredLocation = false;
            // Dll list will come back ordered by latest version first so we can just return the first row.
            if (dv.Count > 0)
            {
                // If no preferred location is specified then just use the first one, which will have the latest version by default.
                if (string.IsNullOrEmpty(preferredLocation))
                {
                    row = dv[0];
                }
                else
                {
                    // We need to match a preferred location and that might not be the first instance.
                    row = dv[0];
                    // filename is reused as a scratch variable here and is reset from the chosen
                    // row below.
                    foreach (DataRowView dllrow in dv)
                    {
                        filename = dllrow["FileName"].ToString();
                        // If the dll is installed at the preferred location then use that dll.
                        if (Path.GetDirectoryName(filename).ToLowerInvariant() == preferredLocation.ToLowerInvariant())
                        {
                            foundInPreferredLocation = true;
                            row = dllrow;
                            break;
                        }
                    }
                }
                if (row != null)
                {
                    this.AddToLoadedDllsList(row);
                    filename = row["FileName"].ToString();
                }

                if (OBLogger.LogSeverityLevel <= 0)
                {
                    string dllversion = row["FileVersion"].ToString();
                    OBLogger.WriteOBLog("DLLIndex", "Latest DLL: " + originalName + " " + dllversion + " " + filename + " -- Found in preferred location: " + foundInPreferredLocation.ToString());
                }
            }
            return filename;
        }

        /// <summary>
        /// Adds every *.dll in dir to dlls, then recurses into subfolders. A folder named bin
        /// directly under a folder named datastation (case-insensitive) is skipped together with
        /// everything below it.
        /// </summary>
        private static void GetAllAssemblies(DirectoryInfo dir, DataTable dlls, IList<string> explicitDirsToInclude = null)
        {
            if (dir.Exists)
            {
                bool should = true;
                if (dir.Name.ToLowerInvariant() == "bin" &&
                    dir.Parent != null &&
                    dir.Parent.Name.ToLowerInvariant() == "datastation")
                {
                    OBLogger.WriteOBLog("DLL Index", "Ignoring current path for compatibility reasons: " + dir.FullName);
                    should = false;
                }
                if (should)
                {
                    try
                    {
                        FileInfo[] mydlls = dir.GetFiles("*.dll", SearchOption.TopDirectoryOnly);
                        foreach (FileInfo file in mydlls)
                        {
                            DllsAdd(dlls, file);
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        // A folder whose file list cannot be read is dropped together with all of
                        // its subfolders.
                        OBLogger.WriteOBLog("DLL Index", "Unauthorized Access Exception - " + ex.Message, 1);
                        return;
                    }
                    DirectoryInfo[] mysubdir = dir.GetDirectories("*", SearchOption.TopDirectoryOnly);
                    foreach (DirectoryInfo subdir in mysubdir)
                    {
                        // The include list is applied only at this level. The recursive call
                        // passes none, so every deeper folder is scanned.
                        if (explicitDirsToInclude == null
                            || explicitDirsToInclude.Contains(subdir.Name))
                        {
                            GetAllAssemblies(subdir, dlls);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Files without a version resource return null, which keeps them out of VersionList and
        /// TmpVersionList.
        /// </summary>
        private static FileVersionInfo GetFileVersionInfo(string fullName)
        {
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(fullName);
            if (((fileVersionInfo == null) || (fileVersionInfo.FileVersion == null)))
            {
                fileVersionInfo = null;
            }
            return fileVersionInfo;
        }

        /// <summary>
        /// Uses the invariant locale so filter and sort comparisons in the DataViews do not depend
        /// on the machine culture.
        /// </summary>
        private static DataSet InitDllListDataSet()
        {
            DataSet ds = new DataSet();
            ds.Locale = CultureInfo.InvariantCulture;
            LoadEmbeddedResource(Assembly.GetExecutingAssembly(), "MELTAZA.ELNOREN.Tools.DllIndex.xml", ds);
            return ds;
        }

        private static void LoadEmbeddedResource(Assembly execAssembly, string resourceName, DataSet ds)
        {
            try
            {
                Stream manifestResourceStream = execAssembly.GetManifestResourceStream(resourceName);
                if ((manifestResourceStream != null))
                {
                    StreamReader txtReader = new StreamReader(manifestResourceStream);
                    // Auto mode reads the inline schema and any rows. AcceptChanges marks those
                    // rows unchanged before they are used. Errors are only written to the console.
                    ds.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
                    ds.ReadXml(txtReader, XmlReadMode.Auto);
                    ds.AcceptChanges();
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Splits on '.' only and fills any missing parts with 0, so "1.2" gives {name, 1, 2, 0,
        /// 0}. Parts beyond the fourth are ignored, and non-numeric parts become 0.
        /// </summary>
        private static object[] SplitVersion(string originalName, string version)
        {
            object[] objArray = null;
            char[] separator = new char[] { '.' };
            string[] strArray = version.Split(separator);
            if ((strArray != null))
            {
                objArray = new object[] { originalName, 0, 0, 0, 0 };
                if ((strArray.Length != 0))
                {
                    objArray[1] = ConvertToInt(strArray[0]);
                }
                if ((strArray.Length > 1))
                {
                    objArray[2] = ConvertToInt(strArray[1]);
                }
                if ((strArray.Length > 2))
                {
                    objArray[3] = ConvertToInt(strArray[2]);
                }
                if ((strArray.Length > 3))
                {
                    objArray[4] = ConvertToInt(strArray[3]);
                }
            }
            return objArray;
        }

        /// <summary>
        /// Reads the file's version resource and adds one row. OriginalFilename is the bare file
        /// name taken from the path, not a name read from the resource. It locks the table's
        /// SyncRoot while adding.
        /// </summary>
        private static void StoreAssemblyInfo(DataTable dt, DataRowView dll)
        {
            string fullPath = dll["FullPath"] as string;
            if ((fullPath != null))
            {
                FileVersionInfo fvi = GetFileVersionInfo(fullPath);
                if ((fvi != null))
                {
                    lock (dt.Rows.SyncRoot)
                    {
                        DataRow row = dt.NewRow();
                        row["FileName"] = fvi.FileName;
                        row["OriginalFilename"] = Path.GetFileName(fvi.FileName); // FileName now includes the file path
                        row["Major"] = fvi.FileMajorPart;
                        row["Minor"] = fvi.FileMinorPart;
                        row["Build"] = fvi.FileBuildPart;
                        row["Private"] = fvi.FilePrivatePart;
                        row["FileVersion"] = fvi.FileVersion;
                        dt.Rows.Add(row);
                    }
                }
            }
        }

        private static bool StrEq(string s1, string s2)
        {
            bool b = false;
            if (string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase) == 0)
            {
                b = true;
            }
            return b;
        }

        /// <summary>
        /// Rewrites one specific osEngine.dll version request to another version and logs it.
        /// Matching is case-insensitive. Every other name or version passes through unchanged.
        /// </summary>
        private string OSEngineVersionCheat(string originalName, string version)
        {
            string retVersion = version;
            if (StrEq(originalName, "osEngine.dll") && StrEq(version, "1.12.3818.19751"))
            {
                retVersion = "1.12.3798.19333";
                OBLogger.WriteOBLog("DLLIndex", "Special Version Mapping: osEngine.dll " + version + " -> " + retVersion);
            }
            return retVersion;
        }

        /// <summary>
        /// Rows recorded here are what FindInLoadedDllsList searches, so once a file is handed out,
        /// later requests for the same name and version get it before the full index is consulted.
        /// </summary>
        private void AddToLoadedDllsList(DataRowView foundDll)
        {
            DataTable dt = this.dsIndex.Tables["LoadedDllsList"];
            lock (dt.Rows.SyncRoot)
            {
                DataRow row = dt.NewRow();
                row["OriginalFilename"] = foundDll["OriginalFilename"];
                row["Major"] = foundDll["Major"];
                row["Minor"] = foundDll["Minor"];
                row["Build"] = foundDll["Build"];
                row["Private"] = foundDll["Private"];
                row["FileName"] = foundDll["FileName"];
                row["FileVersion"] = foundDll["FileVersion"];
                dt.Rows.Add(row);
                // Accepting each added row keeps every row in the Unchanged state, which
                // TempView's CurrentRows filter includes.
                dt.AcceptChanges();
            }
            return;
        }

        /// <summary>
        /// Searches the shared PriorityDlls table for the name and runs exact-or-best matching on
        /// it. CheckFile then keeps the result only if the file is on disk.
        /// </summary>
        private string FindInPriorityDllsList(string originalName, string version, string preferredLocation, out bool foundInPreferredLocation)
        {
            foundInPreferredLocation = false;
            String fileName = string.Empty;
            if (PriorityDlls.Dlls != null)
            {
                // The priority table is shared beyond this instance, so it is locked while the
                // view is built and searched.
                lock (PriorityDlls.Dlls)
                {
                    DataView viewPriorityDll = DllIndex.TempView(PriorityDlls.Dlls, originalName);
                    fileName = this.FindExactOrBest(originalName, version, viewPriorityDll, preferredLocation, out foundInPreferredLocation);
                    fileName = this.CheckFile(fileName);
                }
            }
            return fileName;
        }

        /// <summary>
        /// A bare file name is resolved against PriorityDlls.DataStationBin. Either form returns
        /// empty when the file does not exist, so GetFileName goes on to the next source.
        /// </summary>
        private string CheckFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                if (Path.GetDirectoryName(fileName).Length == 0)
                {
                    var fileWithPath = Path.Combine(PriorityDlls.DataStationBin, fileName);
                    if (File.Exists(fileWithPath))
                    {
                        OBLogger.WriteOBLog("DLLIndex", "Using priority dll: " + fileWithPath);
                        fileName = fileWithPath;
                    }
                    else
                    {
                        fileName = string.Empty;
                    }
                }
                else
                {
                    if (File.Exists(fileName))
                    {
                        OBLogger.WriteOBLog("DLLIndex", "Using priority dll: " + fileName);
                    }
                    else
                    {
                        OBLogger.WriteOBLog("DLLIndex", "Priority dll not found: " + fileName);
                        fileName = string.Empty;
                    }
                }
            }

            return fileName;
        }

        /// <summary>
        /// Only exact version matches count here. A request for a version not yet handed out falls
        /// through to the indexes.
        /// </summary>
        private string FindInLoadedDllsList(string originalName, string version, string preferredLocation, out bool foundInPreferredLocation)
        {
            foundInPreferredLocation = false;
            string fileName = string.Empty;
            DataTable loadedDll = this.dsIndex.Tables["LoadedDllsList"];
            if ((loadedDll.Rows.Count > 0))
            {
                DataView viewLoadedDll = DllIndex.TempView(loadedDll, originalName);
                if ((viewLoadedDll.Count > 0))
                {
                    fileName = this.FindExact(originalName, version, viewLoadedDll, preferredLocation, out foundInPreferredLocation);
                }
            }
            return fileName;
        }

        /// <summary>
        /// The cache key is the name only, so once a name resolves, every later request for it gets
        /// the same path whatever the version. Values are never empty. An excluded name is not
        /// looked up in the cache, so its path is stored again on each request.
        /// </summary>
        private void AddToSessionCache(string originalName, string fileName, bool foundInCache)
        {
            if (useSessionCache)
            {
                if (!foundInCache)
                {
                    sessionDLLs[originalName] = fileName;
                }
            }
        }

        /// <summary>
        /// Created on first use and then reused. Because a DataView tracks its table, rows appended
        /// later by a root-path scan are still seen.
        /// </summary>
        private DataView DllListView()
        {
            if (dvDllList == null)
            {
                lock (this.dsIndex.Tables["DllList"].Rows.SyncRoot)
                {
                    DataTable tableDll = this.dsIndex.Tables["DllList"];
                    this.dvDllList = new DataView(tableDll);
                    this.dvDllList.Sort = "FileName";
                }
            }
            return dvDllList;
        }

        private DataRowView[] FindInDllList(string originalName)
        {
            DataRowView[] rows = null;
            DataView viewDlls = DllListView();
            lock (viewDlls)
            {
                if ((!string.IsNullOrEmpty(viewDlls.Sort)))
                {
                    try
                    {
                        // FindRows searches the FileName sort key, so originalName must be a bare
                        // file name like the ones DllsAdd stored.
                        rows = (viewDlls.FindRows(originalName));
                    }
                    catch (ArgumentException ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Looks the name up by the OriginalFileName primary key set in LoadIndex. A relative Path
        /// is taken relative to the entry assembly's folder and made absolute. It returns empty
        /// when the name is not listed.
        /// </summary>
        private string FindInExclusionList(string originalName)
        {
            string fileName = string.Empty;
            DataRow rowExcluded = exclusionsList.Tables[0].Rows.Find(originalName);
            if (rowExcluded != null)
            {
                fileName = rowExcluded["Path"].ToString();
                if (!Path.IsPathRooted(fileName))
                {
                    fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), fileName);
                    fileName = Path.GetFullPath(fileName);
                }
            }
            return fileName;
        }

        /// <summary>
        /// Searches VersionList, which DoIndex or LoadIndex filled. UseLatestDllVersion switches
        /// between newest and exact-or-best matching.
        /// </summary>
        private string FindInIndex(string originalName, string version, string preferredLocation, out bool foundInPreferredLocation)
        {
            foundInPreferredLocation = false;
            string fileName = string.Empty;
            DataView viewVersions = DllIndex.TempView(this.dsIndex.Tables["VersionList"], originalName);
            lock (viewVersions)
            {
                if ((this.useLatestDllVersion))
                {
                    fileName = this.FindLatest(originalName, viewVersions, preferredLocation, out foundInPreferredLocation);
                }
                else
                {
                    fileName = this.FindExactOrBest(originalName, version, viewVersions, preferredLocation, out foundInPreferredLocation);
                }
            }
            return fileName;
        }

        /// <summary>
        /// Returns empty both for an unknown name and for a stored empty value.
        /// </summary>
        private string FindInSessionCache(string originalName)
        {
            String fileName = string.Empty;
            if (sessionDLLs.ContainsKey(originalName))
            {
                string str2 = sessionDLLs[originalName];
                if (!string.IsNullOrEmpty(str2))
                {
                    fileName = str2;
                }
            }
            return fileName;
        }

        /// <summary>
        /// Used before indexing completes. It reads version info only for the DllList files with
        /// this name, into TmpVersionList, so each call re-reads those files instead of waiting for
        /// DoIndex.
        /// </summary>
        private string GetFileNameFromTempIndex(string originalName, string version, string preferredLocation, out bool foundInPreferredLocation)
        {
            foundInPreferredLocation = false;
            string fileName = string.Empty;
            DataRowView[] originalDLLs = FindInDllList(originalName);
            if (((originalDLLs != null) && (originalDLLs.Length != 0)))
            {
                // The temporary table is emptied first, so results from a previous call cannot mix
                // in.
                DataTable dt = this.ClearTable("TmpVersionList");
                foreach (DataRowView originalDLL in originalDLLs)
                {
                    StoreAssemblyInfo(dt, originalDLL);
                }
                DataView viewVersions = DllIndex.TempView(dt, originalName);
                if ((this.UseLatestDllVersion))
                {
                    fileName = this.FindLatest(originalName, viewVersions, preferredLocation, out foundInPreferredLocation);
                }
                else
                {
                    fileName = this.FindExactOrBest(originalName, version, viewVersions, preferredLocation, out foundInPreferredLocation);
                }
            }
            return fileName;
        }

        /// <summary>
        /// Returns the table after clearing it, or null when the DataSet or the named table is
        /// absent. Clearing errors are only written to the console.
        /// </summary>
        private DataTable ClearTable(string tableName)
        {
            DataTable dt = null;
            if (((this.dsIndex != null) && this.dsIndex.Tables.Contains(tableName)))
            {
                dt = this.dsIndex.Tables[tableName];
                try
                {
                    lock (dt.Rows.SyncRoot)
                    {
                        dt.Clear();
                    }
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine(ex.Message);
                }
                catch (NullReferenceException ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            return dt;
        }

        /// <summary>
        /// The event arguments carry indexingFinished, which is already true whenever DoIndex
        /// raises this.
        /// </summary>
        private void OnIndexFinished()
        {
            if (DllIndexFinished != null)
            {
                DllIndexFinishedEventArgs e = new DllIndexFinishedEventArgs(this.indexingFinished);
                this.DllIndexFinished(this, e);
            }
        }

        /// <summary>
        /// Fills VersionList from every DllList row. Rows for files without a version resource are
        /// left out.
        /// </summary>
        private void SearchDlls()
        {
            DataView viewDlls = this.DllListView();
            DataTable dt = this.dsIndex.Tables["VersionList"];
            foreach (DataRowView dll in viewDlls)
            {
                DllIndex.StoreAssemblyInfo(dt, dll);
            }
        }

        /// <summary>
        /// RootPath or AlternativeRootPath must be set beforehand, or there is nothing to index.
        /// Priority config is loaded first so priority lookups work afterwards.
        /// </summary>
        public void DoIndex()
        {
            try
            {
                OBLogger.WriteOBLog("DLLIndex", "DLL Indexing Started - Indexing paths: " + this.RootPath + " / " + this.AlternativeRootPath);
                PriorityDlls.LoadPriorityDllsConfig();
                this.SearchDlls();
                if ((this.writeIndexToFile))
                {
                    this.SaveIndexFile(this.indexFileName, this.dsIndex);
                }
                OBLogger.WriteOBLog("DLLIndex", "DLL Indexing Finished");
            }
            catch (Exception exception)
            {
                OBLogger.WriteOBLog("DLLIndex", "Exception thrown during indexing: " + exception.Message, 2);
            }
            finally
            {
                // The flag is set and the event raised even after an exception, so GetFileName
                // switches to the index even if it is partly filled.
                this.indexingFinished = true;
                OnIndexFinished();
            }
        }

        public string GetFileName(string originalName, string dllversion)
        {
            bool flag;
            return this.GetFileName(originalName, dllversion, null, out flag);
        }

        /// <summary>
        /// Tries sources in order and stops at the first non-empty path: priority list, loaded
        /// list, then either the temporary index (before indexing finishes) or exclusions, session
        /// cache and the full index. It returns empty when all fail. foundInPreferredLocation stays
        /// false for exclusion and cache hits.
        /// </summary>
        public string GetFileName(string originalName, string version, string preferredLocation, out bool foundInPreferredLocation)
        {
            string fileName;
            lock (thisLock)
            {
                // The remap happens first, so every later stage, including the logs, sees the
                // rewritten version.
                version = OSEngineVersionCheat(originalName, version);
                fileName = FindInPriorityDllsList(originalName, version, preferredLocation, out foundInPreferredLocation);
                if ((string.IsNullOrEmpty(fileName)))
                {
                    fileName = FindInLoadedDllsList(originalName, version, preferredLocation, out foundInPreferredLocation);
                    if ((string.IsNullOrEmpty(fileName)))
                    {
                        if ((!(indexingFinished)))
                        {
                            OBLogger.WriteOBLog("DLL Index", "Indexing not completed - searching source DLL List instead");
                            fileName = this.GetFileNameFromTempIndex(originalName, version, preferredLocation, out foundInPreferredLocation);
                        }
                        else
                        {
                            bool foundInCache = false;
                            if ((this.useExclusions && this.exclusionsList != null))
                            {
                                // An exclusion entry overrides both the cache and the index, and
                                // needs no version match.
                                fileName = this.FindInExclusionList(originalName);
                            }
                            if ((this.useSessionCache && this.sessionDLLs != null && string.IsNullOrEmpty(fileName)))
                            {
                                fileName = this.FindInSessionCache(originalName);
                                if ((!string.IsNullOrEmpty(fileName)))
                                {
                                    foundInCache = true;
                                }
                            }
                            if ((string.IsNullOrEmpty(fileName)))
                            {
                                // Reached only when neither an exclusion nor a cache entry gave a
                                // path.
                                fileName = this.FindInIndex(originalName, version, preferredLocation, out foundInPreferredLocation);
                            }
                            if (fileName.Length == 0)
                            {
                                OBLogger.WriteOBLog("DLLIndex", ("Not found: " + originalName + " " + version));
                            }
                            else
                            {
                                // Only non-empty results are cached, so a missing DLL is searched
                                // again on each request.
                                AddToSessionCache(originalName, fileName, foundInCache);
                            }
                        }

                    }
                }
            }
            return fileName;
        }

        /// <summary>
        /// Does nothing when the file is absent and returns the current DataSet. Otherwise it
        /// replaces the whole index with the file's tables and schema, decrypting first when
        /// DoEncrypt is set. The exclusions list is loaded only here, so UseExclusions must be on
        /// before this call.
        /// </summary>
        public DataSet LoadIndex()
        {
            if ((File.Exists(this.indexFileName)))
            {
                if ((dsIndex != null))
                {
                    this.dsIndex.Clear();
                    this.dsIndex.Dispose();
                    this.dsIndex = null;
                }
                this.dsIndex = new DataSet();
                this.dsIndex.Locale = CultureInfo.InvariantCulture;
                // DTDs are rejected and no external resolver is used while parsing the index and
                // exclusion files.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                if ((this.doEncrypt))
                {
                    string mystring = OBDesCrypto.DecryptString(File.ReadAllBytes(this.indexFileName));
                    StringReader sr = new StringReader(mystring);
                    using (XmlReader xr = XmlReader.Create(sr, settings))
                    {
                        this.dsIndex.ReadXml(xr, XmlReadMode.ReadSchema);
                    }
                }
                else
                {
                    using (XmlReader xr = XmlReader.Create(this.indexFileName, settings))
                    {
                        this.dsIndex.ReadXml(xr, XmlReadMode.ReadSchema);
                    }
                }
                if ((this.useExclusions))
                {
                    string exclFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "exclusions.xml");
                    if ((File.Exists(exclFile)))
                    {
                        this.exclusionsList = new DataSet();
                        this.exclusionsList.Locale = CultureInfo.InvariantCulture;
                        using (XmlReader xr = XmlReader.Create(exclFile, settings))
                        {
                            this.exclusionsList.ReadXml(xr);
                        }
                        // The key enables the Rows.Find lookup in FindInExclusionList. The file's
                        // first table must have an OriginalFileName column.
                        this.exclusionsList.Tables[0].PrimaryKey = new DataColumn[] { this.exclusionsList.Tables[0].Columns["OriginalFileName"] };
                    }
                }
            }
            return this.dsIndex;
        }

        /// <summary>
        /// Writes the DataSet with its schema so LoadIndex can read it with ReadSchema. Failures
        /// are reported in a message box instead of being thrown.
        /// </summary>
        public void SaveIndexFile(string fileName, DataSet dsIndex)
        {
            try
            {
                if ((this.doEncrypt))
                {
                    StringBuilder sb = new StringBuilder();
                    StringWriter sr = new StringWriter(sb, CultureInfo.InvariantCulture);
                    dsIndex.WriteXml(sr, XmlWriteMode.WriteSchema);
                    // The XML is encrypted as a whole and written as raw bytes. LoadIndex reverses
                    // this with DecryptString when DoEncrypt is set.
                    byte[] encr = OBDesCrypto.EncryptString(sb.ToString());
                    using (FileStream fs = File.Create(fileName))
                    {
                        fs.Write(encr, 0, encr.Length);
                    }
                }
                else
                {
                    dsIndex.WriteXml(fileName, XmlWriteMode.WriteSchema);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns a view of dt limited to one name and sorted newest version first. This gives the
        /// sort-key layout that FindExact's FindRows and FindBestMatch's backward walk rely on.
        /// </summary>
        private static DataView TempView(DataTable dt, string originalName)
        {
            DataView dv;
            lock (dt.Rows.SyncRoot)
            {
                // Single quotes are doubled as DataView filter syntax requires, so a name like
                // "a'b.dll" becomes 'a''b.dll'. A null name filters on the empty string.
                string filter = "OriginalFilename='" + (originalName ?? string.Empty).Replace("'", "''") + "'";
                dv = new DataView(dt,
                    filter,
                    versionSearchSort,
                    DataViewRowState.CurrentRows);
            }
            return dv;
        }


        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the index, exclusion and view objects once. Later calls do nothing. Nothing
        /// here runs from a finalizer, because the class declares none.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.dsIndex != null)
                    {
                        this.dsIndex.Dispose();
                        this.dsIndex = null;
                    }
                    if (this.exclusionsList != null)
                    {
                        this.exclusionsList.Dispose();
                        this.exclusionsList = null;
                    }
                    if (this.dvDllList != null)
                    {
                        this.dvDllList.Dispose();
                        this.dvDllList = null;
                    }
                }
                this.disposed = true;
            }
        }
    }
}
