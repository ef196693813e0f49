/*
 * Runs message bytes through four stages in order: ProcessIncoming, ProcessDecompressed,
 * ProcessVerified and ProcessEncapsulated. Each stage may hold bytes back in ReadHeaders until a
 * header block is parsed into e. The first three stages then decide from e whether to start an
 * EncodedPartDecoder in edo or a SignedMessageVerifier in edp, and feed their chunk to it instead
 * of to the next stage. Decompression runs before verification when edh is false and after it when
 * edh is true.
 */
using System;
using System.IO;
using System.Net.Security;

namespace SqlFunctions
{
  internal sealed partial class SecureMimeDecoder : NetworkComponent, IBlockCipher
  {
    static SecureMimeDecoder()
    {
      SecureMimeDecoder.R = new byte[] { 58 };
    }

    public void ProcessIncoming(byte[] data, int offset, int count, bool isLast)
    {
      bool flag = this.edn != null;
      if (flag)
      {
        this.DumpData(".decrypt", data, offset, count);
      }
      // While T is set and D is not, ReadHeaders buffers the chunk. If D is still false
      // afterwards, the header block is incomplete and nothing moves on until a later call.
      flag = this.T && !this.D;
      if (flag)
      {
        data = this.ReadHeaders(data, offset, count, isLast);
        // ReadHeaders returns its own array, so offset and count are reset to cover all of it.
        offset = 0;
        count = data.Length;
        flag = this.D;
        if (flag)
        {
          flag = !StringHelper.nn(this.e);
          if (flag)
          {
            SecureMimeDecoder.Log(this.edt, 2, "FoundDecryptedHeaders: \r\n-----\r\n" + this.e + "\r\n-----");
          }
        }
        else
        {
          return;
        }
      }
      // Decompression can start here only while neither edo nor edp exists. The trigger is an
      // empty e with N set, or a lower-cased e that contains both application/pkcs7-mime and
      // compressed-data.
      flag = this.edo == null && this.edp == null;
      if (flag)
      {
        flag = ((this.e.Length == 0 && this.N) || (this.e.ToLower().IndexOf("application/pkcs7-mime") != -1 && this.e.ToLower().IndexOf("compressed-data") != -1));
        if (flag)
        {
          this.s = this.e;
          this.M = true;
          this.edh = false;
          this.edo = new EncodedPartDecoder(this, this.e, this.edh);
          // e is cleared so that the headers of the decompressed content can be read into it; M
          // with edh false makes ProcessDecompressed wait for them under F.
          this.e = "";
          this.InitializeDigest();
          SecureMimeDecoder.Log(this.edt, 1, "Beginning decompression");
        }
      }
      flag = !this.edh && this.edo != null;
      if (flag)
      {
        this.edo.DecodeChunk(data, offset, count);
      }
      else
      {
        this.ProcessDecompressed(data, offset, count, isLast);
      }
    }

    /// <summary>
    /// edk keeps bytes across calls until edk.Bq(CryptoSettingsBase.C) returns num &gt; 0. The
    /// first num bytes then go to IsValidHeader: if they pass, they are decoded into e and
    /// edk.Bl(num + 4) is returned; if not, edk.K() is returned. Otherwise bytes are released only
    /// on the last chunk, or when edk.J() exceeds 4096 and IsValidHeader(..., false) rejects them.
    /// Any other case returns an empty array.
    /// </summary>
    private byte[] ReadHeaders(byte[] data, int offset, int count, bool isLast)
    {
      if (this.edk == null)
      {
        this.edk = new ByteBuffer5();
      }
      this.edk.C(data, offset, count);
      int num = this.edk.Bq(CryptoSettingsBase.C);
      byte[] array = new byte[0];
      bool flag2 = num > 0;
      if (flag2)
      {
        Boolean flag3 = SecureMimeDecoder.IsValidHeader(this.edk.d(0, num), true);
        if (flag3)
        {
          this.e = this.DecodeHeaderText(this.edk.d(0, num));
          array = this.edk.Bl(num + 4);
        }
        else
        {
          array = this.edk.K();
        }
        this.edk = null;
        this.MarkHeadersFound();
      }
      else
      {
        flag2 = (isLast || (this.edk.J() > 4096 && !SecureMimeDecoder.IsValidHeader(this.edk.K(), false)));
        if (flag2)
        {
          array = this.edk.K();
          this.edk = null;
          this.MarkHeadersFound();
        }
      }
      return array;
    }

