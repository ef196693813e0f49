using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Holds a source column, a target column and their type flags.
    /// </summary>
    internal sealed class ColumnMapping2
    {
        /// <summary>
        /// The source column object.
        /// </summary>
        public ColumnInfo Source;

        /// <summary>
        /// The target column object.
        /// </summary>
        public ColumnInfo Target;

        /// <summary>
        /// The type flags.
        /// </summary>
        public int Flags;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="source">The source column object.</param>
        /// <param name="target">The target column object.</param>
        /// <param name="flags">The type flags.</param>
        public ColumnMapping2(ColumnInfo source, ColumnInfo target, int flags)
        {
            this.Source = source;
            this.Target = target;
            this.Flags = flags;
        }

        /// <summary>
        /// Checks whether the flags include the specified flag or not.
        /// </summary>
        /// <param name="flag">The target flag.</param>
        /// <returns>Returns true if the flags include the target flag.</returns>
        public bool HasFlag(int flag)
        {
            // True when any bit of flag is set, not only when all are: Flags 5 with flag 6 gives
            // 4, so true. A flag of 0 is always false.
            return (Flags & flag) > 0;
        }
    }
}
