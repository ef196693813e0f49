/*
 * Holds an ordered collection of SafeBag elements; encoding rejects any other element type.
 */
using System;

namespace SqlFunctions {
    internal sealed class SafeContents : hUr
	{
		public SafeContents()
		{
			this.o = 48;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			for (int i = 0; i < this.S.p(); i++)
			{
				if (!(this.S.L(i) is SafeBag))
				{
					// Throws before a.p runs, so the outer encoder receives nothing.
					throw new TlsException(222, "Type validation error in SafeContents.");
				}
				((SafeBag)this.S.L(i)).ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override hkB kG()
		{
			hkB result = new SafeBag();
			return result;
		}
	}
}
