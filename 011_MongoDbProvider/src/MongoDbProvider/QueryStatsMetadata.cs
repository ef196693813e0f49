/*
 * Lists query statistics as the five-column sys_querystats table. GetRows reads the Id and
 * ConnectionId filter values from the query and passes both to QueryStatLoader.i. Each
 * QueryStatRecord it returns becomes one row through getRowFromQueryStat. Unlike the other tables
 * here, this one never takes a connection from the data access object.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Defines the columns that are returned by the SYS_QueryStats table value.
  /// </summary>
  internal sealed class QueryStatsMetadata : SysTableBase {
    public QueryStatsMetadata()
      : base("sys_querystats") {
      columnOffset = 5;
      configColumns = new ColumnFactory[0];

      columns = new EvdeFen.Sql.ColumnInfo[columnOffset + configColumns.Length];

      // Table value columns
      columns[IdColumn] = CreateVarcharColumn(IdColumn, "Id", 255);
      columns[SqlColumn] = CreateVarcharColumn(SqlColumn, "Sql", 255);
      columns[StartTimeColumn] = CreateDoubleColumn(StartTimeColumn, "StartTime");
      columns[IsRunningColumn] = CreateColumn(IsRunningColumn, "IsRunning");
      columns[AffectedRowsColumn] = CreateBigIntColumn(AffectedRowsColumn, "AffectedRows");

      // Finalize the columns.
      InitializeColumns();
    }

    /// <summary>
    /// Executes the table value.
    /// </summary>
    public override ItemList<ResultRow> GetRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement queryStatement, EvdeFen.Sql.QueryParameterCollection paramList) {
      // Retrieve pseudocolumn criteria (if any).
      string Id = GetFilterValue(queryStatement, "Id", paramList);
      string ConnectionId = GetFilterValue(queryStatement, "ConnectionId", paramList);
      // Both filter values are passed on as read, whether or not the query supplied them.
      ItemList<ResultRow> rows = GetQueryStats(ConnectionId, Id);
      return rows;
    }

    private ItemList<ResultRow> GetQueryStats(string connectionId, string queryId) {
      ItemList<ResultRow> retval = new ItemList<ResultRow>();
      QueryStatRecord[] queries = QueryStatLoader.i(connectionId, queryId);
      // Rows keep the order of the array returned by the loader; nothing is filtered or sorted
      // here.
      foreach (QueryStatRecord query in queries) {
        retval.Add(getRowFromQueryStat(query));
      }

      return retval;
    }

    private ResultRow getRowFromQueryStat(QueryStatRecord q) {
      RowValues t = new RowValues(columns.Length);
      t.u(columns.Length);
      t.D(IdColumn, q.m);
      t.D(SqlColumn, q.r);
      // A null start time stays null. Any other value is formatted with the pattern yyyy-MM-dd
      // HH:mm:ss before being stored.
      t.D(StartTimeColumn, (q.n != null) ? q.n.yl("yyyy-MM-dd HH:mm:ss") : null);
      // IsRunning is written as lowercase "true" or "false", unlike the capitalised strings that
      // bool concatenation produces.
      t.D(IsRunningColumn, (q.W ? "true" : "false"));
      // The affected-row count is turned into a string by concatenation and stored in the BigInt
      // column.
      t.D(AffectedRowsColumn, "" + q.T);
      ResultRow row = new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, t, null)), true);
      return row;
    }

    // Column names
    public static readonly int IdColumn = 0;
    public static readonly int SqlColumn = 1;
    public static readonly int StartTimeColumn = 2;
    public static readonly int IsRunningColumn = 3;
    public static readonly int AffectedRowsColumn = 4;
  }
}
