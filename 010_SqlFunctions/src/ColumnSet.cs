/*
 * Groups column specs under a name; Count comes from the array length or from an explicit count
 * that is not checked against the array.
 */
using System.Data.Common;

namespace SqlFunctions {
	internal sealed class ColumnSet {

		public string Name;
		public int Count;
		public ColumnSpec[] Columns;
		
		public ColumnSet(string name, ColumnSpec[] columns) {
			Name = name;
			Columns = columns;
			Count = Columns.Length;
		}
		
		public ColumnSet(string name, ColumnSpec[] columns, int count) {
			Name = name;
			Columns = columns;
			Count = count;
		}
	}
}
