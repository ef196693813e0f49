/*
 * Shared base for HTTP/HTTPS upload and download clients. It holds the transfer settings (local
 * file or streams, fragment size, start byte and range, key, IV and password, logs, header lists)
 * and the steps that run a transfer. A download goes through RunTransfer, which picks the target
 * and an optional decryptor or temp file, then ExecuteRequest, then CompleteTransfer, or Abort
 * after a failure. An upload goes through HasExistingData, GetContentLength and PerformTransfer,
 * which reads the data in FragmentSize pieces. Base-class callbacks are forwarded to the optional
 * channel and drive a progress state machine whose fields are declared at the end of the class.
 */
using System;

namespace SqlFunctions
{
	/// <summary>Provides access to the Transfer Control.</summary>
	/// 
	/// <remarks>
	/// Properly encapsulates common HTTP/HTTPs transfer logic and properties.
	/// </remarks>
	///
	internal abstract class TransferBase : HttpClient
	{
		protected internal bool AccumulatePages;
		/// <summary>
		/// When true, OnDataReceived calls Al() before it forwards each block. It is changed only
		/// through the "AllowTransferEventOnly" key of ApplySetting, and Init resets it to false.
		/// </summary>
		private bool allowTransferEventOnly;
		
		/// <summary>
		/// Path that an encrypted download is written to before decryption. RunTransfer fills it
		/// from TempPath when it is empty. CompleteTransfer decrypts it into LocalFile or the
		/// caller's buffer, then deletes the file and clears this value.
		/// </summary>
		protected internal ByteBuffer4 DownloadTempFile = new ByteBuffer4();
		protected internal ByteBuffer4 EncryptionIv = new ByteBuffer4();
		protected internal ByteBuffer4 EncryptionKey = new ByteBuffer4();
		/// <summary>
		/// When y() is positive, the password takes precedence over EncryptionKey and EncryptionIv.
		/// ProcessCrypto hands it to SetSalt, and GenerateKeyAndIv derives both key and IV from it.
		/// </summary>
		protected internal ByteBuffer4 PasswordText = new ByteBuffer4();
		protected internal StringHolder LocalFile = new StringHolder();
		/// <summary>
		/// SeekDownload(true) passes this value to ED() at the start of every RunTransfer. Abort
		/// and Restart pass 0 instead.
		/// </summary>
		protected internal long TransferredDataLimit;
		/// <summary>
		/// Kept within 0 to 12 by SetEncryptionAlgorithm. Each value selects one branch of
		/// CreateCryptor and is also passed to TeaSettings.SetState.
		/// </summary>
		protected internal int EncryptionAlgorithm;

		/// <summary>
		/// Byte count of each upload piece taken by ReadFragment. It is also the divisor for
		/// fragmentCount and fragmentIndex in PerformTransfer.
		/// </summary>
		protected internal int FragmentSize;
		/// <summary>
		/// Set only when the first constructor argument implements IChannelBase. While it is null,
		/// every event override skips the forwarding and only updates progress.
		/// </summary>
		private IChannelBase channel = null;

		protected internal bool Overwrite;
		protected internal bool ProgressAbsolute;
		protected internal ByteBuffer4 Range = new ByteBuffer4();
		
		protected internal int ProgressStep;
		
		protected internal ByteBuffer4 RequestLog = new ByteBuffer4();
		protected internal ByteBuffer4 ResponseLog = new ByteBuffer4();
		
		/// <summary>
		/// Offset where the transfer begins. It feeds the Range header, the upload seek, the
		/// starting fragment index and the progress base. PerformTransfer sets it back to 0 when it
		/// finishes.
		/// </summary>
		protected internal long StartByte;
		protected internal bool UsePlatformHash;
		protected internal bool ResumeEnabled;
		
		/// <summary>
		/// RunTransfer hands this stream to base.jO as a download target, wrapped in a
		/// DecryptStreamWrapper when the transfer is encrypted. A non-null value also makes
		/// RunTransfer skip CheckOverwrite.
		/// </summary>
		protected internal IStreamSource SourceStream = null;
		/// <summary>
		/// Source of outgoing data. PerformTransfer reads fragments from it, GetContentLength
		/// counts only its bytes left after Position, and GetUploadPosition reports its position.
		/// </summary>
		protected internal IStreamSource UploadStream = null;
		/// <summary>
		/// When true, LogTransfer wraps each request and response dump in BEGIN and END marker
		/// lines. Init sets it to false.
		/// </summary>
		protected internal bool SuppressTransferLog;
		/// <summary>
		/// PerformTransfer passes these to OnChunkUploaded as index and count, and resets both to 0
		/// afterwards.
		/// </summary>
		private int fragmentCount;
		private int fragmentIndex;
		
		protected internal ByteBuffer4 TempPath = new ByteBuffer4();
		private bool interrupted;
		
		protected internal HeaderList RequestHeaders = new HeaderList();
		protected internal HeaderList ResponseHeaders = new HeaderList();
		
		/// <summary>
		/// When true, Range is disregarded by CheckOverwrite, PrepareResume and the resume test in
		/// RunTransfer. BuildRangeHeader does not read this flag.
		/// </summary>
		protected internal bool IgnoreRange;
		protected internal ByteBuffer4 ScratchBuffer = new ByteBuffer4();
		
		/// <summary>
		/// Abstract hooks. SendCommandWith feeds SendData, ExecuteRequest passes an error body to
		/// ReportError, and when asked it passes the normal body to ReportResponse.
		/// </summary>
		protected internal abstract void SendData(string pch, int iImpl, byte[] pbData, int iULen, bool fDecode);
		protected internal abstract void ReportError(ByteBuffer4 pRe);
		protected internal abstract void ReportResponse(ByteBuffer4 pRe);

		#region Constructors and Destructors
		
		/// <summary>Initializes a new instance.</summary>
		public TransferBase(object pP1, object pP2) : base(pP1, pP2)
		{
			// Both arguments go to HttpClient unchanged. The first one is also kept as the event
			// channel only if it implements IChannelBase.
			if (pP1 is IChannelBase)
			{
				this.channel = ((IChannelBase)pP1);
			}
			Init();
		}
		#endregion
		#region Public Members
		#region Methods
		
		/// <summary>Initializes a new instance</summary>
		private void Init()
		{
			// progressDepth is set to 0 before ResetProgress runs. The decrement inside
			// EndProgress then goes to -1, which triggers the full reset back to depth 0 and
			// counters of -1.
			AccumulatePages = true;
			SuppressTransferLog = false;
			
			SourceStream = null;
			TransferredDataLimit = 0L;
			EncryptionAlgorithm = 0;
			fragmentCount = 0;
			fragmentIndex = 0;
			// 10 × 1024 × 1024 bytes per upload fragment. The output buffer below is set to 1024 ×
			// 1024 bytes.
			FragmentSize = 10485760;
			interrupted = false;
			Overwrite = false;
			ProgressAbsolute = true;
			progressDepth = 0;
			ProgressStep = 1;
			IgnoreRange = false;
			StartByte = 0L;
			UploadStream = null;
			UsePlatformHash = true;
			ResumeEnabled = false;
			
			ResetProgress();
			ClearLogs();
			SetOutBufferSize(1048576);
			
			DownloadTempFile.q();
			EncryptionIv.q();
			EncryptionKey.q();
			PasswordText.q();
			
			LocalFile.Clear();
			
			RequestHeaders.Clear();
			ResponseHeaders.Clear();
			Range.q();
			ScratchBuffer.q();
			TempPath.q();
			
			b("AlwaysFireStartTransfer=True");
			
			this.allowTransferEventOnly = false;
			
			base.B.S("utf-8");
			base.B.b("utf-8");
		}
		
		/// <summary>Set encryption algorithm</summary>
		public void SetEncryptionAlgorithm(int p1)
		{
			// Accepts 0 to 12 inclusive, one value per branch of CreateCryptor. For example, -1 or
			// 13 throws code 202 and keeps the current value.
			if (!((p1 >= 0) && !(p1 > 12)))
			{
				throw new CryptoException(202, "Invalid encryption algorithm.");
			}
			EncryptionAlgorithm = p1;
		}
		
