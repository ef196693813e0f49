/*
 * Declares a session host that opens or connects to a host and port, reads credentials, blobs and
 * entries from named stores, creates keyed channels and streams, sends text, bytes or frames, and
 * disconnects.
 */
using nsoftware.Sys.Internal.Public;
using SqlFunctions;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;

namespace SqlFunctions
{
    internal interface ISessionHost
    {
        /// <summary>
        /// Open and Connect take identical ten-parameter lists, and the contract does not say how
        /// they differ.
        /// </summary>
        void Open(string host, int port, int timeout, int flags, Certificate certificate, CertificateInfo certificateInfo, ObjectList options, string user, int mode, string target);

        void SetOptions(CertificateWriter writer);

        void SetUser(string user);

        CertificateInfo GetCredentials(string store, byte[] data);

        CertificateInfo GetCredentialsText(string store, string subject);

        byte[] GetBlob(string name);

        Certificate[] GetEntries(string name);

        /// <summary>
        /// GetHandle and SetHandle use nint, a native-sized integer, so the value is 32 or 64 bits
        /// wide depending on the process.
        /// </summary>
        nint GetHandle();

        int GetStatus();

        string GetValueOf(string store, string subject);

        bool Exists(string name);

        string GetText(string name);

        AsymmetricKey CreateChannel(string keyName, string tag);

        string EncodeText(string text, byte[] data);

        IPublicKey CreateStream(string keyName, byte[] data);

        void SendText(string text, string first, string second, int flags);

        void SendBytes(byte[] data, string first, string second, int flags);

        void Connect(string host, int port, int timeout, int flags, Certificate certificate, CertificateInfo certificateInfo, ObjectList options, string user, int mode, string target);

        void SendFrame(int type, byte[] data, string text);

        void Disconnect();

        void SetHandle(nint handle);

        /// <summary>
        /// position is a long while offset and count are ints that index into data.
        /// </summary>
        string Format(byte[] data, long position, int offset, int count, string text);
    }
}
