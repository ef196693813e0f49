/*
 * Strips a begin marker from the first bytes of a CMS stream and an end marker from its tail
 * across successive ProcessChunk calls. Each call's usable bytes are exposed through GetData,
 * GetOffset and GetLength. Input that does not begin with the marker makes later calls return
 * false without changing the window. Read the window before the next call, since it may point into
 * the caller's chunk.
 */
using System;
using System.Net.Cache;
using System.Security.Cryptography;

namespace MongoDbProvider
{
  /// <summary>
  /// Strips the PEM header and footer from CMS data passed in chunks.
  /// </summary>
  internal sealed class PemCmsReader
  {
    public byte[] GetData()
    {
		  return data;
    }

	  public int GetOffset()
	  {
      return offset;
	  }

    public int GetLength()
    {
      return length;
    }

    public bool IsComplete()
    {
      return this.headerFound;
    }

    public bool ProcessChunk(byte[] chunk, int start, int count)
    {
      bool result = false;

      if (this.expectingHeader)
      {
        // The compared bytes can span several calls. When m reports a match before the full marker
        // length is held, an empty window is returned and the bytes stay buffered for the next
        // call.
        int needed = BeginMarker.Length - buffer.D();

        if (count < needed)
        {
          needed = count;
        }

        buffer.B(chunk, start, start + needed);

        if (ByteArrayUtil.m(BeginMarker, buffer.x()))
        {
          if (buffer.D() == BeginMarker.Length)
          {
            headerFound = true;
            expectingHeader = false;

            buffer.F();

            start += needed;
            count -= needed;

            // The window becomes the rest of this chunk after the marker; the footer search below
            // may still shorten it.
            data = chunk;
            offset = start;
            length = count;

            result = true;
          }
          else
          {
            data = DisposableBase.y;
            offset = length = 0;

            return true;
          }
        }
        else
        {
          // Not marked input: header handling ends for good. The window covers the buffered bytes
          // plus the rest of the chunk, or the call returns false when no bytes remain beyond
          // those compared.
          expectingHeader = false;

          if (needed == buffer.D())
          {
            result = false;
          }
          else
          {
            buffer.B(chunk, start + needed, start + count);

            data = buffer.x();
            offset = 0;
            length = data.Length;

            result = true;
          }
        }

        buffer.F();
      }

      if (headerFound)
      {
        // Held bytes mean the footer was seen earlier, so further input yields an empty window and
        // only gets its whitespace checked.
        if (buffer.D() > 0)
        {
          buffer.B(chunk, start, start + count);

          if (buffer.D() > EndMarker.Length)
          {
            byte[] trailing = buffer.Ik(EndMarker.Length);

            for (int k = 0; k < trailing.Length; k++)
            {
              if (!(trailing[k] == 0x20
                    || trailing[k] == 0x9
                    || trailing[k] == 0xD
                    || trailing[k] == 0xA))

              {
                throw new CryptoException(10000, "Invalid PEM data.");
              }
            }

            buffer.F(EndMarker.Length);
          }


          data = DisposableBase.y;
          offset = 0;
          length = 0;

          return true;
        }

        // Only the last EndMarker.Length + 8 bytes are searched, e.g. a 100-byte chunk at start 0
        // is searched from 75. The first '-' there ends the window. Everything from that dash on
        // is held back, and bytes beyond the marker length must be space, tab, CR or LF.
        int searchStart = Math.Max(start, start + count - EndMarker.Length - 8);
        for (int pos = searchStart; pos < start + count; pos++)
        {
          if (chunk[pos] == 0x2D)
          {
            buffer.B(chunk, pos, start + count);

            if (buffer.D() > EndMarker.Length)
            {
              byte[] trailing = buffer.Ik(EndMarker.Length);

              for (int k = 0; k < trailing.Length; k++)
              {
                if (!(trailing[k] == 0x20
                      || trailing[k] == 0x9
                      || trailing[k] == 0xD
                      || trailing[k] == 0xA))

                {
                  throw new CryptoException(10000, "Invalid PEM data.");
                }
              }

              buffer.F(EndMarker.Length);
            }


            data = chunk;
            offset = start;
            length = pos - start;

            return true;
          }
        }
      }

      return result;
    }

    // State holders...
    private bool expectingHeader = true;
    private bool headerFound = false;

    private byte[] data = null;
    private int offset = 0;
    private int length = 0;

    private ByteArrayUtil buffer = new ByteArrayUtil();

    public static byte[] BeginMarker = ByteUtilities.no("-----BEGIN CMS-----");
    public static byte[] EndMarker = ByteUtilities.no("-----END CMS-----");

  }
}
