/*
 * Wraps a .NET SymmetricAlgorithm, chosen by a numeric algorithm id, and encrypts or decrypts a
 * whole input taken from bytes, a file or a caller-supplied stream. Settings arrive through
 * setters and through GetProperty, which reads or writes named settings, and they stay in fields
 * until Encrypt or Decrypt calls ProcessStream. ProcessStream opens the streams and feeds 256 KiB
 * reads through TransformChunk. On its first chunk TransformChunk runs InitializeTransform, which
 * picks the engine, derives or checks the key and IV and creates the ICryptoTransform. A last call
 * with final set flushes held-back bytes and the AEAD tag; blockState links these calls, and
 * progress and status go to an optional ILongIndexSink.
 */
namespace SqlFunctions
{
/// <summary>
/// ResetState clears keys, IVs, buffers, file names, modes and counters. It leaves algorithm,
/// Engine, includeIv, includeAuthTag, blockSize, keySize, ivLength, salsaRounds, chaChaAead,
/// usePlatformAes, the close-after flags and keyPasswordAlgorithm as they were, so these survive
/// Reset.
/// </summary>
internal class CryptoProcessor : CryptoSettingsBase
{
	public CryptoProcessor(object sink, object settings, int algorithmId) : base(settings)
	{
		// The sink is kept only when it implements ILongIndexSink; any other object leaves
		// eventSink null, and OnStatus and OnProgress then do nothing.
		bool noSink = !(sink is ILongIndexSink);
		if (!noSink)
		{
			this.eventSink = (ILongIndexSink)sink;
		}
		this.algorithm = algorithmId;
		this.includeIv = false;
		this.includeAuthTag = false;
		this.spareFlag = false;
		this.usePlatformAes = false;
		this.chaChaAead = false;
		this.closeInputAfter = true;
		this.closeOutputAfter = true;
		this.blockSize = 0;
		this.keySize = 0;
		// Nonce length in bytes that GetIvLength returns for ChaCha20 (algorithm 11).
		this.ivLength = 12;
		this.salsaRounds = 20;
		// Despite the method name, this sets keyPasswordAlgorithm, the hash name that
		// InitializeTransform uses when it derives a key from keyPassword.
		this.SetKeyPassword("MD5");
		// Engine is built from the algorithm id here, so GetBlockSize and GetKeySize can report
		// engine defaults before any run. ResetState then sets per-run defaults such as
		// authTagLength 128 and teaRounds 64.
		this.CreateAlgorithm();
		this.ResetState();
		// Padding 0 maps to PKCS7 in ApplyPaddingMode.
		this.SetPaddingMode(0);
	}

	public void SetIv(byte[] value)
	{
		// Changing the IV, key, input or output puts blockState back to 0, so the next
		// TransformChunk call runs InitializeTransform again with the new values.
		this.ResetBlockState();
		this.Iv.b(value);
	}

	public void SetKey(byte[] value)
	{
		this.ResetBlockState();
		this.key.b(value);
	}

	public int GetCipherMode()
	{
		int mode = this.cipherMode;
		return mode;
	}

	public void SetCipherMode(int value)
	{
		this.cipherMode = value;
	}

	public int GetPaddingMode()
	{
		int mode = this.paddingMode;
		return mode;
	}

	public void SetPaddingMode(int value)
	{
		this.paddingMode = value;
	}

	public int GetBlockSize()
	{
		// Zero means unset, and the value then comes from GetDefaultBlockSize on the current
		// Engine.
		int size = this.blockSize == 0 ? this.GetDefaultBlockSize() : this.blockSize;
		return size;
	}

	public void SetBlockSize(int value)
	{
		this.blockSize = value;
	}

	public void SetFeedbackSize(int value)
	{
		// Writes straight to the engine. SetBlockSize and SetKeySize only store a field, which
		// InitializeTransform applies later.
		this.Engine.FeedbackSize = value;
	}

	public int GetKeySize()
	{
		int size = this.keySize == 0 ? this.GetDefaultKeySize() : this.keySize;
		return size;
	}

	public void SetKeySize(int value)
	{
		this.keySize = value;
	}

	public int GetDefaultKeySize()
	{
		try
		{
			return CipherFactory.b(this.Engine);
		}
		catch (System.Security.Cryptography.CryptographicException)
		{
			// The library's CryptographicException is rethrown as CryptoException code 108.
			throw new CryptoException(108, "Key size is not valid for this algorithm.");
		}
	}

	public void ApplyKeySize(int value)
	{
		try
		{
			// Sets the engine's key size at once. InitializeTransform calls this only when keySize
			// is set and differs from the engine default.
			this.Engine.KeySize = value;
		}
		catch (System.Security.Cryptography.CryptographicException)
		{
			throw new CryptoException(108, "Key size is not valid for this algorithm.");
		}
	}

	public void SetInputBytes(byte[] value)
	{
		this.ResetBlockState();
		this.inputBytes.b(value);
	}

	public byte[] GetOutputBytes()
	{
		byte[] bytes = this.outputBytes.n();
		return bytes;
	}

	public void SetInputFileName(string value)
	{
		this.ResetBlockState();
		this.inputFileName.C(value);
	}

	public void SetOutputFileName(string value)
	{
		this.ResetBlockState();
		this.outputFileName.C(value);
	}

	public void SetAlgorithmId(int value)
	{
		this.algorithm = value;
	}

	public int GetAlgorithmId()
	{
		int id = this.algorithm;
		return id;
	}

	public void SetBufferedMode(bool value)
	{
		// When true, ProcessStream passes encrypted output through
		// HashUtilities.AppendEncodedBytes and decrypt input through
		// HashUtilities.AppendByteRange.
		this.encodeData = value;
	}

	public void SetOverwrite(bool value)
	{
		this.overwrite = value;
	}

	public bool GetIncludeIv()
	{
		bool value = this.includeIv;
		return value;
	}

	public void SetIncludeIv(bool value)
	{
		this.includeIv = value;
	}

	public bool GetIncludeAuthTag()
	{
		bool value = this.includeAuthTag;
		return value;
	}

	public void SetIncludeAuthTag(bool value)
	{
		this.includeAuthTag = value;
	}

	public void SetSalt(string value)
	{
		// The value goes to keyPassword, which InitializeTransform hands to KeyDeriver as the
		// password. The salt used there comes from keyPasswordSalt, set through the
		// KeyPasswordSalt setting.
		this.keyPassword.C(value);
	}

	public void SetTeaVariant(int value)
	{
		// Variant 0 builds xxtea, 1 xtea and 2 tea. Any other value is stored but leaves Engine as
		// it was.
		this.teaVariant = value;
		try
		{
			bool skip = !(this.teaVariant == 0);
			if (!skip)
			{
				this.Engine = CipherFactory.p("xxtea");
			}
			else
			{
				skip = !(this.teaVariant == 1);
				if (!skip)
				{
					this.Engine = CipherFactory.p("xtea");
				}
				else
				{
					skip = !(this.teaVariant == 2);
					if (!skip)
					{
						this.Engine = CipherFactory.p("tea");
					}
				}
			}
		}
		catch (System.Security.Cryptography.CryptographicException ex)
		{
			// Factory failures become code 101 and keep the library's message.
			throw new CryptoException(101, ex.Message);
		}
	}

	public int GetTeaVariant()
	{
		int variant = this.teaVariant;
		return variant;
	}

	public void SetTeaRounds(int value)
	{
		// Rounds reach the engine only for tea (2) and xtea (1); for xxtea the count is only
		// stored. ConfigureAlgorithm calls this again before each run, so the stored count follows
		// a later change of variant.
		this.teaRounds = value;
		bool skip = !(this.teaVariant == 2);
		if (!skip)
		{
			((ITeaCipher)this.Engine).o(this.teaRounds);
		}
		else
		{
			skip = !(this.teaVariant == 1);
			if (!skip)
			{
				((IXteaCipher)this.Engine).T(this.teaRounds);
			}
		}
	}

