/*
 * Sink based on IShellCommands for status, sourced messages, data with an end flag, warnings,
 * errors and completion.
 */
namespace SqlFunctions
{
    internal interface IWriterSink : IShellCommands
    {
        void OnStatus(int code, string message);

        void OnMessage(string source, int code, string message);

        void OnData(byte[] data, bool endOfData);

        void OnWarning(int code, string message);

        void OnError(int code, string message);

        void OnComplete();
    }
}
