/*
 * Holds a query that SetQuery can replace, along with its connection and a user statement id, and
 * can be closed.
 */
namespace EvdeFen.Sql
{
    public interface IDataStatement
    {
        IDataConnection GetConnection();

        string GetUserStatementId();

        SQLQuery GetQuery();

        void SetQuery(SQLQuery query);

        void Close();
    }
}
