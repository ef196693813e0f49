using System;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Base for one link in a chain of data-access handlers. Every member forwards to the next
    /// handler when there is one, so a subclass overrides only the calls it changes and inherits
    /// pass-through for the rest.
    /// </summary>
    public abstract class ProxyIDataAccess : IDataAccess {
        protected IDataConnection _connObj;
        /// <summary>
        /// May be null for the last link in the chain; each member then falls back to a neutral
        /// default instead of throwing.
        /// </summary>
        protected IDataAccess _next = null;

        /// <summary>
        /// Constructor
        /// </summary> 
        /// <param name="connection">IDataConnection object</param>
        /// <param name="next">IDataAccess object.</param>
        public ProxyIDataAccess(IDataConnection connection, IDataAccess next){
            this._connObj = connection;
            this._next = next;
        }

        #region Transaction

        /// <summary>
        /// Checks whether auto-commit mode is set to on or off. 
        /// </summary>
        /// <returns>boolean value indicating auto-commit. </returns>
        /// <exception cref="System.Exception">
        /// if data source client returns error. 
        /// </exception> 
        public virtual bool GetAutoCommit() { 
            // With no next handler, auto-commit is reported as on, because there is no transaction
            // layer below to say otherwise.
            return (this._next != null ? this._next.GetAutoCommit() : true);
        } 

        /// <summary>
        /// Sets the auto-commit. 
        /// boolean value indicating whether auto-commit is needed or not.
        /// </summary>
        /// <exception cref="System.Exception">
        /// if data source client returns error. 
        /// </exception> 
        public virtual void SetAutoCommit(bool commitOption) { 
            // Without a next handler the setting is dropped, and a later GetAutoCommit still
            // reports true.
            if (this._next != null) {
                this._next.SetAutoCommit(commitOption); 
            } 
        } 

        /// <summary>
        /// Begins a new transaction. 
        /// </summary>
        /// <exception cref="System.Exception">
        /// if data source client returns error. 
        /// </exception> 
        public virtual void BeginTransaction() {
            // Transaction calls are no-ops at the end of the chain, so a subclass that handles
            // transactions itself must override them rather than rely on this base.
            if (this._next != null) { 
                this._next.BeginTransaction(); 
            }
        }

        /// <summary>
        /// Makes all data changes consistent and visible to other database clients. 
        /// </summary>
        /// <exception cref="System.Exception">
        /// if data source client returns error. 
        /// </exception> 
        public virtual void CommitTransaction() {
            if (this._next != null) { 
                this._next.CommitTransaction(); 
            }
        }

        /// <summary>
        /// Rolls back all of the changes that were performed in the transaction.
        /// </summary>
        /// <exception cref="System.Exception">
        /// if data source client returns error. 
        /// </exception> 
        public virtual void RollbackTransaction() {
            if (this._next != null) {
                this._next.RollbackTransaction(); 
            }
        }

        /// <summary>
        /// Gets the isolation level. 
        /// </summary>
        /// <returns> the isolation level, or 0 when there is no next object.</returns>
        /// <exception cref="System.Exception">
        /// if data source client returns error. 
        /// </exception> 
        public virtual int GetIsolationLevel() { 
            // Zero is the value reported when there is no next handler; callers cannot tell it
            // apart from a real level of zero.
            return (this._next != null ? this._next.GetIsolationLevel() : 0); 
        }

        /// <summary>
        /// Sets the isolation level to given value.
        /// </summary>
        /// <param name=level></param> a value specifying isolation level to be set
        /// <exception cref="System.Exception">
        /// if data source client returns error. 
        /// </exception> 
        public virtual void SetIsolationLevel(int level){ 
            if (this._next != null ) { 
                this._next.SetIsolationLevel(level); 
            }
        }

        #endregion Transaction 

        #region Meta Information 

        /// <summary>
        /// Resets any changes that have been made to the connection cache and forces them to be recomputed and cached.
        /// </summary> 
        /// <exception cref="System.Exception"> 
        /// if data source client returns error.
        /// </exception> 
        public virtual void Reset() {
        }

        /// <summary>
        /// Returns details about the catalogs that are available as an array. 
        /// </summary>
        /// <returns>CatalogInfo[] containing the catalogs available. 
        /// </returns> 
        /// <exception cref="System.Exception">
        /// if data source client returns an error. 
        /// </exception> 
        public virtual CatalogInfo[] GetCatalogs() {
            // Metadata lookups return empty arrays at the end of the chain, so callers can iterate
            // without a null check.
            return (this._next != null ? this._next.GetCatalogs() : new CatalogInfo[0]); 
        }

        /// <summary>
        /// Returns details about the schemas available in the given catalog as an array. 
        /// </summary>
        /// <param name=catalog></param> an optional parameter.
        /// <returns> SchemaInfo[] containing the schemas available.
        /// </returns> 
        /// <exception cref="System.Exception">
        /// if data source client returns an error. 
        /// </exception> 
        public virtual SchemaInfo[] GetSchemas(String catalog) {
            return (this._next != null ? this._next.GetSchemas(catalog) : new SchemaInfo[0]); 
        }

        /// <summary>
        /// Returns the tables of a specified schema from the given catalog. 
        /// </summary>
        /// <param name=schema></param> an optional parameter.
        /// <param name=catalog></param> an optional parameter. 
        /// <param name=table>name of the tables</param> 
        /// <param name=types>types of the tables</param>
        /// <returns> TableInfo[] containing the tables available. 
        /// </returns> 
        /// <exception cref="System.Exception">
        /// if data source client returns an error. 
        /// </exception> 
        public virtual TableInfo[] GetTables(String catalog, String schema, String table, String[] types) {
            return (this._next!=null ? this._next.GetTables(catalog,schema,table,types) : new TableInfo[0]); 
        }

        /// <summary>
        /// Get a ColumnsInfo array containing all columns about given tables. 
        /// </summary>
        /// <param name=catalog></param> catalog of columns.
        /// <param name=schema></param> schema of columns. 
        /// <param name=table></param> table of columns.
        /// <returns>all the ColumnInfo objects. 
        /// </returns> 
        /// <exception cref="System.Exception">
        /// if data source client returns an error. 
        /// </exception> 
        public virtual ColumnInfo[] GetColumns(String catalog, String schema, String table) { 
            return (this._next!=null ? this._next.GetColumns(catalog,schema,table) : new ColumnInfo[0]); 
        }

        /// <summary>
        /// Returns a list of indexes or keys available on the table as an array. 
        /// </summary>
        /// <param name=catalog></param> an optional parameter. 
        /// <param name=schema></param> an optional parameter.
        /// <param name=table>The table name to be searched</param> 
        /// <returns>IndexInfo[] containing the indexes available. 
        /// </returns> 
        /// <exception cref="System.Exception">
        /// if data source client returns an error. 
        /// </exception> 
        public virtual IndexInfo[] GetIndexes(String catalog, String schema, String table) { 
            return (this._next!=null ? this._next.GetIndexes(catalog,schema,table) : new IndexInfo[0]); 
        }

        /// <summary>
        /// Returns all the foreign keys in the specified table (foreign keys referenced by the table). 
        /// </summary>
        /// <param name=catalog></param> an optional parameter.
        /// <param name=schema></param> an optional parameter. 
        /// <param name=table>table to be searched</param> 
        /// <param name=keyType>key type for the foreign key relation:
        /// <list type="bullet">
        /// <item>PRIMARYKEY</item> 
        /// <item>FOREIGNKEY</item>
        /// <item>IMPORTEDKEY</item>
        /// <item>EXPORTEDKEY</item>
        /// <item>CROSSREFERENCE</item> 
        /// </list>
        /// </param> 
        /// <returns>ForeignKeyInfo object containing the data requested by user.</returns>
        /// <exception cref="System.Exception">if data source client returns an error.</exception> 
        public virtual ForeignKeyInfo[] GetForeignKeys(String catalog, String schema, String table, int keyType) { 
            // Unlike the other metadata calls, this one returns null rather than an empty array
            // when there is no next handler, so callers must check for null.
            return (this._next!=null ? this._next.GetForeignKeys(catalog,schema,table,keyType) : null); 
        }

        /// <summary>
        /// Returns details about the stored procedures available as an array of SpInfo objects. 
        /// </summary> 
        /// <returns> array of SpInfo containing procedure data available. 
        /// </returns>
        /// <exception cref="System.Exception"> 
        /// if data source client returns an error.
        /// </exception> 
        public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            return (this._next != null ? this._next.GetProcedures(catalog, schema, procedure) : new SpInfo[0]);
        } 

        ///<summary>
        /// Returns a collection of parameters or cursor columns about the specified stored procedure. 
        /// </summary>
        /// <param name=catalog></param> an optional parameter.
        /// <param name=schema></param> an optional parameter.
        /// <param name=procedure>procedure name</param> 
        /// <returns> array of SpParameterInfo containing all the parameters/columns. 
        /// </returns>
        /// <exception cref="System.Exception"> 
        /// if data source client returns an error. 
        /// </exception>
        public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) { 
            return (this._next != null ? this._next.GetProcedureParameters(catalog,schema,procedure) : new SpParameterInfo[0]);
        }

        #endregion Meta Information 

        /// <summary>
        /// Creates IDataStatement object that is used to execute a SQL statement.
        /// </summary>
        /// <param name="query">is the SQL statement.</param>
        /// <returns>IDataStatement object that is used to execute the SQL statement.</returns> 
        public virtual IDataStatement CreateStatement(SQLQuery query) { 
            // Null here means no handler in the chain could build a statement; PrepareQuery and
            // ExecuteQuery likewise return null at the end of the chain.
            return (this._next != null ? this._next.CreateStatement(query) : null); 
        } 

        /// <summary>
        /// Prepares the IDataStatement object as a prepared statement.
        /// </summary>
        /// <param name="statement">object that is a statement.</param> 
        /// <returns>PreparedResult of the prepared statement.</returns>
        public virtual PreparedResult PrepareQuery(IDataStatement statement) { 
            return (this._next != null ? this._next.PrepareQuery(statement) : null); 
        } 

        #region Query 

        /// <summary>
        /// Executes the SQL statement.
        /// </summary>
        /// <param name="statement">is the IDataStatement object that needs to be executed.</param> 
        /// <param name="commandParameters">command parameter collection.</param>
        /// <param name="behavior">Behavior.DEFAULT or Behavior.SCHEMA_ONLY</param> 
        /// <returns>IResultSet object that contains the result data, or null when there is no next object. 
        /// </returns> 
        public virtual IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection commandParameters, int behavior) { 
            return (this._next != null ? this._next.ExecuteQuery(statement, commandParameters, behavior) : null); 
        }

        #endregion Query

        #region Connection 

        /// <summary>
        /// Tests if the connection without creating the connection. 
        /// </summary> 
        public virtual void TestConnection() {
            // Connection lifecycle calls are forwarded in the same order the caller issues them;
            // with no next handler they do nothing.
            if (this._next != null) { 
                this._next.TestConnection(); 
            }
        } 

        /// <summary>
        /// Connects data source.
        /// </summary> 
        public virtual void Connect() {
            if (this._next != null) { 
                this._next.Connect(); 
            }
        }

        /// <summary> 
        /// Disconnects from the data source.
        /// </summary> 
        public virtual void Disconnect() { 
            if (this._next != null) { 
                this._next.Disconnect(); 
            }
        }

        #endregion Connection

        /// <summary> 
        /// Gets the reference of current object's next attribute.
        /// </summary> 
        /// <returns>IDataAccess object that is the next attribute.</returns> 
        public virtual IDataAccess GetNext() { 
            // Exposes the next link so callers can walk the chain; it is null on the last handler.
            return this._next;
        } 

        /// <summary>
        /// Cancels the query.
        /// </summary>
        /// <param name="statement"></param> 
        /// <exception cref="System.Exception">if fail to cancel the query.</exception>
        /// <since> 2.4 </since> 
        public virtual void CancelQuery(IDataStatement statement){ 
            // Cancellation is forwarded unchanged; the last handler ignores it.
            if (this._next != null) { 
                this._next.CancelQuery(statement);
            } 
        }

    }
}
