/*
 * Runs one parsed SQL statement against the connection's data access layer and turns failures into
 * ResolverException. Execute captures the logger, settings and parameters from Context. If no
 * Statement exists yet it runs OnBeginPrepare, OnApplyPrepare and InitializeStatement, then
 * StartTiming, the subclass's OpenResultSet and WrapResultSet. InitializeStatement formats dates,
 * applies the rewrite chain in ApplyRewrites (condition rewriting, optional date filter, optional
 * SQL normalisation, pre-evaluation, default row limit) and re-resolves the table when anything
 * changed. PrepareStatement runs the same hooks ahead of time, with IsCreatingStatement set so
 * FormatDates is skipped. NameVerifier checks catalog and schema names for VerifyNames.
 */
namespace MongoDbProvider {
    using System;
    
    
    public abstract class QueryExecutor2 {
        
        /// <summary>
        /// Option key that VerifyNames reads for the table qualifier list; when it is unset the
        /// list defaults to "catalog" and "schema".
        /// </summary>
        private const EvdeFen.Sql.DbOptions TableQualifierStructureOption = (EvdeFen.Sql.DbOptions)136;
        
        /// <summary>
        /// Supplies the logger, settings, options and data access; Execute, ApplyRewrites and
        /// GetDataAccess dereference it, so SetContext has to be called before them.
        /// </summary>
        protected internal MongoDbConnection2 Context;
        
        /// <summary>
        /// When non-null, Execute skips all preparation and rewriting. PrepareStatement sets it and
        /// CloseStatement clears it, so the next Execute prepares again.
        /// </summary>
        protected internal EvdeFen.Sql.IDataStatement Statement;

        protected internal EvdeFen.Sql.PreparedResult PreparedResult;

        protected internal EvdeFen.Sql.ILogger Logger;

        /// <summary>
        /// Execute overwrites this with its argument, null included; SetParameters converts date
        /// values before storing.
        /// </summary>
        protected internal EvdeFen.Sql.QueryParameterCollection Parameters = new EvdeFen.Sql.QueryParameterCollection();

        protected internal int Timeout = 6;

        /// <summary>
        /// Zero by default. ApplyRewrites adds a row limit only in mode 0, and FormatDates passes
        /// the mode to PagingRules.D.
        /// </summary>
        protected internal int Mode;

        protected internal EvdeFen.Sql.SqlParser Parser;

        /// <summary>
        /// Passed to ResolveSourceTable, where variant 1 makes the statement's table go through
        /// Resolve.
        /// </summary>
        protected internal int Variant;

        protected internal bool Verbose = true;

        protected internal bool FlagSet;

        protected internal EvdeFen.Sql.SqlTable ResolvedTable;

        protected internal TypedHashtable<string, TableMetadata> FieldMap;

        protected internal bool AllowReuse;

        /// <summary>
        /// True only while PrepareStatement runs; FormatDates does nothing while it is set.
        /// </summary>
        protected internal bool IsCreatingStatement;

        /// <summary>
        /// Only ever reset to null, by CloseStatement.
        /// </summary>
        private TypedHashtable<string, object> metaCache = null;

        private string caption = null;
        
        private EvdeFen.Sql.IDataMetadata metadata = null;

        /// <summary>
        /// Captured at the start of Execute and read by StartTiming, so StartTiming relies on
        /// Execute having run first.
        /// </summary>
        private MongoDbConnection2.ConnectionSettings settings;
        
        /// <summary>
        /// volatile, so a Cancel issued from another thread is seen by IsCancelled; Execute resets
        /// it to false on every call.
        /// </summary>
        internal volatile bool Cancelled;
        
        public long ExecutionStart;
        
        /// <summary>
        /// Subclasses produce the actual result here. Returning null makes Execute throw the "is
        /// not supported" error, which then goes through the general failure handler.
        /// </summary>
        protected internal abstract EvdeFen.Sql.IResultSet OpenResultSet();
        
