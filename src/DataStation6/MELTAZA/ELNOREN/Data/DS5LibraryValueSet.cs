/*
 * Loads named sets of library values by joining LibraryValueSets to LibraryValues and grouping the
 * joined rows into DS5LibraryValueSet objects by type and name. For each row it then fetches the
 * actual value from the table named in the row's DataTable column and stores it under the row's
 * ValueKey. RowValue is a local helper that reads a typed column or falls back to the type's
 * default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace MELTAZA.ELNOREN.Data
{
    class DS5LibraryValueSet
    {
        public DS5LibraryValueSet()
        {
            PropertyValues = new Dictionary<string, object>();
        }
        public string SetType { get; set; }
        public string SetName { get; set; }
        public Dictionary<string, object> PropertyValues { get; set; }

        /// <summary>
        /// Returns an empty list if the connection is closed or the join returns null. It runs one
        /// extra query for every joined row.
        /// </summary>
        public static List<DS5LibraryValueSet> GetLibraryValueSets(DS5DataAdapter obda)
        {
            var libValues = new List<DS5LibraryValueSet>();

            if (obda.IsConnectionOpen())
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.CommandText = "select * from LibraryValueSets LEFT JOIN LibraryValues ON LibraryValueSets.ValueSetID = LibraryValues.ValueSetID ORDER BY LibraryValueSets.ValueSetID";

                DataTable dtValueSets = obda.QueryDT(sqlCommand);
                if (dtValueSets != null)
                {
                    DS5LibraryValueSet valueSet = null;
                    string lastSetType = "";
                    string lastSetName = "";
                    foreach (DataRow row in dtValueSets.Rows)
                    {
                        string setType = RowValue<string>(row, "ValueSetType");
                        string setName = RowValue<string>(row, "ValueSetName");

                        // Grouping relies on ORDER BY ValueSetID keeping a set's rows next to each
                        // other. A new set starts whenever the type or name differs from the
                        // previous row. For example, rows (A,X),(A,X),(B,Y) give two sets.
                        if (valueSet == null || setType != lastSetType || setName != lastSetName)
                        {
                            valueSet = new DS5LibraryValueSet();
                            valueSet.SetType = setType;
                            valueSet.SetName = setName;

                            libValues.Add(valueSet);
                        }

                        lastSetType = setType;
                        lastSetName = setName;

                        string valueKey = RowValue<string>(row, "ValueKey");
                        string valueDatatableName = RowValue<string>(row, "DataTable");
                        int valueId = RowValue<int>(row, "ValueId");

                        SqlCommand sqlCommand2 = new SqlCommand();
                        sqlCommand2.CommandType = CommandType.Text;
                        // The table name comes from data, so it is bracket-quoted with every ']'
                        // doubled to keep it a single identifier, and null becomes an empty name.
                        // Only the id is passed as a parameter.
                        sqlCommand2.CommandText = "select myValue from [" + (valueDatatableName ?? string.Empty).Replace("]", "]]") + "] WHERE id=@id";
                        sqlCommand2.Parameters.AddWithValue("@id", valueId);
                        DataTable dtValues = obda.QueryDT(sqlCommand2);
                        // A value is stored only when exactly one row matches, so zero or several
                        // matches leave the key absent. A repeated ValueKey within a set
                        // overwrites the earlier value, and myValue is stored as read, DBNull
                        // included.
                        if(dtValues != null && dtValues.Rows.Count == 1)
                        {
                            object myValue = dtValues.Rows[0]["myValue"];
                            valueSet.PropertyValues[valueKey] = myValue;
                        }
                    }            
                }
            }

            return libValues;
        }

        /// <summary>
        /// Returns default(T) when the row is null, the column is missing or the value is not a T.
        /// DBNull fails the type check, so a null column gives null for string and 0 for int. The
        /// boxed default is cast back, which unboxes to default for value types.
        /// </summary>
        public static T RowValue<T>(DataRow row, string columnName)
        {
            object value = default(T);
            if (row != null && row.Table.Columns.Contains(columnName) && row[columnName] is T)
            {
                value = row[columnName];
            }
            return (T)value;
        }
    }

}
