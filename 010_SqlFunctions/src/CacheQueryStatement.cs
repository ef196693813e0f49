/*
 * Runs a CACHE QUERY statement through a data access object: either one supplied with
 * SetDataAccess, or one it opens itself in ApplyRewrites and disconnects in Reset. The base class
 * drives the order of calls. OnPrepared validates, ApplyRewrites captures the replication options
 * and the connection, ReadResult executes, and WrapResult registers the table info, parser and
 * result with the context's QueryResultState. Statements that are not selects run as parsed.
 * Select statements are compiled against per-table column rules and stripped of the listed
 * function wrappers before being sent. They are also renamed and schema-qualified, and the raw
 * rows go into a ResultSetChain whose formulas come from FormulaFactory.
 */
using System;
using System.Data;

namespace SqlFunctions {
    using EvdeFen.Sql;

    internal class CacheQueryStatement : DataQueryBase {
        /// <summary>
        /// Function names scanned by StripClientFunctions, FormulaFactory and
        /// ServerFunctionResolver. Adding a name here changes the query sent to the source, the
        /// formula that is built and the resolver's answer together.
        /// </summary>
        public static readonly string[] ServerSideFunctionNames = new String[] { "JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT" };

        internal static readonly IFunctionResolver DefaultFunctionResolver = new ServerFunctionResolver();

        /// <summary>
        /// Set by ApplyRewrites from context.WM(). Its column-name settings drive
        /// NormalizeColumnNames in ExecuteSelect, so ApplyRewrites must run before ReadResult.
        /// </summary>
        private ReplicationOptions replicationOptions;
        /// <summary>
        /// Opened here only when no external connection was given. Reset disconnects and clears it,
        /// so the next ApplyRewrites opens a fresh one.
        /// </summary>
        private IDataAccess ownedDataAccess;
        /// <summary>
        /// Supplied through SetDataAccess and never disconnected by this class. When set, it takes
        /// precedence over ownedDataAccess in GetActiveDataAccess.
        /// </summary>
        private IDataAccess externalDataAccess;
        private SqlParser compiledParser;
        /// <summary>
        /// Maps a lowercased table name to its column info. Built once by GetColumnRules and reused
        /// on later calls.
        /// </summary>
        private TypedHashtable<String, ColumnInfoCollection> columnRules;

        public CacheQueryStatement() {}

        /// <summary>
        /// Must be called before ApplyRewrites to have an effect on connecting, since ApplyRewrites
        /// only opens its own connection when this is still null.
        /// </summary>
        public void SetDataAccess(IDataAccess dataAccess) {
            externalDataAccess = dataAccess;
        }

        public override void Reset() {
            if (ownedDataAccess != null) {
                ownedDataAccess.Disconnect();
            }
            ownedDataAccess = null;
            base.Reset();
        }

        /// <summary>
        /// Looks up the columns of every source table, filling a null catalog from context.qk() and
        /// a null schema from context.qM(). Tables whose lookup returns null or no columns are left
        /// out, so the map can be empty, and ExecuteSelect rejects that case.
        /// </summary>
        protected internal override TypedHashtable<String, ColumnInfoCollection> GetColumnRules() {
            if (columnRules == null) {
                TypedHashtable<String, ColumnInfoCollection> rules = new TypedHashtable<String, ColumnInfoCollection>();
                SqlCollection<SqlTable> tables = SqlUtilities.GetSourceTables(parser.GetStatement());
                foreach (SqlTable table in tables) {
                    String catalog = table.GetCatalog();
                    String schema = table.GetSchema();
                    String name = table.GetName();
                    if (catalog == null) {
                        catalog = context.qk();
                    }
                    if (schema == null) {
                        schema = context.qM();
                    }
                    ColumnInfo[] columns = GetActiveDataAccess().GetColumns(catalog, schema, name);
                    if (columns != null && columns.Length > 0) {
                        rules.Put(table.GetName().ToLower(), new ColumnInfoCollection(columns));
                    }
                }
                columnRules = rules;
            }
            return columnRules;
        }

