/*
 * Builds result-column metadata for a parsed SQL statement. A StatementAnalyzer resolves each
 * select-list column, and the resulting ColumnInfo is fed into a MetaInfoCollector. The analyzer
 * calls back into the collector's Visit once per resolved column, so a wildcard can add many
 * entries while every other column adds one. Each MetaInfo gets its position in the collector as
 * its order. Where the query gives no alias, it falls back to the source table and column names.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
  internal sealed class ColumnMetaReader
  {
    private StatementAnalyzer analyzer;

    /// <summary>
    /// Shares the given analyzer, so its cached table list and column lookups are reused;
    /// StatementAnalyzer uses this constructor for its own lazily created reader.
    /// </summary>
    public ColumnMetaReader(StatementAnalyzer someAnalyzer)
    {
      analyzer = someAnalyzer;
    }

    public ColumnMetaReader(IDataConnection connection, SqlStatement someSqlStatement)
    {
      analyzer = new StatementAnalyzer(connection, someSqlStatement);
    }

    public SqlStatement GetStatement()
    {
      SqlStatement outpStatement = analyzer.GetStatement();
      return outpStatement;
    }

    public ItemList<MetaInfo> GetColumnMetas()
    {
      // Columns are visited in select-list order, so the order values are zero-based positions
      // counted after wildcard expansion; for SELECT *, x over a three-column table, x gets order
      // 3.
      SqlCollection<SqlColumn> sqlCollection = GetStatement().GetColumns();
      MetaInfoCollector schemaCollection = new MetaInfoCollector();
      int i = 0;
      while (i < sqlCollection.Size())
      {
        analyzer.VisitColumn(sqlCollection.Get(i), schemaCollection);
        i++;
      }
      ItemList<MetaInfo> outpList = schemaCollection.Items;
      return outpList;
    }

    public MetaInfo GetColumnMeta(SqlColumn sqlColumn)
    {
      MetaInfoCollector schemaCollection = new MetaInfoCollector();
      analyzer.VisitColumn(sqlColumn, schemaCollection);
      // A wildcard can expand to several entries, of which only the first is returned; a visit
      // that adds nothing yields null.
      MetaInfo mInfo = schemaCollection.Items.Count > 0 ? schemaCollection.Items[0] : null;
      return mInfo;
    }

    internal sealed class MetaInfoCollector : IColumnVisitor
    {
      public readonly ItemList<MetaInfo> Items = new ItemList<MetaInfo>();

      public MetaInfoCollector()
      {
      }

      /// <summary>
      /// tableSql is the table the analyzer resolved, which is null for formula, constant,
      /// operation and subquery columns, while sqlCol.GetTable() is the qualifier written in the
      /// query.
      /// </summary>
      public void Visit(ColumnMetaReader stSetup, SqlTable tableSql, SqlColumn sqlCol, ColumnInfo colInfo)
      {
        MetaInfo metaInfo;
        SqlTable tbl;

        if (sqlCol is SqlWildcardColumn)
        {
          tbl = sqlCol.GetTable();

          // An unqualified * passes no aliases, so table and column names both come from the
          // source metadata.
          if (tbl == null)
          {
            metaInfo = cloneMed(Items.Count, colInfo, null, null);
          }
          else
          {
            metaInfo = cloneMed(Items.Count, colInfo, tableSql.GetAlias(), null);
          }
        }
        else if (sqlCol is SqlGeneralColumn)
        {
          String alias = null;
          if (tableSql != null)
          {
            // When the resolved table wraps a nested join, the join's alias is the one exposed.
            alias = tableSql.GetNestedJoin() == null ? tableSql.GetAlias() : tableSql.GetNestedJoin().GetAlias();
          }
          metaInfo = cloneMed(Items.Count, colInfo, alias, sqlCol.GetAlias());
        }
        else
        {
          metaInfo = cloneMed(Items.Count, colInfo, null, sqlCol.GetAlias());
        }
        Items.Add(metaInfo);
      }

      /// <summary>
      /// Example: source column price in table orders with no aliases yields table alias orders and
      /// column alias price; catalog, schema, table and column names always come from columnInfo.
      /// </summary>
      private MetaInfo cloneMed(int order, ColumnInfo columnInfo, string tableAlias, String columnAlias)
      {
        MetaInfo resultInfo;
        if (tableAlias == null)
        {
          tableAlias = columnInfo.GetTableName();
        }

        if (columnAlias == null)
          columnAlias = columnInfo.GetColumnName();

        resultInfo = new MetaInfo(order, columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName(),
             tableAlias, columnInfo.GetColumnName(), columnAlias, columnInfo.GetDataType(), columnInfo.GetBinaryDataType(), columnInfo.GetColumnSize(),
              columnInfo.GetPrecision(), columnInfo.GetScale(), columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), columnInfo.GetIsNullable(),
              columnInfo.GetIsReadonly(), columnInfo.GetIsKey(), columnInfo.GetIsAutoIncrement(), columnInfo.GetDescription(),
        columnInfo.GetReference(), InfoUtilities.CloneExtraInfo(columnInfo));
        return resultInfo;
      }
    }
  }
}
