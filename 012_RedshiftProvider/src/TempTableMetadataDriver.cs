/*
 * Driver whose metadata lookups pass catalog, schema and object names through C before reaching
 * the base driver. It reports no catalogs or schemas. CreateTempTable may first drop an existing
 * table, then reads the source table's columns and passes them with the temp table to
 * TempTableCopier.i. MergeTempTable reads the source columns the same way and passes them to
 * TempTableCopier.s. Each failure is rethrown through ExceptionFactory.h under the name from
 * GetProviderName.
 */
namespace RedshiftProvider
{

	using EvdeFen.Sql;
	using Exception = System.Exception;
	using IList = System.Collections.IList;
	using String = System.String;

	internal class TempTableMetadataDriver : DriverBase
	{
		public TempTableMetadataDriver(IDataConnection connection) : base(connection)
		{
		}

		protected internal override void OnOpened(bool opened)
		{
			base.OnOpened(opened);
			TraceSink.m(arb);
		}

		public override string[] GetCatalogs()
		{
			C();
			y(J, "Invoking getCatalogs()", null);
			// The result is always empty, though C() and the trace call still run first.
			string[] catalogs = new string[0];
			return catalogs;
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			C();
			catalog = C(catalog);
			y(J, "Invoking getSchemas({0})", new string[] { catalog });
			SchemaInfo[] schemas;
			// Schemas are always empty as well, and the catalog argument is only passed through C
			// and traced.
			schemas = new SchemaInfo[0];
			return schemas;
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			// Each name is passed through C before the base lookup, and GetIndexes and
			// GetProcedureParameters follow the same pattern.
			catalog = C(catalog);
			schema = C(schema);
			table = C(table);
			ColumnInfo[] columns;
			columns = base.GetColumns(catalog, schema, table);
			return columns;
		}

