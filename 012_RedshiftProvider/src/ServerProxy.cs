/*
 * Creates one RemotingConnection for a host and port and passes each call straight to it through
 * the IConnection field. Several names differ from the connection methods they reach, so follow
 * the call rather than the name. SetServerOption reaches SetCertificate, SetOptionString reaches
 * SetAuthentication and SetAuthString reaches SetAccount. SetPort reaches SetLocalPort, and Close
 * reaches Reset.
 */
using EvdeFen.Sql;

using System.Security.Cryptography.X509Certificates;

namespace RedshiftProvider
{
    /// <summary>
    /// Wraps a single remoting connection.
    /// </summary>
    internal  class ServerProxy 
    {
        public string GetValue(string b)
        {
            string c = connection.GetOption(b);

            return c;
        }

        public void ConfigureEndpoint(int b, string c, string e, string j)
        {
            connection.ConfigureServer(b, c, e, j);
        }

        /// <summary>
        /// Reaches LoadServerCertificate, which tries several ways to load b and logs failures
        /// instead of throwing.
        /// </summary>
        public void SetCertificate(string b)
        {
            connection.LoadServerCertificate(b);
        }

        public void SetLogger(ILogger b)
        {
            connection.SetLogger(b);
        }

        public void SetConnectionName(string b)
        {
            connection.SetConnectionLabel(b);
        }

        public void SetEventHandler(IBlockReader b)
        {
            connection.SetDataListener(b);
        }

        public void SetSslMode(string b)
        {
            connection.SetSslMode(b);
        }

        public void SetServerOption(string b)
        {
            connection.SetCertificate(b);
        }

        public void SetTimeout(int b)
        {
            connection.SetRequestTimeout(b);
        }

        public void SetOptionString(string b)
        {
            connection.SetAuthentication(b);
        }

        public void SetAuthString(string b)
        {
            connection.SetAccount(b);
        }

        public void SetPort(int b)
        {
            connection.SetLocalPort(b);
        }

        public bool IsActive()
        {
            bool b = connection.IsConnected();
            return b;
        }

        public void SetFlag(bool b)
        {
            connection.SetEnabled(b);
        }

        public void Close()
        {
            connection.Reset();
        }

        public string GetStatus()
        {
            string b = connection.GetStatusText();

            return b;
        }

        public void SetListener(IStreamWriter b)
        {
            // The connection built in the constructor is a RemotingConnection, so this check
            // passes. Any other IConnection would leave the listener unset without an error.
            if (connection is RemotingConnection)
            {
                ((RemotingConnection)connection).SetDisconnectListener(b);
            }
        }

        public void SendData(byte[] b, int c, int e)
        {
            connection.SendRaw(b, c, e);
        }

        /// <summary>
        /// b is the host and c the port. Both go to RemotingConnection, which turns on IPv6 when b
        /// contains ':'.
        /// </summary>
        public ServerProxy(string b, int c)
        {
            host = b;
            port = c;

            connection = new RemotingConnection(b, c);
        }

        private IConnection connection;
        private string host;
        private int port;
    }
}
