/*
 * Writes whole records from a byte buffer, strings and flags; writes single string fields; and
 * writes batches given int and string arrays.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IRecordWriter
{
    void WriteRecord(string str2, byte[] arrBuffer, string str3, string str4, string str5, bool[] blnValue);

    void WriteField(string str2, string str3);

    void WriteBatch(string str2, string str3, string str4, int[] arrValue, string[] arrValue2, string[] arrValue3, string[] arrValue4);
}
