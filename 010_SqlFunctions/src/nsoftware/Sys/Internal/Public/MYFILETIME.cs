using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	//A 64-bit file time split into two 32-bit parts.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct MYFILETIME {
		
		//The low-order part of the file time.
		public UInt32 dwLowDateTime;
		
		//The high-order part of the file time.
		public UInt32 dwHighDateTime;
		
	}
	
}
