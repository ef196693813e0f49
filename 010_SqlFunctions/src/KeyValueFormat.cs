/*
 * Internal class holding a private "=" separator and empty prefix.
 */
namespace SqlFunctions
{
	internal class KeyValueFormat
	{
		private string separator = "=";


		private string prefix = "";
		internal KeyValueFormat()
			: base()
		{
		}
	}
}
