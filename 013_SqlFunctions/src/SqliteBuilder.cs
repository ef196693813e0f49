using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Utility for converting a SqlQueryStatement into a specific query syntax
  /// </summary>
  internal sealed class SqliteBuilder : SqlBuilder {
    public SqliteBuilder() : base(null) {
      // Each builder takes its own clone of the shared SQLite options, so changing this instance's
      // options leaves the static preset untouched.
      this.SetBuildOptions(RebuildOptions.SQLite.Clone());
    }

    public override String GetDialect() {
      var result = DEFAULT_DIALECT;
      return result;
    }

    public override SqlBuilder Clone() {
      // Clone builds a fresh builder with default options; options set on this instance are not
      // carried over.
      var result = new SqliteBuilder();
      return result;
    }
  }
}
