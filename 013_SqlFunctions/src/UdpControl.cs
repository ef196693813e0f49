/*
 * Wraps a UDP socket behind a property-style interface: settings are stored in fields while
 * inactive and pushed to the live socket when active, with ApplyConfig routing named settings to
 * the matching getter or setter. SetSynchronizeEvents(true) calls Open, which creates or adopts
 * the socket, binds it, applies options and starts an asynchronous receive loop in which
 * OnReceiveComplete hands each datagram to OnDataReceived and re-arms BeginReceive. Host names
 * resolve asynchronously, and the setter waits for the callback; resolveRequestId and the socket
 * passed as async state let callbacks from a replaced request or socket be ignored. Shared state
 * is guarded by SyncRoot.
 */
using System;
using System.Collections;
using System.Timers;
using System.Net;
using System.Net.Sockets;
using System.Transactions;
using System.Security;
using System.Threading;
using Microsoft.Win32; 

namespace SqlFunctions
{
	/// <summary>
	/// State is kept in fields so it survives while no socket exists; Open reads these fields, and
	/// most setters either refuse to run while active or apply the new value to the live socket as
	/// well.
	/// </summary>
	internal class UdpControl : InteractiveSession
	{
	#region Constants & Properties
		/// <summary>
		/// Maximum datagram size in bytes; Open allocates receiveBuffer at this size, so a change
		/// only takes effect at the next Open.
		/// </summary>
		private int maxPacketSize = 4096;
		private byte[] receiveBuffer = new byte[4096];
		private string remoteHost = "";
		private int remotePort = 0;
		private string localHost = "";
		private int localPort = 0;
		private bool active = false;
		/// <summary>
		/// 64 KB when PlatformInfo.c() is below 6, otherwise 0; ApplySocketOptions only applies
		/// buffer sizes above 2048, so 0 leaves the socket default in place.
		/// </summary>
		private int inBufferSize = PlatformInfo.c() < 6 ? 64*1024 : 0;
		private int outBufferSize = PlatformInfo.c() < 6 ? 64*1024 : 0;
		private bool receiveEnabled = true;
		private bool connectOnOpen = false;
		private bool dontRoute = false;
		protected bool UseIPv6 = false;
		/// <summary>
		/// 0 or 1 mirror UseIPv6; 2, set from the "UseIPv6" setting value "2", makes UseIPv6 follow
		/// the family of each parsed or resolved address.
		/// </summary>
		protected int ipv6Mode = 0;
		/// <summary>
		/// Gate for SendBytes: false while a send is in progress, after a would-block failure until
		/// WaitUntilWritable sees the socket writable, and after Close.
		/// </summary>
		private bool readyToSend = false;
		protected int TimeToLive = 0;
		private bool shareLocalPort = false;
		private bool dontFragment = false;

		protected int typeOfService = 0;
		protected short qosTrafficType = 0;
		protected int interfaceIndex = 0;

		/// <summary>
		/// Only released in DisposeManaged, and only when nonzero.
		/// </summary>
		protected IntPtr socketHandle = IntPtr.Zero;
		protected int lastErrorCode = 0;

		private AsyncCallback localHostCallback = null;
		private AsyncCallback remoteHostCallback = null;
		private AsyncCallback receiveCallback = null;
		private WaitCallback writableCallback = null;
		/// <summary>
		/// Incremented by SetLocalHost and SetRemoteHost and passed as the DNS async state, so a
		/// callback whose state no longer equals it belongs to an outdated request and is dropped.
		/// </summary>
		private int resolveRequestId = 0;

		protected System.Net.Sockets.Socket Socket = null;
		protected IPAddress localAddress = null;
		protected EndPoint localEndPoint = null;
		protected IPAddress remoteAddress = null;
		protected EndPoint remoteEndPoint = null;
		protected EndPoint receiveEndPoint = null;
		/// <summary>
		/// Filled from the packet information of the last datagram when captureIPPacketInfo is on.
		/// </summary>
		private IPAddress destinationAddress = null;
		/// <summary>
		/// Unknown has the value -1, so GetAddressFamily falls back to the UseIPv6 choice until a
		/// non-negative family is configured.
		/// </summary>
		private System.Net.Sockets.AddressFamily addressFamily = System.Net.Sockets.AddressFamily.Unknown;

		private bool captureIPPacketInfo = false;
		private IntPtr reservedHandle = IntPtr.Zero;
		private int reservedValue = 0;
	#endregion
	#region Initialization. & Termination. & Util.
		/// <summary>
		/// The delegates are built once here, so every asynchronous begin call reuses the same
		/// instances.
		/// </summary>
		internal UdpControl(System.Object owner) : base(owner)
		{
			localHostCallback = new AsyncCallback(OnLocalHostResolved);
			remoteHostCallback = new AsyncCallback(OnRemoteHostResolved);
			receiveCallback = new AsyncCallback(OnReceiveComplete);
			writableCallback = new WaitCallback(WaitUntilWritable);
		}

