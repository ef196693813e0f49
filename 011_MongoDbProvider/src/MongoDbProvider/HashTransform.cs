/*
 * Computes plain and keyed digests over data from a caller's stream, a file or bytes added in
 * memory, and derives key bytes from a password and salt. HashTransform turns a numeric code into
 * a HashAlgorithm or KeyedHashAlgorithm in SelectAlgorithm, or hands the code to a CipherEngine
 * when usePlatformHash is set. ProcessInput opens input through PrepareInput, streams it through
 * TransformData and calls CloseInput in a finally block. A state field records whether a plain or
 * keyed computation is ready, running or finished, so one object can hash repeatedly.
 * KeyDerivation checks its settings before running one of two generators, and HexUtilities serves
 * both classes.
 */
using MongoDbProvider;
namespace MongoDbProvider {
	internal sealed class HashTransform : DisposableBase {
		private int algorithm;
		protected internal System.Security.Cryptography.HashAlgorithm hashAlgorithm;
		private System.Security.Cryptography.KeyedHashAlgorithm keyedHashAlgorithm;
		/// <summary>
		/// State 0 means a plain hash is ready, 1 a keyed hash awaits its key, 2 a keyed hash is
		/// running, 3 a keyed hash has finished and 4 a plain hash has finished. TransformData
		/// moves between these states and re-initializes the algorithm when it sees a finished
		/// state.
		/// </summary>
		private int state;
		/// <summary>
		/// A totalLength of 0 or -1 means the size is unknown, and AdvanceProgress then reports
		/// percent -1.
		/// </summary>
		private long totalLength;
		private long processedLength;
		/// <summary>
		/// When true, ComputeHash returns the result in the form produced by
		/// HexUtilities.EncodeToBuffer. ResetState sets it to true, and SetFinalized overwrites it.
		/// </summary>
		private bool encodeOutput;
		private bool closeInputAfterProcessing;
		/// <summary>
		/// Passed to IRoundsSettable.p for algorithm codes 17 to 20, and read or set through the
		/// "SHA3Version" query.
		/// </summary>
		private int sha3Version;
		protected internal IProgressListener progressListener=null;
		protected internal IDataSink inputSource=null;
		protected internal TextBuffer3 fileNameBuffer=new TextBuffer3();
		protected internal ChunkBuffer dataBuffer=new ChunkBuffer();
		private TextBuffer3 hashResult=new TextBuffer3();
		private TextBuffer3 key=new TextBuffer3();
		private bool usePlatformHash=false;
		private CipherEngine cipherEngine=new CipherEngine();
		/// <summary>
		/// Decides whether CloseInput really closes inputSource. PrepareInput sets it to true for
		/// sources it opens itself, and to closeInputAfterProcessing for a caller's source.
		/// </summary>
		private bool closeInput=false;
		public HashTransform(object listener, object owner) : base(owner) {
			bool notListener=(!(listener is IProgressListener));
			if (!(notListener)) {
				progressListener=(IProgressListener)listener;
			}
			// ResetState runs first, so the object starts on algorithm 2 with state 0 before the
			// two settings below are applied.
			ResetState();
			closeInputAfterProcessing=true;
			sha3Version=1;
		}
		public void AddData(byte[] data) {
			dataBuffer.i(data);
		}
		public void SetSourcePath(string path) {
			fileNameBuffer.D(path);
		}
		public byte[] ComputeHash() {
			// The result counts as raw when its byte length equals the size divided by 8. For
			// example, a size of 256 expects 32 bytes.
			bool sizeMismatch=(!(hashResult.a()==(GetHashSize() / 8)));
			TextBuffer3 copy;
			byte[] output;
			// There are four cases. If not encoding and raw, the result is returned as it is. If
			// encoding and raw, it is replaced by its encoded form. If not encoding and not raw,
			// it is converted back through SetFromHexString. If encoding and not raw, it is
			// returned unchanged.
			bool flag=(!(encodeOutput)&&!(sizeMismatch));
			if (!(flag)) {
				copy=new TextBuffer3();
				// The copy is taken first because F is called on hashResult before the conversion,
				// and the conversion reads from the copy.
				copy.m(hashResult.x(), hashResult.a());
				flag=(!(encodeOutput) ? true : sizeMismatch);
				if (!(flag)) {
					hashResult.F();
					HexUtilities.EncodeToBuffer(copy.x(), copy.a(), hashResult);
				}
				else {
					flag=((encodeOutput)||(!(sizeMismatch)));
					if (!(flag)) {
						hashResult.F();
						HexUtilities.SetFromHexString(copy.n(), hashResult);
					}
				}
			}
			output=hashResult.x();
			return output;
		}
		public void SetAlgorithm(int value) {
			algorithm=value;
			// When usePlatformHash is off, this replaces the algorithm object and sets state to 0
			// or 1 at once.
			this.SelectAlgorithm();
		}
		public void SetKey(byte[] value) {
			key.a(value);
		}
		public void SetFinalized(bool value) {
			encodeOutput=value;
		}
		public int GetHashSize() {
			int size;
			bool flag=(!(GetUsePlatformHash()));
			if (!(flag)) {
				size=cipherEngine.x();
			}
			else {
				// States 0 and 4 read the size of the plain hash. States 1 to 3 read the size of
				// the keyed hash.
				flag=((this.state != 0)&&(!(this.state == 4)));
				if (!(flag)) {
					size=CryptoProvider.u(hashAlgorithm);
				}
				else {
					size=CryptoProvider.u((System.Security.Cryptography.HashAlgorithm)keyedHashAlgorithm);
				}
			}
			return size;
		}
		public bool GetUsePlatformHash() {
			bool value=usePlatformHash;
			return value;
		}
		public void SetUsePlatformHash(bool value) {
			// SelectAlgorithm runs only on a real change, moving the current code between the
			// CipherEngine and the HashAlgorithm objects.
			bool unchanged=(value==usePlatformHash);
			usePlatformHash=value;
			if (!(unchanged)) {
				this.SelectAlgorithm();
			}
		}
		public void ProcessInput() {
			// Input is read in chunks of 262144 bytes (256 KiB).
			byte[] chunk=new byte[262144];
			int count=0;
			hashResult.F();
			this.PrepareInput();
			try {
				try {
					bool flag;
					// A count of 0 or less ends the loop. AdvanceProgress ignores such counts, so
					// only positive reads move progress.
					do {
						count=inputSource.Po(chunk);
						flag=(count <= 0);
						if (!(flag)) {
							this.TransformData(ByteUtilities.L(chunk, 0, count), false);
						}
						AdvanceProgress(count);
						flag=(count > 0);
					}
					while (flag);
					// The last call is marked final, which completes the digest and leaves state
					// at 3 or 4.
					this.TransformData(DisposableBase.y, true);
				}
				catch (System.IO.IOException ex) {
					throw new CryptoException(104, ("An I/O exception has occurred: " + CryptoException.n(ex)));
				}
			}
			finally {
				// Runs on success and on failure, so inputSource is cleared either way. A caller's
				// source must be set again before the next ProcessInput.
				CloseInput();
			}
		}
		public byte[] TransformData(byte[] data, bool isFinal) {
			int length;
			byte[] output;
			// With usePlatformHash set, the state handling below is skipped and each call stores
			// the CipherEngine's output; state becomes 4 only on the final call.
			bool flag=(!(GetUsePlatformHash()));
			if (!(flag)) {
				hashResult.a(cipherEngine.a(data, 0, data.Length, isFinal));
				flag=(!(isFinal));
				if (!(flag)) {
					this.state=4;
				}
				output=hashResult.x();
			}
			else {
				length=data.Length;
				hashResult.F();
				try {
					// A finished computation restarts here. State 4 re-initializes the plain hash
					// and goes to state 0; state 3 re-initializes the keyed hash and goes to state
					// 1. The next call therefore begins a new message.
					flag=(!(this.state == 4));
					if (!(flag)) {
						hashAlgorithm.Initialize();
						this.state=0;
					}
					else {
						flag=(!(this.state == 3));
						if (!(flag)) {
							keyedHashAlgorithm.Initialize();
							this.state=1;
						}
					}
				}
				catch (System.Security.Cryptography.CryptographicException ex) {
					throw new CryptoException(ex);
				}
				// The key is applied on the first block of every keyed message, moving state 1 to
				// 2. A SetKey made after that takes effect on the next message.
				flag=(!(this.state == 1));
				if (!(flag)) {
					try {
						CryptoProvider.J(keyedHashAlgorithm, key.x());
					}
					catch (System.Security.Cryptography.CryptographicException ex) {
						throw new CryptoException(ex);
					}
					this.state=2;
				}
				else {
					flag=(!(this.state == 0));
					if (!(flag)) {
						// Codes 17 to 20 are the sha3 entries in SelectAlgorithm. A plain hash
						// stays at state 0 until its final block, so p is called on every block.
						flag=((algorithm > 20)||(algorithm < 17));
						if (!(flag)) {
							((IRoundsSettable)hashAlgorithm).p(sha3Version);
						}
					}
				}
				flag=(!(isFinal));
				if (!(flag)) {
					try {
						flag=(!(this.state == 2));
						if (!(flag)) {
							// The keyed finish stores the digest and sets state 3. The plain
							// branch does the same and sets state 4.
							keyedHashAlgorithm.TransformFinalBlock(data, 0, length);
							hashResult.a(CryptoProvider.v((System.Security.Cryptography.HashAlgorithm)keyedHashAlgorithm));
							this.state=3;
						}
						else {
							hashAlgorithm.TransformFinalBlock(data, 0, length);
							hashResult.a(CryptoProvider.v(hashAlgorithm));
							this.state=4;
						}
					}
					catch (System.Exception ex) {
						throw new CryptoException(0, CryptoException.n(ex));
					}
				}
				else {
					try {
						flag=(!(this.state == 2));
						if (!(flag)) {
							// TransformBlock writes into a throwaway array of the same length;
							// only the hash's internal progress matters until the final block.
							keyedHashAlgorithm.TransformBlock(data, 0, length, new byte[length], 0);
						}
						else {
							hashAlgorithm.TransformBlock(data, 0, length, new byte[length], 0);
						}
					}
					catch (System.Exception ex) {
						throw new CryptoException(0, CryptoException.n(ex));
					}
				}
				output=hashResult.x();
			}
			return output;
		}
		public void Reset() {
			ResetState();
		}
		public void SetInputSource(IDataSink source) {
			inputSource=source;
		}
		protected internal override string ReadSetting(QueryContext request) {
			string value;
			// HashSize is only answered when H is true. Otherwise the request falls through the
			// other names and ends in base.ReadSetting.
			bool flag=((!(request.x("HashSize")))||(!(request.H())));
			if (!(flag)) {
				value=string.Concat(GetHashSize());
			}
			else {
				flag=(!(request.x("SHA3Version")));
				if (!(flag)) {
					flag=(!(request.H()));
					if (!(flag)) {
						value=string.Concat(sha3Version);
						return value;
					}
					sha3Version=request.c();
				}
				else {
					flag=(!(request.x("CloseInputStreamAfterProcessing")));
					if (!(flag)) {
						flag=(!(request.H()));
						if (!(flag)) {
							value=string.Concat(closeInputAfterProcessing);
							return value;
						}
						closeInputAfterProcessing=request.a();
					}
					else {
						flag=(!(request.x("UseFIPSCompliantAPI")));
						if (!(flag)) {
							flag=(!(request.H()));
							if (!(flag)) {
								value=base.ReadSetting(request);
								return value;
							}
							// A UseFIPSCompliantAPI value equal to DisposableBase.e changes
							// nothing. Any other value is passed to the base, and then the
							// algorithm objects are rebuilt.
							flag=(DisposableBase.e == request.a());
							if (!(flag)) {
								base.ReadSetting(request);
								this.SelectAlgorithm();
							}
						}
						else {
							flag=(!(request.x("UsePlatformHash")));
							if (!(flag)) {
								flag=(!(request.H()));
								if (!(flag)) {
									value=GetUsePlatformHash() ? "True" : "False";
									return value;
								}
								SetUsePlatformHash(request.a());
							}
							else {
								value=base.ReadSetting(request);
								return value;
							}
						}
					}
				}
				// A handled set request returns an empty string.
				value="";
			}
			return value;
		}
		protected internal void ResetState() {
			// Code 2 selects the "sha256" entry in SelectAlgorithm.
			algorithm=2;
			try {
				this.SelectAlgorithm();
				bool isNull=(hashAlgorithm==null);
				if (!(isNull)) {
					hashAlgorithm.Initialize();
				}
				isNull=(keyedHashAlgorithm==null);
				if (!(isNull)) {
					keyedHashAlgorithm.Initialize();
				}
			}
			catch (System.Security.Cryptography.CryptographicException) {
				// A CryptographicException from creating or initializing the algorithms becomes
				// CryptoException 101.
				throw new CryptoException(101, "Initialization error");
			}
			key.F();
			dataBuffer.S();
			fileNameBuffer.F();
			hashResult.F();
			// Closing here means a reset also releases any source that PrepareInput opened.
			CloseInput();
			totalLength=0;
			processedLength=0;
			state=0;
			encodeOutput=true;
		}
		protected internal void SelectAlgorithm() {
			bool flag=(!(GetUsePlatformHash()));
			if (!(flag)) {
				cipherEngine.rl(algorithm);
			}
			else {
				try {
					// Codes 0 to 9 and 17 to 22 create a plain HashAlgorithm with state 0, and
					// codes 10 to 16 create a KeyedHashAlgorithm with state 1. The other field
					// keeps its old object, but state decides which object GetHashSize and
					// TransformData use.
					switch (algorithm) {
						case 0:
							hashAlgorithm=CryptoProvider.Y("sha1");
							state=0;
							break;
						case 1:
							hashAlgorithm=CryptoProvider.Y("sha224");
							state=0;
							break;
						case 2:
							hashAlgorithm=CryptoProvider.Y("sha256");
							state=0;
							break;
						case 3:
							hashAlgorithm=CryptoProvider.Y("sha384");
							state=0;
							break;
						case 4:
							hashAlgorithm=CryptoProvider.Y("sha512");
							state=0;
							break;
						case 21:
							hashAlgorithm=CryptoProvider.Y("SHA512/224");
							state=0;
							break;
						case 22:
							hashAlgorithm=CryptoProvider.Y("SHA512/256");
							state=0;
							break;
						case 5:
							hashAlgorithm=CryptoProvider.Y("md2");
							state=0;
							break;
						case 6:
							hashAlgorithm=CryptoProvider.Y("md4");
							state=0;
							break;
						case 7:
							hashAlgorithm=CryptoProvider.Y("md5");
							state=0;
							break;
						case 8:
							hashAlgorithm=CryptoProvider.Y("ripemd160");
							state=0;
							break;
						case 9:
							hashAlgorithm=CryptoProvider.Y("md5sha1");
							state=0;
							break;
						case 10:
							keyedHashAlgorithm=CryptoProvider.i("hmacmd5");
							state=1;
							break;
						case 16:
							keyedHashAlgorithm=CryptoProvider.i("hmacripemd160");
							state=1;
							break;
						case 11:
							keyedHashAlgorithm=CryptoProvider.i("hmacsha1");
							state=1;
							break;
						case 13:
							keyedHashAlgorithm=CryptoProvider.i("hmacsha256");
							state=1;
							break;
						case 14:
							keyedHashAlgorithm=CryptoProvider.i("hmacsha384");
							state=1;
							break;
						case 15:
							keyedHashAlgorithm=CryptoProvider.i("hmacsha512");
							state=1;
							break;
						case 12:
							keyedHashAlgorithm=CryptoProvider.i("hmacsha224");
							state=1;
							break;
						case 17:
							hashAlgorithm=CryptoProvider.Y("sha3_224");
							state=0;
							break;
						case 18:
							hashAlgorithm=CryptoProvider.Y("sha3_256");
							state=0;
							break;
						case 19:
							hashAlgorithm=CryptoProvider.Y("sha3_384");
							state=0;
							break;
						case 20:
							hashAlgorithm=CryptoProvider.Y("sha3_512");
							state=0;
							break;
						default:
							state=0;
							// Any other code sets state to 0 and throws 101. A
							// CryptographicException from the provider gets the same code and
							// text.
							throw new CryptoException(101, "Unsupported algorithm");
					}
				}
				catch (System.Security.Cryptography.CryptographicException) {
					throw new CryptoException(101, "Unsupported algorithm");
				}
			}
		}
		private void PrepareInput() {
			totalLength=(processedLength=0);
			closeInput=false;
			bool fromFile=false;
			{
				bool flag=(!(inputSource == null));
				// Without a caller's source, a non-empty file name takes priority over bytes added
				// with AddData.
				if (!(flag)) {
					closeInput=true;
					flag=(fileNameBuffer.a() <= 0);
					if (!(flag)) {
						fromFile=true;
						try {
							inputSource=new FileReadStream(fileNameBuffer.n());
						}
						catch (System.IO.FileNotFoundException ex) {
							throw new CryptoException(305, ("An I/O exception has occurred: " + CryptoException.n(ex)));
						}
					}
					else {
						inputSource=new MemoryReadStream(dataBuffer.T());
					}
				}
				else {
					closeInput=closeInputAfterProcessing;
				}
				try {
					flag=(!(fromFile));
					if (!(flag)) {
						// The total comes from the file length or from the source's PG. An
						// IOException leaves -1, so percent -1 is reported.
						totalLength=HexUtilities.GetFileLength(fileNameBuffer.n());
					}
					else {
						totalLength=inputSource.PG();
					}
				}
				catch (System.IO.IOException) {
					totalLength=-1;
				}
			}
		}
		private void CloseInput() {
			try {
				try {
					// A source is closed only when PrepareInput set closeInput.
					bool flag=((!(closeInput))||(inputSource==null));
					if (!(flag)) {
						inputSource.Close();
					}
				}
				catch (System.IO.IOException) {
					throw new CryptoException(304, "Error writing data.");
				}
			}
			finally {
				inputSource=null;
			}
		}
		public void AdvanceProgress(long count) {
			int percent;
			bool flag=(count > 0);
			if (flag) {
				processedLength+=count;
				percent=-1;
				flag=(totalLength <= 0);
				if (!(flag)) {
					// For example, 262144 processed of 1000000 gives 26. Any value above 100 is
					// capped at 100.
					percent=(int)((processedLength * 100) / totalLength);
					flag=(percent <= 100);
					if (!(flag)) {
						percent=100;
					}
				}
				ReportProgress(processedLength, percent);
			}
		}
		public override void ReportMessage(int code, string message) {
			bool noListener=(progressListener == null);
			if (!(noListener)) {
				progressListener.dQ(code, message);
			}
		}
		public void ReportProgress(long processed, int percent) {
			bool noListener=(progressListener == null);
			if (!(noListener)) {
				progressListener.dj(processed, percent);
			}
		}
	}
	/// <summary>
	/// Validates its settings, then fills derivedKey from the password and salt with either
	/// Pbkdf2Generator or KeyGenerator.l, depending on derivationMode.
	/// </summary>
	internal sealed class KeyDerivation : DisposableBase {
		private int hashIndex;
		private int iterations;
		private int keySize;
		private int derivationMode;
		private bool hexEncode;
		private bool allowEmptyPassword;
		private TextBuffer3 password=new TextBuffer3();
		private TextBuffer3 salt=new TextBuffer3();
		private TextBuffer3 derivedKey=new TextBuffer3();
		protected internal IPasswordHandler passwordHandler=null;
		public KeyDerivation(object handler, object owner) : base(owner) {
			bool notHandler=(!(handler is IPasswordHandler));
			if (!(notHandler)) {
				passwordHandler=(IPasswordHandler)handler;
			}
			// The defaults are hash index 0 ("HMACSHA1"), 10000 iterations, key size 1024 and mode
			// 1, which is the Pbkdf2Generator branch of GenerateKey.
			hashIndex=0;
			iterations=10000;
			keySize=1024;
			derivationMode=1;
			allowEmptyPassword=false;
			this.ResetBuffers();
		}
		public void SetHashIndex(int value) {
			hashIndex=value;
		}
		public void SetDerivationMode(int value) {
			derivationMode=value;
		}
		public void SetIterations(int value) {
			iterations=value;
		}
		public void SetKeySize(int value) {
			keySize=value;
		}
		public void SetPassword(byte[] value) {
			password.a(value);
		}
		public void SetSalt(byte[] value) {
			salt.a(value);
		}
		public byte[] GetDerivedKey() {
			TextBuffer3 copy;
			byte[] output;
			// When hexEncode is set, an encoded copy is built on each call and derivedKey itself
			// is left unchanged.
			bool flag=(!(hexEncode));
			if (!(flag)) {
				copy=new TextBuffer3();
				HexUtilities.EncodeToBuffer(derivedKey.x(), derivedKey.a(), copy);
				output=copy.x();
				return output;
			}
			output=derivedKey.x();
			return output;
		}
		public void SetKeyGenerated(bool value) {
			hexEncode=value;
		}
		public bool GetAllowEmptyPassword() {
			bool value=allowEmptyPassword;
			return value;
		}
		public void SetAllowEmptyPassword(bool value) {
			allowEmptyPassword=value;
		}
		public void GenerateKey() {
			this.Validate();
			try {
				Pbkdf2Generator generator;
				// Mode 1 passes keySize to Pbkdf2Generator unchanged. Every other mode passes
				// keySize / 8 to KeyGenerator.l, so 1024 becomes 128.
				bool flag=(!(derivationMode == 1));
				if (!(flag)) {
					generator=new Pbkdf2Generator();
					derivedKey.a(generator.O(CryptoProvider.i(GetHashName(hashIndex)), password.x(), salt.x(), iterations, keySize));
				}
				else {
					derivedKey.a(KeyGenerator.l(iterations, GetHashName(hashIndex), password.n(), salt.x(), keySize / 8, false));
				}
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				// Provider errors become CryptoException 117 with the original message.
				throw new CryptoException(117, ex.Message);
			}
		}
		protected internal override string ReadSetting(QueryContext request) {
			string value;
			bool flag=(!(request.x("AllowEmptyPassword")));
			if (!(flag)) {
				flag=(!(request.H()));
				if (!(flag)) {
					value=string.Concat(GetAllowEmptyPassword());
					return value;
				}
				SetAllowEmptyPassword(request.a());
			}
			else {
				value=base.ReadSetting(request);
				return value;
			}
			value="";
			return value;
		}
		protected internal void ResetBuffers() {
			password.F();
			salt.F();
			derivedKey.F();
			hexEncode=false;
		}
		private void Validate() {
			// Checks run in a fixed order: password, then key size, then the hash choice for the
			// mode. The first failure throws.
			bool flag=((allowEmptyPassword)||(password.a() > 0));
			if (!(flag)) {
				throw new CryptoException(116, "No password specified.");
			}
			// keySize must be a positive multiple of 8. For example, 1024 passes, while 1020 or 0
			// throws 108.
			flag=(((keySize % 8) == 0)&&(!(keySize < 1)));
			if (!(flag)) {
				throw new CryptoException(108, "Invalid key length, the value must be divisible by 8.");
			}
			// Mode 0 accepts only indexes 7, 8 and 9 (SHA1, MD5, MD2), with at most 128 for 8 and
			// 9 and at most 160 for 7. Mode 1 rejects exactly those three. Any other mode skips
			// the hash check.
			flag=(!(derivationMode == 0));
			if (!(flag)) {
				flag=((hashIndex == 7)||(hashIndex == 8)||(hashIndex == 9));
				if (!(flag)) {
					throw new CryptoException(118, "Invalid hash algorithm for PBKDF1.");
				}
				flag=(((hashIndex != 8)&&(hashIndex != 9))||(!(keySize > 128)));
				if (!(flag)) {
					throw new CryptoException(108, "Invalid key length, the maximum value is 128.");
				}
				flag=((hashIndex != 7)||(!(keySize > 160)));
				if (!(flag)) {
					throw new CryptoException(108, "Invalid key length, the maximum value is 160.");
				}
			}
			else {
				flag=(!(derivationMode == 1));
				if (!(flag)) {
					flag=((hashIndex != 7)&&(hashIndex != 8)&&(!(hashIndex == 9)));
					if (!(flag)) {
						throw new CryptoException(118, "Invalid hash algorithm for PBKDF2.");
					}
				}
			}
		}
		private string GetHashName(int index) {
			string name;
			int current=index;
			switch (current) {
				case 0:
					name="HMACSHA1";
					break;
				case 1:
					name="HMACSHA224";
					break;
				case 2:
					name="HMACSHA256";
					break;
				case 3:
					name="HMACSHA384";
					break;
				case 4:
					name="HMACSHA512";
					break;
				case 5:
					name="HMACMD5";
					break;
				case 6:
					name="HMACRIPEMD160";
					break;
				case 7:
					name="SHA1";
					break;
				case 8:
					name="MD5";
					break;
				case 9:
					name="MD2";
					break;
				default:
					// Unknown indexes map to an empty name.
					name="";
					break;
			}
			return name;
		}
	}
	/// <summary>
	/// Static helpers that write encoded or converted bytes into a TextBuffer3, test characters and
	/// strings, and read file facts through LocalFile.
	/// </summary>
	internal sealed class HexUtilities {
		public static void WriteBytesOfSize(TextBuffer3 target, int size) {
			target.v(CryptoProvider.a(size));
		}
		public static bool IsExistingFile(string path) {
			bool exists=new LocalFile(path).p();
			return exists;
		}
		public static void EncodeToBuffer(byte[] data, int length, TextBuffer3 target) {
			target.D(ByteUtilities.nd(ByteUtilities.B(8, data, 0, length, true)));
		}
		public static bool IsAsciiAlphaNumeric(char value) {
			bool result;
			// Only the ASCII ranges a–z, A–Z and 0–9 count. Every other character returns false.
			bool flag=((value < 'a')||(value > 'z'));
			if (!(flag)) {
				result=true;
			}
			else {
				flag=((value < 'A')||(value > 'Z'));
				if (!(flag)) {
					result=true;
				}
				else {
					flag=((value < '0')||(value > '9'));
					if (!(flag)) {
						result=true;
					}
					else {
						result=false;
					}
				}
			}
			return result;
		}
		public static void SetFromHexString(string hex, TextBuffer3 target) {
			// Input of odd length leaves target untouched.
			bool even=((hex.Length % 2) == 0);
			if (even) {
				target.v(ByteUtilities.c(8, ByteUtilities.nq(hex)));
			}
		}
		public static bool IsHexString(string value) {
			bool isHex;
			char current;
			int length, index;
			bool result;
			// An odd length returns false at once. An empty string has even length and no
			// characters to reject, so it returns true.
			bool flag=((value.Length % 2) == 0);
			if (!(flag)) {
				result=false;
			}
			else {
				length=value.Length;
				result=true;
				for(index=0;
				 (index < length);
				index++) {
					current=value[index];
					bool digit;
					if (((current < 'a')||(current > 'f'))&&((current < 'A')||(current > 'F'))) {
						digit=((current >= '0')&&(!(current > '9')));
					}
					else {
						digit=true;
					}
					isHex=digit;
					flag=isHex;
					if (!(flag)) {
						result=false;
						break;
					}
				}
			}
			return result;
		}
		public static void SetEncodedBytes(byte[] data, int offset, int length, TextBuffer3 target) {
			target.v(ByteUtilities.Y(8, data, offset, length));
		}
		public static long GetFileLength(string path) {
			LocalFile file=new LocalFile(path);
			long length=file.m();
			return length;
		}
		public HexUtilities() {
		}
	}
}
