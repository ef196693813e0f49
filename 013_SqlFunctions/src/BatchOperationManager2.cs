/*
 * Wraps the first batch manager found in the connection's data-access chain and adds two things to
 * it: each distinct statement has its where clause validated once, and auto-commit is handled
 * around execution. If no manager is found, every call does nothing and returns 0, null or an
 * empty array. ExecuteBatch may switch auto-commit off, run the batch, commit or roll back, and
 * then switch auto-commit back on.
 */
using EvdeFen.Sql;
using System;

using SqlFunctions;

namespace SqlFunctions {
	class BatchOperationManager2 : IBatchOperationMgr {
		private ConnectionBase _conn;
		private IBatchOperationMgr _mgr;
		private TypedHashtable<string, string> _tables;
		private bool _disableAutoCommit;
		internal int executionCount = 1;

		public BatchOperationManager2(ConnectionBase conn) {
			_conn = conn;
			_tables = new TypedHashtable<string, string>();
			try {
				// Any exception from the search is swallowed, which leaves _mgr null.
				_mgr = FindBatchOperationMgr(conn);
			}
			catch (Exception) {}
			_disableAutoCommit = _conn.GetFlag("DisableAutoCommitInBatch", true);
		}

		public void AddBatch(SqlParser batch) {
			if (_mgr != null) {
				InitTableCreateQueries(batch);
				_mgr.AddBatch(batch);
			}
		}

		public void AddBatch(SqlParser batch, QueryParameterCollection qpc) {
			if (_mgr != null) {
				InitTableCreateQueries(batch);
				_mgr.AddBatch(batch, qpc);
			}
		}

		public void ClearBatch() {
			_tables.Clear();
			if (_mgr != null) {
				_mgr.ClearBatch();
			}
		}

		public int[] ExecuteBatch() {
			bool autoCommit = false;

			try {
				// autoCommit becomes true only when SetAutoCommit really switched it off, which
				// needs _mgr to be an IDataAccess; that flag then controls commit, rollback and
				// restoring.
				if (_disableAutoCommit && IsAutoCommit()) {
					autoCommit = SetAutoCommit(false);
				}
			}
			catch (Exception e) {
				// A failure while switching auto-commit is logged at level 2, and the batch still
				// runs.
				_conn.LogMessage(e.Message, 2);
			}

			try {
				int[] rets = new int[0];
				if (_mgr != null) {
					rets = _mgr.ExecuteBatch();
					if (autoCommit) {
						_conn.CommitWork();
					}
				}
				return rets;
			}
			catch (Exception e) {
				// Rolls back only when auto-commit was disabled here; the cause chain is wrapped
				// into the thrown exception.
				if (autoCommit) {
					_conn.RollbackWork();
				}
				throw new DetailedException("Batch", ExceptionFormatter.GetMessageChain(e), e);
			}
			finally {
				// Counts every attempt, whether it succeeds or fails, starting from 1.
				executionCount++;
				if (autoCommit) {
					SetAutoCommit(true);
				}
			}
		}

		public int GetBatchAffectedRows(int recordNumber) {
			if (_mgr != null) {
				return _mgr.GetBatchAffectedRows(recordNumber);
			}
			return 0;
		}

		public Exception GetBatchError(int recordNumber) {
			if (_mgr != null) {
				return _mgr.GetBatchError(recordNumber);
			}
			return null;
		}

		public int GetBatchCount() {
			if (_mgr != null) {
				return _mgr.GetBatchCount();
			}
			return 0;
		}

		private static IBatchOperationMgr FindBatchOperationMgr(ConnectionBase conn) {
			IDataAccess prev = conn.GetDataAccess();
			// Follows GetNext from the connection's data access and returns the first link that
			// implements IBatchOperationMgr, or null.
			while (prev != null) {
				if (prev is IBatchOperationMgr) {
					return (IBatchOperationMgr)prev;
				}
				prev = prev.GetNext();
			}
			return null;
		}

		private bool IsAutoCommit() {
			if (_mgr is IDataAccess) {
				return ((IDataAccess)_mgr).GetAutoCommit();
			}
			return false;
		}

		private bool SetAutoCommit(bool auto) {
			if (_mgr is IDataAccess) {
				((IDataAccess)_mgr).SetAutoCommit(auto);
				return true;
			}
			return false;
		}

		private void InitTableCreateQueries(SqlParser batch) {
			if (batch != null && batch.GetOriginal() != null) {
				// Validation runs once for each distinct original statement text, until ClearBatch
				// empties the table.
				if (_tables.ContainsKey(batch.GetOriginal())) {
					return;
				}
				BatchOperationManager.ValidateWhereClause(batch, _conn);
				_tables.SetItem(batch.GetOriginal(), "true");
			}
		}
	}
}
