/*
 * Results of a detached-signature check, which VerifySignature copies into SmimeMessage.
 */
namespace SqlFunctions {
	internal sealed class ParsedMessage {
		public ChainCertEntry Signer = null;
		public byte[] Content = CryptoSettingsBase.L;
		public string DigestAlgorithm = "";
		public string SmimeCapabilities = "";
		public string SignatureScheme = "";
		public string Headers = "";
	}
}
