/*
 * Streams a query's pages by running follow-up page requests on a worker pool. Each token given to
 * WriteLine becomes a RetryingExecutor job in jobs. The first FetchPage runs the initial request
 * and, if jobs were queued by then, builds the WorkerPool and PageBuffer, stores the buffer in the
 * session and submits the jobs. IsActive then takes each further page from the buffer until
 * completedJobs reaches the job count. The ISessionEvents methods share state with the reader:
 * OnOpened prepares each job's request, OnJobDone counts finished jobs and OnError records an
 * exception that IsActive rethrows.
 */
using EvdeFen.Sql;
using System;
using System.Threading;

namespace SqlFunctions
{
    internal class ParallelPageProvider : PageProviderBase, ISessionEvents
    {
        /// <summary>
        /// StartJobs stores the PageBuffer in the statestore session under this key.
        /// </summary>
        public static string ChunkBufferKey = "chunkbuffer";
        private int rowCount;
        private int pageSize;
        private int bufferSize;
        private ItemList<IStateItem> jobs;
        private PageBuffer buffer;
        /// <summary>
        /// WriteLine, OnOpened and OnError set this field, and the next IsActive call rethrows it.
        /// </summary>
        private Exception error;
        private WorkerPool workers;
        private QueryParameterCollection queryParameters;
        private object jobLock = new object();
        /// <summary>
        /// OnJobDone increments this counter atomically. IsActive treats the stream as finished
        /// once it equals the number of jobs.
        /// </summary>
        private int completedJobs = 0;

        public ParallelPageProvider(DataAccessBase2 dataAccess, ConnectionBase connection, ISchemaEditor editor, PropertyMap parameters, SQLQuery query, QueryParameterCollection queryParameters, object context, int options, int pageSize)
            : base(dataAccess, connection, editor, parameters, query, context, options)
        {
            this.rowCount = 0;
            this.pageSize = pageSize;
            this.queryParameters = queryParameters;
        }

        public override bool IsActive()
        {
            // There are no further pages until StartJobs has built a pool, either because
            // FetchPage has not run yet or because no jobs were queued.
            if (this.workers == null)
            {
                return false;
            }
            if (this.error != null)
            {
                throw this.error;
            }
            bool finished = false;
            if (this.database != null)
            {
                int readCount = this.buffer.GetReadCounter();
                TextBuilder message = new TextBuilder();
                // This is the read position within the buffer: with bufferSize 50, readCount 120
                // gives position 20 in round 2.
                int position = readCount % this.bufferSize;
                int round = readCount / this.bufferSize;
                message.uS("[Read] prepare read page [").uS(readCount).uS(", ").uS(position).uS("/").uS(round).uS("].");
                this.database.LogMessage(message.ToString(), 2);
            }
            long started = SystemUtil.GetUnixTimeMilliseconds();
            while (true)
            {
                // The loop stops when a page arrives, adding its row count to rowCount, or when no
                // page is ready and completedJobs matches the job count. Otherwise it calls
                // ThreadUtil.D on jobLock and asks again.
                this.pages = this.buffer.GetPage(started);
                if (this.pages == null)
                {
                    if (this.completedJobs == this.jobs.CountItems())
                    {
                        this.database.LogMessage("All the query job completed. Jobs count [" + this.jobs.CountItems() + "]", 2);
                        finished = true;
                        break;
                    }
                    else
                    {
                        lock (this.jobLock)
                        {
                            ThreadUtil.D(this.jobLock, 20);
                        }
                    }
                }
                else
                {
                    this.rowCount += this.pages.CountItems();
                    break;
                }
            }
            if (this.pages == null)
            {
                if (finished)
                {
                    this.workers.Shutdown();
                }
                return false;
            }
            return true;
        }

        public override string GetId()
        {
            // The id is the number of rows handed out so far: pages of 100 and 40 rows give "140".
            string id = Utilities.IntToString(this.rowCount);
            return id;
        }

        protected internal override ItemList<ResultRow> FetchPage()
        {
            if (this.workers == null)
            {
                // The first call runs the initial request. Later calls return the page that
                // IsActive took from the buffer.
                this.StartJobs();
            }
            ItemList<ResultRow> page = this.pages;
            return page;
        }

        public override void WriteLine(string token)
        {
            try
            {
                // Each token becomes a job holding the token and a row filled by
                // Utilities.CopyItems from the registry's table. An exception is stored in error
                // instead of being thrown, and it surfaces at the next IsActive.
                ResultRow row = this.registry.CreateReadOnlyItem();
                Utilities.CopyItems(this.registry.GetTable(), row, false);
                row.Tn("rows@next", token);
                RetryingExecutor job = new RetryingExecutor(token, row);
                this.AddJob(job);
            }
            catch (Exception ex)
            {
                this.error = ex;
            }
        }

