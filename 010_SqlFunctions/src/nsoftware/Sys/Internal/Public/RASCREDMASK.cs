using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// Bits that pick which credential fields are set; they may be combined.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum RASCREDMASK {
		
		//RASCREDENTIALS member szUserName is to be set.
		RASCM_UserName = 0x00000001,
		
		//RASCREDENTIALS member szPassword is to be set.
		RASCM_Password = 0x00000002,
		
		//RASCREDENTIALS member szDomain is to be set.
		RASCM_Domain = 0x00000004,
		
	}
	
}
