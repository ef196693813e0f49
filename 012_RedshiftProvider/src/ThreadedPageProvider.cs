/*
 * Pages through a query's results by continuation tokens, where each fetched page can carry a
 * "rows@next" token that leads to the next page. ThreadedPageProvider has a background worker that
 * takes queued tokens and starts fetches on a fixed ring of slots, while the reader walks the same
 * ring to collect pages in order. SequentialPageProvider fetches one page per call on the caller's
 * thread. ParallelPageProvider turns tokens into jobs for a worker pool that fills a page buffer,
 * and ParallelismPolicy decides whether parallel mode applies. MultiQueryCursor chains providers
 * over several queries, and ParameterizingVisitor turns literals into numbered parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;

using EvdeFen.Sql;
using RedshiftProvider;

namespace RedshiftProvider
{
    /// <summary>
    /// The worker and the reader both pick a slot as an incremented counter modulo the slot count,
    /// so both walk the ring in the same order. With ThreadCount 5, the initial query runs on slot
    /// 0 and queued tokens go to slots 1, 2, 3, 4, 0, 1 and so on. slotSemaphore caps the number of
    /// started but unread fetches at ThreadCount. Slot states are 0 (never used), 1 (fetch started,
    /// not yet read) and 2 (read).
    /// </summary>
    internal sealed class ThreadedPageProvider
        : PageProviderBase
    {

        /// <summary>
        /// Taken from the "MaxThreads" connection setting, default 5; it sizes both the slot ring
        /// and the semaphore.
        /// </summary>
        protected internal int ThreadCount;

        /// <summary>
        /// Tokens that DequeueToken has taken from the queue and whose page has not yet been read;
        /// MoveNext counts them as pending pages. Guarded by syncRoot.
        /// </summary>
        protected internal LinkedList<string> ActiveTokens;

        private FetchSlot[] slots;

        /// <summary>
        /// Set by Close or by a worker failure; every wait loop in this class checks it so it can
        /// exit.
        /// </summary>
        private bool stopping = false;

        /// <summary>
        /// Reader position. FetchNextPage and GetCurrentToken use slot readIndex % slots.Length,
        /// and MoveNext advances it.
        /// </summary>
        private int readIndex;

        /// <summary>
        /// Worker position. It is incremented before use, so the first scheduled token lands on
        /// slot 1, right after the initial query's slot 0.
        /// </summary>
        private int scheduleIndex;

        private readonly int timeoutSeconds;

        /// <summary>
        /// Guards bdd and ActiveTokens; RunWorker holds it while checking whether the queue is
        /// empty.
        /// </summary>
        protected internal object syncRoot = new object();

        private bool closed = false;

        /// <summary>
        /// Created with ThreadCount permits. A fetch takes one before it starts, and
        /// FetchNextPage's finally block returns it after the page is read.
        /// </summary>
        private Semaphore slotSemaphore = null;

        /// <summary>
        /// The token most recently queued, used to drop an immediate repeat of the same token.
        /// </summary>
        private string lastToken = null;

        private Thread workerThread = null;

        public ThreadedPageProvider(QueryEngine c, DataConnection h, IScriptContext m, ObjectDictionary r, SQLQuery s, object t, int w)
            : base(c, h, m, r, s, t, w)
        {

            this.readIndex = 0;

            this.scheduleIndex = 0;

            this.ThreadCount = h.GetConnectionInt("MaxThreads", 5);
            this.slots = new FetchSlot[ThreadCount];

            int x = this.G.GetTimeout();
            // A timeout of zero or less falls back to 30 seconds, which bounds FetchNextPage's
            // wait on a read slot.
            this.timeoutSeconds = (x > 0) ? x : 30;

            this.ActiveTokens = new LinkedList<string>();

            this.slotSemaphore = new Semaphore(ThreadCount, ThreadCount);
            // Each slot keeps a back reference to this provider so that its row and state
            // callbacks reach OnRowAvailable.
            for (int i = 0; i < ThreadCount; i++)
            {
                this.slots[i] = new FetchSlot(this);
                this.slots[i].slotIndex = i;
            }

            // The worker starts as soon as the provider exists. As a background thread, it does
            // not keep the process alive on its own.
            if (this.workerThread == null)
            {
                this.workerThread = new Thread(new ThreadStart(RunWorker));
                this.workerThread.IsBackground = true;
                this.workerThread.Start();
            }
        }

        /// <summary>
        /// Reads the page of the slot at readIndex while holding that slot's lock. A slot in state
        /// 0 has never run, so the query starts here without a token (the first call at readIndex
        /// 0). A slot in state 2 has already been read and is waited on for up to timeoutSeconds
        /// for the worker to restart it. A slot in state 1 goes straight to the read.
        /// </summary>
        protected internal override ItemList<IValueTable> FetchNextPage()
        {
            FetchSlot thread = slots[readIndex % slots.Length];
            ItemList<IValueTable> temp;
            lock (thread)
            {
                if (0 == thread.state)
                {
                    // The initial query takes a permit just as StartFetch does, and the finally
                    // block below returns it.
                    slotSemaphore.WaitOne();

                    thread.nextToken = null;
                    thread.startTicks = SystemHelper.GetUnixTimeMillis();
                    QueryTask runner = QueryFactory.t(A, base.P, y, base.v, thread);
                    thread.execution = new QueryExecution(this.G, runner);
                    thread.execution.B();

                    thread.cursor = runner;
                    thread.state = 1;

                }
                else if (2 == thread.state)
                {

                    // The deadline is in milliseconds: with the 30-second fallback it is now +
                    // 30000. If the slot is still in state 2 when the deadline passes, null is
                    // returned instead of a page.
                    long s = timeoutSeconds * 1000 + SystemHelper.GetUnixTimeMillis();
                    while (2 == thread.state && SystemHelper.GetUnixTimeMillis() < s)
                        ResourceCleanup.j(thread, 20);
                    if (2 == thread.state)
                        return null;
                }
                // The page comes from R on the slot's execution. Tokens placed in the state store
                // while it ran are queued straight after.
                try
                {
                    thread.rows = R(thread.execution);
                    temp = thread.rows;
                    this.LoadTokensFromStore();
                }
                catch (TransientException)
                {
                    // A transient failure also leaves the slot in state 2 with its permit
                    // returned, through the finally block, so the ring keeps turning.
                    thread.state = 2;
                    throw;
                }
                finally
                {
                    // Only fetches started from a token have a requestToken. Removing it from
                    // ActiveTokens here lets MoveNext see when no work is left.
                    if (!StringHelper.Ro(thread.requestToken))
                        RemoveActiveToken(thread.requestToken);
                    thread.state = 2;
                    slotSemaphore.Release(1);
                }
                // Runs after the finally block, so the page is logged only when the read
                // succeeded. The slot's rows are dropped afterwards, but temp keeps the page for
                // the caller.
                RecordPage(thread);
                thread.rows = null;
            }
            return temp;
        }

        /// <summary>
        /// Returns the "rows@next" token found in the current slot's rows, or null if
        /// OnRowAvailable has not recorded one for this fetch.
        /// </summary>
        public override string GetCurrentToken()
        {
            int thread_no = readIndex;
            FetchSlot thread = slots[thread_no % slots.Length];
            String token = thread.nextToken;
            return token;
        }

        public override bool MoveNext()
        {
            // Ends the read only when no token is queued and none is in flight. Both counts are
            // read under syncRoot, and DequeueToken moves a token between them in one locked step.
            lock (syncRoot)
            {
                if ((bdd.Count == 0) && (this.ActiveTokens.Count == 0))
                    return false;
            }
            int thread_no = 0;
            // Moves to the next slot in round-robin order, then busy-waits below until the worker
            // has started a fetch on it (state 1) or has stopped.
            Interlocked.Increment(ref readIndex);
            thread_no = readIndex;
            FetchSlot thread = slots[thread_no % slots.Length];
            while (1 != thread.state && !stopping)
                lock (thread)
                    ResourceCleanup.j(thread, 20);
            // Reached when the loop ended through stopping before the slot started a fetch.
            if (1 != thread.state)
                return false;
            this.b = null;
            return true;
        }
        /// <summary>
        /// Runs at most once, because closed is set in finally even if a step throws. Setting
        /// stopping first lets the worker and any reader blocked in MoveNext leave their loops.
        /// Then, under syncRoot, UE is called on each slot still in state 1, and each call's
        /// exception is swallowed so the remaining slots are still handled. After that, the
        /// registry, the server cursors and the base class are closed in that order.
        /// </summary>
        public override void Close()
        {

            if (this.closed == true)
                return;
            this.stopping = true;
            lock (syncRoot)
            {
                try
                {
                    for (int i = 0; i < this.slots.Length; i++)
                    {
                        if (1 != this.slots[i].state)
                            continue;
                        try
                        {
                            this.slots[i].cursor.UE();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    ConnectionRegistry.u(this.G, this.y.GetQueryId());
                    this.CloseServerCursors();
                    base.Close();
                }
                finally
                {
                    this.closed = true;
                }
            }

        }

        /// <summary>
        /// Ignored after stopping, when StringHelper.Ro reports true for the token, or when it
        /// equals the last queued token. Calling it twice with "t1" queues "t1" once.
        /// </summary>
        public override void SetContinuationToken(string c)
        {
            if (this.stopping)
            {
                return;
            }
            if (StringHelper.Ro(c) || (null != this.lastToken && this.lastToken.Equals(c)))
            {
                return;
            }
            this.EnqueueToken(c);
            this.lastToken = c;
        }

        /// <summary>
        /// Collects the requestToken of each slot still in state 1 into a "pagetoken" list. The
        /// list is created only when at least one slot is in that state, so the property is set
        /// only then. It then adds the registry's ids as "iteratorid" and runs the
        /// "sys_resultset_close.rsd" request with both.
        /// </summary>
        private void CloseServerCursors()
        {

            ItemList<string> l = null;
            for (int i = 0; i < this.slots.Length; i++)
            {
                FetchSlot thread = this.slots[i];
                if (1 != thread.state)
                {
                    continue;
                }
                if (l == null)
                { 
                    l = new ItemList<string>();
                }
                l.Add(this.slots[i].requestToken);
            }
            ObjectDictionary props = new ObjectDictionary();
            if (l != null)
            {
                props.SetValue("pagetoken", l);
            }
            ItemList<String> pb = ConnectionRegistry.L(this.G);
            if (pb != null)
            {
                props.SetValue("iteratorid", pb);
            }
            RequestMessage q = RequestMessage.d("sys_resultset_close.rsd", props);
            ExecutionSession conn = QueryFactory.o();
            ResourceFile c = conn.C((string)(q.L()));
            // The close request runs only when conn.C returns a resource for the name that q.L
            // gives.
            if (c != null)
            {
                IScriptContext reader = conn.j(q, null);
                conn.N(reader, c);
            }
        }

        /// <summary>
        /// Enqueues under syncRoot, the same lock RunWorker holds while checking the queue count,
        /// and calls ResourceCleanup.C on syncRoot before releasing it.
        /// </summary>
        protected internal void EnqueueToken(string c)
        {
            lock (syncRoot)
            {
                bdd.Enqueue(c);
                ResourceCleanup.C(syncRoot);
            }
        }

        /// <summary>
        /// Bulk form of EnqueueToken: all tokens are queued under one lock, followed by a single
        /// ResourceCleanup.C call.
        /// </summary>
        protected internal void EnqueueTokens(string[] c)
        {
            lock (syncRoot)
            {
                foreach(string s in c)
                {
                    bdd.Enqueue(s);
                }
                
                ResourceCleanup.C(syncRoot);
            }
        }

        /// <summary>
        /// Looks up "statestore" and then its "tokenlist". If either is absent, it returns without
        /// queuing anything. TakeTokens empties the list, so each stored token is queued at most
        /// once.
        /// </summary>
        protected internal void LoadTokensFromStore()
        {
            object object2 = A.rO("statestore");
            if (null == object2)
                return;
            StateStore wt = (StateStore)object2;
            TokenList obj = (TokenList)wt.Ul("tokenlist");
            if (null == obj)
                return;
            string[] arr = obj.TakeTokens();
            this.EnqueueTokens(arr);
            return;
        }

        /// <summary>
        /// Reached through FetchSlot.HandleRow. It acts only when PageSizing.w or PageSizing.u is
        /// true for H. The "rows@next" value is queued unless Ro reports true for it, the provider
        /// is stopping, or it repeats lastToken or the slot's own nextToken. A queued value also
        /// becomes the slot's nextToken.
        /// </summary>
        protected internal void OnRowAvailable(FetchSlot jd, EntityReader dh)
        {
            if (!PageSizing.w(H) && !PageSizing.u(H))
                return;
            string temp = dh.UF("rows@next", false);
            if (StringHelper.Ro(temp) || stopping)
                return;
            if (null != this.lastToken && this.lastToken.Equals(temp))
                return;
            if (null != jd.nextToken && jd.nextToken.Equals(temp))
                return;
            jd.nextToken = temp;
            this.lastToken = temp;
            this.EnqueueToken(temp);
            return;
        }

        private void RemoveActiveToken(string c)
        {
            lock (syncRoot)
            {
                this.ActiveTokens.Remove(c);
            }
        }

        /// <summary>
        /// Moves a token from the queue to the front of ActiveTokens in one locked step, so
        /// MoveNext never sees a token in neither collection. Returns null when the queue is empty.
        /// </summary>
        private String DequeueToken()
        {
            string temp = null;
            lock (syncRoot)
            {
                if (bdd.Count > 0)
                {
                    temp = bdd.Dequeue();
                    this.ActiveTokens.AddFirst(temp);
                }
            }
            return temp;
        }

        /// <summary>
        /// Locking the slots array serializes scheduling. It first waits for a permit in 200 ms
        /// steps and gives up without a fetch once stopping is set. It then waits until the chosen
        /// slot leaves state 1, meaning the reader has consumed that slot's previous fetch. With
        /// ThreadCount 5, scheduleIndex 6 maps back to slot 1 and waits for slot 1's earlier page
        /// to be read.
        /// </summary>
        private void StartFetch(String c)
        {
            if (StringHelper.Ro(c))
                return;
            try
            {
                lock (slots)
                {

                    int index = Interlocked.Increment(ref scheduleIndex);
                    FetchSlot thread = slots[index % slots.Length];
                    while (!slotSemaphore.WaitOne(200))
                        if (stopping)
                            return;
                    while (1 == thread.state)
                        lock (thread)
                            ResourceCleanup.j(thread, 20);

                    lock (thread)
                    {
                        T = SystemHelper.GetUnixTimeMillis();
                        // The token goes into a copy of the base properties made by
                        // PageProviderBase.f, under "rows@next", so each fetch carries its own
                        // token.
                        ObjectDictionary propertyList = PageProviderBase.f(base.v);
                        propertyList.SetValue("rows@next", c);

                        thread.nextToken = null;
                        thread.requestToken = c;

                        thread.startTicks = SystemHelper.GetUnixTimeMillis();
                        QueryTask pr = QueryFactory.t(A, base.P, y, propertyList, thread);
                        thread.execution = new QueryExecution(this.G, pr);
                        thread.execution.B();

                        thread.cursor = pr;
                        // State 1 is set last, after execution and cursor are assigned. MoveNext
                        // waits for this value and Close uses it to pick slots with a cursor.
                        thread.state = 1;
                    }
                }
            }
            catch (Exception e)
            {
                // The wrapped DataConnectionException reaches RunWorker's catch, which stops the
                // worker.
                this.LogError(e);
                throw new DataConnectionException("", ErrorFormatter.Q(e), e);
            }

        }

        private void LogError(Exception e)
        {
            this.G.Log("Error: " + StringHelper.Px(e), 0);
        }

        /// <summary>
        /// When Ro reports the slot's nextToken and C is above zero, the page is only logged.
        /// Otherwise rows.j() is added to Y before logging.
        /// </summary>
        private void RecordPage(FetchSlot task)
        {
            if (StringHelper.Ro(task.nextToken) && base.C > 0)
            {
                LogPage(this.G, task);
            }
            else
            {
                Y += task.rows.j();
                LogPage(G, task);
            }
        }

        /// <summary>
        /// Elapsed time is endTicks minus startTicks, where endTicks is set when the slot receives
        /// state code 3. A start of 1000 and an end of 1250 log as 250 ms. The NextPage part is
        /// added only when a token was found.
        /// </summary>
        private static void LogPage(DataConnection k, FetchSlot t)
        {
            SqlTextBuilder b = new SqlTextBuilder();
            b.IT(MessageFormatter.P("Page successful: {0} results ({1} ms).", t.rows.j(), t.endTicks - t.startTicks));
            if (t.nextToken != null)
            {
                b.IT(" ").IT(MessageFormatter.P("NextPage: [{0}].", t.nextToken));
            }
            k.Log(b.ToString(), 2);
        }

        /// <summary>
        /// Waits under syncRoot, calling ResourceCleanup.j every 200 ms, until a token is queued or
        /// stopping is set. It then dequeues and schedules outside that lock, so producers can keep
        /// enqueuing while StartFetch waits for a slot.
        /// </summary>
        private void RunWorker()
        {

            while (true)
            {
                try
                {
                    lock (syncRoot)
                    {

                        while (!stopping && bdd.Count == 0)
                        {
                            ResourceCleanup.j(syncRoot, 200);
                        }
                    }

                    if (stopping)
                    {
                        return;
                    }

                    String c = DequeueToken();
                    StartFetch(c);
                }
                catch (Exception e)
                {
                    // Any scheduling failure stops the worker for good. Readers waiting in
                    // MoveNext on a slot that never starts see stopping and end the read.
                    stopping = true;
                    LogError(e);
                    return;
                }
            }
        }

        /// <summary>
        /// Per-slot fetch state. It is also the handler passed to QueryFactory.t, so row and state
        /// callbacks for this fetch come back here.
        /// </summary>
        internal sealed class FetchSlot
            : IStatementHandler, IProgressListener
        {

            private ThreadedPageProvider owner;

            public int state = 0;

            public QueryTask cursor = null;

            public QueryExecution execution = null;

            public ItemList<IValueTable> rows = new ItemList<IValueTable>();

            /// <summary>
            /// The next-page token found in this fetch's rows; StartFetch resets it to null before
            /// each fetch.
            /// </summary>
            public string nextToken = null;

            /// <summary>
            /// The token that started this fetch. It stays null for the initial query, which
            /// FetchNextPage starts without a token.
            /// </summary>
            public string requestToken = null;

            public int slotIndex = 0;

            public long startTicks = 0;

            public long endTicks = 0;

            public FetchSlot(ThreadedPageProvider h)
            {
                this.owner = h;
            }

            public void HandleRow(RequestContext h, EntityReader m)
            {
                owner.OnRowAvailable(this, m);
            }
            /// <summary>
            /// Only state code 3 is acted on; it stamps the end time that LogPage uses.
            /// </summary>
            public void OnStateChanged(int h)
            {
                if (3 == h)
                {
                    endTicks = SystemHelper.GetUnixTimeMillis();
                }
            }
        }
    }

    /// <summary>
    /// Runs one query per FetchNextPage call on the caller's thread, using the first queued token,
    /// and queues the next token it finds.
    /// </summary>
    internal sealed class SequentialPageProvider
        : PageProviderBase, IPageProvider
    {

        /// <summary>
        /// The head of the token queue after the latest page, or null when nothing is queued.
        /// </summary>
        private string currentToken;

        private string lastToken;

        public SequentialPageProvider(QueryEngine c, DataConnection g, IScriptContext h, ObjectDictionary j, SQLQuery k, object m, int o)
            : base(c, g, h, j, k, m, o)
        {
        }

        /// <summary>
        /// When base.b is already set, it is returned without running a query. MoveNext clears it,
        /// so a new query runs only after an advance. If Ro reports the dequeued token, the base
        /// properties are used as they are; otherwise a copy carries the token.
        /// </summary>
        protected internal override ItemList<IValueTable> FetchNextPage()
        {
            if (null != base.b)
                return base.b;
            string temp = null;
            if (bdd.Count > 0)
            {
                temp = bdd.Dequeue();
            }
            ObjectDictionary propertyList;
            if (!StringHelper.Ro(temp))
            {
                propertyList = PageProviderBase.f(this.v);
                propertyList.SetValue("rows@next", temp);
                lastToken = temp;
            }
            else
            {
                propertyList = this.v;
            }
            // T is set here only if it is still zero and is reset after each page, so the first
            // page is timed from its own start and each later one from the end of the previous
            // page.
            if (T == 0)
            {
                T = SystemHelper.GetUnixTimeMillis();
            }
            QueryTask runner = QueryFactory.Q(A, P, propertyList);
            PageProviderBase.f(this.G, runner);
            base.b = runner.UE();
            // The next token is read from the last row only. temp is reused, so LogPage gets that
            // token: request "a" with a last row holding "b" logs "b", while an empty page logs
            // "a".
            if (base.b.j() > 0)
            {
                IValueTable dbDataRow = base.b.cY(base.b.j() - 1);
                temp = dbDataRow.Ik("rows@next");
                if (!StringHelper.Ro(temp) && !(!StringHelper.Ro(lastToken) && lastToken.Equals(temp)))
                    this.bdd.Enqueue(temp);
            }
            object object2 = A.rO("statestore");
            if (null != object2)
            {
                StateStore wt = (StateStore)object2;
                TokenList obj = (TokenList)wt.Ul("tokenlist");
                if (null != obj)
                {
                    string[] arr = obj.TakeTokens();
                    int arr_i = 0;
                    while (arr_i < arr.Length)
                    {
                        bdd.Enqueue(arr[arr_i]);
                        arr_i++;
                    }
                }
            }
            // Peek leaves the token queued; GetCurrentToken reports it until the next
            // FetchNextPage dequeues it.
            if (bdd.Count > 0)
            {
                currentToken = bdd.Peek();
            }
            else
            {
                currentToken = null;
            }
            LogPage(temp, base.b.j());
            T = SystemHelper.GetUnixTimeMillis();

            return base.b;
        }

        public override string GetCurrentToken()
        {
            string token = currentToken;
            return token;
        }

        /// <summary>
        /// Returns false when PageSizing.w or PageSizing.u is true for H, whatever is queued;
        /// otherwise it advances only when a token is waiting.
        /// </summary>
        public override bool MoveNext()
        {
            if (PageSizing.w(H) || PageSizing.u(H))
            {
                return false;
            }
            if (this.bdd.Count > 0) {
                base.b = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// After the base close, every token still queued is sent as "pagetoken" to
        /// "sys_resultset_close.rsd". The queue itself is left unchanged.
        /// </summary>
        public override void Close()
        {
            base.Close();
            ObjectDictionary props = new ObjectDictionary();
            ItemList<String> pb = null;
            if (bdd.Count > 0)
            {
                String[] temp = bdd.ToArray();
                for (int i = 0; i < temp.Length; i++)
                {
                    if (null == pb)
                    {
                        pb = new ItemList<string>();
                    }
                    pb.Add(temp[i]);
                }
            }
            if (pb != null)
            {
                props.SetValue("pagetoken", pb);
            }
            RequestMessage q = RequestMessage.d("sys_resultset_close.rsd", props);
            ExecutionSession conn = QueryFactory.o();
            ResourceFile c = conn.C((string)(q.L()));
            if (c != null)
            {
                IScriptContext reader = conn.j(q, null);
                conn.N(reader, c);
            }


        }

        /// <summary>
        /// Drops a token when Ro reports it or when it repeats lastToken; calling twice with "x"
        /// queues "x" once.
        /// </summary>
        public override void SetContinuationToken(string c)
        {
            if (StringHelper.Ro(c))
            {
                return;
            }
            if (!StringHelper.Ro(lastToken) && lastToken.Equals(c))
            {
                return;
            }
            bdd.Enqueue(c);
            lastToken = c;
        }

        /// <summary>
        /// With a token and C above zero, CriteriaHelper.P gets Y + g while Y stays unchanged;
        /// otherwise Y grows by g. With Y 100 and g 50, the first branch passes 150 and keeps Y at
        /// 100, while the second sets Y to 150.
        /// </summary>
        private void LogPage(string c, int g)
        {
            if (!StringHelper.Ro(c) && C > 0)
            {
                CriteriaHelper.v(this.G, c, g, T);
                CriteriaHelper.P(this.G, y.GetQuery(), 0, this.Y + g, C);
            }
            else
            {
                this.Y += g;
                CriteriaHelper.v(this.G, c, g, T);
            }
        }
    }

    /// <summary>
    /// Runs queries in array order with one provider at a time, each built by engine.e with the
    /// same parameters, page size, offset, name and properties.
    /// </summary>
    internal sealed class MultiQueryCursor
        : IPageProvider, IPageCursor
    {

        private int queryIndex = 0;

        private SQLQuery[] queries;

        private IPageProvider provider;

        private QueryEngine engine;

        private QueryParameterCollection parameters;

        private int pageSize;

        private int offset;

        private string name;

        private ObjectDictionary properties;

        public MultiQueryCursor(QueryEngine b, SQLQuery[] c, QueryParameterCollection d,
            int e, int f, string g, ObjectDictionary h)
        {
            name = g;
            queries = c;
            engine = b;
            pageSize = e;
            this.offset = f;
            this.properties = h;
            parameters = d;
            // The provider for queries[0] is built at construction, so the array needs at least
            // one query.
            provider = engine.e(queries[queryIndex], parameters, pageSize, this.offset, name, this.properties);
        }

        /// <summary>
        /// A TransientException is rethrown when "ThrowsKeyNotFound" is true. Otherwise the cursor
        /// advances and retries through this same method, or returns an empty list when no page is
        /// left. After that, null or empty pages are skipped for as long as MoveNext can advance.
        /// </summary>
        public ItemList<IValueTable> GetNextPage()
        {
            ItemList<IValueTable> temp;
            try
            {
                temp = provider.GetNextPage();
            }
            catch (TransientException)
            {
                if (engine.axv.GetConnectionBool("ThrowsKeyNotFound", false))
                {
                    throw;
                }
                else if (MoveNext())
                {
                    temp = GetNextPage();
                }
                else
                {
                    temp = new ItemList<IValueTable>();
                }
            }

            while ((null == temp || 0 == temp.j()) && MoveNext())
            {
                temp = provider.GetNextPage();
            }
            return temp;
        }

        public string GetCurrentToken()
        {
            string temp = provider.GetCurrentToken();
            return temp;
        }

        public ItemList<IValueTable> GetRows()
        {
            ItemList<IValueTable> temp = provider.GetRows();
            return temp;
        }

        public ColumnSet GetResult()
        {
            ColumnSet temp = provider.GetResult();
            return temp;
        }

        public bool MoveNext()
        {

            // When a query's pages run out, a new provider is created for the next query with the
            // same parameters, paging and properties. The old provider is closed first.
            if (!provider.MoveNext())
            {
                // On the last query, the exhausted provider stays open; Close releases it.
                if (queryIndex + 1 >= queries.Length)
                {
                    return false;
                }
                provider.Close();
                queryIndex++;
                SQLQuery query = queries[queryIndex];
                provider = engine.e(query, parameters, pageSize, this.offset, name, this.properties);
            }
            return true;
        }

        public void Close()
        {
            provider.Close();
        }

        /// <summary>
        /// Forwards the token according to the current provider's type; providers of any other type
        /// ignore it.
        /// </summary>
        public void SetContinuationToken(string c)
        {
            if (provider is PageProviderBase)
            {
                ((PageProviderBase)provider).SetContinuationToken(c);
            }
            else if (provider is ITokenSink)
            {
                ((ITokenSink)provider).Ys(c);
            }
        }
    }

    /// <summary>
    /// Store object for tokens. TakeTokens returns what tokens.L() gives and then clears the list,
    /// so a later call does not return the same tokens again.
    /// </summary>
    internal class TokenList : StateBase
    {
        public string[] TakeTokens()
        {
            string[] temp = tokens.L();
            tokens.Clear();
            return temp;
        }

        public void ClearTokens()
        {
            tokens.Clear();
        }

        private ItemList<String> tokens = new ItemList<string>();
    }

    /// <summary>
    /// ResolveMode keeps any mode other than ModeOn as it is. ModeOn falls back to ModeOff when
    /// "MaxThreads" is 1 or less, when either HTTP test file setting is present, or when the
    /// statement is neither SELECT nor GETDELETED. MaxThreads "8" on a SELECT with no test files
    /// stays ModeOn.
    /// </summary>
    internal sealed class ParallelismPolicy
    {
        public static int ModeOff = 0;
        public static int ModeOn = 1;

        public static ParallelismPolicy Enabled = new ParallelismPolicy(ModeOn);

        public static ParallelismPolicy Disabled = new ParallelismPolicy(ModeOff);

        private int mode;

        public ParallelismPolicy(int b)
        {
            this.mode = b;
        }

        /// <summary>
        /// A policy built without an argument is off.
        /// </summary>
        protected internal ParallelismPolicy()
            : this(ModeOff)
        {
        }

        public int ResolveMode(IDataConnection b, SQLQuery c)
        {
            int temp;
            if (this.mode != ModeOn)
            {
                temp = this.mode;
            }
            else
            {
                // An unparsable value counts as 5 when StringHelper.uw throws, because
                // ParseIntOrDefault returns the default then.
                if (ParseIntOrDefault(b.GetConnectionProperty("MaxThreads"), 5) <= 1)
                {
                    temp = ModeOff;
                }
                else
                {
                    string testFile = b.GetConnectionProperty("HTTPTestFile");
                    if (!StringHelper.Ro(testFile))
                    {
                        temp = ModeOff;
                    }
                    else
                    {
                        testFile = b.GetConnectionProperty("GenerateHTTPTestFile");
                        if (!StringHelper.Ro(testFile))
                        {
                            temp = ModeOff;
                        }
                        else
                        {
                            StatementType statementType = c.GetQuery().GetStatementType();
                            if (statementType != StatementType.SELECT && statementType != StatementType.GETDELETED)
                            {
                                temp = ModeOff;
                            }
                            else
                            {
                                temp = this.mode;
                            }
                        }
                    }
                }
            }
            return temp;
        }

        protected internal static int ParseIntOrDefault(String b, int c)
        {
            try
            {
                return StringHelper.uw(b, c);
            }
            catch (Exception)
            {
                return c;
            }
        }

    }

    /// <summary>
    /// Each SetContinuationToken call becomes a RowJob. The first FetchNextPage runs the base query
    /// on the caller's thread and, if any jobs exist, starts a WorkerPool and a PageBuffer and
    /// hands every job to the pool. MoveNext then takes pages from the buffer until it is empty and
    /// every job has completed. Job errors are stored and thrown by the next MoveNext.
    /// </summary>
    internal class ParallelPageProvider
        : PageProviderBase, IJobListener
    {

        /// <summary>
        /// Sum of the rows in pages returned through MoveNext; GetCurrentToken reports it as a
        /// string.
        /// </summary>
        private int rowsRead;

        /// <summary>
        /// Passed to each job as JobContext.level.
        /// </summary>
        private int fetchSize;

        private int pageBufferSize;

        private ItemList<IJob> jobs;

        private PageBuffer pageBuffer;

        /// <summary>
        /// Holds the latest failure from SetContinuationToken, CreateJob or a job; MoveNext throws
        /// it.
        /// </summary>
        private Exception error;

        private WorkerPool workers;

        private QueryParameterCollection parameters;

        private object waitLock = new object();

        /// <summary>
        /// Incremented atomically by OnJobCompleted, so concurrent completions are each counted.
        /// MoveNext compares it with the job count.
        /// </summary>
        private int completedJobs = 0;

        /// <summary>
        /// Key under which StartJobs stores the page buffer in the state store.
        /// </summary>
        public static string ChunkBufferName = "chunkbuffer";

        public ParallelPageProvider(QueryEngine c, DataConnection e, IScriptContext g, ObjectDictionary h, SQLQuery j, QueryParameterCollection k, object m, int o, int r)
            : base(c, e, g, h, j, m, o)
        {
            this.rowsRead = 0;
            this.fetchSize = r;
            this.parameters = k;
        }

        /// <summary>
        /// Returns false when no worker pool exists, which happens when no job was queued or after
        /// Close. The log line maps the buffer's page index to slot and round: with index 120 and
        /// buffer size 50, that is slot 20, round 2. When the buffer yields nothing, the method
        /// either finishes, if every job has completed, or polls and tries again.
        /// </summary>
        public override bool MoveNext()
        {

            if (this.workers == null)
            {
                return false;
            }
            if (this.error != null)
            {
                throw this.error;
            }
            bool allDone = false;
            if (this.G != null)
            {
                int pageIndex = this.pageBuffer.N();
                SqlTextBuilder message = new SqlTextBuilder();
                int slot = pageIndex % this.pageBufferSize;
                int round = pageIndex / this.pageBufferSize;
                message.IT("[Read] prepare read page [").IT(pageIndex).IT(", ").IT(slot)
                    .IT("/").IT(round).IT("].");
                this.G.Log(message.ToString(), 2);
            }
            long finish = SystemHelper.GetUnixTimeMillis();
            while (true)
            {
                base.b = this.pageBuffer.u(finish);
                if (base.b == null)
                {
                    if (this.completedJobs == this.jobs.j())
                    {
                        this.G.Log("All the query job completed." + " Jobs count [" + this.jobs.j() + "]", 2);
                        allDone = true;
                        break;
                    }

                    lock (waitLock)
                    {
                        ResourceCleanup.j(waitLock, 20);
                    }
                }
                if (base.b != null)
                {
                    this.rowsRead += base.b.j();
                    break;
                }
            }

            // Only a finished run, and not a stored error, reaches workers.f() here.
            if (base.b == null)
            {
                if (allDone)
                {
                    this.workers.f();
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        public override string GetCurrentToken()
        {
            string token = StringHelper.RM(this.rowsRead);
            return token;
        }

        /// <summary>
        /// The first call runs the base query and starts the jobs, then returns the base query's
        /// page. Later calls return the page that MoveNext last took from the buffer.
        /// </summary>
        protected internal override ItemList<IValueTable> FetchNextPage()
        {
            if (null == this.workers)
            {
                this.StartJobs();
            }
            return base.b;
        }

        /// <summary>
        /// The token is written as "rows@next" into a row built from A and wrapped in a RowJob.
        /// StartJobs hands over only the jobs queued by the time it runs.
        /// </summary>
        public override void SetContinuationToken(string c)
        {
            try
            {
                IValueTable row = base.A.rH();
                StringHelper.uG(base.A.rM(), row, false);
                row.JU("rows@next", c);
                RowJob cp = new RowJob(c, row);
                this.EnqueueJob(cp);
            }
            catch (Exception ex)
            {
                error = ex;
            }
        }

        /// <summary>
        /// With no jobs queued, StartJobs creates no pool, and MoveNext returns false after the
        /// first page.
        /// </summary>
        public void EnqueueJob(RowJob c)
        {
            if (jobs == null)
            {
                jobs = new ItemList<IJob>();
            }
            jobs.Add(c);
        }

        /// <summary>
        /// Nulls both the pool and the buffer after use, so a second call does nothing.
        /// </summary>
        public override void Close()
        {
            if (null != workers)
            {
                workers.f();
                workers = null;
            }
            if (null != pageBuffer)
            {
                pageBuffer.Up();
                pageBuffer = null;
                this.G.Log("Parallel page provider closed.", 2);
            }
        }

        private void StartJobs()
        {
            if (T == 0)
            {
                T = SystemHelper.GetUnixTimeMillis();
            }
            QueryTask runner = QueryFactory.Q(base.A, P, base.v);
            PageProviderBase.f(this.G, runner);
            base.b = runner.UE();
            if (jobs != null)
            {
                // Buffer size comes from "PageBufferSize" with 50 as fallback. The level comes
                // from "ParallelLevel", falling back to the ParallelLevel option with 2.
                this.pageBufferSize = StringHelper.uw(this.G.GetConnectionProperty("PageBufferSize"), 50);
                int level = StringHelper.uw(this.G.GetConnectionProperty("ParallelLevel"),
                    this.G.GetOptionInt(DbOptions.ParallelLevel, 2));
                // Order 1 is passed to the buffer when the select has an ORDER BY, and order 2
                // otherwise.
                int order = 2;
                StateStore store = (StateStore)base.A.rO("statestore");
                SqlQueryStatement select = y.GetQuery().GetSelect();
                if (null != select && select.GetOrderBy().Size() > 0)
                {
                    order = 1;
                }

                this.workers = new WorkerPool(this, level);
                this.pageBuffer = new PageBuffer(this.pageBufferSize, order, this.G);
                store.kE(ChunkBufferName, this.pageBuffer);

                for (int index = 0; index < jobs.j(); index++)
                {
                    workers.L(jobs.cY(index));
                }
            }
        }

        /// <summary>
        /// Called by the scheduler for each job. It builds a context from this provider's query,
        /// parameters, connection, fetch size and parallel mode, and attaches the state store and
        /// this provider to the created job. A DataConnectionException is stored in error, and the
        /// context is still passed to c.UO.
        /// </summary>
        public void CreateJob(IJobScheduler c)
        {
            JobContext context = new JobContext();
            context.source = this.P;
            context.query = this.y;
            context.parameters = this.parameters;
            context.connection = this.H;
            context.level = this.fetchSize;
            context.mode = ExecutionMode.Parallel;
            context.factory = QueryFactory.o();
            try
            {
                RequestMessage request = new RequestMessage(context.query, context.parameters, context.connection, context.source, context.level, context.mode, null);
                context.job = context.factory.j(request, null);
                context.job.UM("statestore", base.A.rO("statestore"));
                context.job.UM("pageprovider", this);
            }
            catch (DataConnectionException ex)
            {
                error = ex;
            }
            c.UO(context);
        }

        public void OnBatchStarted(IJobScheduler c)
        {
        }

        public void OnBatchCompleted(IJobScheduler c)
        {
        }

        /// <summary>
        /// Only RowJob outputs are handled; other job types are ignored.
        /// </summary>
        public void OnJobOutput(IJobScheduler c, IJob e)
        {
            if (e is RowJob)
            {
                ((RowJob)(e)).C(this.G);
            }
        }

        public void OnJobCompleted(IJobScheduler c, IJob e)
        {
            this.G.Log("Job [" + e.JW() + "] completed.", 2);
            Interlocked.Increment(ref completedJobs);
        }

        /// <summary>
        /// A later failure replaces an earlier one; the next MoveNext throws whichever is stored.
        /// </summary>
        public void OnJobFailed(IJobScheduler c, IJob e, Exception g)
        {
            this.error = g;
        }

        internal sealed class JobContext
        {

            internal Object source;

            internal int connection;
            
            internal int level;

            internal SQLQuery query;

            internal ExecutionMode mode;

            internal IScriptContext job;

            internal ExecutionSession factory;
            
            internal QueryParameterCollection parameters;
        }

    }

    internal class ParameterizingVisitor : SqlModifier
    {

        protected override SqlExpression Visit(SqlExpression b)
        {
            if (this._clause == SqlModifier.CLAUSE_TYPE.CRITERIA || this._clause == SqlModifier.CLAUSE_TYPE.COLUMNS)
            {
                if (b is SqlValueExpression)
                {
                    SqlValueExpression valueExpression2 = (SqlValueExpression)b;
                    if (!valueExpression2.IsParameter())
                    {
                        string countStringWithPrefix = "@" + (1 + this._statement.GetParameterList().Size());
                        SqlValueExpression valueExpression3 = new SqlValueExpression(countStringWithPrefix, valueExpression2.Evaluate());
                        this._statement.GetParameterList().Add(valueExpression3);
                        return valueExpression3;
                    }
                }
                else if (b is SqlExpressionList)
                {
                    // List elements are replaced in place inside the same array, and the list
                    // object itself is returned.
                    SqlExpression[] exprList2 = ((SqlExpressionList)b).GetExprList();
                    for (int i = 0; i < exprList2.Length; i++)
                    {
                        SqlExpression toModify = exprList2[i];
                        exprList2[i] = this.Visit(toModify);
                    }
                    return b;
                }
            }
            return base.Visit(b);
        }

        protected override SqlColumn Visit(SqlColumn b)
        {
            if (this._clause == SqlModifier.CLAUSE_TYPE.COLUMNS)
            {
                if (b is SqlGeneralColumn)
                {
                    SqlGeneralColumn column2 = (SqlGeneralColumn)b;
                    if (column2.GetValueExpr() != null)
                    {
                        SqlExpression exprA = this.Visit(column2.GetValueExpr());
                        // A new column is built only when visiting gave back a different
                        // expression; otherwise the base visit handles the column.
                        if (exprA != column2.GetValueExpr())
                        {
                            return new SqlGeneralColumn(column2.GetColumnName(), exprA);
                        }
                    }
                }
            }
            return base.Visit(b);
        }

        protected override SqlConditionNode Visit(SqlConditionNode b)
        {
            if (b is SqlCriteria)
            {
                SqlCriteria criteria2 = (SqlCriteria)b;
                // IS and IS NOT criteria are returned untouched, so their operands are never
                // turned into parameters.
                if ((ComparisonType.IS == criteria2.GetOperator()) || (ComparisonType.IS_NOT == criteria2.GetOperator()))
                {
                    return b;
                }
            }
            return base.Visit(b);
        }
    }

}
