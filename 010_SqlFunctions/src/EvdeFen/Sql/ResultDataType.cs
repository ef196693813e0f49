/*
 * Holds a result column's type as a type code with size, precision and scale, all fixed at
 * construction.
 */
namespace EvdeFen.Sql {
	public class ResultDataType {

		public readonly int DataType;
		public readonly int ColumnSize;
		public readonly int Precision;
		public readonly int Scale;

		public ResultDataType(int dataType, int columnSize, int precision, int scale) {
			DataType = dataType;
			ColumnSize = columnSize;
			Precision = precision;
			Scale = scale;
		}

		/// <summary>
		/// Shared instance used for boolean results.
		/// </summary>
		public static readonly ResultDataType BOOLEAN = new ResultDataType(3, 1, 1, 0);
	}
}
