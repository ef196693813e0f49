/*
 * Holds a private "=" separator and an empty prefix, nothing more.
 */
namespace MongoDbProvider
{
	internal class AttributeSyntax
	{
		private string separator = "=";
		private string prefix = "";
		internal AttributeSyntax()
		{
		}
	}
}
