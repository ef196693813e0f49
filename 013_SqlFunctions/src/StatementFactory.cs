/*
 * Turns a command's SQL text and command type into an executable statement object. CreateField
 * first doubles backslashes when the connection's EscapedSQL flag is off. It then parses the text
 * into one or more statements, wrapping several in a batch, while stored procedure commands get
 * their own statement type. CreateExecutor picks an executor class for one parsed statement from
 * an ordered chain of checks in which the first match wins. It attaches the connection, parser and
 * command type, and may refresh the executor's table. Static helpers recognise system-table,
 * cache-table, temp-table and scope-identity statements.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class StatementFactory : IFieldFactory
    {
        /// <summary>
        /// Parses a Sql String and creates the statement for it
        /// </summary>
        /// <param name="dbService">The Connection</param>
        /// <param name="cmdType">The command type</param>
        /// <param name="Statement"></param>
        /// <returns></returns>
        public DataStatementBase CreateField(ConnectionBase dbService, int cmdType, string Statement)
        {
            DataStatementBase be = null;
            bool passthrough = dbService.GetQueryPassthrough();
            // The flag defaults to true; when off, each backslash is doubled, so a\b becomes a\\b.
            // A null statement skips this step.
            if ((!dbService.GetFlag("EscapedSQL", true)) && (Statement != null))
            {
                // command context does not use single \ to show escape sequences, so need to add an additional backslash...
                TextBuilder builder = new TextBuilder();
                for (int i = 0; i < Statement.Length; i++)
                {
                    char c = Statement[i];
                    if (c == '\\')
                    {
                        builder.Append('\\');
                    }

                    builder.Append(c);
                }

                Statement = builder.ToString();
            }

            SqlParser sqlp = null;
            Dialect dialect = dbService.GetDialect();
            if (cmdType == 1)
            {
                // SQL Statement...
                SqlParser[] parsers;
                // Offline with SQL parsing disabled in configuration, the whole text becomes one
                // unparsed statement instead of being split.
                if (dbService.IsOffline() && !ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.ParseSql, true))
                {
                    parsers = new SqlParser[] { new SqlParser(Statement, null, StatementType.UNPARSED) };
                }
                else
                {
                    parsers = SqlParser.ParseAll(Statement, dialect);
                }

                // If ParseAll returns no parsers, be stays null and the exception below is thrown.
                if (parsers.Length == 1)
                {
                    sqlp = parsers[0];
                    be = CreateExecutor(dbService, parsers[0]);
                }
                else if (parsers.Length > 1)
                {
                    // For a batch, the first statement's parser is the one assigned to be.query
                    // below.
                    sqlp = parsers[0];
                    DataStatementBase[] statements = new DataStatementBase[parsers.Length];
                    for (int i = 0; i < statements.Length; i++)
                    {
                        statements[i] = CreateExecutor(dbService, parsers[i]);
                    }

                    // Each member executor comes from CreateExecutor, so each carries its own
                    // connection, parser and command type.
                    be = new StatementBatch2(dbService, statements);
                }
            }
            else if (cmdType == 4)
            {
                be = new StoredProcedureStatement();
                // Trimmed text of at least three characters wrapped in braces, e.g. "{ call p(1)
                // }", is parsed as a normal statement after the braces are stripped.
                if (Statement != null && Statement.Trim().Length > 2 && (Statement.Trim().StartsWith("{") && Statement.Trim().EndsWith("}")))
                {
                    string trimmed = Statement.Trim();
                    string inner = StringSlicer.Slice(trimmed, 1, trimmed.Length - 1).Trim();
                    sqlp = SqlParser.Parse(inner, dialect);
                }
                else
                {
                    // Otherwise the raw text is kept, unparsed, as a stored procedure statement.
                    sqlp = new SqlParser(Statement, null, StatementType.SP);
                }
            }

            // Command types other than 1 and 4, or type-1 text that yields no parsers, arrive here
            // with be still null.
            if (be == null)
            {
                throw ErrorFactory.CreateException("EvdeFenStatement", ("Invalid statement for the command type specified. " + Statement));
            }

            // A stored parse failure is tolerated for passthrough or offline connections,
            // passthrough statements and stored procedures; otherwise it is thrown here.
            bool skipCheck = passthrough || dbService.IsOffline() || (sqlp.GetStatement() is SqlPassThroughStatement);
            if (!skipCheck)
            {
                if ((sqlp != null) && (sqlp.GetFailedParseException() != null) && (sqlp.GetStatementType() != StatementType.SP))
                {
                    throw sqlp.GetFailedParseException();
                }
            }

            // These assignments overwrite what CreateExecutor set, so a batch gets the first
            // parser and the caller's command type.
            be.connection = dbService;
            be.query = sqlp;
            be.commandType = cmdType;
            return be;
        }

        public DataStatementBase CreateExecutor(ConnectionBase dbService, SqlParser p)
        {
            bool passthrough = dbService.GetQueryPassthrough();
            // The allowupdategrams flag defaults to false.
            bool allowUpdategrams = dbService.GetFlag("allowupdategrams", false);
            DataStatementBase executor = null;
            // Order matters: the first matching condition picks the executor. Special commands and
            // known system tables are therefore handled before the passthrough flag, and
            // passthrough wins over cache, temp and ordinary select or DML handling.
            if (allowUpdategrams && p.GetXml() != null)
            {
                executor = new UpdategramCommand();
            }
            else if (p.GetCommit() != null)
            {
                executor = new NoOpCommand();
            }
            else if (p.GetReplicate() != null)
            {
                executor = new CacheReplicator();
            }
            else if (p.GetKill() != null)
            {
                executor = new KillCommand();
            }
            else if (p.GetMetaQuery() != null)
            {
                executor = new MetaQueryProvider();
            }
            else if (p.GetMemoryQuery() != null)
            {
                executor = new MemoryQueryExecutor();
            }
            else if (p.GetLoadMemoryQuery() != null)
            {
                executor = new MemoryCacheLoader();
            }
            else if (p.GetReset() != null)
            {
                executor = new ResetCommand();
            }
            else if (IsSystemTableQuery(dbService, p))
            {
                executor = new DataAccessTableResult();
            }
            else if (passthrough)
            {
                // no need to do any analyzing or caching if provider supports sql catalog
                executor = new JsonStatement();
            }
            else if (IsCacheTableStatement(p))
            {
                executor = new CacheInsertCommand();
            }
            else if (IsTempTableStatement(p))
            {
                executor = new LastResultInfoPlan();
            }
            else if (p.GetCache() != null)
            {
                executor = new CacheQueryHandler();
            }
            else if (p.GetCheckCache() != null)
            {
                executor = new CheckCacheCommand();
            }
            else if (p.GetSelectInto() != null)
            {
                executor = new SelectIntoCommand();
            }
            else if (p.GetSelect() != null)
            {
                // Among selects the order is: FROM LAST, then a scope identity query, then the
                // dual table when IncludeDualTable is on, else the ordinary result.
                if (p.GetSelect().GetFromLast())
                {
                    // scope identity queries, needed for *last* functions on other provider models...
                    executor = new LastResultFilterPlan();
                }
                else if (IsScopeIdentityQuery(p, p.GetSelect().GetTableName()))
                {
                    executor = new SelectVisitorPlan();
                }
                else if ((dbService.GetFlag("IncludeDualTable", false)) && (p.GetSelect().GetTableName().ToLower().Equals("dual")))
                {
                    executor = new TableResultBase();
                }
                else
                {
                    executor = new SelectQueryResult();
                }
            }
            else if (p.GetUpdate() != null)
            {
                executor = new UpdateOperation();
            }
            else if (p.GetInsert() != null)
            {
                executor = new InsertCommand2();
            }
            else if (p.GetDelete() != null)
            {
                executor = new DeleteOperation();
            }
            else if (p.GetUpsert() != null)
            {
                executor = new BulkUpsertPlan();
            }
            else if (p.GetMerge() != null)
            {
                executor = new FallbackQueryPlan();
            }
            else if (p.GetExec() != null)
            {
                executor = new ExecStatement();
            }
            else if (p.GetGetDeleted() != null)
            {
                executor = new DirectQueryPlan();
            }
            else if (p.GetCreateTable() != null)
            {
                executor = new SelectQueryPlan();
            }
            else if (p.GetDrop() != null)
            {
                executor = new SystemTablesPlan();
            }
            else if (p.GetAlterTable() != null)
            {
                executor = new SystemTablesAltPlan();
            }
            else if (p.GetGetDeleted() != null)
            {
                executor = new DirectQueryPlan();
            }
            else if (dbService.GetFlag("autocache", false))
            {
                // The autocache flag, default false, only affects statements that matched none of
                // the kinds above.
                executor = new CacheQueryHandler();
            }
            else if (p.IsStoredProcedure())
            {
                // if using document api, it goes here...
                executor = new StoredProcedureStatement();
            }
            else if ((dbService.IsOffline()) || (p.GetStatement() is SqlPassThroughStatement))
            {
                // pass through statements...
                executor = new PassThroughPlan();
            }

            // With no match, the parser's stored parse error is thrown if there is one; otherwise
            // a generic error naming the original text is thrown.
            if (executor == null)
            {
                if (p.failedParseException != null)
                {
                    throw p.failedParseException;
                }

                throw ErrorFactory.CreateException("EvdeFenStatement", ("Invalid statement for the command type specified. " + p.GetOriginal()));
            }

            executor.SetConnection(dbService);
            executor.SetQuery(p);
            // Every executor built here gets command type 1, whatever type CreateField received.
            executor.SetCommandType(1);
            // RefreshTable runs when connected, or when the 2 bit of GetFetchSize is clear; an
            // unconnected executor with that bit set is returned without refreshing.
            if (dbService.IsConnected() || ((executor.GetFetchSize() & 2) == 0))
            {
                executor.RefreshTable();
            }

            return executor;
        }

        /// <summary>
        /// Checks to see of a Select is querying a system table
        /// </summary>
        /// <param name="dbService"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        private static bool IsSystemTableQuery(ConnectionBase dbService, SqlParser p)
        {
            // check to see if system table, if so then do not wrap...
            string tableName;
            // Only selects are checked; the name is lower-cased, must start with "sys_", and must
            // be known to SqlMetadataHelper.
            if (p.GetSelect() != null)
            {
                tableName = p.GetSelect().GetTableName();
                if (!Utilities.IsNullOrEmpty(tableName))
                {
                    tableName = tableName.ToLower();
                    if (tableName.StartsWith("sys_"))
                    {
                        return SqlMetadataHelper.IsKnownSystemTable(tableName);
                    }
                }
            }

            return false;
        }

        private static bool IsScopeIdentityQuery(SqlParser parser, string tableName)
        {
            // True only for a select with an empty, not null, table name and exactly one formula
            // column named SCOPE_IDENTITY in any case, e.g. SELECT SCOPE_IDENTITY().
            return (((tableName != null) && (tableName.Equals("") && (parser.GetSelect() != null) && (parser.GetSelect().GetColumns().Size() == 1) && (parser.GetSelect().GetColumns().Get(0) is SqlFormulaColumn) && (parser.GetSelect().GetColumns().Get(0).GetColumnName().ToUpper().Equals("SCOPE_IDENTITY")))));
        }

        private static bool IsCacheTableStatement(SqlParser p)
        {
            if (p.GetStatement() == null)
            {
                return false;
            }
            else
            {
                string n = p.GetStatement().GetTableName();
                // Uses the table name of any statement kind; a missing statement or null name
                // gives false.
                return ((n != null) && (EvdeFen.Sql.SqlUtilities.IsCacheTable(n)));
            }
        }

        private static bool IsTempTableStatement(SqlParser p)
        {
            if (p.GetStatement() == null)
            {
                return false;
            }
            else
            {
                string n = p.GetStatement().GetTableName();
                // Same shape as IsCacheTableStatement, but tests for a temp table name.
                return ((n != null) && EvdeFen.Sql.SqlUtilities.IsTempTable(n));
            }
        }
    }
}
