/*
 * Runs a parsed SELECT along one of several paths chosen in ReadResult: a schema-only column
 * description, a table-valued function call, an in-memory result, a local constant select, a
 * cache-backed query, or the subclass's OpenBaseResultSet. ApplyRewrites settles CacheMode before
 * ReadResult reads it. Mode 1 is chosen when the parser's GetGetDeleted is non-null or the host's
 * autocache property is false, and mode 2 otherwise. In mode 2 the source tables are first
 * replicated. The original SQL is then rewritten to use the cached column names, and the result's
 * metadata is mapped back to the source tables and the query's aliases. ExecuteProcedureTable and
 * GetProcedureColumns share the tableInfo field when describing a procedure's output columns.
 */
using EvdeFen.Sql;
using EvdeFen.Sql.Exceptions;
using System;

namespace SqlFunctions {
    internal abstract class CachedQueryExecutor
    : DataQueryBase {
        /// <summary>
        /// Supplies the result for any query that matches none of the earlier branches of
        /// ReadResult.
        /// </summary>
        protected internal abstract EvdeFen.Sql.IResultSet OpenBaseResultSet();

        /// <summary>
        /// A nonzero mode set here before ApplyRewrites runs is kept, because ApplyRewrites only
        /// replaces a CacheMode of 0.
        /// </summary>
        public void SetCacheMode(int mode) {
            CacheMode = mode;
        }

        /// <summary>
        /// The checks apply only when GetMaxRetries() has the bit with value 2 set; otherwise no
        /// context is required. With the bit set, a null context or a false GetState() raises its
        /// own error.
        /// </summary>
        protected internal override void OnExecuting() {
            if ((GetMaxRetries() & 2) <= 0) {
                return;
            }
            if (context == null) {
                throw ErrorMessages3.CreateException(240);
            }
            if (!context.GetState()) {
                throw ErrorMessages3.CreateException(201);
            }
        }

        protected internal override void OnPrepared() {
            LoadCatalogFilters();
        }

        /// <summary>
        /// CacheMode 0 means undecided. Example: with GetGetDeleted returning null and autocache
        /// true, the mode becomes 2, which later sends ReadResult down the replication path. Any
        /// other combination gives 1.
        /// </summary>
        protected internal override void ApplyRewrites() {
            if (CacheMode == 0) {
                if ((base.parser.GetGetDeleted() != null) || !host.GetBoolProperty("autocache", false)) {
                    CacheMode = 1;
                } else {
                    CacheMode = 2;
                }
            }
            // Ambiguous formula columns are renamed before the base rewrites run, so those
            // rewrites already see the new names.
            if ((base.parser.GetSelect() != null) && (base.parser.GetSelect().GetColumns() != null)) {
                Normalizer.RenameAmbiguousFormulas(base.parser.GetSelect().GetColumns());
            }
            if (!sessionOptions.W()) {
                base.ApplyRewrites();
            }
        }

        /// <summary>
        /// The branches are tried in a fixed order and the first match returns, so reordering them
        /// changes which path a query takes. For example, a function-table query in schema-only
        /// mode is described by ExecuteProcedureTable and never reaches the passthrough branch
        /// below.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet ReadResult() {
            // The branches under this flag build results from column descriptions without running
            // the query against the source.
            bool schemaOnly = ConnectionModeFlags.HasFlagTwo(mode);
            if (schemaOnly) {
                if (IsFunctionTableQuery(base.parser)) {
                    return ExecuteProcedureTable();
                }
                // When the host does not declare schema-only support, the columns are described
                // locally here.
                if (!host.GetBoolOption(EvdeFen.Sql.DbOptions.SupportSchemaOnlyQuery, false)) {
                    // A select with an empty table name is allowed only if every column is
                    // constant, and the first non-constant column throws. Otherwise an empty,
                    // column-less result is wrapped so the constant columns can still be
                    // described.
                    if ((base.parser.GetSelect() != null) && base.parser.GetSelect().GetTableName().Equals("")) {
                        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = base.parser.GetSelect().GetColumns();
                        using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> enumerator = columns.GetEnumerator()) {
                            while (enumerator.MoveNext()) {
                                if (!EvdeFen.Sql.SqlUtilities.IsConstantColumn(enumerator.Current)) {
                                    throw ErrorFactory.o("Core", ErrorFactory.W("The table name is not specified."));
                                }
                            }
                        }
                        EvdeFen.Sql.IResultSet emptyResult = new ResultSetChain(host, null).WithRowsOf(new EvdeFen.Sql.ColumnInfo[0], new GrowList<ValueList>()).GetResultSet();
                        SqlFormulaContext formulaContext = new SqlFormulaContext(host, null, null, new EvdeFen.Sql.ColumnInfo[0]);
                        // Functions in the constant expressions are not left for the source to
                        // resolve.
                        formulaContext.SetOption(EvdeFen.Sql.DbOptions.SourceResolvesFunctions, "Disable");
                        WrapperResultSet wrapper = new WrapperResultSet(host, base.parser.GetStatement(), emptyResult);
                        wrapper.SetMetadataResolver(new ColumnAliasResolver(emptyResult.GetMetadata()));
                        wrapper.SetRowState(formulaContext);
                        wrapper.SetUseAliasNames(false);
                        wrapper.Initialize();
                        return wrapper;
                    }
                    // For a select with a table, each column of the star-expanded statement is
                    // analyzed into metaBuilder. Full metadata is requested only for join queries.
                    EvdeFen.Sql.SqlParser sqlParser = GetSqlQuery();
                    ColumnMetaBuilder metaBuilder = new ColumnMetaBuilder();
                    metaBuilder.SetFullMetadata(sqlParser.GetStatement().IsJoinQuery());
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns2 = sqlParser.GetStatement().GetColumns();
                    StatementAnalyzer analyzer = new StatementAnalyzer((EvdeFen.Sql.IDataConnection) host, sqlParser.GetStatement());
                    for (int i = 0; i < columns2.Size(); i++) {
                        analyzer.AnalyzeColumn(columns2.Get(i), metaBuilder);
                    }
                    return new ResultSetChain(host, null).CreateTableResult(metaBuilder.GetColumns(), null, tableInfo);
                }
            }
            // Function-table queries run through a passthrough data access on the context. The
            // statement created here is kept in the statement field.
            if (IsFunctionTableQuery(base.parser)) {
                EvdeFen.Sql.IDataAccess passthrough = new PassthroughDataAccess(context, null);
                statement = new DataStatement(context, new EvdeFen.Sql.SQLQuery(base.parser, GetFetchSize(), null, null));
                return passthrough.ExecuteQuery(statement, parameters, GetMode());
            }
            // GetSqlQuery expands a star select first. The in-memory result is initialized with
            // columnRules and then wrapped with the statement's sorting.
            if (usesCache) {
                EvdeFen.Sql.SqlParser sqlParser = GetSqlQuery();
                MemoryResultSet memoryResult = new MemoryResultSet(host, sqlParser.GetStatement(), new RecordList<IValueNode>());
                memoryResult.Initialize(columnRules);
                return new ResultSetChain(host, memoryResult).WithStatementSorting(new FormulaBuilder(), sqlParser.GetStatement(), true).GetResultSet();
            }
            // A table-less select is answered locally only when the base rewrites are active and
            // the host does not declare support for table-less queries.
            if (!sessionOptions.W() && !host.GetBoolOption(EvdeFen.Sql.DbOptions.SupportNoTableQuery, false) && (base.parser.GetSelect() != null) && base.parser.GetSelect().GetTableName().Equals("")) {
                return new ForwardingDataAccess(host, null).ExecuteConstantSelect(base.parser);
            }
            // Source tables are replicated first. The original SQL text is then reparsed, so the
            // rewrites below change only cacheParser and leave base.parser intact for mapping the
            // result columns.
            if (!schemaOnly && (CacheMode == 2)) {
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> sourceTables = EvdeFen.Sql.SqlUtilities.GetSourceTables(base.parser.GetStatement());
                ReplicateTables(sourceTables);
                CacheQueryStatement cacheQuery = new CacheQueryStatement();
                EvdeFen.Sql.SqlParser cacheParser = EvdeFen.Sql.SqlParser.Parse(base.parser.GetOriginal());
                ReplicationOptions options = ReplicationOptions.ParseCacheOptions(host.GetSourceName(), null, null);
                int size = sourceTables.Size();
                TypedHashtable<string, string> cachedNames = new TypedHashtable<string, string>();
                TypedHashtable<string, EvdeFen.Sql.ColumnInfo> cachedColumns = new TypedHashtable<string, EvdeFen.Sql.ColumnInfo>();
                ColumnRuleRewriter ruleRewriter = new ColumnRuleRewriter();
                // Each source column gets a cache name that is resolved against the names already
                // taken. Two maps are filled: a key derived from the table's full name and the
                // column in brackets (T[Id] for column Id of table T) maps to the cache name, and
                // the cache name maps back to the source ColumnInfo.
                for (int i = 0; i < size; i++) {
                    EvdeFen.Sql.SqlTable sqlTable = sourceTables.Get(i);
                    ColumnInfoCollection tableColumns = DataConnectionHelper.ListColumnSet((EvdeFen.Sql.IDataConnection) host, sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());
                    int columnCount = tableColumns.Count();
                    for (int i2 = 0; i2 < columnCount; i2++) {
                        EvdeFen.Sql.ColumnInfo columnInfo = tableColumns.GetAt(i2);
                        string text = ColumnNameNormalizer.ResolveColumnName(cachedNames, sqlTable, columnInfo.GetColumnName(), options.ColumnNameMaxSize, !options.ColumnNameIncludeVowels);
                        string text2 = StringUtil.XT(sqlTable.GetFullName() + "[" + columnInfo.GetColumnName() + "]");
                        cachedNames.Put(text2, text);
                        cachedColumns.Put(text, columnInfo);
                        // The rules registered for each column are applied later to cacheParser by
                        // ruleRewriter.Modify, after all columns have been collected.
                        ruleRewriter.AddColumnFilterRule(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), columnInfo.GetColumnName());
                        ruleRewriter.AddQualifyRule(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), columnInfo.GetColumnName(), text);
                    }
                }
                ruleRewriter.Modify(cacheParser);
                CatalogSchemaRewriter schemaRewriter = new CatalogSchemaRewriter();
                schemaRewriter.SetMatchFlags(1);
                schemaRewriter.Modify(cacheParser);
                cacheQuery.Attach(context);
                cacheQuery.SetParser(cacheParser);
                cacheQuery.SetFetchSize(1);
                cacheQuery.ResolveTable();
                cacheQuery.SetDataAccess(host.GetQueryBuilder(false));
                // The rewritten query runs through the host's query builder with the caller's
                // parameters.
                EvdeFen.Sql.IResultSet cachedResult = cacheQuery.ExecuteQuery2(parameters);
                EvdeFen.Sql.ColumnInfo[] cachedMetadata = cachedResult.GetMetadata();
                EvdeFen.Sql.ColumnInfo[] resultColumns = new EvdeFen.Sql.ColumnInfo[cachedMetadata.Length];
                EvdeFen.Sql.SqlParser expandedParser = base.parser;
                // A star select is expanded so its column list lines up with the cached result's
                // columns.
                if ((base.parser.GetSelect() != null) && base.parser.GetSelect().IsAsteriskQuery()) {
                    expandedParser = QueryCompiler.d(base.parser, this);
                }
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> queryColumns = expandedParser.GetStatement().GetColumns();
                // Columns are paired by position, the i-th cached column with the i-th query
                // column. If the cached name is one the map above produced, metadata is rebuilt
                // from the source column. Its table alias comes from the query column's table, or
                // from the source table name when the column has none. Otherwise the cached
                // column's own metadata is used with no table. In both cases the label is the
                // query alias, or the column name when there is no alias.
                for (int i = 0; i < cachedMetadata.Length; i++) {
                    EvdeFen.Sql.SqlColumn sqlColumn = queryColumns.Get(i);
                    EvdeFen.Sql.ColumnInfo cachedColumn = cachedMetadata[i];
                    EvdeFen.Sql.ColumnInfo sourceColumn = cachedColumns.GetItem(cachedColumn.GetColumnName());
                    if (sourceColumn == null) {
                        string alias = sqlColumn.HasAlias() ? sqlColumn.GetAlias() : sqlColumn.GetColumnName();
                        resultColumns[i] = EvdeFen.Sql.MetaInfo.CreateFrom(i, null, null, sqlColumn.GetColumnName(), alias, cachedColumn);
                    } else {
                        string alias = sqlColumn.HasAlias() ? sqlColumn.GetAlias() : sqlColumn.GetColumnName();
                        string tableAlias = (sqlColumn.GetTable() == null) ? sourceColumn.GetTableName() : sqlColumn.GetTable().GetAlias();
                        resultColumns[i] = EvdeFen.Sql.MetaInfo.CreateFrom(i, sourceColumn.GetTableName(), tableAlias, sqlColumn.GetColumnName(), alias, sourceColumn);
                    }
                }
                // The cached rows are presented under the remapped column descriptions.
                return new MetadataResultSet(host, cachedResult, resultColumns);
            }
            return OpenBaseResultSet();
        }

        public override void Normalize(EvdeFen.Sql.SqlParser sqlParser) {
            base.Normalize(sqlParser);
        }

        /// <summary>
        /// Builds a replicate statement naming the given tables, renders and reparses it, and runs
        /// it as a ReplicateCommand on the same context. CacheTolerance comes from the host
        /// property and defaults to 600. The cache provider and connection are filled from the
        /// host's schema provider only when StringUtil.Xh holds for their current values.
        /// </summary>
        private void ReplicateTables(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> sqlCollection) {
            EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            EvdeFen.Sql.SqlReplicateStatement sqlReplicateStatement = new EvdeFen.Sql.SqlReplicateStatement(null);
            sqlReplicateStatement.SetIncludedTables(sqlCollection);
            sqlBuilder.SetStatement(sqlReplicateStatement);
            ReplicateCommand replicateCommand = new ReplicateCommand(false);
            replicateCommand.Attach(context);
            replicateCommand.SetParser(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build()));
            replicateCommand.SetFetchSize(1);
            replicateCommand.ResolveTable();
            replicateCommand.CacheTolerance = host.GetIntProperty("CacheTolerance", 600);
            if ((replicateCommand.Options != null) && StringUtil.Xh(replicateCommand.Options.CacheProvider)) {
                replicateCommand.Options.CacheProvider = host.GetSchemaProvider().a();
            }
            if ((replicateCommand.Options != null) && StringUtil.Xh(replicateCommand.Options.CacheConnection)) {
                replicateCommand.Options.CacheConnection = host.GetSchemaProvider().J();
            }
            replicateCommand.ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection());
        }

        /// <summary>
        /// Passes null, and ResolveParser does not use its argument.
        /// </summary>
        protected internal EvdeFen.Sql.SqlParser GetSqlQuery() {
            EvdeFen.Sql.SqlParser sqlParser = ResolveParser(null);
            return sqlParser;
        }

        /// <summary>
        /// GetColumnRules is called and its return value discarded. base.parser is returned
        /// unchanged unless the select uses an asterisk, in which case QueryCompiler.d supplies the
        /// expanded parser.
        /// </summary>
        protected internal EvdeFen.Sql.SqlParser ResolveParser(string text) {
            GetColumnRules();
            EvdeFen.Sql.SqlParser sqlParser = base.parser;
            if ((base.parser.GetSelect() != null) && base.parser.GetSelect().IsAsteriskQuery()) {
                sqlParser = QueryCompiler.d(base.parser, this);
            }
            EvdeFen.Sql.SqlParser result = sqlParser;
            return result;
        }

        /// <summary>
        /// Describes a function-table select without executing it. For ExecSp, matched
        /// case-insensitively, the first argument sets tableInfo, and a call with no arguments
        /// throws. Other function tables keep the existing tableInfo. The method is reached only
        /// after IsFunctionTableQuery, so the select used below is non-null.
        /// </summary>
        private EvdeFen.Sql.IResultSet ExecuteProcedureTable() {
            if (base.parser.GetSelect() != null) {
                EvdeFen.Sql.SqlQueryStatement select = base.parser.GetSelect();
                EvdeFen.Sql.SqlTable table = select.GetTable();
                if ((table != null) && table.IsFunctionValueTable() && StringUtil.EqualsIgnoreCase("ExecSp", table.GetName())) {
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> arguments = table.GetTableValueFunction().GetParameters();
                    if ((arguments != null) && (arguments.Size() > 0)) {
                        tableInfo = ExecSpTableFunction.ParseProcedureTable(arguments.Get(0));
                    } else {
                        throw ErrorFactory.o("ExecSP", "There is no parameters specified in the ExecSP TableValueFunction.");
                    }
                }
            }
            EvdeFen.Sql.SqlQueryStatement select2 = base.parser.GetSelect();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = select2.GetColumns();
            ColumnInfoCollection metaInfo = GetProcedureColumns(columns);
            EvdeFen.Sql.IResultSet result = new ResultSetChain(context, null).CreateTableResult(metaInfo, null, tableInfo);
            return result;
        }

        /// <summary>
        /// Builds column descriptions from the procedure parameters whose type is 6. A wildcard
        /// adds all of them in parameter order, numbered from 0 among those kept. A named column
        /// takes the index of its matching parameter in the full list. Example: with parameters a
        /// (another type), x and y (type 6), select * gives x 0 and y 1, while select y gives y the
        /// index 2.
        /// </summary>
        private ColumnInfoCollection GetProcedureColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection) {
            SpParameterInfoList procedureParameters = context.GetProcedureParamRows(tableInfo.GetCatalog(), tableInfo.GetSchema(), tableInfo.GetName());
            ColumnInfoCollection columnInfos = new ColumnInfoCollection();
            using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> sqlCollectionEnum = sqlCollection.GetEnumerator()) {
                while (sqlCollectionEnum.MoveNext()) {
                    EvdeFen.Sql.SqlColumn current = sqlCollectionEnum.Current;
                    if (current is EvdeFen.Sql.SqlWildcardColumn) {
                        int num = 0;
                        EvdeFen.Sql.SpParameterInfo[] array = procedureParameters.ToArray();
                        for (int i = 0; i < array.Length; i++) {
                            EvdeFen.Sql.SpParameterInfo parameter = array[i];
                            if (parameter.GetParamType() == 6) {
                                columnInfos.AddItem(new EvdeFen.Sql.MetaInfo(num++, parameter.GetCatalogName(), parameter.GetSchemaName(), parameter.GetProcedureName(), parameter.GetProcedureName(), parameter.GetParameterName(), parameter.GetParameterName(), parameter.GetDataType(), 0, parameter.GetColumnSize(), parameter.GetPrecision(), parameter.GetScale(), false, false, false, true, true, false, false, null, null, null));
                            }
                        }
                    } else {
                        string columnName = current.GetColumnName();
                        string alias = current.GetAlias();
                        bool flag = false;
                        // Each named column is matched by name to a type-6 parameter. An
                        // unmatched name throws an error instead of producing a null column.
                        for (int i = 0; i < procedureParameters.Count(); i++) {
                            EvdeFen.Sql.SpParameterInfo parameter = ((NamedItemCollection<EvdeFen.Sql.SpParameterInfo>) procedureParameters).GetAt(i);
                            if ((parameter.GetParamType() == 6) && StringUtil.sx(parameter.GetParameterName(), columnName)) {
                                columnInfos.AddItem(new EvdeFen.Sql.MetaInfo(i, parameter.GetCatalogName(), parameter.GetSchemaName(), parameter.GetProcedureName(), parameter.GetProcedureName(), columnName, alias, parameter.GetDataType(), 0, parameter.GetColumnSize(), parameter.GetPrecision(), parameter.GetScale(), false, false, false, true, true, false, false, null, null, null));
                                flag = true;
                                break;
                            }
                        }
                        if (!flag) {
                            string sqlState = "";
                            string message = "The column [{0}] does not exist.";
                            object[] array2 = new object[1];
                            array2[0] = columnName;
                            throw ErrorFactory.o(sqlState, message, array2);
                        }
                    }
                }
            }
            ColumnInfoCollection result = columnInfos;
            return result;
        }

        /// <summary>
        /// True for any select whose main table is a table-valued function, not only ExecSp.
        /// </summary>
        private static bool IsFunctionTableQuery(EvdeFen.Sql.SqlParser sqlParser) {
            if (sqlParser.GetSelect() != null) {
                EvdeFen.Sql.SqlQueryStatement select = sqlParser.GetSelect();
                EvdeFen.Sql.SqlTable table = select.GetTable();
                if ((table != null) && table.IsFunctionValueTable()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stays 0 until ApplyRewrites or SetCacheMode sets it. ReadResult treats only 2 as the
        /// replication path.
        /// </summary>
        protected internal int CacheMode = 0;
    }
}
