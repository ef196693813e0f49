/*
 * Reads a query's result one page at a time by following continuation tokens. Tokens wait in the
 * inherited pending queue. FetchPage takes the next token, runs the request with it as rows@next
 * and queues the token found in the result's last row. It also drains any tokens left in the
 * session's PageTokenList. IsActive clears the held page so the next FetchPage makes a new
 * request, and Begin passes unused tokens to sys_resultset_close.rsd.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal sealed class SequentialPageProvider : PageProviderBase, ITransaction
    {
        private string nextToken;
        private string lastToken;

        public SequentialPageProvider(DataAccessBase2 dataAccess, ConnectionBase connection, ISchemaEditor editor, PropertyMap parameters, SQLQuery query, object context, int options)
            : base(dataAccess, connection, editor, parameters, query, context, options)
        {
        }

        protected internal override ItemList<ResultRow> FetchPage()
        {
            // A page that was already fetched is returned again until IsActive clears it.
            if (this.pages != null)
            {
                return this.pages;
            }
            string token = null;
            if (this.pending.Count > 0)
            {
                token = (string)this.pending.Dequeue();
            }
            PropertyMap pageParameters;
            // Without a token, the original parameters are used unchanged for the first page. With
            // a token, a copy carries it, so the shared parameters stay untouched.
            if (!Utilities.IsNullOrEmpty(token))
            {
                pageParameters = PageProviderBase.CopyParameters(this.parameters);
                pageParameters.ReplaceValue("rows@next", token);
                this.lastToken = token;
            }
            else
            {
                pageParameters = this.parameters;
            }
            if (this.createdAt == 0L)
            {
                this.createdAt = SystemUtil.GetUnixTimeMilliseconds();
            }
            IQueryRunner runner = this.connection.CreateRequestContext(this.registry, this.context, pageParameters);
            PageProviderBase.ThrowOnErrors(this.database, runner);
            this.pages = runner.GetResults();
            if (this.pages.CountItems() > 0)
            {
                ResultRow lastRow = this.pages.GetItem(this.pages.CountItems() - 1);
                // From here, token holds the next-page token from the last row, and that is what
                // LogPage receives. On an empty page, token keeps the value this request used.
                token = lastRow.uT("rows@next");
                if (!Utilities.IsNullOrEmpty(token))
                {
                    // A token equal to the last one used is not queued again, so a source that
                    // repeats its token does not loop forever.
                    if (Utilities.IsNullOrEmpty(this.lastToken) || !this.lastToken.Equals(token))
                    {
                        this.pending.Enqueue(token);
                    }
                }
            }
            // Tokens collected in the session's PageTokenList are moved into the queue. TakeTokens
            // empties that list, so each token is queued only once.
            if (this.registry.GetContextObject("statestore") != null)
            {
                ISession session = (ISession)(object)this.registry.GetContextObject("statestore");
                PageTokenList tokenList = (PageTokenList)(object)session.GetSession("tokenlist");
                if (tokenList != null)
                {
                    string[] tokens = tokenList.TakeTokens();
                    for (int index = 0; index < tokens.Length; index++)
                    {
                        this.pending.Enqueue(tokens[index]);
                    }
                }
            }
            if (this.pending.Count > 0)
            {
                // nextToken is read without dequeuing it, and GetId reports it as this page's id.
                this.nextToken = (string)this.pending.Peek();
            }
            else
            {
                this.nextToken = null;
            }

            this.LogPage(token, this.pages.CountItems());
            // Reset after logging so that the next page's time is measured from here.
            this.createdAt = SystemUtil.GetUnixTimeMilliseconds();
            return this.pages;
        }

        public override string GetId()
        {
            string token = this.nextToken;
            return token;
        }

        public override bool IsActive()
        {
            // With cache-mode bit two or eight set in options, no page after the first is read.
            if (CacheModeFlags.HasBitTwo(this.options) || CacheModeFlags.HasBitEight(this.options))
            {
                return false;
            }
            if (this.pending.Count > 0)
            {
                // Clearing pages makes the next FetchPage issue a request instead of returning the
                // previous page.
                this.pages = null;
                return true;
            }
            return false;
        }

        public override void Begin()
        {
            base.Begin();
            PropertyMap values = new PropertyMap();
            ItemList<string> tokens = null;
            if (this.pending.Count > 0)
            {
                // Tokens still queued are passed under pagetoken to sys_resultset_close.rsd. That
                // object is applied only when the query builder resolves it.
                string[] queued = (string[])this.pending.ToArray();
                for (int index = 0; index < queued.Length; index++)
                {
                    if (tokens == null)
                    {
                        tokens = new ItemList<string>();
                    }
                    tokens.Add(queued[index]);
                }
            }
            if (tokens != null)
            {
                values.ReplaceValue("pagetoken", tokens);
            }
            QueryRequest request = QueryRequest.CreateWithState("sys_resultset_close.rsd", values);
            ObjectCache cache = this.connection.GetQueryBuilder();
            ObjectInfo info = cache.ResolveObject((string)request.GetState());
            if (info != null)
            {
                ISchemaEditor editor = cache.CreateRequest(request, null);
                cache.ApplyObjectInfo(editor, info);
            }
        }

        public override void WriteLine(string token)
        {
            if (Utilities.IsNullOrEmpty(token))
            {
                return;
            }
            // Empty tokens and a repeat of the last token are ignored.
            if (!Utilities.IsNullOrEmpty(this.lastToken) && this.lastToken.Equals(token))
            {
                return;
            }
            this.pending.Enqueue(token);
            this.lastToken = token;
        }

        private void LogPage(string token, int count)
        {
            // An empty next token marks the last page; with lastAccess set, the query total is
            // logged. For example, pages of 100, 100 and 30 rows log 230. Every other page adds
            // its count to batchCount.
            if (Utilities.IsNullOrEmpty(token) && this.lastAccess > 0L)
            {
                DataHelper.LogPageSuccess(this.database, token, count, this.createdAt);
                DataHelper.LogQueryExecuted(this.database, this.query.GetQuery(), 0, (long)(this.batchCount + count), this.lastAccess);
            }
            else
            {
                this.batchCount += count;
                DataHelper.LogPageSuccess(this.database, token, count, this.createdAt);
            }
        }
    }
}
