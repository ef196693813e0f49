/*
 * Base class for the backup strategies. It holds the data access object, the logger and a state
 * that starts as pending, and it supplies the state test, the backup table name and a DropBackup
 * that removes the backup table once one exists. Subclasses move the state between pending and
 * copied.
 */
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System;

    internal abstract class TableBackupStrategy
    {
        /// <summary>
        /// The two states are distinct bits, so HasState tests them with a bitwise AND; for
        /// example, testing for 2 while the current state is 1 gives 0, which is false.
        /// </summary>
        public static readonly int StateCopied = 2;
        public static readonly int StatePending = 1;
        protected internal ILogger logger;
        protected internal DataAccessBase2 dataAccess;
        protected internal int currentState;

        public TableBackupStrategy(DataAccessBase2 main, ILogger logger)
        {
            this.dataAccess = main;
            this.logger = logger;
            this.currentState = StatePending;
        }

        public abstract void CreateBackup(SqlTable table);
        public abstract void RestoreBackup(SqlTable table);
        public void DropBackup(SqlTable table)
        {
            if (this.HasState(StateCopied))
            {
                SqlTable table2 = GetBackupTable(table);
                try
                {
                    // On success the state returns to pending; a failure is logged and swallowed,
                    // which leaves the state copied so that a later call can try again.
                    TableSql.DropTable(this.dataAccess, table2);
                    this.currentState = StatePending;
                }
                catch (Exception exception)
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(2, "SQL " + "Transc", "[ |Q-Id]\t[{2}|{3}] Unable to drop the backup table of '{0}'. Error: {1}", new string[] { table.GetFullName(), StringUtil.GetMessage(exception), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                }
            }
        }

        public bool HasState(int state)
        {
            return ((state & this.currentState) > 0);
        }

        protected internal static SqlTable GetBackupTable(SqlTable table)
        {
            // The backup lives in the same catalog and schema, with a fixed suffix added to its
            // name. "T" becomes "T(evdefen_backup_table)".
            return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "(evdefen_backup_table)");
        }
    }
}
