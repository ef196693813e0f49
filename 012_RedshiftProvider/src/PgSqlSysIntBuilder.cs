using System;

using RedshiftProvider;
namespace RedshiftProvider
{
    /// <summary>
    /// Sql builder for pgsqlsys
    /// </summary>
    internal sealed class PgSqlSysIntBuilder : EvdeFen.Sql.SqlBuilder
    {
        /// <summary>
        /// constructor
        /// </summary>
        public PgSqlSysIntBuilder() : base(null)
        {
            // This builder uses the unquoted dollar options, so names it builds are not quoted,
            // and it clones them so the shared copy stays unchanged.
            SetBuildOptions(RedshiftConnection2.unquotedDollarOptions.Clone());
        }
        /// <summary>
        /// Get dialect
        /// </summary>
        public override String GetDialect()
        {
            // This dialect name has to stay separate from "PgSQL_Int", because the two builders
            // use different quoting options.
            return "PgSQLSys_Int";
        }
        /// <summary>
        /// Get a copy of this object.
        /// </summary>
        public override EvdeFen.Sql.SqlBuilder Clone()
        {
            // As with the other builders, the copy starts again from cloned defaults and keeps no
            // changes from this instance.
            return new PgSqlSysIntBuilder();
        }
    }
}
