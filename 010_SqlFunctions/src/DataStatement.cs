using System.Threading;
using EvdeFen.Sql;

namespace SqlFunctions {
	///<summary>Internal contextual wrapper for a user-statement.</summary>
	internal class DataStatement : IDataStatement {
		static long s_SequenceNext = -1; // Monotonically increasing.
		private string guid;
		private IDataConnection connection;
		private SQLQuery query;
		///<summary>CTor.</summary>
		public DataStatement(IDataConnection conn, SQLQuery q) 
			: base() {
			this.connection = conn;
			this.query = q;
			// The id is fixed at construction; SetQuery later swaps the query but keeps this id.
			guid = UniqueStatementId.ToString();
		}
		/// <summary>
		/// Starts at -1 so the first Interlocked.Increment yields 0; ids reaching int.MaxValue are
		/// reported as 0, so ids are not unique once the counter passes that bound.
		/// </summary>
		private static long UniqueStatementId  {
			get {
				long id = Interlocked.Increment(ref s_SequenceNext);
				if (id >= int.MaxValue) {
					id = (long) 0; // Short value, better than rolling over to a large negative value.
				}
				return id;
			} // get
		}
		public IDataConnection GetConnection() {
			return connection;
		}
		public string GetUserStatementId() {
			return guid;
		}
		public virtual void Close() { }
		public SQLQuery GetQuery() {
			return query;
		}
		public void SetQuery(SQLQuery q) {
			query = q;
		}
	}
}
