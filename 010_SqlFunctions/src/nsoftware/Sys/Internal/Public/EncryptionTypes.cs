using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// Specifies a RAS server's encryption requirements.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum EncryptionTypes {
		
		//No encryption is required (equiv. to RASEO_RequireDataEncryption not set)
		ET_None = 0x00000000,
		
		//Encryption is required. (equiv. to RASEO_RequireDataEncryption set)
		ET_Require = 0x00000001,
		
		//Maximum encryption is required.
		ET_RequireMax = 0x00000002,
		
		//Encryption is optional (equiv. to RASEO_RequireDataEncryption not set)
		ET_Optional = 0x00000003,
		
	}
	
}
