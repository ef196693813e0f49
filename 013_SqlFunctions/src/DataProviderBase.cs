/*
 * Provides the base for per-database provider descriptions and a static registry that maps
 * upper-cased provider names to shared instances. CreateProvider looks names up in that registry
 * and, for unregistered names, builds a name-based or generic provider. An instance obtains a
 * DbConnection from its provider name in one of three ways: a "type, assembly" spec is loaded by
 * reflection, one fixed name uses a generic factory, and other names go through
 * DbProviderFactories. Alternative names are tried in turn when the first attempt returns nothing,
 * and the name that succeeds is written back to providerName. Subclasses supply names and limits
 * through abstract members, and virtual defaults feed a lazily built RebuildOptions used to
 * regenerate SQL.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal abstract class DataProviderBase
    {
        /// <summary>
        /// Keys are stored upper-cased and CreateProvider upper-cases the lookup name, so registry
        /// matching ignores case.
        /// </summary>
        private static TypedHashtable<string, DataProviderBase> Providers;

        internal static StatementRebuilder SqlClientProvider;

        internal static SqliteProvider CsharpSqliteProvider;

        internal static SqliteAdoProvider SqliteProvider2;

        internal static MySqlProviderBase MySqlProvider;

        internal static Mhj CDataMySqlProvider;

        internal static MhB OracleDataAccessProvider;

        internal static MhB OracleClientProvider;

        internal static MhX OracleClientFallbackProvider;

        internal static OleDbProvider AceOleDbProvider;

        internal static PostgresProvider NpgsqlProvider2;

        internal static Db2Provider Db2Provider2;

        internal static MariaDbProvider MariaDbProvider;

        private static JetOleDbProvider JetProvider;

        public abstract string GetDefaultConnectionName();

        public abstract string GetProviderNamespace();

        public abstract string GetDefaultDatabaseName();

        public abstract string GetDriverKey();

        public abstract string GetDbTypeName();

        public abstract string GetDefaultCatalog();

        private bool enabled = false;

        /// <summary>
        /// The list starts empty rather than null, so the Length checks elsewhere need no null
        /// test.
        /// </summary>
        private string[] alternativeProviders = new string[0];

        /// <summary>
        /// Null until GetRebuildOptions builds it or SetRebuildOptions assigns it; once set, it is
        /// reused.
        /// </summary>
        private RebuildOptions rebuildOptions;

        private string providerName;

        protected internal abstract int GetMaxPrecision();

        public abstract string GetNativeTypeName();

        public abstract string GetDefaultTypeName();

        public abstract string GetDefaultSchemaName();

        public abstract string GetSizedTypeName(bool p0, int p1);

        public abstract bool CanAlterColumnSize();

        public abstract bool CanAlterColumnType();

        public abstract bool CanBackupRows();

        public abstract string GetQualifiedName(string p0, string p1);

        protected internal abstract DataProviderBase ResolveAlias();

        /// <summary>
        /// Runs once per process. The instances created here are shared by every caller that
        /// CreateProvider hands them to, so any state set on them is shared too.
        /// </summary>
        static DataProviderBase()
        {
            Providers = new TypedHashtable<string, DataProviderBase>();
            SqlClientProvider = new StatementRebuilder();
            CsharpSqliteProvider = new SqliteProvider();
            SqliteProvider2 = new SqliteAdoProvider();
            MySqlProvider = new MySqlProviderBase();
            CDataMySqlProvider = new Mhj();
            OracleDataAccessProvider = new MhB();
            OracleClientProvider = new MhB("System.Data.OracleClient");
            OracleClientFallbackProvider = new MhX();
            AceOleDbProvider = new OleDbProvider();
            NpgsqlProvider2 = new PostgresProvider();
            Db2Provider2 = new Db2Provider();
            MariaDbProvider = new MariaDbProvider();
            JetProvider = new JetOleDbProvider();
            Providers.SetItem("redshift".ToUpper(), new NpgsqlProvider());
            Providers.SetItem("System.Data.CData.Redshift".ToUpper(), new RedshiftProvider());
            Providers.SetItem("System.Data.SqlClient".ToUpper(), SqlClientProvider);
            Providers.SetItem("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToUpper(), CsharpSqliteProvider);
            Providers.SetItem("System.Data.SQLite".ToUpper(), SqliteProvider2);
            Providers.SetItem("MySql.Data.MySqlClient".ToUpper(), MySqlProvider);
            Providers.SetItem("System.Data.CData.MySQL".ToUpper(), CDataMySqlProvider);
            Providers.SetItem("Oracle.DataAccess.Client".ToUpper(), OracleDataAccessProvider);
            Providers.SetItem("System.Data.OracleClient".ToUpper(), OracleClientProvider);
            Providers.SetItem("System.Data.OracleClient".ToUpper(), OracleClientFallbackProvider);
            Providers.SetItem("Microsoft.ACE.OLEDB.12.0".ToUpper(), AceOleDbProvider);
            Providers.SetItem("Microsoft.Jet.OLEDB.4.0".ToUpper(), JetProvider);
            Providers.SetItem("Npgsql".ToUpper(), NpgsqlProvider2);
            Providers.SetItem("IBM.Data.DB2".ToUpper(), Db2Provider2);
            Providers.SetItem("org.mariadb.jdbc.Driver".ToUpper(), MariaDbProvider);
            Providers.SetItem("System.Data.CData.PostgreSQL".ToUpper(), new PostgresCDataProvider());
        }

        protected DataProviderBase()
        {
        }

        /// <summary>
        /// A null connection becomes a ConnectionException naming the provider. The details come
        /// only from the primary name's attempt, because errors from alternative names are
        /// discarded. The connection string is assigned, but the connection is not opened here.
        /// </summary>
        public virtual DbConnection CreateConnection2(string connectionString)
        {
            string error;
            DbConnection connection = this.CreateConnection(out error);
            if (connection == null)
            {
                object[] args = new object[2];
                args[0] = this.GetProviderName();
                args[1] = error;
                throw ErrorFactory.O("ConnectionException", "Unable to establish a connection using provider [{0}]. Details: {1}", args);
            }
            connection.ConnectionString = connectionString;
            return connection;
        }

        public string GetProviderName()
        {
            // An empty or null name falls back to the subclass default before it is returned.
            if (this.providerName == null || this.providerName.Length == 0)
            {
                this.providerName = this.GetDefaultConnectionName();
            }
            // When alternatives exist, a connection is created and disposed only for its side
            // effect: the connection helpers store the name that actually worked in providerName,
            // so the returned name reflects it.
            if (this.alternativeProviders.Length > 0)
            {
                using (DbConnection connection = this.CreateDefaultConnection())
                {
                }
            }
            return this.providerName;
        }

        public void SetProviderName(string name)
        {
            this.providerName = name;
        }

        public void SetAlternativeProviders(string[] names)
        {
            if (names != null)
            {
                // A null argument leaves the previous list in place.
                this.alternativeProviders = names;
            }
        }

        private DbConnection CreateDefaultConnection()
        {
            string error;
            return this.CreateConnection(out error);
        }

        private DbConnection CreateConnection(out string error)
        {
            error = "";
            if (string.IsNullOrEmpty(this.providerName))
            {
                this.providerName = this.GetDefaultConnectionName();
            }
            DbConnection connection = this.CreateConnectionCore(this.providerName, out error);
            // Alternatives are tried in array order and the first non-null connection wins. If
            // none works, null is returned and the error still describes the primary name.
            if (connection == null && this.alternativeProviders.Length > 0)
            {
                foreach (string alternative in this.alternativeProviders)
                {
                    connection = this.CreateConnectionFor(alternative);
                    if (connection != null)
                    {
                        break;
                    }
                }
            }
            return connection;
        }

        private DbConnection CreateConnectionFor(string name)
        {
            string error;
            return this.CreateConnectionCore(name, out error);
        }

        private DbConnection CreateConnectionCore(string name, out string error)
        {
            // An empty name is the only case that sets an error message without trying any load.
            if (string.IsNullOrEmpty(name))
            {
                error = "The cache provider cannot be empty.";
                return null;
            }
            error = "";
            // A comma marks a "TypeName, AssemblyName" spec, which is loaded by reflection instead
            // of through the factory registry.
            if (name.IndexOf(',') > -1)
            {
                return this.LoadConnectionFromAssembly(name);
            }
            DbConnection connection = null;
            // This one name is matched case-insensitively and served by a fixed generic factory
            // instead of the registry.
            if (string.Compare(name, "Community.CsharpSqlite.SQLiteClient.SqliteConnection", true) == 0)
            {
                connection = GenericProviderFactory.Instance.CreateConnection();
                this.providerName = name;
            }
            // The factory registry is consulted only if the fixed-name branch produced nothing.
            // providerName is updated only when a connection was actually created.
            if (connection == null && (connection = this.CreateFromFactory(name, out error)) != null)
            {
                this.providerName = name;
            }
            return connection;
        }

        private DbConnection LoadConnectionFromAssembly(string spec)
        {
            string typeName = "";
            string assemblyName = "";
            // Empty segments are dropped and only the first two parts are used. Example: "Ns.Conn,
            // Lib" gives type "Ns.Conn" and assembly "Lib", looked up first as Lib.dll beside the
            // executing assembly.
            if (spec.IndexOf(',') > -1)
            {
                string[] parts = spec.Split(new char[]
                {
                    ','
                }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1)
                {
                    typeName = parts[0].Trim();
                    assemblyName = parts[1].Trim();
                }
            }
            DbConnection connection = null;
            if (!string.IsNullOrEmpty(assemblyName))
            {
                try
                {
                    Assembly assembly = null;
                    // Each load attempt swallows its own failure, so a missing file simply moves
                    // on to loading by partial name.
                    try
                    {
                        string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), assemblyName + ".dll");
                        AssemblyName name = AssemblyName.GetAssemblyName(path);
                        assembly = Assembly.Load(name);
                    }
                    catch (Exception)
                    {
                    }
                    if (assembly == null)
                    {
                        try
                        {
                            assembly = Assembly.LoadWithPartialName(assemblyName);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (assembly != null)
                    {
                        Type type = assembly.GetType(typeName);
                        if (type != null)
                        {
                            object instance = null;
                            // If the type cannot be constructed with no arguments, the fallback
                            // builds a one-column row holding its assembly-qualified name, the
                            // form DbProviderFactories.GetFactory(DataRow) reads.
                            try
                            {
                                instance = Activator.CreateInstance(type);
                            }
                            catch (Exception)
                            {
                                DataTable dataTable = new DataTable();
                                dataTable.Columns.Add("AssemblyQualifiedName");
                                DataRow dataRow = dataTable.NewRow();
                                dataRow["AssemblyQualifiedName"] = type.AssemblyQualifiedName;
                                instance = DbProviderFactories.GetFactory(dataRow);
                            }
                            // A factory instance yields a new connection, and a connection
                            // instance is used as is; anything else leaves the result null. Every
                            // failure in this method is swallowed, so callers see null with an
                            // empty error.
                            if (instance is DbProviderFactory)
                            {
                                connection = ((DbProviderFactory)instance).CreateConnection();
                                this.providerName = spec;
                            }
                            else if (instance is DbConnection)
                            {
                                connection = (DbConnection)instance;
                                this.providerName = spec;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return connection;
        }

        private DbConnection CreateFromFactory(string name, out string error)
        {
            error = "";
            try
            {
                // GetFactory throws for names that are not registered, and that exception's
                // message becomes the error text returned to the caller.
                DbProviderFactory factory = DbProviderFactories.GetFactory(name);
                if (factory != null)
                {
                    return factory.CreateConnection();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return null;
        }

        public virtual string GetQuoteFormat()
        {
            return "\"{0}\"";
        }

        public virtual object ConvertParameterValue(object value, DbType type)
        {
            return value;
        }

        public virtual DbType MapParameterType(DbType type)
        {
            return type;
        }

        public virtual Dialect GetDialect()
        {
            return null;
        }

        public virtual string GetDecimalTypeName(int precision, int scale)
        {
            // Precision is clamped to 1..max, scale to 0..max scale, and then scale is capped at
            // precision. Example with max 38: (0, -2) gives decimal(1, 0), (40, 50) gives
            // decimal(38, 38), and (5, 10) gives decimal(5, 5).
            if (precision < 1)
            {
                precision = 1;
            }
            if (precision > this.GetMaxPrecision())
            {
                precision = this.GetMaxPrecision();
            }
            if (scale < 0)
            {
                scale = 0;
            }
            if (scale > this.GetMaxScale())
            {
                scale = this.GetMaxScale();
            }
            if (scale > precision)
            {
                scale = precision;
            }
            return "decimal(" + precision + ", " + scale + ")";
        }

        public virtual string GetIdentityColumnDefinition()
        {
            return " INTEGER Primary Key AUTOINCREMENT ";
        }

        protected internal virtual int GetMaxScale()
        {
            return this.GetMaxPrecision();
        }

        public virtual string GetDefaultTypeAlias()
        {
            return this.GetDefaultTypeName();
        }

        public virtual bool SupportsSchemaNames()
        {
            return true;
        }

        public virtual bool SupportsCatalogNames()
        {
            return true;
        }

        public virtual bool SupportsNullableColumns()
        {
            return true;
        }

        public virtual bool SupportsIdentityInsert()
        {
            return false;
        }

        public virtual bool RequiresTransactionForDdl()
        {
            return false;
        }

        public virtual RebuildOptions GetRebuildOptions()
        {
            if (this.rebuildOptions == null)
            {
                // Built from the virtual hooks on the first call only; later changes to those
                // hooks have no effect unless SetRebuildOptions replaces the cached object.
                this.rebuildOptions = new RebuildOptions(this.GetQuoteFormat(), this.GetParameterFormat(), this.CanAlterColumnSize(), this.CanAlterColumnType(), this.CanBackupRows(), this.SupportsIdentityInsert(), this.RequiresTransactionForDdl(), false);
            }
            return this.rebuildOptions;
        }

        public virtual bool SupportsBulkOperations()
        {
            return true;
        }

        public void SetRebuildOptions(RebuildOptions options)
        {
            this.rebuildOptions = options;
        }

        public virtual string GetParameterFormat()
        {
            return "@{0}";
        }

        public bool IsEnabled()
        {
            return this.enabled;
        }

        public static DataProviderBase CreateProvider(string name)
        {
            // The name must not be null, because ToUpper is called on it. A registered name
            // returns the shared instance after ResolveAlias. Otherwise, each call creates a new
            // provider, chosen by whether the name starts with the prefix checked below.
            DataProviderBase provider = Providers.GetItem(name.ToUpper());
            if (provider != null)
            {
                provider = provider.ResolveAlias();
            }
            else if (name.StartsWith("System.Data.CData."))
            {
                provider = new NamedProvider(name);
            }
            else
            {
                provider = new GenericSqlProvider(name);
            }
            return provider;
        }

        public virtual string BuildStatement(SqlParser parser)
        {
            SqlBuilder sqlBuilder;
            // Without a dialect, the builder is created from a fixed dialect name. In both
            // branches the cached rebuild options set the quoting and parameter formats.
            if (this.GetDialect() == null)
            {
                sqlBuilder = SqlBuilder.CreateBuilder("Sqlite");
            }
            else
            {
                sqlBuilder = SqlBuilder.CreateBuilder(this.GetDialect());
            }
            sqlBuilder.SetBuildOptions(this.GetRebuildOptions());
            return sqlBuilder.Build(parser.GetStatement());
        }

        public string FormatIdentifier(string name)
        {
            // For MhB instances the quoted name is upper-cased, quotes included. Example with the
            // default format: name gives "NAME" inside double quotes.
            return (this is MhB) ? this.QuoteIdentifier(name).ToUpper() : this.QuoteIdentifier(name);
        }

        public virtual string BuildUpdateJoinQuery(string targetTable, string sourceTable, ItemList<string> columns, int[] keyIndexes)
        {
            // Returns null unless a subclass overrides it with its own update-join SQL.
            return null;
        }

        public virtual string GetCatalogPrefix()
        {
            return null;
        }

        public virtual string QuoteIdentifier(string name)
        {
            // The name is inserted into the quote format as an argument, so braces inside the name
            // are copied as they are. Example with the default format: Name gives "Name" in double
            // quotes.
            return string.Format(this.GetQuoteFormat(), name);
        }
    }
}
