/*
 * Creates a SQL Server Compact database file and runs SQL text against it through a connection
 * string built from a file path and an optional password. Callers set FileName and Password, call
 * NewDatabase to create the file if it is absent, then pass one or more scripts to RunScripts.
 * Each RunScripts call opens its own connection. It runs each script through a shared helper that
 * writes SqlCeException messages to the console instead of throwing, and returns the affected-row
 * counts added together.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;

namespace MELTAZA.ELNOREN.DrariBex
{
    public class SqlCe35Create
    {
        public SqlCe35Create()
        {
        }

        public SqlCe35Create(string fileName,string passWord)
        {
            FileName = fileName;
            Password = passWord;
        }
        public string FileName { set; get; }
        public string Password { set; get; }

        public string ConnectionString
        {
            get
            {
                // Without a password the string is only the data source, e.g. Data
                // Source='a.sdf';. A non-empty password appends Password=value; unquoted.
                string connStr = "Data Source='" + FileName + "';";
                if(!string.IsNullOrEmpty(Password))
                {
                    connStr = "Data Source='" + FileName + "'; Password=" + Password + ";";
                }
                return connStr;

            }
        }

        public int RunScripts(string script)
        {
            int rows = 0;

            if(!string.IsNullOrEmpty(script))
            {
                SqlCeCommand cmd = new SqlCeCommand();
                cmd.CommandType = CommandType.Text;
                cmd.Connection = new SqlCeConnection(ConnectionString);

                cmd.Connection.Open();
                // The script runs only when the connection reports Open; otherwise 0 is returned.
                if (cmd.Connection.State == ConnectionState.Open)
                {                  
                    cmd.CommandText = script;
                    rows = ExecuteNonQuery(cmd);
                    cmd.Connection.Close();
                }
            }
            
            return rows;
        }

        public int RunScripts(string[] scripts)
        {
            return RunScripts(scripts, this.ConnectionString);
        }

        public static int RunScripts(string[] scripts, string connectionString)
        {
            int rows = 0;

            if (scripts != null)
            {

                SqlCeCommand cmd = new SqlCeCommand();
                cmd.CommandType = CommandType.Text;
                cmd.Connection = new SqlCeConnection(connectionString);

                cmd.Connection.Open();
                if (cmd.Connection.State == ConnectionState.Open)
                {
                    // All scripts reuse one command and connection. A script that fails adds 0 and
                    // the loop continues with the next one.
                    foreach (var script in scripts)
                    {                                    
                        cmd.CommandText = script;
                        rows += ExecuteNonQuery(cmd);
                    }
                    cmd.Connection.Close();
                }
            }

            return rows;
        }

        public bool NewDatabase()
        {
            bool flag = false;

            // Returns false without creating anything when FileName is empty or the file already
            // exists.
            if (!string.IsNullOrEmpty(FileName) && !File.Exists(FileName))
            {
               SqlCeEngine se = new SqlCeEngine(this.ConnectionString);
               se.CreateDatabase();
               flag = true;
            }

            return flag;
        }

        private static int ExecuteNonQuery(SqlCeCommand cmd)
        {
            int rows = 0;
            try
            {                
                // A failed statement yields 0 rows, so callers cannot tell a failure from a
                // statement that affected nothing.
                rows = cmd.ExecuteNonQuery();
            }
            catch (SqlCeException e)
            {
                Console.WriteLine(e.Message);          
            }

            return rows;
        }
    }
}
