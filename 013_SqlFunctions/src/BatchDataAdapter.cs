namespace SqlFunctions {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using EvdeFen.Sql;

    /// <summary>
    /// Class BatchDataAdapter.
    /// Implements the <see cref="System.Data.Common.DbDataAdapter" />.
    /// </summary>
    /// <seealso cref="System.Data.Common.DbDataAdapter" />
    public abstract class BatchDataAdapter : DbDataAdapter {
        /// <summary>
        /// Becomes true only through SetBatchSize, even for zero. Once set, Update no longer copies
        /// the batch size from the connection options.
        /// </summary>
        private bool _batchSizeSet = false;
        private int maxBatchSize;
        private IBatchOperationMgr batchManager;
        private IList<IDbCommand> batchCommands;
        private IList<QueryParameterCollection> batchParameters;
        private IList<IDataParameter[]> batchRowParameters;

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <returns>AdoConnection.</returns>
        protected abstract AdoConnection GetConnection();

        /// <summary>
        /// Gets the maximum size of the update batch.
        /// </summary>
        /// <returns>The maximum size of the update batch.</returns>
        internal int GetBatchSize() {
            return maxBatchSize;
        }

        /// <summary>
        /// Sets the maximum size of the update batch.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">value</exception>
        internal void SetBatchSize(int value) {
            // Zero is accepted here and reaches the check above; only negative sizes are rejected.
            if (value < 0) {
                throw new ArgumentOutOfRangeException("value");
            }
            _batchSizeSet = true;
            this.maxBatchSize = value;
        }

        /// <summary>
        /// Initializes batching for the <see cref="T:System.Data.Common.DbDataAdapter" />.
        /// </summary>
        protected override void InitializeBatching() {
            // Commands, their derived parameter collections and their copied parameters live in
            // parallel lists. Entry n of one always belongs to entry n of the others.
            batchCommands = new List<IDbCommand>();
            batchParameters = new List<QueryParameterCollection>();
            batchRowParameters = new List<IDataParameter[]>();
        }

        /// <summary>
        /// Associates a <see cref="T:System.Data.IDbCommand" /> object with this batch of commands.
        /// </summary>
        /// <param name="command">A <see cref="T:System.Data.IDbCommand" /> that represents a statement or stored procedure to execute at the data source.</param>
        /// <returns>Number of commands in the batch, minus 1.</returns>
        protected override int AddToBatch(IDbCommand command) {
            batchCommands.Add(command);
            // Parameters are derived when the command is queued, so later changes to the command's
            // parameters do not reach the batch. The cast requires every batched command to derive
            // from QueryCommandBase.
            batchParameters.Add(((QueryCommandBase)command).DeriveParameters());
            // The same command object is queued once per row, so its parameters are copied here
            // for GetBatchedParameter.
            var rowParameters = new IDataParameter[(command.Parameters == null) ? 0 : command.Parameters.Count];
            for (var i = 0; i < rowParameters.Length; i++) {
                rowParameters[i] = (IDataParameter)((ICloneable)command.Parameters[i]).Clone();
            }
            batchRowParameters.Add(rowParameters);
            // The returned identifier is the command's position in both lists. For example, the
            // third command added returns 2.
            return batchCommands.Count - 1;
        }

        /// <summary>
        /// Removes all <see cref="T:System.Data.IDbCommand" /> objects from the batch.
        /// </summary>
        protected override void ClearBatch() {
            batchCommands.Clear();
            batchParameters.Clear();
            batchRowParameters.Clear();
            // The batch manager is created lazily in ExecuteBatch, so clearing before the first
            // execution dereferences a null manager.
            batchManager.ClearBatch();
        }

        /// <summary>
        /// Executes the current batch.
        /// </summary>
        /// <returns>Returns the total number of records updated.</returns>
        protected override int ExecuteBatch() {
            // The manager is chosen only once per batching session, from the first queued command.
            // Later batches in the same session reuse that choice even when their statement kind
            // differs.
            if (batchManager == null) {
                InitBatchOperation();
            }
            // Queued commands are handed to the manager only now, just before execution, so the
            // manager receives every command added since the last clear.
            FlushBatchOperation();
            var affecteds = batchManager.ExecuteBatch();

            var totalAffecteds = 0;
            var errorIndex = 0;
            Exception batchError = null;
            foreach (var affected in affecteds) {
                totalAffecteds += affected;
                // Error slots are read by position, in step with the affected counts. errorIndex n
                // is the nth command.
                var batchErr = batchManager.GetBatchError(errorIndex++);
                // Only the first error is kept, but the loop keeps running so the total still sums
                // every command.
                if (batchErr != null && batchError == null) {
                    batchError = batchErr;
                }
            }

            if (batchError != null) {
                // On any error the total affected count is discarded and never returned.
                throw batchError;
            }

            return totalAffecteds;
        }

        /// <summary>
        /// Terminates the batching process.
        /// </summary>
        protected override void TerminateBatching() {
            // Dropping the manager here makes the next batching session pick a manager afresh in
            // ExecuteBatch.
            batchManager = null;
            batchCommands = null;
            batchParameters = null;
            batchRowParameters = null;
        }

        /// <summary>
        /// Returns a batched parameter.
        /// </summary>
        /// <param name="commandIdentifier">The command identifier.</param>
        /// <param name="parameterIndex">Index of the parameter.</param>
        /// <returns>IDataParameter.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">parameterIndex</exception>
        protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex) {
            // The identifier is checked against the manager's count, not against the local command
            // list. The two agree only after FlushBatchOperation has run.
            ValidateCommandIdentifier(commandIdentifier);
            var parameters = batchRowParameters[commandIdentifier];
            // A command with no parameter collection counts as having zero parameters, so any
            // index is out of range.
            var parameterCount = (parameters == null) ? 0 : parameters.Length;

            if (parameterIndex < 0 || parameterIndex >= parameterCount) {
                throw new ArgumentOutOfRangeException("parameterIndex");
            }

            var value = parameters[parameterIndex];
            return value;
        }

        /// <summary>
        /// Gets the batched records affected.
        /// </summary>
        /// <param name="commandIdentifier">The command identifier.</param>
        /// <param name="recordsAffected">The records affected.</param>
        /// <param name="error">The error.</param>
        /// <returns>Boolean value. indicates valid or not.</returns>
        protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error) {
            // Both values come from the manager, and no range check is made here. Success is
            // always reported; the per-command error is carried in the out parameter instead.
            recordsAffected = batchManager.GetBatchAffectedRows(commandIdentifier);
            error = batchManager.GetBatchError(commandIdentifier);
            bool value = true;
            return value;
        }

        /// <summary>
        /// Validates the command identifier.
        /// </summary>
        /// <param name="commandIdentifier">The command identifier.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">commandIdentifier</exception>
        private void ValidateCommandIdentifier(int commandIdentifier) {
            if (commandIdentifier < 0 || commandIdentifier >= batchManager.GetBatchCount()) {
                throw new ArgumentOutOfRangeException("commandIdentifier");
            }
        }

        /// <summary>
        /// Update <see cref="!:DataSet" />
        /// </summary>
        /// <param name="dataRows">An array of <see cref="!:System.Data.DataRow" /> objects used to update the data source.</param>
        /// <param name="tableMapping">The <see cref="!:System.Data.Common.DataTableMapping" /> object to use.</param>
        /// <returns>Returns number of rows.</returns>
        protected override int Update(DataRow[] dataRows, DataTableMapping tableMapping) {
            AdoConnection conn = GetConnection();

            // Connection options apply only when no size was set explicitly. Whatever was set is
            // kept, even zero.
            if (conn != null && !_batchSizeSet) {
                // A zero UpdateBatchSize makes the base adapter put every row into a single batch,
                // leaving the size to the data source.
                if (conn.DataConnection.GetOptionFlag(DbOptions.SourceResolvesBatchSize, false)) {
                    UpdateBatchSize = 0;
                }
                else {
                    // With no BatchSize option the default is 0, which also means an unlimited
                    // batch. A value of 1 turns batching off in the base adapter.
                    UpdateBatchSize = conn.DataConnection.GetIntOption("BatchSize", 0);
                }
            }

            int rows = base.Update(dataRows, tableMapping);
            return rows;
        }

        /// <summary>
        /// Initializes the batch operation.
        /// </summary>
        private void InitBatchOperation() {
            var configValue = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(DbOptions.UseNewBatch, null);
            // Only the presence of the setting counts, not its contents.
            var useNewBatch = configValue != null;
            var conn = GetConnection();
            // With no connection, no manager is created, and the following FlushBatchOperation
            // call dereferences null.
            if (conn != null) {
                // In "General" mode (case ignored) one manager handles every statement kind, so no
                // statement parsing is needed.
                if (Utilities.EqualsIgnoreCase("General", ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.BatchOperationMode, null))) {
                    batchManager = new BatchOperationManager2(conn.DataConnection);
                }
                else {
                    bool isBulk = false;
                    // Only the first command is parsed. Every command in the batch is assumed to
                    // be the same statement kind.
                    if (batchCommands.Count > 0 && batchCommands[0] != null) {
                        var stmt = ((QueryCommandBase)batchCommands[0]).GetSqlParser(batchCommands[0].CommandText).GetStatement();
                        if (stmt is SqlInsertStatement) {
                            // Bulk execution is used only when the connection reports the matching
                            // bulk keyword as reserved. Otherwise the statement falls back to
                            // row-by-row execution.
                            if (conn.DataConnection.IsReservedKeyword("bulkinsert")) {
                                isBulk = true;
                            }
                        } else if (stmt is SqlUpdateStatement) {
                            if (conn.DataConnection.IsReservedKeyword("bulkupdate")) {
                                isBulk = true;
                            }
                        } else if (stmt is SqlDeleteStatement) {
                            if (conn.DataConnection.IsReservedKeyword("bulkdelete")) {
                                isBulk = true;
                            }
                        } else if (stmt is SqlUpsertStatement) {
                            if (conn.DataConnection.IsReservedKeyword("bulkupsert")) {
                                isBulk = true;
                            }
                        }
                    }

                    if (isBulk) {
                        if (useNewBatch) {
                            batchManager = new BatchManager(conn.DataConnection);
                        }
                        else {
                            batchManager = new BatchOperationManager(conn.DataConnection);
                        }
                    }
                    else {
                        // This path also covers an empty batch and statement kinds other than the
                        // four listed.
                        batchManager = new BatchExecutor(conn.DataConnection);
                    }
                }
            }
        }

        /// <summary>
        /// Flushes the batch operation.
        /// </summary>
        private void FlushBatchOperation() {
            var count = 0;
            while (count < batchCommands.Count) {
                // Existence of the relevant object is guaranteed by 'AddToBatch'.
                var command = batchCommands[count];
                var parameters = batchParameters[count];
                // Each command is parsed again here from its command text, paired with the
                // parameters captured in AddToBatch.
                batchManager.AddBatch(((QueryCommandBase)command).GetSqlParser(command.CommandText), parameters);
                count += 1;
            }
        }
    }
}
