/*
 * Extends IOutputWriter with typed writes, headers, flagged byte writes, meta and tag entries, and
 * an explicit Flush.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IExtendedWriter : IOutputWriter
{
    void WriteInt(int rpType, string obj);

    void WriteHeader(string str2, int intValue, string str3);

    void WriteFlagged(byte[] arrBuffer, bool blnValue);

    void WriteMeta(int rpIndex, string str);

    void WriteTag(int rpIndex, string str);

    void Flush();
}
