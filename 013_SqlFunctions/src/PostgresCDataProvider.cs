/*
 * Postgres provider variant that sets its provider name to the same fixed string it returns as its
 * default connection name.
 */
namespace SqlFunctions
{
	internal sealed class PostgresCDataProvider : PostgresProvider
	{
		public PostgresCDataProvider()
		{
			SetProviderName("System.Data.CData.PostgreSQL");
		}

		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			return "System.Data.CData.PostgreSQL";
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			return new PostgresCDataProvider();
		}
	}
}
