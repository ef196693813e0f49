/*
 * Writes and reads Version and then Serial in that order. Decode returns early at the first value
 * whose drk is false and calls base.K only once both are read.
 */
using System;
namespace SqlFunctions 
{
	internal sealed  class VersionedSequence:hkB
	{
		internal hdG Version = new hdG();
		internal hdC Serial = new hdC();
		public VersionedSequence()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.Version.Encode(content);
			this.Serial.Encode(content);
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			offset = this.Version.ReadFrom(data, offset);
			if (!this.Version.drk)
				return offset;
			offset = this.Serial.ReadFrom(data, offset);
			if (!this.Serial.drk)
				return offset;
			offset = base.K(data, offset);
			return offset;
		}
	}
}
