/*
 * Exposes the public provider factory through a static Instance that the static constructor sets.
 * The Create methods return new Redshift connection, command, builder, parameter and adapter
 * objects, while enumerator and permission requests throw NotSupportedException. GetService
 * resolves the Entity Framework provider services by loading a named assembly and reading its
 * static Instance field, and returns null when any step finds nothing. GetInformation gathers
 * configuration values into a new dictionary on each call.
 */
using System; using System.Collections.Generic; using System.Data.Common; using System.Reflection; using RedshiftProvider;
namespace System.Data.CData.Redshift
{
  /// <include file='doc\RedshiftProviderFactory.uex' path='docs/doc[@for="RedshiftProviderFactory"]/*' />
  public class RedshiftProviderFactory : rq, IServiceProvider
  {
    /// <include file='doc\RedshiftProviderFactory.uex' path='docs/member[@name="CreateConnection"]/*' />
    public override System.Data.Common.DbConnection CreateConnection() { DbConnection redshiftProviderFactory; return (redshiftProviderFactory = new RedshiftConnection());                          }
    /// <include file='doc\RedshiftProviderFactory.uex' path='docs/member[@name="CreateCommand"]/*' />
    public override System.Data.Common.DbCommand CreateCommand()       { DbCommand redshiftProviderFactory;    return (redshiftProviderFactory = new RedshiftCommand());                             }
    /// <include file='doc\RedshiftProviderFactory.uex' path='docs/member[@name="CreateConnectionStringBuilder"]/*' />
    public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder() { DbConnectionStringBuilder redshiftProviderFactory; return (redshiftProviderFactory = new RedshiftConnectionStringBuilder());       }
    /// <include file='doc\RedshiftProviderFactory.uex' path='docs/member[@name="CreateParameter"]/*' />
    public override System.Data.Common.DbParameter CreateParameter()   { DbParameter redshiftProviderFactory;  return (redshiftProviderFactory = new RedshiftParameter());                              }
    /// <include file='doc\RedshiftProviderFactory.uex' path='docs/member[@name="CreateDataAdapter"]/*' />
    public override System.Data.Common.DbDataAdapter CreateDataAdapter() { DbDataAdapter redshiftProviderFactory;  return (redshiftProviderFactory = new RedshiftDataAdapter());                    }
    /// <include file='doc\RedshiftProviderFactory.uex' path='docs/member[@name="CreateCommandBuilder"]/*' />
    public override System.Data.Common.DbCommandBuilder CreateCommandBuilder() { DbCommandBuilder redshiftProviderFactory;  return(redshiftProviderFactory = new RedshiftCommandBuilder());          }
                                                                                                                                                                      
    /// <include file='doc\RedshiftProviderFactory.uex' path='docs/member[@name="CreateDataSourceEnumerator"]/*' />
    public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator() { throw new NotSupportedException(); }
    /// <include file='doc\RedshiftProviderFactory.uex' path='docs/member[@name="CreatePermission"]/*' />
    public override System.Security.CodeAccessPermission CreatePermission(System.Security.Permissions.PermissionState state) { throw new NotSupportedException();   }

    /// <summary>
    /// Builds a new dictionary on every call, so callers may change it freely.
    /// </summary>
    public static Dictionary<string,string> GetInformation(string platform) {
       Dictionary<string,string> ret_value= new Dictionary<string, string>();
       // Each value is whatever ProviderConfig.GetProperty returns, and a null value is stored as
       // is.
       ret_value.Add("Product"                , ProviderConfig.GetProperty("Product"));
       ret_value.Add("Version"                , ProviderConfig.GetProperty("Version"));
       ret_value.Add("Datasource"             , ProviderConfig.GetProperty("Datasource"));
       ret_value.Add("NodeId"                 , ProviderConfig.GetProperty("NodeId"));
       ret_value.Add("HelpURL"                , ProviderConfig.GetProperty("HelpURL"));
       ret_value.Add("License"                , ProviderConfig.GetProperty("License"));
       ret_value.Add("Location"               , ProviderConfig.GetProperty("Location"));
       ret_value.Add("Environment"            , ProviderConfig.GetProperty("Environment"));
       ret_value.Add("DataSyncVersion"        , ProviderConfig.GetProperty("DataSyncVersion"));
       ret_value.Add("DataSyncCategory"       , ProviderConfig.GetProperty("DataSyncCategory"));
       ret_value.Add("AppCfg"                 , ProviderConfig.GetProperty("AppCfg"));
       // The key is the option's ToString text, so it must differ from the eleven literal keys
       // above or Add throws ArgumentException.
       ret_value.Add(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions.ToString(), ConfigSource.U.GetConfigAsString(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions));
       return (ret_value); }

    /// <summary>
    /// Null when System.Data.Entity cannot be resolved, because Type.GetType is called with
    /// throwOnError set to false.
    /// </summary>
    private static Type dbProviderServicesType                         ;
    /// <summary>
    /// Runs once per application domain before first use. DbProviderFactories finds a factory
    /// through its public static Instance field, so this field must be set here.
    /// </summary>
    static RedshiftProviderFactory()                                   { Instance = new RedshiftProviderFactory();
                                                                         // The full assembly-qualified name must match
                                                                         // exactly, or the type stays null and the provider
                                                                         // services are never found by type.
                                                                         dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);}
    /// <include file='doc\RedshiftProviderFactory.uex' path='docs/member[@name="GetService"]/*' />
    object IServiceProvider.GetService(Type serviceType)               { object  redshiftProviderFactory;         if (serviceType == dbProviderServicesType) { Assembly a = Assembly.Load("System.Data.CData.Redshift.Entities.EF6, Version=19.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf"); Type t = a.GetType("System.Data.CData.Redshift.RedshiftProviderServices"); if (t != null) {  FieldInfo fi = t.GetField("Instance"); if (fi != null)  return (redshiftProviderFactory= fi.GetValue(null)); } } return (redshiftProviderFactory = null);  }
    /// <include file='doc\RedshiftProviderFactory.uex' path='docs/member[@name="Instance"]/*' />
    public static RedshiftProviderFactory Instance;
  }
}
