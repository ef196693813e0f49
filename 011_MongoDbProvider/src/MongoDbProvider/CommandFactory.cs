/*
 * Produces a query executor for a connection, given a type code and a layer name.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

public interface CommandFactory
{
    QueryExecutor2 GetPage(MongoDbConnection2 dataset, int rpType, string layerName);
}
