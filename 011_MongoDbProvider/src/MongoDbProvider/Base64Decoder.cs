using System.Net.Cache;
using System.Security.Cryptography;

namespace MongoDbProvider
{
    /// <summary>
    /// Provides a fast base 64 decoding routine based on a lookup table.
    /// </summary>
    internal sealed class Base64Decoder
    {
		#region Properties and Fields
		/// <summary>
		/// Only 7-bit ASCII has entries. Any byte of 128 or above fails the length check in Decode
		/// and is skipped.
		/// </summary>
		private static sbyte[] DecodeTable; // lookup table for decoding
		private static int DecodeTableLength; // length of decoding table

		// sets up tables for fast Base64 decoding.
		static Base64Decoder()
		{
			// -1 marks a character outside the alphabet, and 99 marks the '=' pad.
			DecodeTable = new sbyte[128];
			DecodeTableLength = DecodeTable.Length;

			int i = 0;
			DecodeTable[i++]=-1; // ASCII 0
			DecodeTable[i++]=-1; // ASCII 1
			DecodeTable[i++]=-1; // ASCII 2
			DecodeTable[i++]=-1; // ASCII 3
			DecodeTable[i++]=-1; // ASCII 4
			DecodeTable[i++]=-1; // ASCII 5
			DecodeTable[i++]=-1; // ASCII 6
			DecodeTable[i++]=-1; // ASCII 7
			DecodeTable[i++]=-1; // ASCII 8
			DecodeTable[i++]=-1; // ASCII 9
			DecodeTable[i++]=-1; // ASCII 10
			DecodeTable[i++]=-1; // ASCII 11
			DecodeTable[i++]=-1; // ASCII 12
			DecodeTable[i++]=-1; // ASCII 13
			DecodeTable[i++]=-1; // ASCII 14
			DecodeTable[i++]=-1; // ASCII 15
			DecodeTable[i++]=-1; // ASCII 16
			DecodeTable[i++]=-1; // ASCII 17
			DecodeTable[i++]=-1; // ASCII 18
			DecodeTable[i++]=-1; // ASCII 19
			DecodeTable[i++]=-1; // ASCII 20
			DecodeTable[i++]=-1; // ASCII 21
			DecodeTable[i++]=-1; // ASCII 22
			DecodeTable[i++]=-1; // ASCII 23
			DecodeTable[i++]=-1; // ASCII 24
			DecodeTable[i++]=-1; // ASCII 25
			DecodeTable[i++]=-1; // ASCII 26
			DecodeTable[i++]=-1; // ASCII 27
			DecodeTable[i++]=-1; // ASCII 28
			DecodeTable[i++]=-1; // ASCII 29
			DecodeTable[i++]=-1; // ASCII 30
			DecodeTable[i++]=-1; // ASCII 31
			DecodeTable[i++]=-1; // ASCII 32
			DecodeTable[i++]=-1; // ASCII 33 '!'
			DecodeTable[i++]=-1; // ASCII 34 '"'
			DecodeTable[i++]=-1; // ASCII 35 '#'
			DecodeTable[i++]=-1; // ASCII 36 '$'
			DecodeTable[i++]=-1; // ASCII 37 '%'
			DecodeTable[i++]=-1; // ASCII 38 '&'
			DecodeTable[i++]=-1; // ASCII 39 '''
			DecodeTable[i++]=-1; // ASCII 40 '('
			DecodeTable[i++]=-1; // ASCII 41 ')'
			DecodeTable[i++]=-1; // ASCII 42 '*'
			DecodeTable[i++]=62; // ASCII 43 '+'
			DecodeTable[i++]=-1; // ASCII 44 ','
			DecodeTable[i++]=-1; // ASCII 45 '-'
			DecodeTable[i++]=-1; // ASCII 46 '.'
			DecodeTable[i++]=63; // ASCII 47 '/'
			DecodeTable[i++]=52; // ASCII 48 '0'
			DecodeTable[i++]=53; // ASCII 49 '1'
			DecodeTable[i++]=54; // ASCII 50 '2'
			DecodeTable[i++]=55; // ASCII 51 '3'
			DecodeTable[i++]=56; // ASCII 52 '4'
			DecodeTable[i++]=57; // ASCII 53 '5'
			DecodeTable[i++]=58; // ASCII 54 '6'
			DecodeTable[i++]=59; // ASCII 55 '7'
			DecodeTable[i++]=60; // ASCII 56 '8'
			DecodeTable[i++]=61; // ASCII 57 '9'
			DecodeTable[i++]=-1; // ASCII 58 ':'
			DecodeTable[i++]=-1; // ASCII 59 ';'
			DecodeTable[i++]=-1; // ASCII 60 '<'
			// 99 lies outside the 0 to 63 data range, so Decode can tell padding apart from a real
			// sextet.
			DecodeTable[i++]=99; // ASCII 61 '='
			DecodeTable[i++]=-1; // ASCII 62 '>'
			DecodeTable[i++]=-1; // ASCII 63 '?'
			DecodeTable[i++]=-1; // ASCII 64 '@'
			DecodeTable[i++]= 0; // ASCII 65 'A'
			DecodeTable[i++]= 1; // ASCII 66 'B'
			DecodeTable[i++]= 2; // ASCII 67 'C'
			DecodeTable[i++]= 3; // ASCII 68 'D'
			DecodeTable[i++]= 4; // ASCII 69 'E'
			DecodeTable[i++]= 5; // ASCII 70 'F'
			DecodeTable[i++]= 6; // ASCII 71 'G'
			DecodeTable[i++]= 7; // ASCII 72 'H'
			DecodeTable[i++]= 8; // ASCII 73 'I'
			DecodeTable[i++]= 9; // ASCII 74 'J'
			DecodeTable[i++]=10; // ASCII 75 'K'
			DecodeTable[i++]=11; // ASCII 76 'L'
			DecodeTable[i++]=12; // ASCII 77 'M'
			DecodeTable[i++]=13; // ASCII 78 'N'
			DecodeTable[i++]=14; // ASCII 79 'O'
			DecodeTable[i++]=15; // ASCII 80 'P'
			DecodeTable[i++]=16; // ASCII 81 'Q'
			DecodeTable[i++]=17; // ASCII 82 'R'
			DecodeTable[i++]=18; // ASCII 83 'S'
			DecodeTable[i++]=19; // ASCII 84 'T'
			DecodeTable[i++]=20; // ASCII 85 'U'
			DecodeTable[i++]=21; // ASCII 86 'V'
			DecodeTable[i++]=22; // ASCII 87 'W'
			DecodeTable[i++]=23; // ASCII 88 'X'
			DecodeTable[i++]=24; // ASCII 89 'Y'
			DecodeTable[i++]=25; // ASCII 90 'Z'
			DecodeTable[i++]=-1; // ASCII 91 '['
			DecodeTable[i++]=-1; // ASCII 92 '\'
			DecodeTable[i++]=-1; // ASCII 93 ']'
			DecodeTable[i++]=-1; // ASCII 94 '^'
			DecodeTable[i++]=-1; // ASCII 95 '_'
			DecodeTable[i++]=-1; // ASCII 96 '`'
			DecodeTable[i++]=26; // ASCII 97 'a'
			DecodeTable[i++]=27; // ASCII 98 'b'
			DecodeTable[i++]=28; // ASCII 99 'c'
			DecodeTable[i++]=29; // ASCII 100 'd'
			DecodeTable[i++]=30; // ASCII 101 'e'
			DecodeTable[i++]=31; // ASCII 102 'f'
			DecodeTable[i++]=32; // ASCII 103 'g'
			DecodeTable[i++]=33; // ASCII 104 'h'
			DecodeTable[i++]=34; // ASCII 105 'i'
			DecodeTable[i++]=35; // ASCII 106 'j'
			DecodeTable[i++]=36; // ASCII 107 'k'
			DecodeTable[i++]=37; // ASCII 108 'l'
			DecodeTable[i++]=38; // ASCII 109 'm'
			DecodeTable[i++]=39; // ASCII 110 'n'
			DecodeTable[i++]=40; // ASCII 111 'o'
			DecodeTable[i++]=41; // ASCII 112 'p'
			DecodeTable[i++]=42; // ASCII 113 'q'
			DecodeTable[i++]=43; // ASCII 114 'r'
			DecodeTable[i++]=44; // ASCII 115 's'
			DecodeTable[i++]=45; // ASCII 116 't'
			DecodeTable[i++]=46; // ASCII 117 'u'
			DecodeTable[i++]=47; // ASCII 118 'v'
			DecodeTable[i++]=48; // ASCII 119 'w'
			DecodeTable[i++]=49; // ASCII 120 'x'
			DecodeTable[i++]=50; // ASCII 121 'y'
			DecodeTable[i++]=51; // ASCII 122 'z'
		}
		#endregion