    /// <summary>
    /// Sets the first flag whose condition holds, whichever stage calls it: D when T is set, then F
    /// when M is set and edh is clear, then edi when p is set. F is also the fallback, used for
    /// decompression after verification.
    /// </summary>
    private void MarkHeadersFound()
    {
      bool flag = this.T && !this.D;
      if (flag)
      {
        this.D = true;
      }
      else
      {
        flag = (this.M && !this.edh && !this.F);
        if (flag)
        {
          this.F = true;
        }
        else
        {
          flag = (this.p && !this.edi);
          if (flag)
          {
            this.edi = true;
          }
          else
          {
            this.F = true;
          }
        }
      }
    }

    public void ProcessDecompressed(byte[] data, int offset, int count, bool isLast)
    {
      bool flag = !this.edh && this.edo != null;
      if (flag)
      {
        this.DumpData(".decompress", data, offset, count);
      }
      flag = (this.M && !this.edh && !this.F);
      if (flag)
      {
        data = this.ReadHeaders(data, offset, count, isLast);
        offset = 0;
        count = data.Length;
        flag = this.F;
        if (flag)
        {
          flag = !StringHelper.nn(this.e);
          if (flag)
          {
            SecureMimeDecoder.Log(this.edt, 1, "FoundDecompressedHeaders: \r\n-----\r\n" + this.e + "\r\n-----");
          }
        }
        else
        {
          return;
        }
      }
      flag = this.edp == null;
      if (flag)
      {
        // Verification starts when p is already set, or when edg is set and the lower-cased e
        // contains multipart/signed or signed-data. Otherwise, with A set, CryptoException 773 is
        // thrown.
        flag = (this.p || (this.edg && (this.e.ToLower().IndexOf("multipart/signed") != -1 || this.e.ToLower().IndexOf("signed-data") != -1)));
        if (flag)
        {
          SecureMimeDecoder.Log(this.edt, 1, "Beginning verification");
          this.P = this.e;
          // Setting p makes ProcessVerified wait for inner headers under edi, and it stops
          // ProcessEncapsulated from hashing the data.
          this.p = true;
          this.edp = new SignedMessageVerifier(this.edu, this, this.edl, this.e, this.l);
          this.edp.SetCanonicalLineEndings(this.eds);
          this.edp.SetRequirePss(this.g);
          this.edp.SetContentCallback(this.edv);
          this.edp.SetLogger(this.edt);
          this.edp.SetVerifyCertificateChain(this.Y);
          this.edp.SetBuildChain(this.X);
          this.e = "";
        }
        else
        {
          flag = this.A;
          if (flag)
          {
            string message = "A signature was expected and not provided.";
            throw new CryptoException(773, message);
          }
        }
      }
      flag = this.edp != null;
      if (flag)
      {
        this.edp.ProcessInput(data, offset, count);
      }
      else
      {
        this.ProcessVerified(data, offset, count, isLast);
      }
    }

    /// <summary>
    /// c selects the hash: 1 sha1, 2 md5 unless CryptoSettingsBase.Q is set, 3 sha-224, 4 sha-256,
    /// 5 sha-384, 6 sha-512. Any other value leaves edm as it was, and a null edm makes
    /// UpdateDigest hash nothing. Any failure becomes CryptoException 220.
    /// </summary>
    private void InitializeDigest()
    {
      try
      {
        bool flag = this.c == 2 && !CryptoSettingsBase.Q;
        if (flag)
        {
          this.edm = new DigestHasher2("md5");
        }
        flag = this.c == 1;
        if (flag)
        {
          this.edm = new DigestHasher2("sha1");
        }
        flag = this.c == 4;
        if (flag)
        {
          this.edm = new DigestHasher2("sha-256");
        }
        flag = this.c == 5;
        if (flag)
        {
          this.edm = new DigestHasher2("sha-384");
        }
        flag = this.c == 6;
        if (flag)
        {
          this.edm = new DigestHasher2("sha-512");
        }
        flag = this.c == 3;
        if (flag)
        {
          this.edm = new DigestHasher2("sha-224");
        }
        flag = this.edm != null;
        if (flag)
        {
          this.edm.ResetHash();
        }
      }
      catch (Exception ex)
      {
        string message = "Unknown crypto error: " + CryptoException.W(ex);
        throw new CryptoException(220, message);
      }
    }

    private void UpdateDigest(byte[] data)
    {
      if (this.edm != null)
      {
        this.edm.Append(data);
      }
    }

    private void UpdateDigest(byte[] data, int offset, int count)
    {
      if (this.edm != null)
      {
        this.edm.Append(data, offset, count);
      }
    }

