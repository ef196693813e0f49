using System.Runtime.CompilerServices;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Provides means to build a SQL statement on the fly.
    /// </summary>
    internal sealed class GenernalSqlBuilder : SqlBuilder
    {
        public GenernalSqlBuilder(Dialect dialect) : base(dialect)
        {
            // A null dialect, or one with no rebuild options, falls back to a clone of the SQLite
            // defaults. A dialect's own options are used without cloning.
            bool flag = ((dialect == null) || (dialect.GetRebuildOptions() == null));
            if (!flag)
            {
                base.SetBuildOptions(dialect.GetRebuildOptions());
            }
            else
            {
                base.SetBuildOptions(RebuildOptions.SQLite.Clone());
            }
        }

        /// <summary>
        /// Clones the current instance of the <see cref="SqlBuilder"/> object.
        /// </summary>
        /// <returns>The new <see cref="SqlBuilder"/> object.</returns>
        public override SqlBuilder Clone()
        {
            // Options are derived again from the dialect, so options set later on this instance do
            // not carry over.
            SqlBuilder result = new GenernalSqlBuilder(GetDialectProcessor());
            return result;
        }
    }
}
