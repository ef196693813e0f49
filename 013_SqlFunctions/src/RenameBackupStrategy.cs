using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Rename existing table to a backup table for preparation of INSERT/UPDATE/UPSERT
	/// </summary>
	internal sealed class RenameBackupStrategy : BackupStrategyBase
	{
		/// <summary>
		/// Creates an instance of the <see cref="RenameBackupStrategy"/> class
		/// </summary>
		/// <param name="plugin_connection">Plugin connection</param>
		/// <param name="logger">Logger</param>
		public RenameBackupStrategy(DataAccessBase3 plugin_connection, ILogger logger) : base(plugin_connection, logger)
		{
		}

		public override void BackupTable(SqlTable table)
		{
      // Backing up is a no-op when a backup is already held, so an existing backup is never
      // overwritten.
      if (!IsInState(BackupStrategyBase.StateOriginal))
        return;

      var backup_table = BackupStrategyBase.BackupTableOf(table);
      try
      {
				// Removes any leftover backup table with this name. A failure is only logged,
				// because the rename below reports a real conflict.
				SqlTableOps.DropTable(Provider, backup_table);
			}
			catch (Exception e)
			{
				if (Logger != null) Logger.Log(
					5, "",
					"Unable to drop the table '{0}' for backup. Error: {1}", new string[] { table.GetFullName(), Utilities.GetExceptionMessage(e) });
			}

			try
			{
        // After the rename the original table no longer exists, and the caller must recreate it
        // before writing.
        SqlTableOps.RenameTable(Provider, table, backup_table);
        State = BackupStrategyBase.StateBackedUp;
      }
			catch (Exception e)
			{
				if (Logger != null) Logger.Log(
					2, "",
					"Unable to rename the table '{0}' for backup. Error: {1}", new string[] { table.GetFullName(), Utilities.GetExceptionMessage(e) });

				throw;
			}
		}

    public override void RestoreTable(SqlTable table)
    {
      if (!IsInState(BackupStrategyBase.StateBackedUp))
        return;

      try
      {
        // The current table must be dropped before the backup can be renamed into its name. A
        // failed drop, for example when the table was not recreated, is logged and the rename
        // still runs.
        SqlTableOps.DropTable(Provider, table);
      }
      catch (Exception e)
      {
        if (Logger != null) Logger.Log(
          5, "",
          "Unable to drop the table '{0}' for restoration. Error: {1}", new string[] { table.GetFullName(), Utilities.GetExceptionMessage(e) });
      }

      var backup_table = BackupStrategyBase.BackupTableOf(table);
      try
      {
        // State returns to original only after the rename succeeds. A failure here leaves the
        // table missing and the backup still present.
        SqlTableOps.RenameTable(Provider, backup_table, table);
        State = BackupStrategyBase.StateOriginal;
      }
      catch (Exception e)
      {
        if (Logger != null) Logger.Log(
          2, "",
          "Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", new string[] { table.GetFullName(), Utilities.GetExceptionMessage(e) });

        throw;
      }
    }
	}
}
