/*
 * Exposes a ZipEntryWriter as a StreamWrapper and IWriter. The four-argument constructor builds
 * the writer over a ZipBufferedSink around the given stream and observer, and the remaining
 * members forward to it. Data from WriteBlock or Write reaches ZipEntryWriter.Write, which throws
 * unless PutNextEntry came first.
 */
#pragma warning disable 1591, 1592, 1570, 0108, 0162
namespace SqlFunctions
{
   internal sealed class ZipStreamAdapter : StreamWrapper , IWriter
   {
      protected internal ZipEntryWriter core = null ;

      /// <summary>
      /// core stays null here, so forwarding calls fail until core is assigned.
      /// </summary>
      public ZipStreamAdapter()
 {
 }

      public void SetArchiveOffset( long offset )
 {
 this.core.SetArchiveOffset(offset);
 }

      public ZipStreamAdapter( StreamWrapper stream, CodecStreamBase codec, string encoding, IRawWriteSink observer )
 {
 this.core = new ZipEntryWriter( new ZipBufferedSink( stream, observer ), codec, encoding ); ;
 }

      public void SetZip64Enabled( bool enabled )
 {
 this.core.SetZip64Enabled(enabled);
 }

      public void SetCompressionLevel( int level )
 {
 this.core.SetOption(level);
 }

      public void SetKeepOpen( bool keepOpen )
 {
 this.core.Sink.SetKeepOpen(keepOpen);
 }

      public void PutNextEntry( IZipEntry entry )
 {
 this.core.PutNextEntry(entry);
 }

      public void CloseEntry()
 {
 this.core.CloseEntry();
 }

      public override void WriteBlock( byte[] buffer, int offset, int count )
 {
 this.core.Write( buffer, offset, count );
 }

      public override void Write( int value )
 {
 // A single byte is wrapped in a one-element array so it takes the same path as block writes.
 byte[] single = new byte[1];
 single[0] = (byte)value;
 this.WriteBlock( single, 0, 1 );
 }

      public void Finish()
 {
 this.core.FinishStream();
 }

      public override void Close()
 {
 this.core.Close();
 }

      public void SetComment( string comment )
 {
 this.core.SetComment(comment);
 }
   }
} // namespace SqlFunctions
#pragma warning restore 1591, 1592, 1570, 0108, 0162
