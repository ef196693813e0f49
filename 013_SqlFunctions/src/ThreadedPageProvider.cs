/*
 * Fetches a query's pages ahead of the reader on a background thread and keeps up to MaxThreads
 * requests open at once. Continuation tokens arrive through OnPageResponse, WriteLine and the
 * session's PageTokenList, and they wait in the pending queue. RunWorker takes each token and
 * moves it to InFlightTokens, and StartPage opens its request in the next slot of a fixed ring.
 * The reader walks the same ring: IsActive advances readIndex and waits for that slot to hold an
 * open request. FetchPage then reads the slot, marks it used and returns a semaphore count. Begin
 * sets stopped and closes whatever is still open.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SqlFunctions
{
    internal sealed class ThreadedPageProvider : PageProviderBase
    {
        protected internal int MaxThreads;
        protected internal LinkedList<string> InFlightTokens;
        protected internal object SyncRoot = new object();
        /// <summary>
        /// A ring of MaxThreads slots: the worker picks slot startIndex % length and the reader
        /// picks slot readIndex % length.
        /// </summary>
        private ThreadedPageProvider.PageSlot[] slots;
        private bool stopped = false;
        /// <summary>
        /// Both counters start at 0, so the first FetchPage reads slot 0 and starts the first,
        /// tokenless request itself. The worker increments startIndex before choosing a slot, so
        /// the first token goes to slot 1. The reader's first IsActive also moves readIndex to 1.
        /// With 5 slots, the sixth token wraps around to slot 1 again.
        /// </summary>
        private int readIndex = 0;
        private int startIndex = 0;
        private int timeoutSeconds;
        private bool closed = false;
        /// <summary>
        /// Starts at MaxThreads. A count is taken when a request starts and returned once FetchPage
        /// has read that slot, so at most MaxThreads requests stay open and unread.
        /// </summary>
        private Semaphore slotSemaphore = null;
        private string lastToken = null;
        private Thread workerThread = null;

        public ThreadedPageProvider(DataAccessBase2 dataAccess, ConnectionBase connection, ISchemaEditor editor, PropertyMap parameters, SQLQuery query, Object context, int options)
            : base(dataAccess, connection, editor, parameters, query, context, options)
        {
            this.readIndex = 0;
            this.startIndex = 0;
            this.MaxThreads = connection.GetIntOption("MaxThreads", 5);
            this.slots = new PageSlot[this.MaxThreads];
            int timeout = this.database.GetTimeout();
            // A timeout of zero or less falls back to 30 seconds. FetchPage uses this value when
            // it waits on a slot that was already read.
            this.timeoutSeconds = timeout > 0 ? timeout : 30;
            this.InFlightTokens = new LinkedList<string>();
            this.slotSemaphore = new Semaphore(this.MaxThreads, this.MaxThreads);
            for (int index = 0; index < this.MaxThreads; index++)
            {
                this.slots[index] = new PageSlot(this);
                this.slots[index].Index = index;
            }
            if (this.workerThread == null)
            {
                // A background thread does not keep the process alive. RunWorker leaves its loop
                // once stopped is set.
                this.workerThread = new Thread(new ThreadStart(this.RunWorker));
                this.workerThread.IsBackground = true;
                this.workerThread.Start();
            }
        }

        protected internal override ItemList<ResultRow> FetchPage()
        {
            int index = this.readIndex % this.slots.Length;
            PageSlot slot = this.slots[index];
            ItemList<ResultRow> page;
            lock (slot)
            {
                // State 0 means the slot was never used, so the reader starts the request itself
                // with the original parameters. This happens for the first page, in slot 0.
                if (slot.State == 0)
                {
                    // This path takes a semaphore count just as StartPage does, and the finally
                    // block below returns it.
                    this.slotSemaphore.WaitOne();
                    slot.NextToken = null;
                    slot.StartedAt = SystemUtil.GetUnixTimeMilliseconds();
                    IQueryRunner runner = this.connection.CreateRequestHandler(this.registry, this.context, this.query, this.parameters, slot);
                    slot.Cursor = new RetryingRequestExecutor(this.database, runner);
                    slot.Cursor.ReconnectConnection();
                    slot.Result = runner;
                    slot.State = 1;
                }
                else if (slot.State == 2)
                {
                    // State 2 means the slot's page was already read. The reader waits up to
                    // timeoutSeconds for a new request to be opened there and returns null if none
                    // is.
                    long deadline = this.timeoutSeconds * 1000 + SystemUtil.GetUnixTimeMilliseconds();
                    while (slot.State == 2 && SystemUtil.GetUnixTimeMilliseconds() < deadline)
                    {
                        ThreadUtil.D(slot, 20);
                    }
                    if (slot.State == 2)
                    {
                        return null;
                    }
                }
                try
                {
                    // Whatever happens, the finally block removes the token from InFlightTokens,
                    // marks the slot as read and releases one semaphore count, so the worker can
                    // start another request.
                    slot.Page = this.RunAndCollect(slot.Cursor);
                    page = slot.Page;
                    this.LoadTokensFromState();
                }
                catch (KeyNotFoundError)
                {
                    slot.State = 2;
                    throw;
                }
                finally
                {
                    if (!Utilities.IsNullOrEmpty(slot.Token))
                    {
                        this.RemoveInFlightToken(slot.Token);
                    }
                    slot.State = 2;
                    this.slotSemaphore.Release(1);
                }
                // CountPage runs only when the page was read without an exception.
                this.CountPage(slot);
                slot.Page = null;
            }
            return page;
        }

        public override string GetId()
        {
            // The id is the next-page token recorded for the slot at the current read position, or
            // null if no response has set it yet.
            int current = this.readIndex;
            int index = current % this.slots.Length;
            PageSlot slot = this.slots[index];
            string token = slot.NextToken;
            return token;
        }

        /// <summary>
        /// Moves the reader to the next slot and blocks until the worker has started a request
        /// there. It returns false when nothing is queued and nothing is in flight, or when the
        /// worker has stopped.
        /// </summary>
        public override bool IsActive()
        {
            lock (this.SyncRoot)
            {
                // DequeueToken moves a token from pending to InFlightTokens inside one lock. So
                // whenever this check holds the lock, a token that is waiting or being started is
                // in one of the two.
                if (this.pending.Count == 0 && this.InFlightTokens.Count == 0)
                {
                    return false;
                }
            }
            int current = 0;
            // readIndex is advanced before the wait, so each call moves one slot on. A false
            // return after the wait does not undo the move.
            Interlocked.Increment(ref this.readIndex);
            current = this.readIndex;
            int index = current % this.slots.Length;
            PageSlot slot = this.slots[index];
            // This loop has no timeout, but it ends when the worker stops, so a token still queued
            // then does not keep it waiting.
            while (slot.State != 1 && !this.stopped)
            {
                lock (slot)
                {
                    ThreadUtil.D(slot, 20);
                }
            }
            // The loop also ends when the worker has stopped. In that case the stream continues
            // only if this slot already holds an open request.
            if (slot.State != 1)
            {
                return false;
            }
            this.pages = null;
            return true;
        }

        public override void Begin()
        {
            if (this.closed)
            {
                return;
            }
            // stopped is set first, so the worker loop, the semaphore wait in StartPage and
            // WriteLine all stop before the slots are closed.
            this.stopped = true;
            lock (this.SyncRoot)
            {
                try
                {
                    for (int index = 0; index < this.slots.Length; index++)
                    {
                        // Slots still holding an open request have their results read before the
                        // result sets are closed. Any exception from that read is ignored.
                        if (this.slots[index].State == 1)
                        {
                            try
                            {
                                this.slots[index].Result.GetResults();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    QueryPageIterator.CloseIterator(this.database, this.query.GetQueryId());
                    this.CloseResultSets();
                    base.Begin();
                }
                finally
                {
                    // closed is set even if closing fails, so a later Begin returns at once.
                    this.closed = true;
                }
            }
        }

        public override void WriteLine(string token)
        {
            if (this.stopped)
            {
                return;
            }
            // Empty tokens and a repeat of the most recent token are not queued.
            if (!Utilities.IsNullOrEmpty(token))
            {
                if (!Utilities.IsNullOrEmpty(this.lastToken) && this.lastToken.Equals(token))
                {
                    return;
                }
                this.EnqueueToken(token);
                this.lastToken = token;
            }
        }

        private void CloseResultSets()
        {
            ItemList<string> tokens = null;
            // The tokens of slots whose requests are still open (state 1) and the iterator keys
            // for this database go to sys_resultset_close.rsd. That object is applied only if the
            // query builder resolves it.
            for (int index = 0; index < this.slots.Length; index++)
            {
                PageSlot slot = this.slots[index];
                if (slot.State == 1)
                {
                    if (tokens == null)
                    {
                        tokens = new ItemList<string>();
                    }
                    tokens.Add(this.slots[index].Token);
                }
            }
            PropertyMap values = new PropertyMap();
            if (tokens != null)
            {
                values.ReplaceValue("pagetoken", tokens);
            }
            ItemList<string> iterators = QueryPageIterator.ListIteratorKeys(this.database);
            if (iterators != null)
            {
                values.ReplaceValue("iteratorid", iterators);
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

        protected internal void EnqueueToken(string token)
        {
            // Tokens are queued under SyncRoot, the same lock RunWorker holds while it checks
            // whether the queue is empty.
            lock (this.SyncRoot)
            {
                this.pending.Enqueue(token);
                ThreadUtil.f(this.SyncRoot);
            }
        }

        protected internal void EnqueueTokens(string[] tokens)
        {
            // All tokens are queued under one lock, so they keep their order and stay together.
            lock (this.SyncRoot)
            {
                foreach (string token in tokens)
                {
                    this.pending.Enqueue(token);
                }
                ThreadUtil.f(this.SyncRoot);
            }
        }

        protected internal void LoadTokensFromState()
        {
            // Tokens left in the session's PageTokenList are drained after each page read.
            // TakeTokens empties the list, so no token is queued twice.
            if (this.registry.GetContextObject("statestore") != null)
            {
                ISession session = (ISession)(object)this.registry.GetContextObject("statestore");
                PageTokenList tokenList = (PageTokenList)(object)session.GetSession("tokenlist");
                if (tokenList != null)
                {
                    string[] tokens = tokenList.TakeTokens();
                    this.EnqueueTokens(tokens);
                }
            }
        }

        protected internal void OnPageResponse(ThreadedPageProvider.PageSlot slot, MirorelItem item)
        {
            // With cache-mode bit two or eight set in options, response tokens are ignored, so no
            // page after the first is ever started.
            if (CacheModeFlags.HasBitTwo(this.options) || CacheModeFlags.HasBitEight(this.options))
            {
                return;
            }
            string token = item.ResolveAttr("rows@next", false);
            if (!Utilities.IsNullOrEmpty(token) && !this.stopped)
            {
                // A token equal to the last one queued, or to this slot's own recorded next token,
                // is skipped, so repeated responses for one page queue it only once.
                if (!Utilities.IsNullOrEmpty(this.lastToken) && this.lastToken.Equals(token))
                {
                    return;
                }
                if (slot.NextToken != null && slot.NextToken.Equals(token))
                {
                    return;
                }
                // The token is stored on the slot so that GetId and the page log can report it.
                slot.NextToken = token;
                this.lastToken = token;
                this.EnqueueToken(token);
            }
        }

        private void RemoveInFlightToken(string token)
        {
            lock (this.SyncRoot)
            {
                // LinkedList.Remove drops the first entry equal to the token.
                this.InFlightTokens.Remove(token);
            }
        }

        private string DequeueToken()
        {
            string token = null;
            lock (this.SyncRoot)
            {
                if (this.pending.Count > 0)
                {
                    token = (string)this.pending.Dequeue();
                    this.InFlightTokens.AddFirst(token);
                }
            }
            return token;
        }

        private void StartPage(string token)
        {
            // DequeueToken returns null when the queue is empty, and no request is started for a
            // null or empty token.
            if (Utilities.IsNullOrEmpty(token))
            {
                return;
            }
            try
            {
                // Locking slots lets only one page start at a time.
                lock (this.slots)
                {
                    int index = Interlocked.Increment(ref this.startIndex);
                    PageSlot slot = this.slots[index % this.slots.Length];
                    // Waits while MaxThreads requests are already unread, until the provider stops.
                    // The count comes back when FetchPage consumes a slot.
                    while (!this.slotSemaphore.WaitOne(200))
                    {
                        if (this.stopped)
                        {
                            return;
                        }
                    }
                    // The slot may still hold an open, unread request from the previous lap of the
                    // ring. The worker waits until the reader has consumed it.
                    while (slot.State == 1)
                    {
                        lock (slot)
                        {
                            ThreadUtil.D(slot, 20);
                        }
                    }
                    lock (slot)
                    {
                        this.createdAt = SystemUtil.GetUnixTimeMilliseconds();
                        // Each request gets its own copy of the parameters with rows@next set to
                        // the token. NextToken is cleared so that this request's response can fill
                        // it.
                        PropertyMap pageParameters = PageProviderBase.CopyParameters(this.parameters);
                        pageParameters.ReplaceValue("rows@next", token);
                        slot.NextToken = null;
                        slot.Token = token;
                        slot.StartedAt = SystemUtil.GetUnixTimeMilliseconds();
                        IQueryRunner runner = this.connection.CreateRequestHandler(this.registry, this.context, this.query, pageParameters, slot);
                        slot.Cursor = new RetryingRequestExecutor(this.database, runner);
                        slot.Cursor.ReconnectConnection();
                        slot.Result = runner;
                        // State is set to 1 last, under the slot lock, and this is the state
                        // IsActive waits for.
                        slot.State = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // RunWorker catches the wrapped exception and stops, so no further pages are
                // started.
                this.LogError(ex);
                throw new DetailedException("", ExceptionFormatter.L(ex), ex);
            }
        }

        private void LogError(Exception error)
        {
            this.database.LogMessage("Error: " + Utilities.GetExceptionMessage(error), 0);
        }

        private void CountPage(ThreadedPageProvider.PageSlot slot)
        {
            // A page without a next token, read after lastAccess was set, is only logged. Every
            // other page adds its row count to batchCount.
            if (Utilities.IsNullOrEmpty(slot.NextToken) && this.lastAccess > 0L)
            {
                ThreadedPageProvider.LogPageResult(this.database, slot);
                return;
            }
            this.batchCount += slot.Page.CountItems();
            ThreadedPageProvider.LogPageResult(this.database, slot);
        }

        private static void LogPageResult(ConnectionBase database, ThreadedPageProvider.PageSlot slot)
        {
            TextBuilder message = new TextBuilder();
            // The duration is FinishedAt minus StartedAt, so 1250 - 1000 gives (250 ms). Only
            // Advance at depth 3 sets FinishedAt.
            message.uS(MessageCatalog.Format("Page successful: {0} results ({1} ms).", new object[]
            {
                slot.Page.CountItems(),
                slot.FinishedAt - slot.StartedAt
            }));
            if (slot.NextToken != null)
            {
                message.uS(" ").uS(MessageCatalog.Format("NextPage: [{0}].", new object[]
                {
                    slot.NextToken
                }));
            }
            database.LogMessage(message.ToString(), 2);
        }

        private void RunWorker()
        {
            while (true)
            {
                try
                {
                    lock (this.SyncRoot)
                    {
                        // Loops under SyncRoot until a token is queued or the provider stops.
                        while (!this.stopped && this.pending.Count == 0)
                        {
                            ThreadUtil.D(this.SyncRoot, 200);
                        }
                    }
                    if (this.stopped)
                    {
                        break;
                    }
                    this.StartPage(this.DequeueToken());
                }
                catch (Exception ex)
                {
                    // Any failure stops the worker for good: the next pass breaks out of the loop,
                    // and readers waiting in IsActive then return false.
                    this.stopped = true;
                    this.LogError(ex);
                }
            }
            return;
        }

        /// <summary>
        /// One slot of the ring. It also listens to its own request, passing each response item to
        /// OnPageResponse and recording the finish time.
        /// </summary>
        internal sealed class PageSlot : IEventListener, IDepthTracker
        {
            /// <summary>
            /// 0 means never used, 1 means a request is open and unread, and 2 means the page was
            /// read.
            /// </summary>
            public int State = 0;
            public IQueryRunner Result = null;
            private ThreadedPageProvider owner;
            public RetryingRequestExecutor Cursor = null;
            public ItemList<ResultRow> Page = new ItemList<ResultRow>();
            public string NextToken = null;
            public string Token = null;
            public int Index = 0;
            public long StartedAt = 0L;
            public long FinishedAt = 0L;

            public PageSlot(ThreadedPageProvider owner)
            {
                this.owner = owner;
            }

            public void HandleChange(RequestContext context, MirorelItem item)
            {
                this.owner.OnPageResponse(this, item);
            }

            public void Advance(int depth)
            {
                if (depth == 3)
                {
                    this.FinishedAt = SystemUtil.GetUnixTimeMilliseconds();
                }
            }
        }
    }
}
