/*
 * Exposes one integer identifier through GetId.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface RowCounter
{
    int GetId();
}
