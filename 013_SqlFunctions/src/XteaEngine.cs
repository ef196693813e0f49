/*
 * Static XTEA routines on one 8-byte block read as two big-endian 32-bit words. LoadKey fills four
 * key words, and EncryptBlock and DecryptBlock rewrite the block in place. Variant 0 and all other
 * values use round functions that group the shift, XOR and add differently, so both sides must
 * agree on variant and round count.
 */
namespace SqlFunctions
{
	/// <summary>
	/// Summary description for XTEACryptoAlgorithm.
	/// </summary>
	internal sealed class XteaEngine : XteaAlgorithm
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

		/// <summary>
		/// Needs at least 16 key bytes, and the key array must already hold four slots.
		/// </summary>
		internal static void LoadKey(byte[] rgbKey, uint[] key) 
		{
			int i = 0;
			
			while(i<4)
			{	
				key[i] = ReadUInt32(rgbKey, i*4);
				i++;
			}
		}

		internal static void EncryptBlock(byte[] block, uint[] key, int rounds, int variant) 
		{
			uint delta = 0x9E3779b9;
			uint sum = 0;
			uint v0 = ReadUInt32(block, 0);		
			uint v1 = ReadUInt32(block, 4);	

			int r;
			if (variant == 0)
			{
				for(r = 0; r < rounds; r++)
				{
					// sum is read before the increment for v0 and after it for v1; DecryptBlock
					// undoes these steps in reverse order.
					v0 += (v1 << 4) ^ ((v1 >> 5) + v1) ^ (sum + key[sum & 3]);
					sum += delta;
					v1 += (v0 << 4) ^ ((v0 >> 5) + v0) ^ (sum + key[sum >> 11 & 3]);
				}
			}
			else
			{
                for (r = 0; r < rounds; r++)
                {
                    v0 += ((v1 << 4 ^ v1 >> 5) + v1) ^ (sum + key[sum & 3]);
                    sum += delta;
                    v1 += ((v0 << 4 ^ v0 >> 5) + v0) ^ (sum + key[sum >> 11 & 3]);
                }
			}
			WriteUInt32(v0, block, 0);
			WriteUInt32(v1, block, 4);			
		}
        internal static void DecryptBlock(byte[] block, uint[] key, int rounds, int variant) 
        {
            uint delta = 0x9E3779b9;
            // Starts from the sum that encryption ends with, delta × rounds in 32 bits. The
            // constant is that value for 32 rounds; the 64 rounds used by XteaAlgorithm give
            // 0x8DDE6E40.
            uint sum = rounds == 32 ? 0xc6ef3720 : unchecked(delta * (uint)rounds);
            uint v0 = ReadUInt32(block, 0);
            uint v1 = ReadUInt32(block, 4);

            int r;
            if (variant == 0)
            {
                for(r = 0; r < rounds; r++)
                {
                    v1 -= (v0 << 4) ^ ((v0 >> 5) + v0) ^ (sum + key[sum >> 11 & 3]);
                    sum -= delta;
                    v0 -= (v1 << 4) ^ ((v1 >> 5) + v1) ^ (sum + key[sum & 3]);
                }
            }
            else
            {
                for (r = 0; r < rounds; r++)
                {
                    v1 -= ((v0 << 4 ^ v0 >> 5) + v0) ^ (sum + key[sum >> 11 & 3]);
                    sum -= delta;
                    v0 -= ((v1 << 4 ^ v1 >> 5) + v1) ^ (sum + key[sum & 3]);
                }
            }
            WriteUInt32(v0, block, 0);
            WriteUInt32(v1, block, 4);
        }
    }
}
