/*
 * Provider built around a provider name given by the caller, with generic type names and
 * double-quote identifier quoting. Its dialect is a ConfiguredDialect, created lazily and cached
 * per instance. It is configured from the rebuild options present at that moment. ResolveAlias
 * copies the provider name into a new instance, and table renaming yields null rather than SQL.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class GenericSqlProvider : DataProviderBase
	{
		private Dialect dialect;

		public GenericSqlProvider(string providerName)
		{
			SetProviderName(providerName);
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
		public override string GetQuoteFormat()
		{
			return "\"{0}\"";
		}

		/// <inheritdoc/>
		public override string QuoteIdentifier(string identifier)
		{
			string quoteFormat = GetQuoteFormat();
			// The quote characters are the format's first and last characters, and for "{0}" in
			// double quotes both are the double-quote mark. They go with the identifier to
			// NameResolver.h before the format wraps the result.
			String openQuote = "" + quoteFormat[0];
			String closeQuote = "" + quoteFormat[quoteFormat.Length - 1];
			String str = NameResolver.h(identifier, openQuote, closeQuote);
			string str2 = string.Format(quoteFormat, str);
			string result = str2;
			return result;
		}

		/// <inheritdoc/>
		public override Dialect GetDialect()
		{
			// Built on the first call only, from the rebuild options available then. Later calls
			// return the same object.
			if (dialect == null)
			{
				ConfiguredDialect configuredDialect = new ConfiguredDialect();
				configuredDialect.B(GetRebuildOptions());
				dialect = configuredDialect;
			}
			return dialect;
		}

		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			// Returns the name given to the constructor.
			return GetProviderName();
		}

		/// <inheritdoc/>
		public override string GetDefaultTypeName()
		{
			return "TIMESTAMP";
		}

		/// <inheritdoc/>
		public override string GetNativeTypeName()
		{
			return "TIME";
		}

		/// <inheritdoc/>
		public override string GetDefaultCatalog()
		{
			return "DOUBLE PRECISION";
		}

		/// <inheritdoc/>
		public override string GetDbTypeName()
		{
			return "BIGINT";
		}

		/// <inheritdoc/>
		public override string GetDriverKey()
		{
			return "INTEGER";
		}

		/// <inheritdoc/>
		public override string GetProviderNamespace()
		{
			return "SMALLINT";
		}

		/// <inheritdoc/>
		public override string GetDefaultDatabaseName()
		{
			return "BOOLEAN";
		}

		/// <inheritdoc/>
		public override string GetDefaultSchemaName()
		{
			return "CLOB(4294967295)";
		}

		/// <inheritdoc/>
		public override string GetSizedTypeName(bool isMax, int length)
		{
			return "VARCHAR(" + length + ")";
		}

		/// <inheritdoc/>
		public override string GetQualifiedName(string tableName, string newTableName)
		{
			return null;
		}

		/// <inheritdoc/>
		protected internal override int GetMaxPrecision()
		{
			return 255;
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			return new GenericSqlProvider(GetProviderName());
		}
	}
}
