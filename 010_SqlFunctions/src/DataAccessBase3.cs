/*
 * Forms one link in a chain of data-access objects: statement creation, preparation and
 * cancellation go to NextAccess when it is set and fall back to this connection otherwise. For
 * procedure calls, BuildQueryParameters turns query parameters into named arguments.
 * CreateResultSet then picks a page source: sliced, failover, paged, parallel or client-paged.
 * CreateResultSetFromStatement turns that source's first page into a result set chained for
 * paging, and registers this object so that OnNextPage can pass the provider's current page token
 * into the inner result set. The schema registry, ignored-type list and metadata resolver are each
 * built on first use and then kept for the life of the instance.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  internal abstract partial class DataAccessBase3 : IDataAccess, INextPageWatcher {
    /// <summary>
    /// Folder that GetDialect uses when the connection does not support multiple schemas or its
    /// schema name is null or empty.
    /// </summary>
    private const string DEFAULT_CATALOG = "Elasticsearch";
    /// <summary>
    /// Command type that marks a query as a procedure call; ResolveTableName, BuildQueryParameters,
    /// CreateResultSet and ResolveTable all branch on it.
    /// </summary>
    private const int CALL_COMMAND = 4;

    /// <summary>
    /// Filled by GetDialect on its first call from the connection current at that time, then
    /// returned unchanged.
    /// </summary>
    private SchemaRegistry schemaRegistry;
    /// <summary>
    /// Optional next link in the chain; when null, this instance creates statements itself,
    /// prepares nothing and cancels nothing.
    /// </summary>
    protected internal IDataAccess NextAccess;
    protected internal IDataSession Host;
    /// <summary>
    /// Starts as the host's evaluation engine; SetConnection replaces it.
    /// </summary>
    protected internal DataConnection Connection;

    /// <summary>
    /// Returns the auto commit property
    /// </summary>
    /// <returns>auto commit property value</returns>
    public abstract bool GetAutoCommit();

    /// <summary>
    /// Sets the auto commit property
    /// </summary>
    /// <param name="Value">auto commit property value</param>
    public abstract void SetAutoCommit(bool Value);
    public abstract void BeginTransaction();
    public abstract void CommitTransaction();
    public abstract void RollbackTransaction();
    public abstract int GetIsolationLevel();
    public abstract void SetIsolationLevel(int IsoldationLevel);
    public abstract void Reset();

    public abstract CatalogInfo [] GetCatalogs();

    public abstract SchemaInfo[] GetSchemas(String Catalog);
    public abstract TableInfo[] GetTables(String Catalog, String Schema, String Table, String [] Types);
    public abstract ColumnInfo[] GetColumns(String Catalog, String Schema, String Table);
    public abstract ForeignKeyInfo[] GetForeignKeys(String Catalog, String Schema, String Table, int TableRelationType);

    public abstract IndexInfo[] GetIndexes(String Catalog, String Schema, String Table);
    public abstract SpInfo[] GetProcedures(String Catalog, String Schema, String Procedure);
    public abstract SpParameterInfo[] GetProcedureParameters(String Catalog, String Schema, String Procedure);
    public abstract IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameters, int maxRows);

    /// <summary>
    /// Null until the first FilterIgnoredTypes call, which fills it once from the "ignoretypes"
    /// connection property; it may stay empty.
    /// </summary>
    private RecordList<string> ignoredTypes = null;
    /// <summary>
    /// Built by GetMetadataBuilder on first use and shared by every statement, fetcher and page
    /// provider this instance creates.
    /// </summary>
    private MetadataResolver metadataResolver = null;

    protected internal DataAccessBase3(IDataSession host, IDataAccess next) {
      Host = host;
      Connection = host.GetEvaluationEngine();
      NextAccess = next;
    }

    public virtual void SetConnection(IDataConnection connection) {
      // The cast throws InvalidCastException when the given connection is not a DataConnection.
      this.Connection = (DataConnection) connection;
    }

    public IDataAccess GetNext() {
      IDataAccess __dataAccess = NextAccess;
      return __dataAccess;
    }

    /// <summary>
    /// Create a data statement for the given SQL.
    /// If a next data access is set, it is asked to create the statement first.
    /// If no statement was created that way, the statement is created on this connection.
    /// </summary>
    /// <param name="sql">The SQL text of the query</param>
    /// <returns>The new statement</returns>
    public virtual IDataStatement CreateStatement(SQLQuery sql) {
      // The next link gets the first chance; a null from it, or no next link at all, makes this
      // connection create a plain DataStatement.
      IDataStatement __dataStatement = null;
      if (NextAccess != null) {
        __dataStatement = NextAccess.CreateStatement(sql);
      }
      if (__dataStatement == null) {
        __dataStatement = new DataStatement(Connection, sql);
      }
      return (IDataStatement) __dataStatement;
    }
	
    /// <summary>Returns a PreparedResult for the given SQL text.</summary>
    /// <param name="statement">an instance of a class that implements the IDataStatement interface</param>
    /// <returns>A PreparedResult for the given statement.</returns>
    public virtual PreparedResult PrepareQuery(IDataStatement statement) {
      // Without a next link there is nothing to prepare, so the result is null.
      PreparedResult __preparedResult;
      if (NextAccess != null) {
        __preparedResult = NextAccess.PrepareQuery(statement);
      } else {
        __preparedResult = null;
      }
      return __preparedResult;
    }

    /// <summary>
    /// Only PagedResultSet senders with a page provider are handled. The provider's current token
    /// is put under "NextPageToken" in a fresh options node, which becomes the row source of the
    /// inner result set. The inner result set must be a BaseResultSet, or the cast throws.
    /// </summary>
    public virtual  void OnNextPage(object sender) {
      if (sender is PagedResultSet) {
        PagedResultSet __resultSet = (PagedResultSet) sender;
        IResultSet2 __pageProvider = __resultSet.GetPageProvider();
        if (__pageProvider != null) {
          IValueNode __options = OptionsFactory.Create();
          __options.SetValue("NextPageToken", __pageProvider.GetCurrentToken());
          ((BaseResultSet) __resultSet.GetInnerRS()).SetRowSource(__options);
        }
      }
    }

    /// <summary>
    /// Nothing happens at the end of a page.
    /// </summary>
    public void OnPageEnd(PageInfo pageInfo) {
    }

    /// <summary>
    /// Loads the metadata rows of a resource.
    /// </summary>
    /// <param name="path">the name of the resource</param>
    /// <param name="isMethod">true if the resource is a procedure</param>
    /// <returns>the metadata rows</returns>
    public RecordList<IValueNode> LoadMetadataRows(String path, Boolean isMethod)
    {
      // The "@info" argument with value "1" travels in the context that the resolver executes.
      ColumnCollection __args = new ColumnCollection();
      __args.Put("@info", "1");
      String __path = BuildResourcePath(path, isMethod);
      StatementContext2 __context = StatementContext2.Create(__path, __args);
      MetadataResolver __resolver = GetMetadataBuilder();
      CommandBatch __batch = new CommandBatch();
      // The object is looked up by the context's argument, which is the built resource path. If
      // nothing is found, no script runs and the batch's empty item list is returned.
      ObjectLocation __location = __resolver.FindObject((string) __context.GetArgument());
      if (__location != null)
      {
        IScriptContext __script = __resolver.Execute(__context, __batch);
        __resolver.ApplyObject(__script, __location);
      }
      // Returns the rows that Execute collected into the batch.
      return __batch.TakeItems();
    }

    public IDataConnection GetConnection() {
      IDataConnection __connection = Connection;
      return __connection;
    }

    /// <summary>
    /// Determines the resource path based on the given name
    /// </summary>
    /// <param name="tablename">the name of the table</param>
    /// <param name="isMethod">true if the name is a procedure</param>
    /// <returns>the resource path</returns>
    protected internal String BuildResourcePath(String tablename, Boolean isMethod)
    {
        String result;
        // A name without a dot gets an extension by kind: ".rsd" for procedures and ".mirorel" for
        // tables. A dotted name is taken to carry its own extension and is used as it stands. For
        // example, "orders" becomes "<schema location>/orders.mirorel".
        if (tablename.IndexOf('.') < 0)
        {
            result = CombinePath(Connection.GetSchemaLocation(), tablename) + (isMethod ? ".rsd" : ".mirorel");
        }
        else
        {
            result = CombinePath(Connection.GetSchemaLocation(), tablename);
        }
        return result;
    }

    /// <summary>
    /// Gets the targeted table name of a statement
    /// </summary>
    /// <param name="sqlparser">the parsed SQL statement</param>
    /// <param name="commandType">the statement type</param>
    /// <returns>the table name</returns>
    protected internal static string ResolveTableName(SqlParser sqlparser, int commandType)
    {
        // For a call, the procedure name comes from the parsed callable, then from the exec
        // clause, and otherwise from the third token of the original SQL; for example, tokens
        // [cat, sch, proc] give "proc", and fewer than three tokens give "". For any other
        // command, the statement's table name is used, or "" when there is no parsed statement.
        string tableName;
        if (commandType == CALL_COMMAND)
        {
            if (sqlparser.GetCallable() != null)
            {
                tableName = sqlparser.GetCallable().GetSPName();
            }
            else if (sqlparser.GetExec() != null)
            {
                tableName = sqlparser.GetExec().GetTableName();
            }
            else
            {
                SqlTokenizer tokenizer = new SqlTokenizer(sqlparser.GetOriginal());
                String[] tableInfo = SqlTokenizerHelper.ParseTableInfo(tokenizer);
                if (tableInfo.Length >= 3)
                {
                    tableName = tableInfo[2];
                }
                else
                {
                    tableName = "";
                }
            }
        }
        else
        {
            if (sqlparser.GetStatement() != null)
            {
                tableName = sqlparser.GetStatement().GetTableName();
            }
            else
            {
                tableName = "";
            }
        }
        return tableName;
    }

    /// <summary>
    /// Filters the given type against the ignored types of the connection
    /// </summary>
    /// <param name="_cur">the type</param>
    /// <returns>null, if ignored, the type, otherwise</returns>
    protected internal string FilterIgnoredTypes(string _cur)
    {
        string retVal = _cur;
        // The list is built on the first call only. The property value is lowercased and split on
        // commas, so "View,Table" yields ["view", "table"].
        if (ignoredTypes == null)
        {
            ignoredTypes = new RecordList<string>();
            string connectionvalue = Connection.GetConnectionProperty("ignoretypes");
            if (connectionvalue != null && !connectionvalue.Equals(""))
            {
                connectionvalue = connectionvalue.ToLower();
                try
                {
                    string[] __types = StringUtil.Split(connectionvalue, ',');
                    for (int i = 0; i < __types.Length; i++)
                    {
                        ignoredTypes.Add(__types[i]);
                    }
                }
                catch (Exception e)
                {
                    // Any failure while splitting becomes an InvalidConnectionProperty error that
                    // carries the lowercased value.
                    throw ErrorFactory.Create("InvalidConnectionProperty",
                        "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].",
                        e, new object[] { connectionvalue });
                }
            }
        }
        // An empty list passes every type through. "*" filters out every type; otherwise the
        // lowercased type is matched, so with ["view", "table"] the input "TABLE" returns null.
        // The type must not be null unless the list is empty or holds "*".
        if (ignoredTypes.CountItems() > 0)
        {
            if (ignoredTypes.Contains("*") || ignoredTypes.Contains(_cur.ToLower()))
            {
                retVal = null;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Gets the schema registry of the connection
    /// </summary>
    /// <returns>the registry for the schema of the connection or the default one</returns>
    protected internal SchemaRegistry GetDialect()
    {
        SchemaRegistry retVal;
        // The registry is looked up once per instance; later calls return the cached one even if
        // the connection's options change.
        if (schemaRegistry == null)
        {
            String folder = "";
            // Without multi-schema support the default catalog folder is always used. With it, the
            // connection's schema name is used, falling back to the default when that name is null
            // or empty.
            if (!Connection.IsDbOptionEnabled(DbOptions.SupportsMultipleSchemas))
            {
                folder = DEFAULT_CATALOG;
            }
            else
            {
                folder = Connection.GetSchemaName();
                if (StringUtil.IsNullOrEmpty(folder))
                {
                    folder = DEFAULT_CATALOG;
                }
            }
            schemaRegistry = SchemaRegistry.GetForProvider(folder);
        }
        retVal = schemaRegistry;
        return retVal;
    }

    /// <summary>
    /// Builds the arguments of a procedure call from the query parameters
    /// </summary>
    /// <param name="query">The statement.</param>
    /// <param name="parameters">The parameters of the query to use.</param>
    /// <returns>The arguments by name</returns>
    protected internal ColumnCollection BuildQueryParameters(SQLQuery query, QueryParameterCollection parameters)
    {
      SqlParser sqlparser = query.GetQuery();
      ColumnCollection sqlArgData = new ColumnCollection();
      // Only procedure calls produce arguments; for any other query, an empty collection is
      // returned.
      bool CommandTest =query.GetCommandType() == CALL_COMMAND || sqlparser.IsStoredProcedure();
      QueryParameter qParam;
      String pName;
      if (CommandTest) {
        DataValueConverter formatter = Connection.GetParameterTypeMap();
        DataValueConverter parser = Connection.GetResultTypeMap();
        SqlTable table = null;
        // Without a parsed call or exec clause, the table is taken from the tokens of the original
        // SQL. If tokenizing throws or yields fewer than three tokens, the whole original text
        // becomes the table name. Otherwise the three tokens are used as catalog, schema and name.
        if (sqlparser.GetCallable() != null || sqlparser.GetExec() != null) {
          table = sqlparser.GetStatement().GetTable();
        } else {
          String[] qTokens = null;
          try
          {
              qTokens = SqlTokenizerHelper.ParseTableInfo(new SqlTokenizer(sqlparser.GetOriginal()));
          }
          catch (Exception) {
            table = new SqlTable(sqlparser.GetOriginal()); 
          }
          // A tokenize failure has already set the table, so the short-circuit keeps the null
          // token array from being read. Fewer than three tokens also fall back to the whole
          // original text as the name.
          if (table == null && qTokens.Length >= 3) {
            table = new SqlTable(qTokens[0], qTokens[1], qTokens[2]); 
          } else if (table == null) {
            table = new SqlTable(sqlparser.GetOriginal());
          }
        }
        // If GetProcedureParameters throws and HandleError returns, this stays empty, and every
        // parameter then uses the default data type 16 and scale 255.
        SpParameterInfo[] parameterInfo = new SpParameterInfo[0];
        SpParameterInfoList inputParams = new SpParameterInfoList();
        try {
          parameterInfo = Connection.GetProcedureParameters(table.GetCatalog(), table.GetSchema(), table.GetName());
        } catch (Exception e)
        {
          Connection.HandleError(e, 0);
        }
        foreach (SpParameterInfo f in parameterInfo)
        {
          // Only parameter infos whose type is 1 or 2 join the list that names are matched
          // against.
          if (1 == f.GetParamType() || 2 == f.GetParamType()) {
            inputParams.AddItem(f);
          }   
        }

        // A null parameter collection skips the loop, so the result stays empty.
        for (int i = 0; parameters!=null && i<parameters.Size();i++) {
          qParam = parameters.Get(i);
          // Parameters with no name or no original value are left out of the arguments entirely.
          if (qParam.GetName() == null || qParam.GetOriginalValue() == null) {
            continue;
          }
          int delimeterIndex = qParam.GetName().IndexOf('#');
          // The part before '#' is used to find the parameter info; for example, "ids#2" looks up
          // "ids". String and other values are still stored under the full name.
          pName = delimeterIndex > -1 ? qParam.GetName().Substring(0, delimeterIndex) : qParam.GetName();
          int index = inputParams.IndexOfItem(pName);
          int dataType = 16;
          int scale = 255;
          if (index > -1) {
            SpParameterInfo param = ((NamedItemCollection<SpParameterInfo>)inputParams).GetAt(index);
            dataType = param.GetDataType();
            scale = param.GetScale();
          }
          Object qObject = qParam.GetOriginalValue();
          String str = qObject.ToString();
          if (qObject is string) {
            // Strings whose matched data type is 7, 8, 15 or 6 are parsed with the result type map
            // and reformatted with the parameter type map. If either step throws, the string is
            // kept unchanged. Strings of any other type are passed as they are.
            if (7 == dataType || 8 == dataType || 15 == dataType || 6 == dataType) {
              try {
                Object val = parser.ConvertString((string) qObject, dataType, scale);
                str = formatter.FormatValue(val);
              } catch (Exception) {     
              }
            } else {
              str = (string)qObject; 
            }
            sqlArgData.Put(qParam.GetName(), str);
          } else if (qObject is IValueNode) {
            IValueNode jArrayCheck = (IValueNode) qObject;
            // Array values are spread into one argument per element, named after the base name
            // with a 1-based index: "ids" with three values gives "ids#1", "ids#2" and "ids#3". No
            // argument is stored under the original name.
            int arraySize = jArrayCheck.GetValueCount("array_value");
            for (int j = 0; j < arraySize; j++)
            {
              sqlArgData.Put(pName+"#"+(j+1), jArrayCheck.GetIndexedValue("array_value",j));
            }
          }
          else {
            // Non-string, non-node values are formatted by the parameter type map.
            str = formatter.FormatValue(qParam.GetOriginalValue());
            sqlArgData.Put(qParam.GetName(), str);
          }
        }
      }

      return sqlArgData;
    }

    /// <summary>
    /// Gets the resultset from the given parameters
    /// </summary>
    /// <param name="stmt">the statement object</param>
    /// <param name="query">the query</param>
    /// <param name="parameters">the query parameters</param>
    /// <param name="maxRows">the number of rows</param>
    /// <param name="path">the resource path</param>
    /// <param name="sqlArgData">the procedure arguments</param>
    /// <returns>the result set</returns>
    protected virtual IResultSet CreateResultSet(IDataStatement stmt, SQLQuery query, QueryParameterCollection parameters, 
        int maxRows, String path, ColumnCollection sqlArgData)
    {
      // Mode 0 is kept for procedure calls and for statement types not listed below. UPDATE and
      // MERGE map to 2, INSERT and UPSERT to 1, DELETE to 3, and GETDELETED to 4.
      int commandForStatement = 0;
      int commandType = query.GetCommandType();
      SqlParser sqlparser = query.GetQuery();
      if (!(commandType == CALL_COMMAND || sqlparser.IsStoredProcedure()))
      {
        if (sqlparser.GetStatementType() == StatementType.UPDATE || sqlparser.GetStatementType() == StatementType.MERGE)
        {
          commandForStatement = 2;
        }
        else if (sqlparser.GetStatementType() == StatementType.INSERT
            || sqlparser.GetStatementType() == StatementType.UPSERT)
        {
          commandForStatement = 1;
        }
        else if (sqlparser.GetStatementType() == StatementType.DELETE)
        {
          commandForStatement = 3;
        }
        else if (sqlparser.GetStatementType() == StatementType.GETDELETED)
        {
            commandForStatement = 4;
        }
      }
      IResultSet2 pageSource = null;
      IResultSet rs;
      try
      {
        ColumnInfoCollection columns = Connection.GetApiCallColumns();
        // The de-duplicated query drives page fetching, while the original query is what
        // CreateResultSetFromStatement inspects afterwards.
        SQLQuery cleanQuery = DataConnectionHelper.RemoveDuplicateColumns(query, columns);
        System.Type slicerType = (System.Type)Connection.GetDbOption(DbOptions.QuerySlicer);
        // With no slicer type configured there is no slicer. Otherwise the type is created through
        // Activator.CreateInstance, which needs a parameterless constructor.
        IQueryRewriter querySlicer = slicerType == null ? null : (IQueryRewriter)Activator.CreateInstance(slicerType);
        if (querySlicer == null)
        {
          pageSource = CreateSlicedResult(stmt, cleanQuery, parameters, maxRows, commandForStatement, path, sqlArgData);
        }
        else
        {
          SQLQuery[] qs = querySlicer.SliceQuery(Connection, cleanQuery);
          // Only a non-empty slice array leads to a failover chain over the slices; a null or
          // empty one falls back to a single sliced result.
          if (qs != null && qs.Length > 0)
          {
            pageSource = new QueryFailoverChain(this, stmt, qs, parameters, maxRows, commandForStatement, path, sqlArgData);
          }
          else
          {
            pageSource = CreateSlicedResult(stmt, cleanQuery, parameters, maxRows, commandForStatement, path, sqlArgData);
          }
        }
        rs = CreateResultSetFromStatement(query, maxRows, pageSource);
      }
      catch (Exception)
      {
        // A page source created before the failure is closed, so its resources do not outlive the
        // call; the bare throw keeps the original exception and stack.
        if (pageSource != null)
        {
          pageSource.Close();
        }
        throw;
      }
      return rs;
    }

    /// <summary>
    /// Creates the result set that reads the pages of the given source
    /// </summary>
    /// <param name="query">the query</param>
    /// <param name="maxRows">the max number of rows</param>
    /// <param name="pageSource">the source of the pages</param>
    /// <returns>the result set</returns>
    protected internal IResultSet CreateResultSetFromStatement(SQLQuery query, int maxRows, IResultSet2 pageSource)
    {
      SqlParser sqlParser = query.GetQuery();
      // Queries that are not pass-through go to a MultipleResultSetWrapper, and none of the steps
      // below run for them.
      if (!DataConnectionHelper.IsPassThroughQuery(query, Connection))
      {
        MultipleResultSetWrapper wrapper = new MultipleResultSetWrapper(Connection, pageSource, sqlParser);
        wrapper.Initialize();
        return wrapper;
      }
      // ResolveTable falls back to a "DUMMY" table, and this check covers a statement whose table
      // is null.
      SqlTable table = ResolveTable(sqlParser, query.GetCommandType());
      int count = -1;
      if (table == null)
      {
        table = new SqlTable("DUMMY");
      }
      RecordList<IValueNode> records = null;
      IRowSet bufferedPage = null;
      // An extended row set keeps its first page as a buffered reader, leaving records null. Other
      // sources hand over their first page as records.
      if (pageSource is IExtendedRowSet)
      {
        if (pageSource.TryFillBuffer())
        {
          bufferedPage = ((IExtendedRowSet)pageSource).GetBufferedPage();
        }
      }
      else
      {
        records = pageSource.ReadPage();
      }
      // After a source error the records become empty; the count becomes 0 for update, insert and
      // delete statements and stays -1 otherwise.
      Exception t = pageSource.GetError();
      if (t != null)
      {
        records = new RecordList<IValueNode>();
        if (sqlParser.GetStatement() != null && 
                (sqlParser.GetUpdate() != null || sqlParser.GetInsert() != null || sqlParser.GetDelete() != null)) {
                count = 0;
        }
      }

      // When ReadLastResultInfo returns a result, its affected-row total is returned instead of
      // any page data.
      BaseResultSet resultSet = ReadLastResultInfo(sqlParser.GetStatement(), table, query.GetBatchId());
      if (resultSet != null)
      {
        return resultSet;
      }

      RecordList<IValueNode> pageRows = pageSource.ReadPageRows();
      // A first record carrying "@affectedrows" is a count header: "3" sets count to 3, and an
      // unparsable value gives -1. The header is then removed so it is not returned as a data row.
      if (records != null && records.CountItems() > 0)
      {
        string affectedRows = records.GetAt(0).GetValue("@affectedrows");
        if (!StringUtil.IsNullOrEmpty(affectedRows))
        {
          count = StringUtil.ParseInt(affectedRows, -1);
          records.RemoveAt(0);
        }
      }

      TypedHashtable<string, ColumnInfoCollection> sources = null;
      bool flexibleSchema = Connection.GetBoolOption(DbOptions.FlexibleSchema, false);
      SqlQueryStatement select;
      ColumnResolverBase resolver;
      // Columns come from the page rows when there are any. Otherwise they come from the SELECT,
      // or from a GETDELETED statement. Any other statement stores its results and returns an
      // empty result that carries only the count.
      if (pageRows != null && pageRows.CountItems() > 0)
      {
        ColumnInfo[] columns = ColumnAliasResolver.GetColumnInfos(Connection, table.GetName(), pageRows);
        select = ColumnAliasResolver.BuildQuery(columns, table, false, sqlParser.GetStatement());
        resolver = new IndexedColumnResolver(select.GetColumns(), columns);
      }
      else
      {
        if (sqlParser.GetSelect() != null)
        {
          sources = Connection.GetStatementSources(sqlParser.GetStatement());
          if (sqlParser.GetSelect().IsAsteriskQuery())
          {
            select = QueryCompiler.ExpandAsterisks(sqlParser, sources, null).GetSelect();
          }
          else
          {
            select = sqlParser.GetSelect();
          }
        }
        else if (sqlParser.GetGetDeleted() != null)
        {
          flexibleSchema = true;
          sources = Connection.GetStatementSources(sqlParser.GetStatement());
          SqlTextBuilder columnList = new SqlTextBuilder();
          // The DELETEBY value of the first remaining record lists the key columns. "Id,Name" on
          // table T gives "SELECT [Id], [Name] FROM [T]", and with no such value the columns come
          // from the statement's sources for the lowercased table name.
          if (records != null && records.CountItems() > 0)
          {
            String deleteBy = records.GetAt(0).GetValue("DELETEBY");
            if (!StringUtil.IsNullOrEmpty(deleteBy))
            {
              foreach (String column in StringUtil.SplitToArray(deleteBy, true, ','))
              {
                if (columnList.Length() > 0)
                {
                  columnList.Append(", ");
                }
                columnList.Append("[").Append(column).Append("]");
              }
            }
          }
          String tableName = table.GetName();
          if (columnList.Length() > 0)
          {
            select = SqlParser.Parse("SELECT " + columnList.ToString() + " FROM [" + tableName + "]").GetSelect();
          }
          else
          {
            select = ColumnAliasResolver.BuildParser(sources.GetItem(tableName.ToLower()), tableName, true, sqlParser.GetStatement()).GetSelect();
          }
        }
        else
        {
          // Results are recorded under the batch id before the empty result is returned, so a
          // later statement in the batch can read them.
          StoreLastResults(table, records, count, query.GetBatchId());
          MemoryResultSet emptyResult = new MemoryResultSet(Connection, null, null);
          emptyResult.SetRowsAffected(count);
          return emptyResult;
        }
        resolver = new ColumnMetadataResolver(Connection, select, sources, flexibleSchema);
      }

      // A buffered page is read through a ReaderResultSet. Otherwise a MemoryResultSet wraps the
      // records, which are null when an extended source could not fill its buffer.
      if (bufferedPage != null)
      {
        resultSet = new ReaderResultSet(Connection, select, bufferedPage);
      }
      else
      {
        MemoryResultSet memoryResult = new MemoryResultSet(Connection, select, records);
        bool qualifyNames = Connection.GetBoolOption(DbOptions.ADOOpsFullColumnNameForJoins, false);
        bool preferAlias = Connection.GetBoolOption(DbOptions.ADOOpsTableAliasAsPrefix, true);
        memoryResult.SetQualifyNames(qualifyNames);
        memoryResult.SetPreferAlias(preferAlias);
        // Table resolution is switched on only for join queries.
        memoryResult.SetResolveTables(sqlParser.GetStatement() != null && sqlParser.GetStatement().IsJoinQuery());
        resultSet = memoryResult;
      }
      resultSet.SetResolver(resolver);
      resultSet.SetRowsAffected(count);
      resultSet.SetIgnoreTypeErrors(Connection.GetConnectionProperty("ignoretypeerrors"));
      resultSet.Initialize(sources);
      int maxPages = -1;
      // Paging has no page limit (-1) unless the flag test on maxRows passes; the limit then comes
      // from MaxCachePageCount, default 5.
      if (ConnectionModeFlags.HasFlagSixteen(maxRows))
      {
        maxPages = Connection.GetIntOption(DbOptions.MaxCachePageCount, 5);
      }
      IResultSet chained = new ResultSetChain(Connection, resultSet).WithPaging(pageSource, maxPages).GetResultSet();
      // Registering this instance lets its OnNextPage move the provider's page token into the
      // inner result set.
      chained.AddNextPageWatcher(this);
      return chained;
    }

    private MemoryResultSet ReadLastResultInfo(SqlStatement statement, SqlTable table, String batchId)
    {
      // Returns null only when HasSelectClause reports false for the statement. Otherwise it sums
      // affected rows from the LastResultInfo cache table.
      if (!DataConnectionHelper.HasSelectClause(statement))
      {
        return null;
      }
      BulkRowsManager cache = Connection.GetQueryCache();
      SqlTable infoTable = new SqlTable("LastResultInfo");
      IDataStatement stmt = null;
      IResultSet rs = null;
      int affectedRows = 0;
      try
      {
        stmt = cache.CreateSelectStatement(infoTable);
        IDataAccess access = cache.GetDataAccess(infoTable);
        rs = access.ExecuteQuery(stmt, null, 0);
        ColumnInfoCollection columns = new ColumnInfoCollection(rs.GetMetadata());
        int successIndex = columns.FindOrdinal("Success", null);
        int affectedIndex = columns.FindOrdinal("AffectedRows", null);
        while (rs.Next())
        {
          // A plain object is used as the starting value so that a missing AffectedRows column is
          // treated like a non-integer value and falls through to the Success check.
          object value = new object();
          if (affectedIndex >= 0)
          {
            value = rs.GetValue(affectedIndex, 11);
          }
          // Integer AffectedRows values are added, and any other row counts 1 when Success is
          // true. Rows of 2, then null with Success true, give a total of 3.
          if (value is int)
          {
            affectedRows += (int)value;
          }
          else if (successIndex >= 0)
          {
            object success = rs.GetValue(successIndex, 3);
            if (success is bool && (bool)success)
            {
              affectedRows++;
            }
          }
        }
      }
      finally
      {
        // The finally block closes the cache result set and statement whether reading succeeds or
        // throws.
        if (rs != null)
        {
          rs.Close();
        }
        if (stmt != null)
        {
          stmt.Close();
        }
      }
      MemoryResultSet result = new MemoryResultSet(Connection, null, null);
      result.SetRowsAffected(affectedRows);
      // The total is stored with no records for the batch, replacing whatever that batch's results
      // held.
      StoreLastResults(table, null, affectedRows, batchId);
      return result;
    }

    private SqlTable ResolveTable(SqlParser sqlParser, int commandType)
    {
      // For a call, the third token of the original SQL alone becomes the table; with fewer tokens
      // the "DUMMY" fallback applies.
      if (commandType == CALL_COMMAND)
      {
        SqlTokenizer tokenizer = new SqlTokenizer(sqlParser.GetOriginal());
        String[] tableInfo = SqlTokenizerHelper.ParseTableInfo(tokenizer);
        if (tableInfo.Length >= 3)
        {
          return new SqlTable(tableInfo[2]);
        }
      }
      else if (sqlParser.GetStatement() != null)
      {
        return sqlParser.GetStatement().GetTable();
      }
      return new SqlTable("DUMMY");
    }

    private void StoreLastResults(SqlTable table, RecordList<IValueNode> records, int count, String batchId)
    {
      // The object from GetSqlDialect holds the per-batch results that ReadLastResultInfo's caller
      // and later statements rely on.
      QueryResultState state = Connection.GetSqlDialect();
      state.SetResults(table, batchId, records, count);
    }

    protected internal RecordList<IValueNode> ExecuteStatement(IDataStatement stmt, SQLQuery query, QueryParameterCollection parameters,
        int maxRows, object argument, ColumnCollection sqlArgData, int commandMode, AccessMode mode)
    {
      // The metadata builder executes the context into a batch, and the resulting script feeds a
      // row provider. The request is run with retries, and the first error stops the call; only
      // then are the rows fetched, again with retries.
      CommandBatch batch = new CommandBatch();
      StatementContext2 context = new StatementContext2(stmt, query, parameters, maxRows, argument, commandMode, mode, sqlArgData);
      IScriptContext script = GetMetadataBuilder().Execute(context, batch);
      IRowProvider provider = CreateFetcher(script, argument, sqlArgData);
      RetryingRequestHandler handler = new RetryingRequestHandler(Connection, provider);
      handler.ExecuteWithRetry();
      RecordList<FilterCondition2> errors = handler.GetErrors();
      if (errors.CountItems() > 0)
      {
        // Only the first error is thrown; any others are dropped.
        throw errors.GetAt(0);
      }
      return provider.FetchWithRetry();
    }

    /// <summary>
    /// Pairs are kept in a flat list of alternating names and values. A name already present,
    /// matched case-insensitively, gets its value replaced: ["Int","x"] plus ("int","y") gives
    /// ["Int","y"]. An empty name or value adds nothing.
    /// </summary>
    protected internal static void AddTypePair(RecordList<string> pairs, string name, string value)
    {
      if (!StringUtil.IsNullOrEmpty(name) && !StringUtil.IsNullOrEmpty(value))
      {
        if (pairs == null)
        {
          pairs = new RecordList<string>();
        }
        int index = FindTypePairIndex(pairs, name);
        if (index > -1)
        {
          pairs.SetAt(index + 1, value);
        }
        else
        {
          pairs.Add(name);
          pairs.Add(value);
        }
      }
    }

    protected internal static int FindTypePairIndex(RecordList<string> pairs, string name)
    {
      int count = pairs.CountItems();
      // Stepping by two checks only the name slots, so a value equal to the name is never matched.
      for (int i = 0; i < count; i += 2)
      {
        string current = pairs.GetAt(i);
        if (name.Equals(current, StringComparison.OrdinalIgnoreCase))
        {
          return i;
        }
      }
      return -1;
    }

    public virtual IRowProvider CreateFetcher(IScriptContext script, object argument, ColumnCollection sqlArgData)
    {
      IRowProvider provider = new SimpleQueryHandler(GetMetadataBuilder(), script, argument, sqlArgData);
      return provider;
    }

    internal virtual IRowProvider CreateFetcherForQuery(IScriptContext script, object argument, SQLQuery query, ColumnCollection sqlArgData, IRowWriter writer)
    {
      IRowProvider provider;
      // The UseNewHttpApi option selects a streaming handler; otherwise, and by default, a paged
      // handler that also receives the query is used.
      if (Connection.GetBoolOption(DbOptions.UseNewHttpApi, false))
      {
        provider = new StreamQueryHandler(GetMetadataBuilder(), script, argument, sqlArgData, writer);
      }
      else
      {
        provider = new PagedQueryHandler(GetMetadataBuilder(), script, argument, sqlArgData, query, writer);
      }
      return provider;
    }

    internal IResultSet2 CreatePagedResult(SQLQuery query, StatementContext2 context)
    {
      // The strategy comes from the PagingMode option, defaulting to DefaultStrategy. Paged mode
      // runs the script with a null batch, while single and any other mode each get a fresh batch.
      ExecutionStrategy strategy = (ExecutionStrategy)Connection.GetObjectDbOption(DbOptions.PagingMode, ExecutionStrategy.DefaultStrategy);
      int mode = strategy.GetExecutionMode(Connection, query);
      IScriptContext script;
      IResultSet2 result;
      if (mode == ExecutionStrategy.ModePaged)
      {
        script = GetMetadataBuilder().Execute(context, null);
        result = new PagedQueryProvider(this, Connection, script, context.GetHeaders(), context.GetStatement(), context.GetQuery(), context.GetArgument(), context.GetBehavior());
      }
      else if (mode == ExecutionStrategy.ModeSingle)
      {
        script = GetMetadataBuilder().Execute(context, new CommandBatch());
        result = new BufferedPageProvider(this, Connection, script, context.GetHeaders(), context.GetStatement(), context.GetQuery(), context.GetArgument(), context.GetBehavior());
      }
      else
      {
        script = GetMetadataBuilder().Execute(context, new CommandBatch());
        result = new SequentialPageProvider(this, Connection, script, context.GetHeaders(), context.GetStatement(), context.GetQuery(), context.GetArgument(), context.GetBehavior());
      }
      return result;
    }

    internal IResultSet2 CreateSlicedResult(IDataStatement stmt, SQLQuery query, QueryParameterCollection parameters, int maxRows,
        int commandMode, String path, ColumnCollection sqlArgData)
    {
      StatementContext2 context = new StatementContext2(stmt, query, parameters, maxRows, path, commandMode, AccessMode.Read, sqlArgData);
      IScriptContext script;
      IResultSet2 result;
      // With client paging, a SELECT with an offset above 0 uses only the strategy's provider. Any
      // other query pairs that provider with a PagedQueryProvider fallback, and both casts to
      // PageProviderBase must hold.
      if (Connection.IsDbOptionEnabled(DbOptions.ClientPagingMode))
      {
        SqlQueryStatement select = query.GetQuery().GetSelect();
        if (select != null && select.GetOffset() > 0)
        {
          result = CreatePagedResult(query, context);
        }
        else
        {
          PageProviderBase primary = (PageProviderBase)CreatePagedResult(query, context);
          script = GetMetadataBuilder().Execute(context, null);
          PageProviderBase fallback = new PagedQueryProvider(this, Connection, script, context.GetHeaders(), context.GetStatement(), context.GetQuery(), context.GetArgument(), context.GetBehavior());
          result = new ClientPageProvider(Connection, primary, fallback);
        }
      }
      else
      {
        // Parallel paging needs both the ParallelLevel option above 0 and the ParallelLevel
        // property above 1; otherwise the strategy's provider is used.
        if (Connection.GetIntOption(DbOptions.ParallelLevel, 0) > 0 && Connection.GetIntProperty("ParallelLevel", 0) > 1)
        {
          script = GetMetadataBuilder().Execute(context, null);
          result = new ParallelPageProvider(this, Connection, script, context.GetHeaders(), context.GetStatement(), context.GetQuery(), context.GetParameters(), context.GetArgument(), context.GetBehavior(), context.GetHttpMethod());
        }
        else
        {
          result = CreatePagedResult(query, context);
        }
      }
      return result;
    }

    internal MetadataResolver GetMetadataBuilder()
    {
      // The resolver is created once and reused by every later call on this instance.
      if (metadataResolver == null)
      {
        metadataResolver = new MetadataResolver(Host, this);
      }
      return metadataResolver;
    }

    /// <summary>
    /// Being static, the lock is shared by every instance of this class in the process.
    /// </summary>
    internal static ReadWriteLock GenerateSchemaFilesOption = new ReadWriteLock(1, "GenerateSchemaFiles");
  }
}
