using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	// A CRYPT_BLOB structure, which is used as the base type for all BLOBs structures in the API. It consists of two members, a 32-bit byte count variable and an 8-bit byte pointer.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CRYPT_BLOB {
		
		// The number of bytes in the data structure.
		public int cbData;
		
		// A pointer to the data.
		public IntPtr pbData;
		
	}
	
}
