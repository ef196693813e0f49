/*
 * Encrypts and decrypts with a symmetric cipher chosen by integer codes for algorithm, cipher mode
 * and padding, working on byte chunks or on whole input and output streams. Setters and
 * ApplyConfig only store settings. The first Transform call after the state is cleared runs
 * InitializeTransform, which builds and configures Algorithm, derives or checks the key and IV,
 * sets up AEAD data and creates the ICryptoTransform. Later calls feed that transform and hold
 * back the tail of the input until the final call. ProcessStream opens the streams, pushes 256 KiB
 * reads through Transform, reports progress to the listener and closes the streams. Changing the
 * key, IV or input clears the state, so the next call initializes again.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// Configuration names that ApplyConfig does not recognize are passed to the
	/// SynchronizedComponent base, which also supplies FipsCompliant.
	/// </summary>
	internal class CipherProcessor : SynchronizedComponent
	{
		/// <summary>
		/// Reassigned by InitializeAlgorithm, SetTeaVariant and InitializeTransform (AES-GCM,
		/// ChaCha20 AEAD and FIPS AES). Mode, padding, size and feedback settings are applied to
		/// whichever instance is current at that moment.
		/// </summary>
		protected internal SymmetricAlgorithm Algorithm;

		/// <summary>
		/// A listener that does not implement ICipherListener is dropped, and Report and
		/// NotifyProgress then do nothing. ivLength is set only here, so ResetState keeps it.
		/// InitializeAlgorithm runs before ResetState; for algorithm 7 it reads teaVariant, which
		/// is still 0 from its field initializer.
		/// </summary>
		public CipherProcessor (object listener, object owner, int algorithmId)
			: base (owner)
		{
			if (listener is ICipherListener)
			{
				this.listener = (ICipherListener) listener;
			}
			this.algorithmId = algorithmId;
			includeIv = false;
			includeAuthTag = false;
			chaChaAead = false;
			blockSize = 0;
			keySize = 0;
			ivLength = 12;
			SetKeyPasswordAlgorithm ("MD5");
			InitializeAlgorithm ();
			ResetState ();
			SetPaddingMode (0);
		}

		/// <summary>
		/// Clearing the state makes the next Transform rebuild the transform with this IV.
		/// </summary>
		public void SetIv (byte [] iv)
		{
			ClearState ();
			IvBuffer.I (iv);
		}

		public void SetKey (byte [] key)
		{
			ClearState ();
			keyBytes.I (key);
		}

		/// <summary>
		/// Returns the stored cipher mode code that ApplyCipherMode maps. InitializeTransform uses
		/// it to skip the IV requirement for code 1 (ECB).
		/// </summary>
		public int IsWindowsPlatform ()
		{
			return cipherMode;
		}

		/// <summary>
		/// Only stored here. ApplyCipherMode applies it during the next InitializeTransform.
		/// </summary>
		public void SetCipherMode (int mode)
		{
			cipherMode = mode;
		}

		/// <summary>
		/// Returns the padding code that ApplyPadding maps (0 PKCS7, 1 Zeros, 2 None, 3 ANSIX923, 4
		/// ISO10126).
		/// </summary>
		public int GetCharset ()
		{
			return paddingMode;
		}

		public void SetPaddingMode (int mode)
		{
			paddingMode = mode;
		}

		/// <summary>
		/// The value is in bits. A stored 0 means the current algorithm's own block size.
		/// </summary>
		public int GetBlockSize ()
		{
			return blockSize == 0 ? GetAlgorithmBlockSize () : blockSize;
		}

		public void SetBlockSize (int size)
		{
			blockSize = size;
		}

		public void SetFeedbackSize (int size)
		{
			Algorithm.FeedbackSize = size;
		}

		/// <summary>
		/// The value is in bits. A stored 0 means the algorithm's default key size.
		/// </summary>
		public int GetKeySize ()
		{
			return keySize == 0 ? GetDefaultKeySize () : keySize;
		}

		/// <summary>
		/// Stores the key size override in bits. InitializeTransform applies it only when it
		/// differs from the default.
		/// </summary>
		public void SetCharsetMode (int size)
		{
			keySize = size;
		}

		/// <summary>
		/// A CryptographicException from CryptoUtil becomes TlsException 108.
		/// </summary>
		public int GetDefaultKeySize ()
		{
			try {return CryptoUtil.GetKeySize (Algorithm);}
			catch (CryptographicException) {throw new TlsException (108, "Key size is not valid for this algorithm.");}
		}

		public void ApplyKeySize (int size)
		{
			try {Algorithm.KeySize = size;}
			catch (CryptographicException) {throw new TlsException (108, "Key size is not valid for this algorithm.");}
		}

		public void SetInputBytes (byte [] data)
		{
			ClearState ();
			inputBytes.I (data);
		}

		public void SetInputFile (string path)
		{
			ClearState ();
			inputFile.K (path);
		}

		public void SetOutputFile (string path)
		{
			ClearState ();
			outputFile.K (path);
		}

		/// <summary>
		/// When true, ProcessStream passes encrypted output through CryptoHelper.AppendEncoded, and
		/// on decrypt passes each input chunk through CryptoHelper.AppendBytes before Transform.
		/// </summary>
		public void SetBufferOutput (bool value)
		{
			encodeData = value;
		}

		public void SetOverwrite (bool value)
		{
			overwrite = value;
		}

		public bool GetIncludeIv ()
		{
			return includeIv;
		}

		public void SetIncludeIv (bool value)
		{
			includeIv = value;
		}

		public bool GetIncludeAuthTag ()
		{
			return includeAuthTag;
		}

		public void SetIncludeAuthTag (bool value)
		{
			includeAuthTag = value;
		}

		/// <summary>
		/// Stores the key password. When it is not empty, InitializeTransform derives both key and
		/// IV from it and overwrites any bytes set by SetKey or SetIv.
		/// </summary>
		public void SetMacAlgorithm (string password)
		{
			keyPassword.K (password);
		}

		/// <summary>
		/// Variant 0 selects xxtea, 1 selects xtea and 2 selects tea. Any other value leaves
		/// Algorithm unchanged. Creation failures become TlsException 101.
		/// </summary>
		public void SetTeaVariant (int variant)
		{
			teaVariant = variant;
			try
			{
				if (teaVariant == 0)
				{
					Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("xxtea");
				}
				else if (teaVariant == 1)
				{
					Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("xtea");
				}
				else if (teaVariant == 2)
				{
					Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("tea");
				}
			}
			catch (CryptographicException ex) {throw new TlsException (101, ex.Message);}
		}

		/// <summary>
		/// Rounds are pushed only into tea (variant 2) and xtea (variant 1); xxtea only stores
		/// them. The casts rely on Algorithm having been built by SetTeaVariant for the same
		/// variant.
		/// </summary>
		public void SetTeaRounds (int rounds)
		{
			teaRounds = rounds;
			if (teaVariant == 2)
			{
				((ITeaRoundsSetter) Algorithm).W (teaRounds);
			}
			else if (teaVariant == 1)
			{
				((IXteaConfigurable) Algorithm).J (teaRounds);
			}
		}

		/// <summary>
		/// Read back through GetCharsetMode and passed to the ChaCha20 algorithm (id 11) in both
		/// its plain and AEAD forms.
		/// </summary>
		public void SetInitialCounter (long counter)
		{
			initialCounter = counter;
		}

		public long GetCharsetMode ()
		{
			return initialCounter;
		}

		public void SetKeyPasswordAlgorithm (string name)
		{
			keyPasswordAlgorithm.K (name);
		}

		/// <summary>
		/// Dropping the cached text makes GetError rebuild it from these bytes.
		/// </summary>
		public virtual void SetAuthTag (byte [] tag)
		{
			authTag.I (tag);
			authTagText.Q ();
		}

		public virtual byte [] GetAuthTag ()
		{
			return authTag.m ();
		}

		/// <summary>
		/// The hex text is decoded into authTag by CryptoHelper.AppendHex, and the cached text form
		/// is dropped.
		/// </summary>
		public void SetAuthTagHex (string hex)
		{
			authTag.Q ();
			CryptoHelper.AppendHex (hex, authTag);
			authTagText.Q ();
		}

		/// <summary>
		/// Returns the text form of the auth tag. The text is built from the tag bytes only when it
		/// is empty, and is then cached until a tag setter or a final AEAD encryption clears it.
		/// </summary>
		public string GetError ()
		{
			if (authTagText.I () <= 0 && authTag.I () > 0)
			{
				CryptoHelper.AppendEncoded (authTag.m (), authTag.I (), authTagText);
			}
			return authTagText.J ();
		}

		/// <summary>
		/// Stored as text only. InitializeTransform decodes it for AEAD ciphers and rejects non-hex
		/// text with error 127.
		/// </summary>
		public void SetAdditionalAuthData (string hex)
		{
			additionalAuthDataText.K (hex);
		}

		/// <summary>
		/// Same lazy build as GetError, from the decoded bytes into the text buffer.
		/// </summary>
		public string GetAdditionalAuthData ()
		{
			if (additionalAuthDataText.I () <= 0 && additionalAuthData.I () > 0)
			{
				CryptoHelper.AppendEncoded (additionalAuthData.m (), additionalAuthData.I (), additionalAuthDataText);
			}
			return additionalAuthDataText.J ();
		}

		public void EncryptStream ()
		{
			ProcessStream (true);
		}

		/// <summary>
		/// Pass final=true on the last chunk. Without it the held-back tail (and any AEAD tag) is
		/// never produced. A call may return an empty array.
		/// </summary>
		public byte [] EncryptBytes (byte [] data, bool final)
		{
			return Transform (true, data, data.Length, final);
		}

		public virtual void Reset ()
		{
			ResetState ();
		}

		/// <summary>
		/// Each recognized name either returns its current value as text or stores a new one,
		/// chosen by config.Q(). A store returns "". BlockSize for stream ciphers and IncludeIV for
		/// RC4 (id 6) fall through to the base.
		/// </summary>
		protected internal override string ApplyConfig (ConfigReader config)
		{
			if (config.c ("CloseInputStreamAfterProcessing"))
			{
				if (config.Q ())
				{
					return closeInputAfterProcessing.ToString ();
				}
				closeInputAfterProcessing = config.c ();
			}
			else if (config.c ("CloseOutputStreamAfterProcessing"))
			{
				if (config.Q ())
				{
					return closeOutputAfterProcessing.ToString ();
				}
				closeOutputAfterProcessing = config.c ();
			}
			else if (config.c ("BlockSize") && !IsStreamCipher ())
			{
				if (config.Q ())
				{
					return GetBlockSize ().ToString ();
				}
				SetBlockSize (config.e ());
			}
			else if (config.c ("KeySize"))
			{
				if (config.Q ())
				{
					return GetKeySize ().ToString ();
				}
				SetCharsetMode (config.e ());
			}
			else if (config.c ("IncludeIV") && algorithmId != 6)
			{
				if (config.Q ())
				{
					return GetIncludeIv ().ToString ();
				}
				SetIncludeIv (config.c ());
			}
			else if (config.c ("IncludeAuthTag"))
			{
				if (config.Q ())
				{
					return GetIncludeAuthTag ().ToString ();
				}
				SetIncludeAuthTag (config.c ());
			}
			else if (config.c ("TeaRounds"))
			{
				if (config.Q ())
				{
					return teaRounds.ToString ();
				}
				SetTeaRounds (config.e ());
			}
			else if (config.c ("XTEAAlgorithm"))
			{
				if (config.Q ())
				{
					return xteaAlgorithm.ToString ();
				}
				xteaAlgorithm = config.e ();
			}
			else if (config.c ("KeyPasswordAlgorithm"))
			{
				if (config.Q ())
				{
					return keyPasswordAlgorithm.J () ?? "";
				}
				SetKeyPasswordAlgorithm (config.O ());
			}
			else if (config.c ("UseFIPSCompliantAPI"))
			{
				if (config.Q ())
				{
					return base.ApplyConfig (config);
				}
				// The algorithm is rebuilt only when the FIPS flag actually changes, so earlier
				// FeedbackSize or key-size changes made on the old instance are lost.
				if (FipsCompliant != config.c ())
				{
					base.ApplyConfig (config);
					InitializeAlgorithm ();
				}
			}
			else if (config.c ("CipherMode"))
			{
				if (config.Q ())
				{
					return IsWindowsPlatform ().ToString ();
				}
				SetCipherMode (config.e ());
			}
			else if (config.c ("KeyPasswordSalt"))
			{
				if (config.Q ())
				{
					return keyPasswordSalt.J () ?? "";
				}
				keyPasswordSalt.K (config.O ());
			}
			else if (config.c ("DigestPasswordIterations") || config.c ("KeyPasswordIterations"))
			{
				if (config.Q ())
				{
					return passwordIterations.ToString ();
				}
				passwordIterations = config.e ();
			}
			else if (config.c ("AdditionalAuthData"))
			{
				if (config.Q ())
				{
					return GetAdditionalAuthData ();
				}
				SetAdditionalAuthData (config.O ());
			}
			else if (config.c ("AuthTag"))
			{
				if (config.Q ())
				{
					return GetError ();
				}
				SetAuthTagHex (config.O ());
			}
			else if (config.c ("AuthTagLength"))
			{
				if (config.Q ())
				{
					return authTagLength.ToString ();
				}
				authTagLength = config.e ();
			}
			else if (config.c ("InitialCounter"))
			{
				if (config.Q ())
				{
					return GetCharsetMode ().ToString ();
				}
				SetInitialCounter (config.y ());
			}
			else if (config.c ("IVLength"))
			{
				if (config.Q ())
				{
					return ivLength.ToString ();
				}
				ivLength = config.e ();
			}
			else if (config.c ("ChaChaAEAD"))
			{
				if (config.Q ())
				{
					return chaChaAead.ToString ();
				}
				chaChaAead = config.c ();
			}
			else
			{
				return base.ApplyConfig (config);
			}
			return "";
		}

		/// <summary>
		/// Resets every setting except algorithmId, ivLength, includeIv, includeAuthTag,
		/// chaChaAead, blockSize, keySize, the close-after-processing flags and the key password
		/// algorithm. Streams are closed using the close flags from the last OpenStreams.
		/// </summary>
		protected internal virtual void ResetState ()
		{
			ClearState ();
			inputBytes.Q ();
			outputBytes.Q ();
			inputFile.Q ();
			outputFile.Q ();
			outputBuffer.Clear ();
			pendingInput.Clear ();
			keyBytes.Q ();
			IvBuffer.Q ();
			CurrentIv.Q ();
			lastKey.Q ();
			keyPassword.Q ();
			keyPasswordSalt.Q ();
			additionalAuthData.Q ();
			authTag.Q ();
			additionalAuthDataText.Q ();
			authTagText.Q ();
			CloseStreams ();
			totalBytes = 0L;
			processedBytes = 0L;
			// Stored in bits. Transform divides it by 8, so 128 gives a 16-byte tag.
			authTagLength = 128;
			overwrite = false;
			encodeData = false;
			paddingMode = 0;
			cipherMode = 0;
			initialCounter = 0L;
			xteaAlgorithm = 0;
			teaRounds = 64;
			teaVariant = 0;
			passwordIterations = -1;
		}

		/// <summary>
		/// Maps algorithmId to a named algorithm. Unknown ids and CryptographicExceptions both
		/// become TlsException 101.
		/// </summary>
		protected internal virtual void InitializeAlgorithm ()
		{
			try
			{
				switch (algorithmId)
				{
					case 0:
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("aes");
						break;
					case 3:
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("des");
						break;
					case 4:
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("idea");
						break;
					case 5:
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("rc2");
						break;
					case 6:
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("rc4");
						break;
					case 11:
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("chacha20");
						break;
					case 8:
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("3des");
						break;
					case 1:
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("blowfish");
						break;
					case 9:
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("twofish");
						break;
					case 2:
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("cast5");
						break;
					case 7:
						// TEA codes go through SetTeaVariant, so the current teaVariant chooses
						// between xxtea, xtea and tea.
						if (teaVariant != 0 && teaVariant != 1 && teaVariant != 2)
						{
							throw new TlsException (101, "Unsupported algorithm");
						}
						SetTeaVariant (teaVariant);
						break;
					case 10:
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("Rijndael");
						break;
					default:
						throw new TlsException (101, "Unsupported algorithm");
				}
			}
			catch (CryptographicException ex) {throw new TlsException (101, ex.Message);}
		}

		/// <summary>
		/// For TEA, xxtea with blocks over 2048 bits is rejected under PKCS7, ANSIX923 or ISO10126
		/// padding. Rounds are pushed again because Algorithm may have been rebuilt since
		/// SetTeaRounds ran.
		/// </summary>
		protected internal virtual void ValidateParameters (bool encrypt)
		{
			if (algorithmId == 7)
			{
				if (teaVariant == 0 && GetBlockSize () > 2048 && (GetCharset () == 0 || GetCharset () == 3 || GetCharset () == 4))
				{
					throw new TlsException (119, "Invalid PaddingMode.");
				}
				SetTeaRounds (teaRounds);
				if (teaVariant == 1)
				{
					((IXteaConfigurable) Algorithm).m (xteaAlgorithm);
				}
			}
		}

		/// <summary>
		/// Streams already set are kept and later closed only when closeInputAfterProcessing or
		/// closeOutputAfterProcessing allows it. Streams created here are always closed. Input
		/// comes from inputFile when a path is set, otherwise from inputBytes. Output goes to
		/// outputFile, otherwise to a memory sink.
		/// </summary>
		private void OpenStreams ()
		{
			totalBytes = processedBytes = 0L;
			if (outputStream == null && outputFile.I () > 0 && !overwrite && CryptoHelper.FileExists (outputFile.J ()))
			{
				throw new TlsException (111, "OutputFile already exists and Overwrite is False.");
			}
			closeInput = closeOutput = false;
			bool fromFile = false;
			if (inputStream == null)
			{
				closeInput = true;
				if (inputFile.I () > 0)
				{
					fromFile = true;
					try
					{
						inputStream = new FileContentStream (inputFile.J ());
					}
					catch (FileNotFoundException ex)
					{
						throw new TlsException (305, "An I/O exception has occurred: " + TlsException.V (ex));
					}
				}
				else
				{
					inputStream = new ByteArrayStream (inputBytes.m ());
				}
			}
			else
			{
				closeInput = closeInputAfterProcessing;
			}
			try
			{
				if (fromFile)
				{
					totalBytes = CryptoHelper.GetFileSize (inputFile.J ());
				}
				else
				{
					totalBytes = inputStream.RemainingLength ();
				}
			}
			catch (IOException)
			{
				// An unknown size makes ReportProgress send a percent of -1.
				totalBytes = -1L;
			}
			if (outputStream == null)
			{
				closeOutput = true;
				if (outputFile.I () > 0)
				{
					try
					{
						outputStream = new FileRecorder (outputFile.J ());
					}
					catch (FileNotFoundException ex)
					{
						throw new TlsException (306, "An I/O exception has occurred: " + TlsException.V (ex));
					}
				}
				else
				{
					outputStream = new MemoryDataSink ();
				}
			}
			else
			{
				closeOutput = closeOutputAfterProcessing;
			}
		}

		/// <summary>
		/// The memory sink's contents are copied into outputBytes before it is closed. An
		/// IOException becomes TlsException 304.
		/// </summary>
		private void CloseStreams ()
		{
			try
			{
				if (closeInput && inputStream != null)
				{
					inputStream.CloseStream ();
					inputStream = null;
				}
				if (closeOutput && outputStream != null)
				{
					if (outputStream is MemoryDataSink)
					{
						outputBytes.I (((MemoryDataSink) outputStream).Q ());
					}
					outputStream.CloseStream ();
					outputStream = null;
				}
			}
			catch (IOException)
			{
				throw new TlsException (304, "Error writing data.");
			}
		}

		/// <summary>
		/// The order matters. Validation and any replacement of Algorithm come first, so that mode,
		/// padding, sizes and feedback land on the final instance. Block size is set before the IV
		/// size is computed, and the key is set before the IV.
		/// </summary>
		private void InitializeTransform (bool encrypt)
		{
			ValidateFipsCompliance ();
			ValidateParameters (encrypt);
			bool gcm = IsAesGcm ();
			int aeadKind = GetAeadKind ();
			// GetAeadKind returns 2 when the cipher is not AEAD.
			bool aead = aeadKind != 2;
			if (aead)
			{
				if (gcm)
				{
					try
					{
						Algorithm = CryptoUtil.CreateSymmetricAlgorithm ("aes-gcm");
					}
					catch (CryptographicException)
					{
					}
				}
				else
				{
					try
					{
						Algorithm = AeadAlgorithm.CreateForAlgorithm (aeadKind);
					}
					catch (CryptographicException)
					{
					}
				}
			}
			else if (FipsCompliant && algorithmId == 0 && (cipherMode == 3 || (cipherMode == 7 && paddingMode == 2)))
			{
				Algorithm = new AesCbcAlgorithm ();
			}
			ApplyCipherMode (cipherMode);
			ApplyPadding (paddingMode);
			if (HasCustomKeySize ())
			{
				ApplyKeySize (keySize);
			}
			if (HasCustomBlockSize ())
			{
				ApplyBlockSize (blockSize);
			}
			ApplyFeedbackSize ();
			try
			{
				// Sizes are in bytes. For example, a 256-bit key gives 32, and AES's 128-bit block
				// gives an IV of 16 (12 under GCM).
				int keyLength = GetKeySize () / 8;
				int ivSize = GetIvSize (GetBlockSize ());
				if (keyPassword.I () > 0)
				{
					byte [] derivedKey = new byte [keyLength];
					byte [] derivedIv = new byte [ivSize];
					ValidateKeyPasswordAlgorithm ();
					LogBuilder hashName = new LogBuilder ();
					hashName.K (keyPasswordAlgorithm.J ());
					hashName.t ("-", "");
					hashName.t ("_", "");
					hashName.x ();
					int iterations;
					// Without an explicit count, 10 iterations are used, or 10000 when the
					// normalized hash name contains "HMAC". For example, "HMAC-SHA256" gets 10000
					// and "MD5" gets 10.
					if (passwordIterations == -1)
					{
						iterations = 10;
						if (hashName.c ("HMAC") >= 0)
						{
							iterations = 10000;
						}
					}
					else
					{
						iterations = passwordIterations;
					}
					LogBuilder salt = new LogBuilder ();
					// A salt is used only when the salt text has at least two characters and the
					// first two pass CryptoHelper.IsAlphanumeric.
					if (keyPasswordSalt.I () >= 2 && CryptoHelper.IsAlphanumeric (keyPasswordSalt.pY (0)) && CryptoHelper.IsAlphanumeric (keyPasswordSalt.pY (1)))
					{
						salt.I (StringUtil.J (8, keyPasswordSalt.m ()));
					}
					PasswordKeyDeriver deriver = new PasswordKeyDeriver ();
					if (salt.I () > 0)
					{
						deriver.W (salt.m ());
					}
					deriver.N (hashName.J ());
					deriver.h (keyPassword.J ());
					deriver.s (iterations, derivedKey, derivedIv);
					IvBuffer.L (derivedIv, ivSize);
					keyBytes.L (derivedKey, keyLength);
				}
				// Encrypting again under GCM with the same IV and key that were last used fails
				// with error 129. lastKey is recorded at the AEAD encrypt step below.
				if (gcm && encrypt && CurrentIv.h (IvBuffer.m (), IvBuffer.I ()) && lastKey.h (keyBytes.m (), keyBytes.I ()))
				{
					throw new TlsException (129, "Cannot reuse IV for AES GCM encryption.");
				}
				if (keyBytes.I () <= 0)
				{
					throw new TlsException (102, "No Key specified.");
				}
				CryptoUtil.SetKey (Algorithm, keyBytes.m ());
				CurrentIv.pW (IvBuffer);
				// RC4 (id 6) and ECB (code 1) need no IV. Decrypting without one is an error.
				// Encrypting lets CryptoHelper.AppendLength supply ivSize bytes into CurrentIv.
				if (algorithmId != 6 && IsWindowsPlatform () != 1 && CurrentIv.I () <= 0)
				{
					if (!encrypt)
					{
						throw new TlsException (103, "IV must be specified.");
					}
					CryptoHelper.AppendLength (CurrentIv, ivSize);
				}
				if (CurrentIv.I () > 0)
				{
					if (aead)
					{
						if (!((AeadAlgorithm) Algorithm).TrySetIv (CurrentIv.m ()))
						{
							throw new TlsException (123, "Specified IV is not a valid size for this algorithm.");
						}
					}
					else
					{
						Algorithm.IV = CurrentIv.m ();
					}
				}
				// The AAD hex is decoded here. Decryption needs a tag, either set beforehand or
				// carried at the end of the input (includeAuthTag). A positive authTagLength sets
				// the tag size in bits.
				if (aead)
				{
					if (additionalAuthDataText.I () > 0)
					{
						if (!CryptoHelper.IsHexString (additionalAuthDataText.J ()))
						{
							throw new TlsException (127, "AdditionalAuthData must be hex encoded.");
						}
						additionalAuthData.Q ();
						CryptoHelper.AppendHex (additionalAuthDataText.J (), additionalAuthData);
					}
					((AeadAlgorithm) Algorithm).SetAssociatedData (additionalAuthData.m ());
					if (encrypt)
					{
						if (gcm)
						{
							lastKey.K (keyBytes.J ());
						}
					}
					else if (authTag.I () > 0)
					{
						try
						{
							((AeadAlgorithm) Algorithm).SetTag (authTag.m ());
						}
						catch (CryptographicException ex)
						{
							throw new TlsException (125, TlsException.V (ex));
						}
					}
					else if (!includeAuthTag)
					{
						throw new TlsException (126, "AuthTag must be specified.");
					}
					if (authTagLength > 0)
					{
						try
						{
							((AeadAlgorithm) Algorithm).SetTagSize (authTagLength);
						}
						catch (CryptographicException ex)
						{
							throw new TlsException (125, TlsException.V (ex));
						}
					}
				}
				if (!aead)
				{
					if (algorithmId == 11)
					{
						((Block512Algorithm) Algorithm).SetInitialCounter (GetCharsetMode ());
					}
					if (encrypt)
					{
						transform = Algorithm.CreateEncryptor ();
					}
					else
					{
						transform = Algorithm.CreateDecryptor ();
					}
				}
				else
				{
					if (chaChaAead)
					{
						((AesGcmAlgorithm) Algorithm).SetInitialCounter (GetCharsetMode ());
					}
					if (encrypt)
					{
						transform = ((AeadAlgorithm) Algorithm).CreateEncryptor ();
					}
					else
					{
						transform = ((AeadAlgorithm) Algorithm).CreateDecryptor ();
					}
				}
			}
			catch (CryptographicException ex)
			{
				throw new TlsException ((Exception) ex);
			}
		}

		/// <summary>
		/// Processes one chunk and returns only the output produced by this call. Input not yet
		/// transformed stays in pendingInput between calls.
		/// </summary>
		private byte [] Transform (bool encrypt, byte [] data, int length, bool final)
		{
			int tagBytes = authTagLength / 8;
			bool gcm = IsAesGcm ();
			bool streamCipher = IsStreamCipher ();
			bool aead = GetAeadKind () != 2;
			outputBuffer.Clear ();
			// State 2 means encrypting and 3 means decrypting. A call in the other direction
			// starts over from 0.
			if ((state == 2 || state == 3) && state != (encrypt ? 2 : 3))
			{
				state = 0;
			}
			if (!encrypt && state == 1)
			{
				state = 0;
			}
			int blockBytes = GetBlockSize () / 8;
			int ivSize = GetIvSize (GetBlockSize ());
			if (state == 0 || state == 1)
			{
				// With includeIv, decryption takes the first ivSize bytes of input as the IV. If
				// the chunk is too short it returns empty, and the remaining bytes are shifted
				// into a new array.
				if (includeIv && !encrypt)
				{
					if (state == 0)
					{
						IvBuffer.Q ();
						state = 1;
					}
					int offset = 0;
					while (IvBuffer.I () < ivSize && offset < length)
					{
						IvBuffer.x (data [offset++]);
					}
					if (IvBuffer.I () < ivSize)
					{
						return EmptyBytes;
					}
					length -= offset;
					byte [] rest = new byte [length];
					LockSignal.g (data, offset, rest, 0, length);
					data = rest;
				}
				InitializeTransform (encrypt);
				pendingInput.Clear ();
				if (includeIv && encrypt)
				{
					// With includeIv, encryption writes the IV ahead of the ciphertext.
					outputBuffer.SetContentLimit (CurrentIv.m (), CurrentIv.I ());
				}
				state = encrypt ? 2 : 3;
			}
			pendingInput.AppendCount (data, length);
			int count;
			// At least one full block, plus the tag bytes when the tag rides in the input, is held
			// back for the final call. For example, with 16-byte blocks and a 16-byte tag, 50
			// pending bytes give ((50-16)/16-1)*16 = 16 bytes to process now.
			if (gcm && !encrypt && includeAuthTag)
			{
				count = ((pendingInput.Length () - tagBytes) / blockBytes - 1) * blockBytes;
			}
			else if (aead && !encrypt && includeAuthTag)
			{
				count = ((pendingInput.Length () - authTagLength / 8) / blockBytes - 1) * blockBytes;
			}
			else if (streamCipher)
			{
				// Stream ciphers have no padding, so all pending input is processed.
				count = pendingInput.Length ();
			}
			else
			{
				// For example, 40 pending bytes with 16-byte blocks give (2-1)*16 = 16. The 24
				// bytes left over reach TransformFinalBlock for padding.
				count = (pendingInput.Length () / blockBytes - 1) * blockBytes;
			}
			if (count > 0)
			{
				try
				{
					byte [] block = new byte [count];
					int written = transform.TransformBlock (pendingInput.GetBytes (), 0, count, block, 0);
					outputBuffer.AppendCount (block, written);
				}
				catch (Exception ex)
				{
					throw new TlsException (0, TlsException.V (ex));
				}
				pendingInput.KeepFrom (count);
			}
			if (final)
			{
				count = pendingInput.Length ();
				// The last tagBytes of input are handed to the transform as the tag. For example,
				// 40 pending bytes with a 16-byte tag leave 24 bytes of ciphertext.
				if (aead && !encrypt && includeAuthTag)
				{
					if (count < tagBytes)
					{
						throw new TlsException (128, "No AuthTag found!");
					}
					count -= tagBytes;
					((IAeadTransform) transform).oR (pendingInput.GetSegment (count));
				}
				try
				{
					byte [] last = transform.TransformFinalBlock (pendingInput.GetBytes (), 0, count);
					outputBuffer.AppendCount (last, last.Length);
				}
				catch (Exception ex)
				{
					// Error code 2001 is reported as "Invalid cipher text." (128). Other codes
					// pass through unchanged.
					int code = TlsException.x (ex);
					if (code == 2001)
					{
						throw new TlsException (128, "Invalid cipher text.");
					}
					throw new TlsException (code, TlsException.V (ex));
				}
				// The state returns to 0 so the next call initializes again. CurrentIv and lastKey
				// are kept for the GCM reuse check.
				ClearState ();
				// After encryption the tag is stored for GetAuthTag and GetError, and it is
				// appended to the output when includeAuthTag is set.
				if (aead && encrypt)
				{
					authTag.Q ();
					authTagText.Q ();
					byte [] tag = ((IAeadTransform) transform).oY ();
					if (includeAuthTag)
					{
						outputBuffer.AppendAll (tag);
					}
					authTag.L (tag, tag.Length);
				}
			}
			return outputBuffer.GetBytes ();
		}

		/// <summary>
		/// Reads the input in 256 KiB chunks through Transform and writes each result. The final
		/// Transform call flushes the remaining output, and the streams are closed in finally even
		/// when a step throws.
		/// </summary>
		private void ProcessStream (bool encrypt)
		{
			byte [] buffer = new byte [262144];
			int read = 0;
			LogBuilder encoded = new LogBuilder ();
			OpenStreams ();
			try
			{
				do
				{
					read = inputStream.ReadBuffer (buffer);
					if (read > 0)
					{
						if (encodeData)
						{
							encoded.Q ();
							if (encrypt)
							{
								byte [] result = Transform (encrypt, buffer, read, false);
								CryptoHelper.AppendEncoded (result, result.Length, encoded);
								outputStream.WriteChunk (encoded.m (), 0, encoded.I ());
							}
							else
							{
								CryptoHelper.AppendBytes (buffer, 0, read, encoded);
								outputStream.WriteBytes (Transform (encrypt, encoded.m (), encoded.I (), false));
							}
						}
						else
						{
							outputStream.WriteBytes (Transform (encrypt, buffer, read, false));
						}
					}
					ReportProgress (read);
				}
				while (read > 0);
				// If state is not 3 after the loop, no decrypt transform ever started, meaning no
				// usable input arrived. RC4 is exempt.
				if (read <= 0 && !encrypt && state != 3 && algorithmId != 6)
				{
					throw new TlsException (112, "Input cannot be empty.");
				}
				buffer = Transform (encrypt, EmptyBytes, 0, true);
				if (encodeData && encrypt)
				{
					encoded.Q ();
					CryptoHelper.AppendEncoded (buffer, buffer.Length, encoded);
				}
				else
				{
					encoded.I (buffer);
				}
				outputStream.WriteChunk (encoded.m (), 0, encoded.I ());
			}
			catch (IOException ex)
			{
				throw new TlsException (104, "An I/O exception has occurred: " + TlsException.V (ex));
			}
			finally
			{
				CloseStreams ();
			}
		}

		private void ClearState ()
		{
			state = 0;
		}

		/// <summary>
		/// An unmapped code passes (PaddingMode)-1 on to CryptoUtil.SetPadding.
		/// </summary>
		private void ApplyPadding (int mode)
		{
			ClearState ();
			PaddingMode padding = (PaddingMode) (-1);
			if (mode == 0)
			{
				padding = PaddingMode.PKCS7;
			}
			else if (mode == 1)
			{
				padding = PaddingMode.Zeros;
			}
			else if (mode == 2)
			{
				padding = PaddingMode.None;
			}
			else if (mode == 3)
			{
				padding = PaddingMode.ANSIX923;
			}
			else if (mode == 4)
			{
				padding = PaddingMode.ISO10126;
			}
			CryptoUtil.SetPadding (Algorithm, padding);
		}

		/// <summary>
		/// Codes 5 and 7 share OFB and CFB with codes 2 and 3, and differ only in the 8-bit
		/// feedback set by ApplyFeedbackSize. Code 6 (GCM) leaves the mode unset, and unknown codes
		/// throw 101.
		/// </summary>
		private void ApplyCipherMode (int mode)
		{
			ClearState ();
			CipherMode cipher;
			switch (mode)
			{
				case 0:
					cipher = CipherMode.CBC;
					break;
				case 1:
					cipher = CipherMode.ECB;
					break;
				case 2:
				case 5:
					cipher = CipherMode.OFB;
					break;
				case 3:
				case 7:
					cipher = CipherMode.CFB;
					break;
				case 4:
					cipher = CipherMode.CTS;
					break;
				case 6:
					return;
				default:
					throw new TlsException (101, "Invalid CipherMode.");
			}
			CryptoUtil.SetMode (Algorithm, cipher);
		}

		/// <summary>
		/// Accepts names that start with "hmac" and contain one of the listed digests, or names
		/// that name.g matches as sha1, md5 or md2. Anything else throws 101.
		/// </summary>
		private void ValidateKeyPasswordAlgorithm ()
		{
			LogBuilder name = new LogBuilder ();
			name.K (keyPasswordAlgorithm.J ());
			name.W ();
			bool hmacDigest = name.c ("hmac") == 0 && (name.c ("ripemd160") >= 0 || name.c ("sha1") >= 0 || name.c ("md5") >= 0 || name.c ("sha224") >= 0 || name.c ("sha256") >= 0 || name.c ("sha384") >= 0 || name.c ("sha512") >= 0);
			if (!hmacDigest && !name.g ("sha1") && !name.g ("md5") && !name.g ("md2"))
			{
				throw new TlsException (101, "Invalid KeyPasswordAlgorithm.");
			}
		}

		/// <summary>
		/// The size is in bytes: 12 for AES-GCM, ivLength for ChaCha20, otherwise the block size in
		/// bits divided by 8.
		/// </summary>
		private int GetIvSize (int size)
		{
			if (IsAesGcm ())
			{
				return 12;
			}
			if (algorithmId == 11)
			{
				return ivLength;
			}
			return size / 8;
		}

		private bool IsAesGcm ()
		{
			return cipherMode == 6 && algorithmId == 0;
		}

		/// <summary>
		/// Returns 0 for AES-GCM, 1 for ChaCha20 AEAD and 2 for non-AEAD. The value is passed to
		/// AeadAlgorithm.CreateForAlgorithm.
		/// </summary>
		private int GetAeadKind ()
		{
			if (IsAesGcm ())
			{
				return 0;
			}
			if (algorithmId == 11 && chaChaAead)
			{
				return 1;
			}
			return 2;
		}

		private bool IsStreamCipher ()
		{
			return algorithmId == 6 || algorithmId == 11;
		}

		private bool HasCustomBlockSize ()
		{
			return blockSize > 0 && blockSize != GetAlgorithmBlockSize ();
		}

		private bool HasCustomKeySize ()
		{
			return keySize > 0 && keySize != GetDefaultKeySize ();
		}

		private int GetAlgorithmBlockSize ()
		{
			return CryptoUtil.GetBlockSize (Algorithm);
		}

		/// <summary>
		/// A new block size resizes both IV buffers to match and sets feedback to the full block.
		/// ApplyFeedbackSize runs afterwards and may override the feedback for modes 2, 3, 5 and 7.
		/// </summary>
		private void ApplyBlockSize (int size)
		{
			try
			{
				Algorithm.BlockSize = size;
			}
			catch (CryptographicException) {throw new TlsException (107, "Block size is not valid for this algorithm.");}
			int ivSize = GetIvSize (size);
			IvBuffer.ph (ivSize);
			CurrentIv.ph (ivSize);
			SetFeedbackSize (size);
		}

		private void ApplyFeedbackSize ()
		{
			if (cipherMode == 5 || cipherMode == 7)
			{
				SetFeedbackSize (8);
			}
			else if (cipherMode == 2 || cipherMode == 3)
			{
				SetFeedbackSize (GetBlockSize ());
			}
		}

		/// <summary>
		/// In FIPS mode only AES is allowed, CTS (4) and OFB (2) are refused, and a key password
		/// must use SHA1 or HMAC-SHA1/256/384/512.
		/// </summary>
		internal void ValidateFipsCompliance ()
		{
			if (!FipsCompliant)
			{
				return;
			}
			if (algorithmId != 0)
			{
				throw new TlsException (501, "This algorithm is not FIPS compliant.");
			}
			if (cipherMode == 4 || cipherMode == 2)
			{
				throw new TlsException (501, "CTS and OFB are not supported in FIPS compliant mode.");
			}
			if (keyPassword.I () > 0)
			{
				bool supported = keyPasswordAlgorithm.J ("HMAC-SHA1") || keyPasswordAlgorithm.J ("HMAC-SHA256") || keyPasswordAlgorithm.J ("HMAC-SHA384") || keyPasswordAlgorithm.J ("HMAC-SHA512") || keyPasswordAlgorithm.J ("SHA1");
				if (!supported)
				{
					LogBuilder message = new LogBuilder ();
					message.g ("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm are: ", new object [] { keyPasswordAlgorithm.J () });
					message.W ("SHA1, ");
					message.W ("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
					throw new TlsException (501, message.J ());
				}
			}
		}

		/// <summary>
		/// Percent is processed*100/total, capped at 100. For example, 50 of 200 bytes gives 25,
		/// and an unknown total gives -1.
		/// </summary>
		public virtual void ReportProgress (long count)
		{
			if (count <= 0L)
			{
				return;
			}
			processedBytes += count;
			int percent = -1;
			if (totalBytes > 0L)
			{
				percent = (int) (processedBytes * 100L / totalBytes);
				if (percent > 100)
				{
					percent = 100;
				}
			}
			NotifyProgress (processedBytes, percent);
		}

		public override void Report (int code, string message)
		{
			if (listener != null)
			{
				listener.OnCipherNotice (code, message);
			}
		}

		public virtual void NotifyProgress (long bytes, int percent)
		{
			if (listener != null)
			{
				listener.WriteLong (bytes, percent);
			}
		}

		/// <summary>
		/// Fixed by the constructor. It selects the cipher and its special cases: 6 is RC4, 7 is
		/// TEA and 11 is ChaCha20.
		/// </summary>
		private int algorithmId;
		private int paddingMode;
		private int cipherMode;
		private ICryptoTransform transform;
		/// <summary>
		/// 0 means the transform must be initialized, 1 means collecting the IV prefix on decrypt,
		/// 2 means encrypting and 3 means decrypting.
		/// </summary>
		private int state;
		private long totalBytes;
		private long processedBytes;
		private bool overwrite;
		private bool encodeData;
		private long initialCounter;
		private int teaRounds;
		private int xteaAlgorithm;
		private int authTagLength;
		private bool chaChaAead;
		private int blockSize;
		private int keySize;
		private bool includeIv;
		private bool includeAuthTag;
		private int passwordIterations;
		private int ivLength;
		/// <summary>
		/// IvBuffer holds the configured or derived IV. CurrentIv holds the IV actually applied,
		/// which InitializeTransform copies from IvBuffer or generates.
		/// </summary>
		protected internal LogBuilder IvBuffer = new LogBuilder ();
		protected internal LogBuilder CurrentIv = new LogBuilder ();
		private LogBuilder keyBytes = new LogBuilder ();
		private LogBuilder inputBytes = new LogBuilder ();
		private LogBuilder outputBytes = new LogBuilder ();
		private LogBuilder inputFile = new LogBuilder ();
		private LogBuilder outputFile = new LogBuilder ();
		private LogBuilder keyPassword = new LogBuilder ();
		private StreamWrapper2 inputStream = null;
		private StreamWrapper2 outputStream = null;
		private ByteBuffer3 outputBuffer = new ByteBuffer3 ();
		private ByteBuffer3 pendingInput = new ByteBuffer3 ();
		private int teaVariant = 0;
		private LogBuilder additionalAuthData = new LogBuilder ();
		private LogBuilder authTag = new LogBuilder ();
		private LogBuilder additionalAuthDataText = new LogBuilder ();
		private LogBuilder authTagText = new LogBuilder ();
		/// <summary>
		/// The key of the last GCM encryption, compared together with CurrentIv to refuse reusing
		/// an IV.
		/// </summary>
		private LogBuilder lastKey = new LogBuilder ();
		private ICipherListener listener = null;
		private bool closeInput = false;
		private bool closeOutput = false;
		/// <summary>
		/// Govern only streams set before OpenStreams runs. Streams it opens itself are always
		/// closed.
		/// </summary>
		private bool closeInputAfterProcessing = true;
		private bool closeOutputAfterProcessing = true;
		private LogBuilder keyPasswordAlgorithm = new LogBuilder ();
		private LogBuilder keyPasswordSalt = new LogBuilder ();
	}
}
