/*
 * Sequential parameter block of seven ints and two reserved pointers; Marshal.SizeOf gives 36
 * bytes in a 32-bit process and 48 in a 64-bit one, where the pointers after the 28 bytes of ints
 * are aligned to 32.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	//Parameters for the RAS dial dialog.
	[StructLayout(LayoutKind.Sequential), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct MY_RASDIALDLG {
		
		public int dwSize;
		
		public int hwndOwnder;
		
		public int dwFlags;
		
		public int xDlg;
		
		public int yDlg;
		
		public int dwSubEntry;
		
		public int dwError;
		
		public IntPtr reserved1;
		
		public IntPtr reserved2;
		
	}
	
}
