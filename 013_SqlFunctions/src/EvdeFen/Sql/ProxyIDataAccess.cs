/*
 * Forms one link in a chain of IDataAccess objects: every operation except Reset and GetNext is
 * forwarded to the next link, so a subclass overrides only the calls it wants to intercept and can
 * call base for the rest. At the end of the chain, with no next link, reads return neutral values
 * and commands do nothing. The connection given to the constructor is held in a protected field
 * for subclasses.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SqlFunctions;
namespace EvdeFen.Sql {
	public abstract class ProxyIDataAccess : IDataAccess {
		protected IDataConnection _connObj;
		protected IDataAccess _next=null;
		public ProxyIDataAccess(IDataConnection connection, IDataAccess next) {
			_connObj=connection;
			_next=next;
		}
		public virtual DbOption GetDbOption(){
			// Without a next link the defaults are null options, auto-commit true, isolation level
			// 0, empty metadata arrays, null result sets and no-op commands.
			return _next==null?null:_next.GetDbOption();
		}
		public virtual bool GetAutoCommit(){
			return _next==null?true:_next.GetAutoCommit();
		}
		public virtual void SetAutoCommit(bool commitOption){
			if(_next!=null)
				_next.SetAutoCommit(commitOption);
		}
		public virtual void BeginTransaction(){
			if(_next!=null)
				_next.BeginTransaction();
		}
		public virtual void CommitTransaction() {
			if(_next!=null)
				_next.CommitTransaction();
		}
		public virtual void RollbackTransaction() {
			if(_next!=null)
				_next.RollbackTransaction();
		}
		public virtual int GetIsolationLevel() {
			return _next==null?0:_next.GetIsolationLevel();
		}
		public virtual void SetIsolationLevel(int level) {
			if(_next!=null)
				_next.SetIsolationLevel(level);
		}
		/// <summary>
		/// Reset is not forwarded, so later links are not reset unless a subclass does so.
		/// </summary>
		public virtual void Reset(){
		}
		public virtual string[] GetCatalogs(){
			return _next==null?new string[]{}:_next.GetCatalogs();
		}
		public virtual SchemaInfo[] GetSchemas(string catalog){
			return _next==null?new SchemaInfo[]{}:_next.GetSchemas(catalog);
		}
		public virtual TableInfo[] GetTables(string catalog, string schema, string table) {
			return _next==null?new TableInfo[]{}:_next.GetTables(catalog,schema,table);
		}
		public virtual TableInfo[] GetViews(string catalog, string schema,string view) {
			return _next==null?new TableInfo[]{}:_next.GetViews(catalog,schema,view);
		}
		public virtual ColumnInfo[] GetColumns(string catalog, string schema,string table) {
			return _next==null?new ColumnInfo[]{}:_next.GetColumns(catalog,schema,table);
		}
		public virtual IndexInfo[] GetIndexes(string catalog, string schema,string table) {
			return _next==null?new IndexInfo[]{}:_next.GetIndexes(catalog,schema,table);
		}
		public virtual SpInfo[] GetProcedures(string catalog, string schema,string procedure) {
			return _next==null?new SpInfo[]{}:_next.GetProcedures(catalog,schema,procedure);
		}
		public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema,string procedure) {
			return _next==null?new SpParameterInfo[]{}:_next.GetProcedureParameters(catalog,schema,procedure);
		}
		/// <summary>
		/// Both query calls return null when there is no next link, so callers at the end of the
		/// chain must handle a null result set.
		/// </summary>
		public virtual IResultSet PrepareQuery(SQLQuery sqlQuery){
			return _next==null?null: _next.PrepareQuery(sqlQuery);
		}
		
		public virtual IResultSet ExecuteQuery(SQLQuery sqlQuery, QueryParameterCollection commandParameters, int behavior){
			return _next==null?null: _next.ExecuteQuery(sqlQuery, commandParameters, behavior);
		}
		public virtual void TestConnection(){
			if(_next!=null)
				_next.TestConnection();
		}
		public virtual void Connect(){
			if(_next!=null)
				_next.Connect();
		}
		public virtual void Disconnect() {
			if(_next!=null)
				_next.Disconnect();
		}
		/// <summary>
		/// Returns the following link, or null at the end of the chain.
		/// </summary>
		public virtual IDataAccess GetNext(){
			IDataAccess ret=_next;
			return ret;
		}

	}
}
