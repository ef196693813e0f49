/*
 * Reads primitive values, byte arrays and encoded strings. Return types follow the declarations
 * rather than the method names: ReadUInt32 yields int, ReadUInt64 long and ReadDecimal double.
 */
using System.Text;

namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IBinaryReader
{
    bool ReadBoolean();

    int ReadInt32();

    int ReadUInt32();

    int ReadInt16();

    int ReadUInt16();

    long ReadInt64();

    float ReadSingle();

    double ReadDouble();

    int ReadByte();

    int ReadSByte();

    int ReadChar();

    long ReadUInt64();

    float ReadFloat();

    double ReadDecimal();

    byte[] ReadBytes(int len2);

    string ReadString(int len2, Encoding enc);
}