		/// <summary>
		/// Restores the field defaults. Socket is only set to null here and is not closed, and
		/// ipv6Mode and dontFragment keep their current values.
		/// </summary>
		public virtual void Reset()
		{
			maxPacketSize = 8*512;
			receiveBuffer = new byte[8*512];
			remoteHost = "";
			remotePort = 0;
			localHost = "";
			localPort = 0;
			active = false;
			inBufferSize = PlatformInfo.c() < 6 ? 64*1024 : 0;
			outBufferSize = PlatformInfo.c() < 6 ? 64*1024 : 0;
			receiveEnabled = true;
			connectOnOpen = false;
			dontRoute = false;
			UseIPv6 = false;
			readyToSend = false;
			TimeToLive = 0;
			shareLocalPort = false;
			typeOfService = 0;
			qosTrafficType = 0;
			interfaceIndex = 0;
			socketHandle = IntPtr.Zero;
			lastErrorCode = 0;
			resolveRequestId = 0;
			Socket = null;
			localAddress = null;
			localEndPoint = null;
			remoteAddress = null;
			remoteEndPoint = null;
			receiveEndPoint = null;
			destinationAddress = null;
			addressFamily = AddressFamily.Unknown;
			captureIPPacketInfo = false;
		}

		/// <summary>
		/// Runs the base cleanup first, then releases the handle when one is held.
		/// </summary>
		public override void DisposeManaged(bool disposing)
		{
			base.DisposeManaged(disposing);
			if (socketHandle != IntPtr.Zero)
			{
				QosHelper.CloseQosHandle(ref socketHandle);
			}
		}
	#endregion
	#region SocketProperties
		/// <summary>
		/// Each recognized setting name has two branches: when config.Q() is true the current value
		/// is returned as a string, otherwise the value is applied and an empty string is returned.
		/// Names not listed here are passed on to the base class.
		/// </summary>
		protected internal override string ApplyConfig(ConfigReader config)
		{
			string result;
			if (config.c("MaxPacketSize"))
			{
				if (config.Q())
				{
					result = "" + GetPacketSize();
				}
				else
				{
					SetPacketSize(config.e());
					result = "";
				}
			}
			else if (config.c("InBufferSize"))
			{
				if (config.Q())
				{
					result = "" + GetInBufferSize();
				}
				else
				{
					SetInBufferSize(config.e());
					result = "";
				}
			}
			else if (config.c("OutBufferSize"))
			{
				if (config.Q())
				{
					result = "" + GetOutBufferSize();
				}
				else
				{
					SetOutBufferSize(config.e());
					result = "";
				}
			}
			else if (config.c("AbsoluteTimeout"))
			{
				if (config.Q())
				{
					result = "" + base.GetKeySize();
				}
				else
				{
					SetAbsoluteTimeout(config.c());
					result = "";
				}
			}
			else if (config.c("TimeToLive"))
			{
				if (config.Q())
				{
					result = "" + UpdateDeadline();
				}
				else
				{
					UpdateTimeoutState(config.e());
					result = "";
				}
			}
			else if (config.c("QOSFlags"))
			{
				if (config.Q())
				{
					result = "" + ResetTimeout();
				}
				else
				{
					SetQosFlags(config.e());
					result = "";
				}
			}
			else if (config.c("ShareLocalPort"))
			{
				if (config.Q())
				{
					result = "" + GetShareLocalPort();
				}
				else
				{
					SetShareLocalPort(config.c());
					result = "";
				}
			}
			else if (config.c("SocketHandle"))
			{
				if (config.Q())
				{
					result = "" + GetKeySize();
				}
				else
				{
					SetSocket(config.O());
					result = "";
				}
			}
			else if (config.c("UseIPv6"))
			{
				if (config.Q())
				{
					result = "" + UseIPv6;
				}
				else
				{
					// The literal "2" selects mode 2; any other value is read as a boolean and
					// sets mode 1 or 0 to match.
					if (config.O().Trim().Equals("" + 2))
					{
						UseIPv6 = true;
						ipv6Mode = 2;
					}
					else
					{
						UseIPv6 = config.c();
						if (UseIPv6)
						{
							ipv6Mode = 1;
						}
						else
						{
							ipv6Mode = 0;
						}
					}
					result = "";
				}
			}
			else if (config.c("QOSTrafficType"))
			{
				if (config.Q())
				{
					result = "" + qosTrafficType;
				}
				else
				{
					// Named traffic types map to 0 through 5 in the order listed; a value that
					// none of the StringUtil.MF checks match is read as a number and cast to
					// short.
					if (StringUtil.MF(config.O(), "BestEffort"))
					{
						qosTrafficType = (short)0;
					}
					else if (StringUtil.MF(config.O(), "Background"))
					{
						qosTrafficType = (short)1;
					}
					else if (StringUtil.MF(config.O(), "ExcellentEffort"))
					{
						qosTrafficType = (short)2;
					}
					else if (StringUtil.MF(config.O(), "AudioVideo"))
					{
						qosTrafficType = (short)3;
					}
					else if (StringUtil.MF(config.O(), "Voice"))
					{
						qosTrafficType = (short)4;
					}
					else if (StringUtil.MF(config.O(), "Control"))
					{
						qosTrafficType = (short)5;
					}
					else
					{
						qosTrafficType = (short)config.e();
					}
					result = "";
				}
			}
			else if (config.c("CaptureIPPacketInfo"))
			{
				if (config.Q())
				{
					result = (captureIPPacketInfo) ? "True" : "False";
				}
				else
				{
					captureIPPacketInfo = config.c();
					result = "";
				}
			}
			else if (config.c("DestinationAddress"))
			{
				if (config.Q())
				{
					result = (destinationAddress == null) ? "" : destinationAddress.ToString();
				}
				else
				{
					result = "";
				}
			}
			else if (config.c("DontRoute"))
			{
				if (config.Q())
				{
					result = "" + interfaceIndex;
				}
				else
				{
					interfaceIndex = config.e();
					result = "";
				}
			}
			else if (config.c("LocalHost"))
			{
				if (config.Q())
				{
					result = "" + GetLocalAddressString();
				}
				else
				{
					SetLocalHost(config.O());
					result = "";
				}
			}
			else if (config.c("LocalPort"))
			{
				if (config.Q())
				{
					result = "" + GetLocalPort();
				}
				else
				{
					SetLocalPort(config.e());
					result = "";
				}
			}
			else if (config.c("AddressFamily"))
			{
				if (config.Q())
				{
					result = "" + ((int)addressFamily);
				}
				else
				{
					addressFamily = (System.Net.Sockets.AddressFamily)config.e();
					result = "";
				}
			}
			else if (config.c("DontFragment"))
			{
				if (config.Q())
				{
					result = (dontFragment) ? "True" : "False";
				}
				else
				{
					dontFragment = config.c();
					result = "";
				}
			}
			else
			{
				result = base.ApplyConfig(config);
			}
			return result;
		}
	
