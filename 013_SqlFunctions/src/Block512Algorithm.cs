/*
 * Symmetric algorithm fixed at a 512-bit block, a 256-bit key, CBC mode and no padding, whose
 * transforms are Block64Encryptor and Block64Decryptor over 64-byte blocks. Mode, padding and
 * initialCounter are read when each transform is created.
 */
using System.Security.Cryptography;
namespace SqlFunctions
{
	internal sealed class Block512Algorithm : AeadBase
	{
		public Block512Algorithm()
		{
			this.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(256, 256, 0)
			};
			this.LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(512, 512, 0)
			};
			this.BlockSizeValue = 512;
			this.FeedbackSizeValue = 512;
			this.KeySizeValue = 256;
			this.ModeValue = CipherMode.CBC;
			this.PaddingValue = PaddingMode.None;
		}

		/// <summary>
		/// Affects only transforms created after the call.
		/// </summary>
		public void SetInitialCounter(long counter)
		{
			this.initialCounter = counter;
		}

		public override byte[] IV
		{
			get
			{
				return this.GetIV();
			}
			set
			{
				this.SetIv(value);
			}
		}

		public override void SetIv(byte[] iv)
		{
			// Cloning means later changes to the caller's array do not reach the stored IV; a null
			// iv throws NullReferenceException.
			this.IVValue = (byte[])iv.Clone();
		}

		public override byte[] GetIV()
		{
			byte[] ivvalue = this.IVValue;
			byte[] result = ivvalue;
			return result;
		}

		public override void GenerateKey()
		{
			this.SetKey(CryptoUtil.GenerateRandomBytes(this.KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// 512 / 8 gives a 64-byte IV, one full block.
			this.SetIv(CryptoUtil.GenerateRandomBytes(this.BlockSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			ICryptoTransform result = new Block64Decryptor(key, iv, this.ModeValue, this.PaddingValue, this.initialCounter);
			return result;
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			ICryptoTransform result = new Block64Encryptor(key, iv, this.ModeValue, this.PaddingValue, this.initialCounter);
			return result;
		}

		private long initialCounter = 0L;
	}
}
