/*
 * Text output with plain, line, status-coded, error and warning writes.
 */
namespace SqlFunctions
{
    internal interface ITextWriter
    {
        void Write(string text);
        void WriteLine(string text);
        void WriteStatus(int code, string text);
        void WriteError(string text);
        void WriteWarning(string text);
    }
}
