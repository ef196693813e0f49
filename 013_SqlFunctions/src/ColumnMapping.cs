using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Maps a source column to a target column together with option flags.
    /// </summary>
    internal sealed class ColumnMapping
    {
        public ColumnInfo SourceColumn;

        public ColumnInfo TargetColumn;

        public int Options;

        public ColumnMapping(ColumnInfo sourceColumn, ColumnInfo targetColumn, int options)
        {
            SourceColumn = sourceColumn;
            TargetColumn = targetColumn;
            Options = options;
        }

        /// <summary>
        /// True when any bit of option is also set in Options. For example, Options 6 with option 2
        /// gives true, and with option 1 gives false.
        /// </summary>
        public bool HasOption(int option)
        {
            bool hasOption = (Options & option) > 0;
            return hasOption;
        }
    }
}