        /// <summary>
        /// quad and quadCount persist between calls, so a group of four split across two Decode
        /// calls is finished by the second call. One instance must therefore decode only one
        /// stream.
        /// </summary>
        private sbyte[] quad = new sbyte[4];
        private int quadCount = 0;

        public Base64Decoder()
		{
		}


        /// <summary>
        /// Decodes a byte[] containing
        /// characters in the Base64 alphabet.
		/// This has been optimized for performance.
        /// </summary>
        /// <param name="data">A byte array containing Base64 character data</param>
        /// <param name="offset">The offset of the first character to decode.</param>
        /// <param name="length">The number of characters to decode.</param>
        /// <returns>The decoded bytes.</returns>
        public byte[] Decode(byte[] data, int offset, int length)
        {
			// decodes the characters from offset to offset + length;
			// an incomplete group of four is kept for the next call

			int end=length+offset;
			ByteArrayUtil output = new ByteArrayUtil();

			for (int g=offset; g<end; g++)
			{
				// Whitespace, line breaks and any other byte outside the alphabet are dropped here
				// without error and do not count toward the group of four.
				if((int)data[g]<DecodeTableLength && DecodeTable[(int)data[g]]> -1)
				{
					quad[quadCount++]=DecodeTable[(int)data[g]];
				}
				if (quadCount < 4) { continue; }

				int h; // for switch to determine last of 3, 2, 1 or 0 chars

				// A pad in the last slot means fewer than three bytes: "xx==" yields one byte,
				// "xxx=" two, and no pad yields three.
				if(quad[3]==99)
				{
					if(quad[2]==99)
					{
						h = 1;
					}
					else
					{
						h = 2;
					}
				}
				else
				{
					h = 3;
				}

				int p = h;
				switch (p)
				{
					case 1:
						output.B((byte)((byte)((( quad[0]) << 2 & 0xff) | ((byte)( quad[1]) >> 4)))); break;
					// For "TWE=" the values are 19, 22, 4, 99. The first byte is 19<<2 | 22>>4 =
					// 76|1 = 77, and the second is (22<<4 & 0xff) | 4>>2 = 96|1 = 97.
					case 2:
						output.B((byte)((byte)((( quad[0]) << 2 & 0xff) | ((byte)( quad[1]) >> 4))));
						output.B((byte)((byte)((( quad[1]) << 4 & 0xff) | ((byte)((byte)quad[2]) >> 2))));
						break;
					case 3:
						// The & 0xff masks drop bits shifted past the byte, and the high bits of
						// the next sextet fill the rest.
						output.B((byte)((byte)((quad[0] << 2 & 0xff) | ( quad[1] >> 4))));
						output.B((byte)((byte)((quad[1] << 4 & 0xff) | ( quad[2] >> 2))));
						output.B((byte)((byte)((quad[2] << 6 & 0xff) | quad[3])));
						break;
				}
				// The reset happens only after a full group, so a trailing partial group stays in
				// quad for the next call.
				quadCount=0;
			}
			
			return output.x();
        }
    }
}
