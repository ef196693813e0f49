/*
 * Record-layer partner handed to IRecordStream.StartHandshake. It reads slices, writes slices with
 * int type and flags, and receives handshake-data, error, completion, close and renegotiation
 * callbacks.
 */
namespace SqlFunctions
{
    internal interface IRecordFilter
    {
        int Read(byte[] buffer, int offset, int count);

        void Write(byte[] buffer, int offset, int count, int type, int flags);

        void OnHandshakeData(byte[] data);

        void OnError(CryptoException error);

        void OnHandshakeComplete();

        void OnClose(bool graceful);

        void OnRenegotiate();
    }
}
