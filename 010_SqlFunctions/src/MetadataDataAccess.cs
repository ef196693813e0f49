/*
 * Exposes tables, columns, procedures and procedure parameters described by .rsd (table) and
 * .mirorel (procedure) script files, and chains to an optional NextAccess layer. Transaction and
 * connection calls are forwarded to that layer, or ignored when there is none. The metadata
 * methods gather script names through ListScriptFiles, resolve each one through
 * GetMetadataBuilder, and turn its rows or info into metadata objects. They then merge in the next
 * layer's results, usually dropping entries whose lower-cased key already came from a script.
 * ExecuteQuery finds a query's script through GetScriptInfo, which caches it in the query's
 * settings under "@scriptinfo". It then either builds a result set through the base class or hands
 * the query to NextAccess.
 */
using System;
using System.Data;
using System.Xml.Schema;
using System.IO;

using EvdeFen.Sql;

namespace SqlFunctions {
	// This class provides a data access interface for
	// data sources that store their structure in MIROREL/RSD files
	internal class MetadataDataAccess : DataAccessBase3, IRelationalDataAccess, IQueryEvaluation {

		/// <summary>
		/// Shared by all instances and filled lazily by EnsureReservedInfoKeys. IsReservedInfoKey
		/// reads it without a null check, so that method must run first.
		/// </summary>
		private static string[] reservedInfoKeys;

		/// <summary>
		/// The connection is cast to IDataSession for the base class, so a connection that does not
		/// implement that interface fails here with an InvalidCastException.
		/// </summary>
		public MetadataDataAccess(IDataConnection connection, IDataAccess next)
			: base((IDataSession)connection, next) {
		}

		public override bool GetAutoCommit() {
			// With no next layer, auto-commit is reported as on, and SetAutoCommit has nothing to
			// store it in.
			return NextAccess != null ? NextAccess.GetAutoCommit() : true;
		}

		public override void SetAutoCommit(bool autoCommit) {
			if (NextAccess != null) {
				NextAccess.SetAutoCommit(autoCommit);
			}
		}

		/// <summary>
		/// This layer keeps no transaction state of its own; begin, commit and rollback only take
		/// effect when a next layer exists.
		/// </summary>
		public override void BeginTransaction() {
			if (NextAccess != null) {
				NextAccess.BeginTransaction();
			}
		}

		public override void CommitTransaction() {
			if (NextAccess != null) {
				NextAccess.CommitTransaction();
			}
		}

		public override void RollbackTransaction() {
			if (NextAccess != null) {
				NextAccess.RollbackTransaction();
			}
		}

		public override int GetIsolationLevel() {
			if (NextAccess != null) {
				return NextAccess.GetIsolationLevel();
			}
			// With no next layer, -1 is returned instead of a level.
			return -1;
		}

		public override void SetIsolationLevel(int level) {
			if (NextAccess != null) {
				NextAccess.SetIsolationLevel(level);
			}
		}

		/// <summary>
		/// Nothing to clear at this layer: the cached script info lives in each query's settings,
		/// and the static key table is shared.
		/// </summary>
		public override void Reset() {
		}

		public override CatalogInfo[] GetCatalogs() {
			if (NextAccess != null) {
				return NextAccess.GetCatalogs();
			} else {
				// Catalogs come only from the next layer, so a standalone script source cannot
				// list them; the error reports "Catalog" as the invalid object.
				throw ErrorFactory.o(
					"ConnectionException",
					"Invalid object name '{0}'.",
					new object[] {
						"Catalog"
					});
			}
		}

		public override SchemaInfo[] GetSchemas(string catalog) {
			if (NextAccess != null) {
				return NextAccess.GetSchemas(catalog);
			} else {
				throw ErrorFactory.o(
					"ConnectionException",
					"Invalid object name '{0}'.",
					new object[] {
						"Schema"
					});
			}
		}

		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes) {
			// When Connection.J().e() is true and a next layer exists, that layer answers alone.
			// Otherwise ListTables builds tables from the scripts and merges in the next layer's
			// tables.
			return Connection.J().e() && NextAccess != null ? NextAccess.GetTables(catalog, schema, table, tableTypes) : ListTables(catalog, schema, table, tableTypes);
		}

