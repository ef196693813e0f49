/*
 * SQL builder for SQLite: passes no dialect object to the base, uses a Clone() of
 * RebuildOptions.SQLite, reports DEFAULT_DIALECT, and clones by constructing a fresh instance.
 */
using EvdeFen.Sql;
namespace SqlFunctions {
internal sealed class SqliteSqlBuilder:SqlBuilder{public SqliteSqlBuilder():base(null){SetBuildOptions(RebuildOptions.SQLite.Clone());}public override string GetDialect(){string dialect=DEFAULT_DIALECT;return dialect;}
public override SqlBuilder Clone(){SqlBuilder builder=new SqliteSqlBuilder();return builder;}}
}
