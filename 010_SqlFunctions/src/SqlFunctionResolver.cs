/*
 * Resolves SQL function names to function objects using several tables. These are a static global
 * table seeded by the static constructor, a static list of server-side functions, and a
 * per-instance cache of server functions built from the session option and that list. There are
 * also local and registered tables that a child resolver or a WithStatement copy shares. Lookup
 * first asks the session's own resolver, then picks the table order from the scope and the
 * resolution mode. ResolveFormulaFunction chooses between local construction and server lookup by
 * mode, using IsResolvedOnServer to ask the query evaluation whether a formula and its nested
 * formulas can run on the server.
 */
using System;


namespace SqlFunctions
{
internal sealed class SqlFunctionResolver : EvdeFen.Sql.IFunctionResolver
{
  /// <summary>
  /// The static tables are seeded once, before any instance or static member is used, so
  /// globalFunctions is set by the time Lookup reads it.
  /// </summary>
  static SqlFunctionResolver() { RegisterBuiltInFunctions(); }
  
  public SqlFunctionResolver(IDataSession session) : this(session, (SqlFunctionResolver)null) 
  {
    
  }

  /// <summary>
  /// When false, Lookup ignores registeredFunctions; it is set through SetRegisteredLookup and
  /// carried over by WithStatement.
  /// </summary>
  private bool useRegisteredFunctions = true;
  public SqlFunctionResolver(IDataSession session, SqlFunctionResolver parent)     
  {
    this.session = session;
    // The session's own resolver, if any, is asked first by both Lookup and IsServerSideFunction.
    sourceResolver = (EvdeFen.Sql.IFunctionResolver)session.GetServiceObject(typeof (EvdeFen.Sql.IFunctionResolver));
    
    // A child shares its parent's local and registered tables by reference. They are created on
    // the parent first, so later additions through either instance are visible to both.
    if (parent != null)
    {
      if (parent.registeredFunctions == null)
        parent.registeredFunctions = new TypedHashtable<string, EvdeFen.Sql.IFunction>();
      if (parent.localFunctions == null)
        parent.localFunctions = new TypedHashtable<string, EvdeFen.Sql.IFunction>();
      registeredFunctions = parent.registeredFunctions;
      localFunctions = parent.localFunctions;
    }
    // Without a session setting, lookups use the WithoutPrecedence order.
    resolutionMode = this.session.GetStringOption(EvdeFen.Sql.DbOptions.SourceResolvesFunctions, "WithoutPrecedence");
  }
  
  public static void RegisterBuiltInFunctions()
  {
     globalFunctions = FunctionRegistry.GetFunctions();
     globalFunctions.Put("CASE", new mw());
     globalFunctions.Put("CAST", new CastFunction());
     globalFunctions.Put("ISNULL", new mg());
     globalFunctions.Put("SCOPE_IDENTITY", new ScopeIdentityFunction());
     globalFunctions.Put("SYSTEM_VARIABLE", new SystemVariableFunction());
  }
  
  public SqlFunctionResolver WithStatement(EvdeFen.Sql.SqlStatement sqlStatement)
  {
    // The copy gets a fresh source resolver, mode and empty server cache from the session. It
    // shares the local and registered table references as they are at this moment; a table that is
    // still null here is not shared, so one created later on either side stays separate.
    SqlFunctionResolver copy = new SqlFunctionResolver(session);
    copy.localFunctions = localFunctions;
    copy.registeredFunctions = registeredFunctions;
    copy.useRegisteredFunctions = useRegisteredFunctions;
    copy.statement = sqlStatement;
    return copy;
  }
  
  public static void RegisterGlobalFunction(EvdeFen.Sql.IFunction function)
  {
    string name = function != null ? function.GetName() : null;
    if (!StringUtil.Xh(name))
    {
      string upperName = name.ToUpper();
      // Server-side functions go to a separate list, not the global table. GetResolvedFunctions
      // reads that list only when an instance first builds its cache, so an instance that has
      // already built it does not see later additions.
      if (function.IsServerSideFunction())
      {
        if (serverSideFunctionList == null)
        {
          serverSideFunctionList = new RecordList<EvdeFen.Sql.IFunction>();
        } 
        serverSideFunctionList.Add(function);
      }
      else
      {
        globalFunctions.Put(upperName, function);
      } 
    }
  }
  

  
  public void RegisterLocalFunction(EvdeFen.Sql.IFunction function)
  {
    string name = function != null ? function.GetName() : null;
    if (!StringUtil.Xh(name))
    {
      string upperName = name.ToUpper();
      if (localFunctions == null)
      {
        localFunctions = new TypedHashtable<string, EvdeFen.Sql.IFunction>();
      } 
      localFunctions.Put(upperName, function);
    }
  }
  