	public void SetSalsaAlgorithm(int value)
	{
		// GetIvLength compares this with Salsa20Cipher.Salsa20Variant and XSalsa20Variant to
		// choose an 8- or 24-byte nonce.
		this.salsaAlgorithm = value;
	}

	public int GetSalsaAlgorithm()
	{
		int value = this.salsaAlgorithm;
		return value;
	}

	public void SetSalsaRounds(int value)
	{
		this.salsaRounds = value;
	}

	public void SetInitialCounter(long value)
	{
		this.initialCounter = value;
	}

	public long GetInitialCounter()
	{
		long value = this.initialCounter;
		return value;
	}

	public void SetKeyPassword(string value)
	{
		this.keyPasswordAlgorithm.C(value);
	}

	public virtual void SetAuthTagBytes(byte[] value)
	{
		this.authTag.b(value);
	}

	public virtual byte[] GetAuthTagBytes()
	{
		byte[] bytes = this.authTag.n();
		return bytes;
	}

	public void SetAuthTagHex(string value)
	{
		// Any earlier tag is cleared first, then the tag is rebuilt from value through
		// HashUtilities.AppendHexString.
		this.authTag.q();
		HashUtilities.AppendHexString(value, this.authTag);
	}

	public string GetAuthTagText()
	{
		// The text is rebuilt from the current tag bytes on every call, so after an AEAD
		// encryption it reflects the tag that the run produced.
		this.authTagText.q();
		bool skip = !(this.authTag.y() > 0);
		if (!skip)
		{
			HashUtilities.AppendEncodedBytes(this.authTag.n(), this.authTag.y(), this.authTagText);
		}
		return this.authTagText.o();
	}

	public void SetAdditionalAuthData(string value)
	{
		this.additionalAuthDataText.C(value);
	}

	public string GetAdditionalAuthData()
	{
		// Text set by the caller takes priority. Only when no text is held are the binary AAD
		// bytes turned into text, and those bytes are filled in by InitializeTransform, so they
		// exist only after a run.
		bool skip = this.additionalAuthDataText.y() > 0 || !(this.additionalAuthData.y() > 0);
		if (!skip)
		{
			HashUtilities.AppendEncodedBytes(this.additionalAuthData.n(), this.additionalAuthData.y(), this.additionalAuthDataText);
		}
		return this.additionalAuthDataText.o();
	}

	public void SetCloseInputAfter(bool value)
	{
		this.closeInputAfter = value;
	}

	public void Encrypt()
	{
		// Encrypt and Decrypt differ only in the direction flag, which ProcessStream passes on to
		// TransformChunk and InitializeTransform.
		this.ProcessStream(true);
	}

	public void Decrypt()
	{
		this.ProcessStream(false);
	}

	public virtual void Reset()
	{
		this.ResetState();
	}

	public void SetInputStream(IStreamSource value)
	{
		// A stream set here takes the place of inputBytes and inputFileName. OpenStreams closes it
		// after the run only when closeInputAfter is true.
		this.inputStream = value;
	}

