using System;

namespace MongoDbProvider {
    /// <summary>
    /// Default WorkItem implementation to wrap the statement execution, it does
    /// also some light analysis in order to figure out some common errors, that
    /// would otherwise be sent to the client as they are.
    /// </summary>
    internal class RetryingRequest : WorkItem {

        /// <summary>
        /// Holds a reference to the current number of attempts done to execute the
        /// statement, which is used to control the calculation of the delay between
        /// attempts.
        /// </summary>
        private int attemptCount;

        /// <summary>
        /// Holds the current timeout to be waited (taking in account the current
        /// attempt and the last attempt time).
        /// </summary>
        private int sleepTime;

        /// <summary>
        /// Holds the number of times the execution will be attempted, this number
        /// includes the first the first attempt without any delay, so this value
        /// must be at least 1.
        /// </summary>
        private int maxAttempts;

        /// <summary>
        /// Holds the number of times the execution was retried after an
        /// authentication error.
        /// </summary>
        private int reauthenticationCount;

        /// <summary>
        /// Holds the id to identify an execution.
        /// </summary>
        private string executionId;

        /// <summary>
        /// Holds a reference to the row object passed along when executing the
        /// statement.
        /// </summary>
        private ResultRow resultRow;

        /// <summary>
        /// Holds a reference to the last exception, if any, produced in the
        /// execution of the statement.
        /// </summary>
        private System.Exception lastException;

        /// <summary>
        /// Holds the current instance of the connection from which the execution
        /// is being done, this variable is used for the logging purposes.
        /// </summary>
        protected internal MongoDbConnection2 traceLogger;

        public RetryingRequest(string id, ResultRow row) {
            resultRow = row;
            executionId = id;
            attemptCount = 0;
            reauthenticationCount = 0;
            maxAttempts = 1;
        }

        /// <summary>
        /// Executes the request taking into account the error management strategy,
        /// so that connection level errors are correctly handled.
        /// </summary>
        /// <param name="holder"> </param>
        public void Execute(IValueHolder holder) {
            bool succeeded = false;
            attemptCount = 0;
            ParallelPageProvider.OperationRequest request = (ParallelPageProvider.OperationRequest) holder.GetUserState();
            // With the default limit of 1 from the constructor, only one attempt runs unless
            // Initialize raised the limit.
            while (attemptCount < maxAttempts) {
                FilterEntry error = null;
                try {
                    ExecuteSource(request);
                    // A success resets the count and wait so a later Execute on this instance
                    // starts from the configured values again.
                    attemptCount = 0;
                    sleepTime = RetryingExecutor.GetRetryWaitTime(traceLogger);
                    //restore sleep time to start value
                    succeeded = true;
                    break;
                } catch (FilterEntry filterError) {
                    error = filterError;
                } catch (ResolverException resolverError) {
                    // Re-login happens at most once per instance; a second authentication failure
                    // goes through the normal cause search instead.
                    if (StringUtil.vt(resolverError, typeof(AuthenticationException)) && reauthenticationCount < 1) {
                        RetryHandler handler = new RetryHandler(traceLogger, null);
                        handler.g(CommandBehavior2.Reauthenticate);
                        // This repeat runs outside the retry catch, so any exception it throws
                        // leaves Execute directly without waits or logging.
                        ExecuteSource(request);
                        // A successful repeat ends the execution, like a first-try success.
                        reauthenticationCount++;
                        succeeded = true;
                        break;
                    } else {
                        error = FindFilterEntry(resolverError);
                        if (error == null) {
                            // Errors with no FilterEntry in their cause chain are rethrown
                            // unchanged and never retried.
                            throw;
                        }
                    }
                }
                if (error != null) {
                    // A positive wait supplied by the error replaces the current wait; zero or
                    // negative keeps the computed one.
                    if (error.R() > 0) {
                        sleepTime = error.R();
                    }
                    // The wait happens before the attempt is counted, including after the last
                    // allowed attempt.
                    System.Threading.Thread.Sleep(sleepTime);
                    HandleRetry(error);
                }
            }
            // After the attempts run out, the last recorded error is thrown; if no error was
            // recorded, the method returns normally.
            if (!succeeded) {
                if (lastException != null) {
                    throw lastException;
                }
            }
        }

        /// <summary>
        /// Returns the current unique identifier for the current statement
        /// execution.
        /// </summary>
        /// <returns> </returns>
        public string GetEndpoint() {
            string id = executionId;
            return id;
        }

