/*
 * Decrypting transform over 64-byte blocks; its own BlockState is seeded with key, IV and initial
 * counter, and ProcessBlocks passes dav to it.
 */
using System.Security.Cryptography;
namespace SqlFunctions
{
	internal sealed class Block64Decryptor : GcmDecryptBase
	{
		internal Block64Decryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, long initialCounter) : base(iv, 64, 64, mode, padding, 64)
		{
			this.state.W(key, iv, initialCounter);
			base.day = true;
			base.dar = true;
			base.das = true;
		}

		protected override void ProcessBlocks()
		{
			this.state.x(this.dav);
		}

		private BlockState state = new BlockState();
	}
}
