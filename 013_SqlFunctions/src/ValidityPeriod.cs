/*
 * Writes and reads NotBefore and then NotAfter. Decode returns early without base.K at the first
 * one whose drk is false. Both fields keep the instances created with the object.
 */
namespace SqlFunctions 
{
	internal sealed  class ValidityPeriod:hkB
	{
		internal VersionNumber NotBefore = new VersionNumber();
		internal hNT NotAfter = new hNT();
		public ValidityPeriod():base()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.NotBefore.Encode(content);
			this.NotAfter.Encode(content);
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			offset = this.NotBefore.ReadFrom(data, offset);
			if (!this.NotBefore.drk)
				return offset;
			offset = this.NotAfter.ReadFrom(data, offset);
			if (!this.NotAfter.drk)
				return offset;
			offset = base.K(data, offset);
			return offset;
		}
	}
}
