/*
 * A named byte buffer that accepts writes, reports whether it is empty and returns its bytes.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IBinaryBuffer
{
    string GetName();

    void Write(byte[] value);

    bool IsEmpty();

    byte[] GetBytes();

    void SetFlag(bool value);
}
