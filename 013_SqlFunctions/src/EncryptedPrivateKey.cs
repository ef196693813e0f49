/*
 * Encodes and parses a version, an algorithm value, a data field and an optional attribute set
 * that uses 160. Parsing works out where its own content ends, so it can skip attribute detection
 * when the data fills it. The decision is cached once per instance.
 */
namespace SqlFunctions {
    internal sealed class EncryptedPrivateKey : hkB
	{
		internal VersionNumber version = new VersionNumber();
		internal hjS algorithm = new hjS();
		internal hdz data = new hdz();
		internal AttributeSet attributes = new AttributeSet();
		private bool attributesChecked = false;
		public EncryptedPrivateKey()
		{
			this.o = 48;
			// Attributes start switched off and use 160 rather than AttributeSet's own 49.
			this.attributes.c(false);
			this.attributes.o = 160;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			this.version.ko(obj);
			this.algorithm.ko(obj);
			this.data.ko(obj);
			if (this.attributes.y())
			{
				// U(160) is applied again just before writing.
				this.attributes.U(160);
				this.attributes.ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override int Fi(byte[] a, int b)
		{
			// num marks the end offset. With b = 10 and drj = 50, num = 60; if data ends exactly
			// at 60, the attribute handling is skipped.
			int num = b + this.drj;
			b = this.version.FR(a, b);
			int result;
			bool flag = !this.version.drk;
			if (flag)
			{
				result = b;
			}
			else
			{
				b = this.algorithm.FR(a, b);
				flag = !this.algorithm.drk;
				if (flag)
				{
					result = b;
				}
				else
				{
					b = this.data.FR(a, b);
					flag = !this.data.drk;
					if (flag)
					{
						result = b;
					}
					else
					{
						flag = (b == num);
						if (flag)
						{
							b = this.K(a, b);
							result = b;
						}
						else
						{
							flag = !this.attributesChecked;
							if (flag)
							{
								// At end of input this returns before attributesChecked is set.
								flag = (b >= a.Length);
								if (flag)
								{
									result = b;
									return result;
								}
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
							b = this.K(a, b);
							result = b;
						}
					}
				}
			}
			return result;
		}
		private void DetectAttributes(byte[] a, int b)
		{
			// Only a byte of 160 turns attributes on; otherwise the off state set in the
			// constructor remains.
			if (this.I(a, b) == 160)
			{
				this.attributes.c(true);
			}
			this.attributesChecked = true;
		}
	}
}
