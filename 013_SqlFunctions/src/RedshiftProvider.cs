/*
 * Subclass of NpgsqlProvider that sets its provider name to the same fixed string it returns as
 * its default connection name.
 */
namespace SqlFunctions
{
	internal sealed class RedshiftProvider : NpgsqlProvider
	{
		public RedshiftProvider()
		{
			SetProviderName("System.Data.CData.Redshift");
		}

		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			return "System.Data.CData.Redshift";
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			return new RedshiftProvider();
		}
	}
}
