/*
 * Presents several queries as one continuous result. It holds a streaming result for one query at
 * a time, opening the first one in the constructor. IsActive moves on to the next query when the
 * current one has no more pages. GetInserted skips empty pages across these switches, and
 * WriteLine forwards page tokens to whichever result is current.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class QueryChainIterator : ITransaction, IResetable
    {
        private int queryIndex = 0;
        private SQLQuery[] queries;
        private ITransaction current;
        private DataAccessBase2 dataAccess;
        private QueryParameterCollection parameters;
        private int option;
        private int pageSize;
        private string resultName;
        private PropertyMap properties;

        public QueryChainIterator(DataAccessBase2 dataAccess, SQLQuery[] queries, QueryParameterCollection parameters, int option, int pageSize, string resultName, PropertyMap properties)
        {
            this.resultName = resultName;
            this.queries = queries;
            this.dataAccess = dataAccess;
            this.option = option;
            this.pageSize = pageSize;
            this.properties = properties;
            this.parameters = parameters;
            // The array must hold at least one query, because the first result is opened here.
            this.current = this.dataAccess.CreateStreamingResult(this.queries[this.queryIndex], this.parameters, this.option, this.pageSize, this.resultName, this.properties);
        }

        public ItemList<ResultRow> GetInserted()
        {
            ItemList<ResultRow> rows;
            try
            {
                rows = this.current.GetInserted();
            }
            catch (KeyNotFoundError)
            {
                // A KeyNotFoundError is rethrown unless the connection's ThrowsKeyNotFound flag is
                // set. With the flag set, the failed page is skipped by moving on, or an empty
                // list is returned when nothing remains.
                if (!this.dataAccess.connection.GetFlag("ThrowsKeyNotFound", false))
                {
                    throw;
                }
                if (this.IsActive())
                {
                    rows = this.GetInserted();
                }
                else
                {
                    rows = new ItemList<ResultRow>();
                }
            }
            // Empty or null pages are passed over, so a query with no rows does not end the chain
            // while later queries remain.
            while ((rows == null || rows.CountItems() == 0) && this.IsActive())
            {
                rows = this.current.GetInserted();
            }
            ItemList<ResultRow> result = rows;
            return result;
        }

        public string GetId()
        {
            string id = this.current.GetId();
            return id;
        }

        public ItemList<ResultRow> GetDeleted()
        {
            ItemList<ResultRow> rows = this.current.GetDeleted();
            return rows;
        }

        public ColumnInfoCollection GetIsolation()
        {
            ColumnInfoCollection columns = this.current.GetIsolation();
            return columns;
        }

        public bool IsActive()
        {
            // After opening the next query this returns true without checking that the query has
            // rows; the loop in GetInserted handles an empty one.
            if (this.current.IsActive())
            {
                return true;
            }
            if (this.queryIndex + 1 >= this.queries.Length)
            {
                return false;
            }
            // The used-up result is closed (Begin) before it is replaced.
            this.current.Begin();
            this.queryIndex++;
            SQLQuery query = this.queries[this.queryIndex];
            this.current = this.dataAccess.CreateStreamingResult(query, this.parameters, this.option, this.pageSize, this.resultName, this.properties);
            return true;
        }

        public void Begin()
        {
            // Only the current result is closed here; earlier ones were closed as IsActive moved
            // past them.
            this.current.Begin();
        }

        public void WriteLine(string token)
        {
            // Tokens reach only results that are PageProviderBase or PageRouter instances. For any
            // other result type the token is dropped.
            if (this.current is PageProviderBase)
            {
                ((PageProviderBase)(object)this.current).WriteLine(token);
                return;
            }
            if (this.current is PageRouter)
            {
                ((PageRouter)(object)this.current).WriteLine(token);
            }
        }
    }
}
