/*
 * Holds the provider's static configuration and builds the data-access chain for a connection. The
 * static constructor fills OptionBuilder with dialect, paging, schema and function options. It
 * then registers the script functions from ScriptingEngine as server-side functions and maps
 * command names to their handler types in ResultTypes. CreateDataAccess stacks IDataAccess layers
 * over the connection and adds ExecutionModel only for EnhancedQuery.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ProviderSetup
	{
		/// <summary>
		/// Maps command names, all sharing one common prefix, to the types that handle them. The
		/// static constructor fills it once.
		/// </summary>
		public static TypedHashtable<string, Type> ResultTypes = new TypedHashtable<string, Type>();

		public static TypedHashtable<string, Type> CustomTypes = null;

		public static DbOptionBuilder OptionBuilder = new DbOptionBuilder();

		public static IDataAccess CreateDataAccess(IDataConnection connection, DataAccessOptions options)
		{
			IDataAccess result;
			// d0 is true for every option except EnhancedQuery, so the first branch runs only for
			// EnhancedQuery.
			bool d0 = options != DataAccessOptions.EnhancedQuery;
			if (!d0)
			{
				// Each layer receives the one built just before it. ScriptedConnection, created
				// with no inner layer, sits innermost and ForwardingDataAccess outermost. This
				// chain adds ExecutionModel between the metadata and forwarding layers.
				IDataAccess dataAccess = new ScriptedConnection(connection, null);
				IDataAccess dataAccess2 = new MetadataDataAccess(connection, dataAccess);
				IDataAccess dataAccess3 = new ExecutionModel(connection, dataAccess2);
				IDataAccess dataAccess4 = new ForwardingDataAccess(connection, dataAccess3);
				result = dataAccess4;
			}
			else
			{
				IDataAccess dataAccess5 = new ScriptedConnection(connection, null);
				IDataAccess dataAccess6 = new MetadataDataAccess(connection, dataAccess5);
				IDataAccess dataAccess4 = new ForwardingDataAccess(connection, dataAccess6);
				result = dataAccess4;
			}

			return result;
		}

		/// <summary>
		/// Runs once before ProviderSetup is first used. The static field initialisers run before
		/// this body, so OptionBuilder and ResultTypes already exist here.
		/// </summary>
		static ProviderSetup()
		{
			ProviderSetup.OptionBuilder.Config(DbOptions.Dialect, new DslQueryDialect());
			ProviderSetup.OptionBuilder.Config(DbOptions.NormalizationOptions, NormalizationOption.AddToDefaultNormalizations("-RemoveDistinctIfColumnUnique"));
			ProviderSetup.OptionBuilder.Config(DbOptions.SQLCapabilityCriteria, SqlCapabilityEvaluator.FullCapability);
			ProviderSetup.OptionBuilder.Config(DbOptions.QueryEvaluation, typeof(ElasticsearchQueryEvaluator));
			ProviderSetup.OptionBuilder.Config(DbOptions.PagingMode, ExecutionStrategy.PagedStrategy);
			ProviderSetup.OptionBuilder.Config(DbOptions.SupportsMultipleSchemas, true);
			ProviderSetup.OptionBuilder.Config(DbOptions.FlexibleSchema, true);
			// This name list is a separate copy of the search-style names that
			// RegisterScriptFunctions also adds. It does not include the aggregate names such as
			// AVG or COUNT.
			ProviderSetup.OptionBuilder.Config((DbOptions)77, new string[]
			{
				"FILTER",
				"COMMON",
				"MATCH",
				"MATCH_PHRASE",
				"MATCH_PHRASE_PREFIX",
				"TERM",
				"INARRAY",
				"GEO_DISTANCE",
				"GEO_DISTANCE_RANGE",
				"GEO_BOUNDING_BOX",
				"GEO_SHAPE",
				"GEO_POLYGON",
				"DSLQUERY"
			});
			ProviderSetup.OptionBuilder.Config((DbOptions)74, new string[]
			{
				"yyyy-MM-dd'T'HH:mm:sszzz",
				"UNIXMILIS"
			});
			ProviderSetup.OptionBuilder.Config(DbOptions.IsBulkModeSupport, true);
			ProviderSetup.OptionBuilder.Config((DbOptions)58, new string[]
			{
				"User",
				"Server"
			});
			ProviderSetup.OptionBuilder.Config(DbOptions.SchemaProperty, "_Schema");
			ProviderSetup.OptionBuilder.Config(DbOptions.AllowUpdatesWithoutKey, true);
			ProviderSetup.OptionBuilder.Config(DbOptions.ParallelPageProviderQueueSize, 10000);
			// Sets ServerSideFunctions and registers the global definitions. Calling it here also
			// forces ScriptingEngine's shared function table to be built if it does not exist yet.
			ProviderSetup.RegisterScriptFunctions();
			ProviderSetup.OptionBuilder.Config(DbOptions.SourceResolvesFunctions, "WithPrecedence");
			ProviderSetup.ResultTypes.Put("MELMETRO.ELASTICSEARCHADOOPS.SYSSCHEMAS", typeof(IndexCatalogLoader));
			ProviderSetup.ResultTypes.Put("MELMETRO.ELASTICSEARCHADOOPS.SYSTABLES", typeof(SysTablesQuery));
			ProviderSetup.ResultTypes.Put("MELMETRO.ELASTICSEARCHADOOPS.SYSVIEWS", typeof(SysViewsQuery));
			ProviderSetup.ResultTypes.Put("MELMETRO.ELASTICSEARCHADOOPS.SYSTABLECOLUMNS", typeof(SysTableColumnsQuery));
			ProviderSetup.ResultTypes.Put("MELMETRO.ELASTICSEARCHADOOPS.CLOSERESULTSET", typeof(qdg));
			ProviderSetup.ResultTypes.Put("MELMETRO.ELASTICSEARCHADOOPS.SELECT", typeof(SelectQuery));
			ProviderSetup.ResultTypes.Put("MELMETRO.ELASTICSEARCHADOOPS.MODIFY", typeof(ElasticsearchModifyCommand));
			ProviderSetup.ResultTypes.Put("MELMETRO.ELASTICSEARCHADOOPS.CREATESCHEMA", typeof(SchemaWriter));
			ProviderSetup.ResultTypes.Put("MELMETRO.ELASTICSEARCHADOOPS.MODIFYINDEXALIASES", typeof(ModifyIndexAliasesCommand));
			ProviderSetup.ResultTypes.Put("MELMETRO.ELASTICSEARCHADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
		}

		private static void RegisterScriptFunctions()
		{
			// definitions collects only non-null GetDefinition results, while names collects every
			// name, fixed or scripted.
			GrowList<ServerSideFunction> definitions = new GrowList<ServerSideFunction>();
			GrowList<string> names = new GrowList<string>();
			names.Add("FILTER");
			names.Add("COMMON");
			names.Add("MATCH");
			names.Add("MATCH_PHRASE");
			names.Add("MATCH_PHRASE_PREFIX");
			names.Add("TERM");
			names.Add("INARRAY");
			names.Add("AVG");
			names.Add("COUNT");
			names.Add("DISTINCT");
			names.Add("COUNT_DISTINCT");
			names.Add("MIN");
			names.Add("MAX");
			names.Add("SUM");
			names.Add("DOCUMENT");
			names.Add("GEO_DISTANCE");
			names.Add("GEO_DISTANCE_RANGE");
			names.Add("GEO_BOUNDING_BOX");
			names.Add("GEO_SHAPE");
			names.Add("GEO_POLYGON");
			names.Add("MAPFIELD");
			names.Add("DSLQUERY");
			// After the fixed names, each function name from ScriptingEngine's table is appended
			// and its ScriptFunction's definition looked up. DAYOFMONTH contributes the DAY
			// definition it inherits.
			ColumnCollection functions = ScriptingEngine.GetFunctions();
			IValueSource source = functions.G();
			while (source.YO())
			{
				string text = (string)source.Yi();
				names.Add(text);
				ServerSideFunction definition = ((ScriptFunction)functions.W(text))
					.GetDefinition();
				// A function whose GetDefinition returns null still adds its name but no
				// definition.
				if (definition != null)
				{
					definitions.Add(definition);
				}
			}

			// All names go to ServerSideFunctions through one StringUtil.nf call before any
			// definition is registered globally.
			ProviderSetup.OptionBuilder.Config(DbOptions.ServerSideFunctions, StringUtil.nf(names));
			foreach (ServerSideFunction function in definitions)
			{
				SqlFunctionResolver.RegisterGlobalFunction(function);
			}
		}
	}
}
