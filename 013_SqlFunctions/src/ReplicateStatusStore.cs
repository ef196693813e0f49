/*
 * Keeps replication status rows in a table named EVDEFEN_SYNC_STATUS, either in the cache database
 * or in a separate status database. Create decides where status lives: it reuses the cache access,
 * or it records a provider and connection string that OpenDataAccess opens on each call.
 * LoadStatuses reads rows into an in-memory list. The list holds every row, or only the row for
 * one replicate statement's key, and MoveNext and the Get accessors walk it as a cursor. Upsert
 * inserts or updates the row whose key is a hash of the replicate id plus the source and
 * destination keys. Both hold one static lock and open and close access around their work.
 */
using EvdeFen.Sql;
using System;
using System.IO;

namespace SqlFunctions {
    /// <summary>
    /// This class has utility methods related to sync status framework.
    /// </summary>
    internal sealed class ReplicateStatusStore
    {
        /// <summary>
        /// Static, so LoadStatuses and Upsert on every instance in the process run one at a time.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// When set, every call reuses this access and CloseDataAccess leaves it connected; when
        /// null, providerName and connectionString describe a connection opened and closed per
        /// call.
        /// </summary>
        private IDataAccess sharedDataAccess;
        private string providerName;
        private string connectionString;

        private IDataConnection connection;
        private ItemList<StatusRow> records;
        /// <summary>
        /// Index of the current record, -1 until the first MoveNext that returns true; the Get
        /// accessors need a valid index.
        /// </summary>
        private int position = -1;

        /// <summary>
        /// Both keys go into each row's hash key and are stored in the Source and Destination
        /// columns; destinationKey is set only for a ConfiguredDataAccess.
        /// </summary>
        private string sourceKey;
        private string destinationKey;
        private SqlTable statusTable; //sync status table

        /// <summary>
        /// Filled once the table is found or created; while non-null, EnsureStatusTable skips every
        /// check and returns true.
        /// </summary>
        private ColumnInfoCollection columns = null;

        private ReplicateStatusStore()
        {
        }

        public static ReplicateStatusStore Create(ConnectionBase connection, CacheSettings request) {

            ReplicateStatusStore replicate_status = new ReplicateStatusStore();

            replicate_status.connection = connection;
            // This access is made even when status goes elsewhere, because its DbOption and its
            // type drive the choices below.
            IDataAccess con = connection.CreateCacheAccess(false);
            
            // With no status provider or connection given, the cache access is used if its SqlCap
            // allows DML and CREATE; otherwise a SQLite file under the driver's configured path is
            // used.
            if(Utilities.IsNullOrEmpty(request.CacheStatusProvider) && Utilities.IsNullOrEmpty(request.CacheStatusConnection)) {

                if(SupportsStatusTable(con)) {
                    replicate_status.sharedDataAccess = con;
                } else {
                    replicate_status.providerName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
                    replicate_status.connectionString = BuildDefaultConnectionString(connection);
                }

            } else {
                // When the status settings equal the cache settings (ignoring case), a separate
                // connection is opened only if the cache database allows multiple connections;
                // otherwise the one access is shared.
                if(Utilities.EqualsIgnoreCase(request.CacheStatusProvider, request.CacheProvider) && Utilities.EqualsIgnoreCase(request.CacheStatusConnection, request.CacheConnection)) {

                   if(con.GetDbOption().AllowMultipleConnections) {
                        replicate_status.providerName = request.CacheStatusProvider;
                        replicate_status.connectionString = request.CacheStatusConnection;
                    } else {
                        replicate_status.sharedDataAccess = con;
                    }                  
                } else {
                    // For differing settings, each missing status value falls back to its cache
                    // counterpart; for example, setting only CacheStatusConnection gives
                    // CacheProvider with that connection string.
                    if(Utilities.IsNullOrEmpty(request.CacheStatusProvider)) {
                        replicate_status.providerName = request.CacheProvider;
                    } else {
                        replicate_status.providerName = request.CacheStatusProvider;
                    }

                    if(Utilities.IsNullOrEmpty(request.CacheStatusConnection)) {
                        replicate_status.connectionString = request.CacheConnection;
                    } else {
                        replicate_status.connectionString = request.CacheStatusConnection;
                    }
                }
            }

            string catalog    = connection.GetCacheCatalog();
            string schema     = connection.GetCacheSchema();

            replicate_status.sourceKey = BuildKeyFromProperties(connection);

            if(con is ConfiguredDataAccess) {
                replicate_status.destinationKey = BuildConfigKey(con);
            }

            // The table always takes the cache catalog and schema, even when the status rows are
            // stored through a different connection.
            replicate_status.statusTable = new SqlTable(catalog, schema, "EVDEFEN_SYNC_STATUS");

            return replicate_status;
        }

