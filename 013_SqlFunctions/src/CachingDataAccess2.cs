/*
 * Runs SQL statements against tables held in memory by each instance. ExecuteQuery sends SELECT,
 * INSERT, CREATE TABLE, DROP and DELETE to private handlers. Transaction, connection and most
 * metadata calls pass through to the next IDataAccess layer, or return empty or default answers
 * when there is none. Tables live in the nested TableCache, which looks them up first by catalog,
 * schema and name, then by name alone, always ignoring case. An INSERT creates its table on first
 * use, so a later SELECT finds a table that was never explicitly created. The static LOCK guards
 * saves from CREATE TABLE, drops, deletes, row-by-row inserts and SELECT snapshots.
 */
using System;
using System.Globalization;

using EvdeFen.Sql;

namespace SqlFunctions {
    /*
     * Implements IDataAccess on top of tables that are held in memory.
     */
    internal class CachingDataAccess2 : IDataAccess, IProvider {

        /*
         * Local Objects:
         */
        private ConnectionBase localConnection;
        /// <summary>
        /// Next layer in the chain. When it is null, the pass-through calls return empty arrays,
        /// true or 0, or do nothing.
        /// </summary>
        private IDataAccess source;

        /*
         * For support of CREATE TABLE, we have to maintain a virtual
         * state for tables and columns
         */

        private TableCache resources;

        /// <summary>
        /// Static, so one lock is shared by every instance, even though each instance has its own
        /// TableCache.
        /// </summary>
        private static object LOCK = new object();

        /*
         * Default; Null
         */
        private static string defaultDateTimeFormat = null;

        /// <summary>
        /// The date-time format is read from configuration only while the static field is still
        /// null, so the first instance sets it for later ones. The source connection must be a
        /// ConnectionBase or the cast fails.
        /// </summary>
        public CachingDataAccess2(IDataConnection source, IDataAccess next) {

            // Load Configuration Options
            if (defaultDateTimeFormat == null) {
                defaultDateTimeFormat = ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMAT);
            }

            this.localConnection = (ConnectionBase) source;
            this.source = next;

            // Each instance starts with an empty cache, so tables created through one instance are
            // not seen by another.
            this.resources = new TableCache();
        }


        /// <summary>
        /// Returns the DbOption set found on the base connection.
        /// </summary>
        /// <returns>DbOption for a connection.</returns>
        public DbOption GetDbOption() {
            return localConnection.GetDbOptionDefinition();
        }


        /// <summary>
        /// see IDataAccess#GetAutoCommit
        /// </summary>
        public bool GetAutoCommit() {
            // Defers to the next layer when present; this class keeps no transaction state of its
            // own.
            if (source != null) {
                return source.GetAutoCommit();
            }
            // IDataAccess layer always supports auto commit
            // It may not do anything.
            return true;
        }

        /// <summary>
        /// see IDataAccess#SetAutoCommit
        /// </summary>
        public void SetAutoCommit(bool enabled) {
            // Without a next layer the setting is dropped, and GetAutoCommit still reports true.
            if (source != null) {
                source.SetAutoCommit(enabled);
                return;
            }
        }

        /// <summary>
        /// see IDataAccess#BeginTransaction
        /// </summary>
        public void BeginTransaction() {
            // Begin, commit and rollback act only on the next layer; rows in the in-memory tables
            // are not touched by this class on rollback.
            if (source != null) {
                source.BeginTransaction();
            }
        }

        /// <summary>
        /// see IDataAccess#CommitTransaction
        /// </summary>
        public void CommitTransaction() {
            if (source != null) {
                source.CommitTransaction();
            }
        }

        /// <summary>
        /// see IDataAccess#RollbackTransaction
        /// </summary>
        public void RollbackTransaction() {
            if (source != null) {
                source.RollbackTransaction();
            }
        }

        /// <summary>
        /// Reports 0 when there is no next layer to ask.
        /// </summary>
        public int GetIsolationLevel() {
            if (source != null) {
                return source.GetIsolationLevel();
            }
            return 0;
          }

        public void SetIsolationLevel(int level) {
            if (source != null) {
                source.SetIsolationLevel(level);
            }
          }

        /// <summary>
        /// Leaves cached tables in place; ClearCache is the call that empties them.
        /// </summary>
        public void Reset() {

        }


