/*
 * Signs data with RSA in two steps, run in order by Execute. PrepareHash digests the input (a
 * file, a byte buffer or a supplied stream) with the algorithm chosen by digestId, or falls back
 * to a hash value that is already set. Sign then loads the key and signs that hash through
 * RsaEngine. The key comes from the RsaKeyParameters in key, or from the certificate when key is
 * empty. Stream ownership flags decide which streams CloseStreams closes, and progress goes to an
 * optional listener.
 */
namespace SqlFunctions
{
	using System;

	using System.IO;

	using System.Security.Cryptography;

	internal sealed class RsaTask : SynchronizedComponent
	{
		private RsaEngine engine;

		protected internal ByteBuffer3 InputBuffer = new ByteBuffer3();

		private LogBuilder signature = new LogBuilder();

		private LogBuilder hashValue = new LogBuilder();

		private int digestId;

		private Certificate certificate = null;

		private long totalLength;

		private long processedLength;

		private Certificate certificate2 = null;

		private Certificate certificate3 = null;

		private bool overwrite = false;

		private bool hexEncoding = true;

		private LogBuilder inputFile = new LogBuilder();

		private LogBuilder outputFile = new LogBuilder();

		private IRsaListener listener = null;

		private int keySize;

		private int saltLength = -1;

		private bool usePss = false;

		private bool checkDigestInfo = true;

		private ByteBuffer3 inputData = new ByteBuffer3();

		private LogBuilder outputData = new LogBuilder();

		protected internal StreamWrapper2 InputSource = null;

		private StreamWrapper2 outputSink = null;

		private bool useOaep = false;

		private LogBuilder oaepParams = new LogBuilder();

		private LogBuilder mgfHashAlgorithm = new LogBuilder();

		private bool closeInput = false;

		private bool closeOutput = false;

		private bool closeInputAfterProcessing = true;

		private bool closeOutputAfterProcessing = true;

		private RsaKeyParameters key = new RsaKeyParameters();

		private RsaKeyParameters altKey = new RsaKeyParameters();

		private RsaKeyParameters extraKey = new RsaKeyParameters();

		/// <summary>
		/// The engine is created with a 1024-bit default before ResetState, because ResetState
		/// calls engine.ResetAlgorithm. The MGF1 hash name is set after the reset.
		/// </summary>
		public RsaTask(object a, object q) : base(q)
		{

			if (a is IRsaListener)
			{

				listener = (IRsaListener) a;

			}

			this.keySize = 1024;

			engine = new RsaEngine(CryptoHelper.CreateRsaAlgorithm("rsa"), this.keySize);

			saltLength = -1;

			usePss = false;

			checkDigestInfo = true;

			ResetState();

			this.mgfHashAlgorithm.K("SHA256");
		}

		public byte[] GetSignature()
		{

			byte[] a = signature.m();

			return a;
		}

		public void SetDigestId(int a)
		{

			digestId = a;

		}

		public void AppendData(byte[] a)
		{

			hashValue.Q();

			inputData.SetContent(a);

		}

		/// <summary>
		/// Returns the MGF1 hash algorithm name, which the MGF1HashAlgorithm setting reads.
		/// </summary>
		public string GetKeySize()
		{

			string a = this.mgfHashAlgorithm.J();

			return a;
		}

		public void SetHashAlgorithmName(string a)
		{

			this.mgfHashAlgorithm.K(a);

		}

		public string GetOaepParams2()
		{

			string a = oaepParams.J();

			return a;
		}

		public void SetCharset(string a)
		{

			oaepParams.K(a);

		}

		public void SetCertificate(Certificate a)
		{

			certificate = a;

		}

