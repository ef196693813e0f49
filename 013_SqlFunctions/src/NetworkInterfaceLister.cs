/*
 * Lists the local addresses of one family by calling IOControl, with a fixed control code, on a
 * new socket of that family and walking the reply. The 2048-byte reply is copied into unmanaged
 * memory and read as a 32-bit count. From offset IntPtr.Size it is then read as records two
 * pointers wide, whose first pointer leads to a socket address.
 */
using System;
using System.IO;
using System.Net;
using System.Collections;
using System.Net.Sockets;
using System.Runtime.InteropServices;
namespace SqlFunctions 
{
	internal sealed  class NetworkInterfaceLister
	{
		/// <summary> 
		/// Returns a list of IP addresses assigned to network devices. 
		/// </summary>
		/// <param name="ipv6">
		/// True to return only IP v6 addresses.
		/// False to return only IP v4 addresses.
		/// </param>
		internal static System.Collections.ArrayList ListAddresses(bool ipv6)
		{
			IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(2048);
			System.Collections.ArrayList addresses = new System.Collections.ArrayList();
			System.Net.Sockets.Socket socket = null;
			if (ipv6)
			{
				socket = new System.Net.Sockets.Socket(AddressFamily.InterNetworkV6, SocketType.Stream, System.Net.Sockets.ProtocolType.IP);
			}
			else
			{
				socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.IP);
			}
			byte[] output = new byte[2048];
			GCHandle outputHandle = GCHandle.Alloc(output, GCHandleType.Pinned);
			socket.IOControl(unchecked((int)0x48000016), new byte[]{
}, output);
			Marshal.Copy(output, 0, buffer, output.Length);
			int count = Marshal.ReadInt32(buffer, 0);
			int index = 0;
			// With 8-byte pointers, records start at offset 8 and follow every 16 bytes.
			int offset = System.IntPtr.Size;
			for (; (index < count); )
			{
				IntPtr socketAddress = Marshal.ReadIntPtr(new IntPtr(buffer.ToInt64() + offset));
				IPAddress address;
				if (ipv6)
				{
					Byte[] bytes = new byte[16];
					for (int i = 0; (i < bytes.Length); i++)
					{
						// IPv6 bytes come from offsets 8 to 23 of the socket address, and the
						// scope id from offset 24 (0x18).
						bytes[i] = Marshal.ReadByte(socketAddress, 8 + i);
					}
					address = new System.Net.IPAddress(bytes);
					address.ScopeId = (long)Marshal.ReadInt32(socketAddress, 0x18);
				}
				else
				{
					Byte[] bytes = new byte[4];
					for (int i = 0; (i < bytes.Length); i++)
					{
						// IPv4 bytes come from offsets 4 to 7 of the socket address.
						bytes[i] = Marshal.ReadByte(socketAddress, 4 + i);
					}
					address = new System.Net.IPAddress(bytes);
				}
				addresses.Add(address);
				index++;
				offset += System.IntPtr.Size * 2;
			}
			outputHandle.Free();
			System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
			return (System.Collections.ArrayList)addresses;
		}
	}
}
