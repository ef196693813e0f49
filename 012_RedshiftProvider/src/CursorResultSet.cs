using System;
using EvdeFen.Sql;using System.Data;using System.Collections;using System.Collections.Generic;using System.Text;
namespace RedshiftProvider
{
    /// <summary>
    /// Refer to the keyset for statement.
    /// </summary>
    internal class CursorResultSet : StoredProcResultSet
    {
        /// <summary>
        /// Whether the cursor fetch mode is forced.
        /// </summary>
        private Boolean forceCursor;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commandText">Query string</param>
        /// <param name="connection">Connection</param>
        /// <param name="parameters">Parameter collection</param>
        /// <param name="limit">Limit passed with the command</param>
        /// <param name="forceCursor">Force the cursor fetch mode</param>
        protected internal CursorResultSet(String commandText, RedshiftConnection2 connection, EvdeFen.Sql.QueryParameterCollection parameters, Int32 limit, Boolean forceCursor) : base(connection, commandText, parameters, limit)
        {
            this.forceCursor = forceCursor;
        }
        /// <summary>
        /// Start the command with the cursor or the direct fetch mode.
        /// </summary>
        /// <param name="options">Ignored fetch options</param>
        /// <param name="isAsync">Asynchronous flag</param>
        /// <param name="sendOutput">Output flag</param>
        /// <returns>Reader</returns>
        protected internal override IChainCursor CreateFetchOperation(DataReaderOptions options, Boolean isAsync, Boolean sendOutput)
        {
            // Cursor fetch is used when it is forced or when either page-sizing check on the
            // connection is true; otherwise direct fetch is used.
            Boolean flag = this.forceCursor || PageSizing.w(base.GetConnection()) || PageSizing.u(base.GetConnection());
            // The options passed in are ignored and replaced by the mode chosen above.
            IChainCursor result = base.CreateFetchOperation(flag ? DataReaderOptions.CursorFetch : DataReaderOptions.DirectFetch, isAsync, sendOutput);
            return result;
        }
        /// <summary>
        /// There is no work to run for this type of result set.
        /// </summary>
        protected internal override void OnRun()
        {
        }
    }
}
