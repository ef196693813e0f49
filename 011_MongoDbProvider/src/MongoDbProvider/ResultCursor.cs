/*
 * Walks a fixed document list from its start. position begins at -1, and HasMore is false for a
 * null or empty list; otherwise it compares position + 1 with documents.MW(). ReadNext advances
 * position before reading.
 */
using EvdeFen.Sql;
using MongoDbProvider;

namespace MongoDbProvider {
internal sealed class ResultCursor {
		private readonly ItemList<ElementNode> documents;

		private int position = -1;

		public ResultCursor(ItemList<ElementNode> a) {
			this.documents = a;
		}

		public bool HasMore() {
			bool a;
			bool b = this.documents == null || this.documents.MW() == 0;
			if (b) {
				a = false;
			} else {
				a = (this.position + 1 < this.documents.MW());
			}
			return a;
		}

		public ElementNode ReadNext() {
			ElementNode a = this.documents.sV(this.position = this.position + 1);
			return a;
		}
	}
}