  public void SetRegisteredLookup(bool value)
  {
    useRegisteredFunctions = value;
  }
  
  public EvdeFen.Sql.IFunction Lookup(string name, int scope, string mode)
  {
    EvdeFen.Sql.IFunction function = null;
    if (mode == null)
      mode = resolutionMode;
    // A hit from the session resolver wins over every table here. Its exceptions are swallowed and
    // the search continues with the tables below.
    if (sourceResolver != null)
    {
      try
      {
        if (null != (function = sourceResolver.Lookup(name, scope, mode)))
          return function;
      }
      catch (Exception _)
      {
      }
    }
    TypedHashtable<string, EvdeFen.Sql.IFunction> serverFunctions = GetResolvedFunctions();
    
    string upperName = name.ToUpper();
    // Scope 1 consults only globalFunctions. Scope 2 consults the resolved server table and, in
    // FullFunction mode, builds a server function for any unknown name instead of falling through.
    if (scope == 1)
    {
      
      if (globalFunctions.ContainsKey(upperName))
        return globalFunctions.GetItem(upperName);
    }
    else if (scope == 2)
    {
      if (serverFunctions.ContainsKey(upperName))
        return serverFunctions.GetItem(upperName);
      
      if (StringUtil.sx("FullFunction", mode))
      {
        
        return CreateServerFunction(name);
      } 
    }
    else if (scope == 0)
    {
      // With scope 0 the mode sets the order: WithoutPrecedence checks global then server, Disable
      // checks global only, and any other mode checks server first. Example: "isnull" becomes
      // "ISNULL", which the static constructor put in globalFunctions, so WithoutPrecedence
      // returns that entry.
      if (StringUtil.sx("WithoutPrecedence", mode))
      {
        if (globalFunctions.ContainsKey(upperName))
          return globalFunctions.GetItem(upperName);
        if (serverFunctions.ContainsKey(upperName))
          return serverFunctions.GetItem(upperName);
      }
      else if (StringUtil.sx("Disable", mode))
      {
        if (globalFunctions.ContainsKey(upperName))
          return globalFunctions.GetItem(upperName);
      }
      else
      {
        if (serverFunctions.ContainsKey(upperName))
          return serverFunctions.GetItem(upperName);
        
        if (globalFunctions.ContainsKey(upperName))
          return globalFunctions.GetItem(upperName);
      } 
    } 
    // The local and registered tables are a fallback, reached only when the branches above return
    // nothing. A local entry hides a registered one of the same name.
    if (localFunctions != null && localFunctions.ContainsKey(upperName))
      function = localFunctions.GetItem(upperName);  
    if (function == null && useRegisteredFunctions && registeredFunctions != null && registeredFunctions.ContainsKey(upperName))
      function = registeredFunctions.GetItem(upperName);  
    if (function != null)
    {
      
      // At scope 1, a server-side function found in these tables is rejected with null.
      if (scope == 1 && function.IsServerSideFunction())
        return null;  
      if (scope == 2 && !function.IsServerSideFunction())
        return function;  
    } 
    return function;
  }
  
  public EvdeFen.Sql.IFunction ResolveFunction(EvdeFen.Sql.SqlFormulaColumn column)
  {
    EvdeFen.Sql.IFunction function = ResolveFormulaFunction(this, session.GetQueryEvaluation(), new EvdeFen.Sql.SqlTable("DummyTableName"), statement != null ? statement.GetColumns() : null, column, resolutionMode);
    return function;
  }
  
  public void Register(EvdeFen.Sql.IFunction function)
  {
    string name = function != null ? function.GetName() : null;
    if (!StringUtil.Xh(name))
    {
      string upperName = name.ToUpper();
      // Lookup at scope 0 searches the session resolver and every table, so a name already known
      // anywhere, built-in or local, throws instead of being registered again.
      if (null != Lookup(name, 0, resolutionMode))
      {
        throw new LogException("Functions", ErrorFactory.W("The function '{0}' already exists.", new object[] {
                name
              }));
      }
      if (registeredFunctions == null)
      {
        registeredFunctions = new TypedHashtable<string, EvdeFen.Sql.IFunction>();
      } 
      registeredFunctions.Put(upperName, function);
    } 
  }
  
