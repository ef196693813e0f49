/*
 * Static helpers that each build one SQL statement, run it through the given data access object,
 * and close the statement and the result set afterwards. They create, drop, rename, empty, copy
 * into and merge tables. They also find a column by alias or name and pick mapped columns by
 * index. Most of them build their text with the statement classes and a SqlBuilder, while
 * MergeRows assembles MERGE text by hand.
 */
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System;
    using System.Data.Common;

    internal sealed class TableSql
    {
        /// <summary>
        /// A case-sensitive comparison treats two nulls as equal and null against text as unequal;
        /// the case-insensitive path leaves null handling to StringUtil.EqualsIgnoreCase.
        /// </summary>
        public static bool NamesEqual(string val, string val2, bool caseSensitive)
        {
            if (caseSensitive)
            {
                if (val == null)
                {
                    return (val2 == null);
                }
                return val.Equals(val2);
            }
            return StringUtil.EqualsIgnoreCase(val, val2);
        }

        /// <summary>
        /// A column that has an alias is matched only on that alias, never on its name; otherwise
        /// its name is compared. The first match wins and -1 means no match: for [Id, Name aliased
        /// 'N'], 'N' gives 1 while 'Name' gives -1.
        /// </summary>
        public static int FindColumnIndex(ColumnInfo[] columns, string column, bool caseSensitive)
        {
            int num = 0;
            foreach (ColumnInfo info in columns)
            {
                if (info.GetColumnAlias() != null)
                {
                    if (NamesEqual(column, info.GetColumnAlias(), caseSensitive))
                    {
                        return num;
                    }
                }
                else if (NamesEqual(column, info.GetColumnName(), caseSensitive))
                {
                    return num;
                }
                num++;
            }
            return -1;
        }

        public static void CreateTable(IDataAccess dao, SqlTable table, ColumnInfo[] columns)
        {
            SqlCollection<SqlColumnDefinition> columnDefinition = new SqlCollection<SqlColumnDefinition>();
            foreach (ColumnInfo info in columns)
            {
                SqlColumnDefinition item = TableHelper.BuildColumnDefinition(info);
                // Every column is made nullable, whatever its source definition said.
                item.IsNullable = true;
                columnDefinition.Add(item);
            }
            SqlCreateTableStatement statement = new SqlCreateTableStatement(null);
            statement.SetTable(table);
            statement.SetColumnDefinition(columnDefinition);
            // The text is built by the builder created for 'Sqlite', whereas the other helpers
            // here use the default builder.
            SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(statement)), 1);
            IDataStatement statement2 = null;
            IResultSet set = null;
            try
            {
                statement2 = dao.CreateStatement(query);
                set = dao.ExecuteQuery(statement2, new QueryParameterCollection(), 0);
            }
            finally
            {
                // Close failures are caught and discarded so that they cannot replace an exception
                // from the query or make an otherwise successful call fail.
                if (set != null)
                {
                    try
                    {
                        set.Close();
                    }
                    catch (Exception exception)
                    {
                        exception.ToString();
                    }
                }
                // The result set is closed before the statement it came from.
                if (statement2 != null)
                {
                    try
                    {
                        statement2.Close();
                    }
                    catch (Exception exception2)
                    {
                        exception2.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Exceptions from the DROP reach the caller; the backup strategies catch and log them.
        /// </summary>
        public static void DropTable(IDataAccess dao, SqlTable table)
        {
            SqlDropStatement statement = new SqlDropStatement(null);
            statement.SetTable(table);
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            // The built text is parsed back into a SQLQuery before it runs, as in every helper
            // here.
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
            IDataStatement statement2 = null;
            IResultSet set = null;
            try
            {
                statement2 = dao.CreateStatement(query);
                set = dao.ExecuteQuery(statement2, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (set != null)
                {
                    try
                    {
                        set.Close();
                    }
                    catch (Exception exception)
                    {
                        exception.ToString();
                    }
                }
                if (statement2 != null)
                {
                    try
                    {
                        statement2.Close();
                    }
                    catch (Exception exception2)
                    {
                        exception2.ToString();
                    }
                }
            }
        }

        public static void RenameTable(DataAccessBase2 dao, SqlTable origin, SqlTable target)
        {
            SqlAlterTableStatement statement = new SqlAlterTableStatement(null);
            // Only the target's bare name reaches the rename action; its catalog and schema are
            // not used.
            ReNameTableAction alterTableAction = new ReNameTableAction(new SqlTable(target.GetName()));
            statement.SetAlterTableAction(alterTableAction);
            statement.SetTable(origin);
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
            IDataStatement statement2 = null;
            IResultSet set = null;
            try
            {
                statement2 = dao.CreateStatement(query);
                set = dao.ExecuteQuery(statement2, new QueryParameterCollection(), 0);
            }
            finally
            {
                // Unlike the other helpers here, close failures are not caught and reach the
                // caller.
                if (set != null)
                {
                    set.Close();
                }
                if (statement2 != null)
                {
                    statement2.Close();
                }
            }
        }

        public static void ClearTable(DataAccessBase2 dao, SqlTable table)
        {
            // No criteria are set, so the DELETE removes every row of the table.
            SqlDeleteStatement statement = new SqlDeleteStatement(null);
            statement.SetTable(table);
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
            IDataStatement statement2 = null;
            IResultSet set = null;
            try
            {
                statement2 = dao.CreateStatement(query);
                set = dao.ExecuteQuery(statement2, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (set != null)
                {
                    try
                    {
                        set.Close();
                    }
                    catch (Exception exception)
                    {
                        exception.ToString();
                    }
                }
                if (statement2 != null)
                {
                    try
                    {
                        statement2.Close();
                    }
                    catch (Exception exception2)
                    {
                        exception2.ToString();
                    }
                }
            }
        }

        public static void CopyRows(DataAccessBase2 dao, SqlTable origin, SqlTable target)
        {
            // The column list comes from the origin table's current definition in the database, so
            // the target must have columns with those names; extra target columns are left out of
            // the insert.
            ColumnInfo[] columns = dao.GetColumns(origin.GetCatalog(), origin.GetSchema(), origin.GetName());
            SqlCollection<SqlColumn> columns2 = new SqlCollection<SqlColumn>();
            foreach (ColumnInfo info in columns)
            {
                SqlGeneralColumn item = new SqlGeneralColumn(info.GetColumnName());
                columns2.Add(item);
            }
            SqlSelectStatement statement = new SqlSelectStatement(null);
            statement.SetColumns(columns2);
            statement.SetTable(origin);
            // Produces INSERT INTO target (cols) SELECT cols FROM origin, which appends rows and
            // removes nothing from target; MergeBackupStrategy uses it in both directions.
            SqlInsertStatement statement2 = new SqlInsertStatement(null);
            statement2.SetTable(target);
            statement2.SetColumns(columns2);
            statement2.SetSelect(statement);
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement2);
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
            IDataStatement statement3 = null;
            IResultSet set = null;
            try
            {
                statement3 = dao.CreateStatement(query);
                set = dao.ExecuteQuery(statement3, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (set != null)
                {
                    try
                    {
                        set.Close();
                    }
                    catch (Exception exception)
                    {
                        exception.ToString();
                    }
                }
                if (statement3 != null)
                {
                    try
                    {
                        statement3.Close();
                    }
                    catch (Exception exception2)
                    {
                        exception2.ToString();
                    }
                }
            }
        }

        public static void MergeRows(DataAccessBase2 dao, SqlTable origin, ColumnInfo[] columns, SqlTable target)
        {
            // origin is the source, aliased S, and target is the table merged into, aliased D.
            string target2 = dao.BuildTableName(origin);
            string str2 = "S";
            string str3 = dao.BuildTableName(target);
            string str4 = "D";
            SqlTextBuilder eval = new SqlTextBuilder();
            SqlTextBuilder builder2 = new SqlTextBuilder();
            SqlTextBuilder builder3 = new SqlTextBuilder();
            SqlTextBuilder builder4 = new SqlTextBuilder();
            SqlTextBuilder builder5 = new SqlTextBuilder();
            // Each column adds to one of two ON candidates (key or non-key equalities) and to the
            // UPDATE, INSERT and VALUES lists, using the identifier as QuoteIdentifier returns it.
            foreach (ColumnInfo info in columns)
            {
                string str = dao.QuoteIdentifier(info.GetColumnName());
                string str5 = str;
                if (info.GetIsKey())
                {
                    if (eval.GetLength() > 0)
                    {
                        eval.Append(" AND ");
                    }
                    eval.Append(str4).Append(".").Append(str5);
                    eval.Append("=");
                    eval.Append(str2).Append(".").Append(str);
                }
                else
                {
                    if (builder2.GetLength() > 0)
                    {
                        builder2.Append(" AND ");
                    }
                    builder2.Append(str4).Append(".").Append(str5);
                    builder2.Append("=");
                    builder2.Append(str2).Append(".").Append(str);
                }
                if (builder3.GetLength() > 0)
                {
                    builder3.Append(", ");
                }
                builder3.Append(str4).Append(".").Append(str5);
                builder3.Append("=");
                builder3.Append(str2).Append(".").Append(str);
                if (builder4.GetLength() > 0)
                {
                    builder4.Append(", ");
                }
                builder4.Append(str5);
                if (builder5.GetLength() > 0)
                {
                    builder5.Append(", ");
                }
                builder5.Append(str2).Append(".").Append(str);
            }
            SqlTextBuilder builder6 = new SqlTextBuilder();
            // The ON clause uses the key equalities when any column is a key, otherwise the
            // non-key ones. With key Id and column Name, and quotes left out: MERGE INTO tgt AS D
            // USING  src AS S ON (D.Id=S.Id) WHEN MATCHED THEN UPDATE SET D.Id=S.Id, D.Name=S.Name
            // WHEN NOT MATCHED THEN INSERT (Id, Name) VALUES (S.Id, S.Name);
            builder6.Append("MERGE INTO ").Append(str3).Append(" AS ").Append(str4).Append(" USING ").Append(" ").Append(target2).Append(" AS ").Append(str2).Append(" ON (").Append((eval.GetLength() > 0) ? eval : builder2).Append(")").Append(" WHEN MATCHED THEN").Append(" UPDATE SET ").Append(builder3).Append(" WHEN NOT MATCHED THEN").Append(" INSERT (").Append(builder4).Append(")").Append(" VALUES (").Append(builder5).Append(");");
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder6.ToString()), 1);
            IDataStatement statement = null;
            IResultSet set = null;
            try
            {
                statement = dao.CreateStatement(query);
                set = dao.ExecuteQuery(statement, new QueryParameterCollection(), 0);
            }
            finally
            {
                if (set != null)
                {
                    try
                    {
                        set.Close();
                    }
                    catch (Exception exception)
                    {
                        exception.ToString();
                    }
                }
                if (statement != null)
                {
                    try
                    {
                        statement.Close();
                    }
                    catch (Exception exception2)
                    {
                        exception2.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the order of indexes and skips -1 entries, so [2, -1, 0] yields columns[2] and
        /// then columns[0].
        /// </summary>
        public static ColumnInfo[] SelectColumns(ColumnInfo[] columns, int[] indexes)
        {
            RecordList<ColumnInfo> list = new RecordList<ColumnInfo>();
            for (int i = 0; i < indexes.Length; i++)
            {
                if (indexes[i] != -1)
                {
                    list.Add(columns[indexes[i]]);
                }
            }
            return list.ToArray();
        }
    }
}
