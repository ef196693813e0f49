using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// Indicates the RAS state to listen for. 
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum RASNOTIFICATION {
		
		//Signal when a connection has been made or is being dropped.
		RASCN_Connection = 0x00000001,
		
		//Signal when a line is dropping.
		RASCN_Disconnection = 0x00000002,
		
		//Signal when a sub-connection has been added to a multilink connection.
		RASCN_BandwidthAdded = 0x00000004,
		
		//Signal when a sub-connection has been removed from a multilink connection.
		RASCN_BandwidthRemoved = 0x00000008,
		
		//All notification types.
		RASCN_All = RASCN_Connection | RASCN_Disconnection | RASCN_BandwidthAdded | RASCN_BandwidthRemoved,
		
	}
	
}