		/// <summary>
		/// A true a.Q() returns the current value, or a fixed string for ExchangeAlgorithm and
		/// SignatureAlgorithm; otherwise the value from the reader is stored. Unlisted names go to
		/// the base class.
		/// </summary>
		protected internal override string ApplyConfig(ConfigReader a)
		{

			if (a.c("UseOAEP"))
			{

				if (a.Q())
				{

					return string.Concat(useOaep);

				}
				else
				{

					useOaep = a.c();

					return "";

				}

			}
			else if (a.c("UsePSS"))
			{

				if (a.Q())
				{

					return string.Concat(usePss);

				}
				else
				{

					usePss = a.c();

					return "";

				}

			}
			else if (a.c("SaltLength"))
			{

				if (a.Q())
				{

					return string.Concat(saltLength);

				}
				else
				{

					saltLength = a.e();

					return "";

				}

			}
			else if (a.c("KeySize"))
			{

				if (a.Q())
				{

					return string.Concat(this.keySize);

				}
				else
				{

					this.keySize = a.e();

					return "";

				}

			}
			else if (a.c("ExchangeAlgorithm"))
			{

				if (a.Q())
				{

					return "RSA-PKCS1-KeyEx";

				}
				else
				{

					return base.ApplyConfig(a);

				}

			}
			else if (a.c("SignatureAlgorithm"))
			{

				if (a.Q())
				{

					return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";

				}
				else
				{

					return base.ApplyConfig(a);

				}

			}
			else if (a.c("CloseInputStreamAfterProcessing"))
			{

				if (a.Q())
				{

					return string.Concat(closeInputAfterProcessing);

				}
				else
				{

					closeInputAfterProcessing = a.c();

					return "";

				}

			}
			else if (a.c("CloseOutputStreamAfterProcessing"))
			{

				if (a.Q())
				{

					return string.Concat(closeOutputAfterProcessing);

				}
				else
				{

					closeOutputAfterProcessing = a.c();

					return "";

				}

			}
			else if (a.c("KeyFormat"))
			{

				if (a.Q())
				{

					return string.Concat(this.key.GetKeyFormat());

				}
				else
				{

					// The same key format is given to all three key objects, and a.e() is read
					// once for each.
					this.key.SetKeyFormat(a.e());

					extraKey.SetKeyFormat(a.e());

					this.altKey.SetKeyFormat(a.e());

					return "";

				}

			}
			else if (a.c("UseFIPSCompliantAPI"))
			{

				if (a.Q())
				{

					return base.ApplyConfig(a);

				}
				else
				{

					// When the FIPS setting actually changes, a new engine is built with the
					// current keySize, and the previously imported key is dropped.
					if (SynchronizedComponent.FipsCompliant != a.c())
					{

						base.ApplyConfig(a);

						engine = new RsaEngine(CryptoHelper.CreateRsaAlgorithm("rsa"), this.keySize);

					}

					return "";

				}

			}
			else if (a.c("MGF1HashAlgorithm"))
			{

				if (a.Q())
				{

					return GetKeySize() ?? "";

				}
				else
				{

					SetHashAlgorithmName(a.O());

					return "";

				}

			}
			else if (a.c("OAEPparams"))
			{

				if (a.Q())
				{

					return GetOaepParams2() ?? "";

				}
				else
				{

					SetCharset(a.O());

					return "";

				}

			}
			else if (a.c("CheckDigestInfo"))
			{

				if (a.Q())
				{

					return string.Concat(checkDigestInfo);

				}
				else
				{

					checkDigestInfo = a.c();

					return "";

				}

			}
			else
			{

				return base.ApplyConfig(a);

			}
		}

		public void Execute()
		{

			this.PrepareHash();

			this.Sign();

		}

		/// <summary>
		/// Clears the key material and buffers, closes owned streams and restores defaults.
		/// digestId 2 selects SHA256 in CryptoHelper.GetDigestName. hexEncoding ends up false here,
		/// even though its field starts true.
		/// </summary>
		protected internal void ResetState()
		{

			engine.ResetAlgorithm();

			InputBuffer.Clear();

			this.key.ClearBuffers();

			this.altKey.ClearBuffers();

			extraKey.ClearBuffers();

			hashValue.Q();

			signature.Q();

			inputData.Clear();

			outputData.Q();

			inputFile.Q();

			outputFile.Q();

			CloseStreams();

			digestId = 2;

			useOaep = false;

			overwrite = false;

			hexEncoding = false;

			totalLength = (processedLength = 0L);

		}

