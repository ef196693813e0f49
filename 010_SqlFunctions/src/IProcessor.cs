/*
 * Processes a ConnectionHolder in one call.
 */
namespace SqlFunctions
{
    internal interface IProcessor
    {
        void Process(ConnectionHolder holder);
    }
}
