/*
 * Exposes its items as a string array and reports whether it is empty.
 */
namespace SqlFunctions
{
	internal interface IStringList
	{
		string[] GetItems();
		bool IsEmpty();
	}
}