        public void AddJob(RetryingExecutor job)
        {
            if (this.jobs == null)
            {
                this.jobs = new ItemList<IStateItem>();
            }
            this.jobs.Add(job);
        }

        public override void Begin()
        {
            // The pool is shut down before the buffer is flushed, and both references are cleared.
            // A repeated Begin then does nothing, and a later IsActive reports no pages.
            if (this.workers != null)
            {
                this.workers.Shutdown();
                this.workers = null;
            }
            if (this.buffer != null)
            {
                this.buffer.Flush();
                this.buffer = null;
                this.database.LogMessage("Parallel page provider closed.", 2);
            }
        }

        private void StartJobs()
        {
            if (this.createdAt == 0L)
            {
                this.createdAt = SystemUtil.GetUnixTimeMilliseconds();
            }
            IQueryRunner runner = this.connection.CreateRequestContext(this.registry, this.context, this.parameters);
            PageProviderBase.ThrowOnErrors(this.database, runner);
            this.pages = runner.GetResults();
            if (this.jobs != null)
            {
                // PageBufferSize defaults to 50. The ParallelLevel connection property overrides
                // the database option of the same name, which defaults to 2.
                this.bufferSize = Utilities.ParseIntOrDefault(this.database.GetConnectionProperty("PageBufferSize"), 50);
                int level = Utilities.ParseIntOrDefault(this.database.GetConnectionProperty("ParallelLevel"), this.database.GetDbOptionInt(DbOptions.ParallelLevel, 2));
                int readMode = 2;
                ISession session = (ISession)(object)this.registry.GetContextObject("statestore");
                SqlQueryStatement select = this.query.GetQuery().GetSelect();
                if (select != null)
                {
                    // A SELECT with ORDER BY passes read mode 1 to the PageBuffer; every other
                    // query passes mode 2.
                    if (select.GetOrderBy().Size() > 0)
                    {
                        readMode = 1;
                    }
                }
                this.workers = new WorkerPool(this, level);
                this.buffer = new PageBuffer(this.bufferSize, readMode, this.database);
                // The buffer is stored in the session before any job is submitted.
                session.SetSession(ParallelPageProvider.ChunkBufferKey, this.buffer);
                // This loop submits only the jobs that were queued before this point.
                for (int index = 0; index < this.jobs.CountItems(); index++)
                {
                    this.workers.Submit(this.jobs.GetItem(index));
                }
            }
        }

        public void OnOpened(IState state)
        {
            // Builds the state for one job: a request for this query whose context values hold the
            // same statestore object and this provider. If creating the request throws
            // DetailedException, the error is kept for IsActive and the job is still stored, with
            // Request left unset.
            JobContext job = new JobContext();
            job.Data = this.context;
            job.Query = this.query;
            job.Parameters = this.queryParameters;
            job.PageIndex = this.options;
            job.PageSize = this.pageSize;
            job.Mode = AccessMode.Parallel;
            job.Session = this.connection.GetQueryBuilder();
            try
            {
                QueryRequest request = new QueryRequest(job.Query, job.Parameters, job.PageIndex, job.Data, job.PageSize, job.Mode, null);
                job.Request = job.Session.CreateRequest(request, null);
                job.Request.SetContextValue("statestore", this.registry.GetContextObject("statestore"));
                job.Request.SetContextValue("pageprovider", this);
            }
            catch (DetailedException ex)
            {
                this.error = ex;
            }
            state.SetValue(job);
        }

        public void OnClosed(IState state)
        {
        }

        public void OnChanged(IState state)
        {
        }

        public void OnPageJob(IState state, IStateItem job)
        {
            // RetryingExecutor jobs are initialized with this provider's database; other jobs are
            // left as they are.
            if (job is RetryingExecutor)
            {
                ((RetryingExecutor)job).Initialize(this.database);
            }
        }

        public void OnJobDone(IState state, IStateItem job)
        {
            this.database.LogMessage("Job [" + job.GetName() + "] completed.", 2);
            // Interlocked keeps the count correct when several workers finish at the same moment.
            Interlocked.Increment(ref this.completedJobs);
        }

        public void OnError(IState state, IStateItem job, Exception error)
        {
            // Only the last error is kept, and IsActive rethrows it on the reader's thread.
            this.error = error;
        }

        internal sealed class JobContext
        {
            internal object Data;
            internal int PageIndex;
            internal int PageSize;
            internal SQLQuery Query;
            internal AccessMode Mode;
            internal ISchemaEditor Request;
            internal ObjectCache Session;
            internal QueryParameterCollection Parameters;
        }
    }
}