		/// <summary>
		/// Explicit key parameters take precedence over the certificate, and the certificate is
		/// used only when key is empty. Import failures become TlsException.
		/// </summary>
		private void LoadKey()
		{

			bool a = certificate != null;

			if (this.key.IsEmpty() && !a)
			{

				throw new TlsException(102, "No Key specified.");

			}

			System.Security.Cryptography.RSAParameters q = default(System.Security.Cryptography.RSAParameters);

			if (a && this.key.IsEmpty())
			{

				q = GetCertificateParameters(certificate, false);

			}
			else
			{

				this.key.ApplyTo(ref q);

			}

			try
			{

				engine.ImportKey(q);

			} catch (CryptographicException e) {

				throw new TlsException(e);

			}

			// keySize follows the imported key, so a later ResetState builds the provider at that
			// size rather than 1024.
			this.keySize = engine.GetKeySize();

		}

		/// <summary>
		/// Any input source means the hash is computed from scratch into hashValue. With no input,
		/// a hash value that is already set is signed directly; only when neither exists does this
		/// throw. With hexEncoding set, the digest is stored in encoded form, and Sign converts it
		/// back.
		/// </summary>
		private void PrepareHash()
		{

			if (inputFile.I() > 0 || inputData.Length() > 0 || this.InputSource != null)
			{

				HashInput(hashValue);

				if (hexEncoding)
				{

					LogBuilder q = new LogBuilder();

					CryptoHelper.AppendEncoded(hashValue.m(), hashValue.I(), q);

					hashValue.L(q.m(), q.I());

				}

			}
			else if (hashValue.I() <= 0)
			{

				throw new TlsException(113, "Input data or HashValue must be specified.");

			}
		}

		private System.Security.Cryptography.RSAParameters GetCertificateParameters(Certificate a, bool q)
		{

			try
			{

				System.Security.Cryptography.RSAParameters u = (System.Security.Cryptography.RSAParameters) KeyFormats.BuildRsaKeyObject(a, q);

				KeyFormats.NormalizeRsaParameters(ref u);

				return u;

			} catch (Exception) {

				throw new TlsException(121, "The specified certificate is not suitable for this operation.");

			}
		}

		/// <summary>
		/// The overwrite check runs before any stream is opened, so an existing output file fails
		/// fast. It only applies when no sink was supplied. Streams the task creates are owned and
		/// closed by it; supplied ones follow the CloseAfterProcessing flags.
		/// </summary>
		private void OpenStreams()
		{

			totalLength = (processedLength = 0L);

			if (outputSink == null && outputFile.I() > 0 && !overwrite && CryptoHelper.FileExists(outputFile.J()))
			{

				throw new TlsException(111, "OutputFile already exists and Overwrite is False.");

			}

			this.closeInput = (closeOutput = false);

			if (this.InputSource == null)
			{

				this.closeInput = true;

				if (inputFile.I() > 0)
				{

					try
					{

						this.InputSource = new FileContentStream(inputFile.J());

					}
					catch (FileNotFoundException a)
					{

						throw new TlsException(305, "An I/O exception has occurred: " + TlsException.V(a));

					}

				}
				else
				{

					this.InputSource = new ByteArrayStream(inputData.GetBytes());

				}

			}
			else
			{

				this.closeInput = closeInputAfterProcessing;

			}

			try
			{

				totalLength = this.InputSource.RemainingLength();

			} catch (IOException) {

				totalLength = -1L;

			}

			if (outputSink == null)
			{

				closeOutput = true;

				if (outputFile.I() > 0)
				{

					try
					{

						outputSink = new FileRecorder(outputFile.J());

					}
					catch (FileNotFoundException a)
					{

						throw new TlsException(306, "An I/O exception has occurred: " + TlsException.V(a));

					}

				}
				else
				{

					outputSink = new MemoryDataSink();

				}

			}
			else
			{

				closeOutput = closeOutputAfterProcessing;

			}
		}

