/*
 * Reads pages ahead on a ring of PageWorker slots while the consumer reads results in order. A
 * background feeder thread (PumpTokens) takes next-page tokens from bfm, marks them in flight, and
 * starts a read on slot N % MaxThreads, where N is its running sentPageQueryCount. The consumer's
 * AdvanceQuery moves currentJobIdx to the same slot sequence and waits for that slot to be
 * reading. FetchNextPage then takes the result and frees the slot. Tokens arrive through
 * ProcessPage, called from each worker's OnPageData, and through SetToken and the statestore
 * TokenList. syncRoot guards the token queue and the in-flight list, and a semaphore of MaxThreads
 * permits bounds the reads in progress.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace MongoDbProvider
{
    /*
     * Provider for parallel chunking
     */

    using EvdeFen.Sql;

    sealed class PrefetchPageProvider : PageProviderBase
    {
        private const int SYNC_STATUS_IDLE = 0;
        private const int SYNC_STATUS_READING = 1;
        private const int SYNC_STATUS_EMPTY = 2;

        public PrefetchPageProvider(ProviderFactory factory, MongoDbConnection2 connection, ISymbolTable symbols, ParameterMap map, EvdeFen.Sql.IDataStatement iDataStatement, EvdeFen.Sql.SQLQuery iDataQuery, Object client, int pageSize)
            : base(factory, connection, symbols, map, iDataStatement, iDataQuery, client,pageSize)
        {
            currentJobIdx = 0;
            sentPageQueryCount = 0;
            // The slot count comes from the MaxThreads property and defaults to 5. It sizes both
            // the workers array and the semaphore.
            MaxThreads = connection.GetIntProperty("MaxThreads", 5);
            workers = new PageWorker[MaxThreads];
            int timeout = k.GetTimeout();
            this.timeoutSeconds = timeout > 0 ? timeout : 30;
            inFlightTokens = new LinkedList<String>();
            // One permit is taken per started read and returned in the FetchNextPage finally
            // block, so at most MaxThreads reads are outstanding.
            threadLimit = new Semaphore(MaxThreads, MaxThreads);

            for (int i = 0; i < MaxThreads; ++i)
            {
                workers[i] = new PageWorker(this);
                workers[i].index = i;
            }
            // The feeder runs as a background thread, so it does not keep the process alive. It
            // exits when closed is set or after an error.
            if (feederThread == null)
            {
                feederThread = new Thread(this.PumpTokens);
                feederThread.IsBackground = true;
                feederThread.Start();
            }
        }


        private String LastBufferedToken = null;
        private Thread feederThread = null;
        protected internal int MaxThreads;

        /**
         * Pre-fetched page tokens.
         */
        protected internal LinkedList<String> inFlightTokens;

        private PageWorker[] workers;
        private bool closed;
        private int currentJobIdx;
        private int sentPageQueryCount;
        private int timeoutSeconds;
        /// <summary>
        /// Guards bfm and inFlightTokens. The feeder waits on this object for new tokens.
        /// </summary>
        protected internal object syncRoot = new object();
        private bool disposed = false;
        private Semaphore threadLimit = null;

        /// <summary>
        /// The slot is currentJobIdx % workers.Length. With 5 workers, the first page uses slot 0,
        /// and after one AdvanceQuery the consumer reads slot 1, where the feeder started the first
        /// token's read.
        /// </summary>
        protected internal override ItemList<ResultRow> FetchNextPage()
        {
            PageWorker e = workers[currentJobIdx % workers.Length];

            lock (e)
            {
                // An IDLE slot has never been used: a read is started here with bfh and no token,
                // which is how the first page is fetched.
                if (e.state == SYNC_STATUS_IDLE)
                {
                    threadLimit.WaitOne();
                    e.nextToken = null;
                    e.startTime = Clock.H();
                    PageReader cs = this.a.d(y, this.n, N, bfh, e);
                    e.reader = new RetryingExecutor(k, cs);
                    e.reader.ExecuteInner();
                    e.statement = cs;
                    e.state = SYNC_STATUS_READING;
                }
                else if (e.state == SYNC_STATUS_EMPTY)
                {
                    // An EMPTY slot is waited on for up to timeoutSeconds. If it is still empty at
                    // the deadline, null is returned and the slot is not touched.
                    long timeout = timeoutSeconds * 1000 + Clock.H();

                    while (e.state == SYNC_STATUS_EMPTY && Clock.H() <= timeout)
                        svm.a(e, 20);

                    if (e.state == SYNC_STATUS_EMPTY)
                        return null;
                }
                ItemList<ResultRow> rs = null;
                try
                {
                    e.result = u(e.reader);
                    rs = e.result;
                    LoadSavedTokens();
                }
                catch (ResolverException x)
                {
                    // A matching not-found error, with ThrowsKeyNotFound off, becomes an empty
                    // page and is stored in d. Any other ResolverException is rethrown, after the
                    // finally block has freed the slot.
                    bool notFound = StringUtil.vt(x, typeof(ne));
                    if (notFound && !k.GetBoolProperty("ThrowsKeyNotFound", false))
                    {
                        e.state = SYNC_STATUS_EMPTY;
                        d = x;
                        rs = new ItemList<ResultRow>();
                        e.result = rs;
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    // Whether the read succeeded or failed, the token leaves the in-flight list,
                    // the slot is marked EMPTY for the feeder to reuse, and the permit is
                    // returned.
                    if (!StringUtil.IsEmpty(e.token))
                    {
                        RemoveInFlightToken(e.token);
                    }
                    e.state = SYNC_STATUS_EMPTY;
                    threadLimit.Release(1);
                }
                // Logging reads the worker's result, so result is cleared only after RecordPage.
                RecordPage(e);
                e.result = null;
                return rs;
            }
        }

        public override String GetCurrentToken()
        {
            PageWorker worker = workers[currentJobIdx % workers.Length];
            return worker.nextToken;
        }

        private void RecordPage(PageWorker worker)
        {
            // When the worker has no next token and Q is above 0, the page is only logged.
            // Otherwise q is increased by MW() of the result before logging.
            if (StringUtil.IsEmpty(worker.nextToken) && Q > 0)
            {
                /* last page */
                LogPage(this.k, worker);
            }
            else
            {
                q += worker.result.MW();
                LogPage(this.k, worker);
            }
        }

        public override bool AdvanceQuery()
        {
            object l = syncRoot;
            Monitor.Enter(l);

            try
            {
                // More pages can come only while a token is queued or a read is in flight. With
                // both empty, paging has ended.
                if (bfm.Count == 0 && inFlightTokens.Count == 0)
                    return false;
            }
            finally
            {
                Monitor.Exit(l);
            }

            int jobIndex = 0;

            // Interlocked keeps this increment atomic, and the new value picks the slot the feeder
            // filled for the matching token.
            Interlocked.Increment(ref currentJobIdx);
            // check if current slot is ready
            jobIndex = currentJobIdx;
            int slot = jobIndex % workers.Length;

            PageWorker job = workers[slot];

            // The consumer waits until the feeder has started a read on the next slot, or the
            // provider has closed, so FetchNextPage then reads that worker's result rather than
            // starting a fresh token-less read.
            while (job.state != SYNC_STATUS_READING && !closed)
                lock (job)
                    svm.a(job, 20);
            // The wait also ends when the provider closes, and in that case false is returned
            // instead of reading a slot.
            if (job.state != SYNC_STATUS_READING)
                return false;

            bfj = null;

            return true;
        }

        public override void CloseInner()
        {
            if (disposed)
                return;

            // Set before taking the lock, so the feeder, the token wait and AdvanceQuery's slot
            // wait can stop.
            closed = true;
            lock (syncRoot)
            {
                try
                {
                    // Reads still in progress get Xd() on their statement, and any error from it
                    // is swallowed so the rest of the close still runs.
                    for (int i = 0; i < workers.Length; i++)
                    {
                        if (workers[i].state == SYNC_STATUS_READING)
                        {
                            try
                            {
                                workers[i].statement.Xd();
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    Ze.n(k, N.GetQueryId());
                    CloseResultSet();
                    base.CloseInner();
                }
                finally
                {
                    disposed = true;
                }
            }
        }

        public override void SetToken(String token)
        {
            if (closed)
                return;

            if (StringUtil.IsEmpty(token))
                return;

            if (StringUtil.IsEmpty(LastBufferedToken) || !LastBufferedToken.Equals(token))
            {
                this.EnqueueToken(token);
                LastBufferedToken = token;
            }
        }

        private void CloseResultSet()
        {
            ItemList<String> tokens = null;
            // The token of every slot still reading is collected and sent to the close request as
            // a pagetoken list.
            for (int i = 0; i < workers.Length; i++)
            {
                if (workers[i].state == SYNC_STATUS_READING)
                {
                    if (tokens == null)
                        tokens = new ItemList<String>();
                    tokens.Add(workers[i].token);
                }
            }

            ParameterMap map = new ParameterMap();
            if (tokens != null)
            {
                map.c("pagetoken", tokens);
            }

            // Ze.x(k) supplies any iteratorid values for the same close request.
            ItemList<String> iteratorIds = Ze.x(k);
            if (iteratorIds != null)
            {
                map.c("iteratorid", iteratorIds);
            }

            // The close request is executed only when sys_resultset_close.rsd resolves to an
            // object; otherwise nothing is sent.
            QueryRequest request = QueryRequest.Create("sys_resultset_close.rsd", map);
            QueryExecutor executor = this.a.R();
            ObjectLocation location = executor.ResolveObject((String)request.GetState());
            if (location != null)
            {
                ISymbolTable symbols = executor.ExecuteRequest(request, null);
                symbols.Mb("statestore", y.lb("statestore"));
                executor.ApplyObjectTarget(symbols, location);
            }
        }

        protected internal void EnqueueToken(string md)
        {
            Monitor.Enter(syncRoot);
            try
            {
                bfm.Enqueue(md);
                // svm.g is called on syncRoot while still holding it, after the token is queued.
                svm.g(syncRoot);
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        protected internal void EnqueueTokens(String[] mde)
        {
            Monitor.Enter(syncRoot);
            try
            {
                foreach (String md in mde)
                {
                    bfm.Enqueue(md);
                }
                svm.g(syncRoot);
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        protected internal void LoadSavedTokens()
        {
            if (y.lb("statestore") != null)
            {
                IResourceTable sta = (IResourceTable)y.lb("statestore");
                // Tokens saved in the statestore's TokenList are moved into the queue after each
                // page read. TakeTokens empties the list, so each token is queued only once.
                TokenList tokenList = (TokenList)sta.Xe("tokenlist");
                if (tokenList != null)
                {
                    String[] mds = tokenList.TakeTokens();
                    EnqueueTokens(mds);
                }
            }
        }

        protected internal void ProcessPage(PageWorker job, ResultEnvelope rs)
        {
            /* Add next page token */

            if (PagingRules.D(w) || PagingRules.Y(w))
                return;

            // Paging stops early when PagingRules.D or PagingRules.Y holds for w. Otherwise the
            // page's rows@next value becomes the next token.
            String nextToken = rs.Ms("rows@next", false);

            if (!StringUtil.IsEmpty(nextToken) && !closed)
            {
                // A token equal to the last buffered one, or to this worker's own next token, is
                // dropped. This keeps a repeated token from being requested twice in a row.
                if (!StringUtil.IsEmpty(LastBufferedToken) && LastBufferedToken.Equals(nextToken))
                    return;
                if (job.nextToken != null && job.nextToken.Equals(nextToken))
                    return;
                job.nextToken = nextToken;
                LastBufferedToken = nextToken;
                this.EnqueueToken(nextToken);
            }
        }

        private void RemoveInFlightToken(String token)
        {
            Monitor.Enter(syncRoot);
            try
            {
                inFlightTokens.Remove(token);
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        private String DequeueToken()
        {
            String s = null;
            Monitor.Enter(syncRoot);
            try
            {
                if (bfm.Count > 0)
                {
                    s = bfm.Dequeue();
                    // A dequeued token goes onto inFlightTokens, so AdvanceQuery still sees work
                    // pending until FetchNextPage removes it.
                    inFlightTokens.AddFirst(s);
                }
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }

            return s;
        }

        private void RequestPage(String token)
        {
            if (StringUtil.IsEmpty(token))
                return;


            try
            {
                lock (workers)
                {
                    // The counter is incremented before use. The first token gets r = 1 and slot
                    // 1, matching the consumer's first AdvanceQuery; with 5 workers, the sixth
                    // token returns to slot 1.
                    var r = Interlocked.Increment(ref sentPageQueryCount);
                    PageWorker worker = workers[r % workers.Length];

                    // The permit is taken before waiting on the worker, so the feeder waits until
                    // the consumer has released a slot, or the provider has closed.
                    while (!threadLimit.WaitOne(200))
                        if (closed)
                            return;

                    // A slot reused from the ring may still hold an unread result, so the feeder
                    // waits until the consumer has taken it.
                    while (worker.state == SYNC_STATUS_READING)
                        lock (worker)
                            svm.a(worker, 20);

                    lock (worker)
                    {
                        // The read is started with bfh plus rows@next set to the token. The slot
                        // is marked READING last, after every other field is set.
                        base.K = Clock.H();

                        ParameterMap map = PageProviderBase.D(bfh);
                        map.c("rows@next", token);
                        worker.nextToken = null;
                        worker.token = token;
                        worker.startTime = Clock.H();
                        PageReader cs = this.a.d(y, this.n, N, map, worker);
                        worker.reader = new RetryingExecutor(k, cs);
                        worker.reader.ExecuteInner();
                        worker.statement = cs;
                        worker.state = SYNC_STATUS_READING;
                    }
                }
            }
            catch (System.Exception x)
            {
                ReportError(x);
                throw new ResolverException("", ExceptionFormatter.k(x), x);
            }
        }

        /**
         * Pass the received exception to the data exceptionHandler.
         *
         * @param x the exception.
         */
        private void ReportError(System.Exception x)
        {
            k.WriteLogException(x, 0);
        }

        private static void LogPage(MongoDbConnection2 connection, PageWorker job)
        {
            TextBuffer text = new TextBuffer();
            text.lz(LocalizedMessages.FormatMessage("Page successful: {0} results ({1} ms)", new object[] { job.result.MW(), job.endTime - job.startTime }));

            if (job.nextToken != null)
                text.lz(" ").lz(LocalizedMessages.FormatMessage("NextPage: [{0}]", new object[] { job.nextToken }));

            connection.WriteLog(text.ToString(), 2, "EXEC", "Page  ");
        }

        private void PumpTokens()
        {
            while (true)
            {
                try
                {
                    lock (syncRoot)
                    {
                        // Waits on syncRoot in steps of 200 until a token is queued or the
                        // provider closes.
                        while (!closed && bfm.Count == 0)
                        {
                            svm.a(syncRoot, 200);
                        }
                    }

                    if (closed)
                        return;

                    // DequeueToken may return null, and RequestPage ignores an empty token.
                    RequestPage(DequeueToken());
                }
                catch (System.Exception ex)
                {
                    // Any failure, including the one RequestPage rethrows, closes the provider and
                    // is logged. The loop then exits on its next check.
                    closed = true;
                    ReportError(ex);
                }
            }
        }

        internal sealed class PageWorker : ReadyCallback, Di
        {
            public PageWorker(PrefetchPageProvider owner)
            {
                this.owner = owner;
            }

            private PrefetchPageProvider owner;
            public int state = SYNC_STATUS_IDLE;
            public PageReader statement = null;
            public RetryingExecutor reader = null;
            public ItemList<ResultRow> result = new ItemList<ResultRow>();
            public String nextToken = null;

            public String token = null;
            public int index = 0;
            public long startTime = 0;
            public long endTime = 0;

            public void OnPageData(RequestState state, ResultEnvelope envelope)
            {
                owner.ProcessPage(this, envelope);
            }

            public void OnStatusChanged(int i)
            {
                // Status 3 stamps endTime, which LogPage subtracts from startTime to report the
                // page duration.
                if (i == 3)
                {
                    endTime = Clock.H();
                }
            }
        }
    }
}
