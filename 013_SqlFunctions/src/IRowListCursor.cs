/*
 * Extends IRowList with an aggregate test, and takes the next group as a cursor.
 */
using EvdeFen.Sql;


namespace SqlFunctions {
  internal interface IRowListCursor : IRowList {
    bool IsAggregate();
    new IRowListCursor TakeNextGroup(bool b);
  }
}
