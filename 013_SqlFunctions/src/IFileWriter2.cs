/*
 * Declares file and text writes: two take a byte buffer with name, type and path, one bounded by
 * offset and count and one by a flag, and three write text at a position or by name.
 */
using nsoftware.Sys.Internal.Public;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface IFileWriter2
    {
        void WriteFile(byte[] data, string name, string type, string path, int offset, int count);

        void WriteFileFlagged(byte[] data, string name, string type, string path, bool flag);

        void WriteAt(string name, int code, string text, int position);

        void WriteNamedLine(int position, string text);

        void WriteNamedEntry(string name);
    }
}
