/*
 * Wraps a .NET datagram socket that can bind to a chosen local address, optionally connect to one
 * remote end point, send datagrams there and keep an asynchronous receive pending on the open
 * socket. Property setters mostly store values while inactive; SetActive(true) calls OpenSocket,
 * which creates or adopts the socket, binds it, applies the stored options through
 * ApplySocketOptions and posts the first receive through StartReceive. Host names go through
 * Dns.BeginGetHostEntry tagged with lookupId, and the callbacks apply results under the shared
 * lock. A send that would block clears readyToSend and queues WaitForWritable, which polls until
 * the socket is writable and then calls OnWritable. Subclasses receive data, writability and
 * errors through the overridable OnDataReceived, OnWritable and HandleError.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;


namespace RedshiftProvider {


// UDP socket client: sends and receives datagrams (RFC 768) on an IP network.
// UDP provides neither reliability nor ordered delivery like TCP.

// Features:
// 	- IPv6 support.
// 	- A SocketHandle option for working with a preconfigured socket.
// 	- Local host binding for multi-homed machines.
// 	- Broadcast datagrams.
// 	- Quality of Service through QOSFlags or QOSTrafficType.
// 	- Configurable incoming and outgoing buffer sizes.


	internal class UdpSocketClient : SocketClientBase {
	
		/// <summary>
		/// Receive length per datagram; OpenSocket allocates receiveBuffer with this many bytes,
		/// and SetMaxPacketSize refuses changes while active, so buffer and length stay in step.
		/// </summary>
		private int maxPacketSize = 4096;
		/// <summary>
		/// Replaced in OpenSocket by a buffer of maxPacketSize bytes; each datagram is copied out
		/// of it before the next receive reuses it.
		/// </summary>
		private byte[] receiveBuffer = new byte[4096];
		private string remoteHost = "";
		private int remotePort = 0;
		private string localHost = "";
		private int localPort = 0;
		private bool active = false;
		// UDP properties:
		private int inBufferSize = (Platform.B() < 6 ? 65536 : 0);
		/// <summary>
		/// Both buffer sizes start at 65536 when Platform.B() is below 6 and at 0 otherwise; only
		/// values above 2048 are ever pushed to the socket, so 0 keeps the system default.
		/// </summary>
		private int outBufferSize = (Platform.B() < 6 ? 65536 : 0);
		private bool receiveEnabled = true;
		/// <summary>
		/// When true, OpenSocket connects the socket to the remote end point after binding, and the
		/// remote host and port are then locked while active.
		/// </summary>
		private bool connectToRemote = false;
		// Socket options:
		private bool dontRoute = false;
		protected bool useIPv6 = false;
		/// <summary>
		/// 0 and 1 mirror UseIPv6 off and on; 2 lets each parsed or resolved local or remote
		/// address switch useIPv6 to that address's family.
		/// </summary>
		protected int ipVersionSetting = 0;  // Default is IPv4.
		// Internal state
		private bool readyToSend = false;
		/// <summary>
		/// Kept in 0..255 by SetTimeToLive; 0 is stored but not pushed to the socket.
		/// </summary>
		protected int timeToLive = 0;
		// extended properties
		private bool shareLocalPort = false;
		private bool dontFragment = false;
		protected int typeOfService = 0; // QOS 
		protected short qosTrafficType = 0; // QOS traffic type
		protected int reserveValue = 0;
		/// <summary>
		/// Released through SocketQos.ReleaseQosHandle in ReleaseHandles when it is non-zero.
		/// </summary>
		protected IntPtr nativeHandle = IntPtr.Zero;
		protected int lastStatus = 0;

		private AsyncCallback localHostCallback = null;
		private AsyncCallback remoteHostCallback = null;
		/// <summary>
		/// Built once in the constructor, so every asynchronous begin call passes the same delegate
		/// instance.
		/// </summary>
		private AsyncCallback receiveCallback = null;

		private WaitCallback writablePollCallback = null;

		/// <summary>
		/// Incremented by each SetLocalHost and SetRemoteHost and passed as the lookup's async
		/// state; a callback whose state no longer equals it is ignored. Example: a lookup starts
		/// with id 3, another host is set (id 4), so the late answer for 3 is discarded.
		/// </summary>
		private int lookupId = 0;
		// Internal state
		protected Socket socket = null;
		protected IPAddress localAddress = null;
		protected EndPoint localEndPoint = null;
		protected IPAddress remoteAddress = null;
		protected EndPoint remoteEndPoint = null;
		/// <summary>
		/// Reset by StartReceive to the Any address of the current family before each receive, then
		/// overwritten with the sender's end point when the receive completes.
		/// </summary>
		protected EndPoint receiveEndPoint = null;
		/// <summary>
		/// Set only when captureIPPacketInfo is on, from the packet information of the last
		/// datagram; read back through the DestinationAddress option.
		/// </summary>
		private IPAddress destinationAddress = null;
		/// <summary>
		/// AddressFamily.Unknown has the value -1, so GetAddressFamily treats it as not set and
		/// derives the family from useIPv6.
		/// </summary>
		private AddressFamily addressFamily = AddressFamily.Unknown;
		private bool captureIPPacketInfo = false;


		/// <summary>
		/// Each callback is wrapped once here and reused by every lookup, receive and writable
		/// poll.
		/// </summary>
		internal UdpSocketClient(object owner)
			: base(owner) {
			localHostCallback = new AsyncCallback(OnLocalHostResolved);
			remoteHostCallback = new AsyncCallback(OnRemoteHostResolved);
			receiveCallback = new AsyncCallback(OnReceive);

			writablePollCallback = new WaitCallback(WaitForWritable);
		}


		// Method to reset interface to original state.
		public virtual void Reset() {
		
			// Restores the field initialiser values, including a fresh 4096-byte receive buffer;
			// the socket reference is set to null here without calling CloseSocket.
			maxPacketSize = 4096;
			receiveBuffer = new byte[4096];
			remoteHost = "";
			remotePort = 0;
			localHost = "";
			localPort = 0;

			active = false;

			// UDP properties:
			inBufferSize = (Platform.B() < 6 ? 65536 : 0);
			outBufferSize = (Platform.B() < 6 ? 65536 : 0);
			receiveEnabled = true;
			connectToRemote = false;
			// Socket options:
			dontRoute = false;

			useIPv6 = false;
			// Internal state
			readyToSend = false;
			timeToLive = 0;
			// extended properties
			shareLocalPort = false;
			typeOfService = 0;
			qosTrafficType = 0; // QOS traffic type
			reserveValue = 0;
			nativeHandle = IntPtr.Zero;
			lastStatus = 0;
			// Internal state
			lookupId = 0;

			socket = null;

			localAddress = null;
			localEndPoint = null;
			remoteAddress = null;
			remoteEndPoint = null;

			receiveEndPoint = null;
			destinationAddress = null;

			addressFamily = AddressFamily.Unknown;

			captureIPPacketInfo = false;
		}
		
		
		public override void ReleaseHandles(bool disposing) {
		
			// The base handles go first; the QoS handle is released only when one was obtained.
			base.ReleaseHandles(disposing);
			if (nativeHandle != IntPtr.Zero) {
				SocketQos.ReleaseQosHandle(ref nativeHandle);
			}
		}
		
		
		/// <summary>
		/// Each branch handles one option name: in the query case it returns the current value as
		/// text, otherwise it applies the new value through the matching setter or field and
		/// returns an empty string. Names matched by no branch go to the base class.
		/// </summary>
		protected internal override string HandleOption(OptionReader option) {
		
			if (option.g("MaxPacketSize")) {
				if (option.e()) {
					return "" + GetMaxPacketSize();
				}
				SetMaxPacketSize(option.u());
				return "";
			}

			if (option.g("InBufferSize")) {
				if (option.e()) {
					return "" + GetInBufferSize();
				}
				SetInBufferSize(option.u());
				return "";
			}

			if (option.g("OutBufferSize")) {
				if (option.e()) {
					return "" + GetOutBufferSize();
				}
				SetOutBufferSize(option.u());
				return "";
			}

			if (option.g("AbsoluteTimeout")) {
				if (option.e()) {
					return "" + e();
				}
				f(option.a());
				return "";
			}

			if (option.g("TimeToLive")) {
				if (option.e()) {
					return "" + GetTimeToLive();
				}
				SetTimeToLive(option.u());
				return "";
			}

			if (option.g("QOSFlags")) {
				if (option.e()) {
					return "" + GetQosFlags();
				}
				SetQosFlags(option.u());
				return "";
			}

			// extended properties
			if (option.g("ShareLocalPort")) {
				if (option.e()) {
					return "" + GetShareLocalPort();
				}
				SetShareLocalPort(option.a());
				return "";
			}

			if (option.g("SocketHandle")) {
				if (option.e()) {
					return "" + GetSocket();
				}
				SetSocket(option.L());
				return "";
			}

			if (option.g("UseIPv6")) {
				if (option.e()) {
					return "" + useIPv6;
				}
				// The text 2 selects ipVersionSetting 2: useIPv6 starts true, but later address
				// parsing or lookups may switch it to match the address found.
				if (option.L().Trim().Equals("2")) {
					// for backwards-compatibility
					useIPv6 = true;
					ipVersionSetting = 2;
				} else {
					useIPv6 = option.a();
					ipVersionSetting = useIPv6 ? 1 : 0;
				}
				return "";
			}

			if (option.g("QOSTrafficType")) {
				if (option.e()) {
					return "" + qosTrafficType;
				}
				// Known names map to 0 through 5; any other text is read as a number and cast to
				// short.
				if (StringUtil2.im(option.L(), "BestEffort")) {
					qosTrafficType = 0;
				} else if (StringUtil2.im(option.L(), "Background")) {
					qosTrafficType = 1;
				} else if (StringUtil2.im(option.L(), "ExcellentEffort")) {
					qosTrafficType = 2;
				} else if (StringUtil2.im(option.L(), "AudioVideo")) {
					qosTrafficType = 3;
				} else if (StringUtil2.im(option.L(), "Voice")) {
					qosTrafficType = 4;
				} else if (StringUtil2.im(option.L(), "Control")) {
					qosTrafficType = 5;
				} else {
					qosTrafficType = (short)option.u();
				}
				return "";
			}

			if (option.g("CaptureIPPacketInfo")) {
				if (option.e()) {
					return (captureIPPacketInfo ? "True" : "False");
				}
				captureIPPacketInfo = option.a();
				return "";
			}

			if (option.g("DestinationAddress")) {
				if (option.e()) {
					return (destinationAddress == null ? "" : destinationAddress.ToString());
				}
				// The address is read-only, so a value given here is ignored.
				return "";
			}

			if (option.g("")) {
				if (option.e()) {
					return "" + reserveValue;
				}
				reserveValue = option.u();
				return "";
			}

			if (option.g("LocalHost")) {
				if (option.e()) {
					return GetLocalHost();
				}
				SetLocalHost(option.L());
				return "";
			}

			if (option.g("LocalPort")) {
				if (option.e()) {
					return "" + GetLocalPort();
				}
				SetLocalPort(option.u());
				return "";
			}

			if (option.g("AddressFamily")) {
				if (option.e()) {
					return "" + (int)addressFamily;
				}
				// Any integer is cast to AddressFamily; GetAddressFamily uses it as is whenever it
				// is 0 or above.
				addressFamily = (AddressFamily)option.u();
				return "";
			}

			if (option.g("DontFragment")) {
				if (option.e()) {
					return (dontFragment ? "True" : "False");
				}
				dontFragment = option.a();
				return "";
			}

			return base.HandleOption(option);
		}


		// SocketHandle value-added property
		// The client communicates via the given Socket object.
		// Also allows SetSocketOption calls on preconfigured socket.
		internal void SetSocket(object handle) {
			// An active socket is closed before the new one is stored. The object must be a Socket
			// or the cast throws; OpenSocket then adopts it and skips creating, binding and option
			// setup.
			lock (dyx) {
				if (active) {
					CloseSocket();
				}
				socket = (Socket)handle;
			}
		}



		internal object GetSocket() {
			return socket;
		}



		internal void SendBytes(byte[] data) {
		
			// data.Length is read before any check, so data must not be null here; an empty array
			// reaches SendTo, which returns without sending.
			SendTo(data, 0, data.Length);

		}



		// TTL value-added property - default TTL=0.
		// TTL = 0, local host only (delivered nonetheless by loopback)
		// TTL = 1, local subnet
		// TTL = 255, unrestricted in scope.
		internal virtual int GetTimeToLive() {

			if (active) {
				try {
					// While active the live value is read at the IPv6 or IP level according to the
					// socket's family; read failures leave the cached value, which is returned.
					timeToLive = (int)socket.GetSocketOption(socket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive); // TTL
				}catch {
				}
			}

			return timeToLive;
		}



		internal virtual void SetTimeToLive(int ttl) {
			
			// Example: 300 or -1 are stored as 255 and 64 stays 64. The socket call uses ttl
			// itself and is skipped for 0, so the system default then stays in force.
			timeToLive = (ttl >= 0 && ttl <= 255 ? ttl : 255);
			if (active && ttl != 0) {
				try {
					socket.SetSocketOption(socket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, ttl); // TTL
				}catch (Exception ex) {
					throw new UdpException(700, "Could not set TimetoLive: " + UdpException.P(ex));
				}
			}
		}



		// TypeOfService value-added property - default to normal packet priority
		internal int GetQosFlags() {
			// Same pattern as GetTimeToLive: live value when active, cached value on failure or
			// when inactive.
			if (active) {
				try {
					typeOfService = (int)socket.GetSocketOption(socket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService); // QOS
				}catch {
				}
			}
			return typeOfService;
		}



		internal void SetQosFlags(int flags) {
			
			// Stored before the socket call, so even when that call throws, ApplySocketOptions
			// tries this value again on the next open.
			typeOfService = flags;
			if (active) {
				try {
					socket.SetSocketOption(socket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, flags); // QOS
				}catch (Exception ex) {
					throw new UdpException(700, "Could not set QOSFlags: " + UdpException.P(ex));
				}
			}
		}



		// Overridden - synchronized
		internal override void Disconnect() {
			// Held under the same lock as SendTo and OnReceive, so closing never runs in the
			// middle of either.
			lock (dyx) {
				base.Disconnect();
		
				CloseSocket();
			}
		}
		
		
		/// <summary>
		/// active is assigned only after OpenSocket returns, so a failed open leaves the client
		/// inactive; turning off an inactive client is a no-op apart from the assignment.
		/// </summary>
		internal void SetActive(bool value) {
			lock (dyx) {
				if (value) {
					if (IsActive()) {
						throw new UdpException(104, "Control is already Active.");
					}
					OpenSocket();
				}else {
					if (IsActive()) {
						CloseSocket();
					}
				}
				active = value;
			}
		}
		

		internal virtual bool IsActive() {
			lock (dyx) {
				return active;
			}
		}



		// Initialize the Socket and set properties.
		protected virtual void ApplySocketOptions() {
		
			// Called by OpenSocket after Bind. Each option is attempted on its own; when setting
			// fails, the socket's actual value is read back into the field so later getters report
			// it, and a failing read is ignored.
			try {
				if (inBufferSize > 2048) {
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, inBufferSize);
				}

			}catch {
				// Get the actual value.
				try {
					inBufferSize = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer); // RCVBUF
				}catch {
				}
			}

			try {
				if (outBufferSize > 2048) {
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, outBufferSize);
				}

			}catch {
				// Get the actual value.
				try {
					outBufferSize = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer); // SNDBUF
				}catch {
				}
			}

			try {
				if (dontRoute) {
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, dontRoute);
				}

			}catch {
				// Get the actual value.
				try {
					dontRoute = (bool)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute); // DONTROUTE
				}catch {
				}
			}

			// Always try to set, even if == 0
			try {
				socket.SetSocketOption(socket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, typeOfService); // QOS
			}catch {
		
				// Get actual value.
				try {
					typeOfService = (int)socket.GetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService); // QOS
				}catch {
				}
			}

			// Always try to set, even if == 0
			try {
				SetTimeToLive(timeToLive); // TTL
			}catch {
		
				// Get actual value.
				timeToLive = GetTimeToLive();
			}

			// Always try to set.
			bool broadcast = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast) != 0;
			// Broadcast ends up on exactly when remoteAddress is the broadcast address and off
			// otherwise.
			if (broadcast != IsBroadcast()) {
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, (IsBroadcast() ? 1 : 0));
			}

		}



		protected virtual bool RequiresScopeId() {
			return false;
		}



		/// <summary>
		/// With a non-zero scope ID on the remote address, returns the local address from
		/// NetworkAddresses.R(true) with that same scope ID; example: a remote with scope 4 selects
		/// the local address whose ScopeId is 4. Otherwise returns the first address whose text
		/// starts with f and is neither loopback nor an ISATAP fe80::5efe address. Throws 118 when
		/// nothing matches.
		/// </summary>
		protected IPAddress FindLinkLocalAddress() {
		
			long scopeId = (remoteAddress == null ? 0L : remoteAddress.ScopeId);
			
			ArrayList addresses = NetworkAddresses.R(true);

			if (scopeId > 0L) {
				// Use the interface with the same non-zero link local scope ID as the remote host.
				for (int i = 0; i < addresses.Count; i++) {
					IPAddress address = (IPAddress)addresses[i];
					if (scopeId == address.ScopeId) {
						return address;
					}
				}
			}else {
				// Else find the first IPv6 link local address of an interface.
				for (int i = 0; i < addresses.Count; i++) {
					IPAddress address = (IPAddress)addresses[i];
					string text = address.ToString();
					if (!text.StartsWith("f")) {
						continue;
					}
					if (text.EndsWith("::1") || text.IndexOf("::1%") > -1) {
						continue; // Don't accept loop back.
					}
					if (text.StartsWith("fe80::5efe")) {
						continue; // IPv6 ISATAP
					}
					return address;
				}
			}

			throw new UdpException(118, "Could not find a valid IPv6 link local address.");
		}



		protected virtual bool SupportsReceive() {
			return true;
		}
		
		
		
		protected bool IsBroadcast() {
			// A reference comparison: true after SetRemoteHost stores IPAddress.Broadcast for the
			// text 255.255.255.255.
			return remoteAddress == IPAddress.Broadcast;
		}



		protected virtual void ValidateRemoteEndPoint() {
			if (remoteEndPoint == null) {
				if (remoteAddress == null) {
					throw new UdpException(102, "The RemoteHost address is invalid.");
				}

				if (remotePort == 0) {
					throw new UdpException(116, "RemotePort can't be zero. Please specify a valid service port number.");
				}

				remoteEndPoint = new IPEndPoint(remoteAddress, remotePort);
			}
		}



		/// <summary>
		/// The empty name for IPv6 makes SetLocalHost return with localAddress null, so OpenSocket
		/// falls back to IPv6Any or a link-local address.
		/// </summary>
		protected virtual string GetLocalHostName() {
			if (useIPv6) {
				// Empty, binds to all IPv6 addresses.
				return "";
			}
			return Dns.GetHostName();
		}



		// Address family: the configured one, or auto-detected from UseIPv6.
		protected virtual AddressFamily GetAddressFamily() {
			// Example: Unknown (-1) with useIPv6 true gives InterNetworkV6; an explicit
			// InterNetwork (2) is returned even when useIPv6 is true.
			if ((int)addressFamily >= 0) {
				return addressFamily;
			}
			return useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
		}


		protected virtual SocketType GetSocketType() {
			return SocketType.Dgram;
		}



		protected virtual ProtocolType GetProtocolType() {
			return ProtocolType.Udp;
		}


		/// <summary>
		/// A null socket is created, bound and configured here; an adopted socket only has its end
		/// points read. Either way it becomes non-blocking, gets a new buffer and a posted receive.
		/// </summary>
		protected virtual void OpenSocket() {
			try {
				if (socket == null) {
					socket = new Socket(GetAddressFamily(), GetSocketType(), GetProtocolType());

					if (shareLocalPort) {
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
					}

					if (dontFragment) {
						socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DontFragment, 1); // Can't work for IPv6
					}

					// These SetLocalHost calls run before SetActive marks the client active, so
					// its active check passes. A loopback remote host gets a loopback local
					// address so both ends share an interface.
					if (localAddress == null && localHost.Length == 0) {
						if (remoteHost.Equals("127.0.0.1") || remoteHost.Equals("localhost")) {
					
							SetLocalHost("127.0.0.1");
						}else if (useIPv6 && (remoteHost.Equals("::1") || remoteHost.Equals("0:0:0:0:0:0:0:1"))) { // IPv6 loop back
						
							SetLocalHost("::1");
						}else {
							SetLocalHost(GetLocalHostName());
						}
					}

					// Still null when no address was given or found, for example the empty IPv6
					// host name; the wildcard address, or a link-local one when a subclass
					// requires a scope ID, is used.
					if (localAddress == null) {
						// use local host of Control if unspecified
						if (useIPv6) {
							if (RequiresScopeId()) {
								localAddress = FindLinkLocalAddress();
							}else {
								localAddress = IPAddress.IPv6Any;
							}
						}else {
							localAddress = IPAddress.Any;
						}
					}
				
					// A localPort of 0 lets the system choose a port; GetLocalPort reports the
					// chosen one while active.
					localEndPoint = new IPEndPoint(localAddress, localPort);
					socket.Bind(localEndPoint);
			
					// Initialize the Socket.
					ApplySocketOptions();

					if (connectToRemote) {
						// Connect to a pre-defined host and port (always blocking).
						ValidateRemoteEndPoint();
						socket.Connect(remoteEndPoint);
					}

				}else {
					localEndPoint = socket.LocalEndPoint;
					remoteEndPoint = socket.RemoteEndPoint;
				}

				// Non-blocking mode is what lets SendTo see the would-block error and hand off to
				// WaitForWritable.
				socket.Blocking = false;
		
				receiveEndPoint = null;
			
				// Sized before the first receive, since StartReceive asks for maxPacketSize bytes
				// into this buffer.
				receiveBuffer = new byte[maxPacketSize];
			
				// Start first receive.
				StartReceive();
			
				readyToSend = true;
		
			}catch (Exception ex) {
				// Any failure closes the socket and resets readyToSend before the wrapped error
				// reaches SetActive.
				CloseSocket();
				throw new UdpException(ex);
			}
		}


		/// <summary>
		/// Shutdown and Close errors are ignored. Setting socket to null makes pending receive
		/// completions and writable polls, which compare their state with the current socket, stop.
		/// </summary>
		protected virtual void CloseSocket() {
			if (socket != null) {
				try {
					socket.Shutdown(SocketShutdown.Both);
				}catch {
				}
				try {
					socket.Close();
				}catch {
				}
			}
			socket = null;
			readyToSend = false;
		}

	
		// Usually just as a client.
		internal void SetConnectToRemote(bool value) {	
			// Checked under the lock because OpenSocket reads the flag only when it creates a
			// socket.
			lock (dyx) {
				if (active) {
					throw new UdpException(117, "Cannot change the property while control is Active.");
				}
				connectToRemote = value;
			}
		}



		internal bool GetConnectToRemote() {
			return connectToRemote;
		}



		/// <summary>
		/// No range check is made here; the value sizes the buffer at the next open.
		/// </summary>
		internal void SetMaxPacketSize(int size) {
			lock (dyx) {
				// Cannot be changed while the port is active.
				if (active) {
					throw new UdpException(112, "Cannot change the MaxPacketSize while control is Active.");
				}
				maxPacketSize = size;
			}
		}



		internal int GetMaxPacketSize() {
			return maxPacketSize;
		}


		// Sends the given buffer on the UDP port.
		internal virtual void SendTo(byte[] buffer, int offset, int count) {
		
			// A null buffer or zero count returns silently, before the lock and the state checks.
			if (buffer == null || count == 0) {
				return;
			}

			lock (dyx) {
				if (!readyToSend) {
					throw new UdpException(135, "Operation would block.");
				}

				// Cannot use before active
				if (!active) {
					throw new UdpException(109, "Control must be Active for this operation.");
				}

				try {
					// Cleared for the duration of the send; on a would-block it stays cleared, so
					// further sends throw 135 until WaitForWritable sets it again.
					readyToSend = false;
					ValidateRemoteEndPoint();

					socket.SendTo(buffer, offset, count, SocketFlags.None, remoteEndPoint);
					y(count);

					readyToSend = true;
			
				}catch (Exception ex) {
					if (ex is SocketException && UdpException.d(ex) == 10035) { // WSAEWOULDBLOCK
						// Poll on a worker thread until the socket is writable, then signal that more data can be sent.
						ThreadPool.QueueUserWorkItem(writablePollCallback, socket);
	
						throw new UdpException(135, "Operation would block.");
					}
	
					// Other errors restore readiness before rethrowing, so the next send can be
					// tried at once.
					readyToSend = true;
	
					throw new UdpException(ex);
				}
			}
		}



		/// <summary>
		/// state is the socket the send used; if the socket was closed or replaced since, the poll
		/// stops. Each Poll waits up to 10 ms, and once writable the lock is taken, readiness
		/// restored and OnWritable called with its exceptions ignored.
		/// </summary>
		private void WaitForWritable(object state) {
			if (socket == null || state != (object)socket) {
				return;
			}

			while (!readyToSend && state == (object)socket) {
				try {
					readyToSend = socket.Poll(10000, SelectMode.SelectWrite); // microseconds
					
					AJ(1);
				}catch (Exception) {
				}
			}

			lock (dyx) {
				if (state != (object)socket) {
					return;
				}

				readyToSend = true;
			
				try {
					OnWritable();
				}catch {
				}
			
				SyncHelper.R(dyx);
			}
		}
		

		internal virtual void SendNonEmpty(byte[] data) {
			// Unlike SendBytes, null and empty arrays are skipped here.
			if (data != null && data.Length != 0) {
				SendTo(data, 0, data.Length);
			}
		}



		public bool GetShareLocalPort() {
			return shareLocalPort;
		}



		/// <summary>
		/// Takes no lock and is allowed while active; OpenSocket reads it only when it creates a
		/// socket, so a change applies from the next open.
		/// </summary>
		public void SetShareLocalPort(bool value) {
			shareLocalPort = value;
		}



		/// <summary>
		/// While active, sizes above 2048 go straight to the socket and a failure throws 700
		/// without updating the field; while inactive the value waits for ApplySocketOptions.
		/// </summary>
		internal void SetInBufferSize(int size) {
			lock (dyx) {
				if (active) {
					try {
						if (size > 2048) {
							socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
						}
					
					}catch (Exception ex) {
						throw new UdpException(700, "Could not set InBufferSize: " + UdpException.P(ex));
					}
				}
				inBufferSize = size;
			}
		}



		internal int GetInBufferSize() {
			return inBufferSize;
		}



		internal void SetOutBufferSize(int size) {
			lock (dyx) {
				if (active) {
					try {
						if (size > 2048) {
							socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, size);
						}

					}catch (Exception ex) {
						throw new UdpException(700, "Could not set OutBufferSize: " + UdpException.P(ex));
					}
				}
				outBufferSize = size;
			}
		}



		internal int GetOutBufferSize() {
			return outBufferSize;
		}



		// Resolves the host name and waits for the lookup to complete.
		internal void SetLocalHost(string host) {
			// Null or empty text clears the local address; an IP literal is parsed directly; any
			// other name starts an asynchronous lookup and loops until the callback sets
			// localAddress or records an error in dyv.
			lock (dyx) {
				if (active) {
					throw new UdpException(107, "Cannot change the LocalHost while control is Active.");
				}
			
				// Invalidate outstanding lookups.
				lookupId++;
		
				localAddress = null;
				localEndPoint = null;
				localHost = (host != null ? host : "");
				if (localHost.Length == 0) {
					return;
				}
			
				// Example: ::1 parses as IPv6, and with ipVersionSetting 2 this sets useIPv6 true.
				if (IPAddress.TryParse(host, out localAddress)) {
					if (ipVersionSetting == 2) {
						useIPv6 = localAddress.AddressFamily == AddressFamily.InterNetworkV6;
					}
					return;
				}
			
				o();
				dyv = null;
				
				Dns.BeginGetHostEntry(localHost, localHostCallback, lookupId);
		
				while (localAddress == null && dyv == null) {
					AJ(100); // Interruptible.
				}
			}
		}



		/// <summary>
		/// Takes the first address of the family wanted by useIPv6, else keeps the first address of
		/// any family, and replaces localHost with its text. Failures are stored in dyv, which ends
		/// the wait in SetLocalHost.
		/// </summary>
		internal void OnLocalHostResolved(IAsyncResult result) {
			lock (dyx) {
				// Discard results of outdated lookups.
				if (!lookupId.Equals(result.AsyncState)) {
					return;
				}
		
				try {
					IPHostEntry entry = Dns.EndGetHostEntry(result);
					localAddress = entry.AddressList[0];

					AddressFamily wanted = (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
					for (int i = 0; i < entry.AddressList.Length; i++) {
						if (entry.AddressList[i].AddressFamily == wanted) {
							localAddress = entry.AddressList[i];
							break;
						}
					}
				
					if (ipVersionSetting == 2) {
						useIPv6 = localAddress.AddressFamily == AddressFamily.InterNetworkV6;
					}

					localHost = localAddress.ToString();
				}catch (Exception ex) {
					dyv = new UdpException(ex);
				}
		
				SyncHelper.R(dyx);
			}
		}

		
		/// <summary>
		/// While active this reports the bound address; otherwise it returns GetLocalHostName, not
		/// the stored localHost.
		/// </summary>
		internal string GetLocalHost() {
			lock (dyx) {
				if (active && socket != null) {
					return ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
				}
				return GetLocalHostName();
			}
		}



		/// <summary>
		/// Clearing localEndPoint makes the next open rebuild it with the new port.
		/// </summary>
		internal void SetLocalPort(int port) {
			lock (dyx) {
				if (active) {
					throw new UdpException(106, "Cannot change the LocalPort at this time. A connection is in progress.");
				}
		
				localEndPoint = null;
				localPort = port;
			}
		}



		/// <summary>
		/// Reads the bound port while active, which shows the system-chosen port when 0 was set.
		/// </summary>
		internal int GetLocalPort() {
			lock (dyx) {
				if (active) {
					return ((IPEndPoint)socket.LocalEndPoint).Port;
				}
				return localPort;
			}
		}



		// Resolves the host name and waits for the lookup to complete.
		public virtual void SetRemoteHost(string host) {
			lock (dyx) {
				if (active && connectToRemote) {
					throw new UdpException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
				}
			
				// Invalidate outstanding lookups.
				lookupId++;

				remoteAddress = null;
				remoteEndPoint = null;

				remoteHost = (host != null ? host : "");
				if (remoteHost.Length == 0) {
					return;
				}
			
				// Turn off broadcast, if on.
				int broadcast;
				if (socket != null) {
					broadcast = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast); // SO_BROADCAST
					if (broadcast != 0) {
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 0);
					}
				}
			
				if (host.Equals("255.255.255.255")) {
					remoteAddress = IPAddress.Broadcast;
					// Turn on broadcast.
					if (socket != null) {
						broadcast = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast); // SO_BROADCAST
						if (broadcast != 1) {
							socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
						}
					}
					return;
				}

				if (IPAddress.TryParse(remoteHost, out remoteAddress)) {
					if (ipVersionSetting == 2) {
						useIPv6 = remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
			
						// A local address of the other family cannot be bound alongside this
						// remote, so it is cleared and OpenSocket picks one again.
						if (localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily) {
							localAddress = null; // Reset it.
						}
					}
					return;
				}
				
				dyv = null;
		
				Dns.BeginGetHostEntry(remoteHost, remoteHostCallback, lookupId);
			
				while (remoteAddress == null && dyv == null) {
					AJ(100); // Interruptible.
				}
			}
		}



		/// <summary>
		/// Unlike the local lookup, there is no fallback to another family: with no address of the
		/// wanted family, error 102 is stored in dyv.
		/// </summary>
		internal void OnRemoteHostResolved(IAsyncResult result) {
			lock (dyx) {
				// Discard results of outdated lookups.
				if (!lookupId.Equals(result.AsyncState)) {
					return;
				}
				
				try {
					IPHostEntry entry = Dns.EndGetHostEntry(result);

					AddressFamily wanted = (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
					for (int i = 0; i < entry.AddressList.Length; i++) {
						if (entry.AddressList[i].AddressFamily == wanted) {
							remoteAddress = entry.AddressList[i];
							break;
						}
					}
					
					if (ipVersionSetting == 2 && remoteAddress != null) {
						useIPv6 = remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
						if (localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily) {
							localAddress = null; // Reset it.
						}
					}

					if (remoteAddress == null) {
						throw new UdpException(102, (useIPv6 ? "IPv6 address" : "Address") + " not found for specified host.");
					}
			
					remoteHost = remoteAddress.ToString();

				}catch (Exception ex) {
					dyv = new UdpException(ex);
				}
		
				SyncHelper.R(dyx);
			}
		}



		internal string GetRemoteHost() {
			return remoteHost;
		}



		/// <summary>
		/// Clearing remoteEndPoint makes the next send rebuild it with the new port.
		/// </summary>
		internal void SetRemotePort(int port) {
			lock (dyx) {
				if (active && connectToRemote) {
					throw new UdpException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
				}
		
				remoteEndPoint = null;
				remotePort = port;
			}
		}



		internal int GetRemotePort() {
			return remotePort;
		}


		/// <summary>
		/// Changing the flag under the lock and signalling lets OnReceive, which holds a datagram
		/// while receiving is disabled, recheck it.
		/// </summary>
		public virtual void SetReceiveEnabled(bool value) {
			lock (dyx) {
				receiveEnabled = value;
				
				SyncHelper.R(dyx); // Wake up a waiting receive.
			}
		}



		public virtual bool IsReceiveEnabled() {
			return receiveEnabled;
		}


		/// <summary>
		/// Retries until a receive is posted or the socket is gone; each failure goes to
		/// HandleError and the loop tries again immediately. The socket is passed as state so later
		/// completions can tell if it was replaced.
		/// </summary>
		internal void StartReceive() {
			bool started = false;
			while (socket != null && !started) {
				try {
					if (useIPv6) {
						receiveEndPoint = new IPEndPoint(IPAddress.IPv6Any, 0);
					}else {
						receiveEndPoint = new IPEndPoint(IPAddress.Any, 0);
					}

					if (captureIPPacketInfo) {
						socket.BeginReceiveMessageFrom(receiveBuffer, 0, maxPacketSize, SocketFlags.None, ref receiveEndPoint, receiveCallback, socket);
					}else {
						socket.BeginReceiveFrom(receiveBuffer, 0, maxPacketSize, SocketFlags.None, ref receiveEndPoint, receiveCallback, socket);
					}
					
					started = true;
				}catch (Exception ex) {
					UdpException error = new UdpException(ex);
					HandleError(error.g(), error.B());
				}
			}
		}
		
		
		
		/// <summary>
		/// Completions for a closed or replaced socket are dropped. Otherwise the datagram is read,
		/// held while receiving is disabled, copied into an array of its exact length and handed to
		/// OnDataReceived; then a new receive is posted.
		/// </summary>
		private void OnReceive(IAsyncResult result) {
			lock (dyx) {
				if (result.AsyncState != (object)socket) {
					return;
				}
			
				try {
					int count;
				
					if (captureIPPacketInfo) {
						SocketFlags flags = SocketFlags.None;
						IPPacketInformation packetInfo;
						count = socket.EndReceiveMessageFrom(result, ref flags, ref receiveEndPoint, out packetInfo);
						destinationAddress = packetInfo.Address;
					}else {
						count = socket.EndReceiveFrom(result, ref receiveEndPoint);
					}
					
					// Hold the datagram while receiving is disabled.
					while (!receiveEnabled) {
						// Waits in 100 ms steps and rechecks the socket, so closing the client
						// while receiving is disabled ends the hold.
						SyncHelper.j(dyx, 100);
				
						if (result.AsyncState != (object)socket) {
							return;
						}
					}
				
					byte[] data = new byte[count];
					Array.Copy(receiveBuffer, 0, data, 0, count);
			
					y(count);
			
					IPEndPoint sender = (IPEndPoint)receiveEndPoint;

					OnDataReceived(data, sender.Address.ToString(), sender.Port);
			
					if (result.AsyncState != (object)socket) {
						return;
					}
				}catch (Exception ex) {
					SocketException socketError = ex as SocketException;
					if (socketError != null) {
						int code = socketError.ErrorCode;

						switch (code)
						{
							// These two codes are ignored silently; 10054 gets a specific message
							// and any other socket error a generic one. Non-socket exceptions are
							// not reported.
							case 10035:
							case 10038:
								break;
							case 10054:
								ReportError(code, "Destination unreachable (service unavailable?).");
								break;
							default:
								ReportError(code, "Winsock error in recv(): " + ex.Message);
								break;
						}
					}
				}
				StartReceive();
			}
		}
		
		
		
		public virtual void ReportError(int code, string message) {
			// Goes to HandleError, which ignores errors unless a subclass overrides it.
			HandleError(code, message);
		}



		// Unlike TCP, UDP's off-event data never interrupts data flow.
		public virtual void OnDataReceived(byte[] data, string host, int port) {
		}
		
		
		
		/// <summary>
		/// Called by WaitForWritable once a blocked socket can send again; empty unless overridden.
		/// </summary>
		public virtual void OnWritable() {
		}

		
		/// <summary>
		/// Empty by default, so receive and send errors passed here are dropped unless a subclass
		/// handles them.
		/// </summary>
		public override void HandleError(int code, string message) {
		}
	}
}
