/*
 * Wraps an hUY protocol object, giving named setters for host, port, user, password and key file,
 * plus Disconnect and SendCommand. Its callbacks are passed to a KerberosLoggerBase listener.
 * Construction sets host, user, password and key file to empty, the port value to 88, rP to 60 and
 * Pt to false. The five protocol setters, Disconnect and SendCommand turn a CryptoException into
 * TransportException; ReadBytes and ReadText do not. The listener can be swapped at any time with
 * SetListener, and each callback is dropped while it is null.
 */
using System;
namespace MongoDbProvider
{
	internal class ProtocolClient : xre, IDisposable
	{
		private hUY protocol = null;
		private KerberosLoggerBase listener = null;
		public ProtocolClient() : this(null)
		{
		}
		public ProtocolClient(KerberosLoggerBase logger) : this(logger, null)
		{
		}
		public ProtocolClient(KerberosLoggerBase logger, object owner)
		{
			this.listener = logger;
			// A CryptoException during setup is swallowed, so the defaults after the failing call
			// stay unset.
			try
			{
				// This instance is passed as listener and, when owner is null, as owner too, so
				// the protocol's callbacks come here.
				this.protocol = new hUY(this, (owner == null) ? this : owner);
				this.protocol.Pr("");
				this.protocol.PK(88);
				this.protocol.PI("");
				this.protocol.PP("");
				this.protocol.rP(60);
				this.protocol.Pe("");
				this.protocol.Pt(false);
			}
			catch (CryptoException)
			{
			}
		}
		public void Dispose()
		{
			if (this.protocol != null)
			{
				this.protocol.Dispose();
				this.protocol = null;
			}
		}
		public void SetListener(KerberosLoggerBase logger)
		{
			this.listener = logger;
		}
		public byte[] ReadBytes()
		{
			byte[] result = this.protocol.g();
			return result;
		}
		public string ReadText()
		{
			string result = this.protocol.D();
			return result;
		}
		public void SetHostName(string value)
		{
			try
			{
				this.protocol.Pr(value);
			}
			catch (CryptoException error)
			{
				throw new TransportException(error);
			}
		}
		public void SetPortNumber(int value)
		{
			try
			{
				// Replaces the port value of 88 set at construction.
				this.protocol.PK(value);
			}
			catch (CryptoException error)
			{
				throw new TransportException(error);
			}
		}
		public void SetUserName(string value)
		{
			try
			{
				this.protocol.PI(value);
			}
			catch (CryptoException error)
			{
				throw new TransportException(error);
			}
		}
		public void SetPassword(string value)
		{
			try
			{
				this.protocol.PP(value);
			}
			catch (CryptoException error)
			{
				throw new TransportException(error);
			}
		}
		public void SetKeyFile(string value)
		{
			try
			{
				this.protocol.Pe(value);
			}
			catch (CryptoException error)
			{
				throw new TransportException(error);
			}
		}
		public void Disconnect()
		{
			try
			{
				this.protocol.Oy();
			}
			catch (CryptoException error)
			{
				throw new TransportException(error);
			}
		}
		public string SendCommand(string command)
		{
			string result;
			try
			{
				// The command goes to L on the protocol viewed as DisposableBase, and its string
				// result is returned.
				result = ((DisposableBase)this.protocol).L(command);
			}
			catch (CryptoException error)
			{
				throw new TransportException(error);
			}
			return result;
		}
		public virtual void OnStateChanged(int state, string description)
		{
			if (this.listener != null)
			{
				this.listener.oh(state, description);
			}
		}
		public virtual void OnFileDetail(int index, string name, string detail)
		{
			if (this.listener != null)
			{
				this.listener.hh(index, name, detail);
			}
		}
		public virtual void OnRequestLog(int level, string message)
		{
			if (this.listener != null)
			{
				this.listener.oX(level, message);
			}
		}
	}
}
