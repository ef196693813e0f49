/*
 * Runs a parsed kill statement. Unless StringUtil.Xh holds for the query id, it sets that id's
 * EntryCache flag to false, then returns a result set built with a limit of zero.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class KillQueryStatement : DataQueryBase
	{
		protected internal override void PrepareExecution()
		{
		}

		protected internal override IResultSet WrapResult(IResultSet rs)
		{
			IResultSet resultSet = rs;
			return resultSet;
		}

		protected internal override IResultSet ReadResult()
		{
			SqlKillStatement kill = parser.GetKill();
			string queryId = kill.GetQueryId();
			IResultSet result;
			if (!StringUtil.Xh(queryId))
			{
				EntryCache.SetFlag(queryId, false);
			}
			result = new ResultSetChain(context, null).WithLimit(0).GetResultSet();
			return result;
		}
		
		public KillQueryStatement()
		{
		}
	}
}
