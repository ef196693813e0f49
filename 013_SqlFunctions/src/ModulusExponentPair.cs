/*
 * Writes and reads First and then Second. Decode returns early at the first value whose drk is
 * false and calls base.K only after both are read. The constructor stores 48 (0x30) in o.
 */
namespace SqlFunctions 
{
	internal sealed  class ModulusExponentPair:hkB
	{
		internal hko First = new hko();
		internal hko Second = new hko();
		public ModulusExponentPair():base()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.First.Encode(content);
			this.Second.Encode(content);
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			offset = this.First.ReadFrom(data, offset);
			if (!this.First.drk)
				return offset;
			offset = this.Second.ReadFrom(data, offset);
			if (!this.Second.drk)
				return offset;
			offset = base.K(data, offset);
			return offset;
		}
	}
}
