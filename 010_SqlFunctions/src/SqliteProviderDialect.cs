/*
 * Dialect support for a SQLite provider whose name is supplied by the caller and kept in every
 * copy made by CreateDialect. It reports fixed type names and bracketed identifiers, and support
 * for auto-increment, schema-qualified names and batch updates. Statements are built through a
 * builder looked up by the name Sqlite, because GetSqlDialect returns null.
 */
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
internal sealed class SqliteProviderDialect : DialectSupport
{
  private string providerName;

  public SqliteProviderDialect(string providerName)
  {
    this.providerName = providerName;
  }

  public override string GetProviderName() {
    return providerName;
  }

  public override string GetSmallIntTypeName() {
    return "SMALLINT";
  }

  public override string GetBooleanTypeName() {
    return "BIT";
  }

  public override string GetIntegerTypeName() {
    return "INTEGER";
  }

  public override string GetNumberTypeName() {
    return "BIGINT";
  }

  public override string GetDoubleTypeName() {
    return "DOUBLE";
  }

  public override string GetTimeTypeName() {
    return "TIME";
  }

  public override string GetDateTypeName() {
    return "DATE";
  }

  public override string GetTimestampTypeName() {
    return "TIMESTAMP";
  }

  public override string GetBinaryTypeName() {
    return "BINARY";
  }

  /// <summary>
  /// The flag is ignored and the type is always binary: a size of 16 gives BINARY(16).
  /// </summary>
  public override string GetSizedTypeName(bool flag, int size) {
    return StringUtil.Format("{0}({1})", new string[] {
          "BINARY",
          size.ToString()
        });
  }

  /// <summary>
  /// Both precision and scale are written: 10 and 2 give DECIMAL(10, 2).
  /// </summary>
  public override string GetDecimalTypeName(int precision, int scale) {
    return StringUtil.Format("{0}({1}, {2})", new string[] {
          "DECIMAL",
          precision.ToString(),
          scale.ToString()
        });
  }

  public override bool SupportsAutoIncrement() {
    return true;
  }

  public override bool SupportsSchemaQualifiedNames() {
    return true;
  }

  public override bool SupportsBatchUpdates() {
    return true;
  }

  public override string GetIdentifierFormat() {
    return "[{0}]";
  }

  public override DbType MapDbType(DbType dbType) {
    return dbType;
  }

  public override object AdjustParameterValue(object value, DbType dbType) {
    return value;
  }

  public override string BuildStatement(EvdeFen.Sql.SqlParser parser) {
    // The builder is created by name rather than from GetSqlDialect, which returns null for this
    // class.
    EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
    sqlBuilder.SetBuildOptions(GetBuildOptions());
    return sqlBuilder.Build(parser.GetStatement());
  }

  /// <summary>
  /// Copies keep the caller's provider name.
  /// </summary>
  protected internal override DialectSupport CreateDialect() {
    return new SqliteProviderDialect(providerName);
  }

  protected internal override int GetMaxNameLength() {
    return 0;
  }

  public override string FormatSchemaName(string schema, string table) {
    return null;
  }

  public override EvdeFen.Sql.Dialect GetSqlDialect() {
    return null;
  }
}
}
