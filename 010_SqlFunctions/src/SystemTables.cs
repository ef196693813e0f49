/*
 * Builds read-only system tables whose rows are assembled in memory each time they are queried,
 * from connection capabilities, provider configuration, cached queries, replication status or the
 * last bulk operation. Each table class fills a fixed column array in its constructor, calls
 * BindColumns, and overrides BuildRows, which receives the data access object, the parsed query
 * and its parameters. The sqlinfo and options tables build every row first and then apply one
 * simple WHERE condition themselves. Most tables wrap each row's ValueList in an RssItem bound to
 * the table's columnMap, while the sync status table builds its rows from OptionsFactory and sets
 * values by column name.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Key/value table with one row per SQL capability, filled from connection properties, connection
  /// options and provider configuration.
  /// </summary>
  internal sealed class SqlInfoTable: SystemTable {
    /// <summary>
    /// Positions in both the columns array and each row's ValueList, so the constructor and
    /// CreateRow must use the same indices.
    /// </summary>
    public static readonly int ColumnNameIndex = 0;
    public static readonly int ColumnValueIndex = 1;
    public SqlInfoTable(): base("sys_sqlinfo") {
      // No custom columns, so the column array has exactly two slots; BindColumns runs only after
      // both slots are filled.
      fixedColumnCount = 2;
      customColumns = new ColumnDefinition[0];
      columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
      columns[ColumnNameIndex] = this.CreateNameColumn(ColumnNameIndex, "NAME", 255);
      columns[ColumnValueIndex] = this.CreateNameColumn(ColumnValueIndex, "VALUE", 2000);
      BindColumns();
    }

    /// <summary>
    /// Builds every capability row, then filters only when the WHERE clause is a single SqlCriteria
    /// with a plain column on the left and both an operator and a right side; any other shape, such
    /// as an AND of two conditions, returns all rows unfiltered. For WHERE NAME = 'COUNT' the
    /// result is the one COUNT row.
    /// </summary>
    public override RecordList<IValueNode> BuildRows(IDataAccess b, SqlQueryStatement f, QueryParameterCollection g) {
      // Both casts assume the metadata data access and a DataConnection; any other type throws
      // InvalidCastException before a row is built.
      DataConnection connection = (DataConnection)((MetadataDataAccess2)b).GetConnection();
      RecordList<IValueNode> instInfo = BuildInfoRows(connection);

      SqlConditionNode criteria = f.GetCriteria();
      if (criteria is SqlCriteria) {
        SqlCriteria oCrit = (SqlCriteria)criteria;
        if (oCrit.GetLeft() is SqlGeneralColumn && oCrit.GetOperatorAsString() != null && oCrit.GetRight() != null) {
          try {
            // The right side is evaluated once and read as a string, and any failure during
            // evaluation or filtering is rethrown as a LogException that wraps the original error.
            return FilterRows(oCrit.GetResolvedLeftName(), oCrit.GetOperatorAsString(), oCrit.GetRight().Evaluate().GetValueAsString((string)null), instInfo);
          }
          catch (Exception error) {
            throw new LogException("", ExceptionFormatter.T(error), error);
          }
        }
      }
      return instInfo;
    }

    /// <summary>
    /// Adds rows in a fixed order; a capability flag turns into a fixed text such as YES/NO or a
    /// list, and option rows carry the option's value or the given default.
    /// </summary>
    private RecordList<IValueNode> BuildInfoRows(DataConnection b) {
      RecordList<IValueNode> instInfo = new RecordList<IValueNode>();
      // When aggs is unsupported the row is still added, with an empty value rather than NO.
      string supportedAggs = "";

      if (b.IsConnectionPropertySupported("aggs")) {
        supportedAggs = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
      }
      instInfo.Add(CreateRow("AGGREGATE_FUNCTIONS", supportedAggs));
      instInfo.Add(CreateRow("COUNT", b.IsConnectionPropertySupported("count") ? "YES" : "NO"));

      // The bracket characters are the defaults used when the quote options are not set.
      instInfo.Add(CreateRow("IDENTIFIER_QUOTE_OPEN_CHAR", b.GetStringOption(DbOptions.IdentifierOpenQuote, "[")));
      instInfo.Add(CreateRow("IDENTIFIER_QUOTE_CLOSE_CHAR", b.GetStringOption(DbOptions.IdentifierCloseQuote, "]")));
      // Joins operator names with ", ", writing the separator only once the builder already holds
      // text; a null operator list leaves the value empty.
      SqlTextBuilder ops = new SqlTextBuilder();
      if (GetSupportedOperators() != null) {
        foreach (string op in GetSupportedOperators()) {
          if (ops.U() > 0) {
            ops.Ym(", ");
          }
          ops.Ym(op);
        }
      }
      instInfo.Add(CreateRow("SUPPORTED_OPERATORS", ops.ToString()));

      // NO unless groupby is supported; then NO_RELATION or EQUALS_SELECT, with SQL_GB_COLLATE
      // appended. Example: groupby and groupbycollate without groupbynorelation gives
      // "EQUALS_SELECT, SQL_GB_COLLATE". The collate suffix sits inside the groupby branch, so it
      // never follows NO.
      string grpBySupport = "NO";
      if (b.IsConnectionPropertySupported("groupby")) {
        grpBySupport = "";
        if (b.IsConnectionPropertySupported("groupbynorelation")) {
          grpBySupport = "NO_RELATION";
        }
        else {
          grpBySupport = "EQUALS_SELECT";
        }

        if (b.IsConnectionPropertySupported("groupbycollate")) {
          grpBySupport += ", SQL_GB_COLLATE";

        }
      }
      instInfo.Add(CreateRow("GROUP_BY", grpBySupport));

      string oj_support = "";
      // joins is checked first, so a connection reporting both joins and joinsfull gets the
      // shorter four-item list.
      if (b.IsConnectionPropertySupported("joins")) {
        oj_support = "LEFT, RIGHT, FULL, INNER";
      }else if (b.IsConnectionPropertySupported("joinsfull")) {
        oj_support = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
      }
      instInfo.Add(CreateRow("OJ_CAPABILITIES",
        (b.IsConnectionPropertySupported("joins") || b.IsConnectionPropertySupported("joinsfull")) ? oj_support : "NO"));
      instInfo.Add(CreateRow("OUTER_JOINS", (b.IsConnectionPropertySupported("joins") || b.IsConnectionPropertySupported("joinsfull")) ? "YES" : "NO"));

      string subqueries = "";
      // subqueriesfull is checked first and wins over subqueries when both are supported.
      if (b.IsConnectionPropertySupported("subqueriesfull")) {
        subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
      }
      else if(b.IsConnectionPropertySupported("subqueries")) {
        subqueries = "COMPARISON, EXISTS, IN";
      }
      instInfo.Add(CreateRow("SUBQUERIES", StringUtil.Xh(subqueries) ? "NO" : subqueries));
      
      // Each Format helper returns its built-in default list when StringUtil.Xh is true for the
      // option value, so these three rows are never left empty by an unset option.
      instInfo.Add(CreateRow("STRING_FUNCTIONS", FormatStringFunctions(b.GetStringDbOption(DbOptions.StringFunctions))));
      instInfo.Add(CreateRow("NUMERIC_FUNCTIONS", FormatNumericFunctions(b.GetStringDbOption(DbOptions.NumericFunctions))));
      instInfo.Add(CreateRow("TIMEDATE_FUNCTIONS", FormatDateFunctions(b.GetStringDbOption(DbOptions.TimeDateFunctions))));

      // A null default lets these rows carry a null VALUE when the option is unset.
      instInfo.Add(CreateRow("REPLICATION_SKIP_TABLES", b.GetStringOption(DbOptions.ReplicationSkipTables, null)));
      instInfo.Add(CreateRow("REPLICATION_TIMECHECK_COLUMNS", b.GetStringOption(DbOptions.ReplicationTimeCheckColumns, null)));
      instInfo.Add(CreateRow("IDENTIFIER_PATTERN", b.GetStringOption(DbOptions.IdentifierPattern, null)));
      instInfo.Add(CreateRow("SUPPORT_TRANSACTION", b.GetBoolOption(DbOptions.SupportTransaction, false) ? "YES" : "NO"));
      // DIALECT is added only for a non-null option that is not a Dialect object, and the cast
      // means any other non-string value throws InvalidCastException.
      object dialect = b.GetDbOptionValue(DbOptions.Dialect);
      if (dialect != null && !(dialect is Dialect)) {
        instInfo.Add(CreateRow("DIALECT", (string)dialect));
      }
      instInfo.Add(CreateRow("KEY_PROPERTIES", b.GetStringOption(DbOptions.KeyProperties, null)));
      instInfo.Add(CreateRow("SUPPORTS_MULTIPLE_SCHEMAS", b.GetBoolOption(DbOptions.SupportsMultipleSchemas, false) ? "YES" : "NO"));
      instInfo.Add(CreateRow("SUPPORTS_MULTIPLE_CATALOGS", b.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false) ? "YES" : "NO"));

      // The row name is the upper-cased property name, giving DATASYNCVERSION and
      // DATASYNCCATEGORY.
      instInfo.Add(CreateRow("DataSyncVersion".ToUpper(), ProviderConfig.GetProperty("DataSyncVersion")));
      instInfo.Add(CreateRow("DataSyncCategory".ToUpper(), ProviderConfig.GetProperty("DataSyncCategory")));
      // This row and MERGE_ALWAYS and CHECKCACHE_USE_PARENTID use lowercase true/false, unlike the
      // YES/NO rows around them.
      instInfo.Add(CreateRow("SUPPORTSENHANCEDSQL", HasExecutionModel(b) ? "true" : "false"));
      // YES when any one of the three bulk operations is supported.
      instInfo.Add(CreateRow("SUPPORTS_BATCH_OPERATIONS", (b.IsConnectionPropertySupported("bulkinsert") || b.IsConnectionPropertySupported("bulkupdate") || b.IsConnectionPropertySupported("bulkdelete")) ? "YES" : "NO"));
      instInfo.Add(CreateRow("SQL_CAP", GetSqlCapabilities()));
      // The raw option is cast to string, so a non-string value throws InvalidCastException.
      instInfo.Add(CreateRow("PREFERRED_CACHE_OPTIONS", (string)b.GetDbOption(DbOptions.PreferredCacheOptions)));
      instInfo.Add(CreateRow("ENABLE_EF_ADVANCED_QUERY", b.GetBoolOption(DbOptions.EnableEFAdvancedQuery, false) ? "YES" : "NO"));
      instInfo.Add(CreateRow("PSEUDO_COLUMNS", b.GetStringOption(DbOptions.PseudoColumns, null)));
      instInfo.Add(CreateRow("MERGE_ALWAYS", b.GetBoolOption(DbOptions.MergeAlways, false) ? "true" : "false"));
      instInfo.Add(CreateRow("REPLICATION_MIN_DATE_QUERY", b.GetStringOption(DbOptions.ReplicationMinDateQuery, null)));
      instInfo.Add(CreateRow("REPLICATION_MIN_FUNCTION", b.GetStringOption(DbOptions.ReplicationMinFunction, null)));
      instInfo.Add(CreateRow("REPLICATION_START_DATE", b.GetStringOption(DbOptions.ReplicationStartDate, null)));
      instInfo.Add(CreateRow("REPLICATION_MAX_DATE_QUERY", b.GetStringOption(DbOptions.ReplicationMaxDateQuery, null)));
      instInfo.Add(CreateRow("REPLICATION_MAX_FUNCTION", b.GetStringOption(DbOptions.ReplicationMaxFunction, null)));
      instInfo.Add(CreateRow("IGNORE_INTERVALS_ON_INITIAL_REPLICATE", b.GetStringOption(DbOptions.IgnoreIntervalsOnInitialReplicate, null)));
      instInfo.Add(CreateRow("CHECKCACHE_USE_PARENTID", b.GetBoolOption(DbOptions.CheckCacheUseParentId, false) ? "true" : "false"));

      return instInfo;
    }

    /// <summary>
    /// Keeps rows whose column value matches: any operator containing LIKE uses wildcard matching
    /// on the value after StringUtil.XA, "=" uses case-sensitive string equality, and every other
    /// operator keeps nothing. Rows where the column is null are always dropped. Example: NAME =
    /// 'COUNT' keeps one row, NAME = 'count' keeps none.
    /// </summary>
    private static RecordList<IValueNode> FilterRows(string col, string op, string val, RecordList<IValueNode> rows) {
      RecordList<IValueNode> filteredRows = new RecordList<IValueNode>();

      // The enumerator is disposed in the finally block, so it is released even when GetValue or
      // the matcher throws.
      ItemEnumerator<IValueNode> rowEnum = rows.CreateEnumerator();
      try {
        while (rowEnum.MoveNext()) {
          IValueNode row = rowEnum.Current;
          string rowVal = row.GetValue(col);
          if (rowVal != null) {
            bool rowValid = false;
            if (op.IndexOf("LIKE") != -1) {
              rowValid = WildcardMatcher.IsWildcardMatch(rowVal, StringUtil.XA(val));
            }
            else if (op.Equals("=")) {
              rowValid = rowVal.Equals(val);
            }
            if (rowValid) {
              filteredRows.Add(row);
            }
          }
        }
      }
      finally {
        if (rowEnum != null) {
          ((IDisposable)rowEnum).Dispose();
        }
      }
      return filteredRows;
    }

    /// <summary>
    /// Fills the NAME and VALUE slots of a ValueList sized to the column array and wraps it with
    /// the table's columnMap; FilterRows later reads these rows by column name.
    /// </summary>
    private IValueNode CreateRow(string key, string value) {
      ValueList values = new ValueList(columns.Length);
      values.y(columns.Length);
      values.Ow(ColumnNameIndex, key);
      values.Ow(ColumnValueIndex, value);
      IValueNode row = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, values, (ValueList)null)), true);
      return row;
    }

    /// <summary>
    /// The operator list comes from provider configuration and may be null, which BuildInfoRows
    /// checks before iterating.
    /// </summary>
    private static string[] GetSupportedOperators() {
      string[] supportedOperators = ProviderConfig.GetSqlOperators();
      return supportedOperators;
    }

    /// <summary>
    /// Trims and upper-cases each piece that StringUtil.KI returns for ',', joining them with ","
    /// and no space, unlike the ", " used for SUPPORTED_OPERATORS. A piece " left " becomes "LEFT".
    /// </summary>
    private static string FormatStringFunctions(string func) {
      if (!StringUtil.Xh(func)) {
        SqlTextBuilder formattedFunc = new SqlTextBuilder();
        string[] funcs = StringUtil.KI(func, ',');
        foreach(string opGroup in funcs) {
          string op = opGroup.Trim();
          if (formattedFunc.U() > 0) {
            formattedFunc.Ym(",");
          }
          formattedFunc.Ym(op.ToUpper());
        }
        return formattedFunc.ToString();
      }
      return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
    }

    /// <summary>
    /// Same trim, upper-case and join steps as the string helper, with its own default list.
    /// </summary>
    private static string FormatNumericFunctions(string func) {
      if (!StringUtil.Xh(func)) {
        SqlTextBuilder formattedFunc = new SqlTextBuilder();
        string[] funcs = StringUtil.KI(func, ',');
        foreach (string opGroup in funcs) {
          string op = opGroup.Trim();
          if (formattedFunc.U() > 0) {
            formattedFunc.Ym(",");
          }
          formattedFunc.Ym(op.ToUpper());
        }
        return formattedFunc.ToString();
      }
      return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
    }

    /// <summary>
    /// Same steps again; the default lists only four date functions.
    /// </summary>
    private static string FormatDateFunctions(string dateFunc) {
      if (!StringUtil.Xh(dateFunc)) {
        SqlTextBuilder formattedFunc = new SqlTextBuilder();
        string[] funcs = StringUtil.KI(dateFunc, ',');
        foreach (string opGroup in funcs) {
          string op = opGroup.Trim();
          if (formattedFunc.U() > 0) {
            formattedFunc.Ym(",");
          }
          formattedFunc.Ym(op.ToUpper());
        }
        return formattedFunc.ToString();
      }
      return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
    }

    /// <summary>
    /// Walks the data access chain from the connection through GetNext and returns true if any link
    /// is an ExecutionModel. The walk does not stop at a match and ends only on a null link or a
    /// failing GetNext, so it relies on the chain ending.
    /// </summary>
    private static bool HasExecutionModel(DataConnection conn) {
      bool hasBuilder = false;
      IDataAccess curBuilder = conn.GetDataAccess();
      while (curBuilder != null) {
        if (curBuilder is ExecutionModel) {
          hasBuilder = true;
        }

        // A failure while getting the next link ends the walk.
        try {
          curBuilder = curBuilder.GetNext();
        }
        catch (Exception) { curBuilder = null; }
      }

      return hasBuilder;
    }

    /// <summary>
    /// The capability string is returned exactly as provider configuration supplies it.
    /// </summary>
    private static string GetSqlCapabilities() {
      string sqlcap = ProviderConfig.GetSupportedFeatures();
      return sqlcap;
    }
  }

  /// <summary>
  /// Lists cached query entries that match an Id and a ConnectionId taken from the query's filter.
  /// </summary>
  internal sealed class QueryStatsTable: SystemTable {
    public static readonly int ColumnId = 0;
    public static readonly int ColumnSql = 1;
    public static readonly int ColumnStartTime = 2;
    public static readonly int ColumnIsRunning = 3;
    public static readonly int ColumnAffectedRows = 4;

    public QueryStatsTable(): base("sys_querystats") {
      fixedColumnCount = 5;
      customColumns = new ColumnDefinition[0];
      columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
      columns[ColumnId] = CreateNameColumn(ColumnId, "Id", 255);
      columns[ColumnSql] = CreateNameColumn(ColumnSql, "Sql", 255);
      // StartTime is declared as a float column but is filled with formatted text in CreateRow.
      columns[ColumnStartTime] = CreateFloatColumn(ColumnStartTime, "StartTime");
      columns[ColumnIsRunning] = CreateTextColumn(ColumnIsRunning, "IsRunning");
      columns[ColumnAffectedRows] = CreateVarcharColumn(ColumnAffectedRows, "AffectedRows");
      BindColumns();
    }

    /// <summary>
    /// ConnectionId is read as a filter value even though it is not a column of this table.
    /// </summary>
    public override RecordList<IValueNode> BuildRows(IDataAccess b, SqlQueryStatement d, QueryParameterCollection f) {
      string qId = GetFilterValue(d, "Id", f);
      string connectionId = GetFilterValue(d, "ConnectionId", f);
      return GetStats(connectionId, qId);
    }

    /// <summary>
    /// One row per entry returned by EntryCache.FindMatches, kept in the returned order.
    /// </summary>
    private RecordList<IValueNode> GetStats(string connectionId, string queryId) {
      RecordList<IValueNode> stats = new RecordList<IValueNode>();
      CacheEntry[] qlist = EntryCache.FindMatches(connectionId, queryId);
      foreach (CacheEntry q in qlist) {
        stats.Add(CreateRow(q));
      }

      return stats;
    }

    private IValueNode CreateRow(CacheEntry q) {
      ValueList row = new ValueList(columns.Length);
      row.y(columns.Length);
      row.Ow(ColumnId, q.Id);
      row.Ow(ColumnSql, q.OriginalName);
      // Options is passed the pattern yyyy-MM-dd HH:mm:ss; a null Options leaves StartTime null.
      row.Ow(ColumnStartTime, q.Options != null ? q.Options.At("yyyy-MM-dd HH:mm:ss") : null);
      row.Ow(ColumnIsRunning, q.IsActive ? "true" : "false");
      // The count becomes text by concatenation, so 42 gives "42".
      row.Ow(ColumnAffectedRows, "" + q.UsageCount);
      return new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, (ValueList)null)), true);
    }
  }

  /// <summary>
  /// Reports replication status rows, optionally narrowed by a replicate statement taken from the
  /// query's Query filter.
  /// </summary>
  internal sealed class SyncStatusTable: SystemTable {
    public static readonly int ReplicateIdColumn = 0;
    public static readonly int SourceColumn = 1;
    public static readonly int DestinationColumn = 2;
    public static readonly int QueryColumn = 3;
    public static readonly int LastModTimeColumn = 4;
    public static readonly int LastRunTimeColumn = 5;
    public static readonly int StatusColumn = 6;
    public static readonly int InfoColumn = 7;
    public static readonly int AffectedRowsColumn = 8;
    public static readonly int OtherColumn = 9;

    public SyncStatusTable(): base("sys_syncstatus") {
      fixedColumnCount = 10;
      customColumns = new ColumnDefinition[0];
      columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
      columns[ReplicateIdColumn] = CreateNameColumn(ReplicateIdColumn, "ReplicateId", 255);
      columns[SourceColumn] = CreateNameColumn(SourceColumn, "Source", 4000);
      columns[DestinationColumn] = CreateNameColumn(DestinationColumn, "Destination", 4000);
      columns[QueryColumn] = CreateNameColumn(QueryColumn, "Query", 4000);
      columns[LastModTimeColumn] = CreateFloatColumn(LastModTimeColumn, "LastModTime");
      columns[LastRunTimeColumn] = CreateFloatColumn(LastRunTimeColumn, "LastRunTime");
      columns[StatusColumn] = CreateNameColumn(StatusColumn, "Status", 255);
      columns[InfoColumn] = CreateNameColumn(InfoColumn, "Info", 255);
      columns[AffectedRowsColumn] = CreateVarcharColumn(AffectedRowsColumn, "AffectedRows");
      columns[OtherColumn] = CreateNameColumn(OtherColumn, "Other", 4000);
      BindColumns();
    }

    public override RecordList<IValueNode> BuildRows(IDataAccess d, SqlQueryStatement g, QueryParameterCollection i) {
      DataConnection connection = (DataConnection)((MetadataDataAccess2)d).GetConnection();
      // The Query filter value is SQL text that GetSyncStatuses parses before loading statuses.
      string sql = GetFilterValue(g, "Query", i);
      return GetSyncStatuses(sql, connection);
    }

    /// <summary>
    /// Opens the replicate status store with the connection's cache settings, loads statuses for
    /// the parsed statement, then reads them cursor-style; the Current accessors read the row under
    /// the cursor, so they are valid only after MoveNext returns true.
    /// </summary>
    private RecordList<IValueNode> GetSyncStatuses(string sql, DataConnection conn) {
      RecordList<IValueNode> repls = new RecordList<IValueNode>();
      SqlReplicateStatement replStatement = null;
      // When StringUtil.Xh(sql) is true the statement stays null and LoadReplicateStatuses
      // receives null.
      if (!StringUtil.Xh(sql)) {
        replStatement = SqlParser.Parse(sql).GetReplicate();
      }

      ReplicateStatusTable repl = ReplicateStatusTable.Open(conn, conn.CreateCacheSettings());
      repl.LoadReplicateStatuses(replStatement);
      while (repl.MoveNext()) {
        // Values here are set by column name, not ValueList index, so these names must match the
        // names given in the constructor.
        IValueNode row = OptionsFactory.Create();

        row.SetValue("ReplicateId", repl.CurrentReplicateId());
        row.SetValue("Source", repl.CurrentSource());
        row.SetValue("Destination", repl.CurrentDestination());
        row.SetValue("Query", repl.CurrentQuery());
        if (repl.CurrentLastModTime() != null) {
          // Both time columns are passed the pattern yyyy-MM-dd'T'HH:mm:ssZ, with the T quoted as
          // a literal, and are set to null when the time is missing.
          row.SetValue("LastModTime", repl.CurrentLastModTime().At("yyyy-MM-dd'T'HH:mm:ssZ"));
        }
        else {
          row.SetValue("LastModTime", (string)null);
        }
        if (repl.CurrentLastRunTime() != null) {
          row.SetValue("LastRunTime", repl.CurrentLastRunTime().At("yyyy-MM-dd'T'HH:mm:ssZ"));
        }
        else {
          row.SetValue("LastRunTime", (string)null);
        }
        row.SetValue("Status", repl.CurrentStatus());
        row.SetValue("Info", repl.CurrentInfo());
        row.SetValue("AffectedRows", "" + repl.CurrentAffectedRows());
        row.SetValue("Other", repl.CurrentOther());

        repls.Add(row);
      }

      return repls;
    }
  }

  /// <summary>
  /// Reports one row per record affected by the last bulk operation held on the connection, with
  /// the record's key, the batch text, the operation and any error message.
  /// </summary>
  internal sealed class IdentityTable: SystemTable {
    public static readonly int IdColumn = 0;
    public static readonly int BatchColumn = 1;
    public static readonly int OperationColumn = 2;
    public static readonly int MessageColumn = 3;

    public IdentityTable(): base("sys_identity") {
      fixedColumnCount = 4;
      customColumns = new ColumnDefinition[0];
      columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
      columns[IdColumn] = CreateNameColumn(IdColumn, "Id", 255);
      columns[BatchColumn] = CreateNameColumn(BatchColumn, "Batch", 255);
      columns[OperationColumn] = CreateNameColumn(OperationColumn, "Operation", 255);
      columns[MessageColumn] = CreateNameColumn(MessageColumn, "Message", 255);
      BindColumns();
    }

    public override RecordList<IValueNode> BuildRows(IDataAccess b, SqlQueryStatement d, QueryParameterCollection f) {
      DataConnection conn = (DataConnection)((MetadataDataAccess2)b).GetConnection();
      // A null state means there is no last operation to report, and BuildRows returns an empty
      // list.
      QueryResultState bulkIdentity = conn.GetSqlDialect();

      RecordList<IValueNode> results = new RecordList<IValueNode>();
      if (bulkIdentity != null) {
        // The key column name is empty when the table has no key column or lookup fails; see
        // GetKeyColumnName.
        string idName = GetKeyColumnName(bulkIdentity.GetTable(), conn);
        RecordList<IValueNode> identity = bulkIdentity.GetLastResults();
        string batchId = bulkIdentity.GetSqlText();
        SqlParser cstmt = bulkIdentity.GetParser();

        // The label follows the parser's statement type and stays UNKNOWN for a null parser or any
        // other type.
        string operation = "UNKNOWN";
        if (cstmt != null) {
          if (cstmt.GetStatementType() == StatementType.INSERT) {
            operation = "INSERTED";
          }
          else if (cstmt.GetStatementType() == StatementType.UPDATE) {
            operation = "UPDATED";
          }
          else if (cstmt.GetStatementType() == StatementType.DELETE) {
            operation = "DELETED";
          }
          else if (cstmt.GetStatementType() == StatementType.UPSERT) {
            operation = "UPSERTED";
          }
        }

        // Uses the in-memory result list when present; otherwise it reads the LastResultInfo table
        // through the connection's query cache.
        if (identity != null) {
          ItemEnumerator<IValueNode> idEnum = identity.CreateEnumerator();
          try {
            while (idEnum.MoveNext()) {
              IValueNode id = idEnum.Current;
              ValueList row = new ValueList(columns.Length);
              row.y(columns.Length);
              // The Id column is read from the key column, or from a column literally named Id
              // when StringUtil.Xh(idName) is true.
              row.Ow(IdColumn, id.GetValue(StringUtil.Xh(idName) ? "Id" : idName));
              row.Ow(BatchColumn, batchId);
              row.Ow(OperationColumn, operation);
              if (!StringUtil.su(id.GetValue("Success"), false)) {
                string msg = id.GetValue("ErrorMessage");
                string code = id.GetValue("ErrorStatusCode");
                if(!StringUtil.Xh(msg)) {
                  // Joins code and message with a colon, so code 400 and message "Bad value" give
                  // "400:Bad value"; when Xh(code) is true the text is just FAILED, and the
                  // message column stays unset when Xh(msg) is true.
                  string errMsg = StringUtil.Xh(code) ? "FAILED" : code + ":" + msg;
                  row.Ow(MessageColumn, errMsg);
                }
              }
              results.Add(new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, (ValueList)null)), true));
            }
          }
          finally {
            if (idEnum != null) {
              ((IDisposable)idEnum).Dispose();
            }
          }
        }
        else {
          BulkRowsManager manager = conn.GetQueryCache();

          IDataStatement selectIdStmt = null;
          IResultSet selectIdResults = null;
          ColumnInfoCollection selectIdMeta;
          // Any failure while preparing or running the select closes what was opened and returns
          // the still-empty list, so the caller sees zero rows instead of an error.
          try {
            SqlTable resultsTable = new SqlTable("LastResultInfo");
            selectIdStmt = manager.CreateSelectStatement(resultsTable);
            IDataAccess statementManager = manager.GetDataAccess(resultsTable);

            selectIdResults = statementManager.ExecuteQuery(selectIdStmt, null, 0);
            selectIdMeta = new ColumnInfoCollection(selectIdResults.GetMetadata());
          }
          catch (Exception) {
            if(selectIdResults != null) {
              selectIdResults.Close();
            }
            if (selectIdStmt != null) {
              selectIdStmt.Close();
            }
            return results;
          }
          try {
            // Ordinals are looked up once before the loop; idCol stays -1 without a key name,
            // which leaves Id unset on every row.
            int successCol = selectIdMeta.FindOrdinal("Success", null);
            int errCodeCol = selectIdMeta.FindOrdinal("ErrorStatusCode", null);
            int errMsgCol = selectIdMeta.FindOrdinal("ErrorMessage", null);
            int idCol = StringUtil.Xh(idName) ? -1 : selectIdMeta.FindOrdinal(idName, null);
            while (selectIdResults.Next()) {
              ValueList row = new ValueList(columns.Length);
              row.y(columns.Length);
              if(idCol > -1) {
                row.Ow(IdColumn, (string)selectIdResults.GetValue(idCol, 16));
              }
              row.Ow(BatchColumn, batchId);
              row.Ow(OperationColumn, operation);
              if (!(bool)selectIdResults.GetValue(successCol, 3)) {
                string msg = (string)selectIdResults.GetValue(errMsgCol, 16);
                string code = (string)selectIdResults.GetValue(errCodeCol, 16);
                if (!StringUtil.Xh(msg)) {
                  // Same code:message composition as the in-memory branch.
                  string errMsg = StringUtil.Xh(code) ? "FAILED" : code + ":" + msg;
                  row.Ow(MessageColumn, errMsg);
                }
              }
              results.Add(new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, (ValueList)null)), true));
            }
          }
          finally {
            // A failure while closing the result set is ignored, so it cannot replace an error
            // thrown in the loop.
            try {
              selectIdResults.Close();
            }
            catch (Exception) { }
          }
        }
      }

      return results;
    }

    /// <summary>
    /// Returns the name of the first column flagged as key, and an empty string when the table is
    /// null, no column is a key, or fetching columns throws.
    /// </summary>
    public static string GetKeyColumnName(SqlTable tbl, IDataConnection conn) {
      string id = "";
      try {
        if (tbl != null) {
          ColumnInfo[] infos = conn.GetColumns(tbl.GetCatalog(), tbl.GetSchema(), tbl.GetName());
          foreach (ColumnInfo col in infos) {
            if (col.GetIsKey()) {
              id = col.GetColumnName();
              break;
            }
          }
        }
      }
      catch(Exception) {
        // ignore
      }

      return id;
    }
  }

  /// <summary>
  /// Lists every provider option that has a simple value, as name/value rows.
  /// </summary>
  internal sealed class OptionsTable: SystemTable {
    public static readonly int NameColumn = 0;
    public static readonly int ValueColumn = 1;

    public OptionsTable(): base("sys_options") {
      fixedColumnCount = 2;
      customColumns = new ColumnDefinition[0];
      columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
      columns[NameColumn] = CreateNameColumn(NameColumn, "Name", 255);
      columns[ValueColumn] = CreateNameColumn(ValueColumn, "Value", 2000);

      BindColumns();
    }

    /// <summary>
    /// Same single-condition filtering as the sqlinfo table, where the condition names the Name or
    /// Value column.
    /// </summary>
    public override RecordList<IValueNode> BuildRows(IDataAccess b, SqlQueryStatement d, QueryParameterCollection f) {
      RecordList<IValueNode> options = BuildOptionRows();
      SqlConditionNode criteria = d.GetCriteria();
      if (criteria is SqlCriteria) {
        SqlCriteria oCrit = (SqlCriteria)criteria;
        if (oCrit.GetLeft() is SqlGeneralColumn && oCrit.GetOperatorAsString() != null && oCrit.GetRight() != null) {
          try {
            return FilterRows(oCrit.GetResolvedLeftName(), oCrit.GetOperatorAsString(), oCrit.GetRight().Evaluate().GetValueAsString((string)null), options);
          }
          catch (Exception error) {
            throw new LogException("", ExceptionFormatter.T(error), error);
          }
        }
      }

      return options;
    }

    /// <summary>
    /// Same logic as SqlInfoTable.FilterRows; a change to one does not carry over to the other.
    /// </summary>
    private static RecordList<IValueNode> FilterRows(string col, string op, string val, RecordList<IValueNode> rows) {
      RecordList<IValueNode> filteredRows = new RecordList<IValueNode>();

      ItemEnumerator<IValueNode> rowEnum = rows.CreateEnumerator();
      try {
        while (rowEnum.MoveNext()) {
          IValueNode row = rowEnum.Current;
          string rowVal = row.GetValue(col);
          if (rowVal != null) {
            bool rowValid = false;
            if (op.IndexOf("LIKE") != -1) {
              rowValid = WildcardMatcher.IsWildcardMatch(rowVal, StringUtil.XA(val));
            }
            else if (op.Equals("=")) {
              rowValid = rowVal.Equals(val);
            }
            if (rowValid) {
              filteredRows.Add(row);
            }
          }
        }
      }
      finally {
        if (rowEnum != null) {
          ((IDisposable)rowEnum).Dispose();
        }
      }
      return filteredRows;
    }

    private IValueNode CreateRow(string key, string value) {
      ValueList values = new ValueList(columns.Length);
      values.y(columns.Length);
      values.Ow(NameColumn, key);
      values.Ow(ValueColumn, value);
      IValueNode row = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, values, (ValueList)null)), true);
      return row;
    }

    /// <summary>
    /// Goes through DbOptions in the order Enum.GetValues returns, which is sorted by underlying
    /// value. String, bool and int values become one row each through ToString, string arrays are
    /// joined with "," and no space, and null or other types are skipped. Example: a value of
    /// {"a","b"} gives "a,b".
    /// </summary>
    private RecordList<IValueNode> BuildOptionRows() {
      RecordList<IValueNode> options = new RecordList<IValueNode>();

      Array dbOptions = Enum.GetValues(typeof(DbOptions));
      if (dbOptions != null) {
        for (int i = 0; i < dbOptions.Length; i++) {
          DbOptions opt = (DbOptions)dbOptions.GetValue(i);
          object val = ProviderSetup.OptionBuilder.GetConfigAsObject(opt);
          if (val != null) {
            if (val is string || val is bool || val is int) {
              // bool.ToString gives True or False, unlike the YES/NO rows of the sqlinfo table.
              options.Add(CreateRow(System.Enum.GetName(typeof(DbOptions), opt), val.ToString()));
            }
            else if (val is string[]) {
              SqlTextBuilder flattenedVal = new SqlTextBuilder();
              string[] arrValues = (string[])val;
              // An empty array still adds a row, with an empty value.
              for(int j = 0; j < arrValues.Length; j++) {
                if (j != 0) {
                  flattenedVal.Ym(",");
                }
                flattenedVal.Ym(arrValues[j]);
              }

              options.Add(CreateRow(System.Enum.GetName(typeof(DbOptions), opt), flattenedVal.ToString()));
            }
          }
        }
      }

      return options;
    }
  }

  /// <summary>
  /// Single-row table of provider properties read from ProviderConfig.
  /// </summary>
  internal sealed class InformationTable: SystemTable {
    public static readonly int ProductColumn = 0;
    public static readonly int VersionColumn = 1;
    public static readonly int DatasourceColumn = 2;
    public static readonly int NodeIdColumn = 3;
    public static readonly int HelpUrlColumn = 4;
    public static readonly int LicenseColumn = 5;
    public static readonly int LocationColumn = 6;
    public static readonly int EnvironmentColumn = 7;
    public static readonly int DataSyncVersionColumn = 8;
    public static readonly int DataSyncCategoryColumn = 9;

    public InformationTable() : base("sys_information") {
      fixedColumnCount = 10;
      customColumns = new ColumnDefinition[0];
      columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
      columns[ProductColumn] = CreateNameColumn(ProductColumn, "Product", 255);
      columns[VersionColumn] = CreateNameColumn(VersionColumn, "Version", 2000);
      columns[DatasourceColumn] = CreateNameColumn(DatasourceColumn, "Datasource", 255);
      columns[NodeIdColumn] = CreateNameColumn(NodeIdColumn, "NodeId", 2000);
      columns[HelpUrlColumn] = CreateNameColumn(HelpUrlColumn, "HelpURL", 2000);
      columns[LicenseColumn] = CreateNameColumn(LicenseColumn, "License", 255);
      columns[LocationColumn] = CreateNameColumn(LocationColumn, "Location", 4096);
      columns[EnvironmentColumn] = CreateNameColumn(EnvironmentColumn, "Environment", 255);
      columns[DataSyncVersionColumn] = CreateNameColumn(DataSyncVersionColumn, "DataSyncVersion", 255);
      columns[DataSyncCategoryColumn] = CreateNameColumn(DataSyncCategoryColumn, "DataSyncCategory", 255);
      BindColumns();
    }

    /// <summary>
    /// Always returns exactly one row and ignores the query's criteria and parameters.
    /// </summary>
    public override RecordList<IValueNode> BuildRows(IDataAccess d, SqlQueryStatement f, QueryParameterCollection g) {
      RecordList<IValueNode> result = new RecordList<IValueNode>();

      ValueList row = new ValueList(columns.Length);
      row.y(columns.Length);
      row.Ow(ProductColumn, ProviderConfig.GetProperty("Product"));
      row.Ow(VersionColumn, ProviderConfig.GetProperty("Version"));
      row.Ow(DatasourceColumn, ProviderConfig.GetProperty("Datasource"));
      row.Ow(NodeIdColumn, ProviderConfig.GetProperty("NodeId"));
      row.Ow(HelpUrlColumn, ProviderConfig.GetProperty("HelpURL"));
      row.Ow(LicenseColumn, ProviderConfig.GetProperty("License"));
      row.Ow(LocationColumn, ProviderConfig.GetProperty("Location"));
      row.Ow(EnvironmentColumn, ProviderConfig.GetProperty("Environment"));
      row.Ow(DataSyncVersionColumn, ProviderConfig.GetProperty("DataSyncVersion"));
      row.Ow(DataSyncCategoryColumn, ProviderConfig.GetProperty("DataSyncCategory"));

      result.Add(new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, (ValueList)null)), true));

      return result;
    }
  }

  /// <summary>
  /// Holds a catalog name and a table name used to describe an extra column; every table in this
  /// file sets an empty array of these.
  /// </summary>
  internal sealed class ColumnDefinition {
    public readonly string CatalogName;
    public readonly string TableName;

    public ColumnDefinition(string a, string b) {
      CatalogName = a;
      TableName = b;
    }

    /// <summary>
    /// Builds a MetaInfo at index a, passing b as both name arguments and CatalogName twice, with
    /// the remaining arguments fixed.
    /// </summary>
    public ColumnInfo CreateColumnInfo(int a, string b) {
      return new MetaInfo( a, "EvdeFen", "Elasticsearch", b, b, CatalogName, CatalogName, 16, 0, 255, 0, 0, false, false, false, true, false, false, false, null, null, null);
    }
  }
}
