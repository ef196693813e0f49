using System;

using RedshiftProvider;
namespace RedshiftProvider
{
    /// <summary>
    /// Data builder for pgsql.
    /// </summary>
    internal sealed class PgSqlBuilder : EvdeFen.Sql.SqlBuilder
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PgSqlBuilder() : base(null)
        {
            // Each builder takes its own clone of the shared options, so changes made through this
            // builder never reach the shared quoted-name options or the other builders.
            this.SetBuildOptions(RedshiftConnection2.quotedNamedOptions.Clone());
        }
        /// <summary>
        /// Get dialect
        /// </summary>
        public override String GetDialect()
        {
            // This name is what the builder reports as its dialect, and it must stay different
            // from the names of the other PgSQL builders.
            return "PgSQL";
        }
        /// <summary>
        /// Get a copy of this object.
        /// </summary>
        public override EvdeFen.Sql.SqlBuilder Clone()
        {
            // The clone is a fresh builder with new cloned options, so any option changed on this
            // instance is not carried over.
            return new PgSqlBuilder();
        }
    }
}
