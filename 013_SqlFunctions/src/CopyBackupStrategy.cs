/*
 * Backs up a table by copying its rows into a companion table named by BackupTableOf, and restores
 * it by emptying the original and copying those rows back. State gates both directions:
 * BackupTable runs only from the original state and marks the table backed up once the copy
 * succeeds, while RestoreTable runs only when backed up, drops the companion table and returns to
 * the original state. Every failure is logged at level 2 and rethrown to the caller.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Copy existing table to temporary table for preparation of INSERT/UPDATE/UPSERT
	/// </summary>
	internal sealed class CopyBackupStrategy : BackupStrategyBase
	{
		/// <summary>
		/// Creates an instance of the <see cref="CopyBackupStrategy"/> class
		/// </summary>
		/// <param name="plugin_connection">Plugin connection</param>
		/// <param name="logger">Logger</param>
		public CopyBackupStrategy(DataAccessBase3 plugin_connection, ILogger logger) : base(plugin_connection, logger)
		{
		}

		public override void BackupTable(SqlTable table)
		{
      if (!IsInState(StateOriginal))
        return;

			SqlTable temporary_table = BackupStrategyBase.BackupTableOf(table);
			try
			{
				// The table returned by the provider replaces the derived name, so the row copy
				// below targets whatever table the provider actually created.
				temporary_table = Provider.CreateTempTable(table, temporary_table, true);
			}
			catch (Exception e)
			{
				if (Logger != null) Logger.Log(
					2, "",
					"Unable to create the backup table of the '{0}' for backup. Error: {1}", new string[] { table.GetFullName(), Utilities.GetExceptionMessage(e) });

				throw;
			}

			try
			{
				SqlTableOps.CopyTableRows(Provider, table, temporary_table);
				// The state changes only after the copy succeeds, so a failed copy leaves the
				// original state and a later BackupTable call tries again.
				State = BackupStrategyBase.StateBackedUp;
			}
			catch (Exception e)
			{
				if (Logger != null) Logger.Log(
					2, "",
					"Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", new string[] { table.GetFullName(), Utilities.GetExceptionMessage(e) });

				throw;
			}
		}

      public override void RestoreTable(SqlTable table)
      {
      if (!IsInState(BackupStrategyBase.StateBackedUp))
        return;

      try
			{
        // The original is emptied first so the copy back reproduces the backed-up rows instead of
        // adding to current ones; if this fails, the state stays backed up and the backup is
        // untouched.
        SqlTableOps.DeleteAllRows(Provider, table);
			}
      catch (Exception e)
      {
        if(Logger != null)
        {
          Logger.Log(
            2, "",
            "Unable to clear rows of the original table '{0}'. Error: {1}",
            new string[]
            {
              table.GetFullName(), Utilities.GetExceptionMessage(e)
            });
        }

        throw;
      }

			SqlTable temporary_table = BackupStrategyBase.BackupTableOf(table);
			try
			{
				SqlTableOps.CopyTableRows(Provider, temporary_table, table);

				// Drop the backup table
				this.DropBackupTable(table);

				// DropBackupTable logs and swallows its own failure without changing state, so
				// this assignment still returns the strategy to the original state once the rows
				// are copied back.
				State = BackupStrategyBase.StateOriginal;
			}
			catch (Exception e)
			{
				if (Logger != null) Logger.Log(
					2, "",
					"Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", new string[] { table.GetFullName(), Utilities.GetExceptionMessage(e) });

				throw;
			}
    }
	}
}
