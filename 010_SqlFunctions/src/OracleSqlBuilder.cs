/*
 * SQL builder for Oracle: uses OracleDialect and a Clone() of RebuildOptions.Oracle, reports
 * ORACLE_DIALECT, and clones by constructing a fresh instance.
 */
using EvdeFen.Sql;
namespace SqlFunctions {
internal sealed class OracleSqlBuilder:SqlBuilder{public OracleSqlBuilder():base(new OracleDialect()){SetBuildOptions(RebuildOptions.Oracle.Clone());}public override string GetDialect(){string dialect=ORACLE_DIALECT;return dialect;}
public override SqlBuilder Clone(){SqlBuilder builder=new OracleSqlBuilder();return builder;}}
}
