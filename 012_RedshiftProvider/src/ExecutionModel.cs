/*
 * Routes SQL work from a connection to a wrapped data access source, deciding per query whether to
 * pass it straight through, expand it, or run it locally. ExecuteQuery sends passthrough,
 * non-select and source-implemented statements to the source, and rewrites an UPDATE with a FROM
 * clause into a select followed by one UPDATE per row. For selects it asks an IQueryEvaluation
 * source how much it can run before falling back to a QueryExecutor. ExecuteSelect parks filters
 * and an estimated table in instance fields that later steps read. Metadata and transaction calls
 * forward to the source through overridable methods, and static fields shared by all instances
 * drive optional console tracing.
 */
using System;
using EvdeFen.Sql;


namespace RedshiftProvider
{
  /// <summary>
  /// Provides base implementation for data wrappers.
  /// </summary>
  internal class ExecutionModel : IDataSource, IDataAccess
  {
    #region Public API

    /// <summary>
    /// Master switch for console tracing; EnterContext and TraceResult return at once while it is
    /// false.
    /// </summary>
    public static bool tracingEnabled = false;
    /// <summary>
    /// Id of the traced context whose rows TraceResult dumps; context ids start at 1, so the
    /// default 0 matches none and no rows are printed.
    /// </summary>
    public static int  expectedContextId = 0;
    /// <summary>
    /// Static initializers run in textual order, so this copies the value tracingEnabled holds at
    /// type initialization (false); setting tracingEnabled later does not change it.
    /// </summary>
    public static bool logUnsupportedElements = tracingEnabled;
    /// <summary>
    /// Stack of open trace contexts, each an object[2] of {header text, context id}, shared by
    /// every instance.
    /// </summary>
    public static ObjectList2<object[]> contextStack = new ObjectList2<object[]>();
    /// <summary>
    /// Counter for trace context ids, incremented before use, so the first context is #1.
    /// </summary>
    static int ctx = 0;
    /// <summary>
    /// Id of the context TraceResult handled last, so the same context is not popped and printed
    /// twice.
    /// </summary>
    static int tce = 0;
    static int instanceNum;
    /// <summary>
    /// Each instance takes the next sequential id (0, 1, 2, ...) from the static counter; it only
    /// appears in trace comments.
    /// </summary>
    int instId = ExecutionModel.instanceNum++;

    private IDataAccess source;
    private IDataConnection connection;
    private SqlTable estimatedTable;
    private IFilterSet filterSet = null;

    /// <summary>
    /// Creates instance of the model and allows to define what data access provider will be used
    /// </summary>
    /// <param name="conn">Connection that model is used for.</param>
    /// <param name="source">Data source instance.</param>
    public ExecutionModel(IDataConnection conn, IDataAccess source) : base()
    {
      // The connection may be null; registerFunctions checks for that and then registers nothing.
      connection = conn;
      this.source = source;
      
      // The source is required: every delegating Read/Write method below forwards to it.
      Assertions.CheckWithMessage(this.source != null, "You should pass data source instance to ExecModel c-tor");
      // A model that is its own source would send GetTables to ReadTables, which calls
      // source.GetTables again, recursing without end.
      Assertions.CheckWithMessage(this.source != this, "When class is inherited, you cannot use "+
        "'this' instance as argument value in c-tor. You should override ExecModel methods instead.");
      
      // if the source is a data source itself, node creation is delegated to it
      useSourceImplementation = source is IDataSource;

      // register internal functions from this assembly
      registerFunctions();
    }

    /// <summary>
    /// Returns IDataConnection instance
    /// </summary>
    /// <returns></returns>
    public IDataConnection GetConnection()
    {
      return connection;
    }

    /// <summary>
    /// Returns the data access of the connection
    /// </summary>
    /// <returns></returns>
    public IDataAccess GetWrappedAccess()
    {
      // Casts the connection to BaseConnection, so a connection of any other type fails here with
      // an InvalidCastException.
      return ((BaseConnection)GetConnection()).GetDataAccess();
    }
    
