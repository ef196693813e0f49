/*
 * Runs page requests concurrently through a WorkerPool and gives the consumer one chunk at a time.
 * SetToken wraps each next-page token in a RetryingRequest and adds it to the
 * parallelPagingProvider list. The first FetchNextPage calls StartJobs, which sets bfj from a
 * PageReader. If requests are queued, StartJobs also creates the pool and the Dq chunk queue,
 * hands the queue to the statestore under ChunkBuffer, and dispatches every queued request.
 * Listener callbacks count completed jobs and record failures. AdvanceQuery rethrows a recorded
 * failure, then polls the chunk queue until a chunk arrives or the completed count equals the
 * number of queued jobs.
 */
using System;
using System.Threading;

namespace MongoDbProvider
{
    using EvdeFen.Sql;

    class ParallelPageProvider : PageProviderBase, IPoolListener
    {
        public ParallelPageProvider(ProviderFactory factory, MongoDbConnection2 connection, ISymbolTable symbols, ParameterMap map, EvdeFen.Sql.IDataStatement iDataStatement, EvdeFen.Sql.SQLQuery iDataQuery, EvdeFen.Sql.QueryParameterCollection queryParameterCollection, Object client, int pageSize, int totalPageLimit)
            : base(factory, connection, symbols, map, iDataStatement, iDataQuery, client, pageSize)
        {
            this.rowCount = 0;
            this.totalPageLimit = totalPageLimit;
            paramList = queryParameterCollection;
        }

        public override bool AdvanceQuery()
        {
            // The pool does not exist before StartJobs has created one, nor after CloseInner, so
            // there is nothing to advance.
            if (job_limiter == null)
                return false;

            // A failure recorded by SetToken, QueueJob or OnJobFailed is raised here on the
            // consumer's thread.
            if (exception != null)
            {
                throw exception;
            }

            bool completed = false;

            if (base.k != null)
            {
                int currentChunkIdx = this.chunkQueue.v();
                TextBuffer text = new TextBuffer();
                // Used only for the log line. With index 123 and pageBufferSize 50, the log reads
                // 123, 23/2.
                int tempChunkIdx = currentChunkIdx % this.pageBufferSize;
                int tempGroupIdx = currentChunkIdx / this.pageBufferSize;
                text.lz("[Read] prepare read page [").lz(currentChunkIdx).lz(", ").lz(tempChunkIdx).lz("/").lz(tempGroupIdx).lz("].");
                base.k.WriteLog(text.ToString(), 2, "EXEC", "Page  ");
            }

            long timeout = Clock.H();

            while (true)
            {
                // Polls chunkQueue with the clock value taken on entry, repeating until a chunk or
                // completion ends the loop.
                bfj = this.chunkQueue.c(timeout);

                if (bfj == null)
                {
                    // sentPageQueryCount rises in OnJobCompleted. Once it equals the number of
                    // queued jobs, the loop stops with completed set. Otherwise svm.a is called on
                    // SYNC with 20 and polling resumes.
                    if (sentPageQueryCount == parallelPagingProvider.MW())
                    {
                        base.k.WriteLog("All the query job completed. Jobs count [" + parallelPagingProvider.MW() + "]", 2, "SQL ", "Transc");
                        completed = true;
                        break;
                    }

                    lock (SYNC)
                        svm.a(SYNC, 20);
                }

                if (bfj != null)
                {
                    // rowCount accumulates MW() of every chunk, and GetCurrentToken returns that
                    // running total as a string rather than a page token.
                    rowCount += bfj.MW();
                    break;
                }
            }

            // bfj can be null here only after the completion break, so the pool is shut down
            // before false is returned.
            if (bfj == null)
            {
                if (completed)
                {
                    job_limiter.Shutdown();
                }

                return false;
            }

            return true;
        }

        public override String GetCurrentToken()
        {
            String str = StringUtil.ck(rowCount);
            return str;
        }

        private Object SYNC = new Object();

        /// <summary>
        /// The first call starts the jobs. Later calls return the chunk that AdvanceQuery stored in
        /// bfj.
        /// </summary>
        protected internal override ItemList<ResultRow> FetchNextPage()
        {
            if (job_limiter == null)
                StartJobs();

            return bfj;
        }

        /// <summary>
        /// Builds a request row from y.AK(), fills it from y.AV() via StringUtil.kl, and sets
        /// rows@next to the token. Only queues the job; dispatch happens in StartJobs. Errors are
        /// kept until the next AdvanceQuery.
        /// </summary>
        public override void SetToken(String md)
        {
            try
            {
                ResultRow row = y.AK();
                StringUtil.kl(y.AV(), row, false);
                row.MK("rows@next", md);
                RetryingRequest job = new RetryingRequest(md, row);
                EnqueueJob(job);
            }
            catch (System.Exception x)
            {
                exception = x;
            }
        }

        public void EnqueueJob(RetryingRequest job)
        {
            // Created lazily. If SetToken is never called, StartJobs builds no pool and
            // AdvanceQuery returns false.
            if (parallelPagingProvider == null)
            {
                parallelPagingProvider = new ItemList<WorkItem>();
            }

            parallelPagingProvider.Add(job);
        }

