/*
 * Keeps only the most recently visited row in Result for the caller.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class ResultCallback : IRowVisitor {
		public ResultRow Result;

		public void Visit(ResultRow a) {
			Result = a;
		}
	}
}
