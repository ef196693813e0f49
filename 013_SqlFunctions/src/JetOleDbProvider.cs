/*
 * OLE DB provider variant that changes only the default connection name and what ResolveAlias
 * constructs.
 */
namespace SqlFunctions
{
	internal sealed class JetOleDbProvider : OleDbProvider
	{
		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			return "Microsoft.Jet.OLEDB.4.0";
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			return new JetOleDbProvider();
		}
	}
}
