/*
 * Implements dialect-specific SQL generation for several databases. One dialect parses and
 * rebuilds DB2 ALTER TABLE actions, column definitions and NEGATE terms. A family of type maps
 * supplies column type names, identifier quoting, parameter conversion and rename, merge and
 * paging statements for SQL Server, standard SQL and their ODBC variants. For SQL Server, SELECT
 * statements are first normalized, then rewritten by a nested SqlModifier, and only then rendered,
 * with LIMIT/OFFSET expressed through ROW_NUMBER. Each type map hands out a dialect object and can
 * clone itself through CreateTypeMap.
 */
using System;
using System.Data;

namespace SqlFunctions
{
  /// <summary>
  /// DB2 dialect: turns tokens into ALTER actions and column definitions, and turns them back into
  /// DB2 text. Every identifier it writes passes through the shared DB2 RebuildOptions.
  /// </summary>
  internal class Db2Dialect : EvdeFen.Sql.Dialect
  {
    /// <summary>
    /// Produces text only when the table has an alias; otherwise the builder is returned untouched.
    /// The alias is quoted through the DB2 options, so a quoted alias survives a parse/build round
    /// trip.
    /// </summary>
    public override string BuildTableAlias(EvdeFen.Sql.SqlTable table)
    {
      SqlTextBuilder builder = new SqlTextBuilder();
      if (table.HasAlias())
      {
        builder.Ym(" ");
        builder.Ym(Db2Options.QuoteIdentifierWithDot(table.GetAlias()));
      }
      return builder.ToString();
    }

    /// <summary>
    /// Quoted identifiers keep their exact spelling. Unquoted ones go through StringUtil.XJ, so the
    /// two forms of the same name are handled differently.
    /// </summary>
    public override string ParseIdentifierName(EvdeFen.Sql.SqlToken token)
    {
      if (token.WasQuoted)
      {
        return token.Value;
      }
      return StringUtil.XJ(token.Value);
    }

