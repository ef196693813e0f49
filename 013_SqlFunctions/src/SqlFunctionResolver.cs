using EvdeFen.Sql;
using System;
using System.Collections;

using SqlFunctions;

namespace SqlFunctions  {
	/// <summary>
	/// A resolver of function definitions.  This function resolver supports functions that can be 
	/// evaluated partially on the client and functions that are entirely server-side.  Server-side
	/// functions are commonly defined in the provider configuration.  The option
	/// "SourceResolvesFunctions" controls the order in which client- and server-side functions
	/// are searched.
	/// </summary>
	internal sealed class SqlFunctionResolver : IFunctionResolver {

		/// <summary>
		/// Shared by every resolver and filled once by the static constructor; AddFunction writes
		/// into these process-wide tables, so a function added on one connection is seen by all.
		/// </summary>
		private static TypedHashtable<string, IFunction> _serverFunc;
		private static TypedHashtable<string, IFunction> _clientFunc;
		/// <summary>
		/// Session and registered tables are shared by reference with copies made by the copy
		/// constructor and WithStatement, so a Register on one copy is seen by the others once the
		/// table exists.
		/// </summary>
		private TypedHashtable<string, IFunction> _localFunc;
		private TypedHashtable<string, IFunction> _regFunc;
		private SqlStatement _stmt;
		private IConnectionExt _conn;
		private IFunctionResolver _custom;
		/// <summary>
		/// Only gates the lookup in the registered table during SearchFunction; despite the name it
		/// has no effect on the qualifier option.
		/// </summary>
		private bool _disregardQualifier = true;
		private string _withQualifier;

		static SqlFunctionResolver() {
			InitializeFunctions();
		}

		/// <summary>
		/// Creates a new FunctionResolver instance.
		/// </summary>
		/// <param name="conn">The database connection this resolver acts upon.</param>
		public SqlFunctionResolver(IConnectionExt conn) : this(conn, null) { }

		/// <summary>
		/// Creates a new FunctionResolver instance.
		/// </summary>
		/// <param name="conn">The database connection this resolver acts upon.</param>
		/// <param name="res">The function resolver to copy from.</param>
		public SqlFunctionResolver(IConnectionExt conn, SqlFunctionResolver res) {
			_conn = conn;
			// May be null; GetRegisteredFunction and IsServerSideFunction consult this provider
			// resolver before the built-in tables.
			_custom = (IFunctionResolver)conn.GetService(typeof(IFunctionResolver));
			if (res != null) {
				_regFunc = res._regFunc;
				_localFunc = res._localFunc;
			}
			// The option text drives both CreateFunction's mode and SearchFunction's search order;
			// any value other than "WithoutPrecedence" or "Disable" searches server-side functions
			// first in mode 0.
			_withQualifier = _conn.GetOption(DbOptions.SourceResolvesFunctions, "WithoutPrecedence");
		}

		/// <summary>
		/// Initializes lists of pre-defined client- and server-side functions.
		/// </summary>
		public static void InitializeFunctions() {
			// define local functions
			_clientFunc = FunctionRegistry.GetFunctions();
			_clientFunc.SetItem("CASE", new CaseFunction());
			_clientFunc.SetItem("CAST", new CastFunction());
			_clientFunc.SetItem("ISNULL", new IsNullFunction());
			_clientFunc.SetItem("SCOPE_IDENTITY", new ScopeIdentityFunction());
			_clientFunc.SetItem("SYSTEM_VARIABLE", new SystemVariableFunction());

			// define server-side functions
			_serverFunc = new TypedHashtable<string, IFunction>();
			// With no configured list the loop never runs and the server table stays empty. Names
			// are upper-cased and duplicates keep the first definition.
			string[] serverSideFunc = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(DbOptions.ServerSideFunctions, (string[])null);

			for (int i = 0; serverSideFunc != null && i < serverSideFunc.Length; i++) {
				string funcName = serverSideFunc[i].ToUpper();
				if (_serverFunc.ContainsKey(funcName)) {
					continue;
				}

				// Server-side entries get default definitions; for a name not in the fixed list,
				// the return type is taken from the client table, which must be filled first.
				IFunction func = ResolveSqlFunction(funcName);
				_serverFunc.SetItem(funcName, func);
			}
		}

