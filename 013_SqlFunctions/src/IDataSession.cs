/*
 * Extends IDataAccess with a source query setter, a connection getter, join plan compilation for a
 * statement, table and JoinType, and statement execution that returns an IResultSet.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IDataSession : IDataAccess {
    void SetSource(string query);
    IDataConnection GetConnection();
    IJoinPlan Compile(SqlStatement statement, SqlTable safeTable, JoinType type);
    IResultSet ExecuteStatement(SqlQueryStatement sql, QueryParameterCollection parameters, int limit, ValueCache reader, SqlTable selectTable);   
    IDataAccess GetDataAccess();
  }
}
