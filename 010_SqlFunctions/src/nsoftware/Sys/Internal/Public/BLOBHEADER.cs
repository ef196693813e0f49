/*
 * Sequential header of two bytes, a short and an int for type, version, reserved field and key
 * algorithm id, packing into 8 bytes without padding.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct BLOBHEADER {
		
		internal byte bType;
		
		internal byte bVersion;
		
		internal short reserved;
		
		internal int aiKeyAlg;
		
	}
	
}
