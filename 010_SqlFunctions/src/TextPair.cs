/*
 * Holds two text buffers and reads each one back as a string; Clone returns a memberwise copy.
 */
namespace SqlFunctions
{
  internal sealed class TextPair : System.ICloneable
  {
    private ByteBuffer4 first = new ByteBuffer4();
    private ByteBuffer4 second = new ByteBuffer4();

    public TextPair()
    {
    }

    public string FirstText()
    {
      return this.first.GetString();
    }

    public string SecondText()
    {
      return this.second.GetString();
    }

    public object Clone()
    {
      return MemberwiseClone();
    }
  }
}
