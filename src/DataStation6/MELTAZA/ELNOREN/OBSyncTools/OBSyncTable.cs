/*
 * Describes one table to sync: its name, an optional filter clause with parameters, and its column
 * and filter-column sets. A new table is included in sync until IncludeInSync is cleared.
 */
namespace MELTAZA.ELNOREN.OBSyncTools
{
    using System.Collections.Generic;

    public class OBSyncTable
    {
        /// <summary>
        /// FilterClause, Parameter and both column collections stay null until a caller or
        /// deserializer sets them.
        /// </summary>
        public OBSyncTable()
        {
            this.IncludeInSync = true;
        }

        public OBSyncTable(string tableName)
            : this()
        {
            this.TableName = tableName;
        }

        public bool IncludeInSync { get; set; }

        public string TableName { get; set; }

        public string FilterClause { get; set; }

        public List<OBSyncParameter> Parameter { get; set; }

        public OBSyncColumns ColumnDefinitions { get; set; }

        public OBSyncColumns FilterColumns { get; set; }
    }
}
