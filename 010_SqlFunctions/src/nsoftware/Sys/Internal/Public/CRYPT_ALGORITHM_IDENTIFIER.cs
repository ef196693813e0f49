using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	// A CRYPT_ALGORITHM_IDENTIFIER.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CRYPT_ALGORITHM_IDENTIFIER {
		// An object identifier (OID).
		public unsafe byte* pszObjId;
		
		// A CRYPT_OBJID_BLOB.
		public CRYPT_BLOB Parameters;
	}
}
