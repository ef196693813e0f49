namespace SqlFunctions {
    using System;
    using EvdeFen.Sql;
    
    internal abstract partial class DataAccessBase3: IDataAccess {

        public abstract void Connect();

        public abstract void TestConnection();

        public abstract void Disconnect();

        /// <summary>
        /// Cancelling only has an effect when a next data access exists. Otherwise it does nothing.
        /// </summary>
        public void CancelQuery(IDataStatement stmt) {
            if (NextAccess != null) {
                NextAccess.CancelQuery(stmt);
            }
        }

        /// <summary>
        /// Joins a base path and a name
        /// </summary>
        /// <param name="tablePath">the base path</param>
        /// <param name="tablename">the name of the table</param>
        /// <returns>the combined path</returns>
        protected internal static String CombinePath(String tablePath, String tablename){ 
            String result;
            if (tablePath.EndsWith("/"))
            {
                tablePath = StringUtil2.Substring(tablePath, 0, tablePath.Length - 1);
            }
            if (tablePath.EndsWith("db.rsc"))
            {
                tablePath = StringUtil2.Substring(tablePath, 0, tablePath.Length - "db.rsc".Length);
            }
            if (tablename.StartsWith("/"))
            {
                result = tablePath + tablename;
            } else {
                if (!StringUtil.IsNullOrEmpty(tablePath)) {
                    result = tablePath + "/" + tablename;
                } else {
                    result = tablename;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the given catalog or the catalog of the current connection
        /// </summary>
        /// <returns>the catalog</returns>
        protected internal String GetCatalogOrDefault(String catalog){
            String retVal;
            if(catalog == null){
                catalog = Connection.GetCatalogName();
            }
            retVal=catalog;
            return retVal;
        }

        /// <summary>
        /// Gets the given schema or the schema of the current connection
        /// </summary>
        /// <returns>the schema</returns>
        protected internal String GetSchemaOrDefault(String schema){
            String retVal;
            if(schema == null){
                schema = Connection.GetSchemaName();
            }
            retVal=schema;
            return retVal;
        }
    }
}
