/*
 * Holds a decoder's four-slot pending buffer and a shared table that maps the standard Base64
 * characters to their 6-bit values.
 */
namespace SqlFunctions
{
	internal sealed class Base64Decoder
	{
		sbyte[] pendingChars = (new sbyte[4]);

		int pendingCount = (int)0;

		private static sbyte[] DecodeTable;

		private static int TableLength;

		static Base64Decoder()
		{
			DecodeTable = new sbyte[128];
			TableLength = DecodeTable.Length;
			int index;
			for (index = (int)0; index < 123; index++)
			{
				DecodeTable[index] = -1;
			}
			for (index = (int)0; index < 26; index++)
			{
				DecodeTable['A' + index] = (sbyte)index;
				DecodeTable['a' + index] = (sbyte)(26 + index);
			}
			for (index = (int)0; index < 10; index++)
			{
				DecodeTable['0' + index] = (sbyte)(52 + index);
			}
			DecodeTable['+'] = 62;
			DecodeTable['/'] = 63;
			// '=' gets 99, outside 0 to 63, so padding stays distinct from data values and from
			// the -1 entries.
			DecodeTable['='] = 99;
		}
	}
}
