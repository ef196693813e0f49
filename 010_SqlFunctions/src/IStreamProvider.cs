/*
 * Supplies a PooledConnection.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal interface IStreamProvider
    {
        PooledConnection GetConnection();
    }
}
