/*
 * Writes a ZIP archive entry by entry onto an IZipSink. PutNextEntry writes a local header with
 * three zeroed words. Write routes data by the entry's method number while keeping a CRC and
 * entryBytes. CloseEntry settles sizes and calls WriteDataDescriptor, which either appends a
 * trailing descriptor or seeks back to the "descriptor" marker to fill the zeroed words, then
 * returns to the entry end. FinishStream writes the directory from the collected entries, an
 * optional Zip64 end record and the end record, then nulls entries so later PutNextEntry calls
 * throw.
 */
#pragma warning disable 1591, 1592, 1570, 0108, 0162
namespace SqlFunctions
{
   using System;
   using System.Security.Cryptography;

   internal sealed class ZipEntryWriter : CompressionWriter, IRawWriteSink
   {
      internal byte[] encryptionHeader;

      public void SetComment(string value)
 {
 this.comment = value;
 }

      public void SetZip64Enabled(bool enabled)
 {
 zip64 = enabled;
 }

      /// <summary>
      /// The 12 random bytes get their last byte set from dosTime &gt;&gt; 8 (dosTime 0x1234 gives
      /// 0x12), or the last two from the CRC's top two bytes. Each byte is then XOR-ed with
      /// Filter.W(), and the plain byte is passed to Filter.y before the encrypted one replaces it.
      /// </summary>
      private void InitTraditionalEncryption(byte[] password, long crcValue, int dosTime, bool useTime)
 {
 Filter = new ZipCipher(password);
 this.encryptionHeader = new byte[12];
 RandomNumberGenerator random = RandomNumberGenerator.Create();
 random.GetBytes( this.encryptionHeader );
 int i;
 byte encrypted;
 if( useTime )
 {
 this.encryptionHeader[11] = (byte)(dosTime >> 8);
 }
 else
 {
 this.encryptionHeader[10] = (byte)(crcValue >> 16);
 this.encryptionHeader[11] = (byte)(crcValue >> 24);
 }

 for( i = 0; i < 12; i++ )
 {
 encrypted = (byte)(this.encryptionHeader[i] ^ Filter.W());
 Filter.y( this.encryptionHeader[i] );
 this.encryptionHeader[i] = encrypted;
 }
 }

      private bool zip64 = false;

      private string comment = "";

      private EncryptionInfo encryptionInfo = null;

      private IZipEntry currentEntry = null;

      private ObjectList entries = new ObjectList();

      private Crc32Calculator crc = new Crc32Calculator();

      internal long entryBytes = 0L;

      internal long archiveOffset = 0L;

      internal string encodingName = "";

      public ZipEntryWriter( IZipSink sink, CodecStreamBase codec, string encoding ) : base( sink, codec )
 {
 encodingName = encoding;
 if( codec is IZipCryptoHost )
 {
 ((IZipCryptoHost)codec).bZ( this );
 }
 }

      public void SetArchiveOffset( long offset )
 {
 archiveOffset = offset;
 }

      /// <summary>
      /// An Aq() value other than -1 is returned unchanged. Otherwise bits are OR-ed: 1 when h()
      /// holds, 8 when f() holds or Sink.IsSeekable() is true, 2048 when Utf8Encoder.xP rejects
      /// encodingName, and, for method 8 or 9, 6, 4 or 2 when N() is 1, 2 or 6. Example: h() true,
      /// method 8 and N() 2 give 1|4 = 5.
      /// </summary>
      private int GetFlags( IZipEntry entry )
 {
 int flags, result;
 if( entry.Aq() != -1 )
 {
 result = entry.Aq();
 }
 else
 {
 flags = 0;
 if( entry.h() )
 {
 flags |= 1;
 }
 if( entry.f() || Sink.IsSeekable() )
 {
 flags |= 8;
 }
 if( !Utf8Encoder.xP( encodingName ) )
 {
 flags |= 2048;
 }
 if( entry.B() == 8 || entry.B() == 9 )
 {
 if( entry.N() == 1 )
 {
 flags |= 6;
 }
 else if( entry.N() == 2 )
 {
 flags |= 4;
 }
 else if( entry.N() == 6 )
 {
 flags |= 2;
 }
 }
 result = flags;
 }
 return result;
 }

