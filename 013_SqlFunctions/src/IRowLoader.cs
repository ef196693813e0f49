/*
 * Loads a list of ResultRow under an integer operation.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IRowLoader {
    void LoadRows(int operation, ItemList<ResultRow> options);
  }
}
