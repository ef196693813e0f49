/*
 * Lists the machine's local IPv4 or IPv6 addresses by sending a socket IOControl query and
 * decoding the address list it writes into a byte array.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Runtime.InteropServices;
using System.Net;


namespace SqlFunctions {

	internal sealed class LocalAddressReader {
		internal static ArrayList GetLocalAddresses(bool ipv6) {
			IntPtr buffer =Marshal.AllocHGlobal(2048);
ArrayList           addresses=new ArrayList();
Socket					  socket=null;
if(ipv6) {
				socket=new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.IP);
                } else {
				socket=new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
                }
byte[]           output=new byte[2048];
GCHandle         outputHandle=GCHandle.Alloc(output, GCHandleType.Pinned);
socket.IOControl(0x48000016, new byte[0], output);
// Copied into unmanaged memory so that the count and the entry pointers can be read with Marshal
// offsets.
Marshal.Copy(output, 0, buffer, output.Length);
            int count=Marshal.ReadInt32( buffer, 0);
int            index=0;
// Entries follow the count at one pointer width, and each is two pointer widths long with the
// address pointer first: on 64-bit, entries sit at 8, 24 and 40.
int           offset=IntPtr.Size;
for(; index<count; index++) {
				IntPtr sockAddr=Marshal.ReadIntPtr(new IntPtr( buffer.ToInt64()+offset));
IPAddress       address;
if(ipv6) {
					byte[] bytes=new byte[16];
for(int g=0;g<bytes.Length;g++) {
						// Reads the 16 address bytes at offset 8 and the scope id at 24, as in
						// sockaddr_in6; the IPv4 branch reads 4 bytes at offset 4.
						bytes[g]=Marshal.ReadByte(sockAddr, 8+g);
                        }
address=new IPAddress(bytes);
address.ScopeId=(long)Marshal.ReadInt32(sockAddr, 24);
                } else {
					byte[] bytes=new byte[4];
for(int g=0;g<bytes.Length;g++) {
						bytes[g]=Marshal.ReadByte(sockAddr, 4+g);
                        }
address=new IPAddress(bytes);
                }
addresses.Add(address);
offset+=IntPtr.Size*2;
}
outputHandle.Free();
Marshal.FreeHGlobal(buffer);
ArrayList           result=addresses;
return result;
		}
	}
}
