/*
 * Holds what VerifySigner found: signer certificate, digest name and value, signature algorithm,
 * capabilities and signing time.
 */
namespace SqlFunctions
{
	internal sealed class VerificationResult
	{
		public VerificationResult()
		{
		}

		public Certificate SignerCertificate = null;

		public byte[] DigestValue = SynchronizedComponent.EmptyBytes;

		public string DigestAlgorithm = "";

		public string SmimeCapabilities = "";

		public string SignatureAlgorithm = "";

		public string SigningTime = "";
	}
}