		/// <summary>
		/// A named table is answered from "&lt;table&gt;.rsd" alone when that script matches,
		/// skipping the next layer. A null table scans every .rsd script, but only when enabled,
		/// and merges the results with the next layer's columns.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			if (Connection.J().e() && NextAccess != null) {
				return NextAccess.GetColumns(catalog, schema, table);
			}
			string generateSchemaFiles = Connection.GetConnectionProperty("GenerateSchemaFiles");
			// A true "_ignore_generateschemafiles" property forces the mode to "Never", whatever
			// GenerateSchemaFiles says.
			bool ignoreGenerate = Connection.GetBoolProperty("_ignore_generateschemafiles", false);
			if (StringUtil.Xh(generateSchemaFiles) || ignoreGenerate) {
				generateSchemaFiles = "Never";
			}
			bool generating = false;
			// Any mode other than "Never" brackets the reading with GenerateSchemaFilesOption.b()
			// here and .F() in the finally block. That keeps the pair balanced even when reading
			// throws or returns early at the named-table path.
			if (!StringUtil.st("Never", generateSchemaFiles)) {
				generating = true;
				DataAccessBase3.GenerateSchemaFilesOption.b();
			}
			string scriptCatalog = null;
			string scriptSchema = null;
			RecordList<ColumnInfo> columns = null;
			TypedHashtable<string, ColumnInfo> columnKeys = null;
			try {
				if (table == null) {
					// The full scan is costly, so it runs only when StringUtil.sQ finds "Columns"
					// in the QueryFullMetadata option, returning more than -1. Otherwise columns
					// stays null and only the next layer answers.
					if (StringUtil.sQ((string[])Connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1) {
						columns = new RecordList<ColumnInfo>();
						RecordList<IValueNode> scripts = this.ListScriptFiles();
						MetadataResolver resolver = GetMetadataBuilder();
						foreach (IValueNode script in scripts) {
							string fileName = script.GetValue("mirorel:filename");
							// Only table scripts give columns; .mirorel procedure scripts are
							// handled by the procedure methods.
							if (!StringUtil.z(fileName, ".rsd", true)) {
								continue;
							}
							ObjectLocation location = resolver.FindObject(fileName);
							if (location != null) {
								RecordList<IValueNode> rows = resolver.ReadObjectRows(location);
								if (rows != null && rows.CountItems() > 0) {
									// The first row carries the script-level values; scripts it
									// marks as other:isinternal are left out of the listing.
									if (StringUtil.su(rows.GetAt(0).GetValue("other:isinternal"), false)) {
										continue;
									}
									scriptCatalog = rows.GetAt(0).GetValue("other:catalog");
									scriptSchema = rows.GetAt(0).GetValue("other:schema");
									string scriptName = rows.GetAt(0).GetValue("info:name");
									// Each filter applies only when both the argument and the
									// script's own value pass the StringUtil.Xh check; a
									// StringUtil.sx mismatch on catalog or on schema then drops
									// the script.
									if ((!StringUtil.Xh(catalog) && !StringUtil.Xh(scriptCatalog) && !StringUtil.sx(catalog, scriptCatalog)) || (!StringUtil.Xh(schema) && !StringUtil.Xh(scriptSchema) && !StringUtil.sx(schema, scriptSchema))) {
										continue;
									}
									// Columns from every matching script accumulate in one list,
									// with ordinals restarting at 0 for each script.
									this.ParseColumns(scriptCatalog, scriptSchema, scriptName, rows, columns);
									if (columns.CountItems() > 0) {
										// The key map is rebuilt over the whole list after each
										// contributing script, so after the loop it covers all
										// script columns; later duplicates replace earlier ones in
										// the map.
										columnKeys = new TypedHashtable<string, ColumnInfo>();
										foreach (ColumnInfo column in columns) {
											columnKeys.Put(GetColumnKey(column), column);
										}
									}
								}
							}
						}
					}
				} else {
					SqlTextBuilder scriptFile = new SqlTextBuilder();
					// For example, table "Orders" is looked up as "Orders.rsd".
					scriptFile.Ym(table).Ym(".").Ym("rsd");
					MetadataResolver resolver = GetMetadataBuilder();
					ObjectLocation location = resolver.FindObject(scriptFile.ToString());
					if (location != null) {
						RecordList<IValueNode> tableRows = resolver.ReadObjectRows(location);
						if (tableRows != null && tableRows.CountItems() > 0) {
							if (!StringUtil.su(tableRows.GetAt(0).GetValue("other:isinternal"), false)) {
								scriptCatalog = tableRows.GetAt(0).GetValue("other:catalog");
								scriptSchema = tableRows.GetAt(0).GetValue("other:schema");
								if (!((!StringUtil.Xh(catalog) && !StringUtil.Xh(scriptCatalog) && !StringUtil.sx(catalog, scriptCatalog)) || (!StringUtil.Xh(schema) && !StringUtil.Xh(scriptSchema) && !StringUtil.sx(schema, scriptSchema)))) {
									RecordList<ColumnInfo> tableColumns = new RecordList<ColumnInfo>();
									// The caller's table argument names the columns here, not the
									// script's info:name.
									this.ParseColumns(scriptCatalog, scriptSchema, table, tableRows, tableColumns);
									// Returning here skips the next layer entirely; the finally
									// block still closes the generate bracket.
									return tableColumns.ToArray();
								}
							}
						}
					}
				}
			} finally {
				if (generating) {
					DataAccessBase3.GenerateSchemaFilesOption.F();
				}
			}
			// Reached after a full scan, after a skipped scan, or when the named table had no
			// usable script; in the last case the next layer's answer is returned as is.
			ColumnInfo[] nextColumns = null;
			if (NextAccess != null) {
				nextColumns =
					NextAccess.GetColumns(catalog, schema, table);
			}
			if (columns != null && columns.CountItems() > 0) {
				if (nextColumns != null && nextColumns.Length > 0) {
					// Script columns win: a next-layer column whose lower-cased key is already
					// present is dropped. For example, "Sales.dbo.Orders.ID" from the next layer
					// is dropped when the scripts gave "sales.dbo.orders.id".
					foreach (ColumnInfo nextColumn in nextColumns) {
						if (columnKeys != null) {
							if (!columnKeys.ContainsKey(GetColumnKey(nextColumn))) {
								columns.Add(nextColumn);
							}
						} else {
							columns.Add(nextColumn);
						}
					}
				}
				return columns.ToArray();
			}
			// The result is never null: an empty array stands in when nothing was found.
			return nextColumns == null ? new ColumnInfo[] { } : nextColumns;
		}

		public override ForeignKeyInfo[] GetForeignKeys(
			string catalog,
			string schema,
			string table,
			int kind) {
			// Unlike GetIndexes, this returns null rather than an empty array when there is no
			// next layer, so callers must handle null.
			return NextAccess != null ? NextAccess.GetForeignKeys(catalog, schema, table, kind) : null;
		}

		public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
			return NextAccess != null ? NextAccess.GetIndexes(catalog, schema, table) : new IndexInfo[] { };
		}

		/// <summary>
		/// Each .mirorel script with info becomes one "PROCEDURE" entry per schema from
		/// GetSchemaInfos. The next layer's procedures are then appended.
		/// </summary>
		public override SpInfo[] GetProcedures(
			string catalog,
			string schema,
			string procedure)
		{
			RecordList<SpInfo> procedures;
			SpInfoList list = new SpInfoList();
			// Computed once for the whole loop; if no schema passes the catalog and schema
			// filters, no script entries are produced at all.
			SchemaInfo[] schemas = GetSchemaInfos(catalog, schema);
			RecordList<IValueNode> scripts = this.ListScriptFiles();
			MetadataResolver resolver = GetMetadataBuilder();

			foreach (IValueNode script in scripts) {
				string fileName = script.GetValue("mirorel:filename");
				if (!StringUtil.z(fileName, ".mirorel", true)) {
					continue;
				}
				ObjectLocation location = resolver.FindObject(fileName);
				if (location == null)
					continue;
				ScriptRunner runner = resolver.CreateObjectRequest(location);
				ColumnInfo2 info = runner.scriptRoot.GetInfo();
				// A script whose root gives no info cannot be named or described, so it is left
				// out.
				if (info == null) {
					continue;
				}
				// Names from the built-in metadata source lose their spaces. Other sources use the
				// file name without its extension, so "Orders.mirorel" becomes "Orders".
				string procedureName =
					(MetadataResolver.MetadataFlag == location.Source) ? info.m.Replace(" ", "") :
						this.GetFileTitle(fileName);
				bool hidden = IsHidden(info);
				RecordList<string> extraInfo = new RecordList<string>();
				DataAccessBase3.AddTypePair(extraInfo, "Properties", info.bvv);
				bool matches = true;
				// The procedure filter is checked through StringUtil.sx against the derived name,
				// not the file name, so "Orders.mirorel" matches "Orders".
				if (procedure != null && !StringUtil.sx(procedure, procedureName)) {
					matches = false;
				}
				string description = StringUtil.Xh(info.R) ? null : info.R;
				foreach (SchemaInfo schemaInfo in schemas) {
					string catalogName = schemaInfo.GetCatalogName();
					string schemaName = schemaInfo.GetSchemaName();

					if (matches) {
						list.b(new SpInfo(catalogName, schemaName, procedureName, "PROCEDURE", hidden,
							description, null));
					}
				}
			}
			// The script entries go through list.I() and then list.K() before the next layer's
			// entries are added, so the appended entries take no part in those calls.
			list.I();
			procedures = list.K();

			if (NextAccess != null) {
				// The next layer's procedures are appended without a key check, unlike tables and
				// columns.
				SpInfo[] nextProcedures = NextAccess.GetProcedures(catalog, schema, procedure);
				if (nextProcedures != null) {
					foreach (SpInfo nextProcedure in nextProcedures) {
						procedures.Add(nextProcedure);
					}
				}
			}
			return procedures.ToTypedArray(typeof(SpInfo));
		}

		/// <summary>
		/// Parameters come from one of three routes. A reserved system procedure is read only from
		/// the built-in metadata source. A null procedure triggers a full scan of all scripts. A
		/// named procedure is looked up in "&lt;procedure&gt;.mirorel". In every case, anything not
		/// answered early is merged with the next layer.
		/// </summary>
		public override SpParameterInfo[] GetProcedureParameters(
			string catalog,
			string schema,
			string procedure) {
			RecordList<IValueNode> rows = null;
			RecordList<SpParameterInfo> parameters = new RecordList<SpParameterInfo>();
			MetadataResolver resolver = GetMetadataBuilder();
			if (SqlSchemaHelper.IsReservedSystemTable(procedure)) {
				SqlTextBuilder scriptFile = new SqlTextBuilder();
				scriptFile.Ym(procedure).Ym(".").Ym("mirorel");

				// ResolveObject is pinned to MetadataResolver.MetadataFlag, so a reserved name
				// cannot be answered by a user script; IsScriptFile also keeps such names out of
				// listings.
				ObjectLocation location = resolver.ResolveObject(scriptFile.ToString(), MetadataResolver.MetadataFlag);
				if (location != null) {
					rows = resolver.ReadObjectRows(location);
					if (rows != null) {
						ParseParameters(catalog, schema, procedure, rows, parameters);
						return parameters.ToTypedArray(typeof(SpParameterInfo));
					}
				}
			}

			if (procedure == null) {
				// Scanning every procedure script is enabled only when "SPParameters" appears in
				// the QueryFullMetadata option.
				if (StringUtil.sQ((string[])Connection.GetDbOption(DbOptions.QueryFullMetadata), "SPParameters") > -1) {
					RecordList<IValueNode> scripts = this.ListScriptFiles();

					foreach (IValueNode script in scripts) {
						string fileName = script.GetValue("mirorel:filename");
						if (!StringUtil.z(fileName, ".mirorel", true)) {
							continue;
						}
						ObjectLocation location = resolver.FindObject(fileName);
						if (location != null) {
							ScriptRunner runner = resolver.CreateObjectRequest(location);
							ColumnInfo2 info = runner.scriptRoot.GetInfo();
							// With no info, the name starts as ""; scripts from other sources
							// still get their file title, while built-in scripts keep "".
							string procedureName = info != null ? info.m : "";

							procedureName = (MetadataResolver.MetadataFlag == location.Source) ? procedureName.Replace(" ", "") :
								this.GetFileTitle(fileName);
							// Hidden procedures contribute no parameters, matching their hidden
							// flag in GetProcedures.
							if (info != null && IsHidden(info)) {
								continue;
							}
							rows = resolver.ReadObjectRows(location);
							SchemaInfo[] schemas = GetSchemaInfos(catalog, schema);
							if (rows != null) {
								// Each parameter set is repeated for every schema, and ordinals
								// restart at 0 in each ParseParameters call.
								foreach (SchemaInfo schemaInfo in schemas) {
									string catalogName = schemaInfo.GetCatalogName();
									string schemaName = schemaInfo.GetSchemaName();
									ParseParameters(catalogName, schemaName, procedureName, rows, parameters);
								}
							}
						}
					}
				}
			} else {
				SqlTextBuilder scriptFile = new SqlTextBuilder();
				scriptFile.Ym(procedure).Ym(".").Ym("mirorel");
				ObjectLocation location = resolver.FindObject(scriptFile.ToString());
				if (location != null) {
					rows = resolver.ReadObjectRows(location);
					if (rows != null) {
						// The caller's catalog and schema are passed through; ParseParameters
						// substitutes the connection defaults where they are empty or unsupported.
						ParseParameters(catalog, schema, procedure, rows, parameters);
						return parameters.ToArray();
					}
				}
			}
			SpParameterInfo[] nextParameters = null;
			if (NextAccess != null) {
				// For a null procedure, the next layer is asked only under the same "SPParameters"
				// option that gates the script scan.
				if (procedure == null) {
					if (StringUtil.sQ((string[])Connection.GetDbOption(DbOptions.QueryFullMetadata), "SPParameters") > -1) {
						nextParameters = NextAccess.GetProcedureParameters(catalog, schema, procedure);
					}
				} else {
					nextParameters = NextAccess.GetProcedureParameters(catalog, schema, procedure);
				}
			}
			if (parameters != null && parameters.CountItems() > 0) {
				if (nextParameters != null && nextParameters.Length > 0) {
					foreach (SpParameterInfo nextParameter in nextParameters) {
						// Next-layer parameters are appended with no duplicate check.
						parameters.Add(nextParameter);
					}
				}
				return parameters.ToTypedArray(typeof(SpParameterInfo));
			}
			return nextParameters == null ? new SpParameterInfo[] { } : nextParameters;
		}

		/// <summary>
		/// A query that maps to a script is either run here through base.CreateResultSet or, for
		/// some table scripts, prepared and passed on. Everything else goes to the next layer, or
		/// yields null when there is none.
		/// </summary>
		public override IResultSet ExecuteQuery(
			IDataStatement statement,
			EvdeFen.Sql.QueryParameterCollection parameters,
			int flags) {
			SQLQuery query = statement.GetQuery();
			SqlParser parser = query.GetQuery();

			// Statement parameters are bound into the parser unless
			// ConnectionModeFlags.HasFlagTwo(flags) is true or the AllowUserVariables property is
			// on.
			if (!ConnectionModeFlags.HasFlagTwo(flags)) {
				if (!Connection.GetBoolProperty("AllowUserVariables", false)) {
					DataConnectionHelper.BindStatementParameters(parser, parameters, Connection.GetSourceDateTimeFormats());
				}
			}
			IValueNode script = GetScriptInfo(query);
			if (script != null) {
				// Write statements are checked against the script before anything runs, so a
				// "get"-only script rejects them here.
				EnsureUpdatable(parser, script);

				string scriptType = script.GetValue("info:scripttype");
				bool runScript = true;
				if (StringUtil.sx("rsd", scriptType)) {
					// An rsd script whose mirorel:methods value passes the StringUtil.Xh check is
					// not run here. Its set: values are copied into the query settings, and the
					// query then falls through to the next layer.
					if (StringUtil.Xh(script.GetValue("mirorel:methods"))) {
						try {
							TypedHashtable<string, object> settings = query.GetSettings();
							foreach (string key in script.GetValueArray("set:*")) {
								string settingName = key;

								// The setting name is the text after the first colon, so key
								// "set:timeout" is stored as "timeout".
								int separator = key.IndexOf(":");
								if (separator != -1) {
									settingName = StringUtil2.d(key, separator + 1);
								}

								object settingValue;
								int valueCount = script.GetValueCount(key);
								// A key with several values is stored as a string array; a single
								// value is stored as a string.
								if (valueCount > 1) {
									string[] values = new string[valueCount];
									for (int n = 0; n < valueCount; n++) {
										values[n] = script.GetIndexedValue(key, n);
									}
									settingValue = values;
								} else
									settingValue = script.GetValue(key);

								settings.Put(settingName, settingValue);
							}
						} catch (Exception) { }

						runScript = false;
					}
				}
				if (runScript) {
					ColumnCollection arguments;
					// A callable query that is not pass-through gets an empty argument collection.
					if (DataConnectionHelper.IsCallableQuery(Connection, query) &&
						!DataConnectionHelper.IsPassThroughQuery(query, Connection)) {
						arguments = new ColumnCollection();
					} else if (query.GetCommandType() != 4 &&
						!parser.IsStoredProcedure()) {
						SqlParameterBinder binder = null;
						// Both branches build the same binder; the only difference is that
						// SetCheckExtraInfo(true) is applied when RequiresInputArgs is false.
						if (Connection.GetBoolOption(DbOptions.RequiresInputArgs, false)) {
							binder = new SqlParameterBinder(Connection);
						} else {
							binder = new SqlParameterBinder(Connection);
							binder.SetCheckExtraInfo(true);
						}

						arguments = binder.BuildParameters(query, parameters);
					} else {
						arguments = this.BuildQueryParameters(query, parameters);
					}

					// The script name, such as "Orders.rsd" or "Orders.mirorel", tells the base
					// class which script produces the rows.
					return base.CreateResultSet(statement, query,
						parameters, flags, script.GetValue("info:scriptname"), arguments);
				}
			}
			IResultSet result;
			if (NextAccess != null) {
					result = NextAccess.ExecuteQuery(statement, parameters, flags);
			} else {
					// With no next layer and no script able to run, the caller receives null
					// rather than a result set.
					result = null;
			}
			return result;
		}

		public override void TestConnection() {
			if (NextAccess != null) {
				NextAccess.TestConnection();
			}
		}
		public override void Connect() {
			if (NextAccess != null) {
				NextAccess.Connect();
			}
		}
		public override void Disconnect() {
			if (NextAccess != null) {
				NextAccess.Disconnect();
			}
		}


		public IQueryEvaluationResult CanExecute(SQLQuery query) {
			// Looking up the script here also caches it on the query for a later ExecuteQuery.
			IValueNode script = GetScriptInfo(query);
			if (script != null) {
				// Pseudo-table scripts answer ResultInfo.None without consulting the connection's
				// own evaluation.
				if (StringUtil.su(script.GetValue("other:ispseudotable"), false)) {
					return new QueryEvaluationResult(ResultInfo.None);
				}
			}

			IQueryEvaluation evaluation = Connection.GetQueryEvaluation();
			return evaluation.CanExecute(query);
		}

		public IQueryEvaluationResult CanExecuteCUD(SQLQuery query) {
			// Create, update and delete evaluation always answers ResultInfo.None at this layer.
			IQueryEvaluationResult result = new QueryEvaluationResult(ResultInfo.None);

			return result;
		}

		public IResultSet GetRelationalCatalogs(string catalog) {
			// The is test is false for a null next layer too, so both cases return null.
			return NextAccess is IRelationalDataAccess ? ((IRelationalDataAccess)NextAccess).GetRelationalCatalogs(catalog) : null;
		}

		public IResultSet GetRelationalUsers(string catalog) {
			return NextAccess is IRelationalDataAccess ? ((IRelationalDataAccess)NextAccess).GetRelationalUsers(catalog) : null;
		}


		/// <summary>
		/// Returning null makes GetScriptInfo fall back to DataAccessBase3.ResolveTableName; a
		/// subclass can override this to supply its own table name.
		/// </summary>
		protected virtual string ResolveTableName(SqlTable table) {
			string name = null;
			return name;
		}

		private IValueNode GetScriptInfo(SQLQuery query) {
			IValueNode script = null;

			TypedHashtable<string, object> settings = query.GetSettings();
			// A cached script is returned without a new lookup. A failed lookup stores nothing, so
			// it is repeated on every call.
			if (settings != null &&
				settings.ContainsKey("@scriptinfo")) {
				script =	(IValueNode)settings.GetItem("@scriptinfo");
			} else {
				SqlParser parser = query.GetQuery();
				int commandType = query.GetCommandType();

				string resolvedName = null;
				if (parser.GetStatement() != null) {
					resolvedName = this.ResolveTableName(parser.GetStatement().GetTable());
				}
				string name = resolvedName == null ?
					DataAccessBase3.ResolveTableName(parser, commandType) : resolvedName;

				// Only command type 1 that is not a stored procedure maps to a table script
				// (.rsd). Everything else maps to a procedure script (.mirorel).
				bool isTable =
					commandType == 1 && !parser.IsStoredProcedure();
				// For example, name "Orders" with command type 1 becomes "Orders.rsd"; as a stored
				// procedure it becomes "Orders.mirorel".
				string scriptName = name + "." +
					(isTable ? "rsd" : "mirorel");

				MetadataResolver resolver = GetMetadataBuilder();
				ObjectLocation location = resolver.FindObject(scriptName);
				if (location != null) {
					if (isTable) {
						// Only table scripts are read into a full info node; procedure scripts get
						// an empty node. Their mirorel:methods value is therefore empty, so
						// EnsureUpdatable never rejects them.
						ScriptRunner runner = resolver.CreateObjectRequest(location);
						if (runner != null) {
							script = BuildScriptInfo(runner);
						}
					} else {
						script = OptionsFactory.Create();
					}
				}
				if (script != null) {
					// The name and type stored here are what ExecuteQuery reads back to choose
					// between running the script and passing it on.
					script.SetValue("info:scriptname", scriptName);
					script.SetValue("info:scripttype", isTable ? "rsd" : "mirorel");
					if (settings == null) {
						// The settings table is created on demand so the cache entry has somewhere
						// to live.
						settings = new TypedHashtable<string, object>();
						query.SetSettings(settings);
					}
					settings.Put("@scriptinfo", script);
				}
			}
			return script;
		}

		private void EnsureUpdatable(SqlParser parser, IValueNode script) {
			if (script != null &&
				(parser.GetInsert() != null ||
					parser.GetUpsert() != null ||
					parser.GetUpdate() != null ||
					parser.GetDelete() != null)) {
				string methods = script.GetValue("mirorel:methods");
				// The check applies only when StringUtil.sx matches "get" against the whole
				// methods value; a list such as "GET,POST" allows writes.
				if (StringUtil.sx("get", methods)) {
					throw ErrorFactory.o(
						"ExecutionException",
						"Views cannot be updated.",
						new object[0]);
				}
			}
		}

		/// <summary>
		/// Turns a script's rows into ColumnInfo entries appended to columns. OUTPUT, DATA and
		/// INPUT rows become columns, and a SUMMARY row sets the version that decides how data
		/// types are built.
		/// </summary>
		private void ParseColumns(string catalog, string schema, string table, RecordList<IValueNode> rows, RecordList<ColumnInfo> columns) {
			int ordinal = 0;
			// Stays at -1 until a SUMMARY row is seen, so columns before that row use
			// BuildDataType.
			int version = -1;
			bool normalizeSchema = Connection.GetBoolProperty("Normalizeschema", false);
			DataTypeMapper mapper = Connection.ua();
			for (int index = 0; index < rows.CountItems(); index++) {
				string isArray = "false";
				IValueNode row = rows.GetAt(index);
				bool isPseudoColumn = false;

				// Every row must carry info:type; a missing one throws on ToUpper.
				string type = row.GetValue("info:type").ToUpper();
				if (type.Equals("SUMMARY")) {
					// The version is always read from the first row, whichever row is the summary.
					version = StringUtil.sv(rows.GetAt(0).GetValue("other:version"), -1);
				} else if (type.Equals("OUTPUT") ||
						   type.Equals("DATA") ||
						  (type.Equals("INPUT") && (isPseudoColumn = true))) {
					string columnName = row.GetValue("info:name");
					if (!StringUtil2.J(columnName, "rows@next")) {
						// A trailing "#" marks an array: "tags#" becomes column "tags" with
						// IsArray "true".
						if (columnName.EndsWith("#")) {
							columnName = StringUtil2.U(columnName, 0, columnName.Length - 1);
							isArray = "true";
						}

						string declaredType = row.GetValue("info:datatype");
						if (StringUtil.Xh(declaredType)) {
							declaredType = "string";
						}

						string references = row.GetValue("info:references");
						bool hasReferences = !StringUtil.Xh(references);
						bool isKey = StringUtil.su(row.GetValue("info:iskey"), false);
						bool isReadOnly = StringUtil.su(row.GetValue("info:isreadonly"), false);
						// Without info:isnullable, a key column defaults to non-nullable and any
						// other column to nullable.
						bool isNullable = StringUtil.su(row.GetValue("info:isnullable"), !isKey);
						string description = row.GetValue("info:description");
						if (description == null || description.Length <= 0) {
							description = columnName;
						}

						string dataTypeName = this.FilterIgnoredTypes(declaredType);
						ResultDataType dataType;
						int typeCode = 0;
						int columnSize = 0;
						int precision = 0;
						int scale = 0;
						// When FilterIgnoredTypes returns null, the declared type is still used to
						// size the column. The column is then reported as "string" with type code
						// 16 and zero precision and scale.
						if (dataTypeName == null) {
							typeCode = SqlSchemaHelper.GetDataTypeCode(declaredType);
							try {
								// Scripts at version 20 or above go through ResolveDataType; older
								// or unversioned ones go through BuildDataType. Any failure in
								// either is rethrown as a LogException tagged
								// "DataTypeDescriptor".
								if (version >= 20) {
									dataType = mapper.ResolveDataType(typeCode, row.GetValue("info:columnsize"),
										row.GetValue("info:precision"), row.GetValue("info:scale"));
								} else {
									dataType = mapper.BuildDataType(typeCode, row.GetValue("info:columnsize"),
										row.GetValue("info:precision"), row.GetValue("info:scale"));
								}
							} catch (Exception ex) {
								throw new LogException("DataTypeDescriptor", StringUtil.qD(ex), ex);
							}
							columnSize = dataType.ColumnSize;
							precision = 0;
							scale = 0;
							dataTypeName = "string";
							typeCode = 16;
						} else {
							typeCode = SqlSchemaHelper.GetDataTypeCode(dataTypeName);
							try {
								if (version >= 20) {
									dataType = mapper.ResolveDataType(typeCode, row.GetValue("info:columnsize"),
										row.GetValue("info:precision"), row.GetValue("info:scale"));
								} else {
									dataType = mapper.BuildDataType(typeCode, row.GetValue("info:columnsize"),
										row.GetValue("info:precision"), row.GetValue("info:scale"));
								}
							} catch (Exception ex) {
								throw new LogException("DataTypeDescriptor", StringUtil.qD(ex), ex);
							}
							columnSize = dataType.ColumnSize;
							precision = dataType.Precision;
							scale = dataType.Scale;
						}

						// With Normalizeschema on, a column is dropped when info:normalized passes
						// the negated StringUtil.Xh check and StringUtil.su(value, true) returns
						// false. Ordinals stay contiguous because the counter only advances on
						// Add.
						if (normalizeSchema) {
							string normalized = row.GetValue("info:normalized");
							if (!StringUtil.Xh(normalized) &&
								!StringUtil.su(normalized, true)) {
								continue;
							}
						}

						// When Connection.qV() is true, column names are upper-cased after all the
						// checks, so the checks see the name as written.
						if (Connection.qV()) {
							columnName = columnName.ToUpper();
						}

						RecordList<string> extraInfo = new RecordList<string>();
						DataAccessBase3.AddTypePair(extraInfo, "IsArray", isArray);
						DataAccessBase3.AddTypePair(extraInfo, "info:type", type);
						if (isPseudoColumn) {
							DataAccessBase3.AddTypePair(extraInfo, "IsPseudoColumn", "true");
						}
						string other = row.GetValue("info:other");
						if (other != null) {
							DataAccessBase3.AddTypePair(extraInfo, "other", other);
						}
						string alias = row.GetValue("info:alias");
						if (alias != null) {
							DataAccessBase3.AddTypePair(extraInfo, "alias", alias);
						}
						string required = row.GetValue("info:required");
						if (required != null) {
							DataAccessBase3.AddTypePair(extraInfo, "required", required);
						}
						// The reserved keys must exist before the info:* loop below calls
						// IsReservedInfoKey.
						EnsureReservedInfoKeys();
						// Keys on the reserved list are skipped here because their values already
						// fill ColumnInfo fields. Keys not on the list, such as info:precision,
						// are also passed through as extra info.
						foreach (string infoKey in row.GetValueArray("info:*")) {
							if (IsReservedInfoKey(infoKey)) {
								continue;
							}
							int valueCount = row.GetValueCount(infoKey);
							string infoValue;
							if (valueCount > 1) {
								// Multiple values are joined with commas, so values "a" and "b"
								// become "a,b".
								SqlTextBuilder joined = new SqlTextBuilder();
								for (int n = 0; n < valueCount; n++) {
									if (joined.U() > 0) {
										joined.Ym(",");
									}
									joined.Ym(row.GetIndexedValue(infoKey, n));
								}
								infoValue = joined.ToString();
							} else {
								infoValue = row.GetValue(infoKey);
							}
							DataAccessBase3.AddTypePair(extraInfo, infoKey, infoValue);
						}

						foreach (string otherKey in row.GetValueArray("other:*")) {
							DataAccessBase3.AddTypePair(extraInfo, otherKey, row.GetValue(otherKey));
						}
						DataAccessBase3.AddTypePair(extraInfo, "SystemDataType", SchemaDefinitions.GetSqlTypeName(typeCode));

						// The parameters themselves are reassigned, so the connection's catalog
						// and schema carry over to every later row of this call.
						if (StringUtil.Xh(catalog)) {
							catalog = Connection.GetCatalogName();
						}
						if (StringUtil.Xh(schema)) {
							schema = Connection.GetSchemaName();
						}
						int encoding = SqlSchemaHelper.GetBinaryEncoding(dataTypeName);
						// Only a key column that is also read-only sets this flag.
						bool isKeyReadOnly = isKey && isReadOnly;
						columns.Add(new ColumnInfo(ordinal++, catalog, schema, table, columnName, typeCode,
							encoding, columnSize, precision, scale,
							false, isKeyReadOnly, false, isNullable, isReadOnly, isKey,
							false, description, references, extraInfo));
					}
				}
			}
		}

		/// <summary>
		/// Gathers .rsd and .mirorel names from the name lookup, the formatter or a directory, and then
		/// the embedded resources. AddIfAbsent keeps the first entry for each name, so earlier
		/// sources win.
		/// </summary>
		private RecordList<IValueNode> ListScriptFiles() {
			// Entries are keyed by file name; AddIfAbsent drops later duplicates.
			KeyedSet<IValueNode> files = new KeyedSet<IValueNode>();
			INameLookup lookup = Connection.uM();
			if (lookup != null) {
				RecordList<string> names = lookup.GetSchemaNames();
				foreach (string name in names) {
					if (IsScriptFile(name)) {
						IValueNode entry = OptionsFactory.Create();
						// Only directory entries carry a full path; the other sources record null.
						entry.SetValue("mirorel:fullpath", null);
						entry.SetValue("mirorel:filename", name);
						files.AddIfAbsent(name, entry);
					}
				}
			}

			string directory = null;
			IQueryFormatter formatter = Connection.uP();
			// A formatter replaces the directory source entirely. Without one, the directory comes
			// from Connection.ue() or Connection.uI(), chosen by the StringUtil.Xh test on
			// Connection.ul().
			if (formatter != null) {
				foreach (string name in formatter.GetEntries()) {
					if (IsScriptFile(name)) {
						IValueNode entry = OptionsFactory.Create();
						entry.SetValue("mirorel:fullpath", null);
						entry.SetValue("mirorel:filename", name);
						files.AddIfAbsent(name, entry);
					}
				}
			} else {
				string location = Connection.ul();
				if (!StringUtil.Xh(location)) {
					directory = StringUtil.XX(Connection.ue());
				} else {
					directory = StringUtil.XX(Connection.uI());
				}
			}
			if (!StringUtil.Xh(directory)) {
				DirectoryInfo folder = new DirectoryInfo(directory);
				// A missing directory is skipped without error, and every file in it is passed
				// through IsScriptFile.
				if (folder.Exists) {
					FileInfo[] folderFiles = folder.GetFiles("*.*");
					foreach (FileInfo file in folderFiles) {
						string fileName = file.Name;
						if (IsScriptFile(fileName)) {
							IValueNode entry = OptionsFactory.Create();
							entry.SetValue("mirorel:fullpath", file.FullName);
							entry.SetValue("mirorel:filename", fileName);
							files.AddIfAbsent(fileName, entry);
						}
					}
				}
			}

			// Setting ExcludeEmbeddedSchemas to true leaves the resolver's registry names out of
			// the list.
			if (!Connection.GetBoolProperty("ExcludeEmbeddedSchemas", false)) {
				MetadataResolver resolver = GetMetadataBuilder();
				SchemaRegistry registry = resolver.GetProvider();
				foreach (string name in registry.GetResourceNames()) {
					if (IsScriptFile(name)) {
						IValueNode entry = OptionsFactory.Create();
						entry.SetValue("mirorel:fullpath", null);
						entry.SetValue("mirorel:filename", name);
						files.AddIfAbsent(name, entry);
					}
				}
			}
			RecordList<IValueNode> result = files.GetItems();
			return result;
		}

		private string GetFileTitle(string fileName) {
			string title =
				System.IO.Path.GetFileNameWithoutExtension(fileName);
			return title;
		}

		private bool IsHidden(ColumnInfo2 info) {
			bool hidden = false;
			// Every key is visited, so if several keys match "IsHidden" through StringUtil.sx, the
			// last one wins; a script without such a key is not hidden.
			if (info.bwb != null && (info.bwb.GetCount() > 0)) {
				IValueSource keys = info.bwb.G();
				while (keys.YO()) {
					string key = (string)keys.Yi();
					string value =
						(string)info.bwb.GetItem(key);

					if (StringUtil.sx("IsHidden", key)) {
						hidden = StringUtil.su(value, false);
					}
				}
			}
			return hidden;
		}

		/// <summary>
		/// Adds one parameter per non-summary row, in row order, with ordinals starting at 0.
		/// </summary>
		private void ParseParameters(string catalog, string schema, string procedure, RecordList<IValueNode> rows, RecordList<SpParameterInfo> parameters) {
			string procedureName = procedure;
			int ordinal = 0;
			foreach (IValueNode row in rows) {
				string type = row.GetValue("info:type");
				if (type != null && StringUtil2.J(type, "summary")) {
					// A summary row renames the procedure from StringUtil.os applied to
					// info:title. Rows after it use the new name, while rows before it keep the
					// caller's name.
					procedureName = StringUtil.os(row.GetValue("info:title"), " ", "");
				} else {
					string name = row.GetValue("info:name");
					string dataType = row.GetValue("info:datatype");
					string description = row.GetValue("info:description");
					string isArray = "false";
					bool required = StringUtil.su(row.GetValue("info:required"), false);

					// Every non-summary row must have info:name, since a null name throws on
					// Equals. A "*" row is skipped without using up an ordinal.
					if (name.Equals("*")) {
						continue;
					}

					if (name.EndsWith("#")) {
						name = StringUtil2.U(name, 0, name.Length - 1);
						isArray = "true";
					}

					string columnSize = row.GetValue("info:columnsize");
					if (columnSize == null || columnSize.Length <= 0) {
						// A missing or empty info:columnsize defaults to "2000".
						columnSize = "2000";
					}

					string direction = type == null ? null : type.ToUpper();
					// INPUT rows become "IN". Other rows take info:paramType, or "RESULT_COLUMN"
					// when it fails the StringUtil.Xh test; for example, an output row without
					// paramType becomes RESULT_COLUMN and is also tagged IsResultOutput.
					if (StringUtil2.J(direction, "input")) {
						direction = "IN";
					} else {
						string paramType = row.GetValue("info:paramType");
						direction = StringUtil.Xh(paramType) ?
							"RESULT_COLUMN" : paramType;
					}


					RecordList<string> extraInfo = new RecordList<string>();
					DataAccessBase3.AddTypePair(extraInfo, "IsArray", isArray);
					if (StringUtil.sx("output", type)) {
						DataAccessBase3.AddTypePair(extraInfo, "IsResultOutput", "true");
					}

					foreach (string otherKey in row.GetValueArray("other:*")) {
						DataAccessBase3.AddTypePair(extraInfo, otherKey, row.GetValue(otherKey));
					}

					// When the connection does not report multiple catalogs or schemas, the
					// caller's value is replaced by the connection's default. The reassignment
					// also holds for the rows that follow.
					if (StringUtil.Xh(catalog) ||
						!Connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false)) {
						catalog = Connection.GetCatalogName();
					}
					if (StringUtil.Xh(schema) ||
						!Connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false)) {
						schema = Connection.GetSchemaName();
					}

					parameters.Add(SqlSchemaHelper.CreateSpParameterInfo(catalog, schema, procedureName, name, direction, required, dataType, columnSize, null, description,
						ordinal++, extraInfo));
				}
			}
		}

		/// <summary>
		/// Builds one TableInfo per .rsd script and matching schema, keeps the ones that pass the
		/// filters, and appends any next-layer tables whose key is not already taken.
		/// </summary>
		private TableInfo[] ListTables(string catalog, string schema, string table, string[] tableTypes) {
			SchemaInfo[] schemas = GetSchemaInfos(catalog, schema);

			RecordList<IValueNode> scripts = this.ListScriptFiles();
			TypedHashtable<string, EvdeFen.Sql.TableInfo> tableKeys =
				new TypedHashtable<string, TableInfo>();
			RecordList<TableInfo> tables;
			TableInfoCollection visibleTables = new TableInfoCollection();
			MetadataResolver resolver = GetMetadataBuilder();

			foreach (IValueNode script in scripts) {
				string fileName = script.GetValue("mirorel:filename");
				if (!StringUtil.z(fileName, ".rsd", true)) {
					continue;
				}
				ObjectLocation location = resolver.FindObject(fileName);
				if (location == null) {
					continue;
				}
				ScriptRunner runner = resolver.CreateObjectRequest(location);
				ColumnInfo2 info = runner.scriptRoot.GetInfo();
				if (info == null) {
					continue;
				}
				string tableName = (MetadataResolver.MetadataFlag == location.Source) ? info.m.Replace(" ", "") :
					this.GetFileTitle(fileName);
				bool hidden = false;
				RecordList<string> extraInfo = new RecordList<string>();
				string scriptCatalog = null;
				string scriptSchema = null;
				if (info.bwb != null && (info.bwb.GetCount() > 0)) {
					// Here an internal script is recognised by the presence of the isinternal key
					// alone, while GetColumns reads the other:isinternal value.
					if (info.bwb.ContainsKey("isinternal")) {
						continue;
					}
					IValueSource keys = info.bwb.G();
					// IsHidden, catalog and schema keys set fields; every other key is kept as
					// extra info prefixed with "other:".
					while (keys.YO()) {
						string key = (string)keys.Yi();
						string value = (string)info.bwb.GetItem(key);

						if (StringUtil.sx("IsHidden", key)) {
							hidden = StringUtil.su(value, false);
						} else if (StringUtil.sx("catalog", key)) {
							scriptCatalog = value;
						} else if (StringUtil.sx("schema", key)) {
							scriptSchema = value;
						} else {
							DataAccessBase3.AddTypePair(extraInfo, "other:" + key, value);
						}
					}
				}

				// GetTableType throws on invalid method lists, which aborts the whole listing, not
				// just this script.
				string tableType = GetTableType(info.bvu);
				bool matches = true;
				if (tableTypes != null) {
					matches = StringUtil.sb(tableTypes, tableType);
				}
				if (table != null && !StringUtil.sx(table, tableName)) {
					matches = false;
				}

				string properties = StringUtil.Xh(info.bvv) ? null : info.bvv;
				string description = StringUtil.Xh(info.R) ? "" : info.R;
				foreach (SchemaInfo schemaInfo in schemas) {
					string catalogName = schemaInfo.GetCatalogName();
					string schemaName = schemaInfo.GetSchemaName();
					// A catalog or schema declared by the script limits its tables to schema
					// entries with that catalog or schema.
					if (!StringUtil.Xh(scriptCatalog) &&
						!StringUtil.sx(scriptCatalog, catalogName)) {
						continue;
					}
					if (!StringUtil.Xh(scriptSchema) &&
						!StringUtil.sx(scriptSchema, schemaName)) {
						continue;
					}
					string type = tableType;

					TableInfo tableInfo = new TableInfo(catalogName, schemaName, tableName, type,
						properties, description, hidden, extraInfo);
					// Every built table is keyed, even one hidden by the table or type filters. A
					// next-layer table with the same key is therefore suppressed, even when the
					// script table is not returned.
					tableKeys.Put(GetTableKey(tableInfo), tableInfo);

					if (matches) {
						visibleTables.b(tableInfo);
					}
				}
			}
			// visibleTables.I() and visibleTables.K() run before the next layer's tables are
			// appended, so those appended tables take no part in that step.
			visibleTables.I();
			tables = visibleTables.K();

			if (NextAccess != null) {
				TableInfo[] nextTables =
					NextAccess.GetTables(catalog, schema, table, tableTypes);
				if (nextTables != null) {
					foreach (TableInfo nextTable in nextTables) {
						// Adding each next-layer key as it is accepted also removes duplicates
						// within the next layer's own results.
						if (!tableKeys.ContainsKey(GetTableKey(nextTable))) {
							tables.Add(nextTable);
							tableKeys.Put(GetTableKey(nextTable), nextTable);
						}
					}
				}
			}

			TableInfo[] result = tables.ToTypedArray(typeof(TableInfo));
			return result;
		}

		/// <summary>
		/// Builds a lower-cased catalog.schema.table.column key, leaving out parts that fail the
		/// StringUtil.Xh test; for example, "Sales", "dbo", "Orders", "ID" gives
		/// "sales.dbo.orders.id".
		/// </summary>
		private static string GetColumnKey(ColumnInfo column) {
			SqlTextBuilder key = new SqlTextBuilder();
			if (!StringUtil.Xh(column.GetCatalogName())) {
				key.Ym(column.GetCatalogName() + ".");
			}
			if (!StringUtil.Xh(column.GetSchemaName())) {
				key.Ym(column.GetSchemaName() + ".");
			}
			if (!StringUtil.Xh(column.GetTableName())) {
				key.Ym(column.GetTableName() + ".");
			}
			if (!StringUtil.Xh(column.GetColumnName())) {
				key.Ym(column.GetColumnName());
			}
			string result =
				key.ToString().ToLower();
			return result;
		}

		/// <summary>
		/// Same scheme as GetColumnKey without a column part, but an InternalTableName extra value
		/// takes the place of the table name when present.
		/// </summary>
		private static string GetTableKey(TableInfo table) {
			SqlTextBuilder key = new SqlTextBuilder();
			if (!StringUtil.Xh(table.GetCatalogName())) {
				key.Ym(table.GetCatalogName() + ".");
			}
			if (!StringUtil.Xh(table.GetSchemaName())) {
				key.Ym(table.GetSchemaName() + ".");
			}
			string tableName =
				table.GetExtraInfo("InternalTableName");
			if (tableName == null) {
				tableName = table.GetTableName();
			}
			key.Ym(tableName);
			string result =
				key.ToString().ToLower();
			return result;
		}

		/// <summary>
		/// Classifies a methods list. An empty list or a single GET is a VIEW. A list must contain
		/// GET, and any POST, MERGE or DELETE makes it a TABLE. For example, "GET,POST" gives
		/// TABLE, "GET,GETDELETED" gives VIEW, and "POST,DELETE" or a lone "POST" throws. Unknown
		/// methods inside a list are ignored.
		/// </summary>
		private static string GetTableType(string methods) {
			if (StringUtil.Xh(methods)) {
				return "VIEW";
			}

			if (!methods.Contains(",")) {
				if (StringUtil2.J(methods, "GET")) {
					return "VIEW";
				} else {
					throw ErrorFactory.o("ConnectionException",
						"Invalid method {0} found in the script.",
						new object[] { methods });
				}
			} else {
				bool hasGet = false;
				bool hasGetDeleted = false;
				bool hasPost = false;
				bool hasMerge = false;
				bool hasDelete = false;
				foreach (string method in StringUtil.oV(methods, true, ", ")) {
					if (StringUtil2.J(method, "GET")) {
						hasGet = true;
					} else if (StringUtil2.J(method, "GETDELETED")) {
						hasGetDeleted = true;
					} else if (StringUtil2.J(method, "POST")) {
						hasPost = true;
					} else if (StringUtil2.J(method, "MERGE")) {
						hasMerge = true;
					} else if (StringUtil2.J(method, "DELETE")) {
						hasDelete = true;
					}
				}
				if (!hasGet) {
					throw ErrorFactory.o("ConnectionException",
						"Invalid method {0} found in the script.",
						new object[] { methods });
				}
				bool writable = hasPost || hasMerge || hasDelete;
				return writable ? "TABLE" : "VIEW";
			}
		}

		/// <summary>
		/// This is a linear scan over the key table, which must already be built by
		/// EnsureReservedInfoKeys.
		/// </summary>
		private static bool IsReservedInfoKey(string key) {
			for (int index = 0; index < reservedInfoKeys.Length; index++) {
				if (StringUtil.sx(reservedInfoKeys[index], key)) {
					return true;
				}
			}
			return false;
		}

		private static void EnsureReservedInfoKeys() {
			if (reservedInfoKeys == null) {
				// Built once, on first use, and then shared by every instance.
				reservedInfoKeys = new string[10] {
					"info:type",
					"info:name",
					"info:datatype",
					"info:iskey",
					"info:isreadonly",
					"info:isnullable",
					"info:description",
					"info:columnsize",
					"info:scale",
					"info:references"
				};
			}
		}

		/// <summary>
		/// Copies a table script's info into a value node under mirorel: and other: keys. It also
		/// collects set: entries from the script elements, which ExecuteQuery later copies into the
		/// query settings.
		/// </summary>
		private static IValueNode BuildScriptInfo(ScriptRunner runner) {
			IValueNode script = OptionsFactory.Create();
			ColumnInfo2 info = runner.scriptRoot.GetInfo();

			if (info != null) {
				script.SetValue("mirorel:opname", info.i);
				script.SetValue("mirorel:methods", info.bvu);
				script.SetValue("mirorel:properties", info.bvv);
				script.SetValue("mirorel:description", info.R);

				if (info.bwb != null && (info.bwb.GetCount() > 0)) {
					IValueSource keys = info.bwb.G();
					while (keys.YO()) {
						string key = (string)keys.Yi();
						script.SetValue("other:" + key,
							(string)info.bwb.GetItem(key));
					}
				}
			}

			// Only children of ScriptElement nodes whose cgp is qlT are read. Their "attr" and
			// "value" attributes become one entry; for example, attr "timeout" with value "30"
			// becomes "set:timeout" = "30".
			if (runner.rootElement != null) {
				for (int index = 0; index < runner.rootElement.F(); index++) {
					ElementNode element = runner.rootElement.r(index);
					if (element != null &&
						element.cgp is ScriptElement) {
						for (int childIndex = 0; childIndex < element.F(); childIndex++) {
							ElementNode child = element.r(childIndex);
							if (child != null &&
								child.cgp is qlT) {
								string attributeName = null;
								string attributeValue = null;

								foreach (object node in child.cgh) {
									if (node is AttributeNode) {
										AttributeNode attribute = (AttributeNode)node;
										if (StringUtil.sx("attr", attribute.J())) {
											attributeName = attribute.q();
										} else if (StringUtil.sx("value", attribute.J())) {
											attributeValue = attribute.q();
										}
									}
								}
								// The name must pass the negated StringUtil.Xh test, but the value
								// only needs to be non-null, so an empty value is still stored.
								if (!StringUtil.Xh(attributeName) && attributeValue != null) {
									script.SetValue(
										"set:" + attributeName,
										attributeValue);
								}
							}
						}
					}
				}
			}
			return script;
		}

		private static bool IsScriptFile(string fileName) {
			if (!StringUtil.z(fileName, ".rsd", true) &&
				!StringUtil.z(fileName, ".mirorel", true)) {
				return false;
			}

			// Reserved system tables are kept out of every listing; GetProcedureParameters reaches
			// them only by name through the built-in source.
			if (SqlSchemaHelper.IsReservedSystemTable(fileName)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Lists the catalog and schema pairs that scripts are published under. The branch depends
		/// on which of SupportsMultipleCatalogs and SupportsMultipleSchemas the connection reports.
		/// Pairs come back filtered by the arguments, and a null argument means any value.
		/// </summary>
		private SchemaInfo[] GetSchemaInfos(string catalog, string schema) {
			RecordList<SchemaInfo> schemas =
				new RecordList<SchemaInfo>();
			string defaultCatalog = Connection.GetCatalogName();
			string defaultSchema = Connection.GetSchemaName();

			if (Connection.XA(
				DbOptions.SupportsMultipleCatalogs) &&
				Connection.XA(DbOptions.SupportsMultipleSchemas)) {
				CatalogInfo[] catalogs = Connection.GetCatalogs();
				// If GetCatalogs returns null, one pass still runs with a null catalog name, and
				// that null is passed to GetSchemas.
				int catalogCount = catalogs == null ? 1 : catalogs.Length;

				for (int catalogIndex = 0; catalogIndex < catalogCount; catalogIndex++) {
					string catalogName = null;
					if (catalogs != null) {
						catalogName = catalogs[catalogIndex].GetCatalogName();

						if (catalog != null &&
							!StringUtil.sx(catalog, catalogName)) {
							continue;
						}
					}

					SchemaInfo[] catalogSchemas =
						Connection.GetSchemas(catalogName);

					for (int schemaIndex = 0; catalogSchemas != null &&
						schemaIndex < catalogSchemas.Length; schemaIndex++) {

						SchemaInfo schemaInfo =
							catalogSchemas[schemaIndex];

						if (schema != null &&
							!StringUtil.sx(schema,
								schemaInfo.GetSchemaName())) {
							continue;
						}

						// Schemas reported without a catalog get the catalog they were listed
						// under.
						if (schemaInfo.GetCatalogName() == null) {
							schemaInfo = SchemaInfo.CreateFrom(schemaInfo, catalogName,
								schemaInfo.GetSchemaName());
						}
						schemas.Add(schemaInfo);
					}
				}
			} else if (Connection.XA(DbOptions.SupportsMultipleCatalogs)) {
				CatalogInfo[] catalogs = Connection.GetCatalogs();
				if (catalogs != null && catalogs.Length > 0) {
					foreach (CatalogInfo catalogInfo in catalogs) {
						if (catalog != null &&
							!StringUtil.sx(catalog, catalogInfo.GetCatalogName())) {
							continue;
						}
						// With only multiple catalogs, every entry uses the default schema, so a
						// schema filter either matches it or excludes every catalog.
						if (schema != null && !StringUtil.sx(schema, defaultSchema)) {
							continue;
						}

						schemas.Add(new SchemaInfo(catalogInfo.GetCatalogName(),
							defaultSchema, null));
					}
				}
			} else if (Connection.XA(DbOptions.SupportsMultipleSchemas)) {
				SchemaInfo[] catalogSchemas = Connection.GetSchemas(defaultCatalog);
				for (int schemaIndex = 0; catalogSchemas != null && schemaIndex < catalogSchemas.Length; schemaIndex++) {
					SchemaInfo schemaInfo = catalogSchemas[schemaIndex];

					// With only multiple schemas, the catalog filter is tested against the default
					// catalog, so a mismatch drops every schema.
					if (catalog != null &&
						!StringUtil.sx(catalog, defaultCatalog)) {
						continue;
					}
					if (schemaInfo.GetCatalogName() == null) {
						schemaInfo = SchemaInfo.CreateFrom(schemaInfo, defaultCatalog,
							schemaInfo.GetSchemaName());
					}
					if (schema != null && !StringUtil.sx(schema,
						schemaInfo.GetSchemaName())) {
						continue;
					}
					schemas.Add(schemaInfo);
				}
			} else if ((catalog == null || StringUtil.sx(catalog, defaultCatalog)) &&
				(schema == null || StringUtil.sx(schema, defaultSchema))) {
				schemas.Add(new SchemaInfo(defaultCatalog, defaultSchema, null));
			}
			SchemaInfo[] result = schemas.ToArray();
			return result;
		}
	}
}
