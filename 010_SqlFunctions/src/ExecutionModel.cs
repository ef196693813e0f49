/*
 * Sits in a chain of data-access layers and decides, for each statement, whether to hand it to the
 * next layer whole or run it here. ExecuteQuery honours passthrough and sends statements it does
 * not handle to the next layer, rewriting an UPDATE with a FROM clause into per-row updates. For
 * SELECTs it asks a query evaluator how much the next layer supports. It then sends the query on
 * whole, builds a result through a QueryTranslator, or runs a cursor. Metadata and transaction
 * calls pass through overridable hooks that forward to the next layer. Static tracing state keeps
 * a stack of nested contexts and prints results to the console.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using EvdeFen.Sql.Util;
using System.Linq;

namespace SqlFunctions
{
  internal class ExecutionModel : ExecutionContext, IDataAccess
  {
    /// <summary>
    /// Next layer in the chain; the constructor asserts it is non-null and not this instance, and
    /// the forwarding methods rely on it.
    /// </summary>
    private IDataAccess next;
    private IDataSession session;
    /// <summary>
    /// Computed once in the constructor; CanDelegate uses it to pass joins and SELECTs straight to
    /// a next layer that is itself an ExecutionContext.
    /// </summary>
    private bool nextIsExecutionContext;

    private ExecutionSettings settings;
    /// <summary>
    /// Shared with every join stage built here; CancelQuery signals it and ExecuteQuery resets it
    /// before each decomposed SELECT.
    /// </summary>
    private InterruptFlag interruptFlag = new InterruptFlag();

    public static bool DebugFlag = false;
    public static bool TracingEnabled = false;
    public static int RootContextId = 0;
    /// <summary>
    /// Copied from TracingEnabled when the type is initialized, so later changes to TracingEnabled
    /// do not change it.
    /// </summary>
    public static bool TraceUnsupported = TracingEnabled;

    /// <summary>
    /// Hand-off slot: ExecutionModel stores a cache here in ExecuteWithChain, and the next
    /// ExecuteQuery on this instance takes it and clears it at once, so a cache serves at most one
    /// query.
    /// </summary>
    private ValueCache pendingCache = null;

    /// <summary>
    /// Set only while ExecuteWithChain's call runs; ExecuteWithCursor passes it on to the cursor.
    /// </summary>
    private SqlTable currentTable;

    /// <summary>
    /// Numbers instances in creation order for the trace prefix.
    /// </summary>
    private int instanceId = instanceCounter++;
    private static int instanceCounter;

    /// <summary>
    /// Stack of open trace contexts, each a two-element array {name, context id}; EnterTraceContext
    /// pushes and TraceResult pops.
    /// </summary>
    public static RecordList<Object[]> TraceContexts = new RecordList<Object[]>();
    private static int contextCounter = 0;
    /// <summary>
    /// Id of the context TraceResult last popped; a second report for the same id is ignored.
    /// </summary>
    private static int lastReportedContext = 0;

    public ExecutionModel(IDataConnection d, IDataAccess f) : this(d, f, ExecutionSettings.Default)
    {
    }

    /// <summary>
    /// settings must be assigned before InitializePageSize, which writes the page size into it;
    /// with the two-argument constructor that object is the static ExecutionSettings.Default,
    /// shared by every model built that way.
    /// </summary>
    public ExecutionModel(IDataConnection d, IDataAccess f, ExecutionSettings i)
    {
      // A non-null d that is not an IDataSession makes this cast throw.
      session = (IDataSession) d;
      next = f;
      Assertions.AssertWithMessage(next != null, "You should pass data source instance to ExecModel c-tor");
      Assertions.AssertWithMessage((next != this), "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");
      nextIsExecutionContext = (next is ExecutionContext);
      RegisterAggregateFunctions();
      settings = i;
      InitializePageSize();
    }

    public IDataSession GetConnectionHandle()
    {
      IDataSession d = session;
      return d;
    }

    /// <summary>
    /// Prefers the next layer when it can evaluate queries itself, otherwise uses the session's
    /// evaluator.
    /// </summary>
    public IQueryEvaluation GetQueryEvaluator()
    {
      IQueryEvaluation d;
      bool f = !(next is IQueryEvaluation);
      if (!f)
      {
        d = (IQueryEvaluation) next;
      }
      else
      {
        d = GetConnectionHandle().GetQueryEvaluation();
      }

      return d;
    }

    public ExecutionSettings GetSettings()
    {
      ExecutionSettings d = settings;
      return d;
    }

    public IDataAccess GetAccessProvider()
    {
      IDataAccess d = GetConnectionHandle().GetDataAccess();
      return d;
    }

    /// <summary>
    /// The wrapper keeps the connection and statement id of d but carries the query built from f.
    /// </summary>
    public IDataStatement WrapStatement(IDataStatement d, SqlParser f)
    {
      IDataStatement i = new QueryStatementWrapper(d, new SQLQuery(f, 1));
      return i;
    }


    /// <summary>
    /// Delegates when CanDelegate allows it, that is when next is an ExecutionContext and d is not
    /// a UNION; otherwise the join stage is built here.
    /// </summary>
    public virtual IJoinStage CreateJoinedStatement(SqlStatement d, SqlTable f, JoinType i)
    {
      IJoinStage j = this.CanDelegate(d) ? ((ExecutionContext) next).CreateJoinedStatement(d, f, i) : CreateJoinStage(d, f, i);
      return j;
    }

    /// <summary>
    /// Writes nothing unless the session has a logger; uses the original query text, falling back
    /// to the parsed statement's text when that is null.
    /// </summary>
    public void LogExecutingQuery(IDataStatement d)
    {
      IDataSession f = GetConnectionHandle();
      ILogger i = f.GetLogger();
      bool j = (i != null);
      if (j)
      {
        string k = d.GetQuery().GetQuery().GetOriginal();
        if (k == null)
        {
          k = d.GetQuery().GetQuery().GetStatement().ToString();
        }

        string m = f.GetConnectionProperty("_userconnection");
        string t = LogMessages.Format("Executing query: [{0}]", k);
        i.Log(LogMessageType.ConnectionMessage, "", "[{0}|Q-Id]\t[{2}|{3}] {1}", m, t, "EXEC", "Normlz");
      }
    }

    /// <summary>
    /// Picks the maximum page size from the PageSizeValueSource option: "Fixed" reads FixedPageSize
    /// and "ConnectionString" reads the PageSize property, each multiplied by five, while any other
    /// value reads SQLEngineCacheSize as is. For Fixed with FixedPageSize 1000, j is 5000, which
    /// SetMaxPageSize stores; with 40000 it is 200000, which SetMaxPageSize ignores.
    /// </summary>
    private void InitializePageSize()
    {
      string d = "Other";
      d = session.GetStringOption(DbOptions.PageSizeValueSource, d);
      int f = -1;
      int i, j;
      // k marks the multiplied sources, the only ones that throw on a non-positive result; a
      // missing or unparsable value there leaves i at -1, so j is -5 and the check below throws.
      bool k = true;
      bool ab = !TextUtil.EqualsIgnoreCase(d, "Fixed");
      if (!ab)
      {
        i = session.GetIntOption(DbOptions.FixedPageSize, f);
        j = 5 * i;
      }
      else
      {
        ab = !TextUtil.EqualsIgnoreCase(d, "ConnectionString");
        if (!ab)
        {
          i = f;
          string t = session.GetConnectionProperty("PageSize");
          ab = t == null;
          if (!ab)
          {
            try
            {
              i = int.Parse(t);
            }
            catch (Exception w)
            {
              ab = !StatementContext.IsLoggingEnabled();
              if (!ab)
              {
                StatementContext.WriteLog(@"Wrong connection property 'PageSize' value: " + t + @"[" + w.Message + @"]", 2);
              }
            }
          }
          else
          {
            ab = !StatementContext.IsLoggingEnabled();
            if (!ab)
            {
              StatementContext.WriteLog("Connection property 'PageSize' is not initialized", 2);
            }
          }

          j = 5 * i;
        }
        else
        {
          // A missing or unparsable cache size stays -1; since k is false nothing is thrown and
          // SetMaxPageSize ignores the value.
          int z = -1;
          k = false;
          string aa = session.GetConnectionProperty("SQLEngineCacheSize");
          ab = aa == null;
          if (!ab)
          {
            try
            {
              z = int.Parse(aa);
            }
            catch (Exception w)
            {
              ab = !StatementContext.IsLoggingEnabled();
              if (!ab)
              {
                StatementContext.WriteLog(@"Wrong connection property 'SQLEngineCacheSize' (default value will be used): " +
                      aa + @"[" + w.Message + @"]", 2);
              }
            }
          }

          j = z;
        }
      }

      ab = !(j <= 0 && k);
      if (!ab)
      {
        throw new Exception(@"Page size is either wrong or not assigned.");
      }

      settings.SetMaxPageSize(j);
    }

    /// <summary>
    /// UNION statements get a UnionResultSet and everything else a PushdownJoinReader; both read
    /// through next, call back into this model and share its interrupt flag.
    /// </summary>
    private IJoinStage CreateJoinStage(SqlStatement d, SqlTable f, JoinType i)
    {
      IJoinStage j;
      bool t = d is SqlSelectUnionStatement;
      if (!t)
      {
        PushdownJoinReader k = new PushdownJoinReader(next, this, f, i, this.interruptFlag);
        j = k;
      }
      else
      {
        SqlSelectUnionStatement j1 = (SqlSelectUnionStatement) d;
        UnionResultSet k = new UnionResultSet(next, this, j1, i, this.interruptFlag);
        j = k;
      }

      return j;
    }

    /// <summary>
    /// Does nothing unless TracingEnabled; each call takes a new id from contextCounter and pushes
    /// {name, id} for TraceResult to pop.
    /// </summary>
    public static void EnterTraceContext(string d)
    {
      bool f = ExecutionModel.TracingEnabled;
      if (!f)
      {
      }
      else
      {
        ++ExecutionModel.contextCounter;
        Console.Out.WriteLine(string.Format("<< Entering context #{0} [{1}] >>", ExecutionModel.contextCounter, d));
        RecordList<Object[]> j = ExecutionModel.TraceContexts;
        object[] i = new object[2];
        i[0] = d;
        i[1] = ExecutionModel.contextCounter;
        j.Add(i);
      }
    }

    /// <summary>
    /// Names this instance and the innermost open context, or "[First entry]" when none is open;
    /// ends with a newline and tab so the traced statement prints indented.
    /// </summary>
    private string GetTracePrefix()
    {
      string d = "Execmodel(" + this.instanceId.ToString() + @" instance) " +
                 ((ExecutionModel.TraceContexts.CountItems() == 0)
                   ? "[First entry]"
                   : " loop in [Context #" + ((int) ExecutionModel.TraceContexts.GetAt(ExecutionModel.TraceContexts.CountItems() - 1)[1]).ToString() + @"]") +
                 @" -> " + '\n' + '\t';
      return d;
    }

    /// <summary>
    /// Prefixes the message with the innermost open context id when one exists.
    /// </summary>
    public static void TraceMessage(string d)
    {
      bool f = ExecutionModel.TracingEnabled;
      if (!f)
      {
      }
      else
      {
        string f1 = (ExecutionModel.TraceContexts.CountItems() == 0)
          ? ""
          : "[Current context #" + ((int) ExecutionModel.TraceContexts.GetAt(ExecutionModel.TraceContexts.CountItems() - 1)[1]).ToString() + "] ";

        Console.Out.WriteLine(string.Concat((object) f1, (object) d));
      }
    }

    /// <summary>
    /// Closes the innermost trace context by popping it, then prints either the exception or a
    /// result header; returns early when tracing is off, no context is open, or that context's id
    /// was already reported.
    /// </summary>
    public static void TraceResult(Exception d, IResultSet f)
    {
      bool ab = ExecutionModel.TracingEnabled;
      if (!ab)
      {
        return;
      }

      ab = !(ExecutionModel.TraceContexts.CountItems() == 0);
      if (!ab)
      {
        return;
      }

      object[] i = ExecutionModel.TraceContexts.GetAt(ExecutionModel.TraceContexts.CountItems() - 1);
      ab = !(ExecutionModel.lastReportedContext == (int) i[1]);
      if (!ab)
      {
        return;
      }

      ExecutionModel.lastReportedContext = (int) i[1];
      ExecutionModel.TraceContexts.RemoveAt(ExecutionModel.TraceContexts.CountItems() - 1);
      ab = d != null;
      if (!ab)
      {
        Console.Out.WriteLine(string.Format("<< Getting result of context #{0} [{1}] >> " + '\n' + '\t', i[1], i[0]));
        // Only the context whose id equals RootContextId gets its rows dumped; the loop below
        // reads f with Next to its end, numbering rows from 00001 and printing null as <NULL>.
        if (i == null || (int) i[1] != ExecutionModel.RootContextId)
        {
          return;
        }

        ColumnInfo[] j = f.GetMetadata();
        string k = string.Format("#{0:d5} ", 0);
        int t = 0;
        while (t < j.Length)
        {
          k = string.Format("{0}| {1} ", (object) k, (object) j[t].GetColumnName());
          ++t;
        }

        Console.Out.WriteLine(k);
        try
        {
          int w = 0;
          while (f.Next())
          {
            k = string.Format("#{0:d5} ", w = w + 1);
            t = 0;
            while (t < j.Length)
            {
              object z = f.GetValue(t);
              k = string.Format("{0}|{1}", (object) k, z == null ? "<NULL>" : z);
              ++t;
            }

            Console.Out.WriteLine(k);
          }
        }
        catch (Exception aa)
        {
          // A failure while dumping is rethrown as a new exception that keeps only the message.
          throw new Exception("[Tracing info] Getting resultset has been interrupted by exception: " +
                              aa.Message);
        }
      }
      else
      {
        Console.Out.WriteLine(string.Format("<< Exception while getting result of context #{0} [{1}] ({2})>> " + '\n' + '\t', i[1], i[0], d));
      }
    }

    /// <summary>
    /// Runs the translated query through a CursorResultSet inside its own trace context; the
    /// finally closes that context with the caught exception or the cursor, and the exception is
    /// rethrown unchanged.
    /// </summary>
    private IResultSet ExecuteWithCursor(IDataStatement d, QueryParameterCollection f, int i, QueryTranslator j, ValueCache k, string t)
    {
      CursorResultSet w = new CursorResultSet(session, this);
      Exception z = null;
      try
      {
        ExecutionModel.EnterTraceContext(t);
        w.Execute(d, f, i, j, k, this.currentTable);
      }
      catch (Exception aa)
      {
        z = aa;
        throw;
      }
      finally
      {
        ExecutionModel.TraceResult(z, w);
      }

      IResultSet ab = (IResultSet) w;
      return ab;
    }

    /// <summary>
    /// Runs an UPDATE with a FROM clause as one SELECT plus one UPDATE per selected row. Every SET
    /// value must be a plain column, else it throws. The SELECT lists those value columns and then
    /// every column of the target table, under the UPDATE's criteria, tables and parameters.
    /// </summary>
    private IResultSet ExecuteUpdateWithJoin(IDataStatement d, SqlUpdateStatement f, QueryParameterCollection i, int j)
    {
      SqlTable k = f.GetTable();
      SqlCollection<SqlTable> t = f.GetFromClause();
      SqlCollection<SqlColumn> w = f.GetColumns();
      SqlCollection<SqlColumn> z = new SqlCollection<SqlColumn>();
      SqlCollectionEnum<SqlColumn> bd = w.GetEnumerator();
      bool be;
      try
      {
        while (bd.MoveNext())
        {
          SqlColumn aa = bd.Current;
          be = aa.GetValueExpr() is SqlColumn;
          if (!be)
          {
            throw new Exception("Expression cannot be assigned in UPDATE statement");
          }

          z.Add((SqlColumn) aa.GetValueExpr());
        }
      }
      finally
      {
        if (bd != null)
        {
          ((IDisposable) bd).Dispose();
        }
      }

      z.Add(new SqlWildcardColumn(k));
      SqlSelectStatement ab = new SqlSelectStatement(f.GetDialectProcessor());
      ab.SetColumns(z);
      ab.SetCriteria(f.GetCriteria());
      ab.SetTables(t);
      ab.SetParameterList(f.GetParameterList());
      IDataStatement ad = WrapStatement(d, new SqlParser(ab));
      IResultSet af = GetAccessProvider().ExecuteQuery(ad, i, 0);
      // Parameters are named by one-based position: with two SET columns x, y and a target table
      // with columns a, b, c, the text is UPDATE t SET [x]=@1, [y]=@2, and parameters 1 to 5 take
      // the metadata types.
      SqlTextBuilder ag = new SqlTextBuilder("UPDATE ");
      SqlBuilder ah = SqlBuilder.CreateBuilder();
      ag.Ym(ah.BuildTable(k)).Ym(" SET ");
      QueryParameterCollection ai = new QueryParameterCollection();
      ColumnInfo[] aj = af.GetMetadata();
      int ak = 0;
      while (ak < aj.Length)
      {
        string am = (ak + 1).ToString();
        QueryParameter an = new QueryParameter(am, aj[ak].GetDataType(), null);
        ai.Add(an);
        be = (ak >= w.Size());
        if (!be)
        {
          be = (ak <= 0);
          if (!be)
          {
            ag.Ym(", ");
          }

          ag.Ym("[").Ym(w.Get(ak).GetColumnName()).Ym("]");
          ag.Ym("=@").Ym(am);
        }

        ++ak;
      }

      // For each row the same parameters get that row's values and the WHERE matches the target
      // table's columns. In the example that gives WHERE [a]=@3 AND [b]=@4 AND [c]=@5, with IS
      // NULL in place of a null value; rows affected are summed.
      int ao = 0;
      IDataAccess ar = GetAccessProvider();
      while (af.Next())
      {
        SqlTextBuilder at = new SqlTextBuilder().Ym(ag).Ym(" WHERE ");
        ak = 0;
        while (ak < aj.Length)
        {
          QueryParameter an = ai.Get(ak);
          object ax = af.GetValue(ak);
          an.SetValue(ax);
          be = (ak < w.Size());
          if (!be)
          {
            // Here ak is at least w.Size(), so this holds only for the first target-table column,
            // which gets no AND.
            be = ak <= w.Size();
            if (!be)
            {
              at.Ym(" AND ");
            }

            at.Ym("[").Ym(aj[ak].GetColumnName()).Ym("]");
            be = ax == null;
            if (!be)
            {
              at.Ym("=@").Ym(an.GetName());
            }
            else
            {
              at.Ym(" IS NULL");
            }
          }

          ++ak;
        }

        IDataStatement ay = WrapStatement(d, SqlParser.Parse(at.ToString()));
        LogExecutingQuery(ay);
        IResultSet bb = ar.ExecuteQuery(ay, ai, j);
        ao += bb.GetRowsAffected();
      }

      IResultSet bc = (new AffectedRowsResult(ao));
      return bc;
    }


    /// <summary>
    /// With j set, the statement is analyzed in full and run through a cursor here. Otherwise only
    /// SELECT is accepted, and the query goes to the session's data-access entry point with k and t
    /// parked in pendingCache and currentTable. The finally clears both even on failure.
    /// </summary>
    public virtual IResultSet ExecuteWithChain(IDataStatement d, QueryParameterCollection f, int i, bool j, ValueCache k, SqlTable t)
    {
      bool ag;
      if (j)
      {
        SQLQuery w = d.GetQuery();
        QueryTranslator z = new QueryTranslator(w.GetQuery().GetStatement(), GetConnectionHandle(), settings);
        IQueryEvaluation aa = GetQueryEvaluator();
        IQueryEvaluationResult ab = aa.CanExecute(w);
        z.Analyze(ab, true);
        IResultSet af = ExecuteWithCursor(d, f, i, z, k, ExecutionModel.TracingEnabled
          ? "" + GetTracePrefix() + @"Direct recursion"
          : null);
        return af;
      }

      ag = SelectQueryChecker.IsSelectQuery(d.GetQuery());

      if (!ag)
      {
        throw new Exception(@"Provider doesn't support query: " +
                            SqlBuilder.CreateBuilder().Build(d.GetQuery().GetQuery().GetStatement()));
      }

      IDataAccess ad = GetAccessProvider();
      this.pendingCache = k;
      currentTable = t;
      IResultSet af1;
      try
      {
        ag = !ExecutionModel.TracingEnabled;
        if (!ag)
        {
          ExecutionModel.TraceMessage(@"*** Executing via IDataAccess chain top entry *** -> " + '\n' + '\t' + d.GetQuery().GetQuery().GetStatement().ToString());
        }

        LogExecutingQuery(d);
        af1 = ad.ExecuteQuery(d, f, i);
      }
      finally
      {
        this.pendingCache = null;
        currentTable = null;
      }

      return af1;
    }

    /// <summary>
    /// The next layer connects first; StatementContext is then set up with this session.
    /// </summary>
    public virtual void Connect()
    {
      next.Connect();
      StatementContext.Initialize(session);
    }

    public virtual void Disconnect()
    {
      next.Disconnect();
    }

    public virtual IDataAccess GetNext()
    {
      IDataAccess j = next;
      return j;
    }

    /// <summary>
    /// Passthrough, read from DataConnection or the QueryPassthrough property, sends everything to
    /// next untouched.
    /// </summary>
    public IResultSet ExecuteQuery(IDataStatement d, QueryParameterCollection f, int i)
    {
      SQLQuery j = d.GetQuery();
      bool k;
      bool ab = session is DataConnection;
      if (ab)
      {
        k = ((DataConnection) session).IsQueryPassthrough();
      }
      else
      {
        k = StringUtil.su(session.GetConnectionProperty("QueryPassthrough"), false);
      }

      ab = !k;
      if (!ab)
      {
        IResultSet at = (next.ExecuteQuery(d, f, i));
        return at;
      }

      // The pending cache is taken and cleared before routing, so it is used up even when the
      // query goes elsewhere.
      ValueCache t = this.pendingCache;
      this.pendingCache = null;
      // Non-SELECTs and SELECTs that CanDelegate allows leave here: an UPDATE with a non-empty
      // FROM goes to ExecuteUpdateWithJoin, anything else to next.
      ab = (SelectQueryChecker.IsSelectQuery(j) && !this.CanDelegate(j.GetQuery().GetStatement()));
      if (!ab)
      {
        ab = (next == null);
        if (!ab)
        {
          if (j.GetQuery().GetStatement() is SqlUpdateStatement)
          {
            SqlUpdateStatement statementUpdate = (SqlUpdateStatement)j.GetQuery().GetStatement();
            if (statementUpdate.GetFromClause() != null && statementUpdate.GetFromClause().Size() > 0)
            {
              IResultSet at = ExecuteUpdateWithJoin(d, statementUpdate, f, i);
              return at;
            }
          }
          return next.ExecuteQuery(d, f, i);
        }

        throw new Exception("Provider doesn't support query: " + j.GetQuery().GetOriginal());
      }

      string l = null;
      ab = ExecutionModel.TracingEnabled;
      if (ab)
      {
        Console.Out.WriteLine(l = GetTracePrefix() + j.GetQuery().GetStatement().ToString());
      }

      SqlQueryStatement m = j.GetQuery().GetSelect();
      ab = !(m == null);
      // A SELECT without a parsed select statement rethrows the recorded parse failure, or a
      // generic error when there is none.
      if (!ab)
      {
        Exception af = j.GetQuery().failedParseException;
        ab = af != null;
        if (!ab)
        {
          af = new Exception("Wrong query object");
        }

        throw af;
      }

      // Clears any earlier cancel before a new decomposed run.
      GetPendingOperations().Reset();
      QueryTranslator o = new QueryTranslator(m, GetConnectionHandle(), settings);
      // A handed-over cache skips evaluation and goes straight to the cursor path with that cache.
      ab = (t != null || next == null);
      if (!ab)
      {
        long x = Clock.x();
        IQueryEvaluation q = GetQueryEvaluator();
        IQueryEvaluationResult n = q.CanExecute(j);
        ResultInfo s = n.GetResultInfo();
        ab = ExecutionModel.TracingEnabled;
        if (ab)
        {
          string z1 = string.Format(" (evaluated in {0} msec)", Clock.x() - x);
          Console.Out.WriteLine(string.Concat((object) "Evaluation result -> ", (object) s, (object) z1));
        }

        // Complete sends the whole query to next inside a trace context; Partial analyzes with
        // false and any other result with true.
        switch (s)
        {
          case ResultInfo.Complete:
            IResultSet x1 = null;
            Exception x2 = null;
            try
            {
              ExecutionModel.EnterTraceContext("Execmodel bypassed ->" + '\n' + '\t' + (object) m);
              x1 = next.ExecuteQuery(d, f, i);
            }
            catch (Exception be)
            {
              x2 = be;
              throw;
            }
            finally
            {
              ExecutionModel.TraceResult(x2, x1);
            }

            IResultSet at = x1;
            return at;

          case ResultInfo.Partial:
            o.Analyze(n, false);
            break;

          default:
            o.Analyze(n, true);
            break;
        }

        ab = ExecutionModel.TraceUnsupported;
        if (ab)
        {
          TraceUnsupportedElements(n.GetUnsupportedElements(), o.GetPushdownRank());
        }

        // The translator may build the result itself; when it returns null the cursor path below
        // runs instead.
        IResultSet be1 = o.CreateResultSet(d, f, i, this, session);
        ab = be1 == null;
        if (!ab)
        {
          IResultSet at = be1;
          return at;
        }
      }

      IResultSet af1 = ExecuteWithCursor(d, f, i, o, t, ExecutionModel.TracingEnabled ? "Decompose and execute evaluated query ->" + '\n' + '\t' + (object) m :
        null);
      return af1;
    }

    /// <summary>
    /// Prints the pushdown rank only when tracing, then one line per unsupported element: operators
    /// for criteria, names for columns and tables, fixed text for the two evaluator markers, else
    /// the element's string form.
    /// </summary>
    private void TraceUnsupportedElements(RecordList<Object> d, OperationRank f)
    {
      bool k = !ExecutionModel.TracingEnabled;
      if (!k)
      {
        Console.Out.WriteLine(@"Pushing level -> " + (object) f);
      }

      k = !(d == null);
      if (!k)
      {
      }
      else
      {
        ItemEnumerator<object> t = d.CreateEnumerator();
        try
        {
          while (t.MoveNext())
          {
            object i = t.get_Current();
            string j = "not supported: ";
            k = !(i is SqlCriteria);
            if (!k)
            {
              j = string.Concat(j, @" operator ", ((SqlCriteria)i).GetOperatorAsString());
            }
            else
            {
              k = !(i is SqlColumn);
              if (!k)
              {
                j += ((SqlColumn)i).GetColumnName();
              }
              else
              {
                k = !(i is SqlTable);
                if (!k)
                {
                  j += ((SqlTable)i).GetName();
                }
                else
                {
                  k = !(i == SqlCapabilityEvaluator2.PendingMarker);
                  if (!k)
                  {
                    j += " WHERE (partial only)";
                  }
                  else
                  {
                    k = !(i == SqlCapabilityEvaluator2.NullMarker);
                    if (!k)
                    {
                      j += " GROUP BY (partial)";
                    }
                    else
                    {
                      j = string.Concat((object) j, i);
                    }
                  }
                }
              }
            }

            Console.Out.WriteLine(j);
          }
        }
        finally
        {
          k = t == null;
          if (!k)
          {
            ((IDisposable) t).Dispose();
          }
        }
      }
    }

    /// <summary>
    /// UNION statements are never delegated, whatever the next layer is.
    /// </summary>
    private bool CanDelegate(SqlStatement d)
    {
      bool f = nextIsExecutionContext && !(d is SqlSelectUnionStatement);
      return f;
    }

    /// <summary>
    /// Registers eleven aggregate functions on the session; a null session skips registration.
    /// </summary>
    private void RegisterAggregateFunctions()
    {
      bool d = !(session == null);
      if (!d)
      {
      }
      else
      {
        session.RegisterFunction(new CountFunction());
        session.RegisterFunction(new CountBigFunction());
        session.RegisterFunction(new AverageFunction());
        session.RegisterFunction(new MedianFunction());
        session.RegisterFunction(new StdDevFunction());
        session.RegisterFunction(new StdDevPopFunction());
        session.RegisterFunction(new VarianceFunction());
        session.RegisterFunction(new VariancePopFunction());
        session.RegisterFunction(new SumFunction());
        session.RegisterFunction(new MinFunction());
        session.RegisterFunction(new MaxFunction());
      }
    }

    /// <summary>
    /// The next layer's statement wins; when next yields null, a DataStatement on this session is
    /// created.
    /// </summary>
    public IDataStatement CreateStatement(SQLQuery d)
    {
      IDataStatement f = (next != null) ? next.CreateStatement(d) : null;
      IDataStatement i;
      bool j = f != null;
      if (!j)
      {
        i = new DataStatement(this.GetConnectionHandle(), d);
      }
      else
      {
        i = f;
      }

      return i;
    }

    public PreparedResult PrepareQuery(IDataStatement d)
    {
      PreparedResult f = null;
      return f;
    }

    public CatalogInfo[] GetCatalogs()
    {
      CatalogInfo[] d = FetchCatalogs();
      return d;
    }

    public SchemaInfo[] GetSchemas(string d)
    {
      SchemaInfo[] f = FetchSchemas(d);
      return f;
    }

    public void TestConnection()
    {
      ValidateConnection();
    }

    public bool GetAutoCommit()
    {
      bool d = FetchAutoCommit();
      return d;
    }

    public void SetAutoCommit(bool d)
    {
      ApplyAutoCommit(d);
    }

    public void BeginTransaction()
    {
      StartTransaction();
    }

    public void CommitTransaction()
    {
      CommitChanges();
    }

    public void RollbackTransaction()
    {
      RollbackChanges();
    }

    public int GetIsolationLevel()
    {
      int d = FetchIsolationLevel();
      return d;
    }

    public void SetIsolationLevel(int d)
    {
      ApplyIsolationLevel(d);
    }

    public void Reset()
    {
    }

    public TableInfo[] GetTables(string d, string f, string i, string[] j)
    {
      TableInfo[] k = FetchTables(d, f, i, j);
      return k;
    }

    public ColumnInfo[] GetColumns(string d, string f, string i)
    {
      ColumnInfo[] j = FetchColumns(d, f, i);
      return j;
    }

    public ForeignKeyInfo[] GetForeignKeys(string d, string f, string i, int j)
    {
      ForeignKeyInfo[] k = FetchForeignKeys(d, f, i, j);
      return k;
    }

    public IndexInfo[] GetIndexes(string d, string f, string i)
    {
      IndexInfo[] j = FetchIndexes(d, f, i);
      return j;
    }

    public SpInfo[] GetProcedures(string d, string f, string i)
    {
      SpInfo[] j = FetchProcedures(d, f, i);
      return j;
    }

    public SpParameterInfo[] GetProcedureParameters(string d, string f, string i)
    {
      SpParameterInfo[] j = FetchProcedureParameters(d, f, i);
      return j;
    }

    /// <summary>
    /// Ignores d and signals the shared interrupt flag, which reaches the join stages built by this
    /// model.
    /// </summary>
    public void CancelQuery(IDataStatement d)
    {
      GetPendingOperations().Signal();
    }

    protected InterruptFlag GetPendingOperations()
    {
      InterruptFlag d = interruptFlag;
      return d;
    }

    /// <summary>
    /// Protected hooks behind the public IDataAccess methods: each asserts next is set and forwards
    /// to it, and a subclass overrides them to answer without forwarding.
    /// </summary>
    protected virtual bool FetchAutoCommit()
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onGetAutoCommit");
      bool d = next.GetAutoCommit();
      return d;
    }

    protected virtual void ApplyAutoCommit(bool d)
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onSetAutoCommit");
      next.SetAutoCommit(d);
    }

    protected virtual void StartTransaction()
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onBeginTransaction");
      next.BeginTransaction();
    }

    protected virtual void CommitChanges()
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onCommitTransaction");
      next.CommitTransaction();
    }

    protected virtual void RollbackChanges()
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onRollbackTransaction");
      next.RollbackTransaction();
    }

    protected virtual int FetchIsolationLevel()
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onGetIsolationLevel");
      int d = next.GetIsolationLevel();
      return d;
    }

    protected virtual void ApplyIsolationLevel(int d)
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onSetIsolationLevel");
      next.SetIsolationLevel(d);
    }

    protected virtual TableInfo[] FetchTables(string d, string f, string i, string[] j)
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onGetTables");
      TableInfo[] k = next.GetTables(d, f, i, j);
      return k;
    }

    protected virtual ColumnInfo[] FetchColumns(string d, string f, string i)
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onGetColumns");
      ColumnInfo[] j = next.GetColumns(d, f, i);
      return j;
    }

    protected ForeignKeyInfo[] FetchForeignKeys(string d, string f, string i, int j)
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: getForeignKeys");
      ForeignKeyInfo[] k = next.GetForeignKeys(d, f, i, j);
      return k;
    }

    protected IndexInfo[] FetchIndexes(string d, string f, string i)
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onGetIndexes");
      IndexInfo[] j = next.GetIndexes(d, f, i);
      return j;
    }

    protected virtual SpInfo[] FetchProcedures(string d, string f, string i)
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onGetProcedures");
      SpInfo[] j = next.GetProcedures(d, f, i);
      return j;
    }

    protected virtual SpParameterInfo[] FetchProcedureParameters(string d, string f, string i)
    {
      Assertions.AssertWithMessage(next != null, "You should override the method: onGetProcedureParameters");
      SpParameterInfo[] j = next.GetProcedureParameters(d, f, i);
      return j;
    }

    /// <summary>
    /// These public virtual hooks for catalogs, schemas and connection tests forward to next
    /// without the assertion.
    /// </summary>
    public virtual CatalogInfo[] FetchCatalogs()
    {
      CatalogInfo[] d = next.GetCatalogs();
      return d;
    }

    public virtual SchemaInfo[] FetchSchemas(string d)
    {
      SchemaInfo[] f = next.GetSchemas(d);
      return f;
    }

    public virtual void ValidateConnection()
    {
      next.TestConnection();
    }

    private sealed class SelectQueryChecker
    {
      public static bool IsSelectQuery(SQLQuery d)
      {
        bool f = d.GetQuery().GetStatementType() == StatementType.SELECT;
        return f;
      }
    }
  }
}
