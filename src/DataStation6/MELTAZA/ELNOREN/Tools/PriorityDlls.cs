/*
 * Fills one shared static DataSet with a priority DLL table and exposes its "PriorityDlls" table.
 * LoadPriorityDllsConfig must run before Dlls returns anything. It prefers an XML file in the
 * "sys" folder beside the entry assembly's directory and falls back to an embedded XML resource.
 * Load failures are only written to the console, so the table may remain absent.
 */
using System;
using System.IO;
using System.Data;
using System.Reflection;
using System.Globalization;

namespace MELTAZA.ELNOREN.Tools
{

    class PriorityDlls
    {
        private const string configFileName = "PriorityDlls.xml";
        private static DataSet priorityDlls;
        private static string dataStationBin;

        /// <summary>
        /// Null until a load has produced a table named "PriorityDlls", so callers must handle
        /// null.
        /// </summary>
        public static DataTable Dlls
        {
            get
            {
                DataTable result = null;
                if (priorityDlls != null && priorityDlls.Tables.Contains("PriorityDlls"))
                {
                    result = priorityDlls.Tables["PriorityDlls"];
                }
                return result;
            }
        }

        public static void LoadPriorityDllsConfig()
        {
            var configFilePath = ConfigFilePath();
            // Creates the DataSet only on the first call; a later call reads into the same DataSet
            // instead of a fresh one.
            NewDataSet();

            if (File.Exists(configFilePath))
            {
                LoadFile(configFilePath);
                OBFileUtilities.WriteSDTSLog("DLLIndex", "Using priority dlls config file: " + configFilePath);
            }
            else
            {
                LoadEmbeddedResource(Assembly.GetExecutingAssembly(), "MELTAZA.ELNOREN.Tools.PriorityDlls.xml");
                OBFileUtilities.WriteSDTSLog("DLLIndex", "Using priority dlls embedded resource");
            }
        }

        public static string DataStationBin { get { return DataStationBinPath(); } }
        /// <summary>
        /// Computes the entry assembly's directory once and caches it in the static field for later
        /// calls.
        /// </summary>
        private static string DataStationBinPath()
        {
            if (String.IsNullOrEmpty(dataStationBin))
            {
                dataStationBin = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }
            return dataStationBin;
        }

        static void LoadEmbeddedResource(Assembly execAssembly, string resourceName)
        {
            try
            {
                Stream resourceStream = execAssembly.GetManifestResourceStream(resourceName);
                // A missing resource yields null here, which leaves the DataSet without the table.
                if (resourceStream != null)
                {
                    StreamReader reader = new StreamReader(resourceStream);
                    priorityDlls.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
                    // Auto mode uses a schema inline in the XML when one is present, and otherwise
                    // infers one from the data.
                    priorityDlls.ReadXml(reader, XmlReadMode.Auto);
                    priorityDlls.AcceptChanges();
                }
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
            }
        }

        static void LoadFile(string configFilePath)
        {
            try
            {
                priorityDlls.ReadXml(configFilePath);
                priorityDlls.AcceptChanges();
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
            }
        }

        static void NewDataSet()
        {
            if (priorityDlls == null)
            {
                priorityDlls = new DataSet();
                priorityDlls.Locale = CultureInfo.InvariantCulture;
            }
        }

        private static String ConfigFilePath()
        {
            // Computes the directory again into a local that hides the cached field.
            string dataStationBin = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            DirectoryInfo bToolsDir = new DirectoryInfo(dataStationBin);

            // For an entry assembly in C:\App\bin, this returns C:\App\sys\PriorityDlls.xml.
            return Path.Combine(Path.Combine(bToolsDir.Parent.FullName, "sys"), configFileName);
        }
    }
}