		public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			catalog = C(catalog);
			schema = C(schema);
			table = C(table);
			IndexInfo[] indexes;
			indexes = base.GetIndexes(catalog, schema, table);
			return indexes;
		}

		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			catalog = C(catalog);
			schema = C(schema);
			procedure = C(procedure);
			SpParameterInfo[] parameters;
			parameters = base.GetProcedureParameters(catalog, schema, procedure);
			return parameters;
		}

		public override AlterColumnResult AlterColumn(IResultSet resultSet, SqlTable table, AlterColumnOptions options)
		{
			AlterColumnOptions effectiveOptions = options.P();
			// When x(1) and h(32) both hold on the options returned by P, bit 32 is cleared from
			// Y, so Y of 33 becomes 1. A message saying data type alteration is disabled is then
			// issued through i. The base call receives the adjusted options.
			if ((effectiveOptions.x(1)) && (effectiveOptions.h(32)))
			{
				effectiveOptions.Y &= ~32;
				i(aqf, "", "The column data type alteration is disabled.", null);
			}
			AlterColumnResult result;
			result = base.AlterColumn(resultSet, table, effectiveOptions);
			return result;
		}

		public override SqlTable CreateTempTable(SqlTable source, SqlTable temp, bool dropExisting)
		{
			// Parentheses in the temp name become underscores before the name goes through C,
			// while catalog and schema go through C directly.
			SqlTable tempTable = new SqlTable(C(temp.GetCatalog()), C(temp.GetSchema()), C(ReplaceParentheses(temp.GetName())));
			if (dropExisting)
			{
				string quotedName = XU(tempTable);
				string dropSql = StringHelper.DO("DROP TABLE IF EXISTS {0}", quotedName);
				SqlParser parser = new SqlParser(dropSql, null, StatementType.UNKNOWN);
				// A failed drop is only traced and not rethrown, so creation still goes ahead.
				try
				{
					S(new SQLQuery(parser, 1), null, 0);
				}
				catch (Exception dropError)
				{
					y(aqf, "Unable to drop the temp table[{0}], error: {1}", new string[] { quotedName, StringHelper.Px(dropError) });
				}
			}
			try
			{
				// Both checks below throw inside this try, so the catch wraps them with the temp
				// table's full name like any copier failure.
				if ((source == null) || ((StringHelper.Ro(source.GetName()))) || (tempTable == null) || ((StringHelper.Ro(tempTable.GetName()))))
				{
					throw new Exception("Lack of the original table name or temp table name.");
				}
				ColumnInfo[] columns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
				if ((columns == null) || (columns.Length < 1))
				{
					throw new Exception("Lack of the column information.");
				}
				TempTableCopier.i(this, tempTable, columns);
			}
			catch (Exception error)
			{
				string providerName = GetProviderName();
				string message = "Failed to create the temp table '{0}'. Error message: [{1}].";
				object[] arguments = new object[2];
				arguments[0] = tempTable == null ? "" : tempTable.GetFullName();
				arguments[1] = StringHelper.Px(error);
				throw ExceptionFactory.h(providerName, message, arguments);
			}
			SqlTable result = tempTable;
			return result;
		}

		public override void MergeTempTable(SqlTable source, SqlTable temp)
		{
			// Missing input is rejected before any lookup, with "UNKNOWN" standing in for both
			// table names in the message.
			if ((source == null) || ((StringHelper.Ro(source.GetName()))) || (temp == null) || ((StringHelper.Ro(temp.GetName()))))
			{
				string providerName = GetProviderName();
				string message = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
				object[] arguments = new object[3];
				arguments[0] = "UNKNOWN";
				arguments[1] = "UNKNOWN";
				arguments[2] = "Both the source table name and the temp table name are required.";
				throw ExceptionFactory.h(providerName, message, arguments);
			}
			ColumnInfo[] columns = null;
			Exception schemaError = null;
			// Unlike CreateTempTable, parentheses in the temp name are kept here.
			var tempTable = new SqlTable(C(temp.GetCatalog()), C(temp.GetSchema()), C(temp.GetName()));
			try
			{
				columns = GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());
			}
			catch (Exception error)
			{
				schemaError = error;
			}
			finally
			{
				// The check sits in finally, so a thrown lookup and an empty column list both end
				// in a single wrapped exception. That message uses the lookup error's text when
				// there is one and the default reason otherwise.
				if ((columns == null) || (columns.Length == 0))
				{
					string defaultReason = "Failed to retrieve the source table schema";
					string providerName = GetProviderName();
					string message = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
					object[] arguments = new object[3];
					arguments[0] = source.GetFullName();
					arguments[1] = XU(tempTable);
					arguments[2] = schemaError != null ? StringHelper.Px(schemaError) : defaultReason;
					throw ExceptionFactory.h(providerName, message, arguments);
				}
			}
			try
			{
				TempTableCopier.s(this, source, columns, tempTable);
			}
			catch (Exception error)
			{
				string providerName = GetProviderName();
				string message = "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].";
				object[] arguments = new object[3];
				arguments[0] = source.GetFullName();
				arguments[1] = XU(tempTable);
				arguments[2] = StringHelper.Px(error);
				throw ExceptionFactory.h(providerName, message, arguments);
			}
		}

		protected internal override string GetProviderName()
		{
			string configured = R("providername");
			string providerName;
			// The value of R("providername") is used unless Ro holds for it, in which case
			// "SQLStandardDriver" is the name.
			if (!StringHelper.Ro(configured))
			{
				providerName = configured;
			}
			else
			{
				providerName = "SQLStandardDriver";
			}
			return providerName;
		}

		protected internal override TypeMapping MapDataType(string typeName, string nativeType, AliasDictionary<string, string> properties)
		{
			TypeMapping mapping;
			// Only typeName is consulted, and nativeType and properties are ignored.
			mapping = TypeMapping.t(typeName);
			return mapping;
		}

		protected internal override SqlFormatter CreateFormatter()
		{
			SqlFormatter formatter;
			formatter = null;
			return formatter;
		}

		protected internal override string FormatParameterMap(AliasDictionary<string, string> parameters)
		{
			string text;
			text = null;
			return text;
		}

		protected internal override object ConvertValue(object value, int index, int type)
		{
			object result;
			// Only DataValue instances are passed to KJ with aqm, and any other value, including
			// null, is returned unchanged.
			if (value is DataValue)
			{
				result = KJ(((DataValue) value), aqm);
			}
			else
			{
				result = value;
			}
			return result;
		}

		protected internal override RebuildOptions GetRebuildOptions()
		{
			// Both identifier-case flags are set on the result of Clone rather than on the base
			// options. Each flag comes from its setting passed to uE with false.
			RebuildOptions options = base.GetRebuildOptions().Clone();
			string lowercase = R("storeslowercaseidentifiers");
			string uppercase = R("storesuppercaseidentifiers");
			options.SetStoresLowercaseIdentifiers(StringHelper.uE(lowercase, false));
			options.SetStoresUpperCaseIdentifiers(StringHelper.uE(uppercase, false));
			RebuildOptions result = options;
			return result;
		}
		private string ReplaceParentheses(string name)
		{
			// When Ro holds for the name, it is returned as given.
			if (StringHelper.Ro(name))
			{
				string result = name;
				return result;
			}
			else
			{
				SqlTextBuilder builder = new SqlTextBuilder();

				// Characters are passed to IT in order, with '(' and ')' each replaced by '_'.
				for (int index = 0; index < name.Length; index++)
				{
					char current = name[index];

					if ((current == '(') || (current == ')'))
					{
						builder.IT('_');
					}
					else
					{
						builder.IT(current);
					}
				}
				return builder.ToString();
			}
		}
	}
}