      public void MarkRestorePoint()
 {
 if( Sink is ZipSinkAdapter )
 {
 ((ZipSinkAdapter)Sink).RecordMarker( "restore" );
 }
 }

      public void PutNextEntry( IZipEntry entry )
 {
 int method;
 byte[] nameBytes;
 int extraLength, zip64Length;
 // entries is null only after FinishStream, so no entry can follow the directory.
 if( entries == null )
 {
 throw new ExceptionFormatter( 199, "Can't put another zip entry -- stream was finished!" );
 }
 method = entry.B();
 if( method == 0 )
 {
 entry.B( entry.W() );
 }
 // An open entry is closed first, so callers may skip CloseEntry between entries.
 if( currentEntry != null )
 {
 CloseEntry();
 }
 entry.pT( archiveOffset );
 entry.p( method );
 WriteInt32( 67324752 );
 WriteInt16( entry.Ac() );
 WriteInt16( GetFlags( entry ) );
 WriteInt16( entry.t() );
 WriteInt32( entry.Ak() );
 // The marker sits before three zeroed words that WriteDataDescriptor can later overwrite with
 // c(), the compressed size and entryBytes.
 Sink.RecordMarker( "descriptor" );
 WriteInt32( 0 );
 WriteInt32( 0 );
 WriteInt32( 0 );
 nameBytes = EncodeName( entry.A() );
 if( entry.z() )
 {
 entry.Au();
 }
 extraLength = entry.AN().Length;
 // With g(), 20 bytes are reserved for a Zip64 block: the 4-byte word written below plus two
 // 8-byte zeros.
 zip64Length = entry.g() ? 20 : 0;
 WriteInt16( nameBytes.Length );
 WriteInt16( extraLength + zip64Length );
 Sink.WriteBytes( nameBytes, 0, nameBytes.Length );
 if( entry.g() )
 {
 // This marker lets the patch path rewrite the block's tag, length and both sizes.
 Sink.RecordMarker(  "zip64header" );
 WriteInt32( 0 );
 base.WriteInt64( 0L );
 base.WriteInt64( 0L );
 }
 Sink.WriteBytes( entry.AN(), 0, extraLength );
 entryBytes = 0;
 currentEntry = entry;
 crc.x();
 // method still holds the value read before B(entry.W()) was called above.
 switch( method )
 {
 case 8:
 case 98:
 case 12:
 // Resetting Source makes its position count only this entry's output; CloseEntry reads it as the
 // compressed size.
 base.Source.Reset();
 break;
 }
 if( entry.h() )
 {
 if( entry.z() )
 {
 if( encryptionInfo == null )
 {
 encryptionInfo = new EncryptionInfo();
 encryptionInfo.g( !entry.Ai() );
 }
 if( entry.AX() != null && entry.AX().Length > 0 )
 {
 encryptionInfo.j = entry.AX();
 encryptionInfo.g( true );
 }
 // Sink is replaced by an AesEncryptStream over the old sink; CloseEntry calls its FinishStream
 // and puts the returned sink back in Sink.
 Sink = new AesEncryptStream( Sink, entry.AB(), entry.AM(), encryptionInfo );
 Filter = null;
 }
 else
 {
 this.InitTraditionalEncryption( entry.AM(), entry.c(), entry.Ak(), entry.f() );
 // The encrypted 12-byte header precedes all entry data; CloseEntry adds its length to the size.
 Sink.WriteBytes( this.encryptionHeader, 0, this.encryptionHeader.Length );
 }
 }
 else
 {
 Filter = null;
 }
 }

