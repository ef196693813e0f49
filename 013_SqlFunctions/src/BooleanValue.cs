/*
 * Decode sets drk and moves the offset past drj bytes without reading them.
 */
namespace SqlFunctions 
{
	internal sealed  class BooleanValue:hkB
	{
		public BooleanValue()
		{
			this.o = 4;
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			this.drk = true;
			offset += (int)this.drj;
			return offset;
		}
	}
}
