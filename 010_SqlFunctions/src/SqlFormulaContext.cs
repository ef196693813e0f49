/*
 * Formula evaluation context tied to a data session and one table's metadata, expressions and
 * column definitions. The constructor builds the comparer and converter from the session's
 * parameter type map, and the client converter from its result type map. It also reads the
 * function-resolution mode and the date-time-string flag. Functions are resolved on every request
 * using the current mode. Row-state values that need cleanup are released before the store is
 * cleared.
 */
using EvdeFen.Sql;
using SqlCollection = EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>;

namespace SqlFunctions {
	///<summary>Formula evaluation context bound to a data session.</summary>
	internal class SqlFormulaContext : FormulaEvaluationContext {
		private IDataSession _connection;
		private SqlTable _tableMeta;
		private SqlCollection _sqlExprs;
		private ColumnInfo[] _tableDef;
		private ValueComparer _iValueComparer;
		private ValueConverter _iValueConverter;
		private ValueConverter clientConverter;
		private string _columnMode;
		private ICounter _materialziedStatement;
		///<summary>CTor.</summary>
		public SqlFormulaContext(IDataSession connection, SqlTable tableMeta, SqlCollection exprs, ColumnInfo[] tableDef) {
			this._connection = connection;
			this._tableMeta = tableMeta;
			_sqlExprs = exprs;
			_tableDef = tableDef;
			// Both the comparer and the converter use the parameter type map; only clientConverter
			// uses the result type map.
			this._iValueComparer = new ValueComparer(connection.GetParameterTypeMap());
			this._iValueConverter = new ValueConverter(connection.GetParameterTypeMap());
			clientConverter = new ValueConverter(connection.GetResultTypeMap());
			// Read once here; SetOption can replace it later.
			_columnMode = (string) this._connection.GetDbOption(DbOptions.SourceResolvesFunctions);
			_acceptSourceDateTimeString = this._connection.GetBoolProperty("AcceptDateTimeStringFromSource", false);
		} // CTor.

		#region Converters
		public void SetOption(DbOptions opt, object value) {
			// Only SourceResolvesFunctions is stored; any other option is ignored.
			if (DbOptions.SourceResolvesFunctions == opt) {
				this._columnMode = (string) value;
			} // if.
		} // SetOption.

		// -1: Full-pass, >= 0: Value literal.
		///<summary>Resolve the ordinal column from the internal statement.</summary>
		public int GetResolvedCount() {
			int ordinal;
			// Returns -1 until SetFunctionResolver supplies an object; after that, its current row
			// index.
			if (null != _materialziedStatement) {
				ordinal = _materialziedStatement.GetRowIndex();
			} else {
				ordinal = -1;
			} // if.
			return ordinal;
		} // GetResolvedCount.

		public override void ClearRowState() {
			if (null != _rowStates) {
				System.Collections.IEnumerator iter = this._rowStates.Values.GetEnumerator();
				while (iter.MoveNext()) {
					var obj = iter.Current;
					// Each cleanable value is released in its own try block, so one failure does
					// not stop the rest before the base class clears the table.
					if (obj is ICleanable) {
						try {
							((ICleanable) obj).Release();
						} catch (System.Exception) {
							/* ignore */
						}
					} // if.
				}
			} // if.
			base.ClearRowState();
		}

		public override IDataConnection GetConnection() {
			IDataConnection iface = this._connection;
			return iface;
		}

		public override IValueConverter GetConverter() {
			IValueConverter c = _iValueConverter;
			return c;
		}

		public override IValueConverter GetClientConverter() {
			IValueConverter c = clientConverter;
			return c;
		}

		public override ColumnInfo GetMetadata(SqlColumn column) { 
			if (null != _tableDef) {
				string columnAlias = column.GetAlias();
				// Linear scan in array order, comparing aliases with StringUtil.sx. The first
				// match wins, and null means no definitions or no match.
				for (int i = 0; i < _tableDef.Length; i++) {
					ColumnInfo c = _tableDef[i];
					if (StringUtil.sx(columnAlias, c.GetColumnAlias())) {
						return c;
					} // if.
				} // for.
			} // if.
			return null;
		} // GetMetadata.

		public override IFunction GetFunction(SqlFormulaColumn column) {
			// Nothing is cached: each call resolves again with the current column mode. The
			// session's resolver must be a SqlFunctionResolver for the cast to succeed.
			IFunction func = SqlFunctionResolver.ResolveFormulaFunction((SqlFunctionResolver) _connection.GetFunctionResolver(null), _connection.GetQueryEvaluation(), this._tableMeta, _sqlExprs, column, _columnMode);
			return func;
		} // GetFunction.

		public override bool GetAcceptSourceDateTimeString()
	    {
		        return _acceptSourceDateTimeString;
	    }

		public override IValueComparer GetComparer() {
			IValueComparer c = _iValueComparer;
			return c;
		}
		#endregion Converters
		/// <summary>
		/// Sets the object whose row index GetResolvedCount reports.
		/// </summary>
		internal void SetFunctionResolver(ICounter matStmt) {
			_materialziedStatement = matStmt;
		}
	} // SqlFormulaContext
}
