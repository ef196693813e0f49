/*
 * Holds four text buffers, each created empty when the object is built, and Clone returns a
 * memberwise copy.
 */
namespace SqlFunctions
{
  internal sealed class ComparisonKeys : System.ICloneable
  {
    private ByteBuffer4 first = new ByteBuffer4();
    private ByteBuffer4 second = new ByteBuffer4();
    private ByteBuffer4 third = new ByteBuffer4();
    private ByteBuffer4 fourth = new ByteBuffer4();

    public ComparisonKeys()
    {
    }

    public object Clone()
    {
      return MemberwiseClone();
    }
  }
}
