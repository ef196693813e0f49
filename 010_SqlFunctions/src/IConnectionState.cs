/*
 * SSL settings contract. Provider, cipher strength, protocols, security flags and certificate each
 * have a setter and a getter; apart from OnSslEvent, the remaining members are queries.
 */
namespace SqlFunctions
{
    internal interface IConnectionState
    {
        /// <summary>
        /// The provider is set as a string but is read back through a getter named for a label.
        /// </summary>
        void SetSslProvider(string provider);

        string GetSslProviderLabel();

        void SetSslCipherStrength(int strength);

        int GetSslCipherStrength();

        void SetSslEnabledProtocols(int protocols);

        int GetSslEnabledProtocols();

        void SetSslSecurityFlags(int flags);

        int GetSslSecurityFlags();

        void OnSslEvent(bool accepted);

        bool HasClientCertificate();

        bool GetSslClientMode();

        bool GetUseDefaultCredentials();

        void SetSslCert(ChainCertEntry certificate);

        ChainCertEntry GetSslCert();
    }
}
