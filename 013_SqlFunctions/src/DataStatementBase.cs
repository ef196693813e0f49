/*
 * Runs SQL statements against a data connection and keeps a query cache from holding expired
 * tables. DataStatementBase drives each statement through a fixed pipeline: validate, prepare,
 * execute, then process the results, with logging and error wrapping. Its preparation step can
 * rewrite the query, for example date literals, normalized SQL or an injected row limit. Setters
 * supply the query, parameters, command type and behavior before Execute runs, and a non-null
 * preparedQuery makes Execute skip preparation. JsonStatement runs through a cache data access,
 * rewrites the query before sending it, and rebuilds a result statement so JSON_* formula columns
 * can be evaluated over the returned rows. ExpiryMonitor sweeps the QueryCache on a timer and
 * invalidates tables whose TimedEntry has expired.
 */
namespace SqlFunctions
{
    /// <summary>
    /// Sweeps a QueryCache on a timer and invalidates each cached table whose entry reports it has
    /// expired; Start and Stop control the timer and can be called repeatedly.
    /// </summary>
    internal sealed class ExpiryMonitor
    {
        public ExpiryMonitor(QueryCache a)
        {
            this.cache = a;
        }
        public void Start()
        {
            if (this.timer == null)
            {
                // A due time of 0 runs the first sweep at once, then every 15000 ms on a
                // thread-pool thread. The null check means a second Start keeps the running timer
                // instead of creating another.
                this.timer = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnTimer), null, 0, 15000);
            }
        }
        /// <summary>
        /// Walks the cache's table names and invalidates only those whose entry exists and is
        /// expired; names without an entry are left alone.
        /// </summary>
        private void RemoveExpired()
        {
            foreach (string text in this.cache.GetCachedTableNames())
            {
                TimedEntry entry = this.cache.GetEntry(text);
                if (entry != null && entry.IsExpired())
                {
                    this.cache.InvalidateTable(text);
                }
            }
        }
        public void Stop()
        {
            if (this.timer != null)
            {
                this.timer.Dispose();
            }
            // Clearing the field after disposal lets a later Start create a new timer, and makes a
            // second Stop a no-op.
            this.timer = null;
        }
        private void OnTimer(object sender)
        {
            this.RemoveExpired();
        }
        private QueryCache cache;
        private System.Threading.Timer timer = null;
    }
}
namespace SqlFunctions
{
    /// <summary>
    /// Records its creation time in Unix milliseconds and a timeout in seconds, where -1 means the
    /// entry never expires.
    /// </summary>
    internal class TimedEntry
    {
        public TimedEntry(int a)
        {
            this.createdMillis = SystemUtil.GetUnixTimeMilliseconds();
            this.timeoutSeconds = a;
        }
        public bool IsExpired()
        {
            // Expired means strictly more than the timeout has passed: with a timeout of 30, an
            // entry created at T is still live at T+30000 ms and expired at T+30001 ms.
            bool flag = this.timeoutSeconds == -1;
            bool flag2;
            if (flag)
            {
                flag2 = false;
            }
            else
            {
                long num = SystemUtil.GetUnixTimeMilliseconds();
                long num2 = num - this.createdMillis;
                flag2 = (num2 > (long)(this.timeoutSeconds * 1000));
            }
            return flag2;
        }
        /// <summary>
        /// Same test as IsExpired, but against a timeout passed by the caller instead of the stored
        /// one, measured from the same creation time; -1 again means never expired.
        /// </summary>
        public bool IsExpiredAfter(int a)
        {
            bool flag = a == -1;
            bool flag2;
            if (flag)
            {
                flag2 = false;
            }
            else
            {
                long num = SystemUtil.GetUnixTimeMilliseconds();
                long num2 = num - this.createdMillis;
                flag2 = (num2 > (long)(a * 1000));
            }
            return flag2;
        }
        private long createdMillis;
        private int timeoutSeconds;
    }
    /// <summary>
    /// Base statement: Execute runs ValidateQuery, OnBeforeValidate and PrepareStatement unless a
    /// prepared query exists, then BeginExecution, the subclass's CreateResultSet and
    /// ProcessResults. Subclasses override these hooks; the query, parameters, command type and
    /// behavior come from the setters.
    /// </summary>
    internal abstract class DataStatementBase :
	EvdeFen.Sql.IDataStatement
    {
        protected internal DataStatementBase()
        {
            this.behavior = 0;
        }
        protected internal abstract EvdeFen.Sql.IResultSet CreateResultSet();
        /// <summary>
        /// Captures the logger and settings from the connection on every call; BeginExecution
        /// depends on those settings. The given parameters replace any set earlier through
        /// SetParameters, including with null.
        /// </summary>
        public virtual EvdeFen.Sql.IResultSet Execute(EvdeFen.Sql.QueryParameterCollection a)
        {
            this.logger = this.connection.GetLogger();
            this.settings = this.connection.GetSettings2();
            this.parameters = a;
            long num = 0L;
            // At verbosity 2 or above, logs the query text and then every parameter on one line.
            // num keeps the start time for the final execution log and stays 0 otherwise.
            bool flag = this.connection.GetVerbosity() >= 2;
            if (flag)
            {
                num = SystemUtil.GetUnixTimeMilliseconds();
                object[] array = new object[]
                {
                    this.query.GetOriginal()
                };
                this.connection.LogMessage(MessageCatalog.Format("Executing query: [{0}].", array), 2);
                flag = (this.parameters != null && this.parameters.Size() > 0);
                if (flag)
                {
                    TextBuilder textBuilder = new TextBuilder();
                    for (int i = 0; i < this.parameters.Size(); i++)
                    {
                        if (i != 0)
                        {
                            textBuilder.Append(", ");
                        }
                        EvdeFen.Sql.QueryParameter parameter = this.parameters.Get(i);
                        // Unnamed parameters are shown by their index, so two parameters, the
                        // first unnamed, log as "0 = 5, id = null".
                        textBuilder.Append((parameter.GetName() == null) ? i.ToString() : parameter.GetName());
                        textBuilder.Append(" = ");
                        textBuilder.Append((parameter.GetOriginalValue() == null) ? "null" : parameter.GetOriginalValue());
                    }
                    object[] array2 = new object[]
                    {
                        textBuilder.ToString()
                    };
                    this.connection.LogMessage(MessageCatalog.Format("Parameter: {0}", array2), 2);
                }
            }
            EvdeFen.Sql.IResultSet result;
            try
            {
                // A query prepared by Prepare has already been validated and rewritten, so only
                // unprepared statements run the three preparation hooks here, in this order.
                flag = (this.preparedQuery == null);
                if (flag)
                {
                    this.ValidateQuery();
                    this.OnBeforeValidate();
                    this.PrepareStatement();
                }
                this.BeginExecution();
                EvdeFen.Sql.IResultSet results = this.CreateResultSet();
                flag = (results == null);
                // A subclass returns null for statement types it cannot run, which becomes an
                // ExecuteException naming the statement type.
                if (flag)
                {
                    object[] array3 = new object[]
                    {
                        this.query.GetStatementType()
                    };
                    throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: {0} is not supported.", array3);
                }
                try
                {
                    this.resultSet = this.ProcessResults(results);
                }
                catch (System.Exception)
                {
                    // If post-processing fails, the raw results are closed so they are not left
                    // open. Any error from Close is swallowed so that the original exception is
                    // the one rethrown.
                    flag = (results != null);
                    if (flag)
                    {
                        try
                        {
                            results.Close();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    throw;
                }
                // Results that support paging skip the "executed" log here. Other results log it
                // with -1 as the row count and the start time captured above.
                if (!(results is EvdeFen.Sql.IPageResult && ((EvdeFen.Sql.IPageResult)results).IsPagingSupport()))
                {
                    if (this.connection.GetVerbosity() >= 2)
                    {
                        DataHelper.LogQueryExecuted(this.connection, this.query, this.behavior, -1L, num);
                    }
                }
                result = this.resultSet;
            }
            catch (System.Exception ex3)
            {
                // Each failure is logged twice, as a message with the query text and as the
                // exception itself. A DetailedException is rethrown as is; anything else is
                // wrapped with the EvdeFenStatement code.
                string text = (this.query == null) ? "<NULL>" : this.query.GetOriginal();
                this.connection.LogMessage("Query Failed: [" + text + "]. Error: " + ExceptionFormatter.GetMessage(ex3), 0);
                this.connection.LogMessage(ex3, 0);
                if (ex3 is DetailedException)
                {
                    throw;
                }
                throw new DetailedException("EvdeFenStatement", ExceptionFormatter.GetMessage(ex3), ex3);
            }
            return result;
        }
        /// <summary>
        /// Prepares the statement through the connection's data access only when the
        /// AllowPreparedStatement property parses as true, which defaults to false. Returns the
        /// prepared result or null. A non-null result is stored on preparedQuery so later Execute
        /// calls skip preparation.
        /// </summary>
        public virtual EvdeFen.Sql.IResultSet Prepare()
        {
            // isPreparing makes ApplyDateFormat skip parameter binding while the preparation hooks
            // run; the finally block resets it even if preparation throws.
            this.isPreparing = true;
            EvdeFen.Sql.IResultSet result;
            try
            {
                EvdeFen.Sql.IDataAccess dataAccess = this.connection.GetDataAccess();
                EvdeFen.Sql.IResultSet results = null;
                // Any earlier prepared query is dropped first, so a disabled or failed prepare
                // leaves Execute to prepare the statement itself.
                this.preparedQuery = null;
                if (Utilities.ParseBoolStrict(this.connection.GetConnectionProperty("AllowPreparedStatement"), false))
                {
                    this.ValidateQuery();
                    this.OnBeforeValidate();
                    this.PrepareStatement();
                    EvdeFen.Sql.SQLQuery sqlquery = new EvdeFen.Sql.SQLQuery(this.query, this.commandType, null, null);
                    results = dataAccess.PrepareQuery(sqlquery);
                    if (results != null)
                    {
                        this.preparedQuery = sqlquery;
                        this.preparedQuery.SetPrepared(results);
                    }
                }
                result = results;
            }
            finally
            {
                this.isPreparing = false;
            }
            return result;
        }
        public ConnectionBase GetConnection()
        {
            return this.connection;
        }
        public void SetConnection(ConnectionBase a)
        {
            this.connection = a;
        }
        public EvdeFen.Sql.SqlParser GetQuery()
        {
            return this.query;
        }
        public virtual void SetQuery(EvdeFen.Sql.SqlParser a)
        {
            this.query = a;
        }
        public int GetCommandType()
        {
            return this.commandType;
        }
        public void SetCommandType(int a)
        {
            this.commandType = a;
        }
        public int GetBehavior()
        {
            return this.behavior;
        }
        public void SetBehavior(int a)
        {
            this.behavior = a;
        }
        public EvdeFen.Sql.QueryParameterCollection GetCommandParameters()
        {
            return this.parameters;
        }
        /// <summary>
        /// Converts parameters of data type 5 or 6 that hold a DateTime into a string before
        /// storing the collection. The parameter objects are changed through SetValue. A null
        /// collection skips the loop and is stored as null.
        /// </summary>
        public void SetParameters(EvdeFen.Sql.QueryParameterCollection a)
        {
            if (a != null)
            {
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.QueryParameter> sqlCollectionEnum = a.GetEnumerator();
                try
                {
                    while (sqlCollectionEnum.MoveNext())
                    {
                        EvdeFen.Sql.QueryParameter current = sqlCollectionEnum.Current;
                        if ((current.GetDataType() == 6 || current.GetDataType() == 5) && current.GetOriginalValue() is System.DateTime)
                        {
                            try
                            {
                                System.DateTime dateTime = (System.DateTime)current.GetOriginalValue();
                                string text = "";
                                // UTC values are shifted to local time before formatting, so a UTC
                                // and a local DateTime for the same instant give the same string.
                                // Both use the current culture's default ToString format.
                                if (dateTime.Kind == System.DateTimeKind.Utc)
                                {
                                    text = dateTime.ToLocalTime().ToString();
                                }
                                else
                                {
                                    text = dateTime.ToString();
                                }
                                current.SetValue(text);
                            }
                            catch (System.Exception inner)
                            {
                                object[] array = new object[]
                                {
                                    current.GetName()
                                };
                                throw new DetailedException("Error", ErrorFactory.Format("Error parsing date value in parameter [{0]}]", array), inner);
                            }
                        }
                    }
                }
                finally
                {
                    if (sqlCollectionEnum != null)
                    {
                        ((System.IDisposable)sqlCollectionEnum).Dispose();
                    }
                }
            }
            this.parameters = a;
        }
        public void SetEnabled(bool a)
        {
            this.isEnabled = a;
        }
        /// <summary>
        /// Releases the current result set and the prepared statement's result. Errors closing the
        /// prepared result are ignored. preparedQuery is cleared even when it had no result, so the
        /// next Execute runs full preparation again.
        /// </summary>
        public virtual void CloseResources()
        {
            if (this.resultSet != null)
            {
                this.resultSet.Close();
                this.resultSet = null;
            }
            if (this.preparedQuery != null)
            {
                EvdeFen.Sql.IResultSet preparedResult = this.preparedQuery.GetPreparedResult();
                if (preparedResult != null)
                {
                    try
                    {
                        preparedResult.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            this.preparedQuery = null;
            if (this.context != null)
            {
                this.context = null;
            }
        }
        public virtual void RefreshTable()
        {
            this.sourceTable = this.GetSourceTable();
        }
        /// <summary>
        /// Looks the name up in lower case, so "Name" and "NAME" find the same entry; returns null
        /// for an empty name, a missing context or an unknown key.
        /// </summary>
        public object GetContextValue(string a)
        {
            bool flag = Utilities.IsNullOrEmpty(a) || this.context == null;
            object result;
            if (flag)
            {
                result = null;
            }
            else
            {
                string key = a.ToLower();
                if (this.context.ContainsKey(key))
                {
                    result = this.context.GetItem(key);
                }
                else
                {
                    result = null;
                }
            }
            return result;
        }
        public virtual int GetFetchSize()
        {
            return this.fetchSize;
        }
        public EvdeFen.Sql.SQLQuery GetPreparedQuery()
        {
            return this.preparedQuery;
        }
        public void SetQueryText(string a)
        {
            this.queryText = a;
        }
        public string GetQueryText()
        {
            return this.queryText;
        }
        /// <summary>
        /// Lazily creates one instance of the Type held in the BinaryDataOperation option and
        /// reuses it. If the option is absent the method returns null and checks the option again
        /// on the next call.
        /// </summary>
        internal IValueFactory GetBinaryOperation()
        {
            if (this.valueFactory == null)
            {
                object binaryDataOperation = this.connection.GetDbOptionObject(EvdeFen.Sql.DbOptions.BinaryDataOperation);
                if (binaryDataOperation != null)
                {
                    this.valueFactory = (IValueFactory)System.Activator.CreateInstance((System.Type)binaryDataOperation);
                }
            }
            return this.valueFactory;
        }
        /// <summary>
        /// Created on first use around the connection and then reused for the statement's lifetime.
        /// </summary>
        internal EvdeFen.Sql.IDataMetadata GetMetadata2()
        {
            if (this.metadata == null)
            {
                this.metadata = new DataMetadataAdapter(this.connection);
            }
            return this.metadata;
        }
        /// <summary>
        /// Picks the table a statement targets. With no parsed statement it returns a table with an
        /// empty name. Offline, it returns the statement's table as parsed. Online, command type 1
        /// or an exec clause gives the resolved table, a callable gives the parsed table, and
        /// anything else gives an empty-named table.
        /// </summary>
        public static EvdeFen.Sql.SqlTable ResolveSourceTable(ConnectionBase a, EvdeFen.Sql.SqlParser b, int c)
        {
            bool flag = b.GetStatement() == null;
            EvdeFen.Sql.SqlTable result;
            if (flag)
            {
                result = new EvdeFen.Sql.SqlTable("");
            }
            else
            {
                if (a.IsOffline())
                {
                    if (b.GetStatement() != null)
                    {
                        result = b.GetStatement().GetTable();
                    }
                    else
                    {
                        result = new EvdeFen.Sql.SqlTable("");
                    }
                }
                else
                {
                    if (c == 1 || b.GetExec() != null)
                    {
                        EvdeFen.Sql.SqlTable sqlTable = b.GetStatement().GetTable();
                        if (sqlTable != null)
                        {
                            // Resolve runs only on a non-null table; a statement without a table
                            // yields null here instead of an empty-named table.
                            sqlTable = sqlTable.Resolve();
                        }
                        result = sqlTable;
                    }
                    else
                    {
                        if (b.GetCallable() != null)
                        {
                            result = b.GetStatement().GetTable();
                        }
                        else
                        {
                            result = new EvdeFen.Sql.SqlTable("");
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Builds a SQL text builder for the configured Dialect option: no setting means the
        /// "Sqlite" builder, a Dialect object is used directly, and any other value is taken as a
        /// dialect name string. Every failure, including a bad cast, is wrapped in a
        /// DetailedException with an empty code.
        /// </summary>
        protected internal static EvdeFen.Sql.SqlBuilder CreateBuilder()
        {
            EvdeFen.Sql.SqlBuilder result;
            try
            {
                object configAsObject = ProviderConfiguration.OptionBuilder.GetConfigAsObject(EvdeFen.Sql.DbOptions.Dialect);
                if (null == configAsObject)
                {
                    result = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
                }
                else
                {
                    if (configAsObject is EvdeFen.Sql.Dialect)
                    {
                        result = EvdeFen.Sql.SqlBuilder.CreateBuilder((EvdeFen.Sql.Dialect)configAsObject);
                    }
                    else
                    {
                        result = EvdeFen.Sql.SqlBuilder.CreateBuilder((string)configAsObject);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DetailedException("", ExceptionFormatter.GetMessage(ex), ex);
            }
            return result;
        }
        /// <summary>
        /// Stamps startTicks in Unix milliseconds. Unless disableTelemetry is explicitly true, it
        /// lets the configured reporter start a connection check if one is due; a null setting
        /// counts as enabled.
        /// </summary>
        protected internal virtual void BeginExecution()
        {
            this.startTicks = SystemUtil.GetUnixTimeMilliseconds();
            if (this.settings.disableTelemetry == null || !this.settings.disableTelemetry.Value)
            {
                ConnectionCheckReporter reporter = ProviderMetadata.GetConfiguration();
                if (reporter != null)
                {
                    reporter.StartCheckIfDue(this.connection);
                }
            }
        }
        protected internal virtual EvdeFen.Sql.IResultSet ProcessResults(EvdeFen.Sql.IResultSet a)
        {
            return a;
        }
        /// <summary>
        /// Binds parameters first and then rewrites. The source table is recomputed only when
        /// RewriteQuery reports a change, because only then can the statement's table differ.
        /// JsonStatement's override replaces this method without calling it.
        /// </summary>
        protected internal virtual void PrepareStatement()
        {
            this.ApplyDateFormat();
            if (this.RewriteQuery())
            {
                this.sourceTable = this.GetSourceTable();
            }
        }
        protected internal virtual void OnBeforeValidate()
        {
        }
        protected internal virtual void ValidateQuery()
        {
        }
        /// <summary>
        /// Returns true when any step changed the query. Online and with a parsed statement, it
        /// applies the date literal filter, the optional exclusive-bound filter, optional
        /// normalization and formula pre-evaluation. Afterwards it may add a LIMIT taken from the
        /// MaxRows property.
        /// </summary>
        public virtual bool RewriteQuery()
        {
            bool flag = false;
            if (!this.connection.IsOffline() && this.query.GetStatement() != null)
            {
                // The configured filter is cloned so that binding this connection does not change
                // the shared option object; with no configured filter a default
                // DateLiteralModifier is used.
                DateLiteralModifier customizedProviderFunctionFilter = DateLiteralModifier.CreateClone((DateLiteralModifier)this.connection.GetDbOptionObject(EvdeFen.Sql.DbOptions.CustomizedProviderFunctionFilter));
                if (customizedProviderFunctionFilter == null)
                {
                    customizedProviderFunctionFilter = new DateLiteralModifier();
                }
                customizedProviderFunctionFilter.SetConnection(this.connection);
                flag |= customizedProviderFunctionFilter.Modify(this.query);
                if (this.connection.GetOptionFlag(EvdeFen.Sql.DbOptions.CriteriaDateFilter, false))
                {
                    ExclusiveBoundModifier boundModifier = new ExclusiveBoundModifier(this.connection);
                    flag |= boundModifier.Modify(this.query);
                }
                if (this.connection.GetOptionFlag(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false))
                {
                    // Normalization rebuilds SQL text from the parsed statement with the dialect
                    // builder and parses it again. SetQueryAndRefresh then binds the parameters
                    // into the new parse.
                    string original = DataStatementBase.CreateBuilder().Build(this.query.GetStatement());
                    this.SetQueryAndRefresh(EvdeFen.Sql.SqlParser.Parse(original));
                    flag = true;
                }
                // Checked again because reparsing may have replaced the statement.
                if (this.query.GetStatement() != null)
                {
                    flag |= this.PreEvaluate();
                }
            }
            // MaxRows defaults to -1, which disables the limit. Any non-negative value, 0
            // included, qualifies.
            int num = Utilities.ParseIntOrDefault(this.connection.GetConnectionProperty("MaxRows"), -1);
            // The limit is added only for plain SELECTs with behavior 0 that are not stored
            // procedures, on an online connection where "limit" is not a reserved keyword.
            bool flag7 = this.behavior != 0 || this.query.IsStoredProcedure() || this.connection.IsReservedKeyword("limit") || this.connection.IsOffline() || this.query.GetStatementType() != EvdeFen.Sql.StatementType.SELECT || num < 0;
            bool result;
            if (flag7)
            {
                result = flag;
            }
            else
            {
                EvdeFen.Sql.SqlQueryStatement sqlQueryStatement = this.query.GetSelect();
                // An existing positive LIMIT in the query is kept as written.
                if (sqlQueryStatement.GetLimit() > 0)
                {
                    result = flag;
                }
                else
                {
                    // CacheTableVisitor decides whether the query qualifies; only then is the
                    // limit added.
                    CacheTableVisitor cacheTableVisitor = new CacheTableVisitor();
                    cacheTableVisitor.Modify(this.query);
                    if (!cacheTableVisitor.IsCacheable())
                    {
                        result = flag;
                    }
                    else
                    {
                        EvdeFen.Sql.SqlQueryStatement sqlQueryStatement2 = this.query.GetSelect();
                        // With MaxRows "100", "SELECT * FROM t" gets a LIMIT expression of the
                        // number 100 and the method reports a change.
                        sqlQueryStatement2.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, num.ToString()));
                        flag = true;
                        result = flag;
                    }
                }
            }
            return result;
        }
        public virtual void NormalizeQuery(EvdeFen.Sql.SqlParser a)
        {
            EvdeFen.Sql.SqlParser.Normalize(a, this.connection);
        }
        /// <summary>
        /// Binds the current parameters into the query, using the SourceDatetimeStringFormat option
        /// or the default datetime format for date values. This is skipped during Prepare and when
        /// CacheModeFlags.HasBitTwo is true for the behavior.
        /// </summary>
        public void ApplyDateFormat()
        {
            bool flag = !this.isPreparing && !CacheModeFlags.HasBitTwo(this.behavior);
            bool flag2 = !flag;
            if (!flag2)
            {
                DataHelper.BindParameters(this.query, this.parameters, ProviderConfiguration.OptionBuilder.GetConfigAsString(EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat, EvdeFen.Sql.SqlValue.DEFAULTDATETIMEFORMAT));
            }
        }
        protected internal EvdeFen.Sql.SqlTable GetSourceTable()
        {
            return DataStatementBase.ResolveSourceTable(this.connection, this.query, this.commandType);
        }
        /// <summary>
        /// Fetched from the connection once, and only after a source table is known. Until then it
        /// returns null; once filled, the cached map is returned even if the query later changes.
        /// </summary>
        protected internal virtual TypedHashtable<string, ColumnInfoCollection> GetColumnMap()
        {
            if (this.columnMap == null && this.sourceTable != null)
            {
                this.columnMap = this.connection.GetStatementTables(this.query.GetStatement());
            }
            return this.columnMap;
        }
        /// <summary>
        /// Replacing the query always rebinds parameters, because the new parse has not seen them.
        /// </summary>
        protected internal void SetQueryAndRefresh(EvdeFen.Sql.SqlParser a)
        {
            this.query = a;
            this.ApplyDateFormat();
        }
        /// <summary>
        /// Throws ReadOnlyException only when the collection knows the column and marks it
        /// read-only, and the connection flag allowreadonlycolumnsinupdate is off. Columns the
        /// collection does not know pass.
        /// </summary>
        protected internal static void CheckColumnWritable(ConnectionBase a, EvdeFen.Sql.SqlColumn b, ColumnInfoCollection c)
        {
            bool flag = a.GetFlag("allowreadonlycolumnsinupdate", false);
            bool flag2 = c.ContainsName(b.GetColumnName()) && c.IsReadonlyByName(b.GetColumnName());
            bool flag3 = !flag2 || flag;
            if (!flag3)
            {
                object[] array = new object[]
                {
                    b.GetColumnName()
                };
                throw ErrorFactory.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", array);
            }
        }
        /// <summary>
        /// Runs a FormulaEvaluationModifier over the query and reports whether it changed anything;
        /// any failure is wrapped in a DetailedException with the preEvaluate code.
        /// </summary>
        protected internal bool PreEvaluate()
        {
            bool result;
            FormulaEvaluationModifier evaluationModifier = new FormulaEvaluationModifier(this.GetConnection());
            try
            {
                result = evaluationModifier.Modify(this.query);
            }
            catch (System.Exception ex)
            {
                throw new DetailedException("preEvaluate", Utilities.GetExceptionMessage(ex), ex);
            }
            return result;
        }
        /// <summary>
        /// Loads the UseNewBatch option once per statement and matches the name against it,
        /// ignoring case. With an empty list, "DROP_MEMORY_TABLE" counts as a batch statement; with
        /// {"INSERT"} it does not.
        /// </summary>
        protected internal bool IsBatchStatement(string a)
        {
            if (this.batchStatements == null)
            {
                this.batchStatements = this.connection.GetDbOptionStrings(EvdeFen.Sql.DbOptions.UseNewBatch);
            }
            bool flag2 = this.batchStatements.Length == 0;
            bool result;
            if (flag2)
            {
                if (Utilities.EqualsIgnoreCase("DROP_MEMORY_TABLE", a))
                {
                    result = true;
                    return result;
                }
            }
            result = (Utilities.IndexOfIgnoreCase(this.batchStatements, a) > -1);
            return result;
        }
        protected internal ConnectionBase connection;
        protected internal EvdeFen.Sql.ILogger logger;
        protected internal int behavior;
        protected internal EvdeFen.Sql.SqlParser query;
        protected internal int commandType;
        protected internal bool isDirty;
        protected internal EvdeFen.Sql.IResultSet resultSet;
        protected internal EvdeFen.Sql.SqlTable sourceTable;
        protected internal TypedHashtable<string, ColumnInfoCollection> columnMap;
        /// <summary>
        /// When set, Execute skips validation and preparation; CloseResources clears it.
        /// </summary>
        protected internal EvdeFen.Sql.SQLQuery preparedQuery;
        private bool isPreparing;
        private IValueFactory valueFactory;
        private TypedHashtable<string, object> context;
        private string queryText;
        private EvdeFen.Sql.IDataMetadata metadata;
        private ConnectionBase.ConnectionSettings settings;
        private string[] batchStatements;
        /// <summary>
        /// Unix milliseconds at the start of the last execution, set by BeginExecution.
        /// </summary>
        public long startTicks;
        protected internal EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
        protected internal int fetchSize = 6;
        protected internal bool isEnabled = true;
    }
    /// <summary>
    /// Statement that runs through a cache data access, or one supplied through SetAccess. SELECTs
    /// are expanded and rewritten before they are sent, then their results are wrapped in a
    /// FormulaResultSet so JSON_* formula columns are evaluated over the returned rows.
    /// </summary>
    internal class JsonStatement :
	DataStatementBase
    {
        public JsonStatement()
        {
        }
        /// <summary>
        /// An access set here takes priority over the cache access this statement would open
        /// itself, and CloseResources never disconnects it.
        /// </summary>
        public void SetAccess(EvdeFen.Sql.IDataAccess a)
        {
            this.externalAccess = a;
        }
        /// <summary>
        /// Disconnects only the cache access this statement opened itself, then lets the base
        /// release result sets and the prepared query.
        /// </summary>
        public override void CloseResources()
        {
            if (this.cacheAccess != null)
            {
                this.cacheAccess.Disconnect();
            }
            this.cacheAccess = null;
            base.CloseResources();
        }
        /// <summary>
        /// Builds, once, a map from each source table's lower-cased name to its columns as reported
        /// by the data access. Missing catalog or schema fall back to the connection's cache
        /// catalog and schema. Tables that report no columns are left out, so the map can be empty.
        /// </summary>
        protected internal override TypedHashtable<string, ColumnInfoCollection> GetColumnMap()
        {
            if (this.tableColumns == null)
            {
                TypedHashtable<string, ColumnInfoCollection> map = new TypedHashtable<string, ColumnInfoCollection>();
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> sourceTables = EvdeFen.Sql.SqlUtilities.GetSourceTables(this.query.GetStatement());
                using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> enumerator = sourceTables.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        EvdeFen.Sql.SqlTable current = enumerator.Current;
                        string text = current.GetCatalog();
                        string text2 = current.GetSchema();
                        string name = current.GetName();
                        if (text == null)
                        {
                            text = this.connection.GetCacheCatalog();
                        }
                        if (text2 == null)
                        {
                            text2 = this.connection.GetCacheSchema();
                        }
                        EvdeFen.Sql.ColumnInfo[] columns = this.GetAccess().GetColumns(text, text2, name);
                        if (columns != null && columns.Length != 0)
                        {
                            map.SetItem(current.GetName().ToLower(), new ColumnInfoCollection(columns));
                        }
                    }
                }
                this.tableColumns = map;
            }
            return this.tableColumns;
        }
        /// <summary>
        /// Rejects a null query, and a SELECT whose text did not parse into a statement, with an
        /// "Invalid query" ExecutionException.
        /// </summary>
        protected internal override void ValidateQuery()
        {
            if (this.query == null)
            {
                string[] array = new string[]
                {
                    "<NULL>"
                };
                throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", array);
            }
            if (this.query.GetStatementType() == EvdeFen.Sql.StatementType.SELECT && this.query.GetStatement() == null)
            {
                string[] array2 = new string[]
                {
                    this.query.GetOriginal()
                };
                throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", array2);
            }
        }
        /// <summary>
        /// Replaces the base preparation, so no parameter binding or query rewriting happens here.
        /// Records the cache settings and opens its own cache access once, only when no external
        /// access was supplied.
        /// </summary>
        protected internal override void PrepareStatement()
        {
            this.cacheSettings = this.connection.GetConnectionInfo();
            if (this.externalAccess == null && this.cacheAccess == null)
            {
                this.cacheAccess = this.connection.CreateCacheAccess(true);
                this.cacheAccess.Connect();
            }
        }
        /// <summary>
        /// SELECT statements go through the rewriting path. Everything else is sent as written with
        /// the statement's command type.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
        {
            bool flag = this.query.GetSelect() is EvdeFen.Sql.SqlSelectStatement;
            EvdeFen.Sql.IResultSet result;
            if (flag)
            {
                result = this.ExecuteSelect();
            }
            else
            {
                result = this.ExecuteDirect();
            }
            return result;
        }
        /// <summary>
        /// Registers the source table, query and results with the connection's ResultState before
        /// returning the results unchanged.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet ProcessResults(EvdeFen.Sql.IResultSet a)
        {
            a = base.ProcessResults(a);
            ResultState resultState = this.connection.GetSettings();
            resultState.Attach(this.GetSourceTable(), this.query, a);
            EvdeFen.Sql.IResultSet result = a;
            return result;
        }
        private EvdeFen.Sql.IResultSet ExecuteDirect()
        {
            EvdeFen.Sql.IResultSet results = this.GetAccess().ExecuteQuery(new EvdeFen.Sql.SQLQuery(this.query, this.commandType, null, null), this.parameters, this.behavior);
            return results;
        }
        /// <summary>
        /// Expands wildcards against the column map, rewrites functions, shortens column names and
        /// qualifies the schema, then runs the query with command type 1. The result statement is
        /// built from the expanded query, not the rewritten one, so its columns keep the names and
        /// aliases the caller wrote.
        /// </summary>
        private EvdeFen.Sql.IResultSet ExecuteSelect()
        {
            this.GetColumnMap();
            // Without any known table columns, wildcards cannot be expanded, so the query fails
            // before reaching the data access.
            if (this.tableColumns == null || this.tableColumns.GetCount2() == 0)
            {
                throw ErrorFactory.Create("ExecutionException", "Unable to get schema.", new object[0]);
            }
            this.expandedQuery = SqlWildcardExpander.ExpandParserWithTables(this.query, this.tableColumns, null);
            // Each rewrite step works on a clone when it changes anything, so expandedQuery and
            // this.query stay as they were.
            EvdeFen.Sql.SqlParser rewritten = JsonStatement.RewriteFunctions(this.expandedQuery, JsonStatement.FunctionResolver);
            rewritten = JsonStatement.NormalizeColumnNames(rewritten, this.cacheSettings.ColumnNameMaxSize, this.cacheSettings.ColumnNameIncludeVowels);
            rewritten = JsonStatement.QualifySchema(rewritten, this.connection.GetCacheSchema());
            EvdeFen.Sql.IResultSet results = this.GetAccess().ExecuteQuery(new EvdeFen.Sql.SQLQuery(rewritten, 1, null, null), this.parameters, this.behavior);
            EvdeFen.Sql.SqlStatement sqlStatement = this.BuildResultStatement((EvdeFen.Sql.SqlSelectStatement)this.expandedQuery.GetStatement(), results.GetMetadata());
            return new FormulaResultSet(results, sqlStatement, this.connection);
        }
        /// <summary>
        /// Builds a SELECT over the same tables with one column per selected column, pairing
        /// position i with result metadata b[i]. The counts must match, otherwise it throws
        /// "Invalid query". Ordinary columns then take their metadata from the results, and JSON
        /// formula columns are bound for evaluation.
        /// </summary>
        private EvdeFen.Sql.SqlStatement BuildResultStatement(EvdeFen.Sql.SqlSelectStatement a, EvdeFen.Sql.ColumnInfo[] b)
        {
            if (b != null && a != null && a.GetColumns() != null && b.Length != a.GetColumns().Size())
            {
                string[] array = new string[]
                {
                    this.query.GetOriginal()
                };
                throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", array);
            }
            EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
            sqlSelectStatement.SetTables(a.GetTables());
            sqlSelectStatement.SetColumns(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>());
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = a.GetColumns();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = sqlSelectStatement.GetColumns();
            int i = 0;
            int num = a.GetColumns().Size();
            while (i < num)
            {
                EvdeFen.Sql.ColumnInfo columnInfo = b[i];
                EvdeFen.Sql.SqlColumn sqlColumn = sqlCollection.Get(i);
                if (sqlColumn is EvdeFen.Sql.SqlGeneralColumn)
                {
                    EvdeFen.Sql.SqlTable table = sqlColumn.GetTable();
                    EvdeFen.Sql.SqlTable sqlTable = table;
                    // The table reference is rebuilt with the name GetResolvedTableName returns
                    // for the written name, used as both name and alias.
                    if (table != null)
                    {
                        string resolvedTableName = a.GetResolvedTableName(table.GetName());
                        sqlTable = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), resolvedTableName, resolvedTableName);
                    }
                    sqlColumn = new EvdeFen.Sql.SqlGeneralColumn(sqlTable, sqlColumn.GetColumnName(), sqlColumn.GetAlias());
                }
                else
                {
                    // Constants and operations were computed by the data access, so they become
                    // plain columns named by the result metadata.
                    if (sqlColumn is EvdeFen.Sql.SqlConstantColumn || sqlColumn is EvdeFen.Sql.SqlOperationColumn)
                    {
                        sqlColumn = new EvdeFen.Sql.SqlGeneralColumn((EvdeFen.Sql.SqlTable)null, columnInfo.GetColumnName(), columnInfo.GetColumnAlias());
                    }
                    else
                    {
                        // Subquery columns become plain columns named by the alias in the result
                        // metadata.
                        if (sqlColumn is EvdeFen.Sql.SqlSubQueryColumn)
                        {
                            sqlColumn = new EvdeFen.Sql.SqlGeneralColumn(columnInfo.GetColumnAlias());
                        }
                        else
                        {
                            if (sqlColumn is EvdeFen.Sql.SqlFormulaColumn)
                            {
                                // Formulas the resolver treats as server-side, which is every name
                                // outside JsonFunctions, were computed by the data access and
                                // become plain columns like constants. JSON_* formulas stay as
                                // formulas.
                                if (JsonStatement.FunctionResolver.IsServerSideFunction(null, (EvdeFen.Sql.SqlFormulaColumn)sqlColumn))
                                {
                                    sqlColumn = new EvdeFen.Sql.SqlGeneralColumn((EvdeFen.Sql.SqlTable)null, columnInfo.GetColumnName(), columnInfo.GetColumnAlias());
                                }
                                else
                                {
                                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameterList = ((EvdeFen.Sql.SqlFormulaColumn)sqlColumn).GetParameters();
                                    if (parameterList.Size() > 0)
                                    {
                                        // The first argument of a JSON formula is cast to a
                                        // general column and requalified with the resolved table
                                        // name, so the evaluator reads it from the right table.
                                        EvdeFen.Sql.SqlGeneralColumn sqlGeneralColumn = (EvdeFen.Sql.SqlGeneralColumn)parameterList.Get(0);
                                        string catalog = null;
                                        string schema = null;
                                        string text = null;
                                        EvdeFen.Sql.SqlTable table2 = sqlGeneralColumn.GetTable();
                                        if (table2 != null)
                                        {
                                            catalog = table2.GetCatalog();
                                            schema = table2.GetSchema();
                                            text = a.GetResolvedTableName(table2.GetName());
                                        }
                                        parameterList.Set(0, new EvdeFen.Sql.SqlGeneralColumn(new EvdeFen.Sql.SqlTable(catalog, schema, text), sqlGeneralColumn.GetColumnName(), sqlGeneralColumn.GetAlias()));
                                    }
                                }
                            }
                        }
                    }
                }
                columns.Add(sqlColumn);
                i++;
            }
            // Second pass: the binder is created only once the first formula column is met. It is
            // seeded with the JSON formulas collected from the whole new statement and visits that
            // statement before binding each formula column.
            SqlQueryBinder binder = null;
            int j = 0;
            int num2 = columns.Size();
            while (j < num2)
            {
                EvdeFen.Sql.ColumnInfo columnInfo = b[j];
                EvdeFen.Sql.SqlColumn sqlColumn2 = columns.Get(j);
                if (sqlColumn2 is EvdeFen.Sql.SqlFormulaColumn)
                {
                    if (binder == null)
                    {
                        JsonStatement.FormulaCollector collector = new JsonStatement.FormulaCollector(this.connection);
                        collector.CollectFormulas(sqlSelectStatement);
                        binder = new SqlQueryBinder(this.connection, collector, null, null, null, null);
                        binder.Visit((EvdeFen.Sql.SqlStatement)sqlSelectStatement);
                    }
                    binder.Visit(sqlColumn2);
                }
                else
                {
                    // Non-formula columns get metadata built from the result column at the same
                    // ordinal: table name and alias from the results, column name and alias from
                    // the rebuilt column.
                    sqlColumn2.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(EvdeFen.Sql.MetaInfo.CreateFrom(columnInfo.GetOrdinal(), columnInfo.GetTableName(), columnInfo.GetTableAlias(), sqlColumn2.GetColumnName(), sqlColumn2.GetAlias(), columnInfo)));
                }
                j++;
            }
            return sqlSelectStatement;
        }
        private EvdeFen.Sql.IDataAccess GetAccess()
        {
            // An external access always wins. Otherwise the cache access opened in
            // PrepareStatement is used, which is null before preparation.
            EvdeFen.Sql.IDataAccess result = (this.externalAccess == null) ? this.cacheAccess : this.externalAccess;
            return result;
        }
        private static EvdeFen.Sql.SqlParser RewriteFunctions(EvdeFen.Sql.SqlParser a, EvdeFen.Sql.IFunctionResolver b)
        {
            // Cloned first so the rewrite never changes the caller's parser.
            a = (EvdeFen.Sql.SqlParser)a.Clone();
            ColumnRewriter columnRewriter = new ColumnRewriter(b, a, false);
            columnRewriter.Modify(a);
            EvdeFen.Sql.SqlParser result = a;
            return result;
        }
        private static EvdeFen.Sql.SqlParser NormalizeColumnNames(EvdeFen.Sql.SqlParser a, int b, bool c)
        {
            // Only runs when a maximum name length is set or vowels are excluded. With a size of 0
            // and vowels included, the parser is returned as is, uncloned.
            if (b > 0 || !c)
            {
                a = (EvdeFen.Sql.SqlParser)a.Clone();
                ColumnNameNormalizer normalizer = new ColumnNameNormalizer();
                normalizer.SetMaxLength(b);
                normalizer.SetUseAliases(!c);
                normalizer.Modify(a);
            }
            return a;
        }
        private static EvdeFen.Sql.SqlParser QualifySchema(EvdeFen.Sql.SqlParser a, string b)
        {
            // With no cache schema the parser is returned uncloned; otherwise a clone is qualified
            // with that schema and no catalog.
            bool flag = !Utilities.IsNullOrEmpty(b);
            EvdeFen.Sql.SqlParser result;
            if (flag)
            {
                a = (EvdeFen.Sql.SqlParser)a.Clone();
                SchemaQualifier qualifier = new SchemaQualifier();
                qualifier.SetQualifyMode(7);
                qualifier.SetCatalog(null);
                qualifier.SetSchema(b);
                qualifier.Modify(a);
                result = a;
            }
            else
            {
                result = a;
            }
            return result;
        }
        /// <summary>
        /// Shared by all JsonStatement instances; it resolves and registers no functions and only
        /// classifies names as server-side or not.
        /// </summary>
        internal static readonly EvdeFen.Sql.IFunctionResolver FunctionResolver = new JsonStatement.JsonFunctionResolver();

        /// <summary>
        /// Names are compared ignoring case, both when deciding what is server-side and when
        /// collecting formulas.
        /// </summary>
        private static readonly string[] JsonFunctions = new string[]
        {
            "JSON_EXTRACT",
            "JSON_AVG",
            "JSON_COUNT",
            "JSON_MAX",
            "JSON_MIN",
            "JSON_SUM"
        };
        private CacheSettings cacheSettings;
        private EvdeFen.Sql.IDataAccess cacheAccess;
        private EvdeFen.Sql.IDataAccess externalAccess;
        private EvdeFen.Sql.SqlParser expandedQuery;
        private TypedHashtable<string, ColumnInfoCollection> tableColumns;
        /// <summary>
        /// Treats every formula outside JsonFunctions as server-side, so only JSON_* formulas are
        /// kept as formulas in result statements.
        /// </summary>
        private sealed class JsonFunctionResolver : EvdeFen.Sql.IFunctionResolver
        {
            public EvdeFen.Sql.IFunction ResolveFunction(EvdeFen.Sql.SqlFormulaColumn a)
            {
                return null;
            }
            public EvdeFen.Sql.IFunction GetRegisteredFunction(string a, int b)
            {
                return null;
            }
            public void Register(EvdeFen.Sql.IFunction a)
            {
            }
            public bool IsServerSideFunction(string a, EvdeFen.Sql.SqlFormulaColumn b)
            {
                // "json_sum" matches and returns false; "UPPER" matches nothing and returns true.
                for (int i = 0; i < JsonStatement.JsonFunctions.Length; i++)
                {
                    if (Utilities.EqualsIgnoreCase(b.GetColumnName(), JsonStatement.JsonFunctions[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Maps the lower-cased alias of each JSON_* formula column in a SELECT to a
        /// FormulaEvaluator, so the query binder can find the formula by column alias.
        /// </summary>
        internal sealed class FormulaCollector : FormulaCatalog
        {
            public FormulaCollector(ConnectionBase a)
            {
                this.connection = a;
                this.formulas = new TypedHashtable<string, EvdeFen.Sql.IFormula>();
            }
            public void CollectFormulas(EvdeFen.Sql.SqlSelectStatement a)
            {
                // Cleared on each call, so the catalog reflects only the latest statement. Two
                // JSON formulas with the same alias leave only the later one.
                this.formulas.Clear();
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = a.GetColumns();
                for (int i = 0; i < columns.Size(); i++)
                {
                    if (columns.Get(i) as EvdeFen.Sql.SqlFormulaColumn != null)
                    {
                        EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn = (EvdeFen.Sql.SqlFormulaColumn)columns.Get(i);
                        string columnName = sqlFormulaColumn.GetColumnName();
                        for (int j = 0; j < JsonStatement.JsonFunctions.Length; j++)
                        {
                            if (Utilities.EqualsIgnoreCase(columnName, JsonStatement.JsonFunctions[j]))
                            {
                                string key = Utilities.ToLowerInvariant(sqlFormulaColumn.GetAlias());
                                FormulaEvaluator evaluator = FormulaEvaluator.Create((IConnectionExt)this.connection, a, sqlFormulaColumn, a.GetTableName(), null, null);
                                this.formulas.SetItem(key, evaluator);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Aliases are matched in lower case, so "Total" finds a formula collected as "total";
            /// unknown aliases give null.
            /// </summary>
            public EvdeFen.Sql.IFormula GetFormula(string a)
            {
                string key = Utilities.ToLowerInvariant(a);
                bool flag = this.formulas.ContainsKey(key);
                EvdeFen.Sql.IFormula result;
                if (flag)
                {
                    result = this.formulas.GetItem(key);
                }
                else
                {
                    result = null;
                }
                return result;
            }
            /// <summary>
            /// This catalog supplies formulas only, so value lookups always return null.
            /// </summary>
            public EvdeFen.Sql.SqlValue GetSqlValue(string a)
            {
                return null;
            }
            private ConnectionBase connection;
            private TypedHashtable<string, EvdeFen.Sql.IFormula> formulas;
        }
    }
}
