/*
 * Supplies a null IPathInfo wherever an empty path value is needed.
 */
namespace SqlFunctions
{
	internal static class NullConnectors
	{
		public static IPathInfo Empty()
		{
			IPathInfo result = null;
            return result;
		}
	}
}