        /// <summary>
        /// One status row. When a column is missing or its value is null, the times stay null,
        /// AffectedRows stays 0 and the strings stay null.
        /// </summary>
        internal sealed class StatusRow
        {
            public string Source;
            public string Destination;
            public string Query;
            public string Other;
            public string ReplicateId;
            public FlexibleDateTime LastModTime;
            public FlexibleDateTime LastRunTime;
            public string Status;
            public string Info;
            public int AffectedRows;
        }

        /// <summary>
        /// Replaces the list and rewinds the cursor before taking the lock. A failure is logged but
        /// not thrown, so the caller may get an empty or partly filled list.
        /// </summary>
        public void LoadStatuses(SqlReplicateStatement request) {

            records = new ItemList<StatusRow>();
            position = -1;

			lock (syncRoot)
			{
				IResultSet cursor = null;
				IDataAccess con   = null;

                try
				{

					con = this.OpenDataAccess();

					// Passing false means a missing table is not created; the method returns with
					// an empty list, and the finally block still closes the access.
					bool task_table_ready = this.EnsureStatusTable(con, false);

					if (!task_table_ready)
						return;

					string replicate_request_res = null;

					if (request != null)
					{
						// An explicit ReplicateId option wins. Otherwise the key hashes the
						// statement text of a clone whose options are cleared, so options alone do
						// not change the key. A null request leaves the key null.
						string replicate_id = GetReplicateIdOption(request.GetOptions());

						if (replicate_id == null)
						{
							SqlReplicateStatement tmp = (SqlReplicateStatement)request.Clone();
							tmp.SetOptions(new SqlCollection<SqlCacheOption>());
							replicate_id = ComputeStatementKey(tmp);
						}

						if (replicate_id != null) {
							replicate_request_res = ComputeKey(replicate_id, sourceKey, destinationKey);
						}
					}

					// A null key produces a select with no WHERE clause, so every status row is
					// loaded.
					cursor = QueryStatuses(con, replicate_request_res);

					ColumnInfoCollection meta_data = new ColumnInfoCollection(cursor.GetMetadata());

					// A column absent from the result gives an ordinal the checks below treat as
					// missing (-1), so older tables with fewer columns still load.
					int pos_ReplicateId = meta_data.FindOrdinal("ReplicateId", null);
					int pos_Source = meta_data.FindOrdinal("Source", null);
					int pos_Destination = meta_data.FindOrdinal("Destination", null);
					int pos_Query = meta_data.FindOrdinal("Query", null);
					int pos_LastModTime = meta_data.FindOrdinal("LastModTime", null);
					int pos_LastRunTime = meta_data.FindOrdinal("LastRunTime", null);
					int pos_Info = meta_data.FindOrdinal("Info", null);
					int pos_Status = meta_data.FindOrdinal("Status", null);
					int pos_AffectedRows = meta_data.FindOrdinal("AffectedRows", null);
					int pos_Other = meta_data.FindOrdinal("Other", null);

					while (cursor.Next())
					{
                        StatusRow record = new StatusRow();

                        if (pos_LastModTime > -1)
						{
							// The second argument is a type code: 6 is the code given to the
							// TIMESTAMP columns in EnsureStatusTable, 11 to INTEGER and 16 to
							// VARCHAR.
							object val = cursor.GetValue(pos_LastModTime, 6);
							if (val != null)
							{
								record.LastModTime = (FlexibleDateTime)val;
							}
						}

						if (pos_LastRunTime > -1)
						{
							object val = cursor.GetValue(pos_LastRunTime, 6);
							if (val != null)
							{
								record.LastRunTime = (FlexibleDateTime)val;
							}
						}

						if (pos_AffectedRows > -1)
						{
							object val = cursor.GetValue(pos_AffectedRows, 11);
							if (val != null)
							{
								record.AffectedRows = (int)val;
							}
						}

						if (pos_Info > -1)
						{
							record.Info = (string)cursor.GetValue(pos_Info, 16);
						}

						if (pos_Status > -1)
						{
							record.Status = (string)cursor.GetValue(pos_Status, 16);
						}

						if (pos_ReplicateId > -1)
						{
							record.ReplicateId = (string)cursor.GetValue(pos_ReplicateId, 16);
						}

						if (pos_Query > -1)
						{
							record.Query = (string)cursor.GetValue(pos_Query, 16);
						}

						if (pos_Source > -1)
						{
							record.Source = (string)cursor.GetValue(pos_Source, 16);
						}

						if (pos_Destination > -1)
						{
							record.Destination = (string)cursor.GetValue(pos_Destination, 16);
						}

						if (pos_Other > -1)
						{
							record.Other = (string)cursor.GetValue(pos_Other, 16);
						}

                        records.Add(record);
					}

				}
				catch (Exception ex)
				{

					// Logged at level 2 and swallowed, unlike in Upsert, which rethrows.
					if (connection != null && connection.GetLogger() != null)
					{
						connection.GetLogger().Log(2, "", "Loading Sync status DataContext for '{0}' query has failed. Error:{1}", BuildQueryText(request), Utilities.GetExceptionMessage(ex));
					}

				}
				finally
				{
					if (cursor != null)
					{
						// A failure to close is ignored so that CloseDataAccess below still runs.
						try
						{
							cursor.Close();
						}
						catch (Exception)
						{
							//do nothing
						}
					}
					this.CloseDataAccess(con);
				}

			}
        }

