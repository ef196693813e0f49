/*
 * Sequential layout of a certificate request: version, subject name blob, embedded public key
 * info, then an attribute count with an untyped pointer to the attribute array.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	//A CERT_REQUEST_INFO.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CERT_REQUEST_INFO {
		
		public Int32 dwVersion;
		
		public CRYPT_BLOB Subject;
		
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		
		public Int32 cAttribute;
		
		public unsafe void* rgAttribute;
		
	}
	
}
