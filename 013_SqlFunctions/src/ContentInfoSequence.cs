/*
 * Holds an ordered collection of CmsDecoder elements; encoding rejects any other element type.
 */
using System;

namespace SqlFunctions {
    internal sealed class ContentInfoSequence : hUr
	{
		public ContentInfoSequence()
		{
			this.o = 48;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			for (int i = 0; i < this.S.p(); i++)
			{
				if (!(this.S.L(i) is CmsDecoder))
				{
					// Throwing here leaves the outer encoder untouched, because a.p is called only
					// after the loop finishes.
					throw new TlsException(222, "Type validation error in ContentInfos.");
				}
				((CmsDecoder)this.S.L(i)).ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override hkB kG()
		{
			// Supplies CmsDecoder instances, matching the type check in ko.
			hkB result = new CmsDecoder();
			return result;
		}
	}
}
