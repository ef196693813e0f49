namespace SqlFunctions
{
	/// <summary>
	/// The PostgreSQL dialect is used for postgres and redshift.
	/// </summary>
	internal class NpgsqlProvider : PostgresProvider
	{
		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			return "Npgsql";
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			return new NpgsqlProvider();
		}

		/// <inheritdoc/>
		public NpgsqlProvider()
		{
		}
	}
}