		private void CloseStreams()
		{

			try
			{

				if (this.closeInput && this.InputSource != null)
				{

					this.InputSource.CloseStream();

					this.InputSource = null;

				}

				if (closeOutput && outputSink != null)
				{

					// An in-memory sink has its contents copied into outputData before it is
					// closed and discarded.
					if (outputSink is MemoryDataSink)
					{

						outputData.I(((MemoryDataSink) outputSink).Q());

					}

					outputSink.CloseStream();

					outputSink = null;

				}

			} catch (IOException) {

				throw new TlsException(304, "Error writing data.");

			}
		}

		/// <summary>
		/// The digest name comes from digestId. Input is read in 256 KiB chunks, and each chunk
		/// goes to HashBlock without output. The final empty block writes the hash into a. The
		/// finally block closes streams even when reading or hashing fails.
		/// </summary>
		private void HashInput(LogBuilder a)
		{
			string q = CryptoHelper.GetDigestName(digestId);

			byte[] u = new byte[262144];

			int w = 0;

			OpenStreams();

			try
			{

				HashAlgorithm aa = CryptoUtil.CreateHashAlgorithm(q);

				do
				{
					w = this.InputSource.ReadBuffer(u);

					if (w > 0)
					{

						CryptoHelper.HashBlock(aa, u, w, false, a);

					}

					UpdateProgress(w);

				} while (w > 0);

				CryptoHelper.HashBlock(aa, EmptyBytes, 0, true, a);

			} catch (IOException ab) {

				throw new TlsException(104, "An I/O exception has occurred: " + TlsException.V(ab));

			} catch (CryptographicException ac) {

				throw new TlsException(106, TlsException.V(ac));

			} finally {

				CloseStreams();

			}
		}

		/// <summary>
		/// LoadKey runs first, so a missing key fails before any signing. In the hexEncoding path
		/// the hash text is turned back into bytes, signed, and the signature is encoded. Example:
		/// a 32-byte SHA-256 digest stored as 64 hex characters is decoded to 32 bytes before
		/// signing.
		/// </summary>
		private void Sign()
		{
			string a = CryptoHelper.GetDigestName(digestId);

			LoadKey();

			signature.Q();

			try
			{

				if (hexEncoding)
				{

					LogBuilder q = new LogBuilder();

					LogBuilder u = new LogBuilder();

					CryptoHelper.AppendHex(hashValue.J(), u);

					q.I(engine.SignHashValue(u.m(), a, usePss, saltLength));

					CryptoHelper.AppendEncoded(q.m(), q.I(), signature);

				}
				else
				{

					signature.I(engine.SignHashValue(hashValue.m(), a, usePss, saltLength));

				}

			} catch (CryptographicException w) {

				throw new TlsException(w);

			}
		}

		/// <summary>
		/// Same rule as in HashTask: non-positive reads are ignored, the percentage is capped at
		/// 100, and an unknown total reports -1.
		/// </summary>
		public void UpdateProgress(long a)
		{

			if (a <= 0L)
			{

				return;

			}

			processedLength += a;

			int q = -1;

			if (totalLength > 0L)
			{

				q = (int) (processedLength * 100L / totalLength);

				if (q > 100)
				{

					q = 100;

				}

			}

			ReportProgress(processedLength, q);

		}

		public override void Report(int a, string q)
		{

			if (listener != null)
			{

				listener.WriteInt(a, q);

			}

		}

		public void ReportProgress(long a, int q)
		{

			if (listener != null)
			{

				listener.p(a, q);

			}

		}
	}
}
