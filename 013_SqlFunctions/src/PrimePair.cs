/*
 * Writes and reads Left and then Right. Decode returns early without base.K at the first value
 * whose drk is false, so a partial read leaves the offset where it stopped.
 */
namespace SqlFunctions 
{
	internal sealed  class PrimePair:hkB
	{
		internal hko Left = new hko();
		internal hko Right = new hko();
		public PrimePair():base()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.Left.Encode(content);
			this.Right.Encode(content);
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			offset = this.Left.ReadFrom(data, offset);
			if (!this.Left.drk)
				return offset;
			offset = this.Right.ReadFrom(data, offset);
			if (!this.Right.drk)
				return offset;
			offset = base.K(data, offset);
			return offset;
		}
	}
}
