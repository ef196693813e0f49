/*
 * Gives each column of a parsed query metadata drawn from schema rows. The constructor turns those
 * rows into a ColumnInfoCollection once. Each column visit then matches against it, first by table
 * and name or alias, then by name or alias alone. Tables, statements and condition nodes are
 * ignored.
 */
namespace SqlFunctions
{
  internal sealed class MetadataSchemaVisitor : EvdeFen.Sql.ISqlQueryVisitor
  {
    private ItemList<ResultRow> rows;
    private string tableName;
    protected internal ColumnInfoCollection columnInfoSet;

    public MetadataSchemaVisitor(ConnectionBase connection, string defaultTableName, ItemList<ResultRow> rows, ItemList<ResultRow> schemaRows)
    {
      this.rows = rows;
      // The first row with a non-null TableName supplies the table name. An empty value still
      // stops the loop and falls back to defaultTableName. When schemaRows is null, columnInfoSet
      // stays null and the name remains null.
      string name = null;
      if (schemaRows != null)
      {
        for (int i = 0; i < schemaRows.CountItems(); i++)
        {
          if (name != null)
            break;
          name = schemaRows.GetItem(i).GetString("TableName");
        }
        if (Utilities.IsNullOrEmpty(name))
          name = defaultTableName;
        MetadataConnection metadata = new MetadataConnection(connection, null);
        // Each built info is paired with schema row i by index. It is rebuilt with that row's
        // BaseColumnName, falling back to the info's own column name when the row has none.
        EvdeFen.Sql.ColumnInfo[] infos = metadata.BuildColumnInfos(name, schemaRows, false);
        EvdeFen.Sql.ColumnInfo[] columns = new EvdeFen.Sql.ColumnInfo[infos.Length];
        for (int i = 0; i < infos.Length; i++)
        {
          EvdeFen.Sql.ColumnInfo info = infos[i];
          string baseName = schemaRows.GetItem(i).GetString("BaseColumnName");
          if (baseName == null)
            baseName = info.GetColumnName();
          columns[i] = EvdeFen.Sql.MetaInfo.CreateFrom(i, info.GetTableName(), info.GetTableName(), baseName, info.GetColumnName(), info);
        }
        this.columnInfoSet = new ColumnInfoCollection(columns);
      }
      this.tableName = name;
    }

    public ColumnInfoCollection GetColumnInfoSet()
    {
      return this.columnInfoSet;
    }

    public void Visit(EvdeFen.Sql.SqlTable table)
    {}

    public void Visit(EvdeFen.Sql.SqlStatement statement)
    {}

    public void Visit(EvdeFen.Sql.SqlColumn column)
    {
      this.AssignMetadata(column, this.columnInfoSet);
      if (column.GetMetadata() == null)
        throw ErrorFactory.Create("MetadataSchemaMgr", "Unrecognized column [{0}] in query for table [{1}].", new object[] { column.GetColumnName(), "" });
    }

    public void Visit(EvdeFen.Sql.SqlConditionNode node)
    {}

    private void AssignMetadata(EvdeFen.Sql.SqlColumn column, ColumnInfoCollection columns)
    {
      string columnName = column.GetColumnName();
      string alias = column.GetAlias();
      string table = column.GetTableName();
      EvdeFen.Sql.ColumnInfo found = null;
      if (columns != null)
      {
        // Lookup by table, column name and alias comes first. The table-free lookup is a second
        // chance that can match a column from another table with the same name.
        int ordinal = columns.FindOrdinalIn(table, columnName, alias);
        if (ordinal == -1)
          ordinal = columns.FindOrdinal(columnName, alias);
        if (ordinal > -1)
          found = ((ItemCollection<EvdeFen.Sql.ColumnInfo>) columns).GetItem(ordinal);
      }
      if (found != null)
        column.SetMetadata(this.CreateMeta(columnName, alias, found));
      else
        column.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", columnName, column.GetAlias(), 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null)));
    }

    private EvdeFen.Sql.SqlColumnMeta CreateMeta(string columnName, string alias, EvdeFen.Sql.ColumnInfo info)
    {
      // The query's own column name and alias are kept, but the ordinal and table come from the
      // matched info. The matched info's alias is exposed as OriginalName.
      EvdeFen.Sql.SqlColumnMeta meta = new EvdeFen.Sql.SqlColumnMeta(EvdeFen.Sql.MetaInfo.CreateFrom(info.GetOrdinal(), info.GetTableName(), info.GetTableAlias(), columnName, alias, info));
      meta.OriginalName = info.GetColumnAlias();
      return meta;
    }
  }
}
