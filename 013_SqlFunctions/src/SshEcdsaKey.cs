/*
 * Reads an EC public key from a positioned buffer as a curve name followed by an encoded point.
 * WriteSshEcdsaKey writes the corresponding layout with a leading type string.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class SshEcdsaKey : EcKey
	{
		public SshEcdsaKey(ByteBuffer4 sshBuffer, string attribute)
		{
			string text = null;
			try
			{
				text = EcKey.SshNameToOid(sshBuffer.ReadLengthPrefixedString());
			}
			catch (Exception)
			{
				string text2 = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text2);
			}
			// The point is decoded with the mapped name, which DecodePoint uses to find the
			// coordinate length.
			this.CurveIndex = EcCurveHelper.D(text);
			try
			{
				this.DecodePublicPoint(sshBuffer.ReadLengthPrefixedBytes(), text);
			}
			catch (Exception)
			{
				string text2 = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text2);
			}
			this.BuildEcKeyParameters(attribute);
		}

		/// <summary>
		/// Writes a type string, the curve name and the encoded point; for a curve named "nistp256"
		/// the type string is "ecdsa-sha2-nistp256". Nothing is written when either argument is
		/// null.
		/// </summary>
		public static void WriteSshEcdsaKey(IBlobSource privKey, ByteBuffer4 sshBuffer)
		{
			if (privKey == null || sshBuffer == null)
			{
				return;
			}
			int hsize = EcKey.GetCurveSize(privKey.GetEntries());
			string text = EcKey.OidToSshName(EcCurveHelper.A(hsize));
			sshBuffer.WriteString("ecdsa-sha2-" + text);
			sshBuffer.WriteString(text);
			sshBuffer.WriteBytesWithLength(EcKey.EncodePointBytes(EcKey.GetBytesOrNull(privKey.GetBlob().X()), EcKey.GetBytesOrNull(privKey.GetBlob().Y()), hsize));
		}
	}
}
