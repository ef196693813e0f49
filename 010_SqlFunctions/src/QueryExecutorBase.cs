/*
 * Base for function executors: it keeps the connection given at construction, and the query and
 * parameters set by the two setters, for Execute in subclasses to read.
 */
namespace SqlFunctions {
	using EvdeFen.Sql;

	internal abstract class QueryExecutorBase {
	
		/// <summary>
		/// Parameters and query stay null until their setters are called.
		/// </summary>
		protected internal IDataConnection connection;
		protected internal QueryParameterCollection parameters;
		protected internal SQLQuery query;
		
		/// <summary>
		/// ファンクション処理を行います。
		/// </summary>
		/// <returns>結果</returns>
		public abstract IResultSet Execute();
	
		public QueryExecutorBase(IDataConnection dataConnection) {
			connection = dataConnection;
		}
	
		public void SetParameters(QueryParameterCollection queryParameters) {
			parameters = queryParameters;
		}
	
		public void SetQuery(SQLQuery sqlQuery) {
			query = sqlQuery;
		}
	}
}
