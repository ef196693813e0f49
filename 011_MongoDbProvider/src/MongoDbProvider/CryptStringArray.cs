/*
 * A count plus a pointer to an array of narrow-string pointers.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal struct CryptStringArray
{
    public uint Count;

    public unsafe sbyte** Items;
}
