/*
 * Gathers cells passed to DeleteFile into a row, and Clear ends that row. The first completed row
 * becomes the column map set on the context's result item. Later rows are queued and pushed to the
 * context in batches by Flush.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// A class to pass on delimited rows.
	/// </summary>
	internal class CsvHandler : SqlFunctions.IFileCleaner
	{
		private IScriptContext context = null;

		private System.Exception lastError = null;
		private GrowList<object> currentRow = null;
		private GrowList<GrowList<object>> pendingRows = null;
		private ColumnCollection columns = null;

		private String separator;
		private int mode;

		private int batchSize = 0;
		private bool keepEmptyRows = false;
		private bool headerRead = false;

		public static int ModePlain = 0;
		public static int ModeEncoded = 1;
		public static int ModeDelimited = 2;

		/// <summary>
		/// Flush buffer of stored entries to the context.
		/// </summary>
		private void Flush() {
			int a = 0;
			while (a < pendingRows.I()) {
				context.GetResultItem().SetValueRows(pendingRows.W(a));
				context.PushResult();
				a++;
			}

			// A new list is set so that rows already pushed are not pushed again.
			pendingRows = new GrowList<GrowList<object>>();
		}

		/// <summary>
		/// Add a column.
		/// </summary>
		/// <param name="a">Changed value</param>
		public void DeleteFile(string a)
		{
			// Header cells are added unchanged. With a mode outside 0–2, a data cell adds nothing,
			// so the row gets shorter.
			if (headerRead)
			{
				if (!(ModePlain == this.mode))
				{
					if (!(ModeEncoded == this.mode))
					{
						if (ModeDelimited == this.mode)
						{
							// With separator ";", the cell "a;b" becomes "a,b".
							this.currentRow.Add(a.Replace(this.separator, ","));
						}
					}
					else
					{
						this.currentRow.Add(StringUtil.np(StringUtil.KJ(a, this.separator)));
					}
				}
				else
				{
					this.currentRow.Add(a);
				}
			}
			else
			{
				this.currentRow.Add(a);
			}
		}

		public void Clear()
		{
			try
			{
				if (!headerRead)
				{
					columns = new ColumnCollection();
					for (int i = 0; i < this.currentRow.I(); i++)
					{
						columns.o(this.currentRow.W(i), i);
					}
					context.GetResultItem().SetFlag(true);
					context.GetResultItem().SetHashtable(columns);
					headerRead = true;
				}
				else
				{
					// Empty rows are dropped unless keepEmptyRows is set. With batchSize 0 the
					// count is at least 1 after Add, so Flush is never reached here.
					if (this.currentRow.I() > 0 || keepEmptyRows)
					{
						this.pendingRows.Add(this.currentRow);
						if (this.pendingRows.I() == this.batchSize)
						{
							Flush();
						}
					}
				}
				// A new list is needed because pendingRows now holds the old one.
				this.currentRow = new GrowList<object>();
			}
			catch (System.Exception e)
			{
				// Errors are not rethrown, and only the latest one is kept.
				lastError = new LogException("CSVHandler", StringUtil.qD(e));
			}
		}
	}
}
