/*
 * Runs a prepared statement for one table through the execution context, tracing the query text
 * when tracing is on; the single flag is passed negated to ExecuteWithChain.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class MockQueryExecutor
	{
		private IDataStatement statement;
		private ExecutionContext context;
		private SqlTable table;
		private bool isSingle;

		public MockQueryExecutor(ExecutionContext executionContext, IDataStatement dataStatement, SqlTable sqlTable, bool single)
		{
			statement = dataStatement;
			table = sqlTable;
			context = executionContext;
			isSingle = single;
		}

		public IResultSet Execute(QueryParameterCollection parameters, int rowCount)
		{
			if (ExecutionModel.TracingEnabled) {
				ExecutionModel.TraceMessage("*** Executing mocked query *** " + statement.GetQuery().GetQuery().GetStatement());
			}

			IResultSet ret = context.ExecuteWithChain(statement, parameters, rowCount, !isSingle, null, table);

			return ret;
		}
	}
}
