/*
 * Declares a class with no members and no behaviour.
 */
namespace SqlFunctions
{
	internal class PlaceholderType
	{
	}
}
