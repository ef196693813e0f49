using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Tracks whether a backup of the table currently exists, and allows a backup to be taken,
	/// restored or dropped only from the matching state.
	/// </summary>
	internal abstract class BackupStrategyBase
	{
		/// <summary>
    /// Original state, no backup taken
    /// </summary>
		public static readonly int StateOriginal = 1;

    /// <summary>
    /// Backed up state
    /// </summary>
		public static readonly int StateBackedUp = 2;

    /// <summary>
    /// Plugin connection
    /// </summary>
		protected internal DataAccessBase3 Provider;
    
    /// <summary>
    /// Logger
    /// </summary>
		protected internal ILogger Logger;

    /// <summary>
    /// Temp backup status
    /// </summary>
		protected internal int State;
		
    /// <summary>
    /// Subclasses must call this only in StateOriginal and move to StateBackedUp only after the
    /// backup succeeds.
    /// </summary>
    public abstract void BackupTable(SqlTable table);
		public abstract void RestoreTable(SqlTable original_table);

		/// <summary>
		/// Creates an instance of the <see cref="BackupStrategyBase"/> class
		/// </summary>
		/// <param name="plugin_connection">Plugin connection</param>
		/// <param name="logger">Logger</param>
		public BackupStrategyBase(DataAccessBase3 plugin_connection, ILogger logger)
		{
			Provider = plugin_connection;
			Logger = logger;
			State = BackupStrategyBase.StateOriginal;
		}

    public void DropBackupTable(SqlTable original_table)
    {
      // Without a backup, dropping is a no-op. A failed drop is logged, and State stays backed up
      // so a later call can retry.
      if (!IsInState(BackupStrategyBase.StateBackedUp))
        return;

      var backup_table = BackupStrategyBase.BackupTableOf(original_table);

      try
      {
        SqlTableOps.DropTable(Provider, backup_table);
        State = BackupStrategyBase.StateOriginal;
      }
      catch(Exception e)
      {
        if(Logger != null)
        {
          Logger.Log(
            2, "",
            "Unable to drop the backup table of '{0}'. Error: {1}",
            new string[]
            {
                original_table.GetFullName(), Utilities.GetExceptionMessage(e)
            });
        }
      }
    }

		public bool IsInState(int s)
		{
			// A bitwise test, so the states behave as flags: 1 and 2 share no bits, and a combined
			// value such as 3 would match both.
			var ret = (State & s) > 0;
			return ret;
		}

    protected internal static SqlTable BackupTableOf(SqlTable table)
    {
      // The backup name is derived only from the table name: table T gives
      // "T(evdefen_backup_table)" in the same catalog and schema.
      SqlTable backup_table = new SqlTable(
        table.GetCatalog(), table.GetSchema(), table.GetName() + "(evdefen_backup_table)");

      return backup_table;
    }
	}
}
