/*
 * Builds an authenticated-encryption algorithm fixed at a 256-bit key and a 128-bit block, and
 * creates GcmEncryptor and GcmDecryptor transforms that each own a private GcmState. The algorithm
 * holds initialCounter and stateFlag and copies both into every transform it creates, so
 * SetInitialCounter affects only transforms made after the call. The encryptor is given the
 * configured tag size and no tag, and it exposes the computed tag through GetTag. The decryptor is
 * given the caller's tag with a fixed size of 16, or it can receive the tag later through SetTag.
 */
using System;
using System.Security.Cryptography;
namespace SqlFunctions
{
	internal sealed class AesGcmAlgorithm : AeadAlgorithm
	{
		public AesGcmAlgorithm()
		{
			this.LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(128, 128, 0)
			};
			this.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(256, 256, 0)
			};
			this.legalKeySizes = new KeySizes[]
			{
				new KeySizes(128, 128, 64)
			};
			this.KeySizeValue = 256;
			this.BlockSizeValue = 128;
			this.FeedbackSizeValue = 128;
			this.stateFlag = false;
			try
			{
				this.SetTagSize(128);
			}
			catch (CryptographicException)
			{
			}
		}

		/// <summary>
		/// Exactly 64 or 96 pass, and every other value, including 0, is rejected; the 12 bytes
		/// from GenerateIV are 96 bits.
		/// </summary>
		protected override bool IsValidNonceSize(int nonceSize)
		{
			bool flag = nonceSize == 64 || nonceSize == 96;
			return flag;
		}

		public override void GenerateKey()
		{
			// 256 / 8 gives a 32-byte random key.
			this.SetKey(CryptoUtil.GenerateRandomBytes(this.KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			this.SetIv(CryptoUtil.GenerateRandomBytes(12));
		}

		/// <summary>
		/// The value is read only inside NewEncryptor and NewDecryptor, so transforms that already
		/// exist keep the counter they started with.
		/// </summary>
		public void SetInitialCounter(long counter)
		{
			this.initialCounter = counter;
		}

		public override IAeadTransform NewEncryptor(byte[] key, byte[] iv, byte[] associatedData)
		{
			IAeadTransform result = new AesGcmAlgorithm.GcmEncryptor(key, iv, associatedData, this.GetTagSize(), this.initialCounter, this.stateFlag);
			return result;
		}

		public override IAeadTransform NewDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag)
		{
			IAeadTransform result = new AesGcmAlgorithm.GcmDecryptor(key, iv, associatedData, tag, this.initialCounter, this.stateFlag);
			return result;
		}

		private long initialCounter = 0L;

		private bool stateFlag = false;

		internal sealed class GcmEncryptor : GcmEncryptBase, IAeadTransform, ICryptoTransform, IDisposable
		{
			internal GcmEncryptor(byte[] key, byte[] iv, byte[] associatedData, int tagSize, long initialCounter, bool stateFlag) : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None, 16)
			{
				base.dar = true;
				base.das = true;
				base.day = true;
				this.state.M(key, iv, associatedData, null, tagSize, initialCounter, true);
				this.state.O(stateFlag);
			}

			public override void EncryptBlocks(byte[] input, byte[] output, int count)
			{
				this.state.L(input, output, null, count);
			}

			protected override void ProcessBlocks()
			{
				this.dav = this.state.N(this.dav);
			}

			public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				byte[] result = this.state.W(inputBuffer, inputOffset, inputCount);
				return result;
			}

			public byte[] GetTag()
			{
				byte[] result = this.state.I();
				return result;
			}

			public void SetTag(byte[] tag)
			{
				// Encryption produces its tag rather than taking one, so this always throws; read
				// the result with GetTag.
				throw new TlsException("Encrypt can not set tag.");
			}

			private GcmState state = new GcmState();
		}

		internal sealed class GcmDecryptor : GcmDecryptBase, IAeadTransform, ICryptoTransform, IDisposable
		{
			internal GcmDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag, long initialCounter, bool stateFlag) : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None, 16)
			{
				base.dar = true;
				base.das = true;
				base.day = true;
				// The tag size here is the literal 16, not GetTagSize() as the encryptor uses.
				this.state.M(key, iv, associatedData, tag, 16, initialCounter, false);
				this.state.O(stateFlag);
			}

			public override void DecryptBlocks(byte[] input, byte[] output, byte[] extra, int count)
			{
				this.state.L(input, output, extra, count);
			}

			protected override void ProcessBlocks()
			{
				this.dav = this.state.f(this.dav);
			}

			public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				byte[] result = this.state.W(inputBuffer, inputOffset, inputCount);
				return result;
			}

			public byte[] GetTag()
			{
				byte[] result = this.state.I();
				return result;
			}

			public void SetTag(byte[] tag)
			{
				// Lets the expected tag arrive after construction, in addition to the tag passed
				// to the constructor.
				this.state.W(tag);
			}

			private GcmState state = new GcmState();
		}
	}
}
