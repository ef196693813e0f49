/*
 * Handles CREATE TABLE in one of two ways, chosen in OnPrepared. Normally it sends the statement
 * to the data access layer. When the GenerateSchemaFiles connection property is OnCreate and
 * _ignore_generateschemafiles is not set, it instead fills a script request with the table and
 * column definitions and applies it. OnPrepared must run before ReadResult, because it sets the
 * flag that ReadResult branches on.
 */
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Processor for CREATE TABLE. It either runs the statement or generates a schema file through
	/// the "CreateUserTable.mirorel" script.
	/// </summary>
	internal sealed class CreateTableProcessor : DataQueryBase
	{
		private MetadataResolver resolver;
		protected internal override IResultSet ReadResult()
		{
			SQLQuery query = new SQLQuery(base.parser, fetchSize, (string)null, (string)null);
			// On the schema-file path the CREATE statement is never sent to the data access layer.
			if (this.generateSchemaFiles)
			{
				IResultSet schemaResult = this.CreateSchemaFile();
				return schemaResult;
			}

			IDataAccess dataAccess = GetDataAccess();
			statement = dataAccess.CreateStatement(query);
			IResultSet result = GetDataAccess().ExecuteQuery(statement, parameters, mode);
			return result;
		}

		protected internal override void OnPrepared()
		{
			base.OnPrepared();
			if (isFirstRun && !context.IsOperationAllowed(OperationFlags.DdlFlag))
			{
				throw ErrorFactory.CreateException("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] {"CREATE"});
			}

			string generateTableFiles = context.GetConnectionProperty("GenerateSchemaFiles");
			bool ignoreGenerate = context.GetBoolProperty("_ignore_generateschemafiles", false);
			// The match ignores case, so "oncreate" also enables generation. The
			// _ignore_generateschemafiles option (default false) overrides it.
			this.generateSchemaFiles = StringUtil.MatchesIgnoreCase("OnCreate", generateTableFiles) && !ignoreGenerate;
			if (this.generateSchemaFiles)
			{
				// Schema generation needs a second permission, CREATE SCHEMA, in addition to the
				// DDL check above.
				if (isFirstRun && !context.IsOperationAllowed(OperationFlags.CreateSchemaFlag))
				{
					throw ErrorFactory.CreateException("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] {"CREATE SCHEMA"});
				}
			}
		}

		private IResultSet CreateSchemaFile()
		{
			SqlCreateTableStatement createTable = base.parser.GetCreateTable();
			SqlCollection<SqlColumnDefinition> list = createTable.GetColumnDefinitions();
			MetadataResolver metadataResolver = GetResolver();
			// If the script object is not found, nothing is generated and an empty result is still
			// returned.
			ObjectLocation scriptObject = metadataResolver.FindObject("CreateUserTable.mirorel");
			if (scriptObject != null)
			{
				CommandBatch batch = new CommandBatch();
				// The batch collects the response items, which are read only after ApplyObject
				// runs the filled request.
				IScriptContext request = metadataResolver.Execute(null, batch);
				AttributeItem map = ((RssItem) request.GetOutputItem()).GetRecord();
				SqlTable table = createTable.GetTable();
				// The flag is written as text, so it becomes the bool's string form, True or
				// False.
				map.SetAttr("CreateNotExist", "" + createTable.GetCreateIfNotExists());
				// A missing or empty catalog on the statement falls back to the connection's
				// catalog. The schema below follows the same rule.
				if (StringUtil.IsNullOrEmpty(table.GetCatalog()))
				{
					map.SetAttr("CatalogName", context.GetCatalogName());
				}
				else
				{
					map.SetAttr("CatalogName", table.GetCatalog());
				}

				if (StringUtil.IsNullOrEmpty(table.GetSchema()))
				{
					map.SetAttr("SchemaName", context.GetSchemaName());
				}
				else
				{
					map.SetAttr("SchemaName", table.GetSchema());
				}

				map.SetAttr("TableName", table.GetName());
				// Each column writes its values at the same index in every #-suffixed list, so
				// position i in each list describes column i.
				int index = 0;
				while (index < list.Size())
				{
					SqlColumnDefinition definition = list.Get(index);
					map.SetAttrAt("ColumnNames#", definition.ColumnName, index);
					map.SetAttrAt("ColumnDataTypes#", definition.DataType, index);
					map.SetAttrAt("ColumnSizes#", definition.ColumnSize, index);
					// A null scale is written as an empty string. The other column values are
					// passed as they are.
					map.SetAttrAt("ColumnScales#", definition.Scale == null ? "" : definition.Scale, index);
					map.SetAttrAt("ColumnIsKeys#", "" + definition.IsKey, index);
					map.SetAttrAt("ColumnIsNulls#", "" + definition.IsNullable, index);
					map.SetAttrAt("ColumnDefaults#", definition.DefaultValue, index);
					map.SetAttrAt("ColumnAutoIncrements#", definition.AutoIncrement, index);
					index++;
				}

				map.SetAttr("location", context.GetLocation());
				metadataResolver.ApplyObject(request, scriptObject);
				RecordList<IValueNode> response = batch.TakeItems();
				// AffectedTables is read from the first response item only, with 0 as the fallback
				// given to ToInt. At 0 no metadata refresh happens.
				int affectedTables = 0;
				if (response.CountItems() > 0)
				{
					affectedTables = StringUtil.ToInt(response.GetAt(0).GetValue("AffectedTables"), 0);
				}

				if (affectedTables > 0)
				{
					// The refresh uses the catalog and schema exactly as written in the statement,
					// which may be empty, not the fallbacks stored in the map.
					context.RefreshTableMetadata(table.GetCatalog(), table.GetSchema(), table.GetName());
				}
			}

			// Both paths of this method end with a result that has a limit of 0, so no rows are
			// returned.
			IResultSet result = new ResultSetChain(context, null).WithLimit(0).GetResultSet();
			return result;
		}

		/// <summary>
		/// Creates the resolver on first use and reuses it for later calls on this processor.
		/// </summary>
		private MetadataResolver GetResolver()
		{
			if (resolver == null)
			{
				resolver = new MetadataResolver(host, GetDataAccess());
			}

			MetadataResolver current = resolver;
			return current;
		}

		/// <summary>
		/// Set by OnPrepared on every prepare. It decides which path ReadResult takes.
		/// </summary>
		private bool generateSchemaFiles = false;
	}
}