        /// <summary>
        /// Returns false when LoadStatuses was never called or the list is exhausted; at the end,
        /// position stays on the last row.
        /// </summary>
        public bool MoveNext()
        {
            bool has_next = false;
            if (records == null) {
                return has_next;
            }

            if (position + 1 < records.CountItems())
            {
                position += 1;
                return true;
            }            
            return has_next; 
        }

        /// <summary>
        /// Each accessor reads the record at position, so it must follow a MoveNext that returned
        /// true.
        /// </summary>
        public FlexibleDateTime GetLastModTime()
        {
            return (records.GetItem(position)).LastModTime;
        }

        public FlexibleDateTime GetLastRunTime()
        {
            return (records.GetItem(position)).LastRunTime;
        }

        public string GetStatus()
        {
            return (records.GetItem(position)).Status;
        }

        public string GetInfo()
        {
            return (records.GetItem(position)).Info;
        }

        public int GetAffectedRows()
        {
            return (records.GetItem(position)).AffectedRows;
        }

        public string GetQuery()
        {
            return (records.GetItem(position)).Query;        
        }

        public string GetSource()
        {
            return (records.GetItem(position)).Source;    
        }

        public string GetDestination()
        {
            return (records.GetItem(position)).Destination;      
        }

        public string GetOther()
        {
            return (records.GetItem(position)).Other;    
        }

        public string GetReplicateId()
        {
            return (records.GetItem(position)).ReplicateId;
        }
		
