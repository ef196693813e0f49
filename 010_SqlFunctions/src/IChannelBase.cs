/*
 * Event surface on top of IShellCommands for status codes, name and value pairs, coded triples,
 * ranges, counts and data blocks.
 */
namespace SqlFunctions
{
    internal interface IChannelBase : IShellCommands
    {
        void RaiseStatusCode(int code);

        void RaiseStatus(int code, string message);

        void RaisePair(string name, string value);

        void RaiseTriple(int code, string name, string value);

        /// <summary>
        /// Range start and end are longs, so byte positions past int range fit; the percent is
        /// passed alongside them.
        /// </summary>
        void RaiseRange(int direction, long start, long end, int percent);

        void RaiseCount(int count);

        void RaiseBlock(int direction, long offset, int length, byte[] data);
    }
}
