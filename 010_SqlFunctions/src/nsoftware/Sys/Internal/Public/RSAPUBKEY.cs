using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	//Holds an RSA public key.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct RSAPUBKEY {
		
		//The magic number.
		public int magic;
		
		//The bit length of the key.
		public int bitlen;
		
		//The public exponent.
		public int pubexp;
		
	}
	
}
