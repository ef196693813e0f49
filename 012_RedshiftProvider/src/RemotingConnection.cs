/*
 * Adapts a RemotingClient to IConnection and hands itself to that client as an IStreamWriter. Most
 * public methods forward a single value to a client member. The constructor first writes
 * "MaxLineLength=4096", a UseIPv6 flag and "NONE" to the client, then stores the address and port.
 * The On... methods log through the optional logger, which is checked for null before each use.
 * They route received bytes to the DataReceiver, or to the IBlockReader when there is none, and
 * route disconnects to a second IStreamWriter. Exceptions from those handlers are logged rather
 * than rethrown.
 */
using System;
using System.Threading;

namespace RedshiftProvider
{
	internal sealed class RemotingConnection : IStreamWriter, IConnection
	{
		/// <summary>
		/// Stored by LoadServerCertificate; OnRowWithNulls passes it, with certificatePassword, to
		/// CertificateValidator.
		/// </summary>
		private string certificate;
		private string certificatePassword;
		private int bufferSize;
		private int offset;
		private DataReceiver dataReceiver;
		private IBlockReader dataListener;
		private string logLabel;
		/// <summary>
		/// Set through SetDisconnectListener, which ServerProxy.SetListener calls.
		/// </summary>
		private IStreamWriter disconnectListener;
		private readonly RemotingClient client;
		private EvdeFen.Sql.ILogger logger = null;

		/// <summary>
		/// d is the server address and e the port. Any address containing ':', e.g. "::1", produces
		/// "UseIPv6=true". A null address, or one without ':', produces "UseIPv6=false".
		/// </summary>
		public RemotingConnection(string d, int e)
		{
			client = new RemotingClient((IStreamWriter)this);
			client.d("MaxLineLength=" + 4096);
			if (d != null && d.IndexOf(":") > -1)
			{
				client.d("UseIPv6=true");
			}
			else
			{
				client.d("UseIPv6=false");
			}
			client.s(false);
			client.L(d);
			client.v(e);
			client.C("NONE");
			bufferSize = 40960;
			offset = 0;
			// Default tag for log entries; SetConnectionLabel replaces it with "[Connection:
			// name]".
			logLabel = "ClientPort";
		}

		public void SetDisconnectListener(IStreamWriter d)
		{
			disconnectListener = d;
		}

		public string GetOption(string d)
		{
			string d2 = client.d(d);
			return d2;
		}

		public void SetTraceEnabled(bool d)
		{
			client.s(d);
		}

		public void SetTimeoutSeconds(int d)
		{
			client.A(d);
		}

		public void ConfigureServer(int d, string e, string g, string h)
		{
			client.R(d, e, g, h);
		}

		/// <summary>
		/// Makes up to three attempts, and a failure in any of them is only logged at level 4.
		/// First, client.w(d) runs when StringHelper.d(d) is true. If that was skipped or threw,
		/// client.U(9, ...) runs with StringHelper.m(d, false). In every case, the SSLServerCACerts
		/// option is then set.
		/// </summary>
		public void LoadServerCertificate(string d)
		{
			certificate = d;
			bool loaded = false;
			if (StringHelper.d(d))
			{
				try
				{
					client.w(d);
					loaded = true;
				}
				catch (Exception ex)
				{
					if (logger != null)
					{
						logger.Log(4, "SSLServerCert File", StringHelper.Px(ex));
					}
				}
			}
			if (!loaded)
			{
				try
				{
					client.U(9, StringHelper.m(d, false), "", "*");
				}
				catch (Exception ex)
				{
					if (logger != null)
					{
						logger.Log(4, "SSLServerCert Encoded", StringHelper.Px(ex));
					}
				}
			}
			try
			{
				client.d("SSLServerCACerts=" + StringHelper.m(d, false));
			}
			catch (Exception ex)
			{
				if (logger != null)
				{
					logger.Log(4, "SSLServerCACert", StringHelper.Px(ex));
				}
			}
		}

		public void SetLogger(EvdeFen.Sql.ILogger d)
		{
			logger = d;
		}

		public void SetCertificatePassword(string d)
		{
			certificatePassword = d;
		}

		public void SetConnectionLabel(string d)
		{
			if (d != null)
			{
				logLabel = "[Connection: " + d + "]";
			}
		}

		public void SetDataInHandler(DataReceiver d)
		{
			dataReceiver = d;
		}

		public void SetDataListener(IBlockReader d)
		{
			dataListener = d;
		}

		/// <summary>
		/// With a logger present, the length and the raw bytes are logged at level 3 before
		/// client.I(d). If that call throws, the "Send End." entry is not written.
		/// </summary>
		public void SendBytes(byte[] d)
		{
			if (logger != null)
			{
				logger.Log(3, logLabel, "Send Begin.");
				logger.Log(3, logLabel, "Send Data Length: " + d.Length);
				logger.Log(3, logLabel, d);
			}
			client.I(d);
			if (logger != null)
			{
				logger.Log(3, logLabel, "Send End.");
			}
		}

		public void SetSslMode(string d)
		{
			client.C(d);
		}

		public void SetCertificate(string d)
		{
			client.n(d);
		}

		public void SetRequestTimeout(int d)
		{
			client.K(d);
		}

		public void SetAuthentication(string d)
		{
			client.j(d);
		}

		public void SetAccount(string d)
		{
			client.p(d);
		}

		public void SetLocalPort(int d)
		{
			client.U(d);
		}

