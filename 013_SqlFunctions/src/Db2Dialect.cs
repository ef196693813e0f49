/*
 * Renders and parses DB2 SQL for the shared Dialect framework. Unquoted identifiers are
 * upper-cased, and names written out are normalized and quoted through the static RebuildMode.
 * ALTER TABLE actions that add, retype, drop or rename one column are parsed from tokens into
 * action objects and rendered back to text, alongside column definitions and a primary-key
 * constraint. Anything these overrides do not recognise falls through to the base Dialect.
 */
using System;

using EvdeFen.Sql;


namespace SqlFunctions {
	internal class Db2Dialect: Dialect {
 	private static RebuildOptions RebuildMode = RebuildOptions.DB2;

	/// <summary>
	/// These are the type names ParseDataType recognises when reading a column's type, including
	/// multi-word forms such as CHARACTER VARYING.
	/// </summary>
	private static string[] DataTypes = new string[] {
    "SMALLINT", "INTEGER", "INT", "BIGINT",
    "DECIMAL", "DEC", "NUMERIC", "NUM",
    "FLOAT", "REAL", "DOUBLE", "DECFLOAT",
    "CHARACTER", "CHAR",   "VARCHAR", "CHARACTER VARYING",
    "CHAR VARYING", "CLOB",  "CHAR",
    "GRAPHIC",  "VARGRAPHIC",  "DBCLOB",  "NCHAR",
    "NATIONAL CHAR", "NATIONAL CHARACTER", "NVARCHAR", "NCHAR VARYING",
    "CHARACTER", "NCLOB", "BLOB",
    "DATE", "TIME", "TIMESTAMP", "XML", "DB2SECURITYLABEL"};

  /// <summary>
  /// Returns an empty string when there is no alias. Otherwise it returns a leading space plus the
  /// quoted alias, so the result can be appended straight after the table name.
  /// </summary>
  public override string BuildTableAlias(SqlTable value) {
    TextBuilder builder = new TextBuilder();
    if (value.HasAlias()) {
      builder.Append(" ");
      builder.Append(RebuildMode.QuoteIdentifierWithDot(value.GetAlias()));
    }

    return builder.ToString();
  }

  /// <summary>
  /// Quoted identifiers keep their case. Unquoted ones are upper-cased with the invariant culture,
  /// so myCol becomes MYCOL.
  /// </summary>
  public override string ParseIdentifierName(SqlToken value) {
    if (value.WasQuoted) {
      return value.Value;
    }

    return Utilities.ToUpperInvariant(value.Value);
  }

  /// <summary>
  /// Handles only AlterTableAction values carrying one of the four column options and passes
  /// everything else to the base Dialect. ADD, ALTER and DROP throw unless there is exactly one
  /// column definition, and none of them emits a COLUMN keyword.
  /// </summary>
  public override string BuildAlterAction(AlterAction value) {
    if(value is AlterTableAction) {
      AlterTableAction alter = (AlterTableAction) value;
      SqlCollection<SqlColumnDefinition> columndefs = alter.GetColumnDefinitions();
      SqlAlterOptions alterOption = alter.GetAlterOption();

      if(alterOption == SqlAlterOptions.ADD_COLUMN) {
        if(columndefs.Size() != 1)
          throw new DetailedException("DB2Dialect", "Add column action must have one column definition.");

        TextBuilder action = new TextBuilder();

        action.Append(" ADD");
        // BuildColumnDefinition begins with a space, giving text such as " ADD <name> <type> NOT
        // NULL".
        action.Append(BuildColumnDefinition(columndefs.Get(0)));

        return action.ToString();
      } else if(alterOption == SqlAlterOptions.ALTER_COLUMN) {
        SqlColumnDefinition colDef;

        if(columndefs.Size() != 1)
          throw new DetailedException("DB2Dialect", "Alter column action must have one column definition.");

        TextBuilder action = new TextBuilder();
        action.Append(" ALTER");
        colDef = columndefs.Get(0);
        //NOTE: alter column with new Datatype.
        action.Append(" ").Append(RebuildMode.QuoteIdentifierWithDot(NameResolver.NormalizeName(colDef.ColumnName, RebuildMode)));
        // Only the new type, size and scale are written; the definition's nullability and key
        // flags are left out.
        action.Append(" SET DATA TYPE ").Append(DialectUtilities.AppendDataType(colDef.DataType, colDef.ColumnSize, colDef.Scale));

        return action.ToString();
      } else if(alterOption == SqlAlterOptions.DROP_COLUMN) {      
        SqlColumnDefinition colDef;     
        TextBuilder action = new TextBuilder();

        action.Append(" DROP");
        if(columndefs.Size() != 1)
          throw new DetailedException("DB2Dialect", "Drop column action must have one column definition.");

        colDef = columndefs.Get(0);
        action.Append(" ").Append(RebuildMode.QuoteIdentifierWithDot(NameResolver.NormalizeName(colDef.ColumnName, RebuildMode)));
        return action.ToString();
      } else if(alterOption == SqlAlterOptions.RENAME_COLUMN) {
        // The RENAME option is handled by casting to ReNameColumnAction. The source and target
        // names are each normalized and quoted.
        ReNameColumnAction ren = (ReNameColumnAction) alter;

        TextBuilder action = new TextBuilder();

        action.Append(" RENAME COLUMN");
        action.Append(" ").Append(RebuildMode.QuoteIdentifierWithDot(NameResolver.NormalizeName(ren.GetSrcColumn().GetColumnName(), RebuildMode)));
        action.Append(" TO ").Append(RebuildMode.QuoteIdentifierWithDot(NameResolver.NormalizeName(ren.GetNameToColumn().GetColumnName(), RebuildMode)));

        return action.ToString();
      }
    }
    return base.BuildAlterAction(value);
  }

