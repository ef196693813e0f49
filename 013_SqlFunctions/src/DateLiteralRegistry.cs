/*
 * Holds the process-wide list of date-literal handlers and looks one up by a formula column's
 * name. The list is built lazily on the first lookup, under a lock, from the AllowDateLiterals
 * setting; only the value All, in any case, fills it. Each handler is bound to the connection
 * passed on that first call, and later lookups reuse those instances whatever connection they
 * pass. FindHandler returns the shared handler for a parameterless literal, or a fresh copy with
 * an offset for a literal with one suitable parameter. It returns null when nothing matches or no
 * list was built.
 */
using EvdeFen.Sql;
using System;
using System.Threading;

namespace SqlFunctions {
    //the filters were: yesterday, tomorrow, today, last/this/next week/...
    internal sealed class DateLiteralRegistry
    {
        /// <summary>
        /// Null until InitializeHandlers sees the setting All; after that it is only read, through
        /// CountItems and GetItem.
        /// </summary>
        protected internal static ItemList<DateLiteral> literalHandlers;
        /// <summary>
        /// Uses double-checked locking, so only one thread builds the list. Readers that find it
        /// fully built skip the lock.
        /// </summary>
        protected internal static void InitializeHandlers(ConnectionBase connection)
        {
            var lockObject = default(object);
            bool flag = handlersReady;
            if (!flag)
            {
                // The setting defaults to All, so the list is built unless configured otherwise;
                // an empty value skips the lock and leaves the list null.
                string configAsString = ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.AllowDateLiterals, "All");
                flag = Utilities.IsNullOrEmpty(configAsString);
                if (!flag)
                {
                    var lockTaken = false;
                    try
                    {
                        // syncRoot is assigned to lockObject in the same call, so finally exits
                        // the object that was entered, and lockTaken tells finally whether the
                        // enter succeeded.
                        System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
                        // Second check inside the lock: a thread that waited while another built
                        // the list finds it non-null and leaves it alone.
                        flag = (literalHandlers != null);
                        if (!flag)
                        {
                            // Any value other than All leaves the list null and handlersReady
                            // false, so each later lookup reads the setting and takes the lock
                            // again.
                            flag = Utilities.EqualsIgnoreCase("All", configAsString);
                            if (flag)
                            {
                                literalHandlers = new ItemList<DateLiteral>();
                                literalHandlers.Add(new YesterdayLiteral(connection));
                                literalHandlers.Add(new TodayLiteral(connection));
                                literalHandlers.Add(new TomorrowLiteral(connection));
                                literalHandlers.Add(new LastWeekLiteral(connection));
                                literalHandlers.Add(new ThisWeekLiteral(connection));
                                literalHandlers.Add(new NextWeekLiteral(connection));
                                literalHandlers.Add(new LastMonthLiteral(connection));
                                literalHandlers.Add(new ThisMonthLiteral(connection));
                                literalHandlers.Add(new NextMonthLiteral(connection));
                                literalHandlers.Add(new LastQuarterRange(connection));
                                literalHandlers.Add(new ThisQuarterRange(connection));
                                literalHandlers.Add(new NextQuarterRange(connection));
                                literalHandlers.Add(new LastYearRange(connection));
                                literalHandlers.Add(new ThisYearRange(connection));
                                literalHandlers.Add(new NextYearRange(connection));
                                literalHandlers.Add(new Last90DaysRange(connection));
                                literalHandlers.Add(new Next90DaysRange(connection));
                                literalHandlers.Add(new LastNDaysRange(connection));
                                literalHandlers.Add(new NextNDaysRange(connection));
                                literalHandlers.Add(new LastNWeeksRange(connection));
                                literalHandlers.Add(new NextNWeeksRange(connection));
                                literalHandlers.Add(new LastNMonthsRange(connection));
                                literalHandlers.Add(new NextNMonthsRange(connection));
                                literalHandlers.Add(new LastNQuartersRange(connection));
                                literalHandlers.Add(new NextNQuartersRange(connection));
                                literalHandlers.Add(new LastNYearsRange(connection));
                                literalHandlers.Add(new NextNYearsRange(connection));
                                // Set last, after every Add, so a reader that sees true through
                                // the volatile field finds the list complete.
                                handlersReady = true;
                            }
                        }
                    }
                    finally {
                        flag = !lockTaken;
                        if (!flag)  
                        {
                            System.Threading.Monitor.Exit(lockObject);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Needs a formula with a non-null name; a null formula or name returns null without
        /// building the list. Handlers are tried in list order, and the first name match is used.
        /// </summary>
        protected internal static DateLiteral FindHandler(SqlFormulaColumn formula, ConnectionBase connection)
        {
            bool flag = formula != null && formula.GetColumnName() != null;
            DateLiteral result;
            if (flag)
            {
                InitializeHandlers(connection);
                flag = (literalHandlers != null);
                if (flag)
                {
                    for (int i = 0; i < literalHandlers.CountItems(); i++)
                    {
                        DateLiteral literal = literalHandlers.GetItem(i);
                        flag = Utilities.EqualsIgnoreCase(formula.GetColumnName(), literal.LiteralName());
                        if (flag)
                        {
                            // With no parameters the shared literal is returned as is.
                            SqlCollection<SqlExpression> parameters = formula.GetParameters();
                            flag = parameters.Size() > 0;
                            if (flag)
                            {
                                SqlValue sqlValue = parameters.Get(0).Evaluate();
                                // A parameter is accepted only when it is the sole one, its
                                // evaluated value has data type 11 and GetValueAsInt(0) is above
                                // 0; anything else, such as TODAY(1, 2), throws.
                                flag = (parameters.Size() == 1 && sqlValue.GetDataType() == 11 && sqlValue.GetValueAsInt(0) > 0);
                                if (flag)
                                {
                                    // The offset is stored on a new instance of the handler, so
                                    // each lookup keeps its own value.
                                    literal = (DateLiteral)Activator.CreateInstance(literal.GetType(), literal.dataConnection);
                                    literal.SetOffset(sqlValue.GetValueAsInt(1));
                                }
                                else
                                {
                                    // The message names the literal as it is written in the query.
                                    throw new Exception(string.Format(ErrorThrower.W("Invalid parameter in literal '{0}'", new object[0]), formula.GetColumnName()));
                                }
                            }
                            result = literal;
                            return result;
                        }
                    }
                }
            }
            result = null;
            return result;
        }
        private static object syncRoot = new object();
        /// <summary>
        /// volatile, so the unlocked first check in InitializeHandlers sees the write made under
        /// the lock by another thread.
        /// </summary>
        private static volatile bool handlersReady;
    }
}
