/*
 * Receives named data with a length, status messages and completion.
 */
namespace SqlFunctions
{
    internal interface IStreamChunkWriter
    {
        void OnData(byte[] data, string name, int length);

        void OnStatus(int code, string message);

        void OnComplete();
    }
}
