/*
 * Turns parsed SQL queries into paged result sets for a chain of data-access objects.
 * ExecuteQueryInternal maps the statement type to an operation code and builds an ITransaction
 * page source, either through CreateStreamingResult or, when a query slicer returns slices,
 * through a QueryChainIterator. A configuration switch then hands that source to BuildResultSet or
 * CreateDeferredResultSet. Both read the inserted and deleted rows from the source and choose a
 * select statement and visitor that shape a PagedResultSet. The ObjectCache, ScriptRegistry and
 * ignored-types list are each built from the connection on first use and then reused by this
 * instance.
 */
using System;
using System.Data;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Registers itself as the watcher of the result sets it builds in CreateDeferredResultSet, so
  /// OnNextPage is called back as pages advance.
  /// </summary>
  internal abstract class DataAccessBase2 : IDataAccess, IQueryEvaluation, INextPageWatcher {
    private ScriptRegistry scriptRegistry;
    /// <summary>
    /// The next link in the access chain; when it is null, PrepareQuery returns null.
    /// </summary>
    protected internal EvdeFen.Sql.IDataAccess nextAccess;
    /// <summary>
    /// Holds a ConnectionBase because the constructor and SetConnection cast to it; passing any
    /// other IDataConnection throws InvalidCastException.
    /// </summary>
    protected internal ConnectionBase connection;
    /// <summary>
    /// Stays null until the first MapIgnoredType call, which fills it from the "ignoretypes"
    /// property once; later changes to that property are not seen.
    /// </summary>
    private ItemList<string> ignoredTypes = null;
    /// <summary>
    /// Created on the first GetQueryBuilder call with this instance as its owner, then reused by
    /// every request this object builds.
    /// </summary>
    private ObjectCache objectCache = null;
    protected internal DataAccessBase2(EvdeFen.Sql.IDataConnection connection, IDataAccess next) {
      this.connection = (ConnectionBase)connection;
      this.nextAccess = next;
    }
    /// <summary>
    /// Only the connection is replaced; the cached ObjectCache, ScriptRegistry and ignored-types
    /// list built from the previous connection stay as they are.
    /// </summary>
    public virtual void SetConnection(EvdeFen.Sql.IDataConnection connection) {
      this.connection = (ConnectionBase)connection;
    }
    public EvdeFen.Sql.DbOption GetDbOption() {
      EvdeFen.Sql.DbOption option = this.connection.GetDbOptionDefinition();
      return option;
    }
    public abstract bool GetAutoCommit();
    public abstract void SetAutoCommit(bool autoCommit);
    public abstract void BeginTransaction();
    public abstract void CommitTransaction();
    public abstract void RollbackTransaction();
    public abstract int GetIsolationLevel();
    public abstract void SetIsolationLevel(int level);
    public abstract void Reset();
    public abstract string[] GetCatalogs();
    public abstract SchemaInfo[] GetSchemas(string catalog);
    public abstract TableInfo[] GetTables(string catalog, string schema, string table);
    public abstract TableInfo[] GetViews(string catalog, string schema, string view);
    public abstract ColumnInfo[] GetColumns(string catalog, string schema, string table);
    public abstract IndexInfo[] GetIndexes(string catalog, string schema, string table);
    public abstract SpInfo[] GetProcedures(string catalog, string schema, string procedure);
    public abstract SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
    public IDataAccess GetNext() {
      IDataAccess next = this.nextAccess;
      return next;
    }
    /// <summary>
    /// Does no work of its own and returns whatever the next access produces, or null at the end of
    /// the chain.
    /// </summary>
    public virtual IResultSet PrepareQuery(SQLQuery query) {
      IResultSet result;
      if (this.nextAccess != null) {
        result = this.nextAccess.PrepareQuery(query);
      }
      else {
        result = null;
      }
      return result;
    }
    public abstract IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows);
    /// <summary>
    /// Pages of any type other than PagedResultSet are ignored; for a PagedResultSet the
    /// NextPageToken value row is rebuilt from its current page source.
    /// </summary>
    public void OnNextPage(object page) {
      if (page is PagedResultSet) {
        PagedResultSet resultSet = (PagedResultSet)page;
        this.AddNextPageToken(resultSet);
      }
    }
    public void OnPageEnd(PageInfo info) {
    }
    public abstract void TestConnection();
    public abstract void Connect();
    public abstract void Disconnect();
    /// <summary>
    /// Rows come only from statements that the editor writes into the fresh batch. When
    /// ResolveObject finds nothing for the request state, no editor is created and TakeStatements
    /// returns what the untouched batch holds.
    /// </summary>
    public ItemList<ResultRow> LoadSchemaRows(string name, bool isTable) {
      PropertyMap state = new PropertyMap();
      state.ReplaceValue("@info", "1");
      string path = this.BuildFilePath(name, isTable);
      QueryRequest request = QueryRequest.CreateWithState(path, state);
      ObjectCache cache = this.GetQueryBuilder();
      StatementBatch batch = new StatementBatch();
      ObjectInfo info = cache.ResolveObject((string)request.GetState());
      if (info != null) {
        ISchemaEditor editor = cache.CreateRequest(request, batch);
        cache.ApplyObjectInfo(editor, info);
      }
      ItemList<ResultRow> rows = batch.TakeStatements();
      return rows;
    }
    public virtual IQueryEvaluationResult CanExecute(SQLQuery query) {
      IQueryEvaluation evaluation = this.connection.GetQueryEvaluation();
      IQueryEvaluationResult result = evaluation.CanExecute(query);
      return result;
    }
    public EvdeFen.Sql.IDataConnection GetConnection() {
      EvdeFen.Sql.IDataConnection result = this.connection;
      return result;
    }
    /// <summary>
    /// A name that already contains a dot is treated as having its own extension. Otherwise tables
    /// get ".rsd" and procedures get ".mirorel", e.g. "Orders" becomes "&lt;location&gt;/Orders.rsd".
    /// </summary>
    protected internal string BuildFilePath(string name, bool isTable) {
      string path;
      if (name.IndexOf('.') >= 0) {
        path = DataAccessBase2.CombinePath(this.connection.GetResolvedLocation(), name);
      }
      else {
        // With a resolved location of "data/" and name "Orders" for a table, CombinePath gives
        // "data/Orders" and the suffix makes it "data/Orders.rsd".
        path = DataAccessBase2.CombinePath(this.connection.GetResolvedLocation(), name) + (isTable ? ".rsd" : ".mirorel");
      }
      return path;
    }
    /// <summary>
    /// For command type 4, the callable's procedure name is used first, then the exec's table name,
    /// then the third token that Q returns for the original text. Fewer than three tokens gives "".
    /// Other command types use the statement's table name, or "" when there is no statement.
    /// </summary>
    protected internal static string ResolveTableName(SqlParser parser, int commandType) {
      SqlTokenizer tokenizer;
      string[] tokens;
      string tableName;
      if (commandType == 4) {
        if (parser.GetCallable() != null) {
          tableName = parser.GetCallable().GetSPName();
        }
        else if (parser.GetExec() != null) {
          tableName = parser.GetExec().GetTableName();
        }
        else {
          tokenizer = new SqlTokenizer(parser.GetOriginal());
          tokens = TokenSkipper.Q(tokenizer);
          if (tokens.Length >= 3) {
            tableName = tokens[2];
          }
          else {
            tableName = "";
          }
        }
      }
      else if (parser.GetStatement() != null) {
        tableName = parser.GetStatement().GetTableName();
      }
      else {
        tableName = "";
      }
      return tableName;
    }
    /// <summary>
    /// Maps a type name to "string" when it is ignored or null, and otherwise returns it unchanged.
    /// For example, with ignoretypes "Date,Int" the list becomes {"date","int"}, so "DATE" maps to
    /// "string" and "bool" stays "bool". An entry of "*" maps every type to "string".
    /// </summary>
    protected internal string MapIgnoredType(string type) {
      string mapped = type;
      if (this.ignoredTypes == null) {
        this.ignoredTypes = new ItemList<string>();
        string value = this.connection.GetConnectionProperty("ignoretypes");
        // A missing or empty property leaves the list empty, and the count check below then skips
        // the lookup entirely.
        if (value != null && !value.Equals("")) {
          value = value.ToLower();
          try {
            string[] types = Utilities.SplitChar(value, ',');
            for (int i = 0; i < types.Length; i++) {
              this.ignoredTypes.Add(types[i]);
            }
          }
          catch (Exception ex) {
            // Any failure while splitting becomes an InvalidConnectionProperty error that carries
            // the original exception and the lowercased value.
            throw ErrorFactory.W("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", ex, new object[1] {
              value
            });
          }
        }
      }
      if (this.ignoredTypes.CountItems() > 0 && (this.ignoredTypes.Contains("*") || (type != null && this.ignoredTypes.Contains(type.ToLower())))) {
        mapped = "string";
      }
      // Ensures that a null input never comes back as null, even when no types are ignored.
      if (mapped == null) {
        mapped = "string";
      }
      string result = mapped;
      return result;
    }
    /// <summary>
    /// The provider name is chosen only once. It is a fixed default when the connection supports
    /// multiple schemas. Otherwise it is the connection's schema name, falling back to the same
    /// default when that name is null or empty. Later schema changes do not affect the cached
    /// registry.
    /// </summary>
    protected internal ScriptRegistry GetSchemaInfo() {
      string provider;
      if (this.scriptRegistry == null) {
        if (this.connection.GetDbOptionBool(DbOptions.SupportsMultipleSchemas)) {
          provider = "Snowflake";
        }
        else {
          provider = this.connection.GetSchemaName();
          if (Utilities.IsNullOrEmpty(provider)) {
            provider = "Snowflake";
          }
        }
        this.scriptRegistry = ScriptRegistry.ForProvider(provider);
      }
      ScriptRegistry registry = this.scriptRegistry;
      return registry;
    }
    protected virtual IResultSet ExecuteQueryInternal(SQLQuery query, QueryParameterCollection parameters, int maxRows, string context, PropertyMap options) {
      int operation = 0;
      int commandType = query.GetCommandType();
      SqlParser parser = query.GetQuery();
      // The operation code stays 0 for command type 4, for stored procedures and for any statement
      // type not listed. Otherwise UPDATE or MERGE gives 2, INSERT or UPSERT gives 1, DELETE gives
      // 3 and GETDELETED gives 4.
      if (commandType != 4 && !parser.IsStoredProcedure()) {
        if (parser.GetStatementType() == StatementType.UPDATE || parser.GetStatementType() == StatementType.MERGE) {
          operation = 2;
        }
        else if (parser.GetStatementType() == StatementType.INSERT || parser.GetStatementType() == StatementType.UPSERT) {
          operation = 1;
        }
        else if (parser.GetStatementType() == StatementType.DELETE) {
          operation = 3;
        }
        else if (parser.GetStatementType() == StatementType.GETDELETED) {
          operation = 4;
        }
      }
      ITransaction transaction = null;
      try {
        ColumnInfoCollection extensionColumns = this.connection.GetExtensionColumns();
        // Only the page source gets the query restricted to the extension columns; both result
        // builders below still receive the unrestricted query.
        SQLQuery restricted = DataHelper.RestrictQueryColumns(query, extensionColumns);
        IRewriteRule slicer = (IRewriteRule)this.connection.GetDbOptionObject(DbOptions.QuerySlicer);
        // A slicer returning null or an empty array falls back to a single streaming source, the
        // same as having no slicer.
        if (slicer == null) {
          transaction = this.CreateStreamingResult(restricted, parameters, maxRows, operation, context, options);
        }
        else {
          SQLQuery[] slices = slicer.Rewrite(this.connection, restricted);
          if (slices != null && slices.Length > 0) {
            transaction = new QueryChainIterator(this, slices, parameters, maxRows, operation, context, options);
          }
          else {
            transaction = this.CreateStreamingResult(restricted, parameters, maxRows, operation, context, options);
          }
        }
        // Defaults to false, so BuildResultSet is used unless the configuration enables the new
        // result-set policy.
        if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.UseNewResultSetPolicy, false)) {
          IResultSet deferred = this.CreateDeferredResultSet(query, maxRows, transaction);
          return deferred;
        }
        IResultSet resultSet = this.BuildResultSet(query, maxRows, transaction);
        return resultSet;
      }
      catch (Exception) {
        // When a page source was already created before the failure, Begin is called on it; the
        // rethrow then keeps the original exception and stack trace.
        if (transaction != null) {
          transaction.Begin();
        }
        throw;
      }
    }
    /// <summary>
    /// Produces one of three shapes. Select, GETDELETED, XML, schema-only and pass-through queries
    /// get a PagedResultSet. Other statements with a select clause get a count of true "Success"
    /// values. Everything else gets a RowCountResultSet. The table falls back to "DUMMY" when
    /// neither the statement nor the tokens name one.
    /// </summary>
    protected internal ResultSetBase2 BuildResultSet(SQLQuery query, int maxRows, ITransaction transaction) {
      SqlParser parser = query.GetQuery();
      SqlTable table = null;
      int affected = 1;
      if (parser.GetStatement() != null) {
        table = parser.GetStatement().GetTable();
      }
      else if (query.GetCommandType() == 4) {
        SqlTokenizer tokenizer = new SqlTokenizer(parser.GetOriginal());
        string[] tokens = TokenSkipper.Q(tokenizer);
        if (tokens.Length >= 3) {
          table = new SqlTable(tokens[2]);
        }
      }
      if (table == null) {
        table = new SqlTable("DUMMY");
      }
      string schemaMode = this.GetDbOption().GetResultsIncludeSchema();
      ItemList<ResultRow> inserted;
      try {
        inserted = transaction.GetInserted();
      }
      catch (KeyNotFoundError) {
        // The KeyNotFoundError is rethrown unless the connection flag "ThrowsKeyNotFound" is true.
        // When tolerated, the result has no rows, no schema mode and 0 affected rows instead of 1.
        if (!this.connection.GetFlag("ThrowsKeyNotFound", false)) {
          throw;
        }
        inserted = new ItemList<ResultRow>();
        schemaMode = "";
        affected = 0;
      }
      bool passThrough = DataHelper.IsPassThroughQuery(this.connection, query);
      bool schemaOnly = DataHelper.RequiresSchemaOnly(query, this.connection);
      ResultSetBase2 result;
      if (parser.GetSelect() != null || parser.GetGetDeleted() != null || parser.GetXml() != null || schemaOnly || passThrough) {
        ISqlQueryVisitor visitor = null;
        ItemList<ResultRow> deleted = transaction.GetDeleted();
        // A non-empty schema mode, or a pass-through query, is reset to null when there are no
        // deleted rows, which selects the binder path. With deleted rows present, a pass-through
        // query forces "FullSchema". An empty option without pass-through is left as it is.
        if (!Utilities.IsNullOrEmpty(schemaMode) || passThrough) {
          if (deleted != null) {
            if (passThrough) {
              schemaMode = "FullSchema";
            }
          }
          else {
            schemaMode = null;
          }
        }
        SqlParser resultParser;
        if (Utilities.IsNullOrEmpty(schemaMode)) {
          TypedHashtable<string, ColumnInfoCollection> tables;
          if (schemaOnly) {
            ColumnInfoCollection columns = transaction.GetIsolation();
            // When y() on the isolation columns returns 0, an empty RowCountResultSet is returned
            // at once and no paged result is built.
            if (columns.y() == 0) {
              result = new RowCountResultSet(0);
              return result;
            }
            tables = new TypedHashtable<string, ColumnInfoCollection>();
            tables.SetItem(table.GetName().ToLower(), columns);
            resultParser = SqlQueryBinder.CreateParser(columns, table.GetName(), false);
          }
          else {
            tables = this.connection.GetStatementTables(parser.GetStatement());
            if (parser.GetSelect() != null && parser.GetSelect().IsAsteriskQuery()) {
              resultParser = SqlWildcardExpander.ExpandParserWithTables(parser, tables, null);
            }
            else if (parser.GetGetDeleted() != null) {
              StringBuilder columnList;
              columnList = new StringBuilder();
              // For GETDELETED, the columns come from the DELETEBY value that uT gives for the
              // first inserted row. For example, "Id,Version" on table Orders yields "SELECT [Id],
              // [Version] FROM [Orders]". Without that value, the table's columns are looked up by
              // its lowercased name.
              if (inserted.CountItems() > 0) {
                string deleteBy = inserted.GetItem(0).uT("DELETEBY");
                if (!Utilities.IsNullOrEmpty(deleteBy)) {
                  string[] keys = Utilities.SplitByCharOptions(deleteBy, true, ',');
                  for (int i = 0; i < keys.Length; i++) {
                    string key = keys[i];
                    if (columnList.Length > 0) {
                      columnList.Append(", ");
                    }
                    columnList.Append("[").Append(key).Append("]");
                  }
                }
              }
              string tableName = table.GetName();
              if (columnList.Length > 0) {
                resultParser = SqlParser.Parse("SELECT " + columnList + " FROM [" + tableName + "]");
              }
              else {
                resultParser = SqlQueryBinder.CreateSchemaParser(tables.GetItem(tableName.ToLower()), tableName, true, parser.GetStatement());
              }
            }
            else {
              resultParser = parser;
            }
          }
          // Formulas are loaded from the original parser even when the result parser was
          // rewritten, so the binder sees the query's own formulas.
          FormulaRegistry registry = new FormulaRegistry(this.connection);
          registry.LoadFrom(parser, null);
          visitor = new SqlQueryBinder(this.connection, registry, table.GetCatalog(), table.GetSchema(), table.GetName(), tables);
        }
        else if (StringSlicer.t(schemaMode, "FullSchema")) {
          visitor = new MetadataSchemaVisitor(this.connection, table.GetName(), inserted, deleted);
          resultParser = SqlQueryBinder.CreateSchemaParser(((MetadataSchemaVisitor)visitor).GetColumnInfoSet(), table.GetName(), false, parser.GetStatement());
        }
        else {
          // Any schema mode that is neither empty nor matched by t against "FullSchema" fails with
          // a "Keyword not supported" error.
          throw new DetailedException("", ErrorFactory.Q("Keyword not supported: '{0}'", new object[1] {
            schemaMode
          }));
        }
        // The visitor runs only when the result parser has a select; otherwise the paged result
        // uses the parser's statement unbound.
        if (resultParser.GetSelect() != null) {
          resultParser.GetSelect().Accept(visitor);
        }
        bool fullColumnNames = this.connection.GetOptionFlag(DbOptions.ADOOpsFullColumnNameForJoins, false);
        bool aliasPrefix = this.connection.GetOptionFlag(DbOptions.ADOOpsTableAliasAsPrefix, true);
        bool isJoin = parser.GetStatement() != null && parser.GetStatement().IsJoinQuery();
        // The transaction becomes the page source so that later pages are fetched from it. The
        // rows affected are -1 for queries, and maxRows also carries the cache flag tested by
        // HasBitSixteen. InitializeCache is called once every option has been set.
        PagedResultSet pagedResult = new PagedResultSet(resultParser.GetStatement(), (IConnectionExt)this.connection, null);
        pagedResult.SetRows(inserted);
        pagedResult.SetPageSource(transaction);
        pagedResult.SetRowsAffected(-1);
        pagedResult.SetCacheEnabled(CacheModeFlags.HasBitSixteen(maxRows));
        pagedResult.SetSingleTable(fullColumnNames);
        pagedResult.SetUseTableAlias(aliasPrefix);
        pagedResult.SetQualifyColumns(isJoin);
        pagedResult.InitializeCache();
        result = pagedResult;
      }
      else if (DataHelper.HasSelectClause(parser.GetStatement())) {
        BulkRowsTable cache = this.connection.GetQueryCache();
        IResultSet lastResults = cache.SelectTable("LastResultInfo");
        int successIndex = new ColumnInfoCollection(lastResults.GetMetadata()).FindOrdinal("Success", null);
        int successCount = 0;
        // Only boolean true values are counted; false, null and non-boolean values are skipped.
        // For example, rows with true, false and null give a count of 1.
        while (lastResults.Next()) {
          object value = lastResults.GetValue(successIndex, 3);
          if (value is bool) {
            if ((bool)value) {
              successCount++;
            }
          }
        }
        result = new RowCountResultSet((ItemList<ResultRow>)null, successCount);
      }
      else {
        // Inserted rows are passed only when there are any; affected is 1, or 0 after a tolerated
        // KeyNotFoundError.
        result = new RowCountResultSet((inserted.CountItems() > 0) ? inserted : null, affected);
      }
      return result;
    }
    protected internal IResultSet CreateDeferredResultSet(SQLQuery query, int maxRows, ITransaction transaction) {
      SqlParser parser = query.GetQuery();
      SqlTable table = this.GetTargetTable(parser, query.GetCommandType());
      int affected = -1;
      if (table == null) {
        table = new SqlTable("DUMMY");
      }
      ItemList<ResultRow> inserted = null;
      try {
        inserted = transaction.GetInserted();
      }
      catch (KeyNotFoundError) {
        if (!this.connection.GetFlag("ThrowsKeyNotFound", false)) {
          throw;
        }
        inserted = new ItemList<ResultRow>();
        // A tolerated KeyNotFoundError sets the affected count to 0 only for UPDATE, INSERT and
        // DELETE; other statements keep -1.
        if (parser.GetStatement() != null && (parser.GetUpdate() != null || parser.GetInsert() != null || parser.GetDelete() != null)) {
          affected = 0;
        }
      }
      PagedResultSet pagedResult = this.CreateSuccessCountResult(parser.GetStatement(), table, query.GetBatchId());
      IResultSet result;
      if (pagedResult != null) {
        result = pagedResult;
      }
      else {
        ItemList<ResultRow> deleted = transaction.GetDeleted();
        if (inserted != null && inserted.CountItems() > 0) {
          // When uT yields a non-empty "@affectedrows" value for the first row, for example "5",
          // the affected count becomes 5 and that row is removed so it is not returned as data. An
          // unparsable value gives -1.
          string affectedRows = inserted.GetItem(0).uT("@affectedrows");
          if (!Utilities.IsNullOrEmpty(affectedRows)) {
            affected = Utilities.ParseIntOrDefault(affectedRows, -1);
            inserted.RemoveAt(0);
          }
        }
        TypedHashtable<string, ColumnInfoCollection> tables = null;
        ISqlQueryVisitor visitor = null;
        SqlQueryStatement select = null;
        // Deleted rows take priority over the statement type: their presence always selects the
        // metadata visitor and the schema built from it.
        if (deleted != null && deleted.CountItems() > 0) {
          visitor = new MetadataSchemaVisitor(this.connection, table.GetName(), inserted, deleted);
          select = SqlQueryBinder.CreateSchemaParser(((MetadataSchemaVisitor)visitor).GetColumnInfoSet(), table.GetName(), false, parser.GetStatement()).GetSelect();
        }
        else {
          if (parser.GetSelect() != null) {
            tables = this.connection.GetStatementTables(parser.GetStatement());
            if (parser.GetSelect().IsAsteriskQuery()) {
              select = SqlWildcardExpander.ExpandParserWithTables(parser, tables, null).GetSelect();
            }
            else {
              select = parser.GetSelect();
            }
          }
          else if (parser.GetGetDeleted() != null) {
            tables = this.connection.GetStatementTables(parser.GetStatement());
            StringBuilder columnList = new StringBuilder();
            if (inserted.CountItems() > 0) {
              string deleteBy = inserted.GetItem(0).uT("DELETEBY");
              if (!Utilities.IsNullOrEmpty(deleteBy)) {
                string[] keys = Utilities.SplitByCharOptions(deleteBy, true, ',');
                for (int i = 0; i < keys.Length; i++) {
                  string key = keys[i];
                  if (columnList.Length > 0) {
                    columnList.Append(", ");
                  }
                  columnList.Append("[").Append(key).Append("]");
                }
              }
            }
            string tableName = table.GetName();
            if (columnList.Length > 0) {
              select = SqlParser.Parse("SELECT " + columnList + " FROM [" + tableName + "]").GetSelect();
            }
            else {
              select = SqlQueryBinder.CreateSchemaParser(tables.GetItem(tableName.ToLower()), tableName, true, parser.GetStatement()).GetSelect();
            }
          }
          else if (DataHelper.RequiresSchemaOnly(query, this.connection)) {
            ColumnInfoCollection columns = transaction.GetIsolation();
            if (columns.y() > 0) {
              tables = new TypedHashtable<string, ColumnInfoCollection>();
              tables.SetItem(table.GetName().ToLower(), columns);
              select = SqlQueryBinder.CreateParser(columns, table.GetName(), false).GetSelect();
            }
            else {
              select = null;
            }
          }
          else {
            // The outcome is stored in the connection settings, and both select and rows are
            // cleared, so the result carries only the affected count.
            this.RecordLastResult(table, inserted, affected, query.GetBatchId());
            select = null;
            inserted = null;
          }
          if (select != null) {
            FormulaRegistry registry = new FormulaRegistry(this.connection);
            registry.LoadFrom(parser, null);
            visitor = new SqlQueryBinder(this.connection, registry, table.GetCatalog(), table.GetSchema(), table.GetName(), tables);
          }
          else {
            visitor = null;
          }
        }
        if (select != null && visitor != null) {
          select.Accept(visitor);
        }
        bool fullColumnNames = this.connection.GetOptionFlag(DbOptions.ADOOpsFullColumnNameForJoins, false);
        bool aliasPrefix = this.connection.GetOptionFlag(DbOptions.ADOOpsTableAliasAsPrefix, true);
        bool isJoin = parser.GetStatement() != null && parser.GetStatement().IsJoinQuery();
        pagedResult = new PagedResultSet((SqlStatement)select, (IConnectionExt)this.connection, null);
        pagedResult.SetRows(inserted);
        pagedResult.SetPageSource(transaction);
        pagedResult.SetRowsAffected(affected);
        pagedResult.SetCacheEnabled(CacheModeFlags.HasBitSixteen(maxRows));
        pagedResult.SetSingleTable(fullColumnNames);
        pagedResult.SetUseTableAlias(aliasPrefix);
        pagedResult.SetQualifyColumns(isJoin);
        // Must be registered before pages advance, so that OnNextPage can refresh the
        // NextPageToken row for each new page.
        pagedResult.AddNextPageWatcher(this);
        // With "ShowAPICallColumn" set, the token row is added now as well, so the first page
        // already exposes it.
        if (this.connection.GetFlag("ShowAPICallColumn", false)) {
          this.AddNextPageToken(pagedResult);
        }
        pagedResult.InitializeCache();
        result = pagedResult;
      }
      return result;
    }
    /// <summary>
    /// Creates an empty record, calls Tn on it with "NextPageToken" and the page source's id, and
    /// installs it as the value source. Nothing happens when there is no page source.
    /// </summary>
    private void AddNextPageToken(PagedResultSet resultSet) {
      ITransaction source = resultSet.GetPageSource();
      if (source != null) {
        ResultRow row = RecordFactory.CreateEmpty();
        row.Tn("NextPageToken", source.GetId());
        resultSet.SetValueSource(row);
      }
    }
    /// <summary>
    /// Returns null for statements without a select clause, so the caller builds the full result.
    /// Otherwise it counts true "Success" values in the "LastResultInfo" cache table, records that
    /// count with no rows, and returns a row-less result carrying only the count.
    /// </summary>
    private PagedResultSet CreateSuccessCountResult(SqlStatement statement, SqlTable table, string batchId) {
      PagedResultSet result;
      if (DataHelper.HasSelectClause(statement)) {
        BulkRowsTable cache = this.connection.GetQueryCache();
        IResultSet lastResults = cache.SelectTable("LastResultInfo");
        int successIndex = new ColumnInfoCollection(lastResults.GetMetadata()).FindOrdinal("Success", null);
        int successCount = 0;
        while (lastResults.Next()) {
          object value = lastResults.GetValue(successIndex, 3);
          if (value is bool) {
            if ((bool)value) {
              successCount++;
            }
          }
        }
        PagedResultSet countResult = new PagedResultSet((ItemList<ResultRow>)null, (SqlStatement)null, null, null);
        countResult.SetRowsAffected(successCount);
        this.RecordLastResult(table, null, successCount, batchId);
        result = countResult;
      }
      else {
        result = null;
      }
      return result;
    }
    /// <summary>
    /// The command-type-4 and no-statement branches fall back to "DUMMY". The statement branch
    /// returns whatever GetTable gives, which is why the caller still checks for null.
    /// </summary>
    private SqlTable GetTargetTable(SqlParser parser, int commandType) {
      SqlTable table;
      if (commandType == 4) {
        SqlTokenizer tokenizer = new SqlTokenizer(parser.GetOriginal());
        string[] tokens = TokenSkipper.Q(tokenizer);
        if (tokens.Length >= 3) {
          table = new SqlTable(tokens[2]);
        }
        else {
          table = new SqlTable("DUMMY");
        }
      }
      else if (parser.GetStatement() != null) {
        table = parser.GetStatement().GetTable();
      }
      else {
        table = new SqlTable("DUMMY");
      }
      return table;
    }
    private void RecordLastResult(SqlTable table, ItemList<ResultRow> rows, int affected, string batchId) {
      ResultState state = this.connection.GetSettings();
      state.Initialize(table, batchId, rows, affected);
    }
    /// <summary>
    /// The request and editor are wrapped in a runner from the overridable CreateRequestContext,
    /// then run through a RetryingRequestExecutor. If the list returned by s holds any items, the
    /// first is thrown and later ones are ignored; otherwise the runner's results are returned.
    /// </summary>
    protected internal ItemList<ResultRow> CreateQueryResult(SQLQuery query, QueryParameterCollection parameters, int maxRows, object context, PropertyMap options, int operation, AccessMode mode) {
      StatementBatch batch = new StatementBatch();
      QueryRequest request = new QueryRequest(query, parameters, maxRows, context, operation, mode, options);
      ISchemaEditor editor = this.GetQueryBuilder().CreateRequest(request, batch);
      IQueryRunner runner = this.CreateRequestContext(editor, context, options);
      RetryingRequestExecutor executor = new RetryingRequestExecutor(this.connection, runner);
      executor.Reset();
      ItemList<FilterRule> errors = executor.s();
      if (errors.CountItems() > 0) {
        throw errors.GetItem(0);
      }
      ItemList<ResultRow> rows = runner.GetResults();
      return rows;
    }
    protected internal string GetCatalogOrDefault(string catalog) {
      string result;
      // Only null falls back to the connection's catalog; an empty string is kept as given.
      if (catalog == null) {
        catalog = this.connection.GetCatalogName();
      }
      result = catalog;
      return result;
    }
    protected internal string GetSchemaOrDefault(string schema) {
      string result;
      // Only null falls back to the connection's schema; an empty string is kept as given.
      if (schema == null) {
        schema = this.connection.GetSchemaName();
      }
      result = schema;
      return result;
    }
    /// <summary>
    /// Both arguments must be non-null. One trailing slash is stripped, then a trailing "db.rsc". A
    /// name starting with "/" is appended directly, and an empty location yields the name alone.
    /// For example, "data/" with "Orders" gives "data/Orders", and "" with "Orders" gives "Orders".
    /// </summary>
    protected internal static string CombinePath(string location, string name) {
      string path;
      if (location.EndsWith("/")) {
        location = StringSlicer.g(location, 0, location.Length - 1);
      }
      if (location.EndsWith("db.rsc")) {
        location = StringSlicer.g(location, 0, location.Length - "db.rsc".Length);
      }
      if (name.StartsWith("/")) {
        path = location + name;
      }
      else if (!Utilities.IsNullOrEmpty(location)) {
        path = location + "/" + name;
      }
      else {
        path = name;
      }
      return path;
    }
    /// <summary>
    /// The list alternates keys and values. A key already present, compared case-insensitively, has
    /// its value replaced. For example, ["Accept","a"] with ("accept","b") becomes ["Accept","b"].
    /// Calls with an empty key or value change nothing.
    /// </summary>
    protected internal static void AddKeyValue(ItemList<string> list, string key, string value) {
      if (!Utilities.IsNullOrEmpty(key) && !Utilities.IsNullOrEmpty(value)) {
        if (list == null) {
          list = new ItemList<string>();
        }
        int index = DataAccessBase2.IndexOfKey(list, key);
        if (index > -1) {
          list.SetItem(index + 1, value);
        }
        else {
          list.Add(key);
          list.Add(value);
        }
      }
    }
    protected internal static int IndexOfKey(ItemList<string> list, string key) {
      int count = list.CountItems();
      // Only even positions are checked, so a value that happens to equal the key is never
      // matched.
      for (int i = 0; i < count; i += 2) {
        string item = list.GetItem(i);
        if (key.Equals(item, StringComparison.OrdinalIgnoreCase)) {
          return i;
        }
      }
      return -1;
    }
    public virtual IQueryRunner CreateRequestContext(ISchemaEditor editor, object context, PropertyMap options) {
      IQueryRunner runner = new DataRequestHandler(this.GetQueryBuilder(), editor, context, options);
      return runner;
    }
    /// <summary>
    /// The configuration switch defaults to the QueryPageIterator, which is the only one of the two
    /// that also receives the query.
    /// </summary>
    internal virtual IQueryRunner CreateRequestHandler(ISchemaEditor editor, object context, SQLQuery query, PropertyMap options, IEventListener listener) {
      IQueryRunner runner;
      if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.UseNewHttpApi, false)) {
        runner = new ProviderPageIterator(this.GetQueryBuilder(), editor, context, options, listener);
      }
      else {
        runner = new QueryPageIterator(this.GetQueryBuilder(), editor, context, options, query, listener);
      }
      return runner;
    }
    internal PageProviderBase CreatePagedResult(SQLQuery query, QueryRequest request) {
      // Defaults to Serial when the option is unset. A parallel level gets an editor without a
      // batch, while the sequential provider gets a fresh StatementBatch.
      ConcurrencyMode mode = (ConcurrencyMode)this.connection.GetDbOptionObjectOr(DbOptions.PagingMode, ConcurrencyMode.Serial);
      PageProviderBase provider;
      if (mode.ResolveLevel(this.connection, query) == ConcurrencyMode.ParallelLevel) {
        ISchemaEditor editor = this.GetQueryBuilder().CreateRequest(request, null);
        provider = new ThreadedPageProvider(this, this.connection, editor, request.GetHeaders(), request.GetQuery(), request.GetState(), request.GetBehavior());
      }
      else {
        StatementBatch batch = new StatementBatch();
        ISchemaEditor editor = this.GetQueryBuilder().CreateRequest(request, batch);
        provider = new SequentialPageProvider(this, this.connection, editor, request.GetHeaders(), request.GetQuery(), request.GetState(), request.GetBehavior());
      }
      return provider;
    }
    internal ITransaction CreateStreamingResult(SQLQuery query, QueryParameterCollection parameters, int maxRows, int operation, string context, PropertyMap options) {
      QueryRequest request = new QueryRequest(query, parameters, maxRows, context, operation, AccessMode.e, options);
      ITransaction transaction;
      // Client paging needs both the database option and the "UseClientSidePaging" flag. A select
      // with a positive offset uses the configured provider alone. Otherwise a PageRouter combines
      // that provider with a threaded one.
      if (this.connection.GetDbOptionBool(DbOptions.ClientPagingMode) && this.connection.GetFlag("UseClientSidePaging", false)) {
        SqlQueryStatement select = query.GetQuery().GetSelect();
        if (select != null && select.GetOffset() > 0) {
          transaction = this.CreatePagedResult(query, request);
        }
        else {
          PageProviderBase serverPages = this.CreatePagedResult(query, request);
          ISchemaEditor editor = this.GetQueryBuilder().CreateRequest(request, null);
          PageProviderBase clientPages = new ThreadedPageProvider(this, this.connection, editor, request.GetHeaders(), request.GetQuery(), request.GetState(), request.GetBehavior());
          transaction = new PageRouter(serverPages, clientPages);
        }
      }
      else if (this.connection.GetDbOptionInt(DbOptions.ParallelLevel, 0) > 0 && this.connection.GetIntOption("ParallelLevel", 0) > 1) {
        ISchemaEditor editor = this.GetQueryBuilder().CreateRequest(request, null);
        transaction = new ParallelPageProvider(this, this.connection, editor, request.GetHeaders(), request.GetQuery(), request.GetParameters(), request.GetState(), request.GetBehavior(), request.GetMode());
      }
      else {
        transaction = this.CreatePagedResult(query, request);
      }
      return transaction;
    }
    internal ObjectCache GetQueryBuilder() {
      ObjectCache cache;
      if (this.objectCache == null) {
        this.objectCache = new ObjectCache(this.connection, this);
      }
      cache = this.objectCache;
      return cache;
    }
    /// <summary>
    /// A single lock shared by every instance of every subclass, created when the type is
    /// initialized.
    /// </summary>
    internal static HybridRwLock GenerateSchemaFilesSetting = new HybridRwLock(1, "GenerateSchemaFiles");
  }
}
