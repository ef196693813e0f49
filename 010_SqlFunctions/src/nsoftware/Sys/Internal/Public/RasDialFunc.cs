using System.Security.Permissions;

namespace nsoftware.Sys.Internal.Public {
	// A delegate to be used as a callback for RasDial.
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal delegate void RasDialFunc(int unMsg, int rasconnstate, int dwError);
	
}
