/*
 * Serves result rows from an in-memory list of record nodes. Each statement column is mapped
 * either to a position in every record's value row or to a named attribute key. SetColumnsWrapper
 * builds that ColumnMap array from the metadata that base Initialize attached, and rebuilds it
 * whenever Rebind swaps in a new list. GetColumnLabel reads the current row's text by position, or
 * by key when the position is negative. SaveState and RestoreState capture the list and its map so
 * a paging wrapper can return to an earlier page.
 */
using System;
using System.Collections;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class MemoryResultSet : BaseResultSet
	{
		private MemoryResultSet.ColumnMap[] wrappedColumns;
		private RecordList<IValueNode> data;
		private bool qualifyNames;
		private bool preferAlias;
		private bool resolveTables;
		public MemoryResultSet(IDataSession conn, SqlStatement stmt, RecordList<IValueNode> data) : base(conn, stmt)
		{
			this.data = data;
			// Defaults are unqualified names, alias over table name, and no table resolution; the
			// setters only affect the next SetColumnsWrapper run.
			this.qualifyNames = false;
			this.preferAlias = true;
			this.resolveTables = false;
		}
		public override void Initialize(TypedHashtable<string, ColumnInfoCollection> sourceColumns)
		{
			base.Initialize(sourceColumns);
			this.SetColumnsWrapper();
		}
		internal override void Rebind(object data)
		{
			this.data = (RecordList<IValueNode>)data;
			this.wrappedColumns = null;
			this.SetColumnsWrapper();
			// The base reset ignores its argument; Absolute(-1) then puts the cursor before the
			// first row of the new list.
			base.RestoreState(null);
			this.Absolute(-1);
		}
		public void SetResolveTables(bool resolveTables)
		{
			this.resolveTables = resolveTables;
		}
		public void SetQualifyNames(bool qualifyNames)
		{
			this.qualifyNames = qualifyNames;
		}
		public void SetPreferAlias(bool preferAlias)
		{
			this.preferAlias = preferAlias;
		}
		public override int GetCount()
		{
			int result;
			if(this.data == null)
			{
				result = 0;
			}
			else
			{
				result = this.data.CountItems();
			}
			return result;
		}
		public override object SaveState()
		{
			MemoryResultSet.CursorState cursorState = new MemoryResultSet.CursorState();
			cursorState.Maps = this.wrappedColumns;
			cursorState.Rows = this.data;
			object result = cursorState;
			return result;
		}
		public override void RestoreState(object internalRS)
		{
			// Expects a CursorState from SaveState; the base reset that follows rereads the
			// restored page from its start.
			MemoryResultSet.CursorState cursorState = (MemoryResultSet.CursorState)internalRS;
			this.wrappedColumns = cursorState.Maps;
			this.data = cursorState.Rows;
			base.RestoreState(internalRS);
		}
		public override bool Previous()
		{
			bool result;
			if(this.data == null)
			{
				result = false;
			}
			else
			{
				result = base.Previous();
			}
			return result;
		}
		public override bool Next()
		{
			bool result;
			if(this.data == null)
			{
				result = false;
			}
			else
			{
				result = base.Next();
			}
			return result;
		}
		public override void Close()
		{
			if(!this.closed)
			{
				this.wrappedColumns = null;
				this.data = null;
				base.Close();
			}
		}
		protected internal override string GetColumnLabel(int columnIndex)
		{
			var wrappedColumn = this.wrappedColumns[columnIndex];
			int index = wrappedColumn.Index;
			string result = null;
			var rec = this.data.GetAt(this.RowIndex);
			if (rec == null)
			{
				return null;
			}

			// A negative index (-1 when no position was found, -2 for extension columns) reads by
			// attribute key, and only from a record without positional data.
			if (index <= -1)
			{
				if (!rec.HasRecordData())
				{
					result = ((RssItem)rec).GetRecord().GetValue(wrappedColumn.Key, true);
				}
			}
			else
			{
				ArrayList values = ((RssItem)rec).GetValueRows();
				// A position past the end of the value row yields null.
				if (values.Count > index)
				{
					result = (string)values[index];
				}
			}

			return result;
		}
		private void SetColumnsWrapper()
		{
			Hashtable positions = null;
			// Positions come only from the first record and are applied to every row.
			if (this.data != null && this.data.CountItems() > 0 && ((RssItem)this.data.GetAt(0)).HasRecordData())
			{
				positions = ((RssItem)this.data.GetAt(0)).GetHashtable();
			}
			if (this.Columns == null)
			{
				this.wrappedColumns = new MemoryResultSet.ColumnMap[0];
			}
			else
			{
				this.wrappedColumns = new MemoryResultSet.ColumnMap[this.Columns.Size()];
				for (int colIdx = 0; colIdx < this.Columns.Size(); colIdx++)
				{
					var wrappedColumn = new MemoryResultSet.ColumnMap();
					var metadata = this.Columns.Get(colIdx).GetMetadata();
					if (!StringUtil.IsNullOrEmpty(metadata.ExtensionType))
					{
						wrappedColumn.Index = -2;
						wrappedColumn.Key = TextUtil2.ParseAttribute(metadata.OriginalName);
					}
					else if (positions != null && metadata.OriginalName != null)
					{
						string key;
						// Example: with resolveTables on and qualifyNames off, prefix o and name
						// Total give key o.total; if that key is missing, the unlowered name is
						// tried next.
						if (!qualifyNames && resolveTables)
						{
							string prefix = preferAlias ? metadata.GetInfo().GetTableAlias() : metadata.GetInfo().GetTableName();
							if (StringUtil.IsNullOrEmpty(prefix))
							{
								key = metadata.OriginalName.ToLower();
							}
							else
							{
								key = (prefix + "." + metadata.OriginalName).ToLower();
							}
						}
						else
						{
							key = metadata.OriginalName.ToLower();
						}
						object position = null;
						if (positions.ContainsKey(key))
						{
							position = positions[key];
						}
						else if (positions.ContainsKey(metadata.OriginalName))
						{
							position = positions[metadata.OriginalName];
						}
						if (position != null)
						{
							wrappedColumn.Index = (int)position;
						}
						else
						{
							wrappedColumn.Index = -1;
						}
					}
					else
					{
						// With no positions, the key is parsed from the name, prefixed by the
						// table name when tables are resolved; on a failed parse the name is
						// unquoted, written back to metadata and parsed again.
						wrappedColumn.Index = -1;
						string text;
						if (resolveTables)
						{
							string tableName = metadata.GetInfo().GetTableName();
							if (tableName == null && this.Table != null)
							{
								tableName = this.Table.GetName();
							}
							text = tableName + "." + metadata.OriginalName;
						}
						else
						{
							text = metadata.OriginalName;
						}
						if (text != null)
						{
							text = StringUtil.NormalizeName(text, true);
							wrappedColumn.Key = TextUtil2.ParseAttribute(text);
							if (wrappedColumn.Key == null)
							{
								metadata.OriginalName = StringUtil.Unquote(metadata.OriginalName);
								wrappedColumn.Key = TextUtil2.ParseAttribute(metadata.OriginalName);
							}
						}
					}
					this.wrappedColumns[colIdx] = wrappedColumn;
				}
			}
		}
		internal sealed class ColumnMap
		{
			public int Index;
			public AttributeInfo Key;
		}
		internal sealed class CursorState
		{
			public RecordList<IValueNode> Rows;
			public MemoryResultSet.ColumnMap[] Maps;
		}
	}
}
