/*
 * Encodes the items in S in index order and throws TlsException 222 on any item that is not an
 * OtherPrimeInfo. CreateItem gives a new OtherPrimeInfo for each element read.
 */
using System;
namespace SqlFunctions 
{
	internal sealed  class OtherPrimeInfoList:hUr
	{
		public OtherPrimeInfoList():base()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			int index = 0;
			while (index < this.S.p())
			{
				if (!(this.S.L(index) is OtherPrimeInfo))
					throw new TlsException(222, "Type validation error in OtherPrimeInfos.");
				((OtherPrimeInfo)this.S.L(index)).Encode(content);
				index++;
			}
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override hkB CreateItem()
		{
			hkB item = new OtherPrimeInfo();
			return item;
		}
	}
}
