using System;

using RedshiftProvider;
namespace RedshiftProvider
{
    /// <summary>
    /// PgSQL SqlBuidler for INT data mode.
    /// </summary>
    internal sealed class PgSqlIntBuilder : EvdeFen.Sql.SqlBuilder
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PgSqlIntBuilder() : base(new PostgresSqlDialect())
        {
            // This builder cloned the shared dollar-quoted options; unlike the other builders, it
            // also passes a PostgreSQL dialect object to the base class.
            SetBuildOptions(RedshiftConnection2.quotedDollarOptions.Clone());
        }
        /// <summary>
        /// Get dialect
        /// </summary>
        public override String GetDialect()
        {
            // This dialect name tells the INT data mode builder apart from the plain PgSQL builder
            // and the PgSQLSys builder.
            return "PgSQL_Int";
        }
        /// <summary>
        /// Get a copy of this object.
        /// </summary>
        public override EvdeFen.Sql.SqlBuilder Clone()
        {
            // Clone builds a new builder from its defaults, so options that were set on this
            // instance are lost in the copy.
            return new PgSqlIntBuilder();
        }
    }
}