      public void CloseEntry()
 {
 long size;
 AesEncryptStream aesStream;
 if( currentEntry == null )
 {
 throw new ExceptionFormatter( 199, "current entry is null" );
 }
 if( currentEntry.B() == 8 || currentEntry.B() == 98 || currentEntry.B() == 12 )
 {
 base.FinishStream();
 }
 // Compressing methods take the compressor's output position as size; others take entryBytes, the
 // count of bytes given to Write.
 size = currentEntry.B() == 8 || currentEntry.B() == 98 || currentEntry.B() == 12 ? base.Source.GetPosition() : entryBytes;
 // With a non-empty AM() and h(), the non-z path adds the 12 header bytes and passes the CRC only
 // when f() holds; the z path unwraps the AES sink, adds its written count and passes 0 to L.
 if( currentEntry.AM().Length > 0 && currentEntry.h() )
 {
 if( !currentEntry.z() )
 {
 if( currentEntry.f() )
 {
 currentEntry.L( crc.Pw() );
 }
 size += this.encryptionHeader.Length;
 }
 else
 {
 aesStream = (AesEncryptStream)Sink;
 Sink = aesStream.FinishStream();
 size += aesStream.GetWrittenCount();
 currentEntry.L( 0 );
 }
 }
 else
 {
 currentEntry.L( crc.Pw() );
 }
 currentEntry.I( entryBytes );
 currentEntry.B( size );
 archiveOffset = archiveOffset + size;
 // Example: a name encoding to 5 bytes, no extra data and no Zip64 block adds 30 + 5 = 35 header
 // bytes to the data size.
 archiveOffset = archiveOffset + (30 + EncodeName( currentEntry.A() ).Length + currentEntry.AN().Length + (currentEntry.g() ? 20 : 0));
 WriteDataDescriptor();
 entries.Add( currentEntry );
 currentEntry = null;
 }

      public void WriteDataDescriptor()
 {
 // TryRewindToMarker also saves the current position as the point RewindToEntryStart later returns
 // to.
 bool hasMarker = !currentEntry.f() && Sink.TryRewindToMarker( "descriptor" );
 long compressedSize = currentEntry.e();
 entryBytes = currentEntry.W();
 // Trailing descriptor: a 4-byte signature, the CRC, then both sizes as 8-byte values with zip64
 // or 4-byte ones without, so archiveOffset grows by 4+4+8+8 = 24 or by 16.
 if( currentEntry.f() || !hasMarker )
 {
 WriteInt32( 134695760 );
 WriteInt32( (int)currentEntry.c() );
 if( zip64 )
 {
 base.WriteInt64( compressedSize );
 base.WriteInt64( entryBytes );
 }
 else
 {
 WriteInt32( (int)compressedSize );
 WriteInt32( (int)entryBytes );
 }
 archiveOffset += 16;
 if( zip64 )
 {
 archiveOffset += 8;
 }
 Sink.Flush();
 currentEntry.ph( zip64 ? 24 : 16 );
 }
 else if( hasMarker )
 {
 WriteInt32( (int)currentEntry.c() );
 if( !currentEntry.g() )
 {
 WriteInt32( (int)compressedSize );
 WriteInt32( (int)entryBytes );
 }
 else
 {
 // With g(), both sizes are written as -1 and the real sizes go into the Zip64 block. The rewind
 // to the entry end comes first because TryRewindToMarker saves the current position as the return
 // point. This keeps that point at the entry end for the final RewindToEntryStart.
 WriteInt32( -1 );
 WriteInt32( -1 );
 Sink.RewindToEntryStart();
 Sink.TryRewindToMarker( "zip64header" );
 WriteInt16( 1 );
 WriteInt16( 16 );
 base.WriteInt64( entryBytes );
 base.WriteInt64( compressedSize );
 }
 Sink.RewindToEntryStart();
 }
 }

      public override void Write( byte[] buffer, int offset, int count )
 {
 int i;
 byte encrypted;
 if( currentEntry == null )
 {
 throw new ExceptionFormatter( 199, "current entry is null" );
 }
 // The CRC is taken over plain bytes unless AM() is non-empty and f() is false.
 if( currentEntry.AM().Length == 0 || currentEntry.f() )
 {
 crc.nn( buffer, offset, count );
 }
 if( currentEntry.B() == 0 )
 {
 if( currentEntry.AA() )
 {
 // Encryption happens in place, so the caller's buffer holds cipher text afterwards.
 for( i = offset; i < offset + count; i++ )
 {
 encrypted = (byte)(buffer[i] ^ Filter.W());
 Filter.y( buffer[i] );
 buffer[i] = encrypted;
 }
 }
 Sink.WriteBytes( buffer, offset, count );
 }
 else if( currentEntry.B() == 12 )
 {
 WriteChunked( buffer, offset, count );
 }
 else
 {
 base.Write( buffer, offset, count );
 }
 entryBytes += count;
 }

