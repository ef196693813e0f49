/*
 * Runs a DROP TABLE statement unchanged through the provider's data access, after checking on the
 * first run that DDL operations are allowed.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class DropTableProcessor : DataQueryBase
	{
		protected internal override IResultSet ReadResult()
		{
			SQLQuery query = new SQLQuery(parser, fetchSize, (string)null, (string)null);
			IDataAccess dataAccess = GetDataAccess();
			statement = dataAccess.CreateStatement(query);
			IResultSet result = dataAccess.ExecuteQuery(statement, parameters, mode);
			return result;
		}

		protected internal override void OnPrepared()
		{
			base.OnPrepared();
			if (isFirstRun && !context.IsOperationAllowed(OperationFlags.DdlFlag))
			{
				throw ErrorFactory.CreateException("DropTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] {"DROP"});
			}
		}
	}
}