    /// <summary>
    /// Handles only AlterTableAction with one of four options; any other action or option falls
    /// through to the base dialect. ADD, ALTER and DROP each require exactly one column definition
    /// and throw LogException otherwise.
    /// </summary>
    public override string BuildAlterAction(EvdeFen.Sql.AlterAction action)
    {
      if (action is EvdeFen.Sql.AlterTableAction)
      {
        EvdeFen.Sql.AlterTableAction tableAction = (EvdeFen.Sql.AlterTableAction)action;
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns = tableAction.GetColumnDefinitions();
        EvdeFen.Sql.SqlAlterOptions option = tableAction.GetAlterOption();
        SqlTextBuilder builder;
        EvdeFen.Sql.SqlColumnDefinition column;

        if (option == EvdeFen.Sql.SqlAlterOptions.ADD_COLUMN)
        {
          if (columns.Size() != 1)
          {
            throw new LogException("DB2Dialect", "Add column action must have one column definition.");
          }
          builder = new SqlTextBuilder();
          builder.Ym(" ADD");
          // The column text comes from BuildColumnDefinition, so type, NOT NULL and DEFAULT all
          // follow that method's rules.
          builder.Ym(BuildColumnDefinition(columns.Get(0)));
          return builder.ToString();
        }

        if (option == EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN)
        {
          if (columns.Size() != 1)
          {
            throw new LogException("DB2Dialect", "Alter column action must have one column definition.");
          }
          builder = new SqlTextBuilder();
          builder.Ym(" ALTER");
          column = columns.Get(0);
          // The column name is bracket-processed with the DB2 options and then quoted. Only the
          // data type is emitted after SET DATA TYPE, so nullability and default are not changed
          // by this form.
          builder.Ym(" ").Ym(Db2Options.QuoteIdentifierWithDot(BracketQuoter.l(column.ColumnName, Db2Options)));
          builder.Ym(" SET DATA TYPE ").Ym(EvdeFen.Sql.DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
          return builder.ToString();
        }

        if (option == EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN)
        {
          builder = new SqlTextBuilder();
          builder.Ym(" DROP");
          if (columns.Size() != 1)
          {
            throw new LogException("DB2Dialect", "Drop column action must have one column definition.");
          }
          column = columns.Get(0);
          builder.Ym(" ").Ym(Db2Options.QuoteIdentifierWithDot(BracketQuoter.l(column.ColumnName, Db2Options)));
          return builder.ToString();
        }

        if (option == EvdeFen.Sql.SqlAlterOptions.RENAME_COLUMN)
        {
          // A RENAME_COLUMN option is assumed to come from a ReNameColumnAction; the cast throws
          // if another AlterTableAction carries this option.
          EvdeFen.Sql.ReNameColumnAction renameAction = (EvdeFen.Sql.ReNameColumnAction)action;
          builder = new SqlTextBuilder();
          builder.Ym(" RENAME COLUMN");
          builder.Ym(" ").Ym(Db2Options.QuoteIdentifierWithDot(BracketQuoter.l(renameAction.GetSrcColumn().GetColumnName(), Db2Options)));
          builder.Ym(" TO ").Ym(Db2Options.QuoteIdentifierWithDot(BracketQuoter.l(renameAction.GetNameToColumn().GetColumnName(), Db2Options)));
          return builder.ToString();
        }
      }
      return base.BuildAlterAction(action);
    }

    /// <summary>
    /// Chooses a branch by peeking at the next token with LookaheadToken2 and consuming it only
    /// once matched. Unrecognised keywords are left in place for the base dialect.
    /// </summary>
    public override EvdeFen.Sql.AlterAction ParseAlterAction(EvdeFen.Sql.SqlTokenizer tokenizer)
    {
      EvdeFen.Sql.SqlToken token = tokenizer.LookaheadToken2();
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns;
      EvdeFen.Sql.SqlColumnDefinition column;

      if (token.Equals("ADD"))
      {
        columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
        tokenizer.NextToken();
        // ParseColumnDefinition reads the very next token as the column name, followed by the type
        // and the optional PRIMARY KEY / NOT NULL.
        columns.Add(ParseColumnDefinition(tokenizer));
        return new EvdeFen.Sql.AddColumnAction(columns, false, false);
      }

      if (token.Equals("ALTER"))
      {
        columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
        tokenizer.NextToken();
        // The COLUMN keyword is optional here, so both "ALTER COLUMN c" and "ALTER c" reach the
        // name token.
        token = tokenizer.LookaheadToken2();
        if (token.Equals("COLUMN"))
        {
          tokenizer.NextToken();
        }
        token = tokenizer.NextToken();
        column = new EvdeFen.Sql.SqlColumnDefinition();
        column.ColumnName = EvdeFen.Sql.DialectUtilities.ParseIdentifierName(token, this);
        token = tokenizer.LookaheadToken2();
        // Only ALTER [COLUMN] <column> SET DATA TYPE is recognised. Any other ALTER form is
        // rejected, since the column name has already been consumed.
        if (token.Equals("SET"))
        {
          tokenizer.NextToken();
          token = tokenizer.LookaheadToken2();
          if (token.Equals("DATA"))
          {
            tokenizer.NextToken();
            tokenizer.EnsureNextToken("TYPE");
            EvdeFen.Sql.DataTypeDefinition dataType = EvdeFen.Sql.DialectUtilities.ParseDataType(tokenizer, DataTypeNames);
            column.DataType = dataType.GetDataType();
            // Only the first type factor is copied, as ColumnSize. For example, DECIMAL(10,2)
            // gives a ColumnSize of 10 and no Scale.
            if (dataType.GetFactors().Length >= 1)
            {
              column.ColumnSize = dataType.GetFactors()[0];
            }
            columns.Add(column);
            return new EvdeFen.Sql.AlterColumnAction(columns);
          }
        }
        throw new LogException("DB2Dialect", "Alter column action must be followed by SET DATA TYPE.");
      }
      else if (token.Equals("DROP"))
      {
        columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
        tokenizer.NextToken();
        // The token right after DROP is taken as the column name; no optional COLUMN keyword is
        // skipped in this branch.
        token = tokenizer.NextToken();
        column = new EvdeFen.Sql.SqlColumnDefinition();
        column.ColumnName = EvdeFen.Sql.DialectUtilities.ParseIdentifierName(token, this);
        columns.Add(column);
        return new EvdeFen.Sql.DropColumnAction(columns, false);
      }
      else if (token.Equals("RENAME"))
      {
        tokenizer.NextToken();
        token = tokenizer.LookaheadToken2();
        if (token.Equals("COLUMN"))
        {
          tokenizer.NextToken();
        }
        string catalog = null;
        string schema = null;
        string tableName = null;
        string columnName = null;
        tokenizer.NextToken();
        // The qualified name is split into parts. The count decides the mapping: 3 parts are
        // schema.table.column, 2 are table.column, 1 is just the column, and any other count
        // throws. Catalog always stays null.
        string[] parts = SqlTokenizerHelper.qL(tokenizer, this);
        if (parts.Length == 3)
        {
          schema = parts[0];
          tableName = parts[1];
          columnName = parts[2];
        }
        else if (parts.Length == 2)
        {
          tableName = parts[0];
          columnName = parts[1];
        }
        else if (parts.Length == 1)
        {
          columnName = parts[0];
        }
        else
        {
          throw new LogException("DB2Dialect", "Invalid column name : " + StringUtil.KR(",", parts));
        }
        tokenizer.EnsureNextToken("TO");
        token = tokenizer.NextToken();
        string newName = EvdeFen.Sql.DialectUtilities.ParseIdentifierName(token, this);
        // The source column carries the table qualification, while the target is a bare name built
        // only from the identifier after TO.
        return new EvdeFen.Sql.ReNameColumnAction(new EvdeFen.Sql.SqlGeneralColumn(new EvdeFen.Sql.SqlTable(catalog, schema, tableName), columnName), new EvdeFen.Sql.SqlGeneralColumn(newName));
      }
      return base.ParseAlterAction(tokenizer);
    }

    /// <summary>
    /// Emits " name type", then " NOT NULL" unless the column is nullable and not a key. Traced:
    /// nullable non-key gives no NOT NULL; a key column always gets NOT NULL, even when IsNullable
    /// is true.
    /// </summary>
    public override string BuildColumnDefinition(EvdeFen.Sql.SqlColumnDefinition column)
    {
      SqlTextBuilder builder = new SqlTextBuilder();
      builder.Ym(" ").Ym(QuoteColumnName(column.ColumnName));
      builder.Ym(" ").Ym(EvdeFen.Sql.DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
      if (!(column.IsNullable && !column.IsKey))
      {
        builder.Ym(" NOT NULL");
      }
      if (!StringUtil.Xh(column.DefaultValue))
      {
        // The default value is appended exactly as stored, with no quoting, so callers must supply
        // it as valid SQL literal text.
        builder.Ym(" DEFAULT ").Ym(column.DefaultValue);
      }
      return builder.ToString();
    }

    /// <summary>
    /// Only columns flagged IsKey contribute, in collection order, with ", " between their quoted
    /// names, and the result is framed by "PRIMARY KEY(" and ")". When no column is a key, the base
    /// implementation decides the result.
    /// </summary>
    public override string BuildTableConstraint(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns)
    {
      SqlTextBuilder builder = new SqlTextBuilder();
      foreach (EvdeFen.Sql.SqlColumnDefinition column in columns)
      {
        if (column.IsKey)
        {
          if (builder.U() > 0)
          {
            builder.Ym(", ");
          }
          builder.Ym(QuoteColumnName(column.ColumnName));
        }
      }
      if (builder.U() > 0)
      {
        builder.OA(0, "PRIMARY KEY(");
        builder.Ym(")");
        return builder.ToString();
      }
      return base.BuildTableConstraint(columns);
    }

    /// <summary>
    /// The expected order is name, data type with optional factors, then PRIMARY KEY, then NOT
    /// NULL. Each clause is peeked before being consumed, so a column with neither clause leaves
    /// the following token for the caller.
    /// </summary>
    public override EvdeFen.Sql.SqlColumnDefinition ParseColumnDefinition(EvdeFen.Sql.SqlTokenizer tokenizer)
    {
      EvdeFen.Sql.SqlToken token = tokenizer.NextToken();
      EvdeFen.Sql.SqlColumnDefinition column = new EvdeFen.Sql.SqlColumnDefinition();
      column.ColumnName = ParseIdentifierName(token);
      EvdeFen.Sql.DataTypeDefinition dataType = EvdeFen.Sql.DialectUtilities.ParseDataType(tokenizer, DataTypeNames);
      column.DataType = dataType.GetDataType();
      if (dataType.GetFactors().Length >= 1)
      {
        column.ColumnSize = dataType.GetFactors()[0];
      }
      // A second factor becomes Scale. For example, DECIMAL(10,2) gives ColumnSize 10 and Scale 2.
      if (dataType.GetFactors().Length >= 2)
      {
        column.Scale = dataType.GetFactors()[1];
      }
      token = tokenizer.LookaheadToken2();
      if (token.Equals("PRIMARY"))
      {
        tokenizer.NextToken();
        // EnsureNextToken demands KEY right after PRIMARY; any other token there fails the parse.
        tokenizer.EnsureNextToken("KEY");
        column.IsKey = true;
      }
      token = tokenizer.LookaheadToken2();
      if (token.Equals("NOT"))
      {
        tokenizer.NextToken();
        tokenizer.EnsureNextToken("NULL");
        // IsNullable is only ever set to false here; when NOT NULL is absent, whatever value
        // SqlColumnDefinition starts with is kept.
        column.IsNullable = false;
      }
      return column;
    }

    /// <summary>
    /// Only formula columns whose name passes the StringUtil.sx check against "NEGATE" get special
    /// handling. They are rendered by a fresh SqlBuilder bound to this dialect and the DB2 options;
    /// all other terms use the base rendering.
    /// </summary>
    public override string WriteTerm(EvdeFen.Sql.SqlExpression expression)
    {
      if (expression is EvdeFen.Sql.SqlFormulaColumn)
      {
        EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)expression;
        if (StringUtil.sx(formula.GetColumnName(), "NEGATE"))
        {
          EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(this);
          builder.SetBuildOptions(Db2Options);
          return EvdeFen.Sql.DialectUtilities.BuildNegateColumn(formula, builder);
        }
      }
      return base.WriteTerm(expression);
    }

    /// <summary>
    /// Shared quoting path for column names, the same sequence used inline in BuildAlterAction.
    /// </summary>
    private string QuoteColumnName(string name)
    {
      return Db2Options.QuoteIdentifierWithDot(BracketQuoter.l(name, Db2Options));
    }

    public Db2Dialect()
    {
    }

    /// <summary>
    /// Static and shared by every DB2 dialect instance; it drives all identifier quoting in this
    /// class.
    /// </summary>
    private static EvdeFen.Sql.RebuildOptions Db2Options = EvdeFen.Sql.RebuildOptions.DB2;
    /// <summary>
    /// The type names ParseDataType accepts, including multi-word names such as "CHARACTER VARYING"
    /// that span several tokens.
    /// </summary>
    private static string[] DataTypeNames = new string[] { "SMALLINT", "INTEGER", "INT", "BIGINT", "DECIMAL", "DEC", "NUMERIC", "NUM", "FLOAT", "REAL", "DOUBLE", "DECFLOAT", "CHARACTER", "CHAR", "VARCHAR", "CHARACTER VARYING", "CHAR VARYING", "CLOB", "CHAR", "GRAPHIC", "VARGRAPHIC", "DBCLOB", "NCHAR", "NATIONAL CHAR", "NATIONAL CHARACTER", "NVARCHAR", "NCHAR VARYING", "CHARACTER", "NCLOB", "BLOB", "DATE", "TIME", "TIMESTAMP", "XML", "DB2SECURITYLABEL" };
  }

