/*
 * Holds one page of query rows as strings in one flat row-major array. A producer calls AddRow and
 * then SetValue for each column of that new row, and readers fetch cells with GetValue. Publish
 * hands the page back to its owning IRowSet through RecyclePage, and Clear empties the page for
 * refilling.
 */
using System;

namespace MongoDbProvider
{
	sealed class PageBuffer : IStatementRow, IRowAccessor
	{

        public PageBuffer(IRowSet pool, string[] fields, int rppg)
		{
			this.pool = pool;
			this.columns = fields;
            this.rowsPerPage = rppg;
            // The array is sized for a full page: 3 columns and 333 rows per page give 999 cells.
            // columns must be assigned first because GetColumnCount reads it.
            this.rows = new String[rppg * GetColumnCount()]; // fieldCount * pageSize
		}
		
		public void  AddRow()
		{
            // With rowsPerPage of 0 the first AddRow throws, and IsFull is true from the start.
            if (rowCount >= rowsPerPage) 
			{
                throw MessageFormatter.n("QueryPageBuffer", "Too many rows added to the page.");
			}
			rowCount++;
		}
		
		public void  SetValue(int column, string data)
		{
            if (column < 0 || column >= GetColumnCount())
			{
                throw MessageFormatter.n("QueryPageBuffer", "Invalid column index");
			}
            if (rowCount <= 0)
			{
                throw MessageFormatter.n("QueryPageBuffer", "Invalid row.");
			}
            int lastrow = rowCount - 1;
            // Only the most recently added row can be written. With 3 columns, row 2 column 1
            // lands at index 2 * 3 + 1 = 7.
            rows[lastrow * GetColumnCount() + column] = data;
		}
		
		
		public bool  IsFull()
		{
            bool ret = (rowCount == rowsPerPage);
			return ret;
		}
		
		public void  Clear()
		{
			rowCount = 0;
            System.Array.Clear(rows, 0, rows.Length);
		}
		
		public string[] GetColumnNames()
		{
            string[] ret = this.columns;
			return ret;
		}
		
		public int GetColumnCount()
		{
            int ret = columns.Length;
			return ret;
		}
		
		public int GetRowCount()
		{
            int ret = rowCount;
			return ret;
		}
		
		public string GetValue(int row, int column)
		{
            if (row < 0 || row >= rowCount)
			{
                throw MessageFormatter.n("QueryPageBuffer", "Invalid row index");
			}
            if (column < 0 || column >= GetColumnCount())
			{
                throw MessageFormatter.n("QueryPageBuffer", "Invalid column index");
			}
            string ret = rows[row * GetColumnCount() + column];
			return ret;
		}
		
		public void  Publish()
		{
			pool.RecyclePage(this);
		}
		private IRowSet pool;

        string[] rows;
        // fieldCount * pageSize
        string[] columns;
        int rowCount;    //fetched rows
        private int rowsPerPage; //rows per page
	}
	  
}
