// Stand-in for System.Data.SqlServerCe.SqlCeDataAdapter, SqlCeCommandBuilder and the row-updated
// event types: fill and update DataTables through the stand-in's commands.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Fills and updates DataTables through DbDataAdapter and raises row events with the SqlCe
    /// argument types; the command builder quotes names in brackets and hooks an adapter's
    /// RowUpdating.
    /// </summary>
    public delegate void SqlCeRowUpdatedEventHandler(object sender, SqlCeRowUpdatedEventArgs e);

    public delegate void SqlCeRowUpdatingEventHandler(object sender, SqlCeRowUpdatingEventArgs e);

    public sealed class SqlCeRowUpdatedEventArgs : RowUpdatedEventArgs
    {
        public SqlCeRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) { }

        public new SqlCeCommand Command { get { return (SqlCeCommand)base.Command; } }
    }

    public sealed class SqlCeRowUpdatingEventArgs : RowUpdatingEventArgs
    {
        public SqlCeRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
            : base(row, command, statementType, tableMapping) { }
    }

    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter() { }

        public SqlCeDataAdapter(SqlCeCommand selectCommand) { SelectCommand = selectCommand; }

        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection)
        {
            SelectCommand = new SqlCeCommand(selectCommandText, selectConnection);
        }

        public SqlCeDataAdapter(string selectCommandText, string selectConnectionString)
            : this(selectCommandText, new SqlCeConnection(selectConnectionString)) { }

        public event SqlCeRowUpdatedEventHandler RowUpdated;

        public event SqlCeRowUpdatingEventHandler RowUpdating;

        public new SqlCeCommand SelectCommand { get { return (SqlCeCommand)base.SelectCommand; } set { base.SelectCommand = value; } }
        public new SqlCeCommand InsertCommand { get { return (SqlCeCommand)base.InsertCommand; } set { base.InsertCommand = value; } }
        public new SqlCeCommand UpdateCommand { get { return (SqlCeCommand)base.UpdateCommand; } set { base.UpdateCommand = value; } }
        public new SqlCeCommand DeleteCommand { get { return (SqlCeCommand)base.DeleteCommand; } set { base.DeleteCommand = value; } }

        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            return new SqlCeRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            return new SqlCeRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override void OnRowUpdated(RowUpdatedEventArgs value) { RowUpdated?.Invoke(this, (SqlCeRowUpdatedEventArgs)value); }

        protected override void OnRowUpdating(RowUpdatingEventArgs value) { RowUpdating?.Invoke(this, (SqlCeRowUpdatingEventArgs)value); }
    }

    public sealed class SqlCeCommandBuilder : DbCommandBuilder
    {
        public SqlCeCommandBuilder()
        {
            QuotePrefix = "[";
            QuoteSuffix = "]";
        }

        public SqlCeCommandBuilder(SqlCeDataAdapter adapter) : this() { DataAdapter = adapter; }

        public new SqlCeCommand GetInsertCommand() { return (SqlCeCommand)base.GetInsertCommand(); }
        public new SqlCeCommand GetUpdateCommand() { return (SqlCeCommand)base.GetUpdateCommand(); }
        public new SqlCeCommand GetDeleteCommand() { return (SqlCeCommand)base.GetDeleteCommand(); }

        /// <summary>
        /// Empty in this stub, so generated parameters take their SqlDbType only from the values
        /// later assigned, while the library's builder sets each one from the column's provider
        /// type in the schema row.
        /// </summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) { }

        protected override string GetParameterName(int parameterOrdinal) { return "@p" + parameterOrdinal; }

        protected override string GetParameterName(string parameterName) { return "@" + parameterName; }

        protected override string GetParameterPlaceholder(int parameterOrdinal) { return "@p" + parameterOrdinal; }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            var ce = (SqlCeDataAdapter)adapter;
            if (adapter == DataAdapter)
                ce.RowUpdating -= Handler;
            else
                ce.RowUpdating += Handler;
        }

        private void Handler(object sender, SqlCeRowUpdatingEventArgs e) { RowUpdatingHandler(e); }
    }
}