  /// <summary>
  /// SQL Server type map: names column types, quotes identifiers with brackets, converts parameter
  /// values and builds rename, merge and paged-select statements. Every instance returns the same
  /// static SqlServerDialect.
  /// </summary>
  internal class SqlServerTypeMap : DialectSupport
  {
    public SqlServerTypeMap()
    {
    }

    public override EvdeFen.Sql.Dialect GetDialect()
    {
      return sqlServerDialect;
    }

    public override string GetDateTypeName()
    {
      return "date";
    }

    public override string GetDateTimeTypeName()
    {
      return "datetime";
    }

    public override string GetFloatTypeName()
    {
      return "float";
    }

    public override string GetBigIntTypeName()
    {
      return "bigint";
    }

    /// <summary>
    /// Used as the precision cap for decimal columns; 38 is SQL Server's maximum DECIMAL precision.
    /// </summary>
    protected internal override int GetDecimalPrecision()
    {
      return 38;
    }

    public override string GetTimeTypeName()
    {
      return "time";
    }

    public override string GetIntTypeName()
    {
      return "int";
    }

    public override string GetTinyIntTypeName()
    {
      return "tinyint";
    }

    public override string GetBitTypeName()
    {
      return "bit";
    }

    public override string GetTextTypeName()
    {
      return "nvarchar(max)";
    }

