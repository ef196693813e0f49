/*
 * Splits a 16-byte identifier into a 4-byte int, two 2-byte shorts and the 8 bytes of GUIDData,
 * laid out sequentially: 4 + 2 + 2 + 8 = 16.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	//A globally unique identifier.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct GUID {
		
		public int Data1;
		
		public short Data2;
		
		public short Data3;
		
		public GUIDData Data8;
		
	}
	
}
