/*
 * Configures an XTEA symmetric algorithm with a fixed 128-bit key, a 64-bit block, CBC mode and no
 * padding, and builds XteaEncryptor and XteaDecryptor transforms. Every transform gets this
 * class's 64 cycles and variant 0, since nothing shown changes the private variant field.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// Summary description for XTEASymmetricAlgorithm.
	/// </summary>
	internal class XteaAlgorithm : BlockCipherBase
	{
		private int cycles = 0;
		private int variant = 0;

		public XteaAlgorithm()
		{
			LegalKeySizesValue    = new KeySizes[]{new KeySizes(128, 128, 0)};
			LegalBlockSizesValue  = new KeySizes[]{new KeySizes(64,  64, 0)};
			cycles                = 64;
			BlockSizeValue        = 64;
			FeedbackSizeValue     = 64;
			KeySizeValue          = 128;
			ModeValue             = CipherMode.CBC;
			PaddingValue          = PaddingMode.None;
		}

		public override void GenerateKey()   
		{
			// KeySizeValue/8 converts bits to bytes: 128 gives 16. GenerateIV likewise uses 64/8 =
			// 8 bytes, one block.
			PM(CryptoHelper.h(KeySizeValue/8));  
		}
		
		public override void GenerateIV()   
		{
			uZ(CryptoHelper.h(FeedbackSizeValue/8));
		}
		
		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)   
		{
			ICryptoTransform o  = new XteaDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue, cycles, variant);
            return o;
        }
		
		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)   
		{
			ICryptoTransform o = new XteaEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue, cycles, variant);
            return o;
        }
	}
}
