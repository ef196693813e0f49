/*
 * Keeps HavingClauseRewriter's column map but builds no statement: BuildStatement always returns
 * null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class NoOpRewriter : HavingClauseRewriter
	{
		public NoOpRewriter( PushdownAnalyzer analyzer ) : base( analyzer )
		{
		}

		protected override SqlQueryStatement BuildStatement( PushdownAnalyzer analyzer )
		{
			SqlQueryStatement statement = null;
			
			return statement;
		}
	}
}
