using System;
using System.Linq;
using System.IO;
using System.Data;
using System.Xml;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// Handles access to the configuration file of DataStation and reading settings from it.
    /// </summary>
    public class LegacyHomeCompany
    {
        private const string CONFIG_FILE = "DataStation.config";

        private static DataTable configDataTable;
        
        /// <summary>
        /// Returns the path to the config folder of DataStation
        /// </summary>
        /// <returns></returns>
        public static string ConfigRootFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Northwind Orthotics\DataStation");
        }

        /// <summary>
        /// Gets the path to the latest DS5 folder (the DS5 folders have a version number at end)
        /// </summary>
        /// <returns></returns>
        public static string Ds5SubFolders()
        {
            string ds5SubFolders = string.Empty;
            DirectoryInfo dir = new DirectoryInfo(ConfigRootFolder());
            if (!dir.Exists)
            {
                return ds5SubFolders;
            }
            DirectoryInfo[] ds5Dirs = dir.GetDirectories("5.*", SearchOption.TopDirectoryOnly);
            if (ds5Dirs.Length > 0)
            {
                ds5SubFolders = ds5Dirs.OrderByDescending(item => item.Name).ToList()[0].FullName;
            }

            return ds5SubFolders;
        }

        /// <summary>
        /// Gets the HomeCompanyGUID from the configuration (if it is set)
        /// </summary>
        /// <returns>Empty GUID if it can't be found in the config or is not a valid GUID</returns>
        public static Guid HomeCompanyGuid()
        {
            Guid homeCompanyGUID = Guid.Empty;

            DataTable table = ConfigDataTable();
            if(table != null && table.Columns.Contains("HomeCompanyGUID") && table.Rows.Count > 0)
            {
                string homeCompanyGUIDStr = table.Rows[0]["HomeCompanyGUID"] as string;
                Guid tmpGuid;
                if (! string.IsNullOrEmpty(homeCompanyGUIDStr) && Guid.TryParse(homeCompanyGUIDStr, out tmpGuid))
                {
                    homeCompanyGUID = tmpGuid;
                }
            }

            return homeCompanyGUID;
        }

        /// <summary>
        /// Gets the name of the home company as set in the configuration of DataStation
        /// </summary>
        /// <returns></returns>
        public static string HomeCompanyName()
        {
            string homeCompanyName = string.Empty;

            DataTable table = ConfigDataTable();
            if (table != null && table.Columns.Contains("HomeCompanyName") && table.Rows.Count > 0)
            {
                homeCompanyName = table.Rows[0]["HomeCompanyName"] as string;
            }

            return homeCompanyName;
        }

        /// <summary>
        /// Returns the information in the config file as DataTable
        /// </summary>
        /// <returns>DataTable from the config file</returns>
        private static DataTable ConfigDataTable()
        {
            if (configDataTable == null)
            {
                string ds5SubFolder = Ds5SubFolders();

                if(!string.IsNullOrEmpty(ds5SubFolder) && Directory.Exists(ds5SubFolder))
                {
                    string configPath = Path.Combine(ds5SubFolder, CONFIG_FILE);
                    if(System.IO.File.Exists(configPath))
                    {
                        DataSet ds = new DataSet();
                        XmlReaderSettings settings = new XmlReaderSettings();
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;
                        using (XmlReader reader = XmlReader.Create(configPath, settings))
                        {
                            ds.ReadXml(reader);
                        }
                        
                        if(ds.Tables.Count > 0)
                        {
                            configDataTable = ds.Tables[0];
                        }
                    }
                }
            }

            return configDataTable;
        }
    }
}
