/*
 * Provider for OLE DB connections with bracket quoting and fixed type names, used directly and as
 * the base of JetOleDbProvider. Before DateTime parameters reach the driver, it checks them
 * against a lowest allowed year. Long strings map to LONGTEXT. Statements are rendered through
 * StatementRebuilder.h with its rebuild options and dialect. Column resizing, row backup and table
 * renaming are not offered.
 */
using EvdeFen.Sql;
using System;
using System.Data;

namespace SqlFunctions
{
	internal class OleDbProvider : DataProviderBase
	{
        /// <inheritdoc/>
		public override string GetDbTypeName()
		{
			return "DOUBLE";
		}

		/// <inheritdoc/>
		public override string GetDefaultTypeAlias()
		{
			return "DATE";
		}

		/// <inheritdoc/>
		public override string GetDefaultTypeName()
		{
			return "DATETIME";
		}

		/// <inheritdoc/>
		public override string GetDecimalTypeName(int length, int scale)
		{
			// Length and scale are ignored, so every decimal column becomes CURRENCY.
			return "CURRENCY";
		}

		/// <inheritdoc/>
		protected internal override int GetMaxPrecision()
		{
			return 31;
		}

		/// <inheritdoc/>
		public override string GetDefaultCatalog()
		{
			return "DOUBLE";
		}

		/// <inheritdoc/>
		public override string GetDriverKey()
		{
			return "LONG";
		}

		/// <inheritdoc/>
		public override string GetProviderNamespace()
		{
			return "LONG";
		}

		/// <inheritdoc/>
		public override string GetDefaultDatabaseName()
		{
			return "BIT";
		}

		/// <inheritdoc/>
		public override string GetDefaultSchemaName()
		{
			return "LONGTEXT";
		}

		/// <inheritdoc/>
		public override string GetSizedTypeName(bool isMax, int length)
		{
			// Lengths up to 255 give VARCHAR(n), while isMax or any length of 256 or more gives
			// LONGTEXT; for example, 300 gives LONGTEXT.
			if (isMax || length > 255)
			{
				return "LONGTEXT";
			}
			return "VARCHAR(" + length + ")";
		}

		/// <inheritdoc/>
		public override string GetNativeTypeName()
		{
			return "DATETIME";
		}

		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			return "System.Data.OleDb";
		}

		/// <inheritdoc/>
		public override string GetQuoteFormat()
		{
			return "[{0}]";
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			return new OleDbProvider();
		}

		/// <inheritdoc/>
		public override object ConvertParameterValue(object obj, System.Data.DbType dbType)
		{
			if (obj is DateTime)
			{
				// Years before 1753 are rejected: when IsEnabled() holds, the value becomes null,
				// and otherwise an error naming the value is thrown. Dates in 1753 or later, and
				// any value that is not a DateTime, pass through unchanged.
				if (((DateTime)obj).Year < 1753)
				{
					if (IsEnabled())
					{
						return null;
					}
                    throw ErrorFactory.O("SQLException", "Value [{0}] does not fall within the expected range,", new object[] { obj.ToString() });
				}
			}
			return obj;
		}

		/// <inheritdoc/>
		public override bool CanAlterColumnSize()
		{
			return false;
		}

		/// <inheritdoc/>
		public override bool CanAlterColumnType()
		{
			return true;
		}

		/// <inheritdoc/>
		public override bool CanBackupRows()
		{
			return false;
		}

		/// <inheritdoc/>
		public override string GetQualifiedName(string tableName, string newTableName)
		{
			throw ErrorMessages3.CreateException(404);
		}

		/// <inheritdoc/>
		public override string BuildStatement(SqlParser sqlParser)
		{
			return StatementRebuilder.h(sqlParser, GetRebuildOptions(), GetDialect());
		}

		public OleDbProvider()
		{
		}
	}
}
