/*
 * Write-side stream contract: blocking mode, slice writes, single-byte writes taking an int,
 * flushing to the stream or to a file path, a seek query and close.
 */
namespace SqlFunctions
{
    internal interface IStreamReader
    {
        void SetBlocking(bool blocking);

        void Write(byte[] buffer, int offset, int count);

        void WriteByte(int value);

        void Finish();

        void Flush();

        void FlushToFile(string path);

        bool CanWriteTo(string path);

        void CloseStream();

        bool CanSeek();
    }
}
