namespace SqlFunctions {
	/// <summary>
    /// This class holds information about an X.509 certificate.
	/// </summary>
	internal sealed class CertificateInfo {
		/// <summary>
		/// Every field starts empty rather than null, so getters never return null unless a setter
		/// passes one in.
		/// </summary>
		private byte[] encoded = SessionBase.EmptyBytes;
		private int keySize = 0;
		private string issuer = "";
		private string serialNumber = "";
		private string notBefore = "";
		private string localKeyId = "";
		private string publicKeyAlgorithm = "";
		private string usage = "";
		private string thumbprint = "";
		private string subject = "";
		private string md5Thumbprint = "";
		private string sha1Thumbprint = "";
		private string sha256Thumbprint = "";
		private string signatureAlgorithm = "";
		private string friendlyName = "";
		private bool hasPrivateKey = false;
		private ObjectList extensions = new ObjectList();

        internal CertificateInfo() {
		}

		/// <summary>
		/// Certificate in ASN.1 format.
		/// </summary>
		public byte[] GetEncoded() {
			byte[] value = encoded;
			return value;
		}
		/// <summary>
		/// Certificate in ASN.1 format.
		/// </summary>
		public void SetEncoded(byte[] value) {
			// The encoded bytes are copied through Utf8Encoder.r before being stored.
			encoded = Utf8Encoder.r(value);
		}
		/// <summary>
		/// Issuer of the certificate.
		/// </summary>
		public string GetIssuer() {
			string value = this.issuer;
			return value;
		}
		/// <summary>
		/// Issuer of the certificate.
		/// </summary>
		public void SetIssuer(string value) {
			this.issuer = value;
		}
		/// <summary>
		/// Serial number of the certificate.
		/// </summary>
		public string GetSerialNumber() {
			string value = serialNumber;
			return value;
		}
		/// <summary>
		/// Serial number of the certificate.
		/// </summary>
		public void SetSerialNumber(string value) {
			serialNumber = value;
		}
		/// <summary>
		/// Extensions of the certificate.
		/// </summary>
		public ObjectList GetExtensions() {
			ObjectList value = extensions;
			return value;
		}
		/// <summary>
		/// Extensions of the certificate.
		/// </summary>
		public void SetExtensions(ObjectList value) {
			extensions = value;
		}
		/// <summary>
		/// Starting time when the certificate is valid.
		/// </summary>
		public string GetNotBefore() {
			string value = notBefore;
			return value;
		}
		/// <summary>
		/// Starting time when the certificate is valid.
		/// </summary>
		public void SetNotBefore(string value) {
			notBefore = value;
		}
		/// <summary>
		/// Local key identifier of the certificate.
		/// </summary>
		public string GetLocalKeyId() {
			string value = this.localKeyId;
			return value;
		}
		/// <summary>
		/// Local key identifier of the certificate.
		/// </summary>
		public void SetLocalKeyId(string value) {
			this.localKeyId = value;
		}
		/// <summary>
		/// Algorithm of the public key in the certificate.
		/// </summary>
		public string GetPublicKeyAlgorithm() {
			string value = publicKeyAlgorithm;
			return value;
		}
		/// <summary>
		/// Algorithm of the public key in the certificate.
		/// </summary>
		public void SetPublicKeyAlgorithm(string value) {
			publicKeyAlgorithm = value;
		}
		/// <summary>
		/// Size of the public key in bits.
		/// </summary>
		public void SetKeySize(int value) {
			keySize = value;
		}
		/// <summary>
		/// Key usage of the certificate.
		/// </summary>
		public string GetUsage() {
			string value = usage;
			return value;
		}
		/// <summary>
		/// Key usage of the certificate.
		/// </summary>
		public void SetUsage(string value) {
			usage = value;
		}
		/// <summary>
		/// Thumbprint of the certificate.
		/// </summary>
		public string GetThumbprint() {
			string value = thumbprint;
			return value;
		}
		/// <summary>
		/// Thumbprint of the certificate.
		/// </summary>
		public void SetThumbprint(string value) {
			thumbprint = value;
		}
		/// <summary>
		/// Subject the certificate was issued for.
		/// </summary>
		public string GetSubject() {
			string value = subject;
			return value;
		}
		/// <summary>
		/// Subject the certificate was issued for.
		/// </summary>
		public void SetSubject(string value) {
			subject = value;
		}
		/// <summary>
		/// Stores the MD5 thumbprint of the certificate.
		/// </summary>
		public void SetMd5Thumbprint(string value) {
			md5Thumbprint = value;
		}
		/// <summary>
		/// Stores the SHA1 thumbprint of the certificate.
		/// </summary>
		public void SetSha1Thumbprint(string value) {
			sha1Thumbprint = value;
		}
		/// <summary>
		/// Stores the SHA256 thumbprint of the certificate.
		/// </summary>
		public void SetSha256Thumbprint(string value) {
			sha256Thumbprint = value;
		}
		/// <summary>
		/// Friendly name of the certificate.
		/// </summary>
		public string GetFriendlyName() {
			string value = friendlyName;
			return value;
		}
		/// <summary>
		/// Friendly name of the certificate.
		/// </summary>
		public void SetFriendlyName(string value) {
			friendlyName = value;
		}

        /// <summary>
		/// Stores the signature algorithm used to sign the certificate.
		/// </summary>
		public void SetSignatureAlgorithm(string value)
        {
            signatureAlgorithm = value;
        }
        /// <summary>
		/// Specifies whether a private key is available for the certificate.
		/// </summary>
		public bool GetHasPrivateKey() {
			bool value = hasPrivateKey;
			return value;
		}
		/// <summary>
		/// Specifies whether a private key is available for the certificate.
		/// </summary>
		public void SetHasPrivateKey(bool value) {
			hasPrivateKey = value;
		}
	}
}
