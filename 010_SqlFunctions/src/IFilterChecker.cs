/*
 * Decides whether a name is accepted for a given LockFile.
 */
namespace SqlFunctions
{
    internal interface IFilterChecker
    {
        bool Accepts(LockFile lockFile, string name);
    }
}
