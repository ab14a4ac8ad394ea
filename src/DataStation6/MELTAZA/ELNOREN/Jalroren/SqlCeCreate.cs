using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;

namespace MELTAZA.ELNOREN.Jalroren
{
    /// <summary>
    /// Creates the local SQL Server Compact database of DataStation: the item tables, the typed
    /// property tables (dt_*) with their DataTypes map, signable sets, the access log, the
    /// configuration row and the default site that the program opens on first start; and the item
    /// GUID indexes that the data layer reads through.
    /// </summary>
    public class SqlCeCreate
    {
        /// <summary>The Sites root item of the program (DSFrameworkManager.InitialiseRootItems).</summary>
        private static readonly Guid SitesRootGuid = new Guid("B1A70EF4-CA53-4EF5-8D62-C67F023D7500");

        /// <summary>The default site ("DefaultSite", the site a new local database is opened with) and its root items.</summary>
        private static readonly string[,] DefaultSiteItems =
        {
            { "DefaultSite", "Site" },
            { "Companies", "Companies" },
            { "Groups", "Groups" },
            { "SiteSettings", "SiteLocalisationSettings" }
        };

        /// <summary>
        /// .NET type of a property value, the table that keeps it and that table's value column type.
        /// </summary>
        private static readonly string[,] DataTypeTables =
        {
            { "System.String", "dt_nvarCharMax", "ntext" },
            { "System.Int32", "dt_int", "int" },
            { "System.Int64", "dt_bigint", "bigint" },
            { "System.Boolean", "dt_bit", "bit" },
            { "System.DateTime", "dt_datetime", "datetime" },
            { "System.Double", "dt_float", "float" },
            { "System.Single", "dt_real", "real" },
            { "System.Guid", "dt_guid", "uniqueidentifier" },
            { "System.Byte", "dt_tinyint", "tinyint" },
            { "System.Byte[]", "dt_varbinaryMax", "image" },
            { "System.Xml.XmlDocument", "dt_xml", "ntext" }
        };

        /// <summary>
        /// The fixed tables and their indexes are listed here. The typed dt_* tables are built from
        /// DataTypeTables in NewDatabase. Each index must come after its table in this list.
        /// </summary>
        private static readonly string[] Tables =
        {
            "CREATE TABLE InformationItemType (InformationItemTypeGUID uniqueidentifier NOT NULL CONSTRAINT PK_InformationItemType PRIMARY KEY, InformationItemTypeName nvarchar(255) NOT NULL, InformationItemTypeTimeStamp rowversion, SessionID uniqueidentifier NULL)",
            "CREATE TABLE InformationItem (InformationItemGUID uniqueidentifier NOT NULL CONSTRAINT PK_InformationItem PRIMARY KEY, InformationItemID nvarchar(255) NULL, InformationItemTypeGUID uniqueidentifier NOT NULL, InformationItemTimeStamp rowversion, SessionID uniqueidentifier NULL)",
            "CREATE TABLE InformationItemParents (InformationItemParentsPK uniqueidentifier NOT NULL DEFAULT NEWID() CONSTRAINT PK_InformationItemParents PRIMARY KEY, InformationItemGUID uniqueidentifier NOT NULL, InformationItemParentGUID uniqueidentifier NOT NULL, TimeStamp rowversion, SessionID uniqueidentifier NULL)",
            "CREATE TABLE InformationItemUsers (InformationItemUsersPK uniqueidentifier NOT NULL DEFAULT NEWID() CONSTRAINT PK_InformationItemUsers PRIMARY KEY, InformationItemGUID uniqueidentifier NOT NULL, AssociatedUserGUID uniqueidentifier NOT NULL, TimeStamp rowversion, SessionID uniqueidentifier NULL)",
            "CREATE TABLE SignableSet (SignableSetPK uniqueidentifier NOT NULL DEFAULT NEWID() CONSTRAINT PK_SignableSet PRIMARY KEY, SignableSetGUID uniqueidentifier NOT NULL, SignableSetID nvarchar(255) NULL, SignableSetVersion int NOT NULL, SignableSetOwner uniqueidentifier NULL, SignableSetTimeStamp rowversion, SessionID uniqueidentifier NULL)",
            "CREATE TABLE SignableSetItems (SignableSetItemsPK uniqueidentifier NOT NULL DEFAULT NEWID() CONSTRAINT PK_SignableSetItems PRIMARY KEY, SignableSetGUID uniqueidentifier NOT NULL, InformationItemGUID uniqueidentifier NOT NULL, SessionID uniqueidentifier NULL)",
            "CREATE TABLE SignableSetSignature (SSignableSetSignaturePK uniqueidentifier NOT NULL DEFAULT NEWID() CONSTRAINT PK_SignableSetSignature PRIMARY KEY, SignableSetGUID uniqueidentifier NOT NULL, UserName nvarchar(255) NULL, SignatureTime datetime NULL, SessionID uniqueidentifier NULL)",
            "CREATE TABLE DataTypes (DataTypeName nvarchar(255) NOT NULL CONSTRAINT PK_DataTypes PRIMARY KEY, TableName nvarchar(128) NOT NULL)",
            "CREATE TABLE [Log] (iD int IDENTITY(1,1) NOT NULL PRIMARY KEY, SessionGUID uniqueidentifier NULL, AccessDate datetime NOT NULL, AccessType nvarchar(50) NULL, Reason ntext NULL, UserName nvarchar(255) NULL, ItemTypeGUID uniqueidentifier NULL, ItemGUID uniqueidentifier NULL, Added bit NULL, Deleted bit NULL, Modified bit NULL, LocallyDirty bit NULL)",
            "CREATE TABLE [Configuration] (Logging bit NOT NULL)",
            "CREATE INDEX idxItemGUID ON InformationItemParents (InformationItemGUID)",
            "CREATE INDEX idxParentItemGUID ON InformationItemParents (InformationItemParentGUID)"
        };

