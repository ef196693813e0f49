/*
 * Entry point that hands out Snowflake ADO.NET objects through the shared Instance. GetInformation
 * reports provider details as name/value pairs read from ProviderMetadata and the configuration
 * reader. The IServiceProvider hook returns Entity Framework provider services by loading a
 * companion assembly through reflection, and only when that exact service type is requested.
 */
namespace System.Data.CData.Snowflake {
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;

  public class SnowflakeProviderFactory : global::SqlFunctions.ProviderFactoryBase, IServiceProvider {
    /// <summary>
    /// Resolved once in the static constructor with throwOnError set to false, so it is null when
    /// System.Data.Entity cannot be loaded. In that case GetService matches no non-null request.
    /// </summary>
    private static Type dbProviderServicesType;
    
    public static SnowflakeProviderFactory Instance;

    static SnowflakeProviderFactory() {
      Instance = new SnowflakeProviderFactory();
      dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
    }

    public override System.Data.Common.DbConnection CreateConnection() {
      return new SnowflakeConnection();
    }

    public override System.Data.Common.DbCommand CreateCommand() {
      return new SnowflakeCommand();
    }

    public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder() {
      return new SnowflakeConnectionStringBuilder();
    }

    public override System.Data.Common.DbParameter CreateParameter() {
      return new SnowflakeParameter();
    }

    public override System.Data.Common.DbDataAdapter CreateDataAdapter() {
      return new SnowflakeDataAdapter();
    }

    public override System.Data.Common.DbCommandBuilder CreateCommandBuilder() {
      return new SnowflakeCommandBuilder();
    }

    /// <summary>
    /// Both members throw NotSupportedException, so callers get an error here rather than a null.
    /// </summary>
    public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator() {
      throw new NotSupportedException();
    }

    public override System.Security.CodeAccessPermission CreatePermission(System.Security.Permissions.PermissionState state) {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Builds a new dictionary on every call with a fixed set of keys. The last key is the text
    /// form of the PreferredCacheOptions option, paired with its configured value as a string.
    /// </summary>
    public static Dictionary<string, string> GetInformation(string platform) {
      Dictionary<string, string> info = new Dictionary<string, string>();
      info.Add("Product", global::SqlFunctions.ProviderMetadata.GetPropertyValue("Product"));
      info.Add("Version", global::SqlFunctions.ProviderMetadata.GetPropertyValue("Version"));
      info.Add("Datasource", global::SqlFunctions.ProviderMetadata.GetPropertyValue("Datasource"));
      info.Add("NodeId", global::SqlFunctions.ProviderMetadata.GetPropertyValue("NodeId"));
      info.Add("HelpURL", global::SqlFunctions.ProviderMetadata.GetPropertyValue("HelpURL"));
      info.Add("License", global::SqlFunctions.ProviderMetadata.GetPropertyValue("License"));
      info.Add("Location", global::SqlFunctions.ProviderMetadata.GetPropertyValue("Location"));
      info.Add("Environment", global::SqlFunctions.ProviderMetadata.GetPropertyValue("Environment"));
      info.Add("DataSyncVersion", global::SqlFunctions.ProviderMetadata.GetPropertyValue("DataSyncVersion"));
      info.Add("DataSyncCategory", global::SqlFunctions.ProviderMetadata.GetPropertyValue("DataSyncCategory"));
      info.Add("AppCfg", global::SqlFunctions.ProviderMetadata.GetPropertyValue("AppCfg"));
      info.Add(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions.ToString(), global::SqlFunctions.ProviderConfiguration.ConfigReader.GetConfigAsString(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions));
     
      return info;
    }

    /// <summary>
    /// Answers only a request for the DbProviderServices type. It then loads the companion assembly
    /// by full name and returns the static Instance field of SnowflakeProviderServices. It returns
    /// null when the type or field is missing, while Assembly.Load throws if the assembly cannot be
    /// found.
    /// </summary>
    object IServiceProvider.GetService(Type serviceType) {
      if (serviceType == dbProviderServicesType) {
        System.Reflection.Assembly assembl = System.Reflection.Assembly.Load("System.Data.CData.Snowflake.Entities.EF6, Version=19.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf");
        Type type = assembl.GetType("System.Data.CData.Snowflake.SnowflakeProviderServices");
        if (type != null) {
          System.Reflection.FieldInfo field = type.GetField("Instance");
          if (field != null) {
            return field.GetValue(null);
          }
        }
      }
      return null;
    }    
  }
}
