/*
 * Runs a parsed SQL statement through the IDataAccess from Connection.CreateCacheAccess and hands
 * the result to a subclass's HandleResult. Build is the entry point. Initialize pulls the
 * connection, parsed query and parameters out of the ISchemaEditor context, and OnBeforeExecute
 * gives subclasses a hook. ProcessTables then loads column metadata for each referenced table that
 * TableHelper does not report as existing, and the statement runs. HandleResult either streams the
 * rows into the context's input row or records the affected-row count. ProviderOptionsBase
 * separately holds a connection and chooses a DbOptionBuilder by provider name, falling back to
 * ProviderConfiguration.OptionBuilder.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class ProviderOptionsBase : IProviderOptionsExtension, ISupportConnection
    {
        private IDataConnection connection = null;
        /// <summary>
        /// Null until SetConnection runs. If GetOptionBuilder is called earlier while
        /// GetProviderName returns a non-null name, ContainsKey is called on null.
        /// </summary>
        TypedHashtable<string, DbOptionBuilder> builders;

        /// <summary>
        /// Initialization tasks to be done by IProviderOptionsExtension derived classes.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Returns the name used to look up the option builder.
        /// </summary>
        protected internal abstract string GetProviderName();

        /// <summary> Set the connection property in IProviderOptionsExtension interface. </summary>
        public void SetConnection(IDataConnection connection)
        {
            // Each call replaces builders with a new empty table, so any builders held for an
            // earlier connection are dropped.
            this.connection = connection;
            builders = new TypedHashtable<string, DbOptionBuilder>();
        }

        /// <summary> Returns the connection in IProviderOptionsExtension interface </summary>
        public IDataConnection GetConnection()
        {
            return connection;
        }
        
        public IDataConnection GetDataConnection()
        {
            return connection;
        }

        /// <summary>
        /// Reads the option through whichever builder GetOptionBuilder chooses, so the answer also
        /// depends on what GetProviderName returns.
        /// </summary>
        public object GetConfig(DbOptions option)
        {
            object value = GetOptionBuilder().GetConfigAsObject(option);
            return value;
        }

        protected internal DbOptionBuilder GetOptionBuilder()
        {
            string name = GetProviderName();
            
            // A null provider name skips the lookup and goes straight to the shared
            // ProviderConfiguration.OptionBuilder, and so does a name with no entry.
            if ((name != null) && builders.ContainsKey(name))
            {
                return builders.GetItem(name);
            }
            else
            {
                return ProviderConfiguration.OptionBuilder;
            }
        }
    }

    internal abstract class QueryExecutionBase : IQueryBuilder
    {
        protected internal ISchemaEditor CommandContext;
        protected internal ConnectionBase Connection;
        protected internal SqlParser Parser;
        protected internal QueryParameterCollection Parameters;
        protected internal IDataAccess DataAccess;
        protected internal ScriptedConnection MetadataReader;

        protected internal abstract void HandleResult(IResultSet rs);

        public string GetName()
        {
            string packet = null;
            return packet;
        }

        /// <summary>
        /// ProcessTables uses Parser, DataAccess, MetadataReader and Connection, all of which
        /// Initialize sets, so Initialize must run first. OnBeforeExecute sits between them, so an
        /// override sees those fields filled before any metadata is loaded.
        /// </summary>
        public void Build(ISchemaEditor inputs)
        {
            Initialize(inputs);

            OnBeforeExecute();

            ProcessTables();

            IResultSet rs = null;
            try
            {
                SQLQuery s = new SQLQuery(Parser, 1);
                rs = DataAccess.ExecuteQuery(s, Parameters, 0);
                HandleResult(rs);
            }
            catch (Exception x) {
                // A failure while running the statement or inside HandleResult is rethrown as a
                // DetailedException tagged Core, with the original kept as its inner exception.
                throw new DetailedException("Core", Utilities.GetExceptionMessage(x), x);
            }
            finally
            {
                // rs is closed whether HandleResult succeeds or fails. A failure while closing is
                // swallowed, so it cannot replace the exception from the try block.
                if (rs != null)
                {
                    try {
                        rs.Close();
                    }
                    catch (Exception) {
                        // ignore
                    }
                }
            }
        }

        protected internal virtual void OnBeforeExecute()
        {
        }

        /// <summary> Copies Input Parameters to the Class </summary>
        protected internal void Initialize(ISchemaEditor inputs)
        {
            CommandContext = inputs;
            // These casts run outside the try block, so a context entry of the wrong type throws
            // InvalidCastException unwrapped; only the CreateCacheAccess failure below becomes a
            // DetailedException.
            Connection = (ConnectionBase)inputs.GetContextObject("connection");
            Parser = (SqlParser)inputs.GetContextObject("query");
            Parameters = (QueryParameterCollection)inputs.GetContextObject("parameters");

            MetadataReader = new ScriptedConnection(Connection, null);
            try
            {
                DataAccess = Connection.CreateCacheAccess(false);
            }
            catch (Exception x)
            {
                throw new DetailedException("Core", Utilities.GetExceptionMessage(x), x);
            }
        }

        protected internal void ProcessTables()
        {
            SqlStatement statement = Parser.GetStatement();

            // A SELECT can name several tables, and metadata is loaded for each of them; any other
            // statement contributes only the single table from GetTable.
            if (statement is SqlSelectStatement)
            {
                SqlCollection<SqlTable> tables = ((SqlSelectStatement)statement).GetTables();

                foreach (SqlTable table in tables)
                {
                    LoadMetadata(table);
                }
            }
            else
            {
                LoadMetadata(statement.GetTable());
            }
        }

        /// <summary>
        /// Builds a map from lower-cased column alias to column index once, then for each row
        /// copies every value into an ObjectList, appends it to the context's input row and counts
        /// it. A null result set or null metadata returns before anything is added.
        /// </summary>
        protected internal void MapResultSet(IResultSet rs)
        {
            if (rs == null) { return; }

            ColumnInfo[] metadata = rs.GetMetadata();

            if (metadata == null) { return; }

            PropertyMap columnMap = new PropertyMap();
                
            for (int i = 0; i < metadata.Length; i++)
            {
                ColumnInfo column = metadata[i];
                // Aliases are lower-cased, so two columns whose aliases differ only in case share
                // one key in the map.
                string key = column.GetColumnAlias().ToLower();
                columnMap.ReplaceValue(key, i);
            }

            ResultRow row = CommandContext.GetInputItem();
            row.SetStreaming(true);

            while (rs.Next())
            {
                ObjectList values = new ObjectList(metadata.Length);
                values.Truncate(metadata.Length);
                row.SetColumns(columnMap);

                for (int i = 0; i < metadata.Length; i++)
                {
                    // Every value is cast to string, so GetValue must give a string or null for
                    // each column; any other type throws InvalidCastException and ends the loop.
                    string value = (string)rs.GetValue(i, 16);
                    values.SetAt(i, value);
                }

                row.AddRow(values);
                CommandContext.CountRows();
            }
        }

        protected internal void HandleAffectedRows(IResultSet rs)
        {
            if (rs == null) { return; }

            int rowsAffected = rs.GetRowsAffected();
            CommandContext.SetAlias("@affectedrows", String.Concat(rowsAffected));
            CommandContext.CountRows();
        }

        private void LoadMetadata(SqlTable table)
        {
            // Tables that TableHelper reports as present are skipped; the others get a CREATE
            // TABLE statement built from the columns found for Connection's catalog and schema.
            bool skip = TableHelper.TableExists(DataAccess, table);
            if (skip) { return; }

            IResultSet rs = null;
            try
            {
                ColumnInfo[] columns = MetadataReader.GetColumns(Connection.GetCatalogName(), Connection.GetSchemaName(), table.GetName());
                SqlParser p = SqlParser.Parse(CreateMockSelect(table, columns));
                // The result set is only closed and never read; running the statement is the whole
                // purpose of this call.
                rs = DataAccess.ExecuteQuery(new SQLQuery(p, 1), null, 0);
            }
            catch (Exception x)
            {
                throw new DetailedException("Core", Utilities.GetExceptionMessage(x), x);
            }
            finally
            {
                if (rs != null)
                {
                    try
                    {
                        rs.Close();
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                }
            }
            
        }

        /// <summary>
        /// Builds a CREATE TABLE statement with no dialect and one column definition per
        /// ColumnInfo, in order; size and scale become text through String.Concat.
        /// </summary>
        private static string CreateMockSelect(SqlTable table, ColumnInfo[] columns)
        {
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetCreateStatement(new SqlCreateTableStatement((Dialect)null));
            builder.SetTable(table);

            SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();

            for (int i = 0; i < columns.Length; i++)
            {
                ColumnInfo column = columns[i];

                SqlColumnDefinition definition = new SqlColumnDefinition();
                definition.ColumnName = column.GetColumnName();
                definition.ColumnSize = String.Concat(column.GetColumnSize());
                definition.Scale = String.Concat(column.GetScale());
                definition.DataType = SqlUtilities.GetSqlType(column.GetDataType());
                definition.IsKey = column.GetIsKey();
                definition.IsNullable = column.GetIsNullable();
                definitions.Add(definition);
            }

            builder.SetCreateColumns(definitions);
            string s = builder.Build();
            
            return s;
        }
    }

    internal sealed class RowsResultHandler : QueryExecutionBase
    {
        protected internal override void HandleResult(IResultSet rs)
        {
            MapResultSet(rs);
        }
    }

    /// <summary>
    /// This handler, NonQueryResultHandler and CommandResultHandler have the same body. Each one
    /// only records the affected-row count through HandleAffectedRows.
    /// </summary>
    internal sealed class AffectedRowsResultHandler : QueryExecutionBase
    {
        protected internal override void HandleResult(IResultSet rs)
        {
            HandleAffectedRows(rs);
        }
    }

    internal sealed class NonQueryResultHandler : QueryExecutionBase
    {
        protected internal override void HandleResult(IResultSet rs)
        {
            HandleAffectedRows(rs);
        }
    }

    internal sealed class CommandResultHandler : QueryExecutionBase
    {
        protected internal override void HandleResult(IResultSet rs)
        {
            HandleAffectedRows(rs);
        }
    }
}
