/*
 * Holds a column name, alias and width; the two-argument constructor sets Alias to an empty
 * string, not null.
 */
namespace SqlFunctions {
	internal sealed class ColumnSpec {
		public string Name;
		public int Width;
		public string Alias;
		
		public ColumnSpec(string name, int width) : this(name, "", width) {
		}
		
		public ColumnSpec(string name, string alias, int width) {
			Name = name;
			Width = width;
			Alias = alias;
		}
	}
}
