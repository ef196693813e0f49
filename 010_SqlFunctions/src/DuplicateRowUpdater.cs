/*
 * Updates existing rows of a table from the rows of a result set, running one UPDATE per source
 * row. Execute asks BuildUpdateSql for an UPDATE whose SET list holds the mapped non-key columns
 * and whose WHERE clause matches the mapped key columns. It then parses that text and binds each
 * of its parameters to a result set column by name. All work runs while holding a lock on the
 * session's connection object, optionally inside one transaction that is committed after the last
 * row or rolled back on the first failure. The returned accumulator's Count is the sum of the rows
 * affected by every execution.
 */
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System;
    using System.Data.Common;

    internal sealed class DuplicateRowUpdater : BulkWriter
    {
        public DuplicateRowUpdater(DataAccessBase2 main, ILogger logger, int threshold) : base(main, logger, threshold)
        {
        }

        /// <summary>
        /// columns and indexes describe the target table and which of its columns are mapped, while
        /// rs supplies the values; with bProp.Enabled either every row is applied or the
        /// transaction is rolled back and the exception rethrown.
        /// </summary>
        public override AggregateAccumulator Execute(IResultSet rs, SqlTable table, ColumnInfo[] columns, int[] indexes, ImportOptions bProp)
        {
            AggregateAccumulator set = new AggregateAccumulator();
            // The connection object itself is the lock, so other writers that lock on the same
            // connection, such as SoftDeleteWriter, cannot run their statements while this loop is
            // running.
            object syncLock = this.Session.GetDbConnection();
            lock (syncLock)
            {
                string sql = this.BuildUpdateSql(table, columns, indexes);
                // Parameter names come from the parsed statement rather than from the column list,
                // so the bindings follow the order the parser reports them in.
                SqlParser parser = SqlParser.Parse(sql);
                QueryParameterCollection parameters = new QueryParameterCollection();
                foreach (SqlValueExpression expression in parser.GetStatement().GetParameterList())
                {
                    // Values start as null and are overwritten for each row below; this one
                    // collection is reused for every execution.
                    parameters.Add(new QueryParameter(expression.GetParameterName(), null));
                }
                ColumnInfo[] metadata = rs.GetMetadata();
                // numArray maps each parameter position to a result set column index, holding -1
                // when no column matches.
                int[] numArray = new int[parameters.Size()];
                for (int j = 0; j < parameters.Size(); j++)
                {
                    QueryParameter parameter = parameters.Get(j);
                    numArray[j] = -1;
                    for (int m = 0; m < metadata.Length; m++)
                    {
                        ColumnInfo info = metadata[m];
                        // A source column is identified by its alias when one is set, otherwise by
                        // its name, and compared without case after prepending '@'. For example, a
                        // result column named 'name' with no alias binds to '@Name', which
                        // BuildUpdateSql made for target column 'Name', so source columns must be
                        // named or aliased after the target columns.
                        string s = StringUtil.IsNullOrEmpty(info.GetColumnAlias()) ? info.GetColumnName() : info.GetColumnAlias();
                        if (StringUtil.EqualsIgnoreCase(parameter.GetName(), "@" + s))
                        {
                            numArray[j] = m;
                            break;
                        }
                    }
                }
                SQLQuery query = new SQLQuery(parser, 1);
                // Without bProp.Enabled no transaction is begun here, and the commit and rollback
                // calls below are skipped as well.
                if (bProp.Enabled)
                {
                    this.Session.BeginTransaction();
                }
                this.Session.OnTableDropped(table);
                try
                {
                    while (rs.Next())
                    {
                        IDataStatement dataStatement = null;
                        IResultSet set3 = null;
                        try
                        {
                            SqlTextBuilder eval = null;
                            // Every parameter is rebound for each row, and an unmatched one is set
                            // to null each time, so no value carries over from the previous row.
                            for (int index = 0; index < numArray.Length; index++)
                            {
                                QueryParameter parameter2 = parameters.Get(index);
                                int num4 = numArray[index];
                                object sValue = null;
                                ColumnInfo info2 = null;
                                if (num4 != -1)
                                {
                                    info2 = metadata[num4];
                                    sValue = rs.GetValue(num4);
                                }
                                parameter2.SetValue(sValue);
                                // The log text is assembled only when a logger exists, as one
                                // bracketed entry per parameter separated by commas.
                                if (this.Logger != null)
                                {
                                    if (eval == null)
                                    {
                                        eval = new SqlTextBuilder();
                                    }
                                    else
                                    {
                                        eval.Append(", ");
                                    }
                                    if (info2 == null)
                                    {
                                        // A parameter with no matching source column is logged
                                        // with placeholder type and value.
                                        eval.Append(ErrorMessages2.FormatMessage("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { parameter2.GetName(), "<UNKNOWN>", "<NULL>" }));
                                    }
                                    else
                                    {
                                        eval.Append(ErrorMessages2.FormatMessage("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { info2.GetColumnName(), info2.GetDataType(), (sValue == null) ? "<NULL>" : sValue }));
                                    }
                                }
                            }
                            if (this.Logger != null)
                            {
                                this.Logger.Log(DataAccessBase2.debugLogLevel, "[ |Q-Id]\t[SQL |Transc] ", ErrorMessages2.FormatMessage("Prepared Parameters: {0}.", new object[] { eval.ToString() }), "SQL ", "Transc");
                            }
                            dataStatement = this.Session.CreateStatement(query);
                            // A new statement is created and closed for each row, and its
                            // rows-affected count is added to the total; that count can be zero
                            // when no row has the given key values.
                            set3 = this.Session.ExecuteQuery(dataStatement, parameters, 0);
                            set.Count += set3.GetRowsAffected();
                        }
                        catch (Exception exception)
                        {
                            if (this.Logger != null)
                            {
                                this.Logger.Log(2, "SQL " + "Transc", "[ |Q-Id]\t[{1}|{2}] Updating duplicate row is failed. Error:{0}", new string[] { StringUtil.GetMessage(exception), "SQL ", "Transc" }, "SQL ", "Transc");
                            }
                            // The exception is rethrown after logging so the outer handler can
                            // roll back the transaction.
                            throw;
                        }
                        finally
                        {
                            // Runs on success and on failure, closing the result set before the
                            // statement it came from.
                            if (set3 != null)
                            {
                                set3.Close();
                            }
                            if (dataStatement != null)
                            {
                                dataStatement.Close();
                            }
                        }
                    }
                    // The commit is reached only after every row has succeeded.
                    if (bProp.Enabled)
                    {
                        this.Session.CommitTransaction();
                    }
                }
                catch (Exception)
                {
                    // Any exception from the row loop or from the commit triggers a rollback when
                    // a transaction was begun and is then rethrown, so the success log below is
                    // skipped.
                    if (bProp.Enabled)
                    {
                        this.Session.RollbackTransaction();
                    }
                    throw;
                }
                if (this.Logger != null)
                {
                    this.Logger.Log(5, "SQL " + "Transc", "[ |Q-Id]\t[{1}|{2}] Updating duplicate row is successful. Effected Row: {0}", new string[] { set.Count.ToString(), "SQL ", "Transc" }, "SQL ", "Transc");
                }
            }
            return set;
        }

        /// <summary>
        /// Execute does not use this method; it builds its SQL through BuildUpdateSql instead.
        /// </summary>
        protected internal override string BuildCommandText(SqlTable table, ColumnInfo[] columns, int[] indexes, ImportOptions bProp)
        {
            return null;
        }

        protected internal string BuildUpdateSql(SqlTable table, ColumnInfo[] columns, int[] indexes)
        {
            SqlUpdateStatement statement = new SqlUpdateStatement(null);
            SqlCollection<SqlColumn> columns2 = new SqlCollection<SqlColumn>();
            // When no mapped column is a key, criteria stays null and SetCriteria receives null.
            SqlConditionNode criteria = null;
            for (int i = 0; i < indexes.Length; i++)
            {
                if (indexes[i] != -1)
                {
                    ColumnInfo info = columns[indexes[i]];
                    string columnName = info.GetColumnName();
                    SqlValueExpression condition = new SqlValueExpression("@" + columnName);
                    if (!info.GetIsKey())
                    {
                        SqlGeneralColumn item = new SqlGeneralColumn(info.GetColumnName(), condition);
                        columns2.Add(item);
                    }
                    else
                    {
                        SqlGeneralColumn column = new SqlGeneralColumn(info.GetColumnName());
                        SqlCriteria criteria2 = new SqlCriteria(column, ComparisonType.EQUAL, condition);
                        if (criteria == null)
                        {
                            criteria = criteria2;
                        }
                        else
                        {
                            // Conditions nest to the left, so keys A, B and C give ((A AND B) AND
                            // C).
                            criteria = new SqlCondition(criteria, SqlLogicalOperator.And, criteria2);
                        }
                    }
                }
            }
            statement.SetColumns(columns2);
            statement.SetTable(table);
            statement.SetCriteria(criteria);
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            return builder.Build();
        }
    }
}