    public void ProcessVerified(byte[] data, int offset, int count, bool isLast)
    {
      bool flag = this.edp != null;
      if (flag)
      {
        this.DumpData(".verify", data, offset, count);
      }
      flag = (this.p && !this.edi);
      if (flag)
      {
        data = this.ReadHeaders(data, offset, count, isLast);
        offset = 0;
        count = data.Length;
        flag = this.edi;
        if (flag)
        {
          flag = !StringHelper.nn(this.e);
          if (flag)
          {
            SecureMimeDecoder.Log(this.edt, 2, "FoundVerifiedHeaders: \r\n-----\r\n" + this.e + "\r\n-----");
          }
        }
        else
        {
          return;
        }
      }
      // Decompression after verification needs edp, no edo yet, and e naming pkcs7
      // compressed-data. With edh true, this stage feeds edo and ProcessIncoming no longer does.
      flag = (this.edo == null && this.edp != null && this.e.ToLower().IndexOf("application/pkcs7-mime") != -1 && this.e.ToLower().IndexOf("compressed-data") != -1);
      if (flag)
      {
        this.s = this.e;
        this.M = true;
        this.edh = true;
        this.edo = new EncodedPartDecoder(this, this.e, this.edh);
        this.e = "";
        this.InitializeDigest();
        SecureMimeDecoder.Log(this.edt, 1, "Beginning decompression");
      }
      flag = (this.edh && this.edo != null);
      if (flag)
      {
        this.edo.DecodeChunk(data, offset, count);
      }
      else
      {
        this.ProcessEncapsulated(data, offset, count, isLast);
      }
    }

    public void ProcessEncapsulated(byte[] data, int offset, int count, bool isLast)
    {
      bool flag = this.edh && this.edo != null;
      if (flag)
      {
        this.DumpData(".decompress", data, offset, count);
      }
      // Headers are read here only in the after-verification order; the F fallback in
      // MarkHeadersFound ends the wait.
      flag = (this.edh && !this.F);
      if (flag)
      {
        data = this.ReadHeaders(data, offset, count, isLast);
        offset = 0;
        count = data.Length;
        flag = this.F;
        if (!flag)
        {
          return;
        }
      }
      // Without verification and with a non-zero c, the header text plus a blank line is hashed
      // once under o, and then every chunk is hashed.
      flag = (!this.p && this.c != 0);
      if (flag)
      {
        flag = !this.o;
        if (flag)
        {
          this.UpdateDigest(StringHelper.tl(this.e + "\r\n\r\n"));
          this.o = true;
        }
        data = StringHelper.r(data, offset, count);
        offset = 0;
        count = data.Length;
        this.UpdateDigest(data, offset, count);
      }
      // i lets the Base64 check run once, on the first chunk to get this far; the decoder then
      // stays in edq for every later chunk. No decoder is made if b is set at that moment.
      flag = this.i;
      if (flag)
      {
        flag = (this.e.ToLower().Contains("content-transfer-encoding: base64") && !this.b);
        if (flag)
        {
          this.edq = new Base64Decoder();
          SecureMimeDecoder.Log(this.edt, 2, "The encapsulated message is Base64 encoded");
        }
        this.i = false;
      }
      flag = (this.edq != null);
      if (flag)
      {
        data = this.edq.Decode(data, offset, count);
        offset = 0;
        count = data.Length;
      }
      // Quoted-printable is checked the same way under edr, with its decoder in k. If e named both
      // encodings, the Base64 output also passes through k.
      flag = this.edr;
      if (flag)
      {
        flag = (this.e.ToLower().Contains("content-transfer-encoding: quoted-printable") && !this.b);
        if (flag)
        {
          this.k = new Base64Decoder2();
          SecureMimeDecoder.Log(this.edt, 2, "The encapsulated message is quoted-printable encoded");
        }
        this.edr = false;
      }
      flag = (this.k != null);
      if (flag)
      {
        data = this.k.DecodeBase64(data, offset, count);
        offset = 0;
        count = data.Length;
      }
      // The AttachmentWriter is built once, when b is first seen set, and receives the current U
      // before replacing it. When edt is set, it also gets a TeeStream2 tagged ".dat".
      flag = this.b;
      if (flag)
      {
        this.b = false;
        IStreamSource dumpStream;
        if (this.edt != null)
        {
          dumpStream = new TeeStream2(null, this.edt, ".dat");
        }
        else
        {
          dumpStream = null;
        }
        this.U = new AttachmentWriter(this.C, this.e, this.u, dumpStream, this.U, this.edu, this.edj, this.B);
      }
      try
      {
        this.U.Write(data, offset, count);
      }
      catch (IOException ex)
      {
        string message = "Error writing data (" + CryptoException.W(ex, true) + ").";
        throw new CryptoException(304, message);
      }
    }

