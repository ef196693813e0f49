/*
 * Writes and reads Name, Value, Extensions and Options in that fixed order. Decode passes each
 * field the offset where the previous one ended, and returns early without base.K at the first
 * field whose drk is false.
 */
using System;
namespace SqlFunctions 
{
	internal sealed  class AttributeSet2:hkB
	{
		internal VersionNumber Name = new VersionNumber();
		// Version 
		internal NameValue Value = new NameValue();
		internal hNo Extensions = new hNo();
		internal AttributeSet Options = new AttributeSet();
		public AttributeSet2():base()
		{
			base.o = 48;
			// Options gets 160 (0xA0) in o, where the whole object uses 48 (0x30).
			this.Options.o = 160;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.Name.Encode(content);
			this.Value.Encode(content);
			this.Extensions.Encode(content);
			this.Options.Encode(content);
			content.y((int)base.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			offset = this.Name.ReadFrom(data, offset);
			if (!this.Name.drk)
				return offset;
			offset = this.Value.ReadFrom(data, offset);
			if (!this.Value.drk)
				return offset;
			offset = this.Extensions.ReadFrom(data, offset);
			if (!this.Extensions.drk)
				return offset;
			offset = this.Options.ReadFrom(data, offset);
			if (!this.Options.drk)
				return offset;
			offset = base.K(data, offset);
			return offset;
		}
	}
}
