/*
 * Converts ALTER TABLE actions between token streams and SQL text for two dialects, SQLite and
 * PostgreSQL. Each Parse method peeks at the next token with LookaheadToken2, consumes tokens with
 * NextToken and builds an action object. The matching Build method turns that object back into a
 * fragment with a leading space, which is meant to follow the table name. Cases a dialect does not
 * handle itself go to the base Dialect. Each class reads a static RebuildOption for identifier
 * resolution and quoting.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Accepts only ADD column among column changes; ALTER and DROP column throw in both parsing
	/// and building.
	/// </summary>
	internal class SqliteDialect : Dialect {
		/// <summary>
		/// The returned text is " ADD" followed directly by the column definition that
		/// DialectUtilities builds with the SQLite options.
		/// </summary>
		public override string BuildAlterAction(AlterAction action) {
			AlterTableAction tableAction;
			SqlCollection<SqlColumnDefinition> columns;
			TextBuilder builder;
			string result;

			if(action is AlterTableAction) {
				tableAction = (AlterTableAction)action;
				columns = tableAction.GetColumnDefinitions();

				if(tableAction.GetAlterOption() == SqlAlterOptions.ADD_COLUMN) {
					builder = new TextBuilder();
					builder.Append(" ADD");

					// Exactly one definition is required; an empty collection or one with several
					// definitions throws before any text is produced.
					if(columns.Size() != 1) {
						throw new DetailedException("NativeSqliteDialect", "Add column action must have one column definition.");
					}

					builder.Append(DialectUtilities.BuildColumnDefinition(columns.Get(0), RebuildOption));
					result = builder.ToString();
				} else if(tableAction.GetAlterOption() == SqlAlterOptions.ALTER_COLUMN) {
					throw new DetailedException("NativeSqliteDialect", "The Sqlite does not support alter column action.");

				} else if(tableAction.GetAlterOption() == SqlAlterOptions.DROP_COLUMN) {
					throw new DetailedException("NativeSqliteDialect", "The Sqlite does not support drop column action.");
				} else {
					// Other alter options, such as renames, use the base dialect's text.
					result = base.BuildAlterAction(action);
				}
			} else {
				result = base.BuildAlterAction(action);

			}
			return result;
		}

		public override AlterAction ParseAlterAction(SqlTokenizer tokenizer) {
			// The first token is only peeked, so the base parser still sees it unconsumed when no
			// branch matches.
			SqlToken token = tokenizer.LookaheadToken2();
			SqlCollection<SqlColumnDefinition> columns;
			AlterAction result;

			if(token.Equals("ADD")) {
				tokenizer.NextToken();

				columns = new SqlCollection<SqlColumnDefinition>();
				// Exactly one column definition is read per ADD, after an optional COLUMN keyword.
				if(tokenizer.LookaheadToken2().Equals("COLUMN")) {
					tokenizer.NextToken();
				}
				columns.Add(ParseColumnDefinition(tokenizer));
				result = new AddColumnAction(columns, false, false);
			} else if(token.Equals("ALTER")) {
				// ALTER and DROP are rejected here, so actions SQLite cannot run are never built
				// as objects.
				throw new DetailedException("NativeSqliteDialect", "The Sqlite does not support alter column action.");

			} else if(token.Equals("DROP")) {
				throw new DetailedException("NativeSqliteDialect", "The Sqlite does not support drop column action.");

			} else {
				result = base.ParseAlterAction(tokenizer);
			}
			return result;
		}

		public SqliteDialect() {
		}

		/// <summary>
		/// Static and shared by every instance; selects SQLite conventions when column definitions
		/// are rebuilt.
		/// </summary>
		private static RebuildOptions RebuildOption = RebuildOptions.SQLite;
	}

	internal class PostgreSqlDialect : Dialect {
		/// <summary>
		/// Unquoted identifiers fold to lower case and quoted ones keep their spelling, e.g.
		/// MyTable becomes mytable but a quoted MyTable stays MyTable.
		/// </summary>
		public override string ParseIdentifierName(SqlToken token) {
			string name;

			if(token.WasQuoted) {
				name = token.Value;
			} else {
				name = Utilities.ToLowerInvariant(token.Value);

			}
			return name;
		}

		/// <summary>
		/// Each supported option requires exactly one column definition and yields a fragment like
		/// " DROP COLUMN IF EXISTS name" or " ALTER COLUMN name SET DATA TYPE numeric(10,2)". Each
		/// name is passed through NameResolver and then quoted with the PostgreSQL options.
		/// </summary>
		public override string BuildAlterAction(AlterAction action) {
			AlterTableAction tableAction;
			SqlCollection<SqlColumnDefinition> columns;
			SqlAlterOptions option;
			TextBuilder builder;
			SqlColumnDefinition column;
			ReNameTableAction renameTable;
			ReNameColumnAction renameColumn;
			string result;

			if(action is AlterTableAction) {
				tableAction = (AlterTableAction)action;
				columns = tableAction.GetColumnDefinitions();
				option = tableAction.GetAlterOption();

				if(option == SqlAlterOptions.ADD_COLUMN) {
					if(columns.Size() != 1) {
						throw new DetailedException("PostgreSqlDialect", "Add column action must have one column definition.");

					}
					builder = new TextBuilder();
					builder.Append(" ADD COLUMN");
					builder.Append(" ").Append(BuildColumnDefinition(columns.Get(0)));
					result = builder.ToString();

				} else if(option == SqlAlterOptions.ALTER_COLUMN) {
					if(columns.Size() != 1) {
						throw new DetailedException("PostgreSqlDialect", "Alter column action must have one column definition.");

					}
					builder = new TextBuilder();
					builder.Append(" ALTER COLUMN");
					column = columns.Get(0);
					builder.Append(" ").Append(RebuildOption.QuoteIdentifierWithDot(NameResolver.Resolve(column.ColumnName, RebuildOption)));
					// The size and scale factors are written with the type, e.g. numeric(10,2).
					builder.Append(" SET DATA TYPE ").Append(DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
					result = builder.ToString();
				} else if(option == SqlAlterOptions.DROP_COLUMN) {
					if(columns.Size() != 1) {
						throw new DetailedException("PostgreSqlDialect", "Drop column action must have one column definition.");

					}
					builder = new TextBuilder();
					builder.Append(" DROP COLUMN");

					// IF EXISTS is written only when the parsed action carried it, so the drop
					// round-trips.
					if(tableAction.HasIfExistsForColumn()) {
						builder.Append(" IF EXISTS");
					}
					column = columns.Get(0);
					builder.Append(" ").Append(RebuildOption.QuoteIdentifierWithDot(NameResolver.Resolve(column.ColumnName, RebuildOption)));

					result = builder.ToString();
				} else if(option == SqlAlterOptions.RENAME_TABLE) {
					// An action whose option is RENAME_TABLE is cast to ReNameTableAction, so
					// another type with that option throws InvalidCastException.
					renameTable = (ReNameTableAction)tableAction;
					builder = new TextBuilder();
					builder.Append(" RENAME TO");
					builder.Append(" ").Append(RebuildOption.QuoteIdentifierWithDot(NameResolver.Resolve(renameTable.GetNameToTable().GetName(), RebuildOption)));

					result = builder.ToString();
				} else if(option == SqlAlterOptions.RENAME_COLUMN) {
					// The source column's name is written without its table or schema parts,
					// because the statement already names the table.
					renameColumn = (ReNameColumnAction)tableAction;
					builder = new TextBuilder();
					builder.Append(" RENAME COLUMN");
					builder.Append(" ").Append(RebuildOption.QuoteIdentifierWithDot(NameResolver.Resolve(renameColumn.GetSrcColumn().GetColumnName(), RebuildOption)));
					builder.Append(" TO ").Append(RebuildOption.QuoteIdentifierWithDot(NameResolver.Resolve(renameColumn.GetNameToColumn().GetColumnName(), RebuildOption)));

					result = builder.ToString();

				} else {
					result = base.BuildAlterAction(action);
				}
			} else {
				result = base.BuildAlterAction(action);
			}
			return result;
		}

		/// <summary>
		/// Reads the part after the table name: ADD [COLUMN] def, ALTER [COLUMN] name [SET DATA]
		/// TYPE type, DROP [COLUMN] [IF EXISTS] name, RENAME TO table, or RENAME [COLUMN] name TO
		/// name.
		/// </summary>
		public override AlterAction ParseAlterAction(SqlTokenizer tokenizer) {
			SqlToken token = tokenizer.LookaheadToken2();
			SqlCollection<SqlColumnDefinition> columns;
			SqlColumnDefinition column;
			DataTypeDefinition dataType;
			bool ifExists;
			bool expectType;
			string newTableName, catalog, schema, table, columnName, newColumnName;
			string[] nameParts;
			AlterAction result;

			if(token.Equals("ADD")) {
				columns = new SqlCollection<SqlColumnDefinition>();

				tokenizer.NextToken();
				token = tokenizer.LookaheadToken2();

				if(token.Equals("COLUMN")) {
					tokenizer.NextToken();
				}
				columns.Add(ParseColumnDefinition(tokenizer));
				result = new AddColumnAction(columns, false, false);

			} else if(token.Equals("ALTER")) {
				tokenizer.NextToken();
				// The second NextToken returns either COLUMN or, when that keyword is left out,
				// the column name itself.
				token = tokenizer.NextToken();

				if(token.Equals("COLUMN")) {
					token = tokenizer.NextToken();
				}
				columns = new SqlCollection<SqlColumnDefinition>();
				column = new SqlColumnDefinition();
				column.ColumnName = DialectUtilities.ParseIdentifierName(token, this);

				token = tokenizer.LookaheadToken2();
				// TYPE is accepted alone or after SET DATA. SET followed by anything else, such as
				// DEFAULT, clears expectType, and the method then returns null with the rest
				// unread.
				expectType = true;

				if(token.Equals("SET")) {
					tokenizer.NextToken();
					token = tokenizer.LookaheadToken2();

					if(token.Equals("DATA")) {
						tokenizer.NextToken();
						token = tokenizer.LookaheadToken2();
					} else {
						expectType = false;
					}
				}
				if(expectType && token.Equals("TYPE")) {
					tokenizer.NextToken();
					dataType = DialectUtilities.ParseDataType(tokenizer, DataTypes);

					column.DataType = dataType.GetDataType();

					// Only the first type factor is kept as ColumnSize, e.g. varchar(40) gives 40.
					if(dataType.GetFactors().Length >= 1) {
						column.ColumnSize = dataType.GetFactors()[0];
					}
					columns.Add(column);
					result = new AlterColumnAction(columns);
				} else {
					result = null;
				}
			} else if(token.Equals("DROP")) {
				tokenizer.NextToken();
				token = tokenizer.NextToken();

				if(token.Equals("COLUMN")) {
					token = tokenizer.NextToken();
				}
				ifExists = false;

				if(token.Equals("IF")) {
					// EnsureNextToken requires EXISTS right after IF. The token after it is the
					// column name.
					tokenizer.EnsureNextToken("EXISTS");
					token = tokenizer.NextToken();
					ifExists = true;
				}
				columns = new SqlCollection<SqlColumnDefinition>();
				column = new SqlColumnDefinition();
				column.ColumnName = DialectUtilities.ParseIdentifierName(token, this);
				columns.Add(column);
				result = new DropColumnAction(columns, ifExists);

			} else if(token.Equals("RENAME")) {
				tokenizer.NextToken();
				token = tokenizer.LookaheadToken2();

				// RENAME TO renames the table itself; any other token after RENAME starts a column
				// rename.
				if(token.Equals("TO")) {
					tokenizer.NextToken();
					token = tokenizer.NextToken();
					newTableName = DialectUtilities.ParseIdentifierName(token, this);

					result = new ReNameTableAction(new SqlTable(newTableName));

				} else {
					catalog = null;
					schema = null;
					table = null;
					columnName = null;
					newColumnName = null;

					// The optional COLUMN keyword after RENAME is skipped before the name parts are read.
					token = tokenizer.LookaheadToken2();

					if(token.Equals("COLUMN")) {
						tokenizer.NextToken();
					}

					nameParts = TokenSkipper.ReadNameParts(tokenizer, this);

					// Name parts map from the right, e.g. s.t.c gives schema s, table t and column
					// c, while t.c leaves the schema null. Catalog stays null in every case.
					if(nameParts.Length == 3) {
						schema = nameParts[0];
						table = nameParts[1];
						columnName = nameParts[2];
					} else if(nameParts.Length == 2) {
						table = nameParts[0];
						columnName = nameParts[1];
					} else if(nameParts.Length == 1) {
						columnName = nameParts[0];
					} else {
						throw new DetailedException("PostgreSQLDialect", "Invalid column name : " + Utilities.JoinValues(",", nameParts));
					}
					// TO is mandatory, and the new name is read as a single identifier token.
					tokenizer.EnsureNextToken("TO");
					token = tokenizer.NextToken();
					newColumnName = DialectUtilities.ParseIdentifierName(token, this);

					result = new ReNameColumnAction(new SqlGeneralColumn(new SqlTable(catalog, schema, table), columnName), new SqlGeneralColumn(newColumnName));

				}
			} else {
				result = base.ParseAlterAction(tokenizer);
			}

			return result;
		}

		/// <summary>
		/// Without AutoIncrement the column is written with its type, size and scale. With it,
		/// integer becomes serial and bigint becomes bigserial, because PostgreSQL expresses auto
		/// increment through those types. Any other type throws.
		/// </summary>
		public override string BuildColumnDefinition(SqlColumnDefinition definition) {
			TextBuilder builder = new TextBuilder();
			builder.Append(RebuildOption.QuoteIdentifierWithDot(NameResolver.Resolve(definition.ColumnName, RebuildOption)));

			string result;

			if(Utilities.IsNullOrEmpty(definition.AutoIncrement)) {
				builder.Append(" ").Append(DialectUtilities.AppendDataType(definition.DataType, definition.ColumnSize, definition.Scale));
			} else if(Utilities.EqualsIgnoreCase(definition.DataType, "integer")) {
				builder.Append(" serial");
			} else if(Utilities.EqualsIgnoreCase(definition.DataType, "bigint")) {
				builder.Append(" bigserial");
			} else {
				throw new DetailedException("PostgreSQLDialect", "The datatype \"" + definition.DataType + "\" does not support auto increment.");

			}
			result = builder.ToString();
			return result;
		}

		public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns) {
			TextBuilder builder = new TextBuilder();
			string result;

			foreach(SqlColumnDefinition column in columns) {
				if(column.IsKey) {
					// The separator goes in only before the second and later key names, so the
					// list never starts with a comma.
					if(builder.GetLength() > 0) {
						builder.Append(", ");
					}
					builder.Append(RebuildOption.QuoteIdentifierWithDot(NameResolver.Resolve(column.ColumnName, RebuildOption)));

				}
			}

			if(builder.GetLength() > 0) {
				// The prefix is inserted after the loop, so the empty-builder check above also
				// tells whether any key column exists. For keys id and code the result is PRIMARY
				// KEY(id, code), with each name quoted by RebuildOption.
				builder.Insert(0, "PRIMARY KEY(");
				builder.Append(")");

				result = builder.ToString();
			} else {
				// Without key columns, the base dialect decides the constraint text.
				result = base.BuildTableConstraint(columns);
			}
			return result;
		}

		public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer) {
			// Uses the shared column parser with this dialect's type list, so its identifiers are
			// also lower-cased by ParseIdentifierName.
			SqlColumnDefinition definition = DialectUtilities.ParseColumnDefinition(tokenizer, DataTypes, this);
			return definition;
		}

		public PostgreSqlDialect() {
		}

		/// <summary>
		/// Static and shared by every instance; chooses PostgreSQL quoting and name resolution for
		/// all built text.
		/// </summary>
		private static RebuildOptions RebuildOption = RebuildOptions.PostgreSQL;

		/// <summary>
		/// Type names that ParseDataType recognises, including multi-word ones such as double
		/// precision and character varying.
		/// </summary>
		private static string[] DataTypes = new string[]{
		"bigint",
		"int8",
		"bigserial",
		"serial8",
		"bit",
		"bit varying",
		"varbit",
		"boolean",
		"bool",
		"box",
		"bytea",
		"character varying",
		"varchar",
		"character",
		"char",
		"cidr",
		"circle",
		"date",
		"double precision",
		"float8",
		"inet",
		"integer",
		"int",
		"int4",
		"interval",
		"line",
		"lseg",
		"macaddr",
		"money",
		"numeric",
		"decimal",
		"path",
		"point",
		"polygon",
		"real",
		"float4",
		"smallint",
		"int2",
		"serial",
		"serial4",
		"text",
		"time",
		"timetz",
		"timestamp",
		"timestamptz",
		"tsquery",
		"tsvector",
		"txid_snapshot",
		"uuid",
		"xml"};
	}
}
