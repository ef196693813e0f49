/*
 * SQL builder for MySQL: uses MySQLDialect and a Clone() of RebuildOptions.MySQL, reports
 * MYSQL_DIALECT, and clones by constructing a fresh instance.
 */
using EvdeFen.Sql;
namespace SqlFunctions {
internal sealed class MySqlSqlBuilder:SqlBuilder{public MySqlSqlBuilder():base(new MySQLDialect()){SetBuildOptions(RebuildOptions.MySQL.Clone());}public override string GetDialect(){string dialect=MYSQL_DIALECT;return dialect;}
public override SqlBuilder Clone(){SqlBuilder builder=new MySqlSqlBuilder();return builder;}}
}
