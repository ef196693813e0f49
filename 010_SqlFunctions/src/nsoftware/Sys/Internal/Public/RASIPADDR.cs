/*
 * Four single-byte fields, a through d, hold the address parts in order and pack into exactly 4
 * bytes with no padding.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	//An IPv4 address, one byte per part.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct RASIPADDR {
		
		public byte a;
		
		public byte b;
		
		public byte c;
		
		public byte d;
		
	}
	
}
