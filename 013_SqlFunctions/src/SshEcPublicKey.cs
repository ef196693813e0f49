using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SqlFunctions;

namespace SqlFunctions
{
	/// <summary>
	/// Reads a curve name and a private scalar from a buffer, with no public point.
	/// BuildEcKeyParameters therefore produces only KeyData, with null coordinates.
	/// </summary>
	internal sealed class SshEcPublicKey : EcKey
	{
		public SshEcPublicKey(byte[] datak, string attribute)
		{
			string text = null;
			ByteBuffer4 sshBuffer = null;
			try
			{
				sshBuffer = new ByteBuffer4(datak);
				// Two leading integers are skipped, and the SSH curve name is mapped through
				// SshNameToOid; an unknown name yields null.
				sshBuffer.ReadInt32();
				sshBuffer.ReadInt32();
				text = EcKey.SshNameToOid(sshBuffer.ReadLengthPrefixedString());
			}
			catch (Exception)
			{
				string text2 = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text2);
			}
			this.CurveIndex = EcCurveHelper.D(text);
			try
			{
				this.PrivateScalar = new FactorFormatter(1, sshBuffer.ReadBitBytes());
			}
			catch (Exception)
			{
				string text2 = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text2);
			}
			this.BuildEcKeyParameters(attribute);
		}
	}
}
