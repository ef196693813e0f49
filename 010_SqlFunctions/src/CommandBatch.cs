/*
 * Collects the rows passed to Register in one list, marking each writable first; TakeItems hands
 * that list over and starts an empty one.
 */
namespace SqlFunctions {
	internal class CommandBatch : IRowHandler {

		public void Register(IValueNode row) {
			((RssItem)row).SetWritable(true);
			this.items.Add(row);
			this.count += 1;
		}

		private RecordList<IValueNode> items = new RecordList<IValueNode>();
		private int count = 0;

		internal RecordList<IValueNode> GetItems() {
			return this.items;
		}

		internal RecordList<IValueNode> TakeItems() {
			RecordList<IValueNode> removedRows = this.items;
			this.items = new RecordList<IValueNode>();
			return removedRows;
		}
	}
}
