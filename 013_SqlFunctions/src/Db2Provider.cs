/*
 * Describes one database provider to the DataProviderBase machinery through fixed type-name
 * strings, capability flags, double-quote identifiers and SQL generation. Statements are built by
 * a SqlBuilder made from one static Db2Dialect and given this provider's rebuild options.
 * Parameter values pass through unchanged, and renaming a table throws. BuildUpdateJoinQuery
 * writes a MERGE statement that updates rows matching on the key columns and inserts the others.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class Db2Provider : DataProviderBase
	{
		/// <inheritdoc/>
		public override EvdeFen.Sql.Dialect GetDialect()
		{
			return dialect;
		}

		/// <inheritdoc/>
		public override string GetDbTypeName()
		{
			return "DOUBLE";
		}

		/// <inheritdoc/>
		public override string GetDefaultTypeName()
		{
			return "DATETIME";
		}

		/// <inheritdoc/>
		public override string GetDecimalTypeName(int length, int scale)
		{
			return "DECIMAL";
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
			return "INT";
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
		public override string GetDefaultSchemaName()
		{
			return "BLOB";
		}

		/// <inheritdoc/>
		public override string GetSizedTypeName(bool isMax, int length)
		{
			// The isMax flag is ignored, so every length goes into VARCHAR(n); for example, 40
			// gives VARCHAR(40).
			return "VARCHAR(" + length + ")";
		}

		/// <inheritdoc/>
		public override string GetNativeTypeName()
		{
			return "TIME";
		}

		/// <inheritdoc/>
		public override string GetDefaultConnectionName()
		{
			return "IBM.Data.DB2";
		}

		/// <inheritdoc/>
		public override string GetQuoteFormat()
		{
			return "\"{0}\"";
		}

		/// <inheritdoc/>
		protected internal override DataProviderBase ResolveAlias()
		{
			// Returns a new instance on each call rather than this object.
			return new Db2Provider();
		}

		//driver doesn't try to do anything to Date/Time/Timestamp
		/// <inheritdoc/>
		public override object ConvertParameterValue(object value, System.Data.DbType dbType)
		{
            object foundValue = value;
			return foundValue;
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
			return false;
		}

		/// <inheritdoc/>
		public override string GetQualifiedName(string tableName, string newTableName)
		{
			// This provider offers no table rename, so callers always get the ErrorMessages3
			// exception instead of SQL text.
			throw ErrorMessages3.CreateException(404);
		}

		/// <inheritdoc/>
		public override string BuildStatement(SqlParser sqlParser)
		{
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(GetDialect());
            sqlBuilder.SetBuildOptions(GetRebuildOptions());
			string builtSql = sqlBuilder.Build(sqlParser.GetStatement());
			return builtSql;
		}

		/// <inheritdoc/>
		public override String GetCatalogPrefix()
		{
			return "9.7.0";
		}

		/// <inheritdoc/>
		public override String BuildUpdateJoinQuery(String targetTableSql, String sourceTableSql, ItemList<string> columnNamesInOrder, int[] pkIndices)
		{
			TextBuilder notFromMatchSourceValuesValuesB = new TextBuilder();
			TextBuilder updateSetB = new TextBuilder();
			TextBuilder allColumnDefinitionsB = new TextBuilder();
			TextBuilder insertAllColumnsB = new TextBuilder();
			// Each column is visited once, in list order. Its formatted name goes to the INSERT
			// column list and to the VALUES list, and also to either the ON condition (key
			// columns) or the UPDATE SET list (all others). A column counts as a key when its
			// index appears anywhere in pkIndices.
			for (int i = 0; i < columnNamesInOrder.CountItems(); i++)
			{
				String columnName = columnNamesInOrder.GetItem(i);
				if (allColumnDefinitionsB.B() > 0)
				{
					allColumnDefinitionsB.uS(",");
				}
				allColumnDefinitionsB.uS(FormatIdentifier(columnName));
				bool foundPkMatch = false;
				for (int j = 0; j < pkIndices.Length; j++)
				{
					if (pkIndices[j] == i)
					{
						foundPkMatch = true;
						if (notFromMatchSourceValuesValuesB.B() > 0)
						{
							notFromMatchSourceValuesValuesB.uS(" AND ");
						}
						notFromMatchSourceValuesValuesB.uS("A.").uS(FormatIdentifier(columnName)).uS("=B.").uS(FormatIdentifier(columnName));
					}
				}
				if (!foundPkMatch)
				{
					if (updateSetB.B() > 0)
					{
						updateSetB.uS(",");
					}
					updateSetB.uS("A.").uS(FormatIdentifier(columnName)).uS("=B.").uS(FormatIdentifier(columnName));
				}
				if (insertAllColumnsB.B() > 0)
				{
					insertAllColumnsB.uS(",");
				}
				insertAllColumnsB.uS("B.").uS(FormatIdentifier(columnName));
			}
			// Example: columns id and name with pkIndices {0} give ON (A.id=B.id), UPDATE SET
			// A.name=B.name and INSERT (id,name) VALUES (B.id,B.name), with each name as
			// FormatIdentifier returns it. The WHEN MATCHED clause is left out when updateSetB.B()
			// is not positive, as when every column is a key.
			return "MERGE INTO " + targetTableSql + " AS A USING " + sourceTableSql + " AS B ON (" + notFromMatchSourceValuesValuesB.ToString() + ")" +
				(updateSetB.B() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateSetB.ToString() : "") +
				" WHEN NOT MATCHED THEN INSERT (" + allColumnDefinitionsB.ToString() + ") VALUES (" + insertAllColumnsB.ToString() + ");";
		}

		/// <summary>
		/// Created once and shared by every Db2Provider instance through GetDialect.
		/// </summary>
		private static Dialect dialect = new Db2Dialect();
	}
}
