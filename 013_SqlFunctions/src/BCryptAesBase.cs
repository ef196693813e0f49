/*
 * Wraps the Windows CNG AES provider (bcrypt.dll) as AEAD cipher objects, and also holds an
 * odd-only prime sieve that searches for probable primes. BCryptAesBase opens the AES provider
 * when it is constructed, and AesGcmAlgorithm2 then sets that handle to GCM. SetKey imports the
 * key bytes as a native key handle. NewEncryptor and NewDecryptor wrap a CipherTransform, which
 * copies the IV, associated data and tag into unmanaged memory and calls BCryptEncrypt or
 * BCryptDecrypt through BCryptNative. The key must be set before any transform runs, and Dispose
 * destroys the key before closing the provider. AesCbcAlgorithm is separate and hands CBC work to
 * CngAesTransform.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// Bit sieve over odd numbers, in which bit k stands for the odd value 2k+1 (or, for a
    /// per-start sieve, the offset 2k+1 from the start). A set bit means the number is known to be
    /// composite. FindPrime tries only the clear bits.
    /// </summary>
    internal sealed class PrimeSieve
    {
        /// <summary>
        /// Packed bit table with 64 bits per long. It has WordIndex(size - 1) + 1 words, so every
        /// index below size has a bit.
        /// </summary>
        private long[] bits;

        /// <summary>
        /// Number of bit positions in use. This is the limit used when scanning and marking.
        /// </summary>
        private int size;

        /// <summary>
        /// Builds the shared small-prime table with a sieve of Eratosthenes over odd numbers up to
        /// 2 * 9599 + 1. After it runs, a clear bit k means 2k+1 is prime.
        /// </summary>
        private PrimeSieve()
        {
            this.size = 9600;
            // 9600 bits need 150 longs. The highest index, 9599, falls in word 149.
            this.bits = new long[PrimeSieve.WordIndex(this.size - 1) + 1];
            // Bit 0 stands for 1, which is not prime. It is marked so that NextClear starts at 3.
            this.Set(0);
            int num = 1;
            int num2 = 3;
            bool flag;
            do
            {
                // For the prime p = num2 at index num, index num + p stands for 3p. Stepping p
                // indices adds 2p to the value, so only odd multiples are marked. For p = 3,
                // indices 4, 7, 10 are marked, which stand for 9, 15, 21.
                this.MarkMultiples(this.size, num + num2, num2);
                // The next clear index past the current prime is the next prime. For example,
                // index 2 gives 5.
                num = this.NextClear(this.size, num + 1);
                num2 = 2 * num + 1;
                // The loop stops when NextClear finds nothing (-1) or the next prime reaches the
                // table size.
                flag = num > 0 && num2 < this.size;
            }
            while (flag);
        }

        /// <summary>
        /// Builds a sieve of n bits for odd offsets from start. For each small odd prime i, it
        /// marks the bit positions whose offsets are multiples-of-i positions as worked out from
        /// start. FindPrime then tests only what survives.
        /// </summary>
        internal PrimeSieve(FactorFormatter start, int n)
        {
            this.bits = new long[PrimeSieve.WordIndex(n - 1) + 1];
            this.size = n;
            int num = 0;
            // Index 0 of SmallPrimes is set, so the first clear index is 1 and the first prime
            // used is i = 3.
            int num2 = PrimeSieve.SmallPrimes.NextClear(PrimeSieve.SmallPrimes.size, num);
            int i = num2 * 2 + 1;
            Quantity value = new Quantity();
            Quantity quotient = new Quantity();
            bool flag;
            do
            {
                value.m(start.dgv);
                value.y(i, quotient);
                // num is built from value after the m and y calls. It is then turned into i minus
                // that word.
                num = value.G[value.C];
                num = i - num;
                // Bit k stands for the odd offset 2k+1, so only odd offsets can be marked. An even
                // difference has i added to make it odd, because i is odd. For example, with i =
                // 5, a difference of 4 becomes 9.
                flag = num % 2 != 0;
                if (!flag)
                {
                    num = num + i;
                }
                // (num - 1) / 2 turns the odd offset into its bit index, so offset 9 becomes bit
                // 4. A step of i bits is a step of 2i in offset, which covers every odd multiple
                // position of i from there on.
                this.MarkMultiples(n, (num - 1) / 2, i);
                num2 = PrimeSieve.SmallPrimes.NextClear(PrimeSieve.SmallPrimes.size, num2 + 1);
                i = num2 * 2 + 1;
                // The loop ends once NextClear returns -1, which means all small primes in the
                // table have been used.
                flag = num2 > 0;
            }
            while (flag);
        }

        /// <summary>
        /// Word that holds a bit index. It pairs with BitMask, which picks bit index &amp; 63
        /// inside that 64-bit word.
        /// </summary>
        private static int WordIndex(int index) => CryptoUtil.ShiftRightUnsigned32(index, 6);

        /// <summary>
        /// Only the low 6 bits of index choose the bit. For example, index 70 is bit 6 of word 1.
        /// </summary>
        private static long BitMask(int index) => 1L << (index & 0x3f);

        private bool IsSet(int index)
        {
            int num = PrimeSieve.WordIndex(index);
            bool result = (this.bits[num] & PrimeSieve.BitMask(index)) != 0L;
            return result;
        }

        private void Set(int index)
        {
            int num = PrimeSieve.WordIndex(index);
            this.bits[num] |= PrimeSieve.BitMask(index);
        }

        /// <summary>
        /// Returns the first index at or after start whose bit is clear. It returns -1 when start
        /// is already at limit or when the scan reaches limit - 1 without finding one.
        /// </summary>
        private int NextClear(int limit, int start)
        {
            int result;
            bool flag = start >= limit;
            if (flag)
            {
                result = -1;
            }
            else
            {
                int i = start;
                while (true)
                {
                    flag = this.IsSet(i);
                    if (!flag)
                    {
                        break;
                    }
                    i++;
                    flag = (i >= limit - 1);
                    if (!flag)
                    {
                        continue;
                    }
                    result = -1;
                    return result;
                }
                result = i;
            }
            return result;
        }

        /// <summary>
        /// Sets every step-th bit from start up to, but not including, limit. If start is already
        /// at or past limit, nothing is marked.
        /// </summary>
        private void MarkMultiples(int limit, int start, int step)
        {
            while (start < limit)
            {
                this.Set(start);
                start += step;
            }
        }

        internal FactorFormatter FindPrime(FactorFormatter start, int certainty, Random random)
        {
            int num = 1;
            int i = 0;
            do
            {
                // The word is inverted so that a 1 bit marks a clear, unsieved position. The word
                // is then shifted right once per bit.
                long num2 = ~this.bits[i];
                int j = 0;
                while (j < 64)
                {
                    // A flag of true here means the low bit is 0, so the position was sieved out
                    // and is skipped.
                    bool flag = (num2 & 1L) != 1L;
                    if (!flag)
                    {
                        // The candidate is formed from start and the current odd offset num
                        // through V and O.
                        FactorFormatter candidate = start.V(FactorFormatter.O((long)num));
                        flag = !candidate.I(certainty, random);
                        if (!flag)
                        {
                            return candidate;
                        }
                    }
                    num2 >>= 1;
                    // num advances by 2 for every bit, sieved or not, so it stays equal to 2k+1
                    // for bit k. The first bit tests offset 1, the second offset 3, and so on.
                    num += 2;
                    j++;
                }
                i++;
            }
            while (i < this.bits.Length);
            return null;
        }

        /// <summary>
        /// Built once, when the class is first used, and shared by every per-start sieve.
        /// </summary>
        private static readonly PrimeSieve SmallPrimes = new PrimeSieve();
    }

    /// <summary>
    /// P/Invoke entry points into bcrypt.dll, plus the property names, blob types and header values
    /// used to configure the AES provider and import keys.
    /// </summary>
    internal sealed class BCryptNative
    {
        /// <summary>
        /// Encrypts one buffer with BCryptEncrypt using the given authenticated-mode info and
        /// chaining buffer. The output array is as long as the input, or empty for null input. Any
        /// nonzero status throws TlsException.
        /// </summary>
        internal static byte[] EncryptBytes(IntPtr keyHandle, byte[] input, byte[] iv, ref BCryptNative.AuthenticatedCipherModeInfo info)
        {
            byte[] array = new byte[((input != null) ? input.Length : 0)];
            int num = 0;
            int num2 = BCryptNative.Encrypt(keyHandle, input, (input != null) ? input.Length : 0, ref info, iv, (iv != null) ? iv.Length : 0, array, array.Length, out num, 0);
            bool flag = num2 != 0;
            if (flag)
            {
                throw new TlsException("Encrypt error:" + num2);
            }
            // BCrypt reports how many bytes it wrote. If that differs from the buffer size, the
            // result is cut to that count, so callers never see trailing zero bytes.
            flag = (num != array.Length);
            if (flag)
            {
                byte[] array2 = new byte[num];
                Buffer.BlockCopy(array, 0, array2, 0, array2.Length);
                array = array2;
            }
            return array;
        }

        /// <summary>
        /// Mirror of EncryptBytes for BCryptDecrypt. When a tag check fails, the nonzero status
        /// surfaces here as TlsException code 2001.
        /// </summary>
        internal static byte[] DecryptBytes(IntPtr keyHandle, byte[] input, byte[] iv, ref BCryptNative.AuthenticatedCipherModeInfo info)
        {
            byte[] array = new byte[((input != null) ? input.Length : 0)];
            int num = 0;
            int num2 = BCryptNative.Decrypt(keyHandle, input, (input != null) ? input.Length : 0, ref info, iv, (iv != null) ? iv.Length : 0, array, array.Length, out num, 0);
            bool flag = num2 != 0;
            if (flag)
            {
                throw new TlsException(2001, "Can not decrypt. error code:" + num2);
            }
            flag = (num != array.Length);
            if (flag)
            {
                byte[] array2 = new byte[num];
                Buffer.BlockCopy(array, 0, array2, 0, array2.Length);
                array = array2;
            }
            return array;
        }

        /// <summary>
        /// Uses the usual two-call pattern. The first call, with a null buffer, only reports the
        /// size into num. The second fills a buffer of that size. Either nonzero status throws.
        /// </summary>
        public static byte[] GetPropertyBytes(IntPtr handle, string property)
        {
            int num = 0;
            uint num2 = BCryptNative.GetProperty(handle, property, null, 0, ref num, 0U);
            if (num2 != 0U)
            {
                throw new TlsException(string.Format("Can not get size, ret_code code:{0}", num2));
            }
            byte[] array = new byte[num];
            num2 = BCryptNative.GetProperty(handle, property, array, array.Length, ref num, 0U);
            if (num2 != 0U)
            {
                throw new TlsException(string.Format("Can not get property:{0}, ret_code code:{1}", property, num2));
            }
            return array;
        }

        /// <summary>
        /// Returns the raw status without checking it. A null value throws before the native call
        /// because value.Length is read.
        /// </summary>
        public static int SetPropertyValue(IntPtr handle, string property, byte[] value, int flags)
        {
            return BCryptNative.SetProperty(handle, property, value, value.Length, flags);
        }

        /// <summary>
        /// Checked form of SetPropertyValue with flags 0. It throws TlsException on any nonzero
        /// status.
        /// </summary>
        public static void SetPropertyOrThrow(IntPtr handle, string property, byte[] value)
        {
            int num = BCryptNative.SetPropertyValue(handle, property, value, 0);
            if (num != 0)
            {
                throw new TlsException("Cannot set property:" + property);
            }
        }

        [DllImport("bcrypt.dll", EntryPoint = "BCryptOpenAlgorithmProvider", CharSet = CharSet.Unicode)]
        public static extern int OpenAlgorithmProvider(out IntPtr p, string pszAlgId, string pszImplementation, int dwFlags);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptSetProperty")]
        public static extern int SetProperty(IntPtr hObject, [MarshalAs(UnmanagedType.LPWStr)] string pszProperty, [MarshalAs(UnmanagedType.LPArray)] [In] byte[] pbInput, int cbInput, int dwFlags);

        /// <summary>
        /// This overload marshals the AuthenticatedCipherModeInfo by reference, so values that
        /// BCrypt writes into the struct (such as updated flags or lengths) come back to the
        /// caller's field.
        /// </summary>
        [DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
        public static extern int Encrypt(IntPtr hKey, [MarshalAs(UnmanagedType.LPArray)] [In] byte[] pbInput, int cbInput, ref BCryptNative.AuthenticatedCipherModeInfo pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] [In] [Out] byte[] pbIV, int cbIV, [MarshalAs(UnmanagedType.LPArray)] [Out] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
        public static extern int Decrypt(IntPtr hKey, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, ref BCryptNative.AuthenticatedCipherModeInfo pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] [In] [Out] byte[] pbIV, int cbIV, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

        /// <summary>
        /// This overload takes the padding info as a raw pointer, so IntPtr.Zero can be passed when
        /// no mode info is needed.
        /// </summary>
        [DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
        public static extern int Encrypt(IntPtr hKey, [MarshalAs(UnmanagedType.LPArray)] [In] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] [In] [Out] byte[] pbIV, int cbIV, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
        public static extern int Decrypt(IntPtr hKey, [MarshalAs(UnmanagedType.LPArray)] [In] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] [In] [Out] byte[] pbIV, int cbIV, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptCloseAlgorithmProvider")]
        public static extern int CloseAlgorithmProvider(IntPtr hAlgorithm, int dwFlags);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDestroyKey")]
        public static extern int DestroyKey(IntPtr hKey);

        /// <summary>
        /// pbKeyObject is caller-owned memory. It must stay allocated until the returned key handle
        /// is destroyed.
        /// </summary>
        [DllImport("bcrypt.dll", EntryPoint = "BCryptImportKey")]
        public static extern uint ImportKey(IntPtr hAlg, IntPtr hImportKey, [MarshalAs(UnmanagedType.LPWStr)] string pszBlobType, out IntPtr phKey, IntPtr pbKeyObject, int cbKeyObject, byte[] pbInput, int cbInput, uint dwFlags);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptGetProperty")]
        public static extern uint GetProperty(IntPtr hObject, [MarshalAs(UnmanagedType.LPWStr)] string pszProperty, byte[] pbOutput, int cbOutput, ref int pcbResult, uint dwFlags);

        /// <summary>
        /// Version value written into AuthenticatedCipherModeInfo.InfoVersion. It matches the CNG
        /// authenticated-cipher-mode-info version 1.
        /// </summary>
        public static int InfoVersion = 1;

        public static string CbcChainingMode = "ChainingModeCBC";

        public static string CcmChainingMode = "ChainingModeCCM";

        public static string CfbChainingMode = "ChainingModeCFB";

        public static string EcbChainingMode = "ChainingModeECB";

        public static string GcmChainingMode = "ChainingModeGCM";

        public static string AuthTagLengthProperty = "AuthTagLength";

        public static string BlockLengthProperty = "BlockLength";

        public static string ChainingModeProperty = "ChainingMode";

        public static string InitVectorProperty = "IV";

        public static string KeyLengthProperty = "KeyLength";

        public static string ObjectLengthProperty = "ObjectLength";

        public static string MessageBlockLengthProperty = "MessageBlockLength";

        public static byte[] Rsa1Magic = new byte[]
        {
            82,
            83,
            65,
            49
        };

        public static byte[] Rsa2Magic = new byte[]
        {
            82,
            83,
            65,
            50
        };

        public static byte[] KeyDataBlobMagic = new byte[]
        {
            75,
            68,
            66,
            77
        };

        public static string KeyDataBlobType = "KeyDataBlob";

        public static string RsaFullPrivateBlobType = "RSAFULLPRIVATEBLOB";

        public static string RsaPrivateBlobType = "RSAPRIVATEBLOB";

        public static string RsaPublicBlobType = "RSAPUBLICBLOB";

        /// <summary>
        /// Managed mirror of CNG's BCRYPT_AUTHENTICATED_CIPHER_MODE_INFO. The field order below
        /// must stay as it is, because the struct is passed by reference to BCryptEncrypt and
        /// BCryptDecrypt. It owns unmanaged copies of the nonce, associated data, tag and MAC
        /// context, so Dispose must be called on the stored field, not on a copy, or the copy's
        /// pointers are freed while the field still uses them.
        /// </summary>
        public struct AuthenticatedCipherModeInfo : IDisposable
        {
            public AuthenticatedCipherModeInfo(byte[] nonce, byte[] authData, byte[] tag)
            {
                // Zeroing first leaves each pointer for a null argument at IntPtr.Zero. Dispose
                // relies on this to know what to free.
                this = default(BCryptNative.AuthenticatedCipherModeInfo);
                this.InfoVersion = BCryptNative.InfoVersion;
                // BCrypt checks cbSize, so the size is taken from the marshalled layout rather
                // than hard-coded.
                this.StructSize = Marshal.SizeOf(typeof(BCryptNative.AuthenticatedCipherModeInfo));
                bool flag = nonce != null;
                if (flag)
                {
                    this.NonceLength = nonce.Length;
                    this.Nonce = Marshal.AllocHGlobal(this.NonceLength);
                    Marshal.Copy(nonce, 0, this.Nonce, this.NonceLength);
                }
                flag = (authData != null);
                if (flag)
                {
                    this.AuthDataLength = authData.Length;
                    this.AuthData = Marshal.AllocHGlobal(this.AuthDataLength);
                    Marshal.Copy(authData, 0, this.AuthData, this.AuthDataLength);
                }
                flag = (tag != null);
                if (flag)
                {
                    this.TagLength = tag.Length;
                    this.Tag = Marshal.AllocHGlobal(this.TagLength);
                    Marshal.Copy(tag, 0, this.Tag, this.TagLength);
                    // A MAC context buffer as long as the tag is allocated alongside it for
                    // BCrypt's chained calls. AllocHGlobal does not zero it.
                    this.MacContextLength = tag.Length;
                    this.MacContext = Marshal.AllocHGlobal(this.MacContextLength);
                }
            }

            /// <summary>
            /// Frees any earlier tag buffer before copying the new one in. With a null tag, Tag is
            /// left at IntPtr.Zero while TagLength keeps its old value.
            /// </summary>
            public void SetTag(byte[] tag)
            {
                bool flag = this.Tag != IntPtr.Zero;
                if (flag)
                {
                    Marshal.FreeHGlobal(this.Tag);
                    this.Tag = IntPtr.Zero;
                }
                flag = (tag != null);
                if (flag)
                {
                    this.TagLength = tag.Length;
                    this.Tag = Marshal.AllocHGlobal(this.TagLength);
                    Marshal.Copy(tag, 0, this.Tag, this.TagLength);
                }
            }

            /// <summary>
            /// Frees each buffer that is still set and resets its pointer. A second Dispose, or
            /// Dispose on a default instance, is therefore a no-op.
            /// </summary>
            public void Dispose()
            {
                bool flag = this.Nonce != IntPtr.Zero;
                if (flag)
                {
                    Marshal.FreeHGlobal(this.Nonce);
                    this.Nonce = IntPtr.Zero;
                }
                flag = (this.Tag != IntPtr.Zero);
                if (flag)
                {
                    Marshal.FreeHGlobal(this.Tag);
                    this.Tag = IntPtr.Zero;
                }
                flag = (this.AuthData != IntPtr.Zero);
                if (flag)
                {
                    Marshal.FreeHGlobal(this.AuthData);
                    this.AuthData = IntPtr.Zero;
                }
                flag = (this.MacContext != IntPtr.Zero);
                if (flag)
                {
                    Marshal.FreeHGlobal(this.MacContext);
                    this.MacContext = IntPtr.Zero;
                }
            }

            public int StructSize;

            public int InfoVersion;

            public IntPtr Nonce;

            public int NonceLength;

            public IntPtr AuthData;

            public int AuthDataLength;

            public IntPtr Tag;

            public int TagLength;

            public IntPtr MacContext;

            public int MacContextLength;

            public int AadLength;

            public long DataLength;

            public int Flags;
        }
    }

    /// <summary>
    /// Base for CNG-backed AES AEAD algorithms. It owns the provider handle, the imported key
    /// handle and the key object memory, and it builds CipherTransform-based encryptors and
    /// decryptors from its current IV, associated data and tag.
    /// </summary>
    internal abstract class BCryptAesBase : AeadAlgorithm
    {
        public bool GetStreamingMode()
        {
            bool result = this.streaming;
            return result;
        }

        public void SetStreamingMode(bool value)
        {
            this.streaming = value;
        }

        /// <summary>
        /// Opened in the constructor. Subclasses use it to set properties such as the chaining
        /// mode.
        /// </summary>
        protected IntPtr algorithmHandle = IntPtr.Zero;

        /// <summary>
        /// Native key from ImportKey. CipherTransform reads it directly for every encrypt or
        /// decrypt call.
        /// </summary>
        private IntPtr keyHandle = IntPtr.Zero;

        /// <summary>
        /// Unmanaged memory that backs keyHandle. It is sized from the provider's ObjectLength
        /// property.
        /// </summary>
        private IntPtr keyObject = IntPtr.Zero;

        /// <summary>
        /// Read by IsNotGcmMode and by the tag-length check in TransformFinalBlock. Nothing in this
        /// class assigns it after initialization.
        /// </summary>
        private string chainingMode = BCryptNative.GcmChainingMode;

        private bool streaming = false;

        /// <summary>
        /// Sets 128-bit blocks and 128–256-bit keys in steps of 64, and defaults the tag size to 96
        /// bits. It then opens the AES provider. Failure to open throws TlsException.
        /// </summary>
        public BCryptAesBase()
        {
            KeySizes[] array = new KeySizes[1];
            array[0] = new KeySizes(128, 128, 0);
            this.LegalBlockSizesValue = array;
            array = new KeySizes[1];
            // Allowed key sizes: 128, 192 and 256 bits.
            array[0] = new KeySizes(128, 256, 64);
            this.LegalKeySizesValue = array;
            array = new KeySizes[1];
            array[0] = new KeySizes(96, 128, 8);
            this.legalKeySizes = array;
            this.BlockSizeValue = 128;
            this.KeySizeValue = 128;
            this.FeedbackSizeValue = 128;
            // Any CryptographicException from SetTagSize is swallowed, so construction goes on
            // with whatever tag size the base already holds.
            try
            {
                this.SetTagSize(96);
            }
            catch (CryptographicException)
            {
            }
            int num = BCryptNative.OpenAlgorithmProvider(out this.algorithmHandle, "AES", BCryptAesBase.ProviderName, 0);
            if (num != 0)
            {
                throw new TlsException("Cannot open AES algorithm provider.");
            }
        }

        /// <summary>
        /// Returns true whenever chainingMode is anything other than the CCM string. With the GCM
        /// default this is true, so CipherTransform sets the chain flag when it is not streaming,
        /// and TransformBlock does real work.
        /// </summary>
        [SpecialName]
        public bool IsNotGcmMode()
        {
            bool result = this.chainingMode != BCryptNative.CcmChainingMode;
            return result;
        }

        /// <summary>
        /// The arguments are not used. The transform takes the IV, associated data and tag from
        /// this instance, so these must be set on it first.
        /// </summary>
        public override IAeadTransform NewEncryptor(byte[] key, byte[] iv, byte[] associatedData)
        {
            return new BCryptAesBase.BCryptEncryptor(this);
        }

        public override IAeadTransform NewDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag)
        {
            return new BCryptAesBase.BCryptDecryptor(this);
        }

        /// <summary>
        /// KeySizeValue is in bits. The default of 128 gives 16 random bytes, which SetKey then
        /// imports.
        /// </summary>
        public override void GenerateKey()
        {
            this.SetKey(CryptoUtil.GenerateRandomBytes(this.KeySizeValue / 8));
        }

        /// <summary>
        /// The base stores the key first because ImportKey reads this.Key to build the blob.
        /// </summary>
        public override void SetKey(byte[] key)
        {
            base.SetKey(key);
            this.ImportKey();
        }

        /// <summary>
        /// Destroys the key handle before freeing its key object memory, because CNG uses that
        /// memory for as long as the key exists.
        /// </summary>
        private void ReleaseKey()
        {
            bool flag = (this.keyHandle != IntPtr.Zero);
            if (flag)
            {
                BCryptNative.DestroyKey(this.keyHandle);
                this.keyHandle = IntPtr.Zero;
            }
            flag = this.keyObject != IntPtr.Zero;
            if (flag)
            {
                Marshal.FreeHGlobal(this.keyObject);
                this.keyObject = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The key is released before the provider is closed, since the key was created from that
        /// provider handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.ReleaseKey();
            if (this.algorithmHandle != IntPtr.Zero)
            {
                BCryptNative.CloseAlgorithmProvider(this.algorithmHandle, 0);
                this.algorithmHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Turns this.Key into a native key by importing a key-data blob. Any earlier key is
        /// replaced.
        /// </summary>
        private void ImportKey()
        {
            // ObjectLength is a 4-byte value giving how much memory the key object needs. It is
            // read from offset 0.
            byte[] array = BCryptNative.GetPropertyBytes(this.algorithmHandle, BCryptNative.ObjectLengthProperty);
            int num = BitConverter.ToInt32(array, 0);
            // Frees the previous key and its object memory so that repeated SetKey calls do not
            // leak them.
            this.ReleaseKey();
            this.keyObject = Marshal.AllocHGlobal(num);
            int num2 = 4;
            int num3 = 4;
            // The blob is the magic, a 4-byte version, a 4-byte key length, and then the key
            // bytes. For a 16-byte key that is 4 + 4 + 4 + 16 = 28 bytes. num4 tracks the write
            // offset.
            byte[] array2 = new byte[BCryptNative.KeyDataBlobMagic.Length + num2 + num3 + this.Key.Length];
            int num4 = 0;
            LockSignal.g(BCryptNative.KeyDataBlobMagic, 0, array2, num4, BCryptNative.KeyDataBlobMagic.Length);
            num4 += BCryptNative.KeyDataBlobMagic.Length;
            // Only the first byte of the version field is written. The other three stay zero from
            // the new array, so the field reads as version 1.
            array2[num4] = 1;
            num4 += num2;
            // Uses BitConverter, so the length is written in the machine's byte order.
            byte[] bytes = BitConverter.GetBytes(this.Key.Length);
            LockSignal.g(bytes, 0, array2, num4, num3);
            num4 += num3;
            LockSignal.g(this.Key, 0, array2, num4, this.Key.Length);
            // On success, keyHandle is set through the out parameter and keyObject now belongs to
            // that key. A nonzero status throws.
            uint num5 = BCryptNative.ImportKey(this.algorithmHandle, IntPtr.Zero, BCryptNative.KeyDataBlobType, out this.keyHandle, this.keyObject, num, array2, array2.Length, 0U);
            if (num5 != 0U)
            {
                throw new TlsException(string.Format("Can not import key, status code:{0}", num5));
            }
        }

        internal static int FlagNone = 0;

        /// <summary>
        /// Goes into the dwFlags of the authenticated cipher mode info. Value 1 asks BCrypt to
        /// chain this call with later ones. TransformFinalBlock clears it so that the last call
        /// completes the tag.
        /// </summary>
        internal static int FlagBufferTail = 1;

        internal static int FlagReserved = 2;

        /// <summary>
        /// CNG's primitive provider name, passed when the AES algorithm is opened.
        /// </summary>
        public static string ProviderName = "Microsoft Primitive Provider";

        /// <summary>
        /// One encrypt or decrypt operation over the owner's key. It keeps the mode info, a
        /// chaining buffer and any leftover bytes that are shorter than a block between calls. It
        /// is finished by TransformFinalBlock and restarted by Reset.
        /// </summary>
        private sealed class CipherTransform : IAeadTransform, ICryptoTransform, IDisposable
        {
            public void SetStreaming(bool value)
            {
                this.streaming = value;
            }

            /// <summary>
            /// An encrypting transform starts with an empty tag, which Initialize turns into a
            /// zeroed buffer for BCrypt to fill. A decrypting transform carries the owner's
            /// expected tag.
            /// </summary>
            public CipherTransform(BCryptAesBase owner, bool encrypting)
            {
                this.owner = owner;
                this.encrypting = encrypting;
                if (encrypting)
                {
                    this.Initialize(owner.IV, owner.GetAssociatedData(), SynchronizedComponent.EmptyBytes, owner.GetTagSize());
                }
                else
                {
                    this.Initialize(owner.IV, owner.GetAssociatedData(), owner.GetTag(), owner.GetTagSize());
                }
            }

            /// <summary>
            /// Rebuilds the unmanaged mode info for a new operation. If any step throws, the
            /// transform is disposed before the exception propagates.
            /// </summary>
            private void Initialize(byte[] iv, byte[] associatedData, byte[] tag, int tagSize)
            {
                try
                {
                    // The AuthTagLength property is a structure of three 4-byte values. Bytes 4 to
                    // 7 are the maximum tag length, which sizes both the chain buffer and a
                    // default tag. For AES-GCM that maximum is 16.
                    byte[] array = BCryptNative.GetPropertyBytes(this.owner.algorithmHandle, BCryptNative.AuthTagLengthProperty);
                    byte[] value = new byte[]
                    {
                        array[4],
                        array[5],
                        array[6],
                        array[7]
                    };
                    int num = BitConverter.ToInt32(value, 0);
                    // Passed as pbIV on every call. BCrypt keeps its running state here between
                    // chained calls.
                    this.chainBuffer = new byte[num];
                    bool flag = tag == null || tag.Length == 0;
                    if (flag)
                    {
                        // With no tag supplied, a zero-filled buffer of the maximum tag length is
                        // used. On encryption BCrypt writes the computed tag into it.
                        tag = new byte[num];
                    }
                    // Frees the buffers from any earlier Initialize before they are replaced. On
                    // the first call modeInfo is still default, so nothing is freed.
                    this.modeInfo.Dispose();
                    this.modeInfo = new BCryptNative.AuthenticatedCipherModeInfo(iv, associatedData, tag);
                    // In the constructor, streaming is still false when this runs, so the chain
                    // flag depends only on IsNotGcmMode until Reset calls Initialize again.
                    flag = this.owner.IsNotGcmMode();
                    if (flag)
                    {
                        flag = !this.streaming;
                        if (flag)
                        {
                            this.modeInfo.Flags |= BCryptAesBase.FlagBufferTail;
                        }
                    }
                }
                catch
                {
                    this.Dispose();
                    throw;
                }
            }

            /// <summary>
            /// Copies the current unmanaged tag out. After an encrypting TransformFinalBlock, this
            /// is the tag that BCrypt computed.
            /// </summary>
            public byte[] GetTag()
            {
                byte[] array = new byte[this.modeInfo.TagLength];
                Marshal.Copy(this.modeInfo.Tag, array, 0, this.modeInfo.TagLength);
                return array;
            }

            public void SetTag(byte[] tag)
            {
                this.modeInfo.SetTag(tag);
            }

            /// <summary>
            /// Returns false because each transform holds the state of one operation and is
            /// finished by TransformFinalBlock.
            /// </summary>
            public bool CanReuseTransform
            {
                get
                {
                    bool result = false;
                    return result;
                }
            }

            public bool CanTransformMultipleBlocks
            {
                get
                {
                    bool result = true;
                    return result;
                }
            }

            public int InputBlockSize
            {
                get
                {
                    int blockSize = this.owner.BlockSize;
                    return blockSize;
                }
            }

            public int OutputBlockSize
            {
                get
                {
                    int blockSize = this.owner.BlockSize;
                    return blockSize;
                }
            }

            /// <summary>
            /// Returns 0 and leaves outputBuffer untouched when IsNotGcmMode is false. Otherwise it
            /// returns the number of bytes produced, which can be fewer than inputCount when a
            /// partial block is held back.
            /// </summary>
            public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            {
                bool flag = this.owner.IsNotGcmMode();
                int result;
                if (flag)
                {
                    byte[] array = this.ProcessBlocks(inputBuffer, inputOffset, inputCount);
                    Array.Copy(array, 0, outputBuffer, outputOffset, array.Length);
                    result = array.Length;
                }
                else
                {
                    result = 0;
                }
                return result;
            }

            /// <summary>
            /// Only the first call does work. Later calls return an empty array until Reset clears
            /// finalized.
            /// </summary>
            public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                bool flag = this.finalized;
                byte[] result;
                if (flag)
                {
                    result = SynchronizedComponent.EmptyBytes;
                }
                else
                {
                    this.finalized = true;
                    flag = this.encrypting;
                    if (!flag)
                    {
                        flag = (this.owner.chainingMode == BCryptNative.GcmChainingMode);
                        if (flag)
                        {
                            string message = "Failed to decrypt: invalid cipher/tag.";
                            // For GCM decryption the tag must be exactly GetTagSize() / 8 bytes.
                            // For example, a 128-bit tag size needs a 16-byte tag. Anything else
                            // throws TlsException 2001 before BCrypt is called.
                            flag = (this.owner.GetTagSize() / 8 != this.GetTag().Length);
                            if (flag)
                            {
                                throw new TlsException(2001, message);
                            }
                        }
                    }
                    // Clearing the chain flag makes this the closing BCrypt call, so it can
                    // process a final partial block and finish the tag.
                    this.modeInfo.Flags &= ~BCryptAesBase.FlagBufferTail;
                    result = this.ProcessBlocks(inputBuffer, inputOffset, inputCount);
                }
                return result;
            }

            /// <summary>
            /// Runs one BCrypt call over the bytes held back from the last call plus the new input.
            /// While chaining, only whole blocks are sent and the remainder is kept for the next
            /// call.
            /// </summary>
            private byte[] ProcessBlocks(byte[] input, int offset, int count)
            {
                // Leftover bytes are only prepended when not streaming. In streaming mode, pending
                // is never read here.
                bool flag = !this.streaming;
                if (flag)
                {
                    flag = (this.pending != null && this.pending.Length > 0);
                    if (flag)
                    {
                        byte[] array = new byte[this.pending.Length + count];
                        LockSignal.g(this.pending, 0, array, 0, this.pending.Length);
                        LockSignal.g(input, offset, array, this.pending.Length, count);
                        this.pending = null;
                        input = array;
                        offset = 0;
                        count = input.Length;
                    }
                }
                byte[] array2 = null;
                byte[] result;
                try
                {
                    array2 = input;
                    // While chaining, BCrypt needs whole blocks. With 16-byte blocks and count 40,
                    // num is 8, count drops to 32, and those 8 trailing bytes are stored in
                    // pending for the next call.
                    flag = ((this.modeInfo.Flags & BCryptAesBase.FlagBufferTail) == BCryptAesBase.FlagBufferTail);
                    if (flag)
                    {
                        int num = count % (this.owner.BlockSize / 8);
                        flag = (num > 0);
                        if (flag)
                        {
                            count -= num;
                            this.pending = StringUtil.L(array2, offset + count, num);
                        }
                    }
                    // A private copy is made when the bytes to process are not the whole input
                    // array, so BCrypt gets exactly count bytes starting at 0.
                    flag = (offset > 0 || count != input.Length);
                    if (flag)
                    {
                        array2 = new byte[count];
                        Array.Copy(input, offset, array2, 0, array2.Length);
                    }
                    // In streaming mode an empty input skips BCrypt and yields an empty result.
                    flag = (this.streaming && count == 0);
                    if (flag)
                    {
                        result = SynchronizedComponent.EmptyBytes;
                    }
                    else
                    {
                        flag = this.encrypting;
                        if (flag)
                        {
                            result = BCryptNative.EncryptBytes(this.owner.keyHandle, array2, this.chainBuffer, ref this.modeInfo);
                        }
                        else
                        {
                            result = BCryptNative.DecryptBytes(this.owner.keyHandle, array2, this.chainBuffer, ref this.modeInfo);
                        }
                    }
                }
                finally
                {
                    // Only a copy made here is wiped. The caller's own input array is never
                    // cleared.
                    flag = (array2 != input);
                    if (flag)
                    {
                        Array.Clear(array2, 0, array2.Length);
                    }
                }
                return result;
            }

            /// <summary>
            /// The finalizer frees the unmanaged mode-info buffers if Dispose was never called.
            /// </summary>
            ~CipherTransform()
            {
                this.Dispose(false);
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Frees modeInfo whatever the value of disposing, because it holds only unmanaged
            /// memory.
            /// </summary>
            private void Dispose(bool disposing)
            {
                this.modeInfo.Dispose();
            }

            /// <summary>
            /// Starts a new operation on the same transform. It clears finalized, rebuilds the mode
            /// info with the new IV, associated data and tag, and then records tagSize on the
            /// owner.
            /// </summary>
            public void Reset(byte[] iv, byte[] associatedData, byte[] tag, int tagSize)
            {
                this.finalized = false;
                this.Initialize(iv, associatedData, tag, tagSize);
                this.owner.SetTagSize(tagSize);
            }

            /// <summary>
            /// Passed by reference to BCrypt on each call, so the tag and flags that BCrypt writes
            /// land in this field.
            /// </summary>
            private BCryptNative.AuthenticatedCipherModeInfo modeInfo;

            private byte[] chainBuffer;

            private BCryptAesBase owner = null;

            private bool encrypting = false;

            private bool finalized = false;

            /// <summary>
            /// Bytes held back because they did not fill a block. They are prepended on the next
            /// non-streaming call.
            /// </summary>
            private byte[] pending = null;

            private bool streaming = false;
        }

        /// <summary>
        /// Adapts CipherTransform to GcmEncryptBase. Block flushes and the final block go to the
        /// encrypting transform, and GetTag returns the tag that BCrypt computed.
        /// </summary>
        private sealed class BCryptEncryptor : GcmEncryptBase, IAeadTransform, ICryptoTransform, IDisposable
        {
            public BCryptEncryptor(BCryptAesBase owner) : base(owner.IV, owner.BlockSize, owner.BlockSize, CipherMode.CBC, PaddingMode.None, owner.FeedbackSize)
            {
                this.transform = new BCryptAesBase.CipherTransform(owner, true);
                this.day = true;
                this.transform.SetStreaming(owner.GetStreamingMode());
            }

            /// <summary>
            /// Resets with an empty tag, so Initialize gives BCrypt a fresh zeroed tag buffer to
            /// fill.
            /// </summary>
            public override void EncryptBlock(byte[] iv, byte[] associatedData, int tagSize)
            {
                this.transform.Reset(iv, associatedData, SynchronizedComponent.EmptyBytes, tagSize);
            }

            /// <summary>
            /// Runs TransformBlock over the whole dav buffer, writing the output back into dav in
            /// place.
            /// </summary>
            protected override void FlushBlock()
            {
                this.transform.TransformBlock(this.dav, 0, this.dav.Length, this.dav, 0);
            }

            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                byte[] result = this.transform.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
                return result;
            }

            /// <summary>
            /// Meaningful after TransformFinalBlock has run, since that is when the tag is
            /// completed.
            /// </summary>
            public byte[] GetTag()
            {
                byte[] result = this.transform.GetTag();
                return result;
            }

            public void SetTag(byte[] tag)
            {
            }

            private BCryptAesBase.CipherTransform transform = null;
        }

        /// <summary>
        /// Adapts CipherTransform to GcmDecryptBase. The expected tag comes from the owner,
        /// DecryptBlock or SetTag, and BCrypt checks it on the final block.
        /// </summary>
        private sealed class BCryptDecryptor : GcmDecryptBase, IAeadTransform, ICryptoTransform, IDisposable
        {
            public BCryptDecryptor(BCryptAesBase owner) : base(owner.IV, owner.BlockSize, owner.BlockSize, CipherMode.CBC, PaddingMode.None, owner.FeedbackSize)
            {
                this.transform = new BCryptAesBase.CipherTransform(owner, false);
                this.day = true;
                this.transform.SetStreaming(owner.GetStreamingMode());
            }

            /// <summary>
            /// Restarts the operation with the expected tag that BCrypt will verify.
            /// </summary>
            public override void DecryptBlock(byte[] iv, byte[] associatedData, byte[] tag, int tagSize)
            {
                this.transform.Reset(iv, associatedData, tag, tagSize);
            }

            protected override void FlushBlock()
            {
                this.transform.TransformBlock(this.dav, 0, this.dav.Length, this.dav, 0);
            }

            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                byte[] result = this.transform.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
                return result;
            }

            /// <summary>
            /// Replaces the expected tag in the unmanaged mode info. It must be called before
            /// TransformFinalBlock for the new tag to be checked.
            /// </summary>
            public void SetTag(byte[] tag)
            {
                this.transform.SetTag(tag);
            }

            private BCryptAesBase.CipherTransform transform = null;
        }
    }

    /// <summary>
    /// AES in GCM mode. It switches the provider handle that the base constructor opened over to
    /// GCM chaining.
    /// </summary>
    internal sealed class AesGcmAlgorithm2 : BCryptAesBase
    {
        public AesGcmAlgorithm2()
        {
            // CNG property strings are wide characters, so the mode name is encoded as UTF-16
            // before it is set.
            byte[] bytes = Encoding.Unicode.GetBytes(BCryptNative.GcmChainingMode);
            BCryptNative.SetPropertyOrThrow(this.algorithmHandle, BCryptNative.ChainingModeProperty, bytes);
        }

        public override void GenerateIV()
        {
            // A 12-byte (96-bit) nonce, the usual size for GCM.
            this.SetIv(CryptoUtil.GenerateRandomBytes(12));
        }
    }

    /// <summary>
    /// AES-CBC without padding. It defaults to 256-bit keys, and its transforms do the block work
    /// through CngAesTransform.
    /// </summary>
    internal sealed class AesCbcAlgorithm : AeadBase
    {
        public AesCbcAlgorithm()
        {
            KeySizes[] array = new KeySizes[1];
            array[0] = new KeySizes(128, 256, 64);
            this.LegalKeySizesValue = array;
            array = new KeySizes[1];
            array[0] = new KeySizes(128, 128, 0);
            this.LegalBlockSizesValue = array;
            this.BlockSizeValue = 128;
            this.FeedbackSizeValue = 128;
            // The default key is 256 bits, so GenerateKey produces 32 bytes.
            this.KeySizeValue = 256;
            this.ModeValue = CipherMode.CBC;
            this.PaddingValue = PaddingMode.None;
        }

        /// <summary>
        /// Each call builds a new transform from the given key and IV with this instance's current
        /// mode, padding and feedback size.
        /// </summary>
        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            ICryptoTransform result = new AesCbcAlgorithm.AesCbcTransform(rgbKey, rgbIV, false, this.ModeValue, this.PaddingValue, this.FeedbackSize);
            return result;
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            ICryptoTransform result = new AesCbcAlgorithm.AesCbcTransform(rgbKey, rgbIV, true, this.ModeValue, this.PaddingValue, this.FeedbackSize);
            return result;
        }

        /// <summary>
        /// One IV per block: 128 / 8 = 16 bytes.
        /// </summary>
        public override void GenerateIV()
        {
            this.SetIv(CryptoUtil.GenerateRandomBytes(this.BlockSizeValue / 8));
        }

        public override void GenerateKey()
        {
            this.SetKey(CryptoUtil.GenerateRandomBytes(this.KeySizeValue / 8));
        }

        /// <summary>
        /// ICryptoTransform over CngAesTransform. Each call is routed to its block encryption or
        /// decryption depending on the direction chosen at construction.
        /// </summary>
        private sealed class AesCbcTransform : ICryptoTransform, IDisposable
        {
            public int InputBlockSize
            {
                get
                {
                    int result = 128;
                    return result;
                }
            }

            public int OutputBlockSize
            {
                get
                {
                    int result = 128;
                    return result;
                }
            }

            public bool CanTransformMultipleBlocks
            {
                get
                {
                    bool result = true;
                    return result;
                }
            }

            public bool CanReuseTransform
            {
                get
                {
                    bool result = true;
                    return result;
                }
            }

            /// <summary>
            /// The direction is fixed here. TransformBlock and TransformFinalBlock branch on it for
            /// every call.
            /// </summary>
            public AesCbcTransform(byte[] key, byte[] iv, bool encrypting, CipherMode mode, PaddingMode padding, int feedbackSize)
            {
                this.encrypting = encrypting;
                this.transform.Initialize(key, iv, encrypting, mode, padding, feedbackSize);
            }

            public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            {
                bool flag = this.encrypting;
                int result;
                if (flag)
                {
                    result = this.transform.EncryptBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
                }
                else
                {
                    result = this.transform.DecryptBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, false);
                }
                return result;
            }

            /// <summary>
            /// Passes true as the final-call argument and copies out only the num bytes reported.
            /// The returned array therefore has exactly the produced length.
            /// </summary>
            public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                int num = 0;
                bool flag = this.encrypting;
                byte[] array;
                if (flag)
                {
                    // Encryption gets one extra 16-byte block of space, so output up to inputCount
                    // + 16 bytes fits.
                    array = new byte[inputCount + 16];
                    num = this.transform.EncryptBlocks(inputBuffer, inputOffset, inputCount, array, 0, true);
                }
                else
                {
                    array = new byte[inputCount];
                    num = this.transform.DecryptBlocks(inputBuffer, inputOffset, inputCount, array, 0, true);
                }
                // Trims the working buffer to the reported length. For example, 32 input bytes
                // that produce 32 output bytes return a 32-byte array.
                byte[] array2 = new byte[num];
                Array.Copy(array, 0, array2, 0, num);
                return array2;
            }

            /// <summary>
            /// Disposes the inner CngAesTransform. The finalizer is suppressed even though this
            /// class declares none.
            /// </summary>
            public void Dispose()
            {
                this.transform.Dispose();
                GC.SuppressFinalize(this);
            }

            private bool encrypting;

            private CngAesTransform transform = new CngAesTransform();
        }
    }
}
