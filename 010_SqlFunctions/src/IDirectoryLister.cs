/*
 * Lists entries under a path as strings, given a pattern and an options string.
 */
namespace SqlFunctions
{
    internal interface IDirectoryLister
    {
        string[] ListEntries(string path, string pattern, string options);
    }
}
