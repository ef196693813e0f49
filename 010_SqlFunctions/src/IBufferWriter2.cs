/*
 * Accepts byte arrays to append or flush, and reports errors as a code plus message.
 */
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface IBufferWriter2
    {
        void Append(byte[] data);

        void Flush(byte[] data);

        void ReportError(int code, string message);
    }
}
