/*
 * Exposes index metadata as the ten-column sys_indexes table. GetRows reads catalog, schema and
 * table filters from the query and passes their V values to the connection's ReadIndexes. It then
 * checks each returned IndexInfo again against the filters' columnName using StringUtil.tB, and
 * emits one row for each entry that passes. Boolean and numeric fields are turned into strings by
 * concatenation with "". A failure inside ReadIndexes is raised as a ResolverException that keeps
 * the original exception as its inner exception.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Defines the columns that are returned by the SYS_Indexes table value.
  /// </summary>
  internal sealed class IndexesMetadata : SysTableBase {
    public IndexesMetadata()
      : base("sys_indexes") {
      // Ten fixed columns and no config columns give an array of ten, indexed by the constants 0
      // to 9.
      columnOffset = 10;
      configColumns = new ColumnFactory[0];

      columns = new EvdeFen.Sql.ColumnInfo[columnOffset + configColumns.Length];

      // Table value columns
      columns[CatalogNameColumn] = CreateVarcharColumn(CatalogNameColumn, "CatalogName", 255);
      columns[SchemaNameColumn] = CreateVarcharColumn(SchemaNameColumn, "SchemaName", 255);
      columns[TableNameColumn] = CreateVarcharColumn(TableNameColumn, "TableName", 512);
      columns[IndexNameColumn] = CreateVarcharColumn(IndexNameColumn, "IndexName", 255);
      columns[ColumnNameColumn] = CreateVarcharColumn(ColumnNameColumn, "ColumnName", 255);
      columns[IsUniqueColumn] = CreateColumn(IsUniqueColumn, "IsUnique");
      columns[IsPrimaryColumn] = CreateColumn(IsPrimaryColumn, "IsPrimary");
      columns[TypeColumn] = CreateSmallIntColumn(TypeColumn, "Type");
      columns[SortOrderColumn] = CreateVarcharColumn(SortOrderColumn, "SortOrder", 255);
      columns[OrdinalPositionColumn] = CreateSmallIntColumn(OrdinalPositionColumn, "Ordinal_Position");

      // Finalize the columns.
      InitializeColumns();
    }

    /// <summary>
    /// Executes the table value.
    /// </summary>
    public override ItemList<ResultRow> GetRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement queryStatement, EvdeFen.Sql.QueryParameterCollection paramList) {
      MongoDbConnection2 conn = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
      // Each FilterValues is used twice: its V goes to ReadIndexes, and its columnName drives the
      // second check inside the loop.
      FilterValues catalogCriteria = GetQueryFilter(queryStatement, "CatalogName", paramList);
      FilterValues schemaCriteria = GetQueryFilter(queryStatement, "SchemaName", paramList);
      FilterValues tableCriteria = GetQueryFilter(queryStatement, "TableName", paramList);

      ItemList<ResultRow> ret = new ItemList<ResultRow>();
      // The three flags on IndexQueryOptions are fixed here and passed unchanged to every
      // ReadIndexes call.
      IndexQueryOptions op = new IndexQueryOptions();
      op.D = false;
      op.e = false;
      op.t = true;
      EvdeFen.Sql.IndexInfo[] indexes;
      try {
        // Leverage the connection function
        indexes = conn.ReadIndexes(catalogCriteria.V, schemaCriteria.V, tableCriteria.V, op);
      }
      catch (Exception exc) {
        // Any exception from ReadIndexes is wrapped. Callers therefore see a ResolverException
        // whose message comes from StringUtil.Pd, never the raw exception type.
        throw new ResolverException("", StringUtil.Pd(exc), exc);
      }
      // A null array from ReadIndexes gives an empty table.
      if (indexes == null)
        return ret;
      for (int i = 0; i < indexes.Length; i++) {
        EvdeFen.Sql.IndexInfo index = indexes[i];
        RowValues t = new RowValues(columns.Length);
        t.u(columns.Length);

        // A null columnName means that filter is absent. An entry must pass every filter that is
        // present, so a catalog match alone does not keep a row when its schema fails.
        if (catalogCriteria.columnName != null) {
          if (false == StringUtil.tB(catalogCriteria.columnName, index.GetCatalogName()))
            continue;
        }
        if (schemaCriteria.columnName != null) {
          if (false == StringUtil.tB(schemaCriteria.columnName, index.GetSchemaName()))
            continue;
        }
        if (tableCriteria.columnName != null) {
          if (false == StringUtil.tB(tableCriteria.columnName, index.GetTableName()))
            continue;
        }

        t.D(CatalogNameColumn, index.GetCatalogName());
        t.D(SchemaNameColumn, index.GetSchemaName());
        t.D(TableNameColumn, index.GetTableName());
        t.D(IndexNameColumn, index.GetIndexName());
        t.D(ColumnNameColumn, index.GetColumnName());
        // Concatenating a bool with "" uses bool.ToString, so these columns hold "True" or "False"
        // with a capital letter.
        t.D(IsUniqueColumn, "" + index.GetIsUnique());
        t.D(IsPrimaryColumn, "" + index.GetIsprimary());
        t.D(TypeColumn, "" + index.GetType());
        t.D(SortOrderColumn, index.GetSortOrder());
        // The ordinal is stored as a string and goes into the SmallInt Ordinal_Position column.
        t.D(OrdinalPositionColumn, "" + index.GetOrdinal());

        ResultRow row = new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, t, null)), true);

        // Add this row to the result set.
        ret.Add(row);
      }

      return ret;
    }

    // Column names
    public static readonly int CatalogNameColumn = 0;
    public static readonly int SchemaNameColumn = 1;
    public static readonly int TableNameColumn = 2;
    public static readonly int IndexNameColumn = 3;
    public static readonly int ColumnNameColumn = 4;
    public static readonly int IsUniqueColumn = 5;
    public static readonly int IsPrimaryColumn = 6;
    public static readonly int TypeColumn = 7;
    public static readonly int SortOrderColumn = 8;
    public static readonly int OrdinalPositionColumn = 9;
  }
}
