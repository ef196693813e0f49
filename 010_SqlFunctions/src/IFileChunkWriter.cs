/*
 * Indexed, named data chunks, status messages and an end signal for each index.
 */
namespace SqlFunctions
{
    internal interface IFileChunkWriter
    {
        void OnEnd(int index);

        void OnStatus(int code, string message);

        void OnData(int index, string name, byte[] data);
    }
}
