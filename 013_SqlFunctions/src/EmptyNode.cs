/*
 * Adds no members to AlgorithmIdentifier; its constructor only calls the base one.
 */
namespace SqlFunctions 
{
	internal sealed  class EmptyNode:AlgorithmIdentifier
	{
		public EmptyNode():base()
		{
			return ;
		}
	}
}
