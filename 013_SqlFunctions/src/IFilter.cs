/*
 * A transport filter. It starts a handshake over an IChannel and reads or writes byte ranges.
 * Setters configure target host, cipher suite filter, protocols, local certificate, client
 * certificate requirement, session and session store, resumption, renegotiation and a log sink.
 * GetSession and GetPeerIdentity return plain objects.
 */
using System;

namespace SqlFunctions {
  internal interface IFilter {
    bool HasPendingInput();
    int ReadChunk(byte[] buf, int off, int len);
    void SendApplicationData(byte[] buffer, int offset, int count);
    void WriteData(byte[] buffer, int offset, int count, int flags);
    object GetSession();
    object GetPeerIdentity();
    void StartHandshake(IChannel channel);
    void SetCipherSuiteFilter(String jValue);
    void SetTargetHost(String jValue);
    void SetRequireClientCertificate(bool jValue);
    void SetLocalCertificate(Certificate jValue);
    void SetSession(object jValue);
    void SetEnabledProtocols(int jValue);
    void SetSessionStore(EntryCache jValue);
    void SetAllowSessionResume(bool jValue);
    void SetRenegotiationPending(bool jValue);
    void SetAllowRenegotiation(bool jValue);
    void SetLogSink(IFileUploader message);
    void CloseConnection();
  }
}
