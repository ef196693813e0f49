/*
 * Serves catalog metadata (tables, columns, procedures and procedure parameters) from meta tables
 * in a store obtained through connection.GetQueryBuilder(false). When the store holds no matching
 * rows, it falls back to a wrapped IDataAccess. Each lookup builds a parameterized WHERE text with
 * AppendEqualsFilter and AppendInFilter, then reads it through QueryMetaTable and a typed row
 * reader. On a miss it fetches from the wrapped source and writes the rows back with CacheRows or
 * CacheAllColumns. Transaction, connection and statement calls go straight to the wrapped source.
 * Store errors are mostly absorbed: a failed read counts as a miss, and a failed write drops the
 * meta table.
 */
namespace SqlFunctions {
  using EvdeFen.Sql;
  using System;

  class CachingDataAccess : IDataAccess {
    /// <summary>
    /// Set by casting the constructor argument, so passing any other IDataConnection throws there.
    /// The metadata methods use it without a null check.
    /// </summary>
    private DataConnection connection;
    /// <summary>
    /// The wrapped source. Pass-through members tolerate null, but every metadata miss calls it
    /// directly and so needs it set.
    /// </summary>
    private IDataAccess next;
    private ILogger logger;

    public CachingDataAccess(IDataConnection connection, IDataAccess next) {
      this.connection = (DataConnection) connection;
      // The logger stays null when no connection is given, and each log call below checks for
      // that.
      this.logger = (this.connection == null) ? null : this.connection.GetLogger();
      this.next = next;
    }
    /// <summary>
    /// Pass-through members share one rule: with no wrapped source they do nothing or return a
    /// fixed default. That default is true here, 0 for the isolation level, an empty array for
    /// catalogs and schemas, and null for statements, prepared results and result sets.
    /// </summary>
    public bool GetAutoCommit() {
      if (this.next == null) {
        return true;
      }
      return this.next.GetAutoCommit();
    }
    public void SetAutoCommit(bool autoCommit) {
      if (this.next != null) {
        this.next.SetAutoCommit(autoCommit);
      }
    }
    public void BeginTransaction() {
      if (this.next != null) {
        this.next.BeginTransaction();
      }
    }
    public void CommitTransaction() {
      if (this.next != null) {
        this.next.CommitTransaction();
      }
    }
    public void RollbackTransaction() {
      if (this.next != null) {
        this.next.RollbackTransaction();
      }
    }
    public int GetIsolationLevel() {
      if (this.next == null) {
        return 0;
      }
      return this.next.GetIsolationLevel();
    }
    public void SetIsolationLevel(int level) {
      if (this.next != null) {
        this.next.SetIsolationLevel(level);
      }
    }
    public void Reset() {
    }
    /// <summary>
    /// Deletes stored rows from the named meta table. Each null catalog, schema or table argument
    /// drops out of the filter, so ClearTableCache(t, null, null, null) issues a DELETE with no
    /// WHERE and empties t.
    /// </summary>
    public void ClearTableCache(string metaTable, string catalog, string schema, string table) {
      IDataAccess cache = null;
      try {
        // Unlike the lookups, a throw from GetQueryBuilder is swallowed here and leaves cache
        // null, so nothing is deleted.
        cache = this.connection.GetQueryBuilder(false);
      }
      catch (Exception) {
      }
      if (cache != null) {
        QueryParameterCollection parameters = new QueryParameterCollection();
        SqlTextBuilder filter = new SqlTextBuilder();
        this.AppendEqualsFilter(filter, parameters, "catalogname", catalog);
        this.AppendEqualsFilter(filter, parameters, "schemaname", schema);
        this.AppendEqualsFilter(filter, parameters, "tablename", table);
        this.DeleteFromMetaTable(cache, metaTable, filter.ToString(), parameters);
      }
    }
    /// <summary>
    /// Catalogs and schemas are never stored; they always come from the wrapped source.
    /// </summary>
    public CatalogInfo[] GetCatalogs() {
      if (this.next == null) {
        return new CatalogInfo[0];
      }
      return this.next.GetCatalogs();
    }
    public SchemaInfo[] GetSchemas(string catalog) {
      if (this.next == null) {
        return new SchemaInfo[0];
      }
      return this.next.GetSchemas(catalog);
    }
    public TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes) {
      return this.GetTablesInternal(catalog, schema, table, tableTypes, false);
    }
    /// <summary>
    /// afterCaching is true only for the re-read at the end of a miss. It skips both the all-tables
    /// shortcut and the fetch, so the method recurses at most once.
    /// </summary>
    private TableInfo[] GetTablesInternal(string catalog, string schema, string table, string[] tableTypes, bool afterCaching) {
      // A lookup of every table goes to the source: the store may hold only tables asked for one by one.
      if (table == null && !afterCaching) {
        return this.next.GetTables(catalog, schema, table, tableTypes);
      }
      // GetQueryBuilder is not guarded here; its exceptions reach the caller.
      IDataAccess cache = this.connection.GetQueryBuilder(false);
      TableInfo[] tables = null;
      TableInfoReader reader = new TableInfoReader();
      QueryParameterCollection parameters = new QueryParameterCollection();
      SqlTextBuilder filter = new SqlTextBuilder();
      // The table argument enters this filter, so only stored rows of the requested table match
      // when one is given.
      this.AppendEqualsFilter(filter, parameters, "catalogname", catalog);
      this.AppendEqualsFilter(filter, parameters, "schemaname", schema);
      this.AppendEqualsFilter(filter, parameters, "tablename", table);
      // A null or empty tableTypes adds no condition, so every stored type matches.
      this.AppendInFilter(filter, parameters, "tabletype", tableTypes);
      // Returns null when the store is unavailable, the meta table is absent or the query throws.
      IResultSet results = this.QueryMetaTable(cache, "sys_tables", filter.ToString(), parameters);
      if (results != null) {
        try {
          // Returns null both for zero rows and for a read error. An empty stored result is
          // therefore treated as a miss, and the source is asked again.
          tables = this.ReadTableInfos(results, reader);
        }
        finally {
          results.Close();
        }
      }
      if (afterCaching) {
        // On the re-read an empty stored result becomes an empty array. Null is returned only when
        // the store could not be read, and the caller then keeps the fetched rows.
        return (tables == null && results != null) ? new TableInfo[0] : tables;
      }
      // Miss path. The source is asked with no type filter, so every type of the table is stored,
      // and the re-read then applies tableTypes. Example: for tableTypes {"VIEW"} and a table the
      // source reports as a TABLE, the row is stored and the re-read returns an empty array.
      if (tables == null) {
        tables = this.next.GetTables(catalog, schema, table, null);
        this.CacheRows<TableInfo>(cache, "sys_tables", reader, tables);
        // With no rows from the source there is nothing to re-read, and the empty array is
        // returned as is.
        if (tables.Length > 0) {
          TableInfo[] stored = this.GetTablesInternal(catalog, schema, table, tableTypes, true);
          if (stored != null) {
            tables = stored;
          }
        }
      }
      return tables;
    }
    /// <summary>
    /// Always tries the store first, even when table is null; a null argument just leaves that
    /// column out of the filter.
    /// </summary>
    public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      IDataAccess cache = this.connection.GetQueryBuilder(false);
      ColumnInfo[] columns = null;
      ColumnInfoReader reader = new ColumnInfoReader();
      QueryParameterCollection parameters = new QueryParameterCollection();
      SqlTextBuilder filter = new SqlTextBuilder();
      this.AppendEqualsFilter(filter, parameters, "catalogname", catalog);
      this.AppendEqualsFilter(filter, parameters, "schemaname", schema);
      this.AppendEqualsFilter(filter, parameters, "tablename", table);
      IResultSet results = this.QueryMetaTable(cache, "sys_tablecolumns", filter.ToString(), parameters);
      if (results != null) {
        try {
          columns = this.ReadColumnInfos(results, reader);
        }
        finally {
          results.Close();
        }
      }
      // On a miss, when the QueryFullMetadata option check passes, every column of the source is
      // fetched with null filters, and CacheAllColumns stores them all and returns only the
      // requested ones. Otherwise only the requested columns are fetched and stored.
      if (columns == null) {
        if (StringUtil.sh((string[]) this.connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1) {
          columns = this.next.GetColumns(null, null, null);
          columns = this.CacheAllColumns(cache, reader, columns, catalog, schema, table);
        }
        else {
          columns = this.next.GetColumns(catalog, schema, table);
          this.CacheRows<ColumnInfo>(cache, "sys_tablecolumns", reader, columns);
        }
      }
      return columns;
    }
    /// <summary>
    /// Neither the store nor the source is consulted for foreign keys or indexes: this returns
    /// null, and GetIndexes returns an empty array.
    /// </summary>
    public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind) {
      return null;
    }
    public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
      return new IndexInfo[0];
    }
    public SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      // A lookup of every procedure goes to the source: the store may hold only procedures asked for one by one.
      if (procedure == null) {
        return this.next.GetProcedures(catalog, schema, procedure);
      }
      IDataAccess cache = this.connection.GetQueryBuilder(false);
      SpInfo[] procedures = null;
      SpInfoReader reader = new SpInfoReader();
      QueryParameterCollection parameters = new QueryParameterCollection();
      SqlTextBuilder filter = new SqlTextBuilder();
      this.AppendEqualsFilter(filter, parameters, "catalogname", catalog);
      this.AppendEqualsFilter(filter, parameters, "schemaname", schema);
      this.AppendEqualsFilter(filter, parameters, "procedurename", procedure);
      IResultSet results = this.QueryMetaTable(cache, "sys_sps", filter.ToString(), parameters);
      if (results != null) {
        try {
          procedures = this.ReadSpInfos(results, reader);
        }
        finally {
          results.Close();
        }
      }
      // Unlike GetTablesInternal there is no re-read: the fetched array is returned whether or not
      // storing succeeded.
      if (procedures == null) {
        procedures = this.next.GetProcedures(catalog, schema, procedure);
        this.CacheRows<SpInfo>(cache, "sys_sps", reader, procedures);
      }
      return procedures;
    }
    /// <summary>
    /// Procedure may be null, in which case the filter covers catalog and schema only. Any stored
    /// row matching the filter counts as a hit.
    /// </summary>
    public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      IDataAccess cache = this.connection.GetQueryBuilder(false);
      SpParameterInfo[] procedureParameters = null;
      SpParameterInfoReader reader = new SpParameterInfoReader();
      QueryParameterCollection parameters = new QueryParameterCollection();
      SqlTextBuilder filter = new SqlTextBuilder();
      // Catalog, schema and procedure name filter the stored parameters.
      this.AppendEqualsFilter(filter, parameters, "catalogname", catalog);
      this.AppendEqualsFilter(filter, parameters, "schemaname", schema);
      this.AppendEqualsFilter(filter, parameters, "procedurename", procedure);
      IResultSet results = this.QueryMetaTable(cache, "sys_spparams", filter.ToString(), parameters);
      if (results != null) {
        try {
          procedureParameters = this.ReadSpParameterInfos(results, reader);
        }
        finally {
          results.Close();
        }
      }
      // Miss path: the fetched parameters are stored, then returned exactly as fetched.
      if (procedureParameters == null) {
        procedureParameters = this.next.GetProcedureParameters(catalog, schema, procedure);
        this.CacheRows<SpParameterInfo>(cache, "sys_spparams", reader, procedureParameters);
      }
      return procedureParameters;
    }
    public IDataStatement CreateStatement(SQLQuery query) {
      if (this.next == null) {
        return null;
      }
      return this.next.CreateStatement(query);
    }
    public PreparedResult PrepareQuery(IDataStatement statement) {
      if (this.next == null) {
        return null;
      }
      return this.next.PrepareQuery(statement);
    }
    public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int options) {
      if (this.next == null) {
        return null;
      }
      return this.next.ExecuteQuery(statement, parameters, options);
    }
    public void TestConnection() {
      if (this.next != null) {
        this.next.TestConnection();
      }
    }
    public void Connect() {
      if (this.next != null) {
        this.next.Connect();
      }
    }
    public void Disconnect() {
      if (this.next != null) {
        this.next.Disconnect();
      }
    }
    /// <summary>
    /// Returns the wrapped source, which may be null.
    /// </summary>
    public IDataAccess GetNext() {
      return this.next;
    }
    /// <summary>
    /// Cancellation is not forwarded to the wrapped source.
    /// </summary>
    public void CancelQuery(IDataStatement statement) {
    }
    /// <summary>
    /// Drops each of the four meta tables this class reads and writes. The names are used as
    /// written, without the case folding the other helpers apply, and GetQueryBuilder exceptions
    /// are not caught.
    /// </summary>
    public void DropMetaTables() {
      IDataAccess cache = this.connection.GetQueryBuilder(false);
      string[] tableNames = new string[] {
        "sys_tables",
        "sys_tablecolumns",
        "sys_sps",
        "sys_spparams"
      };
      foreach (string tableName in tableNames) {
        TableHelper.DropTableIfExists(cache, new SqlTable(tableName));
      }
    }
    /// <summary>
    /// Returns an open result set that the caller must close; each caller here closes it in a
    /// finally block. The table name and the WHERE text are case-folded by the connection's
    /// identifier properties, with upper case taking precedence when both are set.
    /// </summary>
    private IResultSet QueryMetaTable(IDataAccess cache, string tableName, string where, QueryParameterCollection parameters) {
      if (tableName == null || tableName.Length == 0 || cache == null) {
        return null;
      }
      if (where == null) {
        where = "";
      }
      // The whole WHERE text is folded, column names and parameter markers included:
      // "LOWER(tablename) = @p1" becomes "LOWER(TABLENAME) = @P1". Bound values are left as the
      // filter helpers lowered them.
      if (this.connection.GetBoolProperty("storesuppercaseidentifiers", false)) {
        tableName = tableName.ToUpper();
        where = where.ToUpper();
      }
      else if (this.connection.GetBoolProperty("storeslowercaseidentifiers", false)) {
        tableName = tableName.ToLower();
        where = where.ToLower();
      }
      SqlTable table = new SqlTable(tableName);
      try {
        // A missing meta table yields null without an error, which callers treat as a miss.
        if (TableHelper.TableExists(cache, table)) {
          return TableHelper.SelectTable(this.connection, cache, table, where, parameters);
        }
      }
      catch (Exception) {
        // After a query error the table is dropped unless its name starts with "sys_" in any case.
        // The error itself is swallowed and null is returned.
        try {
          if (!tableName.ToLower().StartsWith("sys_")) {
            TableHelper.DropTableIfExists(cache, table);
          }
        }
        catch (Exception) {
        }
      }
      return null;
    }
    /// <summary>
    /// Builds "DELETE FROM" plus the built table name, adding " WHERE " and the filter only when
    /// the filter is not empty, after the same case folding as QueryMetaTable. Nothing runs when
    /// the meta table does not exist, and errors inside the try are logged rather than thrown.
    /// </summary>
    private void DeleteFromMetaTable(IDataAccess cache, string tableName, string where, QueryParameterCollection parameters) {
      if (tableName == null || tableName.Length == 0 || cache == null) {
        return;
      }
      if (where == null) {
        where = "";
      }
      if (this.connection.GetBoolProperty("storesuppercaseidentifiers", false)) {
        tableName = tableName.ToUpper();
        where = where.ToUpper();
      }
      else if (this.connection.GetBoolProperty("storeslowercaseidentifiers", false)) {
        tableName = tableName.ToLower();
        where = where.ToLower();
      }
      SqlTable table = new SqlTable(tableName);
      IDataStatement statement = null;
      IResultSet results = null;
      try {
        if (TableHelper.TableExists(cache, table)) {
          SqlBuilder builder = SqlBuilder.CreateBuilder();
          string sql = "DELETE FROM " + builder.BuildTable(table);
          if (where != null && !where.Equals("")) {
            sql = sql + " WHERE " + where;
          }
          statement = cache.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
          results = cache.ExecuteQuery(statement, parameters, 0);
        }
      }
      catch (Exception) {
        if (this.logger != null) {
          this.logger.Log(5, "[ |Q-Id]\t[META|Cache ] DbMetaCacheContext", StringUtil.KM("Resetting cache failed. TableName:{0}", new string[] { tableName }), "META", "Cache ");
        }
      }
      finally {
        // Close errors are ignored so that a failing result close cannot skip closing the
        // statement.
        if (results != null) {
          try {
            results.Close();
          }
          catch (Exception) {
          }
        }
        if (statement != null) {
          try {
            statement.Close();
          }
          catch (Exception) {
          }
        }
      }
    }
    /// <summary>
    /// Reads every remaining row through the reader. It returns null for zero rows or when any read
    /// throws, discarding rows read before the error. The three readers below follow the same rules
    /// for their own types.
    /// </summary>
    private TableInfo[] ReadTableInfos(IResultSet results, MetaRowReader<TableInfo> reader) {
      try {
        RecordList<TableInfo> rows = new RecordList<TableInfo>();
        while (results.Next()) {
          rows.Add(reader.ReadRecord(results));
        }
        if (rows.CountItems() > 0) {
          return rows.ToTypedArray(typeof(TableInfo));
        }
        return null;
      }
      catch (Exception) {
        return null;
      }
    }
    private ColumnInfo[] ReadColumnInfos(IResultSet results, MetaRowReader<ColumnInfo> reader) {
      try {
        RecordList<ColumnInfo> rows = new RecordList<ColumnInfo>();
        while (results.Next()) {
          rows.Add(reader.ReadRecord(results));
        }
        if (rows.CountItems() > 0) {
          return rows.ToTypedArray(typeof(ColumnInfo));
        }
        return null;
      }
      catch (Exception) {
        return null;
      }
    }
    private SpInfo[] ReadSpInfos(IResultSet results, MetaRowReader<SpInfo> reader) {
      try {
        RecordList<SpInfo> rows = new RecordList<SpInfo>();
        while (results.Next()) {
          rows.Add(reader.ReadRecord(results));
        }
        if (rows.CountItems() > 0) {
          return rows.ToTypedArray(typeof(SpInfo));
        }
        return null;
      }
      catch (Exception) {
        return null;
      }
    }
    private SpParameterInfo[] ReadSpParameterInfos(IResultSet results, MetaRowReader<SpParameterInfo> reader) {
      try {
        RecordList<SpParameterInfo> rows = new RecordList<SpParameterInfo>();
        while (results.Next()) {
          rows.Add(reader.ReadRecord(results));
        }
        if (rows.CountItems() > 0) {
          return rows.ToTypedArray(typeof(SpParameterInfo));
        }
        return null;
      }
      catch (Exception) {
        return null;
      }
    }
    private void AppendEqualsFilter(SqlTextBuilder filter, QueryParameterCollection parameters, string column, string value) {
      if (value == null) {
        return;
      }
      if (filter.U() > 0) {
        filter.Ym(" AND ");
      }
      int index = parameters.Size() + 1;
      filter.Ym("LOWER(").Ym(column).Ym(") = ").Ym("@p" + index);
      parameters.Add(new QueryParameter("p" + index, 16, value.ToLower()));
    }
    /// <summary>
    /// A null or empty array adds nothing. Otherwise each value gets its own parameter, numbered on
    /// from the collection size: after p1 and p2, tableTypes {"TABLE","VIEW"} bind p3 and p4 to
    /// "table" and "view" inside one IN list. Each element must be non-null, because it is lowered.
    /// </summary>
    private void AppendInFilter(SqlTextBuilder filter, QueryParameterCollection parameters, string column, string[] values) {
      if (values == null || values.Length == 0) {
        return;
      }
      if (filter.U() > 0) {
        filter.Ym(" AND ");
      }
      filter.Ym("LOWER(").Ym(column).Ym(") IN ").Ym("( ");
      for (int position = 0; position < values.Length; position++) {
        if (position != 0) {
          filter.Ym(", ");
        }
        int index = parameters.Size() + 1;
        filter.Ym("@p" + index);
        parameters.Add(new QueryParameter("p" + index, 16, values[position].ToLower()));
      }
      filter.Ym(" )");
    }
    /// <summary>
    /// Stores every column from the source but returns only those matching catalog, schema and
    /// table. A null or blank filter value matches everything. On a failure the table is dropped,
    /// and the matches are still collected from every fetched column.
    /// </summary>
    private ColumnInfo[] CacheAllColumns(IDataAccess cache, ColumnInfoReader reader, ColumnInfo[] columns, string catalog, string schema, string table) {
      // The meta table name follows the same case folding as QueryMetaTable, so writes land in the
      // table the reads query.
      string tableName = "sys_tablecolumns";
      if (this.connection.GetBoolProperty("storesuppercaseidentifiers", false)) {
        tableName = tableName.ToUpper();
      }
      else if (this.connection.GetBoolProperty("storeslowercaseidentifiers", false)) {
        tableName = tableName.ToLower();
      }
      // When the source returned no columns, nothing is stored and an empty array is returned,
      // which GetColumns passes on.
      if (columns == null || columns.Length == 0) {
        return new ColumnInfo[0];
      }
      ColumnInfoCollection matches = new ColumnInfoCollection();
      SqlTable metaTable = new SqlTable(tableName);
      try {
        SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
        // The meta table is created on first use from the reader's column list: one column per
        // Label, typed by SqlUtilities.GetSqlType(Size), with MaxLength as its size.
        if (!TableHelper.TableExists(cache, metaTable)) {
          SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
          foreach (ColumnDefinition2 column in reader.GetColumns()) {
            SqlColumnDefinition definition = new SqlColumnDefinition();
            definition.ColumnName = column.Label;
            definition.DataType = SqlUtilities.GetSqlType(column.Size);
            definition.ColumnSize = "" + column.MaxLength;
            definitions.Add(definition);
          }
          SqlCreateTableStatement create = new SqlCreateTableStatement((Dialect) null);
          create.SetTable(metaTable);
          create.SetColumnDefinition(definitions);
          builder.SetStatement(create);
          IDataStatement createStatement = null;
          IResultSet createResults = null;
          try {
            createStatement = cache.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1));
            createResults = cache.ExecuteQuery(createStatement, null, 0);
          }
          finally {
            if (createResults != null) {
              createResults.Close();
            }
            if (createStatement != null) {
              createStatement.Close();
            }
          }
        }
        // The INSERT text is built once, with markers numbered from @p0, one per reader column,
        // and one parameter object per marker. Each row then overwrites those same parameter
        // values before executing.
        SqlCollection<SqlColumn> insertColumns = new SqlCollection<SqlColumn>();
        QueryParameterCollection parameters = new QueryParameterCollection();
        int index = 0;
        foreach (ColumnDefinition2 column in reader.GetColumns()) {
          insertColumns.Add(new SqlGeneralColumn(column.Label, new SqlValueExpression("@p" + index)));
          parameters.Add(new QueryParameter("p" + index, (object) null));
          index++;
        }
        SqlInsertStatement insert = new SqlInsertStatement((Dialect) null);
        insert.SetTable(metaTable);
        insert.SetColumns(insertColumns);
        builder.SetStatement(insert);
        string insertSql = builder.Build();
        foreach (ColumnInfo column in columns) {
          ValueList values = reader.ToRow(column);
          // A row whose value count differs from the parameter count throws. The catch below then
          // drops the meta table, which removes the rows already inserted.
          if (values.T() != parameters.Size()) {
            string errorCode = "";
            string message = "Caching metadata failed. The values number [{0}] is different with parameter number [{1}].";
            string[] arguments = new string[] {
              "" + values.T(),
              "" + parameters.Size()
            };
            throw ErrorFactory.o(errorCode, message, arguments);
          }
          for (int valueIndex = 0; valueIndex < values.T(); valueIndex++) {
            parameters.Get(valueIndex).SetValue(values.S(valueIndex));
          }
          IDataStatement insertStatement = null;
          IResultSet insertResults = null;
          try {
            insertStatement = cache.CreateStatement(new SQLQuery(SqlParser.Parse(insertSql), 1));
            insertResults = cache.ExecuteQuery(insertStatement, parameters, 0);
          }
          finally {
            if (insertResults != null) {
              insertResults.Close();
            }
            if (insertStatement != null) {
              insertStatement.Close();
            }
          }
        }
      }
      catch (Exception) {
        // Any storing error drops the whole meta table, including rows stored earlier for other
        // tables, so the next lookup misses and recreates it. Only a failure of the drop itself is
        // logged.
        if (cache != null) {
          try {
            TableHelper.DropTableIfExists(cache, metaTable);
          }
          catch (Exception dropError) {
            if (this.logger != null) {
              this.logger.Log(5, "", "[ |Q-Id]\t[{2}|{3}] Dropping {0} table failed: Error:{1}.", new string[] {
                metaTable.GetFullName(),
                StringUtil.qD(dropError),
                "META",
                "Cache "
              }, "META", "Cache ");
            }
          }
        }
      }
      // Matching runs over the fetched array in the order the source returned it.
      foreach (ColumnInfo column in columns) {
        bool excluded = true;
        if ((StringUtil.Xh(catalog) || StringUtil.sx(catalog, column.GetCatalogName()))
            && (StringUtil.Xh(schema) || StringUtil.sx(schema, column.GetSchemaName()))) {
          // excluded starts true, so a column failing the catalog or schema test is excluded
          // without the table test being evaluated.
          excluded = !StringUtil.Xh(table) && !StringUtil.sx(table, column.GetTableName());
        }
        if (!excluded) {
          matches.b(column);
        }
      }
      return matches.ToArray();
    }
    /// <summary>
    /// Runs the same create-then-insert steps as CacheAllColumns, for any reader type and without
    /// filtering a result. Arrays of the info types reach the object[] parameter through array
    /// covariance. Storing errors are caught here, and a failure drops the meta table.
    /// </summary>
    private void CacheRows<T>(IDataAccess cache, string tableName, MetaRowReader<T> reader, object[] rows) {
      if (this.connection.GetBoolProperty("storesuppercaseidentifiers", false)) {
        tableName = tableName.ToUpper();
      }
      else if (this.connection.GetBoolProperty("storeslowercaseidentifiers", false)) {
        tableName = tableName.ToLower();
      }
      // Null or empty input returns before the store is touched, so an empty source result creates
      // no meta table.
      if (rows == null || rows.Length == 0 || tableName == null || tableName.Equals("")) {
        return;
      }
      SqlTable metaTable = new SqlTable(tableName);
      try {
        SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
        if (!TableHelper.TableExists(cache, metaTable)) {
          SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
          foreach (ColumnDefinition2 column in reader.GetColumns()) {
            SqlColumnDefinition definition = new SqlColumnDefinition();
            definition.ColumnName = column.Label;
            definition.DataType = SqlUtilities.GetSqlType(column.Size);
            definition.ColumnSize = "" + column.MaxLength;
            definitions.Add(definition);
          }
          SqlCreateTableStatement create = new SqlCreateTableStatement((Dialect) null);
          create.SetTable(metaTable);
          create.SetColumnDefinition(definitions);
          builder.SetStatement(create);
          IDataStatement createStatement = null;
          IResultSet createResults = null;
          try {
            createStatement = cache.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1));
            createResults = cache.ExecuteQuery(createStatement, null, 0);
          }
          finally {
            if (createResults != null) {
              createResults.Close();
            }
            if (createStatement != null) {
              createStatement.Close();
            }
          }
        }
        SqlCollection<SqlColumn> insertColumns = new SqlCollection<SqlColumn>();
        QueryParameterCollection parameters = new QueryParameterCollection();
        int index = 0;
        foreach (ColumnDefinition2 column in reader.GetColumns()) {
          insertColumns.Add(new SqlGeneralColumn(column.Label, new SqlValueExpression("@p" + index)));
          parameters.Add(new QueryParameter("p" + index, (object) null));
          index++;
        }
        SqlInsertStatement insert = new SqlInsertStatement((Dialect) null);
        insert.SetTable(metaTable);
        insert.SetColumns(insertColumns);
        builder.SetStatement(insert);
        string insertSql = builder.Build();
        // One INSERT statement is created, executed and closed per row. A failing row stops the
        // loop and triggers the drop below.
        foreach (object row in rows) {
          ValueList values = reader.ToRow(row);
          if (values.T() != parameters.Size()) {
            string errorCode = "";
            string message = "Caching metadata failed. The values number [{0}] is different with parameter number [{1}].";
            string[] arguments = new string[] {
              "" + values.T(),
              "" + parameters.Size()
            };
            throw ErrorFactory.o(errorCode, message, arguments);
          }
          for (int valueIndex = 0; valueIndex < values.T(); valueIndex++) {
            parameters.Get(valueIndex).SetValue(values.S(valueIndex));
          }
          IDataStatement insertStatement = null;
          IResultSet insertResults = null;
          try {
            insertStatement = cache.CreateStatement(new SQLQuery(SqlParser.Parse(insertSql), 1));
            insertResults = cache.ExecuteQuery(insertStatement, parameters, 0);
          }
          finally {
            if (insertResults != null) {
              insertResults.Close();
            }
            if (insertStatement != null) {
              insertStatement.Close();
            }
          }
        }
      }
      catch (Exception) {
        if (cache != null) {
          try {
            TableHelper.DropTableIfExists(cache, metaTable);
          }
          catch (Exception dropError) {
            if (this.logger != null) {
              this.logger.Log(5, "", "[ |Q-Id]\t[{2}|{3}] Dropping {0} table failed: Error:{1}.", new string[] {
                metaTable.GetFullName(),
                StringUtil.qD(dropError),
                "META",
                "Cache "
              }, "META", "Cache ");
            }
          }
        }
      }
    }
  }
}
