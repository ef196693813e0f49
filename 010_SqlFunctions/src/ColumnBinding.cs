using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// A column name, value and type used in a <see cref="ChangeStatement"/>.
	/// </summary>
	/// <hidden/>
	internal class ColumnBinding {

		/// <summary>
		/// Holds one column name, value and type; the type may be empty.
		/// </summary>
		public ColumnBinding(string name, string value, string attr) {
			this.ColumnName = name;
			this.ColumnValue = value;
			this.ColumnType = attr;
		}

		public string ColumnName;
		public string ColumnValue;
		public string ColumnType;
	}
}
