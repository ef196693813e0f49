/*
 * Reads a ZIP archive from a file, a byte array or a stream and exposes its entries as decoding
 * streams. Each ZipArchive constructor hands its source to a ZipFileStream and calls
 * ReadCentralDirectory, which finds the closing record near the end, switches to the Zip64 records
 * when a field is saturated, and fills Entries with one IZipEntry per central header.
 * OpenEntryStream then checks the entry's local header against that entry and stacks a
 * SegmentStream, an optional decryption stream and a decoder chosen by the compression method.
 * AesEncryptStream handles the write side: it encrypts data in 16-byte blocks and appends a
 * 10-byte trailer.
 */
using System;
using System.IO;

namespace SqlFunctions {
internal class ZipArchive
{
  internal ZipFileStream Reader;
  internal IZipEntry[] Entries;
  private IPacketWriter handler;
  /// <summary>
  /// Set when the file is larger than Uint32Max, when the closing record holds a saturated count or
  /// offset, or when any central header holds 4294967295 in a size or offset field. Once set, every
  /// later entry's extra data is also searched for the 64-bit block.
  /// </summary>
  protected internal bool HasZip64 = false;
  /// <summary>
  /// When true, the Zip64 disk-count check and the version ceiling in ReadEndOfCentralDir are
  /// skipped.
  /// </summary>
  private bool lenient = false;
  internal EncryptionInfo Encryption = null;
  internal long CentralDirOffset = 0;
  /// <summary>
  /// An empty value sends name and comment bytes to Utf8Encoder.xr. Any other value is passed to
  /// Utf8Encoder.FY along with the bytes.
  /// </summary>
  internal string ArchiveEncodingName = "";
  internal string Comment ="";
  internal string FilePath ="";
  private bool streaming = false;
  protected internal byte[] Password = new byte[0];
  /// <summary>
  /// Stays at -1 until ReadCentralDirectory stores the entry count from the closing record, or from
  /// the Zip64 record when that one applies.
  /// </summary>
  public int EntryCount = -1;
  /// <summary>
  /// Scratch buffer shared by ApplyZip64Extra, ParseLocalZip64Extra, ReadZip64Extra and
  /// FindExtraField. The caller must assign it before calling ReadZip64Extra, because
  /// FindExtraField overwrites it with the extra data minus the block it found.
  /// </summary>
  internal byte[] LocalExtra = null;
  private long lastWriteTime =0;
  private bool detached = false;
  public ZipArchive(IPacketWriter tcs)
  {
    handler = tcs;
  }
  /// <summary>
  /// The path constructor closes the reader through Reader.f() if parsing fails and rethrows, so a
  /// bad file does not keep its ZipFileStream. Files larger than Uint32Max are flagged as Zip64
  /// before any parsing starts.
  /// </summary>
  public ZipArchive(string tay, string tcs, IPacketWriter nf, bool to)
      : this(nf)
  {
    lenient = to;
    ArchiveEncodingName = tcs;
    FilePath = tay;
    FileHandle f = new FileHandle(tay);
    bool b = f.GetSize() <= Uint32Max;
    if (!b) {
      HasZip64 = true;
    }
    Reader = new ZipFileStream(f,"r");
    try {
      ReadCentralDirectory();
    }catch (System.Exception ex) {
      Reader.f();
      throw ex;
    }
  }
  internal static long Uint32Max = 4294967295;
///
/// Opens a Zip file with the given byte array as backing store.
///
/// The byte array.
/// The encoding to use for filenames and entry comments.
    public ZipArchive(byte[] sba,string tcs,IPacketWriter nf, bool to)
      : this(nf)
  {
    lenient = to;
    ArchiveEncodingName = tcs;
    FilePath = "";
    Reader = new ZipFileStream(sba);
    ReadCentralDirectory();
  }
  ///
  /// Opens a Zip file with the given stream as backing store.
  ///
  /// The data.
  /// The encoding to use for filenames and entry comments.
  public ZipArchive(StreamWrapper tba, string tcs, IPacketWriter nf, bool to)
      : this(nf)
  {
    lenient = to;
    ArchiveEncodingName = tcs;
    FilePath = "";
    Reader = new ZipFileStream(tba);
    ReadCentralDirectory();
  }
  public void SetStreaming(bool nf)
  {
    streaming = nf;
  }
  public virtual void SetPassword(byte[] password)
  {
    Password = password;
  }
  /// <summary>
  /// Gets the unsigned value in the given byte array at the given offset (Little Endian)
  /// </summary>
  /// <param name="ba">the byte array (not null)</param>
  /// <param name="offset">the offset to start at the value at</param>
  /// <param name="nBytes">the number of bytes in value (in the range [1,8])</param>
  /// <returns>the value at the given offset</returns>
  private static long ReadLeValue(byte[] ba, int offset, int nBytes)
  {
    // Bytes are combined from the highest offset down, so byte offset+nBytes-1 ends up most
    // significant. For example, bytes 0x34 0x12 at offset 0 with nBytes 2 give 0x1234.
    if (offset > ba.Length - (nBytes - 1)) {
      throw new IOException("Internal out of bounds error in ParseLeShort.");
    }
    long ret = 0;
    for (int i = nBytes - 1; i >= 0; --i) {
      // The 0xff mask keeps a byte value of 128 or more from being sign-extended into the high
      // bits of the accumulated value.
      ret = (ret << 8) | (((int)ba[offset + i]) & 0xff);
    }
    return ret;
  }
  /// <summary>
  /// Gets the unsigned 16-bit value value in the given byte array at the given offset (Little Endian)
  /// </summary>
  /// <param name="ba">the byte array (not null)</param>
  /// <param name="offset">the offset to start at the value at</param>
  /// <returns>the value at the given offset</returns>
  public static int ReadLeShort(byte[] ba, int offset)
  {
    int ret = (int)ReadLeValue(ba, offset, 2);
    return ret;
  }
  /// <summary>
  /// Gets the unsigned 64-bit value value in the given byte array at the given offset (Little Endian)
  /// </summary>
  /// <param name="ba">the byte array (not null)</param>
  /// <param name="offset">the offset to start at the value at</param>
  /// <returns>the value at the given offset</returns>
  public static long ReadLeLong(byte[] ba, int offset)
  {
    long ret = ReadLeValue(ba, offset, 8);
    return ret;
  }
  internal int ReadByte()
  {
    int ret = Reader.m() & 0xff;
    return ret;
  }
  internal int ReadShort()
  {
    int ret = ReadByte() | (ReadByte() << 8);
    return ret;
  }
  internal int ReadInt()
  {
    // C# evaluates operands left to right, so the first ReadShort supplies the low 16 bits and the
    // second the high 16 bits. Reversing the calls would swap the halves.
    int ret = (((((ReadShort() | (ReadShort() << 16))))));
    return ret;
  }
  internal long ReadLong()
  {
    // Each half is masked to 32 bits before shifting, so a negative low int cannot set bits in the
    // upper word through sign extension.
    long ret =
    ((ReadInt() & 0xffffffffL) | ((ReadInt() & 0xffffffffL) << 32));
    return ret;
  }
  internal string ReadString(int nameLen)
  {
    byte[] nameBytes = new byte[nameLen];
    Reader.L(nameBytes, 0, nameBytes.Length);
    string name = ArchiveEncodingName.Equals("") ? Utf8Encoder.xr(nameBytes) : Utf8Encoder.FY(nameBytes, ArchiveEncodingName);
    return name;
  }
  internal void ReadEndOfCentralDir(long eocdPosition)
  {
    // The first candidate is eocdPosition-20, because the +1 is undone by the decrement at the top
    // of the loop. The search then steps back one byte per pass until the int read equals
    // 117853008.
    long z64eocdPosition = eocdPosition - 20 + 1;
    do
    {
      z64eocdPosition--;
      // The search gives up below offset zero, or once the candidate lies more than 65557 below
      // Reader.D(). That limit is the 22 bytes ReadCentralDirectory subtracts plus 65535, the
      // largest comment length a 16-bit field can hold.
      if ((z64eocdPosition < 0) || (Reader.D() - z64eocdPosition > (65557)))
      {
        throw new ExceptionFormatter(101, "The central directory was not found.");
      }
      Reader.s(z64eocdPosition);
    } while (ReadInt() != (117853008));
    // The record found must hold zero in its first int. The following long is taken as the offset
    // of the Zip64 directory record, and the int after it must be 1 unless lenient.
    if (ReadInt() != (0))
    {
      throw new ExceptionFormatter(101, "Archives spanning multiple disks are not supported.");
    }
    long z64centralDirOffset = ReadLong();
    if (!(lenient || ReadInt() == (1)))
    {
      throw new ExceptionFormatter(101, "Archives spanning multiple disks are not supported.");
    }
    Reader.s(z64centralDirOffset);
    int optionalz64cdrLocator = ReadInt();
    if (optionalz64cdrLocator != (101075792))
    {
      throw new ExceptionFormatter(101, "The Zip64 central directory was not found.");
    }
    // Skips the 8-byte long and one short before reading the version value. A version above 45 is
    // rejected unless lenient.
    ReadLong();
    ReadShort();
    int z64a = ReadShort();
    if (!(lenient) && (z64a > (45)))
    {
      throw new ExceptionFormatter(101, "The archive was created using an unsupported version of Zip.");
    }
    // These 8 bytes are read as one long and must be zero. After them come two 8-byte counts, and
    // the second one becomes EntryCount.
    long diskNr = ReadLong();
    if (diskNr != 0)
    {
      throw new ExceptionFormatter(101, "Archives spanning multiple disks are not supported.");
    }
    long sobcd = ReadLong();
    long ecd64_total = ReadLong();
    // The count is range-checked before the narrowing cast, so a huge or negative 64-bit value
    // cannot wrap into a small int.
    if (ecd64_total < 0 || ecd64_total > int.MaxValue)
    {
      throw new ExceptionFormatter(101, "Invalid number of entries in the central directory.");
    }
    EntryCount = (int)ecd64_total;
    ReadLong();
    CentralDirOffset = ReadLong();
  }
  private byte[] ReadZip64Extra()
  {
    byte[] result = FindExtraField(LocalExtra,1,true);
    return result;
  }
  /// <summary>
  /// Walks the extra data as a sequence of 2-byte id and 2-byte length headers, each followed by
  /// its payload. It returns the first payload whose id equals headerid, or an empty array when no
  /// id matches or extra is empty. A non-empty buffer shorter than 4 bytes is rejected.
  /// </summary>
  private byte[] FindExtraField(byte[] extra,int headerid, bool nullonmissing)
  {
    byte[] Result;
    if (extra.Length == 0)
    {
      Result = new byte[0];
    }
    else
    {
      if (extra.Length < 4)
      {
        throw new ExceptionFormatter(101,
          "Invalid format for extra data.");
      }
      for (int loop = 0; true; )
      {
        // The walk stops cleanly only when loop lands exactly on the end. If a length overshoots
        // the end, the next pass fails the 4-byte header check instead.
        if (loop == extra.Length)
        {
          Result = new byte[0];
          break;
        }
        if (extra.Length < loop + 4)
        {
          throw new ExceptionFormatter(101,
            "Invalid format for extra data.");
        }
        int extraid = ReadLeShort(extra,loop);
        int extralen = ReadLeShort(extra,loop + 2);
        if (extraid != (headerid))
        {
          loop += 4 + extralen;
          continue;
        }
        byte[] d = new byte[extralen];
        if ((loop + 4 + extralen) > extra.Length)
        {
          throw new ExceptionFormatter(101,
            "Unexpected end to extra data.");
        }
        SystemUtil.CopyArray(extra,loop + 4, d,0, d.Length);
        if ((nullonmissing) == false)
        {
          Result = d;
          break;
        }
        // With nullonmissing true, the found block and its 4-byte header are also cut out of
        // LocalExtra. For example, a 24-byte extra whose first block has id 1 and length 8 returns
        // those 8 bytes and leaves the remaining 12 bytes in LocalExtra.
        LocalExtra = new byte[extra.Length - (d.Length + 4)];
        SystemUtil.CopyArray(extra,0, LocalExtra,0, loop);
        SystemUtil.CopyArray(extra,loop+4 + d.Length, LocalExtra,loop, LocalExtra.Length - loop);
        Result = d;
        break;
      }
    }
    return Result;
  }
  private void ApplyZip64Extra(IZipEntry entry)
  {
    // The entry's extra data goes through LocalExtra, so ReadZip64Extra can strip the 64-bit block
    // from it. The stripped copy is then stored back on the entry.
    byte[] a = entry.AN();
    LocalExtra = a;
    byte[] data = ReadZip64Extra();
    a = LocalExtra;
    entry.pW(a);
    int pos;
    if (data.Length > 0)
    {
      entry.W(true);
    }
    pos = 0;
    // The 8-byte values are taken in order, one for each of W(), e() and AY() that holds
    // 4294967295, and pos advances only past values actually used. If only e() and AY() are
    // saturated, B receives bytes 0-7 and pT receives bytes 8-15. A saturated field with no 64-bit
    // block makes ReadLeValue throw IOException.
    if (entry.W() == (4294967295))
    {
      entry.I(ReadLeLong(data,pos));
      pos += 8;
    }
    if (entry.e() == (4294967295))
    {
      entry.B(ReadLeLong(data,pos));
      pos += 8;
    }
    if (entry.AY() == (4294967295))
    {
      entry.pT(ReadLeLong(data,pos));
      pos += 8;
    }
  }
  private IZipEntry ParseLocalZip64Extra(byte[] Local64Extra)
  {
    IZipEntry result = new IZipEntry(
  "dummy"  );
    LocalExtra = Local64Extra;
    byte[] data = ReadZip64Extra();
    int pos = 0;
    result.I(ReadLeLong(data,pos));
    pos += 8;
    result.B(ReadLeLong(data,pos));
    pos += 8;
    if (pos != data.Length)
    {
      throw new ExceptionFormatter(101,
        "Invalid Zip64 Local Extra Data Header. [" + (pos) + "]");
    }
    return result;
  }
  /// <summary>
  /// Tests every offset from tl down to zero and returns the first one whose int equals 33639248,
  /// the value ReadCentralDirectory checks at each central header. Returns -1 if no offset matches.
  /// </summary>
  internal long SeekCentralHeader(long tl)
  {
    long Result = Reader.Q();
    while (tl >= (0))
    {
      Reader.s(tl);
      if (ReadInt() == (33639248))
      {
        return tl;
      }
      tl--;
    }
    return (-1);
  }
  /// <summary>
  /// Counts matches of 67324752 from the start of the data and returns the offset of match number
  /// Size, counting from zero. Size 2 therefore returns the third match. After a hit the scan moves
  /// on 5 bytes, so matches cannot overlap.
  /// </summary>
  internal long FindLocalHeader(int Size)
  {
    long Result = Reader.Q();
    int cnt = -1;
    long pos = 0;
    while (pos < Result - 4)
    {
      Reader.s(pos);
      if (ReadInt() == (67324752))
      {
        cnt++;
        if (cnt == Size)
        {
          return pos;
        }
        pos += 4;
      }
      pos++;
    }
    return (-1);
  }
  internal void ReadCentralDirectory()
  {
    // The search for 101010256 starts 22 bytes below Reader.D() and steps back one byte per pass.
    // It fails beyond the same 65557-byte window that ReadEndOfCentralDir uses.
    long end64eocdPosition = Reader.D() - 22;
    do
    {
      if ((end64eocdPosition < 0) || (Reader.D() - end64eocdPosition > (65557)))
      {
        throw new ExceptionFormatter(101, "The central directory was not found.");
      }
      Reader.s(end64eocdPosition--);
    } while (ReadInt() != (101010256));
    // The record start is derived from Reader.Q() minus the 4 bytes just read, not from
    // end64eocdPosition. The post-decrement has already moved that variable one byte below the
    // match.
    long end64eocdPosition1 = Reader.Q() - 4;
    if (ReadShort() != (0))
    {
      throw new ExceptionFormatter(101, "Archives spanning multiple disks are not supported.");
    }
    // The fields are read at fixed offsets from the record start: a short at +4 that must be zero,
    // the entry count at +10, the directory offset at +16 and the comment length at +20. A
    // saturated count (65535) or offset (4294967295) switches to the Zip64 records.
    Reader.s(end64eocdPosition1+10);
    EntryCount = ReadShort();
    Reader.s(end64eocdPosition1+16);
    CentralDirOffset = (((ReadInt() & 0xffffffffL)));
    if ((CentralDirOffset == 4294967295) || (EntryCount == 65535))
    {
      HasZip64 = true;
      ReadEndOfCentralDir(end64eocdPosition1);
    }
    Reader.s(end64eocdPosition1 +20);
    int a = ReadShort();
    if (a > 0)
    {
      Comment = ReadString(a);
    }
    // Each central header takes at least 46 bytes, because the name starts at pos+46. A value of
    // 460 from Reader.D() therefore allows at most 10 entries.
    if (EntryCount < 0 || EntryCount > Reader.D() / 46)
    {
      throw new ExceptionFormatter(101, "Invalid number of entries in the central directory.");
    }
    Reader.s(CentralDirOffset);
    Entries = new IZipEntry[EntryCount];
    bool skip = false;
    for (int i = 0; i < EntryCount; i++)
    {
      long pos = Reader.Q();
      // On the first signature mismatch, the directory offset is moved to the nearest match at or
      // below the closing record, and the same index is retried by decrementing i. A second
      // mismatch, or no match at all, throws.
      if (ReadInt() != (33639248))
      {
        if (skip == true)
        {
          throw new ExceptionFormatter(101, "Wrong central directory signature.");
        }
        skip = true;
        long i64 = SeekCentralHeader(end64eocdPosition);
        if (i64 >= 0)
        {
          CentralDirOffset = i64;
          Reader.s(CentralDirOffset);
          i--;
          continue;
        }
        throw new ExceptionFormatter(101, "Wrong central directory signature.");
      }
      // The header is read at fixed offsets from pos: shorts at +6 and +8, then consecutive fields
      // from +10 up to the int at +38, and the int at +42 that becomes datapos. Bit value 1 of the
      // short at +8 sets l2, and bit value 64 later enables the salt lookup. For example, 0x41
      // sets both.
      Reader.s(pos + 6);
      int bitFlags = ReadShort();
      Reader.s(pos + 8);
      int method = ReadShort();
      bool l2 = ((method & 1)) == 1;
      int compression = ReadShort();
      int modTime = ReadInt();
      int crc = ReadInt();
      long csize = ReadInt() & 0xffffffffL;
      long usize = ReadInt() & 0xffffffffL;
      int nameLen = ReadShort();
      int extraLen = ReadShort();
      int commentLen = ReadShort();
      ReadShort();
      ReadShort();
      int offset = ReadInt();
      Reader.s(pos + 42);
      long datapos= ReadInt() & 0xffffffffL;
      if (datapos == 4294967295 || csize == 4294967295 || usize == 4294967295)
      {
        HasZip64 = true;
      }
      // A zero offset on any entry after the first, or after a resync, is replaced by the offset
      // of the i-th local header found by scanning from the start. The position is restored
      // afterwards so the name is still read from pos+46.
      if (datapos == 0 && (skip || i > 0))
      {
        long curPos = Reader.Q();
        long nfc = FindLocalHeader(i);
        if (nfc >= 0)
        {
          datapos = nfc;
        }
        Reader.s(curPos);
      }
      string nm = ReadString(nameLen);
      IZipEntry ntry = new IZipEntry(nm);
      // A compression value of 99 is not stored through p. It only sets r(true).
      if (compression == 99)
      {
      ntry.r(true);
      }
      else
      {
        ntry.p(compression);
      }
      ntry.L(crc & 0xffffffffL);
      ntry.I(usize);
      ntry.B(csize);
      ntry.pK(modTime);
      ntry.x(l2);
      ntry.z(method);
      ntry.pY(bitFlags);
      ntry.pd(offset);
      ntry.pp(i);
      ntry.pT(datapos);
      // The extra data, and then the comment, must be read right after the name, because they
      // follow it in the header. Entries with no extra data skip Zip64 patching and salt and
      // 0x9901 lookups altogether.
      if (extraLen > 0)
      {
        byte[] extra = new byte[extraLen];
        Reader.L(extra, 0, extraLen);
        ntry.pW(extra);
        if (HasZip64)
        {
          ApplyZip64Extra(ntry);
        }
        bool edata = (method & 64) != 0;
                if (edata)
        {
                  byte[] salt = FindExtraField(extra,0x0017,false);
                  if (salt != null && salt.Length > 0)
                  {
                    ntry.pn(salt);
                  }
        }
        if (ntry.z())
        {
          // For entries where z() is true, the 0x9901 payload is stored on the entry and one
          // shared EncryptionInfo is created the first time. OpenEntryStream later passes that
          // object to AesDecryptStream.
          byte[] extradata = FindExtraField(extra,0x9901,false);
          ntry.pu(extradata);
          if (Encryption == null)
          {
            Encryption = new EncryptionInfo();
          }
        }
      }
      if (commentLen > 0)
      {
        ntry.pa(ReadString(commentLen));
      }
      Entries[i] = ntry;
    }
  }
  public IZipEntry GetEntry(int i)
  {
    IZipEntry Result = Entries[i];
    return Result;
  }
  /// <summary>
  /// ReportFailure receives a one-element array preset to fatal and may change that element. The
  /// exception is thrown only when the element is false afterwards. So with false the caller throws
  /// unless the handler sets it to true, and with true the caller carries on unless the handler
  /// clears it.
  /// </summary>
  protected internal void ReportError(bool fatal, ExceptionFormatter ex, int detail)
  {
    bool[] res = new bool[1];
    res[0] = fatal;
    handler.ReportFailure(ex.Q(), 0, detail, FilePath, res);
    bool l1 = res[0];
    if (!l1)
    {
      throw ex;
    }
  }
  /// <summary>
  /// Checks the local header at AY() against the central entry and returns where the entry data
  /// begins. Each mismatch goes through ReportError, which may throw or let the check continue.
  /// </summary>
  private long CheckLocalHeader(IZipEntry entry, int i)
  {
    long pos = entry.AY();
    Reader.s(pos);
    if (ReadInt() != (67324752))
    {
      ReportError(false,
        new ExceptionFormatter(101,
        "Wrong local header signature"),
        i);
    }
    Reader.s(entry.AY() + 6);
    int localFlags = ReadShort();
    if (entry.h() != (((localFlags & 1) == 1)))
    {
      ReportError(false,
        new ExceptionFormatter(101,
        "Encryption bit mismatch"),
        i);
    }
    if (entry.t() != (ReadShort()))
    {
      ReportError(false,
        new ExceptionFormatter(101,
        "Compression method mismatch"),
        i);
    }
    // The int at +10 is compared with Ak(). A zero local value is accepted, and a mismatch is
    // reported with true, so by default it does not throw.
    long localTime = ReadInt();
    if (!(localTime == 0 || entry.Ak() == localTime))
    {
      ReportError(true,
        new ExceptionFormatter(101,
        "Dos time mismatch"),
        i);
    }
    Reader.s(entry.AY() + 26);
    int fnLen = ReadShort();
    int eleLen = ReadShort();
    // Data starts 30 bytes past the header plus the name and extra lengths. For a header at 100
    // with an 8-byte name and 20 bytes of extra data, that gives 158.
    long startdata = entry.AY() + 30 + fnLen + eleLen;
    long actsize = 0;
    long actcompsize = 0;
    // When bit value 8 of the local flags is set, the CRC and both size checks are skipped.
    if ((localFlags & 8) != (8))
      {
        Reader.s(entry.AY() + 14);
        if (entry.c() != (((ReadInt() & 0xffffffffL))))
        {
          ReportError(false,
            new ExceptionFormatter(101,
            "CRC mismatch"),
            i);
        }
        long ta = (((ReadInt() & 0xffffffffL)));
        long tb = (((ReadInt() & 0xffffffffL)));
        if (ta != (4294967295))
        {
          actcompsize = ta;
        }
        if (tb != (4294967295))
        {
          actsize = tb;
        }
        // If either 32-bit size is saturated, both sizes are taken from the local 16-byte 64-bit
        // block. The uncompressed size comes from the value stored first.
        if ((ta == (4294967295)) || (tb == (4294967295)))
        {
          Reader.s(entry.AY() + 30 + fnLen);
          byte[] Local64Extra = new byte[eleLen];
          for (int tc = 0; tc < eleLen; tc++)
          {
            Local64Extra[tc] = Reader.m();
          }
          IZipEntry td = ParseLocalZip64Extra(Local64Extra);
          actcompsize = td.e();
          actsize = td.W();
        }
        if (actsize != (entry.W()))
        {
          ReportError(false,
            new ExceptionFormatter(101,
            "Decompressed size mismatch in local header"),
            i);
        }
        if (actcompsize != (entry.e()))
        {
          ReportError(false,
            new ExceptionFormatter(101,
            "Ccompressed size mismatch in local header"),
            i);
        }
      }
    return startdata;
  }
  /// <summary>
  /// Throws once CloseArchive has cleared Entries. The local header must be validated first, since
  /// it supplies startdata, the start of the SegmentStream window, whose length is e().
  /// </summary>
  public StreamWrapper OpenEntryStream(int n)
  {
    if (Entries == null)
    {
      throw new ExceptionFormatter(199, "Zip file has closed");
    }
    IZipEntry data = GetEntry(n);
    long startdata = CheckLocalHeader(data,n);
    int method = data.B();
    StreamWrapper sm = new SegmentStream(Reader,startdata,data.e());
    // Decryption wraps the raw segment before decompression, so each decoder reads plaintext. An
    // empty password fails here, before any decryption stream is built.
    if (data.h())
    {
      if (Password.Length == 0)
      {
        throw new ExceptionFormatter(105, "A password is required, but was not supplied.");
      }
      if (data.z())
      {
        sm = new AesDecryptStream(sm,Password,data.AB(),data.e(),Encryption);
      }
      else if (data.Ao())
      {
        sm = new StrongDecryptStream(sm,Password,data.e());
      }
      else
      {
        sm = new TraditionalDecryptStream(sm,Password,data.c(),data.Ak());
      }
    }
    // When Ag() is false, the CRC from c() is passed to the wrapper to check. Methods other than
    // 0, 8, 9, 12 and 98 are rejected.
    bool cf = !(data.Ag());
    switch(method)
    {
      case 0:
        return new StoredEntryStream(sm,(int)(data.c() & 0xffffffffL), cf);
      case 8:
        return new CheckedStreamBase(sm,new DeflateDecoder(),4096,(int)(data.c() & 0xffffffffL),cf);
      case 9:
        return new CheckedStreamBase(sm,new Deflate64Decoder(),4096,(int)(data.c() & 0xffffffffL),cf);
      case 98:
        return new CheckedStreamBase(sm,new WinZipAesDecoder(data.e()),4096,(int)(data.c() & 0xffffffffL),cf);
	    case 12:
	      return new Bzip2Stream(sm,new Bzip2Decoder(),4096,(int)(data.c() & 0xffffffffL),cf);
      default:
        throw new ExceptionFormatter(199,"Unsupported compression method");
    }
  }
  /// <summary>
  /// Skips Reader.f() when Detach has already called it. Clearing Entries is what makes later
  /// OpenEntryStream calls fail.
  /// </summary>
  public virtual void CloseArchive()
  {
    if (!detached)
    {
      Reader.f();
    }
    Entries = null;
  }
  /// <summary>
  /// The last-write time is recorded only when Reader.A() is true. Refresh compares against it to
  /// decide whether the directory must be parsed again.
  /// </summary>
  public void Detach()
  {
    Reader.f();
    detached = true;
    if (!Reader.A())
    {
      return;
    }
    lastWriteTime = (new FileHandle(FilePath)).GetLastWriteTimeMillis();
  }
  /// <summary>
  /// Zeroing lastWriteTime makes the next Refresh parse the directory again, unless the file's time
  /// is also zero.
  /// </summary>
  public void Reset()
  {
    if (detached)
    {
      detached = false;
    }
    else
    {
      Reader.f();
    }
    lastWriteTime = 0;
  }
  /// <summary>
  /// Always opens a new ZipFileStream on FilePath when Reader.A() is true, but rebuilds Entries
  /// only if the file time changed. Only IOException causes the new reader to be closed before
  /// rethrowing.
  /// </summary>
  public void Refresh()
  {
    if (!Reader.A())
    {
      return;
    }
    detached = false;
    FileHandle f = new FileHandle(FilePath);
    Reader = new ZipFileStream(f, "r");
    if (lastWriteTime != ((new FileHandle(FilePath)).GetLastWriteTimeMillis()))
    {
      Entries = null;
      try
      {
        ReadCentralDirectory();
      }
      catch (System.IO.IOException ex)
      {
        Reader.f();
        throw ex;
      }
    }
  }
}
/// <summary>
/// Decrypts a byte stream with ZipCipher. The constructor consumes a 12-byte header and checks its
/// last byte. ReadByte and ReadBlock then XOR each byte with Keys.W() and pass the decrypted byte,
/// not the input byte, to Keys.y, so bytes must be read strictly in order.
/// </summary>
internal sealed class TraditionalDecryptStream : StreamWrapper
{
  internal StreamWrapper Inner = null;
  internal ZipCipher Keys = null;
  internal long CrcCheckByte = 0;
  internal long TimeCheckByte = 0;
  public TraditionalDecryptStream(StreamWrapper tba,byte[] passwd, long crcForCrypting, long lastModFileTime)
  {
    Inner = tba;
    Keys = new ZipCipher(passwd);
    CrcCheckByte = crcForCrypting;
    TimeCheckByte = lastModFileTime;
    VerifyHeader();
  }
  private void VerifyHeader()
  {
        for (int i = 0; i < (12); i++)
        {
          int tocheck = Inner.ReadByte();
          if (i == 11)
          {
                    // The password is accepted if the last decrypted header byte equals either the
                    // top byte of the CRC or bits 8-15 of the time value. For a CRC of 0xAABBCCDD
                    // and a time of 0x1234, 0xAA or 0x12 passes.
                    byte c1 = (byte)(tocheck ^ Keys.W());
                    byte c2 = (byte)((CrcCheckByte >> 24));
                    byte c3 = (byte)((TimeCheckByte >> 8));
                    if ((c1 != c2) && ( c1!=c3))
                    {
                      throw new ExceptionFormatter(105, "The password supplied is incorrect.");
                    }
                    }
          Keys.y((byte)(tocheck ^ Keys.W()));
        }
  }
  public override int ReadByte()
  {
    int dt = Inner.ReadByte();
    if (dt == (-1))
    {
      return (-1);
    }
    // & binds tighter than ^, so this computes (dt & 0xff) ^ Keys.W().
    int i = dt & 0xff ^ Keys.W();
    Keys.y((byte)i);
    return i & 0xff;
  }
  public override int ReadBlock(byte[] dest, int offset, int nbytes)
  {
    // A -1 from Inner skips the loop and is returned unchanged.
    int i = Inner.ReadBlock(dest,offset,nbytes);
    for (int x = 0; x < (i); x++)
    {
      dest[offset + x] = (byte)(dest[offset + x] & 0xff ^ Keys.W());
      Keys.y(dest[offset + x]);
    }
    return i;
  }
}
/// <summary>
/// Passes stored data through unchanged and, when cf is true, runs a CRC over every block read.
/// Close checks that CRC against the expected value. Single-byte reads and RemainingLength are not
/// supported.
/// </summary>
internal sealed class StoredEntryStream : StreamWrapper
{
  internal StreamWrapper Inner = null;
    internal Crc32Calculator Crc = null;
  internal int ExpectedCrc=0;
  public StoredEntryStream(StreamWrapper tba,int uncompressedCRC32,bool cf)
  {
    Inner = tba;
    if (cf == true)
    {
     Crc = new Crc32Calculator();
     ExpectedCrc = uncompressedCRC32;
    }
  }
  public override int RemainingLength()
  {
    throw new IOException("Method not supported");
  }
  public override int ReadByte()
  {
    throw new IOException("Method not supported");
  }
  public override long Seek(long offset)
  {
    long Result = Inner.Seek(offset);
    return Result;
  }
  public override int ReadBlock(byte[] dest, int offset, int nbytes)
  {
    int i = Inner.ReadBlock(dest, offset, nbytes);
    if (Crc != null)
    {
    Crc.nn(dest, offset, i);
    }
    return i;
  }
  public override void Close()
  {
    Inner.Close();
    if (Crc != null)
    {
    // ExpectedCrc goes through uint before widening, so a negative int compares as its unsigned
    // value: -1 becomes 4294967295. Inner is closed before the check, so it is closed even when
    // the CRC does not match.
    if ((long)((ulong)(uint)(ExpectedCrc)) != Crc.Pw())
    {
      throw new ExceptionFormatter(127, "The CRC checksum is incorrect.");
    }
    }
  }
}
/// <summary>
/// Limits reads from a shared ZipFileStream to the window [offset, offset+compsize). Every read
/// sets the source position to Position first, so several segments can share one Source without
/// interfering.
/// </summary>
internal sealed class SegmentStream : StreamWrapper
{
  internal ZipFileStream Source;
  internal long Position;
  internal long End;
  public SegmentStream(ZipFileStream rs, long offset, long compsize)
  {
    Source = rs;
    Position = offset;
    End = offset + compsize;
  }
  public override int RemainingLength()
  {
    int i = (int)(End - Position);
    return i;
  }
  public override int ReadByte()
  {
    if (Position == End)
    {
      return (-1);
    }
    Source.s(Position++);
    return Source.m() & 0xff;
  }
  public override int ReadBlock(byte[] dest, int offset, int nbytes)
  {
    // Reads are clamped to the bytes left, and -1 is returned only when that clamp leaves nothing.
    // A zero-length request while bytes remain still goes on to Source.
    if (nbytes > End - Position)
    {
      nbytes = (int)(End - Position);
      if (nbytes == 0)
      {
        return -1;
      }
    }
    Source.s(Position);
    int i = Source.L(dest, offset, nbytes);
    if (i > 0)
    {
      Position += i;
    }
    return i;
  }
  /// <summary>
  /// Moves forward relative to Position, clamped to the window end, and returns the distance
  /// actually moved. With Position 100 and End 150, Seek(80) moves 50 and returns 50. A negative
  /// offset leaves Position unchanged and returns 0.
  /// </summary>
  public override long Seek(long offset)
  {
    if (offset < (0))
    {
      return 0;
    }
    if (offset > End - Position)
    {
      offset = End - Position;
    }
    Position += offset;
    return offset;
  }
}
internal sealed class ZipSizeLimits
{
  public ZipSizeLimits() { }
  public static long MaxDataSize = 4200000000;
  /// <summary>
  /// 4294967294 is one below Uint32Max, the value ZipArchive treats as saturated.
  /// </summary>
  public static long MaxStoredOffset = 4294967294;
}
///
/// Zip AES encrypt the incoming stream.
///
internal sealed class AesEncryptStream : IZipSink
{
  /// <summary>
  /// The stream runs in this order: the constructor writes Salt and PasswordVerifier to the base
  /// sink, Write encrypts whole 16-byte blocks and buffers the rest in Block, and WriteFinalBlock
  /// flushes the partial block and appends 10 bytes from the finished Transform. InitKeys copies
  /// four arrays out of rng after rng.x, and builds CtrCipher from AesKey and Transform from
  /// MacKey.
  /// </summary>
  private void InitKeys(int level, byte[] password, EncryptionInfo rng)
  {
    PasswordDeriver deriver = new PasswordDeriver(level);
    rng.x(password, deriver);
    Salt = rng.g();
    AesKey = rng.U();
    MacKey = rng.D();
    PasswordVerifier = rng.c();
    try
    {
      CtrCipher = new AesCtrCipher(AesKey);
      Transform = new AesTransform(MacKey);
      Transform.Initialize();
    }
    catch (System.Exception e)
    {
      throw new IOException(ExceptionFormatter.L(e));
    }
  }
  internal IZipSink BaseStream = null;
  internal byte[] AesKey= null;
  internal byte[] MacKey = null;
  internal byte[] Salt = null;
  internal byte[] PasswordVerifier = null;
  internal AesCtrCipher CtrCipher = null;
  internal AesTransform Transform = null;
  /// <summary>
  /// Only the salt, the verifier and the 10-byte trailer are added here. Encrypted data written by
  /// Write does not change this count.
  /// </summary>
  internal int WrittenCount=0;
  internal bool Finished = false;
  internal byte[] Block = new byte[16];
  internal int BlockFill=0;
  public AesEncryptStream(IZipSink tba, int level, byte[] password, EncryptionInfo rng)
  {
    BaseStream = tba;
    try
    {
      InitKeys(level, password,rng);
    }
    catch (System.Exception e)
    {
      throw new IOException(ExceptionFormatter.L(e));
    }
    tba.Write(this.Salt, 0, this.Salt.Length);
    tba.Write(this.PasswordVerifier, 0, this.PasswordVerifier.Length);
    WrittenCount += this.Salt.Length + this.PasswordVerifier.Length;
  }
  public int GetWrittenCount() {
    int Result = WrittenCount;
    return Result;
  }
    public void Flush(bool ba)
  {
  }
  public void Write(byte[] tba, int offset, int nbytes)
  {
    if (Finished)
    {
      throw new IOException("Zip AES output was already finished.");
    }
    try
    {
      // A pending partial block is topped up first. If BlockFill is 10 and 30 bytes arrive, 6
      // bytes complete and emit the block, 16 go out as one bulk run, and the last 8 stay in Block
      // with BlockFill 8.
      if (BlockFill > 0)
      {
        int amt = 0;
        amt = 16-BlockFill;
        if (nbytes < amt)
        {
          amt = nbytes;
        }
                SystemUtil.CopyArray(tba,  offset, this.Block, this.BlockFill, amt);
        this.BlockFill += amt;
        if (this.BlockFill == 16)
        {
          CtrCipher.I(Block);
          byte[] c = new byte[Block.Length];
          this.Transform.TransformBlock(Block, 0, Block.Length, c, 0);
        BaseStream.Write(Block,0,16);
          BlockFill = 0;
        }
        offset += amt;
        nbytes -= amt;
      }
      if (nbytes > 0)
      {
        // size is nbytes rounded down to a multiple of 16. Those bytes go through Utf8Encoder.D,
        // CtrCipher.I and TransformBlock and are written together, and the remainder is kept for
        // the next call.
        int size = nbytes - nbytes % 16;
        if (size > 0)
        {
          byte[] temp = Utf8Encoder.D(tba,   offset, size);
          CtrCipher.I(temp);
          this.Transform.TransformBlock(temp, 0, temp.Length, temp, 0);
          BaseStream.Write(temp,  0, temp.Length);
        }
                SystemUtil.CopyArray(tba,  offset + size, this.Block, 0, nbytes % 16);
        this.BlockFill = nbytes % 16;
      }
    }
    catch (System.Exception e)
    {
      throw new IOException(ExceptionFormatter.L(e));
    }
  }
  public void WriteByte(int i)
  {
    byte[] b = new byte[1];
    b[0] = (byte)(i);
    Write(b, 0, 1);
  }
  /// <summary>
  /// Can be called repeatedly, and finalizes at most once. Finish instead throws if the output was
  /// already finished.
  /// </summary>
  public IZipSink FinishStream()
  {
    IZipSink result;
    if (!Finished)
    {
      this.WriteFinalBlock();
    }
    result = BaseStream;
    return result;
  }
  private void WriteFinalBlock()
  {
    try
    {
      // The final partial block is encrypted as a whole, but only its BlockFill bytes are passed
      // to Transform and written.
      if (this.BlockFill > 0)
      {
        CtrCipher.I(Block);
        Transform.TransformBlock(Block, 0, this.BlockFill, Block, 0);
        BaseStream.Write(Block, 0, this.BlockFill);
      }
      // Transform must be finalized before CryptoHelper.c is called. Only the first 10 bytes of
      // the result are written as the trailer.
      Transform.TransformFinalBlock(SessionBase.EmptyBytes, 0, 0);
      byte[] b = CryptoHelper.c(this.Transform);
      BaseStream.Write(b, 0, 10);
      WrittenCount += 10;
      Finished = true;
    }
    catch (System.Exception e)
    {
      throw new IOException(ExceptionFormatter.L(e));
    }
  }
  public void Finish()
  {
    if (!Finished)
    {
      this.WriteFinalBlock();
    }
    else
    {
      throw new IOException("Zip AES output was already finished.");
    }
  }
  public void FlushBase()
  {
    BaseStream.FlushBase();
  }
  public void SetComment(string s)
  {
    throw new IOException("Not supported.");
  }
  public bool SetEntryName(string tbb)
  {
    throw new IOException("Not supported.");
  }
  public void Truncate()
  {
    throw new IOException("Not supported.");
  }
  public bool CanSeek()
  {
    bool result = false;
    return result;
  }
}
}
