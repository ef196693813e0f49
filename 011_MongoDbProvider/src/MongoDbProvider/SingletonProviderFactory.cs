/*
 * Supplies one shared DbProviderFactory, whose Create methods each return a new Mirorel object of
 * the requested ADO.NET kind. The private constructor keeps outside code from making another
 * instance. The static constructor fills Instance when the type is first used, so callers read
 * Instance rather than constructing a factory.
 */
using System.Data.Common;
using MongoDbProvider;
namespace MongoDbProvider {
    internal class SingletonProviderFactory : System.Data.Common.DbProviderFactory {
        private SingletonProviderFactory() {
        }
        public static SingletonProviderFactory Instance;
        public static object SyncRoot = new object();
        /// <summary>
        /// Generic ADO.NET code checks this flag before calling CreateDataSourceEnumerator.
        /// </summary>
        public override bool CanCreateDataSourceEnumerator {
            get {
                return false;
            }
        }
        public override System.Data.Common.DbCommand CreateCommand() {
            return new MirorelCommand();
        }
        public override System.Data.Common.DbCommandBuilder CreateCommandBuilder() {
            return new MirorelCommandBuilder();
        }
        public override System.Data.Common.DbConnection CreateConnection() {
            return new MirorelConnection();
        }
        public override System.Data.Common.DbDataAdapter CreateDataAdapter() {
            return new MirorelDataAdapter();
        }
        public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator() {
            return new MirorelDataSourceEnumerator();
        }
        public override System.Data.Common.DbParameter CreateParameter() {
            return new MirorelParameter();
        }
        public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder() {
            return new MirorelConnectionStringBuilder();
        }
        /// <summary>
        /// Runs before Instance is first read, so Instance is set by the time any caller sees it.
        /// The null check under the SyncRoot lock keeps a second run from replacing an instance
        /// that already exists.
        /// </summary>
        static SingletonProviderFactory() {
            lock (SyncRoot) {
                if (SingletonProviderFactory.Instance == null) {
                    SingletonProviderFactory.Instance = new SingletonProviderFactory();
                }
            }
        }
    }
}
