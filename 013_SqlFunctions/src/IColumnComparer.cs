/*
 * One test of whether two SqlColumn values are equal.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IColumnComparer {
    bool AreColumnsEqual(SqlColumn c1, SqlColumn c0);
  }
}
