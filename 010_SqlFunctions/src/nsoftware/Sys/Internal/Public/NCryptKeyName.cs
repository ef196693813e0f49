using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	
	// Contains information about a cryptography API: next generation (CNG) key.
	[StructLayout(LayoutKind.Sequential, Pack=8), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct NCryptKeyName {
		
		// A pointer to a null-terminated Unicode string that contains the name of the key. If no name is associated with the key, this parameter is NULL.
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszName;
		
		// A pointer to a null-terminated Unicode string that contains the name of the algorithm that the key was created for. This string must contain one of the CNG algorithm identifier constants.
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszAlgid;
		
		// If this is a legacy key—one created before CNG was introduced—this parameter is the value of the legacy key spec.
		public UInt32 dwLegacyKeySpec;
		
		// Indicates if the key is user or machine. 
		public UInt32 dwFlags;
	}
	
}
