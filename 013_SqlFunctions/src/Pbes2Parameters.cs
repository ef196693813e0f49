/*
 * Encodes and parses up to three optional algorithm identifiers, each wrapped in its own element
 * marked 160, 161 or 162. Parsing fills whichever markers appear and leaves the other fields at
 * their constructor defaults. Encoding omits the first two when they still carry the default OID,
 * so a default field round-trips as absent.
 */
using System;

namespace SqlFunctions {
    internal sealed class Pbes2Parameters : hkP
	{
		internal AlgorithmIdentifier keyDerivation = new AlgorithmIdentifier();
		internal hdM encryptionScheme = new hdM();
		internal AlgorithmIdentifier macScheme = new AlgorithmIdentifier();
		public Pbes2Parameters()
		{
			this.o = 48;
			// Preset to the OID that OidMapper.GetHashAlgorithmName maps to "sha1"; ko compares
			// against it to decide whether to omit the field.
			this.keyDerivation.oid.v = "1.3.14.3.2.26";
		}
		protected internal override void kP()
		{
		}
		protected internal override int Fi(byte[] a, int b)
		{
			// Markers are checked strictly in the order 160, 161, 162, so a marker appearing after
			// a later one is not read. Each matched field gets a fresh object built from the
			// wrapper's j.
			bool flag = this.I(a, b) == 160;
			hkB obj;
			if (flag)
			{
				obj = new hkB();
				obj.U(160);
				b = obj.FR(a, b);
				this.keyDerivation = new AlgorithmIdentifier();
				this.keyDerivation.g(obj.j);
			}
			flag = (this.I(a, b) == 161);
			if (flag)
			{
				obj = new hkB();
				obj.U(161);
				b = obj.FR(a, b);
				this.encryptionScheme = new hdM();
				this.encryptionScheme.g(obj.j);
			}
			flag = (this.I(a, b) == 162);
			if (flag)
			{
				obj = new hkB();
				obj.U(162);
				b = obj.FR(a, b);
				this.macScheme = new AlgorithmIdentifier();
				this.macScheme.g(obj.j);
			}
			// drk is set true even when no marker matched and b did not move.
			this.drk = true;
			return b;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			bool flag = !this.keyDerivation.oid.v.Equals("1.3.14.3.2.26");
			if (flag)
			{
				Asn1Encoder obj2 = new Asn1Encoder();
				this.keyDerivation.ko(obj2);
				obj2.y(160);
				obj.p(obj2.qE());
			}
			flag = !this.encryptionScheme.i.oid.v.Equals("1.3.14.3.2.26");
			if (flag)
			{
				Asn1Encoder obj3 = new Asn1Encoder();
				this.encryptionScheme.ko(obj3);
				obj3.y(161);
				obj.p(obj3.qE());
			}
			// macScheme is always written, whatever its OID.
			Asn1Encoder obj4 = new Asn1Encoder();
			this.macScheme.ko(obj4);
			obj4.y(162);
			obj.p(obj4.qE());
			obj.y(this.o);
			a.p(obj.qE());
		}
	}
}
