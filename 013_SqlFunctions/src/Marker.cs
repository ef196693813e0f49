/*
 * Adds no members to AlgorithmIdentifier; its constructor only calls the base one.
 */
namespace SqlFunctions 
{
	internal sealed  class Marker:AlgorithmIdentifier
	{
		public Marker():base()
		{
			return ;
		}
	}
}
