/*
 * Produces the connection, command, parameter, adapter, command builder and connection string
 * builder objects, through the static Instance created in the static constructor. It also answers
 * IServiceProvider requests for the Entity Framework provider services type by loading a companion
 * assembly through reflection. GetInformation reports product properties shaped by a named
 * platform.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;

using SqlFunctions;

namespace System.Data.CData.Elasticsearch {

	public class ElasticsearchProviderFactory : ProviderFactory, IServiceProvider
	{
		private static Type dbProviderServicesType;
		static ElasticsearchProviderFactory() {
            Instance = new ElasticsearchProviderFactory();
			// Resolved once by assembly-qualified name with throwOnError false. Where that
			// assembly is absent the field is null, and GetService returns null for any non-null
			// service type.
			dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
		}

		public static ElasticsearchProviderFactory Instance;

		public override DbConnection CreateConnection()
		{
			return new ElasticsearchConnection();
		}

		public override DbCommand CreateCommand()
		{
			return new ElasticsearchCommand();
		}

		public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
			return new ElasticsearchConnectionStringBuilder();
		}

		public override DbParameter CreateParameter()
		{
			return new ElasticsearchParameter();
		}

		public override DbDataAdapter CreateDataAdapter()
		{
			return new ElasticsearchDataAdapter();
		}

		public override DbCommandBuilder CreateCommandBuilder()
		{
			return new ElasticsearchCommandBuilder();
		}

		/// <summary>
		/// Enumeration and code access permissions are not supported here; both methods throw
		/// rather than return null.
		/// </summary>
		public override DbDataSourceEnumerator CreateDataSourceEnumerator()
		{
			throw new NotSupportedException();
		}

		public override System.Security.CodeAccessPermission CreatePermission(System.Security.Permissions.PermissionState state)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Ten properties are always added. A platform equal to sync under
		/// StringUtil.EqualsIgnoreCase adds the preferred cache options and two data sync
		/// properties, and License is left out for cloudhub, enterprisehub and sync. So sync gives
		/// 13 keys without License, and any other platform gives 11 with it.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string,string> GetInformation(string platform) {
			var i = new System.Collections.Generic.Dictionary<string,string>();
			i.Add("Product", ProviderConfig.GetProperty("Product"));
			i.Add("Version", ProviderConfig.GetProperty("Version"));
			i.Add("Datasource", ProviderConfig.GetProperty("Datasource"));
			i.Add("NodeId", ProviderConfig.GetProperty("NodeId"));
			i.Add("HelpURL", ProviderConfig.GetProperty("HelpURL"));
			i.Add("SKU", ProviderConfig.GetProperty("SKU"));
			i.Add("Location", ProviderConfig.GetProperty("Location"));
			i.Add("Environment", ProviderConfig.GetProperty("Environment"));
			i.Add("AppCfg", ProviderConfig.GetProperty("AppCfg"));
			i.Add("MarketingCategory", ProviderConfig.GetProperty("MarketingCategory"));
			if (StringUtil.EqualsIgnoreCase("sync", platform)) {
				i.Add(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions.ToString(), ProviderSetup.OptionBuilder.GetConfigAsString(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions));
				i.Add("DataSyncVersion", ProviderConfig.GetProperty("DataSyncVersion"));
				i.Add("DataSyncCategory", ProviderConfig.GetProperty("DataSyncCategory"));
			}
			if (! (StringUtil.EqualsIgnoreCase("cloudhub", platform) || StringUtil.EqualsIgnoreCase("enterprisehub", platform) || StringUtil.EqualsIgnoreCase("sync", platform)))
				i.Add("License", ProviderConfig.GetProperty("License"));
			return i;
		}

		/// <summary>
		/// Only the DbProviderServices type gets an answer. The services type is looked up in the
		/// loaded assembly and its public static Instance field is read by reflection; a missing
		/// type or field falls through to null.
		/// </summary>
		object IServiceProvider.GetService(Type serviceType) {
			if (serviceType == dbProviderServicesType) {
				Assembly a = System.Reflection.Assembly.Load("System.Data.CData.Elasticsearch.Entities, Version=20.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076");
				if (a != null) {
				    Type servicesType = a.GetType("System.Data.CData.Elasticsearch.ElasticsearchProviderServices");
				    if (servicesType != null) {
					FieldInfo fi = servicesType.GetField("Instance");
					if (fi != null)
						return fi.GetValue(null);
				    }
				}
			}
			return null;
		}
	}
}
