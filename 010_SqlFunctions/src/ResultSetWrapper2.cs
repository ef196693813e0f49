/*
 * Passes every IResultSet call straight to a wrapped MemoryResultSet and returns its answers
 * unchanged, holding no state but that reference. The one-argument GetValue is the only member
 * that adds work, by looking up the column's data type first.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using System.Windows.Forms;


using Math = System.Math;

namespace SqlFunctions
{
	/// <summary>
	/// This class defines a memory result set facade to IResultSet.
	/// </summary>
	internal sealed class ResultSetWrapper2 : IResultSet {
		// The wrapped result set.
		private MemoryResultSet gridDataReader = null;

		// The constructor.
		public ResultSetWrapper2(MemoryResultSet a) {
			this.gridDataReader = a;
		}

		// Previous
		public bool Previous() {
			bool r = this.gridDataReader.Previous();
			return r;
		}

		// Next
		public bool Next() {
			bool r = this.gridDataReader.Next();
			return r;
		}

		// Absolute
		public bool Absolute(int a) {
			bool r = this.gridDataReader.Absolute(a);
			return r;
		}

		// Close
		public void Close() {
			this.gridDataReader.Close();
		}

		// GetMetadata
		public ColumnInfo[] GetMetadata() {
			ColumnInfo[] r = this.gridDataReader.GetMetadata();
			return r;
		}

		// getValue
		public object GetValue(int a) {
			// Reads the data type from the metadata entry at index a and passes it to the
			// two-argument overload; an index outside the metadata array throws
			// IndexOutOfRangeException.
			ColumnInfo var_Meta = (this.gridDataReader.GetMetadata())[a];
			object r = GetValue(a, var_Meta.GetDataType());
			return r;
		}

		// getValue
		public object GetValue(int a, int b) {
			object r = this.gridDataReader.GetValue(a, b);
			return r;
		}

		// getColumnCount
		public int GetColumnCount() {
			int r = this.gridDataReader.GetColumnCount();
			return r;
		}

		// getRowsAffected
		public int GetRowsAffected() {
			int r = this.gridDataReader.GetRowsAffected();
			return r;
		}

		// addNextPageWatcher
		public void AddNextPageWatcher(INextPageWatcher a) {
			this.gridDataReader.AddNextPageWatcher(a);
		}
	}
}
