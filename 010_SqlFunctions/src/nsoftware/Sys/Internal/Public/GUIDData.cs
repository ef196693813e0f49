/*
 * Eight single-byte fields in sequence, head and then byte1 to byte7, form an 8-byte block with no
 * padding, which GUID embeds as its tail.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	//The final eight bytes of a GUID.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct GUIDData {
		
		public byte head;
		
		public byte byte1;
		
		public byte byte2;
		
		public byte byte3;
		
		public byte byte4;
		
		public byte byte5;
		
		public byte byte6;
		
		public byte byte7;
		
	}
	
}
