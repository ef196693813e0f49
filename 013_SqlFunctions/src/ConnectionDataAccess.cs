/*
 * Acts as one layer in a chain of IDataAccess objects: connection, transaction and catalog calls
 * are forwarded to the next layer, with fixed defaults when there is none. ExecuteQuery is the
 * working path. It sends pass-through statements on untouched, answers selects with an empty table
 * name locally when all their columns are constant, and forwards unions with a wrapper built from
 * the result metadata. Other selects go down as a normalized, parameter-bound copy, and afterwards
 * the result metadata is grouped by table, wildcard and subquery columns are settled, and a
 * SqlQueryBinder and ResultSetWrapper tie the result back to the original statement. Connection,
 * Next, dbOption and passThroughAll are set once in the constructor.
 */
namespace SqlFunctions {
    using EvdeFen.Sql;
    using System;
    
    internal class ConnectionDataAccess : IDataAccess {
        
        /// <summary>
        /// Next layer of the chain; when null, calls here return defaults instead: auto-commit
        /// true, isolation level 0, empty metadata arrays and a null prepared result.
        /// </summary>
        protected internal IDataAccess Next;
        
        /// <summary>
        /// Cast from the IDataConnection passed in; a connection that does not implement
        /// IConnectionExt makes the constructor throw InvalidCastException.
        /// </summary>
        protected internal IConnectionExt Connection;
        
        /// <summary>
        /// Read once from a connection flag; when true, command type 1 queries go straight to Next
        /// and the columnless-query path is never taken.
        /// </summary>
        private bool passThroughAll;
        
        private DbOption dbOption;
        
        public ConnectionDataAccess(IDataConnection connection, IDataAccess next) {
            Connection = ((IConnectionExt)(connection));
            Next = next;
            // Options come from the next layer so the chain shares them; only a layer with no
            // successor builds defaults from an empty DbOptionBuilder.
            dbOption = (next == null) ? new DbOption(new DbOptionBuilder()) : next.GetDbOption();
            passThroughAll = Connection.GetFlag("", false);
        }
        
        public DbOption GetDbOption() {
            return dbOption;
        }
        
        public bool GetAutoCommit() {
            if ((Next != null)) {
                return Next.GetAutoCommit();
            }
            return true;
        }
        
        /// <summary>
        /// Setters and transaction calls do nothing when there is no next layer.
        /// </summary>
        public void SetAutoCommit(bool autoCommit) {
            if ((Next != null)) {
                Next.SetAutoCommit(autoCommit);
            }
        }
        
        public void BeginTransaction() {
            if ((Next != null)) {
                Next.BeginTransaction();
            }
        }
        
        public void CommitTransaction() {
            if ((Next != null)) {
                Next.CommitTransaction();
            }
        }
        
        public void RollbackTransaction() {
            if ((Next != null)) {
                Next.RollbackTransaction();
            }
        }
        
        public int GetIsolationLevel() {
            if ((Next != null)) {
                return Next.GetIsolationLevel();
            }
            return 0;
        }
        
        public void SetIsolationLevel(int level) {
            if ((Next != null)) {
                Next.SetIsolationLevel(level);
            }
        }
        
        /// <summary>
        /// Holds nothing to reset and does not forward to Next.
        /// </summary>
        public void Reset() {
        }
        
        /// <summary>
        /// Metadata lookups forward their filters unchanged and yield empty arrays, never null,
        /// when there is no next layer.
        /// </summary>
        public string[] GetCatalogs() {
            if ((Next != null)) {
                return Next.GetCatalogs();
            }
            return new string[0];
        }
        
        public SchemaInfo[] GetSchemas(string catalog) {
            if ((Next != null)) {
                return Next.GetSchemas(catalog);
            }
            return new SchemaInfo[0];
        }
        
        public TableInfo[] GetTables(string catalog, string schema, string table) {
            if ((Next != null)) {
                return Next.GetTables(catalog, schema, table);
            }
            return new TableInfo[0];
        }
        
        public TableInfo[] GetViews(string catalog, string schema, string view) {
            if ((Next != null)) {
                return Next.GetViews(catalog, schema, view);
            }
            return new TableInfo[0];
        }
        
        public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            if ((Next != null)) {
                return Next.GetColumns(catalog, schema, table);
            }
            return new ColumnInfo[0];
        }
        
