/*
 * Extends IChannelBase with authentication, flag, transfer and info events. IShellCommands is
 * listed again, but C# merges it into a single member set.
 */
namespace SqlFunctions
{
    internal interface IChannelSink : IChannelBase, IShellCommands
    {
        void RaiseAuthEvent(string user, string method, string source, string result);

        void RaiseFlags(int code, int count, bool[] flags);

        void RaiseNamedValue(string name, string value);

        /// <summary>
        /// Takes the same eleven values as the long RecordEvent in IArchiveWriter.
        /// RaiseProgressDetails below matches the seven-value overload of RecordEvent.
        /// </summary>
        void RaiseTransfer(string name, string source, string target, long size, string type, string owner, string group, string permissions, string modified, bool isDirectory, bool isLink);

        void RaiseProgressDetails(int index, string source, string target, long size, string type, string owner, string group);

        void RaiseInfo(string name, string value);
    }
}
