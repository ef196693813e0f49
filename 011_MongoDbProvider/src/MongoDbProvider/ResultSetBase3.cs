/*
 * Reads query results row by row for the provider. ResultSetBase3 resolves each selected column to
 * a ColumnInfo and attaches a SqlColumnMeta to it. It keeps a cursor in RowIndex, which is -1
 * before the first row, and gets a typed value by asking the subclass for the raw string through
 * ReadStringValue and passing it to the column's converter. Binary columns can be read through a
 * configured BinaryDataOperation and are cached per row as byte arrays. ListResultSet reads from a
 * list of ResultRow objects through per-column bindings, and DirectResultSet reads from an
 * IRowAccessor; ReplaceSource, SaveState and RestoreState let a paging wrapper swap pages without
 * rebuilding the metadata.
 */
using EvdeFen;
using EvdeFen.Sql;
using System;
using System.Collections;
using System.IO;

namespace MongoDbProvider
{
	internal abstract class ResultSetBase3 : ResultSetBase2
	{
		protected internal SqlStatement Statement;
		protected internal SqlTable Table;
		protected internal SqlCollection<SqlColumn> Columns;
		protected internal string[] ColumnNames;
		protected internal MetadataResolverBase Resolver;
		protected internal int RowIndex;
		private int rowsAffected;
		private BinaryDataOperation binaryOperation;
		private BinaryValue binaryValue;
		/// <summary>
		/// Row whose binary values are held in cachedValues; -1 means nothing is cached.
		/// </summary>
		private int cachedRow;
		private int cachedColumn;
		/// <summary>
		/// Per-column binary results for cachedRow; DBNull.Value marks a column already read as
		/// null, so it is not read again.
		/// </summary>
		private object[] cachedValues;
		/// <summary>
		/// Row that extension columns are read from by name, once ColumnNames has been built.
		/// </summary>
		private ResultRow valueSource;

		public abstract override int RowCount();

		internal abstract void ReplaceSource(Object source);

		protected internal abstract string ReadStringValue(int column);

		/// <summary>
		/// A null statement leaves Table and Columns null, which BuildMetadata treats as zero
		/// columns.
		/// </summary>
		protected internal ResultSetBase3(IDbSession session, SqlStatement statement): base(session, null)
		{
			this.Statement = statement;
			if (statement != null)
			{
				this.Table = statement.GetTable();
				this.Columns = statement.GetColumns();
			}
			else
			{
				this.Table = null;
				this.Columns = null;
			}
			this.rowsAffected = -1;
			this.RowIndex = -1;
			this.cachedRow = -1;
			this.cachedColumn = -1;
			this.ColumnNames = null;
		}

		public virtual void Initialize(TypedHashtable<string, TableMetadata> tables)
		{
			// A resolver given earlier through SetResolver is kept; only when none exists is an
			// ExpressionColumnResolver created.
			if (this.Resolver == null)
			{
				this.Resolver = new ExpressionColumnResolver(this.Session, this.Statement, tables, this.Session.GetBoolOptionOrDefault(DbOptions.FlexibleSchema, false));
			}
			// BuildMetadata fills ColumnInfos and attaches a SqlColumnMeta to each column before
			// the converters are set up.
			this.BuildMetadata(this.Columns);
			base.InitializeConverters();
		}

		public void SetRowsAffected(int count)
		{
			this.rowsAffected = count;
		}

		public void SetResolver(MetadataResolverBase resolver)
		{
			this.Resolver = resolver;
		}

		public void SetValueSource(ResultRow source)
		{
			this.valueSource = source;
			// ColumnNames is built only once and relies on the column metadata attached during
			// Initialize.
			if (this.ColumnNames == null)
			{
				this.BuildColumnNames();
			}
		}

		public virtual Object SaveState()
		{
			// The base type has no page state to save; subclasses that support paging return their
			// own object.
			Object result = null;
			return result;
		}

		public virtual void RestoreState(Object state)
		{
			// Restoring any state puts the cursor before the first row and drops the binary cache,
			// which belonged to the previous rows.
			this.RowIndex = -1;
			this.binaryValue = null;
			this.cachedRow = -1;
			this.cachedColumn = -1;
			this.cachedValues = null;
		}

