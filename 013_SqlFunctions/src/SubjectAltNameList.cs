/*
 * Encodes the items in S in index order and throws TlsException 222 on any item that is not a
 * SubjectAltName. CreateItem gives a new SubjectAltName for each element read.
 */
using System;
namespace SqlFunctions 
{
	internal sealed  class SubjectAltNameList:hUr
	{
		public SubjectAltNameList():base()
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
				if (!(this.S.L(index) is SubjectAltName))
					throw new TlsException(222, "Type validation error in Extensions.");
				((SubjectAltName)this.S.L(index)).Encode(content);
				index++;
			}
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override hkB CreateItem()
		{
			hkB item = new SubjectAltName();
			return item;
		}
	}
}
