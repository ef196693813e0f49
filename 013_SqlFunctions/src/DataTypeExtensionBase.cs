using EvdeFen.Sql;

namespace SqlFunctions  {
	/// <summary>
	/// Helper class for specifying support for extended data types.
	/// </summary>
	abstract class DataTypeExtensionBase : IDataTypeExtension {
		/// <summary>
		/// Gets an array of integers specify custom data types supported
		/// by this extension.
		/// </summary>
		/// <returns>An array of supported custom data types.</returns>
		public virtual int[]	GetSupportedDataTypes() {
			// By default the extension supports no extra types; subclasses override this.
			int[] types = new int[0];
			return types;
		}

		/// <summary>
		/// Returns the name of the type corresponding to the given column.
		/// </summary>
		/// <param name="col">The column to get the name of.</param>
		/// <returns>The type name of the specified column.</returns>
		public virtual string GetDataTypeName(ColumnInfo col) {
			string name = null;
			return name;
		}

		/// <summary>
		/// Indicates if the given literal can be converted into an object 
		/// corresponding to the specified data type.
		/// </summary>
		/// <param name="col">The column from which to convert.</param>
		/// <param name="toType">The data type to which to convert.</param>
		/// <returns>True if the conversion is supported.</returns>
		public virtual bool CanConvertTo(ColumnInfo col, int toType) {
			// Default answer is false, so no conversion is attempted unless a subclass overrides
			// this.
			bool canConv = false;
			return canConv;
		}

		/// <summary>
		/// Converts a given object into an instance of a specifed type.
		/// </summary>
		/// <param name="val">The value to convert.</param>
		/// <param name="col">The column whose value to convert.</param>
		/// <param name="toType">The target data type.</param>
		/// <returns>An object corresponding to the data type.</returns>
		public virtual object ConvertTo(object val, ColumnInfo col, int toType) {
			// Default conversion yields null.
			object ret = null;
			return ret;
		}

	}
}
