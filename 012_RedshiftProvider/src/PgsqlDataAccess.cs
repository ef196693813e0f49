/*
 * Implements data access and batching over one RedshiftConnection2 that Connect opens and
 * Disconnect clears. Most operations first take it through GetOpenConnection, which throws when
 * nothing is open, and turn failures into DataConnectionException through ThrowDataAccessError.
 * Queries pass through RewriteProcedureCall, which turns SP, CALL and EXEC into "SELECT * FROM",
 * and then BuildSql. BuildSql can rewrite parameters into "$n" placeholders and caches the
 * ParameterRewriter under the caller's parser. PrepareQuery also caches a run QueryResultSet under
 * that parser, and ExecuteQuery and AddBatch use both caches to reorder parameters and reuse
 * prepared results. INSERT, UPDATE and DELETE batches are grouped into BatchResultBase objects
 * that ExecuteBatch runs in list order.
 */
using System;
using System.IO;
using EvdeFen.Sql;

namespace RedshiftProvider
{
    internal class PgsqlDataAccess : IDataAccess, IBatchOperationMgr
    {
        /// <summary>
        /// Counts accepted INSERT, UPDATE and DELETE additions across all batches. It must equal
        /// the sum of every batch's GetBatchCount, because ExecuteBatch sizes its result array by
        /// it.
        /// </summary>
        private int batchCount = 0; //batch update count;
        private IDataConnection dataConnection = null;
        private RedshiftConnection2 openConnection = null;
        /// <summary>
        /// Guards openConnection in Connect, Disconnect, Reset and GetOpenConnection; callers use
        /// the returned connection outside the lock.
        /// </summary>
        private Object syncRoot = new Object();
        private DbOption dbOption = null;

        private ObjectList2<BatchResultBase> batches = null;
        private SqlParserCache<QueryResultSet> preparedResults = new SqlParserCache<QueryResultSet>(1);
        private SqlParserCache<ParameterRewriter> parameterRewriters = new SqlParserCache<ParameterRewriter>(1);

        // Constructor
        public PgsqlDataAccess(IDataConnection connection)
        {
            dataConnection = connection;
        }

        /// <summary>
        /// originalQuery is the cache key, and queryToParse is the parser to render, which may be a
        /// rewritten procedure call.
        /// </summary>
        private string BuildSql(SqlParser originalQuery, SqlParser queryToParse, bool rewriteParameters)
        {
            SqlParser parser = queryToParse;
            SqlBuilder builder;
            if (rewriteParameters)
            {
                ParameterRewriter rewriter = new ParameterRewriter();
                PostgresSqlDialect dialect = new PostgresSqlDialect();
                bool quote = false;
                // A failed parse is retried with the Postgres dialect, and a second failure is
                // rethrown. In this path quoting stays off.
                if (parser.GetFailedParseException() != null)
                {
                    parser = SqlParser.Parse(parser.GetOriginal(), dialect);
                    if (parser.GetFailedParseException() != null)
                    {
                        throw parser.GetFailedParseException();
                    }
                }
                else
                {
                    // Quoting is enabled for every non-SELECT and for SELECTs that touch no system
                    // schema.
                    if (parser.GetStatementType() == StatementType.SELECT)
                    {
                        SqlQueryStatement select = parser.GetSelect();
                        quote = !ReferencesSystemSchema(select);
                    }
                    else
                    {
                        quote = true;
                    }
                }

                if (quote)
                {
                    dialect.EnableQuoting();
                }

                // When both parsers are the same object a clone is rewritten, so the caller's
                // parser, which is also the cache key, keeps its original expressions. A rewritten
                // or re-parsed parser is modified directly.
                SqlParser target = ReferenceEquals(originalQuery, queryToParse) ? (SqlParser)parser.Clone() : parser;
                parser = target;
                // This must precede Modify, or the LIMIT and OFFSET placeholders would not be
                // marked with type 16.
                rewriter.CaptureLimitOffset(parser.GetStatement());
                rewriter.Modify(parser);
                // The rewriter is stored under the caller's parser, because ExecuteQuery and
                // AddBatch look it up by that parser.
                parameterRewriters.PutForParser(originalQuery, rewriter);
                builder = SqlBuilder.CreateBuilder(dialect);
            }
            else
            {
                // Without parameter rewriting, the statement is rendered by the builder named
                // "PgSQL_Int" and no rewriter is cached.
                builder = SqlBuilder.CreateBuilder("PgSQL_Int");
            }

            builder.SetStatement(parser.GetStatement());
            string sql = builder.Build();
            return sql;
        }