        /// <summary>
        /// Only Mode and AllowReuse are set here; Context and Parser must be supplied through the
        /// setters before Execute or PrepareStatement.
        /// </summary>
        protected internal QueryExecutor2() {
            this.Mode = 0;
            this.AllowReuse = true;
        }
        
        public virtual EvdeFen.Sql.IResultSet Execute(EvdeFen.Sql.QueryParameterCollection parameters) {
            this.Logger = this.Context.GetLogger();
            this.settings = this.Context.GetSettings();
            this.Parameters = parameters;
            this.Cancelled = false;
            long startTime = 0;
            // startTime stays 0 below verbosity 2, and the timing log that uses it is also written
            // only at that level.
            if ((this.Context.GetVerbosity() >= 2)) {
                startTime = Clock.H();
                this.Context.WriteLog(LocalizedMessages.FormatMessage("Executing query: [{0}]", new object[] { this.Parser.GetOriginal() }), 2, "EXEC", "Parsed");
                if (((this.Parameters != null) 
                            && (this.Parameters.Size() > 0))) {
                    // For each parameter the buffer gets its name, or its index when unnamed, then
                    // " = ", then the original value or "null", with ", " placed before every
                    // entry after the first.
                    TextBuffer text = new TextBuffer();
                    for (int index = 0; (index < this.Parameters.Size()); index++) {
                        EvdeFen.Sql.QueryParameter parameter = this.Parameters.Get(index);
                        if ((index > 0)) {
                            text.lz(", ");
                        }
                        text.lz((null == parameter.GetName() ? string.Concat((object)(index)) : parameter.GetName()));
                        text.lz(" = ");
                        text.lz((null == parameter.GetOriginalValue() ? "null" : parameter.GetOriginalValue()));
                    }
                    this.Context.WriteLog(LocalizedMessages.FormatMessage("Parameter: {0}", new object[] { text.ToString() }), 2, "EXEC", "Parsed");
                }
            }
            try {
                // Lazy preparation: a statement made earlier by PrepareStatement is reused without
                // running the rewrite chain again.
                if ((this.Statement == null)) {
                    this.OnBeginPrepare();
                    this.OnApplyPrepare();
                    this.InitializeStatement();
                }
                this.StartTiming();
                EvdeFen.Sql.IResultSet result = this.OpenResultSet();
                if ((result == null)) {
                    throw MessageFormatter.n("ExecuteException", "The query cannot be executed: {0} is not supported.", new object[] { this.Parser.GetStatementType() });
                }
                // If wrapping fails, the already-open result is closed and any error from Close is
                // ignored, so the result set is not left open. The wrapping error is then
                // rethrown.
                try {
                    result = this.WrapResultSet(result);
                }
                catch (System.Exception ) {
                    if ((result != null)) {
                        try {
                            result.Close();
                        }
                        catch (System.Exception ) {
                        }
                    }
                    throw ;
                }
                // The timing log is skipped for results that report paging support.
                if (  ! ((result is EvdeFen.Sql.IPageResult) 
                                && ((EvdeFen.Sql.IPageResult)result).IsPagingSupport())) {
                    if ((this.Context.GetVerbosity() >= 2)) {
                        DataTypeMapper.o(this.Context, this.Parser, this.Mode, -1L, startTime);
                    }
                }
                return result;
            }
            catch (System.Exception ex) {
                string query = ((null == this.Parser) ? "<NULL>" : this.Parser.GetOriginal());
                this.Context.WriteLog(string.Concat("Query Failed: [", query, ("]. Error: " + ExceptionFormatter.k(ex))), 0, "SQL ", "Messag");
                this.Context.WriteLogException(ex, 0);
                if ((ex is ResolverException)) {
                    throw ;
                }
                throw new ResolverException("EvdeFenStatement", ExceptionFormatter.k(ex), ex);
            }
        }
        
