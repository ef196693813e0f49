/*
 * A result index, a PushdownAnalyzer, the parameter collection, a lookup of one parameter by name,
 * and the target table.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IQueryContext {
    int GetResultIndex();
    PushdownAnalyzer GetStatementContext();
    QueryParameter FindParameter(String name);
    QueryParameterCollection GetParameters();
    SqlTable GetTargetTable();
  }
}
