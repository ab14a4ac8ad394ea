using System;
using System.Collections.Generic;
using System.Data;
using MELTAZA.ELNOREN.Jalroren;
using System.Collections.ObjectModel;
using System.Data.SqlClient;

namespace DataBaseMaintenance
{
    /// <summary>
    /// Holds the INFORMATION_SCHEMA.COLUMNS rows for one table name; all rows for that name are
    /// kept, even when several schemas share it.
    /// </summary>
    public class Columns
    {
        /// <summary>
        /// Leaves Table null, so reading ColumnNames on an instance built this way throws.
        /// </summary>
        public Columns()
        {

        }

        public Columns(DataTable table, string tableName)
        {
            Table = table;
            TableName = tableName;
        }

        public DataTable Table { get; private set; }
        public string TableName { get; private set; }

        // Property returning the list of column names
        public List<string> ColumnNames
        {
            get
            {
                List<string> columnNames = new List<string>(); // Create a new list

                // Names come back in whatever row order the query returned, since the query has no
                // ORDER BY.
                foreach (DataRow row in this.Table.Rows)
                {
                    columnNames.Add(row["COLUMN_NAME"].ToString());
                }
                return columnNames;
            }
        }

        // Local method for a list of the columns in a table
        public static ReadOnlyCollection<Columns> ColumnInformation(IOBDataAdapter da,
            ReadOnlyCollection<string> tables)
        {
            List<Columns> columns = new List<Columns>();
            // One command is reused for every table, so the parameter list must be cleared before
            // each new value is added.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;

            foreach (string tableName in tables)
            {
                cmd.CommandText = "SELECT * FROM INFORMATION_SCHEMA.COLUMNS where TABLE_NAME=@TableName";
                cmd.Parameters.Clear();
                // A null table name is sent as DBNull; "TABLE_NAME = NULL" never matches, so that
                // entry gets an empty table.
                cmd.Parameters.AddWithValue("@TableName", (object)tableName ?? DBNull.Value);
                // this can handle therecords for more than ONE identified table
                // due to the Where clause being added
                Columns column = new Columns(da.QueryDT(cmd, true), tableName);
                // Results keep the order of the input list, and a duplicate name yields a second
                // entry.
                columns.Add(column);
            }

            // convert List<Columns> --> ReadOnlyCollection<Columns>
            return new ReadOnlyCollection<Columns>(columns);
        }
    }
}
