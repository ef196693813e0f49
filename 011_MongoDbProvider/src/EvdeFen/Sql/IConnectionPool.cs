/*
 * Hands out data connections keyed by edition and connection string, optionally with extra
 * properties, takes them back through ReleaseConn, and can clear the pool for one string or for
 * all.
 */
namespace EvdeFen.Sql
{
    public interface IConnectionPool
        {
            IDataConnection Acquire(string edition, string connectionString);
            IDataConnection Acquire(string edition, string connectionString, MongoDbProvider.ParameterMap properties);
            void ReleaseConn(IDataConnection conn);
            void ClearPool(string connectionString);
            void ClearAll();
        }
}
