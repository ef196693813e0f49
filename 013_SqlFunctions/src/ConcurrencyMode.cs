/*
 * Decides whether a query may run in parallel. An instance holds a level: 0 means serial and 1
 * means parallel. ResolveLevel lowers a parallel level to serial when the connection settings or
 * the statement type rule it out. It returns any other level unchanged.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal sealed class ConcurrencyMode
    {
        public static int SerialLevel = 0;
        public static int ParallelLevel = 1;
        /// <summary>
        /// Static initializers run in text order, so SerialLevel and ParallelLevel are already set
        /// when these two instances are built. If these lines moved above those fields, both
        /// instances would get level 0.
        /// </summary>
        public static ConcurrencyMode Parallel = new ConcurrencyMode(ParallelLevel);
        public static ConcurrencyMode Serial = new ConcurrencyMode(SerialLevel);
        private int level;

        public ConcurrencyMode(int level)
        {
            this.level = level;
        }

        protected internal ConcurrencyMode()
            : this(ConcurrencyMode.SerialLevel)
        {
        }

        public int ResolveLevel(IDataConnection connection, SQLQuery query)
        {
            if (this.level == ConcurrencyMode.ParallelLevel)
            {
                // If parsing MaxThreads fails, the default of 5 is used, so the check goes on. A
                // value of 1 or less, such as "1", forces serial.
                if (ConcurrencyMode.ParseIntOrDefault(connection.GetConnectionProperty("MaxThreads"), 5) <= 1)
                {
                    return ConcurrencyMode.SerialLevel;
                }
                if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("HTTPTestFile")))
                {
                    return ConcurrencyMode.SerialLevel;
                }
                if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("GenerateHTTPTestFile")))
                {
                    return ConcurrencyMode.SerialLevel;
                }
                StatementType statementType = query.GetQuery().GetStatementType();
                // Only SELECT and GETDELETED statements keep the parallel level; every other
                // statement type runs serially.
                if (!(statementType == StatementType.SELECT || statementType == StatementType.GETDELETED))
                {
                    return ConcurrencyMode.SerialLevel;
                }
            }
            return this.level;
        }

        protected internal static int ParseIntOrDefault(string value, int defaultValue)
        {
            try
            {
                return Utilities.ParseIntOrDefault(value, defaultValue);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
