/*
 * Produces a ConnectionPool; this is the only member of the interface.
 */
namespace MongoDbProvider;

internal interface IFactory
{
    ConnectionPool Create();
}
