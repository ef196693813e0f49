using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace SqlFunctions {
	/// <summary>
    /// Holds an encrypted private key read from a PKCS12 file.
	/// </summary>
	internal sealed class KeyEntry {
		/// <summary>
		/// Taken from the localKeyId attribute, so it matches CertificateEntry.LocalKeyId of the
		/// paired certificate.
		/// </summary>
		internal string Alias = "";
		internal string FriendlyName = "";
		internal EncryptedPrivateKeyInfo EncryptedKey = null;

		public KeyEntry() {
		}
	}
}
