/*
 * Runs AES through the Windows CNG (BCrypt) native calls with block chaining and padding, builds
 * RSA and DSA key objects from spec types and encodes them as DER byte arrays, and holds validated
 * value types for elliptic-curve points, curves, prime fields and domain parameters. On the AES
 * side, Initialize opens the provider, sets the chaining mode and imports the key, and only then
 * can EncryptBlocks or DecryptBlocks run. Both methods use the handles, the IV buffer and the
 * block size that Initialize stored, and Dispose releases the unmanaged handles. On the key side,
 * AsymmetricKeyFactory.Create picks a factory by algorithm name, and that factory checks the
 * runtime type of a spec before wrapping its values in a private key class. The elliptic-curve
 * types check their inputs in their constructors and compare by value.
 */
using System;
namespace SqlFunctions
{
  /// <summary>
  /// Each instance owns three unmanaged resources (the algorithm provider handle, the imported key
  /// handle and the heap block behind the key), and each field is zero whenever nothing is held.
  /// </summary>
  internal sealed class CngAesTransform
  {
    /// <summary>
    /// Runs its steps in a fixed order: IV setup, provider open, chaining mode, CFB block length,
    /// release of any earlier key, key-object allocation, then building and importing the key blob.
    /// The first step that fails throws TlsException, and the later steps do not run.
    /// </summary>
    public void Initialize(byte[] key, byte[] iv, bool encrypting, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int feedbackSize)
    {
      int status = 0;
      this.paddingMode = padding;
      this.cipherMode = mode;
      byte[] chainingMode, blockLength, objectLengthBytes;
      int objectLength;
      byte[] blob;
      int offset;
      byte[] keyLength;
      // ECB runs without an IV, so null and length 0 go to every BCrypt call. Every other mode
      // gets a 16-byte buffer owned by this instance, and that buffer, not the caller's iv array,
      // is the one handed to the provider.
      bool check = !(mode == System.Security.Cryptography.CipherMode.ECB);
      if(!check)
      {
        this.iv = null;
        this.ivLength = 0;
      }
      else
      {
        this.iv = new byte[16];
        this.ivLength = 16;
        LockSignal.g(iv, 0, this.iv, 0, iv.Length);
      }

      // Each BCrypt status in this class counts as success only when it is 0.
      status = BCryptNative.OpenAlgorithmProvider(out algorithmHandle, "AES", null, 0);
      check = status == 0;
      if(!check)
      {
        throw new TlsException("Cannot open AES algorithm provider.");
      }

      // Only CBC, ECB and CFB get a chaining-mode string, and any other CipherMode throws before
      // key work starts. The strings are encoded as UTF-16 because CNG property values are wide
      // strings.
      check = !(mode == System.Security.Cryptography.CipherMode.CBC);
      if(!check)
      {
        chainingMode = System.Text.Encoding.Unicode.GetBytes(BCryptNative.CbcChainingMode);
      }
      else
      {
        check = !(mode == System.Security.Cryptography.CipherMode.ECB);
        if(!check)
        {
          chainingMode = System.Text.Encoding.Unicode.GetBytes(BCryptNative.EcbChainingMode);
        }
        else
        {
          check = !(mode == System.Security.Cryptography.CipherMode.CFB);
          if(!check)
          {
            chainingMode = System.Text.Encoding.Unicode.GetBytes(BCryptNative.CfbChainingMode);
          }
          else
          {
            throw new TlsException("Invalid cipher mode.");
          }
        }
      }

      BCryptNative.SetPropertyOrThrow(algorithmHandle, BCryptNative.ChainingModeProperty, chainingMode);
      // In CFB the block size in bytes is feedbackSize / 8, so 8 gives 1 (byte-wise CFB, which
      // later skips padding) and 128 gives 16. The size is written as a 4-byte int. One specific
      // non-zero status is let through unless the size is 16, and every other non-zero status
      // throws with its code.
      check = !(mode == System.Security.Cryptography.CipherMode.CFB);
      if(!check)
      {
        this.blockSize = feedbackSize / 8;
        blockLength = System.BitConverter.GetBytes(this.blockSize);
        status = BCryptNative.SetPropertyValue(algorithmHandle, BCryptNative.MessageBlockLengthProperty, blockLength, 0);
        check = !(status == -1073741637);
        if(!check)
        {
          check = !(this.blockSize == 16);
          if(!check)
          {
            throw new TlsException("CFB 128 cipher mode is not supported.");
          }
        }
        else
        {
          check = status == 0;
          if(!check)
          {
            throw new TlsException("Failed to set cipher mode. Error code: " + status);
          }
        }
      }
      else
      {
        // Modes other than CFB use the 16-byte AES block.
        this.blockSize = 16;
      }

      // Releases any key from an earlier Initialize call before the fields are overwritten, so a
      // second call does not leave the old handle and heap block orphaned.
      FreeKey();
      // ObjectLength is the number of bytes the provider wants for its key object. The block is
      // taken from the unmanaged heap and stays owned here until FreeKey.
      objectLengthBytes = BCryptNative.GetPropertyBytes(algorithmHandle, BCryptNative.ObjectLengthProperty);
      objectLength = System.BitConverter.ToInt32(objectLengthBytes, 0);
      keyObject = System.Runtime.InteropServices.Marshal.AllocHGlobal(objectLength);
      // The blob holds the magic, then a 4-byte field whose low byte is set to 1 (the other three
      // stay zero from array creation), then the key length as 4 bytes in machine byte order, then
      // the key. With a magic of m bytes and a 32-byte key the blob is m + 40 bytes.
      blob = new byte[BCryptNative.KeyDataBlobMagic.Length + 4 + 4 + key.Length];
      offset = 0;
      LockSignal.g(BCryptNative.KeyDataBlobMagic, 0, blob, offset, BCryptNative.KeyDataBlobMagic.Length);
      offset += BCryptNative.KeyDataBlobMagic.Length;
      blob[offset] = 0x01;
      // Moves past all four bytes of the version field, not just the one byte that was set.
      offset += 4;
      keyLength = System.BitConverter.GetBytes(key.Length);
      LockSignal.g(keyLength, 0, blob, offset, 4);
      offset += 4;
      LockSignal.g(key, 0, blob, offset, key.Length);
      // The key handle comes back through the out argument into keyHandle, and the unmanaged
      // keyObject block of objectLength bytes is passed with it.
      status = (int)BCryptNative.W(this.algorithmHandle, System.IntPtr.Zero, BCryptNative.KeyDataBlobType, out this.keyHandle, keyObject, objectLength, blob, blob.Length, 0u);
      check = status == 0;
      if(!check)
      {
        throw new TlsException("Cannot import key. Error code: " + status);
      }
    }

