namespace SqlFunctions {
	/// <summary>
    /// Holds a certificate read from a certificate store together with its attributes.
	/// </summary>
	internal sealed class CertificateEntry {
		/// <summary>
		/// Set to the certificate subject for PKCS7 entries and to the localKeyId attribute for
		/// PKCS12 entries.
		/// </summary>
		internal string LocalKeyId = "";
		internal string FriendlyName = "";
		internal X509CertificateData Certificate = null;
		/// <summary>
		/// Starts false, and the shown stores never set it.
		/// </summary>
		internal bool HasKey = false;

		public CertificateEntry() {
		}
	}
}
