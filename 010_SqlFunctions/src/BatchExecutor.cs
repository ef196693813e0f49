/*
 * Queues parsed insert, update, delete and upsert statements with their parameters, then runs them
 * one at a time on a shared connection and records the rows affected and any LogException for each
 * position. Before queuing, AddBatch may rewrite an insert or update according to bit flags set
 * through SetRange, which can swap null and empty-string values or drop those columns.
 * ExecuteBatch then writes one row per statement into the connection's result-info table,
 * optionally followed by key-column values, and returns the counts. Call SetRange before AddBatch,
 * because the flags are read when a statement is queued. ClearBatch resets the queue and the
 * cached key columns.
 */
using System;
namespace SqlFunctions
{
    internal class BatchExecutor : global::EvdeFen.Sql.IBatchOperationMgr, IRangeSetter
    {
        private DataConnection connection;
        /// <summary>
        /// Parallel lists: the statement at position i runs with the parameter set at position i,
        /// and that parameter set may be null.
        /// </summary>
        private RecordList<global::EvdeFen.Sql.SqlParser> statements;
        private RecordList<global::EvdeFen.Sql.QueryParameterCollection> parameterSets;
        /// <summary>
        /// Filled by ExecuteBatch with one slot per queued statement; it is null until the first
        /// execution, and the Get methods treat null as empty.
        /// </summary>
        private int[] affectedRows;
        /// <summary>
        /// Same length as affectedRows; a slot holds the LogException caught for that statement or
        /// stays null.
        /// </summary>
        private LogException[] errors;
        /// <summary>
        /// Bit flags for inserts: 1 turns null into an empty string, 2 turns an empty string into
        /// null, 4 drops null-valued columns and 8 drops empty-string columns.
        /// </summary>
        private int insertValueMode;
        /// <summary>
        /// The same bit flags, applied to update statements.
        /// </summary>
        private int updateValueMode;
        /// <summary>
        /// Key columns of the first queued statement's table, cached by GetKeyColumns until
        /// ClearBatch.
        /// </summary>
        private ColumnInfoCollection keyColumns;
        /// <summary>
        /// Unique sentinel that ApplyValueMode returns to mean the column should be removed; it is
        /// compared by reference.
        /// </summary>
        private static object RemoveMarker = new object();

        public BatchExecutor(DataConnection connection)
        {
            this.connection = connection;
            this.insertValueMode = 0;
            this.updateValueMode = 0;
            this.statements = new RecordList<global::EvdeFen.Sql.SqlParser>();
            this.parameterSets = new RecordList<global::EvdeFen.Sql.QueryParameterCollection>();
        }

        /// <summary>
        /// Kind 1 sets the insert flags and kind 2 sets the update flags; any other kind is
        /// ignored.
        /// </summary>
        public void SetRange(int kind, int value)
        {
            if (1 == kind)
                this.insertValueMode = value;
            else
            {
                if (2 == kind)
                    this.updateValueMode = value;
            }
        }

        public void AddBatch(global::EvdeFen.Sql.SqlParser parser)
        {
            // The parameter set stored for this statement is null.
            this.AddBatch(parser, (global::EvdeFen.Sql.QueryParameterCollection)null);
        }

