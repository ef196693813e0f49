using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	// A CRYPT_BIT_BLOB.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CRYPT_BIT_BLOB {
		// The number of bytes in the bit field.
		public int cbData;
		
		// A bit field array.
		public unsafe byte* pbData;
		
		// The number of bits in the last byte that are unused.
		public int cUnusedBits;
		
	}
	
}
