/*
 * Runs one parallel-page job on a connection and retries it when it fails. Initialize supplies the
 * connection, the base wait and the retry limit. Apply takes the job from the state and uses Run
 * to send it as a query call or as a named script, looping until it succeeds or the attempts run
 * out. A filter-rule error, thrown directly or nested in a detailed exception, causes a sleep and
 * a RecordFailure before the next try. A transient exception gets one reauthorization and rerun.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Resources;
using System.Security.Cryptography;
using System.Threading;
using System.Transactions;

using EvdeFen.Core;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class RetryingExecutor : IStateItem {
        private int attempt;
        private int waitTime;
        private int maxRetries;
        /// <summary>
        /// This count is never reset, so only the first transient exception over this object's life
        /// gets a reauthorized rerun; later ones are thrown.
        /// </summary>
        private int authRetries;
        private string name;
        private ResultRow parameters;
        private System.Exception lastError;
    /*----- Protected Fields -----*/
        protected internal ConnectionBase Connection;
    /*----- Constructor: void .ctor(string, ResultRow) -----*/
        public RetryingExecutor(string name, ResultRow parameters) {
            this.parameters = parameters;
            this.name = name;
            attempt = 0;
            authRetries = 0;
            // Until Initialize runs, Apply makes a single attempt with no retry and a zero wait.
            maxRetries = 1;
        }
    /*----- Method: void Apply(IState) -----*/
        public void Apply(IState state) {
            bool succeeded = false;
            ParallelPageProvider.JobContext job = (ParallelPageProvider.JobContext) state.GetValue();
            while (attempt < maxRetries) {
                FilterRule error = null;
                try {
                    this.Run(job);
                    // A success resets the attempt count and the wait time, so the next Apply
                    // starts from the configured values.
                    attempt = 0;
                    waitTime = RetryingRequestExecutor.GetRetryWaitTime(Connection);
                    succeeded = true;
                }
                catch (TransientException transient) {
                    bool reauthorized = authRetries >= 1;
                    if (!reauthorized) {
                        OAuthConnection2 oauth = new OAuthConnection2(Connection, null);
                        oauth.EnsureAuthorized(AccessMode.ExceptionMessage);
                        // If this rerun throws, the exception leaves Apply directly, because the
                        // sibling catch clauses do not handle exceptions raised inside a catch
                        // block.
                        this.Run(job);
                        authRetries++;
                        succeeded = true;
                    }
                    else {
                        throw new DetailedException("CoreException", transient.D(), ((System.Exception) (transient)));
                    }
                }
                catch (FilterRule caught) {
                    error = caught;
                }
                catch (DetailedException detailed) {
                    // A detailed exception is retried only if a filter rule appears in its inner
                    // chain; any other is rethrown unchanged.
                    error = FindRetryableError(detailed);
                    if (error == null) {
                        throw;
                    }
                }

                if (succeeded) {
                    break;
                }

                if (error != null) {
                    // A positive upper bound on the error replaces the current wait; otherwise the
                    // accumulated wait is used.
                    bool hasOwnWait = error.GetUpperBound() > 0;
                    if (hasOwnWait) {
                        waitTime = error.GetUpperBound();
                    }
                    System.Threading.Thread.Sleep(waitTime);
                    RecordFailure(error);
                }
            }

            // When the last allowed attempt fails, the most recent filter-rule error is thrown to
            // the caller.
            if (!succeeded) {
                if (this.lastError != null) {
                    throw this.lastError;
                }
            }
        }
    /*----- Method: string GetName() -----*/
        public string GetName() {
            string result = name;
            return result;
        }
    /*----- Method: void Initialize(ConnectionBase) -----*/
        internal void Initialize(ConnectionBase connection) {
            Connection = connection;
            waitTime = RetryingRequestExecutor.GetRetryWaitTime(Connection);
            maxRetries = RetryingRequestExecutor.GetMaxRetries(((EvdeFen.Sql.IDataConnection) (Connection)));
        }
    /*----- Method: void Run(ParallelPageProvider.JobContext) -----*/
        private void Run(ParallelPageProvider.JobContext job) {
            // A query builder is sent as a call, and a string names a script object. Anything else
            // is a detailed exception with no filter rule inside, so it is not retried.
            if (job.Data is IQueryBuilder) {
                RunQuery(((IQueryBuilder) (job.Data)), job);
            }
            else if (job.Data is string) {
                RunScript(((string) (job.Data)), job);
            }
            else {
                throw new DetailedException("CoreException", "Unsupported operation.");
            }
        }
    /*----- Method: void RunQuery(IQueryBuilder, ParallelPageProvider.JobContext) -----*/
        private void RunQuery(IQueryBuilder query, ParallelPageProvider.JobContext job) {
            job.Request.Call(query, parameters);
        }
    /*----- Method: void RunScript(string, ParallelPageProvider.JobContext) -----*/
        private void RunScript(string objectName, ParallelPageProvider.JobContext job) {
            ObjectInfo info = job.Session.e(objectName);
            if (info == null) {
                throw new DetailedException("CoreException", "Unsupported operation.");
            }

            // The request table is writable only while the executor's parameters are copied into
            // it.
            ResultRow table = job.Request.GetTable();
            ((RssItem) (object) (table)).SetWritable(true);
            Utilities.CopyItems(parameters, table, false);
            ((RssItem) (object) (table)).SetWritable(false);
            // With no message text, the object's file path is executed. Otherwise the message is
            // parsed as script text under the object's directory and name, then attached to the
            // request context.
            if (Utilities.IsNullOrEmpty(info.Message)) {
                job.Request.Execute(info.FilePath);
            }
            else {
                ScriptParser parser = new ScriptParser(((string) (null)));
                RequestContext context = ((OperationCall) (object) (job.Request)).GetContext();
                parser.ParseScript(info.Directory, info.Name, info.Message, null, null);
                parser.Attach(context);
            }
        }
    /*----- Method: void RecordFailure(FilterRule) -----*/
        private void RecordFailure(FilterRule error) {
            attempt++;
            // Doubling happens only for an error whose upper bound is negative. With a base wait
            // of 500, such failures sleep 500, 1000, then 2000.
            bool hasOwnWait = error.GetUpperBound() >= 0;
            if (!hasOwnWait) {
                waitTime *= 2;
            }

            lastError = error;
            if (Connection != null) {
                ConnectionBase connection = Connection;
                string format = "Retrying the request attempt number [{0}] after finding error: {1}";
                object[] args = new object[2];
                args[0] = attempt;
                args[1] = Utilities.GetExceptionMessage(error);
                // The attempt count is incremented before this call, so the first failure is
                // logged as attempt 1.
                connection.LogMessage(MessageCatalog.Format(format, args), 2);
            }
        }
    /*----- Method: FilterRule FindRetryableError(DetailedException) -----*/
        private FilterRule FindRetryableError(DetailedException error) {
            // Walks the inner-exception chain and returns the outermost filter rule found, or null
            // when the chain has none.
            System.Exception inner = error.InnerException;
            while (inner != null) {
                if ((object) inner is FilterRule) {
                    return ((FilterRule) (object) (inner));
                }

                inner = inner.InnerException;
            }

            return null;
        }
    }
}