        /// <summary>
        /// Queues parser together with a clone of parameters, first rewriting the insert or update
        /// statement when its flags are non-zero. The statement is copied only once a value
        /// actually changes, so statements with no changes are queued as given.
        /// </summary>
        public void AddBatch(global::EvdeFen.Sql.SqlParser parser, global::EvdeFen.Sql.QueryParameterCollection parameters)
        {
            global::EvdeFen.Sql.SqlStatement statement = null;
            // An update with non-zero update flags takes precedence; otherwise an insert with
            // non-zero insert flags is rewritten. Deletes, upserts and zero flags leave the parser
            // unchanged.
            if (this.updateValueMode > 0 && parser.GetUpdate() != null)
                statement = parser.GetUpdate();
            else
            {
                if (this.insertValueMode > 0 && parser.GetInsert() != null)
                    statement = parser.GetInsert();
            }
            if (statement != null)
            {
                global::EvdeFen.Sql.SqlStatement copy = null;
                // Counts the columns already removed from the copy, so later indexes into it
                // shift: with columns A, B, C and B removed, C is replaced at index 2 - 1 = 1.
                int removed = 0;
                global::EvdeFen.Sql.SqlCollection<global::EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
                for (int index = 0; index < columns.Size(); ++index)
                {
                    global::EvdeFen.Sql.SqlColumn column = columns.Get(index);
                    global::EvdeFen.Sql.QueryParameter parameter;
                    object value;
                    // Parameter columns use the parameter's original value; a column with no
                    // matching parameter is skipped.
                    if (column.IsValueParameter())
                    {
                        parameter = DataConnectionHelper.FindParameterByExpression(parameters, (global::EvdeFen.Sql.SqlValueExpression)column.GetValueExpr());
                        if (parameter == null)
                            continue;
                        value = parameter.GetOriginalValue();
                    }
                    else
                    {
                        parameter = null;
                        // For literal columns, columns that are already general and expressions
                        // that evaluate to null are skipped, and an SQL NULL value counts as null.
                        if ((object)column.GetValueExpr() is global::EvdeFen.Sql.SqlGeneralColumn)
                            continue;
                        global::EvdeFen.Sql.SqlValue evaluated = column.GetValueExpr().Evaluate();
                        if (evaluated == null)
                            continue;
                        if (global::EvdeFen.Sql.SqlValueType.NULL == evaluated.GetValueType())
                            value = null;
                        else
                            value = evaluated.GetOriginalValue();
                    }
                    // Inserts take their bits from insertValueMode and updates from updateValueMode.
                    object adjusted = this.ApplyValueMode(value, statement is global::EvdeFen.Sql.SqlInsertStatement ? this.insertValueMode : this.updateValueMode);
                    // Reference comparison: ApplyValueMode returns the same object when no flag
                    // applies, so nothing needs rewriting.
                    if (adjusted == value)
                        continue;
                    // The clone is made on the first change, so the source statement's column and
                    // parameter lists are never modified.
                    if (copy == null)
                        copy = BatchExecutor.CloneStatement(statement);
                    // Removal drops the column and also drops its value expression from the copy's
                    // parameter list.
                    if (adjusted == BatchExecutor.RemoveMarker)
                    {
                        copy.GetParameterList().Remove((global::EvdeFen.Sql.SqlValueExpression)column.GetValueExpr());
                        copy.GetColumns().Remove(column);
                        removed++;
                    }
                    else
                    {
                        // For a parameter column the new value is written to the caller's
                        // parameter object, not to the copy.
                        if (column.IsValueParameter())
                            parameter.SetValue(adjusted);
                        else
                        {
                            global::EvdeFen.Sql.SqlValue replacement;
                            // A literal is replaced by a general column that carries the null or
                            // empty-string constant and keeps the original name and alias.
                            if (adjusted == null)
                                replacement = global::EvdeFen.Sql.SqlValue.GetNullValueInstance();
                            else
                            {
                                if ("".Equals(adjusted))
                                    replacement = global::EvdeFen.Sql.SqlValue.GetEmptyStringInstance();
                                else
                                    continue;
                            }
                            copy.GetColumns().Set(index - removed, new global::EvdeFen.Sql.SqlGeneralColumn(column.GetColumnName(), column.GetAlias(), new global::EvdeFen.Sql.SqlValueExpression(replacement)));
                        }
                    }
                }
                // Wraps the copy in a new parser that keeps the original text and statement type.
                if (copy != null)
                    parser = new global::EvdeFen.Sql.SqlParser(parser.GetOriginal(), copy, parser.GetStatementType());
            }
            this.statements.Add(parser);
            // Stored at the same position as the statement; the clone is taken after any SetValue
            // above.
            this.parameterSets.Add(parameters == null ? null : (global::EvdeFen.Sql.QueryParameterCollection)parameters.Clone());
        }

        /// <summary>
        /// Empties both lists and forgets the key columns, so the next ExecuteBatch recomputes them
        /// from the new first statement. Counts and errors from the last run stay readable until
        /// the next ExecuteBatch.
        /// </summary>
        public void ClearBatch()
        {
            this.statements.Clear();
            this.parameterSets.Clear();
            this.keyColumns = null;
        }

