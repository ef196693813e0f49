/*
 * Holds one column's name, alias, length, scale, optional formula and comment as public fields,
 * and the shorter constructors chain into the six-argument one.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class ColumnDefinition4 {
		public string Name;
		public int Length;
		public int Scale;
		public string Alias;
		public IFormula Formula;
		public string Comment;

		/// <summary>
		/// The alias defaults to the name, and Formula and Comment stay null.
		/// </summary>
		public ColumnDefinition4(string name, int length, int scale) : this(name, name, length, scale) {
		}
		
		public ColumnDefinition4(string name, string alias, int length, int scale) : this(name, alias, length, scale, (IFormula) null, (string) null) {
		}
		
		public ColumnDefinition4(string name, string alias, int length, int scale, IFormula formula, string comment) {
			Name = name;
			Scale = scale;
			Length = length;
			Alias = alias;
			Formula = formula;
			Comment = comment;
		}
	}
}