		/// <summary>Get encryption IV</summary>
		public string GetEncryptionIv()
		{
			string result = EncryptionIv.o();
			return result;
		}
		
		/// <summary>Set encryption IV</summary>
		public void SetEncryptionIv(string p1)
		{
			EncryptionIv.C(p1);
		}
		
		/// <summary>Get encryption key</summary>
		public string GetEncryptionKey()
		{
			string result = EncryptionKey.o();
			return result;
		}
		
		/// <summary>Set encryption key</summary>
		public void SetEncryptionKey(string p1)
		{
			EncryptionKey.C(p1);
		}
		
		/// <summary>Get fragment size</summary>
		public int GetFragmentSize()
		{
			int result = FragmentSize;
			return result;
		}
		
		/// <summary>Set fragment size</summary>
		public void SetFragmentSize(int p1)
		{
			// Only values below 1 are rejected, since an int cannot exceed int.MaxValue. Rejecting
			// 0 matters because PerformTransfer divides by FragmentSize.
			if (!((p1 >= 1) && !(p1 > int.MaxValue)))
			{
				throw new CryptoException(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
			}
			FragmentSize = p1;
		}

		/// <summary>Gets the file for incoming or outgoing data.</summary>
		public string GetLocalFile()
		{
			string result = GetLocalFilePath();
			return result;
		}
		
		/// <summary>Sets the file for incoming or outgoing data.</summary>
		public void SetLocalFile(string p1)
		{
			// A non-empty path clears both streams, so LocalFile becomes the only file source or
			// target. Those setters receive null, so they do not clear LocalFile in turn. An empty
			// path leaves any stream in place.
			LocalFile.SetValue(p1);
			if (!(LocalFile.GetLength() == 0))
			{
				SetSourceStream((IStreamSource)null);
				SetUploadStream((IStreamSource)null);
			}
		}
		
		/// <summary>Gets the file for incoming or outgoing data.</summary>
		public string GetLocalFilePath()
		{
			string result = LocalFile.GetValue();
			return result;
		}
		
		/// <summary>Do any processing on file part after a transfer</summary>
		protected internal virtual void OnLocalFileChanged(StringHolder p1)
		{
		}
		
		/// <summary>Gets whether to overwrite a local target file.</summary>
		public bool IsOverwrite()
		{
			bool result = Overwrite;
			return result;
		}

		/// <summary>Sets whether to overwrite a local target file.</summary>
		public void SetOverwrite(bool p1)
		{
			Overwrite = p1;
		}
		
		/// <summary>Gets the progress step which determines the granularity of the progress.</summary>
		public int GetProgressStep()
		{
			int result = ProgressStep;
			return result;
		}

		/// <summary>Sets the progress step which determines the granularity of the progress.</summary>
		public void SetProgressStep(int p1)
		{
			// Accepts 0 to 99. With 0, FireProgress raises every computed percentage. Larger steps
			// throttle the updates.
			if (!((p1 >= 0) && !(p1 > 99)))
			{
				throw new CryptoException(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
			}
			ProgressStep = p1;
		}
		
		/// <summary>Reset the control back to it's default state.</summary>
		public override void Restart()
		{
			// The base class resets first. ED(0) then resets the download position, and Init
			// reapplies this class's defaults last.
			base.Restart();
			ED(0L);
			Init();
		}
		
		/// <summary>Gets the value of the specified (by name) property.</summary>
		protected internal override string ApplySetting(IniSetting pm)
		{
			string result;
			// Each key has a query form with no assignment, which returns the current value as
			// text ("True"/"False" or a number through String.Concat). The assignment form stores
			// the value and returns "". Range-checked setters throw on bad input, and unmatched
			// keys fall through to the base class.
			if (pm.KeyMatches("AccumulatePages"))
			{
				if (pm.HasNoAssignment())
				{
					result = AccumulatePages ? "True" : "False";
				}
				else
				{
					AccumulatePages = pm.GetBool();
					result = "";
				}
			}
			else if (pm.KeyMatches("AllowTransferEventOnly"))
			{
				if (pm.HasNoAssignment())
				{
					result = this.allowTransferEventOnly ? "True" : "False";
				}
				else
				{
					this.allowTransferEventOnly = pm.GetBool();
					result = "";
				}
			}
			else if (pm.KeyMatches("DownloadTempFile"))
			{
				if (pm.HasNoAssignment())
				{
					result = DownloadTempFile.o();
				}
				else
				{
					DownloadTempFile.C(pm.GetValue());
					result = "";
				}
			}
			else if (pm.KeyMatches("EncryptionIV"))
			{
				if (pm.HasNoAssignment())
				{
					result = GetEncryptionIv();
				}
				else
				{
					SetEncryptionIv(pm.GetValue());
					result = "";
				}
			}
			else if (pm.KeyMatches("EncryptionKey"))
			{
				if (pm.HasNoAssignment())
				{
					result = GetEncryptionKey();
				}
				else
				{
					SetEncryptionKey(pm.GetValue());
					result = "";
				}
			}
			else if (pm.KeyMatches("FragmentSize"))
			{
				if (pm.HasNoAssignment())
				{
					result = String.Concat(GetFragmentSize());
				}
				else
				{
					SetFragmentSize(pm.GetInt());
					result = "";
				}
			}
			else if (pm.KeyMatches("Interrupt"))
			{
				// Only the query form interrupts, and an assignment is accepted and ignored. The
				// call goes straight to base.Interrupt, so this class's interrupted flag stays
				// unchanged.
				if (pm.HasNoAssignment())
				{
					base.Interrupt();
				}
				result = "";
			}
			else if (pm.KeyMatches("ProgressAbsolute"))
			{
				if (pm.HasNoAssignment())
				{
					result = ProgressAbsolute ? "True" : "False";
				}
				else
				{
					ProgressAbsolute = pm.GetBool();
					result = "";
				}
			}
			else if (pm.KeyMatches("ProgressStep"))
			{
				if (pm.HasNoAssignment())
				{
					result = String.Concat(GetProgressStep());
				}
				else
				{
					SetProgressStep(pm.GetInt());
					result = "";
				}
			}
			else if (pm.KeyMatches("RawRequest") || pm.KeyMatches("FullRequest"))
			{
				// Reading the log needs oM() to be true, otherwise code 602 is thrown even for an
				// assignment. An assignment stores nothing and returns "".
				if (!oM())
				{
					throw new CryptoException(602, "You must set TransferredRequest to On first.");
				}
				if (pm.HasNoAssignment())
				{
					result = RequestLog.o();
				}
				else
				{
					result = "";
				}
			}
			else if (pm.KeyMatches("RawResponse") || pm.KeyMatches("FullResponse"))
			{
				if (!oM())
				{
					throw new CryptoException(602, "You must set TransferredRequest to On first.");
				}
				if (pm.HasNoAssignment())
				{
					result = ResponseLog.o();
				}
				else
				{
					result = "";
				}
			}
			else if (pm.KeyMatches("TempPath"))
			{
				if (pm.HasNoAssignment())
				{
					result = TempPath.o();
				}
				else
				{
					TempPath.C(pm.GetValue());
					result = "";
				}
			}
			else if (pm.KeyMatches("TransferredDataLimit"))
			{
				if (pm.HasNoAssignment())
				{
					result = String.Concat(TransferredDataLimit);
				}
				else
				{
					// Any long is accepted here with no range check.
					TransferredDataLimit = pm.GetLong();
					result = "";
				}
			}
			else if (pm.KeyMatches("UsePlatformHash"))
			{
				if (pm.HasNoAssignment())
				{
					result = UsePlatformHash ? "True" : "False";
				}
				else
				{
					UsePlatformHash = pm.GetBool();
					result = "";
				}
			}
			else
			{
				result = base.ApplySetting(pm);
			}
			return result;
		}

		/// <summary>Interrupts an upload or download.</summary>
		public override void Interrupt()
		{
			// The flag is set before the base call, so it is already true while the base class
			// handles the interrupt.
			interrupted = true;
			base.Interrupt();
		}

		/// <summary>Set stream to send content from</summary>
		public void SetSourceStream(IStreamSource p1)
		{
			SourceStream = p1;
			// Only a non-null stream clears LocalFile. Passing null leaves the file setting as it
			// is.
			if (!(SourceStream == null))
			{
				LocalFile.Clear();
			}
		}
		
		/// <summary>Set stream to write content to</summary>
		public void SetUploadStream(IStreamSource p1)
		{
			UploadStream = p1;
			// As with SetSourceStream, only a non-null stream clears LocalFile.
			if (!(UploadStream == null))
			{
				LocalFile.Clear();
			}
		}
		
		/// <summary>Build string to use for HTTP action from enumerated value</summary>
		protected internal void SetHttpMethod(int p1, ByteBuffer4 p2)
		{
			int param;
			// Code 4 and any value outside 1 to 8 throw 202. ExecuteRequest sends codes 7 and 8 as
			// code 5 after it overrides the verb text.
			switch (param = p1)
			{
				case 1:
					p2.C("GET");
					break;
					
				case 2:
					p2.C("POST");
					break;
					
				case 3:
					p2.C("HEAD");
					break;
					
				case 5:
					p2.C("PUT");
					break;
					
				case 6:
					p2.C("DELETE");
					break;
					
				case 7:
					p2.C("PATCH");
					break;
					
				case 8:
					p2.C("MOVE");
					break;
					
				default:
					throw new CryptoException(202, "Invalid HTTP action.");
			}
		}
		
		/// <summary>Seek to position in stream</summary>
		protected internal void SeekUploadStream(long position)
		{
			// Returns quietly when there is no upload stream or the position is negative, such as
			// the -1 from GetUploadPosition. An IOException from Seek becomes code 612.
			if ((UploadStream == null) || (position < 0L))
			{
				return;
			}
			try
			{
				UploadStream.J.Seek(position, System.IO.SeekOrigin.Begin);
			}
			catch (System.IO.IOException ex)
			{
				throw new CryptoException(612, CryptoException.W((Exception)ex));
			}
		}

		/// <summary>Get current position in stream</summary>
		protected internal long GetUploadPosition()
		{
			long result;
			// -1 means there is no upload stream. An existing stream whose jw() is false throws
			// 612 instead of returning a value.
			if (UploadStream == null)
			{
				result = -1L;
			}
			else
			{
				if (!UploadStream.jw())
				{
					throw new CryptoException(612, "Upload stream must support seeking.");
				}
				result = UploadStream.J.Position;
			}
			return result;
		}
		
		/// <summary>Set position of streams to expected values</summary>
		protected internal void SeekDownload(bool p1)
		{
			// true passes TransferredDataLimit to ED(), false passes 0. RunTransfer uses true and
			// Abort uses false.
			ED(p1 ? TransferredDataLimit : 0L);
		}
		
		/// <summary>Return whether data transfer is in progress</summary>
		protected internal bool HasPendingData()
		{
			// A password, IV or key with positive y() marks the transfer as encrypted. RunTransfer
			// and PrepareResume combine this result with their own p1 flag.
			bool result = (PasswordText.y() > 0) || (EncryptionIv.y() > 0) || (EncryptionKey.y() > 0);
			return result;
		}
		
		/// <summary>Encrypt/decrypt file/data</summary>
		protected internal void ProcessCrypto(string p1, bool p2, ByteBuffer3 p3, IStreamSource p4)
		{
			TeaSettings crypto;
			
			// Precondition: either a data buffer p3 or a local path with non-zero o() must be
			// present, otherwise code 508 is thrown.
			if (!((p3 != null) || (((CryptoSettingsBase)this).o(GetLocalFilePath()) != 0)))
			{
				throw new CryptoException(508, "Must provide either a file or data to encrypt/decrypt.");
			}
			
			crypto = new TeaSettings(null, V);
			// Encrypting writes to p1 with overwrite forced on. The input is taken in order of
			// preference: stream p4, then a non-empty p3, then the local file.
			if (p2)
			{
				crypto.SetOverwrite(true);
				crypto.SetOutputFileName(p1);
				if (!(p4 == null))
				{
					crypto.SetCloseInputAfter(((FirewallTcpClient)this).GetCloseStreamAfterTransfer());
					crypto.SetInputStream(p4);
				}
				else if (!((p3 == null) || !(p3.GetLength() > 0L)))
				{
					crypto.SetInputBytes(p3.GetBytes());
				}
				else
				{
					crypto.SetInputFileName(GetLocalFilePath());
				}
			}
			else
			{
				// Decrypting reads file p1. The output goes to the local file only when o() of its
				// path is positive, using the Overwrite setting. Otherwise the decrypted bytes are
				// copied into p3 after Decrypt.
				crypto.SetInputFileName(p1);
				if (!(((CryptoSettingsBase)this).o(GetLocalFilePath()) <= 0))
				{
					crypto.SetOverwrite(IsOverwrite());
					crypto.SetOutputFileName(GetLocalFilePath());
				}
			}
			crypto.SetState(EncryptionAlgorithm);
			// A password with positive y() is passed as salt. Otherwise the IV and key text are
			// converted through ConvertToBytes before they are applied.
			if (!(PasswordText.y() <= 0))
			{
				crypto.SetSalt(PasswordText.o());
			}
			else
			{
				ByteBuffer4 ivBytes;
				ByteBuffer4 keyBytes;
				ivBytes = new ByteBuffer4();
				keyBytes = new ByteBuffer4();
				ConvertToBytes(EncryptionIv.n(), ivBytes);
				ConvertToBytes(EncryptionKey.n(), keyBytes);
				crypto.SetIv(ivBytes.n());
				crypto.SetKey(keyBytes.n());
			}
			if (p2)
			{
				crypto.Encrypt();
			}
			else
			{
				crypto.Decrypt();
				if (((CryptoSettingsBase)this).o(GetLocalFilePath()) == 0)
				{
					p3.SetContent(crypto.GetOutputBytes());
				}
			}
		}
		
		/// <summary>Remove encryption padding from provider if last fragment</summary>
		private void FinishDecryption(IStreamSource p1)
		{
			// Acts only when p1 is a DecryptStreamWrapper and streams are not closed after the
			// transfer. Any exception from jO() is rethrown as code 2801 with the original as its
			// cause.
			if (!((p1 == null) || !(p1 is DecryptStreamWrapper) || (((FirewallTcpClient)this).GetCloseStreamAfterTransfer())))
			{
				try
				{
					p1.jO();
				}
				catch (Exception ex)
				{
					throw new CryptoException(ex, 2801, "Error during decryption.");
				}
			}
		}

		/// <summary>Create decryption provider for encrypted downloads</summary>
		protected internal DecryptTransformBase CreateCryptor()
		{
			DecryptTransformBase result;
			ByteBuffer4 key;
			ByteBuffer4 iv;
			key = new ByteBuffer4();
			iv = new ByteBuffer4();
			// The same key and IV pair is used whichever algorithm is chosen below.
			GenerateKeyAndIv(key, iv);
			if (EncryptionAlgorithm == 0)
			{
				// Each EncryptionAlgorithm value builds a different decryptor class, all in CBC
				// mode with PKCS7 padding. Value 0 builds AesDecryptor. Any value outside 0 to 12
				// reaches the final throw of 2801.
				result = new AesDecryptor(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 128);
			}
			else if (EncryptionAlgorithm == 1)
			{
				result = new qpu(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 2)
			{
				result = new qpN(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 3)
			{
				result = new qpz(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 4)
			{
				result = new rcm(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 5)
			{
				result = new rBu(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 6)
			{
				result = new rBN(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
			}
			else if (EncryptionAlgorithm == 7)
			{
				result = new rrl(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 8)
			{
				result = new rqi(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 64);
			}
			else if (EncryptionAlgorithm == 9)
			{
				result = new rqF(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 128);
			}
			else if (EncryptionAlgorithm == 10)
			{
				result = new rBe(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, rBv.T, 128);
			}
			else if (EncryptionAlgorithm == 11)
			{
				result = new qpe(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 0L);
			}
			else if (EncryptionAlgorithm == 12)
			{
				try
				{
					// Only the constructor for algorithm 12 has a CryptographicException handler,
					// which turns the exception into code 2801.
					result = new rBw(key.n(), iv.n(), System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 0UL, 20, 1);
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					throw new CryptoException(2801, CryptoException.W((Exception)ex));
				}
			}
			else
			{
				throw new CryptoException(2801, "Error when creating decryptor.");
			}
			return result;
		}
		
		/// <summary>Generate Key and IV for decryption</summary>
		protected internal void GenerateKeyAndIv(ByteBuffer4 key, ByteBuffer4 iv)
		{
			KeyDeriver deriver;
			byte[] keyBytes;
			byte[] ivBytes;
			deriver = new KeyDeriver();
			keyBytes = null;
			ivBytes = null;
			// Explicit bytes are used only when both key and IV are present. If either one is
			// missing, both are derived from PasswordText instead.
			if ((EncryptionKey.y() > 0) && (EncryptionIv.y() > 0))
			{
				ConvertToBytes(EncryptionKey.n(), key);
				ConvertToBytes(EncryptionIv.n(), iv);
			}
			else
			{
				TeaSettings settings;
				settings = new TeaSettings(null, V);
				settings.SetState(EncryptionAlgorithm);
				// GetKeySize is divided by 8 to size the key array, so 256 gives a 32-byte key.
				// The IV length comes from GetIvLength applied to the block size.
				keyBytes = new byte[settings.GetKeySize() / 8];
				ivBytes = new byte[settings.GetIvLength(settings.GetBlockSize())];
				deriver.I(PasswordText.o());
				try
				{
					// Any exception raised while deriving or storing the key and IV becomes code
					// 2801 with a fixed message.
					deriver.J(10, keyBytes, ivBytes, false);
					key.b(keyBytes);
					iv.b(ivBytes);
				}
				catch (Exception)
				{
					throw new CryptoException(2801, "Error when generating Key and IV.");
				}
			}
		}
		
		/// <summary>Create portable Key and IV for string key and IV</summary>
		protected internal void ConvertToBytes(byte[] source, ByteBuffer4 target)
		{
			FileEngine engine;
			engine = new FileEngine(null, V);
			engine.G(false);
			engine.b(source);
			engine.K(8);
			// If x() throws a CryptoException, target receives CryptoSettingsBase.L instead of
			// engine output and the method returns early.
			try
			{
				engine.x();
			}
			catch (CryptoException)
			{
				target.b(CryptoSettingsBase.L);
				return;
			}

			target.b(engine.o());
		}
		
		/// <summary>Create an empty local file if no data was received.</summary>
		protected internal void DeleteLocalFile()
		{
			// TryCreateNewFile runs only when base.P[1].J is 0, otherwise nothing happens. An
			// IOException becomes code 611.
			if (base.P[1].J == 0L)
			{
				try
				{
					new FileEntry2(GetLocalFilePath()).TryCreateNewFile();
				}
				catch (System.IO.IOException ex)
				{
					throw new CryptoException(611, CryptoException.W((Exception)ex));
				}
			}
		}
		
		/// <summary>Delete specified file if it exists.</summary>
		protected internal void DeleteFileQuietly(string p1)
		{
			// A null or empty path is skipped. Every exception from the delete is swallowed, so
			// this cleanup cannot replace an earlier result or error.
			if (!((p1 == null) || (p1.Length == 0)))
			{
				try
				{
					new FileEntry2(p1).TryDelete();
				}
				catch (Exception)
				{
				}
			}
		}
		
		/// <summary>Return real filename for DownloadTempFile</summary>
		protected internal void LoadDownloadTempFile(ByteBuffer4 target)
		{
			FileEntry2 tempFile;
			// Whatever target held is replaced by the path of a new temporary file created under
			// TempPath.
			tempFile = FileEntry2.CreateTemporary(TempPath.o());
			target.C(tempFile.GetPathOrOriginal());
		}
		
		/// <summary>Return length of specified file</summary>
		protected internal long GetFileLength(string p1)
		{
			long result;
			// Returns 0 without touching the file system when o(p1) is 0 or negative.
			if (!(((CryptoSettingsBase)this).o(p1) <= 0))
			{
				result = new FileEntry2(p1).Size();
			}
			else
			{
				result = 0L;
			}
			return result;
		}
		
		/// <summary>Return length of outgoing file or stream</summary>
		protected internal long GetContentLength(ByteBuffer3 p1)
		{
			long result;
			// Sources are checked in order of preference: upload stream, local file, then buffer
			// p1. For a stream only the bytes after Position count, so Length 1000 at Position 200
			// gives 800.
			if (!(UploadStream == null))
			{
				result = UploadStream.J.Length - UploadStream.J.Position;
			}
			else if (!(LocalFile.GetLength() == 0))
			{
				result = new FileEntry2(GetLocalFilePath()).Size();
			}
			else if (!(p1.GetLength() == 0))
			{
				result = p1.GetLength();
			}
			else
			{
				result = 0L;
			}
			return result;
		}

		/// <summary>Verify the local file exists</summary>
		protected internal void ParseInt()
		{
			// Only a LocalFile target is checked. Stream uploads skip this test.
			if (!(LocalFile.GetLength() == 0))
			{
				if (!new FileEntry2(GetLocalFilePath()).Exists())
				{
					throw new CryptoException(611, "Cannot open file \"" + GetLocalFilePath() + "\" for reading.");
				}
			}
		}
		
		/// <summary>Verify the local target file may be written</summary>
		protected internal void CheckOverwrite()
		{
			bool exists;
			if (!(LocalFile.GetLength() == 0))
			{
				exists = new FileEntry2(GetLocalFilePath()).Exists();
				// No throw when Overwrite is set or the file is missing. Otherwise a non-zero
				// StartByte, or an honoured non-empty Range for which op("0-") is false, lets a
				// partial download continue into the existing file. Anything else throws 608.
				if (!(Overwrite || !exists || ((StartByte != 0L) || (!IgnoreRange && (Range.y() != 0)) && !Range.op("0-"))))
				{
					throw new CryptoException(608, "LocalFile exists and Overwrite is set to False.");
				}
			}
		}
		
		/// <summary>Build Range: header</summary>
		protected internal void BuildRangeHeader(ByteBuffer4 p1)
		{
			// p1 is reset first. It is filled only in the two cases below, so with StartByte at 0
			// or less and an empty Range it stays as reset.
			p1.q();
			long start;
			long end;
			int dash;
			if (!(StartByte > 0L || !(Range.y() > 0)))
			{
				p1.C("bytes=");
				p1.o(Range.o());
			}
			else if (StartByte > 0L)
			{
				start = StartByte;
				end = -1L;
				if (Range.y() > 0)
				{
					// The dash must come after at least one character. A Range that starts with
					// "-" throws 202.
					dash = Range.oV('-');
					if (!(dash > 0))
					{
						throw new CryptoException(202, "The Range property's value is not formatted correctly.");
					}
					p1.ow(Range);
					p1.o(0, dash);
					// The start is StartByte plus v() of the part before the dash. For example,
					// StartByte 50 and a leading value of 100 give a start of 150. An end that is
					// not greater than the start throws 202.
					start += p1.v();
					if (Range.y() > dash + 1)
					{
						p1.C(Range.oC(dash + 1));
						end = p1.v();
						if (!(start < end))
						{
							throw new CryptoException(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
						}
					}
				}
				p1.C("bytes=");
				p1.r(start);
				p1.z('-');
				// When nothing follows the dash in Range, or Range is empty, end stays -1 and the
				// header ends in "start-" with no upper bound.
				if (end > -1L)
				{
					p1.r(end);
				}
			}
		}
	   
		/// <summary>Defer to native resume functionality</summary>
		protected internal void PrepareResume(bool p1)
		{
			// A resume means StartByte is positive, or Range is honoured, non-empty and op("0-")
			// is false. With no resume, nothing is done.
			if (!(StartByte <= 0L && (IgnoreRange || Range.y() <= 0 || Range.op("0-"))))
			{
				// When p1 is false or no key material is set, tZ(true) is called only for a
				// LocalFile target. An encrypted resume into SourceStream throws 609, and for a
				// file it calls tZ(true) only when DownloadTempFile is already named.
				if (!(p1 && HasPendingData()))
				{
					if (LocalFile.GetLength() > 0)
					{
						tZ(true);
					}
				}
				else
				{
					if (SourceStream != null)
					{
						throw new CryptoException(609, "Resuming a download of an encrypted file to a stream is not supported.");
					}
					if (DownloadTempFile.y() > 0)
					{
						tZ(true);
					}
				}
			}
		}

		/// <summary>Initialize before an upload or download.</summary>
		protected internal void StartDownload(bool p1)
		{
			StartDownloadAt(p1, -1L);
		}
		
		/// <summary>Initialize before an upload or download.</summary>
		protected internal void StartDownloadAt(bool p1, long p2)
		{
			RunTransfer(p1, p2, true);
		}
		
		/// <summary>Initialize before an upload or download.</summary>
		protected internal void RunTransfer(bool p1, long p2, bool pS)
		{
			// The overwrite check applies only when the target is LocalFile and not SourceStream.
			if (!(SourceStream != null || !(LocalFile.GetLength() > 0)))
			{
				CheckOverwrite();
			}
			SeekDownload(true);
			if (p1 && HasPendingData())
			{
				if (!(SourceStream == null))
				{
					base.jO(new DecryptStreamWrapper(SourceStream, CreateCryptor()));
				}
				else
				{
					// Without a DownloadTempFile, a resumed encrypted download throws 610. A fresh
					// download instead gets a new temp path from LoadDownloadTempFile.
					if (DownloadTempFile.y() == 0)
					{
						if (!(StartByte <= 0L && (IgnoreRange || Range.y() <= 0 || Range.op("0-"))))
						{
							throw new CryptoException(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");
						}
						LoadDownloadTempFile(DownloadTempFile);
					}
					base.W(DownloadTempFile.o());
				}
			}
			else
			{
				if (!(SourceStream == null))
				{
					base.jO(SourceStream);
				}
				else if (LocalFile.GetLength() > 0)
				{
					base.W(GetLocalFile());
				}
			}
			// When pS is false, progress tracking is skipped. StartDownload passes p2 = -1, which
			// leaves the total unknown until state 3 reads it from the base class.
			if (pS)
			{
				StartProgressTracking(p2);
			}
		}
		
		/// <summary>Initialize after a failed download.</summary>
		protected internal void Abort()
		{
			// Abort resets progress first, then calls tZ(false) and SeekDownload(false), and
			// clears headers and stream references last.
			ResetProgress();
			tZ(false);
			SeekDownload(false);
			ClearTransferState();
		}
		
		/// <summary>Finish a download: keep the received data and decrypt the temporary file.</summary>
		protected internal void CompleteTransfer(ByteBuffer3 p2, bool p1)
		{
			// Unless data went to the temp file or to SourceStream, a response with no LocalFile
			// is copied into p2, while a LocalFile target goes through DeleteLocalFile.
			if (!(p1 && (DownloadTempFile.y() != 0) || (SourceStream != null)))
			{
				if (LocalFile.GetLength() == 0)
				{
					ReadRequestBody(p2);
				}
				else
				{
					DeleteLocalFile();
				}
			}
			// An encrypted download is decrypted from the temp file into LocalFile or p2. The temp
			// file is then deleted and its name cleared, so the next transfer creates a new one.
			if (!(!p1 || !(DownloadTempFile.y() > 0)))
			{
				ProcessCrypto(DownloadTempFile.o(), false, p2, (IStreamSource)null);
				DeleteFileQuietly(DownloadTempFile.o());
				DownloadTempFile.q();
			}
		}
		
		/// <summary>Open external send stream or set file to send.</summary>
		protected internal bool HasExistingData(string p1)
		{
			// Sources are tried in order of preference: p1 when o(p1) is positive, then
			// UploadStream, then LocalFile. The method returns true only when none of them
			// applies.
			bool result;
			if (!(((CryptoSettingsBase)this).o(p1) <= 0))
			{
				base.y(p1);
			}
			else if (!(UploadStream == null))
			{
				base.ji(UploadStream);
			}
			else if (!(LocalFile.GetLength() <= 0))
			{
				base.y(GetLocalFilePath());
			}
			else
			{
				result = true;
				return result;
			}
			result = false;
			return result;
		}
		
		/// <summary>Read next data from send stream and put out start-of-data markers.</summary>
		private void ReadFragment(IStreamSource p1, ByteBuffer3 p2, bool p4, long p3, ByteBuffer3 p5)
		{
			int length;
			// The fragment is the smaller of FragmentSize and the bytes left. For example, p3 = 25
			// MiB and StartByte = 20 MiB with the default size give 5 MiB.
			length = (int)(p3 - StartByte > FragmentSize ? FragmentSize : p3 - StartByte);
			
			if ((UploadStream != null) || p4)
			{
				p5.SetLength(length);
				int remaining;
				remaining = length;
				while (remaining > 0)
				{
					try
					{
						// The value returned by wD is subtracted from remaining, and the next call
						// writes at offset length - remaining. With length 100 and a first return
						// of 60, the second call starts at 60 for 40 bytes.
						remaining -= p1.wD(p5.GetRaw(), length - remaining, remaining);
					}
					catch (System.IO.IOException ex)
					{
						// The partly filled buffer is reset before the throw. The error code is
						// 611 when reading a file and 612 when reading a stream.
						p5.Reset();
						if (p4)
						{
							throw new CryptoException(611, "Error when reading file: " + CryptoException.W((Exception)ex));
						}
						throw new CryptoException(612, "Error when reading stream: " + CryptoException.W((Exception)ex));
					}
				}
			}
			else
			{
				// When there is neither a stream nor a file, the fragment is taken from the
				// in-memory buffer p2 starting at StartByte.
				p5.AppendLength(p2.GetBlock((int)StartByte), length);
			}
		}
		
		/// <summary>Send next piece of file</summary>
		protected internal void PerformTransfer(long p3, ByteBuffer3 p2, string p1)
		{
			bool fromFile;
			FileInput input;
			// With zero bytes to send, two progress events are raised (0 and then 100 percent),
			// their exceptions are ignored, and no fragments are produced.
			if (p3 == 0L)
			{
				try
				{
					RaiseProgress(0, 0L, 0L, 0);
				}
				catch (Exception)
				{
				}
				try
				{
					RaiseProgress(0, 0L, 0L, 100);
				}
				catch (Exception)
				{
				}
				return;
			}
			
			fromFile = false;
			input = null;
			
			// The data is read from a file when o(p1) is positive, or when there is no
			// UploadStream and LocalFile is set. p1 is preferred over LocalFile, and the file is
			// skipped forward to StartByte.
			if (!((((CryptoSettingsBase)this).o(p1) <= 0) && ((UploadStream != null) || !(LocalFile.GetLength() > 0))))
			{
				string ioFile;
				
				ioFile = (((CryptoSettingsBase)this).o(p1) > 0) ? p1 : GetLocalFilePath();
				try
				{
					input = new FileInput(ioFile);
					if (StartByte > 0L)
					{
						input.tP(StartByte);
					}
				}
				catch (Exception)
				{
					// If opening or skipping fails, any opened input is closed with its
					// IOException ignored, and code 611 is reported.
					if (input != null)
					{
						try
						{
							input.ji();	
						}
						catch (System.IO.IOException)
						{
						}
					}
					throw new CryptoException(611, "Cannot open file \"" + ioFile + "\" for reading.");
				}
				fromFile = true;
			}
			else if (UploadStream != null && StartByte > 0L)
			{
				try
				{
					UploadStream.tP(StartByte);
				}
				catch (Exception)
				{
					throw new CryptoException(612, "Could not seek upload stream to StartByte.");
				}
			}
			// Rounds up to whole fragments. For example, 25 MiB in 10 MiB fragments gives 2 + 1 =
			// 3, and StartByte = 10 MiB starts fragmentIndex at 1.
			fragmentCount = (int)(p3 / FragmentSize) + (p3 % FragmentSize == 0L ? 0 : 1);
			fragmentIndex = (int)(StartByte / FragmentSize);
			
			if (StartByte < p3)
			{
				// BeginProgress raises the nesting depth, and the finally block's ResetProgress
				// lowers it again even when the loop throws.
				BeginProgress(p3);
				try
				{
					try
					{
						ByteBuffer3 fragment = new ByteBuffer3();
						while (StartByte < p3)
						{
							ReadFragment(fromFile ? (IStreamSource)input : UploadStream, p2, fromFile, p3, fragment);
							OnChunkPrepared(fragment, p3);
							fragmentIndex++;
							// A one-element array acts as an out flag. If OnChunkUploaded sets it
							// to true, the loop stops with code 606.
							bool[] cancel = new bool[1];
							this.OnChunkUploaded(fragmentIndex, fragmentCount, cancel);
							if (cancel[0])
							{
								throw new CryptoException(606, "Upload was aborted by user.");
							}
						}
					}
					catch (CryptoException)
					{
						// Only a CryptoException closes the input file before it is rethrown.
						// Other exception types pass through this handler untouched.
						if (fromFile)
						{
							try
							{
								input.ji();
							}
							catch (System.IO.IOException)
							{
							}
						}
						throw;
					}
				}
				finally
				{
					ResetProgress();
				}
			}
			// Runs after the loop, or at once when StartByte is already at or beyond p3. The
			// offset and fragment counters go back to 0 for the next transfer.
			StartByte = 0L;
			fragmentIndex = fragmentCount = 0;
			// UploadStream is closed only when GetCloseStreamAfterTransfer returns true. Otherwise
			// it stays open for the caller.
			if (!(UploadStream == null || !((FirewallTcpClient)this).GetCloseStreamAfterTransfer()))
			{
				try
				{
					UploadStream.ji();
				}
				catch (Exception ex)
				{
					throw new CryptoException(612, "Error when closing stream: " + CryptoException.W(ex));
				}
			}
			if (fromFile)
			{
				try
				{
					input.ji();
				}
				catch (System.IO.IOException ex)
				{
					throw new CryptoException(611, "Error when closing file: " + CryptoException.W((Exception)ex));
				}
			}
		}

		/// <summary>Implement this to handle transferred request</summary>
		protected internal virtual void OnChunkPrepared(ByteBuffer3 p2, long p1)
		{
		}
		
		/// <summary>Return next progress update percentage</summary>
		private int GetPercentDone()
		{
			// Returns -1 when the total is unknown. A zero-byte transfer counts as 100 only in the
			// running states 2 and 4. Otherwise the percentage is truncated, so 250 of 1000 gives
			// 25.
			long done = progressBase + progressCurrent;
			int percent;
			if (progressTotal == -1L)
			{
				percent = -1;
			}
			else if (done == 0L)
			{
				if (progressTotal == 0L && (progressState == 2 || progressState == 4))
				{
					percent = 100;
				}
				else
				{
					percent = 0;
				}
			}
			else if (done == progressTotal)
			{
				percent = 100;
			}
			else
			{
				percent = (int)((double)done / (double)progressTotal * 100d);
			}
			return percent;
		}

		/// <summary>Begin tracking download progress.</summary>
		protected internal void StartProgressTracking(long p1)
		{
			ResetProgress();
			// Absolute progress counts from the file start. For example, with StartByte 400 and
			// total 1000, absolute mode gives base 400 and total 1000, while relative mode gives
			// base 0 and total 600. A negative p1 leaves the total at -1.
			progressBase = (ProgressAbsolute ? StartByte : 0L);
			progressCurrent = 0L;
			if (p1 >= 0L)
			{
				progressTotal = p1;
				if (!ProgressAbsolute)
				{
					progressTotal -= StartByte;
				}
			}
			progressState = 3;
		}
		
		/// <summary>Begin tracking upload progress.</summary>
		protected internal void BeginProgress(long p1)
		{
			// Only the outermost call initializes upload tracking. Nested calls just raise the
			// depth, which each ResetProgress lowers again.
			if (progressDepth == 0)
			{
				ResetProgress();
				progressDepth++;
				progressBase = (ProgressAbsolute ? StartByte : 0L);
				progressCurrent = 0L;
				progressTotal = p1;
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

		/// <summary>Do last common progress-related tasks.</summary>
		private void FireProgress(int iStatus)
		{
			int lNewPercentDone;
			lNewPercentDone = GetPercentDone();
			// Values of -1 and 100 are always raised. Other values are raised only once they have
			// risen by at least ProgressStep since the last one. With step 5 and last 20, a new 23
			// is skipped and 25 is raised.
			if (!((lNewPercentDone != -1) && (lNewPercentDone != 100) && ((lNewPercentDone - lastPercent) < ProgressStep)))
			{
				lastPercent = lNewPercentDone;
				RaiseProgress(iStatus, progressBase + progressCurrent, progressTotal, lastPercent);
			}
		}
		
		/// <summary>A transfer is in progress.</summary>
		protected internal void ResetProgress()
		{
			EndProgress(false);
		}

		/// <summary>A transfer is in progress.</summary>
		private void EndProgress(bool p1)
		{
			// Passing true, or the depth reaching 0 or below, resets every counter to -1 and state
			// to 0. Passing false at a deeper level only decrements.
			progressDepth--;
			if (!((!p1) && (progressDepth > 0)))
			{
				progressDepth = 0;
				progressState = 0;
				progressBase = progressCurrent = progressTotal = -1L;
				lastPercent = -1;
			}
		}
	   
		/// <summary>
		/// Progress state machine. State 1 means upload begun and 2 upload running, 3 means
		/// download begun and 4 download running. A bytes value of -1 comes from OnTransferEnd, -2
		/// from OnStatusChanged, and other values are a position.
		/// </summary>
		private void UpdateProgress(int p1, long bytes)
		{
			bool active;
			// Upload states 1 and 2 react only when p1 is 0, and download states 3 and 4 only when
			// p1 is 1. State 0 ignores every event.
			if (progressState != 0 && (progressState > 2 || p1 == 0))
			{
				active = progressState < 3 || p1 == 1;
			}
			else
			{
				active = false;
			}
			if (!active)
			{
				return;
			}
			
			switch (progressState)
			{
				case 1:
					try
					{
						FireProgress(p1);
					}
					finally
					{
						// The first upload event reports the starting point and moves to state 2,
						// even if FireProgress throws.
						progressState = 2;
					}
					break;
				case 2:
					if (bytes == -1L)
					{
						break;
					}
					// At completion, -2 sets the current count to 0 and reports. Otherwise it adds
					// the current count into the base and resets it without raising an event.
					if (bytes == -2L)
					{
						if (progressBase + progressCurrent == progressTotal)
						{
							bytes = 0L;
						}
						else
						{
							progressBase += progressCurrent;
							progressCurrent = 0L;
							break;
						}
					}
					else if (progressBase + bytes > progressTotal)
					{
						// A position beyond the total is clamped. For example, base 100, total 500
						// and position 450 becomes 400.
						bytes = progressTotal - progressBase;
					}
					if (!(bytes < 0L))
					{
						progressCurrent = bytes;
					}
					try
					{
						FireProgress(p1);
					}
					finally
					{
						// Reaching the total ends tracking, because EndProgress(true) resets state
						// to 0 whatever the depth.
						if (progressBase + progressCurrent == progressTotal)
						{
							EndProgress(true);
						}
					}
					break;
				case 3:
					if (!(progressTotal >= 0L))
					{
						// An unknown total is set to -1 when base.T() and base.IsOverwrite() both
						// return 2. Otherwise it is taken from base.P[1].J, with StartByte added
						// in absolute mode.
						if (base.T() == 2 && base.IsOverwrite() == 2)
						{
							progressTotal = -1L;
						}
						else
						{
							progressTotal = base.P[1].J;
							if (ProgressAbsolute)
							{
								progressTotal += StartByte;
							}
						}
					}
					try
					{
						FireProgress(p1);
					}
					finally
					{
						progressState = 4;
					}
					break;
				case 4:
					// At completion, -2 sets the count to 0. With an unknown total it ends
					// tracking without a final event. A -1 from OnTransferEnd keeps the count but
					// still reports.
					if (bytes == -2L)
					{
						if (progressBase + progressCurrent == progressTotal)
						{
							bytes = 0L;
						}
						else if (progressTotal == -1L)
						{
							EndProgress(true);
							break;
						}
					}
					if (!(bytes < 0L))
					{
						progressCurrent = bytes;
					}
					try
					{
						FireProgress(p1);
					}
					finally
					{
						if (progressBase + progressCurrent == progressTotal)
						{
							EndProgress(true);
						}
					}
					break;
				default:
					break;
			}
		}
		
		/// <summary>Add HTTP header</summary>
		protected internal void SendCommand(string p1, int p3, string p2)
		{
			SendCommandWith(p1, p3, p2, true);
		}
		
		/// <summary>Add HTTP header</summary>
		protected internal void SendCommandWith(string p1, int p3, string p2, bool p4)
		{
			// The text is converted through base.B.M, -1 is passed as the length argument, and p4
			// is passed on as the last flag. SendCommand always passes true.
			SendData(p1, p3, base.B.M(p2), -1, p4);
		}

		/// <summary>Reset headers and query string collections</summary>
		protected internal virtual void ClearTransferState()
		{
			RequestHeaders.Clear();
			ResponseHeaders.Clear();
			// Both header lists are emptied, and the file names passed to base.W and base.y are
			// reset to "".
			base.W("");
			base.y("");
			IStreamSource stream;

			// The current stream is captured before the base references are cleared, so
			// FinishDecryption can still reach a DecryptStreamWrapper.
			stream = ((ClientBase)this).e();
			base.jO(null);
			base.ji(null);
			FinishDecryption(stream);
		}
		
		/// <summary>Parse response headers</summary>
		protected internal void ReadResponseBody(ByteBuffer4 p1)
		{
			byte[] pData;
			pData = An();
			// A leading Utf8Bom prefix is skipped before decoding. Without it, the whole byte
			// array is decoded.
			if (ByteBuffer5.T(pData, Utf8Bom))
			{
				p1.C(base.B.o(pData, Utf8Bom.Length, pData.Length - Utf8Bom.Length));
			}
			else
			{
				p1.C(base.B.e(pData));
			}
		}
		
		/// <summary>Called when a HEAD request fails.</summary>
		protected internal virtual void OnHeadFailed()
		{
		}
		
		/// <summary>Get last response.</summary>
		protected internal void ReadRequestBody(ByteBuffer3 p1)
		{
			// The response bytes from An() are copied unchanged into p1.
			p1.SetContent(An());
		}

		/// <summary>Downloads to file or a stream or uploads from file or a stream</summary>
		protected internal void ExecuteRequest(int g_iLen, bool pIS)
		{
			CryptoException error = null;
			ByteBuffer4 body;
			try
			{
				try
				{
					// PATCH and MOVE are sent by overriding the verb text with EL and issuing code
					// 5. The finally block clears the override even when Qf throws.
					if (g_iLen == 7)
					{
						EL("PATCH");
						g_iLen = 5;
					}
					else if (g_iLen == 8)
					{
						EL("MOVE");
						g_iLen = 5;
					}
					Qf(g_iLen);
				}
				catch (CryptoException ex)
				{
					error = ex;
				}
			}
			finally
			{
				EL("");
			}
			body = new ByteBuffer4();
			if (!(error == null))
			{
				ReadResponseBody(body);
				// If the body has positive y() and error.o() is not 301, the body goes to
				// ReportError and the exception is not rethrown. Otherwise a HEAD request (code 3)
				// first calls OnHeadFailed, and then the error is rethrown.
				if (!((body.y() <= 0) || (error.o() == 301)))
				{
					ReportError(body);
				}
				else
				{
					if (g_iLen == 3)
					{
						OnHeadFailed();
					}
					throw error;
				}
			}
			if (pIS)
			{
				// With pIS set, the body is read again and passed to ReportResponse. This also
				// runs after an error that was handled by ReportError.
				ReadResponseBody(body);
				ReportResponse(body);
			}
		}
		
		/// <summary>Builds a string of request headers for debug output</summary>
		private void BuildRequestLog(ByteBuffer4 p1)
		{
			if (!oM())
			{
				throw new CryptoException(602, "You must set TransferredRequest to ON first.");
			}
			// The text is appended to p1, so repeated logging keeps adding to RequestLog until
			// ClearLogs runs.
			p1.o((daw != null ? StringHelper.tS(daw) : "") + StringHelper.tS(dax.K()));
		}
		
		/// <summary>Builds a string of response headers for debug output</summary>
		private void BuildResponseLog(ByteBuffer4 p1)
		{
			if (!oM())
			{
				throw new CryptoException(602, "You must set TransferredRequest to ON first.");
			}
			// The three parts are joined with CRLF and appended, so they build up in ResponseLog
			// like the request text.
			p1.o(oZ() + "\r\n" + AT() + "\r\n" + StringHelper.tU(An()));
		}
		
		/// <summary>Get value of header given header name</summary>
		protected internal string FindHeaderValue(string pK)
		{
			HeaderList headers;
			int index;
			headers = Aq();
			// Headers are scanned in order and the first header whose M() matches wins. "" is
			// returned when none matches.
			for (index = 0; index < headers.F(); index++)
			{
				HeaderField2 header;
				header = (HeaderField2)headers.K(index);
				if (header.M(pK))
				{
					return header.a();
				}
			}
			return "";
		}
		
		/// <summary>Make verbose debug output if enabled</summary>
		protected internal void LogTransfer()
		{
			// Does nothing unless oM() is true. Any failure while building the logs is swallowed,
			// so logging never aborts a transfer.
			if (!oM())
			{
				return;
			}
			try
			{
				if (SuppressTransferLog)
				{
					RequestLog.o("*********BEGIN REQUEST*********" + "\r\n");
				}
				BuildRequestLog(RequestLog);
				if (SuppressTransferLog)
				{
					RequestLog.o("\r\n" + "*********END REQUEST*********" + "\r\n");
					ResponseLog.o("*********BEGIN RESPONSE*********" + "\r\n");
				}
				BuildResponseLog(ResponseLog);
				if (SuppressTransferLog)
				{
					ResponseLog.o("\r\n" + "*********END RESPONSE*********" + "\r\n");
				}
			}
			catch (Exception)
			{
			}
		}
		
		/// <summary>
		/// Empties both logs. Init calls it, and otherwise both logs only grow.
		/// </summary>
		protected internal void ClearLogs()
		{
			RequestLog.q();
			ResponseLog.q();
		}
		
		/// <summary>Set query string item</summary>
		protected internal void AddRequestHeader(string pK, string pV)
		{
			// Request headers pass true, so PutHeader skips the lookup and a repeated key is
			// appended as a second entry.
			AddHeader(RequestHeaders, pK, pV, true);
		}
		
		/// <summary>Set query string item, if value is not empty</summary>
		protected internal void AddHeaderIfValued(string pK, string pV)
		{
			// The header is added only when pV is non-null and o(pV) is positive.
			if (!(pV == null || !(((CryptoSettingsBase)this).o(pV) > 0)))
			{
				AddRequestHeader(pK, pV);
			}
		}
		
		/// <summary>Add HTTP header</summary>
		protected internal void AddResponseHeaderInt(string pK, int pT)
		{
			SortKeyPair pair;
			pair = new SortKeyPair();
			pair.SetFirst(pK);
			pair.SetRank(pT);
			// Response headers pass false, so an existing key has its second value replaced
			// instead of a duplicate being added.
			PutHeader(ResponseHeaders, pair, false);
		}
		
		/// <summary>Add HTTP header</summary>
		protected internal void AddResponseHeader(string pK, string pV)
		{
			AddHeader(ResponseHeaders, pK, pV, false);
		}
		
		/// <summary>Add HTTP header/query string item</summary>
		protected internal void AddHeader(HeaderList p4, string pK, string pV, bool p3)
		{
			SortKeyPair pair;
			pair = new SortKeyPair();
			pair.SetFirst(pK);
			pair.SetSecond(pV);
			PutHeader(p4, pair, p3);
		}
		
		/// <summary>Overwrite/Set HTTP header/query string item</summary>
		private void PutHeader(HeaderList p3, SortKeyPair p2, bool p5)
		{
			int index;
			// A key for which o() returns 0 is ignored and nothing is added.
			if (((CryptoSettingsBase)this).o(p2.GetFirst()) == 0)
			{
				return;
			}
			// With p5 false, the first entry whose key matches has its second value overwritten.
			// Otherwise, or when nothing matches, the pair is appended.
			index = !p5 ? this.FindHeaderIndex(p3, p2.GetFirst()) : -1;
			if (!(index >= 0))
			{
				p3.Add((object)p2);
			}
			else
			{
				((SortKeyPair)p3.K(index)).SetSecond(p2.GetSecond());
			}
		}
		
		/// <summary>Set HTTP header if condition is met</summary>
		protected internal void AddHeaderWhen(bool p1, string pK, int pT)
		{
			if (p1)
			{
				AddResponseHeaderInt(pK, pT);
			}
		}
		
		/// <summary>Set HTTP header if condition is met</summary>
		protected internal void AddHeaderStringWhen(bool p1, string pK, string pV)
		{
			if (p1)
			{
				AddResponseHeader(pK, pV);
			}
		}
		
		/// <summary>Set HTTP header if pV is not empty</summary>
		protected internal void AddHeaderIfNotEmpty(string pK, string pV)
		{
			// Uses the same non-null and positive o() test as AddHeaderIfValued, but adds to the
			// response headers.
			AddHeaderStringWhen(pV != null && (((CryptoSettingsBase)this).o(pV) > 0), pK, pV);
		}
		
		/// <summary>Check if collection has specified key</summary>
		protected internal bool HasHeader(HeaderList p1, string pK)
		{
			bool result = this.FindHeaderIndex(p1, pK) >= 0;
			return result;
		}
		
		/// <summary>Return index of specified key in collection</summary>
		protected internal int FindHeaderIndex(HeaderList p1, string pK)
		{
			int index;
			int result;
			for (index = 0; index < p1.F(); index++)
			{
				SortKeyPair pair;
				pair = (SortKeyPair)p1.K(index);
				// Returns the first index for which e() gives 0, or -1 when no entry matches.
				if (this.e(pK, pair.GetFirst()) == 0)
				{
					result = index;
					return result;
				}
			}
			result = -1;
			return result;
		}
		
		/// <summary>Build query string out of query and outgoing file (if not KVP)</summary>
		protected internal void WriteHeaders(string p1, string pFT, StringList p2)
		{
			WriteHeaderLines(p1, pFT, p2, true, false, false);
		}
		
		/// <summary>Build query string out of query and outgoing file (if not KVP)</summary>
		protected internal void WriteHeaderLines(string p1, string pFT, StringList pCP, bool p4, bool p5, bool p7)
		{
			StringTokenizer tokens;
			ByteBuffer4 token;
			// When o(p1) is 0, pCP is left untouched rather than cleared. Otherwise it is refilled
			// with the tokens split on the pFT delimiters.
			if (!(((CryptoSettingsBase)this).o(p1) == 0))
			{
				tokens = new StringTokenizer(p1, pFT, false);
				tokens.SetSkipLeading(!p5);
				pCP.Clear();
				token = new ByteBuffer4();
				while (tokens.HasMoreTokens())
				{
					token.C(tokens.NextToken());
					if (p4)
					{
						// With p4 set, each token goes through T(), and tokens whose y() is 0 are
						// dropped unless p5 is set.
						token.T();
						if (!(p5 || (token.y() != 0)))
						{
							continue;
						}
					}
					// Unless p7 is set, a token already present in pCP is not added again.
					if (p7 || (pCP.IndexOf(token.o()) < 0))
					{
						pCP.Add(token.o());
					}
				}
			}
		}
		
		/// <summary>Build query string out of existing query and outgoing file (if not KVP)</summary>
		protected internal void ValidateRequired(string pFT, string p1)
		{
			ThrowIfMissing(pFT, p1, false);
		}
		
		/// <summary>Test if value is empty and throw invalid parameter or conditional exception</summary>
		protected internal void ThrowIfMissing(string p1, string p2, bool pS)
		{
			// Throws on null or when o(p1) is 0. The code is 604 when pS is set and 202 otherwise,
			// with p2 as the message. ValidateRequired always uses 202.
			if (!(p1 != null && (((CryptoSettingsBase)this).o(p1) != 0)))
			{
				throw new CryptoException(pS ? 604 : 202, p2);
			}
		}
		
		public override void OnStatusChanged(int p0)
		{
			if (!(this.channel == null))
			{
				this.channel.RaiseStatusCode(p0);
			}
			// The -2 marker tells UpdateProgress that this is a status change and not a byte
			// position.
			this.UpdateProgress(p0, -2L);
		}

		public override void OnMessage(int p2, string p3)
		{
			if (!(this.channel == null))
			{
				this.channel.RaiseStatus(p2, p3);
			}
		}

		/// <summary>
		/// The default never sets the cancel flag, so PerformTransfer keeps going unless an
		/// override sets p3[0] to true.
		/// </summary>
		public virtual void OnChunkUploaded(int p2, int p1, bool[] p3)
		{
		}
		
		public override void OnHeader(string p0, string p1)
		{
			if (!(this.channel == null))
			{
				this.channel.RaisePair(p0, p1);
			}
		}

		public override void OnResponseHeader(int p0, string p2, string p1)
		{
			if (!(this.channel == null))
			{
				this.channel.RaiseTriple(p0, p2, p1);
			}
		}

		public void RaiseProgress(int p1, long p4, long total, int p3)
		{
			// Public so that PerformTransfer can raise events directly. With no channel, the call
			// does nothing.
			if (!(this.channel == null))
			{
				this.channel.RaiseRange(p1, p4, total, p3);
			}
		}

		public override void OnTransferEnd(int p1)
		{
			if (!(this.channel == null))
			{
				this.channel.RaiseCount(p1);
			}
			// The -1 marker means no new position. Running states report again without changing
			// the count.
			this.UpdateProgress(p1, -1L);
		}

		public override void OnDataReceived(int p1, long p4, int p3, byte[] pB)
		{
			if (this.allowTransferEventOnly)
			{
				// With AllowTransferEventOnly set, Al() runs before the block is forwarded.
				Al();
			}
			if (!(this.channel == null))
			{
				this.channel.RaiseBlock(p1, p4, p3, pB);
			}
			// The position comes from the base class's GetUploadPosition, not from this class's
			// method of the same name.
			this.UpdateProgress(p1, base.GetUploadPosition());
		}
		#endregion
		#endregion
		
		/// <summary>
		/// Byte prefix that ReadResponseBody compares with the start of the response before
		/// decoding.
		/// </summary>
		public static byte[] Utf8Bom = new byte[] { 239, 187, 191 };
		
		/// <summary>
		/// Progress state shared by BeginProgress, StartProgressTracking, UpdateProgress and
		/// EndProgress. After a reset, state and depth are 0 and base, current, total and
		/// lastPercent are -1.
		/// </summary>
		private int progressState;
		private long progressBase;
		private int lastPercent;
		private long progressCurrent;
		private int progressDepth;
		private long progressTotal;
	}
}
