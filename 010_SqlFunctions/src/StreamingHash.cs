/*
 * Computes a hash or HMAC over a byte array, a file named by a path, or a caller-supplied stream,
 * reporting status and progress to an optional listener. SelectAlgorithm creates the hasher object
 * for the algorithm number, or hands the number to HashProvider2 when platform hashing is on.
 * ComputeStreamHash opens the input, feeds it to ProcessBlock in 256 KiB chunks followed by a
 * final block, and closes the source in all cases. ProcessBlock moves the state field through its
 * unkeyed and keyed phases. GetHashValue then returns the result, encoded or raw as encodeOutput
 * requires.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SqlFunctions
{
    internal sealed class StreamingHash : CryptoSettingsBase
    {
        private int algorithm;

        protected internal ILongIndexWriter Listener = null;
        protected internal System.Security.Cryptography.HashAlgorithm Hasher;
        private System.Security.Cryptography.KeyedHashAlgorithm keyedHasher;
        /// <summary>
        /// Phase of the active hasher: 0 unkeyed and ready, 4 unkeyed and finished; 1 keyed with
        /// the key not yet applied, 2 keyed and in progress, 3 keyed and finished. GetHashSize also
        /// relies on it to tell which hasher is active.
        /// </summary>
        private int state;
        protected internal IStreamSource Source = null;
        private long totalLength;
        private long processedLength;
        private bool encodeOutput;
        private bool closeInputStream;
        private int sha3Version;
        /// <summary>
        /// Holds a file path; when it is non-empty and no Source is set, OpenSource reads that file
        /// instead of ByteData.
        /// </summary>
        protected internal ByteBuffer4 PendingData = new ByteBuffer4();
        private ByteBuffer4 result = new ByteBuffer4();
        protected internal ByteBuffer3 ByteData = new ByteBuffer3();
        private ByteBuffer4 hmacKey = new ByteBuffer4();
        private bool usePlatformHash = false;
        private HashProvider2 platformHasher = new HashProvider2();
        private bool closeSource = false;

        /// <summary>
        /// closeInputStream and sha3Version are set only here, after ResetHash, so Reinitialize
        /// leaves both settings as they were.
        /// </summary>
        public StreamingHash(object listener, object owner) : base(owner)
        {
            if (listener is ILongIndexWriter)
            {
                Listener = (ILongIndexWriter) listener;
            }

            ResetHash();
            closeInputStream = true;
            sha3Version = 1;
        }

        public void AppendBytes(byte[] data)
        {
            ByteData.SetContent(data);
        }

        public void AppendStringInput(string value)
        {
            PendingData.C(value);
        }

        /// <summary>
        /// A result whose length differs from GetHashSize()/8 is treated as already encoded; with a
        /// size of 256, that is any length other than 32. The buffer is rewritten in place, so
        /// repeated calls with the same encodeOutput return the same bytes. Converting an encoded
        /// result back goes through AppendHexString, which leaves the cleared buffer empty when the
        /// encoded text has odd length.
        /// </summary>
        public byte[] GetHashValue()
        {
            bool alreadyEncoded = this.result.y() != GetHashSize() / 8;
            if (encodeOutput || alreadyEncoded)
            {
                ByteBuffer4 copy = new ByteBuffer4();
                copy.J(this.result.n(), this.result.y());
                if (encodeOutput && !alreadyEncoded)
                {
                    this.result.q();
                    HashUtilities.AppendEncodedBytes(copy.n(), copy.y(), this.result);
                }
                else if (!encodeOutput && alreadyEncoded)
                {
                    this.result.q();
                    HashUtilities.AppendHexString(copy.o(), this.result);
                }
            }

            return this.result.n();
        }

        public void SetAlgorithm(int value)
        {
            algorithm = value;
            SelectAlgorithm();
        }

        public void SetHmacKey(byte[] key)
        {
            hmacKey.b(key);
        }

        /// <summary>
        /// Only sets encodeOutput, which GetHashValue reads to choose encoded or raw output;
        /// ResetHash sets it back to true.
        /// </summary>
        public void SetReusable(bool value)
        {
            encodeOutput = value;
        }

        /// <summary>
        /// The hasher consulted follows state: 0 and 4 select the unkeyed Hasher, any other value
        /// the keyed one.
        /// </summary>
        public int GetHashSize()
        {
            if (this.IsPlatformHash())
            {
                return platformHasher.GetHashSize();
            }

            if (state == 0 || state == 4)
            {
                return CipherFactory.G(Hasher);
            }

            return CipherFactory.G(keyedHasher);
        }

        public bool IsPlatformHash()
        {
            return usePlatformHash;
        }

        /// <summary>
        /// Reselects only on an actual change, because SelectAlgorithm may replace the hasher and
        /// reset state.
        /// </summary>
        public void SetUsePlatformHash(bool value)
        {
            bool changed = usePlatformHash != value;
            usePlatformHash = value;
            if (changed)
            {
                SelectAlgorithm();
            }
        }

        /// <summary>
        /// The result is cleared before the input opens, so a failed run leaves no earlier hash
        /// behind. The loop stops at the first read of zero or less, and the final ProcessBlock
        /// call finishes the digest with CryptoSettingsBase.L as its data. Only IOException is
        /// rewrapped as code 104; CryptoExceptions from ProcessBlock propagate unchanged.
        /// </summary>
        public void ComputeStreamHash()
        {
            byte[] buffer = new byte[262144];
            int read = 0;
            this.result.q();
            this.OpenSource();
            try
            {
                do
                {
                    read = Source.tX(buffer);
                    if (read > 0)
                    {
                        this.ProcessBlock(StringHelper.r(buffer, 0, read), false);
                    }

                    // Called even for the last zero-byte read, which UpdateProgress ignores.
                    UpdateProgress(read);
                } while (read > 0);

                this.ProcessBlock(CryptoSettingsBase.L, true);
            }
            catch (System.IO.IOException ex)
            {
                throw new CryptoException(104, "An I/O exception has occurred: " + CryptoException.W(ex));
            }
            finally
            {
                CloseSource();
            }
        }

        /// <summary>
        /// Outside platform mode, returns the result buffer, which is empty after a non-final block
        /// and holds the digest after a final one.
        /// </summary>
        public byte[] ProcessBlock(byte[] data, bool final)
        {
            // Every block goes to HashProvider2 and its return value is stored; only the final
            // block moves state to 4, and the keyed phases are not used here.
            if (this.IsPlatformHash())
            {
                this.result.b(platformHasher.ComputeHash(data, 0, data.Length, final));
                if (final)
                {
                    state = 4;
                }

                return this.result.n();
            }

            int length = data.Length;
            this.result.q();
            try
            {
                // A finished hasher (state 4 or 3) is reinitialized here, so a second
                // ComputeStreamHash starts a fresh digest rather than extending the last one.
                if (state == 4)
                {
                    Hasher.Initialize();
                    state = 0;
                }
                else if (state == 3)
                {
                    keyedHasher.Initialize();
                    state = 1;
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new CryptoException(ex);
            }

            // The HMAC key is applied once per digest, on the first block after selection or
            // reinitialization, moving state from 1 to 2; later blocks skip this step.
            if (state == 1)
            {
                try
                {
                    CipherFactory.r(keyedHasher, hmacKey.n());
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    throw new CryptoException(ex);
                }

                state = 2;
            }
            else if (state == 0)
            {
                // Algorithms 17 to 20 are the sha3 choices in SelectAlgorithm. The stored
                // SHA3Version is applied on every block while state is 0, because unkeyed state
                // stays 0 until the final block.
                if (algorithm >= 17 && algorithm <= 20)
                {
                    ((ExtendedHasher) Hasher).e(sha3Version);
                }
            }

            // A final block reads the digest and marks the hasher finished (3 keyed, 4 unkeyed),
            // which the next call detects above.
            if (final)
            {
                try
                {
                    if (state == 2)
                    {
                        keyedHasher.TransformFinalBlock(data, 0, length);
                        this.result.b(CipherFactory.e(keyedHasher));
                        state = 3;
                    }
                    else
                    {
                        Hasher.TransformFinalBlock(data, 0, length);
                        this.result.b(CipherFactory.e(Hasher));
                        state = 4;
                    }
                }
                catch (System.Exception ex)
                {
                    throw new CryptoException(0, CryptoException.W(ex));
                }
            }
            else
            {
                try
                {
                    if (state == 2)
                    {
                        // TransformBlock needs an output array; a fresh one of the same length
                        // receives a copy of the input and is then discarded.
                        keyedHasher.TransformBlock(data, 0, length, new byte[length], 0);
                    }
                    else
                    {
                        Hasher.TransformBlock(data, 0, length, new byte[length], 0);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new CryptoException(0, CryptoException.W(ex));
                }
            }

            return this.result.n();
        }

        public void Reinitialize()
        {
            ResetHash();
        }

        public void SetInputSource(IStreamSource source)
        {
            Source = source;
        }

        /// <summary>
        /// Assigning HashSize is not handled here; it passes through the chain to the base class.
        /// UseFIPSCompliantAPI reaches the base, and the hasher is reselected, only when the
        /// requested value differs from CryptoSettingsBase.Q, so the new hasher matches the mode.
        /// </summary>
        protected internal override string GetSetting(IniSetting setting)
        {
            if (setting.KeyMatches("HashSize") && setting.HasNoAssignment())
            {
                return string.Concat(GetHashSize());
            }

            if (setting.KeyMatches("SHA3Version"))
            {
                if (setting.HasNoAssignment())
                {
                    return string.Concat(sha3Version);
                }

                sha3Version = setting.GetInt();
            }
            else if (setting.KeyMatches("CloseInputStreamAfterProcessing"))
            {
                if (setting.HasNoAssignment())
                {
                    return string.Concat(closeInputStream);
                }

                closeInputStream = setting.GetBool();
            }
            else if (setting.KeyMatches("UseFIPSCompliantAPI"))
            {
                if (setting.HasNoAssignment())
                {
                    return base.GetSetting(setting);
                }

                if (CryptoSettingsBase.Q != setting.GetBool())
                {
                    base.GetSetting(setting);
                    SelectAlgorithm();
                }
            }
            else if (setting.KeyMatches("UsePlatformHash"))
            {
                if (setting.HasNoAssignment())
                {
                    return this.IsPlatformHash() ? "True" : "False";
                }

                SetUsePlatformHash(setting.GetBool());
            }
            else
            {
                return base.GetSetting(setting);
            }

            return "";
        }

        /// <summary>
        /// Restores sha256 (algorithm 2) and reinitializes both hasher objects, because a keyed
        /// hasher from an earlier selection is kept alongside the unkeyed one. Clears the key,
        /// inputs and result, closes the source under CloseSource's rule, and sets encodeOutput
        /// back to true. A CryptographicException here becomes error 101.
        /// </summary>
        protected internal void ResetHash()
        {
            algorithm = 2;
            try
            {
                SelectAlgorithm();
                if (Hasher != null)
                {
                    Hasher.Initialize();
                }

                if (keyedHasher != null)
                {
                    keyedHasher.Initialize();
                }
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                throw new CryptoException(101, "Initialization error");
            }

            hmacKey.q();
            ByteData.Reset();
            PendingData.q();
            this.result.q();
            CloseSource();
            totalLength = 0L;
            processedLength = 0L;
            state = 0;
            encodeOutput = true;
        }

        /// <summary>
        /// With platform hashing on, only HashProvider2 receives the algorithm; Hasher, keyedHasher
        /// and state stay untouched. Otherwise unkeyed choices set state 0 and HMAC choices set
        /// state 1. An unknown number sets state 0 and throws 101, as does a CryptographicException
        /// raised while creating the hasher.
        /// </summary>
        protected internal void SelectAlgorithm()
        {
            if (this.IsPlatformHash())
            {
                platformHasher.SetAlgorithm(algorithm);
                return;
            }

            try
            {
                switch (algorithm)
                {
                case 0:
                    Hasher = CipherFactory.C("sha1");
                    state = 0;
                    break;
                case 1:
                    Hasher = CipherFactory.C("sha224");
                    state = 0;
                    break;
                case 2:
                    Hasher = CipherFactory.C("sha256");
                    state = 0;
                    break;
                case 3:
                    Hasher = CipherFactory.C("sha384");
                    state = 0;
                    break;
                case 4:
                    Hasher = CipherFactory.C("sha512");
                    state = 0;
                    break;
                case 21:
                    Hasher = CipherFactory.C("SHA512/224");
                    state = 0;
                    break;
                case 22:
                    Hasher = CipherFactory.C("SHA512/256");
                    state = 0;
                    break;
                case 5:
                    Hasher = CipherFactory.C("md2");
                    state = 0;
                    break;
                case 6:
                    Hasher = CipherFactory.C("md4");
                    state = 0;
                    break;
                case 7:
                    Hasher = CipherFactory.C("md5");
                    state = 0;
                    break;
                case 8:
                    Hasher = CipherFactory.C("ripemd160");
                    state = 0;
                    break;
                case 9:
                    Hasher = CipherFactory.C("md5sha1");
                    state = 0;
                    break;
                case 10:
                    keyedHasher = CipherFactory.l("hmacmd5");
                    state = 1;
                    break;
                case 16:
                    keyedHasher = CipherFactory.l("hmacripemd160");
                    state = 1;
                    break;
                case 11:
                    keyedHasher = CipherFactory.l("hmacsha1");
                    state = 1;
                    break;
                case 13:
                    keyedHasher = CipherFactory.l("hmacsha256");
                    state = 1;
                    break;
                case 14:
                    keyedHasher = CipherFactory.l("hmacsha384");
                    state = 1;
                    break;
                case 15:
                    keyedHasher = CipherFactory.l("hmacsha512");
                    state = 1;
                    break;
                case 12:
                    keyedHasher = CipherFactory.l("hmacsha224");
                    state = 1;
                    break;
                case 17:
                    Hasher = CipherFactory.C("sha3_224");
                    state = 0;
                    break;
                case 18:
                    Hasher = CipherFactory.C("sha3_256");
                    state = 0;
                    break;
                case 19:
                    Hasher = CipherFactory.C("sha3_384");
                    state = 0;
                    break;
                case 20:
                    Hasher = CipherFactory.C("sha3_512");
                    state = 0;
                    break;
                default:
                    state = 0;
                    throw new CryptoException(101, "Unsupported algorithm");
                }
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                throw new CryptoException(101, "Unsupported algorithm");
            }
        }

        /// <summary>
        /// Input priority: an explicitly set Source, else the path in PendingData, else the bytes
        /// in ByteData. Sources created here are closed afterwards, while a caller's source is
        /// closed only if CloseInputStreamAfterProcessing is true. A length that cannot be read
        /// becomes -1, which turns off percentage reporting.
        /// </summary>
        private void OpenSource()
        {
            totalLength = processedLength = 0L;
            closeSource = false;
            bool fromFile = false;
            if (Source == null)
            {
                closeSource = true;
                if (PendingData.y() > 0)
                {
                    fromFile = true;
                    try
                    {
                        Source = new FileInput(PendingData.o());
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        throw new CryptoException(305, "An I/O exception has occurred: " + CryptoException.W(ex));
                    }
                }
                else
                {
                    Source = new ByteArrayStream(ByteData.GetBytes());
                }
            }
            else
            {
                closeSource = closeInputStream;
            }

            try
            {
                if (fromFile)
                {
                    totalLength = HashUtilities.ParseLength(PendingData.o());
                }
                else
                {
                    totalLength = Source.jB();
                }
            }
            catch (System.IO.IOException)
            {
                totalLength = -1L;
            }
        }

        /// <summary>
        /// Source is set to null in finally even when closing fails, so a caller-supplied source
        /// must be set again before each ComputeStreamHash. An IOException on close becomes error
        /// 304.
        /// </summary>
        private void CloseSource()
        {
            try
            {
                try
                {
                    if (closeSource && Source != null)
                    {
                        Source.ji();
                    }
                }
                catch (System.IO.IOException)
                {
                    throw new CryptoException(304, "Error writing data.");
                }
            }
            finally
            {
                Source = null;
            }
        }

        /// <summary>
        /// Non-positive counts change nothing. Percent is -1 when the total is unknown or zero;
        /// otherwise it is the integer share, capped at 100. For example, 150 of 600 bytes gives
        /// 15000 / 600 = 25.
        /// </summary>
        public void UpdateProgress(long count)
        {
            if (count > 0L)
            {
                processedLength += count;
                int percent = -1;
                if (totalLength > 0L)
                {
                    percent = (int) (processedLength * 100L / totalLength);
                    if (percent > 100)
                    {
                        percent = 100;
                    }
                }

                NotifyProgress(processedLength, percent);
            }
        }

        /// <summary>
        /// Status messages are dropped when no ILongIndexWriter listener was supplied.
        /// </summary>
        public override void ReportMessage(int code, string message)
        {
            if (Listener != null)
            {
                Listener.RaiseStatus(code, message);
            }
        }

        public void NotifyProgress(long bytesProcessed, int percent)
        {
            if (Listener != null)
            {
                Listener.RaiseProgress(bytesProcessed, percent);
            }
        }
    }
}
