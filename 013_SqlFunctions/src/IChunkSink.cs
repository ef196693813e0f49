/*
 * One method that writes a byte array range given by offset and count.
 */
namespace SqlFunctions {
  internal interface IChunkSink {
    void WriteChunk(byte[] buffer, int offset, int count);
  }
}
