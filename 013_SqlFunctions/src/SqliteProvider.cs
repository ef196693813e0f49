/*
 * SQLite provider that maps Boolean parameters to Int32, stores bools as 1 or 0 and sends Time
 * values as text. It uses bracket quoting except for names that contain brackets. Statement
 * building prepares the parsed statement in steps. First comes optional rewriting of DATEPART
 * select columns to strftime. Next comes validation and rewriting of a single auto-increment key
 * column in CREATE TABLE. Last, a SqliteValueModifier pass rewrites boolean literals through this
 * provider's MapParameterType and ConvertParameterValue. A single static SqliteDialect is shared
 * by every instance.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SqliteProvider : DataProviderBase
	{
		/// <inheritdoc/>
		public SqliteProvider()
		{
		}

		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
		}

		/// <inheritdoc/>
		public override Dialect GetDialect()
		{
			return dialect;
		}

		/// <inheritdoc/>
		public override global::System.Data.DbType MapParameterType(System.Data.DbType dbType)
		{
			// Booleans are sent as Int32; every other type is returned unchanged.
			if (dbType == System.Data.DbType.Boolean)
			{
				dbType = System.Data.DbType.Int32;
			}
			return dbType;
		}

		/// <inheritdoc/>
		public override object ConvertParameterValue(object value, System.Data.DbType dbType)
		{
			if (value == null)
			{
				return null;
			}
			else if (dbType == System.Data.DbType.Time)
			{
				// Time values go out as their ToString text and skip the base conversion.
				return value.ToString();
			}
			else if (dbType == System.Data.DbType.Boolean && value is bool)
			{
				// A bool under DbType.Boolean becomes the int 1 or 0 before the base conversion,
				// while a value under Boolean that is not a bool reaches the base unchanged.
				value = ((bool) value) ? 1 : 0;
			}
			return base.ConvertParameterValue(value, dbType);
		}

		/// <inheritdoc/>
		public override string GetNativeTypeName()
		{
			return "datetime";
		}

		/// <inheritdoc/>
		public override string GetDefaultTypeAlias()
		{
			return "date";
		}

		/// <inheritdoc/>
		public override string GetDefaultTypeName()
		{
			return "datetime";
		}

		/// <inheritdoc/>
		public override string GetDefaultCatalog()
		{
			return "double";
		}

		/// <inheritdoc/>
		public override bool SupportsCatalogNames()
		{
			return false;
		}

		/// <inheritdoc/>
		public override string GetDecimalTypeName(int length, int scale)
		{
			return "decimal";
		}

		/// <inheritdoc/>
		protected internal override int GetMaxPrecision()
		{
			return 31;
		}

		/// <inheritdoc/>
		public override string GetDbTypeName()
		{
			return "bigint";
		}

		/// <inheritdoc/>
		public override string GetDriverKey()
		{
			return "integer";
		}

		/// <inheritdoc/>
		public override string GetProviderNamespace()
		{
			return "tinyint";
		}

		/// <inheritdoc/>
		public override string GetDefaultDatabaseName()
		{
			return "tinyint";
		}

		/// <inheritdoc/>
		public override string GetDefaultSchemaName()
		{
			return "TEXT";
		}

		/// <inheritdoc/>
		public override string GetSizedTypeName(bool isMax, int length)
		{
			return "nvarchar(" + length + ")";
		}

		/// <inheritdoc/>
		public override string GetQuoteFormat()
		{
			return "[{0}]";
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			return new SqliteProvider();
		}

		/// <inheritdoc/>
		protected internal string BuildStatement(SqlParser sqlParser, bool convertFormulas)
		{
			SqlBuilder sb = SqlBuilder.CreateBuilder(GetDialect());
			sb.SetBuildOptions(GetRebuildOptions());
			sb.SetStatement(sqlParser.GetStatement());
			SqlCollection<SqlColumn> columns = null;
			
			// DATEPART rewriting runs only when convertFormulas is true and the statement has a
			// select. The public BuildStatement passes false, so that path never rewrites.
			if(convertFormulas && sqlParser.GetSelect() != null)
			{
				columns = new SqlCollection<SqlColumn>();
				foreach (SqlColumn column in sqlParser.GetSelect().GetColumns())
				{
					if (column is SqlFormulaColumn)
					{
						columns.Add(ConvertFormulaColumn((SqlFormulaColumn)column));
					}
					else
					{
						columns.Add(column);
					}
				}
			}
			if (sqlParser.GetCreateTable() != null)
			{
				SqlColumnDefinition foundIdentityCandidate = null;
				int keyCols = 0;
				foreach (SqlColumnDefinition def in sqlParser.GetCreateTable().GetColumnDefinitions())
				{
					// An auto-increment column must be a key (error 406), must be the only
					// auto-increment column (407), and must have a type that StringSlicer.t
					// matches against INTEGER or INT (408).
					if(def.AutoIncrement != null && def.AutoIncrement.Length > 0)
					{
						if (!def.IsKey)
						{
							throw ErrorMessages3.CreateException(406);
						}
						else if (foundIdentityCandidate != null)
						{
							throw ErrorMessages3.CreateException(407);
						}
						string dt = def.DataType;
						if (!(StringSlicer.t(dt, "INTEGER") || StringSlicer.t(dt, "INT")))
						{
							throw ErrorMessages3.CreateException(408);
						}
						foundIdentityCandidate = def;
					}
					if(def.IsKey)
					{
						++keyCols;
					}
				}
				// SQLite accepts AUTOINCREMENT only on a single-column INTEGER PRIMARY KEY, so an
				// auto-increment column in a composite key is refused (409). Otherwise the
				// column's key flag is cleared, so the key is stated only in its AutoIncrement
				// text, and its type becomes GetDriverKey, which is integer here.
				if(foundIdentityCandidate != null)
				{
					if(keyCols > 1)
					{
						throw ErrorMessages3.CreateException(409);
					}
					foundIdentityCandidate.IsKey = false;
					foundIdentityCandidate.AutoIncrement = "PRIMARY KEY AUTOINCREMENT";
					foundIdentityCandidate.DataType = GetDriverKey();
				}
			}

			SqliteValueModifier dialectAdvanceTryModify = new SqliteValueModifier(this);
			// The modifier runs after the CREATE TABLE rewrite. The statement is fetched again
			// afterwards, so the builder holds whatever statement the parser returns after Modify.
			dialectAdvanceTryModify.Modify(sqlParser);
			sb.SetStatement(sqlParser.GetStatement());
			
			if(columns != null)
			{
				sb.SetColumns(columns);
			}
			
			string sql = sb.Build();
			return sql;
		}

		/// <inheritdoc/>
		public override string BuildStatement(SqlParser sqlParser)
		{
            string builtSql = BuildStatement(sqlParser, false);
			return builtSql;
		}

		private SqlFormulaColumn ConvertFormulaColumn(SqlFormulaColumn sqlFormulaColumn)
		{
			// The function name is compared in upper case, so datepart and DATEPART both match;
			// every other formula is returned as it is.
			if (sqlFormulaColumn.GetColumnName().ToUpper().Equals("DATEPART"))
			{
				return ConvertDatePart(sqlFormulaColumn);
			}
			return sqlFormulaColumn;
		}

		private SqlFormulaColumn ConvertDatePart(SqlFormulaColumn sqlFormulaColumn2)
		{
			// Only the two-argument form is rewritten; any other argument count returns the column
			// unchanged.
			if (sqlFormulaColumn2.GetParameters().Size() != 2)
			{
				return sqlFormulaColumn2;
			}

			// The part name is the first argument's ToString text in lower case, and unknown names
			// leave the column as it is. Example: DATEPART(yy, OrderDate) becomes strftime with
			// the string value %Y and OrderDate as arguments, keeping the original alias.
			string part = sqlFormulaColumn2.GetParameters().Get(0).ToString().ToLower();
			SqlExpression expression = sqlFormulaColumn2.GetParameters().Get(1);
			string text = "";
			if (part.Equals("year") || part.Equals("yy") || part.Equals("yyyy"))
			{
				text = "%Y";
			}
			else if (part.Equals("month") || part.Equals("mm") || part.Equals("m"))
			{
				text = "%m";
			}
			else if (part.Equals("day") || part.Equals("dd") || part.Equals("d"))
			{
				text = "%d";
			}
			else if (part.Equals("hour") || part.Equals("hh"))
			{
				text = "%H";
			}
			else if (part.Equals("minute") || part.Equals("mi") || part.Equals("n"))
			{
				text = "%M";
			}
			else if (part.Equals("second") || part.Equals("ss") || part.Equals("s"))
			{
				text = "%S";
			}
			else if (part.Equals("week") || part.Equals("wk") || part.Equals("ww"))
			{
				text = "%W";
			}
			else if (part.Equals("weekday") || part.Equals("dw"))
			{
				text = "%w";
			}

			if (text.Equals(""))
			{
				return sqlFormulaColumn2;
			}

			SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
			parameters.Add(new SqlValueExpression(SqlValueType.STRING, text));
			parameters.Add(expression);
			return new SqlFormulaColumn("strftime", sqlFormulaColumn2.GetAlias(), parameters);
		}

		/// <inheritdoc/>
		public override bool CanAlterColumnSize()
		{
			return true;
		}

		/// <inheritdoc/>
		public override bool CanAlterColumnType()
		{
			return false;
		}

		/// <inheritdoc/>
		public override bool CanBackupRows()
		{
			return true;
		}

		/// <inheritdoc/>
		public override bool SupportsNullableColumns()
		{
			return false;
		}

		/// <inheritdoc/>
		public override bool SupportsSchemaNames()
		{
			return true;
		}

		/// <inheritdoc/>
		public override string GetQualifiedName(string tableName, string newTableName)
		{
			return BuildRenameTableSql(tableName, newTableName);
		}

		/// <summary>
		/// Static, so it can be used without an instance; both names are inserted as given, without
		/// quoting.
		/// </summary>
		internal static string BuildRenameTableSql(string tableName, string newTableName)
		{
			TextBuilder stringBuilder = new TextBuilder();
			stringBuilder.uS("ALTER TABLE ");
			stringBuilder.uS(tableName);
			stringBuilder.uS(" RENAME TO ");
			stringBuilder.uS(newTableName);
			return stringBuilder.ToString();
		}

		/// <inheritdoc/>
		public override string QuoteIdentifier(string identifier)
		{
			if(!Utilities.IsNullOrEmpty(identifier))
			{
				// Names containing [ or ] would clash with the bracket quote format. They are
				// wrapped in double quotes instead, with embedded double quotes doubled, so a]b
				// becomes "a]b".
				if(identifier.IndexOf('[') != -1 || identifier.IndexOf(']') != -1)
				{
					identifier = Utilities.ReplaceIfNotEmpty(identifier, "\"", "\"\"");
					return "\"" + identifier + "\"";
				}
			}
			return string.Format(GetQuoteFormat(), identifier);
		}

		private static Dialect dialect = new SqliteDialect();

		/// <summary>
		/// Tree visitor that BuildStatement uses to rewrite constant literals with the owning
		/// provider's type mapping.
		/// </summary>
		internal sealed class SqliteValueModifier : SqlModifier
		{ 
			private SqliteProvider provider;

			public SqliteValueModifier(SqliteProvider provider)
			{
				this.provider = provider;
			}

			protected override SqlExpression Visit(SqlExpression sqlExpression)
			{
				if (sqlExpression is SqlValueExpression)
				{
					SqlValueExpression sqlValueExpression = (SqlValueExpression)sqlExpression;
					// Only evaluatable literals that are not parameters are considered; all other
					// expressions go straight to base.Visit.
					if (sqlValueExpression.IsEvaluatable() && !sqlValueExpression.IsParameter())
					{
						object boolValue = null;
						SqlValue sqlValue = sqlValueExpression.Evaluate();
						global::System.Data.DbType dbType = provider.MapParameterType(DataHelper.ToDbTypeCode(sqlValue.GetDataType()));
						// The rewrite applies only when the mapped type equals
						// DataHelper.ToDbTypeCode(11) and the literal's own type code is 3. The
						// value is read as a bool, defaulting to false, and converted under the
						// literal's original type. It is then wrapped in a new literal that
						// carries the mapped type code.
						if (dbType == DataHelper.ToDbTypeCode(11) && sqlValue.GetDataType() == 3)
						{
                            //turn the bool into an int
							boolValue = sqlValue.GetValueAsBool(false);
							object obj = provider.ConvertParameterValue(boolValue, DataHelper.ToDbTypeCode(sqlValue.GetDataType()));
							SqlValue sqlValue2 = new SqlValue((int) dbType, obj, (string)null);
							return new SqlValueExpression(sqlValue2);
						}
					}
				}
				return base.Visit(sqlExpression);
			}
		}
	}
}
