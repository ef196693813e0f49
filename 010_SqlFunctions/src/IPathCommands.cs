/*
 * Path notifications for create, rename, change, delete, size, list, open, close, read, copy,
 * move, link and stat events.
 */
namespace SqlFunctions
{
    internal interface IPathCommands
    {
        void OnCreated(string path);

        void OnRenamed(string path);

        /// <summary>
        /// OnChanged and OnMoved share one shape that adds name, type and isDirectory; OnCopied and
        /// OnLinked instead take a source and a target.
        /// </summary>
        void OnChanged(string path, string name, string type, bool isDirectory);

        void OnDeleted(string path);

        /// <summary>
        /// The size comes first here, before the path, unlike the path-first order of the other
        /// members.
        /// </summary>
        void OnSized(int size, string path);

        void OnListed(string path, string[] entries);

        void OnOpened(string path);

        void OnClosed(string path);

        void OnRead(string path);

        void OnCopied(string source, string target);

        void OnMoved(string path, string name, string type, bool isDirectory);

        void OnLinked(string source, string target);

        void OnStatChanged(string path);
    }
}
