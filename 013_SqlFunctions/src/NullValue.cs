/*
 * Adds no members to AlgorithmIdentifier; its constructor only calls the base one.
 */
namespace SqlFunctions 
{
	internal sealed  class NullValue:AlgorithmIdentifier
	{
		public NullValue():base()
		{
			return ;
		}
	}
}
