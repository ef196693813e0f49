/*
 * The executor that IJoinPlan.Initialize and ITreeNode.Resolve take. It exposes offset and limit,
 * table lists by index, a context and value cache, join maps keyed by column node, and the left,
 * right and first-batch node lists. It also builds a SqlParser for a select. ResolveAllColumns
 * takes the table list, columns grouped by source name, the ColumnInfo array and a limit.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IQueryExecutor {
    int GetCount();
    ItemList<IColumnNode> GetResultItemsFor(string tableName);
    IQueryContext GetResolver(); 
    ComparableSortedMap<IColumnNode, FlaggedList> ResolveJoinMap(SqlTable prevTable, int operation);
    SqlParser BuildSelect(bool f, SqlTable n, bool d, IDataConnection c);
    QueryParameterCollection GetParameters(SqlTable currentTable);
    void InitJoinResolver(int operation, int insertMode);
    bool HasJoin(SqlTable table);
    void SetBatching(bool inline);
    int GetLimit();
    ValueCache GetValueCache();
    int GetOffset();
    ItemList<SqlTable> GetTables(int index);
    ItemList<ITreeNode> GetFirstBatch();
    ItemList<ITreeNode> GetLeftNodes();
    ItemList<ITreeNode> GetRightNodes();
    bool IsOpen();
    void Configure(ComparableSortedMap<string, IColumnSet> coercionMap, bool nulls);
    void SetTables(int index, ItemList<SqlTable> table);
    void SetOffset(int table);
    void SetLimit(int inpos);
    void SetContext(IQueryContext sqlparam, ValueCache sqlReader);
    void ResolveAllColumns(bool summaryOnly, bool hasAliasedColumns, ItemList<SqlTable> tableList, TypedHashtable<string, ItemList<ColumnInfo>> colBySourceName, ColumnInfo[] colInfo, int limit);
  }
}
