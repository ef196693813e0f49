/*
 * Exposes a single integer size.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface ISizeInfo
{
    int GetSize();
}
