/*
 * Width and height stored as two 32-bit integers.
 */
using System.Data.CData.MongoDB;

namespace MongoDbProvider;

internal struct NativeSize
{
    internal int Width;

    internal int Height;
}
