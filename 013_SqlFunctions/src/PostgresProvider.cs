/*
 * Provider with lowercase type names, "@{0}" parameters, double-quote identifiers with embedded
 * quotes doubled, and a static PostgreSqlDialect shared by all instances. Statement building
 * appends LIMIT and OFFSET text after the built SQL when the parsed select asks for them. Bulk
 * updates are written as INSERT ... SELECT with ON CONFLICT DO UPDATE. Boolean parameters that
 * arrive as other types become bool by comparison with 1. Subclasses mainly override the
 * connection name and ResolveAlias.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class PostgresProvider : DataProviderBase
	{
		public PostgresProvider()
		{
			SetProviderName("");
		}

		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			return "Npgsql";
		}

		/// <inheritdoc/>
		public override Dialect GetDialect()
		{
			return dialect;
		}

		/// <inheritdoc/>
		public override string GetParameterFormat()
		{
			return "@{0}";
		}

		/// <inheritdoc/>
		public override string GetDefaultTypeAlias()
		{
			return "date";
		}

		/// <inheritdoc/>
		public override string GetDefaultTypeName()
		{
			return "timestamp";
		}

		/// <inheritdoc/>
		public override string GetNativeTypeName()
		{
			return "time";
		}

		/// <inheritdoc/>
		public override string GetDefaultCatalog()
		{
			return "float";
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
			return "smallint";
		}

		/// <inheritdoc/>
		public override string GetDefaultDatabaseName()
		{
			return "boolean";
		}

		/// <inheritdoc/>
		public override string GetDefaultSchemaName()
		{
			return "text";
		}

		/// <inheritdoc/>
		public override string GetSizedTypeName(bool isMax, int length)
		{
			return "varchar(" + length + ")";
		}

		/// <inheritdoc/>
		public override string GetIdentityColumnDefinition()
		{
			return " SERIAL Primary Key";
		}

		/// <inheritdoc/>
		public override string GetQuoteFormat()
		{
			return "\"{0}\"";
		}

		/// <inheritdoc/>
		public override string GetQualifiedName(string tableName, string newTableName)
		{
			// Both names are inserted exactly as given, with no quoting, so callers pass them
			// already formatted.
			TextBuilder sb = new TextBuilder();
			RebuildOptions buildOptions = GetRebuildOptions();
			sb.uS("ALTER TABLE ");
			sb.uS(tableName);
			sb.uS(" RENAME TO ");
			sb.uS(newTableName);

			return sb.ToString();
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			return new PostgresProvider();
		}

		/// <inheritdoc/>
		public override object ConvertParameterValue(object value, System.Data.DbType dbType)
		{
			if (value == null)
			{
				return null;
			}
			else if (dbType == System.Data.DbType.Boolean && !(value is bool))
			{
				// A value that is not a bool counts as true only when Equals(1) holds: a boxed int
				// 1 gives true, while a long 1L, the string "1" or 0 give false.
				return value.Equals(1);
			}
			return base.ConvertParameterValue(value, dbType);
		}

		/// <inheritdoc/>
		public override string BuildStatement(SqlParser sqlParser)
		{
			SqlQueryStatement select = sqlParser.GetSelect();
			RebuildOptions buildOptions = GetRebuildOptions();
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(GetDialect());
			sqlBuilder.SetBuildOptions(buildOptions);

			// Paging text is appended after the fully built statement, with LIMIT before OFFSET,
			// and each is added only when its value is positive. For example, limit 10 with offset
			// 0 adds only the LIMIT clause. Statements that are not selects skip this and are
			// built directly.
			if (select != null && (select.GetLimit() > 0 || select.GetOffset() > 0))
			{
                TextBuilder bob = new TextBuilder();
                bob.uS(sqlBuilder.Build(sqlParser.GetStatement()));
				if (select.GetLimit() > 0)
				{
                    bob.uS(" LIMIT ").uS(select.GetLimit()).uS(" ");
				}
				if (select.GetOffset() > 0)
				{
					bob.uS(" OFFSET ").uS(select.GetOffset()).uS(" ");
				}
				return bob.ToString();
			}
			return sqlBuilder.Build(sqlParser.GetStatement());
		}

		/// <inheritdoc/>
		public override bool CanAlterColumnSize()
		{
			return false;
		}

		/// <inheritdoc/>
		public override bool CanAlterColumnType()
		{
			return false;
		}

		/// <inheritdoc/>
		public override bool CanBackupRows()
		{
			return false;
		}

		/// <inheritdoc/>
		public override String BuildUpdateJoinQuery(String targetTableSql, String sourceTableSql, ItemList<string> columnNamesInOrder, int[] pkIndices)
		{
			TextBuilder pkCondition = new TextBuilder();
			TextBuilder nonPkAssignments = new TextBuilder();
			// Collects each key column named in pkIndices, in pkIndices order, for the ON CONFLICT
			// target.
			for (int i = 0; i < pkIndices.Length; i++)
			{
				if (pkCondition.B() > 0)
				{
					pkCondition.uS(",");
				}
				pkCondition.uS(FormatIdentifier(columnNamesInOrder.GetItem(pkIndices[i])));
			}
			// Every column, key columns included, is assigned from excluded, PostgreSQL's name for
			// the row whose insert conflicted. Example: columns id and name with key index 0 give
			// ON CONFLICT (id) DO UPDATE SET id=excluded.id,name=excluded.name.
			for (int i = 0; i < columnNamesInOrder.CountItems(); i++)
			{
				string columnName = columnNamesInOrder.GetItem(i);
				if (nonPkAssignments.B() > 0)
				{
					nonPkAssignments.uS(",");
				}
				nonPkAssignments.uS(FormatIdentifier(columnName)).uS("=").uS("excluded.").uS(FormatIdentifier(columnName));
			}
			// SELECT * relies on the source table's columns lining up with the target's column
			// order.
			return "INSERT INTO " + targetTableSql + " SELECT * FROM " + sourceTableSql + " ON CONFLICT (" + pkCondition + ") DO UPDATE SET " + nonPkAssignments.ToString();
		}

		/// <inheritdoc/>
		public override String GetCatalogPrefix()
		{
			return "9.5.0";
		}

		/// <inheritdoc/>
		public override string QuoteIdentifier(string identifier)
		{
			// Embedded double quotes are doubled before wrapping, so a"b becomes "a""b".
			if(!Utilities.IsNullOrEmpty(identifier) && identifier.IndexOf('"') != -1)
			{
				identifier = Utilities.ReplaceIfNotEmpty(identifier, "\"", "\"\"");
			}
			return string.Format(GetQuoteFormat(), identifier);
		}

		private static Dialect dialect = new PostgreSqlDialect();
	}
}
