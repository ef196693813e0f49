/*
 * Encodes text to bytes in chunks through one System.Text.Encoder, passing each filled run of the
 * byte buffer (4096 bytes by default) to an IBufferSink.
 */
namespace SqlFunctions
{
internal sealed class ChunkEncoder
{
  private IBufferSink sink;
  private System.Text.Encoder encoder;
  private byte[] bytes;
  private char[] chars;

  public ChunkEncoder(string encodingName, IBufferSink sink) 
    : this(0x1000, encodingName, sink)
  {
  }

  public ChunkEncoder(int bufferSize, string encodingName, IBufferSink sink) 
    : this(bufferSize, GetEncoding(encodingName), sink)
  {
  }

  public ChunkEncoder(int bufferSize, System.Text.Encoding encoding, IBufferSink sink) {
    this.bytes = new byte[bufferSize];
    this.encoder = encoding.GetEncoder();
    this.sink = sink;
    this.chars = new char[0x100];
  }

  public void WriteString(string text) {
    this.WriteChars(text.ToCharArray(), 0, text.Length);
  }

  public void WriteChars(char[] buffer, int offset, int length) {
    int count = length;
    bool flag = false;
    while (!flag)
    {
      int num2;
      int num3;
      // flush is false, so a trailing high surrogate stays in the encoder until the next call; the
      // loop repeats until Convert reports completion, one buffer-sized run per pass.
      this.encoder.Convert(buffer, offset, count, this.bytes, 0, this.bytes.Length, false, out num2, out num3, out flag);
      offset += num2;
      count -= num2;
      this.Emit(num3);
    }
  }

  public void Reset() {
    this.encoder.Reset();
  }

  /// <summary>
  /// Flush only calls Reset, which clears carried encoder state without writing any of it to the
  /// sink.
  /// </summary>
  public void Flush() {
    this.Reset();
  }

  private void Emit(int count) {
    if ((this.sink != null) && (count > 0))
    {
      this.sink.Write(this.bytes, 0, count);
    }
  }

  private static System.Text.Encoding GetEncoding(string encodingName) {
    System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(StringUtil.qb(encodingName));
    return encoding;
  }
}
}
