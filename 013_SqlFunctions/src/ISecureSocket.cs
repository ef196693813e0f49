/*
 * SSL settings as getter and setter pairs: provider name, cipher strength, enabled protocols,
 * security flags, client mode and server certificate. It also has a label setter and lock and
 * default-credential queries.
 */
using System;

namespace SqlFunctions {
  internal interface ISecureSocket {
    void SetLabel(String jValue);
    String GetSslProvider();
    void SetSslCipherStrength(int jValue);
    int GetSslCipherStrength();
    void SetSslEnabledProtocols(int jValue);
    int GetSslEnabledProtocols();
    void SetSslSecurityFlags(int jValue);
    int GetSslSecurityFlags();
    void SetSslClientMode(bool jValue);
    bool IsLocked();
    bool GetSslClientMode();
    bool GetUseDefaultCredentials();
    void SetSslServerCertificate(Certificate jValue);
    Certificate GetSslServerCertificate();
  }
}
