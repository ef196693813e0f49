/*
 * Executes a stored procedure call on top of QueryExecutor2, resolving the procedure name from the
 * parsed call or the raw text. Initialization can check that the procedure exists. Opening the
 * result set first binds and checks the supplied parameters. It then either runs the call through
 * the data access layer or, for the names in checkMethod, runs a catalog script and returns a
 * result set with no columns. The procedure's parameter list and the choice of route are each
 * worked out once and kept in fields.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
  internal class StoredProcedureStatement : QueryExecutor2
  {
    /// <summary>
    /// Parameter type value marking the entry that spParamNames leaves out of the positional name
    /// list.
    /// </summary>
    private const int ReturnParamType = 3;

    protected internal ProcedureParameterCollection ProcedureInfo;
    private bool bValidateSpParameters;
    /// <summary>
    /// -1 until checkStatementExecuteType runs, then 0 for the script route and 1 for ordinary
    /// execution.
    /// </summary>
    private int mHelperMethod;

    public StoredProcedureStatement()
    {
      bValidateSpParameters = false;
      mHelperMethod = -1;
    }

    public override void AssignTable()
    {
      bValidateSpParameters = Context.GetBoolProperty("ValidateStoredProcedureParameters", false);
    }

    /// <summary>
    /// Reads the parameter list on first call and keeps it; any failure is rethrown as a
    /// ResolverException carrying the original exception's message.
    /// </summary>
    public new ProcedureParameterCollection GetContext()
    {
      SqlTable schemaNode;
      String catalog, schema, name;
      if (ProcedureInfo == null)
      {
        schemaNode = GetProcedureTable();
        try
        {
          catalog = schemaNode.GetCatalog();
          schema = schemaNode.GetSchema();
          name = schemaNode.GetName();

          ProcedureInfo = Context.ReadProcedureParameterList(catalog, schema, name);
        }
        catch (Exception e)
        {
          throw new ResolverException("StoredProcedureStatement", ExceptionFormatter.GetMessage(e), e);
        }
      }
      return ProcedureInfo;
    }

    protected internal override IResultSet OpenResultSet()
    {
      // Parameters are bound before either route, so numeric names are already replaced and
      // validation has run.
      BindParameters();
      IDataAccess thisProvider;
      IResultSet mResultSet;
      if (0 == checkStatementExecuteType())
      {
        mResultSet = checkStatementExecute();
      }
      else
      {
        thisProvider = GetDataAccess();

        // A statement prepared earlier is reused; otherwise one is created from the parsed call
        // and kept for later executions.
        if (this.Statement != null && PreparedResult != null)
        {
          mResultSet = thisProvider.ExecuteQuery(this.Statement, Parameters, this.GetMode());
        }
        else
        {
          var prepareSt = new SQLQuery(Parser, this.GetVariant(), null, null);
          this.Statement = thisProvider.CreateStatement(prepareSt);
          mResultSet = thisProvider.ExecuteQuery(this.Statement, Parameters, this.GetMode());
        }
        if (mResultSet == null)
          throw MessageFormatter.Create("ExecuteException", "The \"{0}\" Stored Procedure is not found.", new object[] { Parser.GetOriginal() });
      }
      return mResultSet;
    }

    protected internal override void OnBeginPrepare()
    {
      base.OnBeginPrepare();

      // The Execute capability is checked only when AllowReuse is set.
      if (AllowReuse && !Context.IsPermitted(ProviderCapabilities.Execute))
        throw MessageFormatter.Create("SpStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "EXECUTE" });

      // With the readonly property set, execution is refused unless passthrough is enabled.
      if (Context.GetBoolProperty("readonly", false) && !Context.IsPassthroughEnabled())
        throw MessageFormatter.Create("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
    }

    protected internal override void InitializeStatement()
    {
      SqlTable schemaNode = GetProcedureTable();
      // AssignTable must run first because it loads the validation flag tested below.
      AssignTable();
      StoredProcedureCollection paramInfo = null;
      if (bValidateSpParameters)
      {
        paramInfo = null;
        try
        {
          // Any error while reading the procedure list is treated like an empty list and reported
          // as a missing procedure.
          paramInfo = Context.ReadProcedureList(schemaNode.GetCatalog(), schemaNode.GetSchema(), schemaNode.GetName(), true);
        }
        catch (Exception)
        {
        }
        if (paramInfo == null || paramInfo.Size() == 0)
          throw MessageFormatter.Create("ExecuteException", "The procedure '{0}' does not exist.", new object[] { schemaNode.GetName() });
      }
    }

    public override int GetTimeout()
    {
      int mResultSize;
      // The script route reports a timeout of 0 instead of the base timeout.
      if (0 == checkStatementExecuteType())
      {
        mResultSize = 0;
      }
      else
      {
        mResultSize = base.GetTimeout();
      }
      return mResultSize;
    }

    protected internal virtual SqlTable GetProcedureTable()
    {
      String[] arrName;
      if (Parser.GetCallable() != null)
      {
        return Parser.GetStatement().GetTable();
      }
      else
      {
        arrName = null;
        try
        {
          // If the raw text cannot be parsed as a procedure name, the whole text becomes the table
          // name.
          arrName = ProcedureNameParser.ParseName(new SqlTokenizer(Parser.GetOriginal()));
        }
        catch (Exception)
        {
          return new SqlTable(Parser.GetOriginal());
        }
        return new SqlTable(arrName[0], arrName[1], arrName[2]);
      }
    }

    protected internal virtual void BindParameters()
    {
      ProcedureParameterCollection sqlp = null;
      ItemList<string> pNames = null;

      if (Parameters != null)
      {
        int i = 0;
        foreach (QueryParameter param in Parameters)
        {
          i++;
          // The error reports the 1-based position of the null parameter.
          if (param == null)
            throw MessageFormatter.Create("ExecuteException", "Unable to bind the parameter: {0}.", new object[] { i });

          String pName = param.GetName();
          if (pName != null && pName.Length > 0)
          {
            if (pName.StartsWith("@"))
              pName = pName.Substring(1);
            int pIndex = -1;
            // Example: a parameter named @2 becomes 2 and is renamed to the second procedure
            // parameter, not counting type-3 entries, when there are at least two; a name too
            // large for Int32 keeps index -1 and is left as is.
            if (pName.Length > 0 && pName[0] >= '1' && pName[0] <= '9')
            {
              try
              {
                pIndex = Int32.Parse(pName);
              }
              catch (Exception)
              {
              }
              if (pNames == null)
              {
                if (sqlp == null)
                  sqlp = GetContext();
                pNames = spParamNames(sqlp);
              }

              if (pIndex != -1 && pIndex - 1 < pNames.Count)
              {
                pName = pNames[pIndex - 1];
                param.SetName(pName);
              }
            }

            if (bValidateSpParameters)
            {
              if (sqlp == null)
                sqlp = GetContext();

              // A name such as qty#1 is also accepted when qty is a procedure parameter.
              if (sqlp.FindIndexByName(pName) == -1)
              {
                int idx = pName.IndexOf('#');
                if (idx == -1 || sqlp.FindIndexByName(pName.Substring(0, idx)) == -1)
                  throw MessageFormatter.Create("ExecuteException", "The parameter '{0}' does not exist.", new object[] { pName });
              }
            }
          }
          else
            throw MessageFormatter.Create("ExecuteException", "Parameter name is empty.", new object[] { pName });
        }
        // The source datetime format option applies to all parameters, falling back to
        // SqlValue.DEFAULTDATETIMEFORMAT when unset.
        DataTypeMapper.ApplyDatetimeFormat(Parser, Parameters, Context.GetStringOptionOrDefault(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMAT));
      }
    }

    private ItemList<string> spParamNames(ProcedureParameterCollection sqlp)
    {
      ItemList<SpParameterInfo> list = sqlp.GetParameters();
      ItemList<string> pNames = new ItemList<string>();

      int i = 0;
      while (i < list.Count)
      {
        if (list[i].GetParamType() == ReturnParamType)
        {
          //skip return value.
        }
        else
        {
          pNames.Add(list[i].GetParameterName());
        }
        i++;
      }
      return (pNames);
    }

    private int checkStatementExecuteType()
    {
      SqlTable tableMe;
      String n;
      int checkST;
      if (-1 == mHelperMethod)
      {
        mHelperMethod = 1;
        // The first call fixes the route, and later calls return the stored value.
        tableMe = GetProcedureTable();
        if (tableMe != null)
        {
          String[] viewList = checkMethod;
          int size = viewList.Length;

          for (int j = 0; j < size; j++)
          {
            n = viewList[j];
            // Comparison is case-insensitive, and the loop checks every name even after a match.
            if (StringUtil.EqualsIgnoreCase(n, tableMe.GetName()))
            {
              mHelperMethod = 0;
            }
          }
        }
      }
      checkST = mHelperMethod;
      return checkST;
    }

    private IResultSet checkStatementExecute()
    {
      SqlTable tableMe = GetProcedureTable();
      QueryExecutor executor = new QueryExecutor(Context, null);
      // The script is looked up as "<procedure name>.mirorel". If it is not found, the procedure is
      // reported as missing.
      ObjectLocation location = executor.TryResolveObject(tableMe.GetName() + ".mirorel", QueryExecutor.ModeCatalog);
      ParameterMap inputs;
      int size;
      QueryParameter param;
      ResultSink sink;
      ISymbolTable symbols;
      IResultSet resultSet;

      if (location == null)
        throw MessageFormatter.Create("ExecuteException", "The procedure '{0}' does not exist.", new object[] { tableMe.GetName() });

      inputs = new ParameterMap();

      if (Parameters != null)
      {
        size = Parameters.Size();
        for (int i = 0; i < size; i++)
        {
          param = Parameters.Get(i);
          // Inputs are keyed by lower-cased parameter name with string values, so names differing
          // only in case share one key.
          inputs.Set(param.GetName().ToLower(), param.GetValueAsString());
        }
      }

      sink = new ResultSink();
      symbols = executor.ExecuteRequest(QueryRequest.Create(tableMe.GetName(), inputs), sink);
      // The script result is applied to the resolved object location; the caller gets a result set
      // built from an empty column array and a new row collection.
      executor.ApplyObjectTarget(symbols, location);

      resultSet = new ResultSetBuilder(Context, null).createResultSet(new ColumnInfo[0], new ColumnCollection<RowValues>()).executeInner();

      return resultSet;
    }

    private static String[] checkMethod = new String[] {"sys_installtriallicense", "sys_activatelicense"};
  }
}
