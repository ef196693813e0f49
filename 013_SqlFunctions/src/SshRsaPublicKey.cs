/*
 * Reads the public exponent and then the modulus, each length-prefixed, from a positioned buffer
 * and builds a public-only RSA key. Read failures get the incorrect-password message.
 */
using System;
using System.Runtime.CompilerServices;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class SshRsaPublicKey : RsaKey
	{
		public SshRsaPublicKey(ByteBuffer4 sshBuffer, string attribute)
		{
			try
			{
				PublicExponent = new FactorFormatter(1, sshBuffer.ReadLengthPrefixedBytes());
				Modulus = new FactorFormatter(1, sshBuffer.ReadLengthPrefixedBytes());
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
