/*
 * Wraps the Windows CNG (bcrypt) AES provider as an authenticated cipher and wraps XtsAesTransform
 * as a managed AES-CBC cipher. It also holds a bit sieve that screens odd offsets from a large
 * number before probable-prime testing. CngAesBase opens the AES provider and imports the key as a
 * key-data blob. Its key handle is then used by CngCryptoTransform, which CngEncryptor and
 * CngDecryptor wrap. Each transform keeps an AuthCipherModeInfo with unmanaged nonce,
 * associated-data, tag and MAC-context buffers across chained calls, and one TransformFinalBlock
 * clears the chain flag to finish the message. The key must be set before data passes through a
 * transform, because every data call reads the parent's key handle.
 */
using System;
using System.Text;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace SqlFunctions
{
    /// <summary> 
    /// A sieve over odd offsets that relies on 64-bit integers (long) 
    /// for internal storage.
    /// </summary>

    internal sealed class PrimeGenerator
    {
        /// <summary>
        /// Bit store where bit k is read with mask 1L &lt;&lt; (k &amp; 63) from the long chosen by
        /// GetShiftedOffset; a set bit means the position is excluded and a clear bit means it is
        /// still a candidate.
        /// </summary>
        private long[] array;
        /// <summary>
        /// Number of meaningful bit positions; the last long can hold extra bits beyond it.
        /// </summary>
        private int length;

        /// <summary>
        /// Builds the static small-prime table: bit i stands for the odd number 2i+1 over 9600
        /// positions (odd numbers 1 to 19199), and set bits mark 1 and odd composites, so the bits
        /// left clear are odd primes.
        /// </summary>
        private PrimeGenerator()
        {
            this.length = 9600;
            this.array = new long[PrimeGenerator.GetShiftedOffset(this.length - 1) + 1];
            // Bit 0 stands for 1, which is not prime, so it is excluded before sieving.
            this.SetBitTrueImpl(0);

            // Start at index 1, the odd number 3; bitsToClear holds the prime value, not a count.
            int primesLen = 1;
            int bitsToClear = 3;

            do
            {
                // For prime p at index i, marking starts at index i + p, which is the odd number
                // 3p, and steps p indexes (2p in value), so 3p, 5p, 7p and so on are excluded; for
                // p = 3 that is indexes 4, 7, 10, i.e. 9, 15, 21.
                ClearBitsFromStartIndex(this.length, primesLen + bitsToClear, bitsToClear);

                // The next clear index after the current prime is the next prime; -1 means none
                // remain and ends the loop.
                primesLen = this.GetNextClearBitIndex(this.length, primesLen + 1);
                // Converts the index back to its odd value, e.g. index 2 gives 5.
                bitsToClear = 2 * primesLen + 1;
            }
            while (primesLen > 0 && bitsToClear < this.length);
        }

        /// <summary> 
        /// Constructs an array that marks the offsets from bigPrime that are 
        /// divisible by a small prime, and uses the value given by minimum to 
        /// set the number of positions. 
        /// </summary>
        internal PrimeGenerator(BigNumber bigPrime, int minimum)
        {
            // One bit per candidate offset, with minimum setting how many offsets are screened;
            // bit k pairs with offset 2k+1, the same pairing FindProbablePrime walks.
            this.array = new long[PrimeGenerator.GetShiftedOffset(minimum - 1) + 1];
            this.length = minimum;

            int index = 0;
            // Begins from the first clear bit of the small-prime table, index 1, which is the
            // prime 3.
            int primesLen = PrimeGenerator.smallPrimes.GetNextClearBitIndex(PrimeGenerator.smallPrimes.length, index);
            int bitsToClear = primesLen * 2 + 1;

            // Both Term instances are reused for every prime rather than allocated per prime.
            Term mod = new Term();
            Term rem = new Term();

            do
            {
                mod.r(bigPrime.L);
                mod.y(bitsToClear, rem);

                // The value read here is called r in the comments below.
                index = mod.L[mod.ctu];
                // p - r is the smallest positive offset whose sum with r is a multiple of p; when
                // r is 0 this is p itself.
                index = bitsToClear - index;
                if (index % 2 == 0)
                {
                    // Only odd offsets have bits, so an even offset is moved up by p, which keeps
                    // the sum with r a multiple of p while making it odd; e.g. p = 7 and r = 3
                    // give 4, then 11.
                    index += bitsToClear;
                }

                // Offset o lives at bit (o - 1) / 2, and the next odd offset with the same
                // property is 2p further, which is p bits on; for p = 7 and offset 11 this marks
                // bits 5, 12, 19, i.e. offsets 11, 25, 39.
                ClearBitsFromStartIndex(minimum, (index - 1) / 2, bitsToClear);

                // Moves to the next small prime in the table; the loop ends when the table returns
                // -1.
                primesLen = PrimeGenerator.smallPrimes.GetNextClearBitIndex(PrimeGenerator.smallPrimes.length, primesLen + 1);
                bitsToClear = primesLen * 2 + 1;
            }
            while (primesLen > 0);
        }

        /// <summary>
        /// Maps a bit index to the index of the long that holds it; the bit inside that long is
        /// chosen separately by GetShiftedBitMask.
        /// </summary>
        private static int GetShiftedOffset(int bitIndex)
        {
            return CipherFactory.x(bitIndex, 6);
        }

        private static long GetShiftedBitMask(int bitIndex)
        {
            // Only the low six bits of the index pick the bit, so indexes 5 and 69 get the same
            // mask 1L << 5 and differ only in which long they touch.
            return 1L << (bitIndex & 63);
        }

        private bool GetBitImpl(int bitIndex)
        {
            int thirtyTwos = PrimeGenerator.GetShiftedOffset(bitIndex);
            return (this.array[thirtyTwos] & GetShiftedBitMask(bitIndex)) != 0L;
        }

        private void SetBitTrueImpl(int bitIndex)
        {
            int thirtyTwos = PrimeGenerator.GetShiftedOffset(bitIndex);
            this.array[thirtyTwos] |= GetShiftedBitMask(bitIndex);
        }

        /// <summary>
        /// Returns the first index from startIndex whose bit is clear, or -1 when startIndex is at
        /// or past limit or no clear bit turns up; the do-while examines startIndex before testing
        /// the bound.
        /// </summary>
        private int GetNextClearBitIndex(int limit, int startIndex)
        {
            if (startIndex >= limit)
            {
                return -1;
            }

            int pos = startIndex;
            do
            {
                if (!this.GetBitImpl(pos))
                {
                    return pos;
                }
                ++pos;
            }
            while (pos < limit - 1);

            return -1;
        }

        /// <summary>
        /// Sets, not clears, the bit at start and every scale-th index after it below min, which is
        /// how callers exclude multiples; a start at or beyond min does nothing.
        /// </summary>
        private void ClearBitsFromStartIndex(int min, int start, int scale)
        {
            for (int index = start; index < min; index += scale)
            {
                this.SetBitTrueImpl(index);
            }
        }

        /// <summary> 
        /// Tests bigPrime plus each odd offset that is still clear and 
        /// returns the first probable prime, or null.
        /// </summary>
        internal BigNumber FindProbablePrime(BigNumber bigPrime, int minimumSearchedBits, Random generator)
        {
            // thirtyTwos walks the longs, and nextId is the odd offset for the current bit,
            // starting at 1 for bit 0 and rising by 2 per bit across long boundaries.
            int thirtyTwos = 0;
            int nextId = 1;

            long bitMask = 0;
            BigNumber newValue = null;

            for (; (thirtyTwos < this.array.Length); ++thirtyTwos)
            {
                // Inverted so that still-clear candidate bits read as 1 in the low-bit test below.
                bitMask = ~this.array[thirtyTwos];

                for (int bitsLeft = 0; bitsLeft < 64; ++bitsLeft)
                {
                    // Only bits the sieve left clear are tested, so offsets it marked skip the
                    // costly probable-prime test.
                    if ((bitMask & 1L) == 1L)
                    {
                        // Builds the candidate from bigPrime and the current offset, then runs the
                        // d test with the caller's parameter and Random.
                        newValue = bigPrime.b(BigNumber.T(
                                (long)nextId));

                        if (newValue.d(
                            minimumSearchedBits, generator))
                        {
                            return newValue;
                        }
                    }
                    // nextId advances whether or not the bit was tested, so offsets stay paired
                    // with bit positions.
                    bitMask = CipherFactory.C(bitMask, 1);
                    nextId += 2;
                }
            }

            // Reached when no candidate in the whole array passes, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Built once, on first use of the class, by the private constructor; every sieve made by
        /// the other constructor draws its primes from it.
        /// </summary>
        private static PrimeGenerator smallPrimes = new PrimeGenerator();
    }

    /// <summary> 
    /// Provides a thin wrapper over the CNG (bcrypt) crypto primitives.
    /// </summary>
    internal sealed class BCryptNative
    {
        /// <summary>
        /// Each bcrypt import returns an NTSTATUS where 0 is success, and the wrappers below treat
        /// any non-zero value as failure; this one marshals its strings as UTF-16.
        /// </summary>
        [DllImport("bcrypt.dll",
            EntryPoint = "BCryptOpenAlgorithmProvider",
            CharSet = CharSet.Unicode)]
        public static extern int OpenAlgorithmProvider(
            out IntPtr hAlgorithm,
            string pszAlgId,
            string pszImplementation,
            Int32 dwFlags);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptSetProperty")]
        public static extern Int32 SetProperty(
            IntPtr hObject,
            [MarshalAs(UnmanagedType.LPWStr)] String pszProperty,
            [MarshalAs(UnmanagedType.LPArray), In] Byte[] pbInput,
            Int32 cbInput,
            Int32 dwFlags);

        /// <summary>
        /// This overload passes the authenticated mode info by reference, so bcrypt reads the
        /// nonce, associated-data and tag pointers and can write the tag and flags back.
        /// </summary>
        [DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
        public static extern Int32 Encrypt(
            IntPtr hKey,
            [MarshalAs(UnmanagedType.LPArray), In] Byte[] pbInput,
            Int32 cbInput,
            ref BCryptNative.AuthCipherModeInfo pPaddingInfo,
            [MarshalAs(UnmanagedType.LPArray), In, Out] Byte[] pbIV,
            Int32 cbIV,
            [MarshalAs(UnmanagedType.LPArray), Out] Byte[] pbOutput,
            Int32 cbOutput,
            out Int32 pcbResult,
            Int32 dwFlags);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
        public static extern Int32 Decrypt(
            IntPtr hKey,
            [MarshalAs(UnmanagedType.LPArray), In] Byte[] pbInput,
            Int32 cbInput,
            ref BCryptNative.AuthCipherModeInfo pPaddingInfo,
            [MarshalAs(UnmanagedType.LPArray), In, Out] Byte[] pbIV,
            Int32 cbIV,
            [MarshalAs(UnmanagedType.LPArray), Out] Byte[] pbOutput,
            Int32 cbOutput,
            out Int32 pcbResult,
            Int32 dwFlags);

        /// <summary>
        /// Overloads taking IntPtr let a caller pass IntPtr.Zero where no padding or mode info
        /// applies.
        /// </summary>
        [DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
        public static extern Int32 Encrypt(
            IntPtr hKey,
            [MarshalAs(UnmanagedType.LPArray), In] Byte[] pbInput,
            Int32 cbInput,
            IntPtr pPaddingInfo,
            [MarshalAs(UnmanagedType.LPArray), In, Out] Byte[] pbIV,
            Int32 cbIV,
            [MarshalAs(UnmanagedType.LPArray), Out] Byte[] pbOutput,
            Int32 cbOutput,
            out Int32 pcbResult,
            Int32 dwFlags);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
        public static extern Int32 Decrypt(
            IntPtr hKey,
            [MarshalAs(UnmanagedType.LPArray), In] Byte[] pbInput,
            Int32 cbInput,
            IntPtr pPaddingInfo,
            [MarshalAs(UnmanagedType.LPArray), In, Out] Byte[] pbIV,
            Int32 cbIV,
            [MarshalAs(UnmanagedType.LPArray), Out] Byte[] pbOutput,
            Int32 cbOutput,
            out Int32 pcbResult,
            Int32 dwFlags);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptCloseAlgorithmProvider")]
        public static extern Int32 CloseAlgorithmProvider(IntPtr hAlgorithm, Int32 dwFlags);

        [DllImport("bcrypt.dll", EntryPoint = "BCryptDestroyKey")]
        public static extern Int32 DestroyKey(IntPtr hKey);

        /// <summary>
        /// The key object buffer passed in must stay allocated as long as the returned key handle
        /// is used.
        /// </summary>
        [DllImport("bcrypt.dll", EntryPoint = "BCryptImportKey")]
        public static extern UInt32 ImportKey(
            IntPtr hAlgorithm,
            IntPtr hImportKey,
            [MarshalAs(UnmanagedType.LPWStr)] String pszBlobType,
            out IntPtr hKey,
            IntPtr pbKeyObject,
            int cbKeyObject,
            byte[] pbData,
            int cbData,
            UInt32 dwFlags);

        /// <summary>
        /// Called with a null buffer it reports the needed size in pcbResult, the two-call pattern
        /// GetPropertyBytes relies on.
        /// </summary>
        [DllImport("bcrypt.dll", EntryPoint = "BCryptGetProperty")]
        public static extern UInt32 GetProperty(
            IntPtr hObject,
            [MarshalAs(UnmanagedType.LPWStr)] String pszProperty,
            byte[] pbOutput,
            Int32 cbOutput,
            ref Int32 pcbResult,
            UInt32 dwFlags);

        internal static Byte[] EncryptData(
            IntPtr hKey,
            Byte[] cipher,
            Byte[] iv,
            ref BCryptNative.AuthCipherModeInfo paddingInfo)
        {
            // Output is sized to the input length, as the authenticated chaining used here gives
            // ciphertext as long as the plaintext; a null input counts as zero bytes.
            Byte[] outPut = new byte[cipher != null ? cipher.Length : 0];
            Int32 cbResult = 0;

            // The iv argument receives the transform's mac buffer; it is marshalled in and out, so
            // whatever bcrypt writes there is seen by the next call.
            Int32 ret = BCryptNative.Encrypt(
                hKey,
                cipher, cipher != null ? cipher.Length : 0,
                ref paddingInfo,
                iv, iv != null ? iv.Length : 0,
                outPut, outPut.Length,
                out cbResult,
                0);

            if (ret != 0)
            {
                // A non-zero status raises 1005 with the status appended, and no partial output is
                // returned.
                throw new CryptoException(
                    1005,
                    String.Concat("Encrypt error:", ret));
            }

            // If bcrypt wrote fewer bytes than the buffer holds, only the written prefix is
            // returned.
            if (cbResult != outPut.Length)
            {
                Byte[] resizedOut = new byte[cbResult];
                Buffer.BlockCopy(outPut, 0, resizedOut, 0, resizedOut.Length);
                outPut = resizedOut;
            }

            return outPut;
        }

        /// <summary>
        /// Decrypts a block of data, correctly returning data based on the BytesReturned output
        /// </summary>
        /// <param name="hKey">The handle to the key (acquired from BCrypt)</param>
        /// <param name="cipher">The data to decrypt</param>
        /// <param name="iv">The initialization vector for the decryptor</param>
        /// <param name="paddingInfo">Information on the authentication for the data supplied</param>
        /// <returns>The decrypted data</returns>
        internal static byte[] DecryptData(
            IntPtr hKey,
            Byte[] cipher,
            Byte[] iv,
            ref BCryptNative.AuthCipherModeInfo paddingInfo)
        {
            // Same sizing and null rule as EncryptData; on a final call in an authenticated mode a
            // tag mismatch shows up as a non-zero status and becomes error 2001.
            Byte[] outPut = new byte[cipher != null ? cipher.Length : 0];
            Int32 cbResult = 0;

            int ret = BCryptNative.Decrypt(
                hKey,
                cipher, cipher != null ? cipher.Length : 0,
                ref paddingInfo,
                iv, iv != null ? iv.Length : 0,
                outPut, outPut.Length,
                out cbResult,
                0);

            if (ret != 0)
            {
                throw new CryptoException(
                    2001,
                    "Cannot decrypt. error code:" + ret);
            }

            if (cbResult != outPut.Length)
            {
                Byte[] resizedOut = new byte[cbResult];
                Buffer.BlockCopy(outPut, 0, resizedOut, 0, resizedOut.Length);
                outPut = resizedOut;
            }

            return outPut;
        }

        /// <summary>
        /// Field order mirrors the native authenticated cipher mode info structure, and structs use
        /// sequential layout by default, so reordering or inserting fields would break marshalling.
        /// The pointer fields own AllocHGlobal memory that Dispose releases.
        /// </summary>
        public struct AuthCipherModeInfo : IDisposable
        {
            /// <summary>
            /// Frees each buffer and zeroes its pointer, so a repeated call, or a call on a
            /// zero-initialised struct, frees nothing further.
            /// </summary>
            public void Dispose()
            {
                if (this.TagPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this.TagPtr);
                    this.TagPtr = IntPtr.Zero;
                }

                if (this.NoncePtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this.NoncePtr);
                    this.NoncePtr = IntPtr.Zero;
                }

                if (this.AuthDataPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this.AuthDataPtr);
                    this.AuthDataPtr = IntPtr.Zero;
                }

                if (this.MacContextPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this.MacContextPtr);
                    this.MacContextPtr = IntPtr.Zero;
                }
            }

            /// <summary>
            /// Updates the tag to new data.
            /// </summary>
            /// <param name="tag">The new tag data</param>
            public void SetTag(Byte[] tag)
            {
                // Old tag memory is freed first; a null tag leaves no tag buffer, and the nonce
                // and MAC context are untouched.
                if (this.TagPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this.TagPtr);
                    this.TagPtr = IntPtr.Zero;
                }

                if (tag != null)
                {
                    this.TagLength = tag.Length;
                    this.TagPtr = Marshal.AllocHGlobal(this.TagLength);
                    Marshal.Copy(tag, 0, this.TagPtr, this.TagLength);
                }
            }

            /// <summary>
            /// this() zeroes every field first, so pointers for absent inputs stay IntPtr.Zero and
            /// Dispose can tell which buffers exist.
            /// </summary>
            public AuthCipherModeInfo(byte[] nonce, Byte[] authData, Byte[] tag, Int32 macContextSize) :
                this()
            {
                // CbSize and InfoVersion let bcrypt check the structure it is handed; CbSize is
                // the marshalled size of this struct.
                this.CbSize = Marshal.SizeOf(typeof(BCryptNative.AuthCipherModeInfo));
                this.InfoVersion = BCryptNative.CurrentInfoVersion;

                if (nonce != null)
                {
                    this.NonceLength = nonce.Length;
                    this.NoncePtr = Marshal.AllocHGlobal(this.NonceLength);

                    Marshal.Copy(nonce, 0, this.NoncePtr, this.NonceLength);
                }

                if (authData != null)
                {
                    this.AuthDataLength = authData.Length;
                    this.AuthDataPtr = Marshal.AllocHGlobal(this.AuthDataLength);

                    Marshal.Copy(authData, 0, this.AuthDataPtr, this.AuthDataLength);
                }

                if (tag != null)
                {
                    this.TagLength = tag.Length;
                    this.TagPtr = Marshal.AllocHGlobal(this.TagLength);

                    Marshal.Copy(tag, 0, this.TagPtr, this.TagLength);

                    // The MAC context buffer is allocated only together with a tag, left
                    // uninitialised and sized by the caller; with no tag there is neither tag nor
                    // context.
                    this.MacContextLength = macContextSize;
                    this.MacContextPtr = Marshal.AllocHGlobal(this.MacContextLength);
                }
            }

            public Int32 CbSize;
            public Int32 InfoVersion;
            public IntPtr NoncePtr;
            public Int32 NonceLength;
            public IntPtr AuthDataPtr;
            public Int32 AuthDataLength;
            public IntPtr TagPtr;
            public Int32 TagLength;
            public IntPtr MacContextPtr;
            public Int32 MacContextLength;

            /// <summary>
            /// AuthDataTotal and DataLength start at zero, and Flags carries the chain-calls bit
            /// that CngCryptoTransform sets and clears.
            /// </summary>
            public Int32 AuthDataTotal;
            public long DataLength;
            public Int32 Flags;
        }

        /// <summary>
        /// Version value written into each new AuthCipherModeInfo.
        /// </summary>
        public static Int32 CurrentInfoVersion = 1;

        /// <summary>
        /// Chaining-mode names are the string values bcrypt takes for the ChainingMode property;
        /// CngAesGcm sends the GCM one as UTF-16.
        /// </summary>
        public static String ChainingModeCBC = "ChainingModeCBC";
        public static String ChainingModeCCM = "ChainingModeCCM";
        public static String ChainingModeCFB = "ChainingModeCFB";
        public static String ChainingModeECB = "ChainingModeECB";
        public static String ChainingModeGCM = "ChainingModeGCM";

        public static Byte[] Rsa1Header = new Byte[] { 0x52, 0x53, 0x41, 0x31 }; // RSA1       
        public static Byte[] Rsa2Header = new Byte[] { 0x52, 0x53, 0x41, 0x32 }; // RSA2
        public static Byte[] KeyDataBlobMagic = new Byte[] { 0x4B, 0x44, 0x42, 0x4D }; // KDBM
        /// <summary>
        /// Blob type names for RSA keys; KeyDataBlob below is the type ImportKey uses for the AES
        /// key.
        /// </summary>
        public static String RSAFULLPRIVATEBLOB = "RSAFULLPRIVATEBLOB";
        public static String RSAPRIVATEBLOB = "RSAPRIVATEBLOB";
        public static String RSAPUBLICBLOB = "RSAPUBLICBLOB";

        /// <summary>
        /// Property names passed to BCryptGetProperty and BCryptSetProperty.
        /// </summary>
        public static String AuthTagLength = "AuthTagLength";
        public static String BlockLength = "BlockLength";
        public static String ChainingMode = "ChainingMode";
        public static String IV = "IV";
        public static String KeyLength = "KeyLength";
        public static String ObjectLength = "ObjectLength";
        public static String MessageBlockLength = "MessageBlockLength";
        public static String KeyDataBlob = "KeyDataBlob";

        public static int SetPropertyBytes(
            IntPtr hObject,
            String property,
            Byte[] value,
            int flags)
        {
            // Forwards the whole array and its length; a null value fails on value.Length before
            // bcrypt is called.
            return SetProperty(
                hObject, property, value, value.Length, flags);
        }

        public static void SetPropertyChecked(
            IntPtr hObject,
            String property,
            Byte[] value)
        {
            // Flags are always 0 here, and a failure raises 1005 naming the property.
            int ret = SetPropertyBytes(
                hObject, property, value, 0);
            if (ret != 0)
            {
                throw new CryptoException(
                    1005,
                    "Cannot set property:" + property);
            }
        }

        public static byte[] GetPropertyBytes(IntPtr hObject, String property)
        {
            Int32 cbResult = 0;
            // The first call has no buffer and only writes the needed byte count into cbResult.
            uint ret = BCryptNative.GetProperty(hObject, property, null, 0, ref cbResult, 0);
            if (ret != 0)
            {
                throw new CryptoException(
                    1005,
                    String.Format("Cannot get size, ret_code code:{0}", ret));
            }

            Byte[] returnResult = new byte[cbResult];
            // The second call fills the buffer: for ObjectLength a 4-byte integer, for
            // AuthTagLength a structure of three 32-bit values.
            ret = BCryptNative.GetProperty(hObject, property, returnResult, returnResult.Length, ref cbResult, 0);
            if (ret != 0)
            {
                throw new CryptoException(
                    1005,
                    String.Format("Cannot get property:{0}, ret_code code:{1}", property, ret));
            }

            return returnResult;
        }
    }

    /// <summary>
    /// Provides a base class for CNG-backed AES with an authenticated chaining mode
    /// </summary>
    internal abstract class CngAesBase : IAeadCipher
    {
        /// <summary>
        /// Returns whether the object chains calls of a cipher object.
        /// </summary>
        /// <returns>True indicates chaining allowed. False indicates not allowed</returns>
        public bool GetChainCalls()
        {
            return this.chainCallsValue;
        }

        /// <summary>
        /// Sets whether the object chains calls of a cipher object
        /// </summary>
        /// <param name="value">True allows chaining. False does not allow</param>
        public void SetChainCalls(bool value)
        {
            this.chainCallsValue = value;
        }

        /// <summary>
        /// Opened in the constructor and closed in Dispose; CngAesGcm sets the chaining mode on it,
        /// and each transform reads the tag lengths from it.
        /// </summary>
        protected IntPtr AlgorithmHandle = IntPtr.Zero;
        /// <summary>
        /// Handle from BCryptImportKey, read directly by CngCryptoTransform on every encrypt and
        /// decrypt call.
        /// </summary>
        private IntPtr hKey = IntPtr.Zero;
        /// <summary>
        /// Unmanaged memory that backs hKey; it is freed only after hKey is destroyed.
        /// </summary>
        private IntPtr keyObject = IntPtr.Zero;
        /// <summary>
        /// Defaults to GCM; it is compared in IsNotCcmMode and in the GCM tag-length check on
        /// decryption.
        /// </summary>
        private string chainingMode = BCryptNative.ChainingModeGCM;
        /// <summary>
        /// Copied into each new transform's started flag; when true, Begin leaves the chain-calls
        /// flag unset and held-back bytes are not prepended.
        /// </summary>
        private bool chainCallsValue = false;

        /// <summary>
        /// Creates a new instance of the class, and then assigns the default parameters
        /// </summary>
        public CngAesBase()
        {
            // Override the default sizes in the base class. Need to use setter, as some values have to be valid from the start
            this.LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            // Key sizes 128, 192 and 256 bits (step 64), one 128-bit block size, and cmm gets 96
            // to 128 in steps of 8.
            this.LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            this.cmm = new KeySizes[] { new KeySizes(96, 128, 8) };

            this.BlockSizeValue = 128;
            this.KeySizeValue = 128;
            this.FeedbackSizeValue = 128;

            try
            {
                this.I(128);
            }
            catch (CryptographicException)
            {
            }

            // Opens AES in the named provider with flags 0; a non-zero status throws 1003.
            int ret = BCryptNative.OpenAlgorithmProvider(
                out this.AlgorithmHandle,
                "AES",
                CngAesBase.ProviderName,
                0);

            if (ret != 0)
            {
                throw new CryptoException(
                    1003,
                    "Cannot open AES algorithm provider.");
            }
        }

        /// <summary>
        /// Indicates whether the current chaining mode is something other than CCM
        /// </summary>
        /// <returns>True if the chaining mode is not CCM. False otherwise</returns>
        public bool IsNotCcmMode()
        {
            return this.chainingMode != BCryptNative.ChainingModeCCM;
        }

        public override ICipherDecryptor CreateEncryptor(byte[] key, byte[] iv, byte[] authData)
        {
            // The transform reads the IV, associated data and tag settings from this instance when
            // it is built, and the key handle on each data call.
            ICipherDecryptor enc = new CngAesBase.CngEncryptor(this);
            return enc;
        }

        public override ICipherDecryptor CreateDecryptor(byte[] key, byte[] iv, byte[] authData, byte[] tag)
        {
            ICipherDecryptor dec = new CngAesBase.CngDecryptor(this);
            return dec;
        }

        /// <summary>
        /// Generates a random key
        /// </summary>
        public override void GenerateKey()
        {
            // Requests KeySizeValue / 8 bytes, 16 for the default 128-bit size, and SetKey imports
            // them at once.
            this.SetKey(
                CipherFactory.qq(this.KeySizeValue / 8));
        }

        /// <summary>
        /// Sets and imports the key for the current AES instance.
        /// </summary>
        /// <param name="key">The user provided key</param>
        public override void SetKey(byte[] key)
        {
            // base.SetKey must run first, because ImportKey builds its blob from the Key property.
            base.SetKey(key);
            this.ImportKey();
        }

        /// <summary>
        /// Destroys the key within the current AES instance
        /// </summary>
        private void DestroyKey()
        {
            // The key object memory backs the key handle, so the handle is destroyed before the
            // memory is freed. Each pointer is set to zero so the method can run more than once.
            if (this.hKey != IntPtr.Zero)
            {
                BCryptNative.DestroyKey(this.hKey);
                this.hKey = IntPtr.Zero;
            }

            if (this.keyObject != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.keyObject);
                this.keyObject = IntPtr.Zero;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the key before the provider, since a key handle belongs to its algorithm
            // provider; each handle is zeroed, so a repeated call does nothing.
            DestroyKey();

            if (this.AlgorithmHandle != IntPtr.Zero)
            {
                BCryptNative.CloseAlgorithmProvider(this.AlgorithmHandle, 0);
                this.AlgorithmHandle = IntPtr.Zero;
            }
        }

        private void ImportKey()
        {
            // ObjectLength gives the size bcrypt needs for its key object, read as a 4-byte
            // integer.
            Byte[] key = BCryptNative.GetPropertyBytes(this.AlgorithmHandle, BCryptNative.ObjectLength);
            int keyDataSize = BitConverter.ToInt32(key, 0);

            // Any earlier key is released before the new key object buffer replaces the old one.
            DestroyKey();
            this.keyObject = Marshal.AllocHGlobal(keyDataSize);

            // The blob follows the CNG key-data blob header: 4-byte magic, 4-byte version, 4-byte
            // key length, then the raw key; a 16-byte key gives 4 + 4 + 4 + 16 = 28 bytes.
            Int32 cbElementsOfs = 4;
            Int32 pbElementsOfs = 4;
            Byte[] blobData = new byte[BCryptNative.KeyDataBlobMagic.Length + cbElementsOfs + pbElementsOfs + Key.Length];
            Int32 dwMagicNumberOffset = 0;

            ArrayCopier.C(BCryptNative.KeyDataBlobMagic, 0, blobData, dwMagicNumberOffset, BCryptNative.KeyDataBlobMagic.Length);

            int dwOfs = dwMagicNumberOffset + BCryptNative.KeyDataBlobMagic.Length;

            // Version 1 is written as one byte; the other three version bytes stay zero from
            // allocation, giving a little-endian 1.
            blobData[dwOfs] = 1;
            dwOfs += cbElementsOfs;

            // The key length is written in the machine's byte order by BitConverter, four bytes
            // wide.
            Byte[] temp = BitConverter.GetBytes(Key.Length);
            ArrayCopier.C(temp, 0, blobData, dwOfs, pbElementsOfs);
            dwOfs += pbElementsOfs;

            ArrayCopier.C(Key, 0, blobData, dwOfs, Key.Length);

            // No import key is used and flags are 0; on success hKey lives in keyObject's memory.
            uint ret = BCryptNative.ImportKey(
                this.AlgorithmHandle,
                IntPtr.Zero,
                BCryptNative.KeyDataBlob,
                out this.hKey,
                this.keyObject,
                keyDataSize,
                blobData,
                blobData.Length,
                0);

            if (ret != 0)
            {
                // Failure throws 1004; keyObject stays allocated until the next DestroyKey
                // releases it.
                throw new CryptoException(
                    1004,
                    String.Format("Cannot import key, status code:{0}", ret));
            }
        }

        /// <summary>
        /// Flag values line up with bcrypt's authenticated-mode flags; FlagChainCalls marks a call
        /// that is not the last in a chain.
        /// </summary>
        internal static int FlagNone = 0;
        internal static int FlagChainCalls = 1;
        internal static int FlagAltMode = 2;
        public static String ProviderName = "Microsoft Primitive Provider";
        /// <summary>
        /// Holds one authenticated operation: the mode info and its unmanaged buffers, the mac
        /// buffer, bytes held back between chained calls, and the flags that gate finalization;
        /// Begin resets it for a new message.
        /// </summary>
        private sealed class CngCryptoTransform : ICipherDecryptor, ICryptoTransform, IDisposable
        {
            /// <summary>
            /// Owns unmanaged memory and is replaced in Initialize only after the old one is
            /// disposed.
            /// </summary>
            private BCryptNative.AuthCipherModeInfo info;
            /// <summary>
            /// Sized from the provider's tag-length property and passed as the IV argument on every
            /// bcrypt call this transform makes.
            /// </summary>
            private byte[] mac;

            /// <summary>
            /// Sets whether the transform has started chaining
            /// </summary>
            public void SetStarted(bool value)
            {
                this.started = value;
            }

            private CngAesBase parent = null;
            private bool encrypting = false;
            private bool isFinalized = false;
            private byte[] remainder = null;
            private bool started = false;

            public CngCryptoTransform(CngAesBase owner, bool encrypting)
            {
                this.parent = owner;
                this.encrypting = encrypting;

                if (encrypting)
                {
                    // Encryption passes CryptoSettingsBase.L rather than a caller tag, with
                    // owner.W() as the tag size in bits.
                    Initialize(
                        owner.IV,
                        owner.q(),
                        CryptoSettingsBase.L,
                        owner.W());
                }
                else
                {
                    // Decryption passes owner.o() as the tag to check against.
                    Initialize(
                        owner.IV,
                        owner.q(),
                        owner.o(),
                        owner.W());
                }
            }

            /// <summary>
            /// Initializes the auth cipher for the calling instance of AES.
            /// </summary>
            /// <param name="iv">The IV to set the cipher for</param>
            /// <param name="authData">The authenticated data to set the cipher for</param>
            /// <param name="tag">The tag to authenticate on. Passed in from the outer stream</param>
            /// <param name="tagSize">The tag size in bits</param>
            private void Initialize(Byte[] iv, Byte[] authData, Byte[] tag, int tagSize)
            {
                try
                {
                    // The provider reports its allowed tag lengths as three 32-bit values:
                    // minimum, maximum and increment.
                    Byte[] macLength = BCryptNative.GetPropertyBytes(this.parent.AlgorithmHandle, BCryptNative.AuthTagLength);
                    Int32 macContextSize;

                    Byte[] ivTemp = new Byte[4];
                    // Bytes 4 to 7 are the second value, the maximum tag length, which sizes both
                    // the mac buffer and the MAC context; ivTemp is only scratch for the
                    // conversion.
                    ivTemp[0] = macLength[4];
                    ivTemp[1] = macLength[5];
                    ivTemp[2] = macLength[6];
                    ivTemp[3] = macLength[7];

                    macContextSize = BitConverter.ToInt32(ivTemp, 0);
                    this.mac = new Byte[macContextSize];

                    // A missing or empty tag becomes tagSize / 8 zero bytes, e.g. 16 for 128 bits,
                    // so bcrypt has a tag buffer of that length.
                    if (tag == null || tag.Length == 0)
                    {
                        tag = new byte[tagSize / 8];
                    }

                    // Frees the buffers of any previous mode info, since Begin calls this again on
                    // a live transform.
                    this.info.Dispose();

                    this.info = new BCryptNative.AuthCipherModeInfo(
                        iv,
                        authData,
                        tag,
                        macContextSize);

                    // The chain-calls flag is set only outside CCM and only when not started, so
                    // bcrypt treats each TransformBlock as part of one message until
                    // TransformFinalBlock clears it.
                    if (this.parent.IsNotCcmMode())
                    {
                        if (!this.started)
                        {
                            this.info.Flags |= CngAesBase.FlagChainCalls;
                        }
                    }
                }
                catch
                {
                    // Frees whatever buffers were allocated before the failure, then rethrows the
                    // original exception.
                    Dispose();
                    throw;
                }
            }

            /// <summary>
            /// Retrieves the auth tag for the block cipher
            /// </summary>
            /// <returns></returns>
            public Byte[] GetTag()
            {
                // Reads the tag back from unmanaged memory; after the final encrypt call it holds
                // the computed tag.
                Byte[] returnResult = new byte[this.info.TagLength];
                Marshal.Copy(this.info.TagPtr, returnResult, 0, this.info.TagLength);

                return returnResult;
            }

            /// <summary>
            /// Updates the tag for checking against 
            /// </summary>
            /// <param name="tag"></param>
            public void SetTag(byte[] tag)
            {
                // Replaces only the tag buffer; nonce, associated data and MAC context are kept.
                this.info.SetTag(tag);
            }

            #region ICryptoTransform implementation 

            public bool CanReuseTransform
            {
                get
                {
                    // The transform carries chain state and a finalized flag, so it is not reused
                    // as is; Begin restarts it.
                    return false;
                }
            }

            public bool CanTransformMultipleBlocks
            {
                get
                {
                    return true;
                }
            }

            public int InputBlockSize
            {
                get
                {
                    return this.parent.BlockSize;
                }
            }

            public int OutputBlockSize
            {
                get
                {
                    return this.parent.BlockSize;
                }
            }

            public int TransformBlock(
                byte[] inputBuffer,
                int inputOffset,
                int inputCount,
                byte[] outputBuffer,
                int outputOffset)
            {
                // In CCM mode nothing is written and 0 is returned, so all data must go through
                // TransformFinalBlock; otherwise the result is copied out and can be shorter than
                // inputCount when a partial block is held back.
                if (this.parent.IsNotCcmMode())
                {
                    byte[] decryptedBytes = this.TransformBlockImpl(inputBuffer, inputOffset, inputCount);
                    Array.Copy(
                        decryptedBytes,
                        0,
                        outputBuffer,
                        outputOffset,
                        decryptedBytes.Length);

                    return decryptedBytes.Length;
                }
                else
                {
                    return 0;
                }
            }

            public byte[] TransformFinalBlock(
                byte[] inputBuffer,
                int inputOffset,
                int inputCount)
            {
                // Adding more data after we have finalized
                if (this.isFinalized)
                {
                    // A second final call returns CryptoSettingsBase.L without calling bcrypt
                    // again.
                    return CryptoSettingsBase.L;
                }

                // Set before the checks, so a failing final call still counts as finalized.
                this.isFinalized = true;

                if (!encrypting)
                {
                    if (this.parent.chainingMode == BCryptNative.ChainingModeGCM)
                    {
                        // Check to ensure that the tag is the correct length for the
                        // decryption mode
                        string message = "Failed to decrypt: invalid cipher/tag.";

                        // W() / 8 must equal the stored tag length, e.g. a 128-bit setting needs a
                        // 16-byte tag; a mismatch fails before bcrypt runs.
                        if (this.parent.W() / 8 != this.GetTag().Length)
                        {
                            throw new CryptoException(
                                2001,
                                message);
                        }
                    }
                }

                // Clearing the chain flag makes this the last bcrypt call of the message, where
                // encryption writes the tag and decryption checks it.
                this.info.Flags &= ~CngAesBase.FlagChainCalls;

                // Final input takes the same path, so when not started any held-back bytes are
                // prepended here too.
                return this.TransformBlockImpl(inputBuffer, inputOffset, inputCount);
            }

            private Byte[] TransformBlockImpl(
                byte[] inputBuffer,
                int inputOffset,
                int inputCount)
            {
                // Bytes held back by the previous call go in front of the new input, e.g. 8 saved
                // plus 20 new gives a 28-byte buffer read from offset 0.
                if (!this.started)
                {
                    if (remainder != null && remainder.Length > 0)
                    {
                        Byte[] newInputBuffer =
                            new byte[remainder.Length + inputCount];

                        ArrayCopier.C(
                            remainder,
                            0,
                            newInputBuffer,
                            0,
                            remainder.Length);

                        ArrayCopier.C(
                            inputBuffer,
                            inputOffset,
                            newInputBuffer,
                            remainder.Length,
                            inputCount);

                        // Emptied so the same bytes are not prepended twice.
                        remainder = null;

                        inputBuffer = newInputBuffer;
                        inputOffset = 0;
                        inputCount = inputBuffer.Length;
                    }
                }

                Byte[] outArray = null;

                try
                {
                    // outArray starts as the caller's buffer; the finally block uses this to tell
                    // whether a private copy was made.
                    outArray = inputBuffer;

                    if ((this.info.Flags & CngAesBase.FlagChainCalls) ==
                        CngAesBase.FlagChainCalls)
                    {
                        // This is the count of trailing bytes past the last whole block: 40 bytes
                        // with a 16-byte block leaves 8.
                        int blockSizeBytes = inputCount % (this.parent.BlockSize / 8);

                        // Chained calls take whole blocks, so the tail is cut off and kept in
                        // remainder; with 40 bytes, 32 go to bcrypt now and 8 wait for the next
                        // call.
                        if (blockSizeBytes > 0)
                        {
                            // Don't process the last partial block; save it for the next call

                            inputCount -= blockSizeBytes;

                            this.remainder = StringHelper.r(inputBuffer, inputOffset + inputCount, blockSizeBytes);
                        }
                    }

                    // A slice is copied whenever the data does not fill the whole buffer from
                    // offset 0, because bcrypt is given the array and its full length.
                    if (inputOffset > 0 ||
                        inputCount != inputBuffer.Length)
                    {
                        outArray = new byte[inputCount];
                        Array.Copy(
                            inputBuffer,
                            inputOffset,
                            outArray,
                            0,
                            outArray.Length);
                    }

                    // Once started, a call with no bytes left returns CryptoSettingsBase.L without
                    // calling bcrypt.
                    if (this.started &&
                        inputCount == 0)
                    {
                        return CryptoSettingsBase.L;
                    }

                    if (this.encrypting)
                    {
                        // The parent's key handle is read here, so the key must be set before data
                        // flows.
                        return BCryptNative.EncryptData(
                            this.parent.hKey,
                            outArray,
                            this.mac,
                            ref this.info);
                    }
                    else
                    {
                        return BCryptNative.DecryptData(
                            this.parent.hKey,
                            outArray,
                            this.mac,
                            ref this.info);
                    }
                }
                finally
                {
                    // Only a private copy is cleared after use; the caller's buffer is left as it
                    // is.
                    if (outArray != inputBuffer)
                    {
                        Array.Clear(outArray, 0, outArray.Length);
                    }
                }
            }

            #endregion

            #region IDisposable Implementation

            /// <summary>
            /// Frees the unmanaged mode-info buffers if Dispose was never called.
            /// </summary>
            ~CngCryptoTransform()
            {
                this.Dispose(false);
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void Dispose(bool disposing)
            {
                // Both paths free only the mode-info buffers; the mac buffer is managed memory.
                this.info.Dispose();
            }

            #endregion

            /// <summary>
            /// Resets all the parameters for the cipher
            /// </summary>
            public void Begin(
                byte[] iv,
                byte[] authData,
                byte[] tag,
                int tagSize)
            {
                // Resets finalization so a new message can follow; held-back bytes and started are
                // kept.
                this.isFinalized = false;
                Initialize(iv, authData, tag, tagSize);

                // Runs after Initialize, so it is reached only when the new mode info was built.
                this.parent.I(tagSize);
            }
        }

        /// <summary>
        /// Passes the parent's IV, block size and feedback size to its base and forwards data and
        /// tag calls to one CngCryptoTransform.
        /// </summary>
        private sealed class CngDecryptor : DecryptTransformBase, ICipherDecryptor, ICryptoTransform, IDisposable
        {
            private CngAesBase.CngCryptoTransform blockCipher = null;

            /// <summary>
            /// Initializes a new instance of CBC class for decryption purposes.
            /// </summary>
            /// <param name="parent">The AES mode used to populate the IV, key and auth tag in the CngCryptoTransform class</param>
            public CngDecryptor(CngAesBase parent)
                : base(parent.IV,
                      parent.BlockSize,
                      parent.BlockSize,
                      CipherMode.CBC,
                      PaddingMode.None,
                      parent.FeedbackSize)
            {
                // The transform is built before started is set, so its first Initialize sets the
                // chain flag whenever the mode is not CCM.
                this.blockCipher =
                    new CngAesBase.CngCryptoTransform(parent, false);

                this.cme = true;
                this.blockCipher.SetStarted(parent.GetChainCalls());
            }

            public override void ProcessBlock(
                byte[] iv,
                byte[] authData,
                byte[] tag,
                int tagSize)
            {
                // Restarts the transform for a new message with the caller's IV, associated data,
                // expected tag and tag size.
                this.blockCipher.Begin(
                    iv,
                    authData,
                    tag,
                    tagSize);
            }

            protected override void FlushBlock()
            {
                // Flushes the base buffer clz in place: it is both input and output, from offset
                // 0.
                this.blockCipher.TransformBlock(
                    this.clz,
                    0,
                    this.clz.Length,
                    this.clz,
                    0);
            }

            public override Byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                // Final data goes straight to the transform, which then ignores any further final
                // call.
                Byte[] final = this.blockCipher.TransformFinalBlock(
                    inputBuffer,
                    inputOffset,
                    inputCount);

                return final;
            }

            public Byte[] GetTag()
            {
                // The tag comes from the transform's unmanaged buffer.
                Byte[] authTag = this.blockCipher.GetTag();
                return authTag;
            }

            public void SetTag(byte[] tag)
            {
                this.blockCipher.SetTag(tag);
            }
        }

        private sealed class CngEncryptor : CipherTransformBase, ICipherDecryptor, ICryptoTransform, IDisposable
        {
            private CngAesBase.CngCryptoTransform blockCipher = null;

            /// <summary>
            /// Initializes a new instance of CBC class for encryption purposes.
            /// </summary>
            /// <param name="parent">The AES mode used to populate the IV, key and auth tag in the CngCryptoTransform class</param>
            public CngEncryptor(CngAesBase parent)
                : base(parent.IV,
                       parent.BlockSize,
                       parent.BlockSize,
                       CipherMode.CBC,
                       PaddingMode.None,
                       parent.FeedbackSize)
            {
                this.blockCipher = 
                    new CngAesBase.CngCryptoTransform(parent, true);

                this.cme = true;
                this.blockCipher.SetStarted(parent.GetChainCalls());
            }

            public override void ProcessBlock(
                byte[] iv,
                byte[] authData,
                int tagSize)
            {
                // Passes CryptoSettingsBase.L instead of a caller tag; the computed tag is read
                // afterwards with GetTag.
                this.blockCipher.Begin(
                    iv,
                    authData,
                    CryptoSettingsBase.L,
                    tagSize);
            }

            protected override void FlushBlock()
            {
                this.blockCipher.TransformBlock(
                    this.clz,
                    0,
                    this.clz.Length,
                    this.clz,
                    0);
            }

            public override Byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                Byte[] final = this.blockCipher.TransformFinalBlock(
                    inputBuffer,
                    inputOffset,
                    inputCount);

                return final;
            }

            public Byte[] GetTag()
            {
                Byte[] authTag = this.blockCipher.GetTag();
                return authTag;
            }

            /// <summary>
            /// Has no body: on encryption bcrypt produces the tag rather than taking one.
            /// </summary>
            public void SetTag(byte[] tag)
            {
            }
        }
    }

    /// <summary>
    /// A thin managed wrapper over the AES-GCM encryption scheme from the CNG provider.
    /// </summary>
    internal sealed class CngAesGcm : CngAesBase
    {
        /// <summary>
        /// Creates a new instance of the class, and then assigns the default parameters
        /// </summary>
        public CngAesGcm()
        {
            // Now set our GCM specific properties
            Byte[] temp = Encoding.Unicode.GetBytes(BCryptNative.ChainingModeGCM);
            // Runs after the base constructor has opened the handle; sets GCM chaining on it as
            // UTF-16 bytes, and a failure throws 1005.
            BCryptNative.SetPropertyChecked(
                this.AlgorithmHandle,
                BCryptNative.ChainingMode,
                temp);
        }

        /// <summary>
        /// Generates a random IV
        /// </summary>
        public override void GenerateIV()
        {
            // Twelve bytes is the 96-bit nonce length commonly used with GCM.
            this.SetIV(CipherFactory.qq(12));
		}
    }
	
    /// <summary>
    /// A managed AES implementation defaulting to CBC mode and a 256-bit key.
    /// </summary>
    internal sealed class ManagedAes256Cbc : SymmetricCipherBase
    {
        /// <summary>
        /// Creates a new instance of the class, and then assigns the default parameters
        /// </summary>
        public ManagedAes256Cbc()
        {
            // Override the defaults in the base class
            this.LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            // Block size fixed at 128 bits; key sizes 128 to 256 bits in steps of 64.
            this.LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };

            this.BlockSizeValue = 128;
            this.FeedbackSizeValue = 128;
            // Defaults are a 256-bit key with CBC and no padding.
            this.KeySizeValue = 256;

            this.ModeValue = CipherMode.CBC;
            this.PaddingValue = PaddingMode.None;
        }

        /// <summary>
        /// Creates an ICryptoTransform instance that has been assigned a key, IV and padding information
        /// </summary>
        /// <param name="key">The user's key</param>
        /// <param name="iv">The IV</param>
        /// <returns>An ICryptoTransform instance that can decrypt the current class</returns>
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            // Each call builds a fresh transform from the arguments and the current mode, padding
            // and feedback size.
            ICryptoTransform decryptor = new ManagedAes256Cbc.ManagedTransform(
                key,
                iv,
                false,
                this.ModeValue,
                this.PaddingValue,
                this.FeedbackSize);

            return decryptor;
        }

        /// <summary>
        /// Creates an ICryptoTransform instance that has been assigned a key, IV and padding information
        /// </summary>
        /// <param name="key">The user's key</param>
        /// <param name="iv">The IV</param>
        /// <returns>An ICryptoTransform instance that can encrypt the current class</returns>
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            ICryptoTransform encryptor = new ManagedAes256Cbc.ManagedTransform(
                key,
                iv,
                true,
                this.ModeValue,
                this.PaddingValue,
                this.FeedbackSize);

            return encryptor;
        }

        /// <summary>
        /// Generates a random IV
        /// </summary>
        public override void GenerateIV()
        {
            // Requests BlockSizeValue / 8 bytes, 16 for the 128-bit block.
            this.SetIV(CipherFactory.qq(this.BlockSizeValue / 8));
        }

        /// <summary>
        /// Generates a random key
        /// </summary>
        public override void GenerateKey()
        {
            this.SetKey(
                CipherFactory.qq(this.KeySizeValue / 8));
        }

        /// <summary>
        /// Forwards all block work to one XtsAesTransform set up at construction, picking its
        /// encrypt or decrypt routine by the flag.
        /// </summary>
        private sealed class ManagedTransform : ICryptoTransform, IDisposable
        {
            private bool encryption;
            #region ICryptoTransform implementation

            public int InputBlockSize
            {
                get
                {
                    // Fixed at 128, whatever the parent's settings.
                    return 128;
                }
            }

            public int OutputBlockSize
            {
                get
                {
                    return 128;
                }
            }

            public bool CanTransformMultipleBlocks
            {
                get
                {
                    return true;
                }
            }

            public bool CanReuseTransform
            {
                get
                {
                    // Unlike the CNG transform, this one reports reuse as allowed.
                    return true;
                }
            }

            private XtsAesTransform aesManaged = new XtsAesTransform();

            public ManagedTransform(
                byte[] key,
                byte[] iv,
                bool encryption,
                CipherMode mode,
                PaddingMode padding,
                int feedbackSize)
            {
                this.encryption = encryption;
                aesManaged.Initialize(
                    key,
                    iv,
                    encryption,
                    mode,
                    padding,
                    feedbackSize);
            }

            public int TransformBlock(
                byte[] inputBuffer,
                int inputOffset,
                int inputCount,
                byte[] outputBuffer,
                int outputOffset)
            {
                int totalParsed;

                if (this.encryption)
                {
                    // The final argument false marks a non-final call; the count returned by the
                    // inner transform is what TransformBlock reports.
                    totalParsed = aesManaged.EncryptBlocks(
                        inputBuffer,
                        inputOffset,
                        inputCount,
                        outputBuffer,
                        outputOffset,
                        false);
                }
                else
                {
                    totalParsed = aesManaged.DecryptBlocks(
                    inputBuffer,
                        inputOffset,
                        inputCount,
                        outputBuffer,
                        outputOffset,
                        false);
                }

                return totalParsed;
            }

            public byte[] TransformFinalBlock(
                byte[] inputBuffer,
                int inputOffset,
                int inputCount)
            {
                int fullOutput = 0;
                byte[] outArray;
                byte[] fullData;
                int blockSize;

                byte[] fullDataTemp;

                // CFB without padding can end on a partial segment, which is padded up, processed
                // and then cut back.
                if (this.aesManaged.GetCipherMode() == CipherMode.CFB &&
                    this.aesManaged.GetPaddingMode() == PaddingMode.None)
                {
                    blockSize = this.aesManaged.GetFeedbackSize();

                    if (inputCount % blockSize != 0)
                    {
                        // Rounds up to the next multiple: with 20 bytes and a size of 16, fullData
                        // is 32 bytes and the last 12 are zero.
                        fullData = new byte[((inputCount / blockSize) + 1) * blockSize];
                        Array.Copy(inputBuffer, inputOffset, fullData, 0, inputCount);
                        outArray = new byte[fullData.Length];

                        if (this.encryption)
                        {
                            fullOutput = aesManaged.EncryptBlocks(
                                fullData,
                                0,
                                fullData.Length,
                                outArray,
                                0,
                                true);
                        }
                        else
                        {
                            fullOutput = aesManaged.DecryptBlocks(
                                fullData,
                                0,
                                fullData.Length,
                                outArray,
                                0,
                                true);
                        }

                        // Only inputCount bytes are returned, 20 in that example, so output length
                        // matches input length.
                        fullDataTemp = new byte[inputCount];
                        Array.Copy(outArray, 0, fullDataTemp, 0, inputCount);

                        return fullDataTemp;
                    }
                }

                if (this.encryption)
                {
                    // Room for one extra 16-byte block on encryption in case the final call emits
                    // more than the input; the result is trimmed to fullOutput.
                    outArray = new byte[inputCount + 16];
                    fullOutput = aesManaged.EncryptBlocks(
                        inputBuffer,
                        inputOffset,
                        inputCount,
                        outArray,
                        0,
                        true);
                }
                else
                {
                    // Decryption output is sized to the input length.
                    outArray = new byte[inputCount];
                    fullOutput = aesManaged.DecryptBlocks(
                        inputBuffer,
                        inputOffset,
                        inputCount,
                        outArray,
                        0,
                        true);
                }

                // Copies only the bytes the inner transform reported producing.
                fullDataTemp = new byte[fullOutput];
                Array.Copy(outArray, 0, fullDataTemp, 0, fullOutput);

                return fullDataTemp;
            }
            #endregion

            #region IDisposable Implementation

            public void Dispose()
            {
                // Releases the inner transform.
                aesManaged.Dispose();
                GC.SuppressFinalize(this);
            }
            #endregion
        }
    }
}