    public virtual IRowSet CreateNode(
      SqlStatement stmt, SqlTable joinOnTable, JoinType joinType)
    {
      // A union is never delegated, even to an IDataSource source; unions always become a
      // UnionAccessNode built here.
      return needToSetUsingSourceImplementation(stmt) ?
      ((IDataSource) source) 
      .CreateNode(stmt, joinOnTable, joinType) :
      createQueryModelFromSource(stmt, joinOnTable, joinType);
    }

    /// <summary>
    /// Writes the query text at log level 3, and only when the connection provides a logger; with
    /// no logger nothing is recorded.
    /// </summary>
    public void LogQuery(string query)
    {
      IDataConnection c = GetConnection();
      ILogger log = c.GetLogger();
      if (log != null)
        log.Log(3,"", 
          MessageFormatter.P("Executing query: [{0}].", 
          new object[] { query }));
    }

    /// <summary>
    /// Builds the local node: a union statement keeps its statement in a UnionAccessNode, and any
    /// other statement becomes a TableAccessNode bound to the join table and join type.
    /// </summary>
    private IRowSet createQueryModelFromSource(
      SqlStatement stmt, SqlTable joinOnTable, JoinType joinType)
    {
      if (stmt is SqlSelectUnionStatement)
        return new UnionAccessNode(source, this, 
          (SqlSelectUnionStatement)stmt, joinType);

      return new TableAccessNode(source, this, joinOnTable, joinType);
    }

    /// <summary>
    /// Opens a trace context when tracing is on: increments the counter, prints the header and
    /// pushes {header, id} for TraceResult to pop.
    /// </summary>
    public static void EnterContext(string header)
    {
      if (!tracingEnabled) 
        return;
        
      ctx ++;
      Console.Out.WriteLine(string.Format(
        "<< Entering context #{0} [{1}] >>", ctx, header));

      contextStack.Add(new object[2]{header, ctx});
    }

    /// <summary>
    /// Closes the topmost trace context and prints how it ended; rows are dumped only when that
    /// context's id equals expectedContextId.
    /// </summary>
    public static void TraceResult(Exception thrownExc, IResultSet result)
    {
      if (!tracingEnabled)
        return;
        
      // No open context means there is nothing to close, e.g. when tracing was switched on between
      // EnterContext and this call.
      if (contextStack.j() == 0)
        return;

      object[] last = contextStack.cY(contextStack.j()-1);
      // Guards against a second TraceResult for a context already closed, which would otherwise
      // pop an outer context.
      if (tce == ((int)last[1]))
        return;

      tce = (int)last[1];

      contextStack.RemoveAt(contextStack.j() - 1);

      // On failure only the exception is printed; the result may be null here, so no metadata is
      // read.
      if (thrownExc != null) 
      {
        Console.Out.WriteLine(string.Format(
          "<< Exception while getting context #{0} [{1}] " + 
          "result ({2})>>", last[1], last[0], thrownExc));
        return;
      }

      Console.Out.WriteLine(string.Format(
        "<< Getting context #{0} [{1}] result >>", 
            last[1], last[0]));
        
      if (last == null || ((int)last[1]) != ExecutionModel.expectedContextId)
        return;

      ColumnInfo[] meta = result.GetMetadata();

      // Header row: the {0:d5} format pads 0 to "#00000 ", then adds "| name " for each column.
      string m = string.Format("#{0:d5} ", 0);
      for (int i = 0; i < meta.Length; i++)
        m = string.Format("{0}| {1} ", 
          m, 
          meta[i].GetColumnName());

      Console.Out.WriteLine(m);

      try {
        for (int j = 0; result.Next(); j++) 
        { 
          // Data rows are numbered from 1, so the first row prints as "#00001" followed by
          // "|value" for each column.
          m = string.Format("#{0:d5} ", j + 1);
          for (int i = 0; i < meta.Length; i++)
          {
            object v = result.GetValue(i);
            m = string.Format("{0}|{1}",
              m, 
              v == null ? "<NULL>" : v);
          }

          Console.Out.WriteLine(m);
        }    
      } catch (Exception e){
        // Any failure while reading rows is rethrown as a plain Exception that keeps only the
        // original message.
        throw new Exception("[Tracing info] Getting resultset has been " +
        "interrupted by exception: " + e.Message);
      }
    }

