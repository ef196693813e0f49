/*
 * Secure-record stream contract. Incoming records are fed through ProcessRecords, application data
 * is read and written as slices, and setters configure host, server name, certificates, sessions,
 * cipher behaviour and renegotiation.
 */
namespace SqlFunctions
{
    internal interface IRecordStream
    {
        bool HasPendingData();

        int ReadAppData(byte[] buffer, int offset, int count);

        void ProcessRecords(byte[] buffer, int offset, int count);

        void WriteAppData(byte[] buffer, int offset, int count, int flags);

        /// <summary>
        /// Session state is exchanged as a plain object, so callers cast it to the type they need.
        /// </summary>
        object GetSessionState();

        object GetPlaceholder();

        /// <summary>
        /// Takes the IRecordFilter that provides the Read and Write side and receives the handshake
        /// callbacks.
        /// </summary>
        void StartHandshake(IRecordFilter filter);

        void SetCipherSuiteMode(string mode);

        void SetTargetHost(string host);

        void SetRequireClientAuth(bool required);

        void SetLocalCertificate(ChainCertEntry certificate);

        void SetSessionState(object state);

        void SetCipherFlags(int flags);

        void SetSessionStore(EntryCache2 store);

        void SetResumeSessions(bool resume);

        void SetEnforceCertChain(bool enforce);

        void SetServerName(string name);

        void SetHandlers(object handlers);

        void CloseConnection();

        void SetRenegotiationInfo(bool enabled);
    }
}
