/*
 * Performs elliptic-curve key agreement behind the KeyAgreement interface, using the remote key
 * pair to hold the chosen curve. A caller first sets the curve with SetCurveId, SetTlsCurveId or
 * SetEncodedPoint. GenerateExponent or CreateActivePoint then makes a local key pair on that curve
 * and GetLocalValue exports it. ProcessRemoteValue loads the peer's bytes, and GetSharedSecret
 * combines both key pairs.
 */
using System.Management;
using System.Windows.Forms;
using System.Data.CData.Elasticsearch;
using System.Data.SqlClient;
using System.ComponentModel.Design.Serialization;
using System.Security.Cryptography;

namespace SqlFunctions {
    internal sealed class EcAgreement : KeyAgreement
	{
		/// <summary>
		/// Local key pair. It is null until CreateActivePoint or SetActivePoint runs, so
		/// GetLocalValue fails before then.
		/// </summary>
		private EcKeyPair activePoint = null;
		/// <summary>
		/// Peer key pair, which also carries the curve id. SetCurveId or SetEncodedPoint must
		/// create it before CreateActivePoint or ProcessRemoteValue is called.
		/// </summary>
		private EcKeyPair remotePoint = null;

		public override byte[] GetLocalValue()
		{
			byte[] result;
			if (this.activePoint.IsWeierstrass())
			{
				result = this.activePoint.EncodePoint(false);
			}
			else
			{
				result = this.activePoint.edwardsPublicKey;
			}
			return result;
		}

		public override byte[] GetPaddedLocalValue()
		{
			return this.GetLocalValue();
		}

		public override void SetLocalValue(BigNumber b)
		{
		}

		public override void SetRemoteValue(BigNumber b)
		{
		}

		public override void ComputeSharedSecret()
		{
		}

		public override void GenerateExponent(int b)
		{
			this.CreateActivePoint();
		}

		public override byte[] GetSharedSecret()
		{
			return CipherFactory.ComputeEcdhSecret(this.activePoint, this.remotePoint);
		}

		public override byte[] GetPaddedSharedSecret()
		{
			return this.GetSharedSecret();
		}

		public void CreateActivePoint()
		{
			this.activePoint = (EcKeyPair)CipherFactory.GenerateEcKey(this.remotePoint.curveId);
		}

		public void SetActivePoint(EcKeyPair b)
		{
			this.activePoint = b;
		}

		public override void ProcessRemoteValue(byte[] b)
		{
			if (this.remotePoint.IsWeierstrass())
			{
				this.remotePoint.ImportPoint(b);
				// KeyBits takes the byte length of the imported X coordinate, or 0 when there is
				// none.
				this.KeyBits = ((this.remotePoint.publicX != null) ? this.remotePoint.publicX.Length : 0);
			}
			else
			{
				this.remotePoint.edwardsPublicKey = b;
				this.KeyBits = b.Length;
			}
		}

		public void SetEncodedPoint(EcKeyPair b)
		{
			if (this.remotePoint == null)
			{
				this.remotePoint = new EcKeyPair();
			}
			this.remotePoint.CopyFrom(b, false);
			this.KeyBits = this.remotePoint.KeyLengthBytes();
		}

		public void SetCurveId(int b)
		{
			if (this.remotePoint == null)
			{
				this.remotePoint = new EcKeyPair();
			}
			this.remotePoint.curveId = b;
		}

		public void SetTlsCurveId(int b, bool c)
		{
			// An unknown TLS id throws here, before SetCurveId, so the state is left unchanged.
			int curve = EcAgreement.ToInternalCurveId(b);
			this.SetCurveId(curve);
			if (c)
			{
				this.RequestedSize = b;
			}
		}

		public int GetTlsCurveId()
		{
			return EcAgreement.ToTlsCurveId(this.remotePoint.curveId);
		}

		public static int ToTlsCurveId(int b)
		{
			int result;
			switch (b)
            {
                case 0:
                    result = 23;
                    break;
                case 1:
                    result = 24;
                    break;
                case 2:
                    result = 25;
                    break;
                // Two internal ids share each of the last two TLS ids, so a round trip can change
                // the id: internal 3 becomes 29 here, and ToInternalCurveId(29) gives 5.
                case 3:
                case 5:
                    result = 29;
                    break;
                case 4:
                case 6:
                    result = 30;
                    break;
                default:
                    throw new CryptoException("Unknown ECC curve algorithm.");
            }
			return result;
		}

		public static int ToInternalCurveId(int b)
		{
			int result;
			switch (b)
			{
				case 23:
					result = 0;
					break;
				case 24:
					result = 1;
					break;
				case 25:
					result = 2;
					break;
				case 29:
					result = 5;
					break;
				case 30:
					result = 6;
					break;
				default:
					throw new CryptoException("Unknown TLS ECC curve id.");
			}
			return result;
		}
	}
}