        /// <summary>
        /// Creates the database file (with the password when one is given); with createTables the
        /// DataStation tables too. An existing file is left alone and gives false.
        /// </summary>
        public bool NewDatabase(string fileName, string password, bool createTables)
        {
            bool result = false;
            // An existing file is never touched: the result stays false and createTables has no
            // effect.
            if (!File.Exists(fileName))
            {
                string connectionString = ConnectionString(fileName, password);
                using (var engine = new SqlCeEngine(connectionString))
                {
                    engine.CreateDatabase();
                }
                // The file exists from here on. An exception from a script below leaves the new
                // file in place and propagates to the caller.
                result = true;
                if (createTables)
                {
                    using (var conn = new SqlCeConnection(connectionString))
                    {
                        conn.Open();
                        var scripts = new List<string>(Tables);
                        for (int i = 0; i < DataTypeTables.GetLength(0); i++)
                        {
                            // The System.Int32 row, for example, gives table dt_int with a myValue
                            // column of type int and an idxItemGUID index on InformationItemGUID.
                            scripts.Add("CREATE TABLE " + DataTypeTables[i, 1] + " (dt_PK uniqueidentifier NOT NULL DEFAULT NEWID() CONSTRAINT PK_" + DataTypeTables[i, 1] +
                                        " PRIMARY KEY, Name nvarchar(255) NOT NULL, myValue " + DataTypeTables[i, 2] +
                                        " NULL, InformationItemGUID uniqueidentifier NOT NULL, TimeStamp rowversion, SessionID uniqueidentifier NULL)");
                            scripts.Add("CREATE INDEX idxItemGUID ON " + DataTypeTables[i, 1] + " (InformationItemGUID)");
                        }
                        // The scripts run in list order: the fixed tables, then each dt_* table
                        // followed by its index.
                        foreach (string script in scripts)
                        {
                            new SqlCeCommand(script, conn).ExecuteNonQuery();
                        }
                        // DataTypes maps the full .NET type name to the table that keeps it;
                        // System.Guid maps to dt_guid. This gives one row for each of the 11
                        // entries.
                        var insertType = new SqlCeCommand("INSERT INTO DataTypes (DataTypeName, TableName) VALUES (@DataTypeName, @TableName)", conn);
                        for (int i = 0; i < DataTypeTables.GetLength(0); i++)
                        {
                            // One command is reused for every row, so the parameters from the row
                            // before are dropped first.
                            insertType.Parameters.Clear();
                            insertType.Parameters.AddWithValue("@DataTypeName", DataTypeTables[i, 0]);
                            insertType.Parameters.AddWithValue("@TableName", DataTypeTables[i, 1]);
                            insertType.ExecuteNonQuery();
                        }
                        // The Configuration table gets a single row, with logging off.
                        var config = new SqlCeCommand("INSERT INTO [Configuration] (Logging) VALUES (@Logging)", conn);
                        config.Parameters.AddWithValue("@Logging", false);
                        config.ExecuteNonQuery();
                        AddDefaultSite(conn);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Creates the item GUID indexes that are missing on the property tables and the parent links
        /// (a database that came through synchronisation has none).
        /// </summary>
        public void CreateIndex(string fileName, string password)
        {
            // An empty or missing file name does nothing. An index that already exists is left
            // alone, so repeated calls do no harm.
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                using (var conn = new SqlCeConnection(ConnectionString(fileName, password)))
                {
                    conn.Open();
                    // For InformationItemParents only idxItemGUID is checked; idxParentItemGUID is
                    // not created here.
                    var tables = new List<string> { "InformationItemParents" };
                    for (int i = 0; i < DataTypeTables.GetLength(0); i++)
                        tables.Add(DataTypeTables[i, 1]);
                    foreach (string table in tables)
                    {
                        var find = new SqlCeCommand("SELECT INDEX_NAME FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_NAME = @indexName AND TABLE_NAME = @tableName", conn);
                        find.Parameters.AddWithValue("@indexName", "idxItemGUID");
                        find.Parameters.AddWithValue("@tableName", table);
                        var tableExists = new SqlCeCommand("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @tableName", conn);
                        tableExists.Parameters.AddWithValue("@tableName", table);
                        // A table that does not exist in this file is passed over, so a file with
                        // only some of the tables still works.
                        if (tableExists.ExecuteScalar() != null && find.ExecuteScalar() == null)
                            new SqlCeCommand("CREATE INDEX idxItemGUID ON " + table + " (InformationItemGUID)", conn).ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// The site below the Sites root, with its companies, groups and settings roots below it.
        /// </summary>
        private static void AddDefaultSite(SqlCeConnection conn)
        {
            // The first row, DefaultSite, sets siteGuid, and every later row is linked under it.
            // DefaultSite must therefore stay first in DefaultSiteItems.
            Guid siteGuid = Guid.Empty;
            for (int i = 0; i < DefaultSiteItems.GetLength(0); i++)
            {
                // Every row gets a new type as well as a new item, so each new database has its
                // own type GUIDs for these four types.
                Guid typeGuid = Guid.NewGuid(), itemGuid = Guid.NewGuid();
                var type = new SqlCeCommand("INSERT INTO InformationItemType (InformationItemTypeGUID, InformationItemTypeName) VALUES (@GUID, @Name)", conn);
                type.Parameters.AddWithValue("@GUID", typeGuid);
                type.Parameters.AddWithValue("@Name", DefaultSiteItems[i, 1]);
                type.ExecuteNonQuery();
                var item = new SqlCeCommand("INSERT INTO InformationItem (InformationItemGUID, InformationItemID, InformationItemTypeGUID, SessionID) VALUES (@GUID, @ID, @TypeGUID, @SessionID)", conn);
                item.Parameters.AddWithValue("@GUID", itemGuid);
                item.Parameters.AddWithValue("@ID", DefaultSiteItems[i, 0]);
                item.Parameters.AddWithValue("@TypeGUID", typeGuid);
                item.Parameters.AddWithValue("@SessionID", Guid.Empty);
                item.ExecuteNonQuery();
                var parent = new SqlCeCommand("INSERT INTO InformationItemParents (InformationItemParentsPK, InformationItemGUID, InformationItemParentGUID) VALUES (@PK, @GUID, @ParentGUID)", conn);
                parent.Parameters.AddWithValue("@PK", Guid.NewGuid());
                parent.Parameters.AddWithValue("@GUID", itemGuid);
                // The site goes below the fixed Sites root; Companies, Groups and SiteSettings go
                // below the site.
                parent.Parameters.AddWithValue("@ParentGUID", i == 0 ? SitesRootGuid : siteGuid);
                parent.ExecuteNonQuery();
                if (i == 0)
                    siteGuid = itemGuid;
            }
        }

        /// <summary>
        /// The file name and password are placed between single quotes as given. The password part
        /// is added only when one is set.
        /// </summary>
        private static string ConnectionString(string fileName, string password)
        {
            string connectionString = "Data Source = '" + fileName + "';";
            if (!string.IsNullOrEmpty(password))
                connectionString += " Password = '" + password + "';";
            return connectionString;
        }
    }
}
