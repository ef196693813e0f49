/*
 * Serves result rows from an IRowSet, taking the row count and each cell's text at the current
 * RowIndex; with no row set it reports zero rows and null cells. Rebind swaps in a new row set and
 * puts the cursor back before the first row.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class ReaderResultSet : BaseResultSet
	{
		private IRowSet rs;
		public ReaderResultSet(IDataSession conn, SqlStatement stmt, IRowSet rs) : base(conn, stmt)
		{
			this.rs = rs;
		}
		public override void Initialize(TypedHashtable<string, ColumnInfoCollection> sourceColumns)
		{
			base.Initialize(sourceColumns);
		}
		public override int GetCount()
		{
			int result;
			if(this.rs == null)
			{
				result = 0;
			}
			else
			{
				result = this.rs.GetRowCount();
			}
			return result;
		}
		protected internal override string GetColumnLabel(int columnIndex)
		{
			string result;
			if(this.rs != null)
			{
				result = this.rs.GetValue(this.RowIndex, columnIndex);
			}
			else
			{
				result = null;
			}
			return result;
		}
		internal override void Rebind(object data)
		{
			this.rs = (IRowSet)data;
			base.RestoreState(null);
			this.Absolute(-1);
		}
	}
}
