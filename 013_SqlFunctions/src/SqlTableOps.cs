/*
 * Static helpers that turn SqlTable and ColumnInfo descriptions into DDL and DML and run them
 * through a DataAccessBase3. Each executor parses its generated text into a SQLQuery, runs it with
 * an empty parameter collection and closes any returned result set in finally. The dialect class
 * uses CreateTable for temp tables and MergeTableRows for merging temp data. Name matching and
 * column lookup are separate pure helpers.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class SqlTableOps
    {
        /// <summary>
        /// When case-sensitive, two nulls match and a null never matches a non-null. Otherwise the
        /// comparison goes through Utilities.EqualsIgnoreCase.
        /// </summary>
        public static bool NamesMatch(string first, string second, bool caseSensitive)
        {
            if (caseSensitive)
            {
                return first == null ? (second == null) : first.Equals(second);
            }
            else
            {
                return Utilities.EqualsIgnoreCase(first, second);
            }
        }

        /// <summary>
        /// Returns the zero-based position of the first column whose name matches, or -1 when none
        /// does. For example, "ID" in [id, name] gives 0 only when the search is case-insensitive.
        /// </summary>
        public static int IndexOfColumn(EvdeFen.Sql.ColumnInfo[] columns, string name, bool caseSensitive)
        {
            int index = 0;
            foreach (var column in columns)
            {
                if (NamesMatch(name, column.GetColumnName(), caseSensitive))
                {
                    return index;
                }
                ++index;
            }
            return -1;
        }

        public static void CreateTable(DataAccessBase3 dataAccess, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns)
        {
            var definitions = new SqlCollection<SqlColumnDefinition>();
            foreach (var column in columns)
            {
                var definition = TableHelper.ToColumnDefinition(column);
                // Every column is made nullable, whatever the source column allowed.
                definition.IsNullable = true;
                definitions.Add(definition);
            }
            var statement = new SqlCreateTableStatement(null);
            statement.SetTable(table);
            statement.SetColumnDefinition(definitions);
            // The CREATE TABLE text is produced by a builder created for "Sqlite" and then parsed
            // back into a query.
            var builder = SqlBuilder.CreateBuilder("Sqlite");
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(statement)), 1);
            IResultSet results = null;
            try
            {
                results = dataAccess.ExecuteQuery(query, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (results != null)
                {
                    try
                    {
                        results.Close();
                    }
                    catch (Exception exception)
                    {
                    }
                }
            }
        }

        public static void DropTable(DataAccessBase3 dataAccess, EvdeFen.Sql.SqlTable table)
        {
            var statement = new SqlDropStatement(null);
            statement.SetTable(table);
            var builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
            IResultSet results = null;
            try
            {
                results = dataAccess.ExecuteQuery(query, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (results != null)
                {
                    try
                    {
                        results.Close();
                    }
                    catch (Exception exception)
                    {
                    }
                }
            }
        }

        public static void RenameTable(DataAccessBase3 dataAccess, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlTable newTable)
        {
            var statement = new SqlAlterTableStatement(null);
            // Only the new table's name is carried into the rename action; its catalog and schema
            // are not used.
            var action = new ReNameTableAction(new SqlTable(newTable.GetName()));
            statement.SetAlterTableAction(action);
            statement.SetTable(table);
            var builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
            IResultSet results = null;
            try
            {
                results = dataAccess.ExecuteQuery(query, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (results != null)
                {
                    results.Close();
                }
            }
        }
        public static void DeleteAllRows(DataAccessBase3 dataAccess, EvdeFen.Sql.SqlTable table)
        {
            // The DELETE statement gets no condition, so every row of the table is removed.
            var statement = new SqlDeleteStatement(null);
            statement.SetTable(table);
            var builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
            IResultSet results = null;
            try
            {
                results = dataAccess.ExecuteQuery(query, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (results != null)
                {
                    try
                    {
                        results.Close();
                    }
                    catch (Exception exception)
                    {
                    }
                }
            }
        }

        public static void CopyTableRows(DataAccessBase3 dataAccess, EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable target)
        {
            // Builds INSERT INTO target SELECT * FROM source, so the two tables must have
            // compatible columns in the same order.
            var select = new SqlSelectStatement(null);
            var columns = new SqlCollection<SqlColumn>();
            columns.Add(new SqlWildcardColumn());
            select.SetColumns(columns);
            select.SetTable(source);
            var insert = new SqlInsertStatement(null);
            insert.SetTable(target);
            insert.SetSelect(select);
            var builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(insert);
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
            IResultSet results = null;
            try
            {
                results = dataAccess.ExecuteQuery(query, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (results != null)
                {
                    try
                    {
                        results.Close();
                    }
                    catch (Exception exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Builds and runs a MERGE where the target is aliased D and the source S, and a column's
        /// name is used unchanged on both sides.
        /// </summary>
        public static void MergeTableRows(DataAccessBase3 dataAccess, EvdeFen.Sql.SqlTable source, EvdeFen.Sql.ColumnInfo[] columns, EvdeFen.Sql.SqlTable target)
        {
            var sourceName = dataAccess.BuildTableSql(source);
            var sourceAlias = "S";
            var targetName = dataAccess.BuildTableSql(target);
            var targetAlias = "D";
            var keyCondition = new TextBuilder();
            var valueCondition = new TextBuilder();
            var updateSet = new TextBuilder();
            var insertColumns = new TextBuilder();
            var insertValues = new TextBuilder();
            foreach (var column in columns)
            {
                var sourceColumn = dataAccess.QuoteIdentifier(column.GetColumnName());
                var targetColumn = sourceColumn;
                // Key columns go into the match condition and the other columns into a fallback
                // condition, in each case as equality comparisons joined by AND.
                if (column.GetIsKey())
                {
                    if (keyCondition.Length() > 0)
                    {
                        keyCondition.Append(" AND ");
                    }
                    keyCondition.Append(targetAlias).Append(".").Append(targetColumn);
                    keyCondition.Append("=");
                    keyCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
                }
                else
                {
                    if (valueCondition.Length() > 0)
                    {
                        valueCondition.Append(" AND ");
                    }
                    valueCondition.Append(targetAlias).Append(".").Append(targetColumn);
                    valueCondition.Append("=");
                    valueCondition.Append(sourceAlias).Append(".").Append(sourceColumn);
                }
                // Every column, keys included, goes into the SET list, the insert column list and
                // the insert values.
                if (updateSet.Length() > 0)
                {
                    updateSet.Append(", ");
                }
                updateSet.Append(targetAlias).Append(".").Append(targetColumn);
                updateSet.Append("=");
                updateSet.Append(sourceAlias).Append(".").Append(sourceColumn);
                if (insertColumns.Length() > 0)
                {
                    insertColumns.Append(", ");
                }
                insertColumns.Append(targetColumn);
                if (insertValues.Length() > 0)
                {
                    insertValues.Append(", ");
                }
                insertValues.Append(sourceAlias).Append(".").Append(sourceColumn);
            }
            var merge = new TextBuilder();
            // For columns id (key) and name, the match is D.id=S.id (identifiers quoted). A match
            // updates D.id and D.name from S, and no match inserts (id, name) from S.id, S.name.
            // Without key columns, all columns are compared instead.
            merge.Append("MERGE INTO ").Append(targetName).Append(" AS ").Append(targetAlias).Append(" USING ").Append(" ").Append(sourceName).Append(" AS ").Append(sourceAlias).Append(" ON (").Append(keyCondition.Length() > 0 ? keyCondition : valueCondition).Append(")").Append(" WHEN MATCHED THEN").Append(" UPDATE SET ").Append(updateSet).Append(" WHEN NOT MATCHED THEN").Append(" INSERT (").Append(insertColumns).Append(")").Append(" VALUES (").Append(insertValues).Append(");");
            SQLQuery query = new SQLQuery(SqlParser.Parse(merge.ToString()), 1);
            IResultSet results = null;
            try
            {
                results = dataAccess.ExecuteQuery(query, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (results != null)
                {
                    try
                    {
                        results.Close();
                    }
                    catch (Exception exception)
                    {
                    }
                }
            }
        }
    }
}
