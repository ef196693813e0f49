/*
 * Runs an array of queries one after another behind a single IRowCollection. It keeps one inner
 * provider, built by factory.D for the current query. When that provider has no further pages,
 * AdvanceQuery closes it and builds the next one from the following query, reusing the same
 * statement, parameters, page size, timeout, token and map. Fetch moves past empty pages, and past
 * ResolverExceptions that StringUtil.vt matches to ne when ThrowsKeyNotFound is off. The caller
 * therefore gets either the first non-empty page or an empty list once every query is used up. All
 * other members forward to the current provider.
 */
using System;

namespace MongoDbProvider
{
    /**
     * An image of IPageProvider that provides records from given queries.
     */

    using EvdeFen.Sql;

    sealed class FailoverStatement : IRowCollection, ILabelSetter
    {
        /**
         * Constructor.
         *
         * @param factory     provider factory
         * @param statement   statement
         * @param queries     queries
         * @param parameters  parameters
         * @param pageSize    page size (max result size for each fetch)
         * @param timeout     timeout (max duration for each fetch)
         * @param token       token
         * @param map         map
         */
        public FailoverStatement(ProviderFactory factory, EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SQLQuery[] queries, EvdeFen.Sql.QueryParameterCollection parameters, int pageSize, int timeout, String token, ParameterMap map)
        {
            // Construction begins at the first query, so the queries array must hold at least one
            // element or the indexing on the next provider creation throws.
            queryIndex = 0;
            this.statement = statement;
            query = queries;

            this.factory = factory;
            this.pageSize = pageSize;
            queryTimeout = timeout;
            this.token = token;
            this.map = map;
            paramList = parameters;

            provider = this.factory.D(statement, query[queryIndex], paramList, this.pageSize, queryTimeout, this.token, this.map);
        }

        public ItemList<ResultRow> Fetch()
        {
            ItemList<ResultRow> rows;

            try
            {
                rows = provider.Fetch();
            }
            catch (ResolverException x)
            {
                // Only a matching ResolverException is absorbed, and only while ThrowsKeyNotFound
                // is false. Every other ResolverException is rethrown unchanged.
                bool notFound = StringUtil.vt(x, typeof(ne));

                if (notFound && !factory.bbp.GetBoolProperty("ThrowsKeyNotFound", false))
                {
                    // After a swallowed error, the next query is tried recursively. If no query is
                    // left, an empty list is returned instead of an exception.
                    if (AdvanceQuery())
                        rows = Fetch();
                    else
                        rows = new ItemList<ResultRow>();
                }
                else
                    throw;
            }

            // Keeps advancing while a page is null or its MW() is 0. For example, with queries [A,
            // B], an empty final page from A makes AdvanceQuery switch to B, and B's rows are
            // returned.
            while (rows == null || rows.MW() == 0)
            {
                if (!AdvanceQuery())
                    break;

                rows = Fetch();
            }

            return rows;
        }

        public String GetCurrentToken()
        {
            String currentToken = provider.GetCurrentToken();
            return currentToken;
        }

        public ItemList<ResultRow> GetPendingRows()
        {
            ItemList<ResultRow> rows = provider.GetPendingRows();
            return rows;
        }

        public TableMetadata GetInfo()
        {
            TableMetadata info = provider.GetInfo();
            return info;
        }

        public bool AdvanceQuery()
        {
            // The current provider pages on first; the query only switches once that provider has
            // run out.
            if (provider.AdvanceQuery())
                return true;

            // There is no next query when queryIndex + 1 reaches the length. With two queries, at
            // index 1 this returns false.
            if (query.Length <= queryIndex + 1)
                return false;

            queryIndex++; /* another query */
            EvdeFen.Sql.SQLQuery iDataQuery = query[queryIndex];
            // The old provider is closed before its replacement is created, so only one is open at
            // a time.
            provider.CloseInner();
            provider = factory.D(this.statement, iDataQuery, paramList, pageSize, queryTimeout, this.token, this.map);
            return true;
        }

        public void CloseInner()
        {
            provider.CloseInner();
        }

        /// <summary>
        /// The token reaches the provider only if it is a PageProviderBase or a Cs; for any other
        /// provider type the call does nothing.
        /// </summary>
        public void SetToken(String md)
        {
            if (provider is PageProviderBase)
                ((PageProviderBase)provider).SetToken(md);
            else if (provider is Cs)
            {
                ((Cs)provider).SetToken(md);
            }
        }

        public System.Exception GetError()
        {
            Exception error = provider.GetError();
            return error;
        }

        private int queryIndex;
        private EvdeFen.Sql.IDataStatement statement;
        private EvdeFen.Sql.SQLQuery[] query;
        private IRowCollection provider;

        private ProviderFactory factory;
        private EvdeFen.Sql.QueryParameterCollection paramList;
        private int pageSize;
        private int queryTimeout;
        private String token;
        private ParameterMap map;
    }
}
