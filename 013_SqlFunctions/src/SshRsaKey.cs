/*
 * Reads an RSA private key from a buffer after one skipped integer. The values come in this order:
 * public exponent, private exponent, modulus, coefficient, Prime2, then Prime1. Exponent1 and
 * Exponent2 are left for BuildKeyParameters to compute.
 */
using System;
using System.Runtime.CompilerServices;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class SshRsaKey : RsaKey
	{
		public SshRsaKey(byte[] datain, string attribute)
		{
			try
			{
				ByteBuffer4 sshBuffer = new ByteBuffer4(datain);
				sshBuffer.ReadInt32();
				PublicExponent = new FactorFormatter(1, sshBuffer.ReadBitBytes());
				PrivateExponent = new FactorFormatter(1, sshBuffer.ReadBitBytes());
				Modulus = new FactorFormatter(1, sshBuffer.ReadBitBytes());
				this.Coefficient = new FactorFormatter(1, sshBuffer.ReadBitBytes());
				Prime2 = new FactorFormatter(1, sshBuffer.ReadBitBytes());
				Prime1 = new FactorFormatter(1, sshBuffer.ReadBitBytes());
			}
			catch (Exception)
			{
				string text = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text);
			}
			BuildKeyParameters(attribute);
		}
	}
}
