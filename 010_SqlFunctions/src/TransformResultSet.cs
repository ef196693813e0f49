/*
 * Wraps a result set so each source row passes through a transform that can keep it, replace it
 * with several rows, or drop it. Extra rows are queued and returned by later Next calls before the
 * source is read again. Column metadata is transformed on first request and cached. Previous and
 * Absolute return false.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class TransformResultSet : IResultSet
	{
		private SqlParser query;

		private ITransformEvents transform;

		private IResultSet source;

		private ColumnInfo[] columns;

		private TransformRow[] pendingRows;

		private TransformEventArgs eventArgs;

		/// <summary>
		/// One buffer is reused for every source row, so a row's values are overwritten by the next
		/// source read. Read a row before calling Next again.
		/// </summary>
		private object[] values;

		private int pendingIndex;

		private TransformRow currentRow;

		public TransformResultSet(ITransformEvents transform, SqlParser query, IResultSet source)
		{
			this.query = query;
			this.transform = transform;
			this.source = source;
			eventArgs = new TransformEventArgs(this.query, this.source.GetMetadata());
			values = new object[this.source.GetMetadata().Length];
		}

		public bool Previous()
		{
			return false;
		}

		public bool Next()
		{
			currentRow = null;
			// A batch of replacement rows is served in order. For example, three rows come from
			// this call and the next two, and then the source is read again.
			if (pendingRows != null)
			{
				pendingIndex = pendingIndex + 1;
				if (pendingIndex < pendingRows.Length)
				{
					currentRow = pendingRows[pendingIndex];
					return true;
				}
				pendingRows = null;
				pendingIndex = -1;
			}
		readNext:
			if (!source.Next())
			{
				return false;
			}
			if (eventArgs.Row == null)
			{
				eventArgs.Row = new TransformRow(ReadSourceValues());
			}
			else
			{
				eventArgs.Row.Values = ReadSourceValues();
			}
			eventArgs.TransformedRows = null;
			transform.TransformRows(eventArgs);
			if (eventArgs.TransformedRows == null)
			{
				currentRow = eventArgs.Row;
				return true;
			}
			// An empty array drops the source row; reading goes on until a row survives or
			// the source ends.
			if (eventArgs.TransformedRows.Length == 0)
			{
				goto readNext;
			}
			pendingRows = eventArgs.TransformedRows;
			pendingIndex = 0;
			currentRow = pendingRows[0];
			return true;
		}

		public bool Absolute(int row)
		{
			return false;
		}

		public void Close()
		{
			source.Close();
		}

		public ColumnInfo[] GetMetadata()
		{
			if (columns == null)
			{
				transform.TransformColumns(eventArgs);
				columns = eventArgs.TransformedColumns == null ? source.GetMetadata() : eventArgs.TransformedColumns;
			}
			return columns;
		}

		public object GetValue(int index)
		{
			return currentRow.Values[index];
		}

		public object GetValue(int index, int type)
		{
			throw new Exception("Transform does not support getting value with specified type");
		}

		public int GetColumnCount()
		{
			try
			{
				return GetMetadata().Length;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public int GetRowsAffected()
		{
			return source.GetRowsAffected();
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
		}

		private object[] ReadSourceValues()
		{
			int count = values.Length;
			for (int i = 0; i < count; i++)
			{
				values[i] = source.GetValue(i);
			}
			return values;
		}
	}
}
