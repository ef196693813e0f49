/*
 * Runs CREATE, ALTER or DROP of a local view through the data access layer. On the first run, if
 * local view DDL is not allowed, the error names the operation.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class UpdateViewProcessor : DataQueryBase
	{
		protected internal override void OnPrepared()
		{
			base.OnPrepared();
			if (isFirstRun && !context.IsOperationAllowed(OperationFlags.LocalViewDdlFlag))
			{
				// Unknown remains when the statement matches none of the cases, for example a DROP
				// whose target type is not LOCAL VIEW.
				string view = "Unknown";
				if (parser.GetCreateView() != null)
				{
					view = "CREATE LOCAL VIEW";
				}
				else if (parser.GetAlterView() != null)
				{
					view = "ALTER LOCAL VIEW";
				}
				else if (parser.GetDrop() != null)
				{
					SqlDropStatement drop = parser.GetDrop();
					// The target type is compared without regard to case.
					if (StringUtil.EqualsIgnoreCase(drop.DropTargetType(), "LOCAL VIEW"))
					{
						view = "DROP LOCAL VIEW";
					}
				}

				throw ErrorFactory.CreateException("UpdateViewStatement", "The provider does not allow the \"{0}\" operation.", new object[] {view});
			}
		}

		protected internal override IResultSet ReadResult()
		{
			SQLQuery query = new SQLQuery(parser, fetchSize, (string)null, (string)null);
			IDataAccess dataAccess = GetDataAccess();
			statement = dataAccess.CreateStatement(query);
			IResultSet result = dataAccess.ExecuteQuery(statement, parameters, mode);
			return result;
		}
	}
}
