/*
 * Transforms data one block at a time, with a separate final call; it can also reset, dispose, and
 * get or set its size.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IBlockCipher
{
    int TransformBlock(byte[] array, int offset, int length);

    int TransformFinal(byte[] inArray, int inOffset);

    void Reset();

    void Dispose();

    void SetSize(int KeySize);

    int GetSize();
}
