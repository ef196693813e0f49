/*
 * Sends raw bytes or chunks, and status codes with messages.
 */
namespace SqlFunctions
{
    internal interface IRawSender
    {
        void SendBytes(byte[] data);

        void SendChunk(byte[] data);

        void SendStatus(int code, string message);
    }

}
