using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Utility for converting a SqlQueryStatement into an Oracle specific query
  /// </summary>
  internal sealed class OracleBuilder : SqlBuilder {
    public OracleBuilder() : base(new OracleDialect()) {
      // Cloning the Oracle preset keeps per-builder option changes out of the shared
      // RebuildOptions.Oracle value.
      this.SetBuildOptions(RebuildOptions.Oracle.Clone());
    }

    public override String GetDialect() {
      var result = ORACLE_DIALECT;
      return result;
    }

    public override SqlBuilder Clone() {
      // The copy starts from the Oracle preset again, not from this builder's current options.
      var result = new OracleBuilder();
      return result;
    }
  }
}
