/*
 * Begins, tests for activity, returns an id, inserted and deleted row lists, and isolation
 * columns.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface ITransaction {
    void Begin();
    bool IsActive();
    string GetId();
    ItemList<ResultRow> GetInserted();
    ItemList<ResultRow> GetDeleted();
    ColumnInfoCollection GetIsolation();
  }
}
