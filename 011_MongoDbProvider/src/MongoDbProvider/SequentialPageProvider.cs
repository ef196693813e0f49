/*
 * Reads pages one at a time on the calling thread, using the bfm queue of tokens. FetchNextPage
 * returns bfj if it is set. Otherwise it dequeues a token, adds it as rows@next to the map from
 * D(bfh), and reads a page through a PageReader. It then queues the rows@next value from the
 * page's last row and any tokens taken from the statestore's TokenList. AdvanceQuery clears bfj
 * when a token is waiting, so the next FetchNextPage sends the request. CloseInner passes any
 * unconsumed tokens to sys_resultset_close.rsd when that object resolves.
 */
using System;

namespace MongoDbProvider
{
    /**
     * Provider for sequential Get.
     */

    using EvdeFen.Sql;

    sealed class SequentialPageProvider : PageProviderBase, IRowCollection
    {
        public SequentialPageProvider(ProviderFactory factory, MongoDbConnection2 connection, ISymbolTable symbols, ParameterMap map, EvdeFen.Sql.IDataStatement iDataStatement, EvdeFen.Sql.SQLQuery iDataQuery, Object client, int pageSize)
            : base(factory, connection, symbols, map, iDataStatement, iDataQuery, client, pageSize)
        {
            closed = false;
        }

        private bool closed;

        protected internal override ItemList<ResultRow> FetchNextPage()
        {
            // A non-null bfj is a page already read and not yet advanced past, so repeated calls
            // return the same page.
            if (bfj != null)
                return bfj;

            String token = null;
            if (bfm.Count > 0)
                token = bfm.Dequeue();

            /* Add next page token */
            ParameterMap map;
            // With no token, bfh is used as it is, which is how the first page is requested.
            if (!StringUtil.IsEmpty(token))
            {
                map = D(bfh);
                map.c("rows@next", token);
                LastBufferedToken = token;
            }
            else
                map = bfh;

            // K is 0 only before the first read, so q starts from 0. K is then stamped again after
            // every page and passed to LogPageStatus.
            if (K == 0)
            {
                K = Clock.H();
                q = 0;
            }
            PageReader cs = a.u(y, this.n, map);
            R(this.k, cs);

            bfj = cs.Xd();
            q += bfj.MW();

            if (bfj.MW() > 0)
            {
                // The next token is read from the last row of the page. An empty page queues
                // nothing from here.
                ResultRow cf = bfj.sV(bfj.MW() - 1);
                token = cf.lC("rows@next");

                // A token equal to the one just used is not queued again, so a page that repeats
                // its own token ends the paging.
                if (!StringUtil.IsEmpty(token) && (StringUtil.IsEmpty(LastBufferedToken) || !LastBufferedToken.Equals(token)))
                {
                    bfm.Enqueue(token);
                }
            }

            // Tokens saved in the statestore's TokenList are added after the page's own token.
            // TakeTokens empties the list, so none is queued twice.
            if (y.lb("statestore") != null)
            {
                IResourceTable sta = (IResourceTable)y.lb("statestore");
                TokenList tokenList = (TokenList)sta.Xe("tokenlist");
                if (tokenList != null)
                {
                    String[] tokens = tokenList.TakeTokens();
                    foreach (String tok in tokens)
                        bfm.Enqueue(tok);
                }
            }

            // currentToken is the head of the queue, the token for the following page, and is null
            // when none is queued.
            if (bfm.Count > 0)
            {
                currentToken = bfm.Peek();
            }
            else
                currentToken = null;

            LogPageStatus(currentToken, bfj.MW());

            K = Clock.H();

            return bfj;
        }

        private String currentToken;

        public override String GetCurrentToken()
        {
            return currentToken;
        }

        public override bool AdvanceQuery()
        {
            // PagingRules.D or PagingRules.Y on w ends paging even when tokens are still queued.
            if (PagingRules.D(w) || PagingRules.Y(w))
            {
                return false;
            }

            if (bfm.Count > 0)
            {
                bfj = null;
                return true;
            }
            return false;
        }

        public override void CloseInner()
        {
            // closed is set only after the close request and base.CloseInner have run, so later
            // calls return at once.
            if (closed)
                return;
            DataTypeMapper.o(this.k, N.GetQuery(), 0, q, base.Q);

            try
            {
                ParameterMap map = new ParameterMap();

                // pageprovider.close method was called.
                ItemList<String> mds = null;
                // Every token still queued is sent as the pagetoken list. The key is left out when
                // the queue is empty.
                if (bfm.Count > 0)
                {
                    String[] tokens = bfm.ToArray();
                    foreach (String bfnt in tokens)
                    {
                        if (mds == null)
                            mds = new ItemList<String>();
                        mds.Add(bfnt);
                    }
                }

                if (mds != null)
                {
                    map.c("pagetoken", mds);
                }

                // The request is executed only when sys_resultset_close.rsd resolves to an object,
                // and the statestore is passed to it.
                QueryRequest mr = QueryRequest.Create("sys_resultset_close.rsd", map);

                QueryExecutor pma = this.a.R();

                ObjectLocation src = pma.ResolveObject((String)mr.GetState());
                if (src != null)
                {
                    ISymbolTable mq = pma.ExecuteRequest(mr, null);
                    mq.Mb("statestore", y.lb("statestore"));
                    pma.ApplyObjectTarget(mq, src);
                }
            }
            finally
            {
                base.CloseInner();
            }

            closed = true;
        }

        String LastBufferedToken;

        public override void SetToken(String md)
        {
            if (StringUtil.IsEmpty(md))
                return;

            // An empty token is ignored, and a token equal to the last buffered one is not queued
            // again.
            if (StringUtil.IsEmpty(LastBufferedToken) || !LastBufferedToken.Equals(md))
            {
                bfm.Enqueue(md);
                LastBufferedToken = md;
            }
        }

        private void LogPageStatus(String token, int resultCount)
        {
            DataTypeMapper.I(this.k, token, resultCount, K);
        }
    }
}