    /// <summary>
    /// Encrypts every whole block in the range. On the final call it also pads and encrypts the
    /// leftover bytes, and it returns the number of bytes written. Example: 37 bytes with PKCS7
    /// padding become 32 bytes of block output plus one 16-byte padded block, so the call returns
    /// 48.
    /// </summary>
    public int EncryptBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool isFinal)
    {
      int status = 0;
      // remainder is the count of bytes past the last whole block: 37 % 16 = 5. With a block size
      // of 1 it is always 0.
      int remainder = count % this.blockSize;
      int total, written, chunkLength;
      byte[] inputChunk, outputChunk;
      int result;
      // A non-final call must hold whole blocks only, because no field keeps leftover bytes
      // between calls. On the final call a partial block is allowed only if padding is on, and the
      // output must have room for count rounded up past the next block boundary: 37 needs 37 + 16
      // - 5 = 48, and 32 needs 48 because a full pad block is added.
      bool check = !isFinal;
      if(!check)
      {
        check = remainder <= 0 || this.paddingMode != System.Security.Cryptography.PaddingMode.None;
        if(!check)
        {
          throw new TlsException("Length is not a multiple of InputBlockSize and Padding is set to None.");
        }

        check = this.paddingMode == System.Security.Cryptography.PaddingMode.None || output.Length - outputOffset >= count + this.blockSize - remainder;
        if(!check)
        {
          throw new TlsException("The output buffer is too small.");
        }
      }
      else
      {
        check = remainder <= 0;
        if(!check)
        {
          throw new TlsException("Length must be a multiple of InputBlockSize.");
        }
      }

      total = 0;
      written = 0;
      // chunkLength is the whole-block part of count, 32 in the 37-byte example. Any count below
      // one block makes it 0, so the loop is skipped.
      chunkLength = count - remainder;
      inputChunk = input;
      outputChunk = output;
      // Each pass encrypts all whole-block bytes not yet done and adds written to total. The loop
      // stops once total reaches the whole-block length.
      while(chunkLength > total)
      {
        chunkLength = count - remainder - total;
        // At offset 0 the caller's arrays go straight to BCrypt. Otherwise the input is staged in
        // a fresh array of chunkLength bytes and the output goes to a temporary array, so the
        // native call always starts at index 0 and the temporary output is copied back at
        // outputOffset.
        check = inputOffset <= 0;
        if(!check)
        {
          inputChunk = new byte[chunkLength];
          System.Array.Copy(input, inputOffset, inputChunk, 0, inputChunk.Length);
        }

        check = outputOffset <= 0;
        if(!check)
        {
          outputChunk = new byte[chunkLength];
        }

        // The same iv array goes to every call, so any update the provider writes into it carries
        // over into the next run of blocks.
        status = BCryptNative.Encrypt(this.keyHandle, inputChunk, chunkLength, System.IntPtr.Zero, this.iv, this.ivLength, outputChunk, outputChunk.Length, out written, 0);
        check = status == 0;
        if(!check)
        {
          throw new TlsException("Encrypt Error: " + status);
        }

        check = outputOffset <= 0;
        if(!check)
        {
          System.Array.Copy(outputChunk, 0, output, outputOffset, written);
        }

        // Both offsets move forward by written, so a further pass, and then the padding step,
        // start after the bytes already processed.
        total += written;
        inputOffset += written;
        outputOffset += written;
      }

      // Padding is skipped on non-final calls, with PaddingMode.None, and with byte-wise CFB,
      // whose remainder is always 0. Otherwise the leftover bytes go into a 16-byte buffer, are
      // padded, and are encrypted in place.
      check = !isFinal || this.paddingMode == System.Security.Cryptography.PaddingMode.None || this.blockSize == 1;
      if(!check)
      {
        // Worked case with PKCS7 and remainder 5: five data bytes, then eleven bytes of value 11.
        // With remainder 0 the block is sixteen bytes of value 16, and Zeros mode gives sixteen
        // zero bytes.
        inputChunk = new byte[16];
        System.Array.Copy(input, inputOffset, inputChunk, 0, remainder);
        AddPadding(inputChunk, remainder, 16 - remainder, this.paddingMode);
        status = BCryptNative.Encrypt(this.keyHandle, inputChunk, inputChunk.Length, System.IntPtr.Zero, this.iv, this.ivLength, inputChunk, inputChunk.Length, out written, 0);
        check = status == 0;
        if(!check)
        {
          throw new TlsException("Encrypt Error: " + status);
        }

        // The padded block lands right after the whole-block output, and total includes it: 32 +
        // 16 = 48.
        System.Array.Copy(inputChunk, 0, output, outputOffset, written);
        total += written;
      }

      result = total;
      return result;
    }

