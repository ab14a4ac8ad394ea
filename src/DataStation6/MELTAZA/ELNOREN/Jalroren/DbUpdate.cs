/*
 * Writes the pending changes of a DataTable back to SQL Server inside a transaction that the
 * caller ends later. The caller sets Connection, calls OpenConnection, then ExecuteUpdate, then
 * CommitTransaction or RollbackTransaction, and finally Dispose. ExecuteUpdate builds a select
 * over the table's updatable columns and lets a command builder derive the insert, update and
 * delete commands. It then sends deleted, modified and added rows. After each successful insert,
 * the RowUpdated handler reads the new identity value and stores it in the row's key column.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;

namespace MELTAZA.ELNOREN.Jalroren
{
	/// <summary>
	/// Summary description for DbUpDate.
	/// </summary>
	internal class DbUpdate : IDisposable
	{
		#region Private Members
		//
		// Have we been disposed?
		//
		private bool disposed = false;
		/// <summary>
		/// Supplied by the caller through Connection; Dispose does not dispose it.
		/// </summary>
		private SqlConnection dbConnection = null;
		/// <summary>
		/// Reused for every inserted row to read back the identity value; ExecuteUpdate binds it to
		/// the connection and transaction before any row is sent.
		/// </summary>
		private SqlCommand cmdGetIdentity;
		/// <summary>
		/// Null until ExecuteUpdate begins one, so commit and rollback do nothing before then.
		/// </summary>
		private SqlTransaction transaction;
		#endregion

		public DbUpdate()
		{
			disposed = false;
			dbConnection = null;
			cmdGetIdentity = new SqlCommand();
		}

		#region Public Members
		//
		// Connection to database.
		//
		public SqlConnection Connection
		{
			get { return dbConnection; }
			set { dbConnection = value; }
		}

		#endregion

		#region Public Methods

		// Common methods for the connection and the transaction

		public void CommitTransaction()
		{
			if (transaction != null)
				transaction.Commit();
		}

		public void RollbackTransaction()
		{
			if (transaction != null)
				transaction.Rollback();
		}

		/// <summary>
		/// OpenConnection
		/// </summary>
		public void OpenConnection()
		{
			// Only a closed connection is opened, so calling this on an open connection has no
			// effect; without a Connection it does nothing.
			if (dbConnection != null && dbConnection.State == ConnectionState.Closed)
				dbConnection.Open();
		}
	
		/// <summary>
		/// ExecuteUpdate
		/// </summary>
		/// <param name="ds"></param>
		/// <param name="tableName"></param>
		/// <param name="continueUpdateOnError"></param>
		public void ExecuteUpdate(DataSet ds, string tableName, bool continueUpdateOnError)
		{
			// Looks the table up by name and delegates, so the name must match a table of the
			// DataSet.
			DataTable updTable = ds.Tables[tableName];
			ExecuteUpdate(updTable, continueUpdateOnError);
		}

		/// <summary>
		/// ExecuteUpdate
		/// </summary>
		public void ExecuteUpdate(DataTable updTable, bool continueUpdateOnError)
		{
			// Without an open connection the method returns silently and sends nothing, so
			// OpenConnection must be called first.
			if (dbConnection != null && dbConnection.State == ConnectionState.Open)
			{
				// Populate updTable with new values for bill adjusted
				//
				SqlDataAdapter da = new SqlDataAdapter(BuildSQL(updTable), dbConnection);

				// Assign handler to multiple inserts
				//
				da.RowUpdated += new SqlRowUpdatedEventHandler(da_RowUpdated);
				// When true, a failing row is marked with an error and the remaining rows are
				// still sent; when false, the first failure throws into the catch below.
				da.ContinueUpdateOnError = continueUpdateOnError;

				// Create insert, delete and updates commands
				//
				SqlCommandBuilder dbCmd = new SqlCommandBuilder(da);
				// Bracket quoting lets the generated commands use names that contain spaces or
				// reserved words.
				dbCmd.QuotePrefix = "[";
				dbCmd.QuoteSuffix = "]";
			
				// Discards any previously generated commands so the Get calls below derive them
				// from the current select.
				dbCmd.RefreshSchema();
			
				// The commands are fetched now so the transaction can be attached to them before
				// Update runs.
				SqlCommand cmdUpdate = dbCmd.GetUpdateCommand();
				SqlCommand cmdInsert = dbCmd.GetInsertCommand();
				SqlCommand cmdDelete = dbCmd.GetDeleteCommand();
				
				// Each call starts a new transaction and replaces the field, so the caller must
				// commit or roll back after each ExecuteUpdate. SQL Server requires every command
				// on a connection with an open local transaction to be enlisted in it, which is
				// why all four commands receive it.
				transaction = dbConnection.BeginTransaction();
				if (transaction != null)
				{
					cmdDelete.Transaction = transaction;
					cmdUpdate.Transaction = transaction;
					cmdInsert.Transaction = transaction;
					cmdGetIdentity.Transaction = transaction;
				}

				// @@IDENTITY gives the last identity value generated in the session; da_RowUpdated
				// reads it right after each insert.
				cmdGetIdentity.CommandText = "SELECT @@IDENTITY";
				cmdGetIdentity.Connection = dbConnection;

				try
				{
					//
					// Process addendum and bill adjustments
					//
					if (dbConnection.State == ConnectionState.Open)
					{
						// Rows are sent in three passes: deletions, then modifications, then
						// additions. A pass with no rows is skipped.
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
					// Wraps any failure, including a row error when ContinueUpdateOnError is
					// false. It adds the table name to the message and keeps the cause as inner
					// exception, and the transaction stays open for the caller to roll back.
					throw new ApplicationException(e.Message + Environment.NewLine + "Table: " + updTable.TableName, e);
				}
			}
		}
	#endregion

		#region Destructor, IDisposable, and Supporting Overloads

		/// <summary>
		/// Releases the transaction and the identity command but not the connection; a second call
		/// does nothing.
		/// </summary>
		public void Dispose()
		{
			// Call our overloaded Dispose()
			Dispose(true);

			// No need to finalize
			GC.SuppressFinalize(this);
		}	

		#endregion
		#region Private Methods

		/// <summary>
		/// BuildSQL
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		private static string BuildSQL(DataTable table)
		{
			// Lists columns in table order, leaving out those whose OBDoNotUpdate extended
			// property is true. For a table Bill with columns Id, Amount and a flagged Note, the
			// result is select [Bill].[Id], [Bill].[Amount] from Bill.
			string fields = string.Empty;
			for (int i = 0; i < table.Columns.Count; i++)
			{
				bool include = true;
				// When present, the property must hold a bool, otherwise the unboxing cast throws.
				if (table.Columns[i].ExtendedProperties.ContainsKey("OBDoNotUpdate"))
					if ((bool) table.Columns[i].ExtendedProperties["OBDoNotUpdate"])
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
		#endregion

		#region Private event handlers
		//
		// da_RowUpdated:
		//
		private void da_RowUpdated(Object sender, SqlRowUpdatedEventArgs e)
		{
			// Only successful inserts need the generated key; updates, deletes and failed rows are
			// ignored.
			if ((e.Status == UpdateStatus.Continue) && (e.StatementType == StatementType.Insert))
			{
				object obj = cmdGetIdentity.ExecuteScalar();
				// DBNull means the session has no identity value, and the row is left unchanged.
				if (obj != System.DBNull.Value)
				{
					// Modified on: 28/10/05 
					// Check to see if the pk is an idex
					//
					DataColumn[] cols = e.Row.Table.PrimaryKey;
					// With a single-column primary key the identity goes into that column.
					// AcceptChanges then marks the row unchanged so it counts as saved.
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
							// Without a single-column key the value goes into the first column,
							// but only if it is an Int32. For example, a table with no PrimaryKey
							// whose first column is an int Id receives the identity there.
							e.Row[0] = Convert.ToInt32(obj, CultureInfo.InvariantCulture);
							e.Row.AcceptChanges();
						}
					}
				}
			}
		}		
		#endregion

		#region Disposable

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing)
		{
			// Have we already been disposed? If so, do nothing.
			//
			if (disposed == false)
			{
				// Managed resources are released only when called from Dispose(); the flag is set
				// either way.
				if (disposing == true)
				{
					//
					// transaction
					//
					if (transaction != null)
					{
						transaction.Dispose();
						transaction = null;
					}
					//
					// cmdGetIdentity
					//
					if (cmdGetIdentity != null)
					{
						cmdGetIdentity.Dispose();
						cmdGetIdentity = null;
					}
				}
			}
			disposed = true;
		}
		#endregion
	}
}
