/*
 * A result set for a prepared statement that records whether it is a SELECT and keeps the
 * parameters and execute mode it was last given. Any fetch operation it creates starts a
 * CommandRequest in the INIT state with the command text and those values, whatever option was
 * requested. BindParameters stores the values before calling Reopen, so a fetch created after that
 * carries them.
 */
using EvdeFen.Sql;

namespace RedshiftProvider
{
    internal sealed class QueryResultSet : StoredProcResultSet
    {
        private bool isSelect = false;
        private QueryParameterCollection parameters = null;
        private int executeMode = 0;

        public QueryResultSet(string commandText, bool selectStatement, RedshiftConnection2 connection) : base(connection, commandText)
        {
            isSelect = selectStatement;
        }

        protected internal override IChainCursor CreateFetchOperation(DataReaderOptions type, bool firstFlag, bool secondFlag)
        {
            // The requested type is ignored; parameters stay null and the mode stays 0 until
            // BindParameters is called.
            return ProtocolRunner.Start(new CommandRequest(DataReaderOptions.INIT, firstFlag, secondFlag, GetCommandText(), ((ResultSetBase)this).GetConnection(), this, parameters, executeMode));
        }

        internal void BindParameters(QueryParameterCollection queryParameters, int mode, bool firstFlag, bool secondFlag)
        {
            parameters = queryParameters;
            executeMode = mode;
            Reopen(firstFlag, secondFlag);
        }

        protected internal override void OnRun()
        {
            // Calls the base implementation directly with STOPPED and discards the result, so
            // running does not send a CommandRequest.
            base.CreateFetchOperation(DataReaderOptions.STOPPED, false, false);
        }

        public bool IsSelect()
        {
            bool result = isSelect;
            return result;
        }
    }
}