        /// <summary>
        /// Writes one status row: it opens access, creates the table if missing, builds an UPDATE
        /// or an INSERT with named parameters, runs it and closes access. Errors are logged and
        /// rethrown.
        /// </summary>
        public void Upsert(SqlReplicateStatement request, FlexibleDateTime modified, FlexibleDateTime time, string status, string info, int affectedRows, string other)
		{

			lock (syncRoot)
			{
				IDataAccess con = null;
				try
				{
					con = this.OpenDataAccess();
					this.EnsureStatusTable(con, true);

					SqlCollection<SqlColumn> lcoldefs = new SqlCollection<SqlColumn>();
					QueryParameterCollection lparams = new QueryParameterCollection();
					SqlStatement lstat = null;
					SqlConditionNode lcrit = null;

					// Cache options are cleared on a clone so that the stored Query text and the
					// derived key ignore them.
					SqlReplicateStatement stmt = (SqlReplicateStatement)request.Clone();
					stmt.SetOptions(new SqlCollection<SqlCacheOption>());

					string key = null;
					string replicate_id = null;

					if (request != null)
					{

						// The key is derived as in LoadStatuses, so a row written here is the one
						// found there for the same statement.
						replicate_id = GetReplicateIdOption(request.GetOptions());
						if (replicate_id == null)
						{
							replicate_id = ComputeStatementKey(stmt);
						}

						if (replicate_id != null) {

							key = ComputeKey(replicate_id, this.sourceKey, this.destinationKey);
						}
					}

					// StatusExists also returns false when its query fails, which leads to the
					// insert path.
					if (this.StatusExists(con, key))
					{
						//Update if Query exists
						lstat = new SqlUpdateStatement();
						((SqlUpdateStatement)lstat).SetTable(statusTable);

						// AddColumnParameter names each parameter p_ plus the current count, so
						// call order sets the names; ReplicateId is p_0, then LastModTime is p_1
						// when modified is given, else LastRunTime is p_1.
						AddColumnParameter(lcoldefs, lparams, "ReplicateId", 16, replicate_id);

						// A null modified leaves the stored LastModTime unchanged on update and
						// unset on insert.
						if (modified != null)
						{
							AddColumnParameter(lcoldefs, lparams, "LastModTime", 6, modified);
						}

						AddColumnParameter(lcoldefs, lparams, "LastRunTime", 6, time);
						AddColumnParameter(lcoldefs, lparams, "Status", 16, status);

						// Cut to 4000 characters to fit the VARCHAR(4000) Info column.
						if (info.Length > 4000)
						{
							info = StringSlicer.g(info, 0, 4000);
						}

						AddColumnParameter(lcoldefs, lparams, "Info", 16, info);
						AddColumnParameter(lcoldefs, lparams, "AffectedRows", 11, affectedRows);
						AddColumnParameter(lcoldefs, lparams, "Other", 16, other);
						// Statement text over 4000 characters is replaced by an MD5 marker so that
						// it fits the Query column.
						AddColumnParameter(lcoldefs, lparams, "Query", 16, HashIfLong(BuildQueryText(stmt)));
						AddColumnParameter(lcoldefs, lparams, "Source", 16, sourceKey);
						AddColumnParameter(lcoldefs, lparams, "Destination", 16, destinationKey);

						// Added after the columns, so its name counts them: cp_10 when modified
						// was given (ten columns), cp_9 otherwise.
						lcrit = AddCondition(lcrit, lparams, "_id", 16, key);
					}
					else {

						//Insert if Query doesn't exists
						lstat = new SqlInsertStatement();
						((SqlInsertStatement)lstat).SetTable(statusTable);

						// Only the insert writes _id; the insert sets no condition, so lcrit stays
						// null.
						AddColumnParameter(lcoldefs, lparams, "_id", 16, key);
						AddColumnParameter(lcoldefs, lparams, "ReplicateId", 16, replicate_id);

						if (modified != null)
						{
							AddColumnParameter(lcoldefs, lparams, "LastModTime", 6, modified);
						}

						AddColumnParameter(lcoldefs, lparams, "LastRunTime", 6, time);
						AddColumnParameter(lcoldefs, lparams, "Status", 16, status);

						if (info.Length > 4000)
						{
							info = StringSlicer.g(info, 0, 4000);
						}

						AddColumnParameter(lcoldefs, lparams, "Info", 16, info);
						AddColumnParameter(lcoldefs, lparams, "Source", 16, sourceKey);
						AddColumnParameter(lcoldefs, lparams, "Destination", 16, destinationKey);
						AddColumnParameter(lcoldefs, lparams, "Query", 16, HashIfLong(BuildQueryText(stmt)));
						AddColumnParameter(lcoldefs, lparams, "AffectedRows", 11, affectedRows);
						AddColumnParameter(lcoldefs, lparams, "Other", 16, other);
					}

					lstat.SetColumns(lcoldefs);
					lstat.SetCriteria(lcrit);

					var builder = SqlBuilder.CreateBuilder();
					builder.SetStatement(lstat);

					IResultSet cursor = null;
					try
					{
						// The built SQL is parsed back into a SQLQuery before it runs; the cursor
						// it returns is closed immediately.
						cursor = con.ExecuteQuery(new SQLQuery(SqlParser.Parse(builder.Build()), 1), lparams, 0);
					}
					finally
					{
						if (cursor != null)
						{
							cursor.Close();
						}
					}

				}
				catch (Exception ex)
				{

					if (connection != null && connection.GetLogger() != null)
					{
						connection.GetLogger().Log(2, "", "Upserting Sync status DataContext for '{0}' query has failed. Error:{1}", BuildQueryText(request), Utilities.GetExceptionMessage(ex));
					}
					throw;
				}
				finally
				{
					this.CloseDataAccess(con);
				}
			}
		}

