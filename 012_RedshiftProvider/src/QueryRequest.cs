/*
 * A startup request that always runs synchronously and has no output result set. It carries an
 * authenticate flag, a parameter count, a batch size and a list of string-array entries.
 */
namespace RedshiftProvider {
	
	internal class QueryRequest : ProtocolRequest {
		private bool authenticate;
	
		private int paramCount;
	
		private int batchSize;
	
		private ItemList<string[]> entries = new ItemList<string[]>();
	
		public QueryRequest(RedshiftConnection2 connection, bool authenticate) : base(CommandKind.CommandEncodeStartup, false, false, connection, null) {
			this.authenticate = authenticate;
		}
	
		/// <summary>
		/// Hides the base GetConnection and returns the authenticate flag; code that holds the
		/// object as a ProtocolRequest still gets the connection.
		/// </summary>
		public bool GetConnection() {
			bool result = this.authenticate;
			return result;
		}
	
		/// <summary>
		/// Returns the entries list, which starts empty, in place of the base result set.
		/// </summary>
		public ItemList<string[]> GetOutput() {
			ItemList<string[]> result = entries;
			return result;
		}
	
		public void SetParamCount(int value) {
			this.paramCount = value;
		}
	
		public void SetBatchSize(int value) {
			this.batchSize = value;
		}
	
		/// <summary>
		/// Returns the count stored by SetParamCount, despite the name.
		/// </summary>
		public int GetEncodingName() {
			int result = this.paramCount;
			return result;
		}
	
		/// <summary>
		/// Returns the size stored by SetBatchSize.
		/// </summary>
		public int GetEncoding() {
			int result = this.batchSize;
			return result;
		}
	}
}