        private bool ReferencesSystemSchema(SqlQueryStatement statement)
        {
            // A plain select is checked table by table, a union recurses into both sides, and any
            // other query form counts as false.
            if (statement is SqlSelectStatement)
            {
                foreach (SqlTable table in ((SqlSelectStatement)statement).GetTables())
                {
                    if (RedshiftConnection2.IsSystemSchema(table.GetSchema()))
                    {
                        return true;
                    }
                }
            }
            else if (statement is SqlSelectUnionStatement)
            {
                return ReferencesSystemSchema(((SqlSelectUnionStatement)statement).GetLeft()) || ReferencesSystemSchema(((SqlSelectUnionStatement)statement).GetRight());
            }

            return false;
        }

        protected internal RedshiftConnection2 GetOpenConnection()
        {
            lock (syncRoot)
            {
                if (openConnection == null)
                {
                    throw new DataConnectionException("PgsqlDataAccess", "The connection is not open.");
                }

                return openConnection;
            }
        }

        /// <summary>
        /// This always throws, so the fallback returns after the catch blocks below are reached
        /// only when no exception occurred.
        /// </summary>
        private void ThrowDataAccessError(Exception p)
        {
            throw new DataConnectionException("PgsqlDataAccess", ArchiveException.Q(p));
        }

        public DbOption GetDbOption()
        {
            // Built once on the first call and reused afterwards.
            if (dbOption == null)
            {
                dbOption = ConfigSource.U.Build();
            }
            return dbOption;
        }

