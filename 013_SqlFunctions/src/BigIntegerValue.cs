/*
 * Adds no members to hko; its constructor only calls the base one.
 */
namespace SqlFunctions 
{
	internal sealed  class BigIntegerValue:hko
	{
		public BigIntegerValue():base()
		{
			return ;
		}
	}
}
