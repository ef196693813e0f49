/*
 * Backs up a table by copying its rows into a separate table, and restores it by emptying the
 * original and copying the rows back. CreateBackup acts only in the pending state and moves to
 * copied once the copy succeeds. RestoreBackup acts only in the copied state, then drops the
 * backup and returns to pending. The table made by CreateBackup is kept in backupTable, so the
 * restore copies from that same table.
 */
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System;

    internal sealed class MergeBackupStrategy : TableBackupStrategy
    {
        /// <summary>
        /// Set as soon as the backup table exists, even if the row copy that follows then fails.
        /// </summary>
        private SqlTable backupTable;

        public MergeBackupStrategy(DataAccessBase2 main, ILogger logger) : base(main, logger)
        {
        }

        public override void CreateBackup(SqlTable table)
        {
            if (this.HasState(StatePending))
            {
                SqlTable table2 = GetBackupTable(table);
                try
                {
                    // The table returned by CreateTempTable replaces the computed backup name and
                    // is the table the rows are copied into.
                    table2 = this.dataAccess.CreateTempTable(table, table2, true);
                    this.backupTable = table2;
                }
                catch (Exception exception2)
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(2, "SQL " + "Transc", "[ |Q-Id]\t[{2}|{3}] Unable to create the backup table of the '{0}' for backup. Error: {1}", new string[] { table.GetFullName(), StringUtil.GetMessage(exception2), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                    throw;
                }
                try
                {
                    TableSql.CopyRows(this.dataAccess, table, table2);
                    // The state changes only after both the creation and the copy succeed, so a
                    // failed copy leaves the strategy pending and RestoreBackup then does nothing.
                    this.currentState = StateCopied;
                }
                catch (Exception exception3)
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(2, "SQL " + "Transc", "[ |Q-Id]\t[{2}|{3}] Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", new string[] { table.GetFullName(), StringUtil.GetMessage(exception3), "SQL ", "Transc" }, "SQL ", "Transc");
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
                    // The original is emptied first because CopyRows only inserts; without this
                    // step the restored table would hold both its current rows and the backup
                    // rows.
                    TableSql.ClearTable(this.dataAccess, table);
                }
                catch (Exception exception)
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(2, "SQL " + "Transc", "[ |Q-Id]\t[{2}|{3}] Unable to clear rows of the original table '{0}'. Error: {1}", new string[] { table.GetFullName(), StringUtil.GetMessage(exception), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                    throw;
                }
                // Falls back to the computed backup name when CreateBackup recorded no table.
                SqlTable table2 = this.backupTable ?? GetBackupTable(table);
                try
                {
                    TableSql.CopyRows(this.dataAccess, table2, table);
                    // DropBackup logs and swallows its own failure, so the state below returns to
                    // pending even when the backup table could not be dropped.
                    this.DropBackup(table);
                    this.currentState = StatePending;
                }
                catch (Exception exception2)
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(2, "SQL " + "Transc", "[ |Q-Id]\t[{2}|{3}] Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", new string[] { table.GetFullName(), StringUtil.GetMessage(exception2), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                    throw;
                }
            }
        }
    }
}
