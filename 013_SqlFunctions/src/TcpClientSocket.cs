/*
 * Provides a TCP client connection layered on BufferedSocketConnection. Setters record the remote
 * and local host, port, IP version and socket options while no socket exists, and resolve host
 * names on a thread-pool worker while the caller waits. OnReceiveReset creates or adopts a socket
 * and queues ConnectWorker, which binds and connects and then hands off to OnConnected, where the
 * stored options are applied. Incoming bytes flow through OnStartReceive's BeginReceive into
 * ReceiveCallback. Outgoing bytes go through SendToHandler, which queues a WaitForWritable poller
 * when a send cannot proceed. Each background worker compares its token or socket with the current
 * field under SyncRoot and returns if it has been superseded.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlFunctions
{
	internal class TcpClientSocket : BufferedSocketConnection, IConnectionEngine
	{
		/// <summary>
		/// Token for the lookup in progress; ResolveRemoteHost returns without writing when its
		/// state object is not this instance, so a newer SetRemoteHost call supersedes an older
		/// worker.
		/// </summary>
		private Object _RemoteHostFinding = null;
		/// <summary>
		/// Address ConnectWorker connects to; null means unresolved, and OnReceiveReset refuses to
		/// connect with error 102 in that case.
		/// </summary>
		private IPAddress _RemoteHostAddress = null;
		private Object _LocalHostFinding = null;
		/// <summary>
		/// Bind address; when still null at connect time, OnReceiveReset fills in IPAddress.Any or
		/// IPv6Any depending on _IPv6.
		/// </summary>
		private IPAddress _LocalHostAddress = null;

		private String _RemoteHost = "";
		private int _RemotePort = 0;

		/// <summary>
		/// _IPv6 chooses the preferred family in DNS results and for the default bind address.
		/// _IPVersion 0 and 1 fix it to false and true, while 2 lets the resolved remote address
		/// decide it.
		/// </summary>
		private bool _IPv6 = false;
		private int _IPVersion = 0;

		private String _LocalHost = "";
		private int _LocalPort = 0;

		/// <summary>
		/// Defaults grow when GetOsMajorVersion() is 6 or more: version 5 gives 65536 bytes each
		/// way, version 6 gives 1048576 to receive and 262144 to send.
		/// </summary>
		private int _RecvBufferSize = (LineTerminators.GetOsMajorVersion() < 6 ? 65536 : 1048576);
		private int _SendBufferSize = (LineTerminators.GetOsMajorVersion() < 6 ? 65536 : 262144);

		/// <summary>
		/// Applied through LingerOption by SetLingerEnabled and ApplySocketOptions; a zero timeout
		/// with lingering enabled turns the socket's linger option off.
		/// </summary>
		private bool _LingeringClose = true;
		private int _LingeringCloseTimeout = 0;
		private bool _Debug = false;
		private bool _KeepAlive = false;
		/// <summary>
		/// Values in milliseconds for the KeepAliveValues IOControl; zero means the defaults
		/// 7200000 and 1000 are substituted in SetKeepAlive.
		/// </summary>
		private int _KeepAliveTime = 0;
		private int _KeepAliveInterval = 0;

		/// <summary>
		/// Set by ConnectWorker and cleared by OnConnected; OnSendReset skips both Shutdown calls
		/// on a socket that is still mid-connect.
		/// </summary>
		private bool _ConnectPending = false;

		/// <summary>
		/// Delegates are built once in the constructor, so each BeginReceive and QueueUserWorkItem
		/// reuses the same instance.
		/// </summary>
		private AsyncCallback CB_Receive = null;
		private WaitCallback CB_RemoteHostFind = null;
		private WaitCallback CB_LocalHostFind = null;
		private WaitCallback CB_SendWait = null;
		private WaitCallback CB_Connect = null;

		internal TcpClientSocket(ScriptedSession session, Socket socket, Object state)
			: base(session, socket, state)
		{
			this.CB_Receive = new AsyncCallback(this.ReceiveCallback);
			this.CB_LocalHostFind = new WaitCallback(this.ResolveLocalHost);
			this.CB_RemoteHostFind = new WaitCallback(this.ResolveRemoteHost);
			this.CB_SendWait = new WaitCallback(this.WaitForWritable);
			this.CB_Connect = new WaitCallback(this.ConnectWorker);
		}

		/// <summary>
		/// Returns the live peer IP while a socket with a remote endpoint exists. Otherwise it
		/// returns the configured text, which may be a host name rather than an address.
		/// </summary>
		public String GetRemoteHost()
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null && this.currentSocket.RemoteEndPoint != null)
				{
					try
					{
						return ((IPEndPoint)this.currentSocket.RemoteEndPoint).Address.ToString();
					}
					catch (Exception ex)
					{
						throw new ExceptionFormatter(ex);
					}
				}
				return this._RemoteHost;
			}
		}

		/// <summary>
		/// Rejected with error 101 once a socket exists. A literal IP is parsed on the spot; any
		/// other text is resolved by ResolveRemoteHost on a pool thread while this call waits.
		/// </summary>
		public void SetRemoteHost(String value)
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null)
					throw new ExceptionFormatter(101, "Cannot change the RemoteHost at this time. A connection is in progress.");

				// Null becomes empty, and empty returns with the address cleared, so a later
				// connect fails in OnReceiveReset.
				this._RemoteHost = (value != null) ? value : "";
				this._RemoteHostAddress = null;

				if (this._RemoteHost.Length == 0)
					return;

				// With _IPVersion 2 a literal decides the family: for "::1", _IPv6 becomes true
				// and a previously set IPv4 local address is dropped, so the bind falls back to
				// IPv6Any.
				if (IPAddress.TryParse(this._RemoteHost, out this._RemoteHostAddress))
				{
					if (this._IPVersion == 2)
					{
						this._IPv6 = this._RemoteHostAddress.AddressFamily == AddressFamily.InterNetworkV6;
						if (this._LocalHostAddress != null && this._LocalHostAddress.AddressFamily != this._RemoteHostAddress.AddressFamily)
							this._LocalHostAddress = null;
					}
					return;
				}
				this._RemoteHostAddress = null;

				// A fresh token for each lookup. It is nulled in finally, so a worker that runs
				// after this call returns finds a mismatch and leaves the fields alone.
				this._RemoteHostFinding = new Object();
				try
				{
					this.context.ResetSession();
					ThreadPool.QueueUserWorkItem(this.CB_RemoteHostFind, this._RemoteHostFinding);
					// Loops until the pool worker stores an address.
					while (this._RemoteHostAddress == null)
					{
						this.context.WaitRemainingTime();
					}
				}
				finally
				{
					this._RemoteHostFinding = null;
				}
			}
		}

		public int GetRemotePort()
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null && this.currentSocket.RemoteEndPoint != null)
				{
					try
					{
						return ((IPEndPoint)this.currentSocket.RemoteEndPoint).Port;
					}
					catch (Exception ex)
					{
						throw new ExceptionFormatter(ex);
					}
				}
				return this._RemotePort;
			}
		}

		/// <summary>
		/// Falls back to the configured local name, and to Dns.GetHostName() when that is empty.
		/// </summary>
		public String GetLocalHost()
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null && this.currentSocket.LocalEndPoint != null)
				{
					try
					{
						return ((IPEndPoint)this.currentSocket.LocalEndPoint).Address.ToString();
					}
					catch (Exception ex)
					{
						throw new ExceptionFormatter(ex);
					}
				}
				if (this._LocalHost.Length > 0)
					return this._LocalHost;
				return Dns.GetHostName();
			}
		}

		/// <summary>
		/// Same pattern as SetRemoteHost, rejected with error 1119 once a socket exists. The wait
		/// also ends when the worker records PendingException, leaving the address null so the bind
		/// later uses the any-address.
		/// </summary>
		public void SetLocalHost(String value)
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null)
					throw new ExceptionFormatter(1119, "Cannot change the LocalHost at this time. A connection is in progress.");
				if (value == null)
					value = "";
				this._LocalHost = value;
				this._LocalHostAddress = null;
				if (this._LocalHost.Length == 0)
					return;
				if (IPAddress.TryParse(this._LocalHost, out this._LocalHostAddress))
					return;

				this._LocalHostFinding = new Object();
				try
				{
					this.context.ResetSession();
					ThreadPool.QueueUserWorkItem(this.CB_LocalHostFind, this._LocalHostFinding);

					while (this._LocalHostAddress == null && this.context.PendingException == null)
						this.context.WaitRemainingTime();
				}
				finally
				{
					this._LocalHostFinding = null;
				}
			}
		}

		public int GetLocalPort()
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null && this.currentSocket.LocalEndPoint != null)
				{
					try
					{
						return ((IPEndPoint)this.currentSocket.LocalEndPoint).Port;
					}
					catch (Exception ex)
					{
						throw new ExceptionFormatter(ex);
					}
				}
				return this._LocalPort;
			}
		}

		/// <summary>
		/// Stored without a range check; ConnectWorker passes it to the IPEndPoint it connects to.
		/// </summary>
		public void SetRemotePort(int value)
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket == null)
				{
					this._RemotePort = value;
				}
				else
				{
					throw new ExceptionFormatter(100, "Cannot change the RemotePort at this time. A connection is in progress.");
				}
			}
		}

		/// <summary>
		/// Zero means no fixed port: ConnectWorker then scans low ports when IsIdle() is true, or
		/// binds to port 0 otherwise.
		/// </summary>
		public void SetLocalPort(int value)
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null)
					throw new ExceptionFormatter(106, "Cannot change the LocalPort at this time. A connection is in progress.");
				this._LocalPort = value;
			}
		}

		/// <summary>
		/// Takes no lock and does not touch an address already resolved under the previous
		/// preference.
		/// </summary>
		public void SetUseIPv6(bool value)
		{
			this._IPv6 = value;
			this._IPVersion = value ? 1 : 0;
		}

		public bool GetUseIPv6()
		{
			return this._IPv6;
		}

		/// <summary>
		/// Accepts only 0 to 2. Both 1 and 2 start with IPv6 preferred, and with 2 a later remote
		/// resolution may switch _IPv6 back to false.
		/// </summary>
		public void SetIPVersion(int value)
		{
			if (value < 0 || value > 2)
				throw new Exception("Invalid IPVersion value.");

			this._IPVersion = value;
			this._IPv6 = (value == 1 || value == 2);
		}

		public int GetIPVersion()
		{
			return this._IPVersion;
		}

		/// <summary>
		/// Length of the base buffer, which SetCharsetMode replaces.
		/// </summary>
		public int GetBufferLength()
		{
			lock (this.SyncRoot)
			{
				return this.buffer.Length;
			}
		}

		/// <summary>
		/// Sets the receive buffer size and reallocates both buffer and tempBuffer to that length,
		/// discarding their contents. It is refused on a connected socket, while an unconnected one
		/// also gets the OS option.
		/// </summary>
		public void SetCharsetMode(int value)
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null && this.currentSocket.Connected)
					throw new ExceptionFormatter(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
				if (this.currentSocket != null)
					this.currentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
				this._RecvBufferSize = value;
				this.buffer = new byte[value];
				this.tempBuffer = new byte[value];
			}
		}

		/// <summary>
		/// The OS option changes only on a connected socket and only for values above 2048, with
		/// its errors ignored. The stored size is what ApplySocketOptions uses on the next
		/// connection; the byte buffers keep their length.
		/// </summary>
		public void TrySetReceiveBufferSize(int value)
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null && this.currentSocket.Connected)
				{
					try
					{
						if (value > 2048)
							this.currentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
					}
					catch { }
				}
				this._RecvBufferSize = value;
			}
		}

		public int GetReceiveBufferSize()
		{
			lock (this.SyncRoot)
			{
				return this._RecvBufferSize;
			}
		}

		/// <summary>
		/// Same rules as TrySetReceiveBufferSize, applied to the send buffer.
		/// </summary>
		public void TrySetSendBufferSize(int value)
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null && this.currentSocket.Connected)
				{
					try
					{
						if (value > 2048)
							this.currentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
					}
					catch { }
				}
				this._SendBufferSize = value;
			}
		}

		public int GetSendBufferSize()
		{
			lock (this.SyncRoot)
			{
				return this._SendBufferSize;
			}
		}

		/// <summary>
		/// Acts only when IsReady(); otherwise the value is dropped, since nothing stores it for
		/// ApplySocketOptions. A failure surfaces as error 202.
		/// </summary>
		public void SetOutOfBandInline(bool value)
		{
			lock (this.SyncRoot)
			{
				if (this.IsReady())
				{
					try
					{
						this.currentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, value ? 1 : 0);
					}
					catch (Exception ex)
					{
						String errStr = "Could not set OutOfBand: " + ex.Message;
						throw new ExceptionFormatter(202, errStr);
					}
				}
			}
		}

		/// <summary>
		/// Reads the live socket option; reports false whenever IsReady() is false.
		/// </summary>
		public bool GetOutOfBandInline()
		{
			lock (this.SyncRoot)
			{
				if (this.IsReady())
					return (int)this.currentSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline) != 0;
				return false;
			}
		}

		/// <summary>
		/// Maps the flag and timeout to LingerOption: enabled with timeout 0 leaves lingering off,
		/// enabled with 5 lingers 5 seconds, and disabled sets linger on with 0 so Close resets the
		/// connection. Socket errors are ignored, and the flag is always stored.
		/// </summary>
		public void SetLingerEnabled(bool value)
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null && this.currentSocket.Connected)
				{
					try
					{
						LingerOption option = null;
						if (value)
						{
							if (this._LingeringCloseTimeout == 0)
								option = new LingerOption(false, 0);
							else
								option = new LingerOption(true, this._LingeringCloseTimeout);
						}
						else
							option = new LingerOption(true, 0);

						this.currentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
					}
					catch { }
				}
				this._LingeringClose = value;
			}
		}

		public bool GetLingerEnabled()
		{
			lock (this.SyncRoot)
			{
				return this._LingeringClose;
			}
		}

		/// <summary>
		/// Runs outside the lock; re-sending the current flag makes a connected socket pick up the
		/// new timeout.
		/// </summary>
		public void SetLingerTime(int value)
		{
			this._LingeringCloseTimeout = value;
			this.SetLingerEnabled(this._LingeringClose);
		}

		public int GetLingerTime()
		{
			lock (this.SyncRoot)
			{
				return this._LingeringCloseTimeout;
			}
		}

		/// <summary>
		/// When enabling with a time or interval set, it writes three uints (on flag, idle time,
		/// interval) through IOControl, filling zeros with defaults. For example, time 30000 and
		/// interval 0 give 1, 30000, 1000. Otherwise it sets the plain KeepAlive option. Errors are
		/// swallowed and the flag is kept either way.
		/// </summary>
		public void SetKeepAlive(bool value)
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null && this.currentSocket.Connected)
				{
					try
					{
						uint nAlive = (uint)(value ? 1 : 0);
						if (value && (this._KeepAliveTime > 0 || this._KeepAliveInterval > 0))
						{
							uint dwTimeOut = (uint)(this._KeepAliveTime > 0 ? this._KeepAliveTime : 7200000);
							uint dwInterval = (uint)(this._KeepAliveInterval > 0 ? this._KeepAliveInterval : 1000);
							// BitConverter writes each uint in the machine's byte order at offsets
							// 0, 4 and 8.
							byte[] bvalues = new byte[12];
							BitConverter.GetBytes(nAlive).CopyTo(bvalues, 0);
							BitConverter.GetBytes(dwTimeOut).CopyTo(bvalues, 4);
							BitConverter.GetBytes(dwInterval).CopyTo(bvalues, 8);
							this.currentSocket.IOControl(IOControlCode.KeepAliveValues, bvalues, null);
						}
						else
							this.currentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, value ? 1 : 0);
					}
					catch { }
				}
				this._KeepAlive = value;
			}
		}

		public bool GetKeepAlive()
		{
			lock (this.SyncRoot)
			{
				return this._KeepAlive;
			}
		}

		/// <summary>
		/// Any nonzero time or interval forces keep-alive on. Setting both back to zero keeps
		/// whatever _KeepAlive already was.
		/// </summary>
		public void SetKeepAliveTime(int value)
		{
			lock (this.SyncRoot)
			{
				this._KeepAliveTime = value;
				this.SetKeepAlive((this._KeepAliveTime > 0 || this._KeepAliveInterval > 0 || this._KeepAlive));
			}
		}

		public int GetKeepAliveTime()
		{
			lock (this.SyncRoot)
			{
				return this._KeepAliveTime;
			}
		}

		public void SetKeepAliveInterval(int value)
		{
			lock (this.SyncRoot)
			{
				this._KeepAliveInterval = value;
				this.SetKeepAlive((this._KeepAliveTime > 0 || this._KeepAliveInterval > 0 || this._KeepAlive));
			}
		}

		public int GetKeepAliveInterval()
		{
			lock (this.SyncRoot)
			{
				return this._KeepAliveInterval;
			}
		}

		/// <summary>
		/// Sets the Tcp-level Debug option on a connected socket; ApplySocketOptions also applies
		/// the stored flag at connect time.
		/// </summary>
		public void SetDebug(bool value)
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null && this.currentSocket.Connected)
				{
					try
					{
						this.currentSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, value);
					}
					catch { }
				}
				this._Debug = value;
			}
		}

		public bool GetDebug()
		{
			lock (this.SyncRoot)
			{
				return this._Debug;
			}
		}

		/// <summary>
		/// blockingMode is reapplied by ApplySocketOptions, while GetBlocking reads the socket's
		/// own value whenever any socket exists, even an unconnected one.
		/// </summary>
		public void SetBlocking(bool value)
		{
			lock (this.SyncRoot)
			{
				if (this.IsReady())
				{
					this.currentSocket.Blocking = value;
				}
				this.blockingMode = value;
			}
		}

		public bool GetBlocking()
		{
			lock (this.SyncRoot)
			{
				if (this.currentSocket != null)
					return this.currentSocket.Blocking;
				return this.blockingMode;
			}
		}

		public bool CanReceive()
		{
			return this.HasUnread();
		}

		/// <summary>
		/// Starts at most one receive at a time: hasData acts as the gate and is cleared before the
		/// read begins. Bytes land in the free space at writePos, and WrapIndex advances writePos.
		/// </summary>
		public override void OnStartReceive()
		{
			if (!this.hasData)
				return;

			int count = this.GetFreeSpace();
			if (count <= 0)
				return;

			this.hasData = false;
			byte[] target = this.buffer;
			int offset = this.writePos;
			// When handler.Yl() is true, handler.nH fills the buffer synchronously, the bytes are
			// recorded with WriteScriptStep and a flush is scheduled without touching the socket.
			// Otherwise the socket read targets the whole of tempBuffer from offset 0.
			if (this.handler != null)
			{
				if (this.handler.Yl())
				{
					int read = this.handler.nH(target, offset, count);
					this.context.WriteScriptStep(1, target, offset, read);
					this.writePos = this.WrapIndex(this.writePos, read);
					this.hasData = true;
					this.ScheduleFlush();
					return;
				}
				target = this.tempBuffer;
				offset = 0;
				count = this.tempBuffer.Length;
			}

			try
			{
				this.currentSocket.BeginReceive(target, offset, count, SocketFlags.None, this.CB_Receive, this.currentSocket);
			}
			catch (Exception ex)
			{
				this.OnErrorRaised(new ExceptionFormatter(ex));
				try
				{
					if (this.shutdownRequested && this.CanReceive())
						this.keepAlive = true;
					else
						this.Disconnect(false, false);
				}
				catch { }
			}
		}

		/// <summary>
		/// Sends synchronously with the OutOfBand flag; null or empty data, or a socket that is not
		/// ready, does nothing.
		/// </summary>
		public void SendUrgentData(byte[] value)
		{
			if (value != null && value.Length > 0 && this.IsReady())
			{
				try
				{
					this.currentSocket.Send(value, 0, value.Length, SocketFlags.OutOfBand);
				}
				catch (Exception ex)
				{
					String errStr = "Error sending TCP urgent data: " + ex.Message;
					throw new ExceptionFormatter(0, errStr);
				}
			}
		}

		/// <summary>
		/// Sends value from vpos for count bytes. With nb true it loops until everything is sent,
		/// polling writability (1000 microseconds per Poll); with nb false it makes one Send
		/// attempt. isClosed and workerThread mark the active send, so OnSendReset waits for it
		/// unless it runs on this same thread.
		/// </summary>
		public override void SendToHandler(byte[] value, int vpos, int count, int write, bool nb)
		{
			this.pendingCount = 0;
			try
			{
				this.isClosed = true;
				this.workerThread = ThreadUtil.U();
				// If the socket is replaced or cleared mid-send by a reset or reconnect, the next
				// pass throws error 1117.
				Socket oldsck = this.currentSocket;

				while (count > 0)
				{
					lock (this.SyncRoot)
					{
						while (this.pendingError == null && nb && this.currentSocket != null && oldsck == this.currentSocket)
						{
							if (this.currentSocket.Poll(1000, SelectMode.SelectWrite))
								break;
							this.context.WaitRemainingTime();
						}

						if (this.pendingError != null)
							throw this.pendingError;

						this.PumpUntilTick();

						if (oldsck != this.currentSocket || this.currentSocket == null)
							throw new ExceptionFormatter(1117, "Action impossible while not connected.");
					}

					try
					{
						int nCount = this.currentSocket.Send(value, vpos, count, SocketFlags.None);
						this.context.UpdateTimeoutState(nCount);

						// Unless write is 1, the sent bytes go to SendBuffered. For example, with
						// value.Length 100, vpos 0 and Send returning 60, chunk is Utf8Encoder.D
						// over the first 60 bytes, then vpos becomes 60 and count 40 for the next
						// pass.
						if (write != 1)
						{
							byte[] chunk;
							if (nCount < value.Length)
								chunk = Utf8Encoder.D(value, vpos, nCount);
							else
								chunk = value;
							this.SendBuffered(nCount, chunk);
						}

						this.pendingCount += nCount;
						vpos += nCount;
						count -= nCount;

						lock (this.SyncRoot)
						{
							this.windowStart = SystemUtil.GetUnixTimeMilliseconds();
							this.bytesInWindow += nCount;
						}
						if (!nb)
							break;
					}
					catch (Exception ex)
					{
						// Any error other than a SocketException with code 10035 is wrapped and
						// rethrown. If the socket is still connected, the connection is first
						// reset and failed; isClosed is cleared beforehand so OnSendReset does not
						// wait on this send.
						if (!(ex is SocketException && ExceptionFormatter.V(ex) == 10035))
						{
							ExceptionFormatter ex2 = new ExceptionFormatter(ex);

							lock (this.SyncRoot)
							{
								this.isClosed = false;
								if (this.currentSocket != null && this.currentSocket.Connected)
								{
									this.OnSendReset();
									this.OnFailed(ex2);
								}
							}
							throw ex2;
						}

						// For code 10035 a WaitForWritable worker is queued for this socket. With
						// nb false the caller gets error 135 at once. With nb true it waits until
						// the worker sets bypassBlockCheck, clears it and retries. If the wait
						// throws, IsAsync is set to false so the worker ends with OnDisconnected.
						lock (this.SyncRoot)
						{
							PendingSendState tws = new PendingSendState(this.currentSocket, nb);
							ThreadPool.QueueUserWorkItem(this.CB_SendWait, tws);

							if (!nb)
							{
								this.OnWouldBlock();
								throw new ExceptionFormatter(135, "Operation would block.");
							}

							while (!this.bypassBlockCheck)
							{
								try
								{
									this.context.WaitRemainingTime();
								}
								catch (Exception)
								{
									tws.IsAsync = false;
									throw;
								}
							}

							this.bypassBlockCheck = false;
						}
					}
				}

				// Leaves bypassBlockCheck set after a completed send, so a later wait loop or
				// worker does not block on stale state.
				this.bypassBlockCheck = true;
			}
			finally
			{
				this.isClosed = false;
				this.workerThread = null;
			}
		}

		/// <summary>
		/// Prepares a connection: clears indices, state and PendingException and requires a
		/// resolved remote address. A supplied socket is used once and then cleared; otherwise a
		/// TCP socket matching the remote family is created, with ReuseAddress when IsSuspended().
		/// </summary>
		protected override void OnReceiveReset()
		{
			this.context.PendingException = null;
			this.readStart = this.readPos = this.writePos = 0;
			this.connState = 0;

			if (this._RemoteHostAddress == null)
				throw new ExceptionFormatter(102, "The RemoteHost address is invalid.");

			if (this._LocalHostAddress == null)
				this._LocalHostAddress = this._IPv6 ? IPAddress.IPv6Any : IPAddress.Any;

			if (this.socket != null)
			{
				this.currentSocket = this.socket;
				this.socket = null;
			}
			else
			{
				this.currentSocket = new Socket(this._RemoteHostAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				if (this.IsSuspended())
					this.currentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			}

			// An already-connected socket goes straight to OnConnected on this thread; any other
			// socket is connected on a pool thread.
			if (!this.currentSocket.Connected)
				ThreadPool.QueueUserWorkItem(this.CB_Connect, this.currentSocket);
			else
				this.OnConnected(this.currentSocket);
		}

		/// <summary>
		/// Runs on a pool thread. Bind and Connect block, and their failures are stored in
		/// pendingError rather than thrown. OnConnected is then called in every case, reporting
		/// either the connection or the error.
		/// </summary>
		private void ConnectWorker(Object tmp)
		{
			lock (this.SyncRoot)
			{
				// if not the current socket leave
				if (tmp != this.currentSocket)
					return;

				this._ConnectPending = true;
			}

			try
			{
				if (!this.currentSocket.Connected)
				{
					if (this._LocalPort == 0 && this.IsIdle())
					{
						bool result = false;
						// Starts at 512 plus the clock's milliseconds mod 300, so somewhere from
						// 512 to 811, and tries upward until a bind succeeds or 1000 is reached. A
						// clock ending in 1250 gives 1250 % 300 = 50, so ports 562 to 999 are
						// tried.
						int nPort = 512 + (int)(SystemUtil.GetUnixTimeMilliseconds() % 300L);
						while (result == false && nPort < 1000)
						{
							try
							{
								this.currentSocket.Bind(new IPEndPoint(this._LocalHostAddress, nPort));
								result = true;
							}
							catch (SocketException)
							{
								this.context.UpdateTimeoutState(0);
							}
							nPort++;
						}

						if (!result)
							this.pendingError = new ExceptionFormatter(5001, "All addresses are in use at this moment.");
					}
					else
					{
						try
						{
							this.currentSocket.Bind(new IPEndPoint(this._LocalHostAddress, this._LocalPort));
						}
						catch (Exception ex)
						{
							// The error is recorded when a local port was requested or
							// IsNotMonoRuntime() is false. Otherwise a failed bind to port 0 is
							// ignored and Connect proceeds.
							if (!SessionBase.IsNotMonoRuntime() || this._LocalPort != 0)
							{
								if (this._LocalPort == 0)
									this.pendingError = new ExceptionFormatter(ex, 5001, "Could not bind to LocalAddress.");
								else
									this.pendingError = new ExceptionFormatter(ex, 5001, "Could not bind to LocalAddress or LocalPort.");
							}
						}
					}

					if (this.pendingError == null)
					{
						try
						{
							this.currentSocket.Connect(new IPEndPoint(this._RemoteHostAddress, this._RemotePort));
						}
						catch (Exception ex)
						{
							this.pendingError = new ExceptionFormatter(ex, 700, "Connection failed: " + ex.Message);
						}
					}
				}

				this.OnConnected(this.currentSocket);
			}
			catch { }
		}

		/// <summary>
		/// Called from OnConnected under SyncRoot. Each option is applied independently; when one
		/// fails, its field is overwritten with the socket's actual value so the getters match the
		/// socket, and a failed read-back is ignored. Buffer sizes of 2048 or less are left to the
		/// OS.
		/// </summary>
		private void ApplySocketOptions()
		{
			this.currentSocket.Blocking = this.blockingMode;

			try
			{
				this.currentSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, this._Debug ? 1 : 0);
			}
			catch
			{
				try
				{
					this._Debug = ((int)this.currentSocket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug) == 1);
				}
				catch { }
			}

			try
			{
				this.SetKeepAlive(this._KeepAlive);
			}
			catch
			{
				try
				{
					this._KeepAlive = ((int)this.currentSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) == 1);
				}
				catch { }
			}

			try
			{
				if (this._RecvBufferSize > 2048)
					this.currentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this._RecvBufferSize);
			}
			catch
			{
				try
				{
					this._RecvBufferSize = (int)this.currentSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
				}
				catch { }
			}

			try
			{
				if (this._SendBufferSize > 2048)
					this.currentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this._SendBufferSize);
			}
			catch
			{
				try
				{
					this._SendBufferSize = (int)this.currentSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
				}
				catch { }
			}

			LingerOption option = null;
			try
			{
				if (this._LingeringClose)
				{
					if (this._LingeringCloseTimeout == 0)
						option = new LingerOption(false, 0);
					else
						option = new LingerOption(true, this._LingeringCloseTimeout);
				}
				else
					option = new LingerOption(true, 0);

				this.currentSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
			}
			catch { }
		}

		/// <summary>
		/// Tears the connection down. Unless the socket is still mid-connect, it shuts down
		/// receiving, waits for an active send to finish (skipped on the sending thread) and shuts
		/// down sending. The socket is then closed and nulled, and errors are raised rather than
		/// thrown. With no socket, only the indices and state are reset.
		/// </summary>
		protected override void OnSendReset()
		{
			this.hasData = this.autoFlush = false;
			if (this.currentSocket != null)
			{
				if (!(this._ConnectPending && !this.currentSocket.Connected))
				{
					try
					{
						this.currentSocket.Shutdown(SocketShutdown.Receive);
					}
					catch (Exception ex)
					{
						this.OnErrorRaised(new ExceptionFormatter(ex));
					}

					while (this.isClosed && this.connState != 0 && this.connState != 2)
					{
						if (this.workerThread == ThreadUtil.U())
							break;
						this.context.WaitRemainingTime();
					}

					try
					{
						this.currentSocket.Shutdown(SocketShutdown.Send);
					}
					catch (Exception ex)
					{
						this.OnErrorRaised(new ExceptionFormatter(ex));
					}
				}

				try
				{
					this.currentSocket.Close();
				}
				catch (Exception ex)
				{
					this.OnErrorRaised(new ExceptionFormatter(ex));
				}

				this.currentSocket = null;
			}
			this.readStart = this.readPos = this.writePos = 0;
			this.connState = 0;
		}

		/// <summary>
		/// Pool worker for SetLocalHost. It takes the first returned address of the preferred
		/// family, or else the first address: preferring IPv4 with a list holding IPv6 then IPv4
		/// picks the IPv4 one. An empty list throws, and that lands in PendingException.
		/// </summary>
		private void ResolveLocalHost(Object tmp)
		{
			lock (this.SyncRoot)
			{
				// if not the current lookup leave
				if (tmp != this._LocalHostFinding)
					return;

				try
				{
					IPHostEntry entry = Dns.GetHostEntry(this._LocalHost);
					this._LocalHostAddress = entry.AddressList[0];
					for (int i = 0; i < entry.AddressList.Length; i++)
					{
						if (entry.AddressList[i].AddressFamily == (this._IPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
						{
							this._LocalHostAddress = entry.AddressList[i];
							break;
						}
					}
				}
				catch (Exception ex)
				{
					this.context.PendingException = new ExceptionFormatter(ex);
				}

				this._LocalHostFinding = null;
				ThreadUtil.f(this.SyncRoot);
			}
		}

		/// <summary>
		/// Same selection as ResolveLocalHost, while SetRemoteHost's finally clears the token. With
		/// _IPVersion 2, IPv6 is preferred first; a list holding only an IPv4 address falls back to
		/// it and turns _IPv6 false, dropping a local address of the other family.
		/// </summary>
		private void ResolveRemoteHost(Object tmp)
		{
			lock (this.SyncRoot)
			{
				// if not the current lookup leave
				if (tmp != this._RemoteHostFinding)
					return;

				try
				{
					IPHostEntry entry = Dns.GetHostEntry(this._RemoteHost);
					this._RemoteHostAddress = entry.AddressList[0];
					for (int i = 0; i < entry.AddressList.Length; i++)
					{
						if (entry.AddressList[i].AddressFamily == (this._IPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
						{
							this._RemoteHostAddress = entry.AddressList[i];
							break;
						}
					}

					if (this._IPVersion == 2)
					{
						this._IPv6 = this._RemoteHostAddress.AddressFamily == AddressFamily.InterNetworkV6;
						if (this._LocalHostAddress != null && this._LocalHostAddress.AddressFamily != this._RemoteHostAddress.AddressFamily)
							this._LocalHostAddress = null;
					}
				}
				catch (Exception ex)
				{
					this.context.PendingException = new ExceptionFormatter(ex);
				}

				ThreadUtil.f(this.SyncRoot);
			}
		}

		/// <summary>
		/// Completion of BeginReceive on a pool thread. The thread first takes the context's
		/// culture names, unless Utf8Encoder.xP returns true for them, and culture errors are
		/// ignored.
		/// </summary>
		private void ReceiveCallback(IAsyncResult tmp)
		{
			lock (this.SyncRoot)
			{
				try
				{
					if (!Utf8Encoder.xP(this.context.GetThreadUICulture()))
						Thread.CurrentThread.CurrentUICulture = new CultureInfo(this.context.GetThreadUICulture());

					if (!Utf8Encoder.xP(this.context.GetThreadCulture()))
						Thread.CurrentThread.CurrentCulture = new CultureInfo(this.context.GetThreadCulture());
				}
				catch { }

				// AsyncState carries the socket given to BeginReceive, so a completion from a
				// replaced socket is dropped.
				if (tmp.AsyncState != this.currentSocket)
					return;

				int nCount = 0;
				try
				{
					nCount = this.currentSocket.EndReceive(tmp);
				}
				catch (Exception ex)
				{
					Exception error = ex;
					// When IsEnabled() and no send is active, these four socket error codes are
					// not recorded. nCount then stays 0, and CommitWrite receives 0 just as for
					// any failure.
					if (this.IsEnabled() && error is SocketException)
					{
						switch (ExceptionFormatter.V(error))
						{
							case 995:
							case 10052:
							case 10053:
							case 10054:
								if (!this.isClosed)
									error = null;
								break;
						}
					}
					if (error != null)
						this.pendingError = new ExceptionFormatter(error);
				}

				this.CommitWrite(nCount);
			}
		}

		/// <summary>
		/// Pool worker queued by SendToHandler. It polls writability in a loop under SyncRoot and
		/// exits silently once the socket is replaced. Success sets bypassBlockCheck, which
		/// releases the sender's wait loop; a non-async state also triggers OnDisconnected. Poll
		/// exceptions are ignored and the loop continues.
		/// </summary>
		private void WaitForWritable(Object tmp)
		{
			PendingSendState tws = (PendingSendState)tmp;
			Object litm = tws.SocketRef;

			lock (this.SyncRoot)
			{
				while (!this.bypassBlockCheck)
				{
					if (this.currentSocket == null || litm != this.currentSocket)
						return;

					try
					{
						this.bypassBlockCheck = this.currentSocket.Poll(1000, SelectMode.SelectWrite);
						ThreadUtil.D(this.SyncRoot, 10);

						if (!tws.IsAsync)
							this.context.WaitForTimeout(1);
					}
					catch (Exception)
					{
					}
				}

				if (litm != this.currentSocket)
					return;

				this.bypassBlockCheck = true;
				if (!tws.IsAsync)
					this.OnDisconnected();

				ThreadUtil.f(this.SyncRoot);
			}
		}

		/// <summary>
		/// Reached from ConnectWorker or OnReceiveReset. On success it applies the stored options,
		/// sets connState to 1 and opens the send and receive gates, and schedules a flush only if
		/// tmp is still the current socket. On failure it resets state and hands pendingError to
		/// the base, then clears it. Exceptions are swallowed.
		/// </summary>
		private void OnConnected(Object tmp)
		{
			try
			{
				lock (this.SyncRoot)
				{
					this._ConnectPending = false;
					if (this.currentSocket != null && this.currentSocket.Connected)
					{
						this.ApplySocketOptions();
						this.connState = 1;
						this.bypassBlockCheck = this.hasData = true;
						this.Close();
						if (tmp != this.currentSocket)
							return;
						this.ScheduleFlush();
					}
					else
					{
						this.ResetState();
						base.SetError(this.pendingError);
						this.pendingError = null;
					}
					ThreadUtil.f(this.SyncRoot);
				}
			}
			catch { }
		}

		/// <summary>
		/// Pairs the socket that was current at the would-block with whether the sender is still
		/// waiting; SendToHandler sets IsAsync to false when its wait throws.
		/// </summary>
		private sealed class PendingSendState
		{
			public Object SocketRef = null;
			public bool IsAsync = false;

			public PendingSendState(Object socketRef, bool isAsync)
			{
				SocketRef = socketRef;
				IsAsync = isAsync;
			}
		}
	}
}
