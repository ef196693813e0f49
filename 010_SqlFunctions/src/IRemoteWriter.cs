/*
 * IChunkSink plus an entry event with directory, hidden and read-only flags.
 */
namespace SqlFunctions
{
    internal interface IRemoteWriter : IChunkSink
    {
        void RaiseEntry(string name, string value, bool isDirectory, bool isHidden, bool isReadOnly);

    }
}
