/*
 * Writes a string, or a byte buffer together with three strings and a bool array.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IOutputWriter
{
    void Write(string paramName);

    void Write(byte[] arrBuffer, string str2, string str3, string str4, bool[] blnValue);
}
