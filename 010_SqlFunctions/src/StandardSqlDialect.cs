/*
 * Generic SQL dialect whose options carry the format strings "{0}" and @{0}. It parses and builds
 * simple column definitions with an optional PRIMARY KEY and NOT NULL. The column and constraint
 * builders escape names with EncodeIdentifier, using the options' open and close quotes, and then
 * quote them with QuoteIdentifierWithDot. NEGATE formula columns are rendered with the same
 * options.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
internal class StandardSqlDialect : EvdeFen.Sql.Dialect
{
  private static EvdeFen.Sql.RebuildOptions options = new EvdeFen.Sql.RebuildOptions("\"{0}\"", "@{0}", true, false, true, true, false);

  /// <summary>
  /// Each closing-quote character is doubled and no outer quotes are added: with null quotes, a"b
  /// becomes a""b. Only the first character of closeQuote counts, and an empty quote string or an
  /// empty name returns the name unchanged.
  /// </summary>
  public override string EncodeIdentifier(string identifier, string openQuote, string closeQuote)
  {
    if (StringUtil.IsNullOrEmpty(identifier))
    {
      return identifier;
    }

    if ((openQuote != null && 0 == openQuote.Length) || (closeQuote != null &&
      0 == closeQuote.Length))
    {
      return identifier;
    }

    if (openQuote == null || null == closeQuote) {
      openQuote = "\"";
      closeQuote = "\"";
    }

    char close = closeQuote[0];

    SqlTextBuilder builder = new SqlTextBuilder();
    for (int i = 0; i < identifier.Length; i++) {
      char ch = identifier[i];
      if (ch == close)
      {
        builder.Append(ch);
      }
      builder.Append(ch);
    }
    return builder.ToString();
  }

  public override string BuildColumnDefinition(EvdeFen.Sql.SqlColumnDefinition column)
  {
    string[] quotes = options.GetOpenCloseQuote();

    SqlTextBuilder builder = new SqlTextBuilder();

    // The definition starts with a space, so callers can append it straight after a keyword.
    builder.Append(" ").Append(options.QuoteIdentifierWithDot(EncodeIdentifier(column.ColumnName, quotes[0], quotes[1])));

    builder.Append(" ").Append(
        EvdeFen.Sql.DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));

    // A key column is always written NOT NULL, even if IsNullable is true.
    if (!column.IsNullable || column.IsKey)
    {
      builder.Append(" NOT NULL");
    }
    // AutoIncrement holds SQL text that is appended as is after the type.
    if (!column.AutoIncrement.Equals(""))
    {
      builder.Append(" ").Append(column.AutoIncrement);
    }
    if (!StringUtil.IsNullOrEmpty(column.DefaultValue))
    {
      builder.Append(" DEFAULT ").Append(column.DefaultValue);
    }
    return builder.ToString();
  }

  /// <summary>
  /// Reads the name, the type with up to two factors, then PRIMARY KEY, then NOT NULL, in that
  /// fixed order. Example: id DECIMAL(10,2) PRIMARY KEY NOT NULL sets size 10, scale 2, the key
  /// flag and not nullable. NOT NULL written before PRIMARY KEY leaves PRIMARY KEY unread.
  /// </summary>
  public override EvdeFen.Sql.SqlColumnDefinition ParseColumnDefinition(EvdeFen.Sql.SqlTokenizer tokenizer) {
    EvdeFen.Sql.SqlToken token = tokenizer.NextToken();

    EvdeFen.Sql.SqlColumnDefinition column = new EvdeFen.Sql.SqlColumnDefinition();
    column.ColumnName = ParseIdentifierName(token);

    // No type list is passed, so the type is parsed without a dialect-specific list of names.
    EvdeFen.Sql.DataTypeDefinition typeDefinition = EvdeFen.Sql.DialectUtilities.ParseDataType(tokenizer, null);
    column.DataType = typeDefinition.GetDataType();
    if (typeDefinition.GetFactors().Length >= 1)
    {
      column.ColumnSize = typeDefinition.GetFactors()[0];
    }
    if (typeDefinition.GetFactors().Length >= 2)
    {
      column.Scale = typeDefinition.GetFactors()[1];
    }

    token = tokenizer.LookaheadToken2();
    if (token.Equals("PRIMARY")) {
      tokenizer.NextToken();
      // PRIMARY must be followed by KEY, which EnsureNextToken checks and consumes.
      tokenizer.EnsureNextToken("KEY");
      column.IsKey = true;
    }

    token = tokenizer.LookaheadToken2();
    if (token.Equals("NOT")) {
      tokenizer.NextToken();
      tokenizer.EnsureNextToken("NULL");
      column.IsNullable = false;
    }

    return column;
  }

  /// <summary>
  /// Key columns a and b give PRIMARY KEY(a, b), with each name escaped and quoted. With no key
  /// columns the base Dialect decides.
  /// </summary>
  public override string BuildTableConstraint(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns) {
    string[] quotes = options.GetOpenCloseQuote();

    SqlTextBuilder builder = new SqlTextBuilder();

    using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumnDefinition> sqlCollectionEnum = columns.GetEnumerator()) {
      while (sqlCollectionEnum.MoveNext()) {
        EvdeFen.Sql.SqlColumnDefinition column = sqlCollectionEnum.Current;
        if (column.IsKey) {
          if (builder.Length() > 0)
          {
            builder.Append(", ");
          }
          builder.Append(options.QuoteIdentifierWithDot(EncodeIdentifier(column.ColumnName, quotes[0], quotes[1])));
        }
      }
    }
    if (builder.Length() > 0) {
      builder.Insert(0, "PRIMARY KEY(");
      builder.Append(")");
      return builder.ToString();
    }

    return base.BuildTableConstraint(columns);
  }

  /// <summary>
  /// NEGATE formula columns, matched without case, are rendered by a builder bound to this dialect
  /// and these options.
  /// </summary>
  public override string WriteTerm(EvdeFen.Sql.SqlExpression expression) {
    if (expression is EvdeFen.Sql.SqlFormulaColumn) {
      EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)expression;
      if (StringUtil.EqualsIgnoreCase(formula.GetColumnName(), "NEGATE"))
      {
        EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder(this);
        sqlBuilder.SetBuildOptions(options);
        return EvdeFen.Sql.DialectUtilities.BuildNegateColumn(formula, sqlBuilder);
      }
    }
    return base.WriteTerm(expression);
  }
}
}
