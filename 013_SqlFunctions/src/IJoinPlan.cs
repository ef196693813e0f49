/*
 * A join plan. Initialize takes an executor, an operation and column info. Other members fetch
 * rows, try to fetch all or advance, set start and end limits, pad a row, set a child plan,
 * register a page watcher, reset a page, and report completion and the order and join counts.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IJoinPlan {
    void Initialize(IQueryExecutor conditional, int operation, ColumnInfo[] colInfo);
    ItemList<IRowCollection> FetchRows(ItemList<IRowCollection> nodes);
    bool TryFetchAll(bool dummy);
    bool TryAdvance(bool dummy);
    ItemList<IRowCollection> CollectChildRows();
    void SetLimits(int startIndex, int startOffset, int endIndex, int endOffset);
    IResultSource GetPlanRoot();
    bool IsComplete();
    int GetOrderCount();
    void RegisterPageWatcher(INextPageWatcher nextPageWatcher);
    void SetChild(IJoinPlan copy);
    int GetJoinCount();
    ColumnInfo[] GetColumns();
    IRowCollection PadRow(IRowCollection curNode);
    void ResetPage(bool flag);
  }
}
