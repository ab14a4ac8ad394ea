/*
 * Compares a SQL Server Compact database file with a DataSet that describes the wanted tables,
 * columns, primary keys and seed rows, and on request brings the file into line with it.
 * CheckDBStatus only reads: for each specified table it checks that the table exists, then
 * compares columns, types, string lengths and expected rows. EnsureDBStatus creates the file if it
 * cannot be opened, then for each table either creates it or alters its columns and key, and
 * rewrites its rows from the specification. Each helper first calls CheckConnection, which
 * replaces the shared con field, so later steps work on the newest connection. Messages go through
 * Log to an optional file log and the Logged event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlServerCe;
using System.Data;
using System.Data.Common;
using System.IO;

namespace MELTAZA.ELNOREN.Data {
    /// <summary>
    /// The specification DataSet holds the target state: table names, column types and lengths,
    /// AutoIncrement, AllowDBNull, ReadOnly and primary keys, and any rows it holds are data the
    /// real table must contain.
    /// </summary>
    public class DBConfigureCE {
        /// <summary>
        /// Switches ProcessTable from checking to creating and altering. Only EnsureDBStatus sets
        /// it and no shown code clears it, so a later CheckDBStatus on the same instance also takes
        /// the modifying branch.
        /// </summary>
        private bool modifyTableContents = false;

        private string filename;
        private string password;
        /// <summary>
        /// Reassigned by every CheckConnection and by CreateNewDatabase; the adapters and commands
        /// in the helpers use whichever connection was built last.
        /// </summary>
        private SqlCeConnection con;
        private DataSet specification;
        /// <summary>
        /// Controls only the file log; the Logged event is raised whether or not this is set.
        /// </summary>
        private bool logging = false;

        public event DBLogEventHandler Logged;

        /// <summary>
        /// Only copies the file name, the plain password and the schema; nothing is opened until a
        /// check runs.
        /// </summary>
        public DBConfigureCE(DBConnectionParameter connectionParameter, DataSet schema) {
            filename = connectionParameter.DatabaseFilename;
            password = connectionParameter.DatabasePasswordPlain;
            specification = schema;
        }

        /// <summary>
        /// Stops at the first table that fails. A missing table fails here, because ProcessTable
        /// returns false for it while modifyTableContents is false.
        /// </summary>
        public bool CheckDBStatus() {
            Log("Checking status of database: " + filename);

            if(!CheckConnection()) {
                return false;
            }

            foreach(DataTable tbl in specification.Tables) {
                if(!ProcessTable(tbl.TableName)) {
                    return false;
                }
            }

            Log("Database up to date");

            return true;
        }

        /// <summary>
        /// When the file cannot be opened, a new one is created; CreateNewDatabase refuses an
        /// existing file, so a file that exists but fails to open makes this return false.
        /// </summary>
        public bool EnsureDBStatus() {
            Log("Ensuring status of database: " + filename);

            modifyTableContents = true;

            if(!CheckConnection()) {
                if(!CreateNewDatabase()) {
                    return false;
                }
            }

            foreach(DataTable tbl in specification.Tables) {
                if(!ProcessTable(tbl.TableName)) {
                    return false;
                }
            }

            Log("Database up to date");

            return true;
        }

        /// <summary>
        /// Reads every user table into a DataSet named after the file, so "store.sdf" gives a
        /// DataSet called "store". Returns null if the file is missing, cannot be opened, or any
        /// read fails.
        /// </summary>
        public DataSet GetDatabaseAsDataSet() {
            if(CheckConnection()) {
                DataSet ds = new DataSet(Path.GetFileNameWithoutExtension(filename));

                try {
                    con.Open();

                    SqlCeDataAdapter adapt = new SqlCeDataAdapter("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES", con);
                    DataTable dat = new DataTable();
                    adapt.Fill(dat);

                    foreach(DataRow row in dat.Rows) {
                        // Table names starting with "sys" in any letter case are skipped.
                        if(row[0].ToString().StartsWith("sys", StringComparison.InvariantCultureIgnoreCase)) {
                            continue;
                        }

                        adapt = new SqlCeDataAdapter("select * from " + row[0].ToString(), con);
                        // FillSchema runs before Fill so each table gets its key, types and
                        // lengths from the source before rows are loaded into it.
                        adapt.FillSchema(ds, SchemaType.Source, row[0].ToString());
                        adapt.Fill(ds, row[0].ToString());

                        Log("Read table: " + row[0].ToString());
                    }

                    con.Close();
                } catch(Exception ex) {
                    Log("Failed to read existing database: " + ex.GetType().FullName + " : " + ex.Message);

                    return null;
                }

                return ds;
            }

            return null;
        }

        /// <summary>
        /// Tests the file by opening and closing a fresh connection. The con field is replaced even
        /// when the open fails, and false is returned for a missing file or any open error.
        /// </summary>
        private bool CheckConnection() {
            if(!File.Exists(filename)) {
                Log("File does not exist");

                return false;
            }

            string constr;

            // A null or empty password leaves the Password key out of the connection string.
            if(string.IsNullOrEmpty(password)) {
                constr = "Data Source=" + filename + ";" +
                            "Persist Security Info=False;" +
                            "Max Database Size=" + 4091 + ";";
            } else {
                constr = "Data Source=" + filename + ";Password=" + password + ";" +
                            "Persist Security Info=False;Max Database Size=" + 4091;
            }

            con = new SqlCeConnection(constr);

            try {
                con.Open();
                con.Close();
            } catch(Exception ex) {
                Log("Failed to open database: " + ex.GetType().FullName + " : " + ex.Message);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Read-only comparison of one table with its specification; returns false and logs the
        /// first difference found. Rows are loaded only when the specification holds rows, since
        /// only the row check needs them.
        /// </summary>
        private bool CheckTable(string name) {
            if(!CheckConnection()) {
                return false;
            }

            DataTable actual = new DataTable(name);
            SqlCeDataAdapter adapt;

            try {
                adapt = new SqlCeDataAdapter("SELECT * FROM " + name, con);
                adapt.FillSchema(actual, SchemaType.Source);

                if(specification.Tables[name].Rows.Count > 0) {
                    adapt.Fill(actual);
                }
            }
            catch {
                Log("Failed to read schema for table: " + name);

                return false;
            }

            // Every specified column must exist with the same .NET type; extra columns in the real
            // table are not reported.
            foreach(DataColumn expCol in specification.Tables[name].Columns) {
                if(!actual.Columns.Contains(expCol.ColumnName)) {
                    Log("Table " + name + " is missing at least 1 column - " + expCol.ColumnName);

                    return false;
                }

                DataColumn actCol = actual.Columns[expCol.ColumnName];

                if(actCol.DataType != expCol.DataType) {
                    Log("Table " + name + ", column " + expCol.ColumnName + " is the wrong datatype");

                    return false;
                }

                // Strings are split at 1024 characters into nvarchar and ntext. For example actual
                // 100 and expected 2000 is reported as nvarchar-should-be-ntext, and actual 100
                // and expected 200 as a wrong length. A length of exactly 1024 passes the first
                // two tests and is only caught by the third.
                if(actCol.DataType == typeof(string)) {
                    if(actCol.MaxLength < 1024 && expCol.MaxLength > 1024) {
                        Log("Table " + name + ", column " + expCol.ColumnName + " is an nvarchar and should be ntext");

                        return false;
                    }

                    if(actCol.MaxLength > 1024 && expCol.MaxLength < 1024) {
                        Log("Table " + name + ", column " + expCol.ColumnName + " is an ntext and should be nvarchar");

                        return false;
                    }

                    if(actCol.MaxLength < 1024 && actCol.MaxLength != expCol.MaxLength) {
                        Log("Table " + name + ", column " + expCol.ColumnName + " in an nvarchar of the wrong length");

                        return false;
                    }
                }
            }

            // Each expected row is located in the real table through its primary key values, taken
            // in the order of the specification's key columns.
            foreach(DataRow expRw in specification.Tables[name].Rows) {
                object[] keys = new object[expRw.Table.PrimaryKey.Length];

                for(int i = 0; i < keys.Length; i++) {
                    keys[i] = expRw[expRw.Table.PrimaryKey[i]];
                }

                DataRow actRw;

                try {
                    // Rows.Find throws MissingPrimaryKeyException when the real table has no
                    // primary key, which is reported as a failure.
                    actRw = actual.Rows.Find(keys);
                } catch(MissingPrimaryKeyException) {
                    Log("Table " + name + " has a missing primary key");

                    return false;
                }

                if(actRw == null) {
                    Log("Table " + name + " has missing row(s)");

                    return false;
                }

                // Values are compared as strings, so a DBNull and an empty string compare equal.
                foreach(DataColumn cl in specification.Tables[name].Columns) {
                    if(expRw[cl].ToString() != actRw[cl.ColumnName].ToString()) {
                        Log("Table " + name + " has incorrect data");

                        return false;
                    }
                }
            }

            Log("Table " + name + " OK");

            return true;
        }

        /// <summary>
        /// Refuses to overwrite an existing file, creates a new database with SqlCeEngine, then
        /// proves it by opening and closing a connection. This connection string has no Max
        /// Database Size.
        /// </summary>
        private bool CreateNewDatabase() {
            if(File.Exists(filename)) {
                Log("File already exists: " + filename);

                return false;
            }

            string constr;

            if(string.IsNullOrEmpty(password)) {
                constr = "Data Source=" + filename + ";" +
                            "Persist Security Info=False;";
            } else {
                constr = "Data Source=" + filename + ";Password=" + password + ";" +
                            "Persist Security Info=False;";
            }

            try {
                SqlCeEngine eng = new SqlCeEngine(constr);
                eng.CreateDatabase();

                con = new SqlCeConnection(constr);
                con.Open();
                con.Close();
            } catch(Exception ex) {
                Log("Failed to create new database: " + ex.GetType().FullName + " : " + ex.Message);

                return false;
            }

            Log("Created new database: " + filename);

            return true;
        }

        /// <summary>
        /// Builds and runs one CREATE TABLE statement from the specification, then seeds its rows.
        /// Example: table T with Id int, AutoIncrement, not null, and key Id gives roughly "CREATE
        /// TABLE [T] ( [Id] [int]IDENTITY (1, 1)  NOT NULL , CONSTRAINT [PK_T] PRIMARY KEY ( [Id] )
        /// )".
        /// </summary>
        private bool CreateTable(string name) {
            if(!CheckConnection()) {
                return false;
            }

            if(con.State != ConnectionState.Open) {
                try {
                    con.Open();
                }
                catch(Exception) {
                    return false;
                }
            }

            // Each column line ends with a comma, so a following constraint clause is needed or
            // the last comma must be removed.
            StringBuilder sb = new StringBuilder("CREATE TABLE [");

            sb.Append(name);
            sb.AppendLine("] (");

            foreach(DataColumn cl in specification.Tables[name].Columns) {
                sb.Append("[" + cl.ColumnName + "] ");
                sb.Append(GetSQLCETypeName(cl));

                if(cl.AutoIncrement) {
                    sb.Append("IDENTITY (1, 1) ");
                }

                if(cl.AllowDBNull) {
                    sb.Append(" NULL ");
                } else {
                    sb.Append(" NOT NULL ");
                }

                sb.AppendLine(",");
            }

            if(specification.Tables[name].PrimaryKey.Length > 0) {
                sb.AppendLine("CONSTRAINT [PK_" + name + "] PRIMARY KEY");
                sb.AppendLine("(");

                foreach(DataColumn cl in specification.Tables[name].PrimaryKey) {
                    sb.AppendLine("[" + cl.ColumnName + "]");
                }

                sb.AppendLine(")");
            } else {
                // Without a key, the comma before the final newline is removed; Length - 3 points
                // at it only when Environment.NewLine is two characters long, as on Windows.
                sb.Remove(sb.Length - 3, 1);
            }

            sb.AppendLine(")");

            SqlCeCommand comm = new SqlCeCommand(sb.ToString(), con);

            try {
                comm.ExecuteNonQuery();
            }
            catch(Exception ex) {
                Log("Failed to create new table: " + name + " : " + ex.GetType().FullName + " : " + ex.Message);

                return false;
            }

            Log("Created table " + name + " OK");

            // A new table gets its seed rows straight away, and a failed seed makes creation
            // report false.
            if(specification.Tables[name].Rows.Count > 0) {
                return ModifyTableData(name);
            }

            return true;
        }

        /// <summary>
        /// Maps a column's .NET type to a SQL CE type name. Strings longer than 1024 become ntext,
        /// others nvarchar of their MaxLength, so 1024 gives "[nvarchar] (1024)" and 1025 gives
        /// "[ntext]". A double maps to float and a float to real.
        /// </summary>
        private string GetSQLCETypeName(DataColumn column) {
            Type t = column.DataType;

            if(t == typeof(string)) {
                if(column.MaxLength > 1024) {
                    return "[ntext]";
                } else {
                    return "[nvarchar] (" + column.MaxLength + ")";
                }
            }

            if(t == typeof(int)) {
                return "[int]";
            }

            if(t == typeof(DateTime)) {
                return "[datetime]";
            }

            if(t == typeof(float)) {
                return "[real]";
            }

            if(t == typeof(double)) {
                return "[float]";
            }

            if(t == typeof(byte)) {
                return "[tinyint]";
            }
            
            if(t == typeof(Guid)) {
                return "[uniqueidentifier]";
            }

            if(t == typeof(Int16)) {
                return "[smallint]";
            }

            if(t == typeof(Int64)) {
                return "[bigint]";
            }

            if(t == typeof(byte[])) {
                // A read-only byte array is treated as a rowversion column; ModifyTableData leaves
                // such columns out of its inserts.
                if(column.ReadOnly) {
                    return "[rowversion]";
                } else {
                    return "[image]";
                }
            }

            if(t == typeof(bool)) {
                return "[bit]";
            }

            return "*****";
        }

        /// <summary>
        /// Each message goes to the file log only while Logging is on, and to Logged subscribers
        /// every time.
        /// </summary>
        private void Log(string message) {
            if(logging) {
                MELTAZA.ELNOREN.Tools.OBFileUtilities.WriteOBLog("DBConfigureCE", message);
            }

            OnLogged(message);
        }

        /// <summary>
        /// Replaces every row of a table with the specification's rows. First it checks that all
        /// specified columns exist, then deletes all rows, turns on IDENTITY_INSERT when a column
        /// auto-increments so stored identity values can be written back, inserts row by row, and
        /// turns identity insert off again.
        /// </summary>
        private bool ModifyTableData(string name) {
            if(!CheckConnection()) {
                return false;
            }

            DataTable actual = new DataTable(name);
            SqlCeDataAdapter adapt;

            try {
                if(con.State != ConnectionState.Open) {
                    con.Open();
                }

                adapt = new SqlCeDataAdapter("SELECT * FROM " + name, con);
                adapt.FillSchema(actual, SchemaType.Source);
            }
            catch {
                Log("Failed to read schema for table: " + name);

                return false;
            }

            bool identityInsert = false;

            // Any missing column stops the method before the delete runs, so existing data is
            // kept.
            foreach(DataColumn cl in specification.Tables[name].Columns) {
                if(!actual.Columns.Contains(cl.ColumnName)) {
                    Log("Table " + name + " failed sanity check in ModifyTableData");

                    return false;
                }

                if(cl.AutoIncrement) {
                    identityInsert = true;
                }
            }

            try {
                SqlCeCommand sqlClear = new SqlCeCommand("DELETE FROM [" + name + "];\n", con);
                sqlClear.ExecuteNonQuery();

                if(identityInsert) {
                    SqlCeCommand sqlIdentOn = new SqlCeCommand("SET IDENTITY_INSERT [" + name + "] ON", con);
                    sqlIdentOn.ExecuteNonQuery();
                }
            }
            catch(Exception ex) {
                Log("Failed to clear table: " + name + " : " + ex.GetType().FullName + " : " + ex.Message);

                return false;
            }

            // Only AutoIncrement or writable columns are listed. For columns Id (AutoIncrement),
            // Name and Stamp (ReadOnly) the text becomes "INSERT INTO [T] (Id,Name) VALUES
            // (@Id,@Name)".
            string cmd = "INSERT INTO [" + name + "] (";

            foreach(DataColumn cl in specification.Tables[name].Columns) {
                if(cl.AutoIncrement || !cl.ReadOnly) {
                    cmd += cl.ColumnName + ",";
                }
            }

            cmd = cmd.TrimEnd(new char[] { ',', ' ' });
            cmd += ") VALUES (";

            foreach(DataColumn cl in specification.Tables[name].Columns) {
                if(cl.AutoIncrement || !cl.ReadOnly) {
                    cmd += "@" + cl.ColumnName + ",";
                }
            }

            cmd = cmd.TrimEnd(new char[] { ',', ' ' });
            cmd += ")";

            foreach(DataRow rw in specification.Tables[name].Rows) {
                // A new command is built for each row and disposed in the finally block, whether
                // or not the insert succeeds.
                SqlCeCommand ins = new SqlCeCommand();
                ins.Connection = con;
                ins.CommandText = cmd;

                foreach(DataColumn cl in specification.Tables[name].Columns) {
                    if(cl.AutoIncrement || !cl.ReadOnly) {
                        // Parameters are typed by the column's .NET type, and each value is taken
                        // from the current specification row by column name.
                        SqlCeParameter param = new SqlCeParameter(cl.ColumnName, cl.DataType);
                        param.SourceColumn = cl.ColumnName;
                        param.Value = rw[cl.ColumnName];
                        ins.Parameters.Add(param);
                    }
                }

                ins.Prepare();

                try {
                    try {
                        int res = ins.ExecuteNonQuery();
                    }
                    catch(Exception ex) {
                        Log("Failed to insert data into: " + name + " : " + ex.GetType().FullName + " : " + ex.Message);

                        // On a failed insert, rows written so far stay in the table and the
                        // IDENTITY_INSERT OFF step below is not reached.
                        return false;
                    }
                }
                finally {
                    ins.Dispose();
                }
            }

            try {
                if(identityInsert) {
                    // Identity insert is turned off only after every row has been inserted.
                    SqlCeCommand sqlIdentOff = new SqlCeCommand("SET IDENTITY_INSERT [" + name + "] OFF", con);
                    sqlIdentOff.ExecuteNonQuery();
                }
            }
            catch(Exception ex) {
                Log("Failed to turn off identity insert: " + name + " : " + ex.GetType().FullName + " : " + ex.Message);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Brings an existing table's structure into line by collecting ALTER statements separated
        /// by semicolons and running each one as a separate command. It changes column types and
        /// nvarchar lengths, adds missing columns and rebuilds the primary key, then reseeds rows;
        /// columns not in the specification are left alone.
        /// </summary>
        private bool ModifyTable(string name) {
            if(!CheckConnection()) {
                return false;
            }

            bool any = false;
            StringBuilder sbAlter = new StringBuilder();

            DataTable actual = new DataTable(name);
            SqlCeDataAdapter adapt;

            try {
                if(con.State != ConnectionState.Open) {
                    con.Open();
                }

                adapt = new SqlCeDataAdapter("SELECT * FROM " + name, con);
                adapt.FillSchema(actual, SchemaType.Source);
            }
            catch(Exception ex) {
                Log("Failed to load schema for: " + name + " : " + ex.GetType().FullName + " : " + ex.Message);

                return false;
            }

            // Check the primary keys

            bool pkChg = false;

            // Keys count as unchanged only when both have the same number of columns and every
            // specified key column name is found in the real key; column order is not compared.
            if(specification.Tables[name].PrimaryKey.Length == actual.PrimaryKey.Length) {
                foreach(DataColumn cl in specification.Tables[name].PrimaryKey) {
                    bool exists = false;

                    foreach(DataColumn pcl in actual.PrimaryKey) {
                        DataColumn ccl = pcl;

                        if(cl.ColumnName == ccl.ColumnName) {
                            exists = true;
                        }
                    }

                    if(!exists) {
                        pkChg = true;
                        any = true;

                        break;
                    }
                }
            } else {
                pkChg = true;
                any = true;
            }

            foreach(DataColumn cl in specification.Tables[name].Columns) {
                if(actual.Columns.Contains(cl.ColumnName)) {
                    // Check metadata

                    DataColumn aCl = actual.Columns[cl.ColumnName];
                    bool ignoreLength = false;

                    // An nvarchar whose length differs is altered only if the new length stays
                    // under 1024. For example 50 to 100 becomes an ALTER COLUMN to nvarchar (100).
                    // Crossing between nvarchar and ntext either way returns false before any
                    // statement runs.
                    if(aCl.DataType == typeof(string)) {
                        if(aCl.MaxLength < 1024) {
                            if(aCl.MaxLength != cl.MaxLength) {
                                if(cl.MaxLength < 1024) {
                                    ignoreLength = true;
                                } else {
                                    Log("Unsupported change required (NVarChar to NText): " + name);
                                    return false;
                                }
                            }
                        }
                        else {
                            if(cl.MaxLength < 1024) {
                                Log("Unsupported change required (NText to NVarChar): " + name);
                                return false;
                            }
                        }
                    }

                    if(aCl.DataType != cl.DataType || ignoreLength) {
                        sbAlter.AppendLine("ALTER TABLE [" + name + "]");
                        sbAlter.AppendLine("ALTER COLUMN [" + cl.ColumnName + "] " + GetSQLCETypeName(cl) + ";");

                        any = true;

                        // A type change on a column of the real key forces the key to be rebuilt.
                        foreach(DataColumn pkc in actual.PrimaryKey) {
                            DataColumn apkc = pkc;

                            if(aCl.ColumnName == apkc.ColumnName) {
                                pkChg = true;
                            }
                        }
                    }
                }
                else {
                    // Create column

                    sbAlter.AppendLine("ALTER TABLE [" + name + "]");
                    // Missing columns are added with the same type, IDENTITY and NULL rules that
                    // CreateTable uses.
                    sbAlter.Append("ADD ");
                    sbAlter.Append("[" + cl.ColumnName + "] ");
                    sbAlter.Append(GetSQLCETypeName(cl));

                    if(cl.AutoIncrement) {
                        sbAlter.Append("IDENTITY (1, 1) ");
                    }

                    if(cl.AllowDBNull) {
                        sbAlter.Append(" NULL ");
                    }
                    else {
                        sbAlter.Append(" NOT NULL ");
                    }

                    sbAlter.AppendLine(";");

                    any = true;
                }
            }

            if(pkChg) {
                if(actual.PrimaryKey.Length > 0) {
                    // The drop is inserted at the front so the old constraint is gone before any
                    // column is altered, and the new constraint is appended after all column
                    // changes.
                    sbAlter.Insert(0, "ALTER TABLE [" + name + "] DROP CONSTRAINT [PK_" + name + "];\n");
                }

                if(specification.Tables[name].PrimaryKey.Length > 0) {
                    sbAlter.AppendLine("ALTER TABLE [" + name + "]");
                    sbAlter.AppendLine("ADD CONSTRAINT [PK_" + name + "] PRIMARY KEY CLUSTERED");
                    sbAlter.AppendLine("(");

                    foreach(DataColumn pkc in specification.Tables[name].PrimaryKey) {
                        sbAlter.AppendLine("[" + pkc.ColumnName + "]");
                    }

                    sbAlter.AppendLine(");");
                }
            }

            // With no differences nothing runs, and rows are not rewritten in this method.
            if(!any) {
                return true;
            }

            // Trim removes the trailing newline so no whitespace-only piece follows the last
            // semicolon, and RemoveEmptyEntries drops empty pieces.
            string[] cmds = sbAlter.ToString().Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach(string sql in cmds) {
                SqlCeCommand comm = new SqlCeCommand(sql, con);

                try {
                    comm.ExecuteNonQuery();
                }
                catch(Exception ex) {
                    Log("Failed to modify table: " + name + " : " + ex.GetType().FullName + " : " + ex.Message);

                    return false;
                }
            }

            Log("Table " + name + " modified OK");

            if(specification.Tables[name].Rows.Count > 0) {
                // Rows are reseeded after a successful alteration, and the result of that call is
                // not checked here.
                ModifyTableData(name);
            }

            return true;
        }

        /// <summary>
        /// With modification on, an existing table is altered and then reseeded when the
        /// specification has rows, and a missing table is created. With it off, an existing table
        /// is only compared and a missing one fails.
        /// </summary>
        private bool ProcessTable(string tableName) {
            if(TableExists(tableName)) {
                if(modifyTableContents) {
                    if(!ModifyTable(tableName)) {
                        return false;
                    }
                    else if(specification.Tables[tableName].Rows.Count > 0) {
                        return ModifyTableData(tableName);
                    }
                    else
                        return true;
                } else {
                    return CheckTable(tableName);
                }
            } else {
                if(modifyTableContents) {
                    return CreateTable(tableName);
                } else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Looks the name up in INFORMATION_SCHEMA.TABLES through a parameter; a null name is sent
        /// as DBNull and matches no row. An error from Fill is not caught here and reaches the
        /// caller.
        /// </summary>
        private bool TableExists(string name) {
            if(!CheckConnection()) {
                return false;
            }

            SqlCeDataAdapter adapt = new SqlCeDataAdapter("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME=@name", con);
            adapt.SelectCommand.Parameters.AddWithValue("@name", (object)name ?? DBNull.Value);
            DataTable dat = new DataTable();

            adapt.Fill(dat);

            if(dat.Rows.Count > 0) {
                return true;
            }

            Log("Table " + name + " does not exist");

            return false;
        }

        /// <summary>
        /// Raises Logged with this instance as sender when at least one handler is attached; a
        /// subclass can override it to receive every message.
        /// </summary>
        protected virtual void OnLogged(string message) {
            if(Logged != null) {
                Logged(this, message);
            }
        }

        /// <summary>
        /// Turns writing to the file log on or off; Logged subscribers get every message either
        /// way.
        /// </summary>
        public bool Logging {
            get { return logging; }
            set { logging = value; }
        }
    }
}
