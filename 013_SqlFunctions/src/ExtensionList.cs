/*
 * Encodes the items in S in index order and throws TlsException 222 on any item that is not an
 * OptionalBlock. CreateItem gives a new OptionalBlock for each element read.
 */
using System;
namespace SqlFunctions 
{
	internal sealed  class ExtensionList:hUr
	{
		public ExtensionList()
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
				if (!(this.S.L(index) is OptionalBlock))
					throw new TlsException(222, "Type validation error in Extensions.");
				((OptionalBlock)this.S.L(index)).Encode(content);
				index++;
			}
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override hkB CreateItem()
		{
			hkB item = new OptionalBlock();
			return item;
		}
	}
}
