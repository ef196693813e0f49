using EvdeFen.Sql;

namespace SqlFunctions {
	///<summary>Arguments of a statement passed to a script.</summary>
	internal class StatementContext2 {
		private readonly IDataStatement _statement;
		private readonly SQLQuery _query;
		private readonly QueryParameterCollection _params;
		private readonly int _bx;
		private readonly object _f;
		private readonly int _by;
		private readonly AccessMode action;
		private readonly ColumnCollection z;
		///<summary>CTor.</summary>
		///<param name="statement">Statement.</param>
		///<param name="query">Query.</param>
		///<param name="args">Query parameters.</param>
		///<param name="ResultType">Expected result type.</param>
		///<param name="RSBscript">Extended argument.</param>
		///<param name="behaviorType">Request method of the statement.</param>
		///<param name="action">Access mode.</param>
		///<param name="z">Request headers.</param>
		public StatementContext2(IDataStatement statement, SQLQuery query, QueryParameterCollection args, int ResultType, object RSBscript, int behaviorType, AccessMode action, ColumnCollection z) {
			this._statement = statement;
			this._query = query;
			this._params = args;
			this._bx = ResultType;
			this._f = RSBscript;
			this._by = behaviorType;
			this.action = action;
			this.z = z;
		}

		public static StatementContext2 Create(string RSBscript, ColumnCollection z) {
			StatementContext2 inputArgs = new StatementContext2((IDataStatement)null, (SQLQuery)null, (QueryParameterCollection)null, 0, (object)RSBscript, -1, default(AccessMode), z);
			return inputArgs;
		} // Create.

		public SQLQuery GetQuery() {
			return this._query;
		}

		///<summary>IDataStatement (Optional).</summary>
		public IDataStatement GetStatement() {
			return this._statement;
		}

		///<summary>Parameterized values (Optional).</summary>
		public QueryParameterCollection GetParameters() {
			return this._params;
		}

		///<summary>Expected result type.</summary>
		public int GetBehavior() {
			return this._bx;
		}

		///<summary>Extended-operations.</summary>
		public object GetArgument() {
			return this._f;
		}

		///<summary>Request method of the statement.</summary>
		public int GetHttpMethod() {
			return this._by;
		}

		///<summary>Request headers.</summary>
		public ColumnCollection GetHeaders() {
			return z;
		}
	} // StatementContext2
}
