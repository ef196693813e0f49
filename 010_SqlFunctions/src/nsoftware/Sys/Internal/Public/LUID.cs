/*
 * Two private 32-bit ints, low part before high part, form an 8-byte sequential value with no
 * members to read them.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	//A locally unique identifier.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct LUID {
		
		private int LowPart;
		
		private int HighPart;
		
	}
	
}