  public TypedHashtable<string, EvdeFen.Sql.IFunction> GetResolvedFunctions()
  {
    // The cache is built once per instance and then reused; later option changes or
    // RegisterGlobalFunction calls do not refresh it.
    if (resolvedFunctions == null)
    {
      
      resolvedFunctions = new TypedHashtable<string, EvdeFen.Sql.IFunction>();
      
      string[] names = session.GetStringArrayOption(EvdeFen.Sql.DbOptions.ServerSideFunctions, null);
      for (int index = 0; names != null && index < names.Length; index++)
      {
        
        string upperName = names[index].ToUpper();
        // Duplicate names in the option, compared after upper-casing, keep the first entry. For
        // example, "sum" and "SUM" yield one SUM aggregate.
        if (resolvedFunctions.ContainsKey(upperName))
        {
          continue;
        }
        resolvedFunctions.Put(upperName, CreateServerFunction(upperName));
      }
      
      // Functions from the server-side list filled by RegisterGlobalFunction are added after the
      // option names; null entries are skipped.
      if (serverSideFunctionList != null)
      {
        
        for (int index = 0; index < serverSideFunctionList.CountItems(); index++)
        {
          EvdeFen.Sql.IFunction function = serverSideFunctionList.GetAt(index);
          if (null != function)
          {
            string name = function.GetName();
            if (!StringUtil.Xh(name))
            {
              resolvedFunctions.Put(name.ToUpper(), function);
            }
          } 
        } 
      } 
    } 
    return resolvedFunctions;
  }


  
  public static EvdeFen.Sql.IFunction ResolveFormulaFunction(SqlFunctionResolver resolver, EvdeFen.Sql.IQueryEvaluation evaluation, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlFormulaColumn formula, string mode)
  {
    string name = formula.GetColumnName();

    // Without a table, the FullFunction and UnregisteredFunction paths are allowed only when
    // SupportNoTableQuery is configured. ResolveFunction always passes a placeholder table, so
    // noTable is false there.
    bool supportNoTableQuery = ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportNoTableQuery, false);
    bool noTable = table == null;
    EvdeFen.Sql.IFunction function = null;
    // Disable mode never goes to the server. CAST, CASE, ISNULL and the aggregate names get fresh
    // local instances, and other names go through a scope 1 Lookup.
    if (mode != null && StringUtil2.J(mode, "Disable"))
    {
      function = CreateLocalFunction(resolver, name, noTable); 
    }
    else if ((mode != null && StringUtil2.J(mode, "FullFunction")) && (!noTable || supportNoTableQuery))
    {
      try
      {
        // Lookup failures are ignored here, and a miss is filled with a server function built from
        // the name.
        function = resolver.Lookup(name, 2, null);
      }
      catch (Exception _)
      {
      } 
      if (null == function)
      {
        function = CreateServerFunction(name);
      } 
    }
    else
    {
      // Otherwise the server table is searched when the formula can run remotely, and the global
      // table when it cannot. A null mode also takes this path.
      if (IsResolvedOnServer(resolver, evaluation, table, columns, formula))
      {
        function = resolver.Lookup(name, 2, null);
      }
      else
      {
        function = resolver.Lookup(name, 1, null);
      } 
      if (null == function)
      {
        // Only in UnregisteredFunction mode does an unknown name still yield a generic upper-cased
        // server function.
        if (mode != null && StringUtil2.J(mode, "UnregisteredFunction") && (!noTable || supportNoTableQuery))
        {
          function = new ServerSideFunction(name.ToUpper(), -99, 0, 1000);
        } 
      } 
    }
    return function;
  }
  
