/*
 * Backs up a table by renaming it to the backup name, and restores it by dropping whatever table
 * holds the original name and renaming the backup back. No rows are copied, so after CreateBackup
 * the original name is free and the backup table alone holds the data. CreateBackup runs only in
 * the pending state and RestoreBackup only in the copied state, and each switches the state when
 * its rename succeeds.
 */
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System;

    internal sealed class RenameBackupStrategy : TableBackupStrategy
    {
        public RenameBackupStrategy(DataAccessBase2 main, ILogger logger) : base(main, logger)
        {
        }

        public override void CreateBackup(SqlTable table)
        {
            if (this.HasState(StatePending))
            {
                // A leftover table with the backup name is dropped first; a failed drop, for
                // example when no such table exists, is logged at level 5 and ignored, and the
                // rename still runs.
                SqlTable table2 = GetBackupTable(table);
                try
                {
                    TableSql.DropTable(this.dataAccess, table2);
                }
                catch (Exception exception2)
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(5, "SQL " + "Transc", "[ |Q-Id]\t[{2}|{3}] Unable to drop the table '{0}' for backup. Error: {1}", new string[] { table.GetFullName(), StringUtil.GetMessage(exception2), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                }
                try
                {
                    TableSql.RenameTable(this.dataAccess, table, table2);
                    // Set only when the rename succeeds; a rethrown failure leaves the strategy
                    // pending.
                    this.currentState = StateCopied;
                }
                catch (Exception exception3)
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(2, "SQL " + "Transc", "[ |Q-Id]\t[{2}|{3}] Unable to rename the table '{0}' for backup. Error: {1}", new string[] { table.GetFullName(), StringUtil.GetMessage(exception3), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                    throw;
                }
            }
        }

        public override void RestoreBackup(SqlTable table)
        {
            if (this.HasState(StateCopied))
            {
                try
                {
                    // The current table must be dropped before the backup can take its name. A
                    // failed drop, for example when the table was not recreated, is logged at
                    // level 5 and the rename still runs.
                    TableSql.DropTable(this.dataAccess, table);
                }
                catch (Exception exception)
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(5, "SQL " + "Transc", "[ |Q-Id]\t[{2}|{3}] Unable to drop the table '{0}' for restoration. Error: {1}", new string[] { table.GetFullName(), StringUtil.GetMessage(exception), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                }
                // The backup name is computed again, since this strategy keeps no reference to the
                // table it renamed.
                SqlTable table2 = GetBackupTable(table);
                try
                {
                    TableSql.RenameTable(this.dataAccess, table2, table);
                    // DropBackup is not called because the rename has turned the backup back into
                    // the original table; the state is reset directly instead.
                    this.currentState = StatePending;
                }
                catch (Exception exception2)
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(2, "SQL " + "Transc", "[ |Q-Id]\t[{2}|{3}] Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", new string[] { table.GetFullName(), StringUtil.GetMessage(exception2), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                    throw;
                }
            }
        }
    }
}
