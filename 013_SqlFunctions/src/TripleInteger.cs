/*
 * Writes and reads Alpha, Beta and Gamma in that order. Decode threads one offset through the
 * reads, returns early at the first value whose drk is false, and calls base.K only after all
 * three are read.
 */
namespace SqlFunctions 
{
	internal sealed  class TripleInteger:hkB
	{
		internal hko Alpha = new hko();
		internal hko Beta = new hko();
		internal hko Gamma = new hko();
		public TripleInteger():base()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.Alpha.Encode(content);
			this.Beta.Encode(content);
			this.Gamma.Encode(content);
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			offset = this.Alpha.ReadFrom(data, offset);
			if (!this.Alpha.drk)
				return offset;
			offset = this.Beta.ReadFrom(data, offset);
			if (!this.Beta.drk)
				return offset;
			offset = this.Gamma.ReadFrom(data, offset);
			if (!this.Gamma.drk)
				return offset;
			offset = base.K(data, offset);
			return offset;
		}
	}
}
