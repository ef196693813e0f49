using System;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	// Specifies the trust status of the certificate.
	internal struct CERT_TRUST_STATUS {
		//The certificate chain error status. The most significant word is used to return chain engine errors.
		public Int32 dwErrorStatus;
		
		//Contains additional certificate chain status information.
		public Int32 dwInfoStatus;
		
	}
	
}
