/*
 * Serves a provider connection's transaction, metadata, query and lifecycle calls by running .rsd
 * scripts found in the data folder or through dataAccess, and combines their output with, or falls
 * back to, a chained lower layer held in proExecuteQuery. Most operations check that their script
 * exists, fill a ParameterMap with the inputs, call read, and turn the returned rows into
 * CatalogInfo, SchemaInfo, TableInfo, ColumnInfo, IndexInfo, SpInfo or SpParameterInfo arrays.
 * CREATE, DROP and ALTER TABLE go to sys_tables.rsd after a capability check. Connect and
 * GetColumns can also generate per-table schema files, guarded by an instance flag and wrapped in
 * paired begin/end calls on the shared schemaWriter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace MongoDbProvider {
	
	/// <summary>
	/// Extends ProviderFactory and relies on its conProps, dataAccess, normalizeName,
	/// normalizeSchema and read overloads. The eight-argument read returns rows; the six-argument
	/// one returns a result set.
	/// </summary>
	internal class MetadataConnection : ProviderFactory {

		/// <summary>
		/// Filled once by initColumnMetaKeys and shared by all instances. It lists the row keys
		/// BuildColumnInfos gives to its NameListBuilder, while the other builders in this class
		/// receive null.
		/// </summary>
		private static string[] columnMetaKeys;
		/// <summary>
		/// True while schema files are being generated from GetColumns or Connect. A call that
		/// arrives while it is true skips generation, so nested calls on this instance never open a
		/// second schemaWriter session. The finally blocks clear it even when generation throws.
		/// </summary>
		private bool _generatingSchemaFiles = false;
		
		public MetadataConnection(IDataConnection connection, IDataAccess access) : base(connection, access) {
		}
		
		/// <summary>
		/// Reads the autocommit flag from sys_transaction.rsd with the GETAUTOCOMMIT verb. The
		/// script counts as present if it is a file in the data folder or if dataAccess reports it.
		/// Only then is the chained layer skipped.
		/// </summary>
		public override bool GetAutoCommit() {
			string schemaFile = "sys_transaction.rsd";
			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
				ParameterMap props_0 = new ParameterMap();
				props_0.put("Verb", "GETAUTOCOMMIT");

				String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
				// The first row's autocommit column decides the result, and tryParse falls back to
				// true for a value it cannot read. For example, "false" yields false, while a
				// missing column yields true.
				ItemList<ResultRow> rsd_0 = this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_GENERAL);
				if (rsd_0 != null && rsd_0.getRowCount() > 0) {
					return StringUtil.tryParse(rsd_0.position(0).get("autocommit"), true);
				}
			} else {
				if (proExecuteQuery != null) {
					return proExecuteQuery.GetAutoCommit();
				}
			}
			// Reached when the script returns no rows, or when there is neither a script nor a
			// chained layer.
			return true;
		}

		/// <summary>
		/// Sends the flag as the text "true" or "false" under the SETAUTOCOMMIT verb and discards
		/// the script's rows. Without the script the chained layer gets the call; with neither,
		/// nothing happens.
		/// </summary>
		public override void SetAutoCommit(bool autoCommit) {
			string schemaFile = "sys_transaction.rsd";
			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
				ParameterMap props_0 = new ParameterMap();
				props_0.put("Verb", "SETAUTOCOMMIT");
				props_0.put("AutoCommit", (autoCommit) ? "true" : "false");

				String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
				this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_GENERAL);
			} else {
				if (proExecuteQuery != null) {
					proExecuteQuery.SetAutoCommit(autoCommit);
				}
			}
		}
		
		/// <summary>
		/// BeginTransaction, CommitTransaction and RollbackTransaction share one shape. Each runs
		/// sys_transaction.rsd with a Verb of BEGIN, COMMIT or ROLLBACK, or passes through to the
		/// chained layer when the script is absent. With neither, the call silently does nothing.
		/// </summary>
		public override void BeginTransaction() {
			string schemaFile = "sys_transaction.rsd";
			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
				ParameterMap props_0 = new ParameterMap();
				props_0.put("Verb", "BEGIN");

				String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
				this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_GENERAL);
			} else {
				if (proExecuteQuery != null) {
					proExecuteQuery.BeginTransaction();
				}
			}
		}
		
		/// <summary>
		/// Same pattern as BeginTransaction, using the COMMIT verb.
		/// </summary>
		public override void CommitTransaction() {
			string schemaFile = "sys_transaction.rsd";
			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
				ParameterMap props_0 = new ParameterMap();
				props_0.put("Verb", "COMMIT");

				String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
				this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_GENERAL);
			} else {
				if (proExecuteQuery != null) {
					proExecuteQuery.CommitTransaction();
				}
			}
		}

		
		/// <summary>
		/// Same pattern as BeginTransaction, using the ROLLBACK verb.
		/// </summary>
		public override void RollbackTransaction() {
			string schemaFile = "sys_transaction.rsd";
			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
				ParameterMap props_0 = new ParameterMap();
				props_0.put("Verb", "ROLLBACK");

				String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
				this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_GENERAL);
			} else {
				if (proExecuteQuery != null) {
					proExecuteQuery.RollbackTransaction();
				}
			}
		}
		
		/// <summary>
		/// Unlike the setter, this never consults the transaction script. It asks the chained
		/// layer, or reports -1 when there is none.
		/// </summary>
		public override int GetIsolationLevel() {
			if (proExecuteQuery != null) {
				return proExecuteQuery.GetIsolationLevel();
			} else {
				return -1;
			}
		}
		
		/// <summary>
		/// Translates the numeric level into the text the script expects; codes -1 and 65536 both
		/// become REPEATABLE READ. Any code outside the five listed throws before the script runs.
		/// That check applies only when the script exists: otherwise the unchanged number goes to
		/// the chained layer, which may accept codes this switch rejects.
		/// </summary>
		public override void SetIsolationLevel(int isolationLevel) {
			string schemaFile = "sys_transaction.rsd";
			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
				ParameterMap props_0 = new ParameterMap();
				props_0.put("Verb", "SETISOLATIONLEVEL");
				switch (isolationLevel) {
					case -1:
					case 65536:
					{
						props_0.put("IsolationLevel", "REPEATABLE READ");
						break;
					}
					case 256:
					{
						props_0.put("IsolationLevel", "READ UNCOMMITTED");
						break;
					}
					case 4096:
					{
						props_0.put("IsolationLevel", "READ COMMITTED");
						break;
					}
					case 1048576:
					{
						props_0.put("IsolationLevel", "SERIALIZABLE");
						break;
					}
					default:
					{
					    throw new ResolverException("ConnectionException", MessageFormatter.format("Feature is not supported.", new object[0]));
					}
				}

				String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
				this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_GENERAL);
			} else {
				if (proExecuteQuery != null) {
					proExecuteQuery.SetIsolationLevel(isolationLevel);
				}
			}
		}

		public override void Reset() {
		}

		/// <summary>
		/// Merges catalogs, with chained-layer entries first, then one CatalogInfo per row of
		/// sys_catalogs.rsd. The chained layer is queried before the script check, so a missing
		/// script still throws "Invalid object name" after that work, and the chained results are
		/// not returned.
		/// </summary>
		public override CatalogInfo[] GetCatalogs() {
			ItemList<CatalogInfo> output = new ItemList<CatalogInfo>();
			
			if (proExecuteQuery != null) {
				CatalogInfo[] lowerCatalog = proExecuteQuery.GetCatalogs();
				if (lowerCatalog != null) {
					foreach (CatalogInfo catalog in lowerCatalog) {
						output.Add(catalog);
					}
				}
			}

			String schemaFile = "sys_catalogs.rsd";
			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
				String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
				// Runs with SCOPE_INFO rather than SCOPE_GENERAL. When read returns null, no rows
				// are added and only the chained entries come back.
				ItemList<ResultRow> rsd_0 = this.read(null, null, null, 0, fullPath, null, 0, CommandBehavior2.SCOPE_INFO);
				if (rsd_0 != null) {
					// Created with a null key list, unlike the builder in BuildColumnInfos, which
					// receives columnMetaKeys.
					NameListBuilder meta_0 = new NameListBuilder((String[])null);
					ItemEnumerator<ResultRow> iter_0 = rsd_0.iterator();
					try {
						while (iter_0.MoveNext()) {
							ResultRow row_0 = iter_0.Current;
							String BaseCatalogName_0 = row_0.get("BaseCatalogName");
							IList<string> metaInfo_0 = (IList<string>)(meta_0.Collect(row_0));
							output.Add(new CatalogInfo(BaseCatalogName_0, metaInfo_0));
						}
					} finally {
						// Disposed in finally so that an exception while reading a row does not
						// leave the enumerator open.
						if (iter_0 != null) {
							((IDisposable)iter_0).Dispose();
						}
					}
				}
			}
			else {
				throw MessageFormatter.createException("ConnectionException", "Invalid object name '{0}'.", new object[] { schemaFile });
			}
			return output.toArray(typeof(CatalogInfo));
		}
		
		/// <summary>
		/// Uses the same merge order and missing-script error as GetCatalogs. The catalog name
		/// reaches the script only when it is non-null, so a null catalog sends no filter at all.
		/// </summary>
		public override SchemaInfo[] GetSchemas(String catalogName) {
			ItemList<SchemaInfo> output = new ItemList<SchemaInfo>();
			
			if (proExecuteQuery != null) {
				SchemaInfo[] lowerSchema = proExecuteQuery.GetSchemas(catalogName);
				if (lowerSchema != null) {
					foreach (SchemaInfo schema in lowerSchema) {
						output.Add(schema);
					}
				}
			}

			String schemaFile = "sys_schemas.rsd";
			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
				String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
				ParameterMap props_0 = new ParameterMap();
				if (catalogName != null)
					props_0.put("CatalogName", catalogName);

				ItemList<ResultRow> rsd_0 = this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_INFO);
				if (rsd_0 != null) {
					ItemEnumerator<ResultRow> iter_0 = rsd_0.iterator();
					try {
						while (iter_0.MoveNext()) {
							ResultRow row_0 = iter_0.Current;
							// Schema metadata is a map of every non-null column in the row, built
							// by toMetaInfo, rather than a NameListBuilder list.
							Hashtable metaInfo_0 = (Hashtable)(toMetaInfo(row_0));
							output.Add(new SchemaInfo(row_0.get("BaseCatalogName"), row_0.get("BaseSchemaName"), metaInfo_0));
						}
					} finally {
						if (iter_0 != null) {
							((IDisposable)iter_0).Dispose();
						}
					}
				}
			}
			else {
				throw MessageFormatter.createException("ConnectionException", "Invalid object name '{0}'.", new object[] { schemaFile });
			}
			return output.toArray(typeof(SchemaInfo));
		}
		
		/// <summary>
		/// The script result wins whenever sys_tables.rsd exists, even if it is an empty array. The
		/// chained layer is consulted only when readTables returns null, which happens only when
		/// that script is absent. With neither, an empty array is returned.
		/// </summary>
		public override TableInfo[] GetTables(String catalogName, String schemaName, String tableName, String[] tableTypes) {
            TableInfo[] tablesX = readTables(catalogName, schemaName, tableName, tableTypes);
            if (tablesX != null) {
                return tablesX;
            }

            if (proExecuteQuery != null) {
                return proExecuteQuery.GetTables(catalogName, schemaName, tableName, tableTypes);
            }

            return new TableInfo[0];
        }
		
		/// <summary>
		/// Takes columns from sys_tablecolumns.rsd, or from the chained layer when that script is
		/// absent. Schema files are also generated when the GenerateSchemaFiles property is OnUse
		/// (any case) or the _ignore_generateschemafiles override is on. Generation covers the
		/// requested table, or each table seen in the result when tableName is null.
		/// </summary>
		public override ColumnInfo[] GetColumns(String catalogName, String schemaName, String tableName) {
			ColumnInfo[] output = readColumns(catalogName, schemaName, tableName);

		    if (output == null) {
				if (proExecuteQuery != null) {
					output = proExecuteQuery.GetColumns(catalogName, schemaName, tableName);
				}
			}
			if (!_generatingSchemaFiles) {
				bool save_ = false;
				try {
					// Set before any work so that a nested call into GetColumns or Connect during
					// generation skips this block.
					_generatingSchemaFiles = true;
					String connProp_0 = conProps.GetConnectionProperty("GenerateSchemaFiles");
					bool propOverride_0 = conProps.getBoolProperty("_ignore_generateschemafiles", false);
					if (StringUtil.equalsIgnoreCase("OnUse", connProp_0) || propOverride_0) {
						// save_ records that begin was called, so end runs in finally once and
						// only in that case. If begin throws, save_ stays false and end is
						// skipped.
						ProviderFactory.schemaWriter.begin();
						save_ = true;
						if (tableName == null) {
							String catalogLastTable_0 = null;
							String schemaLastTable_0 = null;
							String tableLast_0 = null;
							// A null output (no column script and no chained layer) generates
							// nothing.
							ColumnInfo[] iter_0 = output ?? new ColumnInfo[0];
							int i_0 = 0;
							while (i_0 < iter_0.Length) {
								ColumnInfo col_0 = iter_0[i_0];
								// Only consecutive rows are compared, so a table is generated once
								// per run of its columns. Rows for tables A, A, B, A trigger
								// generation for A, then B, then A again; the repeat is usually
								// cut short when validation finds the file up to date.
								if (!(StringUtil.areEqual(tableLast_0, col_0.GetTableName()) && StringUtil.areEqual(schemaLastTable_0, col_0.GetSchemaName()) && StringUtil.areEqual(catalogLastTable_0, col_0.GetCatalogName()))) {
									generateSchemaFiles(col_0.GetCatalogName(), col_0.GetSchemaName(), col_0.GetTableName());
									catalogLastTable_0 = col_0.GetCatalogName();
									schemaLastTable_0 = col_0.GetSchemaName();
									tableLast_0 = col_0.GetTableName();
								}
								i_0++;
							}
						} else {
							generateSchemaFiles(catalogName, schemaName, tableName);
						}
					}
				} finally {
					if (save_) {
						ProviderFactory.schemaWriter.end();
					}
					_generatingSchemaFiles = false;
				}
			}
			// Never returns null: with no script and no chained layer the caller gets an empty
			// array.
			return (output != null) ? output : new ColumnInfo[0];
		}

		/// <summary>
		/// Served only by the chained layer. Returns null, not an empty array, when there is none.
		/// </summary>
		public override ForeignKeyInfo[] GetForeignKeys(String catalogName, String schemaName, String tableName, int type) {
			ForeignKeyInfo[] output = null;
			if (proExecuteQuery != null) {
				output = proExecuteQuery.GetForeignKeys(catalogName, schemaName, tableName, type);
			}
			return output;
		}

		/// <summary>
		/// Builds one IndexInfo per row of sys_indexes.rsd, sending whichever of catalog, schema
		/// and table are non-null as filters. Without the script the call throws
		/// ProviderNotSupportedException; there is no chained fallback here.
		/// </summary>
		public override IndexInfo[] GetIndexes(String catalogName, String schemaName, String tableName) {
			ItemList<IndexInfo> output = new ItemList<IndexInfo>();

			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), SYS_INDEXES_xx)) || dataAccess().exists(SYS_INDEXES_xx))) {
				String fullPath = StringUtil.concat(conProps.getDataFolder(), SYS_INDEXES_xx);
				ItemList<ResultRow> rsd_0 = null;

				ParameterMap props_0 = new ParameterMap();
				if (catalogName != null)
					props_0.put("CatalogName", catalogName);
				if (schemaName != null)
					props_0.put("SchemaName", schemaName);
				if (tableName != null)
					props_0.put("TableName", tableName);
					
				try {
					rsd_0 = this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_GENERAL);
				}
				catch (ResolverException re) {
				    bool bCaseSense_0 = conProps.tryGetProperty(DbOptions.CaseSensitive, false);
				    if (bCaseSense_0 && "404".Equals(re.getCode())) {
				        var code_0 = re.getCode();
				        var message_0 = re.getDetails() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.";
				        var ex_0 = re;
				        var args_0 = new object[] { ProviderDefaults.DataSourceName };
				        throw MessageFormatter.createException(code_0, message_0, ex_0, args_0);
				    } else {
				        throw;				    
				    }
				}
				
				// Read once before the loop; these decide whether row values replace the
				// connection's catalog and schema.
				bool bMultiSchema_0 = conProps.isEnabled(DbOptions.SupportsMultipleSchemas);
				bool bMultiCatalog_0 = conProps.isEnabled(DbOptions.SupportsMultipleCatalogs);

				TypedHashtable<string, int> pkDupMap_0 = new TypedHashtable<string, int>();
				
				ItemEnumerator<ResultRow> iter_0 = rsd_0.iterator();
				try {
					while (iter_0.MoveNext()) {
						ResultRow row_0 = iter_0.Current;

						// Each row starts from the connection's catalog and schema.
						// BaseCatalogName replaces the catalog when either multi option is on;
						// BaseSchemaName replaces the schema only when multiple schemas are
						// supported.
						String rowCatalog_0 = conProps.GetCatalogName();
						String rowSchema_0 = conProps.GetSchemaName();

						if (bMultiSchema_0 || bMultiCatalog_0) {
							if (row_0.get("BaseCatalogName") != null)
								rowCatalog_0 = row_0.get("BaseCatalogName");
							if (bMultiSchema_0 && row_0.get("BaseSchemaName") != null)
								rowSchema_0 = row_0.get("BaseSchemaName");
						}

						// tableName is the method argument and is overwritten by each row that has
						// a TableName. A row without one therefore inherits the previous row's
						// table, or the requested name if no earlier row had one.
						String rowTable_0 = row_0.get("TableName");
						if (rowTable_0 != null)
							tableName = row_0.get("TableName");

						String rowColumn_0 = row_0.get("ColumnName");
						String rowIndex_0 = row_0.get("IndexName");

						// When the value is missing or cannot be parsed, IndexType defaults to 3
						// and IsKey and IsUnique default to false.
						int rowIndexType_0 = StringUtil.tryParse(row_0.get("IndexType"), 3);
						bool rowIsKey_0 = StringUtil.tryParse(row_0.get("IsKey"), false);
						bool rowIsUnique_0 = StringUtil.tryParse(row_0.get("IsUnique"), false);

						// An unnamed index is named after its column: column id gives id_Index.
						// That name also forms part of the ordering key below.
						if (StringUtil.IsEmpty(rowIndex_0)) {
							rowIndex_0 = rowColumn_0 + "_Index";
						}

						int orderVal_0;
						// Rows sharing a table and index name are numbered in arrival order: the
						// first gets 0, the next 1, and so on, which becomes the column's position
						// within that index.
						String dupKey_0 = rowCatalog_0 + "\u0001" + rowSchema_0 + "\u0001" + tableName + "\u0001" + rowIndex_0;
						if (pkDupMap_0.ContainsKey(dupKey_0)) {
							orderVal_0 = pkDupMap_0.Get(dupKey_0) + 1;
						} else {
							orderVal_0 = 0;
						}
						pkDupMap_0.Replace(dupKey_0, orderVal_0);

						Hashtable metaInfo_0 = (Hashtable)(new ParameterMap());
						// Each IndexInfo gets an empty ParameterMap as metadata and a fixed "A"
						// argument. Catalog and schema pass through normalizeName and
						// normalizeSchema; table and index names are used as read.
						output.Add(new IndexInfo(normalizeName(rowCatalog_0), normalizeSchema(rowSchema_0), tableName, rowIndex_0, rowColumn_0, rowIsUnique_0, rowIsKey_0, rowIndexType_0, "A", orderVal_0, metaInfo_0));
					}
				} finally {
					if (iter_0 != null) {
						((IDisposable)iter_0).Dispose();
					}
				}
				return output.toArray(typeof(IndexInfo));
			}
			else {
			    throw new ProviderNotSupportedException("Get_indexes is not supported.");
			}
		}
		
		/// <summary>
		/// Lists procedures from sys_sps.rsd first, then appends the chained layer's list. Unlike
		/// GetCatalogs, a missing script is not an error and leaves only the chained entries.
		/// </summary>
		public override SpInfo[] GetProcedures(String catalogName, String schemaName, String procedureName) {
			ItemList<SpInfo> output = new ItemList<SpInfo>();

			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), SYS_SPS_xx)) || dataAccess().exists(SYS_SPS_xx))) {
				String fullPath = StringUtil.concat(conProps.getDataFolder(), SYS_SPS_xx);
				ItemList<ResultRow> rsd_0 = null;

				ParameterMap props_0 = new ParameterMap();
				if (catalogName != null)
					props_0.put("CatalogName", catalogName);
				if (schemaName != null)
					props_0.put("SchemaName", schemaName);
				if (procedureName != null)
					props_0.put("ProcedureName", procedureName);
					
				try {
					rsd_0 = this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_GENERAL);
				}
				catch (ResolverException re) {
				    bool bCaseSense_0 = conProps.tryGetProperty(DbOptions.CaseSensitive, false);
				    if (bCaseSense_0 && "404".Equals(re.getCode())) {
				        var code_0 = re.getCode();
				        var message_0 = re.getDetails() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.";
				        var ex_0 = re;
				        var args_0 = new object[] { ProviderDefaults.DataSourceName };
				        throw MessageFormatter.createException(code_0, message_0, ex_0, args_0);
				    } else {
				        throw;				    
				    }				
				}
				
				
				NameListBuilder meta_0 = new NameListBuilder((String[])null);
				ItemEnumerator<ResultRow> iter_0 = rsd_0.iterator();
				try {
					while (iter_0.MoveNext()) {
						ResultRow row_0 = iter_0.Current;

						String rowCatalog_0 = row_0.get("BaseCatalogName");
						String rowSchema_0 = row_0.get("BaseSchemaName");

						String rowName_0 = row_0.get("ProcedureName");
						String rowType_0 = row_0.get("ProcedureType");
						// An empty or missing ProcedureType defaults to PROCEDURE.
						if (StringUtil.IsEmpty(rowType_0)) {
							rowType_0 = "PROCEDURE";
						}
						String rowDesc_0 = row_0.get("Description");

						// A row is kept when the filter is null, the row has no value, or
						// NameEquality.matches accepts the pair, so rows lacking a catalog or
						// schema pass any filter. The script has already received these filters;
						// this check applies them again to the returned rows.
						bool doMenu_0 = (catalogName == null || rowCatalog_0 == null || NameEquality.matches(catalogName, rowCatalog_0));
						bool doSchema_0 = (schemaName == null || rowSchema_0 == null || NameEquality.matches(schemaName, rowSchema_0));
						if (doMenu_0 && doSchema_0) {
						    IList<string> metaInfo_0 = (IList<string>)(meta_0.Collect(row_0));
							output.Add(new SpInfo(normalizeName(rowCatalog_0), normalizeSchema(rowSchema_0), rowName_0, rowType_0, rowDesc_0, metaInfo_0));
						}
					}
				} finally {
					if (iter_0 != null) {
						((IDisposable)iter_0).Dispose();
					}
				}
			}
			
			// Chained procedures are appended after the script's without any check for duplicates.
			if (proExecuteQuery != null) {
				SpInfo[] lowerProcedures_0 = proExecuteQuery.GetProcedures(catalogName, schemaName, procedureName);
				if (lowerProcedures_0 != null) {
					foreach (SpInfo procedure_0 in lowerProcedures_0) {
						output.Add(procedure_0);
					}
				}
			}

			return output.toArray(typeof(SpInfo));
		}
		
		/// <summary>
		/// Reads parameters from sys_spparams.rsd when it exists, and then never asks the chained
		/// layer. Otherwise the call delegates to the chained layer, or returns an empty array when
		/// there is none. Script errors get the same 404 case-sensitivity hint as in GetIndexes.
		/// </summary>
		public override SpParameterInfo[] GetProcedureParameters(String catalogName, String schemaName, String procedureName) {
			String schemaFile = SYS_SPPARAMS_xx;

			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
				ParameterMap props = new ParameterMap();
				ResultRow schemaHash = DataSourceFactory.CreateSource();
  				schemaHash.put("description", "Stored procedure listing from sys script.");
				String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
				
				if (procedureName != null)
					props.put("ProcedureName", procedureName);
				if (catalogName != null)
					props.put("CatalogName", catalogName);
				if (schemaName != null)
					props.put("SchemaName", schemaName);

				ItemList<ResultRow> rsd = null;
				try {
					rsd = this.read(null, null, null, 0, fullPath, props, 0, CommandBehavior2.SCOPE_GENERAL);
				}
				catch (ResolverException re) {
				    bool bCaseSense_0 = conProps.tryGetProperty(DbOptions.CaseSensitive, false);
				    if (bCaseSense_0 && "404".Equals(re.getCode())) {
				        var code_0 = re.getCode();
				        var message_0 = re.getDetails() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.";
				        var ex_0 = re;
				        var args_0 = new object[] { ProviderDefaults.DataSourceName };
				        throw MessageFormatter.createException(code_0, message_0, ex_0, args_0);
				    } else {
				        throw;				    
				    }				
				}
				
				
				int iCounter_0 = 0;
				ItemList<SpParameterInfo> cols_0 = new ItemList<SpParameterInfo>();
				NameListBuilder meta_0 = new NameListBuilder((String[])null);
				ItemEnumerator<ResultRow> iter_0 = rsd.iterator();
				try {
					while (iter_0.MoveNext()) {
						ResultRow row_0 = iter_0.Current;

						String stProcCat_0 = row_0.get("BaseCatalogName");
						String stProcSch_0 = row_0.get("BaseSchemaName");
						String stProcName_0 = row_0.get("ProcedureName");
						// Rows with an empty ProcedureName are skipped and do not use up a
						// position.
						if (!StringUtil.IsEmpty(stProcName_0)) {
							String stColName_0 = row_0.get("ParameterName");
							String iDirection_0 = row_0.get("Direction");
							String colType_0 = row_0.get("DataTypeName");
							String iColSize_0 = row_0.get("ColumnSize");
							// A missing ColumnSize is reported as "2000"; NumericScale is passed
							// through as read and may be null.
							if (StringUtil.IsEmpty(iColSize_0)) iColSize_0 = "2000";
							String iScale_0 = row_0.get("NumericScale");
							String remarks_0 = row_0.get("Description");
							bool bRequired_0 = StringUtil.tryParse(row_0.get("IsRequired"), false);
							IList<string> metaInfo_0 = (IList<string>)(meta_0.Collect(row_0));
							// iCounter_0 is not reset between procedures: rows P1.a, P1.b and P2.c
							// receive positions 0, 1 and 2.
							cols_0.Add(ColumnTypeInfo.createParameterInfo(normalizeName(stProcCat_0), normalizeSchema(stProcSch_0), stProcName_0, stColName_0, iDirection_0, bRequired_0, colType_0, iColSize_0, iScale_0, remarks_0, iCounter_0++, metaInfo_0));
						}
					}
				} finally {
					if (iter_0 != null) {
						((IDisposable)iter_0).Dispose();
					}
				}

				return cols_0.toArray(typeof(SpParameterInfo));
			}
			else {
				if (proExecuteQuery != null) {
					return proExecuteQuery.GetProcedureParameters(catalogName, schemaName, procedureName);
				} else {
					return new SpParameterInfo[0];
				}
			}
		}

		/// <summary>
		/// Routes a statement. CREATE, DROP and ALTER TABLE go to the DDL helpers backed by
		/// sys_tables.rsd. Anything else runs a data script with the target table added to the
		/// parameters. Whenever the chosen path yields a null result set, the chained layer
		/// executes the statement instead.
		/// </summary>
		public override IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameters, int flags) {
			IResultSet resultset = null;
			SQLQuery query = stmt.GetQuery();
			SqlParser sqlquery = query.GetQuery();
			// Binds parameters into the parsed query unless the flags mark it as already prepared.
			// Datetime text uses the SourceDatetimeStringFormat option, or
			// SqlValue.DEFAULTDATETIMEFORMAT when that option is unset.
			if (!PagingRules.isPrepared(flags)) {
				DataTypeMapper.bindParameters(sqlquery, parameters, conProps.GetProperty(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMAT));
			}
			
			if (sqlquery.GetCreateTable() != null) {
				resultset = ExecuteCreateTable(query);
			}
			else if (sqlquery.GetDrop() != null) {
				resultset = ExecuteDropTable(query);
			}
			else if (sqlquery.GetAlterTable() != null) {
				resultset = ExecuteAlterTable(query);
			}
			else {

				int commandType_ = query.GetCommandType();				
				String tablename_ = getTableFromQuery(sqlquery, commandType_);
				// A name that IsDeletedTable recognises is replaced by its source table from
				// toSourceTable before it is sent to the script.
				if (SqlUtilities.IsDeletedTable(tablename_)) {
					 tablename_ = ColumnTypeInfo.toSourceTable(tablename_);
				}

				// Command type 1 on a statement the parser does not mark as a stored procedure
				// selects sys_data.rsd. Every other combination selects sys_call.rsd.
				bool bCallProc_ = (commandType_ == 1 && !sqlquery.IsStoredProcedure());
				
				String schemaFile;
				if (bCallProc_) {
					schemaFile = StringUtil.concat(conProps.getDataFolder(), SYS_DATA_xx);
				}
				else {
					schemaFile = StringUtil.concat(conProps.getDataFolder(), SYS_CALL_xx);
				}

				ParameterMap props;
				// Parameters come from one of three places: an empty map for paged queries,
				// ParameterBuilder when the RequiresInputArgs option is on, or getProperties
				// otherwise. The Table entry is added only when the chosen source returned a map.
				if (DataTypeMapper.isPagedQuery(conProps, query)) {
					props = new ParameterMap();
				} else if (conProps.tryGetProperty(DbOptions.RequiresInputArgs, false)) {
					ParameterBuilder nsbProvider = new ParameterBuilder(conProps);
					props = nsbProvider.fillProperties(query, parameters);
				} else {
					props = getProperties(query, parameters);
				}
				if (props != null) {
					props.put("Table", tablename_);
				}
				// Calls base.read directly. A null result set here also leads to the chained
				// fallback below.
				resultset = base.read(stmt, query, parameters, flags, schemaFile, props);
			}

			if (resultset == null) {
				if (proExecuteQuery != null) {
					resultset = proExecuteQuery.ExecuteQuery(stmt, parameters, flags);
				}
			}
			
			return resultset;
		}

		/// <summary>
		/// Runs the chained layer's test first, so its failure propagates before any local check.
		/// Next, a configured TestConnectionOp is tested through a transformer whose arguments have
		/// been reset. Failing that, sys_connect.rsd is run, and with none of these available the
		/// call throws with code 600.
		/// </summary>
		public override void TestConnection() {
			if (proExecuteQuery != null) {
				proExecuteQuery.TestConnection();
			}
		
			// The option holds a Type. A null value selects the script path; otherwise an instance
			// is created and cast to IDescriber.
			Type op_0 = (Type)conProps.get(DbOptions.TestConnectionOp);
			IDescriber testConnectionOp = op_0 == null ? null : (IDescriber)StringUtil.createInstance(op_0);
			if (testConnectionOp != null) {
				ISymbolTable transformer_0 = getTransformer().resetArguments(null, null);
				transformer_0.test(testConnectionOp);
			}
			else {
				String schemaFile = SYS_CONNECT_xx;
				if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
					String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
					this.read(null, null, null, 0, fullPath, null, 0, CommandBehavior2.SCOPE_INFO);
				}
				else {
					throw MessageFormatter.createException("600", "This provider does not support testing connections.", new object[0]);
				}
			}
		}
		
		/// <summary>
		/// Connects the chained layer first. Then it runs sys_connect.rsd only when connection
		/// pooling is enabled and the script exists. Finally, schema files for all tables and views
		/// are generated inside one schemaWriter session when generation is requested.
		/// </summary>
		public override void Connect() {

			if (proExecuteQuery != null) {
				proExecuteQuery.Connect();
			}		

			if (conProps.isEnabled(DbOptions.UseConnectionPooling)) {
				String schemaFile = SYS_CONNECT_xx;
				if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
					String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
					this.read(null, null, null, 0, fullPath, null, 0, CommandBehavior2.SCOPE_INFO);
				}
			}

			if (!_generatingSchemaFiles) {
				bool save_ = false;
				
				try {
					
					_generatingSchemaFiles = true;
					String connProp_0 = conProps.GetConnectionProperty("GenerateSchemaFiles");
					bool propOverride_0 = conProps.getBoolProperty("_ignore_generateschemafiles", false);
					// Unlike GetColumns, which reacts to OnUse, this path reacts to OnStart. The
					// override property triggers both.
					if (StringUtil.equalsIgnoreCase("OnStart", connProp_0) || propOverride_0) {
						ProviderFactory.schemaWriter.begin();
						save_ = true;
						generateSchemaFiles(null, null);
					}
				} finally {
					if (save_) {
						ProviderFactory.schemaWriter.end();
					}
					_generatingSchemaFiles = false;
				}
			}
		}
		
		/// <summary>
		/// Disconnects the chained layer first, outside the try, so its exceptions propagate.
		/// Failures of sys_disconnect.rsd are caught and logged at INFO level instead of thrown.
		/// </summary>
		public override void Disconnect() {
			if (proExecuteQuery != null) {
				proExecuteQuery.Disconnect();
			}		

			try {
				String schemaFile = SYS_DISCONNECT_xx;
				if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
					String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);

					ParameterMap props_0 = new ParameterMap();
					this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_DISCONNECT);
				}
			} catch (Exception exc_0) {
				conProps.log(ExceptionFormatter.format(exc_0), 0, "INFO", "Connec");
			}
		}

		/// <summary>
		/// Passes straight through to the base implementation.
		/// </summary>
		protected override IResultSet read(IDataStatement stmt, SQLQuery query, QueryParameterCollection parameters, int flags, String schemaFile, ParameterMap props) {
			return base.read(stmt, query, parameters, flags, schemaFile, props);
		}
		
		/// <summary>
		/// Script names, each looked up both in the data folder and through dataAccess.
		/// </summary>
		private const String SYS_INDEXES_xx = "sys_indexes.rsd";
		private const String SYS_SPS_xx = "sys_sps.rsd";
		private const String SYS_SPPARAMS_xx = "sys_spparams.rsd";
		private const String SYS_DATA_xx = "sys_data.rsd";
		private const String SYS_CALL_xx = "sys_call.rsd";
		private const String SYS_CONNECT_xx = "sys_connect.rsd";
		private const String SYS_DISCONNECT_xx = "sys_disconnect.rsd";
		
		/// <summary>
		/// Turns script rows into ColumnInfo objects. Visible columns are numbered from 0 in row
		/// order; hidden ones are held back and appended after all visible ones, numbered onward.
		/// For example, rows a, hidden h, b, c become a=0, b=1, c=2, h=3. When bIncludeHidden is
		/// false, hidden rows are dropped entirely.
		/// </summary>
		internal ColumnInfo[] BuildColumnInfos(String defaultTableName, ItemList<ResultRow> reader, bool bIncludeHidden) {
			ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
			ItemList<ColumnInfo> outCols = new ItemList<ColumnInfo>();
			int ordinal = 0;
			
			bool bMultiSchema = conProps.isEnabled(DbOptions.SupportsMultipleSchemas);
			bool bMultiCatalog = conProps.isEnabled(DbOptions.SupportsMultipleCatalogs);
			bool bNormalizeSc = conProps.getBoolProperty("Normalizeschema", false);
			
			// lastCatalog and lastSchema start from the connection and carry over between rows. A
			// row without BaseCatalogName keeps the value of the last row that had one.
			String lastCatalog = conProps.GetCatalogName();
			String lastSchema = conProps.GetSchemaName();

			// When the connection is case-insensitive, catalog, schema, table and column names are
			// upper-cased below.
			bool bForceUpper = conProps.isCaseInsensitive();

			// Must run before the builder is created, because the builder is given the shared key
			// array.
			initColumnMetaKeys();
			NameListBuilder schema = new NameListBuilder(columnMetaKeys);

			DataTypeMapper2 dataTypeMapper = conProps.getDataTypeMapper();
			for (int i = 0; i < reader.getRowCount(); i++) {
				ResultRow row = reader.position(i);
				
				String remarks = row.get("DataTypeName");
				// DataTypeName takes precedence; SystemDataType is used only when DataTypeName is
				// empty.
				String dataType = StringUtil.IsEmpty(remarks) ? row.get("SystemDataType") : remarks;

		        string ref_ = row.get("References");

				bool isKey = StringUtil.tryParse(row.get("IsKey"), false);
				bool isReadOnly = StringUtil.tryParse(row.get("IsReadOnly"), false);
				bool isGene = StringUtil.tryParse(row.get("IsDBGenerated"), false);
				bool isAutoInc = StringUtil.tryParse(row.get("IsAutoIncrement"), false);
				
				// Scale falls back through NumericScale, decimal_digits and scale; precision falls
				// back through NumericPrecision and precision. The first value that is not null is
				// used.
				String numScale_ = row.get("NumericScale");
				if (numScale_ == null) {
					numScale_ = row.get("NumericScale");
				}
				if (numScale_ == null) {
					numScale_ = row.get("decimal_digits");
				}
				if (numScale_ == null) {
					numScale_ = row.get("scale");
				}
				
				String numPrec_ = row.get("NumericPrecision");
				if (numPrec_ == null) {
					numPrec_ = row.get("precision");
				}
				
				// getBinaryDataType decides the branch. With no mapping, the column is reported
				// with data type 16 and binary type string, and only the mapper's column size is
				// kept, with precision and scale set to 0. Otherwise the mapped type's size,
				// precision and scale are all used. Mapper failures are rethrown as
				// ResolverException with code DataTypeDescriptor.
				String binaryDataType_ = getBinaryDataType(dataType);				
				
				int dataTypeForParse_, columnSize_, decDigits_, numPrecRadix_;
				if (binaryDataType_ == null) {
					dataTypeForParse_ = ColumnTypeInfo.getDataType(dataType);
					try {
						ResultDataType dataTypeRow = dataTypeMapper.CreateResultDataType(dataTypeForParse_, row.get("ColumnSize"), numPrec_, numScale_);
						columnSize_ = dataTypeRow.ColumnSize;
						numPrecRadix_ = 0;
						decDigits_ = 0;
					} catch (Exception exc_0) {
						throw new ResolverException("DataTypeDescriptor", StringUtil.getMajorMessage(exc_0), exc_0);
					}
					dataTypeForParse_ = 16;
					binaryDataType_ = "string";
				}
				else {
					dataTypeForParse_ = ColumnTypeInfo.getDataType(binaryDataType_);
					try {
						ResultDataType dataTypeRow = dataTypeMapper.CreateResultDataType(dataTypeForParse_, row.get("ColumnSize"), numPrec_, numScale_);
						columnSize_ = dataTypeRow.ColumnSize;
						numPrecRadix_ = dataTypeRow.Precision;
						decDigits_ = dataTypeRow.Scale;
					} catch (Exception exc_0) {
						throw new ResolverException("DataTypeDescriptor", StringUtil.getMajorMessage(exc_0), exc_0);
					}
				}
				
				String nullable_0 = row.get("IsNullable");
				if (nullable_0 == null) {
					nullable_0 = row.get("is_nullable");
				}
				// IsNullable, or is_nullable when that is missing, defaults to the opposite of
				// IsKey. IsOwnedByDB defaults to false for non-key columns and to IsReadOnly for
				// key columns. IsHidden defaults to false.
				bool bNullable_ = StringUtil.tryParse(nullable_0, !isKey);
				bool isOwned_ = StringUtil.tryParse(row.get("IsOwnedByDB"), !isKey ? false : isReadOnly);
				bool bHidden_ = StringUtil.tryParse(row.get("IsHidden"), false);
				
				// With the Normalizeschema property on, a row whose Normalized value is non-empty
				// and parses as false becomes hidden. An unparsable value defaults to true and
				// leaves the row visible.
				if (!bHidden_ && bNormalizeSc) {
				    String normalized_0 = row.get("Normalized");
				    if (!StringUtil.IsEmpty(normalized_0) && !StringUtil.tryParse(normalized_0, true)) {
				        bHidden_  = true;
				    }
				}

				if (!bIncludeHidden && bHidden_) {
					continue;
				}

				// The catalog is taken from the row when either multi option is on; the schema
				// only when multiple schemas are supported.
				if (bMultiSchema || bMultiCatalog) {
					if (row.get("BaseCatalogName") != null)
						lastCatalog = row.get("BaseCatalogName");
					if (bMultiSchema && row.get("BaseSchemaName") != null)
						lastSchema = row.get("BaseSchemaName");
				}
						
				String tableName = row.get("TableName");
				// Rows without TableName use defaultTableName. readColumns passes the requested
				// table here, which may be null.
				if (tableName == null)  {
					tableName = defaultTableName;
				}
				String colName_ = row.get("ColumnName");
				
				if (bForceUpper) {
					if (lastCatalog != null) lastCatalog = lastCatalog.ToUpper();
					if (lastSchema != null) lastSchema = lastSchema.ToUpper();
					if (tableName != null) tableName = tableName.ToUpper();
					if (colName_ != null) colName_ = colName_.ToUpper();
				}

				// ordinal counts visible columns only. Hidden ones get a placeholder 0, which the
				// final loop replaces.
				int nOrdinal;
				if (!bHidden_) {
					nOrdinal = (ordinal++);
				} else {
					nOrdinal = 0;
				}

                int sqlDataType_ = ColumnTypeInfo.getSqlDataType(binaryDataType_);
				String remarks_ = row.get("Description");

				IList<string> metaInfo_0 = (IList<string>)(schema.Collect(row));
				
                // Hidden columns wait in outCols so that they can be numbered after every visible
                // column.
                if (bHidden_) { 
					ColumnInfo ci_0 = new ColumnInfo(0, lastCatalog
				        , lastSchema
				        , tableName
				        , colName_
				        , dataTypeForParse_
				        , sqlDataType_
				        , columnSize_
				        , numPrecRadix_
				        , decDigits_ // decimal digits
				        , isGene
				        , isOwned_
				        , bHidden_
				        , bNullable_
				        , isReadOnly
				        , isKey
				        , isAutoInc
				        , remarks_
				        , ref_
						, metaInfo_0);
				    outCols.Add(ci_0);
				} else {
				    ColumnInfo ci_0 = new ColumnInfo(nOrdinal++, lastCatalog
				        , lastSchema
				        , tableName
				        , colName_
				        , dataTypeForParse_
				        , sqlDataType_
				        , columnSize_
				        , numPrecRadix_
				        , decDigits_
				        , isGene
				        , isOwned_
				        , bHidden_
				        , bNullable_
				        , isReadOnly
				        , isKey
				        , isAutoInc
				        , remarks_
				        , ref_
						, metaInfo_0);
				    columns.Add(ci_0);
				}
			}
			
			// Each hidden column is recreated through CreateFrom with the next ordinal, continuing
			// from where the visible count stopped.
			ItemEnumerator<ColumnInfo> outIter = outCols.iterator();
			try {
				while (outIter.MoveNext()) {
					ColumnInfo colCur = outIter.Current;
					ColumnInfo ci = ColumnInfo.CreateFrom(colCur, ordinal++, colCur.GetCatalogName(), colCur.GetSchemaName(), colCur.GetTableName(), colCur.GetTableAlias(), colCur.GetColumnName(), colCur.GetColumnAlias(), colCur.GetDataType(), colCur.GetBinaryDataType(), colCur.GetColumnSize(), colCur.GetPrecision(), colCur.GetScale(), colCur.GetIsDbGenerated(), colCur.GetIsOwnedByDB(), colCur.GetIsHidden(), colCur.GetIsNullable(), colCur.GetIsReadonly(), colCur.GetIsKey(), colCur.GetIsAutoIncrement(), colCur.GetDescription(), colCur.GetReference());
					columns.Add(ci);
				}
			} finally {
				if (outIter != null) {
					((IDisposable)outIter).Dispose();
				}
			}
			return columns.toArray(typeof(ColumnInfo));
		}
		
		private const String SYS_TABLECOLUMNS_xx = "sys_tablecolumns.rsd";
		private const String SYS_TABLES_xx = "sys_tables.rsd";
		
		/// <summary>
		/// Returns null only when sys_tablecolumns.rsd is absent, which tells GetColumns to ask the
		/// chained layer. Otherwise the script runs unless the connection reports skipColumnsQuery.
		/// In that case BuildColumnInfos receives an empty list and an empty array comes back.
		/// </summary>
		private ColumnInfo[] readColumns(String catalogName, String schemaName, String tableName) {
			
		    ItemList<ResultRow> reader_0 = new ItemList<ResultRow>();

			String schemaFile = SYS_TABLECOLUMNS_xx;
			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
				String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
				ParameterMap props_0 = new ParameterMap();

				if (tableName != null)
					props_0.put("TableName", tableName);
				if (catalogName != null)
					props_0.put("CatalogName", catalogName);
				if (schemaName != null)
					props_0.put("SchemaName", schemaName);


				if (reader_0.getRowCount() == 0 && !conProps.skipColumnsQuery()) {
					try {
						reader_0 = this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_GENERAL);
					}
					catch (ResolverException re) {
					    bool bCaseSense_0 = conProps.tryGetProperty(DbOptions.CaseSensitive, false);
					    if (bCaseSense_0 && "404".Equals(re.getCode())) {
					        var code_0 = re.getCode();
					        var message_0 = re.getDetails() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.";
					        var ex_0 = re;
					        var args_0 = new object[] { ProviderDefaults.DataSourceName };
					        throw MessageFormatter.createException(code_0, message_0, ex_0, args_0);
					    } else {
					        throw;
						}
					}
				}

				return this.BuildColumnInfos(tableName, reader_0, true);
			}
			return null;
		}

		/// <summary>
		/// Returns null only when sys_tables.rsd is absent. Otherwise rows are filtered by table
		/// type, catalog and schema. Each kept row's SupportGetDeleted value is adjusted before its
		/// metadata is collected.
		/// </summary>
		private TableInfo[] readTables(String catalogName, String schemaName, String tableName, String[] tableTypes) {
			
		    ItemList<ResultRow> reader_0 = null;

			String schemaFile = SYS_TABLES_xx;
			if ((StringUtil.fileExists(StringUtil.concat(conProps.getDataFolder(), schemaFile)) || dataAccess().exists(schemaFile))) {
				String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);

				ParameterMap props_0 = new ParameterMap();
				if (catalogName != null)
					props_0.put("CatalogName", catalogName);
				if (schemaName != null)
					props_0.put("SchemaName", schemaName);
				if (tableName != null)
					props_0.put("TableName", tableName);
				// Table types are sent to the script as a List<string> copy of the array.
				if (tableTypes != null)
					props_0.put("TableType", new List<string>(tableTypes));

				if (reader_0 == null || reader_0.getRowCount() < 1) {
					try {
						reader_0 = this.read(null, null, null, 0, fullPath, props_0, 0, CommandBehavior2.SCOPE_GENERAL);
					}
					catch (ResolverException re) {
					    bool bCaseSense_0 = conProps.tryGetProperty(DbOptions.CaseSensitive, false);
					    if (bCaseSense_0 && "404".Equals(re.getCode())) {
					        var code_0 = re.getCode();
					        var message_0 = re.getDetails() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.";
					        var ex_0 = re;
					        var args_0 = new object[] { ProviderDefaults.DataSourceName };
					        throw MessageFormatter.createException(code_0, message_0, ex_0, args_0);
					    } else {
					        throw;
						}
					}
				}

				ItemList<TableInfo> tbl = new ItemList<TableInfo>();

                ParameterMap supportsGetDeleted = new ParameterMap();
                // Table names from the ReplicationSkipGetDeleted option are stored lowercased.
                // They are matched against the lowercased row table name, so the match ignores
                // case.
                String[] saSkipSupportGetDeleted = conProps.tryGetPropertyListValue(DbOptions.ReplicationSkipGetDeleted);
                foreach (String sTable in saSkipSupportGetDeleted) {
                    supportsGetDeleted.put(sTable.ToLower(), true);
                }

				NameListBuilder schema = new NameListBuilder((String[])null);

				ItemEnumerator<ResultRow> iter_0 = reader_0.iterator();
				try {
					while (iter_0.MoveNext()) {

						ResultRow row_0 = iter_0.Current;
						String rowTableType_ = row_0.get("TableType");
						
						// With a type filter, rows whose TableType is empty or not in the list are
						// skipped; with no filter, every type passes.
						if (tableTypes != null) {
							if (StringUtil.IsEmpty(rowTableType_) || !StringUtil.contains(tableTypes, rowTableType_)) {
								continue;
							}
						}
						
						String rowCatalog_ = row_0.get("BaseCatalogName");
						String rowSchema_ = row_0.get("BaseSchemaName");
						String rowTable_ = row_0.get("TableName");
						String rowname_ = row_0.get("Description");
						bool isHidden_ = StringUtil.tryParse(row_0.get("IsHidden"), false);

						bool doMenu_ = (catalogName == null || rowCatalog_ == null || NameEquality.matches(catalogName, rowCatalog_));
						bool doSchema_ = (schemaName == null || rowSchema_ == null || NameEquality.matches(schemaName, rowSchema_));

						if (doMenu_ && doSchema_) {
							// SupportGetDeleted defaults to true and is forced to false for tables
							// in the skip list. The result is written back into the row as text,
							// so the collected metadata carries the final value.
							bool bSupportGetDeleted = StringUtil.tryParse(row_0.get("SupportGetDeleted"), true);
							if (bSupportGetDeleted) {
							    String tblLwCase_ = StringUtil.toLowerCase(rowTable_);
							    if (supportsGetDeleted.ContainsKey(tblLwCase_)) {
							    bSupportGetDeleted = false;
							    }
							}
							row_0.put("SupportGetDeleted", bSupportGetDeleted ? "true" : "false");
							                                          	
						    IList<string> metaInfo_0 = (IList<string>)(schema.Collect(row_0));
							tbl.Add(new TableInfo(normalizeName(rowCatalog_), normalizeSchema(rowSchema_), rowTable_, rowTableType_, null, rowname_, isHidden_, metaInfo_0));
						}
					}
				} finally {
					if (iter_0 != null) {
						((IDisposable)iter_0).Dispose();
					}
				}

				return tbl.toArray(typeof(TableInfo));
			}
			
			return null;
		}

		/// <summary>
		/// Returns null when sys_tables.rsd is absent, so ExecuteQuery hands the statement to the
		/// chained layer. The table name, original SQL text and per-column lists go to the script.
		/// Unless the connection reports create as supported, the script's first row must list post
		/// in info:methods and the table must not already exist.
		/// </summary>
		private IResultSet ExecuteCreateTable(SQLQuery query) {
			SqlParser parsedQuery_0 = query.GetQuery();

			String schemaFile = SYS_TABLES_xx;
			String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
			if (!new FileSession(fullPath).exists() && !dataAccess().exists(schemaFile)) {
				return null;
			}
			SqlCreateTableStatement parsedCreate_0 = parsedQuery_0.GetCreateTable();

			ParameterMap props_0 = new ParameterMap();
			props_0.put("table", parsedCreate_0.GetTableName());
			props_0.put("query", parsedQuery_0.GetOriginal());

			addColumnsToHash(props_0, parsedCreate_0.GetColumnDefinitions(), false);

			bool supportsPost_ = false;
			if (conProps.supportsOperation("create")) {
				supportsPost_ = true;
			}
			
			if (!supportsPost_) {
				ResultRow sysApiRow_0 = readSchemaFile(schemaFile, true).position(0);
				String allowedMethods_0 = sysApiRow_0.get("info:methods");
				// The methods text is lowercased before the search, so any casing of post is
				// accepted; a null value counts as unsupported.
				if (!(allowedMethods_0 != null && allowedMethods_0.ToLower().Contains("post"))) {
					throw MessageFormatter.createException("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[0]);
				}

				// The existence check passes null catalog and schema, so only the table name is
				// looked up. On an existing table, IF NOT EXISTS yields an empty result set rather
				// than an error.
				TableRegistry test_0 = conProps.checkTableExists(null, null, parsedCreate_0.GetTableName());
				if (test_0.getCount() > 0) {
					if (parsedCreate_0.GetCreateIfNotExists()) {
						return (new ResultSetBuilder(conProps, null)).createRS(new ColumnInfo[0], new ColumnCollection<RowValues>()).build();
					} else {
						throw MessageFormatter.createException("ExecuteException", "The table [{0}] already exists.", new object[] { parsedCreate_0.GetTableName() });
					}
				}
			}

			// The script runs through a new statement that wraps the parsed query. That statement
			// is closed in finally whether the script succeeds or throws; success reports an
			// update count of 0.
			IDataStatement createStmt_ = new DataStatement(conProps, new SQLQuery(parsedQuery_0, 1, null, null));
			try {
				this.read(createStmt_, createStmt_.GetQuery(), null, 0, schemaFile, props_0, 1, CommandBehavior2.SCOPE_ALTER);
				return (new ResultSetBuilder(conProps, null)).createRSU(0).build();
			} finally {
				createStmt_.Close();
			}
		}

		/// <summary>
		/// Mirrors ExecuteCreateTable for DROP TABLE. Without drop support, the script must list
		/// delete in info:methods and the table, looked up with its catalog and schema, must exist.
		/// DROP ... IF EXISTS on a missing table returns an update count of -1 instead of an error.
		/// </summary>
		private IResultSet ExecuteDropTable(SQLQuery query) {
			SqlParser parsedQuery_0 = query.GetQuery();

			String schemaFile = SYS_TABLES_xx;
			String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
			if (!new FileSession(fullPath).exists() && !dataAccess().exists(schemaFile)) {
				return null;
			}

			SqlDropStatement parsedDrop_0 = parsedQuery_0.GetDrop();
			ParameterMap props_0 = new ParameterMap();
			props_0.put("table", parsedDrop_0.GetTableName());
			props_0.put("query", parsedQuery_0.GetOriginal());

			bool supportsDelete_ = false;
			if (conProps.supportsOperation("drop")) {
				supportsDelete_ = true;
			}
			
			if (!supportsDelete_) {
				ResultRow sysApiRow_0 = readSchemaFile(schemaFile, true).position(0);
				String allowedMethods_0 = sysApiRow_0.get("info:methods");
				if (!(allowedMethods_0 != null && allowedMethods_0.ToLower().Contains("delete"))) {
					throw MessageFormatter.createException("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[0]);
				}

				SqlTable table_0 = parsedDrop_0.GetTable();
				TableRegistry test_0 = conProps.checkTableExists(table_0.GetCatalog(), table_0.GetSchema(), table_0.GetName());
				if (test_0.getCount() <= 0) {
					if (parsedDrop_0.GetDropIfExist()) {
						return (new ResultSetBuilder(conProps, null)).createRSU(-1).build();
					} else {
						throw MessageFormatter.createException("ExecuteException", "The table [{0}] does not exist.", new object[] { parsedDrop_0.GetTableName() });
					}
				}
			}

			IDataStatement dropStmt_ = new DataStatement(conProps, new SQLQuery(parsedQuery_0, 1, null, null));
			try {
				this.read(dropStmt_, dropStmt_.GetQuery(), null, 0, schemaFile, props_0, 3, CommandBehavior2.SCOPE_ALTER);
				return (new ResultSetBuilder(conProps, null)).createRSU(0).build();
			} finally {
				dropStmt_.Close();
			}
		}

		/// <summary>
		/// Mirrors the other DDL helpers for ALTER TABLE, requiring merge in info:methods when
		/// alter is not reported as supported. The alteroption entry is set for ADD, ALTER and DROP
		/// COLUMN and left out for any other option. A missing table with IF EXISTS yields an empty
		/// result set.
		/// </summary>
		private IResultSet ExecuteAlterTable(SQLQuery query) {
			SqlParser parsedQuery_0 = query.GetQuery();

			String schemaFile = SYS_TABLES_xx;
			String fullPath = StringUtil.concat(conProps.getDataFolder(), schemaFile);
			if (!new FileSession(fullPath).exists() && !dataAccess().exists(schemaFile)) {
				return null;
			}

			SqlAlterTableStatement parsedAlter_0 = parsedQuery_0.GetAlterTable();
			ParameterMap props_0 = new ParameterMap();
			props_0.put("table", parsedAlter_0.GetTableName());
			props_0.put("query", parsedQuery_0.GetOriginal());

			AlterTableAction action_0 = parsedAlter_0.GetAlterTableAction();
			switch (action_0.GetAlterOption()) {
				case SqlAlterOptions.ADD_COLUMN: props_0.put("alteroption", "ADD COLUMN"); break;
				case SqlAlterOptions.ALTER_COLUMN: props_0.put("alteroption", "ALTER COLUMN"); break;
				case SqlAlterOptions.DROP_COLUMN: props_0.put("alteroption", "DROP COLUMN"); break;

			}

			addColumnsToHash(props_0, action_0.GetColumnDefinitions(), (action_0.GetAlterOption() == SqlAlterOptions.DROP_COLUMN));

			bool supportsPut_ = false;
			if (conProps.supportsOperation("alter")) {
				supportsPut_ = true;
			}

			if (!supportsPut_) {
				ResultRow sysApiRow_0 = readSchemaFile(schemaFile, true).position(0);
				String allowedMethods_0 = sysApiRow_0.get("info:methods");
				if (!(allowedMethods_0 != null && allowedMethods_0.ToLower().Contains("merge"))) {
					throw MessageFormatter.createException("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.", new object[0]);
				}

				SqlTable table_0 = parsedAlter_0.GetTable();
				TableRegistry test_0 = conProps.checkTableExists(table_0.GetCatalog(), table_0.GetSchema(), table_0.GetName());
				if (test_0.getCount() <= 0) {
					if (parsedAlter_0.HasIfExists()) {
						return (new ResultSetBuilder(conProps, null)).createRS(new ColumnInfo[0], new ColumnCollection<RowValues>()).build();
					} else {
						throw MessageFormatter.createException("ExecuteException", "The table [{0}] does not exist.", new object[] { parsedAlter_0.GetTableName() });
					}
				}
			}

			IDataStatement alterStmt_ = new DataStatement(conProps, new SQLQuery(parsedQuery_0, 1, null, null));
			try {
				this.read(alterStmt_, alterStmt_.GetQuery(), null, 0, schemaFile, props_0, 2, CommandBehavior2.SCOPE_ALTER);
				return (new ResultSetBuilder(conProps, null)).createRSU(0).build();
			} finally {
				alterStmt_.Close();
			}
		}

		/// <summary>
		/// Fills nine parallel lists in definition order, so index i of every list describes the
		/// same column, and stores booleans as "true" or "false". A null collection leaves the map
		/// unchanged.
		/// </summary>
		private static void addColumnsToHash(ParameterMap props, SqlCollection<SqlColumnDefinition> sqlColumnDefinitions, bool onlyAddColumnNames) {
			if (sqlColumnDefinitions != null) {
				ItemList<string> columnName = new ItemList<string>();
				ItemList<string> dataType = new ItemList<string>();
				ItemList<string> mirorelDataType = new ItemList<string>();
				ItemList<string> isKey = new ItemList<string>();
				ItemList<string> columnSize = new ItemList<string>();
				ItemList<string> scale = new ItemList<string>();
				ItemList<string> isNullable = new ItemList<string>();
				ItemList<string> columnDefault = new ItemList<string>();
				ItemList<string> autoIncrement = new ItemList<string>();

				using (SqlCollectionEnum<SqlColumnDefinition> enumerator_0 = sqlColumnDefinitions.GetEnumerator()) {
					while (enumerator_0.MoveNext()) {
						SqlColumnDefinition col_0 = enumerator_0.Current;
					
						columnName.Add(col_0.ColumnName);
						dataType.Add(col_0.DataType);
						mirorelDataType.Add(col_0.ProviderDataType);
						isKey.Add(col_0.IsKey ? "true" : "false");
						columnSize.Add(col_0.ColumnSize);
						scale.Add(col_0.Scale);
						isNullable.Add(col_0.IsNullable ? "true" : "false");
						columnDefault.Add(col_0.DefaultValue);
						autoIncrement.Add(col_0.AutoIncrement);
					}
				}

				props.put("columnname", columnName);
				props.put("datatype", dataType);
				props.put("rsbdatatype", mirorelDataType);
				props.put("iskey", isKey);
				props.put("columnsize", columnSize);
				props.put("scale", scale);
				props.put("isnullable", isNullable);
				props.put("columndefault", columnDefault);
				props.put("autoincrement", autoIncrement);
			}
		}

		/// <summary>
		/// Copies every key whose first value, at index 0, is non-null into a new map; keys with
		/// null values are left out.
		/// </summary>
		private static ParameterMap toMetaInfo(ResultRow row) {
			ParameterMap metainfo = new ParameterMap();
			String[] columns = row.getKeys();
			for (int i = 0; i < columns.Length; i++) {
				String key = columns[i];
				if (row.getValue(key, 0) != null) {
				    metainfo.put(key, row.getValue(key, 0));
				}
			}
			return metainfo;
		}

		/// <summary>
		/// Builds the key list on the first call only; later calls keep the same array.
		/// </summary>
		private static void initColumnMetaKeys() {
			if (columnMetaKeys == null) {
				columnMetaKeys = new string[] {
					"IsKey",
					"IsReadOnly",
					"IsDBGenerated",
					"IsAutoIncrement",
					"NumericScale",
					"ColumnSize",
					"IsNullable",
					"TableName",
					"IsOwnedByDB",
					"IsHidden",
					"ColumnName",
					"BaseCatalogName",
					"BaseSchemaName",
					"Description",
					"References",
					"DataTypeName",
					"decimal_digits",
					"scale"
				};
			}
		}

		/// <summary>
		/// Generates one table's schema file, named after the table plus .rsd in the data folder,
		/// by running the CreateSchema.mirorel script. Generation is skipped when
		/// validateSchemaFile reports the file up to date; an exception from that check is ignored
		/// and generation goes ahead. Script failures are logged at INFO and never thrown, so one
		/// failing table does not stop a loop over many.
		/// </summary>
		private void generateSchemaFiles(String catalogName, String schemaName, String tableName) {
			String methodName = "CreateSchema";

			String tableFile = tableName + ".rsd";

			try {
				SchemaStatus status = ColumnTypeInfo.validateSchemaFile(conProps.getDataFolder(), dataAccess(), tableName);
				if (status == SchemaStatus.SCHEMA_FILE_UP_TO_DATE) {
					return;
				}
			} catch (Exception) {
			}

			ParameterMap props = new ParameterMap();
			String keyParam = "FileName";

			props.put("TableName", tableName);
			props.put(keyParam, StringUtil.concat(conProps.getDataFolder(), tableFile)); 
			
			// An empty schema or catalog name falls back to the schema or catalog connection
			// property. Each is sent only when the matching multi option is on.
			if (conProps.isEnabled(DbOptions.SupportsMultipleSchemas)) {
				if (StringUtil.IsEmpty(schemaName)) {
					schemaName = conProps.GetConnectionProperty("schema");
				}
				props.put("SchemaName", schemaName);
			}
			if (conProps.isEnabled(DbOptions.SupportsMultipleCatalogs)) {
				if (StringUtil.IsEmpty(catalogName)) {
					catalogName = conProps.GetConnectionProperty("catalog");
				}
				props.put("CatalogName", catalogName);
			}
			
			IDataStatement stmt = null;
			try {
				this.read(stmt, null, null, 0, methodName + ".mirorel", props, 1, CommandBehavior2.SCOPE_ALTER);
			} catch (Exception localException) {
				conProps.log(StringUtil.getMajorMessage(localException), 0, "INFO", "Connec");
			}
		}
		
		/// <summary>
		/// Generates schema files for every entry of type TABLE among the tables and every entry of
		/// type VIEW among the views, matching the type case-insensitively. Connect passes null
		/// catalog and schema. Both lists are fetched without the cache. If either lookup throws,
		/// the exception is captured and that list stays empty, so the other list is still
		/// processed.
		/// </summary>
		private void generateSchemaFiles(String catalogName, String schemaName) {
            TableInfo[] tablesArray_0 = new TableInfo[0];
			TableInfo[] viewsArray_0 = new TableInfo[0];

			try {
				TableLookupOptions extra_0 = new TableLookupOptions();
				extra_0.expandCatalogSchemas = conProps.tryGetProperty(DbOptions.ExpandCatalogSchemas, true);
				extra_0.useCache = false;

				tablesArray_0 = conProps.getTables(catalogName, schemaName, null, extra_0);
	        } catch (Exception exc_0) {
	            conProps.captureException(exc_0, 0);
	        }
			 
			try {
			    TableLookupOptions extra_1 = new TableLookupOptions();
				extra_1.expandCatalogSchemas = conProps.tryGetProperty(DbOptions.ExpandCatalogSchemas, true);
				extra_1.useCache = false;

				viewsArray_0 = conProps.getViews(catalogName, schemaName, null, extra_1);
			} catch (Exception exc_0) {
				conProps.captureException(exc_0, 0);
			}
			
			int i_0 = 0;
			while (i_0 < tablesArray_0.Length) {
				TableInfo table_0 = tablesArray_0[i_0];
				if (StringUtil.equalsIgnoreCase("TABLE", table_0.GetTableType())) {
					generateSchemaFiles(table_0.GetCatalogName(), table_0.GetSchemaName(), table_0.GetTableName());
				}
				i_0++;
			}
			i_0 = 0;
			while (i_0 < viewsArray_0.Length) {
				TableInfo table_0 = viewsArray_0[i_0];
				if (StringUtil.equalsIgnoreCase("VIEW", table_0.GetTableType())) {
					generateSchemaFiles(table_0.GetCatalogName(), table_0.GetSchemaName(), table_0.GetTableName());
				}
				i_0++;
			}
		}
	}
}