      private void WriteChunked( byte[] buffer, int offset, int count )
 {
 while( count > 0 )
 {
 // 2500 bytes are handed over as chunks of 1000, 1000 and 500.
 int chunk = count < 1000 ? count : 1000;
 base.Source.SetInput( buffer, offset, chunk );
 base.Source.Process( null, 0, 0 );
 offset += chunk;
 count -= chunk;
 }
 }

      /// <summary>
      /// Any exception from ApplyFilter is discarded and the call returns normally.
      /// </summary>
      public void WriteIgnoringErrors( byte[] buffer, int offset, int count )
 {
 try
 {
 ApplyFilter( buffer, count );
 }
 catch( Exception )
 {
 }
 }

      /// <summary>
      /// An empty encodingName uses Utf8Encoder.xM; any other goes to Fm, and its
      /// ExceptionFormatter becomes an IOException naming the encoding.
      /// </summary>
      private byte[] EncodeName( string name )
 {
 byte[] encoded;
 try
 {
 if( !encodingName.Equals( "" ) )
 {
 encoded = Utf8Encoder.Fm( name, encodingName );
 }
 else
 {
 encoded = Utf8Encoder.xM( name );
 }
 }
 catch( ExceptionFormatter )
 {
 throw new System.IO.IOException( "Invalid encoding " + encodingName + "." );
 }
 return encoded;
 }

      /// <summary>
      /// A value above MaxStoredOffset may be written as -1 only when both the entry's g() and the
      /// writer's zip64 flag are set.
      /// </summary>
      private void CheckZip64( IZipEntry entry )
 {
 if( ! entry.g() )
 {
 throw new System.IO.IOException( "Expected to be writing Zip64 format archive." );
 }
 if( !zip64 )
 {
 throw new System.IO.IOException( "Expected to be writing Zip64 format archive." );
 }
 }

      /// <summary>
      /// archiveOffset is not advanced while the directory is written, so archiveOffset +
      /// directorySize is where this record starts, and the locator stores that.
      /// </summary>
      public void WriteZip64EndRecord( int entryCount, int directorySize )
 {
 WriteInt32( 101075792 );
 base.WriteInt64( 44 );
 WriteInt16( 45 );
 WriteInt16( 45 );
 base.WriteInt64( 0 );
 base.WriteInt64( entryCount );
 base.WriteInt64( entryCount );
 base.WriteInt64( directorySize );
 base.WriteInt64( archiveOffset );
 WriteInt32( 117853008 );
 WriteInt32( 0 );
 base.WriteInt64( archiveOffset + directorySize );
 WriteInt32( 1 );
 }