		public bool IsConnected()
		{
			bool d = client.e();
			return d;
		}

		public void SetEnabled(bool d)
		{
			client.f(d);
		}

		public void Start()
		{
			client.r();
		}

		public int GetLocalPort()
		{
			int d = client.s();
			return d;
		}

		public void Open()
		{
			client.I();
		}

		/// <summary>
		/// Monitor.PulseAll requires the calling thread to hold the lock on client; otherwise it
		/// throws SynchronizationLockException.
		/// </summary>
		public void SignalWaiters()
		{
			Monitor.PulseAll(client);
		}

		public void SetServerAddress(string d)
		{
			client.L(d);
		}

		public void SetServerPort(int d)
		{
			client.v(d);
		}

		public void Reset()
		{
			client.f();
		}

		public void Poll()
		{
		}

		public int GetServerPort()
		{
			int d = client.U();
			return d;
		}

		public void ReleaseClient()
		{
			client.Dispose();
		}

		public string GetStatusText()
		{
			string d = client.Y();
			return d;
		}

		public void SendRaw(byte[] d, int e, int g)
		{
			client.M(d, e, g);
		}

		public void OnNotice(int d, string e)
		{
			if (logger != null)
			{
				logger.Log(2, logLabel, "Connected");
				logger.Log(3, logLabel, "StatusCode: " + d);
				logger.Log(3, logLabel, "Description: " + e);
			}
		}

		/// <summary>
		/// j is a one-element in/out flag. When it is already true, the check is skipped. Otherwise
		/// it takes VerifyCertificate's result, computed from the stored certificate (through
		/// StringHelper.Rx), certificatePassword and the received bytes d. If that call throws,
		/// j[0] keeps its value and the error is logged at level 0. e, g and h are only logged.
		/// </summary>
		public void OnRowWithNulls(byte[] d, string e, string g, string h, bool[] j)
		{
			if (!j[0])
			{
				try
				{
					j[0] = CertificateValidator.VerifyCertificate(StringHelper.Rx(certificate), certificatePassword, d, j[0]);
				}
				catch (Exception ex)
				{
					if (logger != null)
					{
						logger.Log(0, logLabel, ex.ToString());
					}
				}
			}

			if (logger != null)
			{
				logger.Log(2, logLabel, "SSLServerAuthentication");
				logger.Log(3, logLabel, "CertEncoded: ");
				logger.Log(3, logLabel, d);
				logger.Log(3, logLabel, "Subject: " + e);
				logger.Log(3, logLabel, "Issuer: " + g);
				logger.Log(3, logLabel, "Status: " + h);
				logger.Log(3, logLabel, "Accept: " + (j[0] ? "true" : "false"));
			}
		}

		/// <summary>
		/// b is the length that gets logged: d's length (0 for null), or client.p() when a
		/// dataListener is set. dataReceiver.W receives d whenever a receiver is set. Only when no
		/// receiver is set does dataListener get d from 0 for client.p() bytes.
		/// </summary>
		public void OnBinaryData(byte[] d, bool e)
		{
			int b = (d == null) ? 0 : d.Length;

			if (dataListener != null)
			{
				b = client.p();
			}
			if (logger != null)
			{
				logger.Log(3, logLabel, "DataIn, Length: " + b);
				logger.Log(4, logLabel, d, 0, b);
			}

			if (dataReceiver != null)
			{
				try
				{
					dataReceiver.W(d);
				}
				catch (Exception ex)
				{
					if (logger != null)
					{
						logger.Log(0, logLabel, "Error: FireDataIn " + LocalizedMessages.GetMessage(ex));
					}
				}
			}
			else if (dataListener != null)
			{
				try
				{
					dataListener.TryWrite(d, 0, client.p());
				}
				catch (Exception ex)
				{
					if (logger != null)
					{
						logger.Log(0, logLabel, "Error: FireDataIn " + LocalizedMessages.GetMessage(ex));
					}
				}
			}
		}

		public void OnProgress(string d, int e, string g)
		{
			if (logger != null)
			{
				logger.Log(2, logLabel, "ConnectionStatus");
				logger.Log(3, logLabel, "ConnectionEvent: " + d);
				logger.Log(3, logLabel, "StatusCode: " + e);
				logger.Log(3, logLabel, "Description: " + g);
			}
		}

		/// <summary>
		/// The listener is called before the disconnect is logged. An exception it throws is logged
		/// at level 0, and the logging below still runs.
		/// </summary>
		public void OnDisconnected(int d, string e)
		{
			try
			{
				if (disconnectListener != null)
				{
					disconnectListener.OnDisconnected(d, e);
				}
			}
			catch (Exception ex)
			{
				if (logger != null)
				{
					logger.Log(0, logLabel, "Error: FireDisconnected " + LocalizedMessages.GetMessage(ex));
				}
			}

			if (logger != null)
			{
				logger.Log(2, logLabel, "Disconnected");
				logger.Log(3, logLabel, "StatusCode: " + d);
				logger.Log(3, logLabel, "Description: " + e);
			}
		}

		public void OnWarning(int d, string e)
		{
			if (logger != null)
			{
				logger.Log(3, logLabel, "ErrorCode: " + d);
				logger.Log(3, logLabel, "Description: " + e);
			}
		}

		public void OnReady()
		{
		}

		public void OnMessage(string d)
		{
			if (logger != null)
			{
				logger.Log(2, logLabel, "SSLStatus");
				logger.Log(3, logLabel, "Message: " + d);
			}
		}
	}
}
