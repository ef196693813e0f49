/*
 * Keeps the shared state and helpers for HTTP uploads and downloads that can be split into
 * fragments, encrypted or decrypted with a chosen cipher, resumed from a byte offset, logged, and
 * reported as progress. Subclasses supply BeginTransfer, ProcessErrorBody and ProcessResponse, and
 * use the protected helpers here: setup (BeginDownload, UploadChunks), the request itself
 * (ExecuteRequest), and teardown (FinalizeTempFile, CleanupTransfer). The source or target of the
 * data is a local file, a data sink, or an in-memory buffer, and the setters keep the file name
 * and the streams from being used together. Status, data and end callbacks go to an optional
 * TransferEvents listener and also drive the UpdateProgress state machine, which turns byte counts
 * into throttled percentages.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.IO;

using System.Net.Security;
using System.Xml.XPath;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;

namespace MongoDbProvider
{
	internal abstract class HttpTransferBase : IHttpBase
	{
		/// <summary>
		/// Read and written through the "TransferredDataLimit" option; SetResumeOffset(true) passes
		/// it to Ip when a download begins.
		/// </summary>
		protected internal long TransferredDataLimit;
		/// <summary>
		/// Index into the cipher table in CreateDecryptor; SetEncryptionAlgorithm keeps it within 0
		/// to 12.
		/// </summary>
		protected internal int EncryptionAlgorithm;
		protected internal int FragmentSize;
		protected internal bool Overwrite;
		protected internal bool ProgressAbsolute;
		protected internal int ProgressStep;
		/// <summary>
		/// Byte offset where a resumed or chunked transfer starts; UploadChunks sets it back to 0
		/// when it finishes.
		/// </summary>
		protected internal long StartByte;
		protected internal bool UsePlatformHash;
		protected internal bool Busy;
		protected internal bool LoggingEnabled;
		/// <summary>
		/// Chunk counters for the current upload; they are passed to CheckAbort and cleared when
		/// the upload ends.
		/// </summary>
		private int totalChunks;
		private int currentChunk;
		private bool interrupted;
		protected internal bool IgnoreRangeHeader;
		/// <summary>
		/// Progress state: 0 is idle, 1 and 2 are a nested (upload) run before and after its first
		/// report, and 3 and 4 are a download run before and after its first report.
		/// </summary>
		private int progressState;
		/// <summary>
		/// progressBase plus progressCurrent is the position reported; progressTotal is -1 when the
		/// total is unknown.
		/// </summary>
		private long progressBase;
		private int lastPercent;
		private long progressCurrent;
		/// <summary>
		/// Nesting count for BeginNestedProgress; only the outermost call sets up the counters.
		/// </summary>
		private int progressDepth;
		private long progressTotal;

		// Methods
		protected internal abstract void BeginTransfer(string p0, int p1, byte[] p2, int p3, bool p4);
		/// <summary>
		/// Called by ExecuteRequest when a failed request still returned a non-empty body, instead
		/// of rethrowing the error.
		/// </summary>
		protected internal abstract void ProcessErrorBody(TextBuffer3 p0);
		/// <summary>
		/// Called by ExecuteRequest with the decoded response text when the caller asks for the
		/// response to be parsed.
		/// </summary>
		protected internal abstract void ProcessResponse(TextBuffer3 p0);

		// Fields
		protected internal TextBuffer3 DownloadTempFile = new TextBuffer3();
		/// <summary>
		/// The encryption IV, key and password; HasResumeState is true when any of them is
		/// non-empty.
		/// </summary>
		protected internal TextBuffer3 EncryptionIV = new TextBuffer3();
		protected internal TextBuffer3 EncryptionKey = new TextBuffer3();
		protected internal TextBuffer3 EncryptionPassword = new TextBuffer3();
		protected internal TextBuffer2 LocalFileName = new TextBuffer2();
		/// <summary>
		/// Raw Range value without the "bytes=" prefix; BuildRangeHeader combines it with
		/// StartByte.
		/// </summary>
		protected internal TextBuffer3 RangeHeader = new TextBuffer3();
		/// <summary>
		/// Request and response logs are appended by LogTransfer and exposed read-only through
		/// ApplyOption.
		/// </summary>
		protected internal TextBuffer3 RawRequest = new TextBuffer3();
		protected internal TextBuffer3 RawResponse = new TextBuffer3();
		protected internal TextBuffer3 TempPath = new TextBuffer3();
		/// <summary>
		/// Set only when the first constructor argument is a TransferEvents; when null, every On*
		/// forwarder skips the callback.
		/// </summary>
		private TransferEvents transferEvents = null;
		protected internal IDataSink DownloadStream = null;
		protected internal IDataSink UploadStream = null;
		/// <summary>
		/// Header entries may repeat, while form fields replace an existing key (see AddPair).
		/// </summary>
		protected internal CertificateList Headers = new CertificateList();
		protected internal CertificateList FormFields = new CertificateList();
		protected internal TextBuffer3 ScratchBuffer = new TextBuffer3();

		// Constructors
		public HttpTransferBase(object ab, object ac) : base(ab, ac)
		{
			// The same argument also goes to the base constructor, so the listener and the base
			// share one object.
			if (ab is TransferEvents)
			{
				transferEvents = (TransferEvents)ab;
			}

			InitializeDefaults();
		}

		// Methods
		private void InitializeDefaults()
		{
			// Resets every setting to its default; ResetTransfer calls it again after clearing the
			// base state.
			LoggingEnabled = false;
			DownloadStream = null;
			// The chained assignment zeroes the data limit, the algorithm index and both chunk
			// counters.
			TransferredDataLimit = EncryptionAlgorithm = totalChunks = currentChunk = 0;
			// The default fragment is 10485760 bytes per chunk read in ReadChunk.
			FragmentSize = 10485760;
			interrupted = false;
			Overwrite = false;
			ProgressAbsolute = true;
			// progressDepth must be 0 before EndProgress, so its decrement drops below 1 and
			// triggers the full reset of the progress counters.
			progressDepth = 0;
			ProgressStep = 1;
			IgnoreRangeHeader = false;
			StartByte = 0L;
			UploadStream = null;
			UsePlatformHash = true;
			Busy = false;

			EndProgress();
			ClearRawLogs();
			xR(1048576);

			// Clears every text setting so a reused instance keeps no key material or paths from
			// the previous transfer.
			DownloadTempFile.F();
			EncryptionIV.F();
			EncryptionKey.F();
			EncryptionPassword.F();
			LocalFileName.Clear();
			Headers.Clear();
			FormFields.Clear();
			RangeHeader.F();
			ScratchBuffer.F();
			TempPath.F();
			L("AlwaysFireStartTransfer=True");

			TextCodec.R("utf-8");
			TextCodec.u("utf-8");
		}

		public void SetEncryptionAlgorithm(int ab)
		{
			// Accepts 0 to 12, the same range CreateDecryptor maps; any other value throws error
			// 202.
			if (ab < 0 || ab > 12)
			{
				throw new CryptoException(202, "Invalid encryption algorithm.");
			}

			EncryptionAlgorithm = ab;
		}

		public string GetEncryptionIV()
		{
			return EncryptionIV.n();
		}

		public void SetEncryptionIV(string ab)
		{
			EncryptionIV.D(ab);
		}

		public string GetEncryptionKey()
		{
			return EncryptionKey.n();
		}

		public void SetEncryptionKey(string ab)
		{
			EncryptionKey.D(ab);
		}

		public int GetFragmentSize()
		{
			return FragmentSize;
		}

		public void SetFragmentSize(int ab)
		{
			// Rejects zero and negative sizes; a size of 0 would divide by zero in UploadChunks.
			if (ab < 1 || ab > int.MaxValue)
			{
				throw new CryptoException(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
			}

			FragmentSize = ab;
		}

		public string GetLocalFile()
		{
			return GetLocalFileName();
		}

		/// <summary>
		/// Setting a non-empty file name detaches both streams, so a transfer always uses either
		/// the file or a stream, never both.
		/// </summary>
		public void SetLocalFile(string ab)
		{
			LocalFileName.SetText(ab);
			if (LocalFileName.GetLength() != 0)
			{
				SetDownloadStream(null);
				SetUploadStream(null);
			}
		}

		public string GetLocalFileName()
		{
			return LocalFileName.GetText();
		}

		protected internal virtual void OnLocalFileChanged(TextBuffer2 ab)
		{
		}

		public bool GetOverwrite()
		{
			return Overwrite;
		}

		public void SetOverwrite(bool ab)
		{
			Overwrite = ab;
		}

		public int GetProgressStep()
		{
			return ProgressStep;
		}

		/// <summary>
		/// Minimum percentage change between progress events; 0 reports on every update that does
		/// not lower the percentage.
		/// </summary>
		public void SetProgressStep(int ab)
		{
			if (ab < 0 || ab > 99)
			{
				throw new CryptoException(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
			}

			ProgressStep = ab;
		}

		/// <summary>
		/// Order matters: the base reset runs first, then the resume offset goes back to 0, and
		/// then the local defaults are restored.
		/// </summary>
		public override void ResetTransfer()
		{
			base.ResetTransfer();
			Ip(0L);
			InitializeDefaults();
		}

		/// <summary>
		/// Handles one named option: when ab.H() is true it returns the current value, otherwise it
		/// stores the value from ab and returns an empty string. Unknown names go to the base
		/// class.
		/// </summary>
		protected internal override string ApplyOption(QueryContext ab)
		{
			string text;
			if (ab.x("DownloadTempFile"))
			{
				if (ab.H())
				{
					return DownloadTempFile.n();
				}

				DownloadTempFile.D(ab.g());
			}
			else if (ab.x("EncryptionIV"))
			{
				if (ab.H())
				{
					return GetEncryptionIV();
				}

				SetEncryptionIV(ab.g());
			}
			else if (ab.x("EncryptionKey"))
			{
				if (ab.H())
				{
					return GetEncryptionKey();
				}

				SetEncryptionKey(ab.g());
			}
			else if (ab.x("FragmentSize"))
			{
				if (ab.H())
				{
					return GetFragmentSize().ToString();
				}

				SetFragmentSize(ab.c());
			}
			else if (ab.x("Interrupt"))
			{
				// Interrupt acts only in the H() form and returns an empty string.
				if (ab.H())
				{
					base.Interrupt();
				}
			}
			else if (ab.x("ProgressAbsolute"))
			{
				if (ab.H())
				{
					return ProgressAbsolute ? "True" : "False";
				}

				ProgressAbsolute = ab.a();
			}
			else if (ab.x("ProgressStep"))
			{
				if (ab.H())
				{
					return GetProgressStep().ToString();
				}

				SetProgressStep(ab.c());
			}
			else if (ab.x("RawRequest") || ab.x("FullRequest"))
			{
				// Raw logs are readable only when RI() is on; without it both the read and the
				// write forms throw 602. There is no setter form.
				if (!RI())
				{
					throw new CryptoException(602, "You must set TransferredRequest to On first.");
				}

				if (ab.H())
				{
					return RawRequest.n();
				}
			}
			else if (ab.x("RawResponse") || ab.x("FullResponse"))
			{
				if (!RI())
				{
					throw new CryptoException(602, "You must set TransferredRequest to On first.");
				}

				if (ab.H())
				{
					return RawResponse.n();
				}
			}
			else if (ab.x("TempPath"))
			{
				if (ab.H())
				{
					return TempPath.n();
				}

				TempPath.D(ab.g());
			}
			else if (ab.x("TransferredDataLimit"))
			{
				if (ab.H())
				{
					return TransferredDataLimit.ToString();
				}

				// The new limit is used at the next SetResumeOffset(true), that is, the next
				// BeginDownload.
				TransferredDataLimit = ab.T();
			}
			else
			{
				if (!ab.x("UsePlatformHash"))
				{
					return base.ApplyOption(ab);
				}

				if (ab.H())
				{
					return UsePlatformHash ? "True" : "False";
				}

				UsePlatformHash = ab.a();
			}

			text = "";

			return text;
		}

		public override void Interrupt()
		{
			// The local flag is set before the base interrupt, so it is already true when the base
			// interrupt runs.
			interrupted = true;
			base.Interrupt();
		}

		/// <summary>
		/// A non-null stream clears the local file name; passing null only detaches the stream and
		/// leaves the file name as it is.
		/// </summary>
		public void SetDownloadStream(IDataSink ab)
		{
			DownloadStream = ab;
			if (DownloadStream != null)
			{
				LocalFileName.Clear();
			}
		}

		public void SetUploadStream(IDataSink ab)
		{
			UploadStream = ab;
			if (UploadStream != null)
			{
				LocalFileName.Clear();
			}
		}

		/// <summary>
		/// Maps action codes to HTTP verbs; 4 and any unlisted code throw 202. ExecuteRequest
		/// separately sends 7 and 8 as code 5 with a verb override.
		/// </summary>
		protected internal void SetRequestMethod(int ab, TextBuffer3 ac)
		{
			switch (ab)
			{
				case 1:
					ac.D("GET");
					break;
				case 2:
					ac.D("POST");
					break;
				case 3:
					ac.D("HEAD");
					break;
				case 5:
					ac.D("PUT");
					break;
				case 6:
					ac.D("DELETE");
					break;
				case 7:
					ac.D("PATCH");
					break;
				case 8:
					ac.D("MOVE");
					break;
				default:
					throw new CryptoException(202, "Invalid HTTP action.");
			}
		}

		/// <summary>
		/// Does nothing without a stream or for a negative offset; only IOException is turned into
		/// error 612.
		/// </summary>
		protected internal void SeekUploadStream(long ab)
		{
			if (UploadStream == null || ab < 0L)
			{
				return;
			}

			try
			{
				UploadStream.N.Seek(ab, SeekOrigin.Begin);
			}
			catch (IOException ex)
			{
				throw new CryptoException(612, CryptoException.n(ex));
			}
		}

		/// <summary>
		/// Returns -1 when no upload stream is set, and throws 612 when the stream fails the Pj()
		/// check.
		/// </summary>
		protected internal long GetUploadStreamPosition()
		{
			if (UploadStream == null)
			{
				return -1L;
			}

			if (!UploadStream.Pj())
			{
				throw new CryptoException(612, "Upload stream must support seeking.");
			}

			return UploadStream.N.Position;
		}

		/// <summary>
		/// true passes TransferredDataLimit to Ip and false passes 0; BeginDownload and
		/// CleanupTransfer use the two forms.
		/// </summary>
		protected internal void SetResumeOffset(bool ab)
		{
			Ip(ab ? TransferredDataLimit : 0L);
		}

		/// <summary>
		/// Despite its name, this only checks whether any encryption setting is present; callers
		/// treat true as "data is encrypted".
		/// </summary>
		protected internal bool HasResumeState()
		{
			return EncryptionPassword.a() > 0 || EncryptionIV.a() > 0 || EncryptionKey.a() > 0;
		}

		/// <summary>
		/// ac selects the direction. With true, ab is the target and the source is taken in order:
		/// af, then non-empty ad, then the local file. With false, ab is the source and the local
		/// file is the target if one is set; otherwise the result is written back into ad. At least
		/// one of ad or the local file must be given, or error 508 is thrown.
		/// </summary>
		protected internal void TransformFile(string ab, bool ac, ChunkBuffer ad, IDataSink af)
		{
			if (ad == null && x(GetLocalFileName()) == 0)
			{
				throw new CryptoException(508, "Must provide either a file or data to encrypt/decrypt.");
			}

			AlgorithmSelector selector = new AlgorithmSelector(null, base.A);
			if (ac)
			{
				selector.iC(true);
				selector.ii(ab);
				if (af != null)
				{
					// When writing to a sink, the IStreamState.S() flag is passed on before the
					// sink is attached.
					selector.iN(((IStreamState)this).S());
					selector.ik(af);
				}
				else if (ad != null && ad.m() > 0)
				{
					selector.B(ad.T());
				}
				else
				{
					selector.ia(GetLocalFileName());
				}
			}
			else
			{
				selector.ia(ab);
				if (x(GetLocalFileName()) > 0)
				{
					selector.iC(GetOverwrite());
					selector.ii(GetLocalFileName());
				}
			}

			selector.SetSelection(EncryptionAlgorithm);
			// A password takes priority; the raw IV and key are used only when no password is set.
			if (EncryptionPassword.a() > 0)
			{
				selector.iV(EncryptionPassword.n());
			}
			else
			{
				TextBuffer3 ivBytes = new TextBuffer3();
				TextBuffer3 keyBytes = new TextBuffer3();
				ConvertBytes(EncryptionIV.x(), ivBytes);
				ConvertBytes(EncryptionKey.x(), keyBytes);
				selector.a(ivBytes.x());
				selector.i(keyBytes.x());
			}

			if (ac)
			{
				selector.m();
			}
			else
			{
				selector.Bk();
				// Reaching this point without a local file means ad is non-null because of the
				// check at entry, so writing the result into it is valid.
				if (x(GetLocalFileName()) == 0)
				{
					ad.i(selector.S());
				}
			}
		}

		/// <summary>
		/// Completes an EncryptingStream that ResetState has just detached, unless IStreamState.S()
		/// is true. Any failure, including bad padding, becomes error 2801.
		/// </summary>
		private void FinishDecryption(IDataSink ab)
		{
			if (ab != null && ab is EncryptingStream && !((IStreamState)this).S())
			{
				try
				{
					ab.Pe();
				}
				catch (Exception ex)
				{
					throw new CryptoException(ex, 2801, "Error during decryption.");
				}
			}
		}

		/// <summary>
		/// Builds a CBC/PKCS7 decryptor for EncryptionAlgorithm from the key and IV that
		/// DeriveKeyAndIV produces. The last constructor argument differs per cipher.
		/// </summary>
		protected internal ModalBlockCipherBase CreateDecryptor()
		{
			TextBuffer3 ab = new TextBuffer3();
			TextBuffer3 ac = new TextBuffer3();
			DeriveKeyAndIV(ab, ac);
			ModalBlockCipherBase result;
			if (EncryptionAlgorithm == 0)
			{
				result = new AesDecryptor(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, 128);
			}
			else if (EncryptionAlgorithm == 1)
			{
				result = new DesDecryptor(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 2)
			{
				result = new TripleDesDecryptor(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 3)
			{
				result = new Rc2Decryptor(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 4)
			{
				result = new BlowfishDecryptor(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 5)
			{
				result = new TwofishDecryptor(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 6)
			{
				result = new Rc4Cipher(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7);
			}
			else if (EncryptionAlgorithm == 7)
			{
				result = new CastDecryptor(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 8)
			{
				result = new IdeaDecryptor(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 9)
			{
				result = new SerpentDecryptor(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, 128);
			}
			else if (EncryptionAlgorithm == 10)
			{
				result = new DecryptingTransform(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, CipherCore.F, 128);
			}
			else if (EncryptionAlgorithm == 11)
			{
				result = new NullDecryptor(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, 0L);
			}
			else
			{
				// SetEncryptionAlgorithm already limits the index to 0 to 12, so this throw covers
				// only values written to the field directly.
				if (EncryptionAlgorithm != 12)
				{
					throw new CryptoException(2801, "Error when creating decryptor.");
				}

				try
				{
					result = new ChaCha20Decryptor(ab.x(), ac.x(), CipherMode.CBC, PaddingMode.PKCS7, 0uL, 20, 1);
				}
				catch (CryptographicException ex)
				{
					throw new CryptoException(2801, CryptoException.n(ex));
				}
			}

			return result;
		}

		/// <summary>
		/// Raw key and IV are used only when both are set. If either one is empty, both are derived
		/// from EncryptionPassword, with lengths taken from the selector for the current algorithm,
		/// and any raw value that was set is ignored.
		/// </summary>
		protected internal void DeriveKeyAndIV(TextBuffer3 ab, TextBuffer3 ac)
		{
			KeyGenerator generator = new KeyGenerator();
			byte[] array = null;
			byte[] array2 = null;
			if (EncryptionKey.a() > 0 && EncryptionIV.a() > 0)
			{
				ConvertBytes(EncryptionKey.x(), ab);
				ConvertBytes(EncryptionIV.x(), ac);
			}
			else
			{
				AlgorithmSelector selector = new AlgorithmSelector(null, base.A);
				selector.SetSelection(EncryptionAlgorithm);
				array = new byte[selector.J() / 8];
				array2 = new byte[selector.iB(selector.q())];
				generator.F(EncryptionPassword.n());
				try
				{
					// Any derivation failure becomes error 2801, and the output buffers are left
					// unset.
					generator.k(10, array, array2, false);
					ab.a(array);
					ac.a(array2);
				}
				catch (Exception)
				{
					throw new CryptoException(2801, "Error when generating Key and IV.");
				}
			}
		}

		/// <summary>
		/// Runs the bytes through the ZlibEncoder pipeline. If that raises a CryptoException, ac
		/// receives DisposableBase.y instead, so bad key or IV text does not throw here.
		/// </summary>
		protected internal void ConvertBytes(byte[] ab, TextBuffer3 ac)
		{
			ZlibEncoder encoder = new ZlibEncoder(null, base.A);
			encoder.B(false);
			encoder.S(ab);
			encoder.J(8);
			try
			{
				encoder.J();
			}
			catch (CryptoException)
			{
				ac.a(DisposableBase.y);
				return;
			}

			ac.a(encoder.L());
		}

		protected internal void CreateLocalFile()
		{
			// Creates the local file only when dtw[1].o is 0, so an empty download still leaves a
			// file behind; other downloads are written by the base class.
			if (dtw[1].o == 0L)
			{
				try
				{
					new LocalFile(GetLocalFileName()).g();
				}
				catch (IOException ex)
				{
					throw new CryptoException(611, CryptoException.n(ex));
				}
			}
		}

		/// <summary>
		/// Best effort: null or empty paths are ignored and every exception is swallowed, so
		/// cleanup never hides the real error.
		/// </summary>
		protected internal void DeleteLocalFile(string ab)
		{
			if (ab == null || ab.Length == 0)
			{
				return;
			}

			try
			{
				new LocalFile(ab).Y();
			}
			catch (Exception)
			{
			}
		}

		protected internal void LoadTempPath(TextBuffer3 ab)
		{
			string value = LocalFile.p(TempPath.n()).S();
			ab.D(value);
		}

		protected internal long GetFileSize(string ab)
		{
			if (x(ab) > 0)
			{
				return new LocalFile(ab).m();
			}

			return 0L;
		}

		/// <summary>
		/// Size precedence: upload stream (0 if it throws IOException), then local file, then the
		/// buffer ab. ab must be non-null when neither a stream nor a file is set.
		/// </summary>
		protected internal long GetSourceSize(ChunkBuffer ab)
		{
			long result;
			if (UploadStream != null)
			{
				try
				{
					result = UploadStream.PG();
					return result;
				}
				catch (IOException)
				{
					result = 0L;
					return result;
				}
			}

			if (LocalFileName.GetLength() != 0)
			{
				result = new LocalFile(GetLocalFileName()).m();
			}
			else if (ab.m() != 0)
			{
				result = ab.m();
			}
			else
			{
				result = 0L;
			}

			return result;
		}

		/// <summary>
		/// Appends the whole file to ac in 1 MiB reads; read errors become 612 with the path
		/// included, and the reader is always closed, with close errors ignored.
		/// </summary>
		protected internal void ReadFileInto(string ab, TextBuffer3 ac)
		{
			FileReadStream reader = null;
			try
			{
				reader = new FileReadStream(ab);
				byte[] array = new byte[1048576];
				int num;
				while ((num = reader.Po(array)) > 0)
				{
					ac.m(array, num);
				}
			}
			catch (IOException inner)
			{
				throw new CryptoException(612, "Failed to read data from file '" + ab + "': " + CryptoException.n(inner));
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.PI();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		protected internal void CheckLocalFileReadable()
		{
			if (LocalFileName.GetLength() > 0 && !new LocalFile(GetLocalFileName()).p())
			{
				throw new CryptoException(611, "Cannot open file \"" + GetLocalFileName() + "\" for reading.");
			}
		}

		/// <summary>
		/// Throws 608 only when the local file fails the overwrite check: Overwrite is false, p()
		/// is true, StartByte is 0, and the Range is ignored, empty, or passes kk("0-"). In other
		/// words, only when the transfer does not resume from an offset.
		/// </summary>
		protected internal void CheckLocalFileOverwrite()
		{
			if (LocalFileName.GetLength() > 0)
			{
				bool flag = new LocalFile(GetLocalFileName()).p();
				if (!Overwrite && flag && StartByte == 0L && (IgnoreRangeHeader || RangeHeader.a() == 0 || RangeHeader.kk("0-")))
				{
					throw new CryptoException(608, "LocalFile exists and Overwrite is set to False.");
				}
			}
		}

		/// <summary>
		/// Writes the Range header into ab, which is cleared first and left empty when there is no
		/// StartByte and no Range. StartByte is added to the Range start; for example, Range
		/// "100-500" with StartByte 50 gives "bytes=150-500", and with no Range it gives
		/// "bytes=50-".
		/// </summary>
		protected internal void BuildRangeHeader(TextBuffer3 ab)
		{
			ab.F();
			if (StartByte <= 0L && RangeHeader.a() > 0)
			{
				ab.D("bytes=");
				ab.k(RangeHeader.n());
			}
			else
			{
				if (StartByte <= 0L)
				{
					return;
				}

				long num = StartByte;
				long num2 = -1L;
				if (RangeHeader.a() > 0)
				{
					// A dash at position 0 or no dash at all means the Range has no start value,
					// so it is rejected with 202.
					int num3 = RangeHeader.kv('-');
					if (num3 <= 0)
					{
						throw new CryptoException(202, "The Range property's value is not formatted correctly.");
					}

					ab.kJ(RangeHeader);
					ab.x(0, num3);
					num += ab.w();
					if (RangeHeader.a() > num3 + 1)
					{
						ab.D(RangeHeader.ks(num3 + 1));
						num2 = ab.w();
						// After the offset is added, the start must stay below the Range end; for
						// example, "100-140" with StartByte 50 gives 150 >= 140 and throws.
						if (num >= num2)
						{
							throw new CryptoException(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
						}
					}
				}

				ab.D("bytes=");
				ab.c(num);
				ab.n('-');
				if (num2 > -1L)
				{
					ab.c(num2);
				}
			}
		}

		/// <summary>
		/// Runs only for resumed transfers, that is, a StartByte or an effective Range not passing
		/// kk("0-"). Plain data calls E(true) when a local file is set. Encrypted data cannot
		/// resume into a stream (609) and calls E(true) only when a temp file is set.
		/// </summary>
		protected internal void PrepareResume(bool ab)
		{
			if (StartByte > 0L || (!IgnoreRangeHeader && RangeHeader.a() > 0 && !RangeHeader.kk("0-")))
			{
				if (!(ab && HasResumeState()))
				{
					if (LocalFileName.GetLength() > 0)
					{
						E(true);
					}
				}
				else
				{
					if (DownloadStream != null)
					{
						throw new CryptoException(609, "Resuming a download of an encrypted file to a stream is not supported.");
					}

					if (DownloadTempFile.a() > 0)
					{
						E(true);
					}
				}
			}
		}

		protected internal void StartDownload(bool ab)
		{
			StartDownloadFrom(ab, -1L);
		}

		protected internal void StartDownloadFrom(bool ab, long ac)
		{
			BeginDownload(ab, ac, true);
		}

		/// <summary>
		/// Chooses where downloaded bytes go. Encrypted data goes through a decrypting wrapper when
		/// a stream is set, or into DownloadTempFile, to be decrypted later by FinalizeTempFile.
		/// Plain data goes straight to the stream or the local file.
		/// </summary>
		protected internal void BeginDownload(bool ab, long ac, bool ad)
		{
			if (DownloadStream == null && LocalFileName.GetLength() > 0)
			{
				CheckLocalFileOverwrite();
			}

			// Applies TransferredDataLimit through Ip before the target is chosen.
			SetResumeOffset(true);
			if (ab && HasResumeState())
			{
				if (DownloadStream != null)
				{
					base.GE(new EncryptingStream(DownloadStream, CreateDecryptor()));
				}
				else
				{
					if (DownloadTempFile.a() == 0)
					{
						// A resumed encrypted download needs the temp file from the earlier
						// attempt; a generated name would not contain the earlier bytes.
						if (StartByte > 0L || (!IgnoreRangeHeader && RangeHeader.a() > 0 && !RangeHeader.kk("0-")))
						{
							throw new CryptoException(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");
						}

						LoadTempPath(DownloadTempFile);
					}

					R(DownloadTempFile.n());
				}
			}
			else if (DownloadStream != null)
			{
				base.GE(DownloadStream);
			}
			else if (LocalFileName.GetLength() > 0)
			{
				R(GetLocalFile());
			}

			// ad is false when the caller manages progress itself; otherwise progress starts with
			// ac as the total, and -1 means the total is looked up later.
			if (ad)
			{
				BeginProgress(ac);
			}
		}

		/// <summary>
		/// Teardown order: progress is reset, E(false) runs, the Ip offset returns to 0, and then
		/// ResetState detaches and completes the streams.
		/// </summary>
		protected internal void CleanupTransfer()
		{
			EndProgress();
			E(false);
			SetResumeOffset(false);
			ResetState();
		}

		/// <summary>
		/// With ac false, or with no temp file and no stream, the body goes to the local file or
		/// into ab. With ac true and a temp file, the temp file is decrypted into the local file or
		/// ab, then deleted and its name cleared.
		/// </summary>
		protected internal void FinalizeTempFile(ChunkBuffer ab, bool ac)
		{
			if ((!ac || DownloadTempFile.a() == 0) && DownloadStream == null)
			{
				if (LocalFileName.GetLength() == 0)
				{
					WriteResponseBody(ab);
				}
				else
				{
					CreateLocalFile();
				}
			}

			if (ac && DownloadTempFile.a() > 0)
			{
				TransformFile(DownloadTempFile.n(), false, ab, null);
				DeleteLocalFile(DownloadTempFile.n());
				DownloadTempFile.F();
			}
		}

		/// <summary>
		/// Passes the first available source (explicit path ab, upload stream, local file) to the
		/// base and returns false. It returns true only when none of them exist, which means the
		/// body must come from elsewhere.
		/// </summary>
		protected internal bool TryReadSource(string ab)
		{
			if (x(ab) > 0)
			{
				q(ab);
				return false;
			}

			if (UploadStream != null)
			{
				GO(UploadStream);
				return false;
			}

			if (LocalFileName.GetLength() > 0)
			{
				q(GetLocalFileName());
				return false;
			}

			return true;
		}

		/// <summary>
		/// Fills ag with the next chunk: at most FragmentSize bytes, and fewer at the end. For
		/// example, a total of 25 MiB with StartByte 20 MiB and fragments of 10 MiB reads 5 MiB.
		/// Stream and file reads loop until the whole chunk is filled; otherwise the chunk comes
		/// from ac at offset StartByte.
		/// </summary>
		private void ReadChunk(IDataSink ab, ChunkBuffer ac, bool ad, long af, ChunkBuffer ag)
		{
			int num = (int)((af - StartByte <= FragmentSize) ? (af - StartByte) : (FragmentSize));
			int num2;
			if (UploadStream != null || ad)
			{
				ag.k(num);
				num2 = num;
				while (num2 > 0)
				{
					try
					{
						num2 -= ab.hl(ag.w(), num - num2, num2);
					}
					catch (IOException ex)
					{
						// The partly filled chunk is dropped before throwing; file reads report
						// 611 and stream reads report 612.
						ag.S();
						if (ad)
						{
							throw new CryptoException(611, "Error when reading file: " + CryptoException.n(ex));
						}

						throw new CryptoException(612, "Error when reading stream: " + CryptoException.n(ex));
					}
				}
			}
			else
			{
				ag.x(ac.H((int)StartByte), num);
			}
		}

		/// <summary>
		/// Sends ab bytes in FragmentSize chunks, starting at StartByte. A zero-length body only
		/// raises progress events for 0 and 100 percent, and their listener errors are ignored.
		/// </summary>
		protected internal void UploadChunks(long ab, ChunkBuffer ac, string ad)
		{
			if (ab == 0L)
			{
				try
				{
					NotifyProgress(0, 0L, 0L, 0);
				}
				catch (Exception)
				{
				}

				try
				{
					NotifyProgress(0, 0L, 0L, 100);
				}
				catch (Exception)
				{
				}

				return;
			}

			bool flag = false;
			FileReadStream reader = null;
			// A file is read when an explicit path is given, or when a local file is set and there
			// is no upload stream; flag records this for the read and close steps.
			if (x(ad) > 0 || (UploadStream == null && LocalFileName.GetLength() > 0))
			{
				string text = (x(ad) > 0) ? ad : GetLocalFileName();
				try
				{
					reader = new FileReadStream(text);
					if (StartByte > 0L)
					{
						reader.PC(StartByte);
					}
				}
				catch (Exception)
				{
					if (reader != null)
					{
						try
						{
							reader.PI();
						}
						catch (IOException)
						{
						}
					}

					throw new CryptoException(611, "Cannot open file \"" + text + "\" for reading.");
				}

				flag = true;
			}
			else if (UploadStream != null && StartByte > 0L)
			{
				try
				{
					UploadStream.PC(StartByte);
				}
				catch (Exception)
				{
					throw new CryptoException(612, "Could not seek upload stream to StartByte.");
				}
			}

			// The chunk count rounds up; for example, 25 MiB in 10 MiB fragments gives 2 + 1 = 3
			// chunks. currentChunk starts at the chunks already covered by StartByte.
			totalChunks = (int)(ab / FragmentSize) + (ab % FragmentSize == 0L ? 0 : 1);
			currentChunk = (int)(StartByte / FragmentSize);
			if (StartByte < ab)
			{
				BeginNestedProgress(ab);
				try
				{
					ChunkBuffer chunk = new ChunkBuffer();
					// The loop stops only when StartByte reaches ab, and nothing here moves it, so
					// overrides of OnChunkReceived must advance StartByte by the bytes they send.
					while (StartByte < ab)
					{
						ReadChunk((!flag) ? UploadStream : reader, ac, flag, ab, chunk);
						OnChunkReceived(chunk, ab);
						currentChunk++;
						bool[] aborted = new bool[1];
						// CheckAbort sets aborted[0] to stop the upload; the base hook never does,
						// and an abort becomes error 606.
						CheckAbort(currentChunk, totalChunks, aborted);
						if (aborted[0])
						{
							throw new CryptoException(606, "Upload was aborted by user.");
						}
					}
				}
				catch (CryptoException)
				{
					if (flag)
					{
						try
						{
							reader.PI();
						}
						catch (IOException)
						{
						}
					}

					throw;
				}
				finally
				{
					EndProgress();
				}
			}

			// Resets the offset and counters even on success, so the next transfer starts from
			// byte 0.
			StartByte = 0L;
			currentChunk = (totalChunks = 0);
			// The upload stream is closed only when IStreamState.S() is true, and a local reader
			// is always closed; close errors are 612 and 611.
			if (UploadStream != null && ((IStreamState)this).S())
			{
				try
				{
					UploadStream.PI();
				}
				catch (Exception ex7)
				{
					throw new CryptoException(612, "Error when closing stream: " + CryptoException.n(ex7));
				}
			}

			if (flag)
			{
				try
				{
					reader.PI();
				}
				catch (IOException ex8)
				{
					throw new CryptoException(611, "Error when closing file: " + CryptoException.n(ex8));
				}
			}
		}

		protected internal virtual void OnChunkReceived(ChunkBuffer ab, long ac)
		{
		}

		/// <summary>
		/// Turns the position into a percentage. For example, base 0, current 250 and total 1000
		/// gives 25. An unknown total gives -1, and an empty body counts as 100 only once the run
		/// has made its first report (state 2 or 4).
		/// </summary>
		private int ComputePercent()
		{
			long num = progressBase + progressCurrent;
			int result;
			if (progressTotal == -1L)
			{
				result = -1;
			}
			else if (num == 0L)
			{
				if (progressTotal == 0L && (progressState == 2 || progressState == 4))
				{
					result = 100;
				}
				else
				{
					result = 0;
				}
			}
			else if (num == progressTotal)
			{
				result = 100;
			}
			else
			{
				result = (int)(num / (double)progressTotal * 100.0);
			}

			return result;
		}

		/// <summary>
		/// Starts a download run. With ProgressAbsolute the position starts at StartByte; otherwise
		/// the total is reduced by StartByte, so the percent covers only the remaining bytes. A
		/// negative ab leaves the total at -1, to be filled at the first event.
		/// </summary>
		protected internal void BeginProgress(long ab)
		{
			EndProgress();
			progressBase = (ProgressAbsolute ? StartByte : 0L);
			progressCurrent = 0L;
			if (ab >= 0L)
			{
				progressTotal = ab;
				if (!ProgressAbsolute)
				{
					progressTotal -= StartByte;
				}
			}

			progressState = 3;
		}

		/// <summary>
		/// Only the outermost call resets and sets up the counters; inner calls only deepen the
		/// nesting, so EndProgress must be called once for each call here.
		/// </summary>
		protected internal void BeginNestedProgress(long ab)
		{
			if (progressDepth == 0)
			{
				EndProgress();
				progressDepth++;
				progressBase = (ProgressAbsolute ? StartByte : 0L);
				progressCurrent = 0L;
				progressTotal = ab;
				if (!ProgressAbsolute)
				{
					progressTotal -= StartByte;
				}

				progressState = 1;
			}
			else
			{
				progressDepth++;
			}
		}

		/// <summary>
		/// Reports when the percent is unknown, complete, or has risen by at least ProgressStep
		/// since the last report. lastPercent starts at -1, so with a step of 1 the first 0 percent
		/// is reported.
		/// </summary>
		private void ReportProgress(int ab)
		{
			int num = ComputePercent();
			if (num == -1 || num == 100 || num - lastPercent >= ProgressStep)
			{
				lastPercent = num;
				NotifyProgress(ab, progressBase + progressCurrent, progressTotal, lastPercent);
			}
		}

		protected internal void EndProgress()
		{
			ResetProgress(false);
		}

		/// <summary>
		/// Each call undoes one level of nesting; the counters are cleared only when forced or when
		/// the outermost level ends.
		/// </summary>
		private void ResetProgress(bool ab)
		{
			progressDepth--;
			if (ab || progressDepth <= 0)
			{
				progressDepth = 0;
				progressState = 0;
				progressBase = (progressCurrent = (progressTotal = -1L));
				lastPercent = -1;
			}
		}

		/// <summary>
		/// Nested runs (states 1 and 2) accept only events with ab == 0, and download runs (3 and
		/// 4) only events with ab == 1. ac is a byte position, or -2 for a status line, or -1 for
		/// the end of the transfer.
		/// </summary>
		private void UpdateProgress(int ab, long ac)
		{
			if (progressState == 0 || (progressState <= 2 && ab != 0) || (progressState >= 3 && ab != 1))
			{
				return;
			}

			switch (progressState)
			{
				case 1:
					try
					{
						ReportProgress(ab);
					}
					finally
					{
						progressState = 2;
					}

					break;
				case 2:
					if (ac != -1L)
					{
						// A status line part-way through moves the finished bytes into the base,
						// so the next positions count from a new segment.
						if (ac == -2L)
						{
							if (progressBase + progressCurrent == progressTotal)
							{
								ac = 0L;
							}
							else
							{
								progressBase += progressCurrent;
								progressCurrent = 0L;
								break;
							}
						}
						else if (progressBase + ac > progressTotal)
						{
							ac = progressTotal - progressBase;
						}

						if (ac >= 0L)
						{
							progressCurrent = ac;
						}

						try
						{
							ReportProgress(ab);
						}
						finally
						{
							// Reaching the total ends the run in every case, even when the report
							// throws.
							if (progressBase + progressCurrent == progressTotal)
							{
								ResetProgress(true);
							}
						}
					}

					break;
				case 3:
					// The first download event fills in an unknown total from dtw[1].o, shifted by
					// StartByte in absolute mode; when both Z() and Rf() are 2 the total stays
					// unknown (-1).
					if (progressTotal < 0L)
					{
						if ((Z() == 2 && Rf() == 2))
						{
							progressTotal = -1L;
						}
						else
						{
							progressTotal = dtw[1].o;
							if (ProgressAbsolute)
							{
								progressTotal += StartByte;
							}
						}
					}

					try
					{
						ReportProgress(ab);
					}
					finally
					{
						progressState = 4;
					}

					break;
				case 4:
					if (ac == -2L)
					{
						if (progressBase + progressCurrent == progressTotal)
						{
							ac = 0L;
						}
						else if (progressTotal == -1L)
						{
							ResetProgress(true);
							break;
						}
					}

					if (ac >= 0L)
					{
						progressCurrent = ac;
					}

					try
					{
						ReportProgress(ab);
					}
					finally
					{
						if (progressBase + progressCurrent == progressTotal)
						{
							ResetProgress(true);
						}
					}

					break;
			}

		}

		protected internal void SendText(string ab, int ac, string ad)
		{
			SendTextBody(ab, ac, ad, true);
		}

		/// <summary>
		/// The text is encoded with TextCodec.E and passed with -1 as the fourth argument; SendText
		/// uses true for the flag.
		/// </summary>
		protected internal void SendTextBody(string ab, int ac, string ad, bool af)
		{
			BeginTransfer(ab, ac, TextCodec.E(ad), -1, af);
		}

		/// <summary>
		/// The current sink must be read before GE(null) detaches it, so FinishDecryption can still
		/// complete an EncryptingStream.
		/// </summary>
		protected internal virtual void ResetState()
		{
			Headers.Clear();
			FormFields.Clear();
			base.R("");
			q("");
			IDataSink sink = ((ITransferState)this).L();
			GE(null);
			GO(null);
			FinishDecryption(sink);
		}

		protected internal void ReadResponseText(TextBuffer3 ab)
		{
			byte[] array = Uo();
			// A body starting with Utf8Bom has that prefix skipped before decoding.
			if (!ByteArrayUtil.m(array, Utf8Bom))
			{
				ab.D(TextCodec.g(array));
			}
			else
			{
				ab.D(TextCodec.S(array, Utf8Bom.Length, array.Length - Utf8Bom.Length));
			}
		}

		protected internal virtual void OnHeadFailure()
		{
		}

		protected internal void WriteResponseBody(ChunkBuffer ab)
		{
			ab.i(Uo());
		}

		/// <summary>
		/// PATCH (7) and MOVE (8) are sent as code 5 with a verb override, and the override is
		/// always cleared afterwards. A failed request with a non-empty body, and an error code
		/// other than 301, goes to ProcessErrorBody and is not rethrown. Otherwise HEAD failures
		/// first call OnHeadFailure, then the error is rethrown.
		/// </summary>
		protected internal void ExecuteRequest(int ab, bool ac)
		{
			CryptoException error = null;
			try
			{
				if (ab == 7)
				{
					TG("PATCH");
					ab = 5;
				}
				else if (ab == 8)
				{
					TG("MOVE");
					ab = 5;
				}

				NT(ab);
			}
			catch (CryptoException ex2)
			{
				error = ex2;
			}
			finally
			{
				TG("");
			}

			TextBuffer3 body = new TextBuffer3();
			if (error != null)
			{
				ReadResponseText(body);
				if (body.a() > 0 && error.R() != 301)
				{
					ProcessErrorBody(body);
				}
				else
				{
					if (ab == 3)
					{
						OnHeadFailure();
					}

					throw error;
				}
			}

			// This also runs after an error handled by ProcessErrorBody, so ProcessResponse then
			// sees the error body as well.
			if (ac)
			{
				ReadResponseText(body);
				ProcessResponse(body);
			}
		}

		private void AppendRawRequest(TextBuffer3 ab)
		{
			if (!RI())
			{
				throw new CryptoException(602, "You must set TransferredRequest to ON first.");
			}

			ab.k((dvg != null ? ByteUtilities.nd(dvg) : "") + ByteUtilities.nd(dvh.x()));
		}

		private void AppendRawResponse(TextBuffer3 ab)
		{
			if (!RI())
			{
				throw new CryptoException(602, "You must set TransferredRequest to ON first.");
			}

			ab.k(UU() + "\r\n" + UE() + "\r\n" + ByteUtilities.nh(Uo()));
		}

		protected internal string FindHeader(string ab)
		{
			CertificateList headers = UL();
			for (int i = 0; i < headers.g(); i++)
			{
				Header header = (Header)headers.H(i);
				if (header.D(ab))
				{
					return header.B();
				}
			}

			return "";
		}

		/// <summary>
		/// Logging runs only when RI() is on. The banners are added only when LoggingEnabled is
		/// true, and any exception is swallowed, so logging never fails a transfer.
		/// </summary>
		protected internal void LogTransfer()
		{
			if (!RI())
			{
				return;
			}

			try
			{
				if (LoggingEnabled)
				{
					RawRequest.k("*********BEGIN REQUEST*********\r\n");
				}

				AppendRawRequest(RawRequest);
				if (LoggingEnabled)
				{
					RawRequest.k("\r\n*********END REQUEST*********\r\n");
					RawResponse.k("*********BEGIN RESPONSE*********\r\n");
				}

				AppendRawResponse(RawResponse);
				if (LoggingEnabled)
				{
					RawResponse.k("\r\n*********END RESPONSE*********\r\n");
				}
			}
			catch (Exception)
			{
			}
		}

		protected internal void ClearRawLogs()
		{
			RawRequest.F();
			RawResponse.F();
		}

		/// <summary>
		/// Headers always append, so the same name can be sent more than once.
		/// </summary>
		protected internal void SetHeader(string ab, string ac)
		{
			AddKeyValue(Headers, ab, ac, true);
		}

		protected internal void SetHeaderIfNotEmpty(string ab, string ac)
		{
			if (ac != null && x(ac) > 0)
			{
				SetHeader(ab, ac);
			}
		}

		protected internal void SetFormFieldInt(string ab, int ac)
		{
			SortKey pair = new SortKey();
			pair.SetLeftText(ab);
			pair.SetRightPosition(ac);
			AddPair(FormFields, pair, false);
		}

		protected internal void SetFormField(string ab, string ac)
		{
			AddKeyValue(FormFields, ab, ac, false);
		}

		protected internal void AddKeyValue(CertificateList ab, string ac, string ad, bool af)
		{
			SortKey pair = new SortKey();
			pair.SetLeftText(ac);
			pair.SetRightText(ad);
			AddPair(ab, pair, af);
		}

		/// <summary>
		/// Empty keys are ignored. When ad is false, an existing key has its value replaced; for
		/// example, SetFormField("a","1") then ("a","2") leaves one entry "2". When ad is true, a
		/// new entry is always added.
		/// </summary>
		private void AddPair(CertificateList ab, SortKey ac, bool ad)
		{
			if (x(ac.GetLeftText()) == 0)
			{
				return;
			}

			int num = (!ad) ? IndexOfKey(ab, ac.GetLeftText()) : -1;
			if (num >= 0)
			{
				((SortKey)ab.H(num)).SetRightText(ac.GetRightText());
			}
			else
			{
				ab.Add(ac);
			}
		}

		protected internal void AddFormFieldIntIf(bool ab, string ac, int ad)
		{
			if (ab)
			{
				SetFormFieldInt(ac, ad);
			}
		}

		protected internal void AddFormFieldIf(bool ab, string ac, string ad)
		{
			if (ab)
			{
				SetFormField(ac, ad);
			}
		}

		protected internal void AddFormFieldIfNotEmpty(string ab, string ac)
		{
			AddFormFieldIf(ac != null && x(ac) > 0, ab, ac);
		}

		protected internal bool ContainsKey(CertificateList ab, string ac)
		{
			return IndexOfKey(ab, ac) >= 0;
		}

		/// <summary>
		/// Returns the first entry whose key matches under the x comparison, or -1.
		/// </summary>
		protected internal int IndexOfKey(CertificateList ab, string ac)
		{
			for (int i = 0; i < ab.g(); i++)
			{
				SortKey pair = (SortKey)ab.H(i);
				if (x(ac, pair.GetLeftText()) == 0)
				{
					return i;
				}
			}

			return -1;
		}

		protected internal void EnumerateEntries(string ab, string ac, ItemList2 ad)
		{
			CollectEntries(ab, ac, ad, true, false, false);
		}

		/// <summary>
		/// Splits ab on the delimiters in ac into ad, which is emptied first, but only when ab is
		/// non-empty; an empty ab leaves ad unchanged. af applies T() to each token and, unless ag
		/// is set, drops tokens left empty. al allows duplicate values.
		/// </summary>
		protected internal void CollectEntries(string ab, string ac, ItemList2 ad, bool af, bool ag, bool al)
		{
			if (x(ab) == 0)
			{
				return;
			}

			StringTokenizer tokenizer = new StringTokenizer(ab, ac, false);
			tokenizer.SetSkipLeading(!ag);
			while (ad.GetCount() > 0)
			{
				ad.RemoveFirst();
			}
			TextBuffer3 buffer = new TextBuffer3();
			while (tokenizer.HasMoreTokens())
			{
				buffer.D(tokenizer.GetNextToken());
				if (af)
				{
					buffer.T();
					if (!ag && buffer.a() == 0)
					{
						continue;
					}
				}

				if (al || ad.IndexOfValue(buffer.n()) < 0)
				{
					ad.InsertAt(ad.GetCount(), buffer.n());
				}
			}
		}

		protected internal void RequireNonEmpty(string ab, string ac)
		{
			RequireValue(ab, ac, false);
		}

		/// <summary>
		/// Null or empty input throws with message ac: code 202 normally, or 604 when ad is true.
		/// </summary>
		protected internal void RequireValue(string ab, string ac, bool ad)
		{
			if (ab == null || x(ab) == 0)
			{
				throw new CryptoException((!ad) ? 202 : 604, ac);
			}
		}

		/// <summary>
		/// Each On* override forwards to the listener first and then advances progress; status
		/// lines pass -2 and the end of a transfer passes -1.
		/// </summary>
		public override void OnStatusReceived(int ab)
		{
			if (transferEvents != null)
			{
				transferEvents.tP(ab);
			}

			UpdateProgress(ab, -2L);
		}

		public override void OnHeaderLine(int ab, string ac)
		{
			if (transferEvents != null)
			{
				transferEvents.dA(ab, ac);
			}
		}

		public virtual void CheckAbort(int ab, int ac, bool[] ad)
		{
		}

		public override void OnTextReceived(string ab, string ac)
		{
			if (transferEvents != null)
			{
				transferEvents.dl(ab, ac);
			}
		}

		public override void OnErrorDetail(int ab, string ac, string ad)
		{
			if (transferEvents != null)
			{
				transferEvents.Xb(ab, ac, ad);
			}
		}

		public void NotifyProgress(int ab, long ac, long ad, int af)
		{
			if (transferEvents != null)
			{
				transferEvents.WW(ab, ac, ad, af);
			}
		}

		public override void OnTransferEnd(int ab)
		{
			if (transferEvents != null)
			{
				transferEvents.tU(ab);
			}

			UpdateProgress(ab, -1L);
		}

		public override void OnDataReceived(int ab, long ac, int ad, byte[] af)
		{
			if (transferEvents != null)
			{
				transferEvents.Wh(ab, ac, ad, af);
			}

			// Data events pass the current position from E() as the byte count used by
			// UpdateProgress.
			UpdateProgress(ab, E());
		}

		public static byte[] Utf8Bom = new byte[]
		{
			239,
			187,
			191
		};
	}
}
