using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// Specifies the protocols supported by this RAS entry.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum EntryProtocols {
		//NetBEUI
		RASNP_NetBEUI = 0x00000001,
		
		//IPX
		RASNP_Ipx = 0x00000002,
		
		//IP
		RASNP_Ip = 0x00000004,
		
	}
	
}