    /// <summary>
    /// Executes query using QueryExecutor instance.
    /// </summary>
    /// <param name="query"></param>
    /// <param name="paramList"></param>
    /// <param name="maxRows"></param>
    /// <param name="analysis"></param>
    /// <param name="filters"></param>
    /// <param name="comment"></param>
    /// <returns></returns>
    IResultSet myExecuteQuery(SqlQueryStatement query, 
        QueryParameterCollection paramList, int maxRows, 
        PushdownAnalysis analysis, IFilterSet filters, 
        string comment)
    {
      // The executor is itself the result set: it is run by t, passed to TraceResult and returned
      // to the caller.
      QueryExecutor im = new QueryExecutor(connection, this);
      Exception thrownExc = null;
      try 
      {
        // reserve place in stack, listing the topmost query
        EnterContext(comment);

        // do execution
        im.t(query, paramList, maxRows, 
          analysis, filters, estimatedTable);
      }
      catch (Exception e) 
      {
        thrownExc = e;
        // Saving the exception first lets the finally block report it to TraceResult before it
        // propagates.
        throw e;
      }
      finally 
      {
        // Runs on success and failure alike, so every context opened by EnterContext above is
        // closed.
        TraceResult(thrownExc, im);
      }
      
      return im;
    }

    /// <summary>
    /// Executes an UPDATE with a FROM clause by selecting the affected rows
    /// first and then issuing one UPDATE per selected row.
    /// </summary>
    /// <param name="usql"></param>
    /// <param name="queryParams"></param>
    /// <param name="maxRows"></param>
    /// <returns></returns>
    private IResultSet generateUpdateStatementWithValueSet(
      SqlUpdateStatement usql, QueryParameterCollection queryParams,
      int maxRows)
    {            
      // ut is the updated table, st the FROM tables, us the SET columns, and as_ the select list
      // built from them.
      SqlTable ut = usql.GetTable();
      SqlCollection<SqlTable> st = usql.GetFromClause();
      SqlCollection<SqlColumn> us = usql.GetColumns();
      SqlCollection<SqlColumn> as_ = new SqlCollection<SqlColumn>();

      // every new value becomes a formula column of the select
      foreach (SqlColumn p in us) 
      {
        // Each SET value expression becomes one formula column, so the select computes the new
        // values per row in SET order.
        SqlCollection<SqlExpression> vCpr = new SqlCollection<SqlExpression>();
        vCpr.Add(p.GetValueExpr());
        SqlFormulaColumn scl = new SqlFormulaColumn(
          SqlFormulas.U,
          vCpr);

        // Formula columns come first in as_, so result column i matches SET column i for every i
        // below us.Size().
        as_.Add(scl);
      }
      
      // add the wildcard column of the updated table
      as_.Add(new SqlWildcardColumn(ut));

      // The select reuses the update's criteria, FROM tables and parameter list, so it returns
      // exactly the rows the update would touch.
      SqlSelectStatement precedingSelect = new SqlSelectStatement(
        as_ , null, 
        usql.GetCriteria(), null, null, false,
        st, 
        usql.GetParameterList(), false,
        null, null, true,
        usql.GetDialectProcessor());

      // Runs the select locally with maxRows 0 and the caller's parameters; the per-row updates
      // later use only qpc.
      IResultSet rs = myExecuteQuery(
        precedingSelect, queryParams, 0, new PushdownAnalysis(usql), null, "select for update");

      // rebuild update preserving where with initial values
      SqlTextBuilder vq = new SqlTextBuilder("UPDATE ");

      // 1st: build "UPDATE (...table name...) SET c1=@1, c2=@2,..."
      SqlBuilder b = SqlBuilder.CreateBuilder();
      // The SET clause is built once and reused as the prefix of every per-row update.
      vq.IT(b.BuildTable(ut))
        .IT(" SET ");
      
      // One parameter per result column, named "1", "2", ...; values are overwritten for each row.
      QueryParameterCollection qpc = new QueryParameterCollection();
      ColumnInfo[] cif = rs.GetMetadata();

      // Example with SET a, b over a table with columns x, y: metadata has 4 columns, giving "SET
      // [a]=@1, [b]=@2", while @3 and @4 are reserved for WHERE.
      for (int i=0; i < cif.Length; i++) 
      {
        string param = ""+(i+1);
        QueryParameter p = new QueryParameter(param, 
          cif[i].GetDataType(), null);

        qpc.Add(p);

        // A comma goes before every SET item except the first; columns from index us.Size() on are
        // left for WHERE.
        if (i < us.Size() && i > 0)
          vq.IT(", ");

        if (i < us.Size())
        {
          vq.IT("[")
            .IT(us.Get(i).GetColumnName())
            .IT("]");

          vq.IT("=@").IT(param);
        }
      }

      int totalAffectedRows = 0; 
      // one update for each selected row

      IDataAccess qm = GetWrappedAccess();

      // With no selected rows the loop never runs and the result reports 0 affected rows.
      while (rs.Next())
      {
        // 2nd: add the where conditions built from the original values
        //  ("col IS NULL" instead of "col=NULL")
        SqlTextBuilder q = new SqlTextBuilder().IT(vq).IT(" WHERE ");

        // where conditions of the resulting statement.
        for (int i = 0; i < cif.Length; i++)
        {
          // Every parameter gets this row's value, including the computed new values for the SET
          // columns.
          QueryParameter x = qpc.Get(i);
          object v = rs.GetValue(i);
          x.SetValue(v);

          // SET columns only supply values; WHERE is built from the wildcard columns that follow
          // them.
          if (i < us.Size())
            continue;

          // The first WHERE column (index us.Size()) gets no AND; each later one is joined with "
          // AND ". In the example: "WHERE [x]=@3 AND [y]=@4".
          if (i > us.Size())
            q.IT(" AND ");

          q.IT("[")
            .IT(cif[i].GetColumnName())
            .IT("]");

          // A null original value is matched with IS NULL, since "col=NULL" matches no row; its
          // parameter is then set but unused.
          if (v == null)
            q.IT(" IS NULL");
          else
            q.IT("=@").IT(x.GetName());
        }

        LogQuery(q.ToString());

        // Each row's update text is parsed anew and run through the connection's data access with
        // the shared parameter collection.
        IResultSet partialRs = qm.ExecuteQuery(
          new SQLQuery(SqlParser.Parse(q.ToString()), 1),
          qpc, maxRows);

        // Rows affected by each per-row update are summed into the single count returned.
        totalAffectedRows += partialRs.GetRowsAffected();
      }

      return new AffectedRowsResult(totalAffectedRows);
    }

