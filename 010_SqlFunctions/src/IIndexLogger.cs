/*
 * Logs a message at an integer level.
 */
namespace SqlFunctions
{
    internal interface IIndexLogger
    {
        void Log(int level, string message);
    }
}
