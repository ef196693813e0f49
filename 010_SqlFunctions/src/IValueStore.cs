/*
 * Socket-style connection contract. It has get and set pairs for hosts, ports, socket options,
 * buffer sizes, timeouts and SSL options, then connect, disconnect, shutdown, send, receive and
 * flush, and callback members for data, errors, disconnects and records.
 */
namespace SqlFunctions
{
	internal interface IValueStore
	{
		/// <summary>
		/// The tag is an untyped object slot.
		/// </summary>
		object GetTag();

		void SetTag(object tag);

		string GetRemoteHost();

		void SetRemoteHost(string host);

		int GetRemotePort();

		void SetRemotePort(int port);

		string GetLocalHost();

		void SetLocalHost(string host);

		int GetLocalPort();

		void SetLocalPort(int port);

		bool IsConnected();

		bool GetKeepAlive();

		void SetKeepAlive(bool value);

		bool GetNoDelay();

		void SetNoDelay(bool value);

		/// <summary>
		/// The transfer limit is a long, unlike the int buffer sizes and timeouts.
		/// </summary>
		long GetTransferLimit();

		void SetTransferLimit(long value);

		bool GetUseSsl();

		void SetUseSsl(bool value);

		bool GetAcceptData();

		void SetAcceptData(bool value);

		bool GetBlocking();

		void SetBlocking(bool value);

		int GetTimeout();

		void SetTimeout(int value);

		bool GetReuseAddress();

		void SetReuseAddress(bool value);

		int GetReceiveBufferSize();

		void SetReceiveBufferSize(int value);

		bool GetStartTls();

		void SetStartTls(bool value);

		bool GetValidateCertificate();

		void SetValidateCertificate(bool value);

		int GetSendBufferSize();

		void SetSendBufferSize(int value);

		bool GetInlineData();

		void SetInlineData(bool value);

		bool GetDontRoute();

		void SetDontRoute(bool value);

		bool GetBroadcast();

		void SetBroadcast(bool value);

		int GetMaxLineLength();

		void SetMaxLineLength(int value);

		int GetLingerTime();

		void SetLingerTime(int value);

		int GetProtocols();

		void SetProtocols(int value);

		int GetCipherStrength();

		void SetCipherStrength(int value);

		/// <summary>
		/// The end-of-line marker is a byte array, not a string.
		/// </summary>
		byte[] GetEndOfLine();

		void SetEndOfLine(byte[] value);

		int GetTtl();

		void SetTtl(int value);

		bool GetUseIPv6();

		void SetUseIPv6(bool value);

		bool GetDualStack();

		void SetDualStack(bool value);

		bool GetAbortOnTimeout();

		void SetAbortOnTimeout(bool value);

		bool GetCloseOnError();

		void SetCloseOnError(bool value);

		bool GetRenegotiate();

		void SetRenegotiate(bool value);

		void Connect();

		void Disconnect(bool force);

		void Shutdown(bool send, bool receive);

		/// <summary>
		/// Send takes a whole array, a slice, or a slice with int flags.
		/// </summary>
		void Send(byte[] data);

		void Send(byte[] buffer, int offset, int count);

		void Send(byte[] buffer, int offset, int count, int flags);

		/// <summary>
		/// Receive takes no buffer and returns an int.
		/// </summary>
		int Receive();

		void HandleIncoming(byte[] data);

		void Flush();

		/// <summary>
		/// The IRecordStream set here is the secure-record contract declared in IRecordStream,
		/// whose StartHandshake takes an IRecordFilter.
		/// </summary>
		void SetRecordStream(IRecordStream stream);

		IRecordStream GetRecordStream();

		void StartSsl();

		/// <summary>
		/// Connect, SSL and read errors each arrive as a CryptoException through a callback of
		/// their own.
		/// </summary>
		void OnConnectError(CryptoException error);

		void OnSslError(CryptoException error);

		void OnDataReceived(byte[] data, bool endOfData);

		void OnReadError(CryptoException error);

		void OnDisconnected();

		void OnRecordReceived(int type, byte[] data);
	}
}
