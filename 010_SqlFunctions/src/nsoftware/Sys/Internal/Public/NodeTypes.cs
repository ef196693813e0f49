using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	//Contains information about NodeTypes
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum NodeTypes {
		//broadcast node
		BROADCAST_NODETYPE = 1,
		
		//point-to-point node
		PEER_TO_PEER_NODETYPE = 2,
		
		//mixed node
		MIXED_NODETYPE = 4,
		
		//hybrid mode
		HYBRID_NODETYPE = 8,
		
	}
	
}
