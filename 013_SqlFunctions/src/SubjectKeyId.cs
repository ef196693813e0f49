/*
 * Only encodes. It writes version 1 when Data has bytes and 0 otherwise, then Name, then Hash with
 * 4, and Data with 129 only when present, between the builder's qU, qk, qx and qh calls.
 */
namespace SqlFunctions 
{
	internal sealed  class SubjectKeyId:hkB
	{
		internal string Name;
		internal byte[] Hash;
		internal byte[] Data;
		public SubjectKeyId():base()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			bool hasData = (this.Data != null) && (this.Data.Length > 0);
			int version = hasData ? 1 : 0;
			Asn1Encoder content = new Asn1Encoder();
			content.qU();
			content.A(version);
			content.qU();
			content.L(this.Name);
			content.qk();
			content.qx();
			content.t(this.Hash, 4);
			content.qh();
			if (hasData)
				content.t(this.Data, 129);
			content.qk();
			output.p(content.qE());
			return ;
		}
	}
}
