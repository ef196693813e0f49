/*
 * Holds the rows of a bulk insert request, which the copy-in handler serves, and hands out one
 * batch at a time by index.
 */
namespace RedshiftProvider {
	
	/// <summary>
	/// A bulk insert request carrying the rows to copy in. </summary>
	internal sealed class BulkInsertRequest : CommandRequest {
		private ItemList<ItemList<object>> rows;
	
		public BulkInsertRequest(bool runAsync, bool sendOutput, string commandText, ItemList<ItemList<object>> rows, RedshiftConnection2 connection, ResultSetBase output) : base(CommandKind.CommandQueryBulkInsert, runAsync, sendOutput, commandText, connection, output) {
			this.rows = rows;
		}
	
		public ItemList<object> GetBatch(int index) {
			// Yields null when no rows were supplied or when index is not below the value of j();
			// otherwise the batch from cY(index).
			ItemList<object> batch = ((this.rows == null) || (index >= this.rows.j())) ? null : this.rows.cY(index);
			return batch;
		}
	
		public override string ToString() {
			string text = "BulkInsert protocol";
			return text;
		}
	}
}