        /// <summary>
        /// Runs the queue in order, creating one command object per statement kind on first use and
        /// reusing it afterwards. It then rebuilds the result-info table and returns the
        /// affected-row counts, indexed like the queue.
        /// </summary>
        public int[] ExecuteBatch()
        {
            int count = this.statements.CountItems();
            this.affectedRows = new int[count];
            this.errors = new LogException[count];
            DataQueryBase insertQuery = null;
            DataQueryBase updateQuery = null;
            DataQueryBase deleteQuery = null;
            DataQueryBase upsertQuery = null;
            for (int index = 0; index < count; ++index)
            {
                global::EvdeFen.Sql.SqlParser parser = this.statements.GetAt(index);
                global::EvdeFen.Sql.QueryParameterCollection parameters = this.parameterSets.GetAt(index);
                DataQueryBase query;
                // A statement that is none of insert, update, delete or upsert gets no query and
                // keeps 0 rows and no error.
                if (parser.GetInsert() != null)
                {
                    if (insertQuery == null)
                    {
                        insertQuery = new TableInsertCommand();
                        insertQuery.SetFetchSize(1);
                        insertQuery.Attach(this.connection);
                    }
                    query = insertQuery;
                }
                else
                {
                    if (parser.GetUpdate() != null)
                    {
                        if (updateQuery == null)
                        {
                            updateQuery = new UpdateCommand();
                            updateQuery.Attach(this.connection);
                        }
                        query = updateQuery;
                    }
                    else
                    {
                        if (parser.GetDelete() != null)
                        {
                            if (deleteQuery == null)
                            {
                                deleteQuery = new DeleteStatementProcessor();
                                deleteQuery.Attach(this.connection);
                            }
                            query = deleteQuery;
                        }
                        else
                        {
                            if (parser.GetUpsert() != null)
                            {
                                if (upsertQuery == null)
                                {
                                    upsertQuery = new UpsertStatementProcessor();
                                    upsertQuery.Attach(this.connection);
                                }
                                query = upsertQuery;
                            }
                            else
                                query = null;
                        }
                    }
                }
                global::EvdeFen.Sql.IResultSet result = null;
                if (query != null)
                {
                    try
                    {
                        try
                        {
                            // Fetch size and parser are set again for each statement because the
                            // command object is shared across the batch.
                            query.SetFetchSize(1);
                            query.SetParser(parser);
                            query.ResolveTable();
                            result = query.ExecuteQuery2(parameters);
                            this.affectedRows[index] = result.GetRowsAffected();
                        }
                        catch (LogException error)
                        {
                            // Only LogException is recorded here; any other exception leaves this
                            // method, so the remaining statements do not run and the result table
                            // is not written.
                            this.affectedRows[index] = 0;
                            this.errors[index] = error;
                        }
                    }
                    finally
                    {
                        // The result is closed even after a failure, and errors from Close are
                        // ignored so they cannot replace the statement's outcome.
                        if (result != null)
                        {
                            try
                            {
                                result.Close();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            ColumnInfoCollection keys = this.GetKeyColumns();
            BulkRowsManager rows = this.connection.GetQueryCache();
            // An existing table is only truncated, so it keeps the columns it was first created
            // with; a missing one is built with the current key columns.
            if (rows.TableExists(BulkRowsManager.ResultInfoTable))
                rows.TruncateTable(BulkRowsManager.ResultInfoTable);
            else
                rows.RecreateResultsTable((keys == null) ? null : keys.ToArray());
            for (int index = 0; index < this.affectedRows.Length; ++index)
            {
                ValueList row = new ValueList();
                // Each row starts with "true" when rows were affected; otherwise it starts with
                // "false", followed by the error source and details when the statement failed.
                if (this.affectedRows[index] > 0)
                    row.Add("true");
                else
                {
                    row.Add("false");
                    if (this.errors[index] != null)
                    {
                        row.Add(this.errors[index].GetSource());
                        row.Add(StringUtil.GetErrorDetails(this.errors[index]));
                    }
                }
                if (keys != null && keys.Count() > 0)
                {
                    // Pads with nulls up to the fixed result columns so the key values land after
                    // them; for example, with 4 result columns a success row holding 1 value gets
                    // 3 nulls.
                    int columnCount = rows.BuildResultColumns(null).Length;
                    while (row.Size() < columnCount)
                        row.Add(null);
                    // Key values are read after all statements have run, not once per statement,
                    // from the first of the dialect's current records.
                    RecordList<IValueNode> records = this.connection.GetSqlDialect().GetCurrentRecords();
                    if (records != null && records.CountItems() > 0)
                    {
                        IValueNode record = records.GetAt(0);
                        for (int key = 0; key < keys.Count(); ++key)
                            row.Add(record.GetValue(keys.ColumnNameAt(key)));
                    }
                }
                // Rows are written one per statement, in batch order.
                rows.ReplaceRows(BulkRowsManager.ResultInfoTable, row);
            }
            return this.affectedRows;
        }

        /// <summary>
        /// Returns 0 before any execution or for an index past the end.
        /// </summary>
        public int GetBatchAffectedRows(int index)
        {
            if (this.affectedRows != null && index < this.affectedRows.Length)
                return this.affectedRows[index];
            return 0;
        }

        /// <summary>
        /// Returns null before any execution, for an index past the end, or for a statement that
        /// succeeded.
        /// </summary>
        public Exception GetBatchError(int index)
        {
            if (this.errors != null && index < this.errors.Length)
                return this.errors[index];
            return null;
        }

        public int GetBatchCount()
        {
            if (this.statements != null)
            {
                return this.statements.CountItems();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Copies an insert or update into a new statement of the same kind, using fresh column and
        /// parameter collections that hold the same elements. Removals and replacements on the copy
        /// therefore leave the source lists alone. Any other statement kind is returned as is.
        /// </summary>
        private static global::EvdeFen.Sql.SqlStatement CloneStatement(global::EvdeFen.Sql.SqlStatement source)
        {
            global::EvdeFen.Sql.SqlStatement copy;
            if (source is global::EvdeFen.Sql.SqlInsertStatement)
                copy = new global::EvdeFen.Sql.SqlInsertStatement(source.GetDialectProcessor());
            else
            {
                if (source is global::EvdeFen.Sql.SqlUpdateStatement)
                    copy = new global::EvdeFen.Sql.SqlUpdateStatement(source.GetDialectProcessor());
                else
                    return source;
            }
            int size = source.GetColumns().Size();
            global::EvdeFen.Sql.SqlCollection<global::EvdeFen.Sql.SqlColumn> columns = new global::EvdeFen.Sql.SqlCollection<global::EvdeFen.Sql.SqlColumn>();
            for (int index = 0; index < size; index++)
                columns.Add(source.GetColumns().Get(index));
            global::EvdeFen.Sql.SqlCollection<global::EvdeFen.Sql.SqlValueExpression> parameterList = copy.GetParameterList();
            size = source.GetParameterList().Size();
            for (int index = 0; index < size; index++)
                parameterList.Add(source.GetParameterList().Get(index));
            copy.SetColumns(columns);
            // Table and criteria are shared with the source, not copied.
            copy.SetTable(source.GetTable());
            copy.SetCriteria(source.GetCriteria());
            return copy;
        }

        /// <summary>
        /// Reads the catalog, schema and name of the first queued statement's table and keeps the
        /// columns marked as key. The result is computed once and reused until ClearBatch. With an
        /// empty queue the cached value is returned, which is null after ClearBatch.
        /// </summary>
        private ColumnInfoCollection GetKeyColumns()
        {
            if (this.keyColumns == null && this.statements.CountItems() > 0)
            {
                global::EvdeFen.Sql.SqlTable table = this.statements.GetAt(0).GetStatement().GetTable();
                ColumnInfoCollection keys = new ColumnInfoCollection();
                ColumnInfoCollection columns = this.connection.GetColumnRows(table.GetCatalog(), table.GetSchema(), table.GetName());
                for (int index = 0; index < columns.Count(); ++index)
                {
                    global::EvdeFen.Sql.ColumnInfo column = columns.ColumnAt(index);
                    if (column.GetIsKey())
                        keys.AddItem(column);
                }
                this.keyColumns = keys;
            }
            return this.keyColumns;
        }

        /// <summary>
        /// Maps a value to its replacement for the given flags, and removal wins over conversion.
        /// With mode 5 a null becomes RemoveMarker, with mode 1 a null becomes an empty string, and
        /// with mode 2 an empty string becomes null. Any other value, or mode 0, comes back
        /// unchanged.
        /// </summary>
        private object ApplyValueMode(object value, int mode)
        {
            if (mode > 0)
            {
                if (value == null)
                {
                    if ((mode & 4) > 0)
                        return BatchExecutor.RemoveMarker;
                    if ((mode & 1) > 0)
                        value = "";
                }
                else
                {
                    if ("".Equals(value))
                    {
                        if ((mode & 8) > 0)
                            return BatchExecutor.RemoveMarker;
                        if ((mode & 2) > 0)
                            value = null;
                    }
                }
            }
            return value;
        }
    }
}
