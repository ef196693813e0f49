/*
 * Wraps a UDP socket whose lifecycle follows an active flag. While inactive, setters record host,
 * port, buffer and QoS settings. SetActive(true) creates a socket or adopts one, binds it, applies
 * the settings and arms an asynchronous receive, and SetActive(false) or Stop closes it. Host
 * names are resolved through asynchronous DNS calls that the setters wait on, and a request
 * counter discards late replies. Each datagram is copied, passed to OnDataReceived and receiving
 * re-armed; a send that would block hands off to a thread-pool poller that later calls
 * OnSendReady.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Data;
using System.Threading;

namespace SqlFunctions
{
	internal class UdpSocket : NetworkComponent
	{
		/// <summary>
		/// Length of the receive buffer and the most bytes one receive asks for; it only takes
		/// effect when OpenSocket allocates a new buffer.
		/// </summary>
		private int maxPacketSize = 4096;
		private byte[] receiveBuffer = new byte[4096];
		private string remoteHost = "";
		private int remotePort = 0;
		private string localHost = "";
		private int localPort = 0;
		private bool active = false;

		/// <summary>
		/// Buffer sizes default to 65536 when the OS major version is below 6 and to 0 otherwise;
		/// sizes are applied only when above 2048, so 0 leaves the system default in place.
		/// </summary>
		private int inBufferSize = EncodingConstants.GetOsMajorVersion() < 6 ? 65536 : 0;
		private int outBufferSize = EncodingConstants.GetOsMajorVersion() < 6 ? 65536 : 0;
		private bool receiveEnabled = true;
		private bool connectToRemote = false;
		private bool dontRoute = false;
		protected bool UseIPv6 = false;
		/// <summary>
		/// 0 or 1 mirror UseIPv6; 2 means the IP version follows the address family that a local or
		/// remote host resolves to.
		/// </summary>
		protected int IPVersionMode = 0;
		/// <summary>
		/// True while a send may be attempted; cleared during each send and left false after a
		/// would-block error until WaitForSendReady sees the socket writable again.
		/// </summary>
		private bool readyToSend = false;
		protected int TimeToLive = 0;
		private bool shareLocalPort = false;
		private bool dontFragment = false;
		protected int QosFlags = 0;
		protected short QosTrafficType = 0;
		protected int DestinationPort = 0;
		protected IntPtr NativeHandle = IntPtr.Zero;
		protected int ReservedValue = 0;
		protected int LogLevel = 1;
		private AsyncCallback localHostResolvedCallback = null;
		private AsyncCallback remoteHostResolvedCallback = null;
		private AsyncCallback receiveCallback = null;
		private WaitCallback sendReadyCallback = null;
		/// <summary>
		/// Incremented by SetLocalHost and SetRemoteHost and passed as the DNS request state, so a
		/// resolve callback whose state no longer equals it is ignored.
		/// </summary>
		private int resolveRequestId = 0;

		protected Socket NetworkSocket = null;
		protected IPAddress LocalAddress = null;
		protected EndPoint LocalEndPoint = null;
		protected IPAddress RemoteAddress = null;
		protected EndPoint RemoteEndPoint = null;
		protected EndPoint ReceiveEndPoint = null;
		private IPAddress destinationAddress = null;
		private AddressFamily addressFamily = AddressFamily.Unknown;
		private bool capturePacketInfo = false;

		internal UdpSocket( Object k )
			: base( k )
		{
			// The delegates are built once here and reused for every asynchronous DNS, receive and
			// thread-pool call.
			localHostResolvedCallback = new AsyncCallback( OnLocalHostResolved );
			remoteHostResolvedCallback = new AsyncCallback( OnRemoteHostResolved );
			receiveCallback = new AsyncCallback( OnReceive );
			sendReadyCallback = new WaitCallback( this.WaitForSendReady );
		}
		public virtual void Reset()
		{
			ResetFields();
		}
		protected internal virtual void ResetFields()
		{
			maxPacketSize = 4096;
			// Reallocated so the buffer length matches the reset maxPacketSize again.
			receiveBuffer = new byte[maxPacketSize];
			remoteHost = "";
			remotePort = 0;
			localHost = "";
			localPort = 0;
			active = false;
			inBufferSize = EncodingConstants.GetOsMajorVersion() < 6 ? 65536 : 0;
			outBufferSize = EncodingConstants.GetOsMajorVersion() < 6 ? 65536 : 0;
			receiveEnabled = true;
			connectToRemote = false;
			dontRoute = false;
			UseIPv6 = false;
			readyToSend = false;
			TimeToLive = 0;
			shareLocalPort = false;
			QosFlags = 0;
			QosTrafficType = 0;
			DestinationPort = 0;
			NativeHandle = IntPtr.Zero;
			ReservedValue = 0;
			resolveRequestId = 0;

			NetworkSocket = null;
			LocalAddress = null;
			LocalEndPoint = null;
			RemoteAddress = null;
			RemoteEndPoint = null;
			ReceiveEndPoint = null;
			destinationAddress = null;
			addressFamily = AddressFamily.Unknown;
			capturePacketInfo = false;
		}

		public override void Dispose( bool k )
		{
			base.Dispose( k );
			// Base disposal runs first; the QoS handle is released only when one was obtained,
			// that is when it is non-zero.
			bool z = !(NativeHandle != IntPtr.Zero);
			if ( !z )
			{
				QosController.ReleaseQosHandle( ref NativeHandle );
			}
		}

		/// <summary>
		/// Handles one named setting: when the setting carries an assignment the value is applied
		/// and an empty string returned, otherwise the current value is returned as text; keys not
		/// matched here fall through to the base class.
		/// </summary>
		protected internal override string GetOption( IniSetting k )
		{
			string z;

			if ( k.KeyMatches( "MaxPacketSize" ) || k.KeyMatches( "MaxMessageSize" ) )
			{
				if ( !k.HasNoAssignment() )
				{
					this.SetMaxPacketSize( k.GetInt() );
					z = "";
				}
				else
				{
					z = string.Concat( GetMaxPacketSize() );
				}
			}
			else
			if ( k.KeyMatches( "InBufferSize" ) )
			{
				if ( !k.HasNoAssignment() )
				{
					SetInBufferSize( k.GetInt() );
					z = "";
				}
				else
				{
					z = string.Concat( GetInBufferSize() );
				}
			}
			else
			if ( k.KeyMatches( "OutBufferSize" ) )
			{
				if ( !k.HasNoAssignment() )
				{
					SetOutBufferSize( k.GetInt() );
					z = "";
				}
				else
				{
					z = string.Concat( GetOutBufferSize() );
				}
			}
			else
			if ( k.KeyMatches( "AbsoluteTimeout" ) )
			{
				if ( !k.HasNoAssignment() )
				{
					K( k.GetBool() );
					z = "";
				}
				else
				{
					z = string.Concat( o() );
				}
			}
			else
			if ( k.KeyMatches( "TimeToLive" ) )
			{
				if ( !k.HasNoAssignment() )
				{
					SetTimeToLive( k.GetInt() );
					z = "";
				}
				else
				{
					z = string.Concat( GetTimeToLive() );
				}
			}
			else
			if ( k.KeyMatches( "QOSFlags" ) )
			{
				if ( !k.HasNoAssignment() )
				{
					SetQOSFlags( k.GetInt() );
					z = "";
				}
				else
				{
					z = string.Concat( GetQOSFlags() );
				}
			}
			else
			if ( k.KeyMatches( "ShareLocalPort" ) )
			{
				if ( !k.HasNoAssignment() )
				{
					SetShareLocalPort( k.GetBool() );
					z = "";
				}
				else
				{
					z = string.Concat( GetShareLocalPort() );
				}
			}
			else
			if ( k.KeyMatches( "SocketHandle" ) )
			{
				if ( !k.HasNoAssignment() )
				{
					SetSocket( k.GetValue() );
					z = "";
				}
				else
				{
					z = string.Concat( GetSocket() );
				}
			}
			else
			if ( k.KeyMatches( "UseIPv6" ) )
			{
				if ( k.HasNoAssignment() )
				{
					z = string.Concat( UseIPv6 );
				}
				else
				{
					// The value 2 selects mode 2, where resolved addresses decide the family; any
					// other value is read as a boolean, so True gives UseIPv6 true and mode 1.
					if ( k.GetValue().Trim().Equals( string.Concat( 2 ) ) )
					{
						UseIPv6 = true;
						IPVersionMode = 2;
					}
					else
					{
						UseIPv6 = k.GetBool();
						IPVersionMode = UseIPv6 ? 1 : 0;
					}
					z = "";
				}
			}
			else
			if ( k.KeyMatches( "QOSTrafficType" ) )
			{
				if ( k.HasNoAssignment() )
				{
					z = string.Concat( QosTrafficType );
				}
				else
				{
					// Named traffic types map to 0 through 5 in the order tested; any other text
					// is parsed as an integer and cast to short.
					if ( StringHelper.CK( k.GetValue(), "BestEffort" ) )
					{
						QosTrafficType = 0;
					}
					else
					if ( StringHelper.CK( k.GetValue(), "Background" ) )
					{
						QosTrafficType = 1;
					}
					else
					if ( StringHelper.CK( k.GetValue(), "ExcellentEffort" ) )
					{
						QosTrafficType = 2;
					}
					else
					if ( StringHelper.CK( k.GetValue(), "AudioVideo" ) )
					{
						QosTrafficType = 3;
					}
					else
					if ( StringHelper.CK( k.GetValue(), "Voice" ) )
					{
						QosTrafficType = 4;
					}
					else
					if ( StringHelper.CK( k.GetValue(), "Control" ) )
					{
						QosTrafficType = 5;
					}
					else
					{
						QosTrafficType = ( short )k.GetInt();
					}
					z = "";
				}
			}
			else
			if ( k.KeyMatches( "CaptureIPPacketInfo" ) )
			{
				if ( k.HasNoAssignment() )
				{
					z = capturePacketInfo ? "True" : "False";
				}
				else
				{
					capturePacketInfo = k.GetBool();
					z = "";
				}
			}
			else
			if ( k.KeyMatches( "DestinationAddress" ) )
			{
				if ( k.HasNoAssignment() )
				{
					z = destinationAddress == null ? "" : destinationAddress.ToString();
				}
				else
				{
					// An assignment is accepted but changes nothing; the value is only filled in
					// by OnReceive when packet info is captured.
					z = "";
				}
			}
			else
			if ( k.KeyMatches( "" ) )
			{
				if ( k.HasNoAssignment() )
				{
					z = string.Concat( DestinationPort );
				}
				else
				{
					DestinationPort = k.GetInt();
					z = "";
				}
			}
			else
			if ( k.KeyMatches( "LocalHost" ) )
			{
				if ( !k.HasNoAssignment() )
				{
					SetLocalHost( k.GetValue() );
					z = "";
				}
				else
				{
					z = GetLocalHost();
				}
			}
			else
			if ( k.KeyMatches( "LocalPort" ) )
			{
				if ( !k.HasNoAssignment() )
				{
					SetLocalPort( k.GetInt() );
					z = "";
				}
				else
				{
					z = string.Concat( GetLocalPort() );
				}
			}
			else
			if ( k.KeyMatches( "LogLevel" ) )
			{
				if ( !k.HasNoAssignment() )
				{
					SetLogLevel( k.GetInt() );
					z = "";
				}
				else
				{
					z = string.Concat( GetLogLevel() );
				}
			}
			else
			if ( k.KeyMatches( "AddressFamily" ) )
			{
				if ( k.HasNoAssignment() )
				{
					z = string.Concat( ( int )addressFamily );
				}
				else
				{
					// The number is cast straight to AddressFamily; GetAddressFamily uses it only
					// when it is not negative.
					addressFamily = ( AddressFamily )k.GetInt();
					z = "";
				}
			}
			else
			if ( k.KeyMatches( "DontFragment" ) )
			{
				if ( k.HasNoAssignment() )
				{
					z = this.dontFragment ? "True" : "False";
				}
				else
				{
					this.dontFragment = k.GetBool();
					z = "";
				}
			}
			else
			{
				z = base.GetOption( k );
			}

			return z;
		}

		/// <summary>
		/// Adopts an existing Socket, closing the current one first if active; the next OpenSocket
		/// then keeps that socket's bindings instead of creating and binding a new one. The cast
		/// throws if the value is not a Socket.
		/// </summary>
		internal void SetSocket( Object k )
		{
			lock ( V )
			{
				if ( active )
				{
					CloseSocket();
				}
				NetworkSocket = ( Socket )k;
			}
		}
		internal Object GetSocket()
		{
			Object k = NetworkSocket;
			return k;
		}

		internal void Send( byte[] k )
		{
			SendTo( k, 0, k.Length );
		}

		/// <summary>
		/// While active the stored value is refreshed from the socket; a failed read keeps the last
		/// stored value.
		/// </summary>
		internal virtual int GetTimeToLive()
		{
			int k;
			if ( active )
			{
				try
				{
					TimeToLive = ( int )NetworkSocket.GetSocketOption( NetworkSocket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.ReuseAddress );
				}
				catch
				{
				}
			}

			k = TimeToLive;
			return k;
		}
		internal virtual void SetTimeToLive( int k )
		{
			// Values outside 0 to 255 store 255, so 300 or -1 both store 255; the socket is
			// touched only while active and for a non-zero request, and a failure there is
			// rethrown with code 700.
			TimeToLive = k >= 0 && k <= 255 ? k : 255;

			if ( active && k != 0 )
			{
				try
				{
					NetworkSocket.SetSocketOption( NetworkSocket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.ReuseAddress, k );
				}
				catch( Exception z )
				{
					String aa = "Could not set TimetoLive: " + CryptoException.W( z );
					throw new CryptoException( 700, aa );
				}
			}
		}

		/// <summary>
		/// While active, the TypeOfService option, at the IPv6 or IP level chosen by the socket's
		/// family, overwrites the stored value; read failures are ignored.
		/// </summary>
		internal int GetQOSFlags()
		{
			int k;
			if ( active )
			{
				try
				{
					QosFlags = ( int )NetworkSocket.GetSocketOption( NetworkSocket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService );
				}
				catch
				{
				}
			}

			k = QosFlags;
			return k;
		}
		internal void SetQOSFlags( int k )
		{
			// Stored before the socket is touched, so the field holds the new value even when
			// applying it to an active socket throws.
			QosFlags = k;

			if ( active )
			{
				try
				{
					NetworkSocket.SetSocketOption( NetworkSocket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, k );
				}
				catch( Exception z )
				{
					String aa = "Could not set QOSFlags: " + CryptoException.W( z );
					throw new CryptoException( 700, aa );
				}
			}
		}

		/// <summary>
		/// Base shutdown runs before the socket is closed, both under the shared lock.
		/// </summary>
		internal override void Stop()
		{
			lock ( V )
			{
				base.Stop();
				CloseSocket();
			}
		}
		/// <summary>
		/// Activating twice throws code 104. The flag is assigned only after OpenSocket returns, so
		/// inactive-only setters that OpenSocket calls, such as SetLocalHost, still succeed, and if
		/// OpenSocket throws the flag keeps its old value. Deactivating an inactive control just
		/// stores false.
		/// </summary>
		public virtual void SetActive( bool k )
		{
			lock ( V )
			{
				if ( k )
				{
					if ( IsActive() )
					{
						throw new CryptoException( 104, "Control is already Active." );
					}
					OpenSocket();
				}
				else
				if ( IsActive() )
				{
					CloseSocket();
				}
				active = k;
			}
		}
		public virtual bool IsActive()
		{
			bool k;
			lock ( V )
			{
				k = active;
			}
			return k;
		}

		/// <summary>
		/// Pushes the stored settings onto a freshly bound socket. Each option has its own try
		/// block, and when setting one fails its field is overwritten with what the socket reports,
		/// so the getters then show the effective value.
		/// </summary>
		protected virtual void ApplySocketOptions()
		{
			bool k, z;

			try
			{
				z = inBufferSize > 2048;
				if ( z )
				{
					NetworkSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, inBufferSize );
				}
			}
			catch
			{
				try
				{
					inBufferSize = ( int )NetworkSocket.GetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer );
				}
				catch
				{
				}
			}
			try
			{
				z = outBufferSize > 2048;
				if ( z )
				{
					NetworkSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.SendBuffer, outBufferSize );
				}
			}
			catch
			{
				try
				{
					outBufferSize = ( int )NetworkSocket.GetSocketOption( SocketOptionLevel.Socket, SocketOptionName.SendBuffer );
				}
				catch
				{
				}
			}
			try
			{
				z = dontRoute;
				if ( z )
				{
					NetworkSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.DontRoute, dontRoute );
				}
			}
			catch
			{
				try
				{
					dontRoute = ( bool )NetworkSocket.GetSocketOption( SocketOptionLevel.Socket, SocketOptionName.DontRoute );
				}
				catch
				{
				}
			}
			try
			{
				NetworkSocket.SetSocketOption( NetworkSocket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, QosFlags );
			}
			catch
			{
				try
				{
					QosFlags = ( int )NetworkSocket.GetSocketOption( UseIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService );
				}
				catch
				{
				}
			}
			try
			{
				SetTimeToLive( TimeToLive );
			}
			catch
			{
				TimeToLive = GetTimeToLive();
			}

			// The broadcast option is rewritten only when it disagrees with IsBroadcastAddress.
			k = ( int )NetworkSocket.GetSocketOption( SocketOptionLevel.Socket, SocketOptionName.Broadcast ) != 0;

			z = k == IsBroadcastAddress();
			if ( !z )
			{
				NetworkSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.Broadcast, IsBroadcastAddress() ? 1 : 0 );
			}
		}
		/// <summary>
		/// The base class never asks for a link-local bind; when an override returns true, an IPv6
		/// socket with no local address binds to FindLinkLocalAddress instead of IPv6Any.
		/// </summary>
		protected virtual bool UseLinkLocalScope()
		{
			bool k = false;
			return k;
		}
		/// <summary>
		/// When the remote address has a scope id, the local address with the same scope id wins,
		/// so remote fe80::1%4 picks the local address with scope 4. Otherwise the first address
		/// whose text starts with f is taken, skipping loopback ::1 forms and fe80::5efe addresses.
		/// No match throws code 118.
		/// </summary>
		protected IPAddress FindLinkLocalAddress()
		{
			long k = RemoteAddress != null ? RemoteAddress.ScopeId : 0;
			ArrayList z = LocalAddressReader.GetLocalAddresses( true );
			int aa;
			IPAddress ab;

			if ( k > 0 )
			{
				for ( aa = 0; aa < z.Count; aa++ )
				{
					ab = ( IPAddress )z[ aa ];
					if ( k == ab.ScopeId )
					{
						return ab;
					}
				}
			}
			else
			{
				for ( aa = 0; aa < z.Count; aa++ )
				{
					ab = ( IPAddress )z[ aa ];
					String ad = ab.ToString();

					if ( !ad.StartsWith( "f" ) )
					{
						continue;
					}

					if ( ad.EndsWith( "::1" ) || ad.IndexOf( "::1%" ) > -1 )
					{
						continue;
					}
					if ( ad.StartsWith("fe80::5efe") )
					{
						continue;
					}

					return ab;
				}
			}

			String af = "Could not find a valid IPv6 link local address.";

			throw new CryptoException( 118, af );
		}
		protected virtual bool CanBindLocalAddress()
		{
			bool k = true;
			return k;
		}
		protected bool IsBroadcastAddress()
		{
			// IPAddress does not overload ==, so this is only true when RemoteAddress is the
			// IPAddress.Broadcast instance itself, which SetRemoteHost assigns for the literal
			// 255.255.255.255.
			bool k = RemoteAddress == IPAddress.Broadcast;
			return k;
		}
		/// <summary>
		/// Builds RemoteEndPoint lazily from RemoteAddress and remotePort; changing host or port
		/// clears it so the next send rebuilds it. A missing address throws 102 and port 0 throws
		/// 116.
		/// </summary>
		protected virtual void ResolveRemoteEndPoint()
		{
			String k;

			bool z = !(RemoteEndPoint == null);
			if ( !z )
			{
				z = !(RemoteAddress == null);
				if ( !z )
				{
					throw new CryptoException( 102, "The RemoteHost address is invalid." );
				}
				z = !(remotePort == 0);
				if ( !z )
				{
					k = "RemotePort can't be zero. Please specify a valid service port number.";
					throw new CryptoException( 116, k );
				}
				RemoteEndPoint = new IPEndPoint( RemoteAddress, remotePort );
			}
		}
		/// <summary>
		/// Returns an empty name for IPv6, which leaves the local address unset so OpenSocket falls
		/// back to IPv6Any; for IPv4 it returns the machine's DNS host name.
		/// </summary>
		protected virtual string GetLocalHostName()
		{
			string k;

			bool z = !UseIPv6;
			if ( !z )
			{
				k = "";
			}
			else
			{
				k = Dns.GetHostName();
			}

			return k;
		}
		/// <summary>
		/// A negative stored family, as the default AddressFamily.Unknown (-1) is, defers to
		/// UseIPv6: the defaults give InterNetwork, and UseIPv6 true gives InterNetworkV6.
		/// </summary>
		protected virtual AddressFamily GetAddressFamily()
		{
			AddressFamily k;
			bool z = ( int )addressFamily < 0;
			if ( !z )
			{
				k = addressFamily;
			}
			else
			{
				z = !UseIPv6;
				if ( !z )
				{
					k = AddressFamily.InterNetworkV6;
				}
				else
				{
					k = AddressFamily.InterNetwork;
				}
			}
			return k;
		}
		/// <summary>
		/// Socket type and protocol are virtual so subclasses can change them; this class uses
		/// datagram UDP.
		/// </summary>
		protected virtual SocketType GetSocketType()
		{
			SocketType k = SocketType.Dgram;
			return k;
		}
		protected virtual ProtocolType GetProtocolType()
		{
			ProtocolType k = ProtocolType.Udp;
			return k;
		}
		/// <summary>
		/// Creates and binds a new socket unless one was adopted through SetSocket, in which case
		/// only its existing end points are copied. Either way the socket is made non-blocking, the
		/// receive buffer is reallocated to maxPacketSize and the first receive is armed before
		/// sends are allowed. Any failure closes the socket and rethrows wrapped.
		/// </summary>
		protected virtual void OpenSocket()
		{
			try
			{
				bool z = !(NetworkSocket == null);
				if ( !z )
				{
					NetworkSocket = new Socket( GetAddressFamily(), GetSocketType(), GetProtocolType() );
					z = !shareLocalPort;
					if ( !z )
					{
						NetworkSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1 );
					}
					z = !this.dontFragment;
					if ( !z )
					{
						NetworkSocket.SetSocketOption( SocketOptionLevel.IP, SocketOptionName.DontFragment, 1 );
					}
					z = LocalAddress != null || localHost.Length != 0;

					if ( !z )
					{
						z = !remoteHost.Equals( "127.0.0.1" ) && !remoteHost.Equals( "localhost" );
						if ( !z )
						{
							SetLocalHost( "127.0.0.1" );
						}
						else
						{
							z = !UseIPv6 || !remoteHost.Equals("::1") && !remoteHost.Equals("0:0:0:0:0:0:0:1");
							if ( !z )
							{
								SetLocalHost( "::1" );
							}
							else
							{
								SetLocalHost( GetLocalHostName() );
							}
						}
					}
					// If no address was set or resolved, bind to the wildcard of the chosen
					// family, or to a link-local address when a subclass asks for one.
					z = LocalAddress != null;
					if ( !z )
					{
						z = !UseIPv6;
						if ( !z )
						{
							z = !UseLinkLocalScope();
							if ( !z )
							{
								LocalAddress = FindLinkLocalAddress();
							}
							else
							{
								LocalAddress = IPAddress.IPv6Any;
							}
						}
						else
						{
							LocalAddress = IPAddress.Any;
						}
					}

					LocalEndPoint = new IPEndPoint( LocalAddress, localPort );
					NetworkSocket.Bind( LocalEndPoint );
					// Options are applied after Bind and before Connect.
					ApplySocketOptions();
					// Connecting is optional; without it each send names the remote end point
					// explicitly.
					z = !connectToRemote;
					if ( !z )
					{
						ResolveRemoteEndPoint();
						NetworkSocket.Connect( RemoteEndPoint );
					}
				}
				else
				{
					LocalEndPoint = NetworkSocket.LocalEndPoint;
					RemoteEndPoint = NetworkSocket.RemoteEndPoint;
				}

				NetworkSocket.Blocking = false;
				ReceiveEndPoint = null;
				receiveBuffer = new byte[maxPacketSize];
				StartReceive();
				readyToSend = true;
			}
			catch( Exception k )
			{
				CloseSocket();
				throw new CryptoException( k );
			}
		}
		/// <summary>
		/// Shutdown and Close sit in separate try blocks so Close is still attempted when Shutdown
		/// throws. Clearing NetworkSocket makes pending receive and send-ready callbacks, which
		/// compare their socket with it, drop out.
		/// </summary>
		protected virtual void CloseSocket()
		{
			bool k = NetworkSocket == null;
			if ( !k )
			{
				try
				{
					NetworkSocket.Shutdown( SocketShutdown.Both );
				}
				catch
				{
				}

				try
				{
					NetworkSocket.Close();
				}
				catch
				{
				}
			}
			NetworkSocket = null;
			readyToSend = false;
		}

		internal void SetConnectToRemote( bool k )
		{
			lock ( V )
			{
				bool z = !active;
				if ( !z )
				{
					throw new CryptoException( 117, "Cannot change the property while control is Active." );
				}
				connectToRemote = k;
			}
		}

		internal bool GetConnectToRemote()
		{
			bool k = connectToRemote;
			return k;
		}


		/// <summary>
		/// Only allowed while inactive, since the receive buffer is sized from it when the socket
		/// opens.
		/// </summary>
		internal void SetMaxPacketSize( int k )
		{
			lock ( V )
			{
				bool z = !active;
				if ( !z )
				{
					throw new CryptoException( 112, "Cannot change the MaxPacketSize while control is Active." );
				}
				maxPacketSize = k;
			}
		}
		internal int GetMaxPacketSize()
		{
			int k = maxPacketSize;
			return k;
		}

		/// <summary>
		/// Null data or a zero count does nothing. The ready flag is cleared while sending and
		/// restored on success and on any error except would-block. For would-block,
		/// WaitForSendReady is queued for the current socket and every further call throws 135
		/// until that poller restores the flag.
		/// </summary>
		internal virtual void SendTo( byte[] k, int z, int aa )
		{
			bool ad = k != null && aa != 0;
			if ( ad )
			{
				lock ( V )
				{
					if ( !readyToSend )
					{
						throw new CryptoException( 135, "Operation would block." );
					}
					if ( !active )
					{
						throw new CryptoException( 109, "Control must be Active for this operation." );
					}
					try
					{
						readyToSend = false;
						ResolveRemoteEndPoint();
						NetworkSocket.SendTo( k, z, aa, SocketFlags.None, RemoteEndPoint );
						b( aa );
						readyToSend = true;
					}
					catch( Exception ab )
					{
						// 10035 is the Winsock would-block error, reported with the message
						// Operation would block.
						ad = ab is SocketException && CryptoException.l( ab ) == 10035;
						if ( ad )
						{
							ThreadPool.QueueUserWorkItem( sendReadyCallback, NetworkSocket );
							throw new CryptoException( 135, "Operation would block." );
						}
						readyToSend = true;
						throw new CryptoException( ab );
					}
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread for the socket that blocked. It polls for writability every
		/// 10 ms, then under the lock confirms the socket was not replaced or closed meanwhile
		/// before re-enabling sends and calling OnSendReady, whose exceptions are swallowed.
		/// </summary>
		private void WaitForSendReady( Object k )
		{
			bool z = NetworkSocket != null && k == NetworkSocket;
			if ( z )
			{
				while ( !readyToSend )
				{
					try
					{
						readyToSend = NetworkSocket.Poll( 10000, SelectMode.SelectWrite ); // 10 msec.
						tm( 1 );
					}
					catch( Exception )
					{
					}
				}
				lock ( V )
				{
					z = k == NetworkSocket;
					if ( !z )
					{
						return;
					}
					readyToSend = true;

					try
					{
						OnSendReady();
					}
					catch
					{
					}
					ArrayCopier.q( V );
				}
			}
		}

		/// <summary>
		/// Unlike Send, null and empty arrays are ignored here.
		/// </summary>
		internal virtual void SendBytes( byte[] k )
		{
			bool z = k != null && k.Length != 0;
			if ( z )
			{
				SendTo( k, 0, k.Length );
			}
		}

		public bool GetShareLocalPort()
		{
			bool k = shareLocalPort;
			return k;
		}
		public void SetShareLocalPort( bool k )
		{
			shareLocalPort = k;
		}

		public override int GetLogLevel()
		{
			int k = LogLevel;
			return k;
		}
		public override void SetLogLevel( int k )
		{
			LogLevel = k;
		}

		/// <summary>
		/// While active the size is applied to the socket first, only when above 2048, and a
		/// failure throws code 700 without storing the value; while inactive it is only stored for
		/// ApplySocketOptions.
		/// </summary>
		internal void SetInBufferSize( int k )
		{
			lock ( V )
			{
				bool z = !active;
				if ( !z )
				{
					try
					{
						z = k > 2048;
						if ( z )
						{
							NetworkSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, k );
						}
					}
					catch( Exception ab )
					{
						String aa = "Could not set InBufferSize: " + CryptoException.W( ab );
						throw new CryptoException( 700, aa );
					}
				}
				inBufferSize = k;
			}
		}
		internal int GetInBufferSize()
		{
			int k = inBufferSize;
			return k;
		}
		/// <summary>
		/// Same rules as SetInBufferSize, for the send buffer.
		/// </summary>
		internal void SetOutBufferSize( int k )
		{
			lock ( V )
			{
				bool z = !active;
				if ( !z )
				{
					try
					{
						z = k > 2048;
						if ( z )
						{
							NetworkSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.SendBuffer, k );
						}
					}
					catch( Exception ab )
					{
						String aa = "Could not set OutBufferSize: " + CryptoException.W( ab );
						throw new CryptoException( 700, aa );
					}
				}
				outBufferSize = k;
			}
		}
		internal int GetOutBufferSize()
		{
			int k = outBufferSize;
			return k;
		}
		/// <summary>
		/// Only while inactive. Null or empty clears the local host so OpenSocket binds a wildcard.
		/// A literal address is parsed directly, and in mode 2 it also sets UseIPv6 from its
		/// family. Otherwise the name goes to asynchronous DNS with the new request id, and this
		/// call waits in steps until OnLocalHostResolved stores an address or records a failure.
		/// </summary>
		internal void SetLocalHost( string k )
		{
			lock ( V )
			{
				bool z = !active;

				if ( !z )
				{
					throw new CryptoException( 107, "Cannot change the LocalHost while control is Active." );
				}
				resolveRequestId++;
				LocalAddress = null;
				LocalEndPoint = null;
				localHost = k != null ? k : "";
				z = localHost.Length == 0;
				if ( z )
				{
					return;
				}
				z = !IPAddress.TryParse( k, out LocalAddress );
				if ( !z )
				{
					z = !( IPVersionMode == 2 );
					if ( !z )
					{
						UseIPv6 = LocalAddress.AddressFamily == AddressFamily.InterNetworkV6;
					}
					return;
				}
				tj();
				j = null;
				Dns.BeginGetHostEntry( localHost, localHostResolvedCallback, resolveRequestId );

				while ( LocalAddress == null && j == null )
				{
					tm( 100 );
				}
			}
		}
		/// <summary>
		/// Ignores replies for an older request id. It prefers the first address of the current
		/// family but falls back to the first address of any family, so an IPv4-only host with
		/// UseIPv6 set still yields its IPv4 address; localHost then becomes that address text.
		/// Failures, including an empty address list, are recorded for the waiting setter.
		/// </summary>
		internal void OnLocalHostResolved( IAsyncResult k )
		{
			IPHostEntry z;
			int aa;

			lock ( V )
			{
				bool ad = resolveRequestId.Equals( k.AsyncState );
				if ( !ad )
				{
					return;
				}
				try
				{
					z = Dns.EndGetHostEntry( k );
					LocalAddress = z.AddressList[ 0 ];
					for ( aa = 0; aa < z.AddressList.Length; aa++ )
					{
						ad = z.AddressList[ aa ].AddressFamily == ( UseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork );
						if ( ad )
						{
							LocalAddress = z.AddressList[ aa ];
							break;
						}
					}
					ad = IPVersionMode == 2;
					if ( ad )
					{
						UseIPv6 = LocalAddress.AddressFamily == AddressFamily.InterNetworkV6;
					}
					localHost = LocalAddress.ToString();
				}
				catch( Exception ab )
				{
					j = new CryptoException( ab );
				}
				ArrayCopier.q( V );
			}
		}
		/// <summary>
		/// While active returns the address actually bound; otherwise returns GetLocalHostName
		/// rather than the stored localHost.
		/// </summary>
		internal string GetLocalHost()
		{
			string k;

			lock ( V )
			{
				bool z = !active || NetworkSocket == null;
				if ( !z )
				{
					k = ( ( IPEndPoint )NetworkSocket.LocalEndPoint ).Address.ToString();
				}
				else
				{
					k = GetLocalHostName();
				}
			}

			return k;
		}
		internal void SetLocalPort( int k )
		{
			lock ( V )
			{
				bool z = !active;

				if ( !z )
				{
					throw new CryptoException( 106, "Cannot change the LocalPort at this time. A connection is in progress." );
				}
				LocalEndPoint = null;
				localPort = k;
			}
		}
		/// <summary>
		/// While active reports the bound port, so a configured 0 shows the port the system
		/// assigned.
		/// </summary>
		internal int GetLocalPort()
		{
			int k;
			lock ( V )
			{
				bool z = !active;
				if ( !z )
				{
					k = ( ( IPEndPoint )NetworkSocket.LocalEndPoint ).Port;
				}
				else
				{
					k = localPort;
				}
			}

			return k;
		}
		public virtual void SetRemoteHost( string k )
		{
			bool z;

			lock ( V )
			{
				z = !active || !connectToRemote;

				if ( !z )
				{
					throw new CryptoException( 101, "Cannot change the RemoteHost at this time. A connection is in progress." );
				}

				resolveRequestId++;
				RemoteAddress = null;
				RemoteEndPoint = null;
				remoteHost = k != null ? k : "";
				z = remoteHost.Length == 0;
				if ( z )
				{
					return;
				}

				z = NetworkSocket != null;
				if ( z )
				{
					z = ( int )NetworkSocket.GetSocketOption( SocketOptionLevel.Socket, SocketOptionName.Broadcast ) != 0;
					if ( z )
					{
						NetworkSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.Broadcast, 0 );
					}
				}
				z = k.Equals( "255.255.255.255" );
				if ( z )
				{
					RemoteAddress = IPAddress.Broadcast;
					z = NetworkSocket != null;
					if ( z )
					{
						z = ( int )NetworkSocket.GetSocketOption( SocketOptionLevel.Socket, SocketOptionName.Broadcast ) != 1;
						if ( z )
						{
							NetworkSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1 );
						}
					}
					return;
				}
				z = !IPAddress.TryParse( remoteHost, out RemoteAddress );
				if ( !z )
				{
					z = !( IPVersionMode == 2 );
					if ( !z )
					{
						UseIPv6 = RemoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
						z = LocalAddress == null || LocalAddress.AddressFamily == RemoteAddress.AddressFamily;
						if ( !z )
						{
							LocalAddress = null;
						}
					}
					return;
				}
				j = null;
				Dns.BeginGetHostEntry( remoteHost, remoteHostResolvedCallback, resolveRequestId );

				while ( RemoteAddress == null && j == null )
				{
					tm( 100 );
				}
			}
		}
		/// <summary>
		/// Unlike the local resolver it accepts only an address of the current family, so an
		/// IPv4-only host with UseIPv6 set fails with code 102, recorded for the waiting setter.
		/// Mode 2 then aligns UseIPv6 and drops a mismatched LocalAddress, and remoteHost becomes
		/// the address text.
		/// </summary>
		internal void OnRemoteHostResolved( IAsyncResult k )
		{
			IPHostEntry z;
			int aa;

			lock ( V )
			{
				bool ad = resolveRequestId.Equals( k.AsyncState );
				if ( !ad )
				{
					return;
				}
				try
				{
					z = Dns.EndGetHostEntry( k );
					for ( aa = 0; aa < z.AddressList.Length; aa++ )
					{
						ad = z.AddressList[ aa ].AddressFamily == ( UseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork );
						if ( ad )
						{
							RemoteAddress = z.AddressList[ aa ];
							break;
						}
					}
					ad = IPVersionMode == 2 && RemoteAddress != null;
					if ( ad )
					{
						UseIPv6 = RemoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
						ad = LocalAddress == null || LocalAddress.AddressFamily == RemoteAddress.AddressFamily;
						if ( !ad )
						{
							LocalAddress = null;
						}
					}
					ad = RemoteAddress == null;
					if ( ad )
					{
						throw new CryptoException( 102, ( UseIPv6 ? "IPv6 address" : "Address" ) + " not found for specified host." );
					}

					remoteHost = RemoteAddress.ToString();
				}
				catch( Exception ab )
				{
					j = new CryptoException( ab );
				}
				ArrayCopier.q( V );
			}
		}

		internal string GetRemoteHost()
		{
			string k = remoteHost;
			return k;
		}

		/// <summary>
		/// Clears RemoteEndPoint so the next send or connect rebuilds it with the new port.
		/// </summary>
		internal void SetRemotePort( int k )
		{
			lock ( V )
			{
				bool z = !active || !connectToRemote;

				if ( !z )
				{
					throw new CryptoException( 100, "Cannot change the RemotePort at this time. A connection is in progress." );
				}

				RemoteEndPoint = null;
				remotePort = k;
			}
		}
		internal int GetRemotePort()
		{
			int k = remotePort;
			return k;
		}
		/// <summary>
		/// Disabling does not stop the socket: OnReceive holds each completed datagram until
		/// receiving is enabled again.
		/// </summary>
		public virtual void SetReceiveEnabled( bool k )
		{
			lock ( V )
			{
				receiveEnabled = k;
				ArrayCopier.q( V );
			}
		}
		public virtual bool IsReceiveEnabled()
		{
			bool k = receiveEnabled;
			return k;
		}

		/// <summary>
		/// Arms one asynchronous receive and passes the socket as its state, so OnReceive can spot
		/// completions from a closed or replaced socket. ReceiveEndPoint is reset to the wildcard
		/// of the current family each time. When arming fails, the error goes to OnError and the
		/// loop retries until a receive is armed or NetworkSocket becomes null.
		/// </summary>
		internal void StartReceive()
		{
			bool k = false;
			CryptoException aa;
			bool ab;

			while ( NetworkSocket != null && !k )
			{
				try
				{
					ab = !UseIPv6;
					if ( !ab )
					{
						ReceiveEndPoint = new IPEndPoint( IPAddress.IPv6Any, 0 );
					}
					else
					{
						ReceiveEndPoint = new IPEndPoint( IPAddress.Any, 0 );
					}
					ab = !capturePacketInfo;
					if ( !ab )
					{
						// The message-style receive is used only when packet info is captured,
						// because only it reports the destination address.
						NetworkSocket.BeginReceiveMessageFrom( receiveBuffer, 0, maxPacketSize, SocketFlags.None, ref ReceiveEndPoint, receiveCallback, NetworkSocket );
					}
					else
					{
						NetworkSocket.BeginReceiveFrom( receiveBuffer, 0, maxPacketSize, SocketFlags.None, ref ReceiveEndPoint, receiveCallback, NetworkSocket );
					}

					k = true;
				}
				catch( Exception z )
				{
					aa = new CryptoException( z );
					OnError( aa.o(), aa.n() );
				}
			}
		}

		private void OnReceive( IAsyncResult k )
		{
			int z;
			SocketFlags aa;
			IPPacketInformation ab;
			byte[] ad;
			IPEndPoint af;
			String ag;
			int ah, aj;

			lock ( V )
			{
				bool am = k.AsyncState == NetworkSocket;
				if ( !am )
				{
					return;
				}

				try
				{
					z = 0;
					am = !capturePacketInfo;
					if ( !am )
					{
						aa = SocketFlags.None;
						z = NetworkSocket.EndReceiveMessageFrom( k, ref aa, ref ReceiveEndPoint, out ab );
						// Only this branch updates destinationAddress, so it keeps the last
						// captured value when capture is off.
						destinationAddress = ab.Address;
					}
					else
					{
						z = NetworkSocket.EndReceiveFrom( k, ref ReceiveEndPoint );
					}

					// The loop rechecks after each wait and abandons the datagram if the socket
					// was closed or replaced meanwhile.
					while ( !receiveEnabled )
					{
						ArrayCopier.W( V, 100 );
						am = k.AsyncState == NetworkSocket;
						if ( !am )
						{
							return;
						}
					}

					ad = new byte[ z ];
					Array.Copy( receiveBuffer, 0, ad, 0, z );
					b( z );
					af = ( IPEndPoint ) ReceiveEndPoint;
					ag = af.Address.ToString();
					ah = af.Port;
					OnDataReceived( ad, ag, ah );
					am = k.AsyncState == NetworkSocket;
					if ( !am )
					{
						return;
					}
				}
				catch( Exception ai )
				{
					am = ai is SocketException;
					if ( am )
					{
						aj = ( ( SocketException )ai ).ErrorCode;

						// Would-block and 10038 are ignored silently; 10054 and other socket
						// errors go to RaiseError. Non-socket exceptions are dropped, and
						// receiving is re-armed after all of these.
						switch ( aj )
						{
							case 10035:
							case 10038:
								break;
							case 10054:
								RaiseError( aj, "Destination unreachable (service unavailable?)." );
								break;
							default:
								RaiseError( aj, "Winsock error in recv(): " + ai.Message );
								break;
						}
					}
				}

				StartReceive();
			}
		}
		public virtual void RaiseError( int k, String z )
		{
			OnError( k, z );
		}
		/// <summary>
		/// Hooks for subclasses. OnDataReceived is called from OnReceive and OnSendReady from
		/// WaitForSendReady, both with the shared lock held; the base versions do nothing.
		/// </summary>
		public virtual void OnDataReceived( byte[] k, String z, int aa )
		{
		}
		public virtual void OnSendReady()
		{
		}
		/// <summary>
		/// The base version discards errors; RaiseError and StartReceive report through it.
		/// </summary>
		public override void OnError
			( int k, String z )
		{
		}
	}
}
