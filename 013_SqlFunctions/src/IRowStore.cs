/*
 * Opens and closes, and gets or puts a ResultRow by string key.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IRowStore {
    void Open();
    ResultRow GetRow(string key);
    void Close();
    void PutRow(string key, ResultRow node);
  }
}
