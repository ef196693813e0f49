/*
 * Lists table types as the two-column sys_tableTypes table. GetRows reads an ITableTypeExtension
 * from the connection's options. If one is set, its table and view type names are used; otherwise
 * the single defaults "TABLE" and "VIEW" are used. Each table type gives a row with Type "TABLE"
 * and each view type a row with Type "VIEW", with all table rows first.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Defines the columns that are returned by the SYS_TableTypes table value.
  /// </summary>
  internal sealed class TableTypesMetadata : SysTableBase {
    public TableTypesMetadata()
      : base("sys_tableTypes") {
      columnOffset = 2;
      configColumns = new ColumnFactory[0];

      columns = new EvdeFen.Sql.ColumnInfo[columnOffset + configColumns.Length];

      // Table value columns
      columns[NameColumn] = new EvdeFen.Sql.MetaInfo(NameColumn, "EvdeFen", "MongoDB", tableName, tableName, "Name", "Name", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
      columns[TypeColumn] = new EvdeFen.Sql.MetaInfo(TypeColumn, "EvdeFen", "MongoDB", tableName, tableName, "Type", "Type", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);

      // Finalize the columns.
      InitializeColumns();
    }

    /// <summary>
    /// Executes the table value.
    /// </summary>
    public override ItemList<ResultRow> GetRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement queryStatement, EvdeFen.Sql.QueryParameterCollection paramList) {
      MongoDbConnection2 conn = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
      ItemList<ResultRow> ret = new ItemList<ResultRow>();

      // The cast throws InvalidCastException if this option holds any other type.
      EvdeFen.Sql.ITableTypeExtension tableTypeExt = (EvdeFen.Sql.ITableTypeExtension)conn.GetDbOption(EvdeFen.Sql.DbOptions.CustomizedTableTypeExtension);
      string[] tableTypes, viewTypes;
      if (tableTypeExt != null) {
        tableTypes = tableTypeExt.GetTableTypes();
        viewTypes = tableTypeExt.GetViewTypes();
      }
      else {
        // With no extension set, the table has exactly two rows: TABLE/TABLE and VIEW/VIEW.
        tableTypes = new[] { "TABLE" };
        viewTypes = new[] { "VIEW" };
      }
      for (int i = 0; i < tableTypes.Length; i++) {
        RowValues t = new RowValues(columns.Length);
        // Values are added in column order, Name then Type, so the order of these Add calls must
        // match NameColumn 0 and TypeColumn 1.
        t.Add(tableTypes[i]);
        t.Add("TABLE");
        ResultRow row = new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, t, null)), true);

        // Add this row to the result set.
        ret.Add(row);
      }
      for (int i = 0; i < viewTypes.Length; i++) {
        RowValues t = new RowValues(columns.Length);
        // A view type name is always paired with the Type "VIEW", even when the extension returns
        // a name such as "TABLE".
        t.Add(viewTypes[i]);
        t.Add("VIEW");
        ResultRow row = new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, t, null)), true);

        // Add this row to the result set.
        ret.Add(row);
      }


      return ret;
    }

    // Column names
    public static readonly int NameColumn = 0;
    public static readonly int TypeColumn = 1;
  }
}
