/*
 * Char output from whole arrays or slices, with reset and completion.
 */
namespace SqlFunctions
{
    internal interface ITextSink
    {
        void WriteChars(char[] buffer);
        void WriteBuffer(char[] buffer, int offset, int count);
        void ResetState();
        void Complete();
    }
}
