/*
 * Subclass of hUS whose constructor sets o to 160.
 */
namespace SqlFunctions {
    internal sealed class ExplicitTaggedValue : hUS
	{
		public ExplicitTaggedValue()
		{
			this.o = 160;
		}
	}
}
