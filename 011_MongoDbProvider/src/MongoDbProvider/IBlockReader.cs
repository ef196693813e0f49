/*
 * Fills a range of a byte array from a source and returns an int.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IBlockReader
{
    int ReadBlock(byte[] array, int offset, int length);
}
