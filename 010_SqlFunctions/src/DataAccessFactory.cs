/*
 * Creates provider-specific data-access sessions and caches them. GetOrCreateDataAccess builds a
 * cache key from the provider name and the properties. It returns the cached session for that key,
 * or creates one through CreateDataAccess, connects it and stores it. CreateDataAccess picks the
 * session class by testing the provider name against each provider in turn, and gives the session
 * a ConnectionWrapper over the properties and the shared connection.
 * CreateDataAccessFromConnection works out the provider name from a DbConnection's type and
 * returns a new session that is not connected or cached. DisconnectAll disconnects every cached
 * session and empties the cache.
 */
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class DataAccessFactory
    {
        /// <summary>
        /// Passed to every wrapper this factory creates, and used for logging when it is not null.
        /// </summary>
        protected internal IDataConnection connection;
        /// <summary>
        /// Sessions keyed by BuildCacheKey; also the lock object for GetOrCreateDataAccess and
        /// DisconnectAll.
        /// </summary>
        private TypedHashtable<string, ISqlDataSession> dataAccesses = new TypedHashtable<string, ISqlDataSession>();

        public DataAccessFactory(IDataConnection connection)
        {
            this.connection = connection;
        }

        public ISqlDataSession GetOrCreateDataAccess(string providerName, ColumnCollection properties)
        {
            string key = BuildCacheKey(providerName, properties);
            // Lookup, creation, Connect and insertion all run under one lock, so two threads with
            // the same key cannot both create a session. Other callers wait while a session
            // connects.
            lock (dataAccesses)
            {
                if (dataAccesses.ContainsKey(key))
                {
                    return dataAccesses.GetItem(key);
                }
                ISqlDataSession session = CreateDataAccess(providerName, properties);
                // Connect runs before the session is stored. If it throws, nothing is cached and
                // the next call with that key tries again.
                session.Connect();
                dataAccesses.Put(key, session);
                return session;
            }
        }

        /// <summary>
        /// The first test that matches wins, so the order matters. The Snowflake name is tested
        /// before the general "System.Data.CData." prefix, and a name that no test accepts falls
        /// through to TempTableSqlDriver.
        /// </summary>
        public virtual ISqlDataSession CreateDataAccess(string providerName, ColumnCollection properties)
        {
            ISqlDataSession session;
            IDataConnection wrapper = new ConnectionWrapper(properties, connection);
            if (SqlServerDataAccess.IsSqlServerName(providerName))
            {
                session = new SqlServerDataAccess(wrapper);
            }
            else if (OracleDataProvider.IsOracleConnection(providerName))
            {
                // For this branch, storesuppercaseidentifiers is set to "true" in the caller's own
                // collection when absent. The wrapper is then rebuilt, so the session gets a
                // wrapper made after that change.
                if (!properties.ContainsKey("storesuppercaseidentifiers"))
                {
                    properties.o("storesuppercaseidentifiers", "true");
                    wrapper = new ConnectionWrapper(properties, connection);
                }
                session = new OracleDataProvider(wrapper, providerName);
            }
            else if (SqliteMetaDataProvider.IsSqliteConnectionString(providerName))
            {
                session = new SqliteMetaDataProvider(wrapper);
            }
            else if (MySqlDataProvider.IsMetadataTable(providerName))
            {
                session = new MySqlDataProvider(wrapper);
            }
            else if (PostgreSqlProvider.IsPostgreSqlProvider(providerName))
            {
                session = new PostgreSqlProvider(wrapper);
            }
            else if (Tu.q(providerName))
            {
                session = new Tu(wrapper);
            }
            else if (Db2DataProvider.IsDb2ProviderName(providerName))
            {
                session = new Db2DataProvider(wrapper);
            }
            else if (Db2SchemaProvider.IsDb2Provider(providerName))
            {
                session = new Db2SchemaProvider(wrapper);
            }
            else if (OdbcDialect.IsOdbcProvider(providerName))
            {
                session = new OdbcDialect(wrapper);
            }
            else if (Tk.S(providerName))
            {
                session = new Tk(wrapper);
            }
            else if (FileMakerDialect.GetParamDirectionCode(providerName))
            {
                session = new FileMakerDialect(wrapper);
            }
            else if (FirebirdSchemaProvider.IsMetadataTable(providerName))
            {
                session = new FirebirdSchemaProvider(wrapper);
            }
            else if (uN.J(providerName))
            {
                session = new uN(wrapper);
            }
            else if (StringUtil.st(providerName, "System.Data.CData.Snowflake"))
            {
                session = new MariaDbSchemaReader(wrapper);
            }
            else if (SqliteDataProvider.IsSqliteProvider(providerName))
            {
                session = new SqliteDataProvider(wrapper);
            }
            else if (MariaDbConnector.IsMariaDbName(providerName))
            {
                session = new MariaDbConnector(wrapper);
            }
            else if (providerName.StartsWith("System.Data.CData."))
            {
                session = new CDataConnection(wrapper);
            }
            else
            {
                session = new TempTableSqlDriver(wrapper);
            }
            return session;
        }

        public virtual IDataAccess CreateDataAccessFromConnection(DbConnection dbConnection, ColumnCollection properties)
        {
            string connectionString = null;
            string connectionType = null;
            // Reading the connection string or the type name may throw. The error is logged, both
            // values stay null, and the checks below then return null.
            try
            {
                connectionString = dbConnection.ConnectionString;
                connectionType = dbConnection.GetType().FullName;
            }
            catch (Exception)
            {
                if (connection != null && connection.GetLogger() != null)
                {
                    connection.GetLogger().Log(2, "[ |Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "Creating the RealDb data context is failed.", "INFO", "Connec");
                }
            }
            if (StringUtil.Xh(connectionString))
            {
                if (connection != null && connection.GetLogger() != null)
                {
                    connection.GetLogger().Log(2, "[ |Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "The connection string is null or empty.", "INFO", "Connec");
                }
                return null;
            }
            if (StringUtil.Xh(connectionType))
            {
                if (connection != null && connection.GetLogger() != null)
                {
                    connection.GetLogger().Log(2, "[ |Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "The providerName is not found. Connection Type: " + connectionType, "INFO", "Connec");
                }
                return null;
            }
            // The connection string is written into the caller's properties under connectionstring
            // before the provider is resolved, so it stays there even if the method later returns
            // null.
            properties.o("connectionstring", connectionString);
            string providerName = null;
            // ConnectionTypeProviders holds pairs, so the loop steps by two. The type name at i is
            // compared with StringUtil.sx, and on the first match the provider at i+1 is taken.
            for (int i = 0; i < ConnectionTypeProviders.Length; i += 2)
            {
                if (StringUtil.sx(connectionType, ConnectionTypeProviders[i]))
                {
                    providerName = ConnectionTypeProviders[i + 1];
                    break;
                }
            }
            // An unlisted type falls back to its namespace: Sample.Data.SampleConnection gives
            // Sample.Data. A type name with no dot, or whose last dot is at index 0, leaves the
            // provider unresolved and the method returns null.
            if (StringUtil.Xh(providerName))
            {
                int index = connectionType.LastIndexOf(".");
                if (index > 0)
                {
                    providerName = connectionType.Substring(0, index);
                }
            }
            if (StringUtil.Xh(providerName))
            {
                if (connection != null && connection.GetLogger() != null)
                {
                    connection.GetLogger().Log(2, "[ |Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "Retrieving the ProviderName is failed. ConnectionType:" + connectionType, "INFO", "Connec");
                }
                return null;
            }
            properties.o("providername", providerName);
            // Unlike GetOrCreateDataAccess, this neither connects the session nor caches it.
            return CreateDataAccess(providerName, properties);
        }

        public void DisconnectAll()
        {
            // Each session is disconnected under the cache lock. A failure from one session is
            // swallowed so the rest are still disconnected. The cache is emptied afterwards, so
            // the next GetOrCreateDataAccess call creates fresh sessions.
            lock (dataAccesses)
            {
                IValueSource keys = dataAccesses.GetKeyList();
                while (keys.YO())
                {
                    string key = (string)keys.Yi();
                    IDataAccess access = dataAccesses.GetItem(key);
                    try
                    {
                        access.Disconnect();
                    }
                    catch (Exception)
                    {
                    }
                }
                dataAccesses.Clear();
            }
        }

        /// <summary>
        /// Feeds the provider name into one SqlTextBuilder. For each property name from
        /// StringUtil.nz, it feeds the pieces name, =', the value and '; into a second builder. It
        /// then joins the two texts and returns StringUtil.XT of the result. A session is reused
        /// only for calls whose key text matches.
        /// </summary>
        private static string BuildCacheKey(string providerName, ColumnCollection properties)
        {
            SqlTextBuilder key = new SqlTextBuilder();
            if (!StringUtil.Xh(providerName))
            {
                key.Ym(providerName);
            }
            SqlTextBuilder values = new SqlTextBuilder();
            if (properties != null)
            {
                RecordList<string> names = new RecordList<string>();
                IValueSource keys = properties.G();
                while (keys.YO())
                {
                    names.Add((string)keys.Yi());
                }
                string[] sortedNames = StringUtil.nz(names.ToArray());
                foreach (string name in sortedNames)
                {
                    // The cast requires every property value to be a string or null; any other
                    // type throws InvalidCastException.
                    values.Ym(name).Ym("='").Ym((string)properties.W(name)).Ym("';");
                }
            }
            if (values.U() > 0)
            {
                if (key.U() > 0)
                {
                    key.Ym(";");
                }
                key.Ym(values.ToString());
            }
            return StringUtil.XT(key.ToString());
        }

        /// <summary>
        /// Pairs of a connection type's full name and a provider name. Each even index holds the
        /// type, and the odd index after it holds its provider. The first matching type wins.
        /// </summary>
        private static readonly string[] ConnectionTypeProviders = new string[]
        {
            "System.Data.SqlClient.SqlConnection", "System.Data.SqlClient",
            "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client",
            "System.Data.OracleClient.OracleConnection", "System.Data.OracleClient",
            "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client",
            "Oracle.ManagedDataAccess.Client.OracleConnection", "Oracle.ManagedDataAccess.Client",
            "System.Data.SQLite.SQLiteConnection", "System.Data.SQLite",
            "System.Data.CData.MySQL.MySQLConnection", "System.Data.CData.MySQL",
            "System.Data.CData.MariaDB.MariaDBConnection", "System.Data.CData.MariaDB",
            "System.Data.CData.PostgreSQL.PostgreSQLConnection", "System.Data.CData.PostgreSQL",
            "System.Data.CData.Redshift.RedshiftConnection", "System.Data.CData.Redshift",
            "IBM.Data.DB2.DB2Connection", "IBM.Data.DB2",
            "System.Data.CData.DB2.DB2Connection", "System.Data.CData.DB2",
            "Community.CsharpSqlite.SQLiteClient.SqliteConnection", "Community.CsharpSqlite.SQLiteClient.SqliteConnection"
        };
    }
}
