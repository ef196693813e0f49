using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// Specifies RAS entry options.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum EntryOptions {
		
		//Uses country and area codes in the phone number.
		RASEO_UseCountryAndAreaCodes = 0x00000001,
		
		//Use specified IP address.
		RASEO_SpecificIpAddr = 0x00000002,
		
		//Use specified name servers.
		RASEO_SpecificNameServers = 0x00000004,
		
		//IP header compression.
		RASEO_IpHeaderCompression = 0x00000008,
		
		//Use default gateway on remote network.
		RASEO_RemoteDefaultGateway = 0x00000010,
		
		//Disable Link Control Protocol (LCP) extensions.
		RASEO_DisableLcpExtensions = 0x00000020,
		
		/// <summary>
		/// Opens a terminal window before dialing.
		/// </summary>
		RASEO_TerminalBeforeDial = 0x00000040,
		
		/// <summary>
		/// Opens a terminal window after dialing.
		/// </summary>
		RASEO_TerminalAfterDial = 0x00000080,
		
		//Display modem lights.
		RASEO_ModemLights = 0x00000100,
		
		//Enable software compression.
		RASEO_SwCompression = 0x00000200,
		
		/// <summary>
		/// Allows only encrypted password authentication.
		/// </summary>
		RASEO_RequireEncryptedPw = 0x00000400,
		
		//Use MS encrypted authentication.
		RASEO_RequireMsEncryptedPw = 0x00000800,
		
		//Use data encryption. Requires that either RASEO_RequireEncryptedPw or RASEO_RequireMsEncryptedPw is also enabled.
		RASEO_RequireDataEncryption = 0x00001000,
		
		/// <summary>
		/// Logs on to the network after the link is up.
		/// </summary>
		RASEO_NetworkLogon = 0x00002000,
		
		//Use Windows logon credentials.
		RASEO_UseLogonCredentials = 0x00004000,
		
		//Use alternate phone numbers.
		RASEO_PromoteAlternates = 0x00008000,
		
		/// <summary>
		/// Keeps file-based settings tied to the user who made the entry.
		/// </summary>
		RASEO_SecureLocalFiles = 0x00010000,
		
	}
	
}
