using System.Data;

namespace SqlFunctions
{
    /// <summary>
    /// This class contains static references to commonly used System.Data.DbType values.
    /// </summary>
	internal class DataTypeConstants
	{
        /// <summary>
        /// The System.Data.DbType.String value.
        /// </summary>
		public static System.Data.DbType StringDbType = System.Data.DbType.String;

        /// <summary>
        /// The System.Data.DbType.Int32 value.
        /// </summary>
		public static System.Data.DbType Int32DbType = System.Data.DbType.Int32;

        /// <summary>
        /// The System.Data.DbType.Double value.
        /// </summary>
		public static System.Data.DbType DoubleDbType = System.Data.DbType.Double;

        /// <summary>
        /// The System.Data.DbType.Int64 value.
        /// </summary>
		public static System.Data.DbType Int64DbType = System.Data.DbType.Int64;

        /// <summary>
        /// The System.Data.DbType.DateTime value.
        /// </summary>
		public static System.Data.DbType DateTimeDbType = System.Data.DbType.DateTime;

        /// <summary>
        /// The System.Data.DbType.Decimal value.
        /// </summary>
		public static System.Data.DbType DecimalDbType = System.Data.DbType.Decimal;

        /// <summary>
        /// The System.Data.DbType.Time value.
        /// </summary>
		public static System.Data.DbType TimeDbType = System.Data.DbType.Time;
	}
}
