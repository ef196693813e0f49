/*
 * Per-index file notifications for start, end and rename, each carrying the file names involved.
 */
namespace SqlFunctions
{
    internal interface IFileNameWriter
    {
        void OnFileStart(int index, string name);

        void OnFileEnd(int index, string name);

        void OnFileRenamed(int index, string oldName, string newName);
    }
}