		/// <summary>
		/// Creates a clone of this resolver.
		/// </summary>
		/// <param name="statement">The statement to bind the resolver to.</param>
		/// <returns>The clone.</returns>
		public SqlFunctionResolver WithStatement(SqlStatement statement) {
			// Uses the one-argument constructor so the qualifier option and the provider resolver
			// are read again from the connection rather than copied.
			SqlFunctionResolver obj = new SqlFunctionResolver(_conn);
			obj._regFunc = _regFunc;
			obj._localFunc = _localFunc;
			obj._disregardQualifier = _disregardQualifier;
			obj._stmt = statement;
			return obj;
		}

		/// <summary>
		/// Registers a client-side function.
		/// </summary>
		/// <param name="func">The function definition for the function to register.</param>
		public static void AddFunction(IFunction func) {
			string name = (func == null) ? null : func.GetName();
			if (Utilities.IsNullOrEmpty(name)) {
				return;
			}

			string key = name.ToUpper();
			// The choice of table follows the function's own server-side flag, and a later
			// function with the same upper-cased name replaces the earlier one.
			if (func.IsServerSideFunction()) {
				_serverFunc.SetItem(key, func);
			} else {
				_clientFunc.SetItem(key, func);
			}
		}

		/// <summary>
		/// Registers a local client-side function.
		/// </summary>
		/// <param name="func">The function definition for the function to register.</param>
		public void AddSessionFunction(IFunction func) {
			string name = (func == null) ? null : func.GetName();
			if (Utilities.IsNullOrEmpty(name)) {
				return;
			}

			string key = name.ToUpper();
			if (_localFunc == null) {
				_localFunc = new TypedHashtable<string, IFunction>();
			}
			_localFunc.SetItem(key, func);
		}

		/// <summary>
		/// Enables or disables the lookup of functions registered with Register.
		/// </summary>
		/// <param name="b">A boolean indicating whether registered functions should be found.</param>
		public void SetAllowRegistered(bool b) {
			_disregardQualifier = b;
		}
		
		/// <summary>
		/// Throws for an unknown name rather than returning null; callers in this file catch that
		/// to mean "not found".
		/// </summary>
		public IFunction GetRegisteredFunction(string functionName, int funcPriority) {
			// first, use the data provider (customer) specific resolver
			if (this._custom != null) {
				IFunction func = _custom.GetRegisteredFunction(functionName, funcPriority);
				if (func != null) {
					return func;
				}
			}

			IFunction ret = this.SearchFunction(functionName, funcPriority);
			if (ret == null) {
				throw new DetailedException("Functions", ErrorFactory.FormatMessage("Unknown function: {0}", new object[] { functionName }));
			}
			return ret;
		}

		/// <summary>
		/// Resolves a function.
		/// </summary>
		/// <param name="funcExpr">The SqlFormulaColumn corresponding to the function.</param>
		/// <returns>The IFunction representing the function.</returns>
		public IFunction ResolveFunction(SqlFormulaColumn funcExpr) {
			IFunction func = CreateFunction(this, _conn.GetQueryEvaluation(), "DummyTableName", _stmt, funcExpr, _withQualifier);
			return func;
		}

		/// <summary>
		/// Registers a new function for client-side use.
		/// </summary>
		/// <param name="func">The function definition for the function to register.</param>
		public void Register(IFunction func) {
			string name = (func == null) ? null : func.GetName();
			if (Utilities.IsNullOrEmpty(name)) {
				return;
			}

			string key = name.ToUpper();
			// if there is already a function with the same name, throw an exception
			if (SearchFunction(name, 0) != null) {
				throw new DetailedException("Functions", ErrorFactory.FormatMessage("The function '{0}' already exists.", new object[] { name }));
			}

			// if it's the first function to be registered, create the table
			if (_regFunc == null) {
				_regFunc = new TypedHashtable<string, IFunction>();
			}
			_regFunc.SetItem(key, func);
		}