  /// <summary>
  /// Peeks with LookaheadToken2 and consumes with NextToken only once a branch matches. An
  /// unrecognised keyword therefore reaches the base parser with the token stream untouched.
  /// </summary>
  public override AlterAction ParseAlterAction(SqlTokenizer tok) {
    SqlToken value = tok.LookaheadToken2();
    if(value.Equals("ADD")) {
      SqlCollection<SqlColumnDefinition> columndefs = new SqlCollection<SqlColumnDefinition>();

      tok.NextToken();
      // The token after ADD is read as the column name, followed by its type and optional PRIMARY
      // KEY and NOT NULL.
      columndefs.Add(ParseColumnDefinition(tok));

      return new AddColumnAction(columndefs, false, false);
    } else if(value.Equals("ALTER")) {
      SqlCollection<SqlColumnDefinition> columndefs = new SqlCollection<SqlColumnDefinition>();

      tok.NextToken();
      value = tok.LookaheadToken2();
      if(value.Equals("COLUMN")) {
        tok.NextToken();
      }
      // Any COLUMN keyword has already been skipped, so this token is the column name.
      value = tok.NextToken();
      SqlColumnDefinition columndef = new SqlColumnDefinition();

      columndef.ColumnName= DialectUtilities.ParseIdentifierName(value, this);

      value = tok.LookaheadToken2();

      // An ALTER not followed by SET DATA TYPE is rejected, since the column name has already
      // been consumed.
      if (value.Equals("SET")) {
        tok.NextToken();

        value = tok.LookaheadToken2();
        if (value.Equals("DATA")) {
          tok.NextToken();
          tok.EnsureNextToken("TYPE");

          DataTypeDefinition dataTypeDef = DialectUtilities.ParseDataType(tok, DataTypes);
          columndef.DataType = dataTypeDef.GetDataType();
          //NOTE: the server only uses a single value for data factor here
          if (dataTypeDef.GetFactors().Length >= 1)
            columndef.ColumnSize = dataTypeDef.GetFactors()[0];

          columndefs.Add(columndef); 

          return new AlterColumnAction(columndefs);
        }
      }

      throw new DetailedException("DB2Dialect", "Alter column action must be followed by SET DATA TYPE.");
    } else if(value.Equals("DROP")) {
      SqlCollection<SqlColumnDefinition> columndefs = new SqlCollection<SqlColumnDefinition>();     
      
      tok.NextToken();
      // The token right after DROP is taken as the column name; no COLUMN keyword is skipped here.
      value = tok.NextToken();

      SqlColumnDefinition columndef = new SqlColumnDefinition();
      columndef.ColumnName = DialectUtilities.ParseIdentifierName(value, this);
      columndefs.Add(columndef);

      return new DropColumnAction(columndefs, false);
    } else if(value.Equals("RENAME")) {
      tok.NextToken();
      value = tok.LookaheadToken2();
      if(value.Equals("COLUMN")) {
        tok.NextToken();
      }

      string catalogName = null, schemaName = null, tableName = null, columnName = null, toColumnName = null;

      tok.NextToken();
      string[] path = TokenSkipper.ParseIdentifierPath(tok, this);
      // One, two or three parts map to column, table.column or schema.table.column. The catalog
      // stays null, and any other count throws with the parts joined by commas.
      if (path.Length == 3) {
        schemaName = path[0];
        tableName = path[1];
        columnName = path[2];
      } else if (path.Length == 2) {
        tableName = path[0];
        columnName = path[1];
      } else if (path.Length == 1) {
        columnName = path[0];
      } else {
        throw new DetailedException("DB2Dialect", "Invalid column name : "+Utilities.JoinValues(",", path));
      }

      tok.EnsureNextToken("TO");

      value = tok.NextToken();
      toColumnName = DialectUtilities.ParseIdentifierName(value, this);

      return new ReNameColumnAction(new SqlGeneralColumn(new SqlTable(catalogName, schemaName, tableName), 
          columnName), new SqlGeneralColumn(toColumnName));
    }

    return base.ParseAlterAction(tok);
  }

