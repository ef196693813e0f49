using System;

namespace MongoDbProvider
{
    /**
     * This class represents the parallel paging mode of a query.
     */

    using EvdeFen.Sql;

    sealed class ExecutionMode
    {
        /**
         * Construct an ExecutionMode.
         *
         * @param value  value
         */
        public ExecutionMode(int value)
        {
            mode = value;
        }

        private int mode;

        /**
         * No parallel paging.
         */
        public static int Off = 0;

        /**
         * Parallel paging when the connection and the query allow it.
         */
        public static int On = 1;

        /**
         * Parallel paging.
         */
        public static int Forced = 2;

        public static ExecutionMode OnMode = new ExecutionMode(On);

        public static ExecutionMode OffMode = new ExecutionMode(Off);

        public static ExecutionMode ForcedMode = new ExecutionMode(Forced);

        protected internal ExecutionMode() : this(Off)
        {
        }

        /**
         * Check if paging is necessary for the query;
         *
         * @param connection  connection
         * @param query       query
         * @return the resolved mode
         */
        public int ResolveMode(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.SQLQuery query)
        {
            // Off and Forced are returned unchanged. Only On is narrowed down by the checks that
            // follow.
            if (mode != ExecutionMode.On)
            {
                return mode;
            }
            else {
                // Parallel paging needs more than one thread. A "MaxThreads" value that is missing
                // or unreadable counts as 5.
                if (ParseIntOrDefault(connection.GetConnectionProperty("MaxThreads"), 5) <= 1)
                {
                    return Off;
                }
                else if (!StringUtil.IsEmpty(connection.GetConnectionProperty("HTTPTestFile")))
                {
                    return Off;
                }
                else if (!StringUtil.IsEmpty(connection.GetConnectionProperty("GenerateHTTPTestFile")))
                {
                    return Off;
                }
                else {
                    EvdeFen.Sql.StatementType statementType = query.GetQuery().GetStatementType();

                    // Only SELECT and GETDELETED statements are paged in parallel.
                    if (statementType != EvdeFen.Sql.StatementType.SELECT && statementType != EvdeFen.Sql.StatementType.GETDELETED)
                    {
                        return Off;
                    }
                }
            }

            return mode;
        }

        /**
         * Convert type from string to int with default
         *
         * @param value         a string
         * @param defaultValue  the default value for exception handling
         * @return int value
         */
        protected internal static int ParseIntOrDefault(String value, int defaultValue)
        {
            // A parse failure of any kind gives the default instead of an error.
            try
            {
                return StringUtil.eD(value, defaultValue);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }
    }
}
