/*
 * Connection event sink for server messages, sourced warnings, data, disconnects, reconnects,
 * timeouts, batches and info.
 */
namespace SqlFunctions
{
    internal interface IRecordSink
    {
        void OnServerMessage(int code, string message);

        void OnWarning(string source, int code, string message);

        /// <summary>
        /// A bool endOfData travels with each data array.
        /// </summary>
        void OnDataReceived(byte[] data, bool endOfData);

        void OnDisconnected(int code, string reason);

        void OnReconnected(int code, string message);

        void OnTimeout();

        /// <summary>
        /// Batch arrivals take the same five arguments as IArchiveWriter.WriteBytes.
        /// </summary>
        void OnBatchReceived(byte[] data, string name, string type,
            string encoding, bool[] flags);

        void OnInfo(string message);
    }
}
