/*
 * Supplies the Generic set of ADO.NET objects through one shared factory object, Instance, which
 * the static constructor builds once. The private constructor stops callers from making other
 * factories.
 */
namespace SqlFunctions
{
    using System.Data.Common;

    internal class GenericProviderFactory : DbProviderFactory
    {
        public static GenericProviderFactory Instance;
        public static object SyncLock;

        /// <summary>
        /// The runtime runs a static constructor once per application domain, before the type is
        /// first used, so Instance is set before any caller can read it.
        /// </summary>
        static GenericProviderFactory()
        {
            Instance = null;
            SyncLock = new object();
            lock (SyncLock)
            {
                if (Instance == null)
                {
                    Instance = new GenericProviderFactory();
                }
            }
        }

        /// <summary>
        /// Being private, this constructor leaves Instance as the only way to reach the factory
        /// from outside the class.
        /// </summary>
        private GenericProviderFactory()
        {
        }

        public override bool CanCreateDataSourceEnumerator
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Every Create method builds a new object on each call, and nothing is cached or shared
        /// between calls.
        /// </summary>
        public override DbCommand CreateCommand()
        {
            return new GenericCommand();
        }

        public override DbCommandBuilder CreateCommandBuilder()
        {
            return new GenericCommandBuilder();
        }

        public override DbConnection CreateConnection()
        {
            return new GenericConnection();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new GenericDataAdapter();
        }

        public override DbDataSourceEnumerator CreateDataSourceEnumerator()
        {
            return new GenericDataSourceEnumerator();
        }

        public override DbParameter CreateParameter()
        {
            return new GenericParameter();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new GenericConnectionStringBuilder();
        }
    }
}
