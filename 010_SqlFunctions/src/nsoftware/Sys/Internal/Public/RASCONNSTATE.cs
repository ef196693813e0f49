using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// Indicates the state of a connection activity.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal enum RASCONNSTATE {
		
		//Opening port.
		RASCS_OpenPort = 0,
		
		//Port has connected to device.
		RASCS_PortOpened = 1,
		
		//Conecting to device.
		RASCS_ConnectDevice = 2,
		
		//Device has connected.
		RASCS_DeviceConnected = 3,
		
		//All devices in conjugated has connected.
		RASCS_AllDevicesConnected = 4,
		
		//Starting link-level authentication.
		RASCS_Authenticate = 5,
		
		//Notify caller of authentication event (non-interactive.)
		RASCS_AuthNotify = 6,
		
		//Authentication failed; loop back if needed.
		RASCS_AuthRetry = 7,
		
		//Caller requested a callback.
		RASCS_AuthCallback = 8,
		
		//Change server-side password.
		RASCS_AuthChangePassword = 9,
		
		/// <summary>
		/// States 10 to 12 continue the authentication stage.
		/// </summary>
		RASCS_AuthProject = 10,
		
		RASCS_AuthLinkSpeed = 11,
		
		RASCS_AuthAck = 12,
		
		//Preparing to re-authenticate
		RASCS_ReAuthenticate = 13,
		
		//Authentication completed successfully.
		RASCS_Authenticated = 14,
		
		//Awaiting callback.
		RASCS_PrepareForCallback = 15,
		
		//Waiting for modem to reset before dialing a callback.
		RASCS_WaitForModemReset = 16,
		
		//Waiting for server to callback.
		RASCS_WaitForCallback = 17,
		
		/// <summary>
		/// Projection is complete, and the link may still have more steps.
		/// </summary>
		RASCS_Projected = 18,
		
		RASCS_StartAuthentication = 19,
		
		/// <summary>
		/// The callback step is done.
		/// </summary>
		RASCS_CallbackComplete = 20,
		
		//Logging into the network
		RASCS_LogonNetwork = 21,
		
		//Subentry has connected.
		RASCS_SubEntryConnected = 22,
		
		//Subentry has disconnected.
		RASCS_SubEntryDisconnected = 23,
		
		/// <summary>
		/// Values from 4096 mark paused states and values from 8192 mark final states; RASCS_PAUSED
		/// and RASCS_DONE reuse those base values.
		/// </summary>
		RASCS_Interactive = 4096,
		
		//Retry authentication.
		RASCS_RetryAuthentication = 4097,
		
		/// <summary>
		/// The caller has supplied the callback number.
		/// </summary>
		RASCS_CallbackSetByCaller = 4098,
		
		//Client has been disconnected because your password has expired on the server you are calling.
		RASCS_PasswordExpired = 4099,
		
		//Successfully connected.
		RASCS_Connected = 8192,
		
		// Connection has closed.
		RASCS_Disconnected = 8193,
		
		/// <summary>
		/// Shares its value with RASCS_Interactive, so testing against this value matches both
		/// names.
		/// </summary>
		RASCS_PAUSED = 4096,
		
		//RASDial finished.
		RASCS_DONE = 8192,
		
	}
	
}
