/*
 * Derives key bytes from a password and salt in PBKDF2 form using a 20-byte HMAC. GetBytes splits
 * the request into 20-byte blocks. DeriveBlock computes each block by chaining IterationCount HMAC
 * calls keyed with the password and XORing every result together.
 */
namespace SqlFunctions
{
    internal sealed class Pbkdf2DeriveBytes
    {
        internal byte[] Password = null;
        internal byte[] Salt = null;
        internal int IterationCount = 0;

        public Pbkdf2DeriveBytes()
        {
        }

        public Pbkdf2DeriveBytes(byte[] password, byte[] salt, int iterationCount)
        {
            Password = password;
            Salt = salt;
            IterationCount = iterationCount;
        }

        private byte[] ComputeHmac(byte[] key, byte[] data)
        {
            var hMac = new HmacAlgorithm(key);
            byte[] hashValue = hMac.ComputeHash(data);
            return hashValue;
        }

        private byte[] DeriveBlock(byte[] password, byte[] salt, int blockIndex)
        {
            var block = new byte[salt.Length + 4];
            HelperUtilities.CopyIfNonEmpty(salt, 0, block, 0, salt.Length);
            // The block index goes into the last of four bytes appended to the salt; the other
            // three stay zero.
            block[salt.Length + 3] = (byte)blockIndex;

            byte[] hash = block;
            var result = new byte[20];
            int iteration = 1;

            // With an IterationCount of 0 the loop never runs and the block is all zeros.
            while (iteration <= IterationCount)
            {
                hash = ComputeHmac(password, hash);

                for (int i = 0; i < hash.Length; i++)
                {
                    result[i] ^= hash[i];
                }


                iteration++;
            }

            byte[] derived = result;
            return derived;
        }

        public byte[] GetBytes(int count)
        {
            int hashLength = 20;
            // Example: a count of 50 gives 3 blocks, padding of 60 - 50 = 10 and a last length of
            // 10, so 20 + 20 + 10 bytes are copied.
            int blockCount = 1 + (count - 1) / hashLength;

            int padding = hashLength * blockCount - count;
            int lastLength = hashLength - padding;

            var result = new byte[count];

            for (int i = 0; i < blockCount; i++)
            {
                byte[] block = DeriveBlock(Password, Salt, i + 1);
                int length = hashLength;

                if (i + 1 == blockCount)
                    length = lastLength;

                HelperUtilities.CopyIfNonEmpty(block, 0, result, 20 * i, length);
            }

            byte[] derived = result;
            return derived;
        }
    }
}
