/*
 * Runs a stored query statement through a data session for one query table. The statement, session
 * and table are fixed at construction; Execute writes a console trace line when tracing is on and
 * returns the session's result set.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    using QueryParameter = EvdeFen.Sql.QueryParameter;
    using QueryParameterCollection = EvdeFen.Sql.QueryParameterCollection;
    using SqlTable = EvdeFen.Sql.SqlTable;

    internal class MockableQueryRunner
    {
        private SqlQueryStatement original;

        private IDataSession session;

        private SqlTable queryTable;

        public MockableQueryRunner(IDataSession session, SqlQueryStatement original, SqlTable queryTable)
        {
            this.original = original;
            this.queryTable = queryTable;
            this.session = session;
        }

        public IResultSet Execute(QueryParameterCollection queryParams, int limit)
        {
            IResultSet returnVal = null;
            if (ExecModel.TraceEnabled)
            {
                System.Console.Out.WriteLine("*** Executing mocked query *** " + original);
            }

            // The limit passed in goes straight to the session, with null in the fourth argument.
            returnVal = session.ExecuteStatement(original, queryParams, limit, null, queryTable);
            return returnVal;
        }
    }
}
