/*
 * Collects insert, update, delete and upsert statements into groups keyed by target table and
 * operation, then runs the grouped items one at a time. AddBatch puts each item both into its
 * group and into the inherited flat items list. A batch that has already run is cleared before the
 * next item is added. ExecuteOperation executes each group's items and records each item's
 * affected rows, error and returned key. It then publishes each group's outcomes to the query
 * cache table LastResultInfo and to the context's result state.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class BatchExecutor : BatchOperationManager
    {
        public BatchExecutor(ConnectionBase proc) :
                base(proc)
        {
        }

        public override void AddBatch(SqlParser sqlParser, QueryParameterCollection parameters)
        {
            // The where-clause check runs against the shared context before anything else, so a
            // rejected statement neither clears an executed batch nor adds to the groups or items.
            ValidateWhereClause(sqlParser, context);
            // Once the batch has run, the next AddBatch starts a fresh batch instead of appending
            // to the finished one.
            if (isExecuted)
            {
                ClearBatch();
            }

            // Operation code: 1 for insert, 2 for update, 3 for delete and 4 for upsert. It is
            // part of the group key below, so the same table with different operations forms
            // separate groups.
            int num;
            SqlStatement statement = sqlParser.GetStatement();
            if (statement is SqlInsertStatement)
            {
                num = 1;
            }
            else if (statement is SqlUpdateStatement)
            {
                num = 2;
            }
            else if (statement is SqlDeleteStatement)
            {
                num = 3;
            }
            else
            {
                if (!(statement is SqlUpsertStatement))
                {
                    // Any other statement kind is rejected, and the message includes the original
                    // SQL text.
                    throw new Exception(ErrorFactory.Q("The query cannot be executed: {0} is not supported.", sqlParser.GetOriginal()));
                }

                num = 4;
            }

            // A candidate group is built on every call but kept only when no group exists yet for
            // the key.
            BatchGroup no = new BatchGroup(sqlParser.GetStatement().GetTable(), null, num);
            // The key is upper-cased, so table names differing only in case share a group. For
            // example, an update on a table whose bracketed full name is [dbo].[Orders] gives
            // "[DBO].[ORDERS]@2".
            string key = (no.GetTargetTable().GetFullName('[', ']') + "@" + num).ToUpper();
            if (groups.ContainsKey(key))
            {
                no = groups.GetItem(key);
            }
            else
            {
                groups.SetItem(key, no);
            }

            // The same BatchItem object sits in both the group and the items list, so results set
            // on it during execution are visible through either.
            BatchItem nP = new BatchItem(sqlParser, parameters);
            no.AddItem(nP);
            items.Add(nP);
        }

        /// <summary>
        /// Groups run one after another, and items within a group run in stored order. A failing
        /// item does not stop the rest; it only marks its own entry as failed.
        /// </summary>
        protected internal override void ExecuteOperation(int timeout)
        {
            int verbosity = context.GetVerbosity();
            BatchGroup[] array = GetGroupsByOperation(timeout);
            BatchGroup[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                BatchGroup no = array2[i];
                int num = 0;
                // The target table is taken from the group's first item, since the group key
                // includes the table.
                SqlTable table = no.GetItems()[0].GetParser().GetStatement().GetTable();
                // This column name is used both to read the returned key from the result state and
                // to label it in the output rows. It falls back to "Id" when none is configured.
                string text = SnowflakeDataAccess.GetKeyColumnName(null, context);
                text = (!Utilities.IsNullOrEmpty(text) ? text : "Id");
                // These are parallel lists indexed alike. Both the success path and the failure
                // path add one entry to each list per item, so entry j describes the same item in
                // all three.
                ItemList<bool> successes = new ItemList<bool>();
                ItemList<DetailedException> errors = new ItemList<DetailedException>();
                ItemList<string> keys = new ItemList<string>();
                BatchItem[] array3 = no.GetItems();
                BatchItem[] array4 = array3;
                foreach (BatchItem nP in array4)
                {
                    DataStatementBase statement = null;
                    IResultSet resultSet = null;
                    Exception ex;
                    int num2;
                    try
                    {
                        statement = new StatementFactory().CreateExecutor(context, nP.GetParser());
                        statement.SetQueryText(executionCount + "");
                        resultSet = statement.Execute(nP.GetParameters());
                        ResultState state = context.GetSettings();
                        num2 = resultSet.GetRowsAffected();
                        // Reading the key from the first result row is best effort: a missing row
                        // or column gives a null key, but the item still counts as successful.
                        string itemKey = null;
                        try
                        {
                            itemKey = state.GetResults().GetItem(0).GetValueByName(text);
                        }
                        catch (Exception)
                        {
                            itemKey = null;
                        }

                        successes.Add(true);
                        keys.Add(itemKey);
                        ex = null;
                        errors.Add(null);
                    }
                    catch (Exception ex3)
                    {
                        // A failed item counts zero affected rows and gets a null key.
                        num2 = 0;
                        successes.Add(false);
                        keys.Add(null);
                        // A DetailedException that already carries a non-empty context is kept as
                        // is. Anything else is wrapped as a BatchException carrying only the
                        // message text.
                        if (ex3 is DetailedException && !Utilities.IsNullOrEmpty(((DetailedException)ex3).GetContext()))
                        {
                            ex = ex3;
                        }
                        else
                        {
                            ex = ErrorFactory.O("BatchException", Utilities.GetExceptionMessage(ex3));
                        }

                        errors.Add((DetailedException)ex);
                    }
                    finally
                    {
                        // Cleanup runs on both paths, so each item's result set and executor are
                        // closed before the next item starts.
                        if (resultSet != null)
                        {
                            resultSet.Close();
                        }

                        if (statement != null)
                        {
                            statement.CloseResources();
                        }
                    }

                    // This is the group's running total. For example, items affecting 3 rows, 0
                    // rows (failed) and 2 rows give 5.
                    num += num2;
                    nP.SetAffectedRows(num2);
                    nP.SetError(ex);
                    // Errors are logged only when verbosity is above zero, but they are stored on
                    // the item regardless.
                    if (verbosity > 0 && ex != null)
                    {
                        context.LogMessage(ExceptionFormatter.L(ex), 0);
                    }
                }

                // LastResultInfo is dropped and rebuilt inside the per-group loop, so with several
                // groups it ends up holding only the last group's rows.
                BulkRowsTable cache = context.GetQueryCache();
                if (cache != null)
                {
                    if (cache.HasTable("LastResultInfo"))
                    {
                        cache.DropNamedTable("LastResultInfo");
                    }

                    // Only the key column is declared up front. Success and the error fields are
                    // set per row without being declared here.
                    cache.RecreateResultsTable(new ColumnInfo[1]
                    {
                        new ColumnInfo(text, 16, 255)
                    });
                    // Every row carries the key and a Success value. Failed rows also carry the
                    // error's context as ErrorStatusCode and its message as ErrorMessage.
                    for (int j = 0; j < successes.CountItems(); j++)
                    {
                        ResultRow oMap = RecordFactory.CreateEmpty();
                        oMap.SetField(text, keys.GetItem(j));
                        if (successes.GetItem(j))
                        {
                            oMap.SetField("Success", "true");
                        }
                        else
                        {
                            oMap.SetField("Success", "false");
                            oMap.SetField("ErrorStatusCode", errors.GetItem(j).GetContext());
                            oMap.SetField("ErrorMessage", errors.GetItem(j).GetMessage());
                        }

                        cache.InsertRow("LastResultInfo", oMap);
                    }
                }

                ResultState state2 = context.GetSettings();
                if (state2 != null)
                {
                    // Unlike the cache rows, these rows have no Success field: a successful item
                    // gets only its key, and a failed one gets only the error fields.
                    ItemList<ResultRow> rows = new ItemList<ResultRow>();
                    for (int k = 0; k < successes.CountItems(); k++)
                    {
                        ResultRow oMap2 = RecordFactory.CreateEmpty();
                        if (successes.GetItem(k))
                        {
                            oMap2.SetField(text, keys.GetItem(k));
                        }
                        else
                        {
                            oMap2.SetField("ErrorStatusCode", errors.GetItem(k).GetContext());
                            oMap2.SetField("ErrorMessage", errors.GetItem(k).GetMessage());
                        }

                        rows.Add(oMap2);
                    }

                    // Called once per group with the group's table, the execution count as text,
                    // the per-item rows and the group's summed affected-row count.
                    state2.Initialize(table, executionCount + "", rows, num);
                }
            }
        }
    }
}