      public override void FinishStream()
 {
 byte[] commentBytes;
 int directorySize, index;
 IZipEntry entry;
 int zip64ExtraLength, method;
 long compressedSize, uncompressedSize, headerOffset;
 byte[] nameBytes, extra, entryComment;
 int entryCount, offsetValue;
 if( entries == null )
 {
 return;
 }
 if( currentEntry != null )
 {
 CloseEntry();
 }
 commentBytes = EncodeName( this.comment );
 directorySize = 0;
 for( index = 0; index < entries.GetCount(); index++ )
 {
 entry = (IZipEntry)entries.GetItem( index );
 zip64ExtraLength = 0;
 method = entry.t();
 WriteInt32( 33639248 );
 WriteInt16( entry.Ac() );
 WriteInt16( entry.Ac() );
 WriteInt16( GetFlags( entry ) );
 WriteInt16( (short)method );
 WriteInt32( entry.Ak() );
 WriteInt32( (int)entry.c() );
 compressedSize = entry.e();
 // Each value above MaxStoredOffset is written as -1 and adds 8 bytes to the Zip64 block, plus 4
 // once any is present; both sizes too large give 8+8+4 = 20.
 if( compressedSize > ZipSizeLimits.MaxStoredOffset )
 {
 CheckZip64( entry );
 WriteInt32( -1 );
 zip64ExtraLength += 8;
 }
 else
 {
 WriteInt32( (int)compressedSize );
 }
 uncompressedSize = entry.W();
 if( uncompressedSize > ZipSizeLimits.MaxStoredOffset )
 {
 CheckZip64( entry );
 WriteInt32( -1 );
 zip64ExtraLength += 8;
 }
 else
 {
 WriteInt32( (int)uncompressedSize );
 }
 headerOffset = entry.AY();
 if( headerOffset > ZipSizeLimits.MaxStoredOffset )
 {
 CheckZip64( entry );
 zip64ExtraLength += 8;
 }
 if( zip64ExtraLength > 0 )
 {
 zip64ExtraLength += 4;
 }
 nameBytes = EncodeName( entry.A() );
 WriteInt16( nameBytes.Length );
 extra = entry.AN();
 WriteInt16( extra.Length + zip64ExtraLength );
 entryComment = EncodeName( entry.AD() );
 WriteInt16( entryComment.Length );
 WriteInt16( 0 );
 WriteInt16( entry.AS() ? 1 : 0 );
 // A name ending in "/" must carry attribute bit 16, or the directory write stops with an
 // IOException.
 if( entry.A().EndsWith( "/" ) && (entry.At() & 16) == 0 )
 {
 throw new System.IO.IOException( "Mismatch in directory attribute." );
 }
 WriteInt32( entry.At() );
 if( headerOffset > ZipSizeLimits.MaxStoredOffset )
 {
 WriteInt32( -1 );
 }
 else
 {
 WriteInt32( (int)headerOffset );
 }
 Sink.WriteBytes( nameBytes, 0, nameBytes.Length );
 if( zip64ExtraLength > 0 )
 {
 // The 8-byte values follow in uncompressed, compressed, offset order, not the order they were
 // checked above.
 WriteInt16( 1 );
 WriteInt16( zip64ExtraLength - 4 );
 if( uncompressedSize > ZipSizeLimits.MaxStoredOffset )
 {
 base.WriteInt64( uncompressedSize );
 }
 if( compressedSize > ZipSizeLimits.MaxStoredOffset )
 {
 base.WriteInt64( compressedSize );
 }
 if( headerOffset > ZipSizeLimits.MaxStoredOffset )
 {
 base.WriteInt64( headerOffset );
 }
 }
 Sink.WriteBytes( extra, 0, extra.Length );
 Sink.WriteBytes( entryComment, 0, entryComment.Length );
 // Each record is 46 fixed bytes plus name, Zip64 block, extra and comment lengths; the end
 // records need the total.
 directorySize = directorySize + (46 + nameBytes.Length + zip64ExtraLength + extra.Length + entryComment.Length);
 }
 if( zip64 )
 {
 WriteZip64EndRecord( entries.GetCount(), directorySize );
 }
 WriteInt32( 101010256 );
 WriteInt16( 0 );
 WriteInt16( 0 );
 // From 65534 entries on, both 16-bit counts are written as -1.
 entryCount = entries.GetCount() >= 65534 ? -1 : entries.GetCount();
 WriteInt16( (short)entryCount );
 WriteInt16( (short)entryCount );
 WriteInt32( directorySize );
 // An archiveOffset above MaxDataSize is written as -1.
 offsetValue = archiveOffset > ZipSizeLimits.MaxDataSize ? -1 : (int)archiveOffset;
 WriteInt32( offsetValue );
 WriteInt16( commentBytes.Length );
 Sink.WriteBytes( commentBytes, 0, commentBytes.Length );
 Sink.Flush();
 entries = null;
 }

      /// <summary>
      /// Sink.Close runs even when FinishStream throws.
      /// </summary>
      public override void Close()
 {
 try
 {
 this.FinishStream();
 }
 finally
 {
 this.Sink.Close();
 }
 }
   }
} // namespace SqlFunctions
#pragma warning restore 1591, 1592, 1570, 0108, 0162
