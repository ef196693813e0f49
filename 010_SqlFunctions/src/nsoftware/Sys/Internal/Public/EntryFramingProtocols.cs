using System;
using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// Specifies the framing protocols supported by this RAS entry.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum EntryFramingProtocols {
		//PPP
		RASFP_Ppp = 0x00000001,
		
		//SLIP
		RASFP_Slip = 0x00000002,
		
		//Serial Asynchronous Interface Module (SAIM) framing. Obsolete.
		RASFP_Ras = 0x00000004,
		
	}
	
}
