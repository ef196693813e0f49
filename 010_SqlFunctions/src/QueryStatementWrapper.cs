/*
 * Statement adapter that forwards connection and statement id to an inner statement but holds its
 * own replaceable query. Close does nothing, so closing the wrapper leaves the inner statement
 * open.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class QueryStatementWrapper : IDataStatement
  {
    private IDataStatement inner;
    private SQLQuery query;

    public QueryStatementWrapper(IDataStatement a, SQLQuery b)
    {
      inner = a;
      SetQuery(b);
    }

    public IDataConnection GetConnection()
    {
      IDataConnection a = inner.GetConnection();
      return a;
    }

    public string GetUserStatementId()
    {
      string a = inner.GetUserStatementId();
      return a;
    }

    public SQLQuery GetQuery()
    {
      SQLQuery a = query;
      return a;
    }

    public void SetQuery(SQLQuery a)
    {
      query = a;
    }

    public void Close()
    {
    }
  }
}
