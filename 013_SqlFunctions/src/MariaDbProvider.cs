/*
 * Variant of MySqlProviderBase that overrides only the default connection name and the object
 * ResolveAlias constructs.
 */
namespace SqlFunctions
{
	internal sealed class MariaDbProvider : MySqlProviderBase
	{
		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			return "org.mariadb.jdbc.Driver";
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			return new MariaDbProvider();
		}
	}
}
