/*
 * Reads and writes PostgreSQL-specific SQL. ALTER TABLE actions are parsed from tokens into action
 * objects and turned back into clause text. Column definitions map auto-increment columns onto
 * serial types, and key columns become a PRIMARY KEY table constraint. Parsing passes the
 * dataTypes list to the shared type parser, and building quotes names through the shared
 * PostgreSQL RebuildOptions. Whatever is not handled here falls through to the base Dialect.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
internal class PostgreSqlDialect : EvdeFen.Sql.Dialect
{
  /// <summary>
  /// Shared rebuild options that drive identifier quoting and NEGATE rendering in the build methods
  /// below.
  /// </summary>
  private static EvdeFen.Sql.RebuildOptions options = EvdeFen.Sql.RebuildOptions.PostgreSQL;

  /// <summary>
  /// Type names accepted when parsing column definitions and ALTER COLUMN ... TYPE. The list
  /// includes aliases such as int4 and float8 and multi-word names such as double precision.
  /// </summary>
  private static string[] dataTypes = new string[] {
      "bigint", "int8", "bigserial", "serial8", "bit", "bit varying", "varbit", "boolean", "bool", "box", "bytea",
      "character varying", "varchar", "character", "char", "cidr", "circle", "date", "double precision", "float8", "inet", "integer", "int", "int4",
      "interval", "line", "lseg", "macaddr", "money", "numeric", "decimal", "path", "point", "polygon", "real", "float4", "smallint", "int2", "serial", "serial4",
      "text", "time", "timetz", "timestamp", "timestamptz", "tsquery", "tsvector", "txid_snapshot", "uuid", "xml" };

  /// <summary>
  /// Unquoted names fold to lower case, as in PostgreSQL, so MyTable becomes mytable, while a
  /// quoted "MyTable" keeps its case.
  /// </summary>
  public override string ParseIdentifierName(EvdeFen.Sql.SqlToken token)
  {
    if (token.WasQuoted)
    {
      return token.Value;
    }

    return StringUtil.ToLower(token.Value);
  }

  /// <summary>
  /// Renders only the clause that follows ALTER TABLE and the table name, starting with a space,
  /// for example " DROP COLUMN IF EXISTS" and then the quoted column. Other action kinds, and table
  /// actions with options not listed here, go to the base Dialect.
  /// </summary>
  public override string BuildAlterAction(EvdeFen.Sql.AlterAction action)
  {
    if (action is EvdeFen.Sql.AlterTableAction) {
      EvdeFen.Sql.AlterTableAction alterTableAction = (EvdeFen.Sql.AlterTableAction)action;
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns = alterTableAction.GetColumnDefinitions();

      EvdeFen.Sql.SqlAlterOptions alterOption = alterTableAction.GetAlterOption();

      if (alterOption == EvdeFen.Sql.SqlAlterOptions.ADD_COLUMN) {
        // Add, alter and drop each carry exactly one column. An empty or multi-column collection
        // is rejected before any text is built.
        if (columns.Size() != 1)
        {
          throw new LogException("PostgreSqlDialect", "Add column action must have one column definition.");
        }

        SqlTextBuilder builder = new SqlTextBuilder();

        builder.Append(" ADD COLUMN");

        builder.Append(" ").Append(BuildColumnDefinition(columns.Get(0)));
        return builder.ToString();
      }

      if (alterOption == EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN) {
        if (columns.Size() != 1)
        {
          throw new LogException("PostgreSqlDialect", "Alter column action must have one column definition.");
        }

        SqlTextBuilder builder = new SqlTextBuilder();

        builder.Append(" ALTER COLUMN");

        EvdeFen.Sql.SqlColumnDefinition column = columns.Get(0);
        builder.Append(" ").Append(options.QuoteIdentifierWithDot(BracketQuoter.Quote(column.ColumnName, options)));

        // The size and scale factors are written with the type, e.g. numeric(10,2).
        builder.Append(" SET DATA TYPE ").Append(EvdeFen.Sql.DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
        return builder.ToString();
      }

      if (alterOption == EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN) {
        if (columns.Size() != 1)
        {
          throw new LogException("PostgreSqlDialect", "Drop column action must have one column definition.");
        }

        SqlTextBuilder builder = new SqlTextBuilder();

        builder.Append(" DROP COLUMN");
        // Mirrors the IF EXISTS flag that ParseAlterAction records.
        if (alterTableAction.HasIfExistsForColumn())
        {
          builder.Append(" IF EXISTS");
        }
        EvdeFen.Sql.SqlColumnDefinition column = columns.Get(0);
        builder.Append(" ").Append(options.QuoteIdentifierWithDot(BracketQuoter.Quote(column.ColumnName, options)));

        return builder.ToString();
      }
      if (alterOption == EvdeFen.Sql.SqlAlterOptions.RENAME_TABLE) {
        // With the RENAME_TABLE option the action must be a ReNameTableAction, or the cast throws.
        EvdeFen.Sql.ReNameTableAction reNameTableAction = (EvdeFen.Sql.ReNameTableAction)alterTableAction;

        SqlTextBuilder builder = new SqlTextBuilder();

        builder.Append(" RENAME TO");
        builder.Append(" ").Append(options.QuoteIdentifierWithDot(BracketQuoter.Quote(reNameTableAction.GetNameToTable().GetName(), options)));

        return builder.ToString();
      }
      if (alterOption == EvdeFen.Sql.SqlAlterOptions.RENAME_COLUMN) {
        EvdeFen.Sql.ReNameColumnAction reNameColumnAction = (EvdeFen.Sql.ReNameColumnAction)alterTableAction;

        SqlTextBuilder builder = new SqlTextBuilder();

        builder.Append(" RENAME COLUMN");
        // Emits RENAME COLUMN old TO new. Only the source column's own name is written, not its
        // table or schema parts.
        builder.Append(" ").Append(options.QuoteIdentifierWithDot(BracketQuoter.Quote(reNameColumnAction.GetSrcColumn().GetColumnName(), options)));

        builder.Append(" TO ").Append(options.QuoteIdentifierWithDot(BracketQuoter.Quote(reNameColumnAction.GetNameToColumn().GetColumnName(), options)));

        return builder.ToString();
      }
    }
    return base.BuildAlterAction(action);
  }

  /// <summary>
  /// Peeks at the first token without consuming it, so the base parser still sees that token when
  /// none of ADD, ALTER, DROP or RENAME match.
  /// </summary>
  public override EvdeFen.Sql.AlterAction ParseAlterAction(EvdeFen.Sql.SqlTokenizer tokenizer) {
    EvdeFen.Sql.SqlToken token = tokenizer.LookaheadToken2();

    if (token.Equals("ADD")) {
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();

      // Consumes ADD. COLUMN is optional, so ADD x int and ADD COLUMN x int parse the same way.
      tokenizer.NextToken();

      token = tokenizer.LookaheadToken2();
      if (token.Equals("COLUMN")) {
        tokenizer.NextToken();
      }

      columns.Add(ParseColumnDefinition(tokenizer));

      EvdeFen.Sql.AlterAction action = new EvdeFen.Sql.AddColumnAction(columns, false, false);
      return action;
    }

    if (token.Equals("ALTER")) {
      tokenizer.NextToken();

      // Unlike the ADD branch, this uses NextToken, so once COLUMN is skipped the token holds the
      // column name.
      token = tokenizer.NextToken();

      if (token.Equals("COLUMN")) {
        token = tokenizer.NextToken();
      }

      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
      EvdeFen.Sql.SqlColumnDefinition column = new EvdeFen.Sql.SqlColumnDefinition();

      column.ColumnName = EvdeFen.Sql.DialectUtilities.ParseIdentifierName(token, this);

      token = tokenizer.LookaheadToken2();
      // SET must be followed by DATA. After both are consumed, the token is a lookahead that
      // should be TYPE. A plain ALTER c TYPE t skips this block.
      if (token.Equals("SET")) {
        tokenizer.NextToken();
        token = tokenizer.LookaheadToken2();
        if (token.Equals("DATA")) {
          tokenizer.NextToken();
          token = tokenizer.LookaheadToken2();
        } else {
          // Any other SET form, such as SET DEFAULT, gives null instead of an action.
          return null;
        }
      }

      if (token.Equals("TYPE")) {
        tokenizer.NextToken();

        EvdeFen.Sql.DataTypeDefinition typeDefinition = EvdeFen.Sql.DialectUtilities.ParseDataType(tokenizer, dataTypes);

        column.DataType = typeDefinition.GetDataType();
        // Only the first factor is kept, as ColumnSize: numeric(10,2) gives a size of 10.
        if (typeDefinition.GetFactors().Length >= 1)
        {
          column.ColumnSize = typeDefinition.GetFactors()[0];
        }

        columns.Add(column);

        return new EvdeFen.Sql.AlterColumnAction(columns);
      }

      // Alter forms that lack TYPE also give null.
      return null;
    }

    if (token.Equals("DROP")) {
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
      EvdeFen.Sql.SqlColumnDefinition column = new EvdeFen.Sql.SqlColumnDefinition();

      tokenizer.NextToken();

      // The token after DROP is consumed. COLUMN and IF EXISTS are each optional, so DROP IF
      // EXISTS c and DROP COLUMN c both reach the name.
      token = tokenizer.NextToken();

      if (token.Equals("COLUMN")) {
        token = tokenizer.NextToken();
      }

      bool ifExists = false;

      if (token.Equals("IF")) {
        tokenizer.EnsureNextToken("EXISTS");
        token = tokenizer.NextToken();
        ifExists = true;
      }

      column.ColumnName = EvdeFen.Sql.DialectUtilities.ParseIdentifierName(token, this);

      columns.Add(column);

      return new EvdeFen.Sql.DropColumnAction(columns, ifExists);
    }
    if (token.Equals("RENAME")) {
      tokenizer.NextToken();
      token = tokenizer.LookaheadToken2();

      // RENAME TO gives the table's new name. Any other RENAME is treated as a column rename.
      if (token.Equals("TO")) {
        tokenizer.NextToken();

        token = tokenizer.NextToken();
        string tableName = EvdeFen.Sql.DialectUtilities.ParseIdentifierName(token, this);

        return new EvdeFen.Sql.ReNameTableAction(new EvdeFen.Sql.SqlTable(tableName));
      }

      string catalog = null;
      string schema = null;
      string table = null;
      string columnName = null;

      // The optional COLUMN keyword after RENAME is skipped before the name parts are read.
      token = tokenizer.LookaheadToken2();
      if (token.Equals("COLUMN")) {
        tokenizer.NextToken();
      }

      string[] parts = SqlTokenizerHelper.ParseIdentifierNames(tokenizer, this);

      // Maps the dotted name parts: s.t.c sets schema s, table t and column c; t.c sets the table
      // and column; a single part sets only the column. The catalog is never filled.
      if (parts.Length == 3) {
        schema = parts[0];
        table = parts[1];
        columnName = parts[2];
      }
      else if (parts.Length == 2) {
        table = parts[0];
        columnName = parts[1];
      }
      else if (parts.Length == 1) {
        columnName = parts[0];
      }
      else {
        // Any other number of parts is reported with the parts joined by commas.
        throw new LogException("PostgreSQLDialect", "Invalid column name : " + StringUtil.Join(",", parts));
      }

      // TO is required, and the new name is read from the single token after it.
      tokenizer.EnsureNextToken("TO");

      token = tokenizer.NextToken();
      string newColumnName = EvdeFen.Sql.DialectUtilities.ParseIdentifierName(token, this);

      return new EvdeFen.Sql.ReNameColumnAction(new EvdeFen.Sql.SqlGeneralColumn(new EvdeFen.Sql.SqlTable(catalog, schema, table), columnName), new EvdeFen.Sql.SqlGeneralColumn(newColumnName));
    }

    return base.ParseAlterAction(tokenizer);
  }

  /// <summary>
  /// Writes the quoted name and then the type. When AutoIncrement is set, the type is replaced by
  /// serial for integer or bigserial for bigint, compared without case, and any other type is
  /// refused. Example: an auto-increment column id of type INTEGER gives the quoted id followed by
  /// serial.
  /// </summary>
  public override string BuildColumnDefinition(EvdeFen.Sql.SqlColumnDefinition column) {
    SqlTextBuilder builder = new SqlTextBuilder();
    builder.Append(options.QuoteIdentifierWithDot(BracketQuoter.Quote(column.ColumnName, options)));

    if (StringUtil.IsNullOrEmpty(column.AutoIncrement)) {
      builder.Append(" ").Append(EvdeFen.Sql.DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
    }
    else if (StringUtil.EqualsIgnoreCase(column.DataType, "integer")) {
      builder.Append(" serial");
    }
    else if (StringUtil.EqualsIgnoreCase(column.DataType, "bigint")) {
      builder.Append(" bigserial");
    }
    else {
      throw new LogException("PostgreSQLDialect", "The datatype \"" + column.DataType + "\" does not support auto increment.");
    }

    // The default is appended as is, so it must already be SQL text such as 0 or 'x'.
    if (!StringUtil.IsNullOrEmpty(column.DefaultValue))
    {
      builder.Append(" DEFAULT ").Append(column.DefaultValue);
    }
    return builder.ToString();
  }

  /// <summary>
  /// Collects key columns in collection order: keys a and b give PRIMARY KEY(a, b) with each name
  /// quoted. The prefix is inserted after the loop so that a list with no keys can fall back to the
  /// base Dialect.
  /// </summary>
  public override string BuildTableConstraint(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns) {
    SqlTextBuilder builder = new SqlTextBuilder();

    using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumnDefinition> sqlCollectionEnum = columns.GetEnumerator()) {
      while (sqlCollectionEnum.MoveNext()) {
        EvdeFen.Sql.SqlColumnDefinition column = sqlCollectionEnum.Current;
        if (column.IsKey) {
          if (builder.Length() > 0)
          {
            builder.Append(", ");
          }
          builder.Append(options.QuoteIdentifierWithDot(BracketQuoter.Quote(column.ColumnName, options)));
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

  public override EvdeFen.Sql.SqlColumnDefinition ParseColumnDefinition(EvdeFen.Sql.SqlTokenizer tokenizer) {
    // Delegates to the shared parser with this dialect's type list and name rules.
    EvdeFen.Sql.SqlColumnDefinition column = EvdeFen.Sql.DialectUtilities.ParseColumnDefinition(tokenizer, dataTypes, this);

    return column;
  }

  /// <summary>
  /// A formula column named NEGATE, matched without case, is rendered by a new builder bound to
  /// this dialect and the PostgreSQL options. Every other term uses the base rendering.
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
