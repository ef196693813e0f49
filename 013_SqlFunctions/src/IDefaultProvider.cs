/*
 * A list of string values, and a lookup from one string to another.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IDefaultProvider {
    ItemList<string> GetValues();
    string GetValue(string value);
  }
}