		/// <summary>
		/// Closes the current socket when active before adopting the supplied one. The active flag
		/// is not changed here; a later Open sees a non-null Socket and takes its local and remote
		/// endpoints from it.
		/// </summary>
		internal void SetSocket(System.Object socket) 
		{
			bool lockTaken = false;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (active)
				{
					Close();
				}
				Socket = (System.Net.Sockets.Socket)socket;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		
		/// <summary>
		/// Returns the current Socket object, or null when none is open.
		/// </summary>
		internal System.Object GetKeySize()
		{
			System.Object socket = Socket;
			return socket;
		}

		/// <summary>
		/// Sends the whole array. A null array fails at data.Length before SendBytes can check for
		/// null.
		/// </summary>
		internal void Send(byte[] data)
		{
			SendBytes(data, 0, data.Length);
		}

		/// <summary>
		/// When active, refreshes the cached value from the socket (at IPv6 level for IPv6
		/// sockets); any read failure is ignored and the cached value is returned.
		/// </summary>
		internal virtual int UpdateDeadline()
		{
			int ttl;
			if (active)
			{
				try
				{
					TimeToLive = (int)Socket.GetSocketOption((Socket.AddressFamily == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.ReuseAddress);
				}
				catch
				{
				}
			}
			ttl = TimeToLive;
			return ttl;
		}
		/// <summary>
		/// Stores the value clamped to 0..255, with anything outside mapped to 255 (for example 300
		/// or -1 both become 255). Only when active and the argument is nonzero is the socket
		/// changed, and a failure there raises error 700.
		/// </summary>
		internal virtual void UpdateTimeoutState(int ttl)
		{
			TimeToLive = (ttl >= 0 && ttl <= 255) ? ttl : 255;
			if (active && (ttl != 0))
			{
				try
				{
					Socket.SetSocketOption((Socket.AddressFamily == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.ReuseAddress, ttl);
				}
				catch (System.Exception ex)
				{
					string message = "Could not set TimetoLive: " + TlsException.V(ex);
					throw new TlsException(700, message);
				}
			}
		}
		
		/// <summary>
		/// Same pattern as UpdateDeadline for the type-of-service byte: read back from the socket
		/// when active, with failures keeping the cached value.
		/// </summary>
		internal int ResetTimeout() //QOSFlag
		{
			int flags;
			if (active)
			{
				try
				{
					typeOfService = (int)Socket.GetSocketOption((Socket.AddressFamily == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService);
				}
				catch
				{
				}
			}
			flags = typeOfService;
			return flags;
		}
		/// <summary>
		/// Always stores the flags; when active, they are also applied to the socket, and a failure
		/// raises error 700 after the field has already changed.
		/// </summary>
		internal void SetQosFlags(int flags)
		{
			typeOfService = flags;
			if (active)
			{
				try
				{
					Socket.SetSocketOption((Socket.AddressFamily == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, flags);
				}
				catch (System.Exception ex)
				{
					string message = "Could not set QOSFlags: " + TlsException.V(ex);
					throw new TlsException(700, message);
				}
			}
		}
		
		/// <summary>
		/// Runs the base interrupt handling and then closes the socket, both under SyncRoot.
		/// </summary>
		internal override void OnInterrupt()
		{
			bool lockTaken = false;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				base.OnInterrupt();
				Close();
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Starting twice raises error 104. Active is set only after Open returns, so a failing
		/// Open leaves the control inactive. While Open runs, setters that check active still treat
		/// the control as inactive.
		/// </summary>
		internal void SetSynchronizeEvents(bool value)
		{
			bool lockTaken = false;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
		
				if (value)
				{
					if (GetMaxCount())
					{
						throw new TlsException(104, "Control is already Active.");
					}
					else
					{
						Open();
					}
				} else
				{
					if (GetMaxCount())
					{
						Close();
					}
				}
				active = value;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// Reads active under SyncRoot.
		/// </summary>
		internal virtual bool GetMaxCount()
		{
			bool lockTaken = false;
			bool isActive;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				isActive = active;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			return isActive;
		}

		/// <summary>
		/// Pushes the stored options onto a freshly bound socket. When an option fails to apply,
		/// its field is overwritten with the value read back from the socket, so getters then
		/// report what the socket actually uses. When called from Open, active is still false, so
		/// UpdateTimeoutState only stores the clamped value.
		/// </summary>
		protected virtual void ApplySocketOptions()
		{
			bool broadcastEnabled, broadcastMatches;
			try
			{
				if (inBufferSize > 2048)
				{
					Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, inBufferSize);
				}
			}
			catch
			{
				try
				{
					inBufferSize = (int)Socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
				}
				catch
				{
				}
			}
			try
			{
				if (outBufferSize > 2048)
				{
					Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, outBufferSize);
				}
			}
			catch
			{
				try
				{
					outBufferSize = (int)Socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
				}
				catch
				{
				}
			}
			try
			{
				if (dontRoute)
				{
					Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, dontRoute);
				}
			}
			catch
			{
				try
				{
					dontRoute = (bool)Socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute);
				}
				catch
				{
				}
			}
			try
			{
				Socket.SetSocketOption((Socket.AddressFamily == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, typeOfService);
			}
			catch
			{
				try
				{
					typeOfService = (int)Socket.GetSocketOption((UseIPv6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService);
				}
				catch
				{
				}
			}
			try
			{
				UpdateTimeoutState(TimeToLive);
			}
			catch
			{
				TimeToLive = UpdateDeadline();
			}
			// Broadcast is turned on only when the remote address is the IPAddress.Broadcast
			// instance, and off otherwise.
			broadcastEnabled = ((int)Socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast) != 0);
			broadcastMatches = (broadcastEnabled == GetSynchronizeEvents());
			if (!broadcastMatches)
			{
				Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, GetSynchronizeEvents() ? 1 : 0);
			}
		}
		/// <summary>
		/// Returns false here, so Open binds IPv6 sockets to IPv6Any unless a subclass overrides
		/// this to request a link-local address.
		/// </summary>
		protected virtual bool ShouldUseIPv6()
		{
			bool useLinkLocal = false;
			return useLinkLocal;
		}
		/// <summary>
		/// With a scoped remote address such as fe80::1%4 (ScopeId 4), returns the local address
		/// that has ScopeId 4. Without a scope, returns the first address whose text starts with
		/// "f", skipping ::1 loopback forms and fe80::5efe addresses. When no address qualifies,
		/// raises error 118.
		/// </summary>
		protected System.Net.IPAddress UsesCustomEventQueue()
		{
			long scopeId = (remoteAddress == null) ? 0 : remoteAddress.ScopeId;
			ArrayList addresses = AddressHelper.W(true);
			int i;
			System.Net.IPAddress address;
			string text, message;
			if (scopeId > 0)
			{
				for (i = 0; i < addresses.Count; i++)
				{
					address = (System.Net.IPAddress)addresses[i];
					if (scopeId == address.ScopeId)
					{
						return address;
					}
				}
			}
			else
			{
				for (i = 0; i < addresses.Count; i++)
				{
					address = (System.Net.IPAddress)addresses[i];
					text = address.ToString();
					if (!text.StartsWith("f"))
					{
						continue;
					}
					if ((text.EndsWith("::1")) || (text.IndexOf("::1%") > -1))
					{
						continue; // loopback
					}
					if (text.StartsWith("fe80::5efe")) // ISATAP addresses are not suitable either
					{
						continue;
					}
					return address;
				}
			}
			message = "Could not find a valid IPv6 link local address.";
			throw new TlsException(118, message);
		}
		protected virtual bool GetRecordFile()
		{
			bool result = true;
			return result;
		}
		/// <summary>
		/// Compares by reference, so only the IPAddress.Broadcast instance stored by SetRemoteHost
		/// counts; an equal address parsed from text would not match.
		/// </summary>
		protected bool GetSynchronizeEvents()
		{
			bool isBroadcast = ReferenceEquals(remoteAddress, System.Net.IPAddress.Broadcast);
			return isBroadcast;
		}
		/// <summary>
		/// Builds the remote endpoint lazily and caches it until SetRemoteHost or SetRemotePort
		/// clears it. Raises 102 when there is no address and 116 when the port is 0.
		/// </summary>
		protected virtual void IsNonWindowsMono()
		{
			string message;
			if (remoteEndPoint == null)
			{
				if (remoteAddress == null)
				{
					throw new TlsException(102, "The RemoteHost address is invalid.");
				}
				if (remotePort == 0)
				{
					message = "RemotePort can't be zero. Please specify a valid service port number.";
					throw new TlsException(116, message);
				}
				remoteEndPoint = new IPEndPoint(remoteAddress, remotePort);
			}
		}

		/// <summary>
		/// An empty name means "any address" to SetLocalHost. Otherwise the machine's DNS host name
		/// is returned, which SetLocalHost then resolves to an address to bind to.
		/// </summary>
		protected virtual string GetLocalHostName()
		{
			string hostName;
			if (UseIPv6)
			{
				hostName = "";
			}
			else
			{
				hostName = System.Net.Dns.GetHostName();
			}
			return hostName;
		}

		/// <summary>
		/// A configured non-negative family wins; the default Unknown (-1) falls through to
		/// InterNetworkV6 or InterNetwork according to UseIPv6.
		/// </summary>
		protected virtual System.Net.Sockets.AddressFamily GetAddressFamily() 
		{
			System.Net.Sockets.AddressFamily family;
			if (addressFamily >= 0)
			{
				family = addressFamily;
			}
			else
			{
				if (UseIPv6)
				{
					family = System.Net.Sockets.AddressFamily.InterNetworkV6;
				}
				else
				{
					family = System.Net.Sockets.AddressFamily.InterNetwork;
				}
			}
			return family;
		}
		protected virtual System.Net.Sockets.SocketType GetSocketType()
		{
			System.Net.Sockets.SocketType socketType = System.Net.Sockets.SocketType.Dgram;
			return socketType;
		}
		protected virtual System.Net.Sockets.ProtocolType GetProtocolType()
		{
			System.Net.Sockets.ProtocolType protocolType = System.Net.Sockets.ProtocolType.Udp;
			return protocolType;
		}
		/// <summary>
		/// Creates, configures and binds a new socket when none exists, or adopts the endpoints of
		/// a socket supplied through SetSocket. In both cases it then switches the socket to
		/// non-blocking mode, allocates the receive buffer and starts receiving. Any failure closes
		/// the socket and is rethrown wrapped.
		/// </summary>
		protected virtual void Open()
		{
			try
			{
				if (Socket == null)
				{
					Socket = new System.Net.Sockets.Socket(GetAddressFamily(), GetSocketType(), GetProtocolType());				
					// These two options are set before Bind; sharing the local port only works if
					// it is set before the socket binds.
					if (shareLocalPort)
					{
						Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
					}
					if (dontFragment)
					{
						Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DontFragment, 1);
					}
					// With no local host set, a loopback remote makes the socket bind to the
					// matching loopback address; otherwise GetLocalHostName decides.
					if ((localAddress == null) && (localHost.Length == 0)) //support localhost
					{
						if ( (remoteHost.Equals("127.0.0.1")) || (remoteHost.Equals("localhost")) )
						{
							SetLocalHost("127.0.0.1");
						}
						else if ( (UseIPv6) && ((remoteHost.Equals("::1")) || (remoteHost.Equals("0:0:0:0:0:0:0:1"))))
						{
							SetLocalHost("::1");
						}
						else
						{
							SetLocalHost(GetLocalHostName());
						}
					}
					if (localAddress == null)
					{
						if (UseIPv6)
						{
							if (ShouldUseIPv6())
							{
								localAddress = UsesCustomEventQueue();
							}
							else
							{
								localAddress = System.Net.IPAddress.IPv6Any;
							}
						}
						else
						{
							localAddress = System.Net.IPAddress.Any;
						}
					}
					// localPort 0 lets the system pick a port; GetLocalPort reports the real one
					// while active.
					localEndPoint = new IPEndPoint(localAddress, localPort);
					Socket.Bind(localEndPoint);
					ApplySocketOptions();
					// Connecting fixes the remote endpoint on the socket, which is why
					// SetRemoteHost and SetRemotePort refuse changes while active with
					// connectOnOpen set.
					if (connectOnOpen)
					{
						IsNonWindowsMono();
						Socket.Connect(remoteEndPoint);
					}
				}
				else
				{
					localEndPoint = Socket.LocalEndPoint;
					remoteEndPoint = Socket.RemoteEndPoint;
				}
				Socket.Blocking = false;
				receiveEndPoint = null;
				// A fresh buffer of maxPacketSize; a datagram larger than this makes the receive
				// fail, and the failure goes through the error switch in OnReceiveComplete.
				receiveBuffer = new byte[maxPacketSize];
				BeginReceive();
				readyToSend = true;
			}
			catch (System.Exception ex)
			{
				Close();
				throw new TlsException(ex);
			}
		}
		/// <summary>
		/// Shutdown and close failures are ignored; shutting down an unconnected UDP socket can
		/// throw. The active flag is left unchanged here.
		/// </summary>
		protected virtual void Close()
		{
			if (Socket != null)
			{
				try
				{
					Socket.Shutdown(SocketShutdown.Both);
				}
				catch
				{
				}
				try
				{
					Socket.Close();
				}
				catch
				{
				}
			}
			Socket = null;
			readyToSend = false;
		}
		/// <summary>
		/// Raises error 117 while active, because the value is only read by Open.
		/// </summary>
		internal void SetConnectOnOpen(bool value)
		{
			bool lockTaken = false;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (active)
				{
					throw new TlsException(117, "Cannot change the property while control is Active.");
				}
				connectOnOpen = value;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		internal bool GetConnectOnOpen()
		{
			bool value = connectOnOpen;
			return value;
		}
		/// <summary>
		/// Refused with error 112 while active; the new size is used when Open next allocates the
		/// buffer.
		/// </summary>
		internal void SetPacketSize(int size)
		{
			bool lockTaken = false;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (active)
				{
					throw new TlsException(112, "Cannot change the MaxPacketSize while control is Active.");
				}
				maxPacketSize = size;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		internal int GetPacketSize()
		{
			int size = maxPacketSize;
			return size;
		}
		/// <summary>
		/// A null or zero-length request returns without sending. readyToSend is cleared for the
		/// duration of the send so a concurrent call gets error 135.
		/// </summary>
		internal virtual void SendBytes(byte[] data, int offset, int count)
		{
			bool lockTaken;
			if ((data == null) || (count == 0))
			{
				return;
			}
			lockTaken = false;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (!readyToSend)
				{
					throw new TlsException(135, "Operation would block.");
				}
				if (!active)
				{
					throw new TlsException(109, "Control must be Active for this operation.");
				}
				try
				{
					readyToSend = false;
					IsNonWindowsMono();
					Socket.SendTo(data, offset, count, System.Net.Sockets.SocketFlags.None, remoteEndPoint);
					base.UpdateTimeoutState(count);
					readyToSend = true;
				}
				catch (System.Exception ex)
				{
					// On the Winsock would-block code 10035, readyToSend stays false and
					// WaitUntilWritable is queued with the current socket; it sets the flag again
					// once the socket can be written.
					if ((ex is System.Net.Sockets.SocketException) && (TlsException.x(ex) == 10035))
					{
						ThreadPool.QueueUserWorkItem(writableCallback, Socket);
						throw new TlsException(135, "Operation would block.");
					}
					else
					{
						// Any other failure re-enables sending before rethrowing, so one failed
						// send does not block later ones.
						readyToSend = true;
						throw new TlsException(ex);
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// Runs on a thread-pool thread and returns at once if the socket it was queued for has
		/// been replaced or closed. Polling happens outside SyncRoot with a 10 000 microsecond (10
		/// ms) timeout per round. Under the lock it re-checks the socket before marking it ready
		/// and calling OnConnected, whose exceptions are ignored.
		/// </summary>
		private void WaitUntilWritable(System.Object state)
		{
			System.Object lockObject = null;
			bool lockTaken;
			if ((Socket == null) || (!state.Equals(Socket)))
			{
				return;
			}
			while (readyToSend == false)
			{
				try
				{
					readyToSend = Socket.Poll(10000, SelectMode.SelectWrite);
					WaitIdle(1);
				}
				catch (System.Exception)
				{
				}
			}
			lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (!state.Equals(Socket))
				{
					return;
				}
				readyToSend = true;
				try
				{
					OnConnected();
				}
				catch
				{
				}
				LockSignal.W(SyncRoot);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// Empty or null data is ignored; otherwise the whole array goes through SendBytes.
		/// </summary>
		internal virtual void RecordBytes(byte[] data)
		{
			bool hasData = ((data != null) && (data.Length != 0));
			if (!hasData)
			{
				return;
			}
			SendBytes(data, 0, data.Length);
		}
		public bool GetShareLocalPort()
		{
			bool value = shareLocalPort;
			return value;
		}
		/// <summary>
		/// Not guarded by active; the value is only read when Open creates a socket.
		/// </summary>
		public void SetShareLocalPort(bool value)
		{
			shareLocalPort = value;
		}
		/// <summary>
		/// While active, sizes above 2048 are applied to the socket, and a failure raises 700
		/// without storing the size. The size is stored in every other case, so ApplySocketOptions
		/// uses it on the next Open.
		/// </summary>
		internal void SetInBufferSize(int size)
		{
			string message = null;
			bool lockTaken = false;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (active)
				{
					try
					{
						if (size > 2048)
						{
							Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, size);
						}
					}
					catch (System.Exception ex)
					{
						message = "Could not set InBufferSize: " + TlsException.V(ex);
						throw new TlsException(700, message);
					}
				}
				inBufferSize = size;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		internal int GetInBufferSize()
		{
			int size = inBufferSize;
			return size;
		}
		/// <summary>
		/// Same rules as SetInBufferSize, for the send buffer.
		/// </summary>
		internal void SetOutBufferSize(int size)
		{
			string message = null;
			bool lockTaken = false;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (active)
				{
					try
					{
						if (size > 2048)
						{
							Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, size);
						}
					}
					catch (System.Exception ex)
					{
						message = "Could not set OutBufferSize: " + TlsException.V(ex);
						throw new TlsException(700, message);
					}
				}
				outBufferSize = size;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		internal int GetOutBufferSize()
		{
			int size = outBufferSize;
			return size;
		}
		/// <summary>
		/// Refused with 107 while active. Bumping resolveRequestId first invalidates any lookup
		/// still in flight. An empty host leaves localAddress null, so Open binds to Any or
		/// IPv6Any. A literal address is parsed directly; a name starts an asynchronous lookup, and
		/// the call loops until OnLocalHostResolved sets localAddress or PendingError.
		/// </summary>
		internal void SetLocalHost(string host)
		{
			System.Object lockObject = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (active)
				{
					throw new TlsException(107, "Cannot change the LocalHost while control is Active.");
				}
				resolveRequestId++;
				localAddress = null;
				localEndPoint = null;
				localHost = (host != null) ? host : "";
				if (localHost.Length == 0) //"" is vaild to specify the ip address as any
				{
					return;
				}
				if (IPAddress.TryParse(host, out localAddress))
				{
					if (ipv6Mode == 2)
					{
						UseIPv6  = (localAddress.AddressFamily == AddressFamily.InterNetworkV6);
					}
					return;
				}
				base.ResetTimeout();
				PendingError = null;
				Dns.BeginGetHostEntry(localHost, localHostCallback, resolveRequestId);
				while((localAddress == null) && (PendingError == null)) {
					WaitIdle(100);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// Takes the first address in the list as a fallback, then prefers the first one whose
		/// family matches UseIPv6. localHost is replaced with that address's text. Any failure,
		/// including an empty address list, is stored in PendingError so the waiting SetLocalHost
		/// loop ends.
		/// </summary>
		internal void OnLocalHostResolved(System.IAsyncResult result)
		{
			System.Object lockObject = null;
			System.Net.IPHostEntry hostEntry;
			int i;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (!resolveRequestId.Equals(result.AsyncState))
				{
					return;
				}
				try
				{
					hostEntry = System.Net.Dns.EndGetHostEntry(result);

					localAddress = hostEntry.AddressList[0];
					for (i = 0; i < hostEntry.AddressList.Length; i++ )
					{
						if (hostEntry.AddressList[i].AddressFamily == (UseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
						{
							localAddress = hostEntry.AddressList[i];
							break;
						}
					}
					if (ipv6Mode == 2)
					{
						UseIPv6 = (localAddress.AddressFamily == AddressFamily.InterNetworkV6);
					}
					localHost = localAddress.ToString();
				}
				catch (System.Exception ex)
				{
					PendingError = new TlsException(ex);
				}
				LockSignal.W(SyncRoot);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// While active, returns the address the socket is actually bound to; otherwise it returns
		/// GetLocalHostName(), not the configured localHost.
		/// </summary>
		internal string GetLocalAddressString()
		{
			System.Object lockObject = null;
			bool lockTaken = false;
			string address;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if ((active) && (Socket != null))
				{
					address = ((System.Net.IPEndPoint)Socket.LocalEndPoint).Address.ToString();
				}
				else
				{
					address = GetLocalHostName();
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			return address;
		}
		/// <summary>
		/// Refused with 106 while active; the endpoint is rebuilt from the new port at the next
		/// Open.
		/// </summary>
		internal void SetLocalPort(int port)
		{
			bool lockTaken = false;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (active)
				{
					throw new TlsException(106, "Cannot change the LocalPort at this time. A connection is in progress.");
				}

				// Invalidate cached endpoint info
				localEndPoint = null;

				localPort = port;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// While active, reads the bound port from the socket, so a configured 0 shows the port the
		/// system assigned.
		/// </summary>
		internal int GetLocalPort()
		{
			System.Object lockObject = null;
			bool lockTaken = false;
			int port;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (active)
				{
					port = ((System.Net.IPEndPoint)Socket.LocalEndPoint).Port;
				}
				else
				{
					port = localPort;
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			return port;
		}

		/// <summary>
		/// Refused with 101 only when active and connected on open; an unconnected active socket
		/// can switch targets between sends. The broadcast option is cleared before the new target
		/// is applied.
		/// </summary>
		public virtual void SetRemoteHost(string host)
		{
			System.Object lockObject = null;
			int broadcast;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (active && connectOnOpen )
				{
					throw new TlsException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
				}

				resolveRequestId++;
				remoteAddress = null;
				remoteEndPoint = null;
				remoteHost = (host != null) ? host : "";
				if (remoteHost.Length == 0)
				{
					return;
				}
				if (Socket != null)
				{
					broadcast = (int)Socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast);
					if (broadcast != 0)
					{
						Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 0);
					}
				}
				// Checked before TryParse so that remoteAddress holds the IPAddress.Broadcast
				// instance itself, which GetSynchronizeEvents compares by reference.
				if (host.Equals("255.255.255.255"))
				{
					remoteAddress = System.Net.IPAddress.Broadcast;
					if (Socket != null)
					{
						broadcast = (int)Socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast);
						if (broadcast != 1)
						{
							Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
						}
					}
					return;
				}
				if (IPAddress.TryParse(remoteHost, out remoteAddress))
				{
					// In mode 2 a local address of the other family is dropped, so Open picks one
					// matching the new remote.
					if (ipv6Mode == 2)
					{
						UseIPv6  = (remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
						if ((localAddress != null) && (localAddress.AddressFamily != remoteAddress.AddressFamily))
						{
							localAddress = null;
						}
					}
					return;
				}

				PendingError = null;

				// The loop ends when OnRemoteHostResolved sets remoteAddress or PendingError.
				System.Net.Dns.BeginGetHostEntry(remoteHost, remoteHostCallback, resolveRequestId);
				while ((remoteAddress == null) && (PendingError == null))
				{
					WaitIdle(100);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// Unlike the local case, there is no fallback to the first address: only an address of the
		/// family selected by UseIPv6 is accepted, and none found becomes error 102 in
		/// PendingError.
		/// </summary>
		internal void OnRemoteHostResolved(System.IAsyncResult result)
		{
			System.Object lockObject = null;
			System.Net.IPHostEntry hostEntry;
			int i;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (!resolveRequestId.Equals(result.AsyncState))
				{
					return;
				}
				try
				{
					hostEntry = System.Net.Dns.EndGetHostEntry(result);

					for (i = 0; i < hostEntry.AddressList.Length; i++)
					{
						if (hostEntry.AddressList[i].AddressFamily == (UseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
						{
							remoteAddress = hostEntry.AddressList[i];
							break;
						}
					}
					if ((ipv6Mode == 2) && (remoteAddress != null))
					{
						UseIPv6 = (remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
						if ((localAddress != null) && (localAddress.AddressFamily != remoteAddress.AddressFamily))
						{
							localAddress = null;
						}
					}
					if (remoteAddress == null)
					{
						throw new TlsException(102, ((UseIPv6) ? "IPv6 address": "Address") + " not found for specified host.");
					}
					remoteHost = remoteAddress.ToString();
				}
				catch (System.Exception ex)
				{
					PendingError = new TlsException(ex);
				}
				LockSignal.W(SyncRoot);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		internal string GetRemoteHost()
		{
			string host = remoteHost;
			return host;
		}
		/// <summary>
		/// Refused with 100 only when active and connected on open.
		/// </summary>
		internal void SetRemotePort(int port)
		{
			bool lockTaken = false;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (active && connectOnOpen)
				{
					throw new TlsException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
				}

				// Make sure previous endpoint is invalidated.  A new will be built at time of use.
				remoteEndPoint = null;

				remotePort = port;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		internal int GetRemotePort()
		{
			int port = remotePort;
			return port;
		}
		/// <summary>
		/// While false, OnReceiveComplete holds the datagram it has already read and waits, so no
		/// further receive is started.
		/// </summary>
		public virtual void SetReceiveEnabled(bool enabled)
		{
			bool lockTaken = false;
			System.Object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				receiveEnabled = enabled;
				LockSignal.W(SyncRoot);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		public virtual bool GetReceiveEnabled()
		{
			bool enabled = receiveEnabled;
			return enabled;
		}

		/// <summary>
		/// Loops until a receive is started or Socket becomes null; each failure is reported and
		/// the start is tried again. The socket is passed as async state so OnReceiveComplete can
		/// tell completions from a replaced socket.
		/// </summary>
		internal void BeginReceive()
		{
		    //receive datagram from endpoint
			bool started = false;
			while (Socket != null && !started)
			{
				try
				{
					if (UseIPv6)
					{
						receiveEndPoint = new IPEndPoint(System.Net.IPAddress.IPv6Any, 0);
					}
					else
					{
						receiveEndPoint = new IPEndPoint(System.Net.IPAddress.Any, 0);
					}
					// Message-based receive is used only when packet information is wanted,
					// because only that call returns the destination address.
					if (captureIPPacketInfo)
					{
						Socket.BeginReceiveMessageFrom(receiveBuffer, 0, maxPacketSize, SocketFlags.None, ref receiveEndPoint, receiveCallback, Socket);
					}
					else
					{
						Socket.BeginReceiveFrom(receiveBuffer, 0, maxPacketSize, SocketFlags.None, ref receiveEndPoint, receiveCallback, Socket);
					}
					started = true;
				}
				catch (System.Exception ex)
				{
					TlsException error = new TlsException(ex);
					this.Report(error.A(), error.f());
				}
			}
		}
		/// <summary>
		/// Drops completions from an old socket. Otherwise it reads the datagram, waits while
		/// receiving is disabled, copies exactly the received bytes and passes them with the
		/// sender's address and port to OnDataReceived. The socket identity is checked again after
		/// each wait and after the handler, because either can close or replace it.
		/// </summary>
		private void OnReceiveComplete(System.IAsyncResult result)
		{
			System.Object lockObject = null;
			int received;
			System.Net.Sockets.SocketFlags flags;
			System.Net.Sockets.IPPacketInformation packetInfo;
			byte[] data;
			System.Net.IPEndPoint sender;
			string senderAddress;
			int senderPort, errorCode;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = SyncRoot, ref lockTaken);
				if (result.AsyncState != Socket)
				{
					return;
				}
				try
				{
					received = 0;
					if (captureIPPacketInfo)
					{
						flags = System.Net.Sockets.SocketFlags.None;
						received = Socket.EndReceiveMessageFrom(result, ref flags, ref receiveEndPoint, out packetInfo);
						destinationAddress = packetInfo.Address;
					}
					else
					{
						received = Socket.EndReceiveFrom(result, ref receiveEndPoint);
					}

					while (!receiveEnabled)
					{
						LockSignal.y(SyncRoot, 100);
						if (result.AsyncState != Socket)
						{
							return;
						}
					}

					data = new byte[received];

					System.Array.Copy(receiveBuffer, 0, data, 0, received);
					base.UpdateTimeoutState(received);
					sender = (System.Net.IPEndPoint)receiveEndPoint;
					senderAddress = sender.Address.ToString();
					senderPort = sender.Port;
					OnDataReceived(data, senderAddress, senderPort);
					if (result.AsyncState != Socket)
					{
						return;
					}
				}
				catch (System.Exception ex)
				{
					if (ex is System.Net.Sockets.SocketException)
					{
						errorCode = ((System.Net.Sockets.SocketException)ex).ErrorCode;

						switch (errorCode)
						{
							// 10035 (would block) and 10038 (not a socket, as after Close) are
							// ignored. Exceptions that are not socket errors are also swallowed,
							// and the loop re-arms either way.
							case 10035 : //WOULDBLOCK
								break;

							case 10038 :  //NOTSOCK
							break;

							// On Windows a UDP receive can fail with 10054 after an ICMP
							// port-unreachable reply to an earlier send.
							case 10054  : //CONNRESET
								ReportError(errorCode, "Destination unreachable (service unavailable?).");
								break;

							default : 
								ReportError(errorCode, "Winsock error in recv(): " + ex.Message);
								break;
						}
					}
				}
				// Re-armed after every completion of the current socket, whether it succeeded or
				// failed.
				BeginReceive();
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Forwards to Report, which is empty here, so errors are dropped unless a subclass
		/// overrides one of them.
		/// </summary>
		public virtual void ReportError(int code, string message)
		{
			Report(code, message);
		}
		/// <summary>
		/// Called under SyncRoot with a copy of the received bytes.
		/// </summary>
		public virtual void OnDataReceived(byte[] data, string host, int port)
		{
		}
		/// <summary>
		/// Called under SyncRoot once a blocked socket becomes writable again.
		/// </summary>
		public virtual void OnConnected()
		{
		}
		public override void Report(int code, string message)
		{
		}
	#endregion
	}
}
