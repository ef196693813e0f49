/*
 * Computes a plain or keyed (HMAC) digest over a file, a byte buffer or a caller-supplied stream,
 * and reports progress to an optional listener. SelectAlgorithm builds the hash object and sets
 * the starting state. ProcessStream opens the input, pushes it through TransformData in 256 KiB
 * chunks and ends with a final empty block. TransformData moves the shared state field through its
 * stages, and ComputeHash returns the stored result, possibly after conversion. ApplyConfig
 * exposes extra settings by name and passes anything else to the base component.
 */
namespace SqlFunctions
{
	using System;

	using System.IO;

	using System.Security.Cryptography;

	internal sealed class HashTask : SynchronizedComponent
	{
		protected internal HashAlgorithm Hasher = null;

		private KeyedHashAlgorithm keyedHasher;

		protected internal HashListenerBase ProgressListener = null;

		private int algorithm;

		/// <summary>
		/// Stage of the current digest: 0 plain hash ready, 1 keyed hash awaiting its key, 2 keyed
		/// hash with key applied, 3 keyed hash finished, 4 plain hash finished. GetDigestSize and
		/// TransformData both branch on it.
		/// </summary>
		private int state;

		private long totalLength;

		private long processedLength;

		private bool encodeOutput = true;

		private int sha3Version;

		protected internal StreamWrapper2 InputSource = null;

		protected internal LogBuilder HexKey = new LogBuilder();

		protected internal ByteBuffer3 InputBuffer = new ByteBuffer3();

		private LogBuilder result = new LogBuilder();

		private LogBuilder key = new LogBuilder();

		private bool closeInput = false;

		private bool closeInputAfterProcessing = true;

		/// <summary>
		/// GetIncludeIv runs first and resets everything to SHA-256; sha3Version is set afterwards,
		/// so it starts at 1 for every new task.
		/// </summary>
		public HashTask(object a, object b) : base(b)
		{

			if (a is HashListenerBase)
			{
				this.ProgressListener = (HashListenerBase) a;
			}
			GetIncludeIv();
			sha3Version = 1;

		}

		public void AppendInput(byte[] a)
		{

			InputBuffer.SetContent(a);

		}

		public void SetHexKey(string a)
		{

			HexKey.K(a);

		}

		/// <summary>
		/// sizeMismatch compares result.I() with GetDigestSize()/8; for SHA-256 reporting 256 that
		/// is 32. With encodeOutput set and no mismatch, the result is re-encoded through
		/// AppendEncoded. With encodeOutput clear and a mismatch, the result text goes through
		/// AppendHex. When both flags are true or both false, result is returned unchanged and the
		/// copy in b is not used.
		/// </summary>
		public byte[] ComputeHash()
		{

			bool sizeMismatch = result.I() != GetDigestSize() / 8;

			if (encodeOutput || sizeMismatch)
			{

				LogBuilder b = new LogBuilder();

				b.Q(result.m(), result.I());

				if (encodeOutput && !sizeMismatch)
				{

					result.Q();

					CryptoHelper.AppendEncoded(b.m(), b.I(), result);

				}
				else if (!encodeOutput && sizeMismatch)
				{

					result.Q();

					CryptoHelper.AppendHex(b.J(), result);

				}

			}

			byte[] a = result.m();

			return a;
		}

		public void SetAlgorithm(int a)
		{

			algorithm = a;

			SelectAlgorithm();

		}

		public void SetKey(byte[] a)
		{

			key.I(a);

		}

		public void SetHashFinished(bool a)
		{

			encodeOutput = a;

		}

		/// <summary>
		/// States 0 and 4 belong to the plain Hasher; every other state reads the size from
		/// keyedHasher.
		/// </summary>
		public int GetDigestSize()
		{

			if (state == 0 || state == 4)
			{

				return CryptoUtil.GetHashSize(this.Hasher);

			}

			{

				return CryptoUtil.GetHashSize(keyedHasher);

			}
		}

		/// <summary>
		/// The buffer is reused for every read, and each chunk is passed on through StringUtil.L.
		/// Progress is updated after each read, including the final zero-length one, which
		/// UpdateProgress ignores. The finally block closes the input even when reading or hashing
		/// throws.
		/// </summary>
		public void ProcessStream()
		{
			byte[] a = new byte[262144];

			int b = 0;

			result.Q();

			OpenInput();

			try
			{
				do
				{
					b = this.InputSource.ReadBuffer(a);

					if (b > 0)
					{

						TransformData(StringUtil.L(a, 0, b), false);

					}

					UpdateProgress((long) b);

				} while (b > 0);

				TransformData(EmptyBytes, true);

			} catch (IOException e) {

				throw new TlsException(104, "An I/O exception has occurred: " + TlsException.V(e));

			} finally {

				CloseInput();

			}
		}

