/*
 * Names a set of ColumnSpec2 entries. ColumnCount is taken from the array length unless the second
 * constructor supplies it, in which case it can differ from Columns.Length.
 */
namespace SqlFunctions{
    internal sealed class ColumnGroup {
        public string Name;
        public int ColumnCount;
        public ColumnSpec2[] Columns;
        public ColumnGroup(string name, ColumnSpec2[] columns) {
            Name = name;
            this.Columns = columns;
            ColumnCount = this.Columns.Length;
        }
        public ColumnGroup(string name, ColumnSpec2[] columns, int columnCount) {
            Name = name;
            this.Columns = columns;
            ColumnCount = columnCount;
        }
    }
}