    /// <summary>
    /// Non-key strings longer than 4000 become nvarchar(max), because 4000 is the largest sized
    /// nvarchar. Keys stay sized, since a max type can't be an index key. Traced: (false, 5000)
    /// gives nvarchar(max), (true, 5000) gives nvarchar(5000), and (false, 4000) gives
    /// nvarchar(4000).
    /// </summary>
    public override string GetStringTypeName(bool isKey, int length)
    {
      if (!isKey && length > 4000)
      {
        return "nvarchar(max)";
      }
      return "nvarchar(" + length + ")";
    }

    /// <summary>
    /// Returned with spaces on both sides, so it can be concatenated directly after a column name.
    /// </summary>
    public override string GetIdentityColumnSuffix()
    {
      return " INT IDENTITY(1,1) Primary Key ";
    }

    public override string GetProviderName()
    {
      return "System.Data.SqlClient";
    }

    public override bool IsNullableIdentity()
    {
      return false;
    }

    public override bool SupportsTruncate()
    {
      return true;
    }

    public override bool SupportsCheckConstraints()
    {
      return false;
    }

    /// <summary>
    /// QuoteIdentifier feeds names into this format with string.Format.
    /// </summary>
    public override string GetIdentifierFormat()
    {
      return "[{0}]";
    }

    protected internal override DialectSupport CreateTypeMap()
    {
      return new SqlServerTypeMap();
    }

    /// <summary>
    /// Booleans are remapped to Int32, matching ConvertParameterValue, which turns bool values into
    /// 1 or 0.
    /// </summary>
    public override DbType MapDbType(DbType dbType)
    {
      if (dbType == DbType.Boolean)
      {
        return DbType.Int32;
      }
      return dbType;
    }

    /// <summary>
    /// Returns the input unchanged except in two cases: out-of-range DateTime values for date
    /// types, and bool values for Boolean. Date-typed values that are not DateTime, such as
    /// strings, are not checked.
    /// </summary>
    public override object ConvertParameterValue(object value, DbType dbType)
    {
      object result = value;
      switch (dbType)
      {
        case DbType.Date:
        case DbType.DateTime:
        case DbType.DateTimeOffset:
          if (value is DateTime)
          {
            DateTime date = (DateTime)value;
            // The range is MinDateTime..MaxDateTime. For example, 1700-01-01 is below MinDateTime,
            // so the call either returns null, when b() is true, or throws the formatted
            // SqlException.
            if (date > MaxDateTime || date < MinDateTime)
            {
              if (b())
              {
                return null;
              }
              throw ErrorFactory.o("SqlException", "Value [{0}] does not fall within the expected range,", new object[] { value.ToString() });
            }
          }
          break;
        case DbType.Boolean:
          if (value is bool)
          {
            // true becomes 1 and false becomes 0, boxed as int.
            result = (bool)value ? 1 : 0;
          }
          break;
      }
      return result;
    }

    /// <summary>
    /// Builds "sp_rename old,new" from the two names exactly as given; no quoting or escaping is
    /// applied here.
    /// </summary>
    public override string GetRenameStatement(string oldName, string newName)
    {
      SqlTextBuilder builder = new SqlTextBuilder();
      builder.Ym("sp_rename ");
      builder.Ym(oldName);
      builder.Ym(",");
      builder.Ym(newName);
      return builder.ToString();
    }

