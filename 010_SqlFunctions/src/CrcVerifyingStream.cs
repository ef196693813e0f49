/*
 * Checks an inflated stream against a CRC. VerifyFooter compares the first footer field with
 * checksum.js(), and Close compares expectedCrc with it before closing the base stream; a mismatch
 * throws CryptoException 127.
 */
namespace SqlFunctions
{
  internal sealed partial class CrcVerifyingStream : InflaterStream
  {
    static CrcVerifyingStream()
    {
      CrcVerifyingStream.A = 8;
    }

    protected internal override void VerifyFooter()
    {
      byte[] array = ReadFooter(CrcVerifyingStream.A);
      // The mask keeps the low 32 bits, so the field is compared as an unsigned value from 0 to
      // 4294967295.
      long num = ReadBigEndian(array, 0, 4) & 4294967295L;
      long num2 = ReadBigEndian(array, 4, 4) & 4294967295L;
      if (num != this.checksum.js())
      {
        string message = "The CRC-32 checksum is incorrect.";
        throw new CryptoException(127, message);
      }
    }

    public override void Close()
    {
      bool flag = this.isClosed;
      if (!flag)
      {
        // A zero expectedCrc or a null checksum skips this test. The uint cast compares a negative
        // int as unsigned, so -1 becomes 4294967295. A throw here leaves isClosed false.
        flag = (this.expectedCrc != 0 && this.checksum != null && (long)((ulong)((uint)this.expectedCrc)) != this.checksum.js());
        if (flag)
        {
          string message = "The CRC checksum is incorrect.";
          throw new CryptoException(127, message);
        }
        flag = this.leaveOpen;
        // The base stream gets this call only when leaveOpen is not set.
        if (!flag)
        {
          this.baseStream.ji();
        }
        this.isClosed = true;
      }
    }
  }
}
