using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// ResultSet for pieces of data that are already in memory and don't need to come from elsewhere
    /// </summary>
    internal sealed class MetaResultSet : PagedResultSetBase
    {

		/// <summary>
		/// Null for update-count sets and after Close. Every accessor checks it and then behaves as
		/// if there are no rows.
		/// </summary>
		private GrowList<ValueList> rows;
		/// <summary>
		/// -1 means before the first row.
		/// </summary>
		private int currentRow = -1;
		/// <summary>
		/// Stays -1 for row sets unless SetRowsAffected sets it.
		/// </summary>
		private int rowsAffected = -1;
		/// <summary>
		/// Constructor for an in-memory metadata and row
		/// </summary>
		public MetaResultSet(IDataSession session, ColumnInfo[] columns, GrowList<ValueList> rows) : base(session, null)
		{
			metadata = columns;
			this.rows = rows;
		}

		/// <summary>
		/// Constructor for In-memory update count result set
		/// </summary>
		public MetaResultSet(IDataSession session, int count) : base(session, null)
		{
			metadata = new ColumnInfo[0];
			rowsAffected = count;
		}
		
		/// <summary>
		/// Builds the column handlers used to convert the values of the rows.
		/// </summary>
		public void Initialize() {
			BuildColumnHandlers();
		}
		
		public override int GetCount()
		{
			int count;
			bool hasRows = !(rows == null);
			if (!hasRows)
			{
				count = 0;
			}
			else {
				count = rows.I();
			}
			return count;
		}

		/// <summary>
		/// Moves to the previous row in the rows collection
		/// </summary>
		public override bool Previous()
		{
			bool moved;
			bool notFirst = currentRow > 0;
			if (!notFirst)
			{
				moved = false;
			}
			else {
				currentRow--;
				moved = true;
			}
			return moved;
		}

		/// <summary>
		/// Moves to the next row in the rows collection
		/// </summary>
		public override bool Next()
		{
			bool moved;
			bool flag = !(rows == null);
			if (!flag)
			{
				moved = false;
			}
			else {
				// With no rows, I() - 1 is -1, which equals the start value, so the first Next
				// returns false.
				flag = !(currentRow == rows.I() - 1);
				if (!flag)
				{
					moved = false;
				}
				else {
					currentRow++;
					moved = true;
				}
			}
			return moved;
		}

		/// <summary>
		/// Point to a row in the collection.  Return false if the row cannot be returned.
		/// </summary>
		public override bool Absolute(int position)
		{
			// Moves the cursor to position when that row exists, or before the first row for -1;
			// otherwise the cursor stays where it is and false is returned.
			bool result = rows != null && position >= -1 && position < rows.I();
			if (result)
			{
				currentRow = position;
			}
			return result;
		}
		
		/// <summary>
		/// Resets the row pointer and releases the rows unless the result set is already closed.
		/// </summary>
		public override void Close()
		{
			// The closed flag makes a second Close do nothing.
			bool isClosed = closed;
			if (!isClosed)
			{
				currentRow = -1;
				rows = null;
				base.Close();
			}
		}

		/// <summary>
		/// Returns an array of Column definition objects for the current row
		/// </summary>
		public override ColumnInfo[] GetMetadata()
		{
			ColumnInfo[] columns = metadata;
			return columns;
		}

		/// <summary>
		/// Gets the value of columns matching the Current Row pointer given the field index
		/// </summary>
		public override object GetValue(int column)
		{
			// -99 stands for no requested type, so the stored value is returned as is.
			object value = GetValueInternal(column, -99, -1);
			return value;
		}

		/// <summary>
		/// Gets the value of columns matching the Current Row pointer from the collection.  Mirrors DataReader's GetValue methods with data types
		/// </summary>
		public override object GetValue(int column, int dataType)
		{
			object value = GetValueInternal(column, dataType, -1);
			return value;
		}
		
		/// <summary>
		/// Gets the number of columns in the current row
		/// </summary>
		public override int GetColumnCount()
		{
			int count;
			bool hasRows = !(rows == null);
			if (!hasRows)
			{
				count = 0;
			}
			else {
				count = rows.W(currentRow).T();
			}
			return count;
		}

		/// <summary>
		/// Gets Rows affected value.
		/// </summary>
		public override int GetRowsAffected()
		{
			int count = rowsAffected;
			return count;
		}

		/// <summary>
		/// Does nothing
		/// </summary>
		public override void AddNextPageWatcher(INextPageWatcher watcher)
		{
		}

		/// <summary>
		/// Gets the current row number
		/// </summary>
		public override int GetRow()
		{
			int row = currentRow;
			return row;
		}

		/// <summary>
		/// Sets the rows affected value on the result set.
		/// </summary>
		public void SetRowsAffected(int count)
		{
			rowsAffected = count;
		}

		private object GetValueInternal(int column, int dataType, int scale)
		{
			object value;
			ColumnInfo columnInfo;
			string message;
			object result;
			bool flag = !(rows == null);
			if (!flag)
			{
				result = null;
			}
			else {
				value = rows.W(currentRow).S(column);
				// Nulls are returned without conversion.
				flag = !(value == null);
				if (!flag)
				{
					result = value;
				}
				else {
					columnInfo = metadata[column];
					// Conversion happens only when a type is requested and it differs from the
					// column's declared type.
					flag = dataType != -99 && !(dataType == metadata[column].GetDataType());
					if (!flag)
					{
						result = value;
					}
					else {
						int type = dataType;
						switch (type)
						{
						// For these types a scale of -1 is replaced by the column's scale; other
						// types keep -1.
						case 7:
						case 8:
						case 15:
							flag = !(scale == -1);
							if (!flag)
							{
								scale = columnInfo.GetScale();
							}
							break;
						}
						try
						{
							// The value is turned into text first, so every conversion starts from
							// its string form.
							result = this.columnHandlers[column].AL(System.Convert.ToString(value), dataType, scale);
						}
						catch (System.Exception ex)
						{
							message = "Error obtaining value for column '" + columnInfo.GetColumnName() + "': " + StringUtil.qD(ex);
							// For types accepted by IsIgnoredType the failure is logged at level 0
							// and null is returned. For any other type it is thrown with the cause
							// attached.
							flag = !IsIgnoredType(dataType);
							if (flag)
							{
								throw new LogException("", message, ex);
							}
							flag = logger == null;
							if (!flag)
							{
								logger.Log(0, "", message);
							}
							result = null;
						}
					}
				}
			}
			return result;
		}
    }
}
