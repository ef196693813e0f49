/*
 * Two block-cipher transforms that share key-setup and block routines from CipherCore. Each
 * constructor expands the key into a 120-word schedule and a round count, and the override runs a
 * block routine on the buffer dgx.
 */
using System.Security.Cryptography;

namespace MongoDbProvider
{
	internal sealed class EncryptingTransform : BlockCipherBase
	{	
		private uint[] keySchedule = new uint[120];

		private int blockSize = CipherCore.F;

		private int rounds = 10;

		internal EncryptingTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockSize, int feedbackSize) : base(iv, blockSize, blockSize, mode, padding, feedbackSize)
		{
			this.blockSize = blockSize;
			// Only J's third array is kept. The fresh fourth array is dropped, and J's return
			// value replaces the default round count.
			rounds = CipherCore.J(key, blockSize, keySchedule, new uint[120]);
			dgs = true;
			dgt = true;
		}

		protected override void ProcessBlocks()
		{
			CipherCore.B(dgx, keySchedule, rounds, blockSize);
		}
	}
	internal sealed class DecryptingTransform : ModalBlockCipherBase
	{
		private uint[] keySchedule = new uint[120];

		private int blockSize = CipherCore.F;

		private int rounds = 10;

		internal DecryptingTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockSize, int feedbackSize) : base(iv, blockSize, blockSize, mode, padding, feedbackSize)
		{
			this.blockSize = blockSize;
			// In CFB and OFB, decryption runs the block cipher forward, so these modes keep the
			// encryption-side schedule. Other modes keep J's fourth array instead.
			if (dgz == CipherMode.CFB || dgz == CipherMode.OFB)
			{
				rounds = CipherCore.J(key, blockSize, keySchedule, new uint[120]);
			}
			else
			{
				rounds = CipherCore.J(key, blockSize, new uint[120], keySchedule);
			}
			dgs = true;
			dgt = true;
		}

		protected override void ProcessBlocksWithMode()
		{
			// This must match the constructor's choice of schedule: B for CFB/OFB, and m with the
			// other schedule.
			if (dgz == CipherMode.CFB || dgz == CipherMode.OFB)
			{
				CipherCore.B(dgx, keySchedule, rounds, blockSize);
			}
			else
			{
				CipherCore.m(dgx, keySchedule, rounds, blockSize);
			}
		}
	}
}
