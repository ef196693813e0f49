/*
 * Adapts SQL generation and parsing to SQL Server. ALTER TABLE actions that add, alter or drop a
 * single column are parsed into action objects and written back as text. Column definitions and
 * primary-key constraints are built from column flags. Identifiers are escaped by doubling the
 * closing bracket before the shared rebuild options quote them. Anything not matched here falls
 * back to the base Dialect.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SqlServerDialect : Dialect
	{
		//-----------------------------------------------------------//
		// 멤버 변수                                                 //
		//-----------------------------------------------------------//

		private static RebuildOptions rebuildOptions = RebuildOptions.SQL;

		//-----------------------------------------------------------//
		// 인터페이스                                                //
		//-----------------------------------------------------------//

		public override string EncodeIdentifier (string identifier, string openQuote, string closeQuote)
		{
			// A null or empty identifier is returned unchanged, and so is any identifier when
			// either quote is an empty string. A null quote makes both quotes default to brackets.
			// Only the first character of the closing quote is escaped, by doubling it, and no
			// quotes are added: "a]b" with "]" becomes "a]]b".
			string result;

			bool isEmpty = Utilities.IsNullOrEmpty(identifier);
			if (isEmpty) {
				result = identifier;
			} else {
				bool quotable = (openQuote == null || openQuote.Length != 0) && (closeQuote == null || 0 != closeQuote.Length);
				if (!quotable) {
					result = identifier;
				} else {
					bool hasQuotes = openQuote != null && null != closeQuote;
					if (!hasQuotes) {
						openQuote = "[";
						closeQuote = "]";
					}

					char close = closeQuote[0];
					TextBuilder builder = new TextBuilder();

					for (int index = 0; index < identifier.Length; index++) {
						char current = identifier[index];
						if (current == close) {
							builder.Append(current);
							builder.Append(current);
						} else
							builder.Append(current);
					}
					result = builder.ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// Writes only the action clause: " ADD &lt;column definition&gt;", " ALTER COLUMN
		/// &lt;name&gt; &lt;type&gt;" or " DROP COLUMN &lt;name&gt;". Each needs exactly one column
		/// definition; other options and non-table actions go to the base dialect. Altering writes
		/// only the name and type, so nullability and the other flags are not carried.
		/// </summary>
		public override string BuildAlterAction(AlterAction action)
		{
			string result;
			if (action is AlterTableAction) {
				AlterTableAction tableAction = (AlterTableAction)action;
				SqlCollection<SqlColumnDefinition> definitions = tableAction.GetColumnDefinitions();
				
				if (tableAction.GetAlterOption() == SqlAlterOptions.ADD_COLUMN) {
					if (definitions.Size() != 1)
						throw new DetailedException("SqlServerDialect", "Add column action must have one column definition.");
					
					TextBuilder builder = new TextBuilder();
					
					builder.Append(" ADD ");
					builder.Append(BuildColumnDefinition(definitions.Get(0)));
					
					result = builder.ToString();
				} else if (tableAction.GetAlterOption() == SqlAlterOptions.ALTER_COLUMN) {
					if (definitions.Size() != 1)
						throw new DetailedException("SqlServerDialect", "Alter column action must have one column definition.");
					
					TextBuilder builder = new TextBuilder();
					
					builder.Append(" ALTER COLUMN");
					
					SqlColumnDefinition definition = definitions.Get(0);
					
					builder.Append(" ").Append(QuoteIdentifier(definition.ColumnName));
					builder.Append(" ").Append(DialectUtilities.AppendDataType(definition.DataType, definition.ColumnSize, definition.Scale));
					
					result = builder.ToString();
				} else if (tableAction.GetAlterOption() == SqlAlterOptions.DROP_COLUMN) {
					if (definitions.Size() != 1)
						throw new DetailedException("SqlServerDialect", "Drop column action must have one column definition.");
					
					TextBuilder builder = new TextBuilder();
					
					builder.Append(" DROP COLUMN");
					
					SqlColumnDefinition definition = definitions.Get(0);
					
					builder.Append(" ").Append(QuoteIdentifier(definition.ColumnName));
					
					result = builder.ToString();
				} else
					result = base.BuildAlterAction(action);
			} else
				result = base.BuildAlterAction(action);
			return result;
		}

		/// <summary>
		/// Looks ahead without consuming; each branch then consumes its own keyword. ALTER and DROP
		/// require COLUMN next and read one column name, while ADD parses a full column definition.
		/// An unmatched word leaves the tokenizer in place for the base parser.
		/// </summary>
		public override AlterAction ParseAlterAction (SqlTokenizer tokenizer)
		{
			SqlToken token = tokenizer.LookaheadToken2();
			
			AlterAction result;

			if (token.Equals("ADD")) {
				tokenizer.NextToken();

				SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();

				definitions.Add(ParseColumnDefinition(tokenizer));

				result = new AddColumnAction(definitions, false, false);
			} else if (token.Equals("ALTER")) {
				SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
				
				tokenizer.NextToken();
				tokenizer.EnsureNextToken("COLUMN");
				
				token = tokenizer.NextToken();

				SqlColumnDefinition definition = new SqlColumnDefinition();

				definition.ColumnName = DialectUtilities.ParseIdentifierName(token, this);
				
				DataTypeDefinition dataType = DialectUtilities.ParseDataType(tokenizer, null);

				definition.DataType = dataType.GetDataType();

				// The first type factor is kept as the size and the second, when present, as the
				// scale.
				if (dataType.GetFactors().Length >= 1) {
					// For DECIMAL(10,2) the size becomes 10 and the scale 2; a type with no
					// factors keeps the definition's defaults.
					definition.ColumnSize = dataType.GetFactors()[0];
				}
				if (dataType.GetFactors().Length >= 2) {
					definition.Scale = dataType.GetFactors()[1];
				}
				
				definitions.Add(definition);
				
				result = new AlterColumnAction(definitions);
			} else if (token.Equals("DROP")) {
				SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();

				tokenizer.NextToken();
				tokenizer.EnsureNextToken("COLUMN");
				
				token = tokenizer.NextToken();
				
				SqlColumnDefinition definition = new SqlColumnDefinition();

				definition.ColumnName = DialectUtilities.ParseIdentifierName(token, this);
				
				definitions.Add(definition);
				
				result = new DropColumnAction(definitions, false);
			} else
				result = base.ParseAlterAction(tokenizer);
			return result;
		}

		/// <summary>
		/// Writes the quoted name and the data type, then NOT NULL, UNIQUE and IDENTITY in that
		/// order, as the flags call for. IDENTITY is added without seed or step, whatever non-empty
		/// text AutoIncrement holds.
		/// </summary>
		public override string BuildColumnDefinition(SqlColumnDefinition definition)
		{
			TextBuilder builder = new TextBuilder ();
			builder.Append (QuoteIdentifier (definition.ColumnName));
			builder.Append (" ").Append (DialectUtilities.AppendDataType (definition.DataType, definition.ColumnSize, definition.Scale));
			
			string result;
			
			if (!definition.IsNullable)
				builder.Append (" NOT NULL");
			
			if (definition.IsUnique)
				builder.Append (" UNIQUE");
			
			if (!Utilities.IsNullOrEmpty (definition.AutoIncrement))
				builder.Append (" IDENTITY");
			
			result = builder.ToString ();
			
			return result;
		}

		public override SqlColumnDefinition ParseColumnDefinition (SqlTokenizer tokenizer)
		{
			SqlColumnDefinition def = DialectUtilities.ParseColumnDefinition(tokenizer, null, this);

			return def;
		}

		/// <summary>
		/// Collects the quoted names of the key columns in order, so keys a and b give PRIMARY
		/// KEY(a, b) with each name quoted. With no key column, the base dialect builds the
		/// constraint.
		/// </summary>
		public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> coldefs)
		{
			TextBuilder constraint = new TextBuilder();

			foreach (SqlColumnDefinition coldef in coldefs)
			{
				if (coldef.IsKey)
				{
					if (constraint.GetLength() > 0)
					{
						constraint.Append(", ");
					}

					constraint.Append(QuoteIdentifier(coldef.ColumnName));
				}
			}

			string result;

			if (constraint.GetLength() > 0)
			{
				constraint.Insert(0, "PRIMARY KEY(");
				constraint.Append(")");

				result = constraint.ToString();
			}
			else
				result = base.BuildTableConstraint(coldefs);
			
			return result;
		}

		/// <summary>
		/// Only a constant that wraps a parameter whose name starts with "@@" is written, as the
		/// bare name; every other term gives null.
		/// </summary>
		public override string WriteTerm(SqlExpression expr)
		{
			string result;

			if (expr is SqlConstantColumn)
			{
				SqlConstantColumn constant = (SqlConstantColumn)expr;

				if (constant.GetExpr() is SqlValueExpression)
				{
					SqlValueExpression value = (SqlValueExpression)constant.GetExpr();

					if (value.IsParameter() && value.GetParameterName().StartsWith("@@"))
					{
						result = value.GetParameterName();
					}
					else
						result = null;
				}
				else
					result = null;
			}
			else
				result = null;
			
			return result;
		}

		/// <summary>
		/// Escapes the closing bracket first, then passes the result to the static rebuild options
		/// for quoting.
		/// </summary>
		private string QuoteIdentifier (string name)
			=> rebuildOptions.QuoteIdentifierWithDot (EncodeIdentifier (name, "[", "]"));
	}
}