		/// <summary>
		/// Re-entering after a finished digest (state 4 or 3) reinitialises the object, so the next
		/// message starts fresh. Example for HMAC over two chunks: state 1 applies the key and
		/// becomes 2, the second chunk stays at 2, and the final call becomes 3. The next message
		/// then goes from 3 to 1 and applies the key again.
		/// </summary>
		public byte[] TransformData(byte[] a, bool b)
		{

			int d = a.Length;

			result.Q();

			try
			{

				if (state == 4)
				{

					this.Hasher.Initialize();

					state = 0;

				}
				else if (state == 3)
				{

					keyedHasher.Initialize();

					state = 1;

				}

			} catch (CryptographicException e)
			{

				throw new TlsException(e);

			}

			// The key is applied only on the first block of a keyed message; later blocks find
			// state 2 and skip this.
			if (state == 1)
			{

				try
				{

					CryptoUtil.SetHashKey(keyedHasher, key.m());

				} catch (CryptographicException e) {

					throw new TlsException(e);

				}

				state = 2;

			}
			else if (state == 0)
			{

				// Codes 17 to 20 are the SHA-3 variants in SelectAlgorithm, so only those hashers
				// are cast to IHashSettings. Plain hashing stays in state 0 between blocks, so
				// this runs for every chunk.
				if (algorithm <= 20 && algorithm >= 17)
				{

					((IHashSettings) this.Hasher).x(sha3Version);

				}

			}

			if (b)
			{

				try
				{

					if (state == 2)
					{

						keyedHasher.TransformFinalBlock(a, 0, d);

						result.I(CryptoUtil.GetHash(keyedHasher));

						state = 3;

					}
					else
					{

						this.Hasher.TransformFinalBlock(a, 0, d);

						result.I(CryptoUtil.GetHash(this.Hasher));

						state = 4;

					}

				} catch (Exception e) {

					throw new TlsException(0, TlsException.V(e));

				}

			}
			else
			{

				try
				{

					if (state == 2)
					{

						// A fresh output array of d bytes is allocated for each block, and its
						// contents are discarded.
						keyedHasher.TransformBlock(a, 0, d, new byte[d], 0);

					}
					else
					{

						this.Hasher.TransformBlock(a, 0, d, new byte[d], 0);

					}

				} catch (Exception e) {

					throw new TlsException(0, TlsException.V(e));

				}

			}

			byte[] f = result.m();

			return f;
		}