		public override bool Previous()
		{
			bool result;
			// Stops at row 0; Previous never moves the cursor back to -1.
			if (this.RowIndex > 0)
			{
				this.RowIndex--;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public override bool Next()
		{
			int num = this.RowCount();
			bool flag = base.Logger != null;
			if (flag)
			{
				string msg = "QueryRS.Cursor: " + (this.RowIndex + 1) + " of " + num;
				base.Logger.Log(6, "[ |Q-Id]\t[SQL |ResSet] ", msg, "SQL ", "ResSet");
			}
			// Example: with 3 rows, RowIndex goes from -1 to 0, 1 and 2, and the fourth call
			// returns false with RowIndex left at 2.
			flag = this.RowIndex < num - 1;
			bool result;
			if (flag)
			{
				this.RowIndex++;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public override bool Absolute(int i)
		{
			int num = this.RowCount();
			bool result;
			// Accepts -1, which means before the first row, up to the row count minus one; any
			// other value throws.
			if (i >= -1 && i < num)
			{
				this.RowIndex = i;
				result = true;
			}
			else
			{
				throw new ResolverException("QueryResultSet", MessageFormatter.Format("Index out of range: The index must be between 1 and {0}.", new object[]
				{
					0,
					num
				}));
			}
			return result;
		}

		public override void Close()
		{
			this.Statement = null;
			this.Table = null;
			this.Columns = null;
			this.rowsAffected = -1;
			this.RowIndex = -1;
			this.valueSource = null;
			this.Resolver = null;
			// Closes any open binary value and empties the binary cache before the base class
			// closes.
			this.ReleaseBinaryCache();
			base.Close();
		}

		public override object GetValue(int j)
		{
			// -99 tells ReadValue to take the data type from the column's ColumnInfo.
			return this.ReadValue(j, -99, -1);
		}

		public override object GetValue(int j, int dataType)
		{
			return this.ReadValue(j, dataType, -1);
		}

		public override int GetRowsAffected()
		{
			int result = this.rowsAffected;
			return result;
		}

		public override int GetRow()
		{
			int result = this.RowIndex;
			return result;
		}

		private void BuildColumnNames()
		{
			int num = this.Columns.Size();
			// Only columns with an ExtensionType get a name; the others stay null and are read
			// through ReadStringValue.
			this.ColumnNames = new string[num];
			int i = 0;
			while (i < this.Columns.Size())
			{
				SqlColumnMeta metadata = this.Columns.Get(i).GetMetadata();
				bool flag = StringUtil.IsEmpty(metadata.ExtensionType);
				if (!flag)
				{
					this.ColumnNames[i] = metadata.GetInfo().GetColumnName();
				}
				i++;
			}
		}

		private void BuildMetadata(SqlCollection<SqlColumn> scols)
		{
			// A null column list gives an empty ColumnInfos array.
			int num = (scols == null) ? 0 : scols.Size();
			base.ColumnInfos = new ColumnInfo[num];
			int i = 0;
			while (i < num)
			{
				SqlColumn sqlColumn = scols.Get(i);
				ColumnInfo columnInfo = this.Resolver.ResolveColumn(this.Table, sqlColumn);
				bool flag = columnInfo == null;
				if (flag)
				{
					// The error names the column by its alias when it has one, or else by its
					// column name.
					throw MessageFormatter.CreateException("", "The column '{0}' was not found.", new object[]
					{
						sqlColumn.HasAlias() ? sqlColumn.GetAlias() : sqlColumn.GetColumnName()
					});
				}
				string text = columnInfo.GetTableName();
				flag = StringUtil.IsEmpty(text);
				string text2;
				// A column with no table name gets neither a table name nor an alias in its
				// MetaInfo.
				if (flag)
				{
					text = null;
					text2 = null;
				}
				else
				{
					SqlTable table = sqlColumn.GetTable();
					flag = (table == null);
					if (flag)
					{
						table = this.Statement.GetTable();
					}
					// The alias comes from the column's own table, or else from the statement's
					// table; if neither exists the table name is used as the alias.
					text2 = ((table == null) ? text : table.GetAlias());
				}
				base.ColumnInfos[i] = MetaInfo.CreateFrom(i, text, text2, columnInfo.GetColumnName(), sqlColumn.GetAlias(), columnInfo);
				sqlColumn.SetMetadata(this.CreateColumnMeta(sqlColumn, base.ColumnInfos[i]));
				i++;
			}
		}

		private SqlColumnMeta CreateColumnMeta(SqlColumn scol, ColumnInfo ci)
		{
			SqlColumnMeta sqlColumnMeta = new SqlColumnMeta(ci);
			// OriginalName is the field name used later to find the value in a row; the steps
			// below may replace it, and the last step that applies wins.
			sqlColumnMeta.OriginalName = sqlColumnMeta.GetInfo().GetColumnName();
			string text = scol.GetAlias();
			bool flag = StringUtil.IsEmpty(sqlColumnMeta.OriginalName);
			if (flag)
			{
				sqlColumnMeta.OriginalName = "";
			}
			flag = StringUtil.IsEmpty(text);
			if (flag)
			{
				text = "";
			}
			// The alias is lowercased once here, so every later use of it as OriginalName is
			// lowercase.
			text = text.ToLower();
			string extraInfo = sqlColumnMeta.GetInfo().GetExtraInfo("extension");
			flag = !StringUtil.IsEmpty(extraInfo);
			if (flag)
			{
				sqlColumnMeta.ExtensionType = extraInfo;
			}
			string text2 = sqlColumnMeta.GetInfo().GetTableName();
			flag = StringUtil.IsEmpty(text2);
			if (flag)
			{
				text2 = this.Table.GetName();
			}
			flag = (this.Session != null && !StringUtil.IsEmpty(text2) && this.Session.GetBoolOptionOrDefault(DbOptions.UseInternalName, false));
			if (flag)
			{
				// With UseInternalName on, tables whose names start with "sys_" keep their
				// resolved column name and do not use the internal one.
				flag = !text2.ToLower().StartsWith("sys_");
				if (flag)
				{
					string extraInfo2 = ci.GetExtraInfo("internalcolumnname");
					flag = !StringUtil.IsEmpty(extraInfo2);
					if (flag)
					{
						sqlColumnMeta.OriginalName = extraInfo2;
					}
				}
			}
			// Any column that is not a SqlGeneralColumn is looked up by its lowercased alias,
			// which replaces the internal or resolved name.
			flag = !(scol is SqlGeneralColumn);
			if (flag)
			{
				sqlColumnMeta.OriginalName = text;
			}
			// When the source resolves aliases, an aliased column on a non-system table is looked
			// up by its lowercased alias; for example, an alias "Total" gives OriginalName
			// "total".
			flag = (this.Session.GetBoolOptionOrDefault(DbOptions.SourceResolvesAliases, false) && !ColumnTypeInfo.IsSystemTable(this.Table.GetName()));
			if (flag)
			{
				flag = scol.HasAlias();
				if (flag)
				{
					sqlColumnMeta.OriginalName = text;
				}
			}
			return sqlColumnMeta;
		}

		private object ReadValue(int column, int dataType, int scale)
		{
			// Reading is only allowed once Next or Absolute has placed the cursor on a row.
			bool flag = this.RowIndex == -1;
			if (flag)
			{
				throw new ResolverException("CBaseResultSet", MessageFormatter.Format("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			ColumnInfo columnInfo = null;
			flag = dataType == -99;
			if (flag)
			{
				columnInfo = base.ColumnInfos[column];
				dataType = columnInfo.GetDataType();
			}
			switch (dataType)
			{
			// For data types 7, 8 and 15, a scale of -1 is replaced by the scale from the column's
			// metadata before conversion.
			case 7:
			case 8:
			case 15:
				flag = (scale == -1);
				if (flag)
				{
					flag = (columnInfo == null);
					if (flag)
					{
						columnInfo = base.ColumnInfos[column];
					}
					scale = columnInfo.GetScale();
				}
				break;
			}
			// Extension columns are returned straight from the value source by name, with no
			// string conversion.
			flag = (this.ColumnNames != null);
			if (flag)
			{
				string columnName = this.ColumnNames[column];
				flag = !StringUtil.IsEmpty(columnName);
				if (flag)
				{
					return this.valueSource.GetValue(columnName);
				}
			}
			string text = this.ReadStringValue(column);
			flag = (columnInfo == null);
			if (flag)
			{
				columnInfo = base.ColumnInfos[column];
			}
			flag = (dataType == 1);
			if (flag)
			{
				// A binary column is only streamed when data type 1 is requested, the column
				// itself has type 1 with binary type 3, and a BinaryDataOperation is configured;
				// otherwise its string goes through the normal converter.
				flag = (columnInfo.GetDataType() == 1 && columnInfo.GetBinaryDataType() == 3);
				if (flag)
				{
					BinaryDataOperation operation = this.GetBinaryOperation();
					flag = (operation != null);
					if (flag)
					{
						return this.ReadBinaryValue(operation, columnInfo, column, text);
					}
				}
			}
			object result;
			try
			{
				result = base.Converters[column].ConvertValue(text, dataType, scale);
			}
			catch (Exception ex)
			{
				string text2 = "Error obtaining value for column '" + columnInfo.GetColumnName() + "': " + StringUtil.GetExceptionMessage(ex);
				// Conversion errors that CanIgnoreConversionError allows are logged and give null;
				// all others are rethrown with the column name in the message.
				flag = base.CanIgnoreConversionError(dataType);
				if (!flag)
				{
					throw new ResolverException("", text2, ex);
				}
				flag = (base.Logger != null);
				if (flag)
				{
					base.Logger.Log(0, "[ |Q-Id]\t[SQL |Transc] ", text2, "SQL ", "Transc");
				}
				result = null;
			}
			return result;
		}

		private object ReadBinaryValue(BinaryDataOperation operation, ColumnInfo info, int column, string value)
		{
			object obj = null;
			// The cache is started over whenever the cursor has moved to another row, so values
			// are only reused within one row.
			bool flag = this.cachedValues == null || this.cachedRow != this.GetRow();
			object result;
			if (flag)
			{
				this.cachedValues = new object[this.GetColumnCount()];
			}
			else
			{
				obj = this.cachedValues[column];
				flag = (obj is byte[]);
				if (flag)
				{
					result = (byte[])obj;
					return result;
				}
				flag = (obj == DBNull.Value);
				if (flag)
				{
					result = null;
					return result;
				}
			}
			ResultRow row = DataSourceFactory.CreateSource();
			row.SetValue("Value", value);
			// The operation is only called when the session is a MongoDbConnection2; otherwise the
			// value is null and is cached as DBNull.
			flag = (this.Session is MongoDbConnection2);
			if (flag)
			{
				obj = operation.ReadBinary((MongoDbConnection2)this.Session, info, row);
			}
			this.cachedRow = this.GetRow();
			this.cachedColumn = column;
			flag = (obj != null);
			if (flag)
			{
				MemoryStream memoryStream = new MemoryStream();
				BinaryValue binary = (BinaryValue)obj;
				byte[] array = new byte[1024];
				// Copies the stream in 1024-byte blocks until Read returns 0, then closes it, so
				// the caller gets a plain byte array.
				while (true)
				{
					int num = binary.Read(array, 0, 1024);
					flag = (num > 0);
					if (flag)
					{
						memoryStream.Write(array, 0, num);
						continue;
					}
					break;
				}
				binary.Close();
				obj = memoryStream.ToArray();
			}
			this.cachedValues[column] = ((obj == null) ? DBNull.Value : obj);
			result = obj;
			return result;
		}

		private void ReleaseBinaryCache()
		{
			if (this.binaryValue != null)
			{
				try
				{
					this.binaryValue.Close();
				}
				catch (Exception)
				{
				}
				finally
				{
					this.binaryValue = null;
				}
			}
			this.cachedRow = -1;
			this.cachedColumn = -1;
			this.cachedValues = null;
		}

		private BinaryDataOperation GetBinaryOperation()
		{
			bool flag = this.binaryOperation == null;
			if (flag)
			{
				// The option holds a Type that is created once with its parameterless constructor
				// and reused; without the option, null is returned and binary columns are not
				// streamed.
				Type type = (Type)this.Session.GetDbOption(DbOptions.BinaryDataOperation);
				flag = (type != null);
				if (flag)
				{
					this.binaryOperation = (BinaryDataOperation)Activator.CreateInstance(type);
				}
			}
			return this.binaryOperation;
		}
	}

	internal sealed class ListResultSet : ResultSetBase3
	{
		/// <summary>
		/// One binding per selected column, in the same order as Columns.
		/// </summary>
		private ListResultSet.ColumnBinding[] bindings;
		private ItemList<ResultRow> rows;
		private bool lowerCaseNames;
		private bool useTableAlias;
		private bool qualifyNames;

		public ListResultSet(IDbSession session, SqlStatement statement, ItemList<ResultRow> rows): base(session, statement)
		{
			this.rows = rows;
			this.lowerCaseNames = false;
			this.useTableAlias = true;
			this.qualifyNames = false;
		}

		public override void Initialize(TypedHashtable<string, TableMetadata> tables)
		{
			base.Initialize(tables);
			this.BuildBindings();
		}

		internal override void ReplaceSource(object source)
		{
			// Takes a new page of rows, rebuilds the bindings from it, clears the cursor and
			// binary cache, and puts the cursor before the first row.
			this.rows = (ItemList<ResultRow>)source;
			this.bindings = null;
			this.BuildBindings();
			base.RestoreState(null);
			this.Absolute(-1);
		}

		public void SetQualifyNames(bool value)
		{
			this.qualifyNames = value;
		}

		public void SetLowerCaseNames(bool value)
		{
			this.lowerCaseNames = value;
		}

		public void SetUseTableAlias(bool value)
		{
			this.useTableAlias = value;
		}

		public override int RowCount()
		{
			int result;
			if (this.rows == null)
			{
				result = 0;
			}
			else
			{
				result = this.rows.Size();
			}
			return result;
		}

		public override Object SaveState()
		{
			// Keeps references to the current rows and bindings so the page can be restored later
			// without being fetched again.
			ListResultSet.SavedState state = new ListResultSet.SavedState();
			state.savedBindings = this.bindings;
			state.savedRows = this.rows;
			return state;
		}

		public override void RestoreState(Object saved)
		{
			ListResultSet.SavedState state = (ListResultSet.SavedState)saved;
			this.bindings = state.savedBindings;
			this.rows = state.savedRows;
			base.RestoreState(saved);
		}

		public override bool Previous()
		{
			bool result;
			if (this.rows == null)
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
			if (this.rows == null)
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
			if (!this.IsClosed)
			{
				this.bindings = null;
				this.rows = null;
				base.Close();
			}
		}

		protected internal override string ReadStringValue(int column)
		{
			ListResultSet.ColumnBinding binding = this.bindings[column];
			int index = binding.ResultIndex;
			string text = null;
			ResultRow row = this.rows.Get(this.RowIndex);
			string result;
			bool flag = row == null;
			if (flag)
			{
				result = null;
			}
			else
			{
				// A binding index of 0 or more reads that position of the row's value list; an
				// index past its end gives null.
				flag = (index > -1);
				if (flag)
				{
					ArrayList values = ((ResultRow2)row).GetValueList();
					flag = (values.Count > index);
					if (flag)
					{
						text = (string)values[index];
					}
				}
				else
				{
					// Negative indexes read by field key from the row's document, but only for
					// rows that are not indexed; an indexed row with no index for the column gives
					// null.
					flag = row.IsIndexed();
					if (!flag)
					{
						text = ((ResultRow2)row).GetDocument().ReadString(binding.ColumnKey, true);
					}
				}
				result = text;
			}
			return result;
		}

		private void BuildBindings()
		{
			Hashtable hashtable = null;
			bool flag = this.rows != null && this.rows.Size() > 0;
			if (flag)
			{
				// The index map is taken from the first row only and used for every row, so it is
				// rebuilt whenever the rows are replaced.
				flag = ((ResultRow2)this.rows.Get(0)).IsIndexed();
				if (flag)
				{
					hashtable = ((ResultRow2)this.rows.Get(0)).GetIndexMap();
				}
			}
			flag = (this.Columns == null);
			if (flag)
			{
				this.bindings = new ListResultSet.ColumnBinding[0];
			}
			else
			{
				this.bindings = new ListResultSet.ColumnBinding[this.Columns.Size()];
				int i = 0;
				while (i < this.Columns.Size())
				{
					ListResultSet.ColumnBinding binding = new ListResultSet.ColumnBinding();
					SqlColumnMeta metadata = this.Columns.Get(i).GetMetadata();
					flag = !StringUtil.IsEmpty(metadata.ExtensionType);
					if (flag)
					{
						// Extension columns get -2 and a key from OriginalName, so their value is
						// read by key.
						binding.ResultIndex = -2;
						binding.ColumnKey = FieldKeyFactory.Create(metadata.OriginalName);
					}
					else
					{
						flag = (hashtable != null && metadata.OriginalName != null);
						if (flag)
						{
							// The table prefix is only added when qualifyNames is on and
							// lowerCaseNames is off. Example: alias "t" and OriginalName "Name"
							// give the key "t.name".
							flag = (!this.lowerCaseNames && this.qualifyNames);
							string text;
							if (flag)
							{
								string text2 = this.useTableAlias ? metadata.GetInfo().GetTableAlias() : metadata.GetInfo().GetTableName();
								flag = StringUtil.IsEmpty(text2);
								if (flag)
								{
									text = metadata.OriginalName.ToLower();
								}
								else
								{
									text = (text2 + "." + metadata.OriginalName).ToLower();
								}
							}
							else
							{
								text = metadata.OriginalName.ToLower();
							}
							object obj = null;
							// The lowercased key is tried first, then OriginalName as it is; a
							// column found under neither gets -1.
							flag = hashtable.ContainsKey(text);
							if (flag)
							{
								obj = hashtable[text];
							}
							else
							{
								flag = hashtable.ContainsKey(metadata.OriginalName);
								if (flag)
								{
									obj = hashtable[metadata.OriginalName];
								}
							}
							flag = (obj != null);
							if (flag)
							{
								binding.ResultIndex = (int)obj;
							}
							else
							{
								binding.ResultIndex = -1;
							}
						}
						else
						{
							// Without an index map each column is read by key, optionally prefixed
							// with the table name, which falls back to the statement's table.
							binding.ResultIndex = -1;
							flag = this.qualifyNames;
							string text3;
							if (flag)
							{
								string text4 = metadata.GetInfo().GetTableName();
								flag = (text4 == null);
								if (flag)
								{
									flag = (this.Table != null);
									if (flag)
									{
										text4 = this.Table.GetName();
									}
								}
								text3 = text4 + "." + metadata.OriginalName;
							}
							else
							{
								text3 = metadata.OriginalName;
							}
							flag = (text3 != null);
							if (flag)
							{
								text3 = StringUtil.NormalizeName(text3, true);
								flag = (metadata == null || (binding.ColumnKey = FieldKeyFactory.Create(text3)) != null);
								// When no key can be made from the normalized name, quotes are
								// removed from OriginalName and a key is made from that.
								if (!flag)
								{
									metadata.OriginalName = StringUtil.Unquote(metadata.OriginalName);
									binding.ColumnKey = FieldKeyFactory.Create(metadata.OriginalName);
								}
							}
						}
					}
					this.bindings[i] = binding;
					i++;
				}
			}
		}

		internal sealed class ColumnBinding
		{
			/// <summary>
			/// 0 or more is a position in the row's value list, -1 means read by key, and -2 marks
			/// an extension column that is also read by key.
			/// </summary>
			public int ResultIndex;

			public FieldKey ColumnKey;
		}

		internal sealed class SavedState
		{
			public ItemList<ResultRow> savedRows;

			public ListResultSet.ColumnBinding[] savedBindings;
		}
	}

	internal sealed class DirectResultSet : ResultSetBase3
	{
		/// <summary>
		/// Reads each value as a string by row and column index; with no accessor the set has no
		/// rows and every value is null.
		/// </summary>
		private IRowAccessor accessor;

		public DirectResultSet(IDbSession session, SqlStatement statement, IRowAccessor accessor): base(session, statement)
		{
			this.accessor = accessor;
		}

		public override void Initialize(TypedHashtable<string, TableMetadata> tables)
		{
			base.Initialize(tables);
		}

		public override int RowCount()
		{
			int result;
			if (this.accessor == null)
			{
				result = 0;
			}
			else
			{
				result = this.accessor.GetRowCount();
			}
			return result;
		}

		protected internal override string ReadStringValue(int column)
		{
			bool flag = this.accessor == null;
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = this.accessor.GetValue(this.RowIndex, column);
			}
			return result;
		}

		internal override void ReplaceSource(object source)
		{
			// The new accessor is used as is; the cursor and binary cache are reset and the cursor
			// is placed before the first row. SaveState is not overridden, so the paged buffer
			// holds null for these pages.
			this.accessor = (IRowAccessor)source;
			base.RestoreState(null);
			this.Absolute(-1);
		}
	}
}
