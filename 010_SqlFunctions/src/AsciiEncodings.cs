/*
 * Holds one static ASCII encoding and an empty public constructor.
 */
using System.Text;

namespace SqlFunctions
{
	internal class AsciiEncodings
	{
		private static readonly System.Text.Encoding encoding = System.Text.Encoding.ASCII;

		public AsciiEncodings()
		{
		}
	}
}
