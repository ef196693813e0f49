/*
 * Resolves a SQL table into a PreparedStatement.
 */
namespace MongoDbProvider;

using EvdeFen.Sql;

internal interface ITableResolver
{
    PreparedStatement Resolve(SqlTable table1);
}
