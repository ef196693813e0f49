/*
 * Writes and reads three hkV values, Prime, Exponent and Coefficient, in that order. Decode
 * threads one offset through the reads, returns early at the first value whose drk is false, and
 * calls base.K only once all three are read.
 */
namespace SqlFunctions 
{
	internal sealed  class OtherPrimeInfo:hkB
	{
		internal hkV Prime = new hkV();
		internal hkV Exponent = new hkV();
		internal hkV Coefficient = new hkV();
		public OtherPrimeInfo():base()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.Prime.Encode(content);
			this.Exponent.Encode(content);
			this.Coefficient.Encode(content);
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			offset = this.Prime.ReadFrom(data, offset);
			if (!this.Prime.drk)
				return offset;
			offset = this.Exponent.ReadFrom(data, offset);
			if (!this.Exponent.drk)
				return offset;
			offset = this.Coefficient.ReadFrom(data, offset);
			if (!this.Coefficient.drk)
				return offset;
			offset = base.K(data, offset);
			return offset;
		}
	}
}
