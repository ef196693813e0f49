using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Utility for converting a SqlQueryStatement into a MySQL specific query
  /// </summary>
  internal sealed class MySqlBuilder : SqlBuilder {
    public MySqlBuilder() : base(new MySQLDialect()) {
      // Cloning the MySQL preset keeps per-builder option changes out of the shared
      // RebuildOptions.MySQL value.
      this.SetBuildOptions(RebuildOptions.MySQL.Clone());
    }

    public override String GetDialect() {
      var result = MYSQL_DIALECT;
      return result;
    }

    public override SqlBuilder Clone() {
      // The copy starts from the MySQL preset again, not from this builder's current options.
      var result = new MySqlBuilder();
      return result;
    }
  }
}
