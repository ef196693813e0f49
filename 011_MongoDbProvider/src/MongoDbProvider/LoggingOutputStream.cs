/*
 * Forwards every write, flush and close to an inner IDataSink when one is set, and copies each
 * written byte range to the logger under category. Flush and Close never reach the logger, and
 * either target may be null.
 */
using System.Net.Cache;
using System.Security.Cryptography;

namespace MongoDbProvider
{
  /// <summary>
  /// Passes written data on to an inner sink and copies it to a logger.
  /// </summary>
  internal sealed class LoggingOutputStream : IDataSink
  {
    ILogger2 logger = null;
    string category = null;
    byte[] singleByte = new byte[1];
    IDataSink inner = null;

    public LoggingOutputStream(IDataSink inner, ILogger2 logger, string category)
    {
      this.logger = logger;
      this.category = category;
      this.inner = inner;
    }

    public override void WriteByte(int value)
    {
      if (inner != null)
      {
        inner.WriteByte(value);
      }

      if (logger != null)
      {
        // Only the low 8 bits of value are logged, through one reused one-byte array.
        singleByte[0] = (byte)(value & 0xff);
        logger.N(category, singleByte, 0, 1);
      }
    }

    public override void WriteAll(byte[] value)
    {
      Write(value, 0, value.Length);
    }

    public override void Write(byte[] value, int offset, int count)
    {
      if (inner != null)
      {
        inner.Write(value, offset, count);
      }

      if (logger != null)
      {
        logger.N(category, value, offset, count);
      }
    }

    public override void Flush()
    {
      if (inner != null)
      {
        inner.Flush();
      }
    }

    public override void Close()
    {
      if (inner != null)
      {
        inner.Close();
      }
    }
  }
}