    /// <summary>
    /// Only SELECT statements are normalized (with PredictTrue) and then rewritten. Normalization
    /// has to run first so that QueryRewriter sees the normalized tree. Every statement, SELECT or
    /// not, is then rendered through BuildPagedSelect.
    /// </summary>
    public override string BuildStatement(EvdeFen.Sql.SqlParser parser)
    {
      if (parser.GetStatement() != null && parser.GetStatement() is EvdeFen.Sql.SqlSelectStatement)
      {
        EvdeFen.Sql.NormalizationOptionBuilder options = new EvdeFen.Sql.NormalizationOptionBuilder();
        options.Config(EvdeFen.Sql.NormalizationOptions.PredictTrue, true);
        parser.Normalize(options.Build(), (EvdeFen.Sql.IDataMetadata)null);
        QueryRewriter rewriter = new QueryRewriter(this);
        rewriter.Modify(parser);
      }
      return BuildPagedSelect(parser, Dw(), GetDialect());
    }

    /// <summary>
    /// Paging is rewritten only when both limit and offset are positive; otherwise the whole
    /// statement is built normally. The paged form needs ORDER BY, because ROW_NUMBER requires an
    /// ordering, and it throws error 403 when there is none.
    /// </summary>
    internal static string BuildPagedSelect(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.RebuildOptions options, EvdeFen.Sql.Dialect dialect)
    {
      EvdeFen.Sql.SqlQueryStatement query = parser.GetSelect();
      EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(dialect);
      builder.SetBuildOptions(options);
      if (query != null && query.GetLimit() > 0 && query.GetOffset() > 0)
      {
        if (query.GetOrderBy().Size() <= 0)
        {
          throw ErrorMessages3.CreateException(403);
        }
        int offset = query.GetOffset();
        int limit = query.GetLimit();
        query.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, (query.GetLimit() + offset).ToString()));
        // Restore the user's limit
        query.SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, limit.ToString()));
        // The WHERE clause is added only when the StringUtil.Xh check on the built criteria fails,
        // and the criteria text is built a second time for the clause.
        string where = "";
        if (!StringUtil.Xh(builder.BuildCriteria(query.GetCriteria())))
        {
          where = " WHERE " + builder.BuildCriteria(query.GetCriteria());
        }
        // Rows are numbered from 1. With offset 20 and limit 10, this keeps RowNum >= 21 AND
        // RowNum < 31, that is rows 21 to 30. The inner query carries only the columns, the
        // table's full name and the WHERE criteria.
        return "SELECT * FROM (SELECT ROW_NUMBER() OVER (" + BuildOrderBy(query, options) + ") AS RowNum, " + builder.BuildColumns(query.GetColumns()) + " FROM " + query.GetTable().GetFullName() + where + ") AS RowConstrainedResult WHERE RowNum >= " + (offset + 1) + " AND RowNum < " + (limit + offset + 1) + " ORDER BY RowNum";
      }
      return builder.Build(parser.GetStatement());
    }

    /// <summary>
    /// Builds the OVER clause text from the resolved column names, quoted through the given
    /// options. Any order other than Asc is written as DESC. For example, Name ascending then Id
    /// descending gives "ORDER BY " + Name + " ASC " + "," + Id + " DESC ".
    /// </summary>
    private static string BuildOrderBy(EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.RebuildOptions options)
    {
      string orderBy = "ORDER BY ";
      for (int i = 0; i < query.GetOrderBy().Size(); i++)
      {
        string comma = ",";
        EvdeFen.Sql.SqlOrderSpec spec = query.GetOrderBy().Get(i);
        string name = options.QuoteIdentifier(spec.GetResolvedColumnName());
        bool ascending = spec.GetOrder() == EvdeFen.Sql.SortOrder.Asc;
        if (i == 0)
        {
          comma = "";
        }
        orderBy = orderBy + comma + name + (ascending ? " ASC " : " DESC ");
      }
      return orderBy;
    }

    /// <summary>
    /// Builds a T-SQL MERGE of sourceTable (B) into targetTable (A). Columns whose index appears in
    /// keyIndexes form the ON clause joined by AND; every other column goes into UPDATE SET; all
    /// columns are inserted. For example, columns [Id, Name] with keyIndexes [0] give ON
    /// (A.Id=B.Id), SET A.Name=B.Name, and INSERT (Id,Name) VALUES (B.Id,B.Name), each name passed
    /// through d.
    /// </summary>
    public override string BuildMergeStatement(string targetTable, string sourceTable, RecordList<string> columns, int[] keyIndexes)
    {
      SqlTextBuilder onClause = new SqlTextBuilder();
      SqlTextBuilder updates = new SqlTextBuilder();
      SqlTextBuilder insertColumns = new SqlTextBuilder();
      SqlTextBuilder insertValues = new SqlTextBuilder();
      for (int i = 0; i < columns.CountItems(); i++)
      {
        string column = columns.GetAt(i);
        if (insertColumns.U() > 0)
        {
          insertColumns.Ym(",");
        }
        insertColumns.Ym(d(column));
        bool isKey = false;
        // Key indexes are matched by a linear scan. An index outside the column range never
        // matches, and a repeated index adds the same ON condition twice.
        for (int k = 0; k < keyIndexes.Length; k++)
        {
          if (keyIndexes[k] == i)
          {
            isKey = true;
            if (onClause.U() > 0)
            {
              onClause.Ym(" AND ");
            }
            onClause.Ym("A.").Ym(d(column)).Ym("=B.").Ym(d(column));
          }
        }
        if (!isKey)
        {
          if (updates.U() > 0)
          {
            updates.Ym(",");
          }
          updates.Ym("A.").Ym(d(column)).Ym("=B.").Ym(d(column));
        }
        if (insertValues.U() > 0)
        {
          insertValues.Ym(",");
        }
        insertValues.Ym("B.").Ym(d(column));
      }
      // The update clause is only needed when there are non-key columns
      return "MERGE " + targetTable + " AS A USING " + sourceTable + " AS B ON (" + onClause.ToString() + ")"
        + (updates.U() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updates.ToString() : "")
        + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ");";
    }

    public override string GetServerVersion()
    {
      return "10.0.0";
    }

    /// <summary>
    /// Names containing ']' go through StringUtil.os with "]" and "]]" before being placed into the
    /// bracket format, which matches SQL Server's rule that a closing bracket inside a bracketed
    /// name is doubled.
    /// </summary>
    public override string QuoteIdentifier(string name)
    {
      if (!StringUtil.Xh(name) && name.IndexOf(']') != -1)
      {
        name = StringUtil.os(name, "]", "]]");
      }
      return string.Format(GetIdentifierFormat(), name);
    }

    /// <summary>
    /// A single static dialect instance shared by every SqlServerTypeMap, and returned from
    /// GetDialect.
    /// </summary>
    private static EvdeFen.Sql.Dialect sqlServerDialect = new SqlServerDialect();
    private static DateTimeFormat2 DateFormat = new DateTimeFormat2("yyyy/MM/dd HH:mm:ss");
    /// <summary>
    /// Public static and writable, and used by ConvertParameterValue as the upper bound. A time
    /// later than 23:59:59.000 on 9999-12-31 counts as out of range.
    /// </summary>
    public static DateTime MaxDateTime = new DateTime(9999, 12, 31, 23, 59, 59, 0);
    /// <summary>
    /// The lower bound for date parameters, 1753-01-01, which is the earliest value SQL Server's
    /// datetime type accepts.
    /// </summary>
    public static DateTime MinDateTime = new DateTime(1753, 1, 1, 0, 0, 0, 0);

    /// <summary>
    /// Walks a parsed SELECT and rewrites three things for SQL Server: charindex argument order,
    /// search(...) criteria into CONTAINS, and boolean literals into values produced by the type
    /// map's conversion.
    /// </summary>
    internal sealed class QueryRewriter : EvdeFen.Sql.SqlModifier
    {
      private const int BooleanValueType = 3;
      private DialectSupport typeMap;

      public QueryRewriter(DialectSupport typeMap)
      {
        this.typeMap = typeMap;
      }

      protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column)
      {
        if (column is EvdeFen.Sql.SqlFormulaColumn)
        {
          EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)column;
          // The first two parameters of charindex are swapped in place in the existing collection,
          // which is then reused in the new formula. This assumes at least two parameters.
          if (StringUtil.st(formula.GetColumnName(), "charindex"))
          {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = formula.GetParameters();
            EvdeFen.Sql.SqlExpression first = parameters.Get(0);
            EvdeFen.Sql.SqlExpression second = parameters.Get(1);
            parameters.Set(0, second);
            parameters.Set(1, first);
            return new EvdeFen.Sql.SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters);
          }
        }
        return column;
      }

      protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode condition)
      {
        EvdeFen.Sql.SqlConditionNode rewritten = null;
        if (condition is EvdeFen.Sql.SqlCriteria)
        {
          rewritten = RewriteCriteria((EvdeFen.Sql.SqlCriteria)condition);
        }
        // Returns the rewritten node directly when RewriteCriteria produced a different object;
        // otherwise the base visitor continues into the node.
        if (rewritten != null && (object)rewritten != (object)condition)
        {
          return rewritten;
        }
        return base.Visit(condition);
      }

      protected override EvdeFen.Sql.SqlExpression Visit(EvdeFen.Sql.SqlExpression expression)
      {
        if (expression is EvdeFen.Sql.SqlValueExpression)
        {
          EvdeFen.Sql.SqlValueExpression valueExpression = (EvdeFen.Sql.SqlValueExpression)expression;
          // Only literals that can be evaluated are considered, never parameters. A literal is
          // replaced only when its mapped DbType equals the type for code 11 and its own data type
          // code is BooleanValueType. The bool is then run through ConvertParameterValue and
          // re-wrapped under the mapped type.
          if (valueExpression.IsEvaluatable() && !valueExpression.IsParameter())
          {
            EvdeFen.Sql.SqlValue value = valueExpression.Evaluate();
            DbType mappedType = typeMap.MapDbType(DataConnectionHelper.ToDbTypeFromCode(value.GetDataType()));
            if (mappedType == DataConnectionHelper.ToDbTypeFromCode(11) && value.GetDataType() == BooleanValueType)
            {
              object boolValue = value.GetValueAsBool(false);
              object converted = typeMap.ConvertParameterValue(boolValue, DataConnectionHelper.ToDbTypeFromCode(value.GetDataType()));
              return new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue((int)mappedType, converted, (EvdeFen.Sql.SourceDataTimeFormats)null));
            }
          }
        }
        return base.Visit(expression);
      }

      /// <summary>
      /// Returns null for any formula that does not pass the StringUtil.st check for "search".
      /// Callers use that null to mean "not converted". The alias and OVER clause are carried over
      /// to CONTAINS.
      /// </summary>
      private EvdeFen.Sql.SqlFormulaColumn ConvertSearchFunction(EvdeFen.Sql.SqlFormulaColumn formula)
      {
        if (!StringUtil.st(formula.GetColumnName(), "search"))
        {
          return null;
        }
        if (formula.HasAlias())
        {
          return new EvdeFen.Sql.SqlFormulaColumn("CONTAINS", formula.GetAlias(), GroupSearchParameters(formula.GetParameters()), formula.GetOverClause());
        }
        return new EvdeFen.Sql.SqlFormulaColumn("CONTAINS", GroupSearchParameters(formula.GetParameters()), formula.GetOverClause());
      }

      /// <summary>
      /// Folds all parameters except the last into one expression list, keeping the last as the
      /// search term. For example, search(a, b, 'x') becomes (a, b), 'x'. With null or at most two
      /// parameters, the collection is returned as is.
      /// </summary>
      private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> GroupSearchParameters(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters)
      {
        if (parameters == null || parameters.Size() <= 2)
        {
          return parameters;
        }
        int count = parameters.Size();
        EvdeFen.Sql.SqlExpression[] searchColumns = new EvdeFen.Sql.SqlExpression[count - 1];
        for (int i = 0; i < count - 1; i++)
        {
          searchColumns[i] = parameters.Get(i);
        }
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> grouped = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
        grouped.Add(new EvdeFen.Sql.SqlExpressionList(searchColumns));
        grouped.Add(parameters.Get(count - 1));
        return grouped;
      }

      /// <summary>
      /// Converts search(...) on either side of a comparison into CONTAINS. When the other side is
      /// a boolean literal, the operator becomes "PREDICT TRUE", and comparing against false wraps
      /// the result in NOT. For example, search(c,'x') = false gives NOT(CONTAINS(c,'x') PREDICT
      /// TRUE false). If neither side converts, the original criteria object is returned.
      /// </summary>
      private EvdeFen.Sql.SqlConditionNode RewriteCriteria(EvdeFen.Sql.SqlCriteria criteria)
      {
        EvdeFen.Sql.SqlExpression right = criteria.GetRight();
        EvdeFen.Sql.SqlExpression left = criteria.GetLeft();
        bool rightConverted = false;
        bool leftConverted = false;
        bool negate = false;
        string customOperator = criteria.GetCustomOp();

        if (right is EvdeFen.Sql.SqlFormulaColumn)
        {
          right = ConvertSearchFunction((EvdeFen.Sql.SqlFormulaColumn)right);
          rightConverted = right != null;
          if (rightConverted && left is EvdeFen.Sql.SqlValueExpression)
          {
            EvdeFen.Sql.SqlValue leftValue = left.Evaluate();
            if (leftValue.GetValueType() == EvdeFen.Sql.SqlValueType.BOOLEAN)
            {
              customOperator = "PREDICT TRUE";
              negate = !leftValue.GetValueAsBool(false);
            }
          }
        }

        // When both sides are search formulas compared as booleans, this left-side check runs
        // last, so its negate value is the one kept.
        if (left is EvdeFen.Sql.SqlFormulaColumn)
        {
          left = ConvertSearchFunction((EvdeFen.Sql.SqlFormulaColumn)left);
          leftConverted = left != null;
          if (leftConverted && right is EvdeFen.Sql.SqlValueExpression)
          {
            EvdeFen.Sql.SqlValue rightValue = right.Evaluate();
            if (rightValue.GetValueType() == EvdeFen.Sql.SqlValueType.BOOLEAN)
            {
              customOperator = "PREDICT TRUE";
              negate = !rightValue.GetValueAsBool(false);
            }
          }
        }

        EvdeFen.Sql.SqlConditionNode rewritten = null;
        if (rightConverted && leftConverted)
        {
          rewritten = new EvdeFen.Sql.SqlCriteria(left, criteria.GetOperator(), customOperator, right, criteria.GetEscape());
        }
        else if (rightConverted)
        {
          rewritten = new EvdeFen.Sql.SqlCriteria(criteria.GetLeft(), criteria.GetOperator(), customOperator, right, criteria.GetEscape());
        }
        else if (leftConverted)
        {
          rewritten = new EvdeFen.Sql.SqlCriteria(left, criteria.GetOperator(), customOperator, criteria.GetRight(), criteria.GetEscape());
        }

        if (negate && rewritten != null)
        {
          return new EvdeFen.Sql.SqlConditionNot(rewritten);
        }
        if (negate)
        {
          return new EvdeFen.Sql.SqlConditionNot(criteria);
        }
        if (rewritten != null)
        {
          return rewritten;
        }
        return criteria;
      }
    }
  }

  /// <summary>
  /// SQL Server type map for the ODBC provider. It keeps its own static dialect instance, and its
  /// CreateTypeMap returns this subclass, so clones stay ODBC.
  /// </summary>
  internal sealed class OdbcSqlServerTypeMap : SqlServerTypeMap
  {
    /// <summary>
    /// a is given the ODBC provider name at construction, alongside the GetProviderName override
    /// below.
    /// </summary>
    public OdbcSqlServerTypeMap()
    {
      a("System.Data.Odbc");
    }

    public override EvdeFen.Sql.Dialect GetDialect()
    {
      return odbcDialect;
    }

    public override string GetProviderName()
    {
      return "System.Data.Odbc";
    }

    protected internal override DialectSupport CreateTypeMap()
    {
      return new OdbcSqlServerTypeMap();
    }

    private static EvdeFen.Sql.Dialect odbcDialect = new SqlServerDialect();
  }

  /// <summary>
  /// Generic type map using standard SQL type names and double-quoted identifiers, for whatever
  /// provider name it is constructed with. It builds its dialect lazily.
  /// </summary>
  internal class StandardSqlTypeMap : DialectSupport
  {
    private EvdeFen.Sql.Dialect dialect;

    public StandardSqlTypeMap(string providerName)
    {
      a(providerName);
    }

    public override bool IsNullableIdentity()
    {
      return true;
    }

    public override bool SupportsTruncate()
    {
      return false;
    }

    public override bool SupportsCheckConstraints()
    {
      return true;
    }

    public override string GetIdentifierFormat()
    {
      return "\"{0}\"";
    }

    /// <summary>
    /// Takes the opening and closing quote characters from the identifier format itself, here '"'
    /// and '"', and passes them to BracketQuoter.F before formatting. Changing GetIdentifierFormat
    /// in a subclass therefore changes the quote characters too.
    /// </summary>
    public override string QuoteIdentifier(string name)
    {
      string format = GetIdentifierFormat();
      string openQuote = format[0].ToString();
      string closeQuote = format[format.Length - 1].ToString();
      string escaped = BracketQuoter.F(name, openQuote, closeQuote);
      return string.Format(format, escaped);
    }

    /// <summary>
    /// The dialect is created on first call and cached per instance, configured with the
    /// RebuildOptions from Dw(). Later calls return that same object.
    /// </summary>
    public override EvdeFen.Sql.Dialect GetDialect()
    {
      if (this.dialect == null)
      {
        StandardSqlDialect2 standardDialect = new StandardSqlDialect2();
        standardDialect.SetRebuildOptions(Dw());
        this.dialect = standardDialect;
      }
      return this.dialect;
    }

    public override string GetProviderName()
    {
      return S();
    }

    public override string GetDateTimeTypeName()
    {
      return "TIMESTAMP";
    }

    public override string GetTimeTypeName()
    {
      return "TIME";
    }

    public override string GetFloatTypeName()
    {
      return "DOUBLE PRECISION";
    }

    public override string GetBigIntTypeName()
    {
      return "BIGINT";
    }

    public override string GetIntTypeName()
    {
      return "INTEGER";
    }

    public override string GetTinyIntTypeName()
    {
      return "SMALLINT";
    }

    public override string GetBitTypeName()
    {
      return "BOOLEAN";
    }

    public override string GetTextTypeName()
    {
      return "CLOB(4294967295)";
    }

    /// <summary>
    /// Always VARCHAR(length); unlike the SQL Server map, long and key strings are treated the same
    /// way.
    /// </summary>
    public override string GetStringTypeName(bool isKey, int length)
    {
      return "VARCHAR(" + length + ")";
    }

    /// <summary>
    /// Returns null, so callers of this map receive no rename statement text.
    /// </summary>
    public override string GetRenameStatement(string oldName, string newName)
    {
      return null;
    }

    protected internal override int GetDecimalPrecision()
    {
      return 255;
    }

    /// <summary>
    /// Creates the copy from the same S() value that GetProviderName returns, so the clone keeps
    /// the provider name.
    /// </summary>
    protected internal override DialectSupport CreateTypeMap()
    {
      return new StandardSqlTypeMap(S());
    }
  }

  /// <summary>
  /// Standard SQL type map bound to the ODBC provider name; CreateTypeMap keeps the clone the same
  /// type.
  /// </summary>
  internal sealed class OdbcStandardTypeMap : StandardSqlTypeMap
  {
    public OdbcStandardTypeMap() : base("System.Data.Odbc")
    {
    }

    public override string GetProviderName()
    {
      return "System.Data.Odbc";
    }

    protected internal override DialectSupport CreateTypeMap()
    {
      return new OdbcStandardTypeMap();
    }
  }

  /// <summary>
  /// A second standard SQL type map for the ODBC provider, with the same provider name and cloning
  /// behaviour as OdbcStandardTypeMap but a type of its own.
  /// </summary>
  internal sealed class OdbcStandardTypeMapVariant : StandardSqlTypeMap
  {
    public OdbcStandardTypeMapVariant() : base("System.Data.Odbc")
    {
    }

    public override string GetProviderName()
    {
      return "System.Data.Odbc";
    }

    protected internal override DialectSupport CreateTypeMap()
    {
      return new OdbcStandardTypeMapVariant();
    }
  }
}
