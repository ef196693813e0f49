using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// Specifies dialing properties
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum RDEOptions {
		
		//Display phone number with prefix and suffix.
		RDEOPT_UsePrefixSuffix = 0x00000001,
		
		/// <summary>
		/// Reports paused states to the caller.
		/// </summary>
		RDEOPT_PausedStates = 0x00000002,
		
		/// <summary>
		/// Leaves the modem speaker setting as it is.
		/// </summary>
		RDEOPT_IgnoreModemSpeaker = 0x00000004,
		
		/// <summary>
		/// Turns the modem speaker on; only takes effect when IgnoreModemSpeaker is clear.
		/// </summary>
		RDEOPT_SetModemSpeaker = 0x00000008,
		
		/// <summary>
		/// Leaves the software compression setting as it is.
		/// </summary>
		RDEOPT_IgnoreSoftwareCompression = 0x00000010,
		
		/// <summary>
		/// Turns software compression on; only takes effect when IgnoreSoftwareCompression is
		/// clear.
		/// </summary>
		RDEOPT_SetSoftwareCompression = 0x00000020,
		
		/// <summary>
		/// Shows no window once the connection is made.
		/// </summary>
		RDEOPT_DisableConnectedUI = 0x00000040,
		
		/// <summary>
		/// Shows no window while reconnecting.
		/// </summary>
		RDEOPT_DisableReconnectUI = 0x00000080,
		
		//Disable reconnect responsibilities.
		RDEOPT_DisableReconnect = 0x00000100,
		
		//Do not ask for the user's connection credentials.
		RDEOPT_NoUser = 0x00000200,
		
		//Pause after RasDial function script processing is finished.
		RDEOPT_PauseOnScript = 0x00000400,
		
		//Use connection as the router's default WAN connection.
		RDEOPT_Router = 0x00000800,
		
		//Return after executing the user-supplied dial handler.
		RDEOPT_CustomDial = 0x00001000,
		
		/// <summary>
		/// Runs the user-supplied script in place of the built-in one.
		/// </summary>
		RDEOPT_UseCustomScripting = 0x00002000,
		
	}
	
}