        public override void CloseInner()
        {
            if (job_limiter != null)
            {
                job_limiter.Shutdown();
                job_limiter = null;
            }

            // The queue is given XC() before being dropped, and the close message is logged only
            // when a queue existed.
            if (chunkQueue != null)
            {
                chunkQueue.XC();
                chunkQueue = null;
                base.k.WriteLog("Parallel page provider closed.", 2, "SQL ", "Messag");
            }
        }

        private void StartJobs()
        {
            if (K == 0)
                K = Clock.H();

            PageReader cs = a.u(y, base.n, bfh);
            R(base.k, cs);

            bfj = cs.Xd();

            if (parallelPagingProvider != null)
            {
                this.pageBufferSize = StringUtil.eD(base.k.GetConnectionProperty("PageBufferSize"), 50);
                int requestParallelLevel = StringUtil.eD(base.k.GetConnectionProperty("ParallelLevel"), base.k.GetIntOptionOrDefault(DbOptions.ParallelLevel, 2));
                // The Dq level is 2, or 1 when the select has an ORDER BY. The pool size requested
                // comes from the ParallelLevel property, then the DbOptions.ParallelLevel option,
                // then 2.
                int parallelLevel = 2;

                IResourceTable sta = (IResourceTable)y.lb("statestore");

                EvdeFen.Sql.SqlQueryStatement queryStm = N.GetQuery().GetSelect();
                if (queryStm != null && queryStm.GetOrderBy().Size() > 0)
                {
                    parallelLevel = 1;
                }

                job_limiter = new WorkerPool(this, requestParallelLevel);
                this.chunkQueue = new Dq(this.pageBufferSize, parallelLevel, base.k);
                sta.WU(ChunkBuffer, this.chunkQueue);

                // Dispatches every request queued up to this point, in the order SetToken added
                // them.
                for (int i = 0; i < parallelPagingProvider.MW(); i++)
                {
                    job_limiter.Dispatch(parallelPagingProvider.sV(i));
                }
            }
        }

        /// <summary>
        /// Fills an OperationRequest for a job: page size is totalPageLimit and flags are ASYNC. It
        /// executes a QueryRequest, then stores the statestore and this provider in the resulting
        /// statement under "statestore" and "pageprovider".
        /// </summary>
        public void QueueJob(IValueHolder mp)
        {
            OperationRequest v = new OperationRequest();
            v.source = base.n;
            v.query = N;
            v.parameters = paramList;
            v.session = w;
            v.pageSize = totalPageLimit;
            v.flags = CommandBehavior2.ASYNC;
            v.factory = a.R();
            try
            {
                QueryRequest mr = new QueryRequest(base.e, v.query, v.parameters, v.session, v.source, v.pageSize, v.flags, null);
                v.statement = v.factory.ExecuteRequest(mr, null);
                v.statement.Mb("statestore", y.lb("statestore"));
                v.statement.Mb("pageprovider", this);
            }
            catch (ResolverException x)
            {
                // On failure, the error is kept for AdvanceQuery and the user state is still set,
                // with its statement left null.
                exception = x;
            }

            mp.SetUserState(v);
        }

        public void OnJobStarted(IValueHolder mp)
        {
        }

        public void OnJobPaused(IValueHolder mp)
        {

        }

        public void OnJobResult(IValueHolder mp, WorkItem job)
        {
            // Only RetryingRequest jobs are initialised with the connection when their result
            // arrives; other job types are ignored here.
            if (job is RetryingRequest)
                ((RetryingRequest)job).Initialize(base.k);
        }

        public void OnJobCompleted(IValueHolder mp, WorkItem job)
        {
            base.k.WriteLog("Job [" + job.GetEndpoint() + "] completed.", 2, "SQL ", "Messag");

            // Interlocked keeps the completion count exact when callbacks run concurrently, and
            // AdvanceQuery compares it with the number of queued jobs.
            Interlocked.Increment(ref sentPageQueryCount);
        }

        public void OnJobFailed(IValueHolder mp, WorkItem job, System.Exception x)
        {
            // Only the most recent failure is kept; an earlier one is overwritten.
            exception = x;
        }

        public static String ChunkBuffer = "chunkbuffer";

        private int sentPageQueryCount = 0;
        private int pageBufferSize;
        private int rowCount;

        private int totalPageLimit;
        private Dq chunkQueue;
        private ItemList<WorkItem> parallelPagingProvider;
        private System.Exception exception;
        private WorkerPool job_limiter;
        private EvdeFen.Sql.QueryParameterCollection paramList;

        sealed class OperationRequest
        {
            internal Object source;
            internal int session;
            internal int pageSize;
            internal EvdeFen.Sql.SQLQuery query;
            internal CommandBehavior2 flags;
            internal ISymbolTable statement;
            internal QueryExecutor factory;
            internal EvdeFen.Sql.QueryParameterCollection parameters;
        }
    }
}