	/// <summary>
	/// Handles one named setting in both directions. When HasNoAssignment is true it is a read, and
	/// the current value comes back as text; otherwise the value is applied and an empty string is
	/// returned. Unmatched keys fall through to the base class, and so do BlockSize for stream
	/// ciphers and IncludeIV for RC4 (algorithm 6).
	/// </summary>
	protected internal override string GetProperty(IniSetting setting)
	{
		string result = "";
		bool skip = !setting.KeyMatches("CloseInputStreamAfterProcessing");
		if (!skip)
		{
			skip = !setting.HasNoAssignment();
			if (!skip)
			{
				// string.Concat on a one-element object array turns a bool into True or False and
				// a number into its default string form.
				result = string.Concat(new object[]
				{
					this.closeInputAfter
				});
			}
			else
			{
				this.closeInputAfter = setting.GetBool();
			}
		}
		else
		{
			skip = !setting.KeyMatches("CloseOutputStreamAfterProcessing");
			if (!skip)
			{
				skip = !setting.HasNoAssignment();
				if (!skip)
				{
					result = string.Concat(new object[]
					{
						this.closeOutputAfter
					});
				}
				else
				{
					this.closeOutputAfter = setting.GetBool();
				}
			}
			else
			{
				skip = !setting.KeyMatches("BlockSize") || this.IsStreamCipher();
				if (!skip)
				{
					skip = !setting.HasNoAssignment();
					if (!skip)
					{
						result = string.Concat(new object[]
						{
							this.GetBlockSize()
						});
					}
					else
					{
						this.SetBlockSize(setting.GetInt());
					}
				}
				else
				{
					skip = !setting.KeyMatches("KeySize");
					if (!skip)
					{
						skip = !setting.HasNoAssignment();
						if (!skip)
						{
							result = string.Concat(new object[]
							{
								this.GetKeySize()
							});
						}
						else
						{
							this.SetKeySize(setting.GetInt());
						}
					}
					else
					{
						skip = !setting.KeyMatches("IncludeIV") || this.algorithm == 6;
						if (!skip)
						{
							skip = !setting.HasNoAssignment();
							if (!skip)
							{
								result = string.Concat(new object[]
								{
									this.GetIncludeIv()
								});
							}
							else
							{
								this.SetIncludeIv(setting.GetBool());
							}
						}
						else
						{
							skip = !setting.KeyMatches("IncludeAuthTag");
							if (!skip)
							{
								skip = !setting.HasNoAssignment();
								if (!skip)
								{
									result = string.Concat(new object[]
									{
										this.GetIncludeAuthTag()
									});
								}
								else
								{
									this.SetIncludeAuthTag(setting.GetBool());
								}
							}
							else
							{
								skip = !setting.KeyMatches("TeaRounds");
								if (!skip)
								{
									skip = !setting.HasNoAssignment();
									if (!skip)
									{
										result = string.Concat(new object[]
										{
											this.teaRounds
										});
									}
									else
									{
										this.SetTeaRounds(setting.GetInt());
									}
								}
								else
								{
									skip = !setting.KeyMatches("XTEAAlgorithm");
									if (!skip)
									{
										skip = !setting.HasNoAssignment();
										if (!skip)
										{
											result = string.Concat(new object[]
											{
												this.xteaAlgorithm
											});
										}
										else
										{
											this.xteaAlgorithm = setting.GetInt();
										}
									}
									else
									{
										skip = !setting.KeyMatches("KeyPasswordAlgorithm");
										if (!skip)
										{
											skip = !setting.HasNoAssignment();
											if (!skip)
											{
												result = (this.keyPasswordAlgorithm.o() ?? "");
											}
											else
											{
												this.SetKeyPassword(setting.GetValue());
											}
										}
										else
										{
											skip = !setting.KeyMatches("UseFIPSCompliantAPI");
											if (!skip)
											{
												skip = !setting.HasNoAssignment();
												if (!skip)
												{
													result = base.GetProperty(setting);
												}
												else
												{
													// Only a value different from CryptoSettingsBase.Q
													// is passed to the base class, and Engine is then
													// rebuilt by CreateAlgorithm; assigning the current
													// value does nothing.
													skip = (CryptoSettingsBase.Q == setting.GetBool());
													if (!skip)
													{
														base.GetProperty(setting);
														this.CreateAlgorithm();
													}
												}
											}
											else
											{
												skip = !setting.KeyMatches("CipherMode");
												if (!skip)
												{
													skip = !setting.HasNoAssignment();
													if (!skip)
													{
														result = string.Concat(new object[]
														{
															this.GetCipherMode()
														});
													}
													else
													{
														this.SetCipherMode(setting.GetInt());
													}
												}
												else
												{
													skip = !setting.KeyMatches("KeyPasswordSalt");
													if (!skip)
													{
														skip = !setting.HasNoAssignment();
														if (!skip)
														{
															result = (this.keyPasswordSalt.o() ?? "");
														}
														else
														{
															this.keyPasswordSalt.C(setting.GetValue());
														}
													}
													else
													{
														// Two keys share one iteration count. The ResetState
														// default of -1 lets InitializeTransform choose the
														// count itself.
														skip = !setting.KeyMatches("DigestPasswordIterations") && !setting.KeyMatches("KeyPasswordIterations");
														if (!skip)
														{
															skip = !setting.HasNoAssignment();
															if (!skip)
															{
																result = string.Concat(new object[]
																{
																	this.keyPasswordIterations
																});
															}
															else
															{
																this.keyPasswordIterations = setting.GetInt();
															}
														}
														else
														{
															skip = !setting.KeyMatches("AdditionalAuthData");
															if (!skip)
															{
																skip = !setting.HasNoAssignment();
																if (!skip)
																{
																	result = this.GetAdditionalAuthData();
																}
																else
																{
																	this.SetAdditionalAuthData(setting.GetValue());
																}
															}
															else
															{
																skip = !setting.KeyMatches("AuthTag");
																if (!skip)
																{
																	skip = !setting.HasNoAssignment();
																	if (!skip)
																	{
																		result = this.GetAuthTagText();
																	}
																	else
																	{
																		this.SetAuthTagHex(setting.GetValue());
																	}
																}
																else
																{
																	skip = !setting.KeyMatches("AuthTagLength");
																	if (!skip)
																	{
																		skip = !setting.HasNoAssignment();
																		if (!skip)
																		{
																			result = string.Concat(new object[]
																			{
																				this.authTagLength
																			});
																		}
																		else
																		{
																			// The length is in bits. TransformChunk divides it
																			// by 8, so the default 128 means a 16-byte tag.
																			this.authTagLength = setting.GetInt();
																		}
																	}
																	else
																	{
																		skip = !setting.KeyMatches("InitialCounter");
																		if (!skip)
																		{
																			skip = !setting.HasNoAssignment();
																			if (!skip)
																			{
																				result = string.Concat(new object[]
																				{
																					this.GetInitialCounter()
																				});
																			}
																			else
																			{
																				this.SetInitialCounter(setting.GetLong());
																			}
																		}
																		else
																		{
																			skip = !setting.KeyMatches("IVLength");
																			if (!skip)
																			{
																				skip = !setting.HasNoAssignment();
																				if (!skip)
																				{
																					result = string.Concat(new object[]
																					{
																						this.ivLength
																					});
																				}
																				else
																				{
																					this.ivLength = setting.GetInt();
																				}
																			}
																			else
																			{
																				skip = !setting.KeyMatches("ChaChaAEAD");
																				if (!skip)
																				{
																					skip = !setting.HasNoAssignment();
																					if (!skip)
																					{
																						result = string.Concat(new object[]
																						{
																							this.chaChaAead
																						});
																					}
																					else
																					{
																						this.chaChaAead = setting.GetBool();
																					}
																				}
																				else
																				{
																					skip = !setting.KeyMatches("Salsa20Algorithm");
																					if (!skip)
																					{
																						skip = !setting.HasNoAssignment();
																						if (!skip)
																						{
																							result = string.Concat(new object[]
																							{
																								this.GetSalsaAlgorithm()
																							});
																						}
																						else
																						{
																							this.SetSalsaAlgorithm(setting.GetInt());
																						}
																					}
																					else
																					{
																						skip = !setting.KeyMatches("SalsaRounds");
																						if (!skip)
																						{
																							skip = !setting.HasNoAssignment();
																							if (!skip)
																							{
																								result = string.Concat(new object[]
																								{
																									this.salsaRounds
																								});
																							}
																							else
																							{
																								this.SetSalsaRounds(setting.GetInt());
																							}
																						}
																						else
																						{
																							skip = !setting.KeyMatches("UsePlatformAES");
																							if (!skip)
																							{
																								skip = !setting.HasNoAssignment();
																								if (!skip)
																								{
																									result = string.Concat(new object[]
																									{
																										this.usePlatformAes
																									});
																								}
																								else
																								{
																									this.usePlatformAes = setting.GetBool();
																								}
																							}
																							else
																							{
																								// Every key not handled above, including the skipped
																								// BlockSize and IncludeIV cases, ends here.
																								result = base.GetProperty(setting);
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return result;
	}

	protected internal virtual void ResetState()
	{
		// CloseStreams follows closeInput and closeOutput, so a caller stream kept open by the
		// close-after flags is not closed by a reset either.
		this.ResetBlockState();
		this.inputBytes.q();
		this.outputBytes.q();
		this.inputFileName.q();
		this.outputFileName.q();
		this.outputBuffer.Reset();
		this.pendingBuffer.Reset();
		this.key.q();
		this.Iv.q();
		this.EffectiveIv.q();
		this.lastGcmKey.q();
		this.keyPassword.q();
		this.keyPasswordSalt.q();
		this.additionalAuthData.q();
		this.authTag.q();
		this.additionalAuthDataText.q();
		this.authTagText.q();
		this.CloseStreams();
		this.totalBytes = 0L;
		this.processedBytes = 0L;
		this.authTagLength = 128;
		this.overwrite = false;
		this.encodeData = false;
		this.paddingMode = 0;
		this.cipherMode = 0;
		this.initialCounter = 0L;
		this.xteaAlgorithm = 0;
		this.teaRounds = 64;
		this.teaVariant = 0;
		// -1 marks the iteration count as unset; InitializeTransform then picks 10 or 10000.
		this.keyPasswordIterations = -1;
		// Unlike salsaRounds, the Salsa20 variant goes back to 1 on every reset.
		this.salsaAlgorithm = 1;
	}

	/// <summary>
	/// Ids map to engines as 0 AES, 1 Blowfish, 2 CAST5, 3 DES, 4 IDEA, 5 RC2, 6 RC4, 7 the TEA
	/// family, 8 3DES, 9 Twofish, 10 Rijndael, 11 ChaCha20 and 12 Salsa20. Other ids throw 101, and
	/// so does any CryptographicException from the factory.
	/// </summary>
	protected internal virtual void CreateAlgorithm()
	{
		try
		{
			int id = this.algorithm;
			switch (id)
			{
			case 0:
				this.Engine = CipherFactory.p("aes");
				break;
			case 3:
				this.Engine = CipherFactory.p("des");
				break;
			case 4:
				this.Engine = CipherFactory.p("idea");
				break;
			case 5:
				this.Engine = CipherFactory.p("rc2");
				break;
			case 6:
				this.Engine = CipherFactory.p("rc4");
				break;
			case 11:
				this.Engine = CipherFactory.p("chacha20");
				break;
			case 8:
				this.Engine = CipherFactory.p("3des");
				break;
			case 1:
				this.Engine = CipherFactory.p("blowfish");
				break;
			case 9:
				this.Engine = CipherFactory.p("twofish");
				break;
			case 2:
				this.Engine = CipherFactory.p("cast5");
				break;
			case 7:
			{
				// For id 7 the engine comes from SetTeaVariant, so the current teaVariant decides
				// which of the three TEA engines is built.
				bool unsupported = this.teaVariant != 0 && this.teaVariant != 1 && this.teaVariant != 2;
				if (!unsupported)
				{
					this.SetTeaVariant(this.teaVariant);
				}
				else
				{
					throw new CryptoException(101, "Unsupported algorithm");
				}
				break;
			}
			case 10:
				this.Engine = CipherFactory.p("Rijndael");
				break;
			case 12:
				this.Engine = CipherFactory.p("salsa20");
				break;
			default:
				throw new CryptoException(101, "Unsupported algorithm");
			}
		}
		catch (System.Security.Cryptography.CryptographicException ex)
		{
			throw new CryptoException(101, ex.Message);
		}
	}

	/// <summary>
	/// Applies settings specific to an algorithm before the engine is keyed: TEA-family checks and
	/// rounds, or the Salsa20 variant and round count. Other algorithms need nothing here.
	/// </summary>
	protected internal virtual void ConfigureAlgorithm(bool encrypt)
	{
		bool skip = !(this.algorithm == 7);
		if (!skip)
		{
			skip = !(this.teaVariant == 0);
			if (!skip)
			{
				// Throws only when xxtea runs with a block size above 2048 bits and padding 0, 3
				// or 4 (PKCS7, ANSIX923, ISO10126). These schemes store the pad length in one
				// byte, which cannot describe the padding of a block larger than 256 bytes.
				skip = (this.GetBlockSize() <= 2048 || (this.GetPaddingMode() != 0 && this.GetPaddingMode() != 3 && this.GetPaddingMode() != 4));
				if (!skip)
				{
					throw new CryptoException(119, "Invalid PaddingMode.");
				}
			}
			// Reapplies the stored round count, then the XTEA algorithm choice, to the engine this
			// run will use.
			this.SetTeaRounds(this.teaRounds);
			skip = !(this.teaVariant == 1);
			if (!skip)
			{
				((IXteaCipher)this.Engine).e(this.xteaAlgorithm);
			}
		}
		else
		{
			skip = !(this.algorithm == 12);
			if (!skip)
			{
				((ISalsaCipher)this.Engine).p(this.GetSalsaAlgorithm());
				try
				{
					((ISalsaCipher)this.Engine).T(this.salsaRounds);
				}
				catch (System.Security.Cryptography.CryptographicException)
				{
					throw new CryptoException(130, "The number of rounds must be 8, 12, or 20.");
				}
			}
		}
	}

	private void OpenStreams()
	{
		this.totalBytes = (this.processedBytes = 0L);
		bool fromFile;
		// Throws 111 only when output goes to a named file, no output stream is set, Overwrite is
		// false and HashUtilities.IsAlphanumericString accepts the file name.
		bool skip = this.outputStream != null || this.outputFileName.y() <= 0 || this.overwrite || !HashUtilities.IsAlphanumericString(this.outputFileName.o());
		if (!skip)
		{
			throw new CryptoException(111, "OutputFile already exists and Overwrite is False.");
		}
		// closeInput and closeOutput are the per-run choices that CloseStreams reads. Streams
		// created here are always closed, while caller streams follow the close-after flags.
		this.closeInput = (this.closeOutput = false);
		fromFile = false;
		skip = (this.inputStream != null);
		if (!skip)
		{
			this.closeInput = true;
			skip = (this.inputFileName.y() <= 0);
			if (!skip)
			{
				fromFile = true;
				try
				{
					this.inputStream = new FileInput(this.inputFileName.o());
				}
				catch (System.IO.FileNotFoundException ex)
				{
					throw new CryptoException(305, "An I/O exception has occurred: " + CryptoException.W(ex));
				}
			}
			else
			{
				this.inputStream = new ByteArrayStream(this.inputBytes.n());
			}
		}
		else
		{
			this.closeInput = this.closeInputAfter;
		}
		try
		{
			if (fromFile)
			{
				// totalBytes feeds ReportProgress. Any IOException while measuring leaves it at
				// -1, and progress is then reported with a percent of -1.
				this.totalBytes = HashUtilities.ParseLength(this.inputFileName.o());
			}
			else
			{
				this.totalBytes = this.inputStream.jB();
			}
		}
		catch (System.IO.IOException)
		{
			this.totalBytes = -1L;
		}
		skip = (this.outputStream != null);
		if (!skip)
		{
			this.closeOutput = true;
			skip = (this.outputFileName.y() <= 0);
			if (!skip)
			{
				try
				{
					this.outputStream = new FileWriteStream(this.outputFileName.o());
				}
				catch (System.IO.FileNotFoundException ex)
				{
					throw new CryptoException(306, "An I/O exception has occurred: " + CryptoException.W(ex));
				}
			}
			else
			{
				// In-memory output goes to a ByteCollector, whose contents CloseStreams copies
				// into outputBytes.
				this.outputStream = new ByteCollector();
			}
		}
		else
		{
			this.closeOutput = this.closeOutputAfter;
		}
	}

	private void CloseStreams()
	{
		try
		{
			// Both streams are set to null after closing, so OpenStreams creates fresh ones on the
			// next run.
			bool skip = !this.closeInput || this.inputStream == null;
			if (!skip)
			{
				this.inputStream.ji();
				this.inputStream = null;
			}
			skip = (!this.closeOutput || this.outputStream == null);
			if (!skip)
			{
				skip = !(this.outputStream is ByteCollector);
				if (!skip)
				{
					// The collected bytes are taken before the collector is closed, so
					// GetOutputBytes can return them.
					this.outputBytes.b(((ByteCollector)this.outputStream).d());
				}
				this.outputStream.ji();
				this.outputStream = null;
			}
		}
		catch (System.IO.IOException)
		{
			// Any IOException while closing becomes code 304.
			throw new CryptoException(304, "Error writing data.");
		}
	}

	/// <summary>
	/// Runs once per direction, on the first chunk after blockState 0. It checks FIPS rules,
	/// configures TEA or Salsa20, picks the engine, applies mode, padding, sizes and feedback,
	/// derives or checks the key and IV, and hands AAD and the tag to AEAD engines. Last, it
	/// creates the transform that TransformChunk uses until the final block.
	/// </summary>
	private void InitializeTransform(bool encrypt)
	{
		this.ValidateFips();
		this.ConfigureAlgorithm(encrypt);
		bool gcm = this.IsGcm();
		int aeadKind = this.GetAeadKind();
		// aeadKind 2 means a plain cipher; 0 is AES-GCM and 1 is ChaCha20 with chaChaAead set, as
		// GetAeadKind decides.
		bool aead = aeadKind != 2;
		int keyLength;
		int ivBytes;
		byte[] derivedKey;
		byte[] derivedIv;
		ByteBuffer4 hashName;
		int iterations;
		ByteBuffer4 salt;
		KeyDeriver deriver;
		System.Security.Cryptography.CryptographicException error;
		bool skip = !aead;
		if (!skip)
		{
			skip = !gcm;
			if (!skip)
			{
				try
				{
					// With CryptoSettingsBase.Q false and usePlatformAes true, GCM takes its
					// engine from CipherFactory.q with a 256-bit key size; otherwise it takes
					// CipherFactory.p("aes-gcm").
					skip = CryptoSettingsBase.Q || !this.usePlatformAes;
					if (!skip)
					{
						this.Engine = CipherFactory.q("aes-gcm", 4);
						this.ApplyKeySize(256);
					}
					else
					{
						this.Engine = CipherFactory.p("aes-gcm");
					}
				}
				catch (System.Security.Cryptography.CryptographicException)
				{
				}
			}
			else
			{
				try
				{
					this.Engine = IAeadCipher.r(aeadKind);
				}
				catch (System.Security.Cryptography.CryptographicException)
				{
				}
			}
		}
		else
		{
			skip = !(this.algorithm == 0);
			if (!skip)
			{
				// For plain AES with CryptoSettingsBase.Q true, mode 3, or mode 7 with padding 2,
				// switches to ManagedAes256Cbc. Otherwise usePlatformAes picks
				// CipherFactory.q("aes", 4), and a ManagedAes256Cbc left from an earlier run is
				// swapped back to CipherFactory.p("aes") only when usePlatformAes is false.
				skip = !(CryptoSettingsBase.Q && (3 == this.cipherMode || (7 == this.cipherMode && 2 == this.paddingMode)));
				if (!skip)
				{
					this.Engine = new ManagedAes256Cbc();
				}
				else
				{
					skip = !this.usePlatformAes || this.Engine is ManagedAes256Cbc;
					if (!skip)
					{
						this.Engine = CipherFactory.q("aes", 4);
					}
					else
					{
						skip = (this.usePlatformAes || !(this.Engine is ManagedAes256Cbc));
						if (!skip)
						{
							this.Engine = CipherFactory.p("aes");
						}
					}
				}
			}
		}
		// Mode, padding, sizes and feedback are applied after the engine choice, so they land on
		// the Engine instance this run uses. ApplyCipherMode and ApplyPaddingMode also reset
		// blockState, which TransformChunk sets again after this method returns.
		this.ApplyCipherMode(this.cipherMode);
		this.ApplyPaddingMode(this.paddingMode);
		skip = !this.HasCustomKeySize();
		if (!skip)
		{
			this.ApplyKeySize(this.keySize);
		}
		skip = !this.HasCustomBlockSize();
		if (!skip)
		{
			this.ApplyBlockSize(this.blockSize);
		}
		this.ApplyFeedbackSize();
		try
		{
			// Sizes are in bytes: a 256-bit key gives keyLength 32. The IV comes from GetIvLength,
			// for example 12 for GCM or 8 for a 64-bit block cipher.
			keyLength = this.GetKeySize() / 8;
			ivBytes = this.GetIvLength(this.GetBlockSize());
			// With a password set, both key and IV are derived, and the results are passed into
			// key and Iv after the deriver runs.
			skip = this.keyPassword.y() <= 0;
			if (!skip)
			{
				derivedKey = new byte[keyLength];
				derivedIv = new byte[ivBytes];
				this.ValidateKeyPasswordAlgorithm();
				hashName = new ByteBuffer4();
				hashName.C(this.keyPasswordAlgorithm.o());
				hashName.y("-", "");
				hashName.y("_", "");
				hashName.J();
				// An explicit KeyPasswordIterations value wins. The -1 default gives 10, raised to
				// 10000 by the og("HMAC") test on hashName.
				iterations = 0;
				skip = (this.keyPasswordIterations == -1);
				if (!skip)
				{
					iterations = this.keyPasswordIterations;
				}
				else
				{
					iterations = 10;
					skip = (hashName.og("HMAC") < 0);
					if (!skip)
					{
						iterations = 10000;
					}
				}
				salt = new ByteBuffer4();
				skip = !(this.keyPasswordSalt.y() >= 2 && HashUtilities.IsAlphanumeric(this.keyPasswordSalt.oE(0)) && HashUtilities.IsAlphanumeric(this.keyPasswordSalt.oE(1)));
				if (!skip)
				{
					salt.b(StringHelper.C(8, this.keyPasswordSalt.n()));
				}
				deriver = new KeyDeriver();
				skip = salt.y() <= 0;
				if (!skip)
				{
					deriver.b(salt.n());
				}
				deriver.T(hashName.o());
				deriver.I(this.keyPassword.o());
				deriver.W(iterations, derivedKey, derivedIv);
				this.Iv.x(derivedIv, ivBytes);
				this.key.x(derivedKey, keyLength);
			}
			// Throws 129 when encrypting in GCM and both G checks pass: EffectiveIv against Iv,
			// and lastGcmKey against key. lastGcmKey is filled only during GCM encryption setup,
			// so the check compares against the previous GCM encryption.
			skip = (!gcm || !encrypt || !this.EffectiveIv.G(this.Iv.n(), this.Iv.y()) || !this.lastGcmKey.G(this.key.n(), this.key.y()));
			if (!skip)
			{
				throw new CryptoException(129, "Cannot reuse IV for AES GCM encryption.");
			}
			// A run needs a key, given directly or derived from the password above; without one it
			// throws 102.
			skip = this.key.y() > 0;
			if (!skip)
			{
				throw new CryptoException(102, "No Key specified.");
			}
			CipherFactory.y(this.Engine, this.key.n());
			this.EffectiveIv.ow(this.Iv);
			// RC4 (6) and ECB (mode 1) take no IV. Otherwise a missing IV is an error when
			// decrypting (103), while encryption gets one through HashUtilities.WriteInt with
			// ivBytes.
			skip = (this.algorithm == 6 || this.GetCipherMode() == 1);
			if (!skip)
			{
				skip = this.EffectiveIv.y() > 0;
				if (!skip)
				{
					skip = encrypt;
					if (!skip)
					{
						throw new CryptoException(103, "IV must be specified.");
					}
					HashUtilities.WriteInt(this.EffectiveIv, ivBytes);
				}
			}
			skip = this.EffectiveIv.y() <= 0;
			if (!skip)
			{
				skip = !aead;
				if (!skip)
				{
					// AEAD engines get the IV through IAeadCipher.W, and a false result becomes
					// code 123. Other engines take it through the IV property.
					skip = ((IAeadCipher)this.Engine).W(this.EffectiveIv.n());
					if (!skip)
					{
						throw new CryptoException(123, "Specified IV is not a valid size for this algorithm.");
					}
				}
				else
				{
					this.Engine.IV = this.EffectiveIv.n();
				}
			}
			skip = !aead;
			if (!skip)
			{
				// AAD text must be hex. It is turned into additionalAuthData on each run, and that
				// buffer is passed to the engine even when no text is set.
				skip = this.additionalAuthDataText.y() <= 0;
				if (!skip)
				{
					skip = HashUtilities.IsHexString(this.additionalAuthDataText.o());
					if (!skip)
					{
						throw new CryptoException(127, "AdditionalAuthData must be hex encoded.");
					}
					this.additionalAuthData.q();
					HashUtilities.AppendHexString(this.additionalAuthDataText.o(), this.additionalAuthData);
				}
				((IAeadCipher)this.Engine).a(this.additionalAuthData.n());
				skip = !encrypt;
				if (!skip)
				{
					skip = !gcm;
					if (!skip)
					{
						// Records the key for the GCM reuse check on the next encryption.
						this.lastGcmKey.C(this.key.o());
					}
				}
				else
				{
					// Decryption needs a tag: either one set beforehand, passed to the engine with
					// a rejection mapped to 125, or one carried in the data when includeAuthTag is
					// true. With neither, and authTagLength positive, it throws 126.
					skip = this.authTag.y() <= 0;
					if (!skip)
					{
						try
						{
							((IAeadCipher)this.Engine).y(this.authTag.n());
						}
						catch (System.Security.Cryptography.CryptographicException ex)
						{
							error = ex;
							throw new CryptoException(125, CryptoException.W(error));
						}
					}
					else
					{
						skip = (this.includeAuthTag || !(this.authTagLength > 0));
						if (!skip)
						{
							throw new CryptoException(126, "AuthTag must be specified.");
						}
					}
				}
				// A non-negative tag length in bits goes to the engine, and a rejection becomes
				// code 125.
				skip = this.authTagLength < 0;
				if (!skip)
				{
					try
					{
						((IAeadCipher)this.Engine).I(this.authTagLength);
					}
					catch (System.Security.Cryptography.CryptographicException ex)
					{
						error = ex;
						throw new CryptoException(125, CryptoException.W(error));
					}
				}
			}
			skip = aead;
			if (!skip)
			{
				// ChaCha20 (11) without AEAD gets InitialCounter through ICounterCipher.e; in the
				// AEAD branch the counter goes through IChaChaCipher.C when chaChaAead is set.
				skip = (this.algorithm != 11);
				if (!skip)
				{
					((ICounterCipher)this.Engine).e(this.GetInitialCounter());
				}
				skip = !encrypt;
				if (!skip)
				{
					this.transform = this.Engine.CreateEncryptor();
				}
				else
				{
					this.transform = this.Engine.CreateDecryptor();
				}
			}
			else
			{
				skip = !this.chaChaAead;
				if (!skip)
				{
					((IChaChaCipher)this.Engine).C(this.GetInitialCounter());
				}
				skip = !encrypt;
				if (!skip)
				{
					this.transform = ((IAeadCipher)this.Engine).CreateEncryptor();
				}
				else
				{
					this.transform = ((IAeadCipher)this.Engine).CreateDecryptor();
				}
			}
		}
		catch (System.Security.Cryptography.CryptographicException ex)
		{
			error = ex;
			// Any other CryptographicException during setup is wrapped as a CryptoException.
			throw new CryptoException(error);
		}
	}

	/// <summary>
	/// Handles one read of input and returns the bytes to write. Input builds up in pendingBuffer,
	/// and only bytes that cannot belong to the last block are transformed; at least one block,
	/// plus the tag when decrypting with an included tag, is kept for TransformFinalBlock, which
	/// runs when final is true.
	/// </summary>
	private byte[] TransformChunk(bool encrypt, byte[] data, int count, bool final)
	{
		int blockBytes;
		int ivBytes;
		int offset = 0;
		int length = 0;
		int tagBytes = this.authTagLength / 8;
		int written = 0;
		bool gcm = this.IsGcm();
		bool streamCipher = this.IsStreamCipher();
		int aeadKind = this.GetAeadKind();
		bool aead = aeadKind != 2;
		this.outputBuffer.Reset();
		// blockState is 0 when not started, 1 while gathering a prefixed IV during decryption, 2
		// while encrypting and 3 while decrypting. A state left by the other direction drops to 0,
		// so the transform is built again.
		bool skip = this.blockState != 2 && this.blockState != 3 || this.blockState == (encrypt ? 2 : 3);
		if (!skip)
		{
			this.blockState = 0;
		}
		skip = (encrypt || this.blockState != 1);
		if (!skip)
		{
			this.blockState = 0;
		}
		blockBytes = this.GetBlockSize() / 8;
		ivBytes = this.GetIvLength(this.GetBlockSize());
		skip = (this.blockState != 0 && this.blockState != 1);
		if (!skip)
		{
			// When decrypting with includeIv, the first ivBytes of the input are the IV that
			// encryption wrote, taken byte by byte from the start of data.
			skip = !this.includeIv || encrypt;
			if (!skip)
			{
				skip = (this.blockState != 0);
				if (!skip)
				{
					this.Iv.q();
					this.blockState = 1;
				}
				while (this.Iv.y() < ivBytes && offset < count)
				{
					this.Iv.oL(data[offset++]);
				}
				skip = this.Iv.y() >= ivBytes;
				if (!skip)
				{
					// There are not enough bytes for a full IV yet, so nothing is produced and
					// CryptoSettingsBase.L is returned.
					return CryptoSettingsBase.L;
				}
				// The IV bytes are cut from data, so only ciphertext reaches pendingBuffer.
				count -= offset;
				byte[] rest = new byte[count];
				ArrayCopier.C(data, offset, rest, 0, count);
				data = rest;
			}
			// Setup runs after the IV is known, so InitializeTransform sees the IV read from the
			// stream.
			this.InitializeTransform(encrypt);
			this.pendingBuffer.Reset();
			skip = !(this.includeIv && encrypt);
			if (!skip)
			{
				// With includeIv, encryption writes EffectiveIv ahead of the first ciphertext, the
				// layout the decrypt branch above expects.
				this.outputBuffer.AppendLength(this.EffectiveIv.n(), this.EffectiveIv.y());
			}
			this.blockState = (encrypt ? 2 : 3);
		}
		this.pendingBuffer.AppendRange(data, count);
		skip = !(gcm && !encrypt && this.includeAuthTag);
		if (!skip)
		{
			// Example with 16-byte blocks and a 16-byte tag: 50 pending bytes give
			// ((50-16)/16-1)*16 = 16 bytes transformed now, and 34 are kept so the last block and
			// the tag reach the final call.
			length = ((this.pendingBuffer.GetLength() - tagBytes) / blockBytes - 1) * blockBytes;
		}
		else
		{
			skip = !(aead && !encrypt && this.includeAuthTag);
			if (!skip)
			{
				length = ((this.pendingBuffer.GetLength() - this.authTagLength / 8) / blockBytes - 1) * blockBytes;
			}
			else
			{
				// Stream ciphers, and mode 8 with padding 2, hold nothing back, so all pending
				// bytes are transformed. Otherwise, with 16-byte blocks, 50 pending bytes give
				// (50/16-1)*16 = 32 now and 18 kept; fewer than two blocks gives zero or less, and
				// nothing is transformed.
				skip = (!streamCipher && (this.GetCipherMode() != 8 || this.GetPaddingMode() != 2));
				if (!skip)
				{
					length = this.pendingBuffer.GetLength();
				}
				else
				{
					length = (this.pendingBuffer.GetLength() / blockBytes - 1) * blockBytes;
				}
			}
		}
		skip = length <= 0;
		if (!skip)
		{
			try
			{
				byte[] transformed = new byte[length];
				written = this.transform.TransformBlock(this.pendingBuffer.GetBytes(), 0, length, transformed, 0);
				this.outputBuffer.AppendRange(transformed, written);
			}
			catch (System.Exception ex)
			{
				// Any failure inside TransformBlock becomes code 105.
				throw new CryptoException(105, CryptoException.W(ex));
			}
			// Truncate gets the consumed length, so the held-back bytes wait for the next call.
			this.pendingBuffer.Truncate(length);
		}
		skip = !final;
		if (!skip)
		{
			length = this.pendingBuffer.GetLength();
			skip = !(aead && !encrypt && this.includeAuthTag);
			if (!skip)
			{
				// Fewer pending bytes than the tag length at the end means no tag arrived, which
				// throws 128. Otherwise pendingBuffer.GetBlock(length) goes to the decryptor's
				// SetTag before the final block.
				skip = (length >= tagBytes);
				if (!skip)
				{
					throw new CryptoException(128, "No AuthTag found!");
				}
				length -= tagBytes;
				((ICipherDecryptor)this.transform).SetTag(this.pendingBuffer.GetBlock(length));
			}
			try
			{
				byte[] last = this.transform.TransformFinalBlock(this.pendingBuffer.GetBytes(), 0, length);
				this.outputBuffer.AppendRange(last, last.Length);
			}
			catch (System.Exception ex)
			{
				// The code from CryptoException.l decides the error: 2001 becomes 128 with an
				// invalid cipher text message, and any other code is kept.
				int code = CryptoException.l(ex);
				bool otherError = code != 2001;
				if (!otherError)
				{
					throw new CryptoException(128, "Invalid cipher text.");
				}
				throw new CryptoException(code, CryptoException.W(ex));
			}
			// State returns to 0, so the next run builds a new transform.
			this.ResetBlockState();
			// After AEAD encryption the tag is fetched, appended to the output when includeAuthTag
			// is true, and kept in authTag for GetAuthTagBytes and GetAuthTagText.
			skip = (!aead || !encrypt);
			if (!skip)
			{
				this.authTag.q();
				byte[] tag = ((ICipherDecryptor)this.transform).GetTag();
				skip = !this.includeAuthTag;
				if (!skip)
				{
					this.outputBuffer.Append(tag);
				}
				this.authTag.x(tag, tag.Length);
			}
		}
		return this.outputBuffer.GetBytes();
	}

	/// <summary>
	/// Reads until the source returns zero or less, sends each chunk through TransformChunk and
	/// writes the result, then makes one final call. CloseStreams runs in finally, so streams are
	/// closed and in-memory output is captured even when an exception escapes.
	/// </summary>
	private void ProcessStream(bool encrypt)
	{
		// A 256 KiB read buffer.
		byte[] buffer = new byte[262144];
		int count = 0;
		ByteBuffer4 encoded = new ByteBuffer4();
		this.OpenStreams();
		try
		{
			bool skip;
			do
			{
				count = this.inputStream.tX(buffer);
				skip = count <= 0;
				if (!skip)
				{
					// With encodeData, encryption encodes each transformed chunk before writing
					// it, and decryption passes the raw input through
					// HashUtilities.AppendByteRange before transforming.
					skip = !this.encodeData;
					if (!skip)
					{
						encoded.q();
						skip = !encrypt;
						if (!skip)
						{
							byte[] chunk = this.TransformChunk(encrypt, buffer, count, false);
							HashUtilities.AppendEncodedBytes(chunk, chunk.Length, encoded);
							this.outputStream.ww(encoded.n(), 0, encoded.y());
						}
						else
						{
							HashUtilities.AppendByteRange(buffer, 0, count, encoded);
							this.outputStream.tZ(this.TransformChunk(encrypt, encoded.n(), encoded.y(), false));
						}
					}
					else
					{
						this.outputStream.tZ(this.TransformChunk(encrypt, buffer, count, false));
					}
				}
				// Progress is reported after every read, including the last read with count zero
				// or less, which ReportProgress ignores.
				this.ReportProgress((long)count);
			}
			while (count > 0);
			// A decryption that never started a transform (blockState not 3) counts as empty
			// input, except for RC4.
			skip = (count > 0 || encrypt || this.blockState == 3 || this.algorithm == 6);
			if (!skip)
			{
				throw new CryptoException(112, "Input cannot be empty.");
			}
			// The final call passes CryptoSettingsBase.L with a count of 0, so only held-back
			// bytes, padding and any tag make up this output.
			buffer = this.TransformChunk(encrypt, CryptoSettingsBase.L, 0, true);
			skip = (!this.encodeData || !encrypt);
			if (!skip)
			{
				encoded.q();
				HashUtilities.AppendEncodedBytes(buffer, buffer.Length, encoded);
			}
			else
			{
				encoded.b(buffer);
			}
			this.outputStream.ww(encoded.n(), 0, encoded.y());
		}
		catch (System.IO.IOException ex)
		{
			// I/O failures while reading or writing become code 104.
			throw new CryptoException(104, "An I/O exception has occurred: " + CryptoException.W(ex));
		}
		finally
		{
			this.CloseStreams();
		}
	}

	private void ResetBlockState()
	{
		this.blockState = 0;
	}

	/// <summary>
	/// Maps 0 to PKCS7, 1 to Zeros, 2 to None, 3 to ANSIX923 and 4 to ISO10126 before handing the
	/// result to CipherFactory.M.
	/// </summary>
	private void ApplyPaddingMode(int mode)
	{
		this.ResetBlockState();
		System.Security.Cryptography.PaddingMode padding = (System.Security.Cryptography.PaddingMode)(-1);
		bool skip = mode != 0;
		if (!skip)
		{
			padding = System.Security.Cryptography.PaddingMode.PKCS7;
		}
		else
		{
			skip = (mode != 1);
			if (!skip)
			{
				padding = System.Security.Cryptography.PaddingMode.Zeros;
			}
			else
			{
				skip = (mode != 2);
				if (!skip)
				{
					padding = System.Security.Cryptography.PaddingMode.None;
				}
				else
				{
					skip = (mode != 3);
					if (!skip)
					{
						padding = System.Security.Cryptography.PaddingMode.ANSIX923;
					}
					else
					{
						skip = (mode != 4);
						if (!skip)
						{
							padding = System.Security.Cryptography.PaddingMode.ISO10126;
						}
					}
				}
			}
		}
		CipherFactory.M(this.Engine, padding);
	}

	/// <summary>
	/// Maps 0 to CBC, 1 to ECB, 2 and 5 to OFB, 3 and 7 to CFB, 4 to CTS, and 8 to the enum value
	/// 6, and throws 101 for other values. Mode 6, which IsGcm treats as GCM for AES, returns
	/// without changing the engine. Modes 5 and 7 differ from 2 and 3 only in the 8-bit feedback
	/// that ApplyFeedbackSize sets.
	/// </summary>
	private void ApplyCipherMode(int mode)
	{
		this.ResetBlockState();
		System.Security.Cryptography.CipherMode cipher;
		switch (mode)
		{
		case 0:
			cipher = System.Security.Cryptography.CipherMode.CBC;
			break;
		case 1:
			cipher = System.Security.Cryptography.CipherMode.ECB;
			break;
		case 2:
		case 5:
			cipher = System.Security.Cryptography.CipherMode.OFB;
			break;
		case 3:
		case 7:
			cipher = System.Security.Cryptography.CipherMode.CFB;
			break;
		case 4:
			cipher = System.Security.Cryptography.CipherMode.CTS;
			break;
		case 6:
			return;
		case 8:
			cipher = (System.Security.Cryptography.CipherMode)6;
			break;
		default:
			throw new CryptoException(101, "Invalid CipherMode.");
		}
		CipherFactory.S(this.Engine, cipher);
	}

	private void ValidateKeyPasswordAlgorithm()
	{
		ByteBuffer4 name = new ByteBuffer4();
		name.C(this.keyPasswordAlgorithm.o());
		name.S();
		// Throws 101 only when this first test holds and none of the oa checks for sha1, md5 and
		// md2 pass; every other name returns without error.
		bool check = name.og("hmac") != 0 || (name.og("ripemd160") < 0 && name.og("sha1") < 0 && name.og("md5") < 0 && name.og("sha224") < 0 && name.og("sha256") < 0 && name.og("sha384") < 0 && name.og("sha512") < 0);
		if (check)
		{
			check = (!name.oa("sha1") && !name.oa("md5") && !name.oa("md2"));
			if (!check)
			{
				return;
			}
			throw new CryptoException(101, "Invalid KeyPasswordAlgorithm.");
		}
	}

	/// <summary>
	/// Returns the IV length in bytes: 12 for GCM, ivLength for ChaCha20, 8 or 24 for the two
	/// Salsa20 variants, and otherwise the block size in bytes, so 64-bit blocks give 8. A Salsa20
	/// variant that matches neither also falls back to the block size.
	/// </summary>
	internal int GetIvLength(int blockBits)
	{
		int result;
		bool skip = !this.IsGcm();
		if (!skip)
		{
			result = 12;
		}
		else
		{
			skip = (this.algorithm != 11);
			if (!skip)
			{
				result = this.ivLength;
			}
			else
			{
				skip = (this.algorithm != 12);
				if (!skip)
				{
					if (this.salsaAlgorithm == Salsa20Cipher.Salsa20Variant)
					{
						return 8;
					}
					if (this.salsaAlgorithm == Salsa20Cipher.XSalsa20Variant)
					{
						return 24;
					}
				}
				result = blockBits / 8;
			}
		}
		return result;
	}

	private bool IsGcm()
	{
		bool gcm = this.cipherMode == 6 && this.algorithm == 0;
		return gcm;
	}

	/// <summary>
	/// Returns 0 for AES-GCM, 1 for ChaCha20 with chaChaAead, and 2 otherwise; callers treat 2 as a
	/// plain cipher.
	/// </summary>
	private int GetAeadKind()
	{
		int kind;
		bool skip = !this.IsGcm();
		if (!skip)
		{
			kind = 0;
		}
		else
		{
			skip = (this.algorithm != 11 || !this.chaChaAead);
			if (!skip)
			{
				kind = 1;
			}
			else
			{
				kind = 2;
			}
		}
		return kind;
	}

	private bool IsStreamCipher()
	{
		bool stream = this.algorithm == 6 || this.algorithm == 11 || this.algorithm == 12;
		return stream;
	}

	private bool HasCustomBlockSize()
	{
		// True only for an explicit size that differs from the engine default, so
		// InitializeTransform never pushes the default back onto the engine.
		bool custom = this.blockSize > 0 && this.blockSize != this.GetDefaultBlockSize();
		return custom;
	}

	private bool HasCustomKeySize()
	{
		bool custom = this.keySize > 0 && this.keySize != this.GetDefaultKeySize();
		return custom;
	}

	private int GetDefaultBlockSize()
	{
		int size = CipherFactory.a(this.Engine);
		return size;
	}

	private void ApplyBlockSize(int value)
	{
		try
		{
			this.Engine.BlockSize = value;
		}
		catch (System.Security.Cryptography.CryptographicException)
		{
			throw new CryptoException(107, "Block size is not valid for this algorithm.");
		}
		// After the engine's block size changes, Iv and EffectiveIv go through oj with the
		// matching IV length, and feedback is set to the new size. ApplyFeedbackSize may override
		// that value afterwards.
		int length = this.GetIvLength(value);
		this.Iv.oj(length);
		this.EffectiveIv.oj(length);
		this.SetFeedbackSize(value);
	}

	private void ApplyFeedbackSize()
	{
		// Modes 5 and 7 use 8-bit feedback; modes 2 and 3 feed back a whole block, for example 64
		// bits for a 64-bit block.
		bool skip = this.cipherMode != 5 && this.cipherMode != 7;
		if (!skip)
		{
			this.SetFeedbackSize(8);
		}
		else
		{
			skip = (this.cipherMode != 2 && this.cipherMode != 3);
			if (!skip)
			{
				this.SetFeedbackSize(this.GetBlockSize());
			}
		}
	}

	/// <summary>
	/// When CryptoSettingsBase.Q is true, only AES (0) is allowed, CTS (4) and OFB (2) are refused,
	/// and a password-based key needs one of the listed KeyPasswordAlgorithm names. Each breach
	/// throws 501.
	/// </summary>
	internal void ValidateFips()
	{
		bool check = CryptoSettingsBase.Q;
		if (check)
		{
			check = (this.algorithm == 0);
			if (!check)
			{
				throw new CryptoException(501, "This algorithm is not FIPS compliant.");
			}
			check = (this.cipherMode != 4 && this.cipherMode != 2);
			if (!check)
			{
				throw new CryptoException(501, "CTS and OFB are not supported in FIPS compliant mode.");
			}
			check = (this.keyPassword.y() <= 0);
			if (!check)
			{
				check = (this.keyPasswordAlgorithm.ok("HMAC-SHA1") || this.keyPasswordAlgorithm.ok("HMAC-SHA256") || this.keyPasswordAlgorithm.ok("HMAC-SHA384") || this.keyPasswordAlgorithm.ok("HMAC-SHA512") || this.keyPasswordAlgorithm.ok("SHA1"));
				if (!check)
				{
					ByteBuffer4 message = new ByteBuffer4();
					message.h("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", new object[]
					{
						this.keyPasswordAlgorithm.o()
					});
					message.o("SHA1, ");
					message.o("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
					throw new CryptoException(501, message.o());
				}
			}
		}
	}

	public virtual void ReportProgress(long count)
	{
		int percent;
		bool skip = count <= 0L;
		if (!skip)
		{
			this.processedBytes += count;
			percent = -1;
			skip = (this.totalBytes <= 0L);
			if (!skip)
			{
				// Example: 300 of 1200 bytes gives 25. A totalBytes of 0 or -1 leaves percent at
				// -1, and a count beyond the measured total is capped at 100.
				percent = (int)(this.processedBytes * 100L / this.totalBytes);
				skip = (percent <= 100);
				if (!skip)
				{
					percent = 100;
				}
			}
			this.OnProgress(this.processedBytes, percent);
		}
	}

	public override void OnStatus(int code, string message)
	{
		bool skip = this.eventSink == null;
		if (!skip)
		{
			// Status and progress go only to a sink given to the constructor; without one they are
			// dropped.
			this.eventSink.RaiseStatus(code, message);
		}
	}

	public virtual void OnProgress(long processed, int percent)
	{
		bool skip = this.eventSink == null;
		if (!skip)
		{
			this.eventSink.RaiseProgress(processed, percent);
		}
	}

	private int algorithm;

	/// <summary>
	/// The IV as set by the caller, derived from the password, or read from the front of the
	/// ciphertext.
	/// </summary>
	protected internal ByteBuffer4 Iv = new ByteBuffer4();

	/// <summary>
	/// The IV given to the engine in the last InitializeTransform; the GCM reuse check also
	/// compares against it.
	/// </summary>
	protected internal ByteBuffer4 EffectiveIv = new ByteBuffer4();

	private ByteBuffer4 key = new ByteBuffer4();

	private ByteBuffer4 inputBytes = new ByteBuffer4();

	private ByteBuffer4 outputBytes = new ByteBuffer4();

	private ByteBuffer4 inputFileName = new ByteBuffer4();

	private ByteBuffer4 outputFileName = new ByteBuffer4();

	private ByteBuffer4 keyPassword = new ByteBuffer4();

	protected internal System.Security.Cryptography.SymmetricAlgorithm Engine;

	private IStreamSource inputStream = null;

	private IStreamSource outputStream = null;

	/// <summary>
	/// Output of one TransformChunk call, reset at the start of each call.
	/// </summary>
	private ByteBuffer3 outputBuffer = new ByteBuffer3();

	/// <summary>
	/// Input not yet transformed, carried from one chunk to the next.
	/// </summary>
	private ByteBuffer3 pendingBuffer = new ByteBuffer3();

	private int paddingMode;

	private int cipherMode;

	private System.Security.Cryptography.ICryptoTransform transform;

	/// <summary>
	/// 0 idle, 1 gathering a prefixed IV during decryption, 2 encrypting, 3 decrypting.
	/// </summary>
	private int blockState;

	/// <summary>
	/// Input length for progress, or -1 when it could not be measured.
	/// </summary>
	private long totalBytes;

	private long processedBytes;

	private bool overwrite;

	private bool encodeData;

	private long initialCounter;

	private int teaRounds;

	private int xteaAlgorithm;

	private int teaVariant = 0;

	/// <summary>
	/// Tag length in bits, 128 after ResetState.
	/// </summary>
	private int authTagLength;

	private bool chaChaAead;

	private int salsaAlgorithm;

	private int salsaRounds;

	private bool closeInputAfter;

	private bool closeOutputAfter;

	private int blockSize;

	private int keySize;

	private bool includeIv;

	private bool includeAuthTag;

	/// <summary>
	/// -1 means unset and lets InitializeTransform choose the count.
	/// </summary>
	private int keyPasswordIterations;

	private bool spareFlag;

	private bool usePlatformAes;

	private int ivLength;

	private ByteBuffer4 additionalAuthData = new ByteBuffer4();

	private ByteBuffer4 authTag = new ByteBuffer4();

	private ByteBuffer4 additionalAuthDataText = new ByteBuffer4();

	private ByteBuffer4 authTagText = new ByteBuffer4();

	/// <summary>
	/// Key of the last GCM encryption, used to refuse reusing the same IV with it.
	/// </summary>
	private ByteBuffer4 lastGcmKey = new ByteBuffer4();

	private ILongIndexSink eventSink = null;

	/// <summary>
	/// Per-run close decisions made by OpenStreams, separate from the close-after settings the
	/// caller controls.
	/// </summary>
	private bool closeInput = false;

	private bool closeOutput = false;

	private ByteBuffer4 keyPasswordAlgorithm = new ByteBuffer4();

	private ByteBuffer4 keyPasswordSalt = new ByteBuffer4();
}
}
