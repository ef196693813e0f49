/*
 * Returns property metadata as an array of strings.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface ProviderBase
{
    string[] GetPropertyMetadata();
}
