namespace EvdeFen.Sql
{
    /// <summary>
    /// Type codes here are ints. CanConvertTo checks whether a target type is available before
    /// ConvertTo is called.
    /// </summary>
    public interface IDataTypeExtension
    {
        /// <summary>
        /// Get supported data types
        /// </summary>
        int[] GetSupportedDataTypes();

        /// <summary>
        /// Returns a string that represents the provider data type of a specified column
        /// </summary>
        string GetDataTypeName(ColumnInfo info);

        /// <summary>
        /// Check conversion availability
        /// </summary>
        bool CanConvertTo(ColumnInfo info, int type);

        /// <summary>
        /// Converts an object to the target data type
        /// </summary>
        object ConvertTo(object orgValue, ColumnInfo info, int dataType);
    }
}
