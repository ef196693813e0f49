/*
 * Reads an EdDSA public key as one length-prefixed byte string from a positioned buffer, and the
 * two-argument constructor fixes the curve at 3. WriteSshEdDsaKey writes a type name and the
 * public bytes.
 */
using System.Runtime.CompilerServices;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class SshEd25519Key : EdDsaKey
	{
		public SshEd25519Key(ByteBuffer4 sshBuffer, string attribute) : this(sshBuffer, 3, attribute)
		{
		}

		public SshEd25519Key(ByteBuffer4 sshBuffer, int curve, string attribute) : base(curve, sshBuffer.ReadLengthPrefixedBytes(), null, "", attribute)
		{
		}

		public static void WriteSshEdDsaKey(AsymmetricKey pubKey, ByteBuffer4 sshBuffer)
		{
			if (pubKey != null && sshBuffer != null)
			{
				// Any q other than 3 writes "ssh-ed448".
				sshBuffer.WriteString((pubKey.q == 3) ? "ssh-ed25519" : "ssh-ed448");
				sshBuffer.WriteBytesWithLength(pubKey.B);
			}
		}
	}
}
