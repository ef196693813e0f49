/*
 * Mirrors a certificate's parsed fields in sequential layout: version, serial number, signature
 * algorithm, issuer and subject blobs, validity times as MYFILETIME, public key info and unique
 * ids, then an extension count and pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
		
	//The CERT_INFO structure contains all the information in a certificate. It is an unmanaged structure.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CERT_INFO {
		
		public UInt32 dwVersion;
		
		public CRYPT_BLOB SerialNumber;
		
		public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
		
		public CRYPT_BLOB Issuer;
		
		public MYFILETIME NotBefore;
		
		public MYFILETIME NotAfter;
		
		public CRYPT_BLOB Subject;
		
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		
		public CRYPT_BIT_BLOB IssuerUniqueId;
		
		public CRYPT_BIT_BLOB SubjectUniqueId;
		
		public UInt32 cExtension;
		
		/// <summary>
		/// Points to an array of cExtension CERT_EXTENSION records, as in the CryptoAPI layout this
		/// struct mirrors.
		/// </summary>
		public unsafe CERT_EXTENSION* rgExtension;
		
	}
	
}
