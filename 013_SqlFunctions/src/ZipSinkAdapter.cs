/*
 * Adapts an IRawSink to IZipSink by passing writes straight through, with no buffering, so Flush
 * has nothing to do. Markers pair a name with the value of rawSink.y() and are searched newest
 * first. TryRewindToMarker saves that value in entryStart before seeking, and RewindToEntryStart
 * seeks back to it.
 */
#pragma warning disable 1591, 1592, 1570, 0108, 0162
namespace SqlFunctions
{
   internal sealed class ZipSinkAdapter : IZipSink
   {
      private IRawSink rawSink;

      public void SetKeepOpen( bool keepOpen )
 {
 ownsSink = keepOpen ;
 }

      private bool ownsSink = false;

      internal long entryStart = 0L;

      internal ObjectList names = new ObjectList();

      internal ObjectList positions = new ObjectList();

      public ZipSinkAdapter( IRawSink sink )
 {
 rawSink = sink ; ;
 }

      public void WriteBytes( byte[] buffer, int offset, int count )
 {
 this.rawSink.y( buffer, offset, count );
 }

      public void WriteByte( int value )
 {
 this.rawSink.e( value );
 }

      public void Flush()
 {
 }

      public void Close()
 {
 try
 {
 // f receives the value of rawSink.y(); p is called only when SetKeepOpen stored true, even if f
 // throws.
 this.rawSink.f( rawSink.y() );
 }
 finally
 {
 if( ownsSink )
 {
 this.rawSink.p();
 }
 }
 }

      public void RecordMarker( string name )
 {
 this.names.Add( name );
 this.positions.Add( rawSink.y() );
 }

      public bool TryRewindToMarker( string name )
 {
 this.entryStart = rawSink.y();
 // Searching from the end means the latest marker with a given name wins over earlier ones.
 int index = this.names.GetCount() - 1;
 while( index >= 0 )
 {
 if( (string)this.names.GetItem( index ) == name )
 {
 this.rawSink.A( (long)this.positions.GetItem( index ) );
 return true ;

 }
 index--;
 }
 return false ;
 }

      public void RewindToEntryStart()
 {
 this.rawSink.A( entryStart );
 }

      /// <summary>
      /// Always false, so for this sink GetFlags sets bit 3 only for an entry that always writes a
      /// trailing descriptor.
      /// </summary>
      public bool IsSeekable()
 {
 bool result = false ;
 return result ;
 }
   }
} // namespace SqlFunctions
#pragma warning restore 1591, 1592, 1570, 0108, 0162
