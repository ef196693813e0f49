/*
 * Sequential buffer descriptor of byte count, buffer type and a pointer to the bytes;
 * NCryptBufferDesc points to an array of these.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	//A BCryptBuffer.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct BCryptBuffer {
		
		public UInt32 cbBuffer;
		
		public UInt32 BufferType;
		
		public IntPtr pvBuffer;
		
	}
	
}
