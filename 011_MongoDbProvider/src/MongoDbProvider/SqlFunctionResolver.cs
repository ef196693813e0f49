/*
 * Resolves SQL function names to function objects and routes batched statements for the MongoDB
 * provider. SqlFunctionResolver checks, in order, a resolver supplied by the session, then a
 * static built-in map and a per-instance server-side map in an order set by scope and mode, and
 * then session and registered maps that related resolvers share by reference.
 * ResolveFormulaFunction picks a strategy from the mode string and, on its default path, asks a
 * query evaluation which formula elements can't run before settling on a function.
 * BatchOperationWrapper hands batches to a manager found in the connection's data-access chain,
 * preparing each distinct statement text once and switching auto-commit off around execution. The
 * remaining abstract classes supply default behaviour for data type extensions and resolvers, and
 * a dialect reads custom compare operators from configuration.
 */
using System;

namespace MongoDbProvider {
  /// <summary>
  /// Every map is keyed by the upper-cased function name. The built-in map and the server function
  /// list are static, so they are shared by all instances.
  /// </summary>
  public sealed class SqlFunctionResolver : EvdeFen.Sql.IFunctionResolver {
    /// <summary>
    /// Created by the static constructor. RegisterServerFunction also writes non-server functions
    /// into this map, which changes lookups for every resolver.
    /// </summary>
    private static TypedHashtable<string, EvdeFen.Sql.IFunction> builtInFunctions;
    /// <summary>
    /// Each resolver merges this list into its own map the first time GetServerFunctions runs, so a
    /// function added after that point is not seen by that resolver.
    /// </summary>
    private static ItemList<EvdeFen.Sql.IFunction> serverFunctionList;
    private TypedHashtable<string, EvdeFen.Sql.IFunction> serverFunctions;
    /// <summary>
    /// A resolver built with a parent, or through WithStatement, gets the same table by reference.
    /// Registrations are shared only if the table already existed at that moment; if it was null,
    /// each resolver later creates its own.
    /// </summary>
    private TypedHashtable<string, EvdeFen.Sql.IFunction> sessionFunctions;
    private TypedHashtable<string, EvdeFen.Sql.IFunction> registeredFunctions;
    private EvdeFen.Sql.SqlStatement statement;
    private IDbSession session;
    private EvdeFen.Sql.IFunctionResolver sourceResolver;
    /// <summary>
    /// Defaults to "WithoutPrecedence". Lookup uses it when the caller passes a null mode.
    /// </summary>
    private string resolveMode;
    static SqlFunctionResolver() {
      RegisterBuiltInFunctions();
    }
    public SqlFunctionResolver(IDbSession session) : this(session, (SqlFunctionResolver)null) {
    }
    /// <summary>
    /// When false, Lookup skips the registered map and checks only the session map.
    /// </summary>
    private bool fallbackEnabled = true;
    public SqlFunctionResolver(IDbSession session, SqlFunctionResolver parent) {
      this.session = session;
      // Lookup and IsServerSideFunction consult this resolver before anything else.
      this.sourceResolver = (EvdeFen.Sql.IFunctionResolver)session.GetExtension(typeof(EvdeFen.Sql.IFunctionResolver));
      // Only the session and registered maps come from the parent. The server map is rebuilt
      // lazily, and fallbackEnabled stays at its default of true.
      if (parent != null) {
        this.registeredFunctions = parent.registeredFunctions;
        this.sessionFunctions = parent.sessionFunctions;
      }
      this.resolveMode = this.session.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.SourceResolvesFunctions, "WithoutPrecedence");
    }
    /// <summary>
    /// Builds a fresh map. Calling it again discards any non-server functions added earlier through
    /// RegisterServerFunction.
    /// </summary>
    public static void RegisterBuiltInFunctions() {
      builtInFunctions = FunctionMapFactory.CreateMap();
      builtInFunctions.Replace("CASE", new CaseFunction());
      builtInFunctions.Replace("CAST", new CastFunction());
      builtInFunctions.Replace("ISNULL", new IsNullFunction());
      builtInFunctions.Replace("SCOPE_IDENTITY", new ScopeIdentityFunction());
      builtInFunctions.Replace("SYSTEM_VARIABLE", new SystemVariableFunction());
    }
    /// <summary>
    /// Returns a new resolver that shares this one's maps and fallback flag. The statement's
    /// columns are then used to probe support in ResolveFunction and IsServerSideFunction.
    /// </summary>
    public SqlFunctionResolver WithStatement(EvdeFen.Sql.SqlStatement statement) {
      SqlFunctionResolver resolver = new SqlFunctionResolver(this.session);
      resolver.sessionFunctions = this.sessionFunctions;
      resolver.registeredFunctions = this.registeredFunctions;
      resolver.fallbackEnabled = this.fallbackEnabled;
      resolver.statement = statement;
      return resolver;
    }
    /// <summary>
    /// A null function, or one with an empty name, is ignored. Server-side functions are queued in
    /// the list under their own name, and GetServerFunctions upper-cases that name later. Any other
    /// function replaces the built-in entry of the same name.
    /// </summary>
    public static void RegisterServerFunction(EvdeFen.Sql.IFunction function) {
      string name = function == null ? null : function.GetName();
      if (StringUtil.IsEmpty(name)) {
        return;
      }
      string key = name.ToUpper();
      if (function.IsServerSideFunction()) {
        if (serverFunctionList == null) {
          serverFunctionList = new ItemList<EvdeFen.Sql.IFunction>();
        }
        serverFunctionList.Add(function);
      } else {
        builtInFunctions.Replace(key, function);
      }
    }
    /// <summary>
    /// A duplicate name overwrites the earlier entry without complaint, unlike Register, which
    /// throws.
    /// </summary>
    public void RegisterSessionFunction(EvdeFen.Sql.IFunction function) {
      string name = function == null ? null : function.GetName();
      if (StringUtil.IsEmpty(name)) {
        return;
      }
      string key = name.ToUpper();
      if (this.sessionFunctions == null) {
        this.sessionFunctions = new TypedHashtable<string, EvdeFen.Sql.IFunction>();
      }
      this.sessionFunctions.Replace(key, function);
    }
    public void SetFallbackEnabled(bool enabled) {
      this.fallbackEnabled = enabled;
    }
    /// <summary>
    /// Exceptions from the source resolver are swallowed, and the search continues with the local
    /// maps. The session and registered maps are reached only when the scope branch below returns
    /// nothing.
    /// </summary>
    public EvdeFen.Sql.IFunction Lookup(string name, int scope, string mode) {
      if (mode == null) {
        mode = this.resolveMode;
      }
      EvdeFen.Sql.IFunction function = null;
      if (this.sourceResolver != null) {
        try {
          function = this.sourceResolver.Lookup(name, scope, mode);
          if (function != null) {
            return function;
          }
        } catch (Exception) {
        }
      }
      TypedHashtable<string, EvdeFen.Sql.IFunction> serverSide = this.GetServerFunctions();
      string key = name.ToUpper();
      // Scope 1 checks only built-ins. Scope 2 checks only server-side functions. Scope 0 checks
      // both, and the mode sets which comes first.
      if (scope == 1) {
        if (builtInFunctions.ContainsKey(key)) {
          return builtInFunctions.Get(key);
        }
      } else if (scope == 2) {
        if (serverSide.ContainsKey(key)) {
          return serverSide.Get(key);
        }
        // At scope 2 in this mode every name resolves, so the session and registered maps are
        // never consulted.
        if (StringUtil.AreEqual("FullFunction", mode)) {
          return CreateGenericFunction(name);
        }
      } else if (scope == 0) {
        // For example, with scope 0 and a null mode while resolveMode is "WithoutPrecedence",
        // built-ins beat server functions of the same name. Any mode other than this or "Disable"
        // reverses that order.
        if (StringUtil.AreEqual("WithoutPrecedence", mode)) {
          if (builtInFunctions.ContainsKey(key)) {
            return builtInFunctions.Get(key);
          }
          if (serverSide.ContainsKey(key)) {
            return serverSide.Get(key);
          }
        } else if (StringUtil.AreEqual("Disable", mode)) {
          if (builtInFunctions.ContainsKey(key)) {
            return builtInFunctions.Get(key);
          }
        } else {
          if (serverSide.ContainsKey(key)) {
            return serverSide.Get(key);
          }
          if (builtInFunctions.ContainsKey(key)) {
            return builtInFunctions.Get(key);
          }
        }
      }
      if (this.sessionFunctions != null && this.sessionFunctions.ContainsKey(key)) {
        function = this.sessionFunctions.Get(key);
      }
      if (function == null && this.fallbackEnabled && this.registeredFunctions != null && this.registeredFunctions.ContainsKey(key)) {
        function = this.registeredFunctions.Get(key);
      }
      // A server-side function found in the session or registered maps is rejected when only
      // built-ins were asked for.
      if (function != null && scope == 1 && function.IsServerSideFunction()) {
        return null;
      }
      return function;
    }
    public EvdeFen.Sql.IFunction ResolveFunction(EvdeFen.Sql.SqlFormulaColumn formula) {
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = this.statement != null ? this.statement.GetColumns() : null;
      // A placeholder table is passed, so the no-table case never applies here.
      return ResolveFormulaFunction(this, this.session.CreateQueryEvaluation(), new EvdeFen.Sql.SqlTable("DummyTableName"), columns, formula, this.resolveMode);
    }
    /// <summary>
    /// Throws if any source reachable through a scope-0 Lookup already knows the name, including
    /// the session and registered maps. Otherwise it stores the function in the registered map.
    /// </summary>
    public void Register(EvdeFen.Sql.IFunction function) {
      string name = function == null ? null : function.GetName();
      if (StringUtil.IsEmpty(name)) {
        return;
      }
      string key = name.ToUpper();
      if (this.Lookup(name, 0, this.resolveMode) != null) {
        string category = "Functions";
        string message = "The function '{0}' already exists.";
        object[] args = new object[1];
        args[0] = name;
        throw new ResolverException(category, MessageFormatter.Format(message, args));
      }
      if (this.registeredFunctions == null) {
        this.registeredFunctions = new TypedHashtable<string, EvdeFen.Sql.IFunction>();
      }
      this.registeredFunctions.Replace(key, function);
    }
    /// <summary>
    /// Built on first call. Each name in the ServerSideFunctions option gets a generic function,
    /// and then statically registered server functions replace entries with the same name.
    /// </summary>
    public TypedHashtable<string, EvdeFen.Sql.IFunction> GetServerFunctions() {
      if (this.serverFunctions == null) {
        this.serverFunctions = new TypedHashtable<string, EvdeFen.Sql.IFunction>();
        string[] names = this.session.GetStringArrayOptionOrDefault(EvdeFen.Sql.DbOptions.ServerSideFunctions, null);
        for (int i = 0; names != null && i < names.Length; i++) {
          string key = names[i].ToUpper();
          if (!this.serverFunctions.ContainsKey(key)) {
            this.serverFunctions.Replace(key, CreateGenericFunction(key));
          }
        }
        if (serverFunctionList != null) {
          for (int i = 0; i < serverFunctionList.GetCount(); i++) {
            EvdeFen.Sql.IFunction function = serverFunctionList.GetAt(i);
            if (function == null) {
              continue;
            }
            string name = function.GetName();
            if (!StringUtil.IsEmpty(name)) {
              this.serverFunctions.Replace(name.ToUpper(), function);
            }
          }
        }
      }
      return this.serverFunctions;
    }
    /// <summary>
    /// Branches are tried in order: "Disable" mode, then "FullFunction" when a table exists or
    /// no-table queries are enabled, then nested query or join tables, and finally the default
    /// probing path. A "FullFunction" call with no table and no config support falls through to the
    /// later branches.
    /// </summary>
    public static EvdeFen.Sql.IFunction ResolveFormulaFunction(SqlFunctionResolver resolver, EvdeFen.Sql.IQueryEvaluation evaluation, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlFormulaColumn formula, string mode) {
      string name = formula.GetColumnName();
      bool supportNoTableQuery = ConfigStore2.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportNoTableQuery, false);
      bool noTable = table == null;
      EvdeFen.Sql.IFunction function = null;
      // The no-table flag is passed on so the aggregate constructors learn whether a table exists.
      if (mode != null && NameEquality.Matches(mode, "Disable")) {
        function = ResolveStandardFunction(resolver, name, noTable);
      } else if (mode != null && NameEquality.Matches(mode, "FullFunction") && (!noTable || supportNoTableQuery)) {
        try {
          function = resolver.Lookup(name, 2, null);
        } catch (Exception) {
        }
        if (function == null) {
          function = CreateGenericFunction(name);
        }
      } else if (table != null && (table.IsNestedQueryTable() || table.IsNestedJoinTable())) {
        // Nested tables always use built-in-first precedence and never fail to resolve, because
        // unknown names become generic functions.
        function = resolver.Lookup(name, 0, "WithoutPrecedence");
        if (function == null) {
          function = CreateGenericFunction(name);
        }
      } else {
        // A lookup error is held here rather than thrown, so the probe below still runs. It is
        // rethrown only if nothing resolves and no unregistered fallback applies.
        Exception lookupError = null;
        try {
          function = resolver.Lookup(name, 0, null);
          // A non-server function or an aggregate is returned at once. A null result or a
          // server-side non-aggregate continues to the probe.
          if (function != null) {
            if (!function.IsServerSideFunction()) {
              return function;
            }
            if (function.IsAggregateFunction()) {
              return function;
            }
          }
        } catch (Exception ex) {
          lookupError = ex;
        }
        ItemList<object> unsupported = null;
        if (table != null && columns != null) {
          // Wraps the statement columns and the table in a minimal select so the evaluation can
          // report which elements it can't execute.
          EvdeFen.Sql.SqlStatement probe = new EvdeFen.Sql.SqlSelectStatement(columns, (EvdeFen.Sql.SqlConditionNode)null, (EvdeFen.Sql.SqlConditionNode)null, (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>)null, (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>)null, false, table, (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression>)null, false, (EvdeFen.Sql.SqlExpression)null, (EvdeFen.Sql.SqlExpression)null, false, (EvdeFen.Sql.Dialect)null);
          unsupported = evaluation.CanExecute(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(probe), 1)).GetUnsupportedElements();
        }
        bool formulaUnsupported = unsupported != null && unsupported.Contains(formula);
        // If the formula, or a nested formula, can't run, the earlier result is replaced by a
        // built-in-only lookup. For example, a server-only function that is not in the built-in
        // map becomes null here.
        if (formulaUnsupported || !AreNestedFunctionsSupported(resolver, formula, unsupported)) {
          function = resolver.Lookup(name, 1, null);
        }
        if (function == null) {
          // This mode produces a generic function for any name still unresolved, but only when a
          // table exists or no-table queries are enabled.
          if (mode != null && NameEquality.Matches(mode, "UnregisteredFunction") && (!noTable || supportNoTableQuery)) {
            function = new GenericFunction(name.ToUpper(), -99, 0, 1000);
          } else if (lookupError != null) {
            throw lookupError;
          }
        }
      }
      return function;
    }
    /// <summary>
    /// Walks nested formula parameters depth-first and skips parameters that are not formulas. It
    /// returns false as soon as a nested formula is unsupported or resolves to a function that is
    /// not server-side. Lookup errors are ignored.
    /// </summary>
    private static bool AreNestedFunctionsSupported(EvdeFen.Sql.IFunctionResolver resolver, EvdeFen.Sql.SqlFormulaColumn formula, ItemList<object> unsupported) {
      foreach (EvdeFen.Sql.SqlExpression parameter in formula.GetParameters()) {
        EvdeFen.Sql.SqlFormulaColumn nested = parameter as EvdeFen.Sql.SqlFormulaColumn;
        if (nested == null) {
          continue;
        }
        if (unsupported != null && unsupported.Contains(nested)) {
          return false;
        }
        try {
          EvdeFen.Sql.IFunction function = resolver.Lookup(nested.GetColumnName(), 0, null);
          if (function != null && !function.IsServerSideFunction()) {
            return false;
          }
        } catch (Exception) {
        }
        if (!AreNestedFunctionsSupported(resolver, nested, unsupported)) {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Any exception during resolution is treated as "not server-side" instead of being raised.
    /// </summary>
    public bool IsServerSideFunction(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlFormulaColumn formula) {
      if (this.sourceResolver != null && this.sourceResolver.IsServerSideFunction(table, formula)) {
        return true;
      }
      try {
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = this.statement != null ? this.statement.GetColumns() : null;
        EvdeFen.Sql.IFunction function = ResolveFormulaFunction(this, this.session.CreateQueryEvaluation(), table, columns, formula, this.resolveMode);
        return function != null && function.IsServerSideFunction();
      } catch (Exception) {
        return false;
      }
    }
    /// <summary>
    /// Returns a new instance on each call for the listed names. The aggregates are told whether a
    /// table exists. Any other name falls back to a built-in-only lookup.
    /// </summary>
    private static EvdeFen.Sql.IFunction ResolveStandardFunction(EvdeFen.Sql.IFunctionResolver resolver, string name, bool noTable) {
      if (NameEquality.Matches(name, "CAST")) {
        return new CastFunction();
      }
      if (NameEquality.Matches(name, "CASE")) {
        return new CaseFunction();
      }
      if (NameEquality.Matches(name, "ISNULL")) {
        return new IsNullFunction();
      }
      if (NameEquality.Matches(name, "COUNT")) {
        return new CountFunction(!noTable);
      }
      if (NameEquality.Matches(name, "COUNT_BIG")) {
        return new BigCountFunction(!noTable);
      }
      if (NameEquality.Matches(name, "SUM")) {
        return new SumFunction(!noTable);
      }
      if (NameEquality.Matches(name, "AVG")) {
        return new AvgFunction(!noTable);
      }
      if (NameEquality.Matches(name, "MIN")) {
        return new MinFunction(!noTable);
      }
      if (NameEquality.Matches(name, "MAX")) {
        return new MaxFunction(!noTable);
      }
      return resolver.Lookup(name, 1, null);
    }
    /// <summary>
    /// Aggregates and the special forms get fixed definitions. Any other name gets a generic
    /// function that copies its return type from a built-in entry under the name exactly as given,
    /// when that entry's type is not -99.
    /// </summary>
    private static EvdeFen.Sql.IFunction CreateGenericFunction(string name) {
      if (NameEquality.Matches(name, "SUM")) {
        return new GenericFunction("SUM", -99, 1, 1, true);
      }
      if (NameEquality.Matches(name, "AVG")) {
        return new GenericFunction("AVG", -99, 1, 1, true);
      }
      if (NameEquality.Matches(name, "MIN")) {
        return new GenericFunction("MIN", -99, 1, 1, true);
      }
      if (NameEquality.Matches(name, "MAX")) {
        return new GenericFunction("MAX", -99, 1, 1, true);
      }
      if (NameEquality.Matches(name, "COUNT")) {
        return new GenericFunction("COUNT", 11, 0, 1, true);
      }
      if (NameEquality.Matches(name, "COUNT_BIG")) {
        return new GenericFunction("COUNT_BIG", 12, 1, 1, true);
      }
      if (NameEquality.Matches(name, "COUNT_DISTINCT")) {
        return new GenericFunction("COUNT_DISTINCT", 11, 1, 1, true);
      }
      if (NameEquality.Matches(name, "CASE")) {
        return new CaseFunction(true);
      }
      if (NameEquality.Matches(name, "CAST")) {
        return new CastFunction(true);
      }
      if (NameEquality.Matches(name, "EXPR")) {
        return new ExpressionFunction(true);
      }
      if (NameEquality.Matches(name, "ISNULL")) {
        return new IsNullFunction(true);
      }
      int returnType = -99;
      if (builtInFunctions.ContainsKey(name)) {
        EvdeFen.Sql.IFunction builtIn = builtInFunctions.Get(name);
        if (builtIn != null && builtIn.GetReturnDataType() != -99) {
          returnType = builtIn.GetReturnDataType();
        }
      }
      return new GenericFunction(name, returnType, 0, 255);
    }
  }
  /// <summary>
  /// Any call made while no batch manager was found does nothing: adds are dropped, counts and
  /// affected rows are 0, and ExecuteBatch returns an empty array.
  /// </summary>
  internal class BatchOperationWrapper : EvdeFen.Sql.IBatchOperationMgr {
    private MongoDbConnection2 connection;
    private EvdeFen.Sql.IBatchOperationMgr batchManager;
    private TypedHashtable<string, string> preparedStatements;
    private bool disableAutoCommit;
    /// <summary>
    /// Starts at 1 and rises after every ExecuteBatch, whether it succeeds or fails.
    /// </summary>
    internal int batchGeneration = 1;
    public BatchOperationWrapper(MongoDbConnection2 connection) {
      this.connection = connection;
      this.preparedStatements = new TypedHashtable<string, string>();
      // A failure to find the manager is swallowed and leaves batchManager null.
      try {
        this.batchManager = BatchOperationWrapper.FindBatchManager(connection);
      } catch (Exception) {
      }
      // A connection property of the same name overrides the option, and the option defaults to
      // true.
      this.disableAutoCommit = this.connection.GetBoolProperty("DisableAutoCommitInBatch", this.connection.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.DisableAutoCommitInBatch, true));
    }
    public void AddBatch(EvdeFen.Sql.SqlParser parser) {
      if (this.batchManager != null) {
        this.PrepareStatement(parser);
        this.batchManager.AddBatch(parser);
      }
    }
    public void AddBatch(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.QueryParameterCollection parameters) {
      if (this.batchManager != null) {
        this.PrepareStatement(parser);
        this.batchManager.AddBatch(parser, parameters);
      }
    }
    /// <summary>
    /// The prepared-statement cache is cleared too, so statements are prepared again after a clear.
    /// </summary>
    public void ClearBatch() {
      this.preparedStatements.Clear();
      if (this.batchManager != null) {
        this.batchManager.ClearBatch();
      }
    }
    /// <summary>
    /// Auto-commit is switched off only if it was on and the manager exposes data access. Only in
    /// that case is the batch committed here, a failure rolled back, and auto-commit restored in
    /// finally. A failure is always wrapped in a ResolverException.
    /// </summary>
    public int[] ExecuteBatch() {
      bool autoCommitDisabled = false;
      // A failure here is only logged. autoCommitDisabled stays false, so the batch runs with no
      // commit, rollback or restore.
      try {
        if (this.disableAutoCommit && this.IsAutoCommit()) {
          autoCommitDisabled = this.SetAutoCommit(false);
        }
      } catch (Exception ex) {
        this.connection.WriteLog(ex.Message, 2, "SQL ", "Bulk  ");
      }
      try {
        int[] results = new int[0];
        if (this.batchManager != null) {
          results = this.batchManager.ExecuteBatch();
          if (autoCommitDisabled) {
            // The commit happens only after the whole batch returns without throwing.
            this.connection.CommitTransaction();
          }
        }
        return results;
      } catch (Exception ex) {
        // Rollback runs only when this call turned auto-commit off.
        if (autoCommitDisabled) {
          this.connection.RollbackTransaction();
        }
        throw new ResolverException("Batch", ExceptionFormatter.GetMessage(ex), ex);
      } finally {
        this.batchGeneration++;
        if (autoCommitDisabled) {
          this.SetAutoCommit(true);
        }
      }
    }
    public int GetBatchAffectedRows(int index) {
      if (this.batchManager != null) {
        return this.batchManager.GetBatchAffectedRows(index);
      }
      return 0;
    }
    public Exception GetBatchError(int index) {
      if (this.batchManager != null) {
        return this.batchManager.GetBatchError(index);
      }
      return null;
    }
    public int GetBatchCount() {
      if (this.batchManager != null) {
        return this.batchManager.GetBatchCount();
      }
      return 0;
    }
    /// <summary>
    /// Returns the first entry in the data-access chain that also implements the batch manager
    /// interface.
    /// </summary>
    private static EvdeFen.Sql.IBatchOperationMgr FindBatchManager(MongoDbConnection2 connection) {
      for (EvdeFen.Sql.IDataAccess access = connection.GetDataAccess(); access != null; access = access.GetNext()) {
        if (access is EvdeFen.Sql.IBatchOperationMgr) {
          return (EvdeFen.Sql.IBatchOperationMgr)access;
        }
      }
      return null;
    }
    /// <summary>
    /// Returns false when the manager is not a data-access object, so in that case auto-commit is
    /// never toggled.
    /// </summary>
    private bool IsAutoCommit() {
      if (this.batchManager is EvdeFen.Sql.IDataAccess) {
        return ((EvdeFen.Sql.IDataAccess)this.batchManager).GetAutoCommit();
      }
      return false;
    }
    /// <summary>
    /// The return value tells the caller whether the setting was actually applied, and ExecuteBatch
    /// relies on it to decide about commit and rollback.
    /// </summary>
    private bool SetAutoCommit(bool autoCommit) {
      if (this.batchManager is EvdeFen.Sql.IDataAccess) {
        ((EvdeFen.Sql.IDataAccess)this.batchManager).SetAutoCommit(autoCommit);
        return true;
      }
      return false;
    }
    /// <summary>
    /// Statement text serves as the cache key, so each distinct text is prepared once per cache
    /// lifetime. The stored "true" is only a presence marker.
    /// </summary>
    private void PrepareStatement(EvdeFen.Sql.SqlParser parser) {
      if (parser == null || parser.GetOriginal() == null) {
        return;
      }
      if (this.preparedStatements.ContainsKey(parser.GetOriginal())) {
        return;
      }
      BatchCommandHelper.Prepare(parser, this.connection);
      this.preparedStatements.Replace(parser.GetOriginal(), "true");
    }
  }
  /// <summary>
  /// By default it supports no types and can't convert anything, returning empty, false or null.
  /// Subclasses override only what they need.
  /// </summary>
  internal abstract class DataTypeExtensionBase : EvdeFen.Sql.IDataTypeExtension {
    public virtual int[] GetSupportedDataTypes() {
      return new int[0];
    }
    public virtual string GetDataTypeName(EvdeFen.Sql.ColumnInfo column) {
      return null;
    }
    public virtual bool CanConvertTo(EvdeFen.Sql.ColumnInfo column, int dataType) {
      return false;
    }
    public virtual object ConvertTo(object value, EvdeFen.Sql.ColumnInfo column, int dataType) {
      return null;
    }
    protected DataTypeExtensionBase() {
    }
  }
  internal class CustomCompareDialect : EvdeFen.Sql.Dialect {
    public override string GetCustomCompareOp(EvdeFen.Sql.SqlTokenizer tokenizer) {
      // Configuration is read on every call, so changes take effect without a restart.
      string[] operators = ConfigStore2.ConfigReader.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.SQLDialectCustomCompareOp);
      if (operators != null) {
        EvdeFen.Sql.SqlToken token = tokenizer.LookaheadToken2();
        foreach (string op in operators) {
          // Returns the first configured operator that equals the token from LookaheadToken2. It
          // returns null when no operators are configured or none match.
          if (token.Equals(op)) {
            return op;
          }
        }
      }
      return null;
    }
  }
  /// <summary>
  /// Holds the connection passed through ISupportConnection and leaves all function resolution to
  /// subclasses.
  /// </summary>
  internal abstract class FunctionResolverBase : EvdeFen.Sql.IFunctionResolver, EvdeFen.Sql.ISupportConnection {
    protected internal EvdeFen.Sql.IDataConnection connection;
    public abstract EvdeFen.Sql.IFunction ResolveFunction(EvdeFen.Sql.SqlFormulaColumn formula);
    public abstract EvdeFen.Sql.IFunction Lookup(string name, int scope, string mode);
    public abstract void Register(EvdeFen.Sql.IFunction function);
    public abstract bool IsServerSideFunction(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlFormulaColumn formula);
    public void SetConnection(EvdeFen.Sql.IDataConnection connection) {
      this.connection = connection;
    }
    public EvdeFen.Sql.IDataConnection GetConnection() {
      return this.connection;
    }
  }
}