    public virtual IResultSet ExecuteSelect(SqlQueryStatement query,
      QueryParameterCollection paramList, int maxRows, 
      IFilterSet filters, SqlTable table)
    {
      // Only plain or union selects are accepted; anything else fails with the statement rebuilt
      // as text.
      if (!StatementKinds.IsSelectStatement(query))
        throw new Exception("Provider doesn't support query: " + 
          SqlBuilder.CreateBuilder().Build(query));

      IDataAccess qm = GetWrappedAccess();

      // These fields carry the filters and estimated table to ExecuteQuery and myExecuteQuery for
      // the length of this call.
      filterSet = filters;
      estimatedTable = table;

      try
      {
        if (tracingEnabled)
          Console.Out.WriteLine(
            "*** Executing via IDataAccess chain top entry *** " + query);

        LogQuery(query.ToString());

        SqlParser parser = new SqlParser(query);
        // A result that can be produced without running the query is returned directly, skipping
        // the data access chain.
        IResultSet simpleResult = StatementBuilder2.TryGetSimpleResult(parser);
        if (simpleResult != null)
          return simpleResult;

        // Otherwise the parsed query goes through the connection's data access chain.
        return qm.ExecuteQuery(new SQLQuery(parser, 1), paramList, maxRows);
      }
      finally
      {
        // Cleared on every exit, so filters and table never leak into a later, unrelated query.
        filterSet = null;
        estimatedTable = null;
      }
    }

