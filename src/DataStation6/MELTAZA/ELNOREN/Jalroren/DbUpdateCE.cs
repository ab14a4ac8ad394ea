/*
 * Applies the pending changes of a DataTable to a SQL Server Compact database through the
 * SqlServerCe provider. The connection comes from the constructor, and OpenConnection opens it if
 * it is closed. ExecuteUpdate derives commands from a select over the table's updatable columns
 * and sends deleted, modified and added rows in one transaction, which CommitTransaction or
 * RollbackTransaction then ends. After each successful insert, the RowUpdated handler reads
 * @@IDENTITY and writes the value into the row's key column.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;

namespace MELTAZA.ELNOREN.Jalroren
{
    /// <summary>
    /// Summary description for DbUpdateCE.
    /// </summary>
    internal class DbUpdateCE : IDisposable
    {
        #region Private Members
        //
        // Have we been disposed?
        //
        private bool disposed = false;
        /// <summary>
        /// Shared by all inserted rows to read the generated identity; created by the constructor
        /// and bound to the connection and transaction in ExecuteUpdate.
        /// </summary>
        private SqlCeCommand cmdGetIdentity;
        /// <summary>
        /// Set only through the constructor. With the parameterless constructor it stays null, and
        /// OpenConnection and ExecuteUpdate then do nothing.
        /// </summary>
        private SqlCeConnection dbConnection = null;
        /// <summary>
        /// Replaced by each ExecuteUpdate call; commit and rollback act on the most recent one.
        /// </summary>
        private SqlCeTransaction transaction;
        #endregion

        #region Constructors and Destructor
        public DbUpdateCE()
        {
            dbConnection = null;
            cmdGetIdentity = new SqlCeCommand();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the identity command exists before the
        /// connection is stored.
        /// </summary>
        public DbUpdateCE(SqlCeConnection dbConnection)
            : this()
        {
            this.dbConnection = dbConnection;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds the select the command builder derives insert, update and delete from, listing
        /// columns in table order except those whose OBDoNotUpdate property is true. For a table
        /// Item with columns Id, Name and a flagged Calc, the result is select [Item].[Id],
        /// [Item].[Name] from Item.
        /// </summary>
        private static string BuildSQL(DataTable table)
        {
            string fields = string.Empty;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                bool include = true;
                // A present OBDoNotUpdate must be a bool, otherwise the unboxing cast throws
                // InvalidCastException.
                if (table.Columns[i].ExtendedProperties.ContainsKey("OBDoNotUpdate"))
                    if ((bool)table.Columns[i].ExtendedProperties["OBDoNotUpdate"])
                        include = false;

                if (include)
                {
                    if (fields.Length > 0)
                        fields += ", [" + table.TableName + "].[" + table.Columns[i].ColumnName + "]";
                    else
                        fields += "[" + table.TableName + "].[" + table.Columns[i].ColumnName + "]";
                }
            }
            fields = "select " + fields + " from " + table.TableName;
            return fields;
        }

        private void da_RowUpdated(Object sender, SqlCeRowUpdatedEventArgs e)
        {
            // Runs once per row sent; only successful inserts go on, since only they create an
            // identity value.
            if ((e.Status == UpdateStatus.Continue) && (e.StatementType == StatementType.Insert))
            {
                // Runs on the same connection and transaction as the insert that just completed.
                object obj = cmdGetIdentity.ExecuteScalar();
                if (obj != System.DBNull.Value)
                {
                    // Check to see if the pk is an idex
                    //
                    DataColumn[] cols = e.Row.Table.PrimaryKey;
                    // A single-column primary key receives the identity, and AcceptChanges clears
                    // the Added state so the row is treated as saved.
                    if (cols.Length == 1)
                    {
                        e.Row[cols[0]] = Convert.ToInt32(obj, CultureInfo.InvariantCulture);
                        e.Row.AcceptChanges();
                    }
                    else
                    {
                        // Check if first column is the PK
                        if (e.Row.Table.Columns[0].DataType.Equals(typeof(System.Int32)))
                        {
                            // With a composite or absent key the first column is used, but only
                            // when it is an Int32; other tables are left as they are.
                            e.Row[0] = Convert.ToInt32(obj, CultureInfo.InvariantCulture);
                            e.Row.AcceptChanges();
                        }
                    }
                }
            }
        }

        // Common methods for the connection and the transaction

        public void CommitTransaction()
        {
            // Does nothing if ExecuteUpdate never began a transaction.
            if (transaction != null)
                transaction.Commit();
        }

        public void ExecuteUpdate(DataTable updTable, bool continueUpdateOnError)
        {
            // With a null or unopened connection nothing is sent and no error is raised.
            if (dbConnection != null && dbConnection.State == ConnectionState.Open)
            {
                // Populate updTable with new values for bill adjusted
                //
                SqlCeDataAdapter da = new SqlCeDataAdapter(BuildSQL(updTable), dbConnection);

                // Assign handler to multiple inserts
                //
                da.RowUpdated += new SqlCeRowUpdatedEventHandler(da_RowUpdated);
                // True lets the adapter flag failing rows and go on; false makes the first failure
                // throw into the catch below.
                da.ContinueUpdateOnError = continueUpdateOnError;

                // Create insert, delete and updates commands
                //
                SqlCeCommandBuilder dbCmd = new SqlCeCommandBuilder(da);
                // Brackets let the generated commands quote names with spaces or reserved words.
                dbCmd.QuotePrefix = "[";
                dbCmd.QuoteSuffix = "]";

                // Clears earlier generated commands so the Get calls derive them from the select
                // above.
                dbCmd.RefreshSchema();

                // Fetching the commands now lets the transaction be attached before any Update
                // runs.
                SqlCeCommand cmdUpdate = dbCmd.GetUpdateCommand();
                SqlCeCommand cmdInsert = dbCmd.GetInsertCommand();
                SqlCeCommand cmdDelete = dbCmd.GetDeleteCommand();

                // A new transaction per call overwrites the field, so each ExecuteUpdate must be
                // followed by a commit or rollback.
                transaction = dbConnection.BeginTransaction();
                if (transaction != null)
                {
                    cmdDelete.Transaction = transaction;
                    cmdUpdate.Transaction = transaction;
                    cmdInsert.Transaction = transaction;
                    cmdGetIdentity.Transaction = transaction;
                }

                // Read after each insert by da_RowUpdated.
                cmdGetIdentity.CommandText = "SELECT @@IDENTITY";
                cmdGetIdentity.Connection = dbConnection;

                try
                {
                    //
                    // Process addendum and bill adjustments
                    //
                    if (dbConnection.State == ConnectionState.Open)
                    {
                        // Three passes: deletions first, then modified rows, then added rows.
                        // Empty passes are skipped, so a table without changes sends nothing but
                        // still leaves a transaction open.
                        DataRow[] updateRows = updTable.Select(null, null, DataViewRowState.Deleted);
                        if (updateRows.Length > 0)
                            da.Update(updateRows);

                        updateRows = updTable.Select(null, null, DataViewRowState.ModifiedCurrent);
                        if (updateRows.Length > 0)
                            da.Update(updateRows);

                        updateRows = updTable.Select(null, null, DataViewRowState.Added);
                        if (updateRows.Length > 0)
                            da.Update(updateRows);

                        da.Dispose();
                    }
                }
                catch (Exception e)
                {
                    // Adds the table name to the message and keeps the cause as inner exception;
                    // the transaction is left for the caller to roll back.
                    throw new ApplicationException(e.Message + Environment.NewLine + "Table: " + updTable.TableName, e);
                }
            }
        }

        /// <summary>
        /// OpenConnection
        /// </summary>
        public void OpenConnection()
        {
            // Opens only a closed connection; a null or already open one is left as it is.
            if (dbConnection != null && dbConnection.State == ConnectionState.Closed)
                dbConnection.Open();
        }

        public void RollbackTransaction()
        {
            // Does nothing when no transaction was started.
            if (transaction != null)
                transaction.Rollback();
        }
        #endregion

        #region Disposable
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Call our overloaded Dispose()
            Dispose(true);

            // No need to finalize
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // Have we already been disposed? If so, do nothing.
            //
            if (disposing == true && disposed == false)
            {
                // Sets the flag once; repeated calls have no further effect.
                disposed = true;
            }
        }
        #endregion
    }
}
