/*
 * Decrypting XXTEA transform whose block length equals the IV length. The constructor loads the
 * 16-byte key, and ProcessBlock transforms the current block in place, using the forward cipher
 * for CFB and OFB as those modes require.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// Summary description for XXTEADecryptTransform.
	/// </summary>
	internal sealed class XxteaDecryptor : CipherDecryptorBase
	{
		uint[]       key  = new uint[4];

        internal XxteaDecryptor(byte[] rgbKey, byte[] rgbIV, System.Security.Cryptography.CipherMode ModeValue, System.Security.Cryptography.PaddingMode PaddingValue) 
            : base(rgbIV, rgbIV.Length, rgbIV.Length, ModeValue, PaddingValue)
        {
			XxteaEngine.LoadKey(rgbKey, key);

			bsc            = true;
			T = true;
		}
		protected override void ProcessBlock()
		{
            if (bsh == CipherMode.CFB || bsh == CipherMode.OFB)
            {
                XxteaEngine.EncryptBlock(bsf, key);
            }
            else
            {
                XxteaEngine.DecryptBlock(bsf, key);
            }
        }
	}
}
