/*
 * Gets a CachedTable for a SqlTable.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IProvider {
    CachedTable GetProvider(SqlTable table);
  }
}
