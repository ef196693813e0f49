/*
 * Provides a base ADO.NET data-access layer: subclasses supply the provider name, connection
 * string, query processor, SQL modifier and value conversion, and this class does the rest.
 * EnsureConnection runs from Connect, or lazily from EnsureOpened, and builds the connection and
 * the rewrite options that ExecuteQuery, BuildSqlText and the metadata readers need, so it must
 * run before them. Queries are rewritten through the parser and SqlBuilder, bound with values
 * converted by GetParameterValue, and returned inside result-set wrappers. Metadata calls read
 * GetSchema collections one row at a time through overridable readers. Every operation shares the
 * Connection, transaction and command fields, and the nested batch manager inserts rows through a
 * data adapter on the same connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Subclasses must implement the five abstract members below. The virtual Read* and Create*
	/// members map one metadata row at a time, so a provider can override them without touching the
	/// loops in ReadTables, ReadColumns and the like.
	/// </summary>
	internal abstract class DataAccessBase3 : IDataAccess, QueryOptions, ConfiguredDataAccess, IBatchOperationMgr
	{
		protected internal static readonly string EvdefenMarker = "(EVDEFEN)";
		/// <summary>
		/// Compared with the configured provider name, ignoring case, in EnsureConnection. A match
		/// sets UsesOdbcDriver, which changes the metadata collections that are queried and the
		/// parameter name pattern.
		/// </summary>
		protected static readonly string OdbcProviderName = "System.Data.Odbc";
		protected internal static readonly string ToUpperMethodName = "ToUpper";
		protected internal static readonly string ToLowerMethodName = "ToLower";

		/// <summary>
		/// Passed as the mode to ConvertParameterValue when the replaceinvaliddateswithnull
		/// property is true; otherwise the mode is 0.
		/// </summary>
		public static readonly int ReplaceInvalidDateMode = 1;
		public static readonly int RetryTransferMode = 2;
		/// <summary>
		/// Levels passed through WriteLog to the logger: 1 for errors, 2 for warnings and 5 for the
		/// per-call trace. UpdateLastResultSet logs its failures with a literal 4.
		/// </summary>
		public static readonly int ErrorLogLevel = 1;
		public static readonly int WarningLogLevel = 2;
		public static readonly int InfoLogLevel = 5;
		/// <summary>
		/// transferMode starts at DefaultTransferMode and is read back only through
		/// GetTransferMode.
		/// </summary>
		public static readonly int DefaultTransferMode = 1;
		public static readonly int SecondaryTransferMode = 2;
		public static readonly int TempTableTransferMode = 4;

		/// <summary>
		/// Set at the end of EnsureConnection from GetProcessorOptions, which creates it on first
		/// use. ExecuteQuery reads IsPooled from it.
		/// </summary>
		protected internal ConnectionSettings ProcessorOptions;
		/// <summary>
		/// Read from the storegmtdatetime property during EnsureConnection, using false as the
		/// default passed to ParseBoolStrict.
		/// </summary>
		protected internal bool StoreGmtDateTime;
		/// <summary>
		/// Built by CreateTypeDefinitions during EnsureConnection. FilterTypeDefinitions and the
		/// sys_datatypes query both read it, so they need a connected instance.
		/// </summary>
		private ObjectList typeDefinitions;
		/// <summary>
		/// Holds the command of the most recent ExecuteQuery. For modification statements it is
		/// disposed and set to null. For reader and procedure results it is handed on to the result
		/// wrapper.
		/// </summary>
		private DbCommand command;
		/// <summary>
		/// Created lazily by TransferData and cast to TableSyncer there, so an override of
		/// CreateTransferHandler has to return a TableSyncer.
		/// </summary>
		private QueryOptions transferHandler;
		/// <summary>
		/// Created on first use by GetBatchManager. Disconnect clears it but keeps the instance.
		/// </summary>
		private IBatchOperationMgr batchManager;
		private IGlobalHandler globalHandler;
		private TextBuilder sessionTag;
		/// <summary>
		/// Remembers the delegate that CreateDataAdapter attached, so DisposeDataAdapter can detach
		/// that same delegate. Each new adapter overwrites it.
		/// </summary>
		private EventBinding rowUpdatedBinding;
		/// <summary>
		/// Set only when the provider name matches ODBC. GetTables then uses the separate Tables
		/// and Views collections, and CreateRebuildOptions switches the parameter pattern to '?'.
		/// </summary>
		protected bool UsesOdbcDriver;

		/// <summary>
		/// Filled by the first GetDbOption call and reused afterwards. SupportsDdl, SupportsDml and
		/// TransferData read its SqlCap list.
		/// </summary>
		protected internal DbOption CachedDbOption = null;
		protected internal IDataConnection DataConnection = null;
		/// <summary>
		/// Set to true only when EnsureConnection actually opens the connection. It decides whether
		/// Disconnect commits or rolls back an open transaction, and whether ExecuteQuery re-reads
		/// rows after a modification.
		/// </summary>
		protected internal bool AutoCommitEnabled = false;
		private int transferMode = DefaultTransferMode;
		/// <summary>
		/// In seconds. EnsureConnection replaces it with the commandtimeout property and falls back
		/// to 30 when that value does not parse.
		/// </summary>
		private int commandTimeout = 30;
		private CommandBuilder sqlModifier = null;
		/// <summary>
		/// Until SetIsolationLevel stores another value, -1 is passed to BeginTransaction, where it
		/// is IsolationLevel.Unspecified.
		/// </summary>
		private int isolationLevel = -1;
		/// <summary>
		/// Parsed from the connection string once and kept across reconnects, because
		/// EnsureConnection fills it only while it is null.
		/// </summary>
		private PropertyMap connectionProperties = null;
		/// <summary>
		/// Reset to 0 whenever CreateDataAdapter builds a new adapter.
		/// </summary>
		private int rowsUpdated = 0;
		/// <summary>
		/// The open transaction, or null. ExecuteQuery, ExecuteMetaQuery and the batch insert
		/// command all enlist in it.
		/// </summary>
		private DbTransaction transaction = null;
		/// <summary>
		/// Created in EnsureConnection from the query processor. BuildSqlText, NormalizeIdentifier,
		/// QuoteIdentifier and BuildTableSql dereference it, so they need EnsureConnection to have
		/// run first.
		/// </summary>
		protected internal RebuildOptions rebuildOptions = null;
		/// <summary>
		/// Created in EnsureConnection from the provider name and connection string. It builds the
		/// final SQL, the rebuild options and, for non-ODBC providers, the connection itself.
		/// </summary>
		protected internal DataProviderBase QueryProcessor = null;
		/// <summary>
		/// Null while disconnected. EnsureConnection refuses to run while it is set, and Disconnect
		/// resets it to null even if Close throws.
		/// </summary>
		public DbConnection Connection = null;

		/// <summary>
		/// Only stores the connection description. No database work happens until Connect or the
		/// first call that reaches EnsureOpened.
		/// </summary>
		protected internal DataAccessBase3(IDataConnection conn)
		{
			DataConnection = conn;
		}

		protected internal abstract string ProviderName();

		/// <summary>
		/// When CreateCacheConnection wraps a ConnectionBase, this receives all of that
		/// connection's properties with lower-cased names.
		/// </summary>
		protected internal abstract string BuildConnectionString(TypedHashtable<string, string> properties);

		/// <summary>
		/// EnsureConnection calls this with null properties. The returned processor creates the
		/// connection unless the provider is ODBC.
		/// </summary>
		protected internal abstract DataProviderBase CreateQueryProcessor(string providerName, string connectionString, TypedHashtable<string, string> properties);

		/// <summary>
		/// Called on every EnsureConnection. When it returns null, BuildSqlText skips the
		/// modification step.
		/// </summary>
		protected internal abstract CommandBuilder CreateSqlModifier();

		/// <summary>
		/// Mode is 0, or ReplaceInvalidDateMode when invalid dates should become null. The batch
		/// manager always passes 0.
		/// </summary>
		protected internal abstract object ConvertParameterValue(object value, int dataType, int mode);

		protected internal string GetSessionTag()
		{
			return (sessionTag == null) ? null : sessionTag.ToString();
		}

		/// <summary>
		/// Identity mapping here. Every parameter type passes through it in AddQueryParameter and
		/// AddSpParameter, so a provider can substitute types its driver accepts.
		/// </summary>
		protected internal virtual DbType MapDbType(DbType type)
		{
			return type;
		}

		/// <summary>
		/// Every metadata loop uses the catalog, schema and specific-catalog readers. A provider
		/// whose schema collections name these columns differently only needs to override these
		/// three.
		/// </summary>
		protected internal virtual string ReadCatalogName(ResultTable metaReader)
		{
			return metaReader.GetString("TABLE_CATALOG");
		}

		protected internal virtual string ReadSchemaName(ResultTable metaReader)
		{
			return metaReader.GetString("TABLE_SCHEMA");
		}

		protected internal virtual string ReadSpecificCatalog(ResultTable metaReader)
		{
			return metaReader.GetString("specific_catalog");
		}

		/// <summary>
		/// Handles bigint, smallint, tinyint and number/numeric itself and hands every other name
		/// to SqlMetadataHelper. For example, "numeric" gives 7, the same code that decimal gets in
		/// GetTypeCodeFromClrType.
		/// </summary>
		protected internal virtual int GetTypeCodeFromName(string type)
		{
			if (Utilities.EqualsInvariant(type, "bigint"))
			{
				return 12;
			}
			else if (Utilities.EqualsInvariant(type, "smallint"))
			{
				return 10;
			}
			else if (Utilities.EqualsInvariant(type, "tinyint"))
			{
				return 2;
			}
			else if (Utilities.EqualsInvariant(type, "number") || Utilities.EqualsInvariant(type, "numeric"))
			{
				return 7;
			}
			return SqlMetadataHelper.MapSqlTypeToCode(type);
		}

		/// <summary>
		/// Unsigned types share the code of the signed type of the same width: ushort and short
		/// give 10, uint and int 11, ulong and long 12, sbyte and byte 2. DateTimeOffset shares
		/// DateTime's 6. DBNull, object, byte arrays and any unlisted type fall to 13.
		/// </summary>
		protected internal virtual int GetTypeCodeFromClrType(Type type)
		{
			if (type == typeof(string))
			{
				return 16;
			}
			else if (type == typeof(TimeSpan))
			{
				return 17;
			}
			else if (type == typeof(sbyte))
			{
				return 2;
			}
			else if (type == typeof(ushort))
			{
				return 10;
			}
			else if (type == typeof(uint))
			{
				return 11;
			}
			else if (type == typeof(ulong))
			{
				return 12;
			}
			else if (type == typeof(bool))
			{
				return 3;
			}
			else if (type == typeof(byte))
			{
				return 2;
			}
			else if (type == typeof(short))
			{
				return 10;
			}
			else if (type == typeof(int))
			{
				return 11;
			}
			else if (type == typeof(long))
			{
				return 12;
			}
			else if (type == typeof(float))
			{
				return 15;
			}
			else if (type == typeof(double))
			{
				return 8;
			}
			else if (type == typeof(decimal))
			{
				return 7;
			}
			else if (type == typeof(DateTime))
			{
				return 6;
			}
			else if (type == typeof(DateTimeOffset))
			{
				return 6;
			}
			else if (type == typeof(System.Guid))
			{
				return 9;
			}
			else if (type == typeof(DBNull))
			{
				return 13;
			}
			else if (type == typeof(object))
			{
				return 13;
			}
			else
			{
				return 13;
			}
		}

		protected internal DbTransaction GetCurrentTransaction()
		{
			return transaction;
		}

		/// <summary>
		/// The base version ignores both arguments. CreateColumnInfo stores its result as the
		/// isSearchable value, so every column reads as searchable unless a provider overrides
		/// this.
		/// </summary>
		protected internal virtual String GetBooleanLiteral(int t, String fmt)
		{
			String ret = "true";
			return ret;
		}

		protected internal virtual String GetTimestampFormat()
		{
			String fmt = "yyyy-MM-dd HH:mm:ss.SSS";
			return fmt;
		}

		protected internal virtual String GetDateTimeFormat()
		{
			String fmt = "MM/dd/yyyy HH:mm:ss";
			return fmt;
		}

		protected internal virtual String GetDateFormat()
		{
			String fmt = "yyyy-MM-dd";
			return fmt;
		}

		protected internal virtual String GetTimeFormat()
		{
			String fmt = "HH:mm:ss";
			return fmt;
		}

		/// <summary>
		/// ExecuteQuery and ExecuteMetaQuery route their commands through here, so an override can
		/// adjust the timeout for a driver.
		/// </summary>
		protected internal virtual void SetCommandTimeout(DbCommand cmd, int timeout)
		{
			cmd.CommandTimeout = timeout;
		}

		/// <summary>
		/// Maps text from the parameter_mode column: IN to 1, OUT to 4, INOUT or IN/OUT to 2, and
		/// anything else to 0. These become SpParameterInfo types, which ToQueryParameterDirection
		/// later converts; OUT becomes 4 here and then direction 1.
		/// </summary>
		protected internal virtual int ParseParameterDirection(String str)
		{
			if (Utilities.EqualsInvariant("IN", str))
			{
				return 1;
			}
			else if (Utilities.EqualsInvariant("OUT", str))
			{
				return 4;
			}
			else if (Utilities.EqualsInvariant("INOUT", str) || Utilities.EqualsInvariant("IN/OUT", str))
			{
				return 2;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns null to filter a row out when a catalog is given and the row's catalog differs
		/// from it, ignoring case; a null catalog accepts every row. For catalog "Sales", a row in
		/// "sales" is kept, while a row in "hr" yields null, which ReadSchemas skips.
		/// </summary>
		protected internal virtual SchemaInfo CreateSchemaInfo(ResultTable metaReader, string catalog)
		{
			string catalogName = ReadCatalogName(metaReader);
			string schemaName = ReadSchemaName(metaReader);

			if (catalog != null && !Utilities.EqualsIgnoreCase(catalog, catalogName))
			{
				return null;
			}

			return new SchemaInfo(catalogName, schemaName, (PropertyMap)null);
		}

		/// <summary>
		/// The catalog and schema arguments are overwritten with the values read from the row, so
		/// only the row decides them. isTable picks the TABLE or VIEW type label.
		/// </summary>
		protected internal virtual TableInfo CreateTableInfo(ResultTable metaReader, string catalogName, string schemaName, bool isTable)
		{
			catalogName = ReadCatalogName(metaReader);
			schemaName = ReadSchemaName(metaReader);
			return new TableInfo(catalogName, schemaName, metaReader.GetString("table_name"), isTable ? "TABLE" : "VIEW", null, null, false, null);
		}

		protected internal virtual String ReadColumnName(ResultTable metaReader, string catalogName, string schemaName, string tableName)
		{
			return metaReader.GetString("column_name");
		}

		protected internal virtual ColumnInfo CreateColumnInfo(ResultTable metaReader, ItemList<string> pk, string catalogName, string schemaName, string tableName)
		{
			string catalog = metaReader.GetStringOrDefault("table_catalog", catalogName);
			string schema = metaReader.GetStringOrDefault("table_schema", schemaName);
			string table = metaReader.GetStringOrDefault("table_name", tableName);
			string column = metaReader.GetString("column_name");
			int dataType = GetTypeCodeFromName(metaReader.GetString("data_type"));
			bool isAutoIncrement = metaReader.GetIntOrDefault("is_identity", 0) > 0;
			// Size falls back from datetime_precision to numeric_precision to
			// character_maximum_length, and finally to 2000. For example, a varchar(50) row with
			// empty precision columns gets 50.
			int size = metaReader.GetIntOrDefault("datetime_precision", metaReader.GetIntOrDefault("numeric_precision", metaReader.GetIntOrDefault("character_maximum_length", 2000)));
			string isSearchable = GetBooleanLiteral(-99, metaReader.GetString("data_type"));

			// customInfo is a flat list of alternating keys and values: SystemDataType then its
			// type name, and isSearchable then the literal.
			var customInfo = new ItemList<string>();
			customInfo.Add("SystemDataType");
			customInfo.Add(GetSqlTypeName(dataType));
			customInfo.Add("isSearchable");
			customInfo.Add(isSearchable);

			// Code 3, which GetTypeCodeFromClrType gives bool, gets size 1 whatever precision is
			// reported. This has to happen before AdjustLengthForType reads size below.
			if (dataType == 3)
			{
				size = 1;
			}
			// Primary-key membership is an exact Contains on the column name, so pk must hold
			// names spelled the way the metadata returns them.
			return new ColumnInfo(
				metaReader.GetInt("ordinal_position"), catalog, schema, table, column, dataType, 0, size, SchemaDefinitions.AdjustLengthForType(dataType, size), metaReader.GetInt("numeric_scale"), false, true, false,
				Utilities.ParseBoolStrict(metaReader.GetString("is_nullable"), false), metaReader.GetBool("ISREADONLY"), pk.Contains(column), isAutoIncrement, (string)null, (string)null, customInfo);
		}

		/// <summary>
		/// Falls back to the schema pattern when the row has no specific_schema. The catalog comes
		/// from ReadSpecificCatalog through ReadProcedures.
		/// </summary>
		protected internal virtual SpInfo CreateSpInfo(ResultTable metaReader, string catalog, string schema)
		{
			string spcname = metaReader.GetString("specific_name");
			SpInfo ret = new SpInfo(catalog, metaReader.GetStringOrDefault("specific_schema", schema), spcname, metaReader.GetString("routine_type"), (string)null, (ItemList<string>)null);
			return ret;
		}

		/// <summary>
		/// Size and the bool rule follow CreateColumnInfo. The direction comes from parameter_mode
		/// through ParseParameterDirection.
		/// </summary>
		protected internal virtual SpParameterInfo CreateSpParameterInfo(ResultTable metaReader, string catalog, string schema, string spName)
		{
			string spcname = metaReader.GetString("specific_name");
			string spcschema = metaReader.GetStringOrDefault("specific_schema", schema);
			string name = metaReader.GetString("parameter_name");
			int dataType = GetTypeCodeFromName(metaReader.GetString("data_type"));
			int size = metaReader.GetIntOrDefault("datetime_precision", metaReader.GetIntOrDefault("numeric_precision", metaReader.GetIntOrDefault("character_maximum_length", 2000)));
			if (dataType == 3)
			{
				size = 1;
			}
			int paramType = ParseParameterDirection(metaReader.GetString("parameter_mode"));
			int ordinalPosition = metaReader.GetInt("ordinal_position");
			// The second argument is a bracketed four-part name with the @ added here. For
			// example, catalog Shop, schema dbo, procedure AddOrder and parameter id give
			// [Shop].[dbo].[AddOrder].[@id].
			SpParameterInfo ret = new SpParameterInfo(ordinalPosition,
				Utilities.FormatWithArgs("[{0}].[{1}].[{2}].[@{3}]", new string[] { catalog, spcschema, spcname, name }), catalog, spcschema, spcname,
				name, paramType, dataType, size, SchemaDefinitions.AdjustLengthForType(dataType, size), metaReader.GetInt("numeric_scale"), false,
				false, GetSqlTypeName(dataType), null, null);
			return ret;
		}

		/// <summary>
		/// Returning null, as here, makes UpdateLastResultSet skip the identity query after an
		/// INSERT.
		/// </summary>
		protected internal virtual string GetIdentityValueSql(string columnName, string catalog, string schema, string table)
		{
			return null;
		}

		/// <summary>
		/// An unnamed parameter gets "p" plus its 1-based position, so the third unnamed one
		/// becomes p3. The value is converted using the parameter's own type code, while the
		/// declared DbType goes through MapDbType; an override of MapDbType therefore changes the
		/// declared type but not the conversion.
		/// </summary>
		protected internal void AddQueryParameter(DbCommand stmt, QueryParameter param, int index)
		{
			string opMsg = Utilities.FormatWithArgs("Invoking addQueryParam. Name:{0}, Value:{1}", new string[] { param.GetName(), param.GetValueAsString() });
			LogMessage(opMsg, InfoLogLevel);

			DbType dataType = MapDbType((DbType)param.GetDataType());
			object val = GetParameterValue(param, param.GetDataType());

			string name = param.GetName();
			if (Utilities.IsNullOrEmpty(name))
			{
				name = "p" + index;
			}

			AddParameter(stmt, index, name, (int)dataType, val, param.GetDirection());
		}

		protected internal virtual void AddSpParameter(DbCommand stmt, QueryParameter queryParam, SpParameterInfo spInfo, int index)
		{
			string opMsg = Utilities.FormatWithArgs("Invoking addSPParam. Name:{0}, Value:{1}", new string[] { queryParam.GetName(), queryParam.GetValueAsString() });
			LogMessage(opMsg, InfoLogLevel);

			string name = queryParam.GetName();
			// The name is taken from the caller first, then from procedure metadata, and finally p
			// plus the position.
			if (Utilities.IsNullOrEmpty(name) && spInfo != null)
			{
				name = spInfo.GetParameterName();
			}

			if (Utilities.IsNullOrEmpty(name))
			{
				name = "p" + index;
			}
			// The chosen name is written back into the caller's parameter when it had none, so
			// later lookups by name on the same collection find it.
			if (Utilities.IsNullOrEmpty(queryParam.GetName()))
			{
				queryParam.SetName(name);
			}

			DbType dataType = MapDbType((DbType)queryParam.GetDataType());
			// Unlike AddQueryParameter, the conversion here uses the mapped type, so a MapDbType
			// override also changes which branch of GetParameterValue runs.
			object val = GetParameterValue(queryParam, (int)dataType);
			AddParameter(stmt, index, name, (int)dataType, val, queryParam.GetDirection());
			if (spInfo != null)
			{
				// AddParameter appended exactly one parameter, so the last entry is the one just
				// added. Its Size is taken from the procedure metadata.
				stmt.Parameters[stmt.Parameters.Count - 1].Size = spInfo.GetColumnSize();
			}
		}

		/// <summary>
		/// Opens the connection eagerly, unlike EnsureOpened, which only builds the connection
		/// object.
		/// </summary>
		public virtual void Connect()
		{
			EnsureConnection(true);
		}

		/// <summary>
		/// Builds the connection, query processor and every piece of per-connection state.
		/// openConnection is true from Connect and false from EnsureOpened.
		/// </summary>
		protected internal virtual void EnsureConnection(bool openConnection)
		{
			// Calling this twice without Disconnect throws. That is why callers go through
			// EnsureOpened, which calls it only while Connection is null.
			if (Connection != null)
			{
				throw new System.Exception("The connection is opened.");
			}

			// The global handler gets the first chance to supply a connection. If it sets one, the
			// creation block below is skipped, so the connection is not opened, AutoCommitEnabled
			// keeps its value and no driver info is logged.
			if (globalHandler != null)
			{
				var holder = new ConnectionHolder(Connection);
				globalHandler.F(holder);
				Connection = holder.Connection;
			}

			if (DataConnection == null)
			{
				throw CreateException("IDataConnection must be set.");
			}

			// A ConnectionBase is replaced by a property wrapper built from its settings. The
			// lookups below then read the renamed keys such as connectionstring and
			// commandtimeout.
			if (DataConnection is ConnectionBase)
			{
				DataConnection = CreateCacheConnection((ConnectionBase)DataConnection);
			}

			commandTimeout = Utilities.ParseIntOrDefault(DataConnection.GetConnectionProperty("commandtimeout"), 30);

			// The provider name and the connection string each fall back to their cache property
			// only when the primary value is null or empty.
			string providerName = DataConnection.GetConnectionProperty("providername");
			if (Utilities.IsNullOrEmpty(providerName))
			{
				providerName = DataConnection.GetConnectionProperty("cacheprovider");
			}
			string connectionString = DataConnection.GetConnectionProperty("connectionstring");
			if (Utilities.IsNullOrEmpty(connectionString))
			{
				connectionString = DataConnection.GetConnectionProperty("cacheconnection");
			}

			QueryProcessor = CreateQueryProcessor(providerName, connectionString, null);

			// Alternative providers come from global configuration as a semicolon-separated list.
			// An empty setting leaves the processor's list untouched.
			string alternativeProviders = ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.AltQueryProcessor);
			if (alternativeProviders.Length > 0)
			{
				string[] providers = Utilities.SplitByCharOptions(alternativeProviders, true, ';');
				QueryProcessor.SetAlternativeProviders(providers);
			}

			if (Connection == null)
			{
				// For ODBC, a separately created ODBC provider makes the connection instead of
				// QueryProcessor, and UsesOdbcDriver is set for the later metadata and
				// parameter-pattern branches.
				if (Utilities.EqualsIgnoreCase(OdbcProviderName, providerName))
				{
					Connection = DataProviderBase.CreateProvider(OdbcProviderName).CreateConnection2(connectionString);
					UsesOdbcDriver = true;
				}
				else
				{
					Connection = QueryProcessor.CreateConnection2(connectionString);
				}
				// The hook runs before Open is attempted, so an override sees the connection while
				// it is still unopened.
				OnConnectionOpening(Connection);
				if (openConnection)
				{
					// An open failure is wrapped in a DetailedException that keeps the original as
					// the inner exception. Auto-commit is switched on only after a successful
					// open.
					if (Connection.State == ConnectionState.Closed)
					{
						try
						{
							Connection.Open();
						}
						catch (System.Exception e)
						{
							throw new DetailedException("EnsureConnection", Utilities.FormatWithArgs("Connection open failed: {0}", new string[] { e.Message }), e);
						}
					}
					LogDriverInfo();
					AutoCommitEnabled = true;
				}
			}

			if (connectionProperties == null)
			{
				if (Utilities.IsNullOrEmpty(connectionString))
				{
					connectionProperties = new PropertyMap();
				}
				else
				{
					connectionProperties = ParseConnectionProperties(connectionString);
				}
			}

			// These steps rely on QueryProcessor and the connection properties set above.
			// CreateRebuildOptions reads QueryProcessor, so this block cannot move before
			// CreateQueryProcessor.
			sqlModifier = CreateSqlModifier();
			rebuildOptions = CreateRebuildOptions();
			ProcessorOptions = GetProcessorOptions();
			typeDefinitions = CreateTypeDefinitions();
			StoreGmtDateTime = Utilities.ParseBoolStrict(GetConnectionProperty("storegmtdatetime"), false);
		}

		public void Disconnect()
		{
			// An open transaction is committed when auto-commit is on and rolled back otherwise.
			// It is then forgotten before the connection is closed.
			if (transaction != null)
			{
				if (AutoCommitEnabled)
				{
					transaction.Commit();
				}
				else
				{
					transaction.Rollback();
				}

				transaction = null;
			}

			// The batch is cleared so its adapter and table do not outlive the connection.
			if (batchManager != null)
			{
				batchManager.ClearBatch();
			}

			// Connection is set to null in finally, so a failing Close still leaves the object
			// ready for a new EnsureConnection.
			try
			{
				if ((Connection != null) && (Connection.State != ConnectionState.Closed))
				{
					Connection.Close();
				}
			}
			finally
			{
				Connection = null;
			}
		}

		public void TestConnection()
		{
			Exception ex = null;
			try
			{
				EnsureOpened();
				if (Connection.State == ConnectionState.Closed)
				{
					Connection.Open();
				}
				LogMessage("Invoking testConnection", InfoLogLevel);
				// Some connection types expose a public parameterless TestConnection method, which
				// is called through reflection when present. A failure inside it arrives wrapped
				// in TargetInvocationException, which is unwrapped below.
				MethodInfo methodInfo = Connection.GetType().GetMethod("TestConnection");
				if (methodInfo != null)
				{
					methodInfo.Invoke(Connection, new object[0]);
				}
				LogMessage("Success testConnection. ", InfoLogLevel);
			}
			catch (Exception e)
			{
				if (e is TargetInvocationException)
				{
					ex = e.InnerException;
				}
				else
				{
					ex = e;
				}
			}
			finally
			{
				// The error is logged and then rethrown as a LocalizedError from finally. The
				// original exception survives only as message text, not as an inner exception.
				if (ex != null)
				{
					LogMessage("Error testConnection. ERROR:" + Utilities.GetExceptionMessage(ex), InfoLogLevel);
					throw new LocalizedError("Test Connection: " + Utilities.GetExceptionMessage(ex));
				}
			}
		}

		public virtual string[] GetCatalogs()
		{
			string[] ret = null;
			return ret;
		}

		public virtual SchemaInfo[] GetSchemas(string catalog)
		{
			SchemaInfo[] ret = null;
			return ret;
		}

		/// <summary>
		/// Delegates to the protected GetTables overload with isTable true. GetViews makes the same
		/// call with false.
		/// </summary>
		public TableInfo[] GetTables(string catalog, string schemaPattern, string tableNamePattern)
		{
			EnsureOpened();
			LogMessage(Utilities.FormatWithArgs("Invoking getTables({0}, {1})", new string[] { catalog, schemaPattern }), InfoLogLevel);
			TableInfo[] ret = GetTables(catalog, schemaPattern, true);
			return ret;
		}

		public TableInfo[] GetViews(string catalog, string schemaPattern, string tableNamePattern)
		{
			EnsureOpened();
			LogMessage(Utilities.FormatWithArgs("Invoking getViews({0}, {1})", new string[] { catalog, schemaPattern }), InfoLogLevel);
			TableInfo[] ret = GetTables(catalog, schemaPattern, false);
			return ret;
		}

		/// <summary>
		/// Key columns are fetched first so CreateColumnInfo can flag them. In this base class
		/// GetKeyColumnNames returns an empty list, so no column is marked as key unless a provider
		/// overrides it.
		/// </summary>
		public virtual ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			EnsureOpened();
			LogMessage(Utilities.FormatWithArgs("Invoking getColumns({0}, {1}, {2})", new string[] { catalogName, schemaName, tableName }), InfoLogLevel);
			ItemList<string> pk = GetKeyColumnNames(catalogName, schemaName, tableName);
			// The Columns schema collection is restricted by catalog, schema and table, in that
			// order.
			ResultTable metaReader = new ResultTable(Connection.GetSchema("Columns", new String[] { catalogName, schemaName, tableName }));
			ColumnInfo[] ret = ReadColumns(metaReader, pk, catalogName, schemaName, tableName);
			return ret;
		}

		public virtual IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName)
		{
			throw new StatementException("Get_indexes is not supported.");
		}

		public virtual SpInfo[] GetProcedures(string catalog, string schemaPattern, string spNamePattern)
		{
			EnsureOpened();
			LogMessage(Utilities.FormatWithArgs("Invoking getProcedures({0}, {1})", new string[] { catalog, schemaPattern }), InfoLogLevel);
			var metaReader = new ResultTable(Connection.GetSchema("Procedures", new String[] { catalog, schemaPattern }));
			SpInfo[] ret = ReadProcedures(metaReader, catalog, schemaPattern);
			return ret;
		}

		public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schemaPattern, string spNamePattern)
		{
			EnsureOpened();
			LogMessage(Utilities.FormatWithArgs("Invoking getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schemaPattern, spNamePattern }), InfoLogLevel);
			var metaReader = new ResultTable(Connection.GetSchema("ProcedureParameters", new String[] { catalog, schemaPattern, spNamePattern }));
			SpParameterInfo[] ret = ReadProcedureParameters(metaReader, catalog, schemaPattern, spNamePattern);
			return ret;
		}

		/// <summary>
		/// Rewrites, binds and runs one statement, returning a procedure, reader or row-count
		/// result depending on the statement kind.
		/// </summary>
		public virtual IResultSet ExecuteQuery(SQLQuery queryData, QueryParameterCollection queryParams, int fetchSize)
		{
			EnsureOpened();

			string query = null;
			// Empty original text is rejected before any rewriting.
			if (Utilities.IsNullOrEmpty(queryData.GetQuery().GetOriginal()))
			{
				throw ProviderMessages.CreateException(ProviderName(), "The query string is empty.", new object[0]);
			}

			// With QueryPassthrough true, the text is sent exactly as written. No rewrite happens,
			// and stored-procedure parameters are not rebuilt from metadata.
			if (Utilities.ParseBoolStrict(DataConnection.GetConnectionProperty("QueryPassthrough"), false))
			{
				query = queryData.GetQuery().GetOriginal();
			}
			else
			{
				query = ResolveSqlText(queryData);
				// For a stored-procedure command (type 4), the caller's parameters are replaced by
				// a list built from the procedure's metadata. Later steps therefore see one entry
				// per declared parameter.
				if (queryData.GetCommandType() == 4)
				{
					queryParams = BuildStoredProcParameters(query, queryParams);
				}
			}

			// A SELECT from sys_datatypes is answered from typeDefinitions without touching the
			// database.
			if (queryData.GetQuery() != null && queryData.GetQuery().GetSelect() != null)
			{
				string from = queryData.GetQuery().GetSelect().GetTableName();

				if (IsMetadataTable(from))
				{
					return ExecuteMetadataQuery(queryData.GetQuery(), queryParams, fetchSize);
				}
			}

			command = Connection.CreateCommand();
			command.CommandText = query;
			if (queryData.GetCommandType() == 4)
			{
				command.CommandType = System.Data.CommandType.StoredProcedure;
			}

			if (transaction != null)
			{
				command.Transaction = transaction;
			}

			SetCommandTimeout(command, commandTimeout);

			// A statement counts as a procedure call either through its command type, or when the
			// parsed text is a stored-procedure statement and the processor options are not
			// pooled. This decides both parameter binding and the result wrapper.
			bool isProcedureCall = queryData.GetCommandType() == 4 || (queryData.GetQuery().IsStoredProcedure() && !GetProcessorOptions().IsPooled);

			if (queryParams != null && queryParams.Size() > 0)
			{
				// BindByName is set to true through reflection on any command type that exposes
				// that property.
				PropertyInfo pi = command.GetType().GetProperty("BindByName", BindingFlags.Public | BindingFlags.Instance);
				if (pi != null)
				{
					pi.SetValue(command, true, new object[0]);
				}

				if (isProcedureCall)
				{
					// Positions are 1-based. An output RETURN_VALUE is added first with no
					// metadata, then every other parameter in its original order with spInfos[i].
					// For type-4 commands the list was rebuilt from the same metadata, so index i
					// lines up with its info. For example, [@a, @b, RETURN_VALUE out] binds
					// RETURN_VALUE at 1, @a at 2 and @b at 3.
					int paramPosition = 0;
					SpParameterInfo[] spInfos = ResolveSpParameterInfos(queryData, queryParams);
					for (int i = 0; i < queryParams.Size(); i++)
					{
						QueryParameter param = queryParams.Get(i);
						if ("RETURN_VALUE".Equals(param.GetName()) && param.GetDirection() == 1)
						{
							paramPosition++;
							AddSpParameter(command, param, null, paramPosition);
						}
					}
					for (int i = 0; i < queryParams.Size(); i++)
					{
						QueryParameter param = queryParams.Get(i);
						if (!"RETURN_VALUE".Equals(param.GetName()) || param.GetDirection() != 1)
						{
							paramPosition++;
							AddSpParameter(command, param, spInfos[i], paramPosition);
						}
					}
				}
				else
				{
					for (int i = 0; i < queryParams.Size(); i++)
					{
						AddQueryParameter(command, queryParams.Get(i), i + 1);
					}
				}
			}

			IResultSet ret;
			// Procedure calls are not executed here. The command and its parameters are handed to
			// StoredProcedureResultSet.
			if (isProcedureCall)
			{
				ret = new StoredProcedureResultSet(command, queryParams, this);
			}
			else
			{
				StatementType statementType = queryData.GetQuery().GetStatementType();
				bool isModification = statementType == StatementType.INSERT
					|| statementType == StatementType.UPDATE
					|| statementType == StatementType.UPSERT
					|| statementType == StatementType.DELETE
					|| statementType == StatementType.CREATE
					|| statementType == StatementType.ALTERTABLE
					|| statementType == StatementType.DROP
					|| statementType == StatementType.REPLICATE
					|| statementType == StatementType.CACHE
					|| statementType == StatementType.CHECKCACHE;

				// Modification and DDL statements run through ExecuteNonQuery, and their command
				// is disposed immediately afterwards. Failures are logged with the SQL and
				// rethrown unchanged.
				if (isModification)
				{
					int rows = 0;
					try
					{
						rows = command.ExecuteNonQuery();
					}
					catch (System.Exception e)
					{
						LogMessage(Utilities.FormatWithArgs("Failed to execute {0}, {1}.", new string[] { query, Utilities.GetExceptionMessage(e) }), ErrorLogLevel);
						throw;
					}
					finally
					{
						if (command != null)
						{
							try
							{
								command.Dispose();
							}
							catch (System.Exception e)
							{
								LogMessage(Utilities.FormatWithArgs("Failed to close statement {0}, {1}.", new string[] { query, Utilities.GetExceptionMessage(e) }), ErrorLogLevel);
							}
							command = null;
						}
					}

					IResultSet lastResultSet = null;
					// After a successful modification, with auto-commit on, outside an explicit
					// transaction and unless ignorequeryafterupdate is true, the affected rows may
					// be re-read. When that yields nothing, an EmptyResultSet carrying the row
					// count is returned.
					if (queryData.GetQuery().GetStatement() != null && AutoCommitEnabled && transaction == null
						&& !Utilities.ParseBoolStrict(GetConnectionProperty("ignorequeryafterupdate"), false))
					{
						lastResultSet = UpdateLastResultSet(queryData, queryParams);
					}

					LogMessage(Utilities.FormatWithArgs("Succeed to execute {0}, RowsAffected: {1}.", new string[] { query, rows.ToString() }), InfoLogLevel);
					ret = (lastResultSet == null) ? new EmptyResultSet(rows) : lastResultSet;
				}
				else
				{
					// fetchSize is cast straight to CommandBehavior, so the 0 that
					// UpdateLastResultSet passes means default behavior. The reader and its
					// command are passed to DataReaderResultSet rather than closed here.
					DbDataReader reader = command.ExecuteReader((CommandBehavior)fetchSize);
					if (reader == null)
					{
						ret = new EmptyResultSet(-1);
					}
					else
					{
						LogMessage(Utilities.FormatWithArgs("Succeed to execute {0}.", new string[] { query }), InfoLogLevel);
						ret = new DataReaderResultSet(command, reader, queryData.GetQuery().GetStatement(), -1, this);
					}
				}
			}

			return ret;
		}

		public IResultSet PrepareQuery(SQLQuery queryData)
		{
			IResultSet ret = null;
			return ret;
		}

		public virtual void OnBeginTransfer(SqlTable table)
		{
		}

		public virtual void OnEndTransfer(SqlTable table)
		{
		}

		public virtual ResultAccumulator TransferData(IResultSet source, SqlTable table, ParseOptions options)
		{
			if (transferHandler == null)
			{
				transferHandler = CreateTransferHandler();
			}

			// The options are cloned so that the flag changes below do not leak back to the
			// caller.
			ParseOptions transferOptions = options.Clone();
			DbOption option = GetDbOption();
			// AllowEmpty is true when there is no capability list, or when the list contains the
			// bulk entry for the operation: bulkdelete when mode flag 4 is set, bulkinsert
			// otherwise.
			if (transferOptions.HasModeFlag(4))
			{
				transferOptions.AllowEmpty = option.SqlCap == null || Utilities.IndexOfOrdinal(option.SqlCap, "bulkdelete") > -1;
			}
			else
			{
				transferOptions.AllowEmpty = option.SqlCap == null || Utilities.IndexOfOrdinal(option.SqlCap, "bulkinsert") > -1;
			}

			bool validated = false;
			// The handler's current action is captured before it changes, because the fallback
			// validation below checks that original action.
			int action = ((TableSyncer)transferHandler).GetAction();
			// A non-recursive transfer first tries action 4. If ValidateTransferMode rejects it,
			// the transfer is switched to recursive, logged as forced incremental mode, and
			// validated with the original action. A recursive transfer resets the action to 0 but
			// still validates the captured action, and any error there is thrown.
			if (!transferOptions.Recursive)
			{
				Exception error = ValidateTransferMode(4, transferOptions);
				if (error == null)
				{
					((TableSyncer)transferHandler).SetAction(4);
					validated = true;
				}
				else
				{
					transferOptions.Recursive = true;
					WriteLog(WarningLogLevel, "", "Force to apply the 'INCREMENTAL MODE' option. {0}", new string[] { Utilities.GetExceptionMessage(error) });
				}
			}
			else
			{
				((TableSyncer)transferHandler).SetAction(0);
			}

			if (!validated)
			{
				Exception error = ValidateTransferMode(action, transferOptions);
				if (error != null)
				{
					throw error;
				}
			}

			return transferHandler.TransferData(source, table, transferOptions);
		}

		/// <summary>
		/// Reports true only when auto-commit is on and no explicit transaction is open.
		/// </summary>
		public bool GetAutoCommit()
		{
			return AutoCommitEnabled && transaction == null;
		}

		/// <summary>
		/// Only stores the flag; no transaction is started or ended. Disconnect and ExecuteQuery
		/// read it later.
		/// </summary>
		public void SetAutoCommit(bool autoCommit)
		{
			EnsureOpened();
			AutoCommitEnabled = autoCommit;
		}

		public void BeginTransaction()
		{
			EnsureOpened();
			LogMessage("Invoking beginTransaction. SQL: ", InfoLogLevel);
			// With the default -1 this is IsolationLevel.Unspecified. The new transaction replaces
			// the field, so commands created afterwards enlist in it.
			transaction = Connection.BeginTransaction((IsolationLevel)isolationLevel);
		}

		/// <summary>
		/// Without an open transaction this only logs, so a second call after a commit does nothing
		/// more.
		/// </summary>
		public void CommitTransaction()
		{
			EnsureOpened();
			LogMessage("Invoking commitTransaction. ", InfoLogLevel);
			if (transaction != null)
			{
				transaction.Commit();
				transaction = null;
			}
		}

		public void RollbackTransaction()
		{
			EnsureOpened();
			LogMessage("Invoking rollbackTransaction. ", InfoLogLevel);
			if (transaction != null)
			{
				transaction.Rollback();
				transaction = null;
			}
		}

		public int GetIsolationLevel()
		{
			EnsureOpened();
			// While a transaction is open, its actual level is returned, which can differ from the
			// stored value. Otherwise the stored value is returned, -1 by default.
			return (transaction != null) ? (int)transaction.IsolationLevel : isolationLevel;
		}

		public void SetIsolationLevel(int level)
		{
			EnsureOpened();
			// The new level affects only transactions started afterwards.
			isolationLevel = level;
		}

		public void Reset()
		{
		}

		public virtual DbOption GetDbOption()
		{
			if (CachedDbOption == null)
			{
				var optionBuilder = new DbOptionBuilder();
				CachedDbOption = new DbOption(optionBuilder);
				// SupportsDdl and SupportsDml search this list. A subclass can change it by
				// overriding GetDbOption or by setting SqlCap.
				CachedDbOption.SqlCap = new String[] { "CREATE", "ALTER", "DROP", "INSERT", "UPDATE", "DELETE", "MERGE", "BULKINSERT", "BULKUPDATE", "BULKDELETE" };
			}
			return CachedDbOption;
		}

		public IDataAccess GetNext()
		{
			IDataAccess ret = null;
			return ret;
		}

		public virtual ConnectionSettings GetProcessorOptions()
		{
			if (ProcessorOptions == null)
			{
				ProcessorOptions = new ConnectionSettings();
			}
			return ProcessorOptions;
		}

		public PropertyMap GetConnectionProperties()
		{
			return (connectionProperties == null) ? new PropertyMap() : connectionProperties;
		}

		public int GetTransferMode()
		{
			return transferMode;
		}

		/// <summary>
		/// Builds the connection lazily with openConnection false. After this call the connection
		/// object exists but may still be closed; TestConnection opens it explicitly.
		/// </summary>
		public void EnsureOpened()
		{
			if (DataConnection == null)
			{
				throw ProviderMessages.CreateException(ProviderName(), "The '{0}' connection is not opened", new object[] { ProviderName() });
			}
			if (Connection == null)
			{
				EnsureConnection(false);
			}
		}

		/// <summary>
		/// All batch calls go to one lazily created BatchOperationManager. The statement text of
		/// the first AddBatch fixes the batch until ClearBatch.
		/// </summary>
		public void AddBatch(SqlParser sqlParser)
		{
			GetBatchManager().AddBatch(sqlParser);
		}

		public void AddBatch(SqlParser sqlParser, QueryParameterCollection queryParams)
		{
			GetBatchManager().AddBatch(sqlParser, queryParams);
		}

		public void ClearBatch()
		{
			GetBatchManager().ClearBatch();
		}

		public int[] ExecuteBatch()
		{
			int[] ret = GetBatchManager().ExecuteBatch();
			return ret;
		}

		public int GetBatchAffectedRows(int index)
		{
			int ret = GetBatchManager().GetBatchAffectedRows(index);
			return ret;
		}

		public Exception GetBatchError(int index)
		{
			Exception ret = GetBatchManager().GetBatchError(index);
			return ret;
		}

		public int GetBatchCount()
		{
			int ret = GetBatchManager().GetBatchCount();
			return ret;
		}

		public virtual ItemList<string> GetKeyColumnNames(string catalog, string schema, string table)
		{
			ItemList<string> ret = new ItemList<string>();
			return ret;
		}

		public DbConnection GetConnection()
		{
			DbConnection ret = Connection;
			return ret;
		}

		public DataProviderBase GetQueryProcessor()
		{
			DataProviderBase ret = QueryProcessor;
			return ret;
		}

		public bool SupportsDdl(int type)
		{
			DbOption option = GetDbOption();

			if (option.SqlCap == null)
			{
				return true;
			}
			bool isSupported = true;
			// Bits are checked one at a time from the lowest: 1 is CREATE, 2 ALTER, 4 DROP. Each
			// handled bit is cleared, an unknown bit sets false and ends the loop, and 0 returns
			// true. For example, 5 checks CREATE, clears to 4, then checks DROP and clears to 0.
			while (isSupported && type > 0)
			{
				if ((type & 1) > 0)
				{
					isSupported = Utilities.IndexOfOrdinal(option.SqlCap, "CREATE") > -1;
					type &= ~1;
				}
				else if ((type & 2) > 0)
				{
					isSupported = Utilities.IndexOfOrdinal(option.SqlCap, "ALTER") > -1;
					type &= ~2;
				}
				else if ((type & 4) > 0)
				{
					isSupported = Utilities.IndexOfOrdinal(option.SqlCap, "DROP") > -1;
					type &= ~4;
				}
				else
				{
					isSupported = false;
				}
			}
			return isSupported;
		}

		public bool SupportsDml(int type)
		{
			DbOption option = GetDbOption();

			if (option.SqlCap == null)
			{
				return true;
			}
			bool isSupported = true;
			// Same scheme for DML: 1 is INSERT, 2 UPDATE, 4 DELETE, 8 UPSERT, 16 MERGE. For
			// example, 17 checks INSERT and then MERGE; the loop stops at the first capability
			// that is missing.
			while (isSupported && type > 0)
			{
				if ((type & 1) > 0)
				{
					isSupported = Utilities.IndexOfOrdinal(option.SqlCap, "INSERT") > -1;
					type &= ~1;
				}
				else if ((type & 2) > 0)
				{
					isSupported = Utilities.IndexOfOrdinal(option.SqlCap, "UPDATE") > -1;
					type &= ~2;
				}
				else if ((type & 4) > 0)
				{
					isSupported = Utilities.IndexOfOrdinal(option.SqlCap, "DELETE") > -1;
					type &= ~4;
				}
				else if ((type & 8) > 0)
				{
					isSupported = Utilities.IndexOfOrdinal(option.SqlCap, "UPSERT") > -1;
					type &= ~8;
				}
				else if ((type & 16) > 0)
				{
					isSupported = Utilities.IndexOfOrdinal(option.SqlCap, "MERGE") > -1;
					type &= ~16;
				}
				else
				{
					isSupported = false;
				}
			}
			return isSupported;
		}

		public virtual void MergeTableData(SqlTable left, SqlTable right)
		{
			throw new StatementException(ProviderMessages.Format("The merge operation is not supported in {0} data base.", new object[] { ProviderName() }));
		}

		public virtual SqlTable CreateTempTable(SqlTable left, SqlTable right, bool unlog)
		{
			throw new StatementException(ProviderMessages.Format("The create temp table operation is not supported in {0} data base.", new object[] { ProviderName() }));
		}

		public virtual DbCommand PrepareUpsertCommand(SqlTable sqlTable, ColumnInfo[] columnInfo, out DataTable data)
		{
			throw new StatementException(ProviderMessages.Format("'{0}' operation is not supported in '{1}' database.", new object[] { "Prepare Upsert Statement", ProviderName() }));
		}

		public virtual void SetUpsertParameters(DataTable data, ColumnInfo[] columnInfo, object[] rowdata)
		{
			throw new StatementException(ProviderMessages.Format("'{0}' operation is not supported in '{1}' database.", new object[] { "Set Upsert Statement Parameters", ProviderName() }));
		}

		public virtual string BuildSqlText(SqlStatement statement)
		{
			// The statement is wrapped in a fresh parser node so the provider's modifier can
			// rewrite it in place.
			SqlParser node = new SqlParser(statement);
			if (sqlModifier != null)
			{
				sqlModifier.Modify(node);
			}

			SqlBuilder builder = SqlBuilder.CreateBuilder();
			// A clone of rebuildOptions is used so that enabling LIMIT and OFFSET here does not
			// change the shared options that BuildTableSql and UpdateLastResultSet use.
			RebuildOptions backup = rebuildOptions.Clone();
			backup.SetUseLimit(true);
			backup.SetUseOffset(true);
			builder.SetBuildOptions(backup);
			builder.SetStatement(node.GetStatement());

			// The normalized text is parsed again and handed to the query processor, which
			// produces the final provider SQL.
			string normal = builder.Build();
			return QueryProcessor.BuildStatement(SqlParser.Parse(normal));
		}

		/// <summary>
		/// Prefixes the message with [RealDB:provider] and logs it with an empty tag and no format
		/// arguments.
		/// </summary>
		public void LogMessage(String message, int level)
		{
			WriteLog(level, "", "[RealDB:" + ProviderName() + "] " + message, null);
		}

		public void LogRealDb(int level, String message, String[] parameters)
		{
			WriteLog(level, "RealDB", message, parameters);
		}

		/// <summary>
		/// Does nothing when there is no connection description or it has no logger.
		/// </summary>
		public void WriteLog(int level, String tag, String message, String[] parameters)
		{
			if (DataConnection != null && DataConnection.GetLogger() != null)
			{
				DataConnection.GetLogger().Log(level, tag, message, parameters);
			}
		}

		/// <summary>
		/// Runs SQL without rewriting, in the current transaction, with the same timeout and
		/// BindByName handling as ExecuteQuery. Parameters are bound 1-based through
		/// AddQueryParameter, and the reader is wrapped in a ResultTable.
		/// </summary>
		protected internal ResultTable ExecuteMetaQuery(string query, QueryParameterCollection queryParams)
		{
			DbCommand statement = Connection.CreateCommand();
			statement.CommandText = query;
			if (transaction != null)
			{
				statement.Transaction = transaction;
			}

			PropertyInfo pi = statement.GetType().GetProperty("BindByName", BindingFlags.Public | BindingFlags.Instance);
			if (pi != null)
			{
				pi.SetValue(statement, true, new object[0]);
			}
			SetCommandTimeout(statement, commandTimeout);

			if (queryParams != null && queryParams.Size() > 0)
			{
				for (int index = 0; index < queryParams.Size(); index++)
				{
					AddQueryParameter(statement, queryParams.Get(index), index + 1);
				}
			}

			DbDataReader rs = statement.ExecuteReader();
			ResultTable reader = new ResultTable(rs);
			return reader;
		}

		/// <summary>
		/// ODBC drivers use separate Tables and Views collections with three restrictions. Other
		/// providers use a single Tables collection whose fourth restriction, BASE TABLE or VIEW,
		/// selects the kind. The table-name restriction is always null.
		/// </summary>
		protected internal virtual TableInfo[] GetTables(string catalogPattern, string schemaPattern, bool isTable)
		{
			ResultTable metaReader;
			if (UsesOdbcDriver)
			{
				if (isTable)
				{
					metaReader = new ResultTable(Connection.GetSchema("Tables", new String[] { catalogPattern, schemaPattern, null }));
				}
				else
				{
					metaReader = new ResultTable(Connection.GetSchema("Views", new String[] { catalogPattern, schemaPattern, null }));
				}
			}
			else
			{
				metaReader = new ResultTable(Connection.GetSchema("Tables", new String[] { catalogPattern, schemaPattern, null, isTable ? "BASE TABLE" : "VIEW" }));
			}

			TableInfo[] ret = ReadTables(metaReader, catalogPattern, schemaPattern, isTable);
			return ret;
		}

		/// <summary>
		/// Returns the raw value; the type code is there for overrides that need to convert.
		/// </summary>
		protected internal virtual object ReadFieldValue(IDataReader rs, int colIndex, int type)
		{
			object value = rs.GetValue(colIndex);
			object ret = value;
			return ret;
		}

		/// <summary>
		/// Called from EnsureConnection and again for each new batch, both times starting from the
		/// processor's options. The identifier-case flags come from connection properties.
		/// </summary>
		protected internal virtual RebuildOptions CreateRebuildOptions()
		{
			RebuildOptions ret = QueryProcessor.GetRebuildOptions();
			ret.SetStoresLowercaseIdentifiers(Utilities.ParseBoolStrict(GetConnectionProperty("storeslowercaseidentifiers"), false));
			ret.SetStoresUpperCaseIdentifiers(Utilities.ParseBoolStrict(GetConnectionProperty("storesuppercaseidentifiers"), false));
			if (UsesOdbcDriver)
			{
				ret.SetParaNamePattern("?");
			}
			return ret;
		}

		/// <summary>
		/// Builds column metadata for a result from the reader's schema table, preferring table
		/// names resolved from the parsed query.
		/// </summary>
		protected internal virtual ItemList<MetaInfo> ReadMetaInfos(IDataReader rsmd, SqlStatement parsedQuery)
		{
			DataTable columnInfo = rsmd.GetSchemaTable();
			int columnCount = rsmd.FieldCount;
			ItemList<MetaInfo> meta = new ItemList<MetaInfo>();

			for (int index = 0; index < columnCount; index++)
			{
				// Rows of the schema table are read by field index, one row per result column.
				DataRow columnMeta = columnInfo.Rows[index];

				string catName = null;
				// Indexing a DataRow with a column name its table lacks throws, so this read is
				// guarded. A missing column leaves the catalog null.
				try
				{
					catName = columnMeta["BaseCatalogName"] as string;
				}
				catch (Exception)
				{
				}

				string schName = columnMeta["BaseSchemaName"] as string;
				string tabName = null;
				string tabAlias = null;

				// The parsed query's column list is used only when its size equals the reader's
				// field count, so positions match. The table and alias then come from the
				// statement's resolved table for that column.
				if (parsedQuery != null && parsedQuery.GetColumns() != null && parsedQuery.GetColumns().Size() == columnCount)
				{
					SqlTable table = GetResolvedTable(parsedQuery, index);
					if (table != null)
					{
						tabName = table.GetName();
						tabAlias = table.GetAlias();
					}
				}
				// Otherwise BaseTableName is tried, then TableName, and the alias becomes the same
				// name.
				if (tabName == null)
				{
					try
					{
						tabName = columnMeta["BaseTableName"] as string;
					}
					catch
					{
						try
						{
							tabName = columnMeta["TableName"] as string;
						}
						catch
						{
						}
					}
					tabAlias = tabName;
				}

				string colName = columnMeta["ColumnName"] as string;
				// Schema tables without IsKey mark no column as key. This flag also sets the
				// nullability default below.
				bool primary = columnInfo.Columns.IndexOf("IsKey") > -1 ? ToBoolOrDefault(columnMeta["IsKey"], false) : false;

				// The type code comes from the CLR DataType when present, else from DataTypeName,
				// else it stays 16.
				int dataType = 16;
				if (System.DBNull.Value.Equals(columnMeta["DataType"]))
				{
					if (System.DBNull.Value.Equals(columnMeta["DataTypeName"]))
					{
						dataType = 16;
					}
					else
					{
						dataType = GetTypeCodeFromName((string)columnMeta["DataTypeName"]);
					}
				}
				else
				{
					Type type = (Type)columnMeta["DataType"];
					dataType = GetTypeCodeFromClrType(type);
				}
				string typename = SqlMetadataHelper.MapCodeToTypeName(dataType);

				// Code 9, which GetTypeCodeFromClrType gives Guid, is labelled UUID whatever name
				// the helper returned.
				if (dataType == 9)
				{
					typename = "UUID";
				}

				var customInfo = new ItemList<string>();
				customInfo.Add("SystemDataType");
				customInfo.Add(typename);

				// Optional schema columns are probed with IndexOf before they are read. A driver
				// that omits them gets defaults: the loop index for Ordinal, 0 for sizes, and the
				// opposite of the key flag for IsNullable.
				meta.Add(new MetaInfo(columnInfo.Columns.IndexOf("Ordinal") > -1 ? ToIntOrDefault(columnMeta["Ordinal"], index) : index,
						catName,
						schName,
						tabName,
						tabAlias,
						colName, colName, dataType, 0,
						columnInfo.Columns.IndexOf("ColumnSize") > -1 ? ToIntOrDefault(columnMeta["ColumnSize"], 0) : 0,
						columnInfo.Columns.IndexOf("NumericPrecision") > -1 ? ToIntOrDefault(columnMeta["NumericPrecision"], 0) : 0,
						columnInfo.Columns.IndexOf("NumericScale") > -1 ? ToIntOrDefault(columnMeta["NumericScale"], 0) : 0,
						false, false, false,
						columnInfo.Columns.IndexOf("IsNullable") > -1 ? ToBoolOrDefault(columnMeta["IsNullable"], !primary) : !primary,
						columnInfo.Columns.IndexOf("IsReadOnly") > -1 ? ToBoolOrDefault(columnMeta["IsReadOnly"], false) : false,
						primary,
						columnInfo.Columns.IndexOf("IsAutoIncrement") > -1 ? ToBoolOrDefault(columnMeta["IsAutoIncrement"], false) : false,
						null, null, customInfo
					));
			}
			return meta;
		}

		/// <summary>
		/// Identity here. AddParameter passes every parameter name through it, so a provider can
		/// add its own prefix.
		/// </summary>
		protected internal virtual String NormalizeParameterName(String name)
		{
			String ret = name;
			return ret;
		}

		/// <summary>
		/// Returns null for a database null. Otherwise it reads 4096 bytes at a time from
		/// increasing offsets until GetBytes returns 0; a 10000-byte value takes reads of 4096,
		/// 4096 and 1808 bytes before the final empty read.
		/// </summary>
		protected internal byte[] ReadBytes(IDataReader row, int dataIndex)
		{
			if (row.IsDBNull(dataIndex))
			{
				return null;
			}
			var outStream = new MemoryStream();
			int bufferSize = 4096;
			var outbyte = new byte[bufferSize];
			long startIndex = 0;
			long retval;
			retval = row.GetBytes(dataIndex, startIndex, outbyte, 0, bufferSize);

			while (retval > 0)
			{
				outStream.Write(outbyte, 0, (int)retval);
				startIndex += retval;
				retval = row.GetBytes(dataIndex, startIndex, outbyte, 0, bufferSize);
			}
			return outStream.ToArray();
		}

		/// <summary>
		/// Produces the text that ExecuteQuery will send, either a rendered procedure name or
		/// rewritten SQL.
		/// </summary>
		protected internal string ResolveSqlText(SQLQuery queryData)
		{
			string ret = null;
			SqlParser sqlParser = queryData.GetQuery();
			LogMessage("Invoking resolveSQLText. SQL: " + sqlParser.GetOriginal(), InfoLogLevel);
			if (queryData.GetCommandType() == 4)
			{
				if (Utilities.IsNullOrEmpty(ret))
				{
					ret = sqlParser.GetOriginal();
				}

				// The name parts from the procedure text become a table reference. Three parts
				// give catalog, schema and name; two give schema and name, with the name repeated
				// as alias; one gives the name alone. BuildTableSql then renders it with the
				// current rebuild options.
				string[] names = TokenSkipper.Q(new SqlTokenizer(ret));
				SqlTable table;
				if (names.Length == 3)
				{
					table = new SqlTable(names[0], names[1], names[2]);
				}
				else if (names.Length == 2)
				{
					table = new SqlTable(null, names[0], names[1], names[1]);
				}
				else
				{
					table = new SqlTable(null, null, names[0], names[0]);
				}
				ret = BuildTableSql(table);
			}
			else
			{
				// Text the parser could not handle, or text with no statement, is sent as written.
				if (sqlParser.GetFailedParseException() == null && sqlParser.GetStatement() != null)
				{
					ret = BuildSqlText(sqlParser.GetStatement());
				}
				else
				{
					ret = sqlParser.GetOriginal();
				}
			}
			LogMessage("Success build query string. SQL:" + ret, InfoLogLevel);
			return ret;
		}

		/// <summary>
		/// Upper case wins when both case options are set. Null or empty input is returned as is,
		/// and only changed input is trimmed: with upper-case storage " Orders " becomes "ORDERS",
		/// while with neither option it keeps its spaces.
		/// </summary>
		protected internal string NormalizeIdentifier(string str)
		{
			if (!Utilities.IsNullOrEmpty(str))
			{
				if (rebuildOptions.GetStoresUpperCaseIdentifiers())
				{
					str = str.Trim().ToUpper();
				}
				else if (rebuildOptions.GetStoresLowercaseIdentifiers())
				{
					str = str.Trim().ToLower();
				}
			}
			return str;
		}

		/// <summary>
		/// Returns null when there is no connection description; callers then fall back to their
		/// own defaults.
		/// </summary>
		protected internal string GetConnectionProperty(string key)
		{
			if (DataConnection != null)
			{
				return DataConnection.GetConnectionProperty(key);
			}
			return null;
		}

		/// <summary>
		/// Collects distinct, non-empty catalog names in first-seen order using an exact Contains
		/// check. The reader is Reset after the loop, and a null reader yields an empty array.
		/// </summary>
		protected internal string[] ReadCatalogs(ResultTable metaReader)
		{
			ItemList<string> catalogs = new ItemList<string>();
			if (metaReader != null)
			{
				while (metaReader.Read())
				{
					string catName = ReadCatalogName(metaReader);
					if (!Utilities.IsNullOrEmpty(catName) && !catalogs.Contains(catName))
					{
						LogMessage(Utilities.FormatWithArgs("CatalogInfo Catalog:{0}", new string[] { catName }), InfoLogLevel);
						catalogs.Add(catName);
					}
				}
				metaReader.Reset();
			}
			LogMessage("Success getCatalogs. CatalogCount:" + catalogs.CountItems(), InfoLogLevel);
			return catalogs.ToArrayOf(typeof(string));
		}

		protected internal SchemaInfo[] ReadSchemas(ResultTable metaReader, string catalog)
		{
			var schemas = new ItemList<SchemaInfo>();
			if (metaReader != null)
			{
				while (metaReader.Read())
				{
					SchemaInfo current = CreateSchemaInfo(metaReader, catalog);

					if (current != null)
					{
						var isDuplicate = false;

						// Compares catalog and schema, ignoring case, against every kept entry.
						// The log line inside is written for duplicates, not for kept entries.
						for (var index = 0; index < schemas.CountItems(); index++)
						{
							var synonym = schemas.GetItem(index);
							if (Utilities.EqualsIgnoreCase(current.GetCatalogName(), synonym.GetCatalogName()) &&
									Utilities.EqualsIgnoreCase(current.GetSchemaName(), synonym.GetSchemaName()))
							{
								LogMessage(Utilities.FormatWithArgs("SchemaInfo Catalog:{0}, Schema:{1}",
										new string[] { current.GetCatalogName(), current.GetSchemaName() }), InfoLogLevel);
								isDuplicate = true;
							}
						}

						if (!isDuplicate)
						{
							schemas.Add(current);
						}
					}
				}
				metaReader.Reset();
			}
			LogMessage("Success getSchemas. SchemaCount:" + schemas.CountItems(), InfoLogLevel);
			return schemas.ToArrayOf(typeof(SchemaInfo));
		}

		/// <summary>
		/// A row for which CreateTableInfo returns null is dropped.
		/// </summary>
		protected internal TableInfo[] ReadTables(ResultTable metaReader, string catalog, string schema, bool isTable)
		{
			LogMessage(Utilities.FormatWithArgs("Invoking getTables({0}, {1}, {2})", new string[] { catalog, schema, isTable.ToString() }), InfoLogLevel);
			ItemList<TableInfo> list = new ItemList<TableInfo>();

			if (metaReader != null)
			{
				while (metaReader.Read())
				{
					string catalogName = ReadCatalogName(metaReader);
					string schemaName = ReadSchemaName(metaReader);
					TableInfo current = CreateTableInfo(metaReader, catalogName, schemaName, isTable);
					if (current != null)
					{
						LogMessage(Utilities.FormatWithArgs("TableInfo Catalog:{0}, Schema:{1}, Name:{2}",
								new string[] { current.GetCatalogName(), current.GetSchemaName(), current.GetTableName() }), InfoLogLevel);
						list.Add(current);
					}
				}
				metaReader.Reset();
			}
			LogMessage("Success getTables. tableCount:" + list.CountItems(), InfoLogLevel);
			return list.ToArrayOf(typeof(TableInfo));
		}

		protected internal ColumnInfo[] ReadColumns(ResultTable metaReader, ItemList<string> pk, string catalogName, string schemaName, string tableName)
		{
			ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();

			if (metaReader != null)
			{
				while (metaReader.Read())
				{
					string catalog = ReadCatalogName(metaReader);
					string schema = ReadSchemaName(metaReader);
					ColumnInfo current = CreateColumnInfo(metaReader, pk, catalog, schema, tableName);
					if (current != null)
					{
						LogMessage(Utilities.FormatWithArgs("ColumnInfo Name:{0}, TypeCode:{1}",
								new string[] { current.GetColumnName(), current.GetDataType().ToString() }), InfoLogLevel);
						columns.Add(current);
					}
				}
				metaReader.Reset();
			}

			LogMessage("Success getColumns. columnCount:" + columns.CountItems(), InfoLogLevel);
			return columns.ToArrayOf(typeof(ColumnInfo));
		}

		protected internal SpInfo[] ReadProcedures(ResultTable metaReader, string catalog, string schemaPattern)
		{
			ItemList<SpInfo> list = new ItemList<SpInfo>();

			if (metaReader != null)
			{
				while (metaReader.Read())
				{
					// The catalog argument is replaced on each row by the row's specific catalog,
					// so the caller's value never reaches CreateSpInfo.
					catalog = ReadSpecificCatalog(metaReader);
					SpInfo current = CreateSpInfo(metaReader, catalog, schemaPattern);
					if (current != null)
					{
						LogMessage(Utilities.FormatWithArgs("SpInfo Catalog:{0}, Schema:{1}, Name:{2}",
								new string[] { current.GetCatalogName(), current.GetSchemaName(), current.GetProcedureName() }), InfoLogLevel);
						list.Add(current);
					}
				}
				metaReader.Reset();
			}

			LogMessage("Success getProcedures. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToArrayOf(typeof(SpInfo));
		}

		protected internal SpParameterInfo[] ReadProcedureParameters(ResultTable metaReader, string catalog, string schemaPattern, string spNamePattern)
		{
			ItemList<SpParameterInfo> list = new ItemList<SpParameterInfo>();

			if (metaReader != null)
			{
				while (metaReader.Read())
				{
					// As in ReadProcedures, the row's specific catalog replaces the caller's
					// catalog for each parameter.
					catalog = ReadSpecificCatalog(metaReader);
					SpParameterInfo current = CreateSpParameterInfo(metaReader, catalog, schemaPattern, spNamePattern);
					if (current != null)
					{
						LogMessage(Utilities.FormatWithArgs("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}",
							new string[] { current.GetProcedureName(), current.GetParameterName(), current.GetDataTypeName(), current.GetDataType().ToString() }), InfoLogLevel);
						list.Add(current);
					}
				}
				metaReader.Reset();
			}

			LogMessage("Success getProcedureParameters. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToArrayOf(typeof(SpParameterInfo));
		}

		/// <summary>
		/// Keeps non-empty names in reader order; duplicates are not removed.
		/// </summary>
		protected internal ItemList<string> ReadPrimaryKeyNames(ResultTable metaReader, string catalog, string schemaPattern, string tableNamePattern)
		{
			ItemList<string> list = new ItemList<string>();
			if (metaReader != null)
			{
				while (metaReader.Read())
				{
					String column = ReadColumnName(metaReader, catalog, schemaPattern, tableNamePattern);
					if (!Utilities.IsNullOrEmpty(column))
					{
						LogMessage("PrimaryKey: " + column, InfoLogLevel);
						list.Add(column);
					}
				}
				metaReader.Reset();
			}
			LogMessage("Success getPrimaryKeys. Count:" + list.CountItems(), InfoLogLevel);
			return list;
		}

		/// <summary>
		/// Same mapping as ParseParameterDirection, but not overridable.
		/// </summary>
		protected internal int ParseDirectionCode(String str)
		{
			if (Utilities.EqualsInvariant("IN", str))
			{
				return 1;
			}
			else if (Utilities.EqualsInvariant("OUT", str))
			{
				return 4;
			}
			else if (Utilities.EqualsInvariant("INOUT", str) || Utilities.EqualsInvariant("IN/OUT", str))
			{
				return 2;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// First requires the processor to produce a non-empty update-join query for dummy input.
		/// It then compares the server version with the one from GetCatalogPrefix, major part
		/// first, then minor. For example, server 12.4.1 against 12.3 gives true, and 11.9 against
		/// 12.0 gives false. A null reference version or any parse or index failure, such as a
		/// version with no minor part, returns false.
		/// </summary>
		protected internal bool IsServerVersionSupported()
		{
			string test = QueryProcessor.BuildUpdateJoinQuery("dummy", "dummy", new ItemList<string>(), new int[0]);

			if (Utilities.IsNullOrEmpty(test))
			{
				return false;
			}

			try
			{
				String version = QueryProcessor.GetCatalogPrefix();
				if (version == null)
				{
					return false;
				}
				string nativeVersion = Connection.ServerVersion;
				string[] nativeVersionParts = Utilities.SplitStringOptions(nativeVersion, true, ".");
				string[] versionParts = Utilities.SplitStringOptions(version, true, ".");
				int nativeMajorV = Utilities.ParseInt(nativeVersionParts[0]);
				int majorV = Utilities.ParseInt(versionParts[0]);
				if (nativeMajorV > majorV)
				{
					return true;
				}
				else if (nativeMajorV == majorV)
				{
					return Utilities.ParseInt(nativeVersionParts[1]) >= Utilities.ParseInt(versionParts[1]);
				}
				else
				{
					return false;
				}
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		protected internal virtual string BuildTableSql(SqlTable table)
		{
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(rebuildOptions);
			return builder.BuildTable(table);
		}

		protected internal string QuoteIdentifier(string name)
		{
			return rebuildOptions.QuoteIdentifierWithDot(name);
		}

		/// <summary>
		/// Must return a TableSyncer, because TransferData casts the result to that type.
		/// </summary>
		protected internal virtual QueryOptions CreateTransferHandler()
		{
			return new TableSyncer(this, DataConnection.GetLogger());
		}

		/// <summary>
		/// Matches ignoring case. ExecuteQuery sends SELECTs on a matching table to
		/// ExecuteMetadataQuery.
		/// </summary>
		protected internal virtual bool IsMetadataTable(string tableName)
		{
			return Utilities.EqualsIgnoreCase(tableName, "sys_datatypes");
		}

		/// <summary>
		/// Accepts only the shape SELECT * FROM sys_datatypes: a SELECT on a plain table with no
		/// join or subquery and a single wildcard column. Every other shape throws the same
		/// message.
		/// </summary>
		protected internal virtual IResultSet ExecuteMetadataQuery(SqlParser query, QueryParameterCollection queryParams, int fetchSize)
		{
			SqlQueryStatement queryStmt = query.GetSelect();
			if (queryStmt == null)
			{
				throw ProviderMessages.CreateException(ProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[] { query.GetOriginal() });
			}

			SqlTable table = queryStmt.GetTable();
			if (table.IsNestedQueryTable() || table.GetJoin() != null)
			{
				throw ProviderMessages.CreateException(ProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[] { query.GetOriginal() });
			}

			SqlCollection<SqlColumn> columns = queryStmt.GetColumns();

			if (columns.Size() != 1)
			{
				throw ProviderMessages.CreateException(ProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[] { query.GetOriginal() });
			}

			var column = columns.Get(0);

			if (!(column is SqlWildcardColumn))
			{
				throw ProviderMessages.CreateException(ProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[] { query.GetOriginal() });
			}

			if (Utilities.EqualsIgnoreCase(table.GetName(), "sys_datatypes"))
			{
				return CreateTypeInfoResultSet(typeDefinitions);
			}
			else
			{
				throw ProviderMessages.CreateException(ProviderName(), "The '{0}' system table does not support.", new object[] { table.GetName() });
			}
		}

		/// <summary>
		/// Each entry's MaxLength holds the type code that FilterTypeDefinitions and
		/// BuildTypeSpecifier test, and Scale holds the maximum precision or length. DECIMAL's
		/// Prefix 38 is read as its maximum scale, and each DefaultValue names the arguments that
		/// BuildTypeSpecifier emits.
		/// </summary>
		protected internal virtual ObjectList CreateTypeDefinitions()
		{
			ObjectList ret = new ObjectList();

			ret.Add(new SchemaOptions { DisplayName = "VARCHAR", MaxLength = 16, Scale = 4000, Description = "VARCHAR", DefaultValue = null, Category = "VARCHAR", IsEnabled = true, IsVisible = true, Prefix = null, Suffix = null });
			ret.Add(new SchemaOptions { DisplayName = "BIT", MaxLength = 3, Scale = 1, Description = "BIT", DefaultValue = null, Category = "BIT", IsEnabled = true, IsVisible = true, Prefix = null, Suffix = null });
			ret.Add(new SchemaOptions { DisplayName = "BINARY", MaxLength = 1, Scale = int.MaxValue, Description = "BINARY({0})", DefaultValue = "length", Category = "BINARY", IsEnabled = false, IsVisible = true, Prefix = null, Suffix = null });
			ret.Add(new SchemaOptions { DisplayName = "BIGINT", MaxLength = 12, Scale = 19, Description = "BIGINT", DefaultValue = null, Category = "BIGINT", IsEnabled = true, IsVisible = true, Prefix = null, Suffix = null });
			ret.Add(new SchemaOptions { DisplayName = "INTEGER", MaxLength = 11, Scale = 10, Description = "INTEGER", DefaultValue = null, Category = "INTEGER", IsEnabled = true, IsVisible = true, Prefix = null, Suffix = null });
			ret.Add(new SchemaOptions { DisplayName = "SMALLINT", MaxLength = 10, Scale = 5, Description = "SMALLINT", DefaultValue = null, Category = "SMALLINT", IsEnabled = true, IsVisible = true, Prefix = null, Suffix = null });
			ret.Add(new SchemaOptions { DisplayName = "FLOAT", MaxLength = 15, Scale = 24, Description = "FLOAT", DefaultValue = null, Category = "FLOAT", IsEnabled = true, IsVisible = true, Prefix = null, Suffix = null });
			ret.Add(new SchemaOptions { DisplayName = "DOUBLE", MaxLength = 8, Scale = 53, Description = "DOUBLE", DefaultValue = null, Category = "DOUBLE", IsEnabled = true, IsVisible = true, Prefix = null, Suffix = null });
			ret.Add(new SchemaOptions { DisplayName = "DECIMAL", MaxLength = 7, Scale = 38, Description = "DECIMAL({0},{1})", DefaultValue = "precision, scale", Category = "DECIMAL", IsEnabled = true, IsVisible = false, Prefix = "38", Suffix = "0" });
			ret.Add(new SchemaOptions { DisplayName = "DATE", MaxLength = 5, Scale = 3, Description = "DATE", DefaultValue = null, Category = "DATE", IsEnabled = true, IsVisible = true, Prefix = null, Suffix = null });
			ret.Add(new SchemaOptions { DisplayName = "TIME", MaxLength = 17, Scale = 5, Description = "TIME", DefaultValue = null, Category = "TIME", IsEnabled = true, IsVisible = true, Prefix = null, Suffix = null });
			ret.Add(new SchemaOptions { DisplayName = "TIMESTAMP", MaxLength = 6, Scale = 8, Description = "TIMESTAMP", DefaultValue = null, Category = "TIMESTAMP", IsEnabled = true, IsVisible = true, Prefix = null, Suffix = null });
			return ret;
		}

		/// <summary>
		/// The parameter is added to the command before its value and direction are set, and the
		/// integer type is cast straight to DbType. Directions 0 and 2 carry a value, with null
		/// sent as DBNull.Value. Direction 1 becomes Output, or ReturnValue when the name is
		/// exactly RETURN_VALUE, and 2 becomes InputOutput. Any other direction gets neither a
		/// value nor a direction.
		/// </summary>
		protected internal virtual void AddParameter(DbCommand stmt, int index, string parameterName, int parameterType, object value, int direction)
		{
			DbParameter param = stmt.CreateParameter();
			param.ParameterName = NormalizeParameterName(parameterName);
			param.DbType = (DbType)parameterType;
			stmt.Parameters.Add(param);

			if (direction == 0 || direction == 2)
			{
				if (value == null)
				{
					param.Value = DBNull.Value;
				}
				else
				{
					param.Value = value;
				}
			}

			if (direction == 1 || direction == 2)
			{
				if ("RETURN_VALUE".Equals(parameterName) && direction == 1)
				{
					param.Direction = ParameterDirection.ReturnValue;
				}
				else
				{
					param.Direction = direction == 2 ? ParameterDirection.InputOutput : ParameterDirection.Output;
				}
			}
		}

		protected internal virtual void OnConnectionOpening(DbConnection connection)
		{
		}

		/// <summary>
		/// Returns null before a query processor exists. Otherwise it gets the factory registered
		/// under the processor's provider name, creates an adapter and tries to attach the
		/// RowUpdated handler. A failure to attach is only logged, so the adapter is still
		/// returned.
		/// </summary>
		protected internal virtual DbDataAdapter CreateDataAdapter()
		{
			if (QueryProcessor == null)
			{
				return null;
			}
			String providerName = QueryProcessor.GetProviderName();
			DbProviderFactory provider = DbProviderFactories.GetFactory(providerName);
			if (provider == null)
			{
				LogMessage(Utilities.FormatWithArgs("Getting the DbProviderFactory is failed. Driver:{0}", new string[] { providerName }), ErrorLogLevel);
				throw CreateException(Utilities.FormatWithArgs("Getting the DbProviderFactory is failed. Driver:{0}", new string[] { providerName }));
			}

			var adapter = provider.CreateDataAdapter();
			try
			{
				rowUpdatedBinding = BindEvent(adapter, "RowUpdated", this, "OnRowUpdated");
			}
			catch (Exception e)
			{
				LogRealDb(ErrorLogLevel, "Adding event is failed. ERROR: {0}", new string[] { e.Message });
			}

			rowsUpdated = 0;
			return adapter;
		}

		/// <summary>
		/// Detaches the handler stored by the last CreateDataAdapter, logging rather than throwing
		/// on failure, and then disposes the adapter.
		/// </summary>
		protected internal virtual void DisposeDataAdapter(DbDataAdapter adapter)
		{
			try
			{
				UnbindEvent(adapter, rowUpdatedBinding);
			}
			catch (Exception e)
			{
				LogRealDb(ErrorLogLevel, "Removing event is failed. ERROR: {0}", new string[] { e.Message });
			}
			adapter.Dispose();
		}

		/// <summary>
		/// Returns the definitions whose MaxLength equals the code for the name. "DECIMAL" gives 7
		/// and so the DECIMAL entry, while an unknown name gives 16 and the VARCHAR entry.
		/// </summary>
		protected internal ObjectList FilterTypeDefinitions(string typeName)
		{
			int typeCode = GetTypeCodeByName(typeName);
			ObjectList ret = new ObjectList();
			for (int i = 0; i < typeDefinitions.GetCount(); i++)
			{
				SchemaOptions definition = (SchemaOptions)typeDefinitions.GetItem(i);
				if (definition.MaxLength == typeCode)
				{
					ret.Add(definition);
				}
			}
			return ret;
		}

		/// <summary>
		/// A null parameter or null value gives null, which AddParameter sends as DBNull. The
		/// provider's ConvertParameterValue runs first; the switch then coerces its result by type
		/// code, falling back to the parameter's string form. For example, code 11 with "42" gives
		/// 42, with true gives 1, and with empty text gives null. Unknown codes throw.
		/// </summary>
		protected internal object GetParameterValue(QueryParameter param, int dataType)
		{
			if (param == null || param.GetOriginalValue() == null)
			{
				return null;
			}

			object value = param.GetOriginalValue();
			int mode = 0;
			if (Utilities.ParseBoolStrict(GetConnectionProperty("replaceinvaliddateswithnull"), false))
			{
				mode = ReplaceInvalidDateMode;
			}
			value = ConvertParameterValue(value, dataType, mode);

			string text;
			switch (dataType)
			{
				case 1:
					// Codes 1 and 13 accept only byte arrays and throw for any other value.
					if (!(value is byte[]))
					{
						throw CreateException("The value of parameter '" + param.GetName() + "' is not a valid binaray data.");
					}
					break;
				case 13:
					if (!(value is byte[]))
					{
						throw CreateException("The value of parameter '" + param.GetName() + "' is not a valid blob data.");
					}
					break;
				case 3:
					if (!(value is bool))
					{
						// A value that is not a bool is parsed from its string form, with false as
						// the fallback.
						value = Utilities.ParseBoolStrict(param.GetValueAsString(), false);
					}
					break;
				case 5:
					break;
				case 6:
					// A long is taken as DateTime ticks and returned at once, skipping the final
					// return.
					if (value is long)
					{
						return new DateTime((long)value);
					}
					break;
				case 7:
				case 8:
					// Codes 7 and 8 both become double when the value is not already a double;
					// text that does not parse becomes 0.
					if (!(value is double))
					{
						text = param.GetValueAsString();
						value = Utilities.IsNullOrEmpty(text) ? null : (object)Utilities.ParseDoubleOrDefault(text, 0d);
					}
					break;
				case 15:
					if (!(value is float))
					{
						text = param.GetValueAsString();
						value = Utilities.IsNullOrEmpty(text) ? null : (object)Utilities.ParseFloatOrDefault(text, 0f);
					}
					break;
				case 2:
				case 10:
					// Codes 2 and 10 both become short, with 0 for text that does not parse.
					if (!(value is short))
					{
						text = param.GetValueAsString();
						value = Utilities.IsNullOrEmpty(text) ? null : (object)Utilities.ParseShortOrDefault(text, (short)0);
					}
					break;
				case 11:
					if (value is bool)
					{
						value = (bool)value ? 1 : 0;
					}
					else if (!(value is int))
					{
						text = param.GetValueAsString();
						value = Utilities.IsNullOrEmpty(text) ? null : (object)Utilities.ParseIntOrDefault(text, 0);
					}
					break;
				case 12:
					if (!(value is int || value is long))
					{
						text = param.GetValueAsString();
						// long.Parse is used directly, so non-numeric text throws a
						// FormatException instead of defaulting. An int value is left as an int.
						value = Utilities.IsNullOrEmpty(text) ? null : (object)long.Parse(text);
					}
					break;
				case 17:
					break;
				case 16:
					// Code 16 always uses the parameter's string form and discards what
					// ConvertParameterValue returned.
					value = param.GetValueAsString();
					break;
				case 9:
					break;
				default:
					throw CreateException("Does not support data type: " + param.GetDataType() + ".");
			}
			return value;
		}

		/// <summary>
		/// After an INSERT, looks for the first auto-increment column and runs the SQL from
		/// GetIdentityValueSql for it, if there is any. After an UPDATE, builds a SELECT * on the
		/// update's table and criteria and runs it. Both go through ExecuteQuery with no parameters
		/// and command type 1. Any error is logged at level 4 and null is returned, so ExecuteQuery
		/// falls back to the row count.
		/// </summary>
		protected internal IResultSet UpdateLastResultSet(SQLQuery queryData, QueryParameterCollection queryParams)
		{
			LogMessage("Invoking updateLastResultSet. ", InfoLogLevel);
			SqlTable table = queryData.GetQuery().GetStatement().GetTable();
			try
			{
				if (queryData.GetQuery().GetInsert() != null)
				{
					ColumnInfo[] columns = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
					string identityColumn = null;
					for (int i = 0; columns != null && i < columns.Length; i++)
					{
						if (columns[i].GetIsAutoIncrement())
						{
							identityColumn = columns[i].GetColumnName();
							break;
						}
					}
					if (!Utilities.IsNullOrEmpty(identityColumn))
					{
						string sql = GetIdentityValueSql(identityColumn, table.GetCatalog(), table.GetSchema(), table.GetName());
						LogMessage("getIdentityValueSql: " + sql, InfoLogLevel);
						if (!Utilities.IsNullOrEmpty(sql))
						{
							return ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), null, 0);
						}
					}
				}
				else if (queryData.GetQuery().GetUpdate() != null)
				{
					SqlStatement update = queryData.GetQuery().GetUpdate();
					SqlBuilder builder = SqlBuilder.CreateBuilder(QueryProcessor.GetDialect());
					RebuildOptions options = rebuildOptions.Clone();
					options.SetResolveParameterValues(true);
					builder.SetBuildOptions(options);
					builder.SetStatement(new SqlSelectStatement(builder.GetDialectProcessor()));
					// The caller's parameters are bound to the parsed query, using the configured
					// source date-time format, before the criteria are copied into the SELECT
					// built with resolved parameter values.
					DataHelper.BindParameters(queryData.GetQuery(), queryParams, ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMAT));
					SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
					columns.Add(new SqlWildcardColumn());
					builder.SetColumns(columns);
					builder.SetCriteria(update.GetCriteria());
					builder.SetTable(update.GetTable());
					LogMessage("Select SQL: " + builder.Build(), InfoLogLevel);
					return ExecuteQuery(new SQLQuery(SqlParser.Parse(builder.Build()), 1), null, 0);
				}
			}
			catch (System.Exception e)
			{
				WriteLog(4, "[Update LastResultSet]", "Getting \"{0}\" LastResultSet is failed. Error:{1}", new string[] { table.GetFullName(), Utilities.GetExceptionMessage(e) });
			}
			return null;
		}

		/// <summary>
		/// Runs a statement only for its side effects and closes whatever result set comes back.
		/// </summary>
		protected internal void ExecuteAndClose(SQLQuery queryData, QueryParameterCollection queryParams, int fetchSize)
		{
			IResultSet result = null;
			try
			{
				result = ExecuteQuery(queryData, queryParams, fetchSize);
			}
			finally
			{
				if (result != null)
				{
					result.Close();
				}
			}
		}

		protected internal virtual PropertyMap ParseConnectionProperties(string connectionString)
		{
			return DataHelper.ParseQueryParameters(connectionString);
		}

		/// <summary>
		/// Builds the parameter list from the procedure's metadata, one entry per declared
		/// parameter. The names are taken from the procedure text, which may give one, two or
		/// three parts here.
		/// </summary>
		private QueryParameterCollection BuildStoredProcParameters(string query, QueryParameterCollection queryParams)
		{
			// Three name parts give catalog, schema and procedure; two give schema and procedure;
			// one gives only the procedure.
			string[] names = TokenSkipper.Q(new SqlTokenizer(query));
			string catalog = names.Length >= 3 ? names[0] : null;
			string schema = names.Length >= 3 ? names[1] : names.Length == 2 ? names[0] : null;
			string procedure = names.Length >= 3 ? names[2] : names[names.Length - 1];
			SpParameterInfo[] spInfos = GetProcedureParameters(catalog, schema, procedure);

			// Parameters match by position unless any caller parameter has a name. In that case
			// every parameter is matched by name, ignoring case.
			bool byPosition = true;
			if (queryParams != null)
			{
				foreach (QueryParameter param in queryParams)
				{
					if (!Utilities.IsNullOrEmpty(param.GetName()))
					{
						byPosition = false;
						break;
					}
				}
			}

			bool hasReturnValue = false;
			// A leading RETURN_VALUE of parameter type 5 shifts positional matching back by one.
			if (spInfos.Length > 0)
			{
				hasReturnValue = Utilities.EqualsIgnoreCase(spInfos[0].GetParameterName(), "RETURN_VALUE") && spInfos[0].GetParamType() == 5;
			}

			QueryParameterCollection ret = new QueryParameterCollection();
			for (int i = 0; i < spInfos.Length; i++)
			{
				SpParameterInfo spInfo = spInfos[i];
				object value = null;
				// Only types 1 and 2 take a value from the caller; all others start as null. For
				// example, metadata [RETURN_VALUE, @a, @b] with unnamed caller values [10, 20]
				// gives RETURN_VALUE null, @a 10 and @b 20.
				if (spInfo.GetParamType() == 2 || spInfo.GetParamType() == 1)
				{
					QueryParameter source;
					if (byPosition)
					{
						int position = i;
						if (hasReturnValue)
						{
							position = i - 1;
						}
						source = queryParams != null && position >= 0 && position < queryParams.Size() ? queryParams.Get(position) : null;
					}
					else
					{
						source = FindParameter(queryParams, spInfo.GetParameterName());
					}
					value = source == null ? null : source.GetOriginalValue();
				}
				QueryParameter param = new QueryParameter(spInfo.GetParameterName(), value);
				// Direction and data type come from the metadata, not from the caller's parameter.
				param.SetDirection(ToQueryParameterDirection(spInfo.GetParamType()));
				param.SetDataType(spInfo.GetDataType());
				ret.Add(param);
			}

			// A caller-supplied output RETURN_VALUE is appended at the end as the caller's own
			// object.
			QueryParameter returnValue = FindParameter(queryParams, "RETURN_VALUE");
			if (returnValue != null && returnValue.GetDirection() == 1)
			{
				ret.Add(returnValue);
			}
			return ret;
		}

		/// <summary>
		/// Matches ignoring case and returns the first match. Returns null when nothing matches or
		/// the collection is null.
		/// </summary>
		private QueryParameter FindParameter(QueryParameterCollection queryParams, string name)
		{
			for (int i = 0; queryParams != null && i < queryParams.Size(); i++)
			{
				QueryParameter param = queryParams.Get(i);
				if (Utilities.EqualsIgnoreCase(param.GetName(), name))
				{
					return param;
				}
			}
			return null;
		}

		/// <summary>
		/// Created on first use with the connection's logger.
		/// </summary>
		private IBatchOperationMgr GetBatchManager()
		{
			if (batchManager == null)
			{
				batchManager = new BatchOperationManager(this, DataConnection.GetLogger());
			}
			return batchManager;
		}

		/// <summary>
		/// The exception source is the provider name followed by DataAccess.
		/// </summary>
		protected internal DetailedException CreateException(string message)
		{
			return new DetailedException(ProviderName() + "DataAccess", message);
		}

		/// <summary>
		/// Reads the product name and version from the first DataSourceInformation row;
		/// string.Concat turns a null cell into empty text. Any failure is logged at info level and
		/// swallowed, so connecting still succeeds.
		/// </summary>
		protected internal void LogDriverInfo()
		{
			if (DataConnection == null || DataConnection.GetLogger() == null)
			{
				return;
			}
			try
			{
				DataTable info = Connection.GetSchema("DataSourceInformation");
				WriteLog(InfoLogLevel, "", "RealDB Connected. Driver Name: '{0}', Driver Version: '{1}'",
					new string[] { string.Concat(info.Rows[0]["DataSourceProductName"]), string.Concat(info.Rows[0]["DataSourceProductVersion"]) });
			}
			catch (System.Exception e)
			{
				WriteLog(InfoLogLevel, "", "It's failure to get the driver information. " + Utilities.GetExceptionMessage(e), null);
			}
		}

		/// <summary>
		/// Each definition becomes a ten-value row in a fixed field order, which has to match
		/// SchemaResultSets.SchemaColumns for the columns to line up.
		/// </summary>
		private IResultSet CreateTypeInfoResultSet(ObjectList definitions)
		{
			ObjectList rows = new ObjectList();
			for (int i = 0; i < definitions.GetCount(); i++)
			{
				SchemaOptions definition = (SchemaOptions)definitions.GetItem(i);
				ObjectList row = new ObjectList();
				row.Add(definition.DisplayName);
				row.Add(definition.MaxLength);
				row.Add(definition.Scale);
				row.Add(definition.Description);
				row.Add(definition.DefaultValue);
				row.Add(definition.Category);
				row.Add(definition.IsEnabled);
				row.Add(definition.IsVisible);
				row.Add(definition.Prefix);
				row.Add(definition.Suffix);
				rows.Add(row);
			}
			return SchemaResultSets.BuildSchemaResultSet(SchemaResultSets.SchemaColumns, rows);
		}

		/// <summary>
		/// Returns three strings: the type name and up to two arguments, with an empty string for
		/// each missing argument.
		/// </summary>
		protected internal static string[] BuildTypeSpecifier(SchemaOptions type, string size, string scale)
		{
			string[] arguments = null;
			if (IsNumericTypeCode(type.MaxLength))
			{
				bool hasPrecision = false;
				bool hasScale = false;
				if (!Utilities.IsNullOrEmpty(type.DefaultValue) && type.DefaultValue.Contains("precision"))
				{
					hasPrecision = true;
					if (type.DefaultValue.Contains("scale"))
					{
						hasScale = true;
					}
				}
				int maxPrecision = type.Scale;
				int maxScale = Utilities.ParseIntOrDefault(type.Prefix, -1);
				int precisionValue = Utilities.ParseIntOrDefault(size, -1);
				int scaleValue = Utilities.ParseIntOrDefault(scale, -1);
				// Visible numeric types always take their maximums. Hidden ones clamp the
				// requested values: precision outside 1 to max becomes max, and scale is raised to
				// 0, then capped by the maximum scale and by the precision. For DECIMAL, size 10
				// with scale 12 gives DECIMAL, 10, 10, and size 50 with scale -3 gives DECIMAL,
				// 38, 0.
				if (type.IsVisible)
				{
					precisionValue = maxPrecision;
					scaleValue = maxScale;
				}
				else
				{
					if (precisionValue < 1 || precisionValue > maxPrecision)
					{
						precisionValue = maxPrecision;
					}
					if (scaleValue < 0)
					{
						scaleValue = 0;
					}
					if (scaleValue > maxScale)
					{
						scaleValue = maxScale;
					}
					if (scaleValue > precisionValue)
					{
						scaleValue = precisionValue;
					}
				}
				if (hasPrecision && hasScale)
				{
					arguments = new string[] { precisionValue.ToString(), scaleValue.ToString() };
				}
				else if (hasPrecision)
				{
					arguments = new string[] { precisionValue.ToString() };
				}
			}
			else
			{
				// For other types the DefaultValue text decides: "max length" yields max, and
				// "length" yields a length. Enabled types use Scale as that length; disabled ones
				// use the requested size, or Scale when the size is below 1. With the BINARY
				// entry, size 100 gives BINARY, 100, and an empty size gives int.MaxValue as text.
				bool hasLength = false;
				bool hasMaxLength = false;
				if (!Utilities.IsNullOrEmpty(type.DefaultValue))
				{
					if (type.DefaultValue.Contains("max length"))
					{
						hasMaxLength = true;
					}
					else if (type.DefaultValue.Contains("length"))
					{
						hasLength = true;
					}
				}
				if (type.IsEnabled)
				{
					if (hasMaxLength)
					{
						arguments = new string[] { "max" };
					}
					else if (hasLength)
					{
						arguments = new string[] { type.Scale.ToString() };
					}
				}
				else if (hasLength)
				{
					int length = Utilities.ParseIntOrDefault(size, -1);
					if (length < 1)
					{
						arguments = new string[] { type.Scale.ToString() };
					}
					else
					{
						arguments = new string[] { length.ToString() };
					}
				}
			}

			// With no arguments, for example VARCHAR, the result is the name followed by two empty
			// strings.
			if (arguments == null || arguments.Length == 0)
			{
				return new string[] { type.DisplayName, "", "" };
			}
			else if (arguments.Length == 1)
			{
				return new string[] { type.DisplayName, arguments[0], "" };
			}
			else
			{
				return new string[] { type.DisplayName, arguments[0], arguments[1] };
			}
		}

		/// <summary>
		/// Matches names ignoring case. Unknown names fall back to 16, the same code as VARCHAR.
		/// </summary>
		protected internal static int GetTypeCodeByName(string typeName)
		{
			if (Utilities.EqualsIgnoreCase(typeName, "BINARY"))
			{
				return 1;
			}
			else if (Utilities.EqualsIgnoreCase(typeName, "BIT"))
			{
				return 3;
			}
			else if (Utilities.EqualsIgnoreCase(typeName, "DATE"))
			{
				return 5;
			}
			else if (Utilities.EqualsIgnoreCase(typeName, "TIMESTAMP"))
			{
				return 6;
			}
			else if (Utilities.EqualsIgnoreCase(typeName, "TIME"))
			{
				return 17;
			}
			else if (Utilities.EqualsIgnoreCase(typeName, "DECIMAL"))
			{
				return 7;
			}
			else if (Utilities.EqualsIgnoreCase(typeName, "DOUBLE"))
			{
				return 8;
			}
			else if (Utilities.EqualsIgnoreCase(typeName, "SMALLINT"))
			{
				return 10;
			}
			else if (Utilities.EqualsIgnoreCase(typeName, "INTEGER"))
			{
				return 11;
			}
			else if (Utilities.EqualsIgnoreCase(typeName, "BIGINT"))
			{
				return 12;
			}
			else if (Utilities.EqualsIgnoreCase(typeName, "FLOAT"))
			{
				return 15;
			}
			else if (Utilities.EqualsIgnoreCase(typeName, "VARCHAR"))
			{
				return 16;
			}
			else
			{
				return 16;
			}
		}

		/// <summary>
		/// Only null and DBNull yield the default. Other values go through Convert, which throws
		/// for text that is not a number.
		/// </summary>
		public static int ToIntOrDefault(object value, int defaultValue)
		{
			return value != null && value != DBNull.Value ? Convert.ToInt32(value) : defaultValue;
		}

		public static bool ToBoolOrDefault(object value, bool defaultValue)
		{
			return value != null && value != DBNull.Value ? Convert.ToBoolean(value) : defaultValue;
		}

		public static string ToStringOrDefault(object value, string defaultValue)
		{
			return value != null && value != DBNull.Value ? Convert.ToString(value) : defaultValue;
		}

		/// <summary>
		/// Names each type code for column custom info and parameter metadata. Unknown codes give
		/// an empty string.
		/// </summary>
		public static string GetSqlTypeName(int dataType)
		{
			switch (dataType)
			{
				case 1:
					return "binary";
				case 3:
					return "boolean";
				case 5:
					return "date";
				case 6:
					return "datetime";
				case 7:
					return "decimal";
				case 8:
					return "double";
				case 2:
					return "tinyint";
				case 10:
					return "smallint";
				case 11:
					return "integer";
				case 12:
					return "bigint";
				case 15:
					return "float";
				case 16:
					return "string";
				case 17:
					return "time";
				case 13:
					return "object";
				case 9:
					return "UUID";
				default:
					return "";
			}
		}

		/// <summary>
		/// Converts to universal time first only when toUniversal is set.
		/// </summary>
		protected internal static DateTime GetDateTimeValue(FlexibleDateTime value, bool toUniversal)
		{
			if (toUniversal)
			{
				return value.ToUniversal().GetDateTime();
			}
			return value.GetDateTime();
		}

		/// <summary>
		/// With asUtc, only the Kind is changed to Utc and the ticks are kept, so a reader value of
		/// 10:00 stays 10:00, now labelled UTC. Values that are not DateTime pass through
		/// unchanged.
		/// </summary>
		protected internal static object ReadDateTimeValue(IDataReader reader, int index, bool asUtc)
		{
			if (asUtc)
			{
				object value = reader.GetValue(index);
				if (value is DateTime)
				{
					return new DateTime(((DateTime)value).Ticks, DateTimeKind.Utc);
				}
				return value;
			}
			return reader.GetValue(index);
		}

		/// <summary>
		/// Returns null for an index past the statement's columns. Otherwise resolves the column's
		/// table name, or null when the column has no table, through the statement.
		/// </summary>
		protected internal static SqlTable GetResolvedTable(SqlStatement statement, int index)
		{
			if (statement == null || index >= statement.GetColumns().Size())
			{
				return null;
			}
			SqlColumn column = statement.GetColumns().Get(index);
			return statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetName());
		}

		/// <summary>
		/// Returns the first failing check as an exception instead of throwing it, so TransferData
		/// can fall back or throw. With mode flag 2, the transfer mode picks the check: 2 needs
		/// upsert, 3 insert, 4 create, alter, drop and insert, and any other mode create, drop and
		/// merge. Flag 4 needs delete. When Step is non-zero, the backup managers need alter and
		/// drop, or create, drop and insert.
		/// </summary>
		protected internal Exception ValidateTransferMode(int mode, ParseOptions options)
		{
			if (options.HasModeFlag(2))
			{
				switch (mode)
				{
					case 2:
						if (!SupportsDml(8))
						{
							return new Exception("The 'UPSERT' transfer mode cannot proceed as it requires upsert capabilities.");
						}
						break;
					case 3:
						if (!SupportsDml(1))
						{
							return new Exception("The 'INSERT' transfer mode cannot proceed as it requires insert capabilities.");
						}
						break;
					case 4:
						if (!(SupportsDdl(7) && SupportsDml(1)))
						{
							return new Exception("The 'TEMP TABLE INSERT' transfer mode cannot proceed as it requires create, drop, rename and insert capabilities.");
						}
						break;
					default:
						if (!(SupportsDdl(5) && SupportsDml(16)))
						{
							return new Exception("The 'TEMP TABLE MERGE' transfer mode cannot proceed as it requires create, drop and merge capabilities.");
						}
						break;
				}
			}

			if (options.HasModeFlag(4))
			{
				if (!SupportsDml(4))
				{
					return new Exception("The 'GET DELETE' transfer mode cannot proceed as it requires delete capabilities.");
				}
			}

			if (options.Step != 0)
			{
				if (options.HasModeFlag(1) && options.HasOptionFlag(1))
				{
					if (!SupportsDdl(6))
					{
						return new Exception("The 'RENAME BACKUP MANAGER' cannot proceed as it requires drop table and rename table capabilities.");
					}
				}
				if (options.HasModeFlag(2) && options.HasStateFlag(1))
				{
					if (!(SupportsDdl(5) && SupportsDml(1)))
					{
						return new Exception("The 'ROWS BACKUP MANAGER' cannot proceed as it requires create table, drop table and insert-select capabilities.");
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Converts metadata parameter types into QueryParameter directions: 1 becomes 0, 2 becomes
		/// 2, and 4 and 5 become 1, which AddParameter turns into Output or ReturnValue. Any other
		/// type becomes 0.
		/// </summary>
		private static int ToQueryParameterDirection(int paramType)
		{
			if (paramType == 1)
			{
				return 0;
			}
			else if (paramType == 2)
			{
				return 2;
			}
			else if (paramType == 4 || paramType == 5)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// The codes BuildTypeSpecifier treats as numeric. The bool code 3 and the date and time
		/// codes are not in the list.
		/// </summary>
		private static bool IsNumericTypeCode(int typeCode)
		{
			return typeCode == 11 || typeCode == 12 || typeCode == 10 || typeCode == 15 || typeCode == 8 || typeCode == 7 || typeCode == 2;
		}

		/// <summary>
		/// Returns null when there are no parameters. The procedure name comes from the command
		/// text for type-4 commands, otherwise from a parsed EXEC or call statement. If no name is
		/// found, the result is an array of nulls sized to the parameter count, so AddSpParameter
		/// keeps the caller's names and sizes.
		/// </summary>
		private SpParameterInfo[] ResolveSpParameterInfos(SQLQuery queryData, QueryParameterCollection queryParams)
		{
			if (queryParams == null || queryParams.Size() <= 0)
			{
				return null;
			}

			string catalog = null;
			string schema = null;
			string procedure = null;
			SqlParser parser = queryData.GetQuery();
			if (queryData.GetCommandType() == 4)
			{
				string[] names = TokenSkipper.Q(new SqlTokenizer(parser.GetOriginal()));
				catalog = names.Length >= 3 ? names[0] : null;
				schema = names.Length >= 3 ? names[1] : names.Length == 2 ? names[0] : null;
				procedure = names.Length >= 3 ? names[2] : names[names.Length - 1];
			}
			else if (queryData.GetQuery().GetExec() != null)
			{
				SqlTable table = parser.GetExec().GetTable();
				catalog = table.GetCatalog();
				schema = table.GetSchema();
				procedure = table.GetName();
			}
			else if (parser.GetCallable() != null)
			{
				SqlTable table = parser.GetCallable().GetTable();
				catalog = table.GetCatalog();
				schema = table.GetSchema();
				procedure = table.GetName();
			}

			if (procedure != null)
			{
				return GetProcedureParameters(catalog, schema, procedure);
			}
			return new SpParameterInfo[queryParams.Size()];
		}

		/// <summary>
		/// Copies all properties of the ConnectionBase with lower-cased names and has the subclass
		/// build a connection string from them. It then exposes a small renamed set, such as
		/// convertdatetimetogmt as storegmtdatetime and cachecommandtimeout as commandtimeout,
		/// wrapped around the current DataConnection.
		/// </summary>
		private IDataConnection CreateCacheConnection(ConnectionBase connection)
		{
			TypedHashtable<string, string> properties = new TypedHashtable<string, string>();
			ItemList<string> names = connection.ListConnectionPropertyNames();
			using (SourceEnumerator<string> enumerator = names.GetTypedEnumerator())
			{
				while (enumerator.MoveNext())
				{
					string name = enumerator.Current;
					string value = connection.GetConnectionProperty(name);
					properties.SetItem(Utilities.ToLowerInvariantCulture(name), value);
				}
			}

			string connectionString = BuildConnectionString(properties);
			PropertyMap cacheProperties = new PropertyMap();
			SetOrRemoveProperty(cacheProperties, "storegmtdatetime", connection.GetConnectionProperty("convertdatetimetogmt"));
			SetOrRemoveProperty(cacheProperties, "datetimestringformat", connection.GetConnectionProperty("DateTimeStringFormat"));
			SetOrRemoveProperty(cacheProperties, "booleanasbit", connection.GetConnectionProperty("BooleanAsBit"));
			SetOrRemoveProperty(cacheProperties, "querypassthrough", connection.GetConnectionProperty("QueryPassthrough"));
			SetOrRemoveProperty(cacheProperties, "ignoretypeerrors", connection.GetConnectionProperty("ignoretypeerrors"));
			SetOrRemoveProperty(cacheProperties, "connectionstring", connectionString);
			SetOrRemoveProperty(cacheProperties, "commandtimeout", connection.GetConnectionProperty("cachecommandtimeout"));
			return new ConnectionPropertyWrapper(cacheProperties, DataConnection);
		}

		/// <summary>
		/// Keys are lower-cased. A null value removes any existing entry instead of storing null.
		/// </summary>
		private static void SetOrRemoveProperty(PropertyMap properties, string key, string value)
		{
			string name = key.ToLower();
			if (value == null)
			{
				if (properties.ContainsKey(name))
				{
					properties.Remove(name);
				}
			}
			else
			{
				properties.ReplaceValue(name, value);
			}
		}

		/// <summary>
		/// Returns null when the target has no event with that name. Otherwise, through reflection
		/// on non-public Delegate and MulticastDelegate members, it builds a delegate of the
		/// event's handler type bound to handlerTarget and the named non-public instance method of
		/// this class, then attaches it. The returned pair lets UnbindEvent remove that same
		/// delegate.
		/// </summary>
		private EventBinding BindEvent(object target, string eventName, object handlerTarget, string methodName)
		{
			EventBinding binding = new EventBinding();
			binding.Event = target.GetType().GetEvent(eventName);
			if (binding.Event == null)
			{
				return null;
			}

			Type handlerType = target.GetType().Assembly.GetType(binding.Event.EventHandlerType.FullName);
			MethodInfo handlerMethod = typeof(DataAccessBase3).GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);
			MethodInfo createDelegate = typeof(Delegate).GetMethod("CreateDelegateNoSecurityCheck",
				BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, CallingConventions.Any,
				new Type[] { typeof(Type), typeof(object), typeof(RuntimeMethodHandle) }, null);
			binding.Handler = (MulticastDelegate)createDelegate.Invoke(null, new object[] { handlerType, handlerTarget, handlerMethod.MethodHandle });
			MethodInfo storeDynamicMethod = typeof(MulticastDelegate).GetMethod("StoreDynamicMethod", BindingFlags.Instance | BindingFlags.NonPublic);
			storeDynamicMethod.Invoke(binding.Handler, new object[] { handlerMethod });
			binding.Event.AddEventHandler(target, binding.Handler);
			return binding;
		}

		/// <summary>
		/// A null binding, from a bind that found no event, is ignored.
		/// </summary>
		private void UnbindEvent(object target, EventBinding binding)
		{
			if (binding != null)
			{
				binding.Event.RemoveEventHandler(target, binding.Handler);
			}
		}

		/// <summary>
		/// Collects parameter rows for one insert statement in a DataTable and sends them through
		/// an adapter InsertCommand with DbDataAdapter.Update. The first AddBatch fixes the SQL and
		/// the column set; later calls must repeat the same original text, ignoring case, and use
		/// only those parameter names. ClearBatch resets all of this state.
		/// </summary>
		internal sealed class BatchOperationManager : IBatchOperationMgr
		{
			private DataAccessBase3 owner;
			private ILogger logger;
			private int[] affectedRows;
			private int batchCount;
			private DataTable batchTable;
			private string batchQuery;
			private DbDataAdapter adapter;

			public BatchOperationManager(DataAccessBase3 owner, ILogger logger)
			{
				this.owner = owner;
				this.logger = logger;
			}

			public void AddBatch(SqlParser sqlParser)
			{
				AddBatch(sqlParser, null);
			}

			public void AddBatch(SqlParser sqlParser, QueryParameterCollection queryParams)
			{
				if (logger != null)
				{
					logger.Log(InfoLogLevel, "[RealDB Batch Manager]", Utilities.FormatWithArgs("Add batch. SQL: {0}", new string[] { sqlParser.GetOriginal() }));
				}

				// Only the first call builds the SQL and the adapter; later calls are compared
				// with the stored original text.
				if (batchTable == null)
				{
					batchQuery = sqlParser.GetOriginal();
					string sql = owner.BuildSqlText(sqlParser.GetStatement());
					PrepareAdapter(sql, queryParams);
				}
				else if (!Utilities.EqualsIgnoreCase(batchQuery, sqlParser.GetOriginal()))
				{
					if (logger != null)
					{
						logger.Log(ErrorLogLevel, "[RealDB Batch Manager]", Utilities.FormatWithArgs("The query string is different in the batch. Current:{0}, Previous:{1}", new string[] { sqlParser.GetOriginal(), batchQuery }));
					}
					throw new Exception(Utilities.FormatWithArgs("The query string is different in the batch. Current:{0}, Previous:{1}", new string[] { sqlParser.GetOriginal(), batchQuery }));
				}

				DataRow row = batchTable.NewRow();
				// A parameter name without a matching column throws. Columns not given in this
				// call stay DBNull in the new row, and values pass through the owner's
				// ConvertParameterValue with mode 0.
				foreach (QueryParameter param in queryParams)
				{
					if (!batchTable.Columns.Contains(param.GetName()))
					{
						if (logger != null)
						{
							logger.Log(ErrorLogLevel, "[RealDB Batch Manager]", Utilities.FormatWithArgs("The parameter name \"{0}\" is different with previous parameters", new string[] { param.GetName() }));
						}
						throw new Exception(Utilities.FormatWithArgs("The parameter name \"{0}\" is different with previous parameters", new string[] { param.GetName() }));
					}
					row[param.GetName()] = owner.ConvertParameterValue(param.GetOriginalValue(), param.GetDataType(), 0);
				}
				batchTable.Rows.Add(row);
				// Counts rows added since the last ClearBatch.
				batchCount++;
			}

			/// <summary>
			/// Disposal errors are ignored, so clearing always completes and resets every field.
			/// </summary>
			public void ClearBatch()
			{
				if (logger != null)
				{
					logger.Log(InfoLogLevel, "[RealDB Batch Manager]", "Clearing the batch.");
				}
				try
				{
					if (adapter != null)
					{
						adapter.Dispose();
					}
				}
				catch (Exception)
				{
				}
				try
				{
					if (batchTable != null)
					{
						batchTable.Dispose();
					}
				}
				catch (Exception)
				{
				}
				batchTable = null;
				adapter = null;
				batchQuery = null;
				affectedRows = null;
				batchCount = 0;
			}

			public int[] ExecuteBatch()
			{
				if (logger != null)
				{
					logger.Log(InfoLogLevel, "[RealDB Batch Manager]", "Starting to executing batch.");
				}

				int succeeded = 0;
				int[] results;
				Exception error = null;
				if (batchTable == null)
				{
					results = new int[0];
				}
				else
				{
					results = new int[batchTable.Rows.Count];
					try
					{
						// Update runs the insert command for each pending row. An exception is
						// kept rather than thrown here, so the per-row tally below still runs.
						adapter.Update(batchTable);
					}
					catch (Exception e)
					{
						if (logger != null)
						{
							logger.Log(ErrorLogLevel, "[RealDB Batch Manager]", Utilities.FormatWithArgs("Executing batch is failed. Error: {0}", new string[] { Utilities.GetExceptionMessage(e) }));
						}
						error = e;
					}
					for (int i = 0; i < batchTable.Rows.Count; i++)
					{
						DataRow row = batchTable.Rows[i];
						// Rows that Update never sent keep the Added state and count as 0.
						if (row.HasErrors || row.RowState == DataRowState.Added)
						{
							results[i] = 0;
						}
						else
						{
							results[i] = 1;
							succeeded++;
						}
					}
				}

				// Results are stored before any rethrow, so GetBatchAffectedRows can report
				// per-row outcomes after a failed batch. An empty batch returns an empty array.
				affectedRows = results;
				if (error != null)
				{
					throw error;
				}

				if (logger != null)
				{
					logger.Log(InfoLogLevel, "[RealDB Batch Manager]", Utilities.FormatWithArgs("Executing batch is finished. Effected Rows: {0}", new string[] { succeeded.ToString() }));
				}
				return affectedRows;
			}

			/// <summary>
			/// Returns 0 for an index out of range or when no batch has been executed.
			/// </summary>
			public int GetBatchAffectedRows(int index)
			{
				if (affectedRows == null)
				{
					return 0;
				}
				if (index < 0 || index >= affectedRows.Length)
				{
					return 0;
				}
				return affectedRows[index];
			}

			/// <summary>
			/// Reads the row error recorded by the adapter. An index outside the table throws from
			/// the Rows indexer.
			/// </summary>
			public Exception GetBatchError(int index)
			{
				if (batchTable == null || !batchTable.Rows[index].HasErrors)
				{
					return null;
				}
				return new Exception(batchTable.Rows[index].RowError);
			}

			public int GetBatchCount()
			{
				return batchCount;
			}

			/// <summary>
			/// The insert command joins the owner's current transaction and writes nothing back to
			/// rows. Each parameter gets a provider-style name from SqlValueExpression with the
			/// owner's rebuild options, and a source column of the same name, so row values flow
			/// into the command by column.
			/// </summary>
			private void PrepareAdapter(string sql, QueryParameterCollection queryParams)
			{
				batchTable = new DataTable();
				adapter = owner.CreateDataAdapter();
				if (queryParams == null || queryParams.Size() == 0)
				{
					if (logger != null)
					{
						logger.Log(ErrorLogLevel, "[RealDB Batch Manager]", "The parameters is null or empty");
					}
					throw new Exception("The parameters is null or empty");
				}

				RebuildOptions options = owner.CreateRebuildOptions();
				adapter.InsertCommand = owner.GetConnection().CreateCommand();
				adapter.InsertCommand.CommandText = sql;
				adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
				if (owner.transaction != null)
				{
					adapter.InsertCommand.Transaction = owner.transaction;
				}

				foreach (QueryParameter param in queryParams)
				{
					string name = param.GetName();
					DbParameter parameter = adapter.InsertCommand.CreateParameter();
					parameter.ParameterName = new SqlValueExpression("@" + name).GetValueAsNamedParameter(options);
					parameter.SourceColumn = name;
					adapter.InsertCommand.Parameters.Add(parameter);
					batchTable.Columns.Add(new DataColumn(name, typeof(object)));
				}
			}
		}

		/// <summary>
		/// Pairs the event with the exact delegate attached to it, which RemoveEventHandler needs.
		/// </summary>
		public sealed class EventBinding
		{
			public EventInfo Event;
			public MulticastDelegate Handler;
		}

		/// <summary>
		/// Holds the parts of a dotted name together with its alias and original text.
		/// </summary>
		public sealed class QualifiedName
		{
			public string Catalog;
			public string Schema;
			public string Name;
			public string Alias;
			public string Original;

			public QualifiedName(string catalog, string schema, string name, string alias, string original)
			{
				Catalog = catalog;
				Schema = schema;
				Name = name;
				Alias = alias;
				Original = original;
			}
		}
	}
}
