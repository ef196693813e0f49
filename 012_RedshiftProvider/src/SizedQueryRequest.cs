/*
 * A startup request that also records a first row and a size. Its GetConnection returns the size
 * and hides the boolean version from QueryRequest.
 */
namespace RedshiftProvider {
	
	internal sealed class SizedQueryRequest : QueryRequest {
		private int firstRow;
		private int size;
	
		public SizedQueryRequest(RedshiftConnection2 connection, int firstRow, int size, bool authenticate) : base(connection, authenticate) {
			this.firstRow = firstRow;
			this.size = size;
		}
	
		public int GetFirstRow() {
			int result = this.firstRow;
			return result;
		}
	
		public int GetConnection() {
			int result = this.size;
			return result;
		}
	}
}
