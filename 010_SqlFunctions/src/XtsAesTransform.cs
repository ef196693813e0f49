/*
 * Runs AES through the Windows CNG (BCrypt) API for ECB, CBC, CFB and a counter mode built on top
 * of ECB. Initialize must run first: it opens the AES provider, sets the chaining mode and CFB
 * segment size, and imports the raw key. EncryptBlocks and DecryptBlocks pass whole blocks to
 * BCrypt, or to ProcessCounter in counter mode, and add or strip padding in managed code on the
 * final call. The iv array is shared state: BCrypt updates it between chained calls and
 * ProcessCounter increments it per block, so calls must follow stream order. Dispose frees the
 * native handles and memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// Cng symmetric algorithm: AES
    /// </summary>
    internal sealed class XtsAesTransform
    {
        /// <summary>
        /// CipherMode has no named member with value 6, so this value serves as a private marker
        /// for counter mode in Initialize, EncryptBlocks and DecryptBlocks.
        /// </summary>
        private const CipherMode CounterMode = (CipherMode)6;

        /// <summary>
        /// Bytes per feedback segment. It is 16 for every mode except CFB, where Initialize sets it
        /// to feedbackBits / 8, so 8 bits gives 1. The encrypt and decrypt paths use it for their
        /// length and output-space checks.
        /// </summary>
        private int feedbackSize = 16;
        /// <summary>
        /// Native resources owned by this instance: the AES provider handle, the imported key
        /// handle and the unmanaged buffer that backs the key. ReleaseKey frees the key pair, and
        /// Dispose also closes the provider.
        /// </summary>
        private nint algorithmHandle = IntPtr.Zero;
        private nint keyHandle = IntPtr.Zero;
        private nint keyObject = IntPtr.Zero;
        private nint secondKeyHandle = IntPtr.Zero;
        private nint secondKeyObject = IntPtr.Zero;

        // For CTR mode.
        private byte[] counterBuffer = CryptoSettingsBase.L;

        private CipherMode cipherMode;
        private PaddingMode paddingMode;

        /// <summary>
        /// Working IV or counter, 16 bytes in every mode except ECB. It changes as data is
        /// processed, so one instance tracks a single stream position.
        /// </summary>
        private byte[] iv;
        private int ivLength;

        /// <summary>
        /// Set once per process by the static constructor, from whether an XTS-AES provider could
        /// be opened.
        /// </summary>
        private static bool isXtsSupported = false;
        // Constructor.

        static XtsAesTransform()
        {
            isXtsSupported = false;

            // The provider is opened only to record availability and is closed right away, so no
            // handle stays open.
            nint provider = IntPtr.Zero;
            int status = BCryptNative.OpenAlgorithmProvider(out provider, "XTS-AES", null, 0);
            isXtsSupported = (status == 0);
            if (provider != IntPtr.Zero)
            {
                BCryptNative.CloseAlgorithmProvider(provider, 0);
                provider = IntPtr.Zero;
            }
        }

        // Methods.
        public void Initialize(byte[] key, byte[] initializationVector, bool encrypting, CipherMode mode, PaddingMode padding, int feedbackBits)
        {
            // The IV is copied into a fresh 16-byte array rather than kept by reference, because
            // processing changes it; ECB keeps no IV and passes length 0. Counter mode asks BCrypt
            // for ECB, since ProcessCounter builds the keystream itself by encrypting counter
            // blocks.
            int ret = 0;
            paddingMode = padding;
            cipherMode = mode;
            // Adjust the size for modes.
            if (mode == CipherMode.ECB)
            {
                iv = null;
                ivLength = 0;
            }
            else
            {
                iv = new byte[16];

                ivLength = 16;
                ArrayCopier.C(initializationVector, 0, iv, 0, initializationVector.Length);
            }

            // Each call opens a new provider handle into algorithmHandle; a failure throws
            // CryptoException 1003 before any key is touched.
            ret = BCryptNative.OpenAlgorithmProvider(out algorithmHandle, "AES", null, 0);
            if (ret != 0)
            {
                throw new CryptoException(1003, "Cannot open AES algorithm provider.");
            }

            byte[] chainingMode;
            // Set cipher mode.
            if (mode == CipherMode.CBC)
            {
                chainingMode = Encoding.Unicode.GetBytes(BCryptNative.ChainingModeCBC);
            }
            else if (mode == CipherMode.ECB)
            {
                chainingMode = Encoding.Unicode.GetBytes(BCryptNative.ChainingModeECB);
            }
            else if (mode == CipherMode.CFB)
            {
                chainingMode = Encoding.Unicode.GetBytes(BCryptNative.ChainingModeCFB);
            }
            else if (mode == CounterMode)
            {
                chainingMode = Encoding.Unicode.GetBytes(BCryptNative.ChainingModeECB);
            }
            else
            {
                throw new CryptoException(1001, "Invalid cipher mode.");
            }

            // The chaining mode is set on the provider before the key is imported, because the key
            // created from this handle takes on the provider's chaining mode.
            BCryptNative.SetPropertyChecked(algorithmHandle, BCryptNative.ChainingMode, chainingMode);

            if (mode == System.Security.Cryptography.CipherMode.CFB)
            {
                // For example, 8 feedback bits give a 1-byte segment. When BCrypt returns that one
                // not-supported status, only a 16-byte segment throws and other sizes continue
                // without an error; any other non-zero status throws 1001.
                feedbackSize = feedbackBits / 8;
                var blockLength = System.BitConverter.GetBytes(feedbackSize);
                ret = BCryptNative.SetPropertyBytes(algorithmHandle, BCryptNative.MessageBlockLength, blockLength, 0);
                if (ret == unchecked((int)0xC00000BB))
                {
                    if (feedbackSize == 16)
                    {
                        throw new CryptoException(1001, "CFB 128 cipher mode is not supported.");
                    }
                }
                else if (ret != 0)
                {
                    throw new CryptoException(1001, "Failed to set cipher mode. Error code: " + ret);
                }
            }
            else
            {
                feedbackSize = 16;
            }

            // Release any previous key.
            ReleaseKey();

            // Get key object size.
            var objectLength = BCryptNative.GetPropertyBytes(algorithmHandle, BCryptNative.ObjectLength);
            // Releasing any earlier key first lets Initialize run again without keeping the old
            // key. The provider reports the key-object size, and that unmanaged buffer has to stay
            // allocated while keyHandle is alive, which is why ReleaseKey frees the two together.
            int objectSize = System.BitConverter.ToInt32(objectLength, 0);
            keyObject = System.Runtime.InteropServices.Marshal.AllocHGlobal(objectSize);
            // Key blob: magic, version (1), key size in bytes, clear text key.
            byte[] keyBlob = new byte[BCryptNative.KeyDataBlobMagic.Length + 4 + 4 + key.Length];
            // Blob layout: the magic, a 4-byte version whose first byte is set to 1, the 4-byte
            // key length as written by BitConverter, and then the key bytes. A 32-byte key gives
            // KeyDataBlobMagic.Length + 4 + 4 + 32 bytes.
            int position = 0;
            ArrayCopier.C(BCryptNative.KeyDataBlobMagic, 0, keyBlob, position, BCryptNative.KeyDataBlobMagic.Length);
            position += BCryptNative.KeyDataBlobMagic.Length;
            keyBlob[position] = 1;
            position += 4;
            var keySize = BitConverter.GetBytes(key.Length);
            ArrayCopier.C(keySize, 0, keyBlob, position, 4);
            position += 4;
            ArrayCopier.C(key, 0, keyBlob, position, key.Length);
            // A failed import throws CryptoException 1004, and the provider handle stays open
            // until Dispose.
            ret = (int)BCryptNative.ImportKey(algorithmHandle, IntPtr.Zero, BCryptNative.KeyDataBlob, out keyHandle, keyObject, objectSize, keyBlob, keyBlob.Length, 0);
            if (ret != 0)
            {
                throw new CryptoException(1004, "Cannot import key. Error code: " + ret);
            }
        }

        public CipherMode GetCipherMode()
        {
            CipherMode mode;
            mode = cipherMode;
            return mode;
        }

        public PaddingMode GetPaddingMode()
        {
            PaddingMode mode;
            mode = paddingMode;
            return mode;
        }

        public int GetFeedbackSize()
        {
            int size;
            size = this.feedbackSize;
            return size;
        }

        /// <summary>
        /// Encrypts inputCount bytes and returns the number of bytes written. Non-final calls must
        /// be whole 16-byte blocks. On the final call a partial tail is padded to a full block and
        /// encrypted separately, unless padding is None. With PaddingMode.None and a 1-byte CFB
        /// segment, any length is accepted.
        /// </summary>
        public int EncryptBlocks(byte[] input,
                     int inputOffset,
                     int inputCount,
                     byte[] output,
                     int outputOffset,
                     bool isFinal)
        {
            int ret = 0;
            bool isCounterMode = cipherMode == CounterMode;
            // Verify that there is no remaining bytes in the input buffer.  
            int remBytes;
            if (paddingMode == PaddingMode.None && feedbackSize == 1)
            {
                remBytes = 0;
            }
            else
            {
                remBytes = inputCount % 16;
            }

            if (isFinal)
            {
                if (remBytes > 0 && paddingMode == PaddingMode.None)
                {
                    throw new CryptoException(1002, "Length is not a multiple of InputBlockSize and Padding is set to None.");
                }
                // Worked case: inputCount 20 with a 16-byte segment leaves remBytes 4, so output
                // needs 20 + 16 - 4 = 32 bytes, one full block plus the padded block.
                if (paddingMode != PaddingMode.None && output.Length - outputOffset < inputCount + this.feedbackSize - remBytes)
                {
                    throw new CryptoException(1005, "The output buffer is too small.");
                }
            }
            else
            {
                if (remBytes > 0)
                {
                    throw new CryptoException(1005, "Length must be a multiple of InputBlockSize.");
                }
            }

            int totalBytes = 0;
            int written = 0;
            // count starts as the whole-block part of the input. The loop calls again until
            // totalBytes reaches it, recomputing count as whatever remains after each call.
            int count = inputCount - remBytes;
            byte[] inputBuffer = input;
            byte[] outputBuffer = output;
            while (count > totalBytes)
            {
                count = inputCount - remBytes - totalBytes;
                if (isCounterMode)
                {
                    written = ProcessCounter(input, inputOffset, count, output, outputOffset);
                }
                else
                {
                    // BCrypt takes arrays without offsets, so a non-zero offset means copying the
                    // span into a temporary buffer and, on the output side, copying the result
                    // back afterwards.
                    if (inputOffset > 0)
                    {
                        inputBuffer = new byte[count];
                        Array.Copy(input, inputOffset, inputBuffer, 0, inputBuffer.Length);
                    }
                    if (outputOffset > 0)
                    {
                        outputBuffer = new byte[count];
                    }

                    // iv is passed on every call so BCrypt continues the chain from where the
                    // previous call ended and updates it for the next one.
                    ret = BCryptNative.Encrypt(keyHandle,
                                                 inputBuffer,
                                                 count,
                                                 IntPtr.Zero,
                                                 iv,
                                                 ivLength,
                                                 outputBuffer,
                                                 outputBuffer.Length,
                                                 out written,
                                                 0);
                    if (ret != 0)
                    {
                        throw new CryptoException(1005, "Encrypt Error: " + ret);
                    }

                    if (outputOffset > 0)
                    {
                        Array.Copy(outputBuffer, 0, output, outputOffset, written);
                    }
                }
                totalBytes += written;

                // Increment the array indexes to look for next block chunk.
                inputOffset += written;
                outputOffset += written;
            }

            // Process remaining bytes if padding mode is not PaddingMode.None.
            if (isFinal && paddingMode != PaddingMode.None)
            {
                // The remBytes leftover go into a zeroed 16-byte block and the rest is padding.
                // With remBytes 4 and PKCS7, twelve bytes of value 12 are appended; with remBytes
                // 0 a whole block of sixteen 16s is added, so padded output grows by up to one
                // block.
                inputBuffer = new byte[16];
                Array.Copy(input, inputOffset, inputBuffer, 0, remBytes);
                AddPadding(inputBuffer, remBytes, 16 - remBytes, paddingMode);
                if (isCounterMode)
                {
                    written = ProcessCounter(inputBuffer, 0, inputBuffer.Length, inputBuffer, 0);
                }
                else
                {
                    ret = BCryptNative.Encrypt(keyHandle, inputBuffer, inputBuffer.Length, IntPtr.Zero, iv, ivLength, inputBuffer, inputBuffer.Length, out written, 0);
                    if (ret != 0)
                    {
                        throw new CryptoException(1005, "Encrypt Error: " + ret);
                    }
                }
                // The padded block lands right after the whole blocks, because the loop has
                // already advanced outputOffset by what it wrote.
                Array.Copy(inputBuffer, 0, output, outputOffset, written);
                totalBytes += written;
            }
            return totalBytes;
        }

        /// <summary>
        /// Decrypts whole feedback segments and, on the final call, strips padding from everything
        /// this call wrote. Empty input returns 0 with no checks. The input length must be a
        /// multiple of feedbackSize, so with 16-byte segments 32 bytes pass and 20 throw.
        /// </summary>
        public int DecryptBlocks(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, bool isFinal) 
        { 
            int bytesWritten;
            if (inputCount == 0) 
            {
                bytesWritten = 0;
            }
            else
            {

                int ret = 0;
                bool isCounterMode = cipherMode == CounterMode;
                // if not intermediate block, verify that there is enough space in
                // the output buffer for the minimum padding size.
                if (isFinal && output.Length - outputOffset < this.feedbackSize)
                {
                    throw new CryptoException(1005, "The output buffer is too small.");
                }

                // Verify that there is no remaining bytes in the input buffer.
                if (inputCount % this.feedbackSize > 0)
                {
                    throw new CryptoException(1005, "Length must be a multiple of InputBlockSize.");
                }

                int cTotalBytes = 0;
                int cLen = 0;
                int cCount = inputCount;
                var inputBuffer = input;
                var outputBuffer = output;
                while (cCount > cTotalBytes)
                {
                    cCount = inputCount - cTotalBytes;

                    if (isCounterMode)
                    {
                        // Counter-mode decryption is the same XOR as encryption, so ProcessCounter
                        // serves both directions.
                        cLen = ProcessCounter(input, inputOffset, cCount, output, outputOffset + cTotalBytes);
                    }
                    else
                    {
                        if (inputOffset > 0)
                        {
                            inputBuffer = new byte[cCount];
                            Array.Copy(input, inputOffset, inputBuffer, 0, inputBuffer.Length);
                        }
                        if (outputOffset > 0)
                        {
                            outputBuffer = new byte[cCount];
                        }

                    // The flags argument is 0, so BCrypt does no padding work; padding is removed
                    // below in managed code.
                    ret = BCryptNative.Decrypt(keyHandle, 
                                    inputBuffer, 
                                    cCount, 
                                    IntPtr.Zero, 
                                    iv, 
                                    ivLength, 
                                    outputBuffer, 
                                    outputBuffer.Length, out cLen, 0);
                        if (ret != 0)
                        {
                            throw new CryptoException(1005, "Decrypt Error: " + ret);
                        }

                        if (outputOffset > 0)
                        {
                            Array.Copy(outputBuffer, 0, output, outputOffset + cTotalBytes, cLen);
                        }
                    }

                    // Only inputOffset moves forward; the output position is always derived as
                    // outputOffset + cTotalBytes.
                    cTotalBytes += cLen;

                    // Increment the array indexes to look for next block chunk.
                    inputOffset += cLen;
                }
                // Process last block if padding mode is not PaddingMode.None.
                if (isFinal && paddingMode != PaddingMode.None)
                {
                    // RemovePadding reads the decrypted bytes back from output and returns a
                    // shorter copy, which is written back at outputOffset, and the count shrinks
                    // to match. For 32 bytes ending in PKCS7 value 5, the result is 27.
                    outputBuffer = RemovePadding(output, outputOffset, cTotalBytes, paddingMode);
                    Array.Copy(outputBuffer, 0, output, outputOffset, outputBuffer.Length);
                    cTotalBytes = outputBuffer.Length;
                }
                bytesWritten = cTotalBytes;
            }
            return bytesWritten;
        }

        /// <summary>
        /// Makes one 16-byte counter block per block of data from successive iv values, encrypts
        /// them all in one ECB call with no IV, then XORs the keystream with the data. For count
        /// 40: ceil(40/16) = 3 blocks, 48 keystream bytes and iv advanced by 3. Only 40 bytes are
        /// XORed and returned; the other 8 are dropped, so the next call starts on a fresh block.
        /// </summary>
        private int ProcessCounter(byte[] encryptedData, int offset, int count, byte[] plainData, int o2)
        {
            int pos = 0;
            int size = count;
            long elementSize = (count + ivLength - 1) / ivLength;
            int totalSize = (int)(elementSize * ivLength);
            // counterBuffer only grows. A larger earlier buffer is reused, and only its first
            // totalSize bytes are filled and encrypted.
            if (counterBuffer.Length < totalSize)
            {
                counterBuffer = new byte[totalSize];
            }
            // Calculate counter.
            for (int i = 0; i < elementSize; i++)
            {
                Array.Copy(iv, 0, counterBuffer, i * ivLength, ivLength);
                Increment(iv, 1);
            }

            // Encrypt counter.
            int retcode = BCryptNative.Encrypt(keyHandle, counterBuffer, totalSize, IntPtr.Zero, null, 0, counterBuffer, totalSize, out pos, 0);
            if (retcode != 0)
            {
                throw new CryptoException(1005, "ProcessCTR Error: " + retcode);
            }

            // Capping at count keeps a partial last block from writing past the caller's data.
            if (pos > size)
            {
                pos = size;
            }

            // XOR encrypted and plain text.
            for (int i = 0; i < pos; i++)
            {
                plainData[i + o2] = (byte)(encryptedData[i + offset] ^ counterBuffer[i]);
            }

            return pos;
        }

        /// <summary>
        /// Adds o to arr read as a big-endian unsigned number, carrying toward index 0. A carry out
        /// of the first byte is dropped, so all-0xFF wraps to all zeros. With o == 1, a counter
        /// ending 00 FF FF becomes 01 00 00.
        /// </summary>
        private void Increment(byte[] arr, int o)
        {
            if (o == 1)
            {
                // This is intended for incrementing arr by one. It is optimized to do less work than the code below.
                for (int i = arr.Length - 1; i >= 0; i--)
                {
                    if ((arr[i] & 0xFF) == 0xFF)
                    {
                        arr[i] = 0;
                    }
                    else
                    {
                        arr[i]++;
                        break;
                    }
                }
            }
            else
            {
                // The general case adds o one byte at a time from the end. For ending bytes 01 F0
                // plus 0x20, the last byte gives 0x110, so it becomes 10 and 1 carries, leaving 02
                // 10.
                for (int i = arr.Length - 1; i >= 0; i--)
                {
                    int num = o & 0xFF;
                    o >>= 8;
                    int val = arr[i];
                    if (val + num > 255)
                    {
                        arr[i] = (byte)(val + num & 0xFF);
                        o++;
                    }
                    else
                    {
                        arr[i] += (byte)num;
                        if (o == 0)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases the resources associated with this transform.
        /// </summary>
        public void Dispose()
        {
            // Frees the key first and then the provider handle; every handle is zeroed afterwards,
            // so a second call frees nothing more.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            ReleaseKey();

            if (algorithmHandle != IntPtr.Zero)
            {
                BCryptNative.CloseAlgorithmProvider(algorithmHandle, 0);
                algorithmHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Destroys each key handle before freeing the memory behind it and zeroes every field, so
        /// a repeat call, or a call before Initialize, finds nothing to free.
        /// </summary>
        private void ReleaseKey()
        {
            if (keyHandle != IntPtr.Zero)
            {
                BCryptNative.DestroyKey(keyHandle);
                keyHandle = IntPtr.Zero;
            }

            if (keyObject != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(keyObject);
                keyObject = IntPtr.Zero;
            }

            if (this.secondKeyHandle != IntPtr.Zero)
            {
                BCryptNative.DestroyKey(this.secondKeyHandle);
                this.secondKeyHandle = IntPtr.Zero;
            }

            if (secondKeyObject != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(secondKeyObject);
                secondKeyObject = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Writes len padding bytes starting at arr[o]; len 0 or PaddingMode.None leave arr
        /// unchanged. For len 12: ANSIX923 writes eleven zeros then 12, Zeros writes twelve zeros,
        /// PKCS7 writes twelve bytes of 12, and ISO10126 passes the first eleven to CipherFactory.J
        /// and ends with 12.
        /// </summary>
        private static void AddPadding(byte[] arr, int o, int len, PaddingMode mode)
        {
            if (len > 0)
            {
                switch (mode)
                {
                    case PaddingMode.ISO10126:
                        CipherFactory.J(arr, o, len - 1);
                        arr[o + len - 1] = (byte)(len & 0xFF);
                        break;
                    case PaddingMode.ANSIX923:
                        for (int i = 0; i < len - 1; i++)
                        {
                            arr[o + i] = 0;
                        }
                        arr[o + len - 1] = (byte)(len & 0xFF);
                        break;
                    case PaddingMode.Zeros:
                        for (int i = 0; i < len; i++)
                        {
                            arr[o + i] = 0;
                        }
                        break;
                    case PaddingMode.PKCS7:
                        for (int i = 0; i < len; i++)
                        {
                            arr[o + i] = (byte)(len & 0xFF);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns a copy of the cnt bytes at offset without their padding. ISO10126, ANSIX923 and
        /// PKCS7 take the count from the last byte, while Zeros counts trailing zero bytes, so 41
        /// 42 00 00 drops 2. A count above cnt throws CryptoException 1002. cnt 0 returns an empty
        /// array, and None removes nothing.
        /// </summary>
        private static byte[] RemovePadding(byte[] arr, int offset, int cnt, PaddingMode mode)
        {
            int padding = 0;
            if (cnt > 0)
            {
                switch (mode)
                {
                    case PaddingMode.ISO10126:
                        padding = arr[offset + cnt - 1];
                        break;
                    case PaddingMode.ANSIX923:
                        padding = arr[offset + cnt - 1];
                        break;
                    case PaddingMode.Zeros:
                        // The loop stops at the first non-zero byte or once every byte is counted,
                        // so an all-zero buffer becomes empty.
                        for (; cnt > padding && arr[offset + cnt - padding - 1] == 0; padding++);
                        break;
                    case PaddingMode.PKCS7:
                        padding = arr[offset + cnt - 1];
                        break;
                }

                if (padding > cnt)
                {
                    throw new CryptoException(1002, "Invalid padding. This may be an indication that the key is incorrect.");
                }
            }

            // Construct reply.
            byte[] retBuf = new byte[cnt - padding];
            Array.Copy(arr, offset, retBuf, 0, retBuf.Length);
            return retBuf;
        }
    }
}
