/*
 * Runs one TCP connection on top of BufferedSocketChannel, keeping endpoint and socket-option
 * settings in fields so they can be set before any socket exists. Host and port setters refuse
 * changes while a socket is active. Option setters apply to a connected socket at once, and
 * ApplySocketOptions copies the stored values onto each new socket after it connects. Host names
 * are resolved on the thread pool under a token check while the setter waits. StartReceiving
 * queues ConnectWorker, which binds, connects and hands off to CompleteConnect; OnReady then
 * starts receives, ReceiveCallback commits them, OnWrite sends with a would-block handshake
 * through WaitWritable, and OnReset tears the socket down, all coordinated through SyncRoot.
 */
#pragma warning disable 109

namespace SqlFunctions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Every public getter and setter reads live socket state when a connected socket exists and
    /// falls back to the stored field otherwise, so values set early survive until the next
    /// connect.
    /// </summary>
    internal sealed class TcpConnection
        : BufferedSocketChannel, IConnection
    {
        /// <summary>
        /// Marks the remote lookup that is currently wanted; ResolveRemoteHost returns at once when
        /// handed any other object, so a stale queued lookup cannot overwrite remoteAddress.
        /// </summary>
        private object remoteResolveToken = null;
        private IPAddress remoteAddress = null;
        private object localResolveToken = null;
        private IPAddress localAddress = null;
        private string remoteHost = "";
        private int remotePort = 0;
        /// <summary>
        /// useIPv6 and ipVersion move together: ipVersion 0 means IPv4 and 1 means IPv6, while 2
        /// starts as IPv6 and is then switched to the remote address's family once that address is
        /// known.
        /// </summary>
        private bool useIPv6 = false;
        private int ipVersion = 0;
        private string localHost = "";
        private int localPort = 0;
        /// <summary>
        /// Both default buffer sizes depend on PlatformInfo.c(): below 6 both are 65536; otherwise
        /// receive is 1048576 and send is 262144.
        /// </summary>
        private int receiveBufferSize = ((PlatformInfo.c() < 6) ? 65536 : 1048576);
        private int sendBufferSize = ((PlatformInfo.c() < 6) ? 65536 : 262144);
        /// <summary>
        /// With linger true and lingerTime 0 the Linger option is turned off. A positive lingerTime
        /// turns it on for that many seconds, and linger false turns it on with a zero timeout.
        /// </summary>
        private bool linger = true;
        private int lingerTime = 0;
        private bool debug = false;
        private bool keepAlive = false;
        /// <summary>
        /// Both values are in milliseconds; when either is positive, SetKeepAlive uses the
        /// KeepAliveValues control instead of the plain KeepAlive option.
        /// </summary>
        private int keepAliveTime = 0;
        private int keepAliveInterval = 0;
        /// <summary>
        /// Set only while ConnectWorker is binding and connecting, so OnReset does not call
        /// Shutdown on a socket that is still mid-connect and not connected.
        /// </summary>
        private bool connecting = false;
        private AsyncCallback receiveCallback;
        private WaitCallback resolveRemoteCallback;
        private WaitCallback resolveLocalCallback;
        private WaitCallback waitWritableCallback;
        private WaitCallback connectCallback;
        /// <summary>
        /// Builds each callback delegate once, so every queued work item and every BeginReceive
        /// reuses the same instance.
        /// </summary>
        internal TcpConnection(SecureSocketClient owner, Socket socket, object tag)
        : base(owner, socket, tag)
        {
            this.receiveCallback = new AsyncCallback(this.ReceiveCallback);
            this.resolveLocalCallback = new WaitCallback(this.ResolveLocalHost);
            this.resolveRemoteCallback = new WaitCallback(this.ResolveRemoteHost);
            this.waitWritableCallback = new WaitCallback(this.WaitWritable);
            this.connectCallback = new WaitCallback(this.ConnectWorker);
        }
        /// <summary>
        /// Returns the connected peer's address text when the socket has a remote endpoint, and
        /// otherwise the stored remoteHost string as given. Endpoint errors are rethrown wrapped in
        /// TlsException.
        /// </summary>
        public string GetName()
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null && this.activeSocket.RemoteEndPoint != null)
                {
                    try
                    {
                        return ((IPEndPoint)this.activeSocket.RemoteEndPoint).Address.ToString();
                    }
                    catch (Exception ex)
                    {
                        throw new TlsException(ex);
                    }
                }
                return this.remoteHost;
            }
        }
        /// <summary>
        /// Accepts a literal IP address directly; any other non-empty text is resolved on a
        /// thread-pool worker while this call waits under SyncRoot for remoteAddress to be filled.
        /// </summary>
        public void SetRemoteHost(string value)
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null)
                {
                    throw new TlsException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
                }
                // Null is stored as an empty string. An empty host leaves remoteAddress null, so
                // StartReceiving later refuses to connect with error 102.
                this.remoteHost = ((value != null) ? value : "");
                this.remoteAddress = null;
                if (this.remoteHost.Length == 0)
                {
                    return;
                }
                if (IPAddress.TryParse(this.remoteHost, out this.remoteAddress))
                {
                    if (this.ipVersion == 2)
                    {
                        this.useIPv6 = this.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
                        // A local address of the other family is dropped so that StartReceiving
                        // falls back to IPAddress.Any or IPv6Any, matching the remote family.
                        if (this.localAddress != null && this.localAddress.AddressFamily != this.remoteAddress.AddressFamily)
                        {
                            this.localAddress = null;
                        }
                    }
                }
                else
                {
                    this.remoteAddress = null;
                    // A fresh token per call means that only the lookup queued here is accepted by
                    // ResolveRemoteHost.
                    this.remoteResolveToken = new object();
                    try
                    {
                        this.eventSink.ResetConnectionState();
                        ThreadPool.QueueUserWorkItem(this.resolveRemoteCallback, this.remoteResolveToken);
                        // The wait ends only once remoteAddress becomes non-null; a failed lookup
                        // records its error in eventSink.PendingError and leaves remoteAddress
                        // null.
                        while (this.remoteAddress == null)
                        {
                            this.eventSink.WaitForTimeout();
                        }
                    }
                    finally
                    {
                        // Clearing the token in finally makes any queued lookup that has not yet
                        // run return without touching remoteAddress, even when the wait threw.
                        this.remoteResolveToken = null;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the connected peer's port when a remote endpoint exists, otherwise the stored
        /// remotePort.
        /// </summary>
        public int GetIndex()
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null && this.activeSocket.RemoteEndPoint != null)
                {
                    try
                    {
                        return ((IPEndPoint)this.activeSocket.RemoteEndPoint).Port;
                    }
                    catch (Exception ex)
                    {
                        throw new TlsException(ex);
                    }
                }
                return this.remotePort;
            }
        }
        /// <summary>
        /// Falls back in order: the bound local address of the live socket, then the stored
        /// localHost text, then the machine's own host name from Dns.GetHostName.
        /// </summary>
        public string GetText()
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null && this.activeSocket.LocalEndPoint != null)
                {
                    try
                    {
                        return ((IPEndPoint)this.activeSocket.LocalEndPoint).Address.ToString();
                    }
                    catch (Exception ex)
                    {
                        throw new TlsException(ex);
                    }
                }
                if (this.localHost.Length > 0)
                {
                    return this.localHost;
                }
                return Dns.GetHostName();
            }
        }
        /// <summary>
        /// Works like SetRemoteHost, but a literal address is taken without checking it against the
        /// remote family, and the wait also ends when a lookup error appears.
        /// </summary>
        public void SetLocalHost(string value)
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null)
                {
                    string message = "Cannot change the LocalHost at this time. A connection is in progress.";
                    throw new TlsException(1119, message);
                }
                if (value == null)
                {
                    value = "";
                }
                this.localHost = value;
                this.localAddress = null;
                if (this.localHost.Length == 0)
                {
                    return;
                }
                // A literal IP address needs no lookup and no token, so the method returns here.
                if (IPAddress.TryParse(this.localHost, out this.localAddress))
                {
                    return;
                }
                this.localResolveToken = new object();
                try
                {
                    this.eventSink.ResetConnectionState();
                    ThreadPool.QueueUserWorkItem(this.resolveLocalCallback, this.localResolveToken);
                    // ResolveLocalHost stores a failure in eventSink.PendingError, which ends this
                    // wait with localAddress still null; StartReceiving then uses the wildcard
                    // address.
                    while (this.localAddress == null && this.eventSink.PendingError == null)
                    {
                        this.eventSink.WaitForTimeout();
                    }
                }
                finally
                {
                    this.localResolveToken = null;
                }
            }
        }
        /// <summary>
        /// Returns the bound local port of a live socket, otherwise the stored localPort, where 0
        /// lets ConnectWorker choose the port.
        /// </summary>
        public int GetInt()
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null && this.activeSocket.LocalEndPoint != null)
                {
                    try
                    {
                        return ((IPEndPoint)this.activeSocket.LocalEndPoint).Port;
                    }
                    catch (Exception ex)
                    {
                        throw new TlsException(ex);
                    }
                }
                return this.localPort;
            }
        }
        /// <summary>
        /// The port is only stored here; ConnectWorker uses it at the next connect, and changes are
        /// refused while any socket object exists.
        /// </summary>
        public void SetRemotePort(int value)
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket == null)
                {
                    this.remotePort = value;
                }
                else
                {
                    string message = "Cannot change the RemotePort at this time. A connection is in progress.";
                    throw new TlsException(100, message);
                }
            }
        }
        public void SetLocalPort(int value)
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null)
                {
                    string message = "Cannot change the LocalPort at this time. A connection is in progress.";
                    throw new TlsException(106, message);
                }
                this.localPort = value;
            }
        }
        /// <summary>
        /// Maps onto ipVersion 1 or 0, so a previous setting of 2 is replaced and automatic family
        /// selection stops.
        /// </summary>
        public void SetUseIPv6(bool value)
        {
            this.useIPv6 = value;
            this.ipVersion = (value ? 1 : 0);
        }
        public bool GetUseIPv6()
        {
            bool result = this.useIPv6;
            return result;
        }
        /// <summary>
        /// Only 0, 1 and 2 are accepted. Both 1 and 2 start with useIPv6 true, and for 2 the flag
        /// is revised once a remote address is parsed or resolved.
        /// </summary>
        public void SetIPVersion(int value)
        {
            bool valid = value == 0 || value == 1 || value == 2;
            if (!valid)
            {
                throw new Exception("Invalid IPVersion value.");
            }
            this.ipVersion = value;
            this.useIPv6 = (value == 1 || value == 2);
        }
        public int GetIPVersion()
        {
            int result = this.ipVersion;
            return result;
        }
        /// <summary>
        /// Returns the length of the allocated receiveBuffer array, not receiveBufferSize; the two
        /// differ after SetReceiveBufferSize, which changes only the stored number.
        /// </summary>
        public int GetCharset()
        {
            lock (this.SyncRoot)
            {
                int length = this.receiveBuffer.Length;
                return length;
            }
        }
        /// <summary>
        /// Refused while connected. With an unconnected socket the option is applied at once, and
        /// both buffers are reallocated to the new size, discarding whatever they held.
        /// </summary>
        public void ResizeReceiveBuffer(int size)
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null && this.activeSocket.Connected)
                {
                    throw new TlsException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
                }
                if (this.activeSocket != null)
                {
                    this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
                }
                this.receiveBufferSize = size;
                this.receiveBuffer = new byte[size];
                this.tempBuffer = new byte[size];
            }
        }
        /// <summary>
        /// Sizes of 2048 or less are stored but never pushed to the socket, here or in
        /// ApplySocketOptions; for example 1024 is kept while the socket keeps its current size.
        /// Socket errors are ignored.
        /// </summary>
        public void SetReceiveBufferSize(int value)
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null && this.activeSocket.Connected)
                {
                    try
                    {
                        if (value > 2048)
                        {
                            this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
                        }
                    }
                    catch
                    {
                    }
                }
                this.receiveBufferSize = value;
            }
        }
        public int GetReceiveBufferSize()
        {
            lock (this.SyncRoot)
            {
                int result = this.receiveBufferSize;
                return result;
            }
        }
        /// <summary>
        /// Same rules as SetReceiveBufferSize: it is applied to a connected socket only above 2048,
        /// errors are swallowed, and the value is always stored.
        /// </summary>
        public void SetSendBufferSize(int value)
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null && this.activeSocket.Connected)
                {
                    try
                    {
                        if (value > 2048)
                        {
                            this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
                        }
                    }
                    catch
                    {
                    }
                }
                this.sendBufferSize = value;
            }
        }
        public int GetSendBufferSize()
        {
            lock (this.SyncRoot)
            {
                int result = this.sendBufferSize;
                return result;
            }
        }
        /// <summary>
        /// Applied only to an established socket and not stored, so the setting does not carry over
        /// to a later connection; a failure is thrown as error 202.
        /// </summary>
        public void SetOutOfBandInline(bool value)
        {
            lock (this.SyncRoot)
            {
                if (this.IsEstablished())
                {
                    try
                    {
                        this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, value ? 1 : 0);
                    }
                    catch (Exception ex)
                    {
                        string message = "Could not set OutOfBand: " + ex.Message;
                        throw new TlsException(202, message);
                    }
                }
            }
        }
        /// <summary>
        /// Reports false whenever no connection is established, regardless of any earlier call to
        /// the setter.
        /// </summary>
        public bool GetOutOfBandInline()
        {
            lock (this.SyncRoot)
            {
                if (this.IsEstablished())
                {
                    bool result = (int)this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline) != 0;
                    return result;
                }
                return false;
            }
        }
        /// <summary>
        /// Uses the same mapping as ApplySocketOptions: enabled with lingerTime 0 gives
        /// LingerOption(false, 0), enabled with 5 gives LingerOption(true, 5), and disabled gives
        /// LingerOption(true, 0).
        /// </summary>
        public void SetLinger(bool value)
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null && this.activeSocket.Connected)
                {
                    try
                    {
                        LingerOption option = null;
                        if (value)
                        {
                            if (this.lingerTime == 0)
                            {
                                option = new LingerOption(false, 0);
                            }
                            else
                            {
                                option = new LingerOption(true, this.lingerTime);
                            }
                        }
                        else
                        {
                            option = new LingerOption(true, 0);
                        }
                        this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
                    }
                    catch
                    {
                    }
                }
                this.linger = value;
            }
        }
        public bool GetLingerEnabled()
        {
            lock (this.SyncRoot)
            {
                bool result = this.linger;
                return result;
            }
        }
        /// <summary>
        /// Re-runs SetLinger with the current flag so that a new time reaches an already connected
        /// socket.
        /// </summary>
        public void SetLingerTime(int value)
        {
            this.lingerTime = value;
            this.SetLinger(this.linger);
        }
        public int GetLingerTime()
        {
            lock (this.SyncRoot)
            {
                int result = this.lingerTime;
                return result;
            }
        }
        /// <summary>
        /// When a time or interval is set, the 12-byte buffer holds three unsigned values in order:
        /// on flag, keep-alive time, interval. For example, time 0 and interval 5000 yield {1,
        /// 7200000, 5000}. Errors are swallowed and the flag is stored either way.
        /// </summary>
        public void SetKeepAlive(bool value)
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null && this.activeSocket.Connected)
                {
                    try
                    {
                        if (value && (this.keepAliveTime > 0 || this.keepAliveInterval > 0))
                        {
                            byte[] values = new byte[12];
                            // Inside this branch value is true, so the on flag written is always
                            // 1.
                            BitConverter.GetBytes((uint)(value ? 1 : 0)).CopyTo(values, 0);
                            // A zero time falls back to 7200000 ms (two hours), and a zero
                            // interval falls back to 1000 ms.
                            BitConverter.GetBytes((uint)((this.keepAliveTime > 0) ? this.keepAliveTime : 7200000)).CopyTo(values, 4);
                            BitConverter.GetBytes((uint)((this.keepAliveInterval > 0) ? this.keepAliveInterval : 1000)).CopyTo(values, 8);
                            this.activeSocket.IOControl(IOControlCode.KeepAliveValues, values, null);
                        }
                        else
                        {
                            // Disabling, or enabling with no time and no interval, uses the plain
                            // KeepAlive option, which leaves timing to the system.
                            this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, value ? 1 : 0);
                        }
                    }
                    catch
                    {
                    }
                }
                this.keepAlive = value;
            }
        }
        public bool GetKeepAlive()
        {
            lock (this.SyncRoot)
            {
                bool result = this.keepAlive;
                return result;
            }
        }
        /// <summary>
        /// A positive time turns keep-alive on. Setting it to 0 while the interval is 0 keeps
        /// whatever keepAlive already was, so it never turns keep-alive off.
        /// </summary>
        public void SetKeepAliveTime(int value)
        {
            lock (this.SyncRoot)
            {
                this.keepAliveTime = value;
                this.SetKeepAlive(value > 0 || this.keepAliveInterval > 0 || this.keepAlive);
            }
        }
        public int GetKeepAliveTime()
        {
            lock (this.SyncRoot)
            {
                int result = this.keepAliveTime;
                return result;
            }
        }
        /// <summary>
        /// Mirrors SetKeepAliveTime: the new interval is stored first, so SetKeepAlive builds its
        /// buffer from the updated value.
        /// </summary>
        public void SetKeepAliveInterval(int value)
        {
            lock (this.SyncRoot)
            {
                this.keepAliveInterval = value;
                this.SetKeepAlive(this.keepAliveTime > 0 || value > 0 || this.keepAlive);
            }
        }
        public int GetKeepAliveInterval()
        {
            lock (this.SyncRoot)
            {
                int result = this.keepAliveInterval;
                return result;
            }
        }
        /// <summary>
        /// Sets the TCP-level Debug option on a connected socket, ignoring failures;
        /// ApplySocketOptions reapplies the stored flag after each connect.
        /// </summary>
        public void SetDebug(bool value)
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null && this.activeSocket.Connected)
                {
                    try
                    {
                        this.activeSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, value);
                    }
                    catch
                    {
                    }
                }
                this.debug = value;
            }
        }
        public bool GetDebug()
        {
            lock (this.SyncRoot)
            {
                bool result = this.debug;
                return result;
            }
        }
        /// <summary>
        /// Changes the live socket only when the connection is established; the stored flag is
        /// copied to each new socket in ApplySocketOptions.
        /// </summary>
        public void SetBlocking(bool value)
        {
            lock (this.SyncRoot)
            {
                if (this.IsEstablished())
                {
                    this.activeSocket.Blocking = value;
                }
                this.blockingEnabled = value;
            }
        }
        /// <summary>
        /// Any existing socket, connected or not, answers for itself; the stored flag is used only
        /// when there is no socket.
        /// </summary>
        public bool GetBlocking()
        {
            lock (this.SyncRoot)
            {
                if (this.activeSocket != null)
                {
                    bool result = this.activeSocket.Blocking;
                    return result;
                }
                return this.blockingEnabled;
            }
        }
        /// <summary>
        /// OnReady uses this to decide whether a failed receive during closing only marks
        /// closeRequested.
        /// </summary>
        public bool IsEnabled()
        {
            bool result = this.IsWindowsPlatform();
            return result;
        }
        /// <summary>
        /// Starts at most one receive per call. It runs only when hasWritten is set and the ring
        /// buffer has free space, and it clears hasWritten first so that repeated calls do nothing
        /// until something sets it again.
        /// </summary>
        public override void OnReady()
        {
            if (!this.hasWritten)
            {
                return;
            }
            int length = this.GetFreeSpace();
            if (length <= 0)
            {
                return;
            }
            this.hasWritten = false;
            byte[] buffer = this.receiveBuffer;
            int offset = this.writePosition;
            if (this.currentFilter != null)
            {
                // When currentFilter.jE() returns true, data comes from currentFilter.aa instead
                // of the socket: its count is recorded, writePosition wraps forward by that count,
                // and the receive cycle is resumed without touching the socket.
                if (this.currentFilter.jE())
                {
                    int read = this.currentFilter.aa(buffer, offset, length);
                    this.eventSink.RecordTransfer(1, buffer, offset, read);
                    this.writePosition = this.WrapIndex(this.writePosition, read);
                    this.hasWritten = true;
                    this.ResumeReceive();
                    return;
                }
                // With a filter present, socket data lands at the start of tempBuffer over its
                // whole length rather than directly in the ring buffer.
                buffer = this.tempBuffer;
                offset = 0;
                length = this.tempBuffer.Length;
            }
            try
            {
                // The socket itself is passed as the async state so that ReceiveCallback can drop
                // completions that belong to a socket replaced since then.
                this.activeSocket.BeginReceive(buffer, offset, length, SocketFlags.None, this.receiveCallback, this.activeSocket);
            }
            catch (Exception ex)
            {
                this.OnWriteError(new TlsException(ex));
                try
                {
                    // A failure while closing on a platform where IsEnabled is true only flags
                    // closeRequested; otherwise SetRange(false, false) runs, and its errors are
                    // ignored.
                    if (this.closing && this.IsEnabled())
                    {
                        this.closeRequested = true;
                    }
                    else
                    {
                        this.SetRange(false, false);
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Does nothing for null or empty data or when no connection is established; send errors
        /// are rethrown as error 0.
        /// </summary>
        public void SendUrgentData(byte[] data)
        {
            if (data != null && data.Length > 0 && this.IsEstablished())
            {
                try
                {
                    this.activeSocket.Send(data, 0, data.Length, SocketFlags.OutOfBand);
                }
                catch (Exception ex)
                {
                    string message = "Error sending TCP urgent data: " + ex.Message;
                    throw new TlsException(0, message);
                }
            }
        }
        /// <summary>
        /// Sends count bytes from offset. A blocking call loops until everything is sent, while a
        /// non-blocking call returns after the first Send, even a partial one. protocolOffset
        /// accumulates the bytes sent during this call.
        /// </summary>
        public override void OnWrite(byte[] data, int offset, int count, int mode, bool blocking)
        {
            this.protocolOffset = 0;
            try
            {
                // flushed marks a send in progress, and OnReset waits on it. worker stores
                // LockSignal.c() so that OnReset can skip that wait when it compares equal, as on
                // OnWrite's own error path.
                this.flushed = true;
                this.worker = LockSignal.c();
                // Captures the socket so that a reconnect during the send fails with error 1117
                // instead of writing to a different connection.
                Socket startSocket = this.activeSocket;
                while (count > 0)
                {
                    Monitor.Enter(this.SyncRoot);
                    try
                    {
                        // For a blocking call, polls for writability in 1000-microsecond slices,
                        // waiting between polls, until the socket is writable, an error is pending
                        // or the socket changes.
                        while (this.pendingError == null && blocking && this.activeSocket != null && object.ReferenceEquals(startSocket, this.activeSocket))
                        {
                            if (this.activeSocket.Poll(1000, SelectMode.SelectWrite))
                            {
                                break;
                            }
                            this.eventSink.WaitForTimeout();
                        }
                        if (this.pendingError != null)
                        {
                            throw this.pendingError;
                        }
                        base.GetCharset();
                        if (!object.ReferenceEquals(startSocket, this.activeSocket) || this.activeSocket == null)
                        {
                            throw new TlsException(1117, "Action impossible while not connected.");
                        }
                    }
                    finally
                    {
                        Monitor.Exit(this.SyncRoot);
                    }
                    try
                    {
                        int sent = this.activeSocket.Send(data, offset, count, SocketFlags.None);
                        this.eventSink.UpdateTimeoutState(sent);
                        // Mode 1 skips OnRead. Otherwise the whole array is passed only when sent
                        // is at least data.Length, which compares against the array and not count;
                        // for example, 40 of 100 bytes passes StringUtil.L(data, 0, 40).
                        if (mode != 1)
                        {
                            byte[] sentData;
                            if (sent < data.Length)
                            {
                                sentData = StringUtil.L(data, offset, sent);
                            }
                            else
                            {
                                sentData = data;
                            }
                            this.OnRead(sent, sentData);
                        }
                        this.protocolOffset += sent;
                        // The cursor advances by what Send accepted: with count 100 and sent 40,
                        // the next pass sends 60 bytes starting at offset 40.
                        offset += sent;
                        count -= sent;
                        lock (this.SyncRoot)
                        {
                            // Stamps windowStart and adds to bytesThisSecond under the lock, since
                            // other threads read them.
                            this.windowStart = ArrayHelper.N();
                            this.bytesThisSecond += sent;
                        }
                        if (!blocking)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every exception except a SocketException whose code from TlsException.x
                        // is 10035 is fatal: the send-in-progress flag is dropped, a
                        // still-connected socket is reset and reported through OnFailure, and the
                        // wrapped error is rethrown.
                        if (!(ex is SocketException && TlsException.x(ex) == 10035))
                        {
                            TlsException error = new TlsException(ex);
                            lock (this.SyncRoot)
                            {
                                this.flushed = false;
                                if (this.activeSocket != null && this.activeSocket.Connected)
                                {
                                    this.OnReset();
                                    this.OnFailure(error);
                                }
                            }
                            throw error;
                        }
                        lock (this.SyncRoot)
                        {
                            // The would-block path hands the current socket and the blocking mode
                            // to WaitWritable on the thread pool; a non-blocking caller is told
                            // through OnBlock and error 135, and WaitWritable later calls OnFlush.
                            SendState state = new SendState(this.activeSocket, blocking);
                            ThreadPool.QueueUserWorkItem(this.waitWritableCallback, state);
                            if (!blocking)
                            {
                                this.OnBlock();
                                throw new TlsException(135, "Operation would block.");
                            }
                            // The blocking caller waits only while wouldBlock is false; it clears
                            // the flag after waking so that the next would-block round makes
                            // WaitWritable poll again.
                            while (!this.wouldBlock)
                            {
                                try
                                {
                                    this.eventSink.WaitForTimeout();
                                }
                                catch (Exception waitError)
                                {
                                    // If the wait throws, the shared state is switched to
                                    // non-blocking so that WaitWritable finishes with OnFlush,
                                    // since no caller is waiting for its result any longer.
                                    state.Blocking = false;
                                    throw waitError;
                                }
                            }
                            this.wouldBlock = false;
                        }
                    }
                }
                // Leaves wouldBlock true after a completed send, so the next would-block round
                // does not wait on a stale false.
                this.wouldBlock = true;
            }
            finally
            {
                this.flushed = false;
                this.worker = null;
            }
        }
        /// <summary>
        /// Prepares a connection attempt: it clears errors and ring-buffer positions, checks that a
        /// remote address exists, fills in a wildcard local address of the chosen family, and picks
        /// the socket.
        /// </summary>
        protected override void StartReceiving()
        {
            this.eventSink.PendingError = null;
            this.readStart = this.readPosition = (this.writePosition = 0);
            this.linkState = 0;
            {
                if (this.remoteAddress == null)
                {
                    throw new TlsException(102, "The RemoteHost address is invalid.");
                }
                if (this.localAddress == null)
                {
                    this.localAddress = (this.useIPv6 ? IPAddress.IPv6Any : IPAddress.Any);
                }
                // A socket passed to the constructor is used once and the field is cleared, so any
                // later attempt creates a fresh socket of the remote address's family.
                if (this.socket != null)
                {
                    this.activeSocket = this.socket;
                    this.socket = null;
                }
                else
                {
                    this.activeSocket = new Socket(this.remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    if (this.GetSuspended())
                    {
                        this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                    }
                }
                // A socket that is already connected skips binding and connecting and is completed
                // directly on this thread.
                if (!this.activeSocket.Connected)
                {
                    ThreadPool.QueueUserWorkItem(this.connectCallback, this.activeSocket);
                }
                else
                {
                    this.CompleteConnect(this.activeSocket);
                }
            }
        }
        /// <summary>
        /// Runs on the thread pool. It returns at once if the socket was reset or replaced after
        /// being queued, and it swallows every exception so that nothing escapes the worker thread.
        /// </summary>
        private void ConnectWorker(object target)
        {
            lock (this.SyncRoot)
            {
                if (!object.ReferenceEquals(target, this.activeSocket))
                {
                    return;
                }
                this.connecting = true;
            }
            try
            {
                if (!this.activeSocket.Connected)
                {
                    // With localPort 0 and IsVisible true, it scans ports from 512 plus
                    // ArrayHelper.N() % 300 up to 999. For example, a remainder of 250 tries 762
                    // through 999 and stops at the first port that binds.
                    if (this.localPort == 0 && this.IsVisible())
                    {
                        bool bound = false;
                        for (int port = 512 + (int)(ArrayHelper.N() % 300L); !bound && port < 1000; port++)
                        {
                            try
                            {
                                this.activeSocket.Bind(new IPEndPoint(this.localAddress, port));
                                bound = true;
                            }
                            catch (SocketException)
                            {
                                this.eventSink.UpdateTimeoutState(0);
                            }
                        }
                        // Only when every tried port failed is error 5001 set, which skips Connect
                        // and lets CompleteConnect report the failure.
                        if (!bound)
                        {
                            this.pendingError = new TlsException(5001, "All addresses are in use at this moment.");
                        }
                    }
                    else
                    {
                        try
                        {
                            this.activeSocket.Bind(new IPEndPoint(this.localAddress, this.localPort));
                        }
                        catch (Exception ex)
                        {
                            // A failed bind is ignored only when localPort is 0 and
                            // SynchronizedComponent.GetKeySize() returns true; Connect then runs
                            // on the unbound socket.
                            if (!SynchronizedComponent.GetKeySize() || this.localPort != 0)
                            {
                                if (this.localPort == 0)
                                {
                                    this.pendingError = new TlsException(ex, 5001, "Could not bind to LocalAddress.");
                                }
                                else
                                {
                                    this.pendingError = new TlsException(ex, 5001, "Could not bind to LocalAddress or LocalPort.");
                                }
                            }
                        }
                    }
                    if (this.pendingError == null)
                    {
                        try
                        {
                            // Connect blocks this worker thread; any failure becomes error 700,
                            // which CompleteConnect passes to Fail.
                            this.activeSocket.Connect(new IPEndPoint(this.remoteAddress, this.remotePort));
                        }
                        catch (Exception ex)
                        {
                            this.pendingError = new TlsException(ex, 700, "Connection failed: " + ex.Message);
                        }
                    }
                }
                this.spareBuffer = (this.eventSink.reduceMemoryAllocation ? new byte[this.receiveBuffer.Length] : null);
                // CompleteConnect decides between success and failure from the socket's Connected
                // state, so it runs on both paths.
                this.CompleteConnect(this.activeSocket);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Each option is tried on its own. When setting one fails, the field is read back from the
        /// socket where possible, so later getters report what the socket actually uses.
        /// </summary>
        private void ApplySocketOptions()
        {
            this.activeSocket.Blocking = this.blockingEnabled;
            try
            {
                this.activeSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, this.debug ? 1 : 0);
            }
            catch
            {
                try
                {
                    this.debug = (int)this.activeSocket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug) == 1;
                }
                catch
                {
                }
            }
            try
            {
                this.SetKeepAlive(this.keepAlive);
            }
            catch
            {
                try
                {
                    this.keepAlive = (int)this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) == 1;
                }
                catch
                {
                }
            }
            try
            {
                // The same 2048 threshold as the setters applies; smaller sizes leave the socket's
                // own buffer sizes in place.
                if (this.receiveBufferSize > 2048)
                {
                    this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.receiveBufferSize);
                }
            }
            catch
            {
                try
                {
                    this.receiveBufferSize = (int)this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
                }
                catch
                {
                }
            }
            try
            {
                if (this.sendBufferSize > 2048)
                {
                    this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.sendBufferSize);
                }
            }
            catch
            {
                try
                {
                    this.sendBufferSize = (int)this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
                }
                catch
                {
                }
            }
            // Linger failures are ignored without read-back, so GetLingerEnabled can differ from
            // the socket's actual setting.
            LingerOption option = null;
            try
            {
                if (this.linger)
                {
                    if (this.lingerTime == 0)
                    {
                        option = new LingerOption(false, 0);
                    }
                    else
                    {
                        option = new LingerOption(true, this.lingerTime);
                    }
                }
                else
                {
                    option = new LingerOption(true, 0);
                }
                this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Tears down the current socket. Receive is shut down first, then it waits while another
        /// thread's send is in progress, then send is shut down and the socket closed; errors at
        /// each step go to OnWriteError.
        /// </summary>
        protected override void OnReset()
        {
            this.hasWritten = (this.receiveEnabled = false);
            if (this.activeSocket != null)
            {
                // A socket that is still being connected and is not yet connected skips both
                // Shutdown calls and is only closed.
                if (!this.connecting || this.activeSocket.Connected)
                {
                    try
                    {
                        this.activeSocket.Shutdown(SocketShutdown.Receive);
                    }
                    catch (Exception ex)
                    {
                        this.OnWriteError(new TlsException(ex));
                    }
                    // The wait ends once no send is running, when the caller is the sender
                    // recorded in worker, or once linkState is 0 or 2.
                    while (this.flushed && !object.ReferenceEquals(this.worker, LockSignal.c()) && this.linkState != 0 && this.linkState != 2)
                    {
                        this.eventSink.WaitForTimeout();
                    }
                    try
                    {
                        this.activeSocket.Shutdown(SocketShutdown.Send);
                    }
                    catch (Exception ex)
                    {
                        this.OnWriteError(new TlsException(ex));
                    }
                }
                try
                {
                    this.activeSocket.Close();
                }
                catch (Exception ex)
                {
                    this.OnWriteError(new TlsException(ex));
                }
                // Nulling activeSocket makes every queued callback holding the old socket return
                // early at its identity check.
                this.activeSocket = null;
            }
            this.readStart = (this.readPosition = (this.writePosition = 0));
            this.linkState = 0;
        }
        /// <summary>
        /// The lookup prefers the first address whose family matches useIPv6 and keeps the first
        /// entry when none matches. For example, a list of [IPv6 a, IPv4 b] with useIPv6 false
        /// gives b.
        /// </summary>
        private void ResolveLocalHost(object token)
        {
            lock (this.SyncRoot)
            {
                if (!object.ReferenceEquals(token, this.localResolveToken))
                {
                    return;
                }
                try
                {
                    IPHostEntry entry = Dns.GetHostEntry(this.localHost);
                    this.localAddress = entry.AddressList[0];
                    for (int index = 0; index < entry.AddressList.Length; index++)
                    {
                        if (entry.AddressList[index].AddressFamily == (this.useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                        {
                            this.localAddress = entry.AddressList[index];
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including an empty address list, is stored in
                    // eventSink.PendingError, which ends SetLocalHost's wait.
                    this.eventSink.PendingError = new TlsException(ex);
                }
                this.localResolveToken = null;
                LockSignal.W(this.SyncRoot);
            }
        }
        /// <summary>
        /// Chooses an address the same way as ResolveLocalHost and then applies the same mode-2
        /// family reconciliation as SetRemoteHost; the token is cleared by SetRemoteHost's finally,
        /// not here.
        /// </summary>
        private void ResolveRemoteHost(object token)
        {
            lock (this.SyncRoot)
            {
                if (!object.ReferenceEquals(token, this.remoteResolveToken))
                {
                    return;
                }
                try
                {
                    IPHostEntry entry = Dns.GetHostEntry(this.remoteHost);
                    this.remoteAddress = entry.AddressList[0];
                    for (int index = 0; index < entry.AddressList.Length; index++)
                    {
                        if (entry.AddressList[index].AddressFamily == (this.useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                        {
                            this.remoteAddress = entry.AddressList[index];
                            break;
                        }
                    }
                    if (this.ipVersion == 2)
                    {
                        this.useIPv6 = this.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
                        if (this.localAddress != null && this.localAddress.AddressFamily != this.remoteAddress.AddressFamily)
                        {
                            this.localAddress = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.eventSink.PendingError = new TlsException(ex);
                }
                LockSignal.W(this.SyncRoot);
            }
        }
        /// <summary>
        /// Completes a receive on the thread pool. It first applies the culture names from
        /// eventSink to this thread, ignoring errors, and then commits the byte count.
        /// </summary>
        private void ReceiveCallback(IAsyncResult result)
        {
            lock (this.SyncRoot)
            {
                try
                {
                    if (!StringUtil.fY(this.eventSink.GetThreadUICulture()))
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(this.eventSink.GetThreadUICulture());
                    }
                    if (!StringUtil.fY(this.eventSink.GetThreadCulture()))
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(this.eventSink.GetThreadCulture());
                    }
                }
                catch
                {
                }
                // Drops completions from a socket that has since been reset or replaced, because
                // the async state is the socket that started the receive.
                if (!object.ReferenceEquals(result.AsyncState, this.activeSocket))
                {
                    return;
                }
                int received = 0;
                try
                {
                    received = this.activeSocket.EndReceive(result);
                }
                catch (Exception ex)
                {
                    // With GetKeepAlive2() true, codes 995, 10052, 10053 and 10054 are ignored
                    // when no send is in progress, so the count stays 0 without recording an
                    // error.
                    if (this.GetKeepAlive2() && ex is SocketException)
                    {
                        switch (TlsException.x(ex))
                        {
                            case 995:
                            case 10052:
                            case 10053:
                            case 10054:
                                if (!this.flushed)
                                {
                                    ex = null;
                                }
                                break;
                        }
                    }
                    if (ex != null)
                    {
                        this.pendingError = new TlsException(ex);
                    }
                }
                // Runs for every completion from the current socket, including a count of 0 after
                // an error.
                this.CommitWrite(received);
            }
        }
        /// <summary>
        /// Polls writability on the thread pool for a sender that hit the would-block case; it
        /// gives up silently once the socket is reset or replaced, and poll errors only lead to
        /// another pass.
        /// </summary>
        private void WaitWritable(object argument)
        {
            lock (this.SyncRoot)
            {
                SendState state = (SendState)argument;
                object target = state.Socket;
                while (!this.wouldBlock)
                {
                    if (this.activeSocket != null && object.ReferenceEquals(target, this.activeSocket))
                    {
                        try
                        {
                            // Each pass polls for up to 1000 microseconds, then calls LockSignal.y
                            // with SyncRoot and 10, and adds WaitIdle(1) when no blocking sender
                            // is waiting.
                            this.wouldBlock = this.activeSocket.Poll(1000, SelectMode.SelectWrite);
                            LockSignal.y(this.SyncRoot, 10);
                            if (!state.Blocking)
                            {
                                this.eventSink.WaitIdle(1);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        continue;
                    }
                    return;
                }
                if (!object.ReferenceEquals(target, this.activeSocket))
                {
                    return;
                }
                // Sets the flag that the blocking OnWrite loop waits for; a non-blocking sender
                // instead gets OnFlush, since its OnWrite call already returned with error 135.
                this.wouldBlock = true;
                if (!state.Blocking)
                {
                    this.OnFlush();
                }
                LockSignal.W(this.SyncRoot);
            }
        }
        /// <summary>
        /// Finishes a connect attempt under the lock. Success applies the stored options, marks the
        /// link up and sets hasWritten and wouldBlock so that receiving can start and sends do not
        /// wait; failure resets and reports the pending error once.
        /// </summary>
        private void CompleteConnect(object target)
        {
            try
            {
                lock (this.SyncRoot)
                {
                    this.connecting = false;
                    if (this.activeSocket != null && this.activeSocket.Connected)
                    {
                        this.ApplySocketOptions();
                        this.linkState = 1;
                        this.hasWritten = (this.wouldBlock = true);
                        this.IsNonWindowsMono();
                        // If the socket changed while options were applied, it returns before
                        // ResumeReceive and before signalling.
                        if (!object.ReferenceEquals(target, this.activeSocket))
                        {
                            return;
                        }
                        this.ResumeReceive();
                    }
                    else
                    {
                        // The pending error is cleared after Fail, so the next attempt starts
                        // without it.
                        this.ResetConnection();
                        this.Fail(this.pendingError);
                        this.pendingError = null;
                    }
                    LockSignal.W(this.SyncRoot);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Carries the socket and the blocking mode from OnWrite to WaitWritable; Blocking is a
        /// plain field so that OnWrite can switch it to false after its own wait fails.
        /// </summary>
        private sealed class SendState
        {
            public object Socket;
            public bool Blocking;
            public SendState(object socket, bool blocking)
            {
                this.Socket = socket;
                this.Blocking = blocking;
            }
        }
    }
}
#pragma warning restore 109