        /// <summary>
        /// Builds and prepares a statement ahead of execution, but only when the
        /// AllowPreparedStatement connection property check passes. Otherwise it returns the
        /// current Statement unchanged, which may be null. IsCreatingStatement stays true for the
        /// whole call and is reset in finally even on failure.
        /// </summary>
        public virtual EvdeFen.Sql.IDataStatement PrepareStatement() {
            this.IsCreatingStatement = true;
            try {
                EvdeFen.Sql.IDataAccess dataAccess = this.GetDataAccess();
                if ((StringUtil.ev(this.Context.GetConnectionProperty("AllowPreparedStatement"), false) != false)) {
                    this.OnBeginPrepare();
                    this.OnApplyPrepare();
                    this.InitializeStatement();
                    // The query is built from Parser after the rewrite hooks ran, so the prepared
                    // statement reflects those rewrites.
                    EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(this.Parser, this.Variant, null, null);
                    this.Statement = dataAccess.CreateStatement(query);
                    this.PreparedResult = dataAccess.PrepareQuery(this.Statement);
                }
                return this.Statement;
            }
            finally {
                this.IsCreatingStatement = false;
            }
        }
        
        public MongoDbConnection2 GetContext() {
            MongoDbConnection2 context = this.Context;
            return context;
        }
        
        public void SetContext(MongoDbConnection2 context) {
            this.Context = context;
        }
        
        public EvdeFen.Sql.SqlParser GetParser() {
            EvdeFen.Sql.SqlParser parser = this.Parser;
            return parser;
        }
        
        public virtual void SetParser(EvdeFen.Sql.SqlParser parser) {
            this.Parser = parser;
        }
        
        public int GetVariant() {
            int variant = this.Variant;
            return variant;
        }
        
        public void SetVariant(int variant) {
            this.Variant = variant;
        }
        
        public int GetMode() {
            int mode = this.Mode;
            return mode;
        }
        
        public void SetMode(int mode) {
            this.Mode = mode;
        }
        
        public EvdeFen.Sql.QueryParameterCollection GetParameters() {
            EvdeFen.Sql.QueryParameterCollection parameters = this.Parameters;
            return parameters;
        }
        
