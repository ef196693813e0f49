/*
 * Removes target rows that match the values of each result set row, either by deleting them or,
 * when the import options carry the tag SoftDelete, by setting the _cdatasync_deleted column to
 * true. BuildCommandText produces the DELETE or UPDATE text with an equality condition on every
 * mapped column. Execute obtains a command from the base class's CreateInsertCommand and passes
 * the rows to WriteRows. It does this under a lock on the session's connection object and disposes
 * the command afterwards, whether or not the writing succeeded.
 */
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System.Data;
    using System.Data.Common;

    internal sealed class SoftDeleteWriter : BulkWriter
    {
        public SoftDeleteWriter(DataAccessBase2 main, ILogger logger, int threshold) : base(main, logger, threshold)
        {
        }

        public override AggregateAccumulator Execute(IResultSet rs, SqlTable table, ColumnInfo[] columns, int[] indexes, ImportOptions bProp)
        {
            AggregateAccumulator set;
            DbCommand dbCommand = null;
            try
            {
                object syncLock = this.Session.GetDbConnection();
                lock (syncLock)
                {
                    DataTable schemaTable;
                    ImportOptions options;
                    dbCommand = this.CreateInsertCommand(table, columns, indexes, out schemaTable, bProp);
                    // The Timeout clamp is applied to the object returned by Clone, not to bProp
                    // itself; any negative timeout becomes 0.
                    options = bProp.Clone();
                    if (options.Timeout < 0)
                    {
                        options.Timeout = 0;
                    }
                    try
                    {
                        // OnTableDropped is called before writing and OnTableCreated in the
                        // finally block, so the second call is made even when WriteRows throws.
                        this.Session.OnTableDropped(table);
                        set = this.WriteRows(dbCommand, schemaTable, rs, columns, indexes, options);
                    }
                    finally
                    {
                        this.Session.OnTableCreated(table);
                    }
                }
            }
            finally
            {
                // The command is disposed outside the lock, and also when CreateInsertCommand or
                // WriteRows fails after the command was created.
                if (dbCommand != null)
                {
                    dbCommand.Dispose();
                }
            }
            // A null result from WriteRows is replaced by an empty accumulator, so callers always
            // receive an object.
            if (set == null)
            {
                set = new AggregateAccumulator();
            }
            return set;
        }

        protected internal override string BuildCommandText(SqlTable table, ColumnInfo[] columns, int[] indexes, ImportOptions bProp)
        {
            SqlConditionNode criteria = null;
            for (int i = 0; i < columns.Length; i++)
            {
                if (indexes[i] != -1)
                {
                    SqlGeneralColumn column = new SqlGeneralColumn(columns[indexes[i]].GetColumnName());
                    SqlValueExpression condition = new SqlValueExpression("@p" + (i + 1));
                    if (criteria == null)
                    {
                        criteria = new SqlCriteria(column, ComparisonType.EQUAL, condition);
                    }
                    else
                    {
                        criteria = new SqlCondition(criteria, SqlLogicalOperator.And, new SqlCriteria(column, ComparisonType.EQUAL, condition));
                    }
                }
            }
            if (criteria == null)
            {
                throw new System.ArgumentException("At least one column must be mapped to build the condition.", "indexes");
            }
            // The tag comparison ignores case, so 'softdelete' also selects the UPDATE form; any
            // other tag, including null, falls through to DELETE.
            if (StringUtil.EqualsIgnoreCase(bProp.Tag, "SoftDelete"))
            {
                SqlUpdateStatement statement = new SqlUpdateStatement(null);
                statement.SetTable(table);
                SqlCollection<SqlColumn> columns2 = new SqlCollection<SqlColumn>();
                // The literal true goes through the session's ConvertParameterValue and is then
                // turned into a string, so the text written for the boolean depends on that
                // conversion.
                SqlValueExpression value = new SqlValueExpression(SqlValueType.BOOLEAN, StringUtil.ToString(this.Session.ConvertParameterValue(true, 3, 0)));
                SqlGeneralColumn item = new SqlGeneralColumn("_cdatasync_deleted", value);
                columns2.Add(item);
                statement.SetColumns(columns2);
                statement.SetCriteria(criteria);
                return this.Session.BuildSqlText(statement);
            }
            // Every index being -1 is rejected above, so the statement always has a condition.
            SqlDeleteStatement statement2 = new SqlDeleteStatement(null);
            statement2.SetTable(table);
            statement2.SetCriteria(criteria);
            return this.Session.BuildSqlText(statement2);
        }
    }
}