		/// <summary>
		/// For each named setting, a true a.Q() returns the current value as text; otherwise the
		/// value from the reader is stored and an empty string is returned. Names not listed here
		/// go to the base class.
		/// </summary>
		protected internal override string ApplyConfig(ConfigReader a)
		{

			if (a.c("HashSize"))
			{

				if (a.Q())
				{

					return string.Concat(GetDigestSize());

				}
				else
				{

					return base.ApplyConfig(a);

				}

			}
			else if (a.c("SHA3Version"))
			{

				if (a.Q())
				{

					return string.Concat(sha3Version);

				}
				else
				{

					sha3Version = a.e();

					return "";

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
			else if (a.c("UseFIPSCompliantAPI"))
			{

				if (a.Q())
				{

					return base.ApplyConfig(a);

				}
				else
				{

					// Only an actual change is forwarded, and the hash object is then rebuilt
					// through SelectAlgorithm.
					if (SynchronizedComponent.FipsCompliant != a.c())
					{

						base.ApplyConfig(a);

						SelectAlgorithm();

					}

					return "";

				}

			}
			else
			{

				return base.ApplyConfig(a);

			}
		}

		/// <summary>
		/// Resets the task for a new job with SHA-256 (code 2) as the default. Both hash objects
		/// are initialised if they exist, because keyedHasher can survive from an earlier
		/// selection. State is forced to 0 and encodeOutput to true at the end.
		/// </summary>
		protected internal void GetIncludeIv()
		{

			algorithm = 2;

			try
			{

				SelectAlgorithm();

				if (this.Hasher != null)
				{

					this.Hasher.Initialize();

				}

				if (keyedHasher != null)
				{

					keyedHasher.Initialize();

				}

			}
			catch (CryptographicException)
			{

				throw new TlsException(101, "Initialization error");

			}

			key.Q();

			InputBuffer.Clear();

			HexKey.Q();

			result.Q();

			CloseInput();

			totalLength = 0L;

			processedLength = 0L;

			state = 0;

			encodeOutput = true;
		}

		/// <summary>
		/// Each case replaces only one of Hasher or keyedHasher, and the other keeps its previous
		/// object. Plain algorithms start in state 0 and HMAC algorithms in state 1, so
		/// TransformData applies the key before the first block.
		/// </summary>
		protected internal void SelectAlgorithm()
		{
			try
			{

				switch (algorithm)
				{
					case 0:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("sha1");
						state = 0;
						break;
					case 1:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("sha224");
						state = 0;
						break;
					case 2:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("sha256");
						state = 0;
						break;
					case 3:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("sha384");
						state = 0;
						break;
					case 4:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("sha512");
						state = 0;
						break;
					case 21:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("SHA512/224");
						state = 0;
						break;
					case 22:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("SHA512/256");
						state = 0;
						break;
					case 5:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("md2");
						state = 0;
						break;
					case 6:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("md4");
						state = 0;
						break;
					case 7:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("md5");
						state = 0;
						break;
					case 8:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("ripemd160");
						state = 0;
						break;
					case 9:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("md5sha1");
						state = 0;
						break;
					case 10:
						keyedHasher = CryptoUtil.CreateKeyedHashAlgorithm("hmacmd5");
						state = 1;
						break;
					case 16:
						keyedHasher = CryptoUtil.CreateKeyedHashAlgorithm("hmacripemd160");
						state = 1;
						break;
					case 11:
						keyedHasher = CryptoUtil.CreateKeyedHashAlgorithm("hmacsha1");
						state = 1;
						break;
					case 13:
						keyedHasher = CryptoUtil.CreateKeyedHashAlgorithm("hmacsha256");
						state = 1;
						break;
					case 14:
						keyedHasher = CryptoUtil.CreateKeyedHashAlgorithm("hmacsha384");
						state = 1;
						break;
					case 15:
						keyedHasher = CryptoUtil.CreateKeyedHashAlgorithm("hmacsha512");
						state = 1;
						break;
					case 12:
						keyedHasher = CryptoUtil.CreateKeyedHashAlgorithm("hmacsha224");
						state = 1;
						break;
					case 17:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("sha3_224");
						state = 0;
						break;
					case 18:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("sha3_256");
						state = 0;
						break;
					case 19:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("sha3_384");
						state = 0;
						break;
					case 20:
						this.Hasher = CryptoUtil.CreateHashAlgorithm("sha3_512");
						state = 0;
						break;
					default:

						// An unknown code leaves the current hash objects in place and resets
						// state before throwing.
						state = 0;

						throw new TlsException(101, "Unsupported algorithm");

				}

			}
			catch (CryptographicException)
			{

				throw new TlsException(101, "Unsupported algorithm");

			}
		}

		/// <summary>
		/// With no supplied stream, the task owns the one it opens and will close it. When
		/// HexKey.I() is positive, its text is opened as a file path; otherwise the bytes in
		/// InputBuffer are read. A supplied stream is closed only if closeInputAfterProcessing is
		/// set.
		/// </summary>
		private void OpenInput()
		{

			totalLength = (processedLength = 0L);

			closeInput = false;

			bool a = false;

			if (this.InputSource == null)
			{

				closeInput = true;

				if (HexKey.I() > 0)
				{

					a = true;

					try
					{

						this.InputSource = new FileContentStream(HexKey.J());

					}
					catch (FileNotFoundException e)
					{

						throw new TlsException(305, "An I/O exception has occurred: " + TlsException.V(e));

					}

				}
				else
				{

					this.InputSource = new ByteArrayStream(InputBuffer.GetBytes());

				}

			}
			else
			{

				closeInput = closeInputAfterProcessing;

			}

			try
			{

				if (a)
				{

					totalLength = CryptoHelper.GetFileSize(HexKey.J());

				}
				else
				{

					totalLength = this.InputSource.RemainingLength();

				}

			} catch (IOException) {

				// A length of -1 makes UpdateProgress report -1 instead of a percentage.
				totalLength = -1L;

			}
		}

		/// <summary>
		/// Only streams this task owns are closed. Clearing InputSource makes the next OpenInput
		/// rebuild the input from the file or buffer.
		/// </summary>
		private void CloseInput()
		{

			try
			{

				if (closeInput && this.InputSource != null)
				{

					this.InputSource.CloseStream();

					this.InputSource = null;

				}

			} catch (IOException) {

				throw new TlsException(304, "Error writing data.");

			}
		}

		/// <summary>
		/// Example: with totalLength 1,000,000 and 262,144 bytes processed, the percentage is
		/// 26,214,400 / 1,000,000 = 26. The cap at 100 covers input that grows past its measured
		/// length, and a totalLength of 0 or -1 reports -1.
		/// </summary>
		public void UpdateProgress(long a)
		{

			if (a <= 0L)
			{

				return;

			}

			processedLength += a;

			int b = -1;

			if (totalLength > 0L)
			{

				b = (int) (processedLength * 100L / totalLength);

				if (b > 100)
				{

					b = 100;

				}

			}

			ReportProgress(processedLength, b);

		}

		public override void Report(int a, string b)
		{

			if (this.ProgressListener != null)
			{

				this.ProgressListener.WriteText(a, b);

			}

		}

		public void ReportProgress(long a, int b)
		{

			if (this.ProgressListener != null)
			{

				this.ProgressListener.OnHashCounter(a, b);

			}

		}
	}
}