        /// <summary>
        /// Parameters with data type 5 or 6 that hold a DateTime get their value replaced by a
        /// string. A UTC value is converted to local time first, and DateTime.ToString formats it
        /// with the current culture. All other parameters are left as they are, and a null
        /// collection is stored as null.
        /// </summary>
        public void SetParameters(EvdeFen.Sql.QueryParameterCollection parameters) {
            if ((parameters != null)) {
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.QueryParameter> enumerator = parameters.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        EvdeFen.Sql.QueryParameter parameter = enumerator.Current;
                        if (((((parameter.GetDataType() == 6) 
                                        || (parameter.GetDataType() == 5)) 
                                    && (parameter.GetOriginalValue() is System.DateTime)) != false)) {
                            try {
                                System.DateTime value = ((System.DateTime)(parameter.GetOriginalValue()));
                                string text = "";
                                if ((value.Kind == System.DateTimeKind.Utc)) {
                                    text = value.ToLocalTime().ToString();
                                }
                                else {
                                    text = value.ToString();
                                }
                                parameter.SetValue(text);
                            }
                            catch (System.Exception ex) {
                                // A conversion failure is rethrown with the parameter's name and
                                // the original exception attached.
                                throw new ResolverException("Error", MessageFormatter.v("Error parsing date value in parameter [{0]}]", new object[] { parameter.GetName() }), ex);
                            }
                        }
                    }
                }
                finally {
                    // The enumerator is disposed through an IDisposable cast, even when the loop
                    // throws.
                    if ((enumerator != null)) {
                        IDisposable disposable = (IDisposable)enumerator;
                        disposable.Dispose();
                    }
                }
            }
            this.Parameters = parameters;
        }
        
        public void SetVerbose(bool verbose) {
            this.Verbose = verbose;
        }
        
        /// <summary>
        /// The flag is set before the data access is asked to cancel Statement, so IsCancelled
        /// already reports true while that call runs.
        /// </summary>
        public void Cancel() {
            this.Cancelled = true;
            this.GetDataAccess().CancelQuery(this.Statement);
        }

        public virtual void CloseStatement() {
            if ((this.Statement != null)) {
                this.Statement.Close();
                this.Statement = null;
            }
            if ((this.metaCache != null)) {
                this.metaCache = null;
            }
        }
        
        /// <summary>
        /// Fills ResolvedTable without going through InitializeStatement; GetFieldMap needs
        /// ResolvedTable to be non-null.
        /// </summary>
        public virtual void AssignTable() {
            this.ResolvedTable = this.ResolveTable();
        }
        
        public virtual int GetTimeout() {
            int timeout = this.Timeout;
            return timeout;
        }
        
        public EvdeFen.Sql.SQLQuery GetQuery2() {
            EvdeFen.Sql.SQLQuery query = ((this.Statement != null) ? this.Statement.GetQuery() : null);
            return query;
        }
        
        public void SetCaption(string value) {
            this.caption = value;
        }
        
        public string GetCaption() {
            string value = this.caption;
            return value;
        }
        
        public bool IsCancelled() {
            bool cancelled = this.Cancelled;
            return cancelled;
        }
        
        /// <summary>
        /// Calls CreateWrappedDataAccess on every use; nothing is cached here.
        /// </summary>
        public EvdeFen.Sql.IDataAccess GetDataAccess() {
            EvdeFen.Sql.IDataAccess dataAccess = this.Context.CreateWrappedDataAccess();
            return dataAccess;
        }
        
        /// <summary>
        /// Created on first use and kept for later calls.
        /// </summary>
        internal EvdeFen.Sql.IDataMetadata GetMetadata() {
            if ((this.metadata == null)) {
                this.metadata = new rsr(this.Context);
            }
            return this.metadata;
        }
        
        /// <summary>
        /// Checks run in a fixed order. No statement gives an empty-named table. Passthrough gives
        /// the statement's table as is. Variant 1 or an EXEC gives the table after Resolve (null
        /// stays null). A callable gives the table as is. Anything else gives an empty-named table.
        /// </summary>
        public static EvdeFen.Sql.SqlTable ResolveSourceTable(MongoDbConnection2 connection, EvdeFen.Sql.SqlParser parser, int variant) {
            if ((parser.GetStatement() == null)) {
                return new EvdeFen.Sql.SqlTable("");
            }
            if (((connection.IsPassthroughEnabled() 
                        && (parser.GetStatement() != null)) != false)) {
                return parser.GetStatement().GetTable();
            }
            if (((variant == 1) 
                        || (null != parser.GetExec()))) {
                EvdeFen.Sql.SqlTable table = parser.GetStatement().GetTable();
                if ((table != null)) {
                    table = table.Resolve();
                }
                return table;
            }
            if ((null != parser.GetCallable())) {
                return parser.GetStatement().GetTable();
            }
            return new EvdeFen.Sql.SqlTable("");
        }
        
        /// <summary>
        /// Picks the builder from the Dialect configuration. A null value uses "Sqlite", a Dialect
        /// instance is used directly, and any other value is cast to string. A failed cast or
        /// builder error is wrapped in a ResolverException.
        /// </summary>
        protected internal static EvdeFen.Sql.SqlBuilder CreateSqlBuilder() {
            try {
                object dialect = ConfigAccess.R.GetConfigAsObject(EvdeFen.Sql.DbOptions.Dialect);
                if ((null == dialect)) {
                    return EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
                }
                if ((dialect is EvdeFen.Sql.Dialect)) {
                    return EvdeFen.Sql.SqlBuilder.CreateBuilder(((EvdeFen.Sql.Dialect)(dialect)));
                }
                return EvdeFen.Sql.SqlBuilder.CreateBuilder(((string)(dialect)));
            }
            catch (System.Exception ex) {
                throw new ResolverException("", ExceptionFormatter.k(ex), ex);
            }
        }
        
        /// <summary>
        /// Records the start time, then calls the license hook unless DisableTelemetry is
        /// explicitly true; a null setting counts as enabled.
        /// </summary>
        protected internal virtual void StartTiming() {
            this.ExecutionStart = Clock.H();
            if ((((this.settings.DisableTelemetry != null) 
                        && this.settings.DisableTelemetry.Value) == false)) {
                LicenseResult license = ProviderDefaults.GetLicense();
                if ((license != null)) {
                    license.u(this.Context);
                }
            }
        }
        
        /// <summary>
        /// Returns the same result set; this is an override point for subclasses.
        /// </summary>
        protected internal virtual EvdeFen.Sql.IResultSet WrapResultSet(EvdeFen.Sql.IResultSet resultSet) {
            EvdeFen.Sql.IResultSet wrapped = resultSet;
            return wrapped;
        }
        
        /// <summary>
        /// FormatDates runs first. ResolvedTable is recomputed only when ApplyRewrites reports a
        /// change; otherwise it keeps any value set earlier, for example by AssignTable.
        /// </summary>
        protected internal virtual void InitializeStatement() {
            this.FormatDates();
            if ((this.ApplyRewrites() != false)) {
                this.ResolvedTable = this.ResolveTable();
            }
        }
        
        protected internal virtual void OnApplyPrepare() {
        }
        
        protected internal virtual void OnBeginPrepare() {
        }
        
        /// <summary>
        /// Returns whether the parser was changed. Results are combined with the non-short-circuit
        /// |, so every later Modify still runs after an earlier one returned true. The rewrite
        /// block is skipped under passthrough or when there is no statement, but the row-limit
        /// block below is still considered.
        /// </summary>
        public virtual bool ApplyRewrites() {
            bool b = false;
            if ((this.Context.IsPassthroughEnabled() 
                        || (this.Parser.GetStatement() == null)) == false) {
                // The rewriter comes from the CustomizedProviderFunctionFilter option; when that
                // yields null, a default ConditionRewriter is used.
                ConditionRewriter custom_location = ConditionRewriter.T((ConditionRewriter)this.Context.GetRawOption(EvdeFen.Sql.DbOptions.CustomizedProviderFunctionFilter));
                if ((null == custom_location)) {
                    custom_location = new ConditionRewriter();
                }
                custom_location.u(this.Context);
                b = (b | custom_location.Modify(this.Parser));
                if ((this.Context.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.CriteriaDateFilter, false) != false)) {
                    qT startFunctionFilter = new qT(this.Context);
                    b = (b | startFunctionFilter.Modify(this.Parser));
                }
                if ((this.Context.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false) != false)) {
                    // With AllowNormalizeSQL the statement is rebuilt to text and parsed again.
                    // ReplaceParser reruns FormatDates on the new parser, and a change is always
                    // reported.
                    string normalized_query = QueryExecutor2.CreateSqlBuilder().Build(this.Parser.GetStatement());
                    this.ReplaceParser(EvdeFen.Sql.SqlParser.Parse(normalized_query));
                    b = true;
                }
                // Checked again because normalisation may have produced a parser with no
                // statement.
                if ((this.Parser.GetStatement() != null)) {
                    b = b | this.PreEvaluate();
                }
            }
            // A default limit is added only for mode-0, non-procedure SELECTs when the "limit"
            // bulk option is enabled, passthrough is off and MaxRows is 0 or more. For example,
            // MaxRows 100 on a query with no positive limit sets LIMIT 100 if browser.c() is true
            // after Modify. MaxRows 0 still applies and gives a limit of 0.
            int max_rows = StringUtil.eD(this.Context.GetConnectionProperty("MaxRows"), -1);
            if ((((this.Mode == 0) 
                        && (this.Parser.IsStoredProcedure() == false) 
                        && (this.Context.IsBulkOperationEnabled("limit") != false) 
                        && (this.Context.IsPassthroughEnabled() == false) 
                        && (this.Parser.GetStatementType() == EvdeFen.Sql.StatementType.SELECT) 
                        && (max_rows >= 0)) != false)) {
                EvdeFen.Sql.SqlQueryStatement select = this.Parser.GetSelect();
                if ((select.GetLimit() <= 0)) {
                    on browser = new on();
                    browser.Modify(this.Parser);
                    if ((browser.c() != false)) {
                        EvdeFen.Sql.SqlQueryStatement otherSelect = this.Parser.GetSelect();
                        otherSelect.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, string.Concat(max_rows)));
                        b = true;
                    }
                }
            }
            return b;
        }
        
        public virtual void NormalizeParser(EvdeFen.Sql.SqlParser parser) {
            EvdeFen.Sql.SqlParser.Normalize(parser, this.Context);
        }
        
        /// <summary>
        /// Skipped during PrepareStatement and when PagingRules.D(Mode) is true. Otherwise it
        /// passes the parser and parameters together with the SourceDatetimeStringFormat option, or
        /// SqlValue.DEFAULTDATETIMEFORMAT when that option is unset.
        /// </summary>
        public void FormatDates() {
            bool shouldFormat = (!this.IsCreatingStatement && 
                        !PagingRules.D(this.Mode));
            if (shouldFormat) {
                DataTypeMapper.H(this.Parser, this.Parameters, this.Context.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat, EvdeFen.Sql.SqlValue.DEFAULTDATETIMEFORMAT));
            }
        }
        
        protected internal EvdeFen.Sql.SqlTable ResolveTable() {
            EvdeFen.Sql.SqlTable table = QueryExecutor2.ResolveSourceTable(this.Context, this.Parser, this.Variant);
            return table;
        }
        
        /// <summary>
        /// Reads the statement's columns once, and only after ResolvedTable is set; nothing in this
        /// class clears FieldMap afterwards.
        /// </summary>
        protected internal virtual TypedHashtable<string, TableMetadata> GetFieldMap() {
            if ((this.FieldMap == null 
                        && (this.ResolvedTable != null))) {
                this.FieldMap = this.Context.ReadStatementColumns(this.Parser.GetStatement());
            }
            TypedHashtable<string, TableMetadata> fieldMap = this.FieldMap;
            return fieldMap;
        }
        
        /// <summary>
        /// FormatDates runs again so date formatting also applies to the new parser.
        /// </summary>
        protected internal void ReplaceParser(EvdeFen.Sql.SqlParser parser) {
            this.Parser = parser;
            this.FormatDates();
        }
        
        /// <summary>
        /// A column passes if either table.R or table.Ix returns false for it. When both return
        /// true, it passes only if the allowreadonlycolumnsinupdate property is set; otherwise the
        /// read-only error is thrown.
        /// </summary>
        protected internal static void CheckColumnWritable(MongoDbConnection2 connection, EvdeFen.Sql.SqlColumn column, TableMetadata table) {
            bool allowReadOnly = connection.GetBoolProperty("allowreadonlycolumnsinupdate", false);
            bool writable = (((table.R(column.GetColumnName()) == false) 
                        || (table.Ix(column.GetColumnName()) == false)) 
                        ? true : allowReadOnly);
            if ((writable == false)) {
                throw MessageFormatter.n("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] { column.GetColumnName() });
            }
        }
        
        /// <summary>
        /// Any failure from the DU visitor is wrapped in a ResolverException tagged "preEvaluate".
        /// </summary>
        protected internal bool PreEvaluate() {
            DU preevaluator = new DU(this.GetContext());
            try {
                return preevaluator.Modify(this.Parser);
            }
            catch (System.Exception ex) {
                throw new ResolverException("preEvaluate", StringUtil.Pd(ex), ex);
            }
        }
        
        /// <summary>
        /// Does nothing when the connection options' D() is true or the qualifier list is empty.
        /// When the connection supports both multiple catalogs and multiple schemas there is
        /// nothing to check. Otherwise each supported level has its check turned off, and the
        /// statement is walked with a NameVerifier.
        /// </summary>
        protected internal void VerifyNames() {
            string[] tableLocation = this.Context.GetStringArrayOptionOrDefault(TableQualifierStructureOption, new string[] { "catalog", "schema" });
            if (((this.Context.GetConnectionOptions().D() 
                        || (tableLocation.Length == 0)) == false)) {
                bool hasCatalog = this.Context.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
                bool hasSchema = this.Context.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
                if ((((this.Parser != null) 
                            && (this.Parser.GetStatement() != null)) != false)) {
                    if ((hasCatalog && hasSchema)) {
                        return ;
                    }
                    QueryExecutor2.NameVerifier resolver = new QueryExecutor2.NameVerifier(this.Context);
                    if ((hasCatalog != false)) {
                        resolver.SetCheckCatalog(false);
                    }
                    if ((hasSchema != false)) {
                        resolver.SetCheckSchema(false);
                    }
                    new StatementAnalyzer(this.Context, null).WalkStatement(this.Parser.GetStatement(), ((IStatementVisitor)(resolver)));
                }
            }
        }
        
        /// <summary>
        /// Visitor that checks source tables against the connection's own catalog and schema names;
        /// a mismatch throws a "Verification" error.
        /// </summary>
        internal sealed class NameVerifier : IStatementVisitor {
            
            private MongoDbConnection2 connection;

            private bool checkCatalog;

            private bool checkSchema;

            /// <summary>
            /// Nothing in this class sets it, so it stays false and NamesEqual compares through
            /// StringUtil.eq.
            /// </summary>
            private bool caseSensitive;

            private string catalogName;

            private string schemaName;
            
            public NameVerifier(MongoDbConnection2 connection) {
                this.connection = connection;
                checkCatalog = true;
                checkSchema = true;
            }
            public void SetCheckCatalog(bool value) {
                this.checkCatalog = value;
            }
            
            public void SetCheckSchema(bool value) {
                this.checkSchema = value;
            }
            
            /// <summary>
            /// Only source tables are checked, and a table without a catalog or schema passes that
            /// check. A schema named "UserViews" is accepted even when it differs from the
            /// connection's schema.
            /// </summary>
            public void VerifySourceTable(ColumnMetaReader reader, EvdeFen.Sql.SqlTable table) {
                if ((table.IsSourceTable() != false)) {
                    if ((this.checkCatalog != false)) {
                        if ((((table.GetCatalog() != null) 
                                    && (this.NamesEqual(this.GetCatalogName(), table.GetCatalog()) == false)) != false)) {
                            throw MessageFormatter.n("Verification", MessageFormatter.v("The catalog name \'{0}\' is invalid.", new object[] { table.GetCatalog() }), new object[0]);
                        }
                    }
                    if ((this.checkSchema != false)) {
                        if ((((table.GetSchema() != null) 
                                    && (this.NamesEqual(this.GetSchemaName(), table.GetSchema()) == false) 
                                    && (this.NamesEqual("UserViews", table.GetSchema()) == false)) != false)) {
                            throw MessageFormatter.n("Verification", MessageFormatter.v("The schema name \'{0}\' is invalid.", new object[] { table.GetSchema() }), new object[0]);
                        }
                    }
                }
            }
            
            /// <summary>
            /// If either name is null, the names count as equal only when both are null.
            /// </summary>
            private bool NamesEqual(string first, string second) {
                if ((((first == null) 
                            || (second == null)) != false)) {
                    return (first == second);
                }
                if ((this.caseSensitive != false)) {
                    return (null != first && first.Equals(second));
                }
                return StringUtil.eq(first, second);
            }
            
            /// <summary>
            /// Fetched from the connection on first use; a null result is fetched again on the next
            /// call. GetSchemaName below works the same way.
            /// </summary>
            private string GetCatalogName() {
                if ((this.catalogName == null)) {
                    this.catalogName = this.connection.GetCatalogName();
                }
                return this.catalogName;
            }
            
            private string GetSchemaName() {
                if ((this.schemaName == null)) {
                    this.schemaName = this.connection.GetSchemaName();
                }
                return this.schemaName;
            }
        }
    }
}