        public bool GetAutoCommit()
        {
            RedshiftConnection2 connection = this.GetOpenConnection();
            try
            {
                return connection.IsSslEnabled();
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
            return false;
        }

        public void SetAutoCommit(bool b)
        {
            RedshiftConnection2 connection = this.GetOpenConnection();
            try
            {
                connection.OnAutoCommitChanged(b);
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
        }

        public void BeginTransaction()
        {
            RedshiftConnection2 connection = this.GetOpenConnection();
            try
            {
                connection.BeginTransaction();
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
        }

        public void CommitTransaction()
        {
            RedshiftConnection2 connection = this.GetOpenConnection();
            try
            {
                connection.CommitTransaction();
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
        }

        public void RollbackTransaction()
        {
            RedshiftConnection2 connection = this.GetOpenConnection();
            try
            {
                connection.RollbackTransaction();
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
        }

        public int GetIsolationLevel()
        {
            int level = -1;
            return level;
        }

        public void SetIsolationLevel(int l)
        {
            try
            {
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
        }

        public virtual string[] GetCatalogs()
        {
            RedshiftConnection2 connection = this.GetOpenConnection();
            try
            {
                return connection.GetCatalogNames();
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
            return new string[0];
        }

        public virtual SchemaInfo[] GetSchemas(String catalog)
        {
            RedshiftConnection2 connection = this.GetOpenConnection();
            try
            {
                return connection.GetSchemas();
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
            return new SchemaInfo[0];
        }

        public virtual TableInfo[] GetTables(String catalog, String schema, String table)
        {
            RedshiftConnection2 connection = this.GetOpenConnection();
            try
            {
                return connection.GetTables(schema, table, false);
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
            return new TableInfo[0];
        }

        public virtual TableInfo[] GetViews(String catalog, String schema, String view)
        {
            RedshiftConnection2 connection = this.GetOpenConnection();
            try
            {
                return connection.GetTables(schema, view, true);
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
            return new TableInfo[0];
        }

        public virtual ColumnInfo[] GetColumns(String catalog, String schema, String table)
        {
            RedshiftConnection2 connection = GetOpenConnection();
            try
            {
                // Schema and table are lowercased only for a system schema with a table name that
                // StringHelper.Ro rejects; other names pass through as given.
                if (RedshiftConnection2.IsSystemSchema(schema) && !StringHelper.Ro(table))
                {
                    schema = schema.ToLower();
                    table = table.ToLower();
                }
                return connection.GetColumns(schema, table, null, true, false);
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
            return new ColumnInfo[0];
        }

        public IndexInfo[] GetIndexes(String catalog, String schema, String index)
        {
            throw new DatabaseException("Get_indexes is not supported.");
        }

        public virtual SpInfo[] GetProcedures(String catalog, String schema, String procedure)
        {
            RedshiftConnection2 connection = GetOpenConnection();
            try
            {
                // Only the schema is lowercased here, and only for system schemas.
                if (RedshiftConnection2.IsSystemSchema(schema))
                {
                    schema = schema.ToLower();
                }
                return connection.GetStoredProcedures(schema, procedure, new AliasDictionary<SpInfo, SpParameterInfo[]>());
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
            return new SpInfo[0];
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            RedshiftConnection2 connection = GetOpenConnection();
            try
            {
                if (RedshiftConnection2.IsSystemSchema(schema))
                {
                    schema = schema.ToLower();
                }
                return connection.GetProcedureParameters(schema, procedure);
            }
            catch (Exception exception)
            {
                ThrowDataAccessError(exception);
            }
            return new SpParameterInfo[0];
        }

        private SqlParser RewriteProcedureCall(SQLQuery sqlQuery)
        {
            SqlParser SqlQuery = sqlQuery.GetQuery();
            // Command type 4 or an SP, CALL or EXEC statement enters the rewrite; anything else is
            // returned untouched.
            if ((sqlQuery.GetCommandType() == 4) || (SqlQuery.GetStatementType() == StatementType.SP) || (SqlQuery.GetStatementType() == StatementType.CALL) || (SqlQuery.GetStatementType() == StatementType.EXEC))
            {
                string str = SqlQuery.GetOriginal();
                // Original text for which StringHelper.Ro holds is returned unchanged rather than
                // rewritten.
                if (StringHelper.Ro(str))
                {
                    return SqlQuery;
                }
                StatementType type = SqlQuery.GetStatementType();
                // A CALL whose trimmed text does not start with uppercase "CALL", and a command
                // type 4 query of any other statement type, fall through to the exception.
                if (!((type == StatementType.CALL) && !str.Trim().StartsWith("CALL")))
                {
                    StatementType type2 = type;
                    switch (type2)
                    {
                        case StatementType.SP:
                        case StatementType.EXEC:
                        case StatementType.CALL:
                            {
                                // "EXECUTE" is replaced before "EXEC", so that no "UTE" is left
                                // behind. For example, "CALL f(1)" becomes "SELECT * FROM   f(1)".
                                str = str.Replace("EXECUTE", " ");
                                str = str.Replace("EXEC", " ");
                                str = str.Replace("CALL", " ");
                                str = "SELECT * FROM " + str;
                                return SqlParser.Parse(str, new PostgresSqlDialect());
                            }
                    }
                }
                throw new Exception("Unsupported syntax for function call. Please use a SELECT statement.");
            }
            return SqlQuery;
        }

        // SQLStatement Operations
        public IResultSet PrepareQuery(SQLQuery SQLQuery)
        {
            RedshiftConnection2 connection = this.GetOpenConnection();
            try
            {
                // The SQL is built with "$n" placeholders, which also caches the rewriter. The
                // result set is run and then cached under the caller's parser, so later executions
                // and batch additions can reuse it.
                SqlParser query = SQLQuery.GetQuery();
                SqlParser queryToParse = RewriteProcedureCall(SQLQuery);
                string SQL = this.BuildSql(query, queryToParse, true);
                bool flag = queryToParse.GetStatementType() == StatementType.SELECT;
                if (flag)
                {
                    // Loads OID type names only for SELECT statements, before the result set is
                    // run.
                    connection.LoadOidTypeNames(true);
                }
                QueryResultSet result = new QueryResultSet(SQL, flag, connection);
                result.Run();
                preparedResults.PutForParser(query, result);
                return result;
            }
            catch (Exception e)
            {
                ThrowDataAccessError(e);
            }
            return null;
        }

        public virtual IResultSet ExecuteQuery(SQLQuery SQLQuery, QueryParameterCollection ParameterCollection, int executeMode)
        {
            RedshiftConnection2 connection = GetOpenConnection();
            try
            {
                SqlParser query = SQLQuery.GetQuery();

                IResultSet pre = SQLQuery.GetPreparedResult();
                // A parameterized query without a prepared result reuses the cached one or
                // prepares it now, so it always runs the "$n" form of the SQL.
                if (pre == null && ParameterCollection != null && ParameterCollection.Size() > 0)
                {
                    pre = preparedResults.ContainsParser(query) ? preparedResults.GetForParser(query) : PrepareQuery(SQLQuery);
                }

                string sql;
                bool isSelect;
                if (pre == null)
                {
                    SqlParser queryToParse = RewriteProcedureCall(SQLQuery);
                    isSelect = queryToParse.GetStatementType() == StatementType.SELECT;
                    sql = queryToParse.GetOriginal();
                    // Without a prepared result the raw text is used, unless the parse succeeded
                    // and RedshiftConnection2.GetBoolProperty returns false; then it is rebuilt
                    // without parameter rewriting.
                    if (query.GetFailedParseException() == null && !RedshiftConnection2.GetBoolProperty(dataConnection, ""))
                    {
                        sql = this.BuildSql(query, queryToParse, false);
                    }
                }
                else
                {
                    isSelect = ((QueryResultSet)pre).IsSelect();
                    sql = ((QueryResultSet)pre).GetCommandText();
                }

                // Only parameters with direction 0 are sent. They go into a new collection, so the
                // caller's collection is left as it was.
                if (ParameterCollection != null && ParameterCollection.Size() > 0)
                {
                    QueryParameterCollection newCollection = new QueryParameterCollection();
                    foreach (QueryParameter parm in ParameterCollection)
                    {
                        if (parm.GetDirection() != 0) { continue; }
                        newCollection.Add(parm);
                    }
                    ParameterCollection = newCollection;
                }
                // Remapping runs after filtering, so placeholder positions index into the filtered
                // list.
                if (parameterRewriters.ContainsParser(query))
                {
                    ParameterCollection = parameterRewriters.GetForParser(query).RemapParameters(ParameterCollection);
                }
                // Non-SELECT statements are forced to mode 0, so the provider hand-off below
                // applies only to SELECTs.
                if (!isSelect)
                {
                    executeMode = 0;
                }
                if (isSelect)
                {
                    connection.LoadOidTypeNames(true);
                }
                // In modes 2 and 8 a registered provider takes over the whole execution; when none
                // is registered, execution falls through to the normal path.
                if (executeMode == 2 || executeMode == 8)
                {
                    ResultSetProvider provider = (ResultSetProvider)ConfigRegistry.Instance.Get(ConfigRegistry.RegistryKey.ResultSetProvider);
                    if (provider != null)
                    {
                        return provider.ln(query, connection, ParameterCollection, executeMode);
                    }
                }
                // The prepared result set is rebound with the new parameters and returned; the
                // same object serves every execution of that parser.
                if (pre is QueryResultSet)
                {
                    ((QueryResultSet)pre).BindParameters(ParameterCollection, executeMode, false, isSelect);
                    return pre;
                }

                return connection.CreateQuery(sql, ParameterCollection, executeMode, false, isSelect, isSelect);
            }
            catch (Exception ex)
            {
                this.ThrowDataAccessError(ex);
            }
            return null;
        }

        public void TestConnection()
        {
            RedshiftConnection2 connection = null;
            try
            {
                // A separate connection with mode 3 is used; it is never stored in openConnection,
                // and MarkSessionOk runs even if ResetSession throws.
                connection = new RedshiftConnection2(dataConnection.GetLogger(), dataConnection, 3);
                connection.ResetSession();
            }
            finally
            {
                if (connection != null)
                {
                    connection.MarkSessionOk();
                }
            }
        }

        public void Connect()
        {
            lock (syncRoot)
            {
                // A second Connect while one connection is open is rejected rather than replacing
                // it.
                if (openConnection != null)
                {
                    throw new DataConnectionException("PgsqlDataAccess", "The connection is already open.");
                }
                try
                {
                    // openConnection is assigned only after ResetSession succeeds. Only
                    // DataConnectionException is wrapped; other exceptions propagate as they are.
                    RedshiftConnection2 c = new RedshiftConnection2(dataConnection.GetLogger(), dataConnection, 0);
                    c.ResetSession();
                    openConnection = c;
                }
                catch (DataConnectionException e)
                {
                    ThrowDataAccessError(e);
                }
            }
        }

        public void Disconnect()
        {
            lock (syncRoot)
            {
                RedshiftConnection2 connection = openConnection;
                try
                {
                    // Calling Disconnect with nothing open does nothing; the finally block clears
                    // the field even when MarkSessionOk throws.
                    if (connection != null)
                    {
                        connection.MarkSessionOk();
                    }
                }
                catch (Exception e)
                {
                    ThrowDataAccessError(e);
                }
                finally
                {
                    openConnection = null;
                }
            }
        }

        public void Reset()
        {
            lock (syncRoot)
            {
                try
                {
                    // Flushes statements on any open connection and calls j() on both caches;
                    // pending batches are kept.
                    if (openConnection != null)
                    {
                        openConnection.FlushStatements();
                    }
                    preparedResults.j();
                    parameterRewriters.j();
                }
                catch (Exception e)
                {
                    ThrowDataAccessError(e);
                }
            }
        }

        public IDataAccess GetNext()
        {
            IDataAccess dataobj = null;
            return dataobj;
        }

        public virtual void AddBatch(SqlParser SQLQuery)
        {
            this.AddBatch(SQLQuery, null);
        }

        public virtual void AddBatch(SqlParser SQLQuery, QueryParameterCollection queryParameters)
        {
            // A statement that failed to parse is rethrown as it is, not wrapped.
            if (SQLQuery.failedParseException != null)
            {
                throw SQLQuery.failedParseException;
            }

            if (batches == null)
            {
                batches = new ObjectList2<BatchResultBase>();
            }

            BatchResultBase batch = null;
            // The first existing batch whose Matches accepts this statement is reused; otherwise a
            // new batch is created below.
            foreach (BatchResultBase candidate in batches)
            {
                if (candidate.Matches(SQLQuery))
                {
                    batch = candidate;
                    break;
                }
            }

            // The first parameterized addition of a statement prepares it with command type 1,
            // which caches a rewriter and a prepared result for later additions. This needs an
            // open connection.
            if (!parameterRewriters.ContainsParser(SQLQuery) && queryParameters != null && queryParameters.Size() > 0)
            {
                this.PrepareQuery(new SQLQuery(SQLQuery, 1));
            }

            StatementType statementType = SQLQuery.GetStatementType();
            // Parameters are put into "$n" order before the batch captures them.
            if (parameterRewriters.ContainsParser(SQLQuery))
            {
                queryParameters = ((ParameterRewriter)parameterRewriters.GetForParser(SQLQuery)).RemapParameters(queryParameters);
            }

            QueryResultSet prepared = null;
            if (preparedResults.ContainsParser(SQLQuery))
            {
                prepared = ((QueryResultSet)preparedResults.GetForParser(SQLQuery));
            }

            // Only INSERT, UPDATE and DELETE are captured and counted; other statement types are
            // dropped silently, though PrepareQuery may already have run for them.
            switch (statementType)
            {
                case StatementType.INSERT:
                    if (batch == null)
                    {
                        batch = new TypedRowBatch(SQLQuery);
                        batches.Add(batch);
                    }
                    batch.CaptureParameters(SQLQuery.GetInsert(), queryParameters);
                    batchCount++;
                    return;

                case StatementType.UPDATE:
                    if (batch == null)
                    {
                        batch = new DeleteBuilderBase(SQLQuery, prepared);
                        batches.Add(batch);
                    }
                    batch.CaptureParameters(SQLQuery.GetUpdate(), queryParameters);
                    batchCount++;
                    return;

                case StatementType.DELETE:
                    if (batch == null)
                    {
                        batch = DeleteBuilder.Create(SQLQuery, prepared);
                        batches.Add(batch);
                    }
                    batch.CaptureParameters(SQLQuery.GetDelete(), queryParameters);
                    batchCount++;
                    return;

                default:
                    break;
            }
        }

        public void ClearBatch()
        {
            if (batches != null)
            {
                batches.Clear();
            }
            // Both caches are cleared together with the batches, so the next addition prepares its
            // statement again.
            parameterRewriters.j();
            preparedResults.j();

            batchCount = 0;
        }

        public virtual int[] ExecuteBatch()
        {
            RedshiftConnection2 connection = GetOpenConnection();

            int j = 0;
            int[] ret;

            // Returns an empty array if no batch was ever added; after ClearBatch the list exists
            // but batchCount is 0, which also gives an empty array.
            if (batches == null)
            {
                return new int[0];
            }

            ret = new int[batchCount];
            // Results are laid out batch by batch, not in call order. Additions A, B, A fill one A
            // batch of 2 and one B batch of 1, giving [A0, A1, B0]. An exception from Execute
            // propagates unwrapped and stops later batches.
            foreach (BatchResultBase batch in batches)
            {
                batch.Execute(connection);
                int c = batch.GetBatchCount();
                for (int k = 0; k < c; ++k)
                {
                    ret[j + k] = batch.GetRowCount(k);
                }
                j += c;
            }
            return ret;
        }

        public int GetBatchAffectedRows(int rowNum)
        {
            if (batches == null)
            {
                return 0;
            }

            // Uses the same batch-by-batch indexing as ExecuteBatch: with batch counts [2, 1],
            // rowNum 2 skips 2 and reads index 0 of the second batch. Out-of-range numbers give 0.
            if (rowNum > -1 && rowNum < batchCount)
            {
                for (int i = 0; i < batches.j(); ++i)
                {
                    BatchResultBase client = batches.cY(i);

                    if (rowNum < client.GetBatchCount())
                    {
                        return client.GetRowCount(rowNum);
                    }
                    else
                    {
                        rowNum -= client.GetBatchCount();
                    }
                }
            }
            return 0;
        }

        public Exception GetBatchError(int rowNum)
        {
            // Uses the same indexing as GetBatchAffectedRows; an out-of-range number, or no
            // batches at all, gives null.
            if (batches != null && rowNum > -1 && rowNum < batchCount)
            {
                for (int i = 0; i < batches.j(); ++i)
                {
                    if (rowNum < batches.cY(i).GetBatchCount())
                    {
                        return batches.cY(i).GetError(rowNum);
                    }
                    else
                    {
                        rowNum -= batches.cY(i).GetBatchCount();
                    }
                }
            }
            return null;
        }

        public int GetBatchCount()
        {
            return batchCount;
        }
    }
}