    /// <summary>
    /// Decrypts count bytes into output and, on the final call, strips padding. It returns the
    /// plaintext length that is left.
    /// </summary>
    public int DecryptBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool isFinal)
    {
      int status = 0;
      // The final call needs space for at least one block. Every call, including the final one,
      // must cover whole blocks, because padded ciphertext from EncryptBlocks always ends on a
      // block boundary.
      bool check = !isFinal || !(output.Length - outputOffset < this.blockSize);
      if(!check)
      {
        throw new TlsException("The output buffer is too small.");
      }

      check = count % this.blockSize <= 0;
      if(!check)
      {
        throw new TlsException("Length must be a multiple of InputBlockSize.");
      }

      int total = 0;
      int written = 0;
      int chunkLength = count;
      byte[] inputChunk = input;
      byte[] outputChunk = output;
      // Uses the same staging scheme as EncryptBlocks, but output lands at outputOffset + total
      // while outputOffset itself never moves. This keeps the whole plaintext starting at
      // outputOffset for the padding step.
      while(chunkLength > total)
      {
        chunkLength = count - total;
        check = inputOffset <= 0;
        if(!check)
        {
          inputChunk = new byte[chunkLength];
          System.Array.Copy(input, inputOffset, inputChunk, 0, inputChunk.Length);
        }

        check = outputOffset <= 0;
        if(!check)
        {
          outputChunk = new byte[chunkLength];
        }

        status = BCryptNative.Decrypt(this.keyHandle, inputChunk, chunkLength, System.IntPtr.Zero, this.iv, this.ivLength, outputChunk, outputChunk.Length, out written, 0);
        check = status == 0;
        if(!check)
        {
          throw new TlsException("Decrypt Error: " + status);
        }

        check = outputOffset <= 0;
        if(!check)
        {
          System.Array.Copy(outputChunk, 0, output, outputOffset + total, written);
        }

        total += written;
        inputOffset += written;
      }

      // The decrypted run [outputOffset, outputOffset + total) is unpadded into a new array,
      // written back over its own start, and total shrinks to the new length. For example, 48
      // bytes ending in 11 give 37. Bytes past the new length are left unchanged.
      check = !isFinal || this.paddingMode == System.Security.Cryptography.PaddingMode.None || this.blockSize == 1;
      if(!check)
      {
        outputChunk = RemovePadding(output, outputOffset, total, this.paddingMode);
        System.Array.Copy(outputChunk, 0, output, outputOffset, outputChunk.Length);
        total = outputChunk.Length;
      }

      int result = total;
      return result;
    }

    /// <summary>
    /// Frees the key before closing the provider. Each handle is reset to zero, so a second Dispose
    /// call does nothing.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The key handle was produced from algorithmHandle, so it is destroyed before the provider is
    /// closed.
    /// </summary>
    private void Dispose(bool disposing)
    {
      this.FreeKey();
      bool check = !(this.algorithmHandle != System.IntPtr.Zero);
      if(!check)
      {
        BCryptNative.CloseAlgorithmProvider(this.algorithmHandle, 0);
        this.algorithmHandle = System.IntPtr.Zero;
      }
    }

    /// <summary>
    /// Each resource is checked against zero before it is released and then zeroed, so calling this
    /// with nothing allocated, or twice in a row, frees nothing twice.
    /// </summary>
    private void FreeKey()
    {
      bool check = !(this.keyHandle != System.IntPtr.Zero);
      if(!check)
      {
        BCryptNative.DestroyKey(this.keyHandle);
        this.keyHandle = System.IntPtr.Zero;
      }

      check = !(this.keyObject != System.IntPtr.Zero);
      if(!check)
      {
        System.Runtime.InteropServices.Marshal.FreeHGlobal(this.keyObject);
        this.keyObject = System.IntPtr.Zero;
      }
    }

    /// <summary>
    /// Writes count pad bytes starting at offset, and does nothing when count is 0 or less. The
    /// length byte is count &amp; 0xff, and here count is always between 1 and 16. With count 11,
    /// PKCS7 writes eleven bytes of 11, ANSIX923 writes ten zeros then 11, and ISO10126 writes ten
    /// random bytes then 11. Any other mode leaves the buffer unchanged.
    /// </summary>
    private static void AddPadding(byte[] buffer, int offset, int count, System.Security.Cryptography.PaddingMode padding)
    {
      int i;
      bool check = count <= 0;
      if(!check)
      {
        switch(padding)
        {
        case System.Security.Cryptography.PaddingMode.ISO10126:
          CryptoUtil.FillRandomBytes(buffer, offset, count - 1);
          buffer[offset + count - 1] = (byte)(count & 0xff);
          break;
        case System.Security.Cryptography.PaddingMode.ANSIX923:
          for(i = 0; i < count - 1; i++)
          {
            buffer[offset + i] = 0;
          }
          buffer[offset + count - 1] = (byte)(count & 0xff);
          break;
        case System.Security.Cryptography.PaddingMode.Zeros:
          for(i = 0; i < count; i++)
          {
            buffer[offset + i] = 0;
          }
          break;
        case System.Security.Cryptography.PaddingMode.PKCS7:
          for(i = 0; i < count; i++)
          {
            buffer[offset + i] = (byte)(count & 0xff);
          }
          break;
        default:
          break;
        }
      }
    }

    /// <summary>
    /// Returns a new array holding the first count - padLength bytes from offset. ISO10126,
    /// ANSIX923 and PKCS7 take the pad length from the final byte alone. Zeros counts trailing zero
    /// bytes but stops at count, so an all-zero run yields an empty array. Any other mode removes
    /// nothing. A pad length larger than count throws, and a count of 0 skips the switch and
    /// returns an empty array.
    /// </summary>
    private static byte[] RemovePadding(byte[] buffer, int offset, int count, System.Security.Cryptography.PaddingMode padding)
    {
      int padLength = 0;
      bool check = count <= 0;
      if(!check)
      {
        switch(padding)
        {
        case System.Security.Cryptography.PaddingMode.ISO10126:
          byte isoLength = buffer[offset + count - 1];
          padLength = isoLength;
          break;
        case System.Security.Cryptography.PaddingMode.ANSIX923:
          byte ansiLength = buffer[offset + count - 1];
          padLength = ansiLength;
          break;
        case System.Security.Cryptography.PaddingMode.Zeros:
          while(count > padLength && buffer[offset + count - padLength - 1] == 0)
          {
            padLength++;
          }
          break;
        case System.Security.Cryptography.PaddingMode.PKCS7:
          byte pkcsLength = buffer[offset + count - 1];
          padLength = pkcsLength;
          break;
        }

        check = padLength <= count;
        if(!check)
        {
          throw new TlsException("Invalid padding. This may be an indication that the key is incorrect.");
        }
      }

      byte[] unpadded = new byte[count - padLength];
      System.Array.Copy(buffer, offset, unpadded, 0, unpadded.Length);
      byte[] result = unpadded;
      return result;
    }

    /// <summary>
    /// iv is null and ivLength is 0 only in ECB. blockSize is in bytes and is 16 unless CFB set it
    /// from feedbackSize. Each handle field is zero whenever that resource is not held.
    /// </summary>
    private System.Security.Cryptography.CipherMode cipherMode;
    private System.Security.Cryptography.PaddingMode paddingMode;
    private byte[] iv;
    private int blockSize = 16;
    private int ivLength;
    private nint algorithmHandle = System.IntPtr.Zero;
    private nint keyHandle = System.IntPtr.Zero;
    private nint keyObject = System.IntPtr.Zero;
  }

  /// <summary>
  /// Base for per-algorithm factories that turn an IKeySpec2 into a public IKeyParameters or a
  /// private IKeyData object.
  /// </summary>
  internal abstract class AsymmetricKeyFactory
  {
    public abstract IKeyParameters CreatePublicKey(IKeySpec2 spec);

    public abstract IKeyData CreatePrivateKey(IKeySpec2 spec);

    protected AsymmetricKeyFactory(string name)
    {
      this.algorithmName = name;
    }

    /// <summary>
    /// The same as Create with a null provider.
    /// </summary>
    public static AsymmetricKeyFactory ForAlgorithm(string algorithm)
    {
      AsymmetricKeyFactory factory = Create(algorithm, null);
      return factory;
    }

    /// <summary>
    /// Matches the name exactly and case-sensitively against "RSA" and "DSA", and any other name
    /// throws. A null algorithm throws NullReferenceException from the Equals call. The provider
    /// string is passed to the subclass constructor, which stores it in algorithmName.
    /// </summary>
    public static AsymmetricKeyFactory Create(string algorithm, string provider)
    {
      AsymmetricKeyFactory factory;
      bool check = !algorithm.Equals("RSA");
      if(!check)
      {
        factory = new RsaKeyFactory2(provider);
      }
      else
      {
        check = !algorithm.Equals("DSA");
        if(!check)
        {
          factory = new DsaKeyFactory2(provider);
        }
        else
        {
          throw new System.Exception("Unknown private key algorithm: " + algorithm);
        }
      }

      return factory;
    }

    protected string algorithmName = null;
  }

  /// <summary>
  /// The only spec type RsaKeyFactory2.CreatePublicKey accepts. It does not derive from
  /// RsaModulusExponentSpec, so CreatePrivateKey rejects it.
  /// </summary>
  internal sealed class RsaPublicKeySpec2 : IKeySpec2
  {
    public RsaPublicKeySpec2(FactorFormatter modulus, FactorFormatter publicExponent)
    {
      this.modulus = modulus;
      this.publicExponent = publicExponent;
    }

    public FactorFormatter Modulus()
    {
      FactorFormatter value = this.modulus;
      return value;
    }

    public FactorFormatter PublicExponent()
    {
      FactorFormatter value = this.publicExponent;
      return value;
    }

    private FactorFormatter modulus = null;
    private FactorFormatter publicExponent = null;
  }

  /// <summary>
  /// Holds a modulus and a single exponent, which is read back through PublicExponent(). Passed to
  /// CreatePrivateKey on its own, it yields RsaPrivateKeyNoCrt.
  /// </summary>
  internal class RsaModulusExponentSpec : IKeySpec2
  {
    public RsaModulusExponentSpec(FactorFormatter modulus, FactorFormatter exponent)
    {
      this.modulus = modulus;
      this.exponent = exponent;
    }

    public FactorFormatter Modulus()
    {
      FactorFormatter value = this.modulus;
      return value;
    }

    public FactorFormatter PublicExponent()
    {
      FactorFormatter value = this.exponent;
      return value;
    }

    private FactorFormatter modulus = null;
    private FactorFormatter exponent = null;
  }

  /// <summary>
  /// The public exponent goes to the base constructor, so Modulus() and PublicExponent() come from
  /// RsaModulusExponentSpec while this class adds the private exponent and the CRT values.
  /// </summary>
  internal sealed class RsaPrivateKeySpec2 : RsaModulusExponentSpec
  {
    public RsaPrivateKeySpec2(FactorFormatter modulus, FactorFormatter privateExponent, FactorFormatter publicExponent, FactorFormatter prime1, FactorFormatter prime2, FactorFormatter exponent1, FactorFormatter exponent2, FactorFormatter coefficient) : base(modulus, publicExponent)
    {
      this.privateExponent = privateExponent;
      this.prime1 = prime1;
      this.prime2 = prime2;
      this.exponent1 = exponent1;
      this.exponent2 = exponent2;
      this.coefficient = coefficient;
    }

    public FactorFormatter PrivateExponent()
    {
      FactorFormatter value = this.privateExponent;
      return value;
    }

    public FactorFormatter Prime1()
    {
      FactorFormatter value = this.prime1;
      return value;
    }

    public FactorFormatter Prime2()
    {
      FactorFormatter value = this.prime2;
      return value;
    }

    public FactorFormatter Exponent1()
    {
      FactorFormatter value = this.exponent1;
      return value;
    }

    public FactorFormatter Exponent2()
    {
      FactorFormatter value = this.exponent2;
      return value;
    }

    public FactorFormatter Coefficient()
    {
      FactorFormatter value = this.coefficient;
      return value;
    }

    private FactorFormatter privateExponent = null;
    private FactorFormatter prime1 = null;
    private FactorFormatter prime2 = null;
    private FactorFormatter exponent1 = null;
    private FactorFormatter exponent2 = null;
    private FactorFormatter coefficient = null;
  }

  internal sealed class RsaKeyFactory2 : AsymmetricKeyFactory
  {
    internal RsaKeyFactory2() : base(null)
    {
    }

    internal RsaKeyFactory2(string name) : base(name)
    {
    }

    /// <summary>
    /// Accepts only an RsaPublicKeySpec2 instance, and any other spec, null included, throws
    /// System.Exception.
    /// </summary>
    public override IKeyParameters CreatePublicKey(IKeySpec2 spec)
    {
      IKeyParameters key;
      bool check = (object)spec is RsaPublicKeySpec2;
      if(!check)
      {
        throw new System.Exception("KeySpec must be an RSA public key spec.");
      }

      RsaPublicKeySpec2 publicSpec = (RsaPublicKeySpec2)(object)spec;
      key = new RsaPublicKeyImpl(publicSpec);
      return key;
    }

    /// <summary>
    /// The base-type test admits both RsaModulusExponentSpec and its subclass RsaPrivateKeySpec2,
    /// so the subclass test must come second to pick the CRT key. Example: a full
    /// RsaPrivateKeySpec2 gives RsaPrivateKeyCrt, and a plain RsaModulusExponentSpec gives
    /// RsaPrivateKeyNoCrt.
    /// </summary>
    public override IKeyData CreatePrivateKey(IKeySpec2 spec)
    {
      IKeyData key;
      bool check = (object)spec is RsaModulusExponentSpec;
      if(!check)
      {
        throw new System.Exception("KeySpec must be an RSA public key spec.");
      }

      check = !((object)spec is RsaPrivateKeySpec2);
      if(!check)
      {
        RsaPrivateKeySpec2 fullSpec = (RsaPrivateKeySpec2)(object)spec;
        key = new RsaPrivateKeyCrt(fullSpec);
      }
      else
      {
        RsaModulusExponentSpec shortSpec = (RsaModulusExponentSpec)(object)spec;
        key = new RsaPrivateKeyNoCrt(shortSpec);
      }

      return key;
    }

    /// <summary>
    /// WriteValue returns the modulus and NextRow returns the public exponent. Equals accepts any
    /// IRowWriter and compares only these two values, so an object of another class can compare
    /// equal.
    /// </summary>
    private sealed class RsaPublicKeyImpl : IRowWriter, IKeyParameters, IBinaryPayload, IValueSink
    {
      public FactorFormatter NextRow()
      {
        FactorFormatter value = this.publicExponent;
        return value;
      }

      public FactorFormatter WriteValue()
      {
        FactorFormatter value = this.modulus;
        return value;
      }

      /// <summary>
      /// Uses three separate encoders: one for the algorithm part built from the rsaEncryption
      /// identifier, one for the two integers, and one for the outer structure. The leading zero
      /// byte is the unused-bits count a DER BIT STRING starts with, and the tags 2, 3 and 48 are
      /// the DER numbers for INTEGER, BIT STRING and SEQUENCE.
      /// </summary>
      public byte[] GetPayload()
      {
        Asn1Encoder encoder = new Asn1Encoder();
        encoder.L("1.2.840.113549.1.1.1");
        encoder.qV();
        byte[] algorithm = encoder.qp();
        encoder = new Asn1Encoder();
        encoder.U(this.modulus.O(), 2);
        encoder.U(this.publicExponent.O(), 2);
        encoder.qb();
        byte[] keyBytes = encoder.qp();
        byte[] bitString = new byte[keyBytes.Length + 1];
        System.Array.Copy(keyBytes, 0, bitString, 1, keyBytes.Length);
        bitString[0] = (byte)0;
        encoder = new Asn1Encoder();
        encoder.U(algorithm, 48);
        encoder.U(bitString, 3);
        encoder.qb();
        byte[] encoded = encoder.qp();
        byte[] result = encoded;
        return result;
      }

      public override int GetHashCode()
      {
        int hash = base.GetHashCode();
        return hash;
      }

      public override bool Equals(object obj)
      {
        bool result;
        bool check = obj is IRowWriter;
        if(!check)
        {
          result = false;
        }
        else
        {
          IRowWriter other = (IRowWriter)obj;
          result = other.WriteValue().Equals((object)this.modulus) && other.NextRow().Equals((object)this.publicExponent);
        }

        return result;
      }

      internal RsaPublicKeyImpl(RsaPublicKeySpec2 spec)
      {
        this.modulus = spec.Modulus();
        this.publicExponent = spec.PublicExponent();
      }

      private FactorFormatter modulus = null;
      private FactorFormatter publicExponent = null;
    }

    /// <summary>
    /// WriteValue returns the modulus and MapRow returns the single exponent. Equals accepts any
    /// IRowMapper, and RsaPrivateKeyCrt is one, so a CRT key is compared here by its modulus and
    /// public exponent.
    /// </summary>
    private sealed class RsaPrivateKeyNoCrt : IRowMapper, IKeyData, IBinaryPayload, IValueSink
    {
      public FactorFormatter MapRow()
      {
        FactorFormatter value = this.exponent;
        return value;
      }

      public FactorFormatter WriteValue()
      {
        FactorFormatter value = this.modulus;
        return value;
      }

      public byte[] GetPayload()
      {
        byte[] result = null;
        return result;
      }

      public override int GetHashCode()
      {
        int hash = base.GetHashCode();
        return hash;
      }

      public override bool Equals(object obj)
      {
        bool result;
        bool check = obj is IRowMapper;
        if(!check)
        {
          result = false;
        }
        else
        {
          IRowMapper other = (IRowMapper)obj;
          result = other.WriteValue().Equals((object)this.modulus) && other.MapRow().Equals((object)this.exponent);
        }

        return result;
      }

      internal RsaPrivateKeyNoCrt(RsaModulusExponentSpec spec)
      {
        this.modulus = spec.Modulus();
        this.exponent = spec.PublicExponent();
      }

      private FactorFormatter modulus = null;
      private FactorFormatter exponent = null;
    }

    /// <summary>
    /// Accessors map to fields as follows: BeginRow to private exponent, EndRow to prime1,
    /// ReadHeader to prime2, ReadFooter to exponent1, Flush to exponent2, ResetBuffer to
    /// coefficient, MapRow to public exponent, WriteValue to modulus. Equals needs all eight to
    /// match on any IRowBuffer.
    /// </summary>
    private sealed class RsaPrivateKeyCrt : IRowBuffer, IRowMapper, IKeyData, IBinaryPayload, IValueSink
    {
      public FactorFormatter BeginRow()
      {
        FactorFormatter value = this.privateExponent;
        return value;
      }

      public FactorFormatter EndRow()
      {
        FactorFormatter value = this.prime1;
        return value;
      }

      public FactorFormatter ReadHeader()
      {
        FactorFormatter value = this.prime2;
        return value;
      }

      public FactorFormatter ReadFooter()
      {
        FactorFormatter value = this.exponent1;
        return value;
      }

      public FactorFormatter Flush()
      {
        FactorFormatter value = this.exponent2;
        return value;
      }

      public FactorFormatter ResetBuffer()
      {
        FactorFormatter value = this.coefficient;
        return value;
      }

      public FactorFormatter MapRow()
      {
        FactorFormatter value = this.publicExponent;
        return value;
      }

      public FactorFormatter WriteValue()
      {
        FactorFormatter value = this.modulus;
        return value;
      }

      /// <summary>
      /// Writes the eight integers in the fixed order modulus, private exponent, public exponent,
      /// prime1, prime2, exponent1, exponent2, coefficient, so a reader must take them in that
      /// order. The outer part puts the algorithm under tag 48 and the key bytes under tag 4, the
      /// DER OCTET STRING number.
      /// </summary>
      public byte[] GetPayload()
      {
        Asn1Encoder encoder = new Asn1Encoder();
        encoder.L("1.2.840.113549.1.1.1");
        encoder.qV();
        byte[] algorithm = encoder.qp();
        encoder = new Asn1Encoder();
        encoder.A(0);
        encoder.U(this.modulus.O(), 2);
        encoder.U(this.privateExponent.O(), 2);
        encoder.U(this.publicExponent.O(), 2);
        encoder.U(this.prime1.O(), 2);
        encoder.U(this.prime2.O(), 2);
        encoder.U(this.exponent1.O(), 2);
        encoder.U(this.exponent2.O(), 2);
        encoder.U(this.coefficient.O(), 2);
        encoder.qb();
        byte[] keyBytes = encoder.qp();
        encoder = new Asn1Encoder();
        encoder.A(0);
        encoder.U(algorithm, 48);
        encoder.U(keyBytes, 4);
        encoder.qb();
        byte[] encoded = encoder.qp();
        byte[] result = encoded;
        return result;
      }

      public override int GetHashCode()
      {
        int hash = base.GetHashCode();
        return hash;
      }

      public override bool Equals(object obj)
      {
        bool result;
        bool check = obj is IRowBuffer;
        if(!check)
        {
          result = false;
        }
        else
        {
          IRowBuffer other = (IRowBuffer)obj;
          result = other.WriteValue().Equals((object)this.modulus) && other.BeginRow().Equals((object)this.privateExponent) && other.MapRow().Equals((object)this.publicExponent) && other.EndRow().Equals((object)this.prime1) && other.ReadHeader().Equals((object)this.prime2) && other.ReadFooter().Equals((object)this.exponent1) && other.Flush().Equals((object)this.exponent2) && other.ResetBuffer().Equals((object)this.coefficient);
        }

        return result;
      }

      internal RsaPrivateKeyCrt(RsaPrivateKeySpec2 spec)
      {
        this.modulus = spec.Modulus();
        this.publicExponent = spec.PublicExponent();
        this.privateExponent = spec.PrivateExponent();
        this.prime1 = spec.Prime1();
        this.prime2 = spec.Prime2();
        this.exponent1 = spec.Exponent1();
        this.exponent2 = spec.Exponent2();
        this.coefficient = spec.Coefficient();
      }

      private FactorFormatter modulus = null;
      private FactorFormatter publicExponent = null;
      private FactorFormatter privateExponent = null;
      private FactorFormatter prime1 = null;
      private FactorFormatter prime2 = null;
      private FactorFormatter exponent1 = null;
      private FactorFormatter exponent2 = null;
      private FactorFormatter coefficient = null;
    }
  }

  /// <summary>
  /// Holds a public value and the three domain values, and is the only spec
  /// DsaKeyFactory2.CreatePublicKey accepts.
  /// </summary>
  internal sealed class DsaPublicKeySpec2 : IKeySpec2
  {
    public DsaPublicKeySpec2(FactorFormatter publicValue, FactorFormatter prime, FactorFormatter subPrime, FactorFormatter generator)
    {
      this.publicValue = publicValue;
      this.prime = prime;
      this.subPrime = subPrime;
      this.generator = generator;
    }

    public FactorFormatter PublicValue()
    {
      FactorFormatter value = this.publicValue;
      return value;
    }

    public FactorFormatter Prime()
    {
      FactorFormatter value = this.prime;
      return value;
    }

    public FactorFormatter SubPrime()
    {
      FactorFormatter value = this.subPrime;
      return value;
    }

    public FactorFormatter Generator()
    {
      FactorFormatter value = this.generator;
      return value;
    }

    private FactorFormatter publicValue = null;
    private FactorFormatter prime = null;
    private FactorFormatter subPrime = null;
    private FactorFormatter generator = null;
  }

  /// <summary>
  /// Has the same four values as the public spec, and is the only type
  /// DsaKeyFactory2.CreatePrivateKey accepts.
  /// </summary>
  internal sealed class DsaPrivateKeySpec2 : IKeySpec2
  {
    public DsaPrivateKeySpec2(FactorFormatter publicValue, FactorFormatter prime, FactorFormatter subPrime, FactorFormatter generator)
    {
      this.publicValue = publicValue;
      this.prime = prime;
      this.subPrime = subPrime;
      this.generator = generator;
    }

    public FactorFormatter PublicValue()
    {
      FactorFormatter value = this.publicValue;
      return value;
    }

    public FactorFormatter Prime()
    {
      FactorFormatter value = this.prime;
      return value;
    }

    public FactorFormatter SubPrime()
    {
      FactorFormatter value = this.subPrime;
      return value;
    }

    public FactorFormatter Generator()
    {
      FactorFormatter value = this.generator;
      return value;
    }

    private FactorFormatter publicValue = null;
    private FactorFormatter prime = null;
    private FactorFormatter subPrime = null;
    private FactorFormatter generator = null;
  }

  internal sealed class DsaKeyFactory2 : AsymmetricKeyFactory
  {
    internal DsaKeyFactory2() : base(null)
    {
    }

    internal DsaKeyFactory2(string name) : base(name)
    {
    }

    /// <summary>
    /// Accepts only a DsaPublicKeySpec2 instance, and any other spec throws System.Exception.
    /// </summary>
    public override IKeyParameters CreatePublicKey(IKeySpec2 spec)
    {
      IKeyParameters key;
      bool check = (object)spec is DsaPublicKeySpec2;
      if(!check)
      {
        throw new System.Exception("KeySpec must be a DSA public key spec.");
      }

      DsaPublicKeySpec2 publicSpec = (DsaPublicKeySpec2)(object)spec;
      key = new DsaPublicKeyImpl(publicSpec);
      return key;
    }

    public override IKeyData CreatePrivateKey(IKeySpec2 spec)
    {
      IKeyData key;
      bool check = (object)spec is DsaPrivateKeySpec2;
      if(!check)
      {
        throw new System.Exception("KeySpec must be a DSA public key spec.");
      }

      DsaPrivateKeySpec2 privateSpec = (DsaPrivateKeySpec2)(object)spec;
      key = new DsaPrivateKeyImpl(privateSpec);
      return key;
    }

    /// <summary>
    /// Despite the reader-style names there is no position state: ReadValue always returns the
    /// prime, PeekValue the subprime and SkipValue the generator, however often or in whatever
    /// order they are called.
    /// </summary>
    private sealed class DsaParameters : IFieldReader
    {
      public FactorFormatter ReadValue()
      {
        FactorFormatter value = this.prime;
        return value;
      }

      public FactorFormatter PeekValue()
      {
        FactorFormatter value = this.subPrime;
        return value;
      }

      public FactorFormatter SkipValue()
      {
        FactorFormatter value = this.generator;
        return value;
      }

      internal DsaParameters(FactorFormatter prime, FactorFormatter subPrime, FactorFormatter generator)
      {
        this.prime = prime;
        this.subPrime = subPrime;
        this.generator = generator;
      }

      private FactorFormatter prime = null;
      private FactorFormatter subPrime = null;
      private FactorFormatter generator = null;
    }

    /// <summary>
    /// GetCursor returns the public value and GetReader returns the DsaParameters triple built in
    /// the constructor.
    /// </summary>
    private sealed class DsaPublicKeyImpl : ICursorProvider, IReaderOwner, IKeyParameters, IBinaryPayload
    {
      public FactorFormatter GetCursor()
      {
        FactorFormatter value = this.publicValue;
        return value;
      }

      public IFieldReader GetReader()
      {
        IFieldReader value = this.parameters;
        return value;
      }

      /// <summary>
      /// Encodes the prime, subprime and generator as integers under tag 2, then places the DSA
      /// algorithm identifier 1.2.840.10040.4.1 before them under tag 48. The public value becomes
      /// an integer inside a bit string that starts with a zero unused-bits byte, and the outer
      /// encoding pairs the algorithm (48) with the bit string (3).
      /// </summary>
      public byte[] GetPayload()
      {
        Asn1Encoder encoder = new Asn1Encoder();
        encoder.U(this.parameters.ReadValue().O(), 2);
        encoder.U(this.parameters.PeekValue().O(), 2);
        encoder.U(this.parameters.SkipValue().O(), 2);
        byte[] parameterBytes = encoder.qp();
        encoder = new Asn1Encoder();
        encoder.L("1.2.840.10040.4.1");
        encoder.U(parameterBytes, 48);
        byte[] algorithm = encoder.qp();
        encoder = new Asn1Encoder();
        encoder.U(this.publicValue.O(), 2);
        byte[] keyBytes = encoder.qp();
        byte[] bitString = new byte[keyBytes.Length + 1];
        System.Array.Copy(keyBytes, 0, bitString, 1, keyBytes.Length);
        bitString[0] = (byte)0;
        encoder = new Asn1Encoder();
        encoder.U(algorithm, 48);
        encoder.U(bitString, 3);
        encoder.qb();
        byte[] encoded = encoder.qp();
        byte[] result = encoded;
        return result;
      }

      /// <summary>
      /// Hashes only the public value, which Equals also requires to match, so keys that compare
      /// equal hash alike. A null public value hashes to 0.
      /// </summary>
      public override int GetHashCode()
      {
        int hash = this.publicValue != null ? this.publicValue.GetHashCode() : 0;
        return hash;
      }

      /// <summary>
      /// Compares the other key's prime, subprime and generator first, then its public value. It
      /// accepts any ICursorProvider, not only this class.
      /// </summary>
      public override bool Equals(object obj)
      {
        bool result;
        bool check = obj is ICursorProvider;
        if(!check)
        {
          result = false;
        }
        else
        {
          ICursorProvider other = (ICursorProvider)obj;
          IFieldReader otherParameters = other.GetReader();
          result = otherParameters.ReadValue().Equals((object)this.parameters.ReadValue()) && otherParameters.PeekValue().Equals((object)this.parameters.PeekValue()) && otherParameters.SkipValue().Equals((object)this.parameters.SkipValue()) && other.GetCursor().Equals((object)this.publicValue);
        }

        return result;
      }

      internal DsaPublicKeyImpl(DsaPublicKeySpec2 spec)
      {
        this.publicValue = spec.PublicValue();
        DsaParameters dsaParameters = new DsaParameters(spec.Prime(), spec.SubPrime(), spec.Generator());
        this.parameters = dsaParameters;
      }

      private FactorFormatter publicValue = null;
      private IFieldReader parameters = null;
    }

    /// <summary>
    /// GetSegment returns the key value and GetReader returns the domain triple, and Equals accepts
    /// any ISegmentSource on those four values.
    /// </summary>
    private sealed class DsaPrivateKeyImpl : ISegmentSource, IReaderOwner, IKeyData, IBinaryPayload
    {
      public FactorFormatter GetSegment()
      {
        FactorFormatter value = this.keyValue;
        return value;
      }

      public IFieldReader GetReader()
      {
        IFieldReader value = this.parameters;
        return value;
      }

      /// <summary>
      /// Builds the algorithm part exactly as DsaPublicKeyImpl does. The key value goes in as an
      /// integer, and the result is wrapped under tag 4 next to the algorithm under tag 48.
      /// </summary>
      public byte[] GetPayload()
      {
        Asn1Encoder encoder = new Asn1Encoder();
        encoder.U(this.parameters.ReadValue().O(), 2);
        encoder.U(this.parameters.PeekValue().O(), 2);
        encoder.U(this.parameters.SkipValue().O(), 2);
        byte[] parameterBytes = encoder.qp();
        encoder = new Asn1Encoder();
        encoder.L("1.2.840.10040.4.1");
        encoder.U(parameterBytes, 48);
        byte[] algorithm = encoder.qp();
        encoder = new Asn1Encoder();
        encoder.U(this.keyValue.O(), 2);
        byte[] keyBytes = encoder.qp();
        encoder = new Asn1Encoder();
        encoder.A(0);
        encoder.U(algorithm, 48);
        encoder.U(keyBytes, 4);
        encoder.qb();
        byte[] encoded = encoder.qp();
        byte[] result = encoded;
        return result;
      }

      public override int GetHashCode()
      {
        int hash = this.keyValue != null ? this.keyValue.GetHashCode() : 0;
        return hash;
      }

      public override bool Equals(object obj)
      {
        bool result;
        bool check = obj is ISegmentSource;
        if(!check)
        {
          result = false;
        }
        else
        {
          ISegmentSource other = (ISegmentSource)obj;
          IFieldReader otherParameters = other.GetReader();
          result = otherParameters.ReadValue().Equals((object)this.parameters.ReadValue()) && otherParameters.PeekValue().Equals((object)this.parameters.PeekValue()) && otherParameters.SkipValue().Equals((object)this.parameters.SkipValue()) && other.GetSegment().Equals((object)this.keyValue);
        }

        return result;
      }

      /// <summary>
      /// keyValue is the spec's PublicValue(), the only single value DsaPrivateKeySpec2 carries
      /// besides the domain triple.
      /// </summary>
      internal DsaPrivateKeyImpl(DsaPrivateKeySpec2 spec)
      {
        this.keyValue = spec.PublicValue();
        DsaParameters dsaParameters = new DsaParameters(spec.Prime(), spec.SubPrime(), spec.Generator());
        this.parameters = dsaParameters;
      }

      private FactorFormatter keyValue = null;
      private IFieldReader parameters = null;
    }
  }

  /// <summary>
  /// The constructor rejects a null coordinate, so the Infinity instance built by the private
  /// constructor is the only point whose coordinates are null.
  /// </summary>
  internal sealed class EcAffinePoint
  {
    public EcAffinePoint(FactorFormatter x, FactorFormatter y)
    {
      bool check = x != null && y != null;
      if(!check)
      {
        throw new System.NullReferenceException("Affine coordinate x or y is null");
      }

      this.x = x;
      this.y = y;
    }

    public FactorFormatter X()
    {
      FactorFormatter value = this.x;
      return value;
    }

    public FactorFormatter Y()
    {
      FactorFormatter value = this.y;
      return value;
    }

    /// <summary>
    /// The Infinity test must stay ahead of the coordinate comparison, because Infinity's x is null
    /// and calling this.x.Equals on it would throw. As a result Infinity equals only itself.
    /// </summary>
    public override bool Equals(object obj)
    {
      bool result;
      bool check = !object.ReferenceEquals((object)null, obj);
      if(!check)
      {
        result = false;
      }
      else
      {
        check = !object.ReferenceEquals((object)this, obj);
        if(!check)
        {
          result = true;
        }
        else
        {
          check = !object.ReferenceEquals((object)this, (object)EcAffinePoint.Infinity);
          if(!check)
          {
            result = false;
          }
          else
          {
            check = !(obj.GetType() != this.GetType());
            if(!check)
            {
              result = false;
            }
            else
            {
              result = this.x.Equals((object)((EcAffinePoint)obj).x) && this.y.Equals((object)((EcAffinePoint)obj).y);
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Infinity hashes to 0. Its Equals reduces to reference identity, so only that one instance
    /// takes this branch.
    /// </summary>
    public override int GetHashCode()
    {
      int hash;
      bool check = !this.Equals((object)EcAffinePoint.Infinity);
      if(!check)
      {
        hash = 0;
      }
      else
      {
        hash = this.x.GetHashCode() << 5 + this.y.GetHashCode();
      }

      return hash;
    }

    private EcAffinePoint()
    {
      this.x = this.y = null;
    }

    private FactorFormatter x = null;
    private FactorFormatter y = null;
    /// <summary>
    /// Static readonly sentinel created once through the private constructor.
    /// </summary>
    public static readonly EcAffinePoint Infinity = new EcAffinePoint();
  }

  /// <summary>
  /// The constructor checks are ordered: null curve, generator and order each throw
  /// NullReferenceException, then an order whose r() is not 1 is rejected, then a cofactor of 0 or
  /// less (for example 0) is rejected.
  /// </summary>
  internal sealed class EcDomainParameters2
  {
    public EcDomainParameters2(EcCurve2 curve, EcAffinePoint generator, FactorFormatter order, int cofactor)
    {
      bool check = !(curve == null);
      if(!check)
      {
        throw new System.NullReferenceException("Curve is null");
      }

      check = !(generator == null);
      if(!check)
      {
        throw new System.NullReferenceException("G is null");
      }

      check = !(order == null);
      if(!check)
      {
        throw new System.NullReferenceException("N is null");
      }

      check = order.r() == 1;
      if(!check)
      {
        throw new System.ArgumentException("N is not positive");
      }

      check = cofactor > 0;
      if(!check)
      {
        throw new System.ArgumentException("H is not positive");
      }

      this.curve = curve;
      this.generator = generator;
      this.order = order;
      this.cofactor = cofactor;
    }

    public EcCurve2 Curve()
    {
      EcCurve2 value = this.curve;
      return value;
    }

    public EcAffinePoint Generator()
    {
      EcAffinePoint value = this.generator;
      return value;
    }

    public FactorFormatter Order()
    {
      FactorFormatter value = this.order;
      return value;
    }

    private EcCurve2 curve = null;
    private EcAffinePoint generator = null;
    private FactorFormatter order = null;
    private int cofactor = 0;
  }

  /// <summary>
  /// Both coefficients are null-checked and range-checked against the field before any field is
  /// assigned. The seed is optional and stays null when none is given.
  /// </summary>
  internal sealed class EcCurve2
  {
    public EcCurve2(IFiniteField field, FactorFormatter coefficientA, FactorFormatter coefficientB, byte[] seed)
    {
      bool check = !(field == null);
      if(!check)
      {
        throw new System.NullReferenceException("field is null");
      }

      check = !(coefficientA == null);
      if(!check)
      {
        throw new System.NullReferenceException("first coefficient is null");
      }

      check = !(coefficientB == null);
      if(!check)
      {
        throw new System.NullReferenceException("second coefficient is null");
      }

      EcCurve2.CheckCoefficient(field, coefficientA, "first coefficient");
      EcCurve2.CheckCoefficient(field, coefficientB, "second coefficient");
      this.field = field;
      this.coefficientA = coefficientA;
      this.coefficientB = coefficientB;
      check = seed == null;
      if(!check)
      {
        this.seed = StringUtil.V(seed);
      }
    }

    public IFiniteField Field()
    {
      IFiniteField value = this.field;
      return value;
    }

    public FactorFormatter CoefficientA()
    {
      FactorFormatter value = this.coefficientA;
      return value;
    }

    public FactorFormatter CoefficientB()
    {
      FactorFormatter value = this.coefficientB;
      return value;
    }

    /// <summary>
    /// The stored seed passes through StringUtil.V on the way out, just as it did on the way in,
    /// and null stays null.
    /// </summary>
    public byte[] Seed()
    {
      byte[] value = this.seed == null ? null : StringUtil.V(this.seed);
      return value;
    }

    /// <summary>
    /// Requires the exact same runtime type, equal field and coefficients, and seeds equal by
    /// content through SequenceEqual. A null seed equals only a null seed.
    /// </summary>
    public override bool Equals(object obj)
    {
      bool result;
      bool check = !object.ReferenceEquals((object)null, obj);
      if(!check)
      {
        result = false;
      }
      else
      {
        check = !object.ReferenceEquals((object)this, obj);
        if(!check)
        {
          result = true;
        }
        else
        {
          check = !(obj.GetType() != this.GetType());
          if(!check)
          {
            result = false;
          }
          else
          {
            EcCurve2 other = (EcCurve2)obj;
            result = this.field.Equals((object)other.field) && this.coefficientA.Equals((object)other.coefficientA) && this.coefficientB.Equals((object)other.coefficientB) && (this.seed == null ? other.seed == null : other.seed != null && System.Linq.Enumerable.SequenceEqual(this.seed, other.seed));
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Shifts of 6, 4 and 2 weigh the field and the two coefficients differently. The seed adds
    /// only its length (for example 20 for a 20-byte seed), so seeds with equal content always hash
    /// alike. The sum wraps silently in C#'s default unchecked context.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = (this.field.GetHashCode() << 6) + (this.coefficientA.GetHashCode() << 4) + (this.coefficientB.GetHashCode() << 2) + (this.seed == null ? 0 : this.seed.Length);
      return hash;
    }

    /// <summary>
    /// Runs the range checks only when the field is an EcPrimeField, and other IFiniteField kinds
    /// pass unchecked. A coefficient fails "too large" unless prime.qT(coefficient) is 1, and fails
    /// "negative" when coefficient.r() is below 0.
    /// </summary>
    private static void CheckCoefficient(IFiniteField field, FactorFormatter coefficient, string label)
    {
      bool check = !(field is EcPrimeField);
      if(!check)
      {
        FactorFormatter prime;
        EcPrimeField primeField = (EcPrimeField)field;
        prime = primeField.Prime();
        check = prime.qT(coefficient) == 1;
        if(!check)
        {
          throw new System.ArgumentException(label + " is too large");
        }

        check = coefficient.r() >= 0;
        if(!check)
        {
          throw new System.ArgumentException(label + " is negative");
        }
      }
    }

    private IFiniteField field = null;
    private FactorFormatter coefficientA = null;
    private FactorFormatter coefficientB = null;
    private byte[] seed = null;
  }

  /// <summary>
  /// Holds one prime, which must be non-null and whose r() must be 1. Equals and GetHashCode both
  /// use only that prime, so two instances with equal primes compare and hash alike inside
  /// EcCurve2.
  /// </summary>
  internal sealed class EcPrimeField : IFiniteField
  {
    public EcPrimeField(FactorFormatter prime)
    {
      bool check = !(prime == null);
      if(!check)
      {
        throw new System.NullReferenceException("P is null");
      }

      check = prime.r() == 1;
      if(!check)
      {
        throw new System.ArgumentException("P is not positive");
      }

      this.prime = prime;
    }

    public int GetCode()
    {
      int code = this.prime.c();
      return code;
    }

    public FactorFormatter Prime()
    {
      FactorFormatter value = this.prime;
      return value;
    }

    public override bool Equals(object obj)
    {
      bool result;
      bool check = !object.ReferenceEquals((object)null, obj);
      if(!check)
      {
        result = false;
      }
      else
      {
        check = !object.ReferenceEquals((object)this, obj);
        if(!check)
        {
          result = true;
        }
        else
        {
          check = !(obj.GetType() != this.GetType());
          if(!check)
          {
            result = false;
          }
          else
          {
            result = this.prime.Equals((object)((EcPrimeField)obj).prime);
          }
        }
      }

      return result;
    }

    public override int GetHashCode()
    {
      int hash = this.prime.GetHashCode();
      return hash;
    }

    private FactorFormatter prime = null;
  }
}
