/*
 * Provider keyed by a connection name given at construction. It returns that name as its default
 * connection name and copies it into the instance ResolveAlias creates. Every other answer is
 * fixed: bracket quoting, BINARY and DECIMAL type strings with sizes filled in, and all three
 * capability flags true. Parameter types and values pass through unchanged. GetDialect returns
 * null, so BuildStatement names its builder with the string "Sqlite" instead of asking for a
 * dialect.
 */
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class NamedProvider : DataProviderBase
	{
		private string connectionName;

		public NamedProvider(string connectionName)
		{
			this.connectionName = connectionName;
		}

		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			return connectionName;
		}

		/// <inheritdoc/>
		public override string GetProviderNamespace()
		{
			return "SMALLINT";
		}

		/// <inheritdoc/>
		public override string GetDefaultDatabaseName()
		{
			return "BIT";
		}

		/// <inheritdoc/>
		public override string GetDriverKey()
		{
			return "INTEGER";
		}

		/// <inheritdoc/>
		public override string GetDbTypeName()
		{
			return "BIGINT";
		}

		/// <inheritdoc/>
		public override string GetDefaultCatalog()
		{
			return "DOUBLE";
		}

		/// <inheritdoc/>
		public override string GetNativeTypeName()
		{
			return "TIME";
		}

		/// <inheritdoc/>
		public override string GetDefaultTypeAlias()
		{
			return "DATE";
		}

		/// <inheritdoc/>
		public override string GetDefaultTypeName()
		{
			return "TIMESTAMP";
		}

		/// <inheritdoc/>
		public override string GetDefaultSchemaName()
		{
			return "BINARY";
		}

		/// <inheritdoc/>
		public override string GetSizedTypeName(bool isMax, int length)
		{
			// isMax is ignored: the pattern receives "BINARY" and the length as text, so a length
			// of 16 fills it as BINARY(16).
			return Utilities.FormatWithArgs("{0}({1})", new string[2]
			{
				"BINARY",
				string.Concat(length)
			});
		}

		/// <inheritdoc/>
		public override string GetDecimalTypeName(int length, int scale)
		{
			// Length and scale fill the second and third slots, so 10 and 2 fill the pattern as
			// DECIMAL(10, 2).
			return Utilities.FormatWithArgs("{0}({1}, {2})", new string[3]
			{
				"DECIMAL",
				string.Concat(length),
				string.Concat(scale)
			});
		}

		/// <inheritdoc/>
		public override bool CanAlterColumnSize()
		{
			return true;
		}

		/// <inheritdoc/>
		public override bool CanAlterColumnType()
		{
			return true;
		}

		/// <inheritdoc/>
		public override bool CanBackupRows()
		{
			return true;
		}

		/// <inheritdoc/>
		public override string GetQuoteFormat()
		{
			return "[{0}]";
		}

		/// <inheritdoc/>
		public override System.Data.DbType MapParameterType(System.Data.DbType dbType)
		{
			return dbType;
		}

		/// <inheritdoc/>
		public override object ConvertParameterValue(object value, System.Data.DbType dbType)
		{
            object foundValue = value;
			return foundValue;
		}
		
		/// <inheritdoc/>
		public override string BuildStatement(SqlParser sqlParser)
		{
            // Uses the builder named "Sqlite" rather than GetDialect, which returns null for this
            // provider.
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder("Sqlite");
            sqlBuilder.SetBuildOptions(GetRebuildOptions());
			string builtSql = sqlBuilder.Build(sqlParser.GetStatement());
			return builtSql;
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			return new NamedProvider(connectionName);
		}

		/// <inheritdoc/>
		protected internal override int GetMaxPrecision()
		{
			// Reports zero as the maximum precision, unlike the other providers here.
			return 0;
		}

		/// <inheritdoc/>
		public override string GetQualifiedName(string tableName, string newTableName)
		{
			// No rename SQL is produced; callers get null and must handle it.
			return null;
		}
		
		/// <inheritdoc/>
		public override Dialect GetDialect()
		{
			return null;
		}
	}
}