  public override string BuildColumnDefinition(SqlColumnDefinition value) {
    TextBuilder builder = new TextBuilder();

    builder.Append(" ").Append(QuoteName(value.ColumnName));
    builder.Append(" ").Append(DialectUtilities.AppendDataType(value.DataType, value.ColumnSize, value.Scale));

    // Key columns are written NOT NULL even when marked nullable, because DB2 requires primary-key
    // columns to be non-nullable.
    if (!value.IsNullable || value.IsKey) {
      builder.Append(" NOT NULL");
    }

    return builder.ToString();
  }

    /// <summary>
    /// Joins the quoted key-column names and wraps them once as PRIMARY KEY(A, B) after the loop.
    /// When no column is a key, the base Dialect decides.
    /// </summary>
    public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> value) {
      TextBuilder builder = new TextBuilder();

      foreach (SqlColumnDefinition columndef in value) {
        if (columndef.IsKey) {
          if (builder.GetLength() > 0)
            builder.Append(", ");

          builder.Append(QuoteName(columndef.ColumnName));
        }
      }
      
      if (builder.GetLength() > 0) {
        builder.Insert(0, "PRIMARY KEY(");
        builder.Append(")");

        return builder.ToString();
      } else {
        return base.BuildTableConstraint(value);
      }
    }

  /// <summary>
  /// The first type factor becomes the size and the second the scale, so factors 10 and 2 give size
  /// 10 and scale 2. PRIMARY KEY is checked before NOT NULL, so both are recognised only in that
  /// order.
  /// </summary>
  public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tok) {
  SqlToken value = tok.NextToken();

  SqlColumnDefinition columndef = new SqlColumnDefinition();
  columndef.ColumnName = ParseIdentifierName(value);

  DataTypeDefinition dataTypeDef = DialectUtilities.ParseDataType(tok, DataTypes);

  columndef.DataType = dataTypeDef.GetDataType();
  if (dataTypeDef.GetFactors().Length >= 1)
    columndef.ColumnSize = dataTypeDef.GetFactors()[0];
  if (dataTypeDef.GetFactors().Length >= 2)
    columndef.Scale = dataTypeDef.GetFactors()[1];

  value = tok.LookaheadToken2();
  if (value.Equals("PRIMARY")) {
    tok.NextToken();
    tok.EnsureNextToken("KEY");

    columndef.IsKey = true;
  }

  value = tok.LookaheadToken2();
  if (value.Equals("NOT")) {
    tok.NextToken();
    tok.EnsureNextToken("NULL");

    columndef.IsNullable = false;
  }

  return columndef;
}

	private string QuoteName(string tname) {
    string outname = RebuildMode.QuoteIdentifierWithDot(NameResolver.NormalizeName(tname, RebuildMode));

    return outname;
  }
}
}
