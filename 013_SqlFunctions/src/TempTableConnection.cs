/*
 * Connection that normalizes catalog, schema and table names before handing metadata lookups to
 * DataAccessBase3, and reports no catalogs or schemas. CreateTempTable can drop an existing temp
 * table, then builds a new one with the source table's columns and returns it. MergeTableData
 * reads the source columns again and merges rows between the two tables through SqlTableOps.
 * Failures in both are rethrown as provider exceptions labeled with ProviderName.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.CData.Snowflake;
using System.Linq;
using System.Text;

using CData;
using EvdeFen.Sql;
using EvdeFen.Sql.Ex;

namespace SqlFunctions
{
	internal class TempTableConnection : DataAccessBase3
	{
		public TempTableConnection(IDataConnection conn) : base(conn)
		{
		}

		#region Lifecycle Methods

		protected internal override void EnsureConnection(bool warm)
		{
			base.EnsureConnection(warm);
			QueryProcessor.x(app);
		}

		#endregion

		#region Capabilities

		public override string[] GetCatalogs()
		{
			// Opens the connection and logs the call, but always returns an empty array, so
			// callers see no catalogs.
			EnsureOpened();
			LogRealDb(DataAccessBase3.InfoLogLevel, "Invoking getCatalogs()", null);
			return new string[0];
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			EnsureOpened();
			// Normalized before logging so the log shows the adjusted name; the result is still an
			// empty array.
			catalog = NormalizeIdentifier(catalog);
			LogRealDb(DataAccessBase3.InfoLogLevel, "Invoking getSchemas({0})", new string[] { catalog });
			return new SchemaInfo[0];
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			// All three parts are normalized, as in GetIndexes and GetProcedureParameters, so the
			// base receives identifiers in the same form.
			catalog = NormalizeIdentifier(catalog);
			schema = NormalizeIdentifier(schema);
			table = NormalizeIdentifier(table);
			return base.GetColumns(catalog, schema, table);
		}

		/// <summary>
		/// Retrieve a list of indexes in a given table.
		/// </summary>
		/// <param name="table">The name of the table the indexes are on.</param>
		/// <returns>Array of IndexInfo objects containing index metadata.</returns>
		public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			catalog = NormalizeIdentifier(catalog);
			schema = NormalizeIdentifier(schema);
			table = NormalizeIdentifier(table);
			return base.GetIndexes(catalog, schema, table);
		}

		/// <summary>
		/// Gets metadata about the given SP's parameters.
		/// </summary>
		/// <param name="procedure">The SP to parse from the database.</param>
		/// <returns>Collection of parameter metadata.</returns>
		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			catalog = NormalizeIdentifier(catalog);
			schema = NormalizeIdentifier(schema);
			procedure = NormalizeIdentifier(procedure);
			return base.GetProcedureParameters(catalog, schema, procedure);
		}

		#endregion

		#region Prepared Command

		public override ResultAccumulator TransferData(IResultSet rs, SqlTable destinationTable, ParseOptions preparedState)
		{
			// Works on a clone so the caller's preparedState keeps its flags.
			ParseOptions newState = preparedState.Clone();
			if (newState.HasModeFlag(1) && newState.HasOptionFlag(32))
			{
				// -33 is every bit except 32, so only that option is cleared: flags 48 become 16.
				newState.OptionFlags &= -33;
				this.WriteLog(DataAccessBase3.WarningLogLevel, "", "The column data type alteration is disabled.", null);
			}
			return base.TransferData(rs, destinationTable, newState);
		}
		#endregion

		#region CreateTempTable & MergeTableData

		public override SqlTable CreateTempTable(SqlTable table, SqlTable TempTable, bool deleteExistingTable)
		{
			// The name goes through Name before normalizing, so "Orders(2)" becomes "Orders_2_".
			SqlTable finalTable = new SqlTable(NormalizeIdentifier(TempTable.GetCatalog()), NormalizeIdentifier(TempTable.GetSchema()), NormalizeIdentifier(Name(TempTable.GetName())));
			if (deleteExistingTable)
			{
				string tableFullName = BuildTableSql(finalTable);
				string dropTable = Utilities.FormatWithArg("DROP TABLE IF EXISTS {0}", tableFullName);
				SqlParser dropSqlParser = new SqlParser(dropTable, null, StatementType.UNKNOWN);
				try
				{
					// A failed drop is only logged as a warning; creation still goes ahead and
					// reports any clash itself.
					this.ExecuteAndClose(new SQLQuery(dropSqlParser, 1), null, 0);
				}
				catch (Exception ex)
				{
					LogRealDb(DataAccessBase3.WarningLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[] { tableFullName, Utilities.GetExceptionMessage(ex) });
				}
			}
			try
			{
				// Any exception thrown inside this try, including these checks, is caught below
				// and rewrapped with the temp table's full name.
				if (table == null || Utilities.IsNullOrEmpty(table.GetName()) || finalTable == null || Utilities.IsNullOrEmpty(finalTable.GetName()))
				{
					throw new Exception("Lack of the original table name or temp table name.");
				}
				// The new table copies the source table's column list; an empty list stops
				// creation.
				ColumnInfo[] fieldsSchema = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				if (fieldsSchema == null || fieldsSchema.Length < 1)
				{
					throw new Exception("Lack of the column information.");
				}
				SqlTableOps.CreateTable(this, finalTable, fieldsSchema);
			}
			catch (Exception ex)
			{
				throw ProviderMessages.CreateException(ProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]
				{
					(finalTable == null) ? "" : finalTable.GetFullName(),
					Utilities.GetExceptionMessage(ex)
				});
			}
			return finalTable;
		}

		public override void MergeTableData(SqlTable table, SqlTable TempTable)
		{
			// Both error names are "UNKNOWN" because either table may be missing at this point.
			if (table == null || Utilities.IsNullOrEmpty(table.GetName()) || TempTable == null || Utilities.IsNullOrEmpty(TempTable.GetName()))
			{
				throw ProviderMessages.CreateException(ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
				{
					"UNKNOWN",
					"UNKNOWN",
					"Both the source table name and the temp table name are required."
				});
			}
			ColumnInfo[] fieldsSchema = null;
			Exception thrownException = null;
			// Unlike CreateTempTable, the temp name is only normalized here, so parentheses are
			// kept as given.
			SqlTable finalTable = new SqlTable(NormalizeIdentifier(TempTable.GetCatalog()), NormalizeIdentifier(TempTable.GetSchema()), NormalizeIdentifier(TempTable.GetName()));
			try
			{
				fieldsSchema = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
			}
			catch (Exception ex)
			{
				thrownException = ex;
			}
			finally
			{
				// The finally check turns both a lookup exception and an empty result into one
				// merge exception, using the caught message when there is one.
				if (fieldsSchema == null || fieldsSchema.Length == 0)
				{
					string errorMsg = "Failed to retrieve the source table schema";
					throw ProviderMessages.CreateException(this.ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
					{
						table.GetFullName(),
						this.BuildTableSql(finalTable),
						(thrownException == null) ? errorMsg : Utilities.GetExceptionMessage(thrownException)
					});
				}
			}
			try
			{
				// Runs only after a non-empty column list was retrieved; any failure is rewrapped
				// with both table names.
				SqlTableOps.MergeTableRows(this, table, fieldsSchema, finalTable);
			}
			catch (Exception ex)
			{
				throw ProviderMessages.CreateException(ProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
				{
					table.GetFullName(),
					BuildTableSql(finalTable),
					Utilities.GetExceptionMessage(ex)
				});
			}
		}

		#endregion

		#region ProviderName:
		protected internal override string ProviderName()
		{
			// The "providername" connection property overrides the default name used in exception
			// messages.
			string providerName = this.GetConnectionProperty("providername");
			if (!Utilities.IsNullOrEmpty(providerName))
			{
				return providerName;
			}
			return "SQLStandardDriver";
		}
		#endregion

		#region CreateQueryProcessor:
		protected internal override DataProviderBase CreateQueryProcessor(string sCommand, string sMessage, TypedHashtable<string, string> session)
		{
			// The provider is chosen from the command text alone.
			DataProviderBase result = DataProviderBase.CreateProvider(sCommand);
			return result;
		}
		#endregion

		#region CreateSqlModifier:
		protected internal override CommandBuilder CreateSqlModifier()
		{
			CommandBuilder result = null;
			return result;
		}
		#endregion

		#region BuildConnectionString:
		protected internal override string BuildConnectionString(TypedHashtable<string, string> mapping)
		{
			string result = null;
			return result;
		}
		#endregion

		#region ConvertParameterValue:
		protected internal override object ConvertParameterValue(object value, int sqlDataType, int providerDataType)
		{
			if (value is FlexibleDateTime)
			{
				// FlexibleDateTime values are converted according to StoreGmtDateTime; all other
				// values pass through unchanged.
				return DataAccessBase3.GetDateTimeValue((FlexibleDateTime)value, StoreGmtDateTime);
			}
			return value;
		}
		#endregion

		#region Rebuild configuration options

		protected internal override RebuildOptions CreateRebuildOptions()
		{
			RebuildOptions rebuildOptions = base.CreateRebuildOptions().Clone();
			string lowercaseIdentifiers = this.GetConnectionProperty("storeslowercaseidentifiers");
			string uppercaseIdentifiers = this.GetConnectionProperty("storesuppercaseidentifiers");
			// A missing or unparsable property falls back to false for either setting.
			rebuildOptions.SetStoresLowercaseIdentifiers(Utilities.ParseBoolStrict(lowercaseIdentifiers, false));
			rebuildOptions.SetStoresUpperCaseIdentifiers(Utilities.ParseBoolStrict(uppercaseIdentifiers, false));
			return rebuildOptions;
		}

		#endregion

		#region Private and Protected Methods

		private string Name(string name)
		{
			// Null and empty names are returned as they are.
			if (string.IsNullOrEmpty(name))
			{
				return name;
			}
			StringBuilder newName = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				// Every parenthesis becomes an underscore; all other characters are copied in
				// order.
				if (c == '(' || c == ')')
				{
					newName.Append('_');
				}
				else
				{
					newName.Append(c);
				}
			}
			return newName.ToString();
		}

		#endregion

	}
}
