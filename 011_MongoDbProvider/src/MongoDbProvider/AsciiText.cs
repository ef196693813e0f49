/*
 * Keeps one private static ASCII encoding and an empty constructor.
 */
using System.Text;
namespace MongoDbProvider
{
	internal class AsciiText
	{
		private static readonly Encoding asciiEncoding = Encoding.ASCII;
		public AsciiText()
		{
		}
	}
}
