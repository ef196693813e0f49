using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	//The extended certificate chain policy status information.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct CERT_CHAIN_POLICY_STATUS {
		
		/// <summary>
		/// Must be set to the size of this struct before the native call.
		/// </summary>
		public int cbSize;
		
		/// <summary>
		/// Nonzero when the chain fails the policy check.
		/// </summary>
		public UInt32 dwError;
		
		/// <summary>
		/// Index of the chain that caused the error; it goes with lElementIndex.
		/// </summary>
		public UInt32 lChainIndex;
		
		public UInt32 lElementIndex;
		
		//A void pointer to a structure associated with the policy. The type of the structure is dependent on the policy check during the rule operation. The pszPolicyOID member can contain that policy OID type.
		public unsafe void* pvExtraPolicyStatus;
	}
	
}
