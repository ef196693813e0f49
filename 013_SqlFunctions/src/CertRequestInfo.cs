/*
 * Writes and reads Subject, Extra and Signature in that fixed order. Decode hands each field the
 * offset where the last one ended, and returns early without base.K at the first field whose drk
 * is false. Encode places the three into a fresh builder before applying o.
 */
namespace SqlFunctions 
{
	internal sealed  class CertRequestInfo:hkB
	{
		internal AttributeSet2 Subject = new AttributeSet2();
		internal AlgorithmIdentifier Extra = new AlgorithmIdentifier();
		internal hUh Signature = new hUh();
		public CertRequestInfo():base()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.Subject.Encode(content);
			this.Extra.Encode(content);
			this.Signature.Encode(content);
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			offset = this.Subject.ReadFrom(data, offset);
			if (!this.Subject.drk)
				return offset;
			offset = this.Extra.ReadFrom(data, offset);
			if (!this.Extra.drk)
				return offset;
			offset = this.Signature.ReadFrom(data, offset);
			if (!this.Signature.drk)
				return offset;
			offset = base.K(data, offset);
			return offset;
		}
	}
}
