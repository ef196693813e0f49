/*
 * Holds a column name with a data type code that defaults to 16, and finds an entry in a list by
 * exact, case-sensitive name.
 */
namespace MongoDbProvider
{
	using EvdeFen.Sql;



	sealed class ColumnEntry
	{
		public string Name;
		
		internal static char[] Separators;
		
		public static ColumnEntry FindByName(ItemList<ColumnEntry> entries, string name) {
			int ij = 0;

			while (ij < entries.GetCount()) {
				ColumnEntry tempField = entries.GetAt(ij);
			
				if (tempField.Name.Equals(name)) {
					return tempField;
				}
				
				ij++;
			}
			return null;
		}

		public int DataType = 16;
	}
}
