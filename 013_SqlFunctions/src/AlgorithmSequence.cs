/*
 * Holds Algorithm, Parameters and Key and both writes and reads them in that fixed order. Encode
 * writes each into a fresh Asn1Encoder, passes o to content.y and hands content.qE() to output.p;
 * Decode threads one offset through the three reads.
 */
namespace SqlFunctions 
{
	internal sealed  class AlgorithmSequence:hkB
	{
		internal VersionNumber Algorithm = new VersionNumber();
		internal NullValue Parameters = new NullValue();
		internal CmsDecoder Key = new CmsDecoder();
		public AlgorithmSequence():base()
		{
			this.o = 48;
			return ;
		}
		public AlgorithmSequence(hTX source):base()
		{
			this.o = 48;
			// Only Key is built from source; Algorithm and Parameters keep their default
			// instances.
			this.Key = new CmsDecoder(source);
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.Algorithm.Encode(content);
			this.Parameters.Encode(content);
			this.Key.Encode(content);
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			offset = this.Algorithm.ReadFrom(data, offset);
			if (!this.Algorithm.drk)
				return offset;
			offset = this.Parameters.ReadFrom(data, offset);
			if (!this.Parameters.drk)
				return offset;
			offset = this.Key.ReadFrom(data, offset);
			if (!this.Key.drk)
				return offset;
			offset = base.K(data, offset);
			return offset;
		}
	}
}
