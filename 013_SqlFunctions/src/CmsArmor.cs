/*
 * Holds the state and markers for reading CMS data framed by BEGIN and END lines, with pending
 * bytes and a buffer.
 */
namespace SqlFunctions
{
	internal sealed class CmsArmor
	{
		bool expectHeader = true;

		bool headerFound = false;

		byte[] pending = (byte[])null;

		int pendingOffset = (int)0;

		int pendingLength = (int)0;

		ByteBuffer2 buffer = new ByteBuffer2();

		public static byte[] BeginMarker = StringUtil.fR("-----BEGIN CMS-----");

		public static byte[] EndMarker = StringUtil.fR("-----END CMS-----");
	}
}
