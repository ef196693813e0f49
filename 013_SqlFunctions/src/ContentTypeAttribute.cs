/*
 * Reads an identifier and then decodes Content with a helper chosen by the identifier's text v:
 * one fixed string selects hUA, another selects hUS. Encode writes Identifier and then Content,
 * whatever the identifier.
 */
using System;
namespace SqlFunctions 
{
	internal sealed  class ContentTypeAttribute:hkB
	{
		internal hkP Identifier = new hkP();
		// oid      
		internal hNN Content = new hNN(160);
		public ContentTypeAttribute():base()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.Identifier.Encode(content);
			this.Content.Encode(content);
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			TlsException error = null;
			offset = this.Identifier.ReadFrom(data, offset);
			if (!this.Identifier.drk)
				return offset;
			if (this.Identifier.v.Equals("1.3.6.1.4.1.311.20.2.3"))
            {
                // For either known identifier, decoding stops before base.K if Content's drk stays
                // false.
                offset = this.Content.A(data, offset, new hUA());
                if (!this.Content.drk)
                {
                    return offset;
                }
            }
            else if (this.Identifier.v.Equals("1.3.6.1.4.1.311.25.1"))
			{
				offset = this.Content.A(data, offset, new hUS());
				if (!this.Content.drk)
					return offset;
			}
			else
			{
				error = new TlsException(224, ("Unrecognized Content-Type object identifier " + this.Identifier.v));
			}
			;
			offset = base.K(data, offset);
			return offset;
		}
	}
}
