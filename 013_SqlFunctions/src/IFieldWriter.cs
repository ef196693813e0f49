/*
 * Declares writer contracts that share IFirewallListener's path setting and record-file output,
 * plus an observer that describes one field's name, size, offset, type, nullability and value.
 */
namespace SqlFunctions
{
    /// <summary>
    /// Because IFieldWriter extends IFirewallListener, implementers supply SetPath and
    /// WriteRecordFile alongside the field writes.
    /// </summary>
    internal interface IFieldWriter : IFirewallListener
    {
        void WriteInt(int code, string text);

        void WriteNamed(string name, int code, string text);

        void WriteTyped(int code, string text);

        void WriteCount(int count);

        void WriteKeyed(int code, string text);

        void WriteDual(string name, string text);

        void WriteTriple(int code, string name, string text);

        void WriteFlags(string text, bool[] flags);

        void WriteRow(string first, string second, string third, string fourth, string fifth, bool flag);

        void WriteOrdered(string name, int code, string text);

        void WriteSize(int size);

        /// <summary>
        /// position is a long while count is an int, so a record may start beyond int.MaxValue, but
        /// one call writes at most int.MaxValue items.
        /// </summary>
        void WriteRecord(int code, long position, int count, byte[] data);
    }

    internal interface IFirewallListener
    {
        void SetPath(string path);

        void WriteRecordFile(byte[] data, string name, string type, string path, bool[] flags);
    }

    internal interface IRowWriter2 : IFirewallListener
    {
        void WriteEntry(int code, string text);

        void WriteLabelled(string label, int code, string text);

        void WriteFlag(byte[] data, bool flag);

        void WriteHeader(int code, string text);

        void WriteFooter(int code, string text);

        void Finish();
    }

    /// <summary>
    /// IsFieldKey and IsFieldIndexed have no setters, so those two flags are read-only through this
    /// interface.
    /// </summary>
    internal interface IConnectionObserver
    {
        void SetFieldName(string name);

        string GetFieldName();

        void SetFieldSize(int size);

        int GetFieldSize();

        void SetFieldOffset(int offset);

        int GetFieldOffset();

        void SetFieldType(int type);

        int GetFieldType();

        void SetFieldNullable(bool nullable);

        bool IsFieldNullable();

        bool IsFieldKey();

        bool IsFieldIndexed();

        void SetFieldValue(Certificate value);

        Certificate GetFieldValue();
    }
}
