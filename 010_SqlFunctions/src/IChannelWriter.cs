/*
 * Writer-side counterpart of IChannelSink over the same IChannelBase events, adding details and
 * plain messages.
 */
namespace SqlFunctions
{
    internal interface IChannelWriter : IChannelBase, IShellCommands
    {
        void RaiseDetails(string name, string type, string source, string target);

        void RaiseInfo(string name, string value);

        /// <summary>
        /// Takes ten values: unlike IChannelSink.RaiseTransfer, there is no target argument.
        /// </summary>
        void RaiseTransfer(string name, string source, long size, string type, string owner, string group, string permissions, string modified, bool isDirectory, bool isLink);

        void RaiseMessage(string message);
    }
}
