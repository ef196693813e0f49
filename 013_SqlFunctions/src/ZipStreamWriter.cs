/*
 * Forwards IWriter calls to a ZipEntryWriter built over a ZipSinkAdapter around an IRawSink.
 * Writes therefore go through unbuffered, and markers are always recorded, so entry headers can be
 * patched in place. The sink reports IsSeekable() as false.
 */
#pragma warning disable 1591, 1592, 1570, 0108, 0162
namespace SqlFunctions
{
   internal sealed class ZipStreamWriter : IWriter
   {
      private ZipEntryWriter writer;

      public void SetZip64Enabled( bool enabled )
 {
 this.writer.SetZip64Enabled(enabled);
 }

      public void SetArchiveOffset( long offset )
 {
 this.writer.SetArchiveOffset(offset);
 }

      public void SetCompressionLevel( int level )
 {
 this.writer.SetOption(level);
 }

      /// <summary>
      /// This reaches ZipSinkAdapter.SetKeepOpen while Sink is still that adapter; the flag decides
      /// whether Close calls the raw sink's p.
      /// </summary>
      public void SetKeepOpen( bool keepOpen )
 {
 this.writer.Sink.SetKeepOpen(keepOpen);
 }

      public ZipStreamWriter( IRawSink sink, CodecStreamBase codec, string encoding )
 {
 this.writer = new ZipEntryWriter( new ZipSinkAdapter( sink ), codec, encoding );
 }

      public void PutNextEntry( IZipEntry entry )
 {
 this.writer.PutNextEntry(entry);
 }

      public void CloseEntry()
 {
 this.writer.CloseEntry(); ;
 }

      public void WriteBlock( byte[] buffer, int offset, int count )
 {
 this.writer.Write( buffer, offset, count );
 }

      public void Write( int value )
 {
 byte[] single = new byte[1];
 single[0] = (byte)value;
 this.WriteBlock( single, 0, 1 );
 }

      public void Finish()
 {
 this.writer.FinishStream();
 }

      public void Close()
 {
 this.writer.Close();
 }

      public void SetComment( string comment )
 {
 this.writer.SetComment(comment);
 }

      /// <summary>
      /// ZipEntryWriter records a "restore" marker only while its Sink is a ZipSinkAdapter, which
      /// holds here outside an AES-encrypted entry.
      /// </summary>
      public void MarkRestorePoint()
 {
 this.writer.MarkRestorePoint();
 }
   }
} // namespace SqlFunctions
#pragma warning restore 1591, 1592, 1570, 0108, 0162
