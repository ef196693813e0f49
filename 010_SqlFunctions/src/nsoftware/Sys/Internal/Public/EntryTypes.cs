using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// Specifies the type of RAS entry.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum EntryTypes {
		//Phone Line such as a modem
		RASET_Phone = 1,
		
		//VPN
		RASET_Vpn = 2,
		
		//Direct serial or parallel connection.
		RASET_Direct = 3,
		
		//Internet
		RASET_Internet = 4,
		
	}
	
}
