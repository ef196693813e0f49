/*
 * Keeps one static ASCII encoding instance shared by every instance of the class.
 */
using System.Text;

namespace SqlFunctions
{
  internal class AsciiText
  {
    private static readonly Encoding encoding = Encoding.ASCII;
  }
}
