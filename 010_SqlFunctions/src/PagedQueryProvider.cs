/*
 * Reads query results page by page through several cursor types that share pendingStates, the
 * queue of page tokens waiting to be fetched. PagedQueryProvider keeps a ring of MaxThreads slots.
 * A background thread takes each queued token and starts its fetch in the next slot, and a
 * semaphore with MaxThreads permits caps fetches that have started but not yet been read. The
 * reader calls TryFillBuffer and then FetchPage, which collects the slot's result and releases its
 * permit. Tokens found in fetched rows are queued again, which keeps the chain going. The other
 * classes do the same work on one thread, move through several queries in turn, buffer pages,
 * choose a mode, or feed a worker pool.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;

using EvdeFen.Sql;
using EvdeFen.Sql.Metadata;

namespace SqlFunctions {
  /// <summary>
  /// This cursor queries pages using multiple threads.
  /// </summary>
  sealed class PagedQueryProvider : PageProviderBase {
    /// <summary>
    /// Size of the slot ring and the number of semaphore permits, taken from the connection's
    /// MaxThreads property (default 5).
    /// </summary>
    protected internal int MaxThreads;
    /// <summary>
    /// Tokens that the allocation thread has dequeued but whose slot FetchPage has not yet
    /// finished; TryFillBuffer counts these as work still to come.
    /// </summary>
    protected internal LinkedList<string> PendingTokens;

    /// <summary>
    /// Reader-side counter; its value modulo the slot count picks the slot that TryFillBuffer and
    /// FetchPage read.
    /// </summary>
    int _total;
    protected internal Object syncLock = new Object();
    bool _closed = false;
    Semaphore _semap = null;
    String _lastPageToken = null;
    System.Threading.Thread _allocThread = null;
    /// <summary>
    /// Ring of fetch slots; its length equals MaxThreads and never changes after construction.
    /// </summary>
    PageJob[] _slots;
    /// <summary>
    /// Set by Close or by a failure in the allocation thread; every wait loop checks it so it can
    /// return.
    /// </summary>
    bool _stop;
    /// <summary>
    /// Writer-side counter; StartPage increments it before use, so the first token-driven fetch
    /// lands in slot 1, the slot that TryFillBuffer reaches after its first increment of _total.
    /// </summary>
    int _offset;
    int _waitingIteratorTimeout;

    /// <summary>
    /// One slot of the ring; FetchPage, StartPage and the fetcher's callbacks all read and write
    /// its public fields while holding a lock on the slot.
    /// </summary>
    internal sealed class PageJob : IRowWriter, IIndexSink {
      PagedQueryProvider _parent;
      /// <summary>
      /// 0:idle, 1:running, 2:finished
      /// </summary>
      public int state = 0;
      public IRowProvider queryJob = null;
      public RetryingRequestHandler result = null;
      public Bqg<qOc> page = new Bqg<qOc>();
      public String nextToken = null;
      public String token = null;
      public int slotIndex = 0;
      public long startTicks = 0;
      public long endTicks = 0;

      public PageJob(PagedQueryProvider parent) {
        _parent = parent;
      }

      public void Handle(RequestContext context, AttributeItem item) {
        // The fetcher calls this for an item it handles; the item may carry the next page token,
        // which UpdateJobToken queues.
        _parent.UpdateJobToken(this, item);
      }

      public void OnStateChanged(int newState) {
        // Only state 3 is handled here: it stamps the end time that LogPage uses for the elapsed
        // milliseconds.
        if (newState == 3)
          endTicks = Clock.NowMillis();
      }
    }

    public PagedQueryProvider(DataAccessBase3 access, DataConnection connection, IScriptContext scope, ColumnCollection parameters, IDataStatement st, SQLQuery q, object syncObj, int timeout) :
      base(access, connection, scope, parameters, st, q, syncObj, timeout) {
      _total = 0;
      _offset = 0;

      MaxThreads = connection.GetIntProperty("MaxThreads", 5);
      _slots = new PageJob[MaxThreads];
      int iterTimeout = context.GetTimeoutSeconds2();
      // A non-positive iterator timeout falls back to 30 seconds; FetchPage turns this into
      // milliseconds.
      _waitingIteratorTimeout = iterTimeout > 0 ? iterTimeout : 30;   // seconds

      PendingTokens = new LinkedList<String>();
      // Every permit is free at the start; FetchPage and StartPage each take one per fetch they
      // start, and FetchPage returns it once the slot's result has been read.
      _semap = new Semaphore(MaxThreads, MaxThreads);

      for (int i = 0; i < MaxThreads; ++i) {
        _slots[i] = new PageJob(this);
        _slots[i].slotIndex = i;
      }

      // page allocation thread
      if (_allocThread == null) {
        // The thread starts here, at the end of construction, so it can already block on an empty
        // pendingStates queue. Being a background thread, it does not keep the process alive.
        _allocThread = new Thread(AllocWorker);
        _allocThread.IsBackground = true;
        _allocThread.Start();
      }

    }

    protected internal override Bqg<qOc> FetchPage() {
      Bqg<qOc> result;
      // With _total at 0 the first call uses slot 0; later calls follow TryFillBuffer's increment,
      // e.g. _total 6 with 5 slots reads slot 1.
      int assign_id = _total % _slots.Length;
      PageJob s1 = _slots[assign_id];

      lock (s1) {
        // An idle slot is only reached for the first page: the fetch starts here on the caller's
        // thread with the unmodified parameters and no token.
        if (s1.state == 0) {  // empty slot

          _semap.WaitOne();

          s1.nextToken = null;
          s1.startTicks = Clock.NowMillis();
          IRowProvider c = owner.CreateFetcherForQuery(registry, key, query, pageSource, s1);
          s1.result = new RetryingRequestHandler(context, c);
          s1.result.RunInner();
          s1.queryJob = c;  // 取得したものを格納
          s1.state = 1; // assigned

        }
        // if the job has finished.
        else if (s1.state == 2) {  // closing

          // The timeout is in seconds and the clock is in milliseconds, so the default 30 gives a
          // deadline 30000 ms from now.
          long expireTime = _waitingIteratorTimeout * 1000 + Clock.NowMillis();
          while (s1.state == 2 && Clock.NowMillis() < expireTime)
            QueueUtil.Wait(s1, 20);

          if (s1.state == 2) {
            // The slot was never refilled before the deadline, so null is returned without
            // touching the permit.
            return null;
          }

        }
        try {
          s1.page = RunValidation(s1.result);
          result = s1.page;
          // Pulls in any tokens that others stored in the state store's token list, so they are
          // fetched as well.
          LoadTokens();
        }
        catch (LogException ex) {
          bool key_not_found = StringUtil.IsCausedBy(ex, typeof(InternalError));
          // A failure caused by InternalError is swallowed unless ThrowsKeyNotFound is set. The
          // error is kept in lastError and an empty result is returned; any other failure is
          // rethrown.
          if (key_not_found && context.GetBoolProperty("ThrowsKeyNotFound", false) == false) {
            // close the cursor
            s1.state = 2;

            lastError = ex;
            result = new Bqg<qOc>();
          }
          else {
            throw;
          }
        }
        finally {
          // Drops the slot's token from PendingTokens so TryFillBuffer stops counting it as
          // outstanding work.
          if (StringUtil.IsNullOrEmpty(s1.token) == false) {
            RemovePendingToken(s1.token);
          }
          s1.state = 2; // closing
          // The permit is released even when the fetch failed; without this, StartPage would block
          // for good after MaxThreads failures.
          _semap.Release(1);
        }// try {
        CompleteJob(s1);
        s1.page = null;
      } // lock (s1) {
      return result;
    }

    /// <summary>
    /// Reads the slot of the current reader position without a lock; the value is null until that
    /// slot's fetcher has reported a next token.
    /// </summary>
    public override string GetCurrentToken() {
      int cur_assign = _total;
      int assign_id = cur_assign % _slots.Length;
      PageJob s1 = _slots[assign_id];
      string tk = s1.nextToken;
      return tk;
    }

    public override bool TryFillBuffer() {
      lock (syncLock) {
        // Nothing is queued and no dequeued token is still in flight, so there are no more pages.
        if (pendingStates.Count == 0 && PendingTokens.Count == 0) {
          return false;
        }
      }

      // Moves the reader to the next slot before waiting, e.g. _total goes from 0 to 1 and the
      // reader waits on slot 1.
      Interlocked.Increment(ref _total);

      int cur_assign = _total;
      int assign_id = cur_assign % _slots.Length;
      PageJob s1 = _slots[assign_id];
      // This spins until the allocation thread has started a fetch in the target slot, or the
      // cursor has stopped. The state is read outside the lock, and the lock is held only for each
      // 20 ms wait.
      while (s1.state != 1 && !_stop)
        lock (s1) {
          QueueUtil.Wait(s1, 20);
        }
      if (s1.state != 1)
        return false;

      // Clearing the current page makes the base class call FetchPage again for the slot chosen
      // above.
      currentPage = null;

      return true;
    }

    public override void Close() {
      if (this._closed)
        return;

      // Set before taking the lock so the allocation thread and any waits in StartPage or
      // TryFillBuffer leave their loops.
      _stop = true;

      lock (syncLock) {
        try {
          for (int i = 0; i < _slots.Length; ++i) {
            if (_slots[i].state == 1) {   // running
              try {
                // Every still-running slot's fetcher is run through FetchWithRetry before the
                // close statement is sent; any exception from it is ignored so the close can go
                // on.
                _slots[i].queryJob.FetchWithRetry();
              }
              catch (Exception) {
              }
            }
          }
          PagedQueryHandler.RemoveIterator(context, query.GetQueryId());
          CloseIterators();

          base.Close();
        }
        finally {
          // Marked closed even when a step above throws, so a second Close does nothing.
          _closed = true;
        }
      }
    }

    public override void ApplyState(String s) {
      if (_stop)
        return;

      if (StringUtil.IsNullOrEmpty(s))
        return;

      // A token equal to the last one queued is dropped, so the same page is not requested twice
      // in a row.
      if ((_lastPageToken != null && _lastPageToken.Equals(s) == true))
        return;

      EnqueueToken(s);
      _lastPageToken = s;

    }

    /// <summary>
    /// Sends the tokens of slots still running, and the cached iterator keys, to the
    /// sys_resultset_close.rsd statement, if the metadata resolver finds it. The state store is
    /// passed on to it.
    /// </summary>
    void CloseIterators() {

      Bqg<String> fetchedTokens = null;
      for (int i = 0; i < _slots.Length; ++i) {
        PageJob s = _slots[i];
        // A slot counts as running only in state 1; finished slots have already given up their
        // tokens.
        if (s.state == 1) {   // running
          if (fetchedTokens == null)
            fetchedTokens = new Bqg<string>();
          fetchedTokens.Add(_slots[i].token);
        }
      }

      ColumnCollection rs = new ColumnCollection();
      if (fetchedTokens != null)
        rs.Set("pagetoken", fetchedTokens);
      Bqg<string> itid = PagedQueryHandler.GetCachedKeys(context);
      if (itid != null)
        rs.Set("iteratorid", itid);

      StatementContext2 rs2 = new StatementContext2(null, query, null, 0, "sys_resultset_close.rsd", -1, AccessMode.None, rs);
      MetadataResolver c = owner.GetMetadataBuilder();
      ObjectLocation r = c.FindObject((string)rs2.GetArgument());
      if (r != null) {
        IScriptContext rs1 = c.Execute(rs2, null);
        rs1.SetContextValue("statestore", registry.GetContextObject("statestore"));
        c.ApplyObject(rs1, r);
      }
    }

    protected internal void EnqueueToken(string s) {
      lock (syncLock) {
        pendingStates.Enqueue(s);
        // Wakes the allocation thread early; it waits with a 200 ms timeout, so without the pulse
        // a token is only picked up at the next timeout.
        QueueUtil.Pulse(syncLock);
      }
    }

    protected internal void EnqueueTokens(string[] tokens) {
      lock (syncLock) {
        foreach (string t in tokens)
          pendingStates.Enqueue(t);
        QueueUtil.Pulse(syncLock);
      }
    }

    protected internal void LoadTokens() {
      if (registry.GetContextObject("statestore") != null) {
        IScopeRegistry ss = (IScopeRegistry)registry.GetContextObject("statestore");

        PageTokenList tokens_var = (PageTokenList)ss.Find("tokenlist");

        if (tokens_var != null) {
          // TakeTokens empties the shared list, so each stored token is queued only once.
          String[] tokens = tokens_var.TakeTokens();
          EnqueueTokens(tokens);
        }
      }
    }

    protected internal void UpdateJobToken(PageJob job, AttributeItem item) {
      // With either connection mode flag set on pageSize, no next-page tokens are chained from
      // here.
      if (ConnectionModeFlags.HasFlagTwo(pageSize) || ConnectionModeFlags.HasFlagEight(pageSize))
        return;

      string next = item.ReadAttr("rows@next", false);
      if (StringUtil.IsNullOrEmpty(next) || _stop)
        return;

      // Drops a token equal to the last one queued, or to the job's own last next token, so a
      // fetcher that reports the same token more than once starts only one fetch.
      if (!StringUtil.IsNullOrEmpty(_lastPageToken) && _lastPageToken.Equals(next))
        return;

      if (job.nextToken != null && job.nextToken.Equals(next))
        return;

      job.nextToken = next;
      // Sets both values before queuing, so a repeat from any job is then seen as a duplicate.
      _lastPageToken = next;
      EnqueueToken(next);
    }

    void RemovePendingToken(string token) {
      lock (syncLock) {
        PendingTokens.Remove(token);
      }
    }

    string TakeNextToken() {
      string token = null;
      lock (syncLock) {
        if (pendingStates.Count > 0) {
          token = pendingStates.Dequeue();
          // The token moves from pendingStates to PendingTokens under the same lock, so
          // TryFillBuffer never sees it in neither collection.
          PendingTokens.AddFirst(token);
        }
      }
      // Null when the queue was empty, and StartPage ignores null.
      return token;
    }

    void StartPage(string token) {
      if (StringUtil.IsNullOrEmpty(token))
        return;

      try {
        // Serialises slot assignment so the _offset increment and the fetch start happen in the
        // same order as the tokens.
        lock (_slots) {
          int assign = Interlocked.Increment(ref _offset);
          PageJob s = _slots[assign % _slots.Length];

          // The permit is taken before waiting on the slot. This waits here while MaxThreads
          // fetches have not yet been read by FetchPage, until the cursor stops.
          while (!_semap.WaitOne(200))
            if (_stop)
              return;

          // The target slot may still be running a fetch that the reader has not collected; this
          // waits until FetchPage marks it finished.
          while (s.state == 1)
            lock (s) {
              QueueUtil.Wait(s, 20);
            }

          lock (s) {
            // Also stamps the provider's own start time, in addition to the slot's time set below.
            startTicks = Clock.NowMillis();
            ColumnCollection ps = CloneParameters(pageSource);
            // The cloned parameters carry the token, so the fetch asks for that page and the
            // shared pageSource is left unchanged.
            ps.Set("rows@next", token);
            s.nextToken = null;
            s.token = token;
            s.startTicks = Clock.NowMillis();
            IRowProvider c = owner.CreateFetcherForQuery(registry, key, query, ps, s);
            s.result = new RetryingRequestHandler(context, c);
            s.result.RunInner();
            s.queryJob = c;
            s.state = 1; // assigned
          }
        }
      }
      catch (Exception ex) {
        ReportError(ex);
        // Rethrown after reporting; AllocWorker catches it and sets _stop, which ends its loop.
        throw new LogException("", ExceptionFormatter.GetMessage(ex), ex);
      }
    }

    void ReportError(Exception ex) {
      context.HandleError(ex, 0);
    }

    void CompleteJob(PageJob job) {
      // The page's rows are added to pageIndex only when the job has a next token or startTime is
      // not positive; the page is logged either way.
      if (!StringUtil.IsNullOrEmpty(job.nextToken) || !(startTime > 0L))
        pageIndex += job.page == null ? 0 : job.page.CountItems();
      LogPage(context, job);
    }

    static void LogPage(DataConnection connection, PageJob job) {
      int count = job.page == null ? 0 : job.page.CountItems();
      SqlTextBuilder sb = new SqlTextBuilder();
      sb.Append(LogMessages.Format("Page successful: {0} results ({1} ms)", new object[] { count, job.endTicks - job.startTicks }));
      if (job.nextToken != null)
        sb.Append(" ").Append(LogMessages.Format("NextPage: [{0}]", new object[] { job.nextToken }));
      connection.WriteLog(sb.ToString(), 2, "EXEC", "Page  ");
    }

    void AllocWorker() {
      while (true) {
        try {
          lock (syncLock) {
            // Waits in 200 ms steps, so a missed pulse delays a token by at most that long.
            while (!_stop && pendingStates.Count == 0)
              QueueUtil.Wait(syncLock, 200);
          }
          if (_stop)
            return;

          StartPage(TakeNextToken());
        }
        catch (Exception ex) {
          // Any failure stops the cursor; the loop then exits at the _stop check on its next pass.
          _stop = true;
          ReportError(ex);
        }
      }
    }
  }

  /// <summary>
  /// This cursor queries pages within single threaded.
  /// </summary>
  sealed class SequentialPageProvider : PageProviderBase, IResultSet2 {
    string _nextToken;
    string _currentToken;
    bool _closed;

    public SequentialPageProvider(DataAccessBase3 access, DataConnection connection, IScriptContext scope, ColumnCollection parameters, IDataStatement st, SQLQuery q, object syncObj, int timeout)
      : base(access, connection, scope, parameters, st, q, syncObj, timeout) {
      _closed = false;
    }


    /// <summary>
    /// Returns the cached page until TryFillBuffer clears it, so repeated reads do not run the
    /// query again.
    /// </summary>
    protected internal override Bqg<qOc> FetchPage() {
      if (currentPage != null)
        return currentPage;

      String nextPageToken = null;

      if (pendingStates.Count > 0)
        nextPageToken = pendingStates.Dequeue();

      ColumnCollection ps;
      // A dequeued token selects its page through a copy of the parameters; with no token, the
      // first page is read with the original parameters.
      if (!StringUtil.IsNullOrEmpty(nextPageToken)) {
        ps = CloneParameters(pageSource);
        ps.Set("rows@next", nextPageToken);
        _currentToken = nextPageToken;
      }
      else {
        ps = pageSource;
      }

      // The first call starts the timing and resets the row count; later calls keep adding to
      // pageIndex.
      if (startTicks == 0L) {
        startTicks = Clock.NowMillis();
        pageIndex = 0;
      }

      // execute next page
      IRowProvider c = owner.CreateFetcher(registry, key, ps);
      ValidateStatement(context, c);

      currentPage = c.FetchWithRetry();
      pageIndex += currentPage.CountItems();

      if (currentPage.CountItems() > 0) {
        qOc last = currentPage.GetAt(currentPage.CountItems() - 1);   // last row
        nextPageToken = last.GetValue("rows@next");

        // check if the token is newer than the current token to avoid making duplicate queries
        if (!StringUtil.IsNullOrEmpty(nextPageToken) && !(!StringUtil.IsNullOrEmpty(_currentToken) && _currentToken.Equals(nextPageToken))) {
          pendingStates.Enqueue(nextPageToken);
        }
      }

      if (registry.GetContextObject("statestore") != null) {
        IScopeRegistry ss = (IScopeRegistry)registry.GetContextObject("statestore");

        PageTokenList tokens_var = (PageTokenList)ss.Find("tokenlist");

        if (tokens_var != null) {
          String[] tokens = tokens_var.TakeTokens();
          foreach (string t in tokens)
            pendingStates.Enqueue(t);
        }
      }

      // GetCurrentToken reports the next queued token without removing it, or null when none is
      // left.
      if (pendingStates.Count > 0)
        _nextToken = pendingStates.Peek();
      else
        _nextToken = null;

      LogPage(_nextToken, currentPage.CountItems());

      // Restarting the clock here means each LogPage call measures only the time since the
      // previous page.
      startTicks = Clock.NowMillis();

      return currentPage;
    }

    public override string GetCurrentToken() {
      string tk = _nextToken;
      return tk;
    }


    public override bool TryFillBuffer() {
      if (ConnectionModeFlags.HasFlagTwo(pageSize) || ConnectionModeFlags.HasFlagEight(pageSize)) {
        return false;
      }

      // A queued token means another page exists, so clearing the current page makes the next
      // FetchPage fetch it.
      if (pendingStates.Count > 0) {
        currentPage = null;
        return true;
      }
      return false;
    }

    public override void Close() {
      if (_closed)
        return;

      DataConnectionHelper.LogQueryResult(context, query.GetQuery(), 0, pageIndex, startTime);
      try {
        ColumnCollection rs = new ColumnCollection();
        Bqg<String> rt = null;
        // Tokens never fetched are passed to the close statement as "pagetoken".
        if (pendingStates.Count > 0) {
          string[] arr = pendingStates.ToArray();
          for (int i = 0; i < arr.Length; ++i) {
            if (rt == null)
              rt = new Bqg<string>();
            rt.Add(arr[i]);
          }
        }
        if (rt != null)
          rs.Set("pagetoken", rt);

        StatementContext2 rs2 = new StatementContext2(null, query, null, 0, "sys_resultset_close.rsd", -1, AccessMode.None, rs);
        MetadataResolver c = owner.GetMetadataBuilder();
        ObjectLocation r = c.FindObject((string)rs2.GetArgument());
        if (r != null) {
          IScriptContext rs1 = c.Execute(rs2, null);
          rs1.SetContextValue("statestore", registry.GetContextObject("statestore"));
          c.ApplyObject(rs1, r);
        }
      }
      finally {
        base.Close();
      }
      // Set only when nothing above throws; after a failure, a later Close runs again.
      _closed = true;
    }

    public override void ApplyState(String s) {
      if (StringUtil.IsNullOrEmpty(s)) {
        return;
      }
      // Drops a token equal to the one most recently queued or used.
      if (_currentToken != null && _currentToken.Equals(s) == true)
        return;

      pendingStates.Enqueue(s);
      _currentToken = s;
    }

    void LogPage(string token, int count) {
      DataConnectionHelper.LogPageResult(context, token, count, startTicks);
    }

  }

  /// <summary>
  /// This reads the pages of several queries one after another.
  /// </summary>
  sealed class QueryFailoverChain : IResultSet2, IKeyedAction {
    int _index;
    IDataStatement _statement;
    SQLQuery[] _queries;
    IResultSet2 _current;
    DataAccessBase3 _owner;
    QueryParameterCollection _parameters;
    int _offset;
    int _pageSize;
    string _name;
    ColumnCollection _options;

    public QueryFailoverChain(DataAccessBase3 owner, IDataStatement st, SQLQuery[] queries, QueryParameterCollection qc, int offset, int pageSize, string name, ColumnCollection options) {
      _index = 0;
      _name = name;
      _statement = st;
      _queries = queries;
      _owner = owner;
      _offset = offset;
      _pageSize = pageSize;
      _options = options;
      _parameters = qc;
      // The first query's cursor is built at once; later ones are built only when the one before
      // runs out.
      _current = _owner.CreateSlicedResult(st, _queries[_index], _parameters, _offset, _pageSize, _name, _options);
    }

    public Bqg<qOc> ReadPage() {
      Bqg<qOc> page;
      try {
        page = _current.ReadPage();
      }
      catch (LogException ex) {
        // A failure caused by InternalError, with ThrowsKeyNotFound off, moves on to the next
        // query and reads from it instead. If there are no more queries, an empty result is
        // returned.
        bool key_not_found = StringUtil.IsCausedBy(ex, typeof(InternalError));
        if (!key_not_found || _owner.Connection.GetBoolProperty("ThrowsKeyNotFound", false))
          throw;

        if (TryFillBuffer())
          page = ReadPage();
        else
          page = new Bqg<qOc>();
      }

      // Empty pages are skipped by moving through the remaining pages and queries until one has
      // rows or none are left.
      while ((page == null || page.CountItems() == 0) && TryFillBuffer())
        page = _current.ReadPage();

      return page;
    }

    public string GetCurrentToken() {
      string s1 = _current.GetCurrentToken();
      return s1;
    }

    public Bqg<qOc> ReadPageRows() {
      Bqg<qOc> r = _current.ReadPageRows();
      return r;
    }

    public sg GetState() {
      sg r = _current.GetState();
      return r;
    }

    public bool TryFillBuffer() {
      if (_current.TryFillBuffer())
        return true;

      // With three queries and _index at 2, the last query has run out, so false is returned.
      if (_index + 1 >= _queries.Length)
        return false;

      _index++;
      SQLQuery next = _queries[_index];
      // The spent cursor is closed before its replacement is created; true means a new cursor is
      // ready, not that it has rows.
      _current.Close();
      _current = _owner.CreateSlicedResult(_statement, next, _parameters, _offset, _pageSize, _name, _options);
      return true;
    }

    public void Close() {
      _current.Close();
    }

    public void ApplyState(string s) {
      // Only these two cursor types accept a state; for any other kind the token is ignored.
      if (_current is PageProviderBase) {
        ((PageProviderBase)_current).ApplyState(s);
      }
      else if (_current is ClientPageProvider) {
        ((ClientPageProvider)_current).ApplyState(s);
      }
    }

    public Exception GetError() {
      Exception r = _current.GetError();
      return r;
    }
  }

  /// <summary>
  /// This cursor reads all rows by page using a provided paging cursor.
  /// </summary>
  sealed class BufferedPageProvider : IExtendedRowSet, IResultSet2 {
    public readonly string BufferName = "QueryPageBuffer";
    SequentialPageProvider _pval;
    IConnectionSet _pb;
    int _timeout;
    IRowSet _current_page;

    public BufferedPageProvider(DataAccessBase3 access, DataConnection integration, IScriptContext scope, ColumnCollection parameters, IDataStatement st, SQLQuery q, object syncObj, int timeout) {
      _pval = new SequentialPageProvider(access, integration, scope, parameters, st, q, syncObj, timeout);

      // The page pool holds up to PageBufferMaxPages pages (default 15) and is published in the
      // scope under BufferName.
      _pb = new PagePool(integration.GetIntOption(DbOptions.PageBufferMaxPages, 15), integration);
      string timeoutprop = integration.GetConnectionProperty("Timeout");
      if (!StringUtil.IsNullOrEmpty(timeoutprop)) {
        // The property is in seconds: "20" gives 20000 ms. A non-positive or unparsable value
        // gives -1, and with no property at all the value stays 0.
        _timeout = (StringUtil.ToInt(timeoutprop, -1) * 1000);
        if (_timeout <= 0)
          _timeout = -1;
      }
      scope.SetContextValue(BufferName, _pb);
    }

    public IRowSet GetBufferedPage() {
      IRowSet r = _current_page;
      return r;
    }
    public void Close() {
      _pval.Close();
      _pb.ClearPools();
    }
    public bool TryFillBuffer() {

      bool hasRemained = _pval.TryFillBuffer();

      if (hasRemained == false)
        return false;

      // Reading a page here makes the sequential cursor run its next fetch; the return value is
      // discarded, and the page is then taken from the pool.
      _pval.ReadPage();
      _current_page = _pb.WaitForBuffer(_timeout);

      return _current_page != null;
    }
    public string GetCurrentToken() {
      string s1 = _pval.GetCurrentToken();
      return s1;
    }
    public Bqg<qOc> ReadPage() {
      Bqg<qOc> i = _pval.ReadPage();

      return i;
    }
    public Bqg<qOc> ReadPageRows() {
      Bqg<qOc> i = _pval.ReadPageRows();

      return i;
    }

    public sg GetState() {
      sg r = _pval.GetState();
      return r;
    }
    public Exception GetError() {
      Exception r = _pval.GetError();
      return r;
    }

  }

  class PageTokenList : ICleanable {

    /// <summary>
    /// Returns a copy and empties the list, so each caller gets only the tokens added since the
    /// last call.
    /// </summary>
    public string[] TakeTokens() {
      String[] r = _tokens.ToArray();
      _tokens.Clear();
      return r;
    }
    public void Release() {
      _tokens.Clear();
    }
    Bqg<String> _tokens = new Bqg<String>();
  }

  sealed class ExecutionStrategy {
    int _type;

    public ExecutionStrategy(int type) {
      _type = type;
    }

    protected internal ExecutionStrategy() : this(ModeNone) {

    }

    public int GetExecutionMode(IDataConnection properties, SQLQuery q) {
      // Paged mode falls back to ModeNone when MaxThreads is at most 1 (an unreadable value counts
      // as 5), or when either HTTP test file property is set. It also falls back when the
      // statement is not SELECT or GETDELETED. Other modes are returned as they are.
      if (_type == ModePaged) {
        if (ReadIntSetting(properties.GetConnectionProperty("MaxThreads"), 5) <= 1) {
          return ModeNone;
        }
        if (!StringUtil.IsNullOrEmpty(properties.GetConnectionProperty("HTTPTestFile"))) {
          return ModeNone;
        }
        if (!StringUtil.IsNullOrEmpty(properties.GetConnectionProperty("GenerateHTTPTestFile"))) {
          return ModeNone;
        }
        EvdeFen.Sql.StatementType t = q.GetQuery().GetStatementType();
        if (t != StatementType.SELECT && t != StatementType.GETDELETED)
          return ModeNone;
      }
      return _type;
    }

    protected internal static int ReadIntSetting(string s, int def) {
      try {
        return StringUtil.ToInt(s, def);
      }
      catch (Exception) {
        return def;
      }
    }

    public readonly static int ModeNone = 0;
    public readonly static int ModePaged = 1;
    public readonly static int ModeSingle = 2;
    /// <summary>
    /// Static initialisers run in the order they are written, so these instances must stay below
    /// the mode values; moved above them, they would read 0.
    /// </summary>
    public readonly static ExecutionStrategy PagedStrategy = new ExecutionStrategy(ModePaged);
    public readonly static ExecutionStrategy DefaultStrategy = new ExecutionStrategy(ModeNone);
    public readonly static ExecutionStrategy SingleStrategy = new ExecutionStrategy(ModeSingle);
  }

  /// <summary>
  /// This provider reads pages that worker jobs put into a shared page cache.
  /// </summary>
  class ParallelPageProvider : PageProviderBase, IStateObserver {
    int _rowCount;
    int _requestSize;
    int _bufferSize;
    Bqg<IEntry> _jobs;
    RowPageCache _pageCache;
    Exception _failure;
    WorkerPool _workers;
    QueryParameterCollection _parameters;
    object _sync = new object();
    int _completedJobs = 0;

    public static string ChunkBuffer = "chunkbuffer";

    internal sealed class PageRequest {
      internal object host;
      internal int startRow;
      internal int pageSize;
      internal SQLQuery statement;
      internal AccessMode kind;
      internal IScriptContext job;
      internal MetadataResolver executor;
      internal QueryParameterCollection parameters;
    }

    public ParallelPageProvider(DataAccessBase3 access, DataConnection connection, IScriptContext scope, ColumnCollection parameters, IDataStatement st, SQLQuery q, QueryParameterCollection qc, object syncObj, int timeout, int requestSize)
      : base(access, connection, scope, parameters, st, q, syncObj, timeout) {
      _rowCount = 0;
      _requestSize = requestSize;
      _parameters = qc;
    }

    public override bool TryFillBuffer() {
      // No workers means no jobs were queued before the first FetchPage, so only the first page
      // exists.
      if (_workers == null)
        return false;

      // A failure stored by a worker callback or by ScheduleJob comes out here, on the reader's
      // thread.
      if (_failure != null)
        throw _failure;

      bool allDone = false;
      if (context != null) {
        int index = _pageCache.NextPageIndex();
        SqlTextBuilder sb = new SqlTextBuilder();
        // Log only: e.g. index 120 with a buffer of 50 gives slot 20 in round 2.
        int slot = index % _bufferSize;
        int round = index / _bufferSize;
        sb.Append("[Read] prepare read page [").Append(index).Append(", ").Append(slot).Append("/").Append(round).Append("].");
        context.WriteLog(sb.ToString(), 2, "EXEC", "Page  ");
      }

      long start = Clock.NowMillis();
      while (true) {
        currentPage = _pageCache.GetPage(start);
        if (currentPage == null) {
          // No page is ready and every job has reported completion, so the read ends; otherwise it
          // polls again after 20 ms.
          if (_completedJobs == _jobs.CountItems()) {
            context.WriteLog("All the query job completed. Jobs count [" + _jobs.CountItems() + "]", 2, "SQL ", "Transc");
            allDone = true;
            break;
          }
          lock (_sync) {
            QueueUtil.Wait(_sync, 20);
          }
        }
        if (currentPage != null) {
          _rowCount += currentPage.CountItems();
          break;
        }
      }

      if (currentPage == null) {
        if (allDone)
          _workers.Shutdown();
        return false;
      }
      return true;
    }

    public override string GetCurrentToken() {
      string s = StringUtil.IntToString(_rowCount);
      return s;
    }

    /// <summary>
    /// The first call fetches the first page itself and starts the worker jobs; later calls return
    /// the page that TryFillBuffer took from the cache.
    /// </summary>
    protected internal override Bqg<qOc> FetchPage() {
      if (_workers == null)
        StartJobs();
      return currentPage;
    }

    public override void ApplyState(string s) {
      try {
        qOc item = registry.CreateItem();
        StringUtil.CopyValues(registry.GetOutputItem(), item, false);
        item.SetValue("rows@next", s);
        // Each state becomes its own job, with a copy of the output item whose rows@next is set to
        // that state.
        RetryingRequest request = new RetryingRequest(s, item);
        AddJob(request);
      }
      catch (Exception ex) {
        // Kept and rethrown by the next TryFillBuffer rather than thrown here.
        _failure = ex;
      }
    }

    public void AddJob(RetryingRequest request) {
      if (_jobs == null)
        _jobs = new Bqg<IEntry>();
      _jobs.Add(request);
    }

    public override void Close() {
      if (_workers != null) {
        _workers.Shutdown();
        _workers = null;
      }
      if (_pageCache != null) {
        _pageCache.Release();
        _pageCache = null;
        context.WriteLog("Parallel page provider closed.", 2, "SQL ", "Messag");
      }
    }

    void StartJobs() {
      if (startTicks == 0L)
        startTicks = Clock.NowMillis();

      IRowProvider c = owner.CreateFetcher(registry, key, pageSource);
      ValidateStatement(context, c);
      currentPage = c.FetchWithRetry();

      if (_jobs != null) {
        _bufferSize = StringUtil.ToInt(context.GetConnectionProperty("PageBufferSize"), 50);
        // The ParallelLevel connection property wins over the option, which defaults to 2.
        int parallelLevel = StringUtil.ToInt(context.GetConnectionProperty("ParallelLevel"), context.GetIntOption(DbOptions.ParallelLevel, 2));
        int workerType = 2;  // unordered
        IScopeRegistry ss = (IScopeRegistry)registry.GetContextObject("statestore");
        SqlQueryStatement select = query.GetQuery().GetSelect();
        // An ORDER BY switches the cache to ordered mode so pages keep the statement's order.
        if (select != null && select.GetOrderBy().Size() > 0)
          workerType = 1;  // ordered

        _workers = new WorkerPool(this, parallelLevel);
        _pageCache = new RowPageCache(_bufferSize, workerType, context);
        // Registered in the state store so the jobs can write their pages into it.
        ss.Register(ChunkBuffer, _pageCache);
        for (int i = 0; i < _jobs.CountItems(); ++i)
          _workers.Enqueue(_jobs.GetAt(i));
      }
    }

    public void ScheduleJob(IHolder holder) {
      PageRequest request = new PageRequest();
      request.host = owner;
      request.statement = query;
      request.parameters = _parameters;
      // The job starts at the row given by pageSize and asks for _requestSize rows in memory.
      request.startRow = pageSize;
      request.pageSize = _requestSize;
      request.kind = AccessMode.InMemory;
      request.executor = owner.GetMetadataBuilder();
      try {
        StatementContext2 c1 = new StatementContext2(statement, request.statement, request.parameters, request.startRow, request.host, request.pageSize, request.kind, null);
        request.job = request.executor.Execute(c1, null);
        request.job.SetContextValue("statestore", registry.GetContextObject("statestore"));
        // Each job gets the shared state store and this provider in its context.
        request.job.SetContextValue("pageprovider", this);
      }
      catch (LogException ex) {
        // The request is still handed to the holder, and the stored failure surfaces at the next
        // TryFillBuffer.
        _failure = ex;
      }
      holder.SetResult(request);
    }

    public void OnJobStarted(IHolder holder) {
    }

    public void OnJobIdle(IHolder holder) {
    }

    public void OnJobProcessed(IHolder holder, IEntry entry) {
      if (entry is RetryingRequest)
        ((RetryingRequest)entry).SetLogger(context);
    }

    public void OnJobCompleted(IHolder holder, IEntry entry) {
      context.WriteLog("Job [" + entry.GetName() + "] completed.", 2, "SQL ", "Messag");
      // Worker threads call this, so the count is updated atomically; TryFillBuffer compares it
      // with the number of jobs.
      Interlocked.Increment(ref _completedJobs);
    }

    public void OnJobFailed(IHolder holder, IEntry entry, Exception ex) {
      _failure = ex;
    }
  }
}
