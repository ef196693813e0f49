using System.Security;

namespace SqlFunctions {
	/// <summary>
    /// Compression codec.
	/// </summary>
	internal sealed class DeflateCodec : CompressionBase {
		/// <summary>
		/// All behavior comes from CompressionBase.
		/// </summary>
		public DeflateCodec() {
		}
	}
}
