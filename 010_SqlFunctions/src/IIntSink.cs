/*
 * Reports a named integer value.
 */
namespace SqlFunctions
{
    internal interface IIntSink
    {
        void Report(string name, int value);
    }
}