    public void SetContentType(string contentType)
    {
      this.e = contentType;
    }

    /// <summary>
    /// Returns StringHelper.tU(data) when no byte has the high bit set. Otherwise the ty string is
    /// kept only if tG of it equals the input under StringHelper.F, and tU is the fallback.
    /// </summary>
    private string DecodeHeaderText(byte[] data)
    {
      bool flag = true;
      int i;
      for (i = 0; i < data.Length; i++)
      {
        if (((int)data[i] & 128) != 0)
        {
          flag = false;
          break;
        }
      }
      bool flag3 = flag;
      string result;
      if (flag3)
      {
        result = StringHelper.tU(data);
      }
      else
      {
        string text = StringHelper.ty(data);
        byte[] y = StringHelper.tG(text);
        if (StringHelper.F(data, y))
        {
          result = text;
        }
        else
        {
          result = StringHelper.tU(data);
        }
      }
      return result;
    }
    /// <summary>
    /// With complete false, ByteBuffer5.n(data, CryptoSettingsBase.f) must not be negative, and
    /// only that many leading bytes are checked. A failed ty round trip returns false. The text
    /// must parse with array[0] left null and at least one header, and each J() may hold only codes
    /// 32 to 126, tab, CR, LF or anything above U+00FF.
    /// </summary>
    public static bool IsValidHeader(byte[] data, bool complete)
    {
      if (!complete)
      {
        int num = ByteBuffer5.n(data, CryptoSettingsBase.f);
        if (num < 0)
        {
          return false;
        }
        data = StringHelper.r(data, 0, num);
      }
      bool flag3 = true;
      string str = "";
      int i;
      for (i = 0; i < data.Length; i++)
      {
        if (((int)data[i] & 128) != 0)
        {
          flag3 = false;
          break;
        }
      }
      if (flag3)
      {
        str = StringHelper.tU(data);
      }
      else
      {
        string text = StringHelper.ty(data);
        byte[] bytes = StringHelper.tG(text);
        if (StringHelper.F(data, bytes))
        {
          str = text;
        }
        else
        {
          return false;
        }
      }
      HeaderList headers = new HeaderList();
      string[] array = new string[1];
      HeaderParser.q(headers, str, array);
      bool flag6 = array[0] == null && headers.F() != 0;
      bool result;
      if (flag6)
      {
        for (int j = 0; j < headers.F(); j++)
        {
          HeaderField2 header = (HeaderField2)headers.x(j);
          string text2 = header.J();
          for (int k = 0; k < text2.Length; k++)
          {
            char c = text2[k];
            if ((c < ' ' || (c > '~' && c <= 'ÿ')) && c != '\r' && c != '\n' && c != '\t')
            {
              result = false;
              return result;
            }
          }
        }
        result = true;
      }
      else
      {
        result = false;
      }
      return result;
    }
    /// <summary>
    /// Writes only when logger exists, logger.x() is at least level and logger.W() is true; for
    /// example, a level 2 message needs x() of 2 or more.
    /// </summary>
    private static void Log(IChunkWriter logger, int level, string message)
    {
      bool flag = logger == null || logger.x() < level || !logger.W();
      if (!flag)
      {
        logger.q(level, message, "INFO");
      }
    }

    private void DumpData(string label, byte[] data, int offset, int count)
    {
      if (this.edt != null && this.edt.W())
      {
        this.edt.c(label, data, offset, count);
      }
    }
    /// <summary>
    /// At most 5000 bytes are scanned: offset 10 with count 300 checks indices 10 to 309, and count
    /// 12000 checks 5000. A byte passes if it lies in 43 to 122 or is space, CR, LF or tab; count 0
    /// returns true.
    /// </summary>
    public static bool IsTextContent(byte[] data, int offset, int count)
    {
      int num = 5000;
      if (count < 5000)
      {
        num = count;
      }
      // The limit is a count from offset.
      for (int i = offset; i < offset + num; i++)
      {
        bool flag2 = (((int)data[i] >= 43 || data[i] == 32 || data[i] == 13 || data[i] == 10 || data[i] == 9) && (int)data[i] <= 122);
        if (!flag2)
        {
          return false;
        }
      }
      return true;
    }
  }
}
