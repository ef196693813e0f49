namespace EvdeFen.Sql
{
    /// <summary>
    /// Supplies the table type and view type names that a source reports.
    /// </summary>
    public interface ITableTypeExtension
    {
        /// <summary>
        /// Get supported table types
        /// </summary>
        string[] GetTableTypes();

        /// <summary>
        /// Get supported view types
        /// </summary>
        string[] GetViewTypes();
    }
}