        public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            if ((Next != null)) {
                return Next.GetIndexes(catalog, schema, table);
            }
            return new IndexInfo[0];
        }
        
        public SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            if ((Next != null)) {
                return Next.GetProcedures(catalog, schema, procedure);
            }
            return new SpInfo[0];
        }
        
        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            if ((Next != null)) {
                return Next.GetProcedureParameters(catalog, schema, procedure);
            }
            return new SpParameterInfo[0];
        }
        
        public IResultSet PrepareQuery(SQLQuery query) {
            if ((Next != null)) {
                return Next.PrepareQuery(query);
            }
            return null;
        }
        
        /// <summary>
        /// Exceptions from the Next.ExecuteQuery call itself propagate directly, while failures in
        /// the post-processing below close the result first.
        /// </summary>
        public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int flags) {
            // Command type 1 is forwarded unchanged when everything passes through or the
            // statement is a pass-through statement; with no next layer it falls through to the
            // normal path.
            if (((query.GetCommandType() == 1) 
                        && (passThroughAll || (query.GetQuery().GetStatement() is SqlPassThroughStatement)))) {
                if ((Next != null)) {
                    return Next.ExecuteQuery(query, parameters, flags);
                }
            }
            SqlParser parser = query.GetQuery();
            // The columnless path is taken only when passThroughAll is false, the
            // SupportNoTableQuery setting is false, a select exists and its table name is empty;
            // every other case continues below.
            if (((passThroughAll || (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SupportNoTableQuery, false) 
                        || ((parser.GetSelect() == null) 
                        || (parser.GetSelect().GetTableName().Equals("") == false)))) == false)) {
                return this.ResolveColumnlessQuery(parser);
            }
            // Unions skip normalization and parameter binding and are described from their result
            // metadata alone.
            if ((parser.GetSelect() is SqlSelectUnionStatement)) {
                return this.ExecuteUnionQuery(query, parameters, flags);
            }
            SqlParser rewritten = parser;
            if ((parser.GetSelect() != null)) {
                // NormalizeQuery returns the same parser when no rewrite applied, otherwise a
                // rewritten clone; parameters are bound into it unless bit two of flags is set,
                // using the configured datetime string format or SqlValue.DEFAULTDATETIMEFORMAT.
                rewritten = this.NormalizeQuery(parser);
                if ((CacheModeFlags.HasBitTwo(flags) == false)) {
                    DataHelper.BindParameters(rewritten, parameters, ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMAT));
                }
                // The rebuilt query keeps the command type, query id and batch id of the caller's
                // query.
                query = new SQLQuery(rewritten, query.GetCommandType(), query.GetQueryId(), query.GetBatchId());
            }
            IResultSet result = null;
            if ((Next != null)) {
                result = Next.ExecuteQuery(query, parameters, flags);
            }
            try {
                // Post-processing works on the caller's original parser, not the rewritten copy,
                // so the wrapper describes the statement as written.
                SqlStatement statement = parser.GetStatement();
                SqlTable table = null;
                if ((statement != null)) {
                    table = statement.GetTable();
                }
                if ((table == null)) {
                    // A placeholder table with an empty name keeps the later GetValidName,
                    // GetCatalog and GetSchema calls off null.
                    table = new SqlTable("");
                }
                if ((parser.GetSelect() != null)) {
                    // Groups result metadata by lowercased table name: a column with no table
                    // alias goes to the statement's main table, and an alias the statement
                    // resolves is filed under the resolved table's valid name, so columns aliased
                    // o, with o resolving to table Orders, are filed under the lowercased valid
                    // name of Orders.
                    TypedHashtable<string, ColumnInfoCollection> tablesByName = new TypedHashtable<string, ColumnInfoCollection>();
                    ColumnInfo[] metadata = result.GetMetadata();
                    for (int i = 0; (i < metadata.Length); i = (i + 1)) {
                        ColumnInfo column = metadata[i];
                        string tableName = column.GetTableAlias();
                        if (Utilities.IsNullOrEmpty(tableName)) {
                            tableName = table.GetValidName();
                        }
                        else {
                            SqlTable resolved = statement.GetResolvedTable(tableName);
                            if ((resolved != null)) {
                                tableName = resolved.GetValidName();
                            }
                        }
                        string key = tableName.ToLower();
                        ColumnInfoCollection columns;
                        if (tablesByName.ContainsKey(key)) {
                            columns = tablesByName.GetItem(key);
                        }
                        else {
                            columns = new ColumnInfoCollection();
                            tablesByName.SetItem(key, columns);
                            // When a group is first created it is also registered under the
                            // column's InternalTableName extra info, if any; both keys share one
                            // collection, so later columns added under either key appear under
                            // both.
                            string internalName = column.GetExtraInfo("InternalTableName");
                            if ((Utilities.IsNullOrEmpty(internalName) == false)) {
                                string internalKey = internalName.ToLower();
                                tablesByName.SetItem(internalKey, columns);
                            }
                        }
                        columns.Add(column);
                    }
                    SqlParser expanded = null;
                    // Wildcards are expanded if either the original or the rewritten select uses
                    // one; the expanded parser replaces the original only when it differs.
                    if ((((rewritten.GetSelect() != null) 
                                && rewritten.GetSelect().IsAsteriskQuery()) 
                                || ((parser.GetSelect() != null) 
                                && parser.GetSelect().IsAsteriskQuery()))) {
                        expanded = SqlWildcardExpander.ExpandWildcardColumns(parser, result);
                        if ((expanded.Equals(parser) == false)) {
                            parser = expanded;
                        }
                    }
                    // Subquery columns in the select list are replaced in place by general columns
                    // named by their alias, so the binder sees a plain reference.
                    if ((parser.GetStatement() is SqlQueryStatement)) {
                        SqlCollection<SqlColumn> columnList = parser.GetStatement().GetColumns();
                        for (int j = 0; (j < columnList.Size()); j = (j + 1)) {
                            SqlColumn selected = columnList.Get(j);
                            if ((selected is SqlSubQueryColumn)) {
                                columnList.Set(j, new SqlGeneralColumn(selected.GetAlias()));
                            }
                        }
                    }
                    // The formula registry loads from the statement and the table groups; the
                    // binder then runs over the statement with the main table's catalog, schema
                    // and name, and the wrapper gets the SourceResolvesAliases flag.
                    FormulaRegistry registry = new FormulaRegistry(Connection);
                    registry.LoadFrom(parser, tablesByName);
                    SqlQueryBinder binder = new SqlQueryBinder(Connection, registry, table.GetCatalog(), table.GetSchema(), table.GetValidName(), tablesByName);
                    parser.GetStatement().Accept(binder);
                    return new ResultSetWrapper(result, parser.GetStatement(), Connection, Connection.GetOptionFlag(DbOptions.SourceResolvesAliases, false));
                }
                return result;
            }
            catch (System.Exception) {
                // On any post-processing failure the result is closed, errors from Close are
                // ignored, and the original exception is rethrown with its stack trace.
                if ((result != null)) {
                    try {
                        result.Close();
                    }
                    catch (System.Exception) {
                    }
                }
                throw;
            }
        }
        
        public void TestConnection() {
            if ((Next != null)) {
                Next.TestConnection();
            }
        }
        
        public void Connect() {
            if ((Next != null)) {
                Next.Connect();
            }
        }
        
        public void Disconnect() {
            if ((Next != null)) {
                Next.Disconnect();
            }
        }
        
        public IDataAccess GetNext() {
            return Next;
        }
        
        /// <summary>
        /// Runs the alias, column and default-column modifiers on a clone in that order, and each
        /// Modify runs even if an earlier one changed nothing. All three are built before the first
        /// Modify, so AliasRewriter captures the select list unchanged. If any reported a change,
        /// the clone is normalized with FixUniqueAlias and returned; otherwise the original is
        /// returned and the clone discarded.
        /// </summary>
        public SqlParser NormalizeQuery(SqlParser parser) {
            SqlParser copy = ((SqlParser)(parser.Clone()));
            IFunctionResolver resolver = Connection.GetFunctionResolver(((copy == null) ? null : copy.GetStatement()));
            AliasRewriter aliasRewriter = new AliasRewriter(copy, GetDbOption());
            ColumnRewriter columnRewriter = new ColumnRewriter(resolver, copy);
            DefaultColumnInjector injector = new DefaultColumnInjector(copy, GetDbOption(), Connection);
            try {
                bool aliasesChanged = aliasRewriter.Modify(copy);
                bool columnsChanged = columnRewriter.Modify(copy);
                bool defaultsChanged = injector.Modify(copy);
                if ((aliasesChanged 
                            || (columnsChanged || defaultsChanged))) {
                    NormalizationOptionBuilder options = new NormalizationOptionBuilder();
                    options.Config(NormalizationOptions.FixUniqueAlias, true);
                    copy.Normalize(options.Build(), null);
                    return copy;
                }
                return parser;
            }
            catch (System.Exception ex) {
                // Only failures from the Modify and Normalize calls are wrapped, keyed
                // FuncAliasContext with the cause as inner exception; errors while building the
                // modifiers propagate as they are.
                throw new DetailedException("FuncAliasContext", Utilities.GetExceptionMessage(ex), ex);
            }
        }
        
        /// <summary>
        /// Returns null when the parser, statement or column list is missing, and throws if any
        /// selected column is not a constant expression.
        /// </summary>
        public ResultSetWrapper ResolveColumnlessQuery(SqlParser parser) {
            if ((((parser != null) 
                        && ((parser.GetStatement() != null) 
                        && (parser.GetStatement().GetColumns() != null)))
                        == false)) {
                return null;
            }
            SqlCollection<SqlColumn> columns = parser.GetStatement().GetColumns();
            SqlCollectionEnum<SqlColumn> enumerator = columns.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    SqlColumn column = enumerator.Current;
                    if ((this.IsConstantExpression(column) == false)) {
                        throw ErrorFactory.CreateException("Core", ErrorFactory.FormatMessage("The table name is not specified.", new object[0]), new object[0]);
                    }
                }
            }
            finally {
                if ((enumerator != null)) {
                    enumerator.Dispose();
                }
            }
            // The result is served from a single placeholder row holding the pair X/X.
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            ResultRow row = RecordFactory.CreateEmpty();
            row.AddPair("X", "X");
            rows.Add(((ResultRow)(row)));
            FormulaRegistry registry = new FormulaRegistry(Connection);
            // Default functions are set to Disable before loading, and the binder gets no catalog,
            // schema, table or table map because no table is involved.
            registry.SetDefaultFunctions("Disable");
            registry.LoadFrom(parser, null);
            SqlQueryBinder binder = new SqlQueryBinder(Connection, registry, null, null, null, null);
            parser.GetStatement().Accept(binder);
            return new ResultSetWrapper(new PagedResultSet(rows, parser.GetStatement(), Connection, ((DataStatementBase)(null))), parser.GetStatement(), Connection);
        }
        
        /// <summary>
        /// Forwards the union unchanged, then describes the result with a synthetic select whose
        /// columns copy each metadata entry's catalog, schema, table alias, column name and alias,
        /// with the metadata attached; its table takes the original statement table's name and
        /// alias, and the wrapper's alias flag is true.
        /// </summary>
        private IResultSet ExecuteUnionQuery(SQLQuery query, QueryParameterCollection parameters, int flags) {
            IResultSet result = null;
            SqlParser parser = query.GetQuery();
            if ((Next != null)) {
                result = Next.ExecuteQuery(query, parameters, flags);
            }
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            ColumnInfo[] metadata = result.GetMetadata();
            for (int i = 0; (i < metadata.Length); i = (i + 1)) {
                ColumnInfo info = metadata[i];
                SqlColumn column = new SqlGeneralColumn(new SqlTable(info.GetCatalogName(), info.GetSchemaName(), info.GetTableAlias()), info.GetColumnName(), info.GetColumnAlias());
                column.SetMetadata(new SqlColumnMeta(info));
                columns.Add(column);
            }
            SqlSelectStatement select = new SqlSelectStatement(null);
            select.SetColumns(columns);
            SqlTable source = parser.GetStatement().GetTable();
            SqlTable table = new SqlTable(source.GetName(), source.GetAlias());
            select.SetTable(table);
            IResultSet wrapped = new ResultSetWrapper(result, select, Connection, true);
            return wrapped;
        }
        
        /// <summary>
        /// A constant column is constant; a formula column is constant when each parameter that is
        /// a column is itself constant, checked recursively, while parameters of other kinds are
        /// not examined; any other column is not. A formula with no parameters passes, and one with
        /// a general column parameter fails.
        /// </summary>
        private bool IsConstantExpression(SqlColumn column) {
            if ((column is SqlConstantColumn)) {
                return true;
            }
            if ((column is SqlFormulaColumn)) {
                SqlFormulaColumn formula = ((SqlFormulaColumn)(column));
                SqlCollectionEnum<SqlExpression> enumerator = formula.GetParameters().GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        SqlExpression parameter = enumerator.Current;
                        if (((parameter is SqlColumn) 
                                    && (this.IsConstantExpression(((SqlColumn)(parameter))) == false))) {
                            return false;
                        }
                    }
                }
                finally {
                    if ((enumerator != null)) {
                        enumerator.Dispose();
                    }
                }
                return true;
            }
            return false;
        }
    }
}
