/*
 * Holds a column's name, external name, data type code, size and optional formula. The shorter
 * constructors chain to the full one, reusing the name as the external name and passing a null
 * formula.
 */
namespace SqlFunctions{
    internal sealed class ColumnDefinition2 {
        public string Name;
        public int DataType;
        public int Size;
        public string ExternalName;
        public EvdeFen.Sql.IFormula Formula;
        public ColumnDefinition2(string name, int dataType, int size) : this(name, name, dataType, size) {
        }
        public ColumnDefinition2(string name, string externalName, int dataType, int size) : this(name, externalName, dataType, size, (EvdeFen.Sql.IFormula)null) {
        }
        public ColumnDefinition2(string name, string externalName, int dataType, int size, EvdeFen.Sql.IFormula formula) {
            Name = name;
            this.Size = size;
            DataType = dataType;
            ExternalName = externalName;
            this.Formula = formula;
        }
    }
}
