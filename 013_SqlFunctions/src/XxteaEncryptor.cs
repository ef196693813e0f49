/*
 * Encrypting XXTEA transform whose block length equals the IV length; ProcessBlock encrypts the
 * current block in place in every mode.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// Summary description for XXTEAEncryptTransform.
	/// </summary>
	internal sealed class XxteaEncryptor : CipherEncryptorBase
	{
		uint[]       key  = new uint[4];

        internal XxteaEncryptor(byte[] rgbKey, byte[] rgbIV, System.Security.Cryptography.CipherMode ModeValue, System.Security.Cryptography.PaddingMode PaddingValue) 
            : base(rgbIV, rgbIV.Length, rgbIV.Length, ModeValue, PaddingValue)
        {
			XxteaEngine.LoadKey(rgbKey, key);

			bsc            = true;
			T = true;
		}
		protected override void ProcessBlock()
		{
            XxteaEngine.EncryptBlock(bsf, key);
        }
	}
}
