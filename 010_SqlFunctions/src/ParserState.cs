/*
 * Tracks one flag, an active switch, a long counter and eight text buffers, all set back to their
 * start values by Reset.
 */
namespace SqlFunctions
{
  internal sealed class ParserState : System.ICloneable
  {
    private bool flag = false;
    private ByteBuffer4 buffer1 = new ByteBuffer4();
    private ByteBuffer4 buffer2 = new ByteBuffer4();
    private ByteBuffer4 buffer3 = new ByteBuffer4();
    private ByteBuffer4 buffer4 = new ByteBuffer4();
    private ByteBuffer4 buffer5 = new ByteBuffer4();
    private ByteBuffer4 buffer6 = new ByteBuffer4();
    private ByteBuffer4 buffer7 = new ByteBuffer4();
    private bool active = true;
    private long count = 0L;
    private ByteBuffer4 buffer8 = new ByteBuffer4();

    /// <summary>
    /// Running Reset here gives a new object the same state as one that was reset later.
    /// </summary>
    public ParserState()
    {
      Reset();
    }

    /// <summary>
    /// Afterwards flag is false, active is true, count is 0 and all eight buffers are cleared.
    /// </summary>
    public void Reset()
    {
      this.flag = false;
      this.active = true;
      this.count = 0L;
      this.buffer1.Clear();
      this.buffer2.Clear();
      this.buffer3.Clear();
      this.buffer4.Clear();
      this.buffer5.Clear();
      this.buffer6.Clear();
      this.buffer7.Clear();
      this.buffer8.Clear();
    }

    public object Clone()
    {
      return MemberwiseClone();
    }
  }
}