		/// <summary>
		/// Resolves a SQL function.
		/// </summary>
		/// <param name="res">The function resolver to use.</param>
		/// <param name="eval">The query evaluator to use.</param>
		/// <param name="defaultTable">The default table name.</param>
		/// <param name="stmt">The statement containing the function.</param>
		/// <param name="funcExpr">The SqlFormulaColumn corresponding to the function.</param>
		/// <param name="mode">The mode regarding function resolution.  "Disable" to use the built-in common
		/// functions, "FullFunction" to fall back to a default function definition, "UnregisteredFunction"
		/// to keep functions that are not registered, or null to simply resolve the function.</param>
		/// <returns>The IFunction representing the function.</returns>
		public static IFunction CreateFunction(IFunctionResolver res, IQueryEvaluation eval, string defaultTable, SqlStatement stmt, 
			SqlFormulaColumn funcExpr, string mode) {

			string funcName = funcExpr.GetColumnName();
			bool isNoTableQuery = ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SupportNoTableQuery, false);
			bool notable = Utilities.IsNullOrEmpty(defaultTable);
			IFunction ret = null;
			if (mode != null && mode.Equals("Disable")) {
				// The fixed common functions are matched case-sensitively on the raw name; any
				// other name is looked up client-side and may throw.
				ret = ResolveMappedCommonFunc(res, funcName, notable);
			}
			else if (mode != null && mode.Equals("FullFunction") && (!notable || isNoTableQuery)) {
				try {
					ret = res.GetRegisteredFunction(funcName, 2);
				}
				catch (Exception) { }
				if (ret == null) {
					ret = ResolveSqlFunction(funcName);	
				}
			}
			else {
				// The answer picks the lookup side: 2 looks server-side, 1 client-side.
				bool canExecEmbedded = CanExecuteOnServer(res, eval, stmt, funcExpr);
				
				try {
					ret = res.GetRegisteredFunction(funcName, (canExecEmbedded ? 2 : 1));
				}
				catch (Exception) {
					// keep an unregistered function if the mode allows it
					if (mode != null && mode.Equals("UnregisteredFunction") && (!notable || isNoTableQuery)) {
						// Placeholder with unknown return type (-99) so an unregistered name can
						// still pass through.
						ret = new DataFunction(funcName.ToUpper(), -99, 0, 1000);
					}
					else {
						throw;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Indicates whether this resolver considers the specified function to be a 
		/// server-side function.
		/// </summary>
		/// <param name="func">The function to verify.</param>
		/// <param name="funcExpr">The statement where the function occurs.</param>
		/// <returns>True if this resolver considers the function to be server-side.</returns>
		public bool IsServerSideFunction(string func, SqlFormulaColumn funcExpr) {
			if (_custom != null && _custom.IsServerSideFunction(func, funcExpr)) {
				return true;
			}
			try {
				// The function name is passed as the default table, so notable is false for any
				// non-empty name.
				IFunction f = CreateFunction(this, _conn.GetQueryEvaluation(), func, _stmt, funcExpr, _withQualifier);
				return (f != null && f.IsServerSideFunction());
			}
			catch (Exception) {
				// Any failure to resolve is reported as "not server-side" rather than thrown.
				return false;
			}
		}

		/// <summary>
		/// Searches for a function. The search involves the pre-defined client- and server-side
		/// functions, the local functions and the functions registered with Register.
		/// </summary>
		/// <param name="name">The name of the function to search.</param>
		/// <param name="mode">0 to verify both definitions redundantly,
		/// 1 to verify only client-side function,
		/// 2 to verify only server-side function.</param>
		/// <returns>The IFunction corresponding to the given function name.</returns>
		private IFunction SearchFunction(string name, int mode) {
			if (Utilities.IsNullOrEmpty(name)) {
				throw new DetailedException("Functions", ErrorFactory.FormatMessage("Unknown function: {0}", new object[] { "" }));
			}

			string funcName = name.ToUpper();

			// first use the small client-side only function-Hashtable
			if (mode == 1) {	// client-side-only
				if (_clientFunc.ContainsKey(funcName)) {
					return _clientFunc.GetItem(funcName);
				}
			} else if (mode == 2) {	// server-side-only
				if (_serverFunc.ContainsKey(funcName)) {
					return _serverFunc.GetItem(funcName);
				} else if (Utilities.EqualsIgnoreCase("FullFunction", _withQualifier)) {
					return ResolveSqlFunction(funcName);
				}
			} else if (mode == 0) {
				if (_withQualifier.Equals("WithoutPrecedence")) {
					// client-side functions first, then server-side functions
					if (_clientFunc.ContainsKey(funcName)) {
						return _clientFunc.GetItem(funcName);
					} else if (_serverFunc.ContainsKey(funcName)) {
						return _serverFunc.GetItem(funcName);
					}
				} else if (_withQualifier.Equals("Disable")) {
					// specific -> only find client-side functions
					if (_clientFunc.ContainsKey(funcName)) {
						return _clientFunc.GetItem(funcName);
					}
				} else {
					// server-side functions first, then client-side functions
					if (_serverFunc.ContainsKey(funcName)) {
						return _serverFunc.GetItem(funcName);
					} else if (_clientFunc.ContainsKey(funcName)) {
						return _clientFunc.GetItem(funcName);
					}
				}
			}

			// local and user-defined registered functions
			IFunction func = null;
			// Session functions take precedence over registered ones with the same name.
			if (_localFunc != null && _localFunc.ContainsKey(funcName)) {
				func = _localFunc.GetItem(funcName);
			}
			if (func == null && _disregardQualifier && _regFunc != null && _regFunc.ContainsKey(funcName)) {
				func = _regFunc.GetItem(funcName);
			}

			// filter by the requested side
			if (func != null) {
				// Mode 1 hides a server-side function. In mode 2 the check returns the function
				// either way, so no side filtering happens there.
				if (mode == 1 && func.IsServerSideFunction()) {
					return null;
				}
				if (mode == 2 && !func.IsServerSideFunction()) {
					return func;
				}
			}

			return func;
		}

		/// <summary>
		/// Evaluates if a function can be executed as server-side syntax or needs a client-side evaluation.
		/// This is used in complex queries where the JIT engine can not determine if a function is executable as server-side syntax or
		/// if there needs to be a client-side evaluation of an embedded function.
		/// </summary>
		/// <param name="res">The function resolver to use.</param>
		/// <param name="eval">The query evaluator to use.</param>
		/// <param name="stmt">The SQLStatement we are working on.</param>
		/// <param name="funcExpr">The SqlFormulaColumn corresponding to the function.</param>
		/// <returns>True if the function can be executed on the server.</returns>
		public static bool CanExecuteOnServer(IFunctionResolver res, IQueryEvaluation eval, SqlStatement stmt, SqlFormulaColumn funcExpr) {
			string funcName = funcExpr.GetColumnName();
			IFunction function = null;
			// A FROM over a nested query or join decides by lookup alone without asking the
			// evaluator.
			if (IsForNestedQuery(stmt)) {
				try {
					function = res.GetRegisteredFunction(funcName, 0);
				}
				catch (Exception) {
					// An unknown function is left for the server to handle.
					return true;
				}
				if (function != null && !function.IsServerSideFunction()) {
					return false;
				}
				else if (IsFunctionRegistered(res, funcName, 1)) {
					return false;
				}
				else {
					return true;
				}
			}
			else {
				try {
					function = res.GetRegisteredFunction(funcName, 0);
				}
				catch (Exception) {
					return true;
				}
				if (function != null) {
					if (!function.IsServerSideFunction()) {
						return false;
					}
					else if (function.IsAggregateFunction()) {
						// Aggregates marked server-side always run on the server, whatever their
						// arguments.
						return true;
					}
				}

				IQueryEvaluationResult evalStatus = null;
				try {
					// An evaluator failure is ignored, leaving evalStatus null, so the decision
					// rests on registration and arguments.
					evalStatus = eval.CanExecute(new SQLQuery(new SqlParser(stmt), 1));
				}
				catch (Exception) { }

				if (evalStatus != null && evalStatus.GetUnsupportedElements() != null) {
					ItemList<object> unsuppEmbFunc = evalStatus.GetUnsupportedElements();
					if (unsuppEmbFunc.Contains(funcExpr)) {
						return false;
					}
				}

				// A function with no client-side definition cannot run locally, so it goes to the
				// server.
				if (!IsFunctionRegistered(res, funcName, 1)) {
					return true;
				}
				
				// iterate through all parameters
				foreach (SqlExpression expr in funcExpr.GetParameters()) {
					if (expr is SqlFormulaColumn && !CanExecuteOnServer(res, eval, stmt, (SqlFormulaColumn)expr)) {
						return false;
					}
				}
				
				return true;
			}
		}
		
		private static bool IsForNestedQuery(SqlStatement stmt) {
			if (stmt == null) {
				return false;
			}
			SqlTable from = stmt.GetTable();
			if (from != null && (from.IsNestedQueryTable() || from.IsNestedJoinTable())) {
				return true;
			}
			return false;
		}

		private static bool IsFunctionRegistered(IFunctionResolver res, string funcName, int priority) {
			IFunction function = null;
			try {
				function = res.GetRegisteredFunction(funcName, priority);
			}
			catch (Exception) {
			}
			return function != null;
		}

		/// <summary>
		/// Resolves a function.
		/// </summary>
		/// <param name="res">The function resolver to use.</param>
		/// <param name="funcName">The name of the function to resolve.</param>
		/// <param name="notable">Whether there is a table to work on or not.</param>
		/// <returns>The IFunction representing the specified function.</returns>
		private static IFunction ResolveMappedCommonFunc(IFunctionResolver res, string funcName, bool notable) {
			if (funcName.Equals("CAST")) {
				return new CastFunction();
			} else if (funcName.Equals("CASE")) {
				return new CaseFunction();
			} else if (funcName.Equals("ISNULL")) {
				return new IsNullFunction();
			} else if (funcName.Equals("COUNT")) {
				// The flag is true when a default table is present.
				return new CountFunction2(!notable);
			} else if (funcName.Equals("COUNT_BIG")) {
				return new CountBigFunction2(!notable);
			} else if (funcName.Equals("SUM")) {
				return new SumFunction2(!notable);
			} else if (funcName.Equals("AVG")) {
				return new AverageFunction2(!notable);
			} else if (funcName.Equals("MIN")) {
				return new MinFunction2(!notable);
			} else if (funcName.Equals("MAX")) {
				return new MaxFunction2(!notable);
			} else {
				IFunction func = res.GetRegisteredFunction(funcName, 1);
				return func;
			}
		}

		/// <summary>
		/// Creates a default definition for a function.
		/// </summary>
		/// <param name="funcName">The name of the function to resolve.</param>
		/// <returns>The IFunction representing the function.</returns>
		private static IFunction ResolveSqlFunction(string funcName) {
			// Aggregate functions
			if (funcName.Equals("SUM")) {		// default-function: does not define its dataType -> -99 => UNKNOWN
				// -99 marks an unknown return type, left for the caller to work out.
				return new DataFunction("SUM", -99, 1, 1, true);
			}

			if (funcName.Equals("AVG")) {		// default-function
				return new DataFunction("AVG", -99, 1, 1, true);
			}

			if (funcName.Equals("MIN")) {		// default-function
				return new DataFunction("MIN", -99, 1, 1, true);
			}

			if (funcName.Equals("MAX")) {		// default-function
				return new DataFunction("MAX", -99, 1, 1, true);
			}

			if (funcName.Equals("COUNT")) {
				return new DataFunction("COUNT", 11, 0, 1, true);
			}

			if (funcName.Equals("COUNT_BIG")) {
				return new DataFunction("COUNT_BIG", 12, 1, 1, true);
			}

			if (funcName.Equals("COUNT_DISTINCT")) {
				return new DataFunction("COUNT_DISTINCT", 11, 1, 1, true);
			}

			// non-aggregate functions
			if (funcName.Equals("CASE")) {
				return new CaseFunction(true);
			}

			if (funcName.Equals("CAST")) {
				return new CastFunction(true);
			}

			if (funcName.Equals("EXPR")) {
				return new ExpressionFunction(true);
			}

			if (funcName.Equals("ISNULL")) {
				return new IsNullFunction(true);
			}

			// get function return type from the client-side definition, if there is one
			int returnType = -99;
			// Only a client definition with a known type overrides -99.
			if (_clientFunc.ContainsKey(funcName)) {
				IFunction func = _clientFunc.GetItem(funcName);
				if (func != null && func.GetReturnDataType() != -99) {
					returnType = func.GetReturnDataType();
				}
			}

			return new DataFunction(funcName, returnType, 0, 255);
		}		
	}
}
