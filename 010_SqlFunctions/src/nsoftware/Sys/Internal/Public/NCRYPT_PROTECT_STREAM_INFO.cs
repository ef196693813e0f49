using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	// Specifies the callback function used by streaming operations and the application-defined value to be passed to the callback function, if one is specified.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct NCRYPT_PROTECT_STREAM_INFO {
		
		// A pointer to a calling application-defined callback function, of type PFNCryptStreamOutputCallback, that will receive the output of a streaming operation.
		public WinSSL.PFNCryptStreamOutputCallbackDelegate pfnStreamOutput;
		
		// A pointer to a calling application-defined callback context that is passed to the callback function. If no callback context is supplied, this parameter is set to NULL. The callback context can be a pointer to a value, string, structure, or other type.
		public IntPtr pvCallbackCtxt;
	}
	
}
