/*
 * Intercepts query execution on a data access proxy so that a SELECT over a function-value table
 * runs through a function executor instead of the wrapped data access. Every other query, and
 * every query when the QueryPassthrough connection property check passes, goes to the base proxy
 * unchanged.
 */
namespace SqlFunctions {
	using EvdeFen.Sql;

	internal class PassthroughDataAccess : ProxyIDataAccess {
	
		public PassthroughDataAccess(IDataConnection connection, IDataAccess dataAccess) : base(connection, dataAccess) {
		}
		
		#region プロキシ処理
		/// <summary>
		/// 指定したステートメントの結果集合を返します。
		/// </summary>
		/// <param name="statement">実行するステートメント</param>
		/// <param name="parameters">実行時に指定されたパラメータ</param>
		/// <param name="limit">件数の指定</param>
		/// <returns>結果集合</returns>
		public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int limit) {
			SQLQuery query;
			SqlTable table;
			string name;
			QueryExecutorBase executor;
			IResultSet result;
			// The QueryPassthrough check comes first, so when it passes the statement is never
			// inspected.
			if (StringUtil.su(_connObj.GetConnectionProperty("QueryPassthrough"), false)) {
				result = base.ExecuteQuery(statement, parameters, limit);
			} else {
				query = statement.GetQuery();
				table = null;
				// A query without a select part leaves table null and falls through to the base
				// call.
				if (query.GetQuery().GetSelect() != null) {
					table = query.GetQuery().GetSelect().GetTable();
				}
				if (table != null && table.IsFunctionValueTable()) {
					name = table.GetName();
					executor = null;
					// The table named ExecSp is matched without regard to letter case. Any other
					// function-value table uses the unvalidated executor.
					if (StringUtil.EqualsIgnoreCase(name, "ExecSp")) {
						executor = new ExecSpTableFunction(_connObj);
					} else {
						executor = new ExecSpUnvalidatedFunction(_connObj);
					}
					// The executor needs its query and parameters set before Execute runs.
					executor.SetQuery(query);
					executor.SetParameters(parameters);
					result = executor.Execute();
				} else {
					result = base.ExecuteQuery(statement, parameters, limit);
				}
			}
			return result;
		}
		#endregion
	}
}
