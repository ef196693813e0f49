/*
 * Adapts the generic Dialect to SQLite, where ALTER TABLE may only add a column. Alter column and
 * drop column are rejected with a LogException both when parsing and when building. Identifiers
 * are escaped by doubling the closing quote character, and a NEGATE formula column is rendered
 * with the SQLite rebuild options.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
internal class SqliteDialect : EvdeFen.Sql.Dialect
{
  private static EvdeFen.Sql.RebuildOptions options = EvdeFen.Sql.RebuildOptions.SQLite;

  /// <summary>
  /// For ADD_COLUMN the result is " ADD" followed directly by the shared column definition text.
  /// Options not listed here reach the base Dialect.
  /// </summary>
  public override string BuildAlterAction(EvdeFen.Sql.AlterAction action) {
    if (action is EvdeFen.Sql.AlterTableAction) {
      EvdeFen.Sql.AlterTableAction alterTableAction = (EvdeFen.Sql.AlterTableAction)action;
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns = alterTableAction.GetColumnDefinitions();

      if (alterTableAction.GetAlterOption() == EvdeFen.Sql.SqlAlterOptions.ADD_COLUMN) {

        SqlTextBuilder builder = new SqlTextBuilder();

        builder.Append(" ADD");

        // The one-column check runs after the builder is started, but on failure the partial text
        // is discarded along with the exception.
        if (columns.Size() != 1)
        {
          throw new LogException("NativeSqliteDialect", "Add column action must have one column definition.");
        }

        builder.Append(EvdeFen.Sql.DialectUtilities.BuildColumnDefinition(columns.Get(0), options));
        return builder.ToString();
      }

      if (alterTableAction.GetAlterOption() == EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN) {
        throw new LogException("NativeSqliteDialect", "The Sqlite does not support alter column action.");
      }
      if (alterTableAction.GetAlterOption() == EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN)
      {
        throw new LogException("NativeSqliteDialect", "The Sqlite does not support drop column action.");
      }
    }
    return base.BuildAlterAction(action);
  }

  public override EvdeFen.Sql.AlterAction ParseAlterAction(EvdeFen.Sql.SqlTokenizer tokenizer) {
    EvdeFen.Sql.SqlToken token = tokenizer.LookaheadToken2();

    // Consumes ADD and an optional COLUMN, then reads exactly one column definition.
    if (token.Equals("ADD")) {
      tokenizer.NextToken();

      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
      // An optional COLUMN keyword is skipped here before the column definition is read.
      if (tokenizer.LookaheadToken2().Equals("COLUMN")) {
        tokenizer.NextToken();
      }
      columns.Add(ParseColumnDefinition(tokenizer));

      EvdeFen.Sql.AlterAction action = new EvdeFen.Sql.AddColumnAction(columns, false, false);
      return action;
    }

    // Rejected at parse time as well, so such statements fail before any action object exists.
    if (token.Equals("ALTER"))
    {
      throw new LogException("NativeSqliteDialect", "The Sqlite does not support alter column action.");
    }
    if (token.Equals("DROP"))
    {
      throw new LogException("NativeSqliteDialect", "The Sqlite does not support drop column action.");
    }
    return base.ParseAlterAction(tokenizer);
  }

  /// <summary>
  /// Escapes without adding outer quotes: each closing-quote character is doubled, so with null
  /// quotes, which default to a double quote, a"b becomes a""b. A null or empty name, or an empty
  /// quote string, returns the name unchanged.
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

    // Only the first character of the closing quote matters, so a ] close doubles each ].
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

  /// <summary>
  /// NEGATE formula columns, matched without case, get a builder bound to this dialect and the
  /// SQLite options.
  /// </summary>
  public override string WriteTerm(EvdeFen.Sql.SqlExpression expression)
  {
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
