/*
 * Receives status lines with codes, and bare integer codes.
 */
namespace SqlFunctions
{
    internal interface IPathIndexSink
    {
        void OnStatusLine(int code, string text);

        void OnCode(int code);
    }
}
