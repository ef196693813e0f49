/*
 * Decrypting XTEA transform on 8-byte blocks. The constructor loads the key as four big-endian
 * words and keeps the round count and variant, and ProcessBlock transforms the current block in
 * place through XteaEngine.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// Summary description for XTEADecryptTransform.
	/// </summary>
	internal sealed class XteaDecryptor : CipherDecryptorBase
	{
		uint[]       key = new uint[4];
		int          rounds = 32;        
		int          variant = 0;

        internal XteaDecryptor(byte[] rgbKey, byte[] rgbIV, System.Security.Cryptography.CipherMode ModeValue, System.Security.Cryptography.PaddingMode PaddingValue, int iXteaCycles, int iXteaStart) 
            : base(rgbIV, 8, 8, ModeValue, PaddingValue)
        {
			XteaEngine.LoadKey(rgbKey, key);
            rounds = iXteaCycles;
            variant = iXteaStart;

            bsc            = true;
			T = true;
		}
		protected override void ProcessBlock()
		{
            // CFB and OFB decrypt by running the block cipher forward, so those modes call
            // EncryptBlock here.
            if (bsh == CipherMode.CFB || bsh == CipherMode.OFB)
            {
                XteaEngine.EncryptBlock(bsf, key, rounds, variant);
            }
            else
            {
                XteaEngine.DecryptBlock(bsf, key, rounds, variant);
            }
        }
	}
}
