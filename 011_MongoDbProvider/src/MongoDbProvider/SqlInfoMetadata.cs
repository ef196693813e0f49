/*
 * Reports what the connection supports as name/value pairs in the two-column sys_sqlinfo table.
 * GetRows first builds the complete list through GetSQLInfo(conn). That method reads
 * bulk-operation switches, connection options and ProviderDefaults values in a fixed order, adding
 * one row per entry through createRow. If the query's criteria is a single SqlCriteria with a
 * column on the left, the static GetSQLInfo overload then filters that list by LIKE or = against
 * the evaluated right-hand side. Any other criteria returns the full list.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Defines the columns that are returned by the SYS_SQLInfo table value.
  /// </summary>
  internal sealed class SqlInfoMetadata : SysTableBase {
    public SqlInfoMetadata()
      : base("sys_sqlinfo") {
      // Two fixed columns, NAME and VALUE, and no config columns.
      base.columnOffset = 2;
      base.configColumns = new ColumnFactory[0];

      columns = new EvdeFen.Sql.ColumnInfo[base.columnOffset + base.configColumns.Length];

      // Table value columns
      columns[NameColumn] = CreateVarcharColumn(NameColumn, "NAME", 255);
      columns[ValueColumn] = CreateVarcharColumn(ValueColumn, "VALUE", 2000);

      // Finalize the columns.
      InitializeColumns();
    }

    /// <summary>
    /// Executes the table value.
    /// </summary>
    public override ItemList<ResultRow> GetRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement queryStatement, EvdeFen.Sql.QueryParameterCollection paramList) {
      // The same casts as the other metadata tables; a data access of another type throws
      // InvalidCastException.
      MongoDbConnection2 conn = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
      // The full list is always built first, so the filter below works only on rows that already
      // exist.
      ItemList<ResultRow> retvalue = GetSQLInfo(conn);
      EvdeFen.Sql.SqlConditionNode node = queryStatement.GetCriteria();
      // Only a node that is itself a SqlCriteria is used as a filter. A node of any other type, or
      // none, falls through and returns every row.
      if (node is EvdeFen.Sql.SqlCriteria) {
        EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
        // Filtering needs a column on the left, an operator string and a right-hand side. If any
        // of these is missing, the query gets the unfiltered list.
        if ((criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) && criteria.GetOperatorAsString() != null && criteria.GetRight() != null) {
          try {
            // The right-hand side is evaluated and turned into a string before comparison, so a
            // parameter or expression is compared by its string value.
            return GetSQLInfo(criteria.GetResolvedLeftName(), criteria.GetOperatorAsString(), criteria.GetRight().Evaluate().GetValueAsString(null), retvalue);
          }
          catch (Exception ex) {
            // Errors from evaluation or matching are wrapped in a ResolverException, with the
            // message produced by ExceptionFormatter.k.
            throw new ResolverException("", ExceptionFormatter.k(ex), ex);
          }
        }
      }

      return retvalue;
    }

    private ItemList<ResultRow> GetSQLInfo(MongoDbConnection2 conn) {
      ItemList<ResultRow> list = new ItemList<ResultRow>();
      string aggs = "";
      // Without the aggs switch, AGGREGATE_FUNCTIONS is an empty string, not "NO".
      if (conn.IsBulkOperationEnabled("aggs")) {
        aggs = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
      }

      list.Add(createRow("AGGREGATE_FUNCTIONS", aggs));
      list.Add(createRow("COUNT", conn.IsBulkOperationEnabled("count") ? "YES" : "NO"));
      // When the options are not set, the quote characters default to "[" and "]".
      list.Add(createRow("IDENTIFIER_QUOTE_OPEN_CHAR", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "[")));
      list.Add(createRow("IDENTIFIER_QUOTE_CLOSE_CHAR", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]")));
      TextBuffer sb = new TextBuffer();
      // NonstandardKeywords is called twice: once for the null check and once to iterate. A null
      // result leaves the buffer untouched.
      if (NonstandardKeywords() != null) {
        string[] nskeywords = NonstandardKeywords();
        foreach (string nskeyword in nskeywords) {
          // A separator is written only when sb.n() is positive, so none is written before the
          // first keyword.
          if (sb.n() > 0) {
            sb.lz(", ");
          }

          sb.lz(nskeyword);
        }
      }

      list.Add(createRow("SUPPORTED_OPERATORS", sb.ToString()));
      // If groupby is off, the value stays "NO". Otherwise it becomes NO_RELATION or
      // EQUALS_SELECT, with ", SQL_GB_COLLATE" appended when groupbycollate is on. For example,
      // groupby with groupbycollate but without groupbynorelation gives "EQUALS_SELECT,
      // SQL_GB_COLLATE".
      string groupBy = "NO";
      if (conn.IsBulkOperationEnabled("groupby")) {
        groupBy = "";
        if (conn.IsBulkOperationEnabled("groupbynorelation")) {
          groupBy = "NO_RELATION";
        }
        else {
          groupBy = "EQUALS_SELECT";
        }

        if (conn.IsBulkOperationEnabled("groupbycollate")) {
          groupBy += ", SQL_GB_COLLATE";
        }
      }

      list.Add(createRow("GROUP_BY", groupBy));
      string ojCapabilities = "";
      // joins takes priority over joinsfull. With both switches on, the shorter four-item list is
      // reported.
      if (conn.IsBulkOperationEnabled("joins")) {
        ojCapabilities = "LEFT, RIGHT, FULL, INNER";
      }
      else {
        if (conn.IsBulkOperationEnabled("joinsfull")) {
          ojCapabilities = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
        }
      }

      // With neither join switch on, OJ_CAPABILITIES is "NO", and OUTER_JOINS below follows the
      // same test.
      list.Add(createRow("OJ_CAPABILITIES", (conn.IsBulkOperationEnabled("joins") || conn.IsBulkOperationEnabled("joinsfull")) ? ojCapabilities : "NO"));
      list.Add(createRow("OUTER_JOINS", (conn.IsBulkOperationEnabled("joins") || conn.IsBulkOperationEnabled("joinsfull")) ? "YES" : "NO"));
      string subqueries = "";
      // subqueriesfull takes priority over subqueries. If neither is on, the empty string is
      // reported as "NO".
      if (conn.IsBulkOperationEnabled("subqueriesfull")) {
        subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
      }
      else {
        if (conn.IsBulkOperationEnabled("subqueries")) {
          subqueries = "COMPARISON, EXISTS, IN";
        }
      }

      list.Add(createRow("SUBQUERIES", StringUtil.IsEmpty(subqueries) ? "NO" : subqueries));
      // Each function list is normalised by its process method. An unset or empty option yields
      // that method's built-in list instead.
      list.Add(createRow("STRING_FUNCTIONS", processStringFunctions(conn.GetStringOption(EvdeFen.Sql.DbOptions.StringFunctions))));
      list.Add(createRow("NUMERIC_FUNCTIONS", processNumericFunctions(conn.GetStringOption(EvdeFen.Sql.DbOptions.NumericFunctions))));
      list.Add(createRow("TIMEDATE_FUNCTIONS", processTimeDateFunctions(conn.GetStringOption(EvdeFen.Sql.DbOptions.TimeDateFunctions))));
      // These options default to null, so some rows can have a null VALUE.
      list.Add(createRow("REPLICATION_SKIP_TABLES", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.ReplicationSkipTables, null)));
      list.Add(createRow("REPLICATION_TIMECHECK_COLUMNS", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.ReplicationTimeCheckColumns, null)));
      list.Add(createRow("IDENTIFIER_PATTERN", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.IdentifierPattern, null)));
      list.Add(createRow("SUPPORT_TRANSACTION", conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportTransaction, false) ? "YES" : "NO"));
      // The DIALECT row is added only when the raw option is non-null and not a Dialect object. It
      // is then cast to string, so the number of rows depends on this option.
      object dialectObj = conn.GetRawOption(EvdeFen.Sql.DbOptions.Dialect);
      if (dialectObj != null && !(dialectObj is EvdeFen.Sql.Dialect)) {
        list.Add(createRow("DIALECT", (string)dialectObj));
      }

      list.Add(createRow("KEY_PROPERTIES", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.KeyProperties, null)));
      list.Add(createRow("SUPPORTS_MULTIPLE_SCHEMAS", conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) ? "YES" : "NO"));
      list.Add(createRow("SUPPORTS_MULTIPLE_CATALOGS", conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) ? "YES" : "NO"));
      // The names are upper-cased, giving DATASYNCVERSION and DATASYNCCATEGORY.
      list.Add(createRow("DataSyncVersion".ToUpper(), ProviderDefaults.GetProperty("DataSyncVersion")));
      list.Add(createRow("DataSyncCategory".ToUpper(), ProviderDefaults.GetProperty("DataSyncCategory")));
      // This row and a few later ones use lowercase "true" and "false" where most rows use YES and
      // NO.
      list.Add(createRow("SUPPORTSENHANCEDSQL", checkForEFExtensions(conn) ? "true" : "false"));
      // Reports YES if any one of the three bulk switches is enabled.
      list.Add(createRow("SUPPORTS_BATCH_OPERATIONS", (conn.IsBulkOperationEnabled("bulkinsert") || conn.IsBulkOperationEnabled("bulkupdate") || conn.IsBulkOperationEnabled("bulkdelete")) ? "YES" : "NO"));
      list.Add(createRow("SQL_CAP", GetSQLCap()));
      // The raw option is cast to string; a value of another type throws InvalidCastException.
      list.Add(createRow("PREFERRED_CACHE_OPTIONS", (string)conn.GetDbOption(EvdeFen.Sql.DbOptions.PreferredCacheOptions)));
      list.Add(createRow("ENABLE_EF_ADVANCED_QUERY", conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.EnableEFAdvancedQuery, false) ? "YES" : "NO"));
      list.Add(createRow("PSEUDO_COLUMNS", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.PseudoColumns, null)));
      list.Add(createRow("MERGE_ALWAYS", conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.MergeAlways, false) ? "true" : "false"));
      list.Add(createRow("REPLICATION_MIN_DATE_QUERY", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.ReplicationMinDateQuery, null)));
      list.Add(createRow("REPLICATION_MIN_FUNCTION", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.ReplicationMinFunction, null)));
      list.Add(createRow("REPLICATION_START_DATE", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.ReplicationStartDate, null)));
      list.Add(createRow("REPLICATION_MAX_DATE_QUERY", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.ReplicationMaxDateQuery, null)));
      list.Add(createRow("REPLICATION_MAX_FUNCTION", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.ReplicationMaxFunction, null)));
      list.Add(createRow("IGNORE_INTERVALS_ON_INITIAL_REPLICATE", conn.GetStringOptionOrDefault(EvdeFen.Sql.DbOptions.IgnoreIntervalsOnInitialReplicate, null)));
      list.Add(createRow("CHECKCACHE_USE_PARENTID", conn.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.CheckCacheUseParentId, false) ? "true" : "false"));
      return list;
    }

    /// <summary>
    /// The row's value in the named column is compared with criteriaValue, and rows with a null
    /// value there are skipped. A LIKE operator, as judged by NameEquality.c, uses LikePattern.n.
    /// Exactly "=" uses NameEquality.c on the values. Any other operator leaves match false, so the
    /// result is empty.
    /// </summary>
    private static ItemList<ResultRow> GetSQLInfo(string columnName, string op, string criteriaValue, ItemList<ResultRow> sysSqlInfo) {
      ItemList<ResultRow> rows = new ItemList<ResultRow>();
      // The enumerator is disposed in the finally block even when a comparison throws.
      ItemEnumerator<ResultRow> en = sysSqlInfo.c();
      try {
        while (en.MoveNext()) {
          ResultRow row = en.get_Current();
          string columnValue = row.lC(columnName);
          if (columnValue != null) {
            bool match = false;
            if (NameEquality.c(op, "LIKE")) {
              match = LikePattern.n(columnValue, StringUtil.cI(criteriaValue));
            }
            else {
              // This test is a case-sensitive string comparison, so only the single character "="
              // reaches it.
              if (op.Equals("=")) {
                match = NameEquality.c(columnValue, criteriaValue);
              }
            }

            if (match == true) {
              rows.Add(row);
            }
          }
        }
      }
      finally {
        if (en != null) {
          ((IDisposable)en).Dispose();
        }
      }

      return rows;
    }

    /// <summary>
    /// Only NAME and VALUE are set. The row shares the base class's columnIndex, like every other
    /// table here.
    /// </summary>
    private ResultRow createRow(string name, string value) {
      RowValues t = new RowValues(columns.Length);
      t.u(columns.Length);
      t.D(NameColumn, name);
      t.D(ValueColumn, value);
      ResultRow row = new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, t, null)), true);

      return row;
    }

    private static string[] NonstandardKeywords() {
      string[] nsk = ProviderDefaults.GetOperators();
      return nsk;
    }

    /// <summary>
    /// An empty or missing option returns the fixed list below. Otherwise each element from
    /// StringUtil.te(functions, ',') is trimmed and upper-cased, with "," and no space between
    /// entries.
    /// </summary>
    private static string processStringFunctions(string functions) {
      if (!StringUtil.IsEmpty(functions)) {
        TextBuffer sb = new TextBuffer();
        string[] functionsArr = StringUtil.te(functions, ',');
        foreach (string s in functionsArr) {
          string trim = s.Trim();
          if (sb.n() > 0) {
            sb.lz(",");
          }

          sb.lz(trim.ToUpper());
        }

        return sb.ToString();
      }
      else {
        return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
      }
    }

    /// <summary>
    /// Same handling as processStringFunctions, with a numeric fallback list.
    /// </summary>
    private static string processNumericFunctions(string functions) {
      if (!StringUtil.IsEmpty(functions)) {
        TextBuffer sb = new TextBuffer();
        string[] functionsArr = StringUtil.te(functions, ',');
        foreach (string s in functionsArr) {
          string trim = s.Trim();
          if (sb.n() > 0) {
            sb.lz(",");
          }

          sb.lz(trim.ToUpper());
        }

        return sb.ToString();
      }
      else {
        return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
      }
    }

    /// <summary>
    /// Same handling as processStringFunctions, with a four-entry date and time fallback list.
    /// </summary>
    private static string processTimeDateFunctions(string functions) {
      if (!StringUtil.IsEmpty(functions)) {
        TextBuffer sb = new TextBuffer();
        string[] functionsArr = StringUtil.te(functions, ',');
        foreach (string s in functionsArr) {
          string trim = s.Trim();
          if (sb.n() > 0) {
            sb.lz(",");
          }

          sb.lz(trim.ToUpper());
        }

        return sb.ToString();
      }
      else {
        return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
      }
    }

    /// <summary>
    /// Walks the chain that starts at the connection's GetDataAccess, following GetNext until it
    /// reaches null, and returns true if any link is a Diagnostics2. A later link does not clear an
    /// earlier match.
    /// </summary>
    private static bool checkForEFExtensions(MongoDbConnection2 conn) {
      bool supportsEFAdvanced = false;
      EvdeFen.Sql.IDataAccess d = conn.GetDataAccess();
      while (d != null) {
        if (d is Diagnostics2) {
          supportsEFAdvanced = true;
        }

        try {
          // An exception from GetNext ends the walk.
          d = d.GetNext();
        }
        catch (Exception) {
          // An exception from GetNext stops the walk instead of failing the query. The result then
          // reflects only the links already visited.
          d = null;
        }
      }

      return supportsEFAdvanced;
    }

    /// <summary>
    /// SQL_CAP is the keyword string from ProviderDefaults, passed through unchanged.
    /// </summary>
    private static string GetSQLCap() {
      string ret = ProviderDefaults.GetSupportedKeywords();
      return ret;
    }

    // Column names
    public static readonly int NameColumn = 0;
    public static readonly int ValueColumn = 1;
  }
}
