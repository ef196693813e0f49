/*
 * One test of whether two SqlTable values are equal.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface ITableComparer {
    bool AreEqual(SqlTable leftTable, SqlTable rightTable);
  }
}
