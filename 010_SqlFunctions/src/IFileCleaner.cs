/*
 * Offers deleting one file by path and a parameterless Clear.
 */
using SqlFunctions;

namespace SqlFunctions
{
    internal interface IFileCleaner
    {
        void DeleteFile(string path);

        void Clear();
    }

}
