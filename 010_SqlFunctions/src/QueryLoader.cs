/*
 * Runs the query held by a script context and hands its result to a subclass. Apply reads the
 * connection, parsed query and parameters from the context, then lets the subclass Prepare. It
 * creates each referenced table that TableHelper.TableExists reports missing, then executes the
 * query and calls LoadResults. PageCacheLoader copies every row into the context's result item,
 * while the three other subclasses only publish the affected-row count. Results and statements are
 * closed in finally blocks with close errors ignored, and other failures are rethrown as
 * LogException.
 */
using EvdeFen.Sql;
using EvdeFen.Sql.Exceptions;
using System;
using System.Data;

namespace SqlFunctions {
    internal abstract class QueryLoader
    : ITextSource {
        /// <summary>
        /// Always returns null.
        /// </summary>
        public string GetText() {
            string text = null;
            return text;
        }

        /// <summary>
        /// Initialize must come first, because Prepare, CacheSourceTables and the execution below
        /// read the fields it sets.
        /// </summary>
        public void Apply(IScriptContext context) {
            Initialize(context);
            Prepare();
            CacheSourceTables();
            EvdeFen.Sql.IDataStatement statement = null;
            EvdeFen.Sql.IResultSet results = null;
            try {
                EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(Query, 1);
                statement = DataAccess.CreateStatement(query);
                results = DataAccess.ExecuteQuery(statement, Parameters, 0);
                LoadResults(results);
            } catch (Exception ex) {
                // A failure anywhere in execution or LoadResults is wrapped with the text from
                // StringUtil.qD and the original exception kept as inner.
                throw new LogException("Core", StringUtil.qD(ex), ex);
            } finally {
                // Results are closed before the statement. Close errors are swallowed so they
                // cannot replace an exception already in flight.
                if (results != null) {
                    try {
                        results.Close();
                    } catch (Exception) {
                    }
                }
                if (statement != null) {
                    try {
                        statement.Close();
                    } catch (Exception) {
                    }
                }
            }
        }

        protected internal abstract void LoadResults(EvdeFen.Sql.IResultSet results);

        protected internal virtual void Prepare() {
        }

        /// <summary>
        /// The context must hold the connection, query and parameters objects under those keys, and
        /// an object of the wrong type raises an invalid cast. Only the query-builder lookup is
        /// wrapped in LogException.
        /// </summary>
        protected internal void Initialize(IScriptContext context) {
            Context = context;
            Connection = (DataConnection) context.GetContextObject("connection");
            Query = (EvdeFen.Sql.SqlParser) context.GetContextObject("query");
            Parameters = (EvdeFen.Sql.QueryParameterCollection) context.GetContextObject("parameters");
            Metadata = new MetadataDataAccess(Connection, null);
            try {
                DataAccess = Connection.GetQueryBuilder(false);
            } catch (Exception ex) {
                throw new LogException("Core", StringUtil.qD(ex), ex);
            }
        }

        /// <summary>
        /// For a SELECT, every listed table is checked; any other statement contributes its single
        /// target table.
        /// </summary>
        protected internal void CacheSourceTables() {
            EvdeFen.Sql.SqlStatement statement = Query.GetStatement();
            if (statement is EvdeFen.Sql.SqlSelectStatement sqlSelectStatement) {
                using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> enumerator = sqlSelectStatement.GetTables().GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        CacheTable(enumerator.Current);
                    }
                }
            } else {
                CacheTable(statement.GetTable());
            }
        }

        /// <summary>
        /// Each column's lower-cased alias is registered with its position, so alias OrderId at
        /// position 2 is keyed as orderid with 2. For every row, a fresh ValueList is filled with
        /// each value cast to string and set on the result item. PushResult runs after each row
        /// because it is the loop's increment step.
        /// </summary>
        protected internal void CacheRows(EvdeFen.Sql.IResultSet results) {
            if (results == null) {
                return;
            }
            EvdeFen.Sql.ColumnInfo[] metadata = results.GetMetadata();
            // With null results or null metadata nothing is pushed.
            if (metadata == null) {
                return;
            }
            ColumnCollection ordinals = new ColumnCollection();
            for (int i = 0; i < metadata.Length; i++) {
                ordinals.o(metadata[i].GetColumnAlias().ToLower(), i);
            }
            // The same result item is reused for every row, and its flag is set once before the
            // loop.
            IValueNode item = Context.GetResultItem();
            item.SetFlag(true);
            for (; results.Next(); Context.PushResult()) {
                ValueList row = new ValueList(ordinals.e());
                row.y(ordinals.e());
                item.SetHashtable(ordinals);
                for (int i2 = 0; i2 < metadata.Length; i2++) {
                    row.Ow(i2, (string) results.GetValue(i2, 16));
                }
                item.SetValueRows(row);
            }
        }

        protected internal void CaptureAffectedRows(EvdeFen.Sql.IResultSet results) {
            if (results == null) {
                return;
            }
            int rowsAffected = results.GetRowsAffected();
            Context.SetItemValue("@affectedrows", string.Concat(rowsAffected));
            Context.PushResult();
        }

        /// <summary>
        /// Existing tables are left alone. Column metadata is read with the connection's catalog
        /// and schema rather than the table reference's, and the CREATE TABLE built from it runs
        /// through DataAccess with no parameters.
        /// </summary>
        private void CacheTable(EvdeFen.Sql.SqlTable table) {
            if (TableHelper.TableExists(DataAccess, table)) {
                return;
            }
            EvdeFen.Sql.IDataStatement iDataStatement = null;
            EvdeFen.Sql.IResultSet iResultSet = null;
            try {
                EvdeFen.Sql.ColumnInfo[] columns = Metadata.GetColumns(Connection.GetCatalogName(), Connection.GetSchemaName(), table.GetName());
                EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse(BuildCreateTableSql(table, columns));
                iDataStatement = DataAccess.CreateStatement(new EvdeFen.Sql.SQLQuery(parser, 1));
                iResultSet = DataAccess.ExecuteQuery(iDataStatement, null, 0);
            } catch (Exception ex) {
                throw new LogException("Core", StringUtil.qD(ex), ex);
            } finally {
                if (iResultSet != null) {
                    try {
                        iResultSet.Close();
                    } catch (Exception) {
                    }
                }
                if (iDataStatement != null) {
                    try {
                        iDataStatement.Close();
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Size and scale are written as decimal text, so size 50 and scale 0 give "50" and "0".
        /// The data type is mapped by SqlUtilities.GetSqlType, and the key and nullability flags
        /// are copied unchanged.
        /// </summary>
        private static string BuildCreateTableSql(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns) {
            EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            sqlBuilder.SetCreateStatement(new EvdeFen.Sql.SqlCreateTableStatement(null));
            sqlBuilder.SetTable(table);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
            for (int i = 0; i < columns.Length; i++) {
                EvdeFen.Sql.ColumnInfo columnInfo = columns[i];
                EvdeFen.Sql.SqlColumnDefinition sqlColumnDefinition = new EvdeFen.Sql.SqlColumnDefinition();
                sqlColumnDefinition.ColumnName = columnInfo.GetColumnName();
                sqlColumnDefinition.ColumnSize = string.Concat(columnInfo.GetColumnSize());
                sqlColumnDefinition.Scale = string.Concat(columnInfo.GetScale());
                sqlColumnDefinition.DataType = EvdeFen.Sql.SqlUtilities.GetSqlType(columnInfo.GetDataType());
                sqlColumnDefinition.IsKey = columnInfo.GetIsKey();
                sqlColumnDefinition.IsNullable = columnInfo.GetIsNullable();
                sqlCollection.Add(sqlColumnDefinition);
            }
            sqlBuilder.SetCreateColumns(sqlCollection);
            string sql = sqlBuilder.Build();
            return sql;
        }

        /// <summary>
        /// Set by Initialize, so these are null until Apply has run.
        /// </summary>
        protected internal IScriptContext Context;

        protected internal DataConnection Connection;

        protected internal EvdeFen.Sql.SqlParser Query;

        protected internal EvdeFen.Sql.QueryParameterCollection Parameters;

        protected internal EvdeFen.Sql.IDataAccess DataAccess;

        protected internal MetadataDataAccess Metadata;
    }

    /// <summary>
    /// Loads every result row into the context through CacheRows.
    /// </summary>
    internal sealed class PageCacheLoader
    : QueryLoader {
        protected internal override void LoadResults(EvdeFen.Sql.IResultSet results) {
            CacheRows(results);
        }
    }

    /// <summary>
    /// Publishes only the affected-row count through CaptureAffectedRows.
    /// </summary>
    internal sealed class AffectedRowsLoader
    : QueryLoader {
        protected internal override void LoadResults(EvdeFen.Sql.IResultSet results) {
            CaptureAffectedRows(results);
        }
    }

    internal sealed class AffectedRowsCounter
    : QueryLoader {
        protected internal override void LoadResults(EvdeFen.Sql.IResultSet results) {
            CaptureAffectedRows(results);
        }
    }

    internal sealed class AffectedRowsReporter
    : QueryLoader {
        protected internal override void LoadResults(EvdeFen.Sql.IResultSet results) {
            CaptureAffectedRows(results);
        }
    }
}
