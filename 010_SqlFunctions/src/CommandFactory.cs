/*
 * Turns a command text and a numeric command type into an executable DataQueryBase. CreateCommand
 * may double backslashes first. It then splits the text into one or more SqlParser statements, or
 * keeps it whole as an unparsed statement, and passes each to CreateParsedCommand.
 * CreateParsedCommand picks a concrete statement class by testing the parsed statement against a
 * fixed, ordered list of checks. Several statements become a CompositeStatement, unless the
 * connection passes queries through and supports multistatements. Both methods attach the
 * connection and the parser to the command before returning it.
 */
using System;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class CommandFactory : IRecordFinder
    {
        public DataQueryBase CreateCommand(DataConnection connection, int commandType, string commandText)
        {
            DataQueryBase command = null;
            
            bool offline = connection.IsOffline();
            // When the EscapedSQL property is false (it defaults to true), every backslash is
            // doubled and all other characters are copied unchanged, so the text a\b becomes a\\b
            // before parsing; null text skips this step.
            bool escapedSql = connection.GetBoolProperty("EscapedSQL", true);
            if (!escapedSql && commandText != null) {
                SqlTextBuilder builder = new SqlTextBuilder();
                for (int i = 0; i < commandText.Length; i++) {
                    char ch = commandText[i];
                    if (ch == '\\') {
                        builder.Append('\\');
                    }
                    builder.Append(ch);
                }
                commandText = builder.ToString();
            }

            SqlParser parser = null;
            Dialect dialect = connection.GetDialect();
            // Command type 1 parses the text with the connection's dialect and can yield several
            // statements.
            if (commandType == 1) {
                SqlParser[] parsers = null;
                // In passthrough mode with the ParseSql option turned off (it defaults to on), the
                // whole text becomes one UNPARSED parser and is not split.
                if (connection.IsQueryPassthrough() && !connection.GetBoolOption(EvdeFen.Sql.DbOptions.ParseSql, true)) {
                    SqlParser[] single = new SqlParser[1];
                    single[0] = new SqlParser(commandText, null, StatementType.UNPARSED);
                    parsers = single;
                }
                else {
                    parsers = SqlParser.ParseAll(commandText, dialect);
                }

                // A single statement gets its own command; an empty parser array leaves command
                // null, which is rejected by the exception below.
                if (parsers.Length == 1) {
                    parser = parsers[0];
                    command = CreateParsedCommand(connection, parsers[0]);
                }
                else if (parsers.Length > 1) {
                    // With several statements, a multistatement-capable passthrough connection
                    // receives the whole text as one unparsed statement; otherwise each statement
                    // gets its own command inside a CompositeStatement, and the first parser is
                    // kept as the composite's parser.
                    if (connection.IsConnectionPropertySupported("multistatements") && connection.IsQueryPassthrough()) {
                        parser = new SqlParser(commandText, null, StatementType.UNPARSED);
                        command = CreateParsedCommand(connection, parser);
                    }
                    else {
                        parser = parsers[0];
                        DataQueryBase[] commands = new DataQueryBase[parsers.Length];
                        for (int i = 0; i < commands.Length; i++) {
                            commands[i] = CreateParsedCommand(connection, parsers[i]);
                        }
                        command = new CompositeStatement(connection, commands);
                    }
                }
            }
            else if (commandType == 4) {
                command = new StoredProcedureStatement();
                // Trimmed text such as "{ call p }" must be longer than two characters and wrapped
                // in braces; the substring from index 1 to length minus 1 is trimmed and parsed
                // with the dialect, and any other text gets an SP-typed parser that is built
                // without parsing.
                if (commandText != null && commandText.Trim().Length > 2 && commandText.Trim().StartsWith("{") && commandText.Trim().EndsWith("}")) {
                    String trimmedText = commandText.Trim();
                    String inner = StringUtil2.Substring(trimmedText, 1, trimmedText.Length - 1).Trim();
                    parser = SqlParser.Parse(inner, dialect);
                }
                else {
                    parser = new SqlParser(commandText, null, StatementType.SP);
                }
            }
            // Reached for any other command type, or when parsing produced no statements.
            if (command == null) {
                throw ErrorFactory.CreateException("EvdeFenStatement", "Invalid statement for the command type specified. " + commandText);
            }
            // A stored parse failure is thrown only when the connection is online, not in
            // passthrough, and the statement is not a pass-through statement; SP-typed parsers are
            // exempt from this check.
            if (!(offline || connection.IsQueryPassthrough() || parser.GetStatement() is EvdeFen.Sql.SqlPassThroughStatement)) {
                if (parser != null && parser.GetFailedParseException() != null && parser.GetStatementType() != StatementType.SP) {
                    throw parser.GetFailedParseException();
                }
            }
            // For a composite command this attaches the composite itself and stores the first
            // statement's parser on it.
            command.Attach(connection);
            command.parser = parser;
            command.fetchSize = commandType;
            return command;
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins, so moving a branch changes
        /// which class handles a statement that matches several tests. For example, a SELECT from a
        /// recognised sys_ table gets SqlMetadataSelect even when the connection is offline. Any
        /// other statement that reaches the offline check gets CacheQueryStatement before the
        /// cache, temp, select or DML checks are tried.
        /// </summary>
        public DataQueryBase CreateParsedCommand(DataConnection connection, SqlParser parser)
        {
            bool offline = connection.IsOffline();
            bool allowUpdategrams = connection.GetBoolProperty("allowupdategrams", false);

            DataQueryBase command = null;

            // Updategram handling applies only when the allowupdategrams property is true (it
            // defaults to false) and the parser found XML content.
            if (allowUpdategrams && parser.GetXml() != null) {
                command = new MultiSyncStatement();
            }
            else if (parser.GetCommit() != null) {
                command = new NoOpSyncStatement();
            }
            else if (parser.GetReplicate() != null) {
                command = new ReplicateCommand();
            }
            else if (parser.GetKill() != null) {
                command = new KillQueryStatement();
            }
            else if (parser.GetMetaQuery() != null) {
                command = new MetaSchemaQuery();
            }
            else if (parser.GetMemoryQuery() != null) {
                command = new MemoryQueryStatement();
            }
            else if (parser.GetLoadMemoryQuery() != null) {
                command = new LoadMemoryStatement();
            }
            else if (parser.GetReset() != null) {
                command = new ResetStatement();
            }
            else if (IsSystemTableQuery(connection, parser)) {
                command = new SqlMetadataSelect();
            }
            else if (offline) {
                command = new CacheQueryStatement();
            }
            else if (IsCacheTableStatement(parser)) {
                command = new CacheTableStatement();
            }
            else if (IsTempTableStatement(parser)) {
                command = new InsertStatementProcessor();
            }
            else if (parser.GetCache() != null) {
                command = new CacheStatementExecutor();
            }
            else if (parser.GetCheckCache() != null) {
                command = new CheckCacheStatement();
            }
            else if (parser.GetSelectInto() != null) {
                command = new SelectIntoExporter();
            }
            else if (parser.GetSelect() != null) {
                // The SELECT cases are tested in this order: FROM LAST, then a lone SCOPE_IDENTITY
                // call with an empty table name, then a table named dual (compared
                // case-insensitively) when IncludeDualTable is set, and finally the general
                // rewriter.
                if (parser.GetSelect().GetFromLast()) {
                    command = new SelectFromLastProcessor();
                }
                else if (IsScopeIdentityQuery(parser, parser.GetSelect().GetTableName())) {
                    command = new EmptyResultProcessor();
                }
                else if (connection.GetBoolProperty("IncludeDualTable", false) && parser.GetSelect().GetTableName().ToLower().Equals("dual")) {
                    command = new SelectTableBase();
                }
                else {
                    command = new SelectQueryRewriter();
                }
            }
            else if (parser.GetUpdate() != null) {
                command = new UpdateCommand();
            }
            else if (parser.GetInsert() != null) {
                command = new TableInsertCommand();
            }
            else if (parser.GetDelete() != null) {
                command = new DeleteStatementProcessor();
            }
            else if (parser.GetUpsert() != null) {
                command = new UpsertStatementProcessor();
            }
            else if (parser.GetMerge() != null) {
                command = new ValueQueryProcessor();
            }
            else if (parser.GetExec() != null) {
                command = new ExecProcedureStatement();
            }
            else if (parser.GetGetDeleted() != null) {
                command = new KeyColumnSelectProcessor();
            }
            else if (parser.GetCreateTable() != null) {
                command = new CreateTableProcessor();
            }
            else if (parser.GetDrop() != null) {
                // A drop whose target type is LOCAL VIEW, compared case-insensitively, goes to the
                // view processor; every other drop target goes to DropTableProcessor.
                SqlDropStatement drop = parser.GetDrop();
                if (StringUtil.EqualsIgnoreCase(drop.DropTargetType(), "LOCAL VIEW")) {
                    command = new UpdateViewProcessor();
                }
                else {
                    command = new DropTableProcessor();
                }
            }
            else if (parser.GetAlterTable() != null) {
                command = new AlterTableProcessor();
            }
            else if (connection.GetBoolProperty("autocache", false)) {
                command = new CacheStatementExecutor();
            }
            else if (parser.IsStoredProcedure()) {
                command = new StoredProcedureStatement();
            }
            else if (parser.GetCreateView() != null || parser.GetAlterView() != null) {
                command = new UpdateViewProcessor();
            }
            else if (connection.IsQueryPassthrough() || parser.GetStatement() is EvdeFen.Sql.SqlPassThroughStatement) {
                command = new PassThroughProcessor();
            }
            
            // When no branch matched, the parser's own failure exception is preferred; otherwise a
            // generic error quoting the original text is thrown.
            if (command == null) {
                if (parser.failedParseException != null) {
                    throw parser.failedParseException;
                }
                throw ErrorFactory.CreateException("EvdeFenStatement", "Invalid statement for the command type specified. " + parser.GetOriginal());
            }
            command.Attach(connection);
            command.SetParser(parser);
            // Commands built here always get a fetch size of 1.
            command.SetFetchSize(1);

            // Table resolution runs when the connection's GetState is true, or when the value 2
            // bit of GetMaxRetries is clear.
            if (connection.GetState() || (command.GetMaxRetries() & 2) == 0) {
                command.ResolveTable();
            }
            return command;
        }

        /// <summary>
        /// Only a SELECT with a non-empty table name is considered. Its name is lowercased, and the
        /// system-table lookup runs only when the name starts with sys_. For example, SYS_Tables is
        /// checked as sys_tables, while orders returns false without any lookup.
        /// </summary>
        private static bool IsSystemTableQuery(DataConnection connection, SqlParser parser)
        {
            if (parser.GetSelect() != null) {
                string tableName = parser.GetSelect().GetTableName();
                if (!StringUtil.IsNullOrEmpty(tableName)) {
                    tableName = tableName.ToLower();
                    if (StringUtil.StartsWith(tableName, "sys_", true)) {
                        return SqlSchemaHelper.IsSystemTableName(tableName);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only for a SELECT with an empty but not null table name and exactly one formula
        /// column whose uppercased name is SCOPE_IDENTITY, as in SELECT scope_identity().
        /// </summary>
        private static bool IsScopeIdentityQuery(SqlParser parser, string tableName)
        {
            return tableName != null && tableName.Equals("") && parser.GetSelect() != null
                && parser.GetSelect().GetColumns().Size() == 1
                && parser.GetSelect().GetColumns().Get(0) is SqlFormulaColumn
                && parser.GetSelect().GetColumns().Get(0).GetColumnName().ToUpper().Equals("SCOPE_IDENTITY");
        }

        /// <summary>
        /// A null statement or a null table name gives false here and in IsTempTableStatement
        /// below, so the dispatcher falls through to the next check.
        /// </summary>
        private static bool IsCacheTableStatement(SqlParser parser)
        {
            if (parser.GetStatement() == null) {
                return false;
            }
            string tableName = parser.GetStatement().GetTableName();
            return tableName != null && SqlUtilities.IsCacheTable(tableName);
        }

        private static bool IsTempTableStatement(SqlParser parser)
        {
            if (parser.GetStatement() == null) {
                return false;
            }
            string tableName = parser.GetStatement().GetTableName();
            return tableName != null && SqlUtilities.IsTempTable(tableName);
        }
    }
}
