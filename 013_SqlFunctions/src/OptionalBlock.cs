/*
 * Writes and reads Value, an optional Flag and Tail in that order. Flag is written or read only
 * when Flag.y() returns true, and Decode decides that from the data.
 */
namespace SqlFunctions 
{
	internal sealed  class OptionalBlock:hkB
	{
		internal hkP Value = new hkP();
		internal hkB Flag = new hkB();
		internal hUS Tail = new hUS();
		private bool flagChecked = false;
		public OptionalBlock():base()
		{
			this.o = 48;
			this.Flag.U(1);
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.Value.Encode(content);
			if (this.Flag.y())
				this.Flag.Encode(content);
			this.Tail.Encode(content);
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			offset = this.Value.ReadFrom(data, offset);
			if (!this.Value.drk)
				return offset;
			// The check runs at most once per instance, so a later Decode reuses the first result.
			// With no bytes left after Value, decoding ends before Tail.
			if (false == this.flagChecked)
			{
				if (offset >= data.Length)
					return offset;
				this.CheckFlag(data, offset);
			}
			if (this.Flag.y())
				offset = this.Flag.ReadFrom(data, offset);
			offset = this.Tail.ReadFrom(data, offset);
			if (!this.Tail.drk)
				return offset;
			offset = base.K(data, offset);
			return offset;
		}
		private void  CheckFlag(byte[] data, int offset)
		{
			if (1 == this.I(data, offset))
				this.Flag.c(true);
			else
				this.Flag.c(false);
			this.flagChecked = true;
		}
	}
}
