/*
 * Provides one shared DbProviderFactory instance whose Create methods each return a new provider
 * object. The static constructor fills Instance once under InstanceLock, and the private
 * constructor stops other code from making more instances.
 */
using System; using System.Text; using System.Data; using System.IO; using System.Data.SqlTypes; using System.Data.Common;using System.Reflection;
namespace RedshiftProvider {
 internal class InternalProviderFactory : DbProviderFactory {
   public static InternalProviderFactory   Instance= null;
   public static Object InstanceLock= new Object();
   private InternalProviderFactory() {}
   static InternalProviderFactory() { lock (InstanceLock) if (Instance == null) Instance = new InternalProviderFactory(); } 

   /// <summary>
   /// Reports false, so callers that check this flag first will not ask for a data source
   /// enumerator.
   /// </summary>
   public override bool CanCreateDataSourceEnumerator   {  get { return false; } }

   public override DbCommand CreateCommand()                          { return new JlJ(); }

   public override DbCommandBuilder CreateCommandBuilder()            { return new JlI(); }

   public override DbConnection CreateConnection()                    { return new Jla(); }

   public override DbDataAdapter CreateDataAdapter()                  { return new JlK(); }

   public override DbDataSourceEnumerator CreateDataSourceEnumerator() { return new JlB(); }

   public override DbParameter CreateParameter()                      { return new Jlp(); }

   public override DbConnectionStringBuilder CreateConnectionStringBuilder() {return new Jlo();}
 }
}