        #region Metadata Discovery Offloading
        /// <summary>
        /// The metadata calls in this region forward to the next layer and return an empty array
        /// without one. GetColumns is the exception.
        /// </summary>
        public string[] GetCatalogs() {
            if (source != null) {
                return source.GetCatalogs();
            }
            return new string[0];
        }

        public SchemaInfo[] GetSchemas(string catalog) {
            if (source != null) {
                return source.GetSchemas(catalog);
            }
            return new SchemaInfo[0];
        }

        public TableInfo[] GetTables(string catalog, string schema, string tableName) {
            if (source != null) {
                return source.GetTables(catalog, schema, tableName);
            }
            return new TableInfo[0];
        }

        public TableInfo[] GetViews(string catalog, string schema, string tableName) {
            if (source != null) {
                return source.GetViews(catalog, schema, tableName);
            }
            return new TableInfo[0];
        }

        /// <summary>
        /// Answers only from the in-memory tables, never from the next layer. A table not created
        /// or inserted into here yields no columns, and the lookup never creates one.
        /// </summary>
        public ColumnInfo[] GetColumns(string catalog, string schema, string tableName) {

            // Always return any Virtual Info first.
            // Do NOT offload.
            CachedTable virtualTable = GetOrCreateTable(new SqlTable(catalog, schema, tableName), false);
            if (virtualTable == null) {
                return new ColumnInfo[0];
            }
            return virtualTable.GetColumnInfos();
        }

        public IndexInfo[] GetIndexes(string catalog, string schema, string tableName) {
            if (source != null) {
                return source.GetIndexes(catalog, schema, tableName);
            }
            return new IndexInfo[0];
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string name) {
            if (source != null) {
                return source.GetProcedures(catalog, schema, name);
            }
            return new SpInfo[0];
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string name) {
            if (source != null) {
                return source.GetProcedureParameters(catalog, schema, name);
            }
            return new SpParameterInfo[0];
        }
        #endregion

        #region Operational Support

        /// <summary>
        /// Preparation is not handled here; without a next layer the result is null.
        /// </summary>
        public IResultSet PrepareQuery(SQLQuery query) {
            if (source != null) {
                return source.PrepareQuery(query);
            }
            return null;
        }


