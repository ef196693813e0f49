/*
 * Encodes and parses a certificate bag: an identifier OID followed by a value field built with
 * 160. The value is read only for one specific identifier.
 */
namespace SqlFunctions {
    internal sealed class CertBag : hkB
	{
		internal CertBagId certId = new CertBagId();
		internal hNN certValue = new hNN(160);
		public CertBag()
		{
			this.o = 48;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			this.certId.ko(obj);
			this.certValue.ko(obj);
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override int Fi(byte[] a, int b)
		{
			b = this.certId.FR(a, b);
			int result;
			bool flag = !this.certId.drk;
			if (flag)
			{
				result = b;
				return result;
			}
            // Only this identifier reads certValue, through A with a fresh CertBagValue; any other
            // identifier goes straight to K.
            flag = this.certId.v + "" == "1.2.840.113549.1.9.22.1";
			if (flag)
			{
				b = this.certValue.A(a, b, new CertBagValue());
				flag = !this.certValue.drk;
				if (flag)
				{
					result = b;
					return result;
				}
			}
			b = base.K(a, b);
			result = b;
			return result;
		}
	}
}
