/*
 * Configures an XXTEA symmetric algorithm with a 128-bit key and CBC mode without padding, and
 * builds XxteaEncryptor and XxteaDecryptor transforms. Unlike XTEA, the block may be any multiple
 * of 32 bits from 64 up; the transforms take the block length from the IV.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// Summary description for XXTEASymmetricAlgorithm.
	/// </summary>
	internal class XxteaAlgorithm : BlockCipherBase
	{
		public XxteaAlgorithm()
		{
			LegalKeySizesValue    = new KeySizes[]{new KeySizes(128, 128, 0)};
			// Sizes are in bits, so legal blocks are 8, 12, 16 and more bytes.
			LegalBlockSizesValue  = new KeySizes[]{new KeySizes(64,  2147483615, 32)};
			BlockSizeValue        = 64;
			FeedbackSizeValue     = 64;
			KeySizeValue          = 128;
			ModeValue             = CipherMode.CBC;
			PaddingValue          = PaddingMode.None;
		}

		public override void GenerateKey()   
		{
			PM(CryptoHelper.h(KeySizeValue/8));  
		}
		
		public override void GenerateIV()   
		{
			uZ(CryptoHelper.h(FeedbackSizeValue/8));
		}
		
		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)   
 		{ 
            ICryptoTransform o = new XxteaDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue);
            return o;
        }
		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) 
        {
            ICryptoTransform o = new XxteaEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue);
            return o;
        }
	}
}
