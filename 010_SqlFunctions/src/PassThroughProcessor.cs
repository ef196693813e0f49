/*
 * Runs the select exactly as parsed. ApplyRewrites does nothing, ReadResult opens the base result
 * set, and WrapResult returns that result without wrapping it.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class PassThroughProcessor : SelectQueryRewriter
	{
		protected internal override void ApplyRewrites()
		{
		}

		protected internal override IResultSet ReadResult()
		{
			IResultSet result = this.OpenBaseResultSet();
			return result;
		}

		protected internal override IResultSet WrapResult(IResultSet resultSet)
		{
			IResultSet result = resultSet;
			return result;
		}
	}
}
