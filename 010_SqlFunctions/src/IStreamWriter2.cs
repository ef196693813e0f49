/*
 * Block writer configured by offset, limit, leading and trailing flags, name and a long length. It
 * writes slices, flushes pending data under an EntryHeader, and has separate Flush, Finish and
 * Close members.
 */
namespace SqlFunctions
{
    internal interface IStreamWriter2
    {
        void SetOffset(int offset);

        void SetLeading(bool leading);

        void FlushPending(EntryHeader header);

        void Finish();

        void SetTrailing(bool trailing);

        void WriteBlock(byte[] buffer, int offset, int count);

        void SetLimit(int limit);

        void Flush();

        void Close();

        void SetName(string name);

        void SetLength(long length);
    }
}