        /// <summary>
        /// The shared access is returned as is, without Connect. Otherwise each call creates and
        /// connects a new access that CloseDataAccess must later disconnect.
        /// </summary>
        public IDataAccess OpenDataAccess() {

            IDataAccess con;
            if(sharedDataAccess == null) {
                PropertyMap property_collection = new PropertyMap();
                property_collection.ReplaceValue("providername", this.providerName);  
                property_collection.ReplaceValue("connectionstring", connectionString);      

                var con_manager = new DataAccessFactory(connection);
                con = con_manager.CreateDataAccess(this.providerName, property_collection);

                con.Connect();
            } else {  
                con = sharedDataAccess;   
            }             

            return con;
        }

        /// <summary>
        /// Only accesses other than the shared one are disconnected; a disconnect failure is
        /// logged, not thrown.
        /// </summary>
        public void CloseDataAccess(IDataAccess con) {

            if(sharedDataAccess != con) {
                try {
                    if(con != null) {
                        con.Disconnect();
                    }
                } catch (Exception e) {
                    if(connection!=null && connection.GetLogger()!=null)
                        connection.GetLogger().Log(2, "", "Closing Sync status DataContext has failed. Error: {0}", Utilities.GetExceptionMessage(e));
                }
            }
        }

        public string GetSourceName() {
            return sourceKey;
        }

        public string GetDestinationName() {
            return destinationKey;
        }

        /// <summary>
        /// Returns true once the column metadata is cached. On first use it checks for the table,
        /// and an error during that check counts as missing. With force_create it creates the
        /// table; a creation failure is logged and rethrown. When the table is missing and
        /// force_create is false, columns stays null, so the next call checks again.
        /// </summary>
        private bool EnsureStatusTable(IDataAccess cn, bool force_create) {

            bool rt = false;

            if(columns == null) {                

                try {
                    if(TableHelper.TableExists(cn, statusTable)) {
                        columns = new ColumnInfoCollection(cn.GetColumns(statusTable.GetCatalog(), statusTable.GetSchema(), statusTable.GetName()));
                        rt = true;
                    }
                } catch(Exception) {
                    rt = false;
                }

                if(force_create && !rt) {

                    // create sync statement table

                    SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
					// Fixed DDL with bracketed identifiers; the table name is rendered by a SQLite
					// builder.
					string sql = "CREATE TABLE " + builder.BuildTable(statusTable)
								 + " ([_id] VARCHAR(255), [ReplicateId] VARCHAR(255), [Source] VARCHAR(4000), [Destination] VARCHAR(4000), [Query] VARCHAR(4000), [LastModTime] TIMESTAMP,"
								 + "[LastRunTime] TIMESTAMP, [Status] VARCHAR(1), [Info] VARCHAR(4000), [AffectedRows] INTEGER,[Other] VARCHAR(4000))";

					try
					{
						cn.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), (QueryParameterCollection)null, 0);

						columns = new ColumnInfoCollection();

						// The metadata mirrors the DDL just run, so the new table need not be read
						// back.
						columns.e(new ColumnInfo("_id", 16, 255));
						columns.e(new ColumnInfo("ReplicateId", 16, 255));
						columns.e(new ColumnInfo("Source", 16, 4000));
						columns.e(new ColumnInfo("Destination", 16, 4000));
						columns.e(new ColumnInfo("Query", 16, 4000));
						columns.e(new ColumnInfo("LastModTime", 6, 19));
						columns.e(new ColumnInfo("LastRunTime", 6, 19));
						columns.e(new ColumnInfo("Status", 16, 1));
						columns.e(new ColumnInfo("Info", 16, 4000));
						columns.e(new ColumnInfo("AffectedRows", 11, 10));
						columns.e(new ColumnInfo("Other", 16, 4000));

						rt = true;
					}
					catch (Exception e)
					{
						if (connection != null && connection.GetLogger() != null)
						{
							connection.GetLogger().Log(2, "", "Creating EVDEFEN_STATUS_TABLE is failed. Error:{0}", Utilities.GetExceptionMessage(e));
						}
						throw;
					}
				}
            } else {
                rt = true;
            }

