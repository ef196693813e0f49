/*
 * Encrypting XTEA transform on 8-byte blocks. The constructor loads the key and round settings,
 * and ProcessBlock runs XteaEngine.EncryptBlock on the current block in place in every mode.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// Modified TEA Encryption transform
	/// </summary>
	internal sealed class XteaEncryptor : CipherEncryptorBase
	{
		uint[]       key = new uint[4];
		int          rounds = 32;        
		int          variant = 0;

        internal XteaEncryptor(byte[] rgbKey, byte[] rgbIV, System.Security.Cryptography.CipherMode ModeValue, System.Security.Cryptography.PaddingMode PaddingValue, int iXteaCycles, int iXteaStart) 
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
			XteaEngine.EncryptBlock(bsf, key, rounds, variant);
		}
	}
}
