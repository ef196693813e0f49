using System;
using System.Runtime.CompilerServices;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class SshDsaKey : DsaKey
	{
		public SshDsaKey(byte[] datak, string attribute)
		{
			// Reads a DSA private key from a buffer. Two leading integers are skipped, then prime,
			// generator, subprime, public value and private value follow in that order; the
			// generator comes before the subprime, unlike in SshDsaPublicKey.
			ByteBuffer4 sshBuffer = new ByteBuffer4(datak);
			try
			{
				// Both integers are read only to advance the buffer; their values are discarded.
				sshBuffer.ReadInt32();
				sshBuffer.ReadInt32();
				DsaPrime = new FactorFormatter(1, sshBuffer.ReadBitBytes());
				DsaGenerator = new FactorFormatter(1, sshBuffer.ReadBitBytes());
				DsaSubprime = new FactorFormatter(1, sshBuffer.ReadBitBytes());
				this.DsaPublicValue = new FactorFormatter(1, sshBuffer.ReadBitBytes());
				DsaPrivateValue = new FactorFormatter(1, sshBuffer.ReadBitBytes());
			}
			catch (Exception)
			{
				string text = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text);
			}
			BuildDsaKeyParameters(attribute);
		}
	}
}
