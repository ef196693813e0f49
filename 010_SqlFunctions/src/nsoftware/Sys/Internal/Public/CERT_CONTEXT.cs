using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	// The CERT_CONTEXT structure exposes, as a single data structure, all three elements of a certificate, both the encoded and decoded representations of the certificate, as well as a handle to the certificate store containing all the elements in the certificate context.
	[StructLayout(LayoutKind.Sequential)]
	internal struct CERT_CONTEXT {
		
		/// <summary>
		/// Encoding type used for pbCertEncoded.
		/// </summary>
		public int dwCertEncodingType;
		
		/// <summary>
		/// Encoded certificate bytes; cbCertEncoded gives their length.
		/// </summary>
		public unsafe byte* pbCertEncoded;
		
		public UInt32 cbCertEncoded;
		
		/// <summary>
		/// Decoded form of the same certificate.
		/// </summary>
		public unsafe CERT_INFO* pCertInfo;
		
		public unsafe void* hCertStore;
	}
	
}
