/*
 * An abstract DbCommand base that holds a QueryExecutor2 and the current data reader. Derived
 * commands supply DeriveParameters and GetSqlParser.
 */
namespace MongoDbProvider
{
    public abstract class SqlCommandBase : System.Data.Common.DbCommand
    {
        protected QueryExecutor2 connection;

        internal System.Data.Common.DbDataReader reader;

        internal abstract global::EvdeFen.Sql.QueryParameterCollection DeriveParameters();

        internal abstract global::EvdeFen.Sql.SqlParser GetSqlParser(string sql);

        protected SqlCommandBase()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (connection != null)
            {
                try
                {
                    // Closing the statement is attempted on every Dispose call, with disposing
                    // true or false. Any exception is swallowed, so base.Dispose still runs.
                    connection.CloseStatement();
                }
                catch (System.Exception)
                {
                }
            }

            base.Dispose(disposing);
        }
    }
}
