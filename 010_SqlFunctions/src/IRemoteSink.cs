/*
 * Remote paging callbacks for data chunks with a long offset and a length, named batches with
 * flags, coded messages, per-row status flags and page completion.
 */
namespace SqlFunctions
{
    internal interface IRemoteSink
    {
        void OnChunk(byte[] data, string name, long offset, int length);
        void OnBatch(string[] names, bool[] flags);
        void OnMessage(string name, int code, int count, string message, bool[] flags);
        void OnRowStatus(int row, bool[] flags);
        void OnPageCompleted(int page);
    }
}