        /// <summary>
        /// Sets the current connection to be used when logging the error events
        /// happened along the execution session, then it updates the sleep time
        /// from the connection.
        /// </summary>
        /// <param name="connection"> </param>
        internal void Initialize(MongoDbConnection2 connection) {
            this.traceLogger = connection;
            // Both the starting wait and the attempt limit come from the connection, so this must
            // run before Execute to allow retries.
            sleepTime = RetryingExecutor.GetRetryWaitTime(this.traceLogger);
            maxAttempts = RetryingExecutor.GetMaxRetries(this.traceLogger);
        }

        /// <summary>
        /// Normalizes the strategy to be executed according to the given type
        /// of statement, this validates if the strategy can be executed or not,
        /// taking in account the state of the statement.
        /// </summary>
        /// <param name="request"> </param>
        private void ExecuteSource(ParallelPageProvider.OperationRequest request) {
            // A describer is checked before a string; any other source type is rejected.
            bool isOther = !(request.source is IDescriber);
            if (!isOther) {
                ExecuteDescriber((IDescriber)request.source, request);
            } else {
                isOther = !(request.source is string);
                if (!isOther) {
                    ExecuteString((string)request.source, request);
                } else {
                    throw MessageFormatter.n("CoreException", "Unsupported operation.", new object[0]);
                }
            }
        }

        /// <summary>
        /// Normalizes the strategy for the execution of an preparation, with the
        /// proper values as defined in settings.
        /// </summary>
        /// <param name="describer"> </param>
        /// <param name="request"> </param>
        private void ExecuteDescriber(IDescriber describer, ParallelPageProvider.OperationRequest request) {
            request.statement.st(describer, resultRow);
        }

        /// <summary>
        /// Normalizes the strategy for the execution of an statement, with the
        /// proper values as defined in settings.
        /// </summary>
        /// <param name="name"> </param>
        /// <param name="request"> </param>
        private void ExecuteString(string name, ParallelPageProvider.OperationRequest request) {
            // An unknown name fails immediately rather than being retried as a FilterEntry.
            ObjectLocation location = request.factory.L(name);
            bool found = !(location == null);
            if (!found) {
                throw MessageFormatter.n("CoreException", "Unsupported operation.", new object[0]);
            }
            ResultRow row = request.statement.AV();
            ((ResultRow2) (object) row).H(true);
            StringUtil.kl(resultRow, row, false);
            ((ResultRow2) (object) row).H(false);
            // runs the prepared request handling correctly it in accordance to
            // its specific signature
            found = !StringUtil.IsEmpty(location.ObjectName);
            // With no object name the full path runs directly; otherwise a command is built from
            // directory, file and object name.
            if (!found) {
                request.statement.At(location.FullPath);
            } else {
                // otherwise it's an standard statement that must be prepared
                CommandBuilder builder = new CommandBuilder((string) null);
                RequestState state = ((RequestCore) (object) request.statement).D();
                builder.O(location.Directory, location.FileName, location.ObjectName, null, null);
                builder.ls(state);
            }
        }

        /// <summary>
        /// Handles a given platform exception to figure out if it can be prepared
        /// to be re-executed or not, so that proper logging if required can be
        /// done.
        /// </summary>
        /// <param name="error"> </param>
        private void HandleRetry(FilterEntry error) {
            attemptCount = attemptCount + 1;
            // Doubling applies only to negative error values, e.g. 100 ms becomes 200, then 400.
            // With zero the wait is unchanged, and with a positive value it was already replaced
            // before the sleep.
            bool check = error.R() >= 0;
            if (!check) {
                sleepTime = sleepTime * 2;
            }
            lastException = error;
            check = traceLogger == null;
            if (!check) {
                MongoDbConnection2 connection = traceLogger;
                string message = "Retrying the request attempt number [{0}] after finding error: {1}";
                object[] args = new object[2];
                args[0] = attemptCount;
                args[1] = StringUtil.Pd(error);
                // The log entry is skipped when Initialize was not called with a connection.
                connection.WriteLog(LocalizedMessages.FormatMessage(message, args), 2, "INFO", "Connec");
            }
        }

        /// <summary>
        /// Checks the stack cause to figure out if it's an <ref>FilterEntry</ref>.
        /// </summary>
        /// <param name="error"> </param>
        /// <returns> </returns>
        private FilterEntry FindFilterEntry(ResolverException error) {
            System.Exception cause = error.InnerException;
            // Walks the inner exceptions and returns the first FilterEntry found; the outer
            // exception itself is not checked.
            while (cause != null) {
                if (cause is FilterEntry) {
                    FilterEntry entry = (FilterEntry) cause;
                    return entry;
                }
                cause = cause.InnerException;
            }
            return null;
        }
    }
}