  private static bool IsResolvedOnServer(SqlFunctionResolver resolver, EvdeFen.Sql.IQueryEvaluation evaluation, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlFormulaColumn formula)
  {
    string name = formula.GetColumnName();
    EvdeFen.Sql.IFunction function = resolver.Lookup(name, 0, null);
    
    // A known non-server function always stays local, and a server-side aggregate always goes
    // remote. Other cases, including an unknown name, fall through to the checks below.
    if (null != function)
    {
      if (!function.IsServerSideFunction())
        return false;  
      if (function.IsAggregateFunction())
        return true;  
    } 
    RecordList<object> unsupported = null;
    // The query evaluation is asked about a one-table select over the statement's columns. With no
    // table or no columns, this check is skipped and unsupported stays null.
    if (table != null && columns != null)
    {
      EvdeFen.Sql.SqlStatement select = new EvdeFen.Sql.SqlSelectStatement(columns, null, null, null, null, false, table, null, false, null, null, false, null);
      
      unsupported = evaluation.CanExecute(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(select), 1)).GetUnsupportedElements();
    } 
    if (unsupported != null && unsupported.Contains(formula))
    {
      return false;
    }
    if (ReferencesMultipleSources(resolver, formula, unsupported))
      return false; 
    // Each nested formula parameter must qualify on its own, so one local-only argument keeps the
    // whole formula local.
    foreach (EvdeFen.Sql.SqlExpression parameter in formula.GetParameters())
    {
      if (parameter is EvdeFen.Sql.SqlFormulaColumn && !IsResolvedOnServer(resolver, evaluation, table, columns, (EvdeFen.Sql.SqlFormulaColumn)parameter))
        return false;  
    } 
    return true;
  }
  private static bool ReferencesMultipleSources(EvdeFen.Sql.IFunctionResolver resolver, EvdeFen.Sql.SqlFormulaColumn formula, RecordList<object> unsupported)
  {
    // Holds the alias of the first column parameter that has a table; later columns are compared
    // with it.
    string firstAlias = null;
    
    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = formula.GetParameters();
    for (int index = 0; index < parameters.Size(); index++)
    {
      EvdeFen.Sql.SqlExpression parameter = parameters.Get(index);
      if (parameter is EvdeFen.Sql.SqlGeneralColumn)
      {
        EvdeFen.Sql.SqlGeneralColumn column = (EvdeFen.Sql.SqlGeneralColumn)parameter;
        EvdeFen.Sql.SqlTable table = column.GetTable();
        
        EvdeFen.Sql.SqlQueryStatement query = null;
        if (table != null)
        {
          query = table.GetQuery();
          if (firstAlias != null)
          {
            // Example: parameters a.x and b.y give the first alias "a". At b.y the alias differs,
            // so the formula references two sources.
            if (!StringUtil.sx(firstAlias, table.GetAlias()))
            {
              return true;
            }
          }
          else
          {
            firstAlias = table.GetAlias(); } 
        } 
        // A column also counts as mixing sources when its table shares an alias with an
        // unsupported join's table, or when its table's query text equals an unsupported element's
        // text.
        if (unsupported != null)
        {
          for (int position = 0; position < unsupported.CountItems(); position++)
          {
            if (unsupported.GetAt(position) is EvdeFen.Sql.SqlJoin)
            {
              EvdeFen.Sql.SqlJoin join = (EvdeFen.Sql.SqlJoin)unsupported.GetAt(position);
              if (table != null && StringUtil.sx(table.GetAlias(), join.GetTable().GetAlias()))
              {
                return true;
              }
            }
            else if (query != null && query.ToString().Equals(unsupported.GetAt(position).ToString()))
            {
              return true;
            } 
          } 
        } 
      } 
    } 
    return false;
  }
  
  public bool IsServerSideFunction(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlFormulaColumn formula)
  {
    // A positive answer from the session resolver is final. Otherwise the formula is resolved with
    // this instance's mode and statement columns.
    if (sourceResolver != null && sourceResolver.IsServerSideFunction(table, formula))
    {
      return true;
    }
    try
    {
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = this.statement != null ? this.statement.GetColumns() : null;
      EvdeFen.Sql.IFunction function = ResolveFormulaFunction(this, session.GetQueryEvaluation(), table, columns, formula, resolutionMode);
      return function != null && function.IsServerSideFunction();
    }
    catch (Exception _)
    {
      // Any failure during resolution is reported as not server-side instead of being propagated.
      return false;
    } 
  }
  
  private static EvdeFen.Sql.IFunction CreateLocalFunction(EvdeFen.Sql.IFunctionResolver resolver, string name, bool noTable)
  {
    // The aggregate instances receive !noTable, so their constructor argument is true whenever a
    // table is present.
    if (StringUtil2.J(name, "CAST"))
    {
      return new CastFunction();
    }
    if (StringUtil2.J(name, "CASE"))
    {
      return new mw();
    }
    if (StringUtil2.J(name, "ISNULL"))
    {
      return new mg();
    }
    if (StringUtil2.J(name, "COUNT"))
    {
      return new mp(!noTable);
    }
    if (StringUtil2.J(name, "COUNT_BIG"))
    {
      return new mz(!noTable);
    }
    if (StringUtil2.J(name, "SUM"))
    {
      return new kc(!noTable);
    }
    if (StringUtil2.J(name, "AVG"))
    {
      return new kB(!noTable);
    }
    if (StringUtil2.J(name, "MIN"))
    {
      return new kq(!noTable);
    }
    if (StringUtil2.J(name, "MAX"))
    {
      return new kr(!noTable);
    }
    // Other names go through Lookup at scope 1, where a server-side result is turned into null.
    EvdeFen.Sql.IFunction function = resolver.Lookup(name, 1, null);
    return function;
  }
  
  private static EvdeFen.Sql.IFunction CreateServerFunction(string name)
  {
    
    // Known aggregates and the CASE, CAST, EXPR and ISNULL names always yield a fresh instance;
    // nothing here is cached.
    if (StringUtil2.J(name, "SUM"))
    {
      return new ServerSideFunction("SUM", -99, 1, 1, true);
    }
    if (StringUtil2.J(name, "AVG"))
    {
      return new ServerSideFunction("AVG", -99, 1, 1, true);
    }
    if (StringUtil2.J(name, "MIN"))
    {
      return new ServerSideFunction("MIN", -99, 1, 1, true);
    }
    if (StringUtil2.J(name, "MAX"))
    {
      return new ServerSideFunction("MAX", -99, 1, 1, true);
    }
    if (StringUtil2.J(name, "COUNT"))
    {
      return new ServerSideFunction("COUNT", 11, 0, 1, true);
    }
    if (StringUtil2.J(name, "COUNT_BIG"))
    {
      return new ServerSideFunction("COUNT_BIG", 12, 1, 1, true);
    }
    if (StringUtil2.J(name, "COUNT_DISTINCT"))
    {
      return new ServerSideFunction("COUNT_DISTINCT", 11, 1, 1, true);
    }
    if (StringUtil2.J(name, "CASE"))
    {
      return new mw(true);
    }
    if (StringUtil2.J(name, "CAST"))
    {
      return new CastFunction(true);
    }
    if (StringUtil2.J(name, "EXPR"))
    {
      return new ExpressionFunction(true);
    }
    if (StringUtil2.J(name, "ISNULL"))
    {
      return new mg(true);
    }
    // For other names a generic server function is built. It takes its return type from a
    // same-keyed global entry when that entry's type is not -99; otherwise -99 is kept.
    int returnType = -99;
    if (globalFunctions.ContainsKey(name))
    {
      EvdeFen.Sql.IFunction function = globalFunctions.GetItem(name);
      if (function != null && function.GetReturnDataType() != -99)
      {
        returnType = function.GetReturnDataType();
      }
    } 
    return new ServerSideFunction(name, returnType, 0, 255);
  }

  
  /// <summary>
  /// Shared by all instances; filled by the static constructor and by RegisterGlobalFunction.
  /// </summary>
  private static TypedHashtable<string, EvdeFen.Sql.IFunction> globalFunctions = null;
  /// <summary>
  /// Created on the first server-side registration and read when each instance builds
  /// resolvedFunctions.
  /// </summary>
  private static RecordList<EvdeFen.Sql.IFunction> serverSideFunctionList = null;

  private TypedHashtable<string, EvdeFen.Sql.IFunction> resolvedFunctions = null;

  /// <summary>
  /// This table and registeredFunctions may be the same objects held by a parent or a WithStatement
  /// copy, so entries put here can show up in other resolvers.
  /// </summary>
  private TypedHashtable<string, EvdeFen.Sql.IFunction> localFunctions = null;

  private TypedHashtable<string, EvdeFen.Sql.IFunction> registeredFunctions = null;
  
  /// <summary>
  /// Set only through WithStatement; its columns feed the server-capability check.
  /// </summary>
  private EvdeFen.Sql.SqlStatement statement = null;

  private IDataSession session = null;

  private EvdeFen.Sql.IFunctionResolver sourceResolver = null;

  private string resolutionMode = null;
}
}
