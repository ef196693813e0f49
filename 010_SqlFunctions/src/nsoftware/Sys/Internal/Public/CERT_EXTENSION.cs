/*
 * Sequential extension record: a pointer to an object-identifier byte string, a critical flag, and
 * the value as an embedded CRYPT_BLOB.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	//A CERT_EXTENSION.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CERT_EXTENSION {
		
		public unsafe byte* pszObjId;
		
		public bool fCritical;
		
		public CRYPT_BLOB Value;
		
	}
	
}
