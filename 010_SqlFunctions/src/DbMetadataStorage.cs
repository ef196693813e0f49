/*
 * Caches database metadata (catalogs, schemas, tables, procedures, columns, procedure parameters
 * and indexes) in five tables placed by the cachecatalog and cacheschema connection properties,
 * and answers lookups from them. Each Get method selects rows through the read session opened in
 * InitializeOptions. If no rows come back, it reads a status row and returns an empty array when
 * StringUtil.sx accepts "E" with that status, and null otherwise. The Set methods and LoadMetaData
 * run on a lazily created write session with auto-commit off. They delete old rows for a scope,
 * batch-insert new ones, update status rows, and roll back and rethrow on any failure. The nested
 * table classes build the SQL templates, QueryExecution runs and closes each statement, and
 * CacheKeyBuilder hands out lock objects per normalized metadata scope.
 */
using System;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions
{
	//##################################################
	//        Instances of this class can store and 
	//        manage the cached metadata.
	//##################################################
	internal sealed class DbMetadataStorage : ProviderMetaData
	{
	 
	   /// <summary>
	   /// objectTable holds catalog, schema, table and procedure rows in one table, told apart by
	   /// its ObjectType column. Each of the other four handles owns a single cache table. All five
	   /// are built in the constructor and are never replaced afterwards.
	   /// </summary>
	   private readonly ObjectTable     objectTable     = null;
	   private readonly StatusTable     statusTable     = null;
	   private readonly ColumnTable     columnTable     = null;
	   private readonly ParameterTable  parameterTable  = null;
	   private readonly IndexTable      indexTable      = null;

		/// <summary>
		/// Catalog and schema that qualify every cache table name below, read once from the
		/// cachecatalog and cacheschema connection properties.
		/// </summary>
		private string        cacheCatalog  = null;
		private string        cacheSchema   = null;
		
		/// <summary>
		/// Runs every cache select. It stays null until InitializeOptions opens it, so the Get
		/// methods depend on that call having happened first.
		/// </summary>
		private ISqlDataSession  readSession   = null;
		/// <summary>
		/// Created on first use by GetWriteSession with auto-commit switched off. Every delete,
		/// insert, drop and create runs through it inside an explicit transaction.
		/// </summary>
		private ISqlDataSession  writeSession  = null;

		/// <summary>
		/// Static, so all storage instances with the same ProviderId share one CacheKeyBuilder and
		/// therefore the same lock objects. Entries are added under lock(keyBuilders) and are never
		/// removed.
		/// </summary>
		private static TypedHashtable<string, CacheKeyBuilder>  keyBuilders = new TypedHashtable<string, CacheKeyBuilder>();
		/// <summary>
		/// Per-instance shortcut to this provider's entry in keyBuilders, filled on the first
		/// QueryMetaObject or QueryMetaValue call and reused afterwards.
		/// </summary>
		private CacheKeyBuilder keyBuilder = null;


	  	/// <summary>
	  	/// Builds the five cache table descriptions from the connection's cache catalog and schema
	  	/// and the optional prefix. No session is opened here; InitializeOptions does that.
	  	/// </summary>
	  	public DbMetadataStorage(IDataSession hx, string prefix) : base(hx)
		{
			cacheCatalog = this.Connection.GetConnectionProperty("cachecatalog");
			cacheSchema = this.Connection.GetConnectionProperty("cacheschema");
			// The prefix is joined with an underscore unless StringUtil.Xh holds for it. A prefix
			// of "app" gives names such as app_sys_metadata_status; when Xh holds, the plain name
			// sys_metadata_status is used.
			string prx = StringUtil.Xh(prefix) ? "" : prefix + "_";
			
			statusTable     = new StatusTable(new SqlTable(cacheCatalog, cacheSchema, prx + "sys_metadata_status"));
			columnTable     = new ColumnTable(new SqlTable(cacheCatalog, cacheSchema, prx + "sys_metadata_columns"));
			objectTable     = new ObjectTable(new SqlTable(cacheCatalog, cacheSchema, prx + "sys_metadata_objects"));
			indexTable      = new IndexTable(new SqlTable(cacheCatalog, cacheSchema, prx + "sys_metadata_indexes"));
			parameterTable  = new ParameterTable(new SqlTable(cacheCatalog, cacheSchema, prx + "sys_metadata_spparams"));

			readSession   = null;
			writeSession  = null;
		}

		/// <summary>
		/// Opens the read session, then makes sure the five cache tables exist. The write session
		/// is reset so GetWriteSession opens a new one when EnsureCacheTables or a later Set call
		/// needs it.
		/// </summary>
		public override void InitializeOptions()
		{
		   base.InitializeOptions();
		   readSession = this.Connection.GetQueryBuilder(true);
		   readSession.Connect();
		   writeSession = null;

		   // Serializes the existence check and table creation when several threads share this
		   // instance, so two of them do not try to create the same cache table at once.
		   lock(this)
		   {
		      EnsureCacheTables(readSession, new CacheTableBase[] {statusTable, objectTable, columnTable, parameterTable, indexTable});
		   }
		}

		/// <summary>
		/// Disconnects whichever sessions were opened. The fields keep their references afterwards.
		/// </summary>
		public override void ResetState()
		{
		   if(readSession != null)
			   readSession.Disconnect();
		   if(writeSession != null)
			   writeSession.Disconnect();
		}

	    /// <summary>
	    /// Invalidates part of the cache inside one write transaction. With s4 "ROOT", all five
	    /// cache tables are dropped; of the code shown, only EnsureCacheTables, run from
	    /// InitializeOptions, creates them again. With s4 "TABLE", s5 chooses what to clear for the
	    /// table named by s1, s2 and s3. Any other s4 value commits an empty transaction.
	    /// </summary>
	    public override void LoadMetaData(string s1, string s2, string s3, string s4, string s5)
	    {
		   ISqlDataSession da = GetWriteSession();
		   // A failure to begin is wrapped in LogException before the main try starts, so no
		   // rollback is tried for a transaction that never opened.
		   try
		   {
			   da.BeginTransaction();
		   }
		   catch(Exception e)
		   {
			   throw new LogException("DbMetadataStorage"
								   , "Error while beginning transaction: "
								   + StringUtil.qD(e)
								   , e);
		   }
		   try
		   {
			  // A null s4 throws here inside the try, so the exception is logged and the
			  // transaction is rolled back before it reaches the caller.
			  if(s4.Equals("ROOT"))
			  {
				  QueryExecution a1;

				  // Each drop gets its own QueryExecution, closed in finally whether or not the
				  // drop succeeds. The first drop that fails skips the remaining drops and rolls
				  // the whole transaction back, so either every table is dropped or none is.
				  a1 = statusTable.GetDropStatement();
				  try
				  {
					  a1.Execute(da);
				  }
				  finally
				  {
					  a1.Close();
				  }

				  a1 = objectTable.GetDropStatement();
				  try
				  {
					  a1.Execute(da);
				  }
				  finally
				  {
					  a1.Close();
				  }

				  a1 = columnTable.GetDropStatement();
				  try
				  {
					  a1.Execute(da);
				  }
				  finally
				  {
					  a1.Close();
				  }

				  a1 = indexTable.GetDropStatement();
				  try
				  {
					  a1.Execute(da);
				  }
				  finally
				  {
					  a1.Close();
				  }

				  a1 = parameterTable.GetDropStatement();
				  try
				  {
					  a1.Execute(da);
				  }
				  finally
				  {
					  a1.Close();
				  }
			  }
			  else if(s4.Equals("TABLE"))
			  {
				  // Only a null s5 is rejected. An s5 other than "*", "INDEXES" or "COLUMNS"
				  // clears nothing, but the transaction still commits.
				  if(s5 == null)
				  {
					  throw ErrorFactory.o("DbMetadataStorage"
									  , "Not Support."
									  );
				  }
				  if(s5.Equals("*"))
				  {
					  // Passing null arrays makes WriteColumns and WriteIndexes delete the cached
					  // rows and clear the matching status rows without writing an "E" status, so
					  // a later lookup finds neither rows nor a status for this table. A null s3
					  // widens the row delete to every table matching s1 and s2.
					  WriteColumns(da
							  , s1
							  , s2
							  , s3
							  , null
							  );
					  this.WriteIndexes(da
						, s1
						, s2
						, s3
						, null
					  );
				  }
				  else if(s5.Equals("INDEXES"))
				  {
					  this.WriteIndexes(da
						, s1
						, s2
						, s3
						, null
					  );
				  }
				  else if(s5.Equals("COLUMNS"))
				  {
					  WriteColumns(da
							  , s1
							  , s2
							  , s3
							  , null
							  );
				  }
			  }
			  // Commit is the last step of the try, so any failure before it reaches the catch and
			  // nothing from this call is kept.
			  da.CommitTransaction();
		   }
		   catch(Exception e)
		   {
			   // On failure the error is logged and a rollback is tried; a failing rollback is
			   // only logged. The original exception is then rethrown with throw; so its stack
			   // trace is kept. Every Set method below handles failures the same way.
			   if(Logger != null)
			   {
				   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while insert IndexInfo into the cache database. " + StringUtil.qD(e)
					);
			   }
			   try
			   {
				   da.RollbackTransaction();
			   }
			   catch(Exception)
			   {
				   if(Logger != null)
				   {
					   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while rollback transaction. " + StringUtil.qD(e)
					   );
				   }
			   }
			   throw;
		   }
	    }

	  /// <summary>
	  /// Returns cached catalogs, an empty array when the status marks the catalog list as empty,
	  /// or null when neither rows nor such a status exist. No filter applies, so
	  /// CreateCatalogSelect reads every CATALOG row ordered by Index.
	  /// </summary>
	  public override CatalogInfo[] GetCatalogs()
	  {
		 CatalogInfo[] list = null;

		 QueryExecution a1 = objectTable.CreateCatalogSelect();
		 IResultSet rs;
		 try
		 {
			 // ReadCatalogs must consume the result set before a1.Close in finally releases it. An
			 // expired cache makes ReadCatalogs throw MetadataException, which is not caught here
			 // and passes to the caller.
			 rs = a1.Execute(readSession);
			 list = objectTable.ReadCatalogs(rs);
		 }
		 finally
		 {
			 a1.Close();
		 }
		 // A null or empty result falls through to the status check, because an empty select
		 // cannot tell a list stored as empty from one never stored.
		 if((list != null)
				 && list.Length > 0)
			 return list;
		 
		 string tn;
		 
		 // HasFullMetadata chooses between GetGlobalStatus, which fixes the status keys for each
		 // kind, and GetStatus with the keys given here. Both branches look up a row with null
		 // catalog, schema and name.
		 if(DataConnectionHelper.HasFullMetadata(Connection, "Catalogs"))
		 {
			tn = this.GetGlobalStatus("Catalogs"
					, null
					, null	
					);
		}else
		{
			tn = this.GetStatus(null, null, null
					, "ROOT"
					, "CATALOG"
					);
		}
		// An "E" status accepted by StringUtil.sx becomes an empty array; otherwise null is
		// returned.
		if(StringUtil.sx("E", tn))
			return new CatalogInfo[0];
		return null;
	  }
	  
	  /// <summary>
	  /// Same read-then-status pattern as GetCatalogs. A null catalog adds no CatalogName filter,
	  /// so schemas of every catalog are returned. The scoped status lookup uses catalog exactly as
	  /// passed.
	  /// </summary>
	  public override SchemaInfo[] GetSchemas(string catalog)
	  {
		 SchemaInfo[] list = null;

		 QueryExecution a1 = objectTable.CreateSchemaSelect(catalog);
		 IResultSet rs;
		 try
		 {
			 rs = a1.Execute(readSession);
			 list = objectTable.ReadSchemas(rs);
		 }
		 finally
		 {
			 a1.Close();
		 }
		 if((list != null)
				 && list.Length > 0)
			 return list;
		 
		 string tn;
		 
		 if(DataConnectionHelper.HasFullMetadata(Connection, "Schemas"))
		 {
			tn = this.GetGlobalStatus("Schemas"
					, null
					, null	
					);
			}else
			{
				tn = this.GetStatus(catalog, null, null
						, "CATALOG"
						, "SCHEMA"
						);
			}
		 if(StringUtil.sx("E", tn))
			return new SchemaInfo[0];
		 else return null; 
	  }
	  
	  /// <summary>
	  /// Catalog and schema are resolved first, so both the select and the status lookup use
	  /// whatever ResolveCatalog and ResolveSchema return. table narrows the select by Name when
	  /// non-null, and type is always added as a Type filter.
	  /// </summary>
	  public override TableInfo[] GetTables(String catalog, String schema, String table, String type)
	  {
		 catalog = this.ResolveCatalog(catalog);
		 schema = this.ResolveSchema(schema);

		 TableInfo[] list = null;

		 QueryExecution a1 = objectTable.CreateTableSelect(catalog, schema, table, type);
		 IResultSet rs;
		 try
		 {
			 rs = a1.Execute(readSession);
			 list = objectTable.ReadTables(rs);
		 }
		 finally
		 {
			 a1.Close();
		 }
		 if((list != null)
				 && list.Length > 0)
			 return list;
		 
		 string tn;
		 
		 // GetTableKind turns type into "T" or "V", which picks the "Tables" or "Views"
		 // full-metadata flag. Under full metadata the global status with subtype type is read.
		 // Otherwise the SCHEMA status for this catalog and schema with subtype type is read.
		 string tt = this.GetTableKind(type);
		 if(DataConnectionHelper.HasFullMetadata(Connection, tt.Equals("T") ? "Tables" : "Views"))
		 {
			tn = this.GetGlobalStatus("Tables"
					, type
					, null	
					);
		 }else
		 {
			tn = this.GetStatus(catalog, schema, null
					, "SCHEMA"
					, type
					);
		 }
		 if(StringUtil.sx("E", tn))
			return new TableInfo[0];
		 else return null; 
	  }
	  
	  /// <summary>
	  /// Same pattern for procedures: resolved catalog and schema, and an optional Name filter. The
	  /// status lookup ignores proc and reads the SCHEMA/PROCEDURE row for the whole schema, so one
	  /// "E" recorded for the schema also answers a lookup for a single procedure name.
	  /// </summary>
	  public override SpInfo[] GetProcedures(string catalog, string schema, string proc)
	  {
		 catalog = this.ResolveCatalog(catalog);
		 schema = this.ResolveSchema(schema);

		SpInfo[] list = null;

		 QueryExecution a1 = objectTable.CreateProcedureSelect(catalog, schema, proc);
		 IResultSet rs;
		 try
		 {
			 rs = a1.Execute(readSession);
			 list = objectTable.ReadProcedures(rs);
		 }
		 finally
		 {
			 a1.Close();
		 }
		 if((list != null)
				 && list.Length > 0)
			 return list;
		 
		 string tn;
		 
		 if(DataConnectionHelper.HasFullMetadata(Connection, "Procedures"))
		 {
			tn = this.GetGlobalStatus("Procedures"
					, null
					, null	
					);
		 }else
		{
			tn = this.GetStatus(catalog, schema, null
					, "SCHEMA"
					, "PROCEDURE"
					);
		}
		if(StringUtil.sx("E", tn))
			return new SpInfo[0];
		return null;
	  }
	  
  	  /// <summary>
  	  /// Reads the columns of one table, or of every table when table is null, because
  	  /// CreateColumnSelect filters only on non-null keys. Expiry is judged from the first row's
  	  /// CreateTime. The scoped status is TABLE/COLUMNS keyed by the table name.
  	  /// </summary>
  	  public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
	  {
		 catalog = this.ResolveCatalog(catalog);
		 schema = this.ResolveSchema(schema);

		ColumnInfo[] list = null;

		 QueryExecution a1 = columnTable.CreateColumnSelect(catalog, schema, table);
		 IResultSet rs;
		 try
		 {
			 rs = a1.Execute(readSession);
			 list = columnTable.ReadColumns(rs);
		 }
		 finally
		 {
			 a1.Close();
		 }
		 if((list != null)
				 && list.Length > 0)
			 return list;
		 
		 string tn;
		 
		 if(DataConnectionHelper.HasFullMetadata(Connection, "Columns"))
		 {
			tn = this.GetGlobalStatus("Columns"
					, null
					, null	
					);
			}else
		 {
		 	tn = this.GetStatus(catalog, schema, table,
						 "TABLE"
						 , "COLUMNS"
						 );
		 }
		 if(StringUtil.sx("E", tn))
			return new ColumnInfo[0];
		 else return null; 
	  }	
	  
	  /// <summary>
	  /// Reads the parameters of one procedure, or of every procedure in scope when proc is null,
	  /// ordered by Index. The scoped status is PROCEDURE/PROCEDUREPARAMETERS keyed by proc.
	  /// </summary>
	  public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string proc)
	  {
		 catalog = this.ResolveCatalog(catalog);
		 schema = this.ResolveSchema(schema);

		 SpParameterInfo[] list = null;

		 QueryExecution a1 = parameterTable.CreateParameterSelect(catalog, schema, proc);
		 IResultSet rs;
		 try
		 {
			 rs = a1.Execute(readSession);
			 list = parameterTable.ReadParameters(rs);
		 }
		 finally
		 {
			 a1.Close();
		 }
		 if((list != null)
				 && list.Length > 0)
			 return list;
		 
		 string tn;
		 
		 if(DataConnectionHelper.HasFullMetadata(Connection, "Procedures"))
		 {
			tn = this.GetGlobalStatus("Procedures"
					, null
					, null	
					);
		 }else
		{
			tn = this.GetStatus(catalog, schema, proc
					, "PROCEDURE"
					, "PROCEDUREPARAMETERS"
					);
		}
		if(StringUtil.sx("E", tn))
			return new SpParameterInfo[0];
		return null;
	  }
	  
	  /// <summary>
	  /// indexTable is an IndexTable, and CreateColumnSelect is the method it inherits from
	  /// ColumnTable. Because IndexTable replaces columnSelect, the select reads the index cache
	  /// table with CatalogName, SchemaName and TableName filters for whichever keys are non-null.
	  /// </summary>
	  public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
	  {
		 catalog = this.ResolveCatalog(catalog);
		 schema = this.ResolveSchema(schema);

		IndexInfo[] list = null;

		 QueryExecution a1 = indexTable.CreateColumnSelect(catalog, schema, table);
		 IResultSet rs;
		 try
		 {
			 rs = a1.Execute(readSession);
			 list = indexTable.ReadIndexes(rs);
		 }
		 finally
		 {
			 a1.Close();
		 }
		 if((list != null)
				 && list.Length > 0)
			 return list;
		 
		 string tn;
		 
		 if(DataConnectionHelper.HasFullMetadata(Connection, "Indexes"))
		 {
			tn = this.GetGlobalStatus("Indexes"
					, null
					, null	
					);
			}else
		{
			tn = this.GetStatus(catalog, schema, table,
						"TABLE"
						, "INDEXES"
						 );
		}
		 if(StringUtil.sx("E", tn))
			return new IndexInfo[0];
		 else return null; 
	  }
	  
	  /// <summary>
	  /// Replaces every cached catalog. All CATALOG rows are deleted and the new list is
	  /// batch-inserted. ROOT status rows with null keys and the listed subtype are deleted, and a
	  /// ROOT/CATALOG row is written with "F" for a non-empty list or "E" for a null or empty one.
	  /// </summary>
	  public override void SetCatalogs(CatalogInfo[] li)
	  {
		   ISqlDataSession da = GetWriteSession();
		   try
		   {
			   da.BeginTransaction();
		   }
		   catch(Exception e)
		   {
			   throw new LogException("DbMetadataStorage"
								   , "Error while beginning transaction: "
								   + StringUtil.qD(e)
								   , e);
		   }
		   try
		   {
				// Locking the status and object tables is best effort. If da is not a
				// DataAccessBase2, or LockTables throws, the exception is swallowed and the writes
				// go ahead without table locks.
				RecordList<SqlTable> tcs = new RecordList<SqlTable>();
				tcs.Add(statusTable.GetTable());
				tcs.Add(objectTable.GetTable());
				try
				{
					((DataAccessBase2)da).LockTables(tcs
							, DataAccessBase2.maximumVerbosity
							);
				}
				catch(Exception)
				{
				}

				// The catalog delete has no key filter, so every CATALOG row is removed, even when
				// li is null or empty.
				QueryExecution a1 = objectTable.CreateCatalogDelete();
			  try
			  {
			  a1.Execute(da);
			  }
			  finally
			  {
			  a1.Close();
			  }

			  // New rows are written only when da implements IBatchOperationMgr. Otherwise the
			  // list is not stored, although the delete has already run.
			  if(li != null
					  && li.Length > 0)
			  {
				  SqlParser sqlp = objectTable.GetCatalogInsertParser();
				  if(da is IBatchOperationMgr)
				  {
						// The four parameter objects are built once and refilled for each row. p3
						// holds a single FlexibleDateTime.Now() taken here, so every row written
						// by this call shares one CreateTime, and checking the first row's
						// CreateTime covers the whole set.
						QueryParameter qp0 = new QueryParameter("p0"
								, 11
								, null);
						QueryParameter qp1 = new QueryParameter("p1"
								, 16
								, null);
						QueryParameter qp2 = new QueryParameter("p2"
								, 16
								, null);
						QueryParameter qp3 = new QueryParameter("p3"
								, 6
								, FlexibleDateTime.Now()
								);
						QueryParameterCollection qpc = new QueryParameterCollection(4);
						qpc.Add(qp0);
						qpc.Add(qp1);
						qpc.Add(qp2);
						qpc.Add(qp3);
						IBatchOperationMgr boc = (IBatchOperationMgr)da;
						ExtraInfoSerializer hh = new ExtraInfoSerializer();
						for(int idx=0; idx < li.Length; idx++)
						{
							// Index is 1-based and follows input order: the first catalog gets 1
							// and the third gets 3. The catalog select sorts by Index, so readers
							// get the list back in the order it was given.
							qp0.SetValue(1 + idx);
							qp1.SetValue(li[idx].GetCatalogName());
							// The whole CatalogInfo is serialized into ExtraInfo. ReadCatalogs
							// passes that text to ParseNames when it rebuilds each entry.
							qp2.SetValue(hh.Serialize(li[idx]));
							boc.AddBatch(sqlp, qpc);
						}
						  // ClearBatch is in finally, so it runs whether or not ExecuteBatch
						  // throws.
						  try
						  {
							boc.ExecuteBatch();
						  }
						  finally
						  {
							boc.ClearBatch();
						  }
					}
			  }
			
		   RecordList<String> al1 = new RecordList<String>();
		   al1.Add("Catalogs");
		   // The delete matches Type ROOT, null catalog, schema and name, and the subtypes in al1,
		   // before the new status row is inserted.
		   a1 = statusTable.CreateDeleteForSubtypes(
		   		null, null, null, 
		   		"ROOT", al1
		   	);
		   try
		   {
		   a1.Execute(da);
		   }
		   finally
		   {
		   a1.Close();
		   }
		   // fv is "F" when at least one catalog was given, and "E" for a null or empty list. "E"
		   // is the value GetCatalogs tests with StringUtil.sx.
		   String fv = (li != null && li.Length > 0) ? "F" : "E";
		   a1 = statusTable.CreateStatusInsert(
				null, null, null, 
				  "ROOT"
				, "CATALOG"
				, fv
				);
		   try
		   {
		   a1.Execute(da);
		   }
		   finally
		   {
		   a1.Close();
		   }
		   
				// Unlocking is also best effort and runs only on the success path. On failure the
				// catch rolls back without calling UnlockTables.
				try
				{
					((DataAccessBase2)da).UnlockTables();
				}
				catch(Exception)
				{
				}
			   da.CommitTransaction();
		   }
		   catch(Exception e)
		   {
			   if(Logger != null)
			   {
				   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while insert CatalogInfo into the cache database. " + StringUtil.qD(e)
					);
			   }
			   try
			   {
				   da.RollbackTransaction();
			   }
			   catch(Exception)
			   {
				   if(Logger != null)
				   {
					   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while rollback transaction. " + StringUtil.qD(e)
					   );
				   }
			   }
			   throw;
		   }
	  }
	  
	  /// <summary>
	  /// Replaces the cached schemas of one catalog. Rows are written with each SchemaInfo's own
	  /// CatalogName. Status rows use the resolved catalog, or a null catalog under full schema
	  /// metadata.
	  /// </summary>
	  public override void SetSchemas(string catalog, SchemaInfo[] rm)
	  {
		   ISqlDataSession da = GetWriteSession();
		   try
		   {
			   da.BeginTransaction();
		   }
		   catch(Exception e)
		   {
			   throw new LogException("DbMetadataStorage"
								   , "Error while beginning transaction: "
								   + StringUtil.qD(e)
								   , e);
		   }
		   try
		   {
				RecordList<SqlTable> tcs = new RecordList<SqlTable>();
				tcs.Add(statusTable.GetTable());
				tcs.Add(objectTable.GetTable());
				try
				{
					((DataAccessBase2)da).LockTables(tcs
							, DataAccessBase2.maximumVerbosity
							);
				}
				catch(Exception)
				{
				}

				// A null catalog adds no CatalogName filter, so SCHEMA rows of every catalog are
				// deleted.
				QueryExecution a1 = objectTable.CreateSchemaDelete(catalog);
			  try
			  {
			  a1.Execute(da);
			  }
			  finally
			  {
			  a1.Close();
			  }

			  if(rm != null
					  && rm.Length > 0)
			  {
				  SqlParser sqlp = objectTable.GetSchemaInsertParser();
				  if(da is IBatchOperationMgr)
				  {
						QueryParameter qp0 = new QueryParameter("p0"
								, 11
								, null);
						QueryParameter qp1 = new QueryParameter("p1"
								, 16
								, null);
						QueryParameter qp2 = new QueryParameter("p2"
								, 16
								, null);
						QueryParameter qp3 = new QueryParameter("p3"
								, 16
								, null);
						QueryParameter qp4 = new QueryParameter("p4"
								, 6
								, FlexibleDateTime.Now()
								);
						QueryParameterCollection qpc = new QueryParameterCollection(5);
						qpc.Add(qp0);
						qpc.Add(qp1);
						qpc.Add(qp2);
						qpc.Add(qp3);
						qpc.Add(qp4);
						IBatchOperationMgr boc = (IBatchOperationMgr)da;
						ExtraInfoSerializer hh = new ExtraInfoSerializer();
						for(int idx=0; idx < rm.Length; idx++)
						{
							// Index restarts at 1 on every call, so schemas of different catalogs
							// written by separate calls share Index values; the schema select
							// sorts by Index only.
							qp0.SetValue(1 + idx);
							qp1.SetValue(rm[idx].GetCatalogName());
							qp2.SetValue(rm[idx].GetSchemaName());
							qp3.SetValue(hh.Serialize(rm[idx]));
							boc.AddBatch(sqlp, qpc);
						}
						  try
						  {
							boc.ExecuteBatch();
						  }
						  finally
						  {
							boc.ClearBatch();
						  }
					}
			  }
			
		   // Under full schema metadata the status row is keyed with a null catalog. Otherwise it
		   // is keyed by the resolved catalog.
		   if(DataConnectionHelper.HasFullMetadata(Connection, "Schemas"))
		   {
			   catalog = null;
		   }else
		   {
			   catalog = this.ResolveCatalog(catalog);
		   }
		   RecordList<String> al1 = new RecordList<String>();
		   al1.Add("SCHEMA");
		   a1 = statusTable.CreateDeleteForSubtypes(
		   		catalog, null, null, 
		   		"CATALOG", al1
		   	);
		   try
		   {
		   a1.Execute(da);
		   }
		   finally
		   {
		   a1.Close();
		   }
		   String fv = (rm != null && rm.Length > 0) ? "F" : "E";
		   a1 = statusTable.CreateStatusInsert(
				catalog, null, null, 
				  "CATALOG"
				, "SCHEMA"
				, fv
				);
		   try
		   {
		   a1.Execute(da);
		   }
		   finally
		   {
		   a1.Close();
		   }
		   
				try
				{
					((DataAccessBase2)da).UnlockTables();
				}
				catch(Exception)
				{
				}
			   
			   da.CommitTransaction();
		   }
		   catch(Exception e)
		   {
			   if(Logger != null)
			   {
				   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while insert CatalogInfo into the cache database. " + StringUtil.qD(e)
					);
			   }
			   try
			   {
				   da.RollbackTransaction();
			   }
			   catch(Exception)
			   {
				   if(Logger != null)
				   {
					   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while rollback transaction. " + StringUtil.qD(e)
					   );
				   }
			   }
			   throw;
		   }
	  }
	  
	  /// <summary>
	  /// Replaces cached tables or views in a catalog and schema. CreateTableDelete receives type
	  /// as its Name filter and allowPatterns as its Type filter, and null arguments drop those
	  /// filters, widening the delete. Status rows change only when type is null; with a non-null
	  /// type, only the table rows are replaced.
	  /// </summary>
	  public override void SetTables(string catalog, string schema, string type, string allowPatterns
			  , TableInfo[] tis)
	  {
		   ISqlDataSession da = GetWriteSession();
		   try
		   {
			   da.BeginTransaction();
		   }
		   catch(Exception e)
		   {
			   throw new LogException("DbMetadataStorage"
								   , "Error while beginning transaction: "
								   + StringUtil.qD(e)
								   , e);
		   }
		   try
		   {
				RecordList<SqlTable> tcs = new RecordList<SqlTable>();
				tcs.Add(statusTable.GetTable());
				tcs.Add(objectTable.GetTable());
				try
				{
					((DataAccessBase2)da).LockTables(tcs
							, DataAccessBase2.maximumVerbosity
							);
				}
				catch(Exception)
				{
				}

				QueryExecution a1 = objectTable.CreateTableDelete(catalog, schema, type, allowPatterns);
			  try
			  {
			  a1.Execute(da);
			  }
			  finally
			  {
			  a1.Close();
			  }

				// cnt counts rows actually queued. Entries can be skipped by the catalog and
				// schema checks, and cnt then decides both whether ExecuteBatch runs and whether
				// the status becomes "F".
				int cnt = 0;
			  if(tis != null
					  && tis.Length > 0)
			  {
				  SqlParser sqlp = objectTable.GetTableInsertParser();
				  if(da is IBatchOperationMgr)
				  {
						QueryParameter qp0 = new QueryParameter("p0"
								, 11
								, null);
						QueryParameter qp1 = new QueryParameter("p1"
								, 16
								, null);
						QueryParameter qp2 = new QueryParameter("p2"
								, 16
								, null);
						QueryParameter qp3 = new QueryParameter("p3"
								, 16
								, null);
						QueryParameter qp4 = new QueryParameter("p4"
								, 16
								, null);
						QueryParameter qp5 = new QueryParameter("p5"
								, 16
								, null);
						QueryParameter qp6 = new QueryParameter("p6"
								, 16
								, null);
						QueryParameter qp7 = new QueryParameter("p7"
								, 3
								, null);
						QueryParameter qp8 = new QueryParameter("p8"
								, 16
								, null);
						QueryParameter qp9 = new QueryParameter("p9"
								, 6
								, FlexibleDateTime.Now()
								);
							QueryParameterCollection qpc = new QueryParameterCollection(10);
							qpc.Add(qp0);
							qpc.Add(qp1);
							qpc.Add(qp2);
							qpc.Add(qp3);
							qpc.Add(qp4);
							qpc.Add(qp5);
							qpc.Add(qp6);
							qpc.Add(qp7);
							qpc.Add(qp8);
							qpc.Add(qp9);
						  IBatchOperationMgr boc = (IBatchOperationMgr)da;
						  ExtraInfoSerializer hh = new ExtraInfoSerializer();
						for(int idx=0; idx < tis.Length; idx++)
						{
							String tcat = tis[idx].GetCatalogName();
							// An entry is skipped only when the provider lacks catalog support, a
							// catalog was requested, and StringUtil.sx rejects the entry's catalog
							// against it. The schema check works the same way with
							// SupportsSchemas.
							if(!(SupportsCatalogs
									|| catalog == null
									|| StringUtil.sx(tcat, catalog)))
							{
								continue;
							}
							String tsh = tis[idx].GetSchemaName();
							if(!(SupportsSchemas
									|| schema == null
									|| StringUtil.sx(tsh, schema)))
							{
								continue;
							}
							// Index comes from the input position, not from cnt, so skipped
							// entries leave gaps. With three tables and the second one skipped,
							// Index values 1 and 3 are written and cnt ends at 2.
							qp0.SetValue(1 + idx);
							qp1.SetValue(tcat);
							qp2.SetValue(tsh);
							qp3.SetValue(tis[idx].GetTableName());
							qp4.SetValue(tis[idx].GetTableType());
							qp5.SetValue(tis[idx].GetProperties());
							qp6.SetValue(tis[idx].GetRemark());
							qp7.SetValue(tis[idx].GetIsHidden());
							qp8.SetValue(hh.Serialize(tis[idx]));
							boc.AddBatch(sqlp, qpc);
							
							cnt++;
						}
						  try
						  {
						  // When every entry was skipped no batch is executed, but ClearBatch
						  // still runs.
						  if(cnt > 0)
						  boc.ExecuteBatch();
						  }
						  finally
						  {
						  boc.ClearBatch();
						  }
					}
			  }
			
		   if(type == null)
		   {
			   // allowPatterns, not type (null on this path), decides between the "Tables" and
			   // "Views" full-metadata flags.
			   string tt = this.GetTableKind(allowPatterns);
			   bool isT = DataConnectionHelper.HasFullMetadata(Connection, tt.Equals("T") ? "Tables" : "Views");
			   // Under full metadata the keys are nulled and status rows for every
			   // RestrictionValues subtype are replaced. Otherwise only the allowPatterns subtype
			   // is replaced, for the resolved catalog and schema.
			   if(isT)
			   {
				   schema = null;
				   catalog = null;
					a1 = statusTable.CreateDeleteForSubtypes(
							catalog, schema, null 
							, "SCHEMA"
							, RestrictionValues
						);
			   }else
			   {
				   	catalog = this.ResolveCatalog(catalog);
					schema = this.ResolveSchema(schema);
					RecordList<String> al1 = new RecordList<String>();
					al1.Add(allowPatterns);
					a1 = statusTable.CreateDeleteForSubtypes(
					   catalog, schema, null 
					 , "SCHEMA"
					 , al1
					);
			   }
		   	try
		   	{
			   a1.Execute(da);
		   	}
			finally
			{
			a1.Close();
			}

		   if(tis != null)
		   {
			   String fv;
			   // "E" is written both for an empty array and when every entry was filtered out. A
			   // null tis leaves the old status deleted with no new row.
			   if(tis.Length > 0 && cnt > 0)
			   {
				   fv = "F";
			   }else
			   {
				   fv = "E";
			   }
			   if(isT)
			   {
					// One status row is written for each RestrictionValues entry, all with the
					// same fv and null keys.
					for(int idx=0; idx < RestrictionValues.CountItems(); idx++)
					{
					a1 = statusTable.CreateStatusInsert(
							catalog, schema, null 
							, "SCHEMA"
							, RestrictionValues.GetAt(idx)
						   , fv
						);
				   	try
				   	{
					a1.Execute(da);
				   	}
					finally
					{
					a1.Close();
					}
					}
			   }else
			   {
			   a1 = statusTable.CreateStatusInsert(
					catalog, schema, null 
					  , "SCHEMA"
					  , allowPatterns
					, fv
					);
				   try
				   {
				   a1.Execute(da);
				   }
				   finally
				   {
				   a1.Close();
				   }
			   }
		   }
		   }
				try
				{
					((DataAccessBase2)da).UnlockTables();
				}
				catch(Exception)
				{
				}
			   da.CommitTransaction();
		   }
		   catch(Exception e)
		   {
			   if(Logger != null)
			   {
				   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while insert TableInfo into the cache database. " + StringUtil.qD(e)
					);
			   }
			   try
			   {
				   da.RollbackTransaction();
			   }
			   catch(Exception)
			   {
				   if(Logger != null)
				   {
					   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while rollback transaction. " + StringUtil.qD(e)
					   );
				   }
			   }
			   throw;
		   }
	  }
	  
	  /// <summary>
	  /// Replaces cached procedures for a catalog, a schema and, when given, one name. Status rows
	  /// change only when proc is null, so a list for a single procedure updates rows but leaves
	  /// the SCHEMA/PROCEDURE status as it was.
	  /// </summary>
	  public override void SetProcedures(string catalog, string schema, string proc, SpInfo[] sis)
	  {
		   ISqlDataSession da = GetWriteSession();
		   try
		   {
			   da.BeginTransaction();
		   }
		   catch(Exception e)
		   {
			   throw new LogException("DbMetadataStorage"
								   , "Error while beginning transaction: "
								   + StringUtil.qD(e)
								   , e);
		   }
		   try
		   {
				RecordList<SqlTable> tcs = new RecordList<SqlTable>();
				tcs.Add(statusTable.GetTable());
				tcs.Add(objectTable.GetTable());
				try
				{
					((DataAccessBase2)da).LockTables(tcs
							, DataAccessBase2.maximumVerbosity
							);
				}
				catch(Exception)
				{
				}

				// Null arguments drop their filter, so a null proc deletes every cached procedure
				// in the given catalog and schema.
				QueryExecution a1 = objectTable.CreateProcedureDelete(catalog, schema, proc);
			  try
			  {
			  a1.Execute(da);
			  }
			  finally
			  {
			  a1.Close();
			  }

			  if(sis != null
					  && sis.Length > 0)
			  {
				  SqlParser sqlp = objectTable.GetProcedureInsertParser();
				  if(da is IBatchOperationMgr)
				  {
						// p0 to p6 fill Index, CatalogName, SchemaName, Name, Type, Description
						// and ExtraInfo of the procedure insert in that order, and p7 fills
						// CreateTime.
						QueryParameter qp0 = new QueryParameter("p0"
								, 11
								, null);
						QueryParameter qp1 = new QueryParameter("p1"
								, 16
								, null);
						QueryParameter qp2 = new QueryParameter("p2"
								, 16
								, null);
						QueryParameter qp3 = new QueryParameter("p3"
								, 16
								, null);
						QueryParameter qp4 = new QueryParameter("p4"
								, 16
								, null);
						QueryParameter qp5 = new QueryParameter("p5"
								, 16
								, null);
						QueryParameter qp6 = new QueryParameter("p6"
								, 16
								, null);
						QueryParameter qp7 = new QueryParameter("p7"
								, 6
								, FlexibleDateTime.Now()
								);
							QueryParameterCollection qpc = new QueryParameterCollection(10);
							qpc.Add(qp0);
							qpc.Add(qp1);
							qpc.Add(qp2);
							qpc.Add(qp3);
							qpc.Add(qp4);
							qpc.Add(qp5);
							qpc.Add(qp6);
							qpc.Add(qp7);
						  IBatchOperationMgr boc = (IBatchOperationMgr)da;
						  ExtraInfoSerializer hh = new ExtraInfoSerializer();
						for(int idx=0; idx < sis.Length; idx++)
						{
							qp0.SetValue(1 + idx);
							qp1.SetValue(sis[idx].GetCatalogName());
							qp2.SetValue(sis[idx].GetSchemaName());
							qp3.SetValue(sis[idx].GetProcedureName());
							qp4.SetValue(sis[idx].GetProcedureType());
							qp5.SetValue(sis[idx].GetDescription());
							qp6.SetValue(hh.Serialize(sis[idx]));
							boc.AddBatch(sqlp, qpc);
						}
						  try
						  {
						  boc.ExecuteBatch();
						  }
						  finally
						  {
						  boc.ClearBatch();
						  }
					}
			  }
			
		   // Status is rewritten only for a whole-schema load. Under full procedure metadata the
		   // status row is keyed with null catalog and schema; otherwise it uses the resolved
		   // values.
		   if(proc == null)
		   {
			   bool isT = DataConnectionHelper.HasFullMetadata(Connection, "Procedures");
			   if(isT)
			   {
					catalog = null;
					schema = null;
			   }else
			   {
					catalog = this.ResolveCatalog(catalog);
					schema = this.ResolveSchema(schema);
			   }
			   	RecordList<String> ll = new RecordList<String>();
				ll.Add("PROCEDURE");
				a1 = statusTable.CreateDeleteForSubtypes(
				   catalog, schema, null 
				 , "SCHEMA"
				 , ll
				);
		   	try
		   	{
			   a1.Execute(da);
		   	}
			finally
			{
			a1.Close();
			}

			   String fv = (sis != null && sis.Length > 0) ? "F" : "E";
				   a1 = statusTable.CreateStatusInsert(
						catalog, schema, null 
						  , "SCHEMA"
						  , "PROCEDURE"
						, fv
						);
				   try
				   {
				   a1.Execute(da);
				   }
				   finally
				   {
				   a1.Close();
				   }
			}
				try
				{
					((DataAccessBase2)da).UnlockTables();
				}
				catch(Exception)
				{
				}
			   da.CommitTransaction();
		   }
		   catch(Exception e)
		   {
			   if(Logger != null)
			   {
				   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while insert TableInfo into the cache database. " + StringUtil.qD(e)
					);
			   }
			   try
			   {
				   da.RollbackTransaction();
			   }
			   catch(Exception)
			   {
				   if(Logger != null)
				   {
					   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while rollback transaction. " + StringUtil.qD(e)
					   );
				   }
			   }
			   throw;
		   }
	  }
	  
	  /// <summary>
	  /// Wraps WriteColumns in one transaction, with the status and column tables locked on a
	  /// best-effort basis. WriteColumns does the delete, the insert and the status work.
	  /// </summary>
	  public override void SetColumns(string catalog, string schema, string table, ColumnInfo[] ci)
	  {
		   ISqlDataSession da = GetWriteSession();
		   try
		   {
			   da.BeginTransaction();
		   }
		   catch(Exception e)
		   {
			   throw new LogException("DbMetadataStorage"
								   , "Error while beginning transaction: "
								   + StringUtil.qD(e)
								   , e);
		   }
		   try
		   {
				RecordList<SqlTable> tcs = new RecordList<SqlTable>();
				tcs.Add(statusTable.GetTable());
				tcs.Add(columnTable.GetTable());
				try
				{
					((DataAccessBase2)da).LockTables(tcs
							, DataAccessBase2.maximumVerbosity
							);
				}
				catch(Exception)
				{
				}
				this.WriteColumns(da, catalog, schema, table, ci);

				try
				{
					((DataAccessBase2)da).UnlockTables();
				}
				catch(Exception)
				{
				}
			   da.CommitTransaction();
		   }
		   catch(Exception e)
		   {
			   if(Logger != null)
			   {
				   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while insert ColumnInfo into the cache database. " + StringUtil.qD(e)
					);
			   }
			   try
			   {
				   da.RollbackTransaction();
			   }
			   catch(Exception)
			   {
				   if(Logger != null)
				   {
					   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while rollback transaction. " + StringUtil.qD(e)
					   );
				   }
			   }
			   throw;
		   }
	  }
	  
	  /// <summary>
	  /// Replaces the cached parameters of one procedure. Null keys widen the delete, because
	  /// CreateParameterDelete skips null filters. Rows keep the keys carried by each
	  /// SpParameterInfo, while status rows use the resolved catalog and schema.
	  /// </summary>
	  public override void SetProcedureParameters(string catalog, string schema, string proc, SpParameterInfo[] pms)
	  {
		   ISqlDataSession da = GetWriteSession();
		   try
		   {
			   da.BeginTransaction();
		   }
		   catch(Exception e)
		   {
			   throw new LogException("DbMetadataStorage"
								   , "Error while beginning transaction: "
								   + StringUtil.qD(e)
								   , e);
		   }
		   try
		   {
				RecordList<SqlTable> tcs = new RecordList<SqlTable>();
				tcs.Add(statusTable.GetTable());
				tcs.Add(parameterTable.GetTable());
				try
				{
					((DataAccessBase2)da).LockTables(tcs
							, DataAccessBase2.maximumVerbosity
							);
				}
				catch(Exception)
				{
				}
				// Null keys drop their filter, as in the other delete builders.
				QueryExecution a1 = parameterTable.CreateParameterDelete(catalog, schema, proc);
			  try
			  {
			  a1.Execute(da);
			  }
			  finally
			  {
			  a1.Close();
			  }
			  if(pms != null
					  && pms.Length > 0)
			  {
				  SqlParser sqlp = parameterTable.GetParameterInsertParser();
				  if(da is IBatchOperationMgr)
				  {
						// p0 is the 1-based Index and p1 the parameter's own ordinal. The select
						// sorts by Index, so readers get the parameters back in input order.
						QueryParameter qp0 = new QueryParameter("p0"
								, 11
								, null);
						QueryParameter qp1 = new QueryParameter("p1"
								, 11
								, null);
						QueryParameter qp2 = new QueryParameter("p2"
								, 16
								, null);
						QueryParameter qp3 = new QueryParameter("p3"
								, 16
								, null);
						QueryParameter qp4 = new QueryParameter("p4"
								, 16
								, null);
						QueryParameter qp5 = new QueryParameter("p5"
								, 16
								, null);
						QueryParameter qp6 = new QueryParameter("p6"
								, 16
								, null);
						QueryParameter qp7 = new QueryParameter("p7"
								, 11
								, null);
						QueryParameter qp8 = new QueryParameter("p8"
								, 11
								, null);
						QueryParameter qp9 = new QueryParameter("p9"
								, 11
								, null);
						QueryParameter qp10 = new QueryParameter("p10"
								, 11
								, null);
						QueryParameter qp11 = new QueryParameter("p11"
								, 11
								, null);
						QueryParameter qp12 = new QueryParameter("p12"
								, 3
								, null);
						QueryParameter qp13 = new QueryParameter("p13"
								, 3
								, null);
						QueryParameter qp14 = new QueryParameter("p14"
								, 16
								, null);
						QueryParameter qp15 = new QueryParameter("p15"
								, 16
								, null);
						QueryParameter qp16 = new QueryParameter("p16"
								, 16
								, null);
						QueryParameter qp17 = new QueryParameter("p17"
								, 6
								, FlexibleDateTime.Now()
								);
							QueryParameterCollection qpc = new QueryParameterCollection(18);
							qpc.Add(qp0 );
							qpc.Add(qp1 );
							qpc.Add(qp2 );
							qpc.Add(qp3 );
							qpc.Add(qp4 );
							qpc.Add(qp5 );
							qpc.Add(qp6 );
							qpc.Add(qp7 );
							qpc.Add(qp8 );
							qpc.Add(qp9 );
							qpc.Add(qp10);
							qpc.Add(qp11);
							qpc.Add(qp12);
							qpc.Add(qp13);
							qpc.Add(qp14);
							qpc.Add(qp15);
							qpc.Add(qp16);
							qpc.Add(qp17);
						IBatchOperationMgr boc = (IBatchOperationMgr)da;
						ExtraInfoSerializer hh = new ExtraInfoSerializer();
						for(int idx=0; idx < pms.Length; idx++)
						{
							  SpParameterInfo sp = pms[idx];
							  qp0.SetValue(1 + idx);
							  qp1.SetValue(sp.GetOrdinal());
							  qp2.SetValue(sp.GetId());
							  qp3.SetValue(sp.GetCatalogName());
							  qp4.SetValue(sp.GetSchemaName());
							  qp5.SetValue(sp.GetProcedureName());
							  qp6.SetValue(sp.GetParameterName());
							  qp7.SetValue(sp.GetParamType());
							  qp8.SetValue(sp.GetDataType());
							  qp9.SetValue(sp.GetColumnSize());
							  qp10.SetValue(sp.GetPrecision());
							  qp11.SetValue(sp.GetScale());
							  qp12.SetValue(sp.GetIsNullable());
							  qp13.SetValue(sp.GetIsRequired());
							  qp14.SetValue(sp.GetDataTypeName());
							  qp15.SetValue(sp.GetDescription());
							  qp16.SetValue(hh.Serialize(sp));
							boc.AddBatch(sqlp, qpc);
						}
						  try
						  {
						  boc.ExecuteBatch();
						  }
						  finally
						  {
						  boc.ClearBatch();
						  }
					}
			  }
			
		   // Keys are resolved only after the row delete, which used the raw arguments, and before
		   // the status statements are built.
		   catalog = this.ResolveCatalog(catalog);
		   schema = this.ResolveSchema(schema);
		   // Under full SPParameters metadata the status rows use null keys; otherwise they use
		   // the resolved catalog, schema and proc.
		   bool isT = DataConnectionHelper.HasFullMetadata(Connection, "SPParameters");
		   if(isT)
		   {
				a1 = statusTable.CreateStatusDelete(
					null, null, null 
					  , "PROCEDURE"
					  , new string[] {"PROCEDUREPARAMETERS"}
				);
		   }else
		   {
				a1 = statusTable.CreateStatusDelete(
					catalog, schema, proc 
					  , "PROCEDURE"
					  , new string[] {"PROCEDUREPARAMETERS"}
				);
		   }
		   try
		   {
			   a1.Execute(da);
		   }
		   finally
		   {
			   a1.Close();
		   }
		
		   // Only an empty, non-null array records an "E" status. A non-empty list records no
		   // status row in this block.
		   if(pms != null && pms.Length == 0)
		   {
		   if(isT)
		   {
				a1 = statusTable.CreateStatusInsert(
					null, null, null 
					  , "PROCEDURE"
					  , "PROCEDUREPARAMETERS"
					, "E"
				);
		   }else
		   {
				a1 = statusTable.CreateStatusInsert(
					catalog, schema, proc 
					  , "PROCEDURE"
					  , "PROCEDUREPARAMETERS"
					, "E"
				);
		   }
		   }
		   	try
		   	{
			   a1.Execute(da);
		   	}
			finally
			{
			a1.Close();
			}
				try
				{
					((DataAccessBase2)da).UnlockTables();
				}
				catch(Exception)
				{
				}
			   da.CommitTransaction();
		   }
		   catch(Exception e)
		   {
			   if(Logger != null)
			   {
				   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while insert SpParameterInfo into the cache database. " + StringUtil.qD(e)
					);
			   }
			   try
			   {
				   da.RollbackTransaction();
			   }
			   catch(Exception)
			   {
				   if(Logger != null)
				   {
					   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while rollback transaction. " + StringUtil.qD(e)
					   );
				   }
			   }
			   throw;
		   }
	  }
	  
	  /// <summary>
	  /// Same shape as SetColumns, locking the status and index tables around WriteIndexes.
	  /// </summary>
	  public override void SetIndexes(string catalog, string schema, string table, IndexInfo[] iis)
	  {
		   ISqlDataSession da = GetWriteSession();
		   try
		   {
			   da.BeginTransaction();
		   }
		   catch(Exception e)
		   {
			   throw new LogException("DbMetadataStorage"
								   , "Error while beginning transaction: "
								   + StringUtil.qD(e)
								   , e);
		   }
		   try
		   {
				RecordList<SqlTable> tcs = new RecordList<SqlTable>();
				tcs.Add(statusTable.GetTable());
				tcs.Add(indexTable.GetTable());
				try
				{
					((DataAccessBase2)da).LockTables(tcs
							, DataAccessBase2.maximumVerbosity
							);
				}
				catch(Exception)
				{
				}
				this.WriteIndexes(da, catalog, schema, table, iis);

				try
				{
					((DataAccessBase2)da).UnlockTables();
				}
				catch(Exception)
				{
				}
			   da.CommitTransaction();
		   }
		   catch(Exception e)
		   {
			   if(Logger != null)
			   {
				   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while insert IndexInfo into the cache database. " + StringUtil.qD(e)
					);
			   }
			   try
			   {
				   da.RollbackTransaction();
			   }
			   catch(Exception)
			   {
				   if(Logger != null)
				   {
					   Logger.Log(1
						   , "DbMetadataStorage"
						   , "Error while rollback transaction. " + StringUtil.qD(e)
					   );
				   }
			   }
			   throw;
		   }
	  }

	  /// <summary>
	  /// Returns the bitwise OR of LongConstants.ZeroValue and LongConstants.OneValue; no cache
	  /// table is queried.
	  /// </summary>
	  public override long GetRecordCount()
	  {
		  return LongConstants.ZeroValue
		  				| LongConstants.OneValue;
	  }

	  /// <summary>
	  /// Returns a lock object for one metadata scope. The arguments are reordered to
	  /// ResolveMetadata's order of type, catalog, schema, name.
	  /// </summary>
	  public override object QueryMetaObject(
		 string catalog, 
		 string schema, 
		 string name,
		 string type)
	  {
		  if(keyBuilder == null)
		  {
			  // Double-checked creation. The unlocked test lets later calls skip the lock, and the
			  // second test under lock(keyBuilders) keeps two racing threads from each storing a
			  // builder for the same ProviderId.
			  if(!keyBuilders.ContainsKey(ProviderId))
			  {
				  lock(keyBuilders)
				  {
					  if(!keyBuilders.ContainsKey(ProviderId))
					  {
						  keyBuilders.Put(ProviderId, new CacheKeyBuilder(Connection));
					  }
				  }
			  }
			  keyBuilder = keyBuilders.GetItem(ProviderId);
		  }
		 return keyBuilder.ResolveMetadata(type,
			catalog,
			schema,
			name);
	  }

	  /// <summary>
	  /// Gets the same per-provider builder as QueryMetaObject, but GetSyncRoot ignores its
	  /// arguments and returns one object shared by every caller of that builder.
	  /// </summary>
	  public override object QueryMetaValue(
		 string catalog, 
		 string schema, 
		 string name,
		 string type)
	  {
		  if(keyBuilder == null)
		  {
			  if(!keyBuilders.ContainsKey(ProviderId))
			  {
				  lock(keyBuilders)
				  {
					  if(!keyBuilders.ContainsKey(ProviderId))
					  {
						  keyBuilders.Put(ProviderId, new CacheKeyBuilder(Connection));
					  }
				  }
			  }
			  keyBuilder = keyBuilders.GetItem(ProviderId);
		  }
		 return keyBuilder.GetSyncRoot(catalog,
			schema,
			name,
			type);
	  }

	//##########################################################
	//                         Internal
	//##########################################################

	  private void WriteColumns(ISqlDataSession da
			, String catalog
		  , String schema
		  , String table
		  , ColumnInfo[] ci
		  )
	  {
		 // Deletes the cached columns matching whichever of catalog, schema and table are non-null
		 // (all columns when all three are null) before inserting, so one table's columns are
		 // replaced as a whole. The caller owns the transaction and the locks.
		 QueryExecution a1 = columnTable.CreateColumnDelete(catalog, schema, table);
		 try
		  {
		 a1.Execute(da);
		  }
		  finally
		  {
		  a1.Close();
		  }

		   SqlParser sqlp; 
		  if(ci != null
				  && ci.Length > 0)
		  {
		  	// columnTable is typed ColumnTable, so this calls its new GetCreateStatement, which
		  	// returns the INSERT parser. Through a CacheTableBase reference the same name yields
		  	// the CREATE TABLE statement, which is what EnsureCacheTables uses.
		  	sqlp = columnTable.GetCreateStatement();
			if(da is IBatchOperationMgr)
			{
				// p0 to p19 follow the column insert order from Ordinal through ExtraInfo, and p20
				// is the shared CreateTime. The column insert has no Index column, and the column
				// select sets no sort columns.
				QueryParameter qp0 = new QueryParameter("p0"
					, 11
					, null);
				QueryParameter qp1 = new QueryParameter("p1"
					, 16
					, null);
				QueryParameter qp2 = new QueryParameter("p2"
					, 16
					, null);
				QueryParameter qp3 = new QueryParameter("p3"
					, 16
					, null);
				QueryParameter qp4 = new QueryParameter("p4"
					, 16
					, null);
				QueryParameter qp5 = new QueryParameter("p5"
					, 11
					, null);
				QueryParameter qp6 = new QueryParameter("p6"
					, 11
					, null);
				QueryParameter qp7 = new QueryParameter("p7"
					, 11
					, null);
				QueryParameter qp8 = new QueryParameter("p8"
					, 11
					, null);
				QueryParameter qp9 = new QueryParameter("p9"
					, 11
					, null);
				QueryParameter qp10 = new QueryParameter("p10"
					, 3
					, null);
				QueryParameter qp11 = new QueryParameter("p11"
					, 3
					, null);
				QueryParameter qp12 = new QueryParameter("p12"
					, 3
					, null);
				QueryParameter qp13 = new QueryParameter("p13"
					, 3
					, null);
				QueryParameter qp14 = new QueryParameter("p14"
					, 3
					, null);
				QueryParameter qp15 = new QueryParameter("p15"
					, 3
					, null);
				QueryParameter qp16 = new QueryParameter("p16"
					, 3
					, null);
				QueryParameter qp17 = new QueryParameter("p17"
					, 16
					, null);
				QueryParameter qp18 = new QueryParameter("p18"
					, 16
					, null);
				QueryParameter qp19 = new QueryParameter("p19"
					, 16
					, null);
				QueryParameter qp20 = new QueryParameter("p20"
					, 6
					, FlexibleDateTime.Now()
					);
				QueryParameterCollection qpc = new QueryParameterCollection(21);
				qpc.Add(qp0);
				qpc.Add(qp1);
				qpc.Add(qp2);
				qpc.Add(qp3);
				qpc.Add(qp4);
				qpc.Add(qp5);
				qpc.Add(qp6);
				qpc.Add(qp7);
				qpc.Add(qp8);
				qpc.Add(qp9);
				qpc.Add(qp10);
				qpc.Add(qp11);
				qpc.Add(qp12);
				qpc.Add(qp13);
				qpc.Add(qp14);
				qpc.Add(qp15);
				qpc.Add(qp16);
				qpc.Add(qp17);
				qpc.Add(qp18);
				qpc.Add(qp19);
				qpc.Add(qp20);
				IBatchOperationMgr boc = (IBatchOperationMgr)da;
				ExtraInfoSerializer hh = new ExtraInfoSerializer();
				for(int idx=0; idx < ci.Length; idx++)
				{
				  ColumnInfo cmi = ci[idx];
				  qp0.SetValue(cmi.GetOrdinal());
				  qp1.SetValue(cmi.GetCatalogName());
				  qp2.SetValue(cmi.GetSchemaName());
				  qp3.SetValue(cmi.GetTableName());
				  qp4.SetValue(cmi.GetColumnName());
				  qp5.SetValue(cmi.GetColumnSize());
				  qp6.SetValue(cmi.GetPrecision());
				  qp7.SetValue(cmi.GetScale());
				  qp8.SetValue(cmi.GetDataType());
				  qp9.SetValue(cmi.GetBinaryDataType());
				  qp10.SetValue(cmi.GetIsDbGenerated());
				  qp11.SetValue(cmi.GetIsOwnedByDB());
				  qp12.SetValue(cmi.GetIsHidden());
				  qp13.SetValue(cmi.GetIsNullable());
				  qp14.SetValue(cmi.GetIsReadonly());
				  qp15.SetValue(cmi.GetIsKey());
				  qp16.SetValue(cmi.GetIsAutoIncrement());
				  qp17.SetValue(cmi.GetDescription());
				  qp18.SetValue(cmi.GetReference());
				  qp19.SetValue(hh.Serialize(cmi));
				  boc.AddBatch(sqlp, qpc);
				}
				  try
				  {
				  boc.ExecuteBatch();
				  }
				  finally
				  {
				  boc.ClearBatch();
				  }
			}
		  }
		
		   // Keys are resolved only after the row delete, which matched on the raw arguments.
		   catalog = this.ResolveCatalog(catalog);
		   schema = this.ResolveSchema(schema);
		   // Under full column metadata the TABLE/COLUMNS status is cleared and written with null
		   // keys. Otherwise it uses this catalog, schema and table.
		   bool isT = DataConnectionHelper.HasFullMetadata(Connection, "Columns");
		   if(isT)
		   {
				a1 = statusTable.CreateStatusDelete(
						null, null, null
						, "TABLE", new string[] {"COLUMNS"}
					);
		   }else
		   {
				a1 = statusTable.CreateStatusDelete(
						catalog, schema, 
						  table 
						, "TABLE", new string[] {"COLUMNS"}
					);
		   }
			try
			{
			a1.Execute(da);
			}
			finally
			{
			a1.Close();
			}

		   // Only an empty, non-null array writes "E". Non-empty input leaves no status row, and a
		   // null array only clears it.
		   if(ci != null && ci.Length == 0)
		   {
			   if(isT)
			   {
				a1 = statusTable.CreateStatusInsert(
					null, null, null 
					  , "TABLE", "COLUMNS"
					, "E"
					);
			   }else
			   {
				a1 = statusTable.CreateStatusInsert(
					catalog, schema, table 
					  , "TABLE", "COLUMNS"
					, "E"
					);
			   }
			   	try
			   	{
				a1.Execute(da);
			   	}
				finally
				{
				a1.Close();
				}
		   }
	  }
	
	  private void WriteIndexes(ISqlDataSession da
			, String catalog
		  , String schema
		  , String table
		  , IndexInfo[] iis
		  )
	  {
		 // Same replace sequence as WriteColumns, run against the index table. The status rows
		 // here always use the resolved keys, with no full-metadata branch.
		 QueryExecution a1 = indexTable.CreateColumnDelete(catalog, schema, table);
		 try
		  {
		 a1.Execute(da);
		  }
		  finally
		  {
		  a1.Close();
		  }

		   SqlParser sqlp;
		  if(iis != null
				  && iis.Length > 0)
		  {
		  	// Resolves to ColumnTable.GetCreateStatement, which IndexTable inherits, so it returns
		  	// the index INSERT parser.
		  	sqlp = indexTable.GetCreateStatement();
			if(da is IBatchOperationMgr)
			{
				// The thirteen parameters are reached by position through qpc.Get rather than
				// through local variables. p12 carries the one CreateTime shared by all rows of
				// this call.
				QueryParameterCollection qpc = new QueryParameterCollection(13);
				qpc.Add(new QueryParameter("p0"
					, 11
					, null));
				qpc.Add(new QueryParameter("p1"
					, 11
					, null));
				qpc.Add(new QueryParameter("p2"
					, 16
					, null));
				qpc.Add(new QueryParameter("p3"
					, 16
					, null));
				qpc.Add(new QueryParameter("p4"
					, 16
					, null));
				qpc.Add(new QueryParameter("p5"
					, 16
					, null));
				qpc.Add(new QueryParameter("p6"
					, 16
					, null));
				qpc.Add(new QueryParameter("p7"
					, 16
					, null));
				qpc.Add(new QueryParameter("p8"
					, 3
					, null));
				qpc.Add(new QueryParameter("p9"
					, 3
					, null));
				qpc.Add(new QueryParameter("p10"
					, 11
					, null));
				qpc.Add(new QueryParameter("p11"
					, 16
					, null));
				qpc.Add(new QueryParameter("p12"
					, 6
					, FlexibleDateTime.Now()
					));
				IBatchOperationMgr boc = (IBatchOperationMgr)da;
				ExtraInfoSerializer hh = new ExtraInfoSerializer();
				for(int idx=0; idx < iis.Length; idx++)
				{
				  IndexInfo ii = iis[idx];
				  // Index here is the 0-based position, so the first index entry gets 0. The
				  // catalog, schema, table and procedure writers start at 1.
				  qpc.Get(0).SetValue(idx);
				  qpc.Get(1).SetValue(ii.GetOrdinal());
				  qpc.Get(2).SetValue(ii.GetCatalogName());
				  qpc.Get(3).SetValue(ii.GetSchemaName());
				  qpc.Get(4).SetValue(ii.GetTableName());
				  qpc.Get(5).SetValue(ii.GetColumnName());
				  qpc.Get(6).SetValue(ii.GetIndexName());
				  qpc.Get(7).SetValue(ii.GetSortOrder());
				  qpc.Get(8).SetValue(ii.GetIsUnique());
				  qpc.Get(9).SetValue(ii.GetIsprimary());
				  qpc.Get(10).SetValue(ii.GetType());
				  qpc.Get(11).SetValue(hh.Serialize(ii));
				  boc.AddBatch(sqlp, qpc);
				}
				  try
				  {
				  boc.ExecuteBatch();
				  }
				  finally
				  {
				  boc.ClearBatch();
				  }
			}
		  }

		   // The status keys are resolved after the row delete, which used the raw arguments.
		   catalog = this.ResolveCatalog(catalog);
		   schema = this.ResolveSchema(schema);

			a1 = statusTable.CreateStatusDelete(
					catalog, schema, 
					  table 
					, "TABLE", new string[] {"INDEXES"}
				);
			try
			{
			a1.Execute(da);
			}
			finally
			{
			a1.Close();
			}

		   if(iis != null && iis.Length == 0)
		   {
				a1 = statusTable.CreateStatusInsert(
					catalog, schema, table 
					  , "TABLE", "INDEXES"
					, "E"
					);
			   	try
			   	{
				a1.Execute(da);
			   	}
				finally
				{
				a1.Close();
				}
		   }
	  }

	  /// <summary>
	  /// Creates any of the given cache tables that are missing and sets each table's expiry
	  /// window. A table counts as present when db.GetColumns returns at least one column for it.
	  /// All missing tables are created in one write transaction, and any failure there rolls back
	  /// and throws EngineException.
	  /// </summary>
	  private void EnsureCacheTables(IDataAccess db, CacheTableBase[] tcs)
	  {
	    long ctm = 0;
	    // DbCacheExpireTime is read in minutes and turned into milliseconds: 30 gives 30 * 60 *
	    // 1000 = 1,800,000. Zero or a negative value keeps ctm at 0, which switches CheckExpiry
	    // off.
	    long ctt = Connection.GetIntProperty("DbCacheExpireTime", 0);
	    if(ctt > 0)
	    {
			ctm = ctt * 60 * 1000;
	    }
		 RecordList<CacheTableBase> lst = new RecordList<CacheTableBase>();
		 for(int idx=0; idx < tcs.Length; idx++)
		 {
			 bool r = false;
			 CacheTableBase aL = tcs[idx];
			 try
			 {
				 // The expiry is set before the existence lookup, so it also applies to tables
				 // whose lookup fails.
				 aL.SetExpireTime(ctm);
				 EvdeFen.Sql.ColumnInfo[] cis = 
						 db.GetColumns(aL.GetTable().GetCatalog()
								 , aL.GetTable().GetSchema()
								 , aL.GetTable().GetName()
								 );
				 // A null or empty column array counts as missing, the same as a lookup that
				 // throws.
				 r = (cis != null
						 && cis.Length > 0
						 );
			 }
			 catch(Exception e)
			 {
				if(Logger != null)
				{
					// A failed lookup is only logged as a warning; the table is then queued for
					// creation.
					Logger.Log(2
							, "DbMetadataStorage"
							, "Warning. It's unable to find the table " 
							+ aL.GetTable().GetFullName()
							+ ". \r\n"
							+ StringUtil.qD(e)
							);
				}
			 }
			 if(!r)
			 {
				if(lst == null)
				{
					lst = new RecordList<CacheTableBase>();
				}
				lst.Add(aL);
			 }
		 }
		 if(lst != null)
		 {
		 	// This block runs even when no table is missing, so InitializeOptions always obtains
		 	// the write session, and GetWriteSession's checks apply at start-up.
		 	ISqlDataSession da = GetWriteSession();
		 	try
		 	{
		 		da.BeginTransaction();
		 	}
		 	catch(Exception e)
		 	{
		 		throw new EngineException("DbMetadataStorage"
		 				, "Unable to create cache tables. " + StringUtil.qD(e)
		 				, e);
		 	}
		 	try
		 	{
			for(int idx=0; idx < lst.CountItems(); idx++)
			{
				CacheTableBase aL = lst.GetAt(idx);
				// aL is typed CacheTableBase, so this is the base CREATE TABLE statement, even for
				// ColumnTable and IndexTable, which hide the method.
				QueryExecution se = aL.GetCreateStatement();
				try
				{
				se.Execute(da);
				}
				finally
				{
				se.Close();
				}
			}
			// Commit happens only after every CREATE has succeeded, so the missing tables are
			// created together or not at all.
			da.CommitTransaction();
		 	}
		 	catch(Exception e)
		 	{
			   if(Logger != null)
			   {
				   Logger.Log(1
						   , "DbMetadataStorage"
						   , StringUtil.qD(e)
					);
			   }
			   try
			   {
				   da.RollbackTransaction();
			   }
			   catch(Exception)
			   {
				   if(Logger != null)
				   {
					   Logger.Log(1
						   , "DbMetadataStorage"
						   , StringUtil.qD(e)
					   );
				   }
			   }
				// The exception thrown wraps the original failure e, not any rollback error.
				throw new EngineException("DbMetadataStorage"
						, "Unable to create cache tables. " + StringUtil.qD(e)
						, e);
		 	}
		 }
	  }

	  /// <summary>
	  /// Returns "T" when StringUtil.sQ gives a non-negative result for TableTypes and t, and "V"
	  /// otherwise. Callers use it to choose between the "Tables" and "Views" full-metadata flags.
	  /// </summary>
	  private string GetTableKind(string t)
	  {
		 return StringUtil.sQ(TableTypes, t) > -1 ? "T" : "V";
	  }

	  /// <summary>
	  /// Selects the Status column for the exact key set; null keys match only NULL cells through
	  /// IS NULL. Returns the first row's value, or null when no row matches. The value is read
	  /// before a1 is closed in finally.
	  /// </summary>
	  private string GetStatus(
	  					  string tcat,
	  					  string tsh,
	  					  string ttb, string type, string type2)
	  {
		  QueryExecution a1 = statusTable.CreateStatusSelect(tcat, tsh, ttb, type, type2);
		  IResultSet rs;
		  try
		  {
		  rs = a1.Execute(readSession);
		  if(rs.Next())
		  {
		  	return (string)rs.GetValue(0, 16);
		  }
		  }
		  finally
		  {
		  a1.Close();
		  }
		  return null;
	  }
	  
	  /// <summary>
	  /// Looks up the global status row with null catalog, schema and name. Only the kinds
	  /// shown are handled; any other itp throws.
	  /// </summary>
	  private string GetGlobalStatus(String itp, String table, String type)
	  {
		  QueryExecution a1;
		  if(itp.Equals("Catalogs"))
		  {
		  	a1 = statusTable.CreateStatusSelect(null, null, null, "Root", "CATALOG");
		  }else
		  if(itp.Equals("Schemas"))
		  {
		  	a1 = statusTable.CreateStatusSelect(null, null, null, "Catalog", "SCHEMA");
		  }else
		  if(itp.Equals("Tables"))
		  {
		  	// For Tables, the subtype comes from the table argument, which GetTables fills with
		  	// its type.
		  	a1 = statusTable.CreateStatusSelect(null, null, null, "SCHEMA", table);
		  }else
		  if(itp.Equals("Columns"))
		  {
		  	a1 = statusTable.CreateStatusSelect(null, null, null, "TABLE", "COLUMNS");
		  }else
		  if(itp.Equals("Procedures"))
		  {
		  	a1 = statusTable.CreateStatusSelect(null, null, null, "SCHEMA", "PROCEDURE");
		  }else
		  if(itp.Equals("Indexes"))
		  {
		  	a1 = statusTable.CreateStatusSelect(null, null, null, "TABLE", "INDEXES");
		  }else
		  {
		  	throw new Exception("Unsupported.");
		  }
		  IResultSet rs;
		  try
		  {
		  rs = a1.Execute(readSession);
		  if(rs.Next())
		  {
		  	return (string)rs.GetValue(0, 16);
		  }
		  }
		  finally
		  {
		  a1.Close();
		  }
		  return null;
	  }

	/// <summary>
	/// Creates the write session on the first call and reuses it afterwards. A connection failure
	/// becomes a LogException.
	/// </summary>
	private ISqlDataSession GetWriteSession()
	{
		if(writeSession == null)
		{
			try
			{
				writeSession = Connection.GetQueryBuilder(true);
				writeSession.Connect();
			}
			catch(Exception e)
			{
				throw new LogException("DbMetadataStorage"
						, "Error while connect to the write realDb: " +
						StringUtil.qD(e)
						, e);
			}
			// A false GetTable3().h rejects the session with the message below, which is both
			// logged and thrown.
			if(!writeSession.GetTable3().h)
			{
				String tcs = "The realDB doesn't support transaction! The metadata cache failed!";
				if(Logger != null)
				{
					Logger.Log(1
						, "DbMetadataStorage"
						, tcs
					);
				}
				throw new LogException("DbMetadataStorage"
						, tcs);
			}
			try
			{
				// With auto-commit off, every write waits for an explicit CommitTransaction, which
				// is what lets the catch blocks undo an entire Set call.
				writeSession.SetAutoCommit(false);
			}
			catch(Exception e)
			{
				throw new LogException("DbMetadataStorage"
						, "Unable to disable the auto-commit feature. " + StringUtil.qD(e)
						, e);
			}
		}
		return writeSession;
	}

	  /// <summary>
	  /// Base for the five cache tables. It holds the table reference, its column definitions and
	  /// prebuilt CREATE and DROP statements, plus helpers that the subclass constructors call to
	  /// build select, delete and insert templates.
	  /// </summary>
	  internal abstract class CacheTableBase
	  {
	     /// <summary>
	     /// version and edition come from ProviderConfig and are written as literals into every
	     /// insert template that the subclasses build.
	     /// </summary>
	     protected 
		  readonly string version = ProviderConfig.GetProperty("Version");
	     protected 
		  readonly string edition = ProviderConfig.GetProperty("Edition");
	     protected
		  SqlTable  table     = null;
	     protected 
		  SqlCollection<SqlColumnDefinition> columnDefinitions  = null;
	     protected
		  SqlDropStatement dropStatement   = null;
	     protected
		  SqlCreateTableStatement createStatement = null;
		
		/// <summary>
		/// Expiry window in milliseconds, set by EnsureCacheTables; 0 or less disables CheckExpiry.
		/// </summary>
		protected long expireTime = 0;

	     public void SetExpireTime(long expire)
		 {
		    this.expireTime = expire;
		 }
		 
		 public SqlTable GetTable()
		 {
			 return this.table;
		 }
		 
		 /// <summary>
		 /// Each call wraps createStatement in a new QueryExecution with no parameters, so every
		 /// execution has its own statement and result set to close.
		 /// </summary>
		 public QueryExecution GetCreateStatement()
		 {
		    return new QueryExecution(
				   new SqlParser(createStatement)
				 , new QueryParameterCollection()
				 );
		 }

		 public QueryExecution GetDropStatement()
		 {
		    return new QueryExecution(
				   new SqlParser(dropStatement)
				 , new QueryParameterCollection()
				 );
		 }

		/// <summary>
		/// Builds a select on this table. criteria_cols[i] pairs with criteria_vals[i] by position,
		/// so criteria_vals must be at least as long. Conditions are joined with AND, and every
		/// sort column is ascending.
		/// </summary>
		protected SqlSelectStatement BuildSelect(
				   string[] columns
				 , string[] criteria_cols
				 , object[] criteria_vals
				 , string[] sorts
				 )
		{
		  SqlSelectStatement stmt = new SqlSelectStatement();
		  stmt.SetTable(table);
		  SqlCollection<SqlColumn> scs = new SqlCollection<SqlColumn>(columns.Length);
		  for(int i=0; i < columns.Length; i++)
		  {
			  scs.Add(new SqlGeneralColumn(columns[i]));
		  }
		  stmt.SetColumns(scs);

		  if(criteria_cols != null
				  && criteria_cols.Length > 0)
		  {
		  	RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		  	for(int i=0; i < criteria_cols.Length; i++)
		  	{
		  	   // A string value becomes a string-literal equality and an SqlExpression is compared
		  	   // as given. A value of any other type adds no condition for its column.
		  	   object ov = criteria_vals[i];
		  	   if(ov is String)
		  	   {
		  	   	crs.Add(new SqlCriteria(
					new SqlGeneralColumn(criteria_cols[i])
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , (String)ov)
			   	  ));
		  	   }
		  	   else if(ov is SqlExpression)
		  	   {
		  	   	crs.Add(new SqlCriteria(
					new SqlGeneralColumn(criteria_cols[i])
					, ComparisonType.EQUAL
					, (SqlExpression)ov)
			   	  );
		  	   }
		  	}
		  	stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		  }

		  if(sorts != null && sorts.Length > 0)
		  {
			  SqlCollection<SqlOrderSpec> sqs = new SqlCollection<SqlOrderSpec>();
		  	  for(int i=0; i < sorts.Length; i++)
		  	  {
		  	   sqs.Add(new SqlOrderSpec(
					new SqlGeneralColumn(sorts[i])
					, SortOrder.Asc
					, false
					, false
			   	  ));
		  	   }
		  	   stmt.SetOrderBy(sqs);
		  }
		  
		  return stmt;
		}
	  /// <summary>
	  /// Same criteria rules as BuildSelect. With null criteria the statement gets no condition;
	  /// the subclasses build such templates to reuse the table reference and add filters on each
	  /// call.
	  /// </summary>
	  protected SqlDeleteStatement BuildDelete(
				   string[] criteria_cols
				 , object[] criteria_vals
				 )
	  {
		  SqlDeleteStatement stmt = new SqlDeleteStatement();
		  stmt.SetTable(table);
		  if(criteria_cols != null && criteria_cols.Length > 0)
		  {
		  	RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		  	for(int i=0; i < criteria_cols.Length; i++)
		  	{
		  	   object ov = criteria_vals[i];
		  	   if(ov is String)
		  	   {
		  	   	crs.Add(new SqlCriteria(
					new SqlGeneralColumn(criteria_cols[i])
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , (String)ov)
			   	  ));
		  	   }
		  	   else if(ov is SqlExpression)
		  	   {
		  	   	crs.Add(new SqlCriteria(
					new SqlGeneralColumn(criteria_cols[i])
					, ComparisonType.EQUAL
					, (SqlExpression)ov)
			   	  );
		  	   }
		  	}
		  	stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		  }
		  return stmt;
	  }
	  
	  /// <summary>
	  /// Pairs columns[i] with values[i]. The loop runs over columns.Length, so values past that
	  /// count are not read.
	  /// </summary>
	  protected SqlInsertStatement BuildInsert(
				   string[] columns
				 , object[] values
				 )
	  {
		  SqlInsertStatement stmt = new SqlInsertStatement();
	      stmt.SetTable(table);
		  SqlCollection<SqlColumn> scs = new SqlCollection<SqlColumn>(columns.Length);
		  for(int i=0; i < columns.Length; i++)
		  {
			  object ov = values[i];
			  // null inserts an SQL NULL, a string becomes a literal, and an SqlValueExpression
			  // such as "@p3" is used as given. A value of any other type leaves its column out of
			  // the insert.
			  if(ov == null)
			  {
				  scs.Add(new SqlGeneralColumn(columns[i]
						  , new SqlValueExpression(SqlValue.GetNullValueInstance())
						  )
						  );
			  }
			  else if(ov is string)
			  {
				  scs.Add(
						  new SqlGeneralColumn(columns[i],
							  new SqlValueExpression(
										SqlValueType.STRING
									  , (string)ov
									  )
							  )
				);
			  }
			   else if(ov is SqlValueExpression)
			   {
				  scs.Add(
						  new SqlGeneralColumn(columns[i],
							  (SqlValueExpression)ov
							  )
				);
			   }
		  }
		  stmt.SetColumns(scs);
		  
		  return stmt;
	  }

	  /// <summary>
	  /// Stores name, type name and size text as given; a null size such as the one used for INT or
	  /// TIMESTAMP columns is passed on unchanged.
	  /// </summary>
	  protected SqlColumnDefinition CreateColumnDefinition(
				   String cn
				 , String tf
				 , String cs
				 )
	  {
		 SqlColumnDefinition t = new SqlColumnDefinition();
		 t.ColumnName = cn;
		 t.DataType = tf;
		 t.ColumnSize = cs;
		 return t;
	  }
	  
	  /// <summary>
	  /// Returns dv for a null cell. Unlike ReadBool and ReadInt there is no DBNull test before the
	  /// string cast.
	  /// </summary>
	  protected string ReadString(IResultSet rs, int l, string dv)
	  {
		  String val = (String)rs.GetValue(l, 16);
			if(val == null)
			  return dv;
		  return val;
	  }


		 /// <summary>
		 /// Returns dv when the cell is null or DBNull, and otherwise unboxes it. A cell holding
		 /// any other type throws InvalidCastException; ReadInt behaves the same way.
		 /// </summary>
		 protected bool ReadBool(IResultSet rs, int l, bool dv)
		 {
		  Object val = rs.GetValue(l, 3);
		  if(val == null || val == System.DBNull.Value)
		  {
		  	return dv;
		  }
		  return (bool)val;
		 }

		 protected int ReadInt(IResultSet rs, int l, int dv)
		 {
		  Object val = rs.GetValue(l, 11);
		  if(val == null || val == System.DBNull.Value)
		  {
		  	return dv;
		  }
		  return (int)val;
		 }
		 
		/// <summary>
		/// Throws MetadataException when val is a FlexibleDateTime older than the window. With
		/// expireTime 1,800,000, a CreateTime of t milliseconds fails once now exceeds t +
		/// 1,800,000. Values that are not FlexibleDateTime, including null, pass, and expireTime
		/// &lt;= 0 skips the check.
		/// </summary>
		protected void CheckExpiry(Object val)
		{
			if(expireTime <= 0)
				return;
			if(val is FlexibleDateTime)
			{
				long nw = (FlexibleDateTime.Now()).GetUnixMilliseconds();
				if( (((FlexibleDateTime)val).GetUnixMilliseconds() + expireTime) < nw)
				{
					throw new MetadataException("DbMetadataStorage"
							, "Cache is expired.");
				}
			}
		}
		 
		/// <summary>
		/// Must be the first call in each subclass constructor. It sets table and an empty
		/// columnDefinitions and builds the CREATE and DROP statements from them; the constructor
		/// then adds its column definitions to that collection.
		/// </summary>
		protected void InitializeTable(SqlTable table, int size)
		{
			 this.table = table;
			 columnDefinitions = new SqlCollection<SqlColumnDefinition>(size);
			 createStatement = this.BuildCreateTable();
			 dropStatement = this.BuildDropTable();
		}
		
	    private SqlCreateTableStatement BuildCreateTable()
		{
			 SqlCreateTableStatement sct = new SqlCreateTableStatement();
			 sct.SetTable(table);
			 sct.SetColumnDefinition(columnDefinitions);
			 return sct;
		}
	    private SqlDropStatement BuildDropTable()
		{
			 SqlDropStatement sdt = new SqlDropStatement();
			 sdt.SetTable(table);
			 return sdt;
		}
	  }


	  /// <summary>
	  /// Holds one Status value for each combination of Catalog, Schema, Name, Type and SubType.
	  /// The Get methods read it to tell a scope stored as empty from one never stored, and the Set
	  /// methods delete and reinsert it.
	  /// </summary>
	  internal sealed class StatusTable : CacheTableBase
	  {
		  private readonly SqlSelectStatement statusSelect;
		  private readonly SqlInsertStatement statusInsert;
		  private readonly SqlDeleteStatement statusDelete;
			
		  public StatusTable(SqlTable table)
		  {
			 InitializeTable(table
					, 6);
			columnDefinitions.Add(CreateColumnDefinition("Catalog", "VARCHAR", "512"));
			columnDefinitions.Add(CreateColumnDefinition("Schema", "VARCHAR", "512"));
			columnDefinitions.Add(CreateColumnDefinition("Name", "VARCHAR", "50"));
			columnDefinitions.Add(CreateColumnDefinition("Type", "VARCHAR", "50"));
			columnDefinitions.Add(CreateColumnDefinition("SubType", "VARCHAR", "50"));
			columnDefinitions.Add(CreateColumnDefinition("Status", "VARCHAR", "5"));
			
			// Only Status is selected. CreateStatusSelect reuses this template's table and column
			// list and adds the criteria on each call.
			statusSelect = BuildSelect(new String[] {
						"Status"
					}
					, null, null, null
					);
			// The six columns take @p0 to @p5, which CreateStatusInsert binds.
			statusInsert = BuildInsert(new String[] {
					"Catalog"
					, "Schema"
					, "Name"
					, "Type"
					, "SubType"
					, "Status"
				}
				, new Object[] {
				new SqlValueExpression("@p0")
		  		, new SqlValueExpression("@p1")
		  		, new SqlValueExpression("@p2")
		  		, new SqlValueExpression("@p3")
		  		, new SqlValueExpression("@p4")
		  		, new SqlValueExpression("@p5")
				, new SqlValueExpression("@p6")
				}
			);
			// A template with no criteria, kept for its table reference in CreateStatusDelete.
			statusDelete = BuildDelete(
				null, null
			);

		  }
		  
	  /// <summary>
	  /// Binds catalog, schema, name, type, subtype and status to p0 to p5. Null arguments are
	  /// bound as given, and CreateStatusSelect and CreateStatusDelete match null keys with IS
	  /// NULL.
	  /// </summary>
	  public QueryExecution CreateStatusInsert(
			  string catalogName,
			  string schemaName,
			  string name,
			  string type,
			  string subtype, 
			  string status
			  )
	  {
		 QueryParameterCollection qpc = new QueryParameterCollection(6);
		 qpc.Add(new QueryParameter("p0"
				, catalogName
				));
		 qpc.Add(new QueryParameter("p1"
				, schemaName
				));
		 qpc.Add(new QueryParameter("p2"
				, name
				));
		 qpc.Add(new QueryParameter("p3"
				, type
				));
		 qpc.Add(new QueryParameter("p4"
				, subtype
				));
		 qpc.Add(new QueryParameter("p5"
				, status
				));
		  return new QueryExecution(
				 new SqlParser(statusInsert)
			   , qpc
			   );
	  }
	  
	  /// <summary>
	  /// Converts the list to an array and delegates. A null list adds no SubType filter, so every
	  /// subtype of the given Type and keys is deleted.
	  /// </summary>
	  public QueryExecution CreateDeleteForSubtypes(
			  string catalog,
			  string schema,
			  string table,
			  string type,
			  RecordList<string> xs
			  )
	  {
		  string[] ss = null;
		  if(xs != null)
		  {
			  ss = xs.ToArray();
		  }
		  return CreateStatusDelete(catalog
				  , schema
				  , table
				  , type
				  , ss
				  );
	  }
	  
	  /// <summary>
	  /// Type must equal type. SubType is unfiltered for a null array, an equality for a single
	  /// entry, and an IN list otherwise.
	  /// </summary>
	  public QueryExecution CreateStatusDelete(
			  string catalog,
			  string schema,
			  string name,
			  string type,
			  string[] tcs
			  )
	  {
		  SqlDeleteStatement stmt = new SqlDeleteStatement();
		  stmt.SetTable(statusDelete.GetTable());
		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		  crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Type")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , type)
			   	  ));
		
		 // Reached only for a null array, which leaves SubType unfiltered.
		 if(tcs == null)
		{
		 }
		 else if(tcs.Length == 1)
		 {
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("SubType")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , tcs[0])
			   	  ));
		 }else
		 {
		  	SqlExpression[] exps = new SqlExpression[tcs.Length];
		  	for(int i=0; i < tcs.Length; i++)
		  	{
		  		exps[i] = new SqlValueExpression(
								   SqlValueType.STRING
								 , tcs[i])
				;
		  	}
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("SubType")
					, ComparisonType.IN
					, new SqlExpressionList(
							   exps)
			   	  ));
		}
		// Catalog, Schema and Name use equality when given and IS NULL when null, so a null key
		// never widens the delete. For example, (null, null, null, "ROOT", ["CATALOG"]) removes
		// only rows whose three keys are NULL.
		if(catalog != null)
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Catalog")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Catalog")
					, ComparisonType.IS
					, new SqlValueExpression(SqlValue.GetNullValueInstance())
			   	  ));
		}
		if(schema != null)
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Schema")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , schema)
			   	  ));
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Schema")
					, ComparisonType.IS
					, new SqlValueExpression(SqlValue.GetNullValueInstance())
			   	  ));
		}
		if(name != null)
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Name")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , name)
			   	  ));
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Name")
					, ComparisonType.IS
					, new SqlValueExpression(SqlValue.GetNullValueInstance())
			   	  ));
		}
	  	if(crs.CountItems() > 0)
		{
		  	stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		}
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection()
			);
	  }
	  
	  /// <summary>
	  /// Same key rules as CreateStatusDelete, with Type and SubType both required equalities. The
	  /// criteria go on a new statement, not on the statusSelect template.
	  /// </summary>
	  public QueryExecution CreateStatusSelect(
			  string catalog,
			  string schema,
			  string name,
			  string type,
			  string subtype
			  )
	  {
		  SqlSelectStatement stmt = new SqlSelectStatement();
		  stmt.SetTable(statusSelect.GetTable());
		  stmt.SetColumns(statusSelect.GetColumns());
		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		if(catalog == null)
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Catalog")
					, ComparisonType.IS
					, new SqlValueExpression(SqlValue.GetNullValueInstance())
			   	  ));
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Catalog")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		}
		if(schema == null)
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Schema")
					, ComparisonType.IS
					, new SqlValueExpression(SqlValue.GetNullValueInstance())
			   	  ));
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Schema")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , schema)
			   	  ));
		}
		if(name == null)
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Name")
					, ComparisonType.IS
					, new SqlValueExpression(SqlValue.GetNullValueInstance())
			   	  ));
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Name")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , name)
			   	  ));
		}
	  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Type")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , type)
			   	  ));
		crs.Add(new SqlCriteria(
					new SqlGeneralColumn("SubType")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , subtype)
			   	  ));
		 stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection()
			);
	  }
	}

	    //##################################################
	    //                        DB Metadata
	    //##################################################
	    internal sealed class ObjectTable : CacheTableBase
	    {
		  /// <summary>
		  /// One select, delete and insert template for each object kind. Each is tied to its
		  /// ObjectType value (CATALOG, SCHEMA, TABLE or PROCEDURE), so the four kinds share one
		  /// table without mixing.
		  /// </summary>
		  private readonly SqlSelectStatement catalogSelect;
		  private readonly SqlSelectStatement schemaSelect;
		  private readonly SqlSelectStatement tableSelect;
		  private readonly SqlSelectStatement procedureSelect;
		  
		  private readonly SqlDeleteStatement catalogDelete;
		  private readonly SqlDeleteStatement schemaDelete;
		  private readonly SqlDeleteStatement tableDelete;
		  private readonly SqlDeleteStatement procedureDelete;
		  
		  private readonly SqlInsertStatement catalogInsert;
		  private readonly SqlInsertStatement schemaInsert;
		  private readonly SqlInsertStatement tableInsert;
		  private readonly SqlInsertStatement procedureInsert;
		  
	      public ObjectTable(SqlTable table)
		  {
			 InitializeTable(table
					, 14);
			columnDefinitions.Add(CreateColumnDefinition("Index", "INT", null));
			columnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "50"));
			columnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "50"));
			columnDefinitions.Add(CreateColumnDefinition("Name", "VARCHAR", "512"));
			columnDefinitions.Add(CreateColumnDefinition("Type", "VARCHAR", "50"));
			columnDefinitions.Add(CreateColumnDefinition("Properties", "VARCHAR", "512"));
			columnDefinitions.Add(CreateColumnDefinition("Remark", "VARCHAR", "2000"));
			columnDefinitions.Add(CreateColumnDefinition("IsHidden", "BIT", "5"));
			columnDefinitions.Add(CreateColumnDefinition("Description", "VARCHAR", "2000"));
			columnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "VARCHAR", "5000"));
			columnDefinitions.Add(CreateColumnDefinition("ObjectType", "VARCHAR", "50"));
			columnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			columnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
			columnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));

			// Read order that ReadCatalogs relies on: CreateTime at 0, Name at 1, ExtraInfo at 2.
			catalogSelect = BuildSelect(new String[] {
					  "CreateTime"
					, "Name"
					, "ExtraInfo"
					, "ObjectType"
					}, new String[] {
					  "ObjectType"
					}, new String[] {
					  "CATALOG"
					}, new String[] {
					  "Index"
					});
			catalogDelete = BuildDelete(new String[] {
					  "ObjectType"
					}, new String[] {
					  "CATALOG"
					});
			// @p0 fills Index, @p1 Name, @p2 ExtraInfo and @p3 CreateTime, matching qp0 to qp3 in
			// SetCatalogs.
			catalogInsert = BuildInsert(new String[] {
					 "Index"
					, "Name"
					, "ExtraInfo"
					, "ObjectType"
					, "CreateTime"
					, "Version"
					, "Edition"
					}, new Object[] {
				     new SqlValueExpression("@p0")
		  			 , new SqlValueExpression("@p1")
		  			 , new SqlValueExpression("@p2")
		  			 , "CATALOG"
		  			 , new SqlValueExpression("@p3")
		  			 , version
		  			 , edition
				}
			);
			
			schemaSelect = BuildSelect(new String[] {
				  "CreateTime"
				, "CatalogName"
				, "Name"
				, "ExtraInfo"
				, "ObjectType"
				}, new String[] {
					  "ObjectType"
					}, new String[] {
					  "SCHEMA"
					}, new String[] {
					  "Index"
					});
			schemaDelete = BuildDelete(new String[] {
					  "ObjectType"
					}, new String[] {
					  "SCHEMA"
					});
			// @p0 Index, @p1 CatalogName, @p2 Name, @p3 ExtraInfo and @p4 CreateTime, matching the
			// five parameters of SetSchemas.
			schemaInsert = BuildInsert(new String[] {
					 "Index"
					, "CatalogName"
					, "Name"
					, "ExtraInfo"
					, "ObjectType"
					, "CreateTime"
					, "Version"
					, "Edition"
					}, new Object[] {
				     new SqlValueExpression("@p0")
		  			 , new SqlValueExpression("@p1")
		  			 , new SqlValueExpression("@p2")
		  			 , new SqlValueExpression("@p3")
		  			 , "SCHEMA"
		  			 , new SqlValueExpression("@p4")
		  			 , version
		  			 , edition
				}
			);

			// Read order that ReadTables relies on: CreateTime at 0, the three names at 1 to 3,
			// then Type, Properties, Remark, IsHidden at 7 and ExtraInfo at 8.
			tableSelect = BuildSelect(new String[] {
				  "CreateTime"
				, "CatalogName"
				, "SchemaName"
				, "Name"
				, "Type"
				, "Properties"
				, "Remark"
				, "IsHidden"
				, "ExtraInfo"
				, "ObjectType"
				}, new String[] {
					  "ObjectType"
					}, new Object[] {
					  "TABLE"
					}, new String[] {
					  "Index"
					});
			tableDelete = BuildDelete(new String[] {
					  "ObjectType"
					}, new Object[] {
					  "TABLE"
					});
			
			// @p0 to @p8 fill Index through ExtraInfo and @p9 fills CreateTime, matching qp0 to
			// qp9 in SetTables.
			tableInsert = BuildInsert(new String[] {
					 "Index"
					, "CatalogName"
					, "SchemaName"
					, "Name"
					, "Type"
					, "Properties"
					, "Remark"
					, "IsHidden"
					, "ExtraInfo"
					, "ObjectType"
					, "CreateTime"
					, "Version"
					, "Edition"
					}, new Object[] {
				     new SqlValueExpression("@p0")
		  			 , new SqlValueExpression("@p1")
		  			 , new SqlValueExpression("@p2")
		  			 , new SqlValueExpression("@p3")
		  			 , new SqlValueExpression("@p4")
		  			 , new SqlValueExpression("@p5")
		  			 , new SqlValueExpression("@p6")
		  			 , new SqlValueExpression("@p7")
		  			 , new SqlValueExpression("@p8")
		  			 , "TABLE"
		  			 , new SqlValueExpression("@p9")
		  			 , version
		  			 , edition
				}
			);

			// Read order that ReadProcedures relies on: CreateTime at 0, names at 1 to 3, Type at
			// 4, Description at 5, ExtraInfo at 6.
			procedureSelect = BuildSelect(new String[] {
				  "CreateTime"
				, "CatalogName"
				, "SchemaName"
				, "Name"
				, "Type"
				, "Description"
				, "ExtraInfo"
				}, new String[] {
					  "ObjectType"
					}, new Object[] {
					  "PROCEDURE"
					}, new String[] {
					  "Index"
					});
			procedureDelete = BuildDelete(new String[] {
					  "ObjectType"
					}, new Object[] {
					  "PROCEDURE"
					});
			// @p0 to @p6 fill Index through ExtraInfo and @p7 fills CreateTime.
			procedureInsert = BuildInsert(new String[] {
					 "Index"
					, "CatalogName"
					, "SchemaName"
					, "Name"
					, "Type"
					, "Description"
					, "ExtraInfo"
					, "ObjectType"
					, "CreateTime"
					, "Version"
					, "Edition"
					}, new Object[] {
				     new SqlValueExpression("@p0")
		  			 , new SqlValueExpression("@p1")
		  			 , new SqlValueExpression("@p2")
		  			 , new SqlValueExpression("@p3")
		  			 , new SqlValueExpression("@p4")
		  			 , new SqlValueExpression("@p5")
		  			 , new SqlValueExpression("@p6")
		  			 , "PROCEDURE"
		  			 , new SqlValueExpression("@p7")
		  			 , version
		  			 , edition
				}
			);
		  }
		  
		
		  public QueryExecution CreateCatalogSelect()
		  {
		 return new QueryExecution(
				 new SqlParser(catalogSelect)
			   , new QueryParameterCollection(0)
			);
	  }

	  /// <summary>
	  /// Copies the template's table, columns, ObjectType criterion and Index order into a new
	  /// statement. A CatalogName filter is added only when catalog is non-null.
	  /// </summary>
	  public QueryExecution CreateSchemaSelect(string catalog)
	  {
		  SqlSelectStatement stmt = new SqlSelectStatement();
		  stmt.SetTable(schemaSelect.GetTable());
		  stmt.SetColumns(schemaSelect.GetColumns());
		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		  if(schemaSelect.GetCriteria() != null)
		  {
		  	crs.Add(schemaSelect.GetCriteria());
		  }
		if(catalog == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("CatalogName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		}
		 stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		 stmt.SetOrderBy(schemaSelect.GetOrderBy());
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection(0)
			);
	  }
	  
	  /// <summary>
	  /// CatalogName, SchemaName and Name filters are added only for non-null arguments.
	  /// </summary>
	  public QueryExecution CreateTableSelect(string catalog,
			  string schema,
			  string name,
			  string type)
	  {
		  SqlSelectStatement stmt = new SqlSelectStatement();
		  stmt.SetTable(tableSelect.GetTable());
		  stmt.SetColumns(tableSelect.GetColumns());
		  
		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		  crs.Add(this.tableSelect.GetCriteria());
		if(catalog == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("CatalogName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		}
		if(schema == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("SchemaName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , schema)
			   	  ));
		}
		if(name == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Name")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , name)
			   	  ));
		}
		// The Type filter is always added, whatever value type has.
		crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Type")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , type)
			   	  ));
		 stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		 stmt.SetOrderBy(tableSelect.GetOrderBy());
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection(0)
			);
	  }
	  
	  /// <summary>
	  /// Like CreateTableSelect without a Type filter; a null name returns every procedure in
	  /// scope.
	  /// </summary>
	  public QueryExecution CreateProcedureSelect(string catalog,
			  string schema,
			  string name)
	  {
		  SqlSelectStatement stmt = new SqlSelectStatement();
		  stmt.SetTable(procedureSelect.GetTable());
		  stmt.SetColumns(procedureSelect.GetColumns());
		  
		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		  crs.Add(this.procedureSelect.GetCriteria());
		if(catalog == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("CatalogName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		}
		if(schema == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("SchemaName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , schema)
			   	  ));
		}
		if(name == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Name")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , name)
			   	  ));
		}
		 stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		 stmt.SetOrderBy(procedureSelect.GetOrderBy());
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection(0)
			);
	  }

	  /// <summary>
	  /// Uses the template as it stands, so every CATALOG row is deleted with no further filter.
	  /// </summary>
	  public QueryExecution CreateCatalogDelete()
	  {
		 return new QueryExecution(
				 new SqlParser(catalogDelete)
			   , new QueryParameterCollection()
			   );
	  }

	  /// <summary>
	  /// A null catalog leaves only the ObjectType filter, so SCHEMA rows of every catalog are
	  /// deleted.
	  /// </summary>
	  public QueryExecution CreateSchemaDelete(string catalog)
	  {
		  SqlDeleteStatement stmt = new SqlDeleteStatement();
		  stmt.SetTable(schemaDelete.GetTable());
		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		  crs.Add(schemaDelete.GetCriteria());
		if(catalog == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("CatalogName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		}

		 stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection()
			);
	  }

	  /// <summary>
	  /// Each non-null argument adds an equality and each null one drops its filter. Only
	  /// ObjectType = TABLE is always present, so all-null arguments delete every cached table row.
	  /// </summary>
	  public QueryExecution CreateTableDelete(
				string catalog,
				string schema, 
				string name, 
				string type
			)
	  {
		  SqlDeleteStatement stmt = new SqlDeleteStatement();
		  stmt.SetTable(tableDelete.GetTable());
		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		  crs.Add(tableDelete.GetCriteria());
		if(type == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Type")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , type)
			   	  ));
		}
		if(catalog == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("CatalogName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		}
		if(schema == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("SchemaName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , schema)
			   	  ));
		}
		if(name == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Name")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , name)
			   	  ));
		}
		 stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
			);
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection()
			);
	  }
	  
	  /// <summary>
	  /// Same rule for procedures: with all three arguments null, every PROCEDURE row goes.
	  /// </summary>
	  public QueryExecution CreateProcedureDelete(
				string catalog,
				string schema, 
				string name
			)
	  {
		  SqlDeleteStatement stmt = new SqlDeleteStatement();
		  stmt.SetTable(procedureDelete.GetTable());
		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		  crs.Add(procedureDelete.GetCriteria());
		if(catalog == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("CatalogName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		}
		if(schema == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("SchemaName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , schema)
			   	  ));
		}
		if(name == null)
		{
		}else
		{
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("Name")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , name)
			   	  ));
		}
		 stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
			);
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection()
			);
	  }

	  /// <summary>
	  /// Each getter wraps the shared insert template in a new SqlParser, which the Set methods add
	  /// to a batch once per row.
	  /// </summary>
	  public SqlParser GetCatalogInsertParser()
	  {
		  return new SqlParser(catalogInsert);
	  }
	  
	  public SqlParser GetSchemaInsertParser()
	  {
		  return new SqlParser(schemaInsert);
	  }

	  public SqlParser GetTableInsertParser()
	  {
		  return new SqlParser(tableInsert);
	  }

	  public SqlParser GetProcedureInsertParser()
	  {
		  return new SqlParser(procedureInsert);
	  }


	  /// <summary>
	  /// Reads rows in select order. The first row's CreateTime feeds the expiry check, Name
	  /// becomes the catalog, and ExtraInfo is parsed by ParseNames.
	  /// </summary>
	  public CatalogInfo[] ReadCatalogs(IResultSet rs)
	  {
		 RecordList<CatalogInfo> had = new RecordList<CatalogInfo>();
		 ExtraInfoSerializer ada = new ExtraInfoSerializer();
		 bool fs = true;
		 while(rs.Next())
		 {
			if(fs)
			{
				this.CheckExpiry(rs.GetValue(0, 6));
				fs = false;
			}
			
			String catalog = (String)rs.GetValue(1, 16);
			String remark = (String)rs.GetValue(2, 16);
			had.Add(
						new CatalogInfo(
							   catalog
							 , ada.ParseNames(remark)
						)
			);
		 }
		  return had.ToArray();
	  }
	  
	  /// <summary>
	  /// Same as ReadCatalogs, with CatalogName at 1, Name at 2 and ExtraInfo at 3.
	  /// </summary>
	  public SchemaInfo[] ReadSchemas(IResultSet rs)
	  {
		 RecordList<SchemaInfo> had = new RecordList<SchemaInfo>();
		 ExtraInfoSerializer ada = new ExtraInfoSerializer();
		 bool fs = true;
		 while(rs.Next())
		 {
			if(fs)
			{
				this.CheckExpiry(rs.GetValue(0, 6));
				fs = false;
			}
	
			String catalog = (String)rs.GetValue(1, 16);
			String schema = (String)rs.GetValue(2, 16);
			String remark = (String)rs.GetValue(3, 16);
			had.Add(
						new SchemaInfo(
							   catalog
							 , schema
							 , ada.ParseNames(remark)
						)
			);
		 }
		  return had.ToArray();
	  }
	  
	  /// <summary>
	  /// IsHidden at 7 is unboxed directly, so a NULL cell there throws rather than defaulting.
	  /// ExtraInfo at 8 goes to ParseNames.
	  /// </summary>
	  public TableInfo[] ReadTables(IResultSet rs)
	  {
		 RecordList<TableInfo> had = new RecordList<TableInfo>();
		 ExtraInfoSerializer ada = new ExtraInfoSerializer();
		 bool fs = true;
		 while(rs.Next())
		 {
			if(fs)
			{
				this.CheckExpiry(rs.GetValue(0, 6));
				fs = false;
			}

			String catalog = (String)rs.GetValue(1, 16);
			String schema = (String)rs.GetValue(2, 16);
			String table = (String)rs.GetValue(3, 16);
			String type = (String)rs.GetValue(4, 16);
			String pts = (String)rs.GetValue(5, 16);
			String remark = (String)rs.GetValue(6, 16);
			bool ishidden = (bool)rs.GetValue(7, 3);
			String dsc = (String)rs.GetValue(8, 16);
			had.Add(
						new TableInfo(
							   catalog
							 , schema
							 , table
							 , type
							 , pts
							 , remark
							 , ishidden
							 , ada.ParseNames(dsc)
						)
			);
		 }
		  return had.ToArray();
	  }
	  
	  /// <summary>
	  /// Description at 5 becomes the SpInfo remark, and ExtraInfo at 6 is parsed by ParseNames.
	  /// </summary>
	  public SpInfo[] ReadProcedures(IResultSet rs)
	  {
		 RecordList<SpInfo> had = new RecordList<SpInfo>();
		 ExtraInfoSerializer ada = new ExtraInfoSerializer();
		 bool fs = true;
		 while(rs.Next())
		 {
			if(fs)
			{
				this.CheckExpiry(rs.GetValue(0, 6));
				fs = false;
			}
	
			String catalog = (String)rs.GetValue(1, 16);
			String schema = (String)rs.GetValue(2, 16);
			String sp = (String)rs.GetValue(3, 16);
			String type = (String)rs.GetValue(4, 16);
			String remark = (String)rs.GetValue(5, 16);
			String dsc = (String)rs.GetValue(6, 16);
			had.Add(
						new SpInfo(
							   catalog
							 , schema
							 , sp
							 , type
							 , remark
							 , ada.ParseNames(dsc)
						)
			);
		 }
		  return had.ToArray();
	  }
	}

	  /// <summary>
	  /// Not sealed: IndexTable reuses its select, delete and insert helpers by overwriting the
	  /// three protected templates in its own constructor.
	  /// </summary>
	  internal class ColumnTable : CacheTableBase
	  {
		  protected SqlSelectStatement columnSelect       = null;
		  protected SqlDeleteStatement columnDelete       = null;
		  protected SqlInsertStatement columnInsert       = null;
		
		  /// <summary>
		  /// Lets IndexTable's constructor skip the column-table setup and call InitializeTable
		  /// itself.
		  /// </summary>
		  protected ColumnTable()
		  {
		  }
		
		  public ColumnTable(SqlTable table)
		  {
			 InitializeTable(table
					, 26);
			this.columnDefinitions.Add(this.CreateColumnDefinition("Index", "INTEGER", "10"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Ordinal", "INTEGER", "10"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("TableName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnSize", "INTEGER", "10"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Precision", "INTEGER", "10"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Scale", "INTEGER", "10"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("DataType", "INTEGER", "10"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("BinaryDataType", "INTEGER", "10"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IsDbGenerated", "BIT", "5"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IsOwnedByDB", "BIT", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IsHidden", "BIT", "5"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IsNullable", "BIT", "5"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IsReadonly", "BIT", "5"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IsKey", "BIT", "5"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IsAutoIncrement", "BIT", "5"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Description", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Reference", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("ExtraInfo", "VARCHAR", "5000"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("TableType", "VARCHAR", "50"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Version", "VARCHAR", "50"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Edition", "VARCHAR", "50"));

			// Positions matter: ReadColumns reads 0 to 19 and checks expiry on CreateTime at 20.
			this.columnSelect = this.BuildSelect(new String[] {
						  "Ordinal"
						, "CatalogName"
						, "SchemaName"
						, "TableName"
						, "ColumnName"
						, "ColumnSize"
						, "Precision"
						, "Scale"
						, "DataType"
						, "BinaryDataType"
						, "IsDbGenerated"
						, "IsOwnedByDB"
						, "IsHidden"
						, "IsNullable"
						, "IsReadonly"
						, "IsKey"
						, "IsAutoIncrement"
						, "Description"
						, "Reference"
						, "ExtraInfo"
						, "CreateTime"
						, "Version"
						, "Edition"
					}  //.. StringArray
					, null
					, null
					, null
					);
			columnDelete = this.BuildDelete(null, null);
			// @p0 to @p19 fill Ordinal through ExtraInfo and @p20 fills CreateTime, matching the
			// twenty-one parameters of WriteColumns.
			this.columnInsert = this.BuildInsert(new String[] {
						  "Ordinal"
						, "CatalogName"
						, "SchemaName"
						, "TableName"
						, "ColumnName"
						, "ColumnSize"
						, "Precision"
						, "Scale"
						, "DataType"
						, "BinaryDataType"
						, "IsDbGenerated"
						, "IsOwnedByDB"
						, "IsHidden"
						, "IsNullable"
						, "IsReadonly"
						, "IsKey"
						, "IsAutoIncrement"
						, "Description"
						, "Reference"
						, "ExtraInfo"
						, "CreateTime"
						, "Version"
						, "Edition"
					}  //.. StringArray
				  , new Object[] {
				       new SqlValueExpression("@p0")
		  			 , new SqlValueExpression("@p1")
		  			 , new SqlValueExpression("@p2")
		  			 , new SqlValueExpression("@p3")
		  			 , new SqlValueExpression("@p4")
		  			 , new SqlValueExpression("@p5")
		  			 , new SqlValueExpression("@p6")
		  			 , new SqlValueExpression("@p7")
		  			 , new SqlValueExpression("@p8")
		  			 , new SqlValueExpression("@p9")
		  			 , new SqlValueExpression("@p10")
		  			 , new SqlValueExpression("@p11")
		  			 , new SqlValueExpression("@p12")
		  			 , new SqlValueExpression("@p13")
		  			 , new SqlValueExpression("@p14")
		  			 , new SqlValueExpression("@p15")
		  			 , new SqlValueExpression("@p16")
		  			 , new SqlValueExpression("@p17")
		  			 , new SqlValueExpression("@p18")
		  			 , new SqlValueExpression("@p19")
		  			 , new SqlValueExpression("@p20")
		  			 , version
		  			 , edition
					}  //.. ObjectArray
					);
		  }
		  
		/// <summary>
		/// Each non-null key adds an equality. With all three keys null no condition is set, and
		/// every cached row is returned.
		/// </summary>
		public QueryExecution CreateColumnSelect(
				string catalog,
				string schema, 
				string table
			)
		{
		  SqlSelectStatement stmt = new SqlSelectStatement();
		  stmt.SetTable(columnSelect.GetTable());
		  stmt.SetColumns(columnSelect.GetColumns());

		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();

		 if(catalog != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("CatalogName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		 if(schema != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("SchemaName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , schema)
			   	  ));
		 if(table != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("TableName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , table)
			   	  ));
	  	if(crs.CountItems() > 0)
		{
		  	stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		}
		  stmt.SetOrderBy(columnSelect.GetOrderBy());
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection()
			);
	  }

	  /// <summary>
	  /// Null keys drop their filter, so a null table deletes the rows of every table in the given
	  /// catalog and schema.
	  /// </summary>
	  public QueryExecution CreateColumnDelete(
				string catalog,
				string schema, 
				string table
			)
	  {
		  SqlDeleteStatement stmt = new SqlDeleteStatement();
		  stmt.SetTable(columnDelete.GetTable());
		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		  crs.Add(columnDelete.GetCriteria());
		 if(catalog != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("CatalogName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		 if(schema != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("SchemaName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , schema)
			   	  ));
		 if(table != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("TableName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , table)
			   	  ));
		 stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection()
			);
	  }

	  /// <summary>
	  /// Hides CacheTableBase.GetCreateStatement with new and returns the INSERT parser. Which
	  /// method runs depends on the static type of the reference.
	  /// </summary>
	  public new SqlParser GetCreateStatement()
	  {
		  return new SqlParser(columnInsert);
	  }

	  /// <summary>
	  /// Every number and flag cell is unboxed directly, so a NULL in any of columns 0 to 16
	  /// throws; string cells may be null. ExtraInfo at 19 goes to ParseNames.
	  /// </summary>
	  public ColumnInfo[] ReadColumns(IResultSet rs)
	  {
		 RecordList<ColumnInfo> had = new RecordList<ColumnInfo>();
		 ExtraInfoSerializer ada = new ExtraInfoSerializer();
		 bool fs = true;
		 while(rs.Next())
		 {
			if(fs)
			{
				this.CheckExpiry(rs.GetValue(20, 6));
				fs = false;
			}

			int ord = (int)rs.GetValue(0, 11);
			String catalog = (String)rs.GetValue(1, 16);
			String schema = (String)rs.GetValue(2, 16);
			String table = (String)rs.GetValue(3, 16);
			String column = (String)rs.GetValue(4, 16);
			int size = (int)rs.GetValue(5, 11);
			int prs = (int)rs.GetValue(6, 11);
			int scale = (int)rs.GetValue(7, 11);
			int ct = (int)rs.GetValue(8, 11);
			int bt = (int)rs.GetValue(9, 11);
			bool isgen = (bool)rs.GetValue(10, 3);
			bool isow = (bool)rs.GetValue(11, 3);
			bool ishidden = (bool)rs.GetValue(12, 3);
			bool isnull = (bool)rs.GetValue(13, 3);
			bool isro = (bool)rs.GetValue(14, 3);
			bool isk = (bool)rs.GetValue(15, 3);
			bool isai = (bool)rs.GetValue(16, 3);
			String remark = (String)rs.GetValue(17, 16);
			String reference = (String)rs.GetValue(18, 16);
			String pts = (String)rs.GetValue(19, 16);
			had.Add(
						new ColumnInfo(
							 ord
						   , catalog
						   , schema
						   , table
						   , column 
						   , ct
						   , bt
						   , size
						   , prs
						   , scale
						   , isgen
						   , isow
						   , ishidden
						   , isnull
						   , isro
						   , isk
						   , isai
						   , remark
						   , reference
						   , ada.ParseNames(pts)
						)
			);
		 }
		 return had.ToArray();
		}
	  }

	  /// <summary>
	  /// Cache of procedure parameters. Unlike the column and index readers, ReadParameters uses
	  /// defaults for NULL cells instead of throwing.
	  /// </summary>
	  internal sealed class ParameterTable : CacheTableBase
	  {
		  private SqlSelectStatement parameterSelect = null;
		  private SqlDeleteStatement parameterDelete  = null;
		  private SqlInsertStatement parameterInsert   = null;
		
		
	      public ParameterTable(SqlTable table)
		  {
			 InitializeTable(table
					, 20);
			this.columnDefinitions.Add(this.CreateColumnDefinition("Index", "INTEGER", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Ordinal", "INTEGER", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Id", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("ProcedureName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("ParameterName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("ParamType", "INTEGER", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("DataType", "INTEGER", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnSize", "INTEGER", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Precision", "INTEGER", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Scale", "INTEGER", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IsNullable", "BIT", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IsRequired", "BIT", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("DataTypeName", "VARCHAR", "16000"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Description", "VARCHAR", "16000"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("ExtraInfo", "VARCHAR", "16000"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Version", "VARCHAR", "50"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Edition", "VARCHAR", "50"));
			
			// Read order used by ReadParameters: Ordinal at 0 through ExtraInfo at 15 and
			// CreateTime at 16; rows sort by Index.
			this.parameterSelect = this.BuildSelect(new String[] {
						  "Ordinal"
						, "Id"
						, "CatalogName"
						, "SchemaName"
						, "ProcedureName"
						, "ParameterName"
						, "ParamType"
						, "DataType"
						, "ColumnSize"
						, "Precision"
						, "Scale"
						, "IsNullable"
						, "IsRequired"
						, "DataTypeName"
						, "Description"
						, "ExtraInfo"
						, "CreateTime"
					}  //.. StringArray
					, null
					, null
					, new String[] {
						"Index"
					}
					);
			parameterDelete = this.BuildDelete(null, null);
			// @p0 Index through @p16 ExtraInfo and @p17 CreateTime, matching qp0 to qp17 in
			// SetProcedureParameters.
			this.parameterInsert = this.BuildInsert(new String[] {
						  "Index"
						, "Ordinal"
						, "Id"
						, "CatalogName"
						, "SchemaName"
						, "ProcedureName"
						, "ParameterName"
						, "ParamType"
						, "DataType"
						, "ColumnSize"
						, "Precision"
						, "Scale"
						, "IsNullable"
						, "IsRequired"
						, "DataTypeName"
						, "Description"
						, "ExtraInfo"
						, "CreateTime"
						, "Version"
						, "Edition"
					}  //.. StringArray
				  , new Object[] {
				       new SqlValueExpression("@p0")
		  			 , new SqlValueExpression("@p1")
		  			 , new SqlValueExpression("@p2")
		  			 , new SqlValueExpression("@p3")
		  			 , new SqlValueExpression("@p4")
		  			 , new SqlValueExpression("@p5")
		  			 , new SqlValueExpression("@p6")
		  			 , new SqlValueExpression("@p7")
		  			 , new SqlValueExpression("@p8")
		  			 , new SqlValueExpression("@p9")
		  			 , new SqlValueExpression("@p10")
		  			 , new SqlValueExpression("@p11")
		  			 , new SqlValueExpression("@p12")
		  			 , new SqlValueExpression("@p13")
		  			 , new SqlValueExpression("@p14")
		  			 , new SqlValueExpression("@p15")
		  			 , new SqlValueExpression("@p16")
		  			 , new SqlValueExpression("@p17")
		  			 , version
		  			 , edition
					}  //.. ObjectArray
					);
				
		  }
		  
		/// <summary>
		/// Same filtering as CreateColumnSelect, on ProcedureName instead of TableName, plus the
		/// template's Index order.
		/// </summary>
		public QueryExecution CreateParameterSelect(
				string catalog,
				string schema, 
				string proc
			)
		{
		  SqlSelectStatement stmt = new SqlSelectStatement();
		  stmt.SetTable(parameterSelect.GetTable());
		  stmt.SetColumns(parameterSelect.GetColumns());

		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();

		 if(catalog != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("CatalogName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		 if(schema != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("SchemaName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , schema)
			   	  ));
		 if(proc != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("ProcedureName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , proc)
			   	  ));
	  	if(crs.CountItems() > 0)
		{
		  	stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		}
		  stmt.SetOrderBy(parameterSelect.GetOrderBy());
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection()
			);
	  }

	  /// <summary>
	  /// A null proc deletes the parameters of every procedure in the given catalog and schema.
	  /// </summary>
	  public QueryExecution CreateParameterDelete(
				string catalog,
				string schema, 
				string proc
			)
	  {
		  SqlDeleteStatement stmt = new SqlDeleteStatement();
		  stmt.SetTable(parameterDelete.GetTable());
		  RecordList<SqlConditionNode> crs = new RecordList<SqlConditionNode>();
		  crs.Add(parameterDelete.GetCriteria());
		 if(catalog != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("CatalogName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , catalog)
			   	  ));
		 if(schema != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("SchemaName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , schema)
			   	  ));
		 if(proc != null)
		  	crs.Add(new SqlCriteria(
					new SqlGeneralColumn("ProcedureName")
					, ComparisonType.EQUAL
					, new SqlValueExpression(
							   SqlValueType.STRING
							 , proc)
			   	  ));
		 stmt.SetCriteria(
					SqlUtilities.JoinConditions(
						crs
						, SqlLogicalOperator.And
						)
				);
		 return new QueryExecution(
					 new SqlParser(stmt)
				   , new QueryParameterCollection()
			);
	  }

	  public SqlParser GetParameterInsertParser()
	  {
		  return new SqlParser(parameterInsert);
	  }

	  /// <summary>
	  /// Goes through ReadInt, ReadBool and ReadString, so each NULL cell takes the default given
	  /// in its call; each row is handed to had.b and the list is returned through ToArray.
	  /// </summary>
	  public SpParameterInfo[] ReadParameters(IResultSet rs)
	  {
		 SpParameterInfoList had = new SpParameterInfoList();
		 ExtraInfoSerializer ada = new ExtraInfoSerializer();
		 bool fs = true;
		 while(rs.Next())
		 {
			if(fs)
			{
				this.CheckExpiry(rs.GetValue(16, 6));
				fs = false;
			}

			// The defaults are per column: for example an Ordinal of NULL reads as 0 and
			// IsNullable of NULL reads as true.
			int ord = this.ReadInt(rs, 0, 0);
			String id = this.ReadString(rs, 1, null);
			String catalog = this.ReadString(rs, 2, null);
			String schema = this.ReadString(rs, 3, null);
			String proc = this.ReadString(rs, 4, null);
			String pm = this.ReadString(rs, 5, null);
			int type = this.ReadInt(rs, 6, 0);
			int ct = this.ReadInt(rs, 7, 16);
			int size = this.ReadInt(rs, 8, 255);
			int prs = this.ReadInt(rs, 9, 255);
			int scale = this.ReadInt(rs, 10, 0);
			bool isnull = this.ReadBool(rs, 11, true);
			bool isreq = this.ReadBool(rs, 12, false);
			String pts = this.ReadString(rs, 13, null);
			String remark = this.ReadString(rs, 14, null);
			String dsc = this.ReadString(rs, 15, null);
			had.b(
						new SpParameterInfo(
							 ord
						   , id
						   , catalog
						   , schema
						   , proc 
						   , pm
						   , type
						   , ct
						   , size
						   , prs
						   , scale
						   , isnull
						   , isreq
						   , pts
						   , remark
						   , ada.ParseNames(dsc)
						)
			);
		 }
		 return had.ToArray();
		}
	  }

	  /// <summary>
	  /// Extends ColumnTable only to reuse CreateColumnSelect, CreateColumnDelete and
	  /// GetCreateStatement. The implicit call to ColumnTable's protected parameterless constructor
	  /// leaves all setup to this constructor.
	  /// </summary>
	  internal sealed class IndexTable : ColumnTable
	  {
	      public IndexTable(SqlTable table)
		  {
			 InitializeTable(table
					, 15);
			this.columnDefinitions.Add(this.CreateColumnDefinition("Index", "INTEGER", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Ordinal", "INTEGER", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("TableName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IndexName", "VARCHAR", "512"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("SortOrder", "VARCHAR", "20"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IsUnique", "BIT", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("IsPrimary", "BIT", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Type", "INTEGER", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("ExtraInfo", "VARCHAR", "16000"));
			//TIMESTAMP
			this.columnDefinitions.Add(this.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Version", "VARCHAR", "50"));
			this.columnDefinitions.Add(this.CreateColumnDefinition("Edition", "VARCHAR", "50"));

			// Read order used by ReadIndexes: Ordinal at 0, IsUnique at 7, IsPrimary at 8, Type at
			// 9, ExtraInfo at 10 and CreateTime at 11; rows sort by Index.
			this.columnSelect = this.BuildSelect(new String[] {
						  "Ordinal"
						, "CatalogName"
						, "SchemaName"
						, "TableName"
						, "ColumnName"
						, "IndexName"
						, "SortOrder"
						, "IsUnique"
						, "IsPrimary"
						, "Type"
						, "ExtraInfo"
						, "CreateTime"
						, "Version"
						, "Edition"
					}  //.. StringArray
					, null
					, null
					, new String[] {
						"Index"
					}
					);
			columnDelete = this.BuildDelete(null, null);
			// @p0 Index through @p11 ExtraInfo and @p12 CreateTime, matching the thirteen
			// parameters that WriteIndexes builds.
			this.columnInsert = this.BuildInsert(new String[] {
						"Index"
						, "Ordinal"
						, "CatalogName"
						, "SchemaName"
						, "TableName"
						, "ColumnName"
						, "IndexName"
						, "SortOrder"
						, "IsUnique"
						, "IsPrimary"
						, "Type"
						, "ExtraInfo"
						, "CreateTime"
						, "Version"
						, "Edition"
					}  //.. StringArray
				  , new Object[] {
				       new SqlValueExpression("@p0")
		  			 , new SqlValueExpression("@p1")
		  			 , new SqlValueExpression("@p2")
		  			 , new SqlValueExpression("@p3")
		  			 , new SqlValueExpression("@p4")
		  			 , new SqlValueExpression("@p5")
		  			 , new SqlValueExpression("@p6")
		  			 , new SqlValueExpression("@p7")
		  			 , new SqlValueExpression("@p8")
		  			 , new SqlValueExpression("@p9")
		  			 , new SqlValueExpression("@p10")
		  			 , new SqlValueExpression("@p11")
		  			 , new SqlValueExpression("@p12")
		  			 , version
		  			 , edition
					}  //.. ObjectArray
					);
				
		  }
		  

	  /// <summary>
	  /// The IndexInfo arguments follow a different order from the select: type, sort order and
	  /// ordinal come after the two flags. Number and flag cells are unboxed directly, so NULLs
	  /// there throw.
	  /// </summary>
	  public IndexInfo[] ReadIndexes(IResultSet rs)
	  {
		 IndexInfoList had = new IndexInfoList();
		 ExtraInfoSerializer ada = new ExtraInfoSerializer();
		 bool fs = true;
		 while(rs.Next())
		 {
			if(fs)
			{
				this.CheckExpiry(rs.GetValue(11, 6));
				fs = false;
			}

			int ord = (int)rs.GetValue(0, 11);
			String catalog = (String)rs.GetValue(1, 16);
			String schema = (String)rs.GetValue(2, 16);
			String table = (String)rs.GetValue(3, 16);
			String column = (String)rs.GetValue(4, 16);
			String index = (String)rs.GetValue(5, 16);
			String order = (String)rs.GetValue(6, 16);
			bool unique = (bool)rs.GetValue(7, 3);
			bool primary = (bool)rs.GetValue(8, 3);
			int type = (int)rs.GetValue(9, 11);
			String pts = (String)rs.GetValue(10, 16);
			had.b(
						new IndexInfo(
							   catalog
							 , schema
							 , table
							 , column
							 , index 
							 , unique
							 , primary
							 , type
							 , order
							 , ord
							 , ada.ParseNames(pts)
						)
			);
		 }
		 return had.ToArray();
		}
	  }

	  /// <summary>
	  /// Pairs one statement template with its parameters and keeps the statement and result set of
	  /// its last Execute so that Close can release them. Callers execute once and close in
	  /// finally.
	  /// </summary>
	  internal
	  sealed class QueryExecution
	  {
	        private readonly SqlParser parser;
	        private readonly QueryParameterCollection parameters;

		private IDataStatement statement = null;
		private IResultSet resultSet = null;

		public QueryExecution(SqlParser ss, QueryParameterCollection qs)
		{
		  this.parser = ss;
		  this.parameters = qs;
		}

		/// <summary>
		/// Every statement goes through ExecuteQuery with the same arguments, including DELETE,
		/// DROP and CREATE; only selects have their result set read.
		/// </summary>
		public IResultSet Execute(IDataAccess da)
		{
		   statement = da.CreateStatement(
				new SQLQuery(parser, 1)
		 );
		   resultSet = da.ExecuteQuery(
				statement
			  , parameters
			  , 0
			  );


		 return resultSet;
		}
		/// <summary>
		/// Closes the result set, then the statement, swallowing errors from either so that Close
		/// can sit in finally without hiding the exception that led there. Fields still null after
		/// a failed Execute are skipped.
		/// </summary>
		public void Close()
		{
		  if(resultSet != null)
		  {
		  try
		  {
		  resultSet.Close();
		  }
		  catch(Exception)
		  {
		  }
		  }
		  if(statement != null)
		  {
		  try
		  {
		  statement.Close();
		  }
		  catch(Exception)
		  {
		  }
		  }
		}

	  }


	  /// <summary>
	  /// Maps a metadata scope to a lock object. Keys are normalized per object type, so different
	  /// spellings of the same scope share one lock.
	  /// </summary>
	  internal
	  sealed class CacheKeyBuilder
	  {
		private TypedHashtable<string, Object> locks = null;
		private Object sharedLock = null;
		private string defaultCatalog = null;
		private string defaultSchema = null;

		private IDataSession connection = null;

		/// <summary>
		/// Default catalog and schema are captured once here and fill missing keys in
		/// ResolveMetadata.
		/// </summary>
		public CacheKeyBuilder(IDataSession hx)
		{
			connection = hx;
			defaultCatalog = hx.GetCatalogName();
			defaultSchema = hx.GetSchemaName();
			locks = new TypedHashtable<string, Object>();
		}

		/// <summary>
		/// CATALOG ignores all keys. For the other types, full metadata of the matching kind also
		/// clears every key. Otherwise SCHEMA keeps only the catalog, TABLE and PROCEDURE keep
		/// catalog and schema, and COLUMNS, PARAMETERS and INDEXES also keep the name; missing
		/// catalog or schema values take the session defaults.
		/// </summary>
		public object ResolveMetadata(
			string objectType, 
			string catalog, 
			string schema, 
			string name)
		{
			if("CATALOG".Equals(objectType))
			{
				name = null;
				schema = null;
				catalog = null;
			}
			else if("SCHEMA".Equals(objectType))
			{
				// Example: COLUMNS with catalog null, schema "dbo" and name "Orders", no full
				// column metadata and default catalog "db1", becomes (COLUMNS, db1, dbo, Orders).
				if(DataConnectionHelper.HasFullMetadata(connection, "Schemas"))
				{
					name = null;
					schema = null;
					catalog = null;
				}
				else
				{
					catalog = catalog != null ? catalog : defaultCatalog;
					
					name = null;
					schema = null;
				}
			}
			else if("TABLE".Equals(objectType))
			{
				if(DataConnectionHelper.HasFullMetadata(connection, "Tables"))
				{
					name = null;
					schema = null;
					catalog = null;
				}
				else
				{
					catalog = catalog != null ? catalog : defaultCatalog;
					schema = schema != null ? schema : defaultSchema;
					
					name = null;
				}
			}
			else if("PROCEDURE".Equals(objectType))
			{
				if(DataConnectionHelper.HasFullMetadata(connection, "Procedures"))
				{
					name = null;
					schema = null;
					catalog = null;
				}
				else
				{
					catalog = catalog != null ? catalog : defaultCatalog;
					schema = schema != null ? schema : defaultSchema;
					
					name = null;
				}
			}
			else if("COLUMNS".Equals(objectType))
			{
				if(DataConnectionHelper.HasFullMetadata(connection, "Columns"))
				{
					name = null;
					schema = null;
					catalog = null;
				}
				else
				{
					catalog = catalog != null ? catalog : defaultCatalog;
					schema = schema != null ? schema : defaultSchema;
				}
			}
			else if("PARAMETERS".Equals(objectType))
			{
				if(DataConnectionHelper.HasFullMetadata(connection, "SPParameters"))
				{
					name = null;
					schema = null;
					catalog = null;
				}
				else
				{
					catalog = catalog != null ? catalog : defaultCatalog;
					schema = schema != null ? schema : defaultSchema;
				}
			}
			else if("INDEXES".Equals(objectType))
			{
				if(DataConnectionHelper.HasFullMetadata(connection, "Indexes"))
				{
					name = null;
					schema = null;
					catalog = null;
				}
				else
				{
					catalog = catalog != null ? catalog : defaultCatalog;
					schema = schema != null ? schema : defaultSchema;
				}
			}
			else
			{
				throw new LogException("DbMetadataStorage"
						, "The Object type '{0}' is not supported!");
			}
			// Unknown types have already thrown, so every key reaching GetLock is one of the seven
			// handled types.
			return GetLock(this.BuildKey(objectType, catalog, schema, name));
		}

		/// <summary>
		/// Ignores its arguments and returns one object per builder, created on the first call.
		/// </summary>
		public object GetSyncRoot(
			string objectType, 
			string catalog, 
			string schema, 
			string name)
		{
			if(sharedLock == null)
			{
				sharedLock = new object();
			}
			return sharedLock;
		}
		
		/// <summary>
		/// Double-checked: existing keys skip the lock, and the second check under lock(locks)
		/// keeps two threads from storing different objects for one new key. Entries are never
		/// removed, so the same key always gets the same object.
		/// </summary>
		private Object GetLock(
			string k
		)
		{
			if(!locks.ContainsKey(k))
			{
				lock(locks)
				{
					if(!locks.ContainsKey(k))
					{
						locks.Put(k, new object());
					}
				}
			}
			return locks.GetItem(k);
		}

		/// <summary>
		/// Each part for which StringUtil.Xh is false is passed to fe.Ym, and "\0" is passed after
		/// every part, present or not.
		/// </summary>
		private string BuildKey(
			string objectType, 
			string catalog, 
			string schema, 
			string name)
		{
			SqlTextBuilder fe = new SqlTextBuilder();
			if(!StringUtil.Xh(objectType))
			{
				fe.Ym(objectType);
			}
			fe.Ym("\0");
			if(!StringUtil.Xh(catalog))
			{
				fe.Ym(catalog);
			}
			fe.Ym("\0");
			
			if(!StringUtil.Xh(schema))
			{
				fe.Ym(schema);
			}
			fe.Ym("\0");
			
			if(!StringUtil.Xh(name))
			{
				fe.Ym(name);
			}
			fe.Ym("\0");
			// Upper-casing uses the current culture, so names that differ only in letter case,
			// such as "orders" and "ORDERS", share one lock.
			return fe.ToString().ToUpper();
		}
	  }

	}
}
