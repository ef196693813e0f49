/*
 * Encodes and parses a bag made of a type OID, a bag value read as KeyBag or CertBag depending on
 * that OID, and an optional Pkcs12AttributeSet. Attribute presence is decided once per instance
 * from the byte that follows the value. Encoding writes attributes only when attributes.y() is
 * true, after applying U(49).
 */
namespace SqlFunctions {
    internal sealed class SafeBag : hkB
	{
		internal BagTypeIdentifier bagType = new BagTypeIdentifier();
		internal hNN bagValue = new hNN(160);
		internal Pkcs12AttributeSet attributes = new Pkcs12AttributeSet();
		private bool attributesChecked = false;
		public SafeBag()
		{
			this.o = 48;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			this.bagType.ko(obj);
			this.bagValue.ko(obj);
			bool flag = this.attributes.y();
			if (flag)
			{
				this.attributes.U(49);
				this.attributes.ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override int Fi(byte[] a, int b)
		{
			b = this.bagType.FR(a, b);
			bool flag;
			int result;
			flag = !this.bagType.drk;
			if (flag)
			{
				result = b;
				return result;
			}
            // Type "1.2.840.113549.1.12.10.1.2" reads bagValue through A with a new KeyBag, and
            // "...1.3" with a new CertBag. Any other type leaves bagValue unread and moves on to
            // the attributes.
            flag = (this.bagType.v + "" != "1.2.840.113549.1.12.10.1.2");
			if (!flag)
			{
				b = this.bagValue.A(a, b, new KeyBag());
				flag = !this.bagType.drk;
				if (flag)
				{
					result = b;
					return result;
				}
			}
			else
			{
                flag = this.bagType.v + "" == "1.2.840.113549.1.12.10.1.3";
				if (flag)
				{
					b = this.bagValue.A(a, b, new CertBag());
					flag = !this.bagType.drk;
					if (flag)
					{
						result = b;
						return result;
					}
				}
			}
			// At end of input, detection is skipped and attributesChecked stays false.
			flag = b < a.Length;
			if (flag)
			{
				flag = !this.attributesChecked;
				if (flag)
				{
					this.DetectAttributes(a, b);
				}
				flag = this.attributes.y();
				if (flag)
				{
					b = this.attributes.FR(a, b);
					flag = !this.attributes.drk;
					if (flag)
					{
						result = b;
						return result;
					}
				}
			}
			b = base.K(a, b);
			result = b;
			return result;
		}
		private void DetectAttributes(byte[] a, int b)
		{
			// Unlike EncryptedPrivateKey, a byte other than 49 actively turns attributes off.
			if (this.I(a, b) == 49)
			{
				this.attributes.c(true);
			}
			else
			{
				this.attributes.c(false);
			}
			this.attributesChecked = true;
		}
	}
}
