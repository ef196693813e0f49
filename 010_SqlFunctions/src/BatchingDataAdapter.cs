/*
 * Queues the rows of a DataAdapter update into a batch manager taken from the connection, runs
 * them together, and reports per-row results and parameters back to DbDataAdapter. The base update
 * loop drives the batching overrides here, which share the batch counter, the copied parameter
 * rows and the manager. Update chooses the batch size from connection options unless SetBatchSize
 * was called. It also opens the connection for the call when it was closed.
 */
using System;
using System.Data;
using System.Data.Common;
namespace SqlFunctions {
    using EvdeFen.Sql;
    
    /// <summary>
    /// Represents a set of data commands and database connection that are used to fill the System.Data.DataSet and update a data source.
    /// </summary>
    public abstract class BatchingDataAdapter : DbDataAdapter {
        /// <summary>
        /// Becomes true in SetBatchSize; while it is false, Update derives UpdateBatchSize from
        /// connection options.
        /// </summary>
        private bool batchSizeSet = false;
        private int batchSize;
        /// <summary>
        /// Created by the first AddToBatch and dropped in TerminateBatching; the result methods
        /// check it for null before use.
        /// </summary>
        private IBatchOperationMgr batchManager;
        /// <summary>
        /// Next command identifier to hand out; reset to 0 whenever the batch is initialized,
        /// cleared or terminated.
        /// </summary>
        private int batchCount = 0;
        /// <summary>
        /// One copied parameter array per queued row, indexed by the identifier AddToBatch returned
        /// for that row.
        /// </summary>
        private System.Collections.Generic.List<IDataParameter[]> rowParameters = new System.Collections.Generic.List<IDataParameter[]>();
        /// <summary>
        /// Create a new connection from type object.
        /// </summary>
        /// <returns>
        /// A connection type object.
        /// </returns>
        protected abstract AdoConnection GetConnection();
        internal int GetBatchSize() {
            return this.batchSize;
        }
        internal void SetBatchSize(int value) {
            // Zero is accepted; only negative sizes are rejected.
            if ((0 > value)) {
                throw new ArgumentOutOfRangeException("value");
            }
            this.batchSizeSet = true;
            this.batchSize = value;
        }
        protected override void InitializeBatching() {
            this.batchCount = 0;
            this.rowParameters.Clear();
        }
        /// <summary>
        /// The same command object is queued once per row, so its parameters are copied for
        /// GetBatchedParameter, which reads the copy of the given identifier.
        /// </summary>
        protected override int AddToBatch(IDbCommand command) {
// The command must be a SqlCommandBase, or this cast throws InvalidCastException.
SqlCommandBase elasticsearchCommand = ((SqlCommandBase)(command));
SqlParser statement = elasticsearchCommand.GetSqlParser(command.CommandText);
            // Only the first queued row creates the manager, from that row's statement; later rows
            // reuse it until TerminateBatching.
            if ((this.batchManager == null)) {
                this.CreateBatchManager(statement.GetStatement());
            }
            this.batchManager.AddBatch(statement, elasticsearchCommand.DeriveParameters());
            IDataParameter[] parameters = new IDataParameter[(command.Parameters == null) ? 0 : command.Parameters.Count];
            for (int i = 0; i < parameters.Length; i++) {
                // Each parameter must implement ICloneable, or the cast throws
                // InvalidCastException.
                parameters[i] = (IDataParameter)((ICloneable)command.Parameters[i]).Clone();
            }
            this.rowParameters.Add(parameters);
            // Returns the value before incrementing, so identifiers run 0, 1, 2 and match indexes
            // into rowParameters.
            return this.batchCount++;
        }
        /// <summary>
        /// Keeps the manager itself, so the next batch reuses it; only the queued work and the
        /// copies are cleared.
        /// </summary>
        protected override void ClearBatch() {
            this.batchCount = 0;
            this.rowParameters.Clear();
            if ((this.batchManager != null)) {
                this.batchManager.ClearBatch();
            }
        }
        protected override int ExecuteBatch() {
int totalRecordsAffected = 0;
int commandCount = 0;
            if ((this.batchManager != null)) {
int[] rowsAffected = this.batchManager.ExecuteBatch();
Exception exceptionToThrow = null;
                // Every count is summed before any error is raised. For counts [1, 0, 2] with an
                // error on command 1, the loop finishes and that first error is thrown, so the
                // total of 3 is not returned.
                foreach (int affected in rowsAffected) {
                    totalRecordsAffected += affected;
Exception ex = this.batchManager.GetBatchError(commandCount);
                    commandCount++;
                    if ((ex != null)) {
                        if ((exceptionToThrow == null)) {
                            exceptionToThrow = ex;
                        }
                    }
                }
                if ((exceptionToThrow != null)) {
                    throw exceptionToThrow;
                }
            }
            // With no manager, the result is 0.
            return totalRecordsAffected;
        }
        /// <summary>
        /// Unlike ClearBatch, it discards the manager, so a later batch builds a new one from its
        /// own first statement.
        /// </summary>
        protected override void TerminateBatching() {
            if ((this.batchManager != null)) {
                this.batchManager.ClearBatch();
                this.batchManager = null;
            }
            this.batchCount = 0;
            this.rowParameters.Clear();
        }
        protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex) {
            // Throws unless a manager exists and the identifier is below its batch count.
            this.ValidateCommandIdentifier(commandIdentifier);
// An identifier with no copied row, or a command without a parameter collection, counts as zero
// parameters, so any index is then out of range.
int numberOfParameters = (commandIdentifier < 0 || commandIdentifier >= this.rowParameters.Count) ? 0 : this.rowParameters[commandIdentifier].Length;
            if (((parameterIndex < 0) 
                        || (parameterIndex >= numberOfParameters))) {
                throw new ArgumentOutOfRangeException("parameterIndex");
            }
            return this.rowParameters[commandIdentifier][parameterIndex];
        }
        protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error) {
            // With nothing batched, it zeros both outputs and returns false.
            if ((this.batchManager == null)) {
                recordsAffected = 0;
                error = null;
                return false;
            }
            else {
                recordsAffected = this.batchManager.GetBatchAffectedRows(commandIdentifier);
                error = this.batchManager.GetBatchError(commandIdentifier);
                return true;
            }
        }
        private void ValidateCommandIdentifier(int a) {
            if ((((a < 0) 
                        || (this.batchManager == null)) 
                        || (a >= this.batchManager.GetBatchCount()))) {
                throw new ArgumentOutOfRangeException("commandIdentifier");
            }
        }
        protected override int Update(DataRow[] dataRows, DataTableMapping tableMapping) {
AdoConnection connection = this.GetConnection();
            // An explicit SetBatchSize wins. Otherwise a source-resolved batch size maps to 0, and
            // else the connection's BatchSize option is used, defaulting to 0; for example,
            // BatchSize 50 gives UpdateBatchSize 50.
            if (((connection != null) 
                        && (this.batchSizeSet == false))) {
                if (((connection.DataConnection.GetBoolOption(DbOptions.SourceResolvesBatchSize, false) == false) 
                            == false)) {
                    this.UpdateBatchSize = 0;
                }
                else {
                    this.UpdateBatchSize = ((int)(connection.DataConnection.GetIntOption("BatchSize", 0)));
                }
            }
// The connection is closed only when this call opened it, so a connection the caller left open
// stays open.
bool closeConnection = false;
            try {
                if ((connection.State == ConnectionState.Closed)) {
                    connection.Open();
                    closeConnection = true;
                }
int result = base.Update(dataRows, tableMapping);
                return result;
            }
            finally {
                if (closeConnection) {
                    connection.Close();
                }
            }
        }
        private void CreateBatchManager(SqlStatement query) {
AdoConnection connection = this.GetConnection();
            if ((connection != null)) {
                this.batchManager = connection.DataConnection.GetBatchManager(query);
            }
        }
    }
}
