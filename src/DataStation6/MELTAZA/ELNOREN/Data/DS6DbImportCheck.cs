/*
 * Records and reads which client imported a legacy database by keeping client Guids in a DS6Import
 * table inside that database. The constructor reads the table once to set DatabaseGuid, and
 * InsertGuid creates the table on first use and adds a row. Both go through Adapter, which builds
 * a SQL Server Compact or a SQL Server adapter from the parsed DataBaseFile. Database errors are
 * written to the log rather than thrown, so a failed read leaves DatabaseGuid empty and a failed
 * insert leaves it unchanged.
 */
namespace MELTAZA.ELNOREN.Data {
    using MELTAZA.ELNOREN.Tools;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;

    /// <summary>
    /// Marks a legacy database as imported by a client: the client's Guid is kept in the table DS6Import
    /// of the legacy database itself.
    /// </summary>
    public class DS6DbImportCheck
    {
        /// <summary>
        /// Parsed once from the file name, it supplies the server and database name that each new
        /// adapter is built from.
        /// </summary>
        private readonly DataBaseFile database;

        public DS6DbImportCheck(string fileName, Guid clientGuid)
        {
            this.database = new DataBaseFile(fileName);
            try {
                DataTable table = this.Adapter().QueryDT(new SqlCommand("SELECT ClientGuid FROM DS6Import"));
                if (table != null) {
                    foreach (DataRow row in table.Rows) {
                        Guid guid = new Guid(row[0].ToString());
                        // The first row fills the empty value, and a later row replaces it only
                        // when it matches clientGuid. With rows A, B and clientGuid B the result
                        // is B; with clientGuid C it stays A.
                        if (this.DatabaseGuid == Guid.Empty || guid == clientGuid) {
                            this.DatabaseGuid = guid;
                        }
                    }
                }
            }
            catch (Exception ex) {
                // No DS6Import table: the database was never imported.
                OBLogger.WriteOBLog("Legacy database import check", ex.Message);
            }
        }

        /// <summary>
        /// The client Guid stored in the database: the one asked about if it is there, else any other, else empty.
        /// </summary>
        public Guid DatabaseGuid { get; private set; }

        public void InsertGuid(Guid clientGuid)
        {
            try {
                DS5DataAdapter adapter = this.Adapter();
                // Compact databases expose CeConnection and others Connection, and the command is
                // built on whichever one is set.
                DbConnection connection = adapter.CeConnection ?? (DbConnection)adapter.Connection;
                if (connection != null && adapter.Open()) {
                    try {
                        DbCommand cmd = connection.CreateCommand();
                        // The table is created on the first insert, on the same open connection as
                        // the insert.
                        if (!this.TableExists(adapter)) {
                            cmd.CommandText = "CREATE TABLE DS6Import (ClientGuid nvarchar(40) NOT NULL)";
                            cmd.ExecuteNonQuery();
                        }

                        // The command object is reused after the CREATE. A second call adds
                        // another row with the same Guid, which the constructor's scan still
                        // accepts.
                        cmd.CommandText = "INSERT INTO DS6Import (ClientGuid) VALUES (@ClientGuid)";
                        DbParameter parameter = cmd.CreateParameter();
                        parameter.ParameterName = "@ClientGuid";
                        parameter.Value = clientGuid.ToString();
                        cmd.Parameters.Add(parameter);
                        cmd.ExecuteNonQuery();
                        this.DatabaseGuid = clientGuid;
                    }
                    finally {
                        adapter.Close();
                    }
                }
            }
            catch (Exception ex) {
                OBLogger.WriteOBLog("Legacy database import check", ex.Message);
            }
        }

        /// <summary>
        /// Detects the table by running the constructor's query, and any exception counts as the
        /// table being missing.
        /// </summary>
        private bool TableExists(DS5DataAdapter adapter)
        {
            try {
                adapter.QueryDT(new SqlCommand("SELECT ClientGuid FROM DS6Import"));
                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        private DS5DataAdapter Adapter()
        {
            DS5DataAdapter adapter = new DS5DataAdapter();
            // The Compact check is given the server and database names joined with ";". The
            // remaining adapter arguments are passed as empty strings.
            if (ImportFromDmjobs.IsSqlServerCeFile(this.database.ServerName + ";" + this.database.DatabaseName)) {
                adapter.InitObDataAdapterCe(this.database.ServerName, this.database.DatabaseName, string.Empty);
            } else {
                adapter.InitObDataAdapter(this.database.ServerName, this.database.DatabaseName, string.Empty, string.Empty);
            }

            return adapter;
        }
    }
}
