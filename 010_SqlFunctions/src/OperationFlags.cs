namespace SqlFunctions
{
    internal class OperationFlags
    {
        public OperationFlags()
        {
        }

        /// <summary>
        /// Every bit set, covering all flags below as well as any unused bits.
        /// </summary>
        public static readonly uint AllFlags = 4294967295u;
        /// <summary>
        /// Single-bit masks that can be combined; each has a matching lowercase name below.
        /// </summary>
        public static readonly uint DdlFlag = 1u;
        public static readonly uint InsertFlag = 2u;
        public static readonly uint UpdateFlag = 4u;
        public static readonly uint DeleteFlag = 8u;
        public static readonly uint UpsertFlag = 16u;
        public static readonly uint ExecuteFlag = 32u;
        public static readonly uint ReplicateFlag = 64u;
        public static readonly uint CacheFlag = 128u;
        public static readonly uint SysConnectionPropsFlag = 256u;
        public static readonly uint SelectIntoFlag = 512u;
        public static readonly uint LoggingToFileFlag = 1024u;
        public static readonly uint CreateSchemaFlag = 2048u;
        public static readonly uint LocalViewDdlFlag = 4096u;

        public static readonly string AllName = "all";
        public static readonly string DdlName = "ddl";
        public static readonly string InsertName = "insert";
        public static readonly string UpdateName = "update";
        public static readonly string UpsertName = "upsert";
        public static readonly string DeleteName = "delete";
        public static readonly string ExecuteName = "execute";
        public static readonly string ReplicateName = "replicate";
        public static readonly string CacheName = "cache";
        public static readonly string SysConnectionPropsName = "sysconnectionprops";
        public static readonly string SelectIntoName = "selectinto";
        public static readonly string LoggingToFileName = "loggingtofile";
        public static readonly string CreateSchemaName = "createschema";
        public static readonly string LocalViewDdlName = "localviewddl";
    }
}
