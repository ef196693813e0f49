/*
 * Sets a timeout from a single int argument.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;


internal interface ITimeoutSetter
{
    void SetTimeout(int index);
}
