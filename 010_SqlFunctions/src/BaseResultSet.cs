/*
 * Keeps a cursor over the rows of one SQL statement's result. Subclasses supply the row count
 * through GetCount and each cell's raw text through GetColumnLabel. Initialize must run before any
 * read: it resolves every statement column to a ColumnInfo in metadata, attaches an SqlColumnMeta
 * to the column, then builds the column handlers. Next, Previous and Absolute move RowIndex, and
 * GetValue reads the current row in one of two ways. Extension-typed columns are read by name from
 * the row source; other cells have their text parsed by the column's handler. Bytes from binary
 * columns are cached per row.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal abstract class BaseResultSet : PagedResultSetBase
	{
		protected internal SqlStatement Statement;
		protected internal SqlTable Table;
		protected internal SqlCollection<SqlColumn> Columns;
		protected internal string[] ColumnNames;
		protected internal ColumnResolverBase Resolver;
		protected internal int RowIndex;
		private int rowsAffected;
		private IValueReader binaryDataOperation;
		private StreamWrapper memoryStream;
		private int memoryStreamRow;
		private int memoryStreamColumnIndex;
		private object[] obtainedBytes;
		private IValueNode rowSource;
		internal abstract void Rebind(object state);
		public abstract override int GetCount();
		protected internal abstract string GetColumnLabel(int columnIndex);
		protected internal BaseResultSet(IDataSession conn, SqlStatement stmt) : base(conn, null)
		{
			this.Statement = stmt;
			if(stmt != null)
			{
				Table = stmt.GetTable();
				Columns = stmt.GetColumns();
			}
			else
			{
				Table = null;
				Columns = null;
			}
			// Stays -1 until SetRowsAffected is called; Close puts it back to -1.
			rowsAffected = -1;
			// -1 means before the first row; getDataValue throws while the cursor is there.
			this.RowIndex = -1;
			memoryStreamRow = -1;
			memoryStreamColumnIndex = -1;
			this.ColumnNames = null;
		}
		public virtual void Initialize(TypedHashtable<string, ColumnInfoCollection> sourceColumns)
		{
			// A resolver given earlier through SetResolver is kept; only without one is a metadata
			// resolver built, with FlexibleSchema defaulting to false.
			if(Resolver == null)
			{
				this.Resolver = new ColumnMetadataResolver(connection, Statement, sourceColumns, connection.GetBoolOption(DbOptions.FlexibleSchema, false));
			}
			
			// SetColumnsMetadata also writes an SqlColumnMeta into each column, which
			// InitColumnNames and subclasses read afterwards.
			this.SetColumnsMetadata(this.Columns);
			this.BuildColumnHandlers();
		}

		public void SetRowsAffected(int rowsAffected)
		{
			this.rowsAffected = rowsAffected;
		}

		public void SetResolver(ColumnResolverBase reader)
		{
			this.Resolver = reader;
		}

		public void SetRowSource(IValueNode rowSource)
		{
			this.rowSource = rowSource;
			// Column names are built once, on the first row source, and need the column metadata
			// that Initialize attaches.
			if(ColumnNames == null)
			{
				InitColumnNames();
			}
		}
		public virtual object SaveState()
		{
			// This class has nothing to save; subclasses override this to capture their page data.
			object internalRS = null;
			return internalRS;
		}
		public virtual void RestoreState(object internalRS)
		{
			// The argument is ignored here: the cursor goes back before the first row and the
			// per-row binary cache is dropped, so the next binary read fetches again.
			RowIndex = -1;
			memoryStream = null;
			memoryStreamColumnIndex = -1;
			memoryStreamRow = -1;
			obtainedBytes = null;
		}
		public override bool Previous()
		{
			bool result;
			// Stops at row 0: from there Previous returns false and the cursor does not go back to
			// -1.
			if(RowIndex > 0)
			{
				RowIndex--;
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
			var rowCount = GetCount();
			if(logger != null)
			{
				logger.Log(6, "[ |Q-Id]\t[SQL |ResSet] ", "QueryRS.Cursor: " + (RowIndex + 1) + " of " + rowCount, "SQL ", "ResSet");
			}
			bool result;
			// With 3 rows, RowIndex goes -1→0→1→2; at 2 the test 2 < 2 fails, so Next returns
			// false and the cursor stays on the last row.
			if(RowIndex < rowCount - 1)
			{
				// The next row is exist.

				RowIndex++;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public override bool Absolute(int rowIndex)
		{
			var rowCount = GetCount();
			bool result;
			// Valid targets run from -1 (before the first row) to count-1; anything else throws.
			if(rowIndex >= -1 && rowIndex < rowCount)
			{
				RowIndex = rowIndex;
				result = true;
			}
			else
			{
				throw new LogException("QueryResultSet", ErrorFactory.Format("Index out of range: The index must be between 1 and {0}.", new object[]
				{
					0,
					rowCount
				}));
			}
			return result;
		}
		public override void Close()
		{
			Statement = null;
			Table = null;
			Columns = null;
			rowsAffected = -1;
			RowIndex = -1;
			rowSource = null;
			Resolver = null;
			// Clears the binary byte cache before the base class closes.
			DisposeMemoryStream();
			base.Close();
		}
		public override object GetValue(int columnIndex)
		{
			// -99 asks for the column's own data type from metadata; precision -1 asks for the
			// column's scale where one is needed.
			object result = getDataValue(columnIndex, -99, -1);
			return result;
		}
		public override object GetValue(int columnIndex, int requestedDataType)
		{
			object result = getDataValue(columnIndex, requestedDataType, -1);
			return result;
		}
		public override int GetRowsAffected()
		{
			int result = rowsAffected;
			return result;
		}
		public override int GetRow()
		{
			int result = this.RowIndex;
			return result;
		}

		private void InitColumnNames()
		{
			int columnCount = Columns.Size();
			ColumnNames = new string[columnCount];
			// Only extension-typed columns get a name here; the rest stay null so getDataValue
			// takes the handler path for them.
			for(int i = 0; i < Columns.Size(); i++)
			{
				SqlColumnMeta meta = Columns.Get(i).GetMetadata();
				if(!StringUtil.IsNullOrEmpty(meta.ExtensionType))
				{
					ColumnNames[i] = meta.GetInfo().GetColumnName();
				}
			}
		}

		private void SetColumnsMetadata(SqlCollection<SqlColumn> columns)
		{
			// A null column list gives an empty metadata array.
			int columnCount = (columns != null) ? columns.Size() : 0;
			metadata = new ColumnInfo[columnCount];
			for(int i = 0; i < columnCount; i++)
			{
				SqlColumn column = columns.Get(i);
				// A column the resolver cannot match makes Initialize fail, naming the column's
				// alias if it has one, else its column name.
				ColumnInfo info = Resolver.FindColumnInfo(Table, column);
				if(info == null)
				{
					throw ErrorFactory.Create("", "The column '{0}' was not found.", new object[]
					{
						(column.HasAlias()) ? column.GetAlias() : column.GetColumnName()
					});
				}
				string tableName = info.GetTableName();
				string tableAlias;
				// An empty table name from the resolver leaves both table name and alias null in
				// the metadata.
				if(StringUtil.IsNullOrEmpty(tableName))
				{
					tableName = null;
					tableAlias = null;
				}
				else
				{
					// The alias comes from the column's own table, else the statement's table;
					// with neither, the table name serves as the alias.
					var table = column.GetTable();
					if (table == null)
						table = Statement.GetTable();

					tableAlias = (table == null) ? tableName : table.GetAlias();
				}


				metadata[i] = MetaInfo.CreateFrom(i, tableName, tableAlias, info.GetColumnName(), column.GetAlias(), info);
				
				// Written back into the column so that later lookups see OriginalName and
				// ExtensionType.
				column.SetMetadata(CreateSqlColumnMeta(column, metadata[i]));
			}
		}

		private SqlColumnMeta CreateSqlColumnMeta(SqlColumn column, ColumnInfo info)
		{
			// OriginalName is settled by later steps overriding earlier ones. It starts as the
			// resolved column name. The internal column name replaces it under UseInternalName
			// when the table name does not start with sys_. Any column that is not an
			// SqlGeneralColumn takes its alias instead, lowercased, or empty if it has none. Under
			// SourceResolvesAliases, outside system tables, an aliased column also takes the
			// alias. Example: an SqlGeneralColumn Price aliased P keeps Price unless
			// SourceResolvesAliases is on, which makes it p.
			SqlColumnMeta meta = new SqlColumnMeta(info);
			meta.OriginalName = meta.GetInfo().GetColumnName();
			string alias = column.GetAlias();
			if(StringUtil.IsNullOrEmpty(meta.OriginalName))
			{
				meta.OriginalName = "";
			}

			if (StringUtil.IsNullOrEmpty(alias))
			{
				alias = "";
			}

			alias = alias.ToLower();

			string extType = meta.GetInfo().GetExtraInfo("extension");
			if (!StringUtil.IsNullOrEmpty(extType)) {
				meta.ExtensionType = extType;
			}

			string tableName = meta.GetInfo().GetTableName();
			if(StringUtil.IsNullOrEmpty(tableName))
			{
				// Without a table name in the info, the statement's table name is used for the
				// sys_ prefix test.
				tableName = (Table != null) ? Table.GetName() : null;
			}
			if(connection != null && !StringUtil.IsNullOrEmpty(tableName) && connection.GetBoolOption(DbOptions.UseInternalName, false) && (!tableName.ToLower().StartsWith("sys_")))
			{
				string internalColumnName = info.GetExtraInfo("internalcolumnname");
				if(!StringUtil.IsNullOrEmpty(internalColumnName))
				{
					meta.OriginalName = internalColumnName;
				}
			}
			if(!(column is SqlGeneralColumn))
			{
				meta.OriginalName = alias;
			}

			if (connection.GetBoolOption(DbOptions.SourceResolvesAliases, false) && (Table == null || !SqlSchemaHelper.IsSystemTableName(Table.GetName())))
			{
				if (column.HasAlias())
				{
					meta.OriginalName = alias;
				}
			}
			var result = meta;
			return result;
		}
		private object getDataValue(int columnIndex, int requestedDataType, int precision)
		{
			if(this.RowIndex == -1)
			{
				throw new LogException("CBaseResultSet", ErrorFactory.Format("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			ColumnInfo info = null;
			if(requestedDataType == -99)
			{
				info = metadata[columnIndex];
				requestedDataType = info.GetDataType();
			}
			switch(requestedDataType)
			{
			// For data types 7, 8 and 15, an unset precision of -1 is replaced by the column's
			// scale from metadata.
			case 7:
			case 8:
			case 15:
				if(precision == -1)
				{
					if(info == null)
					{
						info = metadata[columnIndex];
					}
					precision = info.GetScale();
				}
				break;
			}
			if(ColumnNames != null)
			{
				// A column with a name in ColumnNames is read from the row source by that name,
				// bypassing the handlers.
				string colAlias = ColumnNames[columnIndex];
				if(!StringUtil.IsNullOrEmpty(colAlias))
				{
					object result = rowSource.GetValue(colAlias);
					return result;
				}
			}
			string str = GetColumnLabel(columnIndex);
			if(info == null)
			{
				info = metadata[columnIndex];
			}
			// The binary path is taken only when the requested and declared types are both 1, the
			// binary type is 3 and a reader is configured; otherwise the text goes to the handler.
			if(requestedDataType == 1 && info.GetDataType() == 1 && info.GetBinaryDataType() == 3)
			{
				IValueReader binaryDataOperation = getBinaryDataOperation();
				if(binaryDataOperation != null)
				{
					return getBinaryData(binaryDataOperation, info, columnIndex, str);
				}
			}
			object result2;
			try
			{
				result2 = columnHandlers[columnIndex].ParseValue(str, requestedDataType, precision);
				return result2;
			}
			catch(Exception exc)
			{
				string message = "Error obtaining value for column '" + info.GetColumnName() + "': " + StringUtil.GetExceptionMessage(exc);
				// For types IsIgnoredType accepts, a parse failure is logged at level 0 and yields
				// null; any other type rethrows wrapped with the column name.
				if(IsIgnoredType(requestedDataType))
				{
					if(logger != null)
					{
						logger.Log(0, "[ |Q-Id]\t[SQL |Transc] ", message, "SQL ", "Transc");
					}
					result2 = null;
					return result2;
				}
				throw new LogException("", message, exc);
			}
			
		}

		private object getBinaryData(IValueReader binaryDataOperation, ColumnInfo info, int columnIndex, string actualValue)
		{
			object result = null;
			// obtainedBytes holds one slot per column for row memoryStreamRow. A byte[] there is
			// returned at once, and DBNull marks a cell already known to be null. An empty slot
			// falls through and reads the cell; a different row gets a fresh array.
			if (obtainedBytes != null && memoryStreamRow == GetRow())
			{
				result = this.obtainedBytes[columnIndex];
				if (result is byte[])
				{
					return result;
				}
				else if (result == (object)DBNull.Value)
				{
					return null;
				}
			}
			else
				this.obtainedBytes = new object[GetColumnCount()];

			var props = OptionsFactory.Create();
			props.SetValue("Value", actualValue);
			// Only a DataConnection can convert the value; otherwise the result stays null and is
			// cached as DBNull.
			if (this.connection is DataConnection)
			{
				result = binaryDataOperation.ConvertValue((DataConnection)this.connection, info, props);
			}
			memoryStreamRow = GetRow();
			memoryStreamColumnIndex = columnIndex;

			
			if (result != null)
			{
				// Copies the stream in 1024-byte chunks until ReadRange returns 0 or less, closes
				// it, then keeps the whole array.
				var bis = (StreamWrapper)result;
				byte[] st = new byte[1024];
				var memoryStream = new System.IO.MemoryStream();
				while (true)
				{ 
					int len = bis.ReadRange(st, 0, 1024);
					if (len > 0) 
					{
						memoryStream.Write(st, 0, len);
					} 
					else break;
				}
				bis.Close();
				result = memoryStream.ToArray();
			}
			// DBNull is stored for a null result so that a known null differs from a cell not yet
			// read.
			this.obtainedBytes[columnIndex] = result == null ? System.DBNull.Value : result;

			return result;
		}

		private void DisposeMemoryStream()
		{
			if (this.memoryStream != null)
			{
				try
				{
					this.memoryStream.Close();
				}
				catch (Exception)
				{
				}
				finally
				{
					this.memoryStream = null;
				}
			}
			memoryStreamRow = -1;
			memoryStreamColumnIndex = -1;
			obtainedBytes = null;
		}

		private IValueReader getBinaryDataOperation()
		{
			// The reader is built once, on first use, with Activator from the Type held in the
			// BinaryDataOperation option; while that option is null, each call tries again.
			if(binaryDataOperation == null)
			{
				object binaryDataOperation = connection.GetDbOption(DbOptions.BinaryDataOperation);
				if (binaryDataOperation != null) 
				{
					this.binaryDataOperation = (IValueReader)Activator.CreateInstance((Type)binaryDataOperation);
				}
			}
			return binaryDataOperation;
		}
	}
}
