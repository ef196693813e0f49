/*
 * Runs UPDATE statements, and through DeleteOperation DELETE statements, using one of three
 * strategies held in batchMode. PrepareStatement runs first: it checks the writable columns and,
 * when non-key WHERE columns are allowed, picks the strategy with GetBatchMode. CreateResultSet
 * then acts on that choice. Mode 0 sends the statement as written. Mode 1 copies the affected key
 * rows into a temporary table and issues one set-based statement. Mode 2 issues one statement per
 * affected row, keyed on that row's key values. In modes 1 and 2 the affected rows come either
 * from an in-memory IN-list shortcut or from a SELECT of the key columns under the original
 * criteria.
 */
using System;
using System.Linq;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Specialises the InsertCommand2 pipeline for UPDATE by overriding its source-table,
    /// bulk-detection, copy-statement and batch-mode hooks; DeleteOperation overrides the same
    /// hooks again for DELETE.
    /// </summary>
    class UpdateOperation : InsertCommand2
    {
        protected internal override IResultSet CreateResultSet()
        {
            // A batchMode of 0 skips the key lookup. Any other value reads the affected rows
            // first. 1 takes the bulk path, and every other non-zero value falls through to
            // row-by-row.
            IResultSet result; if (batchMode == 0)
            {
                result = ExecuteReadOnly();
            }
            else
            {
                // rs starts as null so that, if SelectAffectedRows throws, the finally block does
                // not call Close on a reader that was never opened.
                IResultSet rs = null;
                try
                {
                    rs = SelectAffectedRows();
                    if (batchMode == 1)
                    {
                        result = ExecuteBatchUpdate(rs);
                    }
                    else
                    {
                        // A null first row means every row to update is read from rs itself. Only
                        // the bulk path hands over a row it has already consumed.
                        result = ExecuteRowByRow(rs, null);
                    }
                }
                finally
                {
                    if (rs != null)
                    {
                        rs.Close();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing on an offline connection, so batchMode keeps whatever value it had before.
        /// </summary>
        protected internal override void PrepareStatement()
        {
            bool allowNonKey;
            if (!connection.IsOffline())
            {
                ApplyDateFormat();
                // RewriteQuery can replace the query, so the source table is fetched again only
                // when a rewrite happened.
                if (RewriteQuery())
                {
                    sourceTable = GetSourceTable();
                }
                // Writability is checked against columnMap, which RewriteQuery has just made sure
                // is loaded.
                CheckUpdateColumns(connection, this.query.GetUpdate(), columnMap);
                // The flag defaults to true, so a connection that does not set it goes through
                // GetBatchMode.
                allowNonKey = connection.GetFlag("AllowNonKeyColumnInWhereClause", true);
                // When non-key WHERE columns are not allowed, the statement may be filtered and
                // refreshed, but batchMode is not recomputed on this path.
                if (!allowNonKey)
                {
                    if (null == columnMap)
                    {
                        columnMap = connection.GetStatementTables(this.query.GetStatement());
                    }
                    // Modify returns true only when it changed the query. Only then is the query
                    // set again and its derived state refreshed.
                    if (new WhereColumnFilter(columnMap, GetSourceTable(), true).Modify(this.query))
                    {
                        SetQueryAndRefresh(this.query);
                    }
                }
                else
                {
                    batchMode = GetBatchMode(GetMetadata2(), this.query.GetStatement());
                }
            }
        }

        /// <summary>
        /// Key looked up in a column's extra info. A column whose value parses as true may appear
        /// in the WHERE clause next to the key columns and still allow mode 0.
        /// </summary>
        public static string ValidInWhereMarker = "IsValidInWhere";

        /// <summary>
        /// Loads the statement's table map before delegating to the base rewrite, so columnMap is
        /// available when PrepareStatement validates columns next.
        /// </summary>
        public override bool RewriteQuery()
        {
            bool rewritten;
            if (null == columnMap)
            {
                columnMap = connection.GetStatementTables(this.query.GetStatement());
            }
            rewritten = base.RewriteQuery();
            return rewritten;
        }

        /// <summary>
        /// For an update, the insert-select hook means an UPDATE whose source is a SELECT. Such
        /// statements always run in mode 0.
        /// </summary>
        protected internal override bool HasInsertSelect()
        {
            bool hasSelect = (this.query != null && this.query.GetUpdate() != null && this.query.GetUpdate().GetSelect() != null);
            return hasSelect;
        }

        protected internal override SqlTable GetInsertSourceTable()
        {
            SqlQueryStatement select ;
            SqlTable table;
            if (this.query != null && this.query.GetUpdate() != null && this.query.GetUpdate().GetSelect() != null)
            {
                select = this.query.GetUpdate().GetSelect();
                table = select.GetTable();
            }
            else
            {
                table = null;
            }
            return table;
        }

        /// <summary>
        /// Bulk mode needs two things: the connection must treat "bulkupdate" as a reserved
        /// keyword, and the batch operation mode option must not be "General", compared
        /// case-insensitively.
        /// </summary>
        protected internal override bool IsBulkInsert()
        {
            bool isBulk = connection.IsReservedKeyword("bulkupdate") && !Utilities.EqualsIgnoreCase("General", connection.GetDbOptionString(DbOptions.BatchOperationMode));
            return isBulk;
        }

        /// <summary>
        /// Builds one statement that copies values from the temporary table back into the source
        /// table. The column list is the built SET columns followed by each key column in brackets.
        /// For example, SET Name and key Id give roughly "UPDATE T (Name, [Id]) (SELECT Name, [Id]
        /// FROM &lt;temp of T&gt;)".
        /// </summary>
        protected internal override string BuildCopyStatement(SqlCollection<SqlColumn> updateColumns, ColumnInfo[] keyColumns)
        {
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            string columnList, tableName, sql;
            columnList = builder.BuildColumns(updateColumns);
            TextBuilder text = new TextBuilder(columnList);
            foreach (ColumnInfo column in keyColumns)
            {
                text.uS(", [").uS(column.GetColumnName()).uS("]");
            }
            columnList = text.ToString();
            text.U(0);
            tableName = builder.BuildTable(sourceTable);
            // The same column list is used on both sides, so the temporary table's columns must
            // include every listed name. GetTempTableColumns builds the table from keys plus
            // matched update columns.
            text.uS("UPDATE ").uS(tableName).uS(" (").uS(columnList).uS(") (SELECT ").uS(columnList).uS(" FROM ").uS(builder.BuildTable(SqlUtilities.BuildTempTable(sourceTable))).uS(")");
            sql = text.ToString();
            return sql;
        }

        /// <summary>
        /// Returns 0 when there is no source table name, when the update has a SELECT source, when
        /// AllowUpdatesWithoutKey is on, or when the WHERE clause pins down every key by equality.
        /// Otherwise it returns 1 if bulk is available and every SET value can be evaluated up
        /// front, and 2 if not.
        /// </summary>
        protected internal override int GetBatchMode(IDataMetadata metadata, SqlStatement statement)
        {
            SqlCollection<SqlColumn> keyColumns, whereColumns;
            ColumnInfo[] columns;
            string columnName;
            bool validInWhere;
            SqlConditionNode criteria;
            int mode;
            if (Utilities.IsNullOrEmpty(sourceTable.GetName()))
            {
                return 0;
            }
            else
            {
                if (this.HasInsertSelect())
                {
                    return 0;
                }
                else
                {
                    if (connection.GetOptionFlag(DbOptions.AllowUpdatesWithoutKey, false))
                    {
                        mode = 0;
                    }
                    else
                    {
                        keyColumns = new SqlCollection<SqlColumn>();
                        whereColumns = new SqlCollection<SqlColumn>();
                        // Sorts the table's columns into key columns and non-key columns flagged
                        // as valid in WHERE. Every other column is ignored here.
                        columns = GetTableColumns(metadata);
                        foreach (ColumnInfo column in columns)
                        {
                            columnName = column.GetColumnName();
                            // A missing or unparseable marker counts as false.
                            validInWhere = Utilities.ParseBoolStrict(column.GetExtraInfo(ValidInWhereMarker), false);
                            if (column.GetIsKey())
                            {
                                keyColumns.Add(new SqlGeneralColumn(columnName, columnName));
                            }
                            else if (validInWhere)
                            {
                                whereColumns.Add(new SqlGeneralColumn(columnName, columnName));
                            }
                        }
                        criteria = statement.GetCriteria();
                        // For example, with key Id the criteria "Id = 5" is covered, so the
                        // statement runs directly in mode 0. "Id > 5" is not covered and leads to
                        // mode 1 or 2.
                        if (this.CriteriaCoversKeys(criteria, keyColumns, whereColumns))
                        {
                            if (null == columnMap)
                            {
                                columnMap = connection.GetStatementTables(this.query.GetStatement());
                            }
                            // Even on the direct path the criteria must pass the key checks, which
                            // throw error 405 when they fail.
                            ValidateSelectCriteria(this.query.GetUpdate(), columnMap);
                            mode = 0;
                        }
                        else
                        {
                            // The bulk path evaluates each SET value once and copies it into every
                            // temporary row, so any value that cannot be evaluated up front forces
                            // row-by-row.
                            if (this.IsBulkInsert() && this.AreValuesEvaluatable(statement))
                            {
                                mode = 1;
                            }
                            else
                            {
                                mode = 2;
                            }
                        }
                    }
                }
            }
            return mode;
        }

        /// <summary>
        /// Builds the UPDATE with the given SET columns and no WHERE clause. ExecuteRowByRow
        /// appends a per-row key condition to this text.
        /// </summary>
        protected internal virtual string BuildUpdateSql(SqlCollection<SqlColumn> updateColumns)
        {
            SqlUpdateStatement update = GetQuery().GetUpdate();
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetUpdateStatement(update);
            builder.SetUpdateColumns(updateColumns);
            // The original criteria are dropped here because each row's key equality replaces
            // them.
            builder.SetCriteria(null);
            string sql = builder.Build();
            return sql;
        }

        /// <summary>
        /// Builds a SELECT of the key columns from the source table under the statement's own
        /// criteria. For keys Id and criteria Age &gt; 30 this gives roughly "SELECT Id FROM T
        /// WHERE Age &gt; 30". With no criteria, every row is selected.
        /// </summary>
        protected internal virtual string BuildKeyCriteriaSql(SqlCollection<SqlColumn> keyColumns)
        {
            SqlConditionNode criteria;
            SqlSelectStatement select;
            SqlBuilder builder;
            string sql;
            if (keyColumns.Size() == 0)
            {
                // Without a key there is no way to target rows one at a time, so this path fails
                // outright.
                throw new Exception("This update, delete or upsert operation requires a primary key.");
            }
            criteria = GetQuery().GetStatement().GetCriteria();
            select = new SqlSelectStatement(null);
            select.SetColumns(keyColumns);
            select.SetTable(sourceTable);
            if (null != criteria)
            {
                select.SetCriteria(criteria);
            }
            builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(select);
            sql = builder.Build();
            return sql;
        }

        /// <summary>
        /// Returns true when there is no statement, no column list, or when every column's value
        /// expression is either absent or reports itself as evaluatable. The first value that
        /// cannot be evaluated returns false.
        /// </summary>
        bool AreValuesEvaluatable(SqlStatement statement)
        {
            SqlCollection<SqlColumn> columns;
            SqlExpression valueExpr;
            if (null != statement)
            {
                columns = statement.GetColumns();
                if (null != columns)
                {
                    foreach(SqlColumn c in columns)
                    {
                        valueExpr = c.GetValueExpr();
                        if (null != valueExpr && !valueExpr.IsEvaluatable())
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Tries the in-memory IN-list rows first. Otherwise it runs the key SELECT with this
        /// command's parameters, so placeholders in the original criteria still bind.
        /// </summary>
        private IResultSet SelectAffectedRows()
        {
            IResultSet inListRows, result;
            inListRows = BuildInListKeyRows(this.query.GetStatement());
            if (null != inListRows)
            {
                result = inListRows;
            }
            else
            {
                result = ExecuteStatement(BuildKeySelectParser(), this.parameters);
            }
            return result;
        }

        /// <summary>
        /// Shortcut for criteria that are exactly "keycol IN (v1, v2, ...)" on a table with a
        /// single key column. It builds an in-memory result set with one key row per listed value
        /// instead of querying. It returns null in every other case, and the caller then falls back
        /// to the key SELECT.
        /// </summary>
        IResultSet BuildInListKeyRows(SqlStatement statement)
        {
            ColumnInfoCollection keyColumns;
            ColumnInfo[] columns;
            PagedResultSet keyResult;
            ItemList<ResultRow> rows;
            SqlConditionNode criteria;
            SqlCriteria inCriteria;
            SqlGeneralColumn leftColumn;
            SqlExpression right;
            SqlExpressionList valueList;
            SqlValueExpression valueExpr;
            ResultRow row;
            MetaInfo metaInfo;
            SqlStatement selectStatement;
            SqlCollection<SqlColumn> selectColumns;
            SqlGeneralColumn keyColumn;
            SqlColumnMeta columnMeta;
            IResultSet result;

            keyColumns = new ColumnInfoCollection();
            columns = GetTableColumns(GetMetadata2());
            foreach (ColumnInfo column in columns)
            {
                if (column.GetIsKey())
                {
                    keyColumns.Append(column);
                }
            }
            keyResult = null;
            rows = new ItemList<ResultRow>();

            criteria = statement.GetCriteria();
            if (null != criteria)
            {
                // Only a top-level IN comparison qualifies. An IN nested inside AND or OR is a
                // condition node, not a plain criteria, and takes the normal path.
                if (criteria is SqlCriteria
                    && ((SqlCriteria)criteria).GetLeft() is SqlGeneralColumn
                    && ((SqlCriteria)criteria).GetOperator() == ComparisonType.IN)
                {
                    inCriteria = (SqlCriteria)criteria;
                    leftColumn = (SqlGeneralColumn)inCriteria.GetLeft();

                    // The column names are compared with Equals, so they must match exactly,
                    // including case. A table with two or more key columns never uses the
                    // shortcut.
                    if (keyColumns.GetCount() == 1 && leftColumn.GetColumnName().Equals(keyColumns.GetItem(0).GetColumnName()))
                    {
                        right = inCriteria.GetRight();
                        if (right is SqlExpressionList)
                        {
                            valueList = (SqlExpressionList)right;
                            foreach (SqlExpression v in valueList.GetExprList())
                            {
                                // Any IN item that is not a value expression means the
                                // shortcut does not apply.
                                valueExpr = v as SqlValueExpression;
                                if (valueExpr == null)
                                {
                                    // Clearing the rows makes the count check below fail, so one
                                    // non-value item disables the shortcut for the whole list.
                                    rows.Clear();
                                    break;
                                }

                                row = RecordFactory.CreateEmpty();
                                // Each row holds the key value as text taken from the value
                                // expression.
                                row.Tn(leftColumn.GetColumnName(), valueExpr.GetParameterValueAsString());

                                rows.Add(row);
                            }
                        }
                    }
                }
            }

            // An empty IN list also produces no rows and so returns null.
            if (rows.CountItems() > 0)
            {
                ColumnInfo keyInfo = keyColumns.GetColumn(0);
                // Column metadata is taken from the single key column, so the synthetic result set
                // reports the same name and column info as a real key SELECT would.
                metaInfo = MetaInfo.CreateFrom(-1, null, null, keyColumns.GetColumn(0).GetColumnName(), keyColumns.GetColumn(0).GetColumnName(), keyInfo);
                selectStatement = new SqlSelectStatement();
                selectStatement.SetTable(new SqlTable("Dummy"));
                selectColumns = new SqlCollection<SqlColumn>();
                keyColumn = new SqlGeneralColumn(keyInfo.GetColumnName());
                columnMeta = new SqlColumnMeta(metaInfo);
                columnMeta.OriginalName = keyInfo.GetColumnName();
                keyColumn.SetMetadata(columnMeta);
                selectColumns.Add(keyColumn);
                selectStatement.SetColumns(selectColumns);

                // The rows are supplied directly and the cache is initialised, so the result set
                // can be read with Next and GetValue like a fetched one.
                keyResult = new PagedResultSet(selectStatement, (IConnectionExt)connection, null);
                keyResult.SetRows(rows);
                keyResult.InitializeCache();

                result = keyResult;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Collects the table's key columns in table order and parses the key SELECT built from
        /// them. It throws when the table has no key.
        /// </summary>
        private SqlParser BuildKeySelectParser()
        {
            SqlCollection<SqlColumn> keyColumns;
            ColumnInfo[] columns;
            string str;
            SqlParser parser;
            keyColumns = new SqlCollection<SqlColumn>();
            columns = GetTableColumns(GetMetadata2());
            foreach (ColumnInfo column in columns)
            {
                str = column.GetColumnName();
                if (column.GetIsKey())
                {
                    keyColumns.Add(new SqlGeneralColumn(str, str));
                }
            }
            str = BuildKeyCriteriaSql(keyColumns);
            parser = SqlParser.Parse(str);
            return parser;
        }

        /// <summary>
        /// Applies only to plain UPDATE or DELETE statements without a SELECT source; null inputs
        /// and other statement kinds return without checks. It throws error 405 when there is no
        /// criteria, or when the table's column collection reports no key columns.
        /// </summary>
        static void ValidateSelectCriteria(SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> tables)
        {
            bool isUpdateSelect, isDeleteSelect;
            ColumnInfoCollection columns;
            int keyCount;
            bool allKeysPresent;
            int index; string columnName;
            if (null == statement || null == tables)
            {
                return;
            }
            isUpdateSelect = (statement is SqlUpdateStatement && ((SqlUpdateStatement)statement).GetSelect() != null);
            isDeleteSelect = (statement is SqlDeleteStatement && ((SqlDeleteStatement)statement).GetSelect() != null);
            if (isUpdateSelect || isDeleteSelect)
            {
                return;
            }

            if (statement is SqlUpdateStatement || statement is SqlDeleteStatement)
            {
                // The table map is looked up by the lower-cased table name.
                columns = tables.GetItem(statement.GetTableName().ToLower());
                if (null != statement.GetCriteria())
                {
                    keyCount = 0;
                    allKeysPresent = true;
                    for (index = 0; index < columns.GetCount(); index++)
                    {
                        if (columns.IsKey(index))
                        {
                            keyCount++;
                            columnName = columns.GetColumnName2(index);
                            if (!columns.ContainsName(columnName))
                            {
                                allKeysPresent = false;
                                break;
                            }
                                
                        }
                    }
                    if ((keyCount == 0) || (allKeysPresent == false))
                    {
                        throw ErrorMessages3.CreateException(405);
                    }
                }
                else
                {
                    throw ErrorMessages3.CreateException(405);
                }
            }
        }

        /// <summary>
        /// Checks that every SET column can be written, using the table's column info. It skips the
        /// check when the update or table map is null, when the update has a SELECT source, or when
        /// the table is not in the map.
        /// </summary>
        static void CheckUpdateColumns(ConnectionBase conn, SqlUpdateStatement update, TypedHashtable<string, ColumnInfoCollection> tables)
        {
            bool hasSelect;
            ColumnInfoCollection columns;
            if (null == update || null == tables)
            {
                return;
            }
            hasSelect = (update.GetSelect() != null);
            if (hasSelect)
            {
                return;
            }
            columns = tables.GetItem(update.GetTableName().ToLower());

            if (null != columns)
            {
                foreach (SqlColumn c in update.GetColumns())
                {
                    DataStatementBase.CheckColumnWritable(conn, c, columns);
                }
            }
        }

        /// <summary>
        /// Walks the condition tree recursively. Every condition node must use op, and any other
        /// expression counts as a leaf and passes. For example, "(A=1 AND B=2) AND C=3" passes for
        /// And, while "A=1 OR B=2" fails.
        /// </summary>
        static bool UsesOnlyLogicalOperator(SqlExpression expression, SqlLogicalOperator op)
        {
            SqlCondition condition;
            if (expression is SqlCondition)
            {
                condition = (SqlCondition)expression;
                if (condition.GetLogicOp() != op)
                {
                    return false;
                }

                if (!UsesOnlyLogicalOperator(condition.GetLeft(), op) || !UsesOnlyLogicalOperator(condition.GetRight(), op))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Passes when every comparison leaf in the tree uses the given comparison. Expressions
        /// that are neither conditions nor comparisons are accepted.
        /// </summary>
        static bool UsesOnlyComparison(SqlExpression expression, ComparisonType comparison)
        {
            SqlCondition condition;
            SqlCriteria criteria;
            if (expression is SqlCondition)
            {
                condition = (SqlCondition)expression;
                if (!UsesOnlyComparison(condition.GetLeft(), comparison) || !UsesOnlyComparison(condition.GetRight(), comparison))
                {
                    return false;
                }
            }
            else if (expression is SqlCriteria)
            {
                criteria = (SqlCriteria)expression;
                if (criteria.GetOperator() != comparison)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True only when the criteria are an AND-chain of equalities that names every key column
        /// and otherwise only where-valid columns. Such a statement can target rows directly
        /// without the key lookup.
        /// </summary>
        bool CriteriaCoversKeys(SqlConditionNode criteria, SqlCollection<SqlColumn> keyColumns, SqlCollection<SqlColumn> whereColumns)
        {
            ItemList<SqlColumn> criteriaColumns;
            TypedHashtable<string, SqlColumn> columnsByName;
            string columnName;
            int matched;
            if (!UsesOnlyLogicalOperator(criteria, SqlLogicalOperator.And))
            {
                return false;
            }

            if (!UsesOnlyComparison(criteria, ComparisonType.EQUAL))
            {
                return false;
            }
            // With no key columns, any AND-of-equalities criteria qualifies. A null criteria also
            // passes both checks above, since it is not a condition node.
            if (keyColumns.Size() == 0)
            {
                return true;
            }
            criteriaColumns = ColumnCollector.CollectColumns(criteria);
            if (null == criteriaColumns || criteriaColumns.CountItems() == 0)
            {
                return false;
            }
            columnsByName = new TypedHashtable<string, SqlColumn>();
            foreach (SqlColumn column in criteriaColumns)
            {
                columnName = column.GetColumnName();
                // Names are lower-cased so matching ignores case. A column named twice in the
                // criteria is counted once.
                columnsByName.SetItem(columnName.ToLower(), column);
            }
            foreach (SqlColumn column in keyColumns)
            {
                if (!columnsByName.ContainsKey(column.GetColumnName().ToLower()))
                {
                    return false;
                }
            }
            matched = 0;
            foreach (SqlColumn column in whereColumns)
            {
                if (columnsByName.ContainsKey(column.GetColumnName().ToLower()))
                {
                    matched++;
                }
            }
            // For example, with key Id and where-valid Region, "Id=1 AND Region='x'" gives 1 + 1 =
            // 2 distinct names, so the result is true. "Id=1 AND Name='y'" gives 1 + 0 against 2
            // names, so it is false.
            return (keyColumns.Size() + matched == columnsByName.GetCount2());
        }

        /// <summary>
        /// Picks the temporary table's columns in table order. It keeps every key column, plus each
        /// non-key column for which StringSlicer.t matches some update column name.
        /// </summary>
        ColumnInfo[] GetTempTableColumns(SqlCollection<SqlColumn> updateColumns, ColumnInfo[] columns)
        {
            ItemList<ColumnInfo> selected = new ItemList<ColumnInfo>();
            foreach (ColumnInfo info in columns)
            {
                if (info.GetIsKey())
                {
                    selected.Add(info);
                }
                else if (updateColumns != null)
                {
                    foreach (SqlColumn column in updateColumns)
                    {
                        string columnName = column.GetColumnName();
                        if (StringSlicer.t(columnName, info.GetColumnName()))
                        {
                            selected.Add(info);
                            break;
                        }
                    }
                }
            }
            return selected.ToArrayOf(typeof(ColumnInfo));
        }

        /// <summary>
        /// Fills a per-row template shared by all bulk rows. Update columns get ordinals 0..n-1
        /// under lower-cased names, with values evaluated once and formatted. Key columns then get
        /// the next ordinals, under unchanged names, with no template value. For example, SET
        /// Name='a' with key Id gives name→0 and Id→1, with one template value; each row then
        /// appends its Id.
        /// </summary>
        void FillRowTemplate(SqlCollection<SqlColumn> updateColumns, ColumnInfo[] keyColumns, PropertyMap ordinals, ObjectList values)
        {
            int ordinal = 0;
            ValueConverter converter;
            if (null != updateColumns)
            {
                converter = connection.GetCache();

                foreach (SqlColumn column in updateColumns)
                {
                    SqlValue sqlValue = column.EvaluateValue();
                    // A null evaluated value is stored as the text NULL rather than being passed
                    // to the formatter.
                    string value = (sqlValue == null) ? "NULL" : converter.FormatValue(sqlValue.GetOriginalValue());
                    ordinals.ReplaceValue(column.GetColumnName().ToLower(), ordinal++);
                    values.Add(value);
                }
            }
            if (null != keyColumns)
            {
                foreach (ColumnInfo info in keyColumns)
                {
                    ordinals.ReplaceValue(info.GetColumnName(), ordinal++);
                }
            }
        }

        /// <summary>
        /// Removes SET columns that match a column of the affected-row result, which holds the key
        /// columns, so keys are matched on rather than assigned. Returns null when the input is
        /// null or nothing remains.
        /// </summary>
        SqlCollection<SqlColumn> GetNonResultColumns(SqlCollection<SqlColumn> updateColumns, ColumnInfo[] resultColumns)
        {
            SqlCollection<SqlColumn> remaining;
            if (null == updateColumns)
            {
                return null;
            }
            remaining = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in updateColumns)
            {
                string columnName = column.GetColumnName();
                bool found = false;
                foreach (ColumnInfo info in resultColumns)
                {
                    found = StringSlicer.t(columnName, info.GetColumnName());
                    if (found)
                    {
                        break;
                    }
                }
                if (found)
                {
                    continue;
                }
                remaining.Add(column);
            }
            return remaining.Size() == 0 ? null : remaining;
        }

        /// <summary>
        /// Bulk path. It creates a temporary table for the source table in the connection's query
        /// cache and writes one record per affected row: the template values followed by that row's
        /// key values. It then copies everything back with one statement. The finally block drops
        /// and resets the cache on every exit, including errors.
        /// </summary>
        IResultSet ExecuteBatchUpdate(IResultSet rs)
        {
            BulkRowsTable tempTables = connection.GetQueryCache();
            ColumnInfo[] resultColumns;
            SqlCollection<SqlColumn> updateColumns;
            ColumnInfo[] tempColumns;
            SqlBuilder builder;
            ValueConverter converter;
            PropertyMap ordinals = new PropertyMap();
            ObjectList template = new ObjectList();
            ItemList<object> lastRow = new ItemList<object>();
            int rowCount = 0;
            string sql;
            try
            {
                resultColumns = rs.GetMetadata();
                // The SET list without key columns decides both the temporary table's columns and
                // the template layout.
                updateColumns = GetNonResultColumns(GetQuery().GetStatement().GetColumns(), resultColumns);
                tempColumns = GetTempTableColumns(updateColumns, connection.GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName()));
                builder = SqlBuilder.CreateBuilder();
                tempTables.CreateTable(sourceTable, tempColumns);

                converter = connection.GetCache();
                FillRowTemplate(updateColumns, resultColumns, ordinals, template);

                while (rs.Next())
                {
                    lastRow.Clear();
                    ResultRow record = RecordFactory.CreateEmpty();
                    record.uu(true);
                    // Each row gets its own copy of the template, so appending key values does not
                    // change the shared template.
                    ObjectList rowValues = (ObjectList)template.Clone();
                    for (int i = 0; i < rs.GetColumnCount(); i++)
                    {
                        object value = rs.GetValue(i);
                        // The raw values of the current row are kept because the reader cannot be
                        // rewound if the single-row fallback needs them.
                        lastRow.Add(value);

                        string formatted = converter.FormatValue(value);
                        rowValues.Add(formatted);
                    }
                    record.uP(ordinals);
                    record.uG(rowValues);
                    tempTables.InsertRecord(sourceTable, record);

                    rowCount++;
                }
                if (rowCount == 0)
                {
                    // No affected rows means no statement is sent, and the reported count is 0.
                    return new RowCountResultSet(0);
                }
                if (rowCount == 1)
                {
                    tempTables.DropTable(sourceTable);
                    // rs is already exhausted at this point, so ExecuteRowByRow updates exactly
                    // the one buffered row.
                    return ExecuteRowByRow(rs, lastRow);
                }
                else
                {
                    sql = BuildCopyStatement(updateColumns, resultColumns);
                    // The copy statement runs without parameters because all values were already
                    // formatted into the temporary table.
                    return ExecuteStatement(SqlParser.Parse(sql), null);
                }
            }
            finally
            {
                tempTables.DropTable(sourceTable);
                tempTables.Reset();
            }
        }

        /// <summary>
        /// Buffers every row first: the optional pre-read row, then the rest of rs. It then runs
        /// one statement per row, made from the base SQL plus " WHERE " and a condition on each
        /// result column. It returns the total of the rows affected.
        /// </summary>
        IResultSet ExecuteRowByRow(IResultSet rs, ItemList<object> firstRow)
        {
            ColumnInfo[] resultColumns;
            SqlCollection<SqlColumn> updateColumns;
            string sql;
            int affected = 0;
            TextBuilder text; QueryParameterCollection rowParameters;
            IResultSet result;
            resultColumns = rs.GetMetadata();
            updateColumns = GetNonResultColumns(GetQuery().GetStatement().GetColumns(), resultColumns);
            sql = BuildUpdateSql(updateColumns);
            QueryParameterCollection queryParameters = this.parameters;
            ItemList<object[]> rows = new ItemList<object[]>();

            if (firstRow != null && firstRow.CountItems() > 0)
            {
                rows.Add(firstRow.ToArray());
            }
            while (rs.Next())
            {
                object[] values = new object[resultColumns.Length];
                for (int i = 0; i < resultColumns.Length; i++)
                {
                    values[i] = rs.GetValue(i);
                }
                rows.Add(values);
            }

            for (int j = 0; j < rows.CountItems(); j++)
            {
                text = new TextBuilder(sql).uS(" WHERE ");
                rowParameters = new QueryParameterCollection();
                // Numbering for each row starts after the command's own parameters. With 2
                // existing parameters and key Id = 7, the text becomes "... WHERE [Id]=@3" with a
                // parameter named "3".
                int nextIndex = queryParameters.Size() + 1;

                foreach (QueryParameter v in queryParameters)
                {
                    rowParameters.Add(v);
                }
                object[] rowValues = rows.GetItem(j);
                for (int i = 0; i < rs.GetColumnCount(); i++)
                {
                    object value = rowValues[i];
                    if (i > 0)
                    {
                        text.uS(" AND ");
                    }
                    text.uS("[").uS(resultColumns[i].GetColumnName()).uS("]");
                    // A null key value is written as IS NULL, because an equality comparison with
                    // NULL would never match.
                    if (null == value)
                    {
                        text.uS(" IS NULL");
                    }
                    else
                    {
                        string parameterName = nextIndex++.ToString();
                        QueryParameter parameter = new QueryParameter(parameterName, resultColumns[i].GetDataType(), value);
                        rowParameters.Add(parameter);
                        text.uS("=").uS("@" + parameterName);
                    }
                }
                string rowSql = text.ToString();
                IResultSet rowResult = null;
                try
                {
                    rowResult = ExecuteStatement(SqlParser.Parse(rowSql), rowParameters);
                    affected += rowResult.GetRowsAffected();
                }
                finally
                {
                    // Each per-row result is closed even if reading its count throws, and affected
                    // adds up the counts from all statements that succeed.
                    if (rowResult != null)
                    {
                        rowResult.Close();
                    }
                }
            }

            result = new RowCountResultSet(affected);
            return result;
        }
    }

    /// <summary>
    /// Reuses the whole update pipeline for DELETE. It only changes the strategy choice, the
    /// SELECT-source checks, the generated SQL and the bulk keyword.
    /// </summary>
    sealed class DeleteOperation : UpdateOperation
    {
        protected internal override int GetBatchMode(IDataMetadata metadata, SqlStatement statement)
        {
            int mode;
            // A DELETE with no criteria runs directly in mode 0 only when the SupportDeleteAll
            // setting is on. Otherwise the key checks decide, and without a key the key SELECT
            // throws.
            if (this.query.GetStatement().GetCriteria() == null && ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SupportDeleteAll, false))
            {
                mode = 0;
            }
            else
            {
                mode = base.GetBatchMode(metadata, statement);
            }
            return mode;
        }

        protected internal override bool HasInsertSelect()
        {
            bool hasSelect = (this.query != null && this.query.GetDelete() != null && this.query.GetDelete().GetSelect() != null);
            return hasSelect;
        }

        protected internal override SqlTable GetInsertSourceTable()
        {
            SqlQueryStatement select;
            SqlTable table;
            if (this.query != null && this.query.GetDelete() != null && this.query.GetDelete().GetSelect() != null)
            {
                select = this.query.GetDelete().GetSelect();
                table = select.GetTable();
            }
            else
            {
                table = null;
            }
            return table;
        }

        /// <summary>
        /// Builds a DELETE from the source table whose SELECT reads the key columns from the table
        /// named after the source table with "#Temp" appended, in the same catalog and schema. The
        /// update column list is not used.
        /// </summary>
        protected internal override string BuildCopyStatement(SqlCollection<SqlColumn> updateColumns, ColumnInfo[] keyColumns)
        {
            SqlCollection<SqlColumn> selectColumns;
            SqlSelectStatement select;
            SqlDeleteStatement delete;
            SqlBuilder builder;
            string sql;

            selectColumns = new SqlCollection<SqlColumn>();
            foreach (ColumnInfo column in keyColumns)
            {
                selectColumns.Add(new SqlGeneralColumn(column.GetColumnName()));
            }
            select = new SqlSelectStatement();
            select.SetTable(new SqlTable(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName() + "#Temp"));
            select.SetColumns(selectColumns);

            delete = new SqlDeleteStatement();
            delete.SetTable(sourceTable);
            delete.SetSelect(select);

            builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(delete);
            sql = builder.Build();
            return sql;
        }

        /// <summary>
        /// Returns a plain "DELETE FROM &lt;table&gt;". ExecuteRowByRow appends the per-row key
        /// WHERE, and the update column list is ignored.
        /// </summary>
        protected internal override string BuildUpdateSql(SqlCollection<SqlColumn> updateColumns)
        {
            SqlBuilder builder;
            string tableName;
            TextBuilder text;
            string sql;
            builder = SqlBuilder.CreateBuilder();
            tableName = builder.BuildTable(sourceTable);
            text = new TextBuilder();
            text.uS("DELETE FROM ").uS(tableName);
            sql = text.ToString();
            return sql;
        }

        /// <summary>
        /// Same test as the update version, but the connection must treat "bulkdelete" as a
        /// reserved keyword.
        /// </summary>
        protected internal override bool IsBulkInsert()
        {
            bool isBulk = connection.IsReservedKeyword("bulkdelete") && !Utilities.EqualsIgnoreCase("General", connection.GetDbOptionString(DbOptions.BatchOperationMode));
            return isBulk;
        }
    }
}
