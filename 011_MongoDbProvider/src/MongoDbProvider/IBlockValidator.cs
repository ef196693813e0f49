/*
 * Accepts or rejects a decoded block of bytes, returning a boolean.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IBlockValidator
{
    bool Validate(byte[] decoded);
}
