/*
 * Accepts a sync statement without doing any work. Preparation and result wrapping add nothing,
 * and ReadResult returns a result set with a zero limit.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class NoOpSyncStatement : DataQueryBase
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
			IResultSet result = new ResultSetChain(context, null).WithLimit(0).GetResultSet();
			return result;
		}
		
		public NoOpSyncStatement()
		{
		}
	}
}
