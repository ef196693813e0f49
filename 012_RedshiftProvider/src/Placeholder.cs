/*
 * Empty class with only a parameterless constructor and no state.
 */
namespace RedshiftProvider
{
	internal class Placeholder
	{
		public Placeholder()
		{
		}
	}
}
