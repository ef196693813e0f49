/*
 * Presents a sequential page provider through a page pool. AdvanceQuery asks the sequential
 * provider whether more pages exist, calls its Fetch, and then blocks on the pool for the next
 * page, which becomes the current buffer. The pool is stored in the symbol table under BufferKey,
 * so any code holding that table can reach it. All other members forward straight to the wrapped
 * provider. CloseInner closes that provider and then resets the pool.
 */
using System;

namespace MongoDbProvider
{
    /**
     * Wrapper class of the page provider.
     */

    using EvdeFen.Sql;

    sealed class BufferedPageProvider : IRowSource, IRowCollection
    {
        /// <summary>
        /// Readonly instance field, not a constant; it is the name under which the constructor
        /// stores the pool in the symbols table.
        /// </summary>
        public readonly String BufferKey = "QueryPageBuffer";

        private IRowSet pagePool;
        private SequentialPageProvider pages;
        private int timeoutMillis;
        private IRowAccessor currentBuffer;

        public BufferedPageProvider(ProviderFactory factory, MongoDbConnection2 connection, ISymbolTable symbols, ParameterMap map, EvdeFen.Sql.IDataStatement iDataStatement, EvdeFen.Sql.SQLQuery iDataQuery, Object client, int pageSize)
        {
            pages = new SequentialPageProvider(factory, connection, symbols, map, iDataStatement, iDataQuery, client, pageSize);
            // Pool capacity comes from the PageBufferMaxPages option and falls back to 15 when the
            // connection has none.
            this.pagePool = new PagePool(connection.GetIntOptionOrDefault(DbOptions.PageBufferMaxPages, 15), connection);

            // The property is read as seconds. When it is empty, timeoutMillis keeps its default
            // of 0.
            string connectionProperty = connection.GetConnectionProperty("Timeout");
            if (!StringUtil.IsEmpty(connectionProperty))
            {
                // The result of StringUtil.eD is multiplied by 1000, so "20" gives 20000 ms. Any
                // result of zero or less is replaced by -1.
                timeoutMillis = StringUtil.eD(connectionProperty, -1) * 1000;
                if (timeoutMillis <= 0)
                    timeoutMillis = -1;
            }

            symbols.Mb(BufferKey, this.pagePool);
        }

        /// <summary>
        /// Holds the page from the last successful AdvanceQuery, and stays null until the first
        /// one.
        /// </summary>
        public IRowAccessor GetCurrentBuffer()
        {
            IRowAccessor curBlock = currentBuffer;
            return curBlock;
        }

        public void CloseInner()
        {
            pages.CloseInner();
            this.pagePool.Reset();
        }

        public bool AdvanceQuery()
        {
            bool hasMore = pages.AdvanceQuery();
            if (!hasMore)
                return false;
            else
            {
                pages.Fetch();
                // If the pool returns null within the timeout, AdvanceQuery reports false even
                // though the wrapped provider said more pages existed.
                currentBuffer = this.pagePool.WaitForPage(timeoutMillis);
                return (currentBuffer != null);
            }
        }

        public String GetCurrentToken()
        {
            String currentToken = pages.GetCurrentToken();
            return currentToken;
        }

        public ItemList<ResultRow> Fetch()
        {
            ItemList<ResultRow> rows = pages.Fetch();
            return rows;
        }

        public ItemList<ResultRow> GetPendingRows()
        {
            ItemList<ResultRow> rows = pages.GetPendingRows();
            return rows;
        }

        public TableMetadata GetInfo()
        {
            TableMetadata info = pages.GetInfo();
            return info;
        }

        public System.Exception GetError()
        {
            System.Exception error = pages.GetError();
            return error;
        }
    }
}
