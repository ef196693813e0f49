/*
 * Holds a count next to one inline attribute, not an array of them.
 */
using System.Data.CData.MongoDB;

namespace MongoDbProvider;

internal struct CryptAttributeList
{
    public int Count;

    public CryptAttribute Attribute;
}
