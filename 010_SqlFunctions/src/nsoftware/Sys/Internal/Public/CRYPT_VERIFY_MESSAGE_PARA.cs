using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	// Specifies the parameters to use when verifying a cryptographically signed message.
	[StructLayout(LayoutKind.Sequential)]
	internal struct CRYPT_VERIFY_MESSAGE_PARA {
		
		// The size, in bytes, of the CRYPT_VERIFY_MESSAGE_PARA structure.
		public Int32 cbSize;
		
		// A DWORD value that specifies the type of encoding to use.
		public Int32 dwMsgAndCertEncodingType;
		
		// A CSP handle. This member is optional. This CSP is only used if the verification routine needs to find the CSP for any of the provider information for any signers.
		public IntPtr hCryptProv;
		
		// A PFN_CRYPT_GET_SIGNER_CERTIFICATE value that points to a callback to use to determine the certificate used to verify the signature. This member is optional. If the message's signer is included in the message's certificate list (rgpbCert in CMSG_SIGNED parameters), then it is not required. Using this parameter enables a different source of certificates of the CMSG_SIGNER_CERT_ID group of signer identifier types.
		public SystemCrypto.CryptGetSignerCertificateCallbackDelegate pfnGetSignerCertificate;
		
		// A PVOID value that is used to pass callback-specific information. This member is only used if pfnGetSignerCertificate is specified.
		public IntPtr pvGetArg;
	}
}
