/*
 * A DbProviderFactory whose single instance the static constructor creates under SyncRoot and
 * publishes through Instance; each Create method returns a fresh object of the matching Provider
 * type.
 */
using System;
using System.Data.Common;

using SqlFunctions;

namespace SqlFunctions {
	internal class SingletonProviderFactory : DbProviderFactory {
		public static SingletonProviderFactory Instance = null;
		public static System.Object SyncRoot = new System.Object();
		private SingletonProviderFactory() { }
		static SingletonProviderFactory() {
			lock (SyncRoot) {
				if (Instance == null) Instance = new SingletonProviderFactory();
			}
		}

		/// <summary>
		/// Reports no enumerator support to callers that check first, yet
		/// CreateDataSourceEnumerator below still returns a new object when called directly.
		/// </summary>
		public override bool CanCreateDataSourceEnumerator {
			get {
				return false;
			}
		}
		public override System.Data.Common.DbCommand CreateCommand() {
			return new ProviderCommand();
		}
		public override System.Data.Common.DbCommandBuilder CreateCommandBuilder() {
			return new ProviderCommandBuilder();
		}
		public override System.Data.Common.DbConnection CreateConnection() {
			return new ProviderConnection2();
		}
		public override System.Data.Common.DbDataAdapter CreateDataAdapter() {
			return new ProviderDataAdapter();
		}
		public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator() {
			return new ProviderDataSourceEnumerator();
		}
		public override System.Data.Common.DbParameter CreateParameter() {
			return new ProviderParameter();
		}
		public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder() {
			return new ProviderConnectionStringBuilder();
		}
	}
}
