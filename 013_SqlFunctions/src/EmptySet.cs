/*
 * Adds no members to hUS, and its constructor does nothing.
 */
namespace SqlFunctions 
{
	internal sealed  class EmptySet:hUS
	{
		public EmptySet()
		{
			return ;
		}
	}
}