    /// <summary>
    /// Inherited from ISource.
    /// </summary>
    public virtual void Connect()
    {
      // The source connects first; the connection is passed to Logger.y afterwards.
      source.Connect();
      Logger.y(connection);
    }

    /// <summary>
    /// Inherited from ISource.
    /// </summary>
    public virtual void Disconnect()
    {
      source.Disconnect();
    }

    /// <summary>
    /// Returns next ISource in the chain.
    /// </summary>
    /// <returns></returns>
    public virtual IDataAccess GetNext()
    {
      // The model's next link is always the source given to the constructor.
      return source;
    }

    /// <summary>
    /// Chooses an execution path for one query: passthrough, source, UPDATE expansion, full or
    /// partial pushdown, or local execution.
    /// </summary>
    public IResultSet ExecuteQuery(SQLQuery query, 
      QueryParameterCollection paramList, int maxRows)
    {
      bool passthrough;
      // A DataConnection supplies its own passthrough flag; other connections are read from the
      // "QueryPassthrough" property via StringHelper.uE.
      if (connection is DataConnection)
        passthrough = ((DataConnection)connection).IsQueryPassthrough();
      else
        passthrough = StringHelper.uE(
          connection.GetConnectionProperty("QueryPassthrough"), false);

      // In passthrough mode the source gets the query unchanged, before any filters are consumed.
      if (passthrough)
        return source.ExecuteQuery(query, paramList, maxRows);

      // Filters stored by ExecuteSelect are taken and cleared here, so only the first query after
      // it sees them.
      IFilterSet filters = filterSet;
      filterSet = null;

      // Non-select statements, and statements the source implements itself, skip pushdown analysis
      // and go to the source.
      if (!StatementKinds.IsSelectQuery(query) || 
          needToSetUsingSourceImplementation(query.GetQuery().GetStatement()))
      {
        if (source == null)
          throw new Exception("Provider doesn't support query: " + 
            query.GetQuery().GetOriginal());

        SqlStatement stmt = query.GetQuery().GetStatement();
        // Only an UPDATE with a non-empty FROM clause is expanded; one without FROM goes to the
        // source as is.
        if (stmt is SqlUpdateStatement)
        {
          SqlUpdateStatement update = (SqlUpdateStatement)stmt;
          SqlCollection<SqlTable> from = update.GetFromClause();
          if (from != null && from.Size() > 0)
            return generateUpdateStatementWithValueSet(
              update, paramList, maxRows);
        }

        return source.ExecuteQuery(query, paramList, maxRows);
      }

      // comment stays null when tracing is off and becomes the trace context header otherwise.
      string comment = null;
      if (tracingEnabled)
      {
        comment = "Execmodel(" + instId + " instance).executeQuery()";
        Console.Out.WriteLine(comment + " -> " + 
          query.GetQuery().GetStatement());
      }

      SqlQueryStatement select = query.GetQuery().GetSelect();
      // No select means parsing failed; the recorded parse exception is rethrown, or a generic one
      // if none was kept.
      if (select == null)
      {
        Exception parseError = query.GetQuery().failedParseException;
        if (parseError == null)
          parseError = new Exception("Wrong query object");
        throw parseError;
      }

      PushdownAnalysis analysis = new PushdownAnalysis(select);

      // Source evaluation runs only when no filters came from ExecuteSelect and the source can
      // evaluate queries.
      if (filters == null && source is IQueryEvaluation)
      {
        long started = SystemHelper.GetUnixTimeMillis();
        IQueryEvaluationResult evaluation = 
          ((IQueryEvaluation)source).CanExecute(query);
        ResultInfo info = evaluation.GetResultInfo();

        if (tracingEnabled)
        {
          string elapsed = string.Format(" (evaluated in {0} msec)", 
            SystemHelper.GetUnixTimeMillis() - started);
          Console.Out.WriteLine("Evaluation result -> " + info + elapsed);
        }

        // Complete runs the whole query on the source; Partial and None feed the evaluation into
        // the analysis with flag false or true.
        switch (info)
        {
          case ResultInfo.Complete:
            IResultSet result = null;
            Exception thrownExc = null;
            try
            {
              EnterContext("Execmodel bypassed");
              // The source's result is returned unchanged, bypassing local execution, inside a
              // traced context.
              result = source.ExecuteQuery(query, paramList, maxRows);
            }
            catch (Exception e)
            {
              thrownExc = e;
              throw e;
            }
            finally
            {
              // result is still null if the source threw; TraceResult then prints only the
              // exception.
              TraceResult(thrownExc, result);
            }
            return result;

          case ResultInfo.Partial:
            analysis.Analyze(evaluation, false);
            break;

          case ResultInfo.None:
          default:
            analysis.Analyze(evaluation, true);
            break;
        }

        if (logUnsupportedElements)
          printUnsupportedElements(evaluation.GetUnsupportedElements());

        // A non-null pushed result means the analysis could serve the query itself; null falls
        // through to local execution.
        IResultSet pushed = analysis.CreateResultSet(
          select, paramList, maxRows, this, connection);
        if (pushed != null)
          return pushed;
      }

      // Local execution through QueryExecutor also runs when evaluation was skipped, with the
      // analysis built from the select.
      return myExecuteQuery(select, paramList, maxRows, 
        analysis, filters, comment);
    }
    #endregion


