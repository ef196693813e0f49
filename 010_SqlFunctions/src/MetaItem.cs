/*
 * Holds one named metadata entry: its name, value and detail.
 */
namespace SqlFunctions
{
	internal class MetaItem
	{
		public string Name;
		public string Value;
		public MetaDetail Detail;
	}
}
