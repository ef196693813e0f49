/*
 * Embeds an algorithm identifier and a bit blob of key bytes by value, in that order; CERT_INFO
 * and CERT_REQUEST_INFO both embed this struct.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	// A CERT_PUBLIC_KEY_INFO which holds public key information.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CERT_PUBLIC_KEY_INFO {
		
		public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
		
		public CRYPT_BIT_BLOB PublicKey;
		
	}
	
}
