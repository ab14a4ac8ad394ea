/*
 * Reads the Data Station 5 connection settings from DataStation.config in the folder that
 * LegacyHomeCompany gives. The three values come from the first row of the first table the XML
 * loads into. When the root folder, the file, a table, a row or a column is missing, the matching
 * properties stay null.
 */
namespace MELTAZA.ELNOREN.Data {
    using System.Data;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// The database connection of Data Station 5, read from its DataStation.config (see LegacyHomeCompany).
    /// </summary>
    public class DS6LegacyConnectionSettings
    {
        public DS6LegacyConnectionSettings()
        {
            string folder = Directory.Exists(LegacyHomeCompany.ConfigRootFolder()) ? LegacyHomeCompany.Ds5SubFolders() : string.Empty;
            if (!string.IsNullOrEmpty(folder)) {
                string configPath = Path.Combine(folder, "DataStation.config");
                if (File.Exists(configPath)) {
                    DataSet ds = new DataSet();
                    // DTD processing is prohibited and no resolver is set, so a file containing a
                    // DTD makes ReadXml throw out of the constructor instead of being read.
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(configPath, settings)) {
                        ds.ReadXml(reader);
                    }

                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                        DataRow row = ds.Tables[0].Rows[0];
                        this.SqlCeFilename = Value(row, "SqlCeFilename");
                        this.SqlServerName = Value(row, "SqlServerName");
                        this.SqlServerDatabaseName = Value(row, "SqlServerDatabaseName");
                    }
                }
            }
        }

        public string SqlCeFilename { get; private set; }

        public string SqlServerName { get; private set; }

        public string SqlServerDatabaseName { get; private set; }

        private static string Value(DataRow row, string column)
        {
            // The as cast turns non-string cells, such as DBNull, into null, just as a missing
            // column does.
            return row.Table.Columns.Contains(column) ? row[column] as string : null;
        }
    }
}