        protected internal override void OnPrepared() {
            base.OnPrepared();
            // The provider permission check applies only on the first run.
            if (isFirstRun && !context.XP(OperationFlags.CacheFlag)) {
                throw ErrorFactory.o("CacheQueryStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "CACHE QUERY" });
            }
            if (parser == null) {
                throw ErrorFactory.o("ExecutionException", "Invalid query [{0}].", new object[] { "<NULL>" });
            }
            if (parser.GetStatementType() == StatementType.SELECT && parser.GetStatement() == null) {
                throw ErrorFactory.o("ExecutionException", "Invalid query [{0}].", new object[] { parser.GetOriginal() });
            }
        }

        protected internal override void ApplyRewrites() {
            replicationOptions = context.WM();
            // Opens a connection only when neither exists, so repeated calls reuse the owned one
            // until Reset clears it.
            if (externalDataAccess == null && ownedDataAccess == null) {
                ownedDataAccess = context.GetQueryBuilder(true);
                ownedDataAccess.Connect();
            }
        }

        protected internal override IResultSet ReadResult() {
            // Only a SqlSelectStatement goes through compilation and function stripping; every
            // other statement runs as parsed.
            if (parser.GetSelect() is SqlSelectStatement) {
                return ExecuteSelect();
            }
            return ExecutePassThrough();
        }

        protected internal override IResultSet WrapResult(IResultSet result) {
            result = base.WrapResult(result);
            QueryResultState state = context.GetSqlDialect();
            state.SetSources(ResolveTableInfo(), parser, result);
            return result;
        }

        private IResultSet ExecutePassThrough() {
            // Passes the configured fetchSize, whereas ExecuteSelect passes 1 in this position.
            statement = GetActiveDataAccess().CreateStatement(new SQLQuery(parser, fetchSize, null, null));
            IResultSet result = GetActiveDataAccess().ExecuteQuery(statement, parameters, mode);
            return result;
        }

        private IResultSet ExecuteSelect() {
            // Called for its side effect of filling columnRules. The check below catches the case
            // where no table produced any columns.
            GetColumnRules();
            if (columnRules == null || columnRules.GetCount() == 0) {
                throw ErrorFactory.o("ExecutionException", "Unable to get schema.", new object[] { });
            }
            compiledParser = QueryCompiler.n(parser, columnRules, null);
            Normalize(compiledParser);
            // strippedParser keeps the unrenamed column list that the resolver needs later.
            // sourceParser is a further clone that alone is renamed and schema-qualified before it
            // is sent.
            SqlParser strippedParser = StripClientFunctions(compiledParser);
            SqlParser sourceParser = (SqlParser) strippedParser.Clone();
            // For example, with ColumnNameIncludeVowels false a column Payment is sent as Pmnt.
            // The source metadata then carries the rewritten names, while compiledParser keeps the
            // original ones.
            sourceParser = NormalizeColumnNames(sourceParser, replicationOptions.ColumnNameMaxSize, replicationOptions.ColumnNameIncludeVowels);
            sourceParser = ApplySchema(sourceParser, context.qM());
            statement = GetActiveDataAccess().CreateStatement(new SQLQuery(sourceParser, 1, null, null));
            IResultSet sourceResult = GetActiveDataAccess().ExecuteQuery(statement, parameters, mode);
            ColumnInfo[] metaColumns = null;
            // If reading the meta info throws, metaColumns stays null and ColumnInfoResolver uses
            // the source result's metadata for every column.
            try {
                ColumnMetaReader reader = new ColumnMetaReader((IDataConnection) context, compiledParser.GetStatement());
                metaColumns = (ColumnInfo[])reader.GetAllMetaInfo().ToTypedArray(typeof(ColumnInfo));
            } catch (Exception) {
            }
            FormulaFactory formulaFactory = new FormulaFactory();
            // The resolver matches compiled columns to source result columns by position. This
            // holds because StripClientFunctions puts exactly one entry in place of each column,
            // keeping both count and order.
            ColumnInfoResolver resolver = new ColumnInfoResolver(compiledParser.GetStatement().GetColumns(), strippedParser.GetStatement().GetColumns(), metaColumns, sourceResult.GetMetadata());
            IResultSet result = new ResultSetChain(context, sourceResult).WithNodeSorting(formulaFactory, resolver, compiledParser.GetStatement(), true).GetResultSet();
            return result;
        }

        private IDataAccess GetActiveDataAccess() {
            return (externalDataAccess == null) ? ownedDataAccess : externalDataAccess;
        }

        /// <summary>
        /// Rebuilds the select list on a clone. Each formula column whose name matches a
        /// ServerSideFunctionNames entry is replaced by its first argument cast to SqlColumn, so
        /// JSON_SUM(data) becomes data and the source query never contains the function. Every
        /// other column is kept as is, and the parser passed in is left unchanged.
        /// </summary>
        private static SqlParser StripClientFunctions(SqlParser query) {
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in query.GetStatement().GetColumns()) {
                if (column is SqlFormulaColumn) {
                    SqlFormulaColumn formula = (SqlFormulaColumn) column;
                    String functionName = formula.GetColumnName();
                    SqlCollection<SqlExpression> arguments = formula.GetParameters();
                    bool keep = true;
                    for (int index = 0; index < ServerSideFunctionNames.Length; index++) {
                        if (StringUtil.sx(ServerSideFunctionNames[index], functionName)) {
                            columns.Add((SqlColumn) arguments.Get(0));
                            keep = false;
                            break;
                        }
                    }
                    if (keep) {
                        columns.Add(column);
                    }
                } else {
                    columns.Add(column);
                }
            }
            SqlParser result = (SqlParser) query.Clone();
            result.GetStatement().SetColumns(columns);
            return result;
        }

        private static SqlParser NormalizeColumnNames(SqlParser query, int maxNameLength, bool includeVowels) {
            // Clones and rewrites only when a length limit is set or vowels must be dropped;
            // otherwise it returns the same parser instance.
            if (maxNameLength > 0 || (!includeVowels)) {
                query = (SqlParser) query.Clone();
                ColumnNameNormalizer normalizer = new ColumnNameNormalizer();
                normalizer.SetMaxNameLength(maxNameLength);
                normalizer.SetRenameColumns(!includeVowels);
                normalizer.Modify(query);
            }
            return query;
        }

        private static SqlParser ApplySchema(SqlParser query, String schema) {
            // Returns the input unchanged when StringUtil.Xh reports true for the schema.
            // Otherwise it rewrites a clone with a null catalog, so the caller's parser is not
            // modified.
            if (!StringUtil.Xh(schema)) {
                query = (SqlParser) query.Clone();
                CatalogSchemaRewriter rewriter = new CatalogSchemaRewriter();
                rewriter.SetMatchFlags(7);
                rewriter.SetCatalog(null);
                rewriter.SetSchema(schema);
                rewriter.Modify(query);
            }
            return query;
        }
    }
}
