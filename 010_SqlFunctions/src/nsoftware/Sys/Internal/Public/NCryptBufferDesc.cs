using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	//Contains an array of buffer descriptions.
	[StructLayout(LayoutKind.Sequential, Pack = 8), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct NCryptBufferDesc {
		
		//The version number.
		public UInt32 ulVersion;
		
		//The number of buffers in the array.
		public UInt32 cBuffers;
		
		//A pointer to an array of BCryptBuffer structures.
		public unsafe BCryptBuffer* pBuffers;
		
	}
	
}
