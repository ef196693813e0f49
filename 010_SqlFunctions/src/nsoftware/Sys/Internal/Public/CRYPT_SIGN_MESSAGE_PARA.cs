using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	// Specifies the parameters (for a signer or sender) to use when generating a cryptographically signed message.
	[StructLayout(LayoutKind.Sequential)]
	internal struct CRYPT_SIGN_MESSAGE_PARA {
		
		// A DWORD value. Set to the size, in bytes, of the CRYPT_SIGN_MESSAGE_PARA structure.
		public int cbSize;
		
		// A DWORD value that specifies an encoding type.
		public int dwMsgEncodingType;
		
		// A pointer to a CERT_CONTEXT structure that is sending the message.
		public unsafe CERT_CONTEXT* pSigningCert;
		
		// A CRYPT_ALGORITHM_IDENTIFIER structure that specifies a hash algorithm and auxiliary information to use when hashing the message content.
		public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
		
		//Reserved for future use and must be NULL.
		public unsafe void* pvHashAuxInfo;
		
		// The number of certificate contexts in the array pointed to by rgpMsgCert.
		public int cMsgCert;
		
		// An array of certificate contexts, one for each certificate to be included in the message.
		public unsafe CERT_CONTEXT** rgpMsgCert;
		
		// The number of CRL contexts in the rgpMsgCrl array.
		public int cMsgCrl;
		
		// An array of CRL contexts, one for each CRL to be included in the message.
		public unsafe void** rgpMsgCrl;
		
		// The number of authenticated attributes in the rgAuthAttr array.
		public int cAuthAttr;
		
		// An array of CRYPT_ATTRIBUTE structures. Each structure contains an authenticated attribute to include in the message.
		public unsafe void* rgAuthAttr;
		
		// The number of unauthenticated attributes in the rgUnauthAttr array.
		public int cUnauthAttr;
		
		// An array of CRYPT_ATTRIBUTE structures. Each structure contains an unauthenticated attribute to include in the message.
		public unsafe void* rgUnauthAttr;
		
		/// <summary>
		/// Flags for signing; zero selects default behaviour.
		/// </summary>
		public int dwFlags;
		
		// A DWORD value that specifies the CMS content type encoding type.
		public int dwInnerContentType;
	}
	
}
