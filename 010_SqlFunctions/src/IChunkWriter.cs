/*
 * Chunk output with separate header and chunk writes of buffer slices, an open check, a reported
 * chunk size and a three-string status event.
 */
namespace SqlFunctions
{
    internal interface IChunkWriter
    {
        void WriteHeader(string name, byte[] buffer, int offset, int count);

        bool IsOpen();

        void WriteChunk(string name, byte[] buffer, int offset, int count);

        int GetChunkSize();

        void RaiseStatus(int code, string message, string detail);
    }
}
