/*
 * Reports replication status as rows of the ten-column sys_syncstatus table. GetRows takes the
 * Query filter text, which GetReplicateStatus parses as SQL to obtain a replicate statement. A
 * ReplicateState built from the connection and its server info receives that statement, and each
 * pass of its loop adds one row. These rows come from DataSourceFactory.CreateSource and are
 * filled by column name through MK, not through RowValues and the index constants.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Defines the columns that are returned by the SYS_SYNCStatus table value.
  /// </summary>
  internal sealed class SyncStatusMetadata : SysTableBase {
    public SyncStatusMetadata()
      : base("sys_syncstatus") {
      columnOffset = 10;
      configColumns = new ColumnFactory[0];

      columns = new EvdeFen.Sql.ColumnInfo[columnOffset + configColumns.Length];

      // Table value columns
      columns[ReplicateIdColumn] = CreateVarcharColumn(ReplicateIdColumn, "ReplicateId", 255);
      columns[SourceColumn] = CreateVarcharColumn(SourceColumn, "Source", 4000);
      columns[DestinationColumn] = CreateVarcharColumn(DestinationColumn, "Destination", 4000);
      columns[QueryColumn] = CreateVarcharColumn(QueryColumn, "Query", 4000);
      columns[LastModTimeColumn] = CreateDoubleColumn(LastModTimeColumn, "LastModTime");
      columns[LastRunTimeColumn] = CreateDoubleColumn(LastRunTimeColumn, "LastRunTime");
      columns[StatusColumn] = CreateVarcharColumn(StatusColumn, "Status", 255);
      columns[InfoColumn] = CreateVarcharColumn(InfoColumn, "Info", 255);
      columns[AffectedRowsColumn] = CreateBigIntColumn(AffectedRowsColumn, "AffectedRows");
      columns[OtherColumn] = CreateVarcharColumn(OtherColumn, "Other", 4000);
    }

    public override ItemList<ResultRow> GetRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement queryStatement, EvdeFen.Sql.QueryParameterCollection paramList) {
      MongoDbConnection2 conn = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
      // The Query filter is the only criteria this table uses.
      string criteria = GetFilterValue(queryStatement, "Query", paramList);
      ItemList<ResultRow> result = GetReplicateStatus(criteria, conn);
      return result;
    }

    private ItemList<ResultRow> GetReplicateStatus(string criteriaValue, MongoDbConnection2 conn) {
      ItemList<ResultRow> rows = new ItemList<ResultRow>();
      EvdeFen.Sql.SqlReplicateStatement rep = null;

      // An empty or missing filter leaves rep null, and that null is still passed to rs.S. Errors
      // from SqlParser.Parse are not caught here and reach the caller unchanged.
      if (!StringUtil.IsEmpty(criteriaValue)) {
        rep = EvdeFen.Sql.SqlParser.Parse(criteriaValue).GetReplicate();
      }

      ReplicateState rs = ReplicateState.i(conn, conn.ReadServerInfo());
      rs.S(rep);
      // One row is added for each pass while rs.u() returns true.
      while (rs.u()) {
        ResultRow row = DataSourceFactory.CreateSource();

        row.MK("ReplicateId", rs.w());
        row.MK("Source", rs.R());
        row.MK("Destination", rs.J());
        row.MK("Query", rs.F());
        // A null time stays null. Any other time is formatted as yyyy-MM-dd'T'HH:mm:ssZ, and
        // LastRunTime below follows the same rule.
        if (rs.D() != null) {
          row.MK("LastModTime", rs.D().yl("yyyy-MM-dd'T'HH:mm:ssZ"));
        }
        else {
          row.MK("LastModTime", null);
        }

        if (rs.m() != null) {
          row.MK("LastRunTime", rs.m().yl("yyyy-MM-dd'T'HH:mm:ssZ"));
        }
        else {
          row.MK("LastRunTime", null);
        }

        row.MK("Status", rs.v());
        row.MK("Info", rs.B());
        // The affected-row count is turned into a string by concatenation.
        row.MK("AffectedRows", "" + rs.S());
        row.MK("Other", rs.k());
        rows.Add(row);
      }
      return rows;
    }

    // Column names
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
  }
}