        /// <summary>
        /// A parsed SELECT takes priority; otherwise the first non-null of INSERT, CREATE TABLE,
        /// DROP and DELETE runs, in that order. Every non-SELECT returns a row-count result: 1 for
        /// an INSERT, and 0 for the others, including a statement of none of these kinds.
        /// </summary>
        public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection paramCollection, int maximumRows) {


            SqlParser parser = query.GetQuery();

            if (parser.GetSelect() != null) {
                return ExecQueryStatement(parser, paramCollection);
            } else {
                // No Results.
                int rows = 0;
                if (parser.GetInsert() != null) {
                    rows = ExecInsertStatement(parser.GetInsert(), paramCollection);
                } else if (parser.GetCreateTable() != null) {
                    ExecCreateTableStatement(parser.GetCreateTable());
                } else if (parser.GetDrop() != null) {
                    ExecDropStatement(parser.GetDrop());
                } else if (parser.GetDelete() != null) {
                    ExecDeleteStatement(parser.GetDelete(), paramCollection);
                }

                return GetUpdateCount(rows);
            }
        }

        /// <summary>
        /// Empty, like Connect and Disconnect below, so a connection test here never fails.
        /// </summary>
        public void TestConnection() {

        }

        /// <summary>
        /// Does Nothing
        /// </summary>
        public void Connect() {

        }

        /// <summary>
        /// Does Nothing
        /// </summary>
        public void Disconnect() {

        }
        #endregion

        #region IDataAccess Methods
        /// <summary>
        /// Returns the next layer passed to the constructor, which may be null.
        /// </summary>
        public IDataAccess GetNext() {
            return source;
        }

        #endregion

        #region IProvider Methods

        /// <summary>
        /// Drops every cached table and its rows, for this instance only.
        /// </summary>
        public void ClearCache() {
            resources.ClearEntries();
        }


        /// <summary>
        /// Returns a new array of the table's rows, or an empty array when the table is unknown. A
        /// missing table is not created.
        /// </summary>
        public ResultRow[] GetTableRows(SqlTable src) {
            CachedTable resource = GetOrCreateTable(src, false);

            ItemList<ResultRow> rows;
            ResultRow[] columnArray;
            if (resource != null) {

                // valueMap is [ col1: value, col2: value, ... ]
                rows = resource.GetRows();
                columnArray = rows.ToArray();
            } else {
                columnArray = new ResultRow[0];
            }
            return columnArray;
        }

        /// <summary>
        /// Appends one row whose values are read by ordinal through the table's column bindings, so
        /// values must sit at the positions IndexOfColumn gives. With no bindings yet, the columns
        /// are added first to create them. With update 0 they are added again, which only registers
        /// names not already present. The result is always 1.
        /// </summary>
        public int PopulateRows(CachedTable virtualTable, SqlCollection<SqlColumn> columns, ObjectList values, int update) {

            PropertyMap columnCmp = virtualTable.GetBindings();

            if (columnCmp == null) {
                columnCmp = PopulateColumns(virtualTable, columns);
            } else if (update == 0) {
                for (int i = 0, sz = columns.Size(); i < sz; i++) {
                    SqlColumn column = columns.Get(i);
                    virtualTable.AddSqlColumn(column);
                }
            }


            ResultRow map = new RssItem(new MirorelItem("", new IndexedAttributes(false, columnCmp, values, null)), true);
            virtualTable.AddRow(map);

            return 1;
        }

        /// <summary>
        /// Lookup only; the same as calling GetOrCreateTable with false.
        /// </summary>
        public CachedTable GetProvider(SqlTable source) {
            CachedTable resource = GetOrCreateTable(source, false);
            return resource;
        }

        /// <summary>
        /// Creates a table only when ifNotExists is true; with false an unknown table yields null.
        /// </summary>
        public CachedTable GetOrCreateTable(SqlTable source, bool ifNotExists) {
            CachedTable resource = GetResource(source, ifNotExists);
            return resource;
        }

        /// <summary>
        /// Removes this cached table object from the instance's list and returns the list's answer
        /// on whether it was removed.
        /// </summary>
        public bool RemoveFromCache(CachedTable resource) {
            bool removed = resources.RemoveEntry(resource); 
            return removed;
        }
        #endregion

        #region Internal: Virtualized Resource Management

        /// <summary>
        /// Saves a specified resource into the Virtual State with locking.
        /// </summary>
        /// <param name="resource"></param>
        private void SaveResource(CachedTable resource) {
            lock (LOCK) {
                resources.AddTable(resource);
            }
        }

        /// <summary>
        /// Creates a Virtual Table with the specified metadata information
        /// contained with the SqlCreateTableStatement.
        /// </summary>
        /// <param name="createStatement">Table Definition</param>
        private void ExecCreateTableStatement(SqlCreateTableStatement createStatement) {
            // An existing match throws unless IF NOT EXISTS was given, in which case the statement
            // is ignored and the existing columns are kept. The match can be by name alone: with
            // s1.t cached, CREATE TABLE s2.T still counts as existing.
            SqlTable resource = createStatement.GetTable();
            if (resources.ContainsTable(resource)) {
                if (!createStatement.GetCreateIfNotExists())
                    throw ErrorFactory.O("ExecuteException", "The table [{0}] already exists.", resource.GetName());
                return;
            }

            ItemList<ColumnInfo> columnDefinitions = new ItemList<ColumnInfo>();

            int i = 0;

            // i numbers the ColumnInfo entries in declaration order from 0. CachedTable assigns
            // its own positions in the same order, skipping a name it already holds.
            foreach (SqlColumnDefinition column in createStatement.GetColumnDefinitions()) {

                // Nullability is passed as the string true or false; the other literal arguments
                // are the same for every column made here.
                ColumnInfo info = SqlMetadataHelper.CreateColumnInfo(null, null, resource.GetName(), column.ColumnName, column.ColumnSize, i++, column.GetDataTypeAsMIRORELType(), column.IsKey, false, column.IsNullable ? "true" : "false", "", "", column.Scale, false, "false", false);

                columnDefinitions.Add(info);
            }

            SaveResource(new CachedTable(resource, columnDefinitions));
        }

        /// <summary>
        /// Drops the specified table if it exists.
        /// </summary>
        /// <param name="dropStatement">DROP TABLE Table</param>
        private void ExecDropStatement(SqlDropStatement dropStatement) {
            // Dropping an unknown table does nothing. RemoveTable removes only the first match,
            // trying the full match first and then the name alone.
            SqlTable resource = dropStatement.GetTable();
            lock (LOCK) {
                if (resources.ContainsTable(resource)) {
                    resources.RemoveTable(resource);
                }
            }
        }

        /// <summary>
        /// Deletes the rows of a virtualized table, if it exists, that pass the WHERE clause.
        /// </summary>
        /// <param name="deleteStatement">DELETE FROM Table [WHERE ...]</param>
        /// <param name="paramCollection">Query Parameters (if any)</param>
        private void ExecDeleteStatement(SqlDeleteStatement deleteStatement, QueryParameterCollection paramCollection) {

            SqlTable resource = deleteStatement.GetTable();
            lock (LOCK) {
                // The WHERE clause is tested as a SELECT tests it, and with none every row goes;
                // the count is reported as 0.
                if (resources.ContainsTable(resource)) {
                    CachedTable table = resources.FindTable(resource);
                    if (table != null) {
                        // Kept rows are collected first and written back after ClearRows, so
                        // surviving rows keep their original order.
                        ItemList<ResultRow> kept = new ItemList<ResultRow>();
                        SourceEnumerator<ResultRow> enumerator = table.GetRows().GetTypedEnumerator();
                        while (enumerator.MoveNext()) {
                            if (!Evaluate(enumerator.Current, deleteStatement.GetCriteria(), paramCollection)) {
                                kept.Add(enumerator.Current);
                            }
                        }
                        table.ClearRows();
                        enumerator = kept.GetTypedEnumerator();
                        while (enumerator.MoveNext()) {
                            table.AddRow(enumerator.Current);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Executes an InsertStatement utilizing the virtual state.
        /// </summary>
        /// <param name="statement">Insert Statement.</param>
        /// <param name="parameters">Query Parameters (if any)</param>
        /// <returns></returns>
        private int ExecInsertStatement(SqlInsertStatement statement, QueryParameterCollection parameters) {
            // The option is read on every INSERT, so a change applies to the next statement. The
            // vector path stores values in an ordinal list aligned with the table's bindings; the
            // other path stores a row of named fields.
            bool useVectorBatch = ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.UseVectorItemsInBatch, false);

            // args collects the key names used by the named-field path; the vector path leaves it
            // empty.
            ItemList<string> args = new ItemList<string>(statement.GetColumns().Size());

            if (useVectorBatch) {

                // Creates the table on first insert with no columns, then registers each inserted
                // column, skipping a name already present in any case.
                CachedTable resource = GetResource(statement.GetTable(), true);

                SqlCollection<SqlColumn> cols = statement.GetColumns();
                int len = cols.Size();

                for (int i = 0; i < len; i++) {
                    resource.AddSqlColumn(cols.Get(i));
                }

                // Value Position
                // Parameter Position
                int paramPos = 0;
                // Sized to the table's full binding count, so a column not named in this INSERT
                // still has a slot.
                ObjectList values = new ObjectList(resource.GetBindingCount());
                values.Truncate(resource.GetBindingCount());

                for (int i = 0; i < len; i++) {
                    SqlColumn column = cols.Get(i);

                    // Example: with columns a and b already in the table and INSERT (b) VALUES
                    // (?), b resolves to position 1 and this loop leaves slot 0 unset.
                    int pos = resource.IndexOfColumn(column.GetColumnName());

                    string value;

                    if (column.GetValueExpr().IsParameter()) {

                        // Parameters are consumed in column order, one per parameter marker.
                        // Running past the end, or meeting a null entry, throws a binding error
                        // that names the parameter.
                        if (paramPos >= parameters.Size()) {
                            throw new DetailedException("CDataStatement", ErrorFactory.Q("Unable to bind the parameter: {0}.", column.GetValueExpr().GetParameterName()));
                        }

                        QueryParameter param = parameters.Get(paramPos++);
                        if (param == null) {
                            throw new DetailedException("CDataStatement", ErrorFactory.Q("Unable to bind the parameter: {0}.", column.GetValueExpr().GetParameterName()));
                        }

                        // Converted with the configured date-time format and the current culture,
                        // so the stored text can depend on the thread's culture.
                        value = SqlValue.GetValueAsString(param.GetOriginalValue(), null, defaultDateTimeFormat, CultureInfo.CurrentCulture);
                    } else {
                        // A literal is evaluated directly; a NULL literal gives a null string
                        // rather than its text form.
                        SqlValue evaluatedValue = column.EvaluateValue();

                        if (SqlValueType.NULL == evaluatedValue.GetValueType()) {
                            value = null;
                        } else {
                            value = evaluatedValue.GetValueAsString(null);
                        }
                    }

                    // A null string, whether from a NULL literal or from the parameter conversion,
                    // is stored as EngineHost.NullCharString.
                    if (value == null) {
                        value = EngineHost.NullCharString;
                    }

                    values.SetAt(pos, value);
                }

                // Passed update 0, so the columns are registered again, which adds nothing after
                // the loop above.
                PopulateRows(resource, statement.GetColumns(), values, 0);
            } else {

                // Named-field path: each column becomes a field keyed by its normalized name, and
                // the table's column list grows by name rather than by ordinal.
                ResultRow image = RecordFactory.CreateEmpty();

                // Fetch the values needed; process any variables needed.
                int param = 0;
                foreach (SqlColumn column in statement.GetColumns()) {

                    bool isNull = false;
                    string value;
                    if (column.GetValueExpr().IsParameter()) {
                        QueryParameter obj = parameters.Get(param++);
                        value = SqlValue.GetValueAsString(obj.GetOriginalValue(), null, defaultDateTimeFormat, CultureInfo.CurrentCulture);
                        // A null parameter is detected from its original value, not from its
                        // string form.
                        if (null == obj.GetOriginalValue()) {
                            isNull = true;
                        }
                    } else {
                        // Do not process the value as a SqlFunction
                        SqlValue value0 = column.EvaluateValue();
                        value = value0.GetValueAsString(null);

                        // Unlike the parameter path, a NULL literal is detected from the evaluated
                        // value's type.
                        if (SqlValueType.NULL == value0.GetValueType()) {
                            isNull = true;
                        }
                    }

                    string name = Utilities.ToKeyNameOptions(column.GetColumnName(), true);

                    // A NULL is stored as a marker field, named null: plus the column name,
                    // holding true. Nothing is stored under the column name itself, but the name
                    // is still added to the column list.
                    if (isNull) {
                        // If it's an explicit NULL value, set it to NULL
                        // in the column metadata (for type resolution)
                        // in case the insert into the resource fails.
                        image.SetField("null:" + name, "true");
                        args.Add(name);
                    } else {
                        image.SetField(name, value);
                        args.Add(name);
                    }
                }

                // Finding or creating the table and appending the row all happen inside the one
                // LOCK.
                lock (LOCK) {
                    CachedTable resource = GetResource(statement.GetTable(), true);

                    // New names are registered before the row is added, so the column metadata
                    // covers the row's fields.
                    resource.AddColumnNames(args);
                    resource.AddRow(image);
                }
            }

            return 1; // 1 Row Updated.
        }

        /// <summary>
        /// Populates a given list of Columns into a resource.
        /// </summary>
        /// <param name="resource">Resource</param>
        /// <param name="columns">Columns</param>
        /// <returns>PropertyMap</returns>
        private PropertyMap PopulateColumns(CachedTable resource, SqlCollection<SqlColumn> columns) {
            // Registers each column through AddSqlColumn and returns the table's bindings. These
            // stay null if no column was given.
            foreach (SqlColumn column in columns) {
                resource.AddSqlColumn(column);
            }
            PropertyMap columnCmp = resource.GetBindings();
            return columnCmp;
        }

        #endregion

        #region Internal: Virtualization Utilities
        /// <summary>
        /// Get or allocate a new virtual resource.
        /// </summary>
        /// <param name="resource">Resource</param>
        /// <param name="ifNotExists">resource</param>
        /// <returns>Resource</returns>
        /// <remarks>If ifNotExists is false, simply return the resource.</remarks>
        private CachedTable GetResource(SqlTable resource, bool ifNotExists) {
            // TableCache tries the exact catalog, schema and name first, then the name alone. A
            // table created here has no columns until an INSERT adds them. It is added without
            // taking LOCK, so any locking is up to the caller.
            if (!resources.ContainsTable(resource)) {
                if (!ifNotExists) {
                    return null;
                }

                // nope. create a new resource
                CachedTable newResource = new CachedTable(resource, null);
                resources.AddTable(newResource);

                return newResource;
            }
            return resources.FindTable(resource);
        }

        /// <summary>
        /// Creates a result set from a select statement. This is done
        /// this way so that SqlParser performs validation of the statement
        /// such as invalid clauses, formulated fields, filtering, domain
        /// discovery of resources, etc.
        /// </summary>
        /// <param name="parser"></param>
        private IResultSet ExecQueryStatement(SqlParser parser, QueryParameterCollection paramCollection) {
            
            // The table name drives both the cache lookup and the lowercased key of the domain
            // used for binding.
            SqlQueryStatement statement = parser.GetSelect();
            string tableName = statement.GetTableName();

            ItemList<ResultRow> valueMaps = new ItemList<ResultRow>();
            ColumnInfo[] columns = null;
            // Rows and columns are copied out under LOCK; filtering and binding then work on that
            // copy without the lock.
            lock (LOCK) {
                CachedTable resource = GetResource(statement.GetTable(), false);

                if (resource != null) {
                    valueMaps = resource.GetRows();
                    columns = resource.GetColumnInfos();
                }
            }

            // An unknown table is not an error: the query runs against no rows and no columns.
            if (columns == null) {
                columns = new ColumnInfo[0];
            }

            // Filter the values based upon the criteria.

            if (statement.GetCriteria() != null) {
                // Filter returns a new list; without a WHERE clause every copied row is kept.
                valueMaps = Filter(valueMaps, statement.GetCriteria(), paramCollection);
            }

            // Update the source to include the Virtual Resource.
            // (Required.  The caller could supply an unknown table
            // name since we create it.)

            TypedHashtable<string, ColumnInfoCollection> tableDomain = new TypedHashtable<string, ColumnInfoCollection>();
            // Only this one table goes into the domain, so expansion and binding below see just
            // its columns.
            tableDomain.SetItem(tableName.ToLower(), new ColumnInfoCollection(columns));

            FormulaRegistry provider = new FormulaRegistry(localConnection);
            // Loaded from the original parser before it is handed to the binder below.
            provider.LoadFrom(parser, tableDomain);

            // Wildcards are expanded against the cached columns; the expanded parser, not the
            // original, is the one bound and paged.
            SqlParser parser2 = SqlWildcardExpander.ExpandParserWithTables(parser, tableDomain, null);


            // Apply the Projection
            SqlQueryBinder result2 = new SqlQueryBinder(localConnection, provider, null, null, statement.GetTableName(), tableDomain);
            // The binder visits the expanded SELECT before the paged result is built from it.
            parser2.GetSelect().Accept(result2);

            // The paged set holds the filtered copy, so rows inserted after this call are not in
            // the result.
            IResultSet set = new ResultSetAdapter(new PagedResultSet(valueMaps, parser2.GetSelect(), localConnection, null));

            return set;
        }
        #endregion

        #region Private Static Methods
        /// <summary>
        /// Wraps a plain count as the result of a statement that returns no rows.
        /// </summary>
        private ResultSetBase2 GetUpdateCount(int count) {
            ResultSetBase2 returnValue = new RowCountResultSet(count);
            return returnValue;
        }

        /// <summary>
        /// Apply a filter, if needed to the valueMaps.
        ///
        /// Returns a different collection with the remaining maps.
        /// </summary>
        /// <param name="valueMaps">Value Maps</param>
        /// <param name="node">Select Where Clause</param>
        /// <returns>ItemList</returns>
        private ItemList<ResultRow> Filter(ItemList<ResultRow> valueMaps, SqlConditionNode node, QueryParameterCollection paramCollection) {
            // Builds a new list in the original order; the input list is left unchanged.
            ItemList<ResultRow> filtered = new ItemList<ResultRow>();

            SourceEnumerator<ResultRow> enumerator = valueMaps.GetTypedEnumerator();
            while (enumerator.MoveNext()) {
                ResultRow map = enumerator.Current;

                {
                    if (Evaluate(map, node, paramCollection)) {
                        filtered.Add(map);
                    }
                }
            }

            return filtered;
        }
        /// <summary>
        /// Checks if a given SqlCondition or SqlCriteria exists and returns it's current
        /// truth evaluation.
        /// </summary>
        /// <param name="map">Value Map</param>
        /// <param name="expr">Criteria</param>
        /// <returns>Bool of only SqlCriteria when it was an expected type</returns>
        private bool Evaluate(ResultRow map, SqlExpression expr, QueryParameterCollection paramCollection) {

            // And and Or short-circuit, so the right side is skipped once the left settles the
            // result. Any other operator, a null expression, or a node of another type evaluates
            // to true.
            if (expr is SqlCondition) {
                if (((SqlCondition) expr).GetLogicOp() == SqlLogicalOperator.And) {
                    return (Evaluate(map, ((SqlCondition) expr).GetLeft(), paramCollection) && Evaluate(map, ((SqlCondition) expr).GetRight(), paramCollection));
                } else if (((SqlCondition) expr).GetLogicOp() == SqlLogicalOperator.Or) {
                    return (Evaluate(map, ((SqlCondition) expr).GetLeft(), paramCollection) || Evaluate(map, ((SqlCondition) expr).GetRight(), paramCollection));
                }
            } else if (expr is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria) expr;

                if ((criteria.GetLeft() is SqlFormulaColumn) || (criteria.GetRight() is SqlFormulaColumn)) {
                    // A formula column has no stored value to compare, so the criterion is rejected.
                    throw ErrorFactory.O("", "This query expression is not supported.");
                }

                String criteriaValue;
                String columnValue;

                try{
                    // The right side is first matched by name to a supplied parameter, and
                    // otherwise evaluated as a literal. A null right side, or any exception while
                    // resolving it, gives a null criterion.
                    QueryParameter param = DataHelper.FindParameterByName(paramCollection, criteria.GetResolvedRightName());
                    if (param != null) {
                        criteriaValue = SqlValue.GetValueAsString(param.GetOriginalValue(), null, defaultDateTimeFormat, CultureInfo.CurrentCulture);
                    }else{
                        criteriaValue = criteria.GetRight() == null ? null : criteria.GetRight().Evaluate().GetValueAsString(null);
                    }
                    
                } catch(Exception) {
                    criteriaValue = null;                        
                }
                // Only the left side is read from the row, after the same key-name normalization
                // used when named fields are stored.
                string name = Utilities.ToKeyNameOptions(criteria.GetResolvedLeftName(), true);

                columnValue = null;
                try {
                    columnValue = map.GetValueByName(name);
                } catch (DetailedException) {
                    // in case the value for the column is not found
                }

                // A null criterion matches only a row whose column value is null or absent.
                // Otherwise both strings go to StringSlicer.t, criterion value first.
                if (criteriaValue == null) {
                    return columnValue == null;
                } else {
                    return StringSlicer.t(criteriaValue, columnValue);
                }
            }

            return true; // We don't Care.
        }

        #endregion

        #region Internal Constructs

        /// <summary>
        /// Removes at most one trailing suffix, checked in the order INSERT, UPDATE, DELETE,
        /// UPSERT. For example, orders@DELETE becomes orders, and a string with none of these
        /// suffixes comes back unchanged. Matching is case-sensitive, and a null statement throws.
        /// </summary>
        public static string StripStatementSuffix(string statement) {
            if (statement.EndsWith("@INSERT")) {
                return statement.Substring(0, statement.Length - "@INSERT".Length);
            } else if (statement.EndsWith("@UPDATE")) {
                return statement.Substring(0, statement.Length - "@UPDATE".Length);
            } else if (statement.EndsWith("@DELETE")) {
                return statement.Substring(0, statement.Length - "@DELETE".Length);
            } else if (statement.EndsWith("@UPSERT")) {
                return statement.Substring(0, statement.Length - "@UPSERT".Length);
            }
            return statement;
        }

        #endregion

        /*
         * Holds the set of in-memory tables.
         */
        internal sealed class TableCache {

            /// <summary>
            /// A plain list, so each lookup is a linear scan.
            /// </summary>
            private ItemList<CachedTable> resources = new ItemList<CachedTable>();

            public TableCache() {
            }

            /// <summary>
            /// Checks if the cache has the specified table in place.
            /// </summary>
            /// <param name="source">SqlTable</param>
            /// <returns>Boolean</returns>
            public bool ContainsTable(SqlTable source) {
                // The first pass compares catalog, schema and name, ignoring case. The second
                // compares the name alone, so with s1.t cached, a lookup for s2.T still succeeds.
                if (source == null) {
                    return false;
                }

                using (SourceEnumerator<CachedTable> enumerator = resources.GetTypedEnumerator()) {
                    while (enumerator.MoveNext()) {
                        CachedTable resource = enumerator.Current;
                        if (AreEquivalent(resource.GetTable(), source)) {
                            return true;
                        }
                    }
                }

                // Try Case Insensitive
                using (SourceEnumerator<CachedTable> enumerator = resources.GetTypedEnumerator()) {
                    while (enumerator.MoveNext()) {
                        CachedTable resource = enumerator.Current;
                        if (Utilities.EqualsIgnoreCase(resource.GetTable().GetName(), source.GetName())) {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Gets a cached table for the given source.
            /// </summary>
            /// <param name="source">Table to get</param>
            /// <returns>Resource</returns>
            public CachedTable FindTable(SqlTable source) {
                // Same two passes as ContainsTable. A full match anywhere in the list wins over a
                // name-only match that comes earlier.
                if (source == null) {
                    return null;
                }
                using (SourceEnumerator<CachedTable> enumerator = resources.GetTypedEnumerator()) {
                    while (enumerator.MoveNext()) {
                        CachedTable resource = enumerator.Current;
                        if (AreEquivalent(resource.GetTable(), source)) {
                            return resource;
                        }
                    }
                }

                // Try Case Insensitive
                using (SourceEnumerator<CachedTable> enumerator = resources.GetTypedEnumerator()) {
                    while (enumerator.MoveNext()) {
                        CachedTable resource = enumerator.Current;
                        if (Utilities.EqualsIgnoreCase(resource.GetTable().GetName(), source.GetName())) {
                            return resource;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Saves a Virtualized Resource
            /// </summary>
            /// <param name="resource">Resource</param>
            public void AddTable(CachedTable resource) {
                // Appends without checking for an existing match, so callers test ContainsTable
                // first.
                resources.Add(resource);
            }

            /// <summary>
            /// Removes a Virtualized Resource
            /// </summary>
            /// <param name="resource">Resource</param>
            /// <returns>True if removed</returns>
            public bool RemoveEntry(CachedTable resource) {
                return resources.Remove(resource);
            }

            /// <summary>
            /// Removes a Virtualized Resource
            /// </summary>
            /// <param name="source">Table</param>
            public void RemoveTable(SqlTable source) {
                if (source == null) {
                    return;
                }

                // idx stays -1 when neither pass matches, and the call then returns with nothing
                // removed.
                int idx = -1;

                // try normally...
                for (int i = 0; i < resources.CountItems(); i++) {
                    if (AreEquivalent(resources.GetItem(i).GetTable(), source)) {
                        idx = i;
                        break;
                    }
                }

                // try case insensitive...
                if (idx == -1) {
                    for (int i = 0; i < resources.CountItems(); i++) {
                        if (Utilities.EqualsIgnoreCase(resources.GetItem(i).GetTable().GetName(), source.GetName())) {
                            idx = i;
                            break;
                        }
                    }
                }

                if (idx == -1) {
                    return;
                }

                resources.RemoveAt(idx);
            }

            public void ClearEntries() {
                resources.Clear();
            }

            /// <summary>
            /// All three parts must match ignoring case, and both tables must be non-null.
            /// </summary>
            private bool AreEquivalent(SqlTable src1, SqlTable src2) {
                if (!Utilities.EqualsIgnoreCase(src1.GetCatalog(), src2.GetCatalog()))
                    return false;
                if (!Utilities.EqualsIgnoreCase(src1.GetSchema(), src2.GetSchema()))
                    return false;
                if (!Utilities.EqualsIgnoreCase(src1.GetName(), src2.GetName()))
                    return false;

                return true;
            }
        }
    }
}
