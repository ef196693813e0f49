/*
 * Describes DB2 to the SQL layer: fixed type names for each value kind, double-quoted identifiers,
 * one shared Dialect for rendering statements, and a MERGE statement generator. The capability
 * flags report auto-increment support but no schema-qualified names and no batch updates, and
 * FormatSchemaName throws to match. CreateDialect returns a new instance of this class, and
 * subclasses override it to keep their own type.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
internal class Db2Dialect2 : DialectSupport
{
  /// <summary>
  /// Shared by every instance, so GetSqlDialect and BuildStatement both hand out this one object.
  /// </summary>
  private static EvdeFen.Sql.Dialect dialect = new Db2Dialect();

  public override EvdeFen.Sql.Dialect GetSqlDialect()
  {
    return dialect;
  }

  public override string GetNumberTypeName()
  {
    return "DOUBLE";
  }

  public override string GetTimestampTypeName()
  {
    return "DATETIME";
  }

  public override string GetDecimalTypeName(int precision, int scale)
  {
    // Precision and scale are ignored, so every decimal column is declared as plain DECIMAL.
    return "DECIMAL";
  }

  protected internal override int GetMaxNameLength()
  {
    return 31;
  }

  public override string GetDoubleTypeName()
  {
    return "DOUBLE";
  }

  public override string GetIntegerTypeName()
  {
    return "INT";
  }

  public override string GetSmallIntTypeName()
  {
    return "SMALLINT";
  }

  public override string GetBooleanTypeName()
  {
    return "BIT";
  }

  public override string GetBinaryTypeName()
  {
    return "BLOB";
  }

  /// <summary>
  /// The flag is ignored: a size of 50 gives VARCHAR(50).
  /// </summary>
  public override string GetSizedTypeName(bool flag, int size)
  {
    return "VARCHAR(" + size + ")";
  }

  public override string GetTimeTypeName()
  {
    return "TIME";
  }

  public override string GetProviderName()
  {
    return "IBM.Data.DB2";
  }

  public override string GetIdentifierFormat()
  {
    return "\"{0}\"";
  }

  protected internal override DialectSupport CreateDialect()
  {
    return new Db2Dialect2();
  }

  public override object AdjustParameterValue(object value, System.Data.DbType dbType)
  {
    return value;
  }

  public override bool SupportsAutoIncrement()
  {
    return true;
  }

  public override bool SupportsSchemaQualifiedNames()
  {
    return false;
  }

  public override bool SupportsBatchUpdates()
  {
    return false;
  }

  public override string FormatSchemaName(string schema, string table)
  {
    // Schema-qualified names are not supported, matching SupportsSchemaQualifiedNames returning
    // false, so any call raises the exception built by ErrorMessages3.
    throw ErrorMessages3.CreateException(404);
  }

  public override string BuildStatement(EvdeFen.Sql.SqlParser parser)
  {
    // The parsed statement is rendered through the shared DB2 Dialect, with this object's build
    // options applied before Build.
    EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder(GetSqlDialect());
    sqlBuilder.SetBuildOptions(GetBuildOptions());
    return sqlBuilder.Build(parser.GetStatement());
  }

  public override string GetDialectVersion()
  {
    return "9.7.0";
  }

  /// <summary>
  /// Builds one MERGE from a source table into a target. Columns whose positions are in keyIndexes
  /// form the ON condition, the other columns form UPDATE SET, and every column is inserted. Table
  /// names are inserted as given, and column names go through QuoteIdentifier. Example: columns id
  /// and name with keyIndexes {0} give MERGE INTO T AS A USING S AS B ON (A.id=B.id) WHEN MATCHED
  /// THEN UPDATE SET A.name=B.name WHEN NOT MATCHED THEN INSERT (id,name) VALUES (B.id,B.name);
  /// </summary>
  public override string BuildMergeStatement(string targetTable, string sourceTable, RecordList<string> columns, int[] keyIndexes)
  {
    SqlTextBuilder onClause = new SqlTextBuilder();
    SqlTextBuilder updateSet = new SqlTextBuilder();
    SqlTextBuilder insertColumns = new SqlTextBuilder();
    SqlTextBuilder insertValues = new SqlTextBuilder();
    for (int i = 0; i < columns.CountItems(); i++) {
      string column = columns.GetAt(i);
      if (insertColumns.Length() > 0)
      {
        insertColumns.Append(",");
      }
      insertColumns.Append(QuoteIdentifier(column));
      bool isKey = false;
      for (int k = 0; k < keyIndexes.Length; k++) {
        if (keyIndexes[k] != i) {
          continue;
        }

        isKey = true;
        if (onClause.Length() > 0)
        {
          onClause.Append(" AND ");
        }
        onClause.Append("A.").Append(QuoteIdentifier(column)).Append("=").Append("B.").Append(QuoteIdentifier(column));
      }

      if (!isKey) {
        if (updateSet.Length() > 0)
        {
          updateSet.Append(",");
        }
        updateSet.Append("A.").Append(QuoteIdentifier(column)).Append("=").Append("B.").Append(QuoteIdentifier(column));
      }
      if (insertValues.Length() > 0)
      {
        insertValues.Append(",");
      }
      insertValues.Append("B.").Append(QuoteIdentifier(column));
    }

    // When every column is a key, the WHEN MATCHED branch is left out, because an empty SET list
    // would not be valid SQL.
    return "MERGE INTO " + targetTable + " AS A USING " + sourceTable + " AS B ON (" + onClause
      .ToString() + ")" + ((updateSet.Length() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + updateSet
      .ToString()) : "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns
      .ToString() + ") VALUES (" + insertValues
      .ToString() + ");";
  }
}
}
