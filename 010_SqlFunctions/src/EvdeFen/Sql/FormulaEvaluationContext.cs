/*
 * Abstract context that formula evaluation asks for its connection, value converters, comparer,
 * column metadata and functions. It also keeps a per-row key/value store that subclasses may
 * extend. The store is created lazily on the first SetRowState call.
 */
using SqlFunctions;

namespace EvdeFen.Sql {
	///<summary>Base context for evaluating formula columns.</summary>
	public abstract class FormulaEvaluationContext {
		protected bool _acceptSourceDateTimeString;
		protected TypedHashtable<string, object> _rowStates;
		public abstract IDataConnection GetConnection();
		public abstract IValueConverter GetConverter();
		public abstract IValueConverter GetClientConverter();
		public abstract IValueComparer GetComparer();
		public abstract ColumnInfo GetMetadata(SqlColumn column);
		public abstract IFunction GetFunction(SqlFormulaColumn formulaColumn);
		public abstract bool GetAcceptSourceDateTimeString();

		/// <summary>
		/// Before any SetRowState call the table does not exist, so every key reads as null.
		/// </summary>
		public virtual object GetRowState(string key) {
			if (null == _rowStates) {
				return null;
			}
			return _rowStates.GetItem(key);
		}

		public virtual void SetRowState(string key, object state) {
			if (null == _rowStates) {
				_rowStates = new TypedHashtable<string, object>();
			}
			// A null state removes an existing key instead of storing null.
			if (null == state && _rowStates.ContainsKey(key)) {
				_rowStates.Remove(key);
			} else {
				_rowStates.Put(key, state);
			}
		}

		/// <summary>
		/// Empties the table but keeps it allocated for the next row.
		/// </summary>
		public virtual void ClearRowState() {
			if (null != _rowStates) {
				_rowStates.Clear();
			}
		}

		protected FormulaEvaluationContext() {
		}
	}
}
