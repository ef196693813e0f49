namespace SqlFunctions
{
	/// <summary>
	/// Dialect for the System.Data.SQLite .NET driver.
	/// </summary>
	internal sealed class SqliteAdoProvider : SqliteProvider
	{
		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			return "System.Data.SQLite";
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			return new SqliteAdoProvider();
		}
	}
}