    #region Protected API

    /// <summary>
    /// Tells whether the statement is handled by the source's own implementation.
    /// </summary>
    /// <param name="sq"></param>
    /// <returns></returns>
    private bool needToSetUsingSourceImplementation(SqlStatement sq)
    {
      // True only for a source that is an IDataSource and a statement that is not a union.
      return useSourceImplementation && !(sq is SqlSelectUnionStatement);
    }

    /// <summary>
    /// Set once in the constructor from whether the source is also an IDataSource.
    /// </summary>
    private bool useSourceImplementation;

    #endregion // Protected API

    #region Core Delegators

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    /// <returns></returns>
    protected virtual DbOption ReadDbOption()      
    { 
      // Each protected Read/Write method checks the source, then forwards to it; subclasses
      // override them to change behavior.
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onGetDbOption");
      return this.source.GetDbOption(); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    /// <returns></returns>
    protected virtual bool ReadAutoCommit() 
    { 
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onGetAutoCommit");
      return this.source.GetAutoCommit(); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    /// <param name="autoCommit"></param>
    protected virtual void WriteAutoCommit(bool autoCommit) 
    { 
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onSetAutoCommit");
      this.source.SetAutoCommit(autoCommit); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    protected virtual void StartTransaction() 
    { 
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onBeginTransaction");
      this.source.BeginTransaction(); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    protected virtual void DoCommit() 
    { 
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onCommitTransaction");
      this.source.CommitTransaction(); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    protected virtual void DoRollback() 
    { 
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onRollbackTransaction");
      this.source.RollbackTransaction(); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    /// <returns></returns>
    protected virtual int ReadIsolationLevel() 
    { 
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onGetIsolationLevel");
      return this.source.GetIsolationLevel(); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    /// <param name="isolationLevel"></param>
    protected virtual void WriteIsolationLevel(int isolationLevel) 
    { 
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onSetIsolationLevel");
      this.source.SetIsolationLevel (isolationLevel); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    /// <param name="catalog"></param>
    /// <param name="schema"></param>
    /// <param name="table"></param>
    /// <returns></returns>
    protected virtual TableInfo[] ReadTables(
      string catalog, string schema, string table) 
    { 
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onGetTables");
      return this.source.GetTables (catalog, schema, table); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    /// <param name="catalog"></param>
    /// <param name="schema"></param>
    /// <param name="table"></param>
    /// <returns></returns>
    protected virtual ColumnInfo[] ReadColumns(string catalog, 
      string schema, string table)
    { 
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onGetColumns");
      return this.source.GetColumns (catalog, schema, table); 
    }

    /// <summary>
    /// Unlike its neighbors this method is not virtual, so GetIndexes always forwards to the
    /// source.
    /// </summary>
    protected IndexInfo[] ReadIndexes(
      string catalog, string schema, string table)
    {
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onGetIndexes");
      return this.source.GetIndexes(catalog, schema, table); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    /// <param name="catalog"></param>
    /// <param name="schema"></param>
    /// <param name="procedure"></param>
    /// <returns></returns>
    protected virtual SpInfo[] ReadProcedures(
      string catalog, string schema, string procedure)
    {
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onGetProcedures");
      return this.source.GetProcedures (catalog, schema, procedure); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    /// <param name="catalog"></param>
    /// <param name="schema"></param>
    /// <param name="procedure"></param>
    /// <returns></returns>
    protected virtual SpParameterInfo[] ReadProcedureParameters(
      string catalog, string schema, string procedure )
    { 
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onGetProcedureParameters");
      return this.source.GetProcedureParameters (
        catalog, schema, procedure); 
    }

    /// <summary>
    /// Overridable by subclasses
    /// </summary>
    /// <param name="catalog"></param>
    /// <param name="schema"></param>
    /// <param name="view"></param>
    /// <returns></returns>
    public virtual TableInfo[] ReadViews(string catalog, string schema, 
      string view)
    {
      Assertions.CheckWithMessage(this.source != null, 
        "You should override the method: onGetViews");
      return this.source.GetViews(catalog, schema, view);
    }

    /// <summary>
    /// Returns a list of available catalogs.
    /// </summary>
    /// <returns></returns>
    public virtual string[] ReadCatalogs()
    {
      // Unlike the methods above, this one and the two below call the source without the
      // assertion.
      return this.source.GetCatalogs();
    }

    /// <summary>
    /// Returns a list of available schemas for a given database.
    /// </summary>
    /// <param name="catalog">The database catalog name.</param>
    /// <returns></returns>
    public virtual SchemaInfo[] ReadSchemas(string catalog)
    {
      return this.source.GetSchemas(catalog);
    }

    /// <summary>
    /// Tests the connection of the source.
    /// </summary>
    public virtual void CheckConnection()
    {
      this.source.TestConnection();
    }

    #endregion // Core Delegators


    /// <summary>
    /// IDataAccess implementations
    /// </summary>
    /// <param name="query"></param>
    /// <returns></returns>
    public IResultSet PrepareQuery(SQLQuery query) { return null; }

    /// <summary>
    /// The public IDataAccess members route through the protected methods above, so an override
    /// there also changes these entry points.
    /// </summary>
    public DbOption GetDbOption() { return ReadDbOption  (); }

    public TableInfo[] GetViews(string catalog, string schema, string view)
    {
      return ReadViews(catalog, schema, view);
    }
    
    public string[] GetCatalogs() { return ReadCatalogs(); }
    public SchemaInfo[] GetSchemas(string catalog) 
    { return ReadSchemas(catalog);} 

    public void TestConnection() { CheckConnection(); }

    public bool GetAutoCommit() { return ReadAutoCommit (); }

    public void SetAutoCommit (bool autoCommit) 
    { WriteAutoCommit (autoCommit); }

    public void BeginTransaction() { StartTransaction (); }

    public void CommitTransaction() { DoCommit (); }

    public void RollbackTransaction() { DoRollback (); }

    public int GetIsolationLevel() { return ReadIsolationLevel (); }

    public void SetIsolationLevel(int isolationLevel) 
    { WriteIsolationLevel (isolationLevel); }

    public void Reset() {}

    public TableInfo[] GetTables(string catalog, string schema, string table)
    { 
      return ReadTables(catalog, schema, table); 
    }

    public ColumnInfo[] GetColumns(
      string catalog, string schema, string table)
    { 
      return ReadColumns(catalog, schema, table);
    }

    public IndexInfo[] GetIndexes(
      string catalog, string schema, string table)
    { 
      return ReadIndexes(catalog, schema, table);
    }

    public SpInfo[] GetProcedures(
      string catalog, string schema, string procedure)
    {
      return ReadProcedures(catalog, schema, procedure);
    }

    public SpParameterInfo[]
    GetProcedureParameters(
      string catalog, string schema, string procedure)
    {
      return ReadProcedureParameters(catalog, schema, procedure);
    }

    #region Private methods

    /// <summary>
    /// Writes the elements the source could not execute to the console.
    /// </summary>
    private void printUnsupportedElements(ObjectList2<object> elements)
    {
      if (elements == null)
        return;

      // The enumerator is disposed in the finally block even when writing an element throws.
      ListEnumerator<object> it = elements.K();
      try
      {
        while (it.MoveNext())
        {
          object element = it.Current;
          string text = "not supported: ";

          // Criteria print their operator, columns and tables their names; an element equal to
          // ClassicEvaluation.U marks a partial WHERE; anything else uses ToString.
          if (element is SqlCriteria)
            text = text + " operator " + 
              ((SqlCriteria)element).GetOperatorAsString();
          else if (element is SqlColumn)
            text += ((SqlColumn)element).GetColumnName();
          else if (element is SqlTable)
            text += ((SqlTable)element).GetName();
          else if (element == ClassicEvaluation.U)
            text += " WHERE (partial only)";
          else
            text = text + element;

          Console.Out.WriteLine(text);
        }
      }
      finally
      {
        if (it != null)
          ((IDisposable)it).Dispose();
      }
    }

    /// <summary>
    /// Registers functions.
    /// </summary>
    private void registerFunctions()
    {
      // With no connection there is nothing to register the functions on.
      if (connection == null)
        return;

      // Registers eleven function objects on the connection when the model is constructed.
      connection.RegisterFunction(new RegisteredFunction01());
      connection.RegisterFunction(new RegisteredFunction02());
      connection.RegisterFunction(new RegisteredFunction03());
      connection.RegisterFunction(new RegisteredFunction04());
      connection.RegisterFunction(new RegisteredFunction05());
      connection.RegisterFunction(new RegisteredFunction06());
      connection.RegisterFunction(new RegisteredFunction07());
      connection.RegisterFunction(new RegisteredFunction08());
      connection.RegisterFunction(new RegisteredFunction09());
      connection.RegisterFunction(new RegisteredFunction10());
      connection.RegisterFunction(new RegisteredFunction11());
    }

    #endregion // Private methods

    private sealed class StatementKinds
    {
      public static bool IsSelectQuery(SQLQuery query)
      {
        // Decides from the statement type the parsed query reports, not from the statement
        // object's class.
        return query.GetQuery().GetStatementType() == StatementType.SELECT;
      }

      public static bool IsSelectStatement(SqlStatement stmt)
      {
        // Plain and union selects both count as selects here.
        return stmt is SqlSelectStatement || stmt is SqlSelectUnionStatement;
      }
    }
  }
}
