/*
 * Buffers single bytes in a 1000-byte array and forwards them, along with block writes, to an
 * optional wrapped stream and an optional observer sink; pending bytes are always drained before a
 * block write so byte order is kept. Named markers are recorded only when there is a stream whose
 * base stream can seek and there is no observer. With markers, a writer can seek back, overwrite
 * placeholder bytes, then return. TryRewindToMarker saves the current position in startPosition
 * and RewindToEntryStart seeks back to it, so they are called in that order.
 */
#pragma warning disable 1591, 1592, 1570, 0108, 0162
namespace SqlFunctions
{
   internal sealed class ZipBufferedSink : IZipSink
   {
      private StreamWrapper stream;

      public void SetKeepOpen( bool keepOpen )
 {
 closeStream=keepOpen;
 }

      internal ObjectList names = new ObjectList();

      internal ObjectList positions = new ObjectList();

      internal long startPosition = 0L;

      /// <summary>
      /// Pending bytes from WriteByte sit in buffer[0..bufferLength) until the buffer fills or
      /// WriteBytes, Flush, Close or a marker call drains them.
      /// </summary>
      internal byte[] buffer = new byte[1000];

      internal int bufferLength = 0;

      private bool closeStream = false;

      public ZipBufferedSink( StreamWrapper target, IRawWriteSink sink )
 {
 stream = target;
 observer = sink;
 }

      private IRawWriteSink observer;

      public void WriteBytes( byte[] data, int offset, int count )
 {
 // Pending single bytes must go out before the new block, or they would land after data written
 // later.
 if( bufferLength != 0 )
 {
 if( stream != null )
 {
 stream.WriteBlock( buffer, 0, this.bufferLength );
 }
 if( observer != null )
 {
 observer.WriteIgnoringErrors( buffer, 0, this.bufferLength );
 }
 bufferLength = 0;
 }
 if( count != 0 ) 
 {
 if( stream != null )
 {
 stream.WriteBlock( data, offset, count );
 }
 if( observer != null )
 {
 observer.WriteIgnoringErrors( data, offset, count );
 }
 }

 }

      public void WriteByte( int value )
 {
 // A full buffer is sent first, so the 1001st byte starts again at index 0.
 if( this.bufferLength == buffer.Length )
 {
 if( stream != null )
 {
 stream.WriteBlock( buffer, 0, buffer.Length );
 }
 if( observer != null )
 {
 observer.WriteIgnoringErrors( buffer, 0, buffer.Length );
 }
 bufferLength = 0;
 }
 buffer[ bufferLength++ ] = (byte)value;
 }

      public void Flush()
 {
 WriteBytes( null, 0, 0 );
 if( stream != null )
 {
 stream.Flush();
 }
 }

      public void Close()
 {
 WriteBytes( null, 0, 0 );
 if( stream != null && closeStream )
 {
 stream.Close();
 }
 }

      public void RecordMarker( string name )
 {
 if( stream == null || observer != null || !stream.BaseStream.CanSeek )
 {
 return;
 }
 // A zero-length WriteBytes only drains the buffer, so the position read next counts every byte
 // written so far.
 WriteBytes( null, 0, 0 );
 names.Add( name );
 positions.Add( stream.BaseStream.Position );
 }

      public bool TryRewindToMarker( string name )
 {
 // Returning false here makes ZipEntryWriter.WriteDataDescriptor append a trailing descriptor
 // instead of patching the header.
 if( observer != null || stream == null || !stream.BaseStream.CanSeek )
 {
 return false ;
 }
 WriteBytes( null, 0, 0 );
 startPosition = stream.BaseStream.Position;
 int index = names.GetCount() - 1;
 while( index >= 0 )
 {
 if( (string)names.GetItem( index ) == name )
 {
 stream.BaseStream.Seek( (long)positions.GetItem( index ), System.IO.SeekOrigin.Begin );
 return true ;
 }
 index--;
 }
 return false ;
 }

      public void RewindToEntryStart()
 {
 if( observer != null || stream == null || !stream.BaseStream.CanSeek )
 {
 return;
 }
 WriteBytes( null, 0, 0 );
 stream.BaseStream.Seek( startPosition, System.IO.SeekOrigin.Begin );
 }

      public bool IsSeekable()
 {
 if( observer != null || stream == null || !stream.BaseStream.CanSeek )
 {
 return true ;
 }
 return false ;
 }
   }
} // namespace SqlFunctions
#pragma warning restore 1591, 1592, 1570, 0108, 0162
