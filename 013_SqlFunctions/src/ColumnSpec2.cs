/*
 * Holds a column name, its ordinal and default value text. The two-argument constructor chains to
 * the three-argument one with an empty default.
 */
namespace SqlFunctions{
    internal sealed class ColumnSpec2 {
        public string Name;
        public int Ordinal;
        public string DefaultValue;
        public ColumnSpec2(string name, int ordinal) : this(name, "", ordinal) {
        }
        public ColumnSpec2(string name, string defaultValue, int ordinal) {
            Name = name;
            Ordinal = ordinal;
            DefaultValue = defaultValue;
        }
    }
}