            return rt;

        }

        /// <summary>
        /// True when a row with this key exists. An empty key means no filter, so any row counts.
        /// Any error gives false.
        /// </summary>
        private bool StatusExists(IDataAccess con, string key) {

            IResultSet cursor = null;
            
            try {
                cursor = QueryStatuses(con, key);
                return cursor.Next();
            }
            catch(Exception) {
                return false;
            }
            finally {
                if(cursor != null) {
                    cursor.Close();
                }
            }
        }
        
        /// <summary>
        /// Builds SELECT * on the status table, filtered by _id when the key is non-empty; the
        /// caller owns the returned cursor and must close it.
        /// </summary>
        private IResultSet QueryStatuses(IDataAccess con, string key) {

            QueryParameterCollection lparams = new QueryParameterCollection();
            SqlCollection<SqlColumn> lcols = new SqlCollection<SqlColumn>();
            lcols.Add(new SqlWildcardColumn());

            SqlSelectStatement lstmt = new SqlSelectStatement();
            lstmt.SetTable(statusTable);
            lstmt.SetColumns(lcols);

            if(!Utilities.IsNullOrEmpty(key)) {            
                SqlConditionNode lcrit = AddCondition(null, lparams, "_id", 16, key);
                lstmt.SetCriteria(lcrit);
            }
     
            var builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(lstmt);

            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
            IResultSet logCursor = con.ExecuteQuery(query, lparams, 0);
           
            return logCursor;
        }


        /// <summary>
        /// Renders the statement with SQLite rebuild options; a null statement gives null. Used for
        /// the Query column and for log messages.
        /// </summary>
        public static string BuildQueryText(SqlReplicateStatement src) {

			if (src != null)
			{
				var builder = SqlBuilder.CreateBuilder();
				builder.SetBuildOptions(RebuildOptions.SQLite);
				return builder.Build(src);
			}
			return null;
        }

        /// <summary>
        /// Joins the three strings, treating null extras as empty, then hashes the UTF-8 bytes with
        /// MD5; the 16-byte digest encodes to a 24-character Base64 key that fits _id.
        /// </summary>
        public static string ComputeKey(string src, string extra1, string extra2) {
            return Utilities.EncodeBase64Bytes(Utilities.ComputeMd5Hash(Utilities.GetUtf8Bytes(src + (extra1==null?"":extra1) + (extra2==null?"":extra2))));
        }

        /// <summary>
        /// Returns the evaluated string value of the first option whose name is ReplicateId,
        /// ignoring case, or null; the enumerator is disposed in every case.
        /// </summary>
        public static string GetReplicateIdOption(SqlCollection<SqlCacheOption> src) {

			if (src != null)
			{
				SqlCollectionEnum<SqlCacheOption> options = src.GetEnumerator();

				try
				{

					while (options.MoveNext())
					{
						SqlCacheOption option = options.Current;

						if (Utilities.EqualsIgnoreCase(option.GetOpName(), "ReplicateId"))
						{
							return option.GetOpValue().Evaluate().GetValueAsString(null);
						}
					}
				}
				finally
				{
					if (options != null)
					{
						options.Dispose();
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Hashes the statement text the same way as ComputeKey; callers pass the clone with
        /// options cleared.
        /// </summary>
        public static string ComputeStatementKey(SqlReplicateStatement src) {

			if (src != null)
			{
				var builder = SqlBuilder.CreateBuilder();
				builder.SetBuildOptions(RebuildOptions.SQLite);
                return Utilities.EncodeBase64Bytes(Utilities.ComputeMd5Hash(Utilities.GetUtf8Bytes(builder.Build(src))));
			}
			return null;
		}

        /// <summary>
        /// Text of up to 4000 characters is returned unchanged; longer text becomes "MD5:" plus 24
        /// Base64 characters, 28 in all.
        /// </summary>
        public static string HashIfLong(string sql) {
            if(!Utilities.IsNullOrEmpty(sql) && sql.Length > 4000) {
                return "MD5:" + Utilities.EncodeBase64Bytes(Utilities.ComputeMd5Hash(Utilities.GetUtf8Bytes(sql)));
            } else {         
                return sql;
            }  
        }

        /// <summary>
        /// Takes the configured key property names and the cache connection string parsed into
        /// properties, and lets BuildKey pick the values.
        /// </summary>
        public static string BuildKeyFromProperties(ConnectionBase connection) {

            string[] key_properties = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(DbOptions.KeyProperties);
            string connection_str = connection.BuildConnectionString(true, false);

            PropertyMap props = DataHelper.ParseQueryParameters(connection_str);
            string key = BuildKey(key_properties, props);

            return key;
        }

        /// <summary>
        /// Only for a ConfiguredDataAccess; its settings' ExcludedProperties supply the names, and
        /// the method returns null when that list is null.
        /// </summary>
        public static string BuildConfigKey(IDataAccess connection) {

            if (!(connection is ConfiguredDataAccess))
            {
                return null;
            }

            ConfiguredDataAccess connectionHTTP = (ConfiguredDataAccess)connection;

            ConnectionSettings settings = connectionHTTP.nF();
            if (settings.ExcludedProperties == null)
            {
                return null;
            }

            PropertyMap res = connectionHTTP.nH();
            string key = BuildKey(settings.ExcludedProperties, res);

            return key;
        }

        /// <summary>
        /// Sorts the names so the key does not depend on their configured order, lowercases each
        /// name, and appends the name-value pairs whose name is present, skipping the rest. A key
        /// over 4000 characters is replaced by its hash code as decimal text.
        /// </summary>
        private static string BuildKey(string[] key_properties, PropertyMap cProps) {

            if(key_properties == null || key_properties.Length == 0)
                return null;

            key_properties = Utilities.SortStrings(key_properties); 

            ConnectionStringWriter key_builder = new ConnectionStringWriter();

            foreach(string key_prop in key_properties) {

                string key_prop_normalized = key_prop.ToLower();
                if(cProps.ContainsKey(key_prop_normalized)) {

                    string val = (string)cProps.GetValue(key_prop_normalized);                    
                    key_builder.Append(key_prop_normalized, val);
                }
            }

            string full_key = key_builder.Build();

			if (full_key.Length > 4000)
			{
				return full_key.GetHashCode() + "";
			}
			else
			{
                return full_key;
            }

        }

        /// <summary>
        /// If the path is an existing directory, the status database file name is appended;
        /// otherwise the path is used as the file. For example, a directory path D gives "data
        /// source=file:" + D + separator + the file name.
        /// </summary>
        private static string BuildDefaultConnectionString(ConnectionBase connection) {

            string path = connection.GetDriverConfig().W();
          
            if(Directory.Exists(path)) {
                path = path + FileHandle.GetDirectorySeparator() + CacheReplicator.StatusDatabaseFile;
            }

            path = "data source=file:" + path;

            return path;
        }

        /// <summary>
        /// A null SqlCap counts as full support; otherwise the capability text must contain INSERT,
        /// UPDATE, DELETE and CREATE, matched as ordinal substrings.
        /// </summary>
        private static bool SupportsStatusTable(IDataAccess connection)
        {

			DbOption option = connection.GetDbOption();
			bool dml_supported = option.SqlCap == null || (Utilities.IndexOfOrdinal(option.SqlCap, "INSERT") > -1 && Utilities.IndexOfOrdinal(option.SqlCap, "UPDATE") > -1 && Utilities.IndexOfOrdinal(option.SqlCap, "DELETE") > -1);
            bool ddl_supported = option.SqlCap == null || (Utilities.IndexOfOrdinal(option.SqlCap, "CREATE") > -1);
            return dml_supported && ddl_supported ;
        }

        /// <summary>
        /// The parameter is named p_ plus the current count, and the column's value is the matching
        /// @ reference.
        /// </summary>
        private static void AddColumnParameter(SqlCollection<SqlColumn> cols, QueryParameterCollection lparams, string colname, int coltype, object colval) {
            string param_name = "p_" + lparams.Size();
            cols.Add(new SqlGeneralColumn(colname, new SqlValueExpression("@" + param_name)));
            lparams.Add(new QueryParameter(param_name, coltype, colval));
        }
        
        /// <summary>
        /// Adds a cp_ parameter and ANDs an equality test on colname with any existing condition.
        /// </summary>
        private static SqlConditionNode AddCondition(SqlConditionNode existing_condition, QueryParameterCollection lparams, string colname, int coltype, object colval) {

            string param_name = "cp_" + lparams.Size();

            lparams.Add(new QueryParameter(param_name, coltype, colval));

            if(existing_condition == null) {
                return new SqlCriteria(new SqlGeneralColumn(colname), ComparisonType.EQUAL, new SqlValueExpression("@" + param_name));
            } else {
                return new SqlCondition(existing_condition, SqlLogicalOperator.And, new SqlCriteria(new SqlGeneralColumn(colname), ComparisonType.EQUAL, new SqlValueExpression("@" + param_name)));
            }
        }
    }
}
