/*
 * Reads a DSA public key from a buffer the caller has already positioned: prime, subprime,
 * generator and public value, each length-prefixed. It then builds a public-only key, and read
 * failures get the incorrect-password message.
 */
using System;
using System.Runtime.CompilerServices;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class SshDsaPublicKey : DsaKey
	{
		public SshDsaPublicKey(ByteBuffer4 sshBuffer, string attribute)
		{
			try
			{
				this.DsaPrime = new FactorFormatter(1, sshBuffer.ReadLengthPrefixedBytes());
				DsaSubprime = new FactorFormatter(1, sshBuffer.ReadLengthPrefixedBytes());
				DsaGenerator = new FactorFormatter(1, sshBuffer.ReadLengthPrefixedBytes());
				this.DsaPublicValue = new FactorFormatter(1, sshBuffer.ReadLengthPrefixedBytes());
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
