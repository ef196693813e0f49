/*
 * Static XXTEA routines that read a whole block as n big-endian 32-bit words, where n is the block
 * length / 4, and rewrite it in place. The round count is 6 + 52 / n, so an 8-byte block gets 32
 * rounds and a 16-byte block 19. Bytes past a multiple of four are left untouched, and a block
 * shorter than four bytes makes n zero, so the division throws.
 */
namespace SqlFunctions
{
	/// <summary>
	/// Summary description for XXTEACryptoAlgorithm.
	/// </summary>
	internal sealed class XxteaEngine : XxteaAlgorithm
	{
		private static uint ReadUInt32(byte[] buffer, int offset) 
		{
			uint o = (uint)(
				(buffer[offset]<<24) & 0xFF000000 | 
				(buffer[offset + 1]<<16) & 0xFF0000 | 
				(buffer[offset + 2]<<8) & 0xFF00 | 
				(buffer[offset + 3]) & 0xFF);
            return o;
        }

		private static void WriteUInt32(uint value, byte[] buffer, int offset) 
		{
			buffer[offset] = (byte) (value >> 24);
			buffer[offset+1] = (byte) (value >> 16);
			buffer[offset+2] = (byte) (value >> 8);
			buffer[offset+3] = (byte) (value);
		}

		internal static void LoadKey(byte[] rgbKey, uint[] key) 
		{
			int i = 0;
			
			while(i < 4)
			{	
				key[i] = ReadUInt32(rgbKey, i*4);
				i++;
			}
		}

		internal static void EncryptBlock(byte[] block, uint[] key) 
		{
			int n = block.Length>>2;
			int rounds = 6 + 52 / n;
			uint DELTA = 0x9E3779b9;
			uint sum = 0;
			uint[] tmp = new uint[n];

			int i = 0;
			while(i < tmp.Length)
			{	
				tmp[i] = ReadUInt32(block, i*4);
				i++;
			}
			uint e, z, p;
			z = 0;
			p = tmp[n - 1];

			while (rounds-- > 0)
			{
				sum += DELTA;
				e = (sum >> 2) & 3;
				for (i = 0; i < n-1; i++) 
				{
					z = tmp[i+1];
					tmp[i] += ((p>>5^z<<2) + (z>>3^p<<4)) ^ ((sum^z) + (key[(i&3)^e]^p));
					p = tmp[i];
				}
				z = tmp[0];
				// After the loop i equals n - 1, so the last word uses key index ((n - 1) & 3) ^
				// e, continuing the inner loop's pattern.
				tmp[n - 1] += ((p>>5^z<<2) + (z>>3^p<<4)) ^ ((sum^z) + (key[(i&3)^e]^p));
				p = tmp[n - 1];
			}

			i = 0;
			while(i < n)
			{	
				WriteUInt32(tmp[i], block, i*4);
				i++;
			}
		}
		internal static void DecryptBlock(byte[] block, uint[] key) 
		{

			int n = block.Length>>2;
			int rounds = 6 + 52 / n;
			uint DELTA =  0x9E3779b9;
			uint sum = (uint)rounds * DELTA;
			uint[] temp = new uint[n];

			int i = 0;
			while(i < temp.Length)
			{	
				temp[i] = ReadUInt32(block, i*4);
				i++;
			}
			uint q, y, z;
			y = temp[0];
			// sum steps down by DELTA from rounds × DELTA. Because DELTA is odd, sum reaches zero
			// exactly after rounds steps.
			while(sum != 0) 
			{
				q = (sum >> 2) & 3;
				for (i = n - 1; i > 0; i--) 
				{
					z = temp[i-1];
					temp[i] -= ((z>>5 ^ y<<2) + (y>>3 ^ z<<4)) ^ ((sum^y) + (key[(i & 3) ^ q] ^ z));
					y = temp[i];
				}
				z = temp[n - 1];
				// i is 0 after the descending loop, so the first word uses key index q.
				temp[0] -= ((z>>5 ^ y<<2) + (y>>3 ^ z<<4)) ^ ((sum^y) + (key[(i&3)^q]^z));
				y = temp[0];
				sum -= DELTA;
			}
			i = 0;
			while(i < n)
			{	
				WriteUInt32(temp[i], block, i*4);
				i++;
			}
		}
	}
}
