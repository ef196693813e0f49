/*
 * File access contract that returns Streams for reading and writing. It also covers move, delete,
 * directory creation, file-name extraction and a long last-modified value.
 */
using System.IO;

namespace SqlFunctions
{
    internal interface IFileSystem
    {
        /// <summary>
        /// Both open methods take the mode as a string, not as a FileMode enum.
        /// </summary>
        Stream OpenStream(string path, string mode, bool share);
        Stream OpenWrite(string path, string mode, bool append);
        void Move2(string source, string target);
        void Delete2(string path);
        void CreateDirectory(string path);
        string GetFileName(string path);
        long GetLastModified2(string path);
    }
}
